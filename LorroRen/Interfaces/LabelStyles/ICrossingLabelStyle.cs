namespace LorroRen.Interfaces.LabelStyles
{
    /// <summary>
    /// Describes a pipe crossing label style.
    /// </summary>
    public interface ICrossingLabelStyle : ILabelStyle
    {
    }
}
