/*
 * Registers four AutoCAD commands on this partial class: export profile views to DXF, export
 * surface labels to an XML file, export surface statistics label styles to XML, and extend or trim
 * feature line ends to a surface. Each command first calls Globals.FlexAppProgram.GetLicense with
 * the shared appDataObject.appData and returns at once if that reports false. The profile view
 * export reads the stored settings, hands them to the exporter, then writes them back so the
 * values persist between runs. The label export collects labels either through a dialog filtered
 * by style and surface or through a direct selection, then writes them all to one file.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;
using System.IO;
using System.Windows.Forms;
using CalviVex.Localization;
using CalviVex.Modules;
using SolsaTix.Classes;
using SolsaTix.Modules;
using SolsaTix.Objects.Labels;
using ZaldeRia.Objects;
using ZaldeRia.Modules;
using BridaLor.ViewModels;
using BridaLor.Views;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Globals = CalviVex.Modules.Globals;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using CysaVia;
namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        /// <summary>
        /// The export runs only when the drawing has at least one profile view and at least one
        /// profile. The settings are read before the run and saved after it.
        /// </summary>
        [CommandMethod("MELMEVEX_SptExportProfileViews")]
        public static void ExportProfileViewsToDxfCommand()
        {
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData) == false) { return; }

            Globals.Application.Logger.CreateLog();

            var setColl = appDataObject.ReadSettings(false);

            // If the stored collection has no settings of this type, the defaults are used, so the
            // exporter always gets a non-null settings object.
            var setLabels = setColl.GetSettingsByType(typeof(Settings.SettingsExportProfileViewsToDxf)) as Settings.SettingsExportProfileViewsToDxf;
            if (setLabels == null) { setLabels = new Settings.SettingsExportProfileViewsToDxf(); }

            // Profile views are checked before profiles, so the message names the first of the two
            // that is missing.
            if (Civil3D.ProfileViewNames(null, null).Count > 0)
            {
                if (Civil3D.ProfileNames(null, null).Count > 0)
                {
                    SolsaTix.Objects.ExportProfileViewToDxf.Execute(appDataObject.appData.AppName, setLabels);

                    // Saving happens after Execute, so whatever values the exporter leaves in
                    // setLabels are the ones persisted. The replace must come before the save, or
                    // the old values would be written.
                    setColl.ReplaceSettings(setLabels);

                    Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, setColl);
                }
                else
                {
                    AutoCAD.Active.WriteMessage(Environment.NewLine +
                        ErrorMessages.ErrorNoProfileInDrawingExitCommand);
                }
            }
            else
            {
                AutoCAD.Active.WriteMessage(Environment.NewLine +
                    ErrorMessages.ErrorNoProfileViewsInDrawingExitCommand);
            }
        }

        /// <summary>
        /// Labels come from one of two modes, Reference (a dialog listing every label style found)
        /// or Selection (picking label objects). Either mode fills labelsToExport, and only a
        /// non-empty set leads to the save dialog.
        /// </summary>
        [CommandMethod("MELMEVEX_SptExportLabels")]
        public static void ExportSurfaceLabelsCommand()
        {
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData) == false) { return; }

            // The log is kept so that a failed write can show its last entry in the error box.
            var log = Globals.Application.Logger.CreateLog();

            var includeXRef = true;

            // Surfaces from xrefs count here, so a drawing whose only surfaces are xref surfaces
            // still passes this check.
            var surfaces = Civil3D.Surfaces(includeXRef, null, null);
            if (surfaces.Count > 0)
            {
                // This set is shared by both modes. Its Count decides between the save dialog and
                // the "no labels selected" message.
                var labelsToExport = new ZaldeRia.Objects.SurfaceLabels();
                PromptKeywordOptions pco;
                PromptResult pr;
                // The loop repeats the mode prompt after Help, and after the Reference dialog is
                // closed without confirming. Every other path breaks out or returns.
                while (true)
                {
                    pco = new PromptKeywordOptions(Environment.NewLine + PromptStrings.PromptExportLabelMode +
                                                   @": ");
                    pco.Keywords.Add(Keywords.KeywordReference);
                    pco.Keywords.Add(Keywords.KeywordSelection);
                    pco.Keywords.Add(Keywords.KeywordHelp);
                    pco.Keywords.Default = Keywords.KeywordReference;
                    pco.AllowNone = false;
                    pr = AutoCAD.Active.Editor.GetKeywords(pco);

                    //Handle the prompt status
                    if (pr.Status != PromptStatus.OK) { return; }

                    //Process the results
                    if (pr.StringResult == Keywords.KeywordReference)
                    {

                        var vm = new VmExportSurfaceLabels();

                        //Surfaces
                        vm.Surfaces = Civil3D.Surfaces(false);
                        vm.IncludeXRefSurfaces = includeXRef;
                        vm.XRefSurfaces = Civil3D.Surfaces(true);

                        //Loop through surfaces and remove each from the xref surfaces
                        foreach (var iSurface in vm.Surfaces) { vm.XRefSurfaces.Remove(iSurface); }

                        //Labels
                        foreach (var res in Civil3D.Surfaces(includeXRef))
                        {
                            if (res is ISurface surface)
                            {
                                foreach (var label in surface.ContourLabelGroups) { vm.ContourLabelList.Add(label); }
                                foreach (var label in surface.ElevationLabels) { vm.ElevationLabelList.Add(label); }
                                foreach (var label in surface.SlopeLabels) { vm.SlopeLabelList.Add(label); }
                                
                                if(vm.ElevationLabelList.Count > 0) vm.SelectedSpotElevationStyle = vm.ElevationLabelList[0].Name;
                                if(vm.SlopeLabelList.Count > 0) vm.SelectedSlopeStyle = vm.SlopeLabelList[0].Name;
                                if(vm.ContourLabelList.Count > 0) vm.SelectedContourStyle = vm.ContourLabelList[0].Name;
                            }
                        }

                        // The command ends here when none of the three lists has any entry.
                        if(vm.ContourLabelList.Count == 0 & vm.ElevationLabelList.Count == 0 & vm.SlopeLabelList.Count == 0)
                        {
                            AutoCAD.Active.WriteMessage(
                                Environment.NewLine + ErrorMessages.ErrorNoLabelsInDrawingToExport);
                            return;
                        }

                        //ViewModel
                        var container = new Dlg_Container(new ucExportSurfaceLabels { DataContext = vm });

                        //Launch Window
                        var resultShowModalWindow = Application.ShowModalWindow(
                            Application.MainWindow.Handle, container, true);
                        // A dialog that is not confirmed returns to the mode prompt instead of
                        // ending the command.
                        if (resultShowModalWindow != true) { continue; }

                        // Each selected entry is matched against the lists gathered above. With no
                        // surface selected, a match is added whatever its owner. Otherwise it is
                        // added only when its Owner equals a selected surface.
                        if (vm.SelectedStyles.Count > 0)
                        {
                            foreach (var owner in vm.SelectedStyles)
                            {
                                if (owner is ISurfaceElevationLabel)
                                {
                                    foreach (var itemElev in vm.ElevationLabelList)
                                    {
                                        if (itemElev.Equals(owner))
                                        {
                                            if (vm.SelectedSurfaces.Count == 0)
                                            {
                                                // The cast requires the list items to be the
                                                // concrete label type. Anything else would throw
                                                // InvalidCastException.
                                                labelsToExport.SurfaceElevationLabels.Add((SurfaceElevationLabel)itemElev);
                                            }
                                            else
                                            {
                                                foreach (var surface in vm.SelectedSurfaces)
                                                {
                                                    if (surface.Equals(itemElev.Owner))
                                                    { labelsToExport.SurfaceElevationLabels.Add((SurfaceElevationLabel)itemElev); }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (owner is ISurfaceSlopeLabel)
                                {
                                    foreach (var itemElev in vm.SlopeLabelList)
                                    {
                                        if (itemElev.Equals(owner))
                                        {
                                            if (vm.SelectedSurfaces.Count == 0)
                                            {
                                                labelsToExport.SurfaceSlopeLabels.Add((SurfaceSlopeLabel)itemElev);
                                            }
                                            else
                                            {
                                                foreach (var surface in vm.SelectedSurfaces)
                                                {
                                                    if (surface.Equals(itemElev.Owner))
                                                    { labelsToExport.SurfaceSlopeLabels.Add((SurfaceSlopeLabel)itemElev); }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (owner is ISurfaceContourLabelGroup)
                                {
                                    // Contour groups are matched by value rather than by Equals.
                                    // Every group whose major, minor and user visibility flags and
                                    // styles all equal the selected group's is added. For example,
                                    // groups on two surfaces with identical settings are both
                                    // picked when either one is selected. The single & evaluates
                                    // every comparison.
                                    var contourLabelGroup = (ISurfaceContourLabelGroup)owner;
                                    foreach (var itemElev in vm.ContourLabelList)
                                    {
                                        if (itemElev.MajorIsVisible == contourLabelGroup.MajorIsVisible &
                                            itemElev.MajorStyle.Equals(contourLabelGroup.MajorStyle) &
                                            itemElev.MinorIsVisible == contourLabelGroup.MinorIsVisible &
                                            itemElev.MinorStyle.Equals(contourLabelGroup.MinorStyle) &
                                            itemElev.UserStyle.Equals(contourLabelGroup.UserStyle) &
                                            itemElev.UserIsVisible == contourLabelGroup.UserIsVisible)
                                        {
                                            if (vm.SelectedSurfaces.Count == 0)
                                            {
                                                labelsToExport.SurfaceContourLabelsGroup.
                                                    Add((SurfaceContourLabelGroup)itemElev);
                                            }
                                            else
                                            {
                                                foreach (var surface in vm.SelectedSurfaces)
                                                {
                                                    if (surface.Equals(itemElev.Owner))
                                                    {
                                                        labelsToExport.SurfaceContourLabelsGroup.
                                                            Add((SurfaceContourLabelGroup)itemElev);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Confirming the dialog with no style selected ends the command
                            // without a file.
                            AutoCAD.Active.WriteMessage(Environment.NewLine +
                                                        MessageStrings.MessageNoLabelsSelectedToExport);
                            return;
                        }
                    }

                    // Only Help keeps the loop going. After Reference or Selection the flow
                    // continues below.
                    if (pr.StringResult != Keywords.KeywordHelp) { break; }

                    BridaLor.DialogHelper.ShowImportExportLabelsHelp(UIStrings.LabelExportLabelHelp);
                }

                // Selection mode bypasses the dialog and takes the labels the user picks directly.
                if(pr.StringResult == Keywords.KeywordSelection)
                {
                    bool? includeXrefFromSelection = null;

                    var types = new List<Type> 
                    {
                        typeof(Autodesk.Civil.DatabaseServices.SurfaceElevationLabel),
                        typeof(Autodesk.Civil.DatabaseServices.SurfaceSlopeLabel),
                        typeof(Autodesk.Civil.DatabaseServices.SurfaceContourLabelGroup)
                    };
                    
                    // The prompt accepts only the three Civil 3D label types listed. A second
                    // prompt string is supplied for removing entities from the selection.
                    var collection = Selections.PromptForEntitiesByTypes(AutoCAD.Active.Editor,
                        PromptStrings.PromptSelectLabelsToExport + @" ", types, out includeXrefFromSelection, PromptStrings.PromptRemoveLabelsFromSelection + @" ");
                    
                    if (collection.Count > 0)
                    {
                        // Each object is classified by exact equality of its runtime class. An
                        // object of a derived class would match none of the three and would be
                        // skipped.
                        AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (tr) =>
                        {
                    
                            foreach (ObjectId selected in collection)
                            {
                                if (selected.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.SurfaceElevationLabel))) { labelsToExport.SurfaceElevationLabels.Add(new SurfaceElevationLabel(selected)); }
                                if (selected.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.SurfaceSlopeLabel))) { labelsToExport.SurfaceSlopeLabels.Add(new SurfaceSlopeLabel(selected)); }
                                if (selected.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.SurfaceContourLabelGroup))) { labelsToExport.SurfaceContourLabelsGroup.Add(new SurfaceContourLabelGroup(selected)); }
                            }

                        });
                    }
                    else { AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageNoLabelsSelectedToExport); }
                }

                // If our options are okay, we write the labelsToExport file
                if (labelsToExport.Count > 0)
                {
                    // The save dialog opens in the folder of the active drawing, taken from the
                    // document's full path.
                    var docDir = Path.GetDirectoryName(AutoCAD.Active.Document.Name);

                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                    saveFileDialog1.Title = UIStrings.WindowTitleExportSurfaceLabelFile;
                    saveFileDialog1.InitialDirectory = docDir;
                    saveFileDialog1.Filter = UIStrings.FileSelectionFilterXMLFiles;
                    // SaveFileDialog filter indices start at 1, so this preselects the second
                    // entry of the filter string.
                    saveFileDialog1.FilterIndex = 2;
                    saveFileDialog1.FileName = "ExportLabels.xml";

                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        // WriteLabelFile reports success as a bool. On false, the error box shows
                        // the last log entry, or an empty string when the log is empty.
                        if (ZaldeRia.Modules.SurfaceLabels.WriteLabelFile(saveFileDialog1.FileName, labelsToExport))
                        {
                            // The singular or plural format is chosen by the count. For example, 3
                            // labels use the multiple-output format with 3 and the chosen path.
                            var snapShotMessage = string.Format(labelsToExport.Count == 1 ? MessageStrings.MessageExportLabelSingleOutput : 
                                                    MessageStrings.MessageExportLabelMultipleOutput,
                                labelsToExport.Count, saveFileDialog1.FileName);
                            UiUtility.ShowMessageBoxInfo(MessageStrings.MessageExportLabelComplete, snapShotMessage, "", null);
                        }
                        else
                        {
                            UiUtility.ShowMessageBoxError(ErrorMessages.ErrorWritingExportFile,
                                string.Format(ErrorMessages.ErrorWritingFileWithName, saveFileDialog1.FileName),
                                log.LogData.Count > 0 ? log.Last.Contents : "", null);
                        }
                    }
                }
                else { AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageNoLabelsSelectedToExport); }
            }
            else { AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand); }
        }

        /// <summary>
        /// Exports the surface statistics label styles held by StylesCollections to an XML file. No
        /// log is created and no settings are read.
        /// </summary>
        [CommandMethod("MELMEVEX_ExportSurfaceStatisticsStyles")]
        public static void ExportSurfaceStatisticsStylesCommand()
        {
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData) == false) { return; }

            var docDir = Path.GetDirectoryName(AutoCAD.Active.Document.Name);

            SaveFileDialog saveFileDialog1 = new SaveFileDialog
            {
                Title = UIStrings.WindowTitleExportSurfaceLabelFile,
                InitialDirectory = docDir,
                Filter = UIStrings.FileSelectionFilterXMLFiles,
                FilterIndex = 2,
                FileName = "ExportSurfStatLabels.xml",
            };

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                var fullPath = saveFileDialog1.FileName;

                // SaveFileDialog asks about overwriting by default, so this command-line question
                // comes in addition to the dialog's own check.
                if (File.Exists(fullPath))
                {
                    PromptKeywordOptions pko = new PromptKeywordOptions(Environment.NewLine +
                        @"File already exists. Do you want to overwrite it?")
                        {
                            Keywords =
                            {
                                "Yes",
                                "No"
                            }
                        };
                    pko.Keywords.Default = "No";
                    var resultKeywords = AutoCAD.Active.Editor.GetKeywords(pko);
                    // Because the default is No, pressing Enter cancels, just as Escape and an
                    // explicit No do.
                    if(resultKeywords.Status != PromptStatus.OK || resultKeywords.StringResult == "No") { AutoCAD.Active.WriteMessage(Environment.NewLine + "Export cancelled."); return; }
                }

                AutoCAD.Active.WriteMessage(Environment.NewLine + "Exporting Surface Statistics Label Styles.");
                // The && short-circuits, so the export is attempted only after the writable check
                // passes. A failure of either step prints no message.
                if (MELMEVEX_AppCoreResources.Core.Utility.IsDirectoryWritable(fullPath) && StylesCollections.SurfaceStatisticLabels.ExportAsXML(fullPath))
                {
                    AutoCAD.Active.WriteMessage(Environment.NewLine + "File exported.");
                }
            }
        }


        [CommandMethod("MELMEVEX_SptExtendTrimFeatureLineToSurface")]
        public void ExtendTrimFeatureLineToSurfaceCommand()
        {
            // Feature lines are picked one at a time, each near the end to move, until Enter or
            // Escape.
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData) == false) { return; }

            Globals.Application.Logger.CreateLog();

            // The command stops here when the drawing reports no surface ids.
            if (Civil3D.Active.SurfaceIds.Count <= 0)
            {
                AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
            }
            else
            {
                // pickedPoint and useDialog are passed by ref to every prompt. The point returned
                // by the feature line prompt is the one handed to ExtendTrimToSurface to pick the
                // end to change.
                bool? useDialog = false;
                Point3d pickedPoint = default;
                // Cancelling the surface prompt leaves surfaceId null, so the loop below never
                // runs.
                ObjectId surfaceId = Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.Surface>(AutoCAD.Active.Editor,
                    PromptStrings.PromptSelectSurfaceSingle, ref pickedPoint, ref useDialog);
                // Feature lines are picked one at a time, each near the end to move, until Enter or Escape.
                while (!surfaceId.IsNull)
                {
                    ObjectId featureLineId = Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.FeatureLine>(AutoCAD.Active.Editor,
                        PromptStrings.PromptSelectFeatureLineEndToExtendTrim, ref pickedPoint, ref useDialog);
                    if (featureLineId.IsNull)
                        break;
                    // A false result only prints a message. The loop then asks for the next
                    // feature line against the same surface.
                    if (!new SolsaTix.Objects.FeatureLine(featureLineId).ExtendTrimToSurface(new SolsaTix.Objects.Surface(surfaceId), pickedPoint))
                        AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageFeatureLineDoesNotMeetSurface);
                }
            }

        }

    }
}
