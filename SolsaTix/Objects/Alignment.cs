/*
 * Wraps a Civil 3D alignment, identified by its ObjectId, for profile, station/offset and
 * station-string queries. Each query opens the alignment read-only inside a transaction that is
 * aborted, because nothing is changed. Every exception is swallowed, so a failure returns an empty
 * or partial profile list, a NaN pair or an empty string instead of throwing. Side turns an
 * offset, such as the one from StationOffsetAtPoint, into a side letter without touching the
 * database.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using LorroRen;
using LorroRen.Interfaces;
using SolsaTix.Classes;
using System;
using System.Collections.Generic;

namespace SolsaTix.Objects
{
    public class Alignment : MelmevexCivilEntity, LorroRen.Interfaces.IAlignment
    {
        public List<IProfile> Profiles
        {
            get
            {
                // Each profile id is wrapped in a Profile. If an exception occurs partway through,
                // the profiles gathered so far are still returned.
                List<IProfile> profiles = new List<IProfile>();
                AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, (tr =>
                {
                    try
                    {
                        var civilAlignment = ((Autodesk.Civil.DatabaseServices.Alignment) tr.GetObject(this.ObjectId,
                            OpenMode.ForRead));
                        foreach (ObjectId profileId in civilAlignment.GetProfileIds())
                        {
                            profiles.Add(new Profile(profileId));
                        }

                    }
                    catch (Exception)
                    {
                    }
                }));
                return profiles;
            }
        }

        public Alignment(ObjectId alignmentId) : base(alignmentId)
        {
        }

        public Tuple<double, double> StationOffsetAtPoint(IPoint point)
        {
            // Both values stay NaN when the lookup throws.
            double sta = double.NaN;
            double off = double.NaN;

            AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, (tr =>
            {
                try
                {
                    var civilAlignment = ((Autodesk.Civil.DatabaseServices.Alignment) tr.GetObject(this.ObjectId,
                        OpenMode.ForRead));
                    // Only X and Y are used; the point's Z has no effect on the result.
                    civilAlignment.StationOffset(point.X, point.Y, ref sta, ref off);
                }
                catch (Exception)
                {
                }
            }));
            return new Tuple<double, double>(sta, off);
        }

        /// <summary>
        /// Determines if its on the L or R of the alignment
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public string Side(double offset)
        {
            // An offset of -3.2 gives "L" and 4 gives "R". Exactly 0, and a NaN offset from a
            // failed StationOffsetAtPoint, give "" because both comparisons are false.
            if (offset > 0)
            {
                return "R";
            }
            else if (offset < 0)
            {
                return "L";
            }
            else
            {
                return "";
            }
        }

        public string GetStationStringWithEquations(double rawStation)
        {
            string retVal = "";
            AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, (tr =>
            {
                try
                {
                    var civilAlignment =
                        ((Autodesk.Civil.DatabaseServices.Alignment) tr.GetObject(ObjectId, OpenMode.ForRead));
                    // The string returned already accounts for the alignment's station equations;
                    // it stays empty if opening the alignment or converting the station fails.
                    retVal = civilAlignment.GetStationStringWithEquations(rawStation);

                }
                catch (Exception)
                {
                    // ignored
                }
            }));
            return retVal;
        }
    }
}
