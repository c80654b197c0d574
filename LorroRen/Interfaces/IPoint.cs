namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines a 3D point.
    /// </summary>
    public interface IPoint
    {
        /// <summary>
        /// Determines if the point has a valid Z field.
        /// </summary>
        bool Is3d { get; }
        /// <summary>
        /// Gets or sets the X-Coordinate of the point.
        /// </summary>
        double X { get; set; }
        /// <summary>
        /// Gets or sets the Y-Coordinate of the point.
        /// </summary>
        double Y { get; set; }
        /// <summary>
        /// Gets or sets the Z-Coordinate of the point.
        /// </summary>
        double Z { get; set; }
        /// <summary>
        /// Gets the grade of the point to a point in 3D space.
        /// </summary>
        /// <param name="otherPoint"></param>
        /// <returns></returns>
        double GetGradeToPoint(IPoint otherPoint);
        /// <summary>
        /// Gets the distance to another point in 2D or 3D space.
        /// </summary>
        /// <param name="otherPoint"></param>
        /// <param name="horizontal"></param>
        /// <returns></returns>
        double GetDistanceToPoint(IPoint otherPoint, bool horizontal = false);
    }
}
