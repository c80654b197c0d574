/*
 * Holds a coordinate whose X, Y and Z start as NaN, and measures horizontal distance and grade to
 * another IPoint.
 */
using System;
using LorroRen.Interfaces;

namespace BridaLor.Objects
{
    public class Point : IPoint
    {
        #region Instance Variables

        private double _x = double.NaN;
        private double _y = double.NaN;
        private double _z = double.NaN;
        #endregion

        #region Properties
        /// <summary>
        /// Counts as 3D only when Z is neither zero nor NaN, so a point built from two coordinates,
        /// whose Z stays NaN, is 2D.
        /// </summary>
        bool IPoint.Is3d => _z != 0 && !double.IsNaN(_z);

        public double X
        {
            get => _x;
            set => _x = value;
        }

        public double Y
        {
            get => _y;
            set => _y = value;
        }

        public double Z
        {
            get => _z;
            set => _z = value;
        }
        #endregion

        #region Constructors

        public Point(double x, double y)
        {
            _x = x;
            _y = y;
        }


        public Point(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }
        #endregion


        #region Member Functions


        public double GetGradeToPoint(IPoint otherPoint)
        {
            // Grade is the absolute rise over the horizontal run: from (0,0,0) to (3,4,2) the run
            // is 5 and the grade 0.4. Coincident points give a zero run, so the double division
            // yields infinity or NaN instead of throwing.
            return Math.Abs((Z - otherPoint.Z) / GetDistanceToPoint(otherPoint));
        }


        public double GetDistanceToPoint(IPoint otherPoint, bool horizontal = true)
        {
            var distance = double.NaN;
            if (horizontal)
            {
                distance = Math.Sqrt((otherPoint.X - X) * (otherPoint.X - X) + (otherPoint.Y - Y) * (otherPoint.Y - Y));
            }
            else
            {
                throw new NotImplementedException("Three dimensional distance calculation not implemented at this time.");
            }

            return distance;
        }
        #endregion
    }
}
