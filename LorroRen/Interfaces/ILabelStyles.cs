using System.Collections.Generic;
using LorroRen.Interfaces.Collections;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines the drawing label style object.
    /// </summary>
    public interface ILabelStyles
    {
        /// <summary>
        /// The collection of crossing label styles in the drawing.
        /// </summary>
        ICollectionBase CrossingLabelStyles { get; }
        /// <summary>
        /// Name lists for label styles by kind. Contour, spot and slope names serve surface labels,
        /// marker names serve elevation markers, and the rest serve pipe, structure and profile
        /// label sets.
        /// </summary>
        List<string> SurfaceLabelContourStyleNames { get; }
        List<string> SurfaceLabelSpotStyleNames { get; }
        List<string> SurfaceLabelSlopeStyleNames { get; }
        List<string> MarkerStyleNames { get; }
        List<string> PipeLabelPlanProfileStyleNames { get; }
        List<string> StructureLabelStyles { get; }
        List<string> ProfileLabelSetStyles { get; }
    }
}
