using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// View model of a dialog that lists names (UC_ObjectListBox) and lets the user pick one or,
    /// with an extended selection mode, several of them.
    /// </summary>
    public class VmEntitySelector : VmContainerBase
    {
        private ObservableCollection<ListItem> _listItems = new ObservableCollection<ListItem>();
        private SelectionMode _multipleSelection = SelectionMode.Single;
        private string _selectedEntityName = "";
        private ObservableCollection<string> _selectedEntityNames = new ObservableCollection<string>();

        public ObservableCollection<ListItem> ListItems
        {
            get => _listItems;
            set { _listItems = value; OnPropertyChanged("ListItems"); }
        }

        public SelectionMode MultipleSelection
        {
            get => _multipleSelection;
            set { _multipleSelection = value; OnPropertyChanged("MultipleSelection"); }
        }

        /// <summary>
        /// The first picked name, or empty when nothing is picked.
        /// </summary>
        public string SelectedEntityName
        {
            get => _selectedEntityName;
            set { _selectedEntityName = value ?? ""; OnPropertyChanged("SelectedEntityName"); }
        }

        /// <summary>
        /// All picked names, in the order of the list.
        /// </summary>
        public ObservableCollection<string> SelectedEntityNames
        {
            get => _selectedEntityNames;
            set { _selectedEntityNames = value; OnPropertyChanged("SelectedEntityNames"); }
        }

        public VmEntitySelector()
        {
            SetDefaults();
        }

        /// <summary>
        /// Lists the given names under the prompt; the title is the application name and the
        /// prompt.
        /// </summary>
        public VmEntitySelector(string appName, string prompt, List<string> entityNames)
        {
            SetDefaults();
            WindowTitle = string.IsNullOrEmpty(appName) ? prompt : appName + " | " + prompt;
            CommandName = prompt;
            if (entityNames != null)
            {
                foreach (string name in entityNames)
                {
                    ListItems.Add(new ListItem(name));
                }
            }
        }

        /// <summary>
        /// Takes the picked rows from the view.
        /// </summary>
        public void SetSelectedItems(IEnumerable<ListItem> selectedItems)
        {
            var names = new ObservableCollection<string>();
            foreach (ListItem item in selectedItems.OrderBy(item => ListItems.IndexOf(item)))
            {
                names.Add(item.Text);
            }
            SelectedEntityNames = names;
            SelectedEntityName = names.Count > 0 ? names[0] : "";
        }
    }
}
