/*
 * Provides three drawing commands for surface statistics labels: one inserts a new label for a
 * chosen surface, and two refresh existing labels, either picked by the user or found across the
 * whole drawing. Each command first checks the license and then checks that the drawing has at
 * least one surface. Each command reads the saved SettingsSurfaceStatisticsLabelStyle and takes
 * the label style from its CurrentStyleName. The insert command builds an MText, MLeader or Table
 * according to the style's LabelType. It tags the new object with extended data that holds the
 * surface handle and the style name, and then saves the settings back. The update commands gather
 * MText, MLeader and Table ids and pass them to SurfaceStatLabels.UpdateLabels with the saved
 * style.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using CysaVia;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using BelteRix;
using SolsaTix.Classes;
using ZaldeRia.Modules;
using BridaLor;
using CalviVex.Localization;
using CalviVex.Modules;
using Autodesk.AutoCAD.EditorInput;
using SolsaTix.Modules;
using SolsaTix.Objects;
using static SolsaTix.Classes.AutoCAD;
using acApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        #region Surface Statistics Label Command

        /// <summary>
        /// Inserts one statistics label. It resolves the style, selects a surface by picking or
        /// through a dialog, checks the style's surface type, prompts for an insertion point, draws
        /// the label, and finally persists the settings.
        /// </summary>
        [CommandMethod("MELMEVEX_SptSurfStatLabel")]
        public static void SurfaceStatisticsLabelCommand()
        {
            // A failed license check ends the command before anything is read or drawn.
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            var log = Globals.Application.Logger.CreateLog();
            // Fills StylesCollections.SurfaceStatisticLabels, which every later style lookup in
            // this method reads.
            StylesCollections.LoadCollections();

            //
            // Check that we have surfaces
            //
            if (Globals.Drawing.Surfaces.Count > 0)
            {
                //
                // Get settings and check that the style is defined in the settings
                //
                var settingsCollection = appDataObject.ReadSettings(false);
                // GetSettingsByType returns the stored object of this type, or null when none is
                // stored, and the cast then gives null.
                var settings = (SettingsSurfaceStatisticsLabelStyle)settingsCollection.GetSettingsByType(typeof(SettingsSurfaceStatisticsLabelStyle));
                if (settings == null)
                {
                    // Unlike the two update commands, a missing settings object does not stop this
                    // one; it goes on with a fresh default object, which is saved at the end.
                    settings = new SettingsSurfaceStatisticsLabelStyle();
                    Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSettingsWereEmpty);
                }
                // With no saved style name, the first loaded style becomes current, and that
                // choice is persisted by the save at the end of the command.
                if (string.IsNullOrEmpty(settings.CurrentStyleName))
                {
                    if (StylesCollections.SurfaceStatisticLabels.Count > 0)
                        settings.CurrentStyleName = StylesCollections.SurfaceStatisticLabels[0].Name;
                    else
                    {
                        // No name and no styles at all leaves nothing to apply, so the command
                        // stops without saving.
                        Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfaceStatisticLabelStyles);
                        return;
                    }
                }

                Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageSurfStatLabelSelectedLabelStyleName, settings.CurrentStyleName));

                //
                // Select surface
                //
                bool? isSelectingEntities = true;
                var surfaceId = ObjectId.Null;
                var selectCoordinate = new Autodesk.AutoCAD.Geometry.Point3d();
                // A null id with isSelectingEntities set to false is treated as a cancel; any
                // other null result opens the surface selection dialog instead.
                surfaceId = Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.Surface>(Active.Editor, PromptStrings.PromptSelectSurfaceOrClick, ref selectCoordinate, ref isSelectingEntities);
                if (surfaceId.IsNull)
                {
                    if (isSelectingEntities == false)
                    {
                        Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                        return;
                    }

                    //
                    // Show surface selection dialog
                    //
                    var selectSurface = DialogHelper.SelectSurfaces(SurfaceSelectionType.AllSurfaces, false);
                    // The dialog is shown modally, owned by the main AutoCAD window, so the
                    // command waits here until it closes.
                    acApp.ShowModalWindow(acApp.MainWindow.Handle, selectSurface, true);
                    if (selectSurface.DialogResult == true)
                    {
                        // The surface is resolved by the name chosen in the dialog; an empty name
                        // leaves surfaceId null.
                        var vm = selectSurface.DataContext as VmEntitySelector;
                        // ReSharper disable once InvertIf
                        if (!string.IsNullOrEmpty(vm.SelectedEntityName))
                            surfaceId = Civil3D.SurfaceByName(vm.SelectedEntityName).ObjectId;
                    }
                    // This covers a dialog that was dismissed or returned no name, both of which
                    // are treated as a cancel.
                    if (surfaceId.IsNull)
                    {
                        Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                        return;
                    }
                }

                //
                // Get label style to use or alert user they will have to worry about updating them manually
                //
                var surfaceType = SurfaceSelectionType.AllSurfaces;
                // Maps the surface's type to the matching SurfaceSelectionType and display text;
                // any type not listed keeps AllSurfaces.
                var surfaceTypeName = MessageStrings.MessageAllSurfaces;
                ISurface thisSurface = new SolsaTix.Objects.Surface(surfaceId);
                if (thisSurface.Type == SurfaceType.TinSurface)
                {
                    surfaceType = SurfaceSelectionType.TinOnly;
                    surfaceTypeName = MessageStrings.MessageTinSurface;
                }
                else if (thisSurface.Type == SurfaceType.GridSurface)
                {
                    surfaceType = SurfaceSelectionType.GridOnly;
                    surfaceTypeName = MessageStrings.MessageGridSurface;
                }
                else if (thisSurface.Type == SurfaceType.TinVolumeSurface)
                {
                    surfaceType = SurfaceSelectionType.TinVolumeOnly;
                    surfaceTypeName = MessageStrings.MessageTinVolumeSurface;
                }
                else if (thisSurface.Type == SurfaceType.GridVolumeSurface)
                {
                    surfaceType = SurfaceSelectionType.GridVolumeOnly;
                    surfaceTypeName = MessageStrings.MessageGridVolumeSurface;
                }
                SurfaceStatisticLabelStyle styleToUse = null;
                // Starts as the all-surfaces text and is replaced by the surface-type text of the
                // style named in settings; the fallback message uses it to say which kind of style
                // was replaced.
                var styleName = MessageStrings.MessageAllSurfaces;
                if (styleToUse == null)
                {
                    foreach (SurfaceStatisticLabelStyle style in StylesCollections.SurfaceStatisticLabels)
                    {
                        if (style.Name == settings.CurrentStyleName)
                        {
                            if (style.AppliesTo == SurfaceSelectionType.TinOnly) styleName = MessageStrings.MessageTinSurface;
                            else if (style.AppliesTo == SurfaceSelectionType.GridOnly) styleName = MessageStrings.MessageGridSurface;
                            else if (style.AppliesTo == SurfaceSelectionType.TinVolumeOnly) styleName = MessageStrings.MessageTinVolumeSurface;
                            else if (style.AppliesTo == SurfaceSelectionType.GridVolumeOnly) styleName = MessageStrings.MessageGridVolumeSurface;
                            // A style whose name matches the settings is still skipped when it
                            // targets a different surface type; only a matching type or AllSurfaces
                            // is accepted, so the search goes on for another style of the same
                            // name.
                            if (style.AppliesTo != surfaceType &&
                                style.AppliesTo != SurfaceSelectionType.AllSurfaces) continue;

                            styleToUse = style;
                            break;
                        }
                    }
                }
                // Fallback: take the first loaded style that applies to this surface type or to
                // all surfaces. Example: the saved style is Grid-only and a TIN surface was
                // picked, so styleName becomes the grid text, the saved style is skipped, and the
                // first TIN or all-surfaces style is used and reported.
                if (styleToUse == null)
                {
                    // ReSharper disable once CollectionCountCanBeUsed
                    if (StylesCollections.SurfaceStatisticLabels.Count > 0)
                    {
                        foreach (SurfaceStatisticLabelStyle style in StylesCollections.SurfaceStatisticLabels)
                        {
                            if (style.AppliesTo != surfaceType &&
                                style.AppliesTo != SurfaceSelectionType.AllSurfaces) continue;

                            styleToUse = style;
                            break;
                        }
                        if (styleToUse != null)
                        {
                            Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageChangedDefaultSurfaceLabelStyleToSurfaceType, styleName, surfaceTypeName, styleToUse.Name));
                        }
                        else
                        {
                            // ReSharper disable once SwitchStatementMissingSomeCases
                            switch (UiUtility.ShowMessageBoxQuestion(UIStrings.WindowTitleMissingApplicableSurfaceStyle,
                                UIStrings.MessageBoxPrimarySurfStatLabelNoApplicableLabels,
                                UIStrings.MessageBoxSecondarySurfStatLabelNoApplicableLabel))
                            {
                                // Yes opens the settings dialog and then looks the style up again
                                // by settings.CurrentStyleName; this lookup does not filter by
                                // AppliesTo, and a name with no match yields null.
                                case MelmevexMessageBox.MelmevexMessageBoxResults.Yes:
                                    ZaldeRia.Objects.DialogHelper.ShowSettings(ref settingsCollection, typeof(SettingsSurfaceStatisticsLabelStyle), appDataObject.appData.AppName);
                                    styleToUse = StylesCollections.SurfaceStatisticLabels.FirstOrDefault(x => x.Name == settings.CurrentStyleName) as SurfaceStatisticLabelStyle;
                                    break;
                                // Any other answer ends the command without saving settings.
                                default:
                                    return;
                            }
                        }
                    }
                    else
                    {
                        Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfaceStatisticLabelStyles);
                        return;
                    }
                }
                // Catches a null style from the settings-dialog path before LabelType is read
                // below.
                if (styleToUse == null)
                {
                    Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceStyleCouldntSelect);
                    return;
                }

                //
                // Select insertion point
                //
                var addPointKeywords = true;
                // Passed by reference to PromptForPoint below.
                var removeKeywordsList = "";
                var keywordList = new List<string>
                {
                    Keywords.KeywordSettings
                };
                // ReSharper disable once RedundantAssignment
                if (surfaceId != ObjectId.Null)
                {
                    // Builds a new surface wrapper from the same id for the label text and extents
                    // used below.
                    thisSurface = new SolsaTix.Objects.Surface(surfaceId);
                    // LabelType 1 is the MLeader branch below; when the current space is not model
                    // space, the command stops here without saving settings.
                    if (styleToUse.LabelType == 1 && CurrentPaperSpace() != ModelSpace())
                    {
                        Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageModelSpaceOnly, ObjectNames.MLeader.ToLower()));
                        return;
                    }
                    var isPointSelected = false;
                    // The prompt result is wrapped in a Point; isPointSelected reports whether a
                    // point was actually picked.
                    var insPoint = new Point(Selections.PromptForPoint(Active.Editor, PromptStrings.PromptPickInsertionPoint + ": ", ref isPointSelected, ref removeKeywordsList));

                    if (isPointSelected)
                    {
                        // Extended data is stored under this application name with the surface
                        // handle and the style name, which links each label to its source surface
                        // and style.
                        var dictionaryEntryKeyword = "Melmevex_SurfStatLabels";
                        var xDataList = new List<object>
                        {
                            thisSurface.Handle,
                            settings.CurrentStyleName
                        };

                        // LabelType 0 draws MText. Note that this constructor takes the layer
                        // before the style, whereas the MLeader constructor below takes the style
                        // first.
                        if (styleToUse.LabelType == 0)
                        {
                            IMText l = new SolsaTix.Objects.MText(insPoint, SurfaceStatLabels.LabelText(thisSurface, styleToUse), styleToUse.SelectedLabelLayerName, styleToUse.SelectedLabelStyleName, styleToUse.LabelHeight);
                            var insertedLabel = false;
                            // Extended data is attached only when the object was actually drawn;
                            // otherwise only an error message is written.
                            if (l.IsDrawn)
                            {
                                Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageSurfaceStatisticLabelInsertedAsObjectType, ObjectNames.MText));
                                l.XData.AddAppData(dictionaryEntryKeyword, xDataList);
                                insertedLabel = true;
                            }
                            else Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceStatLabelNotPlaced);
                        }
                        else if (styleToUse.LabelType == 1)
                        {
                            var pointCollection = new List<IPoint>();
                            // The arrow points to the centre of the surface's X and Y extents.
                            // Example: MinX 100 and MaxX 300 give (300 - 100) / 2 + 100 = 200.
                            var xMiddle = ((thisSurface.MaxXCoordinate - thisSurface.MinXCoordinate) / 2) + thisSurface.MinXCoordinate;
                            var yMiddle = ((thisSurface.MaxYCoordinate - thisSurface.MinYCoordinate) / 2) + thisSurface.MinYCoordinate;
                            // The arrow point takes its elevation from the picked insertion point,
                            // not from the surface.
                            IPoint arrowPoint = new Point(xMiddle, yMiddle, insPoint.Z);
                            pointCollection.Add(arrowPoint);
                            insPoint = new Point(insPoint.X, insPoint.Y, insPoint.Z);
                            // The last argument is false, whereas the Table constructor below is
                            // passed true.
                            IMLeader l = new SolsaTix.Objects.MLeader(pointCollection, insPoint, SurfaceStatLabels.LabelText(thisSurface, styleToUse), styleToUse.SelectedLabelStyleName, styleToUse.SelectedLabelLayerName, styleToUse.LabelHeight, false);
                            var insertedLabel = false;
                            if (l.IsDrawn)
                            {
                                Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageSurfaceStatisticLabelInsertedAsObjectType, ObjectNames.MLeader));
                                l.XData.AddAppData(dictionaryEntryKeyword, xDataList);
                                insertedLabel = true;
                            }
                            else Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceStatLabelNotPlaced);
                        }
                        else if (styleToUse.LabelType == 2)
                        {
                            // LabelType 2 draws a Table filled from LabelTable rather than
                            // LabelText. Any other LabelType value inserts nothing and writes no
                            // message.
                            IAcadTable l = new AcadTable(insPoint, SurfaceStatLabels.LabelTable(thisSurface, styleToUse), styleToUse.SelectedLabelStyleName, styleToUse.SelectedLabelLayerName, styleToUse.LabelHeight, true);
                            var insertedLabel = false;
                            if (l.IsDrawn)
                            {
                                Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageSurfaceStatisticLabelInsertedAsObjectType, ObjectNames.Table));
                                l.XData.AddAppData(dictionaryEntryKeyword, xDataList);
                                insertedLabel = true;
                            }
                            else Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceStatLabelNotPlaced);
                        }
                    }
                    else
                    {
                        // The point prompt did not return a point, so no label is drawn, but the
                        // settings are still saved below.
                        Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoPointSelected);
                    }
                }
                else
                {
                    Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNothingSelected);
                }
                // Saving runs after every path that reaches this point, including failed
                // placement, so a style name that was filled in automatically above is kept for
                // the next run.
                settingsCollection.ReplaceSettings(settings);
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }
            else
            {
                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
            }
        }

        /// <summary>
        /// Refreshes labels that the user selects. It uses the style currently named in settings,
        /// not the style name stored in each label's extended data.
        /// </summary>
        [CommandMethod("MELMEVEX_SptUpdateSurfStatLabel")]
        public void SurfaceStatisticsLabelUpdateCommand()
        {
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            var log = Globals.Application.Logger.CreateLog();

            //
            // Check that we have surfaces
            //
            if (Globals.Drawing.Surfaces.Count > 0)
            {
                //
                // Get settings and the style defined in the settings
                //
                var settingsCollection = appDataObject.ReadSettings(false);
                // Without stored settings no style can be chosen, so this command stops instead of
                // creating defaults.
                var settings = (SettingsSurfaceStatisticsLabelStyle)settingsCollection.GetSettingsByType(typeof(SettingsSurfaceStatisticsLabelStyle));
                if (settings == null)
                {
                    Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSettingsWereEmpty);
                    return;
                }
                // The style is looked up by the saved current style name; this method does not
                // first check that the name is set, as the insert command does.
                var styleToUse = StylesCollections.SurfaceStatisticLabels[settings.CurrentStyleName] as SurfaceStatisticLabelStyle;

                //
                // Select MText, MLeader or Table to update
                //
                var sIds = new ObjectIdCollection();
                // Limits the selection prompt to the three entity types that the insert command
                // can create.
                var objectList = new List<Type>();
                objectList.Add(typeof(Autodesk.AutoCAD.DatabaseServices.MText));
                objectList.Add(typeof(Autodesk.AutoCAD.DatabaseServices.MLeader));
                objectList.Add(typeof(Table));
                var typelist = objectList;
                bool? done = null;
                // Only the number of returned ids decides what follows; an empty selection ends
                // the command without a message.
                sIds = Selections.PromptForEntitiesByTypes(Active.Editor,
                            PromptStrings.PromptSelectSurfaceStatLabelsToUpdate, typelist, out done, "");
                if (sIds.Count > 0)
                {
                    // The work for each id is done in SurfaceStatLabels.UpdateLabels, which
                    // receives the style found from the saved name.
                    SurfaceStatLabels.UpdateLabels(sIds, styleToUse);
                }

            }
            else
            {
                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
            }
        }

        /// <summary>
        /// Refreshes every MText, MLeader and Table in the drawing without asking the user to
        /// select anything.
        /// </summary>
        [CommandMethod("MELMEVEX_SptUpdateAllSurfStatLabels")]
        public void SurfaceStatisticsLabelUpdateAllCommand()
        {
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            var log = Globals.Application.Logger.CreateLog();

            //
            // Check that we have surfaces
            //
            if (Globals.Drawing.Surfaces.Count > 0)
            {
                //
                // Get settings and the style defined in the settings
                //
                var settingsCollection = appDataObject.ReadSettings(false);
                // As in the selected-update command, missing settings end the command.
                var settings = (SettingsSurfaceStatisticsLabelStyle)settingsCollection.GetSettingsByType(typeof(SettingsSurfaceStatisticsLabelStyle));
                if (settings == null)
                {
                    Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSettingsWereEmpty);
                    return;
                }
                // This lookup uses the name indexer, the same way as the selected-update command.
                var styleToUse = StylesCollections.SurfaceStatisticLabels[settings.CurrentStyleName] as SurfaceStatisticLabelStyle;

                var sIds = new ObjectIdCollection();
                // These RX class names are used only by the fallback below, to filter an
                // unfiltered selection by hand.
                var typeNameList = new List<string>
                {
                    RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.MText)).Name,
                    RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.MLeader)).Name,
                    RXObject.GetClass(typeof(Table)).Name
                };
                // The filter wraps three DXF entity names (group code 0) in an OR group, so
                // SelectAll returns objects of any one of these types.
                var typeValue = new TypedValue[5];
                typeValue.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
                typeValue.SetValue(new TypedValue((int)DxfCode.Start, "MTEXT"), 1);
                typeValue.SetValue(new TypedValue((int)DxfCode.Start, "ACAD_TABLE"), 2);
                typeValue.SetValue(new TypedValue((int)DxfCode.Start, "MULTILEADER"), 3);
                typeValue.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);
                var tvs = new SelectionFilter(typeValue);
                // SelectAll takes the filter directly and shows no prompt to the user.
                var psr = Active.Editor.SelectAll(tvs);
                if (psr.Status == PromptStatus.OK)
                {
                    var ss = psr.Value;
                    // The ids are copied into an ObjectIdCollection because that is the type
                    // UpdateLabels accepts.
                    foreach (ObjectId sID in ss.GetObjectIds())
                        sIds.Add(sID);
                    SurfaceStatLabels.UpdateLabels(sIds, styleToUse);
                }
                // On an Error status the drawing is selected again without a filter, and each id
                // is kept only when its object class name is one of the three in typeNameList.
                if (psr.Status == PromptStatus.Error)
                {
                    psr = Active.Editor.SelectAll();
                    if (psr.Status == PromptStatus.OK)
                    {
                        var ss = psr.Value;
                        foreach (ObjectId sID in ss.GetObjectIds())
                            if (typeNameList.Contains(sID.ObjectClass.Name))
                            {
                                sIds.Add(sID);
                            }
                        // Runs even when none of the selected objects passed the class-name check,
                        // in which case it receives an empty collection.
                        SurfaceStatLabels.UpdateLabels(sIds, styleToUse);
                    }
                    // The message is written only when the unfiltered selection also ends with an
                    // Error status.
                    if (psr.Status == PromptStatus.Error)
                        Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNothingSelected);
                }
            }
        }
        #endregion
    }
}
