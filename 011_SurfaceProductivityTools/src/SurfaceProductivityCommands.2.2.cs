/*
 * Runs an AutoCAD command that offsets selected feature lines in steps, using a named offset
 * style. After the license check and style load, it reads the stored settings and picks a valid
 * style name. It then prompts for feature lines, letting the user switch style, and shows a modal
 * dialog bound to a view model seeded with the current style. On OK, each selected feature line is
 * stepped with the dialog's settings and the handle of each new line is logged. Settings are
 * written back on every path past the license check, and the error log is shown only if an Error
 * entry was recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalviVex.Localization;
using SolsaTix.Modules;
using SolsaTix.Classes;
using SolsaTix.Objects;
using CysaVia;
using ZaldeRia.Objects;
using BridaLor.Views;
using CalviVex.Modules;
using Autodesk.AutoCAD.DatabaseServices;
using Settings;
using BridaLor.ViewModels;
using MELMEVEX_AppCoreResources.UI;
using LorroRen.Interfaces;
using MELMEVEX_Logger;
using static SolsaTix.Classes.AutoCAD;
using LogLevel = MELMEVEX_Logger.Enums.LogLevel;

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands
    {
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptFLStepOffsetExtended")]
        public static void FLStepOffsetExtendedCommand()
        {
            // A failed license check ends the command before anything is loaded, prompted or
            // saved.
            if (!CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            ILog log = CalviVex.Modules.Globals.Application.Logger.CreateLog();
            // The style collections are loaded before the names are gathered from
            // ExtendedFeatureLineOffsetsCollection below.
            CysaVia.StylesCollections.LoadCollections();

            SettingsCollection allSettings = appDataObject.ReadSettings(false);
            SettingsFLStepOffsetExtended userSettingsObject =
                allSettings.GetSettingsByType(typeof(SettingsFLStepOffsetExtended)) as SettingsFLStepOffsetExtended;

            // With no stored settings of this type, defaults are used and the user is told; they
            // are then saved at the end like any other settings.
            if (userSettingsObject == null)
            {
                userSettingsObject = new SettingsFLStepOffsetExtended();
                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSettingsWereEmpty);
            }

            List<string> availableStyleList = new List<string>();
            // get list of base look styles in styles collection:
            foreach (FLStepOffsetExtended_Offsets st in StylesCollections.ExtendedFeatureLineOffsetsCollection)
            {
                availableStyleList.Add(st.Name);
            }

            // check input style setting:
            string styleName = userSettingsObject.CurrentStyleName;
            // Precedence groups this as (empty | unknown) && list non-empty. An empty name, or one
            // not in the list, falls back to the first style: stored "Old" with styles [A, B]
            // becomes "A". When no styles exist, the name is left as it is.
            if (string.IsNullOrEmpty(styleName) | !availableStyleList.Contains(styleName) && availableStyleList.Count > 0)
                styleName = availableStyleList[0];

            string caption = CalviVex.Localization.PromptStrings.PromptSelectFeatureLinesToOffset;
            bool? from3D = null;
            // styleName is passed by ref together with the style list, so the prompt can hand back
            // a different style name than the one it was given.
            ObjectIdCollection selFeatureLineIdCollection = Selections.PromptForEntitiesByType<Autodesk.Civil.DatabaseServices.FeatureLine>(Active.Editor,
                caption, out from3D, ref styleName, "", availableStyleList);


            log.Add(new LogData($"User selected {selFeatureLineIdCollection.Count} feature lines", nameof(FLStepOffsetExtendedCommand),
                @"C:\Users\devuser\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandExtendedFeatureLineSteppedOffset.cs", 79));

            // Only a non-empty name replaces the stored style name, so an empty result keeps the
            // previous setting.
            if (!string.IsNullOrEmpty(styleName)) userSettingsObject.CurrentStyleName = styleName;

            if (selFeatureLineIdCollection.Count > 0)
            {
                VmFLStepOffsetExtended dataContext = new VmFLStepOffsetExtended();
                // The view model edits the current style settings, and after OK the result is read
                // back from the same property.
                dataContext.ExtendedOffsetSettings = userSettingsObject.CurrentStyle;

                Dlg_Container dialog = new Dlg_Container(new ucFLStepOffsetExtended(), dataContext);

                // The dialog is modal, so execution waits here until it closes.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dialog, true);
                if (dialog.DialogResult == true)
                {
                    // The settings are read once, so every feature line in the selection is offset
                    // with the same values.
                    FLStepOffsetExtended_Offsets offsetSettings = dataContext.ExtendedOffsetSettings;

                    log.Add(new LogData($"User exited dialog after selecting {dataContext.ExtendedOffsetSettings.Name}", nameof(FLStepOffsetExtendedCommand),
                       @"C:\Users\devuser\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandExtendedFeatureLineSteppedOffset.cs", 95));

                    foreach (ObjectId flId in selFeatureLineIdCollection)
                    {
                        FeatureLine baseFl = new FeatureLine(flId);

                        log.Add(new LogData($"Offsetting from feature line, handle: {baseFl.Handle.ToString()}", nameof(FLStepOffsetExtendedCommand),
                           @"C:\Users\devuser\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandExtendedFeatureLineSteppedOffset.cs", 101));

                        // StepOffset returns the feature lines it created; here only their handles
                        // are logged.
                        List<FeatureLine> newFeatureLineList = baseFl.StepOffset(offsetSettings);
                        foreach (FeatureLine newFl in newFeatureLineList)
                        {
                            log.Add(new LogData($"Created new feature line, handle: {newFl.Handle.ToString()}", nameof(FLStepOffsetExtendedCommand),
                           @"C:\Users\devuser\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandExtendedFeatureLineSteppedOffset.cs", 104));
                        }
                    }

                    // Only an accepted dialog stores its settings as the current style; a
                    // cancelled or closed dialog leaves them unchanged.
                    userSettingsObject.CurrentStyle = dataContext.ExtendedOffsetSettings;
                } else
                {
                    log.Add(new LogData("Dialog exited false or null", nameof(FLStepOffsetExtendedCommand),
                           @"C:\Users\devuser\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandExtendedFeatureLineSteppedOffset.cs", 111));
                }

            }
            else
                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNothingSelected);

            // This is reached after any selection or dialog outcome, so an updated style name is
            // saved even when nothing was offset.
            allSettings.ReplaceSettings(userSettingsObject);
            GenSettingsFunctions.SaveSettings(appDataObject.appData, allSettings);

            // The error dialog appears only when at least one logged entry has LogLevel.Error.
            if (log.LogData.Any(l => (l.LogLevel == LogLevel.Error)))
                DialogHelper.ShowErrorLog(log);
        }

        
    }
}
