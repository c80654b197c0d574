/*
 * Reports whether the Civil 3D object behind ObjectId is a data reference and which drawing it
 * comes from. Both properties first need a non-null id whose runtime class equals the alignment,
 * profile, surface or network class. Only then is the object fetched through GetDBObject and its
 * reference state read. Any other id gives false or an empty string.
 */
using Autodesk.AutoCAD.Runtime;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Settings;

namespace SolsaTix.Objects
{
    public class DataShortcut : MelmevexEntity, IDataShortcut
    {
        #region Public Properties

        public bool IsDataReference
        {
            get
            {
                var retval = false;
                if (!ObjectId.IsNull)
                {
                    // Compares RXClass objects for equality, so only an id whose class is exactly
                    // one of these four passes.
                    if (ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Alignment)) ||
                        ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Profile)) ||
                        ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Surface)) ||
                        ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Network)))
                    {
                        var ent = Classes.AutoCAD.GetDBObject(ObjectId) as Autodesk.Civil.DatabaseServices.Entity;
                        retval = ent.IsReferenceObject;
                    }
                }

                return retval;
            }
        }

        public string SourceDrawing
        {
            get
            {
                var retval = "";
                if (!ObjectId.IsNull)
                {
                    if (ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Alignment)) ||
                        ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Profile)) ||
                        ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Surface)) ||
                        ObjectId.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Network)))
                    {
                        var ent = Classes.AutoCAD.GetDBObject(ObjectId) as Autodesk.Civil.DatabaseServices.Entity;
                        // Only reference objects have source info. A local object of a matching
                        // class keeps the empty default.
                        if (ent.IsReferenceObject)
                        {
                            retval = ent.GetReferenceInfo().SourceDrawing;
                        }
                    }
                }

                return retval;
            }
        }

        #endregion Public Properties


        #region Constructors

        public DataShortcut()
        {
        }

        #endregion Constructors
    }
}
