// Stand-in of the CAD host's managed API (curves: lines, arcs, polylines and their vertices, regions): only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A straight piece (bulge 0) or an arc piece in the XY plane of a curve.</summary>
    internal struct Segment
    {
        public Point3d A, B;
        public double Bulge;

        public Segment(Point3d a, Point3d b, double bulge) { A = a; B = b; Bulge = bulge; }

        private double Sweep => 4 * Math.Atan(Bulge);
        private double Chord => Math.Sqrt((B.X - A.X) * (B.X - A.X) + (B.Y - A.Y) * (B.Y - A.Y));
        private double Radius => Chord / (2 * Math.Sin(Math.Abs(Sweep) / 2));

        private Point3d Center
        {
            get
            {
                double c = Chord, dx = B.X - A.X, dy = B.Y - A.Y;
                var h = (c / 2) * (1 - Bulge * Bulge) / (2 * Bulge);
                return new Point3d((A.X + B.X) / 2 - dy / c * h, (A.Y + B.Y) / 2 + dx / c * h, A.Z);
            }
        }

        public double Length => Bulge == 0 || Chord == 0 ? A.DistanceTo(B) : Radius * Math.Abs(Sweep);

        public Point3d PointAt(double s)
        {
            var len = Length;
            if (len == 0) return A;
            if (Bulge == 0 || Chord == 0) return A + (B - A) * (s / len);
            var c = Center;
            var a0 = Math.Atan2(A.Y - c.Y, A.X - c.X) + Math.Sign(Sweep) * s / Radius;
            return new Point3d(c.X + Radius * Math.Cos(a0), c.Y + Radius * Math.Sin(a0), A.Z + (B.Z - A.Z) * s / len);
        }

        /// <summary>The nearest point of the piece and its distance along the piece.</summary>
        public Point3d Closest(Point3d p, out double along)
        {
            var len = Length;
            if (len == 0) { along = 0; return A; }
            if (Bulge == 0 || Chord == 0)
            {
                var d = B - A;
                var t = Math.Max(0, Math.Min(1, (p - A).DotProduct(d) / d.DotProduct(d)));
                along = t * len;
                return A + d * t;
            }
            var c = Center;
            var a0 = Math.Atan2(A.Y - c.Y, A.X - c.X);
            var delta = (Math.Atan2(p.Y - c.Y, p.X - c.X) - a0) * Math.Sign(Sweep);
            delta = ((delta % (2 * Math.PI)) + 2 * Math.PI) % (2 * Math.PI);
            if (delta <= Math.Abs(Sweep)) along = delta * Radius;
            else along = p.DistanceTo(A) <= p.DistanceTo(B) ? 0 : len;
            return PointAt(along);
        }

        public IEnumerable<Point3d> Points()
        {
            yield return A;
            if (Bulge != 0)
                for (var i = 1; i < 16; i++) yield return PointAt(Length * i / 16);
            yield return B;
        }
    }

    public abstract partial class Curve : Entity
    {
        internal abstract IList<Segment> Segments();

        public Point3d StartPoint { get { var s = Segments(); return s.Count == 0 ? Point3d.Origin : s[0].A; } }
        public Point3d EndPoint { get { var s = Segments(); return s.Count == 0 ? Point3d.Origin : s[s.Count - 1].B; } }
        public bool Closed => ClosedCore;
        internal virtual bool ClosedCore => Segments().Count > 0 && StartPoint == EndPoint;

        internal double CurveLength => Segments().Sum(s => s.Length);

        public Point3d GetPointAtDist(double dist)
        {
            var segments = Segments();
            if (dist < -Tolerance.Global.EqualPoint || dist > CurveLength + Tolerance.Global.EqualPoint)
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            foreach (var s in segments)
            {
                if (dist <= s.Length) return s.PointAt(Math.Max(0, dist));
                dist -= s.Length;
            }
            return EndPoint;
        }

        /// <summary>
        /// The extend flag is ignored, so the result always lies on the curve itself. In AutoCAD,
        /// true lets the curve run on past its ends.
        /// </summary>
        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            Point3d best = StartPoint;
            var bestDistance = double.MaxValue;
            foreach (var s in Segments())
            {
                var q = s.Closest(givenPoint, out _);
                var d = q.DistanceTo(givenPoint);
                if (d < bestDistance) { bestDistance = d; best = q; }
            }
            return best;
        }

        /// <summary>
        /// Arc pieces are sampled at 17 points, so the box can fall slightly short of an arc's true
        /// extreme. AutoCAD's extents follow the exact arc.
        /// </summary>
        public override Extents3d? Bounds => Extents3d.Of(Segments().SelectMany(s => s.Points()));
    }

    public partial class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }

        public new Point3d StartPoint { get; set; }
        public new Point3d EndPoint { get; set; }
        internal override bool ClosedCore => false;
        public double Length => StartPoint.DistanceTo(EndPoint);

        /// <summary>The angle of the line in plan from +X, 0 to 2π.</summary>
        public double Angle => new Vector2d(EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y).Angle;

        internal override IList<Segment> Segments() => new[] { new Segment(StartPoint, EndPoint, 0) };

        /// <summary>Crossings in plan with the other curve; ExtendThis lets this line run on past its ends.</summary>
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            // Entities that are not curves give no crossings here, and the two graphic-system
            // markers are ignored. Arc pieces are replaced by 16 chords, so hits on arcs are
            // approximate. Crossings are found in plan with Z taken from this line, whereas
            // AutoCAD's intersection without a projection plane works in 3D.
            if (!(entityPointer is Curve other)) return;
            var extend = intersectType == Intersect.ExtendThis;
            foreach (var s in other.Segments())
            {
                var pts = s.Bulge == 0 ? new[] { s.A, s.B } : s.Points().ToArray();
                for (var i = 0; i + 1 < pts.Length; i++)
                {
                    var hit = Cross(StartPoint, EndPoint, pts[i], pts[i + 1], extend);
                    if (hit.HasValue && !points.Cast<Point3d>().Any(p => p.DistanceTo(hit.Value) <= Tolerance.Global.EqualPoint))
                        points.Add(hit.Value);
                }
            }
        }

        private static Point3d? Cross(Point3d a, Point3d b, Point3d c, Point3d d, bool extendFirst)
        {
            double rx = b.X - a.X, ry = b.Y - a.Y, sx = d.X - c.X, sy = d.Y - c.Y;
            var den = rx * sy - ry * sx;
            if (Math.Abs(den) < 1e-15) return null;
            var t = ((c.X - a.X) * sy - (c.Y - a.Y) * sx) / den;
            var u = ((c.X - a.X) * ry - (c.Y - a.Y) * rx) / den;
            const double eps = 1e-12;
            if (u < -eps || u > 1 + eps) return null;
            if (!extendFirst && (t < -eps || t > 1 + eps)) return null;
            return new Point3d(a.X + t * rx, a.Y + t * ry, a.Z + t * (b.Z - a.Z));
        }

        public override void TransformBy(Matrix3d transform)
        {
            StartPoint = StartPoint.TransformBy(transform);
            EndPoint = EndPoint.TransformBy(transform);
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.Add(Xml.Point(StartPoint), Xml.Point(EndPoint));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            var p = e.Elements("P").Select(Xml.Point).ToList();
            StartPoint = p[0];
            EndPoint = p[1];
        }
    }

    public partial class Arc : Curve
    {
        public Arc() { }

        public Arc(Point3d center, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        /// <summary>
        /// These are internal here, so the plug-in cannot read or set them; AutoCAD's Arc exposes
        /// Center and Radius publicly.
        /// </summary>
        internal Point3d Center { get; set; }
        internal double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }

        private Point3d At(double angle) => new Point3d(Center.X + Radius * Math.Cos(angle), Center.Y + Radius * Math.Sin(angle), Center.Z);

        /// <summary>Counterclockwise from the start angle to the end angle.</summary>
        internal override IList<Segment> Segments()
        {
            var sweep = EndAngle - StartAngle;
            while (sweep <= 0) sweep += 2 * Math.PI;
            return new[] { new Segment(At(StartAngle), At(StartAngle + sweep), Math.Tan(sweep / 4)) };
        }

        public override void TransformBy(Matrix3d transform)
        {
            var start = At(StartAngle).TransformBy(transform);
            var end = At(EndAngle).TransformBy(transform);
            var c = Center.TransformBy(transform);
            Radius = c.DistanceTo(start);
            Center = c;
            StartAngle = Math.Atan2(start.Y - c.Y, start.X - c.X);
            EndAngle = Math.Atan2(end.Y - c.Y, end.X - c.X);
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("radius", Radius);
            e.SetAttributeValue("startAngle", StartAngle);
            e.SetAttributeValue("endAngle", EndAngle);
            e.Add(Xml.Point(Center));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Radius = (double)e.Attribute("radius");
            StartAngle = (double)e.Attribute("startAngle");
            EndAngle = (double)e.Attribute("endAngle");
            Center = Xml.Point(e.Element("P"));
        }
    }

    /// <summary>A lightweight polyline: plan vertices with bulges at one elevation.</summary>
    public partial class Polyline : Curve
    {
        private readonly List<Point2d> points = new List<Point2d>();
        private readonly List<double> bulges = new List<double>();
        private bool closed;

        public double Elevation { get; set; }
        public int NumberOfVertices => points.Count;
        public new bool Closed { get => closed; set => closed = value; }
        internal override bool ClosedCore => closed;
        public double Length => CurveLength;

        /// <summary>
        /// Start and end widths are dropped; only the point and bulge are kept, where AutoCAD
        /// stores both widths at the vertex.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            points.Insert(index, pt);
            bulges.Insert(index, bulge);
        }

        public void SetBulgeAt(int index, double bulge) => bulges[index] = bulge;
        internal double GetBulgeAt(int index) => bulges[index];
        public Point2d GetPoint2dAt(int index) => points[index];
        public Point3d GetPoint3dAt(int index) => new Point3d(points[index].X, points[index].Y, Elevation);

        internal override IList<Segment> Segments()
        {
            var list = new List<Segment>();
            var n = points.Count;
            var count = closed ? n : n - 1;
            for (var i = 0; i < count; i++)
                list.Add(new Segment(GetPoint3dAt(i), GetPoint3dAt((i + 1) % n), bulges[i]));
            return list;
        }

        /// <summary>Moves the vertices; a transform out of the plan keeps the transformed elevation of the first vertex.</summary>
        public override void TransformBy(Matrix3d transform)
        {
            for (var i = 0; i < points.Count; i++)
            {
                var p = GetPoint3dAt(i).TransformBy(transform);
                points[i] = new Point2d(p.X, p.Y);
                if (i == 0) Elevation = p.Z;
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("elevation", Elevation);
            e.SetAttributeValue("closed", closed);
            for (var i = 0; i < points.Count; i++)
            {
                var v = new XElement("P", new XAttribute("x", points[i].X), new XAttribute("y", points[i].Y));
                if (bulges[i] != 0) v.SetAttributeValue("bulge", bulges[i]);
                e.Add(v);
            }
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Elevation = (double?)e.Attribute("elevation") ?? 0;
            closed = (bool?)e.Attribute("closed") ?? false;
            points.Clear();
            bulges.Clear();
            foreach (var v in e.Elements("P"))
            {
                points.Add(new Point2d((double)v.Attribute("x"), (double)v.Attribute("y")));
                bulges.Add((double?)v.Attribute("bulge") ?? 0);
            }
        }
    }

    /// <summary>The vertices a 2D or 3D polyline owns; those appended before the polyline joins a drawing wait (for the stand-in).</summary>
    internal sealed class VertexChain
    {
        private readonly Curve owner;
        private readonly List<Entity> pending = new List<Entity>();

        public VertexChain(Curve owner) { this.owner = owner; }

        public bool Closed;

        public IEnumerable<Entity> Vertices =>
            (owner.Database == null || owner.ObjectId.IsNull ? Enumerable.Empty<Entity>() :
             owner.Database.Objects.OfType<Entity>().Where(v => !v.IsErased && v.OwnerId == owner.ObjectId)).Concat(pending);

        public ObjectId Append(Entity vertex)
        {
            if (owner.Database == null || owner.ObjectId.IsNull) { pending.Add(vertex); return ObjectId.Null; }
            owner.Database.AddObject(vertex);
            vertex.OwnerId = owner.ObjectId;
            return vertex.ObjectId;
        }

        public void OnAdded()
        {
            var list = pending.ToList();
            pending.Clear();
            foreach (var v in list) Append(v);
        }

        public IList<Segment> Segments(Func<Entity, (Point3d, double)> position)
        {
            var pts = Vertices.Select(position).ToList();
            var list = new List<Segment>();
            var count = Closed ? pts.Count : pts.Count - 1;
            for (var i = 0; i < count; i++) list.Add(new Segment(pts[i].Item1, pts[(i + 1) % pts.Count].Item1, pts[i].Item2));
            return list;
        }

        public IEnumerator<ObjectId> GetEnumerator() => Vertices.Select(v => v.ObjectId).ToList().GetEnumerator();

        public void TransformBy(Matrix3d transform)
        {
            foreach (var v in Vertices) v.TransformBy(transform);
        }
    }

    public partial class Polyline2d : Curve, IEnumerable<ObjectId>
    {
        private readonly VertexChain chain;

        public Polyline2d() { chain = new VertexChain(this); }

        public double Elevation { get; set; }
        public new bool Closed { get => chain.Closed; set => chain.Closed = value; }
        internal override bool ClosedCore => chain.Closed;
        public double Length => CurveLength;

        public ObjectId AppendVertex(Vertex2d vertexToAppend) => chain.Append(vertexToAppend);

        internal override void OnAdded() { base.OnAdded(); chain.OnAdded(); }

        internal override IList<Segment> Segments() =>
            chain.Segments(v => (new Point3d(((Vertex2d)v).Position.X, ((Vertex2d)v).Position.Y, Elevation), ((Vertex2d)v).Bulge));

        public IEnumerator<ObjectId> GetEnumerator() => chain.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public override void TransformBy(Matrix3d transform) => chain.TransformBy(transform);

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("closed", chain.Closed);
            e.SetAttributeValue("elevation", Elevation);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            chain.Closed = (bool?)e.Attribute("closed") ?? false;
            Elevation = (double?)e.Attribute("elevation") ?? 0;
        }
    }

    public partial class Polyline3d : Curve, IEnumerable<ObjectId>
    {
        private readonly VertexChain chain;

        public Polyline3d() { chain = new VertexChain(this); }

        public new bool Closed { get => chain.Closed; set => chain.Closed = value; }
        internal override bool ClosedCore => chain.Closed;
        public double Length => CurveLength;

        public ObjectId AppendVertex(PolylineVertex3d vertexToAppend) => chain.Append(vertexToAppend);

        internal override void OnAdded() { base.OnAdded(); chain.OnAdded(); }

        internal override IList<Segment> Segments() => chain.Segments(v => (((PolylineVertex3d)v).Position, 0.0));

        public IEnumerator<ObjectId> GetEnumerator() => chain.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public override void TransformBy(Matrix3d transform) => chain.TransformBy(transform);

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("closed", chain.Closed);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            chain.Closed = (bool?)e.Attribute("closed") ?? false;
        }
    }

    public partial class Vertex2d : Entity
    {
        public Vertex2d() { }

        /// <summary>
        /// The widths and the tangent are ignored; only the position and the bulge are kept.
        /// </summary>
        public Vertex2d(Point3d position, double bulge, double startWidth, double endWidth, double tangent)
        {
            Position = position;
            Bulge = bulge;
        }

        public Point3d Position { get; set; }
        public double Bulge { get; set; }

        public override void TransformBy(Matrix3d transform) => Position = Position.TransformBy(transform);

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (Bulge != 0) e.SetAttributeValue("bulge", Bulge);
            e.Add(Xml.Point(Position));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Bulge = (double?)e.Attribute("bulge") ?? 0;
            Position = Xml.Point(e.Element("P"));
        }
    }

    public partial class PolylineVertex3d : Entity
    {
        public PolylineVertex3d() { }
        public PolylineVertex3d(Point3d point) { Position = point; }

        public Point3d Position { get; set; }

        public override void TransformBy(Matrix3d transform) => Position = Position.TransformBy(transform);

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.Add(Xml.Point(Position));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Position = Xml.Point(e.Element("P"));
        }
    }

    /// <summary>Writing and reading points as &lt;P x= y= z=/&gt; (for the stand-in).</summary>
    internal static class Xml
    {
        public static XElement Point(Point3d p) =>
            new XElement("P", new XAttribute("x", p.X), new XAttribute("y", p.Y), new XAttribute("z", p.Z));

        public static Point3d Point(XElement e) =>
            new Point3d((double)e.Attribute("x"), (double)e.Attribute("y"), (double?)e.Attribute("z") ?? 0);
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A plan area bounded by closed loops; united regions keep every loop and explode to the outline of their union.</summary>
    public partial class Region : Entity
    {
        private readonly List<List<Point3d>> loops = new List<List<Point3d>>();

        /// <summary>
        /// The normal is fixed to +Z whatever plane the loops lie in; AutoCAD gives the normal of
        /// the region's plane.
        /// </summary>
        public Vector3d Normal => new Vector3d(0, 0, 1);

        /// <summary>One region for each closed curve.</summary>
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments)
        {
            var result = new DBObjectCollection();
            foreach (var o in curveSegments)
            {
                // Each closed curve becomes its own region, and open curves are skipped even when
                // several of them join into a closed loop, which AutoCAD would turn into a region.
                // Arc pieces enter the loop as 16 points, so the outline is a polygon.
                if (!(o is Curve c) || !c.Closed) continue;
                var points = new List<Point3d>();
                foreach (var s in c.Segments())
                    points.AddRange(s.Points().Take(s.Bulge == 0 ? 1 : 16));
                var region = new Region();
                region.loops.Add(points);
                region.SetPropertiesFrom(c);
                result.Add(region);
            }
            return result;
        }

        /// <summary>
        /// The operation argument is ignored and the loops are always merged as a union; AutoCAD
        /// also performs intersection and subtraction. As in AutoCAD, the other region ends up
        /// empty.
        /// </summary>
        public void BooleanOperation(BooleanOperationType operation, Region otherRegion)
        {
            loops.AddRange(otherRegion.loops);
            otherRegion.loops.Clear();
        }

        private bool Inside(double x, double y) => loops.Any(l => Contains(l, x, y));

        private static bool Contains(List<Point3d> loop, double x, double y)
        {
            var inside = false;
            for (int i = 0, j = loop.Count - 1; i < loop.Count; j = i++)
                if ((loop[i].Y > y) != (loop[j].Y > y) &&
                    x < (loop[j].X - loop[i].X) * (y - loop[i].Y) / (loop[j].Y - loop[i].Y) + loop[i].X)
                    inside = !inside;
            return inside;
        }

        /// <summary>The outline of the union as lines: every loop edge, cut where edges cross, kept where the area lies on one side only.</summary>
        public void Explode(DBObjectCollection entitySet)
        {
            // Curved edges were already stored as chords, so exploding gives lines only, where
            // AutoCAD gives arcs for curved edges.
            var edges = loops.SelectMany(l => l.Select((p, i) => (A: p, B: l[(i + 1) % l.Count]))).Where(e => e.A != e.B).ToList();
            var kept = new List<(Point3d A, Point3d B)>();
            foreach (var e in edges)
            {
                var cuts = new List<double> { 0, 1 };
                foreach (var o in edges)
                {
                    double rx = e.B.X - e.A.X, ry = e.B.Y - e.A.Y, sx = o.B.X - o.A.X, sy = o.B.Y - o.A.Y;
                    var den = rx * sy - ry * sx;
                    if (Math.Abs(den) < 1e-15)
                    {
                        // collinear neighbours cut this edge where their ends lie on it
                        foreach (var q in new[] { o.A, o.B })
                        {
                            var t = ((q.X - e.A.X) * rx + (q.Y - e.A.Y) * ry) / (rx * rx + ry * ry);
                            var off = Math.Abs((q.X - e.A.X) * ry - (q.Y - e.A.Y) * rx);
                            if (t > 0 && t < 1 && off < 1e-9) cuts.Add(t);
                        }
                        continue;
                    }
                    var tt = ((o.A.X - e.A.X) * sy - (o.A.Y - e.A.Y) * sx) / den;
                    var u = ((o.A.X - e.A.X) * ry - (o.A.Y - e.A.Y) * rx) / den;
                    if (tt > 0 && tt < 1 && u >= 0 && u <= 1) cuts.Add(tt);
                }
                cuts = cuts.Distinct().OrderBy(t => t).ToList();
                for (var i = 0; i + 1 < cuts.Count; i++)
                {
                    var a = e.A + (e.B - e.A) * cuts[i];
                    var b = e.A + (e.B - e.A) * cuts[i + 1];
                    if (a == b) continue;
                    double mx = (a.X + b.X) / 2, my = (a.Y + b.Y) / 2, len = a.DistanceTo(b);
                    double nx = -(b.Y - a.Y) / len * 1e-6 * Math.Max(1, len), ny = (b.X - a.X) / len * 1e-6 * Math.Max(1, len);
                    if (Inside(mx + nx, my + ny) == Inside(mx - nx, my - ny)) continue;
                    if (kept.Any(k => (k.A == a && k.B == b) || (k.A == b && k.B == a))) continue;
                    kept.Add((a, b));
                }
            }
            foreach (var k in kept)
            {
                var line = new Line(k.A, k.B);
                line.SetPropertiesFrom(this);
                entitySet.Add(line);
            }
        }

        public override Extents3d? Bounds => Extents3d.Of(loops.SelectMany(l => l));

        public override void TransformBy(Matrix3d transform)
        {
            foreach (var l in loops)
                for (var i = 0; i < l.Count; i++) l[i] = l[i].TransformBy(transform);
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            foreach (var l in loops) e.Add(new XElement("Loop", l.Select(Xml.Point)));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            loops.Clear();
            foreach (var l in e.Elements("Loop")) loops.Add(l.Elements("P").Select(Xml.Point).ToList());
        }
    }
}
