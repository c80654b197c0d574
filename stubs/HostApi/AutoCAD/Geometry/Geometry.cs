// Stand-in of the CAD host's managed API (geometry: points, vectors, matrices, planes): only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public static Point2d Origin => new Point2d(0, 0);
        public double GetDistanceTo(Point2d point) => GetVectorTo(point).Length;
        public Vector2d GetVectorTo(Point2d point) => new Vector2d(point.X - X, point.Y - Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
    }

    public partial struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d point) => GetVectorTo(point).Length;
        public Vector3d GetVectorTo(Point3d point) => point - this;
        public Point3d Add(Vector3d vector) => this + vector;
        public Point3d TransformBy(Matrix3d matrix) => matrix.Apply(this);

        /// <summary>The point in the plane's own coordinates.</summary>
        public Point2d Convert2d(Plane plane)
        {
            var v = this - plane.PointOnPlane;
            return new Point2d(v.DotProduct(plane.XAxis), v.DotProduct(plane.YAxis));
        }

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public override string ToString() => "(" + X + "," + Y + "," + Z + ")";

        /// <summary>Equal within the global point tolerance.</summary>
        public static bool operator ==(Point3d a, Point3d b) => a.DistanceTo(b) <= Tolerance.Global.EqualPoint;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public bool IsEqualTo(Point3d point) => this == point;
        public override bool Equals(object obj) => obj is Point3d p && p == this;
        public override int GetHashCode() => 0;
    }

    public partial struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double Length => Math.Sqrt(X * X + Y * Y);
        public static Vector2d operator /(Vector2d v, double f) => new Vector2d(v.X / f, v.Y / f);

        /// <summary>Counterclockwise from +X, 0 to 2π.</summary>
        public double Angle
        {
            get
            {
                var a = Math.Atan2(Y, X);
                return a < 0 ? a + 2 * Math.PI : a;
            }
        }
    }

    public partial struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public Vector3d GetNormal() { var l = Length; return l == 0 ? this : new Vector3d(X / l, Y / l, Z / l); }
        public static Vector3d operator -(Vector3d v) => new Vector3d(-v.X, -v.Y, -v.Z);
        public static Vector3d operator *(Vector3d v, double f) => new Vector3d(v.X * f, v.Y * f, v.Z * f);
    }

    /// <summary>A 4x4 transform applied to column points (p' = M p).</summary>
    public partial struct Matrix3d
    {
        private readonly double[] m;

        private Matrix3d(double[] m) { this.m = m; }

        private double[] Values => m ?? new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        internal static Matrix3d Identity => new Matrix3d(null);

        public static Matrix3d Displacement(Vector3d v) =>
            new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        /// <summary>Rotation by angle (radians, right hand) about the axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new Matrix3d(new double[]
            {
                t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0,
                0, 0, 0, 1
            });
            return Displacement(center - Point3d.Origin) * r * Displacement(Point3d.Origin - center);
        }

        public static Matrix3d PlaneToWorld(Vector3d normal) => PlaneToWorld(new Plane(Point3d.Origin, normal));

        /// <summary>From the plane's coordinates (its X axis, Y axis, normal, origin) to the world.</summary>
        public static Matrix3d PlaneToWorld(Plane plane)
        {
            Vector3d x = plane.XAxis, y = plane.YAxis, z = plane.Normal;
            var o = plane.PointOnPlane;
            return new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            double[] p = a.Values, q = b.Values, r = new double[16];
            for (var i = 0; i < 4; i++)
                for (var j = 0; j < 4; j++)
                    for (var k = 0; k < 4; k++)
                        r[i * 4 + j] += p[i * 4 + k] * q[k * 4 + j];
            return new Matrix3d(r);
        }

        public Matrix3d Inverse()
        {
            var a = (double[])Values.Clone();
            var inv = Identity.Values;
            for (var col = 0; col < 4; col++)
            {
                var pivot = col;
                for (var row = col + 1; row < 4; row++)
                    if (Math.Abs(a[row * 4 + col]) > Math.Abs(a[pivot * 4 + col])) pivot = row;
                if (a[pivot * 4 + col] == 0) throw new InvalidOperationException("Matrix is singular.");
                for (var k = 0; k < 4; k++)
                {
                    var t = a[col * 4 + k]; a[col * 4 + k] = a[pivot * 4 + k]; a[pivot * 4 + k] = t;
                    t = inv[col * 4 + k]; inv[col * 4 + k] = inv[pivot * 4 + k]; inv[pivot * 4 + k] = t;
                }
                var d = a[col * 4 + col];
                for (var k = 0; k < 4; k++) { a[col * 4 + k] /= d; inv[col * 4 + k] /= d; }
                for (var row = 0; row < 4; row++)
                {
                    if (row == col) continue;
                    var f = a[row * 4 + col];
                    for (var k = 0; k < 4; k++) { a[row * 4 + k] -= f * a[col * 4 + k]; inv[row * 4 + k] -= f * inv[col * 4 + k]; }
                }
            }
            return new Matrix3d(inv);
        }

        internal Point3d Apply(Point3d p)
        {
            var v = Values;
            return new Point3d(
                v[0] * p.X + v[1] * p.Y + v[2] * p.Z + v[3],
                v[4] * p.X + v[5] * p.Y + v[6] * p.Z + v[7],
                v[8] * p.X + v[9] * p.Y + v[10] * p.Z + v[11]);
        }

        internal Vector3d Apply(Vector3d p)
        {
            var v = Values;
            return new Vector3d(
                v[0] * p.X + v[1] * p.Y + v[2] * p.Z,
                v[4] * p.X + v[5] * p.Y + v[6] * p.Z,
                v[8] * p.X + v[9] * p.Y + v[10] * p.Z);
        }
    }

    /// <summary>A plane by a point and a unit normal; its X and Y axes follow the arbitrary-axis rule.</summary>
    public sealed partial class Plane : IDisposable
    {
        /// <summary>
        /// Dispose releases nothing here, whereas in the host a Plane wraps a native geometry
        /// object that Dispose frees.
        /// </summary>
        public void Dispose() { }

        public Plane(Point3d origin, Vector3d normal)
        {
            PointOnPlane = origin;
            Normal = normal.GetNormal();
        }

        public Plane(Point3d point1, Point3d point2, Point3d point3)
            : this(point1, (point2 - point1).CrossProduct(point3 - point1)) { }

        internal Point3d PointOnPlane { get; }
        public Vector3d Normal { get; }

        internal Vector3d XAxis
        {
            get
            {
                var n = Normal;
                var w = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? new Vector3d(0, 1, 0) : new Vector3d(0, 0, 1);
                return w.CrossProduct(n).GetNormal();
            }
        }

        internal Vector3d YAxis => Normal.CrossProduct(XAxis).GetNormal();
    }

    public sealed partial class Tolerance
    {
        private Tolerance(double equalPoint) { EqualPoint = equalPoint; }
        public static Tolerance Global { get; } = new Tolerance(1e-10);
        public double EqualPoint { get; }
    }

    public partial class Point3dCollection : IEnumerable<Point3d>
    {
        private readonly List<Point3d> items = new List<Point3d>();
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] points) { items.AddRange(points); }
        public int Add(Point3d value) { items.Add(value); return items.Count - 1; }
        public int Count => items.Count;
        public Point3d this[int index] { get => items[index]; set => items[index] = value; }
        public IEnumerator<Point3d> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public partial class Point2dCollection : IEnumerable<Point2d>
    {
        private readonly List<Point2d> items = new List<Point2d>();
        public Point2dCollection() { }
        public int Add(Point2d value) { items.Add(value); return items.Count - 1; }
        public int Count => items.Count;
        public Point2d this[int index] { get => items[index]; set => items[index] = value; }
        public Point2dCollectionEnumerator GetEnumerator() => new Point2dCollectionEnumerator(items.ToArray());
        IEnumerator<Point2d> IEnumerable<Point2d>.GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public sealed partial class Point2dCollectionEnumerator : IEnumerator<Point2d>
    {
        private readonly Point2d[] items;
        private int index = -1;
        internal Point2dCollectionEnumerator(Point2d[] items) { this.items = items; }
        public Point2d Current => items[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < items.Length;
        public void Reset() => index = -1;
        public void Dispose() { }
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public partial class IntegerCollection : System.Collections.Generic.List<int> { }
}
