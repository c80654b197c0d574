/*
 * Works out directions across a triangulated surface along which a path keeps a chosen grade,
 * draws marker graphics for those directions, and limits how far such a path may grow.
 * PromptForGrade and PromptForSlope turn user input into a grade fraction, which GetSlopeAngle
 * combines with a triangle's slope direction to give a main and an opposite heading. MainLeader
 * and SecondaryLeader draw those headings, and IsPickClosestToMainSlope later reads the stored
 * leaders to tell which one a pick favours. The three static collections are shared state, filled
 * by the drawing methods and emptied by ClearGraphicObjects. ControlCreationCheck decides whether
 * a new vertex may be added and where the path must stop.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using LorroRen.Interfaces;
using SolsaTix.Modules;
using SolsaTix.Objects;
using ZaldeRia.Settings;
using CalviVex.Modules;
using CalviVex.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Math = System.Math;
using ACColor = Autodesk.AutoCAD.Colors.Color;

namespace ZaldeRia.Modules
{
    internal static class GradeSlopeAlongSurface
    {
        /// <summary>
        /// Hold every Line made by Crosshairs, MainLeader and SecondaryLeader since the last
        /// ClearGraphicObjects; element 0 of the main and opposite collections is the leader shaft,
        /// which IsPickClosestToMainSlope depends on.
        /// </summary>
        private static DBObjectCollection _crosshairMarkers = new DBObjectCollection();
        private static DBObjectCollection _mainArrowMarkers = new DBObjectCollection();
        private static DBObjectCollection _oppArrowMarkers = new DBObjectCollection();

        internal static double GraphicLength
        {
            get
            {
                // The marker size scales with VIEWSIZE, so graphics keep about the same screen
                // size at any zoom; if the value is not a double the result stays NaN.
                var viewSize = Application.GetSystemVariable("VIEWSIZE");
                double graphicLength = double.NaN;

                if (viewSize.GetType() == typeof(double))
                {
                    graphicLength = (double)viewSize;
                }

                return graphicLength * .1;
            }
        }

        internal static double PromptForGrade(double defValue = double.NaN)
        {
            double rtnGrade = defValue;
            // The stored grade is a fraction, so the default is shown to the user as a percent,
            // for example 0.02 is offered as 2.
            if (!double.IsNaN(defValue))
            {
                rtnGrade = defValue * 100;
            }
            rtnGrade = SolsaTix.Modules.Selections.PromptForDouble(SolsaTix.Classes.AutoCAD.Active.Editor,
                PromptStrings.PromptGradeAlongSurfaceGrade, rtnGrade);
            if (!double.IsNaN(rtnGrade))
            {
                // The percent entered is turned back into a fraction, so an entry of 2 returns
                // 0.02; a NaN result skips the conversion and the message.
                rtnGrade /= 100;
                SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine +
                    string.Format(MessageStrings.MessageGradeAlongSurfaceGradeSetToValue, (rtnGrade * 100)));
            }

            return rtnGrade;
        }

        internal static double PromptForSlope(double defValue = double.NaN)
        {
            double rtnSlope = defValue;
            if (!double.IsNaN(defValue))
            {
                // The stored value is rise over run, while the user sees run over rise: a default
                // of 0.25 is offered as 4, and an entry of 4 returns 0.25.
                rtnSlope = 1 / defValue;
            }
            rtnSlope = SolsaTix.Modules.Selections.PromptForDouble(SolsaTix.Classes.AutoCAD.Active.Editor,
                PromptStrings.PromptGradeAlongSurfaceSlope, rtnSlope);
            if (!double.IsNaN(rtnSlope))
            {
                rtnSlope = 1 / rtnSlope;
                SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine +
                    string.Format(MessageStrings.MessageGradeAlongSurfaceSlopeSetToValue, (1 / rtnSlope)));
            }

            return rtnSlope;
        }

        internal static double GetDistanceAtInputGrade(IPoint pt, double inputGrade, bool upSlope)
        {
            // Only the fractional part of the elevation matters, for example Z = 102.3 gives 0.3,
            // the rise already made since the last whole unit.
            double interval = Math.Truncate(pt.Z);
            double targetElev = pt.Z - interval;
            double rawDistance = double.NaN;
            if (upSlope)
            {
                // Going up, the rise left to the next whole elevation is 1 - 0.3 = 0.7; at a grade
                // of 0.05 the run is 0.7 / 0.05 = 14.
                rawDistance = 1 - targetElev;
            }
            else
            {
                // Going down, the drop to the whole elevation below is 0.3, giving 6 at 0.05; a
                // point already on a whole elevation uses a full unit instead of zero.
                rawDistance = targetElev == 0 ? 1 : targetElev;
            }

            // Taking the absolute grade lets a negative grade from GetGradeToPoint give the same
            // positive run as its magnitude.
            return rawDistance / Math.Abs(inputGrade);
        }

        internal static double GetSlopeAngle(ISurface tinSurface, ISurfaceTriangle triangle, IPoint startPoint,
            double grade, bool up, bool oppose = false)
        {
            double rtnAngle = double.NaN;
            double triSlopeAngle = triangle.GetSlopeAngle(up);

            if (!double.IsNaN(triSlopeAngle))
            {
                // This is the run needed to reach the next whole elevation at the requested grade.
                double xyDistanceOnInputGrade = GetDistanceAtInputGrade(startPoint, grade, up);
                //POINT ON TRIANGLE FOR CALC GRADE
                IPoint triPt = startPoint.PolarPoint(triSlopeAngle, 0.1d);
                //POINT EVALUATED AGAINST GROUND SURFACE OF TIN
                try
                {
                    // The surface grade along the triangle's slope direction is sampled 0.1 units
                    // away from the start, so the height there comes from the surface and not from
                    // the start point.
                    double nElev = tinSurface.ElevationAtLocation(triPt);
                    triPt.Z = nElev;

                    double calcGrade = startPoint.GetGradeToPoint(triPt);
                    // Both runs cover the same rise, so their ratio equals requested grade over
                    // surface grade. For Z = 100.2 going up, the surface run at 0.10 is 0.8 / 0.10
                    // = 8 and the requested run at 0.05 is 16, so the ratio is 0.5 and the angle
                    // is acos(0.5), about 60 degrees off the slope direction.
                    double calcToRad = GetGradeAngle(
                        GetDistanceAtInputGrade(startPoint, calcGrade, up), xyDistanceOnInputGrade);
                    
                    rtnAngle = calcToRad + triSlopeAngle;

                    if (oppose)
                    {
                        // The opposite heading turns the same amount the other way from the slope
                        // direction; a zero or negative difference is moved into the positive
                        // range by adding a full turn in radians.
                        if ((triSlopeAngle - calcToRad) > 0)
                        {
                            rtnAngle = (triSlopeAngle - calcToRad);
                        }
                        else
                        {
                            rtnAngle = (6.28318531 + (triSlopeAngle - calcToRad));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the sampling or the calculation is logged and the angle
                    // stays NaN, and the leader methods then draw nothing.
                    Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(ex.Message, MELMEVEX_Logger.Enums.LogLevel.ERROR));
                }
            }

            return rtnAngle;
        }

        /// <summary>
        /// When the first leg is longer than the second, as when the requested grade is steeper
        /// than the surface, Math.Acos returns NaN and no heading exists.
        /// </summary>
        internal static double GetGradeAngle(double adjecentLegLength, double hypotnuseLegLength)
        {
            //IN RADIANS
            return Math.Acos(adjecentLegLength / hypotnuseLegLength);
        }

        internal static List<Drawable> Crosshairs(IPoint centerPoint)
        {
            List<Drawable> rtnDraws = new List<Drawable>();

            // The crosshair arms are a tenth of the leader length, or 1% of VIEWSIZE.
            double polarDis = GraphicLength * .1;
            ACColor xColor = ACColor.FromRgb(255, 0, 0);
            // An angle of 2π points the same way as 0, so the two arms run along X and Y through
            // the centre.
            IPoint posPt = centerPoint.PolarPoint((Math.PI * 2), polarDis);
            IPoint negPt = centerPoint.PolarPoint(Math.PI, polarDis);
            IPoint posPt1 = centerPoint.PolarPoint((Math.PI / 2), polarDis);
            IPoint negPt1 = centerPoint.PolarPoint((Math.PI * 1.5), polarDis);
            Line xLine = new Line((Point3d)(Point)posPt, (Point3d)(Point)negPt);
            Line yLine = new Line((Point3d)(Point)posPt1, (Point3d)(Point)negPt1);
            xLine.Color = xColor;
            yLine.Color = xColor;
            rtnDraws.Add(xLine);
            rtnDraws.Add(yLine);
            // The lines are kept in the shared collection as well as returned to the caller.
            _crosshairMarkers.Add(xLine);
            _crosshairMarkers.Add(yLine);
            return rtnDraws;
        }

        internal static List<Drawable> MainLeader(IPoint startPoint, double angle)
        {
            var rtnDraws = new List<Drawable>();
            double polarDis = GraphicLength;
            ACColor leaderColor = ACColor.FromRgb(0, 255, 0);
            if (!double.IsNaN(angle))
            {
                // The shaft runs from the start point along the heading for the full
                // GraphicLength, and its far end is the tip that IsPickClosestToMainSlope measures
                // to.
                IPoint mainPoint = startPoint.PolarPoint(angle, polarDis);
                Line mainLine = new Line((Point3d)(Point)startPoint, (Point3d)(Point)mainPoint);

                mainLine.Color = leaderColor;
                // The shaft must be added before the arrow strokes so that it sits at index 0.
                _mainArrowMarkers.Add(mainLine);
                rtnDraws.Add(mainLine);

                double mainLineAngle = SolsaTix.Modules.Math.AngleFromXAxis(mainPoint, startPoint);
                // The two arrow strokes leave the tip at 30% of the shaft length, offset either
                // side of the angle that AngleFromXAxis returns for the tip and start.
                IPoint arrow1 = mainPoint.PolarPoint(mainLineAngle + 50, polarDis * .30);
                Line arrow_line1 = new Line((Point3d)(Point)mainPoint, (Point3d)(Point)arrow1);

                arrow_line1.Color = leaderColor;
                _mainArrowMarkers.Add(arrow_line1);
                rtnDraws.Add(arrow_line1);

                IPoint arrow2 = mainPoint.PolarPoint(mainLineAngle - 50, polarDis * .30);
                Line arrow_line2 = new Line((Point3d)(Point)mainPoint, (Point3d)(Point)arrow2);

                arrow_line2.Color = leaderColor;
                _mainArrowMarkers.Add(arrow_line2);
                rtnDraws.Add(arrow_line2);
            }
            return rtnDraws;
        }

        internal static List<Drawable> SecondaryLeader(IPoint startPoint, double angle)
        {
            var rtnDraws = new List<Drawable>();

            double polarDis = GraphicLength;
            ACColor leaderColor = ACColor.FromRgb(0, 255, 0);
            if (!double.IsNaN(angle))
            {
                IPoint oppPt = startPoint.PolarPoint(angle, polarDis);
                Line oppLine = new Line((Point3d)(Point)startPoint, (Point3d)(Point)oppPt);

                oppLine.Color = leaderColor;
                // As with the main leader, the shaft goes in first so that index 0 of the opposite
                // collection is this line.
                _oppArrowMarkers.Add(oppLine);
                rtnDraws.Add(oppLine);

                double oppLineAngle = SolsaTix.Modules.Math.AngleFromXAxis(oppPt, startPoint);
                IPoint arrow1 = oppPt.PolarPoint(oppLineAngle + 50, polarDis * .30);
                Line arrow_line1 = new Line((Point3d)(Point)oppPt, (Point3d)(Point)arrow1);

                arrow_line1.Color = leaderColor;
                _oppArrowMarkers.Add(arrow_line1);
                rtnDraws.Add(arrow_line1);

                IPoint arrow2 = oppPt.PolarPoint(oppLineAngle - 50, polarDis * .30);
                Line arrow_line2 = new Line((Point3d)(Point)oppPt, (Point3d)(Point)arrow2);

                arrow_line2.Color = leaderColor;
                _oppArrowMarkers.Add(arrow_line2);
                rtnDraws.Add(arrow_line2);
            }
            return rtnDraws;
        }

        internal static void ClearGraphicObjects()
        {
            // The collections are replaced, not emptied in place; because index 0 is the first
            // line added since the last clear, this must run before new leaders are drawn, or the
            // pick test measures against old leaders.
            _crosshairMarkers = new DBObjectCollection();
            _mainArrowMarkers = new DBObjectCollection();
            _oppArrowMarkers = new DBObjectCollection();
        }

        internal static bool IsPickClosestToMainSlope(IPoint pickedPoint)
        {
            bool rtnIsMain = false;

            // With no leaders of either kind stored, the result is false.
            if (_mainArrowMarkers != null &&
                _mainArrowMarkers.Count > 0 &&
                _oppArrowMarkers != null &&
                _oppArrowMarkers.Count > 0)
            {
                var mainLine = _mainArrowMarkers[0] as Line;
                var oppLine = _oppArrowMarkers[0] as Line;

                var mainDistance = pickedPoint.GetDistanceToPoint(new Point(mainLine.EndPoint), true);
                var oppDistance = pickedPoint.GetDistanceToPoint(new Point(oppLine.EndPoint), true);

                // A tie in distance counts as the opposite leader.
                if (mainDistance < oppDistance)
                {
                    rtnIsMain = true;
                }
            }

            return rtnIsMain;
        }

        internal static bool ControlCreationCheck(SettingsGradeSlopeAlongSurface settings,
            List<IPoint> points, IPoint lastPoint, out IPoint pointToUse)
        {
            var cont = true;
            pointToUse = null;
            IPoint localPointToUse = null;

            //MAXIMUM VERTICES CHECK ///
            if (settings.UseMaxVertices)
            {
                // The check uses equality only: with MaximumVertices of 10 and 9 points already
                // placed, lastPoint becomes the final, tenth vertex.
                if (points.Count == (settings.MaximumVertices - 1))
                {
                    localPointToUse = lastPoint;
                    SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageMaximumVerticesExit);
                    cont = false;
                }
            }

            //MAX LENGTH CHECK ///
            if (cont)
            {
                if (settings.UseMaxLength)
                {
                    SolsaTix.Classes.AutoCAD.UsingTransactionAbort(
                       SolsaTix.Classes.AutoCAD.Active.Database,
                       tr =>
                       {
                           var btr = SolsaTix.Classes.AutoCAD.ModelSpace(
                               null, OpenMode.ForWrite);

                           // A 3D polyline through the placed points and then lastPoint is built
                           // only to measure the path length along its vertices.
                           var poly = new Polyline3d();
                           poly.SetDatabaseDefaults();
                           btr.AppendEntity(poly);
                           tr.AddNewlyCreatedDBObject(poly, true);

                           //PLACE POINT ON POLYLINE
                           foreach (var pt in points)
                           {
                               var v = new PolylineVertex3d(((Point)pt).AsPoint3d);
                               poly.AppendVertex(v);
                               tr.AddNewlyCreatedDBObject(v, true);
                           }
                           var lastV = new PolylineVertex3d(((Point)lastPoint).AsPoint3d);
                           poly.AppendVertex(lastV);
                           tr.AddNewlyCreatedDBObject(lastV, true);

                           if (poly.Length >= settings.MaximumLength)
                           {
                               // The path is clipped at exactly MaximumLength: with 95 units
                               // placed and a last leg of 10, the end point is 5 units into that
                               // leg.
                               localPointToUse = new Point(poly.GetPointAtDist(settings.MaximumLength));
                               SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageMaximumLengthExit);
                               cont = false;
                           }
                       });
                }
            }

            //MAX ELEVATION_CHANGE //
            if (cont)
            {
                if (settings.UseMaxElevChange)
                {
                    // Only the placed points are counted here, not lastPoint, and an empty list
                    // makes the LINQ Max call throw, so at least one point is needed when this
                    // check is on.
                    var elevDifference = points.Max(x => x.Z) - points.Min(y => y.Z);
                    if (elevDifference >= Math.Abs(settings.MaximumElevationChange))
                    {
                        SolsaTix.Classes.AutoCAD.UsingTransactionAbort(
                       SolsaTix.Classes.AutoCAD.Active.Database,
                       tr =>
                       {
                           var btr = SolsaTix.Classes.AutoCAD.ModelSpace(
                               null, OpenMode.ForWrite);

                           var poly = new Polyline3d();
                           poly.SetDatabaseDefaults();
                           btr.AppendEntity(poly);
                           tr.AddNewlyCreatedDBObject(poly, true);

                           //PLACE POINT ON POLYLINE
                           foreach (var pt in points)
                           {
                               var v = new PolylineVertex3d(((Point)pt).AsPoint3d);
                               poly.AppendVertex(v);
                               tr.AddNewlyCreatedDBObject(v, true);
                           }
                           var lastV = new PolylineVertex3d(((Point)lastPoint).AsPoint3d);
                           poly.AppendVertex(lastV);
                           tr.AddNewlyCreatedDBObject(lastV, true);

                           // The stop point uses the average slope of the whole path: an elevation
                           // change of 6 over 120 units gives 0.05, and a limit of 5 gives a
                           // distance of 100. Because the change is at least the limit, the
                           // distance never passes the polyline length.
                           var slope = elevDifference / poly.Length;
                           var dist = Math.Abs(settings.MaximumElevationChange) / slope;
                           localPointToUse = new Point(poly.GetPointAtDist(dist));
                       });
                        SolsaTix.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageMaximumElevationExit);
                        cont = false;
                    }
                }
            }

            // If no limit set a clipped point, lastPoint is used as given; the return value is
            // false as soon as any limit ends the path.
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
