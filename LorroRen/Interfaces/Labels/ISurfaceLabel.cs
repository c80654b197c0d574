namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// Defines a surface label object.
    /// </summary>
    public interface ISurfaceLabel : ILabelBase
    {
        /// <summary>
        /// Creates a new surface label.
        /// </summary>
        bool Create(ISurface ownerSurface);
    }
}
