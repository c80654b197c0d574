// Stand-in of the CAD host's managed API (civil sections, section views, sample line groups): only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>
    /// A section: the ground across an alignment at one sample line. The sample line runs square to the
    /// alignment at its station, from its left width (negative offset) to its right width. The points are
    /// sampled from the source surface along it (offset, elevation), or are those the drawing gives.
    /// </summary>
    public partial class Section : Entity
    {
        /// <summary>Points the drawing gives (offset, elevation); null when sampled from the surface.</summary>
        private List<double[]> givenPoints;

        internal ObjectId SampleLineGroupId { get; set; }
        internal ObjectId SourceId { get; set; }
        internal double Station { get; set; }
        internal double LeftWidth { get; set; }
        internal double RightWidth { get; set; }

        /// <summary>The section's points by increasing offset: X is the offset, Y the elevation.</summary>
        public SectionPointCollection SectionPoints => new SectionPointCollection(Points().Select(p => new SectionPoint(p[0], p[1])).ToList());

        /// <summary>for the stand-in: offset and elevation of each point, by increasing offset.</summary>
        internal List<double[]> Points()
        {
            if (givenPoints != null) return givenPoints.OrderBy(p => p[0]).ToList();
            var list = new List<double[]>();
            var group = CivilHost.Get<SampleLineGroup>(SampleLineGroupId);
            var alignment = group == null ? null : CivilHost.Get<Alignment>(group.AlignmentId);
            var surface = CivilHost.Get<Surface>(SourceId);
            if (alignment == null || surface == null) return list;
            double x1 = 0, y1 = 0, x2 = 0, y2 = 0;
            alignment.PointLocation(Station, -LeftWidth, ref x1, ref y1);
            alignment.PointLocation(Station, RightWidth, ref x2, ref y2);
            foreach (var p in surface.Mesh.Section(x1, y1, x2, y2))
                list.Add(new[] { -LeftWidth + p[0] * (LeftWidth + RightWidth), p[1] });
            return list;
        }

        /// <summary>
        /// A polyline in the section view along the section from startOffset to endOffset (each held to the
        /// section's ends), its ends on the section segments that cross those offsets; Null when the section
        /// has no length there.
        /// </summary>
        public ObjectId TraceSection(SectionView sectionView, double startOffset, double endOffset)
        {
            var pts = Points();
            if (pts.Count < 2) return ObjectId.Null;
            double from = Math.Max(Math.Min(startOffset, endOffset), pts[0][0]);
            double to = Math.Min(Math.Max(startOffset, endOffset), pts[pts.Count - 1][0]);
            if (to <= from) return ObjectId.Null;
            var trace = new List<double[]> { new[] { from, ElevationAt(pts, from) } };
            trace.AddRange(pts.Where(p => p[0] > from && p[0] < to));
            trace.Add(new[] { to, ElevationAt(pts, to) });
            var xy = trace.Select(p =>
            {
                sectionView.ToXY(p[0], p[1], out var x, out var y);
                return new[] { x, y, 0.0 };
            }).ToList();
            return CivilHost.AddPolyline(Database, xy, false);
        }

        private static double ElevationAt(List<double[]> pts, double offset)
        {
            for (int i = 1; i < pts.Count; i++)
                if (offset <= pts[i][0])
                {
                    double run = pts[i][0] - pts[i - 1][0];
                    return run <= 0 ? pts[i][1] : pts[i - 1][1] + (pts[i][1] - pts[i - 1][1]) * (offset - pts[i - 1][0]) / run;
                }
            return pts[pts.Count - 1][1];
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("group", CivilHost.Ref(SampleLineGroupId));
            e.SetAttributeValue("surface", CivilHost.Ref(SourceId));
            e.SetAttributeValue("station", CivilHost.D(Station));
            e.SetAttributeValue("left", CivilHost.D(LeftWidth));
            e.SetAttributeValue("right", CivilHost.D(RightWidth));
            if (givenPoints != null)
                foreach (var p in givenPoints) e.Add(new XElement("P", new XAttribute("offset", CivilHost.D(p[0])), new XAttribute("elevation", CivilHost.D(p[1]))));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            SampleLineGroupId = CivilHost.Resolve(Database, e, "group");
            SourceId = CivilHost.Resolve(Database, e, "surface");
            Station = CivilHost.Num(e, "station");
            LeftWidth = CivilHost.Num(e, "left");
            RightWidth = CivilHost.Num(e, "right");
            var given = e.Elements("P").Select(p => new[] { CivilHost.Num(p, "offset"), CivilHost.Num(p, "elevation") }).ToList();
            givenPoints = given.Count > 0 ? given : null;
        }
    }

    /// <summary>A point of a section: X the offset, Y the elevation.</summary>
    public sealed partial class SectionPoint
    {
        internal SectionPoint(double offset, double elevation) { Location = new Point2d(offset, elevation); }
        public Point2d Location { get; }
    }

    public sealed partial class SectionPointCollection : ItemCollection<SectionPoint>
    {
        internal SectionPointCollection(List<SectionPoint> items) : base(items) { }
    }

    /// <summary>
    /// A section view: a grid whose lower left corner (Location) is at OffsetMin and ElevationMin; X runs
    /// with the offset times the horizontal scale, Y with the elevation times the vertical scale.
    /// </summary>
    public partial class SectionView : Entity
    {
        internal Point3d Location { get; set; }
        internal double OffsetMin { get; set; }
        internal double OffsetMax { get; set; }
        internal double ElevationMin { get; set; }
        internal double ElevationMax { get; set; }
        internal double ScaleX { get; set; } = 1;
        internal double ScaleY { get; set; } = 1;

        internal void ToXY(double offset, double elevation, out double x, out double y)
        {
            x = Location.X + (offset - OffsetMin) * ScaleX;
            y = Location.Y + (elevation - ElevationMin) * ScaleY;
        }

        public bool FindXYAtOffsetAndElevation(double offset, double elevation, ref double x, ref double y)
        {
            if (offset < OffsetMin - 1e-9 || offset > OffsetMax + 1e-9) return false;
            ToXY(offset, elevation, out x, out y);
            return true;
        }

        /// <summary>The offset and elevation at a point of the view; false when the point is outside the grid.</summary>
        public bool FindOffsetAndElevationAtXY(double x, double y, ref double offset, ref double elevation)
        {
            double o = OffsetMin + (x - Location.X) / ScaleX, z = ElevationMin + (y - Location.Y) / ScaleY;
            if (o < OffsetMin - 1e-9 || o > OffsetMax + 1e-9 || z < ElevationMin - 1e-9 || z > ElevationMax + 1e-9) return false;
            offset = o;
            elevation = z;
            return true;
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("x", CivilHost.D(Location.X));
            e.SetAttributeValue("y", CivilHost.D(Location.Y));
            e.SetAttributeValue("offsetMin", CivilHost.D(OffsetMin));
            e.SetAttributeValue("offsetMax", CivilHost.D(OffsetMax));
            e.SetAttributeValue("elevationMin", CivilHost.D(ElevationMin));
            e.SetAttributeValue("elevationMax", CivilHost.D(ElevationMax));
            e.SetAttributeValue("scaleX", CivilHost.D(ScaleX));
            e.SetAttributeValue("scaleY", CivilHost.D(ScaleY));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Location = new Point3d(CivilHost.Num(e, "x"), CivilHost.Num(e, "y"), 0);
            OffsetMin = CivilHost.Num(e, "offsetMin");
            OffsetMax = CivilHost.Num(e, "offsetMax");
            ElevationMin = CivilHost.Num(e, "elevationMin");
            ElevationMax = CivilHost.Num(e, "elevationMax");
            ScaleX = CivilHost.Num(e, "scaleX", 1);
            ScaleY = CivilHost.Num(e, "scaleY", 1);
        }
    }

    /// <summary>The sample lines along an alignment; its sections are those that name it.</summary>
    public partial class SampleLineGroup : Entity
    {
        internal ObjectId AlignmentId { get; set; }

        /// <summary>One source for each surface the group's sections are sampled from, in the order first met.</summary>
        public SectionSourceCollection GetSectionSources()
        {
            var sections = CivilHost.All<Section>(Database).Where(s => s.SampleLineGroupId == ObjectId).ToList();
            var sources = sections.Select(s => s.SourceId).Distinct()
                .Select(id => new SectionSource(id, sections.Where(s => s.SourceId == id).Select(s => s.ObjectId).ToList())).ToList();
            return new SectionSourceCollection(sources);
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("alignment", CivilHost.Ref(AlignmentId));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            AlignmentId = CivilHost.Resolve(Database, e, "alignment");
        }
    }

    /// <summary>A source of a sample line group's sections (a surface) and the sections taken from it.</summary>
    public sealed partial class SectionSource
    {
        private readonly List<ObjectId> sectionIds;

        internal SectionSource(ObjectId sourceId, List<ObjectId> sectionIds)
        {
            SourceId = sourceId;
            this.sectionIds = sectionIds;
        }

        public ObjectId SourceId { get; }

        public ObjectIdCollection GetSectionIds()
        {
            var ids = new ObjectIdCollection();
            foreach (var id in sectionIds) ids.Add(id);
            return ids;
        }
    }

    public sealed partial class SectionSourceCollection : ItemCollection<SectionSource>
    {
        internal SectionSourceCollection(List<SectionSource> items) : base(items) { }
    }
}
