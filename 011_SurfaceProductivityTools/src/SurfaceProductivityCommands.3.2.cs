/*
 * Draws a short 3D polyline across an alignment, at a station picked in a profile view. The user
 * selects a profile view, enters a line length and then picks a point in the view. Inside a
 * transaction, the point is converted to a station and elevation, and the view's alignment gives
 * plan positions on the centreline and at half the length to each side. A pick whose station or
 * offset points cannot be located asks for a new point. The three points share the picked
 * elevation and form the polyline, which is zoomed to once created.
 */
using System;
using SolsaTix.Classes;
using SolsaTix.Modules;
using CalviVex.Localization;
using CalviVex.Modules;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using LorroRen.Core;
using static SolsaTix.Classes.AutoCAD;

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands
    {
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptDrawPlanLineFromProfile")]
        public static void DrawPlanLineFromProfileCommand()
        {
            // Nothing is prompted if the license check fails.
            if (!CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            CalviVex.Modules.Globals.Application.Logger.CreateLog();
            bool? from3D = false;
            Point3d pickPoint = new Point3d();
            ObjectId profViewId = Selections.PromptForEntityByType<ProfileView>(Active.Editor, 
                CalviVex.Localization.PromptStrings.PromptSelectProfileView, out pickPoint, out from3D);

            // A null id means no profile view was selected, so the command ends before asking for
            // a length.
            if (profViewId == ObjectId.Null)
            {
                Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                return;
            }

            // The length has no default here. If the user does not enter one, lineLength is
            // NaN and the command ends.
            double lineLength = Selections.PromptForDouble(Active.Editor,
                PromptStrings.PromptEnterLineLength, double.NaN);
            if (double.IsNaN(lineLength))
            {
                Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                return;
            }


            // All database reads and the polyline creation run inside the transaction passed to
            // this lambda.
            AutoCAD.UsingTransactionCommit(Active.Database,
                (tr) =>
                {
                    Point3d pickStationElevationPoint;
                    ProfileView pv;
                    double stationPoint, elevationPoint;

                    Alignment align;
                    double eastingPoint, northingPoint;
                    double eastingPoint1, northingPoint1;
                    double eastingPoint2, northingPoint2;
                    bool isCanceled;
                    // Repeats until the view and the alignment can locate all three positions;
                    // each failure writes a message and asks for another point.
                    while (true)
                    {
                        pickStationElevationPoint = Selections.PromptForPoint(Active.Editor, PromptStrings.PromptSelectPointInProfileView, out isCanceled);
                        // A result equal to the origin ends the command; isCanceled is not
                        // consulted, so a real pick exactly at 0,0,0 ends it as well.
                        if (pickStationElevationPoint == Point3d.Origin)
                        {
                            Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                            return;
                        }
                        pv = tr.GetObject(profViewId, OpenMode.ForRead) as ProfileView;
                        stationPoint = 0; elevationPoint = 0;

                        try
                        {
                            // Converts the pick's drawing X,Y into the view's station and
                            // elevation; a pick outside the view's stationing throws, and the loop
                            // asks again.
                            pv.FindStationAndElevationAtXY(pickStationElevationPoint.X, pickStationElevationPoint.Y,
                                               ref stationPoint, ref elevationPoint);
                        }
                        catch (Autodesk.Civil.PointNotOnEntityException)
                        {
                            Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorPointInProfileViewStationing);
                            continue;
                        }

                        // The alignment is taken from the profile view, so the station is located
                        // on the alignment the view was drawn for.
                        align = tr.GetObject(pv.AlignmentId, OpenMode.ForRead) as Alignment;
                        eastingPoint = 0; northingPoint = 0;
                        eastingPoint1 = 0; northingPoint1 = 0;
                        eastingPoint2 = 0; northingPoint2 = 0;
                        try
                        {
                            // An offset of 0 gives the centreline point at the picked station.
                            align.PointLocation(stationPoint, 0, ref eastingPoint, ref northingPoint);
                        }
                        catch (Autodesk.Civil.PointNotOnEntityException)
                        {
                            Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorPointInAlignmentStationing);
                            continue;
                        }

                        try
                        {
                            // Positive and negative half-lengths put the ends on opposite sides
                            // along the same offset direction. For example, length 20 gives
                            // offsets 10 and -10, so the line spans 20 in plan. If either end
                            // cannot be located, the pick is rejected.
                            align.PointLocation(stationPoint, lineLength / 2, ref eastingPoint1, ref northingPoint1);
                        }
                        catch (Autodesk.Civil.PointNotOnEntityException)
                        {
                            Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorPointInAlignmentStationing);
                            continue;
                        }

                        try
                        {
                            align.PointLocation(stationPoint, lineLength / 2 * -1, ref eastingPoint2, ref northingPoint2);
                        }
                        catch (Autodesk.Civil.PointNotOnEntityException)
                        {
                            Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorPointInAlignmentStationing);
                            continue;
                        }

                        break;
                    }

                    Point3dCollection points = new Point3dCollection();
                    // Points are ordered negative offset, centreline, positive offset so the
                    // polyline runs straight through the centre. All three take the elevation read
                    // from the profile view, so the line is level at that height.
                    points.Add(new Point3d(eastingPoint2, northingPoint2, elevationPoint));
                    points.Add(new Point3d(eastingPoint, northingPoint, elevationPoint));
                    points.Add(new Point3d(eastingPoint1, northingPoint1, elevationPoint));

                    ObjectId polyId = AutoCAD.CreatePolyline3d(points);

                    // A null id from CreatePolyline3d is reported as a failure, and no zoom is
                    // done.
                    if (polyId != ObjectId.Null)
                    {
                        Active.WriteMessage(Environment.NewLine + MessageStrings.MessageLineFromPVAdded);
                        Active.ZoomToEntity(polyId);
                    }
                    else
                    {
                        Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorLineFromProfileViewNotMade);
                    }
                 });
 
        }

    }
}
