/*
 * Turns a file path into a base64-encoded PNG thumbnail produced by the Windows shell. An empty
 * string comes back for a null or empty path, an OS major version below 6, a shell item that
 * cannot be created, a folder or non-file-system item, or any exception while rendering.
 */
using Microsoft.WindowsAPICodePack.Shell;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace CollaborationInterop.Shell
{
    public static class ThumbnailProvider
    {
        // This method can handle normal(internal) file and group(external) file.
        public static string GetThumbnail(string fileName)
        {
            string imageString = string.Empty;
            if (string.IsNullOrEmpty(fileName))
                return imageString;

            // Non-Windows 7 system, thumbnail is craeted as shortcut with incorrect size. Remove this feature in non-Windows 7 system.
            if (System.Environment.OSVersion.Version.Major < 6)
                return imageString;

            IShellItem2 shellItem;
            Guid shellItemGuid = new Guid(ShellIIDGuid.IShellItem2);
            // A negative return code is a failed HRESULT.
            int retCode = ShellNativeMethods.SHCreateItemFromParsingName(fileName, IntPtr.Zero, ref shellItemGuid, out shellItem);
            if (retCode < 0 || shellItem == null)
                return imageString;

            try
            {
                ShellNativeMethods.ShellFileGetAttributesOptions attrs;
                // Only the Folder and FileSystem attributes are requested, because those are the
                // only two the next test reads.
                shellItem.GetAttributes(ShellNativeMethods.ShellFileGetAttributesOptions.Folder
                                      | ShellNativeMethods.ShellFileGetAttributesOptions.FileSystem, out attrs);
                // A thumbnail is made only for items that are in the file system and are not
                // folders.
                if ((attrs & ShellNativeMethods.ShellFileGetAttributesOptions.Folder) == 0 &&
                     (attrs & ShellNativeMethods.ShellFileGetAttributesOptions.FileSystem) != 0)
                {
                    ShellThumbnail shellThumbnail = new ShellThumbnail(shellItem);
                    using (MemoryStream ms = new System.IO.MemoryStream())
                    {
                        shellThumbnail.Bitmap.Save(ms, ImageFormat.Png);
                        // The PNG bytes from the memory stream become the returned base64 text.
                        imageString = Convert.ToBase64String(ms.ToArray());
                    }
                }
            }
            catch (Exception)
            {
                // Use a default. The safe thing is to ignore any errors that come back from this.
            }
            finally
            {
                // Runs on success and on a swallowed error alike, and is reached only after the
                // shell item was created.
                Marshal.ReleaseComObject(shellItem);
            }
            return imageString;
        }
    }
}
