/*
 * Defines four Civil 3D commands on a partial command class: trace a profile or section into a
 * polyline, create several volume surfaces through a dialog, draw a 3D line across an alignment
 * from a point picked in a profile view, and step-offset feature lines with a chosen style. Each
 * command first calls FlexAppProgram.GetLicense with the shared appDataObject.appData and returns
 * at once if it fails. The tracing and offset commands read their settings object from
 * appDataObject, substitute a default instance when it is missing, and at the end put it back into
 * the collection and save it. Prompts go through the Selections helpers and Active.Editor, and
 * results are reported with Active.WriteMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil;
using MELMEVEX_AppCoreResources.UI;
using CysaVia;
using MELMEVEX_Logger;
using MELMEVEX_Logger.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using SolsaTix.Modules;
using ZaldeRia.Objects;
using BridaLor.ViewModels;
using BridaLor.Views;
using CalviVex.Localization;
using Settings;
using Active = SolsaTix.Classes.AutoCAD.Active;
using Alignment = Autodesk.Civil.DatabaseServices.Alignment;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AutoCAD = SolsaTix.Classes.AutoCAD;
using Civil3D = SolsaTix.Classes.Civil3D;
using DrawingSettings = SolsaTix.Classes.Civil3D.Settings.DrawingSettings;
using FeatureLine = SolsaTix.Objects.FeatureLine;
using FlexAppProgram = CalviVex.Modules.Globals.FlexAppProgram;
using Globals = CalviVex.Modules.Globals;
using Profile = Autodesk.Civil.DatabaseServices.Profile;
using ProfileView = Autodesk.Civil.DatabaseServices.ProfileView;
using Section = Autodesk.Civil.DatabaseServices.Section;
using SectionView = Autodesk.Civil.DatabaseServices.SectionView;
using VolumeSurface = SolsaTix.Objects.VolumeSurface;

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        #region Command Line Methods Start

        /// <summary>
        /// Flow: select a profile or section, resolve the view it sits in, capture a start and an
        /// end value (picked in the view or typed), order them, trace between them, then move the
        /// result to the layer named in the settings. Settings are saved on every path past the
        /// license check, including when nothing is selected or the user cancels.
        /// </summary>
        [CommandMethod("MELMEVEX_SptTraceProfile")]
        public static void TraceProfileOrSectionWithPolyCommand()
        {
            #region Main Body of Command

            // GetLicense takes appData by ref, so it can update the shared object. On failure
            // nothing is read or saved.
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }

            ILog log = Globals.Application.Logger.CreateLog();

            //get data value for current profile/section polyline layer, if fail, assign default layer and update settings
            SettingsCollection settings = appDataObject.ReadSettings();
            // The `as` cast gives null when the collection holds no entry of this type, which is
            // the case handled just below.
            SettingsTraceProfileSection settingsTraceProfileSection =
                settings.GetSettingsByType(typeof(SettingsTraceProfileSection)) as SettingsTraceProfileSection;
            if (settingsTraceProfileSection == null)
            {
                // A default instance means PolylineLayer and ReplaceSettings further down always
                // have an object. Saving at the end then writes these defaults back to the drawing
                // and file.
                settingsTraceProfileSection = new SettingsTraceProfileSection();
                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSettingsWereEmpty);
            }

            // psrPoint receives the pick point from the selection prompt and is used afterwards to
            // find the views under that point.
            Point3d psrPoint = new Point3d();
            // Passed by ref to the selection helpers. Its value is not checked again in this
            // command.
            bool? normalCancel = false;

            //select a Profile or Section
            List<Type> goodTypes = new List<Type> { typeof(Profile), typeof(Section) };
            // Only Profile or Section entities are accepted. ObjectId.Null (no selection or
            // cancel) leads to the message in the final else branch.
            ObjectId psrId = Selections.PromptForEntityByType(Active.Editor,
                Environment.NewLine + PromptStrings.PromptSelectProfileOrSection, goodTypes,
                ref psrPoint, ref normalCancel);

            if (psrId != ObjectId.Null)
            {
                // Because only two types are accepted, false here means a Section. Every later
                // branch between profile and section depends on this flag.
                bool isProfile = psrId.ObjectClass == RXObject.GetClass(typeof(Profile));
                ObjectId psrViewId = ObjectId.Null;
                ObjectIdCollection psViewIds = new ObjectIdCollection();
                Point3d viewPoint = new Point3d();

                // NaN means "no value captured yet". The checks after each prompt loop use it to
                // decide whether to go on.
                double startStation = double.NaN;
                double endStation = double.NaN;
                // Receives the elevation output from IsWithinView. The tracing calls do not take
                // it.
                double elevation = 0.0;

                //get psrView id automatically or from user selection
                if (isProfile)
                {
                    // Views are looked up at the point where the profile was picked, so the view
                    // is usually found without a second prompt.
                    psViewIds = Civil3D.ProfileView.GetProfileViews(psrPoint);
                }
                else
                {
                    psViewIds = Civil3D.SectionView.GetSectionViews(psrPoint);
                }

                // Several views at that point are ambiguous, so the user picks one. With zero
                // views psrViewId stays ObjectId.Null and is still passed to IsWithinView and the
                // trace calls.
                if (psViewIds.Count > 1)
                {
                    //multiple psViews found, allow user to select
                    if (isProfile)
                    {
                        psrViewId = Selections.PromptForEntityByType<ProfileView>(Active.Editor,
                            PromptStrings.PromptSelectProfileView, ref viewPoint, ref normalCancel);
                    }
                    else
                    {
                        psrViewId = Selections.PromptForEntityByType<SectionView>(Active.Editor,
                            PromptStrings.PromptSelectSectionView, ref viewPoint, ref normalCancel);
                    }
                }
                else if (psViewIds.Count == 1)
                {
                    // Exactly one view found at the pick point, so it is used without asking.
                    psrViewId = psViewIds[0];
                }

                //select bounding stations to trace
                PromptPointOptions ppOpts;
                if (isProfile)
                {
                    ppOpts =
                        new PromptPointOptions(Environment.NewLine + PromptStrings.PromptPickStartPointOrStation);
                }
                else
                {
                    ppOpts =
                        new PromptPointOptions(Environment.NewLine + PromptStrings.PromptPickStartPointOrOffset);
                }

                // With arbitrary input allowed, typed text comes back with status Keyword and the
                // text in StringResult. This lets the user type a station or offset instead of
                // picking.
                ppOpts.AllowArbitraryInput = true;

                // null acts as the retry flag: the loop below prompts again as long as ppr is
                // null.
                PromptPointResult ppr = null;

                //capture start station
                while (ppr == null)
                {
                    // Any status other than a failed parse or an out-of-view pick leaves ppr
                    // non-null, which ends the loop. This includes a successful typed value, a
                    // Cancel and other statuses such as None.
                    ppr = Active.Editor.GetPoint(ppOpts);

                    //if user entered a string, update start station option and verify it's on the profile
                    if (ppr.Status == PromptStatus.Keyword)
                    {
                        //user entered a string, verify it's a valid station
                        if (!double.TryParse(ppr.StringResult, out startStation))
                        {
                            // TryParse failed (its out value is then 0). The message wording
                            // depends on whether stations or offsets are expected.
                            if (isProfile)
                            {
                                Active.WriteMessage(Environment.NewLine +
                                                    ErrorMessages.ErrorInputNotValidStation);
                            }
                            else
                            {
                                Active.WriteMessage(Environment.NewLine +
                                                    ErrorMessages.ErrorInputNotValidOffset);
                            }

                            // Clearing ppr makes the while condition true again, so the same
                            // prompt is shown again.
                            ppr = null;
                        }
                    }

                    //see if user selected outside psrView limits
                    if (ppr != null && ppr.Status == PromptStatus.OK)
                    {
                        // Only picked points (status OK) are checked here. A typed value such as
                        // "125.5" has status Keyword and is stored in startStation without
                        // checking it against the view.
                        if (isProfile)
                        {
                            // IsWithinView converts the picked point into a station through the
                            // ref argument. False means the point is outside the view, so the user
                            // is asked again.
                            if (!Civil3D.ProfileView.IsWithinView(ppr.Value, psrViewId, ref startStation, ref elevation))
                            {
                                Active.WriteMessage(Environment.NewLine +
                                                    ErrorMessages.ErrorSelectedPointOutsideProfileView);
                                ppr = null;
                            }
                        }
                        else
                        {
                            // For sections the ref value is an offset, not a station. The rest of
                            // the flow treats it the same way.
                            if (!Civil3D.SectionView.IsWithinView(ppr.Value, psrViewId, ref startStation, ref elevation))
                            {
                                Active.WriteMessage(Environment.NewLine +
                                                    ErrorMessages.ErrorSelectedPointOutsideSectionView);
                                ppr = null;
                            }
                        }
                    }

                    //user cancelled
                    if (ppr != null)
                    {
                        if (ppr.Status == PromptStatus.Cancel)
                        {
                            // Cancel leaves the loop with startStation as it stands. If no value
                            // was stored it is still NaN, and the end prompt below is skipped.
                            break;
                        }
                    }
                }

                // A value was stored for the start, so the same capture loop runs for the end.
                if (!double.IsNaN(startStation))
                {
                    //user didn't cancel, continue with end point/station selection
                    if (isProfile)
                    {
                        ppOpts = new PromptPointOptions(Environment.NewLine +
                                                        PromptStrings.PromptPickEndPointOrStation);
                    }
                    else
                    {
                        ppOpts = new PromptPointOptions(Environment.NewLine +
                                                        PromptStrings.PromptPickEndPointOrOffset);
                    }
                    // Typed input is again returned as Keyword, exactly as in the start prompt.
                    ppOpts.AllowArbitraryInput = true;



                    // Reset, because ppr still holds the result of the start prompt and would
                    // otherwise end this loop at once.
                    ppr = null;

                    //capture end station
                    while (ppr == null)
                    {
                        // Same rules as the start loop: typed values skip the view check, and
                        // picked points must lie within psrViewId.
                        ppr = Active.Editor.GetPoint(ppOpts);

                        //if user entered a string, update end station option and verify it's on the profile
                        if (ppr.Status == PromptStatus.Keyword)
                        {
                            //user entered a string, verify it's a valid station
                            if (!double.TryParse(ppr.StringResult, out endStation))
                            {
                                // The parse failed, so endStation is now 0 and the prompt repeats.
                                if (isProfile)
                                {
                                    Active.WriteMessage(Environment.NewLine +
                                                        ErrorMessages.ErrorInputNotValidStation);
                                }
                                else
                                {
                                    Active.WriteMessage(Environment.NewLine +
                                                        ErrorMessages.ErrorInputNotValidOffset);
                                }

                                ppr = null;
                            }
                        }

                        //see if user selected outside psrView limits
                        if (ppr != null && ppr.Status == PromptStatus.OK)
                        {
                            if(isProfile)
                            { 
                                // A picked point outside the view causes the end prompt to repeat.
                                if (!Civil3D.ProfileView.IsWithinView(ppr.Value, psrViewId, ref endStation, ref elevation))
                                {
                                    Active.WriteMessage(Environment.NewLine +
                                                        ErrorMessages.ErrorSelectedPointOutsideProfileView);
                                    ppr = null;
                                }
                            }
                            else
                            {
                                if (!Civil3D.SectionView.IsWithinView(ppr.Value, psrViewId, ref endStation, ref elevation))
                                {
                                    Active.WriteMessage(Environment.NewLine +
                                                        ErrorMessages.ErrorSelectedPointOutsideSectionView);
                                    ppr = null;
                                }
                            }
                        }

                        //user cancelled
                        if (ppr != null)
                        {
                            if (ppr.Status == PromptStatus.Cancel)
                            {
                                // Cancel leaves the loop. If endStation is still NaN, no trace is
                                // made, but settings are still saved below.
                                break;
                            }
                        }
                    }

                    // Tracing happens only once both values exist.
                    if (!double.IsNaN(endStation))
                    {
                        //swap stations if end is less than start
                        if (endStation < startStation)
                        {
                            // The trace receives an ascending range. For example, start 300 and
                            // end 120 are swapped so that tracing runs from 120 to 300.
                            double tempStation = endStation;
                            endStation = startStation;
                            startStation = tempStation;
                        }

                        // Stays Null if tracing fails, and is then still passed to SetLayer after
                        // the branch.
                        ObjectId plEntId = ObjectId.Null;

                        //trace profile
                        if (isProfile)
                        {
                            // TraceProfile fills this array by ref. Its four flags are read only
                            // after a polyline was created, and each true flag prints its own note
                            // about the start or end relative to the profile.
                            bool[] stationInformation = null;
                            plEntId = Civil3D.Profile.TraceProfile(psrId, psrViewId, startStation, endStation,
                                ref stationInformation);
                            if (!plEntId.IsNull)
                            {
                                if (stationInformation[0])
                                {
                                    Active.WriteMessage(Environment.NewLine +
                                                        MessageStrings
                                                            .MessageTraceProfileStartStationBeforeProfile);
                                }

                                if (stationInformation[1])
                                {
                                    Active.WriteMessage(Environment.NewLine +
                                                        MessageStrings.MessageTraceProfileStartStationInGap);
                                }

                                if (stationInformation[2])
                                {
                                    Active.WriteMessage(Environment.NewLine +
                                                        MessageStrings
                                                            .MessageTraceProfileEndStationAfterProfile);
                                }

                                if (stationInformation[3])
                                {
                                    Active.WriteMessage(Environment.NewLine +
                                                        MessageStrings.MessageTraceProfileEndStationInGap);
                                }

                                // Both values are rounded to the drawing's ambient distance
                                // precision. For example, 123.4567 with precision 2 is shown as
                                // 123.46.
                                Active.WriteMessage(Environment.NewLine +
                                                    string.Format(MessageStrings
                                                            .MessagePolylineCreatedFromProfileStations,
                                                        Civil3D.Profile.GetName(psrId),
                                                        Math.Round(startStation,
                                                            DrawingSettings.AmbientSettings
                                                                .DistancePrecision()),
                                                        Math.Round(endStation,
                                                            DrawingSettings.AmbientSettings
                                                                .DistancePrecision())));
                            }
                            else
                            {
                                Active.WriteMessage(Environment.NewLine +
                                                    string.Format(
                                                        ErrorMessages.ErrorCreatingPolylineFromProfile,
                                                        Civil3D.Profile.GetName(psrId)));
                            }

                        }

                        //trace section
                        else
                        {
                            // Sections are traced without the array of station flags, so only
                            // success or failure is reported.
                            plEntId = Civil3D.Section.TraceSection(psrId, psrViewId, startStation, endStation);
                            if (!plEntId.IsNull)
                            {
                                Active.WriteMessage(Environment.NewLine +
                                                    string.Format(MessageStrings
                                                            .MessagePolylineCreatedFromSectionStations,
                                                        Civil3D.Section.GetName(psrId),
                                                        Math.Round(startStation,
                                                            DrawingSettings.AmbientSettings
                                                                .DistancePrecision()),
                                                        Math.Round(endStation,
                                                            DrawingSettings.AmbientSettings
                                                                .DistancePrecision())));
                            }
                            else
                            {
                                Active.WriteMessage(Environment.NewLine +
                                                    string.Format(
                                                        ErrorMessages.ErrorCreatingPolylineFromSection,
                                                        Civil3D.Section.GetName(psrId)));
                            }
                        }

                        //put the polyline on the layer from the settings
                        AutoCAD.Layers.SetLayer(plEntId, settingsTraceProfileSection.PolylineLayer);
                    }
                }
            }
            else
            {
                // Reached when the selection returned ObjectId.Null. The settings below are still
                // saved.
                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoProfileOrSectionSelected);
            }

            //save current settings to drawing and File
            settings.ReplaceSettings(settingsTraceProfileSection);
            // The settings object is not changed in this command, so saving mainly keeps the
            // defaults that were created when the stored entry was missing.
            GenSettingsFunctions.SaveSettings(appDataObject.appData, settings);
            #endregion
        }

        /// <summary>
        /// Needs at least two surfaces in the drawing. It wraps each surface as a VolumeSurface,
        /// passes the list to a dialog and, if the user accepts, builds a VolumeSurface from each
        /// editable entry in the dialog's view model.
        /// </summary>
        [CommandMethod("MELMEVEX_SptCreateMultipleVolSurf")]
        public static void CreateMultipleVolSurfCommand()
        {
            #region Main Body
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }

            ILog log = Globals.Application.Logger.CreateLog();

            // Counts the surface IDs held by the active Civil 3D document.
            int surfaceCount = Civil3D.Active.SurfaceIds.Count;

            if (surfaceCount < 2)
            {
                // Zero or one surface ends the command with a count message, using the singular
                // text for 1 and the plural text otherwise (for example 0).
                Active.WriteMessage(surfaceCount == 1
                    ? string.Format(MessageStrings.MessageFileHasSurfaceCountSingle, surfaceCount)
                    : string.Format(MessageStrings.MessageFileHasSurfaceCountMultiple, surfaceCount));
            }
            else
            {
                List<IVolumeSurface> 
                    surfaces = new List<IVolumeSurface>();
                foreach (ObjectId surfId in Civil3D.Active.SurfaceIds)
                {
                    // A surface ID is kept only if its wrapper reports a non-null ObjectId.
                    VolumeSurface vs = new VolumeSurface(surfId);
                    if (!vs.ObjectId.IsNull) surfaces.Add(vs); 
                }

                if (Civil3D.Active.SurfaceIds.Count == 0) surfaces = null;

                // The helper builds the dialog from the list. Its view model is taken back from
                // DataContext so the entries can be read after the dialog closes.
                Dlg_Container dlg = BridaLor.DialogHelper.CreateMultipleVolumeSurfaces(surfaces);
                VmCreateMultipleVolumeSurfaces vm = dlg.DataContext as VmCreateMultipleVolumeSurfaces;
                // The modal window blocks until it is closed. DialogResult is a nullable bool and
                // only true counts as accepted.
                Application.ShowModalWindow(Application.MainWindow.Handle, dlg);
                if (dlg.DialogResult == true)
                {
                    foreach (VmVolumeSurface volsurf in vm.VolumeSurfaces)
                    {
                        // Read-only entries are skipped, so only entries the user can edit are
                        // turned into surfaces.
                        if (!volsurf.ReadOnly)
                        {
                            // The work happens in the constructor that takes the view-model entry.
                            // The local reference is not used afterwards.
                            VolumeSurface tempVolSurf = new VolumeSurface(volsurf);
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Picks a profile view and a line length, then a point in the view. It converts the point
        /// to a station and elevation and draws a three-vertex 3D polyline across the view's
        /// alignment at that station, centred on the alignment, at that elevation.
        /// </summary>
        [CommandMethod("MELMEVEX_SptDrawPlanLineFromProfile")]
        public static void DrawPlanLineFromProfileCommand()
        {
            #region Main Body
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }

            ILog log = Globals.Application.Logger.CreateLog();

            bool? normalCancel = false;
            Point3d viewPoint = new Point3d();

            // ObjectId.Null from this prompt ends the command with a cancel message.
            ObjectId profViewId = Selections.PromptForEntityByType<ProfileView>(Active.Editor,
                PromptStrings.PromptSelectProfileView, ref viewPoint, ref normalCancel);

            if (profViewId == ObjectId.Null)
            {
                Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
            }
            else
            {
                // Has no default value (NaN). Half of this length is used as the offset on each
                // side of the alignment.
                double lineLength =
                    Selections.PromptForDouble(Active.Editor, PromptStrings.PromptEnterLineLength, double.NaN);

                // The lambda runs inside a transaction that the helper commits. A `return` inside
                // it only leaves the lambda, which also ends the command because nothing follows.
                AutoCAD.UsingTransactionCommit(Active.Database, tr =>
                {
                    bool pointCancelled = false;

                    //get sta/off of user selected point
                    while (true)
                    {
                        // The loop repeats the point prompt whenever a station or offset lookup
                        // throws PointNotOnEntityException.
                        Point3d ucsPoint = Selections.PromptForPoint(Active.Editor, PromptStrings.PromptSelectPointInProfileView, ref pointCancelled);
                        // A returned origin is treated as a cancel, which also ends the command on
                        // a genuine pick at 0,0,0.
                        if (ucsPoint == Point3d.Origin)
                        {
                            Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                            return;
                        }

                        // The view is opened for read on each pass. Only its alignment ID and
                        // station lookup are needed.
                        ProfileView pv = tr.GetObject(profViewId, OpenMode.ForRead, false) as ProfileView;
                        double pvSta = 0.0;
                        // Despite its name, pvOff receives the elevation from
                        // FindStationAndElevationAtXY and becomes the Z of all three vertices.
                        double pvOff = 0.0;

                        try
                        {
                            // Throws PointNotOnEntityException when the point lies outside the
                            // view's stationing. The handler below then prompts again.
                            pv.FindStationAndElevationAtXY(ucsPoint.X, ucsPoint.Y, ref pvSta, ref pvOff);
                        }
                        catch (PointNotOnEntityException)
                        {
                            Active.WriteMessage(Environment.NewLine +
                                                ErrorMessages.ErrorPointInProfileViewStationing);
                            continue;
                        }

                        // The alignment the view is based on gives the plan positions for the
                        // station.
                        Alignment al = tr.GetObject(pv.AlignmentId, OpenMode.ForRead, false) as Alignment;

                        double pointX = 0.0;
                        double pointY = 0.0;
                        double leftX = 0.0;
                        double leftY = 0.0;
                        double rightX = 0.0;
                        double rightY = 0.0;

                        try
                        {
                            // An offset of 0 gives the centerline point at the station, which
                            // becomes the middle vertex.
                            al.PointLocation(pvSta, 0.0, ref pointX, ref pointY);
                        }
                        catch (PointNotOnEntityException)
                        {
                            Active.WriteMessage(Environment.NewLine +
                                                ErrorMessages.ErrorPointInAlignmentStationing);
                            continue;
                        }

                        try
                        {
                            // A negative offset is left of the alignment in Civil 3D. For example,
                            // a length of 30 puts this vertex 15 units to the left.
                            al.PointLocation(pvSta, lineLength / 2 * -1, ref leftX, ref leftY);
                        }
                        catch (PointNotOnEntityException)
                        {
                            Active.WriteMessage(Environment.NewLine +
                                                ErrorMessages.ErrorPointInAlignmentStationing);
                            continue;
                        }

                        try
                        {
                            // The right vertex at +length/2. A station or offset outside the
                            // alignment makes the user pick again.
                            al.PointLocation(pvSta, lineLength / 2, ref rightX, ref rightY);
                        }
                        catch (PointNotOnEntityException)
                        {
                            Active.WriteMessage(Environment.NewLine +
                                                ErrorMessages.ErrorPointInAlignmentStationing);
                            continue;
                        }

                        // The vertices run left, centre, right at one elevation, so the line is
                        // level and crosses the alignment at the picked station.
                        Point3dCollection pVertices = new Point3dCollection();
                        pVertices.Add(new Point3d(leftX, leftY, pvOff));
                        pVertices.Add(new Point3d(pointX, pointY, pvOff));
                        pVertices.Add(new Point3d(rightX, rightY, pvOff));
                        // Returns ObjectId.Null if the polyline could not be created, which
                        // selects the error message below.
                        ObjectId plEntId = AutoCAD.CreatePolyline3d(pVertices);
                        if (plEntId != ObjectId.Null)
                        {
                            Active.WriteMessage(Environment.NewLine + MessageStrings.MessageLineFromPVAdded);
                            // Zooms to the new line so it is visible right away.
                            Active.ZoomToEntity(plEntId);
                        }
                        else Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorLineFromProfileViewNotMade);
                        // One line per run: after an attempt to create it, successful or not, the
                        // loop ends. Only failed station lookups repeat.
                        break;
                    }
                });

                #endregion
            }
        }

        /// <summary>
        /// Loads the offset style collections and reads the settings. It selects feature lines
        /// (choosing a style during the prompt), edits the style in a dialog, and step-offsets each
        /// selected line with it. Then it saves the style and settings and shows the log when
        /// errors were recorded.
        /// </summary>
        [CommandMethod("MELMEVEX_SptFLStepOffsetExtended")]
        public static void FLStepOffsetExtendedCommand()
        {
            #region Main Body
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }

            ILog log = Globals.Application.Logger.CreateLog();

            // Must run before the name list below, which is built from
            // ExtendedFeatureLineOffsetsCollection.
            StylesCollections.LoadCollections();

            //read in the data, check for null, and update to current styles if so
            SettingsCollection settings = appDataObject.ReadSettings();

            // A missing entry gives null through the `as` cast, which is replaced with a default
            // instance below.
            SettingsFLStepOffsetExtended settingsFLStepOffsetExtended =
                settings.GetSettingsByType(typeof(SettingsFLStepOffsetExtended)) as
                    SettingsFLStepOffsetExtended;
            if (settingsFLStepOffsetExtended == null)
            {
                settingsFLStepOffsetExtended = new SettingsFLStepOffsetExtended();
                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSettingsWereEmpty);
            }

            //get list of all available offset styles
            List<string> extFLsNames = new List<string>();
            foreach (ICollectible collectible in StylesCollections.ExtendedFeatureLineOffsetsCollection)
            {
                // A direct cast: an item of any other type in the collection would throw
                // InvalidCastException.
                FLStepOffsetExtended_Offsets extFLOffsetStyle = (FLStepOffsetExtended_Offsets)collectible;
                extFLsNames.Add(extFLOffsetStyle.Name);
            }

            // If the stored name is empty or not among the loaded styles, the first style is used.
            // With no styles loaded, the stored value is left as it is.
            string currentStyleName = settingsFLStepOffsetExtended.CurrentStyleName;

            //if data from file is null or empty use the first defined available name
            if (string.IsNullOrEmpty(currentStyleName) | !extFLsNames.Contains(currentStyleName))
                if (extFLsNames.Count > 0)
                    currentStyleName = extFLsNames[0];

            string prompt = PromptStrings.PromptSelectFeatureLinesToOffset;

            // Passed by ref to the selection helper. Its value is not read afterwards.
            bool? okToCancel = null;

            // currentStyleName is passed by ref together with the list of names, so the call can
            // return a different choice, which is stored just below.
            ObjectIdCollection theSelection = Selections.PromptForEntitiesByType<Autodesk.Civil.DatabaseServices.FeatureLine>(
                Active.Editor, prompt, ref okToCancel,
                ref currentStyleName, "", extFLsNames, null);

            log.Add(new LogData(string.Format("User selected {0} feature lines", theSelection.Count)));

            // An empty result does not overwrite the stored style name.
            if (!string.IsNullOrEmpty(currentStyleName))
                settingsFLStepOffsetExtended.CurrentStyleName = currentStyleName;

            //feature lines selected
            if (theSelection.Count > 0)
            {
                // The dialog edits the CurrentStyle object from the settings through this view
                // model.
                VmFLStepOffsetExtended vmFLStepOffsetExtended = new VmFLStepOffsetExtended();
                vmFLStepOffsetExtended.ExtendedOffsetSettings = settingsFLStepOffsetExtended.CurrentStyle;
                ucFLStepOffsetExtended flStepOffsetExtendedControl = new ucFLStepOffsetExtended();
                Dlg_Container dlg = new Dlg_Container(flStepOffsetExtendedControl,
                    vmFLStepOffsetExtended);
                Application.ShowModalWindow(Application.MainWindow.Handle, dlg);

                if (dlg.DialogResult == true)
                {
                    // The same style object is applied to every selected feature line.
                    FLStepOffsetExtended_Offsets settings_vm = vmFLStepOffsetExtended.ExtendedOffsetSettings;
                    log.Add(new LogData("User exited dialog after selecting " +
                                        vmFLStepOffsetExtended.ExtendedOffsetSettings.Name));
                    foreach (ObjectId selectionObject in theSelection)
                    {
                        // Uses the wrapper FeatureLine alias, not the Civil 3D type that was used
                        // for selection.
                        FeatureLine fl = new FeatureLine(selectionObject);
                        log.Add(new LogData("Offsetting from feature line, handle: " +
                            fl.Handle));
                        // Each step offset returns the feature lines it created. Their handles are
                        // logged one by one.
                        List<FeatureLine> newFL = fl.StepOffset(settings_vm);
                        foreach (FeatureLine feat in newFL)
                        {
                            log.Add(new LogData("Created new feature line, handle: " +
                                                feat.Handle));
                        }
                    }

                    // The edited style is written back only when the dialog is accepted. A cancel
                    // keeps the earlier style.
                    settingsFLStepOffsetExtended.CurrentStyle = vmFLStepOffsetExtended.ExtendedOffsetSettings;
                }
                else
                {
                    log.Add(new LogData("Dialog exited false or null"));
                }
            }
            else
            {
                // No feature lines selected. The style name chosen at the prompt is still saved
                // below.
                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNothingSelected);
            }

            //Save current settings to drawing and File
            settings.ReplaceSettings(settingsFLStepOffsetExtended);
            // Saved on every path after the license check, which keeps the CurrentStyleName update
            // made after the selection.
            GenSettingsFunctions.SaveSettings(appDataObject.appData, settings);

            // The log dialog appears only when at least one entry has level ERROR.
            if (log.LogData.Any(l => l.LogLevel == LogLevel.ERROR))
                DialogHelper.ShowErrorLog(log);

            #endregion
        }
            #endregion
    }
}
