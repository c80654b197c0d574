namespace LorroRen.Interfaces.Styles
{
    /// <summary>
    /// Describes an AutoCAD table style.
    /// </summary>
    public interface IAcadTableStyle : IStyle
    {
    }
}
