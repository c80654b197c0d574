/*
 * Wraps an AutoCAD Point3d as the shared point interface and adds distance, grade and conversion
 * helpers. The struct cannot be changed in place, so each coordinate setter rebuilds it with one
 * value replaced. The constructors that take only X and Y fix Z at zero.
 */
using Autodesk.AutoCAD.Geometry;

using System;

namespace SolsaTix.Objects
{
    public class Point : LorroRen.Interfaces.IPoint
    {
        private Autodesk.AutoCAD.Geometry.Point3d pt3d;

        /// <summary>
        /// A point counts as 3D only when Z is non-zero, so (1, 2, 0) built with the three-value
        /// constructor still reports false.
        /// </summary>
        bool LorroRen.Interfaces.IPoint.Is3d => this.pt3d.Z != 0;

        public double X { get => this.pt3d.X; set => this.pt3d = new Autodesk.AutoCAD.Geometry.Point3d(value, this.pt3d.Y, this.pt3d.Z); }

        public double Y { get => this.pt3d.Y; set => this.pt3d = new Autodesk.AutoCAD.Geometry.Point3d(this.pt3d.X, value, this.pt3d.Z); }

        public double Z { get => this.pt3d.Z; set => this.pt3d = new Autodesk.AutoCAD.Geometry.Point3d(this.pt3d.X, this.pt3d.Y, value); }

        public Autodesk.AutoCAD.Geometry.Point2d AsPoint2d => new Autodesk.AutoCAD.Geometry.Point2d(this.pt3d.X, this.pt3d.Y);

        public Autodesk.AutoCAD.Geometry.Point3d AsPoint3d => this.pt3d;

        public Point(double x, double y)
        {
            this.pt3d = new Autodesk.AutoCAD.Geometry.Point3d(x, y, 0);
        }

        public Point(double x, double y, double z)
        {
            this.pt3d = new Autodesk.AutoCAD.Geometry.Point3d(x, y, z);
        }

        public Point(Autodesk.AutoCAD.Geometry.Point3d pt)
        {
            this.pt3d = pt;
        }

        public Point(Autodesk.AutoCAD.Geometry.Point2d pt)
        {
            this.pt3d = new Autodesk.AutoCAD.Geometry.Point3d(pt.X, pt.Y, 0);
        }

        public static explicit operator Point3d(Objects.Point v)
        {
            return new Point3d(v.X, v.Y, v.Z);
        }

        public static explicit operator Point2d(Objects.Point v)
        {
            return new Point2d(v.X, v.Y);
        }

        public double GetGradeToPoint(LorroRen.Interfaces.IPoint otherPoint)
        {
            // Gives the absolute rise over the horizontal run. From (0,0,10) to (3,4,4) the run is
            // 5 and the rise 6, so the grade is 1.2. Points that share X and Y give a zero run and
            // an infinite or NaN result.
            return Math.Abs(((this.Z - otherPoint.Z) / this.GetDistanceToPoint(otherPoint, true)));
        }

        /// <summary>
        /// A call with a single argument binds to this overload rather than the one with the
        /// optional flag, and it always measures the full 3D distance.
        /// </summary>
        public double GetDistanceToPoint(LorroRen.Interfaces.IPoint otherPoint)
        {
            return this.pt3d.DistanceTo(new Autodesk.AutoCAD.Geometry.Point3d(otherPoint.X, otherPoint.Y, otherPoint.Z));
        }

        public double GetDistanceToPoint(LorroRen.Interfaces.IPoint otherPoint, bool horizontal = false)
        {
            double d = double.NaN;
            // With horizontal set, Z is ignored and only the distance in X and Y is measured.
            if (horizontal)
            {
                d = this.AsPoint2d.GetDistanceTo(new Autodesk.AutoCAD.Geometry.Point2d(otherPoint.X, otherPoint.Y));
            }
            else
            {
                d = this.pt3d.DistanceTo(new Autodesk.AutoCAD.Geometry.Point3d(otherPoint.X, otherPoint.Y, otherPoint.Z));
            }
            return d;
        }

        public override string ToString()
        {
            // Each number is formatted with the current culture, so the decimal separator can
            // change with locale.
            return this.X.ToString() + "," + this.Y.ToString() + "," + this.Z.ToString();
        }
    }
}
