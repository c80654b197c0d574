using System;
using System.Xml.Serialization;
using Autodesk.AutoCAD.ApplicationServices;

namespace Settings
{
    /// <summary>
    /// Properties for command level Settings.
    /// </summary>
    [Serializable]
    public class SettingsBase : IComparable<SettingsBase>, LorroRen.Interfaces.Settings.ISettings
    {
        /// <summary>
        /// Contains the settings description
        /// </summary>
        private string _description;

        #region Properties
        /// <summary>
        /// Used to force the settings editor display of settings.
        /// </summary>
        [XmlIgnore]
        public virtual int OrderId { get; set; }

        /// <summary>
        /// Displays the settings description.
        /// </summary>
        [XmlIgnore]
        public string Description
        {
            // Description is not written to XML; each type sets it again in SetDefaults.
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Contains the value of the UseGlobals setting for use in Xml writing and reading.
        /// </summary>
        [XmlAttribute("UseGlobals")]
        public string UseGlobalsAsString
        {
            // A null value makes the serializer leave out the UseGlobals attribute.
            get
            {
                if(_useGlobals == null)
                {
                    return null;
                }
                return _useGlobals.ToString();
            }
            // Text "false" is stored as false, so a saved false reads back as false.
            // A null value leaves the current state unchanged. Text that is not a boolean makes
            // bool.Parse throw.
            set
            {
                if(value != null)
                {
                    if(bool.Parse(value))
                    {
                        _useGlobals = true;
                    }
                    else
                    {
                        _useGlobals = false;
                    }
                }
            }
        }
        /// <summary>
        /// Three states: true uses globals, false does not, and null means not set.
        /// </summary>
        private bool? _useGlobals = null;
        /// <summary>
        /// Set to true to use global settings, set to false to not use global settings, ignored if not set
        /// </summary>
        [XmlIgnore]
        public bool? UseGlobals
        {
            get { return _useGlobals; }
            set { _useGlobals = value; }
        }

        /// <summary>
        /// The friendly name of the command for display
        /// </summary>
        [XmlIgnore]
        public virtual string CommandName
        {
            // Derived settings override this; the base text is only a placeholder for the editor.
            get { return "Base Settings - Change this in the Command Settings"; }
        }

        /// <summary>
        /// Set to true if the Setting should be visible in the AddIn_Settings ribbon.
        /// </summary>
        [XmlIgnore]
        public virtual bool DisplayOnSettings
        {
            // Base settings stay hidden unless a derived type returns true.
            get { return false; }
        }

        /// <summary>
        /// The Full path of the View Model
        /// </summary>
        [XmlIgnore]
        public virtual string ViewModelPath
        {
            get { return "PipeNetworkTools.UI.ViewModels.VmCompBase"; }
        }

        /// <summary>
        /// The Full path of the View
        /// </summary>
        [XmlIgnore]
        public virtual string ViewPath
        {
            get { return "PipeNetworkTools.UI.Views.UcCompElevationMode"; }
        }

        /// <summary>
        /// The path relative to the MELMEVEX_PipeNetworkTools Project folder. Must have an Extension.
        /// </summary>
        [XmlIgnore]
        public virtual string CommandIconName { get; } = "Resources/AppLogo_256x256.png";

        /// <summary>
        /// The path relative to the MELMEVEX_PipeNetworkTools Project folder. Must have an Extension.
        /// </summary>
        [XmlIgnore]
        public virtual string CommandActiveIconPath { get; } = "Resources/AppLogo_256x256.png";

        /// <summary>
        /// The path relative to the MELMEVEX_PipeNetworkTools Project folder. Must have an Extension.
        /// </summary>
        [XmlIgnore]
        public virtual string CommandInactiveIconPath { get; } = "Resources/AppLogo_256x256.png";
        #endregion

        /// <summary>
        /// Default Constructor loads default settings.
        /// </summary>
        public SettingsBase()
        {
            // This calls the virtual SetDefaults, so a derived override runs before the derived
            // constructor body.
            SetDefaults();
        }

        /// <summary>
        /// Sets Program command defaults
        /// </summary>
        public virtual void SetDefaults()
        {
            _description = "Base Settings";
        }

        /// <summary>
        /// Implemented to allow settings to be sorted
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(SettingsBase other)
        {
            // A null other sorts first. Equal OrderId values have no fixed order under List.Sort.
            if (other == null) return 1;
            return OrderId.CompareTo(other.OrderId);
        }

        /// <summary>
        /// Implemented to allow settings to be sorted
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(LorroRen.Interfaces.Settings.ISettings other)
        {
            // Same ordering rule as the SettingsBase overload, so both comparisons agree.
            if (other == null) return 1;
            return OrderId.CompareTo(other.OrderId);
        }
    }
}
