/*
 * Builds the product's ribbon tab and keeps its command-update notifications in step with
 * persisted ribbon settings. CreateRibbonContent gathers seven panel sources, calls GetRibbonTab
 * to put a fresh tab with localized id, name and title into the shared melmevexSurfRibbonTab
 * field, and then wraps each source in a panel on that tab. Both static settings methods first
 * load settings if either shared settings object is null. They then copy the saved version,
 * first-seen date and show flag into locals, pass them by ref to the notification helpers, copy
 * them back and write the settings file.
 */
#region Directives
using Acad = Autodesk.AutoCAD;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using System;
using System.Collections.Generic;

using MELMEVEX_AppCoreResources.AdskVersionControl;
using MELMEVEX_AppCoreResources.Localization;
using LanvoNo.Objects;
using Commands = CalviVex.Localization.Commands;
using UiUtility = MELMEVEX_AppCoreResources.Core.UiUtility;
#endregion Directives

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {

        #region Fields

        /* ---------------------------------------------------
        GENERAL
       --------------------------------------------------- */
        public static ResourceManagerContext appResourceContext = new ResourceManagerContext(CalviVex.Properties.Resources.ResourceManager, typeof(CalviVex.Properties.Resources).Assembly);
        #endregion

        #region Ribbon
        internal void CreateRibbonContent()
        {
            //Panel resource context
            ResourceManagerContext resxResContext = new ResourceManagerContext(CalviVex.Properties.Resources.ResourceManager, typeof(CalviVex.Properties.Resources).Assembly);

            // The panels appear on the tab in the order they are added to this list, because the
            // loop below walks it front to back.
            List<RibbonPanelSource> rps = new List<RibbonPanelSource>();
            // Every panel gets the same resource context and help location; GetHelpFileLocation is
            // evaluated anew for each call.
            rps.Add(PelveTor.Panels.AboutPanel.CreateAboutPanel(resxResContext, "Spt", appCommon.software.LongTitle, GetHelpFileLocation(),true,false));
            rps.Add(PelveTor.Panels.GradingPanel.CreateGradingPanelFullSuite(resxResContext, "Spt", appCommon.software.LongTitle, GetHelpFileLocation()));
            rps.Add(PelveTor.Panels.LabelsPanel.CreateLabelsPanel(resxResContext, GetHelpFileLocation()));
            rps.Add(PelveTor.Panels.SurfacesPanel.CreateSurfacesPanel(resxResContext, GetHelpFileLocation()));
            rps.Add(PelveTor.Panels.ProfilesPanel.CreateProfilesPanelFullSuite(resxResContext, "Spt", appCommon.software.LongTitle, GetHelpFileLocation()));
            rps.Add(PelveTor.Panels.AnalysisPanel.CreateAnalysisPanelFullSuite(resxResContext, "Spt", GetHelpFileLocation()));
            rps.Add(PelveTor.Panels.VolumesPanel.CreateVolumesPanel(resxResContext, GetHelpFileLocation()));


            // This assigns a new, empty tab to the shared field, so panels from any earlier call
            // are not carried over.
            GetRibbonTab();
            if(melmevexSurfRibbonTab != null)
            {
                foreach (RibbonPanelSource item in rps)
                {
                    // Each source needs its own RibbonPanel wrapper, since a tab holds panels
                    // rather than panel sources.
                    RibbonPanel myPanel = new RibbonPanel();
                    myPanel.Source = item;
                    melmevexSurfRibbonTab.Panels.Add(myPanel);
                }
            }
            else
            {
                //Ribbon was not loaded properly
                UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, Translation.Error_RibbonLoad, string.Format(Translation.Error_UnableToLoadProductRibbon, appCommon.software.LongTitle));
            }
        }

        /// <summary>
        /// Sets only the tab's identity from localized strings; panels are added by
        /// CreateRibbonContent.
        /// </summary>
        internal void GetRibbonTab()
        {
            //Ribbon tab
            melmevexSurfRibbonTab = new RibbonTab();
            melmevexSurfRibbonTab.Id = GetRibbonTabId();
            melmevexSurfRibbonTab.Name = GetRibbonTabName();
            melmevexSurfRibbonTab.Title = GetRibbonTabTitle();


        }

        internal string GetRibbonTabName()
        {
            return Commands.RibbonName;
        }

        internal string GetRibbonTabId()
        {
            return Commands.RibbonId;
        }

        internal string GetRibbonTabTitle()
        {
            // The title reuses the same localized string as the name, so both show identical text.
            return Commands.RibbonName;
        }
        #endregion


        #region Settings

        /// <summary>
        /// Flips the show-updates flag against the tab's current state: if updates are on it stores
        /// false, otherwise true. It then runs the startup or the command notification variant,
        /// depending on the argument.
        /// </summary>
        public static void RibbonToggleVersionUpdates(bool startup)
        {
           
            //Settings Persistance
            if ((settingsCollection == null) || (settingsRibbon == null))
            {//Settings cannot be loaded
                // If settings still cannot be loaded, the method returns and nothing is changed or
                // written.
                if (!LoadSettings())
                    return;
            }
            // Any exception in this block is caught and discarded; assignments already made to
            // settingsRibbon remain in memory even if the file write did not happen.
            try
            {
                if(melmevexSurfRibbonTab != null)
                {
                    if (PelriFen.Notifications.AreCommandUpdatesOn(appDataObject.installationPath, appDataObject.appData.AppName, melmevexSurfRibbonTab))
                    {

                        settingsRibbon.ShowCommandUpdates = false;

                    }
                    else
                    {

                        settingsRibbon.ShowCommandUpdates = true;

                    }

                    //Set Ribbon Saved Version and New Updates First Seen
                    string ribbonSavedVersion = settingsRibbon.RibbonSavedVersion;
                    // C# properties cannot be passed by ref, so the three values go through locals
                    // and are copied back after the call.
                    DateTime ribbonNewUpdatesFirstSeen = settingsRibbon.NewUpdatesFirstSeen;
                    bool ribbonShowCommandUpdates = settingsRibbon.ShowCommandUpdates;
                    // True selects the startup notification, false the command-triggered one; both
                    // receive the same arguments.
                    if (startup)
                    {
                        PelriFen.Notifications.NotifyOfCommandUpdateStartup(appDataObject.installationPath, appCommon.software.CurrentVersion, appDataObject.appData.AppName, melmevexSurfRibbonTab, ref ribbonSavedVersion, ref ribbonNewUpdatesFirstSeen, ref ribbonShowCommandUpdates);
                    }
                    else
                    {
                        PelriFen.Notifications.NotifyOfCommandUpdateCommand(appDataObject.installationPath, appCommon.software.CurrentVersion, appDataObject.appData.AppName, melmevexSurfRibbonTab, ref ribbonSavedVersion, ref ribbonNewUpdatesFirstSeen, ref ribbonShowCommandUpdates);
                    }
                    settingsRibbon.RibbonSavedVersion = ribbonSavedVersion;
                    settingsRibbon.NewUpdatesFirstSeen = ribbonNewUpdatesFirstSeen;
                    settingsRibbon.ShowCommandUpdates = ribbonShowCommandUpdates;

                    // The in-memory collection is updated first so that WriteSettingsFile persists
                    // the changed ribbon settings.
                    settingsCollection.ReplaceSettings(settingsRibbon);
                    settingsCollection.WriteSettingsFile();
                }

            }
            catch (System.Exception)
            {

            }



        }

        /// <summary>
        /// Unlike the toggle method, this one does not change ShowCommandUpdates itself. It also
        /// posts a product-update notice on the tab.
        /// </summary>
        public static void RibbonShowVersionUpdates()
        {
            //Settings Persistance
            if ((settingsCollection == null) || (settingsRibbon == null))
            {//Settings cannot be loaded
                if (!LoadSettings())
                    return;
            }
            try
            {
                //Set Ribbon Saved Version and New Updates First Seen
                string ribbonSavedVersion = settingsRibbon.RibbonSavedVersion;
                DateTime ribbonNewUpdatesFirstSeen = settingsRibbon.NewUpdatesFirstSeen;
                bool ribbonShowCommandUpdates = settingsRibbon.ShowCommandUpdates;
                if (melmevexSurfRibbonTab != null)
                {
                    // Built from the running software description so that the opened release
                    // number can be compared.
                    AdskVersionControl lyte = new AdskVersionControl(appCommon.software);
                    // Command-update notifications run only when the release number is 24 or
                    // higher. For example, at 23 the call is skipped, and the settings are written
                    // back with their values unchanged.
                    if (lyte.CurrentVersionOpened.rVersionInt >= 24)
                    {
                        PelriFen.Notifications.NotifyOfCommandUpdateStartup(appDataObject.installationPath, appCommon.software.CurrentVersion, appDataObject.appData.AppName, melmevexSurfRibbonTab, ref ribbonSavedVersion, ref ribbonNewUpdatesFirstSeen, ref ribbonShowCommandUpdates);
                    }

                    settingsRibbon.RibbonSavedVersion = ribbonSavedVersion;
                    settingsRibbon.NewUpdatesFirstSeen = ribbonNewUpdatesFirstSeen;
                    settingsRibbon.ShowCommandUpdates = ribbonShowCommandUpdates;

                    // The settings are written even when no notification ran, and this happens
                    // before the product-update notice is posted.
                    settingsCollection.ReplaceSettings(settingsRibbon);
                    settingsCollection.WriteSettingsFile();


                    //Show new product update available.
                    PelriFen.Notifications.NotifyOfProductUpdate(melmevexSurfRibbonTab, appCommon.software.Updates.UpdateAvailable, appCommon.software.Updates.NewVersion.ToString(), UIStrings.MessageUpdatesNewVersion, String.Format(Commands.Btn_Updates_Command, "Sppt"));
                }

            }
            catch (System.Exception)
            {

            }



        }

        #endregion

       
        private void Application_Idle(object sender, EventArgs e)
        {
            // The handler unsubscribes itself, so it handles only the first Idle event after it is
            // attached.
            Acad.ApplicationServices.Core.Application.Idle -= Application_Idle;
        }


        /// <summary>
        /// A public parameterless constructor with no setup; the ribbon and settings work happens
        /// in the methods above.
        /// </summary>
        public SurfaceProductivityCommands()
        {
        }
    }
}
