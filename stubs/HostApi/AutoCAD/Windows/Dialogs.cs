// Stand-in of the CAD host's managed API (the host's colour, linetype and lineweight dialogs): only the members the plug-in calls.
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using AcColor = Autodesk.AutoCAD.Colors.Color;
using ColorMethod = Autodesk.AutoCAD.Colors.ColorMethod;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>A small modal list dialog: the host's pickers choose one entry of a list.</summary>
    internal static partial class ListDialog
    {
        internal static DialogResult Show(string title, object[] items, int selected, out int chosen)
        {
            using (var form = new Form { Text = title, Width = 320, Height = 400, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, MinimizeBox = false, MaximizeBox = false })
            {
                var list = new ListBox { Dock = DockStyle.Fill };
                list.Items.AddRange(items);
                if (selected >= 0 && selected < items.Length) list.SelectedIndex = selected;
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                list.DoubleClick += (s, e) => { form.DialogResult = DialogResult.OK; };
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.Controls.Add(cancel);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                var result = form.ShowDialog();
                chosen = list.SelectedIndex;
                return result == DialogResult.OK && chosen >= 0 ? DialogResult.OK : DialogResult.Cancel;
            }
        }
    }

    /// <summary>The host's colour picker: ByLayer, ByBlock or one of the 255 index colours.</summary>
    public partial class ColorDialog
    {
        public AcColor Color { get; set; } = AcColor.FromColorIndex(ColorMethod.ByLayer, 256);

        public DialogResult ShowDialog()
        {
            var items = new object[] { "ByLayer", "ByBlock" }.Concat(Enumerable.Range(1, 255).Select(i => (object)("Index color " + i))).ToArray();
            // The list always opens on ByLayer, whatever Color holds, whereas the host's dialog
            // opens on the current colour.
            var result = ListDialog.Show("Select Color", items, 0, out var chosen);
            if (result != DialogResult.OK) return result;
            // Only ByLayer, ByBlock and index colours 1 to 255 can be picked, so list entry 2
            // gives index 1 and entry 256 gives index 255; the host's dialog also has true-colour
            // and colour-book tabs.
            Color = chosen == 0 ? AcColor.FromColorIndex(ColorMethod.ByLayer, 256)
                : chosen == 1 ? AcColor.FromColorIndex(ColorMethod.ByBlock, 0)
                : AcColor.FromColorIndex(ColorMethod.ByAci, (short)(chosen - 1));
            return result;
        }
    }

    /// <summary>The host's linetype picker: the linetypes of the active drawing.</summary>
    public partial class LinetypeDialog
    {
        public ObjectId Linetype { get; set; }

        public DialogResult ShowDialog()
        {
            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var linetypes = db.Objects.OfType<LinetypeTableRecord>().Where(l => !l.IsErased).ToList();
            var result = ListDialog.Show("Select Linetype", linetypes.Select(l => (object)l.Name).ToArray(), linetypes.FindIndex(l => l.ObjectId == Linetype), out var chosen);
            if (result == DialogResult.OK) Linetype = linetypes[chosen].ObjectId;
            return result;
        }
    }

    /// <summary>The host's lineweight picker.</summary>
    public partial class LineWeightDialog
    {
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;

        public DialogResult ShowDialog()
        {
            var weights = Enum.GetValues(typeof(LineWeight)).Cast<LineWeight>().ToArray();
            var result = ListDialog.Show("Lineweight", weights.Select(w => (object)w.ToString()).ToArray(), Array.IndexOf(weights, LineWeight), out var chosen);
            if (result == DialogResult.OK) LineWeight = weights[chosen];
            return result;
        }
    }
}
