/*
 * Registers the add-in's AutoCAD commands and, on load, sets up licensing, shared application
 * objects, stored settings and the ribbon. Initialize creates the global FlexAppProgram, Drawing
 * and Application objects, loads settings into static fields, and hooks two ribbon-initialization
 * handlers: one adds the grading panels to a tab when the product tab is absent, the other applies
 * version and update notifications. The static settingsCollection, settingsRibbon and
 * melmevexSurfRibbonTab are shared by the ribbon commands and those handlers, which call
 * LoadSettings again when the settings are still null. The grading command checks the licence,
 * reads its own settings, asks for a surface, a start point and a direction, then walks across the
 * surface's triangles to build a feature line or polyline, and finally saves the settings it
 * edited.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Ribbon.Extensions;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;

using FlexLicense;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using MELMEVEX_AppCoreResources.UI;
using LorroRen.Enums;
using LorroRen.Interfaces;
using SolsaTix.Classes;
using static SolsaTix.Classes.AutoCAD;
using static SolsaTix.Classes.AutoCAD.Graphics;
using static SolsaTix.Classes.Civil3D;
using SolsaTix.Modules;
using ZaldeRia.Modules;
using ZaldeRia.PaletteSet;
using BridaLor;
using CalviVex.Localization;
using CalviVex.Modules;
using LanvoNo;
using LanvoNo.Objects;
using Settings;
using CoreObjects = SolsaTix.Objects;

namespace SurfaceProductivityTools
{
    public class SurfaceProductivityCommands :
                    IExtensionApplication
    {
        /// <summary>
        /// Created in Initialize before anything else reads it; supplies appData, the installation
        /// path, the settings file name and ReadSettings to the commands and ribbon methods.
        /// </summary>
        public static SurfaceProductivityToolsApp appDataObject;
        /// <summary>
        /// Pairs the CalviVex resource manager with the assembly that holds those resources.
        /// </summary>
        public static ResourceManagerContext appResourceContext = new ResourceManagerContext(
                                        CalviVex.Properties.Resources.ResourceManager,
                                        typeof(CalviVex.Properties.Resources).Assembly
                                   );

        /// <summary>
        /// Built from appDataObject.appData in Initialize. If that constructor throws, the catch
        /// only shows a message box, so the field keeps its previous value, which is null on first
        /// load.
        /// </summary>
        public static Objects.AppCommon appCommon;
        /// <summary>
        /// Filled by LoadSettings. The ribbon command and the update methods replace the startup
        /// section in it and write it back to the settings file. The grading and settings commands
        /// read their own local copies instead.
        /// </summary>
        public static SettingsCollection settingsCollection;
        /// <summary>
        /// Startup section taken from settingsCollection with an as-cast, so it is null until
        /// LoadSettings succeeds and also when the collection holds no SettingsStartup entry.
        /// </summary>
        public static SettingsStartup settingsRibbon;
        /// <summary>
        /// Either the existing Add-ins tab or a tab created by GetRibbonTab; null until
        /// CreateRibbonContent runs, and the update methods skip their work while it is null.
        /// </summary>
        static RibbonTab melmevexSurfRibbonTab;

        #region Commands

        /// <summary>
        /// The Session flag runs the command in the application context; the about dialog built
        /// from appCommon is shown modally over the main window.
        /// </summary>
        [CommandMethod("MELMEVEX_GsasAbout", CommandFlags.Session)]
        public static void AboutCommand()
        {
            acadApp.ShowModalWindow(acadApp.MainWindow.Handle, DialogHelper.AboutDialog(appCommon), true);
        }

        /// <summary>
        /// Launches the borrow utility from the application's Network folder when the file exists,
        /// otherwise prints the unable-to-locate message; Process.Start does not wait for the
        /// program to exit.
        /// </summary>
        [CommandMethod("MELMEVEX_GsasNetworkBorrowLicense")]
        public static void BorrowCommand()
        {
            string networkBorrowLicenseFileLocation = Globals.Application.GetAppPath("Network", "MELMEVEX_NetworkBorrowLicenseUtility.exe");

            if (File.Exists(networkBorrowLicenseFileLocation))
            {
                Process.Start(networkBorrowLicenseFileLocation);
            }
            else
            {
                Active.WriteMessage(Environment.NewLine +
                                    MessageStrings.MessageUnableToLocateExe);
            }
        }

        /// <summary>
        /// Same existence check and launch as BorrowCommand, but for the executable in the
        /// Standalone folder.
        /// </summary>
        [CommandMethod("MELMEVEX_GsasStandaloneHostId")]
        public static void StandaloneLicenseHostIdCommand()
        {
            string standaloneLicenseHostIdFileLocation = Globals.Application.GetAppPath("Standalone", "MELMEVEX_Flexera-StandaloneHostId.exe");

            if (File.Exists(standaloneLicenseHostIdFileLocation))
            {
                Process.Start(standaloneLicenseHostIdFileLocation);
            }
            else
            {
                Active.WriteMessage(Environment.NewLine +
                                    MessageStrings.MessageUnableToLocateExe);
            }
        }

        /// <summary>
        /// Same existence check and launch as BorrowCommand, for another executable in the Network
        /// folder.
        /// </summary>
        [CommandMethod("MELMEVEX_GsasNetworkLicenseWhoHas")]
        public static void NetworkLicenseWhoHasCommand()
        {
            string networkLicenseWhoHasFileLocation = Globals.Application.GetAppPath("Network", "MELMEVEX_Flexera-NetworkWhoHas.exe");

            if (File.Exists(networkLicenseWhoHasFileLocation))
            {
                Process.Start(networkLicenseWhoHasFileLocation);
            }
            else
            {
                Active.WriteMessage(Environment.NewLine +
                                    MessageStrings.MessageUnableToLocateExe);
            }
        }

        /// <summary>
        /// Interactive grading command: pick a surface, a start point on it and a direction, then
        /// trace a line that keeps the set slope from triangle to triangle and create it as a
        /// feature line, 2D polyline or 3D polyline.
        /// </summary>
        [CommandMethod("MELMEVEX_GsasGradeSlopeAlongSurface")]
        public static void GradeSlopeAlongSurfaceCommand()
        {
            // appData is passed by ref so the licence call can update it; a false result ends the
            // command with no further output from this method.
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

            // With no surfaces in the drawing only the no-surfaces message is printed, and no
            // settings are read or saved.
            if (Civil3D.Surfaces().Count > 0)
            {
                // Receives the keyword typed at each point prompt through ref; an empty string
                // means a point was given or the prompt ended without a keyword.
                string command = "";
                ILog log = Globals.Application.Logger.CreateLog();
                // This local hides the static settingsCollection field, so the command works on a
                // fresh copy read from disk and saves that copy at the end, independent of the
                // ribbon's copy.
                SettingsCollection settingsCollection = appDataObject.ReadSettings(false);

                if (settingsCollection == null)
                {
                    UiUtility.ShowMessageBoxError(
                        appDataObject.appData.AppName,
                        Translation.Error_ReadingSettings,
                        string.Format(Translation.Error_ReadingSettings_Resolution,
                            appDataObject.settingsFileName));

                    return;
                }

                // The as-cast yields null when the section is missing or of another type; the
                // fallback below then uses default settings and reports it.
                SettingsGradeSlopeAlongSurface settings = settingsCollection.GetSettingsByType(typeof(SettingsGradeSlopeAlongSurface)) as SettingsGradeSlopeAlongSurface;

                if (settings == null)
                {
                    settings = new SettingsGradeSlopeAlongSurface();
                    Active.WriteMessage(Environment.NewLine +
                                        ErrorMessages.ErrorSettingsWereEmpty);
                }

                // Set through ref by the entity prompt. When no entity comes back, a false value
                // ends the command as cancelled, and any other value opens the surface list dialog
                // instead.
                bool? cancel = true;

                ObjectId idSurface = ObjectId.Null;
                Point3d curPoint = new Point3d();
                // Prompts for a surface entity; curPoint is passed by ref alongside the cancel
                // flag.
                idSurface = Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.Surface>(Active.Editor, PromptStrings.PromptSelectSurfaceOrClick, ref curPoint, ref cancel);

                if (idSurface == ObjectId.Null)
                {
                    if (cancel == false)
                    {
                        Active.WriteMessage(Environment.NewLine +
                                            MessageStrings.MessageCommandCanceled);
                        return;
                    }
                    // Fallback when nothing was clicked: a modal dialog listing the surfaces in
                    // the database.
                    Dlg_Container dialog = DialogHelper.SelectSurfaces(SurfaceSelectionType.Database, false);
                    acadApp.ShowModalWindow(acadApp.MainWindow.Handle, dialog, true);
                    if (dialog.DialogResult == true)
                    {
                        // The dialog's DataContext is read as VmEntitySelector; an empty selected
                        // name leaves idSurface null, which leads to the nothing-selected message
                        // below.
                        VmEntitySelector VmEntitySelector = dialog.DataContext as VmEntitySelector;

                        if (!string.IsNullOrEmpty(VmEntitySelector.SelectedEntityName))
                            idSurface = SurfaceByName(VmEntitySelector.SelectedEntityName).ObjectId;
                    }
                }

                // Everything up to the output runs only with a chosen surface; the else branch
                // prints nothing-selected and, like the success path, still reaches the settings
                // save.
                if (idSurface != ObjectId.Null)
                {
                    ISurface surface = new CoreObjects.Surface(idSurface);

                    // Keywords offered at the start-point prompt; each one edits a setting, after
                    // which the start point is asked for again.
                    List<string> commandKeys = new List<string>
                {
                    Keywords.KeywordGrade,
                    Keywords.KeywordSlope,
                    Keywords.KeywordVertices,
                    Keywords.KeywordLength,
                    Keywords.KeywordElevation,
                    Keywords.KeywordSettings
                };

                    string surfaceName = "";
                    // Set by PromptForPoint through ref. If it is still false once no keyword is
                    // pending, no point was picked and the command ends as cancelled.
                    bool commandOnSurface = false;
                    // Remembers the last keyword handled; when a picked point lies off the
                    // surface, command is set back to it before the prompt is shown again.
                    string command1_Repeat = "";

                    // Drives the outer loop. It is cleared at each start-point prompt and set true
                    // only when no valid grading direction exists at the picked point, which sends
                    // the user back to pick another start point.
                    bool repeat1 = true;
                    while (repeat1)
                    {
                        IPoint startPoint;
                        List<string> onOffKeys;

                        while (true)
                        {
                            // Cleared on every pass so that only the no-direction case further
                            // down can request another round.
                            repeat1 = false;
                            startPoint = new CoreObjects.Point(Selections.PromptForPoint(Active.Editor, PromptStrings.PromptGradeAlongSurfaceStartPoint, ref commandOnSurface, ref command, commandKeys));
                            // A Z of exactly 0 is treated as having no elevation and replaced by
                            // the surface elevation at that XY.
                            if (startPoint.Z == 0) startPoint.Z = surface.ElevationAtLocation(startPoint);

                            // On and Off are the keywords offered by the maximum vertices, length
                            // and elevation prompts.
                            onOffKeys = new List<string> { Keywords.KeywordOn, Keywords.KeywordOff };

                            // A typed keyword or a prompt with no point picked leaves the check
                            // here; the keyword loop or the cancel check handles it.
                            if (!string.IsNullOrEmpty(command) || !commandOnSurface)
                                break;

                            // A picked point that lies on the surface is accepted as the start
                            // point.
                            if (surface.PointIsOnSurface(startPoint))
                                break;

                            Active.WriteMessage(Environment.NewLine +
                                                ErrorMessages.ErrorSelectedPointNotOnSurface);
                            // Off the surface: after the message, command takes the last keyword
                            // and the prompt repeats.
                            command = command1_Repeat;
                        }

                        // Each pass handles the current keyword and then prompts for the start
                        // point again, so the loop ends only when a point is picked or the prompt
                        // returns no keyword.
                        while (!string.IsNullOrEmpty(command))
                        {
                            if (command == Keywords.KeywordGrade)
                            {
                                command1_Repeat = command;
                                // The current slope is passed as the default and the answer
                                // replaces it. Both the Grade and Slope keywords write
                                // settings.Slope; the final message prints Slope × 100, so 0.02 is
                                // shown as 2.
                                settings.Slope = GradeSlopeAlongSurface.PromptForGrade(settings.Slope);
                            }
                            else if (command == Keywords.KeywordSlope)
                            {
                                command1_Repeat = command;
                                settings.Slope = GradeSlopeAlongSurface.PromptForSlope(settings.Slope);
                            }
                            else if (command == Keywords.KeywordVertices)
                            {
                                command1_Repeat = command;
                                // The seed is always On or Off, never empty, so the loop body runs
                                // at least once. Entering a value empties the keyword and ends the
                                // loop with the limit on; On keeps prompting with the limit on;
                                // Off turns the limit off and breaks.
                                string commandVertices = settings.UseMaxLength ? Keywords.KeywordOn : Keywords.KeywordOff;

                                while (!string.IsNullOrEmpty(commandVertices))
                                {
                                    // The double is cast to int, which truncates toward zero: 12.9
                                    // becomes 12.
                                    settings.MaximumVertices = (int)Selections.PromptForDouble(
                                        Active.Editor,
                                        string.Format(PromptStrings.PromptGradeAlongSurfaceMaxVertices, surfaceName),
                                        ref commandVertices,
                                        settings.MaximumVertices,
                                        onOffKeys
                                        );

                                    if (commandVertices == Keywords.KeywordOff)
                                    {
                                        settings.UseMaxVertices = false;
                                        break;
                                    }
                                    settings.UseMaxVertices = true;
                                }
                                // Reports the state the loop left behind: the value when the limit
                                // is on, otherwise that it is turned off.
                                if (settings.UseMaxVertices)
                                    Active.WriteMessage(Environment.NewLine +
                                                string.Format(MessageStrings.MessageGradeAlongSurfaceMaxVerticesSetToValue,
                                                    settings.MaximumVertices));
                                else
                                    Active.WriteMessage(Environment.NewLine +
                                                MessageStrings.MessageGradeAlongSurfaceMaxVerticesTurnedOff);
                            }
                            else if (command == Keywords.KeywordLength)
                            {
                                command1_Repeat = command;
                                // Same On/Off prompt loop as for vertices, but the length is kept
                                // as a double without truncation.
                                string commandLength = settings.UseMaxLength ? Keywords.KeywordOn : Keywords.KeywordOff;

                                while (!string.IsNullOrEmpty(commandLength))
                                {
                                    settings.MaximumLength = Selections.PromptForDouble(
                                        Active.Editor,
                                        string.Format(PromptStrings.PromptGradeAlongSurfaceMaxLength,
                                            surfaceName),
                                        ref commandLength,
                                        settings.MaximumLength,
                                        onOffKeys
                                    );

                                    if (commandLength == Keywords.KeywordOff)
                                    {
                                        settings.UseMaxLength = false;
                                        break;
                                    }
                                    settings.UseMaxLength = true;
                                }
                                if (settings.UseMaxLength)
                                    Active.WriteMessage(Environment.NewLine +
                                                string.Format(MessageStrings.MessageGradeAlongSurfaceMaxLengthSetToValue,
                                                    settings.MaximumLength));
                                else
                                    Active.WriteMessage(Environment.NewLine +
                                                MessageStrings.MessageGradeAlongSurfaceMaxLengthTurnedOff);
                            }
                            else if (command == Keywords.KeywordElevation)
                            {
                                command1_Repeat = command;
                                // Same On/Off prompt loop, here for the maximum elevation change
                                // and its UseMaxElevChange flag.
                                string commandElev = settings.UseMaxLength ? Keywords.KeywordOn : Keywords.KeywordOff;

                                while (!string.IsNullOrEmpty(commandElev))
                                {
                                    settings.MaximumElevationChange = Selections.PromptForDouble(
                                        Active.Editor,
                                        string.Format(PromptStrings.PromptGradeAlongSurfaceMaxElevation, surfaceName),
                                        ref commandElev,
                                        settings.MaximumElevationChange,
                                        onOffKeys
                                    );

                                    if (commandElev == Keywords.KeywordOff)
                                    {
                                        settings.UseMaxElevChange = false;
                                        break;
                                    }
                                    settings.UseMaxElevChange = true;
                                }
                                if (settings.UseMaxElevChange)
                                    Active.WriteMessage(Environment.NewLine +
                                                string.Format(MessageStrings.MessageGradeAlongSurfaceMaxElevationSetToValue,
                                                    settings.MaximumElevationChange));
                                else
                                    Active.WriteMessage(Environment.NewLine +
                                                MessageStrings.MessageGradeAlongSurfaceMaxElevationTurnedOff);
                            }
                            else if (command == Keywords.KeywordSettings)
                            {
                                command1_Repeat = command;
                                // The local collection is passed by ref, so the dialog can replace
                                // it; whatever collection it holds afterwards is the one saved at
                                // the end of the command.
                                ZaldeRia.Objects.DialogHelper.ShowSettings(ref settingsCollection, typeof(SettingsGradeSlopeAlongSurface), appDataObject.appData.AppName);
                            }

                            // Same start-point prompt and on-surface check as above, run after
                            // each keyword is handled.
                            while (true)
                            {
                                startPoint = new CoreObjects.Point(Selections.PromptForPoint(Active.Editor, PromptStrings.PromptGradeAlongSurfaceStartPoint, ref commandOnSurface, ref command, commandKeys));

                                if (!string.IsNullOrEmpty(command) || !commandOnSurface)
                                    break;

                                if (surface.PointIsOnSurface(startPoint))
                                    break;

                                Active.WriteMessage(Environment.NewLine +
                                                    ErrorMessages.ErrorSelectedPointNotOnSurface);
                                command = command1_Repeat;
                            }
                        }

                        // No keyword pending and no point picked: the command ends as cancelled
                        // without saving settings.
                        if (!commandOnSurface)
                        {
                            Active.WriteMessage(Environment.NewLine +
                                                MessageStrings.MessageCommandCanceled);
                            return;
                        }

                        // Z is always replaced here with the surface elevation, whatever the
                        // prompt returned.
                        startPoint.Z = surface.ElevationAtLocation(startPoint);
                        // The start triangle seeds the walk; a null result ends the command with a
                        // message and no settings save.
                        ISurfaceTriangle startTriangle = surface.TriangleAtPoint(startPoint);

                        if (startTriangle == null)
                        {
                            Active.WriteMessage(Environment.NewLine +
                                                ErrorMessages.ErrorGradeSlopeAlongSurfaceNoTriangleSelected);
                            return;
                        }

                        // Direction loop: work out both candidate angles, draw them, and ask for a
                        // direction. Grade or Slope keywords change the slope and run the loop
                        // again; a point or cancel ends it.
                        bool repeat = true;
                        // NaN marks a side on which no direction fits the current slope.
                        double angleSlopePositive = double.NaN;
                        double angleSlopeNegative = double.NaN;
                        IPoint g1 = new CoreObjects.Point(0, 0, 0);
                        bool slopePositive = true;

                        while (repeat)
                        {
                            // Recomputed on every pass because a keyword can change the slope; a
                            // slope of 0 counts as positive.
                            slopePositive = settings.Slope >= 0;

                            // Both calls use the same slope and sign; only the last argument
                            // differs, false for the main angle and true for the secondary one.
                            angleSlopePositive = GradeSlopeAlongSurface.GetSlopeAngle(
                                surface,
                                startTriangle,
                                startPoint,
                                settings.Slope,
                                slopePositive,
                                false);
                            angleSlopeNegative = GradeSlopeAlongSurface.GetSlopeAngle(
                                surface,
                                startTriangle,
                                startPoint,
                                settings.Slope,
                                slopePositive,
                                true);

                            // Both sides NaN: repeat1 asks for a new start point and the break
                            // skips drawing; the check after this loop then restarts the outer
                            // loop.
                            if (double.IsNaN(angleSlopePositive) && double.IsNaN(angleSlopeNegative))
                            {
                                repeat1 = true;
                                Active.WriteMessage(Environment.NewLine +
                                                    MessageStrings.MessageNoValidDirectionsToGrade);
                                break;
                            }

                            // Transient highlight markers: crosshairs at the start, the main
                            // leader along the first angle and the secondary leader along the
                            // second.
                            DrawMarkers(GradeSlopeAlongSurface.Crosshairs(startPoint), TransientDrawingMode.Highlight);
                            DrawMarkers(GradeSlopeAlongSurface.MainLeader(startPoint, angleSlopePositive), TransientDrawingMode.Highlight);
                            DrawMarkers(GradeSlopeAlongSurface.SecondaryLeader(startPoint, angleSlopeNegative), TransientDrawingMode.Highlight);

                            startPoint.Z = surface.ElevationAtLocation(startPoint);
                            List<string> grSlKeys = new List<string>
                        {
                            Keywords.KeywordGrade,
                            Keywords.KeywordSlope
                        };
                            string grSlLog = "";
                            // Reset before the prompt so a cancelled pick reads as false
                            // afterwards.
                            commandOnSurface = false;

                            g1 = new CoreObjects.Point(
                                Selections.PromptForPoint(
                                    Active.Editor,
                                    PromptStrings.PromptGradeAlongSurfacePickDirection,
                                    ref commandOnSurface,
                                    ref grSlLog,
                                    grSlKeys)
                                );

                            // A keyword updates the slope and clears the markers and graphic
                            // objects so the next pass redraws them with the new angles; a point
                            // or cancel ends the loop.
                            if (!string.IsNullOrEmpty(grSlLog))
                            {
                                if (grSlLog == Keywords.KeywordGrade)
                                {
                                    command1_Repeat = grSlLog;
                                    settings.Slope = GradeSlopeAlongSurface.PromptForGrade(settings.Slope);
                                }
                                else if (grSlLog == Keywords.KeywordSlope)
                                {
                                    command1_Repeat = grSlLog;
                                    settings.Slope = GradeSlopeAlongSurface.PromptForSlope(settings.Slope);
                                }

                                ClearMarkers();
                                GradeSlopeAlongSurface.ClearGraphicObjects();
                            }
                            else
                                repeat = false;

                            // Same zero-Z rule as for the start point.
                            if (g1.Z == 0) g1.Z = surface.ElevationAtLocation(g1);
                        }

                        // No valid direction was found, so the outer loop asks for the start point
                        // again.
                        if (repeat1) continue;

                        // Direction prompt cancelled: clear the transient graphics before leaving,
                        // again without saving settings.
                        if (!commandOnSurface)
                        {
                            Active.WriteMessage(Environment.NewLine +
                                                MessageStrings.MessageCommandCanceled);
                            ClearMarkers();
                            GradeSlopeAlongSurface.ClearGraphicObjects();
                            return;
                        }

                        // A pick nearer the main leader keeps the first angle. Otherwise the
                        // second angle is used and negative is set; that flag goes into
                        // GetSlopeAngle for every later triangle so the walk stays on the same
                        // side. IsPickClosestToMainSlope receives only the pick, so what it
                        // compares against is held inside GradeSlopeAlongSurface.
                        double angle = angleSlopePositive;
                        bool negative = false;

                        if (!GradeSlopeAlongSurface.IsPickClosestToMainSlope(g1))
                        {
                            angle = angleSlopeNegative;
                            negative = true;
                        }

                        // The start point is the first vertex; each accepted step appends one
                        // more.
                        List<IPoint> points = new List<IPoint>();
                        points.Add(startPoint);
                        IPoint currentPoint = startPoint;
                        ISurfaceTriangle currentTriangle = startTriangle;
                        bool goOn = true;

                        while (goOn)
                        {
                            // The probe point lies one unit beyond currentTriangle.MaximumLength
                            // along the angle; GetIntersectionAlongLine then gives where the probe
                            // line meets the current triangle.
                            IPoint limitCursorPoint = SolsaTix.Modules.Math.PolarPoint(
                                currentPoint,
                                angle,
                                currentTriangle.MaximumLength + 1);

                            IPoint segmentEnd = currentTriangle.GetIntersectionAlongLine(currentPoint, limitCursorPoint);

                            try
                            {
                                // The exit point is lifted onto the surface; any exception here
                                // ends the walk with a message and keeps the vertices gathered so
                                // far.
                                IPoint p2 = new CoreObjects.Point(segmentEnd.X, segmentEnd.Y, surface.ElevationAtLocation(segmentEnd));

                                double localSlope = currentPoint.GetGradeToPoint(p2);

                                // The walk goes on while |local grade| − |target| is below 1. With
                                // a target of 0.05, a local grade of 0.3 gives 0.25 and continues,
                                // while 1.2 gives 1.15, so p2 is dropped and the walk stops.
                                if (System.Math.Abs(localSlope) - System.Math.Abs(settings.Slope) < 1)
                                {
                                    try
                                    {
                                        // The triangle across the exit point becomes the next one,
                                        // and the angle is recomputed at its centre point with the
                                        // same slope and side flags. The angle is computed before
                                        // the limit check but only used if the step is accepted.
                                        ISurfaceTriangle newTriangle = currentTriangle.GetNeighboringTriangle(p2);
                                        angle = GradeSlopeAlongSurface.GetSlopeAngle(surface, newTriangle, newTriangle.CenterPoint, settings.Slope, slopePositive, negative);
                                        IPoint failPoint = null;

                                        // Checks the vertex, length and elevation limits from
                                        // settings against the points so far plus p2; on failure,
                                        // failPoint becomes the last vertex and the walk ends.
                                        if (GradeSlopeAlongSurface.ControlCreationCheck(settings, points, p2, out failPoint))
                                        {
                                            points.Add(p2);
                                            currentPoint = p2;
                                            currentTriangle = newTriangle;
                                        }
                                        else
                                        {
                                            points.Add(failPoint);
                                            goOn = false;
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                        // A failed neighbour lookup or angle calculation still
                                        // keeps p2 as the final vertex before stopping.
                                        Active.WriteMessage(Environment.NewLine +
                                                            ErrorMessages.ErrorSelectedPointNotOnSurface);

                                        points.Add(p2);
                                        goOn = false;
                                    }
                                }
                                else
                                {
                                    // Grade out of range: p2 is not added and the walk ends at the
                                    // current point.
                                    goOn = false;
                                }
                            }
                            catch (System.Exception)
                            {
                                Active.WriteMessage(Environment.NewLine +
                                                    ErrorMessages.ErrorSelectedPointNotOnSurface);
                                goOn = false;
                            }
                        }

                        // The foreach casts each IPoint to CoreObjects.Point to read AsPoint3d.
                        Point3dCollection ptsCollection = new Point3dCollection();
                        foreach (CoreObjects.Point one in points) ptsCollection.Add(one.AsPoint3d);

                        ObjectId idNew = ObjectId.Null;

                        // OutputObjectType selects which entity is created; if it matches none of
                        // the three names, idNew stays null and no output message is printed.
                        if (settings.OutputObjectType == ObjectNames.FeatureLine)
                        {
                            // An empty site name, or one containing the not-assigned list label,
                            // creates the feature line with no site; otherwise it goes into the
                            // site found by name.
                            if (string.IsNullOrEmpty(settings.FeatureLineSite) ||
                                settings.FeatureLineSite.Contains(CalviVex.Localization.UIStrings.ListItemNotAssigned))
                                idNew = CreateFeatureLine(ptsCollection);
                            else
                                idNew = CreateFeatureLine(ptsCollection, SiteIdByName(settings.FeatureLineSite));

                            // A style is applied only when a real style name is set, using the
                            // same not-assigned check as the site.
                            if (
                                !string.IsNullOrEmpty(settings.FeatureLineStyle) &&
                                !settings.FeatureLineStyle.Contains(CalviVex.Localization.UIStrings.ListItemNotAssigned))
                            {
                                IFeatureLine fl = new CoreObjects.FeatureLine(idNew);
                                fl.Style = new CoreObjects.Styles.FeatureLineStyle(
                                    Civil3D.Styles.FeatureLineStyleId(settings.FeatureLineStyle));
                            }
                        }
                        else if (settings.OutputObjectType == ObjectNames.Polyline2d)
                        {
                            idNew = AutoCAD.CreatePolyline(ptsCollection);
                        }
                        else if (settings.OutputObjectType == ObjectNames.Polyline3d)
                        {
                            idNew = AutoCAD.CreatePolyline3d(ptsCollection);
                        }
                        // Moves the new entity to OutputLayer when a layer name is set.
                        if (!string.IsNullOrEmpty(settings.OutputLayer))
                            AutoCAD.Layers.ChangeLayer(idNew, AutoCAD.Layers.LayerId(settings.OutputLayer));
                        // Transient markers and graphic objects are cleared before the result is
                        // reported.
                        ClearMarkers();
                        GradeSlopeAlongSurface.ClearGraphicObjects();

                        if (!idNew.IsNull)
                        {
                            // Reports the type, vertex count and slope × 100; for example, a slope
                            // of 0.02 with 5 vertices reports 5 and 2.
                            Active.WriteMessage(Environment.NewLine +
                                                string.Format(MessageStrings.MessageGradeAlongSurfaceOutputCreated,
                                        settings.OutputObjectType, ptsCollection.Count, settings.Slope * 100));
                        }
                    }
                }
                else
                    Active.WriteMessage(Environment.NewLine +
                                        ErrorMessages.ErrorNothingSelected);

                // Reached after output or after nothing-selected; the edited section is put back
                // into the local collection and written to disk. The cancel and no-triangle
                // returns skip this save.
                settingsCollection.ReplaceSettings(settings);
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }
            else
                Active.WriteMessage(Environment.NewLine +
                                    ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
        }

        /// <summary>
        /// Builds the help file Uri from two folders above the assembly folder. For an assembly in
        /// …\Ver\Sub\Bin, the parents are Sub and then Ver, giving …\Ver\Resources plus the file
        /// name.
        /// </summary>
        public static System.Uri GetHelpFileLocation()
        {
            string executingDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);


            string currentVersionDir = Directory.GetParent(
                    Directory.GetParent(executingDir).FullName
                ).FullName;

            string helpFilePath = "";

            helpFilePath = Path.Combine(currentVersionDir, "Resources", "ZalreVo.html");

            // Absolute Uri for the ribbon panels; HelpCommand turns it back into a file path
            // through LocalPath.
            var uri = new System.Uri(helpFilePath);

            return uri;
        }

        [CommandMethod("MELMEVEX_GsasHelp", CommandFlags.Session)]
        public static void HelpCommand()
        {
            string helpFilePath = GetHelpFileLocation().LocalPath;

            // A missing file shows an error box with the path; otherwise AutoCAD's help is opened
            // on the file with an empty topic.
            if (!File.Exists(helpFilePath))
            {
                UiUtility.ShowMessageBoxError(
                    "Error",
                    "Unable to locate the help file",
                    helpFilePath
                );
            }
            else
            {
                Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(
                    helpFilePath, ""
                );
            }
        }

        /// <summary>
        /// Shows the palette set with its size and minimum size set to 825 × 300 and the dock,
        /// snap, auto-hide and close options.
        /// </summary>
        [CommandMethod("MELMEVEX_GsasResetPalette", CommandFlags.Session)]
        public static void ResetPaletteCommand()
        {
            SurfaceToolsPaletteSet palette = SurfaceToolsPaletteSet.Create();
            palette.Size = new System.Drawing.Size { Width = 825, Height = 300 };
            palette.MinimumSize = new System.Drawing.Size { Width = 825, Height = 300 };
            palette.Style = PaletteSetStyles.ShowAutoHideButton |
                PaletteSetStyles.ShowCloseButton |
                PaletteSetStyles.Snappable |
                PaletteSetStyles.SingleRowDock |
                PaletteSetStyles.SingleColDock;
            palette.Visible = true;
        }

        /// <summary>
        /// Flips ShowRibbon when the startup section is loaded. Otherwise it only loads settings on
        /// this call, so just the tab visibility flips. The tab visibility then flips on every call
        /// and the startup section is written back to disk.
        /// </summary>
        [CommandMethod("MELMEVEX_GsasRibbon", CommandFlags.Session)]
        public static void RibbonCommand()
        {
            if (settingsRibbon != null)
                settingsRibbon.ShowRibbon = !settingsRibbon.ShowRibbon;
            else
            {
                if (!LoadSettings())
                {
                    return;
                }
            }

            melmevexSurfRibbonTab.IsVisible = !melmevexSurfRibbonTab.IsVisible;

            settingsCollection.ReplaceSettings(settingsRibbon);
            settingsCollection.WriteSettingsFile();
        }

        [CommandMethod("MELMEVEX_GsasUpdates", CommandFlags.Session)]
        public static void RibbonUpdatesCommand()
        {
            // Shows the updates window with the outdated or the current description, depending on
            // whether an update is available.
            if (appCommon.software.Updates.UpdateAvailable)
                UiUtility.ShowUpdates(appCommon.software, Commands.Btn_Updates_DescriptionOutdated);
            else UiUtility.ShowUpdates(appCommon.software, Commands.Btn_Updates_DescriptionCurrent);
        }

        [CommandMethod("MELMEVEX_GsasToggleUpdateIdentifier", CommandFlags.Session)]
        public static void RibbonUpdateIdentifierCommand()
        {
            // Passing false selects the command-time notification instead of the startup one.
            RibbonToggleVersionUpdates(
                false
            );
        }


        /// <summary>
        /// Adds the three link palettes only when no palette of that name exists yet, so running
        /// the command again does not duplicate them; the support page link comes from
        /// appCommon.software.
        /// </summary>
        [CommandMethod("MELMEVEX_GsasSupport", CommandFlags.Session)]
        public static void SupportCommand()
        {
            SurfaceToolsPaletteSet palette = SurfaceToolsPaletteSet.Create();

            bool foundWebsite = false;
            bool foundYouTube = false;
            bool foundHelp = false;

            foreach (Palette item in palette)
            {
                if (item.Name == "Website") foundWebsite = true;
                if (item.Name == "YouTube") foundYouTube = true;
                if (item.Name == "Support Page") foundHelp = true;
            }

            if (!foundWebsite) palette.Add("Website", new System.Uri("http://www.surfacetools-vendor.example/"));
            if (!foundYouTube) palette.Add("YouTube", new System.Uri("https://www.youtube.com/watch?v=VIDEO_ID&list=PLAYLIST_ID"));
            if (!foundHelp) palette.Add("Support Page", new System.Uri(appCommon.software.HelpDeskLink));

            palette.Visible = true;
        }

        [CommandMethod("MELMEVEX_GsasSettings", CommandFlags.Session)]
        public static void SettingsCommand()
        {
            // Reads a fresh local copy that hides the static field; the static settingsCollection
            // is not changed by this command.
            SettingsCollection settingsCollection = appDataObject.ReadSettings(false);

            if (settingsCollection == null)
            {
                UiUtility.ShowMessageBoxError(
                    appDataObject.appData.AppName,
                    Translation.Error_ReadingSettings,
                    string.Format(Translation.Error_ReadingSettings_Resolution,
                        appDataObject.settingsFileName));

                return;
            }

            Dlg_Container DlgSettings = DialogHelper.SettingsDialog(
                settingsCollection,
                appDataObject.appData.AppName);

            acadApp.ShowModalWindow(
                acadApp.MainWindow.Handle,
                DlgSettings, true);

            // Saves only when the dialog closes with OK; any other result discards the changes.
            if (DlgSettings.DialogResult == true)
            {
                GenSettingsFunctions.SaveSettings(
                    appDataObject.appData,
                    settingsCollection
                );
            }
        }

        #endregion

        #region Command Overrides
        /// <summary>
        /// IExtensionApplication
        /// </summary>
        public void Initialize()
        {
            //Create first object to be used in other code
            Globals.FlexAppProgram = new FlexAppProgram();
            // The Drawing object is created next to the licence program, before any settings or
            // ribbon work.
            Globals.Drawing = new CoreObjects.Drawing();

            // Must exist before AppCommon and LoadSettings, which both read its appData.
            appDataObject = new SurfaceProductivityToolsApp();

            try
            {
                // If this throws, the catch shows the message and initialization continues with
                // appCommon unset.
                appCommon = new Objects.AppCommon(appDataObject.appData);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error obtaining App Object" + ex.Message);
            }

            // The global Application object combines appCommon and appData; the commands use it
            // for GetAppPath and the logger.
            Globals.Application = new CoreObjects.Application(
                    appCommon,
                    appDataObject.appData);

            //Loading Settings Values here
            //will allow their use in other parts of the code

            if (!LoadSettings())
            {
                // A failed settings load stops initialization before document events and ribbon
                // handlers are hooked, so this add-in does not build its ribbon in that session.
                return;
            }

            // Subscribes the shared document manager events only after settings have loaded.
            ZaldeRia.Events.AddDocumentManagerEvents();

            bool ribbonSaveCheck = true;

            if (ribbonSaveCheck)
            {
                // The order matters: content runs first, so melmevexSurfRibbonTab is set before the
                // update handler checks it for null.
                RibbonEventManager.InitializeRibbon += new RibbonStateEventHandler(LoadMyRibbonContent);
                RibbonEventManager.InitializeRibbon += new RibbonStateEventHandler(LoadRibbonUpdates);
            }
            else
            {
                Active.WriteMessage(Environment.NewLine +
                                    string.Format(ErrorMessages.ErrorRibbonSavedOff,
                                        appDataObject.appData.AppName,
                                        Commands.Btn_LoadRib_Command));
            }
        }

        /// <summary>
        /// IExtensionApplication
        /// </summary>
        public void Terminate()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows an error and returns false when the settings file cannot be read. A true result
        /// does not guarantee settingsRibbon is set, because the as-cast yields null when the
        /// startup section is absent.
        /// </summary>
        public static bool LoadSettings()
        {
            settingsCollection = appDataObject.ReadSettings(false);

            if (settingsCollection == null)
            {
                UiUtility.ShowMessageBoxError(
                    appDataObject.appData.AppName,
                    Translation.Error_ReadingSettings,
                    string.Format(Translation.Error_ReadingSettings_Resolution,
                        appDataObject.settingsFileName));

                return false;
            }

            settingsRibbon = settingsCollection.GetSettingsByType(
                typeof(Settings.SettingsStartup)) as SettingsStartup;

            return true;
        }

        /// <summary>
        /// Scans every ribbon tab for the product tab id and builds the content only when no tab
        /// has that id, so repeated ribbon initialization does not rebuild it.
        /// </summary>
        private void LoadMyRibbonContent(object sender, RibbonStateEventArgs e)
        {
            string ribbonTabId = GetRibbonTabId();
            bool tabFound = false;

            foreach (RibbonTab tab in e.RibbonControl.Tabs)
            {
                if (tab.Id == ribbonTabId)
                {
                    tabFound = true;
                }
            }

            if (!tabFound)
            {
                CreateRibbonContent();
            }
        }

        /// <summary>
        /// Runs after LoadMyRibbonContent, so the tab field is already set: it first shows the
        /// version updates, then applies the startup form of the update notification.
        /// </summary>
        private void LoadRibbonUpdates(object sender, RibbonStateEventArgs e)
        {
            RibbonShowVersionUpdates();
            RibbonToggleVersionUpdates(
                true
            );
        }

        /// <summary>
        /// Builds the about panel first and passes it to the grading panel factory; only the
        /// grading panel goes into the list added to the tab.
        /// </summary>
        internal void CreateRibbonContent()
        {
            ResourceManagerContext resContext = new ResourceManagerContext(
                CalviVex.Properties.Resources.ResourceManager,
                typeof(CalviVex.Properties.Resources).Assembly
            );

            #region Create Panels

            List<RibbonPanelSource> prodPanels = new List<RibbonPanelSource>();

            RibbonPanelSource rpsAbout = PelveTor.Panels.AboutPanel.CreateAboutPanel(
                resContext,
                "Gsas",
                appCommon.software.LongTitle,
                GetHelpFileLocation(),
                true,
                true);

            prodPanels.Add(PelveTor.Panels.GradingPanel.CreateGradingPanelApp(
                resContext,
                rpsAbout,
                "Gsas",
                appCommon.software.LongTitle,
                GetHelpFileLocation())
                );

            #endregion

            #region Create Ribbon Tab

            // Sets melmevexSurfRibbonTab, which the loop below then fills.
            GetRibbonTab();

            if (melmevexSurfRibbonTab != null)
            {
                foreach (RibbonPanelSource panel in prodPanels)
                {
                    RibbonPanel ribPanel = new RibbonPanel();
                    ribPanel.Source = panel;

                    // A panel is added only if the tab has no panel with the same title, so a
                    // second run does not add duplicates.
                    if (!RibbonHelpers.Panels.DoesTabContainPanelName(melmevexSurfRibbonTab, panel.Title))
                    {
                        melmevexSurfRibbonTab.Panels.Add(ribPanel);
                    }
                }
            }
            else
            {
                UiUtility.ShowMessageBoxError(
                    appDataObject.appData.AppName, Translation.Error_RibbonLoad,
                    string.Format(Translation.Error_UnableToLoadProductRibbon, appCommon.software.LongTitle));
            }

            #endregion
        }

        /// <summary>
        /// Prefers the existing Add-ins tab; without it, a new tab takes its id, name and title
        /// from the resource strings and is added to the ribbon.
        /// </summary>
        internal void GetRibbonTab()
        {
            RibbonTab addInsTab = RibbonHelpers.Tabs.GetAddInsRibbonTab();

            if (addInsTab != null)
            {
                melmevexSurfRibbonTab = addInsTab;
            }
            else
            {
                // A new tab is configured here and added to the ribbon.
                melmevexSurfRibbonTab = new RibbonTab();
                melmevexSurfRibbonTab.Id = GetRibbonTabId();
                melmevexSurfRibbonTab.Name = GetRibbonTabName();
                melmevexSurfRibbonTab.Title = GetRibbonTabTitle();
                ComponentManager.Ribbon.Tabs.Add(melmevexSurfRibbonTab);
            }
        }

        /// <summary>
        /// Name and title both return the same resource string.
        /// </summary>
        internal string GetRibbonTabName()
        {
            return Commands.RibbonNameGsos;
        }

        internal string GetRibbonTabId()
        {
            return Commands.RibbonIdGsos;
        }

        internal string GetRibbonTabTitle()
        {
            return Commands.RibbonNameGsos;
        }

        /// <summary>
        /// Loads settings if needed, then, only when the tab exists, sets ShowCommandUpdates to the
        /// opposite of the current notification state and runs the startup or command form of the
        /// notifier. Any exception ends the method with no message, and nothing is saved if it
        /// happens before the write.
        /// </summary>
        public static void RibbonToggleVersionUpdates(bool startup)
        {
            if (settingsCollection == null || settingsRibbon == null)
            {
                if (!LoadSettings())
                {
                    return;
                }
            }

            try
            {
                if (melmevexSurfRibbonTab != null)
                {
                    bool notificationCheck = PelriFen.Notifications.AreCommandUpdatesOn(
                                             appDataObject.installationPath,
                                             appDataObject.appData.AppName,
                                             melmevexSurfRibbonTab
                                             );

                    if (notificationCheck)
                    {
                        settingsRibbon.ShowCommandUpdates = false;
                    }
                    else
                    {
                        settingsRibbon.ShowCommandUpdates = true;
                    }

                    // Properties cannot be passed by ref, so the three values go through locals
                    // and are copied back after the notifier call.
                    string _ribbonSavedVersion = settingsRibbon.RibbonSavedVersion;
                    DateTime _newUpdatesFirstSeen = settingsRibbon.NewUpdatesFirstSeen;
                    bool _showCommandUpdates = settingsRibbon.ShowCommandUpdates;

                    if (startup)
                    {
                        PelriFen.Notifications.NotifyOfCommandUpdateStartup(
                                            appDataObject.installationPath,
                                            appCommon.software.CurrentVersion,
                                            appDataObject.appData.AppName,
                                            melmevexSurfRibbonTab,
                                            ref _ribbonSavedVersion,
                                            ref _newUpdatesFirstSeen,
                                            ref _showCommandUpdates);
                    }
                    else
                    {
                        PelriFen.Notifications.NotifyOfCommandUpdateCommand(
                                            appDataObject.installationPath,
                                            appCommon.software.CurrentVersion,
                                            appDataObject.appData.AppName,
                                            melmevexSurfRibbonTab,
                                            ref _ribbonSavedVersion,
                                            ref _newUpdatesFirstSeen,
                                            ref _showCommandUpdates);
                    }

                    // The values the notifier may have changed are written back and the settings
                    // file is saved.
                    settingsRibbon.RibbonSavedVersion = _ribbonSavedVersion;
                    settingsRibbon.NewUpdatesFirstSeen = _newUpdatesFirstSeen;
                    settingsRibbon.ShowCommandUpdates = _showCommandUpdates;

                    settingsCollection.ReplaceSettings(settingsRibbon);
                    settingsCollection.WriteSettingsFile();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Loads settings if needed and, only when the tab exists, runs the startup notifier for
        /// opened versions whose rVersionInt is at least 24. It always writes the three startup
        /// values back and then shows the product update notice. Exceptions are swallowed.
        /// </summary>
        public static void RibbonShowVersionUpdates()
        {
            if (settingsCollection == null || settingsRibbon == null)
            {
                if (!LoadSettings())
                {
                    return;
                }
            }

            try
            {
                // Read into locals so they can go to the notifier by ref; without the notifier
                // call they are written back unchanged.
                string _ribbonSavedVersion = settingsRibbon.RibbonSavedVersion;
                DateTime _newUpdatesFirstSeen = settingsRibbon.NewUpdatesFirstSeen;
                bool _showCommandUpdates = settingsRibbon.ShowCommandUpdates;

                if (melmevexSurfRibbonTab != null)
                {
                    MELMEVEX_AppCoreResources.AdskVersionControl.AdskVersionControl versionControlObject
                                               = new MELMEVEX_AppCoreResources.AdskVersionControl.AdskVersionControl(appCommon.software);

                    MELMEVEX_AppCoreResources.AdskVersionControl.AdskVersion currentVersionOpened
                        = versionControlObject.CurrentVersionOpened;

                    if (currentVersionOpened.rVersionInt >= 24)
                    {
                        PelriFen.Notifications.NotifyOfCommandUpdateStartup(
                            appDataObject.installationPath,
                            appCommon.software.CurrentVersion,
                            appDataObject.appData.AppName,
                            melmevexSurfRibbonTab,
                            ref _ribbonSavedVersion,
                            ref _newUpdatesFirstSeen,
                            ref _showCommandUpdates);
                    }

                    settingsRibbon.RibbonSavedVersion = _ribbonSavedVersion;
                    settingsRibbon.NewUpdatesFirstSeen = _newUpdatesFirstSeen;
                    settingsRibbon.ShowCommandUpdates = _showCommandUpdates;

                    settingsCollection.ReplaceSettings(settingsRibbon);
                    settingsCollection.WriteSettingsFile();

                    // Shows the product update notice on the tab with the new version text and the
                    // updates command name formatted with "Gsas".
                    PelriFen.Notifications.NotifyOfProductUpdate(
                            melmevexSurfRibbonTab,
                            appCommon.software.Updates.UpdateAvailable,
                            appCommon.software.Updates.NewVersion.ToString(),
                            MELMEVEX_AppCoreResources.Localization.UIStrings.MessageUpdatesNewVersion,
                            string.Format(Commands.Btn_Updates_Command, "Gsas")
                            );
                }
            }
            catch (System.Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Removes itself from the Idle event on its first call, so each subscription runs only
        /// once.
        /// </summary>
        void Application_Idle(object sender, EventArgs e)
        {
            acadApp.Idle -= Application_Idle;
        }
    }
}
