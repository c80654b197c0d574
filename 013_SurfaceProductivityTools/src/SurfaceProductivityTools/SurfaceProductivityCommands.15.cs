/*
 * Adds Civil 3D commands for surfaces and their labels. One command extracts surface borders as
 * polylines and moves them to a chosen layer. Two commands change spot elevation label rotation,
 * one toggles the visibility of one surface style component, and one sorts selected labels by
 * their runtime class. Each command takes its input from a dialog or the command line before it
 * opens a transaction through SolsaTix.Classes.AutoCAD.StartTransaction, and it writes to the
 * drawing only inside that transaction. The style toggle command also keeps its keyword choices in
 * saved application settings, so each run depends on what earlier runs saved.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using MELMEVEX_AppCoreResources.Core;
using LorroRen.Enums;
using LorroRen.Interfaces;
using SolsaTix.Classes;
using SolsaTix.Classes.Jigs;
using SolsaTix.Extensions;
using SolsaTix.Modules;
using BridaLor.ViewModels;
using CalviVex.Localization;

namespace SurfaceProductivityTools
{
    #region Surface Productivity Commands

    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        /// <summary>
        /// Creates border polylines for each surface chosen in a dialog. The surfaces, the 2D/3D
        /// choice and the layer choice all come from the view model after the dialog closes. All
        /// surfaces are handled in one transaction, which is committed once after the last surface.
        /// </summary>
        [CommandMethod("SurfaceBoundaryFromSelection", CommandFlags.AuditPostCommand)]
        public void SurfaceBoundaryFromSelection()
        {
            // The view model is kept after the dialog closes, because every later step reads the
            // user's choices from it.
            var vm = new VmExtractBoundaryFromSurface();
            var view = new BridaLor.Views.ExtractBoundaryFromSurface
            {
                DataContext = vm,
                Icon = Surface.Properties.Resources.Logo.ToImageSource()
            };
            // ShowDialog blocks until the window closes, so the Cancelled flag checked below
            // already holds the user's final answer.
            view.ShowDialog();
            ConfirmStart();
            // On cancel the method returns before any transaction is started, so the drawing is
            // left unchanged.
            if (vm.Cancelled)
            {
                return;
            }
            var tr = SolsaTix.Classes.AutoCAD.StartTransaction();
            // Each selected item supplies a name and a type. The name finds the drawing surface
            // and the type picks the cast and the extraction route.
            foreach (ISurface surface in vm.SelectedSurfaces)
            {
                // The list is rebuilt for each surface, so the message at the end of the loop
                // counts only that surface's polylines.
                var boundaryIds = new ObjectIdCollection();
                var civ3DSurface = Civil3D.SurfaceByName(surface.Name);
                switch (surface.Type)
                {
                    // TIN and grid surfaces extract their borders directly in the plan setting,
                    // and every returned polyline id is collected.
                    case SurfaceType.TinSurface:
                        var tinSurface = civ3DSurface as TinSurface;
                        foreach (ObjectId plineId in tinSurface.ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan))
                        {
                            boundaryIds.Add(plineId);
                        }
                        break;
                    case SurfaceType.GridSurface:
                        var gridSurface = civ3DSurface as GridSurface;
                        foreach (ObjectId plineId in gridSurface.ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan))
                        {
                            boundaryIds.Add(plineId);
                        }
                        break;
                    // This branch does not extract from the volume surface itself. It copies the
                    // volume surface into a temporary TIN surface with PasteSurface and extracts
                    // the border from that copy.
                    case SurfaceType.TinVolumeSurface:
                        var tinVolSurface = civ3DSurface as TinVolumeSurface;
                        // create a temp surface
                        var tempSurface = SolsaTix.Classes.AutoCAD.GetDBObject(TinSurface.Create(SolsaTix.Classes.AutoCAD.Active.Database, "tempExtractionSurface")) as TinSurface;
                        // The temporary surface takes the volume surface's style before the paste
                        // and extraction.
                        tempSurface.StyleId = tinVolSurface.StyleId;
                        tempSurface.PasteSurface(tinVolSurface.ObjectId);
                        foreach (ObjectId plineId in tempSurface.ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan))
                        {
                            boundaryIds.Add(plineId);
                        }
                        // The temporary surface is erased in the same transaction once its border
                        // ids are collected, so only the polylines stay after the commit.
                        tempSurface.Erase();
                        break;
                    // Survey surfaces add no ids, so the layer steps below have nothing to move
                    // and the message reports 0.
                    case SurfaceType.SurveySurface:
                        break;
                }
                var plinesIds = new ObjectIdCollection();
                // With the 3D option set, the extracted ids are used as they are.
                if (vm.Use3DPolyline)
                {
                    foreach (ObjectId plineId in boundaryIds)
                    {
                        plinesIds.Add(plineId);
                    }
                }
                else
                {
                    // Otherwise each extracted polyline goes through ConvertPolyline3dTo2d and
                    // only the returned id is kept. The extracted entity is then opened for write
                    // and erased, so only the converted copy stays in the drawing.
                    foreach (ObjectId plineId in boundaryIds)
                    {
                        plinesIds.Add(SolsaTix.Classes.AutoCAD.ConvertPolyline3dTo2d(plineId));
                        (tr.GetObject(plineId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Entity).Erase();
                    }
                }
                // The layer named in the dialog is the default target.
                var layerId = SolsaTix.Classes.AutoCAD.Layers.LayerId(vm.SelectedLayerName);
                // With the style option set, the target becomes the layer of the surface style's
                // plan-view border component. This replaces the dialog choice for this surface
                // only.
                if (vm.LayerOptionStyle)
                {
                    layerId = SolsaTix.Classes.AutoCAD.Layers.LayerId((surface.Style.GetDisplayStyle((int)SurfaceDisplayStyleType.Border, ObjectDisplayView.Plan) as DisplayStyle).Layer);
                }
                // The layer is opened for read only. It is upgraded to write below only when the
                // user agrees to change it.
                var layer = tr.GetObject(layerId, OpenMode.ForRead) as LayerTableRecord;
                // The question is asked only when the target layer is off or frozen. The new
                // polylines would not show on such a layer.
                if (layer.IsOff || layer.IsFrozen)
                {
                    // The follow-up text depends on where the layer came from: either the surface
                    // style or the layer picked in the dialog.
                    var m1 = vm.LayerOptionStyle ? MessageStrings.MessageSurfaceStyleLayerOffAskTurnOn : MessageStrings.MessageLayerOffAskTurnOn;
                    var warningResult = UiUtility.ShowMessageBoxQuestion(ErrorMessages.ErrorLayerVisibilityIssue, MessageStrings.MessageSelectedLayerIsOff, m1);
                    if (warningResult == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                    {
                        // UpgradeOpen switches the already opened record to write, so the flags
                        // can be changed without opening it again.
                        layer.UpgradeOpen();
                        // Any exception while setting the flags is ignored. The layer may keep its
                        // state, and the command still moves the polylines.
                        try
                        {
                            layer.IsOff = false;
                            layer.IsFrozen = false;
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                // The polylines are moved to the target layer whatever the user answered, so they
                // can end up on a layer that stays hidden.
                foreach (ObjectId plineId in plinesIds)
                {
                    SolsaTix.Classes.AutoCAD.Layers.ChangeLayer(plineId, layerId);
                }

                // The count is the number of kept ids. For example, a surface with an outer border
                // and one hole that gives two polylines reports 2.
                SolsaTix.Classes.AutoCAD.Active.WriteMessage(string.Format(MessageStrings.MessageSurfaceBoundariesCreated, plinesIds.Count));

            }

            // This single commit keeps the polylines, the erased originals and the erased
            // temporary surfaces for every surface together.
            tr.Commit();
        }

        /// <summary>
        /// Sets one rotation angle on surface spot elevation labels. The angle comes from a picked
        /// label, either its existing angle or a new one from an interactive jig.
        /// </summary>
        [CommandMethod("SpotElevationSetRotation", CommandFlags.AuditPostCommand)]
        public void RotateSpotElevations()
        {
            var spotLabelIds = new ObjectIdCollection();
            using (var tr = SolsaTix.Classes.AutoCAD.StartTransaction())
            {
                // Highlighting is switched on here and off again just before the commit, so the
                // two calls must stay paired around the prompts.
                SolsaTix.Classes.AutoCAD.HighlightEntities(tr, spotLabelIds, true);
                bool? isPickFirst = false;
                Autodesk.AutoCAD.Geometry.Point3d pt = new Autodesk.AutoCAD.Geometry.Point3d();
                // The pick is limited to SurfaceElevationLabel. A null id means nothing valid was
                // picked, and the command then only removes the highlight and commits.
                var selId = SolsaTix.Modules.Selections.PromptForEntityByType<SurfaceElevationLabel>(SolsaTix.Classes.AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceSpotLabelForAngle, ref pt, ref isPickFirst);
                if(!selId.IsNull)
                {
                    // The label is opened for write because the jig may move and rotate it
                    // directly.
                    var firstSpotLabel = tr.GetObject(selId, OpenMode.ForWrite) as SurfaceElevationLabel;
                    if (firstSpotLabel != null)
                    {
                        // The value true means a new angle must be picked with the jig. It becomes
                        // false only when the user keeps the existing angle.
                        var spotAngle = true;
                        var currentSpotLabelAngle = firstSpotLabel.RotationAngle;
                        // A label at rotation 0 goes straight to the jig. For example, a label at
                        // 0.5 radians first asks whether to reuse 0.5.
                        if (currentSpotLabelAngle != 0)
                        {
                            //if an angle already exist then prompt user with option to use the existing angle or select the new one
                            var usePromptStr = System.Environment.NewLine + PromptStrings.PromptSelectSurfaceSpotLabelUseExistingAngle + " ";
                            // The keyword starts as Yes and is replaced by the user's answer
                            // through the ref argument.
                            var keyResult = Keywords.KeywordYes;
                            var keywordList = new List<string> { Keywords.KeywordYes, Keywords.KeywordNo };
                            // Both spotAngle and keyResult are passed by ref, so the prompt can
                            // change either one before the Yes test below.
                            SolsaTix.Modules.Selections.PromptForString(SolsaTix.Classes.AutoCAD.Active.Editor, usePromptStr, ref spotAngle, ref keyResult, keywordList);
                            if (keyResult == Keywords.KeywordYes)
                            {
                                spotAngle = false;
                            }
                        }
                        //promt and rotate spot elevation label jigging 
                        if (spotAngle)
                        {
                            // If the jig is not accepted, the label's original angle stays the
                            // value applied below.
                            if (SpotElevationMoveRotateJig.Jig(firstSpotLabel))
                                currentSpotLabelAngle = SpotElevationMoveRotateJig.mRotation;
                        }
                        //rotate rest of the spot labels
                        foreach (ObjectId Label in spotLabelIds)
                        {
                            // A label that fails to open or update is skipped, so one bad id does
                            // not stop the others.
                            try
                            {
                                var spotLabel = tr.GetObject(Label, OpenMode.ForWrite) as SurfaceElevationLabel;
                                if (spotLabel != null)
                                {
                                    // The label and its anchor marker get the same angle, so the
                                    // marker turns with the text.
                                    spotLabel.RotationAngle = currentSpotLabelAngle;
                                    spotLabel.AnchorMarkerRotationAngle = currentSpotLabelAngle;
                                }
                            }
                            catch (System.Exception) { continue; }
                        }
                    }
                }
                // Highlighting is switched off before the transaction is committed, so the
                // rotation changes are kept.
                SolsaTix.Classes.AutoCAD.HighlightEntities(tr, spotLabelIds, false);
                tr.Commit();
            }

        }

        /// <summary>
        /// Resets the rotation of every collected spot elevation label to zero on both the label
        /// and its anchor marker. Labels that fail to open are skipped.
        /// </summary>
        [CommandMethod("SpotElevationClearRotation", CommandFlags.AuditPostCommand)]
        public void ClearRotation()
        {
            var spotLabelIds = new ObjectIdCollection();
            using (var tr = SolsaTix.Classes.AutoCAD.StartTransaction())
            {
                foreach (ObjectId Label in spotLabelIds)
                {
                    // Errors are caught for each label, so a failure on one id moves on to the
                    // next.
                    try
                    {
                        var spotLabel = tr.GetObject(Label, OpenMode.ForWrite) as SurfaceElevationLabel;
                        if (spotLabel != null)
                        {
                            spotLabel.RotationAngle = 0;
                            spotLabel.AnchorMarkerRotationAngle = 0;
                        }
                    }
                    catch (System.Exception) { continue; }
                }
            }

        }

        /// <summary>
        /// Turns the visibility of one surface style component on or off. The components offered as
        /// keywords and the plan or model view come from saved settings, and the user's choice is
        /// written back before the drawing changes.
        /// </summary>
        [CommandMethod("SurfaceStyleToggle", CommandFlags.AuditPostCommand)]
        public void SurfaceStyleToggle()
        {
            // A TIN surface is requested first. If that prompt returns a null id, a grid surface
            // is requested instead, and the command ends only when both prompts return null.
            var surfaceId = SolsaTix.Modules.Selections.PromptForEntityByType<TinSurface>(SolsaTix.Classes.AutoCAD.Active.Editor, "Select a TIN Surface." + Environment.NewLine);

            if (surfaceId == ObjectId.Null)
            {
                surfaceId = SolsaTix.Modules.Selections.PromptForEntityByType<GridSurface>(SolsaTix.Classes.AutoCAD.Active.Editor, PromptStrings.PromptSelectGridSurface);
                if (surfaceId == ObjectId.Null)
                {
                    return;
                }
            }

            // The default settings instance is shared, so changes made below reach the Save call
            // further down.
            var settings = Properties.SettingsSurfaceStyleToggle.Default;
            var alertMessage = new StringBuilder();
            alertMessage.Append(Environment.NewLine);
            alertMessage.Append(PromptStrings.PromptFollowingStyleOptions + ": ");
            alertMessage.Append(Environment.NewLine);
            var promptString = string.Empty;
            var keywordList = new List<string>();

            // Each component keyword is offered only when its PromptFor flag is set, so turning a
            // flag off hides that component from the prompt.
            if (settings.PromptForBoundary)
            {
                keywordList.Add(CalviVex.Localization.Keywords.KeywordBoundary);
            }
            if (settings.PromptForDirections)
            {
                keywordList.Add(CalviVex.Localization.Keywords.KeywordDirections);
            }
            if (settings.PromptForElevations)
            {
                keywordList.Add(CalviVex.Localization.Keywords.KeywordElevations);
            }
            if (settings.PromptForGridded)
            {
                keywordList.Add(CalviVex.Localization.Keywords.KeywordGridded);
            }
            if (settings.PromptForMajorContours)
            {
                keywordList.Add(CalviVex.Localization.Keywords.KeywordMajorContours);
            }
            if (settings.PromptForMinorContours)
            {
                keywordList.Add(CalviVex.Localization.Keywords.KeywordMinorContours);
            }
            if (settings.PromptForPoints)
            {
                keywordList.Add(CalviVex.Localization.Keywords.KeywordPoints);
            }
            if (settings.PromptForSlopeArrows)
            {
                keywordList.Add(CalviVex.Localization.Keywords.KeywordSlopeArrows);
            }
            if (settings.PromptForUserContours)
            {
                keywordList.Add(CalviVex.Localization.Keywords.KeywordUserContours);
            }
            if (settings.PromptForTriangles)
            {
                keywordList.Add(CalviVex.Localization.Keywords.KeywordTriangles);
            }
            if (settings.PromptForSlopes)
            {
                keywordList.Add(CalviVex.Localization.Keywords.KeywordSlopes);
            }
            if (settings.PromptForWatersheds)
            {
                keywordList.Add(CalviVex.Localization.Keywords.KeywordWatersheds);
            }
            // Exactly one view keyword is offered: Plan while PromptForPlanView is true, otherwise
            // Model.
            var planKeyword = CalviVex.Localization.Keywords.KeywordPlanView;
            if (!settings.PromptForPlanView)
            {
                planKeyword = CalviVex.Localization.Keywords.KeywordModelView;
            }
            keywordList.Add(planKeyword);

            // The list of offered choices is placed before the prompt text. The returned
            // StringResult holds the chosen keyword, which the checks below compare.
            var promptResult = SolsaTix.Modules.Selections.PromptForString(SolsaTix.Classes.AutoCAD.Active.Editor, alertMessage + "\n" + PromptStrings.PromptSurfaceStyleToggle + " ", ref promptString, ref settings.PromptForString, keywordList);

            // Choosing a component sets its flag true again, which it already was for it to be
            // offered.
            if (promptResult.StringResult == CalviVex.Localization.Keywords.KeywordBoundary)
            {
                settings.PromptForBoundary = true;
            }
            else if (promptResult.StringResult == CalviVex.Localization.Keywords.KeywordDirections)
            {
                settings.PromptForDirections = true;
            }
            else if (promptResult.StringResult == CalviVex.Localization.Keywords.KeywordElevations)
            {
                settings.PromptForElevations = true;
            }
            else if (promptResult.StringResult == CalviVex.Localization.Keywords.KeywordGridded)
            {
                settings.PromptForGridded = true;
            }
            else if (promptResult.StringResult == CalviVex.Localization.Keywords.KeywordMajorContours)
            {
                settings.PromptForMajorContours = true;
            }
            else if (promptResult.StringResult == CalviVex.Localization.Keywords.KeywordMinorContours)
            {
                settings.PromptForMinorContours = true;
            }
            else if (promptResult.StringResult == CalviVex.Localization.Keywords.KeywordPoints)
            {
                settings.PromptForPoints = true;
            }
            else if (promptResult.StringResult == CalviVex.Localization.Keywords.KeywordSlopeArrows)
            {
                settings.PromptForSlopeArrows = true;
            }
            else if (promptResult.StringResult == CalviVex.Localization.Keywords.KeywordSlopes)
            {
                settings.PromptForSlopes = true;
            }
            else if (promptResult.StringResult == CalviVex.Localization.Keywords.KeywordTriangles)
            {
                settings.PromptForTriangles = true;
            }
            else if (promptResult.StringResult == CalviVex.Localization.Keywords.KeywordUserContours)
            {
                settings.PromptForUserContours = true;
            }
            else if (promptResult.StringResult == CalviVex.Localization.Keywords.KeywordWatersheds)
            {
                settings.PromptForWatersheds = true;
            }
            else if (promptResult.StringResult == planKeyword)
            {
                settings.PromptForPlanView = !settings.PromptForPlanView;
            }

            // Saving here keeps the choices for later runs, even when no display component is
            // toggled below.
            settings.Save();

            using (var tr = SolsaTix.Classes.AutoCAD.StartTransaction())
            {
                // The wrapper is created inside the transaction, and the style name stays empty
                // when the surface has no style.
                var surface = new SolsaTix.Objects.Surface(surfaceId);
                var styleName = "";
                if (surface.Style != null)
                {
                    styleName = surface.Style.Name;
                }
                var isDisplayVisible = true;
                DisplayStyle dStyle = null;
                // The chosen keyword picks the matching display component. The view used is plan
                // or model according to the view flag, which may have just changed above.
                if (promptResult.StringResult == Keywords.KeywordBoundary)
                {
                    dStyle =
                        (DisplayStyle)surface.Style.GetDisplayStyle((int)SurfaceDisplayStyleType.Border,
                            settings.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                }
                else if (promptResult.StringResult == Keywords.KeywordDirections)
                {
                    dStyle =
                        (DisplayStyle)surface.Style.GetDisplayStyle((int)SurfaceDisplayStyleType.Directions,
                            settings.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                }
                else if (promptResult.StringResult == Keywords.KeywordElevations)
                {
                    dStyle =
                        (DisplayStyle)surface.Style.GetDisplayStyle((int)SurfaceDisplayStyleType.Elevations,
                            settings.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                }
                else if (promptResult.StringResult == Keywords.KeywordGridded)
                {
                    dStyle =
                        (DisplayStyle)surface.Style.GetDisplayStyle((int)SurfaceDisplayStyleType.Gridded,
                            settings.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                }
                else if (promptResult.StringResult == Keywords.KeywordMajorContours)
                {
                    dStyle =
                        (DisplayStyle)surface.Style.GetDisplayStyle((int)SurfaceDisplayStyleType.MajorContour,
                            settings.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                }
                else if (promptResult.StringResult == Keywords.KeywordMinorContours)
                {
                    dStyle =
                        (DisplayStyle)surface.Style.GetDisplayStyle((int)SurfaceDisplayStyleType.MinorContour,
                            settings.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                }
                else if (promptResult.StringResult == Keywords.KeywordPoints)
                {
                    dStyle =
                        (DisplayStyle)surface.Style.GetDisplayStyle((int)SurfaceDisplayStyleType.Points,
                            settings.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                }
                else if (promptResult.StringResult == Keywords.KeywordSlopeArrows)
                {
                    dStyle =
                        (DisplayStyle)surface.Style.GetDisplayStyle((int)SurfaceDisplayStyleType.SlopeArrows,
                            settings.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                }
                else if (promptResult.StringResult == Keywords.KeywordSlopes)
                {
                    dStyle =
                        (DisplayStyle)surface.Style.GetDisplayStyle((int)SurfaceDisplayStyleType.Slopes,
                            settings.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                }
                else if (promptResult.StringResult == Keywords.KeywordTriangles)
                {
                    dStyle =
                        (DisplayStyle)surface.Style.GetDisplayStyle((int)SurfaceDisplayStyleType.Triangles,
                            settings.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                }
                else if (promptResult.StringResult == Keywords.KeywordUserContours)
                {
                    dStyle =
                        (DisplayStyle)surface.Style.GetDisplayStyle((int)SurfaceDisplayStyleType.UserContours,
                            settings.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                }
                else if (promptResult.StringResult == Keywords.KeywordWatersheds)
                {
                    dStyle =
                        (DisplayStyle)surface.Style.GetDisplayStyle((int)SurfaceDisplayStyleType.Watersheds,
                            settings.PromptForPlanView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
                }

                // When the view keyword was chosen, no component matches and dStyle stays null, so
                // nothing is toggled and no message is written.
                if (dStyle != null)
                {
                    // Visibility is flipped rather than set. For example, visible plan major
                    // contours become hidden, and the message ends with the lower-case off
                    // keyword.
                    dStyle.Visible = !dStyle.Visible;
                    isDisplayVisible = dStyle.Visible;
                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(CalviVex.Localization.MessageStrings.MessageSurfStyleToggleOutput, styleName,
                        promptResult.StringResult.ToLower(), isDisplayVisible ? Keywords.KeywordOn.ToLower() : Keywords.KeywordOff.ToLower()));
                }
                // The commit keeps the changed visibility on the surface style.
                tr.Commit();
            }
        }

        /// <summary>
        /// Gathers the selected label ids into three typed lists: spot elevation, slope and contour
        /// group labels.
        /// </summary>
        [CommandMethod("SurfaceLabelsExportCsv2")]
        public void SurfaceLabelsExportCsv2()
        {
            ZaldeRia.Objects.SurfaceLabels labelsToExport = new ZaldeRia.Objects.SurfaceLabels();
            // Get all surface labels
            var selectionIds = Selections.SSGetLabel();
            using (var tr = SolsaTix.Classes.AutoCAD.StartTransaction())
            {
                // Output selection labels as surface labels
                foreach (ObjectId id in selectionIds)
                {
                    // Each id is compared with the exact runtime class of each of the three label
                    // types. An id matching none of them is not added to any list.
                    if (id.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(SurfaceElevationLabel)))
                    {
                        // Each match is wrapped by id in a SolsaTix label object and added to the
                        // list for its type.
                        labelsToExport.SurfaceElevationLabels.Add(new SolsaTix.Objects.Labels.SurfaceElevationLabel(id));
                    }
                    if (id.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(SurfaceSlopeLabel)))
                    {
                        labelsToExport.SurfaceSlopeLabels.Add(new SolsaTix.Objects.Labels.SurfaceSlopeLabel(id));
                    }
                    if (id.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(SurfaceContourLabelGroup)))
                    {
                        labelsToExport.SurfaceContourLabelsGroup.Add(new SolsaTix.Objects.Labels.SurfaceContourLabelGroup(id));
                    }
                }
            }
        }
    }
    #endregion
}
