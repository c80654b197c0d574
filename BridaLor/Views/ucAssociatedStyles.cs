/*
 * Places the saved-settings controls above a grid of associated style rows. Each column picks a
 * style by name from a fixed drawing list in VmItemSources and writes the name into the row's
 * property. Save, Remove and Import above the grid pass the hosting window, while Add and Remove
 * under the grid pass the grid itself.
 */
using System.Windows.Controls;
using BridaLor.ViewModels;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// The style rows of the associated surface styles, for VmAssociatedStyles.
    /// </summary>
    public class ucAssociatedStyles : UserControl
    {
        public ucAssociatedStyles()
        {
            var root = Root(this);
            root.Children.Add(Label("Saved settings"));
            var file = Text("SelectedSettingsFile");
            // In a horizontal row a text box sizes to its text and would shrink to almost nothing
            // when empty, so it gets a fixed width.
            file.Width = 200;
            root.Children.Add(Row(file,
                Button("Save", "CommandSaveSettings"), Button("Remove", "CommandRemoveSettings"), Button("Import", "CommandImportSettings")));

            // Registered as dgStyles so the view model can find the grid by name. The same grid
            // object is also the parameter of Add and Remove below.
            var rows = Named(this, "dgStyles", Grid("StyleRows"));
            rows.Columns.Add(ComboColumn("Surface style", VmItemSources.SurfaceStyles, "SurfaceStyleName"));
            // The label, profile and section columns use lists that include a not-assigned entry.
            // The surface style column above uses a list without one.
            rows.Columns.Add(ComboColumn("Major contour label", VmItemSources.ContourLabelStylesWithNotAssigned, "ContourLabelMajorName"));
            rows.Columns.Add(ComboColumn("Minor contour label", VmItemSources.ContourLabelStylesWithNotAssigned, "ContourLabelMinorName"));
            rows.Columns.Add(ComboColumn("Spot label", VmItemSources.SurfaceSpotLabelStylesWithNotAssigned, "SpotLabelStyleName"));
            rows.Columns.Add(ComboColumn("Spot marker", VmItemSources.SurfaceLabelSpotMarkerStylesWithNotAssigned, "SpotMarkerStyleName"));
            rows.Columns.Add(ComboColumn("Slope label", VmItemSources.SurfaceLabelSlopeStylesWithNotAssigned, "SlopeLabelStyleName"));
            rows.Columns.Add(ComboColumn("Profile", VmItemSources.ProfileStylesWithNotAssigned, "ProfileStyleName"));
            rows.Columns.Add(ComboColumn("Section", VmItemSources.SectionStylesWithNotAssigned, "SectionStyleName"));
            root.Children.Add(Row(Button("Add", "CommandAdd", rows), Button("Remove", "CommandRemove", rows)));
            root.Children.Add(rows);
        }
    }
}
