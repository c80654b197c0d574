/*
 * Holds the product's application data: it builds a FlexAppData with title, code and version
 * string, points AppPath at a DefaultSettings folder, and reads the settings collection.
 * ReadSettings prefers settings stored in the active drawing. Otherwise it reads Settings.xml
 * under AppPath, translates files whose last top-level node has no attributes, and creates and
 * saves a default collection when the file is missing. CreateNewSettingsCollection defines the
 * default entries that commands later look up by type.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;

using FlexLicense;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_Logger;
using MELMEVEX_Logger.Enums;
using LorroRen.Interfaces;
using Settings;
using CalviVex.Localization;
using CalviVex.Modules;

namespace SurfaceProductivityTools {
    public class SurfaceProductivityToolsApp {
        public FlexAppData appData;

        public bool installErrorAppeared = false;

        public string SlopeCatalogPath;
        public string LabelProfileViewPartsPath;

        public string featVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public string debugLogPath = null;
        public int jobNum = 0;
        /// <summary>
        /// Field initializers run before the constructor, so this is set before DefaultSettings
        /// runs.
        /// </summary>
        public string installationPath = AssemblyDirectory();
        public string settingsFileName = "Settings.xml";

        public void Initialize() {
            DefaultSettings();
        }
        public void Terminate() {

        }

        public SurfaceProductivityToolsApp() {
            // Initialize calls DefaultSettings again, which replaces appData with a new object.
            DefaultSettings();
        }


        private void DefaultSettings() {
            string lsv5LongTitle = "";
            string lsv5ShortCode = "";
            DateTime lsv5PublishedLastOn = new DateTime();
            string lsv5StandardVersion = "";
            bool lsv5FlexEdition = false;


            lsv5LongTitle = Product.ExportProfileViewToDxf;
            lsv5ShortCode = Product.ExportProfileViewToDxfCode;
            lsv5StandardVersion = featVer + " Hotfix 2";

            appData = new SurfaceFlexAppData(lsv5LongTitle, lsv5ShortCode, true, lsv5StandardVersion);

            //set up path for the App Path...
            var spt = Path.Combine(
                Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)), "DefaultSettings");
            // Two GetDirectoryName calls climb one level above the assembly's folder:
            // X\Contents\Win64\a.dll gives X\Contents\DefaultSettings.
            appData.AppPath = spt;

            FlexAppProgram.allow = false;
        }

        //settings read from local properties
        public SettingsCollection ReadSettings(bool ReadSettingsFile = false) {
            SettingsCollection collection = new SettingsCollection();
            collection.FileName = Path.Combine(appData.AppPath, settingsFileName);
            collection.Product = appData.AppName;
            try {

                // Drawing-stored settings win unless the caller asks for the file with
                // ReadSettingsFile set to true.
                string drawingSettings = GenSettingsFunctions.ReadSettingsFromDrawing(appData);

                if (drawingSettings != null && !ReadSettingsFile) {
                    collection.ReadSettings(drawingSettings);
                    return collection;
                }
                string path = Path.Combine(appData.AppPath,
                    settingsFileName);
                if (File.Exists(path)) {
                    using (StreamReader sw = new StreamReader(path, true)) {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(sw);
                        // Inspects the last top-level node; when it has attributes but no Version
                        // attribute, the collection is returned without any entries read.
                        if (doc.ChildNodes.Count >= 1 && doc.ChildNodes[doc.ChildNodes.Count - 1].Attributes.Count >= 1) {
                            XmlNode node = doc.ChildNodes[doc.ChildNodes.Count - 1].Attributes.GetNamedItem("Version");
                            if (node != null) {
                                collection.ReadSettingsFile(path);
                            }

                        }//old settings file to translate
                        else {
                            // Closes the reader before TranslateOldSettings loads the same file
                            // again.
                            sw.Close();
                            collection = TranslateOldSettings(path);
                        }
                    }
                }
                else {
                    // With writeFile false nothing is written here; SaveSettings does the saving.
                    collection = CreateNewSettingsCollection(false);
                    GenSettingsFunctions.SaveSettings(appData, collection);
                }

            }
            catch (Exception ex) {
                // Errors are logged and the collection built so far is returned, so this method
                // returns a collection even when reading fails.
                Globals.Application.Logger.Current.Add(new LogData(ex.Message, LogLevel.Error));
                Console.WriteLine(ex.ToString());
            }

            return collection;
        }

        public SettingsCollection TranslateOldSettings(string filename) {
            bool uniqueParametersForMonKey = true;

            SettingsCollection collection = CreateNewSettingsCollection(false);

            XmlDocument doc = new XmlDocument();
            doc.Load(filename);
            XmlNodeList list = doc["Settings"].ChildNodes;

            if (uniqueParametersForMonKey) {
                // The result holds the default entries sorted with CompareTo, written to FileName,
                // which is the same path as the old file.
                collection.CommandSettings.Sort(delegate (SettingsBase x, SettingsBase y) { return x.CompareTo(y); });

                collection.WriteSettingsFile();
            }
            return collection;
        }
        public SettingsCollection CreateNewSettingsCollection(bool writeFile = false) {
            SettingsCollection collection = new SettingsCollection();
            collection.FileName = Path.Combine(appData.AppPath, settingsFileName);
            collection.Product = appData.AppName;


            // One startup entry and one export entry; LoadSettings and the export command look
            // these up by type.
            collection.CommandSettings.Add(new SettingsStartup());

            collection.CommandSettings.Add(new SettingsExportProfileViewsToDxf());

            if (writeFile)
                collection.WriteSettingsFile();
            return collection;
        }

        public static string AssemblyDirectory() {
            // CodeBase is a URI; UnescapeDataString turns escapes such as %20 back into spaces
            // before the directory is taken.
            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder uri = new UriBuilder(codeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            return Path.GetDirectoryName(path);
        }


    }
}
