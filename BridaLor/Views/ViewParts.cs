using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace BridaLor.Views
{
    /// <summary>
    /// Builds the controls of the views in code: each control is bound to a property or command
    /// of the view's data context, and the controls the view models look up are registered by
    /// name on the view.
    /// </summary>
    internal static class ViewParts
    {
        /// <summary>
        /// Gives the view its own name scope and a stacked content panel.
        /// </summary>
        public static StackPanel Root(UserControl view)
        {
            NameScope.SetNameScope(view, new NameScope());
            var panel = new StackPanel { Margin = new Thickness(6) };
            view.Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            return panel;
        }

        /// <summary>
        /// Names the control and registers the name on the view, so FindName on the view finds it.
        /// </summary>
        public static T Named<T>(UserControl view, string name, T element) where T : FrameworkElement
        {
            element.Name = name;
            view.RegisterName(name, element);
            return element;
        }

        public static Binding Bind(string path, BindingMode mode = BindingMode.TwoWay)
        {
            return new Binding(path) { Mode = mode, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
        }

        /// <summary>
        /// Typed text is written back when the box loses focus, so partly typed numbers are kept.
        /// </summary>
        public static Binding BindText(string path, BindingMode mode = BindingMode.TwoWay)
        {
            return new Binding(path) { Mode = mode };
        }

        /// <summary>
        /// The dialog window that hosts the view, as the command parameter the view models expect.
        /// </summary>
        public static Binding Window()
        {
            return new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Window), 1) };
        }

        public static TextBlock Label(string text)
        {
            return new TextBlock { Text = text, Margin = new Thickness(0, 6, 0, 2), FontWeight = FontWeights.SemiBold };
        }

        public static TextBlock BoundLabel(string path)
        {
            var label = new TextBlock { Margin = new Thickness(0, 2, 0, 2), TextWrapping = TextWrapping.Wrap };
            label.SetBinding(TextBlock.TextProperty, Bind(path, BindingMode.OneWay));
            return label;
        }

        public static TextBox Text(string path, bool readOnly = false)
        {
            var box = new TextBox { Margin = new Thickness(0, 2, 0, 2), IsReadOnly = readOnly };
            box.SetBinding(TextBox.TextProperty, BindText(path, readOnly ? BindingMode.OneWay : BindingMode.TwoWay));
            return box;
        }

        public static CheckBox Check(string text, string path)
        {
            var box = new CheckBox { Content = text, Margin = new Thickness(0, 2, 0, 2) };
            box.SetBinding(ToggleButton.IsCheckedProperty, Bind(path));
            return box;
        }

        public static RadioButton Radio(string text, string group, string path = null)
        {
            var button = new RadioButton { Content = text, GroupName = group, Margin = new Thickness(0, 2, 0, 2) };
            if (path != null) button.SetBinding(ToggleButton.IsCheckedProperty, Bind(path));
            return button;
        }

        /// <summary>
        /// A list of ListItem rows bound by path, shown and selected by their Text.
        /// </summary>
        public static ComboBox Combo(string itemsPath, string selectedPath)
        {
            var combo = new ComboBox { Margin = new Thickness(0, 2, 0, 2), DisplayMemberPath = "Text", SelectedValuePath = "Text" };
            combo.SetBinding(ItemsControl.ItemsSourceProperty, Bind(itemsPath, BindingMode.OneWay));
            combo.SetBinding(Selector.SelectedValueProperty, Bind(selectedPath));
            return combo;
        }

        /// <summary>
        /// A list of ListItem rows from a fixed source (the drawing's lists in VmItemSources).
        /// </summary>
        public static ComboBox Combo(IEnumerable items, string selectedPath)
        {
            var combo = new ComboBox { Margin = new Thickness(0, 2, 0, 2), DisplayMemberPath = "Text", SelectedValuePath = "Text", ItemsSource = items };
            combo.SetBinding(Selector.SelectedValueProperty, Bind(selectedPath));
            return combo;
        }

        /// <summary>
        /// A list of plain strings, selected by item.
        /// </summary>
        public static ComboBox StringCombo(string itemsPath, string selectedPath)
        {
            var combo = new ComboBox { Margin = new Thickness(0, 2, 0, 2) };
            combo.SetBinding(ItemsControl.ItemsSourceProperty, Bind(itemsPath, BindingMode.OneWay));
            combo.SetBinding(Selector.SelectedItemProperty, Bind(selectedPath));
            return combo;
        }

        public static ListBox List(string itemsPath, string displayMember = "Text", SelectionMode mode = SelectionMode.Extended)
        {
            var list = new ListBox { Margin = new Thickness(0, 2, 0, 2), MinHeight = 80, MaxHeight = 200, SelectionMode = mode, DisplayMemberPath = displayMember };
            list.SetBinding(ItemsControl.ItemsSourceProperty, Bind(itemsPath, BindingMode.OneWay));
            return list;
        }

        /// <summary>
        /// A button running a command of the data context; the parameter is a control of the view,
        /// or the hosting window when none is given.
        /// </summary>
        public static Button Button(string text, string commandPath, object parameter = null)
        {
            var button = new Button { Content = text, Margin = new Thickness(0, 2, 6, 2), Padding = new Thickness(8, 2, 8, 2), HorizontalAlignment = HorizontalAlignment.Left };
            button.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, Bind(commandPath, BindingMode.OneWay));
            if (parameter != null) button.CommandParameter = parameter;
            else button.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandParameterProperty, Window());
            return button;
        }

        public static StackPanel Row(params UIElement[] elements)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (var element in elements) row.Children.Add(element);
            return row;
        }

        public static DataGrid Grid(string itemsPath)
        {
            var grid = new DataGrid { Margin = new Thickness(0, 2, 0, 2), MinHeight = 120, AutoGenerateColumns = false, CanUserAddRows = false, SelectionMode = DataGridSelectionMode.Extended };
            grid.SetBinding(ItemsControl.ItemsSourceProperty, Bind(itemsPath, BindingMode.OneWay));
            return grid;
        }

        public static DataGridTextColumn TextColumn(string header, string path, bool readOnly = false)
        {
            return new DataGridTextColumn { Header = header, Binding = BindText(path, readOnly ? BindingMode.OneWay : BindingMode.TwoWay), IsReadOnly = readOnly };
        }

        public static DataGridCheckBoxColumn CheckColumn(string header, string path)
        {
            return new DataGridCheckBoxColumn { Header = header, Binding = Bind(path) };
        }

        /// <summary>
        /// A column choosing by Text from a fixed list of ListItem rows.
        /// </summary>
        public static DataGridComboBoxColumn ComboColumn(string header, IEnumerable items, string selectedPath)
        {
            return new DataGridComboBoxColumn { Header = header, ItemsSource = items, DisplayMemberPath = "Text", SelectedValuePath = "Text", SelectedValueBinding = Bind(selectedPath) };
        }
    }
}
