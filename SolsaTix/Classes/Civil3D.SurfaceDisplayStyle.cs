using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using LorroRen.Enums;
using CalviVex.Localization;

namespace SolsaTix.Classes
{
    public static partial class Civil3D
    {
        /// <summary>
        /// Maps a surface style toggle keyword to the display component and the view it is read
        /// from: the plan view when planView is true, otherwise the model view. Returns null when
        /// the keyword names no component.
        /// </summary>
        public static Tuple<SurfaceDisplayStyleType, ObjectDisplayView> SurfaceDisplayStyle(string keyword, bool planView)
        {
            SurfaceDisplayStyleType displayStyleType;
            if (keyword == Keywords.KeywordBoundary) displayStyleType = SurfaceDisplayStyleType.Boundary;
            else if (keyword == Keywords.KeywordDirections) displayStyleType = SurfaceDisplayStyleType.Directions;
            else if (keyword == Keywords.KeywordElevations) displayStyleType = SurfaceDisplayStyleType.Elevations;
            else if (keyword == Keywords.KeywordGridded) displayStyleType = SurfaceDisplayStyleType.Grid;
            else if (keyword == Keywords.KeywordMajorContours) displayStyleType = SurfaceDisplayStyleType.MajorContour;
            else if (keyword == Keywords.KeywordMinorContours) displayStyleType = SurfaceDisplayStyleType.MinorContour;
            else if (keyword == Keywords.KeywordPoints) displayStyleType = SurfaceDisplayStyleType.Points;
            else if (keyword == Keywords.KeywordSlopeArrows) displayStyleType = SurfaceDisplayStyleType.SlopeArrows;
            else if (keyword == Keywords.KeywordSlopes) displayStyleType = SurfaceDisplayStyleType.Slopes;
            else if (keyword == Keywords.KeywordTriangles) displayStyleType = SurfaceDisplayStyleType.Triangles;
            else if (keyword == Keywords.KeywordUserContours) displayStyleType = SurfaceDisplayStyleType.UserContours;
            else if (keyword == Keywords.KeywordWatersheds) displayStyleType = SurfaceDisplayStyleType.Watersheds;
            else return null;

            return new Tuple<SurfaceDisplayStyleType, ObjectDisplayView>(displayStyleType,
                planView ? ObjectDisplayView.Plan : ObjectDisplayView.Model);
        }

        /// <summary>
        /// Flips the visibility of one display component of the surface's style, so running it
        /// twice restores the original state, and reports the new state on the command line. When
        /// no scheme is given it is looked up from the keyword and view. A keyword that names no
        /// component toggles nothing and writes nothing.
        /// </summary>
        public static void SurfaceDisplayStyleToggle(ObjectId surfaceId, bool planView, string keyword,
            Tuple<SurfaceDisplayStyleType, ObjectDisplayView> scheme = null)
        {
            if (scheme == null)
                scheme = SurfaceDisplayStyle(keyword, planView);
            if (scheme == null)
                return;

            var surface = new SolsaTix.Objects.Surface(surfaceId);
            // The style name only feeds the output message, so a surface without a style prints
            // an empty name.
            string styleName = "";
            if (surface.Style != null)
                styleName = surface.Style.Name;

            var displayStyle = surface.Style.GetDisplayStyle((int)scheme.Item1, scheme.Item2) as DisplayStyle;
            if (displayStyle != null)
            {
                displayStyle.Visible = !displayStyle.Visible;
                AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageSurfStyleToggleOutput,
                    styleName, keyword.ToLower(), displayStyle.Visible ? Keywords.KeywordOn.ToLower() : Keywords.KeywordOff.ToLower()));
            }
        }
    }
}
