/*
 * Copies a chosen profile view onto other alignments. The user picks a source profile view by
 * clicking or from a list dialog, then the target alignments, an insertion point, an array
 * direction and a spacing. For each target alignment, the code first creates any missing surface
 * profiles that the source view graphs. It then creates a new profile view there, offset from the
 * previous one, with the source view's elevation range, style and bands. All object access goes
 * through the caller's transaction, and cancelling any prompt ends the command.
 */
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using SolsaTix.Classes;
using SolsaTix.Modules;
using CalviVex.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

using AD = Autodesk.AutoCAD.DatabaseServices;
using ED = Autodesk.AutoCAD.EditorInput;

namespace SurfaceProductivityTools
{
	public partial class SurfaceProductivityCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
	{
		private sealed partial class CommandLambdas
		{
			/// <summary>
			/// Runs inside the caller's open transaction. The new profiles and views are created
			/// through it, so the caller must commit it for them to persist.
			/// </summary>
			internal void CopyProfileViewToAlignments(AD.Transaction tr)
			{
				// Passed by ref so the prompt can report whether the user asked for the list.
				// GetValueOrDefault treats null as false, so the dialog opens only when the prompt
				// sets it to true.
				bool? pickFromList = null;
				Point3d pickedPoint = default(Point3d);
				AD.ObjectId profileViewId = Selections.PromptForEntityByType<ProfileView>(AutoCAD.Active.Editor, PromptStrings.PromptSelectProfileViewOrClick, ref pickedPoint, ref pickFromList);
				if (pickFromList.GetValueOrDefault())
				{
					List<string> viewNames = Civil3D.ProfileViewNames(null, null, true);
					VmEntitySelector viewSelector = new VmEntitySelector(SurfaceProductivityCommands.appDataObject.appData.AppName, PromptStrings.PromptSelectProfileViewCopyUI, viewNames);
					Dlg_Container viewDialog = new Dlg_Container(new UC_ObjectListBox(viewSelector));
					viewDialog.DataContext = viewSelector;
					Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, viewDialog, true);
					// An empty name means no entry was chosen, so the id from the click prompt is
					// kept, which may be null.
					if (viewSelector.SelectedEntityName.Length > 0)
					{
						profileViewId = Civil3D.ProfileViewIdByName(viewSelector.SelectedEntityName, null, null);
					}
				}
				if (profileViewId.IsNull)
				{
					AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
					return;
				}

				// These three collections are parallel: entry i of each comes from the same
				// existing-ground profile. Later code reads layerIds[i] and styleIds[i] next to
				// surfaceIds[i].
				AD.ObjectIdCollection surfaceIds = new AD.ObjectIdCollection();
				AD.ObjectIdCollection layerIds = new AD.ObjectIdCollection();
				AD.ObjectIdCollection styleIds = new AD.ObjectIdCollection();
				ProfileView sourceView = AutoCAD.GetDBObject(profileViewId, AD.OpenMode.ForRead, null) as ProfileView;
				foreach (ProfileOverride graphOverride in sourceView.GraphOverrides)
				{
					Profile profile = tr.GetObject(graphOverride.ProfileId, AD.OpenMode.ForRead) as Profile;
					// Only existing-ground profiles on the view's own alignment are collected.
					// Profiles graphed from other alignments or of other types are not copied.
					if (profile.AlignmentId == sourceView.AlignmentId && profile.ProfileType == ProfileType.EG)
					{
						surfaceIds.Add(profile.DataSourceId);
						layerIds.Add(profile.LayerId);
						styleIds.Add(profile.StyleId);
					}
				}
				// Saved once so that every new view gets the same fixed elevation range and style
				// as the source.
				double elevationMin = sourceView.ElevationMin;
				double elevationMax = sourceView.ElevationMax;
				ProfileViewStyle viewStyle = AutoCAD.GetDBObject(sourceView.StyleId, AD.OpenMode.ForRead, null) as ProfileViewStyle;

				if (profileViewId != AD.ObjectId.Null)
				{
					// Here pickFromList is an out argument, so the first prompt's value is
					// overwritten before it is tested again.
					AD.ObjectIdCollection alignmentIds = Selections.PromptForEntitiesByType<Alignment>(AutoCAD.Active.Editor, PromptStrings.PromptSelectAlignmentOrClick, out pickFromList, "");
					if (pickFromList.GetValueOrDefault())
					{
						List<string> alignmentNames = Civil3D.AlignmentNames(null, null);
						VmEntitySelector alignmentSelector = new VmEntitySelector(SurfaceProductivityCommands.appDataObject.appData.AppName, PromptStrings.PromptSelectAlignmentsUI, alignmentNames);
						// Extended mode allows several alignments to be picked in the list, and
						// each picked name is turned into an id below.
						alignmentSelector.MultipleSelection = System.Windows.Controls.SelectionMode.Extended;
						Dlg_Container alignmentDialog = new Dlg_Container(new UC_ObjectListBox(alignmentSelector));
						alignmentDialog.DataContext = alignmentSelector;
						Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, alignmentDialog, true);
						foreach (string alignmentName in alignmentSelector.SelectedEntityNames)
						{
							alignmentIds.Add(Civil3D.AlignmentIdByName(alignmentName, null, null));
						}
						pickFromList = false;
					}

					// The NaN offsets mark the first alignment. The first view goes exactly at the
					// picked point and sets the offset to 0, and later views are shifted from the
					// previous insertion point.
					double spacing = 0d;
					double horizontalOffset = double.NaN;
					double verticalOffset = double.NaN;
					bool arrayHorizontally = true;
					double previousLength = 0d;
					// With no alignments selected, nothing is prompted and nothing is created.
					if (alignmentIds.Count > 0)
					{
						bool pointPicked = true;
						Point3d insertionPoint = Selections.PromptForPoint(AutoCAD.Active.Editor, PromptStrings.PromptPickNewPVInsertionPoint, ref pointPicked);
						if (pointPicked)
						{
							if (alignmentIds.Count > 0)
							{
								ED.PromptKeywordOptions directionOptions = new ED.PromptKeywordOptions(Environment.NewLine + PromptStrings.PromptProfileViewArrayDirection);
								directionOptions.Keywords.Add(Keywords.KeywordHorizontal);
								directionOptions.Keywords.Add(Keywords.KeywordVertical);
								directionOptions.Keywords.Default = Keywords.KeywordHorizontal;
								directionOptions.AllowNone = false;
								ED.PromptResult directionResult = AutoCAD.Active.Editor.GetKeywords(directionOptions);
								if (directionResult.Status != ED.PromptStatus.OK)
								{
									AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
									return;
								}
								// The spacing prompt defaults to 0, so accepting the default
								// places views edge to edge apart from grid padding.
								string spacingPrompt = PromptStrings.PromptProfileViewArrayHorizontalSpacing;
								if (directionResult.StringResult == Keywords.KeywordVertical)
								{
									spacingPrompt = PromptStrings.PromptProfileViewArrayVerticalSpacing;
									arrayHorizontally = false;
								}
								spacing = Selections.PromptForDouble(AutoCAD.Active.Editor, spacingPrompt, spacing);

								foreach (AD.ObjectId alignmentId in alignmentIds)
								{
									Alignment alignment = AutoCAD.GetDBObject(alignmentId, AD.OpenMode.ForRead, null) as Alignment;
									// Collects which of the source surfaces already have an
									// existing-ground profile on this alignment, so they are not
									// sampled twice.
									AD.ObjectIdCollection existingSurfaceIds = new AD.ObjectIdCollection();
									foreach (AD.ObjectId profileId in alignment.GetProfileIds())
									{
										Profile alignmentProfile = tr.GetObject(profileId, AD.OpenMode.ForRead) as Profile;
										if (alignmentProfile.ProfileType == ProfileType.EG && surfaceIds.Contains(alignmentProfile.DataSourceId))
										{
											existingSurfaceIds.Add(alignmentProfile.DataSourceId);
										}
									}
									for (int i = 0; i < surfaceIds.Count; i++)
									{
										if (!existingSurfaceIds.Contains(surfaceIds[i]))
										{
											AD.ObjectId surfaceId = surfaceIds[i];
											// The name must be unique among all profiles. For an
											// alignment named A, the loop tries "A <surface
											// keyword>", then "A <surface keyword> - (1)", then "-
											// (2)" and so on until no existing profile has the
											// name. The list of names is re-read on every pass.
											string profileName = alignment.Name + " " + Keywords.KeywordSurface;
											int suffix = 1;
											while (Civil3D.ProfileNames(null, null, null).Contains(profileName))
											{
												profileName = alignment.Name + " " + Keywords.KeywordSurface + " - (" + suffix.ToString() + ")";
												suffix++;
											}
											// Uses the first profile label set style in the
											// drawing. The profile is sampled over the alignment's
											// full station range, from its start to its end
											// station.
											AD.ObjectId labelSetStyleId = Civil3D.LabelStyles.LabelSetStyles.ProfileLabelSetStyles(null)[0];
											Profile.CreateFromSurface(profileName, alignmentId, surfaceId, layerIds[i], styleIds[i], labelSetStyleId, 0d, alignment.StartingStation, alignment.EndingStation);
										}
									}

									// insertionPoint is updated at the end of each pass, so every
									// offset below adds to the previous view's position rather
									// than to the picked point.
									double insertX = insertionPoint.X;
									double insertY = insertionPoint.Y;
									double insertZ = insertionPoint.Z;
									AD.AnnotationScale annotationScale = AutoCAD.Active.Database.Cannoscale;
									if (arrayHorizontally)
									{
										if (!double.IsNaN(horizontalOffset))
										{
											double unitFactor = 1d;
											if (Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == Autodesk.Civil.Settings.DrawingUnitType.Feet)
											{
												unitFactor = 12d;
											}
											// Axis offsets are multiplied by 12 in foot drawings
											// and by the current annotation scale to convert them
											// to drawing units. Grid padding is counted in major
											// station intervals.
											double stationInterval = viewStyle.BottomAxis.MajorTickStyle.Interval;
											double leftPadding = viewStyle.GridStyle.GridPaddingLeft * stationInterval + viewStyle.GridStyle.AxisOffsetLeft * unitFactor * annotationScale.DrawingUnits;
											double rightPadding = viewStyle.GridStyle.GridPaddingRight * stationInterval + viewStyle.GridStyle.AxisOffsetRight * unitFactor * annotationScale.DrawingUnits;
											// Example: spacing 50, a previous view spanning 1000
											// stations, 1 padding interval on each side at a 100
											// station interval and zero axis offsets gives 50 +
											// 1000 + 100 + 100 = 1250 added to X.
											horizontalOffset = spacing + previousLength + leftPadding + rightPadding;
											insertX += horizontalOffset;
										}
										else
										{
											// The first alignment goes at the picked point.
											// Setting 0 here makes every later alignment take the
											// shifted branch.
											horizontalOffset = 0d;
										}
									}
									else if (!double.IsNaN(verticalOffset))
									{
										double unitFactor = 1d;
										if (Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == Autodesk.Civil.Settings.DrawingUnitType.Feet)
										{
											unitFactor = 12d;
										}
										// Vertical padding is counted in major elevation intervals
										// of the left axis. The total height is scaled by vertical
										// exaggeration to get its drawing height.
										double majorInterval = viewStyle.LeftAxis.MajorTickStyle.Interval;
										double topPadding = viewStyle.GridStyle.GridPaddingAbove + viewStyle.GridStyle.AxisOffsetAbove * unitFactor * annotationScale.DrawingUnits;
										double bottomPadding = viewStyle.GridStyle.GridPaddingBottom + viewStyle.GridStyle.AxisOffsetBottom * unitFactor * annotationScale.DrawingUnits;
										// Example: elevations 100 to 150, 1 padding interval above
										// and below, interval 10 and zero axis offsets give 150 +
										// 10 - (100 - 10) = 70. With exaggeration 10 and
										// verticalOffset 0, Y drops by spacing + 700.
										double viewHeight = elevationMax + topPadding * majorInterval - (elevationMin - bottomPadding * majorInterval);
										double exaggeration = viewStyle.GraphStyle.VerticalExaggeration;
										insertY = insertY - verticalOffset - spacing - viewHeight * exaggeration;
									}
									else
									{
										// verticalOffset stays 0 after this, so later views move
										// down only by spacing plus the scaled view height.
										verticalOffset = 0d;
									}

									insertionPoint = new Point3d(insertX, insertY, insertZ);
									AD.ObjectId newViewId = ProfileView.Create(alignmentId, insertionPoint);
									ProfileView newView = tr.GetObject(newViewId, AD.OpenMode.ForWrite) as ProfileView;
									// UserSpecified mode is needed so the copied minimum and
									// maximum elevations are kept, and not recomputed from the new
									// alignment's profiles.
									newView.ElevationRangeMode = ElevationRangeType.UserSpecified;
									newView.ElevationMin = elevationMin;
									newView.ElevationMax = elevationMax;
									newView.StyleId = viewStyle.Id;
									// The new view's station span feeds the horizontal offset of
									// the next alignment's view.
									previousLength = newView.StationEnd - newView.StationStart;

									ProfileViewBandItemCollection sourceBottomBands = sourceView.Bands.GetBottomBandItems();
									ProfileViewBandItemCollection sourceTopBands = sourceView.Bands.GetTopBandItems();
									// Band sets are copied only if the source has bands. Otherwise
									// the new view keeps the bands that ProfileView.Create gave
									// it, and the increment setting is not copied.
									if (sourceBottomBands.Count > 0 || sourceTopBands.Count > 0)
									{
										// The new collections are bound to the new view's id, and
										// filled item by item, before they replace the view's top
										// and bottom bands.
										ProfileViewBandItemCollection bottomBands = new ProfileViewBandItemCollection(newView.ObjectId, Autodesk.Civil.BandLocationType.Bottom);
										ProfileViewBandItemCollection topBands = new ProfileViewBandItemCollection(newView.ObjectId, Autodesk.Civil.BandLocationType.Top);
										CopyBandItems(sourceBottomBands, bottomBands);
										CopyBandItems(sourceTopBands, topBands);
										newView.Bands.SetTopBandItems(topBands);
										newView.Bands.SetBottomBandItems(bottomBands);
										newView.Bands.MatchIncrementToGridIntervals = sourceView.Bands.MatchIncrementToGridIntervals;
									}
								}
							}
						}
						else
						{
							AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
						}
					}
				}
			}

			/// <summary>
			/// Appends one target item for each source item, in the same order, and copies its
			/// settings one by one.
			/// </summary>
			private static void CopyBandItems(ProfileViewBandItemCollection sourceItems, ProfileViewBandItemCollection targetItems)
			{
				foreach (ProfileViewBandItem source in sourceItems)
				{
					// The count is read before Add, so index points at the item appended for this
					// source entry.
					int index = targetItems.Count;
					targetItems.Add(source.BandStyleId);
					// A null data source is skipped, so the new item keeps whatever source Add
					// gave it.
					if (!source.DataSourceId.IsNull)
					{
						// Each setting is wrapped separately, so a setting that throws for this
						// band type is skipped and the remaining settings are still copied.
						TrySet(() => targetItems[index].DataSourceId = source.DataSourceId);
					}
					TrySet(() => targetItems[index].Gap = source.Gap);
					TrySet(() => targetItems[index].LabelAtEndStation = source.LabelAtEndStation);
					TrySet(() => targetItems[index].LabelAtStartStation = source.LabelAtStartStation);
					TrySet(() => targetItems[index].MajorInterval = source.MajorInterval);
					TrySet(() => targetItems[index].MinorInterval = source.MinorInterval);
					TrySet(() => targetItems[index].Profile1Id = source.Profile1Id);
					TrySet(() => targetItems[index].Profile2Id = source.Profile2Id);
					TrySet(() => targetItems[index].ShowLabels = source.ShowLabels);
					TrySet(() => targetItems[index].StaggerLabel = source.StaggerLabel);
					TrySet(() => targetItems[index].StaggerLineHeight = source.StaggerLineHeight);
					TrySet(() => targetItems[index].Weeding = source.Weeding);
					TrySet(() => targetItems[index].SetVerticalGeometryPointsOptions(source.GetVerticalGeometryPointsOptions()));
					TrySet(() => targetItems[index].SetHorizontalGeometryPointsOptions(source.GetHorizontalGeometryPointsOptions()));
				}
			}

			/// <summary>
			/// Runs the assignment and discards any exception it throws, so a property that fails
			/// to set leaves the target's value unchanged.
			/// </summary>
			private static void TrySet(Action assign)
			{
				try
				{
					assign();
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
