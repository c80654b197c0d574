/*
 * Kinds of formatting modifier that a label style property can carry, such as precision, rounding,
 * units, and station, grade or angle formats. The members run from 0 to 26 with no gaps.
 */
namespace LorroRen.Enums
{
    public enum LabelStyleModifierType
    {
        DecimalCharacter = 0,
        StationCharacterPosition = 1,
        Capitalization = 2,
        Direction = 3,
        DropLeadingZeroes = 4,
        MinDisplayWidth = 5,
        DropDecimal = 6,
        FormatStation = 7,
        FormatGrade = 8,
        FormatSlope = 9,
        FormatGradeSlope = 10,
        FormatLatLong = 11,
        DigitGroupingSymbol = 12,
        BearingMeasurementType = 13,
        Output = 14,
        OutputStation = 15,
        Precision = 16,
        Prefix = 17,
        Rounding = 18,
        Sign = 19,
        StationCharacter = 20,
        DigitGrouping = 21,
        Unit = 22,
        UnitArea = 23,
        UnitAngle = 24,
        UnitVolume = 25,
        FormatAngle = 26
    }
}
