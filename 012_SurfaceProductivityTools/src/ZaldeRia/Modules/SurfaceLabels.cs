/*
 * Saves surface label data to files and reads it back. The plain-text writer puts a header line
 * first, then one line for each array item's string form. The XML pair writes a SurfaceLabels
 * object with no namespace declarations and reads one back with the elevation, slope and contour
 * group label classes registered. XML errors are caught and logged to the application logger and
 * the console, so callers rely on the boolean result or the returned object.
 */
#region Imports

using System;
using System.IO;
using System.Xml.Serialization;

using MELMEVEX_AppCoreResources.Core;

using MELMEVEX_Logger;

using LorroRen.Interfaces;

using SolsaTix.Objects.Labels;

using ZaldeRia.Objects;

using CalviVex.Modules;

#endregion

namespace ZaldeRia.Modules
{
    internal static class SurfaceLabels
    {
        #region Methods - WriteLabelFile - Array

        internal static void WriteLabelFile(string path, Array labelList, string headerText)
        {
            // FileMode.Create truncates any existing file, so the file holds only the text this
            // call writes.
            FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
            StreamWriter streamWriter = new StreamWriter(fileStream);

            streamWriter.BaseStream.Seek(0, SeekOrigin.End);
            // The header ends in a newline, so each item below starts on its own line.
            streamWriter.Write(headerText + Environment.NewLine);

            foreach (object item in labelList)
            {
                streamWriter.WriteLine(item.ToString());
            }

            // Closing the writer flushes its buffered text and releases the file.
            streamWriter.Close();
        }

        #endregion

        #region Methods - WriteLabelFile

        /// <summary>
        ///     Writes the label file
        /// </summary>
        /// <param name="path">The file path</param>
        /// <param name="labelList">The label list object</param>
        /// <returns>True if successfully written, else false</returns>
        internal static bool WriteLabelFile(string path, Objects.SurfaceLabels labelList)
        {
            // Stays false unless serialization finishes, so a relative path or an unwritable
            // directory returns false without opening the file.
            bool Output = false;
            if (Path.IsPathRooted(path))
                if (Utility.IsDirectoryWritable(path))
                    using (StreamWriter streamWriter = new StreamWriter(path, false))
                    {
                        try
                        {
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Objects.SurfaceLabels));
                            XmlSerializerNamespaces xmlNamespace = new XmlSerializerNamespaces();
                            // An empty prefix mapped to an empty namespace keeps the serializer
                            // from adding its default namespace attributes to the root element.
                            xmlNamespace.Add(string.Empty, string.Empty);
                            xmlSerializer.Serialize(streamWriter, labelList, xmlNamespace);
                            Output = true;
                        }
                        catch (Exception ex)
                        {
                            Globals.Application.Logger.Current.Add(new LogData(ex.InnerException.ToString()));
                            Console.WriteLine(ex.Message);
                            Console.WriteLine(ex.InnerException);
                        }
                    }
            return Output;
        }

        #endregion

        #region Methods - ReadLabelFile

        /// <summary>
        ///     Reads the label file
        /// </summary>
        /// <param name="path">The file path</param>
        /// <returns>The label list read from the file</returns>
        internal static Objects.SurfaceLabels ReadLabelFile(string path)
        {
            // If deserialization fails, this empty object is returned instead.
            Objects.SurfaceLabels Output = new Objects.SurfaceLabels();
            // Opening the reader sits outside the try, so a missing or unreadable file raises its
            // exception to the caller.
            using (StreamReader streamReader = new StreamReader(path))
            {
                try
                {
                    // The extra types let the serializer read elements stored as these label
                    // classes.
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(Objects.SurfaceLabels), new Type[]
                    {
                        typeof(SurfaceElevationLabel),
                        typeof(SurfaceSlopeLabel),
                        typeof(SurfaceContourLabelGroup)
                    });

                    Output = xmlSerializer.Deserialize(streamReader) as Objects.SurfaceLabels;
                }
                catch (Exception ex)
                {
                    Globals.Application.Logger.Current.Add(new LogData(ex.InnerException.ToString()));
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.InnerException);
                }
            }
            return Output;
        }

        #endregion
    }
}
