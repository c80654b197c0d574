// Stand-in of the CAD host's managed API (civil surfaces: TIN, grid and volume surfaces): only the members the plug-in calls.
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
    /// A surface: a triangle mesh the stand-in builds from the surface's data (its points, its definition's
    /// contours and boundaries, or for a volume surface the difference of two surfaces). Every answer is
    /// computed from that mesh.
    /// </summary>
    public abstract partial class Surface : Entity
    {
        private TinMesh mesh;
        internal readonly List<Boundary> boundaries = new List<Boundary>();
        internal AnalysisStore analysis = new AnalysisStore();

        internal sealed class Boundary
        {
            internal SurfaceBoundaryType Type;
            internal List<double[]> Points;
        }

        public bool AutoRebuild { get; set; }
        public bool IsVolumeSurface => this is TinVolumeSurface || this is GridVolumeSurface;
        internal int Revision { get; set; }

        /// <summary>The triangle mesh before boundaries are applied.</summary>
        internal abstract TinMesh BuildMesh();

        internal TinMesh Mesh
        {
            get
            {
                if (mesh == null)
                {
                    var m = BuildMesh();
                    foreach (var b in boundaries)
                    {
                        if (b.Points.Count < 3) continue;
                        if (b.Type == SurfaceBoundaryType.Hide) m.Clip(b.Points, false);
                        else if (b.Type != SurfaceBoundaryType.Show) m.Clip(b.Points, true);
                    }
                    mesh = m;
                }
                return mesh;
            }
        }

        /// <summary>Drops the computed mesh after the surface's data changed.</summary>
        internal void Invalidate()
        {
            mesh = null;
            Revision++;
        }

        public SurfaceAnalysis Analysis => new SurfaceAnalysis(this);

        public SurfaceDefinitionBoundaries BoundariesDefinition => new SurfaceDefinitionBoundaries(this);

        public void Rebuild() => Invalidate();

        public double FindElevationAtXY(double x, double y)
        {
            int t = Mesh.FindTriangle(x, y);
            if (t < 0) throw new PointNotOnEntityException("The point is not on the surface.");
            return Mesh.ElevationAt(t, x, y);
        }

        /// <summary>The downhill direction at a point, radians from the X axis.</summary>
        public double FindDirectionAtXY(double x, double y)
        {
            int t = Mesh.FindTriangle(x, y);
            if (t < 0) throw new PointNotOnEntityException("The point is not on the surface.");
            return Mesh.Direction(t);
        }

        public GeneralSurfaceProperties GetGeneralProperties() => new GeneralSurfaceProperties(Mesh, Revision);

        public TerrainSurfaceProperties GetTerrainProperties() => new TerrainSurfaceProperties(Mesh);

        /// <summary>3D polylines along the surface's outer edges (flat in plan).</summary>
        public ObjectIdCollection ExtractBorder(SurfaceExtractionSettingsType settingsType)
        {
            var ids = new ObjectIdCollection();
            foreach (var loop in Mesh.Border())
            {
                var pts = settingsType == SurfaceExtractionSettingsType.Plan ? loop.Select(p => new[] { p[0], p[1], 0.0 }).ToList() : loop;
                ids.Add(CivilHost.AddPolyline(Database, pts, true));
            }
            return ids;
        }

        /// <summary>Polylines where the surface crosses the elevation.</summary>
        public ObjectIdCollection ExtractContoursAt(double elevation)
        {
            var ids = new ObjectIdCollection();
            foreach (var line in Mesh.Contours(elevation))
                ids.Add(CivilHost.AddPolyline(Database, line, false));
            return ids;
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (AutoRebuild) e.SetAttributeValue("autoRebuild", "true");
            if (Revision != 0) e.SetAttributeValue("revision", Revision);
            foreach (var b in boundaries)
                e.Add(new XElement("Boundary", new XAttribute("type", b.Type), b.Points.Select(CivilHost.P)));
            analysis.Write(e);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            AutoRebuild = (string)e.Attribute("autoRebuild") == "true";
            boundaries.Clear();
            foreach (var b in e.Elements("Boundary"))
                boundaries.Add(new Boundary
                {
                    Type = (SurfaceBoundaryType)Enum.Parse(typeof(SurfaceBoundaryType), (string)b.Attribute("type") ?? "Outer"),
                    Points = b.Elements("P").Select(CivilHost.ReadP).ToList()
                });
            analysis = new AnalysisStore();
            analysis.Read(Database, e);
            mesh = null;
            Revision = (int)CivilHost.Num(e, "revision");
        }
    }

    /// <summary>A TIN surface: its points (and triangles when the drawing gives them), plus contours added to its definition.</summary>
    public partial class TinSurface : Surface
    {
        internal readonly List<double[]> points = new List<double[]>();
        internal List<int[]> triangles;
        internal readonly List<List<double[]>> contours = new List<List<double[]>>();

        public TinSurface() { }

        public static ObjectId Create(Database database, string surfaceName)
        {
            var surface = new TinSurface { Name = surfaceName };
            return CivilHost.Add(database, surface);
        }

        internal override TinMesh BuildMesh()
        {
            if (triangles != null && contours.Count == 0) return new TinMesh(points.Select(p => (double[])p.Clone()), triangles.Select(t => (int[])t.Clone()));
            return TinMesh.Triangulate(points.Concat(contours.SelectMany(c => c)));
        }

        public SurfaceDefinitionContours ContoursDefinition => new SurfaceDefinitionContours(this);

        public TinSurfaceProperties GetTinProperties() => new TinSurfaceProperties(Mesh);

        public TinSurfaceTriangleCollection Triangles => new TinSurfaceTriangleCollection(Mesh);

        public TinSurfaceTriangle FindTriangleAtXY(double x, double y)
        {
            int t = Mesh.FindTriangle(x, y);
            if (t < 0) throw new PointNotOnEntityException("The point is not on the surface.");
            return new TinSurfaceTriangle(Mesh, t);
        }

        /// <summary>Pastes another surface in: its points replace this surface's points inside its extent.</summary>
        public void PasteSurface(ObjectId surfaceId)
        {
            var other = CivilHost.Get<Surface>(surfaceId);
            if (other == null) return;
            var pasted = other.Mesh;
            var kept = Mesh.UsedPoints().Where(p => pasted.FindTriangle(p[0], p[1]) < 0).ToList();
            points.Clear();
            points.AddRange(kept);
            points.AddRange(pasted.UsedPoints().Select(p => (double[])p.Clone()));
            triangles = null;
            contours.Clear();
            Invalidate();
        }

        /// <summary>Adds points to the surface; the triangles are made again from all points.</summary>
        public void AddVertices(Point3dCollection points)
        {
            foreach (Point3d p in points) this.points.Add(new[] { p.X, p.Y, p.Z });
            triangles = null;
            Invalidate();
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            foreach (var p in points) e.Add(CivilHost.P(p));
            if (triangles != null)
                foreach (var t in triangles) e.Add(new XElement("T", new XAttribute("a", t[0]), new XAttribute("b", t[1]), new XAttribute("c", t[2])));
            foreach (var c in contours) e.Add(new XElement("Contour", c.Select(CivilHost.P)));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            points.Clear();
            points.AddRange(e.Elements("P").Select(CivilHost.ReadP));
            var t = e.Elements("T").Select(x => new[] { (int)x.Attribute("a"), (int)x.Attribute("b"), (int)x.Attribute("c") }).ToList();
            triangles = t.Count > 0 ? t : null;
            contours.Clear();
            foreach (var c in e.Elements("Contour")) contours.Add(c.Elements("P").Select(CivilHost.ReadP).ToList());
        }
    }

    /// <summary>A grid surface: elevations at points, meshed like a TIN, with its grid spacing and orientation.</summary>
    public partial class GridSurface : Surface
    {
        internal readonly List<double[]> points = new List<double[]>();
        internal double spacingX = 5, spacingY = 5, orientation;

        public GridSurface() { }

        public static ObjectId Create(Database database, string surfaceName, double spacingX, double spacingY, double orientation)
        {
            var surface = new GridSurface { Name = surfaceName, spacingX = spacingX, spacingY = spacingY, orientation = orientation };
            return CivilHost.Add(database, surface);
        }

        internal override TinMesh BuildMesh() => TinMesh.Triangulate(points);

        public GridSurfaceProperties GetGridProperties() => new GridSurfaceProperties(spacingX, spacingY, orientation);

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("spacingX", CivilHost.D(spacingX));
            e.SetAttributeValue("spacingY", CivilHost.D(spacingY));
            e.SetAttributeValue("orientation", CivilHost.D(orientation));
            foreach (var p in points) e.Add(CivilHost.P(p));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            spacingX = CivilHost.Num(e, "spacingX", 5);
            spacingY = CivilHost.Num(e, "spacingY", 5);
            orientation = CivilHost.Num(e, "orientation");
            points.Clear();
            points.AddRange(e.Elements("P").Select(CivilHost.ReadP));
        }
    }

    /// <summary>What the two volume surface kinds share: the base and comparison surfaces and the volumes between them.</summary>
    internal static class VolumeMesh
    {
        internal static TinMesh Build(ObjectId baseId, ObjectId comparisonId, out double cut, out double fill)
        {
            var b = CivilHost.Get<Surface>(baseId);
            var c = CivilHost.Get<Surface>(comparisonId);
            if (b == null || c == null)
            {
                cut = fill = 0;
                return new TinMesh();
            }
            TinMesh.Volumes(b.Mesh, c.Mesh, out cut, out fill, out var difference);
            return difference;
        }

        internal static void Write(XElement e, ObjectId baseId, ObjectId comparisonId)
        {
            e.SetAttributeValue("base", CivilHost.Ref(baseId));
            e.SetAttributeValue("comparison", CivilHost.Ref(comparisonId));
        }
    }

    /// <summary>A TIN volume surface: the comparison surface's elevation less the base surface's; a TIN surface of its own.</summary>
    public partial class TinVolumeSurface : TinSurface
    {
        internal ObjectId baseSurfaceId, comparisonSurfaceId;

        public TinVolumeSurface() { }

        public static ObjectId Create(string surfaceName, ObjectId baseSurfaceId, ObjectId comparisonSurfaceId, ObjectId styleId)
        {
            var db = baseSurfaceId.Database ?? CivilHost.ActiveDatabase;
            var surface = new TinVolumeSurface { Name = surfaceName, baseSurfaceId = baseSurfaceId, comparisonSurfaceId = comparisonSurfaceId, StyleId = styleId };
            return CivilHost.Add(db, surface);
        }

        public static ObjectId Create(string surfaceName, ObjectId baseSurfaceId, ObjectId comparisonSurfaceId) =>
            Create(surfaceName, baseSurfaceId, comparisonSurfaceId, ObjectId.Null);

        internal override TinMesh BuildMesh() => VolumeMesh.Build(baseSurfaceId, comparisonSurfaceId, out _, out _);

        public VolumeSurfaceProperties GetVolumeProperties() => new VolumeSurfaceProperties(Mesh, baseSurfaceId, comparisonSurfaceId);

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            VolumeMesh.Write(e, baseSurfaceId, comparisonSurfaceId);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            baseSurfaceId = CivilHost.Resolve(Database, e, "base");
            comparisonSurfaceId = CivilHost.Resolve(Database, e, "comparison");
        }
    }

    /// <summary>A grid volume surface: as a TIN volume surface, with a grid spacing and orientation.</summary>
    public partial class GridVolumeSurface : Surface
    {
        internal ObjectId baseSurfaceId, comparisonSurfaceId;
        internal double spacingX = 5, spacingY = 5, orientation;

        public GridVolumeSurface() { }

        public static ObjectId Create(string surfaceName, ObjectId baseSurfaceId, ObjectId comparisonSurfaceId, double spacingX, double spacingY, double orientation, ObjectId styleId)
        {
            var db = baseSurfaceId.Database ?? CivilHost.ActiveDatabase;
            var surface = new GridVolumeSurface
            {
                Name = surfaceName, baseSurfaceId = baseSurfaceId, comparisonSurfaceId = comparisonSurfaceId,
                spacingX = spacingX, spacingY = spacingY, orientation = orientation, StyleId = styleId
            };
            return CivilHost.Add(db, surface);
        }

        public static ObjectId Create(string surfaceName, ObjectId baseSurfaceId, ObjectId comparisonSurfaceId, double spacingX, double spacingY, double orientation) =>
            Create(surfaceName, baseSurfaceId, comparisonSurfaceId, spacingX, spacingY, orientation, ObjectId.Null);

        internal override TinMesh BuildMesh() => VolumeMesh.Build(baseSurfaceId, comparisonSurfaceId, out _, out _);

        public GridSurfaceProperties GetGridProperties() => new GridSurfaceProperties(spacingX, spacingY, orientation);

        public VolumeSurfaceProperties GetVolumeProperties() => new VolumeSurfaceProperties(Mesh, baseSurfaceId, comparisonSurfaceId);

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            VolumeMesh.Write(e, baseSurfaceId, comparisonSurfaceId);
            e.SetAttributeValue("spacingX", CivilHost.D(spacingX));
            e.SetAttributeValue("spacingY", CivilHost.D(spacingY));
            e.SetAttributeValue("orientation", CivilHost.D(orientation));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            baseSurfaceId = CivilHost.Resolve(Database, e, "base");
            comparisonSurfaceId = CivilHost.Resolve(Database, e, "comparison");
            spacingX = CivilHost.Num(e, "spacingX", 5);
            spacingY = CivilHost.Num(e, "spacingY", 5);
            orientation = CivilHost.Num(e, "orientation");
        }
    }

    /// <summary>Boundaries of a surface's definition: closed curves that clip its triangles.</summary>
    public sealed partial class SurfaceDefinitionBoundaries
    {
        private readonly Surface surface;
        internal SurfaceDefinitionBoundaries(Surface surface) { this.surface = surface; }

        public void AddBoundaries(ObjectIdCollection boundaryEntities, double midOrdinateDistance, SurfaceBoundaryType boundaryType, bool useNonDestructiveBreakline)
        {
            foreach (ObjectId id in boundaryEntities)
            {
                var pts = CivilHost.CurvePoints(CivilHost.Get<DBObject>(id));
                if (pts.Count >= 3) surface.boundaries.Add(new Surface.Boundary { Type = boundaryType, Points = pts });
            }
            surface.Invalidate();
        }
    }

    /// <summary>Contours of a TIN surface's definition: their vertices become points of the surface.</summary>
    public sealed partial class SurfaceDefinitionContours
    {
        private readonly TinSurface surface;
        internal SurfaceDefinitionContours(TinSurface surface) { this.surface = surface; }

        public void AddContours(ObjectIdCollection contourEntities, double midOrdinateDistance, double maximumDistance, double weedDistance, double weedAngle)
        {
            foreach (ObjectId id in contourEntities)
            {
                var pts = CivilHost.CurvePoints(CivilHost.Get<DBObject>(id));
                if (pts.Count > 0) surface.contours.Add(pts);
            }
            surface.Invalidate();
        }
    }

    public sealed partial class GeneralSurfaceProperties
    {
        internal GeneralSurfaceProperties(TinMesh mesh, int revision)
        {
            var pts = mesh.UsedPoints();
            RevisionNumber = revision;
            NumberOfPoints = pts.Count;
            if (pts.Count == 0) return;
            MinimumElevation = pts.Min(p => p[2]);
            MaximumElevation = pts.Max(p => p[2]);
            MeanElevation = pts.Average(p => p[2]);
            MinimumCoordinateX = pts.Min(p => p[0]);
            MaximumCoordinateX = pts.Max(p => p[0]);
            MinimumCoordinateY = pts.Min(p => p[1]);
            MaximumCoordinateY = pts.Max(p => p[1]);
        }

        public double MinimumElevation { get; }
        public double MaximumElevation { get; }
        public double MeanElevation { get; }
        public int RevisionNumber { get; }
        public int NumberOfPoints { get; }
        public double MinimumCoordinateX { get; }
        public double MaximumCoordinateX { get; }
        public double MinimumCoordinateY { get; }
        public double MaximumCoordinateY { get; }
    }

    /// <summary>Areas and grades (rise over run, in percent) of a surface's triangles; the mean is weighted by plan area.</summary>
    public sealed partial class TerrainSurfaceProperties
    {
        internal TerrainSurfaceProperties(TinMesh mesh)
        {
            int n = mesh.Triangles.Count;
            if (n == 0) return;
            var slopes = Enumerable.Range(0, n).Select(i => mesh.Slope(i) * 100).ToList();
            var areas = Enumerable.Range(0, n).Select(mesh.Area2D).ToList();
            SurfaceArea2D = areas.Sum();
            SurfaceArea3D = Enumerable.Range(0, n).Sum(mesh.Area3D);
            MinimumGradeOrSlope = slopes.Min();
            MaximumGradeOrSlope = slopes.Max();
            MeanGradeOrSlope = SurfaceArea2D > 0 ? slopes.Zip(areas, (s, a) => s * a).Sum() / SurfaceArea2D : slopes.Average();
        }

        public double SurfaceArea2D { get; }
        public double SurfaceArea3D { get; }
        public double MinimumGradeOrSlope { get; }
        public double MaximumGradeOrSlope { get; }
        public double MeanGradeOrSlope { get; }
    }

    public sealed partial class TinSurfaceProperties
    {
        internal TinSurfaceProperties(TinMesh mesh)
        {
            int n = mesh.Triangles.Count;
            NumberOfTriangles = n;
            if (n == 0) return;
            var areas = Enumerable.Range(0, n).Select(mesh.Area2D).ToList();
            MinimumTriangleArea = areas.Min();
            MaximumTriangleArea = areas.Max();
            var lengths = mesh.EdgeLengths().ToList();
            MinimumTriangleLength = lengths.Min();
            MaximumTriangleLength = lengths.Max();
        }

        public int NumberOfTriangles { get; }
        public double MinimumTriangleArea { get; }
        public double MaximumTriangleArea { get; }
        public double MinimumTriangleLength { get; }
        public double MaximumTriangleLength { get; }
    }

    public sealed partial class GridSurfaceProperties
    {
        internal GridSurfaceProperties(double spacingX, double spacingY, double orientation)
        {
            SpacingX = spacingX;
            SpacingY = spacingY;
            Orientation = orientation;
        }

        public double SpacingX { get; }
        public double SpacingY { get; }
        public double Orientation { get; }
    }

    /// <summary>Cut and fill between the base and comparison surfaces, summed over the volume surface's triangle prisms.</summary>
    public sealed partial class VolumeSurfaceProperties
    {
        internal VolumeSurfaceProperties(TinMesh difference, ObjectId baseSurfaceId, ObjectId comparisonSurfaceId)
        {
            BaseSurface = baseSurfaceId;
            ComparisonSurface = comparisonSurfaceId;
            double cut = 0, fill = 0;
            for (int i = 0; i < difference.Triangles.Count; i++)
            {
                TinMesh.Prism(difference.P(i, 0), difference.P(i, 1), difference.P(i, 2), out var positive, out var negative);
                fill += positive;
                cut += negative;
            }
            AdjustedCutVolume = UnadjustedCutVolume = cut;
            AdjustedFillVolume = UnadjustedFillVolume = fill;
            AdjustedNetVolume = UnadjustedNetVolume = fill - cut;
        }

        public double CutFactor { get; } = 1;
        public double FillFactor { get; } = 1;

        public ObjectId BaseSurface { get; }
        public ObjectId ComparisonSurface { get; }
        public double AdjustedCutVolume { get; }
        public double AdjustedFillVolume { get; }
        public double AdjustedNetVolume { get; }
        public double UnadjustedCutVolume { get; }
        public double UnadjustedFillVolume { get; }
        public double UnadjustedNetVolume { get; }
    }

    public sealed partial class TinSurfaceVertex
    {
        internal TinSurfaceVertex(double[] p) { Location = new Point3d(p[0], p[1], p[2]); }
        public Point3d Location { get; }
    }

    public sealed partial class TinSurfaceEdge
    {
        private readonly TinMesh mesh;

        internal TinSurfaceEdge(double[] a, double[] b, TinMesh mesh = null)
        {
            this.mesh = mesh;
            Vertex1 = new TinSurfaceVertex(a);
            Vertex2 = new TinSurfaceVertex(b);
        }
        public TinSurfaceVertex Vertex1 { get; }
        public TinSurfaceVertex Vertex2 { get; }

        /// <summary>The two triangles that share the edge, the one of lower index first, whichever
        /// triangle the edge was read from; Triangle2 is null on the surface's border.</summary>
        public TinSurfaceTriangle Triangle1 => Side(0);
        public TinSurfaceTriangle Triangle2 => Side(1);

        private TinSurfaceTriangle Side(int which)
        {
            if (mesh == null) return null;
            var sides = Enumerable.Range(0, mesh.Triangles.Count)
                .Where(i => mesh.Triangles[i].Count(v => mesh.Points[v][0] == Vertex1.Location.X && mesh.Points[v][1] == Vertex1.Location.Y
                                                       || mesh.Points[v][0] == Vertex2.Location.X && mesh.Points[v][1] == Vertex2.Location.Y) == 2)
                .ToList();
            return which < sides.Count ? new TinSurfaceTriangle(mesh, sides[which]) : null;
        }
    }

    public sealed partial class TinSurfaceTriangle
    {
        internal TinSurfaceTriangle(TinMesh mesh, int index)
        {
            double[] a = mesh.P(index, 0), b = mesh.P(index, 1), c = mesh.P(index, 2);
            // The corners run clockwise seen from above: the normal of the plane through them
            // points down, so its plan projection points uphill, as the plug-in reads it.
            if ((b[0] - a[0]) * (c[1] - a[1]) - (b[1] - a[1]) * (c[0] - a[0]) > 0) { var t = b; b = c; c = t; }
            Vertex1 = new TinSurfaceVertex(a);
            Vertex2 = new TinSurfaceVertex(b);
            Vertex3 = new TinSurfaceVertex(c);
            Edge1 = new TinSurfaceEdge(a, b, mesh);
            Edge2 = new TinSurfaceEdge(b, c, mesh);
            Edge3 = new TinSurfaceEdge(c, a, mesh);
        }
        public TinSurfaceVertex Vertex1 { get; }
        public TinSurfaceVertex Vertex2 { get; }
        public TinSurfaceVertex Vertex3 { get; }
        public TinSurfaceEdge Edge1 { get; }
        public TinSurfaceEdge Edge2 { get; }
        public TinSurfaceEdge Edge3 { get; }
    }

    public sealed partial class TinSurfaceTriangleCollection : IEnumerable<TinSurfaceTriangle>
    {
        private readonly TinMesh mesh;
        internal TinSurfaceTriangleCollection(TinMesh mesh) { this.mesh = mesh; }
        public int Count => mesh.Triangles.Count;
        public IEnumerator<TinSurfaceTriangle> GetEnumerator()
        {
            for (int i = 0; i < mesh.Triangles.Count; i++) yield return new TinSurfaceTriangle(mesh, i);
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
