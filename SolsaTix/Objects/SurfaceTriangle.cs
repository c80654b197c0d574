/*
 * Wraps a Civil 3D TIN surface triangle and answers geometric questions about it: the longest
 * edge, the centroid, the plan direction of the surface normal, where a plan line crosses the
 * triangle's outline, and which triangle lies across an edge containing a given point. The length,
 * centroid and slope queries read vertex locations straight from the wrapped triangle. The
 * intersection and neighbour queries instead build Line or closed Polyline3d entities in model
 * space inside AutoCAD.UsingTransactionAbort and compute against them. The neighbour query returns
 * a new wrapper, so callers can step from one triangle to the next.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using LorroRen.Interfaces;
using SolsaTix.Classes;
using SolsaTix.Modules;

using System;
using System.Collections.Generic;
using System.Linq;

namespace SolsaTix.Objects
{
    public class SurfaceTriangle : ISurfaceTriangle
    {
        #region Private Fields
        /// <summary>
        /// Every member reads vertices and edges from this triangle. The two properties fall back
        /// to NaN or the origin when it is null, but the methods dereference it directly, so they
        /// need a non-null triangle.
        /// </summary>
        private Autodesk.Civil.DatabaseServices.TinSurfaceTriangle _civilTriangle;
        #endregion Private Fields

        #region Public Properties
        /// <summary>
        /// Takes the 3D length of each edge and returns the largest. For edges of length 3, 4 and 5
        /// the result is 5.
        /// </summary>
        public double MaximumLength
        {
            get
            {
                double retVal = Double.NaN;
                if (_civilTriangle != null)
                {
                    Point3d p1 = _civilTriangle.Edge1.Vertex1.Location;
                    Point3d p2 = _civilTriangle.Edge1.Vertex2.Location;
                    double dist1 = p1.DistanceTo(p2);
                    Point3d p3 = _civilTriangle.Edge2.Vertex1.Location;
                    Point3d p4 = _civilTriangle.Edge2.Vertex2.Location;
                    double dist2 = p3.DistanceTo(p4);
                    Point3d p5 = _civilTriangle.Edge3.Vertex1.Location;
                    Point3d p6 = _civilTriangle.Edge3.Vertex2.Location;
                    double dist3 = p5.DistanceTo(p6);
                    List<double> dists = new List<double> { dist1, dist2, dist3 };
                    retVal = dists.Max();
                }
                return retVal;
            }
        }

        /// <summary>
        /// Arithmetic mean of the three vertices, keeping Z. For example, (0,0,0), (3,0,0) and
        /// (0,3,3) give (1,1,1).
        /// </summary>
        public IPoint CenterPoint
        {
            get
            {
                IPoint retVal = new Point(Point2d.Origin);
                if (_civilTriangle != null)
                {
                    Point3d p1 = _civilTriangle.Vertex1.Location;
                    Point3d p2 = _civilTriangle.Vertex2.Location;
                    Point3d p3 = _civilTriangle.Vertex3.Location;
                    Plane pp = new Autodesk.AutoCAD.Geometry.Plane(p1, p2, p3);
                    Vector3d n = pp.Normal;
                    Point3d p = new Point3d((p1.X + p2.X + p3.X) / 3.0, (p1.Y + p2.Y + p3.Y) / 3.0, (p1.Z + p2.Z + p3.Z) / 3.0);
                    retVal = new Point(p);
                }
                return retVal;
            }
        }
        #endregion Public Properties

        #region Public Constructors
        public SurfaceTriangle(TinSurfaceTriangle civilTriangle)
        {
            _civilTriangle = civilTriangle;
        }
        #endregion Public Constructors

        #region Public Methods
        /// <summary>
        /// Returns the plan bearing of the normal in radians from the X axis, using Vector2d.Angle.
        /// Passing up = false reverses the vector, which adds π to the angle modulo 2π. The sign of
        /// the normal follows the vertex order given to Plane, so that order decides which
        /// direction each value of up selects.
        /// </summary>
        public double GetSlopeAngle(bool up)
        {
            Point3d p1 = _civilTriangle.Vertex1.Location;
            Point3d p2 = _civilTriangle.Vertex2.Location;
            Point3d p3 = _civilTriangle.Vertex3.Location;
            Plane pp = new Plane(p1, p2, p3);
            Vector3d n = pp.Normal;
            Point3d pCenter = new Point3d((p1.X + p2.X + p3.X) / 3.0, (p1.Y + p2.Y + p3.Y) / 3.0, (p1.Z + p2.Z + p3.Z) / 3.0);
            // The plane normal is a unit vector, and both ends are then flattened to XY, so v is
            // the horizontal part of the normal. For example, a normal of (0.6, 0, 0.8) gives v =
            // (0.6, 0) and angle 0, while up = false gives (-0.6, 0) and angle π. A level triangle
            // gives a zero-length v, whose angle carries no direction.
            Point3d pNormalEnd = pCenter.Add(n);
            Point2d pCenter2D = new Point2d(pCenter.X, pCenter.Y);
            Point2d pNormalEnd2D = new Point2d(pNormalEnd.X, pNormalEnd.Y);
            Vector2d v = pCenter2D.GetVectorTo(pNormalEnd2D);
            if (!up)
                v = pNormalEnd2D.GetVectorTo(pCenter2D);
            return v.Angle;
        }

        /// <summary>
        /// Intersects the line point1→point2 with the triangle's outline, with both flattened to Z
        /// = 0, so the result always has Z = 0. With no crossing the origin is returned. With one
        /// crossing, that point is returned. With two or more, only the first two are compared, and
        /// the one whose bearing from point1 is closer to the bearing of point2 is kept.
        /// </summary>
        public IPoint GetIntersectionAlongLine(IPoint point1, IPoint point2)
        {
            IPoint retVal = new Point(Point2d.Origin);
            Autodesk.AutoCAD.DatabaseServices.Database db = AutoCAD.Active.Database;
            AutoCAD.UsingTransactionAbort(db, (Transaction tr) =>
            {
                List<IPoint> verts = new List<IPoint>();
                verts.Add(new Point(_civilTriangle.Vertex1.Location));
                verts.Add(new Point(_civilTriangle.Vertex2.Location));
                verts.Add(new Point(_civilTriangle.Vertex3.Location));

                BlockTableRecord btr = AutoCAD.ModelSpace(db, OpenMode.ForWrite);
                Autodesk.AutoCAD.DatabaseServices.Polyline3d pline = new Autodesk.AutoCAD.DatabaseServices.Polyline3d();
                pline.SetDatabaseDefaults();
                btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                foreach (Point vert in verts)
                {
                    // These Point objects are new, built from the vertex locations, so zeroing Z
                    // changes only the outline being built, not the surface.
                    vert.Z = 0.0;
                    Autodesk.AutoCAD.DatabaseServices.PolylineVertex3d pvert = new Autodesk.AutoCAD.DatabaseServices.PolylineVertex3d(vert.AsPoint3d);
                    pline.AppendVertex(pvert);
                    tr.AddNewlyCreatedDBObject(pvert, true);
                }
                pline.Closed = true;
                // The caller's points are flattened in place so the line lies in the plane of the
                // outline. Their Z values are restored straight after the Line is built. Both
                // points must be Point instances, or the casts throw.
                double dbZ1 = point1.Z;
                double dbZ2 = point2.Z;
                point1.Z = 0.0;
                point2.Z = 0.0;
                Autodesk.AutoCAD.DatabaseServices.Line line = new Autodesk.AutoCAD.DatabaseServices.Line(((Point)point1).AsPoint3d, ((Point)point2).AsPoint3d);
                point1.Z = dbZ1;
                point2.Z = dbZ2;
                line.SetDatabaseDefaults();
                btr.AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
                Point3dCollection intPts = new Point3dCollection();
                // ExtendThis treats the line as unbounded. Crossings behind point1 or beyond
                // point2 are therefore reported too, and a line passing through the triangle
                // usually gives two points.
                line.IntersectWith(pline, Intersect.ExtendThis, intPts, IntPtr.Zero, IntPtr.Zero);
                if (intPts.Count == 1)
                {
                    retVal = new Point(intPts[0]);
                }
                else if (intPts.Count > 1)
                {
                    double angO = Modules.Math.AngleFromXAxis(point1, point2);
                    double ang1 = Modules.Math.AngleFromXAxis(point1, new Point(intPts[0]));
                    double ang2 = Modules.Math.AngleFromXAxis(point1, new Point(intPts[1]));

                    // The crossing ahead of point1 lies in the same direction as point2. For
                    // example, with angO = 0.5, a crossing ahead has an angle near 0.5 and a
                    // difference near 0. A crossing behind has an angle near 0.5 + π and a
                    // difference near π, so the crossing ahead wins.
                    double ang1Diff = System.Math.Abs(ang1 - angO);
                    double ang2Diff = System.Math.Abs(ang2 - angO);
                    if (ang1Diff < ang2Diff)
                    {
                        retVal = new Point(intPts[0]);
                    }
                    else
                    {
                        retVal = new Point(intPts[1]);
                    }
                }
            });
            return retVal;
        }

        /// <summary>
        /// Tests Edge1, Edge2 and Edge3 in that order and stops at the first edge the point lies
        /// on. It returns null when the point is on no edge. On a boundary edge GetOtherTriangle
        /// can give null, and the wrapper then holds a null triangle, whose properties return NaN
        /// and the origin.
        /// </summary>
        public ISurfaceTriangle GetNeighboringTriangle(IPoint point)
        {
            ISurfaceTriangle retVal = null;
            Autodesk.AutoCAD.DatabaseServices.Database db = AutoCAD.Active.Database;
            AutoCAD.UsingTransactionAbort(db, (Transaction tr) =>
            {
                BlockTableRecord btr = AutoCAD.ModelSpace(db, OpenMode.ForWrite);

                Autodesk.AutoCAD.DatabaseServices.Line line1 = new Autodesk.AutoCAD.DatabaseServices.Line(_civilTriangle.Edge1.Vertex1.Location,
                                                                                                           _civilTriangle.Edge1.Vertex2.Location);
                line1.SetDatabaseDefaults();
                btr.AppendEntity(line1);
                tr.AddNewlyCreatedDBObject(line1, true);

                Autodesk.AutoCAD.DatabaseServices.Line line2 = new Autodesk.AutoCAD.DatabaseServices.Line(_civilTriangle.Edge2.Vertex1.Location,
                                                                                                           _civilTriangle.Edge2.Vertex2.Location);
                line2.SetDatabaseDefaults();
                btr.AppendEntity(line2);
                tr.AddNewlyCreatedDBObject(line2, true);

                Autodesk.AutoCAD.DatabaseServices.Line line3 = new Autodesk.AutoCAD.DatabaseServices.Line(_civilTriangle.Edge3.Vertex1.Location,
                                                                                                           _civilTriangle.Edge3.Vertex2.Location);
                line3.SetDatabaseDefaults();
                btr.AppendEntity(line3);
                tr.AddNewlyCreatedDBObject(line3, true);

                Curve curve1 = line1;
                // The point is tested with its own Z against edges that keep the vertex
                // elevations.
                if (curve1 != null && Modules.Math.IsPointOnCurve(curve1, ((Point)point).AsPoint3d))
                {
                    retVal = new SurfaceTriangle(GetOtherTriangle(_civilTriangle.Edge1));
                    // This return leaves only the lambda, which stops the remaining edge tests.
                    // The result reaches the caller through the captured retVal.
                    return;
                }

                Curve curve2 = line2;
                if (curve2 != null && Modules.Math.IsPointOnCurve(curve2, ((Point)point).AsPoint3d))
                {
                    retVal = new SurfaceTriangle(GetOtherTriangle(_civilTriangle.Edge2));
                    return;
                }

                Curve curve3 = line3;
                if (curve3 != null && Modules.Math.IsPointOnCurve(curve3, ((Point)point).AsPoint3d))
                {
                    retVal = new SurfaceTriangle(GetOtherTriangle(_civilTriangle.Edge3));
                    return;
                }
            });
            return retVal;
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// An edge has up to two triangles. If Triangle2 is this triangle, Triangle1 is returned.
        /// Otherwise Triangle2 is returned, including when it is null.
        /// </summary>
        private TinSurfaceTriangle GetOtherTriangle(TinSurfaceEdge edge)
        {
            TinSurfaceTriangle t2 = edge.Triangle2;
            if (t2 != null && IsCurrentTriangle(t2))
                return edge.Triangle1;
            return t2;
        }

        /// <summary>
        /// Compares triangles by vertex coordinates rather than by object identity. It is true when
        /// every vertex of t matches some vertex of this triangle within the default tolerance of
        /// Point3d.IsEqualTo.
        /// </summary>
        private bool IsCurrentTriangle(TinSurfaceTriangle t)
        {
            Point3d[] own = { _civilTriangle.Vertex1.Location, _civilTriangle.Vertex2.Location, _civilTriangle.Vertex3.Location };
            Point3d[] other = { t.Vertex1.Location, t.Vertex2.Location, t.Vertex3.Location };
            return other.All(p => own.Any(q => q.IsEqualTo(p)));
        }
        #endregion Private Methods
    }
}
