/*
 * Wraps a Civil 3D surface slope label so it can be created, read, shown as text and saved to or
 * loaded from XML. Properties work in two modes keyed on _labelId. While the id is null, the label
 * lives only in the private fields and setters store values there. Once it holds an id, getters
 * other than Rotation read the drawing object in a transaction, and setters ignore new values.
 * Create, or the import constructor, builds the Civil label from the pending values, so those
 * values must be set beforehand.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Xml;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using SolsaTix.Classes;
using SolsaTix.Modules;
using SolsaTix.Objects.Styles;
using CalviVex.Modules;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using CalviVex.Localization;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Point2d = Autodesk.AutoCAD.Geometry.Point2d;
using SolsaTix.Objects;
using Civil = Autodesk.Civil.DatabaseServices;
using BridaLor.ViewModels;

namespace SolsaTix.Objects.Labels
{
    public class SurfaceSlopeLabel : LabelBase, ISurfaceSlopeLabel, System.Xml.Serialization.IXmlSerializable
    {
        #region Fields

        /// <summary>
        /// Pending values, used only while _labelId is null. Create and the getters read them until
        /// a Civil label exists.
        /// </summary>
        private IPoint _location1 = new Point(0, 0, 0);
        private IPoint _location2 = new Point(0, 0, 0);
        /// <summary>
        /// NaN marks a rotation that was never set. The getter returns this field in both modes,
        /// since no rotation is read from the drawing.
        /// </summary>
        private double _rotation = double.NaN;
        /// <summary>
        /// A new label is the one-point kind until Type is set.
        /// </summary>
        private LabelType _labelType = LabelType.SurfaceSlopeOnePoint;
        private IStyle _style;

        #endregion // Fields

        #region Properties

        public long ID
        {
            // Returns the numeric value of the drawing object's handle, not the ObjectId itself.
            get { return ObjectId.Handle.Value; }
        }

        public ISurface Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
            }
        }

        public IPoint Location1
        {
            get
            {
                IPoint retVal = null;

                // With a Civil label present, the point is read fresh from the drawing on each
                // call, inside its own committed transaction; otherwise the pending field is
                // returned.
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, ((transaction) =>
                    {
                        Civil.SurfaceSlopeLabel baselabel = transaction.GetObject(_labelId, OpenMode.ForRead) as Civil.SurfaceSlopeLabel;
                        retVal = new Point(baselabel.Location);
                        baselabel = null;
                    }));
                }
                else
                {
                    retVal = _location1;
                }

                return retVal;
            }
            set
            {
                // Once the label exists, assignments are silently dropped, so a created label
                // cannot be moved through this property.
                if (_labelId.IsNull)
                {
                    _location1 = value;
                }
            }
        }

        public IPoint Location2
        {
            get
            {
                IPoint retVal = null;

                // Same two modes as Location1, but reading the Civil label's Location2.
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, ((transaction) =>
                    {
                        Civil.SurfaceSlopeLabel baselabel = transaction.GetObject(_labelId, OpenMode.ForRead) as Civil.SurfaceSlopeLabel;
                        retVal = new Point(baselabel.Location2);
                        baselabel = null;
                    }));
                }
                else
                {
                    retVal = _location2;
                }

                return retVal;
            }
            set
            {
                if (_labelId.IsNull)
                {
                    _location2 = value;
                }
            }
        }

        public override double Rotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                if (_labelId.IsNull)
                {
                    _rotation = value;
                }
            }
        }

        public LabelType Type
        {
            get
            {
                LabelType retVal = LabelType.SurfaceSlopeOnePoint;

                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, ((transaction) =>
                    {
                        Civil.SurfaceSlopeLabel baselabel = transaction.GetObject(_labelId, OpenMode.ForRead) as Civil.SurfaceSlopeLabel;
                        // Only TwoPoints maps to SurfaceSlopeTwoPoint; any other Civil type reads as
                        // SurfaceSlopeOnePoint.
                        if (baselabel.SlopeLabelType == Civil.SurfaceSlopeLabelType.TwoPoints) { retVal = LabelType.SurfaceSlopeTwoPoint; }
                    }));
                }
                else
                {
                    retVal = _labelType;
                }

                return retVal;
            }
            set
            {
                if (_labelId.IsNull)
                {
                    _labelType = value;
                }
            }
        }

        public override IStyle Style
        {
            get
            {
                IStyle retVal = null;

                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, ((transaction) =>
                    {
                        Civil.SurfaceSlopeLabel baselabel = transaction.GetObject(_labelId, OpenMode.ForRead) as Civil.SurfaceSlopeLabel;
                        // A new style wrapper is built from the label's StyleId on every read, so
                        // repeated reads return distinct objects for the same style.
                        retVal = new SurfaceSlopeLabelStyle(baselabel.StyleId);
                        baselabel = null;
                    }));
                }
                else
                {
                    retVal = _style;
                }

                return retVal;
            }
            set
            {
                if (_labelId.IsNull)
                {
                    _style = value;
                }
            }
        }

        #endregion // Properties

        #region Constructors

        public SurfaceSlopeLabel(ObjectId labelId) : base(labelId)
        {
            _labelId = labelId;

            // With no owner given, each surface's slope labels are scanned, and the first surface
            // that lists labelId becomes the owner. If no surface lists it, _owner is left
            // untouched.
            foreach (Surface surface in Civil3D.Surfaces())
            {
                foreach (ObjectId id in Civil.SurfaceSlopeLabel.GetAvailableSurfaceSlopeLabelIds(surface.ObjectId))
                {
                    if (id == labelId)
                    {
                        _owner = surface;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Normal constructor to get the properties, ID, and owner.
        /// </summary>
        public SurfaceSlopeLabel(ObjectId labelId, ObjectId ownerSurface) : base(labelId)
        {
            _labelId = labelId;

            // A null surface id leaves the owner unset instead of wrapping an empty id.
            if (!ownerSurface.IsNull)
            {
                _owner = new Surface(ownerSurface);
            }
        }

        /// <summary>
        /// Alternative normal constructor where the owning surface object is already known.
        /// </summary>
        public SurfaceSlopeLabel(ObjectId labelId, ISurface ownerSurface) : base(labelId)
        {
            _labelId = labelId;

            if (ownerSurface != null)
            {
                _owner = ownerSurface;
            }
        }

        public SurfaceSlopeLabel(VmImportSlopeLabel labelData, ObjectId styleId, ObjectId surfaceId)
        {
            ObjectId newLabelid = ObjectId.Null;

            // Creation runs inside a committed transaction. Point1 and Point2 are reduced to X and
            // Y, because the Civil create calls take 2D points.
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, ((transaction) =>
            {
                // Any type other than SurfaceSlopeOnePoint takes the two-point path, so Point2 must be set.
                if (labelData.LabelType == LabelType.SurfaceSlopeOnePoint)
                {
                    newLabelid = Civil.SurfaceSlopeLabel.Create(surfaceId, new Point2d(labelData.Point1.X, labelData.Point1.Y), styleId);
                }
                else
                {
                    newLabelid = Civil.SurfaceSlopeLabel.Create(surfaceId, new Point2d(labelData.Point1.X, labelData.Point1.Y), new Point2d(labelData.Point2.X, labelData.Point2.Y), styleId);
                }
            }));

            // A null id after the transaction means no label was created; this is reported by
            // throwing, so the object is never left without an id.
            if (newLabelid == ObjectId.Null)
            {
                throw new Exception("Could not create label.");
            }

            _labelId = newLabelid;
            // The owner is wrapped from the surface the label was created on, so no search is
            // needed.
            _owner = new Surface(surfaceId);
        }

        /// <summary>
        /// Basic constructor to get a list.
        /// </summary>
        public SurfaceSlopeLabel() { }

        #endregion // Constructors

        #region Methods

        public override bool Create(ISurface ownerSurface)
        {
            // The owner is stored before creation and stays set even if creation throws.
            _owner = ownerSurface;
            ObjectId newLabelid = ObjectId.Null;

            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, ((transaction) =>
            {
                // The casts expect the concrete Surface, Point and StyleBase types. Location1,
                // Location2, Style and Type are read through their getters, which return the
                // pending fields while _labelId is still null.
                Surface surface = _owner as Surface;
                Point location1 = Location1 as Point;
                Point location2 = Location2 as Point;
                StyleBase style = Style as StyleBase;

                if (Type == LabelType.SurfaceSlopeOnePoint)
                {
                    // A one-point label needs only Location1, so location2 is read but not used on
                    // this path.
                    newLabelid = Civil.SurfaceSlopeLabel.Create(surface.ObjectId, location1.AsPoint2d, style.ObjectId);
                }
                else
                {
                    newLabelid = Civil.SurfaceSlopeLabel.Create(surface.ObjectId, location1.AsPoint2d, location2.AsPoint2d, style.ObjectId);
                }
            }));

            if (newLabelid == ObjectId.Null)
            {
                throw new Exception("Could not create label.");
            }

            _labelId = newLabelid;

            // A null id throws above, so any value this returns is true.
            return !_labelId.IsNull;
        }

        public override string ToString()
        {
            string retVal = "";

            // Produces the style name, the label kind name and X,Y of Location1, joined by "|",
            // with "|X,Y" of Location2 appended for two-point labels. Coordinates use the current
            // culture, so the decimal separator can be a comma.
            string labeltype = Type == LabelType.SurfaceSlopeTwoPoint ? ObjectNames.SlopeLabelTwoPoint : ObjectNames.SlopeLabelOnePoint;
            retVal = Style.Name + "|" + labeltype + "|" + Location1.X.ToString() + "," + Location1.Y.ToString();
            if (Type == LabelType.SurfaceSlopeTwoPoint) { retVal += "|" + Location2.X.ToString() + "," + Location2.Y.ToString(); }

            return retVal;
        }

        #endregion // Methods

        #region IXmlSerializable

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null; // Not used
        }

        public void ReadXml(XmlReader reader)
        {
            // Attributes are read first, while the reader is still positioned on the label's own
            // element.
            reader.MoveToContent();
            string styleName = reader.GetAttribute("Style");
            string labelType = reader.GetAttribute("Type");

            // An unknown style name falls back to the first slope style in the drawing and is
            // logged, so Style is set either way. The [0] lookup needs at least one slope label
            // style in the drawing.
            if (Civil3D.LabelStyles.SurfaceLabelStyleSlopeNames().Contains(styleName))
            {
                Style = new SurfaceSlopeLabelStyle(Civil3D.LabelStyles.SurfaceLabelStyleSlopeId(styleName));
            }
            else
            {
                string defaultName = Civil3D.LabelStyles.SurfaceLabelStyleSlopeNames()[0];
                Style = new SurfaceSlopeLabelStyle(Civil3D.LabelStyles.SurfaceLabelStyleSlopeId(defaultName));
                Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData($"Slope Label style '{styleName}' doesn't exist in the drawing. Swapped it with '{defaultName}'", MELMEVEX_Logger.Enums.LogLevel.Warning));
            }

            // Type is compared with the enum names that WriteXml writes; any other value, or a
            // missing attribute, leaves Type as it was.
            if (labelType == LabelType.SurfaceSlopeTwoPoint.ToString()) { Type = LabelType.SurfaceSlopeTwoPoint; }
            else if (labelType == LabelType.SurfaceSlopeOnePoint.ToString()) { Type = LabelType.SurfaceSlopeOnePoint; }

            // IsEmptyElement must be checked before ReadStartElement moves past the start tag. An
            // empty element has no children and no end tag to read.
            bool wasEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();

            if (!wasEmpty)
            {
                // XNode.ReadFrom consumes one whole child element and advances the reader, so the
                // loop stops at the first node that is not an element, normally the end tag.
                // Children other than Location1 and Location2 are read and discarded.
                while (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    System.Xml.Linq.XElement element = System.Xml.Linq.XNode.ReadFrom(reader) as System.Xml.Linq.XElement;

                    if (element.Name == "Location1")
                    {
                        // Coordinates start at 0 and are replaced only by attributes that exist
                        // and parse, so a missing Z keeps the value this constructor gives.
                        IPoint loc = new Point(0, 0);
                        var locationXAttribute = element.Attribute("X");
                        var locationYAttribute = element.Attribute("Y");
                        var locationZAttribute = element.Attribute("Z");

                        double x;
                        if (locationXAttribute != null && TryParseCoordinate(locationXAttribute.Value, out x)) { loc.X = x; }
                        double y;
                        if (locationYAttribute != null && TryParseCoordinate(locationYAttribute.Value, out y)) { loc.Y = y; }
                        double z;
                        if (locationZAttribute != null && TryParseCoordinate(locationZAttribute.Value, out z)) { loc.Z = z; }

                        // Like every setter here, this assignment is ignored if the Civil label
                        // already exists.
                        Location1 = loc;
                    }
                    if (element.Name == "Location2")
                    {
                        IPoint loc = new Point(0, 0);
                        var locationXAttribute = element.Attribute("X");
                        var locationYAttribute = element.Attribute("Y");
                        var locationZAttribute = element.Attribute("Z");

                        double x;
                        if (locationXAttribute != null && TryParseCoordinate(locationXAttribute.Value, out x)) { loc.X = x; }
                        double y;
                        if (locationYAttribute != null && TryParseCoordinate(locationYAttribute.Value, out y)) { loc.Y = y; }
                        double z;
                        if (locationZAttribute != null && TryParseCoordinate(locationZAttribute.Value, out z)) { loc.Z = z; }

                        Location2 = loc;
                    }
                }

                // Consumes the closing tag, so the caller's reader continues after this label's
                // element.
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // The Style attribute is written from the style's name, which ReadXml looks up as a
            // slope style name.
            writer.WriteAttributeString("Style", Style.Name);
            // Type is written as its enum name, which ReadXml matches exactly.
            writer.WriteAttributeString("Type", Type.ToString());

            writer.WriteStartElement("Location1");
            // "#.0000" gives four decimals and drops a zero integer part: 12.34567 becomes
            // "12.3457", 0.5 becomes ".5000" and 0 becomes ".0000".
            writer.WriteAttributeString("X", Location1.X.ToString("#.0000", CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Y", Location1.Y.ToString("#.0000", CultureInfo.InvariantCulture));
            // Z is written only when positive. Zero or negative elevations are left out, and
            // ReadXml then keeps its default Z.
            if (Location1.Z > 0) { writer.WriteAttributeString("Z", Location1.Z.ToString("#.0000", CultureInfo.InvariantCulture)); }
            writer.WriteEndElement();

            // Location2 is written only for two-point labels, the only kind for which Create uses
            // it.
            if (Type == LabelType.SurfaceSlopeTwoPoint)
            {
                writer.WriteStartElement("Location2");
                writer.WriteAttributeString("X", Location2.X.ToString("#.0000", CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", Location2.Y.ToString("#.0000", CultureInfo.InvariantCulture));
                if (Location2.Z > 0) { writer.WriteAttributeString("Z", Location2.Z.ToString("#.0000", CultureInfo.InvariantCulture)); }
                writer.WriteEndElement();
            }
        }

        #endregion // IXmlSerializable
    }
}
