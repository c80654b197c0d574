using LorroRen.Interfaces.Styles;
namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// Defines a surface elevation label.
    /// </summary>
    public interface ISurfaceElevationLabel : ISurfaceLabel
    {
        /// <summary>
        /// The owner of the surface elevation label.
        /// </summary>
        ISurface Owner { get; set; }
        /// <summary>
        /// The marker style object of the surface elevation label.
        /// </summary>
        IMarkerStyle MarkerStyle { get; set; }
        /// <summary>
        /// The rotation of the marker of the surface elevation label.
        /// </summary>
        double MarkerRotation { get; set; }
        /// <summary>
        /// The 3D location of the surface elevation label base point.
        /// </summary>
        IPoint Location { get; set; }
    }
}
