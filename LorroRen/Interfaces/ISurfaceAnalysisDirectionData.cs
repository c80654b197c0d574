/*
 * Holds a direction range and color scheme for one surface direction analysis entry.
 */
namespace LorroRen.Interfaces
{
    public interface ISurfaceAnalysisDirectionData : ISurfaceAnalysisData
    {
        double MinimumDirection { get; set; }
        double MaximumDirection { get; set; }
        object ColorScheme { get; set; }
    }
}
