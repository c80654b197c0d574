/*
 * Runs a ribbon button's command by sending its CommandParameter text to the active document's
 * command line. It can always execute and raises no CanExecuteChanged.
 */
using System;
using System.Windows.Input;
using System.Runtime.InteropServices;
using Autodesk.Windows;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace LanvoNo.RibbonHelpers
{
    public class CommandHandler : ICommand
    {

        [DllImport("acad.exe", EntryPoint = "acedPostCommandPrompt")]
        private static extern void acedPostCommandPrompt();

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The cast throws if the parameter is a non-null object other than a RibbonButton,
            // while a null parameter passes the cast and is skipped.
            RibbonButton btnCmd = (RibbonButton)parameter;
            if (btnCmd != null)
            {
                string menuString = string.Empty;
                string btnCmdStr = string.Empty;
                bool isMacroStringId = false;

                // Execute the command
                if ((btnCmd.CommandParameter).ToString().Contains("|"))
                {
                    // With a bar-separated parameter only the second segment is sent, so menu|LINE
                    // followed by a space sends LINE and the space, and any later segments are
                    // ignored.
                    string[] splitMenu = (btnCmd.CommandParameter).ToString().Split('|');
                    menuString = splitMenu[0];
                    btnCmdStr = splitMenu[1];
                    isMacroStringId = true;
                }
                else
                {
                    btnCmdStr = btnCmd.CommandParameter.ToString();
                }
                // The arguments activate the document, do not wrap up an inactive document, and
                // echo the command. The trailing space that Buttons appends to command names acts
                // as Enter.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(btnCmdStr, true, false, true);
            }
        }
    }
}
