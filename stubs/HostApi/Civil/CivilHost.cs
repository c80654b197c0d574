// Stand-in of the CAD host's managed API (civil objects: shared helpers): for the stand-in only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Civil
{
    /// <summary>for the stand-in: the active drawing, model space, and reading/writing of civil data in the drawing file.</summary>
    internal static class CivilHost
    {
        internal static Database ActiveDatabase =>
            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument?.Database;

        /// <summary>Adds an object to the drawing, an entity into model space.</summary>
        internal static ObjectId Add(Database db, DBObject obj)
        {
            var id = db.AddObject(obj);
            if (obj is Autodesk.AutoCAD.DatabaseServices.Entity) obj.OwnerId = db.ModelSpaceId;
            return id;
        }

        internal static T Get<T>(ObjectId id) where T : DBObject =>
            id.IsNull ? null : id.Database.GetObjectInternal(id) as T;

        internal static IEnumerable<T> All<T>(Database db) where T : DBObject =>
            db == null ? Enumerable.Empty<T>() : db.Objects.OfType<T>().Where(o => !o.IsErased);

        internal static string D(double v) => v.ToString("R", CultureInfo.InvariantCulture);

        internal static double Num(XElement e, string name, double fallback = 0)
        {
            var a = e.Attribute(name);
            return a == null ? fallback : double.Parse(a.Value, CultureInfo.InvariantCulture);
        }

        internal static XElement P(double x, double y, double z) =>
            new XElement("P", new XAttribute("x", D(x)), new XAttribute("y", D(y)), new XAttribute("z", D(z)));

        internal static XElement P(double[] p) => P(p[0], p[1], p.Length > 2 ? p[2] : 0);

        internal static double[] ReadP(XElement p) => new[] { Num(p, "x"), Num(p, "y"), Num(p, "z") };

        internal static string Ref(ObjectId id) => id.IsNull ? null : id.Handle.ToString();

        internal static ObjectId Resolve(Database db, XElement e, string name) =>
            db == null ? ObjectId.Null : db.GetObjectIdByHandle((string)e.Attribute(name));

        /// <summary>The vertices of a curve entity (polylines, lines) as x, y, z.</summary>
        internal static List<double[]> CurvePoints(DBObject obj)
        {
            var pts = new List<double[]>();
            switch (obj)
            {
                case Polyline pl:
                    for (int i = 0; i < pl.NumberOfVertices; i++)
                    {
                        var p = pl.GetPoint3dAt(i);
                        pts.Add(new[] { p.X, p.Y, p.Z });
                    }
                    break;
                case Polyline3d p3:
                    foreach (ObjectId vid in p3)
                        if (Get<PolylineVertex3d>(vid) is PolylineVertex3d v) pts.Add(new[] { v.Position.X, v.Position.Y, v.Position.Z });
                    break;
                case Polyline2d p2:
                    foreach (ObjectId vid in p2)
                        if (Get<Vertex2d>(vid) is Vertex2d v) pts.Add(new[] { v.Position.X, v.Position.Y, p2.Elevation });
                    break;
                case Line line:
                    pts.Add(new[] { line.StartPoint.X, line.StartPoint.Y, line.StartPoint.Z });
                    pts.Add(new[] { line.EndPoint.X, line.EndPoint.Y, line.EndPoint.Z });
                    break;
            }
            return pts;
        }

        /// <summary>Makes a polyline in model space: a 2D polyline at the points' elevation, or a 3D polyline.</summary>
        internal static ObjectId AddPolyline(Database db, List<double[]> points, bool threeD)
        {
            bool closed = points.Count > 2 && Math.Abs(points[0][0] - points[points.Count - 1][0]) < 1e-9 && Math.Abs(points[0][1] - points[points.Count - 1][1]) < 1e-9;
            if (closed) points = points.Take(points.Count - 1).ToList();
            if (threeD)
            {
                var p3 = new Polyline3d();
                var id = Add(db, p3);
                foreach (var p in points) p3.AppendVertex(new PolylineVertex3d(new Point3d(p[0], p[1], p[2])));
                p3.Closed = closed;
                return id;
            }
            var pl = new Polyline();
            for (int i = 0; i < points.Count; i++) pl.AddVertexAt(i, new Point2d(points[i][0], points[i][1]), 0, 0, 0);
            pl.Elevation = points.Count > 0 ? points[0][2] : 0;
            pl.Closed = closed;
            return Add(db, pl);
        }
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>A read-only list of the items a civil object hands out.</summary>
    public abstract partial class ItemCollection<T> : IEnumerable<T>
    {
        private readonly List<T> items;
        internal ItemCollection(List<T> items) { this.items = items; }
        public int Count => items.Count;
        public T this[int index] => items[index];
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
