using System;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using Autodesk.Windows;
using Autodesk.AutoCAD.Runtime;

using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AeccApp = Autodesk.Civil.ApplicationServices.CivilApplication;
using AcWindow = Autodesk.AutoCAD.Windows;
using Settings = SynoDor.Settings;
using FlexLicense = CalviVex.FlexLicense;

namespace SurfaceProductivityTools
{
    /// <summary>
    /// This class is used to define settings for the SurfaceProductivityToolsApp class.
    /// </summary>
    public class SurfaceProductivityToolsApp
    {
        public FlexLicense.FlexAppData appData;

        public string SlopeCatalogPath;

        public string LabelProfileViewPartsPath;



        /// <summary>
        /// Method that is used to initialize the object based on the SurfaceProductivityToolsApp class.
        /// </summary>
        public void Initialize()
        {
            // Calling this again replaces appData with a new instance, so any AppPath or other
            // change made to the old one is lost.
            DefaultSettings();
        }


        /// <summary>
        /// Method that is used to terminate the object based on the SurfaceProductivityToolsApp class.
        /// </summary>
        public void Terminate()
        {

        }

        public bool installErrorAppeared = false;

        public string featVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// This variable is used to define the debugLogPath for debugging.
        /// </summary>
        public string debugLogPath = null;

        public int jobNum = 0;

        public string installationPath = AssemblyDirectory();

        public string settingsFileName = "Settings.xml";



        /// <summary>
        /// Constructor of the SurfaceProductivityToolsApp class.
        /// </summary>
        public SurfaceProductivityToolsApp()
        {
            // The constructor already builds appData, so ReadSettings and
            // CreateNewSettingsCollection can be called without calling Initialize first.
            DefaultSettings();
        }


        /// <summary>
        /// Method that is used to define default settings for the SurfaceProductivityToolsApp class.
        /// </summary>
        private void DefaultSettings()
        {
            string appName = "";
            string featureName = "";
            DateTime flexTime = new DateTime();
            string vers = "";
            bool appStart = false;

            appName = CalviVex.Localization.Product.ImportExportSurfaceAnalysis;
            featureName = CalviVex.Localization.Product.ImportExportSurfaceAnalysisFlexCode;
            var thisProductHotfix = this.featVer;
            appData = new FlexLicense.SurfaceFlexAppData(appName, featureName, true, thisProductHotfix + " Hotfix 2");

            // The settings folder is a sibling of the folder holding the assembly. For an assembly
            // in "...\Addin\bin\x.dll" this gives "...\Addin\DefaultSettings".
            var exLocation = Path.Combine(
                Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)),
                "DefaultSettings");
            appData.AppPath = exLocation;

            // This sets a static flag on FlexAppProgram, so it affects every user of that class in
            // the process and not just this instance.
            FlexLicense.FlexAppProgram.allow = false;
        }

        /// <summary>
        /// Method that is used to read the settings file for the SurfaceProductivityToolsApp class.
        /// </summary>
        /// <param name="ReadSettingsFile">Boolean defining whether or not to read the settings file.</param>
        /// <returns>Returns the collection of settings.</returns>
        public Settings.SettingsCollection ReadSettings(bool ReadSettingsFile = false)
        {
            var settings = new Settings.SettingsCollection();
            settings.FileName = Path.Combine(
                appData.AppPath,
                settingsFileName);
            settings.Product = appData.AppName;
            try
            {
                // Read settings from drawing first
                var settingsString = SynoDor.GenSettingsFunctions.ReadSettingsFromDrawing(appData);

                // Not all programs save settings to the file, so default to file.
                if (settingsString != null && !ReadSettingsFile)
                {
                    // Got the settings
                    settings.ReadSettings(settingsString);
                    return settings;
                }


                var SettingsFilePath = Path.Combine(
                appData.AppPath,
                settingsFileName);
                if (File.Exists(SettingsFilePath))
                {
                    // Check if the settings file is an old one or a new one.
                    using (StreamReader stream = new StreamReader(SettingsFilePath, true))
                    {
                        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                        doc.Load(stream);
                        bool oldVersion = false;

                        // A file is treated as old when its last top-level node has no attributes.
                        // If it has attributes but no Version attribute, nothing is read, and the
                        // returned collection stays empty apart from FileName and Product.
                        if (doc.ChildNodes.Count >= 1)
                        {
                            // A last node that is not an element has a null Attributes, and that
                            // throws here. The exception is logged and the empty collection is
                            // returned.
                            if (doc.ChildNodes[doc.ChildNodes.Count - 1].Attributes.Count < 1)
                            {
                                oldVersion = true;
                            }
                            else
                            {
                                // These settings file are the new way.
                                System.Xml.XmlNode versionNode =
                                    doc.ChildNodes[doc.ChildNodes.Count - 1].Attributes.GetNamedItem("Version");
                                if (versionNode != null)
                                {
                                    settings.ReadSettingsFile(SettingsFilePath);

                                }
                            }
                        }

                        if (oldVersion)
                        {
                            // The reader is closed before the file is translated because
                            // TranslateOldSettings loads the same file again and rewrites it.
                            stream.Close();
                            settings = TranslateOldSettings(SettingsFilePath);
                        }
                    }
                }
                else
                {
                    // With no settings file, a default collection is built and saved through the
                    // drawing or settings helper, so later calls find stored settings.
                    settings = CreateNewSettingsCollection();
                    SynoDor.GenSettingsFunctions.SaveSettings(appData, settings);
                }
            }
            catch (Exception ex)
            {
                CalviVex.Modules.Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(ex.Message, MELMEVEX_Logger.Enums.LogLevel.Error));
                System.Console.WriteLine(ex.ToString());
            }


            return settings;
        }

        /// <summary>
        /// Method that is used to translate old settings file to settings object for the SurfaceProductivityToolsApp class.
        /// </summary>
        /// <param name="filename">String defining the path of the file</param>
        /// <returns>Returns the collection of settings.</returns>
        public Settings.SettingsCollection TranslateOldSettings(string filename)
        {
            bool writeSettings = true;
            var settings = CreateNewSettingsCollection();

            var doc = new System.Xml.XmlDocument();
            doc.Load(filename);
            // This throws if the document has no "Settings" root element.
            System.Xml.XmlNodeList nodeSettings = doc["Settings"].ChildNodes;

            if (writeSettings)
            {
                // The new collection is sorted and then written over the old file, so the old
                // format is replaced by default settings after one read.
                settings.CommandSettings.Sort((Settings.SettingsBase x, Settings.SettingsBase y) => x.CompareTo(y));
                settings.WriteSettingsFile();
            }

            return settings;
        }

        /// <summary>
        /// Method that is used to create a new settings collection for the SurfaceProductivityToolsApp class.
        /// </summary>
        /// <param name="writeFile">Boolean defining whether or not to write the settings file.</param>
        /// <returns>Returns the collection of settings.</returns>
        public Settings.SettingsCollection CreateNewSettingsCollection(bool writeFile = false)
        {
            var settings = new Settings.SettingsCollection();
            settings.FileName = Path.Combine(
                appData.AppPath,
                settingsFileName);
            settings.Product = appData.AppName;
            settings.CommandSettings.Add(new Settings.SettingsStartup());


            if (writeFile) settings.WriteSettingsFile();


            return settings;
        }

        /// <summary>
        /// Static method that is used to get the assembly directory for the SurfaceProductivityToolsApp class.
        /// </summary>
        /// <returns>Returns the assembly directory for the SurfaceProductivityToolsApp class.</returns>
        public static string AssemblyDirectory()
        {
            var codeBase = Assembly.GetExecutingAssembly().CodeBase;
            var uri = new UriBuilder(codeBase);
            // CodeBase is a URI, so escaped characters such as "%20" are unescaped to get a usable
            // file path.
            var path = Uri.UnescapeDataString(uri.Path);

            return Path.GetDirectoryName(path);
        }
    }
}
