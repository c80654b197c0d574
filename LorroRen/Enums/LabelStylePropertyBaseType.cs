/*
 * Kinds of value a label style property can hold, from distances and elevations to strings and
 * volumes, numbered 0 to 16 with no gaps.
 */
namespace LorroRen.Enums
{
    public enum LabelStylePropertyBaseType
    {
        Distance = 0,
        Elevation = 1,
        Grade = 2,
        Slope = 3,
        GradeSlope = 4,
        String = 5,
        Station = 6,
        LatLong = 7,
        Coordinate = 8,
        Unitless = 9,
        Angle = 10,
        Area = 11,
        Azimuth = 12,
        Dimension = 13,
        Direction = 14,
        Double = 15,
        Volume = 16,
    }
}
