/*
 * Writes a settings collection with two command settings to a new temporary path, then reads the
 * file back as plain XML. The expected layout is a Settings root that carries the product, one
 * element per settings object named by its type, and each property as a child element holding its
 * text.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Settings;
using Xunit;

namespace SurfaceProductivityTools.Tests
{
    // SettingsCollection.ReadSettings names WPF's MessageBox, which Mono cannot load, so the file is
    // read back here as the XML the collection wrote.
    public class SettingsCollectionTests
    {
        [Fact]
        public void SettingsFileHoldsEachSettingsUnderItsTypeName()
        {
            // The GUID folder is not created here, so reading the file below depends on the write
            // producing it.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Settings.xml");
            var written = new SettingsCollection { FileName = file, Product = "Spt" };
            written.CommandSettings.Add(new SettingsGeneral { CurrentTab = 3, Logger = true });
            written.CommandSettings.Add(new SettingsTraceProfileSection());

            Assert.True(written.WriteSettingsFile());

            var root = XDocument.Parse(File.ReadAllText(file)).Root;
            Assert.Equal("Settings", root.Name.LocalName);
            Assert.Equal("Spt", (string)root.Attribute("Product"));
            var general = root.Elements("SettingsGeneral").Single();
            // Values are compared as XML text: the integer is written as 3 and the bool in lower
            // case.
            Assert.Equal("3", (string)general.Element("CurrentTab"));
            Assert.Equal("true", (string)general.Element("Logger"));
            Assert.Single(root.Elements("SettingsTraceProfileSection"));
        }
    }
}
