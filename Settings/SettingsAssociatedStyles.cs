/*
 * Holds named sets of style choices as eight plain string properties: surface, major and minor
 * contour, spot label and marker, slope label, profile and section. These sets are gathered into a
 * list together with a storage folder path. Both classes compare by value. Two collections are
 * equal only when their lists have the same length and each pair at the same index matches on all
 * eight strings.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;
using CysaVia;
using System.IO;
using Settings.Enums;
using static CysaVia.StylesCollections;
using static CalviVex.Modules.Globals;
using System.Runtime.CompilerServices;
namespace Settings
{
    /// <summary>
	/// Associated Styles Settings
	/// </summary>
    [Serializable()]
    public class AssociatedStyle : IEquatable<AssociatedStyle>
    {
        public string SurfaceStyle { get; set; }
        public string ContourMajor { get; set; }
        public string ContourMinor { get; set; }
        public string SpotLabel { get; set; }
        public string SpotMarker { get; set; }
        public string SlopeLabel { get; set; }
        public string ProfileStyle { get; set; }
        public string SectionStyle { get; set; }
        public AssociatedStyle()
        {
        }
        /// <summary>
        /// Compares all eight names with ordinary string equality, so two nulls match but null and
        /// an empty string do not. It expects a non-null other, since it reads other's properties
        /// directly.
        /// </summary>
        public bool Equals(AssociatedStyle other)
        {
            if (
                this.SurfaceStyle == other.SurfaceStyle &&
                this.ContourMajor == other.ContourMajor &&
                this.ContourMinor == other.ContourMinor &&
                this.SpotLabel == other.SpotLabel &&
                this.SpotMarker == other.SpotMarker &&
                this.SlopeLabel == other.SlopeLabel &&
                this.ProfileStyle == other.ProfileStyle &&
                this.SectionStyle == other.SectionStyle)
            { return true; }

            return false;
        }
    }
    /// <summary>
	/// Associated Styles Settings
	/// </summary>
    [Serializable()]
    public class AssociatedStyles : IEquatable<AssociatedStyles>
    {
        #region Settings Object
        /// <summary>
        /// Defaults to an "Associated Styles" folder under Application.AppData.AppPath. The setter
        /// replaces the whole path.
        /// </summary>
        private string _settingsFilesLocation = Path.Combine(Application.AppData.AppPath, "Associated Styles");

        public string SettingsStorageFolder
        {
            get { return _settingsFilesLocation; }
            set { _settingsFilesLocation = value; }
        }

        public List<AssociatedStyle> StyleSettings { get; set; }

        public AssociatedStyles()
        {
            StyleSettings = new List<AssociatedStyle>();
        }

        /// <summary>
        /// The comparison depends on order. For example, [A,B] against [B,A] has equal counts but
        /// fails at index 0 and returns false.
        /// </summary>
        public bool Equals(AssociatedStyles other)
        {
            if(StyleSettings.Count == other.StyleSettings.Count)
            {
                for(int i0 = 0; i0 < StyleSettings.Count; i0++)
                {
                    if (!StyleSettings[i0].Equals(other.StyleSettings[i0]))
                    { return false; }
                }
                return true;
            }
            return false;
        }
        #endregion

    }
}
