using static MELMEVEX_AppCoreResources.Core.MelmevexMessageBox;

namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// The message boxes the product shows: a title, the main message and a secondary message,
    /// over the window that asks, when one is given.
    /// </summary>
    public static class UiUtility
    {
        public static MelmevexMessageBoxResults ShowMessageBoxError(string title, string mainMessage, string subMessage = null, object owner = null)
        {
            return Show(title, mainMessage, subMessage, MelmevexMessageBoxImages.Error, owner,
                MelmevexMessageBoxResults.Ok, MelmevexMessageBoxResults.Ok);
        }

        public static MelmevexMessageBoxResults ShowMessageBoxInfo(string title, string mainMessage, string subMessage = null, object owner = null)
        {
            return Show(title, mainMessage, subMessage, MelmevexMessageBoxImages.Information, owner,
                MelmevexMessageBoxResults.Ok, MelmevexMessageBoxResults.Ok);
        }

        public static MelmevexMessageBoxResults ShowMessageBoxWarning(string title, string mainMessage, string subMessage = null, object owner = null)
        {
            return Show(title, mainMessage, subMessage, MelmevexMessageBoxImages.Warning, owner,
                MelmevexMessageBoxResults.Ok, MelmevexMessageBoxResults.Ok);
        }

        /// <summary>
        /// Asks a yes/no question; returns Yes or No.
        /// </summary>
        public static MelmevexMessageBoxResults ShowMessageBoxQuestion(string title, string mainMessage, string subMessage = null, object owner = null)
        {
            return Show(title, mainMessage, subMessage, MelmevexMessageBoxImages.Question, owner,
                MelmevexMessageBoxResults.Yes, MelmevexMessageBoxResults.No);
        }

        /// <summary>
        /// Tells the user about the product's version: the given description, the installed
        /// version, the newer version when one was found, and the version history link.
        /// </summary>
        public static void ShowUpdates(SoftwareDefinition software, string description)
        {
            string versions = software.LongTitle + " " + software.CurrentVersion;
            if (software.Updates.UpdateAvailable)
            {
                versions += System.Environment.NewLine + string.Format(Localization.UIStrings.MessageUpdatesNewVersion, software.Updates.NewVersion);
            }

            if (!string.IsNullOrEmpty(software.VersionHistoryLink))
            {
                versions += System.Environment.NewLine + System.Environment.NewLine + software.VersionHistoryLink;
            }

            ShowMessageBoxInfo(software.LongTitle, description, versions, null);
        }
    }
}
