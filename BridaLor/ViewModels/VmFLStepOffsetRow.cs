/*
 * Adapts one step-offset settings row for data binding: each editable property reads and writes a
 * field of the wrapped settings object and raises a change notification, and every getter returns
 * a fixed fallback when no object is wrapped. The style, site and layer getters check the stored
 * name against the shared item-source lists and show the first list entry when the name is not
 * found. The implicit conversion builds a new settings object from the bound values, writing an
 * empty string wherever a name equals the first entry of its list. All of this assumes the three
 * item-source lists hold at least one entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using LorroRen.Interfaces;
using CalviVex.Localization;
using CalviVex.Modules;

namespace BridaLor.ViewModels
{
    public class VmFLStepOffsetRow : VmSurfContainerBase
    {
        #region Properties
        /// <summary>
        /// The wrapped settings row; it is null only when the row-taking constructor is given null,
        /// and then getters fall back and setters do nothing.
        /// </summary>
        private Settings.FLStepOffsetExtended_Offset _settingRow;
        public Settings.Enums.FLStepOffsetSourceType SourceFeatureLine
        {
            get
            {
                return _settingRow != null ? _settingRow.SourceFeatureLine : global::Settings.Enums.FLStepOffsetSourceType.Selected;
            }
            set
            {
                // Without a wrapped row the assignment is dropped and no notification is raised,
                // so the binding keeps showing the fallback; the other setters follow the same
                // rule.
                if (_settingRow != null)
                {
                    _settingRow.SourceFeatureLine = value;
                    OnPropertyChanged("SourceFeatureLine");
                }
            }
        }
        public double OffsetDistance 
        { 
            get
            {
                return _settingRow != null ? _settingRow.OffsetDistance : 0;
            }
            set
            {
                if (_settingRow != null)
                {
                    _settingRow.OffsetDistance = value;
                    OnPropertyChanged("OffsetDistance");
                }
            }
        }
        public Settings.Enums.FLStepOffsetElevationControlType ElevationControl
        {
            get
            {
                return _settingRow != null ? _settingRow.ElevationControl : global::Settings.Enums.FLStepOffsetElevationControlType.ElevationDifference;
            }
            set
            {
                if (_settingRow != null)
                {
                    _settingRow.ElevationControl = value;
                    OnPropertyChanged("ElevationControl");
                }
            }
        }
        public double ElevationFactor 
        { 
            get
            {
                return _settingRow != null ? _settingRow.ElevationFactor : 0;
            }
            set
            {
                if (_settingRow != null)
                {
                    _settingRow.ElevationFactor = value;
                    OnPropertyChanged("ElevationFactor");
                }
            }
        }
        public string SelectedStyle 
        { 
            get
            {
                // Validates the stored name on every read without changing it. A name absent from
                // the list, such as an empty string written by the conversion below, is shown as
                // the first entry, so the bound list always has a matching item.
                if (_settingRow != null)
                {
                    //first test to see if the current style exists
                    var styleCount = VmItemSources.FeatureLineStylesWithNotAssigned.Where(item => item.Text == _settingRow.Style).Count();

                    if (styleCount > 0)
                        return _settingRow.Style;

                    // Indexing the first entry throws if the list is empty, so the item sources
                    // must be filled before this row is read.
                    return VmItemSources.FeatureLineStylesWithNotAssigned[0].Text;
                }
                return "";
            }
            set
            {
                if (_settingRow != null)
                {
                    _settingRow.Style = value;
                    OnPropertyChanged("SelectedStyle");
                }
            }
        }
        public string SelectedSite 
        { 
            get
            {
                if (_settingRow != null)
                {
                    // Same lookup as SelectedStyle, here against the site list.
                    var styleCount = VmItemSources.SitesWithNotAssigned.Where(item => item.Text == _settingRow.Site).Count();

                    if (styleCount > 0)
                        return _settingRow.Site;

                    return VmItemSources.SitesWithNotAssigned[0].Text;
                }
                return "";
            }
            set
            {
                if (_settingRow != null)
                {
                    _settingRow.Site = value;
                    OnPropertyChanged("SelectedSite");
                }
            }
        }
        public string SelectedLayer 
        { 
            get
            {
                if (_settingRow != null)
                {
                    // Same lookup again, against the layer list.
                    var styleCount = VmItemSources.LayersWithNotAssigned.Where(item => item.Text == _settingRow.Layer).Count();

                    if (styleCount > 0)
                        return _settingRow.Layer;

                    return VmItemSources.LayersWithNotAssigned[0].Text;
                }
                return "";
            }
            set
            {
                if (_settingRow != null)
                {
                    _settingRow.Layer = value;
                    OnPropertyChanged("SelectedLayer");
                }
            }
        }
        /// <summary>
        /// A new collection is built on every read, holding the two source choices in the order
        /// selected, then previous.
        /// </summary>
        public ObservableCollection<ListItem> SourceFeatureLineList
        {
            get
            {
                 var result = new ObservableCollection<ListItem>()
                {
                     new ListItem(UIStrings.ListItemSelected, "",""),
                     new ListItem(UIStrings.ListItemPrevious, "","")
                };
                return result;
            }
        }
        /// <summary>
        /// Also rebuilt on each read, listing elevation difference, grade and slope in that order.
        /// </summary>
        public ObservableCollection<ListItem> ElevationControlList
        {
            get
            {
                var result = new ObservableCollection<ListItem>()
                {
                    new ListItem(UIStrings.ListItemElevationDifference,"",""),
                    new ListItem(UIStrings.ListItemGrade,"",""),
                    new ListItem(UIStrings.ListItemSlope,"","")
                };
                return result;
            }
        }

        #endregion
        #region Constructors
        /// <summary>
        /// Starts a new row with a distance of 1.0, a factor of 0.0, elevation-difference control,
        /// the selected source line and the first entry of each name list; through the conversion
        /// those first entries become empty strings.
        /// </summary>
        public VmFLStepOffsetRow()
        {
            _settingRow = new Settings.FLStepOffsetExtended_Offset();
            _settingRow.OffsetDistance = 1.0;
            _settingRow.Style = VmItemSources.FeatureLineStylesWithNotAssigned[0].Text;
            _settingRow.Site = VmItemSources.SitesWithNotAssigned[0].Text;
            _settingRow.Layer = VmItemSources.LayersWithNotAssigned[0].Text;
            _settingRow.ElevationFactor = 0.0;
            _settingRow.ElevationControl = global::Settings.Enums.FLStepOffsetElevationControlType.ElevationDifference;
            _settingRow.SourceFeatureLine = global::Settings.Enums.FLStepOffsetSourceType.Selected;
        }
        /// <summary>
        /// Sets no defaults; a null argument leaves every getter on its fallback and makes every
        /// setter a no-op.
        /// </summary>
        public VmFLStepOffsetRow(Settings.FLStepOffsetExtended_Offset offsetData)
        {
            _settingRow = offsetData;
        }
        #endregion
        /// <summary>
        /// Reads through the public getters, so unknown names have already been replaced by the
        /// first list entry, and each name equal to that entry is then stored as an empty string.
        /// For example, a row whose stored layer is absent from the layer list converts with Layer
        /// empty, and a row wrapping null converts with distance 0, factor 0, the getters' default
        /// enum values and all three names empty.
        /// </summary>
        public static implicit operator Settings.FLStepOffsetExtended_Offset(VmFLStepOffsetRow row)
        {
            var offset = new Settings.FLStepOffsetExtended_Offset {OffsetDistance = row.OffsetDistance, 
                                                                              SourceFeatureLine = row.SourceFeatureLine, 
                                                                              ElevationControl = row.ElevationControl, 
                                                                              ElevationFactor = row.ElevationFactor, 
                                                                              Style = row.SelectedStyle == VmItemSources.FeatureLineStylesWithNotAssigned[0].Text 
                                                                                      ? "" : row.SelectedStyle,
                                                                              Site =  row.SelectedSite == VmItemSources.SitesWithNotAssigned[0].Text 
                                                                                      ? "" : row.SelectedSite,
                                                                              Layer = row.SelectedLayer == VmItemSources.LayersWithNotAssigned[0].Text
                                                                                      ? "" : row.SelectedLayer };
            return offset;
        }
    }
}
