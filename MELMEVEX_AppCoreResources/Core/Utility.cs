using System;
using System.Globalization;
using System.IO;

namespace MELMEVEX_AppCoreResources.Core
{
    public static class Utility
    {
        /// <summary>
        /// Adds the user interface language to a web link, so the page opens in that language.
        /// </summary>
        public static string AddLanguageArgument(string url)
        {
            // The invariant culture names no language, and the link is left as it is.
            if (string.IsNullOrEmpty(url) || CultureInfo.CurrentUICulture.Equals(CultureInfo.InvariantCulture))
            {
                return url;
            }

            string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return url + (url.Contains("?") ? "&" : "?") + "lang=" + language;
        }

        /// <summary>
        /// True when a file can be written in the directory. A path that is not an existing
        /// directory stands for a file, and the directory that holds it is tried.
        /// </summary>
        public static bool IsDirectoryWritable(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            try
            {
                string directory = Directory.Exists(path) ? path : Path.GetDirectoryName(Path.GetFullPath(path));
                if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
                {
                    return false;
                }

                string probe = Path.Combine(directory, Path.GetRandomFileName());
                using (new FileStream(probe, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
