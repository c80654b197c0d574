/*
 * Adds Civil 3D commands for surfaces and their labels. Each command entry point passes control to
 * a worker method. The worker gathers its input through prompts or a dialog's view model and then
 * does its database work inside a transaction. The boundary command extracts plan borders from
 * chosen surfaces, can flatten them to 2D polylines, and moves them to a picked or style-derived
 * layer. The other commands reset spot label rotations, flip the visibility of one surface style
 * component, and gather selected elevation, slope and contour labels into one collection.
 */
using System;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.Runtime;

using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

using MELMEVEX_AppCoreResources.Core;

using LorroRen.Enums;

using CalviVex.Localization;
using CalviVex.Modules;

using MELMEVEX_SurfaceUI.Views;

using SolsaTix.Classes;

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        [CommandMethod("SPTBoundaryFromSurface")]
        public void InitBoundaryFromSurface()
        {
            var dialog = new ViewSelectSurfaceBoundaryDialogExtended();
            var vm = dialog.ViewModel;
            vm.WhiplashDialog = dialog;
            // The dialog is built before anything else because its view model supplies the
            // selected surfaces and layers. If either count is zero, the command ends without a
            // message.
            if (vm.SelectedSurfacesCount <= 0 || vm.LayersCount <= 0) return;
            // When the view model's ShowDialog flag is false, the work runs on the view model's
            // preset values without showing the window. Otherwise the work runs only if the dialog
            // returns true.
            if (!vm.ShowDialog) Cmd_BoundaryFromSurface(vm);
            else if (dialog.ShowDialog() == true) Cmd_BoundaryFromSurface(vm);
        }

        /// <summary>
        /// For each surface, this fills boundaryIds with plan border entities, turns them into the
        /// final polylines, picks a layer and moves them onto it. One transaction covers every
        /// surface and is committed after the loop. If any surface throws, the using block ends
        /// without Commit.
        /// </summary>
        private void Cmd_BoundaryFromSurface(BridaLor.ViewModels.VmExtractBoundaryFromSurface vm)
        {
            using (AutoCAD.ActiveDocument.LockDocument())
            using (var tr = AutoCAD.Database.TransactionManager.StartTransaction())
            {
                foreach (var s in vm.SelectedSurfaces)
                {
                    var boundaryIds = new ObjectIdCollection();
                    // The surface is looked up by its name, not by an id held in the view model.
                    var surface = Civil3D.SurfaceByName(s.Name);
                    switch (s.Type)
                    {
                        // All has no border to extract, so boundaryIds stays empty. The later
                        // steps then move nothing and report a count of 0 for this surface.
                        case SurfaceType.All:
                            break;

                        case SurfaceType.Tin:
                            var tinSurface = surface as TinSurface;
                            foreach (ObjectId boundary in tinSurface.ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan)) { boundaryIds.Add(boundary); }
                            break;

                        case SurfaceType.Grid:
                            var gridSurface = surface as GridSurface;
                            foreach (ObjectId boundary in gridSurface.ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan)) { boundaryIds.Add(boundary); }
                            break;

                        case SurfaceType.Volume:
                            var tinVolumeSurface = surface as TinVolumeSurface;
                            // A volume surface is not extracted directly. A temporary TIN surface
                            // is created and given the volume surface's style, and the volume
                            // surface is pasted into it. The temporary surface's border is
                            // extracted, and then the temporary surface is erased so that only the
                            // border entities remain.
                            var existsExtractionId = TinSurface.Create(AutoCAD.Active.Database, "tempExtractionSurface");
                            var existsExtractionDBObject = AutoCAD.GetDBObject(existsExtractionId, OpenMode.ForWrite) as TinSurface;
                            existsExtractionDBObject.StyleId = tinVolumeSurface.StyleId;
                            existsExtractionDBObject.PasteSurface(tinVolumeSurface.ObjectId);
                            foreach (ObjectId boundary in existsExtractionDBObject.ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan)) { boundaryIds.Add(boundary); }
                            existsExtractionDBObject.Erase();
                            break;
                    }


                    var polylineIds = new ObjectIdCollection();
                    // With Use3DPolyline set, the extracted 3D entities become the output
                    // unchanged.
                    if (vm.Use3DPolyline)
                    {
                        foreach (ObjectId id in boundaryIds) polylineIds.Add(id);
                    }
                    else
                    {
                        foreach (ObjectId id in boundaryIds)
                        {
                            // The converted entity's id replaces the original in the output list.
                            // The conversion reads the original, so the original is erased only
                            // afterwards.
                            polylineIds.Add(AutoCAD.ConvertPolyline3dTo2d(id));
                            var entity = tr.GetObject(id, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Entity;
                            entity.Erase();
                        }
                    }

                    // The default target is the layer the user picked by name. With
                    // LayerOptionStyle set, it becomes the layer of display component 2 in the
                    // style's plan view, the same index the toggle command uses for its Boundary
                    // keyword.
                    var layerID = AutoCAD.Layers.LayerId(vm.SelectedLayerName);
                    if (vm.LayerOptionStyle)
                    {
                        var displayStyle = s.Style.GetDisplayStyle(2, ObjectDisplayView.Plan) as DisplayStyle;
                        layerID = AutoCAD.Layers.LayerId(displayStyle.Layer);
                    }
                    var layer = tr.GetObject(layerID, OpenMode.ForRead) as LayerTableRecord;
                    // An off or frozen layer would hide the new polylines, so the user is asked
                    // whether to turn it on. The question's wording depends on whether the layer
                    // came from the style or from the dialog. If the answer is not Yes, the layer
                    // is left alone and the polylines still go onto it.
                    if (layer.IsOff || layer.IsFrozen)
                    {
                        string question = vm.LayerOptionStyle ? MessageStrings.MessageSurfaceStyleLayerOffAskTurnOn : MessageStrings.MessageLayerOffAskTurnOn;
                        if (UiUtility.ShowMessageBoxQuestion(ErrorMessages.ErrorLayerVisibilityIssue, MessageStrings.MessageSelectedLayerIsOff, question) == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                        {
                            // The record was opened for read, so UpgradeOpen makes it writable
                            // within the same transaction before the flags change.
                            layer.UpgradeOpen();
                            try
                            {
                                // Both flags are set to false, so the layer ends up on and
                                // thawed. Errors are ignored, so the layer can stay as it was.
                                layer.IsOff = false;
                                layer.IsFrozen = false;
                            }
                            catch (System.Exception) { /*do nothing*/ }
                        }
                    }
                    // The count message prints once per surface, so choosing three surfaces gives
                    // three lines.
                    foreach (ObjectId polylineId in polylineIds) { AutoCAD.Layers.ChangeLayer(polylineId, layerID); }
                    AutoCAD.Active.WriteMessage(string.Format(MessageStrings.MessageSurfaceBoundariesCreated, polylineIds.Count));

                }
                tr.Commit();
            }
        }

        [CommandMethod("SPTResetspotlabelangle")]
        public void InitResetspotlabelangle()
        {
            Cmd_Resetspotlabelangle();
        }

        /// <summary>
        /// Sets both the label rotation and its anchor marker rotation to 0 for each selected spot
        /// elevation label. Each label has its own try block, so a label that fails is skipped and
        /// the rest are still reset before the single commit.
        /// </summary>
        private void Cmd_Resetspotlabelangle()
        {
            var spotLabelIds = SolsaTix.Modules.Selections.SelectByType<SurfaceElevationLabel>(PromptStrings.PromptSelectSurfaceSpotLabelsToResetAngle);
            using (AutoCAD.ActiveDocument.LockDocument())
            using (var tr = AutoCAD.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in spotLabelIds)
                {
                    try
                    {
                        var spotLabel = tr.GetObject(id, OpenMode.ForWrite) as SurfaceElevationLabel;
                        // The as cast yields null for an object that is not an elevation label,
                        // and such an object is skipped.
                        if (spotLabel != null)
                        {
                            spotLabel.RotationAngle = 0;
                            spotLabel.AnchorMarkerRotationAngle = 0;
                        }
                    }
                    catch (System.Exception) { /*do nothing*/ }
                }
                tr.Commit();
            }
        }

        [CommandMethod("SPTSurfaceStyleToggle")]
        public void InitSurfaceStyleToggle()
        {
            Cmd_SurfaceStyleToggle();
        }

        /// <summary>
        /// Flips the visibility of one surface style component in plan or model view. Surface
        /// selection tries TIN, then grid, then volume surfaces. A null id from one prompt leads to
        /// the next type's prompt, and the command stops only when all three prompts return null.
        /// </summary>
        public void Cmd_SurfaceStyleToggle()
        {
            var userInput = new Settings.SettingsSurfaceStyleToggle();
            var surfId = SolsaTix.Modules.Selections.PromptForEntityByType<TinSurface>(AutoCAD.Active.Editor, PromptStrings.PromptSelectSurface, out var _);
            if (surfId.IsNull) surfId = SolsaTix.Modules.Selections.PromptForEntityByType<GridSurface>(AutoCAD.Active.Editor, PromptStrings.PromptSelectSurface, out var _);
            if (surfId.IsNull) surfId = SolsaTix.Modules.Selections.PromptForEntityByType<TinVolumeSurface>(AutoCAD.Active.Editor, PromptStrings.PromptSelectSurface, out var _);
            if (surfId.IsNull) return;
            var promptResult = SolsaTix.Modules.Selections.PromptForStyleToggleDrawingObjects(AutoCAD.Active.Editor);
            if (promptResult.Status != PromptStatus.OK) { return; }

            // An answer other than the two view keywords leaves PromptForPlanView at the settings
            // object's default.
            if (promptResult.StringResult == Keywords.KeywordPlanView) userInput.PromptForPlanView = true;
            if (promptResult.StringResult == Keywords.KeywordModelView) userInput.PromptForPlanView = false;

            // The component prompt is chosen by view and is given the first answer.
            if (userInput.PromptForPlanView == true) promptResult = SolsaTix.Modules.Selections.PromptForStyleToggleSurfaceStyles(AutoCAD.Active.Editor, promptResult.StringResult);
            else promptResult = SolsaTix.Modules.Selections.PromptForStyleToggleSurfaceStylesModelView(AutoCAD.Active.Editor, promptResult.StringResult);
            if (promptResult.Status != PromptStatus.OK) { return; }

            userInput.SelectedDisplayStyle = promptResult.StringResult;

            using (AutoCAD.ActiveDocument.LockDocument())
            using (var tr = AutoCAD.Database.TransactionManager.StartTransaction())
            {
                var surf = new SolsaTix.Objects.Surface(surfId);
                // This holds the style's name, not the surface's name, for the output message. It
                // stays empty when the surface has no style.
                var surfName = "";
                if (surf.Style != null) surfName = surf.Style.Name;
                bool result = true;
                DisplayStyle displayStyle = null;
                // Each component keyword maps to a fixed display style index, read in the view
                // chosen earlier. For example, Boundary reads index 2 and Watersheds reads index
                // 11. A keyword outside this list leaves displayStyle null, so nothing is toggled
                // or printed, and the commit below still runs.
                if (promptResult.StringResult == Keywords.KeywordBoundary) displayStyle = (DisplayStyle)surf.Style.GetDisplayStyle(2, userInput.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                else if (promptResult.StringResult == Keywords.KeywordDirections) displayStyle = (DisplayStyle)surf.Style.GetDisplayStyle(7, userInput.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                else if (promptResult.StringResult == Keywords.KeywordElevations) displayStyle = (DisplayStyle)surf.Style.GetDisplayStyle(8, userInput.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                else if (promptResult.StringResult == Keywords.KeywordGridded) displayStyle = (DisplayStyle)surf.Style.GetDisplayStyle(6, userInput.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                else if (promptResult.StringResult == Keywords.KeywordMajorContours) displayStyle = (DisplayStyle)surf.Style.GetDisplayStyle(3, userInput.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                else if (promptResult.StringResult == Keywords.KeywordMinorContours) displayStyle = (DisplayStyle)surf.Style.GetDisplayStyle(4, userInput.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                else if (promptResult.StringResult == Keywords.KeywordPoints) displayStyle = (DisplayStyle)surf.Style.GetDisplayStyle(0, userInput.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                else if (promptResult.StringResult == Keywords.KeywordSlopeArrows) displayStyle = (DisplayStyle)surf.Style.GetDisplayStyle(10, userInput.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                else if (promptResult.StringResult == Keywords.KeywordSlopes) displayStyle = (DisplayStyle)surf.Style.GetDisplayStyle(9, userInput.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                else if (promptResult.StringResult == Keywords.KeywordTriangles) displayStyle = (DisplayStyle)surf.Style.GetDisplayStyle(1, userInput.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                else if (promptResult.StringResult == Keywords.KeywordUserContours) displayStyle = (DisplayStyle)surf.Style.GetDisplayStyle(5, userInput.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                else if (promptResult.StringResult == Keywords.KeywordWatersheds) displayStyle = (DisplayStyle)surf.Style.GetDisplayStyle(11, userInput.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                if (displayStyle != null)
                {
                    // The new visibility is the inverse of the stored one, so repeating the
                    // command with the same answers restores the original state. The message
                    // reports the new state as the lower-cased On or Off keyword.
                    displayStyle.Visible = !displayStyle.Visible;
                    result = displayStyle.Visible;
                    AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageSurfStyleToggleOutput, surfName, promptResult.StringResult.ToLower(), (result ? Keywords.KeywordOn.ToLower() : Keywords.KeywordOff.ToLower())));
                }
                tr.Commit();
            }

        }

        [CommandMethod("SPTSurfaceLabelsExport")]
        public void InitSurfaceLabelsExport()
        {
            Cmd_SurfaceLabelsExport();
        }

        /// <summary>
        /// Sorts the selected elevation labels, slope labels and contour label groups into the
        /// three lists of one SurfaceLabels object. It returns early when nothing is selected or
        /// the seed file prompt is not confirmed.
        /// </summary>
        private void Cmd_SurfaceLabelsExport()
        {
            var labelsToExport = new ZaldeRia.Objects.SurfaceLabels();
            var selectionIds = SolsaTix.Modules.Selections.SelectByType<SurfaceElevationLabel, SurfaceSlopeLabel, SurfaceContourLabelGroup>(PromptStrings.PromptSelectLabelGroupsToExport);
            if (selectionIds.Count < 1) { return; }
            var createOutputDxf = Modules.ShowYesNo(PromptStrings.PromptExportToDxf, Keywords.KeywordYes);

            var promptSeedFile = new PromptOpenFileOptions("\n" + PromptStrings.PromptSelectSeedFile + " ");
            // PreferCommandLine asks for the file name on the command line instead of through a
            // file dialog.
            promptSeedFile.PreferCommandLine = true;

            PromptFileNameResult resultSeedFile = AutoCAD.Active.Editor.GetFileNameForOpen(promptSeedFile);

            string seedFilepath = null;
            if (resultSeedFile.Status != PromptStatus.OK) { return; }
            else seedFilepath = resultSeedFile.StringResult;


            using (var tr = AutoCAD.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in selectionIds)
                {
                    // Comparing ObjectClass with each managed type's RX class sorts an id without
                    // opening the object. The comparison is an exact class match, and since the
                    // three classes differ, an id can land in at most one list.
                    if (id.ObjectClass == RXObject.GetClass(typeof(SurfaceElevationLabel)))
                    {
                        labelsToExport.SurfaceElevationLabels.Add(new SolsaTix.Objects.Labels.SurfaceElevationLabel(id));
                    }
                    if (id.ObjectClass == RXObject.GetClass(typeof(SurfaceSlopeLabel)))
                    {
                        labelsToExport.SurfaceSlopeLabels.Add(new SolsaTix.Objects.Labels.SurfaceSlopeLabel(id));

                    }
                    if (id.ObjectClass == RXObject.GetClass(typeof(SurfaceContourLabelGroup)))
                    {
                        labelsToExport.SurfaceContourLabelsGroup.Add(new SolsaTix.Objects.Labels.SurfaceContourLabelGroup(id));
                    }
                }
            }
        }


    }
}
