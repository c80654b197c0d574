namespace LorroRen.Interfaces.Styles
{
    /// <summary>
    /// Describes a feature line style.
    /// </summary>
    public interface IFeatureLineStyle : IStyle
    {
    }
}
