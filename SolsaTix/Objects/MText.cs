/*
 * Wraps one AutoCAD MText entity by its object id and reads and writes the live entity instead of
 * caching its values. The getters for text, style, width, height, text height and rotation each
 * open the entity by id in a committed transaction on the active database and cast it to the
 * database MText. If the id is null or the object is not an MText, they fall back to an empty
 * string or zero. One constructor creates the entity through the AutoCAD helper, applies layer,
 * style, height and width, records the id and builds the XData helper. The other only wraps an
 * existing id.
 */
using Autodesk.AutoCAD.Geometry;

using SolsaTix.Classes;


namespace SolsaTix.Objects
{
    public class MText : DBObject, LorroRen.Interfaces.IMText
    {
        private LorroRen.Interfaces.IPoint _location;

        /// <summary>
        /// True only while the wrapper holds a non-null id whose object has not been erased. A
        /// wrapper around an erased entity keeps its id but reports false.
        /// </summary>
        public bool IsDrawn => !ObjectId.IsNull && !ObjectId.IsErased;

        /// <summary>
        /// Zero stands for no entity; otherwise this is the numeric value of the database handle.
        /// </summary>
        public long Handle => this.ObjectId == Autodesk.AutoCAD.DatabaseServices.ObjectId.Null ? 0L : this.ObjectId.Handle.Value;

        public LorroRen.Interfaces.IPoint Location { get => this._location; set => this._location = value; }

        public string Content
        {
            get
            {
                // Stays empty when the id is null or the id does not open as an MText.
                string retVal = "";
                if (ObjectId != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                {
                    // Reads go through a committed transaction on the active database and open the
                    // entity for read only.
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        tr =>
                        {
                            var t = tr.GetObject(ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.MText;
                            if (t != null)
                            {
                                retVal = t.Contents;
                            }
                        });
                }

                return retVal;
            }

            set
            {
                // With a null id the assignment does nothing, and no entity is created here.
                if (ObjectId != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        tr =>
                        {
                            var t = tr.GetObject(ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.MText;
                            if (t != null)
                            {
                                // These are the raw MText contents, so any formatting codes in the
                                // value are stored as given.
                                t.Contents = value;
                            }
                        });
                }
            }
        }

        public string StyleName
        {
            get
            {
                string retVal = "";
                if (ObjectId != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        tr =>
                        {
                            var t = tr.GetObject(ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.MText;
                            if (t != null)
                            {
                                // Reports the style name as the entity gives it; it is empty when
                                // there is no entity.
                                retVal = t.TextStyleName;
                            }
                        });
                }

                return retVal;
            }

            set
            {
                if (ObjectId != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        tr =>
                        {
                            var t = tr.GetObject(ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.MText;
                            if (t != null)
                            {
                                // The entity stores its style by id, so the Styles helper turns
                                // the name into an id before assignment.
                                t.TextStyleId = AutoCAD.Styles.TextStyleId(value);
                            }
                        });
                }
            }
        }

        public long StyleHandle { get { return 0; } set => _ = value; }

        public double Width
        {
            get
            {
                // Width, Height, TextHeight and Rotation share one pattern: zero when the id is
                // null or does not open as an MText, otherwise the entity's own value.
                double retVal = 0d;
                if (ObjectId != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        tr =>
                        {
                            var t = tr.GetObject(ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.MText;
                            if (t != null)
                            {
                                retVal = t.Width;
                            }
                        });
                }

                return retVal;
            }

            set => _ = value;
        }

        public double Height
        {
            get
            {
                double retVal = 0d;
                if (ObjectId != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        tr =>
                        {
                            var t = tr.GetObject(ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.MText;
                            if (t != null)
                            {
                                retVal = t.Height;
                            }
                        });
                }

                return retVal;
            }

            set => _ = value;
        }

        public double TextHeight
        {
            get
            {
                double retVal = 0d;
                if (ObjectId != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        tr =>
                        {
                            var t = tr.GetObject(ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.MText;
                            if (t != null)
                            {
                                retVal = t.TextHeight;
                            }
                        });
                }

                return retVal;
            }

            set => _ = value;
        }

        public double Rotation
        {
            get
            {
                double retVal = 0d;
                if (ObjectId != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                        tr =>
                        {
                            var t = tr.GetObject(ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.MText;
                            if (t != null)
                            {
                                // The entity's rotation angle is in radians, as AutoCAD stores
                                // angles.
                                retVal = t.Rotation;
                            }
                        });
                }

                return retVal;
            }

            set => _ = value;
        }

        public MText(LorroRen.Interfaces.IPoint insPoint, string text, string layerName = "0", string styleName = "Standard", double textHeight = 0, double textWidth = 0, bool useCurrentSpace = false)
        {
            // Only this project's Point is accepted. Another IPoint implementation makes the cast
            // throw InvalidCastException, and a null point fails when AsPoint3d is read.
            var pt = (SolsaTix.Objects.Point)insPoint;

            // The entity goes into the current paper space when useCurrentSpace is true and into
            // model space otherwise, before any property is set.
            Autodesk.AutoCAD.DatabaseServices.ObjectId mtextId = AutoCAD.CreateMText(pt.AsPoint3d, text, useCurrentSpace ? AutoCAD.CurrentPaperSpace() : AutoCAD.ModelSpace());

            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database,
                tr =>
                {
                    // The new entity is reopened for write to apply layer, style, height and
                    // width. The layer name is assigned as given, while the style name is resolved
                    // to an id first.
                    var t = AutoCAD.GetDBObject(mtextId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.MText;
                    if (t != null)
                    {
                        t.Layer = layerName;
                        t.TextStyleId = AutoCAD.Styles.TextStyleId(styleName);

                        t.TextHeight = textHeight;
                        t.Width = textWidth;
                        // ObjectId is set only when the reopened object casts to MText; otherwise
                        // the XData helper below receives a null id.
                        this.ObjectId = t.Id;

                        ObjectId = this.ObjectId;
                    }
                });

            // Built after the transaction so that it receives the id recorded inside it.
            XData = new XData(ObjectId);
        }

        /// <summary>
        /// Wraps an existing entity without touching the drawing. The id goes to the base and is
        /// set again on ObjectId.
        /// </summary>
        public MText(Autodesk.AutoCAD.DatabaseServices.ObjectId mtextId)
            : base(mtextId)
        {
            this.ObjectId = mtextId;
        }
    }
}
