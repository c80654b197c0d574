namespace LorroRen.Interfaces.Styles
{
    /// <summary>
    /// Describes a surface slope label style.
    /// </summary>
    public interface ISurfaceSlopeLabelStyle : IStyle
    {
    }
}
