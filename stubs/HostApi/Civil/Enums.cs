// Stand-in of the CAD host's managed API (civil enumerations): only the members the plug-in calls.
namespace Autodesk.Civil
{
    public enum AngleFormatType { DecimalDegrees, DegreesMinutesSeconds, DegreesMinutesSecondsSpaced, DecimalDegreesMinutesSeconds, NorthingsEastings, GradsDecimalDegrees }
    public enum AngleUnitType { Degree, Grad, Radian }
    public enum RoundingType { RoundNormal, RoundUp, Truncate, Normal = RoundNormal, Up = RoundUp, Down = Truncate }
    public enum SignType { Negative, NegativeIfNeeded, Positive, Standard }
    public enum LinearUnitType { Inch, Foot, UsSurveyFoot, Millimeter, Centimeter, Decimeter, Meter, Kilometer, MilesUsSurvey, KilometersInternational, KilometersUsSurvey, MetersInternational, MetersUsSurvey, Inches = Inch, Feet = Foot, Millimeters = Millimeter }
    public enum AreaUnitType { SquareFeet, SquareMeters, SquareKilometer, Acres, AcreUsSurvey, Hectares, SquareMilesUsSurvey }
    public enum VolumeUnitType { CubicFeet, CubicYard, CubicMeter }
    public enum GradeFormatType { Ratio, Decimal, Percent }
    public enum GradeSlopeFormatType { Ratio, Decimal, Percent, Degree, Radian }
    public enum SlopeFormatType { Ratio, Decimal }
    public enum LatLongDirectionType { NorthEast, NorthWest, SouthEast, EastNorth, EastSouth, WestSouth }
    public enum DropDecimalWholeType { Show, Drop }
    public enum DropLeadingZeroType { Show, Drop }
    public enum StationFormatType { Decimal, Full }
    public enum StationDelimiterCharacterType { Decimal, Period, Underscore, Hyphen, Plus }
    public enum StationDelimiterPositionType { Left, Right, Both, NoneLeading, NoneBoth }
    public enum ImperialToMetricConversion { InternationalFoot, UsSurveyFoot }
    public enum BandLocationType { Top, Bottom }
    public enum SurfaceExtractionSettingsType { Plan, Model }
    public enum SurfaceBoundaryType { Outer, Hide, Show, DataClip }
}
