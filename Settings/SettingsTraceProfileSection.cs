/*
 * Holds the settings for the trace profile command: the layer for the traced polyline, plus the
 * fixed command title, icons and view type names that the settings UI uses. On construction the
 * localized description is set.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using CysaVia;
using Settings.Enums;
using static CysaVia.StylesCollections;
using static CalviVex.Modules.Globals;
using static CalviVex.Localization.UIStrings;
using CalviVex.Localization;

namespace Settings
{
    /// <summary>
	/// Used for Trace Profile command
	/// </summary>
    public class SettingsTraceProfileSection : SettingsBase
    {
        private string _description;
        /// <summary>
        /// A public field, so XmlSerializer stores it. It defaults to layer "0".
        /// </summary>
        public string PolylineLayer = "0";

        private bool? _useGlobals;
       
        private int _orderId = 4;
        [XmlIgnore]
        public override string CommandName
        {
            get { return WindowTitleTraceProfile; }
        }
        [XmlIgnore]
        public override bool DisplayOnSettings{ get { return true; } }
        [XmlIgnore]
        public override string CommandIconName
        {
            get { return "Resources/Cmd_TraceProfile_256x256.png"; }
        }
        [XmlIgnore]
        public override string CommandActiveIconPath
        {
            get { return "Resources/Cmd_TraceProfile_Hover_256x256.png"; }
        }
        [XmlIgnore]
        public override string CommandInactiveIconPath
        {
            get { return "Resources/Cmd_TraceProfile_256x256.png"; }
        }
        [XmlIgnore]
        public override string ViewModelPath
        {
            get { return "BridaLor.ViewModels.VmSettingsTraceProfileSection"; }
        }
        [XmlIgnore]
        public override string ViewPath
        {
            get { return "BridaLor.Views.ucSettingsTraceProfileSection"; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsTraceProfileSection()
        {
            // XmlSerializer also calls this constructor, so the description is set before stored
            // values are read.
            SetDefaults();
        }

        public void SetDefaults()
        { 
            // The description comes from the localized Commands resource.
            base.Description = CalviVex.Localization.Commands.Cmd_TraceProfile_Desc; 
        }
    }
}
