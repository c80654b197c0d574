/*
 * Describes a feature line step offset style: a named list of offset steps with an ID. Each step
 * has a source line choice, a distance, an elevation control mode and factor, and optional style,
 * site and layer names. The style moves in three forms. As XML, the collection writes an
 * ExtendedFeatureLineOffsetDefinition element and hands each Offset element to the step class. As
 * an AutoCAD Xrecord, it holds ID=, Name=, Desc= and Offsets= strings. As a key/value list, its
 * Offsets text uses the same bracketed encoding. The command settings class keeps the selected
 * style, which it finds by name in StylesCollections.ExtendedFeatureLineOffsetsCollection.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Globalization;
using CysaVia;
using Settings.Enums;
using static CalviVex.Modules.Globals;
using Autodesk.AutoCAD.DatabaseServices;
namespace Settings
{
    /// <summary>
	/// Settings_FL_StepOffsetExtended_Offset
	/// </summary>
    [Serializable()]
    public class FLStepOffsetExtended_Offset : IEquatable<FLStepOffsetExtended_Offset>, IXmlSerializable
    {
        public FLStepOffsetSourceType SourceFeatureLine { get; set; }
        public FLStepOffsetElevationControlType ElevationControl { get; set; }
        public string Style { get; set; }
        public string Site { get; set; }
        public string Layer { get; set; }
        /// <summary>
        /// Distance and factor start at 1.0. ReadXml keeps these values when the matching attribute
        /// is absent.
        /// </summary>
        public double OffsetDistance { get; set; } = 1.0;
        public double ElevationFactor { get; set; } = 1.0;
        /// <summary>
        /// Constructor
        /// </summary>
        public FLStepOffsetExtended_Offset()
        {
        }        
        /// <summary>
        /// Checks to see if this object is the same
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(FLStepOffsetExtended_Offset other)
        {
            // Doubles are compared exactly. A distance of 1.23456 is written to XML as "1.2346"
            // and read back as 1.2346, so the reloaded step no longer equals the original.
            if (this.SourceFeatureLine == other.SourceFeatureLine &&
                this.ElevationControl == other.ElevationControl &&
                this.ElevationFactor == other.ElevationFactor &&
                this.OffsetDistance == other.OffsetDistance &&
                this.Site == other.Site &&
                this.Style == other.Style &&
                this.Layer == other.Layer)
            { return true; }
            return false;
        }        
        #region ExtendedFeatureLineOffsetDefinition code

        /// <summary>
        /// Returns null, which IXmlSerializable allows.
        /// </summary>
        public virtual XmlSchema GetSchema()
        {
            return (null);
        }
        /// <summary>
        /// Read the Xml file
        /// <para>Source,Distance,Control,ElevFactor,Style,Site,Layer</para>
        /// </summary>
        /// <param name="reader"></param>
        public virtual void ReadXml(XmlReader reader)
        {
            // Only an element named "Offset" is read. Any other element leaves every property as
            // it was.
            reader.MoveToContent();
            if (reader.Name == "Offset")
            {
                // ReadFrom consumes the whole element, so the reader ends up after it.
                XElement node = XNode.ReadFrom(reader) as XElement;
                XAttribute sourceAttribute = node.Attribute("Source");
                XAttribute distanceAttribute = node.Attribute("Distance");
                XAttribute controlAttribute = node.Attribute("Control");
                XAttribute elevFactorAttribute = node.Attribute("ElevFactor");
                XAttribute styleAttribute = node.Attribute("Style");
                XAttribute siteAttribute = node.Attribute("Site");
                XAttribute layerAttribute = node.Attribute("Layer");
                // A missing attribute keeps the current value. Enum.Parse throws on an unknown
                // name.
                if (sourceAttribute != null)
                { this.SourceFeatureLine = (FLStepOffsetSourceType)Enum.Parse(typeof(FLStepOffsetSourceType), sourceAttribute.Value); }
                if (distanceAttribute != null)
                { this.OffsetDistance = double.Parse(distanceAttribute.Value); }
                if (controlAttribute != null)
                { this.ElevationControl = (FLStepOffsetElevationControlType)Enum.Parse(typeof(FLStepOffsetElevationControlType), controlAttribute.Value); }
                if (elevFactorAttribute != null)
                { this.ElevationFactor = double.Parse(elevFactorAttribute.Value); }
                if (styleAttribute != null)
                { this.Style = styleAttribute.Value; }
                if (siteAttribute != null)
                { this.Site = siteAttribute.Value; }
                if (layerAttribute != null)
                { this.Layer = layerAttribute.Value; }
            }
        }
        /// <summary>
        /// Write the Xml file
        /// <para>Source,Distance,Control,ElevFactor,Style,Site,Layer</para>
        /// </summary>
        /// <param name="writer"></param>
        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Offset");
            writer.WriteAttributeString("Source", this.SourceFeatureLine.ToString());

            // The format "#0.0000" keeps at least one integer digit and four decimals. For
            // example, 0.5 becomes "0.5000" and 12.34567 becomes "12.3457".
            writer.WriteAttributeString("Distance", this.OffsetDistance.ToString("#0.0000"));

            writer.WriteAttributeString("Control", this.ElevationControl.ToString());

            writer.WriteAttributeString("ElevFactor", this.ElevationFactor.ToString("#0.0000"));

            // Style, Site and Layer are left out when they are null or empty. Reading the element
            // back then leaves them at their current values.
            if (!string.IsNullOrEmpty(this.Style))
            { writer.WriteAttributeString("Style", this.Style); }
            if (!string.IsNullOrEmpty(this.Site))
            { writer.WriteAttributeString("Site", this.Site); }
            if (!string.IsNullOrEmpty(this.Layer))
            { writer.WriteAttributeString("Layer", this.Layer); }
            writer.WriteEndElement();
        }
        #endregion
    }

    /// <summary>
    /// Feature Line Step Offset Settings
    /// </summary>
    [Serializable()]
    public class FLStepOffsetExtended_Offsets : CysaVia.CollectibleBase, IEquatable<FLStepOffsetExtended_Offsets>
    {
        /// <summary>
        /// Offsets
        /// </summary>
        public List<FLStepOffsetExtended_Offset> Offsets { get; set; }
        /// <summary>
        /// Inititalize
        /// </summary>
        public FLStepOffsetExtended_Offsets()
        {
            // Both constructors set the same parent key before anything else.
            _collectiblesParentKey = "Melmevex_ExtendedFLOffsets";
            Offsets = new List<FLStepOffsetExtended_Offset>();
            OnModified();
        }
        /// <summary>
        /// Dataset collection
        /// </summary>
        /// <param name="data"></param>
        public FLStepOffsetExtended_Offsets(List<KeyValuePair<string, object>> data)
        {
            _collectiblesParentKey = "Melmevex_ExtendedFLOffsets";
            // With null data only the parent key is set, and Offsets is never assigned here.
            if (data != null)
            {
                Offsets = new List<FLStepOffsetExtended_Offset>();
                try
                {
                    // A missing Name, ID or Offsets entry makes First throw. The empty catch then
                    // leaves a partly filled object, with the offsets read so far.
                    Name = (string)data.Where(s => s.Key == "Name").First().Value;
                    ID = long.Parse((string)data.Where(s => s.Key == "ID").First().Value);
                    // FirstOrDefault yields a default pair when there is no Desc entry. Its Value
                    // is null, so Description becomes null without throwing.
                    Description = (string)data.Where(s => s.Key == "Desc").FirstOrDefault().Value;
                    string offsets = (string)data.Where(s => s.Key == "Offsets").First().Value;
                    if (offsets.Length > 0)
                    {
                        // For example, "{(Selected,1.5,Slope,0.02,Standard,,0)}" trims to
                        // "{(Selected,…,0)" and then splits into "{" and
                        // "Selected,1.5,Slope,0.02,Standard,,0)".
                        string[] labelParams = offsets.TrimEnd('}').Split('(');
                        if (labelParams.Length > 0)
                        {
                            foreach (var item in labelParams)
                            {
                                string[] offsetParams = item.TrimEnd(')').Split(',');
                                var offset = new FLStepOffsetExtended_Offset();
                                // The leading "{" fragment has a single field and is skipped here.
                                // A fragment with two to six fields throws on indexing, which ends
                                // the parse through the catch.
                                if (offsetParams.Length > 1)
                                {
                                    // Any source text other than "Selected" maps to Previous.
                                    if (offsetParams[0] == FLStepOffsetSourceType.Selected.ToString())
                                    { offset.SourceFeatureLine = FLStepOffsetSourceType.Selected; }
                                    else
                                    { offset.SourceFeatureLine = FLStepOffsetSourceType.Previous; }

                                    offset.OffsetDistance = double.Parse(offsetParams[1], CultureInfo.InvariantCulture);
                                    // Text that matches none of the three names leaves
                                    // ElevationControl at its default value.
                                    if (offsetParams[2] == FLStepOffsetElevationControlType.Slope.ToString())
                                    { offset.ElevationControl = FLStepOffsetElevationControlType.Slope; }
                                    else if (offsetParams[2] == FLStepOffsetElevationControlType.ElevationDifference.ToString())
                                    { offset.ElevationControl = FLStepOffsetElevationControlType.ElevationDifference; }
                                    else if (offsetParams[2] == FLStepOffsetElevationControlType.Grade.ToString())
                                    { offset.ElevationControl = FLStepOffsetElevationControlType.Grade; }
                                    
                                    offset.ElevationFactor = double.Parse(offsetParams[3], CultureInfo.InvariantCulture);
                                    offset.Style = offsetParams[4];
                                    offset.Site = offsetParams[5];
                                    offset.Layer = offsetParams[6];
                                    Offsets.Add(offset);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                { }
            }
        }
        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public FLStepOffsetExtended_Offsets Clone()
        {
            // MemberwiseClone is shallow. The clone shares the same Offsets list, so adding or
            // changing a step through one copy shows in the other.
            return (FLStepOffsetExtended_Offsets)this.MemberwiseClone();
        }
        /// <summary>
        /// Checks to see if this object is the same
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(FLStepOffsetExtended_Offsets other)
        {
            // The non-short-circuit & evaluates all three tests. Description is not compared, and
            // steps are compared in order.
            if (this.Name == other.Name &
                this.ID == other.ID &
                this.Offsets.Count == other.Offsets.Count)
            {
                for (int i = 0; i < this.Offsets.Count; i++)
                {
                    if (!this.Offsets[i].Equals(other.Offsets[i]))
                    { return false; }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gets the current settings as Xrecord
        /// </summary>
        /// <param name="parentDictionary"></param>
        /// <returns></returns>
        public override object ToXRecord(object parentDictionary = null)
        {
            // Ignores parentDictionary and converts through the implicit Xrecord operator.
            return (Xrecord)this;
        }
        /// <summary>
        /// Xrecord
        /// </summary>
        /// <param name="label"></param>
        public static implicit operator Xrecord(FLStepOffsetExtended_Offsets label)
        {
            Xrecord xrecord = new Xrecord();
            ResultBuffer rb = new ResultBuffer();
            // ID and Name are always written. Desc is written only when it is not empty.
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ID=" + label.ID.ToString()));
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Name=" + label.Name));
            if (!string.IsNullOrEmpty(label.Description))
            { rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Desc=" + label.Description)); }

            // Each offset becomes "(Source,Distance,Control,Factor,Style,Site,Layer)" inside
            // braces. For example: {(Selected,1.5,Slope,0.02,Standard,,0)}. Numbers are written
            // invariant, so a decimal comma never splits a field.
            string offsets = "{";
            // A null or empty Offsets list gives "Offsets={}".
            if (label.Offsets != null)
            {
                foreach (var item in label.Offsets)
                {
                    offsets += "(" + item.SourceFeatureLine.ToString() + ",";
                    offsets += item.OffsetDistance.ToString(CultureInfo.InvariantCulture) + ",";
                    offsets += item.ElevationControl.ToString() + ",";
                    offsets += item.ElevationFactor.ToString(CultureInfo.InvariantCulture) + ",";
                    offsets += item.Style + ",";
                    offsets += item.Site + ",";
                    offsets += item.Layer + ")";
                }
            }
            offsets += "}";
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Offsets=" + offsets));

            xrecord.Data = rb;
            return xrecord;
        }
        /// <summary>
        /// FeatureLineLabelOffsets
        /// </summary>
        /// <param name="data"></param>
        public static explicit operator FLStepOffsetExtended_Offsets(Xrecord data)
        {
            // A null Xrecord gives null. Otherwise a fresh object is filled from whichever
            // prefixed strings are present.
            FLStepOffsetExtended_Offsets settings = null;
            if (data != null)
            {
                settings = new FLStepOffsetExtended_Offsets();
                var ol = data.Data;
                var enumerator = ol.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    TypedValue value = enumerator.Current;
                    if (value.Value.ToString().StartsWith("ID="))
                    { settings.ID = long.Parse(value.Value.ToString().Substring("ID=".Length)); }
                    if (value.Value.ToString().StartsWith("Name="))
                    { settings.Name = value.Value.ToString().Substring("Name=".Length); }
                    if (value.Value.ToString().StartsWith("Desc="))
                    { settings.Description = value.Value.ToString().Substring("Desc=".Length); }

                    // The prefix is checked without "=", because the full value still begins with
                    // "Offsets={".
                    if (value.Value.ToString().StartsWith("Offsets"))
                    {
                        // For example, "Offsets={(Previous,2,Grade,0.5,,,0)}" splits into
                        // "Offsets={" and "Previous,2,Grade,0.5,,,0)". The loop starts at 1 to
                        // skip that first fragment.
                        string[] offsets = value.Value.ToString().TrimEnd('}').Split('(');
                        for (int i0 = 1; i0 < offsets.Length; i0++)
                        {
                            string[] offsetParams = offsets[i0].TrimEnd(')').Split(',');
                            var offset = new FLStepOffsetExtended_Offset();
                            // Unlike the key/value constructor, the enum names are parsed strictly
                            // here and nothing catches a failure. An unknown name or a fragment
                            // with fewer than seven fields throws out of the operator.
                            offset.SourceFeatureLine = (FLStepOffsetSourceType)Enum.Parse(typeof(FLStepOffsetSourceType), offsetParams[0]);
                            offset.OffsetDistance = double.Parse(offsetParams[1], CultureInfo.InvariantCulture);
                            offset.ElevationControl = (FLStepOffsetElevationControlType)Enum.Parse(typeof(FLStepOffsetElevationControlType), offsetParams[2]);
                            offset.ElevationFactor = double.Parse(offsetParams[3], CultureInfo.InvariantCulture);
                            offset.Style = offsetParams[4];
                            offset.Site = offsetParams[5];
                            offset.Layer = offsetParams[6];
                            settings.Offsets.Add(offset);
                        }
                    }
                }
            }

            return settings;
        }
        #region IXmlSerializable code
        /// <summary>
        /// Reads Style Data XML. Implements IXmlSerializable
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadXml(XmlReader reader)
        {
            // ID is not stored in the XML and is set from the current ticks instead. Each load
            // therefore gets a new ID, and a loaded copy never equals its source under Equals.
            ID = DateTime.Now.Ticks;
            reader.MoveToContent();
            if (reader.Name == "ExtendedFeatureLineOffsetDefinition")
            {
                XElement node = XNode.ReadFrom(reader) as XElement;
                if (node != null)
                {
                    XAttribute nameAttribute = node.Attribute("Name");
                    XAttribute descriptionAttribute = node.Attribute("Desc");
                    // A Name attribute is required, since its value is read without a null check.
                    Name = nameAttribute.Value;
                    if (descriptionAttribute != null)
                    { Description = descriptionAttribute.Value; }

                    // Offsets is always replaced by a new list. A missing Offsets element gives an
                    // empty list.
                    List<FLStepOffsetExtended_Offset> offsets = new List<FLStepOffsetExtended_Offset>();
                    XElement offsetsElement = node.Element("Offsets");
                    if (offsetsElement != null)
                    {
                        foreach (XElement element in offsetsElement.Elements("Offset"))
                        {
                            FLStepOffsetExtended_Offset offset = new FLStepOffsetExtended_Offset();
                            // Each Offset element gets its own reader, so the step's ReadXml sees
                            // that element as its content.
                            using (XmlReader elementReader = element.CreateReader())
                            { offset.ReadXml(elementReader); }
                            offsets.Add(offset);
                        }
                    }
                    Offsets = offsets;
                }
            }
        }
        /// <summary>
        /// Writes Style Data XML. Implements IXmlSerializable
        /// </summary>
        /// <param name="writer"></param>
        public override void WriteXml(XmlWriter writer)
        {
            // Writes Name, an optional Desc, then an Offsets wrapper with one element per step. ID
            // is not written, and Offsets must not be null.
            writer.WriteStartElement("ExtendedFeatureLineOffsetDefinition");
            writer.WriteAttributeString("Name", Name);
            if (!String.IsNullOrEmpty(Description))
            { writer.WriteAttributeString("Desc", Description); }
            writer.WriteStartElement("Offsets");
            foreach (FLStepOffsetExtended_Offset item in Offsets)
            {
                item.WriteXml(writer);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        #endregion
    }

    /// <summary>
    /// Used for Extended Feature Line Step Offset command
    /// </summary>
    public class SettingsFLStepOffsetExtended : SettingsBase
    {
        /// <summary>
        /// Not serialized; only CurrentStyleName is stored. Setting the name while deserializing
        /// resolves it back to a style object through the collection.
        /// </summary>
        [XmlIgnore]
        public FLStepOffsetExtended_Offsets CurrentStyle;
        /// <summary>
        /// Returns an empty string when no style is selected.
        /// </summary>
        public string CurrentStyleName
        {
            get
            {
                if (CurrentStyle != null)
                { return CurrentStyle.Name; }
                return "";
            }
            // Selects the stored style of that name; a name no stored style has is ignored.
            set
            {
                if (StylesCollections.ExtendedFeatureLineOffsetsCollection.Contains(value))
                { CurrentStyle = StylesCollections.ExtendedFeatureLineOffsetsCollection[value] as FLStepOffsetExtended_Offsets; }
            }
        }
        private int _orderId = 1;
        [XmlIgnore]
        public override string CommandName
        {
            get { return CalviVex.Localization.UIStrings.WindowTitleExtendedFlStepOffset; }
        }
        [XmlIgnore]
        public override bool DisplayOnSettings
        {
            get { return true; }
        }
        [XmlIgnore]
        public override string CommandIconName
        {
            get { return "Resources/Cmd_ExtendedStepOffset_256x256.png"; }
        }
        [XmlIgnore]
        public override string CommandActiveIconPath
        {
            get { return "Resources/Cmd_ExtendedStepOffset_Hover_256x256.png"; }
        }
        [XmlIgnore]
        public override string CommandInactiveIconPath
        {
            get { return "Resources/Cmd_ExtendedStepOffset_256x256.png"; }
        }
        [XmlIgnore]
        public override string ViewModelPath
        {
            get { return "BridaLor.ViewModels.VmFLStepOffsetExtended"; }
        }
        [XmlIgnore]
        public override string ViewPath
        {
            get { return "BridaLor.Views.ucFLStepOffsetExtended"; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsFLStepOffsetExtended()
        {
            // Sets the description and picks an initial style before any stored name is applied.
            SetDefaults();
        }

        public void SetDefaults()
        {
            // Picks the first stored style, or null when the collection is empty or that entry is
            // not this type.
            base.Description = CalviVex.Localization.Commands.Cmd_FLStepOffsetExtended_Desc;
            CurrentStyle = StylesCollections.ExtendedFeatureLineOffsetsCollection.Count > 0 ? StylesCollections.ExtendedFeatureLineOffsetsCollection[0] as FLStepOffsetExtended_Offsets : null;
        }
    }
}
