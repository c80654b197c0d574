/*
 * Chooses a surface, optionally one from external references, and shows three grids of the labels
 * found on it: spot elevations, slopes and contours. Each grid sits under its check box and is
 * shown or hidden by a view-model property. Style and display fields stay editable, while
 * coordinates and slope type are read-only. No control is registered by name, and the Help button
 * gets the hosting window.
 */
using System.Windows.Controls;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// Surface and labels to import, for VmImportSurfaceLabels.
    /// </summary>
    public class ucImportSurfaceLabels : UserControl
    {
        public ucImportSurfaceLabels()
        {
            var root = Root(this);
            root.Children.Add(Label("Surface"));
            root.Children.Add(Check("Include surfaces of external references", "IncludeXRefSurfaces"));
            // SelectedSurface receives the Text of the chosen row, not the row object.
            root.Children.Add(Combo("SurfaceNames", "SelectedSurface"));
            root.Children.Add(BoundLabel("LabelCountText"));

            root.Children.Add(Check("Spot elevation labels", "SelectSpotElevation"));
            var spots = Grid("ElevationLabelList");
            spots.Columns.Add(TextColumn("Style", "StyleName"));
            spots.Columns.Add(TextColumn("Marker", "MarkerName"));
            // Coordinates bind one way and cannot be typed over, while style, marker and rotation
            // stay editable.
            spots.Columns.Add(TextColumn("X", "InsertionLocationX", true));
            spots.Columns.Add(TextColumn("Y", "InsertionLocationY", true));
            spots.Columns.Add(TextColumn("Rotation", "Rotation"));
            // Visibility is bound directly to ShowSpotElevationPanel with no converter, so that
            // property must supply a Visibility value rather than a bool. The same holds for the
            // slope and contour panels below.
            spots.SetBinding(VisibilityProperty, Bind("ShowSpotElevationPanel", System.Windows.Data.BindingMode.OneWay));
            root.Children.Add(spots);

            root.Children.Add(Check("Slope labels", "SelectSlopeLabel"));
            var slopes = Grid("SlopeLabelList");
            slopes.Columns.Add(TextColumn("Style", "StyleName"));
            slopes.Columns.Add(TextColumn("Type", "Type", true));
            slopes.Columns.Add(TextColumn("X 1", "Point1X", true));
            slopes.Columns.Add(TextColumn("Y 1", "Point1Y", true));
            slopes.Columns.Add(TextColumn("X 2", "Point2X", true));
            slopes.Columns.Add(TextColumn("Y 2", "Point2Y", true));
            slopes.SetBinding(VisibilityProperty, Bind("ShowSlopeLabelPanel", System.Windows.Data.BindingMode.OneWay));
            root.Children.Add(slopes);

            root.Children.Add(Check("Contour labels", "SelectContourLabel"));
            var contours = Grid("ContourLabelList");
            contours.Columns.Add(CheckColumn("Major", "ShowMajorContour"));
            contours.Columns.Add(TextColumn("Major style", "MajorContourStyle"));
            contours.Columns.Add(CheckColumn("Minor", "ShowMinorContour"));
            contours.Columns.Add(TextColumn("Minor style", "MinorContourStyle"));
            contours.Columns.Add(CheckColumn("User", "ShowUserContour"));
            contours.Columns.Add(TextColumn("User style", "UserContourStyle"));
            contours.SetBinding(VisibilityProperty, Bind("ShowContourLabelPanel", System.Windows.Data.BindingMode.OneWay));
            root.Children.Add(contours);

            root.Children.Add(Button("Help", "HelpClick"));
        }
    }
}
