namespace LorroRen.Interfaces
{
    /// <summary>
    /// Describes a site.
    /// </summary>
    public interface ISite : ICivilEntity
    {
    }
}
