/*
 * Turns a Civil 3D profile between two stations into a polyline drawn in a profile view's
 * coordinates, and answers questions about profile names. TraceProfile clamps the requested
 * stations to the profile and, when needed, snaps them to nearby PVI stations. It then finds the
 * PVIs that bracket the range and converts the start point, the PVIs in between and the end point
 * into view XY. Those points go to AutoCAD.CreatePolyline inside a committed transaction, and four
 * flags report which adjustments were made. GetName reads one profile's name in an aborted
 * transaction, and DoesProfileNameExist walks each alignment's profiles, counting names that begin
 * with a given text.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using CalviVex.Modules;
using MELMEVEX_Logger;

namespace SolsaTix.Classes;

public static partial class Civil3D
{
    public static class Profile
    {
        /// <summary>
        /// Returns the new polyline's id. adjustmentMethods holds four flags: [0] the start was
        /// clamped up to the profile's starting station; [1] the start was snapped to a PVI station
        /// after a failed view lookup; [2] the end was clamped down to the profile's ending
        /// station; [3] the end was snapped the same way. The station arguments are value
        /// parameters, so the caller's values never change.
        /// </summary>
        public static ObjectId TraceProfile(ObjectId profileId,
        ObjectId profileViewId, double startStation, double endStation, out bool[] adjustmentMethods)
        {
            // Stays ObjectId.Null unless the lambda reaches the CreatePolyline step.
            ObjectId retVal = ObjectId.Null;
            Database db = profileId.Database;
            // The flags live in a local array and are copied to the out parameter after the
            // transaction, because a lambda cannot capture an out parameter.
            bool[] adjustMethods = new bool[4];

            AutoCAD.UsingTransactionCommit(db, tr =>
            {
                Autodesk.Civil.DatabaseServices.Profile prof = tr.GetObject(profileId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Profile;

                Autodesk.Civil.DatabaseServices.ProfileView proView = tr.GetObject(profileViewId,
                OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.ProfileView;

                // A value of -1 here means "not found yet".
                int start = -1; int end = -1;

                // Requests beyond the profile's ends are pulled back to them, so ElevationAt is
                // asked only about stations the profile covers.
                if (startStation < prof.StartingStation)
                {
                    startStation = prof.StartingStation;
                    adjustMethods[0] = true;
                }

                if (endStation > prof.EndingStation)
                {
                    endStation = prof.EndingStation;
                    adjustMethods[2] = true;
                }

                // start becomes the index just before the first PVI at or past startStation, and
                // end becomes the index of the first PVI at or past endStation, so PVIs start..end
                // bracket the range. With PVIs at 0, 100, 200 and 300 and stations 150 and 250,
                // i=2 gives start=1 and i=3 gives end=3. The -1 tests keep only the first hit.
                for (int i = 0; i < prof.PVIs.Count; i++)
                {
                    if (prof.PVIs[i].Station >= startStation & start == -1)
                    {
                        start = i - 1;
                    }

                    if (prof.PVIs[i].Station >= endStation & end == -1)
                    {
                        end = i;
                    }
                }

                double xPos = double.NaN;
                double yPos = double.NaN;

                double xPos1 = double.NaN;
                double yPos1 = double.NaN;

                // This conversion acts as a probe: its XY result is not used for the polyline, and
                // whether it throws is all that decides if startStation must move.
                try
                {
                    proView.FindXYAtStationAndElevation(startStation,
                    prof.ElevationAt(startStation), ref xPos, ref yPos);
                }
                catch (System.Exception startEx)
                {
                    // Round-trips the two PVIs that bracket the start (start and start+1) through
                    // view XY and back to stations, then moves startStation to the nearer one,
                    // with a tie going to the later PVI. For example, 130 between 100 and 200
                    // gives 30 < 70, so it becomes 100.
                    try
                    {
                        proView.FindXYAtStationAndElevation(prof.PVIs[start].Station, prof.PVIs[start].Elevation, ref xPos, ref yPos);

                        double sta1 = double.NaN;
                        double sta2 = double.NaN;
                        double elev = double.NaN;
                        proView.FindStationAndElevationAtXY(xPos, yPos, ref sta1, ref elev);

                        proView.FindXYAtStationAndElevation(prof.PVIs[start + 1].Station, prof.PVIs[start + 1].Elevation, ref xPos1, ref yPos1);

                        proView.FindStationAndElevationAtXY(xPos1, yPos1, ref sta2, ref elev);
                        if (startStation - sta1 < sta2 - startStation)
                        {
                            startStation = sta1;
                        }
                        else
                        {
                            startStation = sta2;
                        }
                        adjustMethods[1] = true;
                    }
                    catch (System.Exception)
                    {
                        // When the fallback also throws, the message logged is the first
                        // exception's, not the fallback's, and startStation keeps its clamped
                        // value.
                        LogData ld = new(startEx.Message, MELMEVEX_Logger.Enums.LogLevel.Error, nameof(TraceProfile), "C:\\Users\\developer\\source\\repos\\VelsaBex\\SurfaceProductivityTools\\src\\SolsaTix\\SharedCore\\Classes\\Civil3D\\Civil3D.Profile.cs", 110);
                        Globals.Application.Logger.Current.Add(ld);
                    }
                }

                try
                {
                    proView.FindXYAtStationAndElevation(endStation,
                    prof.ElevationAt(endStation), ref xPos, ref yPos);
                }
                catch (System.Exception endEx)
                {
                    // The same snap for the end, using PVIs end-1 and end. When those stations
                    // bracket endStation, both sides of the test are zero or negative, so the
                    // larger side marks the nearer PVI. With endStation 220 between 200 and 300,
                    // -20 > -80 picks 200; a tie at 250 picks 300.
                    try
                    {
                        proView.FindXYAtStationAndElevation(prof.PVIs[end - 1].Station, prof.PVIs[end - 1].Elevation, ref xPos, 
                        ref yPos);

                        double sta1 = double.NaN;
                        double sta2 = double.NaN;
                        double elev = double.NaN;
                        proView.FindStationAndElevationAtXY(xPos, yPos, ref sta1, ref elev);

                        proView.FindXYAtStationAndElevation(prof.PVIs[end].Station, prof.PVIs[end].Elevation, ref xPos1, ref yPos1);
                        
                        proView.FindStationAndElevationAtXY(xPos1, yPos1, ref sta2, ref elev);
                        if (sta1 - endStation > endStation - sta2)
                        {
                            endStation = sta1;
                        }
                        else
                        {
                            endStation = sta2;
                        }
                        adjustMethods[3] = true;
                    }
                    catch (System.Exception)
                    {
                        LogData ld = new(endEx.Message, MELMEVEX_Logger.Enums.LogLevel.Error, nameof(TraceProfile), "C:\\Users\\developer\\source\\repos\\VelsaBex\\SurfaceProductivityTools\\src\\SolsaTix\\SharedCore\\Classes\\Civil3D\\Civil3D.Profile.cs", 140);
                        Globals.Application.Logger.Current.Add(ld);
                    }
                }

                // Points are added in station order: the start point, then the interior PVIs, then
                // the end point.
                Point3dCollection viewPoints = new();

                double pviX = double.NaN;
                double pviY = double.NaN;

                double nextPviX = double.NaN;
                double nextPviY = double.NaN;

                // These lookups only gate the start point. The NaN test that follows is what
                // detects that one of them did not complete, and in that case no start point is
                // added.
                try
                {
                    proView.FindXYAtStationAndElevation(prof.PVIs[start].Station,
                    prof.PVIs[start].Elevation, ref pviX, ref pviY);
                    proView.FindXYAtStationAndElevation(prof.PVIs[start + 1].Station,
                    prof.PVIs[start + 1].Elevation, ref nextPviX, ref nextPviY);
                }
                catch (System.Exception ex)
                {
                    LogData ld = new(ex.Message, MELMEVEX_Logger.Enums.LogLevel.Error, nameof(TraceProfile), "C:\\Users\\developer\\source\\repos\\VelsaBex\\SurfaceProductivityTools\\src\\SolsaTix\\SharedCore\\Classes\\Civil3D\\Civil3D.Profile.cs", 159);
                    Globals.Application.Logger.Current.Add(ld);
                }

                if (!double.IsNaN(pviX) & !double.IsNaN(pviY) & !double.IsNaN(nextPviX) & !double.IsNaN(nextPviY))
                {
                    double yb = double.NaN;
                    double xb = double.NaN; 
                    
                    // The start point sits on the profile's own elevation at the clamped or
                    // snapped startStation, not at a PVI, so the trace begins exactly at that
                    // station.
                    proView.FindXYAtStationAndElevation(startStation, prof.ElevationAt(startStation), ref xb, ref yb);

                    viewPoints.Add(new Point3d(xb, yb, 0.0));
                }

                // Adds the PVIs strictly between start and end at their own station and elevation.
                // With start=1 and end=3 only PVI 2 is added, so the earlier example yields the
                // points 150, 200, 250.
                for (int i = start + 1; i < end; i++)
                {
                    try
                    {
                        proView.FindXYAtStationAndElevation(prof.PVIs[i].Station, prof.PVIs[i].Elevation, ref pviX, ref pviY);
                    }
                    catch (System.Exception ex)
                    {
                        LogData ld = new(ex.Message, MELMEVEX_Logger.Enums.LogLevel.Error, nameof(TraceProfile), "C:\\Users\\developer\\source\\repos\\VelsaBex\\SurfaceProductivityTools\\src\\SolsaTix\\SharedCore\\Classes\\Civil3D\\Civil3D.Profile.cs", 178);
                        Globals.Application.Logger.Current.Add(ld);
                    }          


                    // This check uses nextPviX/nextPviY from the start pair, so it passes as long as
                    // that earlier lookup succeeded.
                    if (!double.IsNaN(pviX) & !double.IsNaN(pviY) & !double.IsNaN(nextPviX) & !double.IsNaN(nextPviY))
                    {
                        viewPoints.Add(new Point3d(pviX, pviY, 0.0d));
                    }
                }

                // The same gate for the end pair, followed by the end point at endStation's
                // profile elevation.
                try
                {
                    proView.FindXYAtStationAndElevation(prof.PVIs[end - 1].Station,
                    prof.PVIs[end - 1].Elevation, ref pviX, ref pviY);
                    proView.FindXYAtStationAndElevation(prof.PVIs[end].Station,
                    prof.PVIs[end].Elevation, ref nextPviX, ref nextPviY);
                }
                catch (System.Exception ex)
                {
                    LogData ld = new(ex.Message, MELMEVEX_Logger.Enums.LogLevel.Error, nameof(TraceProfile), "C:\\Users\\developer\\source\\repos\\VelsaBex\\SurfaceProductivityTools\\src\\SolsaTix\\SharedCore\\Classes\\Civil3D\\Civil3D.Profile.cs", 194);
                    Globals.Application.Logger.Current.Add(ld);
                }
                
                if (!double.IsNaN(pviX) & !double.IsNaN(pviY) & !double.IsNaN(nextPviX) & !double.IsNaN(nextPviY))
                {
                    double yb = double.NaN;
                    double xb = double.NaN;
                    
                    proView.FindXYAtStationAndElevation(endStation, prof.ElevationAt(endStation), ref xb, ref yb);

                    viewPoints.Add(new Point3d(xb, yb, 0.0d));
                }
                
                // Reached even when no point was added, so CreatePolyline can receive an empty
                // collection.
                var retVal1 = AutoCAD.CreatePolyline(viewPoints);
                retVal = retVal1;
            });
            adjustmentMethods = adjustMethods;
            return retVal;
        }
        
        /// <summary>
        /// Returns an empty string when the id does not open as a profile. The transaction is
        /// aborted because it only reads.
        /// </summary>
        public static string GetName(ObjectId profileId)
        {
            string retVal = "";

            AutoCAD.UsingTransactionAbort(profileId.Database,tr =>
            {
                if (tr.GetObject(profileId, OpenMode.ForRead) is Autodesk.Civil.DatabaseServices.Profile prof)
                {
                    retVal = prof.Name;
                }
            });

            return retVal;
        }
        
        /// <summary>
        /// Counts into duplicates every profile under the document's alignments whose name starts
        /// with nameToCheck, using case-sensitive, culture-sensitive StartsWith. So "Ground"
        /// matches both "Ground" and "Ground 2", and the method returns true when the count is
        /// above zero. Profiles are reached only through alignments.
        /// </summary>
        public static bool DoesProfileNameExist(string nameToCheck, ref int duplicates, CivilDocument civilDocument = null, Database db = null)
        {
            bool retVal = false;
            // Reset first, so the caller's incoming value has no effect on the count.
            duplicates = 0;
            // civilDocument and db default to the active ones independently. Ids come from
            // civilDocument but are opened through db, so both need to refer to the same drawing.
            if (civilDocument == null)
            {
                civilDocument = Active.CivilDocument;
            }

            if (db == null)
            {
                db = AutoCAD.Active.Database;
            }
            
            var alignmentIds = civilDocument.GetAlignmentIds();
            foreach (ObjectId item in alignmentIds)
            {
                if (AutoCAD.GetDBObject(item, OpenMode.ForRead, db) is Alignment alg)
                {
                    var idss = alg.GetProfileIds();
                    foreach (ObjectId profId in idss)
                    {
                        if (AutoCAD.GetDBObject(profId, OpenMode.ForRead, db) is Autodesk.Civil.DatabaseServices.Profile p)
                        {
                            if (p.Name.StartsWith(nameToCheck))
                            {
                                ++duplicates;
                            }
                        }
                    }
                }
            } if (duplicates > 0)
            {
                retVal = true;
            }

            return retVal;
        }
    }
}
