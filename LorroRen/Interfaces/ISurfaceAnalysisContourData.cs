using LorroRen.Enums;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// One band of elevation-based contour analysis. A band runs between MinimumElevation and
    /// MaximumElevation and has its own fill color, while major and minor contours each have their
    /// own color, linetype and line weight. Linetype and line weight are typed as object, which
    /// leaves the host representation to the implementation.
    /// </summary>
    public interface ISurfaceAnalysisContourData : ISurfaceAnalysisData
    {
        /// <summary>
        /// The minimum elevation.
        /// </summary>
        double MinimumElevation { get; set; }
        /// <summary>
        /// The maximum elevation.
        /// </summary>
        double MaximumElevation { get; set; }
        /// <summary>
        /// The color of the data.
        /// </summary>
        object ColorValue { get; set; }
        /// <summary>
        /// The major contour color.
        /// </summary>
        object MajorColor { get; set; }
        /// <summary>
        /// The minor contour color.
        /// </summary>
        object MinorColor { get; set; }
        /// <summary>
        /// The major contour linetype.
        /// </summary>
        object MajorLinetype { get; set; }
        /// <summary>
        /// The minor contour linetype.
        /// </summary>
        object MinorLinetype { get; set; }
        /// <summary>
        /// The major contour line weight.
        /// </summary>
        object MajorLineWeight { get; set; }
        /// <summary>
        /// The minor contour line weight.
        /// </summary>
        object MinorLineWeight { get; set; }
    }
}
