/*
 * Shows two modal dialogs over the AutoCAD main window, each by wrapping a view model and its
 * matching view in a shared Dlg_Container. One edits a settings collection and the other lists the
 * entries of an error log. Both return the dialog's nullable result once the window closes.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using BridaLor.ViewModels;
using BridaLor.Views;
using LorroRen.Interfaces;
using System;
using Settings;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ZaldeRia.Objects
{
    class DialogHelper
    {
        #region Public Methods

        /// <summary>
        /// Displays the dialogue window for interacting with the global settings.
        /// </summary>
        /// <param name="settingsCollection"></param>
        /// <param name="settingsType"></param>
        /// <returns>True if settings are changed, false otherwise.</returns>
        public static Nullable<bool> ShowSettings(ref SettingsCollection settingsCollection, Type settingsType = null, string appName = "")
        {
            // The same vm instance is handed to the settings tab control and to the container.
            // settingsType and appName pass through unchanged and default to null and empty.
            VmSettings vm = new VmSettings(settingsCollection, appName);
            Dlg_Container settingsDlg = new Dlg_Container(new ucSettingsTabControl(vm, settingsType), vm);
            AcadApp.ShowModalWindow(AcadApp.MainWindow.Handle, settingsDlg, true);
            return settingsDlg.DialogResult;
        }
        #endregion

        #region Error Log and Warning

        public static Nullable<bool> ShowErrorLog(ILog log)
        {
            VmErrorList vmError = new VmErrorList(log);
            UC_ObjectListBox loader = new UC_ObjectListBox(vmError);
            Dlg_Container dlgError = new Dlg_Container(loader, vmError);
            // The call blocks until the window closes, so DialogResult is read only after the user
            // is done.
            AcadApp.ShowModalWindow(AcadApp.MainWindow.Handle, dlgError, true);

            return dlgError.DialogResult;
        }
        #endregion
    }
}
