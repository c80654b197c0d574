namespace LorroRen.Interfaces
{
    /// <summary>
    /// Each component is a byte, from 0 to 255.
    /// </summary>
    public interface IColorValue
    {
        /// <summary>
        /// Gets the R (red) component.
        /// </summary>
        byte R { get; }

        /// <summary>
        /// Gets the G (green) component.
        /// </summary>
        byte G { get; }

        /// <summary>
        /// Gets the B (blue) component.
        /// </summary>
        byte B { get; }
    }
}
