/*
 * Shows the error entries of a log in a list window and can export them to a text file. The
 * constructor keeps the `ILog`, formats each Error-level entry as one comma-separated line, and
 * adds it to `ListItems`. The export command writes the same formatted lines to a .txt file chosen
 * by the user, then closes the window.
 */
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_Logger.Enums;
using LorroRen.Interfaces;
using CalviVex.Localization;
using CalviVex.Modules;
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace BridaLor.ViewModels
{
    public class VmErrorList : VmEntitySelector
    {
        #region Private Properties
        /// <summary>
        /// Kept after construction because the export reads `LogData` again, so errors logged after
        /// the window opened are exported even though they are not listed.
        /// </summary>
        private ILog _log;
        #endregion

        #region Constructor
        /// <summary>
        /// Create an error list view model.
        /// </summary>
        public VmErrorList(ILog log)
        {
            SetWindowDefaults();

            _log = log;

            foreach (ILogData data in _log.LogData)
            {
                if (data.LogLevel == LogLevel.Error)
                {
                    ListItem item = new ListItem();

                    item.Text = FormatLogData(data);

                    ListItems.Add(item);
                }
            }
        }
        #endregion

        #region Setup
        /// <summary>
        /// Reuses the entity selector window as a plain viewer. Next and Previous are hidden, the
        /// apply button is labelled export, cancel is labelled close, and help and menu are hidden.
        /// </summary>
        private void SetWindowDefaults()
        {
            WindowWidth = 800;
            WindowHeight = 600;
            if (Globals.Application != null)
            {
                WindowTitle = Globals.Application.AppData.AppName + " | " + UIStrings.WindowTitleErrorLog;
            }
            CommandName = UIStrings.WindowTitleErrorLog;
            CommandIconPath = "pack://application:,,,/CalviVex;component/Resources/Icon_ErrorComment_256x256.png";
            WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/About Logo.png";
            HideButtonNext = true;
            HideButtonPrevious = true;

            ButtonApplyText = Keywords.KeywordExport;
            ButtonCancelText = Keywords.KeywordClose;

            HelpVisibility = false;
            MenuVisibility = false;
        }
        #endregion

        #region Private support functions
        private string FormatLogData(ILogData data)
        {
            return data.CallerFilePath + "," + 
                   data.CallerMemberName + "," +
                   data.CallerLineNumber.ToString() + "," + 
                   data.LogLevel.ToString() + "," +
                   data.Contents;
        }
        #endregion

        #region Commands
        private ICommand _select = null;

        /// <summary>
        /// Export the error entries to a text file.
        /// </summary>
        public ICommand CommandSelect
        {
            get
            {
                return _select ?? (_select = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        var dialog = new SaveFileDialog();
                        dialog.Filter = "(*.txt)|*.txt";
                        dialog.AddExtension = true;
                        dialog.Title = UIStrings.WindowTitleSaveFileAs;
                        dialog.OverwritePrompt = true;
                        // Nothing happens unless the user confirms a file name, so cancel leaves
                        // the window open.
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // `File.Create` truncates an existing file, so the export replaces
                                // its contents.
                                using (FileStream fs = File.Create(dialog.FileName))
                                {
                                    using (StreamWriter writer = new StreamWriter(fs))
                                    {
                                        foreach (var data in _log.LogData)
                                        {
                                            if (data.LogLevel == LogLevel.Error)
                                            {
                                                writer.WriteLine(FormatLogData(data));
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure while creating or writing the file is shown in a
                                // message box owned by the window. The return keeps the window
                                // open instead of closing it with a true result.
                                System.Windows.MessageBox.Show((Window)x, ex.Message, UIStrings.WindowTitleSaveFileAs, MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }

                            ((Window)x).DialogResult = true;
                            ((Window)x).Close();
                        }
                    }
                }));
            }
        }
        #endregion
    }
}
