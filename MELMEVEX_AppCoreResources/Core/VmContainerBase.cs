using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// Base view model of a dialog shown in Dlg_Container: the window's title, size and icon, the
    /// header text, the buttons and the menu, and the commands the buttons run. The commands take
    /// the hosting window as their parameter.
    /// </summary>
    public class VmContainerBase : INotifyPropertyChanged
    {
        #region Private Member Variables

        private string _windowTitle = "";
        private double _windowWidth = 600;
        private double _windowHeight = 450;
        private double _windowMinWidth = 300;
        private double _windowMinHeight = 200;
        private string _windowIconPath = "";
        private string _commandName = "";
        private string _commandIconPath = "";
        private string _activeIconPath = "";
        private string _inactiveIconPath = "";
        private string _subText = "";

        private bool _hideButtonNext = true;
        private bool _hideButtonPrevious = true;
        private bool _hideButtonApply;
        private bool _hideButtonCancel;
        private bool _buttonNextIsEnabled = true;
        private bool _buttonPreviousIsEnabled = true;
        private bool _buttonApplyIsEnabled = true;
        private string _buttonApplyText = "OK";
        private string _buttonCancelText = "Cancel";

        private bool _helpVisibility = true;
        private bool _menuVisibility;
        private string _menuButton1Text = "";
        private string _menuButton2Text = "";
        private string _menuButton3Text = "";

        private ICommand _next;
        private ICommand _previous;
        private ICommand _select;
        private ICommand _cancel;

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Tells the view that a value it shows was changed without going through its setter.
        /// </summary>
        public void TriggerChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        #endregion

        #region Window Properties

        public string WindowTitle
        {
            get => _windowTitle;
            set { _windowTitle = value; OnPropertyChanged("WindowTitle"); }
        }

        public double WindowWidth
        {
            get => _windowWidth;
            set { _windowWidth = value; OnPropertyChanged("WindowWidth"); }
        }

        public double WindowHeight
        {
            get => _windowHeight;
            set { _windowHeight = value; OnPropertyChanged("WindowHeight"); }
        }

        public double WindowMinWidth
        {
            get => _windowMinWidth;
            set { _windowMinWidth = value; OnPropertyChanged("WindowMinWidth"); }
        }

        public double WindowMinHeight
        {
            get => _windowMinHeight;
            set { _windowMinHeight = value; OnPropertyChanged("WindowMinHeight"); }
        }

        public string WindowIconPath
        {
            get => _windowIconPath;
            set { _windowIconPath = value; OnPropertyChanged("WindowIconPath"); }
        }

        /// <summary>
        /// The header of the dialog, shown above the hosted view.
        /// </summary>
        public string CommandName
        {
            get => _commandName;
            set { _commandName = value; OnPropertyChanged("CommandName"); }
        }

        public string CommandIconPath
        {
            get => _commandIconPath;
            set { _commandIconPath = value; OnPropertyChanged("CommandIconPath"); }
        }

        public string ActiveIconPath
        {
            get => _activeIconPath;
            set { _activeIconPath = value; OnPropertyChanged("ActiveIconPath"); }
        }

        public string InactiveIconPath
        {
            get => _inactiveIconPath;
            set { _inactiveIconPath = value; OnPropertyChanged("InactiveIconPath"); }
        }

        /// <summary>
        /// A line of text under the header.
        /// </summary>
        public string SubText
        {
            get => _subText;
            set { _subText = value; OnPropertyChanged("SubText"); }
        }

        #endregion

        #region Button Properties

        public bool HideButtonNext
        {
            get => _hideButtonNext;
            set { _hideButtonNext = value; OnPropertyChanged("HideButtonNext"); }
        }

        public bool HideButtonPrevious
        {
            get => _hideButtonPrevious;
            set { _hideButtonPrevious = value; OnPropertyChanged("HideButtonPrevious"); }
        }

        public bool HideButtonApply
        {
            get => _hideButtonApply;
            set { _hideButtonApply = value; OnPropertyChanged("HideButtonApply"); }
        }

        public bool HideButtonCancel
        {
            get => _hideButtonCancel;
            set { _hideButtonCancel = value; OnPropertyChanged("HideButtonCancel"); }
        }

        public bool ButtonNextIsEnabled
        {
            get => _buttonNextIsEnabled;
            set { _buttonNextIsEnabled = value; OnPropertyChanged("ButtonNextIsEnabled"); }
        }

        public bool ButtonPreviousIsEnabled
        {
            get => _buttonPreviousIsEnabled;
            set { _buttonPreviousIsEnabled = value; OnPropertyChanged("ButtonPreviousIsEnabled"); }
        }

        public bool ButtonApplyIsEnabled
        {
            get => _buttonApplyIsEnabled;
            set { _buttonApplyIsEnabled = value; OnPropertyChanged("ButtonApplyIsEnabled"); }
        }

        public string ButtonApplyText
        {
            get => _buttonApplyText;
            set { _buttonApplyText = value; OnPropertyChanged("ButtonApplyText"); }
        }

        public string ButtonCancelText
        {
            get => _buttonCancelText;
            set { _buttonCancelText = value; OnPropertyChanged("ButtonCancelText"); }
        }

        #endregion

        #region Menu Properties

        public bool HelpVisibility
        {
            get => _helpVisibility;
            set { _helpVisibility = value; OnPropertyChanged("HelpVisibility"); }
        }

        public bool MenuVisibility
        {
            get => _menuVisibility;
            set { _menuVisibility = value; OnPropertyChanged("MenuVisibility"); }
        }

        public string MenuButton1Text
        {
            get => _menuButton1Text;
            set { _menuButton1Text = value; OnPropertyChanged("MenuButton1Text"); }
        }

        public string MenuButton2Text
        {
            get => _menuButton2Text;
            set { _menuButton2Text = value; OnPropertyChanged("MenuButton2Text"); }
        }

        public string MenuButton3Text
        {
            get => _menuButton3Text;
            set { _menuButton3Text = value; OnPropertyChanged("MenuButton3Text"); }
        }

        #endregion

        #region Pending Edits

        /// <summary>
        /// True when the view holds edits that are not yet stored; a view with edits overrides it.
        /// </summary>
        public virtual bool HasPendingEdits => false;

        /// <summary>
        /// Stores the pending edits; a view with edits overrides it.
        /// </summary>
        public virtual void ApplyPendingEdits()
        {
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// Puts the window, button and menu properties back to a plain OK/Cancel dialog.
        /// </summary>
        public void SetDefaults()
        {
            WindowTitle = "";
            WindowWidth = 600;
            WindowHeight = 450;
            WindowMinWidth = 300;
            WindowMinHeight = 200;
            SubText = "";
            HideButtonNext = true;
            HideButtonPrevious = true;
            HideButtonApply = false;
            HideButtonCancel = false;
            ButtonNextIsEnabled = true;
            ButtonPreviousIsEnabled = true;
            ButtonApplyIsEnabled = true;
            ButtonApplyText = "OK";
            ButtonCancelText = "Cancel";
            HelpVisibility = true;
            MenuVisibility = false;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Next and previous step: a dialog with steps overrides them; here they can run only while
        /// their button is enabled and have no step to move to.
        /// </summary>
        public ICommand CommandNext => _next ?? (_next = new RelayCommand(x => { }, x => ButtonNextIsEnabled));

        public ICommand CommandPrevious => _previous ?? (_previous = new RelayCommand(x => { }, x => ButtonPreviousIsEnabled));

        /// <summary>
        /// Apply: closes the window given as parameter with a true dialog result.
        /// </summary>
        public ICommand CommandSelect => _select ?? (_select = new RelayCommand(x =>
        {
            if (x is Window window)
            {
                window.DialogResult = true;
            }
        }));

        /// <summary>
        /// Cancel: closes the window given as parameter with a false dialog result.
        /// </summary>
        public ICommand CommandCancel => _cancel ?? (_cancel = new RelayCommand(x =>
        {
            if (x is Window window)
            {
                window.DialogResult = false;
            }
        }));

        #endregion
    }
}
