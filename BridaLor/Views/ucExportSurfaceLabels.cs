/*
 * Lists the surfaces and the spot, slope and contour label style names for export, and registers
 * each list by name so the view model can read its selection. Each style list is enabled only
 * while its check box is ticked, because both bind the same property. A label count and a Help
 * button follow.
 */
using System.Windows.Controls;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// Surfaces and label styles to export, for VmExportSurfaceLabels; its Select command reads the
    /// selections of lbSurfaces, lbSpotStyles, lbSlopeStyles and lbContourStyles.
    /// </summary>
    public class ucExportSurfaceLabels : UserControl
    {
        public ucExportSurfaceLabels()
        {
            var root = Root(this);
            root.Children.Add(Label("Surfaces"));
            root.Children.Add(Check("Include surfaces of external references", "IncludeXRefSurfaces"));
            // Lists use extended selection by default, so several surfaces can be picked with
            // Shift or Ctrl.
            root.Children.Add(Named(this, "lbSurfaces", List("SurfaceNames")));
            root.Children.Add(Check("Spot elevation labels", "SelectSpotElevation"));
            var spots = Named(this, "lbSpotStyles", List("SpotElevationStyleNames"));
            // Bound with the default two-way mode of Bind, so the list's enabled state follows
            // SelectSpotElevation.
            spots.SetBinding(IsEnabledProperty, Bind("SelectSpotElevation"));
            root.Children.Add(spots);
            root.Children.Add(Check("Slope labels", "SelectSlopeLabel"));
            var slopes = Named(this, "lbSlopeStyles", List("SlopeStyleNames"));
            slopes.SetBinding(IsEnabledProperty, Bind("SelectSlopeLabel"));
            root.Children.Add(slopes);
            root.Children.Add(Check("Contour labels", "SelectContourLabel"));
            var contours = Named(this, "lbContourStyles", List("ContourStyleNames"));
            contours.SetBinding(IsEnabledProperty, Bind("SelectContourLabel"));
            root.Children.Add(contours);
            root.Children.Add(BoundLabel("LabelCountText"));
            root.Children.Add(Button("Help", "HelpClick"));
        }
    }
}
