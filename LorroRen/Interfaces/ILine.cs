namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines a line object.
    /// </summary>
    public interface ILine : IEntity
    {
        /// <summary>
        /// The starting 3D point of the line.
        /// </summary>
        IPoint StartPoint { get; set; }
        /// <summary>
        /// The ending 3D point of the line.
        /// </summary>
        IPoint EndPoint { get; set; }
        /// <summary>
        /// Gets the length of the line.
        /// </summary>
        double Length { get; }
        /// <summary>
        /// Gets the angle from the start point to the end point of the line.
        /// </summary>
        double Angle { get; }
        /// <summary>
        /// Gets or sets the color of the line.
        /// </summary>
        object Color { get; set; }
    }
}
