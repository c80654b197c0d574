/*
 * Holds the general settings: the selected tab index and a logger flag that starts off. It sorts
 * with order 2 and has no description.
 */
using CalviVex.Localization;
using System.Xml.Serialization;

namespace Settings
{
    /// <summary>
    /// Used for general commands settings
    /// </summary>
    public class SettingsGeneral : SettingsBase
    {
        public override int OrderId { get { return 2; } }
        public int CurrentTab {get;set;}
        public bool Logger { get; set; } = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsGeneral()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            base.Description = null;
        }
    }
}
