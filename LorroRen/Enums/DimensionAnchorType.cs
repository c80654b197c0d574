/*
 * Ways a dimension can be anchored; the numbering skips 3.
 */
namespace LorroRen.Enums
{
    public enum DimensionAnchorType
    {
        FixedElevation = 0,
        DistanceAbove = 1,
        DistanceBelow = 2,
        GraphViewTop = 4,
        GraphViewBottom = 5
    }
}
