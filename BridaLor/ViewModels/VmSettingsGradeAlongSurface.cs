/*
 * Binds the grade-along-surface tab to its settings object: output type and layer, feature line
 * style and site, and limits on length, elevation change and vertex count, each with a Use flag.
 * Every property reads and writes straight through Settings cast to the grade settings type. While
 * Settings is null, getters return null, 0, false or a list's first entry, and setters do nothing.
 */
using System.Linq;
using MELMEVEX_AppCoreResources.Core;
using Settings;
using Settings.Enums;
using static BridaLor.ViewModels.VmItemSources;

namespace BridaLor.ViewModels
{
    public class VmSettingsGradeAlongSurface : VmSurfContainerBase
    {
        #region Public Fields

        public string OutputObjectType
        {
            get { return Settings != null ? (Settings as SettingsGradeSlopeAlongSurface).OutputObjectType : null; }
            set { if (Settings != null) { ((Settings as SettingsGradeSlopeAlongSurface)).OutputObjectType = value; OnPropertyChanged("OutputObjectType"); } }
        }
        public string OutputLayer
        {
            get { return Settings != null ? (Settings as SettingsGradeSlopeAlongSurface).OutputLayer : null; }
            set { if (Settings != null) { ((Settings as SettingsGradeSlopeAlongSurface)).OutputLayer = value; OnPropertyChanged("OutputLayer"); } }
        }

        /// <summary>
        /// Returns the stored style only when it is non-null and matches the Text of an entry in
        /// FeatureLineStylesWithNotAssigned; otherwise it returns that list's first entry, so a
        /// style missing from the list shows as that entry.
        /// </summary>
        public string FeatureLineStyle
        {
            get { if (Settings != null)
                {
                    var lineSet = Settings as SettingsGradeSlopeAlongSurface;
                    if (lineSet.FeatureLineStyle != null)
                    {
                        if (FeatureLineStylesWithNotAssigned.Any(x => x.Text == lineSet.FeatureLineStyle))
                        { return lineSet.FeatureLineStyle; }
                    }
                }
                return FeatureLineStylesWithNotAssigned[0].Text;
            }
            set { if (Settings != null) { ((Settings as SettingsGradeSlopeAlongSurface)).FeatureLineStyle = value; OnPropertyChanged("FeatureLineStyle"); } }
        }

        /// <summary>
        /// Unlike the style, a non-null stored site is returned even if it is absent from
        /// SitesWithNotAssigned; only a null site or null Settings falls back to that list's first
        /// entry.
        /// </summary>
        public string FeatureLineSite
        {
            get { if (Settings != null)
                {
                    var lineSet = Settings as SettingsGradeSlopeAlongSurface;
                    if(lineSet.FeatureLineSite != null)
                    { return lineSet.FeatureLineSite; }
                }
                return SitesWithNotAssigned[0].Text;
            }
            set { if (Settings != null) { ((Settings as SettingsGradeSlopeAlongSurface)).FeatureLineSite = value; OnPropertyChanged("FeatureLineSite"); } }
        }

        /// <summary>
        /// Each limit value and its Use flag are stored independently; setting one never changes
        /// the other.
        /// </summary>
        public double MaximumLength
        {
            get { return Settings != null ? (Settings as SettingsGradeSlopeAlongSurface).MaximumLength : 0; }
            set { if (Settings != null) { ((Settings as SettingsGradeSlopeAlongSurface)).MaximumLength = value; OnPropertyChanged("MaximumLength"); } }
        }

        public double MaximumElevationChange
        {
            get { return Settings != null ? (Settings as SettingsGradeSlopeAlongSurface).MaximumElevationChange : 0; }
            set { if (Settings != null) { ((Settings as SettingsGradeSlopeAlongSurface)).MaximumElevationChange = value; OnPropertyChanged("MaximumElevationChange"); } }
        }

        public int MaximumVertices
        {
            get { return Settings != null ? (Settings as SettingsGradeSlopeAlongSurface).MaximumVertices : 0; }
            set { if (Settings != null) { ((Settings as SettingsGradeSlopeAlongSurface)).MaximumVertices = value; OnPropertyChanged("MaximumVertices"); } }
        }

        public bool UseMaxLength { get => Settings != null && (Settings as SettingsGradeSlopeAlongSurface).UseMaxLength;
                                   set { if (Settings != null) { ((Settings as SettingsGradeSlopeAlongSurface)).UseMaxLength = value; OnPropertyChanged("UseMaxLength"); } } }

        public bool UseMaxElevChange { get => Settings != null && (Settings as SettingsGradeSlopeAlongSurface).UseMaxElevChange;
                                       set { if (Settings != null) { ((Settings as SettingsGradeSlopeAlongSurface)).UseMaxElevChange = value; OnPropertyChanged("UseMaxElevChange"); } } }

        public bool UseMaxVertices { get => Settings != null && (Settings as SettingsGradeSlopeAlongSurface).UseMaxVertices;
                                     set { if (Settings != null) { ((Settings as SettingsGradeSlopeAlongSurface)).UseMaxVertices = value; OnPropertyChanged("UseMaxVertices"); } } }

        #endregion
    }
}
