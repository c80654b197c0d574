/*
 * Backs the dialog that imports surface labels. The caller fills the surface lists and the three
 * label lists; the dialog then shows a count summary and a panel for each non-empty label kind,
 * and the user picks a target surface and which kinds to import. Apply is enabled only once a
 * surface name is selected. The select command closes the window with a true dialog result, so the
 * caller can read the chosen surface and flags. Changing LabelType re-raises notifications for the
 * count text and the three selection flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using BridaLor.Views;
using CalviVex.Graphics;
using CalviVex.Localization;
using CalviVex.Modules;

namespace BridaLor.ViewModels
{
	public class VmImportSurfaceLabels : VmSurfContainerBase
	{
		#region Properties
		/// <summary>
		/// Starts as contour; each assignment, even of the same value, notifies and then calls
		/// TriggerUpdates.
		/// </summary>
		private LabelType _labelType = LabelType.SurfaceContour;
		public LabelType LabelType
		{
			get
			{
				return _labelType;
			}
			set
			{
				_labelType = value;
				OnPropertyChanged("LabelType");
                TriggerUpdates();

			}
		}
        public List<ISurface> Surfaces { get; set; } = new List<ISurface>();
        public List<ISurface> XRefSurfaces { get; set; } = new List<ISurface>();
        /// <summary>
        /// The three label lists feed LabelCountText and the three panel visibility properties.
        /// </summary>
        public List<VmImportContourGroup> ContourLabelList { get; set; } = new List<VmImportContourGroup>();
        public List<VmImportSlopeLabel> SlopeLabelList { get; set; } = new List<VmImportSlopeLabel>();
        public List<VmImportElevationLabel> ElevationLabelList { get; set; } = new List<VmImportElevationLabel>();
        /// <summary>
        /// Summarises the list sizes, not the selection flags. The first line holds the total, and
        /// the second names each non-empty kind in the order elevation, contour, slope, separated
        /// by a comma and three spaces. With 2 elevation, 0 contour and 3 slope labels, the total
        /// is 5, and the second line has the elevation entry, the separator and the slope entry.
        /// </summary>
        public string LabelCountText
        {
            get
            {
                var count = ElevationLabelList.Count + SlopeLabelList.Count + ContourLabelList.Count;
                
                var sbTop = UIStrings.LabelContentLabeImportCount + " " + count.ToString() + System.Environment.NewLine;
                var sbBottom ="";

                if (ElevationLabelList.Count > 0)
                {
                    // count is reused here for the per-kind figure after the total has been
                    // written.
                    count = ElevationLabelList.Count;
                    sbBottom += String.Format(UIStrings.LabelContentLabelType, ObjectNames.SurfaceLabelElevation, count);
                }


                if (ContourLabelList.Count > 0)
                {
                    count = ContourLabelList.Count;
                    if (sbBottom.Length > 0)
                        sbBottom += ",   ";
                    sbBottom += String.Format(UIStrings.LabelContentLabelType, ObjectNames.SurfaceLabelContour, count);
                }

                if (SlopeLabelList.Count > 0)
                {
                    count = SlopeLabelList.Count;
                    if (sbBottom.Length > 0)
                        sbBottom += ",   ";
                    sbBottom += String.Format(UIStrings.LabelContentLabelType, ObjectNames.SurfaceLabelSlope, count);
                }
                return sbTop + sbBottom;
            }
        }
        /// <summary>
        /// Backing fields for the three import flags and the three expander states; all start true.
        /// </summary>
        private bool _importSpots = true;
        private bool _expandSpots = true;
        public bool ExpandSpots
        {
            get { return _expandSpots; }
            set
            {

                // Notifies only on a real change, as the other expander and selection setters do.
                if (_expandSpots != value)
                {
                    _expandSpots = value;
                    OnPropertyChanged("ExpandSpots");
                }
            }
        }
        private bool _importSlopes = true;
        private bool _expandSlopes = true;
        private bool _expandContours = true;

        public bool ExpandSlopes
        {
            get { return _expandSlopes; }
            set
            {
                if (_expandSlopes != value)
                {
                    _expandSlopes = value;
                    OnPropertyChanged("ExpandSlopes");
                }
            }
        }

        private bool _importContours = true;
        public bool ExpandContours
        {
            get { return _expandContours; }
            set
            {
                if (_expandContours != value)
                {
                    _expandContours = value;
                    OnPropertyChanged("ExpandContours");
                }
            }
        }

        private bool _includeXRefSurfaces = false;
        public bool IncludeXRefSurfaces
        {
            get
            {
                return _includeXRefSurfaces;
            }
            set
            {
                _includeXRefSurfaces = value;
                OnPropertyChanged("IncludeXRefSurfaces");
                // SurfaceNames depends on this flag, so its change is raised here to make the
                // binding rebuild the list.
                TriggerChanged("SurfaceNames");
            }
        }
        public bool SelectSpotElevation
        {
            get 
            { 
                return _importSpots; 
            }
            set
            {
                // A changed value also re-raises LabelCountText.
                if (value != _importSpots)
                {
                    _importSpots = value;
                    OnPropertyChanged("SelectSpotElevation");
                    TriggerChanged("LabelCountText");
                }
            }
        }
        public bool SelectSlopeLabel 
        {
            get
            {
                return _importSlopes;
            }
            set
            {
                if (_importSlopes != value)
                {
                    _importSlopes = value;
                    OnPropertyChanged("SelectSlopeLabel");
                    TriggerChanged("LabelCountText");
                }
            }
        }
        public bool SelectContourLabel
        {
            get
            {
                return _importContours;
            }
            set
            {
                if (_importContours != value)
                {
                    _importContours = value;
                    OnPropertyChanged("SelectContourLabel");
                    TriggerChanged("LabelCountText");
                }
            }
        }
        /// <summary>
        /// Collapses the spot elevation panel when there are no elevation labels; the slope and
        /// contour panels follow the same rule with their own lists.
        /// </summary>
        public Visibility ShowSpotElevationPanel
        {
            get
            {
                if (ElevationLabelList.Count == 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }

            }
        }
        public Visibility ShowSlopeLabelPanel
        {
            get
            {
                if (SlopeLabelList.Count == 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }
        public Visibility ShowContourLabelPanel
        {
            get
            {
                if (ContourLabelList.Count == 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }

            }
        }
        /// <summary>
        /// Builds a fresh, name-sorted list on every read. Each local surface of one of the four
        /// handled types gets an icon for its type, and surfaces of any other type are left out.
        /// Referenced surfaces are added with the reference icon only when IncludeXRefSurfaces is
        /// on and no entry already has the same name. A local surface and a referenced one with the
        /// same name therefore appear once, with the local icon.
        /// </summary>
        public ObservableCollection<ListItem> SurfaceNames
        {
            get
            {
                var result = new ObservableCollection<ListItem>();

                foreach (var surface in Surfaces)
                {
                    switch (surface.Type)
                    {

                        case SurfaceType.TinSurface:
                            result.Add(new ListItem(surface.Name, Icons.Surface, 20, 20));
                            break;
                        case SurfaceType.GridSurface:
                            result.Add(new ListItem(surface.Name, Icons.SurfaceGrid, 20, 20));
                            break;
                        case SurfaceType.TinVolumeSurface:
                            result.Add(new ListItem(surface.Name, Icons.SurfaceTinVol, 20, 20));
                            break;
                        case SurfaceType.GridVolumeSurface:
                            result.Add(new ListItem(surface.Name, Icons.SurfaceGridVol, 20, 20));
                            break;
                    }
                }

                if (_includeXRefSurfaces)
                {
                    foreach (var surface in XRefSurfaces)
                    {
                        if (!result.Any(x => x.Text == surface.Name))
                        {
                            result.Add(new ListItem(surface.Name, Icons.SurfaceXref , 20, 20));
                        }
                    }
                }
               
                // Sorting uses the default string comparison on the displayed text.
                result = new ObservableCollection<ListItem>(result.OrderBy(x => x.Text));
                return result;
            }
        }
        private string _selectedSurface = "";
        public string SelectedSurface
        {
            get
            {
                return _selectedSurface;
            }
            set
            {
                _selectedSurface = value;
                OnPropertyChanged("SelectedSurface");
                // An empty or null name disables Apply, so the dialog cannot be confirmed without
                // a target surface.
                ButtonApplyIsEnabled = !string.IsNullOrEmpty(_selectedSurface);
            }
        }
		#endregion
        #region Constructors
        public VmImportSurfaceLabels()
        {
            SetDefaults();
        }

		#endregion
        /// <summary>
        /// Called from the LabelType setter so the view re-reads the count text and the three
        /// flags.
        /// </summary>
        public void TriggerUpdates()
        {
            OnPropertyChanged("LabelCountText");
            OnPropertyChanged("SelectContourLabel");
            OnPropertyChanged("SelectSlopeLabel");
            OnPropertyChanged("SelectSpotElevation");
        }
        /// <summary>
        /// Sizes the window at 800 by 350 and shows help. Apply starts disabled until
        /// SelectedSurface is set, and the title is set only when an application object exists.
        /// </summary>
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

            if (Globals.Application != null)
                WindowTitle = Globals.Application.AppData.AppName + " | " + UIStrings.WindowTitleImportSurfaceLabels;

            CommandName = UIStrings.WindowTitleImportSurfaceLabels;
            ButtonApplyIsEnabled = false;

            TriggerChanged("CommandName");
            TriggerChanged("WindowHeight");
            TriggerChanged("WindowWidth");

            CommandIconPath = "pack://application:,,,/CalviVex;component/Resources/Cmd_ILabel_256x256.png";
            WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/AppLogo_256x256.png";
        }
        #region Events
        private ICommand _close;
        public ICommand CommandSelect
        {
            get
            {
                // Created once and cached. The command parameter must be the dialog Window, since
                // it is cast directly. A null parameter does nothing; otherwise the dialog result
                // is set to true before the window closes.
                return _close ?? (_close = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        var v = (Window)x;
                        v.DialogResult = true;

                        v.Close();
                    }

                }));
            }
        }
        private ICommand _helpClick;
        public ICommand HelpClick
        {
            get
            {
                // Opens the shared import/export labels help with the import-specific text.
                return _helpClick ?? (_helpClick = new RelayCommand(x =>
                {
                    DialogHelper.ShowImportExportLabelsHelp(UIStrings.LabelImportLabelHelp);

                }));
            }
        }
        #endregion
    }
}
