namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines a palette object.
    /// </summary>
    public interface IPalette
    {
        /// <summary>
        /// The parent palette set of the palette.
        /// </summary>
        IPaletteSet PaletteSet { get; set; }
        /// <summary>
        /// The name of the palette.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Closes the palette.
        /// </summary>
        void Close();
        /// <summary>
        /// Closes the parent palette set.
        /// </summary>
        void ClosePaletteSet();
    }
}
