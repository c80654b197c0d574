using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using SolsaTix.Classes;
using SolsaTix.Objects;
using CysaVia;

namespace ZaldeRia
{
    public static partial class Events
    {
        /// <summary>
        /// Every handler added here must be removed through RemoveDatabaseHandlers on the same
        /// database, or the database keeps a reference to the handler.
        /// </summary>
        public static void AddDatabaseHandlers(Database db)
        {
            // ==== BeginSave stage - the first stage before saving the drawing
            db.BeginSave += Database_BeginSave;
        }

        public static void RemoveDatabaseHandlers(Database db)
        {
            // ==== BeginSave stage - the first stage before saving the drawing
            db.BeginSave -= Database_BeginSave;
        }

        #region Saving Drawing
        /// <summary>
        /// Runs at the first stage of saving; currently takes no action.
        /// </summary>
        public static void Database_BeginSave(object sender, DatabaseIOEventArgs e)
        {
            // Do nothing
        }
        #endregion
    }
}
