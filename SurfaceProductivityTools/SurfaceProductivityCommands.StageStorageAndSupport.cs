/*
 * Registers two AutoCAD commands in this partial command class. The stage-storage command checks
 * the license and that the drawing has surfaces. It then shows a modal dialog over one view model,
 * and that dialog can close to let the user pick a boundary polyline and then reopen. For each
 * elevation step it builds a stage surface inside a copy of that boundary and measures it against
 * the base surface with a volume surface, keeping running cut and fill totals. It writes a CSV
 * whose column order comes from the first report-format entry, and keeps the created surfaces only
 * when asked. The support command shows a palette set, adding any of three named link palettes it
 * lacks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using LorroRen.Enums;
using LorroRen.Interfaces;
using CalviVex.Localization;
using CalviVex.Modules;
using SurfaceProductivityTools.Objects;

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        #region General Commands
        

        #region Stage Storage By Volume
        [CommandMethod("MELMEVEX_SptStageStorageByVolume")]
        public void StageStorageByVolumeCommand()
        {
            // The license call takes the app data by reference, and a false result ends the
            // command before any logging or message is written here.
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

            var log = Globals.Application.Logger.CreateLog();

            // With no surfaces in the drawing there is nothing to pick as a base or paste surface,
            // so the command stops before any dialog opens.
            if (SolsaTix.Classes.Civil3D.Active.SurfaceIds.Count == 0)
            {
                SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
                return;
            }
            // The view model is created once, outside the loop, so values entered in the dialog
            // carry over each time it is reopened after a polyline pick.
            var vm = new BridaLor.ViewModels.VmStageStorageByVolumeSurface();
            // Each pass builds a fresh view and container over the same view model. The loop ends
            // either by returning on cancel or by breaking when the dialog is accepted without a
            // polyline request.
            do
            {
                var userControl = new BridaLor.Views.ucStageStorageByVolumeSurface(vm);
                var dlgContainer = new MELMEVEX_AppCoreResources.UI.Dlg_Container(userControl, vm);

                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Application.MainWindow.Handle, dlgContainer, true);

                if (!dlgContainer.DialogResult.GetValueOrDefault())
                {
                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                    return;
                }
                else
                {
                    // When the dialog was closed to pick a boundary, the user picks at the command
                    // line and the loop then reopens the dialog with the result.
                    if (!vm.PromptingForPolyline) break;
                    var point = new Autodesk.AutoCAD.Geometry.Point3d();
                    vm.BoundingPolyline = new SolsaTix.Objects.Polyline(SolsaTix.Modules.Selections.PromptForPolyline(SolsaTix.Classes.AutoCAD.Active.Editor, out point));
                    // A pick that produced no drawn polyline is cleared to null rather than kept
                    // as an empty boundary.
                    if (!vm.BoundingPolyline.IsDrawn) vm.BoundingPolyline = null;
                }
            } while (true);

            // All surfaces and layers created below belong to this transaction. The
            // commit-or-abort choice at the end decides whether any of them stay in the drawing.
            using (var trans = SolsaTix.Classes.AutoCAD.Active.Database.TransactionManager.StartOpenCloseTransaction())
            {
                var minElev = vm.MinElevation;
                var maxElev = vm.MaxElevation;
                var elevIncrement = vm.SurfaceIncrement;
                // For the max-to-min method the endpoints swap and the increment turns negative.
                // With min 100, max 110 and increment 2, the loop runs 100, 102 … 110 ascending,
                // or 110, 108 … 100 descending.
                if (!vm.MinToMaxMethod)
                {
                    minElev = vm.MaxElevation;
                    maxElev = vm.MinElevation;
                    elevIncrement = vm.SurfaceIncrement * -1;
                }
                var issvdList = new List<ZaldeRia.Objects.StageStorageVolumeData>();
                SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageBeginningCalculations);
                // The starting object stands in as the previous step, so the first elevation adds
                // its incremental volumes to that object's cumulative values.
                var prevIssvd = new ZaldeRia.Objects.StageStorageVolumeData();
                // The loop stops once the value leaves the inclusive range between MinElevation
                // and MaxElevation. Stepping in decimal keeps repeated additions of values such as
                // 0.1 from drifting past the last bound.
                for (var cElevValue = (decimal)minElev; cElevValue <= (decimal)vm.MaxElevation && cElevValue >= (decimal)vm.MinElevation; cElevValue += (decimal)elevIncrement)
                {
                    var cElev = (double)cElevValue;
                    var issvd = new ZaldeRia.Objects.StageStorageVolumeData();
                    // maxElev here is the target endpoint, which for the descending method is the
                    // original minimum.
                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageValueOfValue, cElev, maxElev));
                    var surfaceDtm = new SolsaTix.Objects.Surface(SolsaTix.Classes.Civil3D.SurfaceIdByName(vm.SelectedBaseSurface));
                    var surfacePaste = new SolsaTix.Objects.Surface(SolsaTix.Classes.Civil3D.SurfaceIdByName(vm.SelectedPasteSurface));
                    // The boundary is copied so the user's polyline is never moved or relayered by
                    // the per-step changes.
                    var polyline = vm.BoundingPolyline.Copy() as LorroRen.Interfaces.IPolyline;
                    // Embedding the elevation in the layer and surface names gives each step its
                    // own objects; elevation 102.5 yields STAGE-STORAGE-102.5.
                    var layId = SolsaTix.Classes.AutoCAD.Layers.CreateLayer("STAGE-STORAGE-" + cElev);
                    polyline.LayerName = "STAGE-STORAGE-" + cElev;
                    // In the flat method the copied boundary is raised to the stage elevation and
                    // added as a contour, giving a level surface at that elevation. Otherwise the
                    // paste surface supplies the stage shape.
                    if (vm.FlatSurfaceMethod && polyline != null) polyline.Elevation = cElev;
                    var surfaceStage = new SolsaTix.Objects.Surface("STAGE-STORAGE-" + cElev, SurfaceType.TinSurface);
                    if (vm.FlatSurfaceMethod) { if (polyline != null) surfaceStage.AddContours(new List<LorroRen.Interfaces.IPolyline>() { polyline }, 0.1, 10, 5, 4); }
                    else surfaceStage.PasteSurface(surfacePaste);
                    // The boundary copy is applied as an outer boundary for both methods.
                    surfaceStage.AddBoundary(polyline, SurfaceBoundaryType.Outer, 0.1);
                    // The volume surface compares the base surface with the stage surface, and its
                    // adjusted cut and fill are recorded as this step's incremental volumes.
                    var surfaceVolume = new SolsaTix.Objects.VolumeSurface("CALC-STAGE-STORAGE-" + cElev, SurfaceType.TinVolumeSurface, SolsaTix.Classes.AutoCAD.Active.Database, surfaceDtm, surfaceStage);
                    issvd.ContourElevation = cElev;
                    issvd.IncrementalVolumeCut = surfaceVolume.CutVolumeAdj;
                    issvd.IncrementalVolumeFill = surfaceVolume.FillVolumeAdj;
                    issvd.AreaCut2D = surfaceVolume.CutVolumeAdj;
                    issvd.AreaFill2D = surfaceVolume.FillVolumeAdj;
                    // Running totals add this step to the previous step's cumulative cut and fill.
                    if (prevIssvd != null)
                    {
                        issvd.CumulativeVolumeCut = prevIssvd.CumulativeVolumeCut + issvd.IncrementalVolumeCut;
                        issvd.CumulativeVolumeFill = prevIssvd.CumulativeVolumeFill + issvd.IncrementalVolumeFill;
                    }

                    // A separate surface pasted from the volume surface supplies the 2D and 3D
                    // contour areas for this elevation.
                    var surfaceContour = new SolsaTix.Objects.Surface("CALC-AREAS-STAGE-STORAGE-" + cElev, SurfaceType.TinSurface);
                    surfaceContour.PasteSurface(surfaceVolume);
                    issvd.ContourArea2D = surfaceContour.Area2D;
                    issvd.ContourArea3D = surfaceContour.Area3D;
                    issvdList.Add(issvd);
                    prevIssvd = issvd;
                }

                // The report is named after the base surface and written in the chosen report
                // folder. StreamWriter replaces any existing file of that name.
                var outPath = System.IO.Path.Combine(vm.ReportPath, vm.SelectedBaseSurface + "-StageStorageVolumeReport.csv");
                using (var writer = new System.IO.StreamWriter(outPath))
                {
                    var header = "";
                    // Nine positions, 0 to 8, are filled from the first report format. Each
                    // position takes the first column whose index matches it, and a position
                    // matching no index stays empty but keeps its separator.
                    for (var i = 0; i <= 8; i++)
                    {
                        if (vm.ReportFormat[0].IncrementIndex == i) header += UIStrings.DataGridHeaderIncrement;
                        else if (vm.ReportFormat[0].Area2DCutIndex == i) header += UIStrings.DataGridHeader2DAreaCut;
                        else if (vm.ReportFormat[0].Area3DCutIndex == i) header += UIStrings.DataGridHeader3DAreaCut;
                        else if (vm.ReportFormat[0].Area2DFillIndex == i) header += UIStrings.DataGridHeader2DAreaFill;
                        else if (vm.ReportFormat[0].Area3DFillIndex == i) header += UIStrings.DataGridHeader3DAreaFill;
                        else if (vm.ReportFormat[0].CutVolumeIndex == i) header += UIStrings.DataGridHeaderCutVolume;
                        else if (vm.ReportFormat[0].FillVolumeIndex == i) header += UIStrings.DataGridHeaderFillVolume;
                        else if (vm.ReportFormat[0].CumulativeCutVolumeIndex == i) header += UIStrings.DataGridHeaderCutVolumeCumulative;
                        else if (vm.ReportFormat[0].CumulativeFillVolumeIndex == i) header += UIStrings.DataGridHeaderFillVolumeCumulative;

                        // A comma follows every position except the last, giving nine fields with
                        // eight separators.
                        if (i < 8) header += ",";
                    }

                    writer.WriteLine(header);
                    foreach (var issvdResults in issvdList)
                    {
                        // The header string is reused for each data row, with the same index
                        // mapping, so values line up under their headings.
                        header = "";
                        for (var i = 0; i <= 8; i++)
                        {
                            if (vm.ReportFormat[0].IncrementIndex == i) header += issvdResults.ContourElevation.ToString();
                            else if (vm.ReportFormat[0].Area2DCutIndex == i) header += issvdResults.AreaCut2D.ToString();
                            else if (vm.ReportFormat[0].Area3DCutIndex == i) header += issvdResults.AreaCut3D.ToString();
                            else if (vm.ReportFormat[0].Area2DFillIndex == i) header += issvdResults.AreaFill2D.ToString();
                            else if (vm.ReportFormat[0].Area3DFillIndex == i) header += issvdResults.AreaFill3D.ToString();
                            else if (vm.ReportFormat[0].CutVolumeIndex == i) header += issvdResults.IncrementalVolumeCut.ToString();
                            else if (vm.ReportFormat[0].FillVolumeIndex == i) header += issvdResults.IncrementalVolumeFill.ToString();
                            else if (vm.ReportFormat[0].CumulativeCutVolumeIndex == i) header += issvdResults.CumulativeVolumeCut.ToString();
                            else if (vm.ReportFormat[0].CumulativeFillVolumeIndex == i) header += issvdResults.CumulativeVolumeFill.ToString();

                            if (i < 8) header += ",";
                        }

                        writer.WriteLine(header);
                    }
                }
                // The shell first tries to open the written CSV with whatever program is
                // associated with its extension.
                if (System.IO.File.Exists(outPath))
                {
                    try
                    {
                        Process.Start(outPath);
                    }
                    catch
                    {
                        // If the shell cannot open the CSV through its file association, it is
                        // handed to Notepad instead, and a failure there is ignored.
                        try
                        {
                            Process.Start("notepad.exe", outPath);
                        }
                        catch
                        {
                        }
                    }
                }

                // Committing keeps every stage, volume and area surface and its layers; aborting
                // discards them all.
                if (vm.SaveSurfacesToDwg) trans.Commit();
                else trans.Abort();
            }
        }

        #endregion

        #region Support Page
        /// <summary>
        /// NoUndoMarker keeps this command from adding an undo step, since it only shows palettes.
        /// </summary>
        [CommandMethod("MELMEVEX_SptSupport", CommandFlags.NoUndoMarker)]
        public static void SupportCommand()
        {
            // The palette set is created or fetched, and its palettes are scanned by name to see
            // which links already exist.
            var cmmnds = ZaldeRia.PaletteSet.SurfaceToolsPaletteSet.Create();
            var bWebAdded = false;
            var bYouTube = false;
            var bHelpDesk = false;
            foreach (Autodesk.AutoCAD.Windows.Palette pal in cmmnds)
            {
                if (pal.Name == "Website") bWebAdded = true;
                if (pal.Name == "YouTube") bYouTube = true;
                if (pal.Name == "Support Page") bHelpDesk = true;
            }

            // A link palette is added only if missing, so running the command again does not
            // duplicate it.
            if (!bWebAdded) cmmnds.Add("Website", new Uri(@"http://www.surface-tools.example/"));
            if (!bYouTube) cmmnds.Add("YouTube", new Uri(@"https://www.youtube.com/watch?v=VIDEO_ID&list=PLAYLIST_ID"));
            if (!bHelpDesk) cmmnds.Add("Support Page", new Uri(appCommon.software.HelpDeskLink));
            // The palette set is shown whether or not any palette was added.
            cmmnds.Visible = true;
        }
        #endregion

        #endregion
    }
}
