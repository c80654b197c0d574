using System;
using System.IO;
using System.Xml.Serialization;
using MELMEVEX_AppCoreResources.PackageData;

namespace MELMEVEX_AppCoreResources.Settings.AppSettings
{
    public static class Utilities
    {
        /// <summary>
        /// Reads a command list written as XML; returns null when the file cannot be read.
        /// </summary>
        public static Commands ReadFromFile(string path)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(Commands));
                using (var reader = new StreamReader(path))
                {
                    return (Commands)serializer.Deserialize(reader);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
