/*
 * Backs the settings dialog. It holds the shared settings collection and a list of per-tab view
 * models, tracks the selected tab and enables Previous and Next from it. On Select it offers to
 * apply pending tab edits, records the current tab in the general settings, saves, and closes the
 * window. Menu commands export the collection to XML, or import it from XML or from a drawing and
 * then rebuild the tab control inside the dialog passed as the command parameter. Import and
 * export folders are kept as values under a per-application registry key in the local-machine
 * hive, and fall back to the C drive root.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FlexLicense;
using MELMEVEX_AppCoreResources.Core;
using Translation = MELMEVEX_AppCoreResources.Localization.Translation;
using MELMEVEX_AppCoreResources.UI;
using CalviVex.Localization;
using CalviVex.Modules;
using Settings.Enums;

namespace BridaLor.ViewModels
{
    public class VmSettings : VmContainerBase
    {
        #region Private Fields

        /// <summary>
        /// Shared settings model; the Select, Next, export and import commands all read or write
        /// through it, and the constructor taking a collection must set it before the window
        /// defaults are applied.
        /// </summary>
        private Settings.SettingsCollection _settingsCollection;
        /// <summary>
        /// Per-tab view models; CommandSelect uses their HasPendingEdits, CommandName and
        /// ApplyPendingEdits. Stays null unless a settings collection was supplied.
        /// </summary>
        private ObservableCollection<VmSurfContainerBase> _VmSettingsCollection;

        /// <summary>
        /// Zero-based selected tab; write it through SettingsTabIndex so the button flags stay in
        /// step.
        /// </summary>
        private int _settingsTabIndex;
        #endregion
        #region public Fields

        public int SettingsTabCount
        {
            get
            {
                if (_VmSettingsCollection != null)
                {
                    // Returns 0 for a null or empty list, otherwise its count;
                    // SetEnableNextPreviousButtons compares the index with this value minus one.
                    return _VmSettingsCollection.Count > 0 ? _VmSettingsCollection.Count : 0;
                }

                return 0;
            }
        }

        public int SettingsTabIndex
        {
            get { return _settingsTabIndex; }
            set
            {
                // Stored without a range check; the button flags are recomputed before the change
                // notice so bindings see a consistent state.
                _settingsTabIndex = value;
                SetEnableNextPreviousButtons();
                OnPropertyChanged("SettingsTabIndex");
            }
        }

        public Settings.SettingsCollection SettingsCollection
        {
            get { return _settingsCollection; }
            set
            {
                _settingsCollection = value;
                OnPropertyChanged("SettingsCollection");
            }
        }

        public ObservableCollection<VmSurfContainerBase> VmSettingsCollection
        {
            get { return _VmSettingsCollection; }
            set
            {
                _VmSettingsCollection = value;
                OnPropertyChanged("VmSettingsCollection");
            }
        }

        /// <summary>
        /// Read from the registry on every get; null or blank values are never written.
        /// </summary>
        private string SettingsImportLocation
        {
            get { return GetPathFromRegistry("SettingsImport"); }
            set { if (!string.IsNullOrWhiteSpace(value)) { SavePathToRegistry("SettingsImport", value); } }
        }

        private string SettingsExportLocation
        {
            get { return GetPathFromRegistry("SettingsExport"); }
            set { if (!string.IsNullOrWhiteSpace(value)) { SavePathToRegistry("SettingsExport", value); } }
        }

        #endregion
        #region Constructors

        public VmSettings()
        {
        }

        /// <summary>
        /// The argument is not used. With no settings collection, SetValuesFromSettings creates
        /// nothing, so VmSettingsCollection stays null and SettingsTabCount is 0.
        /// </summary>
        public VmSettings(FlexAppData appDataObject)
        {
            SetWindowDefaults();
            SetValuesFromSettings();
        }

        public VmSettings(Settings.SettingsCollection settingsCollection, string appCode = "")
        {
            // Assigned before SetWindowDefaults, which reads the general settings through
            // SettingsCollection to restore the last selected tab; reversing the order skips that
            // restore.
            _settingsCollection = settingsCollection;
            SetWindowDefaults(appCode);
            SetValuesFromSettings();
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Opens a fixed vendor key under the local-machine hive read-only, then a subkey named
        /// after the application, and returns the named value as text; a missing key, subkey or
        /// value at any level yields the C drive root.
        /// </summary>
        private string GetPathFromRegistry(string keyName)
        {
            var defaultPath = "C:\\";

            var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\WeltaRix, LLC", false);
            if ((key == null)) { return defaultPath; }

            var subKey = key.OpenSubKey(Globals.Application.AppData.AppName, false);
            if (subKey == null) { return defaultPath; }

            if (subKey.GetValue(keyName) != null)
            {
                return subKey.GetValue(keyName).ToString();
            }

            return defaultPath;
        }

        /// <summary>
        /// Opens the same keys for writing and creates the application subkey if it is absent. It
        /// writes only when the stored value differs and returns true only when the value read back
        /// equals the new one. An unchanged value, a missing vendor key or any exception returns
        /// false.
        /// </summary>
        private bool SavePathToRegistry(string keyName, string newValue)
        {
            bool returnBool = false;

            var appName = Globals.Application.AppData.AppName;

            try
            {
                var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\WeltaRix, LLC", true);

                if (key != null)
                {
                    //use app subkey
                    var subKey = key.OpenSubKey(appName, true) ?? key.CreateSubKey(appName, true);

                    if (subKey != null)
                    {
                        //check value
                        if (!Equals(subKey.GetValue(keyName), newValue))
                        {
                            subKey.SetValue(keyName, newValue);
                            returnBool = subKey.GetValue(keyName).Equals(newValue);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return returnBool;
        }

        private void SetWindowDefaults(string appName = "")
        {
            WindowWidth = 800;
            WindowHeight = 600;

            if (Globals.Application != null)
            {
                // With no appName the title is just the application name; otherwise it is appName,
                // a bar, then the settings title, so "Foo" gives "Foo | " followed by the
                // localized title. The title is skipped when Globals.Application is null.
                WindowTitle = String.IsNullOrEmpty(appName) ? Globals.Application.AppData.AppName : appName + " | " + UIStrings.SettingsDialogTitle;
            }
            CommandName = UIStrings.SettingsDialogTitle;
            CommandIconPath = "pack://application:,,,/CalviVex;component/Resources/Cmd_Settings_256x256.png";
            WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/VelsaBex_32x32.ico";
            HideButtonNext = false;
            HideButtonPrevious = false;
            HelpVisibility = true;
            // At this point the tab list can still be null: with a count of 0 and an index of 0,
            // Previous is disabled and Next keeps its state, because 0 is neither equal to nor
            // below -1.
            SetEnableNextPreviousButtons();

            if (SettingsCollection != null)
            {
                var seton = SettingsCollection.GetSettingsByType(typeof(Settings.SettingsGeneral)) as Settings.SettingsGeneral;
                if (seton != null)
                {
                    // Restores the tab saved by CommandSelect; going through the property
                    // recomputes the button flags.
                    SettingsTabIndex = seton.CurrentTab;
                }
            }
            // The three menu labels match MenuButton1Click (XML export), MenuButton2Click (XML
            // import) and MenuButton3Click (drawing import).
            MenuVisibility = true;
            MenuButton1Text = Translation.Label_MenuExportSettings;
            MenuButton2Text = Translation.Label_MenuImportSettingsXml;
            MenuButton3Text = Translation.Label_MenuImportSettingsDwg;

        }

        private void SetValuesFromSettings()
        {
            if (_settingsCollection != null)
            {

                // Creates a new empty tab list only when a settings collection exists; no tabs are
                // added here.
                VmSettingsCollection = new ObservableCollection<VmSurfContainerBase>();

            }
        }

        /// <summary>
        /// Previous is off at index 0 and on above it; Next is off on the last tab and on before
        /// it. Example with 3 tabs: index 0 gives Previous off and Next on, index 2 gives Previous
        /// on and Next off. An index outside these ranges leaves the matching flag untouched.
        /// </summary>
        private void SetEnableNextPreviousButtons()
        {
            if (_settingsTabIndex == 0)
            {
                ButtonPreviousIsEnabled = false;
            }
            else if (_settingsTabIndex > 0)
            {
                ButtonPreviousIsEnabled = true;
            }

            if (_settingsTabIndex == SettingsTabCount - 1)
            {
                ButtonNextIsEnabled = false;
            }
            else if (_settingsTabIndex < SettingsTabCount - 1)
            {
                ButtonNextIsEnabled = true;
            }
        }
        #endregion
        #region Commands
        private ICommand _select;
        /// <summary>
        /// OK handler: the parameter must be the dialog Window, which gets DialogResult true and is
        /// closed after saving. VmSettingsCollection and SettingsCollection must be set by this
        /// point.
        /// </summary>
        public ICommand CommandSelect => _select ?? (_select = new RelayCommand(x =>
        {

            if (x != null)
            {
                // Lists every tab with pending edits and asks once; only a Yes result applies
                // them, any other answer keeps going to save without them.
                if (_VmSettingsCollection.Any(vm => vm.HasPendingEdits))
                {
                    // Builds a comma-separated list of tab names with pending edits; tabs A and C
                    // give "A, C" once the trailing separator is trimmed.
                    var pendingTabList = "";
                    for (int i = 0; i < _VmSettingsCollection.Count; i++)
                    {
                        if (_VmSettingsCollection[i].HasPendingEdits)
                        {
                            pendingTabList += _VmSettingsCollection[i].CommandName + ", ";
                        }
                    }

                    if (pendingTabList.EndsWith(", "))
                    {
                        pendingTabList = pendingTabList.Remove(pendingTabList.Length - 2, 2);
                    }
                    var result = UiUtility.ShowMessageBoxQuestion(UIStrings.MessageBoxTitlePendingEditSettings, string.Format(UIStrings.MessageBoxPrimaryPendingEditsListed, pendingTabList), UIStrings.MessageBoxSecondaryPromptToSaveEdits, null);
                    if (result == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                    {
                        for (int i = 0; i < _VmSettingsCollection.Count; i++)
                        {
                            if (_VmSettingsCollection[i].HasPendingEdits)
                            {
                                _VmSettingsCollection[i].ApplyPendingEdits();
                            }
                        }
                    }
                }

                // Records the current tab before saving, so SetWindowDefaults reopens the dialog
                // on it.
                var setOn = SettingsCollection.GetSettingsByType(typeof(Settings.SettingsGeneral)) as Settings.SettingsGeneral;
                if (setOn != null)
                {
                    setOn.CurrentTab = SettingsTabIndex;
                }
                // Runs after the edits were applied or declined, so the saved file reflects the
                // user's answer.
                Settings.GenSettingsFunctions.SaveSettings(Globals.Application.AppData, SettingsCollection);

                var window = (Window)x;
                window.DialogResult = true;
                window.Close();
            }
        }));


        private ICommand _previous;
        public ICommand CommandPrevious => _previous ?? (_previous = new RelayCommand(x =>
        {
            // At index 0 this does nothing; the setter refreshes the button flags.
            if (SettingsTabIndex > 0)
            {
                SettingsTabIndex--;
            }
        }));

        private ICommand _next;
        public ICommand CommandNext => _next ?? (_next = new RelayCommand(x =>
        {
            // The upper bound comes from the CommandSettings count of the settings collection, not
            // from SettingsTabCount.
            if (SettingsTabIndex < SettingsCollection.CommandSettings.Count - 1)
            {
                SettingsTabIndex++;
            }
        }));
        #endregion

        #region MenuCommands

        private ICommand _menuExportSettingsClick;
        public ICommand MenuButton1Click => _menuExportSettingsClick ?? (_menuExportSettingsClick = new RelayCommand(x =>
        {
            // Writes the whole settings collection to an XML file the user picks.
            var saveFileDialog1 = new System.Windows.Forms.SaveFileDialog
            {
                Filter = UIStrings.FileDialogFilterSettingsFile + @" (*.xml)|*.xml",
                AddExtension = true,
                Title = UIStrings.WindowTitleSaveFileAs
            };
            // Falls back to the C drive root when the remembered export folder no longer exists.
            if (System.IO.Directory.Exists(SettingsExportLocation))
            {
                saveFileDialog1.InitialDirectory = SettingsExportLocation;
            }
            else
            {
                saveFileDialog1.InitialDirectory = "C:\\";
            }
            if (_settingsCollection != null)
            {
                // Pre-fills the dialog with the collection's current file name.
                saveFileDialog1.FileName = _settingsCollection.FileName;
            }

            var saveResult = saveFileDialog1.ShowDialog();
            // Only an OK result with a non-empty name triggers a write; because FileName is
            // pre-filled, it can still be set after a cancel.
            if (saveResult == System.Windows.Forms.DialogResult.OK && saveFileDialog1.FileName != "")
            {
                SettingsCollection.WriteSettingsFile(saveFileDialog1.FileName);
            }

        }));

        private ICommand _menuImportSettingsXmlClick;

        public ICommand MenuButton2Click => _menuImportSettingsXmlClick ?? (_menuImportSettingsXmlClick = new RelayCommand(x =>
        {
            var openFileDialog1 = new System.Windows.Forms.OpenFileDialog
            {
                Filter = UIStrings.FileDialogFilterSettingsFile + @" (*.xml)|*.xml",
                Title = UIStrings.WindowTitleImportSettingsFromFile
            };
            // Uses the same folder fallback as the export, but with the import location.
            if (System.IO.Directory.Exists(SettingsImportLocation))
            {
                openFileDialog1.InitialDirectory = SettingsImportLocation;
            }
            else
            {
                openFileDialog1.InitialDirectory = "C:\\";
            }
            if (_settingsCollection != null)
            {
                openFileDialog1.FileName = _settingsCollection.FileName;
            }

            var openResult = openFileDialog1.ShowDialog();
            // Requires an OK result, the file to exist and the dialog container as parameter; the
            // first child of the content grid is then swapped for a new tab control built on the
            // reloaded settings.
            if (openResult == System.Windows.Forms.DialogResult.OK && System.IO.File.Exists(openFileDialog1.FileName) && x != null)
            {
                // Reloads the same collection object in place, then rebuilds the tab control on
                // this view model so it shows the new values.
                SettingsCollection.ReadSettingsFile(openFileDialog1.FileName);
                var dlgContainer = x as Dlg_Container;
                Views.ucSettingsTabControl ucSettings = new Views.ucSettingsTabControl(this);
                // Treats the grid's first child as the current tab control and replaces it.
                dlgContainer.ContentGridControl.Children.RemoveAt(0);
                dlgContainer.ContentGridControl.Children.Add(ucSettings);
            }
        }));

        private ICommand _menuImportSettingsDwgClick;
        public ICommand MenuButton3Click => _menuImportSettingsDwgClick ?? (_menuImportSettingsDwgClick = new RelayCommand(x =>
        {

            var openFileDialog1 = new System.Windows.Forms.OpenFileDialog
            {
                Filter = UIStrings.FileDialogFilterDrawingFile + @" (*.dwg)|*.dwg",
                Title = UIStrings.WindowTitleImportSettingsFromFile
            };
            // Unlike the XML import, the folder is used whenever the stored text is non-empty,
            // without checking that it exists.
            if (!string.IsNullOrEmpty(SettingsImportLocation))
            {
                openFileDialog1.InitialDirectory = SettingsImportLocation;
            }

            // The result is not checked; a cancel leaves FileName empty on this new dialog, so the
            // existence test below fails.
            openFileDialog1.ShowDialog();

            if (System.IO.File.Exists(openFileDialog1.FileName))
            {
                var settings = "";
                try
                {
                    // Returns the settings text stored in the drawing; empty text leaves the
                    // current settings unchanged.
                    settings = Settings.GenSettingsFunctions.ReadSettingsFromDrawing(Globals.Application.AppData, openFileDialog1.FileName);
                }
                catch (Exception exception)
                {
                    // Only a sharing-violation message is reported, asking the user to close the
                    // drawing. Other exceptions are dropped silently and settings stays empty.
                    if (exception.Message == "eFileSharingViolation")
                    {
                        UiUtility.ShowMessageBoxError(ErrorMessages.ErrorOpeningFile, ErrorMessages.ErrorDrawingFileAlreadyOpen, ErrorMessages.ErrorDrawingFileVerifyFileClosedRetry, null);
                    }
                }


                // Parses the text into the same collection and swaps in a new tab control, as the
                // XML import does; this needs the dialog container as the parameter.
                if (settings != "" && x != null)
                {
                    SettingsCollection.ReadSettings(settings);
                    var dlgContainer = x as Dlg_Container;
                    Views.ucSettingsTabControl ucSettings = new Views.ucSettingsTabControl(this);
                    dlgContainer.ContentGridControl.Children.RemoveAt(0);
                    dlgContainer.ContentGridControl.Children.Add(ucSettings);
                }
            }
        }));

        private ICommand _helpClick;

        public ICommand HelpClick => _helpClick ?? (_helpClick = new RelayCommand(x =>
        {
            if (Globals.Application.AppData != null)
            {
                // Finds the install folder from the executing assembly: its folder, then two
                // levels up. A DLL in D:\App\bin\x64 gives D:\App, so the help file is looked for
                // under D:\App\Resources.
                var appCoreResourcesAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                var p = new UriBuilder(appCoreResourcesAssembly.CodeBase);
                var p1 = System.IO.Path.GetDirectoryName(Uri.UnescapeDataString(p.Path));
                var dllDir = System.IO.Directory.GetParent(p1);
                var dllDir2 = System.IO.Directory.GetParent(dllDir.FullName);
                var appDir = dllDir2.FullName;
                var helpFile = "";
                // Only the "SPPT" feature has a help file; for any other feature the command does
                // nothing.
                if (Globals.Application.AppData.FeatureName == "SPPT")
                {
                    helpFile = appDir + @"\Resources\RalvaBex.html";
                }


                if (helpFile != "")
                {
                    try
                    {
                        // Opens the page with its default handler. If that throws and the file
                        // exists, it launches a fixed browser executable with the path as the
                        // argument.
                        System.Diagnostics.Process.Start(helpFile);
                    }
                    catch
                    {
                        if (System.IO.File.Exists(helpFile))
                        {
                            System.Diagnostics.Process.Start("IExplorer", helpFile);
                        }
                    }
                }
            }
        }));

        private ICommand _trainingClick;

        /// <summary>
        /// Opens the video link with the default handler, retrying once with shell execution
        /// requested explicitly if that start throws; a failure there is ignored.
        /// </summary>
        public ICommand TrainingClick => _trainingClick ?? (_trainingClick = new RelayCommand(x =>
        {
            // Without a loaded software entry the command does nothing; the link comes from that
            // entry.
            if (Globals.Application.AppCommon.software != null)
            {
                var webPage = Globals.Application.AppCommon.software.VideoLink;
                try
                {
                    System.Diagnostics.Process.Start(webPage);
                }
                catch
                {
                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(webPage) { UseShellExecute = true });
                    }
                    catch
                    {
                    }
                }
            }
        }));
        #endregion
    }
}
