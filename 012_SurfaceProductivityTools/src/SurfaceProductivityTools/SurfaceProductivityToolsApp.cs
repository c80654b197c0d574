/*
 * Holds application-wide data for the surface tools: license data, the install folder, the version
 * string and the settings file name. The constructor and Initialize both rebuild the license data
 * and point its application path at a DefaultSettings folder. ReadSettings prefers settings stored
 * in the drawing and otherwise reads Settings.xml from that folder. It converts a file whose root
 * has no attributes, and it creates and saves a default collection when no file exists.
 */
using Autodesk.AutoCAD.Runtime;

using CalviVex.Localization;
using CalviVex.Modules;

using MELMEVEX_Logger;
using LorroRen.Enums;

using System.IO;
using System.Reflection;
using System.Xml;
using System;
using Autodesk.Civil.ApplicationServices;

namespace SurfaceProductivityTools
{
    public class SurfaceProductivityToolsApp
    {
        public FlexLicense.FlexAppData appData;
        public string SlopeCatalogPath;
        public string LabelProfileViewPartsPath;

        public void Initialize()
        {
            DefaultSettings();
        }

        public void Terminate()
        {
            //nothing at the moment
        }

        //variables
        public bool installErrorAppeared = false;
        /// <summary>
        /// Field initializers run before the constructor body, so featVer and installationPath are
        /// already set when the constructor calls DefaultSettings.
        /// </summary>
        public string featVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public string debugLogPath = null;
        public int jobNum = 0;
        public string installationPath = AssemblyDirectory();
        public string settingsFileName = "Settings.xml";

        public SurfaceProductivityToolsApp()
        {
            // In constructor we typically just define some default 
            //variables. 
            DefaultSettings();
        }

        private void DefaultSettings()
        {
            var appName = "";
            var prodCode = "";
            appName = Product.SurfaceProductivityTools;
            prodCode = Product.SurfaceProductivityToolsFlexCode;
            var ver = this.featVer + " Hotfix 1";
            appData = new FlexLicense.SurfaceFlexAppData(appName, prodCode, true, ver);
            // Taking the directory name twice climbs from the assembly file to its folder's
            // parent. An assembly at …\Tools\bin\App.dll therefore gives …\Tools\DefaultSettings.
            var defaultSettings = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)), "DefaultSettings");
            appData.AppPath = defaultSettings;
            FlexLicense.FlexAppProgram.allow = false;

        }

        /// <summary>
        /// Read settings from settings file.
        /// </summary>
        public Settings.SettingsCollection ReadSettings(bool ReadSettingsFile = false)
        {
            // The file name and product are set before anything is read, so the collection
            // returned after a caught error still carries them.
            Settings.SettingsCollection returnCol = new Settings.SettingsCollection();
            returnCol.FileName = Path.Combine(appData.AppPath, settingsFileName);
            returnCol.Product = appData.AppName;
            try
            {
                var drawingSettings = Settings.GenSettingsFunctions.ReadSettingsFromDrawing(appData);
                // Drawing settings win unless ReadSettingsFile is true. In that case the file is
                // read even when the drawing holds settings.
                if (drawingSettings != null && !ReadSettingsFile)
                {
                    returnCol.ReadSettings(drawingSettings);
                    return returnCol;
                }

                var file = Path.Combine(appData.AppPath, settingsFileName);
                if (File.Exists(file))
                {
                    using (StreamReader reader = new StreamReader(file, true))
                    {
                        XmlDocument document = new XmlDocument();
                        document.Load(reader);
                        // The last top-level node is treated as the root. A root with a Version
                        // attribute is read in the current format. A root with attributes but no
                        // Version leaves returnCol with only its file name and product.
                        if (document.ChildNodes.Count >= 1)
                        {
                            if (document.ChildNodes[document.ChildNodes.Count - 1].Attributes.Count >= 1)
                            {
                                XmlNode att = document.ChildNodes[document.ChildNodes.Count - 1].Attributes.GetNamedItem("Version");
                                if (att != null)
                                {
                                    returnCol.ReadSettingsFile(file);
                                }
                            }
                            else
                            {
                                // The reader is closed before TranslateOldSettings loads the same
                                // file again by its path.
                                reader.Close();
                                returnCol = TranslateOldSettings(file);
                            }
                        }
                    }
                }
                else
                {
                    returnCol = CreateNewSettingsCollection();
                    Settings.GenSettingsFunctions.SaveSettings(appData, returnCol);
                }
            }
            catch (Exception exc)
            {
                // Any failure is logged and written to the console. The method still returns
                // returnCol as it stands, so callers receive a collection instead of an exception.
                Globals.Application.Logger.Current.Add(new LogData(exc.Message, MELMEVEX_Logger.Enums.LogLevel.Error));
                Console.WriteLine(exc.ToString());
            }
            return returnCol;
        }

        /// <summary>
        /// Returns the default collection, sorted with SettingsBase.CompareTo and written with
        /// WriteSettingsFile(null). The file must have a Settings element. Without one, reading its
        /// child nodes throws, and ReadSettings catches and logs that error.
        /// </summary>
        public Settings.SettingsCollection TranslateOldSettings(string filename)
        {
            bool reverseButtonsWithinRow = true;
            Settings.SettingsCollection settings = CreateNewSettingsCollection();

            XmlDocument document = new XmlDocument();
            document.Load(filename);
            XmlNodeList list = document["Settings"].ChildNodes;

            if (reverseButtonsWithinRow)
            {
                settings.CommandSettings.Sort(delegate(Settings.SettingsBase x, Settings.SettingsBase y) { return x.CompareTo(y); });
                settings.WriteSettingsFile(null);
            }
         
            return settings;
        }

        /// <summary>
        /// Adds one entry for each of seven command settings types, in a fixed order. With the
        /// default writeFile of false, nothing is saved here, and ReadSettings saves the collection
        /// itself through SaveSettings.
        /// </summary>
        public Settings.SettingsCollection CreateNewSettingsCollection(bool writeFile = false)
        {
            Settings.SettingsCollection returnSettings = new Settings.SettingsCollection();
            returnSettings.FileName = Path.Combine(appData.AppPath, settingsFileName);
            returnSettings.Product = appData.AppName;

            returnSettings.CommandSettings.Add(new Settings.SettingsStartup());
            returnSettings.CommandSettings.Add(new Settings.SettingsGradeSlopeAlongSurface());
            returnSettings.CommandSettings.Add(new Settings.SettingsSurfaceStyleToggle());
            returnSettings.CommandSettings.Add(new Settings.SettingsTraceProfileSection());
            returnSettings.CommandSettings.Add(new Settings.SettingsSurfaceStatisticsLabelStyle());
            returnSettings.CommandSettings.Add(new Settings.SettingsFLStepOffsetExtended());
            returnSettings.CommandSettings.Add(new Settings.SettingsExportProfileViewsToDxf());
            
            if (writeFile) returnSettings.WriteSettingsFile(null);
            return returnSettings;
        }

        public static string AssemblyDirectory()
        {
            // CodeBase is a file URI, so escaped characters such as %20 in its path are unescaped
            // into spaces before the folder is taken.
            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder uri = new UriBuilder(codeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            return Path.GetDirectoryName(path);
        }

       
    }
}
