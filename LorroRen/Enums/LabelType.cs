/*
 * Surface label kinds: contours, spot elevations, and one- or two-point slopes.
 */
namespace LorroRen.Enums
{
    public enum LabelType
    {
        SurfaceContourGroup = 0,
        SurfaceContour = 1,
        SurfaceSpot = 2,
        SurfaceSlopeOnePoint = 3,
        SurfaceSlopeTwoPoint = 4
    }
}
