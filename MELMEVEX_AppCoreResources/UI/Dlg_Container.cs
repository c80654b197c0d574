using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MELMEVEX_AppCoreResources.Core;

namespace MELMEVEX_AppCoreResources.UI
{
    /// <summary>
    /// The window every dialog of the product is shown in: a header with the command name, the
    /// view in the grid "ContentGrid", and the menu, help and step/apply/cancel buttons of its
    /// view model (a VmContainerBase). The buttons run the view model's commands with this window
    /// as parameter; the apply and cancel commands set DialogResult.
    /// </summary>
    public class Dlg_Container : Window
    {
        /// <summary>
        /// The grid that holds the view; its first child is the view.
        /// </summary>
        public Grid ContentGridControl { get; }

        public Dlg_Container(UserControl userControl) : this(userControl, userControl?.DataContext)
        {
        }

        public Dlg_Container(UserControl userControl, object viewModel)
        {
            NameScope.SetNameScope(this, new NameScope());
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            Bind(this, TitleProperty, "WindowTitle");
            Bind(this, IconProperty, "WindowIconPath");
            Bind(this, WidthProperty, "WindowWidth");
            Bind(this, HeightProperty, "WindowHeight");
            Bind(this, MinWidthProperty, "WindowMinWidth");
            Bind(this, MinHeightProperty, "WindowMinHeight");

            var layout = new DockPanel { Margin = new Thickness(8) };

            // Menu: export and import of the settings, shown when the view model asks for it.
            var menu = new Menu();
            var menuItem = new MenuItem { Header = "_Menu" };
            for (int i = 1; i <= 3; i++)
            {
                var item = new MenuItem { CommandParameter = this };
                Bind(item, HeaderedItemsControl.HeaderProperty, "MenuButton" + i + "Text");
                Bind(item, MenuItem.CommandProperty, "MenuButton" + i + "Click");
                menuItem.Items.Add(item);
            }
            menu.Items.Add(menuItem);
            Bind(menu, VisibilityProperty, "MenuVisibility", new VisibleWhenConverter(true));
            DockPanel.SetDock(menu, Dock.Top);
            layout.Children.Add(menu);

            // Header: command name and the line under it.
            var header = new StackPanel { Margin = new Thickness(0, 4, 0, 8) };
            var title = new TextBlock { FontSize = 16, FontWeight = FontWeights.Bold };
            Bind(title, TextBlock.TextProperty, "CommandName");
            var subText = new TextBlock { TextWrapping = TextWrapping.Wrap };
            Bind(subText, TextBlock.TextProperty, "SubText");
            header.Children.Add(title);
            header.Children.Add(subText);
            DockPanel.SetDock(header, Dock.Top);
            layout.Children.Add(header);

            // Buttons: help on the left; previous, next, apply and cancel on the right.
            var buttons = new DockPanel { Margin = new Thickness(0, 8, 0, 0), LastChildFill = false };
            var help = NewButton("?", "HelpClick", null, "HelpVisibility", true);
            DockPanel.SetDock(help, Dock.Left);
            buttons.Children.Add(help);
            var cancel = NewButton(null, "CommandCancel", "ButtonCancelText", "HideButtonCancel", false);
            cancel.IsCancel = true;
            var apply = NewButton(null, "CommandSelect", "ButtonApplyText", "HideButtonApply", false);
            Bind(apply, IsEnabledProperty, "ButtonApplyIsEnabled");
            var next = NewButton(">", "CommandNext", null, "HideButtonNext", false);
            Bind(next, IsEnabledProperty, "ButtonNextIsEnabled");
            var previous = NewButton("<", "CommandPrevious", null, "HideButtonPrevious", false);
            Bind(previous, IsEnabledProperty, "ButtonPreviousIsEnabled");
            foreach (Button button in new[] { cancel, apply, next, previous })
            {
                DockPanel.SetDock(button, Dock.Right);
                buttons.Children.Add(button);
            }
            DockPanel.SetDock(buttons, Dock.Bottom);
            layout.Children.Add(buttons);

            // The view.
            ContentGridControl = new Grid();
            RegisterName("ContentGrid", ContentGridControl);
            if (userControl != null)
            {
                ContentGridControl.Children.Add(userControl);
            }
            layout.Children.Add(ContentGridControl);

            Content = layout;
            DataContext = viewModel;
        }

        private Button NewButton(string text, string commandPath, string textPath, string visibilityPath, bool visibleWhen)
        {
            var button = new Button { MinWidth = 75, Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(8, 2, 8, 2), CommandParameter = this };
            if (textPath == null)
            {
                button.Content = text;
            }
            else
            {
                Bind(button, ContentControl.ContentProperty, textPath);
            }
            Bind(button, Button.CommandProperty, commandPath);
            Bind(button, VisibilityProperty, visibilityPath, new VisibleWhenConverter(visibleWhen));
            return button;
        }

        private static void Bind(FrameworkElement element, DependencyProperty property, string path, IValueConverter converter = null)
        {
            element.SetBinding(property, new Binding(path) { Converter = converter });
        }

        /// <summary>
        /// Shows an element when a flag of the view model has the given value.
        /// </summary>
        private class VisibleWhenConverter : IValueConverter
        {
            private readonly bool _visibleWhen;

            public VisibleWhenConverter(bool visibleWhen)
            {
                _visibleWhen = visibleWhen;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is bool flag && flag == _visibleWhen ? Visibility.Visible : Visibility.Collapsed;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is Visibility visibility && (visibility == Visibility.Visible) == _visibleWhen;
            }
        }
    }
}
