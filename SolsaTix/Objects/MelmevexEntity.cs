/*
 * Wraps a drawing-database object by its ObjectId and exposes it through IEntity and the related
 * interfaces. Identity rests on the ObjectId alone: Equals, GetHashCode and the == operators
 * compare it, and CompareTo orders same-type wrappers by handle. Reads such as the layer, the
 * data-reference state and the bounding box open the object on demand. Changes such as the layer
 * setter, Erase and Copy run in a committed transaction on the active database. The XData wrapper
 * is created only when the constructors resolve a non-null id.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using SolsaTix.Classes;
using CalviVex.Modules;
using MELMEVEX_Logger;
using LorroRen.Enums;
using LorroRen.Interfaces;
using System;

namespace SolsaTix.Objects
{
    public class MelmevexEntity : IEntity, IComparable, ISpatialObject, IEquatable<MelmevexEntity>, IDataShortcut
    {
        /// <summary>
        /// Public field that every member reads to reach the object; it stays ObjectId.Null when a
        /// constructor gets null input.
        /// </summary>
        public ObjectId ObjectId;

        /// <summary>
        /// Builds a new Drawing on each call from the database that owns the object.
        /// </summary>
        public IDrawing ParentDrawing
        {
            get { return new Drawing(ObjectId.Database); }
        }

        /// <summary>
        /// Left null when the constructor had no id to resolve.
        /// </summary>
        protected IXData _xdata;

        public bool IsDrawn
        {
            get
            {
                return (!this.ObjectId.IsNull && !this.ObjectId.IsErased);
            }
        }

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

        public IXData XData
        {
            get
            {
                return _xdata;
            }
            set
            {
                _xdata = value;
            }
        }

        /// <summary>
        /// Layer of the object; null when no id is bound.
        /// </summary>
        public ILayer Layer
        {
            get
            {
                if (!this.ObjectId.IsNull)
                {
                    // The opened object is disposed once the Layer is built from its LayerId.
                    using (Autodesk.AutoCAD.DatabaseServices.Entity ent = AutoCAD.GetDBObject(this.ObjectId) as Autodesk.AutoCAD.DatabaseServices.Entity)
                    {
                        return new Layer(ent.LayerId);
                    }
                }
                else
                {
                    return null;
                }

            }
            set
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (Transaction tr) =>
                {
                    Autodesk.AutoCAD.DatabaseServices.Entity ent = tr.GetObject(this.ObjectId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Entity;
                    // The value is cast to Layer to reach its LayerId, so any other ILayer
                    // implementation throws InvalidCastException.
                    ent.LayerId = ((Layer)value).LayerId;
                });
            }
        }

        /// <summary>
        /// True whenever the object's owning drawing is not equal to the active drawing, for
        /// example an object read from an external reference.
        /// </summary>
        public bool IsInXRef
        {
            get
            {
                return this.ParentDrawing.Equals(AutoCAD.Active.Drawing) == false;
            }
        }

        /// <summary>
        /// Subclasses override this; the base returns None.
        /// </summary>
        public virtual ReferenceType ReferenceType
        {
            get
            {
                return ReferenceType.None;
            }
        }

        /// <summary>
        /// Only Civil alignments, profiles and networks matched by exact class, plus any class
        /// derived from Surface, are checked; every other object gives false.
        /// </summary>
        public bool IsDataReference
        {
            get
            {
                bool retVal = false;
                if (!this.ObjectId.IsNull)
                {
                    if (this.ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Alignment)) ||
                        this.ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Profile)) ||
                        this.ObjectId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Surface))) ||
                        this.ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Network)))
                    {
                        Autodesk.Civil.DatabaseServices.Entity ent = AutoCAD.GetDBObject(this.ObjectId) as Autodesk.Civil.DatabaseServices.Entity;
                        retVal = ent.IsReferenceObject;
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// Path of the drawing a data-reference object comes from; empty for unbound objects, other
        /// classes, or objects that are not references.
        /// </summary>
        public string SourceDrawing
        {
            get
            {
                string retVal = "";
                if (!this.ObjectId.IsNull)
                {
                    if (this.ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Alignment)) ||
                        this.ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Profile)) ||
                        this.ObjectId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Surface))) ||
                        this.ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Network)))
                    {
                        Autodesk.Civil.DatabaseServices.Entity ent = AutoCAD.GetDBObject(this.ObjectId) as Autodesk.Civil.DatabaseServices.Entity;
                        if (ent.IsReferenceObject)
                        {
                            retVal = ent.GetReferenceInfo().SourceDrawing;
                        }
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// The handle as a decimal string, for example handle 0x2A gives "42"; unbound objects give
        /// "0".
        /// </summary>
        public string Id
        {
            get
            {
                return Handle.ToString();
            }
        }

        /// <summary>
        /// The box around the entity's geometric extents, read from the drawing that owns it.
        /// </summary>
        public MELMEVEX_Math.BoundingBox3D GetBoundingBox()
        {
            var retVal = new MELMEVEX_Math.BoundingBox3D();
            // An aborting transaction on the owning drawing is used because the extents are only
            // read.
            AutoCAD.UsingTransactionAbort(ParentDrawing, tr =>
            {
                if (tr.GetObject(ObjectId, OpenMode.ForRead) is Autodesk.AutoCAD.DatabaseServices.Entity entity)
                {
                    Extents3d extents = entity.GeometricExtents;
                    retVal = new MELMEVEX_Math.BoundingBox3D(extents.MinPoint.X, extents.MinPoint.Y, extents.MinPoint.Z,
                        extents.MaxPoint.X, extents.MaxPoint.Y, extents.MaxPoint.Z);
                }
            });
            // Objects that are not entities get a default-constructed box.
            return retVal;
        }

        /// <summary>
        /// A null id leaves ObjectId at Null and XData unset.
        /// </summary>
        public MelmevexEntity(ObjectId entityId)
        {
            if (entityId != ObjectId.Null)
            {
                ObjectId = entityId;
                _xdata = new XData(entityId);
            }
        }

        /// <summary>
        /// A null object leaves the wrapper unbound, as the id constructor does with Null.
        /// </summary>
        public MelmevexEntity(Autodesk.AutoCAD.DatabaseServices.DBObject dbo)
        {
            if (dbo != null)
            {
                ObjectId = dbo.ObjectId;
                _xdata = new XData(dbo.ObjectId);
            }
        }

        /// <summary>
        /// Resolves a handle in the given database, or in the active one when database is null.
        /// </summary>
        public MelmevexEntity(Autodesk.AutoCAD.DatabaseServices.Handle handle, Database database = null)
        {
            database ??= AutoCAD.Active.Database;
            // The first argument is false, so no new id is created for the handle.
            ObjectId = database.GetObjectId(false, handle, 0);
            if (!ObjectId.IsNull)
            {
                _xdata = new XData(ObjectId);
            }
        }

        /// <summary>
        /// Leaves the wrapper unbound; callers set ObjectId themselves.
        /// </summary>
        public MelmevexEntity() { }

        /// <summary>
        /// Based only on ObjectId, matching Equals, so two wrappers around the same object hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            return 241822014 + ObjectId.GetHashCode();
        }

        /// <summary>
        /// Any object that is not a MelmevexEntity becomes null and so compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as MelmevexEntity);
        }

        /// <summary>
        /// Two wrappers are equal exactly when they hold the same ObjectId, whatever their runtime
        /// types.
        /// </summary>
        public bool Equals(MelmevexEntity other)
        {
            if (other == null)
                return false;

            if (this.ObjectId != other.ObjectId)
                return false;

            return true;
        }

        public void Erase()
        {
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (Transaction tr) =>
            {
                Autodesk.AutoCAD.DatabaseServices.DBObject dbObj = tr.GetObject(this.ObjectId, OpenMode.ForWrite);
                dbObj.Erase();
            });
        }

        /// <summary>
        /// Deep-clones the object into the same owner and returns a DBObject wrapper for the clone,
        /// or null if both clone attempts fail.
        /// </summary>
        public virtual IEntity Copy()
        {
            IEntity retObj = null;
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (Transaction tr) =>
            {
                try
                {
                    Autodesk.AutoCAD.DatabaseServices.DBObject dbObj = AutoCAD.GetDBObject(this.ObjectId);
                    Autodesk.AutoCAD.DatabaseServices.DBObject dbObj2 = AutoCAD.GetDBObject(dbObj.OwnerId);
                    IdMapping mapping = new IdMapping();
                    // The clone goes into the original owner with a fresh IdMapping.
                    Autodesk.AutoCAD.DatabaseServices.DBObject ent = dbObj.DeepClone(dbObj2, mapping, false);
                    retObj = new DBObject(ent);
                }
                catch (System.Exception)
                {
                    // Fallback: clones through the active database and finds the new id in the
                    // mapping.
                    try
                    {
                        ObjectIdCollection objs = new ObjectIdCollection();
                        objs.Add(this.ObjectId);
                        IdMapping mapping = new IdMapping();
                        Autodesk.AutoCAD.DatabaseServices.DBObject dbObj2 = tr.GetObject(this.ObjectId, OpenMode.ForRead);
                        AutoCAD.Active.Database.DeepCloneObjects(objs, dbObj2.OwnerId, mapping, false);
                        // The pair is keyed by the original id; its Value is the clone's id.
                        IdPair pair = mapping[this.ObjectId];
                        retObj = new DBObject(pair.Value);
                    }
                    catch (System.Exception)
                    {
                        // Both attempts failed; the error is logged with the handle and null is
                        // returned.
                        Globals.Application.Logger.Current.Add(new LogData($"Error cloning {this.Handle}", MELMEVEX_Logger.Enums.LogLevel.Error, "Copy"));
                    }
                }
            });

            return retObj;
        }

        /// <summary>
        /// Different runtime types always give -1; same types are ordered by handle, for example
        /// handles 100 and 200 give a negative result.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj.GetType() != this.GetType())
                return -1;

            MelmevexEntity other = obj as MelmevexEntity;
            return this.Handle.CompareTo(other.Handle);
        }

        /// <summary>
        /// Null checks cast to object so they do not call this operator again and recurse.
        /// </summary>
        public static bool operator == (MelmevexEntity thisEnt, MelmevexEntity otherEnt)
        {
            if ((object)thisEnt == null)
            {
                // ...then they must *both* be null!
                if ((object)otherEnt == null)
                    return true;

                return false; // Only one is null.
            }
            else
            {
                return thisEnt.Equals(otherEnt);
            }
        }

        /// <summary>
        /// Defined as the negation of ==, so the null rules match.
        /// </summary>
        public static bool operator != (MelmevexEntity thisEnt, MelmevexEntity otherEnt)
        {
            return !(thisEnt == otherEnt);
        }

        public event EventHandler Modified;

        /// <summary>
        /// Uses the null-conditional call, so raising the event with no subscribers does nothing.
        /// </summary>
        protected virtual void OnModified(EventArgs e)
        {
            this.Modified?.Invoke(this, e);
        }
    }
}
