/*
 * Shows a notice and three radios that share Choice: make no changes, use a style, or modify the
 * current style. The style-name combo's IsEnabled follows EnableStyleEdit one-way, so a style can
 * only be picked when the view model allows it.
 */
using System.Windows.Controls;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// What to do when the surface style hides the analysis, for VmSurfaceStyleAnalysisError.
    /// </summary>
    public class ucSurfaceStyleAnalysisError : UserControl
    {
        /// <summary>
        /// Has no parameters, so the caller has to set DataContext after creating the view.
        /// </summary>
        public ucSurfaceStyleAnalysisError()
        {
            var root = Root(this);
            root.Children.Add(Label("The surface style does not display this analysis."));
            root.Children.Add(Radio("Make no changes", "Choice", "SelectNoChanges"));
            root.Children.Add(Radio("Use this style", "Choice", "SelectUseStyle"));
            var styles = StringCombo("Styles", "SelectedStyle");
            styles.SetBinding(IsEnabledProperty, Bind("EnableStyleEdit", System.Windows.Data.BindingMode.OneWay));
            root.Children.Add(styles);
            root.Children.Add(Radio("Modify the current style", "Choice", "SelectModifyCurrentStyle"));
        }
    }
}
