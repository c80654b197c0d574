/*
 * Holds the volume surfaces to be created in one dialog, seeded from `IVolumeSurface` objects that
 * are each wrapped in a `VmVolumeSurface`. Rows marked `ReadOnly` represent surfaces already in
 * the drawing. They are counted in `ExistingVolumeCountText` and cannot be removed. New rows come
 * either from a nested single-surface dialog opened by `CommandAdd`, or from `CommandCopy`, which
 * duplicates the selected grid or TIN volume rows without their reference-only suffix.
 * `CommandSelect` closes the window with a true result.
 */
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using LorroRen.Interfaces;
using CalviVex.Localization;
using CalviVex.Modules;
using BridaLor.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace BridaLor.ViewModels
{
    /// <summary>
    /// Create one or more volume surfaces view model.
    /// </summary>
    public class VmCreateMultipleVolumeSurfaces : VmSurfContainerBase
    {
        #region Private Properties

        /// <summary>
        /// Backing collection for the grid. It is created in both constructors after `SetDefaults`
        /// runs.
        /// </summary>
        private ObservableCollection<VmVolumeSurface> _volumeSurfaces;

        #endregion

        #region Public Properties

        /// <summary>
        /// The volume surfaces to be created.
        /// </summary>
        public ObservableCollection<VmVolumeSurface> VolumeSurfaces
        {
            get { return _volumeSurfaces; }
            // Replacing the collection also announces `ExistingVolumeCountText`, because the count
            // is computed from this collection.
            set { _volumeSurfaces = value; OnPropertyChanged("VolumeSurfaces"); TriggerChanged("ExistingVolumeCountText"); }
        }

        /// <summary>
        /// Get the number of volume surfaces that currently exist in the drawing.
        /// </summary>
        public string ExistingVolumeCountText
        {
            get
            {
                // Counts read-only rows whose `Type` contains the text of the `SurfaceTypeList`
                // entry at index 2 or index 3.
                List<VmVolumeSurface> readOnlyVolumeDisplaySurfaces = _volumeSurfaces.Where(s => s.ReadOnly).ToList().Where(s => (s.Type.Contains(VmItemSources.SurfaceTypeList[2].Text) || s.Type.Contains(VmItemSources.SurfaceTypeList[3].Text))).ToList();
                // A count of exactly 1 picks the singular format string; 0 or 2 and more pick the
                // plural one. The count fills the format placeholder.
                return string.Format(
                    readOnlyVolumeDisplaySurfaces.Count == 1 ? UIStrings.LabelExistingVolumeSurfaceCountSingle : UIStrings.LabelExistingVolumeSurfaceCountMultiple,
                    readOnlyVolumeDisplaySurfaces.Count
                    );
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Create new single volume surface.
        /// </summary>
        public VmCreateMultipleVolumeSurfaces()
        {
            SetDefaults();
            _volumeSurfaces = new ObservableCollection<VmVolumeSurface>();
        }

        /// <summary>
        /// Create multiple volume surfaces.
        /// </summary>
        /// <param name="volumeSurfaces">Volume surfaces being created.</param>
        public VmCreateMultipleVolumeSurfaces(List<IVolumeSurface> volumeSurfaces)
        {
            // Each supplied surface becomes one row, in the order given.
            SetDefaults();

            _volumeSurfaces = new ObservableCollection<VmVolumeSurface>();
            foreach (IVolumeSurface volumeSurface in volumeSurfaces)
            {
                // Add the volume surface to the list
                VmVolumeSurface newVolumeSurface = new VmVolumeSurface(volumeSurface);
                _volumeSurfaces.Add(newVolumeSurface);
            }
        }
        #endregion

        #region Setup
        public void SetDefaults()
        {
            // Sets a 1000 by 500 window with the same minimums. The title includes the application
            // name only when an application instance exists.
            WindowHeight = 500;
            WindowMinHeight = 500;
            WindowHeight = 500;
            WindowMinHeight = 500;
            WindowWidth = 1000;
            WindowWidth = 1000;
            WindowMinWidth = 1000;

            if (Globals.Application != null)
            {
                WindowTitle = Globals.Application.AppData.AppName + " | " + UIStrings.WindowTitleCreateVolumeSurface;
            }
            CommandName = UIStrings.WindowTitleCreateVolumeSurface;
            TriggerChanged("CommandName");
            CommandIconPath = "pack://application:,,,/CalviVex;component/Resources/Cmd_SurfaceVolumes_256x256.png";
            WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/About Logo.png";
        }
        #endregion

        #region Command Variables
        private ICommand _close;
        private ICommand _add;
        private ICommand _copy;
        private ICommand _remove;
        #endregion

        #region Commands
        /// <summary>
        /// Add a volume surface.
        /// </summary>
        public ICommand CommandAdd
        {
            get
            {
                // The parameter is used as the owner of the nested dialog. `CreateVolumeSurface`
                // receives the new row by reference and returns the dialog that edits it.
                return _add ?? (_add = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        Window window = x as Window;

                        // Create a new volume surface
                        VmVolumeSurface newVolumeSurface = new VmVolumeSurface();

                        // Get the new dialog to display
                        Dlg_Container newDialog = DialogHelper.CreateVolumeSurface(ref newVolumeSurface);
                        // Owning the dialog keeps it on top of this window while it is shown
                        // modally.
                        newDialog.Owner = window;

                        // Open the dialog
                        newDialog.ShowDialog();

                        // If clicked the button to add a volume surface, save it
                        if (newDialog.DialogResult.GetValueOrDefault())
                        {
                            // The row is added only when the dialog returned true. A null result
                            // counts as false through `GetValueOrDefault`, so cancel or close
                            // discards the row.
                            _volumeSurfaces.Add(newVolumeSurface);
                            TriggerChanged("VolumeSurfaces");
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Remove a volume surface row.
        /// </summary>
        public ICommand CommandRemove
        {
            get
            {
                return _remove ?? (_remove = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        DataGrid dgRow = (DataGrid)x;
                        if (dgRow.SelectedItems.Count > 0)
                        {
                            // Walks the selection from the end, so removing rows does not shift
                            // the indices still to be visited.
                            for (int i = dgRow.SelectedItems.Count - 1; i >= 0; i--)
                            {
                                VmVolumeSurface volumeSurface = dgRow.SelectedItems[i] as VmVolumeSurface;

                                // If read only, then it's a reference to an existing
                                // volume surface. Don't allow it to be removed.
                                if (!volumeSurface.ReadOnly)
                                {
                                    _volumeSurfaces.Remove(volumeSurface);
                                }
                            }
                        }

                        // Raised after every removal pass, even when every selected row was
                        // read-only and nothing was removed.
                        TriggerChanged("VolumeSurfaces");
                    }
                }));
            }
        }

        /// <summary>
        /// Copy a volume surface row.
        /// </summary>
        public ICommand CommandCopy
        {
            get
            {
                return _copy ?? (_copy = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        DataGrid dgRow = (DataGrid)x;
                        if (dgRow.SelectedItems.Count > 0)
                        {
                            // Only rows whose `Type` contains the grid volume or TIN volume text
                            // are copied; other selected rows are skipped. The copy keeps the same
                            // `Name` as its source.
                            for (int i = 0; i < dgRow.SelectedItems.Count; i++)
                            {
                                VmVolumeSurface volumeSurfaceDisplay = dgRow.SelectedItems[i] as VmVolumeSurface;

                                if (volumeSurfaceDisplay.Type.Contains(UIStrings.SurfaceTypeGridVolume)
                                    || volumeSurfaceDisplay.Type.Contains(UIStrings.SurfaceTypeTinVolume))
                                {
                                    // Copy the volume surface data into a new display row
                                    VmVolumeSurface newVolumeSurface = new VmVolumeSurface() 
                                    { 
                                        Name = volumeSurfaceDisplay.Name,
                                        Description = volumeSurfaceDisplay.Description,
                                        StyleName = volumeSurfaceDisplay.StyleName,
                                        BaseSurfaceName = volumeSurfaceDisplay.BaseSurfaceName,
                                        ComparisonSurfaceName = volumeSurfaceDisplay.ComparisonSurfaceName,
                                        CutFactor = volumeSurfaceDisplay.CutFactor,
                                        FillFactor = volumeSurfaceDisplay.FillFactor,
                                        NonDestructiveBoundary = volumeSurfaceDisplay.NonDestructiveBoundary,
                                        Type = volumeSurfaceDisplay.Type
                                    };
                                    
                                    if (newVolumeSurface.Type.Contains(UIStrings.DataGridAppendForReferenceOnly))
                                    {
                                        // A copy of an existing surface becomes a new surface to
                                        // create. The " - " separator and the reference-only text
                                        // are cut from its type, so "X - " followed by that text
                                        // becomes "X".
                                        newVolumeSurface.Type = newVolumeSurface.Type.Replace(" - " + UIStrings.DataGridAppendForReferenceOnly, "");
                                    }

                                    // Add it, then confirm changes to get it into a valid state
                                    _volumeSurfaces.Add(newVolumeSurface);
                                    newVolumeSurface.ConfirmChanges();
                                }
                            }
                        }

                        TriggerChanged("VolumeSurfaces");
                    }
                }));
            }
        }

        /// <summary>
        /// Create All
        /// </summary>
        public ICommand CommandSelect
        {
            get
            {
                // Closes with a true `DialogResult` so the code that opened the dialog can tell
                // creation from cancel.
                return _close ?? (_close = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        ((Window)x).DialogResult = true;
                        ((Window)x).Close();
                    }
                }));
            }
        }
        #endregion
    }
}
