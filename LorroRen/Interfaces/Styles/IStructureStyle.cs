namespace LorroRen.Interfaces.Styles
{
    /// <summary>
    /// Describes a structure style.
    /// </summary>
    public interface IStructureStyle : IStyle
    {
    }
}
