/*
 * Backs a WPF dialog for editing surface statistics label styles. It keeps a cloned working copy
 * of one stored SurfaceStatisticLabelStyle in _currentStyle and exposes each of its options as a
 * bindable property. From the chosen options and the optional surface it builds a text preview
 * (UpdateLabelText) and a two-column table (LabelTable). Every option setter writes into the
 * working copy, raises change notifications and records the edit in StyleChanges through
 * TrackStyleChange, unless _isLoading is set. Edits reach StylesCollections.SurfaceStatisticLabels
 * only through UpdateStyle, which runs from UpdateStyleCommand, ApplyPendingEdits, or a Yes answer
 * in PromptToSaveStyle; style switching and the navigation commands call that prompt first. Each
 * constructor sets _isLoading, picks the working style, binds the surface if one is given, and
 * clears _isLoading last so setup leaves no pending edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MELMEVEX_AppCoreResources.Core;
using CysaVia;
using IxviLia;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Styles;
using BelteRix;
using CalviVex.Graphics;
using CalviVex.Localization;
using CalviVex.Modules;
using Settings;
using Commands = CalviVex.Localization.Commands;

namespace BridaLor.ViewModels
{
    /// <summary>
    /// View model for one style editor session. Exactly one working style is held at a time, and
    /// the stored collection changes only through UpdateStyle and the add, rename and delete
    /// commands.
    /// </summary>
    public class VmSurfaceStatisticsLabel : VmSurfContainerBase
    {
        #region Fields

        /// <summary>
        /// True while constructors or the CurrentStyleName setter are loading a style.
        /// TrackStyleChange does nothing while it is set, so values pushed during loading never
        /// count as user edits.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Text of the new-name box. It starts as an empty string, not null, because
        /// EnableAddStyle, EnableUpdateStyle and EnableRenameStyle read its Length directly.
        /// </summary>
        private string _newStyleName = "";
        /// <summary>
        /// Pending edits keyed by property name, holding the last value set. Its count alone
        /// decides HasPendingEdits and whether PromptToSaveStyle asks anything; the stored values
        /// themselves are never read back.
        /// </summary>
        private readonly Dictionary<string, object> StyleChanges = new Dictionary<string, object>();
        
        /// <summary>
        /// Working copy that every option property reads and writes. Most paths fill it with a
        /// Clone of a stored entry, so edits stay local until UpdateStyle puts this object into the
        /// collection.
        /// </summary>
        private SurfaceStatisticLabelStyle _currentStyle;
        private Visibility _showPreview;
        /// <summary>
        /// Optional surface being labelled. When it is null, preview values are empty strings, the
        /// style list is unfiltered, and EnableSurfaceSelection is true.
        /// </summary>
        private ISurface _surface;
        /// <summary>
        /// Cached preview text, rebuilt only by UpdateLabelText and exposed read-only through
        /// LabelText.
        /// </summary>
        private string _labelText;
        /// <summary>
        /// Assigned only in StoreStyle from the source style's LabelType; the label-type properties
        /// read _currentStyle.LabelType instead.
        /// </summary>
        private int _labelType;
        /// <summary>
        /// Re-entrancy flag shared by LinesAsRows and LinesAsColumns so that each notifies the
        /// other once and the pair cannot keep triggering each other.
        /// </summary>
        private bool _updating;

        private ICommand _close;
        private ICommand _updateStyle;
        private ICommand _renameStyle;
        private ICommand _addStyle;
        private ICommand _deleteStyle;
        private ICommand _selectAll;
        private ICommand _deselectAll;
        private ICommand _previous;
        private ICommand _next;
        private ICommand _cancel;
        private ICommand _select;

        #endregion

        #region Constructor

        /// <summary>
        /// Opens the editor without a surface and restores the style last chosen, whose name is
        /// kept in the settings object.
        /// </summary>
        public VmSurfaceStatisticsLabel()
        {
            // Set before any setter runs, so that SetDefaults and the later loading steps record
            // nothing in StyleChanges.
            _isLoading = true;
            SetDefaults();
            
            // Fills the window title, size and button text, which do not depend on the style.
            SetValuesFromSettings();
            // Gives _currentStyle a first value taken from the first listed style. The settings
            // lookup below replaces it when a saved name matches.
            LoadStyleState();

            // Settings stays null when the application settings are not a SettingsCollection; in
            // that case the style chosen by LoadStyleState is kept and ShowPreview is never set
            // here.
            var stgGroup = Globals.Application.GetSettings(false) as SettingsCollection;
            if (stgGroup != null)
                Settings = stgGroup.GetSettingsByType(typeof(SettingsSurfaceStatisticsLabelStyle));

            if (Settings != null)
            {
                // Looks up the saved CurrentStyleName among stored styles. With no match the
                // result is null and the earlier choice stays; with a match its Clone becomes the
                // working copy.
                var currentStyle =
                    (SurfaceStatisticLabelStyle)StylesCollections.SurfaceStatisticLabels.FirstOrDefault(x =>
                        x.Name == ((SettingsSurfaceStatisticsLabelStyle)Settings).CurrentStyleName);
                if (currentStyle != null)
                {
                    // Cloned so that the stored entry is not modified while the user edits; only
                    // UpdateStyle writes it back.
                    _currentStyle = currentStyle.Clone();
                    ShowPreview = Visibility.Visible;
                    UpdateLabelText();
                }
            }

            // Cleared last: from here on, every option setter records its change in StyleChanges.
            _isLoading = false;
        }

        /// <summary>
        /// Opens the editor for a given surface. The style comes from LoadStyleState, and the
        /// surface's type then overrides its AppliesTo.
        /// </summary>
        public VmSurfaceStatisticsLabel(ISurface surface)
        {
            _isLoading = true;
            SetDefaults();
            
            SetValuesFromSettings();
            LoadStyleState();
            // Must follow LoadStyleState, because the Surface setter calls SetSurfaceType, which
            // writes _currentStyle.AppliesTo. While _surface is still null, LoadStyleState sees
            // the unfiltered style list.
            Surface = surface;
            SetSurfaceType();

            // Unlike the first constructor, the preview is always shown when a surface is
            // supplied.
            ShowPreview = Visibility.Visible;
            UpdateLabelText();


            _isLoading = false;
        }

        /// <summary>
        /// Opens the editor on a given style without a surface; the caller's object is cloned and
        /// is never edited directly.
        /// </summary>
        public VmSurfaceStatisticsLabel(SurfaceStatisticLabelStyle style)
        {
            _isLoading = true;
            SetDefaults();
            SetValuesFromSettings();
            // Setting the clone before LoadStyleState means that method replaces it only when the
            // passed style has an empty Name.
            _currentStyle = style.Clone();
            LoadStyleState();
            // Raises change notifications for every option, so controls bound before construction
            // finished show the passed style's values.
            TriggerOptionUpdates();

            ShowPreview = Visibility.Visible;
            UpdateLabelText();

            _isLoading = false;
        }

        /// <summary>
        /// Opens the editor on a given style and a given surface. The order of the steps matters
        /// because several of them dereference both _currentStyle and _surface.
        /// </summary>
        public VmSurfaceStatisticsLabel(SurfaceStatisticLabelStyle style, ISurface surface)
        {
            _isLoading = true;
            SetDefaults();
            SetValuesFromSettings();
            // Must precede the Surface assignment, because SetSurfaceType writes into
            // _currentStyle and would fail on null.
            _currentStyle = style.Clone();
            // SetSurfaceType then overwrites the cloned style's AppliesTo to match the surface
            // type, e.g. a grid surface forces GridOnly whatever the passed style said.
            Surface = surface;
            // Runs with _surface already set, so if the passed style has no name, AvailableStyles
            // is filtered by the AppliesTo just taken from the surface.
            LoadStyleState();
            SetSurfaceType();
            TriggerOptionUpdates();

            ShowPreview = Visibility.Visible;
            TriggerOptionUpdates();
            UpdateLabelText();
            _isLoading = false;
        }

        /// <summary>
        /// Picks a starting style when there is none or it has no name. It takes the first entry of
        /// AvailableStyles, and if that still gives nothing it falls back to SetStyleDefault. The
        /// style from the lookup is cloned.
        /// </summary>
        private void LoadStyleState()
        {
            if (_currentStyle == null || string.IsNullOrEmpty(_currentStyle.Name))
            {
                var name = "";
                if (AvailableStyles.Count > 0)
                    name = AvailableStyles[0].Text;
                if (!string.IsNullOrEmpty(name))
                {
                    _currentStyle =
                        ((SurfaceStatisticLabelStyle)StylesCollections.SurfaceStatisticLabels.FirstOrDefault(x =>
                            x.Name == name))?.Clone();
                }
            }
            if (_currentStyle == null)
                SetStyleDefault();
        }

        #endregion


        #region VmBase Overrides

        /// <summary>
        /// The base class learns of unsaved edits only through this count-based check; editing a
        /// value and setting it back counts as clean only for bool properties, through the toggle
        /// rule in TrackStyleChange.
        /// </summary>
        public override bool HasPendingEdits => CurrentStyleHasChanged;

        /// <summary>
        /// Saves the working copy into the stored collection and clears tracking, the same path as
        /// the Yes answer in PromptToSaveStyle.
        /// </summary>
        public override void ApplyPendingEdits()
        {
            UpdateStyle();
        }

        #endregion

        #region Style Change Track
        /// <summary>
        /// Shared by HasPendingEdits, PromptToSaveStyle and UpdateStyleCommand. Any entry, even one
        /// holding the original value, counts as a change.
        /// </summary>
        private bool CurrentStyleHasChanged => StyleChanges.Count > 0;
        /// <summary>
        /// Toggle bookkeeping. A boolean property that already has an entry is removed on its next
        /// change, and any other change adds or replaces an entry. For example, ticking ShowCutVol adds it and
        /// unticking it again removes it, so flipping a checkbox back leaves no pending edit. A
        /// null value always removes the entry. The single '|' evaluates both sides, but since
        /// neither has side effects the result is the same as '||'.
        /// </summary>
        private void TrackStyleChange([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "",
            object value = null)
        {
            if (!_isLoading)
            {
                if ((StyleChanges.ContainsKey(propertyName) && value is bool) | (value == null))
                    StyleChanges.Remove(propertyName);
                else
                    StyleChanges[propertyName] = value;
            }
        }

        private void ClearTracking()
        {
            StyleChanges.Clear();
        }

        /// <summary>
        /// Returns true on every path, so callers guarded by it always continue. Yes writes the
        /// working copy back through UpdateStyle; any other answer drops the tracked edits but
        /// leaves the edited values in _currentStyle.
        /// </summary>
        private bool PromptToSaveStyle()
        {
            var proceed = true;
            // With no tracked edits no dialog is shown, e.g. right after loading, after
            // UpdateStyle, or after ClearTracking in the add and delete commands.
            if (!CurrentStyleHasChanged) return proceed;

            var result = UiUtility.ShowMessageBoxQuestion(UIStrings.MessageBoxTitleSurfStatLabelUpdate,
                UIStrings.MessageBoxChangesToExistingSurfStatLabel,
                UIStrings.MessageBoxDoYouWantToSaveChanges);
            if (result == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
            {
                UpdateStyle();
                return proceed;
            }
            
            // Discards only the edit records. Callers such as the CurrentStyleName setter then
            // load a fresh clone, so the unsaved values are lost there.
            ClearTracking();
            return proceed;
        }
        #endregion

        #region Styles
        /// Style Name 
        public string NewStyleName
        {
            get { return _newStyleName; }
            // Each notification below re-evaluates a button state from the new length; for
            // example, typing one character enables Add and Rename and disables Update.
            set
            {
                _newStyleName = value;
                OnPropertyChanged("NewStyleName");
                OnPropertyChanged("EnableAddStyle");
                OnPropertyChanged("EnableUpdateStyle");
                OnPropertyChanged("EnableDeleteStyle");
                OnPropertyChanged("EnableRenameStyle");
            }
        }

        /// <summary>
        /// Getter assumes _currentStyle is not null. Setting it swaps the working copy for a clone
        /// of the named style after offering to save pending edits.
        /// </summary>
        public string CurrentStyleName
        {
            get { return _currentStyle.Name; }
            set
            {
                // A null value is ignored and the current style kept; since PromptToSaveStyle
                // always returns true, any non-null value proceeds.
                if ((value != null) && PromptToSaveStyle())
                {
                    // Suppresses tracking while SetCurrentStyle and the notifications it raises
                    // refresh all options, so the newly loaded style starts with no pending edits.
                    _isLoading = true;
                    SetCurrentStyle(value);
                    // Stores the name actually loaded, which can differ from value when
                    // SetCurrentStyle falls back to the first listed style or to a new empty
                    // style.
                    if (Settings != null)
                        ((SettingsSurfaceStatisticsLabelStyle)Settings).CurrentStyleName = _currentStyle.Name;
                    OnPropertyChanged("CurrentStyleName");
                    // With a surface bound, these AppliesTo-dependent notifications are skipped
                    // here.
                    if (_surface == null)
                    {
                        TriggerChanged("AppliesTo");
                        TriggerChanged("EnableTinProperties");
                        TriggerChanged("EnableGridProperties");
                        TriggerChanged("EnableTinGridExtended");
                        TriggerChanged("EnableVolProperties");
                        TriggerChanged("EnableDeleteStyle");
                    }
                    _isLoading = false;
                }
            }
        }

        /// <summary>
        /// Text form of the working style's AppliesTo, using the same index mapping as
        /// SelectedSurfaceType.
        /// </summary>
        public string AppliesTo
        {
            // Indexes SurfaceTypes by the enum's integer value, so AppliesTo must convert to an
            // index within the five list entries; position 0 pairs with the AllSurfaces caption.
            get { return SurfaceTypes[(int) _currentStyle.AppliesTo].Text; }
            set
            {
                // Linear search by caption text. The list position becomes the enum value, e.g. a
                // match at index 2 stores (SurfaceSelectionType)2. With no match, AppliesTo is
                // left unchanged.
                for (var i = 0; i < SurfaceTypes.Count; i++)
                {
                    if (SurfaceTypes[i].Text == value)
                    {
                        _currentStyle.AppliesTo = (LorroRen.Enums.SurfaceSelectionType) i;
                        break;
                    }
                }
                OnPropertyChanged("AppliesTo");
                TriggerChanged("AvailableStyles");
                TriggerChanged("EnableTinProperties");
                TriggerChanged("EnableGridProperties");
                TriggerChanged("EnableTinGridExtended");
                TriggerChanged("EnableVolProperties");
                TriggerChanged("CurrentStyleName");
                // Recorded even when no caption matched, in which case the tracked value is the
                // unchanged AppliesTo. As a non-bool value it always adds or replaces the entry.
                TrackStyleChange("AppliesTo", _currentStyle.AppliesTo);
            }
        }

        /// <summary>
        /// Binds the surface whose statistics fill the preview. The value must not be null, because
        /// SetSurfaceType reads its Type, and _currentStyle must already exist.
        /// </summary>
        public ISurface Surface
        {
            get { return _surface; }
            set
            {
                // Assigned before SetSurfaceType, which reads _surface. The AppliesTo written
                // there is not tracked, so binding a surface creates no pending edit.
                _surface = value;
                SetSurfaceType();
                OnPropertyChanged("Surface");
                TriggerChanged("EnableTinProperties");
                TriggerChanged("EnableGridProperties");
                TriggerChanged("EnableTinGridExtended");
                TriggerChanged("EnableVolProperties");
                TriggerChanged("EnableSurfaceSelection");
            }
        }

        /// <summary>
        /// Tin-only options such as triangle counts are shown for TinOnly and TinVolumeOnly.
        /// UpdateLabelText also uses this value to decide whether those lines appear in the
        /// preview.
        /// </summary>
        public Visibility EnableTinProperties =>
            (_currentStyle.AppliesTo == LorroRen.Enums.SurfaceSelectionType.TinOnly ||
             _currentStyle.AppliesTo == LorroRen.Enums.SurfaceSelectionType.TinVolumeOnly)
                ? Visibility.Visible
                : Visibility.Collapsed;

        /// <summary>
        /// Grid spacing and orientation options apply only to GridOnly and GridVolumeOnly; for
        /// AllSurfaces every one of these groups is collapsed.
        /// </summary>
        public Visibility EnableGridProperties =>
            (_currentStyle.AppliesTo == LorroRen.Enums.SurfaceSelectionType.GridOnly ||
             _currentStyle.AppliesTo == LorroRen.Enums.SurfaceSelectionType.GridVolumeOnly)
                ? Visibility.Visible
                : Visibility.Collapsed;

        /// <summary>
        /// Volume options show for the three volume selections. For example, TinVolumeOnly makes
        /// both this group and the tin group visible, but not EnableTinGridExtended.
        /// </summary>
        public Visibility EnableVolProperties => (_currentStyle.AppliesTo == LorroRen.Enums.SurfaceSelectionType.TinVolumeOnly
                                                   || _currentStyle.AppliesTo ==
                                                   LorroRen.Enums.SurfaceSelectionType.GridVolumeOnly
                                                   || _currentStyle.AppliesTo ==
                                                   LorroRen.Enums.SurfaceSelectionType.TinAndGridVolume)
            ? Visibility.Visible
            : Visibility.Collapsed;


        /// <summary>
        /// Area and grade-slope options show for TinAndGrid, TinOnly and GridOnly; volume
        /// selections hide them.
        /// </summary>
        public Visibility EnableTinGridExtended =>
            (_currentStyle.AppliesTo == LorroRen.Enums.SurfaceSelectionType.TinAndGrid ||
             _currentStyle.AppliesTo == LorroRen.Enums.SurfaceSelectionType.TinOnly ||
             _currentStyle.AppliesTo == LorroRen.Enums.SurfaceSelectionType.GridOnly)
                ? Visibility.Visible
                : Visibility.Collapsed;

        /// <summary>
        /// Surface choice is editable only when the editor was opened without a surface.
        /// </summary>
        public bool EnableSurfaceSelection => (_surface == null);

        /// <summary>
        /// Pattern shared by every Show* option below: the getter reads false when no style is
        /// loaded; the setter writes the working copy, notifies, records the change and rebuilds
        /// the preview. The setter requires _currentStyle to be non-null.
        /// </summary>
        public bool ShowSurfaceName
        {
            get { return _currentStyle != null && _currentStyle.ShowSurfaceName; }
            set
            {
                // Being a bool, a second change back to the original value removes the
                // StyleChanges entry again, so a double toggle leaves nothing pending.
                _currentStyle.ShowSurfaceName = value;
                OnPropertyChanged("ShowSurfaceName");
                TrackStyleChange("ShowSurfaceName", value);
                UpdateLabelText();
            }
        }

        public bool ShowCurrentStyleName
        {
            get { return _currentStyle != null && _currentStyle.ShowCurrentStyleName; }
            set
            {
                // Here the preview is rebuilt before notifying and tracking; the order does not
                // affect the result because UpdateLabelText reads the style directly.
                _currentStyle.ShowCurrentStyleName = value;
                UpdateLabelText();
                TrackStyleChange("ShowCurrentStyleName", value);
                OnPropertyChanged("ShowCurrentStyleName");
            }
        }

        public bool ShowRevisionNumber
        {
            get { return _currentStyle != null && _currentStyle.ShowRevisionNumber; }
            set
            {
                _currentStyle.ShowRevisionNumber = value;
                OnPropertyChanged("ShowRevisionNumber");
                TrackStyleChange("ShowRevisionNumber", value);
                UpdateLabelText();
            }
        }

        public bool ShowNumberPoints
        {
            get { return _currentStyle != null && _currentStyle.ShowNumberPoints; }
            set
            {
                _currentStyle.ShowNumberPoints = value;
                OnPropertyChanged("ShowNumberPoints");
                TrackStyleChange("ShowNumberPoints", value);
                UpdateLabelText();
            }
        }

        public bool ShowMinXCoord
        {
            get { return _currentStyle != null && _currentStyle.ShowMinXCoord; }
            set
            {
                _currentStyle.ShowMinXCoord = value;
                OnPropertyChanged("ShowMinXCoord");
                TrackStyleChange("ShowMinXCoord", value);
                UpdateLabelText();
            }
        }

        public bool ShowMinYCoord
        {
            get { return _currentStyle != null && _currentStyle.ShowMinYCoord; }
            set
            {
                _currentStyle.ShowMinYCoord = value;
                OnPropertyChanged("ShowMinYCoord");
                TrackStyleChange("ShowMinYCoord", value);
                UpdateLabelText();
            }
        }

        public bool ShowMaxXCoord
        {
            get { return _currentStyle != null && _currentStyle.ShowMaxXCoord; }
            set
            {
                _currentStyle.ShowMaxXCoord = value;
                OnPropertyChanged("ShowMaxXCoord");
                TrackStyleChange("ShowMaxXCoord", value);
                UpdateLabelText();
            }
        }

        public bool ShowMaxYCoord
        {
            get { return _currentStyle != null && _currentStyle.ShowMaxYCoord; }
            set
            {
                _currentStyle.ShowMaxYCoord = value;
                OnPropertyChanged("ShowMaxYCoord");
                TrackStyleChange("ShowMaxYCoord", value);
                UpdateLabelText();
            }
        }

        public bool ShowMinElevation
        {
            get { return _currentStyle != null && _currentStyle.ShowMinElevation; }
            set
            {
                _currentStyle.ShowMinElevation = value;
                OnPropertyChanged("ShowMinElevation");
                TrackStyleChange("ShowMinElevation", value);
                UpdateLabelText();
            }
        }

        public bool ShowMaxElevation
        {
            get { return _currentStyle != null && _currentStyle.ShowMaxElevation; }
            set
            {
                _currentStyle.ShowMaxElevation = value;
                OnPropertyChanged("ShowMaxElevation");
                TrackStyleChange("ShowMaxElevation", value);
                UpdateLabelText();
            }
        }

        public bool ShowMeanElevation
        {
            get { return _currentStyle != null && _currentStyle.ShowMeanElevation; }
            set
            {
                _currentStyle.ShowMeanElevation = value;
                OnPropertyChanged("ShowMeanElevation");
                TrackStyleChange("ShowMeanElevation", value);
                UpdateLabelText();
            }
        }

        /// <summary>
        /// Stored even when the tin group is hidden; UpdateLabelText then leaves the line out while
        /// EnableTinProperties is collapsed, but LabelTable still includes it.
        /// </summary>
        public bool ShowNumberTriangles
        {
            get { return _currentStyle != null && _currentStyle.ShowNumberTriangles; }
            set
            {
                _currentStyle.ShowNumberTriangles = value;
                OnPropertyChanged("ShowNumberTriangles");
                TrackStyleChange("ShowNumberTriangles", value);
                UpdateLabelText();
            }
        }

        public bool ShowMaxTriangleArea
        {
            get { return _currentStyle != null && _currentStyle.ShowMaxTriangleArea; }
            set
            {
                _currentStyle.ShowMaxTriangleArea = value;
                OnPropertyChanged("ShowMaxTriangleArea");
                TrackStyleChange("ShowMaxTriangleArea", value);
                UpdateLabelText();
            }
        }
        public bool ShowMinTriangleArea
        {
            get { return _currentStyle != null && _currentStyle.ShowMinTriangleArea; }
            set
            {
                _currentStyle.ShowMinTriangleArea = value;
                OnPropertyChanged("ShowMinTriangleArea");
                TrackStyleChange("ShowMinTriangleArea", value);
                UpdateLabelText();
            }
        }
        public bool ShowMaxTriangleLength
        {
            get { return _currentStyle != null && _currentStyle.ShowMaxTriangleLength; }
            set
            {
                _currentStyle.ShowMaxTriangleLength = value;
                OnPropertyChanged("ShowMaxTriangleLength");
                TrackStyleChange("ShowMaxTriangleLength", value);
                UpdateLabelText();
            }
        }

        public bool ShowMinTriangleLength
        {
            get { return _currentStyle != null && _currentStyle.ShowMinTriangleLength; }
            set
            {
                _currentStyle.ShowMinTriangleLength = value;
                OnPropertyChanged("ShowMinTriangleLength");
                TrackStyleChange("ShowMinTriangleLength", value);
                UpdateLabelText();
            }
        }

        public bool Show2DSurfaceArea
        {
            get { return _currentStyle != null && _currentStyle.Show2DSurfaceArea; }
            set
            {
                _currentStyle.Show2DSurfaceArea = value;
                OnPropertyChanged("Show2DSurfaceArea");
                TrackStyleChange("Show2DSurfaceArea", value);
                UpdateLabelText();
            }
        }

        public bool Show3DSurfaceArea
        {
            get { return _currentStyle != null && _currentStyle.Show3DSurfaceArea; }
            set
            {
                _currentStyle.Show3DSurfaceArea = value;
                OnPropertyChanged("Show3DSurfaceArea");
                TrackStyleChange("Show3DSurfaceArea", value);
                UpdateLabelText();
            }
        }

        public bool ShowMinGradeSlope
        {
            get { return _currentStyle != null && _currentStyle.ShowMinGradeSlope; }
            set
            {
                _currentStyle.ShowMinGradeSlope = value;
                OnPropertyChanged("ShowMinGradeSlope");
                TrackStyleChange("ShowMinGradeSlope", value);
                UpdateLabelText();
            }
        }

        public bool ShowMaxGradeSlope
        {
            get { return _currentStyle != null && _currentStyle.ShowMaxGradeSlope; }
            set
            {
                _currentStyle.ShowMaxGradeSlope = value;
                OnPropertyChanged("ShowMaxGradeSlope");
                TrackStyleChange("ShowMaxGradeSlope", value);
                UpdateLabelText();
            }
        }

        public bool ShowMeanGradeSlope
        {
            get { return _currentStyle != null && _currentStyle.ShowMeanGradeSlope; }
            set
            {
                _currentStyle.ShowMeanGradeSlope = value;
                OnPropertyChanged("ShowMeanGradeSlope");
                TrackStyleChange("ShowMeanGradeSlope", value);
                UpdateLabelText();
            }
        }

        /// <summary>
        /// Included in the text preview only when EnableGridProperties is Visible, i.e. for
        /// GridOnly and GridVolumeOnly.
        /// </summary>
        public bool ShowGridSpacingX
        {
            get { return _currentStyle != null && _currentStyle.ShowGridSpacingX; }
            set
            {
                _currentStyle.ShowGridSpacingX = value;
                OnPropertyChanged("ShowGridSpacingX");
                TrackStyleChange("ShowGridSpacingX", value);
                UpdateLabelText();
            }
        }

        public bool ShowGridSpacingY
        {
            get { return _currentStyle != null && _currentStyle.ShowGridSpacingY; }
            set
            {
                _currentStyle.ShowGridSpacingY = value;
                OnPropertyChanged("ShowGridSpacingY");
                TrackStyleChange("ShowGridSpacingY", value);
                UpdateLabelText();
            }
        }

        public bool ShowOrientation
        {
            get { return _currentStyle != null && _currentStyle.ShowOrientation; }
            set
            {
                _currentStyle.ShowOrientation = value;
                OnPropertyChanged("ShowOrientation");
                TrackStyleChange("ShowOrientation", value);
                UpdateLabelText();
            }
        }

        /// <summary>
        /// Volume option. The preview shows its line only when EnableVolProperties is Visible, and
        /// LabelTable only when the surface is an IVolumeSurface.
        /// </summary>
        public bool ShowBaseSurface
        {
            get { return _currentStyle != null && _currentStyle.ShowBaseSurface; }
            set
            {
                _currentStyle.ShowBaseSurface = value;
                UpdateLabelText();
                OnPropertyChanged("ShowBaseSurface");
                TrackStyleChange("ShowBaseSurface", value);
            }
        }
        public bool ShowComparisonSurface
        {
            get { return _currentStyle != null && _currentStyle.ShowComparisonSurface; }
            set
            {
                _currentStyle.ShowComparisonSurface = value;
                OnPropertyChanged("ShowComparisonSurface");
                TrackStyleChange("ShowComparisonSurface", value);
                UpdateLabelText();
            }
        }

        public bool ShowCutFactor
        {
            get { return _currentStyle != null && _currentStyle.ShowCutFactor; }
            set
            {
                _currentStyle.ShowCutFactor = value;
                OnPropertyChanged("ShowCutFactor");
                TrackStyleChange("ShowCutFactor", value);
                UpdateLabelText();
            }
        }

        public bool ShowFillFactor
        {
            get { return _currentStyle != null && _currentStyle.ShowFillFactor; }
            set
            {
                _currentStyle.ShowFillFactor = value;
                OnPropertyChanged("ShowFillFactor");
                TrackStyleChange("ShowFillFactor", value);
                UpdateLabelText();
            }
        }

        public bool ShowCutVolAdj
        {
            get { return _currentStyle != null && _currentStyle.ShowCutVolAdj; }
            set
            {
                _currentStyle.ShowCutVolAdj = value;
                OnPropertyChanged("ShowCutVolAdj");
                TrackStyleChange("ShowCutVolAdj", value);
                UpdateLabelText();
            }
        }

        public bool ShowFillVolAdj
        {
            get { return _currentStyle != null && _currentStyle.ShowFillVolAdj; }
            set
            {
                _currentStyle.ShowFillVolAdj = value;
                OnPropertyChanged("ShowFillVolAdj");
                TrackStyleChange("ShowFillVolAdj", value);
                UpdateLabelText();
            }
        }

        public bool ShowNetVolAdj
        {
            get { return _currentStyle != null && _currentStyle.ShowNetVolAdj; }
            set
            {
                _currentStyle.ShowNetVolAdj = value;
                OnPropertyChanged("ShowNetVolAdj");
                TrackStyleChange("ShowNetVolAdj", value);
                UpdateLabelText();
            }
        }

        /// <summary>
        /// Last of the volume options; like the others, it can be set while no volume surface is
        /// bound, and then the preview line has an empty value.
        /// </summary>
        public bool ShowCutVol
        {
            get { return _currentStyle != null && _currentStyle.ShowCutVol; }
            set
            {
                _currentStyle.ShowCutVol = value;
                OnPropertyChanged("ShowCutVol");
                TrackStyleChange("ShowCutVol", value);
                UpdateLabelText();
            }
        }

        public bool ShowFillVol
        {
            get { return _currentStyle != null && _currentStyle.ShowFillVol; }
            set
            {
                _currentStyle.ShowFillVol = value;
                OnPropertyChanged("ShowFillVol");
                TrackStyleChange("ShowFillVol", value);
                UpdateLabelText();
            }
        }

        public bool ShowNetVol
        {
            get { return _currentStyle != null && _currentStyle.ShowNetVol; }
            set
            {
                _currentStyle.ShowNetVol = value;
                OnPropertyChanged("ShowNetVol");
                TrackStyleChange("ShowNetVol", value);
                UpdateLabelText();
            }
        }

        /// Style Location Properties
        public ObservableCollection<ListItem> TableLabelStyles => VmItemSources.TableStyles;
        /// <summary>
        /// These three lists come from the shared VmItemSources and are not copied; the getters
        /// below search them by item text.
        /// </summary>
        public ObservableCollection<ListItem> MTextLabelStyles => VmItemSources.TextStyles;
        public ObservableCollection<ListItem> MLeaderLabelStyles => VmItemSources.MLeaderStyles;

        /// <summary>
        /// Getter can change the style: if SelectedLabelStyleName is empty or not in the MText
        /// list, it is replaced by the first entry with non-empty text. First throws when no such
        /// entry exists.
        /// </summary>
        public string SelectedMTextLabelStyle
        {
            get
            {
                if (_currentStyle == null)
                    SetStyleDefault();

                // The three label-style properties share the single SelectedLabelStyleName field.
                // For example, with "StyleA" stored and present only in the MText list, reading
                // SelectedMLeaderLabelStyle replaces it with the first MLeader name.
                if (!string.IsNullOrEmpty(_currentStyle.SelectedLabelStyleName))
                {
                    if (MTextLabelStyles.Any(x => x.Text == _currentStyle.SelectedLabelStyleName))
                        return _currentStyle.SelectedLabelStyleName;
                }

                // The name substituted here is not tracked, so a fallback made while reading does
                // not count as a pending edit.
                _currentStyle.SelectedLabelStyleName = MTextLabelStyles.First(x => x.Text.Length > 0).Text;
                return _currentStyle.SelectedLabelStyleName;
            }
            set
            {
                // A null from the view is ignored entirely. With no style loaded, only the
                // notification is raised.
                if (value != null)
                {
                    if (_currentStyle != null)
                    {
                        _currentStyle.SelectedLabelStyleName = value;
                        TrackStyleChange("SelectedMTextLabelStyle", value);
                    }
                    OnPropertyChanged("SelectedMTextLabelStyle");
                }
            }
        }

        /// <summary>
        /// LabelType 0, 1 and 2 select the MText, MLeader and Table lists respectively; any other
        /// value shows none of them.
        /// </summary>
        public Visibility ShowMTextList
        {
            get
            {
                if (_currentStyle != null)
                {
                    if (_currentStyle.LabelType == 0)
                        return Visibility.Visible;
                }
                // Hidden, not Collapsed, so the unselected lists keep their layout space in WPF.
                return Visibility.Hidden;
            }
        }

        public Visibility ShowMLeaderList
        {
            get
            {
                if (_currentStyle != null)
                {
                    if (_currentStyle.LabelType == 1)
                        return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        public Visibility ShowTableList
        {
            get
            {
                if (_currentStyle != null)
                {
                    if (_currentStyle.LabelType == 2)
                        return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Same self-correcting read as SelectedMTextLabelStyle, but checked against the MLeader
        /// list.
        /// </summary>
        public string SelectedMLeaderLabelStyle
        {
            get
            {
                if (_currentStyle == null)
                    SetStyleDefault();

                if (!string.IsNullOrEmpty(_currentStyle.SelectedLabelStyleName))
                {
                    if (MLeaderLabelStyles.Any(x => x.Text == _currentStyle.SelectedLabelStyleName))
                        return _currentStyle.SelectedLabelStyleName;
                }

                // Overwrites the shared name, which also changes what the MText and Table getters
                // see next.
                _currentStyle.SelectedLabelStyleName = MLeaderLabelStyles.First(x => x.Text.Length > 0).Text;
                return _currentStyle.SelectedLabelStyleName;
            }
            set
            {
                if (value != null)
                {
                    if (_currentStyle != null)
                    {
                        _currentStyle.SelectedLabelStyleName = value;
                        TrackStyleChange("SelectedMLeaderLabelStyle", value);
                    }
                    OnPropertyChanged("SelectedMLeaderLabelStyle");
                }
            }
        }

        /// <summary>
        /// Same self-correcting read against the Table list; all three getters must not be read
        /// while a list lacks any non-empty entry.
        /// </summary>
        public string SelectedTableLabelStyle
        {
            get
            {
                if (_currentStyle == null)
                    SetStyleDefault();

                if (!string.IsNullOrEmpty(_currentStyle.SelectedLabelStyleName))
                {
                    if (TableLabelStyles.Any(x => x.Text == _currentStyle.SelectedLabelStyleName))
                        return _currentStyle.SelectedLabelStyleName;
                }

                // Writes the shared name as above; the next read of either of the other two
                // properties may replace it again.
                _currentStyle.SelectedLabelStyleName = TableLabelStyles.First(x => x.Text.Length > 0).Text;
                return _currentStyle.SelectedLabelStyleName;
            }
            set
            {
                if (value != null)
                {
                    if (_currentStyle != null)
                    {
                        _currentStyle.SelectedLabelStyleName = value;
                        TrackStyleChange("SelectedTableLabelStyle", value);
                    }
                    OnPropertyChanged("SelectedTableLabelStyle");
                }
            }
        }

        /// <summary>
        /// Layer for the created label. An unknown or empty stored layer name is replaced on read
        /// by the literal "0", which is not checked against VmItemSources.Layers.
        /// </summary>
        public string SelectedLabelLayer
        {
            get
            {
                if (_currentStyle == null)
                    SetStyleDefault();

                if (!string.IsNullOrEmpty(_currentStyle.SelectedLabelLayerName))
                {
                    if (VmItemSources.Layers.Any(x => x.Text == _currentStyle.SelectedLabelLayerName))
                        return _currentStyle.SelectedLabelLayerName;
                }

                // Changes the working style without tracking, like the label-style fallbacks.
                _currentStyle.SelectedLabelLayerName = "0";
                return _currentStyle.SelectedLabelLayerName;
            }
            // Unlike the label-style setters, a null value is stored and tracked here; as a null,
            // TrackStyleChange removes the entry instead of adding it.
            set
            {
                if (_currentStyle != null)
                {
                    _currentStyle.SelectedLabelLayerName = value;
                    TrackStyleChange("SelectedLabelLayer", value);
                }
                OnPropertyChanged("SelectedLabelLayer");
            }
        }

        /// <summary>
        /// Returns the text cached by UpdateLabelText; it is not recomputed on read.
        /// </summary>
        public string LabelText => _labelText;

        /// <summary>
        /// Builds one [caption, value] pair per enabled option, in a fixed order. Unlike
        /// UpdateLabelText it does not consult the Enable* visibilities, and with ReportAllCaps it
        /// uppercases captions and names cell by cell.
        /// </summary>
        public List<string[]> LabelTable
        {
            get
            {
                var list = new List<string[]>();

                // Without a surface the value cell is an empty string, so the table still lists
                // every enabled caption; for example two enabled options give two rows such as
                // [caption, ""].
                if (ShowSurfaceName)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatSurfaceName.ToUpperInvariant() : UIStrings.LabelSurfaceStatSurfaceName,
                        _surface != null ? (ReportAllCaps ? _surface.Name.ToUpperInvariant() : _surface.Name) : ""
                    });
                }

                if (ShowCurrentStyleName)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatCurrentStyleName.ToUpperInvariant() : UIStrings.LabelSurfaceStatCurrentStyleName,
                        _surface != null ? (ReportAllCaps ? _surface.Style.Name.ToUpperInvariant() : _surface.Style.Name) : ""
                    });
                }

                if (ShowRevisionNumber)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatRevisionNumber.ToUpperInvariant() : UIStrings.LabelSurfaceStatRevisionNumber,
                        _surface != null ? _surface.RevisionNumber.ToString() : ""
                    });
                }

                if (ShowNumberPoints)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatNumberPoints.ToUpperInvariant() : UIStrings.LabelSurfaceStatNumberPoints,
                        _surface != null ? _surface.NumberOfPoints.ToString() : ""
                    });
                }

                if (ShowMinXCoord)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatMinXCoord.ToUpperInvariant() : UIStrings.LabelSurfaceStatMinXCoord,
                        _surface != null ? _surface.MinXCoordinate.ToString() : ""
                    });
                }

                if (ShowMinYCoord)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatMinYCoord.ToUpperInvariant() : UIStrings.LabelSurfaceStatMinYCoord,
                        _surface != null ? _surface.MinYCoordinate.ToString() : ""
                    });
                }

                if (ShowMaxXCoord)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatMaxXCoord.ToUpperInvariant() : UIStrings.LabelSurfaceStatMaxXCoord,
                        _surface != null ? _surface.MaxXCoordinate.ToString() : ""
                    });
                }

                if (ShowMaxYCoord)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatMaxYCoord.ToUpperInvariant() : UIStrings.LabelSurfaceStatMaxYCoord,
                        _surface != null ? _surface.MaxYCoordinate.ToString() : ""
                    });
                }

                if (ShowMinElevation)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelMinElevation.ToUpperInvariant() : UIStrings.LabelMinElevation,
                        _surface != null ? _surface.MinElevation.ToString() : ""
                    });
                }

                if (ShowMaxElevation)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelMaxElevation.ToUpperInvariant() : UIStrings.LabelMaxElevation,
                        _surface != null ? _surface.MaxElevation.ToString() : ""
                    });
                }

                if (ShowMeanElevation)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatMeanElevation.ToUpperInvariant() : UIStrings.LabelSurfaceStatMeanElevation,
                        _surface != null ? _surface.MeanElevation.ToString() : ""
                    });
                }

                if (ShowNumberTriangles)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatNumberTriangles.ToUpperInvariant() : UIStrings.LabelSurfaceStatNumberTriangles,
                        _surface != null ? _surface.NumberOfTriangles.ToString() : ""
                    });
                }

                if (ShowMaxTriangleArea)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatMaxTriangleArea.ToUpperInvariant() : UIStrings.LabelSurfaceStatMaxTriangleArea,
                        _surface != null ? _surface.MaxTriangleArea.ToString() : ""
                    });
                }

                if (ShowMinTriangleArea)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatMinTriangleArea.ToUpperInvariant() : UIStrings.LabelSurfaceStatMinTriangleArea,
                        _surface != null ? _surface.MinTriangleArea.ToString() : ""
                    });
                }

                if (ShowMaxTriangleLength)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatMaxTriangleLength.ToUpperInvariant() : UIStrings.LabelSurfaceStatMaxTriangleLength,
                        _surface != null ? _surface.MaxTriangleLength.ToString() : ""
                    });
                }

                if (ShowMinTriangleLength)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatMinTriangleLength.ToUpperInvariant() : UIStrings.LabelSurfaceStatMinTriangleLength,
                        _surface != null ? _surface.MinTriangleLength.ToString() : ""
                    });
                }

                if (Show2DSurfaceArea)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStat2DSurfaceArea.ToUpperInvariant() : UIStrings.LabelSurfaceStat2DSurfaceArea,
                        _surface != null ? _surface.SurfaceArea2D.ToString() : ""
                    });
                }

                if (Show3DSurfaceArea)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStat3DSurfaceArea.ToUpperInvariant() : UIStrings.LabelSurfaceStat3DSurfaceArea,
                        _surface != null ? _surface.SurfaceArea3D.ToString() : ""
                    });
                }

                if (ShowMinGradeSlope)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatMinGradeSlope.ToUpperInvariant() : UIStrings.LabelSurfaceStatMinGradeSlope,
                        _surface != null ? _surface.MinGradeSlope.ToString() : ""
                    });
                }

                if (ShowMaxGradeSlope)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatMaxGradeSlope.ToUpperInvariant() : UIStrings.LabelSurfaceStatMaxGradeSlope,
                        _surface != null ? _surface.MaxGradeSlope.ToString() : ""
                    });
                }

                if (ShowMeanGradeSlope)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatMeanGradeSlope.ToUpperInvariant() : UIStrings.LabelSurfaceStatMeanGradeSlope,
                        _surface != null ? _surface.MeanGradeSlope.ToString() : ""
                    });
                }

                if (ShowGridSpacingX)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatGridSpacingX.ToUpperInvariant() : UIStrings.LabelSurfaceStatGridSpacingX,
                        _surface != null ? _surface.GridSpacingX.ToString() : ""
                    });
                }

                if (ShowGridSpacingY)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatGridSpacingY.ToUpperInvariant() : UIStrings.LabelSurfaceStatGridSpacingY,
                        _surface != null ? _surface.GridSpacingY.ToString() : ""
                    });
                }

                if (ShowOrientation)
                {
                    list.Add(new[]
                    {
                        ReportAllCaps ? UIStrings.LabelSurfaceStatOrientation.ToUpperInvariant() : UIStrings.LabelSurfaceStatOrientation,
                        _surface != null ? _surface.Orientation.ToString() : ""
                    });
                }


                // Volume rows are added only for an IVolumeSurface, so without a surface or with a
                // plain surface they are left out altogether, unlike the general rows above.
                if (_surface != null && (_surface is IVolumeSurface))
                {
                    var volSurface = (IVolumeSurface) _surface;
                    if (ShowBaseSurface)
                    {
                        list.Add(new[]
                        {
                            ReportAllCaps ? UIStrings.LabelSurfaceStatBaseSurface.ToUpperInvariant() : UIStrings.LabelSurfaceStatBaseSurface,
                            ReportAllCaps ? volSurface.BaseSurface.Name.ToUpperInvariant() : (volSurface.BaseSurface.Name)
                        });
                    }

                    if (ShowComparisonSurface)
                    {
                        list.Add(new[]
                        {
                            ReportAllCaps ? UIStrings.LabelSurfaceStatComparisonSurface.ToUpperInvariant() : UIStrings.LabelSurfaceStatComparisonSurface,
                            ReportAllCaps ? volSurface.ComparisonSurface.Name.ToUpperInvariant() : (volSurface.ComparisonSurface.Name)
                        });
                    }

                    if (ShowCutFactor)
                    {
                        list.Add(new[]
                        {
                            ReportAllCaps ? UIStrings.LabelSurfaceStatCutFactor.ToUpperInvariant() : UIStrings.LabelSurfaceStatCutFactor,
                            volSurface.CutFactor.ToString()
                        });
                    }

                    if (ShowFillFactor)
                    {
                        list.Add(new[]
                        {
                            ReportAllCaps ? UIStrings.LabelSurfaceStatFillFactor.ToUpperInvariant() : UIStrings.LabelSurfaceStatFillFactor,
                            volSurface.FillFactor.ToString()
                        });
                    }

                    if (ShowCutVolAdj)
                    {
                        list.Add(new[]
                        {
                            ReportAllCaps ? UIStrings.LabelSurfaceStatCutVolAdj.ToUpperInvariant() : UIStrings.LabelSurfaceStatCutVolAdj,
                            volSurface.CutVolumeAdj.ToString()
                        });
                    }

                    if (ShowFillVolAdj)
                    {
                        list.Add(new[]
                        {
                            ReportAllCaps ? UIStrings.LabelSurfaceStatFillVolAdj.ToUpperInvariant() : UIStrings.LabelSurfaceStatFillVolAdj,
                            volSurface.FillVolumeAdj.ToString()
                        });
                    }

                    if (ShowNetVolAdj)
                    {
                        list.Add(new[]
                        {
                            ReportAllCaps ? UIStrings.LabelSurfaceStatNetVolAdj.ToUpperInvariant() : UIStrings.LabelSurfaceStatNetVolAdj,
                            volSurface.NetVolumeAdj.ToString()
                        });
                    }

                    if (ShowCutVol)
                    {
                        list.Add(new[]
                        {
                            ReportAllCaps ? UIStrings.LabelSurfaceStatCutVol.ToUpperInvariant() : UIStrings.LabelSurfaceStatCutVol,
                            volSurface.CutVolume.ToString()
                        });
                    }

                    if (ShowFillVol)
                    {
                        list.Add(new[]
                        {
                            ReportAllCaps ? UIStrings.LabelSurfaceStatFillVol.ToUpperInvariant() : UIStrings.LabelSurfaceStatFillVol,
                            volSurface.FillVolume.ToString()
                        });
                    }

                    if (ShowNetVol)
                    {
                        list.Add(new[]
                        {
                            ReportAllCaps ? UIStrings.LabelSurfaceStatNetVol.ToUpperInvariant() : UIStrings.LabelSurfaceStatNetVol,
                            volSurface.NetVolume.ToString()
                        });
                    }
                }


                // With LinesAsColumns, the N rows of two cells become two rows of N cells.
                if (LinesAsColumns)
                    list = Transpose(list);

                return list;
            }
        }

        /// <summary>
        /// Swaps rows and columns for two-cell rows, e.g. [[A,1],[B,2],[C,3]] becomes
        /// [[A,B,C],[1,2,3]]. Each input row needs at least two cells.
        /// </summary>
        private List<string[]> Transpose(List<string[]> listToTranspose)
        {
            var newList = new List<string[]>();

            // An empty input yields two empty arrays, not an empty list, so the transposed result
            // always has two rows.
            var count = listToTranspose.Count;
            var col1 = new string[count];
            var col2 = new string[count];

            for (var i = 0; i < count; i++)
            {
                col1[i] = listToTranspose[i][0];
                col2[i] = listToTranspose[i][1];
            }

            newList.Add(col1);
            newList.Add(col2);


            return newList;
        }

        /// <summary>
        /// Rebuilt on every read, so each notification gives the view a new collection. Names that
        /// repeat are listed once, keeping the first.
        /// </summary>
        public ObservableCollection<ListItem> AvailableStyles
        {
            get
            {
                var runtimeStyles = new ObservableCollection<ListItem>();
                foreach (SurfaceStatisticLabelStyle style in StylesCollections.SurfaceStatisticLabels)
                {
                    // With a surface, only styles for AllSurfaces or for the working style's
                    // AppliesTo are offered. For example, with AppliesTo GridOnly, a TinOnly style
                    // is left out, while without a surface it would be listed.
                    if (_surface != null)
                    {
                        if (((style.AppliesTo == LorroRen.Enums.SurfaceSelectionType.AllSurfaces) ||
                             (style.AppliesTo == _currentStyle.AppliesTo)) && !runtimeStyles.Any(x => x.Text == style.Name))
                        {
                            runtimeStyles.Add(new ListItem(style.Name, Icons.StatsLabelStyle));
                        }
                    }
                    else
                    {
                        if (!runtimeStyles.Any(x => x.Text == style.Name))
                            runtimeStyles.Add(new ListItem(style.Name, Icons.StatsLabelStyle));
                    }
                }
                return runtimeStyles;
            }
        }

        /// <summary>
        /// The order is significant: AppliesTo, SelectedSurfaceType and the AppliesTo setter
        /// convert between list index and enum value, so inserting an entry shifts every mapping.
        /// </summary>
        public ObservableCollection<ListItem> SurfaceTypes => new ObservableCollection<ListItem>()
        {
            new ListItem(UIStrings.ComboSurfaceTypeAllSurfaces, Icons.Surface),
            new ListItem(UIStrings.ComboSurfaceTypeTinSurfaces, Icons.Surface),
            new ListItem(UIStrings.ComboSurfaceTypeGridSurfaces, Icons.SurfaceGrid),
            new ListItem(UIStrings.ComboSurfaceTypeTinVolumeSurfaces, Icons.SurfaceTinVol),
            new ListItem(UIStrings.ComboSurfaceTypeGridVolumeSurfaces, Icons.SurfaceGridVol)
        };

        /// <summary>
        /// Getter falls back to the first caption when no style is loaded; otherwise it uses the
        /// same index mapping as AppliesTo.
        /// </summary>
        public string SelectedSurfaceType
        {
            get { return _currentStyle != null ? SurfaceTypes[(int) _currentStyle.AppliesTo].Text : SurfaceTypes[0].Text; }
            set
            {
                // Reset first, so text that matches no caption leaves AllSurfaces and records no
                // tracked change. For example, the caption at index 4 stores
                // (SurfaceSelectionType)4 and is tracked as the caption text.
                _currentStyle.AppliesTo = LorroRen.Enums.SurfaceSelectionType.AllSurfaces;
                for (var i = 0; i < SurfaceTypes.Count; i++)
                {
                    if (SurfaceTypes[i].Text != value) continue;
                    _currentStyle.AppliesTo = (LorroRen.Enums.SurfaceSelectionType) i;
                    TrackStyleChange("SelectedSurfaceType", value);
                    break;
                }
                TriggerChanged("EnableTinProperties");
                TriggerChanged("EnableGridProperties");
                TriggerChanged("EnableTinGridExtended");
                TriggerChanged("EnableVolProperties");
                OnPropertyChanged("SelectedSurfaceType");
                if (_surface != null) TriggerChanged("AvailableStyles");
                OnPropertyChanged("CurrentStyleName");
                TriggerChanged("CurrentStyleName");
                UpdateLabelText();
            }
        }

        /// <summary>
        /// Reads true when no style is loaded, so the rows option is the default, and
        /// LinesAsColumns reads false in the same case.
        /// </summary>
        public bool LinesAsRows
        {
            get { return _currentStyle == null || _currentStyle.LinesAsRow; }
            set
            {
                _currentStyle.LinesAsRow = value;
                TrackStyleChange("LinesAsRows", value);
                OnPropertyChanged("LinesAsRows");
                // The first setter of the pair sets _updating and notifies the other. If the view
                // then writes the other property, its setter sees the flag, clears it and does not
                // notify back.
                if (!_updating)
                {
                    _updating = true;
                    OnPropertyChanged("LinesAsColumns");
                }
                else
                    _updating = false;
            }
        }

        /// <summary>
        /// Inverse view of the same LinesAsRow field. Only the LinesAsRows setter records a tracked
        /// change.
        /// </summary>
        public bool LinesAsColumns
        {
            get { return (_currentStyle != null) && !_currentStyle.LinesAsRow; }
            set
            {
                _currentStyle.LinesAsRow = !value;
                OnPropertyChanged("LinesAsColumns");
                if (!_updating)
                {
                    _updating = true;
                    OnPropertyChanged("LinesAsRows");
                }
                else
                    _updating = false;
            }
        }

        /// <summary>
        /// Stored and tracked but not used by either preview, so changing it does not rebuild the
        /// label text.
        /// </summary>
        public bool ScaleToDwg
        {
            get { return _currentStyle != null && _currentStyle.ScaleToDwg; }
            set
            {
                _currentStyle.ScaleToDwg = value;
                TrackStyleChange("ScaleToDwg", value);
                OnPropertyChanged("ScaleToDwg");
            }
        }

        /// <summary>
        /// Reads true when no style is loaded, making MText the default label type.
        /// </summary>
        public bool LabelAsMtext
        {
            get { return _currentStyle == null || _currentStyle.LabelType == 0; }
            set
            {
                // Setting false leaves LabelType alone; only the option set to true decides the
                // type. Both cases are still tracked, and as a bool the entry toggles with each
                // call.
                if (value)
                    _currentStyle.LabelType = 0;

                TrackStyleChange("LabelAsMtext", value);
                OnPropertyChanged("LabelAsMtext");
                TriggerChanged("SelectedMTextLabelStyle");
                TriggerChanged("LabelAsMLeader");
                TriggerChanged("LabelAsTable");
                TriggerChanged("SelectedLabelLayer");
                TriggerChanged("ShowMTextList");
                TriggerChanged("ShowMLeaderList");
                TriggerChanged("ShowTableList");
            }
        }

        /// <summary>
        /// LabelType 1. The notifications refresh the sibling options, the list visibilities and
        /// the layer, whose getter may replace an unknown layer with "0".
        /// </summary>
        public bool LabelAsMLeader
        {
            get { return (_currentStyle != null) && (_currentStyle.LabelType == 1); }
            set
            {
                if (value)
                    _currentStyle.LabelType = 1;

                TrackStyleChange("LabelAsMLeader", value);
                OnPropertyChanged("LabelAsMLeader");
                TriggerChanged("SelectedMLeaderLabelStyle");
                TriggerChanged("LabelAsMtext");
                TriggerChanged("LabelAsTable");
                TriggerChanged("SelectedLabelLayer");
                TriggerChanged("ShowMTextList");
                TriggerChanged("ShowMLeaderList");
                TriggerChanged("ShowTableList");
            }
        }

        /// <summary>
        /// LabelType 2. Its notification re-reads SelectedTableLabelStyle, which may rewrite the
        /// shared label-style name to the first Table entry.
        /// </summary>
        public bool LabelAsTable
        {
            get { return (_currentStyle != null) && (_currentStyle.LabelType == 2); }
            set
            {
                if (value)
                    _currentStyle.LabelType = 2;

                TrackStyleChange("LabelAsTable", value);
                OnPropertyChanged("LabelAsTable");
                TriggerChanged("SelectedTableLabelStyle");
                TriggerChanged("LabelAsMLeader");
                TriggerChanged("LabelAsMtext");
                TriggerChanged("SelectedLabelLayer");
                TriggerChanged("ShowMTextList");
                TriggerChanged("ShowMLeaderList");
                TriggerChanged("ShowTableList");
            }
        }

        /// <summary>
        /// Uppercasing applies at the end of UpdateLabelText to the whole preview and, in
        /// LabelTable, per cell, using the invariant culture.
        /// </summary>
        public bool ReportAllCaps
        {
            get => _currentStyle != null && _currentStyle.AllCaps;
            set
            {
                _currentStyle.AllCaps = value;
                TrackStyleChange("ReportAllCaps", value);
                OnPropertyChanged("ReportAllCaps");
                UpdateLabelText();
            }
        }

        /// <summary>
        /// Reads 0 with no style loaded. As a double it is always tracked as a replacement, so
        /// typing the original height back still leaves a pending edit.
        /// </summary>
        public double TextHeight {
            get => (_currentStyle == null) ? 0 : _currentStyle.LabelHeight;
            set
            {
                _currentStyle.LabelHeight = value;
                TrackStyleChange("TextHeight", value);
                OnPropertyChanged("TextHeight");
            }
        }

        /// <summary>
        /// Only the constructors set this to Visible; it stays at its default otherwise, e.g. in
        /// the first constructor when no saved style name matches.
        /// </summary>
        public Visibility ShowPreview
        {
            get => _showPreview;
            set
            {
                _showPreview = value;
                OnPropertyChanged("ShowPreview");
            }
        }

        /// <summary>
        /// WPF grid width for the preview column: "0" only when Collapsed, otherwise star sizing
        /// "*", so Hidden still takes space.
        /// </summary>
        public string ShowPreviewWidth => (_showPreview == Visibility.Collapsed) ? "0" : "*";

        /// <summary>
        /// Add and Rename need a typed name; Update is enabled only while the name box is empty, so
        /// the two modes never both apply.
        /// </summary>
        public bool EnableAddStyle => (_newStyleName.Length > 0);
        public bool EnableUpdateStyle => (_newStyleName.Length == 0);
        /// <summary>
        /// Computed from the filtered list, so with a surface bound it counts only the styles
        /// offered for that surface.
        /// </summary>
        public bool EnableDeleteStyle => (AvailableStyles.Count > 1);
        public bool EnableRenameStyle => (_newStyleName.Length > 0);

        /// <summary>
        /// Rebuilds the preview text from the enabled options. Each line is prefixed with
        /// Environment.NewLine and the first prefix is stripped at the end. Tin, grid, area and
        /// volume lines also require their Enable* group to be Visible.
        /// </summary>
        private void UpdateLabelText()
        {
            // Starts empty, so with no option enabled the preview is an empty string.
            _labelText = string.Empty;
            if (ShowSurfaceName)
                _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatSurfaceName + ": " + (_surface != null ? _surface.Name : "");

            if (ShowCurrentStyleName)
                _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatCurrentStyleName + ": " + (_surface != null ? _surface.Style.Name : "");

            if (ShowRevisionNumber)
                _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatRevisionNumber + ": " +
                              (_surface != null ? _surface.RevisionNumber.ToString() : "");

            if (ShowNumberPoints)
                _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatNumberPoints + ": " +
                              (_surface != null ? _surface.NumberOfPoints.ToString() : "");

            if (ShowMinXCoord)
                _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatMinXCoord + ": " +
                              (_surface != null ? _surface.MinXCoordinate.ToString() : "");

            if (ShowMinYCoord)
                _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatMinYCoord + ": " +
                              (_surface != null ? _surface.MinYCoordinate.ToString() : "");

            if (ShowMaxXCoord)
                _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatMaxXCoord + ": " +
                              (_surface != null ? _surface.MaxXCoordinate.ToString() : "");

            if (ShowMaxYCoord)
                _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatMaxYCoord + ": " +
                              (_surface != null ? _surface.MaxYCoordinate.ToString() : "");

            if (ShowMinElevation)
                _labelText += Environment.NewLine + UIStrings.CheckBoxMinElevation  + ": " +
                              (_surface != null ? _surface.MinElevation.ToString() : "");

            if (ShowMaxElevation)
                _labelText += Environment.NewLine + UIStrings.CheckBoxMaxElevation + ": " +
                              (_surface != null ? _surface.MaxElevation.ToString() : "");

            if (ShowMeanElevation)
                _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatMeanElevation + ": " +
                              (_surface != null ? _surface.MeanElevation.ToString() : "");

            // Nested check: the option must be set and the tin group visible; e.g.
            // ShowNumberTriangles with AppliesTo GridOnly adds no line.
            if (ShowNumberTriangles) 
                if (EnableTinProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatNumberTriangles + ": " +
                              (_surface != null ? _surface.NumberOfTriangles.ToString() : "");

            if (ShowMaxTriangleArea)
                if (EnableTinProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatMaxTriangleArea + ": " +
                                  (_surface != null ? _surface.MaxTriangleArea.ToString() : "");

            if (ShowMinTriangleArea)
                if (EnableTinProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatMinTriangleArea + ": " +
                                  (_surface != null ? _surface.MinTriangleArea.ToString() : "");

            if (ShowMaxTriangleLength)
                if (EnableTinProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatMaxTriangleLength + ": " +
                                  (_surface != null ? _surface.MaxTriangleLength.ToString() : "");

            if (ShowMinTriangleLength)
                if (EnableTinProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatMinTriangleLength + ": " +
                                  (_surface != null ? _surface.MinTriangleLength.ToString() : "");

            // Area and slope lines need EnableTinGridExtended, so a TinVolumeOnly style omits them
            // even when they are ticked.
            if (Show2DSurfaceArea)
                if (EnableTinGridExtended == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStat2DSurfaceArea + ": " +
                                  (_surface != null ? _surface.SurfaceArea2D.ToString() : "");

            if (Show3DSurfaceArea)
                if (EnableTinGridExtended == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStat3DSurfaceArea + ": " +
                                  (_surface != null ? _surface.SurfaceArea3D.ToString() : "");

            if (ShowMinGradeSlope)
                if (EnableTinGridExtended == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatMinGradeSlope + ": " +
                                  (_surface != null ? _surface.MinGradeSlope.ToString() : "");

            if (ShowMaxGradeSlope)
                if (EnableTinGridExtended == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatMaxGradeSlope + ": " +
                                  (_surface != null ? _surface.MaxGradeSlope.ToString() : "");

            if (ShowMeanGradeSlope)
                if (EnableTinGridExtended == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatMeanGradeSlope + ": " +
                                  (_surface != null ? _surface.MeanGradeSlope.ToString() : "");

            // Grid lines need EnableGridProperties; with AllSurfaces none of the tin, grid,
            // extended or volume lines can appear.
            if (ShowGridSpacingX)
                if (EnableGridProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatGridSpacingX + ": " +
                              (_surface != null ?  _surface.GridSpacingX.ToString() : "");

            if (ShowGridSpacingY)
                if (EnableGridProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatGridSpacingY + ": " +
                                  (_surface != null ? _surface.GridSpacingY.ToString() : "");

            if (ShowOrientation)
                if (EnableGridProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatOrientation + ": " +
                                  (_surface != null ? _surface.Orientation.ToString() : "");

            // Volume Type Objects
            IVolumeSurface volSurface = null;
            // Stays null for a plain surface, which turns the value part of each volume line into
            // an empty string while the caption is still written.
            if (_surface != null && _surface is IVolumeSurface)
                volSurface = (IVolumeSurface)_surface;

            // The value is the ToString of the surface object; LabelTable shows the Name of the
            // same surface instead.
            if (ShowBaseSurface)
                if (EnableVolProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatBaseSurface + ": " +
                                  (volSurface != null ? volSurface.BaseSurface.ToString() : "");

            if (ShowComparisonSurface)
                if (EnableVolProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatComparisonSurface + ": " +
                                  (volSurface != null ? volSurface.ComparisonSurface.ToString() : "");

            if (ShowCutFactor)
                if (EnableVolProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatCutFactor + ": " +
                                  (volSurface != null ? volSurface.CutFactor.ToString() : "");

            if (ShowFillFactor)
                if (EnableVolProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatFillFactor + ": " +
                                  (volSurface != null ? volSurface.FillFactor.ToString() : "");

            if (ShowCutVolAdj)
                if (EnableVolProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatCutVolAdj + ": " +
                                  (volSurface != null ? volSurface.CutVolumeAdj.ToString() : "");

            if (ShowFillVolAdj)
                if (EnableVolProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatFillVolAdj + ": " +
                                  (volSurface != null ? volSurface.FillVolumeAdj.ToString() : "");

            if (ShowNetVolAdj)
                if (EnableVolProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatNetVolAdj + ": " +
                                  (volSurface != null ? volSurface.NetVolumeAdj.ToString() : "");

            if (ShowCutVol)
                if (EnableVolProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatCutVol + ": " +
                                  (volSurface != null ? volSurface.CutVolume.ToString() : "");

            if (ShowFillVol)
                if (EnableVolProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatFillVol + ": " +
                                  (volSurface != null ? volSurface.FillVolume.ToString() : "");

            if (ShowNetVol)
                if (EnableVolProperties == Visibility.Visible)
                    _labelText += Environment.NewLine + UIStrings.LabelSurfaceStatNetVol + ": " +
                                  (volSurface != null ? volSurface.NetVolume.ToString() : "");

            // Removes the separator before the first line. For example, two lines give
            // "\r\nSurface: S1\r\nPoints: 120" on Windows, which becomes "Surface: S1\r\nPoints:
            // 120".
            if (_labelText.StartsWith(Environment.NewLine))
                _labelText = _labelText.Substring(Environment.NewLine.Length);

            // Applied after assembly, so captions and values are uppercased together, unlike
            // LabelTable, which uppercases only text cells.
            if (ReportAllCaps)
                _labelText = _labelText.ToUpperInvariant();

            TriggerChanged("LabelText");
            OnPropertyChanged("LabelText");
        }

        /// <summary>
        /// Sets the window chrome: the title and command name come from the same format string with
        /// a single space argument, the size is 900 wide by 750 high, help is shown, and the apply
        /// button reads as a create-label action.
        /// </summary>
        public void SetValuesFromSettings()
        {
            WindowTitle = string.Format(Commands.Cmd_SurfaceStatisticsLabelStyle_Text, " ");
            TriggerChanged("WindowTitle");

            CommandName = string.Format(Commands.Cmd_SurfaceStatisticsLabelStyle_Text, " ");
            TriggerChanged("CommandName");

            WindowIconPath = Ui.AppLogo;

            WindowHeight = 750;
            WindowWidth = 900;
            HelpVisibility = true;
            ButtonApplyText = UIStrings.ButtonCreateLabel;
        }


        /// <summary>
        /// Narrows the working style's AppliesTo to the bound surface's type. Requires both
        /// _surface and _currentStyle to be non-null.
        /// </summary>
        private void SetSurfaceType()
        {
            // Four surface types map one-to-one to the single-type selections, e.g.
            // TinVolumeSurface becomes TinVolumeOnly.
            switch (_surface.Type)
            {
                case LorroRen.Enums.SurfaceType.GridSurface:
                    _currentStyle.AppliesTo = LorroRen.Enums.SurfaceSelectionType.GridOnly;
                    break;
                case LorroRen.Enums.SurfaceType.GridVolumeSurface:
                    _currentStyle.AppliesTo = LorroRen.Enums.SurfaceSelectionType.GridVolumeOnly;
                    break;
                case LorroRen.Enums.SurfaceType.TinSurface:
                    _currentStyle.AppliesTo = LorroRen.Enums.SurfaceSelectionType.TinOnly;
                    break;
                case LorroRen.Enums.SurfaceType.TinVolumeSurface:
                    _currentStyle.AppliesTo = LorroRen.Enums.SurfaceSelectionType.TinVolumeOnly;
                    break;
                // Any other surface type leaves the style's AppliesTo as it was.
                default :
                    break;
            }
        }

        /// <summary>
        /// Called first in every constructor, while _currentStyle is still null. In that state each
        /// setter below skips the style and only raises its notification.
        /// </summary>
        private void SetDefaults()
        {
            // Once a style exists, the whole method does nothing, so it never overrides values
            // loaded from a stored style.
            if (_currentStyle == null)
            {
                if (MTextLabelStyles.Count > 0)
                    SelectedMTextLabelStyle = MTextLabelStyles[0].Text;
                if (MLeaderLabelStyles.Count > 0)
                    SelectedMLeaderLabelStyle = MLeaderLabelStyles[0].Text;
                if (TableLabelStyles.Count > 0)
                    SelectedTableLabelStyle = TableLabelStyles[0].Text;

                // Reads Layers[0] without a count check, so the layer list must contain at least
                // one entry at construction.
                SelectedLabelLayer = VmItemSources.Layers[0].Text;

                //LabelType
                if (_currentStyle != null)
                {
                    // Keeps LabelType within 0 to 2, the range the ShowMTextList, ShowMLeaderList
                    // and ShowTableList properties recognise.
                    if ((_currentStyle.LabelType < 0) || (_currentStyle.LabelType > 2))
                        _currentStyle.LabelType = 0;
                }
            }
        }

        /// <summary>
        /// Pushes every option of the given style through the public setters, so each one notifies,
        /// records a tracked change unless _isLoading is set, and rebuilds the preview.
        /// </summary>
        private void StoreStyle(SurfaceStatisticLabelStyle style)
        {
            ShowSurfaceName = style.ShowSurfaceName;
            ShowCurrentStyleName = style.ShowCurrentStyleName;
            ShowRevisionNumber = style.ShowRevisionNumber;
            ShowNumberPoints = style.ShowNumberPoints;
            ShowMinXCoord = style.ShowMinXCoord;
            ShowMinYCoord = style.ShowMinYCoord;
            ShowMaxXCoord = style.ShowMaxXCoord;
            ShowMaxYCoord = style.ShowMaxYCoord;
            ShowMinElevation = style.ShowMinElevation;
            ShowMaxElevation = style.ShowMaxElevation;
            ShowMeanElevation = style.ShowMeanElevation;
            ShowNumberTriangles = style.ShowNumberTriangles;
            ShowMaxTriangleArea = style.ShowMaxTriangleArea;
            ShowMinTriangleArea = style.ShowMinTriangleArea;
            ShowMaxTriangleLength = style.ShowMaxTriangleLength;
            ShowMinTriangleLength = style.ShowMinTriangleLength;
            Show2DSurfaceArea = style.Show2DSurfaceArea;
            Show3DSurfaceArea = style.Show3DSurfaceArea;
            ShowMinGradeSlope = style.ShowMinGradeSlope;
            ShowMaxGradeSlope = style.ShowMaxGradeSlope;
            ShowMeanGradeSlope = style.ShowMeanGradeSlope;
            ShowGridSpacingX = style.ShowGridSpacingX;
            ShowGridSpacingY = style.ShowGridSpacingY;
            ShowOrientation = style.ShowOrientation;
            ShowBaseSurface = style.ShowBaseSurface;
            ShowComparisonSurface = style.ShowComparisonSurface;
            ShowCutFactor = style.ShowCutFactor;
            ShowFillFactor = style.ShowFillFactor;
            ShowCutVolAdj = style.ShowCutVolAdj;
            ShowFillVolAdj = style.ShowFillVolAdj;
            ShowNetVolAdj = style.ShowNetVolAdj;
            ShowCutVol = style.ShowCutVol;
            ShowFillVol = style.ShowFillVol;
            ShowNetVol = style.ShowNetVol;

            // All three label-style setters receive the same name, because the style keeps only
            // one SelectedLabelStyleName; each getter then checks it against its own list.
            SelectedLabelLayer = style.SelectedLabelLayerName;
            SelectedMTextLabelStyle = style.SelectedLabelStyleName;
            SelectedMLeaderLabelStyle = style.SelectedLabelStyleName;
            SelectedTableLabelStyle = style.SelectedLabelStyleName;
            // Only the private field is set; _currentStyle.LabelType stays as it was, and the two
            // notifications re-read it from the working style.
            _labelType = style.LabelType;
            TriggerChanged("LabelAsMLeader");
            TriggerChanged("LabelAsTable");

            // Sets the row/column pair through LinesAsRows, so the _updating flag keeps
            // LinesAsColumns in step.
            LinesAsRows = style.LinesAsRow;
            TextHeight = style.LabelHeight;
            ReportAllCaps = style.AllCaps;
            ScaleToDwg = style.ScaleToDwg;
        }


        /// <summary>
        /// Raises change notifications for every bound option so the view re-reads the working
        /// style after it has been replaced. The ignore argument skips one property name, e.g.
        /// SetCurrentStyle passes CurrentStyleName.
        /// </summary>
        private void TriggerOptionUpdates(string ignore = "")
        {
            // Style Options
            if (ignore != "SelectedSurfaceType" && _surface == null)
                TriggerChanged("SelectedSurfaceType");
            if (ignore != "CurrentStyleName")
                TriggerChanged("CurrentStyleName");
            if (ignore != "ShowSurfaceName")
                TriggerChanged("ShowSurfaceName");
            if (ignore != "ShowCurrentStyleName")
                TriggerChanged("ShowCurrentStyleName");
            if (ignore != "ShowRevisionNumber")
                TriggerChanged("ShowRevisionNumber");
            if (ignore != "ShowNumberPoints")
                TriggerChanged("ShowNumberPoints");
            if (ignore != "ShowMinXCoord")
                TriggerChanged("ShowMinXCoord");
            if (ignore != "ShowMinYCoord")
                TriggerChanged("ShowMinYCoord");
            if (ignore != "ShowMaxXCoord")
                TriggerChanged("ShowMaxXCoord");
            if (ignore != "ShowMaxYCoord")
                TriggerChanged("ShowMaxYCoord");
            if (ignore != "ShowMinElevation")
                TriggerChanged("ShowMinElevation");
            if (ignore != "ShowMaxElevation")
                TriggerChanged("ShowMaxElevation");
            if (ignore != "ShowMeanElevation")
                TriggerChanged("ShowMeanElevation");
            if (ignore != "ShowNumberTriangles")
                TriggerChanged("ShowNumberTriangles");
            if (ignore != "ShowMaxTriangleArea")
                TriggerChanged("ShowMaxTriangleArea");
            if (ignore != "ShowMinTriangleArea")
                TriggerChanged("ShowMinTriangleArea");
            if (ignore != "ShowMaxTriangleLength")
                TriggerChanged("ShowMaxTriangleLength");
            if (ignore != "ShowMinTriangleLength")
                TriggerChanged("ShowMinTriangleLength");
            if (ignore != "Show2DSurfaceArea")
                TriggerChanged("Show2DSurfaceArea");
            if (ignore != "Show3DSurfaceArea")
                TriggerChanged("Show3DSurfaceArea");
            if (ignore != "ShowMinGradeSlope")
                TriggerChanged("ShowMinGradeSlope");
            if (ignore != "ShowMaxGradeSlope")
                TriggerChanged("ShowMaxGradeSlope");
            if (ignore != "ShowMeanGradeSlope")
                TriggerChanged("ShowMeanGradeSlope");
            if (ignore != "ShowGridSpacingX")
                TriggerChanged("ShowGridSpacingX");
            if (ignore != "ShowGridSpacingY")
                TriggerChanged("ShowGridSpacingY");
            if (ignore != "ShowOrientation")
                TriggerChanged("ShowOrientation");
            if (ignore != "ShowBaseSurface")
                TriggerChanged("ShowBaseSurface");
            if (ignore != "ShowComparisonSurface")
                TriggerChanged("ShowComparisonSurface");
            if (ignore != "ShowCutFactor")
                TriggerChanged("ShowCutFactor");
            if (ignore != "ShowFillFactor")
                TriggerChanged("ShowFillFactor");
            if (ignore != "ShowCutVolAdj")
                TriggerChanged("ShowCutVolAdj");
            if (ignore != "ShowFillVolAdj")
                TriggerChanged("ShowFillVolAdj");
            if (ignore != "ShowNetVolAdj")
                TriggerChanged("ShowNetVolAdj");
            if (ignore != "ShowCutVol")
                TriggerChanged("ShowCutVol");
            if (ignore != "ShowFillVol")
                TriggerChanged("ShowFillVol");
            if (ignore != "ShowNetVol")
                TriggerChanged("ShowNetVol");

            // Location Options
            if (ignore != "SelectedLabelLayer")
                TriggerChanged("SelectedLabelLayer");
            if (ignore != "SelectedMTextLabelStyle")
                TriggerChanged("SelectedMTextLabelStyle");
            if (ignore != "SelectedMLeaderLabelStyle")
                TriggerChanged("SelectedMLeaderLabelStyle");
            if (ignore != "SelectedTableLabelStyle")
                TriggerChanged("SelectedTableLabelStyle");

            // Formatting Options
            if (ignore != "LinesAsRows")
                TriggerChanged("LinesAsRows");
            if (ignore != "TextHeight")
                TriggerChanged("TextHeight");
            if (ignore != "ReportAllCaps")
                TriggerChanged("ReportAllCaps");
            if (ignore != "ScaleToDwg")
                TriggerChanged("ScaleToDwg");

            if (ignore != "LabelAsMtext")
                TriggerChanged("LabelAsMtext");
            if (ignore != "LabelAsMLeader")
                TriggerChanged("LabelAsMLeader");
            if (ignore != "LabelAsTable")
                TriggerChanged("LabelAsTable");


            // Rebuilt once here; UpdateLabelText notifies LabelText itself, and the list
            // visibilities are refreshed last because the label type may have changed.
            UpdateLabelText();
            TriggerChanged("LabelText");
            TriggerChanged("ShowMTextList");
            TriggerChanged("ShowMLeaderList");
            TriggerChanged("ShowTableList");
        }
        #endregion

        #region Style Changes

        /// <summary>
        /// Writes the working copy back by name: a new name adds it, an existing name replaces the
        /// entry and calls Update. Tracking is cleared afterwards in both cases.
        /// </summary>
        private void UpdateStyle()
        {
            // Presence is tested by Name, so a renamed working copy whose new name is not stored
            // is added as a new entry.
            if (!StylesCollections.SurfaceStatisticLabels.Contains(_currentStyle.Name))
            {
                StylesCollections.SurfaceStatisticLabels.Add(_currentStyle);
            }
            else
            {
                StylesCollections.SurfaceStatisticLabels[_currentStyle.Name] = _currentStyle;
                StylesCollections.SurfaceStatisticLabels.Update(_currentStyle);
            }
            // After saving, HasPendingEdits is false and PromptToSaveStyle no longer asks.
            ClearTracking();
        }

        /// <summary>
        /// Replaces the working copy with a clone of the named style, falling back to the first
        /// listed style for an empty name and to a new empty style when nothing matches.
        /// </summary>
        private void SetCurrentStyle(string styleName)
        {
            var name = string.IsNullOrEmpty(styleName) ? "" : styleName;
            // For example, "" with listed styles [A, B] gives name "A"; the lookup below then uses
            // the else branch and loads a clone of A.
            if ((AvailableStyles.Count > 0) & string.IsNullOrEmpty(name))
            {
                name = AvailableStyles[0].Text;
            }

            SurfaceStatisticLabelStyle newStyle;
            // For a non-empty styleName, name equals styleName, so both branches look up the same
            // name; they differ only for an empty styleName.
            if (AvailableStyles.Any(x => x.Text == styleName))
            {
                newStyle =
                    (SurfaceStatisticLabelStyle)
                    StylesCollections.SurfaceStatisticLabels.Where(x => x.Name == styleName)
                        .FirstOrDefault();
            }
            else
            {
                newStyle =
                    (SurfaceStatisticLabelStyle) 
                    StylesCollections.SurfaceStatisticLabels.Where(x => x.Name == name).FirstOrDefault();
            }
            // A name that matches no stored entry yields a fresh default style, whose Name may be
            // empty.
            if (newStyle == null)
                _currentStyle = new SurfaceStatisticLabelStyle();
            else
                _currentStyle = newStyle.Clone();

            TriggerChanged("SelectedSurfaceType");
            TriggerOptionUpdates("CurrentStyleName");
        }

        /// <summary>
        /// Creates a blank style whose ID is the collection count, then replaces it with the first
        /// listed stored style when there is one.
        /// </summary>
        private void SetStyleDefault()
        {
            // LabelType 0 makes the blank style an MText label.
            _currentStyle = new SurfaceStatisticLabelStyle() {ID = StylesCollections.SurfaceStatisticLabels.Count, LabelType = 0};
            // The stored entry is assigned as returned, without Clone.
            if (AvailableStyles.Count > 0)
                _currentStyle = (SurfaceStatisticLabelStyle)StylesCollections.SurfaceStatisticLabels.FirstOrDefault(x => x.Name == AvailableStyles[0].Text);
        }

        /// <summary>
        /// Sets every Show* flag at once for the select-all and deselect-all commands. It writes
        /// the style fields directly instead of the setters, so TrackStyleChange is not called and
        /// HasPendingEdits is not affected.
        /// </summary>
        private void CheckStyleOptions(bool checkValue)
        {
            _currentStyle.Show2DSurfaceArea = checkValue;
            _currentStyle.Show3DSurfaceArea = checkValue;
            _currentStyle.ShowBaseSurface = checkValue;
            _currentStyle.ShowComparisonSurface = checkValue;
            _currentStyle.ShowCurrentStyleName = checkValue;
            _currentStyle.ShowCutFactor = checkValue;
            _currentStyle.ShowCutVol = checkValue;
            _currentStyle.ShowCutVolAdj = checkValue;
            _currentStyle.ShowFillFactor = checkValue;
            _currentStyle.ShowFillVol = checkValue;
            _currentStyle.ShowFillVolAdj = checkValue;
            _currentStyle.ShowGridSpacingX = checkValue;
            _currentStyle.ShowGridSpacingY = checkValue;
            _currentStyle.ShowMaxElevation = checkValue;
            _currentStyle.ShowMaxGradeSlope = checkValue;
            _currentStyle.ShowMaxTriangleArea = checkValue;
            _currentStyle.ShowMaxTriangleLength = checkValue;
            _currentStyle.ShowMaxXCoord = checkValue;
            _currentStyle.ShowMaxYCoord = checkValue;
            _currentStyle.ShowMeanElevation = checkValue;
            _currentStyle.ShowMeanGradeSlope = checkValue;
            _currentStyle.ShowMinElevation = checkValue;
            _currentStyle.ShowMinGradeSlope = checkValue;
            _currentStyle.ShowMinTriangleArea = checkValue;
            _currentStyle.ShowMinTriangleLength = checkValue;
            _currentStyle.ShowMinXCoord = checkValue;
            _currentStyle.ShowMinYCoord = checkValue;
            _currentStyle.ShowNetVol = checkValue;
            _currentStyle.ShowNetVolAdj = checkValue;
            _currentStyle.ShowNumberPoints = checkValue;
            _currentStyle.ShowNumberTriangles = checkValue;
            _currentStyle.ShowOrientation = checkValue;
            _currentStyle.ShowRevisionNumber = checkValue;
            _currentStyle.ShowSurfaceName = checkValue;
            // Notifies each option so the checkboxes redraw; this call also rebuilds the preview,
            // as does the line after it.
            TriggerOptionUpdates();
            UpdateLabelText();
        }
        #endregion

        #region Commands

        /// <summary>
        /// Saves only when something is tracked; with no pending edits the command does nothing.
        /// </summary>
        public ICommand UpdateStyleCommand =>
            _updateStyle ?? (_updateStyle = new RelayCommand(x =>
            {
                if (CurrentStyleHasChanged)
                    UpdateStyle();
            }));

        /// <summary>
        /// Renames the stored entry that matches the working style's name, then reloads it under
        /// the new name and empties the name box.
        /// </summary>
        public ICommand RenameStyleCommand =>
            _renameStyle ?? (_renameStyle = new RelayCommand(x =>
            {
                var oldStyleName = _currentStyle.Name;
                // Only the first entry with the old name is renamed; each entry is cast to
                // SurfaceStatisticLabelStyle.
                for (var i = 0; i < StylesCollections.SurfaceStatisticLabels.Count; i++)
                {
                    var thisStyle =
                        StylesCollections.SurfaceStatisticLabels[i] as SurfaceStatisticLabelStyle;
                    if (thisStyle.Name == oldStyleName)
                    {
                        thisStyle.Name = _newStyleName;
                        _currentStyle.Name = _newStyleName;
                        StylesCollections.SurfaceStatisticLabels.Update(thisStyle);
                        break;
                    }
                }

                TriggerChanged("AvailableStyles");
                // Goes through the CurrentStyleName setter, so pending edits are offered for
                // saving before a fresh clone of the renamed entry replaces the working copy.
                CurrentStyleName = _newStyleName;
                NewStyleName = "";
            }));

        /// <summary>
        /// Saves the working copy, including unsaved edits, as a new stored style under
        /// NewStyleName and switches to it.
        /// </summary>
        public ICommand AddStyleCommand =>
            _addStyle ?? (_addStyle = new RelayCommand(x =>
            {
                if (NewStyleName.Length > 0)
                {
                    // Names must be unique: an existing name shows an error and nothing is added.
                    if (StylesCollections.SurfaceStatisticLabels.Any(y => y.Name == NewStyleName))
                    {
                        MelmevexMessageBox.Show(Globals.Application.AppData.AppName,
                            UIStrings.MessageBoxTitleStyleInUse, UIStrings.MessageBoxStyleExistsUseAnother,
                            MelmevexMessageBox.MelmevexMessageBoxImages.Error, null,
                            MelmevexMessageBox.MelmevexMessageBoxResults.Ok,
                            MelmevexMessageBox.MelmevexMessageBoxResults.Ok);
                        return;
                    }
                    // A clone is stored, so the working copy and the new entry stay separate
                    // objects.
                    var newStyle = _currentStyle.Clone();
                    newStyle.Name = NewStyleName;
                    // The ID is the collection count before adding, e.g. 3 when three styles
                    // exist.
                    newStyle.ID = StylesCollections.SurfaceStatisticLabels.Count;
                    StylesCollections.SurfaceStatisticLabels.Add(newStyle);
                    TriggerChanged("AvailableStyles");
                    // Cleared before switching so the CurrentStyleName setter does not ask to save
                    // the edits, which now live in the new style; the previous style keeps its
                    // stored values.
                    ClearTracking();
                    CurrentStyleName = NewStyleName;
                    NewStyleName = "";
                }
                else
                    MelmevexMessageBox.Show(Globals.Application.AppData.AppName,
                        UIStrings.MessageBoxTitleStyleEmpty, UIStrings.MessageBoxStyleNeedsName,
                        MelmevexMessageBox.MelmevexMessageBoxImages.Error, null,
                        MelmevexMessageBox.MelmevexMessageBoxResults.Ok,
                        MelmevexMessageBox.MelmevexMessageBoxResults.Ok);
            }));

        /// <summary>
        /// Removes the stored entry matching the working style's name and switches to the first
        /// remaining style.
        /// </summary>
        public ICommand DeleteStyleCommand =>
            _deleteStyle ?? (_deleteStyle = new RelayCommand(x =>
            {
                // Stops at the first match, so if two entries share a name, only one is removed.
                for (var i = 0; i < StylesCollections.SurfaceStatisticLabels.Count; i++)
                {
                    if (StylesCollections.SurfaceStatisticLabels[i].Name == _currentStyle.Name)
                    {
                        StylesCollections.SurfaceStatisticLabels.Remove(i);
                        break;
                    }
                }
                TriggerChanged("AvailableStyles");
                ClearTracking();
                // Reads index 0 after removal, so at least one style must remain;
                // EnableDeleteStyle reports true only while more than one style is listed.
                CurrentStyleName = StylesCollections.SurfaceStatisticLabels[0].Name;
                OnPropertyChanged("CurrentStyleName");
            }));

        public ICommand SelectAllCommand =>
            _selectAll ?? (_selectAll = new RelayCommand(x =>
            {
                CheckStyleOptions(true);
            }));

        /// <summary>
        /// Clears every statistic option, again without recording pending edits.
        /// </summary>
        public ICommand DeselectAllCommand =>
            _deselectAll ?? (_deselectAll = new RelayCommand(x =>
            {
                CheckStyleOptions(false);
            }));

        /// <summary>
        /// Wraps the inherited navigation command so pending edits are offered for saving first; a
        /// null parameter makes it do nothing.
        /// </summary>
        public ICommand CommandPrevious
        {
            get
            {
                return _previous ?? (_previous = new RelayCommand(x =>
                {
                    // PromptToSaveStyle returns true on every path, so in practice only a null
                    // parameter stops the call to the base command.
                    if (x == null || !PromptToSaveStyle()) return;
                    base.CommandPrevious.Execute(x);
                }));
            }
        }

        /// <summary>
        /// Same save-before-moving wrapper for the inherited next command.
        /// </summary>
        public ICommand CommandNext
        {
            get
            {
                return _next ?? (_next = new RelayCommand(x =>
                {
                    if (x == null || !PromptToSaveStyle()) return;
                    base.CommandNext.Execute(x);
                }));
            }
        }

        /// <summary>
        /// Same wrapper for the inherited select command; the inherited behaviour runs only after
        /// the prompt has saved or discarded the tracked edits.
        /// </summary>
        public ICommand CommandSelect
        {
            get
            {
                return _select ?? (_select = new RelayCommand(x =>
                {
                    if (x == null || !PromptToSaveStyle()) return;
                    base.CommandSelect.Execute(x);
                }));
            }
        }

        /// <summary>
        /// Same wrapper for cancel, so unsaved edits can still be saved before the dialog's cancel
        /// action runs.
        /// </summary>
        public ICommand CommandCancel
        {
            get
            {
                return _cancel ?? (_cancel = new RelayCommand(x =>
                {
                    if (x == null || !PromptToSaveStyle()) return;
                    base.CommandCancel.Execute(x);
                }));
            }
        }
        #endregion
    }
}
