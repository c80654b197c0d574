/*
 * Adds two AutoCAD commands to the partial command class. The stage-storage command checks the
 * license and shows a dialog that can hand control back to the editor for a boundary pick. It then
 * steps an elevation between the chosen limits inside one open-close transaction. At each stage it
 * builds a surface cut to the boundary, a TIN volume surface against the base surface and an area
 * surface, and collects incremental and running cut and fill in a list. That list is written to a
 * CSV whose column order comes from the view model, the file is opened, and the transaction is
 * committed or aborted as the user chose. The support command fills a palette set with web pages
 * and shows it.
 */
using Autodesk.AutoCAD.ApplicationServices;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using System;
using System.IO;
using System.Globalization;
using System.Diagnostics;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using LorroRen.Interfaces;

using CalviVex.Modules.Globals;
using CalviVex.Localization;
using LorroRen.Enums;

using SolsaTix.Objects;
using SolsaTix.Classes;

using ZaldeRia.Objects;
using ZaldeRia.PaletteSet;
using BridaLor.ViewModels;
using BridaLor.Views;

using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        /// <summary>
        /// Returns at once if the license check fails, and only prints an error when the drawing
        /// has no surfaces. One view model instance is shared by every dialog shown, so values the
        /// user entered survive each trip out to pick a polyline.
        /// </summary>
        [CommandMethod("MELMEVEX_SptStageStorageByVolume")]
        public void StageStorageByVolumeCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            CalviVex.Modules.Globals.Application.Logger.CreateLog();

            var ids = Civil3D.Active.SurfaceIds;
            if (ids.Count > 0)
            {
                var VmStageStorage = new VmStageStorageByVolumeSurface();
                // Passed by ref to every polyline prompt, so the point from one pick carries into
                // the next prompt.
                var startPoint3d = new Point3d();

                // Each pass builds a new dialog on the same view model. A false or null
                // DialogResult cancels the whole command. An accepted dialog with
                // PromptingForPolyline set means the user asked to pick a boundary, so the pick
                // runs and the dialog reopens. Any other accepted dialog leaves the loop and
                // starts the calculation.
                while (true)
                {

                    var dlg = new Dlg_Container(new ucStageStorageByVolumeSurface(VmStageStorage), VmStageStorage as VmContainerBase);
                    Application.ShowModalWindow(Application.MainWindow.Handle, dlg);
                    var dlgResult = dlg.DialogResult;

                    if (!(dlgResult ?? false))
                    {
                        SolsaTix.Classes.AutoCAD.Active.WriteMessage(string.Concat(Environment.NewLine,
                            MessageStrings.MessageCommandCanceled));
                        return;
                    }

                    if (!VmStageStorage.PromptingForPolyline)
                        break;

                    VmStageStorage.BoundingPolyline = new SolsaTix.Objects.Polyline(
                        SolsaTix.Modules.Selections.PromptForPolyline(
                            SolsaTix.Classes.AutoCAD.Active.Editor,
                            ref startPoint3d));
                    // A pick that yields no drawn polyline clears the boundary instead of keeping
                    // an undrawn object.
                    if (!VmStageStorage.BoundingPolyline.IsDrawn)
                        VmStageStorage.BoundingPolyline = null;

                }

                // Layers and surfaces for every stage are created while this open-close
                // transaction is open, and its commit or abort at the end follows the
                // SaveSurfacesToDwg setting.
                using (var tr = SolsaTix.Classes.AutoCAD.Active.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    var incrementStart = VmStageStorage.MinElevation;
                    var incrementEnd = VmStageStorage.MaxElevation;
                    var incrementStep = VmStageStorage.SurfaceIncrement;

                    // Max-to-min order starts at the top elevation and walks down with a negated
                    // step. incrementEnd is used only in the progress message.
                    if (!VmStageStorage.MinToMaxMethod)
                    {
                        incrementStart = VmStageStorage.MaxElevation;
                        incrementEnd = VmStageStorage.MinElevation;
                        incrementStep = VmStageStorage.SurfaceIncrement * -1;
                    }

                    var dataList = new List<StageStorageVolumeData>();

                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(string.Concat(
                            Environment.NewLine,
                            MessageStrings
                                .MessageBeginningCalculations));
                    var dataOld = new StageStorageVolumeData(
                    );
                    // The stage is stepped as a decimal so that repeated additions of a step such
                    // as 0.5 stay exact. The loop runs while the stage lies within the min and max
                    // elevations, whichever way it moves. Example: min 100, max 102, step 0.5
                    // gives stages 100, 100.5, 101, 101.5 and 102, and the next value, 102.5,
                    // fails the test. In reverse order the stages run from 102 down to 100 and
                    // stop at 99.5.
                    for (var stageValue = (decimal)incrementStart;
                         stageValue <= (decimal)VmStageStorage.MaxElevation & stageValue >= (decimal)VmStageStorage.MinElevation;
                         stageValue += (decimal)incrementStep)
                    {
                        var stage = (double)stageValue;
                        var dataNew = new StageStorageVolumeData(
                        );

                        // Progress line showing the current stage against the final one, for
                        // example 100.5 against 102.
                        SolsaTix.Classes.AutoCAD.Active.WriteMessage(string.Concat(
                            Environment.NewLine,
                            string.Format(MessageStrings
                                .MessageValueOfValue, stage, incrementEnd)));

                        // The base and paste surfaces are looked up by name again on every stage.
                        ISurface selectedBaseSurface =
                            new SolsaTix.Objects.Surface(
                                Civil3D.SurfaceIdByName(VmStageStorage.SelectedBaseSurface));
                        ISurface selectedPasteSurface =
                            new SolsaTix.Objects.Surface(
                                Civil3D.SurfaceIdByName(VmStageStorage.SelectedPasteSurface));
                        // Each stage takes a copy of the boundary and places it on a per-stage
                        // layer such as STAGE-STORAGE-101.5. The stage text uses current-culture
                        // formatting, unlike the CSV values.
                        IPolyline currentPolyline = VmStageStorage.BoundingPolyline.Copy() as IPolyline;
                        SolsaTix.Classes.AutoCAD.Layers.CreateLayer(
                            string.Concat(
                                "STAGE-STORAGE-",
                                stage.ToString()));
                        currentPolyline.LayerName = string.Concat(
                            "STAGE-STORAGE-",
                            stage.ToString());
                        // In the flat method the copied boundary is raised to the stage elevation,
                        // so the contour added below describes a level plane at that stage.
                        if (VmStageStorage.FlatSurfaceMethod && currentPolyline != null)
                            currentPolyline.Elevation = stage;

                        ISurface inputSurface =
                            new SolsaTix.Objects.Surface(
                                string.Concat(
                                    "STAGE-STORAGE-",
                                    stage.ToString()));
                        // The input surface is either that level plane or a paste of the selected
                        // paste surface. In both cases the boundary added next limits it to the
                        // polyline.
                        if (VmStageStorage.FlatSurfaceMethod)
                        {
                            if (currentPolyline != null)
                                inputSurface.AddContours(new List<IPolyline> { currentPolyline },
                                    0.1, 10,
                                    5,
                                    4);
                        }
                        else
                        {
                            inputSurface.PasteSurface(
                                selectedPasteSurface);
                        }

                        inputSurface.AddBoundary(currentPolyline);
                        // Volume surface between the base surface and this stage's input surface,
                        // named CALC-STAGE-STORAGE- plus the stage. Its adjusted cut and fill give
                        // the stage's incremental volumes.
                        var volumeSurface = new SolsaTix.Objects.VolumeSurface(
                            string.Concat(
                                "CALC-STAGE-STORAGE-",
                                stage.ToString()),
                            SurfaceType.TinVolume,
                            SolsaTix.Classes.AutoCAD.Active.Database as Database,
                            selectedBaseSurface,
                            inputSurface);

                        dataNew.ContourElevation = stage;
                        dataNew.IncrementalVolumeCut = volumeSurface.CutVolumeAdj;

                        dataNew.IncrementalVolumeFill = volumeSurface.FillVolumeAdj;

                        dataNew.AreaCut2D = volumeSurface.CutVolumeAdj;
                        dataNew.AreaFill2D = volumeSurface.FillVolumeAdj;

                        // dataOld starts as a freshly constructed record, so the first stage adds
                        // its incremental volumes to that record's starting values. Each later
                        // stage adds to the row before it. For example, incremental cuts of 50
                        // then 30 give cumulative cuts of 50 then 80 when the starting value is
                        // zero.
                        if (dataOld != null)
                        {
                            dataNew.CumulativeVolumeCut = dataOld.CumulativeVolumeCut +
                                                          dataNew.IncrementalVolumeCut;
                            dataNew.CumulativeVolumeFill = dataOld.CumulativeVolumeFill +
                                                           dataNew.IncrementalVolumeFill;
                        }

                        // The volume surface is pasted into a separate surface so that its 2D and
                        // 3D areas can be read as the contour areas for this stage.
                        var stageStorageAreaSurface =
                            new SolsaTix.Objects.Surface(
                                string.Concat(
                                    "CALC-AREAS-STAGE-STORAGE-",
                                    stage.ToString()));
                        stageStorageAreaSurface.PasteSurface(volumeSurface);
                        dataNew.ContourArea2D = stageStorageAreaSurface.Area2D;
                        dataNew.ContourArea3D = stageStorageAreaSurface.Area3D;

                        dataList.Add(dataNew);

                        // Kept as the previous row for the next stage's running totals.
                        dataOld = dataNew;

                    }

                    // The report is named after the base surface and placed in the chosen report
                    // folder. StreamWriter replaces any existing file of that name.
                    var path =
                        Path.Combine(
                            VmStageStorage.ReportPath,
                            string.Concat(
                                VmStageStorage.SelectedBaseSurface,
                                "-StageStorageVolumeReport.csv"));
                    using (var sWriter = new StreamWriter(path))
                    {
                        var headerLine = "";
                        // ReportFormat[0] assigns each of the nine report fields a position from 0
                        // to 8, and this loop fills positions in order. If two fields share a
                        // position, the first match in the else-if chain wins. A position no field
                        // claims leaves an empty cell, but its comma is still written.
                        for (var i = 0; i <= 8; i++)
                        {
                            if (VmStageStorage.ReportFormat[0].IncrementIndex == i)
                            {
                                headerLine += UIStrings.DataGridHeaderIncrement;
                            }
                            else if (VmStageStorage.ReportFormat[0].Area2DCutIndex == i)
                            {
                                headerLine += UIStrings.DataGridHeader2DAreaCut;
                            }
                            else if (VmStageStorage.ReportFormat[0].Area3DCutIndex == i)
                            {
                                headerLine += UIStrings.DataGridHeader3DAreaCut;
                            }
                            else if (VmStageStorage.ReportFormat[0].Area2DFillIndex == i)
                            {
                                headerLine += UIStrings.DataGridHeader2DAreaFill;
                            }
                            else if (VmStageStorage.ReportFormat[0].Area3DFillIndex == i)
                            {
                                headerLine += UIStrings.DataGridHeader3DAreaFill;
                            }
                            else if (VmStageStorage.ReportFormat[0].CutVolumeIndex == i)
                            {
                                headerLine += UIStrings.DataGridHeaderCutVolume;
                            }
                            else if (VmStageStorage.ReportFormat[0].FillVolumeIndex == i)
                            {
                                headerLine += UIStrings.DataGridHeaderFillVolume;
                            }
                            else if (VmStageStorage.ReportFormat[0].CumulativeCutVolumeIndex == i)
                            {
                                headerLine += UIStrings.DataGridHeaderCutVolumeCumulative;
                            }
                            else if (VmStageStorage.ReportFormat[0].CumulativeFillVolumeIndex == i)
                            {
                                headerLine += UIStrings.DataGridHeaderFillVolumeCumulative;
                            }

                            // Commas go between cells only, so every line has exactly nine cells
                            // and no trailing separator.
                            if (i < 8)
                                headerLine += ",";
                        }

                        sWriter.WriteLine(headerLine);


                        foreach (var item in dataList)
                        {
                            // Each data row is built from scratch, one row per stage, in the order
                            // the stages were calculated.
                            var line = "";

                            // Data rows use the same position mapping as the header, so each value
                            // lines up under its heading. Values are formatted with the invariant
                            // culture.
                            for (var i = 0; i <= 8; i++)
                            {
                                if (VmStageStorage.ReportFormat[0].IncrementIndex == i)
                                {
                                    line += item.ContourElevation.ToString(CultureInfo.InvariantCulture);
                                }
                                else if (VmStageStorage.ReportFormat[0].Area2DCutIndex == i)
                                {
                                    line += item.AreaCut2D.ToString(CultureInfo.InvariantCulture);
                                }
                                else if (VmStageStorage.ReportFormat[0].Area3DCutIndex == i)
                                {
                                    line += item.AreaCut3D.ToString(CultureInfo.InvariantCulture);
                                }
                                else if (VmStageStorage.ReportFormat[0].Area2DFillIndex == i)
                                {
                                    line += item.AreaFill2D.ToString(CultureInfo.InvariantCulture);
                                }
                                else if (VmStageStorage.ReportFormat[0].Area3DFillIndex == i)
                                {
                                    line += item.AreaFill3D.ToString(CultureInfo.InvariantCulture);
                                }
                                else if (VmStageStorage.ReportFormat[0].CutVolumeIndex == i)
                                {
                                    line += item.IncrementalVolumeCut.ToString(CultureInfo.InvariantCulture);
                                }
                                else if (VmStageStorage.ReportFormat[0].FillVolumeIndex == i)
                                {
                                    line += item.IncrementalVolumeFill.ToString(CultureInfo.InvariantCulture);
                                }
                                else if (VmStageStorage.ReportFormat[0].CumulativeCutVolumeIndex == i)
                                {
                                    line += item.CumulativeVolumeCut.ToString(CultureInfo.InvariantCulture);
                                }
                                else if (VmStageStorage.ReportFormat[0].CumulativeFillVolumeIndex == i)
                                {
                                    line += item.CumulativeVolumeFill.ToString(CultureInfo.InvariantCulture);
                                }

                                if (i < 8)
                                    line += ",";
                            }

                            sWriter.WriteLine(line);
                        }
                    }

                    // Hands the CSV to the shell's default opener. If that throws, Notepad is
                    // tried, and a second failure is swallowed so the command still reaches the
                    // transaction step.
                    if (File.Exists(path))
                        try
                        {
                            Process.Start(path);
                        }
                        catch
                        {
                            //in case there is a problem with the default opener
                            try
                            {
                                Process.Start("notepad.exe", path);
                            }
                            catch
                            {
                            }
                        }

                    //Kill the transaction to "undo" the changes made during the process
                    if (VmStageStorage.SaveSurfacesToDwg)
                    {
                        // Commit makes permanent what was done inside this transaction.
                        tr.Commit();
                    }
                    else
                    {
                        // Abort discards what was done inside this transaction, leaving the
                        // drawing as it was before the calculation.
                        tr.Abort();
                    }
                }
            }
            else
            {
                // Reached only when the drawing holds no surfaces. No dialog is shown.
                SolsaTix.Classes.AutoCAD.Active.WriteMessage(string.Concat(Environment.NewLine,
                    ErrorMessages.ErrorNoSurfacesInDrawingExitCommand));
            }
        }

        /// <summary>
        /// Registered with CommandFlags.Session, so it runs in the application context rather than
        /// a single document's context. It reuses the palette set returned by
        /// SurfaceToolsPaletteSet.Create.
        /// </summary>
        [CommandMethod("MELMEVEX_SptSupport", CommandFlags.Session)]
        public static void SupportCommand()
        {
            var paletteSet = SurfaceToolsPaletteSet.Create();

            var websiteFound = false;
            var youtubeFound = false;
            var supportPageFound = false;

            // Palettes are matched by name, so running the command again does not add duplicate
            // Website, YouTube or Support Page tabs.
            foreach (Palette pal in paletteSet)
            {
                if (pal.Name == "Website") websiteFound = true;
                if (pal.Name == "YouTube") youtubeFound = true;
                if (pal.Name == "Support Page") supportPageFound = true;
            }

            if (!websiteFound) paletteSet.Add("Website", new Uri("http://www.vendor.example/"));
            if (!youtubeFound)
                paletteSet.Add("YouTube",
                    new Uri(
                        "https://www.youtube.com/watch?v=EXAMPLEVIDEO&list=EXAMPLEPLAYLIST"));
            // The support page address comes from the application's help desk link, not from a
            // fixed string.
            if (!supportPageFound)
                paletteSet.Add("Support Page", new Uri(appCommon.software.HelpDeskLink));

            // Showing the set is the last step, after any missing pages have been added.
            paletteSet.Visible = true;
        }
    }
}
