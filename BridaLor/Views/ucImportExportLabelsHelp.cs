using System.Windows;
using System.Windows.Controls;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// Shows the import/export labels help text of VmImportExportLabelsHelp.
    /// </summary>
    public class ucImportExportLabelsHelp : UserControl
    {
        public ucImportExportLabelsHelp()
        {
            var root = Root(this);
            var help = Text("HelpString", true);
            help.TextWrapping = TextWrapping.Wrap;
            root.Children.Add(help);
        }
    }
}
