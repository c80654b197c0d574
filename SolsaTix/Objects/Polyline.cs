/*
 * Wraps a polyline entity by object id and handles the lightweight polyline and the old-style 2D
 * and 3D kinds. Type and Elevation test the id's runtime class against the 2D and 3D classes and
 * otherwise treat the entity as a lightweight polyline. LayerName reads and writes the entity's
 * layer through the layer helpers. Copy deep-clones the entity into the same owner and returns a
 * new wrapper for the clone.
 */
using Autodesk.AutoCAD.DatabaseServices;

using LorroRen.Enums;

using SolsaTix.Classes;

using System;

namespace SolsaTix.Objects
{
    public class Polyline : DBObject, LorroRen.Interfaces.IPolyline
    {
        public string LayerName
        {
            get
            {
                string retVal = "";
                if (ObjectId != ObjectId.Null)
                {
                    // The getter runs under the abort helper, opens the object through its id and
                    // converts the layer id to a name.
                    AutoCAD.UsingTransactionAbort(ObjectId.Database, a =>
                    {
                        var pl = ObjectId.GetObject(OpenMode.ForRead) as Entity;
                        retVal = SolsaTix.Classes.AutoCAD.Layers.LayerName(pl.LayerId);
                    });
                }
                return retVal;
            }
            set
            {
                // With a null id the layer is left unchanged.
                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(ObjectId.Database, a =>
                    {
                        var pl = a.GetObject(ObjectId, OpenMode.ForWrite) as Entity;
                        // The layer id is resolved before the entity cast is checked, so the
                        // lookup runs even when the id is not an entity.
                        var L = AutoCAD.Layers.LayerId(value, ObjectId.Database);
                        if (pl != null)
                        {
                            pl.LayerId = L;
                        }
                    });
                }
            }
        }

        public Polyline(ObjectId polylineId) : base(polylineId)
        {
            this.ObjectId = polylineId;
        }

        /// <summary>
        /// Any id that is not an old-style 2D or 3D polyline, including a null id, reports
        /// Polyline.
        /// </summary>
        public LorroRen.Enums.PolylineType Type
        {
            get
            {
                if (ObjectId != ObjectId.Null)
                {
                    if (ObjectId.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Polyline3d)))
                        return PolylineType.Polyline3d;
                    if (ObjectId.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Polyline2d)))
                        return PolylineType.Polyline2d;
                }
                return PolylineType.Polyline;
            }
        }

        public double Elevation
        {
            get
            {
                // A 3D polyline has no single elevation, so its branch reads Z at distance zero,
                // which is the start point. The other kinds return their Elevation property.
                double d = double.NaN;
                if (ObjectId.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Polyline3d)))
                {
                    d = (AutoCAD.GetDBObject(ObjectId, OpenMode.ForRead) as Polyline3d).GetPointAtDist(0).Z;
                }
                else if (ObjectId.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Polyline2d)))
                {
                    d = (AutoCAD.GetDBObject(ObjectId, OpenMode.ForRead) as Polyline2d).Elevation;
                }
                else
                {
                    d = (AutoCAD.GetDBObject(ObjectId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Polyline).Elevation;
                }
                return d;
            }
            set
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    if (ObjectId.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Polyline3d)))
                    {
                        // A 3D polyline is flattened: every vertex keeps its X and Y and gets the
                        // new Z. Vertices at Z 2 and 5 both become 10 when 10 is assigned.
                        var obj = (tr.GetObject(ObjectId, OpenMode.ForWrite) as Polyline3d);
                        var vs = obj.GetEnumerator();
                        while (vs.MoveNext())
                        {
                            var v = (PolylineVertex3d)tr.GetObject((ObjectId)vs.Current, OpenMode.ForWrite);
                            v.Position = new Autodesk.AutoCAD.Geometry.Point3d(v.Position.X, v.Position.Y, value);
                        }
                    }
                    else if (ObjectId.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Polyline2d)))
                        (tr.GetObject(ObjectId, OpenMode.ForWrite) as Polyline2d).Elevation = value;
                    else
                        (tr.GetObject(ObjectId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Polyline).Elevation = value;
                });
            }
        }

        public override LorroRen.Interfaces.IEntity Copy()
        {
            LorroRen.Interfaces.IEntity retObj = null;
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                try
                {
                    // DeepCloneObjects takes a collection, so the single id is wrapped in one. The
                    // mapping records each original id against its clone's id.
                    var ids = new ObjectIdCollection();
                    ids.Add(ObjectId);
                    var idMap = new IdMapping();

                    // The object is opened only to read its OwnerId, so the clone is placed in the
                    // same block as the original.
                    var owner = tr.GetObject(ObjectId, OpenMode.ForRead);
                    AutoCAD.Active.Database.DeepCloneObjects(ids, owner.OwnerId, idMap, false);

                    // The map entry for the original id holds the clone's id in Value.
                    var mapping = idMap[ObjectId];
                    retObj = new Objects.Polyline(mapping.Value);
                }
                catch (Exception)
                {
                    // Any failure is logged with the handle, and Copy then returns null, so
                    // callers must check the result.
                    CalviVex.Modules.Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData($"Error cloning {this.Handle}"));
                }
            });

            return retObj;
        }
    }
}
