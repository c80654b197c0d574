namespace LorroRen.Interfaces.Styles
{
    /// <summary>
    /// Describes a marker style.
    /// </summary>
    public interface IMarkerStyle : IStyle
    {
    }
}
