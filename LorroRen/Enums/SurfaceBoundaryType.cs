namespace LorroRen.Enums
{
    /// <summary>
    /// Powers of two, but the enum has no Flags attribute, so combining values is left to the
    /// caller.
    /// </summary>
    public enum SurfaceBoundaryType
    {
        /// <summary>
        /// Shows boundaries
        /// </summary>
        Show = 1,
        /// <summary>
        /// Hides boundaries
        /// </summary>
        Hide = 2,
        /// <summary>
        /// Displays an outer boundary
        /// </summary>
        Outer = 4,
        /// <summary>
        /// Displays the boundary that was used when the surface was original read in
        /// </summary>
        DataClip = 8
    }
}
