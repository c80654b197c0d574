/*
 * Adds surface-analysis commands, licensing shortcuts, help, palettes, settings and a ribbon to
 * AutoCAD. AutoCAD calls Initialize when it loads the assembly. Initialize builds the shared
 * static state in a fixed order: globals, app object, common data, settings, document events,
 * ribbon handlers. The static command methods then read that state. Settings live in
 * settingsCollection, and their SettingsStartup entry is kept in settingsRibbon. LoadSettings
 * fills both, and the ribbon and toggle methods call it lazily when either is null. Every edit is
 * saved by putting the entry back with ReplaceSettings and then calling WriteSettingsFile.
 */
using Autodesk.AutoCAD.Ribbon.Extensions;
using Autodesk.AutoCAD.Runtime;
using SolsaTix.Classes;
using SolsaTix.Objects;
using ZaldeRia.Modules;
using PelveTor.Panels;
using SurfaceProductivityTools.Objects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;
using Active = SolsaTix.Classes.AutoCAD.Active;

namespace SurfaceProductivityTools
{
	/// <summary>
	/// Implementing IExtensionApplication makes AutoCAD call Initialize on load. The commands are
	/// static and share the fields below, so they assume Initialize has already run.
	/// </summary>
	public class SurfaceProductivityCommands : IExtensionApplication
	{
		//Ribbon
		public static LanvoNo.Objects.ResourceManagerContext appResourceContext = 
            new LanvoNo.Objects.ResourceManagerContext(CalviVex.Properties.Resources.ResourceManager, typeof(CalviVex.Properties.Resources).Assembly);

		/// <summary>
		/// Created in Initialize from appDataObject.appData inside a try block, so it stays null if
		/// that constructor throws. Its software record supplies the titles, current version,
		/// update state and help desk link.
		/// </summary>
		public static AppCommon appCommon;

		/// <summary>
		/// Replaced by each LoadSettings call with a fresh read of the settings file. This is the
		/// object whose WriteSettingsFile persists every edit.
		/// </summary>
		public static Settings.SettingsCollection settingsCollection;
		/// <summary>
		/// The SettingsStartup entry taken from settingsCollection. Because it is obtained with an
		/// "as" cast, it is null when no entry of that type comes back. Edits to it are not saved
		/// until ReplaceSettings puts it back into the collection.
		/// </summary>
		public static Settings.SettingsStartup settingsRibbon;
		/// <summary>
		/// Set by GetRibbonTab to either the Add-ins tab or a tab created here. It stays null until
		/// ribbon content has been built.
		/// </summary>
		private static Autodesk.Windows.RibbonTab melmevexSurfRibbonTab;
		/// <summary>
		/// Created first in Initialize. Supplies appData (passed by reference to the license
		/// check), settings reading, the installation path and the settings file name.
		/// </summary>
		public static SurfaceProductivityToolsApp appDataObject;
         
        //Commands
        #region "Commands"
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaAbout", CommandFlags.NoUndoMarker)]
		public static void AboutCommand()
		{
			// The About dialog is built from appCommon, so it reflects whatever Initialize stored
			// there.
			System.Windows.Window dlgWindow = BridaLor.DialogHelper.AboutDialog(appCommon);
			// Owned by the AutoCAD main window and shown modally, so the command waits until the
			// dialog closes.
			Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dlgWindow, true);
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaNetworkBorrowLicense")]
		public static void BorrowCommand()
		{
			// All three licensing commands follow the same pattern. Each resolves an executable by
			// subfolder and file name through GetAppPath. It starts the executable only if the
			// file is present and otherwise writes a line to the command line.
			string exeFile = CalviVex.Modules.Globals.Application.GetAppPath("Network", "MELMEVEX_NetworkBorrowLicenseUtility.exe");
			if (File.Exists(exeFile))
			{
				// Process.Start returns as soon as the utility launches; the command does not wait
				// for it to exit.
				System.Diagnostics.Process.Start(exeFile);
			}
			else
			{
				// A missing executable is reported only on the command line, not in a dialog.
				Active.WriteMessage(Environment.NewLine + CalviVex.Localization.MessageStrings.MessageUnableToLocateExe);
			}
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaStandaloneHostId")]
		public static void StandaloneLicenseHostIdCommand()
		{
			// Same pattern as the borrow command, but uses the Standalone subfolder.
			string exeFile = CalviVex.Modules.Globals.Application.GetAppPath("Standalone", "MELMEVEX_Flexera-StandaloneHostId.exe");
			if (File.Exists(exeFile))
			{
				System.Diagnostics.Process.Start(exeFile);
			}
			else
			{
				Active.WriteMessage(Environment.NewLine + CalviVex.Localization.MessageStrings.MessageUnableToLocateExe);
			}
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaNetworkLicenseWhoHas")]
		public static void NetworkLicenseWhoHasCommand()
		{
			// Same pattern again, using the Network subfolder.
			string exeFile = CalviVex.Modules.Globals.Application.GetAppPath("Network", "MELMEVEX_Flexera-NetworkWhoHas.exe");
			if (File.Exists(exeFile))
			{
				System.Diagnostics.Process.Start(exeFile);
			}
			else
			{
				Active.WriteMessage(Environment.NewLine + CalviVex.Localization.MessageStrings.MessageUnableToLocateExe);
			}
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaHelp", CommandFlags.NoUndoMarker)]
		public static void HelpCommand()
		{
            // LocalPath turns the file URI from GetHelpFileLocation back into a plain path, so
            // File.Exists can test it.
            string file = GetHelpFileLocation().LocalPath;
			if (!File.Exists(file))
            {
                // The error box shows the path that was searched, so the user can see where the
                // help file was expected.
                MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError("Error", "Unable to locate the help file", file, null);
                return;
            }
            // The help file is opened with an empty topic string, which opens the page itself.
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(file, "");
        }
        /// <summary>
        /// The help page is looked for under Resources two folders above the folder that holds this
        /// assembly. For example, an assembly in C:\A\B\C\x.dll gives C:\A\Resources\QuaviNo.html.
        /// </summary>
        public static Uri GetHelpFileLocation()
        {
            // Return the location of the help html file
			
			// Get the executing directory location
			string localDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

			// Get parent directory
			string parentDir = (Directory.GetParent(localDir).FullName);

			string parentDirOfParentDir = Directory.GetParent(parentDir).FullName;

			string file = "";

			file = Path.Combine(parentDirOfParentDir, "Resources", "QuaviNo.html");

			// Wrapping the absolute path in a Uri gives a file URI. HelpCommand converts it back
			// with LocalPath, while the ribbon panels receive the Uri as is.
			return new Uri(file);
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaResetPalette", CommandFlags.NoUndoMarker)]
		public static void ResetPaletteCommand()
		{
            // Create returns the product's palette set, which is then resized, restyled and shown.
            ZaldeRia.PaletteSet.SurfaceToolsPaletteSet surfToolsPalSet = 
                ZaldeRia.PaletteSet.SurfaceToolsPaletteSet.Create();
			surfToolsPalSet.Size = new Size(825, 300);
			// Setting the minimum to the same 825 by 300 as the size stops the user shrinking the
			// set below its reset size.
			surfToolsPalSet.MinimumSize = new Size(825, 300);
            // The flags add the auto-hide and close buttons and allow snapping and docking in a
            // single row or a single column.
            surfToolsPalSet.Style = Autodesk.AutoCAD.Windows.PaletteSetStyles.ShowAutoHideButton | Autodesk.AutoCAD.Windows.PaletteSetStyles.ShowCloseButton | Autodesk.AutoCAD.Windows.PaletteSetStyles.Snappable | Autodesk.AutoCAD.Windows.PaletteSetStyles.SingleRowDock | Autodesk.AutoCAD.Windows.PaletteSetStyles.SingleColDock;
			surfToolsPalSet.Visible = true;
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaRibbon", CommandFlags.NoUndoMarker)]
		public static void RibbonCommand()
		{
            // If settings are already loaded, the stored ShowRibbon flag is flipped. If not, this
            // branch only loads them and leaves ShowRibbon as it was read from the file.
            if (settingsRibbon != null)
				settingsRibbon.ShowRibbon = !settingsRibbon.ShowRibbon;
			else
            {
				if (!LoadSettings())
                    return;
            }
            
			// The tab's visibility is flipped on its own, separately from the stored flag.
			melmevexSurfRibbonTab.IsVisible = !melmevexSurfRibbonTab.IsVisible;
			// The edited entry must go back into the collection before WriteSettingsFile runs;
			// otherwise the file keeps the old values.
			settingsCollection.ReplaceSettings(settingsRibbon);
			settingsCollection.WriteSettingsFile();
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaUpdates", CommandFlags.NoUndoMarker)]
		public static void RibbonUpdatesCommand()
		{
            // Both branches open the same updates UI. Only the description text differs, chosen by
            // whether an update is available.
            if (appCommon.software.Updates.UpdateAvailable)
                MELMEVEX_AppCoreResources.Core.UiUtility.ShowUpdates(appCommon.software, CalviVex.Localization.Commands.Btn_Updates_DescriptionOutdated);
            else
                MELMEVEX_AppCoreResources.Core.UiUtility.ShowUpdates(appCommon.software, CalviVex.Localization.Commands.Btn_Updates_DescriptionCurrent);
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaToggleUpdateIdentifier", CommandFlags.NoUndoMarker)]
		public static void RibbonUpdateIdentifierCommand()
		{
			// Passing false makes RibbonToggleVersionUpdates use the command variant of the
			// notification rather than the startup one.
			RibbonToggleVersionUpdates(false);
		}
		/// <summary>
		/// Every import and export command below has the same order. It checks the Flex license,
		/// passing appDataObject.appData by reference so the call can replace it. It returns with
		/// no further action when the check fails. Then it creates a log and calls SurfaceAnalysis
		/// with one analysis type.
		/// </summary>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaExportSlopeAnalysis")]
		public static void ExportSlopeAnalysisCommand()
		{
			//Check Flex license and availability.
        	if (CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) {}
			else { return; }
			
			LorroRen.Interfaces.ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

			// The analysis type is the only argument, so this value alone decides which analysis
			// is exported.
			SurfaceAnalysis.ExportAnalysis(LorroRen.Enums.SurfaceAnalysisType.Slope);
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaExportSlopeArrowAnalysis")]
		public static void ExportSlopeArrowAnalysisCommand()
		{
			//Check Flex license and availability.
        	if (CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) {}
			else { return; }
			
			LorroRen.Interfaces.ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

			SurfaceAnalysis.ExportAnalysis(LorroRen.Enums.SurfaceAnalysisType.SlopeArrow);
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaExportElevAnalysis")]
		public static void ExportElevationAnalysisCommand()
		{
			//Check Flex license and availability.
        	if (CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) {}
			else { return; }
			
			LorroRen.Interfaces.ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

			SurfaceAnalysis.ExportAnalysis(LorroRen.Enums.SurfaceAnalysisType.Elevation);
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaExportDirectionAnalysis")]
		public static void ExportDirectionAnalysisCommand()
		{
			//Check Flex license and availability.
        	if (CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) {}
			else { return; }
			
			LorroRen.Interfaces.ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

			SurfaceAnalysis.ExportAnalysis(LorroRen.Enums.SurfaceAnalysisType.Direction);
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaExportContourAnalysis")]
		public static void ExportContourAnalysisCommand()
		{
			//Check Flex license and availability.
        	if (CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) {}
			else { return; }
			
			LorroRen.Interfaces.ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

			SurfaceAnalysis.ExportAnalysis(LorroRen.Enums.SurfaceAnalysisType.Contour);
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaExportUserContourAnalysis")]
		public static void ExportUserContourAnalysisCommand()
		{
			//Check Flex license and availability.
        	if (CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) {}
			else { return; }
			
			LorroRen.Interfaces.ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

			SurfaceAnalysis.ExportAnalysis(LorroRen.Enums.SurfaceAnalysisType.UserContour);
		}
		/// <summary>
		/// The import commands mirror the exports: the same license check, then ImportAnalysis with
		/// the same set of types.
		/// </summary>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaImportSlopeAnalysis")]
		public static void ImportSlopeAnalysisCommand()
		{
			//Check Flex license and availability.
        	if (CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) {}
			else { return; }
			
			LorroRen.Interfaces.ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

			SurfaceAnalysis.ImportAnalysis(LorroRen.Enums.SurfaceAnalysisType.Slope);
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaImportSlopeArrowAnalysis")]
		public static void ImportSlopeArrowAnalysisCommand()
		{
			//Check Flex license and availability.
        	if (CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) {}
			else { return; }
			
			LorroRen.Interfaces.ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

			SurfaceAnalysis.ImportAnalysis(LorroRen.Enums.SurfaceAnalysisType.SlopeArrow);
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaImportElevAnalysis")]
		public static void ImportElevationAnalysisCommand()
		{
			//Check Flex license and availability.
        	if (CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) {}
			else { return; }
			
			LorroRen.Interfaces.ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

			SurfaceAnalysis.ImportAnalysis(LorroRen.Enums.SurfaceAnalysisType.Elevation);
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaImportDirectionAnalysis")]
		public static void ImportDirectionAnalysisCommand()
		{
			//Check Flex license and availability.
        	if (CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) {}
			else { return; }
			
			LorroRen.Interfaces.ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

			SurfaceAnalysis.ImportAnalysis(LorroRen.Enums.SurfaceAnalysisType.Direction);
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaImportContourAnalysis")]
		public static void ImportContourAnalysisCommand()
		{
			//Check Flex license and availability.
        	if (CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) {}
			else { return; }
			LorroRen.Interfaces.ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

			SurfaceAnalysis.ImportAnalysis(LorroRen.Enums.SurfaceAnalysisType.Contour);
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaImportUserContourAnalysis")]
		public static void ImportUserContourAnalysisCommand()
		{			
			//Check Flex license and availability.
        	if (CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
			{}
			else { return; }
			
			LorroRen.Interfaces.ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

			SurfaceAnalysis.ImportAnalysis(LorroRen.Enums.SurfaceAnalysisType.UserContour);
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaInvertAnalysisFile")]
		public static void InvertSurfaceAnalysisFileCommand()
		{			
			//Check Flex license and availability.
        	if (CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
			{}
			else { return; }
			
			LorroRen.Interfaces.ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

			// An empty or null file name ends the command with no message.
			string inputFileName = SurfaceAnalysis.PromptForAnalysisFileForRead();

			if (!String.IsNullOrEmpty(inputFileName))
			{
				// A path that no longer exists also ends the command without a message.
				if (File.Exists(inputFileName))
				{
					// A null result means the file was not recognized as an analysis file, which
					// is reported on the command line.
					List<LorroRen.Interfaces.ISurfaceAnalysisData> data = SurfaceAnalysis.ReadAnalysisFile(inputFileName);
					if (data == null)
                    {
						Active.WriteMessage(Environment.NewLine + CalviVex.Localization.ErrorMessages.ErrorSurfaceAnalysisFileNotRecognized);
					}
					else
                    {
                        bool invertColors = true;

                        // Only the type of the first entry is checked. Contour files get a choice
                        // of what to invert, while every other type always inverts colors.
                        if (data[0].Type == LorroRen.Enums.SurfaceAnalysisType.Contour)
                        {
                            // The prompt text is just a newline. With Colors as the default,
                            // pressing Enter keeps invertColors true.
                            Autodesk.AutoCAD.EditorInput.PromptKeywordOptions options =
                                new Autodesk.AutoCAD.EditorInput.PromptKeywordOptions(Environment.NewLine);
                            options.Keywords.Add(CalviVex.Localization.Keywords.KeywordColors);
                            options.Keywords.Add(CalviVex.Localization.Keywords.KeywordAll);
                            options.Keywords.Default = CalviVex.Localization.Keywords.KeywordColors;

                            Autodesk.AutoCAD.EditorInput.PromptResult keywords = Active.Editor.GetKeywords(options);

                            // Any result other than the All keyword, including an empty one,
                            // leaves invertColors true. Choosing All passes false to the
                            // inversion.
                            if (keywords.StringResult == CalviVex.Localization.Keywords.KeywordAll)
                                invertColors = false;
                        }
                        
                        // The return value is the path of the written output file; an empty string
                        // means nothing was written.
                        string outputFile = SurfaceAnalysis.InvertAnalysisFile(inputFileName, data, invertColors);

                        if (!String.IsNullOrEmpty(outputFile))
                            MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxInfo(appDataObject.appData.AppName,
                                CalviVex.Localization.MessageStrings.MessageAnalysisFileInversionComplete,
                                outputFile, null);
                        else
                            MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxInfo(appDataObject.appData.AppName,
                                String.Format(CalviVex.Localization.ErrorMessages.ErrorWritingFileWithName, outputFile), 
                                "", null);
                    }
				}
			}
		}

		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaSupport", CommandFlags.NoUndoMarker)]
		public static void SupportCommand()
		{
			// Create returns the palette set whose palettes are scanned below, so repeated Support
			// commands reuse the same set.
			ZaldeRia.PaletteSet.SurfaceToolsPaletteSet surfToolsPalSet =
				ZaldeRia.PaletteSet.SurfaceToolsPaletteSet.Create();

			bool webFound = false;
            bool ytFound = false;
            bool supportFound = false;

			// The palettes are matched by name, so each of the three pages is added only once
			// however often the command runs.
			foreach (Autodesk.AutoCAD.Windows.Palette pal in surfToolsPalSet)
			{
				if (pal.Name == "Website")
                    webFound = true;

				if (pal.Name == "YouTube")
                    ytFound = true;

				if (pal.Name == "Support Page")
                    supportFound = true;
			}

			if (!webFound)
                surfToolsPalSet.Add("Website", new System.Uri("http://www.surfacetools-vendor.example/"));

			if (!ytFound)
                surfToolsPalSet.Add("YouTube", new System.Uri("https://www.youtube.com/watch?v=VIDEO_ID&list=PLAYLIST_ID"));

			// The support page address comes from appCommon's software record rather than a fixed
			// string.
			if (!supportFound)
                surfToolsPalSet.Add("Support Page", new System.Uri(appCommon.software.HelpDeskLink));

			surfToolsPalSet.Visible = true;
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_IesaSettings", CommandFlags.NoUndoMarker)]
		public static void SettingsCommand()
		{
			// The settings go into a local variable, so the static settingsCollection is not
			// refreshed by this command.
			Settings.SettingsCollection sC = appDataObject.ReadSettings();// Read again in the case settings were deleted.

			if (sC == null)
			{
				MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(appDataObject.appData.AppName,
					MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
					String.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName), null);
				return;
			}

			MELMEVEX_AppCoreResources.UI.Dlg_Container dlgSettings =
				BridaLor.DialogHelper.SettingsDialog(sC, appDataObject.appData.AppName);

			Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(
				Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dlgSettings, true);

			// DialogResult is a nullable bool. Comparing it with true skips saving when the result
			// is false or null, so only an accepted dialog saves.
			if (dlgSettings.DialogResult == true)
            {
                // The collection that was edited in the dialog is saved together with appData.
                Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, sC);
            }
		}
        #endregion

        //Standard Application
        public void Initialize()
		{
			// The globals are set before anything else. The Application global created below and
			// the later commands depend on them.
			CalviVex.Modules.Globals.FlexAppProgram = new FlexLicense.FlexAppProgram();
			CalviVex.Modules.Globals.Drawing = new SolsaTix.Objects.Drawing();

			appDataObject = new SurfaceProductivityToolsApp();// The product name and ID.

			try
			{
				// If construction fails, a message box appears but Initialize keeps going with
				// appCommon left null.
				appCommon = new AppCommon(appDataObject.appData);
			}
			catch (Exception exception)
			{
				MessageBox.Show("Error obtaining App Object" + exception.Message);
			}
            
            //Initiate Application Global Object.
			CalviVex.Modules.Globals.Application = new SolsaTix.Objects.Application(appCommon, appDataObject.appData);

			// If settings cannot be read, Initialize returns before document events and ribbon
			// handlers are registered, so no ribbon content is built.
			if (!LoadSettings())
				return;

            //Document Manager
			ZaldeRia.Events.AddDocumentManagerEvents();
            
            bool ribbon = true;
			
			if (ribbon == true)
			{
				// Delegates run in the order they were added. Content is therefore created first,
				// which sets melmevexSurfRibbonTab before the update handler reads it.
				Autodesk.AutoCAD.Ribbon.Extensions.RibbonEventManager.InitializeRibbon += LoadMyRibbonContent;
				Autodesk.AutoCAD.Ribbon.Extensions.RibbonEventManager.InitializeRibbon += LoadRibbonUpdates;
			}
			else
			{
                Active.WriteMessage(Environment.NewLine + string.Format(CalviVex.Localization.ErrorMessages.ErrorRibbonSavedOff, appDataObject.appData.AppName, CalviVex.Localization.Commands.Btn_LoadRib_Command));
			}
		}
		public void Terminate()
		{
			
		}
        
        //Ribbon
        #region Ribbon Creation Code

        public static bool LoadSettings()
		{
			// Each call re-reads the file and replaces the collection. On failure settingsRibbon
			// keeps its earlier value, and the method shows an error and returns false.
			settingsCollection = appDataObject.ReadSettings();

			if (settingsCollection == null)
			{
				MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
					String.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName), null);
				return false;
			}

			// When no SettingsStartup entry is returned, the cast yields null and the method still
			// returns true.
			settingsRibbon = settingsCollection.GetSettingsByType(typeof(Settings.SettingsStartup)) as Settings.SettingsStartup;
			return true;
		}

		/// <summary>
		/// Builds content only when no ribbon tab already has the product tab id. This keeps a
		/// repeated InitializeRibbon event from adding the content twice.
		/// </summary>
		private void LoadMyRibbonContent(object sender, RibbonStateEventArgs e)
		{
			string tabId = GetRibbonTabId();
			bool found = false;

			foreach (Autodesk.Windows.RibbonTab rTab in e.RibbonControl.Tabs)
			{
				if (rTab.Id == tabId)
				{
					found = true;
				}
			}

			if (!found)
			{
				CreateRibbonContent();
			}
		}

		private void LoadRibbonUpdates(object sender, RibbonStateEventArgs e)
		{
			// Shows the product and version notices first, then runs the startup variant of the
			// command-update toggle.
			RibbonShowVersionUpdates();

			RibbonToggleVersionUpdates(true);
		}
		internal void CreateRibbonContent()
		{
			LanvoNo.Objects.ResourceManagerContext resourceContext =
				new LanvoNo.Objects.ResourceManagerContext(CalviVex.Properties.Resources.ResourceManager, typeof(CalviVex.Properties.Resources).Assembly);
            
			List<Autodesk.Windows.RibbonPanelSource> panels = new List<Autodesk.Windows.RibbonPanelSource>();
			// The About panel is not added to the list itself. It is passed into
			// CreateAnalysisPanelApp, which receives it together with the help location.
			Autodesk.Windows.RibbonPanelSource panelAbout =
				AboutPanel.CreateAboutPanel(resourceContext, "Iesa", appCommon.software.LongTitle, GetHelpFileLocation(), false);
            
			panels.Add(AnalysisPanel.CreateAnalysisPanelApp(resourceContext, panelAbout, "Iesa", GetHelpFileLocation()));

			// Must run before the loop because it sets the static tab field that the loop checks
			// and fills.
			GetRibbonTab();

			if (melmevexSurfRibbonTab != null)
			{
				foreach (Autodesk.Windows.RibbonPanelSource rPanelSource in panels)
				{
					Autodesk.Windows.RibbonPanel rPanel = new Autodesk.Windows.RibbonPanel();
					rPanel.Source = rPanelSource;

					// A panel is skipped when a panel with the same title is already on the tab,
					// so rebuilding does not duplicate panels.
					if (!LanvoNo.RibbonHelpers.Panels.DoesTabContainPanelName(melmevexSurfRibbonTab, rPanelSource.Title))
					{
                        melmevexSurfRibbonTab.Panels.Add(rPanel);
					}
				}
			}
			else
			{
				// Reached only when no tab could be obtained or created, so there is nowhere to
				// place the panels.
				MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(appDataObject.appData.AppName,
					MELMEVEX_AppCoreResources.Localization.Translation.Error_RibbonLoad,
					String.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_UnableToLoadProductRibbon, appCommon.software.LongTitle), null);
			}
		}

		/// <summary>
		/// Prefers the existing Add-ins tab. Only when that lookup returns null does it create a
		/// tab with the product id, name and title and add it to the ribbon.
		/// </summary>
		internal void GetRibbonTab()
		{
			//See if the tab exists
			Autodesk.Windows.RibbonTab rTabF = LanvoNo.RibbonHelpers.Tabs.GetAddInsRibbonTab();

			if (rTabF != null)
			{
				melmevexSurfRibbonTab = rTabF;
			}
			else
			{
				melmevexSurfRibbonTab = new Autodesk.Windows.RibbonTab();
				melmevexSurfRibbonTab.Id = GetRibbonTabId();
				melmevexSurfRibbonTab.Name = GetRibbonTabName();
				melmevexSurfRibbonTab.Title = GetRibbonTabTitle();
				Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(melmevexSurfRibbonTab);
			}
		}

		internal string GetRibbonTabName()
		{
			return CalviVex.Localization.Commands.RibbonNameIesa;
		}

		internal string GetRibbonTabId()
		{
			return CalviVex.Localization.Commands.RibbonIdIesa;
		}

		/// <summary>
		/// The title uses the same localized string as the name.
		/// </summary>
		internal string GetRibbonTabTitle()
		{
			return CalviVex.Localization.Commands.RibbonNameIesa;
		}

		/// <summary>
		/// Loads settings if either field is missing. It then sets ShowCommandUpdates to the
		/// opposite of what AreCommandUpdatesOn reports for the tab. Finally it lets the startup or
		/// command notification adjust the saved version, first-seen time and flag, and persists
		/// them.
		/// </summary>
		public static void RibbonToggleVersionUpdates(bool startup)
		{
			if (settingsCollection == null || settingsRibbon == null)
			{
				if (!LoadSettings())
					return;
			}

			try
			{
                if (melmevexSurfRibbonTab != null)
				{
					bool visible = PelriFen.Notifications.AreCommandUpdatesOn(appDataObject.installationPath, appDataObject.appData.AppName, melmevexSurfRibbonTab);

					// For example, if command updates are currently on, ShowCommandUpdates is set
					// to false before the notification call receives it.
					if (visible)
					{
						settingsRibbon.ShowCommandUpdates = false;
					}
					else
					{
						settingsRibbon.ShowCommandUpdates = true;
					}

					// Properties cannot be passed by ref in C#, so the three values are copied
					// into locals for the notification call.
					string rSavedVersion = settingsRibbon.RibbonSavedVersion;
					DateTime nUpdatesFirstSeen = settingsRibbon.NewUpdatesFirstSeen;
					bool sCommandUpdates = settingsRibbon.ShowCommandUpdates;

					if (startup)
					{
                        PelriFen.Notifications.NotifyOfCommandUpdateStartup(appDataObject.installationPath, appCommon.software.CurrentVersion,
							appDataObject.appData.AppName, melmevexSurfRibbonTab, ref rSavedVersion, ref nUpdatesFirstSeen, ref sCommandUpdates);
					}
					else
					{
                        PelriFen.Notifications.NotifyOfCommandUpdateCommand(appDataObject.installationPath, appCommon.software.CurrentVersion, 
							appDataObject.appData.AppName, melmevexSurfRibbonTab, ref rSavedVersion, ref nUpdatesFirstSeen, ref sCommandUpdates);
					}

					// The values the notification may have changed are copied back and written to
					// the settings file in the same replace-then-write order.
					settingsRibbon.RibbonSavedVersion = rSavedVersion;
					settingsRibbon.NewUpdatesFirstSeen = nUpdatesFirstSeen;
					settingsRibbon.ShowCommandUpdates = sCommandUpdates;
					settingsCollection.ReplaceSettings(settingsRibbon);
					settingsCollection.WriteSettingsFile();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Runs the startup command-update notification only when the opened version's integer is
		/// 24 or higher. It then writes the three values back and always posts the product update
		/// notice on the tab.
		/// </summary>
		public static void RibbonShowVersionUpdates()
		{
			if (settingsCollection == null || settingsRibbon == null)
			{
				if (!LoadSettings())
					return;
			}
			try
			{
				string rSavedVersion = settingsRibbon.RibbonSavedVersion;
				DateTime nUpdatesFirstSeen = settingsRibbon.NewUpdatesFirstSeen;
				bool sCommandUpdates = settingsRibbon.ShowCommandUpdates;

				if (melmevexSurfRibbonTab != null)
				{
					MELMEVEX_AppCoreResources.AdskVersionControl.AdskVersionControl adskVersionControl =
						new MELMEVEX_AppCoreResources.AdskVersionControl.AdskVersionControl(appCommon.software);

					MELMEVEX_AppCoreResources.AdskVersionControl.AdskVersion cVersion = adskVersionControl.CurrentVersionOpened;

					// With an integer of 23, for example, the notification is skipped and the
					// three values are written back unchanged.
					if (cVersion.rVersionInt >= 24)
					{
						PelriFen.Notifications.NotifyOfCommandUpdateStartup(appDataObject.installationPath, appCommon.software.CurrentVersion,
							appDataObject.appData.AppName, melmevexSurfRibbonTab, ref rSavedVersion, ref nUpdatesFirstSeen, ref sCommandUpdates);
					}

					settingsRibbon.RibbonSavedVersion = rSavedVersion;
					settingsRibbon.NewUpdatesFirstSeen = nUpdatesFirstSeen;
					settingsRibbon.ShowCommandUpdates = sCommandUpdates;
					settingsCollection.ReplaceSettings(settingsRibbon);
					settingsCollection.WriteSettingsFile();

					// The button label is formatted with "Iesa", and the notice includes the new
					// version string from the update record.
					PelriFen.Notifications.NotifyOfProductUpdate(melmevexSurfRibbonTab, appCommon.software.Updates.UpdateAvailable,
						appCommon.software.Updates.NewVersion.ToString(), MELMEVEX_AppCoreResources.Localization.UIStrings.MessageUpdatesNewVersion,
							String.Format(CalviVex.Localization.Commands.Btn_Updates_Command, "Iesa"));
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion

        private void Application_Idle(object sender, EventArgs e)
        {
            // The handler removes itself on its first call, so it runs at most once for each
            // subscription.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= Application_Idle;
        }
    }
}
