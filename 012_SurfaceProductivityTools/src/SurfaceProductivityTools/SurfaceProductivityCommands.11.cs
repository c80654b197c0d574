/*
 * Adds the plug-in's AutoCAD/Civil 3D commands for surface work: extracting contours and borders,
 * setting or resetting the rotation of surface spot labels, copying surface style components, and
 * editing settings. It also handles the plug-in's load-time setup. Most commands first check a
 * license through the shared static appDataObject. They then collect input from a modal
 * Dlg_Container dialog or from command-line prompts, and make their drawing edits in a transaction
 * passed to AutoCAD.UsingTransactionCommit. Initialize must run first: it fills the
 * CalviVex.Modules.Globals objects and the static settings fields the commands read, then hooks
 * document events and two ribbon-initialization handlers.
 */
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using MELMEVEX_AppCoreResources.Localization;
using LorroRen.Interfaces;
using SolsaTix.Classes;
using SolsaTix.Objects;
using CalviVex.Globals;
using BridaLor.ViewModels;
using System;
using System.Windows;
using System.Windows.Forms;
using SolsaTix.Modules;
using System.Collections.Generic;
using CalviVex.Localization;
using Autodesk.Civil.DatabaseServices;
using SolsaTix.Classes.Jigs;
using CalviVex.Classes;
using BridaLor;
using Settings;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Ribbon.Extensions;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CalviVex.Modules;
using Autodesk.Civil.ApplicationServices;

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        #region Commands


        /// <summary>
        /// Shows the contour dialog, then extracts contours from every selected surface at every
        /// chosen elevation and gathers all new entity ids so one optional layer move can cover
        /// them at the end.
        /// </summary>
        [CommandMethod("MELMEVEX_SptExtractContours")]
        public static void ExtractContoursCommand()
        {
            // GetLicense takes appData by ref and may change it; when it returns false the command
            // ends before any dialog or prompt.
            if (!CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }
            ILog mLog = CalviVex.Modules.Globals.Application.Logger.CreateLog();
            // The dialog and its view model come from DialogHelper, so the view model is reached
            // later through DataContext rather than through a local reference.
            Dlg_Container dialog = DialogHelper.ExtractContourFromSurface();
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dialog, true);
            // DataContext is read after ShowModalWindow returns, so it still holds the user's
            // selections; the "as" cast yields null if the context is some other type.
            var context = ((FrameworkElement)dialog).DataContext as VmExtractContoursFromSurface;
            // DialogResult is a nullable bool, and GetValueOrDefault turns a window closed without
            // a result into false, so only an accepted dialog does any work.
            if (dialog.DialogResult.GetValueOrDefault())
            {
                // Collects ids across all surfaces and elevations; for example, 2 surfaces and 3
                // elevations give 6 ExtractContoursAt calls, and all their results land here.
                ObjectIdCollection allContours = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
                foreach (ISurface surface in context.SelectedSurfaces)
                {
                    // The Civil 3D surface is found by the name held in the ISurface item, so the
                    // match depends on surface names.
                    var civilSurface = SolsaTix.Classes.Civil3D.SurfaceByName(surface.Name);
                    var extr = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
                    // Only TIN and grid surfaces are handled; any other surface type adds no
                    // contours.
                    if (surface.Type == LorroRen.Enums.SurfaceType.TIN)
                    {
                        Autodesk.Civil.DatabaseServices.TinSurface tinSurface = civilSurface as Autodesk.Civil.DatabaseServices.TinSurface;
                        foreach (var item in context.Elevations)
                        {
                            // Each call returns the ids of the entities it created; extr is
                            // replaced on each pass, so its ids are copied into allContours right
                            // away.
                            extr = tinSurface.ExtractContoursAt(item);
                            foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId oid in extr)
                            { allContours.Add(oid); }
                        }
                    }
                    if (surface.Type == LorroRen.Enums.SurfaceType.GridSurface)
                    {
                        Autodesk.Civil.DatabaseServices.GridSurface gridSurface = civilSurface as Autodesk.Civil.DatabaseServices.GridSurface;
                        foreach (var item in context.Elevations)
                        {
                            extr = gridSurface.ExtractContoursAt(item);
                            foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId oid in extr)
                            { allContours.Add(oid); }
                        }
                    }
                }
                // With UseCurrentLayer set, the contours keep whatever layer extraction gave them.
                if (!context.UseCurrentLayer)
                {
                    // The target layer id is resolved once, before the loop, and then applied to
                    // each contour id.
                    var layer = SolsaTix.Classes.AutoCAD.Layers.LayerId(context.SelectedLayerName);
                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId oid in allContours)
                    {
                        SolsaTix.Classes.AutoCAD.Layers.ChangeLayer(oid, layer);
                    }
                }
            }
        }




        /// <summary>
        /// Extracts the plan border of each selected surface, can turn the borders into 2D
        /// polylines, moves them to a chosen layer or to the surface style's boundary layer, and
        /// reports a count for each surface.
        /// </summary>
        [CommandMethod("MELMEVEX_SptExtractBorder")]
        public static void ExtractBorderCommand()
        {
            if (!CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }
            ILog mLog = CalviVex.Modules.Globals.Application.Logger.CreateLog();
            // The view model is built here and kept in a local variable, so its selections can be
            // read directly after the dialog closes.
            VmExtractBoundaryFromSurface viewModel = new VmExtractBoundaryFromSurface();
            BridaLor.Views.ucExtractBoundariesFromSurface userControl = new BridaLor.Views.ucExtractBoundariesFromSurface();
            Dlg_Container dialog = new Dlg_Container(userControl, viewModel);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dialog, true);

            // Nothing is extracted unless the dialog was accepted; a null or false result ends the
            // command.
            if (dialog.DialogResult.GetValueOrDefault())
            {
                // All extraction, conversion, erasing and layer changes for every surface happen
                // inside one transaction, so the objects opened through "a" share its lifetime.
                AutoCAD.UsingTransactionCommit(SolsaTix.Classes.AutoCAD.Active.Database, a =>
                {
                    foreach (ISurface surface in viewModel.SelectedSurfaces)
                    {
                        // A new collection for each surface, so the conversion, layer move and
                        // count below cover only that surface's borders.
                        var polyIds = new ObjectIdCollection();
                        Autodesk.Civil.DatabaseServices.Surface civilSurface = SolsaTix.Classes.Civil3D.SurfaceByName(surface.Name);
                        switch (surface.Type)
                        {
                            case LorroRen.Enums.SurfaceType.TIN:
                                Autodesk.Civil.DatabaseServices.TinSurface tinSurface = civilSurface as Autodesk.Civil.DatabaseServices.TinSurface;
                                // Plan extraction settings produce the border as seen in plan
                                // view; the returned ids are copied one by one into polyIds.
                                var tinExtractedBoundaryIds = tinSurface.ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan);
                                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId oid in tinExtractedBoundaryIds)
                                {
                                    polyIds.Add(oid);
                                }
                                break;
                            case LorroRen.Enums.SurfaceType.GridSurface:
                                Autodesk.Civil.DatabaseServices.GridSurface gridSurface = civilSurface as Autodesk.Civil.DatabaseServices.GridSurface;
                                var gridExtractedBoundaryIds = gridSurface.ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan);
                                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId oid in gridExtractedBoundaryIds)
                                { polyIds.Add(oid); }
                                break;
                            // A volume surface is not extracted directly. A temporary TIN surface
                            // is created, the volume surface is pasted into it, the border is
                            // extracted from that TIN, and the TIN is erased after its border ids
                            // are copied.
                            case LorroRen.Enums.SurfaceType.VolumeSurface:
                                Autodesk.Civil.DatabaseServices.TinVolumeSurface tinVolSurface = civilSurface as Autodesk.Civil.DatabaseServices.TinVolumeSurface;
                                Autodesk.AutoCAD.DatabaseServices.ObjectId tinSurfId = Autodesk.Civil.DatabaseServices.TinSurface.Create(SolsaTix.Classes.AutoCAD.Active.Database, "tempExtractionSurface");
                                Autodesk.Civil.DatabaseServices.TinSurface createdTinSurface = SolsaTix.Classes.AutoCAD.GetDBObject(tinSurfId) as Autodesk.Civil.DatabaseServices.TinSurface;
                                createdTinSurface.StyleId = tinVolSurface.StyleId;
                                createdTinSurface.PasteSurface(tinVolSurface.ObjectId);
                                var volExtractedBoundaryIds = createdTinSurface.ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan);
                                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId oid in volExtractedBoundaryIds)
                                {
                                    polyIds.Add(oid);
                                }
                                // The temporary TIN is erased only after its border ids have been
                                // copied, so the extracted border entities remain.
                                createdTinSurface.Erase();
                                break;
                            // Parcel surfaces and any unlisted type leave polyIds empty, so the
                            // surface reports a count of zero.
                            case LorroRen.Enums.SurfaceType.ParcelSurface:
                                break;
                            default:
                                break;
                        }

                        //Convert to correct type
                        ObjectIdCollection extractedPolylineIds = new ObjectIdCollection();
                        // With Use3DPolyline, the extracted ids are kept unchanged; otherwise each
                        // one is replaced by a 2D copy.
                        if (viewModel.Use3DPolyline)
                        {
                            foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId oid in polyIds)
                            {
                                extractedPolylineIds.Add(oid);
                            }
                        }
                        else
                        {
                            foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId oid in polyIds)
                            {
                                // The 3D source is converted first and only then opened for write
                                // and erased. This order is needed because conversion reads the
                                // original; erasing it afterwards leaves only the 2D copy.
                                extractedPolylineIds.Add(SolsaTix.Classes.AutoCAD.ConvertPolyline3dTo2d(oid));
                                Entity eraseEntity = a.GetObject(oid, OpenMode.ForWrite) as Entity;
                                eraseEntity.Erase();
                            }
                        }

                        //now move to right layer

                        ObjectId layer = SolsaTix.Classes.AutoCAD.Layers.LayerId(viewModel.SelectedLayerName);
                        // When LayerOptionStyle is set, the layer picked in the dialog is replaced
                        // by the layer of the plan-view boundary display style of the surface's
                        // own style.
                        if (viewModel.LayerOptionStyle)
                        {
                            var polyStyle = surface.Style.GetDisplayStyle(Autodesk.Civil.ComponentType.Boundaries, LorroRen.Enums.ObjectDisplayView.Plan) as Autodesk.Civil.DatabaseServices.Styles.DisplayStyle;
                            layer = SolsaTix.Classes.AutoCAD.Layers.LayerId(polyStyle.Layer);
                        }


                        // The layer is opened only for read; it is upgraded to write further down
                        // only if the user agrees to change it.
                        LayerTableRecord layerRecord = a.GetObject(layer, OpenMode.ForRead) as LayerTableRecord;
                        // New borders on an off or frozen layer would not be visible, so the user
                        // is asked whether to turn the layer on and thaw it.
                        if (layerRecord.IsOff || layerRecord.IsFrozen)
                        {
                            // The wording tells the user whether the hidden layer came from the
                            // surface style or from the dialog's layer choice.
                            string frozenMessage = viewModel.LayerOptionStyle ? MessageStrings.MessageSurfaceStyleLayerOffAskTurnOn : MessageStrings.MessageLayerOffAskTurnOn;
                            var result = UiUtility.ShowMessageBoxQuestion(ErrorMessages.ErrorLayerVisibilityIssue, MessageStrings.MessageSelectedLayerIsOff, frozenMessage);
                            if (result == MelmevexMessageBox.MelmevexMessageBoxResults.Ok)
                            {
                                // UpgradeOpen switches the record to write within the same
                                // transaction. Any exception while clearing the flags is
                                // swallowed, so the layer stays as it was and the command
                                // continues.
                                layerRecord.UpgradeOpen();
                                try { layerRecord.IsOff = false; layerRecord.IsFrozen = false; } catch (System.Exception) { }
                            }
                        }

                        // Borders are moved to the layer whether or not the user agreed to show
                        // it.
                        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId oid in extractedPolylineIds)
                        {
                            SolsaTix.Classes.AutoCAD.Layers.ChangeLayer(oid, layer);
                        }

                        // Written once per surface; a surface that yields 2 borders reports 2, and
                        // an unsupported type reports 0.
                        AutoCAD.Active.WriteMessage(String.Format(MessageStrings.MessageSurfaceBoundariesCreated, extractedPolylineIds.Count));

                    }
                });




            }
        }





        /// <summary>
        /// Opens the settings dialog without a license check; NoUndoMarker keeps the command from
        /// adding an undo mark.
        /// </summary>
        [CommandMethod("MELMEVEX_SptSettings", CommandFlags.NoUndoMarker)]
        public static void SettingsCommand()
        {
            // Settings are read fresh on each run. A null result shows an error naming the
            // settings file and ends the command.
            var set = appDataObject.ReadSettings();
            if (set == null) { UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, Translation.Error_ReadingSettings, string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName)); return; }
            Dlg_Container dialog = DialogHelper.SettingsDialog(set, appDataObject.appData.AppName);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dialog, true);
            // The same settings object that was handed to the dialog is saved, and only when the
            // dialog was accepted.
            if (dialog.DialogResult.GetValueOrDefault()) { GenSettingsFunctions.SaveSettings(appDataObject.appData, set); }
        }

        /// <summary>
        /// Gives every selected spot label the same rotation, taken from one reference label:
        /// either its existing angle or one set interactively with a jig.
        /// </summary>
        [CommandMethod("MELMEVEX_SptSurfaceSpotLabelRotation")]
        public static void SurfaceSpotLabelRotationCommand()
        {
            if (!CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }
            ILog mLog = CalviVex.Modules.Globals.Application.Logger.CreateLog();
            bool? isCancelled = null;
            var spotLabelIds = Selections.PromptForEntitiesByType<SurfaceElevationLabel>(AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceSpotLabelsRotation, ref isCancelled);
            // Only a non-empty selection goes on; an empty one writes an exit message instead.
            if (spotLabelIds.Count > 0)
            {

                AutoCAD.UsingTransactionCommit(SolsaTix.Classes.AutoCAD.Active.Database, tr =>
                {
                    AutoCAD.HighlightEntities(tr, spotLabelIds, true);
                    bool? isCancalled = false;
                    Point3d returnPoint = new Point3d();
                    ObjectId idFromSelectEnt = Selections.PromptForEntityByType<SurfaceElevationLabel>(AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceSpotLabelForAngle, ref returnPoint, ref isCancalled);
                    // If no reference label was picked, no label is rotated.
                    if (!idFromSelectEnt.IsNull)
                    {
                        var label = tr.GetObject(idFromSelectEnt, OpenMode.ForWrite) as SurfaceElevationLabel;
                        if (label != null)
                        {
                            var useAngleOnLabel = true;
                            var currentLabelAngle = label.RotationAngle;
                            // A reference angle of 0 skips the question and goes straight to the
                            // jig. For a nonzero angle, a Yes answer keeps that angle and skips
                            // the jig, while No runs the jig.
                            if (currentLabelAngle != 0)
                            {
                                var question = $"{Environment.NewLine}{PromptStrings.PromptSelectSurfaceSpotLabelUseExistingAngle} ";
                                String answer = Keywords.KeywordYes;
                                List<string> keywords = new List<string> {
                        Keywords.KeywordYes,
                        Keywords.KeywordNo
                    };
                                bool isCanceled = false;
                                // The answer starts as Yes and is passed by ref, so it stays Yes
                                // unless the prompt replaces it.
                                Selections.PromptForString(AutoCAD.Active.Editor, question, ref isCanceled, ref answer, keywords, false);
                                if (answer == Keywords.KeywordYes) { useAngleOnLabel = false; }
                            }
                            // The jig result is read from the static mRotation only when Jig
                            // returns true. If the jig is cancelled, the reference label's current
                            // angle is still applied; for example, a label at 0 with a cancelled
                            // jig sets every label to 0.
                            if (useAngleOnLabel) { if (SpotElevationMoveRotateJig.Jig(label)) { currentLabelAngle = SpotElevationMoveRotateJig.mRotation; } }
                            // Sets both the text rotation and the anchor marker rotation on each
                            // label. A failure on one label is swallowed, so the others are still
                            // updated.
                            foreach (ObjectId oid in spotLabelIds)
                            {
                                try
                                {
                                    var tempLabel = tr.GetObject(oid, OpenMode.ForWrite) as SurfaceElevationLabel;
                                    if (tempLabel != null)
                                    {
                                        tempLabel.RotationAngle = currentLabelAngle;
                                        tempLabel.AnchorMarkerRotationAngle = currentLabelAngle;
                                    }
                                }
                                catch (System.Exception) {  }
                            }
                        }
                    }
                    AutoCAD.HighlightEntities(tr, spotLabelIds, false);                    
                });
            }
            else
            {
                SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfaceLabelsSelectExit);
            }

        }

        /// <summary>
        /// Resets the text and anchor marker rotation of each selected spot label to 0, skipping
        /// any label that throws.
        /// </summary>
        [CommandMethod("MELMEVEX_SptSurfaceSpotLabelRotationReset")]
        public static void SurfaceSpotlabelRotationResetCommand()
        {
            if (!CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }
            ILog mLog = CalviVex.Modules.Globals.Application.Logger.CreateLog();
            bool? isCancelled = null;
            var spotLabelIds = Selections.PromptForEntitiesByType<Autodesk.Civil.DatabaseServices.SurfaceElevationLabel>(AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceSpotLabelsRotation, ref isCancelled);
            if (spotLabelIds.Count > 0)
            {
                AutoCAD.UsingTransactionCommit(SolsaTix.Classes.AutoCAD.Active.Database, tr =>
                {
                    foreach (ObjectId oid in spotLabelIds)
                    {
                        try
                        {
                            var label = tr.GetObject(oid, OpenMode.ForWrite) as SurfaceElevationLabel;
                            if (label != null)
                            {
                                label.RotationAngle = 0;
                                label.AnchorMarkerRotationAngle = 0;
                            }
                        }
                        catch (System.Exception) {  }
                    }
                });
            }
            else
            {
                SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfaceLabelsSelectExit);
            }

        }

        /// <summary>
        /// Asks for a surface style component keyword, then a surface whose style supplies the
        /// component, then a point on a TIN surface to find the target surface. It copies the
        /// matching component to that target and saves the chosen keyword and view mode to
        /// settings.
        /// </summary>
        [CommandMethod("MELMEVEX_SptSurfTogl")]
        public static void SurfaceToggleCommand()
        {
            ILog mLog = CalviVex.Modules.Globals.Application.Logger.CreateLog();

            // Replaces the shared static appDataObject with a new instance each time this command
            // runs; later commands use the replacement.
            appDataObject = new SurfaceProductivityToolsApp();
            var settings = appDataObject.ReadSettings();
            var styleSettings = settings.GetSettingsByType(typeof(SettingsSurfaceStyleToggle)) as SettingsSurfaceStyleToggle;


            PromptKeywordOptions pKeyOpts;
            PromptResult promptResult;
            // The loop repeats only for the Plan and Model keywords, which flip PromptForPlanView
            // and show the prompt again. Any other keyword ends the loop; for example, choosing
            // Model in the plan prompt sets the flag to false and redisplays the prompt with the
            // model header and a Plan keyword.
            while (true)
            {
                pKeyOpts = new PromptKeywordOptions("");
                pKeyOpts.AllowNone = false;
                pKeyOpts.Keywords.Add(Keywords.KeywordBoundary);
                pKeyOpts.Keywords.Add(Keywords.KeywordDirections);
                pKeyOpts.Keywords.Add(Keywords.KeywordElevations);
                pKeyOpts.Keywords.Add(Keywords.KeywordGridded);
                pKeyOpts.Keywords.Add(Keywords.KeywordMajorContours);
                pKeyOpts.Keywords.Add(Keywords.KeywordMinorContours);
                pKeyOpts.Keywords.Add(Keywords.KeywordPoints);
                pKeyOpts.Keywords.Add(Keywords.KeywordSlopeArrows);
                pKeyOpts.Keywords.Add(Keywords.KeywordSlopes);
                pKeyOpts.Keywords.Add(Keywords.KeywordTriangles);
                pKeyOpts.Keywords.Add(Keywords.KeywordWatersheds);
                // With PromptForPlanView true, the plan header is shown and Model is offered as
                // the switch keyword; otherwise the model header is shown with Plan. When
                // styleSettings is null, neither the header nor a switch keyword is added.
                if (styleSettings != null) if (styleSettings.PromptForPlanView) { AutoCAD.Active.WriteMessage($"{Environment.NewLine}{MessageStrings.MessageSurfStyleTogglePlanHeader}"); pKeyOpts.Message = $"{Environment.NewLine}{PromptStrings.PromptSurfStyleTogglePlanView}"; pKeyOpts.Keywords.Add(Keywords.KeywordModel); } else { AutoCAD.Active.WriteMessage($"{Environment.NewLine}{MessageStrings.MessageSurfStyleToggleModelHeader}"); pKeyOpts.Message = $"{Environment.NewLine}{PromptStrings.PromptSurfStyleToggleModelView}"; pKeyOpts.Keywords.Add(Keywords.KeywordPlan); }
                // The keyword saved from the last run becomes the default, but only if it appears
                // within the display string of the current keywords.
                if (styleSettings != null && !string.IsNullOrEmpty(styleSettings.Keyword)) if (pKeyOpts.Keywords.GetDisplayString(false).Contains(styleSettings.Keyword)) pKeyOpts.Keywords.Default = styleSettings.Keyword;
                promptResult = AutoCAD.Active.Editor.GetKeywords(pKeyOpts);
                // Cancel or any other non-OK status ends the command before anything is selected
                // or saved.
                if (promptResult.Status != PromptStatus.OK) { return; }
                if (promptResult.StringResult == Keywords.KeywordPlan) { styleSettings.PromptForPlanView = true; }
                else if (promptResult.StringResult == Keywords.KeywordModel) { styleSettings.PromptForPlanView = false; }
                else { break; }
            }
            // Stores the chosen keyword so the next run offers it as the default.
            if (styleSettings != null) styleSettings.Keyword = promptResult.StringResult;

            bool? isCancelled = false;
            Point3d returnPoint = new Point3d();
            // The first pick accepts any Civil 3D surface; its style is the one the component is
            // read from.
            var surfId = Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.Surface>(AutoCAD.Active.Editor, $"{PromptStrings.PromptSelectSurfaceSingle}:", ref returnPoint, ref isCancelled);
            if (surfId == ObjectId.Null)
            {
                AutoCAD.Active.WriteMessage($"{Environment.NewLine}{String.Format(ErrorMessages.ErrorSelectedObjectDoesNotMatch, Keywords.KeywordSurface.ToLower())}");
            }
            else
            {
                AutoCAD.UsingTransactionCommit(SolsaTix.Classes.AutoCAD.Active.Database, tr =>
                {
                    var selObj = tr.GetObject(surfId, OpenMode.ForWrite);
                    var surfId2 = new ObjectId();
                    string surfName = "";
                    if (selObj.ToString() != null)
                    {
                        SolsaTix.Classes.AutoCAD.HighlightEntity(tr, surfId, true);
                        bool? isCancelled3 = false;
                        var returnPoint3 = new Point3d();
                        // The second pick is limited to TIN surfaces; the pick point is kept
                        // because the target surface is then found from that point.
                        surfId2 = Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.TinSurface>(AutoCAD.Active.Editor, $"{PromptStrings.PromptSelectSurfaceSetByPoint}:", ref returnPoint3, ref isCancelled3);
                        if (!surfId2.IsNull)
                        {
                            var selObj2 = tr.GetObject(surfId2, OpenMode.ForRead);
                            // The type string of the picked object decides whether the TIN or the
                            // grid lookup by point is used. If neither matches, surfName stays
                            // empty and the mismatch message below is written.
                            if (selObj2.ToString() == SolsaTix.Classes.Civil3D.ClsTinSurfaceToString) { surfName = SolsaTix.Classes.Civil3D.TinSurfaceByPoint(UiUtility.ConvertToAutoCADPoint(returnPoint3)); }
                            if (selObj2.ToString() == SolsaTix.Classes.Civil3D.GridSurfaceToString) { surfName = SolsaTix.Classes.Civil3D.GridSurfaceByPoint(UiUtility.ConvertToAutoCADPoint(returnPoint3)); }

                            if (surfName != "")
                            {
                                var civ3dObject = SolsaTix.Classes.Civil3D.GetCivilObjectByName((selObj as Autodesk.Civil.DatabaseServices.Surface).Name);
                                var objStyle = SolsaTix.Classes.Civil3D.GetStyleFromCivilObject(civ3dObject);

                                // The first surface's style is opened for write in this
                                // transaction; a null result skips the component copy.
                                var surfStyle = tr.GetObject(objStyle, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle;

                                if (surfStyle != null)
                                {

                                    //Find keyword, can have partial match, with single letter changes
                                    foreach (string str in promptResult.StringResult.Split('_'))
                                    {
                                        // Each part of the keyword, split on '_', is matched
                                        // case-sensitively against component display names with
                                        // spaces removed, and the first name that contains it
                                        // wins; for example, the part "MajorContours" would match
                                        // a display name "Major Contours".
                                        string replaceName = String.Empty;
                                        // An exception while reading the style components returns
                                        // from the transaction lambda, so any remaining keyword
                                        // parts and the unhighlight calls below are skipped.
                                        try
                                        {
                                            foreach (Autodesk.Civil.DatabaseServices.Styles.SurfaceStyleComponent comp in SolsaTix.Classes.Civil3D.GetSurfaceStyleComponents(surfStyle))
                                            {
                                                if (comp.DisplayName.Replace(" ", "").Contains(str)) { replaceName = comp.DisplayName; break; }
                                            }
                                        }
                                        catch (System.Exception) { return; }
                                        if (replaceName != String.Empty)
                                        {
                                            AutoCAD.Active.WriteMessage($"{Environment.NewLine}{String.Format(MessageStrings.MessageCopySurfaceComponentFromSurface, replaceName, civ3dObject.Name, SolsaTix.Classes.Civil3D.ConvertCivilObjectTypeToString(civ3dObject.Type))}");
                                            AutoCAD.Active.WriteMessage($"{Environment.NewLine}   {String.Format(MessageStrings.MessageCopySurfaceComponentToSurface, replaceName, surfName, SolsaTix.Classes.Civil3D.ConvertCivilObjectTypeToString(civ3dObject.Type))}");
                                            // The copy is done by names: the style name, the
                                            // target surface name and the matched component
                                            // display name.
                                            SolsaTix.Classes.Civil3D.CopySurfaceComponent(surfStyle.Name, surfName, replaceName);
                                        }
                                        else { AutoCAD.Active.WriteMessage($"{Environment.NewLine}{String.Format(ErrorMessages.ErrorNoMatchingStyle, str, Translation.MsgSelected)}"); }
                                    }
                                }
                            }
                            else
                            {
                                AutoCAD.Active.WriteMessage($"{Environment.NewLine}{String.Format(ErrorMessages.ErrorSelectedObjectDoesNotMatch, Keywords.KeywordSurface.ToLower())}");
                            }
                        }
                    }
                    else
                    {
                        AutoCAD.Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSelectedObjectIsNotCorrectType}");
                    }
                    // Removes the highlight from both picks at the end of the transaction; surfId2
                    // is still the default id if the second pick was never made.
                    SolsaTix.Classes.AutoCAD.HighlightEntity(tr, surfId, false);
                    SolsaTix.Classes.AutoCAD.HighlightEntity(tr, surfId2, false);
                });
            }

            // Settings are saved even when the surface picks failed, so the keyword and view
            // choice are kept for the next run.
            if (styleSettings != null) settings.ReplaceSettings(styleSettings);
            GenSettingsFunctions.SaveSettings(CalviVex.Modules.Globals.Application.AppData, settings);
        }

        #endregion


        #region App Init
        /// <summary>
        /// Sets up the shared globals in dependency order. The license program and drawing come
        /// first, then app data, the common app object, and the Application object built from both.
        /// If settings fail to load, it returns before document events and ribbon handlers are
        /// hooked.
        /// </summary>
        public void Initialize()
        {
            CalviVex.Modules.Globals.FlexAppProgram = new FlexLicense.FlexAppProgram();
            CalviVex.Modules.Globals.Drawing = new SolsaTix.Objects.Drawing();

            appDataObject = new SurfaceProductivityToolsApp();
            // A failure to build the common app object shows a message box and startup continues.
            try { appCommon = new Objects.AppCommon(appDataObject.appData); }
            catch (System.Exception ex) { System.Windows.Forms.MessageBox.Show("Error obtaining App Object" + ex.Message); }

            CalviVex.Modules.Globals.Application = new SolsaTix.Objects.Application(appCommon, appDataObject.appData);
            if (!LoadSettings()) { return; }

            ZaldeRia.Events.AddDocumentManagerEvents();

            bool RibbonEnabled = true;
            if (RibbonEnabled)
            {
                // Both handlers are attached to the same event, so each ribbon initialization adds
                // the tab if it is missing and then refreshes the version display.
                RibbonEventManager.InitializeRibbon += LoadMyRibbonContent;
                RibbonEventManager.InitializeRibbon += LoadRibbonUpdates;
            }
            else
            {
                SolsaTix.Classes.AutoCAD.Active.WriteMessage($"{Environment.NewLine}{string.Format(ErrorMessages.ErrorRibbonSavedOff, appDataObject.appData.AppName, CalviVex.Localization.Commands.Btn_LoadRib_Command)}");
            }
        }

        public void Terminate()
        {

        }

        /// <summary> Read the settings. If null... Alert user. </summary> 
        public static Boolean LoadSettings()
        {
            // Fills the static settingsCollection and settingsRibbon that other code reads.
            // settingsRibbon is null when the collection holds no SettingsStartup entry, because
            // of the "as" cast.
            settingsCollection = appDataObject.ReadSettings();
            if (settingsCollection == null) { UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, Translation.Error_ReadingSettings, String.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName)); return false; }
            settingsRibbon = settingsCollection.GetSettingsByType(typeof(SettingsStartup)) as SettingsStartup;
            return true;
        }

        #endregion


        #region Ribbon Functions

        // Called whenever the ribbon gets initialized, for example when a
        // document gets activated. The application should add its tabs to the
        // ribbon if they are not already present.
        private void LoadMyRibbonContent(object sender, RibbonStateEventArgs e)
        {
            // The tab is added only when no existing tab has this id, so repeated ribbon
            // initializations do not add duplicate tabs; CreateRibbonContent builds
            // melmevexSurfRibbonTab before it is added.
            var tabId = GetRibbonTabId();
            var tabExists = false;
            // Check for the existence of our tab
            foreach (RibbonTab t in e.RibbonControl.Tabs)
            { if (t.Id == tabId) { tabExists = true; } }
            // If the tab does not exist, we need to add it
            if (!tabExists)
            {
                // Create our tab and its panels
                CreateRibbonContent();
                // Add the tab to the ribbon
                e.RibbonControl.Tabs.Add(melmevexSurfRibbonTab);
            }
        }

        /// <summary>  Displays the current loaded version
        /// and updated version available.
        /// Called whenever the ribbon gets initialized, for example when a
        /// document gets activated, and whenever the HOME tab gets initialized. </summary>
        private void LoadRibbonUpdates(object sender, RibbonStateEventArgs e)
        {
            // Shows the loaded and available versions first, then turns the version-update display
            // on by passing true.
            RibbonShowVersionUpdates();
            RibbonToggleVersionUpdates(true);
        }


        #endregion






    }
}
