/*
 * Keeps one AutoCAD palette set for the application and tracks the palettes placed in it. A static
 * field holds the instance; Create returns it or builds it, and the private constructor sets
 * style, icon and the document manager reference only for the first instance. A private IPalette
 * list mirrors the set's tabs by position: AddPalette appends to both, RemovePalette removes the
 * same index from both, and ActivatePalette finds a name in the list to get the tab index. Names
 * are compared without regard to letter case through ToUpper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroRen.Interfaces;

using Autodesk.AutoCAD.Windows;

using SolsaTix.Classes;

using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Windows;

namespace ZaldeRia.PaletteSet
{
    public class SurfaceToolsPaletteSet : Autodesk.AutoCAD.Windows.PaletteSet, IPaletteSet
    {
        private static Guid _guid = new Guid("246ceca9-a013-4504-9167-93b05bdf04ee");
        private static IPaletteSet paletteSet;
        private static DocumentCollection dwgManager = null;
        public event DocumentCollectionEventHandler DrawingBecameCurrent;
        List<IPalette> palettes = new List<IPalette>();

        private SurfaceToolsPaletteSet()
            : base(CalviVex.Modules.Globals.Application.AppData.AppName, null, _guid)
        {
            // Only the first construction configures the set and records itself in the static
            // field; any later instance disposes itself.
            if (paletteSet == null)
            {
                Style = PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.ShowPropertiesMenu | PaletteSetStyles.Snappable | PaletteSetStyles.UsePaletteNameAsTitleForSingle;
                // The image provider is initialized with the command class's resource context
                // before the icon is fetched from it.
                LanvoNo.RibbonHelpers.RibbonImageProvider.Initialize(SurfaceProductivityTools.SurfaceProductivityCommands.appResourceContext);
                var icon = LanvoNo.RibbonHelpers.RibbonImageProvider.GetIcon("VelsaBex_16x16");
                Icon = icon;

                dwgManager = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
                paletteSet = this;
            }
            else
            {
                Dispose();
            }
        }

        public static SurfaceToolsPaletteSet Create()
        {
            if (paletteSet == null)
            {
                return new SurfaceToolsPaletteSet();
            }
            else
            {
                return paletteSet as SurfaceToolsPaletteSet;
            }
        }

        private void dwgManager_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            // Passes the document manager's event on to DrawingBecameCurrent subscribers, with
            // this palette set as the sender.
            DrawingBecameCurrent(this, e);
        }

        /// <summary>
        /// Example: with palettes named "Alpha" then "Beta", a request for "beta" matches at index
        /// 1 and activates the second tab. An unknown name or an empty set leaves the active tab
        /// unchanged.
        /// </summary>
        public void ActivatePalette(string paletteName)
        {
            if (palettes.Count == 0)
            {
                return;
            }

            for (int i = 0; i < palettes.Count; i++)
            {
                if (palettes[i].Name.ToUpper() == paletteName.ToUpper())
                {
                    Activate(i);
                    return;
                }
            }
        }

        #region Add Palette
        /// <summary>
        /// A name that is already present, in any letter case, causes the palette to be ignored,
        /// and so does a palette that is not a Windows Forms Control. An accepted palette is added
        /// as a tab and to the list in the same step, which keeps the two indexes aligned, and it
        /// gets a reference back to this set.
        /// </summary>
        public void AddPalette(IPalette palette)
        {
            bool found = false;
            foreach (IPalette pal in palettes)
            {
                if (pal.Name.ToUpper() == palette.Name.ToUpper())
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                Control ctrl = palette as Control;

                if (ctrl != null)
                {
                    Add(palette.Name, ctrl);
                    palettes.Add(palette);
                    palette.PaletteSet = this;
                }
            }
        }
        #endregion

        #region Remove Palette
        public void RemovePalette(IPalette palette)
        {
            if (palettes.Count == 0)
            {
                return;
            }

            // Only the first name match is handled. If that entry is not a Control, the method
            // returns without removing anything.
            for (int i = 0; i < palettes.Count; i++)
            {
                if (palettes[i].Name.ToUpper() == palette.Name.ToUpper())
                {
                    Control ctrl = palettes[i] as Control;

                    if (ctrl != null)
                    {
                        //Remove from the list of palettes
                        Remove(i);
                        palettes.RemoveAt(i);
                        // The control is disposed only after it has been taken out of both the tab
                        // set and the list. The whole set is hidden once no palettes remain.
                        ctrl.Dispose();

                        if (palettes.Count == 0)
                        {
                            //If there are no palettes hide the window
                            Visible = false;
                        }
                    }

                    return;
                }
            }
        }
        #endregion
    }
}
