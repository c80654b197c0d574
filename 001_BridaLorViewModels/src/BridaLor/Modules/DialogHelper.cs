using System.Windows.Interop;
using MELMEVEX_AppCoreResources.UI;
using BridaLor.ViewModels;
using BridaLor.Views;
using MELMEVEX_AppCoreResources.Core;

namespace BridaLor.Modules
{
    public class DialogHelper
    {
        public static void ShowImportExportLabelsHelp(string helpString)
        {
            var vm = new VmImportExportLabelsHelp(helpString);
            var uc = new ucImportExportLabelsHelp();
            uc.DataContext = vm;
            var dlg = new Dlg_Container(uc);
            // Blocks until the help window is closed.
            dlg.ShowDialog();
        }
    }
}
