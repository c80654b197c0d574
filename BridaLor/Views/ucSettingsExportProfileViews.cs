/*
 * Five check boxes for the export switches and a DWG version list, each bound to the matching
 * view-model property. The version list comes from VmItemSources and is selected by the row's
 * Text.
 */
using System.Windows.Controls;
using BridaLor.ViewModels;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// Settings tab of the profile view DXF export, for VmSettingsExportProfileViews.
    /// </summary>
    public class ucSettingsExportProfileViews : UserControl
    {
        public ucSettingsExportProfileViews()
        {
            var root = Root(this);
            root.Children.Add(Check("Export drawn profiles only", "ExportDrawnProfilesOnly"));
            root.Children.Add(Check("Export with quick preview", "PerformExportWithQuickPreview"));
            root.Children.Add(Check("Export with vertical exaggeration", "ExportWithVerticalExaggeration"));
            root.Children.Add(Check("Save WBLOCK files", "SaveWBlockFiles"));
            root.Children.Add(Check("Allow linework selection", "AllowForLineworkSelection"));
            root.Children.Add(Label("DWG version"));
            // SelectedDwgVersion receives the Text of the chosen row, not the row object.
            root.Children.Add(Combo(VmItemSources.DwgVersionList, "SelectedDwgVersion"));
        }
    }
}
