/*
 * Exposes a drawing's Civil 3D styles by forwarding each property to the matching Civil3D.Styles
 * helper with the stored drawing. The properties are computed on every read, so repeated reads
 * query the drawing again and build new lists rather than sharing one. Four properties return
 * wrapped style objects for feature lines, alignments, markers and surfaces. The rest return only
 * names, covering profile, section, alignment, feature line, surface, structure and pipe styles as
 * well as the surface contour, spot, spot marker and slope label styles.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_Logger.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;

namespace SolsaTix.Objects.Styles
{
    public class CivilStyles : ICivilStyles
    {
        private IDrawing _drawing;
        public CivilStyles(IDrawing drawing)
        {
            // Unlike AutoCADStyles, the drawing is kept as its interface, because the Civil3D
            // helpers take an IDrawing.
            _drawing = drawing;
        }
        public List<IFeatureLineStyle> FeatureLineStyles => Civil3D.Styles.FeatureLineStyles(_drawing);
        public List<IAlignmentStyle> AlignmentStyles => Civil3D.Styles.AlignmentStyles(_drawing);
        public List<IMarkerStyle> MarkerStyles => Civil3D.Styles.MarkerStyles(_drawing);
        public List<ISurfaceStyle> SurfaceStyles => Civil3D.Styles.SurfaceStyles(_drawing);

        /// <summary>
        /// The name lists are separate queries from the object lists above, so a name list and an
        /// object list read at different times may differ if the drawing changes in between.
        /// </summary>
        public List<string> ProfileStyleNames => Civil3D.Styles.ProfileStyleNames(_drawing);
        public List<string> SectionStyleNames => Civil3D.Styles.SectionStyleNames(_drawing);
        public List<string> AlignmentStyleNames => Civil3D.Styles.AlignmentStyleNames(_drawing);
        public List<string> FeatureLineStyleNames => Civil3D.Styles.FeatureLineStyleNames(_drawing);
        public List<string> SurfaceStyleNames => Civil3D.Styles.SurfaceStyleNames(_drawing);
        public List<string> StructureStyleNames => Civil3D.Styles.StructureStyleNames(_drawing);
        public List<string> PipeStyleNames => Civil3D.Styles.PipeStyleNames(_drawing);

        public List<string> SurfaceLabelContourStyleNames => Civil3D.Styles.SurfaceLabelContourStyleNames(_drawing);
        public List<string> SurfaceLabelSpotStyleNames => Civil3D.Styles.SurfaceLabelSpotStyleNames(_drawing);
        public List<string> SurfaceLabelSpotMarkerStyleNames => Civil3D.Styles.SurfaceLabelSpotMarkerStyleNames(_drawing);
        public List<string> SurfaceLabelSlopeStyleNames => Civil3D.Styles.SurfaceLabelSlopeStyleNames(_drawing);
    }
}
