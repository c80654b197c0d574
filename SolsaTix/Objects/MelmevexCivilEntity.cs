/*
 * Serves as the base for wrappers around Civil 3D entities. It stores the entity's ObjectId
 * together with an XData helper and exposes the shared Name and Description. Each property opens
 * the entity in a committed transaction on the wrapper's ParentDrawing, so values are read live.
 * Writes go through only when that drawing is the active one, the id is set and the entity is not
 * in an xref; otherwise the setters quietly do nothing. The constructors differ only in how the
 * ObjectId is obtained: directly, from an open object, or by resolving a handle in a database.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using LorroRen.Interfaces;
using Autodesk.Civil;
using System;
using SolsaTix.Classes;

namespace SolsaTix.Objects
{
    public abstract class MelmevexCivilEntity : DBObject, ICivilEntity
    {
        #region Properties

        public virtual string Name
        {
            get
            {
                string retVal = "";
                if (!ObjectId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(ParentDrawing, tr =>
                    {
                        Autodesk.Civil.DatabaseServices.Entity entity = tr.GetObject(ObjectId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Entity;
                        if (entity != null)
                        {
                            // Entities from an xref get the drawing name and a bar in front, so an
                            // entity named Pipe1 in drawing Site reads as Site|Pipe1.
                            if (IsInXRef)
                            {
                                retVal = ParentDrawing.Name + "|";
                            }
                            retVal += entity.Name;
                        }
                    });
                }
                return retVal;
            }
            set
            {
                if (ParentDrawing.Equals(AutoCAD.Active.Drawing) && !ObjectId.IsNull && !IsInXRef)
                {
                    AutoCAD.UsingTransactionCommit(ParentDrawing, tr =>
                    {
                        Autodesk.Civil.DatabaseServices.Entity entity = tr.GetObject(ObjectId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Entity;
                        if (entity != null)
                        {
                            entity.Name = value;
                        }
                    });
                }
            }
        }

        public virtual string Description
        {
            get
            {
                string retVal = "";
                if (!ObjectId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(ParentDrawing, tr =>
                    {
                        Autodesk.Civil.DatabaseServices.Entity entity = tr.GetObject(ObjectId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Entity;
                        if (entity != null)
                        {
                            retVal = entity.Description;
                        }
                    });
                }
                return retVal;
            }
            set
            {
                if (ParentDrawing == AutoCAD.Active.Drawing && !ObjectId.IsNull && !IsInXRef)
                {
                    AutoCAD.UsingTransactionCommit(ParentDrawing, tr =>
                    {
                        Autodesk.Civil.DatabaseServices.Entity entity = tr.GetObject(ObjectId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Entity;
                        if (entity != null)
                        {
                            entity.Description = value;
                        }
                    });
                }
            }
        }

        #endregion

        public override int CompareTo(object obj)
        {
            // Any object of another runtime type, including a sibling wrapper type, gets -1, so
            // only wrappers of the same type are ordered by name.
            if (obj.GetType() != GetType())
            {
                return -1;
            }
            

            MelmevexCivilEntity cEntity = obj as MelmevexCivilEntity;

            // The comparison uses Name, which for xref entities includes the drawing prefix, so
            // those entities sort by drawing name first.
            return Name.CompareTo(cEntity.Name);
        }

        protected MelmevexCivilEntity(ObjectId entityId)
            : base(entityId)
        {
            // A null id leaves ObjectId as the base constructor set it and creates no XData
            // helper.
            if (entityId != ObjectId.Null)
            {
                ObjectId = entityId;
                _xdata = new Objects.XData(entityId);
            }
        }

        protected MelmevexCivilEntity(Autodesk.AutoCAD.DatabaseServices.DBObject dbo) :
            base(dbo)
        {
            if (dbo != null)
            {
                ObjectId = dbo.ObjectId;
                _xdata = new Objects.XData(dbo.ObjectId);
            }
        }

        protected MelmevexCivilEntity(Handle handle, Database database = null)
            : base(handle, database)
        {
            if (database == null)
            {
                database = AutoCAD.Active.Database;
            }

            // The false argument tells the database not to create an id for an unknown handle, so
            // an unmatched handle leaves ObjectId null and the XData helper is not built.
            ObjectId = database.GetObjectId(false, handle, 0);

            if (!ObjectId.IsNull)
            {
                _xdata = new Objects.XData(ObjectId);
            }
        }

        protected MelmevexCivilEntity() : base() {}
    }
}
