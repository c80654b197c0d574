/*
 * Lays out the surfaces, an elevation type with single, maximum and increment entries, a list of
 * chosen elevations and a layer choice. Add gets the hosting window and Remove gets the elevation
 * list. The elevation list is registered by name, as are the surface list, the current-layer
 * button and the layer list.
 */
using System.Windows.Controls;
using BridaLor.ViewModels;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// Surfaces, elevations and layer of the contour extraction, for VmExtractContoursFromSurface;
    /// its Select command reads lbSurfaces, lbElevations, rbUseCurrentLayer and cbLayerName.
    /// </summary>
    public class ucExtractContoursFromSurface : UserControl
    {
        public ucExtractContoursFromSurface()
        {
            var root = Root(this);
            root.Children.Add(Label("Surfaces"));
            root.Children.Add(Named(this, "lbSurfaces", List("SurfaceList")));
            root.Children.Add(Label("Elevations"));
            root.Children.Add(Combo("ElevationTypes", "SelectedElevationType"));
            // The fixed-width captions line the entry boxes up in one column, and Sized gives each
            // box the same width.
            root.Children.Add(Row(new TextBlock { Text = "Elevation ", Width = 110 }, Sized(Text("Elevation"))));
            var max = Sized(Text("MaxElevation"));
            // Maximum and increment are both enabled by EnableMaxIncrement, read one way from the
            // view model.
            max.SetBinding(IsEnabledProperty, Bind("EnableMaxIncrement", System.Windows.Data.BindingMode.OneWay));
            root.Children.Add(Row(new TextBlock { Text = "Maximum elevation ", Width = 110 }, max));
            var increment = Sized(Text("Increment"));
            increment.SetBinding(IsEnabledProperty, Bind("EnableMaxIncrement", System.Windows.Data.BindingMode.OneWay));
            root.Children.Add(Row(new TextBlock { Text = "Increment ", Width = 110 }, increment));
            // Passing null clears the default Text display member, so each elevation shows by its
            // own ToString.
            var elevations = Named(this, "lbElevations", List("Elevations", null));
            root.Children.Add(Row(Button("Add", "CommandAdd"), Button("Remove", "CommandRemove", elevations)));
            root.Children.Add(elevations);
            root.Children.Add(Label("Layer"));
            root.Children.Add(Named(this, "rbUseCurrentLayer", Radio("Current layer", "Layer", "UseCurrentLayer")));
            // The layer button has no binding. Picking it unchecks the current-layer button, which
            // writes false to UseCurrentLayer.
            root.Children.Add(Radio("Layer", "Layer"));
            root.Children.Add(Named(this, "cbLayerName", Combo(VmItemSources.Layers, "SelectedLayerName")));
        }

        private static TextBox Sized(TextBox box)
        {
            box.Width = 120;
            return box;
        }
    }
}
