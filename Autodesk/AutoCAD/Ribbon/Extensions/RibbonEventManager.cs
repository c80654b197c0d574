using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime.Extensions;

namespace Autodesk.AutoCAD.Ribbon.Extensions
{
    /// <summary>
    /// Tells ribbon content when to (re)build itself and when modal ribbon commands may run.
    /// <para>
    /// InitializeRibbon is raised when the host's ribbon is created and each time a document
    /// becomes active; a handler added after the ribbon exists is called once at the next idle
    /// time, so content can be added whatever the load order.
    /// </para>
    /// </summary>
    public static class RibbonEventManager
    {
        private static RibbonStateEventHandler initializeRibbon;
        private static bool queryCanExecute;
        private static bool hostEventsAdded;
        private static bool lastQuiescent;

        /// <summary>
        /// Raised with the ribbon's state when the ribbon is created or a document becomes active.
        /// </summary>
        public static event RibbonStateEventHandler InitializeRibbon
        {
            add
            {
                AddHostEvents();
                initializeRibbon += value;
                // The ribbon may already be there; the new handler then gets its call at idle time.
                if (RibbonServices.RibbonPaletteSet != null)
                    Idle.Invoke(() => value(null, new RibbonStateEventArgs(RibbonState.Active)), true);
            }
            remove { initializeRibbon -= value; }
        }

        /// <summary>
        /// Raised at idle time when the active document turns quiescent or busy, so modal command
        /// handlers can be asked again whether they can run.
        /// </summary>
        public static event EventHandler RibbonUpdated;

        /// <summary>
        /// When true, the manager watches the active document at idle time and raises RibbonUpdated
        /// when its quiescent state changes.
        /// </summary>
        public static bool QueryCanExecute
        {
            get { return queryCanExecute; }
            set
            {
                if (value == queryCanExecute) return;
                queryCanExecute = value;
                if (value) Application.Idle += OnIdle;
                else Application.Idle -= OnIdle;
            }
        }

        /// <summary>
        /// True when a document is active and no command is running in it.
        /// </summary>
        public static bool IsQuiescentDocument
        {
            get
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                return doc != null && doc.Editor.IsQuiescent;
            }
        }

        private static void AddHostEvents()
        {
            if (hostEventsAdded) return;
            hostEventsAdded = true;
            RibbonServices.RibbonPaletteSetCreated += OnRibbonPaletteSetCreated;
            Application.DocumentManager.DocumentActivated += OnDocumentActivated;
        }

        private static void OnRibbonPaletteSetCreated(object sender, EventArgs e)
        {
            Raise(RibbonState.Active);
        }

        private static void OnDocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            if (RibbonServices.RibbonPaletteSet != null) Raise(RibbonState.WorkspaceLoaded);
        }

        private static void Raise(RibbonState state)
        {
            initializeRibbon?.Invoke(null, new RibbonStateEventArgs(state));
        }

        private static void OnIdle(object sender, EventArgs e)
        {
            var quiescent = IsQuiescentDocument;
            if (quiescent == lastQuiescent) return;
            lastQuiescent = quiescent;
            RibbonUpdated?.Invoke(null, EventArgs.Empty);
        }
    }
}
