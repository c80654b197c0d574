namespace LorroRen.Interfaces.Collections
{
    /// <summary>
    /// Marks a collection of styles.
    /// </summary>
    public interface IStyleCollectionBase
    {
    }
}
