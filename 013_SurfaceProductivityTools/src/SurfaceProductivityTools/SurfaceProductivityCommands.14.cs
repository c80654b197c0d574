/*
 * Runs interactive Civil 3D surface commands that report progress and errors to the command line.
 * One flow prompts for a surface, a contour elevation range, an increment, a colour, a linetype
 * and a lineweight, creates user-defined contours, and then may switch or edit the surface style
 * so they show in plan. Another walks every surface in the drawing and, using the first settings
 * row whose name matches the surface's style, reassigns contour, spot, slope, profile and section
 * styles, reporting counts through ref parameters. A third turns a point picked in a profile view
 * into a station and elevation and draws a level three-vertex 3D polyline across the alignment
 * there. Cancelled prompts end the command early.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_Logger.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using BridaLor.ViewModels;
using CalviVex.Localization;
using System;
using System.Linq;
using static SolsaTix.Modules.Selections;
using Active = SolsaTix.Classes.AutoCAD.Active;
using Section = Autodesk.Civil.DatabaseServices.Section;
using Surface = Autodesk.Civil.DatabaseServices.Surface;

namespace SurfaceProductivityTools
{
	public partial class SurfaceProductivityCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
	{
		/// <summary>
		/// Analyse user defined surface contours.
		/// </summary>
		private static void CreateUserDefinedContours(Transaction tr)
		{
			// Both values are filled by the selection prompt through ref and are not read again
			// here.
			bool? isCancelOpt = false;
			Point3d pickedPoint = default;
			var surface = PromptForEntityByType<Surface>(Active.Editor,
				PromptStrings.PromptSelectSurfaceSingle, ref pickedPoint, ref isCancelOpt);

			// A null id means nothing was selected, and the method ends without a message.
			if (surface != ObjectId.Null)
			{
				// Wraps the selected id in an object that supplies the elevations, style and
				// analysis used below.
				LorroRen.Interfaces.ISurface surfaceMgd =
					new SolsaTix.Objects.Surface(surface);

				// A flat surface (min equals max) leaves no range to contour, so it gets only the
				// equal-elevations message.
				if (surfaceMgd.MinElevation != surfaceMgd.MaxElevation)
				{
					Active.WriteMessage(string.Format(Environment.NewLine + MessageStrings.MessageSelectedSurfaceName,
						surfaceMgd.Name));


					Active.WriteMessage(string.Format(Environment.NewLine + MessageStrings.MessageMinimumElevationValue,
						surfaceMgd.MinElevation));
					Active.WriteMessage(string.Format(Environment.NewLine + MessageStrings.MessageMaximumElevationValue,
						surfaceMgd.MaxElevation));

					bool falseExit = true;
					var rangeMinimum = double.NaN;
					var rangeMaximum = double.NaN;
					var contoursIncrement = double.NaN;

					// falseExit stays true until a valid value is entered, so invalid input
					// re-prompts. The minimum is accepted in [surface min, surface max). Example:
					// for a surface from 100 to 150, 150 gives the less-than-max message, 95 gives
					// the greater-or-equal message, and 100 is accepted.
					while (falseExit)
					{
						rangeMinimum = PromptForDouble(Active.Editor,
							PromptStrings.PromptEnterRangeMinimum, surfaceMgd.MinElevation);

						// PromptForDouble returns NaN on cancel, which ends the whole command.
						if (!Double.IsNaN(rangeMinimum))
						{
							if (rangeMinimum < surfaceMgd.MaxElevation &&
								rangeMinimum >=
								surfaceMgd.MinElevation)
							{
								falseExit = false;
							}
							else if (rangeMinimum >=
									 surfaceMgd.MaxElevation)
							{
								Active.WriteMessage(string.Concat(Environment.NewLine,
									MessageStrings.MessageMinMustBeLessThanMax));
							}
							else if (rangeMinimum <
									 surfaceMgd.MinElevation)
							{
								Active.WriteMessage(
									string.Concat(Environment.NewLine,
										MessageStrings.MessageMinMustBeGreaterEqualToSurfaceMin));
							}
						}
						else
						{
							Active.WriteMessage(string.Concat(Environment.NewLine,
								MessageStrings.MessageCommandCanceled));
							return;
						}
					}

					falseExit = true;
					// Second loop for the maximum, offering the surface maximum as the default.
					// Example: with minimum 100 on a 100–150 surface, 120 is accepted.
					while (falseExit)
					{
						rangeMaximum = PromptForDouble(Active.Editor,
							PromptStrings.PromptEnterRangeMaximum, surfaceMgd.MaxElevation);

						if (!Double.IsNaN(rangeMaximum))
						{
							// The maximum must lie in (range minimum, surface max].
							if (rangeMaximum > rangeMinimum &&
								rangeMaximum <=
								surfaceMgd.MaxElevation)
							{
								falseExit = false;
							}
							else if (rangeMaximum <=
									 surfaceMgd.MaxElevation)
							{
								Active.WriteMessage(string.Concat(Environment.NewLine,
									MessageStrings.MessageMaxMustBeGreaterThanMin));
							}
							else if (rangeMaximum >
									 surfaceMgd.MinElevation)
							{
								Active.WriteMessage(
									string.Concat(Environment.NewLine,
										MessageStrings.MessageMaxMustBeLessEqualToSurfaceMax));
							}
						}
						else
						{
							Active.WriteMessage(string.Concat(Environment.NewLine,
								MessageStrings.MessageCommandCanceled));
							break;
						}
					}

					falseExit = true;
					while (falseExit)
					{
						// The default increment is the full width of the range, which gives a
						// single step. For example, 100 to 120 offers 20.
						contoursIncrement = PromptForDouble(Active.Editor,
							PromptStrings.PromptEnterElevationIncrement,
							Math.Abs(rangeMaximum - rangeMinimum));

						if (!Double.IsNaN(contoursIncrement))
						{
							// Zero or negative increments are rejected and the prompt repeats.
							if (contoursIncrement > 0)
							{
								falseExit = false;
							}
							else
							{
								Active.WriteMessage(
									string.Concat(Environment.NewLine,
										MessageStrings.MessageIncrementMustBeGreaterThanZero));
							}
						}
						else
						{
							Active.WriteMessage(string.Concat(Environment.NewLine,
								MessageStrings.MessageCommandCanceled));
							return;
						}
					}

					Color contoursColor;
					var colorDialog = new Autodesk.AutoCAD.Windows.ColorDialog();
					// If the colour dialog is dismissed, the fallback colour comes from
					// Color.FromColorIndex with ByLayer and index 1.
					if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						contoursColor = colorDialog.Color;
					}
					else
					{
						contoursColor = Color.FromColorIndex(ColorMethod.ByLayer, 1);
					}

					var linetype = ObjectId.Null;
					var linetypeDialog = new Autodesk.AutoCAD.Windows.LinetypeDialog();
					if (linetypeDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						linetype = linetypeDialog.Linetype;
					}
					else
					{
						// If the linetype dialog is dismissed, the drawing's Continuous linetype
						// is used.
						linetype =
							AutoCAD.LinetypeTable(
									null)["Continuous"];
					}

					var linetypeLineweight = LineWeight.ByLineWeightDefault;
					var lineWeightDialog = new Autodesk.AutoCAD.Windows.LineWeightDialog();
					if (lineWeightDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						linetypeLineweight = lineWeightDialog.LineWeight;
					}
					else
					{
						// If the lineweight dialog is dismissed, the weight named Default is used.
						// The value is cast to int for CreateUserContours below.
						linetypeLineweight = SolsaTix.Classes.AutoCAD.GetLineWeight("Default");
					}

					// The Count of the returned collection decides everything that follows. An
					// empty result skips the style handling and the regen.
					var contaminatedSurfaceIds = surfaceMgd.SurfaceAnalysis.CreateUserContours(
						rangeMinimum, rangeMaximum, contoursIncrement,
						contoursColor,
						linetype,
						(int)linetypeLineweight);

					if (contaminatedSurfaceIds.Count > 0)
					{
						// When the current style hides user contours in plan, the user is asked
						// whether to switch to a style that shows them.
						if (surfaceMgd.Style.DisplayStyle.UserContourPlanVisibility == false)
						{
							var applySurfaceStyle = UiUtility.ShowMessageBoxQuestion(
								UIStrings.MessageBoxTitleUDCApplied,
								UIStrings.MessageBoxPrimaryUSCAppliedChangeStyle,
								UIStrings.MessageBoxSecondaryUDCAppliedChangeStyle);

							if (applySurfaceStyle == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
							{
								LorroRen.Interfaces.Styles.ISurfaceStyle udcOnColorSchemeOnCurrentSurfStyle =
									null;

								// The loop does not stop at a match, so the last style in the
								// collection that shows user contours is the one kept.
								foreach (var surfaceStyle in Civil3D.Styles.SurfaceStyles())
								{
									if (surfaceStyle.DisplayStyle.UserContourPlanVisibility == true)
									{
										udcOnColorSchemeOnCurrentSurfStyle = surfaceStyle;
									}
								}

								if (udcOnColorSchemeOnCurrentSurfStyle != null)
								{
									// The colour-scheme flag is set on the shared style object
									// itself before it is assigned, so every surface using that
									// style sees the change.
									udcOnColorSchemeOnCurrentSurfStyle.ContourStyleUseColorScheme = true;
									surfaceMgd.Style = udcOnColorSchemeOnCurrentSurfStyle;

									Active.WriteMessage(Environment.NewLine +
										string.Format(MessageStrings.MessageSurfaceAnalysisAppliedStyleChangedName,
											udcOnColorSchemeOnCurrentSurfStyle.Name));
								}
								else
								{
									// Ask if user wants to apply UDC to current style
									applySurfaceStyle = UiUtility.ShowMessageBoxQuestion(
										UIStrings.MessageBoxTitleUDCApplied,
										UIStrings.MessageBoxPrimaryUSCAppliedModifyCurrentStyle,
										UIStrings.MessageBoxSecondaryUSCAppliedModifyCurrentStyle);

									// If no style shows user contours, a second question offers to
									// turn them on in the surface's current style in place.
									if (applySurfaceStyle == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
									{
										surfaceMgd.Style.DisplayStyle.UserContourPlanVisibility =
											true;
										surfaceMgd.Style.ContourStyleUseColorScheme = true;
										Active.WriteMessage(string.Concat(Environment.NewLine, MessageStrings.MessageSurfaceAnalysisAppliedUDCOnColorSchemeOn));
									}
									else
									{
										Active.WriteMessage( Environment.NewLine +MessageStrings.MessageSurfaceAnalysisAppliedUserToModifyStyle);
									}
								}
							}
							else
							{
								Active.WriteMessage(string.Concat(Environment.NewLine,
									MessageStrings.MessageSurfaceAnalysisAppliedUserToModifyStyle));
							}
						}
						else
						{
							Active.WriteMessage(string.Concat(Environment.NewLine, MessageStrings.MessageSurfaceAnalysisApplied));
						}

						// Redraws the display so the new contours and any style change appear.
						Active.Editor.Regen();
					}
				}
				else
				{
					Active.WriteMessage(string.Concat(Environment.NewLine,
						MessageStrings.MessageSurfaceMinMaxElevationsEqual));
				}
			}
		}

		/// <summary>
		/// Predicate that matches only log entries at Error level.
		/// </summary>
		private static bool IsLogLevelMatch(ILogData logData)
		{
			return logData.LogLevel == LogLevel.Error;
		}

		/// <summary>
		/// Apply the label, marker, profile and section styles associated with each surface's style.
		/// </summary>
		private static void ApplyAssociatedStyles(Transaction tr, VmAssociatedStyles styleSettings,
			ref int contLabelCount, ref int spotLabelCount, ref int slopeLabelCount, ref int profileCount,
			ref int sectionCount)
		{
			// Each surface and its style are opened for read through AutoCAD.GetDBObject with a
			// null final argument.
			foreach (ObjectId surfaceId in Civil3D.Active.SurfaceIds)
			{
				var surface = AutoCAD.GetDBObject(surfaceId, OpenMode.ForRead, null) as Surface;
				var surfStyle = AutoCAD.GetDBObject(surface.StyleId, OpenMode.ForRead, null) as SurfaceStyle;
				// Rows are matched on surface style name. Surfaces with no matching row are
				// skipped, and only the first row is used when several match.
				var matchingRows = styleSettings.StyleRows
					.Where(row => row.SurfaceStyleName == surfStyle.Name)
					.ToList();

				if (matchingRows.Count > 0)
				{
					var styleRow = matchingRows[0];

					foreach (ObjectId labelGroupId in SurfaceContourLabelGroup.GetAvailableLabelGroupIds(surfaceId))
					{
						// Counts the assignments made to one label group so the group adds only
						// one to contLabelCount. Example: setting both major and minor makes
						// changes 2, but the count rises by 1.
						var changes = 0;
						var labelGroup =
							AutoCAD.GetDBObject(labelGroupId, OpenMode.ForRead, null) as SurfaceContourLabelGroup;
						if (labelGroup != null)
						{
							if (!string.IsNullOrEmpty(styleRow.ContourLabelMajorName))
							{
								var majorStyleId =
									Civil3D.LabelStyles.SurfaceLabelStyleContourId(styleRow.ContourLabelMajorName, null, null);
								// A null id means the named style was not found, so that
								// assignment is skipped.
								if (majorStyleId != ObjectId.Null)
								{
									// UpgradeOpen switches the object from read to write just
									// before it changes, so objects left untouched stay read-only.
									labelGroup.UpgradeOpen();
									labelGroup.MajorContourLabelStyleId = majorStyleId;
									changes++;
								}
							}

							if (!string.IsNullOrEmpty(styleRow.ContourLabelMinorName))
							{
								var minorStyleId =
									Civil3D.LabelStyles.SurfaceLabelStyleContourId(styleRow.ContourLabelMinorName, null, null);
								if (minorStyleId != ObjectId.Null)
								{
									labelGroup.UpgradeOpen();
									labelGroup.MinorContourLabelStyleId = minorStyleId;
									changes++;
								}
							}

							if (changes > 0)
							{
								contLabelCount++;
							}
						}
					}

					foreach (ObjectId spotLabelId in SurfaceElevationLabel.GetAvailableSurfaceElevationLabelIds(surfaceId))
					{
						var changes = 0;
						var spotLabel = AutoCAD.GetDBObject(spotLabelId, OpenMode.ForRead, null) as SurfaceElevationLabel;
						if (spotLabel != null)
						{
							if (!string.IsNullOrEmpty(styleRow.SpotLabelStyleName))
							{
								var spotStyleId =
									Civil3D.LabelStyles.SurfaceLabelStyleSpotId(styleRow.SpotLabelStyleName, null, null);
								if (spotStyleId != ObjectId.Null)
								{
									spotLabel.UpgradeOpen();
									spotLabel.StyleId = spotStyleId;
									changes++;
								}
							}

							// The marker style is handled independently of the label style, and
							// either one alone counts the label as changed.
							if (!string.IsNullOrEmpty(styleRow.SpotMarkerStyleName))
							{
								var markerStyleId = Civil3D.Styles.MarkerStyleId(styleRow.SpotMarkerStyleName, null, null);
								if (markerStyleId != ObjectId.Null)
								{
									spotLabel.UpgradeOpen();
									spotLabel.AnchorMarkerStyleId = markerStyleId;
									changes++;
								}
							}

							if (changes > 0)
							{
								spotLabelCount++;
							}
						}
					}

					foreach (ObjectId slopeLabelId in SurfaceSlopeLabel.GetAvailableSurfaceSlopeLabelIds(surfaceId))
					{
						var slopeLabel = AutoCAD.GetDBObject(slopeLabelId, OpenMode.ForRead, null) as SurfaceSlopeLabel;
						// Slope labels carry a single style, so a successful assignment increments
						// the count directly.
						if (slopeLabel != null && !string.IsNullOrEmpty(styleRow.SlopeLabelStyleName))
						{
							var slopeStyleId =
								Civil3D.LabelStyles.SurfaceLabelStyleSlopeId(styleRow.SlopeLabelStyleName, null, null);
							if (slopeStyleId != ObjectId.Null)
							{
								slopeLabel.UpgradeOpen();
								slopeLabel.StyleId = slopeStyleId;
								slopeLabelCount++;
							}
						}
					}

					// Profiles and sections belong to alignments rather than to the surface, so
					// every alignment is scanned for objects that reference this surface. The scan
					// repeats for each matched surface.
					foreach (ObjectId alignmentId in Civil3D.Active.AlignmentIds)
					{
						var alignment = AutoCAD.GetDBObject(alignmentId, OpenMode.ForRead, null) as Alignment;
						if (alignment != null)
						{
							foreach (ObjectId profileId in alignment.GetProfileIds())
							{
								var profile = AutoCAD.GetDBObject(profileId, OpenMode.ForRead, null) as Profile;
								// Only existing-ground profiles sampled from this surface are
								// restyled.
								if (profile != null && profile.ProfileType == ProfileType.EG &&
									profile.DataSourceId == surfaceId)
								{
									var profileStyleId = Civil3D.Styles.ProfileStyleId(styleRow.ProfileStyleName, null, null);
									if (profileStyleId != ObjectId.Null)
									{
										profile.UpgradeOpen();
										profile.StyleId = profileStyleId;
										profileCount++;
									}
								}
							}
						}

						foreach (ObjectId sampleLineGroupId in alignment.GetSampleLineGroupIds())
						{
							var sampleLineGroup =
								AutoCAD.GetDBObject(sampleLineGroupId, OpenMode.ForRead, null) as SampleLineGroup;
							// The section style is looked up once per sample line group, and a
							// null id skips the whole group.
							var sectionStyleId = Civil3D.Styles.SectionStyleId(styleRow.SectionStyleName, null, null);
							if (sectionStyleId != ObjectId.Null && sampleLineGroup != null)
							{
								foreach (SectionSource sectionSource in sampleLineGroup.GetSectionSources())
								{
									// Only sections whose source is this surface are restyled, and
									// each one adds to sectionCount.
									if (sectionSource.SourceId == surfaceId)
									{
										foreach (ObjectId sectionId in sectionSource.GetSectionIds())
										{
											var section = AutoCAD.GetDBObject(sectionId, OpenMode.ForRead, null) as Section;
											if (section != null)
											{
												section.UpgradeOpen();
												section.StyleId = sectionStyleId;
												sectionCount++;
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Assigns the current style name to the item and returns that same string as the value of
		/// the assignment.
		/// </summary>
		private static string ApplyCurrentStyleName(ICollectible item,
			Settings.SettingsSurfaceStatisticsLabelStyle settings)
		{
			return item.Name = settings.CurrentStyleName;
		}

		/// <summary>
		/// Draw a 3D line across the alignment at the station and elevation picked in a profile view.
		/// </summary>
		private static void CreateLineFromProfileView(Transaction tr, ObjectId profViewId, double lineLength)
		{
			// These are declared outside the loop so the values from the last successful pass are
			// still available after the break.
			var isCancelled = false;
			double station = 0;
			double elevation = 0;
			double centerX = 0;
			double centerY = 0;
			double leftX = 0;
			double leftY = 0;
			double rightX = 0;
			double rightY = 0;

			while (true)
			{
				var pickedPoint = PromptForPoint(Active.Editor, PromptStrings.PromptSelectPointInProfileView,
					ref isCancelled);
				// A point equal to the origin is treated as a cancel, and the command ends.
				// isCancelled is not consulted.
				if (pickedPoint == Point3d.Origin)
				{
					Active.WriteMessage(string.Concat(Environment.NewLine, MessageStrings.MessageCommandCanceled));
					return;
				}

				var profileView = tr.GetObject(profViewId, OpenMode.ForRead) as ProfileView;
				station = 0;
				elevation = 0;
				try
				{
					// Converts the drawing X and Y into a station and elevation of the view. A
					// pick outside the view's stationing throws, shows a message and returns to
					// the point prompt.
					profileView.FindStationAndElevationAtXY(pickedPoint.X, pickedPoint.Y, ref station, ref elevation);
				}
				catch (Autodesk.Civil.PointNotOnEntityException)
				{
					Active.WriteMessage(string.Concat(Environment.NewLine,
						ErrorMessages.ErrorPointInProfileViewStationing));
					continue;
				}

				var alignment = tr.GetObject(profileView.AlignmentId, OpenMode.ForRead) as Alignment;
				centerX = 0;
				centerY = 0;
				leftX = 0;
				leftY = 0;
				rightX = 0;
				rightY = 0;

				try
				{
					// An offset of 0 gives the point on the alignment itself at that station.
					alignment.PointLocation(station, 0, ref centerX, ref centerY);
				}
				catch (Autodesk.Civil.PointNotOnEntityException)
				{
					Active.WriteMessage(string.Concat(Environment.NewLine,
						ErrorMessages.ErrorPointInAlignmentStationing));
					// A failure in any of the three location lookups discards the pick and starts
					// again from the point prompt.
					continue;
				}

				try
				{
					// A positive offset of half the length gives the right end, and a negative
					// offset gives the left end. Example: lineLength 20 places ends at +10 and
					// −10, for a 20-unit span through the centre.
					alignment.PointLocation(station, lineLength / 2, ref rightX, ref rightY);
				}
				catch (Autodesk.Civil.PointNotOnEntityException)
				{
					Active.WriteMessage(string.Concat(Environment.NewLine,
						ErrorMessages.ErrorPointInAlignmentStationing));
					continue;
				}

				try
				{
					alignment.PointLocation(station, lineLength / 2 * -1, ref leftX, ref leftY);
				}
				catch (Autodesk.Civil.PointNotOnEntityException)
				{
					Active.WriteMessage(string.Concat(Environment.NewLine,
						ErrorMessages.ErrorPointInAlignmentStationing));
					continue;
				}

				// Reached only when the station and all three locations were resolved.
				break;
			}

			// Vertices run left, centre, right, all at the picked elevation, so the line is level
			// in 3D.
			var linePoints = new Point3dCollection();
			linePoints.Add(new Point3d(leftX, leftY, elevation));
			linePoints.Add(new Point3d(centerX, centerY, elevation));
			linePoints.Add(new Point3d(rightX, rightY, elevation));

			// A null id means the polyline was not created, which falls through to the error
			// message.
			var lineId = AutoCAD.CreatePolyline3d(linePoints, null, false);
			if (lineId != ObjectId.Null)
			{
				Active.WriteMessage(string.Concat(Environment.NewLine, MessageStrings.MessageLineFromPVAdded));
				// Zooms to the new line and returns, so the failure message below is written only
				// when creation failed.
				Active.ZoomToEntity(lineId);
				return;
			}

			Active.WriteMessage(string.Concat(Environment.NewLine, ErrorMessages.ErrorLineFromProfileViewNotMade));
		}
	}
}
