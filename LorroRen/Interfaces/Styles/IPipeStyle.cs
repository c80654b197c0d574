namespace LorroRen.Interfaces.Styles
{
    /// <summary>
    /// Describes a pipe style.
    /// </summary>
    public interface IPipeStyle : IStyle
    {
    }
}
