/*
 * Backs a contour-extraction dialog: the user picks surfaces, builds a list of contour elevations
 * and chooses a layer. Elevations are entered either one at a time or as a range from Elevation up
 * to MaxElevation in steps of Increment, the mode being one of the two ElevationTypes entries
 * compared by text. CommandAdd and CommandRemove edit the Elevations collection while the dialog
 * is open. CommandSelect, given the dialog window, resolves the chosen surfaces from their display
 * text, requires a non-empty elevation list, reads the layer radio and combo, and closes the
 * window with a true dialog result. Callers then read SelectedSurfaces, Elevations and
 * SelectedLayerName.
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
using BridaLor.Views;
using CalviVex.Graphics;
using CalviVex.Localization;
using CalviVex.Modules;
using ListBox = System.Windows.Controls.ListBox;
using LorroRen.Enums;
using LorroRen.Interfaces;

namespace BridaLor.ViewModels
{
    public class VmExtractContoursFromSurface : VmSurfContainerBase
    {
        #region Private Fields

        /// <summary>
        /// Holds the text of an ElevationTypes entry, not an index; every mode check compares it
        /// with ElevationTypes[0].Text or ElevationTypes[1].Text.
        /// </summary>
        private string _selectedElevationType;
        private double _maxElevation = 100d;
        /// <summary>
        /// Starts at 0, and CommandAdd treats a zero or negative increment as adding only the start
        /// elevation.
        /// </summary>
        private double _increment;
        private double _elevation = 100d;
        private string _selectedLayerName;
        private bool _useCurrentLayer = true;

        /// <summary>
        /// The chosen contour elevations; CommandAdd keeps the values unique by exact double
        /// equality.
        /// </summary>
        private ObservableCollection<double> _elevations = new ObservableCollection<double>();
        
        private List<ISurface> _surfacesInDrawing = new List<ISurface>();
        /// <summary>
        /// Cleared and refilled by CommandSelect; it stays empty unless a surface was selected.
        /// </summary>
        public List<ISurface> SelectedSurfaces = new List<ISurface>();

        // for command

        private ICommand _close;
        private ICommand _add;
        private ICommand _remove;

        #endregion

        // constructor
        public VmExtractContoursFromSurface()
        {
            // SetDefaults reads the elevation types and layer state but not the surface list, so
            // it can run before _surfacesInDrawing is assigned.
            SetDefaults();
            _surfacesInDrawing = Globals.Drawing.Surfaces;
        }
        
        //  [OBSERVERS]
        
        // [1.0] - Surface List for Listview
        public ObservableCollection<ListItem> SurfaceList
        {
            get
            {
                // Rebuilt on every read; surface types outside the four cases below are left out
                // and so cannot be selected.
                var items = new ObservableCollection<ListItem>();

                foreach (var s in _surfacesInDrawing)
                {
                    switch (s.Type)
                    {
                        case SurfaceType.TinSurface:
                            // CommandSelect formats this same text to map a selected item back to
                            // its surface, so both format calls must match; only the icon differs
                            // per case.
                            items.Add(new ListItem( string.Format( UIStrings.ListItemSurfaceWithMinMaxElevations, s.Name,s.MinElevation, s.MaxElevation ) ,Icons.Surface, 20,20));
                            break;
                        case SurfaceType.GridSurface:
                            items.Add(new ListItem( string.Format( UIStrings.ListItemSurfaceWithMinMaxElevations, s.Name,s.MinElevation, s.MaxElevation ), Icons.SurfaceGrid, 20, 20));
                            break;
                        case SurfaceType.TinVolumeSurface:
                            items.Add(new ListItem( string.Format( UIStrings.ListItemSurfaceWithMinMaxElevations, s.Name,s.MinElevation, s.MaxElevation ), Icons.SurfaceTinVol, 20, 20));
                            break;
                        case SurfaceType.GridVolumeSurface:
                            items.Add(new ListItem( string.Format( UIStrings.ListItemSurfaceWithMinMaxElevations, s.Name,s.MinElevation, s.MaxElevation ), Icons.SurfaceGridVol, 20, 20));
                            break;
                    }
                }
                
                return items;
            }
        }

        // [2.0] -- PR Increment enabled
        public bool EnableMaxIncrement
        {
            get
            {
                // Off in single-elevation mode; because ElevationTypes builds new items on every
                // read, the check compares texts rather than item instances.
                if ( _selectedElevationType == ElevationTypes[0].Text )
                {
                    return false;
                }
                
                return true;
            }
        }

        // [3.0] -- Elevations list
        public ObservableCollection<double> Elevations
        {
            get => _elevations;

            set
            {
                // Replacing the whole collection, as CommandAdd does after sorting, notifies
                // through this setter; in-place edits rely on the collection's own change events.
                _elevations = value;
                OnPropertyChanged("Elevations");
            }
        }

        // [4.0] -- PR Layer Name
        public string SelectedLayerName
        {
            get => _selectedLayerName;
            set
            {
                _selectedLayerName = value;
                OnPropertyChanged("SelectedLayerName");
            }
        }

        // [5.0] -- PR UseCurrentLayer
        public bool UseCurrentLayer
        {
            get => _useCurrentLayer;
            set
            {
                _useCurrentLayer = value;
                OnPropertyChanged("UseCurrentLayer");

                // Switching to the current layer pulls its name from the drawing; switching off
                // keeps the last name until CommandSelect reads it from the combo.
                if ( value )
                {
                    SelectedLayerName = Globals.Drawing.GetCurrentLayer();
                }
            }
        }
        
        // [6.0] - PR Elevation type
        public string SelectedElevationType
        {
            get => _selectedElevationType;

            set
            {
                _selectedElevationType = value;
                OnPropertyChanged("SelectedElevationType");
                // EnableMaxIncrement is derived from this value, so it is notified too.
                TriggerChanged("EnableMaxIncrement");
            }
        }

        // [7.0] - PR MaxElevation
        public double MaxElevation
        {
            get => _maxElevation;

            set
            {
                _maxElevation = value;
                OnPropertyChanged("MaxElevation");
            }
        }

        // [8.0] - PR Increment
        public double Increment
        {
            get => _increment;
            set
            {
                _increment = value;
                OnPropertyChanged("Increment");
            }
        }

        // [9.0] - PR Elevation
        public double Elevation
        {
            get => _elevation;
            set
            {
                _elevation = value;
                OnPropertyChanged("Elevation");
            }
        }

        // [10.0] - PR ElevationTypes for contouring
        public ObservableCollection<ListItem> ElevationTypes => new ObservableCollection<ListItem>
        {
            new ListItem( UIStrings.ListItemElevation, "", "" ),
            new ListItem( UIStrings.ListItemMaxWithIncrement, "", "" )
        };
        
        //  [METHODS]

        // METHOD  [1.0]   --gui method--  SetDefaults
        // Set a default value and text for user interface 
        // Refs: VmExtractContoursFromSurface
        public void SetDefaults()
        {
            WindowHeight = 500;
            WindowMinHeight = 500;
            WindowHeight = 500;
            WindowMinHeight = 500;
            WindowWidth = 540;
            WindowWidth = 540;
            WindowMinWidth = 540;

            ButtonApplyText = UIStrings.ButtonExtract;
            ButtonApplyText = UIStrings.ButtonExtract;
            
            if ( Globals.Application != null )
            {
                WindowTitle = Globals.Application.AppData.AppName + " | " + UIStrings.WindowTitleExtractContours;
            }
            
            CommandName = UIStrings.WindowTitleExtractContours;
            TriggerChanged("CommandName");
            
            CommandIconPath = "pack://application:,,,/CalviVex;component/Resources/Cmd_ExtractContours_256x256.png";
            WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/About Logo.png";
            
            // Starts in single-elevation mode, which also turns off the max and increment inputs
            // through EnableMaxIncrement.
            SelectedElevationType = ElevationTypes[0].Text;

            // UseCurrentLayer is true from its initializer, so when called from the constructor
            // this takes the drawing's current layer.
            if ( UseCurrentLayer )
            {
                SelectedLayerName = Globals.Drawing.GetCurrentLayer();
            }
        }

        // METHOD  [2.0]   --gui method--  Command add (ElevationAdd)
        // Implements the Interface method.
        // Summary:  Triggers when user clicks the Add button. Populates the elevation listbox based on elevation type
        // Ref: VmExtractContoursFromSurface :: CommandRemove
        public ICommand CommandAdd => _add ??
                                      ( _add = new RelayCommand( x =>
                                      {
                                          // The parameter is only tested for null; its value is
                                          // not otherwise used.
                                          if ( x == null ) return;

                                          // Single mode adds Elevation unless already present;
                                          // this branch does not re-sort the list.
                                          if ( SelectedElevationType == ElevationTypes[0].Text
                                               && !Elevations.Contains( Elevation ) )
                                          {
                                              
                                              Elevations.Add( Elevation );
                                          }

                                          if ( SelectedElevationType == ElevationTypes[1].Text )
                                          {
                                              double e = Elevation;

                                              if ( Increment > 0 )
                                              {
                                                  // Example: Elevation 100, Increment 25, MaxElevation
                                                  // 200 adds 100, 125, 150, 175 and 200, the bound
                                                  // being inclusive; if Elevation is above
                                                  // MaxElevation nothing is added. The value e grows
                                                  // by repeated addition.
                                                  while ( e <= MaxElevation )
                                                  {
                                                      if ( !Elevations.Contains( e ) )
                                                      {
                                                          Elevations.Add( e );
                                                      }

                                                      e = e + Increment;
                                                  }
                                              }
                                              else
                                              {
                                                  // A zero or negative increment could never pass
                                                  // MaxElevation in the loop, so only the start value
                                                  // is added.
                                                  if ( !Elevations.Contains( e ) )
                                                  {
                                                      Elevations.Add( e );
                                                  }
                                              }

                                              // Sorts ascending into a new collection and assigns
                                              // it through the setter, so earlier and new values
                                              // appear together in order.
                                              Elevations = new ObservableCollection<double>( Elevations.OrderBy( i => i ) );
                                          }
                                      } ) );

        // METHOD  [3.0]  Command remove (ElevationRemove)
        // Implements the Interface method.
        // Summary:  Triggers when user clicks the Remove button. Removes selected 
        // Ref: VmExtractContoursFromSurface :: CommandAdd
        public ICommand CommandRemove => _remove ??
                                         ( _remove = new RelayCommand( x =>
                                         {
                                             // The parameter must be the elevations list box; the
                                             // cast throws for any other type.
                                             if ( x == null ) return;

                                             // Listview 
                                             var lv = (ListBox) x;

                                             if ( lv.SelectedItems.Count > 0 )
                                             {
                                                 // If the list box shows Elevations, each removal
                                                 // also drops the item from SelectedItems; walking
                                                 // from the end keeps the indices still to visit
                                                 // valid.
                                                 for ( int i = lv.SelectedItems.Count - 1; i >= 0; i-- )
                                                 {
                                                     // Each selected item must be a boxed double; Remove
                                                     // drops the first equal value, and CommandAdd keeps
                                                     // values unique.
                                                     Elevations.Remove( (double) lv.SelectedItems[i] );
                                                 }
                                             }
                                         } ) );

        // METHOD  [3.0]  commandSelect --MAIN CLASS METHOD--
        // Implements the Interface method
        // Summary: Method to get the available elevations for listbox, gets selected surfaces.
        // Ref: VmExtractContoursFromSurface
        public ICommand CommandSelect => _close ??
                                         ( _close = new RelayCommand( x =>
                                         {
                                             if ( x == null ) return;

                                             var window = (Window) x;

                                             // Only the container dialog is handled; any other
                                             // window is ignored.
                                             if ( window.GetType() != typeof( Dlg_Container ) ) return;

                                             var grid = window.FindName( "ContentGrid" ) as Grid;
                                             // The contour user control must be the grid's first
                                             // child.
                                             if ( grid.Children[0].GetType() != typeof( ucExtractContoursFromSurface ) )
                                                 return;

                                             var userControl = grid.Children[0] as ucExtractContoursFromSurface;
                                             if ( userControl != null )
                                             {
                                                 var listBoxSurfaces = userControl.FindName( "lbSurfaces" ) as ListBox;
                                                 if ( listBoxSurfaces != null )
                                                 {
                                                     if ( listBoxSurfaces.SelectedItems.Count > 0 )
                                                     {
                                                         SelectedSurfaces.Clear();
                                                         
                                                         foreach ( ListItem surfItem in listBoxSurfaces.SelectedItems )
                                                         {
                                                             // First throws InvalidOperationException when no
                                                             // surface rebuilds to the item's text; with equal
                                                             // texts the earliest surface in the list is used.
                                                             SelectedSurfaces.Add( _surfacesInDrawing.First( s => surfItem.Text == string.Format( UIStrings.ListItemSurfaceWithMinMaxElevations, s.Name, s.MinElevation, s.MaxElevation ) ) );
                                                         }

                                                         var listBoxElevations = userControl.FindName( "lbElevations" ) as ListBox;

                                                         // An empty elevation list stops here with a message
                                                         // and leaves the dialog open; SelectedSurfaces has
                                                         // already been refilled by then.
                                                         if ( listBoxElevations.Items.Count == 0 )
                                                         {
                                                             UiUtility.ShowMessageBoxInfo(
                                                                 ErrorMessages.ErrorElevationsNotSelected,
                                                                 MessageStrings.MessagePleaseInputElevations, "", window );
                                                             return;
                                                         }

                                                         // When the list box shows Elevations itself, the
                                                         // values are there already and are not added again.
                                                         if ( listBoxElevations != null && listBoxElevations.ItemsSource != Elevations )
                                                         {
                                                             // Each entry is unboxed as a double, so the list box
                                                             // must hold doubles.
                                                             foreach ( double elDbl in listBoxElevations.Items )
                                                             {
                                                                 Elevations.Add( elDbl );
                                                             }
                                                         }
                                                         
                                                         // find the radio button of current layer use
                                                         var radioBCurrent = userControl.FindName( "rbUseCurrentLayer" ) as RadioButton;

                                                         // If the radio is missing, UseCurrentLayer and
                                                         // SelectedLayerName keep their previous values.
                                                         if ( radioBCurrent != null )
                                                         {
                                                             if ( radioBCurrent.IsChecked == true )
                                                             {
                                                                 // The setter also refreshes SelectedLayerName from
                                                                 // the drawing's current layer.
                                                                 UseCurrentLayer = true;
                                                             }
                                                             else
                                                             {
                                                                 UseCurrentLayer = false;

                                                                 var cbLayer = userControl.FindName("cbLayerName") as ComboBox;
                                                                 // With another layer chosen, the combo's selected
                                                                 // value supplies the name; it must have a selection
                                                                 // for ToString to succeed.
                                                                 SelectedLayerName = cbLayer.SelectedValue.ToString();
                                                             }
                                                         }

                                                         ( (Window) x ).DialogResult = true;

                                                         ( (Window) x ).Close();

                                                         // Returning after closing skips the surface message
                                                         // below.
                                                         return;
                                                     }


                                                     // Shown only when no surface is selected; the dialog
                                                     // stays open so the user can choose again.
                                                     UiUtility.ShowMessageBoxInfo(ErrorMessages.ErrorSurfaceNotSelected,
                                                         MessageStrings.MessagePleaseSelectSurface, "", window);
                                                 }
                                             }
                                         } ) );
    }
}
