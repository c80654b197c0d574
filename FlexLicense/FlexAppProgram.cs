/*
 * Checks out a named feature through a native licensing DLL and turns the result into an
 * authorization flag and warnings for the user. GetLicense is the entry point. It first refuses
 * expired betas. Then, while the static allow flag is still false, it works out the license type
 * from the registry, calls Initialize and CheckOut, and passes the returned message to
 * CheckExpireDate on success or to ParseErrorMsg on failure. The static fields allow, flexMsg and
 * hasMessageBeenShown are shared by every instance and every call in the process. So one
 * successful checkout makes later calls return true without checking out again, and at most one
 * "expiring soon" warning (beta or license) is ever shown.
 */
using Microsoft.Win32;
using System;

using System.Runtime.InteropServices;
using System.IO;
using System.Windows;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using MELMEVEX_AppCoreResources.Core;
using System.Linq;

namespace FlexLicense
{
    public class FlexAppProgram
    {
        /// <summary>
        /// Flag to allow the application to run after some kind of Flexera licensing is detected
        /// </summary>
        public static bool allow;
        /// <summary>
        /// Holds the latest licensing text: the CheckOut output, or whatever CheckExpireDate or the
        /// beta check put in its place. GetLicense shows it as a warning title or body.
        /// </summary>
        public static string flexMsg;
        /// <summary>
        /// Set after the first beta-expiring or license-expiring warning; nothing in this class
        /// clears it, so neither warning repeats in the process.
        /// </summary>
        private static bool hasMessageBeenShown;

        /// <summary>
        /// GetLicense calls this immediately before each CheckOut.
        /// </summary>
        [DllImport("FlexDll.dll", CharSet = CharSet.Ansi)]
        public static extern int Initialize();

        /// <summary>
        /// A return of 0 is the only status GetLicense treats as success. The DLL writes its
        /// message text, including any error code in parentheses, into OutMsg.
        /// </summary>
        [DllImport("FlexDll.dll", CharSet = CharSet.Ansi)]
        public static extern int CheckOut(string FeatureName, StringBuilder OutMsg);

        [DllImport("FlexDll.dll", CharSet = CharSet.Ansi)]
        public static extern int CheckIn(string FeatureName);

        [DllImport("FlexDll.dll", CharSet = CharSet.Ansi)]
        public static extern int CleanUp();

        /// <summary>
        /// Returns whether the feature may be used and copies the answer into appData.Authorized.
        /// The beta expiry test runs before the allow shortcut, so an expired beta is refused even
        /// after an earlier successful checkout.
        /// </summary>
        public bool GetLicense(ref FlexAppData appData )
        {
            if (appData.IsBeta)
            {
                // Compares local time, time of day included, so a BetaExpiration with no time part
                // counts as expired from the start of that day.
                var dt = DateTime.Now;
                if (dt > appData.BetaExpiration)
                {
                    allow = false;
                    appData.Authorized = allow;
                    flexMsg = "Beta Expired";
                    string msg = "Beta version " + appData.BetaVersion + " of " + appData.AppName + " expired on " + appData.BetaExpiration.ToString("M/dd/yyyy") + ". Please uninstall and contact support@contoso.example for an updated Beta version or a public released version of the product.";
                    UiUtility.ShowMessageBoxWarning(appData.AppName, flexMsg, msg);
                    return allow;
                }
                else
                {
                    // TimeSpan.Days truncates: 10 days 23 hours left gives 10 and raises the
                    // warning, while 11 days 1 hour gives 11 and does not.
                    TimeSpan daysUntilExpired = appData.BetaExpiration - dt;
                    if (daysUntilExpired.Days <= 10)
                    {
                        appData.IsBetaExpiring = true;
                        flexMsg = "Beta version is Expiring soon";
                    }
                }
            }

            // Once a checkout has succeeded, allow stays true for the process, this block is
            // skipped and the license is not checked again.
            if (allow == false)
            {

                if (appData.IsBetaExpiring && !hasMessageBeenShown)
                {
                    //inform user when beta is expiring within 10 days 
                    string msg = "Beta version " + appData.BetaVersion + " of " + appData.AppName + " expires on " + appData.BetaExpiration.ToString("M/dd/yyyy") + ".";
                    UiUtility.ShowMessageBoxWarning(appData.AppName, flexMsg, msg);
                    hasMessageBeenShown = true;
                }

                LicenseType licenseType = GetLicenseType();
                string licenseTypeString = GetLicenseTypeString(licenseType);
                Initialize();

                StringBuilder msgBuilder = new StringBuilder(200);
                int licenseStatus = CheckOut(appData.FeatureName, msgBuilder);
                flexMsg = msgBuilder.ToString();
                // After a successful checkout, CheckExpireDate may replace flexMsg with an expiry
                // notice and set IsExpiring; that notice is what the warning shows.
                if (licenseStatus == 0)
                {
                    //valid license but need to see if it is expiring
                    CheckExpireDate(licenseType, flexMsg, ref appData);
                    if (appData.IsExpiring && !hasMessageBeenShown)
                    {
                        //inform user that license is expiring
                        UiUtility.ShowMessageBoxWarning(appData.AppName, licenseTypeString + " License is Expiring Soon", flexMsg);
                        hasMessageBeenShown = true;
                    }
                    //license is good.
                    allow = true;
                    appData.Authorized = allow;
                    return allow;
                }
                else
                {
                    // On failure allow stays false, so the next call tries a fresh checkout. The
                    // raw DLL message becomes the warning title and ParseErrorMsg supplies the
                    // body.
                    allow = false;
                    appData.Authorized = allow;

                    string msgToPrint = ParseErrorMsg(licenseType, flexMsg,appData);

                    UiUtility.ShowMessageBoxWarning(appData.AppName, flexMsg, msgToPrint);

                    return allow;

                }
            }

            return allow;
        }
        /// <summary>
        /// Takes the field between the first and second commas of the message's first line. It
        /// removes "expires ", periods, "VENDOR_STRING=" and newlines, then parses what is left
        /// with Convert.ToDateTime under the current culture. When the date is 30 or fewer whole
        /// days from today, it replaces the static flexMsg with an expiry notice, worded for trial
        /// or purchased licenses, and sets appData.IsExpiring. Past dates give negative day counts
        /// and are flagged the same way.
        /// </summary>
        public static void CheckExpireDate(LicenseType licenseType, string msg, ref FlexAppData appData)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            string[] msgSplit1 = msg.Split(Environment.NewLine.ToCharArray());
            string[] msgInfo = msgSplit1[0].Split(',');
            if (msgInfo[1].Length > 0)
            {
                string expirationDate = msgInfo[1].Replace("expires ", "").Replace(".", "").Replace("VENDOR_STRING=", "").Replace(Environment.NewLine, "");
                try
                {
                    string[] dateParts = expirationDate.Split('-');

                    DateTime expirationDateTime = Convert.ToDateTime(expirationDate);
                    DateTime currentDateTime = DateTime.Today;
                    expirationDate = expirationDateTime.ToString("M/dd/yyyy");
                    var daysUntilExpired = expirationDateTime - currentDateTime;
                    // DateTime.Today has no time part, so a date-only expiry gives whole days. For
                    // example, an expiry 30 days away is flagged and one 31 days away is not.
                    if (daysUntilExpired.Days <= 30)
                    {
                        if (licenseType == LicenseType.Trial || licenseType == LicenseType.MultiTrial)
                        {
                            flexMsg = appData.AppName + " License expires in " + daysUntilExpired.Days.ToString() +
                                " days. Expiration date is " + Environment.NewLine + expirationDate +
                                Environment.NewLine + Environment.NewLine + "To prevent lapse in product usage contact Contoso Engineering Inc. support to purchase the product.";
                        }
                        else
                        {
                            flexMsg = appData.AppName + " License expires in " + daysUntilExpired.Days.ToString() + " days. Expiration date is " + Environment.NewLine + expirationDate +
                                Environment.NewLine + Environment.NewLine + "To prevent lapse in product usage; have your account manager renew the product through our Account Portal or contact Contoso Engineering Inc. support.";
                        }

                        appData.IsExpiring = true;
                    }
                }
                catch (Exception e)
                {
                    // A parse failure leaves IsExpiring unchanged and does not block
                    // authorization, because GetLicense still sets allow to true after this
                    // returns.
                    flexMsg = e.Message;
                }
            }
        }

        /// <summary>
        /// Discovers the user's flexera license setup. works by checking the registry.
        /// </summary>
        /// <returns></returns>
        public static LicenseType GetLicenseType()
        {
            // A missing key, a missing value or a read error all give UnableToDetermine before any
            // entry is examined.
            RegistryKey localkey;
            localkey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\FLEXlm License Manager");
            object flexVar = null;
            if (localkey != null)
            {
                try
                {
                    flexVar = localkey.GetValue("FLEXRTC_LICENSE_FILE");
                }
                catch (Exception ex)
                {
                    return LicenseType.UnableToDetermine;
                }
            }
            else
            {
                return LicenseType.UnableToDetermine;
            }
            if (flexVar == null)
            {
                return LicenseType.UnableToDetermine;
            }

            // Each semicolon-separated entry is sorted into one of three counts. An existing
            // directory whose last path segment contains the case-sensitive text "Trial" counts as
            // trial, and any other existing directory counts as standalone. Anything that is not
            // an existing directory counts as nonexist, including an empty entry: "C:\Lic;" gives
            // standalone 1 and nonexist 1, and an empty value gives nonexist 1. A path ending in a
            // backslash has an empty file name, so it counts as standalone.
            string[] regPaths = flexVar.ToString().Split(';');
            int nonexist = 0;
            int standalone = 0;
            int trial = 0;
            foreach (string path in regPaths)
            {
                if (Directory.Exists(path))
                {
                    if (Path.GetFileName(path).Contains("Trial"))
                    {
                        trial++;
                    }
                    else
                    {
                        standalone++;
                    }

                }
                else
                {
                    nonexist++;
                }
            }
            // Entries all of one kind map to the single or Multi form of that kind. Any mix with
            // both standalone and nonexist entries is StandaloneAndNetwork; for example "C:\Lic;"
            // gives that. Trial entries mixed with only one other kind give UnableToDetermine.
            if (standalone == 1 && nonexist == 0 && trial == 0)
            {
                return LicenseType.Standalone;
            }
            else if (standalone > 1 && nonexist == 0 && trial == 0)
            {
                return LicenseType.MultiStandalone;
            }
            else if (standalone == 0 && nonexist == 1 && trial == 0)
            {
                return LicenseType.Network;
            }
            else if (standalone == 0 && nonexist > 1 && trial == 0)
            {
                return LicenseType.MultiNetwork;
            }
            else if (standalone == 0 && nonexist == 0 && trial == 1)
            {
                return LicenseType.Trial;
            }
            else if (standalone == 0 && nonexist == 0 && trial > 1)
            {
                return LicenseType.MultiTrial;
            }
            else if (standalone >= 1 && nonexist >= 1 && trial >= 0)
            {
                return LicenseType.StandaloneAndNetwork;
            }
            else
            {
                return LicenseType.UnableToDetermine;
            }

        }
        /// <summary>
        /// returns true if the license type is a network license
        /// </summary>
        /// <param name="licenseType"></param>
        /// <returns></returns>
        public static bool IsNetworkLicense(LicenseType licenseType)
        {
            // UnableToDetermine, and any value not listed, falls through to false, so an
            // unreadable registry is treated as a non-network license.
            switch (licenseType)
            {
                case LicenseType.Standalone:
                    return false;
                case LicenseType.MultiStandalone:
                    return false;
                case LicenseType.Network:
                    return true;
                case LicenseType.MultiNetwork:
                    return true;
                case LicenseType.Trial:
                    return false;
                case LicenseType.MultiTrial:
                    return false;
                case LicenseType.StandaloneAndNetwork:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// returns a string representation of a license type for use in interfaces and messages.
        /// </summary>
        /// <param name="licenseType"></param>
        /// <returns></returns>
        private static string GetLicenseTypeString(LicenseType licenseType)
        {
            // The Multi forms share the single-kind wording. Values not listed give an empty
            // string, which GetLicense puts in front of " License is Expiring Soon".
            switch (licenseType)
            {
                case LicenseType.Standalone:
                    return "Standalone";
                case LicenseType.MultiStandalone:
                    return "Standalone";
                case LicenseType.Network:
                    return "Network";
                case LicenseType.MultiNetwork:
                    return "Network";
                case LicenseType.Trial:
                    return "Trial";
                case LicenseType.MultiTrial:
                    return "Trial";
                case LicenseType.StandaloneAndNetwork:
                    return "Standalone and Network";
            }


            return "";
        }

        /// <summary>
        /// Turns the DLL error code found in the message into advice worded for the license type.
        /// It looks for a code only when both '(' and ')' appear in the message; otherwise, or for
        /// UnableToDetermine, the general closing message is returned. Each license-type group has
        /// its own code table, so the same code, for example -5, reads differently for standalone,
        /// network and trial. A code missing from a table falls to that group's default text.
        /// </summary>
        private static string ParseErrorMsg(LicenseType licenseType, string msg, FlexAppData appData)
        {
            //look for error number which is inside the parentheses of the message
            if (msg.Contains("(") && msg.Contains(")"))
            {
                // Uses the first signed integer anywhere in the message; for "... (-97,121)" with
                // no earlier digits, that is -97.
                int errorNumber = ExtractFirstNumber(msg);
                
                if (licenseType == LicenseType.Standalone || licenseType == LicenseType.MultiStandalone)
                {
                    switch (errorNumber)
                    {
                        case -1:
                            return "Cannot find license. Please check registry key FLEXRTC_License_File at Computer\\HKEY_CURRENT_USER\\Software\\FLEXlm License Manager. Contact support for additional help";
                        case -5:
                            return "Could not find a license for product " + appData.AppName + ". Contact Contoso Engineering Inc. to resolve the issue.";
                        case -10:
                            return "The license for " + appData.AppName + " has expired. Contact Contoso Engineering Inc. to renew the product.";
                        case -9:
                            return "The mac/physical address of this computer does not match the mac/physical address specified in the license file. Please run the Standalone License HostId tool located on the App's Ribbon tab About panel drop down. Notify support of the issue along with the output from the Standalone License HostId tool.";
                        default:
                            return "An unexpected licensing error has occurred. Contact Contoso Engineering Inc. to resolve the issue.";

                    }
                } 
                else if(licenseType == LicenseType.Network
          || licenseType == LicenseType.MultiNetwork
          || licenseType == LicenseType.StandaloneAndNetwork)
                {
                    switch(errorNumber)
                    {
                        case -96:
                            return "License server is down or not responding. Please contact your IT to look into the license server.";
                        case -97:
                            return "License server is unreachable. This could be a network issue or the license itself is expired. Please contact your IT to look into the license server.";
                        case -15:
                            return "License server is unreachable. This could be a network issue or the license itself is expired. Please contact your IT to look into the license server.";
                        case -4:
                            return "License server has issued the maximum number of licenses available. Ask someone to exit Civil 3D to release the license, or contact Contoso Engineering Inc. to purchase additional licenses to prevent this error.";
                        case -10:
                            return "The license for " + appData.AppName + " has expired. Please contact Contoso Engineering Inc. to renew the product.";
                        case -5:
                            return "License server cannot find this product available for licensing on the server. This could mean the license is expired. Please contact your IT to look into the license server.";
                        default:
                            return "An unexpected licensing error has occurred. Please contact Contoso Engineering Inc. to resolve the issue.";
                    }
                }
                else if( licenseType == LicenseType.Trial
                || licenseType == LicenseType.MultiTrial)
                {
                    switch (errorNumber)
                    {
                        case -5:
                            return "Could not find a license for product " + appData.AppName + ". Contact Contoso Engineering Inc. to resolve the issue.";
                        case -10:
                            return "The trial license for " + appData.AppName + " has expired. Contact Contoso Engineering Inc. to purchase the product if desired.";
                        default:
                            return "An unexpected licensing error has occurred. Contact Contoso Engineering Inc. to resolve the issue.";

                    }
                }

            }

            return "An error has occurred with your license. Contact Contoso Engineering Inc. for support.";
        }

        /// <summary>
        /// Extracts the first number from the string.
        /// </summary>
        /// <param name="input"> string to parse</param>
        /// <returns></returns>
        private static int ExtractFirstNumber(string input)
        {
            // Create a regex pattern to match numbers
            var regex = new Regex(@"-?\d+");
            // Takes the leftmost match of an optional minus followed by digits. A match too large
            // for int fails TryParse and, like no match at all, gives 0, which no table in
            // ParseErrorMsg lists, so the group's default text is used.
            var match = regex.Match(input);
            if( match.Success )
            {
                int errorNumber;
                bool result = Int32.TryParse(match.Value, out errorNumber);
                if( result )
                {
                    return errorNumber;
                } 
            }

            // Return 0 if no number is found
            return 0;
        }
    }
}
