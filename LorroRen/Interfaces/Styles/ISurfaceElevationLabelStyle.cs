namespace LorroRen.Interfaces.Styles
{
    /// <summary>
    /// Describes a surface spot elevation label style.
    /// </summary>
    public interface ISurfaceElevationLabelStyle : IStyle
    {
    }
}
