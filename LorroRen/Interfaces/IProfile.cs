namespace LorroRen.Interfaces
{
    /// <summary>
    /// Describes a profile.
    /// </summary>
    public interface IProfile : ICivilEntity
    {
    }
}
