/*
 * Sets the output type, layer, feature line style and site from VmItemSources lists, then three
 * limits, each a check box beside its value box. Sized gives both parts of each limit row the same
 * width, so the value boxes line up.
 */
using System.Windows.Controls;
using BridaLor.ViewModels;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// Settings tab of the grading along a surface, for VmSettingsGradeAlongSurface.
    /// </summary>
    public class ucSettingsGradeAlongSurface : UserControl
    {
        public ucSettingsGradeAlongSurface()
        {
            var root = Root(this);
            root.Children.Add(Label("Output object"));
            root.Children.Add(Combo(VmItemSources.OutputTypeList, "OutputObjectType"));
            root.Children.Add(Label("Layer"));
            root.Children.Add(Combo(VmItemSources.Layers, "OutputLayer"));
            root.Children.Add(Label("Feature line style"));
            root.Children.Add(Combo(VmItemSources.FeatureLineStylesWithNotAssigned, "FeatureLineStyle"));
            root.Children.Add(Label("Feature line site"));
            root.Children.Add(Combo(VmItemSources.SitesWithNotAssigned, "FeatureLineSite"));
            root.Children.Add(Label("Limits"));
            // The check box and its value box are not linked here, so the value stays editable
            // while the limit is off.
            root.Children.Add(Row(Sized(Check("Maximum length", "UseMaxLength")), Sized(Text("MaximumLength"))));
            root.Children.Add(Row(Sized(Check("Maximum elevation change", "UseMaxElevChange")), Sized(Text("MaximumElevationChange"))));
            root.Children.Add(Row(Sized(Check("Maximum vertices", "UseMaxVertices")), Sized(Text("MaximumVertices"))));
        }

        /// <summary>
        /// Generic over Control, so one helper sets the width of both check boxes and text boxes.
        /// </summary>
        private static T Sized<T>(T element) where T : Control
        {
            element.Width = 180;
            return element;
        }
    }
}
