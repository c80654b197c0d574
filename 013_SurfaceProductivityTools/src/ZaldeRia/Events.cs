/*
 * Wires static AutoCAD event handlers. AddDatabaseHandlers and RemoveDatabaseHandlers attach and
 * detach a BeginSave handler on a given database. AddDocumentManagerEvents sends both
 * DocumentBecameCurrent and DocumentActivated to one handler. That handler replaces the shared
 * Globals.Drawing with a wrapper for the newly active document and reloads
 * CysaVia.StylesCollections, so the style data follows whichever drawing is current.
 */
using System;
using System.Diagnostics.Extensions;
using System.Windows.Forms;
using System.Xml.Serialization;
using SolsaTix;
using SolsaTix.Classes;
using CalviVex.Modules;
using SolsaTix.Objects.Collections;
using SolsaTix.Objects;
using SolsaTix.Objects.Selections;
using CalviVex.Collections;

namespace ZaldeRia
{
    public static class Events
    {
        #region Database Events
        /// <summary>
        /// Attaches Database event handlers
        /// </summary>
        public static void AddDatabaseHandlers(Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            db.BeginSave += Database_BeginSave;
        }

        /// <summary>
        /// Detaches Database event handlers
        /// </summary>
        /// <param name="db"></param>
        public static void RemoveDatabaseHandlers(Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            // Removing must name the same static method that was added, so that the delegate
            // matches and the subscription is dropped.
            db.BeginSave -= Database_BeginSave;
        }

        /// <summary>
        /// Fires before the saving of the drawing...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void Database_BeginSave(object sender, Autodesk.AutoCAD.DatabaseServices.DatabaseIOEventArgs e)
        {
        }
        #endregion

        #region Document Manager Events
        /// <summary>
        /// Attaches Document Manager event handlers
        /// </summary>
        public static void AddDocumentManagerEvents()
        {
            // Both events go to the same handler, so each one rebuilds Globals.Drawing and reloads
            // the style collections.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent += DocumentManager_DocumentActivated;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += DocumentManager_DocumentActivated;
        }

        private static void DocumentManager_DocumentToBeDeactivated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
        }

        private static void DocumentManager_DocumentCreated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            // Reloads styles only when the created document is the one AutoCAD.Active reports as
            // current, so a document opened in the background leaves the loaded collections alone.
            if (e.Document == AutoCAD.Active.Document)
            {
                CysaVia.StylesCollections.LoadCollections();
            }
        }

        private static void DocumentManager_DocumentToBeDestroyed(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
        }

        private static void DocumentManager_DocumentActivated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            // A null document skips the refresh and leaves the previous Globals.Drawing in place.
            if (e.Document != null)
            {
                Globals.Drawing = new Drawing(e.Document);

                try
                {
                    // Globals.Drawing is set before this call, so it stays updated even when
                    // loading the styles throws. The exception is swallowed and never reaches the
                    // event's caller.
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
