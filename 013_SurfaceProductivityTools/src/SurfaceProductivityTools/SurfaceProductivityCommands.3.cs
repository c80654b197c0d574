/*
 * Lets the user pick an XML file, deserializes it into an ExtFeatureLineOffsetsCollection and
 * installs it as the shared collection in CysaVia.StylesCollections. It then compares the counts
 * before and after to report the result. The import replaces the whole collection rather than
 * merging into it, so the reported number is only the growth in count. Any failure while reading
 * or deserializing is logged and written to the console, and the command then ends without another
 * message.
 */
using System;

using System.IO;

using System.Windows.Forms;
using SolsaTix.Classes;
using MELMEVEX_Logger;
using LorroRen.Interfaces;
using CalviVex.Modules;
using CalviVex.Localization;
using System.Xml.Serialization;
using System.Xml;
using SynoDor.Styles.StyleCollections;



namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands
    {
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_ImportExtendStepOffStyles")]
        public static void ImportExtendStepOffStylesCommand()
        {
            // The command stops at once without a license, before any dialog is shown.
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = UIStrings.WindowTitleSelectExportedLabelsFile;
            openFileDialog.InitialDirectory = Path.GetDirectoryName(AutoCAD.Active.Document.Name);
            openFileDialog.Filter = UIStrings.FileSelectionFilterXMLFiles;
            // FilterIndex is one-based, so this preselects the second pattern pair in the
            // localized filter string.
            openFileDialog.FilterIndex = 2;
            openFileDialog.RestoreDirectory = true;
            // When the drawing's folder already holds a file with the default export name, that
            // file is preselected.
            if (File.Exists(Path.Combine(openFileDialog.InitialDirectory, "ExportFLExtendedOffsets.xml")))
                openFileDialog.FileName = Path.Combine(openFileDialog.InitialDirectory, "ExportFLExtendedOffsets.xml");

         
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                using (var oReader = new StreamReader(openFileDialog.FileName))
                {
                    AutoCAD.Active.WriteMessage($"{Environment.NewLine}Importing Extended Feature Line Offset Styles.");
                    try
                    {
                        // The count is read before the swap because the assignment below replaces
                        // the collection object itself.
                        int count = CysaVia.StylesCollections.ExtendedFeatureLineOffsetsCollection.Count;
                        XmlSerializer deserializer = new XmlSerializer(typeof(ExtFeatureLineOffsetsCollection));
                        // DTDs are prohibited and no resolver is set, so the file cannot pull in
                        // external entities while it is read.
                        XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        using (XmlReader xmlReader = XmlReader.Create(oReader, readerSettings))
                            CysaVia.StylesCollections.ExtendedFeatureLineOffsetsCollection = deserializer.Deserialize(xmlReader) as ExtFeatureLineOffsetsCollection;

                        int countAfter = CysaVia.StylesCollections.ExtendedFeatureLineOffsetsCollection.Count;
                        // Example: 10 styles before and 14 after prints Imported 4. An equal or
                        // smaller count afterward, as when the file holds fewer styles than were
                        // loaded, prints the no-new message.
                        if (countAfter > count)
                            AutoCAD.Active.WriteMessage($"{Environment.NewLine}Imported {countAfter - count} styles.");
                        else
                            AutoCAD.Active.WriteMessage($"{Environment.NewLine}No new offset styles were imported.");
                        
                    }

                    catch (Exception ex)
                    {
                        // This logs the inner exception when there is one, and otherwise the
                        // exception itself, such as one raised by a null collection.
                        Globals.Application.Logger.Current.Add(new LogData((ex.InnerException ?? ex).ToString()));
                        Console.WriteLine(ex.Message);
                        Console.WriteLine(ex.InnerException);
                    }
                }
            }
        }
    }
}
