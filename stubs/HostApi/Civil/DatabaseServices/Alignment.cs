// Stand-in of the CAD host's managed API (civil alignments: line and arc segments, stations and offsets): only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>An alignment: lines and arcs end to end, stationed from its starting station.</summary>
    public partial class Alignment : Entity
    {
        /// <summary>for the stand-in: one segment; an arc has a center and turns clockwise or not.</summary>
        internal sealed class Segment
        {
            /// <summary>
            /// Only straight lines and circular arcs can be held here, whereas Civil 3D alignments
            /// can also contain spiral segments.
            /// </summary>
            internal double X1, Y1, X2, Y2, CX, CY;
            internal bool IsArc, Clockwise;

            internal double Radius => Math.Sqrt((X1 - CX) * (X1 - CX) + (Y1 - CY) * (Y1 - CY));

            /// <summary>Angle swept from start to end, positive.</summary>
            internal double Sweep
            {
                get
                {
                    double a1 = Math.Atan2(Y1 - CY, X1 - CX), a2 = Math.Atan2(Y2 - CY, X2 - CX);
                    double d = Clockwise ? a1 - a2 : a2 - a1;
                    while (d <= 0) d += 2 * Math.PI;
                    return d;
                }
            }

            internal double Length => IsArc ? Radius * Sweep : Math.Sqrt((X2 - X1) * (X2 - X1) + (Y2 - Y1) * (Y2 - Y1));

            /// <summary>Point at a distance along the segment and an offset (right positive).</summary>
            internal void At(double s, double offset, out double x, out double y)
            {
                if (!IsArc)
                {
                    double len = Length, ux = (X2 - X1) / len, uy = (Y2 - Y1) / len;
                    x = X1 + ux * s + uy * offset;
                    y = Y1 + uy * s - ux * offset;
                    return;
                }
                double a1 = Math.Atan2(Y1 - CY, X1 - CX), r = Radius, t = s / r;
                double a = Clockwise ? a1 - t : a1 + t;
                // right of travel is away from the center on a left-hand (counter-clockwise) curve
                double rr = Clockwise ? r - offset : r + offset;
                x = CX + rr * Math.Cos(a);
                y = CY + rr * Math.Sin(a);
            }

            /// <summary>Distance along and offset of the nearest point of the segment to (x, y); false when beyond its ends.</summary>
            internal bool Project(double x, double y, out double s, out double offset)
            {
                if (!IsArc)
                {
                    double len = Length, ux = (X2 - X1) / len, uy = (Y2 - Y1) / len;
                    s = (x - X1) * ux + (y - Y1) * uy;
                    offset = (x - X1) * uy - (y - Y1) * ux;
                    return s >= -1e-9 && s <= len + 1e-9;
                }
                double r = Radius, a1 = Math.Atan2(Y1 - CY, X1 - CX), a = Math.Atan2(y - CY, x - CX);
                double d = Clockwise ? a1 - a : a - a1;
                while (d < 0) d += 2 * Math.PI;
                while (d >= 2 * Math.PI) d -= 2 * Math.PI;
                s = d * r;
                double dist = Math.Sqrt((x - CX) * (x - CX) + (y - CY) * (y - CY));
                offset = Clockwise ? r - dist : dist - r;
                return d <= Sweep + 1e-9;
            }
        }

        internal readonly List<Segment> segments = new List<Segment>();
        private double startingStation;

        public double StartingStation => startingStation;
        public double EndingStation => startingStation + Length;
        public double Length => segments.Sum(s => s.Length);

        public ObjectIdCollection GetProfileIds()
        {
            var ids = new ObjectIdCollection();
            foreach (var p in CivilHost.All<Profile>(Database).Where(p => p.AlignmentId == ObjectId)) ids.Add(p.ObjectId);
            return ids;
        }

        public ObjectIdCollection GetProfileViewIds()
        {
            var ids = new ObjectIdCollection();
            foreach (var v in CivilHost.All<ProfileView>(Database).Where(v => v.AlignmentId == ObjectId)) ids.Add(v.ObjectId);
            return ids;
        }

        public ObjectIdCollection GetSampleLineGroupIds()
        {
            var ids = new ObjectIdCollection();
            foreach (var g in CivilHost.All<SampleLineGroup>(Database).Where(g => g.AlignmentId == ObjectId)) ids.Add(g.ObjectId);
            return ids;
        }

        /// <summary>The station as text, hundreds before a plus sign (1+23.45).</summary>
        public string GetStationStringWithEquations(double rawStation)
        {
            // Station equations are not applied here, unlike Civil 3D, which applies the
            // alignment's station equations to the raw station. The text always takes this
            // hundreds-plus form: 123.456 gives 1+23.46, and -50 gives -0+50.00.
            double hundreds = Math.Floor(Math.Abs(rawStation) / 100);
            double rest = Math.Abs(rawStation) - hundreds * 100;
            return (rawStation < 0 ? "-" : "") + hundreds.ToString("0", System.Globalization.CultureInfo.InvariantCulture) + "+" +
                   rest.ToString("00.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        public void PointLocation(double station, double offset, ref double easting, ref double northing)
        {
            double s = station - startingStation;
            if (segments.Count == 0 || s < -1e-9 || s > Length + 1e-9) throw new PointNotOnEntityException("The station is not on the alignment.");
            foreach (var seg in segments)
            {
                if (s <= seg.Length + 1e-9 || seg == segments[segments.Count - 1])
                {
                    seg.At(Math.Min(s, seg.Length), offset, out easting, out northing);
                    return;
                }
                s -= seg.Length;
            }
        }

        public void StationOffset(double easting, double northing, ref double station, ref double offset)
        {
            double best = double.MaxValue, at = 0, bestStation = 0, bestOffset = 0;
            bool found = false;
            foreach (var seg in segments)
            {
                if (seg.Project(easting, northing, out var s, out var o) && Math.Abs(o) < best)
                {
                    best = Math.Abs(o);
                    bestStation = startingStation + at + s;
                    bestOffset = o;
                    found = true;
                }
                at += seg.Length;
            }
            if (!found) throw new PointNotOnEntityException("The point is not beside the alignment.");
            station = bestStation;
            offset = bestOffset;
        }

        /// <summary>for the stand-in: points along the alignment at most step apart, with their stations.</summary>
        internal List<double[]> Sample(double fromStation, double toStation, double step)
        {
            var list = new List<double[]>();
            var stations = new SortedSet<double> { fromStation, toStation };
            double at = startingStation;
            foreach (var seg in segments) { stations.Add(at); at += seg.Length; stations.Add(at); }
            for (double s = fromStation; s < toStation; s += step) stations.Add(s);
            foreach (var s in stations.Where(s => s >= fromStation - 1e-9 && s <= toStation + 1e-9))
            {
                double x = 0, y = 0;
                PointLocation(Math.Min(Math.Max(s, startingStation), EndingStation), 0, ref x, ref y);
                list.Add(new[] { s, x, y });
            }
            return list;
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("startStation", CivilHost.D(startingStation));
            foreach (var s in segments)
            {
                var x = new XElement(s.IsArc ? "Arc" : "Line",
                    new XAttribute("x1", CivilHost.D(s.X1)), new XAttribute("y1", CivilHost.D(s.Y1)),
                    new XAttribute("x2", CivilHost.D(s.X2)), new XAttribute("y2", CivilHost.D(s.Y2)));
                if (s.IsArc)
                {
                    x.SetAttributeValue("cx", CivilHost.D(s.CX));
                    x.SetAttributeValue("cy", CivilHost.D(s.CY));
                    x.SetAttributeValue("clockwise", s.Clockwise);
                }
                e.Add(x);
            }
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            startingStation = CivilHost.Num(e, "startStation");
            segments.Clear();
            foreach (var x in e.Elements().Where(x => x.Name == "Line" || x.Name == "Arc"))
                segments.Add(new Segment
                {
                    IsArc = x.Name == "Arc",
                    X1 = CivilHost.Num(x, "x1"), Y1 = CivilHost.Num(x, "y1"), X2 = CivilHost.Num(x, "x2"), Y2 = CivilHost.Num(x, "y2"),
                    CX = CivilHost.Num(x, "cx"), CY = CivilHost.Num(x, "cy"), Clockwise = (string)x.Attribute("clockwise") == "true"
                });
        }
    }
}
