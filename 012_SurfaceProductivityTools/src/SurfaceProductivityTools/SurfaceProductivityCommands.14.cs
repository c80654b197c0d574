/*
 * Adds AutoCAD Civil 3D commands that work on surfaces and on the objects built from them, plus
 * the load hook for the extension. Each command holds one transaction from Active.Transaction for
 * its whole run. It then prompts or shows a dialog, and it stops with a cancel message when a
 * numeric prompt returns NaN. One command builds user-defined contour analysis over an elevation
 * range and offers to change the surface style so the contours show. Another goes through every
 * surface and applies label, profile and section styles chosen per surface style. A third draws a
 * three-point 3D polyline across an alignment at a picked profile-view station, and a fourth only
 * shows a boundary-extraction dialog.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.DBObjects;
using MELMEVEX_AppCoreResources.Styles;
using ValvaFen.Extensions;
using IxviLia;
using MELMEVEX_Logger;
using MELMEVEX_Logger.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using SolsaTix.Modules;
using SolsaTix.Objects;
using BridaLor.ViewModels;
using CalviVex.DBObjects;
using CalviVex.Entities;
using CalviVex.Extensions;
using CalviVex.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using static SolsaTix.Classes.AutoCAD;
using Surface = Autodesk.Civil.DatabaseServices.Surface;

[assembly: ExtensionApplication(typeof(SurfaceProductivityTools.SurfaceProductivityCommands))]

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        /// <summary>
        /// Prompts for one surface, an elevation range, an increment and line properties, then
        /// creates user-defined contours and makes sure the surface style displays them.
        /// </summary>
        [CommandMethod(nameof(SurPrdSurfaceSetUserContours), CommandFlags.Modal | CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void SurPrdSurfaceSetUserContours()
        {
            // Every read and write in the command, including the style changes further down,
            // happens inside this one transaction.
            using (Transaction tr = Active.Transaction)
            {
                bool? isCancelled = false;
                // The picked point and isCancelled are not read afterwards; a null id alone
                // decides whether the command continues.
                ObjectId id = Selections.PromptForEntityByType<Surface>(Active.Editor, PromptStrings.PromptSelectSurfaceSingle, out Point3d pt, ref isCancelled);
                if (id != ObjectId.Null)
                {
                    // Wraps the Civil 3D surface id in the library's ISurface, which gives the
                    // elevations, the analysis and the style used below.
                    ISurface s = new SolsaTix.Objects.Surface(id);
                    // A flat surface has no range to split into contours, so it falls through to
                    // the equal-elevations message instead of prompting.
                    if (s.MinElevation != s.MaxElevation)
                    {
                        Active.WriteMessage($"{Environment.NewLine}" + string.Format(MessageStrings.MessageSelectedSurfaceName, s.Name));
                        Active.WriteMessage($"{Environment.NewLine}" + string.Format(MessageStrings.MessageMinimumElevationValue, s.MinElevation));
                        Active.WriteMessage($"{Environment.NewLine}" + string.Format(MessageStrings.MessageMaximumElevationValue, s.MaxElevation));

                        // These start at zero but are always overwritten by an accepted prompt
                        // before they are used, because each prompt loop either accepts a value or
                        // returns.
                        double rangeMin = 0.0;
                        double rangeMax = 0.0;
                        double increment = 0.0;

                        //Enter Minimum Range
                        bool valid = true;
                        // The flag is named valid but means "still asking": the loop repeats until
                        // an entry is accepted.
                        while (valid)
                        {
                            // Defaults to the surface minimum, which always passes the check
                            // below.
                            rangeMin = Selections.PromptForDouble(Active.Editor, PromptStrings.PromptEnterRangeMinimum, s.MinElevation);
                            // NaN is how PromptForDouble signals a cancelled prompt, so the whole
                            // command ends without creating anything.
                            if (!double.IsNaN(rangeMin))
                            {
                                // The minimum is accepted in the half-open range [surface min,
                                // surface max); for a surface from 100 to 150, 100 is accepted and
                                // 150 is rejected.
                                if (rangeMin < s.MaxElevation && rangeMin >= s.MinElevation)
                                    valid = false;
                                else
                                {
                                    if (rangeMin >= s.MaxElevation)
                                        Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageMinMustBeLessThanMax);
                                    else if (rangeMin < s.MinElevation)
                                        Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageMinMustBeGreaterEqualToSurfaceMin);
                                }
                            }
                            else
                            {
                                Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageCommandCanceled);
                                return;
                            }
                        }
                        //Enter Maximum Range
                        valid = true;
                        while (valid)
                        {
                            // Defaults to the surface maximum, which always passes the check
                            // below.
                            rangeMax = Selections.PromptForDouble(Active.Editor, PromptStrings.PromptEnterRangeMaximum, s.MaxElevation);
                            if (!double.IsNaN(rangeMax))
                            {
                                // The maximum is accepted in (surface min, surface max]; for a
                                // surface from 100 to 150, 150 is accepted and 100 is rejected. It
                                // is checked only against the surface, not against rangeMin.
                                if (rangeMax > s.MinElevation && rangeMax <= s.MaxElevation)
                                    valid = false;
                                else
                                {
                                    if (rangeMax <= s.MaxElevation)
                                        Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageMaxMustBeGreaterThanMin);
                                    else if (rangeMax > s.MinElevation)
                                        Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageMaxMustBeLessEqualToSurfaceMax);
                                }
                            }
                            else
                            {
                                Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageCommandCanceled);
                                return;
                            }
                        }
                        //Enter Increment
                        valid = true;
                        while (valid)
                        {
                            // Defaults to the span of the chosen range, e.g. 100 and 150 give 50.
                            // Math.Abs keeps the default positive even if rangeMax was entered
                            // below rangeMin, since the two prompts are checked independently.
                            increment = Selections.PromptForDouble(Active.Editor, PromptStrings.PromptEnterElevationIncrement, Math.Abs(rangeMax - rangeMin));
                            if (!double.IsNaN(increment))
                            {
                                // Zero and negative increments are rejected with a message and
                                // asked for again.
                                if (increment > 0.00)
                                    valid = false;
                                else
                                {
                                    Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageIncrementMustBeGreaterThanZero);
                                }
                            }
                            else
                            {
                                Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageCommandCanceled);
                                return;
                            }
                        }
                        Color color;
                        // If the colour dialog is cancelled, colour index 1 with the ByLayer
                        // method is used instead.
                        ColorDialog dlgColor = new ColorDialog();
                        System.Windows.Forms.DialogResult dr = dlgColor.ShowDialog();
                        if (dr == System.Windows.Forms.DialogResult.OK)
                            color = dlgColor.Color;
                        else
                            color = Color.FromColorIndex(ColorMethod.ByLayer, 1);
                        // If the linetype dialog is cancelled, the drawing's Continuous linetype
                        // is looked up by name.
                        ObjectId linetype = ObjectId.Null;
                        LinetypeDialog dlgLinetype = new LinetypeDialog();
                        dr = dlgLinetype.ShowDialog();
                        if (dr == System.Windows.Forms.DialogResult.OK)
                            linetype = dlgLinetype.Linetype;
                        else
                            linetype = LinetypeTable()["Continuous"];
                        // If the lineweight dialog is cancelled, the value comes from
                        // GetLineWeight("Default") rather than from the initial enum value.
                        LineWeight lineweight = LineWeight.ByLineWeightDefault;
                        LineWeightDialog dlgLineweight = new LineWeightDialog();
                        dr = dlgLineweight.ShowDialog();
                        if (dr == System.Windows.Forms.DialogResult.OK)
                            lineweight = dlgLineweight.LineWeight;
                        else
                            lineweight = GetLineWeight("Default");
                        // The lineweight enum is passed as its integer value. The returned list
                        // holds one entry per contour created.
                        List<ISurfaceAnalysisUserContourData> data = s.SurfaceAnalysis.CreateUserContours(rangeMin, rangeMax, increment, color, linetype, (int)lineweight);
                        // When no contours come back, the command ends with no message and no
                        // regen.
                        if (data.Count > 0)
                        {
                            // The style questions are asked only when the current style hides user
                            // contours in plan; otherwise the plain applied message is shown.
                            if (s.Style.DisplayStyle.UserContourPlanVisibility == false)
                            {
                                MelmevexMessageBox.MelmevexMessageBoxResults result = UiUtility.ShowMessageBoxQuestion(UIStrings.MessageBoxTitleUDCApplied, UIStrings.MessageBoxPrimaryUSCAppliedChangeStyle, UIStrings.MessageBoxSecondaryUDCAppliedChangeStyle);
                                if (result == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                                {
                                    ISurfaceStyle style = null;
                                    // Every surface style is scanned, and the last one in
                                    // enumeration order that shows user contours in plan wins, not
                                    // the first.
                                    foreach (var sty in Civil3D.Styles.SurfaceStyles())
                                    {
                                        if (sty.DisplayStyle.UserContourPlanVisibility == true)
                                            style = sty;
                                    }
                                    if (style != null)
                                    {
                                        // This sets the colour-scheme flag on the style object
                                        // itself, so other surfaces that use the same style also
                                        // pick up the change.
                                        style.ContourStyleUseColorScheme = true;
                                        s.Style = style;
                                        Active.WriteMessage($"{Environment.NewLine}" + string.Format(MessageStrings.MessageSurfaceAnalysisAppliedStyleChangedName, style.Name));
                                    }
                                    else
                                    {
                                        // No existing style shows user contours, so the user is
                                        // asked whether to edit the surface's current style
                                        // instead.
                                        result = UiUtility.ShowMessageBoxQuestion(UIStrings.MessageBoxTitleUDCApplied, UIStrings.MessageBoxPrimaryUSCAppliedModifyCurrentStyle, UIStrings.MessageBoxSecondaryUSCAppliedModifyCurrentStyle);
                                        if (result == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                                        {
                                            // Turns on user contour plan visibility and the colour
                                            // scheme on the current style in place.
                                            s.Style.DisplayStyle.UserContourPlanVisibility = true;
                                            s.Style.ContourStyleUseColorScheme = true;
                                            Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageSurfaceAnalysisAppliedUDCOnColorSchemeOn);
                                        }
                                        else
                                            Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageSurfaceAnalysisAppliedUserToModifyStyle);
                                    }
                                }
                                else
                                    Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageSurfaceAnalysisAppliedUserToModifyStyle);
                            }
                            else
                                Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageSurfaceAnalysisApplied);
                            // Regenerates the drawing so the new contours and any style change
                            // appear. This is reached on every path where contours were created.
                            Active.Editor.Regen();
                        }
                    }
                    else
                    {
                        Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageSurfaceMinMaxElevationsEqual);
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user map surface style names to label, marker, profile and section styles in a
        /// dialog, then applies them to existing objects tied to each surface and reports the
        /// counts.
        /// </summary>
        [CommandMethod(nameof(SurPrdAssociateStylesToExistingAppliedData), CommandFlags.Session | CommandFlags.Modal | CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void SurPrdAssociateStylesToExistingAppliedData()
        {
            using (Transaction tr = Active.Transaction)
            {
                // The dialog's view model is kept outside the using block so its settings can
                // still be read after the dialog closes.
                VmAssociatedStyles styleSettings;
                // One counter per object kind; these feed the summary message. Contour and spot
                // counters count groups or labels changed, not individual style assignments.
                int contLabelCount = 0;
                int spotLabelCount = 0;
                int slopeLabelCount = 0;
                int profileCount = 0;
                int sectionCount = 0;

                using (Classes.Va va = new Classes.Va())
                {
                    styleSettings = new VmAssociatedStyles();
                    styleSettings.Title = UIStrings.WindowTitleAssociatedStyles;
                    styleSettings.Icon = Imaging.BitmapImageFromIcon(Properties.Resources.SurPrdProductivity_Win32_32, 32, 32);
                    va.ShowDialogControl(styleSettings);
                }

                // Nothing is changed unless the dialog was confirmed with apply.
                if (styleSettings.IsApply == true)
                {
                    // The shared timer measures only the apply loop, and its text appears in the
                    // summary.
                    taskTimer.Start();
                    // Surfaces are matched to dialog rows through the name of their current style,
                    // so surfaces that share a style get the same settings.
                    foreach (ObjectId id in Civil3D.Active.SurfaceIds)
                    {
                        Surface surf = GetDBObject(id) as Surface;
                        SurfaceStyle surfStyle = GetDBObject(surf.StyleId) as SurfaceStyle;

                        // Matches rows by exact style name. Only the first matching row is used,
                        // and surfaces whose style has no row are skipped.
                        var rows = styleSettings.StyleRows.Where(row => row.SurfaceStyleName == surfStyle.Name).ToList();

                        if (rows.Count > 0)
                        {
                            VmAssociatedStyleRow styleRow = rows[0];

                            // Handles each contour label group on this surface. A group counts
                            // once if its major style, its minor style or both were set; a group
                            // with both set adds 1, not 2.
                            foreach (ObjectId glId in SurfaceContourLabelGroup.GetAvailableLabelGroupIds(id))
                            {
                                int count = 0;
                                SurfaceContourLabelGroup cgl = GetDBObject(glId) as SurfaceContourLabelGroup;
                                if (cgl != null)
                                {
                                    // An empty name in the row means "leave this style unchanged"
                                    // for that property.
                                    if (!string.IsNullOrEmpty(styleRow.ContourLabelMajorName))
                                    {
                                        ObjectId styleId = Civil3D.LabelStyles.SurfaceLabelStyleContourId(styleRow.ContourLabelMajorName);
                                        // A name that does not resolve to a label style is skipped
                                        // silently, so nothing is written and nothing is counted.
                                        if (styleId != ObjectId.Null)
                                        {
                                            // The group is opened for read by GetDBObject and must
                                            // be upgraded before a property can be written; it may
                                            // be upgraded again for the minor style.
                                            cgl.UpgradeOpen();
                                            cgl.MajorContourLabelStyleId = styleId;
                                            count++;
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(styleRow.ContourLabelMinorName))
                                    {
                                        ObjectId styleId = Civil3D.LabelStyles.SurfaceLabelStyleContourId(styleRow.ContourLabelMinorName);
                                        if (styleId != ObjectId.Null)
                                        {
                                            cgl.UpgradeOpen();
                                            cgl.MinorContourLabelStyleId = styleId;
                                            count++;
                                        }
                                    }

                                    if (count > 0)
                                        contLabelCount = contLabelCount + 1;
                                }
                            }

                            // Spot elevation labels get both a label style and an anchor marker
                            // style. As with contour groups, each label counts once however many
                            // of the two were set.
                            foreach (ObjectId slId in SurfaceElevationLabel.GetAvailableSurfaceElevationLabelIds(id))
                            {
                                int count = 0;
                                SurfaceElevationLabel cgl = GetDBObject(slId) as SurfaceElevationLabel;
                                if (cgl != null)
                                {
                                    if (!string.IsNullOrEmpty(styleRow.SpotLabelStyleName))
                                    {
                                        ObjectId styleId = Civil3D.LabelStyles.SurfaceLabelStyleSpotId(styleRow.SpotLabelStyleName);
                                        if (styleId != ObjectId.Null)
                                        {
                                            cgl.UpgradeOpen();
                                            cgl.StyleId = styleId;
                                            count++;
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(styleRow.SpotMarkerStyleName))
                                    {
                                        ObjectId styleId = Civil3D.Styles.MarkerStyleId(styleRow.SpotMarkerStyleName);
                                        if (styleId != ObjectId.Null)
                                        {
                                            cgl.UpgradeOpen();
                                            cgl.AnchorMarkerStyleId = styleId;
                                            count++;
                                        }
                                    }

                                    if (count > 0)
                                        spotLabelCount = spotLabelCount + 1;
                                }
                            }

                            // Slope labels have only one style to set, so the counter goes up
                            // directly on each successful assignment.
                            foreach (ObjectId slId in SurfaceSlopeLabel.GetAvailableSurfaceSlopeLabelIds(id))
                            {
                                SurfaceSlopeLabel cgl = GetDBObject(slId) as SurfaceSlopeLabel;
                                if (cgl != null)
                                {
                                    if (!string.IsNullOrEmpty(styleRow.SlopeLabelStyleName))
                                    {
                                        ObjectId styleId = Civil3D.LabelStyles.SurfaceLabelStyleSlopeId(styleRow.SlopeLabelStyleName);
                                        if (styleId != ObjectId.Null)
                                        {
                                            cgl.UpgradeOpen();
                                            cgl.StyleId = styleId;
                                            slopeLabelCount = slopeLabelCount + 1;
                                        }
                                    }
                                }
                            }

                            // Every alignment in the drawing is scanned again for each matched
                            // surface, to find profiles and sections that take their data from
                            // this surface.
                            foreach (ObjectId alignId in Civil3D.Active.AlignmentIds)
                            {
                                Alignment align = GetDBObject(alignId) as Alignment;
                                if (align != null)
                                {
                                    foreach (ObjectId profId in align.GetProfileIds())
                                    {
                                        Profile prof = GetDBObject(profId) as Profile;
                                        if (prof != null)
                                        {
                                            // Only existing-ground profiles whose data source is
                                            // this surface are restyled; design and other profile
                                            // types are left alone.
                                            if (prof.ProfileType == ProfileType.EG)
                                            {
                                                if (prof.DataSourceId == id)
                                                {
                                                    // Unlike the label names, the profile style name is
                                                    // not checked for empty; the command relies on the
                                                    // lookup returning ObjectId.Null to skip it.
                                                    ObjectId styleId = Civil3D.Styles.ProfileStyleId(styleRow.ProfileStyleName);
                                                    if (styleId != ObjectId.Null)
                                                    {
                                                        prof.UpgradeOpen();
                                                        prof.StyleId = styleId;
                                                        profileCount = profileCount + 1;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // For each sample line group the section style is looked up once,
                                // and only section sources sampled from this surface are restyled.
                                foreach (ObjectId sgId in align.GetSampleLineGroupIds())
                                {
                                    SampleLineGroup slg = GetDBObject(sgId) as SampleLineGroup;
                                    // The section style name is also not checked for empty here; a
                                    // null result skips the whole group.
                                    ObjectId styleId = Civil3D.Styles.SectionStyleId(styleRow.SectionStyleName);
                                    if (styleId != ObjectId.Null)
                                    {
                                        if (slg != null)
                                        {
                                            foreach (SectionSource source in slg.GetSectionSources())
                                            {
                                                if (source.SourceId == id)
                                                {
                                                    foreach (ObjectId secId in source.GetSectionIds())
                                                    {
                                                        Section sec = GetDBObject(secId) as Section;
                                                        if (sec != null)
                                                        {
                                                            sec.UpgradeOpen();
                                                            sec.StyleId = styleId;
                                                            sectionCount = sectionCount + 1;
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
                    // The summary lists the elapsed time and the five counts, in the order contour
                    // groups, spot labels, slope labels, profiles, sections.
                    taskTimer.Stop();
                    UiUtility.ShowMessageBoxInfo(UIStrings.MessageBoxTitleCompletedSuccessfully, string.Format(UIStrings.MessageBoxPrimaryStringFormatStyleDataApplied, taskTimer.ToString()), string.Format(UIStrings.MessageBoxSecondaryStringFormatSummaryStyleData, contLabelCount, spotLabelCount, slopeLabelCount, profileCount, sectionCount), null, System.Drawing.SystemIcons.Information);
                }
            }
        }

        /// <summary>
        /// Draws a 3D polyline square to a profile view's alignment at a picked station. The line
        /// has the length the user enters, is centred on the alignment, and sits at the elevation
        /// picked in the view.
        /// </summary>
        [CommandMethod(nameof(SurPrdCreatePVCenterlinePolyline), CommandFlags.Modal | CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void SurPrdCreatePVCenterlinePolyline()
        {
            using (Transaction tr = Active.Transaction)
            {
                bool? isCancelled = false;
                // The pick point is discarded; only the profile view's id is needed.
                ObjectId profViewId = Selections.PromptForEntityByType<ProfileView>(Active.Editor, PromptStrings.PromptSelectProfileView, out _, ref isCancelled);
                if (profViewId != ObjectId.Null)
                {
                    double lineLength = 0.0;
                    //Enter line length
                    bool valid = true;
                    // Values of zero or less are rejected without a message and asked for again;
                    // only NaN cancels.
                    while (valid)
                    {
                        lineLength = Selections.PromptForDouble(Active.Editor, PromptStrings.PromptEnterLengthOfLineFromPV, UIStrings.DistanceLineLength);
                        if (!double.IsNaN(lineLength))
                        {
                            if (lineLength > 0.00)
                                valid = false;
                        }
                        else
                        {
                            Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageCommandCanceled);
                            return;
                        }
                    }

                    // After the loop, x1/y1 is the point on the alignment, x2/y2 the point at the
                    // negative offset and x3/y3 the point at the positive offset, all at the
                    // picked elevation.
                    double elev = 0.0;
                    double x1 = 0.0; double y1 = 0.0;
                    double x2 = 0.0; double y2 = 0.0;
                    double x3 = 0.0; double y3 = 0.0;
                    // Keeps asking for a point until the station and all three offset points
                    // resolve; any PointNotOnEntityException prints an error and starts the next
                    // pass.
                    while (true)
                    {
                        Point3d location = Selections.PromptForPoint(Active.Editor, PromptStrings.PromptSelectPointInProfileView, out _);

                        // Point3d.Origin is treated as the cancel result of the prompt, so a real
                        // pick exactly at 0,0,0 also ends the command.
                        if (location == Point3d.Origin) //cancelled
                        {
                            Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageCommandCanceled);
                            return;
                        }

                        // The profile view is opened again on each pass within the same
                        // transaction.
                        ProfileView pv = tr.GetObject(profViewId, OpenMode.ForRead) as ProfileView;
                        double sta = 0.0; elev = 0.0;
                        try
                        {
                            // Converts the picked drawing X,Y into alignment station and
                            // elevation. A point outside the view's stationing throws and leads to
                            // another prompt.
                            pv.FindStationAndElevationAtXY(location.X, location.Y, ref sta, ref elev);
                        }
                        catch (Autodesk.Civil.PointNotOnEntityException)
                        {
                            Active.WriteMessage($"{Environment.NewLine}" + ErrorMessages.ErrorPointInProfileViewStationing);
                            continue;
                        }

                        // The alignment comes from the profile view, so the station found above is
                        // in that alignment's stationing.
                        Alignment align = tr.GetObject(pv.AlignmentId, OpenMode.ForRead) as Alignment;

                        x1 = 0.0; y1 = 0.0;
                        x2 = 0.0; y2 = 0.0;
                        x3 = 0.0; y3 = 0.0;
                        try
                        {
                            // Offset 0 gives the point on the alignment itself at that station.
                            align.PointLocation(sta, 0.0, ref x1, ref y1);
                        }
                        catch (Autodesk.Civil.PointNotOnEntityException)
                        {
                            Active.WriteMessage($"{Environment.NewLine}" + ErrorMessages.ErrorPointInAlignmentStationing);
                            continue;
                        }

                        try
                        {
                            // Half the length goes to each side; a length of 20 puts this point at
                            // offset +10 and the next one at -10.
                            align.PointLocation(sta, lineLength / 2.0, ref x3, ref y3);
                        }
                        catch (Autodesk.Civil.PointNotOnEntityException)
                        {
                            Active.WriteMessage($"{Environment.NewLine}" + ErrorMessages.ErrorPointInAlignmentStationing);
                            continue;
                        }

                        try
                        {
                            align.PointLocation(sta, (lineLength / 2.0) * -1.0, ref x2, ref y2);
                        }
                        catch (Autodesk.Civil.PointNotOnEntityException)
                        {
                            Active.WriteMessage($"{Environment.NewLine}" + ErrorMessages.ErrorPointInAlignmentStationing);
                            continue;
                        }

                        // Leaves the loop only once all three points are known.
                        break;
                    }

                    // Points are added as negative offset, centre, positive offset, so the
                    // polyline runs across the alignment through the centre point. All three share
                    // the picked elevation, so the line is level.
                    Point3dCollection pts = new Point3dCollection();
                    pts.Add(new Point3d(x2, y2, elev));
                    pts.Add(new Point3d(x1, y1, elev));
                    pts.Add(new Point3d(x3, y3, elev));
                    // A null id from CreatePolyline3d is taken to mean the polyline was not made,
                    // and the error message is shown.
                    ObjectId id = CreatePolyline3d(pts);
                    if (id != ObjectId.Null)
                    {
                        Active.WriteMessage($"{Environment.NewLine}" + MessageStrings.MessageLineFromPVAdded);
                        // Zooms to the new polyline so the user can see where it was placed.
                        Active.ZoomToEntity(id);
                    }
                    else
                        Active.WriteMessage($"{Environment.NewLine}" + ErrorMessages.ErrorLineFromProfileViewNotMade);
                }
            }
        }

        /// <summary>
        /// Only builds and shows the boundary-extraction dialog; this method does nothing with the
        /// view model after the dialog closes.
        /// </summary>
        [CommandMethod(nameof(SurPrdExtractBoundaryFromSurface), CommandFlags.Session | CommandFlags.Modal | CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void SurPrdExtractBoundaryFromSurface()
        {
            using (Transaction tr = Active.Transaction)
            {
                VmExtractBoundaryFromSurface vm;
                using (Classes.Va va = new Classes.Va())
                {
                    vm = new VmExtractBoundaryFromSurface();
                    vm.Title = UIStrings.WindowTitleExtractPerimeter;
                    vm.Icon = Imaging.BitmapImageFromIcon(Properties.Resources.SurPrdProductivity_Win32_32, 32, 32);
                    va.ShowDialogControl(vm);
                }
            }
        }

        #region [Utility Methods]

        /// <summary>
        /// AutoCAD calls this when the assembly loads, because the class is registered through the
        /// ExtensionApplication attribute; it prints a greeting that includes the settings version.
        /// </summary>
        public void Initialize()
        {
            Active.WriteMessage(BusinessLogic.Greet(nameof(SurfaceProductivityTools), IxviLia.Settings.GeneralSettings.Version));
        }

        /// <summary>
        /// Required by IExtensionApplication; nothing is released when AutoCAD unloads the
        /// extension.
        /// </summary>
        public void Terminate()
        {

        }

        #endregion
    }
}
