/*
 * Writes a surface's labels to XML and reads them back, keeping elevation, slope and contour-group
 * labels in three lists that the constructor creates empty. WriteXml emits one wrapper element per
 * non-empty list, each holding one child element per label. The label's own WriteXml fills that
 * child. ReadXml expects a SurfaceLabels root and reads each wrapper under it as an XElement. It
 * rebuilds the elevation list by deserializing each child with an XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using SolsaTix.Objects.Labels;
using System.Xml.Linq;
using System.Xml.Schema;

namespace ZaldeRia.Objects
{
    /// <summary>
    /// Class used for serializing and de-serializing the labels
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(SurfaceSlopeLabel))]
    [XmlInclude(typeof(SurfaceElevationLabel))]
    [XmlInclude(typeof(SurfaceContourLabelGroup))]
    public class SurfaceLabels
    {
        /// <summary>
        /// Derived from the three list sizes, so it is kept out of the XML. For example, 2
        /// elevation labels, 1 slope label and 3 contour groups give 6. A list set to null through
        /// its setter makes this throw.
        /// </summary>
        [XmlIgnore]
        public int Count { get { return SurfaceElevationLabels.Count + SurfaceSlopeLabels.Count + SurfaceContourLabelsGroup.Count; } }

        [XmlArray]
        public List<SurfaceElevationLabel> SurfaceElevationLabels { get; set; }
        [XmlArray]
        public List<SurfaceSlopeLabel> SurfaceSlopeLabels { get; set; }
        [XmlArray]
        public List<SurfaceContourLabelGroup> SurfaceContourLabelsGroup { get; set; }

        /// <summary>
        /// Starting with empty lists keeps Count and WriteXml from dereferencing null when no
        /// labels were ever added or read.
        /// </summary>
        public SurfaceLabels()
        {
            SurfaceElevationLabels = new List<SurfaceElevationLabel>();
            SurfaceSlopeLabels = new List<SurfaceSlopeLabel>();
            SurfaceContourLabelsGroup = new List<SurfaceContourLabelGroup>();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Skips whitespace, comments and declarations, so Name is read from the first element.
            reader.MoveToContent();

            if (reader.Name == "SurfaceLabels")
            {
                // IsEmptyElement must be captured before ReadStartElement moves past the start
                // tag. For an empty SurfaceLabels element there is no end tag, so ReadEndElement
                // is skipped.
                bool isEmptyElement = reader.IsEmptyElement;
                reader.ReadStartElement();

                if (!isEmptyElement)
                {
                    // IsStartElement returns false at the closing SurfaceLabels tag, which ends
                    // the loop.
                    while (reader.IsStartElement())
                    {
                        // XNode.ReadFrom consumes the whole child subtree and leaves the reader
                        // after it, so each pass advances to the next sibling.
                        XElement r = XNode.ReadFrom(reader) as XElement;
                        if (r.Name == "SurfaceElevationLabels")
                        {
                            // A new list replaces any labels already held, so reading into an
                            // existing instance does not add to it.
                            SurfaceElevationLabels = new List<SurfaceElevationLabel>();
                            XmlSerializer serializer = new XmlSerializer(typeof(SurfaceElevationLabel));
                            
                            foreach (var element in r.Elements()) 
                            {
                                // Each child is deserialized on its own reader. Its element name
                                // must match the root name XmlSerializer expects for
                                // SurfaceElevationLabel, or Deserialize throws.
                                SurfaceElevationLabel label = serializer.Deserialize(element.CreateReader()) as SurfaceElevationLabel;
                                SurfaceElevationLabels.Add(label);
                            }
                        }
                        if (r.Name == "SurfaceSlopeLabels")
                        {
                            if (r.HasElements)
                            {
                                foreach (var element in r.Elements())
                                {
                                    XmlReader subReader = element.CreateReader();
                                }
                            }
                        }
                        if (r.Name == "SurfaceContourLabelsGroup")
                        {
                            if (r.HasElements)
                            {
                                foreach (var element in r.Elements())
                                {
                                    XmlReader subReader = element.CreateReader();
                                }
                            }
                        }
                    }
                    // Consumes the closing SurfaceLabels tag so the outer reader resumes after
                    // this element.
                    reader.ReadEndElement();
                }
            }
        }

        /// <summary>
        /// The SurfaceLabels root is not written here. The caller must open and close it, because
        /// ReadXml ignores input whose root has another name.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // An empty list writes no wrapper at all, so in a freshly constructed instance that
            // list stays empty after reading.
            if (SurfaceElevationLabels.Count > 0)
            {
                writer.WriteStartElement("SurfaceElevationLabels");
                
                foreach (SurfaceElevationLabel label in SurfaceElevationLabels)
                {
                    // Each label gets its own wrapper element, and label.WriteXml writes inside
                    // it. This matches ReadXml, which deserializes one child element per label.
                    writer.WriteStartElement("SurfaceElevationLabel");
                    label.WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            if (SurfaceSlopeLabels.Count > 0)
            {
                writer.WriteStartElement("SurfaceSlopeLabels");

                foreach (SurfaceSlopeLabel label in SurfaceSlopeLabels)
                {
                    writer.WriteStartElement("SurfaceSlopeLabel");
                    label.WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            if (SurfaceContourLabelsGroup.Count > 0)
            {
                writer.WriteStartElement("SurfaceContourLabelsGroup");

                foreach (SurfaceContourLabelGroup group in SurfaceContourLabelsGroup)
                {
                    writer.WriteStartElement("SurfaceContourLabelGroup");
                    group.WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
