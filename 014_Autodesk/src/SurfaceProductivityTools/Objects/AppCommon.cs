/*
 * Builds the description of one surface tool feature when the add-in object is constructed, then
 * starts an update check. The constructor first finds the folder this assembly was loaded from and
 * lists the companion assemblies there. It then tries to find the open host's install folder and
 * list its managed API assemblies. Next it picks a description by the feature code in the optional
 * app data, or falls back to the suite-wide values from localized resources when no app data is
 * given. The result goes into the inherited software field, and the update check runs only if that
 * field is non-null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MELMEVEX_AppCoreResources;

namespace SurfaceProductivityTools.Objects
{
    /// <summary>
    /// Derives from the shared core AppCommon, so the software field this constructor assigns and
    /// reads is inherited, not declared here.
    /// </summary>
    public class AppCommon : MELMEVEX_AppCoreResources.Core.AppCommon
    {
        /// <summary>
        /// appData may be null, which selects the fallback description. When appData is given, its
        /// FeatureName must be one of the five codes tested below; any other code means this
        /// constructor assigns no description.
        /// </summary>
        public AppCommon(CalviVex.FlexLicense.FlexAppData appData = null)
        {
            // CodeBase is used rather than Location because a shadow-copied assembly's CodeBase
            // still points at the original folder, where the companion DLLs sit. It is a file URI,
            // so it is parsed before use.
            var codeBase = Assembly.GetExecutingAssembly().CodeBase;
            var uri = new UriBuilder(codeBase);
            // The URI path keeps percent escapes, so a folder named 'My Apps' would read
            // 'My%20Apps'; unescaping restores the real name before the directory is taken.
            var path = Uri.UnescapeDataString(uri.Path);
            // Drops the file name, leaving the folder that every dllPath entry is built from.
            var drpath = Path.GetDirectoryName(path);


            // These paths are built without checking that any file exists, and the list goes
            // unchanged into whichever SoftwareDefinition is created below.
            var dllPath = new List<string>();
            // Each entry is folder plus file name: for a folder C:\Tools this gives
            // C:\Tools\SolsaTix.dll, and the same for all seven names.
            dllPath.Add(Path.Combine(drpath, "SolsaTix.dll"));
            dllPath.Add(Path.Combine(drpath, "MELMEVEX_Logger.dll"));
            dllPath.Add(Path.Combine(drpath, "BridaLor.dll"));
            dllPath.Add(Path.Combine(drpath, "SynoDor.dll"));
            dllPath.Add(Path.Combine(drpath, "CalviVex.dll"));
            dllPath.Add(Path.Combine(drpath, "Melmevex_AppCoreResources.dll"));
            dllPath.Add(Path.Combine(drpath, "Melmevex_FlexLicenseCore.dll"));


            // Starts empty and stays empty if the host's install folder is not found or the lookup
            // throws; the empty list is still passed on.
            var niceDlls = new List<string>();
            // Any exception from the version lookup is caught and ignored, so a failed host lookup
            // never stops construction and affects only niceDlls.
            try
            {
                // The path read from CurrentVersionOpened is used as the host's install folder for
                // the entries below.
                var c3dVers = new MELMEVEX_AppCoreResources.AdskVersionControl.AdskVersionControl(software);
                var path1 = c3dVers.CurrentVersionOpened.path;

                // Directory.Exists returns false for a null or empty path as well as for a missing
                // folder, so an unset path leaves niceDlls empty instead of throwing.
                if (Directory.Exists(path1))
                {

                    // The first four names are combined directly with the install folder.
                    niceDlls.Add(Path.Combine(path1, "AcCoreMgd.dll"));
                    niceDlls.Add(Path.Combine(path1, "AcDbMgd.dll"));
                    niceDlls.Add(Path.Combine(path1, "AcMgd.dll"));
                    niceDlls.Add(Path.Combine(path1, "AecBaseMgd.dll"));
                    // This entry is one level down, in the C3D subfolder; the relative part is
                    // written with a backslash and Path.Combine appends it as written.
                    niceDlls.Add(Path.Combine(path1, @"C3D\AeccDbMgd.dll"));
                }


            }
            catch (Exception ex)
            {

            }

            // These three values are the same in every branch below: each SoftwareDefinition gets
            // isCivil as true along with the same acknowledgement text and link.
            bool isCivil = true;
            string specialThanksStatement = "Special thanks to Northwind Partners for their expertise and assistance in development of this set of tools.";
            string specialThanksURL = @"https://www.northwind-partners.example/";

            // The feature code is compared with plain string equality, which is exact and
            // case-sensitive, so 'sppt' matches no branch. A code other than the five listed
            // leaves software untouched by this constructor.
            if(appData != null)
            {
                // SPPT gets the general surface-tools description, logo, video link and
                // version-history link, the same content as the null-appData fallback, but its
                // product code, title and beta and hotfix values come from appData.
                if (appData.FeatureName == "SPPT")
                {
                    // Positional arguments are five empty strings, an empty Version, another empty
                    // string, the two path lists, isCivil, the acknowledgement pair, and then
                    // IsBeta, BetaVersion, IsHotfix and HotfixVersion from appData. new Version()
                    // is 0.0; this assembly's own version is set separately through CurrentVersion
                    // in the initializer.
                    software = new MELMEVEX_AppCoreResources.Core.SoftwareDefinition(
                                                                        String.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        new Version(),
                                                                        "",
                                                                        dllPath,
                                                                        niceDlls,
                                                                        isCivil,
                                                                        specialThanksStatement,
                                                                        specialThanksURL,
                                                                        appData.IsBeta,
                                                                        appData.BetaVersion,
                                                                        appData.IsHotfix,
                                                                        appData.HotfixVersion)
                                                                        {
                                                                            ProductFeatCode = appData.FeatureName,
                                                                            LongTitle = appData.AppName,
                                                                            Description = CalviVex.Localization.UIStrings.AppDescription_SurfaceTools,
                                                                            EndUserLicenseAgreementLink = @"https://vendor.example/software-eula/",
                                                                            VideoLink = @"https://www.youtube.com/watch?v=Vltm3rRbsus&list=PLP_yr7bYP6xAB-iwF1G1eRdFjU9Kna1EN",
                                                                            HelpDeskLink = Core.Utility.AddLanguageArgument(@"https://vendor.example/support/"),
                                                                            VersionHistoryLink = Core.Utility.AddLanguageArgument(@"https://helpdesk.vendor.example/support/solutions/folders/43000331760"),
                                                                            CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
                                                                            PrivacyStatementLink = @"https://vendor.example/privacy-policy/",
                                                                            AppIconPath = CalviVex.Graphics.UiOther.About_Logo,
                };
                }
                else if (appData.FeatureName == "IESA")
                {
                    // IESA uses the same constructor arguments as the other branches; only the
                    // description, version-history link and logo differ from SPPT.
                    software = new MELMEVEX_AppCoreResources.Core.SoftwareDefinition(
                                                                        String.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        new Version(),
                                                                        "",
                                                                        dllPath,
                                                                        niceDlls,
                                                                        isCivil,
                                                                        specialThanksStatement,
                                                                        specialThanksURL,
                                                                        appData.IsBeta,
                                                                        appData.BetaVersion,
                                                                        appData.IsHotfix,
                                                                        appData.HotfixVersion)
                                                                        {
                                                                            // A new feature code needs its own branch like this
                                                                            // one; without it, appData carrying that code leaves
                                                                            // software unassigned here.
                                                                            ProductFeatCode = appData.FeatureName,
                                                                            LongTitle = appData.AppName,
                                                                            Description = CalviVex.Localization.UIStrings.AppDescription_ImportExportSurfaceAnalysis,
                                                                            EndUserLicenseAgreementLink = @"https://vendor.example/software-eula/",
                                                                            VideoLink = @"https://www.youtube.com/watch?v=Vltm3rRbsus&list=PLP_yr7bYP6xAB-iwF1G1eRdFjU9Kna1EN",
                                                                            HelpDeskLink = Core.Utility.AddLanguageArgument(@"https://vendor.example/support/"),
                                                                            VersionHistoryLink = Core.Utility.AddLanguageArgument(@"https://helpdesk.vendor.example/en/support/solutions/folders/43000337998"),
                                                                            CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
                                                                            PrivacyStatementLink = @"https://vendor.example/privacy-policy/",
                                                                            AppIconPath = CalviVex.Graphics.UiOther.About_Logo_IESA,
                                                                        };
                }
                else if (appData.FeatureName == "GSOS")
                {
                    // GSOS uses the short-form video link instead of the playlist link of SPPT and
                    // IESA, plus its own description, version-history link and logo.
                    software = new MELMEVEX_AppCoreResources.Core.SoftwareDefinition(
                                                                        String.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        new Version(),
                                                                        "",
                                                                        dllPath,
                                                                        niceDlls,
                                                                        isCivil,
                                                                        specialThanksStatement,
                                                                        specialThanksURL,
                                                                        appData.IsBeta,
                                                                        appData.BetaVersion,
                                                                        appData.IsHotfix,
                                                                        appData.HotfixVersion)
                                                                        {
                                                                            // Every appData branch copies FeatureName and
                                                                            // AppName straight from appData, so a null AppName
                                                                            // is passed to LongTitle unchanged.
                                                                            ProductFeatCode = appData.FeatureName,
                                                                            LongTitle = appData.AppName,
                                                                            Description = CalviVex.Localization.UIStrings.AppDescription_GradeSurfaceAlongSlope,
                                                                            EndUserLicenseAgreementLink = @"https://vendor.example/software-eula/",
                                                                            VideoLink = @"https://youtu.be/Vltm3rRbsus?si=gJMts26JLyKmHYjZ",
                                                                            HelpDeskLink = Core.Utility.AddLanguageArgument(@"https://vendor.example/support/"),
                                                                            VersionHistoryLink = Core.Utility.AddLanguageArgument(@"https://helpdesk.vendor.example/en/support/solutions/folders/43000333129"),
                                                                            CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
                                                                            PrivacyStatementLink = @"https://vendor.example/privacy-policy/",
                                                                            AppIconPath = CalviVex.Graphics.UiOther.About_Logo_GSOS,
                };
                }
                else if (appData.FeatureName == "EPVD")
                {
                    // EPVD uses the same short-form video link and version-history link as GSOS,
                    // with its own description and logo.
                    software = new MELMEVEX_AppCoreResources.Core.SoftwareDefinition(
                                                                        String.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        new Version(),
                                                                        "",
                                                                        dllPath,
                                                                        niceDlls,
                                                                        isCivil,
                                                                        specialThanksStatement,
                                                                        specialThanksURL,
                                                                       appData.IsBeta,
                                                                       appData.BetaVersion,
                                                                       appData.IsHotfix,
                                                                       appData.HotfixVersion)
                                                                        {
                                                                            ProductFeatCode = appData.FeatureName,
                                                                            LongTitle = appData.AppName,
                                                                            Description = CalviVex.Localization.UIStrings.AppDescription_ExportProfileView,
                                                                            EndUserLicenseAgreementLink = @"https://vendor.example/software-eula/",
                                                                            VideoLink = @"https://youtu.be/Vltm3rRbsus?si=gJMts26JLyKmHYjZ",
                                                                            HelpDeskLink = Core.Utility.AddLanguageArgument(@"https://vendor.example/support/"),
                                                                            VersionHistoryLink = Core.Utility.AddLanguageArgument(@"https://helpdesk.vendor.example/en/support/solutions/folders/43000333129"),
                                                                            CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
                                                                            PrivacyStatementLink = @"https://vendor.example/privacy-policy/",
                                                                            AppIconPath = CalviVex.Graphics.UiOther.About_Logo_EXPV,
                };
                }
                else if (appData.FeatureName == "SST")
                {
                    // SST uses the playlist video link like SPPT and IESA, with its own
                    // description, version-history link and logo.
                    software = new MELMEVEX_AppCoreResources.Core.SoftwareDefinition(
                                                                        String.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        new Version(),
                                                                        "",
                                                                        dllPath,
                                                                        niceDlls,
                                                                        isCivil,
                                                                        specialThanksStatement,
                                                                        specialThanksURL,
                                                                        appData.IsBeta,
                                                                        appData.BetaVersion,
                                                                        appData.IsHotfix,
                                                                        appData.HotfixVersion)
                                                                        {
                                                                            // Properties not listed keep whatever the
                                                                            // SoftwareDefinition constructor gave them; every
                                                                            // branch, the fallback included, sets the same ten
                                                                            // properties.
                                                                            ProductFeatCode = appData.FeatureName,
                                                                            LongTitle = appData.AppName,
                                                                            Description = CalviVex.Localization.UIStrings.AppDescription_SurfaceStyleToggle,
                                                                            EndUserLicenseAgreementLink = @"https://vendor.example/software-eula/",
                                                                            VideoLink = @"https://www.youtube.com/watch?v=Vltm3rRbsus&list=PLP_yr7bYP6xAB-iwF1G1eRdFjU9Kna1EN",
                                                                            HelpDeskLink = Core.Utility.AddLanguageArgument(@"https://vendor.example/support/"),
                                                                            VersionHistoryLink = Core.Utility.AddLanguageArgument(@"https://helpdesk.vendor.example/en/support/solutions/folders/43000595925"),
                                                                            CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
                                                                            PrivacyStatementLink = @"https://vendor.example/privacy-policy/",
                                                                            AppIconPath = CalviVex.Graphics.UiOther.About_Logo_SST,
                                                                        };
                }
            }
            else
            {
                // Used when no appData is supplied: the beta and hotfix flags are false and their
                // versions take default values, and the product code and title come from localized
                // product resources rather than appData. Everything else matches the SPPT branch.
                software = new MELMEVEX_AppCoreResources.Core.SoftwareDefinition(
                                                                    String.Empty,
                                                                    string.Empty,
                                                                    string.Empty,
                                                                    string.Empty,
                                                                    string.Empty,
                                                                    new Version(),
                                                                    "",
                                                                    dllPath,
                                                                    niceDlls,
                                                                    isCivil,
                                                                    specialThanksStatement,
                                                                    specialThanksURL,
                                                                    false,
                                                                    default,
                                                                    false,
                                                                    default)
                                                                    {
                                                                        ProductFeatCode = CalviVex.Localization.Product.SurfaceProductivityToolsFlexCode,
                                                                        LongTitle = CalviVex.Localization.Product.SurfaceProductivityTools,
                                                                        Description = CalviVex.Localization.UIStrings.AppDescription_SurfaceTools,
                                                                        EndUserLicenseAgreementLink = @"https://vendor.example/software-eula/",
                                                                        VideoLink = @"https://www.youtube.com/watch?v=Vltm3rRbsus&list=PLP_yr7bYP6xAB-iwF1G1eRdFjU9Kna1EN",
                                                                        HelpDeskLink = Core.Utility.AddLanguageArgument(@"https://vendor.example/support/"),
                                                                            VersionHistoryLink = Core.Utility.AddLanguageArgument(@"https://helpdesk.vendor.example/support/solutions/folders/43000331760"),
                                                                        CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
                                                                        PrivacyStatementLink = @"https://vendor.example/privacy-policy/",
                                                                        AppIconPath = CalviVex.Graphics.UiOther.About_Logo,
                                                                    };
            }

            
            // software can still be null here when appData carries a FeatureName that no branch
            // matches and nothing else has set the field; the guard then skips the update check
            // instead of throwing.
            if (software != null)
            {
                // Called last, after the object initializer has filled every listed property, so
                // the check runs against the final product code and current version. It runs once
                // for each construction that leaves software non-null.
                software.CheckForUpdates();
            }
        }
    }
}
