namespace LorroRen.Interfaces
{
    /// <summary>
    /// The flags show which colour source is in use. ColorValue carries the RGB value.
    /// </summary>
    public interface IColor
    {
        /// <summary>
        /// Gets whether the color is based on ByLayer.
        /// </summary>
        bool IsByLayer { get; }

        /// <summary>
        /// Gets whether the color is base on ByBlock.
        /// </summary>
        bool IsByBlock { get; }

        /// <summary>
        /// Gets whether the color is base on AutoCAD Color Index (ACI).
        /// </summary>
        bool IsByAci { get; }

        /// <summary>
        /// Gets whether the color is by true color.
        /// </summary>
        bool IsByColor { get; }

        /// <summary>
        /// Gets whether the color is by pen color.
        /// </summary>
        bool IsByPen { get; }

        /// <summary>
        /// Gets the parent composite ColorValue structure.
        /// </summary>
        IColorValue ColorValue { get; }
    }
}
