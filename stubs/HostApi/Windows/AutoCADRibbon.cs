// Stand-in of the CAD host's managed API (the host's ribbon services: its palette set and command buttons): only the members the plug-in calls.
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>The host's ribbon window, holding the ribbon control.</summary>
    public partial class RibbonPaletteSet : Autodesk.AutoCAD.Windows.PaletteSet
    {
        internal RibbonPaletteSet() : base("Ribbon", null, System.Guid.Empty) { }

        public RibbonControl RibbonControl => ComponentManager.Ribbon;
    }

    public static partial class RibbonServices
    {
        /// <summary>The ribbon's palette set; null until the host has made its ribbon.</summary>
        public static RibbonPaletteSet RibbonPaletteSet { get; private set; }

        public static event System.EventHandler RibbonPaletteSetCreated;

        /// <summary>
        /// for the stand-in: Host.exe makes the ribbon once the plug-in is loaded, as the host does at
        /// start-up: the ribbon control (ComponentManager.ItemInitialized), then its palette set.
        /// </summary>
        public static void CreateRibbonPaletteSet()
        {
            if (RibbonPaletteSet != null) return;
            ComponentManager.CreateRibbon();
            RibbonPaletteSet = new RibbonPaletteSet();
            RibbonPaletteSetCreated?.Invoke(RibbonPaletteSet, System.EventArgs.Empty);
        }
    }

    /// <summary>A ribbon button that runs a menu macro (command text) when clicked.</summary>
    public partial class RibbonCommandButton : RibbonButton
    {
        public RibbonCommandButton() { }

        public RibbonCommandButton(string menuMacro, string menuMacroId)
        {
            MenuMacro = menuMacro;
            Id = menuMacroId;
        }

        public RibbonCommandButton(object value)
        {
            CommandParameter = value;
        }

        /// <summary>The command text the button runs.</summary>
        public string MenuMacro { get; set; }
    }
}
