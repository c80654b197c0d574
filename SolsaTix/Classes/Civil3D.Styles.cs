using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using LorroRen.Interfaces;
using SolsaTix.Objects;
using System.Collections.Generic;
using System.Linq;
using C3D = LorroRen.Interfaces;
using T = SolsaTix.Objects.Styles;
namespace SolsaTix.Classes
{ 
public static partial class Civil3D
    {
        /// <summary>
        /// Methods for working with Civil 3D styles.
        /// </summary>
        public static partial class Styles
        {
            #region Structure Style Methods
            /// <summary>
            /// Gets a list of the names of all structure styles in the current Civil 3D drawing.
            /// </summary>
            /// <returns>List of structure style names.</returns>
            /// <param name="civilDocument">The CivilDocument associated with the current drawing. Use Civil3D.CurrentCivilDocument to obtain the CivilDocument.</param>
            /// <param name="db">The current AutoCAD database object. Use AutoCAD.CurrentDb to obtain the current drawing's Database object.</param>
            public static List<string> StructureStyleNames(CivilDocument civilDocument = null, Database db = null)
            {
                //
                // If any required parameters are not provided, obtain default values.
                if (db == null)
                {
                    db = AutoCAD.Active.Database;
                }
                // The two defaults are resolved independently, so passing only one argument pairs
                // it with the active drawing's other half; callers should pass both or neither.
                if (civilDocument == null)
                {
                    civilDocument = Civil3D.Active.CivilDocument;
                }

                // Get all the structure style names and append them to a list.
                List<string> retVal =
                    civilDocument.Styles.StructureStyles.OfType<StructureStyle>(db.TransactionManager.StartOpenCloseTransaction(), OpenMode.ForRead).Select(s => s.Name).ToList();

                //
                // Sort the list alphabetically.
                retVal.Sort();
                //
                // Return the list.
                return retVal;
            }
            /// <summary>
            /// Overload for callers holding an IDrawing; it resolves the CivilDocument from the
            /// drawing's own Database.
            /// </summary>
            public static List<string> StructureStyleNames(IDrawing drawing)
            {
                // Both the CivilDocument and the Database come from the same drawing, so the
                // styles listed belong to that drawing rather than the active one.
                var d = drawing as Drawing;
                // The cast to Drawing is unchecked; any other IDrawing implementation gives null
                // here and the next line throws NullReferenceException, so callers must pass a
                // Drawing.
                return StructureStyleNames(Autodesk.Civil.ApplicationServices.CivilDocument.GetCivilDocument(d.Database), d.Database);
            }
            /// <summary>
            /// Returns wrapper objects built from style ObjectIds in the order the style collection
            /// yields them; unlike the name list, this result is not sorted.
            /// </summary>
            public static List<C3D.Styles.IStructureStyle> StructureStyles(CivilDocument civilDocument = null, Database db = null)
            {
                //
                // If any required parameters are not provided, obtain default values.
                if (db == null)
                {
                    db = AutoCAD.Active.Database;
                }
                if (civilDocument == null)
                {
                    civilDocument = Civil3D.Active.CivilDocument;
                }

                var retVal = new List<C3D.Styles.IStructureStyle>();

                // Get all the structure style IDs and append them to a list.
                List<ObjectId> l =
                    civilDocument.Styles.StructureStyles.OfType<StructureStyle>(db.TransactionManager.StartOpenCloseTransaction(), OpenMode.ForRead).Select(s => s.ObjectId).ToList();

                // The IDs are collected first and wrapped afterwards, so each wrapper holds only
                // an ObjectId and does not depend on the objects opened by the query.
                foreach (var id in l)
                {
                    retVal.Add(new T.StructureStyle(id));
                }

                //
                // Return the list.
                return retVal;
            }
            /// <summary>
            /// Same as the CivilDocument overload, but both values come from the given drawing; a
            /// non-Drawing argument fails on the null cast.
            /// </summary>
            public static List<C3D.Styles.IStructureStyle> StructureStyles(IDrawing drawing)
            {
                var d = drawing as Drawing;
                return StructureStyles(Autodesk.Civil.ApplicationServices.CivilDocument.GetCivilDocument(d.Database), d.Database);
            }
            #endregion
            #region Pipe Style Methods
            /// <summary>
            /// Gets a list of the names of all pipe styles in the current Civil 3D drawing.
            /// </summary>
            /// <returns>List of pipe style names.</returns>
            /// <param name="civilDocument">The CivilDocument associated with the current drawing. Use Civil3D.CurrentCivilDocument to obtain the CivilDocument.</param>
            /// <param name="db">The current AutoCAD database object. Use AutoCAD.CurrentDb to obtain the current drawing's Database object.</param>
            public static List<string> PipeStyleNames(CivilDocument civilDocument = null, Database db = null)
            {
                //
                // If any required parameters are not provided, obtain default values.
                if (db == null)
                {
                    db = AutoCAD.Active.Database;
                }
                if (civilDocument == null)
                {
                    civilDocument = Civil3D.Active.CivilDocument;
                }

                // Get all the pipe style names and append them to a list.
                List<string> l =
                    civilDocument.Styles.PipeStyles.OfType<PipeStyle>(db.TransactionManager.StartOpenCloseTransaction(), OpenMode.ForRead).Select(s => s.Name).ToList();

                //
                // Sort the list alphabetically.
                l.Sort();
                //
                // Return the list.
                return l;
            }
            /// <summary>
            /// The IDrawing must be a Drawing; otherwise the cast yields null and the call throws.
            /// </summary>
            public static List<string> PipeStyleNames(IDrawing drawing)
            {
                var d = drawing as Drawing;
                return PipeStyleNames(Autodesk.Civil.ApplicationServices.CivilDocument.GetCivilDocument(d.Database), d.Database);
            }
            /// <summary>
            /// Returns pipe style wrappers in collection order, not sorted; an empty drawing gives
            /// an empty list rather than null.
            /// </summary>
            public static List<C3D.Styles.IPipeStyle> PipeStyles(CivilDocument civilDocument = null, Database db = null)
            {
                //
                // If any required parameters are not provided, obtain default values.
                if (db == null)
                {
                    db = AutoCAD.Active.Database;
                }
                if (civilDocument == null)
                {
                    civilDocument = Civil3D.Active.CivilDocument;
                }

                var retVal = new List<C3D.Styles.IPipeStyle>();

                // Get all the pipe style IDs and append them to a list.
                List<ObjectId> l =
                    civilDocument.Styles.PipeStyles.OfType<PipeStyle>(db.TransactionManager.StartOpenCloseTransaction(), OpenMode.ForRead).Select(s => s.ObjectId).ToList();

                // Each ID becomes its own wrapper, so the result count always equals the number of
                // pipe styles found.
                foreach (var id in l)
                {
                    retVal.Add(new T.PipeStyle(id));
                }

                //
                // Return the list.
                return retVal;
            }
            /// <summary>
            /// Both the civil document and database are taken from the given drawing so they always
            /// match.
            /// </summary>
            public static List<C3D.Styles.IPipeStyle> PipeStyles(IDrawing drawing)
            {
                var d = drawing as Drawing;
                return PipeStyles(Autodesk.Civil.ApplicationServices.CivilDocument.GetCivilDocument(d.Database), d.Database);
            }
            #endregion
        }
    }
}
