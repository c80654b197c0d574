/*
 * Works out and previews a plan direction across a TIN surface for a chosen grade, and decides
 * when a traced run of points must stop. PromptForGrade and PromptForSlope turn user input into a
 * rise-over-run ratio. GetSlopeAngle combines a triangle's slope direction with that ratio into an
 * angle, using GetDistanceAtInputGrade and GetGradeAngle. Crosshairs, MainLeader and
 * SecondaryLeader build red and green lines sized from the current view and record them in static
 * collections. IsPickClosestToMainSlope reads those collections and ClearGraphicObjects resets
 * them. ControlCreationCheck applies the vertex, length and elevation-change limits from settings
 * and chooses the end point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroRen.Interfaces;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using System.Security.Policy;
using static SolsaTix.Modules.Math;

namespace ZaldeRia.Modules
{
    /// <summary>
    /// Static and stateful: the three marker collections persist between calls until
    /// ClearGraphicObjects replaces them.
    /// </summary>
    internal static class GradeSlopeAlongSurface
    {
        /// <summary>
        /// Collects every crosshair line built by Crosshairs since the last ClearGraphicObjects
        /// call.
        /// </summary>
        private static DBObjectCollection _crosshairMarkers = new DBObjectCollection();
        /// <summary>
        /// MainLeader adds its shaft first, then the two arrowhead strokes;
        /// IsPickClosestToMainSlope relies on element 0 being the shaft.
        /// </summary>
        private static DBObjectCollection _mainArrowMarkers = new DBObjectCollection();
        /// <summary>
        /// Same layout as _mainArrowMarkers, filled by SecondaryLeader.
        /// </summary>
        private static DBObjectCollection _oppArrowMarkers = new DBObjectCollection();

        /// <summary>
        /// Base size for the preview graphics: one tenth of AutoCAD's VIEWSIZE (the view height in
        /// drawing units), so arrows scale with zoom. For example, a view size of 200 gives 20.
        /// </summary>
        internal static double GraphicLength
        {
            get
            {
                object sysVar = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWSIZE");
                double viewSize = double.NaN;
                // If the system variable does not come back as a double, viewSize stays NaN, so
                // the returned length is NaN as well.
                if (sysVar.GetType() == typeof(double))
                {
                    viewSize = (double)sysVar;
                }
                return viewSize * 0.1;
            }
        }
        
        /// <summary>
        /// Prompts the user for a grade value in percent and returns its value as a ratio.
        /// </summary>
        internal static double PromptForGrade(double defValue = double.NaN)
        {
            double output = defValue;
            // The default is a ratio; it is shown to the user as a percent, so 0.02 appears as 2.
            if (!double.IsNaN(defValue))
                output *= 100;

            output = SolsaTix.Modules.Selections.PromptForDouble(SolsaTix.Classes.AutoCAD.Active.Editor, CalviVex.Localization.PromptStrings.PromptGradeAlongSurfaceGrade, output);

            // Only a real number is converted back, so entering 5 returns 0.05. A NaN result is
            // passed through unchanged, and no message is written for it.
            if (!double.IsNaN(output))
            {
                output /= 100;
                SolsaTix.Classes.AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format(CalviVex.Localization.MessageStrings.MessageGradeAlongSurfaceGradeSetToValue, output * 100));
            }

            return output;
        }

        /// <summary>
        /// Prompts the user for the delta elevation over grade distance and returns its value as a ratio
        /// </summary>
        internal static double PromptForSlope(double defValue = double.NaN)
        {
            double output = defValue;
            // The slope is prompted as run per unit of rise, the reciprocal of the stored ratio,
            // so a default of 0.25 is shown as 4.
            if (!double.IsNaN(defValue))
                output = 1 / defValue;

            output = SolsaTix.Modules.Selections.PromptForDouble(SolsaTix.Classes.AutoCAD.Active.Editor, CalviVex.Localization.PromptStrings.PromptGradeAlongSurfaceSlope, output);

            if (!double.IsNaN(output))
            {
                // Converts back to rise over run, so entering 4 returns 0.25. An entry of 0 gives
                // positive infinity here.
                output = 1 / output;
                SolsaTix.Classes.AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format(CalviVex.Localization.MessageStrings.MessageGradeAlongSurfaceSlopeSetToValue, 1 / output));
            }

            return output;
        }

        /// <summary>
        /// Returns the horizontal run needed to climb or fall from pt's elevation to the next
        /// whole-unit elevation at inputGrade.
        /// </summary>
        internal static double GetDistanceAtInputGrade(IPoint pt, double inputGrade, bool upSlope)
        {
            double output = double.NaN;

            // Obtain the decimal value of the Z
            double wholeNumber = pt.Z;
            double truncated = System.Math.Truncate(wholeNumber); // Truncated whole number portion of elevation
            // Fractional part of the elevation. For Z = 102.3, Truncate gives 102 and eleOffset is
            // 0.3. Truncate rounds toward zero, so Z = -2.3 gives -0.3.
            double eleOffset = wholeNumber - truncated; // Remaining decimal portion of the elevation measure

            double adjecentLeg = double.NaN;
            // Going up, the rise needed is what remains to the next whole unit (102.3 needs 0.7).
            // Going down, it is the fraction itself (0.3). An exact whole elevation uses a full
            // unit of 1, so the rise is never zero.
            if (upSlope)
                adjecentLeg = 1 - eleOffset;
            else
                adjecentLeg = eleOffset == 0 ? 1 : eleOffset;

            // Calc hypotenuse
            output = adjecentLeg / System.Math.Abs(inputGrade);

            return output;
        }

        /// <summary>
        /// Returns NaN when the triangle reports no slope direction or when the surface lookup
        /// throws. When oppose is set, the grade angle is turned the other way from the steepest
        /// direction.
        /// </summary>
        internal static double GetSlopeAngle(ISurface tinSurface, ISurfaceTriangle triangle, IPoint startPoint, double grade, bool up, bool oppose = false)
        {
            double output = double.NaN;
            // Direction of steepest slope across the triangle, up or down as requested.
            double slopePrimaryAngle = triangle.GetSlopeAngle(up); // This is the angle of the triangle slope direction
            if (!double.IsNaN(slopePrimaryAngle)) // Only do if we returned a value (triangle is sloping)
            {
                // Get the distance of the hypotnuse at the input grade
                double legBasedOnInputGrade = GetDistanceAtInputGrade(startPoint, grade, up);
                
                // Get 0.1 unit projection at angle
                IPoint onFootPoint = startPoint.PolarPoint(slopePrimaryAngle, 0.100);

                try
                {
                    // Obtain the elevation of that point
                    double elev = tinSurface.ElevationAtLocation(onFootPoint);
                    onFootPoint.Z = elev;

                    // Get the grade between start and this point
                    double footGrade = startPoint.GetGradeToPoint(onFootPoint);

                    // Get the distance of the hypotnuse at the grade
                    double legBasedOnCalcGrade = GetDistanceAtInputGrade(startPoint, footGrade, up);

                    // Now get the angle based on those hypotnuses
                    double gradeAngle = GetGradeAngle(legBasedOnCalcGrade, legBasedOnInputGrade);

                    // Add this angle to the slope angle
                    output = gradeAngle + slopePrimaryAngle;

                    // The opposite solution lies on the other side of the steepest direction,
                    // which gives the second leader.
                    if (oppose)
                    {
                        // When the difference is not positive, a full turn (2π) is added so the
                        // result stays positive. For example, a slope angle of 0.5 and a grade
                        // angle of 1.0 give about 5.78.
                        if (slopePrimaryAngle - gradeAngle > 0)
                        {
                            output = slopePrimaryAngle - gradeAngle;
                        }
                        else
                        {
                            output = 6.28318531 + (slopePrimaryAngle - gradeAngle);
                        }
                    }

                }
                catch (System.Exception e)
                {

                    // A failed elevation lookup is logged, and output stays NaN for the caller.
                    CalviVex.Modules.Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(e.Message, MELMEVEX_Logger.Enums.LogLevel.Error));
                }
            }


            return output;
        }

        /// <summary>
        /// Plan angle between the steepest direction and the run whose rise over run equals the
        /// requested grade. The result is the arccosine of adjacent over hypotenuse.
        /// </summary>
        internal static double GetGradeAngle(double adjecentLegLength, double hypotnuseLegLength)
        {
            // This is assuming the adjecentLeg is the adjecent angle of a right triangle, the other angle is the grade angle
            return System.Math.Acos(adjecentLegLength / hypotnuseLegLength);
        }

        internal static List<Drawable> Crosshairs(IPoint centerPoint)
        {
            var output = new List<Drawable>();
            // The arms are 1% of the view size, because GraphicLength is already 10% of it.
            double length = GraphicLength * 0.1;

            var crossColor = Autodesk.AutoCAD.Colors.Color.FromRgb(255, 0, 0);
            // Adding 2π does not change the direction, so endPoint1 and endPoint2 form the
            // east-west arm.
            IPoint endPoint1 = centerPoint.PolarPoint(0 * (System.Math.PI / 180) + (360 * (System.Math.PI / 180)), length);
            IPoint endPoint2 = centerPoint.PolarPoint(180 * (System.Math.PI / 180), length);
            IPoint endPoint3 = centerPoint.PolarPoint(90 * (System.Math.PI / 180), length);
            IPoint endPoint4 = centerPoint.PolarPoint(270 * (System.Math.PI / 180), length);

            Line ew = new Line((Point3d)(SolsaTix.Objects.Point)endPoint1, (Point3d)(SolsaTix.Objects.Point)endPoint2);
            Line ns = new Line((Point3d)(SolsaTix.Objects.Point)endPoint3, (Point3d)(SolsaTix.Objects.Point)endPoint4);

            ew.Color = crossColor;
            ns.Color = crossColor;

            output.Add(ew);
            output.Add(ns);

            _crosshairMarkers.Add(ew);
            _crosshairMarkers.Add(ns);

            return output;
        }

        /// <summary>
        /// Builds a green arrow of length GraphicLength from startPoint along angle. A NaN angle
        /// yields an empty list and records nothing.
        /// </summary>
        internal static List<Drawable> MainLeader(IPoint startPoint, double angle)
        {
            var output = new List<Drawable>();
            double length = GraphicLength;

            var lineColor = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 255, 0);
            if (!double.IsNaN(angle))
            {
                IPoint endPoint = startPoint.PolarPoint(angle, length);
                Line main = new Line((Point3d)(SolsaTix.Objects.Point)startPoint, (Point3d)(SolsaTix.Objects.Point)endPoint);
                main.Color = lineColor;

                _mainArrowMarkers.Add(main);
                output.Add(main);

                // The arrowhead strokes are 30% of the shaft length. They are drawn from the tip
                // at ±50 from the angle that AngleFromXAxis returns for the tip and start point.
                double lineAngle = SolsaTix.Modules.Math.AngleFromXAxis(endPoint, startPoint);
                IPoint arrPt1 = endPoint.PolarPoint(lineAngle + 50, length * 0.3);
                Line arrow1 = new Line((Point3d)(SolsaTix.Objects.Point)endPoint, (Point3d)(SolsaTix.Objects.Point)arrPt1);
                arrow1.Color = lineColor;

                _mainArrowMarkers.Add(arrow1);
                output.Add(arrow1);

                IPoint arrPt2 = endPoint.PolarPoint(lineAngle - 50, length * 0.3);
                Line arrow2 = new Line((Point3d)(SolsaTix.Objects.Point)endPoint, (Point3d)(SolsaTix.Objects.Point)arrPt2);
                arrow2.Color = lineColor;

                _mainArrowMarkers.Add(arrow2);
                output.Add(arrow2);
            }

            return output;
        }

        /// <summary>
        /// Identical to MainLeader, but its lines go into _oppArrowMarkers so the two leaders can
        /// be told apart.
        /// </summary>
        internal static List<Drawable> SecondaryLeader(IPoint startPoint, double angle)
        {
            var output = new List<Drawable>();
            double length = GraphicLength;

            var lineColor = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 255, 0);
            if (!double.IsNaN(angle))
            {

                IPoint endPoint = startPoint.PolarPoint(angle, length);
                Line main = new Line((Point3d)(SolsaTix.Objects.Point)startPoint, (Point3d)(SolsaTix.Objects.Point)endPoint);
                main.Color = lineColor;

                _oppArrowMarkers.Add(main);
                output.Add(main);

                double lineAngle = SolsaTix.Modules.Math.AngleFromXAxis(endPoint, startPoint);
                IPoint arrPt1 = endPoint.PolarPoint(lineAngle + 50, length * 0.3);
                Line arrow1 = new Line((Point3d)(SolsaTix.Objects.Point)endPoint, (Point3d)(SolsaTix.Objects.Point)arrPt1);
                arrow1.Color = lineColor;

                _oppArrowMarkers.Add(arrow1);
                output.Add(arrow1);

                IPoint arrPt2 = endPoint.PolarPoint(lineAngle - 50, length * 0.3);
                Line arrow2 = new Line((Point3d)(SolsaTix.Objects.Point)endPoint, (Point3d)(SolsaTix.Objects.Point)arrPt2);
                arrow2.Color = lineColor;

                _oppArrowMarkers.Add(arrow2);
                output.Add(arrow2);
            }

            return output;
        }

        /// <summary>
        /// Replaces the collections instead of emptying them, so earlier lists held by callers keep
        /// their lines.
        /// </summary>
        internal static void ClearGraphicObjects()
        {
            _crosshairMarkers = new DBObjectCollection();
            _mainArrowMarkers = new DBObjectCollection();
            _oppArrowMarkers = new DBObjectCollection();
        }

        /// <summary>
        /// Returns true only when both leaders exist and the pick is strictly nearer the main
        /// shaft's tip than the opposite shaft's tip. A tie or a missing leader gives false.
        /// </summary>
        internal static bool IsPickClosestToMainSlope(IPoint pickedPoint)
        {
            bool output = false;

            if (_mainArrowMarkers != null && _mainArrowMarkers.Count > 0 && _oppArrowMarkers != null && _oppArrowMarkers.Count > 0)
            {
                Line mainLine = _mainArrowMarkers[0] as Line;
                Line oppLine = _oppArrowMarkers[0] as Line;

                var pt = new SolsaTix.Objects.Point(mainLine.EndPoint);
                var pt2 = new SolsaTix.Objects.Point(oppLine.EndPoint);

                double distanceTo = pickedPoint.GetDistanceToPoint(pt, true);
                double distanceTo_Opp = pickedPoint.GetDistanceToPoint(pt2, true);
                if (distanceTo < distanceTo_Opp)
                {
                    output = true;
                }
            }

            return output;
        }

        /// <summary>
        /// Runs three limit checks in order, and each one runs only if the earlier ones did not
        /// stop. A false return means stop. pointToUse is the trimmed end point when a limit set
        /// one, otherwise lastPoint.
        /// </summary>
        internal static bool ControlCreationCheck(Settings.SettingsGradeSlopeAlongSurface settings, List<IPoint> points, IPoint lastPoint, out IPoint pointToUse)
        {
            bool cont = true;
            pointToUse = null;
            IPoint localPointToUse = null;

            if (settings.UseMaxVertices)
            {
                // With MaximumVertices = 10, the check fires once 9 points are collected, and
                // lastPoint becomes the tenth vertex.
                if (points.Count == (settings.MaximumVertices - 1))
                {
                    localPointToUse = lastPoint;

                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(System.Environment.NewLine + CalviVex.Localization.MessageStrings.MessageMaximumVerticesExit);
                    cont = false;
                }
            }

            if (cont)
            {
                if (settings.UseMaxLength)
                {
                    // Builds a temporary 3D polyline through the points plus lastPoint, so its
                    // Length and GetPointAtDist can be used.
                    SolsaTix.Classes.AutoCAD.UsingTransactionAbort(SolsaTix.Classes.AutoCAD.Active.Database, tr =>
                    {
                        BlockTableRecord blockTableRecord = SolsaTix.Classes.AutoCAD.ModelSpace(null, OpenMode.ForWrite);

                        Polyline3d selectedGroup = new Polyline3d();
                        selectedGroup.SetDatabaseDefaults();
                        // The polyline is added to model space and the transaction before any
                        // vertex is appended to it.
                        blockTableRecord.AppendEntity(selectedGroup);
                        tr.AddNewlyCreatedDBObject(selectedGroup, true);
                        foreach (IPoint point in points)
                        {
                            var newLazyPoint = new PolylineVertex3d(((SolsaTix.Objects.Point)point).AsPoint3d);
                            selectedGroup.AppendVertex(newLazyPoint);
                            tr.AddNewlyCreatedDBObject(newLazyPoint, true);
                        }
                        var newLP = new PolylineVertex3d(((SolsaTix.Objects.Point)lastPoint).AsPoint3d);
                        selectedGroup.AppendVertex(newLP);
                        tr.AddNewlyCreatedDBObject(newLP, true);

                        // If the run with lastPoint reaches the limit, the end is cut back to
                        // exactly MaximumLength along the path. For example, a 53-unit path with a
                        // 50-unit limit ends at the 50-unit point.
                        if (selectedGroup.Length >= settings.MaximumLength)
                        {
                            localPointToUse = new SolsaTix.Objects.Point(selectedGroup.GetPointAtDist(settings.MaximumLength));

                            SolsaTix.Classes.AutoCAD.Active.WriteMessage(System.Environment.NewLine + CalviVex.Localization.MessageStrings.MessageMaximumLengthExit);
                            cont = false;
                        }
                    });
                }
            }

            if(cont)
            {
                if (settings.UseMaxElevChange)
                {
                    // Measures the range from the collected points only; lastPoint is not
                    // included. An empty points list makes Max throw InvalidOperationException.
                    var elevDifference = points.Max(x => x.Z) - points.Min(y => y.Z);
                    if (elevDifference >= System.Math.Abs(settings.MaximumElevationChange))
                    {
                        SolsaTix.Classes.AutoCAD.UsingTransactionAbort(SolsaTix.Classes.AutoCAD.Active.Database, tr =>
                        {
                            BlockTableRecord blockTableRecord = SolsaTix.Classes.AutoCAD.ModelSpace(null, OpenMode.ForWrite);

                            Polyline3d selectedGroup = new Polyline3d();
                            selectedGroup.SetDatabaseDefaults();
                            blockTableRecord.AppendEntity(selectedGroup);
                            tr.AddNewlyCreatedDBObject(selectedGroup, true);
                            foreach (IPoint point in points)
                            {
                                var newLazyPoint = new PolylineVertex3d(((SolsaTix.Objects.Point)point).AsPoint3d);
                                selectedGroup.AppendVertex(newLazyPoint);
                                tr.AddNewlyCreatedDBObject(newLazyPoint, true);
                            }
                            var newLP = new PolylineVertex3d(((SolsaTix.Objects.Point)lastPoint).AsPoint3d);
                            selectedGroup.AppendVertex(newLP);
                            tr.AddNewlyCreatedDBObject(newLP, true);

                            // Treats the rise as spread evenly along the whole path, including
                            // lastPoint. For example, a range of 6 over 30 units gives 0.2, and a
                            // limit of 5 needs 25 units along the path.
                            var slope = elevDifference / selectedGroup.Length;
                            var distNeeded = System.Math.Abs(settings.MaximumElevationChange) / slope;

                            localPointToUse = new SolsaTix.Objects.Point(selectedGroup.GetPointAtDist(distNeeded));
                        });

                        SolsaTix.Classes.AutoCAD.Active.WriteMessage(System.Environment.NewLine + CalviVex.Localization.MessageStrings.MessageMaximumElevationExit);
                        cont = false;
                    }
                }
            }

            // A limit that did not produce a trimmed point falls back to lastPoint, whether or not
            // the run continues.
            if(localPointToUse != null)
            {
                pointToUse = localPointToUse;
            }
            else
            {
                pointToUse = lastPoint;
            }

            return cont;
        }
    }
}
