using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELMEVEX_FrameworkResources.Enums;
using LorroRen.Enums;
using LorroRen.Interfaces.Labels;
using SolsaTix.Modules;
using Settings.Enums;
using Civil3DSettings = SolsaTix.Classes.Civil3D.Settings.DrawingSettings;
using Localization = CalviVex.Localization;
using Station = SolsaTix.Classes.Civil3D.Settings.DrawingSettings.AmbientSettings.Station;
using Elevation = SolsaTix.Classes.Civil3D.Settings.DrawingSettings.AmbientSettings.Elevation;
using Grade = SolsaTix.Classes.Civil3D.Settings.DrawingSettings.AmbientSettings.Grade;
using Slope = SolsaTix.Classes.Civil3D.Settings.DrawingSettings.AmbientSettings.Slope;
using GradeSlope = SolsaTix.Classes.Civil3D.Settings.DrawingSettings.AmbientSettings.GradeSlope;
using Distance = SolsaTix.Classes.Civil3D.Settings.DrawingSettings.AmbientSettings.Distance;
using Coordinate = SolsaTix.Classes.Civil3D.Settings.DrawingSettings.AmbientSettings.Coordinate;
using LatLong = SolsaTix.Classes.Civil3D.Settings.DrawingSettings.AmbientSettings.LatLong;
using Angle = SolsaTix.Classes.Civil3D.Settings.DrawingSettings.AmbientSettings.Angle;
using Area = SolsaTix.Classes.Civil3D.Settings.DrawingSettings.AmbientSettings.Area;
using Dimension = SolsaTix.Classes.Civil3D.Settings.DrawingSettings.AmbientSettings.Dimension;
using Unitless = SolsaTix.Classes.Civil3D.Settings.DrawingSettings.AmbientSettings.Unitless;
using Volume = SolsaTix.Classes.Civil3D.Settings.DrawingSettings.AmbientSettings.Volume;

namespace SolsaTix.Objects.Labels
{
    public class Property : IProperty
    {
        private double _rawDouble = double.NaN;
        private string _rawString = string.Empty;
        private LabelStylePropertyType _propertyType;
        private Dictionary<LabelStyleModifierType, int> _modifiers = new Dictionary<LabelStyleModifierType, int>();
        public string Code
        {
            get
            {
                // This builds "<[Name(m1|m2|...)]>". Each modifier is followed by "|", and the
                // last one is trimmed after the loop.
                string code = "<[" + Name + "(";
                foreach (KeyValuePair<LabelStyleModifierType, int> pair in _modifiers)
                {
                    code += ConvertKeyValue(pair) + "|";
                }
                code = code.Remove(code.Length-1);
                code += ")]>";
                return code;
            }
        }
        /// <summary>
        /// Gives the same per-modifier codes as Code but without the name, the brackets or the
        /// separators.
        /// </summary>
        public string[] RawCodes
        {
            get
            {
                List<string> rawCodes = new List<string>();

                foreach (KeyValuePair<LabelStyleModifierType, int> pair in _modifiers)
                {
                    rawCodes.Add(ConvertKeyValue(pair));
                }

                return rawCodes.ToArray();
            }
        }
        /// <summary>
        /// This returns "???" when neither a number nor text is present. A number takes precedence
        /// over text. Any exception during formatting is swallowed, and the result is then "".
        /// </summary>
        public string Value 
        {
            get
            {
                string value = "";
                try
                {
                    // The text form of NaN is treated the same as no text.
                    if ((string.IsNullOrEmpty(_rawString) || _rawString == Double.NaN.ToString()) && double.IsNaN(_rawDouble))
                    {
                        value = "???";
                    }
                    else if (!double.IsNaN(_rawDouble))
                    {
                        value = FormatNumber();
                    }
                    else if (!string.IsNullOrEmpty(_rawString))
                    {
                        value = ChangeCase();
                    }
                }
                catch (Exception) { }

                return value;
            }
        }
        public string Name { get; }
        public Dictionary<LabelStyleModifierType, int> Modifiers => _modifiers;
        /// <summary>
        /// Sets the display name and the default modifiers for a built-in property type. Each
        /// property type maps to one base type whose defaults come from the drawing's ambient
        /// settings.
        /// </summary>
        public Property(LabelStylePropertyType propertyType, double dValue = double.NaN, string sValue = "")
        {
            _propertyType = propertyType;
            _rawDouble = dValue;
            _rawString = sValue;
            switch (propertyType)
            {
                case LabelStylePropertyType.AlignmentName:
                    Name = Localization.PropertyNames.AlignmentName;
                    SetDefaultProperties(LabelStylePropertyBaseType.String);
                    break;
                case LabelStylePropertyType.AlignmentStation:
                    Name = Localization.PropertyNames.AlignmentStation;
                    SetDefaultProperties(LabelStylePropertyBaseType.Station);
                    break;
                case LabelStylePropertyType.AlignmentOffset:
                    Name = Localization.PropertyNames.AlignmentOffset;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.AlignmentSide:
                    Name = Localization.PropertyNames.AlignmentSide;
                    SetDefaultProperties(LabelStylePropertyBaseType.String);
                    break;
                case LabelStylePropertyType.ConflictText:
                    Name = Localization.PropertyNames.ConflictText;
                    SetDefaultProperties(LabelStylePropertyBaseType.String);
                    break;
                case LabelStylePropertyType.Counter:
                    Name = Localization.PropertyNames.Counter;
                    SetDefaultProperties(LabelStylePropertyBaseType.Unitless);
                    break;
                case LabelStylePropertyType.HigherPipeInnerPipeDiameter:
                    Name = Localization.PropertyNames.HigherPipeInnerPipeDiameter;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.HigherPipeInnerPipeHeight:
                    Name = Localization.PropertyNames.HigherPipeInnerPipeHeight;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.HigherPipeInnerPipeWidth:
                    Name = Localization.PropertyNames.HigherPipeInnerPipeWidth;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.HigherPipeOuterPipeDiameter:
                    Name = Localization.PropertyNames.HigherPipeOuterPipeDiameter;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.HigherPipeOuterPipeHeight:
                    Name = Localization.PropertyNames.HigherPipeOuterPipeHeight;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.HigherPipeOuterPipeWidth:
                    Name = Localization.PropertyNames.HigherPipeOuterPipeWidth;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.HigherPipePartSizeName:
                    Name = Localization.PropertyNames.HigherPipePartSizeName;
                    SetDefaultProperties(LabelStylePropertyBaseType.String);
                    break;
                case LabelStylePropertyType.HigherPipePipeBottom:
                    Name = Localization.PropertyNames.HigherPipeBottomElevation;
                    SetDefaultProperties(LabelStylePropertyBaseType.Elevation);
                    break;
                case LabelStylePropertyType.HigherPipePipeCenterline:
                    Name = Localization.PropertyNames.HigherPipeCenterlineElevation;
                    SetDefaultProperties(LabelStylePropertyBaseType.Elevation);
                    break;
                case LabelStylePropertyType.HigherPipePipeCrown:
                    Name = Localization.PropertyNames.HigherPipeCrownElevation;
                    SetDefaultProperties(LabelStylePropertyBaseType.Elevation);
                    break;
                case LabelStylePropertyType.HigherPipePipeDescription:
                    Name = Localization.PropertyNames.HigherPipeDescription;
                    SetDefaultProperties(LabelStylePropertyBaseType.String);
                    break;
                case LabelStylePropertyType.HigherPipePipeInvert:
                    Name = Localization.PropertyNames.HigherPipeInvertElevation;
                    SetDefaultProperties(LabelStylePropertyBaseType.Elevation);
                    break;
                case LabelStylePropertyType.HigherPipePipeTop:
                    Name = Localization.PropertyNames.HigherPipeTopElevation;
                    SetDefaultProperties(LabelStylePropertyBaseType.Elevation);
                    break;
                case LabelStylePropertyType.LowerPipeInnerPipeDiameter:
                    Name = Localization.PropertyNames.LowerPipeInnerPipeDiameter;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.LowerPipeInnerPipeHeight:
                    Name = Localization.PropertyNames.LowerPipeInnerPipeHeight;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.LowerPipeInnerPipeWidth:
                    Name = Localization.PropertyNames.LowerPipeInnerPipeWidth;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.LowerPipeOuterPipeDiameter:
                    Name = Localization.PropertyNames.LowerPipeOuterPipeDiameter;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.LowerPipeOuterPipeHeight:
                    Name = Localization.PropertyNames.LowerPipeOuterPipeHeight;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.LowerPipeOuterPipeWidth:
                    Name = Localization.PropertyNames.LowerPipeOuterPipeWidth;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.LowerPipePartSizeName:
                    Name = Localization.PropertyNames.LowerPipePartSizeName;
                    SetDefaultProperties(LabelStylePropertyBaseType.String);
                    break;
                case LabelStylePropertyType.LowerPipePipeBottom:
                    Name = Localization.PropertyNames.LowerPipeBottomElevation;
                    SetDefaultProperties(LabelStylePropertyBaseType.Elevation);
                    break;
                case LabelStylePropertyType.LowerPipePipeCenterline:
                    Name = Localization.PropertyNames.LowerPipeCenterlineElevation;
                    SetDefaultProperties(LabelStylePropertyBaseType.Elevation);
                    break;
                case LabelStylePropertyType.LowerPipePipeCrown:
                    Name = Localization.PropertyNames.LowerPipeCrownElevation;
                    SetDefaultProperties(LabelStylePropertyBaseType.Elevation);
                    break;
                case LabelStylePropertyType.LowerPipePipeDescription:
                    Name = Localization.PropertyNames.LowerPipeDescription;
                    SetDefaultProperties(LabelStylePropertyBaseType.String);
                    break;
                case LabelStylePropertyType.LowerPipePipeInvert:
                    Name = Localization.PropertyNames.LowerPipeInvertElevation;
                    SetDefaultProperties(LabelStylePropertyBaseType.Elevation);
                    break;
                case LabelStylePropertyType.LowerPipePipeTop:
                    Name = Localization.PropertyNames.LowerPipeTopElevation;
                    SetDefaultProperties(LabelStylePropertyBaseType.Elevation);
                    break;
                case LabelStylePropertyType.ReferenceAlignmentName:
                    Name = Localization.PropertyNames.ReferenceAlignmentName;
                    SetDefaultProperties(LabelStylePropertyBaseType.String);
                    break;
                case LabelStylePropertyType.ReferenceAlignmentOffset:
                    Name = Localization.PropertyNames.ReferenceAlignmentOffset;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.ReferenceAlignmentSide:
                    Name = Localization.PropertyNames.ReferenceAlignmentSide;
                    SetDefaultProperties(LabelStylePropertyBaseType.String);
                    break;
                case LabelStylePropertyType.ReferenceAlignmentStation:
                    Name = Localization.PropertyNames.ReferenceAlignmentStation;
                    SetDefaultProperties(LabelStylePropertyBaseType.Station);
                    break;
                case LabelStylePropertyType.SeparationDistance:
                    Name = Localization.PropertyNames.SeparationDistance;
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case LabelStylePropertyType.SurfaceName:
                    Name = Localization.PropertyNames.SurfaceName;
                    SetDefaultProperties(LabelStylePropertyBaseType.String);
                    break;
                case LabelStylePropertyType.SurfaceElevation:
                    Name = Localization.PropertyNames.SurfaceElevation;
                    SetDefaultProperties(LabelStylePropertyBaseType.Elevation);
                    break;
                case LabelStylePropertyType.Northing:
                    Name = Localization.PropertyNames.Northing;
                    SetDefaultProperties(LabelStylePropertyBaseType.Coordinate);
                    break;
                case LabelStylePropertyType.Easting:
                    Name = Localization.PropertyNames.Easting;
                    SetDefaultProperties(LabelStylePropertyBaseType.Coordinate);
                    break;
                case LabelStylePropertyType.Longitude:
                    Name = Localization.PropertyNames.Longitude;
                    SetDefaultProperties(LabelStylePropertyBaseType.LatLong);
                    break;
                case LabelStylePropertyType.Latitude:
                    Name = Localization.PropertyNames.Latitude;
                    SetDefaultProperties(LabelStylePropertyBaseType.LatLong);
                    break;
                // An unlisted property type gets an empty name and distance defaults.
                default:
                    Name = "";
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
            }
        }
        /// <summary>
        /// Builds a property for an expression. The expression's result format picks the defaults.
        /// </summary>
        public Property(IExpression expression, double dValue = double.NaN, string sValue = "")
        {
            // -1 is not a member of the enum, which marks the property as expression-based rather
            // than built-in.
            _propertyType = (LabelStylePropertyType)(-1);
            Name = expression.Name;
            _rawDouble = dValue;
            _rawString = sValue;
            // If the result format matches none of these cases, SetDefaultProperties is never
            // called and the modifier set stays empty.
            switch (expression.FormatResultAs)
            {
                case (int)LabelStyleFormatResultsAsType.Angle:
                    SetDefaultProperties(LabelStylePropertyBaseType.Angle);
                    break;
                case (int)LabelStyleFormatResultsAsType.Area:
                    SetDefaultProperties(LabelStylePropertyBaseType.Area);
                    break;
                case (int)LabelStyleFormatResultsAsType.Bearing:
                    SetDefaultProperties(LabelStylePropertyBaseType.Azimuth);
                    break;
                case (int)LabelStyleFormatResultsAsType.Coordinate:
                    SetDefaultProperties(LabelStylePropertyBaseType.Coordinate);
                    break;
                case (int)LabelStyleFormatResultsAsType.DirectionAngle:
                    SetDefaultProperties(LabelStylePropertyBaseType.Direction);
                    break;
                case (int)LabelStyleFormatResultsAsType.DirectionBearing:
                    SetDefaultProperties(LabelStylePropertyBaseType.Direction);
                    break;
                case (int)LabelStyleFormatResultsAsType.Distance:
                    SetDefaultProperties(LabelStylePropertyBaseType.Distance);
                    break;
                case (int)LabelStyleFormatResultsAsType.Double:
                    SetDefaultProperties(LabelStylePropertyBaseType.Double);
                    break;
                case (int)LabelStyleFormatResultsAsType.Elevation:
                    SetDefaultProperties(LabelStylePropertyBaseType.Elevation);
                    break;
                case (int)LabelStyleFormatResultsAsType.Grade:
                    SetDefaultProperties(LabelStylePropertyBaseType.Grade);
                    break;
                case (int)LabelStyleFormatResultsAsType.GradeSlope:
                    SetDefaultProperties(LabelStylePropertyBaseType.GradeSlope);
                    break;
                case (int)LabelStyleFormatResultsAsType.Latitude:
                    SetDefaultProperties(LabelStylePropertyBaseType.LatLong);
                    break;
                case (int)LabelStyleFormatResultsAsType.Longitude:
                    SetDefaultProperties(LabelStylePropertyBaseType.LatLong);
                    break;
                case (int)LabelStyleFormatResultsAsType.Station:
                    SetDefaultProperties(LabelStylePropertyBaseType.Station);
                    break;
                case (int)LabelStyleFormatResultsAsType.Volume:
                    SetDefaultProperties(LabelStylePropertyBaseType.Volume);
                    break;
            }
        }
        /// <summary>
        /// Builds a property from a value and an encoded code such as "&lt;[Name(P2|RN)]&gt;".
        /// </summary>
        public Property(double value, string encoding)
        {
            _rawDouble = value;
            // Name has to be set before AnalyzeEncoding runs, because the "F" branch decides
            // between FormatStation and FormatGradeSlope by looking for "Station" in Name.
            Name = GetName(encoding);
            AnalyzeEncoding(encoding);
        }
        public Property(string value, string encoding)
        {
            // Numeric text is stored as a number so that Value formats it. Any other text is
            // stored for case changes only.
            if (SolsaTix.Modules.Math.IsNumeric(value))
            {
                // double.Parse uses the current culture, so the decimal separator depends on the
                // machine.
                _rawDouble = double.Parse(value);
            }
            else
            {
                _rawString = value;
            }
            // Name has to be set before AnalyzeEncoding runs, because the "F" branch decides
            // between FormatStation and FormatGradeSlope by looking for "Station" in Name.
            Name = GetName(encoding);
            AnalyzeEncoding(encoding);
        }

        /// <summary>
        /// Replaces every modifier with those in the given code. The name and the values are not
        /// touched.
        /// </summary>
        public void UpdateValues(string propertyCode)
        {
            AnalyzeEncoding(propertyCode);
        }

        /// <summary>
        /// This takes the text between "&lt;[" and the first "(". For example "&lt;[Surface
        /// Elevation(P2)]&gt;" gives "Surface Elevation". Input without "&lt;[" gives "".
        /// </summary>
        private string GetName(string encoding)
        {
            string name = "";

            if (encoding.StartsWith("<["))
            {
                name = encoding.Substring(2, encoding.IndexOf("(") - 2);
            }

            return name;
        }
        /// <summary>
        /// This always starts from an empty set. A base type with no case leaves no modifiers, and
        /// Value then formats to "" because Precision is missing.
        /// </summary>
        private void SetDefaultProperties(LabelStylePropertyBaseType baseType)
        {
            _modifiers = new Dictionary<LabelStyleModifierType, int>();

            switch (baseType)
            {
                case LabelStylePropertyBaseType.String:
                    _modifiers.Add(LabelStyleModifierType.Capitalization, 0);
                    break;
                case LabelStylePropertyBaseType.Station:
                    _modifiers.Add(LabelStyleModifierType.Unit, (int)Station.Unit());
                    _modifiers.Add(LabelStyleModifierType.FormatStation, (int)Station.Format());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Station.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Station.Rounding());
                    // DecimalCharacter holds the decimal separator choice here: 0 means "." and 1 means ",".
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Station.Sign());
                    _modifiers.Add(LabelStyleModifierType.StationCharacter, (int)Station.StationCharacter());
                    _modifiers.Add(LabelStyleModifierType.StationCharacterPosition, (int)Station.StationPosition());
                    _modifiers.Add(LabelStyleModifierType.MinDisplayWidth, (int)Station.MinimumDisplayWidth());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                case LabelStylePropertyBaseType.Elevation:
                    _modifiers.Add(LabelStyleModifierType.Unit, (int)Elevation.Unit());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Elevation.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Elevation.Rounding());
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    // DigitGroupingSymbol 1 is "." in FormatNumber.
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, 1);
                    _modifiers.Add(LabelStyleModifierType.DigitGrouping, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Elevation.Sign());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                case LabelStylePropertyBaseType.Grade:
                    _modifiers.Add(LabelStyleModifierType.FormatGrade, (int)Grade.Format());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Grade.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Grade.Rounding());
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, 1);
                    _modifiers.Add(LabelStyleModifierType.DigitGrouping, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Grade.Sign());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                case LabelStylePropertyBaseType.Slope:
                    _modifiers.Add(LabelStyleModifierType.FormatGrade, (int)Grade.Format());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Slope.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Slope.Rounding());
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, 1);
                    _modifiers.Add(LabelStyleModifierType.DigitGrouping, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Slope.Sign());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                case LabelStylePropertyBaseType.GradeSlope:
                    _modifiers.Add(LabelStyleModifierType.FormatGradeSlope, (int)GradeSlope.Format());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)GradeSlope.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)GradeSlope.Rounding());
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, 1);
                    _modifiers.Add(LabelStyleModifierType.DigitGrouping, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)GradeSlope.Sign());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                case LabelStylePropertyBaseType.Distance:
                    _modifiers.Add(LabelStyleModifierType.Unit, (int)Distance.Unit());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Distance.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Distance.Rounding());
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, 1);
                    _modifiers.Add(LabelStyleModifierType.DigitGrouping, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Distance.Sign());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                case LabelStylePropertyBaseType.Coordinate:
                    _modifiers.Add(LabelStyleModifierType.Unit, (int)Coordinate.Unit());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Coordinate.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Coordinate.Rounding());
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Coordinate.Sign());
                    break;
                case LabelStylePropertyBaseType.LatLong:
                    _modifiers.Add(LabelStyleModifierType.Unit, (int)LatLong.Unit());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)LatLong.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)LatLong.Rounding());
                    _modifiers.Add(LabelStyleModifierType.FormatLatLong, (int)LatLong.Format());
                    _modifiers.Add(LabelStyleModifierType.Direction, (int)LatLong.Direction());
                    _modifiers.Add(LabelStyleModifierType.Capitalization, 0);
                    _modifiers.Add(LabelStyleModifierType.DropDecimal, (int)LatLong.DropDecimal());
                    _modifiers.Add(LabelStyleModifierType.DropLeadingZeroes, (int)LatLong.DropLeadingZeroes());
                    break;
                case LabelStylePropertyBaseType.Angle:
                    _modifiers.Add(LabelStyleModifierType.UnitAngle, (int)Angle.Unit());
                    _modifiers.Add(LabelStyleModifierType.FormatAngle, (int)Angle.Format());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Angle.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Angle.Rounding());
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, 1);
                    _modifiers.Add(LabelStyleModifierType.DigitGrouping, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Angle.Sign());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                case LabelStylePropertyBaseType.Area:
                    _modifiers.Add(LabelStyleModifierType.UnitArea, (int)Area.Unit());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Area.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Area.Rounding());
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, 1);
                    _modifiers.Add(LabelStyleModifierType.DigitGrouping, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Area.Sign());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                case LabelStylePropertyBaseType.Azimuth:
                    _modifiers.Add(LabelStyleModifierType.UnitAngle, (int)Angle.Unit());
                    _modifiers.Add(LabelStyleModifierType.FormatAngle, (int)Angle.Format());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Angle.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Angle.Rounding());
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, 1);
                    _modifiers.Add(LabelStyleModifierType.DigitGrouping, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Angle.Sign());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                case LabelStylePropertyBaseType.Dimension:
                    _modifiers.Add(LabelStyleModifierType.Unit, (int)Dimension.Unit());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Dimension.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Dimension.Rounding());
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, 1);
                    _modifiers.Add(LabelStyleModifierType.DigitGrouping, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Dimension.Sign());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                case LabelStylePropertyBaseType.Direction:
                    _modifiers.Add(LabelStyleModifierType.UnitAngle, (int)Angle.Unit());
                    _modifiers.Add(LabelStyleModifierType.FormatAngle, (int)Angle.Format());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Angle.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Angle.Rounding());
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, 1);
                    _modifiers.Add(LabelStyleModifierType.DigitGrouping, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Angle.Sign());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                case LabelStylePropertyBaseType.Unitless:
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Unitless.Precision());
                    _modifiers.Add(LabelStyleModifierType.Prefix, 0);
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Unitless.Rounding());
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, 1);
                    _modifiers.Add(LabelStyleModifierType.DigitGrouping, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Unitless.Sign());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                case LabelStylePropertyBaseType.Double:
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Unitless.Precision());
                    _modifiers.Add(LabelStyleModifierType.Prefix, 0);
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Unitless.Rounding());
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, 1);
                    _modifiers.Add(LabelStyleModifierType.DigitGrouping, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Unitless.Sign());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                case LabelStylePropertyBaseType.Volume:
                    _modifiers.Add(LabelStyleModifierType.UnitVolume, (int)Volume.Unit());
                    _modifiers.Add(LabelStyleModifierType.Precision, (int)Volume.Precision());
                    _modifiers.Add(LabelStyleModifierType.Rounding, (int)Volume.Rounding());
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, 0);
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, 1);
                    _modifiers.Add(LabelStyleModifierType.DigitGrouping, 0);
                    _modifiers.Add(LabelStyleModifierType.Sign, (int)Volume.Sign());
                    _modifiers.Add(LabelStyleModifierType.Output, 0);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Parses a code of "|"-separated modifiers, with or without the "&lt;[Name(" prefix and
        /// the ")]&gt;" suffix.
        /// </summary>
        private void AnalyzeEncoding(string encoding)
        {
            if (encoding.EndsWith(")]>"))
            {
                // TrimEnd with a character array strips any trailing run of ')', ']' and '>'
                // characters, not just the exact suffix.
                encoding = encoding.TrimEnd(")]>".ToCharArray());
            }
            if (encoding.StartsWith("<["))
            {
                encoding = encoding.Substring(encoding.IndexOf("(") + 1);
            }else if(encoding.StartsWith("("))
            {
                encoding = encoding.Substring(1);
            }

            // The modifier set is replaced wholesale, so defaults from the settings do not survive
            // a decode. Dictionary.Add throws if a code names the same modifier twice, for example
            // "P2|P3". Any modifier the code leaves out is absent afterwards, not defaulted.
            _modifiers.Clear();
            
            // An empty code yields one empty entry, which matches no branch and adds nothing.
            string[] codes = encoding.Split('|');

            foreach (string modifier in codes)
            {
                if (modifier.StartsWith("A"))
                {
                    int a = 0;
                    if (modifier.Substring(1).StartsWith("P"))
                    {
                        a = 0;
                    }
                    else if (modifier.Substring(1).StartsWith("C"))
                    {
                        a = 1;
                    }
                    else if (modifier.Substring(1).StartsWith("L"))
                    {
                        a = 2;
                    }
                    _modifiers.Add(LabelStyleModifierType.DecimalCharacter, a);
                }
                else if (modifier.StartsWith("B"))
                {
                    int b;
                    int.TryParse(modifier.Substring(1), out b);
                    // The code stores the digit count one higher than the modifier value.
                    // ConvertKeyValue adds the one back, and FormatNumber uses Value + 1 as the
                    // group size, so "B3" is stored as 2 and groups three digits.
                    _modifiers.Add(LabelStyleModifierType.StationCharacterPosition, b - 1);
                }
                else if (modifier.StartsWith("C"))
                {
                    int c = 0;
                    if (modifier.Substring(1).StartsWith("P"))
                    {
                        c = 0;
                    }
                    else if (modifier.Substring(1).StartsWith("U"))
                    {
                        c = 1;
                    }
                    else if (modifier.Substring(1).StartsWith("L"))
                    {
                        c = 2;
                    }
                    else if (modifier.Substring(1).StartsWith("T"))
                    {
                        c = 3;
                    }
                    _modifiers.Add(LabelStyleModifierType.Capitalization, c);
                }
                else if (modifier.StartsWith("DZ"))
                {
                    int dz = 0;
                    if (modifier.Substring(2).StartsWith("Y"))
                    {
                        dz = 0;
                    }
                    else if (modifier.Substring(2).StartsWith("N"))
                    {
                        dz = 1;
                    }
                    _modifiers.Add(LabelStyleModifierType.DropLeadingZeroes, dz);
                }
                else if (modifier.StartsWith("D"))
                {

                    int d = 0;
                    if (modifier.Substring(1).StartsWith("PSns"))
                    {
                        d = 5;
                    }
                    else if (modifier.Substring(1).StartsWith("PLns"))
                    {
                        d = 6;
                    }
                    else if (modifier.Substring(1).StartsWith("SSns"))
                    {
                        d = 7;
                    }
                    else if (modifier.Substring(1).StartsWith("SLns"))
                    {
                        d = 8;
                    }
                    else if (modifier.Substring(1).StartsWith("PSn"))
                    {
                        d = 0;
                    }
                    else if (modifier.Substring(1).StartsWith("PLn"))
                    {
                        d = 1;
                    }
                    else if (modifier.Substring(1).StartsWith("SS"))
                    {
                        d = 2;
                    }
                    else if (modifier.Substring(1).StartsWith("SLn"))
                    {
                        d = 3;
                    }
                    else if (modifier.Substring(1).StartsWith("Si"))
                    {
                        d = 4;
                    }
                    _modifiers.Add(LabelStyleModifierType.Direction, d);
                }
                else if (modifier.StartsWith("E"))
                {
                    int e = 0;
                    if (modifier.Substring(1).StartsWith("Y"))
                    {
                        e = 0;
                        _modifiers.Add(LabelStyleModifierType.DropDecimal, e);
                    }
                    else if (modifier.Substring(1).StartsWith("N"))
                    {
                        e = 1;
                        _modifiers.Add(LabelStyleModifierType.DropDecimal, e);
                    }
                    else //if value is not "Y" or "N", then the "E" string is the display width
                    {
                        int.TryParse(modifier.Substring(1), out e);
                        _modifiers.Add(LabelStyleModifierType.MinDisplayWidth, e);
                    }
                }
                else if (modifier.StartsWith("F"))
                {
                    int f = 0;
                    if (modifier.Substring(1).StartsWith("Rise"))
                    {
                        f = 0;
                    }
                    else if (modifier.Substring(1).StartsWith("Run"))
                    {
                        f = 1;
                    }
                    // These checks are separate ifs, not else-ifs, so a later match overwrites f
                    // from an earlier one. For example "PMill" first matches "P" (2) and then
                    // "PMill" (4).
                    if (modifier.Substring(1).StartsWith("P"))
                    {
                        //Percent
                        f = 2;
                    }
                    if (modifier.Substring(1).StartsWith("D"))
                    {
                        //Map Station "D" to the other encoding of "D"
                        if (Name.Contains("Station"))
                        {
                            f = 0;
                        }
                        else if (Name.Contains("Latitude") || Name.Contains("Longitude"))
                        {
                            if (modifier.Substring(1).StartsWith("DMSdSp"))
                            {
                                f = 2;
                            }
                            else if (modifier.Substring(1).StartsWith("DMSd"))
                            {
                                f = 1;
                            }
                            else if (modifier.Substring(1).StartsWith("DMSDec"))
                            {
                                f = 3;
                            }
                            else if (modifier.Substring(1).StartsWith("DMSSp"))
                            {
                                f = 4;
                            }
                            else if (modifier.Substring(1).StartsWith("DMSDa"))
                            {
                                f = 5;
                            }
                            else
                            {
                                f = 0;
                            }
                        }
                        else
                        {
                            f = 3;
                        }
                    }
                    if (modifier.Substring(1).StartsWith("PMill"))
                    {
                        //Per Mill
                        f = 4;
                    }
                    if (modifier.Substring(1).StartsWith("SI"))
                    {
                        //Slope Decimal
                        f = 2;
                    }
                    else if (modifier.Substring(1).StartsWith("S"))
                    {
                        //Slope Per Unit
                        f = 1;
                    }

                    //Always double check we're using the right "D"
                    //Assume that if the station property accesses it, it's not Lat/Long
                    if (Name.Contains("Station"))
                    {
                        _modifiers.Add(LabelStyleModifierType.FormatStation, f);
                    }
                    else
                    {
                        _modifiers.Add(LabelStyleModifierType.FormatGradeSlope, f);
                    }
                }
                else if (modifier.StartsWith("G"))
                {
                    //Thousands Separator
                    int g = 0;
                    if (modifier.Substring(1).StartsWith("S"))
                    {
                        g = 0;
                    }
                    else if (modifier.Substring(1).StartsWith("P"))
                    {
                        g = 1;
                    }
                    else if (modifier.Substring(1).StartsWith("C"))
                    {
                        g = 2;
                    }
                    else if (modifier.Substring(1).StartsWith("L"))
                    {
                        g = 3;
                    }
                    _modifiers.Add(LabelStyleModifierType.DigitGroupingSymbol, g);
                }
                else if (modifier.StartsWith("M"))
                {
                    int m = 0;
                    if (modifier.Substring(1).StartsWith("B"))
                    {
                        m = 0;
                    }
                    else if (modifier.Substring(1).StartsWith("N"))
                    {
                        m = 1;
                    }
                    else if (modifier.Substring(1).StartsWith("S"))
                    {
                        m = 2;
                    }
                    _modifiers.Add(LabelStyleModifierType.BearingMeasurementType, m);
                }
                else if (modifier.StartsWith("O"))
                {
                    int o = 0;
                    if (modifier.Substring(1).StartsWith("F"))
                    {
                        o = 0;
                    }
                    else if (modifier.Substring(1).StartsWith("LB"))
                    {
                        o = 4;
                    }
                    else if (modifier.Substring(1).StartsWith("RB"))
                    {
                        o = 5;
                    }
                    else if (modifier.Substring(1).StartsWith("L"))
                    {
                        o = 1;
                    }
                    else if (modifier.Substring(1).StartsWith("R"))
                    {
                        o = 2;
                    }
                    else if (modifier.Substring(1).StartsWith("D"))
                    {
                        o = 3;
                    }
                    else if (modifier.Substring(1).StartsWith("BBD"))
                    {
                        o = 6;
                    }
                    else if (modifier.Substring(1).StartsWith("BC"))
                    {
                        o = 7;
                    }

                    // Values 0 to 3 go to Output and higher values to OutputStation.
                    // FormatNumber reads only Output.
                    if (o < 4)
                    {
                        _modifiers.Add(LabelStyleModifierType.Output, o);
                    }
                    else
                    {
                        _modifiers.Add(LabelStyleModifierType.OutputStation, o);
                    }
                }
                else if (modifier.StartsWith("PR"))
                {
                    int pr;
                    int.TryParse(modifier.Substring(2), out pr);
                    _modifiers.Add(LabelStyleModifierType.Prefix, pr);
                }
                else if (modifier.StartsWith("P"))
                {
                    int p;
                    int.TryParse(modifier.Substring(1), out p);
                    _modifiers.Add(LabelStyleModifierType.Precision, p);
                }
                else if (modifier.StartsWith("R"))
                {
                    int r = 0;
                    if (modifier.Substring(1).StartsWith("N"))
                    {
                        r = 0;
                    }
                    else if (modifier.Substring(1).StartsWith("U"))
                    {
                        r = 1;
                    }
                    else if (modifier.Substring(1).StartsWith("T"))
                    {
                        r = 2;
                    }
                    _modifiers.Add(LabelStyleModifierType.Rounding, r);
                }
                else if (modifier.StartsWith("S"))
                {
                    int s = 0;
                    if (modifier.Substring(1).StartsWith("n"))
                    {
                        s = 0;
                    }
                    else if (modifier.Substring(1).StartsWith("Bn"))
                    {
                        s = 1;
                    }
                    else if (modifier.Substring(1).StartsWith("a"))
                    {
                        s = 2;
                    }
                    else if (modifier.Substring(1).StartsWith("d"))
                    {
                        s = 3;
                    }
                    else if (modifier.Substring(1).StartsWith("BL"))
                    {
                        s = 4;
                    }
                    else if (modifier.Substring(1).StartsWith("BR"))
                    {
                        s = 5;
                    }
                    else if (modifier.Substring(1).StartsWith("Hd"))
                    {
                        s = 6;
                    }
                    _modifiers.Add(LabelStyleModifierType.Sign, s);
                }
                else if (modifier.StartsWith("T"))
                {
                    int t = 0;
                    if (modifier.Substring(1).StartsWith("P"))
                    {
                        t = 0;
                    }
                    else if (modifier.Substring(1).StartsWith("M"))
                    {
                        t = 1;
                    }
                    else if (modifier.Substring(1).StartsWith("A"))
                    {
                        t = 2;
                    }
                    else if (modifier.Substring(1).StartsWith("U"))
                    {
                        t = 3;
                    }
                    else if (modifier.Substring(1).StartsWith("N"))
                    {
                        t = 4;
                    }
                    else if (modifier.Substring(1).StartsWith("FS"))
                    {
                        t = 5;
                    }
                    else if (modifier.Substring(1).StartsWith("C"))
                    {
                        t = 6;
                    }
                    else if (modifier.Substring(1).StartsWith("K"))
                    {
                        t = 7;
                    }
                    _modifiers.Add(LabelStyleModifierType.StationCharacter, t);
                }
                else if (modifier.StartsWith("U"))
                {
                    // Each type starts at -1 so the branch below can tell which family matched.
                    // The chained assignments mark both the family and unitType, so a linear unit
                    // leaves only unitType non-negative.
                    int areaType = -1;
                    int angleType = -1;
                    int volType = -1;
                    int unitType = -1;

                    if (modifier.Substring(1).StartsWith("ft"))
                    {
                        unitType = (int)UnitType.foot;
                    }
                    else if (modifier.Substring(1).StartsWith("mile"))
                    {
                        unitType = (int)UnitType.mile;
                    }
                    else if (modifier.Substring(1).StartsWith("m"))
                    {
                        unitType = (int)UnitType.meter;
                    }
                    else if (modifier.Substring(1).StartsWith("km"))
                    {
                        unitType = (int)UnitType.kilometer;
                    }
                    else if (modifier.Substring(1).StartsWith("in"))
                    {
                        unitType = (int)UnitType.inch;
                    }
                    else if (modifier.Substring(1).StartsWith("yd"))
                    {
                        unitType = (int)UnitType.yard;
                    }
                    else if (modifier.Substring(1).StartsWith("cm"))
                    {
                        unitType = (int)UnitType.centimeter;
                    }
                    else if (modifier.Substring(1).StartsWith("dm"))
                    {
                        unitType = (int)UnitType.decimeter;
                    }
                    //Angle
                    else if (modifier.Substring(1).StartsWith("deg"))
                    {
                        angleType = unitType = (int)AnglesType.Degrees;
                    }
                    else if (modifier.Substring(1).StartsWith("rad"))
                    {
                        angleType = unitType = (int)AnglesType.Radians;
                    }
                    else if (modifier.Substring(1).StartsWith("grads"))
                    {
                        angleType = unitType = (int)AnglesType.Gradians;
                    }
                    //Area
                    else if (modifier.Substring(1).StartsWith("sq_ft"))
                    {
                        areaType = unitType = (int)AreasType.SQFeet;
                    }
                    else if (modifier.Substring(1).StartsWith("sq_yd"))
                    {
                        areaType = unitType = (int)AreasType.SQYards;
                    }
                    else if (modifier.Substring(1).StartsWith("acre"))
                    {
                        areaType = unitType = (int)AreasType.Acres;
                    }
                    else if (modifier.Substring(1).StartsWith("hect"))
                    {
                        areaType = unitType = (int)AreasType.Hectares;
                    }
                    else if (modifier.Substring(1).StartsWith("sq_km"))
                    {
                        areaType = unitType = (int)AreasType.SQKilometers;
                    }
                    else if (modifier.Substring(1).StartsWith("sq_mile"))
                    {
                        areaType = unitType = (int)AreasType.SQMiles;
                    }
                    else if (modifier.Substring(1).StartsWith("sq_m"))
                    {
                        areaType = unitType = (int)AreasType.SQMeters;
                    }
                    //Volume
                    else if (modifier.Substring(1).StartsWith("cu_ft"))
                    {
                        volType = unitType = (int)VolumesType.CYFeet;
                    }
                    else if (modifier.Substring(1).StartsWith("cu_m"))
                    {
                        volType = unitType = (int)VolumesType.CYMeters;
                    }
                    else if (modifier.Substring(1).StartsWith("cu_yd"))
                    {
                        volType = unitType = (int)VolumesType.CYYards;
                    }
                    // When no unit name matched, the letter after "U" is read as a units format
                    // instead, for example "U3" gives Format3D.
                    if (unitType >= 0)
                    {
                        if (areaType >= 0)
                        {
                            _modifiers.Add(LabelStyleModifierType.UnitArea, unitType);
                        }
                        else if (angleType >= 0)
                        {
                            _modifiers.Add(LabelStyleModifierType.UnitAngle, unitType);
                        }
                        else if (volType >= 0)
                        {
                            _modifiers.Add(LabelStyleModifierType.UnitVolume, unitType);
                        }
                        else
                        {
                            _modifiers.Add(LabelStyleModifierType.Unit, unitType);
                        }
                    }
                    else
                    {
                        if (modifier.Substring(1).StartsWith("N"))
                        {
                            unitType = (int)UnitsFormatType.FormatNoUnits;
                        }
                        else if (modifier.Substring(1).StartsWith("3"))
                        {
                            unitType = (int)UnitsFormatType.Format3D;
                        }
                        else if (modifier.Substring(1).StartsWith("2"))
                        {
                            unitType = (int)UnitsFormatType.Format2D;
                        }
                        else if (modifier.Substring(1).StartsWith("4"))
                        {
                            unitType = (int)UnitsFormatType.FormatSurvey;
                        }
                        else if (modifier.Substring(1).StartsWith("L"))
                        {
                            unitType = (int)UnitsFormatType.FormatLinear;
                        }
                        _modifiers.Add(LabelStyleModifierType.DigitGrouping, unitType);
                    }
                }
            }
        }
        /// <summary>
        /// Turns one modifier back into its code text, the inverse of the AnalyzeEncoding branches.
        /// A value with no case of its own yields only the prefix letter, for example Rounding 5
        /// gives "R".
        /// </summary>
        private string ConvertKeyValue(KeyValuePair<LabelStyleModifierType, int> pair)
        {
            string code = "";
            switch (pair.Key)
            {
                case LabelStyleModifierType.Capitalization:
                    code = "C";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "P";
                            break;
                        case 1:
                            code += "U";
                            break;
                        case 2:
                            code += "L";
                            break;
                        case 3:
                            code += "T";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.DecimalCharacter:
                    code = "A";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "P";
                            break;
                        case 1:
                            code += "C";
                            break;
                        case 2:
                            code += "L";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.DigitGrouping:
                    code = "U";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "N";
                            break;
                        case 1:
                            code += "3";
                            break;
                        case 2:
                            code += "2";
                            break;
                        case 3:
                            code += "4";
                            break;
                        case 4:
                            code += "L";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.DigitGroupingSymbol:
                    code = "G";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "S";
                            break;
                        case 1:
                            code += "P";
                            break;
                        case 2:
                            code += "C";
                            break;
                        case 3:
                            code += "L";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.FormatGrade:
                    code = "F";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "P"; //%
                            break;
                        case 1:
                            code += "D";
                            break;
                        case 2:
                            code += "PMill";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.FormatGradeSlope:
                    code = "F";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "Rise";
                            break;
                        case 1:
                            code += "Run";
                            break;
                        case 2:
                            code += "P"; //%
                            break;
                        case 3:
                            code += "D";
                            break;
                        case 4:
                            code += "PMill";
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
                case LabelStyleModifierType.FormatSlope:
                    code = "F";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "Rise";
                            break;
                        case 1:
                            code += "Run";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.FormatStation:
                    code = "F";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "D";
                            break;
                        case 1:
                            code += "S";
                            break;
                        case 2:
                            code += "SI";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.MinDisplayWidth:
                    code = "E" + ((int)pair.Value).ToString();
                    break;
                case LabelStyleModifierType.DropDecimal:
                    code = "E";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "Y";
                            break;
                        case 1:
                            code += "N";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.DropLeadingZeroes:
                    code = "DZ";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "Y";
                            break;
                        case 1:
                            code += "N";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.Direction:
                    code = "D";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "PSn";
                            break;
                        case 1:
                            code += "PLn";
                            break;
                        case 2:
                            code += "SS";
                            break;
                        case 3:
                            code += "SLn";
                            break;
                        case 4:
                            code += "Si";
                            break;
                        case 5:
                            code += "PSns";
                            break;
                        case 6:
                            code += "PLns";
                            break;
                        case 7:
                            code += "SSns";
                            break;
                        case 8:
                            code += "SLns";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.BearingMeasurementType:
                    code = "M";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "B";
                            break;
                        case 1:
                            code += "N";
                            break;
                        case 2:
                            code += "S";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.Output:
                    code = "O";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "F";
                            break;
                        case 1:
                            code += "L";
                            break;
                        case 2:
                            code += "R";
                            break;
                        case 3:
                            code += "D";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.OutputStation:
                    code = "O";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "F";
                            break;
                        case 1:
                            code += "L";
                            break;
                        case 2:
                            code += "R";
                            break;
                        case 3:
                            code += "D";
                            break;
                        case 4:
                            code += "LB";
                            break;
                        case 5:
                            code += "RB";
                            break;
                        case 6:
                            code += "BBD";
                            break;
                        case 7:
                            code += "BC";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.Precision:
                    code = "P" + ((int)pair.Value).ToString();
                    break;
                case LabelStyleModifierType.Prefix:
                    code = "PR" + ((int)pair.Value).ToString();
                    break;
                case LabelStyleModifierType.Rounding:
                    code = "R";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "N";
                            break;
                        case 1:
                            code += "U";
                            break;
                        case 2:
                            code += "T";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.Sign:
                    code = "S";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "n";
                            break;
                        case 1:
                            code += "Bn";
                            break;
                        case 2:
                            code += "a";
                            break;
                        case 3:
                            code += "d";
                            break;
                        case 4:
                            code += "BL";
                            break;
                        case 5:
                            code += "BR";
                            break;
                        case 6:
                            code += "Hd";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.StationCharacter:
                    code = "T";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "P";
                            break;
                        case 1:
                            code += "M";
                            break;
                        case 2:
                            code += "A";
                            break;
                        case 3:
                            code += "U";
                            break;
                        case 4:
                            code += "N";
                            break;
                        case 5:
                            code += "FS";
                            break;
                        case 6:
                            code += "C";
                            break;
                        case 7:
                            code += "K";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.StationCharacterPosition:
                    // This is the inverse of the "B" decode, which subtracts one. A stored 2 is
                    // written as "B3".
                    code = "B" + (pair.Value + 1).ToString();
                    break;
                case LabelStyleModifierType.Unit:
                    code = "U";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "ft";
                            break;
                        case 1:
                            code += "m";
                            break;
                        case 2:
                            code += "mile";
                            break;
                        case 3:
                            code += "km";
                            break;
                        case 4:
                            code += "in";
                            break;
                        case 5:
                            code += "yd";
                            break;
                        case 6:
                            code += "cm";
                            break;
                        case 7:
                            code += "dm";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.UnitAngle:
                    code = "U";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "deg";
                            break;
                        case 1:
                            code += "rad";
                            break;
                        case 2:
                            code += "grads";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.UnitArea:
                    code = "U";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "sq_ft";
                            break;
                        case 1:
                            code += "sq_m";
                            break;
                        case 2:
                            code += "sq_yd";
                            break;
                        case 3:
                            code += "acre";
                            break;
                        case 4:
                            code += "hect";
                            break;
                        case 5:
                            code += "sq_km";
                            break;
                        case 6:
                            code += "sq_mile";
                            break;
                        default:
                            break;
                    }
                    break;
                case LabelStyleModifierType.UnitVolume:
                    code = "U";
                    switch (pair.Value)
                    {
                        case 0:
                            code += "cu_ft";
                            break;
                        case 1:
                            code += "cu_m";
                            break;
                        case 2:
                            code += "cu_yd";
                            break;
                        default:
                            break;
                    }
                    break;
            }

            return code;
        }
        /// <summary>
        /// Applies Capitalization to the text. First throws when that modifier is missing, and
        /// Value then shows "".
        /// </summary>
        private string ChangeCase()
        {
            KeyValuePair<LabelStyleModifierType, int> pair = _modifiers.First(x => x.Key == LabelStyleModifierType.Capitalization);

            string cased = _rawString;
            if (pair.Value == 1)
            {
                //Upper Case
                cased = cased.ToUpper();
            }
            else if (pair.Value == 2)
            {
                //Lower Case
                cased = cased.ToLower();
            }
            else if (pair.Value == 3)
            {
                //Proper Case
                cased = new CultureInfo(CultureInfo.CurrentCulture.LCID).TextInfo.ToTitleCase(cased.ToLower());
            }
            return cased;
        }
        /// <summary>
        /// The order of steps is precision, unit conversion, separators and grouping (or station
        /// layout), rounding, "N" formatting, padding, part selection, and finally the slope ratio
        /// prefix or suffix.
        /// </summary>
        private string FormatNumber()
        {
            // The culture copy is writable, so the separators set below do not affect the shared
            // culture.
            NumberFormatInfo nfi = new CultureInfo(CultureInfo.CurrentCulture.Name, true).NumberFormat;

            string numString = "";
            int eWidth = 0;
            int precision = 0;
            string muchHope = "";

            //Start with Precision to set the number of decimal places
            KeyValuePair <LabelStyleModifierType, int> pair = _modifiers.First(x => x.Key == LabelStyleModifierType.Precision);
            if (pair.Key == LabelStyleModifierType.Precision)
            {
                precision = pair.Value;
                nfi.NumberDecimalDigits = precision;
            }

            // Values are assumed to be in drawing units, feet or meters. A target unit is
            // converted from whichever of the two the drawing uses.
            double val = _rawDouble;
            //Now, in order to do unit conversions, we need to convert the unit of measurement back to its original form first
            //Unit Conversions
            pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.Unit);
            if(pair.Key == LabelStyleModifierType.Unit)
            {
                switch(pair.Value)
                {
                    case (int)UnitType.foot:
                        if (!Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            // For example, 10 m in a metric drawing shown in feet gives about
                            // 32.81.
                            val = val.ConvertMeterToFoot();
                        }
                        break;
                    case (int)UnitType.meter:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val = val.ConvertFootToOther(UnitType.meter);
                        }
                        break;
                    case (int)UnitType.mile:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val = val.ConvertFootToOther(UnitType.mile);
                        }
                        else
                        {
                            // Non-foot, non-meter targets always go through feet. A metric value
                            // is first turned into feet.
                            val = val.ConvertMeterToFoot().ConvertFootToOther(UnitType.mile);
                        }
                        break;
                    case (int)UnitType.kilometer:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val = val.ConvertFootToOther(UnitType.kilometer);
                        }
                        else
                        {
                            val = val.ConvertMeterToFoot().ConvertFootToOther(UnitType.kilometer);
                        }
                        break;
                    case (int)UnitType.inch:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val = val.ConvertFootToOther(UnitType.inch);
                        }
                        else
                        {
                            val = val.ConvertMeterToFoot().ConvertFootToOther(UnitType.inch);
                        }
                        break;
                    case (int)UnitType.yard:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val = val.ConvertFootToOther(UnitType.yard);
                        }
                        else
                        {
                            val = val.ConvertMeterToFoot().ConvertFootToOther(UnitType.yard);
                        }
                        break;
                    case (int)UnitType.centimeter:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val = val.ConvertFootToOther(UnitType.centimeter);
                        }
                        else
                        {
                            val = val.ConvertMeterToFoot().ConvertFootToOther(UnitType.centimeter);
                        }
                        break;
                    case (int)UnitType.decimeter:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val = val.ConvertFootToOther(UnitType.decimeter);
                        }
                        else
                        {
                            val = val.ConvertMeterToFoot().ConvertFootToOther(UnitType.decimeter);
                        }
                        break;
                    default:
                        break;
                }
            }

            //Area
            pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.UnitArea);
            if (pair.Key == LabelStyleModifierType.UnitArea)
            {
                switch (pair.Value)
                {
                    case (int)AreasType.SQFeet:
                        if (!Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            // 10.764 square feet per square meter. For example, 100 m² gives
                            // 1076.4 sq ft.
                            val *= 10.764;
                        }
                        break;
                    case (int)AreasType.SQMeters:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val /= 10.764;
                        }
                        break;
                    case (int)AreasType.SQYards:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val /= 9;
                        }
                        else
                        {
                            val *= 1.196;
                        }
                        break;
                    case (int)AreasType.Acres:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            // 43,560 square feet per acre. For example, 87,120 sq ft gives 2
                            // acres.
                            val /= 43560;
                        }
                        else
                        {
                            val /= 4047;
                        }
                        break;
                    case (int)AreasType.Hectares:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val /= 107600;
                        }
                        else
                        {
                            // 10,000 square meters per hectare. For example, 25,000 m² gives 2.5
                            // ha.
                            val /= 10000;
                        }
                        break;
                    case (int)AreasType.SQKilometers:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val /= 10760000;
                        }
                        else
                        {
                            val /= 1000000;
                        }
                        break;
                    case (int)AreasType.SQMiles:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val /= 27880000;
                        }
                        else
                        {
                            val /= 2590000;
                        }
                        break;
                    default:
                        break;
                }
            }

            //Angular Units
            pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.UnitAngle);
            if(pair.Key == LabelStyleModifierType.UnitAngle)
            {
                switch (pair.Value)
                {
                    // The raw angle is taken to be in degrees.
                    case (int)AnglesType.Degrees:
                        //already degrees
                        break;
                    case (int)AnglesType.Radians:
                        // 180 degrees gives π radians, about 3.1416.
                        val = val * System.Math.PI / 180;
                        break;
                    case (int)AnglesType.Gradians:
                        // 90 degrees gives 100 gradians.
                        val = val * 200 / 180;
                        break;
                    default:
                        break;
                }
            }

            //Volume
            pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.UnitVolume);
            if (pair.Key == LabelStyleModifierType.UnitVolume)
            {
                switch (pair.Value)
                {
                    case (int)VolumesType.CYFeet:
                        if (!Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            // 35.315 cubic feet per cubic meter. For example, 2 m³ gives about
                            // 70.63 cu ft.
                            val *= 35.315;
                        }
                        break;
                    case (int)VolumesType.CYMeters:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val /= 35.315;
                        }
                        break;
                    case (int)VolumesType.CYYards:
                        if (Civil3DSettings.UnitZoneSettings.DrawingUnitIsFeet())
                        {
                            val /= 27;
                        }
                        else
                        {
                            val *= 1.308;
                        }
                        break;
                    default:
                        break;
                }
            }

            //Stations get their own separators and field width
            if (_modifiers.Keys.Contains(LabelStyleModifierType.FormatStation))
            {
                pair = _modifiers.First(x => x.Key == LabelStyleModifierType.FormatStation);
                if (pair.Key == LabelStyleModifierType.FormatStation)
                {
                    switch (pair.Value)
                    {
                        case 0:
                            //Per Station
                            pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.DigitGrouping);
                            if (pair.Key == LabelStyleModifierType.DigitGrouping)
                            {
                                pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.DigitGroupingSymbol);
                                if (pair.Key == LabelStyleModifierType.DigitGroupingSymbol)
                                {
                                    switch (pair.Value)
                                    {
                                        case 0:
                                            nfi.NumberGroupSeparator = " ";
                                            break;
                                        case 1:
                                            nfi.NumberGroupSeparator = ".";
                                            break;
                                        case 2:
                                            nfi.NumberGroupSeparator = ",";
                                            break;
                                        default:
                                            break;
                                    }
                                }

                                pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.DigitGrouping);
                                if (pair.Key == LabelStyleModifierType.DigitGrouping)
                                {
                                    // DigitGrouping 1 groups by 3 (1,234,567), 2 groups by 3 then 2
                                    // (12,34,567), and 3 groups by 4 (123,4567).
                                    switch (pair.Value)
                                    {
                                        case 1:
                                            nfi.NumberGroupSizes = new int[] { 3 };
                                            break;
                                        case 2:
                                            nfi.NumberGroupSizes = new int[] { 3, 2 };
                                            break;
                                        case 3:
                                            nfi.NumberGroupSizes = new int[] { 4 };
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                            break;
                        // Station notation writes the station character as the group separator.
                        // Only the lowest group is split off.
                        case 1:
                            //Station character between the groups
                            pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.StationCharacter);
                            if (pair.Key == LabelStyleModifierType.StationCharacter)
                            {
                                switch (pair.Value)
                                {
                                    case 0:
                                        nfi.NumberGroupSeparator = "+";
                                        break;
                                    case 1:
                                        nfi.NumberGroupSeparator = "-";
                                        break;
                                    case 2:
                                        nfi.NumberGroupSeparator = "A";
                                        break;
                                    case 3:
                                        nfi.NumberGroupSeparator = "_";
                                        break;
                                    case 4:
                                        nfi.NumberGroupSeparator = "";
                                        break;
                                    case 5:
                                        nfi.NumberGroupSeparator = "/";
                                        break;
                                    case 6:
                                        nfi.NumberGroupSeparator = "C";
                                        break;
                                    case 7:
                                        nfi.NumberGroupSeparator = "K";
                                        break;
                                    default:
                                        break;
                                }

                                pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.StationCharacterPosition);
                                if (pair.Key == LabelStyleModifierType.StationCharacterPosition)
                                {
                                    // The trailing 0 stops further grouping. For example, with
                                    // group size 3, 123456.7 becomes "123+456.7".
                                    nfi.NumberGroupSizes = new int[] { pair.Value + 1, 0 };
                                }

                                pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.MinDisplayWidth);
                                if (pair.Key == LabelStyleModifierType.MinDisplayWidth)
                                {
                                    // Width counts all digits, less the decimals and one for the
                                    // separator. For example, width 8 with precision 2 and "+"
                                    // gives 5 leading zeros.
                                    for (int i = 0; i < pair.Value - precision - (nfi.NumberGroupSeparator != "" ? 1 : 0); i++)
                                    {
                                        numString = "0" + numString;
                                        eWidth++;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                //Slope Conversions
                if (_modifiers.Keys.Contains(LabelStyleModifierType.FormatSlope) || _modifiers.Keys.Contains(LabelStyleModifierType.FormatGrade) || _modifiers.Keys.Contains(LabelStyleModifierType.FormatGradeSlope))
                {
                    // FormatGrade takes precedence over FormatGradeSlope. Only values 0 and 2
                    // convert here; any other value leaves the decimal as is.
                    pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.FormatGrade);
                    if (pair.Key == LabelStyleModifierType.FormatGrade)
                    {
                        switch (pair.Value)
                        {
                            case 0:
                                //Percent
                                val = val.ConvertFromDecimal(SlopeMode.Percentage);
                                break;
                            case 2:
                                //Per Mill
                                val = val.ConvertFromDecimal(SlopeMode.PerMille);
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.FormatSlope);
                        if (pair.Key != LabelStyleModifierType.FormatSlope)
                        {
                            pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.FormatGradeSlope);
                            if (pair.Key == LabelStyleModifierType.FormatGradeSlope)
                            {
                                switch (pair.Value)
                                {
                                    case 2:
                                        //Percent
                                        val = val.ConvertFromDecimal(SlopeMode.Percentage);
                                        break;
                                    case 4:
                                        //Per Mill
                                        val = val.ConvertFromDecimal(SlopeMode.PerMille);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }

                //Now that the unit conversion work is done, pad with leading zeros if drop zeros is enabled
                pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.Precision);
                if (pair.Key == LabelStyleModifierType.Precision)
                {
                    for(int i = 0;i < pair.Value; i++)
                    {
                        muchHope += "0";
                    }
                }
                // When Precision is missing this sets 0, but the earlier First call has already
                // thrown in that case.
                nfi.NumberDecimalDigits = pair.Value;

                //Now format decimals
                pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.DecimalCharacter);
                // The DecimalCharacter modifier selects the decimal separator: 0 means "." and 1 means ",".
                // Other values keep the culture's separator.
                if (pair.Key == LabelStyleModifierType.DecimalCharacter)
                {
                    switch(pair.Value)
                    {
                        case 0:
                            nfi.NumberDecimalSeparator = ".";
                            break;
                        case 1:
                            nfi.NumberDecimalSeparator = ",";
                            break;
                        default:
                            break;
                    }
                }

                //Always check Drop Leading Zeros first
                pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.Prefix);
                if (pair.Key == LabelStyleModifierType.Prefix)
                {
                    for (int i = 0; i < pair.Value; i++)
                    {
                        numString = "0" + numString;
                        eWidth++;
                    }
                }

                pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.DigitGroupingSymbol);
                if(pair.Key == LabelStyleModifierType.DigitGroupingSymbol)
                {
                    switch (pair.Value)
                    {
                        case 0:
                            nfi.NumberGroupSeparator = " ";
                            break;
                        case 1:
                            nfi.NumberGroupSeparator = ".";
                            break;
                        case 2:
                            nfi.NumberGroupSeparator = ",";
                            break;
                        default:
                            break;
                    }
                }

                //Then make number groups
                pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.DigitGrouping);
                if(pair.Key == LabelStyleModifierType.DigitGrouping)
                {
                    switch (pair.Value)
                    {
                        case 0:
                            //No Units
                            break;
                        case 4:
                            //Linear
                            break;
                        case 1:
                            nfi.NumberGroupSizes = new int[] { 3 };
                            //3D
                            break;
                        case 2:
                            nfi.NumberGroupSizes = new int[] { 3, 2 };
                            //2D
                            break;
                        case 3:
                            nfi.NumberGroupSizes = new int[] { 4};
                            //Survey
                            break;
                        default:
                            break;
                    }
                }
            }

            // Rounding 0 rounds to the precision, Rounding 1 rounds up and Rounding 2 truncates. No
            // other value changes val here.
            pair = _modifiers.FirstOrDefault(x=>x.Key == LabelStyleModifierType.Rounding);
            if(pair.Key == LabelStyleModifierType.Rounding)
            {
                switch(pair.Value)
                {
                    case 0:
                        //Normal
                        val = System.Math.Round(val, precision);
                        break;
                    case 1:
                        //UpCase
                        val = (double)(System.Math.Ceiling((decimal)val * (decimal)System.Math.Pow(10, precision)) / (decimal)System.Math.Pow(10, precision));
                        break;
                    case 2:
                        //Truncate
                        val = (double)(System.Math.Truncate((decimal)val * (decimal)System.Math.Pow(10, precision)) / (decimal)System.Math.Pow(10, precision));
                        break;
                }
            }
            // "N" applies the group sizes, the separators and the decimal count set above.
            string num = val.ToString("N", nfi);

            // The "A" station character is replaced by the sign of the raw value. For example,
            // 12+34.00 is written with "+" when positive and with "-" otherwise.
            if (num.Contains("A") && !double.IsNaN(_rawDouble))
            {
                if (_rawDouble > 0)
                {
                    num = num.Replace("A", "+");
                }
                else
                {
                    num = num.Replace("A", "-");
                }
            }

            // The number is left-padded with zeros up to eWidth whole digits. Group separators are
            // inserted at the positions that match the units format.
            if (!num.Contains(nfi.NumberDecimalSeparator) || num.Substring(0, num.IndexOf(nfi.NumberDecimalSeparator)).Length < eWidth)
            {
                pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.DigitGrouping);

                int eIndex = 0;
                // j counts the whole digits already there less one, as the separator positions do.
                int eWholeNumCount = num.Length - 1;
                if (num.Contains(nfi.NumberDecimalSeparator))
                {
                    eIndex = num.IndexOf(nfi.NumberDecimalSeparator);
                    eWholeNumCount = num.Substring(0, eIndex).Length - 1;
                }
                for (int j = eWholeNumCount; j < eWidth - 1; j++)
                {
                    if (pair.Key == LabelStyleModifierType.DigitGrouping)
                    {
                        switch (pair.Value)
                        {
                            case 0:
                                //Nunits
                                break;
                            case 4:
                                //Linear
                                break;
                            case 1:
                                if (j == 2 || j == 5)
                                {
                                    //3D
                                    num = nfi.NumberGroupSeparator + num;
                                }
                                break;
                            case 2:
                                if (j == 2 || j == 4 || j == 6)
                                {
                                    //2D
                                    num = nfi.NumberGroupSeparator + num;
                                }
                                break;
                            case 3:
                                //Survey
                                if (j == 3 || j == 7)
                                {
                                    num = nfi.NumberGroupSeparator + num;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    num = "0" + num;
                }
            }

            //Then pad the decimals
            if (num.Substring(num.IndexOf(nfi.NumberDecimalSeparator) + 1).Length < precision)
            {
                // A number without decimals gets a separator so that zeros can be added after it.
                if (!num.Contains(nfi.NumberDecimalSeparator))
                {
                    num += nfi.NumberDecimalSeparator;
                }
                int eIndex = 0;
                int eDecimalCount = 0;
                if (num.Contains(nfi.NumberDecimalSeparator))
                {
                    eIndex = num.IndexOf(nfi.NumberDecimalSeparator);
                    eDecimalCount = num.Substring(0, eIndex).Length;
                }
                for (int k = eDecimalCount; k < precision; k++)
                {
                    num += "0";
                }
            }

            pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.Output);
            if (pair.Key == LabelStyleModifierType.Output)
            {
                // 1 keeps the part before the last decimal separator, 2 keeps the separator and
                // what follows it, and 3 keeps only the separator. Cases 1 and 2 throw when there
                // is no separator, for example at precision 0.
                switch (pair.Value)
                {
                    case 0:
                        break;
                    case 1:
                        num = num.Substring(0, num.LastIndexOf(nfi.NumberDecimalSeparator));
                        break;
                    case 2:
                        num = num.Substring(num.LastIndexOf(nfi.NumberDecimalSeparator));
                        break;
                    case 3:
                        num = nfi.NumberDecimalSeparator;
                        break;
                    default:
                        break;
                }
            }
            pair = _modifiers.FirstOrDefault(x => x.Key == LabelStyleModifierType.FormatGradeSlope);
            if(pair.Key == LabelStyleModifierType.FormatGradeSlope)
            {
                // 0 writes the value as "1:x" and 1 writes it as "x:1". For example, 2.00 becomes
                // "1:2.00" or "2.00:1".
                switch(pair.Value)
                {
                    case 0:
                        num = "1:" + num;
                        break;
                    case 1:
                        num += ":1";
                        break;
                    default:
                        break;
                }
            }
            return num;
        }
    }
}
