/*
 * Holds the display settings of one watershed area and its boundary segments; most values are
 * untyped objects, and the area ID, drainage target and watershed type are read-only.
 */
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines surface analysis watershed data object.
    /// </summary>
    public interface ISurfaceAnalysisWatershedData : ISurfaceAnalysisData
    {
        object AreaColor { get; set; }
        object AreaHatchPatternName { get; set; }
        object AreaId { get; }
        string Description { get; set; }
        object DrainsInto { get;}
        object SegmentColor { get; set; }
        object SegmentLineTypeId { get; set; }
        object SegmentLineWeight { get; set; }
        object WatershedType { get;}
        bool Visible { get; set; }
    }
}
