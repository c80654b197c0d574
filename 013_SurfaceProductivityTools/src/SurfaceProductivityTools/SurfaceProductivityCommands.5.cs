/*
 * Imports previously exported surface data from XML files through two AutoCAD commands. The label
 * import checks the licence and surface availability and asks for a file. It loads the file's
 * elevation, slope and contour labels into a view model and shows a modal form, then recreates the
 * chosen label kinds on the chosen surface. Failures go into a log that is listed in a window at
 * the end. The style import deserializes a surface statistics label style collection, puts it in
 * place of the shared one in StylesCollections, and reports the change in count on the command
 * line.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.AutoCAD.Runtime;
using Dt = MELMEVEX_Common.Datatools;
using MELMEVEX_AppCoreResources.Core;
using CysaVia;
using MELMEVEX_Common.Enums;
using MELMEVEX_Logger;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using SolsaTix.Classes;
using SolsaTix.Objects;
using SolsaTix.Objects.Labels;
using BridaLor.ViewModels;
using BridaLor.Views;
using ZaldeRia.Modules;
using CalviVex.Localization;
using CalviVex.Modules;
using ViewModels = BridaLor.ViewModels;
using Autodesk.AutoCAD.ApplicationServices.Core;
using MELMEVEX_AppCoreResources.UI;
using Autodesk.Civil.DatabaseServices;
using SolsaTix.Definitions;
using MELMEVEX_SurfaceUI.Modules;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using BridaLor.Modules;

// ReSharper disable once CheckNamespace
namespace SurfaceProductivityTools
{
    
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {

        [CommandMethod("MELMEVEX_SptImportLabels")]
        public static void ImportSurfaceLabelsCommand()
        {
            // The licence check comes first, so nothing else runs, not even a dialog, without a
            // licence.
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
                return;

            // The drawing's own surfaces are tried first, and xref surfaces are included only when
            // there are none. For example, 0 local surfaces and 2 in xrefs sets includeXref to
            // true, and the command continues.
            var includeXref = false;
            if (Civil3D.Surfaces(includeXref).Count == 0)
                includeXref = true;

            //Exit if no surfaces are located in the drawing
            if (Civil3D.Surfaces(includeXref).Count <= 0)
            {
                // This is reached only when neither the drawing nor its xrefs hold any surface.
                AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
                return;
            }

            // The log gets one entry for each label that could not be placed, and its count
            // decides whether the error window opens at the end.
            var logInfo = Globals.Application.Logger.CreateLog();
            // FilterIndex is one-based, so the second entry of the filter string is preselected.
            var dlg = new OpenFileDialog
            {
                Title = UIStrings.WindowTitleSelectExportedLabelsFile,
                InitialDirectory = Path.GetDirectoryName(AutoCAD.Active.Document.Name),
                Filter = UIStrings.FileSelectionFilterXMLFiles,
                FilterIndex = 2,
                RestoreDirectory = true
            };
            // When ExportLabels.xml exists in the drawing's folder it is preselected. Otherwise
            // the dialog opens with no file name.
            var exportLabelFile = Path.Combine(dlg.InitialDirectory, "ExportLabels.xml");
            if (File.Exists(exportLabelFile))
                dlg.FileName = Path.Combine(dlg.InitialDirectory, "ExportLabels.xml");

            // Exit if no valid file is selected.
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageImportLabelNoFileSelected);
                return;
            }

            // Surfaces holds only the drawing's own surfaces. Xref surfaces are added to a
            // separate list, so the form can offer them when IncludeXRefSurfaces is set.
            var vmImportSurfaceLabels = new VmImportSurfaceLabels
            {
                Surfaces = Civil3D.Surfaces(false),
                IncludeXRefSurfaces = includeXref
            };
            foreach (var drawing in Globals.Drawing.ExternalReferences)
                foreach (var srf in drawing.Surfaces)
                    vmImportSurfaceLabels.XRefSurfaces.Add(srf);

            // Each label read from the file is wrapped in its own view-model item, which keeps the
            // read label as OriginalLabel. That original object is what later creates the drawing
            // label.
            var labels = ZaldeRia.Modules.SurfaceLabels.ReadLabelFile(dlg.FileName);
            foreach (var label in labels.SurfaceElevationLabels)
                vmImportSurfaceLabels.ElevationLabelList.Add(new VmImportElevationLabel(label));
            foreach (var label in labels.SurfaceSlopeLabels)
                vmImportSurfaceLabels.SlopeLabelList.Add(new VmImportSlopeLabel(label));
            foreach (var label in labels.SurfaceContourLabelsGroup)
                vmImportSurfaceLabels.ContourLabelList.Add(new VmImportContourGroup(label));

            var dlgContainer = new Dlg_Container(new ucImportSurfaceLabels { DataContext = vmImportSurfaceLabels });
            // The form is modal over the AutoCAD main window. A null or false result counts as a
            // cancel, and nothing is created.
            var result = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dlgContainer, true);
            //If the dialog result is not true, exit the command.
            if (!result.GetValueOrDefault())
                return;
            
            // The name chosen on the form is resolved with the same xref flag. If the lookup fails
            // or gives another type, no labels are created, the log stays empty and no error
            // window appears.
            var surface = Civil3D.SurfaceByName(vmImportSurfaceLabels.SelectedSurface, vmImportSurfaceLabels.IncludeXRefSurfaces) as SolsaTix.Objects.Surface;
            if (surface != null)
            {
                // Processes only if user has selected at least one checkbox ON the form.
                if (vmImportSurfaceLabels.SelectSpotElevation && vmImportSurfaceLabels.ElevationLabelList.Count > 0)
                {
                    // The counter advances for every label, placed or not, so the number in a
                    // message is the label's zero-based position in the list. For example, a
                    // failing third label is reported as 2.
                    int labelCounter = 0;
                    foreach (var label in vmImportSurfaceLabels.ElevationLabelList)
                    {
                        // An elevation label is created only when its insertion point lies on the
                        // surface. Otherwise it is logged as not on the surface.
                        if (surface.PointIsOnSurface(label.InsertionLocation)){
                            if (!label.OriginalLabel.Create(surface))
                                logInfo.Add(new LogData(string.Format(ErrorMessages.ErrorCreatingLabel, labelCounter), "ImportSurfaceLabelsCommand", @"C:\Users\devuser\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandImportSurfaceLabels.cs", 122));
                        }
                        else
                            logInfo.Add(new LogData(string.Format(ErrorMessages.ErrorImportLabelNotOnSurface, labelCounter), "ImportSurfaceLabelsCommand", @"C:\Users\devuser\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandImportSurfaceLabels.cs", 125));

                        labelCounter++;
                    }
                }

                // Processes only if user has selected at least one checkbox ON the form.
                if (vmImportSurfaceLabels.SelectSlopeLabel && vmImportSurfaceLabels.SlopeLabelList.Count > 0)
                {
                    var labelCounter = 0;
                    foreach (var label in vmImportSurfaceLabels.SlopeLabelList)
                    {
                        // Slope labels are tested only at Point1 before creation.
                        if (surface.PointIsOnSurface(label.Point1))
                        {
                            if (!label.OriginalLabel.Create(surface))
                                logInfo.Add(new LogData(string.Format(ErrorMessages.ErrorCreatingLabel, labelCounter), "ImportSurfaceLabelsCommand", @"C:\Users\devuser\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandImportSurfaceLabels.cs", 141));
                        }
                        else
                            logInfo.Add(new LogData(string.Format(ErrorMessages.ErrorImportLabelNotOnSurface, labelCounter), "ImportSurfaceLabelsCommand", @"C:\Users\devuser\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandImportSurfaceLabels.cs", 145));

                        labelCounter++;
                    }
                }

                // Processes only if user has selected at least one checkbox ON the form.
                if (vmImportSurfaceLabels.SelectContourLabel && vmImportSurfaceLabels.ContourLabelList.Count > 0)
                {
                    var labelCounter = 0;
                    foreach (var label in vmImportSurfaceLabels.ContourLabelList)
                    {
                        // Contour groups get no on-surface test. Only the result of Create decides
                        // whether an error is logged.
                        if (!label.OriginalLabel.Create(surface))
                            logInfo.Add(new LogData(string.Format(ErrorMessages.ErrorCreatingLabel, labelCounter), "ImportSurfaceLabelsCommand", @"C:\Users\devuser\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandImportSurfaceLabels.cs", 158));

                        labelCounter++;
                    }
                }
            }

            if (logInfo.LogData.Count > 0)
            {
                // The error list reuses the entity selector view model. Cancel is hidden and the
                // apply button reads as Close.
                var vc = new VmEntitySelector
                {
                    WindowTitle = UIStrings.WindowTitleErrorOnImport,
                    CommandName = UIStrings.WindowTitleErrorOnImport,
                    SubText = UIStrings.WindowSubTextErrorImportList,
                    HideButtonCancel = true,
                    ButtonApplyText = Keywords.KeywordClose
                };

                // Only ERROR and INFO entries are listed, each shown by its text alone.
                foreach (var log in logInfo.LogData.Where(log => log.LogLevel == MELMEVEX_Logger.Enums.LogLevel.ERROR | log.LogLevel == MELMEVEX_Logger.Enums.LogLevel.INFO))
                    vc.ListItems.Add(new ListItem(log.Contents, "", ""));

                //Build the new window with the user control. Set the DataContext to the ViewModel.
                var containerView = new Dlg_Container(new UC_ObjectListBox(vc));
                // The window only informs, so its result is ignored.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, containerView, true);
            }
        }

        [CommandMethod("MELMEVEX_ImportSurfaceStatisticsStyles")]
        public static void ImportSurfaceStatisticsStylesCommand()
        {
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
                return;

            var dlg = new OpenFileDialog
            {
                Title = UIStrings.WindowTitleSelectExportedLabelsFile,
                InitialDirectory = Path.GetDirectoryName(AutoCAD.Active.Document.Name),
                Filter = UIStrings.FileSelectionFilterXMLFiles,
                FilterIndex = 2,
                RestoreDirectory = true
            };
 
            // The same preselection is done with ExportSurfStatLabels.xml. Unlike the label
            // import, a cancelled dialog returns without a message.
            var exportLabelFile = Path.Combine(dlg.InitialDirectory, "ExportSurfStatLabels.xml");
 
            if (File.Exists(exportLabelFile))
                dlg.FileName = Path.Combine(dlg.InitialDirectory, "ExportSurfStatLabels.xml");

            if (dlg.ShowDialog() != DialogResult.OK)
                return;

            // The reader is disposed when the block ends, also after an exception has been caught
            // inside it.
            using (var reader = new StreamReader(dlg.FileName))
            {
                AutoCAD.Active.WriteMessage(Environment.NewLine + @"Importing Surface Statistics Label Styles.");
                try
                {
                    // Deserialization puts a new collection in place of the whole old one, so the
                    // reported number is only the difference in size. For example, 3 styles before
                    // and 5 after prints "Imported 2 styles.", while 5 and 5, or 5 and 4, prints
                    // "No new styles were imported."
                    var prevCount = StylesCollections.SurfaceStatisticLabels.Count;
                    var serializer = new XmlSerializer(typeof(SurfaceStatisticLabelStyleCollection));
                    StylesCollections.SurfaceStatisticLabels = serializer.Deserialize(reader) as SurfaceStatisticLabelStyleCollection;
                    var newCount = StylesCollections.SurfaceStatisticLabels.Count;

                    if (newCount > prevCount)
                        AutoCAD.Active.WriteMessage(Environment.NewLine + $@"Imported {newCount - prevCount} styles." );
                    else
                        AutoCAD.Active.WriteMessage(Environment.NewLine + @"No new styles were imported.");
                }
                catch (System.Exception e)
                {
                    // The inner exception is logged when present, otherwise the exception itself.
                    Globals.Application.Logger.Current.Add(new LogData((e.InnerException ?? e).ToString(), "ImportSurfaceStatisticsStylesCommand", @"C:\Users\devuser\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandImportSurfaceStatisticsStyles.cs", 78));
                    // Besides the log entry, the message and inner exception go to the console
                    // output.
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.InnerException);                
                }
            }


        }

    }

}
