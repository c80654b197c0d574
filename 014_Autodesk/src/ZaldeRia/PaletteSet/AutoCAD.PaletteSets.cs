/*
 * A single AutoCAD palette set that hosts the add-in's palettes and relays the document manager's
 * DocumentBecameCurrent event to its own subscribers. Create returns the stored instance, or
 * builds it on first use. The constructor sets the style and icon, hooks the document manager and
 * stores itself. A private list mirrors the palettes added to the base set, in the same order, so
 * list positions serve as the base set's palette indices for Activate and Remove. Palettes are
 * identified by name, compared without regard to case.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MELMEVEX_Logger;

using SurfaceProductivityTools;

using MELMEVEX_AppCoreResources.UI;
using MELMEVEX_AppCoreResources.Core;

using LorroRen.Interfaces;
using LanvoNo.RibbonHelpers;

using SolsaTix.Objects;
using CalviVex.Modules;

namespace ZaldeRia.PaletteSet
{
    public class SurfaceToolsPaletteSet : Autodesk.AutoCAD.Windows.PaletteSet, IPaletteSet
    {
        public event DocumentCollectionEventHandler DrawingBecameCurrent;
        #region private Members
        private List<IPalette> palettes = new List<IPalette>();
        private static IPaletteSet paletteSet;
        private static Guid _guid = new Guid("246ceca9-a013-4504-9167-93b05bdf04ee");

        private static DocumentCollection dwgManager = null;

        #endregion

        #region Constructor
        private SurfaceToolsPaletteSet() : base(Globals.Application.AppData.AppName, null, _guid)
        {
            // Only the first instance configures itself and becomes the stored singleton; any
            // later one is disposed.
            if (paletteSet == null)
            {
                Style =
                  PaletteSetStyles.ShowPropertiesMenu |
                  PaletteSetStyles.ShowCloseButton |
                  PaletteSetStyles.Snappable |
                  PaletteSetStyles.SingleRowDock |
                  PaletteSetStyles.SingleColDock;

                RibbonImageProvider.Initialize(SurfaceProductivityCommands.appResourceContext);
                Icon = RibbonImageProvider.GetIcon("VelsaBex_16x16");

                dwgManager = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
                dwgManager.DocumentBecameCurrent += dwgManager_DocumentBecameCurrent;
                paletteSet = this;
            }
            else
                Dispose();

        }


        public static SurfaceToolsPaletteSet Create()
        {
            if (paletteSet == null)
                return new SurfaceToolsPaletteSet();

            return (paletteSet as SurfaceToolsPaletteSet);
        }
        #endregion

        private void dwgManager_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            // The local copy makes the null check and the call use the same subscriber list.
            DocumentCollectionEventHandler handler = DrawingBecameCurrent;
            if (handler != null) handler(this, e);
        }

        #region Methods
        public void ActivatePalette(string paletteName)
        {
            if (palettes.Count == 0) return;
            for (int n = 0; n < palettes.Count; n++)
            {
                if (palettes[n].Name.ToUpper() == paletteName.ToUpper())
                {
                    // n is valid for the base set because palettes are added to and removed from
                    // both in step.
                    Activate(n);
                    return;
                }
            }
        }

        public void AddPalette(IPalette palette)
        {
            bool result = false;
            // A palette whose name matches one already present, ignoring case, is not added a
            // second time.
            foreach (IPalette pal in palettes)
            {
                if (pal.Name.ToUpper() == palette.Name.ToUpper())
                {
                    result = true;
                    break;
                }
            }

            if (!result)
            {
                Control paletteControl = palette as Control;

                // Only Control-based palettes can be hosted; any other palette is ignored and its
                // PaletteSet stays unset.
                if (paletteControl != null)
                {
                    Add(palette.Name, paletteControl);
                    palettes.Add(palette);
                    palette.PaletteSet = this;
                }
            }
        }

        public void RemovePalette(IPalette palette)
        {
            if (palettes.Count == 0) return;
            for (int n = 0; n < palettes.Count; n++)
            {
                if (palettes[n].Name.ToUpper() == palette.Name.ToUpper())
                {
                    Control candidate = palettes[n] as Control;
                    if (candidate != null)
                    {
                        // Removing at the same index from the base set and from the list keeps the
                        // two aligned.
                        Remove(n);
                        // move object single item list
                        palettes.RemoveAt(n);
                        candidate.Dispose();
                        // With no palettes left, the empty set is hidden rather than disposed.
                        if (palettes.Count == 0)
                        {
                            this.Visible = false;
                        }
                    }
                    return;
                }
            }
        }
        #endregion
    }
}
