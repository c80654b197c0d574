/*
 * Builds the stage storage form as a vertical stack of labelled rows, each bound by property name
 * to the view model passed to the constructor. The sections are the base and comparison surfaces,
 * the bounding polyline, the elevation range with its method check boxes, the report path, and the
 * report column indexes. Caption and Sized give captions and text boxes fixed widths so the rows
 * line up.
 */
using System.Windows.Controls;
using BridaLor.ViewModels;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// Surfaces, boundary, elevation range and report of the stage storage tool, for
    /// VmStageStorageByVolumeSurface.
    /// </summary>
    public class ucStageStorageByVolumeSurface : UserControl
    {
        public ucStageStorageByVolumeSurface(VmStageStorageByVolumeSurface viewModel)
        {
            // DataContext is set here because this view gets its view model through its
            // constructor instead of having it assigned by the caller.
            DataContext = viewModel;
            var root = Root(this);
            root.Children.Add(Label("Base surface"));
            root.Children.Add(Combo(VmItemSources.Surfaces, "SelectedBaseSurface"));
            root.Children.Add(Label("Comparison surface"));
            // The comparison list is bound to the view model's PasteSurfaces property, while the
            // base list above takes VmItemSources.Surfaces.
            root.Children.Add(Combo("PasteSurfaces", "SelectedPasteSurface"));
            root.Children.Add(Label("Bounding polyline"));
            // The handle box sits beside a Select button that runs CommandSelectPolyline.
            root.Children.Add(Row(Sized(Text("PolylineHandle", true)), Button("Select", "CommandSelectPolyline")));
            root.Children.Add(Label("Elevations"));
            // Every caption is 110 wide and every box 200 wide, so a box starts at the same place
            // on each row.
            root.Children.Add(Row(Caption("Minimum"), Sized(Text("MinElevation"))));
            root.Children.Add(Row(Caption("Maximum"), Sized(Text("MaxElevation"))));
            root.Children.Add(Row(Caption("Increment"), Sized(Text("SurfaceIncrement"))));
            root.Children.Add(Check("Flat surface method", "FlatSurfaceMethod"));
            root.Children.Add(Check("Minimum to maximum", "MinToMaxMethod"));
            root.Children.Add(Check("Save the surfaces to the drawing", "SaveSurfacesToDwg"));
            root.Children.Add(Label("Report"));
            root.Children.Add(Row(Sized(Text("ReportPath")), Button("...", "CommandGetReportPath")));
            root.Children.Add(Label("Report columns"));
            // Each of these boxes holds the value of one report column index property, so the
            // report layout is edited as numbers.
            root.Children.Add(Row(Caption("Increment"), Sized(Text("ReportIncrementIndex"))));
            root.Children.Add(Row(Caption("2D area cut"), Sized(Text("Report2DAreaCutIndex"))));
            root.Children.Add(Row(Caption("3D area cut"), Sized(Text("Report3DAreaCutIndex"))));
            root.Children.Add(Row(Caption("2D area fill"), Sized(Text("Report2DAreaFillIndex"))));
            root.Children.Add(Row(Caption("3D area fill"), Sized(Text("Report3DAreaFillIndex"))));
            root.Children.Add(Row(Caption("Cut volume"), Sized(Text("ReportCutVolumeIndex"))));
            root.Children.Add(Row(Caption("Fill volume"), Sized(Text("ReportFillVolumeIndex"))));
            root.Children.Add(Row(Caption("Cumulative cut"), Sized(Text("ReportCutVolumeCumulativeIndex"))));
            root.Children.Add(Row(Caption("Cumulative fill"), Sized(Text("ReportFillVolumeCumulativeIndex"))));
            // Import, Export and Reset run the report format commands on the column indexes above.
            root.Children.Add(Row(Button("Import", "CommandImportReportFormat"), Button("Export", "CommandExportReportFormat"), Button("Reset", "CommandResetReportFormat")));
        }

        /// <summary>
        /// The fixed width keeps the caption column the same on every row, whatever its text.
        /// </summary>
        private static TextBlock Caption(string text)
        {
            return new TextBlock { Text = text, Width = 110 };
        }

        /// <summary>
        /// Sets the width in place and returns the same box, so the call can be nested inside Row.
        /// This copy uses 200, while the other views' copies use 160.
        /// </summary>
        private static TextBox Sized(TextBox box)
        {
            box.Width = 200;
            return box;
        }
    }
}
