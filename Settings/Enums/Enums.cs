/*
 * Declares enums for picking a DWG version and for how each step offset chooses its source line
 * and controls elevation.
 */
namespace Settings.Enums
{
    public enum DwgVersion
    {
        Current,
        DwgR14,
        Dwg2000,
        Dwg2004,
        Dwg2007,
        Dwg2010,
        Dwg2013,
        Dwg2018,
    }
    public enum FLStepOffsetSourceType
    {
        Selected,
        Previous,
    }

    public enum FLStepOffsetElevationControlType
    {
        ElevationDifference,
        Grade,
        Slope,
    }
}
