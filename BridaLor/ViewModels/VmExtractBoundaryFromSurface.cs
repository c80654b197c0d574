/*
 * Backs a dialog where the user picks one or more drawing surfaces to extract boundaries from,
 * with a layer choice and a 3D polyline switch. The constructor sets the window text, sizes and
 * icons, then keeps the drawing's surface list, which SurfaceList turns into display items. When
 * the select command runs with the dialog window, it finds the hosted user control's parts by
 * name. It maps each selected list item back to a surface by rebuilding its display text, copies
 * the radio and combo states into the layer and polyline properties, and closes the window with a
 * true dialog result. Callers then read SelectedSurfaces, SelectedLayerName, the layer option
 * properties and Use3DPolyline.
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
using LorroRen.Enums;
using LorroRen.Interfaces;

namespace BridaLor.ViewModels
{
    public class VmExtractBoundaryFromSurface : VmSurfContainerBase
    {
        #region Fields
        
        /// <summary>
        /// Holds the drawing's surfaces as read in the constructor; SurfaceList and the lookup in
        /// CommandSelect both use it, so the items shown and the items matched come from the same
        /// list.
        /// </summary>
        private List<ISurface> _surfacesInDrawing = new List<ISurface>();
        private string _selectedLayer;
        private bool _use3dPoly = true;
        /// <summary>
        /// Encodes which layer radio is active: 0 for the style option, 1 for the current layer, 2
        /// for a chosen layer. It starts at 1, so SetDefaults called from the constructor takes the
        /// current-layer branch.
        /// </summary>
        private int _layerOption = 1;
        private ICommand _close;

        /// <summary>
        /// Filled only by CommandSelect when at least one surface is chosen; it is cleared first so
        /// a second run does not keep earlier picks.
        /// </summary>
        public List<ISurface> SelectedSurfaces = new List<ISurface>();

        #endregion

        // constructor
        public VmExtractBoundaryFromSurface()
        {
            // SetDefaults runs before the surface list is assigned; it reads window, layer and
            // string values but not _surfacesInDrawing.
            SetDefaults();
            _surfacesInDrawing = Globals.Drawing.Surfaces;
        }
        
        //  [OBSERVERS]
        
        // OBSERV  [1.0]   --gui method--  SurfaceList
        // Observable collection of surfaces for listview source.
        // Ref: VmExtractBoundaryFromSurface  ::  CommandSelect
        public ObservableCollection<ListItem> SurfaceList
        {
            get
            {
                // A new collection is built on each read, so it reflects _surfacesInDrawing at
                // that moment instead of being cached.
                var items = new ObservableCollection<ListItem>();

                // Surfaces whose type matches none of the four cases fall through the switch
                // unlisted, so they cannot be selected either.
                foreach (var s in _surfacesInDrawing)
                {
                    switch (s.Type)
                    {
                        case SurfaceType.TinSurface:
                            // The text is formatted from name, minimum and maximum elevation;
                            // CommandSelect rebuilds exactly this text to find the surface again,
                            // so the format calls must stay identical. Only the icon differs
                            // between the cases.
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

        // [2.0] -- PR Layer Name
        public string SelectedLayerName
        {
            get => _selectedLayer;
            set
            {
                _selectedLayer = value;
                OnPropertyChanged("SelectedLayerName");
            }
        }

        // [2.1] - layer option
        public bool LayerOptionStyle
        {
            get
            {
                // True only for value 0; each of the three option getters tests one value, so only
                // one of them reads true at a time.
                if ( _layerOption == 0 )
                {
                    return true;
                }
                else
                {
                    return false;
                }
                
            }

            set
            {
                // The assigned value is not consulted: any set selects option 0, and the two
                // sibling option properties are then notified by name.
                _layerOption = 0;
                OnPropertyChanged( "LayerOptionStyle" );
                TriggerChanged( "LayerOptionSelect" );
                TriggerChanged( "LayerOptionCurrent" );
            }
        }
        public bool LayerOptionCurrent
        {
            get
            {
                if ( _layerOption == 1 )
                {
                    return true;
                }
                else
                {
                    return false;
                }
               
            }
            set
            {
                // Choosing the current-layer option also overwrites SelectedLayerName with the
                // drawing's current layer.
                _layerOption = 1;
                SelectedLayerName = Globals.Drawing.GetCurrentLayer();
                OnPropertyChanged( "LayerOptionCurrent" );
                TriggerChanged( "LayerOptionStyle" );
                TriggerChanged( "LayerOptionSelect" );
            }
        }
        public bool LayerOptionSelect
        {
            get
            {
                if ( _layerOption == 2 )
                {
                    return true;
                }
                else
                {
                    return false;
                }
               
            }
            set
            {
                _layerOption = 2;
                OnPropertyChanged( "LayerOptionSelect" );
                TriggerChanged( "LayerOptionCurrent" );
                TriggerChanged( "LayerOptionStyle" );
            }
        }

        // [3.0] PR 3dPolyline
        public bool Use3DPolyline
        {
            get => _use3dPoly;

            set
            {
                _use3dPoly = value;
                OnPropertyChanged("Use3DPolyline");
            }
        }

        //  [METHODS]

        // METHOD  [1.0]   --gui method--  SetDefaults
        // Set default values for user interface 
        // Refs: VmExtractBoundaryFromSurface
        public void SetDefaults()
        {
            WindowHeight = 300;
            WindowMinHeight = 300;
            WindowHeight = 300;
            WindowMinHeight = 300;
            WindowWidth = 300;
            WindowMinWidth = 300;
            WindowWidth = 300;
            WindowMinWidth = 300;
            
            ButtonApplyText = UIStrings.ButtonExtract;
            ButtonApplyText = UIStrings.ButtonExtract;

            // The title is set only when an application object exists; otherwise it is not
            // assigned here.
            if ( Globals.Application != null )
            {
                WindowTitle = Globals.Application.AppData.AppName + " | " + UIStrings.WindowTitleExtractBoundaries;
            }
            
            CommandName = UIStrings.WindowTitleExtractBoundaries;
            TriggerChanged("CommandName");
            
            CommandIconPath = "pack://application:,,,/CalviVex;component/Resources/Cmd_ExtractBorder_256x256.png";
            WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/About Logo.png";
            
            // For the style or select option the first entry of the shared layer source is the
            // starting name, which needs at least one layer.
            if ( _layerOption == 1 )
            {
                SelectedLayerName = Globals.Drawing.GetCurrentLayer();
            }
            else
            {
                SelectedLayerName = VmItemSources.Layers[0].Text;
            }
        }

        // METHOD  [2.0]  commandSelect --MAIN CLASS METHOD--
        // Implements the Interface method
        // Summary: Method to set all bindable observable properties.
        // Ref: VmExtractBoundariesFromSurface
        public ICommand CommandSelect => _close ??
                                         ( _close = new RelayCommand( x =>
                                         {
                                             // The command parameter is expected to be the dialog
                                             // window itself; with null nothing happens.
                                             if ( x == null ) return;

                                             // Refs to the cs wpf window(main window of plugin)
                                             var window = (Window) x;

                                             // Get the main hosted user control reference
                                             if ( window.GetType() != typeof( Dlg_Container ) ) return;

                                             // find grid named as ContentGrid
                                             // check if the 0 child element is correct type
                                             var grid = window.FindName( "ContentGrid" ) as Grid;
                                             // Only the grid's first child is checked, so the user
                                             // control must be its first element.
                                             if ( grid.Children[0].GetType() != typeof( ucExtractBoundariesFromSurface ) )
                                                 return;

                                             // get the user control
                                             var userControl = grid.Children[0] as ucExtractBoundariesFromSurface;
                                             if ( userControl == null ) return;

                                             // find list box of surface list to get the coresponding values
                                             var listBoxSurfaces = userControl.FindName( "lbSurfaces" ) as ListBox;
                                             if ( listBoxSurfaces == null ) return;

                                             // With no surface chosen the whole block is skipped
                                             // and the info message below is shown, leaving the
                                             // dialog open.
                                             if ( listBoxSurfaces.SelectedItems.Count > 0 )
                                             {
                                                 SelectedSurfaces.Clear();

                                                 // First throws InvalidOperationException when no
                                                 // surface in the list rebuilds to the item's text.
                                                 foreach ( ListItem surfItem in listBoxSurfaces.SelectedItems )
                                                 {
                                                     // The surface is matched by rebuilding its list
                                                     // text and comparing it whole, and the first match wins.
                                                     SelectedSurfaces.Add( _surfacesInDrawing.First( s => surfItem.Text == string.Format( UIStrings.ListItemSurfaceWithMinMaxElevations, s.Name, s.MinElevation, s.MaxElevation ) ) );
                                                 }
                                                 
                                                 // find the radio buttons and combo box of the layer options

                                                 var radioBCur        = userControl.FindName( "rbCurrent" ) as RadioButton;
                                                 var radioBStyle      = userControl.FindName( "rbStyle" ) as RadioButton;  
                                                 var radioBSelect     = userControl.FindName( "rbSelect" ) as RadioButton;
                                                 var comboLayerName   = userControl.FindName( "cbLayerName" ) as ComboBox;
                                                 
                                                 // The combo value is read first; if the
                                                 // current-layer radio is checked, the
                                                 // LayerOptionCurrent setter below replaces it with
                                                 // the drawing's current layer. SelectedValue must be
                                                 // non-null for ToString.
                                                 SelectedLayerName = comboLayerName.SelectedValue.ToString();
                                                 
                                                 // If any of the three radios is missing,
                                                 // _layerOption keeps its previous value.
                                                 if ( radioBCur != null
                                                      && radioBStyle != null
                                                      && radioBSelect != null )
                                                 {
                                                     // The checks run in the order current, select,
                                                     // style, so if more than one were checked the
                                                     // earlier one wins.
                                                     if ( radioBCur.IsChecked == true )
                                                     {
                                                         LayerOptionCurrent = true;
                                                     }
                                                     else if ( radioBSelect.IsChecked == true  )
                                                     {
                                                         LayerOptionSelect = true;
                                                     } 
                                                     else if ( radioBStyle.IsChecked == true )
                                                     {
                                                         LayerOptionStyle = true;
                                                     }
                                                 }
                                                 
                                                 // find the radio button of 3d polyline use
                                                 
                                                 var radioB3dPoly    = userControl.FindName( "rb3dPoly" ) as RadioButton;
                                                 
                                                 // If the 3D polyline radio is not found,
                                                 // Use3DPolyline keeps its previous value, which
                                                 // starts as true.
                                                 if ( radioB3dPoly != null )
                                                 {
                                                     if ( radioB3dPoly.IsChecked == true )
                                                     {
                                                         Use3DPolyline = true;
                                                     }
                                                     else
                                                     {
                                                         Use3DPolyline = false;
                                                     }
                                                 }
 
                                                 ( (Window) x ).DialogResult = true;

                                                 ( (Window) x ).Close();

                                                 // The true dialog result is what a ShowDialog caller
                                                 // receives; returning here skips the not-selected
                                                 // message.
                                                 return;
                                             }


                                             // Reached only when no surface is selected; the
                                             // window stays open so the user can choose again.
                                             UiUtility.ShowMessageBoxInfo(
                                                 ErrorMessages.ErrorSurfaceNotSelected,
                                                 MessageStrings.MessagePleaseSelectSurface, "", window );
                                         } ) );
    }
}
