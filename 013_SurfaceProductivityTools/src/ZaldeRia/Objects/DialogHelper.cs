/*
 * Shows modal dialogs over the AutoCAD main window. Each helper builds a view model, wraps a
 * matching view in Dlg_Container, and blocks in ShowModalWindow until the dialog closes. It then
 * returns the dialog's DialogResult, which is true, false or null.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using BridaLor.ViewModels;
using BridaLor.Views;
using MELMEVEX_Business_Library_NET;
using CalviVex.Collections;
using MELMEVEX_Logger;
using LorroRen.Interfaces;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ZaldeRia.Objects
{
    class DialogHelper
    {
        /// <summary>
        /// settingsCollection is passed by ref, but only its current value goes to VmSettings. The
        /// parameter is never assigned, so the caller's reference is unchanged.
        /// </summary>
        public static bool? ShowSettings(ref Settings.SettingsCollection settingsCollection, Type settingsType = null, string appName = "")
        {
            var vm = new VmSettings(settingsCollection, appName);
            var dlg = new Dlg_Container(new ucSettingsTabControl(vm, settingsType), vm);
            // The call blocks until the window closes, so the DialogResult read next reflects how
            // the user closed it.
            Application.ShowModalWindow(Application.MainWindow.Handle, dlg, true);
            return dlg.DialogResult;
        }

        public static bool? ShowErrorLog(ILog log)
        {
            var vm = new VmErrorList(log);
            var dlg = new Dlg_Container(new UC_ObjectListBox(vm), vm);
            Application.ShowModalWindow(Application.MainWindow.Handle, dlg, true);
            return dlg.DialogResult;
        }
    }
}
