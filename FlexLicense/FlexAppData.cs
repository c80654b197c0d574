/*
 * Holds one application's license state, which FlexAppProgram.GetLicense reads and fills in. It
 * also has helpers that find the license file setting, either in the FLEXRTC_License_File
 * environment variable or in the FLEXRTC_LICENSE_FILE value under the current user's
 * license-manager registry key. Both constructors that take arguments start every flag at false
 * and then set IsNetworkLicense from the license type read from the registry. Authorized only
 * becomes true when GetLicense gets a successful checkout. CreateFlexeraRegistry writes the same
 * registry value that GetFlexeraRegistryString and FlexAppProgram.GetLicenseType read.
 */
using Microsoft.Win32;
using System;

namespace FlexLicense
{
    /// <summary>
    /// Being abstract, it cannot be created directly, so callers create a subclass; the class
    /// itself declares no abstract members.
    /// </summary>
    public abstract class FlexAppData
    {
        public string AppName { get; set; }
        public string FeatureName { get; set; }
        public bool Authorized { get; set; }
        public bool IsExpiring { get; set; }
        public bool IsNetworkLicense { get; set; }
        public bool IsHotfix { get; set; }
        public string HotfixVersion { get; set; }
        public bool IsBeta { get; set; }
        public DateTime BetaExpiration { get; set; }
        public string BetaVersion { get; set; }
        public bool IsBetaExpiring { get; set; }
        public string AppPath { get; set; }

        /// <summary>
        /// Leaves every field except Authorized at its default, so IsNetworkLicense stays false and
        /// the registry is not read.
        /// </summary>
        public FlexAppData()
        {
            this.Authorized = false;
        }

        /// <summary>
        /// Beta constructor. BetaExpiration defaults to DateTime.MinValue, and GetLicense treats
        /// any time after it as expired, so a beta app built without a date is reported expired on
        /// its first GetLicense call.
        /// </summary>
        public FlexAppData( string appName, string featureName, bool isBeta = false, DateTime betaExpiration = new DateTime(), string betaVersion = "0.0.0.0")
        {
            this.AppName = appName;
            this.FeatureName = featureName;
            this.Authorized = false;
            this.IsExpiring = false;
            this.IsNetworkLicense = false;
            this.IsHotfix = false;
            this.HotfixVersion = "0.0.0.0";
            this.IsBeta = isBeta;
            this.IsBetaExpiring = false;
            this.BetaExpiration = betaExpiration;
            this.BetaVersion = betaVersion;

            // The registry is read only here, so IsNetworkLicense keeps the value it had at
            // construction even if the setting changes later.
            LicenseType licenseType = FlexAppProgram.GetLicenseType();
            this.IsNetworkLicense = FlexAppProgram.IsNetworkLicense(licenseType);
        }

        public FlexAppData(string appName, string featureName, bool isHotfix = false, string hotfixVersion = "0.0.0.0")
        {
            this.AppName = appName;
            this.FeatureName = featureName;
            this.Authorized = false;
            this.IsExpiring = false;
            this.IsNetworkLicense = false;
            this.IsHotfix = isHotfix;
            this.HotfixVersion = hotfixVersion;
            this.IsBeta = false;
            this.IsBetaExpiring = false;
            this.BetaExpiration = new DateTime();
            this.BetaVersion = "0.0.0.0";

            LicenseType licenseType = FlexAppProgram.GetLicenseType();
            this.IsNetworkLicense = FlexAppProgram.IsNetworkLicense(licenseType);

        }

        public bool DoesComputerHaveEnvironmentVariable()
        {
            return String.IsNullOrEmpty(Environment.GetEnvironmentVariable("FLEXRTC_License_File"));
        }

        /// <summary>
        /// Returns null when the variable is not set for the process.
        /// </summary>
        public string GetEnvironmentVariable()
        {

            return Environment.GetEnvironmentVariable("FLEXRTC_License_File");
        }

        /// <summary>
        /// Returns the raw setting from the current user's hive, or null when the key or the value
        /// is missing or the read throws; the error is only written to the console.
        /// </summary>
        public string GetFlexeraRegistryString()
        {
            try
            {
                using (RegistryKey localKey = Registry.CurrentUser.OpenSubKey(@"Software\FLEXlm License Manager\"))
                {
                    if (localKey != null)
                    {
                        //no need for double checking because HKLM and the locachKey strings are same for computer, it should
                        //not be different.
                        object flexVar = localKey.GetValue("FLEXRTC_LICENSE_FILE");
                        if (flexVar != null) return flexVar.ToString();
                    }

                    return (null);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error in GetFlexeraRegistryString: " + ex.Message);
                return (null);
            }
        }

        /// <summary>
        /// Writes licensePath into the 64-bit view of the current user's key, creating the key
        /// first if needed. It returns true only when it actually wrote the value; an existing
        /// value is left alone and gives false, and so does any exception.
        /// </summary>
        public static bool CreateFlexeraRegistry(string licensePath)
        {
            try
            {
                var localRegMachine = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                var localKey = localRegMachine.OpenSubKey("Software\\FLEXlm License Manager\\", true);
                if (localKey == null)
                {
                    localKey = localRegMachine.CreateSubKey("Software\\FLEXlm License Manager\\");
                }

                if (localKey.GetValue("FLEXRTC_LICENSE_FILE") == null)
                {
                    localKey.SetValue("FLEXRTC_LICENSE_FILE", licensePath);
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error in CreateFlexeraRegistry" + ex.Message);
                return false;
            }

            return false;
        }
    }
}
