/*
 * Base contract for one settings entry: it compares with other entries, resets itself through
 * SetDefaults, and carries a command name, icon paths and view paths used for display.
 */
using System;
using System.Xml.Serialization;
using Settings.Enums;

namespace LorroRen.Interfaces.Settings
{
    public interface ISettings : IComparable<ISettings>
    {
        #region Properties

        int OrderId { get; set; }

        [XmlIgnore]
        string Description { get; set; }

        /// <summary>
        /// Carries UseGlobals as an attribute string, because the nullable bool below is marked
        /// XmlIgnore and XmlSerializer cannot write a nullable value as an attribute.
        /// </summary>
        [XmlAttribute("UseGlobals")]
        string UseGlobalsAsString { get; set; }

        [XmlIgnore]
        bool? UseGlobals { get; set; }

        [XmlIgnore]
        string CommandIconName { get; }

        [XmlIgnore]
        string CommandActiveIconPath { get; }

        [XmlIgnore]
        string CommandInactiveIconPath { get; }

        [XmlIgnore]
        string CommandName { get; }

        [XmlIgnore]
        bool DisplayOnSettings { get; }

        [XmlIgnore]
        string ViewModelPath { get; }

        [XmlIgnore]
        string ViewPath { get; }
        #endregion

        #region Methods

        void SetDefaults();

        #endregion
    }
}
