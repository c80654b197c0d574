/*
 * Static numeric helpers for the plug-in: a parse check, rounding to a multiple or to a number of
 * decimals, point geometry on AutoCAD types, and conversions between length, angle and slope
 * units. The methods are independent, except that the 2D triangle area measures its sides with
 * LengthBetweenPoints. The foot conversions read the drawing's UseUSSurveyFoot setting on every
 * call, so the same input can give different results in drawings with different settings.
 * Exceptions in IsPointOnCurve are logged through the application logger instead of being thrown.
 */
using System;
using SolsaTix.Objects;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolsaTix.Classes;
using CalviVex.Modules;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen;

namespace SolsaTix.Modules
{
    public static class Math
    {
        // Conversions
        // https://knowledge.autodesk.com/support/autocad/learn-explore/caas/sfdcarticles/sfdcarticles/The-Help-command-returns-the-incorrect-conversion-factor-For-Miles-to-Meters.html
        // https://www.sciencedirect.com/topics/mathematics/survey-foot

        #region Methods

        public static bool IsNumeric(string input)
        {
            // Parsing follows the current culture, so whether a string such as "1,5" counts as
            // numeric depends on the machine; the parsed value itself is discarded.
            double value;
            return double.TryParse(input, out value);
        }

        public static double RoundUp(double number, double multiple)
        {
            // A zero multiple has nothing to round to, so 0 is returned instead of dividing by
            // zero.
            if (multiple == 0) { return 0; }
            // multiplesign is +1 or -1, the sign of multiple, and takes the place of the 1
            // subtracted in the formula below.
            double multiplesign = multiple / System.Math.Abs(multiple);
            // Example: number 7, multiple 5. (7 + 5 - 1) / 5 = 2.2, floored to 2, and 2 * 5
            // gives 10. Exact multiples stay put: 10 gives 14/5 = 2.8, floored to 2, giving 10.
            return System.Math.Floor((number + multiple - multiplesign) / multiple) * multiple;
        }

        public static double Round(double number, int decimalCount, bool roundUp)
        {
            // Invariant text guarantees the decimal separator is a dot for the string work that
            // follows.
            string tmpString = number.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Truncates the text form rather than rounding, to decimalCount digits after the dot;
            // a whole number or one with fewer digits is padded with zeros. 3.14159 with 3 keeps
            // "3.141".
            if (!tmpString.Contains(".")) { tmpString += "."; }
            tmpString = (tmpString + new string('0', decimalCount)).Substring(0, tmpString.IndexOf(".") + 1 + decimalCount);
            decimal truncated = decimal.Parse(tmpString, System.Globalization.CultureInfo.InvariantCulture);
            // Rounding up happens only when truncation actually dropped digits, so 3.1 with 1
            // decimal stays 3.1. Negative numbers move away from zero: -3.14 with 1 truncates to
            // -3.1, then becomes -3.2.
            if (roundUp && truncated != (decimal)number)
            {
                // One unit is added in the last kept place, so a 9 carries: 3.19 with 1 gives 3.2.
                truncated += (number < 0 ? -1 : 1) * new decimal(1, 0, 0, false, (byte)decimalCount);
            }
            return (double)truncated;
        }

        // https://www.cadtutor.net/forum/showthread.php/62570-polar-point-calculation-help?p=3947719#post3947719
        public static IPoint PolarPoint(this IPoint startPoint, double angle, double distance)
        {
            // angle is in radians, as System.Math.Cos and Sin expect, measured from the positive X
            // axis, and Z is copied unchanged. Example: start (1,1,5), angle π/2, distance 2 gives
            // (1,3,5) up to floating rounding.
            return new Point(startPoint.X + distance * System.Math.Cos(angle), startPoint.Y + (distance * System.Math.Sin(angle)), startPoint.Z);
        }

        public static double AngleFromXAxis(IPoint point1, IPoint point2)
        {
            // Only X and Y are used, so the result is the angle of the plan projection from point1
            // to point2, in radians.
            Autodesk.AutoCAD.Geometry.Vector2d vector = new Vector2d(point2.X - point1.X, point2.Y - point1.Y);
            return vector.Angle;
        }

        public static bool IsPointOnCurve(Curve curve, Point3d point)
        {
            bool retVal = false;

            try
            {
                // extend is false, so the closest point is taken on the curve itself, not on its
                // extension; the point counts as on the curve when it lies within the global
                // equal-point tolerance.
                retVal = (curve.GetClosestPointTo(point, false) - point).Length <= Tolerance.Global.EqualPoint;
            }
            catch (System.Exception ex)
            {
                // Any exception from the curve is logged as a warning, and the method then answers
                // false.
                Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(ex.Message, MELMEVEX_Logger.Enums.LogLevel.Warning));
            }

            return retVal;
        }

        // https://www.mathsisfun.com/geometry/herons-formula.html
        public static double AreaOfTriangle(Point2d pt1, Point2d pt2, Point2d pt3)
        {
            // Heron's formula
            double a = LengthBetweenPoints(pt1, pt2);
            double b = LengthBetweenPoints(pt2, pt3);
            double c = LengthBetweenPoints(pt3, pt1);

            // Example: a 3-4-5 right triangle gives d = 6 and 6 * 3 * 2 * 1 = 36, so the area is
            // 6. Collinear points make one factor zero and the area 0.
            double d = (a + b + c) / 2; // 's' value

            return System.Math.Sqrt(d * (d - a) * (d - b) * (d - c));
        }

        // https://math.stackexchange.com/questions/975378/how-do-i-find-the-area-of-a-triangle-in-3d-space
        public static double AreaOfTriangle(Point3d pt1, Point3d pt2, Point3d pt3)
        {
            double ab1 = pt2.X - pt1.X;
            double ab2 = pt2.Y - pt1.Y;
            double ab3 = pt2.Z - pt1.Z;
            double ac1 = pt3.X - pt1.X;
            double ac2 = pt3.Y - pt1.Y;
            double ac3 = pt3.Z - pt1.Z;
            // These are the components of the cross product AB × AC, with the middle one negated;
            // squaring below makes the sign irrelevant. The length of this vector is twice the
            // triangle's area.
            double cross1 = (ab2 * ac3) - (ab3 * ac2);
            double cross2 = (ab1 * ac3) - (ab3 * ac1);
            double cross3 = (ab1 * ac2) - (ab2 * ac1);
            double valOfReal = System.Math.Sqrt(System.Math.Pow(cross1, 2) + System.Math.Pow(cross2, 2) + System.Math.Pow(cross3, 2));

            // Example: (0,0,0), (1,0,0), (0,1,0) give AB (1,0,0) and AC (0,1,0), a cross product
            // of length 1, and an area of 0.5.
            return 0.5 * valOfReal;
        }

        // https://planetcalc.com/798/
        // https://www.cuemath.com/geometry/distance-between-two-points/
        public static double LengthBetweenPoints(Point2d pt1, Point2d pt2)
        {
            // Plain Euclidean distance in the plane: (0,0) to (3,4) gives 5.
            return System.Math.Sqrt(System.Math.Pow((pt1.X - pt2.X), 2) + System.Math.Pow((pt1.Y - pt2.Y), 2));
        }

        public static double ConvertMeterToFoot(this double meter)
        {
            // Under the same setting, the divisor here is the factor ConvertFootToOther multiplies
            // by for meters, so the two conversions undo each other. Example without the setting:
            // 3.048 meters gives 10 feet.
            if (Civil3D.Settings.DrawingSettings.UnitZoneSettings.UseUSSurveyFoot())
            {
                return meter / 0.3048006096;
            }
            else
            {
                return meter / 0.3048;
            }
        }

        public static double ConvertFootToOther(this double foot, UnitType targetUnit)
        {
            // Starting from the input means any unit without a case below comes back unchanged.
            double retVal = foot;

            switch (targetUnit)
            {
                case UnitType.meter:
                    if (Civil3D.Settings.DrawingSettings.UnitZoneSettings.UseUSSurveyFoot()) { retVal = foot * 0.3048006096; }
                    else { retVal = foot * 0.3048; }
                    break; // Meter
                case UnitType.mile:
                    // 1 / 5280 = 0.000189394.
                    if (Civil3D.Settings.DrawingSettings.UnitZoneSettings.UseUSSurveyFoot()) { retVal = foot * 0.0001893943; }
                    else { retVal = foot * 0.0001893939; }
                    break; // Mile
                case UnitType.kilometer:
                    if (Civil3D.Settings.DrawingSettings.UnitZoneSettings.UseUSSurveyFoot()) { retVal = foot * 0.0003048006; }
                    else { retVal = foot * 0.0003048; }
                    break; // Kilometer
                case UnitType.inch:
                    if (Civil3D.Settings.DrawingSettings.UnitZoneSettings.UseUSSurveyFoot()) { retVal = foot * 12.000024; }
                    else { retVal = foot * 12.0; }
                    break; // Inch
                case UnitType.yard:
                    if (Civil3D.Settings.DrawingSettings.UnitZoneSettings.UseUSSurveyFoot()) { retVal = foot * 0.333334; }
                    else { retVal = foot / 3; }
                    break; // Yard
                case UnitType.centimeter:
                    if (Civil3D.Settings.DrawingSettings.UnitZoneSettings.UseUSSurveyFoot()) { retVal = foot * 30.4800609601; }
                    else { retVal = foot * 30.48; }
                    break; // Centimeter
                case UnitType.decimeter:
                    if (Civil3D.Settings.DrawingSettings.UnitZoneSettings.UseUSSurveyFoot()) { retVal = foot * 3.048006096; }
                    else { retVal = foot * 3.048; }
                    break; // Decimeter
                default:
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// A full circle is 360 degrees, 2π radians or 400 grads, and each conversion below scales
        /// by the ratio of two of these. Example: 90 degrees gives π/2 radians and 100 grads.
        /// </summary>
        public static double DegreesToRadians(double degrees)
        {
            return degrees * (System.Math.PI / 180);
        }

        public static double DegreesToGrads(double degrees)
        {
            return degrees * (400.0 / 360);
        }

        public static double RadiansToDegrees(double rads)
        {
            return rads * (180 / System.Math.PI);
        }

        public static double RadiansToGrads(double rads)
        {
            return rads * (400 / (System.Math.PI * 2));
        }

        public static double GradsToRads(double grads)
        {
            return grads * (System.Math.PI / 200);
        }

        public static double GradsToDegrees(double grads)
        {
            return grads * (360.0 / 400);
        }

        public static double ConvertToDecimal(double value, Settings.Enums.SlopeMode slopeMode)
        {
            // Percentage divides by 100 and per mille by 1000, so 5 % becomes 0.05 and 5 ‰ becomes
            // 0.005; any other mode returns the value unchanged.
            double retVal = value;

            if (slopeMode == Settings.Enums.SlopeMode.Percentage)
            {
                retVal = value / 100;
            }
            if (slopeMode == Settings.Enums.SlopeMode.PerMille)
            {
                retVal = value / 1000;
            }

            return retVal;
        }

        public static double ConvertFromDecimal(this double value, Settings.Enums.SlopeMode slopeMode)
        {
            // This inverts ConvertToDecimal: 0.05 becomes 5 in Percentage mode and 50 in PerMille
            // mode, and other modes pass the value through.
            double retVal = value;

            if (slopeMode == Settings.Enums.SlopeMode.Percentage)
            {
                retVal = value * 100;
            }
            if (slopeMode == Settings.Enums.SlopeMode.PerMille)
            {
                retVal = value * 1000;
            }

            return retVal;
        }

        #endregion // Methods
    }
}
