/*
 * Registers AutoCAD commands that create user-defined contours on a surface and that export,
 * import or invert surface analysis files. Every command first calls FlexAppProgram.GetLicense and
 * returns at once if it fails, then calls Application.Logger.CreateLog before doing any work. The
 * contour command selects a surface, then prompts in order for a start elevation, an end
 * elevation, an increment, a color, a linetype and a lineweight. It creates the contours inside
 * one transaction and then, if the surface style hides user contours in plan, offers to switch to
 * or change a style. The export and import commands pass only an analysis type to SurfaceAnalysis,
 * and the invert command reads a chosen file, asks about colors for contour data, and writes an
 * inverted copy.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.Settings;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Enums;
using MELMEVEX_AppCoreResources.Globals;
using MELMEVEX_AppCoreResources.Objects;
using MELMEVEX_Logger;
using LorroRen.Components;
using LorroRen.Components.BreakLines;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using SolsaTix.Classes.Civil3D;
using SolsaTix.Classes.Civil3D.ImportExport;
using SolsaTix.Enums;
using SolsaTix.Interfaces;
using SolsaTix.Modules;
using SolsaTix.Objects;
using ZaldeRia.Classes.Civil3D;
using ZaldeRia.Modules;
using CalviVex.Localization;
using CalviVex.Modules.Globals;
using MELMEVEX_SurfaceUI.Windows;

[assembly: CommandClass(typeof(SurfaceProductivityTools.SurfaceProductivityCommands))]
namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {

        /// <summary>
        /// Runs the full flow inside one transaction, and each step depends on the one before it.
        /// The end prompt's default is the surface maximum, the increment default is derived from
        /// start and end, and the chosen color, linetype and lineweight are passed together to
        /// CreateUserContours. A cancel at any elevation prompt returns from the lambda and ends
        /// the command before any contours are made.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptSetUserContours")]
        public void SetUserContoursCommand()
        {
            // appData is passed by ref, so the license check can update the shared application
            // data. A failed check ends the command without a message from this method.
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            // All surface reads and writes below happen in the callback this helper runs with a
            // transaction, so the style changes further down are made within that same
            // transaction.
            SolsaTix.Classes.AutoCAD.UsingTransactionCommit(
                SolsaTix.Classes.AutoCAD.Active.Database, tr =>
                {
                    // selectionPoint and forTinSurface are passed by ref to the selection prompt
                    // and are not read again in this method.
                    Point3d selectionPoint = new Point3d();
                    bool? forTinSurface = false;
                    ObjectId idSurf = Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.Surface>(
                        SolsaTix.Classes.AutoCAD.Active.Editor,
                        PromptStrings.PromptSelectSurfaceSingle, ref selectionPoint, ref forTinSurface);

                    // ObjectId.Null means no surface was picked, and the command then ends quietly
                    // with no message.
                    if (idSurf != ObjectId.Null)
                    {
                        ISurface r_surf = new SolsaTix.Objects.Surface(idSurf);

                        // A flat surface is rejected up front. If minimum equals maximum, no start
                        // can satisfy both start >= min and start < max, so the start prompt below
                        // would loop forever.
                        if (r_surf.MinElevation != r_surf.MaxElevation)
                        {
                            SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                $"{Environment.NewLine}{string.Format(MessageStrings.MessageSelectedSurfaceName, r_surf.Name)}");
                            SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                $"{Environment.NewLine}{string.Format(MessageStrings.MessageMinimumElevationValue, r_surf.MinElevation)}");
                            SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                $"{Environment.NewLine}{string.Format(MessageStrings.MessageMaximumElevationValue, r_surf.MaxElevation)}");

                            // NaN is used as the "no value" mark. Each loop below re-prompts until
                            // its input is valid, and a NaN result from PromptForDouble is treated
                            // as a cancel that ends the command.
                            bool checkUserInput = true;
                            double start = double.NaN;
                            double end = double.NaN;
                            double increment = double.NaN;

                            while (checkUserInput)
                            {
                                start = Selections.PromptForDouble(SolsaTix.Classes.AutoCAD.Active
                                    .Editor, PromptStrings.PromptEnterRangeMinimum, r_surf.MinElevation);
                                if (!double.IsNaN(start))
                                {
                                    // Start must lie in [min, max). For example, with min 100 and
                                    // max 150, an input of 150 fails the test and shows the "less
                                    // than max" message, 99 shows the "greater or equal to surface
                                    // min" message, and 100 is accepted. The two tests use the
                                    // non-short-circuit &, which gives the same result for bool
                                    // operands.
                                    if (start < r_surf.MaxElevation & start >= r_surf.MinElevation)
                                    {
                                        checkUserInput = false;
                                    }
                                    else if (start >= r_surf.MaxElevation)
                                    {
                                        SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                            $"{Environment.NewLine}{MessageStrings.MessageMinMustBeLessThanMax}");
                                    }
                                    else if (start < r_surf.MinElevation)
                                    {
                                        SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                            $"{Environment.NewLine}{MessageStrings.MessageMinMustBeGreaterEqualToSurfaceMin}");
                                    }
                                }
                                else
                                {
                                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                        $"{Environment.NewLine}{MessageStrings.MessageCommandCanceled}");
                                    return;
                                }
                            }

                            checkUserInput = true;
                            while (checkUserInput)
                            {
                                // The default offered is the surface maximum.
                                end = Selections.PromptForDouble(SolsaTix.Classes.AutoCAD.Active.Editor,
                                    PromptStrings.PromptEnterRangeMaximum, r_surf.MaxElevation);
                                if (!double.IsNaN(end))
                                {
                                    // End must lie in (min, max]. Since the first test has failed,
                                    // the next branch (end <= max) can only be reached with end <=
                                    // min. With min 100 and max 150, an input of 100 gets the
                                    // "greater than min" message, 151 gets the "less or equal to
                                    // surface max" message, and 150 is accepted.
                                    if (end > r_surf.MinElevation & end <= r_surf.MaxElevation)
                                    {
                                        checkUserInput = false;
                                    }
                                    else if (end <= r_surf.MaxElevation)
                                    {
                                        SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                            $"{Environment.NewLine}{MessageStrings.MessageMaxMustBeGreaterThanMin}");
                                    }
                                    else if (end > r_surf.MinElevation)
                                    {
                                        SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                            $"{Environment.NewLine}{MessageStrings.MessageMaxMustBeLessEqualToSurfaceMax}");
                                    }
                                }
                                else
                                {
                                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                        $"{Environment.NewLine}{MessageStrings.MessageCommandCanceled}");
                                    return;
                                }
                            }

                            checkUserInput = true;
                            while (checkUserInput)
                            {
                                // The default increment is the whole chosen span. With start 100
                                // and end 150, Math.Abs gives a default of 50.
                                increment = Selections.PromptForDouble(
                                    SolsaTix.Classes.AutoCAD.Active.Editor,
                                    PromptStrings.PromptEnterElevationIncrement, Math.Abs(end - start));
                                if (!double.IsNaN(increment))
                                {
                                    // Zero and negative increments are refused and the prompt
                                    // repeats, so CreateUserContours only ever gets a positive
                                    // step.
                                    if (increment > 0)
                                    {
                                        checkUserInput = false;
                                    }
                                    else
                                    {
                                        SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                            $"{Environment.NewLine}{MessageStrings.MessageIncrementMustBeGreaterThanZero}");
                                    }
                                }
                                else
                                {
                                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                        $"{Environment.NewLine}{MessageStrings.MessageCommandCanceled}");
                                    return;
                                }
                            }

                            // Closing the color dialog without OK falls back to color index 1 with
                            // the ByLayer color method.
                            Color contourColor;
                            ColorDialog oColorDialog = new ColorDialog();
                            if (oColorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                contourColor = oColorDialog.Color;
                            }
                            else
                            {
                                contourColor = Color.FromColorIndex(ColorMethod.ByLayer, (short)1);
                            }

                            // If the linetype dialog is cancelled, the fallback is the
                            // "Continuous" entry looked up in the drawing's linetype table.
                            ObjectId ltsContours = ObjectId.Null;
                            LinetypeDialog oLineTypeDialog = new LinetypeDialog();
                            if (oLineTypeDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                ltsContours = oLineTypeDialog.Linetype;
                            }
                            else
                            {
                                ltsContours = SolsaTix.Classes.AutoCAD.LinetypeTable()["Continuous"];
                            }

                            // The initial value is overwritten in both branches below. A cancelled
                            // dialog takes the weight that GetLineWeight returns for "Default".
                            LineWeight lweightContours = LineWeight.ByLineWeightDefault;
                            LineWeightDialog oLineWeightDialog = new LineWeightDialog();
                            if (oLineWeightDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                lweightContours = oLineWeightDialog.LineWeight;
                            }
                            else
                            {
                                lweightContours = SolsaTix.Classes.AutoCAD.GetLineWeight("Default");
                            }

                            // The lineweight enum is passed as its int value. The returned
                            // dictionary is only checked for a count, and an empty result skips
                            // all style handling, messages and the regen.
                            Dictionary<int, ObjectId> createdContours =
                                r_surf.SurfaceAnalysis.CreateUserContours(start, end, increment, contourColor,
                                    ltsContours,
                                    (int)lweightContours);

                            if (createdContours.Count > 0)
                            {
                                // The contours may exist but be hidden in plan by the current
                                // style, so the user is asked whether the style should be changed.
                                if (r_surf.Style.DisplayStyle.UserContourPlanVisibility == false)
                                {
                                    if (UiUtility.ShowMessageBoxQuestion(
                                            UIStrings.MessageBoxTitleUDCApplied,
                                            UIStrings.MessageBoxPrimaryUSCAppliedChangeStyle,
                                            UIStrings.MessageBoxSecondaryUDCAppliedChangeStyle) ==
                                        MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                                    {
                                        ISurfaceStyle contourStyle = null;
                                        // No break is used, so when several styles show user
                                        // contours in plan, the last one in the enumeration is the
                                        // one picked.
                                        foreach (var style in
                                                 SolsaTix.Classes.Civil3D.Styles.SurfaceStyles())
                                        {
                                            if (style.DisplayStyle.UserContourPlanVisibility == true)
                                            {
                                                contourStyle = style;
                                            }
                                        }

                                        if (contourStyle != null)
                                        {
                                            // The color-scheme flag is set on the found style
                                            // object before that style is assigned to the surface.
                                            contourStyle.ContourStyleUseColorScheme = true;
                                            r_surf.Style = contourStyle;
                                            SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                                $"{Environment.NewLine}{string.Format(MessageStrings.MessageSurfaceAnalysisAppliedStyleChangedName, contourStyle.Name)}");
                                        }
                                        else
                                        {
                                            // No style in the drawing shows user contours, so the
                                            // user is instead offered a change to the surface's
                                            // current style.
                                            if (UiUtility.ShowMessageBoxQuestion(
                                                    UIStrings.MessageBoxTitleUDCApplied,
                                                    UIStrings.MessageBoxPrimaryUSCAppliedModifyCurrentStyle,
                                                    UIStrings.MessageBoxSecondaryUSCAppliedModifyCurrentStyle) ==
                                                MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                                            {
                                                // This edits the style the surface already uses,
                                                // turning on user-contour plan visibility and its
                                                // color scheme.
                                                r_surf.Style.DisplayStyle.UserContourPlanVisibility = true;
                                                r_surf.Style.ContourStyleUseColorScheme = true;
                                                SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                                    $"{Environment.NewLine}{MessageStrings.MessageSurfaceAnalysisAppliedUDCOnColorSchemeOn}");
                                            }
                                            else
                                            {
                                                // Declining here, like declining the first question,
                                                // leaves the style unchanged and tells the user to
                                                // modify it.
                                                SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                                    $"{Environment.NewLine}{MessageStrings.MessageSurfaceAnalysisAppliedUserToModifyStyle}");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                            $"{Environment.NewLine}{MessageStrings.MessageSurfaceAnalysisAppliedUserToModifyStyle}");
                                    }
                                }
                                else
                                {
                                    // The style already shows user contours, so only a success
                                    // message is needed.
                                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                        $"{Environment.NewLine}{MessageStrings.MessageSurfaceAnalysisApplied}");
                                }

                                // The regen runs only when contours were created, so the new
                                // contours appear on screen.
                                SolsaTix.Classes.AutoCAD.Active.Editor.Regen();
                            }
                        }
                        else
                        {
                            // Reached when the surface minimum equals its maximum.
                            SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                                $"{Environment.NewLine}{MessageStrings.MessageSurfaceMinMaxElevationsEqual}");
                        }
                    }

                });
        }

        /// <summary>
        /// Each export command runs the same license and log steps and then passes only its
        /// analysis type to SurfaceAnalysis.ExportAnalysis. Only that type differs from one export
        /// command to the next.
        /// </summary>
        [CommandMethod("MELMEVEX_SptExportSlopeAnalysis")]
        public static void ExportSlopeAnalysisCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            SurfaceAnalysis.ExportAnalysis(SurfaceAnalysisType.Slope);
        }

        /// <summary>
        /// Uses the same pattern with the slope-arrow analysis type.
        /// </summary>
        [CommandMethod("MELMEVEX_SptExportSlopeArrowAnalysis")]
        public static void ExportSlopeArrowAnalysisCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            SurfaceAnalysis.ExportAnalysis(SurfaceAnalysisType.SlopeArrow);
        }

        /// <summary>
        /// Uses the same pattern with the elevation analysis type.
        /// </summary>
        [CommandMethod("MELMEVEX_SptExportElevAnalysis")]
        public static void ExportElevationAnalysisCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            SurfaceAnalysis.ExportAnalysis(SurfaceAnalysisType.Elevation);
        }

        /// <summary>
        /// Uses the same pattern with the direction analysis type.
        /// </summary>
        [CommandMethod("MELMEVEX_SptExportDirectionAnalysis")]
        public static void ExportDirectionAnalysisCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            SurfaceAnalysis.ExportAnalysis(SurfaceAnalysisType.Direction);
        }

        /// <summary>
        /// Uses the same pattern with the contour analysis type.
        /// </summary>
        [CommandMethod("MELMEVEX_SptExportContourAnalysis")]
        public static void ExportContourAnalysisCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            SurfaceAnalysis.ExportAnalysis(SurfaceAnalysisType.Contour);
        }

        /// <summary>
        /// Uses the same pattern with the user contour analysis type.
        /// </summary>
        [CommandMethod("MELMEVEX_SptExportUserContourAnalysis")]
        public static void ExportUserContourAnalysisCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            SurfaceAnalysis.ExportAnalysis(SurfaceAnalysisType.UserContour);
        }

        /// <summary>
        /// The import commands mirror the export commands one for one, passing the same analysis
        /// types to SurfaceAnalysis.ImportAnalysis.
        /// </summary>
        [CommandMethod("MELMEVEX_SptImportSlopeAnalysis")]
        public static void ImportSlopeAnalysisCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            SurfaceAnalysis.ImportAnalysis(SurfaceAnalysisType.Slope);
        }

        /// <summary>
        /// Imports slope-arrow analysis data, using the same license and log steps.
        /// </summary>
        [CommandMethod("MELMEVEX_SptImportSlopeArrowAnalysis")]
        public static void ImportSlopeArrowAnalysisCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            SurfaceAnalysis.ImportAnalysis(SurfaceAnalysisType.SlopeArrow);
        }

        /// <summary>
        /// Imports elevation analysis data, using the same license and log steps.
        /// </summary>
        [CommandMethod("MELMEVEX_SptImportElevAnalysis")]
        public static void ImportElevationAnalysisCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            SurfaceAnalysis.ImportAnalysis(SurfaceAnalysisType.Elevation);
        }

        /// <summary>
        /// Imports direction analysis data, using the same license and log steps.
        /// </summary>
        [CommandMethod("MELMEVEX_SptImportDirectionAnalysis")]
        public static void ImportDirectionAnalysisCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            SurfaceAnalysis.ImportAnalysis(SurfaceAnalysisType.Direction);
        }

        /// <summary>
        /// Imports contour analysis data, using the same license and log steps.
        /// </summary>
        [CommandMethod("MELMEVEX_SptImportContourAnalysis")]
        public static void ImportContourAnalysisCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            SurfaceAnalysis.ImportAnalysis(SurfaceAnalysisType.Contour);

        }

        /// <summary>
        /// Imports user contour analysis data, using the same license and log steps.
        /// </summary>
        [CommandMethod("MELMEVEX_SptImportUserContourAnalysis")]
        public static void ImportUserContourAnalysisCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            SurfaceAnalysis.ImportAnalysis(SurfaceAnalysisType.UserContour);
        }

        /// <summary>
        /// Reads an analysis file, optionally asks how contour data should be handled, writes an
        /// inverted file, and reports the result in a message box.
        /// </summary>
        [CommandMethod("MELMEVEX_SptInvertAnalysisFile")]
        public static void InvertSurfaceAnalysisFileCommand()
        {
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            Application.Logger.CreateLog();

            // An empty string is passed as the prompt's argument. A null or empty path, or a file
            // that does not exist, ends the command with no message.
            string filePath = SurfaceAnalysis.PromptForAnalysisFileForRead("");

            if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
            {
                // A null result means ReadAnalysisFile did not recognise the file. This is
                // reported and the command stops before any inversion.
                var dataCollection = SurfaceAnalysis.ReadAnalysisFile(filePath);

                if (dataCollection == null)
                {
                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(
                        $"{Environment.NewLine}{ErrorMessages.ErrorSurfaceAnalysisFileNotRecognized}");
                    return;
                }

                bool includeColorsInFile = true;
                // Only the first entry's type is checked, and only contour data leads to the
                // keyword prompt. For any other type, colors stay included.
                if (dataCollection[0].Type == SurfaceAnalysisType.Contour)
                {
                    // The prompt text is just a newline, and Colors is the default keyword. Only
                    // an explicit All answer clears includeColorsInFile. Pressing Enter, choosing
                    // Colors, or a result whose StringResult is not All keeps colors included.
                    PromptKeywordOptions opKeyWordOptions = new PromptKeywordOptions(Environment.NewLine);

                    opKeyWordOptions.Keywords.Add(Keywords.KeywordColors);
                    opKeyWordOptions.Keywords.Add(Keywords.KeywordAll);

                    opKeyWordOptions.Keywords.Default = Keywords.KeywordColors;

                    PromptResult SelectedKeyWord = SolsaTix.Classes.AutoCAD.Active.Editor.GetKeywords(opKeyWordOptions);

                    if (SelectedKeyWord.StringResult == Keywords.KeywordAll)
                    {
                        includeColorsInFile = false;
                    }
                }

                // A non-empty return value is taken as the path of the written file, and an empty
                // or null return is taken as a write failure.
                string filePathHolder = SurfaceAnalysis.InvertAnalysisFile(filePath, dataCollection, includeColorsInFile);

                if (!string.IsNullOrEmpty(filePathHolder))
                {
                    // On success, the info box shows the completion message with the written
                    // file's path.
                    UiUtility.ShowMessageBoxInfo(appDataObject.appData.AppName,
                        MessageStrings.MessageAnalysisFileInversionComplete , filePathHolder);
                }
                else
                {
                    // The failure box is built by formatting the error message with the value
                    // returned by InvertAnalysisFile.
                    UiUtility.ShowMessageBoxInfo(appDataObject.appData.AppName,
                        string.Format(ErrorMessages.ErrorWritingFileWithName, filePathHolder), "");
                }
            }
        }
    }
}
