/*
 * Imports surface labels and surface statistics label styles from XML files chosen by the user.
 * The label command checks the license, makes sure some surface is available, reads the chosen
 * label file and wraps each label in a view-model item for a modal selection dialog. It then
 * creates the selected label kinds on the chosen surface and logs any failure into one log, which
 * feeds a report dialog at the end. The styles command deserializes a file straight into the
 * shared surface statistic style collection and reports how the count changed.
 */
#region "Imports"

using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using MELMEVEX_AppCoreResources.UI;
using MELMEVEX_AppCoreResources.Core;
using CysaVia;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using SolsaTix.Classes;
using CalviVex.Localization;
using SolsaTix.Objects;
using SolsaTix.Objects.Labels;
using BridaLor.Views;
using BridaLor.ViewModels;
using ZaldeRia.Modules;
using ZaldeRia.Objects;
using CalviVex.Modules;

#endregion

namespace SurfaceProductivityTools
{
   public partial class SurfaceProductivityCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
   {
      #region Label Commands

      /// <summary>
      /// Command entry point; the license check must pass before any surface lookup or dialog runs.
      /// </summary>
      [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptImportLabels")]
      public static void ImportSurfaceLabelsCommand()
      {
         // GetLicense takes the app data by reference; on false the command ends with no message
         // from this method.
         if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData) == false)
         {
            return;
         }

         // Own surfaces are tried first; only when the drawing has none is the xref lookup used.
         // For example, 0 own surfaces and an xref with 3 sets the flag to true, the second call
         // counts 3 and the command goes on.
         bool isXRefSurfaceSelected = false;
         if (Civil3D.Surfaces(isXRefSurfaceSelected).Count == 0)
         {
            isXRefSurfaceSelected = true;
         }

         if (Civil3D.Surfaces(isXRefSurfaceSelected).Count > 0)
         {
            ILog log = Globals.Application.Logger.CreateLog();

            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = UIStrings.WindowTitleSelectExportedLabelsFile;
            // The drawing's folder is both the dialog's start folder and the place checked for a
            // default file name below.
            openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(AutoCAD.Active.Document.Name);
            openFileDialog.Filter = UIStrings.FileSelectionFilterXMLFiles;
            // FilterIndex is 1-based in WinForms, so this selects the second description and
            // pattern pair in the filter string.
            openFileDialog.FilterIndex = 2;
            openFileDialog.RestoreDirectory = true;

            // A file with this fixed name in the drawing's folder is preselected; otherwise the
            // file name box starts empty.
            if (System.IO.File.Exists(System.IO.Path.Combine(openFileDialog.InitialDirectory, "ExportLabels.xml")))
            {
               openFileDialog.FileName = System.IO.Path.Combine(openFileDialog.InitialDirectory, "ExportLabels.xml");
            }

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
               VmImportSurfaceLabels vmImport = new VmImportSurfaceLabels();
               // Surfaces always holds only the drawing's own surfaces, while every surface of
               // every external reference goes into XRefSurfaces whatever the flag's value.
               vmImport.Surfaces = Civil3D.Surfaces(false);
               vmImport.IncludeXRefSurfaces = isXRefSurfaceSelected;

               foreach (IDrawing drawing in Globals.Drawing.ExternalReferences)
               {
                  foreach (ISurface surface in drawing.Surfaces)
                  {
                     vmImport.XRefSurfaces.Add(surface);
                  }
               }

               // Each of the three collections read from the file is wrapped in a view-model item;
               // the wrapped object stays reachable as OriginalLabel and is what later creates the
               // label.
               ZaldeRia.Objects.SurfaceLabels surfaceLabels = ZaldeRia.Modules.SurfaceLabels.ReadLabelFile(openFileDialog.FileName);

               foreach (SurfaceElevationLabel eleObject in surfaceLabels.SurfaceElevationLabels)
               {
                  vmImport.ElevationLabelList.Add(new VmImportElevationLabel(eleObject));
               }
               foreach (SurfaceSlopeLabel slpObject in surfaceLabels.SurfaceSlopeLabels)
               {
                  vmImport.SlopeLabelList.Add(new VmImportSlopeLabel(slpObject));
               }
               foreach (SurfaceContourLabelGroup cntObject in surfaceLabels.SurfaceContourLabelsGroup)
               {
                  vmImport.ContourLabelList.Add(new VmImportContourGroup(cntObject));
               }

               ucImportSurfaceLabels view = new ucImportSurfaceLabels();
               view.DataContext = vmImport;
               Dlg_Container dlgContainer = new Dlg_Container(view);
               // The dialog is modal; only a true result goes on, so cancel or null ends the
               // command without creating labels or showing a report.
               bool? dlgResult = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dlgContainer, true);

               if (dlgResult == true)
               {
                  List<ILabelBase> labelList = new List<ILabelBase>();

                  // Find the surface to place the labels on.
                  SolsaTix.Objects.Surface s = Civil3D.SurfaceByName(vmImport.SelectedSurface, vmImport.IncludeXRefSurfaces) as SolsaTix.Objects.Surface;
                  ObjectId sId = s != null ? s.ObjectId : ObjectId.Null;

                  // SurfaceByName uses the dialog's chosen name and xref flag, and the as cast
                  // gives null when nothing of this type matches; then every label section is
                  // skipped.
                  if (s != null)
                  {
                     // Add the elevation labels
                     if (vmImport.SelectSpotElevation)
                        if (vmImport.ElevationLabelList.Count > 0)
                        {
                           // The index is the zero-based position in the elevation list and grows
                           // for every entry, failed or skipped, so a logged number matches the
                           // list position; the third label off the surface logs 2. Each label
                           // kind restarts at 0, so the same number can name different labels.
                           int index = 0;
                           foreach (VmImportElevationLabel elevation in vmImport.ElevationLabelList)
                           { 
                              // Labels whose insertion point lies off the surface are not created
                              // but logged, and the loop continues with the next one.
                              if (s.PointIsOnSurface(elevation.InsertionLocation))
                              {
                                 if (elevation.OriginalLabel.Create(s) == false)
                                 {
                                    log.Add(new MELMEVEX_Logger.LogData(string.Format(ErrorMessages.ErrorCreatingLabel, index), "ImportSurfaceLabelsCommand", @"C:\Users\developer\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandImportSurfaceLabels.cs", 122));
                                 }
                              }
                              else
                                 log.Add(new MELMEVEX_Logger.LogData(string.Format(ErrorMessages.ErrorImportLabelNotOnSurface, index), "ImportSurfaceLabelsCommand", @"C:\Users\developer\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandImportSurfaceLabels.cs", 125));
                              index++;
                           }
                        }

                     // Add the slope labels
                     if (vmImport.SelectSlopeLabel)
                        if (vmImport.SlopeLabelList.Count > 0)
                        {
                           int index = 0;
                           foreach (VmImportSlopeLabel slope in vmImport.SlopeLabelList)
                           {
                              // Only Point1 of a slope label is tested against the surface before
                              // creation.
                              if (s.PointIsOnSurface(slope.Point1))
                              {
                                 if (slope.OriginalLabel.Create(s) == false)
                                 {
                                    log.Add(new MELMEVEX_Logger.LogData(string.Format(ErrorMessages.ErrorCreatingLabel, index), "ImportSurfaceLabelsCommand", @"C:\Users\developer\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandImportSurfaceLabels.cs", 141));
                                 }
                              }
                              else
                                 log.Add(new MELMEVEX_Logger.LogData(string.Format(ErrorMessages.ErrorImportLabelNotOnSurface, index), "ImportSurfaceLabelsCommand", @"C:\Users\developer\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandImportSurfaceLabels.cs", 145));

                              index++;
                           }
                        }

                     // Add the contour labels
                     if (vmImport.SelectContourLabel)
                        if (vmImport.ContourLabelList.Count > 0)
                        {
                           int index = 0;
                           // Contour groups get no on-surface test; only the result of Create
                           // decides whether an entry is logged.
                           foreach (VmImportContourGroup contour in vmImport.ContourLabelList)
                           {
                              if (contour.OriginalLabel.Create(s) == false)
                              {
                                 log.Add(new MELMEVEX_Logger.LogData(string.Format(ErrorMessages.ErrorCreatingLabel, index), "ImportSurfaceLabelsCommand", @"C:\Users\developer\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandImportSurfaceLabels.cs", 158));
                              }
                              index++;
                           }
                        }
                  }

                  // The report appears only when the log holds entries.
                  if (log.LogData.Count > 0)
                  {
                     VmEntitySelector reportVM = new VmEntitySelector();
                     reportVM.WindowTitle = UIStrings.WindowTitleErrorOnImport;
                     reportVM.CommandName = UIStrings.WindowTitleErrorOnImport;
                     reportVM.SubText = UIStrings.WindowSubTextErrorImportList;
                     reportVM.HideButtonCancel = true;
                     reportVM.ButtonApplyText = Keywords.KeywordClose;

                     // Only Info and Warning entries are listed in the report; entries of other
                     // levels are left out.
                     foreach (var item in log.LogData)
                        if (item.LogLevel == MELMEVEX_Logger.Enums.LogLevel.Info || item.LogLevel == MELMEVEX_Logger.Enums.LogLevel.Warning)
                           reportVM.ListItems.Add(new ListItem(item.Contents));

                     UC_ObjectListBox reportList = new UC_ObjectListBox(reportVM);
                     Dlg_Container report_dlg = new Dlg_Container(reportList);
                     // The report is informational: its cancel button is hidden, the apply button
                     // reads as close, and its result is not used.
                     bool? report_dlgResult = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, report_dlg, true);
                  }
               }
            }
            else
            {
               // Reached when the file dialog is closed without OK.
               AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageImportLabelNoFileSelected);
            }
         }
         else
         {
            // Reached when neither own nor xref surfaces exist.
            AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
         }
      }

      #endregion

      #region Surface Statistics Label Styles

      /// <summary>
      /// Command entry point, gated by the same license check as the label import.
      /// </summary>
      [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_ImportSurfaceStatisticsStyles")]
      public static void ImportSurfaceStatisticsStylesCommand()
      {
         if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData) == false)
         {
            return;
         }

         OpenFileDialog openFileDialog = new OpenFileDialog();
         openFileDialog.Title = UIStrings.WindowTitleSelectExportedLabelsFile;
         openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(AutoCAD.Active.Document.Name);
         openFileDialog.Filter = UIStrings.FileSelectionFilterXMLFiles;
         openFileDialog.FilterIndex = 2;
         openFileDialog.RestoreDirectory = true;

         // A file with this fixed name in the drawing's folder is preselected when present.
         if (File.Exists(Path.Combine(openFileDialog.InitialDirectory, "ExportSurfStatLabels.xml")))
         {
            openFileDialog.FileName = Path.Combine(openFileDialog.InitialDirectory, "ExportSurfStatLabels.xml");
         }

         if (openFileDialog.ShowDialog() == DialogResult.OK)
         {
            string importFileName = openFileDialog.FileName;

            // The using block disposes the reader on every exit, including after an exception
            // caught below.
            using (StreamReader sr = new StreamReader(importFileName))
            {
               AutoCAD.Active.WriteMessage(Environment.NewLine + "Importing Surface Statistics Label Styles.");
               try
               {
                  // The count is taken before the collection is replaced, since the next step
                  // swaps the whole object.
                  int stylesBefore = StylesCollections.SurfaceStatisticLabels.Count;

                  // deserialize the object from a file
                  XmlSerializer xmls = new XmlSerializer(typeof(SurfaceStatisticLabelStyleCollection));
                  // DTDs are prohibited, external entity resolution is disabled and the whitespace
                  // between elements is skipped while the XML is read.
                  XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true };
                  // The deserialized collection replaces the shared one outright instead of being
                  // merged into it; a root that is not a SurfaceStatisticLabelStyleCollection
                  // makes the as cast yield null.
                  StylesCollections.SurfaceStatisticLabels = xmls.Deserialize(XmlReader.Create(sr, readerSettings)) as SurfaceStatisticLabelStyleCollection;

                  int stylesAfter = StylesCollections.SurfaceStatisticLabels.Count;
                  // The message is based on the count difference: 5 styles before and 8 after
                  // prints "Imported 3 styles.", while a file with 5 or fewer prints "No new
                  // styles were imported." although the collection was still replaced.
                  if (stylesAfter > stylesBefore)
                     AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format("Imported {0} styles.", (stylesAfter - stylesBefore)));
                  else
                     AutoCAD.Active.WriteMessage(Environment.NewLine + "No new styles were imported.");
                     
               }
               catch (Exception ex)
               {
                  // InnerException can be null, for example when Count is read on a null
                  // collection. Then the exception itself is logged.
                  Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData((ex.InnerException ?? ex).ToString(), "ImportSurfaceStatisticsStylesCommand", @"C:\Users\developer\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandImportSurfaceStatisticsStyles.cs", 78));
                  // The message and inner exception also go to the console, apart from the entry
                  // added to the current logger.
                  Console.WriteLine(ex.Message);
                  Console.WriteLine(ex.InnerException);
               }
            }
         }
      }

      #endregion
   }
}
