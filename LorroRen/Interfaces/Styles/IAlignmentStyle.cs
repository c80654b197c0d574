namespace LorroRen.Interfaces.Styles
{
    /// <summary>
    /// Describes an alignment style.
    /// </summary>
    public interface IAlignmentStyle : IStyle
    {
    }
}
