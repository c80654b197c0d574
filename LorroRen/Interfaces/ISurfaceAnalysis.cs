using System.Collections.Generic;
using LorroRen.Enums;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// Analysis settings for a surface, grouped into lists by analysis type: contour, direction,
    /// elevation, slope arrow, slope, watershed and user contours. Watershed data has no setter, so
    /// callers only read it. CreateUserContours builds contour entries between min and max, spaced
    /// by increment, all with the same color, linetype and line weight. For example, a min of 100,
    /// a max of 110 and an increment of 2 describe contours spaced 2 apart from 100 to 110.
    /// GetAnalysisByType, HasAnalysis and ClearData each act on one SurfaceAnalysisType.
    /// </summary>
    public interface ISurfaceAnalysis
    {
        /// <summary>
        /// The list of user defined contour analysis data.
        /// </summary>
        List<ISurfaceAnalysisUserContourData> UserContours { get; set; }
        /// <summary>
        /// Creates new user defined contour analysis data.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="increment"></param>
        /// <param name="color"></param>
        /// <param name="linetypeId"></param>
        /// <param name="lineWeight"></param>
        /// <returns></returns>
        List<ISurfaceAnalysisUserContourData> CreateUserContours(double min, double max, double increment, object color, 
            object linetypeId, int lineWeight);
        /// <summary>
        /// The list of surface analysis contour data.
        /// </summary>
        List<ISurfaceAnalysisContourData> SurfaceAnalysisContourData { get; set; }
        /// <summary>
        /// The list of surface analysis direction data.
        /// </summary>
        List<ISurfaceAnalysisDirectionData> SurfaceAnalysisDirectionData { get; set; }
        /// <summary>
        /// The list of surface analysis elevation data.
        /// </summary>
        List<ISurfaceAnalysisElevationData> SurfaceAnalysisElevationData { get; set; }
        /// <summary>
        /// The list of surface analysis slope arrow data.
        /// </summary>
        List<ISurfaceAnalysisSlopeArrowData> SurfaceAnalysisSlopeArrowData { get; set; }
        /// <summary>
        /// The list of surface analysis slope data.
        /// </summary>
        List<ISurfaceAnalysisSlopeData> SurfaceAnalysisSlopeData { get; set; }
        /// <summary>
        /// The list of surface analysis watershed data.
        /// </summary>
        List<ISurfaceAnalysisWatershedData> SurfaceAnalysisWatershedData { get; }
        /// <summary>
        /// Gets the list of analysis data by type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        List<ISurfaceAnalysisData> GetAnalysisByType(SurfaceAnalysisType type);
        /// <summary>
        /// Gets whether the surface analysis object has an analysis type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        bool HasAnalysis(SurfaceAnalysisType type);
        /// <summary>
        /// Specifies which analysis type to clear.
        /// </summary>
        void ClearData(SurfaceAnalysisType type);
    }
}
