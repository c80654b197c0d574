namespace MELMEVEX_Math.Objects
{
    /// <summary>
    /// Represents the details of a conflict between two entities (alignments/profiles/surface models).
    /// </summary>
    public class ConflictDetails
    {
        /// <summary>
        /// The minimum distance between the two entities.
        /// </summary>
        public double? MinimumDistance { get; set; }

        /// <summary>
        /// The point of intersection between the two entities.
        /// </summary>
        public LorroRen.Interfaces.IPoint IntersectionPoint { get; set; }
        
        /// <summary>
        /// The vertical separation between the two entities.
        /// </summary>
        public double? VerticalSeparation { get; set; }

        /// <summary>
        /// The horizontal separation between the two entities.
        /// </summary>
        public double? HorizontalSeparation { get; set; }
    }
}
