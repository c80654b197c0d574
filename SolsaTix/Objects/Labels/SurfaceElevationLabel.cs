/*
 * Wraps a Civil 3D surface elevation (spot) label so it can be edited, created and saved to XML
 * through the project's label interfaces. An instance is either bound, when _labelId points at a
 * label in the active drawing, or unbound, when _labelId is null. While unbound, each property
 * stores its value in a private field. Once bound, getters read the drawing entity inside a
 * transaction, and the Location, rotation and DraggedLocation setters write back to it. The usual
 * flow is to build an unbound instance, fill it from ReadXml or the setters, then call Create with
 * a surface to make the drawing label from those cached values. WriteXml and ToString read the
 * same properties, so they work in either state.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using SolsaTix.Objects.Styles;
using BridaLor.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using CalviVex.Modules;
using MELMEVEX_Logger;
using MELMEVEX_Logger.Enums;
using CivilSurfaceElevationLabel = Autodesk.Civil.DatabaseServices.SurfaceElevationLabel;
using CivilSurface = Autodesk.Civil.DatabaseServices.Surface;

namespace SolsaTix.Objects.Labels
{
    /// <summary>
    /// Every property has two paths: a bound path that opens _labelId in a transaction and uses the
    /// entity, and an unbound path that uses the matching field below.
    /// </summary>
    public class SurfaceElevationLabel : LabelBase, ISurfaceElevationLabel, IXmlSerializable
    {
        /// <summary>
        /// Cached marker style, used only while no drawing label is bound. Binding leaves this and
        /// the other cached fields untouched; the properties simply stop consulting them.
        /// </summary>
        private IMarkerStyle _marker = null;
        /// <summary>
        /// Location and _draggedLocation start as two separate origin points, so
        /// ReferenceEquals(DraggedLocation, Location) in Create is false unless the same instance
        /// is assigned to both.
        /// </summary>
        private IPoint _location = new Point(0, 0, 0);
        private IPoint _draggedLocation = new Point(0, 0, 0);
        /// <summary>
        /// Cached text rotation, copied to the entity's RotationAngle by Create.
        /// </summary>
        private double _rotation = 0;
        /// <summary>
        /// Cached anchor marker rotation, copied to AnchorMarkerRotationAngle by Create.
        /// </summary>
        private double _markerRotation = 0;
        /// <summary>
        /// Cached label style. Create needs it to be a StyleBase so it can pass its ObjectId.
        /// </summary>
        private IStyle _style = null;

        #region Properties


        /// <summary>
        /// Plain accessor for the owning surface. The constructors and Create set it, and none of
        /// the properties below depend on it.
        /// </summary>
        public ISurface Owner { get => _owner; set => _owner = value; }

        
        /// <summary>
        /// When bound, each read builds a new MarkerStyle from the entity's AnchorMarkerStyleId.
        /// The setter only affects the unbound cache.
        /// </summary>
        public IMarkerStyle MarkerStyle
        {
            get
            {
                IMarkerStyle retVal = null;
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        (tr) =>
                        {
                            // If the id does not open as a surface elevation label, retVal stays
                            // null and the getter returns null.
                            if (tr.GetObject(_labelId, OpenMode.ForRead) is CivilSurfaceElevationLabel label)
                                retVal = new MarkerStyle(label.AnchorMarkerStyleId);
                        });
                }
                else
                {
                    retVal = _marker;
                }
                return retVal;
            }
            // When bound, the assignment is silently dropped, so the drawing label's marker style
            // cannot be changed through this property.
            set { if (_labelId.IsNull) _marker = value; }
        }

        
        /// <summary>
        /// When bound, the getter wraps the entity's anchor location in a new Point on each call,
        /// so two reads never return the same instance.
        /// </summary>
        public IPoint Location
        {
            get
            {
                IPoint retVal = null;
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        (tr) =>
                        {
                            if (tr.GetObject(_labelId, OpenMode.ForRead) is CivilSurfaceElevationLabel label)
                                retVal = new Point(label.Location);
                        });
                }
                else
                {
                    retVal = _location;
                }
                return retVal;
            }
            set
            {
                // Unbound: the caller's point object itself is kept, not a copy of its
                // coordinates.
                if (_labelId.IsNull)
                {
                    _location = value;
                }
                else
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        (tr) =>
                        {
                            // The bound path expects value to be a Point, because it needs
                            // AsPoint2d.
                            Point point = value as Point;

                            // Only X and Y are written to the entity, so any Z in value is dropped
                            // when bound.
                            if (tr.GetObject(_labelId, OpenMode.ForWrite) is CivilSurfaceElevationLabel label)
                                label.Location = point.AsPoint2d;
                        });
                }
            }
        }
        
        /// <summary>
        /// Anchor marker rotation. It is NaN when a bound id does not resolve to an elevation
        /// label.
        /// </summary>
        public double MarkerRotation
        {
            get
            {
                double retVal = double.NaN;
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        (tr) =>
                        {
                            if (tr.GetObject(_labelId, OpenMode.ForRead) is CivilSurfaceElevationLabel label)
                                retVal = label.AnchorMarkerRotationAngle;
                        });
                }
                else
                {
                    retVal = _markerRotation;
                }
                return retVal;
            }
            set
            {
                if (_labelId.IsNull)
                {
                    _markerRotation = value;
                }
                else
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        (tr) =>
                        {
                            if (tr.GetObject(_labelId, OpenMode.ForWrite) is CivilSurfaceElevationLabel label)
                                label.AnchorMarkerRotationAngle = value;
                        });
                }
            }
        }
        
        /// <summary>
        /// Text rotation of the label, with the same bound and unbound split as MarkerRotation. It
        /// returns NaN for an id that is not an elevation label.
        /// </summary>
        public override double Rotation
        {
            get
            {
                double retVal = double.NaN;
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        (tr) =>
                        {
                            if (tr.GetObject(_labelId, OpenMode.ForRead) is CivilSurfaceElevationLabel label)
                                retVal = label.RotationAngle;
                        });
                }
                else
                {
                    retVal = _rotation;
                }
                return retVal;
            }
            set
            {
                if (_labelId.IsNull)
                {
                    _rotation = value;
                }
                else
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        (tr) =>
                        {
                            if (tr.GetObject(_labelId, OpenMode.ForWrite) is CivilSurfaceElevationLabel label)
                                label.RotationAngle = value;
                        });
                }
            }
        }

        /// <summary>
        /// Dragged position of the label text, stored on the entity as LabelLocation. Unlike
        /// Location, it is read and written as a full 3D point.
        /// </summary>
        public override IPoint DraggedLocation
        {
            get
            {
                IPoint retVal = null;
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        (tr) =>
                        {
                            if (tr.GetObject(_labelId, OpenMode.ForRead) is CivilSurfaceElevationLabel label)
                                retVal = new Point(label.LabelLocation);
                        });
                }
                else
                {
                    retVal = _draggedLocation;
                }
                return retVal;
            }
            set
            {
                if (_labelId.IsNull)
                {
                    _draggedLocation = value;
                }
                else
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        (tr) =>
                        {
                            // As in Location, value must be a Point here. Its Z is kept through
                            // AsPoint3d.
                            Point point = value as Point;

                            if (tr.GetObject(_labelId, OpenMode.ForWrite) is CivilSurfaceElevationLabel label)
                                label.LabelLocation = point.AsPoint3d;
                        });
                }
            }
        }
        
        /// <summary>
        /// When bound, each read builds a new SurfaceElevationLabelStyle from the entity's StyleId.
        /// The setter is ignored once bound.
        /// </summary>
        public override IStyle Style
        {
            get
            {
                IStyle retVal = null;
                if (!_labelId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        (tr) =>
                        {
                            if (tr.GetObject(_labelId, OpenMode.ForRead) is CivilSurfaceElevationLabel label)
                                retVal = new SurfaceElevationLabelStyle(label.StyleId);
                        });
                }
                else
                {
                    retVal = _style;
                }
                return retVal;
            }
            set { if (_labelId.IsNull) _style = value; }
        }


        #endregion
        #region Constructors

        /// <summary>
        /// Binds to an existing label. The owner surface is wrapped only when both ids are
        /// non-null, so a null labelId leaves the instance unbound and ignores ownerSurface.
        /// </summary>
        public SurfaceElevationLabel(ObjectId labelId, ObjectId ownerSurface)
            : base(labelId)
        {
            // Validate our object id
            if (!labelId.IsNull)
            {
                // Connect our object id to the actual label
                _labelId = labelId;

                // Validate our owner surface
                if (!ownerSurface.IsNull)
                {
                    _owner = new Surface(ownerSurface);
                }
            }
        }
        /// <summary>
        /// Same as the ObjectId overload, but it reuses an existing ISurface wrapper instead of
        /// creating a new Surface.
        /// </summary>
        public SurfaceElevationLabel(ObjectId labelId, ISurface ownerSurface)
            : base(labelId)
        {
            // Validate our object id
            if (!labelId.IsNull)
            {
                // Connect our object id to the actual label
                _labelId = labelId;

                // Validate our owner surface
                if (ownerSurface != null)
                {
                    _owner = ownerSurface;
                }
            }
        }
        /// <summary>
        /// Binds to an existing label and finds its owner by scanning every surface in the drawing.
        /// This can be slow with many surfaces or labels.
        /// </summary>
        public SurfaceElevationLabel(ObjectId labelId)
            : base(labelId)
        {
            // Validate our object id
            if (!labelId.IsNull)
            {
                // Connect our object id to the actual label
                _labelId = labelId;

                // Find our base surface label owner
                var surfaces = Civil3D.Surfaces();
                // For each surface, the surface elevation labels it has are listed, and labelId is
                // compared with each of them.
                foreach (Surface surface in surfaces)
                {
                    ObjectIdCollection labelIds = CivilSurfaceElevationLabel.GetAvailableSurfaceElevationLabelIds(surface.ObjectId);
                    foreach (object id in labelIds)
                    {
                        if ((ObjectId)id == labelId)
                        {
                            _owner = surface;
                            // The first surface that lists the label wins. If none does, _owner is
                            // left unset while the label stays bound.
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Creates a new drawing label from imported data and binds to it. The label is anchored at
        /// the XY of InsertionLocation with the given label and marker styles.
        /// </summary>
        public SurfaceElevationLabel(VmImportElevationLabel labelData, ObjectId styleId, ObjectId markerStyleId, ObjectId surfaceId)
        {
            ObjectId newLabelId = ObjectId.Null;
            // Create our label
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                (tr) =>
                {
                    newLabelId = CivilSurfaceElevationLabel.Create(surfaceId,
                        new Point2d(labelData.InsertionLocation.X, labelData.InsertionLocation.Y),
                        styleId, markerStyleId);

                    if (tr.GetObject(newLabelId, OpenMode.ForWrite) is CivilSurfaceElevationLabel elevLabel)
                    {
                        // This is a reference check, not a coordinate comparison. A DraggedPoint
                        // object equal in value to InsertionLocation but distinct from it still
                        // moves the text.
                        if (!ReferenceEquals(labelData.DraggedPoint, labelData.InsertionLocation))
                        {
                            // Check to see if we have a Z measurement
                            if (double.IsNaN(labelData.DraggedPoint.Z))
                            {
                                // A NaN Z means the import gave no elevation, so the surface is
                                // opened to sample one at the dragged XY.
                                CivilSurface surface = AutoCAD.GetDBObject(surfaceId, OpenMode.ForRead) as CivilSurface;

                                // Find it on the surface
                                double z = surface.FindElevationAtXY(labelData.DraggedPoint.X, labelData.DraggedPoint.Y);

                                elevLabel.LabelLocation = new Point3d(labelData.DraggedPoint.X, labelData.DraggedPoint.Y, z);
                            }
                            else
                            {
                                elevLabel.LabelLocation = new Point3d(labelData.DraggedPoint.X, labelData.DraggedPoint.Y, labelData.DraggedPoint.Z);
                            }
                        }

                        // Only positive rotations are applied. Zero or negative values leave the
                        // style's default RotationAngle.
                        if (labelData.Rotation > 0)
                        {
                            elevLabel.RotationAngle = labelData.Rotation;
                        }
                    }
                });

            // Validate our new label
            if (newLabelId.IsNull)
                throw new Exception("Could not create label.");

            // Reaching here means Create returned a non-null id. Otherwise the exception above is
            // thrown and the instance is never bound.
            _labelId = newLabelId;
            _owner = new Surface(surfaceId);
        }

        /// <summary>
        /// Creates a plain label at insertionPoint with the given styles and binds to it. No
        /// dragged location or rotation is set.
        /// </summary>
        public SurfaceElevationLabel(ObjectId styleId, ObjectId markerStyleId, ObjectId surfaceId, Point2d insertionPoint)
        {
            ObjectId newLabelId = ObjectId.Null;
            // Create our label
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                (tr) =>
                {
                    newLabelId = CivilSurfaceElevationLabel.Create(surfaceId,
                        insertionPoint, styleId, markerStyleId);
                });

            //Validate our new label
            if (newLabelId.IsNull)
                throw new Exception("Could not create label.");

            _labelId = newLabelId;
            _owner = new Surface(surfaceId);
        }
        /// <summary>
        /// Leaves the instance unbound. This is the form XmlSerializer needs before it calls
        /// ReadXml.
        /// </summary>
        public SurfaceElevationLabel()
        {
        }

        #endregion

        #region Create

        /// <summary>
        /// Turns the cached unbound values into a drawing label on ownerSurface. _owner is replaced
        /// even when the instance is already bound, and in that case nothing else changes.
        /// </summary>
        public override bool Create(ISurface ownerSurface)
        {
            _owner = ownerSurface;
            // A null ownerSurface skips creation. The method then returns false unless a label was
            // already bound.
            if (_labelId.IsNull && _owner != null)
            {
                ObjectId newLabelId = ObjectId.Null;
                // Create our label
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                (tr) =>
                {
                    // These reads must come before _labelId is set, because only the unbound path
                    // returns the cached fields. Read afterwards, they would come from the new
                    // entity. The casts require Surface, Point and StyleBase instances, and
                    // null-valued properties are dereferenced below.
                    Surface parent = _owner as Surface;
                    Point location = Location as Point;
                    StyleBase labelStyle = Style as StyleBase;
                    double rotation = Rotation;
                    double markerRotation = MarkerRotation;
                    Point draggedLocation = DraggedLocation as Point;
                    StyleBase markerStyle = MarkerStyle as StyleBase;
                    // The label is anchored at the 2D location with the cached label and marker
                    // styles.
                    newLabelId = CivilSurfaceElevationLabel.Create(parent.ObjectId, location.AsPoint2d, labelStyle.ObjectId, markerStyle.ObjectId);
                    // Validate our location
                    CivilSurfaceElevationLabel surfaceElevLabel = AutoCAD.GetDBObject(newLabelId, OpenMode.ForWrite) as CivilSurfaceElevationLabel;
                    // This is true whenever the two properties hold different point objects, which
                    // is the default state.
                    if (!ReferenceEquals(DraggedLocation, Location))
                    {
                        // Both coordinates must be non-zero. For example, a dragged point of (0,
                        // 50) or (30, 0) is ignored, and the text stays at the anchor.
                        if (draggedLocation.AsPoint2d.X != 0)
                            if (draggedLocation.AsPoint2d.Y != 0)
                                surfaceElevLabel.LabelLocation = draggedLocation.AsPoint3d;
                    }

                    // Unlike the import constructor, both rotations are always applied here,
                    // including zero and negative values.
                    surfaceElevLabel.RotationAngle = rotation;

                    surfaceElevLabel.AnchorMarkerRotationAngle = markerRotation;
                });
                // Validate our new label
                if (newLabelId.IsNull)
                    throw new Exception("Could not create label.");

                _labelId = newLabelId;
            }
            // The result reports whether a label is now bound, whether it was made here or existed
            // before the call.
            return !_labelId.IsNull;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Produces style name|marker name|x,y|dragged x,dragged y,dragged z|rotation. A NaN
        /// dragged Z prints as 0.0. Numbers use the current culture, and each property read opens
        /// its own transaction when bound. A null Style or MarkerStyle makes the call throw.
        /// </summary>
        public override string ToString()
        {
            return $"{Style.Name}|{MarkerStyle.Name}|{Location.X.ToString()},{Location.Y.ToString()}|{DraggedLocation.X.ToString()},{DraggedLocation.Y.ToString()},{(double.IsNaN(DraggedLocation.Z) ? "0.0" : DraggedLocation.Z.ToString())}|{Rotation.ToString()}";
        }

        #region XML STUFF

        /// <summary>
        /// Returning null follows the IXmlSerializable convention of supplying no schema.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Fills this instance from a SurfaceElevationLabel element. Values go through the property
        /// setters, so on a bound instance the marker and style settings are ignored, while
        /// location and rotation changes are written to the drawing.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();

            // Any other element name leaves the reader where it is and sets nothing.
            if (reader.Name == "SurfaceElevationLabel")
            {

                string labelStyle = reader.GetAttribute("Style");
                // The Style attribute is matched against the drawing's spot label style names. An
                // unknown name falls back to the first name in that list and logs the swap at Info
                // level.
                if(Civil3D.LabelStyles.SurfaceLabelStyleSpotNames().Contains(labelStyle))
                {
                    Style = new SurfaceElevationLabelStyle(Civil3D.LabelStyles.SurfaceLabelStyleSpotId(labelStyle));
                }
                else
                {
                    string defaultLabelStyle = Civil3D.LabelStyles.SurfaceLabelStyleSpotNames()[0];
                    Style = new SurfaceElevationLabelStyle(Civil3D.LabelStyles.SurfaceLabelStyleSpotId(defaultLabelStyle));
                    Globals.Application.Logger.Current.Add(new LogData($"Spot Elevation Label style '{labelStyle}' doesn't exist in the drawing. Swapped it with '{defaultLabelStyle}'", LogLevel.Info));
                }
                
                // IsEmptyElement must be read before ReadStartElement, which moves the reader off
                // this element. A self-closed element has no children and no end tag to consume.
                bool b = reader.IsEmptyElement; // Element is self closed
                reader.ReadStartElement(); // Read past Element Opening

                if (!(b))
                {
                    // XNode.ReadFrom consumes a whole child element and advances the reader. The
                    // loop ends at the first node that is not an element, which is expected to be
                    // the closing tag. Unknown child elements are read and ignored.
                    while (reader.NodeType == XmlNodeType.Element) // More elements
                    {
                        // Read in the element
                        XElement element = XNode.ReadFrom(reader) as XElement;

                        if (element.Name == "Marker")
                        {
                            string markerStyleName = element.Value;
                            // An empty marker name keeps the current marker style. An unknown name
                            // falls back to the first marker style name in the drawing and is
                            // logged.
                            if (!string.IsNullOrEmpty(markerStyleName))
                            {
                                if (Civil3D.Styles.MarkerStyleNames().Contains(markerStyleName))
                                {
                                    MarkerStyle = new MarkerStyle(Civil3D.Styles.MarkerStyleId(markerStyleName));
                                }
                                else
                                {
                                    string defaultMarkerStyleName = Civil3D.Styles.MarkerStyleNames()[0];
                                    MarkerStyle = new MarkerStyle(Civil3D.Styles.MarkerStyleId(defaultMarkerStyleName));
                                    Globals.Application.Logger.Current.Add(new LogData($"Marker style '{markerStyleName}' doesn't exist in the drawing. Swapped it with {defaultMarkerStyleName}", LogLevel.Info));
                                }
                            }

                            XAttribute rotationAtt = element.Attribute("Rotation");
                            if (rotationAtt != null)
                            {
                                double markerRotation;
                                // The parse result is not checked. Only a value above zero is
                                // applied, so a zero, negative or unreadable rotation keeps the
                                // current value.
                                TryParseCoordinate(rotationAtt.Value, out markerRotation);
                                if (markerRotation > 0)
                                {
                                    MarkerRotation = markerRotation;
                                }
                            }
                        }

                        if (element.Name == "Location")
                        {
                            // Attributes that are missing or fail to parse keep the new point's
                            // defaults. For example, an element with only X="5" gives X 5 and Y 0.
                            IPoint location = new Point(0, 0);

                            XAttribute xAtt = element.Attribute("X");
                            XAttribute yAtt = element.Attribute("Y");
                            XAttribute zAtt = element.Attribute("Z");

                            double x;
                            if (xAtt != null && TryParseCoordinate(xAtt.Value, out x))
                            {
                                location.X = x;
                            }
                            double y;
                            if (yAtt != null && TryParseCoordinate(yAtt.Value, out y))
                            {
                                location.Y = y;
                            }
                            double z;
                            if (zAtt != null && TryParseCoordinate(zAtt.Value, out z))
                            {
                                location.Z = z;
                            }

                            Location = location;
                        }

                        // Parsed the same way as Location. An absent DraggedLocation element
                        // leaves the cached dragged point unchanged.
                        if (element.Name == "DraggedLocation")
                        {
                            IPoint draggedLocation = new Point(0, 0);

                            XAttribute xAtt = element.Attribute("X");
                            XAttribute yAtt = element.Attribute("Y");
                            XAttribute zAtt = element.Attribute("Z");

                            double x;
                            if (xAtt != null && TryParseCoordinate(xAtt.Value, out x))
                            {
                                draggedLocation.X = x;
                            }
                            double y;
                            if (yAtt != null && TryParseCoordinate(yAtt.Value, out y))
                            {
                                draggedLocation.Y = y;
                            }
                            double z;
                            if (zAtt != null && TryParseCoordinate(zAtt.Value, out z))
                            {
                                draggedLocation.Z = z;
                            }

                            DraggedLocation = draggedLocation;
                        }

                        if (element.Name == "Rotation")
                        {

                            double rotation;
                            TryParseCoordinate(element.Value, out rotation);
                            // As with marker rotation, only positive values are applied, so a
                            // negative rotation cannot be restored from XML.
                            if (rotation > 0)
                            {
                                Rotation = rotation;
                            }
                        }

                    }

                    reader.ReadEndElement(); // Read our closing element
                }

            }

        }

        /// <summary>
        /// Writes only attributes and child elements, because the serializer writes the enclosing
        /// element. ReadXml expects that element to be named SurfaceElevationLabel.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // The Style attribute carries Name, and ReadXml resolves this attribute against the
            // drawing's spot label style names.
            writer.WriteAttributeString("Style", this.Name);
            if (MarkerStyle != null)
            {
                writer.WriteStartElement("Marker");
                // Zero rotation is omitted, which matches ReadXml keeping its default when the
                // attribute is absent.
                if (MarkerRotation != 0)
                {
                    // The "#.0000" format drops a zero integer part. For example, 1.5 is written
                    // as 1.5000 and 0.25 as .2500.
                    writer.WriteAttributeString("Rotation", MarkerRotation.ToString("#.0000", CultureInfo.InvariantCulture));
                }
                writer.WriteString(MarkerStyle.Name);
                writer.WriteEndElement();
            }


            writer.WriteStartElement("Location");
            writer.WriteAttributeString("X", Location.X.ToString("#.0000", CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Y", Location.Y.ToString("#.0000", CultureInfo.InvariantCulture));
            // Z is written only when positive. A zero or negative elevation is omitted and reads
            // back as the new point's default.
            if (Location.Z > 0)
            {
                writer.WriteAttributeString("Z", Location.Z.ToString("#.0000", CultureInfo.InvariantCulture));
            }
            writer.WriteEndElement();

            // The non-short-circuit & evaluates both sides, and both X and Y must differ. For
            // example, Location (10, 20) with dragged (10, 30) writes no DraggedLocation element.
            if (DraggedLocation.X != Location.X & DraggedLocation.Y != Location.Y)
            {
                writer.WriteStartElement("DraggedLocation");
                writer.WriteAttributeString("X", DraggedLocation.X.ToString("#.0000", CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", DraggedLocation.Y.ToString("#.0000", CultureInfo.InvariantCulture));
                if (DraggedLocation.Z > 0)
                {
                    writer.WriteAttributeString("Z", DraggedLocation.Z.ToString("#.0000", CultureInfo.InvariantCulture));
                }
                writer.WriteEndElement();
            }

            // Only positive rotations are written, mirroring ReadXml, which applies only values
            // above zero.
            if (Rotation > 0)
            {
                writer.WriteElementString("Rotation", Rotation.ToString("#.0000", CultureInfo.InvariantCulture));
            }
        }

        #endregion

        #endregion
    }
}
