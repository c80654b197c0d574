/*
 * Sets out the surface list, three layer options in one radio group with a layer list, and two
 * output options in a second group. The named controls are the ones the view model reads. The
 * layer list is enabled only while the select-layer option is on.
 */
using System.Windows.Controls;
using BridaLor.ViewModels;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// Surfaces and layer options of the border extraction, for VmExtractBoundaryFromSurface; its
    /// Select command reads lbSurfaces, rbCurrent, rbStyle, rbSelect, cbLayerName and rb3dPoly.
    /// </summary>
    public class ucExtractBoundariesFromSurface : UserControl
    {
        public ucExtractBoundariesFromSurface()
        {
            var root = Root(this);
            root.Children.Add(Label("Surfaces"));
            root.Children.Add(Named(this, "lbSurfaces", List("SurfaceList")));
            root.Children.Add(Label("Layer"));
            root.Children.Add(Named(this, "rbCurrent", Radio("Current layer", "Layer", "LayerOptionCurrent")));
            root.Children.Add(Named(this, "rbStyle", Radio("Layer of the surface style", "Layer", "LayerOptionStyle")));
            root.Children.Add(Named(this, "rbSelect", Radio("Layer", "Layer", "LayerOptionSelect")));
            var layers = Named(this, "cbLayerName", Combo(VmItemSources.Layers, "SelectedLayerName"));
            // The binding is one way, unlike the style lists of the export view, so the layer list
            // never writes a value back into LayerOptionSelect.
            layers.SetBinding(IsEnabledProperty, Bind("LayerOptionSelect", System.Windows.Data.BindingMode.OneWay));
            root.Children.Add(layers);
            root.Children.Add(Label("Output"));
            root.Children.Add(Named(this, "rb3dPoly", Radio("3D polyline", "Output", "Use3DPolyline")));
            // The 2D option has no binding. Choosing it clears the 3D button in the same group,
            // and that button's binding then sets Use3DPolyline to false.
            root.Children.Add(Radio("2D polyline", "Output"));
        }
    }
}
