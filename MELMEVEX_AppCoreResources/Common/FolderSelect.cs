using System.IO;
using System.Windows.Forms;

namespace MELMEVEX_AppCoreResources.Common
{
    public static class FolderSelect
    {
        /// <summary>
        /// Lets the user pick a folder, starting in the given one; returns null when cancelled.
        /// </summary>
        public static string SelectFolder(string prompt, string startPath)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.Description = prompt;
                dialog.ShowNewFolderButton = true;
                if (!string.IsNullOrEmpty(startPath) && Directory.Exists(startPath))
                {
                    dialog.SelectedPath = startPath;
                }

                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }
    }
}
