/*
 * Registers the add-in's AutoCAD commands and its load-time setup. Initialize builds the
 * application objects, loads the settings into the static fields and hooks the ribbon-initialize
 * event. The ribbon handlers then find or create the tab and panels and apply update
 * notifications. Commands launch helper executables, open help, palettes and the settings dialog,
 * and toggle display components of a chosen Civil surface style. Commands and ribbon code share
 * the static fields: LoadSettings refreshes settingsCollection and settingsRibbon, and ribbon code
 * reads the settings, changes them and writes the file back. Initialize must run before any
 * command, since commands read appDataObject and appCommon.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Ribbon.Extensions;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using ACAD_Exception = Autodesk.AutoCAD.Runtime.Exception;
using AutoCAD = SolsaTix.Classes.AutoCAD;
using ErrorStatus = Autodesk.AutoCAD.Runtime.ErrorStatus;
using Exception = System.Exception;
using Settings = SurfaceProductivityTools.Settings;
using AppCommon = SurfaceProductivityTools.Objects.AppCommon;
using ResMgr = LanvoNo.Objects.ResourceManagerContext;
using SurfTools = ZaldeRia;
using SurfToolsRibbon = PelveTor;
using SurfToolRes = CalviVex;
using RibbonNotifications = PelriFen.Notifications;
using AdskVersionControl = MELMEVEX_AppCoreResources.AdskVersionControl;
using UiUtility = MELMEVEX_AppCoreResources.Core.UiUtility;
using SurfaceProductivityCore = SolsaTix.Modules;
using Settings_GeneralSettingsFunctions = SurfaceProductivityTools.Settings.GenSettingsFunctions;
using SurfaceProductivityUI = BridaLor;
using RIBBONITEMS = PelveTor.Panels.SurfacesPanel;
using RibbonHelperTab = LanvoNo.RibbonHelpers.Tabs;
using RibbonHelperPanel = LanvoNo.RibbonHelpers.Panels;

namespace SurfaceProductivityTools
{
    /// <summary>
    /// Because the class implements IExtensionApplication, AutoCAD calls Initialize when the
    /// assembly loads. The command methods are static and run against the static fields filled
    /// there.
    /// </summary>
    public class SurfaceProductivityCommands : IExtensionApplication
    {

	    //Fields
        public static SurfaceProductivityToolsApp appDataObject;
        /// <summary>
        /// Set in Initialize. If the AppCommon constructor throws, the error is shown in a message
        /// box and this field stays null.
        /// </summary>
        public static AppCommon appCommon;
        /// <summary>
        /// Replaced wholesale on every LoadSettings call. This is the instance whose
        /// WriteSettingsFile persists ribbon-related changes.
        /// </summary>
        public static Settings.SettingsCollection settingsCollection;
        /// <summary>
        /// The SettingsStartup entry taken from settingsCollection with an "as" cast. It is null
        /// when the collection holds no entry of that type, even though LoadSettings still returns
        /// true.
        /// </summary>
        public static Settings.SettingsStartup settingsRibbon;
        /// <summary>
        /// Pairs the resource manager with the assembly that holds the resources. It is built once,
        /// when the type is first initialized.
        /// </summary>
        public static ResMgr appResourceContext = new ResMgr(SurfToolRes.Properties.Resources.ResourceManager, typeof(SurfToolRes.Properties.Resources).Assembly);

        //Attributes and Fields
	    static RibbonTab melmevexSurfRibbonTab;

        //Command Start

		#region "Surface Elements"        
        [CommandMethod("MELMEVEX_SstAbout", CommandFlags.NoUndoMarker)]
        public static void AboutCommand()
        {
	        //Use an About Dialog
	        var dlgAbout = SurfaceProductivityUI.DialogHelper.AboutDialog(appCommon);
	        // The dialog is modal and owned by the AutoCAD main window, so the command blocks
	        // until the dialog closes.
	        Application.ShowModalWindow(Application.MainWindow.Handle, dlgAbout);
        }

        [CommandMethod("MELMEVEX_SstNetworkBorrowLicense")]
        public static void BorrowCommand()
        {
	        // Resolves the helper executable from a subfolder name and a file name. The Standalone
	        // and WhoHas commands below follow the same pattern with other folder and file names.
	        var exePath = SurfToolRes.Modules.Globals.Application.GetAppPath(
		        "Network", "MELMEVEX_NetworkBorrowLicenseUtility.exe");
	        // Process.Start throws on a missing file, so checking first lets the command print a
	        // message instead of failing.
	        if (File.Exists(exePath))
	        {
		        // The helper is started and not awaited, so the command returns at once while the
		        // external program keeps running.
		        Process.Start(exePath);
	        }
	        else
	        {
		        // This line prints the same not-found message for each of the three launcher
		        // commands.
		        AutoCAD.Active.WriteMessage(Environment.NewLine + SurfToolRes.Localization.MessageStrings.MessageUnableToLocateExe);
	        }
        }

        [CommandMethod("MELMEVEX_SstStandaloneHostId")]
        public static void StandaloneLicenseHostIdCommand()
        {
	        // Same launch pattern as BorrowCommand, but under the Standalone folder.
	        var exePath = SurfToolRes.Modules.Globals.Application.GetAppPath(
		        "Standalone", "MELMEVEX_Flexera-StandaloneHostId.exe");
	        if (File.Exists(exePath))
	        {
		        Process.Start(exePath);
	        }
	        else
	        {
		        AutoCAD.Active.WriteMessage(Environment.NewLine + SurfToolRes.Localization.MessageStrings.MessageUnableToLocateExe);
	        }
        }

        /// <summary>
        /// Same launch pattern again, under the Network folder with a different executable.
        /// </summary>
        [CommandMethod("MELMEVEX_SstNetworkLicenseWhoHas")]
        public static void NetworkLicenseWhoHasCommand()
        {
	        var exePath = SurfToolRes.Modules.Globals.Application.GetAppPath(
		        "Network", "MELMEVEX_Flexera-NetworkWhoHas.exe");
	        if (File.Exists(exePath))
	        {
		        Process.Start(exePath);
	        }
	        else
	        {
		        AutoCAD.Active.WriteMessage(Environment.NewLine + SurfToolRes.Localization.MessageStrings.MessageUnableToLocateExe);
	        }
        }

        [CommandMethod("MELMEVEX_SstHelp", CommandFlags.NoUndoMarker)]
        public static void HelpCommand()
        {
	        // GetHelpFileLocation returns a file Uri, and LocalPath turns it back into a plain
	        // file-system path for the existence check and InvokeHelp.
	        string filePath = GetHelpFileLocation().LocalPath;
	        if (!File.Exists(filePath))
	        {
		        // The missing path is passed as the detail text so the user can see where the file
		        // was expected.
		        UiUtility.ShowMessageBoxError(
			        "Error",
			        "Unable to locate the help file", filePath);
	        }
	        else
		        Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(filePath, "");
        }

        /// <summary>
        /// Also used by CreateRibbonContent, which passes the same Uri into the surfaces panel. The
        /// ribbon and the help command therefore point at one file.
        /// </summary>
        public static Uri GetHelpFileLocation()
        {
	        // Location is the full path of the loaded DLL, and GetDirectoryName strips the file
	        // name to give its folder.
	        var thisAssemblyLocation = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
	        // Goes two folders up from the assembly folder. For example, C:\A\B\C\x.dll gives
	        // C:\A\B\C, then C:\A\B, then C:\A. The help file is then expected at
	        // C:\A\Resources\DrabeTia.html.
	        var supportDir = Directory.GetParent(Directory.GetParent(thisAssemblyLocation).FullName).FullName;
	        string loc = "";
	        // Resources is a sibling of the folder two levels above the assembly's own folder.
	        loc = Path.Combine(supportDir, "Resources", "DrabeTia.html");
	        // The combined path is absolute, because it is built from the assembly location, so
	        // the Uri is a file Uri.
	        return new Uri(loc);
        }

        [CommandMethod("MELMEVEX_SstResetPalette", CommandFlags.NoUndoMarker)]
        public static void ResetPaletteCommand()
        {
	        // The palette set is obtained through Create and then given a fixed size and made
	        // visible.
	        var surfTools = ZaldeRia.PaletteSet.SurfaceToolsPaletteSet.Create();
	        // Size and MinimumSize both get 825 by 300, so after a reset the palette starts at its
	        // minimum and cannot be shrunk below it.
	        surfTools.Size = new Size(825, 300);
	        surfTools.MinimumSize = new Size(825, 300);
	        surfTools.Style = (PaletteSetStyles)4650;
	        // Visibility is set last, so the palette appears with the new size and style already
	        // applied.
	        surfTools.Visible = true;
        }

        /// <summary>
        /// Flips both the stored ShowRibbon flag and the live tab's visibility, then writes the
        /// settings file.
        /// </summary>
        [CommandMethod("MELMEVEX_SstRibbon", CommandFlags.NoUndoMarker)]
        public static void RibbonCommand()
        {
			//Load Ribbon Settings
			if (settingsRibbon != null)
			{
				// Read again so values saved by other commands since startup are kept.
				if (!LoadSettings())
				{ return; }
				// The flag is flipped only when settings had been loaded before this command ran.
				// For example, a stored true becomes false after the reload. On the first-load
				// path the stored value is written back unchanged.
				settingsRibbon.ShowRibbon = !settingsRibbon.ShowRibbon;
			}
			else
			{
				if (!LoadSettings())
				{ return; }
			}

	        // melmevexSurfRibbonTab is assigned by GetRibbonTab during ribbon creation, so this
	        // line depends on the InitializeRibbon handlers having run.
	        melmevexSurfRibbonTab.IsVisible = !melmevexSurfRibbonTab.IsVisible;

			//Save Ribbon Settings
			settingsCollection.ReplaceSettings(settingsRibbon);
			settingsCollection.WriteSettingsFile();
		}

		[CommandMethod("MELMEVEX_SstUpdates", CommandFlags.NoUndoMarker)]
	    public static void RibbonUpdatesCommand()
	    {
		    // Both branches open the same updates view. Only the description text differs, chosen
		    // by whether the software object reports an available update.
		    if(appCommon.software.Updates.UpdateAvailable)
			    UiUtility.ShowUpdates(appCommon.software, SurfToolRes.Localization.Commands.Btn_Updates_DescriptionOutdated);
		    else
			    UiUtility.ShowUpdates(appCommon.software, SurfToolRes.Localization.Commands.Btn_Updates_DescriptionCurrent);
	    }

	    [CommandMethod("MELMEVEX_SstToggleUpdateIdentifier", CommandFlags.NoUndoMarker)]
	    public static void RibbonUpdateIdentifierCommand()
	    {
		    // Passing false selects the command variant of the notification call inside
		    // RibbonToggleVersionUpdates rather than the startup variant.
		    RibbonToggleVersionUpdates(false);
	    }

	    [CommandMethod("MELMEVEX_SstSupport", CommandFlags.NoUndoMarker)]
        public static void SupportCommand()
        {
	        // Create hands back the palette set, which may already hold pages from an earlier run.
	        // Pages are therefore checked by name before being added.
	        var surfTools = ZaldeRia.PaletteSet.SurfaceToolsPaletteSet.Create();
			bool bSite = false, bVideos = false, bSupport = false;
	        // Each flag records whether a page of that name already exists, so running the command
	        // twice does not add duplicate pages.
	        foreach (var palette in surfTools)
	        {
		        if (palette.Name == "Website")
			        bSite = true;
		        if (palette.Name == "YouTube")
			        bVideos = true;
		        if (palette.Name == "Support Page")
			        bSupport = true;
	        }
	        // Only the missing pages are added. The support page address comes from
	        // appCommon.software.HelpDeskLink, so it requires appCommon to be set.
	        if (!bSite)
		        surfTools.Add("Website",new Uri("http://www.surfacetools.example/"));
	        if (!bVideos)
		        surfTools.Add("YouTube",new Uri("https://www.youtube.com/playlist?list=PLACEHOLDER"));
	        if (!bSupport)
				surfTools.Add("Support Page",new Uri(appCommon.software.HelpDeskLink));
            // The set is shown after any missing pages are added.
            surfTools.Visible = true;
        }

        /// <summary>
        /// Reads a fresh collection from appDataObject rather than using the static
        /// settingsCollection. The dialog therefore works on its own copy.
        /// </summary>
        [CommandMethod("MELMEVEX_SstSettings", CommandFlags.NoUndoMarker)]
        public static void SettingsCommand()
        {
            //Load the Settings File.
            Settings.SettingsCollection settingsCol = appDataObject.ReadSettings();
            // A null collection means the file could not be read. The resolution text includes the
            // settings file name so the user can locate it.
            if (settingsCol == null)
            {
	            UiUtility.ShowMessageBoxError(
		            appDataObject.appData.AppName, 
		            MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
		            string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
            }
            else
            {
	            // The settings are saved only when the dialog result is true. DialogResult is a
	            // nullable bool, and the "?? false" treats a null result the same as Cancel.
	            MELMEVEX_AppCoreResources.UI.Dlg_Container dlgSettings = SurfaceProductivityUI.DialogHelper.SettingsDialog(settingsCol,appDataObject.appData.AppName);

				//Open the Settings Form
				Application.ShowModalWindow(Application.MainWindow.Handle, dlgSettings);

				//If Save was clicked, write out the values to the settings file
				if (dlgSettings.DialogResult ?? false)
					Settings_GeneralSettingsFunctions.SaveSettings(appDataObject.appData, settingsCol);
			}
        }

        /// <summary>
        /// Asks which surface component to toggle and lets the user switch between plan and model
        /// view first. It then asks for a surface, flips that component's visibility in the
        /// surface's style, and saves the last keyword and view choice.
        /// </summary>
        [CommandMethod("MELMEVEX_SstSurfTogl")]
        public static void SurfaceToggleCommand()
        {
	        var log = SurfToolRes.Modules.Globals.Application.Logger.CreateLog();
            // This replaces the shared static appDataObject with a new instance. Other commands
            // that run later use this new object.
            appDataObject = new SurfaceProductivityToolsApp();
            Settings.SettingsCollection settingsCol = appDataObject.ReadSettings();
            // The "as" cast yields null when the collection lacks a SettingsSurfaceStyleToggle
            // entry. The view choice and remembered keyword are used only when this is non-null.
            var settings = settingsCol.GetSettingsByType(typeof(Settings.SettingsSurfaceStyleToggle)) as Settings.SettingsSurfaceStyleToggle;

            // Declared outside the loop because promptResult.StringResult is still needed after
            // the loop ends, both to save and to pick the component.
            PromptKeywordOptions pKeywordOpts;
            PromptResult promptResult;
            // The loop repeats while the user picks the Plan or Model keyword, which only switches
            // the view. It ends with break on a component keyword, or returns on cancel.
            while(true)
            {
	            // The options are rebuilt on each pass because the message, the header and the
	            // extra view keyword depend on the current PromptForPlanView value.
	            pKeywordOpts = new PromptKeywordOptions("")
	            {
		            AllowNone = false
	            };
	            // Eleven component keywords are added in a fixed order, and the view-switch
	            // keyword follows them when settings are present.
	            pKeywordOpts.Keywords.Add(SurfToolRes.Localization.Keywords.KeywordBoundary);
	            pKeywordOpts.Keywords.Add(SurfToolRes.Localization.Keywords.KeywordDirections);
	            pKeywordOpts.Keywords.Add(SurfToolRes.Localization.Keywords.KeywordElevations);
	            pKeywordOpts.Keywords.Add(SurfToolRes.Localization.Keywords.KeywordGridded);
	            pKeywordOpts.Keywords.Add(SurfToolRes.Localization.Keywords.KeywordMajorContours);
	            pKeywordOpts.Keywords.Add(SurfToolRes.Localization.Keywords.KeywordMinorContours);
	            pKeywordOpts.Keywords.Add(SurfToolRes.Localization.Keywords.KeywordPoints);
	            pKeywordOpts.Keywords.Add(SurfToolRes.Localization.Keywords.KeywordSlopeArrows);
	            pKeywordOpts.Keywords.Add(SurfToolRes.Localization.Keywords.KeywordSlopes);
	            pKeywordOpts.Keywords.Add(SurfToolRes.Localization.Keywords.KeywordTriangles);
	            pKeywordOpts.Keywords.Add(SurfToolRes.Localization.Keywords.KeywordWatersheds);
	            if (settings != null) {
		            // In plan mode the Model keyword is offered to switch away, and in model mode
		            // the Plan keyword is offered. The user always sees the opposite view as an
		            // option.
		            if (settings.PromptForPlanView)
		            {
			            AutoCAD.Active.WriteMessage(Environment.NewLine + SurfToolRes.Localization.MessageStrings.MessageSurfStyleTogglePlanHeader);
			            pKeywordOpts.Message = Environment.NewLine + SurfToolRes.Localization.PromptStrings.PromptSurfStyleTogglePlanView;
			            pKeywordOpts.Keywords.Add(SurfToolRes.Localization.Keywords.KeywordModel);
		            }
		            else
		            {
			            AutoCAD.Active.WriteMessage(Environment.NewLine + SurfToolRes.Localization.MessageStrings.MessageSurfStyleToggleModelHeader);
			            pKeywordOpts.Message = Environment.NewLine + SurfToolRes.Localization.PromptStrings.PromptSurfStyleToggleModelView;
			            pKeywordOpts.Keywords.Add(SurfToolRes.Localization.Keywords.KeywordPlan);
		            }
	            }

	            // The saved keyword becomes the default only if it appears in the current display
	            // string, which is a substring check. For example, if the last run chose Slopes,
	            // pressing Enter now picks Slopes again.
	            if (settings != null && !string.IsNullOrEmpty(settings.Keyword))
					if(pKeywordOpts.Keywords.GetDisplayString(false).Contains(settings.Keyword))
						pKeywordOpts.Keywords.Default = settings.Keyword;

	            promptResult = AutoCAD.Active.Editor.GetKeywords(pKeywordOpts);
	            // A cancel or any other non-OK status returns before the surface prompt and before
	            // anything is saved.
	            if (promptResult.Status != PromptStatus.OK)
		            return;

	            //if the keyword is 'Plan' or 'Model' then swap the setting
	            if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordPlan)
	            {
		            // After a Plan or Model reply the flag changes and the loop prompts again with
		            // the other view's header and keyword.
		            settings.PromptForPlanView = true;
	            }
	            else if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordModel)
	            {
		            settings.PromptForPlanView = false;
	            }
	            else
	            {
		            //if it's one of the objects, move on
		            break;
	            }
            }

            //save the prompt to the file
            if (settings != null)
                settings.Keyword = promptResult.StringResult;

			// Both values are passed by ref to the selection helper, which may write the pick
			// point and a status back into them.
			bool? selectionStatus = false;
			Point3d pickedPoint = default(Point3d);
			// The generic argument restricts the pick to Civil surfaces. A null ObjectId result
			// means nothing of that type was chosen.
			var surfId = SurfaceProductivityCore.Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.Surface>(
				AutoCAD.Active.Editor,
				string.Concat(SurfToolRes.Localization.PromptStrings.PromptSelectSurfaceSingle, ":"),
				ref pickedPoint,
				ref selectionStatus);
			if (surfId == ObjectId.Null)
			{
				// The error text is filled with the surface keyword in lower case.
				AutoCAD.Active.WriteMessage(string.Concat(Environment.NewLine, string.Format(SurfToolRes.Localization.ErrorMessages.ErrorSelectedObjectDoesNotMatch,SurfToolRes.Localization.Keywords.KeywordSurface.ToLower())));
			}
			else
			{
				// The style change runs inside a transaction that the helper commits, so the
				// visibility flip is stored in the drawing.
				AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
				{
					// The wrapper gives access to the surface's style. styleName stays empty when
					// there is no style and is used only in the output message.
					var appSurface = new SolsaTix.Objects.Surface(surfId);
					//get something I can call ToString on
					string styleName = "";
					if (appSurface.Style != null)
						styleName = appSurface.Style.Name;

					bool? bStatus = true;
					Autodesk.Civil.DatabaseServices.Styles.DisplayStyle ds = null;
					//Show Boundary
					if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordBoundary)
					{
						// Each branch maps the chosen keyword to one SurfaceDisplayType. The view
						// is Top when PromptForPlanView is true and Model when it is false or when
						// settings are null.
						ds = (Autodesk.Civil.DatabaseServices.Styles.DisplayStyle)appSurface.Style.GetDisplayStyle(Autodesk.Civil.SurfaceDisplayType.Boundary, settings != null && settings.PromptForPlanView ? LorroRen.Enums.ObjectDisplayView.Top : LorroRen.Enums.ObjectDisplayView.Model);
					}
					//Show Directions
					else if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordDirections)
					{
						ds = (Autodesk.Civil.DatabaseServices.Styles.DisplayStyle)appSurface.Style.GetDisplayStyle(Autodesk.Civil.SurfaceDisplayType.Direction, settings != null && settings.PromptForPlanView ? LorroRen.Enums.ObjectDisplayView.Top : LorroRen.Enums.ObjectDisplayView.Model);
					}
					//Show Elevations
					else if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordElevations)
					{
						ds = (Autodesk.Civil.DatabaseServices.Styles.DisplayStyle)appSurface.Style.GetDisplayStyle(Autodesk.Civil.SurfaceDisplayType.Elevation, settings != null && settings.PromptForPlanView ? LorroRen.Enums.ObjectDisplayView.Top : LorroRen.Enums.ObjectDisplayView.Model);
					}
					//Show Gridded
					else if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordGridded)
					{
						ds = (Autodesk.Civil.DatabaseServices.Styles.DisplayStyle)appSurface.Style.GetDisplayStyle(Autodesk.Civil.SurfaceDisplayType.Grid, settings != null && settings.PromptForPlanView ? LorroRen.Enums.ObjectDisplayView.Top : LorroRen.Enums.ObjectDisplayView.Model);
					}
					//Show Major Contours
					else if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordMajorContours)
					{
						ds = (Autodesk.Civil.DatabaseServices.Styles.DisplayStyle)appSurface.Style.GetDisplayStyle(Autodesk.Civil.SurfaceDisplayType.MajorContour, settings != null && settings.PromptForPlanView ? LorroRen.Enums.ObjectDisplayView.Top : LorroRen.Enums.ObjectDisplayView.Model);
					}
					//Show Minor Contours
					else if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordMinorContours)
					{
						ds = (Autodesk.Civil.DatabaseServices.Styles.DisplayStyle)appSurface.Style.GetDisplayStyle(Autodesk.Civil.SurfaceDisplayType.MinorContour, settings != null && settings.PromptForPlanView ? LorroRen.Enums.ObjectDisplayView.Top : LorroRen.Enums.ObjectDisplayView.Model);
					}
					//Show Point Symbols
					else if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordPoints)
					{
						ds = (Autodesk.Civil.DatabaseServices.Styles.DisplayStyle)appSurface.Style.GetDisplayStyle(Autodesk.Civil.SurfaceDisplayType.Points, settings != null && settings.PromptForPlanView ? LorroRen.Enums.ObjectDisplayView.Top : LorroRen.Enums.ObjectDisplayView.Model);
					}
					//Show Slope Arrows
					else if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordSlopeArrows)
					{
						ds = (Autodesk.Civil.DatabaseServices.Styles.DisplayStyle)appSurface.Style.GetDisplayStyle(Autodesk.Civil.SurfaceDisplayType.SlopeArrow, settings != null && settings.PromptForPlanView ? LorroRen.Enums.ObjectDisplayView.Top : LorroRen.Enums.ObjectDisplayView.Model);
					}
					//Show Slopes
					else if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordSlopes)
					{
						ds = (Autodesk.Civil.DatabaseServices.Styles.DisplayStyle)appSurface.Style.GetDisplayStyle(Autodesk.Civil.SurfaceDisplayType.Slope, settings != null && settings.PromptForPlanView ? LorroRen.Enums.ObjectDisplayView.Top : LorroRen.Enums.ObjectDisplayView.Model);
					}
					//Show Surface Triangles
					else if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordTriangles)
					{
						ds = (Autodesk.Civil.DatabaseServices.Styles.DisplayStyle)appSurface.Style.GetDisplayStyle(Autodesk.Civil.SurfaceDisplayType.Triangle, settings != null && settings.PromptForPlanView ? LorroRen.Enums.ObjectDisplayView.Top : LorroRen.Enums.ObjectDisplayView.Model);
					}
					//Show User Defined Contours
					else if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordUserContours)
					{
						ds = (Autodesk.Civil.DatabaseServices.Styles.DisplayStyle)appSurface.Style.GetDisplayStyle(Autodesk.Civil.SurfaceDisplayType.UserInteractiveContour, settings != null && settings.PromptForPlanView ? LorroRen.Enums.ObjectDisplayView.Top : LorroRen.Enums.ObjectDisplayView.Model);
					}
					//Show Watersheds
					else if (promptResult.StringResult == SurfToolRes.Localization.Keywords.KeywordWatersheds)
					{
						ds = (Autodesk.Civil.DatabaseServices.Styles.DisplayStyle)appSurface.Style.GetDisplayStyle(Autodesk.Civil.SurfaceDisplayType.WatershedArea, settings != null && settings.PromptForPlanView ? LorroRen.Enums.ObjectDisplayView.Top : LorroRen.Enums.ObjectDisplayView.Model);
					}
					// ds stays null when no branch matches, and then nothing is toggled or
					// printed.
					if (ds != null)
					{
						// The display style's Visible flag is inverted. bStatus records the new
						// state for the message, for example "on" after a hidden component is
						// shown.
						ds.Visible = !ds.Visible;
						bStatus = ds.Visible;
						AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(SurfToolRes.Localization.MessageStrings.MessageSurfStyleToggleOutput, styleName, promptResult.StringResult.ToLower(), bStatus.Value ? SurfToolRes.Localization.Keywords.KeywordOn.ToLower() : SurfToolRes.Localization.Keywords.KeywordOff.ToLower()));
					}
				});
			}
			// The collection is written even when the surface pick fails, so the keyword and view
			// choice made at the prompt are still remembered.
			if (settings != null)
				settingsCol.ReplaceSettings(settings);

			// This saves through the AppData of the global application object rather than
			// appDataObject.appData.
			Settings_GeneralSettingsFunctions.SaveSettings(SurfToolRes.Modules.Globals.Application.AppData, settingsCol);
        }
		
		#endregion

        //Command End

		//Startup

		public void Initialize()
        {
			//Setup Application Environment
			SurfToolRes.Modules.Globals.FlexAppProgram = new FlexLicense.FlexAppProgram();
			// Global objects are set up first because later steps and the commands read them
			// through SurfToolRes.Modules.Globals.
			SurfToolRes.Modules.Globals.Drawing = new SolsaTix.Objects.Drawing();
			//this is used to create the settingsfiles for the first time
			appDataObject = new SurfaceProductivityToolsApp();

			//create the app common object:
			try { appCommon = new AppCommon(appDataObject.appData); }
			catch (Exception ex) { MessageBox.Show("Error obtaining App Object" + ex.Message); }
			// The global application object is built from appCommon, which is still null here if
			// its constructor threw above.
			SurfToolRes.Modules.Globals.Application =
				new SolsaTix.Objects.Application(appCommon, appDataObject.appData);
			
			//Load the Settings File. if not, create it again.
			if (!LoadSettings())
				return;

			//Create Drawing Events
			ZaldeRia.Events.AddDocumentManagerEvents();

			//Load Ribbon
			//Load Ribbon
			var showRibbon = true;

			//Load Ribbon
			if (showRibbon)
			{
				// Ribbon work is deferred until the ribbon initializes. The tab handler is
				// attached first so the field holding the tab is set before LoadRibbonUpdates
				// reads it.
				RibbonEventManager.InitializeRibbon += LoadMyRibbonContent;
				RibbonEventManager.InitializeRibbon += LoadRibbonUpdates;
			}
			else
			{
				AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(SurfToolRes.Localization.ErrorMessages.ErrorRibbonSavedOff, appDataObject.appData.AppName,SurfToolRes.Localization.Commands.Btn_LoadRib_Command));
			}
		}
		
		public void Terminate()
        {
		}

	    /// <summary>
	    ///     Reads the settings.
	    /// </summary>
	    /// <returns></returns>
	    public static bool LoadSettings()
	    {
		    //Load the Settings File.
		    settingsCollection = appDataObject.ReadSettings();
		    // When reading fails, an error naming the settings file is shown and false is
		    // returned. Callers use this to stop early.
		    if (settingsCollection == null)
		    {
			    UiUtility.ShowMessageBoxError(
				    appDataObject.appData.AppName, 
				    MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
				    string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
			    // settingsCollection is already null at this point. settingsRibbon keeps whatever
			    // value it had before the call.
			    return false;
		    }

		    //get the ribbon settings
		    settingsRibbon =
			    settingsCollection.GetSettingsByType(typeof(Settings.SettingsStartup)) as Settings.SettingsStartup;

		    // True means only that the file was read. settingsRibbon may still be null if the
		    // collection has no SettingsStartup entry.
		    return true;
	    }

	    #region Ribbon

	    /// <summary>
	    ///     Loads the ribbon content.
	    /// </summary>
	    /// <param name="sender">The sender.</param>
	    /// <param name="e">The <see cref="RibbonStateEventArgs" /> instance containing the event data.</param>
	    private void LoadMyRibbonContent(object sender, RibbonStateEventArgs e)
	    {
		    // The same id is given to a newly created tab in GetRibbonTab. That lets this check
		    // recognise content that was added earlier.
		    var ribbonId = GetRibbonTabId();

		    //since the palette is initialized "lazily", the tab might exist even before it's supposed to
		    var bFound = false;
		    // Every tab on the ribbon control is compared by id. Content is created only when no
		    // tab carries the id.
		    foreach (RibbonTab tb in e.RibbonControl.Tabs)
		    {
			    if (tb.Id == ribbonId)
			    {
				    bFound = true;
			    }
		    }

		    //if the ribbon isn't already loaded, then create it
		    if (!bFound)
		    {
			    // CreateRibbonContent finds or creates the tab and adds panels to it.
			    CreateRibbonContent();
		    }
	    }


		/// <summary>
		/// Runs after LoadMyRibbonContent on the same event. RibbonShowVersionUpdates and
		/// RibbonToggleVersionUpdates both write the settings file, one after the other.
		/// </summary>
		private void LoadRibbonUpdates(object sender, RibbonStateEventArgs e)
		{
			RibbonShowVersionUpdates();
			RibbonToggleVersionUpdates(true);
		}
		
		/// <summary>
		///     Creates the ribbon content.
		/// </summary>
		internal void CreateRibbonContent()
	    {
		    // A separate resource context is built here and passed to the panel factory together
		    // with the help file Uri.
		    var resourceContext = new ResMgr(SurfToolRes.Properties.Resources.ResourceManager, typeof(SurfToolRes.Properties.Resources).Assembly);
		    // The list holds one panel source. The loop below handles any number, adding each
		    // panel only once.
		    System.Collections.Generic.List<RibbonPanelSource> panelSources = new System.Collections.Generic.List<RibbonPanelSource>
		    {
			    //Create the ribbon panels and panel options
			    RIBBONITEMS.CreateSurfacesSstPanel (resourceContext,GetHelpFileLocation())
		    };

			// GetRibbonTab fills melmevexSurfRibbonTab, either with the tab found by the helper or
			// with a new tab added to the ribbon.
			GetRibbonTab();
			//Check for existence
			if (melmevexSurfRibbonTab != null)
			{
				//If it already exists, skip it,
				foreach (RibbonPanelSource pSource in panelSources)
				{
					var pNewPanel = new RibbonPanel { Source = pSource};
					// Panels are matched by title, so calling this again does not add a duplicate
					// panel to the tab.
					if (!RibbonHelperPanel.DoesTabContainPanelName(melmevexSurfRibbonTab, pSource.Title))
					{
						melmevexSurfRibbonTab.Panels.Add(pNewPanel);
					}
				}
			}
			else
			{
				//show a message
				UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, 
					MELMEVEX_AppCoreResources.Localization.Translation.Error_RibbonLoad,
					string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_UnableToLoadProductRibbon, appCommon.software.LongTitle));
			}
	    }

	    /// <summary>
	    ///     Gets the ribbon tab.
	    /// </summary>
	    internal void GetRibbonTab()
	    {
		    // When the helper returns an existing tab, panels go into that tab and no new tab is
		    // created.
		    var ribbonTab = RibbonHelperTab.GetAddInsRibbonTab();
		    if (ribbonTab != null)
		    {
			    melmevexSurfRibbonTab = ribbonTab;
		    }
		    else
		    {
			    // A newly created tab is held in the field and added to the ribbon control.
			    melmevexSurfRibbonTab = new RibbonTab {Id = GetRibbonTabId(), Name = GetRibbonTabName(), Title = GetRibbonTabTitle()};
			    // The new tab takes its id, name and title from the methods below. The name and
			    // the title come from the same resource string.
			    ComponentManager.Ribbon.Tabs.Add(melmevexSurfRibbonTab);
		    }
	    }

	    /// <summary>
	    ///     Gets the name of the ribbon tab.
	    /// </summary>
	    /// <returns></returns>
	    internal string GetRibbonTabName()
	    {
	       return SurfToolRes.Localization.Commands.RibbonNameSurfToggle;
	    }


	    /// <summary>
	    ///     Gets the id of the ribbon tab.
	    /// </summary>
	    /// <returns></returns>
	    internal string GetRibbonTabId()
	    {
	        // Used both when creating the tab and when LoadMyRibbonContent searches for it, so
	        // these two must agree.
	        return SurfToolRes.Localization.Commands.RibbonIdSst;
        }

	    /// <summary>
	    ///     Gets the ribbon tab title.
	    /// </summary>
	    /// <returns></returns>
	    internal string GetRibbonTabTitle()
	    {
		    return SurfToolRes.Localization.Commands.RibbonNameSurfToggle;
	    }

	    //update following form guidelines listed here
	    //http://help.autodesk.com/view/AUTOCAD/2016/ENU/?guid=GuideAcad2015BetaSupplementalGuideRibbonGuidelines_Handling_New_Content
	    //scenario 2 is used mostly

	    public static void RibbonToggleVersionUpdates(bool startup)
	    {
		    // The settings are loaded lazily, so this method also works when called from a command
		    // before startup loaded them. It returns if reading fails.
		    if (settingsCollection == null || settingsRibbon == null)
		    {
			    //Load the Settings File.
			    if (!LoadSettings())
			    { return; }
		    }

		    try
		    {
			    if (melmevexSurfRibbonTab != null)
			    {
				    // The current state of command updates is read from the tab and inverted into
				    // ShowCommandUpdates. For example, a state of on is stored as false.
				    var commandUpdatesToggle = RibbonNotifications.AreCommandUpdatesOn(appDataObject.installationPath,appDataObject.appData.AppName, melmevexSurfRibbonTab);
				    //turn off if on
				    if (commandUpdatesToggle)
				    {
					    settingsRibbon.ShowCommandUpdates = false;
				    }
				    //turn on if off
				    else
				    {
					    settingsRibbon.ShowCommandUpdates = true;
				    }

				    // The values are copied into locals because C# cannot pass properties by ref.
				    // The notification call may change them, and they are written back afterwards.
				    var savedVersion = settingsRibbon.RibbonSavedVersion;
				    var updatesSeen = settingsRibbon.NewUpdatesFirstSeen;
				    var ribVisible = settingsRibbon.ShowCommandUpdates;
					// The startup flag picks between the startup and command variants of the
					// notification call. The same three values are passed to either variant.
					if(startup)
						RibbonNotifications.NotifyOfCommandUpdateStartup(appDataObject.installationPath, appCommon.software.CurrentVersion, appDataObject.appData.AppName, melmevexSurfRibbonTab, ref savedVersion, ref updatesSeen, ref ribVisible);
					else
						RibbonNotifications.NotifyOfCommandUpdateCommand(appDataObject.installationPath, appCommon.software.CurrentVersion, appDataObject.appData.AppName, melmevexSurfRibbonTab, ref savedVersion, ref updatesSeen, ref ribVisible);
					// The possibly changed values are copied back into the settings object before
					// it is replaced in the collection and saved.
					settingsRibbon.RibbonSavedVersion = savedVersion;
					settingsRibbon.NewUpdatesFirstSeen = updatesSeen;
					settingsRibbon.ShowCommandUpdates = ribVisible;

					//Save, gets overwritten with the return value of the ribbon .. makes it necessary to save after each operation
				    settingsCollection.ReplaceSettings(settingsRibbon);
				    settingsCollection.WriteSettingsFile();
			    }
		    }
		    catch (Exception) { }
	    }

		/// <summary>
		///     Shows the version updates button on the ribbon on startup, if it's available.
		/// </summary>
		public static void RibbonShowVersionUpdates()
		{
			// Same lazy load as in RibbonToggleVersionUpdates, returning when the settings file
			// cannot be read.
			if (settingsCollection == null || settingsRibbon == null)
			{
				//Load the Settings File.
				if (!LoadSettings())
				{ return;}
			}
			try
			{
				var savedVersion = settingsRibbon.RibbonSavedVersion;
				var updatesSeen = settingsRibbon.NewUpdatesFirstSeen;
				var ribVisible = settingsRibbon.ShowCommandUpdates;
				// Without a tab, nothing is notified or saved.
				if (melmevexSurfRibbonTab != null)
				{
					var version = new AdskVersionControl.AdskVersionControl(appCommon.software);
					var vers = version.CurrentVersionOpened;
					// The startup notification runs only when the version integer is at least 24.
					// Otherwise the locals keep their loaded values and are written back
					// unchanged.
					if (vers.rVersionInt >= 24)
					{
						RibbonNotifications.NotifyOfCommandUpdateStartup(appDataObject.installationPath, appCommon.software.CurrentVersion, appDataObject.appData.AppName, melmevexSurfRibbonTab, ref savedVersion, ref updatesSeen, ref ribVisible);
					}
					settingsRibbon.RibbonSavedVersion = savedVersion;
					settingsRibbon.NewUpdatesFirstSeen = updatesSeen;
					settingsRibbon.ShowCommandUpdates = ribVisible;
					settingsCollection.ReplaceSettings(settingsRibbon);
					// After saving, NotifyOfProductUpdate is given the update flag and new version
					// from appCommon.software to show the product-update button on the tab.
					settingsCollection.WriteSettingsFile();

					//Show the yellow button when updates are available (and settings allow)
					RibbonNotifications.NotifyOfProductUpdate(
						melmevexSurfRibbonTab, 
						appCommon.software.Updates.UpdateAvailable, 
						appCommon.software.Updates.NewVersion.ToString(),
						MELMEVEX_AppCoreResources.Localization.UIStrings.MessageUpdatesNewVersion,
						string.Format(SurfToolRes.Localization.Commands.Btn_Updates_Command, "Sttl"));
					
				}
			}
			catch (Exception) { }
		}
		#endregion

		//Events

		void Application_Idle(object sender, EventArgs e)
        {
            //The below is only ever called 1 time, so will only run once.
            Application.Idle -= Application_Idle;
        }
    }
}
