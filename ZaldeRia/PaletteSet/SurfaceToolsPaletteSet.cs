/*
 * Hosts the add-in's palettes in one AutoCAD palette set, obtained through Create, which returns
 * the stored instance once one exists. The first instance sets the style and icon and stores
 * itself in the static paletteSet. It also forwards the document manager's DocumentBecameCurrent
 * through its own DrawingBecameCurrent event. AddPalette, ActivatePalette and RemovePalette find
 * palettes by case-insensitive name. Because the palettes list is kept in the same order as the
 * set's tabs, a list index is also the tab index.
 */
using System;
using System.Collections.Generic;
using System.Extensions;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using CalviVex.Modules;
using LanvoNo.RibbonHelpers;
using LorroRen.Interfaces;

namespace ZaldeRia.PaletteSet
{
    public class SurfaceToolsPaletteSet : Autodesk.AutoCAD.Windows.PaletteSet, IPaletteSet
    {
        /// <summary>
        /// A constant GUID identifies the same palette set to AutoCAD each time it is constructed.
        /// </summary>
        private static Guid _guid = new Guid("246ceca9-a013-4504-9167-93b05bdf04ee");
        private static DocumentCollection dwgManager = null;
        private List<IPalette> palettes = new List<IPalette>();
        private static IPaletteSet paletteSet;

        public event DocumentCollectionEventHandler DrawingBecameCurrent;

        private SurfaceToolsPaletteSet()
            : base(Globals.Application.AppData.AppName, null, _guid)
        {
            // Only the first instance is configured and registered. A later one disposes its base
            // set and leaves the stored instance unchanged.
            if (paletteSet == null)
            {
                this.Style =
                    PaletteSetStyles.ShowAutoHideButton |
                    PaletteSetStyles.ShowCloseButton |
                    PaletteSetStyles.Snappable |
                    PaletteSetStyles.SingleRowDock |
                    PaletteSetStyles.SingleColNoHorzResize;


                RibbonImageProvider.Initialize(SurfaceProductivityTools.SurfaceProductivityCommands.appResourceContext);
                this.Icon = RibbonImageProvider.GetIcon("VelsaBex_16x16");
                dwgManager = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
                // Subscribed only for the first instance, so DrawingBecameCurrent is raised once
                // per document switch.
                dwgManager.DocumentBecameCurrent += dwgManager_DocumentBecameCurrent;
                paletteSet = this;
            }
            else
            {
                base.Dispose();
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
            // Raises nothing when no subscriber is attached, and passes the document manager's
            // event args through unchanged.
            this.DrawingBecameCurrent?.Invoke(this, e);
        }

        public void ActivatePalette(string paletteName)
        {
            if (this.palettes.Count != 0)
            {
                for (int cnt = 0; cnt < this.palettes.Count; cnt++)
                {
                    // Comparing with ToUpper makes names case-insensitive, so "Labels" matches
                    // "LABELS". cnt works as the tab index because AddPalette appends to the list
                    // and the set together. A name with no match leaves the active tab unchanged.
                    if (this.palettes[cnt].Name.ToUpper() == paletteName.ToUpper())
                    {
                        this.Activate(cnt);
                        break;
                    }
                }
            }
        }

        public void AddPalette(IPalette palette)
        {
            // A palette whose name is already present is ignored, so each name appears at most
            // once among the tabs.
            bool found = false;

            foreach (var pal in this.palettes)
            {
                if (pal.Name.ToUpper() == palette.Name.ToUpper())
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                // Palettes that are not WinForms Controls are skipped, because Add needs a Control
                // to host.
                var control = palette as Control;
                if (control != null)
                {
                    this.Add(palette.Name, control);
                    this.palettes.Add(palette);
                    // Gives the palette a reference back to the set hosting it.
                    palette.PaletteSet = this;
                }
            }
        }

        public void RemovePalette(IPalette palette)
        {
            if (this.palettes.Count != 0)
            {
                for (int i = 0; i < this.palettes.Count; i++)
                {
                    // Index i is also the tab index, so Remove(i) and RemoveAt(i) drop the same
                    // palette. The search stops at the first name match.
                    if (this.palettes[i].Name.ToUpper() == palette.Name.ToUpper())
                    {
                        var control = this.palettes[i] as Control;
                        if (control != null)
                        {
                            this.Remove(i);
                            this.palettes.RemoveAt(i);
                            // The removed control is disposed, so the caller must not reuse that
                            // palette instance.
                            control.Dispose();

                            if (this.palettes.Count == 0)
                            {
                                // With no tabs left, the whole set is hidden.
                                this.Visible = false;
                            }
                        }
                        // A matching palette that is not a Control is left in place.
                        return;
                    }
                }
            }
        }
    }
}
