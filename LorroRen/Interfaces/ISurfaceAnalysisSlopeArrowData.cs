/*
 * Holds a slope range and color scheme for one slope arrow analysis entry.
 */
namespace LorroRen.Interfaces
{
    public interface ISurfaceAnalysisSlopeArrowData : ISurfaceAnalysisData
    {
        double MaximumSlope { get; set; }
        double MinimumSlope { get; set; }
        object ColorScheme { get; set; }
    }
}
