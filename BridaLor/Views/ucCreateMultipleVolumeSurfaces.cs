/*
 * Shows the text with the count of existing volumes above a read-only grid of the surfaces to
 * create. Add gets the hosting window, while Copy and Remove get the grid, which is also
 * registered as dgVolumeSurfaces.
 */
using System.Windows.Controls;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// The volume surfaces to create, one row each, for VmCreateMultipleVolumeSurfaces.
    /// </summary>
    public class ucCreateMultipleVolumeSurfaces : UserControl
    {
        public ucCreateMultipleVolumeSurfaces()
        {
            var root = Root(this);
            root.Children.Add(BoundLabel("ExistingVolumeCountText"));
            var rows = Named(this, "dgVolumeSurfaces", Grid("VolumeSurfaces"));
            // Each column passes true for read-only, which binds one way, so typing in a cell
            // never writes back to a row.
            rows.Columns.Add(TextColumn("Name", "Name", true));
            rows.Columns.Add(TextColumn("Description", "Description", true));
            rows.Columns.Add(TextColumn("Type", "Type", true));
            rows.Columns.Add(TextColumn("Style", "StyleName", true));
            rows.Columns.Add(TextColumn("Base surface", "BaseSurfaceName", true));
            rows.Columns.Add(TextColumn("Comparison surface", "ComparisonSurfaceName", true));
            rows.Columns.Add(TextColumn("Cut factor", "CutFactor", true));
            rows.Columns.Add(TextColumn("Fill factor", "FillFactor", true));
            rows.Columns.Add(TextColumn("Boundary", "OuterBoundaryName", true));
            root.Children.Add(Row(Button("Add", "CommandAdd"), Button("Copy", "CommandCopy", rows), Button("Remove", "CommandRemove", rows)));
            root.Children.Add(rows);
        }
    }
}
