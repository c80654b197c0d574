/*
 * Holds the options for exporting profile views to DXF. These are quick preview, vertical
 * exaggeration, drawn profiles only, WBLOCK files, linework selection and the DWG version. It also
 * holds the fixed command title, icon paths and view and view model type names that the settings
 * UI uses to show this command. Only the plain option properties are serialized, because every
 * computed override carries XmlIgnore.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using CysaVia;
using Settings.Enums;
using static CysaVia.StylesCollections;
using static CalviVex.Modules.Globals;
using static CalviVex.Localization.UIStrings;

namespace Settings
{
    /// <summary>
	/// Export Profile Views settings
	/// </summary>
    public class SettingsExportProfileViewsToDxf : SettingsBase
    {
        #region settings methods
        /// <summary>
        /// This backing field makes ExportDrawnProfilesOnly start as true, while the other flags
        /// start as false.
        /// </summary>
        bool _exportDrawnProfilesOnly = true;
        public bool PerformExportWithQuickPreview { get; set; } 
        public bool ExportWithVerticalExaggeration { get; set; } 
        public bool ExportDrawnProfilesOnly { get { return _exportDrawnProfilesOnly; } set { _exportDrawnProfilesOnly = value; } } 
        public bool SaveWBlockFiles { get; set; } 
        public bool AllowForLineworkSelection { get; set; } 
        /// <summary>
        /// Stays at the enum's default value until it is set or read from stored XML.
        /// </summary>
        public DwgVersion DwgVersion { get; set; } 
        /// <summary>
        /// This value is computed and not serialized, as are the other XmlIgnore overrides below.
        /// </summary>
        [XmlIgnore]
        public override string CommandName
        {
            get { return WindowTitleExportProfileView; }
        }
        [XmlIgnore]
        public override bool DisplayOnSettings
        {
            get { return true; }
        }
        [XmlIgnore]
        public override string CommandIconName
        {
            get { return "Resources/Cmd_ExportProfileView_256x256.png"; }
        }
        [XmlIgnore]
        public override string CommandActiveIconPath
        {
            get { return "Resources/Cmd_ExportProfileView_Hover_256x256.png"; }
        }
        [XmlIgnore]
        public override string CommandInactiveIconPath
        {
            get { return "Resources/Cmd_ExportProfileView_256x256.png"; }
        }
        [XmlIgnore]
        public override string ViewModelPath
        {
            get { return "BridaLor.ViewModels.VmSettingsExportProfileViews"; }
        }
        [XmlIgnore]
        public override string ViewPath
        {
            get { return "BridaLor.Views.ucSettingsExportProfileViews"; }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsExportProfileViewsToDxf()
        {
            // XmlSerializer also uses this parameterless constructor. So the description is set
            // first, and any stored values are assigned after it.
            SetDefaults();
        }

        public void SetDefaults()
        {
            // The description comes from the localized Commands resource when the object is built.
            base.Description = CalviVex.Localization.Commands.Cmd_ExportProfileView_Desc;
        }
    }
}
