using LorroRen.Enums;

namespace LorroRen.Interfaces.Settings.CommandSettings
{
    /// <summary>
    /// Read-only view of profile label placement. Elevations are in feet and plot heights in
    /// inches, so convert before mixing the two.
    /// </summary>
    public interface ISettingsPipeNetworkSettingsProfileLabelPlacement
    {
        /// <summary>
        /// Anchor elevation value for labels on pipes, in feet.
        /// </summary>
        double DimensionAnchorElevationValueForPipes { get; }

        /// <summary>
        /// Anchor elevation value for labels on structures, in feet.
        /// </summary>
        double DimensionAnchorElevationValueForStructures { get; }

        /// <summary>
        /// Anchor option for dimension attached to pipe
        /// </summary>
        DimensionAnchorType DimensionAnchorOptionForPipes { get; }

        /// <summary>
        /// Anchor option for dimension attached to structures
        /// </summary>
        DimensionAnchorType DimensionAnchorOptionForStructures { get; }

        /// <summary>
        /// Plot height for pipes labels, in inches
        /// </summary>
        double DimensionAnchorPlotHeightValueForPipes { get; }

        /// <summary>
        /// Plot height for structures labels, in inches
        /// </summary>
        double DimensionAnchorPlotHeightValueForStructures { get; }

        StructureProfileLabelPlacementType StructureLabelPlacement { get; }
    }
}
