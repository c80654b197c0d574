using LorroRen.Enums;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines a surface analysis data object.
    /// </summary>
    public interface ISurfaceAnalysisData
    {
        /// <summary>
        /// The type of surface analysis.
        /// </summary>
        SurfaceAnalysisType Type { get; }
    }
}
