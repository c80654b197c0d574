namespace MELMEVEX_FrameworkResources.Enums
{
    /// <summary>
    /// What an expression's result is formatted as. Stored as a number with the expression, so
    /// do not renumber; Double (7) is the default of a new expression.
    /// </summary>
    public enum LabelStyleFormatResultsAsType
    {
        Angle = 0,
        Area = 1,
        Bearing = 2,
        Coordinate = 3,
        DirectionAngle = 4,
        DirectionBearing = 5,
        Distance = 6,
        Double = 7,
        Elevation = 8,
        Grade = 9,
        GradeSlope = 10,
        Latitude = 11,
        Longitude = 12,
        Station = 13,
        Volume = 14
    }

    /// <summary>
    /// Area units of a label property, in the order of the "U" codes (sq_ft, sq_m, sq_yd, acre,
    /// hect, sq_km, sq_mile).
    /// </summary>
    public enum AreasType
    {
        SQFeet = 0,
        SQMeters = 1,
        SQYards = 2,
        Acres = 3,
        Hectares = 4,
        SQKilometers = 5,
        SQMiles = 6
    }

    /// <summary>
    /// Angle units of a label property, in the order of the "U" codes (deg, rad, grads).
    /// </summary>
    public enum AnglesType
    {
        Degrees = 0,
        Radians = 1,
        Gradians = 2
    }

    /// <summary>
    /// Volume units of a label property, in the order of the "U" codes (cu_ft, cu_m, cu_yd).
    /// </summary>
    public enum VolumesType
    {
        CYFeet = 0,
        CYMeters = 1,
        CYYards = 2
    }

    /// <summary>
    /// Digit grouping of a label property, in the order of the "U" codes (N, 3, 2, 4, L).
    /// </summary>
    public enum UnitsFormatType
    {
        FormatNoUnits = 0,
        Format3D = 1,
        Format2D = 2,
        FormatSurvey = 3,
        FormatLinear = 4
    }
}
