using BelteRix;
using static CysaVia.StylesCollections;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using CysaVia;
using CalviVex.Localization;
namespace BelteRix.Settings
{
    /// <summary>
    /// Legacy Labelling Settings
    /// </summary>
    [Serializable()]
    public class SettingsStageStorageVolumeReportFormat
    {
        /// <summary>
        /// volume has Increment after updated table format.
        /// </summary>
        [XmlElement("Increment")]
        public int IncrementIndex;
        /// <summary>
        /// Old Volume Table has Area 2D Cut after updated table format.
        /// </summary>
        [XmlElement("Area2DCut")]
        public int Area2DCutIndex = 1;
        /// <summary>
        /// Old Volume Table has Area 3D Cut after updated table format.
        /// </summary>
        [XmlElement("Area3DCut")]
        public int Area3DCutIndex = 2;
        /// <summary>
        /// Old Volume Table has Area 2D Fill after updated table format.
        /// </summary>
        [XmlElement("Area2DFill")]
        public int Area2DFillIndex = 3;
        /// <summary>
        /// Old Volume Table has Area 3D Fill after updated table format.
        /// </summary>
        [XmlElement("Area3DFill")]
        public int Area3DFillIndex = 4;
        /// <summary>
        /// Old Volume Table has Cut Volume after updated table format.
        /// </summary>
        [XmlElement("CutVolume")]
        public int CutVolumeIndex = 5;
        /// <summary>
        /// Old Volume Table has Fill Volume after updated table format.
        /// </summary>
        [XmlElement("FillVolume")]
        public int FillVolumeIndex = 6;
        /// <summary>
        /// old Volume Table Cut Volume has Cumulative after updated table format.
        /// </summary>
        [XmlElement("CutVolumeCumulative")]
        public int CumulativeCutVolumeIndex = 7;
        /// <summary>
        /// old Volume Table has Fill Volume Cumulative after updated table format.
        /// </summary>
        [XmlElement("FillVolumeCumulative")]
        public int CumulativeFillVolumeIndex = 8;
        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsStageStorageVolumeReportFormat()
        {
        }
    }
}
