namespace LorroRen.Interfaces.Styles
{
    /// <summary>
    /// Describes a profile style.
    /// </summary>
    public interface IProfileStyle
    {
    }
}
