using LorroRen.Enums;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// A single user-defined contour at one elevation. Each contour carries its own color, linetype
    /// id and integer line weight, matching the arguments of ISurfaceAnalysis.CreateUserContours.
    /// </summary>
    public interface ISurfaceAnalysisUserContourData : ISurfaceAnalysisData
    {
        /// <summary>
        /// The elevation of the contour.
        /// </summary>
        double Elevation { get; set; }
        /// <summary>
        /// The color of the contour.
        /// </summary>
        object Color { get; set; }
        /// <summary>
        /// The id of the linetype of the contour.
        /// </summary>
        object LineTypeId { get; set; }
        /// <summary>
        /// The line weight of the contour.
        /// </summary>
        int LineWeight { get; set; }
    }
}
