using CalviVex.Localization;

namespace Settings
{
    /// <summary>
    /// Settings_SurfaceStyleToggle_Settings
    /// </summary>
    public class SettingsSurfaceStyleToggle : SettingsBase
    {
        /// <summary>
        /// Query user when command is run
        /// </summary>
        public bool PromptForPlanView = true;
        /// <summary>
        /// options on how to toggle surface visibility based on style
        /// </summary>
        public string Keyword = Keywords.KeywordTriangles;

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsSurfaceStyleToggle()
        {
        }
    }
}
