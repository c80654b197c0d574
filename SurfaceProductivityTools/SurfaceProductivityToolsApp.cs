using System.Reflection;
using System.IO;
using MELMEVEX_Logger;
using MELMEVEX_Logger.Enums;
using CalviVex.Localization;
using FlexLicense;
using Settings;
using System;

namespace SurfaceProductivityTools
{
    public class SurfaceProductivityToolsApp
    {
        public bool installErrorAppeared = false;
        public FlexAppData appData;
        public string debugLogPath;
        public int jobNum;

        public string SlopeCatalogPath = null;
        public string LabelProfileViewPartsPath = null;

        public void Initialize()
        {
            DefaultSettings();
        }

        public void Terminate()
        {
        }


        public string featVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public string installationPath = AssemblyDirectory();
        public string settingsFileName = "Settings.xml";

        #region SurfaceProductivityToolsApp Constructors

        /// <summary>
        /// Constructor for the SurfaceProductivityToolsApp
        /// </summary>
        public SurfaceProductivityToolsApp()
        {
            DefaultSettings();
        }

        #endregion SurfaceProductivityToolsApp Constructors

        private void DefaultSettings()
        {
            var appName = "";
            var flexCode = "";
            appName = CalviVex.Localization.Product.SurfaceProductivityTools;
            flexCode = CalviVex.Localization.Product.SurfaceProductivityToolsFlexCode;
            // The suffix is appended to the assembly version before it is passed to the licensing
            // data.
            var appVersion = featVer + " Hotfix 1";
            appData = new SurfaceFlexAppData(appName, flexCode, true, appVersion);

            // The settings folder is a sibling of the assembly's folder: two directory levels are
            // stripped from the assembly location. For example, an assembly at Root\bin\a.dll
            // gives Root\DefaultSettings.
            var appPath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)), "DefaultSettings");
            appData.AppPath = appPath;
            FlexAppProgram.allow = false;
        }


        /// <summary>
        /// Reads the feature settings to be implemented by the app, and returns them as a collection of settings
        /// </summary>
        /// <param name="ReadSettingsFile"></param>
        /// <returns></returns>
        public SettingsCollection ReadSettings(bool ReadSettingsFile = false)
        {
            // create the new configurations
            var settings = new SettingsCollection();
            settings.FileName = Path.Combine(appData.AppPath, settingsFileName);
            settings.Product = appData.AppName;
            try
            {
                // read the settings from the drawing, if they exist
                var drawingSettings = GenSettingsFunctions.ReadSettingsFromDrawing(appData);
                // Settings stored in the drawing take priority over the file, unless the caller
                // asks for the file explicitly.
                if (drawingSettings != null && !ReadSettingsFile)
                {
                    // read from the drawing dictionary
                    settings.ReadSettings(drawingSettings);

                    // assembly successfully read from the drawing, nothing to do, return the settings
                    return settings;
                }

                // if the drawing has no settings built into it, read from the settings file
                string settingsPath = Path.Combine(appData.AppPath, settingsFileName);

                if (File.Exists(settingsPath))
                {
                    // determine if the existing settings file is new or old in formatting
                    using (StreamReader sr = new StreamReader(settingsPath, true))
                    {
                        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                        doc.Load(sr);

                        // The format check looks only at the document's last child node: if it has
                        // attributes, the file counts as the current format, and it is read only
                        // when one of them is named Version.
                        if (doc.ChildNodes.Count >= 1)
                        {
                            var lastVersion = doc.ChildNodes[doc.ChildNodes.Count - 1];
                            if (lastVersion.Attributes.Count >= 1)
                            {
                                if (lastVersion.Attributes.GetNamedItem("Version") != null)
                                {
                                    // this is a new settings file, read it
                                    settings.ReadSettingsFile(settingsPath);
                                }
                            }
                            else
                            {
                                // this file is in the old format, we need to translate it
                                // close the reader before translating
                                sr.Close();

                                settings = TranslateOldSettings(settingsPath);
                            }
                        }

                        // If the last node has attributes but none named Version, nothing is read
                        // and the empty collection is returned.
                        return settings;
                    }
                }
                else
                {
                    // create blank default settings
                    settings = CreateNewSettingsCollection(true);
                    // On first run a default collection is created and saved, so later calls find
                    // a file.
                    GenSettingsFunctions.SaveSettings(appData, settings);
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and the collection built so far is returned, so callers
                // never get an exception from here.
                CalviVex.Modules.Globals.Application.Logger.Current.Add(new LogData(e.Message, LogLevel.Error));
                Console.WriteLine(e.ToString());
            }
            return settings;
        }

        /// <summary>
        /// Converts old settings into new modular settings
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public SettingsCollection TranslateOldSettings(string filename)
        {
            int readcount = 1;
            // create the default settings
            var settings = CreateNewSettingsCollection();

            // The old file is read again by path here, so the caller has to close its own reader
            // first.
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.Load(filename);
            var settingsNodes = xmlDoc["Settings"].ChildNodes;

            // write the settings file
            if (readcount != 0)
            {
                settings.CommandSettings.Sort(delegate (SettingsBase x, SettingsBase y)
                {
                    return x.CompareTo(y);
                });
                settings.WriteSettingsFile();
            }
            return settings;
        }

        /// <summary>
        /// Creates a new complete Settings collection for the application features, potentially used to save the overall settings,
        /// </summary>
        /// <param name="writeFile"></param>
        /// <returns></returns>
        public SettingsCollection CreateNewSettingsCollection(bool writeFile = false)
        {
            var settings = new SettingsCollection();
            settings.FileName = Path.Combine(appData.AppPath, settingsFileName);
            settings.Product = appData.AppName;
            settings.CommandSettings.Add(new SettingsStartup());
            settings.CommandSettings.Add(new SettingsGradeSlopeAlongSurface());
            settings.CommandSettings.Add(new SettingsSurfaceStyleToggle());
            settings.CommandSettings.Add(new SettingsTraceProfileSection());
            settings.CommandSettings.Add(new SettingsSurfaceStatisticsLabelStyle());
            settings.CommandSettings.Add(new SettingsFLStepOffsetExtended());
            settings.CommandSettings.Add(new SettingsExportProfileViewsToDxf());

            if(writeFile)
            {
                // save the new settings
                settings.WriteSettingsFile();
            }

            // return the settings
            return settings;
        }

        public static string AssemblyDirectory()
        {
            // The code base is a URI, so it is unescaped to turn encoded characters such as %20
            // back into a plain file path.
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            return Path.GetDirectoryName(path);
        }
    }
}
