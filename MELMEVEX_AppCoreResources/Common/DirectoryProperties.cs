/*
 * Forwards the write-access check to Utility.IsDirectoryWritable and returns its result unchanged.
 */
using MELMEVEX_AppCoreResources.Core;

namespace MELMEVEX_AppCoreResources.Common
{
    public static class DirectoryProperties
    {
        public static bool DoesDirectoryHaveWriteAccess(string path)
        {
            return Utility.IsDirectoryWritable(path);
        }
    }
}
