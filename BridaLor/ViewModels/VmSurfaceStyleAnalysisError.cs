/*
 * View model for a small error dialog that offers three mutually exclusive choices and a list of
 * style names. The three radio properties share one integer: 0 for no changes, 1 for use style and
 * 2 for modify current style, so choosing one clears the others. The style list starts with a
 * placeholder entry when nothing was supplied, and EnableStyleEdit compares the first entry with
 * that placeholder.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using MELMEVEX_AppCoreResources.Core;
using CalviVex.Modules;
using CalviVex.Localization;

namespace BridaLor.ViewModels
{
    /// <summary>
    /// This class holds the view model methods and member vars for
    /// the surface style analysis error.
    /// </summary>
    public class VmSurfaceStyleAnalysisError : VmSurfContainerBase
    {
        #region Private Member Variables

        private string _selectedStyle;

        private ObservableCollection<string> _styles = new ObservableCollection<string>();

        /// <summary>
        /// Defaults to 0, so SelectNoChanges reads true before any choice is made.
        /// </summary>
        private int userResponse;

        #endregion

        #region Public Properties

        #region Radio Property Wrappers

        public bool SelectNoChanges
        {
            get
            {
                if (userResponse == 0)
                    return true;
                return false;
            }
            set
            {
                // A false value is ignored, so a radio button being cleared cannot change the
                // shared choice; only setting true moves it.
                if (value)
                {
                    userResponse = 0;
                    OnPropertyChanged("SelectNoChanges");
                }
            }
        }

        public bool SelectUseStyle
        {
            get
            {
                if (userResponse == 1)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    userResponse = 1;
                    OnPropertyChanged("SelectUseStyle");
                }
            }
        }

        public bool SelectModifyCurrentStyle
        {
            get
            {
                if (userResponse == 2)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    userResponse = 2;
                    OnPropertyChanged("SelectModifyCurrentStyle");
                }
            }
        }

        #endregion

        public string SelectedStyle
        {
            get => _selectedStyle;
            set
            {
                _selectedStyle = value;
                OnPropertyChanged("SelectedStyle");
            }
        }


        /// <summary>
        /// False while the first entry is the no-styles placeholder, which is the state after
        /// construction until Styles is replaced.
        /// </summary>
        public bool EnableStyleEdit => Styles[0] != UIStrings.ComboBoxListItemNoStylesFound;


        public ObservableCollection<string> Styles
        {
            get => _styles;
            set
            {
                _styles = value;
                OnPropertyChanged("Styles");
            }
        }
        #endregion


        public VmSurfaceStyleAnalysisError()
        {
            SetDefaults();

            // The collection is new at this point, so the placeholder is always added and selected
            // during construction.
            if (_styles.Count == 0)
                _styles.Add(UIStrings.ComboBoxListItemNoStylesFound);

            SelectedStyle = _styles[0];
        }


        public void SetDefaults()
        {
            WindowHeight = 100;
            WindowMinHeight = 100;

            WindowHeight = 100;
            WindowMinHeight = 100;

            WindowWidth = 650;
            WindowWidth = 650;
            WindowMinWidth = 650;

            // The title gets the app name prefix only when an application object exists; the
            // command name is set either way.
            if (Globals.Application != null)
            {
                WindowTitle = Globals.Application.AppData.AppName + " | " + UIStrings.WindowTitleStyleError;
            }
            CommandName = UIStrings.WindowTitleStyleError;
            TriggerChanged("CommandName");

            CommandIconPath = "pack://application:,,,/CalviVex;component/Resources/Icon_ErrorComment_256x256.png";
            WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/About Logo.png";
        }
    }
}
