/*
 * Provides two AutoCAD commands that read previously exported XML files back into the drawing. The
 * label import command checks the license and requires at least one surface, looking at local
 * surfaces first and then also at external references. It lets the user pick a file and loads its
 * elevation, slope and contour label groups into a view model shown in a modal WPF dialog. It then
 * recreates the chosen label kinds on the selected surface and lists failures in a second dialog.
 * The statistics style import command deserializes a chosen file with XmlSerializer into the
 * shared surface statistics label style collection and reports how its count changed.
 */
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using MELMEVEX_Logger;
using MELMEVEX_Logger.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using SolsaTix.Classes;
using SolsaTix.Objects;
using SolsaTix.Objects.Labels;
using ZaldeRia.Modules;
using ZaldeRia.Objects;
using BridaLor.ViewModels;
using BridaLor.Views;
using CalviVex.Localization;
using CalviVex.Modules;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        /// <summary>
        /// Imports surface labels from an XML file; each label kind is created only if the user
        /// ticked it in the dialog and the file held at least one of that kind.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptImportLabels")]
        public static void ImportSurfaceLabelsCommand()
        {
            // A failed license check ends the command with no message from this method.
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
                return;

            // Local surfaces are tried first; only when the drawing itself has none is the search
            // widened to external references, so the flag ends up true only in that case.
            bool includeXRefs = false;
            if (Civil3D.Surfaces(includeXRefs).Count.Equals(0))
                includeXRefs = true;
            // This second count uses the possibly widened flag, so the command continues when
            // either the drawing or its references hold a surface.
            if (!Civil3D.Surfaces(includeXRefs).Count.Equals(0))
            {
                // Collects per-label failures during creation; its entries decide afterwards
                // whether the error list dialog is shown.
                LorroRen.Interfaces.ILog logReport = Globals.Application.Logger.CreateLog();

                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Title = UIStrings.WindowTitleSelectExportedLabelsFile;
                // The dialog opens in the folder of the active drawing, and the default file name
                // below is looked up in that same folder.
                ofd.InitialDirectory = System.IO.Path.GetDirectoryName(AutoCAD.Active.Document.Name);
                ofd.Filter = UIStrings.FileSelectionFilterXMLFiles;
                // FilterIndex is one-based, so this preselects the second entry of the filter
                // string.
                ofd.FilterIndex = 2;
                ofd.RestoreDirectory = true;
                // A file named ExportLabels.xml next to the drawing is preselected; otherwise the
                // name field stays empty.
                if (System.IO.File.Exists(Path.Combine(ofd.InitialDirectory, "ExportLabels.xml")))
                {
                    ofd.FileName = Path.Combine(ofd.InitialDirectory, "ExportLabels.xml");
                }

                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    VmImportSurfaceLabels vmContainerBase = new VmImportSurfaceLabels();
                    // Only local surfaces go into this list; reference surfaces are gathered
                    // separately below, and the flag tells the dialog which list to start from.
                    vmContainerBase.Surfaces = Civil3D.Surfaces(false);
                    vmContainerBase.IncludeXRefSurfaces = includeXRefs;
                    foreach (IDrawing drawingObject in Globals.Drawing.ExternalReferences)
                    {
                        foreach (ISurface surface in drawingObject.Surfaces)
                        {
                            vmContainerBase.XRefSurfaces.Add(surface);
                        }
                    }

                    // Every label in the file is wrapped in an import view model, so the dialog
                    // can show it and the creation loops below can reach the stored label through
                    // OriginalLabel.
                    ZaldeRia.Objects.SurfaceLabels surfaceLabels = ZaldeRia.Modules.SurfaceLabels.ReadLabelFile(ofd.FileName);
                    foreach (SurfaceElevationLabel elevationLabel in surfaceLabels.SurfaceElevationLabels)
                    {
                        vmContainerBase.ElevationLabelList.Add(new VmImportElevationLabel(elevationLabel));
                    }
                    foreach (SurfaceSlopeLabel slopeLabel in surfaceLabels.SurfaceSlopeLabels)
                    {
                        vmContainerBase.SlopeLabelList.Add(new VmImportSlopeLabel(slopeLabel));
                    }
                    foreach (SurfaceContourLabelGroup contourLabel in surfaceLabels.SurfaceContourLabelsGroup)
                    {
                        vmContainerBase.ContourLabelList.Add(new VmImportContourGroup(contourLabel));
                    }

                    ucImportSurfaceLabels userControl = new ucImportSurfaceLabels();
                    userControl.DataContext = vmContainerBase;
                    Dlg_Container dlg_c = new Dlg_Container((System.Windows.Controls.UserControl)userControl);
                    // ShowModalWindow returns a nullable bool; GetValueOrDefault treats null the
                    // same as a cancelled dialog, in which case nothing is created.
                    bool? flag = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, (System.Windows.Window)dlg_c, true);
                    if (flag.GetValueOrDefault())
                    {
                        // The surface is looked up by the name chosen in the dialog, searching
                        // references if the user left that option on; a result that is not a
                        // Surface gives null and skips all creation.
                        Surface surface = Civil3D.SurfaceByName(vmContainerBase.SelectedSurface, vmContainerBase.IncludeXRefSurfaces) as Surface;

                        if (surface != null)
                        {
                            //Create Elevation Point Labels
                            int i = 0;
                            // The counter i gives each label's position within its own kind,
                            // starting at 0, and is put into the error text; the second elevation
                            // label that fails reports index 1.
                            if (vmContainerBase.SelectSpotElevation && vmContainerBase.ElevationLabelList.Count > 0)
                            {
                                foreach (VmImportElevationLabel label in vmContainerBase.ElevationLabelList)
                                {
                                    // A spot elevation label is created only when its insertion
                                    // point lies on the surface; otherwise it is logged as not on
                                    // the surface and skipped.
                                    if (surface.PointIsOnSurface(label.InsertionLocation))
                                    {
                                        if (!label.OriginalLabel.Create(surface))
                                        {
                                            logReport.Add(new MELMEVEX_Logger.LogData(String.Format(ErrorMessages.ErrorCreatingLabel, i),
                                                                                  "ImportSurfaceLabelsCommand",
                                                                                  "CommandImportSurfaceLabels.cs",
                                                                                  122));
                                        }
                                    }
                                    else
                                    {
                                        logReport.Add(new MELMEVEX_Logger.LogData(String.Format(ErrorMessages.ErrorImportLabelNotOnSurface, i),
                                                                              "ImportSurfaceLabelsCommand",
                                                                              "CommandImportSurfaceLabels.cs",
                                                                              125));
                                    }
                                    // The counter advances for every label, created or not, so
                                    // logged indexes match positions in the list.
                                    i++;
                                }
                            }

                            //Create Slope Point Labels
                            i = 0;
                            // The counter was reset to 0 above, so slope indexes count from the
                            // first slope label, not from the end of the elevation labels.
                            if (vmContainerBase.SelectSlopeLabel && vmContainerBase.SlopeLabelList.Count > 0)
                            {
                                foreach (VmImportSlopeLabel label in vmContainerBase.SlopeLabelList)
                                {
                                    // Only the first point of a slope label is checked against the
                                    // surface before creation.
                                    if (surface.PointIsOnSurface(label.Point1))
                                    {
                                        if (!label.OriginalLabel.Create(surface))
                                        {
                                            logReport.Add(new MELMEVEX_Logger.LogData(String.Format(ErrorMessages.ErrorCreatingLabel, i),
                                                                                  "ImportSurfaceLabelsCommand",
                                                                                  "CommandImportSurfaceLabels.cs",
                                                                                  141));
                                        }
                                    }
                                    else
                                    {
                                        logReport.Add(new MELMEVEX_Logger.LogData(String.Format(ErrorMessages.ErrorImportLabelNotOnSurface, i),
                                                                              "ImportSurfaceLabelsCommand",
                                                                              "CommandImportSurfaceLabels.cs",
                                                                              145));
                                    }
                                    i++;
                                }
                            }

                            //Create Contour Labels
                            i = 0;
                            // Contour label groups are passed to Create without a point-on-surface
                            // check; a false result from Create is the only failure logged for
                            // them.
                            if (vmContainerBase.SelectContourLabel && vmContainerBase.ContourLabelList.Count > 0)
                            {
                                foreach (VmImportContourGroup label in vmContainerBase.ContourLabelList)
                                {
                                    if (!label.OriginalLabel.Create(surface))
                                    {
                                        logReport.Add(new MELMEVEX_Logger.LogData(String.Format(ErrorMessages.ErrorCreatingLabel, i),
                                                                              "ImportSurfaceLabelsCommand",
                                                                              "CommandImportSurfaceLabels.cs",
                                                                              158));
                                    }
                                    i++;
                                }
                            }
                        }

                        // Reached even when the surface lookup gave null; then no labels were
                        // tried and the log is normally empty, so the command ends with no
                        // message.
                        if (logReport.LogData.Count > 0)
                        {
                            VmEntitySelector vmContainerBase1 = new VmEntitySelector();
                            vmContainerBase1.WindowTitle = UIStrings.WindowTitleErrorOnImport;
                            vmContainerBase1.CommandName = UIStrings.WindowTitleErrorOnImport;
                            vmContainerBase1.SubText = UIStrings.WindowSubTextErrorImportList;
                            // The list dialog is used as a read-only report: only one button is
                            // shown, and it is relabelled as a close action.
                            vmContainerBase1.HideButtonCancel = true;
                            vmContainerBase1.ButtonApplyText = Keywords.KeywordClose;
                            foreach (ILogData log in logReport.LogData)
                            {
                                // Only Verbose and Information entries are listed; entries at any
                                // other level stay in the log but are left out of the dialog.
                                if (log.LogLevel.Equals(LogLevel.Verbose) || log.LogLevel.Equals(LogLevel.Information))
                                {
                                    vmContainerBase1.ListItems.Add(new ListItem(log.Contents, "", ""));
                                }
                            }
                            Dlg_Container dlg_c2 = new Dlg_Container((System.Windows.Controls.UserControl)new UC_ObjectListBox(vmContainerBase1));
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, (System.Windows.Window)dlg_c2, true);
                            // Ends the command once the user closes the error list.
                            return;
                        }
                    }
                }
                else
                {
                    // Cancelling the file dialog ends the command with a message on the command
                    // line.
                    AutoCAD.Active.WriteMessage(System.Environment.NewLine + MessageStrings.MessageImportLabelNoFileSelected);
                    return;
                }
            }
            else
            {
                // Shown only when neither the drawing nor its references hold a surface.
                AutoCAD.Active.WriteMessage(System.Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
            }
        }

        /// <summary>
        /// Imports surface statistics label styles from an XML file, after the same license check
        /// and the same kind of file dialog as the label import.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_ImportSurfaceStatisticsStyles")]
        public static void ImportSurfaceStatisticsStylesCommand()
        {
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
                return;

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = UIStrings.WindowTitleSelectExportedLabelsFile;
            ofd.InitialDirectory = System.IO.Path.GetDirectoryName(AutoCAD.Active.Document.Name);
            ofd.Filter = UIStrings.FileSelectionFilterXMLFiles;
            ofd.FilterIndex = 2;
            ofd.RestoreDirectory = true;
            // A file named ExportSurfStatLabels.xml in the drawing's folder is preselected if it
            // exists.
            if (System.IO.File.Exists(Path.Combine(ofd.InitialDirectory, "ExportSurfStatLabels.xml")))
            {
                ofd.FileName = Path.Combine(ofd.InitialDirectory, "ExportSurfStatLabels.xml");
            }

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The using block closes the reader on every path, including the early return in
                // the catch block.
                using (System.IO.StreamReader reader = new System.IO.StreamReader(ofd.FileName))
                {
                    AutoCAD.Active.WriteMessage(System.Environment.NewLine + "Importing Surface Statistics Label Styles.");
                    try
                    {
                        // The count is taken before deserializing so the new count can be compared
                        // with it afterwards.
                        int existing = CysaVia.StylesCollections.SurfaceStatisticLabels.Count;
                        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(CysaVia.SurfaceStatisticLabelStyleCollection));
                        // The deserialized collection replaces the shared one outright rather than
                        // being merged into it; if the result is not of that type, the assignment
                        // is null.
                        CysaVia.StylesCollections.SurfaceStatisticLabels = serializer.Deserialize(reader) as CysaVia.SurfaceStatisticLabelStyleCollection;

                        int total = CysaVia.StylesCollections.SurfaceStatisticLabels.Count;
                        // The difference counts styles gained; with 5 styles before and 8 after,
                        // the message reports 3. An equal or smaller count gives the no-new-styles
                        // message instead.
                        if (total > existing)
                        {
                            AutoCAD.Active.WriteMessage(System.Environment.NewLine + $"Imported {total - existing} styles.");
                        }
                        else
                        {
                            AutoCAD.Active.WriteMessage(System.Environment.NewLine + "No new styles were imported.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Deserialization failures are written to the application's current log
                        // with the inner exception text, then echoed to the console.
                        Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(ex.InnerException.ToString(),
                                                                "ImportSurfaceStatisticsStylesCommand",
                                                                "CommandImportSurfaceStatisticsStyles.cs",
                                                                78));
                        System.Console.WriteLine(ex.Message);
                        System.Console.WriteLine(ex.InnerException);
                        return;
                    }
                }
            }
        }
    }
}
