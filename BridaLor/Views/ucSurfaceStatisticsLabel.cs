/*
 * Builds the surface statistics label editor. At the top, a style combo and a name row have add,
 * update, rename and delete buttons, each enabled by its own Enable property. Below that, an
 * applies-to combo is enabled by EnableSurfaceSelection. The statistics check boxes sit in
 * wrap-panel groups: the first is always shown, and four follow Enable properties for TIN, TIN or
 * grid, grid and volume surfaces. The bottom holds the label kind radios with their style combos,
 * then the layer, text height, scaling, capitals and preview. Every enable or visibility binding
 * is one-way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BridaLor.ViewModels;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// The surface statistics label styles and the statistics each shows, for
    /// VmSurfaceStatisticsLabel (as dialog and as settings tab).
    /// </summary>
    public class ucSurfaceStatisticsLabel : UserControl
    {
        public ucSurfaceStatisticsLabel()
        {
            var root = Root(this);
            root.Children.Add(Label("Style"));
            // The combo's items come from AvailableStyles, and its selection is bound to
            // CurrentStyleName.
            var styles = Combo("AvailableStyles", "CurrentStyleName");
            root.Children.Add(styles);
            // The name box takes NewStyleName. Each button's IsEnabled follows a separate
            // property, so the view model can allow adding without allowing renaming or deleting.
            root.Children.Add(Row(new TextBlock { Text = "Name ", Width = 60 }, Sized(Text("NewStyleName")),
                Enabled(Button("Add", "AddStyleCommand"), "EnableAddStyle"), Enabled(Button("Update", "UpdateStyleCommand"), "EnableUpdateStyle"),
                Enabled(Button("Rename", "RenameStyleCommand"), "EnableRenameStyle"), Enabled(Button("Delete", "DeleteStyleCommand"), "EnableDeleteStyle")));
            root.Children.Add(Label("Applies to"));
            var appliesTo = Combo("SurfaceTypes", "AppliesTo");
            // One-way, so the combo only reads EnableSurfaceSelection and never writes to it.
            appliesTo.SetBinding(IsEnabledProperty, Bind("EnableSurfaceSelection", BindingMode.OneWay));
            root.Children.Add(appliesTo);

            root.Children.Add(Label("Statistics"));
            // Select all and Deselect all run commands on the view model instead of changing the
            // boxes in the view.
            root.Children.Add(Row(Button("Select all", "SelectAllCommand"), Button("Deselect all", "DeselectAllCommand")));
            // A null path leaves this group visible for every surface type. The groups below take
            // a visibility path.
            root.Children.Add(Group(null,
                Check("Surface name", "ShowSurfaceName"), Check("Style name", "ShowCurrentStyleName"), Check("Revision number", "ShowRevisionNumber"),
                Check("Number of points", "ShowNumberPoints"), Check("Minimum X", "ShowMinXCoord"), Check("Minimum Y", "ShowMinYCoord"),
                Check("Maximum X", "ShowMaxXCoord"), Check("Maximum Y", "ShowMaxYCoord"), Check("Minimum elevation", "ShowMinElevation"),
                Check("Maximum elevation", "ShowMaxElevation"), Check("Mean elevation", "ShowMeanElevation")));
            // Shown only while EnableTinProperties allows it, because triangle statistics apply
            // only to the surface types that property selects.
            root.Children.Add(Group("EnableTinProperties",
                Check("Number of triangles", "ShowNumberTriangles"), Check("Maximum triangle area", "ShowMaxTriangleArea"),
                Check("Minimum triangle area", "ShowMinTriangleArea"), Check("Maximum triangle length", "ShowMaxTriangleLength"),
                Check("Minimum triangle length", "ShowMinTriangleLength")));
            root.Children.Add(Group("EnableTinGridExtended",
                Check("2D surface area", "Show2DSurfaceArea"), Check("3D surface area", "Show3DSurfaceArea"),
                Check("Minimum grade", "ShowMinGradeSlope"), Check("Maximum grade", "ShowMaxGradeSlope"), Check("Mean grade", "ShowMeanGradeSlope")));
            root.Children.Add(Group("EnableGridProperties",
                Check("Grid spacing X", "ShowGridSpacingX"), Check("Grid spacing Y", "ShowGridSpacingY"), Check("Orientation", "ShowOrientation")));
            // The volume group adds the cut and fill factors and both the adjusted and the plain
            // volumes.
            root.Children.Add(Group("EnableVolProperties",
                Check("Base surface", "ShowBaseSurface"), Check("Comparison surface", "ShowComparisonSurface"),
                Check("Cut factor", "ShowCutFactor"), Check("Fill factor", "ShowFillFactor"),
                Check("Adjusted cut volume", "ShowCutVolAdj"), Check("Adjusted fill volume", "ShowFillVolAdj"), Check("Adjusted net volume", "ShowNetVolAdj"),
                Check("Cut volume", "ShowCutVol"), Check("Fill volume", "ShowFillVol"), Check("Net volume", "ShowNetVol")));

            root.Children.Add(Label("Label"));
            // The three label kind radios share LabelAs as their second argument. The two line
            // radios further down use Lines instead.
            root.Children.Add(Radio("MText", "LabelAs", "LabelAsMtext"));
            // Each style combo follows its own Show property, so the view model can show only the
            // list for the chosen label kind.
            root.Children.Add(Shown(Combo("MTextLabelStyles", "SelectedMTextLabelStyle"), "ShowMTextList"));
            root.Children.Add(Radio("Multileader", "LabelAs", "LabelAsMLeader"));
            root.Children.Add(Shown(Combo("MLeaderLabelStyles", "SelectedMLeaderLabelStyle"), "ShowMLeaderList"));
            root.Children.Add(Radio("Table", "LabelAs", "LabelAsTable"));
            root.Children.Add(Shown(Combo("TableLabelStyles", "SelectedTableLabelStyle"), "ShowTableList"));
            root.Children.Add(Radio("Lines as rows", "Lines", "LinesAsRows"));
            root.Children.Add(Radio("Lines as columns", "Lines", "LinesAsColumns"));
            root.Children.Add(Label("Layer"));
            root.Children.Add(Combo(VmItemSources.Layers, "SelectedLabelLayer"));
            root.Children.Add(Row(new TextBlock { Text = "Text height ", Width = 80 }, Sized(Text("TextHeight"))));
            root.Children.Add(Check("Scale to the drawing", "ScaleToDwg"));
            root.Children.Add(Check("All capitals", "ReportAllCaps"));
            // The preview box is built with a second argument of true, like the handle boxes, and
            // is shown while ShowPreview allows it.
            root.Children.Add(Shown(Text("LabelText", true), "ShowPreview"));
        }

        /// <summary>
        /// Statistics shown together; the group's visibility follows the property given, if any.
        /// </summary>
        private static WrapPanel Group(string visibilityPath, params CheckBox[] boxes)
        {
            // Each box is forced to 180 wide so the wrap panel forms even columns. For example, a
            // panel 540 wide holds three boxes a line.
            var group = new WrapPanel();
            foreach (var box in boxes)
            {
                box.Width = 180;
                group.Children.Add(box);
            }
            // With no path, Visibility keeps its default and the group always shows.
            if (visibilityPath != null) Shown(group, visibilityPath);
            return group;
        }

        /// <summary>
        /// Generic so it hands back the element with its own type, letting a Combo or TextBox be
        /// wrapped inline inside Children.Add.
        /// </summary>
        private static T Shown<T>(T element, string visibilityPath) where T : FrameworkElement
        {
            // One-way, so the element's visibility never writes back to the view model.
            element.SetBinding(VisibilityProperty, Bind(visibilityPath, BindingMode.OneWay));
            return element;
        }

        private static Button Enabled(Button button, string path)
        {
            // One-way, so the button only reads the enable property.
            button.SetBinding(IsEnabledProperty, Bind(path, BindingMode.OneWay));
            return button;
        }

        private static TextBox Sized(TextBox box)
        {
            // 160 wide here, narrower than the 200 used by the stage storage form.
            box.Width = 160;
            return box;
        }
    }
}
