/*
 * Holds the options for grading a slope along a surface. These are the output object type, layer,
 * style and site, three limits each switched on by its own flag, and the slope value. It also
 * holds the fixed command title, icons and view type names that the settings UI uses.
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
	/// Used for Grade along Surface command
	/// </summary>
    public class SettingsGradeSlopeAlongSurface : SettingsBase
    {
        private string _description;
        private bool? _useGlobals;
        /// <summary>
        /// By default the output is a feature line on layer "0" with the standard style. The site
        /// stays null until it is set.
        /// </summary>
        public string OutputObjectType { get; set; } = ObjectNames.FeatureLine;
        public string OutputLayer { get; set; } = "0";
        public string FeatureLineStyle { get; set; } = Keywords.KeywordStandard;
        public string FeatureLineSite { get; set; }
        /// <summary>
        /// Each limit applies only when its Use flag is set. All three flags start as true, with
        /// 1000 vertices, a length of 100 and an elevation change of 100.
        /// </summary>
        public int MaximumVertices { get; set; } = 1000;
        public double MaximumLength { get; set; } = 100;
        public double MaximumElevationChange { get; set; } = 100;
        public bool UseMaxLength { get; set; } = true;
        public bool UseMaxElevChange { get; set; } =true;
        public bool UseMaxVertices { get; set; } =true;
        /// <summary>
        /// The slope defaults to 0.02.
        /// </summary>
        public double Slope { get; set; } = .02;
       
        private int _orderId = 3;
        [XmlIgnore]
        public override string CommandName
        {
            get { return WindowTitleGradeSlopeAlongSurface; }
        }
        [XmlIgnore]
        public override bool DisplayOnSettings{ get { return true; } }
        [XmlIgnore]
        public override string CommandIconName
        {
            get { return "Resources/Cmd_GradeSlopeSurface_256x256.png"; }
        }
        [XmlIgnore]
        public override string CommandActiveIconPath
        {
            get { return "Resources/Cmd_GradeSlopeSurface_Hover_256x256.png"; }
        }
        [XmlIgnore]
        public override string CommandInactiveIconPath
        {
            get { return "Resources/Cmd_GradeSlopeSurface_256x256.png"; }
        }
        [XmlIgnore]
        public override string ViewModelPath
        {
            get { return "BridaLor.ViewModels.VmSettingsGradeAlongSurface"; }
        }
        [XmlIgnore]
        public override string ViewPath
        {
            get { return "BridaLor.Views.ucSettingsGradeAlongSurface"; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsGradeSlopeAlongSurface()
        {
            // Property initializers run before this body, so SetDefaults only has to fill in the
            // description.
            SetDefaults();
        }

        public override void SetDefaults()
        { 
            // The description comes from the localized Commands resource.
            base.Description = Commands.Cmd_GradeSlopeAlongSurface_Desc; 
        }
    }
}
