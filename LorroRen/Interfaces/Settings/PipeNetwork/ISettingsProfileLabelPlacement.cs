using LorroRen.Enums;

namespace LorroRen.Interfaces.Settings.PipeNetwork
{
    /// <summary>
    /// Settable twin of the command placement interface, with the same units: elevations in feet,
    /// plot heights in inches.
    /// </summary>
    public interface ISettingsProfileLabelPlacement
    {
        /// <summary>
        /// Anchor elevation value for labels on pipes, in feet.
        /// </summary>
        double DimensionAnchorElevationValueForPipes { get; set; }

        /// <summary>
        /// Anchor elevation value for labels on structures, in feet.
        /// </summary>
        double DimensionAnchorElevationValueForStructures { get; set; }

        /// <summary>
        /// Anchor option for dimension attached to pipe
        /// </summary>
        DimensionAnchorType DimensionAnchorOptionForPipes { get; set; }

        /// <summary>
        /// Anchor option for dimension attached to structures
        /// </summary>
        DimensionAnchorType DimensionAnchorOptionForStructures { get; set; }

        /// <summary>
        /// Plot height for pipes labels, in inches
        /// </summary>
        double DimensionAnchorPlotHeightValueForPipes { get; set; }

        /// <summary>
        /// Plot height for structures labels, in inches
        /// </summary>
        double DimensionAnchorPlotHeightValueForStructures { get; set; }

        StructureProfileLabelPlacementType StructureLabelPlacement { get; set; }
    }
}
