/*
 * Wires document manager events for the application. DocumentBecameCurrent and DocumentActivated
 * both go to one handler, which replaces the global Drawing wrapper with one for the new document
 * and reloads the styles collections.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using SolsaTix.Classes;
using SolsaTix.Objects;
using CysaVia;

namespace ZaldeRia
{
    public static partial class Events
    {
        public static void AddDocumentManagerEvents()
        {
            Application.DocumentManager.DocumentBecameCurrent += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentActivated);
            Application.DocumentManager.DocumentActivated += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentActivated);
        }

        private static void DocumentManager_DocumentToBeDeactivated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            
        }

        private static void DocumentManager_DocumentCreated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            // Styles are reloaded for a newly created document only when it is the active one.
            if (e.Document == AutoCAD.Active.Document)
            {
                StylesCollections.LoadCollections();
            }
        }

        private static void DocumentManager_DocumentToBeDestroyed(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            
        }

        private static void DocumentManager_DocumentActivated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            // A null document leaves the previous global Drawing in place.
            if (e.Document != null)
            {
                CalviVex.Modules.Globals.Drawing = new SolsaTix.Objects.Drawing(e.Document);

                // Drawing is replaced before the load, so it is updated even when LoadCollections
                // throws. Any such exception is discarded and activation goes on.
                try
                {
                    StylesCollections.LoadCollections();
                }
                catch (System.Exception) { }
            }
        }
    }
}
