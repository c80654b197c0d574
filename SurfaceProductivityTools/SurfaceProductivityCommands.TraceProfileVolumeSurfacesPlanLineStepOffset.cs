/*
 * Adds four drawing commands to the partial command class: tracing a profile or section into a
 * polyline between two stations or offsets, creating volume surfaces through a dialog, drawing a
 * three-point 3D polyline across an alignment at a station picked in a profile view, and
 * step-offsetting feature lines with a named offset style. All four commands first check the
 * license through Globals.FlexAppProgram.GetLicense and return at once if it fails, then create a
 * log. The trace and step-offset commands read a settings collection from the static
 * appDataObject, fall back to new default settings if none of the right type exist, and write the
 * settings back at the end. The surface and step-offset commands show a modal dialog and act only
 * when its result is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_AppCoreResources.UI;
using Settings;
using MELMEVEX_Logger;
using MELMEVEX_Logger.Enums;
using SolsaTix.Modules;
using CysaVia;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using BridaLor.ViewModels;
using BridaLor.Views;
using CalviVex.Localization;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Section = Autodesk.Civil.DatabaseServices.Section;
using Globals = CalviVex.Modules.Globals;
using AutoCAD = SolsaTix.Classes.AutoCAD;
using Active = SolsaTix.Classes.AutoCAD.Active;
using Layers = SolsaTix.Classes.AutoCAD.Layers;
using Civil3D = SolsaTix.Classes.Civil3D;
using DrawingSettings = SolsaTix.Classes.Civil3D.Settings.DrawingSettings;
using VolumeSurface = SolsaTix.Objects.VolumeSurface;
using CoreFeatureLine = SolsaTix.Objects.FeatureLine;
using DialogHelper = BridaLor.DialogHelper;
using ToolsDialogHelper = ZaldeRia.Objects.DialogHelper;


namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        /// <summary>
        /// Runs a fixed sequence: select a profile or section, find the view under the pick point,
        /// prompt for a start value, prompt for an end value, put the two in ascending order,
        /// trace, then set the layer. The settings are replaced and saved at the end on every path
        /// past the license check, including when nothing was selected.
        /// </summary>
        [CommandMethod("MELMEVEX_SptTraceProfile")]
        public static void TraceProfileOrSectionWithPolyCommand()
        {
            // license control
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }

            // create a log
            Globals.Application.Logger.CreateLog();

            // read the saved settings in the data storage location
            var settingsCollection = appDataObject.ReadSettings(false);

            // get settings by type 
            if (settingsCollection.GetSettingsByType(typeof(SettingsTraceProfileSection)) is not SettingsTraceProfileSection settings)
            {
                // These defaults are what gets saved back below when the stored collection has no
                // settings of this type.
                settings = new SettingsTraceProfileSection();

                // log a message that the settings were empty
                Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSettingsWereEmpty}");
            }

            // The selection prompt fills startPoint by ref with the pick location, and that
            // location is later used to look up the views lying under it.
            Point3d startPoint = new Point3d();
            bool? operationCanceled = false;
            // Only these two types can be selected, so the selected id is either a Profile or a
            // Section.
            List<Type> profileOrSectionTypes = new List<Type>
            {
                typeof(Profile),
                typeof(Section)
            };
            var profileOrSectionId =
                Selections.PromptForEntityByType(Active.Editor, $"{Environment.NewLine}{PromptStrings.PromptSelectProfileOrSection}", profileOrSectionTypes, ref startPoint, ref operationCanceled);
            
            if (profileOrSectionId != ObjectId.Null)
            {
                // Only the Section class is tested, and the prompt allows just the two types, so
                // anything that is not a Section is handled as a Profile.
                bool isProfile = profileOrSectionId.ObjectClass != RXObject.GetClass(typeof(Section));
                var profileViewOrSectionView = ObjectId.Null;
                var profileOrSectionViews = new ObjectIdCollection();
                // Both values start as NaN, and the IsNaN checks below decide whether the command
                // goes on to the next step. For a section, these hold offsets rather than
                // stations.
                double startStation = double.NaN;
                double endStation = double.NaN;
                double elevation = 0;
                PromptPointResult startPointResult = null;
                // find a profile or section view
                if (isProfile)
                {
                    // The views returned are the ones found at the point where the profile or
                    // section was picked.
                    profileOrSectionViews = Civil3D.ProfileView.GetProfileViews(startPoint);
                }
                else
                {
                    profileOrSectionViews = Civil3D.SectionView.GetSectionViews(startPoint);
                }
                // With more than one view under the pick point, the user must choose one. With
                // none found, profileViewOrSectionView stays ObjectId.Null and is passed on as is.
                if (profileOrSectionViews.Count > 1)
                {
                    if (isProfile)
                    {
                        profileViewOrSectionView =
                            Selections.PromptForEntityByType<ProfileView>(Active.Editor, PromptStrings.PromptSelectProfileView, ref startPoint, ref operationCanceled);
                    }
                    else
                    {
                        profileViewOrSectionView =
                            Selections.PromptForEntityByType<SectionView>(Active.Editor, PromptStrings.PromptSelectSectionView, ref startPoint, ref operationCanceled);
                    }
                }
                else if (profileOrSectionViews.Count == 1)
                {
                    // A single view under the pick point is used without asking.
                    profileViewOrSectionView = profileOrSectionViews[0];
                }

                // prompt for the start point
                PromptPointOptions startPointOptions;
                if (isProfile)
                {
                    startPointOptions = new PromptPointOptions(
                        $"{Environment.NewLine}{PromptStrings.PromptPickStartPointOrStation}");
                }
                else
                {
                    startPointOptions = new PromptPointOptions(
                        $"{Environment.NewLine}{PromptStrings.PromptPickStartPointOrOffset}");
                }

                // Allowing arbitrary input makes typed text come back with PromptStatus.Other and
                // the text in StringResult, so the user can type a station or offset instead of
                // picking a point.
                startPointOptions.AllowArbitraryInput = true;
                // The loop runs again only while the result is null. Each invalid entry resets it
                // to null to force a new prompt, Cancel breaks out, and any other status that is
                // left non-null also ends the loop.
                while (startPointResult == null)
                {
                    startPointResult = Active.Editor.GetPoint(startPointOptions);
                    
                    // A typed value such as "120.5" sets startStation to 120.5 and leaves the
                    // result non-null with status Other, so the loop ends. Typed values are not
                    // checked against the view; only picked points are.
                    if (startPointResult.Status == PromptStatus.Other)
                    {
                        // test to see if it is a station number or offset number
                        if (!double.TryParse(startPointResult.StringResult, out startStation))
                        {
                            if (isProfile)
                            {
                                Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorInputNotValidStation}");
                            }
                            else
                            {
                                Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorInputNotValidOffset}");
                            }

                            // Setting the result to null here makes the loop prompt again. It also
                            // keeps the OK and Cancel checks below from acting on this result.
                            startPointResult = null;
                        }
                    }

                    // For a picked point, IsWithinView checks the point against the chosen view
                    // and writes the station or offset, and the elevation, back through its ref
                    // arguments.
                    if (startPointResult?.Status == PromptStatus.OK)
                    {
                        // test to ensure that point is in the profile/section view
                        if (isProfile)
                        {
                            if (!Civil3D.ProfileView.IsWithinView(startPointResult.Value, profileViewOrSectionView, ref startStation, ref elevation))
                            {
                                Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSelectedPointOutsideProfileView}");
                                // A point outside the view is rejected, and the user is prompted
                                // again.
                                startPointResult = null;
                            }
                        }
                        else
                        {
                            if (!Civil3D.SectionView.IsWithinView(startPointResult.Value, profileViewOrSectionView, ref startStation, ref elevation))
                            {
                                Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSelectedPointOutsideSectionView}");
                                startPointResult = null;
                            }
                        }
                    }
                    // Cancel out
                    if (startPointResult?.Status == PromptStatus.Cancel)
                    {
                        // On Cancel, startStation keeps whatever value it holds, and the IsNaN
                        // check below decides whether the command goes on.
                        break;
                    }
                }

                // continue on if start points are not NaN
                if (!double.IsNaN(startStation))
                {
                    // prompt for the end point
                    PromptPointOptions endPointOptions;
                    if (isProfile)
                    {
                         endPointOptions = new PromptPointOptions(
                            $"{Environment.NewLine}{PromptStrings.PromptPickEndPointOrStation}");
                    }
                    else
                    {
                        endPointOptions = new PromptPointOptions(
                            $"{Environment.NewLine}{PromptStrings.PromptPickEndPointOrOffset}");
                    }

                    endPointOptions.AllowArbitraryInput = true;
                    PromptPointResult endPointResult = null;
                    // Works the same way as the start prompt: the loop ends on a valid typed
                    // number, an accepted pick, Cancel, or any other status that is not reset to
                    // null.
                    while (endPointResult == null)
                    {
                        endPointResult = Active.Editor.GetPoint(endPointOptions);

                        if (endPointResult.Status == PromptStatus.Other)
                        {
                            // test to see if it is a station number or offset number
                            if (!double.TryParse(endPointResult.StringResult, out endStation))
                            {
                                // A failed TryParse writes 0 into its out argument. Putting NaN
                                // back means that cancelling after a bad entry stops the command
                                // instead of tracing to station 0.
                                endStation = double.NaN;
                                if (isProfile)
                                {
                                    Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorInputNotValidStation}");
                                }
                                else
                                {
                                    Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorInputNotValidOffset}");
                                }

                                endPointResult = null;
                            }
                        }

                        if (endPointResult?.Status == PromptStatus.OK)
                        {
                            if (isProfile)
                            {
                                if (!Civil3D.ProfileView.IsWithinView(endPointResult.Value, profileViewOrSectionView, ref endStation, ref elevation))
                                {
                                    Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSelectedPointOutsideProfileView}");
                                    endPointResult = null;
                                }
                            }
                            else
                            {
                                if (!Civil3D.SectionView.IsWithinView(endPointResult.Value, profileViewOrSectionView, ref endStation, ref elevation))
                                {
                                    Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSelectedPointOutsideSectionView}");
                                    endPointResult = null;
                                }
                            }
                        }
                        // Cancel out
                        if (endPointResult?.Status == PromptStatus.Cancel)
                        {
                            break;
                        }
                    }

                    // continue if the end point is not NaN
                    if (!double.IsNaN(endStation))
                    {
                        // ensure that the end station is higher than the start station
                        if (endStation < startStation)
                        {
                            // Swaps the two values so the trace always runs from the lower value
                            // to the higher one. For example, a start of 200 and an end of 50
                            // become a trace from 50 to 200.
                            var tempEndStation = endStation;
                            endStation = startStation;
                            startStation = tempEndStation;
                        }

                        // trace the profile or section
                        var newPolyId = ObjectId.Null;
                        if (isProfile)
                        {
                            // trace it and return outside the commands
                            bool[] limitationsReached = null;
                            // TraceProfile returns the new polyline id and four flags. In order,
                            // they mark: start before the profile, start in a gap, end after the
                            // profile, and end in a gap. The flags are read only when an id came
                            // back.
                            newPolyId = Civil3D.Profile.TraceProfile(profileOrSectionId, profileViewOrSectionView,
                                startStation, endStation, out limitationsReached);

                            // test the limitationsReached
                            if (!newPolyId.IsNull)
                            {
                                // Each flag that is set prints its own message. The trace itself
                                // has already been made, so these messages inform the user and do
                                // not undo anything.
                                if (limitationsReached[0])
                                {
                                    Active.WriteMessage($"{Environment.NewLine}{MessageStrings.MessageTraceProfileStartStationBeforeProfile}");
                                }
                                
                                if (limitationsReached[1])
                                {
                                    Active.WriteMessage($"{Environment.NewLine}{MessageStrings.MessageTraceProfileStartStationInGap}");
                                }
                                
                                if (limitationsReached[2])
                                {
                                    Active.WriteMessage($"{Environment.NewLine}{MessageStrings.MessageTraceProfileEndStationAfterProfile}");
                                }
                                
                                if (limitationsReached[3])
                                {
                                    Active.WriteMessage($"{Environment.NewLine}{MessageStrings.MessageTraceProfileEndStationInGap}");
                                }
                                
                                // log that polyline creation was a success
                                Active.WriteMessage($"{Environment.NewLine}{string.Format(MessageStrings.MessagePolylineCreatedFromProfileStations, Civil3D.Profile.GetName(profileOrSectionId),
                                    System.Math.Round(startStation, 
                                        DrawingSettings.AmbientSettings.DistancePrecision()),
                                    System.Math.Round(endStation,
                                        DrawingSettings.AmbientSettings.DistancePrecision()))}");
                            }
                            else
                            {
                                Active.WriteMessage($"{Environment.NewLine}{string.Format(ErrorMessages.ErrorCreatingPolylineFromProfile, Civil3D.Profile.GetName(profileOrSectionId))}");
                            }
                        }
                        else
                        {
                            // For a section, the two values passed are the offsets the user
                            // entered or picked, already in ascending order.
                            newPolyId = Civil3D.Section.TraceSection(profileOrSectionId, profileViewOrSectionView,
                                startStation, endStation);
                            if (!newPolyId.IsNull)
                            {
                                // Values in the message are rounded to the drawing's distance
                                // precision. With a precision of 2, for example, 50.456 is shown
                                // as 50.46.
                                Active.WriteMessage($"{Environment.NewLine}{string.Format(MessageStrings.MessagePolylineCreatedFromSectionStations, Civil3D.Section.GetName(profileOrSectionId), 
                                    System.Math.Round(startStation, 
                                        DrawingSettings.AmbientSettings.DistancePrecision()),
                                    System.Math.Round(endStation,
                                        DrawingSettings.AmbientSettings.DistancePrecision()))}");
                            }
                            else
                            {
                                Active.WriteMessage($"{Environment.NewLine}{string.Format(ErrorMessages.ErrorCreatingPolylineFromSection, Civil3D.Section.GetName(profileOrSectionId))}");
                            }
                        }
                        
                        // set the layer
                        Layers.SetLayer(newPolyId, settings.PolylineLayer);
                    }
                }
            }
            else
            {
                // Nothing was selected. The settings are still saved below.
                Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorNoProfileOrSectionSelected}");
            }
            
            // save the settings object to the drawing
            settingsCollection.ReplaceSettings(settings);
            // serialize the settings that we read
            GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
        }

        /// <summary>
        /// Needs at least two surfaces in the drawing. It wraps each surface for the dialog, and
        /// after the user confirms, builds a VolumeSurface from each entry that is not read-only.
        /// The object built is not kept, so any effect on the drawing comes from the VolumeSurface
        /// constructor.
        /// </summary>
        [CommandMethod("MELMEVEX_SptCreateMultipleVolSurf")]
        public static void CreateMultipleVolSurfCommand()
        {
            // license control
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }
            
            // create a log
            Globals.Application.Logger.CreateLog();

            var surfaceCount = Civil3D.Active.SurfaceIds.Count;
            // With fewer than two surfaces, the command stops after reporting the count.
            if (surfaceCount < 2)
            {
                // A count of 1 selects the singular message, and a count of 0 selects the plural
                // one. Each is formatted with the count.
                Active.WriteMessage($"{(surfaceCount == 1 ? string.Format(MessageStrings.MessageFileHasSurfaceCountSingle, surfaceCount) : string.Format(MessageStrings.MessageFileHasSurfaceCountMultiple, surfaceCount))}");
                return;
            }

            // create objects collection
            var volumeSurfaces = new List<IVolumeSurface>();
            foreach (ObjectId surfaceId in Civil3D.Active.SurfaceIds)
            {
                var surface = new VolumeSurface(surfaceId);
                // Wrappers that end up with a null ObjectId are left out of the list shown in the
                // dialog.
                if (surface.ObjectId != ObjectId.Null)
                {
                    volumeSurfaces.Add(surface);
                }
            }
            if (Civil3D.Active.SurfaceIds.Count == 0)
            {
                volumeSurfaces = null;
            }

            // create dialog
            var dialog = DialogHelper.CreateMultipleVolumeSurfaces(volumeSurfaces);

            // get the view model
            var viewModel = dialog.DataContext as VmCreateMultipleVolumeSurfaces;

            // show the dialog as modal here
            Application.ShowModalWindow(Application.MainWindow.Handle, dialog, true);

            // DialogResult is a nullable bool, so only an explicit true goes on. Cancelling or
            // closing the window does nothing.
            if (dialog.DialogResult == true)
            {
                foreach (VmVolumeSurface surface in viewModel.VolumeSurfaces)
                {
                    // Entries marked read-only are skipped, and no VolumeSurface is built for
                    // them.
                    if (surface.ReadOnly) continue;
                    var volSurface = new VolumeSurface(surface);
                }
            }
        }

        /// <summary>
        /// Asks for a profile view and a line length. Then, in one committed transaction, it turns
        /// a picked point into a station and elevation, finds the alignment points at offsets 0,
        /// +length/2 and −length/2 at that station, and draws a 3D polyline through them at the
        /// picked elevation.
        /// </summary>
        [CommandMethod("MELMEVEX_SptDrawPlanLineFromProfile")]
        public static void DrawPlanLineFromProfileCommand()
        {
            // license control
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }
            
            // create a log
            Globals.Application.Logger.CreateLog();

            bool? operationCanceled = false;
            Point3d pickedPoint = new Point3d();
            // select a profile view
            ObjectId profViewId = Selections.PromptForEntityByType<ProfileView>(Active.Editor, PromptStrings.PromptSelectProfileView, ref pickedPoint, ref operationCanceled);
            // A null id from the view prompt is reported as a cancelled command.
            if (profViewId == ObjectId.Null)
            {
                Active.WriteMessage($"{Environment.NewLine}{MessageStrings.MessageCommandCanceled}");
                return;
            }

            // prompt for the line length
            double lineLength = Selections.PromptForDouble(Active.Editor, PromptStrings.PromptEnterLineLength, double.NaN);
            // The length prompt is given NaN as its default, and a NaN result is treated as a
            // cancel.
            if (double.IsNaN(lineLength))
            {
                Active.WriteMessage($"{Environment.NewLine}{MessageStrings.MessageCommandCanceled}");
                return;
            }

            // do the work
            AutoCAD.UsingTransactionCommit(Active.Database, (tr) =>
            {
                // pick a point in the view
                Point3d pt;
                ProfileView pv;
                double station;
                double elev;
                double east;
                double north;
                double eastEnd;
                double northEnd;
                double eastStart;
                double northStart;
                bool pointCanceled = false;
                
                // Each failed conversion shows a message and uses continue to ask for a new point.
                // The loop breaks only after the station and all three alignment locations have
                // been found.
                while (true)
                {
                    pt = Selections.PromptForPoint(Active.Editor, PromptStrings.PromptSelectPointInProfileView,
                    ref pointCanceled);
                    // A returned point equal to Point3d.Origin is taken as the signal that the
                    // point prompt was cancelled.
                    if (pt == Point3d.Origin)
                    {
                        // operation canceled
                        Active.WriteMessage($"{Environment.NewLine}{MessageStrings.MessageCommandCanceled}");
                        return;
                    }

                    // The profile view is opened for read inside the transaction on each pass. It
                    // gives both the stationing of the picked point and the alignment it belongs
                    // to.
                    pv = tr.GetObject(profViewId, OpenMode.ForRead) as ProfileView;

                    // find the station and elevation at this point
                    station = 0;
                    elev = 0;
                    try
                    {
                        // FindStationAndElevationAtXY throws PointNotOnEntityException for a point
                        // outside the view's station range. The catch below turns that into a
                        // message and a new prompt.
                        pv.FindStationAndElevationAtXY(pt.X, pt.Y, ref station, ref elev);
                    }

                    catch (PointNotOnEntityException)
                    {
                        Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorPointInProfileViewStationing}");
                        continue;
                    }

                    // get the alignment
                    Alignment al = tr.GetObject(pv.AlignmentId, OpenMode.ForRead) as Alignment;

                    // get the northing and easting
                    east = 0;
                    north = 0;
                    eastEnd = 0;
                    northEnd = 0;
                    eastStart = 0;
                    northStart = 0;
                    
                    try
                    {
                        // Offset 0 gives the point on the alignment itself, which becomes the
                        // middle vertex.
                        al.PointLocation(station, 0, ref east, ref north);
                    }
                    catch (PointNotOnEntityException)
                    {
                        Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorPointInAlignmentStationing}");
                        continue;
                    }
                    try
                    {
                        // lineLength is a number here, because a length prompt that gives no
                        // value ends the command before the pick.
                        al.PointLocation(station, lineLength / 2, ref eastEnd, ref northEnd);
                    }
                    catch (PointNotOnEntityException)
                    {
                        Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorPointInAlignmentStationing}");
                        continue;
                    }
                    try
                    {
                        // The negative half-length places the start point on the side opposite the
                        // end point. For example, a length of 20 gives offsets of −10 and +10 at
                        // the same station.
                        al.PointLocation(station, lineLength / 2 * -1, ref eastStart, ref northStart);
                    }
                    catch (PointNotOnEntityException)
                    {
                        Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorPointInAlignmentStationing}");
                        continue;
                    }
                    break;
                }

                // create the pLine
                Point3dCollection verts = new Point3dCollection();
                // Vertices go in start, centre, end order. All three take the elevation read from
                // the profile view, so the line lies level at the picked profile elevation.
                verts.Add(new Point3d(eastStart, northStart, elev));
                verts.Add(new Point3d(east, north, elev));
                verts.Add(new Point3d(eastEnd, northEnd, elev));

                // The view zooms to the line only when it was created.
                var lineId = AutoCAD.CreatePolyline3d(verts);
                if (lineId != ObjectId.Null)
                {
                    Active.WriteMessage($"{Environment.NewLine}{MessageStrings.MessageLineFromPVAdded}");
                    Active.ZoomToEntity(lineId);
                }
                else
                {
                    Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorLineFromProfileViewNotMade}");
                }
            });
        }

        /// <summary>
        /// Loads the offset style collections, chooses a default style name, and prompts for
        /// feature lines with a choice of style. A dialog then edits that style, and each selected
        /// line is step-offset with the result, with handles logged. The settings are saved on
        /// every path past the license check, and an error log is shown only if any error entries
        /// were logged.
        /// </summary>
        [CommandMethod("MELMEVEX_SptFLStepOffsetExtended")]
        public static void FLStepOffsetExtendedCommand()
        {
            // license control
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }
            
            // create a log
            var logger = Globals.Application.Logger.CreateLog();

            // load up our collections
            StylesCollections.LoadCollections();

            // read the saved settings in the data storage location
            var settingsCollection = appDataObject.ReadSettings(false);
            
            // get settings by type 
            if (settingsCollection.GetSettingsByType(typeof(SettingsFLStepOffsetExtended)) is not SettingsFLStepOffsetExtended settings)
            {
                // These defaults are saved back at the end when no stored settings of this type
                // exist.
                settings = new SettingsFLStepOffsetExtended();

                // log a message that the settings were empty
                Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSettingsWereEmpty}");
            }

            // Collects the style names to offer at the prompt. The cast requires every collection
            // entry to be an FLStepOffsetExtended_Offsets, or an InvalidCastException is thrown.
            List<string> styles = new List<string>();
            foreach (ICollectible collectible in StylesCollections.ExtendedFeatureLineOffsetsCollection)
            {
                var name = ((FLStepOffsetExtended_Offsets)collectible).Name;
                styles.Add(name);
            }
            string defaultFeatureName = settings.CurrentStyleName;
            // The saved name is kept only if it is in the list. Otherwise the first style is used:
            // a saved "A" with styles ["B", "C"] gives "B". With no styles at all, the saved name
            // is left as it is, even if it is empty.
            if ((string.IsNullOrEmpty(defaultFeatureName) || !styles.Contains(defaultFeatureName)) && styles.Count > 0)
            {
                defaultFeatureName = styles[0];
            }

            // prompt for feature lines with the ability to select a different style 
            string prompt = PromptStrings.PromptSelectFeatureLinesToOffset;
            bool? operationCanceled = null;
            // The default style name is passed by ref, so a style the user picks during the prompt
            // comes back in defaultFeatureName.
            ObjectIdCollection ids = Selections.PromptForEntitiesByType<FeatureLine>(Active.Editor, prompt, out operationCanceled, ref defaultFeatureName, "", styles);
            logger.Add(new LogData($"User selected {ids.Count} feature lines"));

            // update the settings object
            if (!string.IsNullOrEmpty(defaultFeatureName))
            {
                // Only a non-empty name replaces the stored current style name.
                settings.CurrentStyleName = defaultFeatureName;
            }
            
            // do the work
            if (ids.Count > 0)
            {
                // prompt for angle and max distance
                var vm = new VmFLStepOffsetExtended();
                // The dialog edits the current style through its view model. On OK, the edited
                // style is read back from the same property.
                vm.ExtendedOffsetSettings = settings.CurrentStyle;
                var dialog = new Dlg_Container(new ucFLStepOffsetExtended(), vm);
                Application.ShowModalWindow(Application.MainWindow.Handle, dialog, true);

                if (dialog.DialogResult == true)
                {
                    // The single style returned by the dialog is applied to every selected feature
                    // line.
                    var tempStyle = vm.ExtendedOffsetSettings;
                    logger.Add(new LogData($"User exited dialog after selecting {vm.ExtendedOffsetSettings.Name}"));
                    
                    foreach (ObjectId id in ids)
                    {
                        CoreFeatureLine fl = new CoreFeatureLine(id);
                        logger.Add(new LogData($"Offsetting from feature line, handle: {fl.Handle.ToString()}"));
                        // StepOffset returns the feature lines it created. Each one is logged by
                        // handle.
                        var offsetLines = fl.StepOffset(tempStyle);
                        foreach (var line in offsetLines)
                        {
                            logger.Add(new LogData($"Created new feature line, handle: {line.Handle.ToString()}"));
                        }
                    }

                    // store the style to settings
                    settings.CurrentStyle = vm.ExtendedOffsetSettings;
                }
                else
                {
                    // Cancelling the dialog creates no lines and leaves the stored style
                    // unchanged. The style name chosen at the prompt is still saved.
                    logger.Add(new LogData($"Dialog exited false or null"));
                }
            }
            else
            {
                // With nothing selected, no dialog is shown, but the settings are still saved
                // below.
                Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorNothingSelected}");
            }
            
            // save the settings object to the drawing
            settingsCollection.ReplaceSettings(settings);
            // serialize the settings that we read
            GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);

            // if the log has any data of type error - then show a dlg_output which can copy our data
            if (logger.LogData.Any(l => l.LogLevel == LogLevel.Error))
            {
                // The error log dialog appears only when at least one logged entry has
                // LogLevel.Error. Otherwise, the command ends without it.
                ToolsDialogHelper.ShowErrorLog(logger);
            }
        }
    }
}
