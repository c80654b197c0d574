/*
 * Wraps a Civil 3D contour label group on a surface and serializes it to and from XML. Each
 * visibility flag and the point list has two modes. While the inherited `_labelId` is null, values
 * live in private backing fields. Once it refers to a drawing object, every get and set opens that
 * object in a transaction. The parameterless constructor plus `ReadXml` fills the backing fields,
 * and `Create` later turns them into a real label on a surface. The other constructors either wrap
 * an existing label or create one straight from import data.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;

using MELMEVEX_Logger;
using MELMEVEX_Logger.Enums;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.LabelStyles;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;

using SolsaTix.Objects.Styles;
using BridaLor.ViewModels;
using CalviVex.Localization;
using CalviVex.Modules;

using CivilContourLabelGroup = Autodesk.Civil.DatabaseServices.SurfaceContourLabelGroup;
#endregion

namespace SolsaTix.Objects.Labels
{
    public class SurfaceContourLabelGroup : LabelBase, ISurfaceContourLabelGroup, IXmlSerializable
    {
        #region Properties
        private IStyle _style;

        /// <summary>
        /// Setting this only stores the reference; it neither moves nor re-creates a label that
        /// already exists in the drawing.
        /// </summary>
        public ISurface Owner { get { return _owner; } set { _owner = value; } }

        /// <summary>
        /// Lists the three style names, each followed by the lowercased off keyword in parentheses
        /// when its visibility flag is false. Each flag read opens a transaction while the label
        /// exists.
        /// </summary>
        public string Name
        {
            get
            {
                string mName = MajorIsVisible ? MajorStyle.Name : MajorStyle.Name + "(" + Keywords.KeywordOff.ToLower() + ")";
                string nName = MinorIsVisible ? MinorStyle.Name : MinorStyle.Name + "(" + Keywords.KeywordOff.ToLower() + ")";
                string uName = UserIsVisible ? UserStyle.Name : UserStyle.Name + "(" + Keywords.KeywordOff.ToLower() + ")";
                return $"{mName}; {nName};{uName}";
            }
        }
        /// <summary>
        /// Setting this only replaces the wrapper; an existing drawing label keeps its style. The
        /// value is passed to the drawing only when `Create` builds a new label, and it is written
        /// by name in `WriteXml`.
        /// </summary>
        public ISurfaceContourLabelStyle MajorStyle { get; set; }

        private bool _majorVis;
        /// <summary>
        /// The same two-mode pattern is repeated by `MinorIsVisible`, `UserIsVisible` and
        /// `ContourLineVisible`, each mapped to its own Civil 3D flag.
        /// </summary>
        public bool MajorIsVisible
        {
            get
            {
                bool retVal = false;
                // A non-null id means a drawing object backs this wrapper, so the drawing is the
                // source of truth and `_majorVis` is ignored.
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        // The id must refer to a contour label group: the `as` cast otherwise
                        // yields null and the next line throws.
                        CivilContourLabelGroup o = tr.GetObject(_labelId, OpenMode.ForRead) as CivilContourLabelGroup;
                        retVal = o.IsMajorContourLabelVisible;
                    });
                }
                else
                {
                    // A detached wrapper, such as one built by the parameterless constructor and
                    // filled by `ReadXml`, keeps the value here until `Create` copies it onto the
                    // new label.
                    retVal = _majorVis;
                }
                return retVal;
            }
            set
            {
                // Writes through to the drawing object, opened for write. The backing field is
                // left untouched, so it may differ from the drawing afterward.
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        (tr.GetObject(_labelId, OpenMode.ForWrite) as CivilContourLabelGroup).IsMajorContourLabelVisible = value;
                    });
                }
                else
                {
                    _majorVis = value;
                }
            }
        }

        public ISurfaceContourLabelStyle MinorStyle { get; set; }

        private bool _minorVis;
        /// <summary>
        /// Same two-mode pattern as `MajorIsVisible`, mapped to the minor contour label flag.
        /// </summary>
        public bool MinorIsVisible
        {
            get
            {
                bool retVal = false;
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        CivilContourLabelGroup o = tr.GetObject(_labelId, OpenMode.ForRead) as CivilContourLabelGroup;
                        retVal = o.IsMinorContourLabelVisible;
                    });
                }
                else
                {
                    retVal = _minorVis;
                }
                return retVal;
            }
            set
            {
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        (tr.GetObject(_labelId, OpenMode.ForWrite) as CivilContourLabelGroup).IsMinorContourLabelVisible = value;
                    });
                }
                else
                {
                    _minorVis = value;
                }
            }
        }

        public ISurfaceContourLabelStyle UserStyle { get; set; }

        private bool _userVis;
        /// <summary>
        /// Same two-mode pattern as `MajorIsVisible`, mapped to the user contour label flag.
        /// </summary>
        public bool UserIsVisible
        {
            get
            {
                bool retVal = false;
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        CivilContourLabelGroup o = tr.GetObject(_labelId, OpenMode.ForRead) as CivilContourLabelGroup;
                        retVal = o.IsUserContourLabelVisible;
                    });
                }
                else
                {
                    retVal = _userVis;
                }
                return retVal;
            }
            set
            {
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        (tr.GetObject(_labelId, OpenMode.ForWrite) as CivilContourLabelGroup).IsUserContourLabelVisible = value;
                    });
                }
                else
                {
                    _userVis = value;
                }
            }
        }

        private bool _lineVis;
        /// <summary>
        /// Controls the label line itself rather than a contour level, and uses the same two-mode
        /// pattern.
        /// </summary>
        public bool ContourLineVisible
        {
            get
            {
                bool retVal = false;
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        CivilContourLabelGroup o = tr.GetObject(_labelId, OpenMode.ForRead) as CivilContourLabelGroup;
                        retVal = o.IsLabelLineVisible;
                    });
                }
                else
                {
                    retVal = _lineVis;
                }
                return retVal;
            }
            set
            {
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        (tr.GetObject(_labelId, OpenMode.ForWrite) as CivilContourLabelGroup).IsLabelLineVisible = value;
                    });
                }
                else
                {
                    _lineVis = value;
                }
            }
        }

        /// <summary>
        /// Holds the label line vertices for a detached wrapper; these become the 2D points passed
        /// to the drawing by `Create`.
        /// </summary>
        private List<IPoint> _points = new List<IPoint>();
        public List<IPoint> Points
        {
            get
            {
                // A new list is built on every read of a live label, so adding to or editing the
                // returned list does not change the drawing.
                List<IPoint> retVal = new List<IPoint>();
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        CivilContourLabelGroup o = tr.GetObject(_labelId, OpenMode.ForRead) as CivilContourLabelGroup;
                        // The drawing stores the label line as 2D points, so each one is converted
                        // into the program's `Point` type.
                        foreach (Point2d pt in o.LabelLinePoints)
                        {
                            retVal.Add(new Point(pt));
                        }
                    });
                }
                else
                {
                    // For a detached wrapper the stored list itself is returned, so a caller's
                    // edits do change `_points`.
                    retVal = _points;
                }
                return retVal;
            }
            set
            {
                // The assignment is silently dropped once a drawing label exists; the line
                // geometry of a live label cannot be replaced through this property.
                if (_labelId.IsNull)
                {
                    _points = value;
                }
            }
        }

        /// <summary>
        /// Always returns null and ignores assignment. A contour label group carries three styles,
        /// which are held by `MajorStyle`, `MinorStyle` and `UserStyle` instead.
        /// </summary>
        public override IStyle Style { get { return null; } set { } }
        #endregion

        #region Constructors
        /// <summary>
        /// Wraps an existing label and reads its three style ids inside one transaction. The owner
        /// is then found by searching every surface's label groups for this id.
        /// </summary>
        public SurfaceContourLabelGroup(ObjectId labelId) : base(labelId)
        {
            _labelId = labelId;
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                CivilContourLabelGroup o = tr.GetObject(labelId, OpenMode.ForRead) as CivilContourLabelGroup;
                MajorStyle = new SurfaceContourLabelStyle(o.MajorContourLabelStyleId);
                MinorStyle = new SurfaceContourLabelStyle(o.MinorContourLabelStyleId);
                UserStyle = new SurfaceContourLabelStyle(o.UserContourLabelStyleId);
            });
            // This search is linear in the number of surfaces and their label groups. If no
            // surface lists the id, `_owner` stays as the base constructor left it.
            foreach (Surface surface in Civil3D.Surfaces())
            {
                foreach (ObjectId id in CivilContourLabelGroup.GetAvailableLabelGroupIds(surface.ObjectId))
                {
                    if (id == labelId)
                    {
                        _owner = surface;
                        // Stops at the first surface that lists the id, which also ends the
                        // constructor.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Like the first constructor, but the caller names the owner by id. A null id leaves
        /// `_owner` unset instead of searching.
        /// </summary>
        public SurfaceContourLabelGroup(ObjectId labelId, ObjectId ownerSurface) : base(labelId)
        {
            _labelId = labelId;
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                CivilContourLabelGroup o = tr.GetObject(labelId, OpenMode.ForRead) as CivilContourLabelGroup;
                MajorStyle = new SurfaceContourLabelStyle(o.MajorContourLabelStyleId);
                MinorStyle = new SurfaceContourLabelStyle(o.MinorContourLabelStyleId);
                UserStyle = new SurfaceContourLabelStyle(o.UserContourLabelStyleId);
            });
            if (!ownerSurface.IsNull)
            {
                _owner = new Surface(ownerSurface);
            }
        }

        /// <summary>
        /// Like the id-based overload, but it reuses an existing surface wrapper; a null argument
        /// leaves `_owner` unset.
        /// </summary>
        public SurfaceContourLabelGroup(ObjectId labelId, ISurface ownerSurface) : base(labelId)
        {
            _labelId = labelId;
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                CivilContourLabelGroup o = tr.GetObject(labelId, OpenMode.ForRead) as CivilContourLabelGroup;
                MajorStyle = new SurfaceContourLabelStyle(o.MajorContourLabelStyleId);
                MinorStyle = new SurfaceContourLabelStyle(o.MinorContourLabelStyleId);
                UserStyle = new SurfaceContourLabelStyle(o.UserContourLabelStyleId);
            });
            if (ownerSurface != null)
            {
                _owner = ownerSurface;
            }
        }

        /// <summary>
        /// Creates a new label in the drawing from import data and sets three of its visibility
        /// flags in the same transaction. It then records the resulting id, the owner and the style
        /// wrappers.
        /// </summary>
        public SurfaceContourLabelGroup(VmImportContourGroup labelData, ObjectId surfaceId,
            ObjectId majorStyleId, ObjectId minorStyleId, ObjectId userStyleId)
        {
            ObjectId newLabelId = ObjectId.Null;
            Point2dCollection pts = new Point2dCollection();
            // Only X and Y are copied, because the Civil 3D create call takes a 2D point
            // collection.
            foreach (var pnt in labelData.Points)
            {
                pts.Add(new Point2d(pnt.X, pnt.Y));
            }
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                newLabelId = CivilContourLabelGroup.Create(surfaceId, pts, majorStyleId, minorStyleId, userStyleId);
                CivilContourLabelGroup l = tr.GetObject(newLabelId, OpenMode.ForWrite) as CivilContourLabelGroup;
                l.IsMajorContourLabelVisible = labelData.ShowMajorContour;
                l.IsMinorContourLabelVisible = labelData.ShowMinorContour;
                l.IsUserContourLabelVisible = labelData.ShowUserContour;
            });
            // `newLabelId` is set only inside the transaction lambda, so a null id here means
            // creation produced nothing and the constructor fails instead of leaving a detached
            // wrapper.
            if (newLabelId.IsNull) { throw new Exception("Could not create Contour Group Label."); }
            _labelId = newLabelId;
            _owner = new Surface(surfaceId);
            MajorStyle = new SurfaceContourLabelStyle(majorStyleId);
            MinorStyle = new SurfaceContourLabelStyle(minorStyleId);
            UserStyle = new SurfaceContourLabelStyle(userStyleId);
        }

        /// <summary>
        /// Gives `XmlSerializer` the parameterless constructor it needs. With no id set, every
        /// value then goes to the backing fields.
        /// </summary>
        public SurfaceContourLabelGroup() : base() { }

        #endregion

        #region Methods
        /// <summary>
        /// Turns a detached wrapper into a drawing label on `ownerSurface`. The owner is replaced
        /// in every case, but creation happens only when no label exists yet and the owner is not
        /// null. The result is true whenever a label id is now set, so calling it on an already
        /// live wrapper returns true without creating anything.
        /// </summary>
        public override bool Create(ISurface ownerSurface)
        {
            _owner = ownerSurface;
            if (_labelId.IsNull && _owner != null)
            {
                ObjectId newLabelId = ObjectId.Null;
                Point2dCollection pts = new Point2dCollection();
                // `_labelId` is still null here, so `Points` returns `_points`; the Z values are
                // dropped.
                foreach (var pnt in Points)
                {
                    pts.Add(new Point2d(pnt.X, pnt.Y));
                }
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    // The owner and the styles must be the concrete `Surface` and
                    // `SurfaceContourLabelStyle` types. With any other implementation the `as`
                    // casts yield null and reading `ObjectId` throws.
                    Surface s = _owner as Surface;
                    SurfaceContourLabelStyle mStyle = MajorStyle as SurfaceContourLabelStyle;
                    SurfaceContourLabelStyle nStyle = MinorStyle as SurfaceContourLabelStyle;
                    SurfaceContourLabelStyle uStyle = UserStyle as SurfaceContourLabelStyle;
                    newLabelId = CivilContourLabelGroup.Create(s.ObjectId, pts, mStyle.ObjectId, nStyle.ObjectId, uStyle.ObjectId);
                    CivilContourLabelGroup l = tr.GetObject(newLabelId, OpenMode.ForWrite) as CivilContourLabelGroup;
                    // `_labelId` is only assigned after this transaction, so these getters still
                    // read the backing fields filled by `ReadXml` or the setters rather than the
                    // new drawing object. Moving the assignment above them would make each flag
                    // copy onto itself.
                    l.IsMajorContourLabelVisible = MajorIsVisible;
                    l.IsMinorContourLabelVisible = MinorIsVisible;
                    l.IsUserContourLabelVisible = UserIsVisible;
                    l.IsLabelLineVisible = ContourLineVisible;
                });
                // From this point every property of this wrapper reads and writes the drawing
                // label.
                _labelId = newLabelId;
            }
            return !_labelId.IsNull;
        }

        /// <summary>
        /// Builds the styles section and then the points section, separated by a pipe. Example:
        /// visible styles M, N and U with points (1.5, 2) and (3, 4) give "M;N;U|1.5,2|3,4". A
        /// hidden minor style gives "M;N(off);U|…", where "off" stands for the lowercased off
        /// keyword.
        /// </summary>
        public override string ToString()
        {
            var builder = "";
            builder = MajorStyle.Name;
            if(!MajorIsVisible) { builder += "(" + Keywords.KeywordOff.ToLower() + ");"; } else { builder += ";"; }
            builder += MinorStyle.Name;
            if(!MinorIsVisible) { builder += "(" + Keywords.KeywordOff.ToLower() + ");"; } else { builder += ";"; }
            builder += UserStyle.Name;
            if(!UserIsVisible) { builder += "(" + Keywords.KeywordOff.ToLower() + ")|"; } else { builder += "|"; }
            // Each `Points` access on a live label re-reads the drawing and builds a new list, so
            // this loop opens several transactions per vertex.
            for(var i = 0; i < Points.Count; i++)
            {
                // The invariant culture keeps the decimal point a dot regardless of the user's
                // locale, so the commas only separate X from Y.
                builder += Points[i].X.ToString(CultureInfo.InvariantCulture) + "," + Points[i].Y.ToString(CultureInfo.InvariantCulture);
                if(i < Points.Count - 1) { builder += "|"; }
            }
            return builder;
        }
        #endregion
        #region IXmlSerializable Interface
        /// <summary>
        /// Returns null, which `IXmlSerializable` implementations are expected to do.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return (null);
        }

        /// <summary>
        /// Applies attributes and child elements through the property setters. On a wrapper from
        /// the parameterless constructor they all land in the backing fields; on a live wrapper the
        /// flags are written to the drawing and the points are ignored.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();

            // Attributes belong to the start element and must be read before `ReadStartElement`
            // moves past it. `bool.Parse` accepts "True" or "False" in any letter case and throws
            // on anything else.
            var lineAttribute = reader.GetAttribute("LineIsVisible");
            if (!string.IsNullOrEmpty(lineAttribute))
            {
                var visible = bool.Parse(lineAttribute);
                ContourLineVisible = visible;
            }

            // An empty element such as `<X/>` has no end tag, so the child loop and
            // `ReadEndElement` are skipped for it.
            bool isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!isEmptyElement)
            {
                // `XNode.ReadFrom` consumes one whole child element and leaves the reader on the
                // next node. Child names other than Major, Minor, User and Points are read and
                // discarded.
                while (reader.NodeType == XmlNodeType.Element)
                {
                    var element = XNode.ReadFrom(reader) as XElement;
                    if (element.Name == "Major")
                    {
                        var majorAttribute = element.Attribute("Style");
                        if (majorAttribute != null)
                        {
                            // A style is resolved by name against the drawing's contour label
                            // styles, because only the name is stored in the XML.
                            if (Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourNames().Contains(majorAttribute.Value))
                            {
                                MajorStyle = new SurfaceContourLabelStyle(Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourId(majorAttribute.Value));
                            }
                            else
                            {
                                // An unknown name falls back to the first listed style and logs
                                // the swap. If the drawing has no contour label styles, this index
                                // throws.
                                var defaultStyle = Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourNames()[0];
                                MajorStyle = new SurfaceContourLabelStyle(Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourId(defaultStyle));
                                Globals.Application.Logger.Current.Add(new LogData($"Major Contour style '{majorAttribute.Value}' doesn't exist in the drawing. Swapped it with '{defaultStyle}'", LogLevel.Info));
                            }
                        }
                        var majorVisibility = element.Attribute("IsVisible");
                        if(majorVisibility != null)
                        {
                            // A missing IsVisible attribute leaves the current flag unchanged; a
                            // malformed one makes `bool.Parse` throw.
                            MajorIsVisible = bool.Parse(majorVisibility.Value);
                        }
                    }

                    if (element.Name == "Minor")
                    {
                        var minorAttribute = element.Attribute("Style");
                        if (minorAttribute != null)
                        {
                            if (Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourNames().Contains(minorAttribute.Value))
                            {
                                MinorStyle = new SurfaceContourLabelStyle(Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourId(minorAttribute.Value));
                            }
                            else
                            {
                                var defaultStyle = Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourNames()[0];
                                MinorStyle = new SurfaceContourLabelStyle(Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourId(defaultStyle));
                                Globals.Application.Logger.Current.Add(new LogData($"Minor Contour style '{minorAttribute.Value}' doesn't exist in the drawing. Swapped it with '{defaultStyle}'", LogLevel.Info));
                            }
                        }
                        var minorVisibility = element.Attribute("IsVisible");
                        if (minorVisibility != null)
                        {
                            MinorIsVisible = bool.Parse(minorVisibility.Value);
                        }
                    }

                    if (element.Name == "User")
                    {
                        var userAttribute = element.Attribute("Style");
                        if (userAttribute != null)
                        {
                            if (Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourNames().Contains(userAttribute.Value))
                            {
                                UserStyle = new SurfaceContourLabelStyle(Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourId(userAttribute.Value));
                            }
                            else
                            {
                                var defaultStyle = Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourNames()[0];
                                UserStyle = new SurfaceContourLabelStyle(Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourId(defaultStyle));
                                Globals.Application.Logger.Current.Add(new LogData($"User Contour style '{userAttribute.Value}' doesn't exist in the drawing. Swapped it with '{defaultStyle}'", LogLevel.Info));
                            }
                        }
                        var userVisibility = element.Attribute("IsVisible");
                        if (userVisibility != null)
                        {
                            UserIsVisible = bool.Parse(userVisibility.Value);
                        }
                    }

                    if (element.Name == "Points")
                    {
                        List<IPoint> pts = new List<IPoint>();
                        // A Points element with no children leaves the existing point list as it
                        // was, rather than clearing it.
                        if (element.HasElements)
                        {
                            foreach (XElement pnt in element.Elements())
                            {
                                // Every child element counts as a point whatever its name. A
                                // missing or unparsable coordinate keeps the value given by `new
                                // Point(0, 0)`.
                                IPoint newPt = new Point(0, 0);
                                XAttribute x = pnt.Attribute("X");
                                XAttribute y = pnt.Attribute("Y");
                                XAttribute z = pnt.Attribute("Z");

                                double pX;
                                if (x != null && TryParseCoordinate(x.Value, out pX))
                                {
                                    newPt.X = pX;
                                }

                                double pY;
                                if (y != null && TryParseCoordinate(y.Value, out pY))
                                {
                                    newPt.Y = pY;
                                }

                                double pZ;
                                if (z != null && TryParseCoordinate(z.Value, out pZ))
                                {
                                    newPt.Z = pZ;
                                }

                                pts.Add(newPt);
                            }
                            // A live wrapper drops this assignment in the `Points` setter.
                            Points = pts;
                        }
                    }
                }
                // Consumes the closing tag of this object's element, so the caller's reader
                // continues at the next sibling.
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // The attribute must be written before the first child element, while the writer is
            // still on this object's start tag. `bool.ToString` produces "True" or "False", which
            // `ReadXml` parses back.
            writer.WriteAttributeString("LineIsVisible", ContourLineVisible.ToString());
            writer.WriteStartElement("Major");
            // Only the style name is stored; `ReadXml` looks it up again by name in the target
            // drawing.
            writer.WriteAttributeString("Style", MajorStyle.Name);
            writer.WriteAttributeString("IsVisible", MajorIsVisible.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("Minor");
            writer.WriteAttributeString("Style", MinorStyle.Name);
            writer.WriteAttributeString("IsVisible", MinorIsVisible.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("User");
            writer.WriteAttributeString("Style", UserStyle.Name);
            writer.WriteAttributeString("IsVisible", UserIsVisible.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("Points");
            foreach (var pnt in Points)
            {
                writer.WriteStartElement("Point");
                // "#.0000" drops the leading zero, so 0.5 is written as ".5000" and zero as
                // ".0000"; the read still accepts both. Both are written with a dot, so a file
                // round-trips across cultures with a different decimal separator.
                writer.WriteAttributeString("X", pnt.X.ToString("#.0000", CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", pnt.Y.ToString("#.0000", CultureInfo.InvariantCulture));
                // Z is written only when positive, so a zero or negative elevation is omitted. On
                // reading, that point keeps the Z from `new Point(0, 0)`.
                if (pnt.Z > 0) {
                    writer.WriteAttributeString("Z", pnt.Z.ToString("#.0000", CultureInfo.InvariantCulture));
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        #endregion
    }
}
