/*
 * Exposes the DXF export options for profile views to data binding, reading and writing them
 * directly on the tab's Settings object cast to the export settings type. While Settings is null,
 * each flag reads false, the version reads the first entry of DwgVersionList, and setters do
 * nothing and raise no change notice.
 */
using Settings;
using Settings.Enums;
using static BridaLor.ViewModels.VmItemSources;

namespace BridaLor.ViewModels
{
    public class VmSettingsExportProfileViews : VmSurfContainerBase
    {
        #region Public Fields
        /// <summary>
        /// Each flag raises its own change notice only when the write reaches the settings object.
        /// </summary>
        public bool ExportDrawnProfilesOnly { get => Settings != null && (Settings as SettingsExportProfileViewsToDxf).ExportDrawnProfilesOnly;
                                              set { if (Settings != null) { ((Settings as SettingsExportProfileViewsToDxf)).ExportDrawnProfilesOnly = value; OnPropertyChanged("ExportDrawnProfilesOnly"); } } }

        public bool PerformExportWithQuickPreview { get => Settings != null && (Settings as SettingsExportProfileViewsToDxf).PerformExportWithQuickPreview;
                                              set { if (Settings != null) { ((Settings as SettingsExportProfileViewsToDxf)).PerformExportWithQuickPreview = value; OnPropertyChanged("PerformExportWithQuickPreview"); } } }

        public bool ExportWithVerticalExaggeration { get => Settings != null && (Settings as SettingsExportProfileViewsToDxf).ExportWithVerticalExaggeration;
                                                     set { if (Settings != null) { (Settings as SettingsExportProfileViewsToDxf).ExportWithVerticalExaggeration = value; OnPropertyChanged("ExportWithVerticalExaggeration"); } } }

        public bool SaveWBlockFiles { get => Settings != null && (Settings as SettingsExportProfileViewsToDxf).SaveWBlockFiles;
                                      set { if (Settings != null) { (Settings as SettingsExportProfileViewsToDxf).SaveWBlockFiles = value; OnPropertyChanged("SaveWBlockFiles"); } } }

        public bool AllowForLineworkSelection { get => Settings != null && (Settings as SettingsExportProfileViewsToDxf).AllowForLineworkSelection;
                                                set { if (Settings != null) { (Settings as SettingsExportProfileViewsToDxf).AllowForLineworkSelection = value; OnPropertyChanged("AllowForLineworkSelection"); } } }

        /// <summary>
        /// The getter shows the stored DwgVersion as its enum name. The setter parses text back
        /// with TryParse, so unparsable text stores the enum's default value.
        /// </summary>
        public string SelectedDwgVersion {
            get
            {
                if (Settings != null)
                {
                    var profileSet = Settings as SettingsExportProfileViewsToDxf;
                    return profileSet.DwgVersion.ToString();
                }
                return DwgVersionList[0].Text;
            }
            set 
            {
                if (Settings != null)
                {
                    var profileSet = Settings as SettingsExportProfileViewsToDxf;
                    DwgVersion result;
                    DwgVersion.TryParse(value, out result);
                    profileSet.DwgVersion = result;

                    OnPropertyChanged("SelectedDwgVersion");
                }
            } 
        }
        #endregion
    }
}
