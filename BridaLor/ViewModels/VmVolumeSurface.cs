/*
 * View model for the dialog that defines a new volume surface from a base surface and a comparison
 * surface, or shows an existing one read only. Each settable property records its previous value
 * on an undo stack, keyed by the property's own name, before changing, unless a rollback is
 * replaying. RollbackChanges restores those values through reflection and ConfirmChanges discards
 * them. Any change to either surface name reruns CheckSurfaceNames, which enables Apply only for
 * two distinct assigned surfaces. The boundary command picks a polyline from the drawing, and the
 * select command checks the fields before closing, with a true result, the window passed as its
 * parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using MELMEVEX_AppCoreResources.Core;
using LorroRen.Interfaces;
using CalviVex.Modules;
using CalviVex.Localization;

namespace BridaLor.ViewModels
{
    /// <summary>
    /// This class holds the view model functions and member variables for
    /// the add volume surface window
    /// </summary>
    public class VmVolumeSurface : VmSurfContainerBase
    {
        #region Private Member Variables

        /// <summary>
        /// Set only by the existing-surface constructor; it stays null for a new surface.
        /// </summary>
        private IVolumeSurface _volumeSurface;

        private IPolyline _polyline;

        /// <summary>
        /// Each entry pairs a property name with the value that property held before a set. The
        /// name must match a public property exactly, because RollbackChanges looks it up by
        /// reflection; renaming a property without changing its string would make rollback fail on
        /// that entry.
        /// </summary>
        private Stack<Tuple<string, object>> undoStack = new Stack<Tuple<string, object>>();

        /// <summary>
        /// True only while RollbackChanges replays old values, so the setters skip pushing those
        /// values back onto the stack.
        /// </summary>
        private bool _undoing;

        /// <summary>
        /// Set only by the existing-surface constructor and exposed through ReadOnly.
        /// </summary>
        private bool _isReadOnly;

        // Private member variables
        private string _name; 
        private string _description;
        private string _styleName;
        private string _baseSurfaceName;
        private string _comparisonSurfaceName;
        private string _type;
        /// <summary>
        /// Cut, fill and mid-ordinate start at 1.0, and the boundary starts non-destructive with
        /// the text NULL until a boundary is picked; among these, the existing-surface constructor
        /// overwrites only cut and fill.
        /// </summary>
        private double _cutFactor = 1.0;
        private double _fillFactor = 1.0;
        private bool _nonDestructiveBoundary = true;
        private string _outerBoundaryName = "NULL";
        private double _midOrdinateDistance = 1.0;
        private bool _allowVolumeSurfaces;

        // Specialized private member variables
        private bool _updatingSurfaceName = false;

        private ICommand _boundary;
        private ICommand _close;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets/sets the surface name
        /// </summary>
        public string Name
        {            
            get => _name;
            set
            {
                if (!_undoing)
                {
                    // An entry is pushed even when the new value equals the old one, so the stack
                    // grows with every set, not just every change; the same holds for each
                    // property below.
                    undoStack.Push(new Tuple<string, object>("Name", _name));
                }
                _name = value;
                OnPropertyChanged("Name");
            }
        }


        /// <summary>
        /// Gets/sets the surface description
        /// </summary>
        public string Description
        {
            get => _description;
            set
            {
                if (!_undoing)
                {
                    undoStack.Push(new Tuple<string, object>("Description", _description));
                }
                _description = value;
                OnPropertyChanged("Description");
            }
        }


        /// <summary>
        /// Gets/sets the surface style name
        /// </summary>
        public string StyleName
        {
            get => _styleName;
            set
            {
                if (!_undoing)
                {
                    undoStack.Push(new Tuple<string, object>("StyleName", _styleName));
                }
                _styleName = value;
                OnPropertyChanged("StyleName");
            }
        }

        /// <summary>
        /// Gets/sets the base surface name
        /// </summary>
        public string BaseSurfaceName
        {
            get => _baseSurfaceName;
            set
            {
                // Run the member var assignment and the checksurfacenames
                // _updatingSurfaceName prevents re-entry
                if (!_updatingSurfaceName)
                {
                    // While either surface-name setter runs, this flag makes any nested assignment
                    // to either name, such as one from a binding reacting to the change notice,
                    // return without storing or recording it.
                    _updatingSurfaceName = true;
                    if (!_undoing)
                    {
                        undoStack.Push(new Tuple<string, object>("BaseSurfaceName", _baseSurfaceName));
                    }
                    _baseSurfaceName = value;
                    OnPropertyChanged("BaseSurfaceName");
                    // Runs after the new name is stored, so the Apply check sees the new value.
                    CheckSurfaceNames();
                    _updatingSurfaceName = false;
                }
            }
        }

        /// <summary>
        /// Gets/sets the comparison surface name
        /// </summary>
        public string ComparisonSurfaceName
        {
            get => _comparisonSurfaceName;
            set
            {
                // Run the member var assignment and the checksurfacenames
                // _updatingSurfaceName prevents re-entry
                if (!_updatingSurfaceName)
                {
                    _updatingSurfaceName = true;
                    if (!_undoing)
                    {
                        undoStack.Push(new Tuple<string, object>("ComparisonSurfaceName", _comparisonSurfaceName));
                    }
                    _comparisonSurfaceName = value;
                    OnPropertyChanged("ComparisonSurfaceName");
                    CheckSurfaceNames();
                    _updatingSurfaceName = false;
                }                
            }
        }

        /// <summary>
        /// Gets/sets the cut multication factor
        /// </summary>
        public double CutFactor
        {
            get => _cutFactor;
            set
            {
                if (!_undoing)
                {
                    undoStack.Push(new Tuple<string, object>("CutFactor", _cutFactor));
                }
                _cutFactor = value;
                OnPropertyChanged("CutFactor");
            }
        }

        /// <summary>
        /// Gets/sets the fill multiplication factor
        /// </summary>
        public double FillFactor
        {
            get => _fillFactor;
            set
            {
                if (!_undoing)
                {
                    undoStack.Push(new Tuple<string, object>("FillFactor", _fillFactor));
                }
                _fillFactor = value;
                OnPropertyChanged("FillFactor");
            }
        }

        /// <summary>
        /// Gets/sets the nondestructive outer boundary ischecked
        /// </summary>
        public bool NonDestructiveBoundary
        {
            get => _nonDestructiveBoundary;
            set
            {
                if (!_undoing)
                {
                    undoStack.Push(new Tuple<string, object>("NonDestructiveBoundary", _nonDestructiveBoundary));
                }
                _nonDestructiveBoundary = value;
                OnPropertyChanged("NonDestructiveBoundary");
            }
        }

        /// <summary>
        /// Gets/sets the outer boundary handle
        /// </summary>
        public string OuterBoundaryName
        {
            get => _outerBoundaryName;
            set
            {
                if (!_undoing)
                {
                    undoStack.Push(new Tuple<string, object>("OuterBoundaryName", _outerBoundaryName));
                }
                _outerBoundaryName = value;
                OnPropertyChanged("OuterBoundaryName");
            }
        }

        /// <summary>
        /// Gets/sets the minimum mid-ordinate distance
        /// </summary>
        public double MidOrdinateDistance
        {
            get => _midOrdinateDistance;
            set
            {
                if (!_undoing)
                {
                    undoStack.Push(new Tuple<string, object>("MidOrdinateDistance", _midOrdinateDistance));
                }
                _midOrdinateDistance = value;
                OnPropertyChanged("MidOrdinateDistance");
            }
        }
        
        /// <summary>
        /// Gets/sets whether the dialog is allowing volume surfaces
        /// to be selected instead of just TIN surfaces.
        /// </summary>
        public bool AllowVolumeSurfaces
        {
            get => _allowVolumeSurfaces;
            set
            {
                if (!_undoing)
                {
                    undoStack.Push(new Tuple<string, object>("AllowVolumeSurfaces", _allowVolumeSurfaces));
                }
                _allowVolumeSurfaces = value;
                OnPropertyChanged("AllowVolumeSurfaces");
                // Both filtered lists depend on this flag, so their change notices make bound
                // combo boxes read the new source.
                TriggerChanged("FilteredComparisonSurfaceList");
                TriggerChanged("FilteredBaseSurfaceList");
            }
        }

        /// <summary>
        /// Get/set the boundary object id
        /// </summary>
        public IPolyline BoundaryObject
        {
            get => _polyline;
            set
            {
                if (!_undoing)
                {
                    undoStack.Push(new Tuple<string, object>("BoundaryObject", _polyline));
                }
                _polyline = value;
                OnPropertyChanged("BoundaryObject");
            }
        }

        /// <summary>
        /// Get/set the object type
        /// </summary>
        public string Type
        {
            get => _type;
            set
            {
                if (!_undoing)
                {
                    undoStack.Push(new Tuple<string, object>("Type", _type));
                }
                _type = value;
                OnPropertyChanged("Type");
            }
        }


        public bool ReadOnly => _isReadOnly;


        public ObservableCollection<ListItem> FilteredBaseSurfaceList
        {
            get
            {
                // Add the base surfaces and not assigned
                var retVal = new ObservableCollection<ListItem>();
                // Each read builds a new collection copied from the shared source: all surfaces
                // when volume surfaces are allowed, otherwise only the non-volume ones, each with
                // the not-assigned entry.
                var source = VmItemSources.SurfacesWithNotAssigned;

                if (!_allowVolumeSurfaces)
                    source = VmItemSources.NonVolumeSurfacesWithNotAssigned;

                foreach (var srfc in source)
                {
                    retVal.Add(srfc);
                }


                return retVal;
            }
        }


        public ObservableCollection<ListItem> FilteredComparisonSurfaceList
        {
            get
            {
                // Add the comparison surfaces and not assigned
                var retVal = new ObservableCollection<ListItem>();
                // Reads the same source as the base list, so for a given flag value both lists
                // hold the same entries.
                var source = VmItemSources.SurfacesWithNotAssigned;

                if (!_allowVolumeSurfaces)
                    source = VmItemSources.NonVolumeSurfacesWithNotAssigned;

                foreach (var srfc in source)
                {
                    retVal.Add(srfc);
                }                
                
                return retVal;
            }
        }

        /// <summary>
        /// Gets the type list
        /// </summary>
        public ObservableCollection<ListItem> TypeList => new ObservableCollection<ListItem>
        {
            new ListItem(UIStrings.SurfaceTypeTinVolume, "", ""),
            new ListItem(UIStrings.SurfaceTypeGridVolume, "", "")
        };
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public VmVolumeSurface()
        {
            // SetDefaults reads the first entry of both filtered lists, so base and comparison
            // start as the same surface, and CheckSurfaceNames leaves Apply disabled until the
            // user picks two different ones.
            SetDefaults();
            // Written to the field, so the default type (the first of the two types) adds no undo
            // entry.
            _type = TypeList[0].Text;
            CheckSurfaceNames();
        }

        /// <summary>
        /// Constructor to show information on an existing surface
        /// </summary>
        public VmVolumeSurface(IVolumeSurface volumeSurface)
        {
            // Fields are written directly rather than through the setters, so opening an existing
            // surface records nothing to roll back and these writes raise no change notices.
            SetDefaults();
            _isReadOnly = true;
            _volumeSurface = volumeSurface;

            _name = volumeSurface.Name;
            _description = volumeSurface.Description;

            // A missing style, base surface or comparison surface keeps the value SetDefaults
            // chose.
            if (volumeSurface.Style != null)
            {
                _styleName = volumeSurface.Style.Name;
            }


            // Do checking for surfaces being null
            if (volumeSurface.BaseSurface != null)
            {
                _baseSurfaceName = volumeSurface.BaseSurface.Name;
            }

            if (volumeSurface.ComparisonSurface != null)
            {
                _comparisonSurfaceName = volumeSurface.ComparisonSurface.Name;
            }
            
            _cutFactor = volumeSurface.CutFactor;
            _fillFactor = volumeSurface.FillFactor;

            _name = volumeSurface.Name;
            // The type text is taken from SurfaceTypeList at the enum's integer position, with the
            // reference-only suffix added after a dash, so the enum order must match that list.
            _type = VmItemSources.SurfaceTypeList[(int)volumeSurface.Type].Text + " - " + UIStrings.DataGridAppendForReferenceOnly;

            CheckSurfaceNames();
        }
        #endregion

        #region Member Functions

        private void CheckSurfaceNames()
        {
            // Example: base EG with comparison FG enables Apply; EG with EG, or either name set to
            // the not-assigned text, disables it.
            ButtonApplyIsEnabled = !(BaseSurfaceName == UIStrings.ListItemNotAssigned ||
                                       ComparisonSurfaceName == UIStrings.ListItemNotAssigned ||
                                       BaseSurfaceName == ComparisonSurfaceName);
        }


        /// <summary>
        /// Initializes the baseSurface ItemSource so it can be filtered to 
        /// ensure that the two comboboxes do not try to name the same surface.
        /// </summary>
        private ICollectionView BaseSurfaceList()
        {
            var surface = VmItemSources.SurfacesWithNotAssigned;

            // Change the surfaces to use the non-volume surfaces
            if (!_allowVolumeSurfaces)
            {
                surface = VmItemSources.NonVolumeSurfacesWithNotAssigned;
            }
                
            // The default view is shared by every binding on the same collection, so the filter,
            // grouping and sorting set here apply to them too; when both methods receive the same
            // source, the filter set later replaces the earlier one.
            var view = CollectionViewSource.GetDefaultView(surface);
            view.Filter = FilterBaseSurfaceList;
            view.GroupDescriptions.Add(new PropertyGroupDescription("Text"));
            view.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
            return view;
        }


        /// <summary>
        /// Initializes the comparison ItemSource so it can be filtered to 
        /// ensure that the two comboboxes do not try to name the same surface.
        /// </summary>
        private ICollectionView ComparisonSurfaceList()
        {
            var surface = VmItemSources.SurfacesWithNotAssigned;

            // Change the surfaces to use the non-volume surfaces as needed
            if (!_allowVolumeSurfaces)
            {
                surface = VmItemSources.NonVolumeSurfacesWithNotAssigned; 
            } 

            var view = CollectionViewSource.GetDefaultView(surface);            

            view.Filter = FilterComparisonSurfaceList;
            view.GroupDescriptions.Add(new PropertyGroupDescription("Text"));
            view.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));

            return view;
        }

        private bool FilterBaseSurfaceList(object obj)
        {
            // Objects that are not list items always pass the filter.
            if (!(obj is ListItem listItem)) return true;
            if (!string.IsNullOrEmpty(ComparisonSurfaceName))
            {
                if (listItem.Text != UIStrings.ListItemNotAssigned)
                    return true;

                if (listItem.Text == ComparisonSurfaceName)
                    return false;
            }

            return true;
        }


        private bool FilterComparisonSurfaceList(object obj)
        {
            if (!(obj is ListItem listItem)) return true;
            if (!string.IsNullOrEmpty(BaseSurfaceName))
            {
                if (listItem.Text != UIStrings.ListItemNotAssigned)
                    return true;

                if (listItem.Text == BaseSurfaceName)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the defaults for this container
        /// </summary>
        public void SetDefaults()
        {
            // Set default window size
            WindowHeight = 450;
            WindowMinHeight = 450;

            WindowHeight = 450;
            WindowMinHeight = 450;

            WindowWidth = 550;
            WindowWidth = 550;
            WindowMinWidth = 550;

            // Set default common values
            WindowTitle = UIStrings.WindowTitleAddVolumeSurface;
            CommandName = UIStrings.WindowTitleAddVolumeSurface;
            TriggerChanged("CommandName");
            CommandIconPath = "pack://application:,,,/CalviVex;component/Resources/Cmd_SurfaceVolumes_256x256.png";
            WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/About Logo.png";

            // Set default local values
            _styleName = Globals.Drawing.CivilStyles.SurfaceStyleNames[0];
            // Index 0 is read without a count check, so the base list must hold at least one
            // entry, whereas the comparison list is checked first. An open drawing with at least
            // one surface style name is also required.
            _baseSurfaceName = FilteredBaseSurfaceList[0].Text;
            if (FilteredComparisonSurfaceList.Count > 0)
            {
                _comparisonSurfaceName = FilteredComparisonSurfaceList[0].Text;
            }
        }


        public void RollbackChanges()
        {
            // Flipped around the replay so every setter called below skips pushing, then flipped
            // back to its previous value afterwards.
            _undoing = !_undoing;
            while(undoStack.Count > 0)
            {
                // Entries pop newest first, so a property set several times ends at its oldest
                // recorded value: setting Name from A to B and then to C pushes A then B, and the
                // replay sets B and then A.
                var tuple = undoStack.Pop();

                // Replaying goes through the public setters, so change notices fire, and restoring
                // a surface name reruns the Apply check.
                GetType().GetProperty(tuple.Item1)
                    .SetValue(this, tuple.Item2, null);
            }
            _undoing = !_undoing;
        }


        public void ConfirmChanges()
        {
            // After this, a rollback only reverts sets made later.
            undoStack.Clear();
        }

        #endregion

        #region Command Wrappers


        public ICommand CommandSelectBoundary => _boundary ?? (_boundary = new RelayCommand(x =>
                                                      {
                                                          // The polyline is stored even when it is null, which
                                                          // also records an undo entry; only a found polyline
                                                          // renames the boundary, to POLY- followed by its
                                                          // handle.
                                                          BoundaryObject = Globals.Drawing.GetPolyline();
                                                          // Rename the outer boundary.
                                                          if (BoundaryObject != null)
                                                              OuterBoundaryName = "POLY-" + BoundaryObject.Handle;
                                                      }, null));


        public ICommand CommandSelect => _close ?? (_close = new RelayCommand(x =>
                                              {
                                                  // The command parameter is expected to be the dialog
                                                  // window; a null parameter makes the command do
                                                  // nothing.
                                                  if (x != null)
                                                  {
                                                      var dlg = x as Window;

                                                      // Ensure that all fields are chosen
                                                      // Then confirm the base and comparison surface do not match
                                                      if (!string.IsNullOrEmpty(Name) &&
                                                          !string.IsNullOrEmpty(BaseSurfaceName) &&
                                                          !string.IsNullOrEmpty(ComparisonSurfaceName) &&
                                                          !string.IsNullOrEmpty(StyleName) &&
                                                          !string.IsNullOrEmpty(Type))
                                                      {
                                                          // When all five fields are filled but base and
                                                          // comparison name the same surface, the dialog stays
                                                          // open without a message.
                                                          if (BaseSurfaceName != ComparisonSurfaceName)
                                                          {
                                                              // Close the container
                                                              ((Window)x).DialogResult = true;
                                                              ((Window)x).Close();
                                                          }
                                                      }
                                                      else if (string.IsNullOrEmpty(Name))
                                                      {
                                                          // Only a missing name shows an error; when the name
                                                          // is present, a missing surface, style or type
                                                          // leaves the dialog open without a message.
                                                          UiUtility.ShowMessageBoxError(
                                                              string.Format(UIStrings.WindowTitleDataIncomplete, Keywords.KeywordName),
                                                              string.Format(ErrorMessages.ErrorMessageDataNotInput, Keywords.KeywordSurface + " " + Keywords.KeywordName),
                                                              string.Format(ErrorMessages.ErrorSubCompleteDataToContinue, Keywords.KeywordSurface + " " + Keywords.KeywordName),
                                                              dlg);
                                                      }
                                                  }
                                              }, null));
        #endregion
    }
}
