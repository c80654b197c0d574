using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines a drawing style object.
    /// </summary>
    public interface IObjectStyles
    {
        /// <summary>
        /// The list of profile styles in the drawing.
        /// </summary>
        List<string> ProfileStyleNames { get; }
        /// <summary>
        /// The list of section styles in the drawing.
        /// </summary>
        List<string> SectionStyleNames { get; }
        /// <summary>
        /// The list of alignment styles in the drawing.
        /// </summary>
        List<string> AlignmentStyles { get; }
        /// <summary>
        /// The list of feature line styles in the drawing.
        /// </summary>
        List<string> FeatureLineStyleNames { get; }
        /// <summary>
        /// The list of table styles in the drawing.
        /// </summary>
        List<string> TableStyleNames { get; }
        /// <summary>
        /// The list of surface styles in the drawing.
        /// </summary>
        List<string> SurfaceStyleNames { get; }
        /// <summary>
        /// The list of text styles in the drawing.
        /// </summary>
        List<string> TextStyleNames { get; }
        /// <summary>
        /// The list of multi-line leader styles in the drawing.
        /// </summary>
        List<string> MLeaderStyleNames { get; }
        /// <summary>
        /// The list of dimension styles in the drawing.
        /// </summary>
        List<string> DimensionStyleNames { get; }
    }
}
