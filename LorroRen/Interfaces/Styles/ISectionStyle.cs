namespace LorroRen.Interfaces.Styles
{
    /// <summary>
    /// Describes a section style.
    /// </summary>
    public interface ISectionStyle
    {
    }
}
