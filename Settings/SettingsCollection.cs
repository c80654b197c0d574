using System;
using System.Windows;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Interfaces.Settings;

namespace Settings
{
    /// <summary>
    /// Contains all Settings inherited from the SettingsBase class
    /// </summary>
    [Serializable]
    [XmlRoot("Settings")]
    public class SettingsCollection
    {
        /// <summary>
        /// Contains a list of Settings that inherit from SettingsBase
        /// </summary>
        public List<SettingsBase> CommandSettings
        {
            // The list is typed as SettingsBase, so reading and writing need per-type overrides to
            // handle derived elements.
            get { return _list; }
            set { _list = value; }
        }
        private List<SettingsBase> _list = new List<SettingsBase>();
        
        /// <summary>
        /// Contains the full path and filename to a Settings.xml files.
        /// </summary>
        [XmlIgnore]
        public virtual string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        private string _fileName;

        /// <summary>
        /// Contains the product name
        /// </summary>
        [XmlAttribute]
        public string Product
        {
            get { return _product; }
            set { _product = value; }
        }
        private string _product;

        /// <summary>
        /// Contains the Settings version so backward compatibility can be maintained.
        /// </summary>
        [XmlAttribute]
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
        /// <summary>
        /// Written as an attribute so readers can tell the format apart. It is "2.0" unless a
        /// loaded file sets it.
        /// </summary>
        private string _version = "2.0";

        /// <summary>
        /// Default Constructor. Looks in appData for the Settings file.
        /// </summary>
        public SettingsCollection()
        {
            // The default location is the roaming ApplicationData folder of the current user.
            _fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                , "DordaTro", "Settings.xml");

            _list = new List<SettingsBase>();
            _product = "Shared Settings project.";
        }

        /// <summary>
        /// Constructor. Uses a filename instead of the default in appData folder.
        /// </summary>
        /// <param name="fileName"></param>
        public SettingsCollection(string fileName)
        {
            // The list comes from the field initializer. Product and Version keep their initial
            // values unless the file supplies them.
            _fileName = fileName;
            ReadSettingsFile(fileName);
        }

        /// <summary>
        /// Constructor to used if settings are deserialized in a specific manner
        /// </summary>
        /// <param name="settings"></param>
        public SettingsCollection(List<ISettings> settings)
        {
            // Every element must derive from SettingsBase, or Cast throws InvalidCastException
            // when ToList runs.
            _list = settings.Cast<SettingsBase>().ToList();
        }
        
        /// <summary>
        /// Write the <see cref="FileName"/> if no parameter is given. Creates the directory if needed. Option to write to another file path.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool WriteSettingsFile(string fileName = null)
        {
            try
            {
                if (fileName == null)
                {
                    fileName = FileName;
                }

                // GetParent throws for a root path, and the catch below handles it.
                if(!Directory.Exists(Directory.GetParent(fileName).ToString()))
                {
                    Directory.CreateDirectory(Directory.GetParent(fileName).ToString());
                }

                // Paths containing ".Bundle" are never written. The return value then only shows
                // whether a file already exists there.
                if(!fileName.Contains(".Bundle"))
                {
                    using (FileStream fs = File.Create(fileName))
                    {
                        using (StreamWriter sw = new StreamWriter(fs))
                        {
                            sw.Write(WriteSettings());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                return false;
            }
            // A failed write returns false above; otherwise this reports whether the file exists.
            return File.Exists(fileName);
        }

        /// <summary>
        /// Serializes all settings in the <see cref="CommandSettings"/> and returns a string.
        /// Include or Exclude the xml heading using removeXmlTag.
        /// </summary>
        /// <param name="removeXmlTag"></param>
        /// <returns></returns>
        public string WriteSettings(bool removeXmlTag = false)
        {
            var res = "";
            using (var sw = new StringWriter())
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // The empty prefix mapping stops the serializer from adding the xsi and xsd
                // namespace declarations.
                ns.Add("", "");
                SettingsBase[] settingsArray = CommandSettings.ToArray();
                XmlAttributes settingsAttributes = new XmlAttributes();
                // Each item is written as an element named after its runtime type's short name.
                // The reader uses that name to find the type again.
                foreach (SettingsBase sett in settingsArray)
                {
                    XmlElementAttribute element = new XmlElementAttribute();
                    element.ElementName = sett.GetType().Name;
                    element.Type = sett.GetType();
                    settingsAttributes.XmlElements.Add(element);
                }
                XmlAttributeOverrides extraAttrs = new XmlAttributeOverrides();
                extraAttrs.Add(typeof(SettingsCollection), "CommandSettings", settingsAttributes);
                XmlSerializer xmls = new XmlSerializer(typeof(SettingsCollection), extraAttrs, null, null, "");
                xmls.Serialize(sw, this, ns);
                res = sw.ToString();
            }
            if (removeXmlTag)
            {
                // Drops the declaration line and the line break after it.
                string[] lines = res.Split(Environment.NewLine.ToCharArray());
                string firstLine = lines[0];
                res = res.Remove(0, firstLine.Length + Environment.NewLine.Length);
            }
            return res;
        }

        /// <summary>
        /// Replace or add new settings
        /// </summary>
        /// <param name="settings"></param>
        public void ReplaceSettings(SettingsBase settings)
        {
            // True once an existing entry of the same type name has been replaced.
            bool newSettings = false;
            if (settings != null)
            {
                for (int i = 0; i < _list.Count; i++)
                {
                    // Matching uses the short type name, so at most one entry per type name is
                    // replaced. A replaced entry keeps its list position.
                    if (_list[i].GetType().Name == settings.GetType().Name)
                    {
                        _list[i] = settings;
                        newSettings = true;
                        break;
                    }
                }
                if (!newSettings)
                {
                     _list.Add(settings);
                     // Only a new entry triggers a re-sort. OrderBy is stable, so entries with
                     // equal OrderId keep their relative order.
                     _list = _list.OrderBy(x => x.OrderId).ToList();
                }
            }
        }

        /// <summary>
        /// Replaces settings in a collection.
        /// </summary>
        /// <param name="settingsArray"></param>
        public void ReplaceSettings(SettingsBase[] settingsArray)
        {
            // A null array throws here; null items inside it are skipped by the single-item
            // overload.
            foreach (SettingsBase settings in settingsArray)
            {
                ReplaceSettings(settings);
            }
        }

        #region Legacy Methodology
        /// <summary>
        /// Reads the data in the <see cref="FileName"/> from AppData to create Settings.
        /// Does nothing if the file doesn't exist.
        /// </summary>
        public void ReadSettingsFile()
        {
            if (File.Exists(FileName))
            {
                // The list is cleared only when the file exists; otherwise the current settings
                // stay.
                CommandSettings.Clear();

                using (StreamReader sr = new StreamReader(FileName))
                {
                    ReadSettings(sr.ReadToEnd());
                }
            }
        }

        /// <summary>
        /// Reads the data in the given <see cref="FileName"/>.
        /// </summary>
        public void ReadSettingsFile(string fileName)
        {
            _fileName = fileName;
            ReadSettingsFile();
        }

        /// <summary>
        /// Reads in a serialized Settings Collection and sets properties.
        /// </summary>
        /// <param name="settingsData"></param>
        public void ReadSettings(string settingsData)
        {
            // Two passes follow. The first maps element names to types for the overrides, and the
            // second deserializes with them.
            CommandSettings.Clear();
            XmlAttributeOverrides or = new XmlAttributeOverrides();
            using (StringReader trDoc = new StringReader(settingsData))
            {
                XDocument doc;
                try
                {
                    doc = XDocument.Load(trDoc);
                }
                catch (XmlException ex)
                {
                    MessageBox.Show(ex.Message + Environment.NewLine + "Please update the selected file and try again.", "Error importing settings file");
                    return;
                }
                var root = doc.Root;
                List<XName> names = root.Elements().Select(element => element.Name).ToList();
                XmlAttributes settingsAttributes = new XmlAttributes();
                for (int i = 0; i < names.Count; i++)
                {
                    XName name = names[i];
                    XmlElementAttribute element = new XmlElementAttribute();
                    Type stype = null;
                    string fullname = name.LocalName;
                    // The element name is treated as a type name in the Settings namespace.
                    // GetSettingsType also adds a default instance of each type it finds to the
                    // list.
                    stype = GetSettingsType("Settings." + fullname);

                    // Elements with no matching type get no override, so the serializer skips
                    // them.
                    if (stype != null)
                    {
                        element.ElementName = name.LocalName;
                        element.Type = stype;
                        if (element.Type != null)
                        {
                            settingsAttributes.XmlElements.Add(element);
                        }
                    }
                }
                or.Add(typeof(SettingsCollection), "CommandSettings", settingsAttributes);
            }
            using (StringReader trDoc = new StringReader(settingsData))
            {
                try
                {
                    // The overrides differ from call to call, so a new serializer is built each
                    // time.
                    XmlSerializer xmls = new XmlSerializer(typeof(SettingsCollection), or);
                    SettingsCollection settings = (SettingsCollection)xmls.Deserialize(trDoc);

                    // The deserialized list replaces the default instances added while resolving
                    // types.
                    CommandSettings = settings.CommandSettings;
                    // Sorted by OrderId through CompareTo, giving the editor's display order.
                    CommandSettings.Sort();
                    this.Product = settings.Product;
                }
                catch (Exception ex)
                {
                    // Only XML format errors are reported to the user. Other errors are swallowed,
                    // leaving the default instances from the first pass in the list.
                    if (ex.Message.Contains("There is an error in XML document"))
                    {
                        MessageBox.Show(ex.Message + Environment.NewLine + ex.InnerException.Message + Environment.NewLine + "Please update the selected file and try again.", "Error importing settings file");
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns the settings from the CommandSettings list by the settings type.
        /// </summary>
        /// <param name="settingsType"></param>
        /// <returns></returns>
        public SettingsBase GetSettingsByType(Type settingsType)
        {
            foreach (SettingsBase s in _list)
            {
                // The first entry whose short type name, or direct base type's short name, matches
                // is returned. A derived type therefore satisfies a request for its parent.
                if (s.GetType().Name == settingsType.Name)
                {
                    return s;
                }
                else if(s.GetType().BaseType.Name == settingsType.Name)
                {
                    return s;
                }
            }
            return null;
        }


        /// <summary>
        /// Helper method to derive the settings type when deserializing.
        /// </summary>
        /// <param name="settingsName"></param>
        /// <returns></returns>
        private Type GetSettingsType(string settingsName)
        {
            Type type = null;

            // Prefer exact full name first
            string fullname = settingsName;
            // Names are normalised to the Settings namespace before any lookup.
            if (!settingsName.StartsWith("Settings.")) fullname = "Settings." + fullname;

            // Fast-path: try Type.GetType with the fully qualified name (works for same assembly)
            type = Type.GetType(fullname);

            if (type == null)
            {
                // Search loaded assemblies safely
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try
                    {
                        // Try exact full name inside this assembly using GetType (no GetTypes() call)
                        Type t = a.GetType(fullname) ?? a.GetType(settingsName);

                        if (t == null)
                        {
                            // Fallback: resilient scan using GetTypes but guarding ReflectionTypeLoadException
                            Type[] types;
                            try
                            {
                                // GetTypes throws when some types fail to load; the partial list
                                // from the exception is used instead.
                                types = a.GetTypes();
                            }
                            catch (ReflectionTypeLoadException rtle)
                            {
                                // Filter out nulls from the exception
                                types = rtle.Types.Where(x => x != null).ToArray();
                            }

                            t = types.FirstOrDefault(x => x.Name == fullname);
                        }

                        // Only types assignable to SettingsBase are accepted, so a same-named
                        // unrelated type is ignored.
                        if (t != null && typeof(SettingsBase).IsAssignableFrom(t))
                        {
                            type = t;
                            break;
                        }
                    }
                    catch
                    {
                        // ignore assemblies that can't be enumerated or created
                        continue;
                    }
                }
            }

            if (type == null)
            {
                // As a further fallback, scan the types of all loaded assemblies for a matching settings type (last resort)
                try
                {
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        try
                        {
                            Type[] types;
                            try
                            {
                                types = a.GetTypes();
                            }
                            catch (ReflectionTypeLoadException rtle)
                            {
                                types = rtle.Types.Where(x => x != null).ToArray();
                            }

                            // Last resort: every loaded assembly is scanned for a name match that
                            // also derives from SettingsBase.
                            Type t = types.FirstOrDefault(x => x.Name == fullname && typeof(SettingsBase).IsAssignableFrom(x));
                            if (t != null)
                            {
                                type = t;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            if (type != null)
            {
                // Side effect: a default instance is appended to the list for every resolved type.
                _list.Add((SettingsBase)Activator.CreateInstance(type));
            }

            return type;
        }


        /// <summary>
        /// Allows Settings to be written in xml format directly.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The XML declaration is left out so the text can be embedded or stored directly.
            return WriteSettings(true);
        }

        /// <summary>
        /// Returns all types in the given assembly that derive from or implement T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static List<Type> FindAllDerivedTypes<T>(Assembly assembly)
        {
            var derivedType = typeof(T);
            // GetTypes can throw ReflectionTypeLoadException here, because nothing guards it.
            return assembly
                .GetTypes()
                .Where(t =>
                    t != derivedType &&
                    derivedType.IsAssignableFrom(t)
                    ).ToList();
        }
    }
}
