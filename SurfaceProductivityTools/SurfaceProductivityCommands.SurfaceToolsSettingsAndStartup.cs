/*
 * Registers AutoCAD commands for Civil 3D surfaces: extracting contours at chosen elevations,
 * extracting plan borders as 3D or 2D polylines, editing settings, rotating or resetting surface
 * spot elevation labels, and toggling surface style components. It also holds the
 * IExtensionApplication startup. Initialize creates the global license, drawing and application
 * objects, loads settings, and hooks document and ribbon events. Most commands first check a
 * license through Globals.FlexAppProgram and start a log. They then show a modal dialog or a
 * prompt and act only on a confirmed result. Drawing changes run inside
 * AutoCAD.UsingTransactionCommit, and the commands share the static appDataObject that Initialize
 * sets.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Ribbon.Extensions;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using MELMEVEX_AppCoreResources.Core;
using LorroRen.Interfaces;
using LorroRen.Enums;
using CalviVex.Localization;
using CalviVex.Modules;
using SolsaTix.Classes;
using SolsaTix.Classes.Jigs;
using SolsaTix.Modules;
using SolsaTix.Objects;
using BridaLor;
using BridaLor.ViewModels;
using BridaLor.Views;
using Settings;
using ZaldeRia;
using Events = ZaldeRia.Events;
using MELMEVEX_AppCoreResources.UI;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        /// <summary>
        /// Returns at once if the license check fails. Otherwise it shows the contour dialog and
        /// extracts contours for every selected surface at every chosen elevation, collecting the
        /// new entity ids. It then moves them to the chosen layer unless the current layer option
        /// is set.
        /// </summary>
        [CommandMethod("MELMEVEX_SptExtractContours")]
        public static void ExtractContoursCommand()
        {
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            Globals.Application.Logger.CreateLog();
            var dlg = DialogHelper.ExtractContourFromSurface();
            Application.ShowModalWindow(Application.MainWindow.Handle, dlg, true);
            // The view model is read back from the dialog's DataContext after the window closes,
            // and it is used only when the dialog was accepted.
            var viewModel = dlg.DataContext as VmExtractContoursFromSurface;
            // DialogResult is nullable, so a dialog closed without a result (null) counts the same
            // as Cancel.
            if (dlg.DialogResult.GetValueOrDefault())
            {
                var newEntities = new ObjectIdCollection();
                foreach (var iSurface in viewModel.SelectedSurfaces)
                {
                    var surface = Civil3D.SurfaceByName(iSurface.Name, null, null);
                    // Only TIN and grid surfaces produce contours here, and any other surface type
                    // adds nothing. For example, one TIN surface and three elevations give three
                    // ExtractContoursAt calls, and all of their ids go into newEntities.
                    if (iSurface.Type == SurfaceType.TinSurface)
                    {
                        var surf = surface as TinSurface;
                        foreach (var elevation in viewModel.Elevations)
                        {
                            var conts = surf.ExtractContoursAt(elevation);
                            foreach (ObjectId contourId in conts)
                                newEntities.Add(contourId);
                        }
                    }
                    if (iSurface.Type == SurfaceType.GridSurface)
                    {
                        var surf = surface as GridSurface;
                        foreach (var elevation in viewModel.Elevations)
                        {
                            var conts = surf.ExtractContoursAt(elevation);
                            foreach (ObjectId contourId in conts)
                                newEntities.Add(contourId);
                        }
                    }
                }
                // When the current layer is kept, the contours stay on whatever layer extraction
                // gave them. Otherwise the layer id is looked up once by name and reused for every
                // entity.
                if (!viewModel.UseCurrentLayer)
                {
                    var newLayerId = AutoCAD.Layers.LayerId(viewModel.SelectedLayerName);
                    foreach (ObjectId objId in newEntities) AutoCAD.Layers.ChangeLayer(objId, newLayerId);
                }
            }
        }
        /// <summary>
        /// Shows the boundary dialog. On OK, it processes every selected surface inside one
        /// committed transaction: it extracts plan borders, optionally converts them to 2D, chooses
        /// and checks a target layer, moves the boundaries onto it, and reports how many were
        /// created.
        /// </summary>
        [CommandMethod("MELMEVEX_SptExtractBorder")]
        public static void ExtractBorderCommand()
        {
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            Globals.Application.Logger.CreateLog();
            var vm = new VmExtractBoundaryFromSurface();
            var ucBoundaryDlg = new ucExtractBoundariesFromSurface();
            var dlg = new Dlg_Container(ucBoundaryDlg, vm);
            Application.ShowModalWindow(Application.MainWindow.Handle, dlg, true);
            if (dlg.DialogResult.GetValueOrDefault())
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, a =>
                {
                    foreach (var surface in vm.SelectedSurfaces)
                    {
                        // A fresh collection for each surface, so the count written at the end of
                        // the loop is that surface's boundaries only.
                        var newBorders = new ObjectIdCollection();
                        var surf = Civil3D.SurfaceByName(surface.Name, null, null);
                        switch (surface.Type)
                        {
                            case SurfaceType.TinSurface:
                                foreach (ObjectId borderId in (surf as TinSurface).ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan))
                                    newBorders.Add(borderId);
                                break;
                            case SurfaceType.GridSurface:
                                foreach (ObjectId borderId in (surf as GridSurface).ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan))
                                    newBorders.Add(borderId);
                                break;
                            // A volume surface is not extracted directly. Its data is pasted into
                            // a temporary TIN surface with the same style, the border is taken
                            // from that TIN, and the TIN is erased, so only the border entities
                            // stay in the drawing.
                            case SurfaceType.TinVolumeSurface:
                                var volSurface = surf as TinVolumeSurface;
                                var newSurface = AutoCAD.GetDBObject(TinSurface.Create(AutoCAD.Active.Database, "tempExtractionSurface"), OpenMode.ForWrite) as TinSurface;
                                newSurface.StyleId = volSurface.StyleId;
                                newSurface.PasteSurface(volSurface.ObjectId);
                                foreach (ObjectId borderId in newSurface.ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan))
                                    newBorders.Add(borderId);
                                newSurface.Erase();
                                break;
                            // This surface type yields no borders, so its message reports a count
                            // of 0.
                            case SurfaceType.Top_Soil_Strip_Surface:
                                break;
                        }
                        var boundaries = new ObjectIdCollection();
                        // In 3D mode the extracted entities are kept as they are. In 2D mode each
                        // one is converted, the converted id is kept, and the original 3D entity
                        // is erased, so only one copy of each border remains.
                        if (vm.Use3DPolyline)
                        {
                            foreach (ObjectId borderId in newBorders) boundaries.Add(borderId);
                        }
                        else
                        {
                            foreach (ObjectId borderId in newBorders)
                            {
                                boundaries.Add(AutoCAD.ConvertPolyline3dTo2d(borderId));
                                (a.GetObject(borderId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Entity).Erase();
                            }
                        }
                        // The layer named in the dialog is the default. With LayerOptionStyle set,
                        // it is replaced by the layer of the surface style's plan display style
                        // returned for the argument 2.
                        var layerId = AutoCAD.Layers.LayerId(vm.SelectedLayerName);
                        if (vm.LayerOptionStyle)
                            layerId = AutoCAD.Layers.LayerId((surface.Style.GetDisplayStyle(2, ObjectDisplayView.Plan)
                                as DisplayStyle).Layer);
                        var layer = a.GetObject(layerId, OpenMode.ForRead) as LayerTableRecord;
                        // An off or frozen target layer would hide the new boundaries, so the user
                        // is asked whether to make it visible. Whatever the answer, the boundaries
                        // are still moved onto that layer.
                        if (layer.IsOff || layer.IsFrozen)
                        {
                            var option2 = vm.LayerOptionStyle ? MessageStrings.MessageSurfaceStyleLayerOffAskTurnOn
                                : MessageStrings.MessageLayerOffAskTurnOn;
                            var result = UiUtility.ShowMessageBoxQuestion(
                                ErrorMessages.ErrorLayerVisibilityIssue,
                                MessageStrings.MessageSelectedLayerIsOff,
                                option2);
                            if (result == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                            {
                                // The layer was opened ForRead, so it must be upgraded to write
                                // before its flags can change.
                                layer.UpgradeOpen();
                                try
                                {
                                    // Both flags are set so the layer ends up on and thawed; the
                                    // catch swallows failures raised while changing the layer.
                                    layer.IsOff = false;
                                    layer.IsFrozen = false;
                                }
                                catch (System.Exception) { }
                            }
                        }

                        foreach (ObjectId objId in boundaries) AutoCAD.Layers.ChangeLayer(objId, layerId);
                        // The message string is formatted with the boundary count for this
                        // surface. For example, two borders converted to 2D give a count of 2.
                        AutoCAD.Active.WriteMessage(string.Format(MessageStrings.MessageSurfaceBoundariesCreated, boundaries.Count));
                    }
                });
            }
        }
        /// <summary>
        /// No license check runs here. NoUndoMarker keeps the command out of the undo history. If
        /// the settings cannot be read, an error naming the settings file is shown and the command
        /// ends. The same dictionary passed to the dialog is the one saved, and only when the
        /// dialog returns true.
        /// </summary>
        [CommandMethod("MELMEVEX_SptSettings", CommandFlags.NoUndoMarker)]
        public static void SettingsCommand()
        {
            var settingsDict = appDataObject.ReadSettings(false);
            if (settingsDict == null)
            {
                UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                    string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                return;
            }
            var settingsDlg = DialogHelper.SettingsDialog(settingsDict, appDataObject.appData.AppName);
            Application.ShowModalWindow(Application.MainWindow.Handle, settingsDlg, true);
            if (settingsDlg.DialogResult.GetValueOrDefault())
            {
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsDict);
            }
        }
        /// <summary>
        /// Rotates a set of surface spot elevation labels to one angle. The labels are selected and
        /// highlighted, then a reference label is picked. The angle comes either from that label's
        /// current rotation or from a move/rotate jig, and it is written to both the label and its
        /// anchor marker on every selected label. The highlight is removed before the transaction
        /// commits.
        /// </summary>
        [CommandMethod("MELMEVEX_SptSurfaceSpotLabelRotation")]
        public static void SurfaceSpotLabelRotationCommand()
        {
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            Globals.Application.Logger.CreateLog();
            bool? sameClassLabels;
            ObjectIdCollection spotLabelIds = Selections.PromptForEntitiesByType<SurfaceElevationLabel>(
                AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceSpotLabelsRotation, out sameClassLabels);
            if (spotLabelIds.Count > 0)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, new Action<Transaction>(tr =>
                {
                    AutoCAD.HighlightEntities(tr, spotLabelIds, true);
                    bool? sameClassSpotLabels = false;
                    Point3d promptPoint = default;
                    ObjectId angleObjId = Selections.PromptForEntityByType<SurfaceElevationLabel>(
                        AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceSpotLabelForAngle, ref promptPoint, ref sameClassSpotLabels);
                    // If no reference label is picked, no rotation changes, but the highlight is
                    // still cleared below.
                    if (angleObjId!= ObjectId.Null)
                    {
                        SurfaceElevationLabel angleLabel = tr.GetObject(angleObjId, OpenMode.ForWrite) as SurfaceElevationLabel;
                        if (angleLabel != null)
                        {
                            bool useExistingAngle = true;
                            double rotationAngle = angleLabel.RotationAngle;
                            // Only a nonzero reference angle offers the choice. A zero angle
                            // always goes to the jig.
                            if (rotationAngle != 0)
                            {
                                string rotationPrompt = Environment.NewLine + PromptStrings.PromptSelectSurfaceSpotLabelUseExistingAngle + " ";
                                string rotationResult = Keywords.KeywordYes;
                                List<string> keywords = new List<string>() { Keywords.KeywordYes, Keywords.KeywordNo };
                                bool promptCancelled = false;
                                Selections.PromptForString(AutoCAD.Active.Editor, rotationPrompt, ref promptCancelled, ref rotationResult, keywords, false);
                                // Answering Yes clears useExistingAngle, which skips the jig and
                                // keeps the reference label's current angle. Any other answer
                                // leaves the flag set, so the jig runs.
                                if (rotationResult == Keywords.KeywordYes) useExistingAngle = false;
                            }
                            // The jig angle is used only when the jig returns true. Otherwise
                            // rotationAngle keeps the reference label's value. For example, a
                            // reference at 0 with the jig cancelled applies 0 to every label.
                            if (useExistingAngle && SpotElevationMoveRotateJig.Jig(angleLabel))
                                rotationAngle = SpotElevationMoveRotateJig.mRotation;
                            foreach (ObjectId labelObjId in spotLabelIds)
                            {
                                // Each label is handled in its own try block, so one label that
                                // fails to open or update does not stop the rest. Its error is
                                // discarded.
                                try
                                {
                                    SurfaceElevationLabel label = tr.GetObject(labelObjId, OpenMode.ForWrite) as SurfaceElevationLabel;
                                    if (label != null)
                                    {
                                        label.RotationAngle = rotationAngle;
                                        label.AnchorMarkerRotationAngle = rotationAngle;
                                    }
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                        }
                    }
                    AutoCAD.HighlightEntities(tr, spotLabelIds, false);
                }));
            }
            else
                AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfaceLabelsSelectExit);
        }
        /// <summary>
        /// Sets the text rotation and the anchor marker rotation of every selected spot label to 0
        /// in one committed transaction. Per-label failures are swallowed so the remaining labels
        /// still reset. An empty selection only writes a message.
        /// </summary>
        [CommandMethod("MELMEVEX_SptSurfaceSpotLabelRotationReset")]
        public static void SurfaceSpotlabelRotationResetCommand()
        {
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            Globals.Application.Logger.CreateLog();
            bool? sameClassLabels;
            ObjectIdCollection spotLabelIds = Selections.PromptForEntitiesByType<SurfaceElevationLabel>(
                AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceSpotLabelsRotation, out sameClassLabels);
            if (spotLabelIds.Count > 0)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, new Action<Transaction>(tr =>
                {
                    foreach (ObjectId labelObjId in spotLabelIds)
                    {
                        try
                        {
                            SurfaceElevationLabel label = tr.GetObject(labelObjId, OpenMode.ForWrite) as SurfaceElevationLabel;
                            if (label != null)
                            {
                                label.RotationAngle = 0;
                                label.AnchorMarkerRotationAngle = 0;
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }));
            }
            else
                AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfaceLabelsSelectExit);
        }
        /// <summary>
        /// No license check runs here. A new app object is created and settings are read. The user
        /// picks a surface style component by keyword, may first switch between plan and model view
        /// modes, then picks one surface whose display component is toggled. The last keyword and
        /// the view mode are saved back to settings.
        /// </summary>
        [CommandMethod("MELMEVEX_SptSurfTogl")]
        public static void SurfaceToggleCommand()
        {
            Globals.Application.Logger.CreateLog();
            appDataObject = new SurfaceProductivityToolsApp();
            var settingsDict = appDataObject.ReadSettings(false);
            var settings = settingsDict.GetSettingsByType(typeof(SettingsSurfaceStyleToggle)) as SettingsSurfaceStyleToggle;
            PromptKeywordOptions kwOpt;
            PromptResult pKeyRes;
            // The loop rebuilds the keyword list each pass, because choosing Plan or Model only
            // flips the view mode and prompts again. Any other keyword breaks out. A non-keyword
            // result such as cancel returns at once, and nothing is saved.
            while (true)
            {
                kwOpt = new PromptKeywordOptions("")
                {
                    AllowNone = false,
                };
                kwOpt.Keywords.Add(Keywords.KeywordBoundary);
                kwOpt.Keywords.Add(Keywords.KeywordDirections);
                kwOpt.Keywords.Add(Keywords.KeywordElevations);
                kwOpt.Keywords.Add(Keywords.KeywordGridded);
                kwOpt.Keywords.Add(Keywords.KeywordMajorContours);
                kwOpt.Keywords.Add(Keywords.KeywordMinorContours);
                kwOpt.Keywords.Add(Keywords.KeywordPoints);
                kwOpt.Keywords.Add(Keywords.KeywordSlopeArrows);
                kwOpt.Keywords.Add(Keywords.KeywordSlopes);
                kwOpt.Keywords.Add(Keywords.KeywordTriangles);
                kwOpt.Keywords.Add(Keywords.KeywordWatersheds);

                // When no toggle settings are found, no header or message is shown and neither the
                // Plan nor the Model keyword is offered.
                if (settings != null)
                {
                    // In plan mode the prompt offers Model to switch away, and in model mode it
                    // offers Plan.
                    if (settings.PromptForPlanView)
                    {
                        AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageSurfStyleTogglePlanHeader);
                        kwOpt.Message = Environment.NewLine + PromptStrings.PromptSurfStyleTogglePlanView;
                        kwOpt.Keywords.Add(Keywords.KeywordModel);
                    }
                    else
                    {
                        AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageSurfStyleToggleModelHeader);
                        kwOpt.Message = Environment.NewLine + PromptStrings.PromptSurfStyleToggleModelView;
                        kwOpt.Keywords.Add(Keywords.KeywordPlan);
                    }
                }
                // The saved keyword becomes the default only if it appears in the keyword display
                // string. This is a substring check on that string, not an exact keyword match.
                if (settings != null && !String.IsNullOrEmpty(settings.Keyword)
                    && kwOpt.Keywords.GetDisplayString(false).Contains(settings.Keyword))
                    kwOpt.Keywords.Default = settings.Keyword;
                pKeyRes = AutoCAD.Active.Editor.GetKeywords(kwOpt);
                if (pKeyRes.Status == PromptStatus.Keyword)
                {
                    if (pKeyRes.StringResult == Keywords.KeywordPlan)
                        settings.PromptForPlanView = true;
                    else if (pKeyRes.StringResult == Keywords.KeywordModel)
                        settings.PromptForPlanView = false;
                    else
                        break;
                }
                else return;
            }
            // The chosen component keyword is stored so the next run offers it as the default.
            settings.Keyword = pKeyRes.StringResult;
            bool? sameClassSurfaces = false;
            Point3d promptPoint = default;
            ObjectId surfId = Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.Surface>(
                AutoCAD.Active.Editor, $"{PromptStrings.PromptSelectSurfaceSingle}:", ref promptPoint, ref sameClassSurfaces);

            // When no surface is picked, a message is written, but the settings with the new
            // keyword are still saved below.
            if (surfId == ObjectId.Null)
                AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(
                    ErrorMessages.ErrorSelectedObjectDoesNotMatch, Keywords.KeywordSurface.ToLower()));
            else
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, surf =>
                {
                    // The transaction argument, named surf, is not used directly. The scheme is
                    // derived from the keyword and the view mode and then applied to the picked
                    // surface.
                    var scheme = SolsaTix.Classes.Civil3D.SurfaceDisplayStyle(pKeyRes.StringResult, settings.PromptForPlanView);
                    SolsaTix.Classes.Civil3D.SurfaceDisplayStyleToggle(surfId, settings.PromptForPlanView,
                        pKeyRes.StringResult, scheme);
                });
            }
            settingsDict.ReplaceSettings(settings);
            GenSettingsFunctions.SaveSettings(Globals.Application.AppData, settingsDict);
        }


        /// <summary>
        /// Order matters here. Globals.Application is built from appCommon and appData, so both are
        /// created before it. A failure creating appCommon is only reported in a message box, and
        /// startup continues.
        /// </summary>
        public void Initialize()
        {
            Globals.FlexAppProgram = new FlexLicense.FlexAppProgram();
            Globals.Drawing = new Drawing();
            appDataObject = new SurfaceProductivityToolsApp();
            try
            {
                appCommon = new Objects.AppCommon(appDataObject.appData);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error obtaining App Object" + ex.Message);
            }
            Globals.Application = new SolsaTix.Objects.Application(appCommon, appDataObject.appData);
            // If settings cannot be read, startup stops here, so document events and ribbon
            // handlers are never registered.
            if (!LoadSettings()) return;
            Events.AddDocumentManagerEvents();
            // Two handlers are attached to the ribbon initialization event: one adds the tab, the
            // other applies update indicators.
            Autodesk.AutoCAD.Ribbon.Extensions.RibbonEventManager.InitializeRibbon
                += LoadMyRibbonContent;
            Autodesk.AutoCAD.Ribbon.Extensions.RibbonEventManager.InitializeRibbon
                += LoadRibbonUpdates;
        }
        /// <summary>
        /// No cleanup runs when the extension unloads.
        /// </summary>
        public void Terminate()
        {
        }
        /// <summary>
        /// Reads settings into the shared settingsCollection and returns false after showing an
        /// error when they cannot be read. Otherwise it caches the startup settings in
        /// settingsRibbon, which is null if no entry of that type is returned.
        /// </summary>
        public static bool LoadSettings()
        {
            settingsCollection = appDataObject.ReadSettings(false);
            if (settingsCollection == null)
            {
                UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                    string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                return false;
            }
            settingsRibbon = settingsCollection.GetSettingsByType(typeof(SettingsStartup)) as SettingsStartup;
            return true;
        }
        /// <summary>
        /// Adds the tab only when no tab with the same id already exists, which keeps repeated
        /// ribbon initialization from adding duplicate tabs. CreateRibbonContent builds
        /// melmevexSurfRibbonTab before it is added.
        /// </summary>
        private void LoadMyRibbonContent(System.Object sender, RibbonStateEventArgs e)
        {
            string ribbonTabId = GetRibbonTabId();
            bool hasActiveRibbon = false;
            foreach (Autodesk.Windows.RibbonTab ribbonTab in e.RibbonControl.Tabs)
                if (ribbonTab.Id == ribbonTabId)
                    hasActiveRibbon = true;
            if (!hasActiveRibbon)
            {
                CreateRibbonContent();
                e.RibbonControl.Tabs.Add(melmevexSurfRibbonTab);
            }
        }
        /// <summary>
        /// Runs on every ribbon initialization, after which it calls the version update display and
        /// toggle in that order.
        /// </summary>
        private void LoadRibbonUpdates(Object sender, RibbonStateEventArgs e)
        {
            RibbonShowVersionUpdates();
            RibbonToggleVersionUpdates(true);
        }
    }
}
