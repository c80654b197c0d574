/*
 * Builds the SoftwareDefinition for one of several surface tool features, then asks it to check
 * for updates, all inside the constructor. First it works out the folder of the executing assembly
 * and lists the product's own DLLs from that folder. A second list holds the AutoCAD managed DLLs
 * found in the running version's folder, when that lookup works. A chain of tests on the
 * FlexAppData feature code then picks the description, video link, version history link and icon,
 * while the remaining fields come from appData or from values shared by every branch. With no
 * appData, the product code and title come from localized constants instead.
 */
using FlexLicense;
using MELMEVEX_AppCoreResources.Core;
using System;
using System.Collections.Generic;
using System.IO;

namespace SurfaceProductivityTools.Objects
{
    /// <summary>
    /// Extends the shared core AppCommon; its only member here is the constructor, which fills the
    /// inherited software field.
    /// </summary>
    public class AppCommon : MELMEVEX_AppCoreResources.Core.AppCommon
    {
        #region Constructors

        /// <summary>
        /// appData defaults to null, which selects the last branch; a non-null appData whose
        /// FeatureName matches none of the five codes assigns nothing to software, so the final
        /// null check decides whether updates are checked.
        /// </summary>
        public AppCommon(FlexAppData appData = null)
        {
            // CodeBase is a file URI, so its path is percent-escaped; unescaping turns a folder
            // written as My%20Tools back into My Tools before GetDirectoryName strips the file
            // name, leaving the folder that holds this assembly.
            var uri = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            var installFolder = Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));

            // Set DLL's
            List<string> dlls2023 = new List<string>(); // List of all files that should be version controlled
            // Each entry is joined to the install folder, so these DLLs are expected to sit beside
            // this assembly; the same list is passed to every branch below.
            dlls2023.Add(Path.Combine(installFolder, "SolsaTix.dll"));
            dlls2023.Add(Path.Combine(installFolder, "MELMEVEX_Logger.dll"));
            dlls2023.Add(Path.Combine(installFolder, "BridaLor.dll"));
            dlls2023.Add(Path.Combine(installFolder, "SynoDor.dll"));
            dlls2023.Add(Path.Combine(installFolder, "CalviVex.dll"));
            dlls2023.Add(Path.Combine(installFolder, "Melmevex_AppCoreResources.dll"));
            dlls2023.Add(Path.Combine(installFolder, "Melmevex_FlexLicenseCore.dll"));

            // Add AutoCAD for reference
            List<string> dllsAcad = new List<string>();
            // Any exception while locating the running version is swallowed, so the definition is
            // still built, with dllsAcad holding only what was added before the failure, usually
            // nothing.
            try
            {
                // The version control object is built from the software value current at this
                // point, before any branch below assigns a new one; CurrentVersionOpened.path is
                // the folder searched for the managed DLLs.
                MELMEVEX_AppCoreResources.AdskVersionControl.AdskVersionControl adskVersionControl = new MELMEVEX_AppCoreResources.AdskVersionControl.AdskVersionControl(software);
                // Directory.Exists returns false for a missing, null or empty path instead of
                // throwing, so an unknown folder just leaves the list empty.
                if (Directory.Exists(adskVersionControl.CurrentVersionOpened.path))
                {
                    dllsAcad.Add(Path.Combine(adskVersionControl.CurrentVersionOpened.path, "AcCoreMgd.dll"));
                    dllsAcad.Add(Path.Combine(adskVersionControl.CurrentVersionOpened.path, "AcDbMgd.dll"));
                    dllsAcad.Add(Path.Combine(adskVersionControl.CurrentVersionOpened.path, "AcMgd.dll"));
                    dllsAcad.Add(Path.Combine(adskVersionControl.CurrentVersionOpened.path, "AecBaseMgd.dll"));
                    // Unlike the four entries above, this one sits in the C3D subfolder of the
                    // same install path.
                    dllsAcad.Add(Path.Combine(adskVersionControl.CurrentVersionOpened.path, "C3D", "AeccDbMgd.dll"));
                }
            }
            catch (Exception)
            {
            } // If this fails for some reason it isn't the end of the world

            // Define the software
            bool connectsToDb = true;
            // These two values and connectsToDb are identical in every branch and are passed as
            // constructor arguments rather than set as properties.
            string specialAcknowledgement = "Special thanks to Example Partner Group for their expertise and assistance in development of this set of tools.";
            string specialAcknowledgementURL = "https://www.examplepartner.example/";
            // The feature code tests use ordinal, case-sensitive string equality, so only an exact
            // code such as SPPT selects a branch; the null test comes first in each condition so
            // FeatureName is never read on a null appData.
            if (appData != null && appData.FeatureName == "SPPT") // FlexLicense Handler
            {
                // The seven leading constructor arguments are blank strings and a zero version;
                // identity comes from the initializer, where ProductFeatCode and LongTitle copy
                // appData, CurrentVersion is this assembly's version, and the help desk and
                // version history links pass through Utility.AddLanguageArgument.
                software = new SoftwareDefinition(
                    "", // Not Used
                    "", // Not Used
                    "", // Not Used
                    "", // Not Used
                    "", // Not Used
                    new Version(), // Not Used
                    "", // Not Used
                    dlls2023,
                    dllsAcad,
                    connectsToDb,
                    specialAcknowledgement,
                    specialAcknowledgementURL,
                    appData.IsBeta,
                    appData.BetaVersion,
                    appData.IsHotfix,
                    appData.HotfixVersion)
                {
                    ProductFeatCode = appData.FeatureName,
                    LongTitle = appData.AppName,
                    Description = CalviVex.Localization.UIStrings.AppDescription_SurfaceTools,
                    EndUserLicenseAgreementLink = "https://toolvendor.example/software-eula/",
                    VideoLink = "https://www.youtube.com/watch?v=Vltm3rRbsus&list=PLP_yr7bYP6xAB-iwF1G1eRdFjU9Kna1EN",
                    HelpDeskLink = Utility.AddLanguageArgument("https://toolvendor.example/support/"),
                    VersionHistoryLink = Utility.AddLanguageArgument("https://helpdesk.toolvendor.example/support/solutions/folders/43000331760"),
                    CurrentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version,
                    PrivacyStatementLink = "https://toolvendor.example/privacy-policy/",
                    AppIconPath = CalviVex.Graphics.UiOther.About_Logo
                };
            }
            else if (appData != null && appData.FeatureName == "IESA") // FlexLicense Handler
            {
                // Same shape as the SPPT branch, including the beta and hotfix values taken from
                // appData; only the description, version history link and icon differ.
                software = new SoftwareDefinition(
                    "", // Unused for selected features
                    "", // Unused for selected features
                    "", // Unused for selected features
                    "", // Unused for selected features
                    "", // Unused for selected features
                    new Version(), // Not Used
                    "", // Unused for selected features
                    dlls2023,
                    dllsAcad,
                    connectsToDb,
                    specialAcknowledgement,
                    specialAcknowledgementURL,
                    appData.IsBeta,
                    appData.BetaVersion,
                    appData.IsHotfix,
                    appData.HotfixVersion)
                {
                    ProductFeatCode = appData.FeatureName,
                    LongTitle = appData.AppName,
                    Description = CalviVex.Localization.UIStrings.AppDescription_ImportExportSurfaceAnalysis,
                    EndUserLicenseAgreementLink = "https://toolvendor.example/software-eula/",
                    VideoLink = "https://www.youtube.com/watch?v=Vltm3rRbsus&list=PLP_yr7bYP6xAB-iwF1G1eRdFjU9Kna1EN",
                    HelpDeskLink = Utility.AddLanguageArgument("https://toolvendor.example/support/"),
                    VersionHistoryLink = Utility.AddLanguageArgument("https://helpdesk.toolvendor.example/en/support/solutions/folders/43000337998"),
                    CurrentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version,
                    PrivacyStatementLink = "https://toolvendor.example/privacy-policy/",
                    AppIconPath = CalviVex.Graphics.UiOther.About_Logo_IESA
                };
            }
            else if (appData != null && appData.FeatureName == "GSOS") // FlexLicense Handler
            {
                // Differs from the branches above in its description, its shorter video link, its
                // version history link and its icon.
                software = new SoftwareDefinition(
                    "", // Unused for selected features
                    "", // Unused for selected features
                    "", // Unused for selected features
                    "", // Unused for selected features
                    "", // Unused for selected features
                    new Version(), // Not Used
                    "", // Unused for selected features
                    dlls2023,
                    dllsAcad,
                    connectsToDb,
                    specialAcknowledgement,
                    specialAcknowledgementURL,
                    appData.IsBeta,
                    appData.BetaVersion,
                    appData.IsHotfix,
                    appData.HotfixVersion)
                {
                    ProductFeatCode = appData.FeatureName,
                    LongTitle = appData.AppName,
                    Description = CalviVex.Localization.UIStrings.AppDescription_GradeSurfaceAlongSlope,
                    EndUserLicenseAgreementLink = "https://toolvendor.example/software-eula/",
                    VideoLink = "https://youtu.be/Vltm3rRbsus?si=gJMts26JLyKmHYjZ",
                    HelpDeskLink = Utility.AddLanguageArgument("https://toolvendor.example/support/"),
                    VersionHistoryLink = Utility.AddLanguageArgument("https://helpdesk.toolvendor.example/en/support/solutions/folders/43000333129"),
                    CurrentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version,
                    PrivacyStatementLink = "https://toolvendor.example/privacy-policy/",
                    AppIconPath = CalviVex.Graphics.UiOther.About_Logo_GSOS
                };
            }
            else if (appData != null && appData.FeatureName == "EPVD") // FlexLicense Handler
            {
                // Shares its video link and version history link with the GSOS branch; only the
                // description and icon are its own.
                software = new SoftwareDefinition(
                    "", // Unused for selected features
                    "", // Unused for selected features
                    "", // Unused for selected features
                    "", // Unused for selected features
                    "", // Unused for selected features
                    new Version(), // Not Used
                    "", // Unused for selected features
                    dlls2023,
                    dllsAcad,
                    connectsToDb,
                    specialAcknowledgement,
                    specialAcknowledgementURL,
                    appData.IsBeta,
                    appData.BetaVersion,
                    appData.IsHotfix,
                    appData.HotfixVersion)
                {
                    ProductFeatCode = appData.FeatureName,
                    LongTitle = appData.AppName,
                    Description = CalviVex.Localization.UIStrings.AppDescription_ExportProfileView,
                    EndUserLicenseAgreementLink = "https://toolvendor.example/software-eula/",
                    VideoLink = "https://youtu.be/Vltm3rRbsus?si=gJMts26JLyKmHYjZ",
                    HelpDeskLink = Utility.AddLanguageArgument("https://toolvendor.example/support/"),
                    VersionHistoryLink = Utility.AddLanguageArgument("https://helpdesk.toolvendor.example/en/support/solutions/folders/43000333129"),
                    CurrentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version,
                    PrivacyStatementLink = "https://toolvendor.example/privacy-policy/",
                    AppIconPath = CalviVex.Graphics.UiOther.About_Logo_EXPV
                };
            }
            else if (appData != null && appData.FeatureName == "SST") // FlexLicense Handler
            {
                // Same as the SPPT branch apart from the description, version history link and
                // icon.
                software = new SoftwareDefinition(
                    "", // Unused for selected features
                    "", // Unused for selected features
                    "", // Unused for selected features
                    "", // Unused for selected features
                    "", // Unused for selected features
                    new Version(), // Not Used
                    "", // Unused for selected features
                    dlls2023,
                    dllsAcad,
                    connectsToDb,
                    specialAcknowledgement,
                    specialAcknowledgementURL,
                    appData.IsBeta,
                    appData.BetaVersion,
                    appData.IsHotfix,
                    appData.HotfixVersion)
                {
                    ProductFeatCode = appData.FeatureName,
                    LongTitle = appData.AppName,
                    Description = CalviVex.Localization.UIStrings.AppDescription_SurfaceStyleToggle,
                    EndUserLicenseAgreementLink = "https://toolvendor.example/software-eula/",
                    VideoLink = "https://www.youtube.com/watch?v=Vltm3rRbsus&list=PLP_yr7bYP6xAB-iwF1G1eRdFjU9Kna1EN",
                    HelpDeskLink = Utility.AddLanguageArgument("https://toolvendor.example/support/"),
                    VersionHistoryLink = Utility.AddLanguageArgument("https://helpdesk.toolvendor.example/en/support/solutions/folders/43000595925"),
                    CurrentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version,
                    PrivacyStatementLink = "https://toolvendor.example/privacy-policy/",
                    AppIconPath = CalviVex.Graphics.UiOther.About_Logo_SST
                };
            }
            else if (appData == null)
            {
                // Without appData, the beta and hotfix arguments are left at their type defaults,
                // and the product code and long title come from the localized Product constants
                // instead of a license feature.
                software = new SoftwareDefinition(
                    "", // Not Used for Surface Tools
                    "", // Not Used for Surface Tools
                    "", // Not Used for Surface Tools
                    "", // Not Used for Surface Tools
                    "", // Not Used for Surface Tools
                    new Version(), // Not Used
                    "", // Not Used
                    dlls2023,
                    dllsAcad,
                    connectsToDb,
                    specialAcknowledgement,
                    specialAcknowledgementURL,
                    default,
                    default,
                    default,
                    default)
                {
                    ProductFeatCode = CalviVex.Localization.Product.SurfaceProductivityToolsFlexCode,
                    LongTitle = CalviVex.Localization.Product.SurfaceProductivityTools,
                    Description = CalviVex.Localization.UIStrings.AppDescription_SurfaceTools,
                    EndUserLicenseAgreementLink = "https://toolvendor.example/software-eula/",
                    VideoLink = "https://www.youtube.com/watch?v=Vltm3rRbsus&list=PLP_yr7bYP6xAB-iwF1G1eRdFjU9Kna1EN",
                    HelpDeskLink = Utility.AddLanguageArgument("https://toolvendor.example/support/"),
                    VersionHistoryLink = Utility.AddLanguageArgument("https://helpdesk.toolvendor.example/support/solutions/folders/43000331760"),
                    CurrentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version,
                    PrivacyStatementLink = "https://toolvendor.example/privacy-policy/",
                    AppIconPath = CalviVex.Graphics.UiOther.About_Logo
                };
            }

            // The null check covers the case where appData named an unmatched feature and software
            // held no earlier value; otherwise every construction triggers CheckForUpdates before
            // the constructor returns.
            if (software != null)
            {
                software.CheckForUpdates();
            }
        }

        #endregion Constructors
    }
}
