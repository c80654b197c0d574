/*
 * Writes surface labels to disk and reads them back. One overload writes a header line followed by
 * each array element's text on its own line. The other pair serializes a labels object to XML and
 * deserializes it, logging any serializer exception and returning a fallback result instead of
 * throwing.
 */
using MELMEVEX_Logger;
using SolsaTix.Objects.Labels;
using CalviVex.Modules;
using System;
using System.IO;
using System.Xml.Serialization;
using CORE = MELMEVEX_AppCoreResources.Core.Utility;

namespace ZaldeRia.Modules
{

    internal static class SurfaceLabels
    {

        internal static void WriteLabelFile(string path, Array labelList, string headerText)
        {
            // FileMode.Create replaces any existing file at the path, so the output starts empty.
            var fileStream = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write));
            fileStream.BaseStream.Seek(0, SeekOrigin.End);
            // The header goes first, then one line per element using that element's ToString.
            fileStream.Write(headerText + Environment.NewLine);
            foreach (var l in labelList)
            {
                fileStream.WriteLine(l.ToString());
            }
            fileStream.Close();
        }

        internal static bool WriteLabelFile(string path, Objects.SurfaceLabels labelList)
        {
            bool ret = false;
            // When the path is relative or the writability check fails, nothing is written and
            // false is returned.
            if (Path.IsPathRooted(path) && CORE.IsDirectoryWritable(path))
            {
                using (StreamWriter fileLblWriter = new StreamWriter(path, false))
                {
                    try
                    {
                        // Listing the three label types lets the serializer handle them as derived
                        // items; the reader uses the same list so files round-trip.
                        XmlSerializer writer = new XmlSerializer(typeof(Objects.SurfaceLabels), new[] { typeof(SurfaceElevationLabel), typeof(SurfaceSlopeLabel), typeof(SurfaceContourLabelGroup) });

                        var namespaces = new XmlSerializerNamespaces();
                        // Mapping the empty prefix to the empty namespace keeps the default xsi
                        // and xsd declarations off the root element.
                        namespaces.Add(string.Empty, string.Empty);

                        writer.Serialize(fileLblWriter, labelList, namespaces);
                        ret = true;
                    }
                    catch (Exception exx)
                    {
                        // XmlSerializer usually wraps the real cause in an
                        // InvalidOperationException, so the inner exception is logged when
                        // present.
                        Globals.Application.Logger.Current.Add(new LogData((exx.InnerException ?? exx).ToString()));
                        Console.WriteLine(exx.Message);
                        Console.WriteLine(exx.InnerException);
                    }
                }
            }
            return ret;
        }

        internal static Objects.SurfaceLabels ReadLabelFile(string path)
        {
            // If deserialization throws, this empty instance is returned; a missing file still
            // throws from the reader below, outside the try.
            Objects.SurfaceLabels ret = new Objects.SurfaceLabels();
            using (StreamReader fileStreamReader = new StreamReader(path))
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Objects.SurfaceLabels), new[] { typeof(SurfaceElevationLabel), typeof(SurfaceSlopeLabel), typeof(SurfaceContourLabelGroup) });
                    ret = serializer.Deserialize(fileStreamReader) as Objects.SurfaceLabels;
                }
                catch (Exception exx)
                {
                    Globals.Application.Logger.Current.Add(new LogData((exx.InnerException ?? exx).ToString()));
                    Console.WriteLine(exx.Message);
                    Console.WriteLine(exx.InnerException);
                }
            }
            return ret;
        }
    }
}
