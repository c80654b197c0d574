/*
 * Style categories numbered 1 to 4 and 10 to 14; 0 and 5 to 9 are unassigned.
 */
namespace LorroRen.Enums
{
    public enum StyleType
    {
        TextStyle = 1,
        MLeaderStyle = 2,
        TableStyle = 3,
        DimensionStyle = 4,
        SurfaceStatisticLabelStyle = 10,
        Surface = 11,
        Alignment = 12,
        Profile = 13,
        Section = 14
    }
}
