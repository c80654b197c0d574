/*
 * Kinds of surface analysis data, from contours and elevations to watersheds.
 */
namespace LorroRen.Enums
{
    public enum SurfaceAnalysisType
    {
        ContourData = 0,
        DirectionData = 1,
        ElevationData = 2,
        SlopeArrowData = 3,
        SlopeData = 4,
        UserDefinedContourData = 5,
        WatershedData = 6
    }
}
