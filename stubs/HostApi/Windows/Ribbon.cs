// Stand-in of the CAD host's managed API (the ribbon: control, tabs, panels, buttons): only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Autodesk.Internal.Windows;

namespace Autodesk.Windows
{
    public enum RibbonItemSize
    {
        Standard = 0,
        Large = 1
    }

    public enum RibbonImageSize
    {
        Standard = 0,
        Large = 1
    }

    /// <summary>The items of a panel, row or split button, in order.</summary>
    public partial class RibbonItemCollection : ObservableCollection<RibbonItem>
    {
    }

    /// <summary>An item of the ribbon. WPF values (orientation, images) are kept as given.</summary>
    public partial class RibbonItem
    {
        private object orientation;
        private object image;
        private object largeImage;

        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public RibbonItemSize Size { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; }
        public Uri HelpSource { get; set; }
        public HighlightMode Highlight { get; set; }

        public System.Windows.Controls.Orientation Orientation
        {
            get => orientation == null ? default(System.Windows.Controls.Orientation) : (System.Windows.Controls.Orientation)orientation;
            set => orientation = value;
        }

        public System.Windows.Media.ImageSource Image
        {
            get => (System.Windows.Media.ImageSource)image;
            set => image = value;
        }

        public System.Windows.Media.ImageSource LargeImage
        {
            get => (System.Windows.Media.ImageSource)largeImage;
            set => largeImage = value;
        }
    }

    public partial class RibbonButton : RibbonItem
    {
        public object CommandParameter { get; set; }
        public ICommand CommandHandler { get; set; }

        public event EventHandler MouseEntered;
        public event EventHandler MouseLeft;
    }

    public partial class RibbonListButton : RibbonButton
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public bool IsSynchronizedWithCurrentItem { get; set; }
        public RibbonImageSize ListImageSize { get; set; }

        public event EventHandler<EventArgs> DropDownOpened;
        public event EventHandler<EventArgs> DropDownClosed;
    }

    public partial class RibbonSplitButton : RibbonListButton
    {
        public bool IsSplit { get; set; }
        public HighlightMode HighlightDropDown { get; set; }
    }

    /// <summary>A row of items inside a panel.</summary>
    public partial class RibbonRowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    /// <summary>Starts a new row in a row panel or panel source.</summary>
    public partial class RibbonRowBreak : RibbonItem
    {
    }

    /// <summary>Separates the panel's always-shown items from those shown when it is expanded.</summary>
    public partial class RibbonPanelBreak : RibbonItem
    {
    }

    /// <summary>What a panel shows: its title and items.</summary>
    public partial class RibbonPanelSource
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public partial class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
        public bool HighlightPanelTitleBar { get; set; }
    }

    public partial class RibbonTab
    {
        private readonly System.Collections.Generic.List<string> aliases = new System.Collections.Generic.List<string>();

        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; } = true;
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();

        public bool HasAlias(string alias) => aliases.Contains(alias);

        /// <summary>The first item of the tab's panels with the Id; with searchSubPanels also inside rows and drop-downs.</summary>
        public RibbonItem FindItem(string itemId, bool searchSubPanels)
        {
            RibbonPanel parentPanel = null;
            return FindItem(itemId, ref parentPanel, searchSubPanels);
        }

        /// <summary>As above, also handing back the panel that holds the item.</summary>
        public RibbonItem FindItem(string itemId, ref RibbonPanel parentPanel, bool searchSubPanels)
        {
            foreach (var panel in Panels)
            {
                if (panel.Source == null) continue;
                var found = Find(panel.Source.Items, itemId, searchSubPanels);
                if (found != null) { parentPanel = panel; return found; }
            }
            return null;
        }

        private static RibbonItem Find(IEnumerable<RibbonItem> items, string itemId, bool searchSubPanels)
        {
            foreach (var item in items)
            {
                if (item.Id == itemId) return item;
                if (!searchSubPanels) continue;
                IEnumerable<RibbonItem> inner = (item as RibbonRowPanel)?.Items ?? (IEnumerable<RibbonItem>)(item as RibbonListButton)?.Items;
                var found = inner == null ? null : Find(inner, itemId, true);
                if (found != null) return found;
            }
            return null;
        }

        // for the stand-in: the host names some of its own tabs by aliases.
        internal void AddAlias(string alias) => aliases.Add(alias);
    }

    public partial class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
    }

    public partial class RibbonItemEventArgs : EventArgs
    {
    }

    /// <summary>The host's UI components: the ribbon, once the host has made it.</summary>
    public static partial class ComponentManager
    {
        public static RibbonControl Ribbon { get; private set; }

        /// <summary>Raised as the host initialises its UI items; the ribbon exists from the first of these on.</summary>
        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;

        // Made by the host with its own Add-ins tab; RibbonServices raises the events around it.
        internal static void CreateRibbon()
        {
            var addIns = new RibbonTab { Id = "ID_Civil3DAddins", Name = "Add-ins", Title = "Add-ins" };
            addIns.AddAlias("ID_ADDINSTAB");
            Ribbon = new RibbonControl();
            Ribbon.Tabs.Add(addIns);
            ItemInitialized?.Invoke(Ribbon, new RibbonItemEventArgs());
        }
    }
}

namespace Autodesk.Internal.Windows
{
    /// <summary>How a ribbon item is marked as new or changed.</summary>
    public enum HighlightMode
    {
        None = 0,
        New = 1,
        Updated = 2
    }
}
