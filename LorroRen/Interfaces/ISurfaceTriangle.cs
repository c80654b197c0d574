namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines a surface triangle object.
    /// </summary>
    public interface ISurfaceTriangle
    {
        /// <summary>
        /// Gets the slope of the triangle either up or down at an angle.
        /// </summary>
        /// <param name="up"></param>
        /// <returns></returns>
        double GetSlopeAngle(bool up);
        /// <summary>
        /// Gets the intersection 3D point along a 3D line.
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        IPoint GetIntersectionAlongLine(IPoint point1, IPoint point2);
        /// <summary>
        /// Gets the center 2D point of the triangle.
        /// </summary>
        IPoint CenterPoint { get; }
        /// <summary>
        /// Gets the neighboring triangles that intersect at the specified point.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        ISurfaceTriangle GetNeighboringTriangle(IPoint point);
        /// <summary>
        /// Gets the maximum length of the triangle.
        /// </summary>
        double MaximumLength { get; }




    }
}
