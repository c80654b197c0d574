/*
 * Static hooks between AutoCAD events and the add-in's per-drawing state. Database handlers are
 * attached and detached in pairs. The document handler rebuilds the global drawing wrapper and
 * reloads the style collections whenever a document becomes current or is activated.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using SurfaceProductivityTools;
using MELMEVEX_AppCoreResources.Core;
using SolsaTix.Objects;
using MELMEVEX_Logger;
using SolsaTix.Classes;

namespace ZaldeRia
{
    public static class Events
    {
        #region Database Events
        public static void AddDatabaseHandlers(Database db)
        {
            // Subscribe to database events
            db.BeginSave += Database_BeginSave;
        }

        public static void RemoveDatabaseHandlers(Database db)
        {
            // Removal only detaches a handler added by AddDatabaseHandlers; calling Add twice
            // attaches it twice.
            db.BeginSave -= Database_BeginSave;
        }

        public static void Database_BeginSave(object sender, DatabaseIOEventArgs e)
        {

        }
        #endregion

        #region Document Events
        public static void AddDocumentManagerEvents()
        {
            // DocumentActivated events
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent += DocumentManager_DocumentActivated;
            // One handler serves both events, so it runs once for each of the two events that
            // fires.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += DocumentManager_DocumentActivated;
        }

        private static void DocumentManager_DocumentToBeDeactivated(object sender, DocumentCollectionEventArgs e)
        {

        }

        private static void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            // Collections are reloaded only when the new document is the active one.
            if (e.Document == AutoCAD.Active.Document)
                CysaVia.StylesCollections.LoadCollections();
        }

        private static void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
        }

        private static void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            if (e.Document != null)
            {
                CalviVex.Modules.Globals.Drawing = new Drawing(e.Document);
                try
                {
                    // A failure while loading collections is caught and dropped, so the new
                    // Drawing stays set and the event does not throw.
                    CysaVia.StylesCollections.LoadCollections();
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion
    }
}
