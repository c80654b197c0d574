/*
 * Holds an elevation range and the color scheme for one surface elevation analysis entry.
 */
using LorroRen.Interfaces;
namespace LorroRen.Interfaces
{
    public interface ISurfaceAnalysisElevationData : ISurfaceAnalysisData
    {
        double MinimumElevation { get; set; }
        double MaximumElevation { get; set; }
        object ColorScheme { get; set; }
    }
}
