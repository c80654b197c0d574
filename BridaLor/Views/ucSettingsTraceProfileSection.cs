/*
 * Builds the profile tracing settings tab: a label and one combo that picks a layer from
 * VmItemSources.Layers into PolylineLayerName.
 */
using System.Windows.Controls;
using BridaLor.ViewModels;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// Settings tab of the profile tracing, for VmSettingsTraceProfileSection.
    /// </summary>
    public class ucSettingsTraceProfileSection : UserControl
    {
        /// <summary>
        /// Has no parameters because ucSettingsTabControl creates tab views with
        /// Activator.CreateInstance and sets DataContext afterwards.
        /// </summary>
        public ucSettingsTraceProfileSection()
        {
            var root = Root(this);
            root.Children.Add(Label("Polyline layer"));
            root.Children.Add(Combo(VmItemSources.Layers, "PolylineLayerName"));
        }
    }
}
