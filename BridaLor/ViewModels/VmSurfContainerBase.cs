/*
 * Extends the container view model with the settings, license app data and AppCommon that surface
 * dialogs share, and turns the settings into the window title, command name and icon values.
 * Setting Settings, or using a constructor that takes settings, runs SetValuesFromSettings, which
 * reads both _settings and _appData, so each constructor assigns those fields before that call. It
 * also supplies lazily built help, training and new commands; the training command opens the
 * installed software's video link.
 */
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using MELMEVEX_AppCoreResources.Core;
using CalviVex.Graphics;
using MELMEVEX_AppCoreResources.Localization;


namespace BridaLor.ViewModels
{
    public class VmSurfContainerBase : VmContainerBase
    {
        #region Private Member Variables

        /// <summary>
        /// Null until a settings-taking constructor or the Settings setter runs; while it is null,
        /// SetValuesFromSettings sets only the menu values.
        /// </summary>
        private Settings.SettingsBase _settings;
        private FlexLicense.FlexAppData _appData;
        private AppCommon _appCommon;

        private ICommand _helpClick;
        private ICommand _trainingClick;
        private ICommand _newClick;

        #endregion

        #region Public Properties

        public Settings.SettingsBase Settings
        {
            get => _settings;
            set
            {
                _settings = value;
                // Derived values are refreshed before the Settings change notice, so listeners
                // already see them updated.
                SetValuesFromSettings();
                OnPropertyChanged("Settings");
            }
        }

        public FlexLicense.FlexAppData AppData
        {
            get => _appData;
            set
            {
                _appData = value;
                OnPropertyChanged("AppData");
            }
        }

        public AppCommon AppCommon
        {
            get => _appCommon;
            set
            {
                // Unlike Settings, setting this or AppData does not rerun SetValuesFromSettings,
                // so the title keeps whatever it already held.
                _appCommon = value;
                OnPropertyChanged("AppCommon");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Runs neither defaults nor the settings step; callers such as the about dialog set the
        /// values themselves.
        /// </summary>
        public VmSurfContainerBase() { }


        public VmSurfContainerBase(FlexLicense.FlexAppData appData)
        {
            // _settings is still null here, so the settings step only sets the menu entries.
            SetDefaults();
            _appData = appData;
            SetValuesFromSettings();
        }

        public VmSurfContainerBase(Settings.SettingsBase settings, FlexLicense.FlexAppData appData)
        {
            _appData = appData;
            SetDefaults();
            _settings = settings;
            SetValuesFromSettings();
        }

        public VmSurfContainerBase(Settings.SettingsBase settings, FlexLicense.FlexAppData appData, AppCommon appCommon)
        {
            _appCommon = appCommon;
            _appData = appData;
            SetDefaults();
            _settings = settings;
            SetValuesFromSettings();
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// Example: app name "Surf" and command "Contours" give the title "Surf | Contours". With
        /// no app data the title is left untouched, while the command name and icons still come
        /// from the settings.
        /// </summary>
        public void SetValuesFromSettings()
        {
            if (_settings != null)
            {
                if (_appData != null)
                {
                    WindowTitle = _appData.AppName + " | " + _settings.CommandName;
                    TriggerChanged("WindowTitle");
                }

                CommandName = _settings.CommandName;
                TriggerChanged("CommandName");

                ActiveIconPath = _settings.CommandActiveIconPath;
                InactiveIconPath = _settings.CommandInactiveIconPath;
                CommandIconPath = _settings.CommandIconName;
                WindowIconPath = Ui.AppLogo;
            }

            // Turn on and off visibility in the menu
            MenuVisibility = true;
            // The menu and its three entry texts are set even when there are no settings.
            MenuButton1Text = Translation.Label_MenuExportSettings;
            MenuButton2Text = Translation.Label_MenuImportSettingsXml;
            MenuButton3Text = Translation.Label_MenuImportSettingsDwg;
        }
        #endregion

        #region Command Wrappers


        public ICommand HelpClick => _helpClick ?? (_helpClick = new RelayCommand(x => { }, null));


        public ICommand TrainingClick
        {
            get
            {
                // Built on first read and reused afterwards; when there is no AppCommon the
                // command does nothing.
                return _trainingClick ?? (_trainingClick = new RelayCommand(x =>
                {                    
                    // Get the video link from the installed software.
                    if (_appCommon != null)
                    {
                        string url = _appCommon.software.VideoLink;
                        try
                        {
                            // Opens the link with the shell's default handler; if that throws, the
                            // link is opened again with shell execution requested explicitly, and a
                            // failure there is ignored.
                            System.Diagnostics.Process.Start(url);
                        }
                        catch 
                        {
                            try
                            {
                                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
                            }
                            catch
                            {
                            }
                        }
                    }
                }, null));
            }
        }

        public ICommand NewClick => _newClick ?? (_newClick = new RelayCommand(x => { }, null));

        #endregion
    }
}
