using System.Collections.Generic;
using LorroRen.Enums;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Contract for a surface in the drawing. It covers building the surface from contours and
    /// boundaries, pasting other surfaces into it, contour, elevation and slope labels, read-only
    /// statistics, point queries and analysis data. Each contour and boundary method takes a
    /// midOrdinate, which defaults to 0.1. AddContours also takes weeding defaults: a maxDistance
    /// of 10, a weedDistance of 5 and a weedAngle of 4. These defaults apply only when a caller
    /// leaves the arguments out. The statistics members have no setters; they are values the host
    /// computes. RebuildAutomatic controls whether edits trigger a rebuild, and when it is off the
    /// statistics may reflect the surface as it was before the edits. There are two
    /// ElevationAtLocation overloads, taking either an IPoint or raw X and Y, and both use only the
    /// horizontal position. PointIsOnSurface should be checked before calling TriangleAtPoint or
    /// ElevationAtLocation for points that may lie outside the surface.
    /// </summary>
    public interface ISurface : ICivilEntity, IDataShortcut
    {
        /// <summary>
        /// The type of the surface.
        /// </summary>
        SurfaceType Type { get; }
        /// <summary>
        /// The surface style object.
        /// </summary>
        ISurfaceStyle Style { get; set; }
        /// <summary>
        /// The state of whether the surface is automatically rebuilt when changes are made to the surface.
        /// </summary>
        bool RebuildAutomatic { get; set; }
        /// <summary>
        /// The list of contour label groups.
        /// </summary>
        List<ISurfaceContourLabelGroup> ContourLabelGroups { get; }
        /// <summary>
        /// The list of elevation labels.
        /// </summary>
        List<ISurfaceElevationLabel> ElevationLabels { get; }
        /// <summary>
        /// The list of slope labels.
        /// </summary>
        List<ISurfaceSlopeLabel> SlopeLabels { get; }
        /// <summary>
        /// Adds contours to the surface.
        /// </summary>
        /// <param name="contours"></param>
        /// <param name="midOrdinate"></param>
        /// <param name="maxDistance"></param>
        /// <param name="weedDistance"></param>
        /// <param name="weedAngle"></param>
        void AddContours(List<IPolyline> contours, double midOrdinate = 0.1, double maxDistance = 10, double weedDistance = 5, double weedAngle = 4);
        /// <summary>
        /// Adds boundaries to the surface.
        /// </summary>
        /// <param name="boundary"></param>
        /// <param name="boundaryType"></param>
        /// <param name="midOrdinate"></param>
        void AddBoundary(IPolyline boundary, SurfaceBoundaryType boundaryType, double midOrdinate = 0.1);
        /// <summary>
        /// Adds boundaries to the surface.
        /// </summary>
        /// <param name="boundaries"></param>
        /// <param name="boundaryType"></param>
        /// <param name="midOrdinate"></param>
        void AddBoundaries(List<IPolyline> boundaries, SurfaceBoundaryType boundaryType, double midOrdinate = 0.1);
        /// <summary>
        /// Pastes a surface to the current surface.
        /// </summary>
        /// <param name="surface"></param>
        void PasteSurface(ISurface surface);

        #region Statistics
        /// <summary>
        /// The minimum elevation of the surface.
        /// </summary>
        double MinElevation { get; }
        /// <summary>
        /// The maximum elevation of the surface.
        /// </summary>
        double MaxElevation { get; }
        /// <summary>
        /// The revision number of the surface.
        /// </summary>
        int RevisionNumber { get; }
        /// <summary>
        /// The number of points in the surface.
        /// </summary>
        int NumberOfPoints { get; }
        /// <summary>
        /// The minimum X coordinate in the surface.
        /// </summary>
        double MinXCoordinate { get; }
        /// <summary>    
        /// The maximum X coordinate in the surface.
        /// </summary>
        double MaxXCoordinate { get; }
        /// <summary>
        /// The minimum Y coordinate in the surface.
        /// </summary>
        double MinYCoordinate { get; }
        /// <summary>
        /// The maximum Y coordinate in the surface.
        /// </summary>
        double MaxYCoordinate { get; }
        /// <summary>
        /// The mean elevation in the surface.
        /// </summary>
        double MeanElevation { get; }
        /// <summary>
        /// The number of triangles in the surface.
        /// </summary>
        int NumberOfTriangles { get; }
        /// <summary>
        /// The maximum triangle area in the surface.
        /// </summary>
        double MaxTriangleArea { get; }
        /// <summary>
        /// The minimum triangle area in the surface.
        /// </summary>
        double MinTriangleArea { get; }
        /// <summary>
        /// The maximum triangle length in the surface.
        /// </summary>
        double MaxTriangleLength { get; }
        /// <summary>
        /// The minimum triangle length in the surface.
        /// </summary>
        double MinTriangleLength { get; }
        /// <summary>
        /// The 2D surface area in the surface.
        /// </summary>
        double SurfaceArea2D { get; }
        /// <summary>
        /// The 3D surface area in the surface.
        /// </summary>
        double SurfaceArea3D { get; }
        /// <summary>
        /// The minimum grade slope in the surface.
        /// </summary>
        double MinGradeSlope { get; }
        /// <summary>
        /// The maximum grade slope in the surface.
        /// </summary>
        double MaxGradeSlope { get; }
        /// <summary>
        /// The mean grade slope in the surface.
        /// </summary>
        double MeanGradeSlope { get; }
        /// <summary>
        /// The orientation of the surface.
        /// </summary>
        double Orientation { get; }
        /// <summary>
        /// The grid spacing in the X direction of the surface.
        /// </summary>
        double GridSpacingX { get; }
        /// <summary>
        /// The grid spacing in the Y direction of the surface.
        /// </summary>
        double GridSpacingY { get; }
        #endregion
        /// <summary>
        /// Gets the surface triangle at a 2D point in the surface.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        ISurfaceTriangle TriangleAtPoint(IPoint point);
        /// <summary>
        /// Gets whether the point at a 2D point is on the surface.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        bool PointIsOnSurface(IPoint point);
        /// <summary>
        /// Calculates the elevation of the surface at a given 2D point.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        double ElevationAtLocation(IPoint point);
        /// <summary>
        /// Calculates the elevation of the surface at a given X and Y coordinate.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        double ElevationAtLocation(double x, double y);
        /// <summary>
        /// Gets the analysis object for the surface.
        /// </summary>
        ISurfaceAnalysis SurfaceAnalysis { get; }
    }
}
