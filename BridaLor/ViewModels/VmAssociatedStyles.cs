/*
 * Edits a list of associated style records, each holding the names of a surface style, major and
 * minor contour labels, spot label, spot marker, slope label, profile style and section style. The
 * records can be loaded from and saved to XML files in a settings folder. Choosing a settings file
 * name deserializes `<folder>\<name>.xml` into `_styleSettings`. The grid rows (`StyleRows`) are
 * then rebuilt by wrapping each record in a `VmAssociatedStyleRow`, which swaps any name not found
 * in the current drawing for the first entry of the matching "WithNotAssigned" list. Saving goes
 * the other way: each row is cast back to an `AssociatedStyle`, the record list is replaced, and
 * the list is serialized. Commands take the bound `DataGrid` or the hosting `Window` as their
 * parameter.
 */
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using CalviVex.Localization;
using CalviVex.Modules;
using BridaLor.Views;
using Settings;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using DataGrid = System.Windows.Controls.DataGrid;

namespace BridaLor.ViewModels
{
    /// <summary>
    /// A single row within the Associated Styles grid.
    /// </summary>
    public class VmAssociatedStyleRow : VmSurfContainerBase
    {
        #region Member Variables

        /// <summary>
        /// The record that every property of this row reads from and writes to, so the row holds no
        /// other copy of the style names.
        /// </summary>
        private AssociatedStyle _styleData;

        #endregion

        #region Properties

        /// <summary>
        /// The surface style name.
        /// </summary>
        public string SurfaceStyleName
        {
            get { return _styleData.SurfaceStyle; }
            set { _styleData.SurfaceStyle = value; OnPropertyChanged("SurfaceStyleName"); }
        }

        /// <summary>
        /// The major contour label style name.
        /// </summary>
        public string ContourLabelMajorName
        {
            get { return _styleData.ContourMajor; }
            set { _styleData.ContourMajor = value; OnPropertyChanged("ContourLabelMajorName"); }
        }

        /// <summary>
        /// The minor contour label style name.
        /// </summary>
        public string ContourLabelMinorName
        {
            get { return _styleData.ContourMinor; }
            set { _styleData.ContourMinor = value; OnPropertyChanged("ContourLabelMinorName"); }
        }

        /// <summary>
        /// The surface spot label style name.
        /// </summary>
        public string SpotLabelStyleName
        {
            get { return _styleData.SpotLabel; }
            set { _styleData.SpotLabel = value; OnPropertyChanged("SpotLabelStyleName"); }
        }

        /// <summary>
        /// The spot elevation marker style name.
        /// </summary>
        public string SpotMarkerStyleName
        {
            get { return _styleData.SpotMarker; }
            set { _styleData.SpotMarker = value; OnPropertyChanged("SpotMarkerStyleName"); }
        }

        /// <summary>
        /// The slope label style name.
        /// </summary>
        public string SlopeLabelStyleName
        {
            get { return _styleData.SlopeLabel; }
            set { _styleData.SlopeLabel = value; OnPropertyChanged("SlopeLabelStyleName"); }
        }

        /// <summary>
        /// The profile style name.
        /// </summary>
        public string ProfileStyleName
        {
            get { return _styleData.ProfileStyle; }
            set { _styleData.ProfileStyle = value; OnPropertyChanged("ProfileStyleName"); }
        }

        /// <summary>
        /// The section style name.
        /// </summary>
        public string SectionStyleName
        {
            get { return _styleData.SectionStyle; }
            set { _styleData.SectionStyle = value; OnPropertyChanged("SectionStyleName"); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Starts a new row with the first entry of each "WithNotAssigned" source list. This is the
        /// same value the other constructor falls back to for names missing from the drawing.
        /// </summary>
        public VmAssociatedStyleRow()
        {
            _styleData = new AssociatedStyle();
            _styleData.SurfaceStyle = VmItemSources.SurfaceStylesWithNotAssigned[0].Text;
            _styleData.ContourMajor = VmItemSources.ContourLabelStylesWithNotAssigned[0].Text;
            _styleData.ContourMinor = VmItemSources.ContourLabelStylesWithNotAssigned[0].Text;
            _styleData.SpotLabel = VmItemSources.SurfaceSpotLabelStylesWithNotAssigned[0].Text;
            _styleData.SpotMarker = VmItemSources.SurfaceLabelSpotMarkerStylesWithNotAssigned[0].Text;
            _styleData.SlopeLabel = VmItemSources.SurfaceLabelSlopeStylesWithNotAssigned[0].Text;
            _styleData.ProfileStyle = VmItemSources.ProfileStylesWithNotAssigned[0].Text;
            _styleData.SectionStyle = VmItemSources.SectionStylesWithNotAssigned[0].Text;
        }

        /// <summary>
        /// Wraps an existing record and checks each name against the style names in
        /// `Globals.Drawing.CivilStyles`. Each name is checked on its own, so one unknown style
        /// name resets only that field and leaves the others as loaded.
        /// </summary>
        public VmAssociatedStyleRow(AssociatedStyle style)
        {
            _styleData = style;

            // If the style names aren't in the styles within the drawing, set the name to not assigned
            if (!Globals.Drawing.CivilStyles.SurfaceStyleNames.Contains(style.SurfaceStyle))
            {
                _styleData.SurfaceStyle = VmItemSources.SurfaceStylesWithNotAssigned[0].Text;
            }

            // Major and minor contour labels are both checked against the same contour label style
            // list and fall back to the same first entry.
            if (!Globals.Drawing.CivilStyles.SurfaceLabelContourStyleNames.Contains(style.ContourMajor))
            {
                _styleData.ContourMajor = VmItemSources.ContourLabelStylesWithNotAssigned[0].Text;
            }

            if (!Globals.Drawing.CivilStyles.SurfaceLabelContourStyleNames.Contains(style.ContourMinor))
            {
                _styleData.ContourMinor = VmItemSources.ContourLabelStylesWithNotAssigned[0].Text;
            }

            if (!Globals.Drawing.CivilStyles.SurfaceLabelSpotStyleNames.Contains(style.SpotLabel))
            {
                _styleData.SpotLabel = VmItemSources.SurfaceSpotLabelStylesWithNotAssigned[0].Text;
            }

            if (!Globals.Drawing.CivilStyles.SurfaceLabelSpotMarkerStyleNames.Contains(style.SpotMarker))
            {
                _styleData.SpotMarker = VmItemSources.SurfaceLabelSpotMarkerStylesWithNotAssigned[0].Text;
            }

            if (!Globals.Drawing.CivilStyles.SurfaceLabelSlopeStyleNames.Contains(style.SlopeLabel))
            {
                _styleData.SlopeLabel = VmItemSources.SurfaceLabelSlopeStylesWithNotAssigned[0].Text;
            }

            if (!Globals.Drawing.CivilStyles.ProfileStyleNames.Contains(style.ProfileStyle))
            {
                _styleData.ProfileStyle = VmItemSources.ProfileStylesWithNotAssigned[0].Text;
            }

            if (!Globals.Drawing.CivilStyles.SectionStyleNames.Contains(style.SectionStyle))
            {
                _styleData.SectionStyle = VmItemSources.SectionStylesWithNotAssigned[0].Text;
            }
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Explicit operator to convert from view model row data to settings type.
        /// </summary>
        /// <param name="row">The row to convert.</param>
        public static explicit operator AssociatedStyle(VmAssociatedStyleRow row)
        {
            // Builds a new record from the row's current property values instead of returning
            // `_styleData`, so the settings list gets its own objects.
            AssociatedStyle rowSettings = new AssociatedStyle()
                                            {
                                                SurfaceStyle = row.SurfaceStyleName,
                                                ContourMajor = row.ContourLabelMajorName,
                                                ContourMinor = row.ContourLabelMinorName,
                                                SpotLabel = row.SpotLabelStyleName,
                                                SpotMarker = row.SpotMarkerStyleName,
                                                SlopeLabel = row.SlopeLabelStyleName,
                                                ProfileStyle = row.ProfileStyleName,
                                                SectionStyle = row.SectionStyleName
                                            };

            return rowSettings;
        }

        #endregion
    }

    /// <summary>
    /// Associated Drawing Style view model.
    /// </summary>
    public class VmAssociatedStyles : VmSurfContainerBase
    {
        #region Private fields

        /// <summary>
        /// Initial folder is the application's AppPath plus "Associated Styles", or null when no
        /// application is running. The constructor then replaces it with the settings object's
        /// storage folder.
        /// </summary>
        private string _standardsFileLocation = Globals.Application != null ? Path.Combine(Globals.Application.AppData.AppPath, "Associated Styles") : null;
        /// <summary>
        /// Placeholder item whose text marks "no saved settings". `SelectedSettingsFile` compares
        /// against this text to skip loading.
        /// </summary>
        private ListItem _noSavedSettings = new ListItem("<" + UIStrings.ListItemNoSavedSettings + ">");
        /// <summary>
        /// File name without folder or ".xml" extension. It is combined with
        /// `_standardsFileLocation` by the load and remove helpers.
        /// </summary>
        private string _selectedSettingsFile;
        /// <summary>
        /// Holds the records last loaded or saved. Rows are rebuilt from it and it is refilled from
        /// the rows on save.
        /// </summary>
        private AssociatedStyles _styleSettings;
        private ObservableCollection<VmAssociatedStyleRow> _styleRows = new ObservableCollection<VmAssociatedStyleRow>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the settings file location.
        /// </summary>
        public string SettingsFileLocation
        {
            get { return _standardsFileLocation; }
            set { _standardsFileLocation = value; OnPropertyChanged("SettingsFileLocation"); }
        }

        /// <summary>
        /// Gets or sets the standards file. (Without the .xml extension).
        /// </summary>
        public string SelectedSettingsFile
        {
            get { return _selectedSettingsFile; }
            set
            {
                // Only a real change does any work, so setting the same name again never reloads
                // the file.
                if (_selectedSettingsFile != value)
                {
                    _selectedSettingsFile = value;

                    // Loading is skipped for the placeholder, and the rows are left as they were.
                    // For any other name the rows are rebuilt from `_styleSettings` even when no
                    // file is found. In that case they revert to the last loaded or saved records,
                    // and row edits not yet saved are dropped.
                    if (_selectedSettingsFile != _noSavedSettings.Text)
                    {
                        LoadStandardsFile();
                        ConvertSettingsToVm();
                    }
                    OnPropertyChanged("SelectedSettingsFile");
                }
            }
        }

        /// <summary>
        /// Gets or sets the style rows in the dialog.
        /// </summary>
        public ObservableCollection<VmAssociatedStyleRow> StyleRows
        {
            get { return _styleRows; }
            set { _styleRows = value; OnPropertyChanged("StyleRows"); }
        }
        #endregion

        #region Constructor
        public VmAssociatedStyles()
        {
            // Window size and titles are set first. The settings object then supplies the storage
            // folder, which goes through the property so a bound view sees the change.
            SetDefaults();
            _styleSettings = new AssociatedStyles();
            SettingsFileLocation = _styleSettings.SettingsStorageFolder;
        }
        #endregion

        #region Private support functions

        /// <summary>
        /// Does nothing when the folder is null or empty or the file is missing. For example,
        /// folder F with selected name "Roads" reads F\Roads.xml.
        /// </summary>
        private void LoadStandardsFile()
        {
            if (!string.IsNullOrEmpty(_standardsFileLocation))
            {
                string filePath = Path.Combine(_standardsFileLocation, _selectedSettingsFile + ".xml");

                if (File.Exists(filePath))
                {
                    using (StreamReader reader = new StreamReader(filePath))
                    {
                        XmlSerializer deserializer = new XmlSerializer(typeof(AssociatedStyles));

                        _styleSettings = deserializer.Deserialize(reader) as AssociatedStyles;

                        // Rows are rebuilt right after deserializing so that each loaded name is
                        // checked against the drawing before it is shown.
                        ConvertSettingsToVm();

                        OnPropertyChanged("StyleRows");
                    }
                }
            }
        }

        /// <summary>
        /// The dialog's result is not checked. On cancel `FileName` stays empty, so nothing is
        /// written, but `_styleSettings` has still been refilled from the current rows.
        /// </summary>
        private void SaveStandardsFile()
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog()
            {
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = true,
                DefaultExt = "xml",
                Filter = UIStrings.FileDialogFilterSettingsXml,
                InitialDirectory = _standardsFileLocation,
                OverwritePrompt = true,
            };

            saveFileDialog1.ShowDialog();

            string filePath = saveFileDialog1.FileName;

            // The record list is cleared and refilled from the rows so that removed or edited rows
            // are reflected exactly in what gets written.
            _styleSettings.StyleSettings.Clear();
            foreach (VmAssociatedStyleRow row in _styleRows)
            {
                _styleSettings.StyleSettings.Add((AssociatedStyle)row);
            }

            if (!string.IsNullOrWhiteSpace(filePath))
            {
                // With append false, an existing file chosen in the dialog is overwritten, not
                // extended.
                using (StreamWriter writer = new StreamWriter(filePath, append: false))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(AssociatedStyles));
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    // Registering an empty prefix for an empty namespace stops the serializer from
                    // writing the xsi and xsd namespace declarations on the root element.
                    ns.Add("", "");
                    serializer.Serialize(writer, _styleSettings, ns);
                }
            }
        }

        /// <summary>
        /// Deletes `&lt;folder&gt;\&lt;selected name&gt;.xml` if it exists. The selected name and
        /// the rows are left unchanged.
        /// </summary>
        private void RemoveStandardsFile()
        {
            if (!string.IsNullOrEmpty(_standardsFileLocation))
            {
                string filePath = Path.Combine(_standardsFileLocation, _selectedSettingsFile + ".xml");


                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
        }

        /// <summary>
        /// Uses the same XML filter as saving and starts in the current settings folder.
        /// `CheckFileExists` is false, so a name that does not exist can be returned and then
        /// simply fails the existence check in `LoadStandardsFile`.
        /// </summary>
        private void ImportStandardsFile()
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog()
            {
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = true,
                DefaultExt = "xml",
                Filter = UIStrings.FileDialogFilterSettingsXml,
                InitialDirectory = _standardsFileLocation,
            };

            openFileDialog1.ShowDialog();
            string newFilePath = openFileDialog1.FileName;

            if (!string.IsNullOrEmpty(newFilePath))
            {
                // Set the new standards file location and name
                _standardsFileLocation = Path.GetDirectoryName(newFilePath);
                // The fields are set directly rather than through the properties. The
                // `SelectedSettingsFile` setter therefore does not run its own load, and no change
                // is raised for either value. Later saves and removals use the imported file's
                // folder.
                _selectedSettingsFile = Path.GetFileNameWithoutExtension(newFilePath);

                LoadStandardsFile();
            }
        }

        /// <summary>
        /// Reads a pipe-delimited text file and writes its records as XML next to it. Lines without
        /// '|' and the header line starting with "Surface Style" are skipped. Each other line needs
        /// at least eight fields; a line with fewer throws IndexOutOfRangeException.
        /// </summary>
        private void ConvertOldSettings(string oldFilePath)
        {
            if (!string.IsNullOrEmpty(oldFilePath)
                && File.Exists(oldFilePath))
            {
                AssociatedStyles styleSettings = new AssociatedStyles();

                using (StreamReader reader = new StreamReader(oldFilePath))
                {
                    string rawRow = reader.ReadLine();

                    while (rawRow != null)
                    {
                        if (rawRow.Contains("|")
                            && !rawRow.StartsWith("Surface Style"))
                        {
                            // Fields map in order. For example "A|B|C|D|E|F|G|H" gives surface
                            // style A, contour major B, contour minor C, spot label D, spot marker
                            // E, slope label F, profile style G and section style H. Fields after
                            // the eighth are ignored.
                            string[] splitLine = rawRow.Split(new[] { '|' });

                            AssociatedStyle data = new AssociatedStyle();
                            data.SurfaceStyle = splitLine[0];
                            data.ContourMajor = splitLine[1];
                            data.ContourMinor = splitLine[2];
                            data.SpotLabel = splitLine[3];
                            data.SpotMarker = splitLine[4];
                            data.SlopeLabel = splitLine[5];
                            data.ProfileStyle = splitLine[6];
                            data.SectionStyle = splitLine[7];

                            styleSettings.StyleSettings.Add(data);
                        }

                        rawRow = reader.ReadLine();
                    }
                }

                FileInfo fileInfo = new FileInfo(oldFilePath);

                // Every ".ini" in the name is removed and "_Upgraded.xml" is appended, so
                // Roads.ini in a folder becomes Roads_Upgraded.xml in the same folder.
                string convertedFileName = Path.Combine(fileInfo.Directory.FullName, fileInfo.Name.Replace(".ini", "") + "_Upgraded.xml");
                AssociatedStyles convertedSettings = new AssociatedStyles();

                // If the converted file already exists, then read those settings in
                if (File.Exists(convertedFileName))
                {
                    using (StreamReader reader = new StreamReader(convertedFileName))
                    {
                        XmlSerializer deserializer = new XmlSerializer(typeof(AssociatedStyles));

                        convertedSettings = deserializer.Deserialize(reader) as AssociatedStyles;
                    }
                }

                // If the converted file and new settings are equal, then just return
                if (convertedSettings.Equals(styleSettings))
                {
                    return;
                }
                
                using (StreamWriter writer = new StreamWriter(convertedFileName))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(AssociatedStyles));
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    ns.Add("", "");
                    serializer.Serialize(writer, styleSettings, ns);
                }
            }
        }

        /// <summary>
        /// Clears the rows and wraps each stored record in a new row. The wrapping constructor
        /// resets names that are not in the drawing.
        /// </summary>
        private void ConvertSettingsToVm()
        {
            StyleRows.Clear();

            foreach (AssociatedStyle setting in _styleSettings.StyleSettings)
            {
                StyleRows.Add(new VmAssociatedStyleRow(setting));
            }
        }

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
                WindowTitle = Globals.Application.AppData.AppName + " | " + UIStrings.WindowTitleAssociatedStyles;
            }

            CommandName = UIStrings.WindowTitleAssociatedStyles;
            // `CommandName` is announced explicitly after being set.
            TriggerChanged("CommandName");
            CommandIconPath = "pack://application:,,,/CalviVex;component/Resources/Cmd_AssociatedStyles_256x256.png";
            WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/About Logo.png";
        }
        #endregion

        #region Command Variables
        private ICommand _close;
        private ICommand _add;
        private ICommand _remove;
        private ICommand _saveSettings;
        private ICommand _removeSettings;
        private ICommand _importSettings;
        #endregion

        #region Commands
        /// <summary>
        /// Add a surface row.
        /// </summary>
        public ICommand CommandAdd
        {
            get
            {
                // The parameter must be the styles `DataGrid`. The new row goes into the
                // collection of the grid's `DataContext`, not directly into this instance's rows.
                // A null parameter does nothing.
                return _add ?? (_add = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        DataGrid dgRow = x as DataGrid;

                        VmAssociatedStyles dataContext = dgRow.DataContext as VmAssociatedStyles;
                        VmAssociatedStyleRow row = new VmAssociatedStyleRow();

                        dataContext.StyleRows.Add(row);
                    }
                }));
            }
        }

        /// <summary>
        /// Remove a style row(s).
        /// </summary>
        public ICommand CommandRemove
        {
            get
            {
                return _remove ?? (_remove = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        DataGrid dg = (DataGrid)x;
                        if (dg.SelectedItems.Count > 0)
                        {
                            VmAssociatedStyles dataContext = dg.DataContext as VmAssociatedStyles;

                            // Walks the selection from the end. Removing a row from `StyleRows`
                            // also drops it from the grid's selected items, and going backwards
                            // keeps the remaining indices valid.
                            for (int i = dg.SelectedItems.Count - 1; i >= 0; i--)
                            {
                                dataContext.StyleRows.Remove((VmAssociatedStyleRow)dg.SelectedItems[i]);
                            }
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Save the settings.
        /// </summary>
        public ICommand CommandSaveSettings
        {
            get
            {
                return _saveSettings ?? (_saveSettings = new RelayCommand(x =>
                {
                    SaveStandardsFile();
                }));
            }
        }

        /// <summary>
        /// Remove a saved settings file.
        /// </summary>
        public ICommand CommandRemoveSettings
        {
            get
            {
                return _removeSettings ?? (_removeSettings = new RelayCommand(x =>
                {
                    RemoveStandardsFile();
                }));
            }
        }

        /// <summary>
        /// Import a settings file.
        /// </summary>
        public ICommand CommandImportSettings
        {
            get
            {
                return _importSettings ?? (_importSettings = new RelayCommand(x =>
                {
                    ImportStandardsFile();
                }));
            }
        }

        /// <summary>
        /// Ok / Select
        /// </summary>
        public ICommand CommandSelect
        {
            get
            {
                // The parameter is the hosting window. When it is a `Dlg_Container` whose
                // `ContentGrid` holds a `ucFLStepOffsetExtended` first, the rows of that control's
                // `dgStyles` context are copied into `StyleRows`. In every non-null case the
                // window then closes with a true `DialogResult`.
                return _close ?? (_close = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        Window window = (Window)x;
                        //access the Dialog_Container ucContainer
                        if (window.GetType() == typeof(Dlg_Container))
                        {
                            //get the ucContainer object
                            Grid grid = window.FindName("ContentGrid") as Grid;
                            // Only the first child of the content grid is examined.
                            if (grid.Children[0].GetType() == typeof(ucFLStepOffsetExtended))
                            {
                                //reference the viewmodel containing user data
                                ucFLStepOffsetExtended uc = grid.Children[0] as ucFLStepOffsetExtended;
                                if (uc != null)
                                {
                                    //get the datagrid containing the customization settings
                                    DataGrid dg = uc.FindName("dgStyles") as DataGrid;
                                    if (dg != null)
                                    {
                                        VmAssociatedStyles dataContext = dg.DataContext as VmAssociatedStyles;

                                        StyleRows.Clear();

                                        foreach (VmAssociatedStyleRow row in dataContext.StyleRows)
                                        {
                                            StyleRows.Add(row);
                                        }
                                    }
                                }
                            }
                        }

                        ((Window)x).DialogResult = true;
                        ((Window)x).Close();
                    }
                }));
            }
        }

        #endregion

        #region Converion

        /// <summary>
        /// Explicit operator to convert from view model class data to settings type.
        /// </summary>
        /// <param name="settings">The associated styles view model.</param>
        public static explicit operator AssociatedStyles(VmAssociatedStyles settings)
        {
            // Builds a fresh list and converts each row with the row operator, so the result does
            // not share the view model's `_styleSettings` list.
            AssociatedStyles settingsData = new AssociatedStyles();

            settingsData.StyleSettings = new List<AssociatedStyle>();
            foreach (VmAssociatedStyleRow row in settings.StyleRows)
            {
                settingsData.StyleSettings.Add((AssociatedStyle)row);
            }

            return settingsData;
        }

        #endregion
    }
}
