#region Application Namespaces ...

using System;
using System.Windows.Forms;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_AppCoreResources.Core;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using SolsaTix.Modules;
using SolsaTix.Objects;
using CalviVex.Localization;
using CalviVex.Modules;
using ZaldeRia.Modules;
using static MELMEVEX_AppCoreResources.Core.MelmevexMessageBox;

using Globals = CalviVex.Modules.Globals;
using ColorDialog = Autodesk.AutoCAD.Windows.ColorDialog;
using SurfaceAnalysis = ZaldeRia.Modules.SurfaceAnalysis;
using SurfaceAnalysisType = LorroRen.Enums.SurfaceAnalysisType;
using Environment = System.Environment;

#endregion

namespace SurfaceProductivityTools {
    public partial class SurfaceProductivityCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication {

        #region Set User Contours Command ...

        /// <summary>
        /// Creates a listing of elevations to be marked with User Contours based on
        /// user input and applies the legend to the selected surface. User is
        /// prompted before applying if the user wants to change the surface style 
        /// to apply immediately.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptSetUserContours")]
        public void SetUserContoursCommand() {
            // Every command returns at once, with no message, when the license check fails.
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

            var log = Globals.Application.Logger.CreateLog();
            // All prompts, dialogs and style changes run inside one committed transaction, so the
            // user contours and any style switch are applied together when the command finishes.
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr => {
                bool? ok = false;
                var p = default(Point3d);
                var objId = Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.Surface>(
                    AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceSingle, ref p, ref ok);
                if (objId != ObjectId.Null) {
                    ISurface surface = new SolsaTix.Objects.Surface(objId);
                    // A flat surface, where minimum equals maximum, leaves no valid range: no
                    // minimum could pass the first prompt loop, so it is reported and skipped
                    // here.
                    if (surface.MinElevation != surface.MaxElevation) {
                        AutoCAD.Active.WriteMessage(
                            $"{Environment.NewLine}{string.Format(MessageStrings.MessageSelectedSurfaceName, surface.Name)}");
                        AutoCAD.Active.WriteMessage(
                            $"{Environment.NewLine}{string.Format(MessageStrings.MessageMinimumElevationValue, surface.MinElevation)}");
                        AutoCAD.Active.WriteMessage(
                            $"{Environment.NewLine}{string.Format(MessageStrings.MessageMaximumElevationValue, surface.MaxElevation)}");
                        var bPrompt = true;
                        var minimum = double.NaN;
                        var maximum = double.NaN;
                        var interval = double.NaN;

                        while (bPrompt) {
                            minimum = Selections.PromptForDouble(AutoCAD.Active.Editor,
                                PromptStrings.PromptEnterRangeMinimum, surface.MinElevation);
                            // A NaN from the prompt means the user cancelled, and the command ends
                            // without changing the surface. Any other rejected value only prints a
                            // message and asks again.
                            if (!double.IsNaN(minimum)) {
                                // The minimum must lie in the half-open range [surface min,
                                // surface max). Equal to the surface maximum is rejected because
                                // no contour range would remain above it.
                                if (minimum < surface.MaxElevation && minimum >= surface.MinElevation) {
                                    bPrompt = false;
                                }
                                else if (minimum >= surface.MaxElevation) {
                                    AutoCAD.Active.WriteMessage(
                                        $"{Environment.NewLine}{MessageStrings.MessageMinMustBeLessThanMax}");
                                }
                                else if (minimum < surface.MinElevation) {
                                    AutoCAD.Active.WriteMessage(
                                        $"{Environment.NewLine}{MessageStrings.MessageMinMustBeGreaterEqualToSurfaceMin}");
                                }
                            }
                            else {
                                AutoCAD.Active.WriteMessage(
                                    $"{Environment.NewLine}{MessageStrings.MessageCommandCanceled}");
                                return;
                            }
                        }

                        bPrompt = true;
                        while (bPrompt) {
                            maximum = Selections.PromptForDouble(AutoCAD.Active.Editor,
                                PromptStrings.PromptEnterRangeMaximum, surface.MaxElevation);
                            if (!double.IsNaN(maximum)) {
                                // The maximum must lie in (minimum, surface max]. It is
                                // checked against the minimum just entered and the surface
                                // maximum, so a maximum at or below the minimum is refused.
                                if (maximum > minimum && maximum > surface.MinElevation && maximum <= surface.MaxElevation) {
                                    bPrompt = false;
                                }
                                else if (maximum <= surface.MaxElevation) {
                                    AutoCAD.Active.WriteMessage(
                                        $"{Environment.NewLine}{MessageStrings.MessageMaxMustBeGreaterThanMin}");
                                }
                                else if (maximum > surface.MinElevation) {
                                    AutoCAD.Active.WriteMessage(
                                        $"{Environment.NewLine}{MessageStrings.MessageMaxMustBeLessEqualToSurfaceMax}");
                                }
                            }
                            else {
                                AutoCAD.Active.WriteMessage(
                                    $"{Environment.NewLine}{MessageStrings.MessageCommandCanceled}");
                                return;
                            }
                        }

                        bPrompt = true;
                        while (bPrompt) {
                            interval = Selections.PromptForDouble(AutoCAD.Active.Editor,
                                PromptStrings.PromptEnterElevationIncrement, System.Math.Abs(maximum - minimum));
                            if (!double.IsNaN(interval)) {
                                // Zero and negative increments are refused, since they could not
                                // step from the minimum toward the maximum.
                                if (interval > 0.0) {
                                    bPrompt = false;
                                }
                                else {
                                    AutoCAD.Active.WriteMessage(
                                        $"{Environment.NewLine}{MessageStrings.MessageIncrementMustBeGreaterThanZero}");
                                }
                            }
                            else {
                                AutoCAD.Active.WriteMessage(
                                    $"{Environment.NewLine}{MessageStrings.MessageCommandCanceled}");
                                return;
                            }
                        }

                        Color Color;
                        ColorDialog colorDlg = new ColorDialog();
                        DialogResult result = colorDlg.ShowDialog();
                        // Cancelling any of the three dialogs does not stop the command. A
                        // fallback is used instead: ByLayer color, the Continuous linetype, or the
                        // default lineweight.
                        if (result == DialogResult.OK) {
                            Color = colorDlg.Color;
                        }
                        else {
                            Color = Color.FromColorIndex(ColorMethod.ByLayer, 1);
                        }

                        ObjectId ltypeObjId = ObjectId.Null;
                        LinetypeDialog ltypeDlg = new LinetypeDialog();
                        result = ltypeDlg.ShowDialog();
                        if (result == DialogResult.OK) {
                            ltypeObjId = ltypeDlg.Linetype;
                        }
                        else {
                            // This looks up Continuous by name in the linetype table. The fallback
                            // relies on that entry being present in the drawing.
                            ltypeObjId = AutoCAD.LinetypeTable(null)["Continuous"];
                        }

                        LineWeight lWeight = LineWeight.ByLineWeightDefault;
                        LineWeightDialog lweightDlg = new LineWeightDialog();
                        result = lweightDlg.ShowDialog();
                        if (result == DialogResult.OK) {
                            lWeight = lweightDlg.LineWeight;
                        }
                        else {
                            lWeight = AutoCAD.GetLineWeight("Default");
                        }

                        // The lineweight is passed as its integer enum value. The contour legend
                        // is built from minimum, maximum and interval, and the returned collection
                        // decides whether any style handling follows.
                        var userContours = surface.SurfaceAnalysis.CreateUserContours(minimum, maximum, interval,
                            Color, ltypeObjId, (int) lWeight);

                        // When no contours are created, no message is shown and the drawing is not
                        // regenerated.
                        if (userContours.Count > 0) {
                            // A style question is asked only when the current style hides user
                            // contours in plan. Otherwise the contours are already visible and
                            // only a confirmation is printed.
                            if (surface.Style.DisplayStyle.UserContourPlanVisibility == false) {
                                string primaryMsg = UIStrings.MessageBoxPrimaryUSCAppliedChangeStyle;
                                string secondaryMsg = UIStrings.MessageBoxSecondaryUDCAppliedChangeStyle;

                                var qResult = UiUtility.ShowMessageBoxQuestion(UIStrings.MessageBoxTitleUDCApplied,
                                    primaryMsg, secondaryMsg, null);
                                if (qResult == MelmevexMessageBoxResults.Yes) {
                                    ISurfaceStyle foundStyle = null;

                                    // Every surface style is scanned and none stops the loop, so
                                    // if several styles show user contours, the last one in
                                    // enumeration order is chosen.
                                    foreach (var surfaceStyle in Civil3D.Styles.SurfaceStyles(null, null)) {
                                        if (surfaceStyle.DisplayStyle.UserContourPlanVisibility ?? false)
                                            foundStyle = surfaceStyle;
                                    }

                                    if (foundStyle != null) {
                                        // This turns on the color scheme on the shared style
                                        // itself, so every surface using that style is affected,
                                        // not only the selected one.
                                        foundStyle.ContourStyleUseColorScheme = true;
                                        surface.Style = foundStyle;
                                        AutoCAD.Active.WriteMessage(
                                            $"{Environment.NewLine}{string.Format(MessageStrings.MessageSurfaceAnalysisAppliedStyleChangedName, foundStyle.Name)}");
                                    }
                                    else {
                                        // When no style shows user contours, the user is asked a
                                        // second question about editing the surface's current
                                        // style in place.
                                        primaryMsg = UIStrings.MessageBoxPrimaryUSCAppliedModifyCurrentStyle;
                                        secondaryMsg = UIStrings.MessageBoxSecondaryUSCAppliedModifyCurrentStyle;
                                        qResult = UiUtility.ShowMessageBoxQuestion(UIStrings.MessageBoxTitleUDCApplied,
                                            primaryMsg, secondaryMsg, null);
                                        if (qResult == MelmevexMessageBoxResults.Yes) {
                                            // Both the visibility and the color-scheme flags are
                                            // set on the current style object, which changes every
                                            // other surface that uses the same style.
                                            surface.Style.DisplayStyle.UserContourPlanVisibility = true;
                                            surface.Style.ContourStyleUseColorScheme = true;
                                            AutoCAD.Active.WriteMessage(
                                                $"{Environment.NewLine}{MessageStrings.MessageSurfaceAnalysisAppliedUDCOnColorSchemeOn}");
                                        }
                                        else {
                                            AutoCAD.Active.WriteMessage(
                                                $"{Environment.NewLine}{MessageStrings.MessageSurfaceAnalysisAppliedUserToModifyStyle}");
                                        }
                                    }
                                }
                                else {
                                    AutoCAD.Active.WriteMessage(
                                        $"{Environment.NewLine}{MessageStrings.MessageSurfaceAnalysisAppliedUserToModifyStyle}");
                                }
                            }
                            else {
                                AutoCAD.Active.WriteMessage(
                                    $"{Environment.NewLine}{MessageStrings.MessageSurfaceAnalysisApplied}");
                            }

                            // The display is regenerated only after contours are created, so both
                            // the new legend and any style change are redrawn.
                            AutoCAD.Active.Editor.Regen();
                        }
                    }
                    else {
                        AutoCAD.Active.WriteMessage(
                            $"{Environment.NewLine}{MessageStrings.MessageSurfaceMinMaxElevationsEqual}");
                    }
                }
            });
        }

        #endregion


		#region Export Surface Analysis File Commands ...

		/// <summary>
		///		Exports a Surface Slope Analysis CSV format text file.
		/// </summary>
		/// <remarks>
		///     Once the text file is created the user can use Excel to color code the
		///     values based on cell formatting. When complete the text file values can
		///     be imported into PLine/Polygon strings with the Import command using the
		///     override legend option. These commands exist as a surface style legend
		///     has no 3 dimensional capabilities.
		/// </remarks>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptExportSlopeAnalysis")]
		public static void ExportSlopeAnalysisCommand() {
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			var log = Globals.Application.Logger.CreateLog();
			// The export command passes only the analysis type. Surface selection, file prompts
			// and writing the file are handled by ExportAnalysis.
			SurfaceAnalysis.ExportAnalysis(SurfaceAnalysisType.SlopeData);
		}

		/// <summary>
		///		Exports a Text file formatted with the arrows or lines to be displayed and
		///		the integer slope value where the arrow would be displayed on the surface.
		/// </summary>
		/// <remarks>
		///     Once the text file is created the user can use Excel to color code the
		///     values based on cell formatting. When complete the text file values can
		///     be imported into PLine/Polygon strings with the Import command using the
		///     override legend option. These commands exist as a surface style legend
		///     has no 3 dimensional capabilities.
		/// </remarks>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptExportSlopeArrowAnalysis")]
		public static void ExportSlopeArrowAnalysisCommand() {
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			var log = Globals.Application.Logger.CreateLog();
			SurfaceAnalysis.ExportAnalysis(SurfaceAnalysisType.SlopeArrowData);
		}

		/// <summary>
		///		Exports a Surface Elevation Analysis CSV format text file.
		/// </summary>
		/// <remarks>
		///     Once the text file is created the user can use Excel to color code the
		///     values based on cell formatting. When complete the text file values can
		///     be imported into PLine/Polygon strings with the Import command using the
		///     override legend option. These commands exist as a surface style legend
		///     has no 3 dimensional capabilities.
		/// </remarks>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptExportElevAnalysis")]
		public static void ExportElevationAnalysisCommand() {
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			var log = Globals.Application.Logger.CreateLog();
			SurfaceAnalysis.ExportAnalysis(SurfaceAnalysisType.ElevationData);
		}

		/// <summary>
		///		Exports a Surface Direction Analysis CSV format text file.
		/// </summary>
		/// <remarks>
		///     Once the text file is created the user can use Excel to color code the
		///     values based on cell formatting. When complete the text file values can
		///     be imported into PLine/Polygon strings with the Import command using the
		///     override legend option. These commands exist as a surface style legend
		///     has no 3 dimensional capabilities.
		/// </remarks>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptExportDirectionAnalysis")]
		public static void ExportDirectionAnalysisCommand() {
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			var log = Globals.Application.Logger.CreateLog();
			SurfaceAnalysis.ExportAnalysis(SurfaceAnalysisType.DirectionData);
		}

		/// <summary>
		///		Exports a Surface Contour Analysis CSV format text file.
		/// </summary>
		/// <remarks>
		///     Unlike Slope, Elevation, Direction and User Contour, Contour analysis cannot
		///     use a legend to apply color, therefore it is necessary to change color using
		///     CSV format and then import.
		/// </remarks>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptExportContourAnalysis")]
		public static void ExportContourAnalysisCommand() {
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			var log = Globals.Application.Logger.CreateLog();
			SurfaceAnalysis.ExportAnalysis(SurfaceAnalysisType.ContourData);
		}

		/// <summary>
		///		Exports a Surface User Contour Analysis CSV format text file.
		/// </summary>
		/// <remarks>
		///     Once the text file is created the user can use Excel to color code the
		///     values based on cell formatting. This text will contain the four analysis
		///     values only even though the surface can contain more than one set of user
		///     contours.
		/// </remarks>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptExportUserContourAnalysis")]
		public static void ExportUserContourAnalysisCommand() {
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			var log = Globals.Application.Logger.CreateLog();
			SurfaceAnalysis.ExportAnalysis(SurfaceAnalysisType.UserDefinedContourData);
		}

		#endregion

		#region Import Surface Analysis File Commands ...

		/// <summary>
		///		Imports a Surface Slope Analysis CSV format text file that would have been created
		///		from a previously existing surface.
		/// </summary>
		/// <remarks>
		///     Before importing you should select the polyline/poly-face mesh text file you
		///     want to import into the surface, the imported polylines will obtain their
		///     positional ordinates and slope values based on the surface selected.
		/// </remarks>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptImportSlopeAnalysis")]
		public static void ImportSlopeAnalysisCommand() {
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			var log = Globals.Application.Logger.CreateLog();
			// The import command passes only the analysis type. Choosing the file and the surface
			// is handled by ImportAnalysis.
			SurfaceAnalysis.ImportAnalysis(SurfaceAnalysisType.SlopeData);
		}

		/// <summary>
		///		Imports a Surface Slope Arrow Analysis CSV format text file that would
		///		have been created from a previously existing surface.
		/// </summary>
		/// <remarks>
		///		Before importing you should select the beginning polyline/poly-face mesh
		///		text file you want to import into the surface, the imported polylines
		///		will obtain their positional ordinates and slope values based on the
		///		surface selected.
		/// </remarks>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptImportSlopeArrowAnalysis")]
		public static void ImportSlopeArrowAnalysisCommand() {
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			var log = Globals.Application.Logger.CreateLog();
			SurfaceAnalysis.ImportAnalysis(SurfaceAnalysisType.SlopeArrowData);
		}

		/// <summary>
		///		Imports a Surface Elevation Analysis CSV format text file that would
		///		have been created from a previously existing surface.
		/// </summary>
		/// <remarks>
		///		Before importing you should select the polyline/poly-face mesh text
		///		file you want to import into the surface, the imported polylines will
		///		obtain their positional ordinates and elevation values based on the
		///		surface selected.
		/// </remarks>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptImportElevAnalysis")]
		public static void ImportElevationAnalysisCommand() {
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			var log = Globals.Application.Logger.CreateLog();
			SurfaceAnalysis.ImportAnalysis(SurfaceAnalysisType.ElevationData);
		}

		/// <summary>
		///		Imports a Surface Direction Analysis CSV format text file that would
		///		have been created from a previously existing surface.
		/// </summary>
		/// <remarks>
		///		Before importing you should select the beginning polyline/poly-face mesh
		///		text file you want to import into the surface, the imported polylines
		///		will obtain their positional ordinates and direction values based on the
		///		surface selected.
		/// </remarks>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptImportDirectionAnalysis")]
		public static void ImportDirectionAnalysisCommand() {
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			var log = Globals.Application.Logger.CreateLog();
			SurfaceAnalysis.ImportAnalysis(SurfaceAnalysisType.DirectionData);
		}

		/// <summary>
		///		Imports a Surface Contour Analysis CSV format text file that would
		///		have been created from a previously existing surface.
		/// </summary>
		/// <remarks>
		///     This command is used to import the contour format text files. Accurate values
		///     are retained with this command.
		/// </remarks>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptImportContourAnalysis")]
		public static void ImportContourAnalysisCommand() {
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			var log = Globals.Application.Logger.CreateLog();
			SurfaceAnalysis.ImportAnalysis(SurfaceAnalysisType.ContourData);
		}

		/// <summary>
		///		Imports a Surface User Contour Analysis CSV format text file that would
		///		have been created from a previously existing surface.
		/// </summary>
		/// <remarks>
		/// This command is used to import the user contour format text files. Accurate
		/// values are retained with this command will only be slightly off when
		/// translating the ordinate X and Y values.
		/// </remarks>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptImportUserContourAnalysis")]
		public static void ImportUserContourAnalysisCommand() {
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			var log = Globals.Application.Logger.CreateLog();
			SurfaceAnalysis.ImportAnalysis(SurfaceAnalysisType.UserDefinedContourData);
		}

		#endregion

		#region Invert Surface Analysis File Command ...

		/// <summary>
		/// Invert file command. Requires user to select the analysis file
		/// to be inverted and assumes the correct analysis type is selected.
		/// </summary>
		[Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptInvertAnalysisFile")]
		public static void InvertSurfaceAnalysisFileCommand() {
			if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			var log = Globals.Application.Logger.CreateLog();
			var filename = SurfaceAnalysis.PromptForAnalysisFileForRead("");
			// A null or empty file name means the file dialog was cancelled, so the command ends
			// without a message.
			if (string.IsNullOrEmpty(filename)) return;

			// A name for a file that does not exist is dropped without a message.
			if (System.IO.File.Exists(filename)) {
				var dataList = SurfaceAnalysis.ReadAnalysisFile(filename);

				// A null list means the file was not recognized as an analysis file. After this
				// check the code reads dataList[0], so it depends on the list holding at least one
				// entry.
				if (dataList == null) {
					AutoCAD.Active.WriteMessage(
						$"{Environment.NewLine}{ErrorMessages.ErrorSurfaceAnalysisFileNotRecognized}");
					return;
				}

				// Inversion is partial by default. Only Contours files offer a choice, and every
				// other analysis type is always inverted partially.
				var bPartial = true;
				if (dataList[0].Type == SurfaceAnalysisType.ContourData) {
					// The prompt text is just a line break, so only the keyword list and its
					// default, Colors, are shown to the user.
					var prOpt = new PromptKeywordOptions(Environment.NewLine ?? "");
					prOpt.Keywords.Add(Keywords.KeywordColors);
					prOpt.Keywords.Add(Keywords.KeywordAll);
					prOpt.Keywords.Default = Keywords.KeywordColors;

					var prResult = AutoCAD.Active.Editor.GetKeywords(prOpt);

					// Only an explicit All gives full inversion. Pressing Enter takes the Colors
					// default, and a cancelled prompt does not match All, so both keep the partial
					// mode.
					if (prResult.StringResult == Keywords.KeywordAll)
						bPartial = false;
				}

				// The file name that is returned marks success. A null or empty result is treated
				// as a failed write.
				var outFile = SurfaceAnalysis.InvertAnalysisFile(filename, dataList, bPartial);
				if (!string.IsNullOrEmpty(outFile))
					UiUtility.ShowMessageBoxInfo(appDataObject.appData.AppName,
						MessageStrings.MessageAnalysisFileInversionComplete, outFile, null);
				else
					UiUtility.ShowMessageBoxInfo(appDataObject.appData.AppName,
						string.Format(ErrorMessages.ErrorWritingFileWithName, outFile), "", null);
			}
		}

		#endregion

	}
}
