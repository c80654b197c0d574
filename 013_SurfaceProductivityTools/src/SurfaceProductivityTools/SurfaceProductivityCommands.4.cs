/*
 * Runs an interactive command that traces a line across a TIN surface at a target grade. It picks
 * a surface and lets the user adjust grade, slope and output limits by keyword. It then takes a
 * start point and a direction and walks from triangle to triangle, collecting vertices. The
 * collected points become a feature line, 2D polyline or 3D polyline on the configured layer.
 * _Settings is read from the saved settings at the start, edited by the keyword prompts, and
 * written back at the end unless the command returned early. Transient markers drawn while the
 * user picks the direction are cleared on a cancel at that prompt and after the output is made.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using Autodesk.AutoCAD.ApplicationServices.Core;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using CalviVex.Localization;
using LorroRen.Enums;
using System.Collections.Generic;
using SolsaTix.Classes;
using CalviVex.Modules;
using LorroRen.Interfaces;
using SolsaTix.Objects;
using Autodesk.Civil.DatabaseServices;
using SurfaceProductivityTools.Settings;
using ZaldeRia.Modules;
using SolsaTix.Modules;



namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands
    {
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptGradeSlopeAlongSurface")]
        public static void GradeSlopeAlongSurfaceCommand()
        {
            // selectedpoint only receives the pick point by ref from the surface prompt; nothing
            // below reads it.
            Point3d selectedpoint = new Point3d();
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            // When the drawing holds no surfaces, nothing runs, and no settings are loaded or
            // saved.
            if (Civil3D.Surfaces().Count > 0)
            {
                Globals.Application.Logger.CreateLog();
                Settings.SettingsCollection settings = appDataObject.ReadSettings();
                // The as-cast yields null when no entry of this type is stored, and the command
                // then falls back to default settings below.
                SettingsGradeSlopeAlongSurface _Settings = settings.GetSettingsByType(typeof(SettingsGradeSlopeAlongSurface)) as SettingsGradeSlopeAlongSurface;
                if (_Settings is null)
                {
                    _Settings = new SettingsGradeSlopeAlongSurface();
                    AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSettingsWereEmpty);

                }

                // keywordSelected is passed by ref. After the prompt, a null id together with
                // false means the user chose None or cancelled. A null id with any other value,
                // true or null, leads to the surface list.
                bool? keywordSelected = true;
                ObjectId surfaceId = ObjectId.Null;


                surfaceId = SolsaTix.Modules.Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.Surface>(AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceOrClick, ref selectedpoint, ref keywordSelected);

                // If no object is selected then ask for surface to use from list
                if (surfaceId == ObjectId.Null)
                {
                    // no object was selected
                    if (keywordSelected == false)
                    {
                        // None or Cancel was selected.
                        AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                        return;
                    }

                    // Show List of surfaces available
                    Dlg_Container surfaceSelector = BridaLor.DialogHelper.SelectSurfaces(SurfaceSelectionType.SurfaceList, false);
                    // The list dialog is modal, and only a DialogResult of true is accepted; false
                    // or null leaves surfaceId null.
                    Application.ShowModalWindow(Application.MainWindow.Handle, surfaceSelector, true);
                    if (surfaceSelector.DialogResult is true)
                    {
                        VmEntitySelector viewModel = surfaceSelector.DataContext as VmEntitySelector;
                        // An empty selected name leaves surfaceId null. That path ends at the
                        // nothing-selected message but still saves settings.
                        if (!String.IsNullOrEmpty(viewModel.SelectedEntityName))
                            surfaceId = Civil3D.SurfaceByName(viewModel.SelectedEntityName).ObjectId;
                    }
                }


                if (surfaceId != ObjectId.Null)
                {
                    LorroRen.Interfaces.ISurface surface = new SolsaTix.Objects.Surface(surfaceId);

                    // These six keywords are offered at the start-point prompt. Each one edits a
                    // setting, and then the start point is asked for again.
                    List<string> keywords = new List<string>();

                    keywords.Add(Keywords.KeywordGrade);
                    keywords.Add(Keywords.KeywordSlope);
                    keywords.Add(Keywords.KeywordVertices);
                    keywords.Add(Keywords.KeywordLength);
                    keywords.Add(Keywords.KeywordElevation);
                    keywords.Add(Keywords.KeywordSettings);
                    // strPointSelection stays empty and is only passed as the format argument of
                    // the limit prompts.
                    string strPointSelection = "";
                    bool noKeywordSelected = false;
                    string strKeywordSelected = "";
                    string previousKeyword = "";
                    // The outer loop runs once unless no valid grading direction is found. In that
                    // case continueCommand is set and the command restarts from the start-point
                    // prompt with the current settings.
                    bool continueCommand = true;

                    while (continueCommand == true)
                    {
                        // The flag is cleared on every pass, so only the no-direction case below
                        // can request another pass.
                        continueCommand = false;
                        // Get initial point for Grade along surface
                        IPoint startPoint = new SolsaTix.Objects.Point(SolsaTix.Modules.Selections.PromptForPoint(AutoCAD.Active.Editor, PromptStrings.PromptGradeAlongSurfaceStartPoint
                            , ref noKeywordSelected, ref strKeywordSelected, keywords));
                        // A picked point with zero Z takes its elevation from the surface. A
                        // non-zero Z is kept for now and replaced from the surface after the
                        // prompts.
                        if (startPoint.Z == 0d)
                            startPoint.Z = surface.ElevationAtLocation(startPoint);

                        List<string> keywordsYesNo = new List<string> { Keywords.KeywordOn, Keywords.KeywordOff };
                        // Re-prompts only while the user picked a point (no keyword,
                        // noKeywordSelected true) that lies off the surface. Choosing a keyword or
                        // cancelling leaves this loop at once.
                        while (string.IsNullOrEmpty(strKeywordSelected) && noKeywordSelected && surface.PointIsOnSurface(startPoint) == false)
                        {
                            AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectedPointNotOnSurface);
                            // previousKeyword is handed back through the by-ref keyword argument
                            // of the next prompt.
                            strKeywordSelected = previousKeyword;
                            startPoint = new SolsaTix.Objects.Point(SolsaTix.Modules.Selections.PromptForPoint(AutoCAD.Active.Editor, PromptStrings.PromptGradeAlongSurfaceStartPoint
                                , ref noKeywordSelected, ref strKeywordSelected, keywords));
                            if (startPoint.Z == 0d)
                                startPoint.Z = surface.ElevationAtLocation(startPoint);

                        }
                        // Each pass applies the chosen keyword and then prompts for the start
                        // point again. The loop ends once that prompt returns no keyword, which
                        // means either a picked point on the surface or a cancel.
                        while (string.IsNullOrEmpty(strKeywordSelected) == false)
                        {
                            if (strKeywordSelected == Keywords.KeywordGrade)
                            {
                                previousKeyword = strKeywordSelected;
                                _Settings.Slope = GradeSlopeAlongSurface.PromptForGrade(_Settings.Slope);

                            }
                            else if (strKeywordSelected == Keywords.KeywordSlope)
                            {
                                previousKeyword = strKeywordSelected;
                                _Settings.Slope = GradeSlopeAlongSurface.PromptForSlope(_Settings.Slope);

                            }
                            else if (strKeywordSelected == Keywords.KeywordVertices)
                            {
                                previousKeyword = strKeywordSelected;
                                // The ON/OFF default comes from UseMaxLength, not from
                                // UseMaxVertices. Picking On only re-prompts, and entering a
                                // number sets UseMaxVertices to true.
                                string strOn = _Settings.UseMaxLength ? Keywords.KeywordOn : Keywords.KeywordOff;
                                while (!String.IsNullOrEmpty(strOn))
                                {
                                    // The entered double is truncated to int, so entering 12.7
                                    // stores 12 vertices.
                                    _Settings.MaximumVertices = (int)SolsaTix.Modules.Selections.PromptForDouble(AutoCAD.Active.Editor, string.Format(PromptStrings.PromptGradeAlongSurfaceMaxVertices, strPointSelection)
                                        , ref strOn, _Settings.MaximumVertices, keywordsYesNo);
                                    if (strOn == Keywords.KeywordOff)
                                    {
                                        _Settings.UseMaxVertices = false;
                                        break;
                                    }
                                    else if (String.IsNullOrEmpty(strOn))
                                        _Settings.UseMaxVertices = true;
                                }

                                if (_Settings.UseMaxVertices is true)
                                    AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageGradeAlongSurfaceMaxVerticesSetToValue, _Settings.MaximumVertices));
                                else
                                    AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageGradeAlongSurfaceMaxVerticesTurnedOff);
                            }
                            else if (strKeywordSelected == Keywords.KeywordLength)
                            {
                                previousKeyword = strKeywordSelected;
                                // As with vertices, answering On re-prompts and Off disables the
                                // limit. A typed number both stores the value and enables the
                                // limit, and the loop then ends because strOn comes back empty.
                                string strOn = _Settings.UseMaxLength ? Keywords.KeywordOn : Keywords.KeywordOff;
                                while (!String.IsNullOrEmpty(strOn))
                                {
                                    _Settings.MaximumLength = SolsaTix.Modules.Selections.PromptForDouble(AutoCAD.Active.Editor, string.Format(PromptStrings.PromptGradeAlongSurfaceMaxLength, strPointSelection)
                                        , ref strOn, _Settings.MaximumLength, keywordsYesNo);
                                    if (strOn == Keywords.KeywordOff)
                                    {
                                        _Settings.UseMaxLength = false;
                                        break;
                                    }
                                    else if (String.IsNullOrEmpty(strOn))
                                        _Settings.UseMaxLength = true;
                                }

                                if (_Settings.UseMaxLength is true)
                                    AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageGradeAlongSurfaceMaxLengthSetToValue, _Settings.MaximumLength));
                                else
                                    AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageGradeAlongSurfaceMaxLengthTurnedOff);
                            }
                            else if (strKeywordSelected == Keywords.KeywordElevation)
                            {
                                previousKeyword = strKeywordSelected;
                                string strOn = _Settings.UseMaxLength ? Keywords.KeywordOn : Keywords.KeywordOff;
                                // The elevation limit follows the same On, Off or number pattern
                                // and switches UseMaxElevChange.
                                while (!String.IsNullOrEmpty(strOn))
                                {
                                    _Settings.MaximumElevationChange = SolsaTix.Modules.Selections.PromptForDouble(AutoCAD.Active.Editor, string.Format(PromptStrings.PromptGradeAlongSurfaceMaxElevation, strPointSelection)
                                        , ref strOn, _Settings.MaximumElevationChange, keywordsYesNo);
                                    if (strOn == Keywords.KeywordOff)
                                    {
                                        _Settings.UseMaxElevChange = false;
                                        break;
                                    }
                                    else if (String.IsNullOrEmpty(strOn))
                                        _Settings.UseMaxElevChange = true;
                                }

                                if (_Settings.UseMaxElevChange is true)
                                    AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageGradeAlongSurfaceMaxElevationSetToValue, _Settings.MaximumElevationChange));
                                else
                                    AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageGradeAlongSurfaceMaxElevationTurnedOff);
                            }
                            else if (strKeywordSelected == Keywords.KeywordSettings)
                            {
                                previousKeyword = strKeywordSelected;
                                // The settings dialog receives the whole settings collection by
                                // ref, keyed to this command's settings type.
                                ZaldeRia.Objects.DialogHelper.ShowSettings(ref settings, typeof(SettingsGradeSlopeAlongSurface), appDataObject.appData.AppName);

                            }

                            // Repeats the start-point prompt until it returns a keyword, a cancel,
                            // or a point on the surface. Only a picked point off the surface shows
                            // the error and loops.
                            while (true)
                            {
                                // Start selecting points again at starting point
                                startPoint = new SolsaTix.Objects.Point(SolsaTix.Modules.Selections.PromptForPoint(AutoCAD.Active.Editor, PromptStrings.PromptGradeAlongSurfaceStartPoint
                                      , ref noKeywordSelected, ref strKeywordSelected, keywords));
                                if (!(string.IsNullOrEmpty(strKeywordSelected) && noKeywordSelected) || surface.PointIsOnSurface(startPoint) == true)
                                    break;
                                AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectedPointNotOnSurface);
                                strKeywordSelected = previousKeyword;

                            }
                        }

                        // If noKeywordSelected is true (user picked a point), then move forward
                        if (noKeywordSelected == false)
                        {
                            // This return skips the settings save at the end, so keyword edits
                            // made in this run are not stored.
                            AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                            return;
                        }

                        // The start elevation is always reset from the surface here, overriding
                        // any Z the pick carried.
                        startPoint.Z = surface.ElevationAtLocation(startPoint);
                        // If TriangleAtPoint returns null, the command ends without drawing
                        // anything and without saving settings.
                        ISurfaceTriangle triangle = surface.TriangleAtPoint(startPoint);

                        if (triangle is null)
                        {
                            AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorGradeSlopeAlongSurfaceNoTriangleSelected);
                            return;
                        }
                        else
                        {
                            // findPointOut keeps the direction prompt open while the user changes
                            // grade or slope there. pickPoint and the two angles outlive the loop
                            // and are used for the choice of direction below.
                            bool findPointOut = true;
                            double pointOutAngle = double.NaN;
                            double edgeAngle = double.NaN;
                            IPoint pickPoint = new SolsaTix.Objects.Point() { X = 0.0, Y = 0.0, Z = 0.0 };
                            bool initialDirectionIsPositive = true;
                            while (findPointOut is true)
                            {
                                // Calculate the angle to the point ont he opposite side of the triangle to the desired target point
                                initialDirectionIsPositive = _Settings.Slope >= 0;
                                // The sign of the target slope sets the initial direction: a Slope
                                // of -0.02 gives false, while 0 or 0.05 gives true. The second
                                // call differs only by its extra true argument.
                                pointOutAngle = GradeSlopeAlongSurface.GetSlopeAngle(surface, triangle, startPoint, _Settings.Slope, initialDirectionIsPositive);

                                // Calculate the angle to the point on the edge of the triangle to the desired target point
                                edgeAngle = GradeSlopeAlongSurface.GetSlopeAngle(surface, triangle, startPoint, _Settings.Slope, initialDirectionIsPositive, true);
                                // Only when both angles are NaN is there no direction to offer; if
                                // just one is NaN, the user may still pick. Setting
                                // continueCommand here makes the check after this loop restart the
                                // outer loop.
                                if (double.IsNaN(pointOutAngle) == true && double.IsNaN(edgeAngle) == true)
                                {
                                    continueCommand = true;
                                    AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageNoValidDirectionsToGrade);
                                    break;
                                }

                                // Draw Markers to confirm angles of slope
                                AutoCAD.Graphics.DrawMarkers(GradeSlopeAlongSurface.Crosshairs(startPoint), Autodesk.AutoCAD.GraphicsInterface.TransientDrawingMode.DirectTopmost);
                                AutoCAD.Graphics.DrawMarkers(GradeSlopeAlongSurface.MainLeader(startPoint, pointOutAngle), Autodesk.AutoCAD.GraphicsInterface.TransientDrawingMode.DirectTopmost);
                                AutoCAD.Graphics.DrawMarkers(GradeSlopeAlongSurface.SecondaryLeader(startPoint, edgeAngle), Autodesk.AutoCAD.GraphicsInterface.TransientDrawingMode.DirectTopmost);

                                startPoint.Z = surface.ElevationAtLocation(startPoint);
                                List<string> keywordsForPickDirection = new List<string>() { Keywords.KeywordGrade, Keywords.KeywordSlope };
                                // Both out-values are reset so that a stale keyword from the start
                                // prompt cannot be read as a choice here.
                                strKeywordSelected = "";
                                noKeywordSelected = false;
                                pickPoint = new SolsaTix.Objects.Point(SolsaTix.Modules.Selections.PromptForPoint(AutoCAD.Active.Editor, PromptStrings.PromptGradeAlongSurfacePickDirection
                                    , ref noKeywordSelected, ref strKeywordSelected, keywordsForPickDirection));

                                // A Grade or Slope keyword updates the slope, clears the markers
                                // and loops to recompute both angles with the new value. A pick or
                                // a cancel ends the loop.
                                if (String.IsNullOrEmpty(strKeywordSelected) == false)
                                {
                                    if (strKeywordSelected == Keywords.KeywordGrade)
                                    {
                                        previousKeyword = strKeywordSelected;
                                        _Settings.Slope = GradeSlopeAlongSurface.PromptForGrade(_Settings.Slope);

                                    }
                                    else if (strKeywordSelected == Keywords.KeywordSlope)
                                    {
                                        previousKeyword = strKeywordSelected;
                                        _Settings.Slope = GradeSlopeAlongSurface.PromptForSlope(_Settings.Slope);

                                    }
                                    AutoCAD.Graphics.ClearMarkers();
                                    GradeSlopeAlongSurface.ClearGraphicObjects();
                                }
                                else
                                    findPointOut = false;

                                // Take the elevation of the picked point from the surface.
                                if (pickPoint.Z == 0)
                                    pickPoint.Z = surface.ElevationAtLocation(pickPoint);


                            }


                            if (continueCommand == true)
                                continue;

                            // An escape at the direction prompt leaves noKeywordSelected false.
                            // Markers are cleared before returning, and settings are not saved.
                            if (noKeywordSelected == false)
                            {
                                AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                                AutoCAD.Graphics.ClearMarkers();
                                GradeSlopeAlongSurface.ClearGraphicObjects();
                                return;
                            }

                            // The main angle is the default. A pick judged nearer the secondary
                            // leader switches to edgeAngle and sets negativeElevationChange. That
                            // flag is passed to every later GetSlopeAngle call, so each new
                            // triangle keeps the same branch.
                            double gradeAngle = pointOutAngle;
                            bool negativeElevationChange = false;

                            // If user picked the point to the left of the main even hypotenuse then use the secondary out angle.
                            if (GradeSlopeAlongSurface.IsPickClosestToMainSlope(pickPoint) == false)
                            {
                                gradeAngle = edgeAngle;
                                negativeElevationChange = true;
                            }

                            // Calculate the points along the surface
                            List<IPoint> points = new List<IPoint>();
                            // The start point is always the first vertex, so the output holds at
                            // least that point even when the walk adds none.
                            points.Add(startPoint);
                            IPoint previousPoint = startPoint;
                            ISurfaceTriangle previousTriangle = triangle;
                           
                            bool addPoints = true;
                            // Each pass handles one triangle. A far point is placed in the
                            // gradeAngle direction, one unit beyond the triangle's MaximumLength,
                            // and GetIntersectionAlongLine on the current triangle turns it into
                            // the target. The target is lifted to the surface and checked against
                            // the grade, and then the walk moves into the neighbouring triangle.
                            while (addPoints == true)
                            {
                                // calculate a new point beyond the far side of the current triangle
                                IPoint newExtendedTargetPoint = SolsaTix.Modules.Math.PolarPoint(previousPoint, gradeAngle, previousTriangle.MaximumLength + 1);

                                // Make sure the new target point is on the surface
                                IPoint targetPoint = previousTriangle.GetIntersectionAlongLine(previousPoint, newExtendedTargetPoint);
                                
                                // catch for point that doesn't touch surface
                                try
                                {
                                    // If the elevation lookup fails, or the intersection came back
                                    // null, the outer catch keeps the points gathered so far and
                                    // ends the walk. The grade test that follows compares absolute
                                    // values. With Slope 0.05, a grade of 0.4 to the new point
                                    // gives 0.35 and passes, while a grade of 1.2 gives 1.15 and
                                    // stops the walk without adding the point. A grade flatter
                                    // than the target always passes.
                                    IPoint newTargetPoint = new SolsaTix.Objects.Point(targetPoint.X, targetPoint.Y, surface.ElevationAtLocation(targetPoint));

                                    // Check to see if the grade to the new point is close to the grade and slope provided.
                                    // If the new point is too far off, accept the previous point and exit the loop.
                                    if (System.Math.Abs(previousPoint.GetGradeToPoint(newTargetPoint)) - System.Math.Abs(_Settings.Slope) < 1)
                                    {
                                        // catch if not on surface
                                        try
                                        {
                                            // If finding the neighbour throws, the target point is
                                            // still added as the last vertex before the walk
                                            // stops.
                                            ISurfaceTriangle newTriangle = previousTriangle.GetNeighboringTriangle(newTargetPoint);
                                            // Do a GradeOut test to determine which angle to use in the next triangle
                                            gradeAngle = GradeSlopeAlongSurface.GetSlopeAngle(surface, newTriangle, newTriangle.CenterPoint, _Settings.Slope, initialDirectionIsPositive, negativeElevationChange);

                                            // Check to see if exceeds max length
                                            IPoint newPoint = null;
                                            // ControlCreationCheck judges the growing point list
                                            // against the limits in _Settings. On true the walk
                                            // advances into newTriangle; on false its out point
                                            // becomes the final vertex in place of newTargetPoint.
                                            if (GradeSlopeAlongSurface.ControlCreationCheck(_Settings, points, newTargetPoint, out newPoint) is true)
                                            {
                                                points.Add(newTargetPoint);
                                                previousPoint = newTargetPoint;
                                                previousTriangle = newTriangle;
                                            }
                                            else
                                            {
                                                points.Add(newPoint);
                                                addPoints = false;
                                            }
                                           
                                        }
                                        catch (Exception e)
                                        {
                                            AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectedPointNotOnSurface);
                                            points.Add(newTargetPoint);
                                            addPoints = false;
                                        }
                                    }
                                    else
                                        addPoints = false;
                                }
                                catch (Exception e)
                                {
                                    AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectedPointNotOnSurface);

                                    // exit the loop ony other points will be used.
                                    addPoints = false;

                                }
                            }

                            Point3dCollection polylinePoints = new Point3dCollection();
                            // Each IPoint is cast to SolsaTix.Objects.Point so that AsPoint3d can
                            // be read.
                            foreach (SolsaTix.Objects.Point item in points)
                            {
                                polylinePoints.Add(item.AsPoint3d);
                            }

                            ObjectId newObjectId = ObjectId.Null;
                            // OutputObjectType selects one of three creators. Any other value
                            // leaves newObjectId null, so no success message is printed.
                            if (_Settings.OutputObjectType == ObjectNames.FeatureLine)
                            {
                                // A site is used only when one is named and the name is not the
                                // localized not-assigned list entry; otherwise the feature line is
                                // created without a site.
                                if (string.IsNullOrEmpty(_Settings.FeatureLineSite) || _Settings.FeatureLineSite.Contains(CalviVex.Localization.UIStrings.ListItemNotAssigned))
                                {
                                    newObjectId = Civil3D.CreateFeatureLine(polylinePoints);
                                }
                                else
                                {
                                    newObjectId = Civil3D.CreateFeatureLine(polylinePoints, Civil3D.SiteIdByName(_Settings.FeatureLineSite));
                                }

                              
                                // Edit Feature Line Style if named
                                if (!String.IsNullOrEmpty(_Settings.FeatureLineStyle) && !_Settings.FeatureLineStyle.Contains(UIStrings.ListItemNotAssigned))
                                {
                                    // The style is set through a wrapper around the new feature
                                    // line. This is skipped when the style name is empty or is the
                                    // not-assigned entry.
                                    IFeatureLine featureLine = new SolsaTix.Objects.FeatureLine(newObjectId);
                                    featureLine.Style = new SolsaTix.Objects.Styles.FeatureLineStyle(Civil3D.Styles.FeatureLineStyleId(_Settings.FeatureLineStyle));

                                }


                            }
                            else if (_Settings.OutputObjectType == ObjectNames.Polyline2d)
                            {
                                newObjectId = AutoCAD.CreatePolyline(polylinePoints);
                            }
                            else if (_Settings.OutputObjectType == ObjectNames.Polyline3d)
                            {
                                newObjectId = AutoCAD.CreatePolyline3d(polylinePoints);
                            }

                            // An empty OutputLayer leaves the new object on whatever layer its
                            // creator used.
                            if (string.IsNullOrEmpty(_Settings.OutputLayer) == false)
                            {
                                AutoCAD.Layers.ChangeLayer(newObjectId, AutoCAD.Layers.LayerId(_Settings.OutputLayer));
                            }

                            AutoCAD.Graphics.ClearMarkers();
                            GradeSlopeAlongSurface.ClearGraphicObjects();
                            if (newObjectId != ObjectId.Null)
                            {
                                // Slope is multiplied by 100 for the message, so a stored 0.05
                                // prints as 5.
                                AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageGradeAlongSurfaceOutputCreated, _Settings.OutputObjectType, polylinePoints.Count, _Settings.Slope * 100));
                            }
                        }

                    }

                }
                else
                    AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNothingSelected);

                // Settings are written back only on paths that reach here, which are a
                // nothing-selected result or a finished trace. The early returns above skip the
                // save.
                settings.ReplaceSettings(_Settings);
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settings);
            }
            else
            {
                AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
            }
        }
    }
}
