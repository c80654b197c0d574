/*
 * Holds a slope range and color scheme for one surface slope analysis entry.
 */
namespace LorroRen.Interfaces
{
    public interface ISurfaceAnalysisSlopeData : ISurfaceAnalysisData
    {
        double MaximumSlope { get; set; }
        double MinimumSlope { get; set; }
        object ColorScheme { get; set; }
    }
}
