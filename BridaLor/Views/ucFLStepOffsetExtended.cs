/*
 * Puts the offset-set controls above a grid of step offset rows. A set is chosen from
 * OffsetStandardsFiles, and the save, update, remove, import and export commands all get the
 * hosting window. The grid is registered as FLStepOffset and mixes enum columns, editable text
 * columns and name columns from the not-assigned lists. The grid is itself the parameter of its
 * Add and Remove buttons.
 */
using System;
using System.Windows.Controls;
using BridaLor.ViewModels;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// The offset sets and their rows, for VmFLStepOffsetExtended; its Select command reads the
    /// rows of the FLStepOffset grid.
    /// </summary>
    public class ucFLStepOffsetExtended : UserControl
    {
        public ucFLStepOffsetExtended()
        {
            var root = Root(this);
            root.Children.Add(Label("Offset set"));
            root.Children.Add(Combo("OffsetStandardsFiles", "SelectedStandardsFile"));
            root.Children.Add(Row(new TextBlock { Text = "New name ", Width = 80 }, Sized(Text("NewSettingsName")),
                Button("Save", "CommandSaveSettings"), Button("Update", "CommandUpdateSettings"), Button("Remove", "CommandRemoveSettings")));
            root.Children.Add(Row(Button("Import", "CommandImportSettings"), Button("Export", "CommandExportSettings")));

            var rows = Named(this, "FLStepOffset", Grid("StepOffsetRows"));
            // The source and elevation control columns list every value of their enum and bind the
            // chosen value itself, not a Text field.
            rows.Columns.Add(EnumColumn("Source", typeof(Settings.Enums.FLStepOffsetSourceType), "SourceFeatureLine"));
            // Offset and elevation factor cells are editable. BindText sets no trigger, so typed
            // text reaches the row when the edit ends, not on each keystroke.
            rows.Columns.Add(TextColumn("Offset", "OffsetDistance"));
            rows.Columns.Add(EnumColumn("Elevation control", typeof(Settings.Enums.FLStepOffsetElevationControlType), "ElevationControl"));
            rows.Columns.Add(TextColumn("Elevation", "ElevationFactor"));
            rows.Columns.Add(ComboColumn("Style", VmItemSources.FeatureLineStylesWithNotAssigned, "SelectedStyle"));
            rows.Columns.Add(ComboColumn("Site", VmItemSources.SitesWithNotAssigned, "SelectedSite"));
            rows.Columns.Add(ComboColumn("Layer", VmItemSources.LayersWithNotAssigned, "SelectedLayer"));
            root.Children.Add(Row(Button("Add", "CommandAdd", rows), Button("Remove", "CommandRemove", rows)));
            root.Children.Add(rows);
        }

        private static DataGridComboBoxColumn EnumColumn(string header, Type enumType, string path)
        {
            // SelectedItemBinding matches rows by the enum value itself, so the column needs no
            // display or value path.
            return new DataGridComboBoxColumn { Header = header, ItemsSource = Enum.GetValues(enumType), SelectedItemBinding = Bind(path) };
        }

        private static TextBox Sized(TextBox box)
        {
            box.Width = 160;
            return box;
        }
    }
}
