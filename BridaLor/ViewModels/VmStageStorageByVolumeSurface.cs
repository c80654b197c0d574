/*
 * Backs a dialog that collects the inputs for a stage-storage volume run: a base surface, a
 * different paste surface, an elevation range and step, a bounding polyline, a report folder and a
 * set of report column indexes. Picking a base surface reloads the min/max elevations from the
 * matching drawing surface and moves the paste choice off that surface. The report indexes are
 * stored in one report-format object that can be loaded from XML, saved to XML or reset. If that
 * object is replaced, the index bindings must be refreshed. The dialog closes through two
 * commands, and PromptingForPolyline tells them apart, since both set DialogResult to true.
 */
using MELMEVEX_AppCoreResources.Core;
using LorroRen.Interfaces;
using BelteRix.Settings;
using CalviVex.Localization;
using CalviVex.Modules;
using MELMEVEX_Logger;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml.Serialization;


namespace BridaLor.ViewModels
{
    public class VmStageStorageByVolumeSurface : VmSurfContainerBase
    {
        /// <summary>
        /// Surface names as shown in the combo boxes. The paste surface is kept different from the
        /// base surface whenever another surface exists.
        /// </summary>
        private string _selectedBaseSurface;
        private string _selectedPasteSurface;
        /// <summary>
        /// Not set anywhere in this class. CommandSelect refuses to close the dialog while it is
        /// null, and PolylineHandle reads it.
        /// </summary>
        public IPolyline BoundingPolyline;

        private double _minElevation;
        private double _maxElevation;
        /// <summary>
        /// Starts at 1.0, and SelectedBaseSurface resets it to 1.0 when it is larger than the new
        /// elevation range.
        /// </summary>
        private double _surfaceIncrement = 1.0;
        private bool _flatSurfaceMethod = true;
        private bool _minToMaxMethod = true;

        private bool _saveSurfacesToDwg;
        private string _reportPath;

        /// <summary>
        /// Holds every report index property below. Import and reset replace the whole object, not
        /// its fields.
        /// </summary>
        private SettingsStageStorageVolumeReportFormat _reportFormat;

        /// <summary>
        /// Each command field is created on first access and reused after that, so bindings always
        /// get the same instance.
        /// </summary>
        private ICommand _close;
        private ICommand _getReportPath;
        private ICommand _exportReportFormat;
        private ICommand _importReportFormat;
        private ICommand _resetReportFormat;
        private ICommand _selectBoundingPolyline;

        // Bindable Props
        public string SelectedBaseSurface
        {
            get => _selectedBaseSurface;
            set
            {
                _selectedBaseSurface = value;
                OnPropertyChanged(nameof(SelectedBaseSurface));
                // PasteSurfaces is computed from SelectedBaseSurface, so the paste list must be
                // re-read whenever the base changes.
                OnPropertyChanged(nameof(PasteSurfaces));

                // Prevent Duplicate Surfaces
                if ((_selectedBaseSurface == _selectedPasteSurface || _selectedPasteSurface == null) && PasteSurfaces.Count > 0)
                {
                    // Runs when the paste choice now equals the base, or has never been set. The
                    // paste choice moves to the first remaining surface, and is left alone if no
                    // other surface exists.
                    SelectedPasteSurface = PasteSurfaces[0].Text;
                }

                // Update Min/Max Elevations
                MinElevation = Globals.Drawing.Surfaces.FirstOrDefault(s => s.Name == value).MinElevation;
                MaxElevation = Globals.Drawing.Surfaces.FirstOrDefault(s => s.Name == value).MaxElevation;
                // Elevations come from the drawing surface whose Name equals the new value.
                // Example: with an increment of 5 and a range of 100 to 103, the span is 3, so the
                // increment drops back to 1.0.
                if (SurfaceIncrement > MaxElevation - MinElevation)
                {
                    SurfaceIncrement = 1.0; // Set to a default value
                }
            }
        }
        public string SelectedPasteSurface 
        { 
            get { return _selectedPasteSurface; }
            set
            {
                // The guard skips the notification when the value is unchanged, as in most setters
                // here.
                if (_selectedPasteSurface != value)
                {
                    _selectedPasteSurface = value;
                    OnPropertyChanged(nameof(SelectedPasteSurface));
                }
            }
        }
        /// <summary>
        /// Gives an empty string rather than null when no polyline is held, so a bound text field
        /// shows nothing.
        /// </summary>
        public string PolylineHandle => (BoundingPolyline != null) ? BoundingPolyline.Handle.ToString() : "";
        public string ReportPath 
        { 
            get { return _reportPath; } 
            set 
            { 
                // Unlike the other setters, this one notifies even when the value is unchanged.
                _reportPath = value;
                OnPropertyChanged(nameof(ReportPath));
            } 
        }

        public double MinElevation 
        { 
            get { return _minElevation; }
            set
            {
                if (_minElevation != value)
                {
                    _minElevation = value;
                    OnPropertyChanged(nameof(MinElevation));
                }
            }
        }
        public double MaxElevation 
        { 
            get { return _maxElevation; }
            set
            {
                if (_maxElevation != value)
                {
                    _maxElevation = value;
                    OnPropertyChanged(nameof(MaxElevation));
                }
            }
        }
        public double SurfaceIncrement 
        { 
            get { return _surfaceIncrement; }
            set
            {
                if (_surfaceIncrement != value)
                {
                    _surfaceIncrement = value;
                    OnPropertyChanged(nameof(SurfaceIncrement));
                }
            }
        }
        public bool FlatSurfaceMethod
        {
            get { return _flatSurfaceMethod; }
            set
            {
                if (_flatSurfaceMethod != value)
                {
                    _flatSurfaceMethod = value;
                    OnPropertyChanged(nameof(FlatSurfaceMethod));
                }
            }
        }
        public bool MinToMaxMethod
        {
            get { return _minToMaxMethod; }
            set
            {
                if (_minToMaxMethod != value)
                {
                    _minToMaxMethod = value;
                    OnPropertyChanged(nameof(MinToMaxMethod));
                }
            }
        }
        public bool SaveSurfacesToDwg 
        { 
            get { return _saveSurfacesToDwg; }
            set
            {
                if (_saveSurfacesToDwg != value) 
                { 
                    _saveSurfacesToDwg = value;
                    OnPropertyChanged(nameof(SaveSurfacesToDwg));
                }
            }
        }

        /// <summary>
        /// These index properties read and write straight through to _reportFormat. Replacing that
        /// object changes their values without raising a change, which is why
        /// TriggerReportIndexUpdates exists.
        /// </summary>
        public int ReportIncrementIndex 
        {
            get { return _reportFormat.IncrementIndex; }
            set
            {
                if (_reportFormat.IncrementIndex != value)
                {
                    _reportFormat.IncrementIndex = value;
                    OnPropertyChanged(nameof(ReportIncrementIndex));
                }
            }
        }
        public int Report2DAreaCutIndex
        {
            get { return _reportFormat.Area2DCutIndex; }
            set
            {
                if (_reportFormat.Area2DCutIndex != value)
                {
                    _reportFormat.Area2DCutIndex = value;
                    OnPropertyChanged(nameof(Report2DAreaCutIndex));
                }
            }
        }
        public int Report3DAreaCutIndex
        {
            get { return _reportFormat.Area3DCutIndex; }
            set
            {
                if (_reportFormat.Area3DCutIndex != value)
                {
                    _reportFormat.Area3DCutIndex = value;
                    OnPropertyChanged(nameof(Report3DAreaCutIndex));
                }
            }
        }
        public int Report2DAreaFillIndex
        {
            get { return _reportFormat.Area2DFillIndex; }
            set
            {
                if (_reportFormat.Area2DFillIndex != value)
                {
                    _reportFormat.Area2DFillIndex = value;
                    OnPropertyChanged(nameof(Report2DAreaFillIndex));
                }
            }
        }
        public int Report3DAreaFillIndex
        {
            get { return _reportFormat.Area3DFillIndex; }
            set
            {
                if (_reportFormat.Area3DFillIndex != value)
                {
                    _reportFormat.Area3DFillIndex = value;
                    OnPropertyChanged(nameof(Report3DAreaFillIndex));
                }
            }
        }
        public int ReportCutVolumeIndex
        {
            get { return _reportFormat.CutVolumeIndex; }
            set
            {
                if (_reportFormat.CutVolumeIndex != value)
                {
                    _reportFormat.CutVolumeIndex = value;
                    OnPropertyChanged(nameof(ReportCutVolumeIndex));
                }
            }
        }
        public int ReportFillVolumeIndex
        {
            get { return _reportFormat.FillVolumeIndex; }
            set
            {
                if (_reportFormat.FillVolumeIndex != value)
                {
                    _reportFormat.FillVolumeIndex = value;
                    OnPropertyChanged(nameof(ReportFillVolumeIndex));
                }
            }
        }
        public int ReportCutVolumeCumulativeIndex
        {
            get { return _reportFormat.CumulativeCutVolumeIndex; }
            set
            {
                if (_reportFormat.CumulativeCutVolumeIndex != value)
                {
                    _reportFormat.CumulativeCutVolumeIndex = value;
                    OnPropertyChanged(nameof(ReportCutVolumeCumulativeIndex));
                }
            }
        }
        public int ReportFillVolumeCumulativeIndex
        {
            get { return _reportFormat.CumulativeFillVolumeIndex; }
            set
            {
                if (_reportFormat.CumulativeFillVolumeIndex != value)
                {
                    _reportFormat.CumulativeFillVolumeIndex = value;
                    OnPropertyChanged(nameof(ReportFillVolumeCumulativeIndex));
                }
            }
        }

        public ObservableCollection<SettingsStageStorageVolumeReportFormat> ReportFormat
        {
            // Builds a new one-item collection around the current format on every read, so it
            // reflects whatever object _reportFormat holds at that moment.
            get { return new ObservableCollection<SettingsStageStorageVolumeReportFormat>() { _reportFormat }; }
        }

        public ObservableCollection<ListItem> PasteSurfaces
        {
            get
            {
                // A fresh collection is built on every read, so the list is only as current as the
                // last PropertyChanged raised for PasteSurfaces.
                var items = new ObservableCollection<ListItem>();
                foreach (var s in VmItemSources.Surfaces) 
                { 
                    // Items are compared by Text, the same value stored in SelectedBaseSurface, so
                    // only the base surface is left out.
                    if (s.Text != SelectedBaseSurface)
                    {
                        items.Add(s);
                    }
                }
                return items;
            }
        }

        public bool PromptingForPolyline { get; set; } //When true, the form will be hidden until a polyline is selected in the drawing.

        public VmStageStorageByVolumeSurface()
        { 
            // Runs first so the window size, title and icons are in place before any selection
            // logic.
            SetDefaults();

            // Set combo box default selection
            if (VmItemSources.Surfaces.Count > 0) SelectedBaseSurface = VmItemSources.Surfaces[0].Text;
            // Setting the base surface may already have chosen a paste surface, in which case this
            // assigns the same value again and the setter's guard stops a second notification.
            if (PasteSurfaces.Count > 0) SelectedPasteSurface = PasteSurfaces[0].Text;

            // The report folder starts at the drawing's path. Import takes its directory part,
            // while export passes it straight to the dialog.
            ReportPath = Globals.Drawing.Path;
            // Assigned after the surface selections, so the index properties are first usable from
            // this point on.
            _reportFormat = new SettingsStageStorageVolumeReportFormat();
            PromptingForPolyline = false;
        }

        public void SetDefaults()
        {
            // The height and width assignments are repeated, and the last value written to each
            // one is what takes effect.
            WindowHeight = 600;
            WindowMinHeight = 600;
            WindowHeight = 600;
            WindowMinHeight = 600;
            WindowWidth = 800;
            WindowWidth = 800;
            WindowMinWidth = 800;

            // The title, which includes the application name, is set only when an application
            // object exists. Otherwise WindowTitle keeps whatever value the base class gives it.
            if (Globals.Application != null)
            {
                WindowTitle = Globals.Application.AppData.AppName + " | " + UIStrings.WindowTitleStageStorage;
            }
            CommandName = UIStrings.WindowTitleStageStorage;
            // CommandName gets an explicit change notification here, and the other window settings
            // do not.
            TriggerChanged(nameof(CommandName));
            ButtonApplyText = Keywords.KeywordProcess;

            CommandIconPath = "pack://application:,,,/CalviVex;component/Resources/Cmd_StageStorage_256x256.png";
            WindowIconPath  = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/About Logo.png";
        }

        /// <summary>
        /// Raises a change for every report index so the bound check boxes re-read the values from
        /// the current _reportFormat. Import and reset call it after replacing that object.
        /// </summary>
        private void TriggerReportIndexUpdates()
        {
            // Trigger a full update of the checkboxes
            TriggerChanged(nameof(Report2DAreaCutIndex));
            TriggerChanged(nameof(Report2DAreaFillIndex));
            TriggerChanged(nameof(Report3DAreaCutIndex));
            TriggerChanged(nameof(Report3DAreaFillIndex));
            TriggerChanged(nameof(ReportCutVolumeIndex));
            TriggerChanged(nameof(ReportFillVolumeIndex));
            TriggerChanged(nameof(ReportIncrementIndex));
            TriggerChanged(nameof(ReportCutVolumeCumulativeIndex));
            TriggerChanged(nameof(ReportFillVolumeCumulativeIndex));
        }

        public ICommand CommandSelectPolyline
        {
            get
            {
                // The command parameter is expected to be the dialog Window. With a null parameter
                // nothing happens.
                return _selectBoundingPolyline ?? 
                    (_selectBoundingPolyline = new RelayCommand(x => 
                    {
                        if (x != null)
                        {
                            // The flag is set before closing because both this command and
                            // CommandSelect end the dialog with DialogResult true. The flag is the
                            // only thing that tells the two outcomes apart.
                            PromptingForPolyline = true;
                            ((Window)x).DialogResult = true;
                            ((Window)x).Close();
                        }
                }));
            }
        }

        public ICommand CommandGetReportPath
        {
            get
            {
                return _getReportPath ??
                    (_getReportPath = new RelayCommand(x =>
                    {
                        // Choosing a folder replaces ReportPath through its setter, which notifies
                        // the binding. Cancelling leaves the path as it was.
                        var dialog = new FolderBrowserDialog();
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            ReportPath = dialog.SelectedPath;
                        }
                    }));
            }
        }

        public ICommand CommandImportReportFormat
        {
            get
            {
                return _importReportFormat ??
                    (_importReportFormat = new RelayCommand(x =>
                    {
                        var dialog = new OpenFileDialog();
                        dialog.Title = UIStrings.WindowTitleSelectReportFormatFileOpen;
                        // Starts in the folder that contains the report path, not in the report
                        // path itself as the export dialog does.
                        dialog.InitialDirectory = Path.GetDirectoryName(_reportPath);
                        dialog.Filter = UIStrings.FileSelectionFilterXMLFiles;
                        // FilterIndex counts from 1, so this picks the second pattern in the
                        // filter string.
                        dialog.FilterIndex = 2;
                        dialog.RestoreDirectory = true;

                        //If the user checks these settings in before, they are saved to the working directory. Find and load them.
                        if (File.Exists(Path.Combine(dialog.InitialDirectory, "ReportFormat.xml")))
                        {
                            // If a ReportFormat.xml file, the same default name that export uses,
                            // exists in the starting folder, it is pre-selected.
                            dialog.FileName = Path.Combine(dialog.InitialDirectory, "ReportFormat.xml");
                        }

                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            // The reader is opened outside the try block, so only deserialization
                            // errors are caught here.
                            using (var sr = new StreamReader(dialog.FileName))
                            {
                                try
                                {
                                    var ser = new XmlSerializer(typeof(SettingsStageStorageVolumeReportFormat));
                                    // The loaded object replaces the current format only if
                                    // deserialization succeeds. On failure the previous indexes
                                    // stay in place.
                                    _reportFormat = (SettingsStageStorageVolumeReportFormat)ser.Deserialize(sr);

                                }
                                catch (Exception ex)
                                {
                                   // Errors go only to the console, and the user is shown no
                                   // message.
                                   Console.WriteLine(ex.Message);
                                   Console.WriteLine(ex.InnerException);
                                }
                            }
                        }

                        // Runs on every path, including cancel and failed loads, so the check
                        // boxes always show the values of _reportFormat as it stands.
                        TriggerReportIndexUpdates();
                    }));
            }
        }

        public ICommand CommandExportReportFormat
        {
            get
            {
                return _exportReportFormat ??
                    (_exportReportFormat = new RelayCommand(x =>
                    {
                        var dialog = new SaveFileDialog();
                        dialog.Title = UIStrings.WindowTitleSelectReportFormatFileSave;
                        // Starts directly in ReportPath and suggests the file name that import
                        // looks for.
                        dialog.InitialDirectory = _reportPath;
                        dialog.Filter =  UIStrings.FileSelectionFilterXMLFiles;
                        dialog.FilterIndex = 2;
                        dialog.FileName = "ReportFormat.xml";

                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            // Only a rooted path is written. Otherwise the command does nothing.
                            if (Path.IsPathRooted(dialog.FileName))
                            {
                                // Passing false overwrites an existing file instead of appending
                                // to it. The file is opened before serialization starts, so it is
                                // created or emptied even if serialization later fails.
                                using (var sr = new StreamWriter(dialog.FileName, false))
                                {
                                    try
                                    {
                                        var ser = new XmlSerializer(typeof(SettingsStageStorageVolumeReportFormat));
                                        var ns = new XmlSerializerNamespaces();
                                        // An empty prefix and namespace stop XmlSerializer from
                                        // adding its default xsi and xsd namespace declarations to
                                        // the root element.
                                        ns.Add(string.Empty, string.Empty);

                                        ser.Serialize(sr, _reportFormat, ns);
                                    }
                                    catch (Exception ex)
                                    {
                                        // As with import, failures are logged to the console only.
                                        Console.WriteLine(ex.Message);
                                        Console.WriteLine(ex.InnerException);
                                    }
                                }
                            }
                        }
                    }));
            }
        }

        public ICommand CommandResetReportFormat
        {
            get
            {
                return _resetReportFormat ??
                    (_resetReportFormat = new RelayCommand(x =>
                    {
                         // A newly constructed format holds whatever defaults that type gives its
                         // indexes. The refresh that follows pushes them to the check boxes.
                         _reportFormat = new SettingsStageStorageVolumeReportFormat();
                        TriggerReportIndexUpdates();
                    }));
            }
        }

        public ICommand CommandSelect
        {
            get
            {
                return _close ??
                    (_close = new RelayCommand(x =>
                    {
                        if (x != null)
                        {
                            // The dialog cannot finish without a bounding polyline. The warning
                            // leaves the window open so the user can select one.
                            if (BoundingPolyline == null)
                            {
                                UiUtility.ShowMessageBoxWarning(UIStrings.MessageBoxTitleMissingBoundingPoly, UIStrings.MessageBoxPrimaryMustSelectBoundingPolyFirst);
                                return;
                            }
                            // Clearing the flag marks this close as a finished selection, not a
                            // request to pick a polyline.
                            PromptingForPolyline = false;
                            ((Window)x).DialogResult = true;
                            ((Window)x).Close();

                        }
                    }));
            }
        }
    }
}
