/*
 * Builds the form for one volume surface. It holds the name, description, type and style, then
 * base and comparison combos fed from filtered lists, the cut and fill factors, the boundary, and
 * the mid-ordinate distance. Captions are 110 wide and boxes 160 wide so the factor rows line up.
 */
using System.Windows.Controls;
using BridaLor.ViewModels;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// The definition of one volume surface, for VmVolumeSurface.
    /// </summary>
    public class ucVolumeSurface : UserControl
    {
        /// <summary>
        /// Has no parameters, so the caller has to set DataContext after creating the view.
        /// </summary>
        public ucVolumeSurface()
        {
            var root = Root(this);
            root.Children.Add(Label("Name"));
            root.Children.Add(Text("Name"));
            root.Children.Add(Label("Description"));
            root.Children.Add(Text("Description"));
            root.Children.Add(Label("Type"));
            root.Children.Add(Combo("TypeList", "Type"));
            root.Children.Add(Label("Style"));
            root.Children.Add(Combo(VmItemSources.SurfaceStyles, "StyleName"));
            // AllowVolumeSurfaces sits just above the two filtered lists below, which take the
            // surfaces offered as base and comparison from FilteredBaseSurfaceList and
            // FilteredComparisonSurfaceList.
            root.Children.Add(Check("Allow volume surfaces as base or comparison", "AllowVolumeSurfaces"));
            root.Children.Add(Label("Base surface"));
            root.Children.Add(Combo("FilteredBaseSurfaceList", "BaseSurfaceName"));
            root.Children.Add(Label("Comparison surface"));
            root.Children.Add(Combo("FilteredComparisonSurfaceList", "ComparisonSurfaceName"));
            root.Children.Add(Row(new TextBlock { Text = "Cut factor ", Width = 110 }, Sized(Text("CutFactor"))));
            root.Children.Add(Row(new TextBlock { Text = "Fill factor ", Width = 110 }, Sized(Text("FillFactor"))));
            root.Children.Add(Label("Boundary"));
            // The boundary name box sits beside a Select button that runs CommandSelectBoundary.
            root.Children.Add(Row(Sized(Text("OuterBoundaryName", true)), Button("Select", "CommandSelectBoundary")));
            root.Children.Add(Check("Non-destructive boundary", "NonDestructiveBoundary"));
            root.Children.Add(Row(new TextBlock { Text = "Mid-ordinate distance ", Width = 110 }, Sized(Text("MidOrdinateDistance"))));
        }

        private static TextBox Sized(TextBox box)
        {
            // Sets the width in place and returns the same box, so the call can be nested inside
            // Row.
            box.Width = 160;
            return box;
        }
    }
}
