namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines a palette set object.
    /// </summary>
    public interface IPaletteSet
    {
        /// <summary>
        /// Adds a new palette to the palette set.
        /// </summary>
        /// <param name="palette"></param>
        void AddPalette(IPalette palette);
        /// <summary>
        /// Removes a palette from the palette set.
        /// </summary>
        /// <param name="palette"></param>
        void RemovePalette(IPalette palette);
        /// <summary>
        /// Activates a palette in the palette set.
        /// </summary>
        /// <param name="paletteName"></param>
        void ActivatePalette(string paletteName);
    }
}
