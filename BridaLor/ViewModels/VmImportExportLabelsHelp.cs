/*
 * Configures the help window for importing and exporting surface labels. It uses a 500 by 750
 * size, hides the Apply button, captions the cancel button with the close keyword and shows the
 * text held in HelpString.
 */
using MELMEVEX_AppCoreResources.UI;
using CalviVex.Localization;
using CalviVex.Modules;

namespace BridaLor.ViewModels
{
    public class VmImportExportLabelsHelp : VmSurfContainerBase
    {
        #region  Properties
        private string _helpString ="";
        public string HelpString
        {
            get
            {
                return _helpString;
            }
            set
            {
                _helpString = value;
                OnPropertyChanged("HelpString");
            }
        }
        #endregion

        #region Constructors
        public VmImportExportLabelsHelp()
        {
            SetDefaults();
        }
        /// <summary>
        /// Sets the field directly, so no change notification is raised for this initial text.
        /// </summary>
        public VmImportExportLabelsHelp(string helpString)
        {
            _helpString = helpString;
            SetDefaults();
        }
        #endregion
        public void SetDefaults()
        {
            WindowHeight = 750;
            WindowMinHeight = 750;
            WindowHeight = 750;
            WindowMinHeight = 750;
            WindowWidth = 500;
            WindowWidth = 500;
            WindowMinWidth = 500;
            HelpVisibility = false;
            HideButtonApply = true;
            ButtonCancelText = Keywords.KeywordClose;
          
            // The title is built only when an application object exists; otherwise it keeps the
            // value it already had.
            if (Globals.Application != null)
                WindowTitle = Globals.Application.AppData.AppName + " | " + UIStrings.WindowTitleImportExportSurfaceLabelsHelp;

            CommandName = UIStrings.WindowTitleImportExportSurfaceLabelsHelp;

            // These notifications push the new command name and sizes to the bound view.
            TriggerChanged("CommandName");
            TriggerChanged("WindowHeight");
            TriggerChanged("WindowWidth");

            CommandIconPath = "pack://application:,,,/CalviVex;component/Resources/Cmd_IELabel_256x256.png";
            WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/About Logo.png";
        }
    }
}
