/*
 * Wraps a Civil 3D feature line style by ObjectId and hides StyleBase's ID and Name with its own
 * versions. Each read or write of Name opens and commits its own transaction on the active
 * database. Because these members use `new` rather than override, they run only when the
 * variable's static type is FeatureLineStyle; through a StyleBase or interface reference, the base
 * members run instead.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;

namespace SolsaTix.Objects.Styles
{
    public class FeatureLineStyle : StyleBase, IFeatureLineStyle
    {
        private readonly Autodesk.Civil.DatabaseServices.Styles.FeatureLineStyle _civilStyle;
        private readonly ObjectId _styleId;

        /// <summary>
        /// ObjectId here resolves to StyleBase's ObjectId, so this gives the handle value of the id
        /// passed to the constructor.
        /// </summary>
        public new long ID => ObjectId.Handle.Value;

        public new string Name
        {
            get
            {
                // Stays empty when the id is null or when the object read is not a feature line
                // style.
                var retVal = "";
                if (_styleId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        // The pattern match skips any object that is not a feature line style,
                        // leaving the result empty instead of throwing.
                        if (tr.GetObject(_styleId, OpenMode.ForRead) is Autodesk.Civil.DatabaseServices.Styles.FeatureLineStyle
                            style)
                        {
                            retVal = style.Name;
                        }
                    });
                }

                return retVal;
            }
            set
            {
                if (_styleId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        // Opens for write directly and assigns the name even when it is unchanged;
                        // a null id makes the setter do nothing.
                        if (tr.GetObject(_styleId, OpenMode.ForWrite) is Autodesk.Civil.DatabaseServices.Styles.FeatureLineStyle
                            style)
                        {
                            style.Name = value;
                        }
                    });
                }
            }
        }

        public FeatureLineStyle(ObjectId styleId) : base(styleId)
        {
            _styleId = styleId;
        }
    }
    
}
