/*
 * Backs a dialog where the user picks surfaces and spot-elevation, slope and contour label styles
 * to export. Callers fill the public surface and label lists, and the getters rebuild display
 * collections from them on every read. Setters raise change notifications for the properties that
 * depend on them, so the count text, surface list and Apply button stay in step with the user's
 * choices. CommandSelect reads the list-box selections from the hosted user control, maps the
 * chosen names back to objects in SelectedSurfaces and SelectedStyles, and closes the dialog with
 * DialogResult true.
 */
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using CalviVex.Graphics;
using CalviVex.Localization;
using CalviVex.Modules;
using BridaLor.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BridaLor.ViewModels
{
    public class VmExportSurfaceLabels : VmSurfContainerBase
    {
        /// <summary>
        /// The three style fields hold the name picked for each label kind; null or empty means
        /// nothing is picked for that kind.
        /// </summary>
        private string _selectedSpotStyle;
        private string _selectedSlopeStyle;
        private string _selectedContourStyle;
        /// <summary>
        /// All four flags start true, so on first display external-reference surfaces are listed
        /// and all three label kinds are ticked.
        /// </summary>
        private bool _includeXRefSurfaces = true;
        private bool _selectSpots = true;
        private bool _selectSlopes = true;
        private bool _selectContours = true;

        #region Properties
        public List<ISurface> Surfaces { get; set; } = new List<ISurface>();
        public List<ISurface> XRefSurfaces { get; set; } = new List<ISurface>();
        public List<ISurface> SelectedSurfaces { get; set; } = new List<ISurface>();
        public List<ISurfaceContourLabelGroup> ContourLabelList { get; set; } = new List<ISurfaceContourLabelGroup>();
        public List<ISurfaceSlopeLabel> SlopeLabelList { get; set; } = new List<ISurfaceSlopeLabel>();
        public List<ISurfaceElevationLabel> ElevationLabelList { get; set; } = new List<ISurfaceElevationLabel>();
        public List<ILabelBase> SelectedStyles { get; set; } = new List<ILabelBase>();
        public LabelType LabelType { get; set; } = LabelType.SurfaceContourGroup;

        public bool IncludeXRefSurfaces
        {
            get => _includeXRefSurfaces;
            // Also notifies SurfaceNames, because that getter adds or leaves out the
            // external-reference surfaces depending on this flag.
            set
            {
                _includeXRefSurfaces = value;
                OnPropertyChanged(nameof(IncludeXRefSurfaces));
                TriggerChanged(nameof(SurfaceNames));
            }
        }
        public string LabelCountText
        {
            // The first line always counts every label in all three lists, whatever is ticked. The
            // second line lists only the kinds that are ticked and have a non-empty style. For
            // example, with 3 elevation, 2 slope and 5 contour labels, and only spots and contours
            // ticked with styles, the total is 10 and the second line holds the elevation part (3)
            // and the contour part (5).
            get
            {
                int elabelCount = ElevationLabelList.Count + SlopeLabelList.Count + ContourLabelList.Count;
                string _labelCountString = UIStrings.LabelContentLabelCount + " " + elabelCount.ToString() + Environment.NewLine;

                string _labelTypeCountString = "";
                if (_selectSpots & !string.IsNullOrEmpty(_selectedSpotStyle))
                {
                    elabelCount = ElevationLabelList.Count;
                    _labelTypeCountString += string.Format(UIStrings.LabelContentLabelType, ObjectNames.SurfaceLabelElevation, elabelCount);
                }
                if (_selectSlopes & !string.IsNullOrEmpty(_selectedSlopeStyle))
                {
                    elabelCount = SlopeLabelList.Count;
                    // A comma and three spaces go between parts only once a previous part exists,
                    // so no separator leads the line.
                    if (_labelTypeCountString.Length > 0)
                        _labelTypeCountString += ",   ";
                    _labelTypeCountString += string.Format(UIStrings.LabelContentLabelType, ObjectNames.SurfaceLabelSlope, elabelCount);
                }
                if (_selectContours & !string.IsNullOrEmpty(_selectedContourStyle))
                {
                    elabelCount = ContourLabelList.Count;
                    if (_labelTypeCountString.Length > 0)
                        _labelTypeCountString += ",   ";
                    _labelTypeCountString += string.Format(UIStrings.LabelContentLabelType, ObjectNames.SurfaceLabelContour, elabelCount);
                }

                _labelCountString += _labelTypeCountString;
                return _labelCountString;
            }
        }
        public bool SelectSpotElevation
        {
            get => _selectSpots;
            set
            {
                // Notifications are raised only on a real change. The matching style property is
                // notified as well, so bindings that depend on the tick box can refresh.
                if (_selectSpots != value)
                {
                    _selectSpots = value;
                    OnPropertyChanged(nameof(SelectSpotElevation));
                    TriggerChanged(nameof(SelectedSpotElevationStyle));
                    TriggerChanged(nameof(LabelCountText));
                }
            }
        }
        public bool SelectSlopeLabel
        {
            get => _selectSlopes;
            set
            {
                if (_selectSlopes != value)
                {
                    _selectSlopes = value;
                    OnPropertyChanged(nameof(SelectSlopeLabel));
                    TriggerChanged(nameof(SelectedSlopeStyle));
                    TriggerChanged(nameof(LabelCountText));
                }
            }
        }
        public bool SelectContourLabel
        {
            get => _selectContours;
            set
            {
                if (_selectContours != value)
                {
                    _selectContours = value;
                    OnPropertyChanged(nameof(SelectContourLabel));
                    TriggerChanged(nameof(SelectedContourStyle));
                    TriggerChanged(nameof(LabelCountText));
                }
            }
        }
        public ObservableCollection<ListItem> SurfaceNames
        {
            get
            {
                // A new collection is built on each read, so a TriggerChanged on this property
                // hands the binding a freshly sorted list.
                ObservableCollection<ListItem> _surfaceNames = new ObservableCollection<ListItem>();

                foreach (ISurface surface in Surfaces)
                {
                    // Each local surface gets an icon by its type. A surface whose type matches
                    // none of the four cases is not listed.
                    switch (surface.Type)
                    {
                        case SurfaceType.TinSurface:
                            _surfaceNames.Add(new ListItem(surface.Name, Icons.Surface, 20, 20, ""));
                            break;

                        case SurfaceType.GridSurface:
                            _surfaceNames.Add(new ListItem(surface.Name, Icons.SurfaceGrid, 20, 20, ""));
                            break;
                        case SurfaceType.TinVolumeSurface:
                            _surfaceNames.Add(new ListItem(surface.Name, Icons.SurfaceTinVol, 20, 20, ""));
                            break;
                        case SurfaceType.GridVolumeSurface:
                            _surfaceNames.Add(new ListItem(surface.Name, Icons.SurfaceGridVol, 20, 20, ""));
                            break;
                    }
                }
                if (_includeXRefSurfaces)
                {
                    foreach (ISurface surface in XRefSurfaces)
                    {
                        // An external-reference surface is added only when no local surface, or
                        // earlier reference, has the same name. Each name therefore appears once,
                        // and the local entry wins.
                        if (!_surfaceNames.Any(x => x.Text == surface.Name))
                            _surfaceNames.Add(new ListItem(surface.Name, Icons.SurfaceXref, 20, 20, ""));
                    }
                }
                // Sorted by display text, so local and reference surfaces are interleaved
                // alphabetically, not grouped.
                _surfaceNames = new ObservableCollection<ListItem>(_surfaceNames.OrderBy(x => x.Text));
                return _surfaceNames;
            }
        }
        public string SelectedSpotElevationStyle 
        {
            get => _selectedSpotStyle;
            set
            {
                _selectedSpotStyle = value;
                OnPropertyChanged(nameof(SelectedSpotElevationStyle));
                // Apply is enabled while any one of the three style names is non-empty. Clearing
                // the spot style while a slope style is still set therefore leaves the button
                // enabled.
                if (!string.IsNullOrEmpty(_selectedSpotStyle) | !string.IsNullOrEmpty(_selectedSlopeStyle) | !string.IsNullOrEmpty(_selectedContourStyle))
                    ButtonApplyIsEnabled = true;
                else
                    ButtonApplyIsEnabled = false;

                // The count text depends on the style names, because a kind with an empty style is
                // left out of its second line.
                TriggerChanged(nameof(LabelCountText));
            } 
        }
        public string SelectedSlopeStyle 
        { 
            get => _selectedSlopeStyle; 
            set 
            { 
                _selectedSlopeStyle = value;
                OnPropertyChanged(nameof(SelectedSlopeStyle));
                if (!string.IsNullOrEmpty(_selectedSpotStyle) | !string.IsNullOrEmpty(_selectedSlopeStyle) | !string.IsNullOrEmpty(_selectedContourStyle))
                    ButtonApplyIsEnabled = true;
                else
                    ButtonApplyIsEnabled = false;

                TriggerChanged(nameof(LabelCountText));
            } 
        }
        public string SelectedContourStyle 
        { 
            get => _selectedContourStyle; 
            set
            {
                _selectedContourStyle = value;
                OnPropertyChanged(nameof(SelectedContourStyle));
                if (!string.IsNullOrEmpty(_selectedSpotStyle) | !string.IsNullOrEmpty(_selectedSlopeStyle) | !string.IsNullOrEmpty(_selectedContourStyle))
                    ButtonApplyIsEnabled = true;
                else
                    ButtonApplyIsEnabled = false;

                TriggerChanged(nameof(LabelCountText));
            } 
        }

        public ObservableCollection<ListItem> ContourStyleNames
        {
            get
            {
                ObservableCollection<ListItem> _styleNames = new ObservableCollection<ListItem>();

                // Labels sharing a name collapse into one entry, keeping first-seen order; unlike
                // SurfaceNames, this list is not sorted.
                foreach (ISurfaceContourLabelGroup label in ContourLabelList)
                {
                    if (!_styleNames.Any(x => x.Text == label.Name))
                        _styleNames.Add(new ListItem(label.Name, Icons.LabelStyle, 20, 20, ""));
                }

                return _styleNames;
            }
        }
        public ObservableCollection<ListItem> SpotElevationStyleNames
        {
            get
            {
                ObservableCollection<ListItem> _styleNames = new ObservableCollection<ListItem>();

                // Same name de-duplication as the contour list, drawn from the elevation labels.
                foreach (ISurfaceElevationLabel label in ElevationLabelList)
                {
                    if (!_styleNames.Any(x => x.Text == label.Name))
                        _styleNames.Add(new ListItem(label.Name, Icons.LabelStyle, 20, 20, ""));
                }

                return _styleNames;
            }
        }
        public ObservableCollection<ListItem> SlopeStyleNames
        {
            get
            {
                ObservableCollection<ListItem> _styleNames = new ObservableCollection<ListItem>();

                // Same name de-duplication as the contour list, drawn from the slope labels.
                foreach (ISurfaceSlopeLabel label in SlopeLabelList)
                {
                    if (!_styleNames.Any(x => x.Text == label.Name))
                        _styleNames.Add(new ListItem(label.Name, Icons.LabelStyle, 20, 20, ""));
                }

                return _styleNames;
            }
        }
        #endregion

        public VmExportSurfaceLabels()
        {
            // Window size, title, icons and a disabled Apply button are set before any style is
            // chosen.
            SetDefaults();
        }

        #region Methods
        public void SetDefaults()
        {
            WindowHeight = 350;
            WindowMinHeight = 350;
            WindowHeight = 350;
            WindowMinHeight = 350;
            WindowWidth = 800;
            WindowWidth = 800;
            WindowMinWidth = 800;
            HelpVisibility = true;

            // The title gets the application name prefix only when the global application object
            // exists; otherwise WindowTitle is left as it was.
            if (Globals.Application != null)
                WindowTitle = Globals.Application.AppData.AppName + " | " + UIStrings.WindowTitleExportSurfaceLabels;

            CommandName = UIStrings.WindowTitleExportSurfaceLabels;
            ButtonApplyIsEnabled = false;

            // Notified explicitly so a view already bound to the base-class properties picks up
            // the new values.
            TriggerChanged(nameof(CommandName));
            TriggerChanged(nameof(WindowHeight));
            TriggerChanged(nameof(WindowWidth));
            CommandIconPath = "pack://application:,,,/CalviVex;component/Resources/Cmd_ELabel_256x256.png";
            WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/AppLogo_256x256.png";
        }
        #endregion

        #region Commands      
         
        private ICommand _close;
        public ICommand CommandSelect
        {
            get
            {
                // The command is created on first read and cached in the field, so every later
                // read returns the same instance.
                return _close ?? (_close = new RelayCommand(x =>
                {
                    if(x != null)
                    {
                        // The command parameter is expected to be the dialog window; the explicit
                        // cast throws for any other non-null object.
                        Window window = (Window)x;
                        // Selections are read only when the window is the container dialog hosting
                        // this export control as the first child of its ContentGrid. For any other
                        // window the code skips straight to closing with DialogResult true.
                        if (window.GetType() == typeof(Dlg_Container))
                        {
                            Grid _container = window.FindName("ContentGrid") as Grid;
                            if (_container.Children[0].GetType() == typeof(ucExportSurfaceLabels))
                            {
                                ucExportSurfaceLabels _uc = _container.Children[0] as ucExportSurfaceLabels;
                                if(_uc != null)
                                {
                                    ListBox lbSurfaces = _uc.FindName("lbSurfaces") as ListBox;
                                    ListBox lbSpotStyles = _uc.FindName("lbSpotStyles") as ListBox;
                                    ListBox lbSlopeStyles = _uc.FindName("lbSlopeStyles") as ListBox;
                                    ListBox lbContourStyles = _uc.FindName("lbContourStyles") as ListBox;

                                    if (lbSurfaces != null)
                                    {
                                        if(lbSurfaces.SelectedItems.Count > 0)
                                        {
                                            // Each selected name is resolved against both lists,
                                            // so a name present as both a local and a reference
                                            // surface yields both objects.
                                            SelectedSurfaces = new List<ISurface>();
                                            foreach (ListItem lItem in lbSurfaces.SelectedItems)
                                            {
                                                if (IncludeXRefSurfaces)
                                                    SelectedSurfaces.Add(XRefSurfaces.FirstOrDefault(y => y.Name == lItem.Text));
                                                SelectedSurfaces.Add(Surfaces.FirstOrDefault(y => y.Name == lItem.Text));
                                            }

                                            // A failed lookup leaves a null entry. The loop runs
                                            // backwards so RemoveAt does not shift entries still
                                            // to be checked.
                                            for (int i = SelectedSurfaces.Count - 1; i >= 0; i--)
                                            {
                                                if (SelectedSurfaces[i] == null)
                                                    SelectedSurfaces.RemoveAt(i);
                                            }
                                        }
                                        else if (lbSurfaces.SelectedItems.Count == 0)
                                        {
                                            // With no surface selected, every local surface is
                                            // taken; reference surfaces are not included in this
                                            // case.
                                            SelectedSurfaces = new List<ISurface>(Surfaces);
                                        }                                      
                                    }

                                    // Styles of a kind are collected only while its tick box is
                                    // on. Each selected name maps to the first label in that list
                                    // with the same name.
                                    if (SelectSpotElevation && lbSpotStyles != null && lbSpotStyles.SelectedItems.Count > 0)
                                    {
                                        foreach (ListItem lItem in lbSpotStyles.SelectedItems)
                                        {
                                            SelectedStyles.Add(ElevationLabelList.FirstOrDefault(y => y.Name == lItem.Text));
                                        }
                                    }

                                    if (SelectSlopeLabel && lbSlopeStyles != null && lbSlopeStyles.SelectedItems.Count > 0)
                                    {
                                        foreach (ListItem lItem in lbSlopeStyles.SelectedItems)
                                        {
                                            SelectedStyles.Add(SlopeLabelList.FirstOrDefault(y => y.Name == lItem.Text));
                                        }
                                    }
                                    if (SelectContourLabel && lbContourStyles != null && lbContourStyles.SelectedItems.Count > 0)
                                    {
                                        foreach (ListItem lItem in lbContourStyles.SelectedItems)
                                        {
                                            SelectedStyles.Add(ContourLabelList.FirstOrDefault(y => y.Name == lItem.Text));
                                        }
                                    }

                                    // If no style of any kind was collected, an information box is
                                    // shown and the method returns before DialogResult is set, so
                                    // the dialog stays open.
                                    if (SelectedStyles.Count <= 0)
                                    {
                                        UiUtility.ShowMessageBoxInfo(UIStrings.WindowTitleExportSurfaceLabels,
                                            MessageStrings.MessageExportLabelsNoLabelStylesSelectedMain,
                                            MessageStrings.MessageExportLabelsNoLabelStylesSelectedSub,
                                            null);
                                        return;
                                    }
                                }
                            }                                
                        }                        
                        window.DialogResult = true;
                        window.Close();
                    }                                          
                }));
            }
        }

        private ICommand _helpClick;
        public ICommand HelpClick
        {
            get
            {
                // Created once on first read, like CommandSelect, and opens the shared
                // import/export labels help with this dialog's help text.
                return _helpClick ?? (_helpClick = new RelayCommand(x =>
                {                    
                    DialogHelper.ShowImportExportLabelsHelp(UIStrings.LabelExportLabelHelp);
                }));
            }
        }
        #endregion Commands
    }
}
