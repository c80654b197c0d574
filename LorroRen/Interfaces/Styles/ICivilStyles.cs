/*
 * Exposes style collections: style objects for feature lines, alignments, markers and surfaces,
 * and name lists for those kinds and for further ones such as profiles, sections, structures,
 * pipes and surface labels.
 */
using System.Collections.Generic;

namespace LorroRen.Interfaces.Styles
{
    public interface ICivilStyles
    {
        #region Properties

        //Collections
        List<IFeatureLineStyle> FeatureLineStyles { get; }
        List<IAlignmentStyle> AlignmentStyles { get; }
        List<IMarkerStyle> MarkerStyles { get; }
        List<ISurfaceStyle> SurfaceStyles { get; }

        /// <summary>
        /// The name lists cover more kinds than the object lists above, so some kinds, such as
        /// profiles, have names only.
        /// </summary>
        List<string> ProfileStyleNames { get; }
        List<string> SectionStyleNames { get; }
        List<string> AlignmentStyleNames { get; }
        List<string> FeatureLineStyleNames { get; }
        List<string> SurfaceStyleNames { get; }
        List<string> StructureStyleNames { get; }
        List<string> PipeStyleNames { get; }
        List<string> SurfaceLabelContourStyleNames { get; }
        List<string> SurfaceLabelSpotStyleNames { get; }
        List<string> SurfaceLabelSpotMarkerStyleNames { get; }
        List<string> SurfaceLabelSlopeStyleNames { get; }

        #endregion
    }
}
