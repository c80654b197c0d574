// Stand-in of the CAD host's managed API (palette sets: a window of tabbed palettes): only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles
    {
        ShowPropertiesMenu = 0x2,
        ShowAutoHideButton = 0x4,
        ShowCloseButton = 0x8,
        NameEditable = 0x10,
        ShowTabForSingle = 0x40,
        UsePaletteNameAsTitleForSingle = 0x80,
        Snappable = 0x200,
        SingleRowDock = 0x1000,
        SingleColDock = 0x2000,
        SingleRowNoVertResize = 0x4000,
        SingleColNoHorzResize = 0x8000
    }

    /// <summary>One tab of a palette set.</summary>
    public partial class Palette
    {
        internal Palette(string name, Control control)
        {
            Name = name;
            Control = control;
        }

        public string Name { get; }
        internal Control Control { get; }
    }

    /// <summary>
    /// A host window holding palettes as tabs: a WinForms form with a tab control, made when the set is
    /// first shown.
    /// </summary>
    public partial class PaletteSet : IDisposable, IEnumerable
    {
        private readonly List<Palette> palettes = new List<Palette>();
        private Form form;
        private TabControl tabs;
        private bool visible;
        private int activeIndex = -1;

        private readonly string name;

        /// <summary>
        /// The name is the only argument used: cmd and toolId are ignored, whereas the host uses
        /// the toolId GUID to keep the set's size, place and docking from one session to the next.
        /// </summary>
        public PaletteSet(string name, string cmd, Guid toolId)
        {
            this.name = name;
        }

        /// <summary>
        /// Style is stored but never read, so the window gets none of the host's styles, such as
        /// the auto-hide or close buttons.
        /// </summary>
        public PaletteSetStyles Style { get; set; }
        public Icon Icon { get; set; }
        /// <summary>
        /// Size and MinimumSize are read only once, when the form is first made, so setting them
        /// after the set has been shown changes nothing on screen.
        /// </summary>
        public Size Size { get; set; } = new Size(300, 400);
        public Size MinimumSize { get; set; }

        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                if (value)
                {
                    EnsureForm();
                    form.Show();
                }
                else
                {
                    form?.Hide();
                }
            }
        }

        public Palette Add(string name, Control control)
        {
            var palette = new Palette(name, control);
            palettes.Add(palette);
            if (tabs != null) AddTab(palette);
            return palette;
        }

        /// <summary>A palette showing a web page: here a link to the address.</summary>
        public Palette Add(string name, Uri htmlPage)
        {
            var link = new LinkLabel { Text = htmlPage.ToString(), Dock = DockStyle.Fill };
            link.LinkClicked += (s, e) => System.Diagnostics.Process.Start(htmlPage.ToString());
            return Add(name, link);
        }

        public void Remove(int index)
        {
            palettes.RemoveAt(index);
            if (tabs != null) tabs.TabPages.RemoveAt(index);
            if (activeIndex >= palettes.Count) activeIndex = palettes.Count - 1;
        }

        public void Activate(int index)
        {
            if (index < 0 || index >= palettes.Count) throw new ArgumentOutOfRangeException(nameof(index));
            activeIndex = index;
            if (tabs != null) tabs.SelectedIndex = index;
        }

        public IEnumerator GetEnumerator() => palettes.GetEnumerator();

        public virtual void Dispose()
        {
            form?.Dispose();
            form = null;
            tabs = null;
        }

        private void EnsureForm()
        {
            if (form != null) return;
            form = new Form { Text = name, Size = Size, MinimumSize = MinimumSize, ShowInTaskbar = false };
            if (Icon != null) form.Icon = Icon;
            // The close button hides the set, as the host's does.
            form.FormClosing += (s, e) => { e.Cancel = true; Visible = false; };
            tabs = new TabControl { Dock = DockStyle.Fill };
            form.Controls.Add(tabs);
            foreach (var palette in palettes) AddTab(palette);
            if (activeIndex >= 0) tabs.SelectedIndex = activeIndex;
        }

        private void AddTab(Palette palette)
        {
            var page = new TabPage(palette.Name);
            palette.Control.Dock = DockStyle.Fill;
            page.Controls.Add(palette.Control);
            tabs.TabPages.Add(page);
        }
    }
}
