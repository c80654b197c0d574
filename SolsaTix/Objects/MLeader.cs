/*
 * Wraps a multileader in the drawing database so callers can create one or bind to an existing one
 * and then read or change it through the IMLeader members. The constructors either build a new
 * leader through CreateMLeader, in model space or the current paper space, or take an existing
 * ObjectId. Every database-backed property opens the object by that ObjectId in its own committed
 * transaction on the active database and reads or writes through the leader's MText or style. When
 * ObjectId is null, or the object is not a multileader, getters return an empty string or zero and
 * setters change nothing. Location is kept only in memory and is never written to the drawing.
 */
using System.Collections.Generic;

using LorroRen.Interfaces;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using SolsaTix.Classes;

namespace SolsaTix.Objects
{
    public class MLeader : DBObject, IMLeader
    {
        /// <summary>
        /// Backing store for Location; set and read without touching the drawing.
        /// </summary>
        private IPoint _location;

        /// <summary>
        /// True only when the wrapper is bound to an id and that object has not been erased.
        /// </summary>
        public bool IsDrawn
        {
            get
            {
                return (!this.ObjectId.IsNull && !this.ObjectId.IsErased);
            }
        }

        /// <summary>
        /// The numeric handle of the bound object, or 0 when no object is bound.
        /// </summary>
        public long Handle
        {
            get
            {
                if (this.ObjectId != ObjectId.Null)
                    return this.ObjectId.Handle.Value;
                else
                    return 0;
            }
        }

        public IPoint Location
        {
            get => _location;
            set => _location = value;
        }

        /// <summary>
        /// Text of the leader's MText, read or written in a committed transaction on the active
        /// database.
        /// </summary>
        public string Content
        {
            get
            {
                // Stays empty when there is no id or the object is not a multileader.
                string retVal = "";

                if (this.ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (Transaction tr) =>
                    {
                        if (tr.GetObject(this.ObjectId, OpenMode.ForRead) is Autodesk.AutoCAD.DatabaseServices.MLeader ml)
                        {
                            retVal = ml.MText.Contents;
                        }
                    });
                }

                return retVal;
            }
            set
            {
                if (this.ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (Transaction tr) =>
                    {
                        // Opened for write because the MText is assigned back below.
                        if (tr.GetObject(this.ObjectId, OpenMode.ForWrite) is Autodesk.AutoCAD.DatabaseServices.MLeader ml)
                        {
                            Autodesk.AutoCAD.DatabaseServices.MText text = ml.MText;
                            text.Contents = value;
                            ml.MText = text;   // Need to essentially re copy over the data to make the change
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Style exposed by name; the style's ObjectId is turned into its name on read and resolved
        /// from the name on write.
        /// </summary>
        public string StyleName
        {
            get
            {
                string retVal = "";

                if (this.ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (Transaction tr) =>
                    {
                        if (tr.GetObject(this.ObjectId, OpenMode.ForRead) is Autodesk.AutoCAD.DatabaseServices.MLeader ml)
                        {
                            // The leader stores a style ObjectId, so it is converted to the
                            // style's name here.
                            retVal = AutoCAD.Styles.MLeaderStyleName(ml.MLeaderStyle);
                        }
                    });
                }

                return retVal;
            }
            set
            {
                if (this.ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (Transaction tr) =>
                    {
                        if (tr.GetObject(this.ObjectId, OpenMode.ForWrite) is Autodesk.AutoCAD.DatabaseServices.MLeader ml)
                        {
                            // The given name is resolved to its style id through AutoCAD.Styles
                            // before it is assigned to the leader.
                            ml.MLeaderStyle = AutoCAD.Styles.MLeaderStyleId(value);
                        }
                    });
                }
            }
        }

        public long StyleHandle
        {
            get => 0;
            set
            {

            }
        }

        /// <summary>
        /// Width of the leader's MText, or 0 when unbound or not a multileader.
        /// </summary>
        public double Width
        {
            get
            {
                double retVal = 0;

                if (this.ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (Transaction tr) =>
                    {
                        if (tr.GetObject(this.ObjectId, OpenMode.ForRead) is Autodesk.AutoCAD.DatabaseServices.MLeader ml)
                        {
                            retVal = ml.MText.Width;
                        }
                    });
                }

                return retVal;
            }
            set { }
        }

        /// <summary>
        /// Height of the leader's MText, or 0 when unbound or not a multileader.
        /// </summary>
        public double Height
        {
            get
            {
                double retVal = 0;

                if (this.ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (Transaction tr) =>
                    {
                        if (tr.GetObject(this.ObjectId, OpenMode.ForRead) is Autodesk.AutoCAD.DatabaseServices.MLeader ml)
                        {
                            retVal = ml.MText.Height;
                        }
                    });
                }

                return retVal;
            }
            set { }
        }

        /// <summary>
        /// Text height of the leader's MText, or 0 when unbound or not a multileader.
        /// </summary>
        public double TextHeight
        {
            get
            {
                double retVal = 0;

                if (this.ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (Transaction tr) =>
                    {
                        if (tr.GetObject(this.ObjectId, OpenMode.ForRead) is Autodesk.AutoCAD.DatabaseServices.MLeader ml)
                        {
                            retVal = ml.MText.TextHeight;
                        }
                    });
                }

                return retVal;
            }
            set { }
        }

        public List<IPoint> LeaderPoints
        {
            get => new List<IPoint>();
            set { }
        }

        /// <summary>
        /// Rotation of the leader's MText, or 0 when unbound or not a multileader.
        /// </summary>
        public double Rotation
        {
            get
            {
                double retVal = 0;

                if (this.ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (Transaction tr) =>
                    {
                        if (tr.GetObject(this.ObjectId, OpenMode.ForRead) is Autodesk.AutoCAD.DatabaseServices.MLeader ml)
                        {
                            retVal = ml.MText.Rotation;
                        }
                    });
                }

                return retVal;
            }
            set { }
        }

        /// <summary>
        /// Creates a new leader whose style is given by handle; useCurrentSpace picks the current
        /// paper space, otherwise model space.
        /// </summary>
        public MLeader(List<IPoint> leaderPoints, IPoint insertionPoint, string content, long styleHandle, string layerName = "0", double textHeight = 0, bool useCurrentSpace = false)
        {
            CreateMLeader(leaderPoints, insertionPoint, content, styleHandle, layerName, textHeight,useCurrentSpace ? AutoCAD.CurrentPaperSpace() : AutoCAD.ModelSpace());
            // XData is built only after CreateMLeader has set ObjectId, so it is tied to the new
            // leader.
            this.XData = new XData(ObjectId);
        }

        /// <summary>
        /// Same as the handle constructor, but the style is given by name: the name is resolved to
        /// an id and passed on as its handle, which CreateMLeader turns back into an id.
        /// </summary>
        public MLeader(List<IPoint> leaderPoints, IPoint insertionPoint, string content, string styleName = "Standard", string layerName = "0", double textHeight = 0, bool useCurrentSpace = false)
        {
            CreateMLeader(leaderPoints, insertionPoint, content, AutoCAD.Styles.MLeaderStyleId(styleName).Handle.Value, layerName, textHeight, useCurrentSpace ? AutoCAD.CurrentPaperSpace() : AutoCAD.ModelSpace());
            this.XData = new XData(ObjectId);
        }

        /// <summary>
        /// Binds to an existing multileader without creating anything.
        /// </summary>
        public MLeader(ObjectId mLeaderId)
            : base(mLeaderId)
        {
            ObjectId = mLeaderId;
        }

        /// <summary>
        /// Draws the leader into blockTable and binds this wrapper to it by setting ObjectId, which
        /// the constructors rely on.
        /// </summary>
        private void CreateMLeader(List<IPoint> leaderPoints, IPoint insertionPoint, string content, long styleHandle, string layerName, double textHeight, BlockTableRecord blockTable = null)
        {
            // A null space falls back to model space.
            blockTable ??= AutoCAD.ModelSpace();
            // Each IPoint, the insertion point included, is cast to Point, so any other IPoint
            // type throws InvalidCastException.
            Point ip = (Point)insertionPoint;
            List<Point3d> points = new List<Point3d>();
            foreach (IPoint p in leaderPoints)
            {
                points.Add(((Point)p).AsPoint3d);
            }
            // The handle is resolved back to a style id before the leader is created.
            ObjectId ml = AutoCAD.CreateMLeader(points, ip.AsPoint3d, AutoCAD.Styles.MLeaderStyleId(styleHandle), content, layerName, blockTable);
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (Transaction tr) =>
            {
                // If the created object is not a multileader, ObjectId is not set here.
                if (AutoCAD.GetDBObject(ml, OpenMode.ForWrite) is Autodesk.AutoCAD.DatabaseServices.MLeader mLeader)
                {
                    // Text height is applied after creation; the default of 0 leaves the style's
                    // height in place.
                    if (textHeight > 0)
                        mLeader.TextHeight = textHeight;
                    // This is the only place CreateMLeader binds the wrapper to the new leader.
                    ObjectId = mLeader.Id;
                }
            });
        }
    }
}
