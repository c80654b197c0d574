/*
 * Registers an AutoCAD extension whose commands launch license utilities, open the help page, show
 * a palette set, edit settings and run the profile-view export. Initialize builds the shared
 * globals in order: license program, drawing, app data object, app common and application. It then
 * loads settings and hooks two ribbon-initialization handlers, one that adds the product panels
 * and one that posts update notifications. The static fields settingsCollection, settingsRibbon
 * and melmevexSurfRibbonTab are shared state: LoadSettings fills the first two, GetRibbonTab fills
 * the tab, and the ribbon and update methods read them, reloading settings when they are null.
 * Ribbon-setting changes are stored with ReplaceSettings and then written with WriteSettingsFile.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Ribbon.Extensions;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;

using FlexLicense;
using LanvoNo.Objects;
using PelriFen;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using MELMEVEX_AppCoreResources.UI;
using LorroRen.Interfaces;
using MELMEVEX_AppCoreResources.AdskVersionControl;
using LanvoNo.RibbonHelpers;
using ZaldeRia.PaletteSet;
using PelveTor.Panels;
using BridaLor;
using CalviVex.Localization;
using CalviVex.Modules;
using SolsaTix.Classes;
using Settings;
using SolsaTix.Objects;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using MELMEVEX_Logger;
using Button = Autodesk.Windows.RibbonButton;
#endregion

namespace SurfaceProductivityTools {
    public class SurfaceProductivityCommands : IExtensionApplication {
        #region GlobalClassVariables
        /// <summary>
        /// Created in Initialize; the commands below read its appData, settings file name and
        /// installation path, so they expect Initialize to have run first.
        /// </summary>
        public static SurfaceProductivityToolsApp appDataObject;
        /// <summary>
        /// Stays unset when its constructor throws in Initialize, because that catch only shows a
        /// message box and lets startup continue.
        /// </summary>
        public static Objects.AppCommon appCommon;

        /// <summary>
        /// Replaced on every LoadSettings call with whatever ReadSettings returns.
        /// </summary>
        public static SettingsCollection settingsCollection;
        /// <summary>
        /// The SettingsStartup entry of settingsCollection, found with an as cast; it is null when
        /// the collection holds no such entry.
        /// </summary>
        public static SettingsStartup settingsRibbon;
        /// <summary>
        /// Assigned only by GetRibbonTab; the update-notification methods skip their work while it
        /// is null.
        /// </summary>
        private static RibbonTab melmevexSurfRibbonTab;

        /// <summary>
        /// Wraps the CalviVex resource manager and its assembly; CreateRibbonContent builds its own
        /// instance with the same arguments.
        /// </summary>
        public static ResourceManagerContext appResourceContext =
           new ResourceManagerContext(CalviVex.Properties.Resources.ResourceManager,
              typeof(CalviVex.Properties.Resources).Assembly);
        #endregion

        #region AutoCADCOMMANDS
        /// <summary>
        /// MELMEVEX_ExpvAbout
        /// </summary>
        [CommandMethod("MELMEVEX_ExpvAbout", CommandFlags.NoUndoMarker)]
        public static void AboutCommand() {
            // The dialog is modal and owned by the AutoCAD main window, so input to AutoCAD is
            // blocked until it closes.
            Application.ShowModalWindow(
                Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle,
                DialogHelper.AboutDialog(appCommon));
        }

        /// <summary>
        /// MELMEVEX_ExpvNetworkBorrowLicense
        /// </summary>
        [CommandMethod("MELMEVEX_ExpvNetworkBorrowLicense")]
        public static void BorrowCommand() {
            // get path to borrow license
            string borrowPath = Globals.Application.GetAppPath("Network", "MELMEVEX_NetworkBorrowLicenseUtility.exe");
            // Launches the utility only when the file exists; otherwise it writes the localized
            // not-found message on a new command-line line.
            if(File.Exists(borrowPath)) {
                Process.Start(borrowPath);
            } else {
                // The message does not include the path that was searched.
                AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageUnableToLocateExe);
            }
        }

        /// <summary>
        /// MELMEVEX_ExpvStandaloneHostId
        /// </summary>
        [CommandMethod("MELMEVEX_ExpvStandaloneHostId")]
        public static void StandaloneLicenseHostIdCommand() {
            // get path to standalone license
            string utilPath = Globals.Application.GetAppPath("Standalone", "MELMEVEX_Flexera-StandaloneHostId.exe");
            // Same pattern as the borrow command, but the utility is looked up under the
            // Standalone folder.
            if(File.Exists(utilPath)) {
                Process.Start(utilPath);
            } else {
                AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageUnableToLocateExe);
            }
        }

        /// <summary>
        /// MELMEVEX_ExpvNetworkLicenseWhoHas
        /// </summary>
        [CommandMethod("MELMEVEX_ExpvNetworkLicenseWhoHas")]
        public static void NetworkLicenseWhoHasCommand() {
            // get path to whohas license
            string wholicPath = Globals.Application.GetAppPath("Network", "MELMEVEX_Flexera-NetworkWhoHas.exe");
            // Same check-then-launch pattern, using the Network folder.
            if(File.Exists(wholicPath)) {
                Process.Start(wholicPath);
            } else {
                AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageUnableToLocateExe);
            }
        }


        /// <summary>
        /// Export command: checks the license, reads the settings, runs the export, then saves the
        /// settings back.
        /// </summary>
        [CommandMethod("MELMEVEX_ExpvExportProfileViews")]
        public static void ExportProfileViewsToDxfCommand() {
            // The license check comes first and ends the command silently on failure; passing
            // appData by ref lets the call replace that object.
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            // The created log is not used later in this method.
            ILog log = Globals.Application.Logger.CreateLog();

            // ReadSettings prefers settings stored in the active drawing and falls back to the
            // settings file.
            SettingsCollection settingsCol = appDataObject.ReadSettings();
            SettingsExportProfileViewsToDxf settings = settingsCol.GetSettingsByType(typeof(SettingsExportProfileViewsToDxf)) as SettingsExportProfileViewsToDxf;
            // A missing export entry is replaced by a default instance, so the export always
            // receives a settings object.
            if(settings == null) settings = new SettingsExportProfileViewsToDxf();

            // The export gets the same settings instance, so any values it changes are carried
            // into the save below.
            ExportProfileViewToDxf.Execute(appDataObject.appData.AppName, settings);

            // Puts the possibly modified instance back into the collection before saving, so
            // changes made during the export persist.
            settingsCol.ReplaceSettings(settings);
            GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCol);
        }

        /// <summary>
        /// MELMEVEX_ExpvHelp
        /// </summary>
        [CommandMethod("MELMEVEX_ExpvHelp", CommandFlags.NoUndoMarker)]
        public static void HelpCommand() {
            // LocalPath turns the file URI back into a plain file-system path for the existence
            // check.
            string helpPath = GetHelpFileLocation().LocalPath;
            if(!File.Exists(helpPath)) {
                // The error box shows the path that was expected, which helps locate a misplaced
                // install.
                UiUtility.ShowMessageBoxError("Error", "Unable to locate the help file", helpPath);
            }
            else
                Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(helpPath, "");
        }

        /// <summary>
        /// Expects the help page two folder levels above the folder of this assembly. For example,
        /// an assembly in X\Contents\Win64 gives X\Resources\EllaRex.html.
        /// </summary>
        public static Uri GetHelpFileLocation() {
            // Location is the loaded assembly file; its directory is the starting point of the
            // two-level climb.
            string mydir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            string parent1dir = Directory.GetParent(mydir).FullName;
            string parent2dir = Directory.GetParent(parent1dir).FullName;

            string helpPath = "";
            helpPath = Path.Combine(parent2dir, "Resources", "EllaRex.html");
            // An absolute path gives a file URI; callers either take LocalPath or hand the URI to
            // the ribbon panel builders.
            Uri uri = new Uri(helpPath);
            return uri;
        }

        /// <summary>
        /// MELMEVEX_ExpvResetPalette
        /// </summary>
        /// <seealso cref="ResetPaletteCommand"/>
        [CommandMethod("MELMEVEX_ExpvResetPalette", CommandFlags.NoUndoMarker)]
        public static void ResetPaletteCommand() {
            SurfaceToolsPaletteSet paletteSet = SurfaceToolsPaletteSet.Create();
            // Size and minimum size are the same, so the palette set can be enlarged but never
            // shrunk below 825 by 300.
            paletteSet.Size = new System.Drawing.Size(825, 300);
            paletteSet.MinimumSize = new System.Drawing.Size(825, 300);
            paletteSet.Style = PaletteSetStyles.ShowAutoHideButton |
                PaletteSetStyles.ShowCloseButton |
                    PaletteSetStyles.Snappable |
                    PaletteSetStyles.SingleRowDock |
                    PaletteSetStyles.SingleColDock;
            // The size and style above are applied every time, restoring the palette set's layout.
            paletteSet.Visible = true;

        }

        /// <summary>
        /// MELMEVEX_ExpvRibbon
        /// </summary>
        [CommandMethod("MELMEVEX_ExpvRibbon", CommandFlags.NoUndoMarker)]
        public static void RibbonCommand() {
            // ShowRibbon is flipped only when settings were already loaded; otherwise LoadSettings
            // fills them and the flag keeps its stored value.
            if(settingsRibbon != null) settingsRibbon.ShowRibbon = !settingsRibbon.ShowRibbon;
            else {
                if(!LoadSettings()) {
                    return;
                }
            }
            // The tab's visibility is toggled independently of ShowRibbon, using the tab that
            // GetRibbonTab stored.
            melmevexSurfRibbonTab.IsVisible = !melmevexSurfRibbonTab.IsVisible;
            // Stores the startup entry back into the collection and writes the file, so the choice
            // survives a restart.
            settingsCollection.ReplaceSettings(settingsRibbon);
            settingsCollection.WriteSettingsFile();
        }

        /// <summary>
        /// MELMEVEX_ExpvUpdates
        /// </summary>
        [CommandMethod("MELMEVEX_ExpvUpdates", CommandFlags.NoUndoMarker)]
        public static void RibbonUpdatesCommand() {
            // The same updates window is shown either way; only the description text depends on
            // UpdateAvailable.
            if(appCommon.software.Updates.UpdateAvailable) UiUtility.ShowUpdates(appCommon.software, Commands.Btn_Updates_DescriptionOutdated);
            else UiUtility.ShowUpdates(appCommon.software, Commands.Btn_Updates_DescriptionCurrent);
        }

        /// <summary>
        /// MELMEVEX_ExpvToggleUpdateIdentifier
        /// </summary>
        [CommandMethod("MELMEVEX_ExpvToggleUpdateIdentifier", CommandFlags.NoUndoMarker)]
        public static void RibbonUpdateIdentifierCommand() {
            // false selects the command path in RibbonToggleVersionUpdates, which sends the
            // command notification rather than the startup one.
            RibbonToggleVersionUpdates(false);
        }

        /// <summary>
        /// MELMEVEX_ExpvSupport
        /// </summary>
        [CommandMethod("MELMEVEX_ExpvSupport", CommandFlags.NoUndoMarker)]
        public static void SupportCommand() {
            // Support command: collects the names of the palettes already in the set so that
            // repeated runs add no duplicate pages.
            SurfaceToolsPaletteSet paletteSet = SurfaceToolsPaletteSet.Create();
            bool webFound = false;
            bool youtubeFound = false;
            bool supportFound = false;
            foreach(Palette p in paletteSet)
                if(p.Name == "Website")
                    webFound = true;
                else if(p.Name == "YouTube")
                    youtubeFound = true;
                else if(p.Name == "Support Page")
                    supportFound = true;
            // Each web page is added only when no palette of that name exists yet.
            if(!webFound)
                paletteSet.Add("Website", new Uri("http://www.surfacetools.example/"));
            if(!youtubeFound)
                paletteSet.Add("YouTube", new Uri("https://www.youtube.com/watch?v=Vltm3rRbsus&list=PLP_yr7bYP6xAB-iwF1G1eRdFjU9Kna1EN"));
            // The support page address comes from the software object's help-desk link rather than
            // a fixed address.
            if(!supportFound)
                paletteSet.Add("Support Page", new Uri(appCommon.software.HelpDeskLink));
            paletteSet.Visible = true;

        }

        /// <summary>
        /// MELMEVEX_ExpvSettings
        /// </summary>
        [CommandMethod("MELMEVEX_ExpvSettings", CommandFlags.NoUndoMarker)]
        public static void SettingsCommand() {
            // Settings are re-read on every run rather than taken from the static
            // settingsCollection.
            SettingsCollection settings = appDataObject.ReadSettings();
            if(settings == null) {
                UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, Translation.Error_ReadingSettings,
                    String.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                return;
            }

            // The dialog edits the collection object in place.
            var showSettings = DialogHelper.SettingsDialog(settings, appDataObject.appData.AppName);
            Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, showSettings);
            // DialogResult is a nullable bool; comparing with true means only an explicit OK
            // saves, while cancel or a plain close saves nothing.
            if(showSettings.DialogResult == true) {
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settings);
            }
        }

        #endregion

        #region IExtensionApplication_MEMBERS
        /// <summary>
        /// AutoCAD Initialize function
        /// Used to execute commands that need to run when the DLL is initially called. 
        /// </summary>
        public void Initialize() {
            // Order matters: the license program and drawing come first, the app data object's
            // constructor sets AppPath, appCommon is built from appData, and Globals.Application
            // needs both.
            Globals.FlexAppProgram = new FlexAppProgram();
            Globals.Drawing = new Drawing();
            appDataObject = new SurfaceProductivityToolsApp();

            // set up App Resources
            try {
                // Reads product information from appData; a failure is reported but does not stop
                // initialization.
                appCommon = new Objects.AppCommon(appDataObject.appData);
            }
            catch(System.Exception ex) {
                System.Windows.Forms.MessageBox.Show("Error obtaining App Object" + ex.Message);
            }

            // Receives whatever appCommon holds at this point, including null after a failed
            // construction.
            Globals.Application = new SolsaTix.Objects.Application(appCommon, appDataObject.appData);

            // When settings cannot be read, the user has already seen LoadSettings' error box, and
            // document events and ribbon handlers are not hooked.
            if(!LoadSettings()) {
                return;
            }

            // Hooks the document manager events.
            ZaldeRia.Events.AddDocumentManagerEvents();

            bool ribbonSaved = true;
            if(ribbonSaved) {
                // Handlers run in subscription order, so the tab is found or created before
                // LoadRibbonUpdates reads melmevexSurfRibbonTab.
                RibbonEventManager.InitializeRibbon += LoadMyRibbonContent;
                RibbonEventManager.InitializeRibbon += LoadRibbonUpdates;

            } else {
                // Tells the user that the ribbon is not loaded and which command loads it.
                AutoCAD.Active.WriteMessage(
                    Environment.NewLine + string.Format(
                        CalviVex.Localization.ErrorMessages.ErrorRibbonSavedOff,
                        appDataObject.appData.AppName,
                        CalviVex.Localization.Commands.Btn_LoadRib_Command
                        ));
            }
        }

        public void Terminate() {
        }
        #endregion

        #region LOAD_IN_DATA


        /// <summary>
        /// LoadSettings
        /// </summary>
        /// <returns>bool</returns>
        #region LoadSettings
        public static bool LoadSettings() {
            // Replaces both static settings fields, so every caller sees the same collection after
            // a reload.
            settingsCollection = appDataObject.ReadSettings();
            if(settingsCollection == null) {
                UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, Translation.Error_ReadingSettings,
                    String.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                return false;
            }
            // A collection without a SettingsStartup entry leaves settingsRibbon null while still
            // returning true.
            settingsRibbon =
               settingsCollection.GetSettingsByType(typeof(SettingsStartup)) as SettingsStartup;
            return true;
        }
        #endregion
        #endregion

        #region CreateRibbon
        /// <summary>
        /// LoadMyRibbonContent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region LoadMyRibbonContent
        private void LoadMyRibbonContent(object sender, RibbonStateEventArgs e) {
            // Looks for a ribbon tab whose Id matches the product tab id and builds the content
            // only when none is found.
            string tabName;
            tabName = GetRibbonTabId();

            //Check if the tab has been previously loaded into the ribbon.
            bool tabLoaded = false;
            foreach(RibbonTab tab in e.RibbonControl.Tabs) {
                if(tab.Id == tabName) {
                    tabLoaded = true;
                }
            }

            //If tab was NOT found, create it and insert ribbon button
            if(!tabLoaded) {
                CreateRibbonContent();
            }
        }
        #endregion


    #region LoadRibbonUpdates
    /// <summary>
    /// LoadRibbonUpdates
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
        private void LoadRibbonUpdates(object sender, RibbonStateEventArgs e) {
            // Sends the startup notifications first, then runs the toggle in startup mode; both
            // need melmevexSurfRibbonTab from the handler attached before this one.
            RibbonShowVersionUpdates();
            RibbonToggleVersionUpdates(true);
        }
        #endregion


        #region CreateRibbonContent
        /// <summary>
        /// CreateRibbonContent
        /// </summary>
        #region CreateRibbonContent
        internal void CreateRibbonContent() {
            // Same arguments as appResourceContext, built fresh for each call.
            ResourceManagerContext resourceCtx = new ResourceManagerContext(
                CalviVex.Properties.Resources.ResourceManager,
                typeof(CalviVex.Properties.Resources).Assembly);
            List<RibbonPanelSource> panelSources = new List<RibbonPanelSource>();
            // The about panel source is passed to the profiles panel builder rather than added to
            // the list itself, so the list holds a single source.
            RibbonPanelSource firstPanel = AboutPanel.CreateAboutPanel(
                resourceCtx, "Expv",
                appCommon.software.LongTitle,
                GetHelpFileLocation(), true, true);
            panelSources.Add(ProfilesPanel.CreateProfilesPanelApp(resourceCtx, firstPanel, "Expv",
                appCommon.software.LongTitle, GetHelpFileLocation()));

            // Must run before the loop, because it sets melmevexSurfRibbonTab.
            GetRibbonTab();

            // add newly created panels to the ribbon tab if it doesn't already have them
            if(melmevexSurfRibbonTab != null) {
                // Each source gets a new RibbonPanel wrapper; panels whose title the tab already
                // has are skipped, so re-running adds nothing twice.
                foreach(RibbonPanelSource source in panelSources) {
                    RibbonPanel ribbonPanel = new RibbonPanel();
                    ribbonPanel.Source = source;

                    // if this panel isn't already in Ribbon, add it to the end
                    if(!LanvoNo.RibbonHelpers.Panels.DoesTabContainPanelName(melmevexSurfRibbonTab, source.Title)) {
                        melmevexSurfRibbonTab.Panels.Add(ribbonPanel);
                    }
                }
            } else {
                // Shows a ribbon-load error naming the product when no tab is available.
                UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, Translation.Error_RibbonLoad,
                    String.Format(Translation.Error_UnableToLoadProductRibbon, appCommon.software.LongTitle));
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// GetRibbonTab
        /// </summary>
        #region GetRibbonTab
        internal void GetRibbonTab() {
            // try to find the ribbon tab
            RibbonTab addInsTab = Tabs.GetAddInsRibbonTab();
            // Prefers the existing Add-ins tab; a newly built tab is only stored in the field, and
            // this method does not insert it into the ribbon.
            if(addInsTab != null) {
                melmevexSurfRibbonTab = addInsTab;
            } else {
                melmevexSurfRibbonTab = new RibbonTab {
                    Id = GetRibbonTabId(),
                    Name = GetRibbonTabName(),
                    Title = GetRibbonTabTitle(),
                };
            }
        }
        #endregion

        /// <summary>
        /// GetRibbonTabName
        /// </summary>
        #region GetRibbonTabName
        internal string GetRibbonTabName() {
            // Used as the Name of a newly built tab.
            return Commands.RibbonNameExpv;
        }
        #endregion

        /// <summary>
        /// GetRibbonTabId
        /// </summary>
        #region GetRibbonTabId
        internal string GetRibbonTabId() {
            // The same id is matched against existing tabs in LoadMyRibbonContent.
            return Commands.RibbonIdExpv;
        }
        #endregion

        /// <summary>
        /// GetRibbonTabTitle
        /// </summary>
        #region GetRibbonTabTitle
        internal string GetRibbonTabTitle() {
            // Title and Name share the same resource string.
            return Commands.RibbonNameExpv;
        }
        #endregion

        /// <summary>
        /// RibbonToggleVersionUpdates
        /// </summary>
        /// <param name="startup"></param>
        #region RibbonToggleVersionUpdates
        public static void RibbonToggleVersionUpdates(bool startup) {
            // make sure we have the settings loaded
            if(settingsCollection == null || settingsRibbon == null) {
                // Loads settings on demand when this runs before they were read; a read failure
                // ends the method.
                if(!LoadSettings()) {
                    return;
                }
            }

            try {
                if(melmevexSurfRibbonTab != null) {
                    // The stored flag is set to the opposite of the tab's current state: for
                    // example, when command updates are currently shown, ShowCommandUpdates
                    // becomes false.
                    bool vUpdatesOn = Notifications.AreCommandUpdatesOn(appDataObject.installationPath, appDataObject.appData.AppName, melmevexSurfRibbonTab);
                    if(vUpdatesOn) {
                        settingsRibbon.ShowCommandUpdates = false;
                    } else {
                        settingsRibbon.ShowCommandUpdates = true;
                    }
                    // Properties cannot be passed by ref, so the three values are copied into
                    // locals, updated by the notification call and copied back afterwards.
                    var rSVersion = settingsRibbon.RibbonSavedVersion;
                    var vupdt = settingsRibbon.NewUpdatesFirstSeen;
                    var rUpdate = settingsRibbon.ShowCommandUpdates;
                    // startup is true from the ribbon handler and false from the toggle command.
                    if(startup) {
                        Notifications.NotifyOfCommandUpdateStartup(appDataObject.installationPath,
                            appCommon.software.CurrentVersion, appDataObject.appData.AppName, melmevexSurfRibbonTab, ref rSVersion, ref vupdt, ref rUpdate);
                    } else {
                        Notifications.NotifyOfCommandUpdateCommand(appDataObject.installationPath,
                            appCommon.software.CurrentVersion, appDataObject.appData.AppName, melmevexSurfRibbonTab, ref rSVersion, ref vupdt, ref rUpdate);
                    }
                    settingsRibbon.RibbonSavedVersion = rSVersion;
                    settingsRibbon.NewUpdatesFirstSeen = vupdt;
                    settingsRibbon.ShowCommandUpdates = rUpdate;

                    // Writes the updated entry to the settings file on every successful call.
                    settingsCollection.ReplaceSettings(settingsRibbon);
                    settingsCollection.WriteSettingsFile();

                }
            }
            catch(System.Exception) {
            }
        }
        #endregion

        /// <summary>
        /// RibbonShowVersionUpdates
        /// </summary>
        #region RibbonShowVersionUpdates
        public static void RibbonShowVersionUpdates() {
            // Same on-demand settings load as in RibbonToggleVersionUpdates.
            if(settingsCollection == null || settingsRibbon == null) {
                if(!LoadSettings()) {
                    return;
                }
            }

            try {
                // setup vars for Update command
                var rSVersion = settingsRibbon.RibbonSavedVersion;
                var vupdt = settingsRibbon.NewUpdatesFirstSeen;
                var rUpdate = settingsRibbon.ShowCommandUpdates;

                if(melmevexSurfRibbonTab != null) {
                    AdskVersionControl versionControl = new AdskVersionControl(appCommon.software);
                    AdskVersion acad = versionControl.CurrentVersionOpened;
                    // The startup notification runs only when the opened version number is 24 or
                    // higher; otherwise the locals keep their loaded values and are written back
                    // unchanged.
                    if(acad.rVersionInt >= 24) {
                        Notifications.NotifyOfCommandUpdateStartup(appDataObject.installationPath,
                            appCommon.software.CurrentVersion, appDataObject.appData.AppName, melmevexSurfRibbonTab, ref rSVersion, ref vupdt, ref rUpdate);
                    }

                    // setup notification boolean
                    settingsRibbon.RibbonSavedVersion = rSVersion;
                    settingsRibbon.NewUpdatesFirstSeen = vupdt;
                    settingsRibbon.ShowCommandUpdates = rUpdate;

                    // The settings file is written even when no notification ran.
                    settingsCollection.ReplaceSettings(settingsRibbon);
                    settingsCollection.WriteSettingsFile();

                    // The product-update notice is sent on every version, with the command name
                    // formatted with "Expv".
                    Notifications.NotifyOfProductUpdate(melmevexSurfRibbonTab, appCommon.software.Updates.UpdateAvailable, appCommon.software.Updates.NewVersion.ToString(),
                        UIStrings.MessageUpdatesNewVersion, String.Format(Commands.Btn_Updates_Command, "Expv"));
                }
            }
            catch(System.Exception) {
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Detaches itself on its first call, so once attached it handles at most one idle event.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e) {
            // stop working
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= Application_Idle;
        }

    }
}
