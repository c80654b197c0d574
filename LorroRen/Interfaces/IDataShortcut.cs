namespace LorroRen.Interfaces
{
    /// <summary>
    /// A shortcut that no longer resolves reports false and an empty path.
    /// </summary>
    public interface IDataShortcut
    {
        /// <summary>
        /// Gets a value indicating whether this instance is a data reference. false if this source drawing path is no longer accessible.
        /// </summary>
        bool IsDataReference { get; }

        /// <summary>
        /// Gets the source drawing. Empty string if no longer a data reference.
        /// </summary>
        string SourceDrawing { get; }
    }
}
