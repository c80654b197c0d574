/*
 * Wraps an AutoCAD line entity in the drawing behind the ILine interface. It holds only the
 * entity's ObjectId and reads or writes the live entity on every property access. Each getter and
 * setter opens the entity in its own committed transaction on the active database, so nothing is
 * cached and a change made elsewhere in the drawing shows up on the next read. Getters fall back
 * to null or NaN when the wrapper has no id or the id does not point to a line, and setters then
 * do nothing. The explicit conversions hand back detached clones rather than the open database
 * object.
 */
using System;
using LorroRen.Interfaces;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using SolsaTix.Classes;

namespace SolsaTix.Objects
{
    public class Line : DBObject, ILine
    {
        #region Properties

        public IPoint StartPoint
        {
            get
            {
                IPoint retVal = null;

                // A wrapper built without an id never touches the database and returns null.
                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        // The as cast yields null for an id that points to some other entity type,
                        // which leaves retVal at null instead of throwing.
                        Autodesk.AutoCAD.DatabaseServices.Line line = tr.GetObject(ObjectId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Line;
                        if (line != null)
                        {
                            // The coordinates are wrapped in a new Point while the transaction is
                            // still open, so the caller does not hold on to the database object
                            // itself.
                            retVal = new Point(line.StartPoint);
                        }
                    });
                }

                return retVal;
            }
            set
            {
                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        // Opening for write is what permits the assignment below, and the commit
                        // done by UsingTransactionCommit saves the new start point.
                        Autodesk.AutoCAD.DatabaseServices.Line line = tr.GetObject(ObjectId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Line;
                        if (line != null)
                        {
                            // All three coordinates are copied, so a point with Z of 5 lifts the
                            // start of the line to elevation 5.
                            line.StartPoint = new Point3d(value.X, value.Y, value.Z);
                        }
                    });
                }
            }
        }

        public IPoint EndPoint
        {
            get
            {
                IPoint retVal = null;
                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        Autodesk.AutoCAD.DatabaseServices.Line line = tr.GetObject(ObjectId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Line;
                        if (line != null)
                        {
                            retVal = new Point(line.EndPoint);
                        }
                    });
                }

                return retVal;
            }
            set
            {
                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        Autodesk.AutoCAD.DatabaseServices.Line line = tr.GetObject(ObjectId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Line;
                        if (line != null)
                        {
                            line.EndPoint = new Point3d(value.X, value.Y, value.Z);
                        }
                    });
                }
            }
        }

        public double Length
        {
            get
            {
                // NaN rather than zero marks a missing line, so callers can tell an unreadable
                // length apart from a zero-length line.
                double retVal = double.NaN;
                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        Autodesk.AutoCAD.DatabaseServices.Line line = tr.GetObject(ObjectId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Line;
                        if(line != null)
                        {
                            retVal = line.Length;
                        }
                    });
                }
                return retVal;
            }
        }

        public double Angle
        {
            get
            {
                double retVal = double.NaN;
                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        Autodesk.AutoCAD.DatabaseServices.Line line = tr.GetObject(ObjectId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Line;
                        if (line != null)
                        {
                            // AutoCAD reports this angle in radians, measured in the XY plane from
                            // the X axis.
                            retVal = line.Angle;
                        }
                    });
                }
                return retVal;
            }
        }

        /// <summary>
        /// Typed as object; the getter hands back the entity's Autodesk.AutoCAD.Colors.Color, or
        /// null when there is no line to read.
        /// </summary>
        public object Color
        {
            get
            {
                Color retVal = null;
                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        Autodesk.AutoCAD.DatabaseServices.Line line = tr.GetObject(ObjectId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Line;
                        if (line != null)
                        {
                            retVal = line.Color;
                        }
                    });
                }
                return retVal;
            }
            set
            {
                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        Autodesk.AutoCAD.DatabaseServices.Line line = tr.GetObject(ObjectId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Line;
                        if (line != null)
                        {
                            // The as cast turns any value that is not an AutoCAD Color into null
                            // before it is assigned.
                            line.Color = value as Color;
                        }
                    });
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new line through AutoCAD.CreateLine and keeps only the id that call returns;
        /// every later property access goes to that entity.
        /// </summary>
        public Line(IPoint startPoint, IPoint endPoint)
        {
            Database database = AutoCAD.Active.Database;
            ObjectId = AutoCAD.CreateLine(startPoint, endPoint);
        }

        /// <summary>
        /// Wraps an existing entity without checking that the id belongs to a line; on a non-line
        /// id the properties give their null and NaN fallbacks.
        /// </summary>
        public Line(ObjectId lineId) 
            : base(lineId)
        {
            ObjectId = lineId;
        }

        #endregion

        #region Type Conversions
        public static explicit operator Autodesk.AutoCAD.DatabaseServices.Line(Line convLine)
        {
            Autodesk.AutoCAD.DatabaseServices.Line retVal = null;
            // The id is looked up again from the wrapper's Handle rather than taken from ObjectId;
            // when that lookup gives a null id, the operator returns null.
            ObjectId id = AutoCAD.GetObjectId(convLine.Handle, null);
            if (id != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    Autodesk.AutoCAD.DatabaseServices.Line line = tr.GetObject(id, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Line;
                    if (line != null)
                    {
                        // The returned object is a copy detached from the drawing, so it stays
                        // readable after the transaction ends.
                        retVal = line.Clone() as Autodesk.AutoCAD.DatabaseServices.Line;
                    }
                });
            }
            return retVal;
        }

        public static explicit operator Autodesk.AutoCAD.DatabaseServices.DBObject(Line convLine)
        {
            Autodesk.AutoCAD.DatabaseServices.DBObject retVal = null;
            ObjectId id = AutoCAD.GetObjectId(convLine.Handle, null);
            if (id != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    // Whatever object sits at that handle is cloned, not only lines, because no
                    // type cast filters it here.
                    Autodesk.AutoCAD.DatabaseServices.DBObject dbo = tr.GetObject(id, OpenMode.ForRead);
                    if (dbo != null)
                    {
                        retVal = dbo.Clone() as Autodesk.AutoCAD.DatabaseServices.DBObject;
                    }
                });
            }
            return retVal;
        }
        #endregion
    }
}
