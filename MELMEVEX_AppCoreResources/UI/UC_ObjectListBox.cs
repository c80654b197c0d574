using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using MELMEVEX_AppCoreResources.Core;

namespace MELMEVEX_AppCoreResources.UI
{
    /// <summary>
    /// A view listing the rows of a VmEntitySelector (or of a list built on it, as the error
    /// list); the rows the user picks go to the view model's selected names.
    /// </summary>
    public class UC_ObjectListBox : UserControl
    {
        public UC_ObjectListBox(VmEntitySelector viewModel)
        {
            DataContext = viewModel;

            var listBox = new ListBox { DisplayMemberPath = "Text" };
            listBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ListItems"));
            listBox.SetBinding(ListBox.SelectionModeProperty, new Binding("MultipleSelection"));
            listBox.SelectionChanged += (sender, e) =>
            {
                (DataContext as VmEntitySelector)?.SetSelectedItems(listBox.SelectedItems.Cast<ListItem>());
            };

            Content = listBox;
        }
    }
}
