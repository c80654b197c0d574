/*
 * Edits named sets of step offsets for feature lines. The class works on clones of the shared
 * ExtendedFeatureLineOffsetsCollection, held in _offsetCol, and shows one current set at a time as
 * grid rows in StepOffsetRows. Choosing a set, by name through SelectedStandardsFile or by
 * assigning ExtendedOffsetSettings, rebuilds the rows from _currentOffsetsData. UpdateOffsetData,
 * the StepOffsetRows setter and CommandSelect copy rows back into that set. Adding, importing and
 * removing sets and rows records entries in StyleChanges, which drive HasPendingEdits and the save
 * prompt before CommandNext; only UpdateStyle writes the local sets back to the shared collection.
 * Sets can also be exported to or imported from XML, and a pipe-delimited text format can be
 * converted to XML.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using CysaVia;
using MELMEVEX_Logger;
using LorroRen.Interfaces.Collections;
using CalviVex.Graphics;
using CalviVex.Localization;
using CalviVex.Modules;
using Settings;
using Settings.Enums;
using BridaLor.Views;

namespace BridaLor.ViewModels
{
    public class VmFLStepOffsetExtended : VmSurfContainerBase
    {
        /// <summary>
        /// Local working copies. The constructors fill this with clones of the shared collection's
        /// sets, and every add, import, remove and selection works on these clones. The shared
        /// collection sees them only when UpdateStyle runs, so closing without saving leaves it as
        /// it was.
        /// </summary>
        private List<FLStepOffsetExtended_Offsets> _offsetCol = new List<FLStepOffsetExtended_Offsets>();
        /// <summary>
        /// Used only as the starting folder of the import and export file dialogs; it is not
        /// created or checked here.
        /// </summary>
        private string _offsetStandardsFileLocation = Path.Combine(Globals.Application.AppData.AppPath, "Extended Feature Line Step Offset");
        /// <summary>
        /// Placeholder listed when there are no local sets. SelectedStandardsFile's setter ignores
        /// it, so picking it never changes the current set or the rows.
        /// </summary>
        private string _noSavedSettings = string.Concat("<", UIStrings.ListItemNoSavedSettings, ">");

        /// <summary>
        /// True while a constructor runs. TrackStyleChange checks it, so the selection and row
        /// setup done during construction is not recorded as an edit.
        /// </summary>
        private bool _isLoading;

        private string _newSettingsName;
        private ObservableCollection<VmFLStepOffsetRow> _offsetRows = new ObservableCollection<VmFLStepOffsetRow>();

        /// <summary>
        /// Pending edits keyed by the action that made them. Each key holds at most one entry, so
        /// five rows added one after another still make one entry, and any entry makes
        /// HasPendingEdits true.
        /// </summary>
        private Dictionary<string, object> StyleChanges = new Dictionary<string, object>();

        public override bool HasPendingEdits => CurrentStyleHasChanged;
        private bool CurrentStyleHasChanged => StyleChanges.Count > 0;

        public string NewSettingsName
        {
            get => _newSettingsName;
            set
            {
                _newSettingsName = value;

                OnPropertyChanged(nameof(NewSettingsName));
            }
        }

        /// <summary>
        /// Assigning a set makes it current and rebuilds the grid rows from its Offsets. The object
        /// is not copied, so later changes to its Offsets go straight into the same object held in
        /// _offsetCol.
        /// </summary>
        public FLStepOffsetExtended_Offsets ExtendedOffsetSettings
        {
            get { return _currentOffsetsData; }

            set
            {
                _currentOffsetsData = value;
                ConvertSettingsToVm();

                OnPropertyChanged(nameof(ExtendedOffsetSettings));
            }
        }

        public ObservableCollection<VmFLStepOffsetRow> StepOffsetRows
        {
            get { return _offsetRows; }

            // Replacing the collection also rewrites the current set's Offsets from the new rows,
            // keeping the two in step; this needs _currentOffsetsData to be non-null.
            // ConvertSettingsToVm refills the existing collection in place and does not go through
            // this setter.
            set
            {
                _offsetRows = value;

                _currentOffsetsData.Offsets.Clear();

                foreach (var row in _offsetRows)
                {
                    _currentOffsetsData.Offsets.Add(row);
                }

                OnPropertyChanged(nameof(StepOffsetRows));
            }
        }

        public string OffsetStandardsFileLocation
        {
            get { return _offsetStandardsFileLocation; }
            set
            {
                _offsetStandardsFileLocation = value;
                OnPropertyChanged(nameof(OffsetStandardsFileLocation));
            }
        }

        /// <summary>
        /// Built fresh on every read, so the view only sees changes to _offsetCol after
        /// TriggerChanged is raised for this property. A name already listed is skipped, so two
        /// sets named "A" show once. An empty _offsetCol gives the single placeholder item, so the
        /// list never has zero items.
        /// </summary>
        public ObservableCollection<ListItem> OffsetStandardsFiles
        {
            get
            {
                var returnValue = new ObservableCollection<ListItem>();

                if (_offsetCol.Count == 0)
                    returnValue.Add(new ListItem(_noSavedSettings, Icons.ExtendedOffsetStyle));
                else
                    foreach (var settingsOffsets in _offsetCol)
                        if (!returnValue.Any(x => x.Text == settingsOffsets.Name))
                            returnValue.Add(new ListItem(settingsOffsets.Name, Icons.ExtendedOffsetStyle));

                return returnValue;
            }
        }

        public string SelectedStandardsFile
        {
            get
            {
                // Returns the current set's name when it is listed. Otherwise it returns the first
                // listed name, which is the placeholder when there are no sets. With no current
                // set it returns an empty string.
                return ExtendedOffsetSettings != null
                    ? OffsetStandardsFiles.Any(x => x.Text == ExtendedOffsetSettings.Name)
                        ? ExtendedOffsetSettings.Name
                        : OffsetStandardsFiles[0].Text
                    : "";
            }
            set
            {
                // Empty names are ignored. When several sets share a name, the first is taken. A
                // name not found in _offsetCol leaves the current set unchanged, but unless it is
                // the placeholder the rows are still rebuilt from that set.
                if (!string.IsNullOrEmpty(value))
                {
                    if (_offsetCol.Any(x => x.Name == value))
                        _currentOffsetsData = _offsetCol.FirstOrDefault(x => x.Name == value);

                    if (value != _noSavedSettings)
                    {
                        ConvertSettingsToVm();
                        OnPropertyChanged(nameof(SelectedStandardsFile));
                    }
                }
            }
        }

        #region Constructors
        /// <summary>
        /// Clones the shared sets, then selects the first one if there is any. With none, the
        /// current set is a fresh empty object, so the grid starts with no rows.
        /// </summary>
        public VmFLStepOffsetExtended()
        {
            _isLoading = true;

            SetDefaults();
            CopySettingsToVm();

            _currentOffsetsData = new FLStepOffsetExtended_Offsets();

            if (_offsetCol.Count > 0)
            {
                ExtendedOffsetSettings = _offsetCol[0];
            }

            _isLoading = false;
        }

        /// <summary>
        /// Clones the shared sets like the parameterless constructor, but makes the passed object
        /// current instead of a clone from _offsetCol. Its rows are shown, and
        /// SelectedStandardsFile reports its name only when a local set has the same name.
        /// </summary>
        public VmFLStepOffsetExtended(FLStepOffsetExtended_Offsets settings)
        {
            _isLoading = true;

            SetDefaults();

            CopySettingsToVm();

            _currentOffsetsData = settings;
            SetValuesFromSettings();

            ConvertSettingsToVm();

            _isLoading = false;
        }
        #endregion
        
        /// <summary>
        /// Each shared set is added through Clone, so edits made in this dialog stay off the shared
        /// collection until UpdateStyle copies the local sets back.
        /// </summary>
        private void CopySettingsToVm()
        {
            foreach (FLStepOffsetExtended_Offsets item in StylesCollections.ExtendedFeatureLineOffsetsCollection)
            {
                _offsetCol.Add(item.Clone());
            }
        }

        /// <summary>
        /// Records a pending edit under a key, which defaults to the calling member's name. A
        /// second call with a key that is already present replaces that entry's value, and a null
        /// value removes the entry. While the constructors run,
        /// _isLoading makes this a no-op, so building the dialog never counts as an edit.
        /// </summary>
        private void TrackStyleChange([CallerMemberName] string propertyName = "", object value = null)
        {
            if (_isLoading)
            {
                return;
            }

            if (value == null)
                StyleChanges.Remove(propertyName);
            else
                StyleChanges[propertyName] = value;
        }

        private void ClearTracking()
        {
            StyleChanges.Clear();
        }

        /// <summary>
        /// Returns true on every path, so CommandNext always continues. When edits are pending, Yes
        /// pushes the local sets to the shared collection. Any other answer only clears the
        /// tracking and leaves the edited clones in _offsetCol.
        /// </summary>
        private bool PromptToSaveStyle()
        {
            var returnValue = true;
            if (CurrentStyleHasChanged)
            {
                var result = UiUtility.ShowMessageBoxQuestion(UIStrings.MessageBoxTitleSurfStatLabelUpdate, UIStrings.MessageBoxChangesToExistingSurfStatLabel,
                    UIStrings.MessageBoxDoYouWantToSaveChanges);
                if (result == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                {
                    UpdateStyle();
                    return returnValue;
                }

                ClearTracking();
            }

            return returnValue;
        }

        /// <summary>
        /// Sets are matched by Name. A new name is added, and an existing name is replaced in
        /// place. Sets removed locally are removed from the shared collection first.
        /// </summary>
        private void UpdateStyle()
        {
            // ToList takes a snapshot, so removing entries from the shared collection does not
            // disturb this enumeration. For example, with shared A, B, C and local A, C, D, B is
            // removed, A and C are replaced, and D is added.
            foreach (var removed in StylesCollections.ExtendedFeatureLineOffsetsCollection.ToList().Where(s => !_offsetCol.Any(x => x.Name == s.Name)))
                StylesCollections.ExtendedFeatureLineOffsetsCollection.Remove(removed.Name);
            foreach (FLStepOffsetExtended_Offsets item in _offsetCol)
            {
                if (!StylesCollections.ExtendedFeatureLineOffsetsCollection.Contains(item.Name))
                {
                    StylesCollections.ExtendedFeatureLineOffsetsCollection.Add(item);
                }
                else
                {
                    StylesCollections.ExtendedFeatureLineOffsetsCollection[item.Name] = item;
                    StylesCollections.ExtendedFeatureLineOffsetsCollection.Update(item);
                }
            }

            // After the push nothing is pending, so HasPendingEdits becomes false and the next
            // PromptToSaveStyle asks nothing.
            ClearTracking();
        }

        /// <summary>
        /// Makes the local set with the current set's name the current one; when no name matches,
        /// the current object stays. Either way the set and row bindings are raised, but the rows
        /// themselves are not rebuilt here.
        /// </summary>
        private void LoadOffsetData()
        {
            if (_offsetCol.Count > 0)
            {
                var offsets = _offsetCol.FirstOrDefault(s => s.Name == _currentOffsetsData.Name);
                if (offsets != null)
                {
                    _currentOffsetsData = offsets;
                }

                OnPropertyChanged(nameof(ExtendedOffsetSettings));
                TriggerChanged(nameof(StepOffsetRows));
            }
        }

        private void AddOffsetData()
        {
            // An empty name does nothing, and a name already in use shows an error, so names added
            // here stay unique among the local sets.
            if (!string.IsNullOrEmpty(_newSettingsName))
            {
                if (!_offsetCol.Any(x => x.Name == _newSettingsName))
                {
                    var settingsOffsets = new FLStepOffsetExtended_Offsets();
                    settingsOffsets.Name = _newSettingsName;
                    settingsOffsets.Offsets.Clear();

                    // A new set starts with one row sourced from the selected feature line. This
                    // matches CommandAdd, where the first row uses Selected.
                    var firstRow = new FLStepOffsetExtended_Offset();
                    firstRow.SourceFeatureLine = FLStepOffsetSourceType.Selected;
                    settingsOffsets.Offsets.Add(firstRow);
                    _offsetCol.Add(settingsOffsets);

                    // The list is refreshed before selecting by name so the getter can find the
                    // new name. The selection then rebuilds the grid with the single starting row.
                    TriggerChanged(nameof(OffsetStandardsFiles));
                    SelectedStandardsFile = settingsOffsets.Name;
                    TriggerChanged(nameof(StepOffsetRows));
                    NewSettingsName = "";

                    TrackStyleChange(nameof(AddOffsetData), settingsOffsets);
                }
                else
                {
                    UiUtility.ShowMessageBoxError(UIStrings.WindowTitleNameInUse,
                        UIStrings.WindowMainMessageNameInUse,
                        UIStrings.WindowSecondaryMessageProvideNewName);
                }
            }
        }

        private void ImportOffsetData()
        {
            var diag = new System.Windows.Forms.OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = true,
                Filter = UIStrings.FileDialogFilterSettingsXml,
                DefaultExt = "xml",
                InitialDirectory = _offsetStandardsFileLocation
            };
            
            // A cancelled dialog leaves FileName empty, and the check below then skips the import.
            diag.ShowDialog();

            var path = diag.FileName;

            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                using (
                    var sr = new StreamReader(path))
                {
                    var serializer = new XmlSerializer(typeof (FLStepOffsetExtended_Offsets));
                    var settingsOffsets = serializer.Deserialize(sr) as FLStepOffsetExtended_Offsets;
                    // The file name sets the set's name, whatever the XML holds: importing "Road
                    // A.xml" gives the name "Road A". ID takes the current count, so with three
                    // local sets the imported set gets ID 3.
                    settingsOffsets.Name = Path.GetFileNameWithoutExtension(path);
                    settingsOffsets.ID = _offsetCol.Count;

                    if (!_offsetCol.Any(x => x.Name == settingsOffsets.Name))
                    {
                        _offsetCol.Add(settingsOffsets);
                        // Assigning the property rebuilds the rows. The list refresh and the
                        // selection by name that follow keep the displayed name in step.
                        ExtendedOffsetSettings = settingsOffsets;

                        TriggerChanged(nameof(OffsetStandardsFiles));
                        SelectedStandardsFile = settingsOffsets.Name;
                        TrackStyleChange(nameof(ImportOffsetData), settingsOffsets);
                    }
                    else
                    {
                        // Yes overwrites the local sets with that name. No leaves _offsetCol as it
                        // was and asks the user to rename the file.
                        var result = UiUtility.ShowMessageBoxQuestion(UIStrings.WindowTitleNameInUse,
                            UIStrings.WindowMainMessageNameInUse,
                            UIStrings.WindowSecondaryMessageOverwriteName);

                        if (result == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                        {
                            // The loop runs backwards and replaces every entry with the same name,
                            // so duplicates are all overwritten. If the current set is replaced,
                            // the current selection moves to the imported set.
                            for (var i = _offsetCol.Count - 1; i >= 0; i--)
                            {
                                if (_offsetCol[i].Name == settingsOffsets.Name)
                                {
                                    _offsetCol[i] = settingsOffsets;
                                }
                            }
                            if (_currentOffsetsData != null && _currentOffsetsData.Name == settingsOffsets.Name)
                                ExtendedOffsetSettings = settingsOffsets;
                            TrackStyleChange(nameof(ImportOffsetData), settingsOffsets);
                        }
                        else
                        {
                            UiUtility.ShowMessageBoxInfo(UIStrings.WindowTitleFileNotImported,
                                UIStrings.WindowMainMessageFileNotImported,
                                UIStrings.WindowSecondaryMessageRenameFileReimport);
                        }
                    }
                }
            }
        }

        private void ExportOffsetData()
        {
            var diag = new System.Windows.Forms.SaveFileDialog
            {
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = true,
                Filter = UIStrings.FileDialogFilterSettingsXml,
                DefaultExt = "xml",
                InitialDirectory = _offsetStandardsFileLocation,
                OverwritePrompt = true
            };

            // As with import, cancelling leaves FileName empty; an empty path is not rooted, so
            // nothing is written.
            diag.ShowDialog();

            var path = $@"{diag.FileName}";

            if (Path.IsPathRooted(path))
            {

                // The false argument makes the file be overwritten rather than appended to. The
                // current set is serialized as it stands, and the empty namespace entry keeps the
                // default xmlns declarations off the root element.
                using (var sw = new StreamWriter(path, false))
                {
                    var serializer = new XmlSerializer(typeof (FLStepOffsetExtended_Offsets));
                    var serializerNameSpace = new XmlSerializerNamespaces();
                    serializerNameSpace.Add(string.Empty, string.Empty);
                    serializer.Serialize(sw, ExtendedOffsetSettings, serializerNameSpace);
                }
            }
        }

        /// <summary>
        /// Removes every local set named like the current one and clears the current set's Offsets,
        /// then selects the first listed name. If no sets remain, that name is the placeholder,
        /// which the setter ignores, so the emptied object stays current.
        /// </summary>
        private void RemoveOffsetData()
        {
            if (_offsetCol.Count > 0)
            {
                for (var i = _offsetCol.Count - 1; i >= 0; i--)
                {
                    if (_offsetCol[i].Name == _currentOffsetsData.Name)
                        _offsetCol.RemoveAt(i);
                }
                _currentOffsetsData.Offsets.Clear();
                TriggerChanged(nameof(OffsetStandardsFiles));
                TriggerChanged(nameof(StepOffsetRows));

                // OffsetStandardsFiles never has zero items, so this check always passes.
                if (OffsetStandardsFiles.Count > 0)
                    SelectedStandardsFile = OffsetStandardsFiles[0].Text;

                // Recorded under a single key, so removing several sets in turn leaves one entry.
                // The value is the removed object, which is never null here, so the entry is kept.
                TrackStyleChange(nameof(RemoveOffsetData), _currentOffsetsData);
            }
        }

        /// <summary>
        /// Replaces the current set's offsets with the grid rows and records an edit. A current set
        /// must exist.
        /// </summary>
        private void UpdateOffsetData()
        {
            _currentOffsetsData.Offsets.Clear();

            foreach (var row in _offsetRows)
            {
                _currentOffsetsData.Offsets.Add(row);
            }

            TrackStyleChange("UpdateOffsetData", _currentOffsetsData);
        }

        /// <summary>
        /// Reads a pipe-delimited text file with one offset per line and writes the result as XML
        /// beside it. Lines without a pipe, and a header line starting with "Source", are skipped.
        /// The fields are, in order: source, distance, elevation control, factor, style, site and
        /// layer. For example, "Previous|2.5|Grade (%)|-2|S1|Site1|L1" gives a Previous row with
        /// distance 2.5, Grade control and factor -2.
        /// </summary>
        private void ConvertOldSettings(string oldFilePath)
        {
            if (!string.IsNullOrEmpty(oldFilePath) && File.Exists(oldFilePath))
            {
                var offsets = new FLStepOffsetExtended_Offsets();

                using (var sr = new StreamReader(oldFilePath))
                {
                    var currentLine = sr.ReadLine();

                    while (currentLine != null)
                    {
                        if (currentLine.Contains("|") && !currentLine.StartsWith("Source"))
                        {
                            var itemParts = currentLine.Split('|');
                            var item = new FLStepOffsetExtended_Offset();

                            // Any source text other than "Selected" maps to Previous.
                            item.SourceFeatureLine = itemParts[0] == "Selected"
                                ? FLStepOffsetSourceType.Selected
                                : FLStepOffsetSourceType.Previous;

                            // double.Parse follows the current culture's number format. A line
                            // with fewer than seven fields throws when a missing index is read.
                            item.OffsetDistance = double.Parse(itemParts[1]);

                            // Text matching none of these cases leaves ElevationControl at the
                            // value a new offset starts with.
                            switch (itemParts[2])
                            {
                                case "Elevation Difference":
                                    item.ElevationControl = FLStepOffsetElevationControlType.ElevationDifference;
                                    break;
                                case "Grade (%)":
                                    item.ElevationControl = FLStepOffsetElevationControlType.Grade;
                                    break;
                                case "Slope (X:1)":
                                    item.ElevationControl = FLStepOffsetElevationControlType.Slope;
                                    break;
                            }

                            item.ElevationFactor = double.Parse(itemParts[3]);
                            item.Style = itemParts[4];
                            item.Site = itemParts[5];
                            item.Layer = itemParts[6];

                            offsets.Offsets.Add(item);
                        }

                        currentLine = sr.ReadLine();
                    }
                }

                var oldFileInfo = new FileInfo(oldFilePath);
                // Strips ".ini" from the file name and appends "_Upgraded.xml" in the same folder,
                // so "Offsets.ini" becomes "Offsets_Upgraded.xml".
                var newFilePath = Path.Combine(oldFileInfo.Directory.FullName, oldFileInfo.Name.Replace(".ini", "") + "_Upgraded.xml");

                //Check if we need to update. If this is just going to write out the same thing, then skip.
                var existingOffset = new FLStepOffsetExtended_Offsets();
                // If no upgraded file exists yet, the comparison below is made against a new empty
                // set.
                if (File.Exists(newFilePath))
                {
                    using (var sr = new StreamReader(newFilePath))
                    {
                        var serializer = new XmlSerializer(typeof(FLStepOffsetExtended_Offsets));
                        existingOffset = serializer.Deserialize(sr) as FLStepOffsetExtended_Offsets;
                    }

                }

                if (existingOffset.Equals(offsets))
                    return;


                // This writer overwrites any earlier upgraded file. The empty namespace entry
                // gives the same root-element form as ExportOffsetData.
                using (var sw = new StreamWriter(newFilePath))
                {
                    var serializer = new XmlSerializer(typeof (FLStepOffsetExtended_Offsets));
                    var serializerNameSpace = new XmlSerializerNamespaces();
                    serializerNameSpace.Add(string.Empty, string.Empty);
                    serializer.Serialize(sw, offsets, serializerNameSpace);
                }
            }
        }

        /// <summary>
        /// The rows are always cleared first, so a null current set leaves the grid empty.
        /// Otherwise each offset is wrapped in a new row view model, in order, and the change is
        /// raised for StepOffsetRows.
        /// </summary>
        private void ConvertSettingsToVm()
        {
            _offsetRows.Clear();

            if (_currentOffsetsData != null)
            {
                foreach (var offsetSettings in _currentOffsetsData.Offsets)
                {
                    _offsetRows.Add(new VmFLStepOffsetRow(offsetSettings));
                }
            }

            TriggerChanged(nameof(StepOffsetRows));
        }

        /// <summary>
        /// Sets a 1000 by 500 minimum window size, and takes the title, command name and icons from
        /// resources.
        /// </summary>
        public void SetDefaults()
        {
            WindowHeight = 500;
            WindowMinHeight = 500;
            WindowHeight = 500;
            WindowMinHeight = 500;
            WindowWidth = 1000;
            WindowWidth = 1000;
            WindowMinWidth = 1000;
            WindowTitle = CalviVex.Localization.Commands.Cmd_FLStepOffsetExtended_Text;
            CommandName = UIStrings.WindowTitleExtendedFlStepOffset;
            TriggerChanged(nameof(CommandName));
            CommandIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/VelsaBex_32x32.ico";
            WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/VelsaBex_32x32.ico";
        }

        public void SetValuesFromSettings()
        {

        }

        /// <summary>
        /// Pushes all local sets to the shared collection and clears tracking. This is the same
        /// work as answering Yes in PromptToSaveStyle.
        /// </summary>
        public override void ApplyPendingEdits()
        {
            UpdateStyle();
        }

        #region COMMANDS
        /// <summary>
        /// Takes the grid as its parameter and works on the grid's DataContext, which is cast to
        /// this view model type. A null parameter does nothing.
        /// </summary>
        public ICommand CommandAdd
        {
            get
            {
                if (_add == null)
                {
                    _add = new RelayCommand(x =>
                    {
                        if (x != null)
                        {
                            var dg = (DataGrid) x;
                            var viewModel = dg.DataContext as VmFLStepOffsetExtended;

                            var newItem = new VmFLStepOffsetRow();
                            viewModel.StepOffsetRows.Add(newItem);

                            // The source is set after the add, so Count already includes the new
                            // row. In an empty grid the count becomes 1 and the row uses Selected;
                            // every later row uses Previous.
                            if (viewModel.StepOffsetRows.Count == 1)
                                newItem.SourceFeatureLine = FLStepOffsetSourceType.Selected;
                            else
                                newItem.SourceFeatureLine = FLStepOffsetSourceType.Previous;

                            // The new row lives only in StepOffsetRows until UpdateOffsetData, the
                            // StepOffsetRows setter or CommandSelect copies the rows into the
                            // current set.
                            TrackStyleChange(nameof(CommandAdd), newItem);
                        }
                    });
                }

                return _add;
            }
        }

        public ICommand CommandRemove
        {
            get
            {
                if (_remove == null)
                {
                    _remove = new RelayCommand(x =>
                    {
                        if (x != null)
                        {
                            var dg = (DataGrid) x;
                            if (dg.SelectedItems.Count > 0)
                            {
                                var viewModel = dg.DataContext as VmFLStepOffsetExtended;

                                // Removing a row from the grid's source also drops it from
                                // SelectedItems, so walking from the end keeps the indexes still
                                // to be visited valid.
                                for (var i = dg.SelectedItems.Count-1; i >=0; i--)
                                    viewModel.StepOffsetRows.Remove((VmFLStepOffsetRow)dg.SelectedItems[i]);

                                // The rows collection is passed as the value, so the removal is
                                // tracked as a pending edit.
                                TrackStyleChange(nameof(CommandRemove), _offsetRows);
                            }
                        }
                    });
                }

                return _remove;
            }
        }

        private ICommand _close;
        private ICommand _add;
        private ICommand _remove;
        private ICommand _saveSettings;
        private ICommand _removeSettings;
        private ICommand _updateSettings;
        private ICommand _importSettings;
        private ICommand _exportSettings;
        private ICommand _next;

        private FLStepOffsetExtended_Offsets _currentOffsetsData;

        /// <summary>
        /// Adds a new named set from NewSettingsName to the local sets only; nothing is written to
        /// the shared collection or to disk.
        /// </summary>
        public ICommand CommandSaveSettings
        {
            get
            {
                if (_saveSettings == null)
                {
                    _saveSettings = new RelayCommand(x =>
                    {
                        AddOffsetData();
                    });
                }

                return _saveSettings;
            }
        }

        /// <summary>
        /// Removes the current set from the local sets only; the shared collection loses it at the
        /// next UpdateStyle.
        /// </summary>
        public ICommand CommandRemoveSettings
        {
            get
            {
                if (_removeSettings == null)
                {
                    _removeSettings = new RelayCommand(x =>
                    {
                        RemoveOffsetData();
                    });
                }

                return _removeSettings;
            }
        }

        /// <summary>
        /// Copies the grid rows into the current set and records the change.
        /// </summary>
        public ICommand CommandUpdateSettings
        {
            get
            {
                if (_updateSettings == null)
                {
                    _updateSettings = new RelayCommand(x =>
                    {
                        UpdateOffsetData();
                    });
                }

                return _updateSettings;
            }
        }

        public ICommand CommandImportSettings
        {
            get
            {
                if (_importSettings == null)
                {
                    _importSettings = new RelayCommand(x =>
                    {
                        ImportOffsetData();
                    });
                }

                return _importSettings;
            }
        }

        public ICommand CommandExportSettings
        {
            get
            {
                if (_exportSettings == null)
                {
                    _exportSettings = new RelayCommand(x =>
                    {
                        ExportOffsetData();
                    });
                }

                return _exportSettings;
            }
        }

        /// <summary>
        /// Uses the _close field. Given the window, it copies the grid rows into the current set
        /// and sets DialogResult to true. The copy only happens when the window is a Dlg_Container
        /// whose ContentGrid's first child is the offset view holding an "FLStepOffset" grid;
        /// otherwise the window just closes.
        /// </summary>
        public ICommand CommandSelect
        {
            get
            {
                if (_close == null)
                {
                    _close = new RelayCommand(x =>
                    {
                        if (x != null)
                        {
                            var mainWindow = (Window) x;

                            if (mainWindow.GetType() == typeof(Dlg_Container))
                            {
                                var grid = mainWindow.FindName("ContentGrid") as Grid;
                                if (grid.Children[0].GetType() == typeof(ucFLStepOffsetExtended))
                                {
                                    var featureLineOffsetView =
                                        grid.Children[0] as ucFLStepOffsetExtended;

                                    if (featureLineOffsetView != null)
                                    {
                                        var dg =
                                        featureLineOffsetView.FindName("FLStepOffset") as DataGrid;

                                        if (dg != null)
                                        {
                                            try
                                            {
                                                // An exception during the copy shows its message and
                                                // stack trace and sets DialogResult to false. The
                                                // window is still closed below.
                                                var viewModel = dg.DataContext as VmFLStepOffsetExtended;

                                                ExtendedOffsetSettings.Offsets.Clear();

                                                foreach (var row in viewModel.StepOffsetRows)
                                                {
                                                    ExtendedOffsetSettings.Offsets.Add(row);
                                                }
                                                 
                                                mainWindow.DialogResult = true;
                                            }
                                            catch (Exception e)
                                            {
                                                UiUtility.ShowMessageBoxError("", "Error " + e.Message, e.StackTrace);
                                                mainWindow.DialogResult = false;
                                            }
                                        }
                                    }
                                }
                            }

                            // Reached whenever a window is passed in, whether or not the rows were
                            // copied.
                            mainWindow.Close();
                        }
                    });
                }

                return _close;
            }
        }

        /// <summary>
        /// Offers to save pending edits first, then passes the parameter to the base class's
        /// CommandNext. Because PromptToSaveStyle always returns true, only a null parameter stops
        /// it.
        /// </summary>
        public ICommand CommandNext
        {
            get
            {
                if (_next == null)
                {
                    _next = new RelayCommand(x =>
                    {
                        if (x != null && PromptToSaveStyle())
                            base.CommandNext.Execute(x);
                    });
                }

                return _next;
            }
        }
        #endregion
        #region REGION CASTS
        /// <summary>
        /// Builds a new set that holds only the current grid rows. Name, ID and any other members
        /// keep the values a new FLStepOffsetExtended_Offsets starts with, and the current set is
        /// not changed.
        /// </summary>
        public static explicit operator FLStepOffsetExtended_Offsets(VmFLStepOffsetExtended settings)
        {
            var returnValue = new FLStepOffsetExtended_Offsets();
            returnValue.Offsets = new List<FLStepOffsetExtended_Offset>();

            foreach (var row in settings.StepOffsetRows)
            {
                returnValue.Offsets.Add(row);
            }

            return returnValue;
        }
        #endregion
    }
}
