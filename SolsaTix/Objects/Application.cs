using SolsaTix.Classes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using MELMEVEX_Logger;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;

namespace SolsaTix.Objects
{
    /// <summary>
    /// Application-level services for the plug-in; several interface members are not supported and
    /// throw.
    /// </summary>
    public class Application : IApplication
    {
        public MELMEVEX_AppCoreResources.Core.AppCommon AppCommon { get; }
        public FlexLicense.FlexAppData AppData { get; }
        public LorroRen.Interfaces.ILogger Logger { get; }

        /// <summary>
        /// Label properties and expressions are not provided here; both methods always return null.
        /// </summary>
        public List<IProperty> GetPropertiesForLabel(string styleKey)
        {
            return null;
        }

        public List<IExpression> GetExpressionsForLabel(string key)
        {
            return null;
        }

        /// <summary>
        /// Returns a settings collection for our application
        /// </summary>
        /// <param name="ReadSettingsFile">Whether settings should be read from file</param>
        /// <param name="filename">Path and filename of the settings file</param>
        public object GetSettings(bool ReadSettingsFile = false, string filename = "")
        {
            //Create settings collection
            var settingsCollection = new Settings.SettingsCollection();

            //the filename will hold the path and filename of current settings
            if (!string.IsNullOrEmpty(filename))
            {
                settingsCollection.FileName = filename;
                // A bare file name with no directory is resolved against the application path.
                if (string.IsNullOrEmpty(Path.GetDirectoryName(filename)))
                {
                    settingsCollection.FileName = Path.Combine(AppData.AppPath, filename);
                }
            }


            settingsCollection.Product = AppData.AppName;


            try
            {
                string cachedSettings = Settings.GenSettingsFunctions.ReadSettingsFromDrawing(AppData);
                // Settings cached in the drawing are returned as-is without looking at the file.
                if (cachedSettings != null && !ReadSettingsFile)
                {
                    settingsCollection.ReadSettings(cachedSettings);
                    // The drawing is "settings"
                    return settingsCollection;
                }

                string settingsFilename = settingsCollection.FileName;
                if (File.Exists(settingsFilename))
                {
                    using (StreamReader sr = new StreamReader(settingsFilename, true))
                    {
                        // we have to check the settings against the file
                        // because a 2nd user could have changed the settings file 
                        XmlDocument settingsDoc = new XmlDocument();
                        settingsDoc.Load(sr);
                        // Check the XML first in case the settings file is empty
                        if (settingsDoc.ChildNodes.Count >= 1)
                        {
                            // The file is only read when its last top-level node has a Version
                            // attribute; other files leave the defaults empty.
                            if (settingsDoc.ChildNodes[settingsDoc.ChildNodes.Count - 1].Attributes.Count >= 1)
                            {
                                if (settingsDoc.ChildNodes[settingsDoc.ChildNodes.Count - 1].Attributes.GetNamedItem("Version") !=
                                    null)
                                {
                                    settingsCollection.ReadSettingsFile(settingsFilename);
                                }
                            }
                            else
                            {
                                sr.Close();
                            }
                        }
                    }
                }
                else
                {
                    // if no settings file, create one
                    settingsCollection = CreateNewSettingsCollection(true, filename);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                settingsCollection = CreateNewSettingsCollection(false, filename);
            }
            return settingsCollection;
        }

        public string SettingsFileName { get; set; }

        /// <summary>
        /// Creates a Settings collection for this application
        /// </summary>
        /// <param name="writeFile">Whether the new settings should be written to file</param>
        /// <param name="filename">Keep this parameter default to besure settings are read from the right files</param>
        /// <returns>The new settings collection</returns>
        internal Settings.SettingsCollection CreateNewSettingsCollection(bool writeFile = false,
            string filename = "")
        {
            //create the base settings collection
            var settingsCollection = new Settings.SettingsCollection();

            if (!string.IsNullOrWhiteSpace(filename))
            {
                settingsCollection.FileName = filename;
                // A file name without a directory part is placed under the application path, as in
                // GetSettings.
                if (Path.GetDirectoryName(filename).Length == 0)
                {
                    settingsCollection.FileName = Path.Combine(AppData.AppPath, filename);
                }
            }

            settingsCollection.Product = AppData.AppName;
            //Add all default commands settings below
            settingsCollection.CommandSettings.Add(new Settings.SettingsStartup());
            settingsCollection.CommandSettings.Add(new Settings.SettingsGeneral());
            settingsCollection.CommandSettings.Add(new Settings.SettingsGradeSlopeAlongSurface());
            settingsCollection.CommandSettings.Add(new Settings.SettingsTraceProfileSection());
            settingsCollection.CommandSettings.Add(new Settings.SettingsSurfaceStatisticsLabelStyle());
            settingsCollection.CommandSettings.Add(new Settings.SettingsFLStepOffsetExtended());
            settingsCollection.CommandSettings.Add(new Settings.SettingsExportProfileViewsToDxf());

            //Write this as a new settings file
            bool settingsWritten;
            if (writeFile)
                settingsWritten = settingsCollection.WriteSettingsFile();

            else
                settingsWritten = true;
            // If writing the file fails, a settings file one folder above the assembly folder is
            // read instead, named by SettingsFileName.
            if (writeFile && settingsWritten == false)
            {
                var fileName = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).Parent.FullName,
                    SettingsFileName);
                if (File.Exists(fileName))
                {
                    using (StreamReader sr = new StreamReader(fileName, true))
                    {
                        XmlDocument settingsDoc = new XmlDocument();
                        settingsDoc.Load(sr);
                        // Check the XML first in case the settings file is empty
                        if (settingsDoc.ChildNodes.Count >= 1)
                        {
                            // That fallback file is read only if its last top-level node carries
                            // at least one attribute.
                            if (settingsDoc.ChildNodes[settingsDoc.ChildNodes.Count - 1].Attributes.Count >= 1)
                                settingsCollection.ReadSettingsFile(fileName);
                        }
                    }
                }
            }
            return settingsCollection;
        }

        public Application(MELMEVEX_AppCoreResources.Core.AppCommon appCommon, FlexLicense.FlexAppData appData)
        {
            AppCommon = appCommon;
            AppData = appData;
            Logger = new MELMEVEX_Logger.Logger();
        }



        /// <summary>
        /// Gets the path where this app was run from
        /// </summary>
        public string AssemblyDirectory
        {
            get
            {
                // CodeBase is a URI, so the path is unescaped to turn sequences such as %20 back
                // into spaces.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }
        /// <summary>
        /// DataExchanger, ObjectFactory and the methods below always throw NotSupportedException.
        /// </summary>
        public IDataExchange DataExchanger
        {
            get { throw new NotSupportedException(); }
        }

        public IObjectFactory ObjectFactory
        {
            get { throw new NotSupportedException(); }
        }
        public string GetAppPath(string folderName, string appFileName)
        {
            // Builds <grandparent of assembly folder>/Licensing/<folderName>/<appFileName>.
            return
                Path.Combine(Directory.GetParent(Directory.GetParent(AssemblyDirectory).FullName).FullName, "Licensing",
                    folderName, appFileName);
        }

        public void ImportExpressionsFromXml(XmlReader reader, string styleKey)
        {
            throw new NotSupportedException();
        }

        public void InvalidateSettingsCache()
        {
            throw new NotSupportedException();
        }

        public IDrawing OpenDrawing(string path)
        {
            throw new NotSupportedException();
        }
    }


}
