namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// Defines a surface slope label.
    /// </summary>
    public interface ISurfaceSlopeLabel : ISurfaceLabel
    {
        /// <summary>
        /// A slope label measured between Location1 and Location2 on the owner surface.
        /// </summary>
        ISurface Owner { get; set; }
        IPoint Location1 { get; set; }
        IPoint Location2 { get; set; }
    }
}
