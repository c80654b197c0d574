/*
 * Reads Civil3D ambient drawing settings for elevation, grade, grade slope, latitude and
 * longitude, slope, station, unitless and volume values, and checks one unit-zone setting. Results
 * come back as plain integers or a Boolean. Every method takes an optional CivilDocument; when it
 * is null, the method reads SolsaTix.Classes.Civil3D.Active.CivilDocument instead and then follows
 * Settings.DrawingSettings to one property's Value. Precision and width getters return that value
 * unchanged, while enum-typed settings go through a switch that turns each listed member into a
 * fixed small code. No state is kept between calls and no method calls another, so they can be
 * called in any order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.Settings;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace SolsaTix.Classes
{
    public static partial class Civil3D
    {
        public static partial class Settings
        {
            public static partial class DrawingSettings
            {
                public static partial class AmbientSettings
                {
                    /// <summary>
                    /// The nested static classes follow the API path
                    /// civilDocument.Settings.DrawingSettings.AmbientSettings, so a call such as
                    /// Civil3D.Settings.DrawingSettings.AmbientSettings.Elevation.Unit() reads the
                    /// property its class chain names. Elevation's Unit codes match Station.Unit's.
                    /// Its Rounding and Sign codes match those of every other class here that has
                    /// them.
                    /// </summary>
                    public static class Elevation
                    {
                        /// <summary>
                        /// Returns the stored precision with no mapping and no range check, so
                        /// whatever Int32 the setting holds reaches the caller unchanged.
                        /// </summary>
                        public static Int32 Precision(CivilDocument civilDocument = null)
                        {
                            // Only a null argument reaches the active document; a document passed
                            // in is used as given. Each getter repeats this step on its own, so a
                            // series of calls with null resolves the active document once per
                            // call. Passing one document explicitly keeps a series of reads on the
                            // same drawing.
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.Elevation.Precision.Value;
                        }
                        /// <summary>
                        /// Maps the linear unit to codes 0 through 7, running from Inch up to
                        /// Kilometer, with Foot at 1 and UsSurveyFoot at 2.
                        /// </summary>
                        public static Int32 Unit(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            // Each case returns a literal, so the code a caller gets depends only
                            // on which member is listed here; reordering or adding cases changes
                            // the numbers callers receive.
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Elevation.Unit.Value)
                            {
                                case LinearUnitType.Inch: {return 0;}
                                case LinearUnitType.Foot: {return 1;}
                                case LinearUnitType.UsSurveyFoot: {return 2;}
                                case LinearUnitType.Millimeter: {return 3;}
                                case LinearUnitType.Centimeter: {return 4;}
                                case LinearUnitType.Decimeter: {return 5;}
                                case LinearUnitType.Meter: {return 6;}
                                case LinearUnitType.Kilometer: {return 7;}
                                // Any linear unit not listed returns 0, the same code as Inch, so
                                // from the result alone a caller cannot tell an unlisted unit from
                                // inches.
                                default: {return 0;}
                            }
                        }
                        /// <summary>
                        /// Rounding codes are Normal 0, Up 1 and Down 2, here and in every other
                        /// Rounding getter in this class hierarchy.
                        /// </summary>
                        public static Int32 Rounding(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Elevation.Rounding.Value)
                            {
                                case RoundingType.Normal: {return 0;}
                                case RoundingType.Up: {return 1;}
                                case RoundingType.Down: {return 2;}
                                // An unlisted rounding type reads as 0, indistinguishable from
                                // Normal.
                                default: {return 0;}
                            }
                        }
                        /// <summary>
                        /// Sign codes are Standard 0, Positive 1 and Negative 2, the same in each
                        /// Sign getter below. Any other sign type returns 0, like Standard.
                        /// </summary>
                        public static Int32 Sign(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Elevation.Sign.Value)
                            {
                                case SignType.Standard: {return 0;}
                                case SignType.Positive: {return 1;}
                                case SignType.Negative: {return 2;}
                                default: {return 0;}
                            }
                        }
                    }
                    /// <summary>
                    /// Grade getters cover precision, format, rounding and sign, with no unit
                    /// getter.
                    /// </summary>
                    public static class Grade
                    {
                        public static Int32 Precision(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.Grade.Precision.Value;
                        }
                        /// <summary>
                        /// Grade format codes are Ratio 0, Decimal 1 and Percent 2.
                        /// </summary>
                        public static Int32 Format(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Grade.Format.Value)
                            {
                                case GradeFormatType.Ratio: {return 0;}
                                case GradeFormatType.Decimal: {return 1;}
                                case GradeFormatType.Percent: {return 2;}
                                // Unlike most fallbacks in these switches, an unlisted grade
                                // format returns 1, the Decimal code, rather than 0.
                                default: {return 1;}
                            }
                        }
                        public static Int32 Rounding(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Grade.Rounding.Value)
                            {
                                case RoundingType.Normal: {return 0;}
                                case RoundingType.Up: {return 1;}
                                case RoundingType.Down: {return 2;}
                                default: {return 0;}
                            }
                        }
                        public static Int32 Sign(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Grade.Sign.Value)
                            {
                                case SignType.Standard: {return 0;}
                                case SignType.Positive: {return 1;}
                                case SignType.Negative: {return 2;}
                                default: {return 0;}
                            }
                        }
                    }
                    /// <summary>
                    /// Grade-slope format has five listed members, so its numbering differs from
                    /// Grade.Format's even for members both share. For example, Percent is 2 in
                    /// Grade.Format but 4 here, and Decimal is 1 there but 3 here.
                    /// </summary>
                    public static class GradeSlope
                    {
                        public static Int32 Precision(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.GradeSlope.Precision.Value;
                        }
                        /// <summary>
                        /// Codes run Ratio 0, Degree 1, Radian 2, Decimal 3, Percent 4, so the
                        /// angular formats sit between Ratio and Decimal.
                        /// </summary>
                        public static Int32 Format(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.GradeSlope.Format.Value)
                            {
                                case GradeSlopeFormatType.Ratio: {return 0;}
                                case GradeSlopeFormatType.Degree: {return 1;}
                                case GradeSlopeFormatType.Radian: {return 2;}
                                case GradeSlopeFormatType.Decimal: {return 3;}
                                case GradeSlopeFormatType.Percent: {return 4;}
                                // The fallback 1 is the Degree code in this switch. In
                                // Grade.Format and Slope.Format the same fallback 1 stands for
                                // Decimal.
                                default: {return 1;}
                            }
                        }
                        public static Int32 Rounding(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch(civilDocument.Settings.DrawingSettings.AmbientSettings.GradeSlope.Rounding.Value)
                            {
                                case RoundingType.Normal: {return 0;}
                                case RoundingType.Up: {return 1;}
                                case RoundingType.Down: {return 2;}
                                default: {return 0;}
                            }
                        }
                        public static Int32 Sign(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.GradeSlope.Sign.Value)
                            {
                                case SignType.Standard: {return 0;}
                                case SignType.Positive: {return 1;}
                                case SignType.Negative: {return 2;}
                                default: {return 0;}
                            }
                        }
                    }
                    /// <summary>
                    /// LatLong getters read precision, unit, rounding, format and direction, plus
                    /// two display flags for whole numbers and leading zeros.
                    /// </summary>
                    public static class LatLong
                    {
                        public static Int32 Precision(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.LatLong.Precision.Value;
                        }
                        /// <summary>
                        /// Angle units are coded Degree 0, Grad 1 and Radian 2; any other angle
                        /// unit returns 0, like Degree.
                        /// </summary>
                        public static Int32 Unit(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.LatLong.Unit.Value)
                            {
                                case AngleUnitType.Degree: {return 0;}
                                case AngleUnitType.Grad: {return 1;}
                                case AngleUnitType.Radian: {return 2;}
                                default: {return 0;}
                            }
                        }
                        public static Int32 Rounding(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.LatLong.Rounding.Value)
                            {
                                case RoundingType.Normal: {return 0;}
                                case RoundingType.Up: {return 1;}
                                case RoundingType.Down: {return 2;}
                                default: {return 0;}
                            }
                        }
                        /// <summary>
                        /// Format codes run from 0 for DegreesMinutesSeconds to 3 for
                        /// GradsDecimalDegrees; unlisted formats read as 0.
                        /// </summary>
                        public static Int32 Format(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.LatLong.Format.Value)
                            {
                                case AngleFormatType.DegreesMinutesSeconds: {return 0;}
                                case AngleFormatType.NorthingsEastings: {return 1;}
                                case AngleFormatType.DecimalDegrees: {return 2;}
                                case AngleFormatType.GradsDecimalDegrees: {return 3;}
                                default: {return 0;}
                            }
                        }
                        /// <summary>
                        /// The direction codes are not consecutive. The six listed members give 0,
                        /// 1, 3, 5, 6 and 8, so 2, 4 and 7 never come back from this method. A
                        /// caller indexing a table by this result must size it for the gaps.
                        /// </summary>
                        public static Int32 Direction(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.LatLong.Direction.Value)
                            {
                                case LatLongDirectionType.NorthEast: {return 0;}
                                case LatLongDirectionType.NorthWest: {return 1;}
                                case LatLongDirectionType.SouthEast: {return 3;}
                                case LatLongDirectionType.EastNorth: {return 5;}
                                case LatLongDirectionType.EastSouth: {return 6;}
                                case LatLongDirectionType.WestSouth: {return 8;}
                                // Any direction type not among the six returns 0, the same code as
                                // NorthEast.
                                default: {return 0;}
                            }
                        }
                        /// <summary>
                        /// Reads DropDecimalForWholeNumbers and codes Show as 0 and Drop as 1.
                        /// </summary>
                        public static Int32 DropDecimal(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.LatLong.DropDecimalForWholeNumbers.Value)
                            {
                                case DropDecimalWholeType.Show: {return 0;}
                                case DropDecimalWholeType.Drop: {return 1;}
                                // The fallback here is 1, so any other value reads as Drop rather
                                // than Show.
                                default: {return 1;}
                            }
                        }
                        /// <summary>
                        /// Reads DropLeadingZerosForDegrees and uses the same coding as
                        /// DropDecimal: Show 0, Drop 1, and a fallback to 1.
                        /// </summary>
                        public static Int32 DropLeadingZeroes(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.LatLong.DropLeadingZerosForDegrees.Value)
                            {
                                case DropLeadingZeroType.Show: {return 0;}
                                case DropLeadingZeroType.Drop: {return 1;}
                                default: {return 1;}
                            }
                        }
                    }
                    /// <summary>
                    /// Slope getters mirror Grade's set of precision, format, rounding and sign.
                    /// </summary>
                    public static class Slope
                    {
                        public static Int32 Precision(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.Slope.Precision.Value;
                        }
                        /// <summary>
                        /// Slope format lists only Ratio 0 and Decimal 1, which match the first two
                        /// Grade.Format codes. Anything else returns 1, like Decimal.
                        /// </summary>
                        public static Int32 Format(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Slope.Format.Value)
                            {
                                case SlopeFormatType.Ratio: {return 0;}
                                case SlopeFormatType.Decimal: {return 1;}
                                default: {return 1;}
                            }
                        }
                        public static Int32 Rounding(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Slope.Rounding.Value)
                            {
                                case RoundingType.Normal: {return 0;}
                                case RoundingType.Up: {return 1;}
                                case RoundingType.Down: {return 2;}
                                default: {return 0;}
                            }
                        }
                        public static Int32 Sign(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Slope.Sign.Value)
                            {
                                case SignType.Standard: {return 0;}
                                case SignType.Positive: {return 1;}
                                case SignType.Negative: {return 2;}
                                default: {return 0;}
                            }
                        }
                    }
                    /// <summary>
                    /// Station getters read format, precision, minimum display width, unit,
                    /// rounding and sign, and the delimiter character and its position.
                    /// </summary>
                    public static class Station
                    {
                        /// <summary>
                        /// Codes Decimal as 0 and Full as 1. An unlisted format returns 1, the same
                        /// as Full.
                        /// </summary>
                        public static Int32 Format(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Station.Format.Value)
                            {
                                case StationFormatType.Decimal: {return 0;}
                                case StationFormatType.Full: {return 1;}
                                default: {return 1;}
                            }
                        }
                        public static Int32 Precision(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.Station.Precision.Value;
                        }
                        /// <summary>
                        /// Returns the stored minimum display width unchanged, like the Precision
                        /// getters, with no mapping or bounds check.
                        /// </summary>
                        public static Int32 MinimumDisplayWidth(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.Station.MinimumDisplayWidth.Value;
                        }
                        /// <summary>
                        /// Uses the same linear-unit codes as Elevation.Unit, including the
                        /// fallback to 0 shared with Inch, so results from the two can be compared
                        /// directly.
                        /// </summary>
                        public static Int32 Unit(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Station.Unit.Value)
                            {
                                case LinearUnitType.Inch: {return 0;}
                                case LinearUnitType.Foot: {return 1;}
                                case LinearUnitType.UsSurveyFoot: {return 2;}
                                case LinearUnitType.Millimeter: {return 3;}
                                case LinearUnitType.Centimeter: {return 4;}
                                case LinearUnitType.Decimeter: {return 5;}
                                case LinearUnitType.Meter: {return 6;}
                                case LinearUnitType.Kilometer: {return 7;}
                                default: {return 0;}
                            }
                        }
                        public static Int32 Rounding(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Station.Rounding.Value)
                            {
                                case RoundingType.Normal: {return 0;}
                                case RoundingType.Up: {return 1;}
                                case RoundingType.Down: {return 2;}
                                default: {return 0;}
                            }
                        }
                        public static Int32 Sign(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Station.Sign.Value)
                            {
                                case SignType.Standard: {return 0;}
                                case SignType.Positive: {return 1;}
                                case SignType.Negative: {return 2;}
                                default: {return 0;}
                            }
                        }
                        /// <summary>
                        /// Reads StationDelimiterCharacter and returns codes from 0 for Decimal
                        /// through 4 for Plus. Unlisted characters read as 0, like Decimal.
                        /// </summary>
                        public static Int32 StationCharacter(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Station.StationDelimiterCharacter.Value)
                            {
                                case StationDelimiterCharacterType.Decimal: {return 0;}
                                case StationDelimiterCharacterType.Period: {return 1;}
                                case StationDelimiterCharacterType.Underscore: {return 2;}
                                case StationDelimiterCharacterType.Hyphen: {return 3;}
                                case StationDelimiterCharacterType.Plus: {return 4;}
                                default: {return 0;}
                            }
                        }
                        /// <summary>
                        /// Reads StationDelimiterPosition, coding Left 0, Right 1, Both 2,
                        /// NoneLeading 3 and NoneBoth 4.
                        /// </summary>
                        public static Int32 StationPosition(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Station.StationDelimiterPosition.Value)
                            {
                                case StationDelimiterPositionType.Left: {return 0;}
                                case StationDelimiterPositionType.Right: {return 1;}
                                case StationDelimiterPositionType.Both: {return 2;}
                                case StationDelimiterPositionType.NoneLeading: {return 3;}
                                case StationDelimiterPositionType.NoneBoth: {return 4;}
                                // Unlike StationCharacter, the fallback here is 1, the Right code,
                                // not 0.
                                default: {return 1;}
                            }
                        }
                    }
                    /// <summary>
                    /// Unitless values have only precision, rounding and sign getters; there is no
                    /// unit or format to read.
                    /// </summary>
                    public static class Unitless
                    {
                        public static Int32 Precision(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.Unitless.Precision.Value;
                        }
                        public static Int32 Rounding(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Unitless.Rounding.Value)
                            {
                                case RoundingType.Normal: {return 0;}
                                case RoundingType.Up: {return 1;}
                                case RoundingType.Down: {return 2;}
                                default: {return 0;}
                            }
                        }
                        public static Int32 Sign(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Unitless.Sign.Value)
                            {
                                case SignType.Standard: {return 0;}
                                case SignType.Positive: {return 1;}
                                case SignType.Negative: {return 2;}
                                default: {return 0;}
                            }
                        }
                    }
                    /// <summary>
                    /// Volume getters read precision, unit, rounding and sign, and rounding and
                    /// sign use the shared codes.
                    /// </summary>
                    public static class Volume
                    {
                        public static Int32 Precision(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.Volume.Precision.Value;
                        }
                        /// <summary>
                        /// Volume units have their own code set: CubicFeet 0, CubicMeter 1,
                        /// CubicYard 2. Unlisted units read as 0, like CubicFeet.
                        /// </summary>
                        public static Int32 Unit(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Volume.Unit.Value)
                            {
                                case VolumeUnitType.CubicFeet: {return 0;}
                                case VolumeUnitType.CubicMeter: {return 1;}
                                case VolumeUnitType.CubicYard: {return 2;}
                                default: {return 0;}
                            }
                        }
                        public static Int32 Rounding(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Volume.Rounding.Value)
                            {
                                case RoundingType.Normal: {return 0;}
                                case RoundingType.Up: {return 1;}
                                case RoundingType.Down: {return 2;}
                                default: {return 0;}
                            }
                        }
                        public static Int32 Sign(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Volume.Sign.Value)
                            {
                                case SignType.Standard: {return 0;}
                                case SignType.Positive: {return 1;}
                                case SignType.Negative: {return 2;}
                                default: {return 0;}
                            }
                        }
                    }
                }
                public static partial class UnitZoneSettings
                {
                    /// <summary>
                    /// Reads UnitZoneSettings.DrawingUnits rather than an ambient setting, and
                    /// compares it directly with DrawingUnitType.Feet instead of mapping it to a
                    /// code.
                    /// </summary>
                    public static Boolean DrawingUnitIsFeet(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) { civilDocument = SolsaTix.Classes.Civil3D.Active.CivilDocument; }
                        // True only for Feet; every other drawing unit type gives false, so the
                        // result does not say which non-feet unit is set.
                        return civilDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Feet;
                    }
                }
            }
        }
    }
}
