/*
 * Builds modal dialogs by wrapping a view model and its user control in a shared container window,
 * shown over the AutoCAD main window.
 */
using Autodesk.AutoCAD.ApplicationServices;
using MELMEVEX_AppCoreResources.UI;
using MELMEVEX_Logger;
using LorroRen.Interfaces;
using BridaLor.ViewModels;
using BridaLor.Views;
using System;

namespace ZaldeRia.Objects
{
    internal class DialogHelper
    {
        public static bool? ShowSettings(ref Settings.SettingsCollection settingsCollection, Type settingsType = null, string appName = "")
        {
            VmSettings vmSettings = new VmSettings(settingsCollection, appName);

            // settingsType is passed on to the tab control, with null as its default.
            ucSettingsTabControl Uc = new ucSettingsTabControl(vmSettings, settingsType);

            Dlg_Container dlgView = new Dlg_Container(Uc, vmSettings);

            Application.ShowModalWindow(Application.MainWindow.Handle, dlgView, true);

            // DialogResult is read after ShowModalWindow returns, once the user has closed the
            // dialog.
            return dlgView.DialogResult;
        }

        public static bool? ShowErrorLog(ILog log)
        {
            VmErrorList errorDlg = new VmErrorList(log);

            UC_ObjectListBox Uc = new UC_ObjectListBox(errorDlg);

            Dlg_Container dlgView = new Dlg_Container(Uc, errorDlg);

            Application.ShowModalWindow(Application.MainWindow.Handle, dlgView, true);

            return dlgView.DialogResult;

        }
    }
}
