/*
 * Display settings of a surface style, split by component: each component has a nullable
 * visibility flag for plan view and one for model view, and the boundary, triangle, point, minor
 * contour, major contour and user contour components also carry a layer override for each view.
 */
namespace LorroRen.Interfaces.Styles
{
    public interface ISurfaceDisplayStyle
    {
        #region Boundary

        /// <summary>
        /// A null visibility is a third state beside true and false, so code that reads these flags
        /// must handle null rather than treat it as shown or hidden.
        /// </summary>
        bool? BoundaryPlanVisibility { get; set; }

        bool? BoundaryModelVisibility { get; set; }

        #endregion

        #region Triangle

        bool? TrianglePlanVisibility { get; set; }

        bool? TriangleModelVisibility { get; set; }

        #endregion

        #region Point

        bool? PointPlanVisibility { get; set; }

        bool? PointModelVisibility { get; set; }

        #endregion

        #region Contour Minor

        bool? ContourMinorPlanVisibility { get; set; }

        bool? ContourMinorModelVisibility { get; set; }

        #endregion

        #region Contour Major

        bool? ContourMajorPlanVisibility { get; set; }

        bool? ContourMajorModelVisibility { get; set; }

        #endregion

        #region User Contour

        bool? UserContourPlanVisibility { get; set; }

        bool? UserContourModelVisibility { get; set; }

        #endregion

        #region Analysis Contours

        /// <summary>
        /// From here down to Analysis User Contours, the components have visibility flags only and
        /// no layer override members.
        /// </summary>
        bool? AnalysisContoursPlanVisibility { get; set; }

        bool? AnalysisContoursModelVisibility { get; set; }

        #endregion

        #region Analysis Watershed

        bool? AnalysisWatershedPlanVisibility { get; set; }

        bool? AnalysisWatershedModelVisibility { get; set; }

        #endregion

        #region Analysis Slope Arrows

        bool? AnalysisSlopeArrowsPlanVisibility { get; set; }

        bool? AnalysisSlopeArrowsModelVisibility { get; set; }

        #endregion

        #region Analysis Slopes

        bool? AnalysisSlopesPlanVisibility { get; set; }

        bool? AnalysisSlopesModelVisibility { get; set; }

        #endregion

        #region Analysis Elevations

        bool? AnalysisElevationsPlanVisibility { get; set; }

        bool? AnalysisElevationsModelVisibility { get; set; }

        #endregion

        #region Analysis Direction

        bool? AnalysisDirectionPlanVisibility { get; set; }

        bool? AnalysisDirectionModelVisibility { get; set; }

        #endregion

        #region Analysis User Contours

        bool? AnalysisUserContoursPlanVisibility { get; set; }

        bool? AnalysisUserContoursModelVisibility { get; set; }

        #endregion

        #region Layer Overrides

        #region Boundary

        /// <summary>
        /// Layer overrides are typed as object, so the implementation decides the concrete id type
        /// and callers must cast; the Plan and Model names pair up the same way as the visibility
        /// flags.
        /// </summary>
        object BoundaryPlanLayerId { get; set; }

        object BoundaryModelLayerId { get; set; }

        #endregion

        #region Triangle

        object TrianglePlanLayerId { get; set; }

        object TriangleModelLayerId { get; set; }

        #endregion

        #region Point

        object PointPlanLayerId { get; set; }

        object PointModelLayerId { get; set; }

        #endregion

        #region ContourMinor

        object ContourMinorPlanLayerId { get; set; }

        object ContourMinorModelLayerId { get; set; }

        #endregion

        #region ContourMajor

        object ContourMajorPlanLayerId { get; set; }

        object ContourMajorModelLayerId { get; set; }

        #endregion

        #region User Contour

        /// <summary>
        /// User Contour is the last component with layer overrides; giving another component one
        /// needs both a Plan and a Model member.
        /// </summary>
        object UserContourPlanLayerId { get; set; }

        object UserContourModelLayerId { get; set; }

        #endregion

        #endregion
    }
}
