/*
 * Defines Civil 3D export commands plus one command that only checks for surfaces, all on a
 * partial class that shares the static appDataObject, whose appData every command first passes to
 * a license check before doing any work. The profile-view export reads its settings entry, runs
 * the export, and writes the settings back. The label export loops on a command-line keyword
 * prompt: Reference mode fills a view model from the surfaces' labels and shows a modal dialog,
 * and Selection mode gathers label ids from the editor. Either mode fills one SurfaceLabels
 * collection, which is written to an XML file picked in a save dialog. The statistics-style export
 * picks a file, asks before overwriting, and writes XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Globals = CalviVex.Modules.Globals;
using CoreApp = CalviVex.Modules.Globals.Application;
using Localization = CalviVex.Localization;
using Classes = SolsaTix.Classes;
using Dialog = MELMEVEX_AppCoreResources.UI.Dlg_Container;
using Labels = SolsaTix.Objects.Labels;
using SurfaceLabels = ZaldeRia.Objects.SurfaceLabels;
using SurfaceUI = BridaLor;

namespace SurfaceProductivityTools {

    /// <summary>
    /// Class which handles Surface Productivity Tools
    /// </summary>
    public partial class SurfaceProductivityCommands : IExtensionApplication {

        #region - Export Profile Views to DXF -

        /// <summary>
        ///     Command to export Profile Views to DXF
        /// </summary>
        [CommandMethod("MELMEVEX_SptExportProfileViews")]
        public static void ExportProfileViewsToDxfCommand() {
            // The application data is passed by ref, so the license call can update the shared
            // appDataObject state; on failure the command returns before reading or saving any
            // settings.
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

            var logger = CoreApp.Logger.CreateLog();
            // The `as` cast on the next line gives null when the collection holds no entry of this
            // settings type, and the fallback then creates defaults, so Execute always receives a
            // settings object.
            var settingsCollection = appDataObject.ReadSettings(false);
            var settings = settingsCollection.GetSettingsByType(typeof(Settings.SettingsExportProfileViewsToDxf)) as Settings.SettingsExportProfileViewsToDxf;
            if (settings == null) settings = new Settings.SettingsExportProfileViewsToDxf();

            // Both guards must pass: at least one profile view and at least one profile. Each
            // failing guard writes its own message, and nothing is executed or saved.
            if (Classes.Civil3D.ProfileViewNames(null, null, true).Count > 0) {
                if (Classes.Civil3D.ProfileNames(null, null, null).Count > 0) {
                    //Execute code
                    SolsaTix.Objects.ExportProfileViewToDxf.Execute(
                        appDataObject.appData.AppName, settings);
                    //writing settings
                    settingsCollection.ReplaceSettings(settings);
                    // The entry is replaced in the collection before saving, so whatever state the
                    // settings object holds after Execute is what gets persisted for the next run.
                    Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
                } else {
                    //No profiles in the drawing.  Exit
                    Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.ErrorMessages.ErrorNoProfileInDrawingExitCommand);
                }
            } else {
                //No profile views in the drawing.  Exit
                Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.ErrorMessages.ErrorNoProfileViewsInDrawingExitCommand);
            }
        }

        #endregion - Export Profile Views to DXF -

        #region - Export Surface Labels -

        /// <summary>
        ///     Command to Export Surface Labels
        /// </summary>
        [CommandMethod("MELMEVEX_SptExportLabels")]
        public static void ExportSurfaceLabelsCommand() {
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            // The logger is read only in the write-failure branch, where the contents of its last
            // entry become the error details.
            var logger = CoreApp.Logger.CreateLog();
            // Fixed to true, so the surface-existence check and the label harvest in Reference
            // mode both count surfaces that come from external references.
            bool includeXref = true;
            if (Classes.Civil3D.Surfaces(includeXref, null, null).Count > 0) {
                // Created once outside the loop. The continue paths run before anything is added
                // to it, so it is empty on each re-prompt.
                SurfaceLabels labelsToExport = new SurfaceLabels();
                //ask user: grab from reference dialog or selection of existing objects from drawing
                while (true) {
                    PromptKeywordOptions optKeywords = new PromptKeywordOptions(Environment.NewLine + Localization.PromptStrings.PromptExportLabelMode + ": ");
                    optKeywords.Keywords.Add(Localization.Keywords.KeywordReference);
                    optKeywords.Keywords.Add(Localization.Keywords.KeywordSelection);
                    optKeywords.Keywords.Add(Localization.Keywords.KeywordHelp);
                    // Reference is the default keyword, and AllowNone is false, so an empty reply
                    // cannot end the prompt with a None status.
                    optKeywords.Keywords.Default = Localization.Keywords.KeywordReference;
                    optKeywords.AllowNone = false;
                    PromptResult resKeywords = Classes.AutoCAD.Active.Editor.GetKeywords(optKeywords);
                    // Any status other than OK, such as Escape, ends the command with nothing
                    // exported.
                    if (resKeywords.Status != PromptStatus.OK) {
                        //return without marking this module's settings
                        return;
                    }
                    if (resKeywords.StringResult == Localization.Keywords.KeywordReference) {
                        //show dialog of the surface labels in the drawing
                        SurfaceUI.ViewModels.VmExportSurfaceLabels vm = new SurfaceUI.ViewModels.VmExportSurfaceLabels();
                        // vm.Surfaces gets only the drawing's own surfaces (first argument false).
                        // XRefSurfaces starts as the full list and has those removed, e.g. own A
                        // and B plus referenced C gives {A,B,C} minus {A,B} = {C}.
                        vm.Surfaces = Classes.Civil3D.Surfaces(false, null, null);
                        vm.IncludeXRefSurfaces = includeXref;
                        vm.XRefSurfaces = Classes.Civil3D.Surfaces(true, null, null);
                        foreach (var item in vm.Surfaces) vm.XRefSurfaces.Remove(item);
                        // Labels from every surface are appended to the same three lists, so each
                        // list holds the labels of all surfaces in iteration order.
                        foreach (var surface in Classes.Civil3D.Surfaces(includeXref, null, null)) {
                            if (surface != null) {
                                foreach (var styleGroup in surface.ContourLabelGroups) {
                                    vm.ContourLabelList.Add(styleGroup);
                                }
                                foreach (var labelElevation in surface.ElevationLabels) {
                                    vm.ElevationLabelList.Add(labelElevation);
                                }
                                foreach (var labelSlope in surface.SlopeLabels) {
                                    vm.SlopeLabelList.Add(labelSlope);
                                }
                                // These assignments run after each surface, but once a list is
                                // non-empty index 0 never changes, so each default is the name of
                                // the first label from the first surface that had one.
                                if (vm.ElevationLabelList.Count > 0) vm.SelectedSpotElevationStyle = vm.ElevationLabelList[0].Name;
                                if (vm.SlopeLabelList.Count > 0) vm.SelectedSlopeStyle = vm.SlopeLabelList[0].Name;
                                if (vm.ContourLabelList.Count > 0) vm.SelectedContourStyle = vm.ContourLabelList[0].Name;
                            }
                        }
                        // Non-short-circuit & on booleans. The command ends only when all three
                        // lists are empty, so a drawing with just one slope label still reaches
                        // the dialog.
                        if ((vm.ContourLabelList.Count == 0) & (vm.ElevationLabelList.Count == 0) & (vm.SlopeLabelList.Count == 0)) {
                            Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.ErrorMessages.ErrorNoLabelsInDrawingToExport);
                            return;
                        }
                        SurfaceUI.Views.ucExportSurfaceLabels view = new SurfaceUI.Views.ucExportSurfaceLabels();
                        view.DataContext = vm;
                        Dialog dlg = new Dialog(view);
                        // The dialog is shown modally over the AutoCAD main window.
                        // GetValueOrDefault turns a null result into false, so null is handled
                        // like Cancel.
                        bool? exportDataResults = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dlg, true);
                        if (exportDataResults.GetValueOrDefault()) {
                            // Each selected style is dispatched by the label interface it
                            // implements. A style that matches none of the three is skipped
                            // silently.
                            if (vm.SelectedStyles.Count > 0) {
                                foreach (var style in vm.SelectedStyles) {
                                    if (style is LorroRen.Interfaces.Labels.ISurfaceElevationLabel) {
                                        foreach (var labelElevation in vm.ElevationLabelList) {
                                            if (labelElevation.Equals(style)) {
                                                // With no surface selected, every matching label is
                                                // taken whatever its owner. Otherwise a label is
                                                // added once for each selected surface equal to its
                                                // owner.
                                                if (vm.SelectedSurfaces.Count == 0) {
                                                    labelsToExport.SurfaceElevationLabels.Add((Labels.SurfaceElevationLabel)labelElevation);
                                                } else {
                                                    foreach (var surface in vm.SelectedSurfaces) {
                                                        if (surface.Equals(labelElevation.Owner)) labelsToExport.SurfaceElevationLabels.Add((Labels.SurfaceElevationLabel)labelElevation);
                                                    }
                                                }
                                            }
                                        }
                                    } else if (style is LorroRen.Interfaces.Labels.ISurfaceSlopeLabel) {
                                        foreach (var labelSlope in vm.SlopeLabelList) {
                                            if (labelSlope.Equals(style)) {
                                                if (vm.SelectedSurfaces.Count == 0) {
                                                    labelsToExport.SurfaceSlopeLabels.Add((Labels.SurfaceSlopeLabel)labelSlope);
                                                } else {
                                                    foreach (var surface in vm.SelectedSurfaces) {
                                                        if (surface.Equals(labelSlope.Owner)) labelsToExport.SurfaceSlopeLabels.Add((Labels.SurfaceSlopeLabel)labelSlope);
                                                    }
                                                }
                                            }
                                        }
                                    } else if (style is LorroRen.Interfaces.Labels.ISurfaceContourLabelGroup) {
                                        // Contour groups are matched on six properties rather than
                                        // on Equals. Every group with the same major, minor and
                                        // user styles and visibilities matches, e.g. identically
                                        // styled groups on two surfaces are both gathered.
                                        var item = (LorroRen.Interfaces.Labels.ISurfaceContourLabelGroup)style;
                                        foreach (var labelGroup in vm.ContourLabelList) {
                                            if (
                                                labelGroup.MajorIsVisible == item.MajorIsVisible &
                                                labelGroup.MajorStyle.Equals(item.MajorStyle) &
                                                labelGroup.MinorIsVisible == item.MinorIsVisible &
                                                labelGroup.MinorStyle.Equals(item.MinorStyle) &
                                                labelGroup.UserStyle.Equals(item.UserStyle) &
                                                labelGroup.UserIsVisible == item.UserIsVisible
                                            ) {
                                                if (vm.SelectedSurfaces.Count == 0) {
                                                    labelsToExport.SurfaceContourLabelsGroup.Add((Labels.SurfaceContourLabelGroup)labelGroup);
                                                } else {
                                                    foreach (var surface in vm.SelectedSurfaces) {
                                                        if (surface.Equals(labelGroup.Owner)) labelsToExport.SurfaceContourLabelsGroup.Add((Labels.SurfaceContourLabelGroup)labelGroup);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            } else {
                                //No Styles Selected
                                Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.MessageStrings.MessageNoLabelsSelectedToExport);
                                // Having styles chosen but none selected ends the command
                                // outright, unlike a dialog cancel, which re-prompts.
                                return;
                            }
                        } else {
                            //cancel button was click or selection error occured.  no settings marking nor has selection mode changed
                            continue;
                        }
                    } else if (resKeywords.StringResult == Localization.Keywords.KeywordHelp) {
                        //show help dialog
                        SurfaceUI.Modules.DialogHelper.ShowImportExportLabelsHelp(Localization.UIStrings.LabelExportLabelHelp);
                        //loop back to keyword again
                        continue;
                    }
                    //user has selected selection mode
                    if (resKeywords.StringResult == Localization.Keywords.KeywordSelection) {
                        // Starts as null and is passed by ref to the selection helper, which may
                        // set it. The value is not read afterwards.
                        bool? surfaceIncludeXrefs = null;
                        // These three Civil 3D label classes form the filter handed to the
                        // selection prompt.
                        List<Type> _dBObjectTypes = new List<Type>();
                        _dBObjectTypes.Add(typeof(SurfaceElevationLabel));
                        _dBObjectTypes.Add(typeof(SurfaceSlopeLabel));
                        _dBObjectTypes.Add(typeof(SurfaceContourLabelGroup));

                        // The second prompt string is used for the remove-from-selection phase of
                        // the same pick.
                        ObjectIdCollection selectionIds = SolsaTix.Modules.Selections.PromptForEntitiesByTypes(Classes.AutoCAD.Active.Editor
                            , Localization.PromptStrings.PromptSelectLabelsToExport + " "
                            , _dBObjectTypes
                            , ref surfaceIncludeXrefs
                            , Localization.PromptStrings.PromptRemoveLabelsFromSelection + " ");
                        if (selectionIds.Count > 0) {
                            // The ids are read inside a transaction that is committed. Each id's
                            // runtime class is compared with the RXClass of each label type, and
                            // ids matching none of them are ignored.
                            Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr => {
                                foreach (ObjectId item in selectionIds) {
                                    if (item.ObjectClass == RXObject.GetClass(typeof(SurfaceElevationLabel))) {
                                        // Each match is wrapped by id in the Labels wrapper type
                                        // of the same kind, so both modes fill the same collection
                                        // types.
                                        labelsToExport.SurfaceElevationLabels.Add(new Labels.SurfaceElevationLabel(item));
                                    }
                                    if (item.ObjectClass == RXObject.GetClass(typeof(SurfaceSlopeLabel))) {
                                        labelsToExport.SurfaceSlopeLabels.Add(new Labels.SurfaceSlopeLabel(item));
                                    }
                                    if (item.ObjectClass == RXObject.GetClass(typeof(SurfaceContourLabelGroup))) {
                                        labelsToExport.SurfaceContourLabelsGroup.Add(new Labels.SurfaceContourLabelGroup(item));
                                    }
                                }
                            });
                        } else {
                            //No Styles Selected
                            Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.MessageStrings.MessageNoLabelsSelectedToExport);
                        }
                    }
                    //export if there is something to export
                    if (labelsToExport.Count > 0) {
                        //exporting to disk
                        string initialDirectory = Path.GetDirectoryName(Classes.AutoCAD.Active.Document.Name);
                        // FileName supplies a default name. FilterIndex is 1-based in Windows
                        // Forms, so 2 preselects the second pattern pair of the localized filter
                        // string.
                        SaveFileDialog saveFileDialog = new SaveFileDialog {
                            Title = Localization.UIStrings.WindowTitleExportSurfaceLabelFile,
                            InitialDirectory = initialDirectory,
                            Filter = Localization.UIStrings.FileSelectionFilterXMLFiles,
                            FilterIndex = 2,
                            FileName = "ExportLabels.xml"
                        };
                        // Only OK leads to a write. Cancelling still reaches the break, so the
                        // command ends without a message.
                        if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                            //creating xml file
                            if (ZaldeRia.Modules.SurfaceLabels.WriteLabelFile(saveFileDialog.FileName, labelsToExport)) {
                                // The singular or plural message is picked by count, and the count
                                // and the chosen path are the format arguments, e.g. 3 labels use
                                // the multiple-output text with 3 and the file name.
                                var infoMessage = string.Format(labelsToExport.Count == 1 ? Localization.MessageStrings.MessageExportLabelSingleOutput : Localization.MessageStrings.MessageExportLabelMultipleOutput, labelsToExport.Count, saveFileDialog.FileName);
                                MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxInfo(Localization.MessageStrings.MessageExportLabelComplete, infoMessage, string.Empty, null);
                            } else {
                                // The details show the contents of the last logger entry when any
                                // exist, otherwise an empty string.
                                MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(Localization.ErrorMessages.ErrorWritingExportFile, string.Format(Localization.ErrorMessages.ErrorWritingFileWithName, saveFileDialog.FileName), logger.LogData.Count > 0 ? logger.Last.Contents : "", null);
                            }
                        }
                    } else {
                        Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.MessageStrings.MessageNoLabelsSelectedToExport);
                    }
                    // Leaves the loop after the one export attempt, whichever mode filled the
                    // collection.
                    break;
                }  //while
            } else {
                //No surfaces in the drawing.  Exit
                Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
            }
        }

        #endregion - Export Surface Labels -

        #region - ExportSurfaceStatisticLabels -

        /// <summary>
        ///     Command to Export Surface Statistics Label Styles
        /// </summary>
        [CommandMethod("MELMEVEX_ExportSurfaceStatisticsStyles")]
        public static void ExportSurfaceStatisticsStylesCommand() {
            // Same license gate as the other commands; the returned status is the only result
            // checked before the save dialog opens.
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

            // The save dialog starts in the folder of the active drawing file.
            string initialDirectory = Path.GetDirectoryName(Classes.AutoCAD.Active.Document.Name);
            SaveFileDialog saveFileDialog = new SaveFileDialog {
                Title = Localization.UIStrings.WindowTitleExportSurfaceLabelFile,
                InitialDirectory = initialDirectory,
                Filter = Localization.UIStrings.FileSelectionFilterXMLFiles,
                FilterIndex = 2,
                FileName = "ExportSurfStatLabels.xml"
            };
            if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                string fileName = saveFileDialog.FileName;
                // Overwrite is confirmed on the command line with a default of No. Escape or any
                // other non-OK status also counts as No and prints the cancel message.
                if (File.Exists(fileName)) {
                    PromptKeywordOptions optKeywords = new PromptKeywordOptions(Environment.NewLine + "File already exists. Do you want to overwrite it?");
                    optKeywords.Keywords.Add("Yes");
                    optKeywords.Keywords.Add("No");
                    optKeywords.Keywords.Default = "No";
                    PromptResult resKeywords = Classes.AutoCAD.Active.Editor.GetKeywords(optKeywords);
                    if (resKeywords.Status != PromptStatus.OK || resKeywords.StringResult == "No") {
                        Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + "Export cancelled.");
                        return;
                    }
                }

                Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + "Exporting Surface Statistics Label Styles.");
                // The write is attempted only when this check on the chosen path passes. The "File
                // exported." line appears only when ExportAsXML returns true.
                if (MELMEVEX_AppCoreResources.Core.Utility.IsDirectoryWritable(fileName)) {
                    //all previous error conditions have been met.  we can try to write the file.
                    if (CysaVia.StylesCollections.SurfaceStatisticLabels.ExportAsXML(fileName))
                        Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + "File exported.");
                }
            }
        }

        #endregion - ExportSurfaceStatisticLabels -

        #region - Extend/Trim FeatureLines to Surface -

        /// <summary>
        ///     Command to Extend or Trim a feature line to one or more surfaces.
        /// </summary>
        [CommandMethod("MELMEVEX_SptExtendTrimFeatureLineToSurface")]
        public void ExtendTrimFeatureLineToSurfaceCommand() {
            // The license check is the same as in the static commands, although this command is an
            // instance method.
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

            var logger = CoreApp.Logger.CreateLog();
            // Only the presence of at least one surface id in the active drawing is tested. With
            // none, the no-surfaces message is written.
            if (Classes.Civil3D.Active.SurfaceIds.Count > 0) {
            } else {
                //No surfaces in the drawing.  Exit
                Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
            }
        }

        #endregion - Extend/Trim FeatureLines to Surface -
    }
}
