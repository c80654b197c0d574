/*
 * Builds the add-in's ribbon tab, stores and shows command-update and product-update notices on
 * it, and provides a command that copies styles and band items from one profile view to another.
 * CreateRibbonContent calls GetRibbonTab, which replaces the static melmevexSurfRibbonTab, and
 * then adds seven panels to that tab. The two notification methods depend on that tab being
 * non-null and on the static settingsCollection and settingsRibbon, which they load on demand
 * through LoadSettings. ProfileView_Assign_Styles runs in one transaction: it prompts for a source
 * view and then a target view, either by pick or from a list dialog, copies the styles and bands,
 * commits, and then reports how many profile styles were assigned.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Controls;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.Civil.Settings;
using Autodesk.Windows;

using Environment = System.Environment;
using PointGroup = Autodesk.Civil.DatabaseServices.PointGroup;

using MELMEVEX_AdskVersionControl = MELMEVEX_AppCoreResources.AdskVersionControl.AdskVersionControl;
using VmEntitySelector = MELMEVEX_AppCoreResources.Core.VmEntitySelector;
using UC_ObjectListBox = MELMEVEX_AppCoreResources.UI.UC_ObjectListBox;
using Dlg_Container = MELMEVEX_AppCoreResources.UI.Dlg_Container;

#endregion

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands: IExtensionApplication
    {
        #region Object Instantiation

        /// <summary>
        /// Built once during type initialization from the CalviVex resource manager and its
        /// assembly. CreateRibbonContent does not read this field; it builds its own context from
        /// the same two arguments.
        /// </summary>
        public static LanvoNo.Objects.ResourceManagerContext appResourceContext = new LanvoNo.Objects.ResourceManagerContext(CalviVex.Properties.Resources.ResourceManager, typeof(CalviVex.Properties.Resources).Assembly);

        #endregion Object Instantiation

        #region Command StartupMethods

        /// <summary>
        /// Removes itself from Application.Idle on its first call, so each subscription runs only
        /// once. The handler does nothing else.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            Application.Idle -= Application_Idle;
        }

        #endregion Command StartupMethods

        #region Ribbon Methods

        /// <summary>
        /// Builds the panel sources first and only then creates the tab, so the panels are added in
        /// list order. GetHelpFileLocation is called again for each panel rather than once.
        /// </summary>
        internal void CreateRibbonContent()
        {
            LanvoNo.Objects.ResourceManagerContext RES = new LanvoNo.Objects.ResourceManagerContext(CalviVex.Properties.Resources.ResourceManager, typeof(CalviVex.Properties.Resources).Assembly);

            // The order of this list sets the order of the panels on the tab, because they are
            // appended one by one below. The "Spt" argument is passed unchanged to the About,
            // Grading, Profiles and Analysis panel builders.
            List<RibbonPanelSource> cats = new List<RibbonPanelSource>();
            cats.Add(PelveTor.Panels.AboutPanel.CreateAboutPanel(RES, "Spt", appCommon.software.LongTitle, GetHelpFileLocation(), true, false));
            cats.Add(PelveTor.Panels.GradingPanel.CreateGradingPanelFullSuite(RES, "Spt", appCommon.software.LongTitle, GetHelpFileLocation()));
            cats.Add(PelveTor.Panels.LabelsPanel.CreateLabelsPanel(RES, GetHelpFileLocation()));
            cats.Add(PelveTor.Panels.SurfacesPanel.CreateSurfacesPanel(RES, GetHelpFileLocation()));
            cats.Add(PelveTor.Panels.ProfilesPanel.CreateProfilesPanelFullSuite(RES, "Spt", appCommon.software.LongTitle, GetHelpFileLocation()));
            cats.Add(PelveTor.Panels.AnalysisPanel.CreateAnalysisPanelFullSuite(RES, "Spt", GetHelpFileLocation()));
            cats.Add(PelveTor.Panels.VolumesPanel.CreateVolumesPanel(RES, GetHelpFileLocation()));


            // Ribbon Support
            GetRibbonTab();
            // The tab field is tested after GetRibbonTab assigns it. If it is null, no panels are
            // added and an error box is shown instead.
            if (melmevexSurfRibbonTab != null)
            {
                foreach (RibbonPanelSource pan in cats)
                {
                    // A RibbonTab holds RibbonPanel objects, so each RibbonPanelSource is wrapped
                    // in a new RibbonPanel through its Source property before it is added.
                    RibbonPanel p = new RibbonPanel();
                    p.Source = pan;
                    melmevexSurfRibbonTab.Panels.Add(p);
                }
            }
            else
            {
                // The box is titled with the app name, and the product's LongTitle is formatted
                // into the message. The last argument is passed as null.
                MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(appDataObject.appData.AppName,
                                                                                                   MELMEVEX_AppCoreResources.Localization.Translation.Error_RibbonLoad,
                                                                                                   string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_UnableToLoadProductRibbon, appCommon.software.LongTitle),
                                                                                                   null);
            }
        }

        /// <summary>
        /// Each call creates a new tab object and assigns it to melmevexSurfRibbonTab. Name and
        /// Title both come from RibbonName; only Id uses its own resource.
        /// </summary>
        internal void GetRibbonTab()
        {
            // Each call replaces the field with a new tab, so panels added to an earlier tab are
            // no longer reachable through melmevexSurfRibbonTab.
            melmevexSurfRibbonTab = new RibbonTab();
            melmevexSurfRibbonTab.Id = GetRibbonTabId();
            melmevexSurfRibbonTab.Name = GetRibbonTabName();
            melmevexSurfRibbonTab.Title = GetRibbonTabTitle();
        }

        internal string GetRibbonTabName()
        {
            return CalviVex.Localization.Commands.RibbonName;
        }

        internal string GetRibbonTabId()
        {
            return CalviVex.Localization.Commands.RibbonId;
        }

        internal string GetRibbonTabTitle()
        {
            return CalviVex.Localization.Commands.RibbonName;
        }

        /// <summary>
        /// Inverts the saved "show command updates" flag relative to what the tab currently shows.
        /// It then lets the Notifications helper update the saved version, first-seen date and flag
        /// by reference, and writes the results to the settings file. With startup true it calls
        /// the startup variant of the helper; otherwise it calls the command variant.
        /// </summary>
        public static void RibbonToggleVersionUpdates(bool startup)
        {
            // Settings load only when either object is missing. If LoadSettings returns false, the
            // method exits before touching the tab or the file. After this point the code uses
            // both objects directly.
            if (settingsCollection == null || settingsRibbon == null)
            {
                if (!LoadSettings())
                {
                    return;
                }
            }

            // Every exception below is caught and ignored, so a failure partway through can leave
            // settingsRibbon changed in memory without the file being written.
            try
            {
                // When no tab exists, nothing is toggled and no settings are written.
                if (melmevexSurfRibbonTab != null)
                {
                    // get current state
                    bool current = PelriFen.Notifications.AreCommandUpdatesOn(appDataObject.installationPath, 
                                                                                                      appDataObject.appData.AppName, 
                                                                                                      melmevexSurfRibbonTab);

                    // set saved state opposite current state
                    if (current)
                    {
                        // Stores the opposite of the state read from the tab. For example, if
                        // AreCommandUpdatesOn returns true, ShowCommandUpdates becomes false, and
                        // that false is what gets passed as show below.
                        settingsRibbon.ShowCommandUpdates = false;
                    }
                    else
                    {
                        settingsRibbon.ShowCommandUpdates = true;
                    }

                    // get current saved values
                    // these values are passed by reference,
                    // will be updated in the called method, and we need the updated values
                    string savedVersion = settingsRibbon.RibbonSavedVersion;
                    // These locals are read after the toggle so the helper receives the inverted
                    // flag. They are passed by ref because the helper may replace all three
                    // values.
                    DateTime lastCheck = settingsRibbon.NewUpdatesFirstSeen;
                    bool show = settingsRibbon.ShowCommandUpdates;

                    // perform the toogle
                    // we will get the state data returned from the called method
                    if (startup)
                    {
                        // The startup and command branches pass the same arguments; only the
                        // Notifications method differs.
                        PelriFen.Notifications.NotifyOfCommandUpdateStartup(appDataObject.installationPath, 
                                                                                                    appCommon.software.CurrentVersion,
                                                                                                    appDataObject.appData.AppName,
                                                                                                    melmevexSurfRibbonTab,
                                                                                                    ref savedVersion,
                                                                                                    ref lastCheck,
                                                                                                    ref show);
                    }
                    else
                    {
                        PelriFen.Notifications.NotifyOfCommandUpdateCommand(appDataObject.installationPath, 
                                                                                                    appCommon.software.CurrentVersion,
                                                                                                    appDataObject.appData.AppName,
                                                                                                    melmevexSurfRibbonTab,
                                                                                                    ref savedVersion,
                                                                                                    ref lastCheck,
                                                                                                    ref show);
                    }

                    // now store the values returned from the called method    
                    settingsRibbon.RibbonSavedVersion = savedVersion;
                    // The three values returned by reference are copied back before persisting, so
                    // the file reflects whatever the helper decided rather than the toggle alone.
                    settingsRibbon.NewUpdatesFirstSeen = lastCheck;
                    settingsRibbon.ShowCommandUpdates = show;

                    // ReplaceSettings must run before WriteSettingsFile so that the written file
                    // contains the updated ribbon section.
                    settingsCollection.ReplaceSettings(settingsRibbon);
                    settingsCollection.WriteSettingsFile(null);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Reads the saved notification values without toggling them. Only for an opened version
        /// whose rVersionInt is 24 or more does it let the startup helper update them. It writes
        /// the values back in every case and then shows the product-update notice on the tab.
        /// </summary>
        public static void RibbonShowVersionUpdates()
        {
            // This uses the same on-demand loading as the toggle method; a false return from
            // LoadSettings ends the method silently.
            if (settingsCollection == null || settingsRibbon == null)
            {
                if (!LoadSettings())
                {
                    return;
                }
            }

            // Any exception, whether from version lookup, settings writing or the notice, is
            // swallowed. Later steps are then skipped without a message.
            try
            {
                // These values are read before the tab check. If the tab is null, they are never
                // used and nothing is written.
                string savedVersion = settingsRibbon.RibbonSavedVersion;
                DateTime lastCheck = settingsRibbon.NewUpdatesFirstSeen;
                bool show = settingsRibbon.ShowCommandUpdates;

                if (melmevexSurfRibbonTab != null)
                {
                    MELMEVEX_AdskVersionControl vcAutoCD = new MELMEVEX_AdskVersionControl(appCommon.software);

                    MELMEVEX_AppCoreResources.AdskVersionControl.AdskVersion activeVersion = vcAutoCD.CurrentVersionOpened;
                    // Below 24, the helper is not called, so the three values read above are
                    // written back unchanged.
                    if (activeVersion.rVersionInt >= 24)
                    {
                        PelriFen.Notifications.NotifyOfCommandUpdateStartup(appDataObject.installationPath,
                                                                                                    appCommon.software.CurrentVersion,
                                                                                                    appDataObject.appData.AppName,
                                                                                                    melmevexSurfRibbonTab,
                                                                                                    ref savedVersion,
                                                                                                    ref lastCheck, 
                                                                                                    ref show);
                    }

                    // now store the values returned from the called method    
                    settingsRibbon.RibbonSavedVersion = savedVersion;
                    settingsRibbon.NewUpdatesFirstSeen = lastCheck;
                    settingsRibbon.ShowCommandUpdates = show;

                    // The settings are persisted before the product notice is shown. A failure in
                    // the notice therefore does not undo the saved values.
                    settingsCollection.ReplaceSettings(settingsRibbon);
                    settingsCollection.WriteSettingsFile(null);

                    // ALWAYS show updates notification
                    PelriFen.Notifications.NotifyOfProductUpdate(melmevexSurfRibbonTab,
                                                                                            appCommon.software.Updates.UpdateAvailable,
                                                                                            appCommon.software.Updates.NewVersion.ToString(),
                                                                                            MELMEVEX_AppCoreResources.Localization.UIStrings.MessageUpdatesNewVersion,
                                                                                            string.Format(CalviVex.Localization.Commands.Btn_Updates_Command, "Spt"));
                }
            }
            catch (System.Exception)
            {
            }
        }
        #endregion Ribbon Methods

        #region Profile Commands

        /// <summary>
        /// UsePickSet lets the command start with objects already selected in the drawing.
        /// </summary>
        [CommandMethod(nameof(ProfileView_Assign_Styles), CommandFlags.UsePickSet)]
        public static void ProfileView_Assign_Styles()
        {
            // All writes to the target view and its profiles happen inside this single
            // transaction. Nothing is saved unless tr.Commit is reached.
            using (Transaction tr = SolsaTix.Classes.AutoCAD.Active.Database.TransactionManager.StartTransaction())
            {
                // The prompt helper sets showList by reference. A true value makes the code show a
                // list dialog instead of using the pick. pickPoint is shared by both prompts.
                bool? showList = null;
                Point3d pickPoint = default(Point3d);

                // Select the source Profile View
                ObjectId sourceId = SolsaTix.Modules.Selections.PromptForEntityByType<ProfileView>(SolsaTix.Classes.AutoCAD.Active.Editor,
                                                                                                                        CalviVex.Localization.PromptStrings.PromptSelectPrimaryProfileViewOrClick,
                                                                                                                        ref pickPoint,
                                                                                                                        ref showList);
                // GetValueOrDefault treats null and false the same way, so only an explicit true
                // opens the list.
                if (showList.GetValueOrDefault())
                {
                    List<string> names = SolsaTix.Classes.Civil3D.ProfileViewNames(null, null, true);
                    VmEntitySelector selector = new VmEntitySelector(appDataObject.appData.AppName, CalviVex.Localization.PromptStrings.PromptSelectProfileView, names);
                    UC_ObjectListBox listBox = new UC_ObjectListBox(selector);
                    Dlg_Container dialog = new Dlg_Container(listBox);
                    dialog.DataContext = selector;
                    // ShowModalWindow blocks until the dialog closes, so SelectedEntityName is
                    // final when it is read below.
                    Application.ShowModalWindow(Application.MainWindow.Handle, dialog, true);

                    // An empty name leaves sourceId as the prompt returned it. If the prompt
                    // returned ObjectId.Null, that later leads to the cancel message.
                    if (selector.SelectedEntityName.Length > 0)
                    {
                        sourceId = SolsaTix.Classes.Civil3D.ProfileViewIdByName(selector.SelectedEntityName, null, null);
                    }

                    // Reset so that the second prompt starts with a null flag, as the first one
                    // did.
                    showList = null;
                }

                // A null id ends the command with the canceled message and does no work.
                if (sourceId != ObjectId.Null)
                {
                    // The source view and its alignment are fetched through GetDBObject rather
                    // than through tr, and the command only reads from them.
                    ProfileView pv1 = SolsaTix.Classes.AutoCAD.GetDBObject(sourceId) as ProfileView;
                    Alignment a1 = SolsaTix.Classes.AutoCAD.GetDBObject(pv1.AlignmentId) as Alignment;

                    // Select the Profile View to modify
                    ObjectId targetId = SolsaTix.Modules.Selections.PromptForEntityByType<ProfileView>(SolsaTix.Classes.AutoCAD.Active.Editor,
                                                                                                                            CalviVex.Localization.PromptStrings.PromptSelectProfileViewToModifyOrClick,
                                                                                                                            ref pickPoint,
                                                                                                                            ref showList);
                    if (showList.GetValueOrDefault())
                    {
                        List<string> names = SolsaTix.Classes.Civil3D.ProfileViewNames(null, null, true);
                        // The source view's name is removed so it cannot be chosen as its own
                        // target. List.Remove deletes only the first matching entry and does
                        // nothing if the name is absent.
                        names.Remove(pv1.Name);
                        VmEntitySelector selector = new VmEntitySelector(appDataObject.appData.AppName, CalviVex.Localization.PromptStrings.PromptSelectProfileView, names);
                        UC_ObjectListBox listBox = new UC_ObjectListBox(selector);
                        // The list allows extended selection, but the target is resolved below
                        // from the single string in SelectedEntityName.
                        selector.MultipleSelection = System.Windows.Controls.SelectionMode.Extended;
                        Dlg_Container dialog = new Dlg_Container(listBox);
                        dialog.DataContext = selector;
                        Application.ShowModalWindow(Application.MainWindow.Handle, dialog, true);

                        if (selector.SelectedEntityName.Length > 0)
                        {
                            targetId = SolsaTix.Classes.Civil3D.ProfileViewIdByName(selector.SelectedEntityName, null, null);
                        }

                        showList = null;
                    }

                    // A null target id skips all changes and prints the canceled message. The
                    // transaction is then disposed without a commit.
                    if (targetId != ObjectId.Null)
                    {
                        // The target view is opened for write because its style and bands change.
                        // Its alignment is opened only for read, since only its profile list is
                        // used.
                        ProfileView pv = tr.GetObject(targetId, OpenMode.ForWrite) as ProfileView;
                        Alignment a2 = tr.GetObject(pv.AlignmentId, OpenMode.ForRead) as Alignment;

                        // The profile view style is copied before profiles and bands are handled.
                        pv.StyleId = pv1.StyleId;

                        // Set the Profile Styles
                        int i = 0;
                        // The counter i counts style assignments, not distinct profiles, and it
                        // goes on to choose the message wording after the commit.
                        foreach (ObjectId id in a2.GetProfileIds())
                        {
                            Profile p = tr.GetObject(id, OpenMode.ForWrite) as Profile;
                            // A ProfileType.EG profile in the target is updated only when its
                            // UpdateMode is Dynamic. Other EG profiles are skipped.
                            if (p.ProfileType == ProfileType.EG)
                            {
                                if (p.UpdateMode == ProfileUpdateType.Dynamic)
                                {
                                    foreach (ObjectId index in a1.GetProfileIds())
                                    {
                                        Profile p2 = tr.GetObject(index, OpenMode.ForRead) as Profile;
                                        if (p2.ProfileType == ProfileType.EG)
                                        {
                                            if (p2.UpdateMode == ProfileUpdateType.Dynamic)
                                            {
                                                // EG profiles are paired by DataSourceId, so a
                                                // target EG profile takes the style of a dynamic EG
                                                // profile in the source alignment built from the
                                                // same source. With several matches, the last one
                                                // wins and i rises once per match.
                                                if (p2.DataSourceId == p.DataSourceId)
                                                {
                                                    p.StyleId = p2.StyleId;
                                                    i++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // ProfileType.FG profiles are not paired. Every FG profile in the
                            // source alignment is applied in turn, so the last one's style
                            // remains. For example, 1 target FG profile and 2 source FG profiles
                            // set the style twice and add 2 to i.
                            if (p.ProfileType == ProfileType.FG)
                            {
                                foreach (ObjectId index in a1.GetProfileIds())
                                {
                                    Profile p2 = tr.GetObject(index, OpenMode.ForRead) as Profile;
                                    if (p2.ProfileType == ProfileType.FG)
                                    {
                                        p.StyleId = p2.StyleId;
                                        i++;
                                    }
                                }
                            }
                        }

                        // Set the Band Items
                        if ((pv1.Bands.GetBottomBandItems().Count > 0) || (pv1.Bands.GetTopBandItems().Count > 0))
                        {
                            // These two new collections are bound to the target view and start
                            // empty. They are built only when the source has at least one top or
                            // bottom band; otherwise the target's bands stay as they were.
                            ProfileViewBandItemCollection pvbic_b = new ProfileViewBandItemCollection(pv.ObjectId, Autodesk.Civil.BandLocationType.Bottom);
                            ProfileViewBandItemCollection pvbic_t = new ProfileViewBandItemCollection(pv.ObjectId, Autodesk.Civil.BandLocationType.Top);

                            // Add the bottom band items
                            foreach (ProfileViewBandItem pvbi in pv1.Bands.GetBottomBandItems())
                            {
                                // Count is taken before Add, so index points at the item that Add
                                // appends. For example, with 2 items already present, the new item
                                // is at index 2.
                                int index = pvbic_b.Count;
                                pvbic_b.Add(pvbi.BandStyleId);

                                // DataSourceId is copied only when the source item has one,
                                // leaving the new item's default in place otherwise.
                                if (!pvbi.DataSourceId.IsNull)
                                {
                                    try
                                    {
                                        // Each property is copied in its own try block, so a
                                        // property that throws for this kind of band skips only
                                        // that one value and the rest are still copied.
                                        pvbic_b[index].DataSourceId = pvbi.DataSourceId;
                                    }
                                    catch
                                    {
                                    }
                                }

                                try
                                {
                                    pvbic_b[index].Gap = pvbi.Gap;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_b[index].LabelAtEndStation = pvbi.LabelAtEndStation;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_b[index].LabelAtStartStation = pvbi.LabelAtStartStation;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_b[index].MajorInterval = pvbi.MajorInterval;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_b[index].MinorInterval = pvbi.MinorInterval;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_b[index].Profile1Id = pvbi.Profile1Id;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_b[index].Profile2Id = pvbi.Profile2Id;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_b[index].ShowLabels = pvbi.ShowLabels;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_b[index].StaggerLabel = pvbi.StaggerLabel;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_b[index].StaggerLineHeight = pvbi.StaggerLineHeight;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_b[index].Weeding = pvbi.Weeding;
                                }
                                catch
                                {
                                }
                                try
                                {
                                    // Geometry point options are copied as a whole object through
                                    // the matching get and set pair, not field by field.
                                    pvbic_b[index].SetVerticalGeometryPointsOptions(pvbi.GetVerticalGeometryPointsOptions());
                                }
                                catch
                                {
                                }
                                try
                                {
                                    // This is the last property copied for a bottom band item; the
                                    // top loop that follows repeats the same steps for top bands.
                                    pvbic_b[index].SetHorizontalGeometryPointsOptions(pvbi.GetHorizontalGeometryPointsOptions());
                                }
                                catch
                                {
                                }

                            }

                            // Add the top band items
                            foreach (ProfileViewBandItem pvbi in pv1.Bands.GetTopBandItems())
                            {
                                // This mirrors the bottom-band loop, with the same index capture
                                // and the same per-property try blocks.
                                int index = pvbic_t.Count;
                                pvbic_t.Add(pvbi.BandStyleId);

                                if (!pvbi.DataSourceId.IsNull)
                                {
                                    try
                                    {
                                        pvbic_t[index].DataSourceId = pvbi.DataSourceId;
                                    }
                                    catch
                                    {
                                    }
                                }

                                try
                                {
                                    pvbic_t[index].Gap = pvbi.Gap;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_t[index].LabelAtEndStation = pvbi.LabelAtEndStation;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_t[index].LabelAtStartStation = pvbi.LabelAtStartStation;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_t[index].MajorInterval = pvbi.MajorInterval;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_t[index].MinorInterval = pvbi.MinorInterval;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_t[index].Profile1Id = pvbi.Profile1Id;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_t[index].Profile2Id = pvbi.Profile2Id;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_t[index].ShowLabels = pvbi.ShowLabels;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_t[index].StaggerLabel = pvbi.StaggerLabel;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_t[index].StaggerLineHeight = pvbi.StaggerLineHeight;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    pvbic_t[index].Weeding = pvbi.Weeding;
                                }
                                catch
                                {
                                }
                                try
                                {
                                    pvbic_t[index].SetVerticalGeometryPointsOptions(pvbi.GetVerticalGeometryPointsOptions());
                                }
                                catch
                                {
                                }
                                try
                                {
                                    pvbic_t[index].SetHorizontalGeometryPointsOptions(pvbi.GetHorizontalGeometryPointsOptions());
                                }
                                catch
                                {
                                }
                            }

                            // The collections are assigned only after both are fully built. This
                            // replaces the target's existing top and bottom bands with the copies.
                            pv.Bands.SetTopBandItems(pvbic_t);
                            pv.Bands.SetBottomBandItems(pvbic_b);

                            // set the band settings for increments
                            pv.Bands.MatchIncrementToGridIntervals = pv1.Bands.MatchIncrementToGridIntervals;
                        }

                        // The commit happens before any message is written, so the changes are
                        // saved whatever the message says.
                        tr.Commit();

                        // When i is 0, no profile style was assigned, and only the "no profiles
                        // updated" message is printed.
                        if (i > 0)
                        {
                            // tp is the total number of profiles on the target alignment. The
                            // difference tp - i is reported as the number of profiles not updated.
                            int tp = a2.GetProfileIds().Count;

                            // i equal to 1 selects the singular "Profile" strings; other values of
                            // i use the plural strings below.
                            if (i == 1)
                            {
                                // When tp - i is positive, the message also reports the profiles
                                // that were not updated. For example, tp 3 and i 1 give 2, which
                                // selects the Multiple string with arguments 1, the target name, 2
                                // and the source name.
                                if ((tp - i) > 0)
                                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine +
                                                      (((tp - i) == 1)
                                                           ? string.Format(CalviVex.Localization.MessageStrings.MessageProfileUpdatedWithNotUpdatedInPVSingle, i, pv.Name, tp - i, pv1.Name)
                                                           : string.Format(CalviVex.Localization.MessageStrings.MessageProfileUpdatedWithNotUpdatedInPVMultiple, i, pv.Name, tp - i, pv1.Name)));
                                else
                                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + (string.Format(tp == 1 ? CalviVex.Localization.MessageStrings.MessageProfilesUpdatedInPVSingle : CalviVex.Localization.MessageStrings.MessageProfilesUpdatedInPVMultiple, i, pv1.Name)));
                            }
                            else
                            {
                                // The same choice is made for i of 2 or more. When i is equal to
                                // or greater than tp, the "updated" message is chosen, and its
                                // Single or Multiple form depends on whether tp is 1.
                                if ((tp - i) > 0)
                                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine +
                                                      (((tp - i) == 1)
                                                           ? string.Format(CalviVex.Localization.MessageStrings.MessageProfilesUpdatedWithNotUpdatedInPVSingle, i, pv.Name, tp - i, pv1.Name)
                                                           : string.Format(CalviVex.Localization.MessageStrings.MessageProfilesUpdatedWithNotUpdatedInPVMultiple, i, pv.Name, tp - i, pv1.Name)));
                                else
                                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + (string.Format(tp == 1 ? CalviVex.Localization.MessageStrings.MessageProfilesUpdatedInPVSingle : CalviVex.Localization.MessageStrings.MessageProfilesUpdatedInPVMultiple, i, pv1.Name)));
                            }
                        }
                        else
                            SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + CalviVex.Localization.MessageStrings.MessageNoProfilesUpdated);
                    }
                    else
                        SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + CalviVex.Localization.MessageStrings.MessageCommandCanceled);
                }
                else
                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + CalviVex.Localization.MessageStrings.MessageCommandCanceled);
            }
        }
        #endregion Profile Commands
    }
}
