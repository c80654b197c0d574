using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// What is known of a product: its feature code, titles, links, installed version, the files
    /// that make it up, and what its update source says of newer versions.
    /// </summary>
    public class SoftwareDefinition
    {
        /// <summary>
        /// The environment variable that holds the address of the update source: a file path or a
        /// URI of a text that lists one "featurecode=version" line a product ('#' starts a
        /// comment). With no address set, no update is found.
        /// </summary>
        public const string UpdateSourceSetting = "MELMEVEX_UPDATE_SOURCE";

        public string ProductFeatCode { get; set; }
        public string LongTitle { get; set; }
        public string Description { get; set; }
        public string EndUserLicenseAgreementLink { get; set; }
        public string VideoLink { get; set; }
        public string HelpDeskLink { get; set; }
        public string VersionHistoryLink { get; set; }
        public string PrivacyStatementLink { get; set; }
        public Version CurrentVersion { get; set; }
        public string AppIconPath { get; set; }

        public List<string> ProductFiles { get; set; }
        public List<string> HostFiles { get; set; }
        public bool ConnectsToDatabase { get; set; }
        public string SpecialAcknowledgement { get; set; }
        public string SpecialAcknowledgementLink { get; set; }
        public bool IsBeta { get; set; }
        public string BetaVersion { get; set; }
        public bool IsHotfix { get; set; }
        public string HotfixVersion { get; set; }

        public Updates Updates { get; } = new Updates();

        public SoftwareDefinition(string productFeatCode, string longTitle, string description, string helpDeskLink,
            string versionHistoryLink, Version currentVersion, string videoLink,
            List<string> productFiles, List<string> hostFiles, bool connectsToDatabase,
            string specialAcknowledgement, string specialAcknowledgementLink,
            bool isBeta, string betaVersion, bool isHotfix, string hotfixVersion)
        {
            ProductFeatCode = productFeatCode;
            LongTitle = longTitle;
            Description = description;
            HelpDeskLink = helpDeskLink;
            VersionHistoryLink = versionHistoryLink;
            CurrentVersion = currentVersion;
            VideoLink = videoLink;
            ProductFiles = productFiles ?? new List<string>();
            HostFiles = hostFiles ?? new List<string>();
            ConnectsToDatabase = connectsToDatabase;
            SpecialAcknowledgement = specialAcknowledgement;
            SpecialAcknowledgementLink = specialAcknowledgementLink;
            IsBeta = isBeta;
            BetaVersion = betaVersion;
            IsHotfix = isHotfix;
            HotfixVersion = hotfixVersion;
        }

        /// <summary>
        /// Asks the update source for the newest version of this product's feature code and
        /// records it in Updates. An unset or unreadable source finds no update.
        /// </summary>
        public void CheckForUpdates()
        {
            Updates.UpdateAvailable = false;
            Updates.NewVersion = CurrentVersion ?? new Version();

            string source = Environment.GetEnvironmentVariable(UpdateSourceSetting);
            if (string.IsNullOrWhiteSpace(source) || string.IsNullOrEmpty(ProductFeatCode))
            {
                return;
            }

            string text;
            try
            {
                if (File.Exists(source))
                {
                    text = File.ReadAllText(source);
                }
                else
                {
                    using (var client = new WebClient())
                    {
                        text = client.DownloadString(source);
                    }
                }
            }
            catch (Exception)
            {
                return;
            }

            Version newest = null;
            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                int separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }

                if (!string.Equals(line.Substring(0, separator).Trim(), ProductFeatCode, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (Version.TryParse(line.Substring(separator + 1).Trim(), out Version listed) && (newest == null || listed > newest))
                {
                    newest = listed;
                }
            }

            if (newest != null && (CurrentVersion == null || newest > CurrentVersion))
            {
                Updates.UpdateAvailable = true;
                Updates.NewVersion = newest;
            }
        }
    }

    /// <summary>
    /// The result of the last update check.
    /// </summary>
    public class Updates
    {
        public bool UpdateAvailable { get; set; }
        public Version NewVersion { get; set; } = new Version();
    }
}
