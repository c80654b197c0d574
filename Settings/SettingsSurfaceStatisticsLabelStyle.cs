/*
 * Holds the settings for the surface statistics label command. It stores the selected label style
 * by name, together with the fixed command title, icons and view type names that the settings UI
 * uses. On construction the first stored label style is selected when there is one.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using BelteRix;
using CysaVia;
using Settings.Enums;
using static CalviVex.Modules.Globals;
using static CysaVia.StylesCollections;
using static CalviVex.Localization.UIStrings;

namespace Settings
{
    /// <summary>
    /// Settings_SurfaceStatisticsLabelStyle_Settings
    /// </summary>
    public class SettingsSurfaceStatisticsLabelStyle : SettingsBase 
    {
        /// <summary>
        /// Private and never serialized. Only CurrentStyleName is stored, and setting that name
        /// does not update this field.
        /// </summary>
        [XmlIgnore]
        private SurfaceStatisticLabelStyle CurrentStyle;
        public string CurrentStyleName { get; set; }
        private int _orderId = 5;

        [XmlIgnore]
        public override string CommandName
        {
            get { return WindowTitleSurfaceStatisticsLabel; }
        }
        [XmlIgnore]
        public override bool DisplayOnSettings
        {
            get { return true; }
        }
        [XmlIgnore]
        public override string CommandIconName
        {
            get { return "Resources/Cmd_SurfStatistics_256x256.png"; }
        }
        [XmlIgnore]
        public override string CommandActiveIconPath
        {
            get { return "Resources/Cmd_SurfStatistics_Hover_256x256.png"; }
        }
        [XmlIgnore]
        public override string CommandInactiveIconPath
        {
            get { return "Resources/Cmd_SurfStatistics_256x256.png"; }
        }
        [XmlIgnore]
        public override string ViewModelPath
        {
            get { return "BridaLor.ViewModels.VmSurfaceStatisticsLabel"; }
        }
        [XmlIgnore]
        public override string ViewPath
        {
            get { return "BridaLor.Views.ucSurfaceStatisticsLabel"; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsSurfaceStatisticsLabelStyle()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            base.Description = CalviVex.Localization.Commands.Cmd_SurfaceStatisticsLabelStyle_Desc;

            // With no stored labels, both the style and the name stay null.
            if (StylesCollections.SurfaceStatisticLabels.Count > 0)
            {
                // The as cast gives null for an entry of another type, and then the name is left
                // unset.
                CurrentStyle = StylesCollections.SurfaceStatisticLabels[0] as SurfaceStatisticLabelStyle;
                if (CurrentStyle != null)
                { CurrentStyleName = CurrentStyle.Name; }
            }
        }
    }
}
