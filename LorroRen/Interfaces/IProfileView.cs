namespace LorroRen.Interfaces
{
    /// <summary>
    /// Describes a profile view.
    /// </summary>
    public interface IProfileView : ICivilEntity
    {
    }
}
