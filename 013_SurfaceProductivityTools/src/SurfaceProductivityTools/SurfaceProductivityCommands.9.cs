/*
 * Provides three AutoCAD commands for surface statistic labels. The first places one new label for
 * a chosen surface, as MText, an MLeader or a table. The other two re-apply the saved style to
 * existing MText, MLeader and table entities: one works on entities the user selects, the other on
 * every such entity in the drawing. All three check the license, start a log and read the label
 * settings from appDataObject, replacing missing settings with defaults. The create command picks
 * a style that applies to the surface's type, draws the object, attaches XData under a fixed app
 * name and then saves the settings. Both update commands pass their collected ids and the saved
 * style to SurfaceStatLabels.UpdateLabels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using CysaVia;
using MELMEVEX_Modules;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using BelteRix;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using SolsaTix.Classes;
using MELMEVEX_AppCoreResources.Core;
using SolsaTix.Modules;
using SolsaTix.Objects;
using BridaLor;
using ZaldeRia.Modules;
using CalviVex.ExceptionHandling;
using CalviVex.Localization;
using CalviVex.Modules;
using static SolsaTix.Classes.AutoCAD;
using Surface = SolsaTix.Objects.Surface;
using MText = SolsaTix.Objects.MText;
using MLeader = SolsaTix.Objects.MLeader;

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
		/// <summary>
		/// Any early return below skips the settings save at the end, so a default style name
		/// chosen here is kept only when the command gets that far.
		/// </summary>
		[CommandMethod("MELMEVEX_SptSurfStatLabel")]
		public static void SurfaceStatisticsLabelCommand()
		{
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
			Globals.Application.Logger.CreateLog();

			// The style collection must be loaded before the default-name fallback and the style
			// searches below read StylesCollections.SurfaceStatisticLabels.
			StylesCollections.LoadCollections();

			if (Globals.Drawing.Surfaces.Count > 0)
			{
				var settingsCollection = appDataObject.ReadSettings(false);
				var settings = settingsCollection.GetSettingsByType(typeof(Settings.SettingsSurfaceStatisticsLabelStyle)) as Settings.SettingsSurfaceStatisticsLabelStyle;
				// Missing settings are replaced by a fresh default object, a message is written,
				// and the command carries on with it.
				if (settings == null)
				{
					settings = new Settings.SettingsSurfaceStatisticsLabelStyle();
					Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSettingsWereEmpty}");
				}
				// An empty saved name falls back to the first loaded style. For example, with
				// styles [A, B] and an empty name, CurrentStyleName becomes "A" and is saved at
				// the end.
				if (string.IsNullOrEmpty(settings.CurrentStyleName))
				{
					if (StylesCollections.SurfaceStatisticLabels.Count > 0)
					{
						settings.CurrentStyleName = StylesCollections.SurfaceStatisticLabels[0].Name;
					}
					else
					{
						Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorNoSurfaceStatisticLabelStyles}");
						return;
					}
				}
				Active.WriteMessage($"{Environment.NewLine}{String.Format(MessageStrings.MessageSurfStatLabelSelectedLabelStyleName, settings.CurrentStyleName)}");

				// selectFromDrawing is passed by ref. A null id with false means the user
				// cancelled; a null id with any other value opens the surface list dialog instead.
				bool? selectFromDrawing = true;
				ObjectId selectedSurfaceObjectId = ObjectId.Null;
				Autodesk.AutoCAD.Geometry.Point3d pickedPoint = default;
				selectedSurfaceObjectId = Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.Surface>(Active.Editor, PromptStrings.PromptSelectSurfaceOrClick, ref pickedPoint, ref selectFromDrawing);
				if (selectedSurfaceObjectId.IsNull)
				{
					if (selectFromDrawing == false)
					{
						Active.WriteMessage($"{Environment.NewLine}{MessageStrings.MessageCommandCanceled}");
						return;
					}
					// The surface list dialog is shown modally. Only an OK result with a non-empty
					// name yields an ObjectId, which is looked up by surface name; anything else
					// cancels.
					var window = DialogHelper.SelectSurfaces();
					Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, window, true);
					if (window.DialogResult != null && (bool)window.DialogResult)
					{
						var vmSelector = window.DataContext as VmEntitySelector;
						if (!string.IsNullOrEmpty(vmSelector.SelectedEntityName))
						{
							selectedSurfaceObjectId = (Civil3D.SurfaceByName(vmSelector.SelectedEntityName)).ObjectId;
						}
					}
					if (selectedSurfaceObjectId.IsNull)
					{
						Active.WriteMessage($"{Environment.NewLine}{MessageStrings.MessageCommandCanceled}");
						return;
					}
				}
				// This maps the surface's Type to the value compared against each style's
				// AppliesTo. A type outside the four listed keeps All, which then matches only
				// styles whose AppliesTo is All.
				var selectedSurfaceTypeType = SurfaceSelectionType.All;
				var surfaceTypeNiceName = MessageStrings.MessageAllSurfaces;
				ISurface selectedSurface = new Surface(selectedSurfaceObjectId);
				if (selectedSurface.Type == SurfaceType.Tin)
				{
					selectedSurfaceTypeType = SurfaceSelectionType.TinSurface;
					surfaceTypeNiceName = MessageStrings.MessageTinSurface;
				}
				else if (selectedSurface.Type == SurfaceType.Grid)
				{
					selectedSurfaceTypeType = SurfaceSelectionType.GridSurface;
					surfaceTypeNiceName = MessageStrings.MessageGridSurface;
				}
				else if (selectedSurface.Type == SurfaceType.TinVolume)
				{
					selectedSurfaceTypeType = SurfaceSelectionType.TinVolumeSurface;
					surfaceTypeNiceName = MessageStrings.MessageTinVolumeSurface;
				}
				else if (selectedSurface.Type == SurfaceType.GridVolume)
				{
					selectedSurfaceTypeType = SurfaceSelectionType.GridVolumeSurface;
					surfaceTypeNiceName = MessageStrings.MessageGridVolumeSurface;
				}
				// First pass: the style with the saved name is accepted only if it applies to this
				// surface type or to All. labelApplyType records that style's target for the
				// message below, even when the style is rejected.
				SurfaceStatisticLabelStyle style = null;
				string labelApplyType = MessageStrings.MessageAllSurfaces;
				if (style == null)
				{
					foreach (ICollectible col in StylesCollections.SurfaceStatisticLabels)
					{
						SurfaceStatisticLabelStyle thisStyle = (SurfaceStatisticLabelStyle)col;
						if (thisStyle.Name == settings.CurrentStyleName)
						{
							if (thisStyle.AppliesTo == SurfaceSelectionType.TinSurface)
							{
								labelApplyType = MessageStrings.MessageTinSurface;
							}
							else if (thisStyle.AppliesTo == SurfaceSelectionType.GridSurface)
							{
								labelApplyType = MessageStrings.MessageGridSurface;
							}
							else if (thisStyle.AppliesTo == SurfaceSelectionType.TinVolumeSurface)
							{
								labelApplyType = MessageStrings.MessageTinVolumeSurface;
							}
							else if (thisStyle.AppliesTo == SurfaceSelectionType.GridVolumeSurface)
							{
								labelApplyType = MessageStrings.MessageGridVolumeSurface;
							}
							if (thisStyle.AppliesTo == selectedSurfaceTypeType || thisStyle.AppliesTo == SurfaceSelectionType.All)
							{
								style = thisStyle;
								break;
							}
						}
					}
				}
				// Second pass: the first style in collection order that applies to this surface
				// type or to All is used. Example: if the saved style targets Grid and the surface
				// is Tin, the first Tin or All style is taken. settings.CurrentStyleName is not
				// changed.
				if (style == null)
				{
					if (StylesCollections.SurfaceStatisticLabels.Count > 0)
					{
						foreach (ICollectible col in StylesCollections.SurfaceStatisticLabels)
						{
							SurfaceStatisticLabelStyle thisStyle = (SurfaceStatisticLabelStyle)col;
							if (thisStyle.AppliesTo == selectedSurfaceTypeType || thisStyle.AppliesTo == SurfaceSelectionType.All)
							{
								style = thisStyle;
								break;
							}
						}
						if (style != null)
						{
							Active.WriteMessage(
								$"{Environment.NewLine}{string.Format(MessageStrings.MessageChangedDefaultSurfaceLabelStyleToSurfaceType, labelApplyType, surfaceTypeNiceName, style.Name)}");
						}
						else
						{
							// No style applies, so the user may open the settings dialog.
							// Afterwards the style is looked up only by settings.CurrentStyleName,
							// without an AppliesTo check. A null result ends the command at the
							// next check.
							if (UiUtility.ShowMessageBoxQuestion(UIStrings.WindowTitleMissingApplicableSurfaceStyle,
								UIStrings.MessageBoxPrimarySurfStatLabelNoApplicableLabels,
								UIStrings.MessageBoxSecondarySurfStatLabelNoApplicableLabel) == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
							{
								ZaldeRia.Objects.DialogHelper.ShowSettings(ref settingsCollection, typeof(Settings.SettingsSurfaceStatisticsLabelStyle), appDataObject.appData.AppName);
								style = (StylesCollections.SurfaceStatisticLabels.FirstOrDefault(x => x.Name == settings.CurrentStyleName)) as SurfaceStatisticLabelStyle;
							}
							else
							{
								return;
							}
						}
					}
					else
					{
						Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorNoSurfaceStatisticLabelStyles}");
						return;
					}
				}
				if (style == null)
				{
					Active.WriteMessage(
						$"{Environment.NewLine}{ErrorMessages.ErrorSurfaceStyleCouldntSelect}");
					return;
				}
				string userKeyword = "";
				if (selectedSurfaceObjectId != ObjectId.Null)
				{
					ISurface selectedEntity = new Surface(selectedSurfaceObjectId);
					// MLeader labels are refused before the point prompt when the current space is
					// not model space.
					if (style.LabelType ==  SurfaceStatisticLabelType.MLeader && CurrentPaperSpace() != ModelSpace())
					{
						// Can't create on a layout
						Active.WriteMessage(
							$"{Environment.NewLine}{String.Format(MessageStrings.MessageModelSpaceOnly, ObjectNames.MLeader.ToLower())}");
						return;
					}
					bool pointPicked = false;
					var entitiesPosition = new Point(
						Selections.PromptForPoint(Active.Editor, $"{PromptStrings.PromptPickInsertionPoint}: ",
							ref pointPicked, ref userKeyword));
					if (pointPicked)
					{
						// Each placed label gets XData under this app name. It holds the surface
						// handle followed by the saved style name.
						string dictName = "Melmevex_SurfStatLabels";
						List<object> thisSurfStatData = new List<object> {selectedEntity.Handle, settings.CurrentStyleName};
						if (style.LabelType == SurfaceStatisticLabelType.MText)
						{
							IMText newText = new MText(entitiesPosition, SurfaceStatLabels.LabelText(selectedEntity, style), style.SelectedLabelLayerName,
								style.SelectedLabelStyleName, style.LabelHeight);
							// The success message and the XData are added only when the object was
							// actually drawn. A failed draw writes an error and leaves no XData.
							if (newText.IsDrawn)
							{
								Active.WriteMessage($"{Environment.NewLine}{string.Format(MessageStrings.MessageSurfaceStatisticLabelInsertedAsObjectType, ObjectNames.MText)}");
								newText.XData.AddAppData(dictName, thisSurfStatData);
							}
							else
							{
								Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSurfaceStatLabelNotPlaced}");
							}

						}
						else if (style.LabelType == SurfaceStatisticLabelType.MLeader)
						{
							List<IPoint> vertices = new List<IPoint>();
							// The leader points at the centre of the surface's XY extent, at the
							// picked Z. For example, MinX 100 and MaxX 300 give desX = (300 - 100)
							// / 2 + 100 = 200.
							var desX = ((selectedSurface.MaxXCoordinate - selectedSurface.MinXCoordinate) / 2) + selectedSurface.MinXCoordinate;
							var desY = ((selectedSurface.MaxYCoordinate - selectedSurface.MinYCoordinate) / 2) + selectedSurface.MinYCoordinate;
							var destinationPoint = new Point(desX, desY, entitiesPosition.Z);
							vertices.Add(destinationPoint);
							entitiesPosition = new Point(entitiesPosition.X, entitiesPosition.Y, entitiesPosition.Z);
							
							IMLeader newMLeader = new MLeader(vertices, entitiesPosition, SurfaceStatLabels.LabelText(selectedEntity, style), style.SelectedLabelStyleName,
								style.SelectedLabelLayerName, style.LabelHeight, false);
							if (newMLeader.IsDrawn)
							{
								Active.WriteMessage($"{Environment.NewLine}{string.Format(MessageStrings.MessageSurfaceStatisticLabelInsertedAsObjectType, ObjectNames.MLeader)}");
								newMLeader.XData.AddAppData(dictName, thisSurfStatData);
							}
							else
							{
								Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSurfaceStatLabelNotPlaced}");
							}
						}
						else if (style.LabelType == SurfaceStatisticLabelType.Table)
						{
							// Tables take their content from LabelTable rather than LabelText.
							// Like the MLeader constructor, this one takes the style name before
							// the layer name, while the MText constructor takes the layer name
							// first.
							IAcadTable newTable = new AcadTable(entitiesPosition, SurfaceStatLabels.LabelTable(selectedEntity, style), style.SelectedLabelStyleName, style.SelectedLabelLayerName,
								style.LabelHeight);
							if (newTable.IsDrawn)
							{
								Active.WriteMessage($"{Environment.NewLine}{string.Format(MessageStrings.MessageSurfaceStatisticLabelInsertedAsObjectType, ObjectNames.Table)}");
								newTable.XData.AddAppData(dictName, thisSurfStatData);
							} 
							else
							{
								Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSurfaceStatLabelNotPlaced}");
							}
						}
					}
					else
					{
						Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorNoPointSelected}");
					}
				}
				else
				{
					Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorNothingSelected}");
				}
				// This is reached after every placement attempt that gets past the style checks,
				// including when no point was picked. It writes the settings back, so a default
				// style name chosen earlier persists.
				settingsCollection.ReplaceSettings(settings);
				Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
			}
			else
			{
				Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorNoSurfacesInDrawingExitCommand}");
			}
		}

		/// <summary>
		/// Unlike the create command, this does not load StylesCollections or default the style
		/// name before indexing the collection below.
		/// </summary>
		[CommandMethod("MELMEVEX_SptUpdateSurfStatLabel")]
		public void SurfaceStatisticsLabelUpdateCommand()
		{
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
			Globals.Application.Logger.CreateLog();
			if (Globals.Drawing.Surfaces.Count > 0)
			{
				var settingsCollection = appDataObject.ReadSettings(false);
				var settings =
					settingsCollection.GetSettingsByType(typeof(Settings.SettingsSurfaceStatisticsLabelStyle)) as
						Settings.SettingsSurfaceStatisticsLabelStyle;
				if (settings == null)
				{
					settings = new Settings.SettingsSurfaceStatisticsLabelStyle();
					Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSettingsWereEmpty}");
				}
				// This indexes by the saved style name. Missing settings fall back to defaults as in
				// the create command, but no default style is picked here.
				SurfaceStatisticLabelStyle style = StylesCollections.SurfaceStatisticLabels[settings.CurrentStyleName] as SurfaceStatisticLabelStyle;
				// The empty collection is replaced by the prompt's result.
				ObjectIdCollection es = new ObjectIdCollection();
				// The prompt accepts only these three entity classes. Deciding which of the picked
				// entities are surface labels is left to UpdateLabels.
				List<Type> acceptedClasses = new List<Type>{typeof(Autodesk.AutoCAD.DatabaseServices.MText), typeof(Autodesk.AutoCAD.DatabaseServices.MLeader), typeof(Autodesk.AutoCAD.DatabaseServices.Table)};
				es = Selections.PromptForEntitiesByTypes(Active.Editor, 
					PromptStrings.PromptSelectSurfaceStatLabelsToUpdate, 
					acceptedClasses, 
					out _, 
					"");
				// An empty selection does nothing and writes no message.
				if (es.Count > 0)
				{
					SurfaceStatLabels.UpdateLabels(es, style);
				}
			}
			else
			{
				Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorNoSurfacesInDrawingExitCommand}");
			}
		}

		/// <summary>
		/// Performs the same update as the selection command, but collects every MText, table and
		/// MLeader in the drawing without prompting.
		/// </summary>
		[CommandMethod("MELMEVEX_SptUpdateAllSurfStatLabels")]
		public void SurfaceStatisticsLabelUpdateAllCommand()
		{
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
			Globals.Application.Logger.CreateLog();
			if (Globals.Drawing.Surfaces.Count > 0)
			{
				var settingsCollection = appDataObject.ReadSettings(false);
				var settings =
					settingsCollection.GetSettingsByType(typeof(Settings.SettingsSurfaceStatisticsLabelStyle)) as
						Settings.SettingsSurfaceStatisticsLabelStyle;
				if (settings == null)
				{
					settings = new Settings.SettingsSurfaceStatisticsLabelStyle();
					Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSettingsWereEmpty}");
				}
				SurfaceStatisticLabelStyle style = StylesCollections.SurfaceStatisticLabels[settings.CurrentStyleName] as SurfaceStatisticLabelStyle;
				ObjectIdCollection es = new ObjectIdCollection();
				// These runtime class names are used only by the unfiltered fallback below, to
				// keep the three accepted classes.
				List<string> acceptedClassNames = new List<string>
				{
					RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.MText)).Name,
					RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.MLeader)).Name,
					RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Table)).Name
				};
				// The DXF filter wraps the three entity type names in <OR ... OR>, so SelectAll
				// returns entities of any of the three kinds.
				TypedValue[] filterList = new TypedValue[5];
				filterList.SetValue(new TypedValue((int) DxfCode.Operator, "<OR"), 0);
				filterList.SetValue(new TypedValue((int) DxfCode.Start, "MTEXT"), 1);
				filterList.SetValue(new TypedValue((int) DxfCode.Start, "ACAD_TABLE"), 2);
				filterList.SetValue(new TypedValue((int) DxfCode.Start, "MULTILEADER"), 3);
				filterList.SetValue(new TypedValue((int) DxfCode.Operator, "OR>"), 4);
				SelectionFilter filter = new SelectionFilter(filterList);
				PromptSelectionResult rezz = Active.Editor.SelectAll(filter);
				if (rezz.Status == PromptStatus.OK)
				{
					foreach (ObjectId id in rezz.Value.GetObjectIds())
					{
						es.Add(id);
					}
					SurfaceStatLabels.UpdateLabels(es, style);
				}

				// An Error status from the filtered SelectAll triggers an unfiltered SelectAll.
				// Its ids are then kept only when their runtime class name is in
				// acceptedClassNames.
				if (rezz.Status == PromptStatus.Error)
				{
					// es is still empty at this point, because the OK branch above did not run.
					rezz = Active.Editor.SelectAll();
					if (rezz.Status == PromptStatus.OK)
					{
						foreach (ObjectId id in rezz.Value.GetObjectIds())
						{
							if (acceptedClassNames.Contains(id.ObjectClass.Name))
							{
								es.Add(id);
							}
						}
						SurfaceStatLabels.UpdateLabels(es, style);
					}
					// "Nothing selected" is written only when the unfiltered SelectAll also
					// returns Error; other statuses end the command silently.
					if (rezz.Status == PromptStatus.Error)
					{
						Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorNothingSelected}");
					}
				}
			}
		}
    }
}
