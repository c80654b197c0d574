/*
 * Holds the settings of a surface statistic label style and converts them to and from three stored
 * forms. The settings are which statistics to show, the applicable surface kind, layer, text
 * style, label kind, height and layout. The forms are XML attributes (WriteXml/ReadXml), an
 * Xrecord of "Key=value" strings (the two conversion operators) and a list of key/value pairs (a
 * constructor). Every property setter calls OnModified only when the value changes, and every
 * loader assigns through those setters, so loading reports each setting it alters. The Xrecord
 * form packs all true flags into one comma list under Contents, which both readers parse by name.
 * XML carries LabelType as a localized object name and carries no ID, so ReadXml assigns a new
 * tick-based ID.
 */
using Autodesk.AutoCAD.DatabaseServices;
using CysaVia;
using LorroRen.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace BelteRix
{
    /// <summary>
    /// Label style record kept under the parent key set in each constructor. Its XML form comes
    /// from the WriteXml and ReadXml overrides below, and its Xrecord form from the conversion
    /// operators at the end. The field initializers give a fresh instance its defaults: every Show
    /// flag false except ShowSurfaceName, LinesAsRow true, layer "0", height 0.1 and label type 0.
    /// Each reader leaves alone any setting its input does not name, so what you get depends on the
    /// instance it starts from.
    /// </summary>
    [XmlRoot]
    public class SurfaceStatisticLabelStyle : CysaVia.CollectibleBase
    {
        /// <summary>
        /// Has no initializer, so it holds the enum's default value until a loader maps a stored
        /// name onto one of the seven values checked below.
        /// </summary>
        private SurfaceSelectionType _appliesTo;
        /// <summary>
        /// ShowSurfaceName is one of the two flags that start true. Both writers therefore always
        /// record it, and both Contents readers assign it outright rather than only when named.
        /// </summary>
        private bool _showSurfaceName = true;
        /// <summary>
        /// This and the flags after it start false. The XML writer and the Xrecord Contents list
        /// record them only when true, so false is what a reader falls back to when they are
        /// absent.
        /// </summary>
        private bool _showCurrentStyleName = false;
        private bool _showRevisionNumber = false;
        private bool _showNumberPoints = false;
        private bool _showMinXCoord = false;
        private bool _showMinYCoord = false;
        private bool _showMaxXCoord = false;
        private bool _showMaxYCoord = false;
        private bool _showMinElevation = false;
        private bool _showMaxElevation = false;
        private bool _showMeanElevation = false;
        private bool _showNumberTriangles = false;
        private bool _showMaxTriangleArea = false;
        private bool _showMinTriangleArea = false;
        private bool _showMaxTriangleLength = false;
        private bool _showMinTriangleLength = false;
        private bool _show2DSurfaceArea = false;
        private bool _show3DSurfaceArea = false;
        private bool _showMinGradeSlope = false;
        private bool _showMaxGradeSlope = false;
        private bool _showMeanGradeSlope = false;
        private bool _showGridSpacingX = false;
        private bool _showGridSpacingY = false;
        private bool _showOrientation = false;
        private bool _showBaseSurface = false;
        private bool _showComparisonSurface = false;
        private bool _showCutFactor = false;
        private bool _showFillFactor = false;
        private bool _showCutVolAdj = false;
        private bool _showFillVolAdj = false;
        private bool _showNetVolAdj = false;
        private bool _showCutVol = false;
        private bool _showFillVol = false;
        private bool _showNetVol = false;
        /// <summary>
        /// Layer used when no loader supplies one. It is copied as plain text, with no check
        /// against the drawing's layers.
        /// </summary>
        private string _selectedLabelLayerName = "0";
        /// <summary>
        /// Default text style name comes from a localized keyword, so a fresh instance's value
        /// depends on the localization in use.
        /// </summary>
        private string _selectedLabelStyleName = CalviVex.Localization.Keywords.KeywordStandard;
        /// <summary>
        /// Numeric code for the label kind. WriteXml maps 1 and 2 to the MLeader and Table object
        /// names and writes every other value as MText. ReadXml maps those names back to 1, 2 and
        /// 0.
        /// </summary>
        private int _labelType = 0;
        /// <summary>
        /// Starts true like _showSurfaceName, and is handled the same way by every writer and
        /// reader.
        /// </summary>
        private bool _linesAsRow = true;
        /// <summary>
        /// Default height. WriteXml writes it with four decimals as "0.1000", while the Xrecord
        /// form uses the default ToString and gives "0.1".
        /// </summary>
        private double _labelHeight = 0.1000;
        private bool _allCaps = false;
        private bool _scaleToDwg = false;

        /// <summary>
        /// Every property below follows this pattern: compare, assign, then call OnModified, all
        /// only on a real change. Setting AppliesTo to TinOnly twice runs OnModified once. Setting
        /// it back to its old value runs it again, because each change is reported on its own.
        /// </summary>
        public SurfaceSelectionType AppliesTo
        {
            get => _appliesTo; set
            {
                if (_appliesTo != value)
                {
                    _appliesTo = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Both Contents readers assign this from whether "ShowSurfaceName" appears in the list. So
        /// a list that omits it turns it off even though the default is on.
        /// </summary>
        public bool ShowSurfaceName
        {
            get => _showSurfaceName; set
            {
                if (_showSurfaceName != value)
                {
                    _showSurfaceName = value;
                    OnModified();
                }
            }
        }
        public bool ShowCurrentStyleName
        {
            get => _showCurrentStyleName; set
            {
                if (_showCurrentStyleName != value)
                {
                    _showCurrentStyleName = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Stored as "ShowRevisionNumber" in every form; no other flag name contains this text, so
        /// a plain Contains test finds it reliably.
        /// </summary>
        public bool ShowRevisionNumber
        {
            get => _showRevisionNumber; set
            {
                if (_showRevisionNumber != value)
                {
                    _showRevisionNumber = value;
                    OnModified();
                }
            }
        }
        public bool ShowNumberPoints
        {
            get => _showNumberPoints; set
            {
                if (_showNumberPoints != value)
                {
                    _showNumberPoints = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// The four coordinate flags differ in both Min/Max and X/Y. None of their names contains
        /// another's, so each Contains test in the readers hits only its own entry.
        /// </summary>
        public bool ShowMinXCoord
        {
            get => _showMinXCoord; set
            {
                if (_showMinXCoord != value)
                {
                    _showMinXCoord = value;
                    OnModified();
                }
            }
        }
        public bool ShowMinYCoord
        {
            get => _showMinYCoord; set
            {
                if (_showMinYCoord != value)
                {
                    _showMinYCoord = value;
                    OnModified();
                }
            }
        }
        public bool ShowMaxXCoord
        {
            get => _showMaxXCoord; set
            {
                if (_showMaxXCoord != value)
                {
                    _showMaxXCoord = value;
                    OnModified();
                }
            }
        }
        public bool ShowMaxYCoord
        {
            get => _showMaxYCoord; set
            {
                if (_showMaxYCoord != value)
                {
                    _showMaxYCoord = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// The Min, Max and Mean elevation names share only their ending, so substring tests
        /// against the Contents list cannot confuse them.
        /// </summary>
        public bool ShowMinElevation
        {
            get => _showMinElevation; set
            {
                if (_showMinElevation != value)
                {
                    _showMinElevation = value;
                    OnModified();
                }
            }
        }
        public bool ShowMaxElevation
        {
            get => _showMaxElevation; set
            {
                if (_showMaxElevation != value)
                {
                    _showMaxElevation = value;
                    OnModified();
                }
            }
        }
        public bool ShowMeanElevation
        {
            get => _showMeanElevation; set
            {
                if (_showMeanElevation != value)
                {
                    _showMeanElevation = value;
                    OnModified();
                }
            }
        }
        public bool ShowNumberTriangles
        {
            get => _showNumberTriangles; set
            {
                if (_showNumberTriangles != value)
                {
                    _showNumberTriangles = value;
                    OnModified();
                }
            }
        }
        public bool ShowMaxTriangleArea
        {
            get => _showMaxTriangleArea; set
            {
                if (_showMaxTriangleArea != value)
                {
                    _showMaxTriangleArea = value;
                    OnModified();
                }
            }
        }
        public bool ShowMinTriangleArea
        {
            get => _showMinTriangleArea; set
            {
                if (_showMinTriangleArea != value)
                {
                    _showMinTriangleArea = value;
                    OnModified();
                }
            }
        }
        public bool ShowMaxTriangleLength
        {
            get => _showMaxTriangleLength; set
            {
                if (_showMaxTriangleLength != value)
                {
                    _showMaxTriangleLength = value;
                    OnModified();
                }
            }
        }
        public bool ShowMinTriangleLength
        {
            get => _showMinTriangleLength; set
            {
                if (_showMinTriangleLength != value)
                {
                    _showMinTriangleLength = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// The 2D and 3D surface area flags are written and read independently, and either, both or
        /// neither may be set.
        /// </summary>
        public bool Show2DSurfaceArea
        {
            get => _show2DSurfaceArea; set
            {
                if (_show2DSurfaceArea != value)
                {
                    _show2DSurfaceArea = value;
                    OnModified();
                }
            }
        }
        public bool Show3DSurfaceArea
        {
            get => _show3DSurfaceArea; set
            {
                if (_show3DSurfaceArea != value)
                {
                    _show3DSurfaceArea = value;
                    OnModified();
                }
            }
        }
        public bool ShowMinGradeSlope
        {
            get => _showMinGradeSlope; set
            {
                if (_showMinGradeSlope != value)
                {
                    _showMinGradeSlope = value;
                    OnModified();
                }
            }
        }
        public bool ShowMaxGradeSlope
        {
            get => _showMaxGradeSlope; set
            {
                if (_showMaxGradeSlope != value)
                {
                    _showMaxGradeSlope = value;
                    OnModified();
                }
            }
        }
        public bool ShowMeanGradeSlope
        {
            get => _showMeanGradeSlope; set
            {
                if (_showMeanGradeSlope != value)
                {
                    _showMeanGradeSlope = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Grid spacing flags for X and Y are kept apart in every stored form.
        /// </summary>
        public bool ShowGridSpacingX
        {
            get => _showGridSpacingX; set
            {
                if (_showGridSpacingX != value)
                {
                    _showGridSpacingX = value;
                    OnModified();
                }
            }
        }
        public bool ShowGridSpacingY
        {
            get => _showGridSpacingY; set
            {
                if (_showGridSpacingY != value)
                {
                    _showGridSpacingY = value;
                    OnModified();
                }
            }
        }
        public bool ShowOrientation
        {
            get => _showOrientation; set
            {
                if (_showOrientation != value)
                {
                    _showOrientation = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// The base and comparison surface flags are plain on/off settings. This type stores no
        /// surface reference with them.
        /// </summary>
        public bool ShowBaseSurface
        {
            get => _showBaseSurface; set
            {
                if (_showBaseSurface != value)
                {
                    _showBaseSurface = value;
                    OnModified();
                }
            }
        }
        public bool ShowComparisonSurface
        {
            get => _showComparisonSurface; set
            {
                if (_showComparisonSurface != value)
                {
                    _showComparisonSurface = value;
                    OnModified();
                }
            }
        }
        public bool ShowCutFactor
        {
            get => _showCutFactor; set
            {
                if (_showCutFactor != value)
                {
                    _showCutFactor = value;
                    OnModified();
                }
            }
        }
        public bool ShowFillFactor
        {
            get => _showFillFactor; set
            {
                if (_showFillFactor != value)
                {
                    _showFillFactor = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// "ShowCutVolAdj" contains "ShowCutVol" as its start. This adjusted flag is found with a
        /// plain Contains test, but ShowCutVol itself has to be tested with a trailing comma.
        /// </summary>
        public bool ShowCutVolAdj
        {
            get => _showCutVolAdj; set
            {
                if (_showCutVolAdj != value)
                {
                    _showCutVolAdj = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Same prefix relation as the cut pair: "ShowFillVolAdj" begins with "ShowFillVol".
        /// </summary>
        public bool ShowFillVolAdj
        {
            get => _showFillVolAdj; set
            {
                if (_showFillVolAdj != value)
                {
                    _showFillVolAdj = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Same prefix relation again: "ShowNetVolAdj" begins with "ShowNetVol".
        /// </summary>
        public bool ShowNetVolAdj
        {
            get => _showNetVolAdj; set
            {
                if (_showNetVolAdj != value)
                {
                    _showNetVolAdj = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Its name is the start of "ShowCutVolAdj", which is why both Contents readers test it
        /// with an appended comma.
        /// </summary>
        public bool ShowCutVol
        {
            get => _showCutVol; set
            {
                if (_showCutVol != value)
                {
                    _showCutVol = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Tested with a trailing comma in the Contents readers for the same prefix reason as
        /// ShowCutVol.
        /// </summary>
        public bool ShowFillVol
        {
            get => _showFillVol; set
            {
                if (_showFillVol != value)
                {
                    _showFillVol = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Tested with a trailing comma in the Contents readers for the same prefix reason as
        /// ShowCutVol.
        /// </summary>
        public bool ShowNetVol
        {
            get => _showNetVol; set
            {
                if (_showNetVol != value)
                {
                    _showNetVol = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// String inequality here is ordinal and case-sensitive, so renaming "Road" to "ROAD"
        /// counts as a change and raises OnModified. Null is accepted and stored as given.
        /// </summary>
        public string SelectedLabelLayerName
        {
            get => _selectedLabelLayerName; set
            {
                if (_selectedLabelLayerName != value)
                {
                    _selectedLabelLayerName = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Stored under the attribute "LabelStyle" in XML but under the key "Style" in the Xrecord
        /// and the key/value list, so a change to one form's key does not carry over to the others.
        /// </summary>
        public string SelectedLabelStyleName
        {
            get => _selectedLabelStyleName; set
            {
                if (_selectedLabelStyleName != value)
                {
                    _selectedLabelStyleName = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// No range check is made. Values other than 0, 1 and 2 are kept here and in the Xrecord
        /// form, but WriteXml writes them as MText, so an XML round trip turns them into 0.
        /// </summary>
        public int LabelType
        {
            get => _labelType; set
            {
                if (_labelType != value)
                {
                    _labelType = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Show stats as a row of data or column
        /// by default surfaces are listed as a row of data
        /// </summary>
        public bool LinesAsRow
        {
            // Because it defaults to true, WriteXml always writes it and the Contents readers
            // always assign it, so a false value survives every round trip.
            get => _linesAsRow; set
            {
                if (_linesAsRow != value)
                {
                    _linesAsRow = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Compared with exact double equality and not range checked, so zero or negative heights
        /// are stored as given.
        /// </summary>
        public double LabelHeight
        {
            get => _labelHeight; set
            {
                if (_labelHeight != value)
                {
                    _labelHeight = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Recorded only when true by both writers. Readers set it to true when named and otherwise
        /// leave it unchanged.
        /// </summary>
        public bool AllCaps
        {
            get => _allCaps; set
            {
                if (_allCaps != value)
                {
                    _allCaps = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Recorded only when true by both writers, and read the same way as AllCaps.
        /// </summary>
        public bool ScaleToDwg
        {
            get => _scaleToDwg; set
            {
                if (_scaleToDwg != value)
                {
                    _scaleToDwg = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// Sets the parent key used by the collection base. Every other value comes from the field
        /// initializers.
        /// </summary>
        public SurfaceStatisticLabelStyle() { _collectiblesParentKey = $"Melmevex_SurfStatLabels"; }

        /// <summary>
        /// Builds a copy by assigning each of other's properties through the setters. Every value
        /// that differs from the field default therefore raises OnModified on the new instance. A
        /// null other leaves the instance with the field defaults and only the parent key set.
        /// </summary>
        public SurfaceStatisticLabelStyle(SurfaceStatisticLabelStyle other)
        {
            _collectiblesParentKey = $"Melmevex_SurfStatLabels";
            MemberwiseClone();
            if (other != null)
            {
                // The assignment order does not matter, since no setter reads another property.
                AllCaps = other.AllCaps;
                AppliesTo = other.AppliesTo;
                LabelHeight = other.LabelHeight;
                // The copy takes the same ID as its source, so until one of them is given a new ID
                // the two cannot be told apart by ID.
                ID = other.ID;
                LabelType = other.LabelType;
                LinesAsRow = other.LinesAsRow;
                // Name and Description live in the base type and are copied along with this type's
                // own settings.
                Name = other.Name;
                Description = other.Description;
                ScaleToDwg = other.ScaleToDwg;
                SelectedLabelLayerName = other.SelectedLabelLayerName;
                SelectedLabelStyleName = other.SelectedLabelStyleName;
                Show2DSurfaceArea = other.Show2DSurfaceArea;
                Show3DSurfaceArea = other.Show3DSurfaceArea;
                ShowBaseSurface = other.ShowBaseSurface;
                ShowComparisonSurface = other.ShowComparisonSurface;
                ShowCurrentStyleName = other.ShowCurrentStyleName;
                ShowCutFactor = other.ShowCutFactor;
                ShowCutVol = other.ShowCutVol;
                ShowCutVolAdj = other.ShowCutVolAdj;
                ShowFillFactor = other.ShowFillFactor;
                ShowFillVolAdj = other.ShowFillVolAdj;
                ShowFillVol = other.ShowFillVol;
                ShowGridSpacingX = other.ShowGridSpacingX;
                ShowGridSpacingY = other.ShowGridSpacingY;
                ShowMaxElevation = other.ShowMaxElevation;
                ShowMaxGradeSlope = other.ShowMaxGradeSlope;
                ShowMaxTriangleArea = other.ShowMaxTriangleArea;
                ShowMaxTriangleLength = other.ShowMaxTriangleLength;
                ShowMaxXCoord = other.ShowMaxXCoord;
                ShowMaxYCoord = other.ShowMaxYCoord;
                ShowMeanElevation = other.ShowMeanElevation;
                ShowMeanGradeSlope = other.ShowMeanGradeSlope;
                ShowMinElevation = other.ShowMinElevation;
                ShowMinGradeSlope = other.ShowMinGradeSlope;
                ShowMinTriangleArea = other.ShowMinTriangleArea;
                ShowMinTriangleLength = other.ShowMinTriangleLength;
                ShowMinXCoord = other.ShowMinXCoord;
                ShowMinYCoord = other.ShowMinYCoord;
                ShowNetVol = other.ShowNetVol;
                ShowNetVolAdj = other.ShowNetVolAdj;
                ShowNumberPoints = other.ShowNumberPoints;
                ShowNumberTriangles = other.ShowNumberTriangles;
                ShowOrientation = other.ShowOrientation;
                ShowRevisionNumber = other.ShowRevisionNumber;
                ShowSurfaceName = other.ShowSurfaceName;
            }
        }
        /// <summary>
        /// Fills the instance from key/value pairs in list order. Each entry is tested against
        /// every key prefix with independent ifs rather than else-ifs, and a later entry for the
        /// same key overwrites an earlier one. A null list leaves the field defaults in place.
        /// </summary>
        public SurfaceStatisticLabelStyle(List<KeyValuePair<string, object>> data)
        {
            _collectiblesParentKey = $"Melmevex_SurfStatLabels";
            if (data != null)
            {
                foreach (var kvp in data)
                {
                    // The try wraps a single entry, so a bad value skips only that entry. A null
                    // Value fails at ToString, and a text such as "abc" for LabelHeight fails the
                    // double parse; each leaves the property at its prior value while the loop
                    // goes on.
                    try
                    {
                        // The ID text must parse as a long. A parse failure is caught below and
                        // the ID stays as the base type set it.
                        if (kvp.Key.StartsWith("ID"))
                            ID = long.Parse(kvp.Value.ToString());
                        // The key is matched by prefix, so any key beginning with "Name" also
                        // lands here.
                        if (kvp.Key.StartsWith("Name"))
                            Name = kvp.Value.ToString();
                        // Description is read from keys that begin with "Desc", the record's key.
                        if (kvp.Key.StartsWith("Desc"))
                            Description = kvp.Value.ToString();
                        // The value is compared with each enum name in turn, case-sensitively. A
                        // text matching none, such as "tinonly", leaves AppliesTo as it was.
                        if (kvp.Key.StartsWith("AppliesTo"))
                        {
                            if (kvp.Value.ToString() == SurfaceSelectionType.AllSurfaces.ToString())
                                AppliesTo = SurfaceSelectionType.AllSurfaces;
                            if (kvp.Value.ToString() == SurfaceSelectionType.TinOnly.ToString())
                                AppliesTo = SurfaceSelectionType.TinOnly;
                            if (kvp.Value.ToString() == SurfaceSelectionType.GridOnly.ToString())
                                AppliesTo = SurfaceSelectionType.GridOnly;
                            if (kvp.Value.ToString() == SurfaceSelectionType.TinVolumeOnly.ToString())
                                AppliesTo = SurfaceSelectionType.TinVolumeOnly;
                            if (kvp.Value.ToString() == SurfaceSelectionType.GridVolumeOnly.ToString())
                                AppliesTo = SurfaceSelectionType.GridVolumeOnly;
                            if (kvp.Value.ToString() == SurfaceSelectionType.TinAndGrid.ToString())
                                AppliesTo = SurfaceSelectionType.TinAndGrid;
                            if (kvp.Value.ToString() == SurfaceSelectionType.TinAndGridVolume.ToString())
                                AppliesTo = SurfaceSelectionType.TinAndGridVolume;
                        }
                        // Parsed with the current culture's number format, so a height written
                        // under a culture that uses another decimal separator fails and is
                        // skipped.
                        if (kvp.Key.StartsWith("LabelHeight"))
                            LabelHeight = double.Parse(kvp.Value.ToString());
                        // Here LabelType is the bare number, as in the Xrecord form, not the
                        // localized name that XML uses.
                        if (kvp.Key.StartsWith("LabelType"))
                            LabelType = int.Parse(kvp.Value.ToString());
                        // The key "Layer" carries the layer name; the value is taken whole.
                        if (kvp.Key.StartsWith("Layer"))
                            SelectedLabelLayerName = kvp.Value.ToString();
                        // The key "Style" carries the text style name, not the "LabelStyle"
                        // attribute name used by XML.
                        if (kvp.Key.StartsWith("Style"))
                            SelectedLabelStyleName = kvp.Value.ToString();
                        // Contents is a comma list of the enabled option names, as built by the
                        // Xrecord conversion. Each option is set to true when its name occurs
                        // in the value (a volume flag only as a whole name, not as the start of
                        // its adjusted flag). Options not named keep their current values, but
                        // for LinesAsRow and ShowSurfaceName, which are on by default.
                        if (kvp.Key.StartsWith("Contents"))
                        {
                            // Flags set here only turn on. A flag already true on this instance
                            // stays true even when the list leaves it out.
                            if (kvp.Value.ToString().Contains("AllCaps"))
                                AllCaps = true;
                            // LinesAsRow is true by default, so it is set from the list either way.
                            LinesAsRow = kvp.Value.ToString().Contains("LinesAsRow");
                            if (kvp.Value.ToString().Contains("ScaleToDwg"))
                                ScaleToDwg = true;
                            if (kvp.Value.ToString().Contains("Show2DSurfaceArea"))
                                Show2DSurfaceArea = true;
                            if (kvp.Value.ToString().Contains("Show3DSurfaceArea"))
                                Show3DSurfaceArea = true;
                            if (kvp.Value.ToString().Contains("ShowBaseSurface"))
                                ShowBaseSurface = true;
                            if (kvp.Value.ToString().Contains("ShowComparisonSurface"))
                                ShowComparisonSurface = true;
                            if (kvp.Value.ToString().Contains("ShowCurrentStyleName"))
                                ShowCurrentStyleName = true;
                            if (kvp.Value.ToString().Contains("ShowCutFactor"))
                                ShowCutFactor = true;
                            // The appended comma makes this match only the whole name. For
                            // "ShowCutVolAdj,ShowNetVol" the tested text is
                            // "ShowCutVolAdj,ShowNetVol,". That text lacks "ShowCutVol,", so
                            // ShowCutVol stays off, and it contains "ShowNetVol,", so ShowNetVol
                            // turns on.
                            if ((kvp.Value.ToString() + ",").Contains("ShowCutVol,"))
                                ShowCutVol = true;
                            // A plain Contains is enough for the adjusted flag, since no other
                            // name contains "ShowCutVolAdj".
                            if (kvp.Value.ToString().Contains("ShowCutVolAdj"))
                                ShowCutVolAdj = true;
                            if (kvp.Value.ToString().Contains("ShowFillFactor"))
                                ShowFillFactor = true;
                            if (kvp.Value.ToString().Contains("ShowFillVolAdj"))
                                ShowFillVolAdj = true;
                            // Comma-suffixed test for the same reason as ShowCutVol:
                            // "ShowFillVolAdj" would otherwise match "ShowFillVol".
                            if ((kvp.Value.ToString() + ",").Contains("ShowFillVol,"))
                                ShowFillVol = true;
                            if (kvp.Value.ToString().Contains("ShowGridSpacingX"))
                                ShowGridSpacingX = true;
                            if (kvp.Value.ToString().Contains("ShowGridSpacingY"))
                                ShowGridSpacingY = true;
                            if (kvp.Value.ToString().Contains("ShowMaxElevation"))
                                ShowMaxElevation = true;
                            if (kvp.Value.ToString().Contains("ShowMaxGradeSlope"))
                                ShowMaxGradeSlope = true;
                            if (kvp.Value.ToString().Contains("ShowMaxTriangleArea"))
                                ShowMaxTriangleArea = true;
                            if (kvp.Value.ToString().Contains("ShowMaxTriangleLength"))
                                ShowMaxTriangleLength = true;
                            if (kvp.Value.ToString().Contains("ShowMaxXCoord"))
                                ShowMaxXCoord = true;
                            if (kvp.Value.ToString().Contains("ShowMaxYCoord"))
                                ShowMaxYCoord = true;
                            if (kvp.Value.ToString().Contains("ShowMeanElevation"))
                                ShowMeanElevation = true;
                            if (kvp.Value.ToString().Contains("ShowMeanGradeSlope"))
                                ShowMeanGradeSlope = true;
                            if (kvp.Value.ToString().Contains("ShowMinElevation"))
                                ShowMinElevation = true;
                            if (kvp.Value.ToString().Contains("ShowMinGradeSlope"))
                                ShowMinGradeSlope = true;
                            if (kvp.Value.ToString().Contains("ShowMinTriangleArea"))
                                ShowMinTriangleArea = true;
                            if (kvp.Value.ToString().Contains("ShowMinTriangleLength"))
                                ShowMinTriangleLength = true;
                            if (kvp.Value.ToString().Contains("ShowMinXCoord"))
                                ShowMinXCoord = true;
                            if (kvp.Value.ToString().Contains("ShowMinYCoord"))
                                ShowMinYCoord = true;
                            // Comma-suffixed test for the same reason: "ShowNetVolAdj" would
                            // otherwise match "ShowNetVol".
                            if ((kvp.Value.ToString() + ",").Contains("ShowNetVol,"))
                                ShowNetVol = true;
                            // A plain Contains is enough here because "ShowNetVolAdj" is the
                            // longer of the two names.
                            if (kvp.Value.ToString().Contains("ShowNetVolAdj"))
                                ShowNetVolAdj = true;
                            if (kvp.Value.ToString().Contains("ShowNumberPoints"))
                                ShowNumberPoints = true;
                            if (kvp.Value.ToString().Contains("ShowNumberTriangles"))
                                ShowNumberTriangles = true;
                            if (kvp.Value.ToString().Contains("ShowOrientation"))
                                ShowOrientation = true;
                            if (kvp.Value.ToString().Contains("ShowRevisionNumber"))
                                ShowRevisionNumber = true;
                            // ShowSurfaceName is true by default, so it is set from the list either way.
                            ShowSurfaceName = kvp.Value.ToString().Contains("ShowSurfaceName");
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Shallow copy made by MemberwiseClone. It copies every field, including the base type's
        /// ID, name and parent key, without going through the setters, so OnModified is not called
        /// on the copy. Any reference-typed field is shared between original and copy.
        /// </summary>
        public SurfaceStatisticLabelStyle Clone()
        {
            return (SurfaceStatisticLabelStyle)MemberwiseClone();
        }
        /// <summary>
        /// Ignores parentDictionary and returns the Xrecord built by the implicit conversion
        /// operator below, typed as object.
        /// </summary>
        public override object ToXRecord(object parentDictionary = null) { return (Xrecord)this; }
        /// <summary>
        /// Reads one element whose attributes carry the settings. Attributes that are absent leave
        /// their properties as they were, so reading into a fresh instance gives the field defaults
        /// for omitted flags. Reading into an instance with a flag already on keeps it on.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            // XML carries no ID, so the ID is taken from the current clock ticks before anything
            // is read. It is assigned even when the element name check below fails.
            ID = DateTime.Now.Ticks;
            // Skips whitespace, comments and the declaration so that the name check sees the first
            // content node.
            reader.MoveToContent();
            // Any other element name ends the method without consuming the node, leaving the
            // reader where MoveToContent put it.
            if (reader.Name == "SurfaceStatisticLabelStyle")
            {
                // Reads the whole element, including any children, and moves the reader past its
                // end tag.
                XElement elem = (XElement.ReadFrom(reader) as XElement);

                // XElement.Attribute returns null for a missing attribute, and each null is tested
                // below before its value is used.
                var nameAttr = elem.Attribute("Name");
                var descAttr = elem.Attribute("Desc");
                var appliesToAttr = elem.Attribute("AppliesTo");
                var labelHeightAttr = elem.Attribute("LabelHeight");
                var labelTypeAttr = elem.Attribute("LabelType");
                var layerAttr = elem.Attribute("Layer");
                var labelStyleAttr = elem.Attribute("LabelStyle");
                var allCapsAttr = elem.Attribute("AllCaps");
                var linesAsRowAttr = elem.Attribute("LinesAsRow");
                var scaleToDwgAttr = elem.Attribute("ScaleToDwg");
                var show2DSurfaceAreaAttr = elem.Attribute("Show2DSurfaceArea");
                var show3DSurfaceAreaAttr = elem.Attribute("Show3DSurfaceArea");
                var showBaseSurfaceAttr = elem.Attribute("ShowBaseSurface");
                var showComparisonSurfaceAttr = elem.Attribute("ShowComparisonSurface");
                var showCurrentStyleNameAttr = elem.Attribute("ShowCurrentStyleName");
                var showCutFactorAttr = elem.Attribute("ShowCutFactor");
                var showCutVolAttr = elem.Attribute("ShowCutVol");
                var showCutVolAdjAttr = elem.Attribute("ShowCutVolAdj");
                var showFillFactorAttr = elem.Attribute("ShowFillFactor");
                var showFillVolAdjAttr = elem.Attribute("ShowFillVolAdj");
                var showFillVolAttr = elem.Attribute("ShowFillVol");
                var showGridSpacingXAttr = elem.Attribute("ShowGridSpacingX");
                var showGridSpacingYAttr = elem.Attribute("ShowGridSpacingY");
                var showMaxElevationAttr = elem.Attribute("ShowMaxElevation");
                var showMaxGradeSlopeAttr = elem.Attribute("ShowMaxGradeSlope");
                var showMaxTriangleAreaAttr = elem.Attribute("ShowMaxTriangleArea");
                var showMaxTriangleLengthAttr = elem.Attribute("ShowMaxTriangleLength");
                var showMaxXCoordAttr = elem.Attribute("ShowMaxXCoord");
                var showMaxYCoordAttr = elem.Attribute("ShowMaxYCoord");
                var showMeanElevationAttr = elem.Attribute("ShowMeanElevation");
                var showMeanGradeSlopeAttr = elem.Attribute("ShowMeanGradeSlope");
                var showMinElevationAttr = elem.Attribute("ShowMinElevation");
                var showMinGradeSlopeAttr = elem.Attribute("ShowMinGradeSlope");
                var showMinTriangleAreaAttr = elem.Attribute("ShowMinTriangleArea");
                var showMinTriangleLengthAttr = elem.Attribute("ShowMinTriangleLength");
                var showMinXCoordAttr = elem.Attribute("ShowMinXCoord");
                var showMinYCoordAttr = elem.Attribute("ShowMinYCoord");
                var showNetVolAttr = elem.Attribute("ShowNetVol");
                var showNetVolAdjAttr = elem.Attribute("ShowNetVolAdj");
                var showNumberPointsAttr = elem.Attribute("ShowNumberPoints");
                var showNumberTrianglesAttr = elem.Attribute("ShowNumberTriangles");
                var showOrientationAttr = elem.Attribute("ShowOrientation");
                var showRevisionNumberAttr = elem.Attribute("ShowRevisionNumber");
                var showSurfaceNameAttr = elem.Attribute("ShowSurfaceName");

                // Name is assigned only when present. WriteXml always writes it, so it is missing
                // only from XML made elsewhere.
                if (nameAttr != null)
                {
                    Name = nameAttr.Value;
                }
                if (descAttr != null)
                {
                    Description = descAttr.Value;
                }
                // Maps the text by comparing it with each enum name, case-sensitively. An unknown
                // name leaves AppliesTo unchanged, with no exception, unlike the Enum.Parse used
                // by the Xrecord reader.
                if (appliesToAttr != null)
                {
                    if (appliesToAttr.Value == SurfaceSelectionType.AllSurfaces.ToString())
                        AppliesTo = SurfaceSelectionType.AllSurfaces;
                    if (appliesToAttr.Value == SurfaceSelectionType.TinOnly.ToString())
                        AppliesTo = SurfaceSelectionType.TinOnly;
                    if (appliesToAttr.Value == SurfaceSelectionType.GridOnly.ToString())
                        AppliesTo = SurfaceSelectionType.GridOnly;
                    if (appliesToAttr.Value == SurfaceSelectionType.TinVolumeOnly.ToString())
                        AppliesTo = SurfaceSelectionType.TinVolumeOnly;
                    if (appliesToAttr.Value == SurfaceSelectionType.GridVolumeOnly.ToString())
                        AppliesTo = SurfaceSelectionType.GridVolumeOnly;
                    if (appliesToAttr.Value == SurfaceSelectionType.TinAndGrid.ToString())
                        AppliesTo = SurfaceSelectionType.TinAndGrid;
                    if (appliesToAttr.Value == SurfaceSelectionType.TinAndGridVolume.ToString())
                        AppliesTo = SurfaceSelectionType.TinAndGridVolume;
                }
                // Uses the current culture, which matches the "#0.0000" text WriteXml produces
                // under the same culture. A malformed value throws FormatException, which nothing
                // here catches.
                if (labelHeightAttr != null)
                {
                    LabelHeight = double.Parse(labelHeightAttr.Value);
                }
                // Compares the text with the localized object names. The value written as
                // "MLeader" text comes back as 1, and text matching none of the three leaves
                // LabelType unchanged.
                if (labelTypeAttr != null)
                {
                    if (labelTypeAttr.Value == CalviVex.Localization.ObjectNames.MText)
                        LabelType = 0;
                    if (labelTypeAttr.Value == CalviVex.Localization.ObjectNames.MLeader)
                        LabelType = 1;
                    if (labelTypeAttr.Value == CalviVex.Localization.ObjectNames.Table)
                        LabelType = 2;
                }
                if (layerAttr != null)
                {
                    SelectedLabelLayerName = layerAttr.Value;
                }
                if (labelStyleAttr != null)
                {
                    SelectedLabelStyleName = labelStyleAttr.Value;
                }
                // bool.Parse accepts "True" or "False" in any letter case, as written by
                // bool.ToString. Any other text throws FormatException out of ReadXml, leaving the
                // settings read so far applied.
                if (allCapsAttr != null)
                {
                    AllCaps = bool.Parse(allCapsAttr.Value);
                }
                // WriteXml always writes LinesAsRow, so a false value written by it is restored
                // here rather than falling back to the true default.
                if (linesAsRowAttr != null)
                {
                    LinesAsRow = bool.Parse(linesAsRowAttr.Value);
                }
                if (scaleToDwgAttr != null)
                {
                    ScaleToDwg = bool.Parse(scaleToDwgAttr.Value);
                }
                if (show2DSurfaceAreaAttr != null)
                {
                    Show2DSurfaceArea = bool.Parse(show2DSurfaceAreaAttr.Value);
                }
                if (show3DSurfaceAreaAttr != null)
                {
                    Show3DSurfaceArea = bool.Parse(show3DSurfaceAreaAttr.Value);
                }
                if (showBaseSurfaceAttr != null)
                {
                    ShowBaseSurface = bool.Parse(showBaseSurfaceAttr.Value);
                }
                if (showComparisonSurfaceAttr != null)
                {
                    ShowComparisonSurface = bool.Parse(showComparisonSurfaceAttr.Value);
                }
                if (showCurrentStyleNameAttr != null)
                {
                    ShowCurrentStyleName = bool.Parse(showCurrentStyleNameAttr.Value);
                }
                if (showCutFactorAttr != null)
                {
                    ShowCutFactor = bool.Parse(showCutFactorAttr.Value);
                }
                // XML attributes are looked up by exact name, so ShowCutVol needs no
                // trailing-comma guard here, unlike the Contents readers.
                if (showCutVolAttr != null)
                {
                    ShowCutVol = bool.Parse(showCutVolAttr.Value);
                }
                if (showCutVolAdjAttr != null)
                {
                    ShowCutVolAdj = bool.Parse(showCutVolAdjAttr.Value);
                }
                if (showFillFactorAttr != null)
                {
                    ShowFillFactor = bool.Parse(showFillFactorAttr.Value);
                }
                if (showFillVolAdjAttr != null)
                {
                    ShowFillVolAdj = bool.Parse(showFillVolAdjAttr.Value);
                }
                if (showFillVolAttr != null)
                {
                    ShowFillVol = bool.Parse(showFillVolAttr.Value);
                }
                if (showGridSpacingXAttr != null)
                {
                    ShowGridSpacingX = bool.Parse(showGridSpacingXAttr.Value);
                }
                if (showGridSpacingYAttr != null)
                {
                    ShowGridSpacingY = bool.Parse(showGridSpacingYAttr.Value);
                }
                if (showMaxElevationAttr != null)
                {
                    ShowMaxElevation = bool.Parse(showMaxElevationAttr.Value);
                }
                if (showMaxGradeSlopeAttr != null)
                {
                    ShowMaxGradeSlope = bool.Parse(showMaxGradeSlopeAttr.Value);
                }
                if (showMaxTriangleAreaAttr != null)
                {
                    ShowMaxTriangleArea = bool.Parse(showMaxTriangleAreaAttr.Value);
                }
                if (showMaxTriangleLengthAttr != null)
                {
                    ShowMaxTriangleLength = bool.Parse(showMaxTriangleLengthAttr.Value);
                }
                if (showMaxXCoordAttr != null)
                {
                    ShowMaxXCoord = bool.Parse(showMaxXCoordAttr.Value);
                }
                if (showMaxYCoordAttr != null)
                {
                    ShowMaxYCoord = bool.Parse(showMaxYCoordAttr.Value);
                }
                if (showMeanElevationAttr != null)
                {
                    ShowMeanElevation = bool.Parse(showMeanElevationAttr.Value);
                }
                if (showMeanGradeSlopeAttr != null)
                {
                    ShowMeanGradeSlope = bool.Parse(showMeanGradeSlopeAttr.Value);
                }
                if (showMinElevationAttr != null)
                {
                    ShowMinElevation = bool.Parse(showMinElevationAttr.Value);
                }
                if (showMinGradeSlopeAttr != null)
                {
                    ShowMinGradeSlope = bool.Parse(showMinGradeSlopeAttr.Value);
                }
                if (showMinTriangleAreaAttr != null)
                {
                    ShowMinTriangleArea = bool.Parse(showMinTriangleAreaAttr.Value);
                }
                if (showMinTriangleLengthAttr != null)
                {
                    ShowMinTriangleLength = bool.Parse(showMinTriangleLengthAttr.Value);
                }
                if (showMinXCoordAttr != null)
                {
                    ShowMinXCoord = bool.Parse(showMinXCoordAttr.Value);
                }
                if (showMinYCoordAttr != null)
                {
                    ShowMinYCoord = bool.Parse(showMinYCoordAttr.Value);
                }
                if (showNetVolAttr != null)
                {
                    ShowNetVol = bool.Parse(showNetVolAttr.Value);
                }
                if (showNetVolAdjAttr != null)
                {
                    ShowNetVolAdj = bool.Parse(showNetVolAdjAttr.Value);
                }
                if (showNumberPointsAttr != null)
                {
                    ShowNumberPoints = bool.Parse(showNumberPointsAttr.Value);
                }
                if (showNumberTrianglesAttr != null)
                {
                    ShowNumberTriangles = bool.Parse(showNumberTrianglesAttr.Value);
                }
                if (showOrientationAttr != null)
                {
                    ShowOrientation = bool.Parse(showOrientationAttr.Value);
                }
                if (showRevisionNumberAttr != null)
                {
                    ShowRevisionNumber = bool.Parse(showRevisionNumberAttr.Value);
                }
                // WriteXml always writes ShowSurfaceName, so a false value is restored here as
                // well.
                if (showSurfaceNameAttr != null)
                {
                    ShowSurfaceName = bool.Parse(showSurfaceNameAttr.Value);
                }
            }
        }
        /// <summary>
        /// The XML form is one element with a single attribute per setting. Name, AppliesTo,
        /// LabelHeight, LabelType, Layer, LabelStyle, LinesAsRow and ShowSurfaceName are always
        /// written. Desc and the other flags are written only when they are non-empty or true. ID is
        /// not written.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            // The element name must stay equal to the one ReadXml checks, or the written XML will
            // be skipped on read.
            writer.WriteStartElement("SurfaceStatisticLabelStyle");

            writer.WriteAttributeString("Name", Name);
            // Desc is omitted when empty or null. ReadXml then keeps the reader's current
            // Description instead of clearing it.
            if (!string.IsNullOrEmpty(Description))
                writer.WriteAttributeString("Desc", Description);
            // Written by enum name, which is the form ReadXml compares against.
            writer.WriteAttributeString("AppliesTo", AppliesTo.ToString());
            // Fixed format with four decimals that rounds: 0.1 gives "0.1000" and 12.34567 gives
            // "12.3457". Heights with more decimals lose precision on an XML round trip, and the
            // separator follows the current culture.
            writer.WriteAttributeString("LabelHeight", LabelHeight.ToString("#0.0000"));
            // Chooses the localized name for the code: 1 gives MLeader, 2 gives Table, and every
            // other value, 0 or 7 alike, keeps the MText default. ReadXml therefore brings a
            // stored 7 back as 0.
            var labelType = CalviVex.Localization.ObjectNames.MText;
            if (LabelType == 1)
                labelType = CalviVex.Localization.ObjectNames.MLeader;
            else if (LabelType == 2)
                labelType = CalviVex.Localization.ObjectNames.Table;
            writer.WriteAttributeString("LabelType", labelType);
            // Layer and LabelStyle are written even when null or empty, so ReadXml always finds
            // both attributes in output from this method.
            writer.WriteAttributeString("Layer", SelectedLabelLayerName);
            writer.WriteAttributeString("LabelStyle", SelectedLabelStyleName);
            // Flags are written only when true, but for LinesAsRow and ShowSurfaceName, which are
            // true on a fresh instance: they are always written, so a false one reads back false.
            if (AllCaps)
                writer.WriteAttributeString("AllCaps", AllCaps.ToString());
            writer.WriteAttributeString("LinesAsRow", LinesAsRow.ToString());
            if (ScaleToDwg)
                writer.WriteAttributeString("ScaleToDwg", ScaleToDwg.ToString());
            if (Show2DSurfaceArea)
                writer.WriteAttributeString("Show2DSurfaceArea", Show2DSurfaceArea.ToString());
            if (Show3DSurfaceArea)
                writer.WriteAttributeString("Show3DSurfaceArea", Show3DSurfaceArea.ToString());
            if (ShowBaseSurface)
                writer.WriteAttributeString("ShowBaseSurface", ShowBaseSurface.ToString());
            if (ShowComparisonSurface)
                writer.WriteAttributeString("ShowComparisonSurface", ShowComparisonSurface.ToString());
            if (ShowCurrentStyleName)
                writer.WriteAttributeString("ShowCurrentStyleName", ShowCurrentStyleName.ToString());
            if (ShowCutFactor)
                writer.WriteAttributeString("ShowCutFactor", ShowCutFactor.ToString());
            // Volume flags are separate attributes here, so the cut/adjusted-cut name overlap that
            // the Contents readers guard against does not arise.
            if (ShowCutVol)
                writer.WriteAttributeString("ShowCutVol", ShowCutVol.ToString());
            if (ShowCutVolAdj)
                writer.WriteAttributeString("ShowCutVolAdj", ShowCutVolAdj.ToString());
            if (ShowFillFactor)
                writer.WriteAttributeString("ShowFillFactor", ShowFillFactor.ToString());
            if (ShowFillVolAdj)
                writer.WriteAttributeString("ShowFillVolAdj", ShowFillVolAdj.ToString());
            if (ShowFillVol)
                writer.WriteAttributeString("ShowFillVol", ShowFillVol.ToString());
            if (ShowGridSpacingX)
                writer.WriteAttributeString("ShowGridSpacingX", ShowGridSpacingX.ToString());
            if (ShowGridSpacingY)
                writer.WriteAttributeString("ShowGridSpacingY", ShowGridSpacingY.ToString());
            if (ShowMaxElevation)
                writer.WriteAttributeString("ShowMaxElevation", ShowMaxElevation.ToString());
            if (ShowMaxGradeSlope)
                writer.WriteAttributeString("ShowMaxGradeSlope", ShowMaxGradeSlope.ToString());
            if (ShowMaxTriangleArea)
                writer.WriteAttributeString("ShowMaxTriangleArea", ShowMaxTriangleArea.ToString());
            if (ShowMaxTriangleLength)
                writer.WriteAttributeString("ShowMaxTriangleLength", ShowMaxTriangleLength.ToString());
            if (ShowMaxXCoord)
                writer.WriteAttributeString("ShowMaxXCoord", ShowMaxXCoord.ToString());
            if (ShowMaxYCoord)
                writer.WriteAttributeString("ShowMaxYCoord", ShowMaxYCoord.ToString());
            if (ShowMeanElevation)
                writer.WriteAttributeString("ShowMeanElevation", ShowMeanElevation.ToString());
            if (ShowMeanGradeSlope)
                writer.WriteAttributeString("ShowMeanGradeSlope", ShowMeanGradeSlope.ToString());
            if (ShowMinElevation)
                writer.WriteAttributeString("ShowMinElevation", ShowMinElevation.ToString());
            if (ShowMinGradeSlope)
                writer.WriteAttributeString("ShowMinGradeSlope", ShowMinGradeSlope.ToString());
            if (ShowMinTriangleArea)
                writer.WriteAttributeString("ShowMinTriangleArea", ShowMinTriangleArea.ToString());
            if (ShowMinTriangleLength)
                writer.WriteAttributeString("ShowMinTriangleLength", ShowMinTriangleLength.ToString());
            if (ShowMinXCoord)
                writer.WriteAttributeString("ShowMinXCoord", ShowMinXCoord.ToString());
            if (ShowMinYCoord)
                writer.WriteAttributeString("ShowMinYCoord", ShowMinYCoord.ToString());
            if (ShowNetVol)
                writer.WriteAttributeString("ShowNetVol", ShowNetVol.ToString());
            if (ShowNetVolAdj)
                writer.WriteAttributeString("ShowNetVolAdj", ShowNetVolAdj.ToString());
            if (ShowNumberPoints)
                writer.WriteAttributeString("ShowNumberPoints", ShowNumberPoints.ToString());
            if (ShowNumberTriangles)
                writer.WriteAttributeString("ShowNumberTriangles", ShowNumberTriangles.ToString());
            if (ShowOrientation)
                writer.WriteAttributeString("ShowOrientation", ShowOrientation.ToString());
            if (ShowRevisionNumber)
                writer.WriteAttributeString("ShowRevisionNumber", ShowRevisionNumber.ToString());
            // Always written, as with LinesAsRow, so false is preserved on read.
            writer.WriteAttributeString("ShowSurfaceName", ShowSurfaceName.ToString());

            // Closes the single element opened above; no child content is ever written.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds an Xrecord whose data is a run of TypedValue entries with code 1000, each a
        /// "Key=value" string. Only Desc is optional. label is dereferenced without a check, so it
        /// must not be null. The result round-trips through the explicit operator below, and the
        /// keys match those the list constructor expects.
        /// </summary>
        public static implicit operator Xrecord(SurfaceStatisticLabelStyle label)
        {
            Xrecord stat = new Xrecord();
            ResultBuffer data = new ResultBuffer();
            // ID goes first and is the only numeric identity stored. The reader strips its prefix
            // by trimming characters rather than by length.
            data.Add(new TypedValue(1000, "ID=" + label.ID.ToString()));
            // Name is written even when null or empty, giving "Name=" in that case.
            data.Add(new TypedValue(1000, "Name=" + label.Name));
            if (!string.IsNullOrEmpty(label.Description))
                data.Add(new TypedValue(1000, "Desc=" + label.Description));
            data.Add(new TypedValue(1000, "AppliesTo=" + label.AppliesTo.ToString()));
            // Uses the default ToString, not the XML fixed format, so 0.1 is stored as "0.1" and
            // 12.34567 keeps all its digits. It is still culture-dependent, like the parse that
            // reads it back.
            data.Add(new TypedValue(1000, "LabelHeight=" + label.LabelHeight.ToString()));
            // Stored as the raw number, so codes other than 0 to 2 survive this form.
            data.Add(new TypedValue(1000, "LabelType=" + label.LabelType.ToString()));
            // Keys "Layer" and "Style" here must stay in step with the prefixes tested in both
            // Xrecord readers.
            data.Add(new TypedValue(1000, "Layer=" + label.SelectedLabelLayerName));
            data.Add(new TypedValue(1000, "Style=" + label.SelectedLabelStyleName));
            // Builds the comma list of true flags in a fixed order, each followed by a comma, and
            // trims the final comma afterwards.
            string contents = "";
            if (label.AllCaps)
                contents += "AllCaps,";
            // Included only when true, which is why the readers treat LinesAsRow's absence from
            // the list as false rather than as the default.
            if (label.LinesAsRow)
                contents += "LinesAsRow,";
            if (label.ScaleToDwg)
                contents += "ScaleToDwg,";
            if (label.Show2DSurfaceArea)
                contents += "Show2DSurfaceArea,";
            if (label.Show3DSurfaceArea)
                contents += "Show3DSurfaceArea,";
            if (label.ShowBaseSurface)
                contents += "ShowBaseSurface,";
            if (label.ShowComparisonSurface)
                contents += "ShowComparisonSurface,";
            if (label.ShowCurrentStyleName)
                contents += "ShowCurrentStyleName,";
            if (label.ShowCutFactor)
                contents += "ShowCutFactor,";
            // ShowCutVol is written before ShowCutVolAdj. With both on, the list holds
            // "ShowCutVol,ShowCutVolAdj", and the comma-suffixed test still finds "ShowCutVol,".
            if (label.ShowCutVol)
                contents += "ShowCutVol,";
            if (label.ShowCutVolAdj)
                contents += "ShowCutVolAdj,";
            if (label.ShowFillFactor)
                contents += "ShowFillFactor,";
            if (label.ShowFillVolAdj)
                contents += "ShowFillVolAdj,";
            if (label.ShowFillVol)
                contents += "ShowFillVol,";
            if (label.ShowGridSpacingX)
                contents += "ShowGridSpacingX,";
            if (label.ShowGridSpacingY)
                contents += "ShowGridSpacingY,";
            if (label.ShowMaxElevation)
                contents += "ShowMaxElevation,";
            if (label.ShowMaxGradeSlope)
                contents += "ShowMaxGradeSlope,";
            if (label.ShowMaxTriangleArea)
                contents += "ShowMaxTriangleArea,";
            if (label.ShowMaxTriangleLength)
                contents += "ShowMaxTriangleLength,";
            if (label.ShowMaxXCoord)
                contents += "ShowMaxXCoord,";
            if (label.ShowMaxYCoord)
                contents += "ShowMaxYCoord,";
            if (label.ShowMeanElevation)
                contents += "ShowMeanElevation,";
            if (label.ShowMeanGradeSlope)
                contents += "ShowMeanGradeSlope,";
            if (label.ShowMinElevation)
                contents += "ShowMinElevation,";
            if (label.ShowMinGradeSlope)
                contents += "ShowMinGradeSlope,";
            if (label.ShowMinTriangleArea)
                contents += "ShowMinTriangleArea,";
            if (label.ShowMinTriangleLength)
                contents += "ShowMinTriangleLength,";
            if (label.ShowMinXCoord)
                contents += "ShowMinXCoord,";
            if (label.ShowMinYCoord)
                contents += "ShowMinYCoord,";
            // ShowNetVol precedes ShowNetVolAdj, giving the same ordering as the cut pair.
            if (label.ShowNetVol)
                contents += "ShowNetVol,";
            if (label.ShowNetVolAdj)
                contents += "ShowNetVolAdj,";
            if (label.ShowNumberPoints)
                contents += "ShowNumberPoints,";
            if (label.ShowNumberTriangles)
                contents += "ShowNumberTriangles,";
            if (label.ShowOrientation)
                contents += "ShowOrientation,";
            if (label.ShowRevisionNumber)
                contents += "ShowRevisionNumber,";
            // Appended last. After the trailing comma is trimmed it has none, which is one reason
            // the readers append a comma before their whole-name tests.
            if (label.ShowSurfaceName)
                contents += "ShowSurfaceName,";
            // Removes the final comma: "AllCaps,ShowSurfaceName," becomes
            // "AllCaps,ShowSurfaceName". With no flag on, the entry is just "Contents=", and
            // readers then set LinesAsRow and ShowSurfaceName to false.
            contents = contents.TrimEnd(',');
            data.Add(new TypedValue(1000, "Contents=" + contents));
            // The whole buffer is attached at once. The Xrecord is returned without being added to
            // any database or dictionary.
            stat.Data = data;
            return stat;
        }

        /// <summary>
        /// Rebuilds a style from an Xrecord made by the implicit operator above, starting from a
        /// fresh instance, so unnamed settings take the field defaults. A null record gives those
        /// defaults. Unlike the list constructor, nothing is caught here, so a bad number or an
        /// unknown AppliesTo name throws out of the conversion.
        /// </summary>
        public static explicit operator SurfaceStatisticLabelStyle(Xrecord data)
        {
            SurfaceStatisticLabelStyle StatLabel = new SurfaceStatisticLabelStyle();

            if (data != null)
            {
                // Walks the entries in stored order, and each is tested against every key prefix
                // in turn.
                ResultBufferEnumerator rbEnum = data.Data.GetEnumerator();
                while (rbEnum.MoveNext())
                {
                    TypedValue typedVal = rbEnum.Current;
                    // Trim with a character set strips any leading or trailing 'I', 'D' or '='
                    // characters. "ID=638000" becomes "638000", and since digits are not in the
                    // set the number is left whole.
                    if (typedVal.Value.ToString().StartsWith("ID"))
                        StatLabel.ID = long.Parse(typedVal.Value.ToString().Trim("ID=".ToCharArray()));
                    // Substring after the fixed prefix length keeps the name exactly as stored,
                    // including any characters that a Trim would have removed.
                    if (typedVal.Value.ToString().StartsWith("Name"))
                        StatLabel.Name = typedVal.Value.ToString().Substring("Name=".Length);
                    // The "Desc" entry is read into Description.
                    if (typedVal.Value.ToString().StartsWith("Desc="))
                        StatLabel.Description = typedVal.Value.ToString().Substring("Desc=".Length);
                    // Enum.Parse is case-sensitive here and throws ArgumentException for a name
                    // not in the enum, ending the conversion with no result.
                    if (typedVal.Value.ToString().StartsWith("AppliesTo"))
                        StatLabel.AppliesTo = (SurfaceSelectionType)Enum.Parse(typeof(SurfaceSelectionType), typedVal.Value.ToString().Substring("AppliesTo=".Length));
                    // Trims the characters of "LabelHeight=" from both ends. "LabelHeight=0.1"
                    // becomes "0.1", since digits, '.' and '-' are not in that set, and the result
                    // is then parsed with the current culture.
                    if (typedVal.Value.ToString().StartsWith("LabelHeight"))
                        StatLabel.LabelHeight = double.Parse(typedVal.Value.ToString().Trim("LabelHeight=".ToCharArray()));
                    // Same character-set trim: "LabelType=2" becomes "2" before int.Parse.
                    if (typedVal.Value.ToString().StartsWith("LabelType"))
                        StatLabel.LabelType = int.Parse(typedVal.Value.ToString().Trim("LabelType=".ToCharArray()));
                    // Taken by length after "Layer=" so a layer name keeps every character.
                    if (typedVal.Value.ToString().StartsWith("Layer"))
                        StatLabel.SelectedLabelLayerName = typedVal.Value.ToString().Substring("Layer=".Length);
                    // Taken by length after "Style=". The "LabelStyle" attribute name belongs to
                    // the XML form only.
                    if (typedVal.Value.ToString().StartsWith("Style"))
                        StatLabel.SelectedLabelStyleName = typedVal.Value.ToString().Substring("Style=".Length);
                    // The Contents entry lists the flags that are on. A flag missing from the list
                    // keeps the default set in the field initialisers, false, but for LinesAsRow
                    // and ShowSurfaceName, which are set from the list either way.
                    if (typedVal.Value.ToString().StartsWith("Contents"))
                    {
                        // Each flag is tested by name against the whole entry text (a volume flag
                        // only as a whole name, not as the start of its adjusted flag).
                        if (typedVal.Value.ToString().Contains("AllCaps"))
                            StatLabel.AllCaps = true;
                        // LinesAsRow is true by default, so it is set from the entry either way.
                        StatLabel.LinesAsRow = typedVal.Value.ToString().Contains("LinesAsRow");
                        // Each flag test runs against the whole entry, prefix included. "Contents"
                        // contains none of the flag names, so the prefix cannot cause a false
                        // match.
                        if (typedVal.Value.ToString().Contains("ScaleToDwg"))
                            StatLabel.ScaleToDwg = true;
                        if (typedVal.Value.ToString().Contains("Show2DSurfaceArea"))
                            StatLabel.Show2DSurfaceArea = true;
                        if (typedVal.Value.ToString().Contains("Show3DSurfaceArea"))
                            StatLabel.Show3DSurfaceArea = true;
                        if (typedVal.Value.ToString().Contains("ShowBaseSurface"))
                            StatLabel.ShowBaseSurface = true;
                        if (typedVal.Value.ToString().Contains("ShowComparisonSurface"))
                            StatLabel.ShowComparisonSurface = true;
                        if (typedVal.Value.ToString().Contains("ShowCurrentStyleName"))
                            StatLabel.ShowCurrentStyleName = true;
                        if (typedVal.Value.ToString().Contains("ShowCutFactor"))
                            StatLabel.ShowCutFactor = true;
                        // Comma-suffixed whole-name test: an entry ending in "ShowCutVolAdj"
                        // becomes "...ShowCutVolAdj,", which does not contain "ShowCutVol,".
                        if ((typedVal.Value.ToString() + ",").Contains("ShowCutVol,"))
                            StatLabel.ShowCutVol = true;
                        // A plain Contains suffices for the longer adjusted name.
                        if (typedVal.Value.ToString().Contains("ShowCutVolAdj"))
                            StatLabel.ShowCutVolAdj = true;
                        if (typedVal.Value.ToString().Contains("ShowFillFactor"))
                            StatLabel.ShowFillFactor = true;
                        if (typedVal.Value.ToString().Contains("ShowFillVolAdj"))
                            StatLabel.ShowFillVolAdj = true;
                        // Same whole-name guard as ShowCutVol, so ShowFillVolAdj alone does not
                        // turn ShowFillVol on.
                        if ((typedVal.Value.ToString() + ",").Contains("ShowFillVol,"))
                            StatLabel.ShowFillVol = true;
                        if (typedVal.Value.ToString().Contains("ShowGridSpacingX"))
                            StatLabel.ShowGridSpacingX = true;
                        if (typedVal.Value.ToString().Contains("ShowGridSpacingY"))
                            StatLabel.ShowGridSpacingY = true;
                        if (typedVal.Value.ToString().Contains("ShowMaxElevation"))
                            StatLabel.ShowMaxElevation = true;
                        if (typedVal.Value.ToString().Contains("ShowMaxGradeSlope"))
                            StatLabel.ShowMaxGradeSlope = true;
                        if (typedVal.Value.ToString().Contains("ShowMaxTriangleArea"))
                            StatLabel.ShowMaxTriangleArea = true;
                        if (typedVal.Value.ToString().Contains("ShowMaxTriangleLength"))
                            StatLabel.ShowMaxTriangleLength = true;
                        if (typedVal.Value.ToString().Contains("ShowMaxXCoord"))
                            StatLabel.ShowMaxXCoord = true;
                        if (typedVal.Value.ToString().Contains("ShowMaxYCoord"))
                            StatLabel.ShowMaxYCoord = true;
                        if (typedVal.Value.ToString().Contains("ShowMeanElevation"))
                            StatLabel.ShowMeanElevation = true;
                        if (typedVal.Value.ToString().Contains("ShowMeanGradeSlope"))
                            StatLabel.ShowMeanGradeSlope = true;
                        if (typedVal.Value.ToString().Contains("ShowMinElevation"))
                            StatLabel.ShowMinElevation = true;
                        if (typedVal.Value.ToString().Contains("ShowMinGradeSlope"))
                            StatLabel.ShowMinGradeSlope = true;
                        if (typedVal.Value.ToString().Contains("ShowMinTriangleArea"))
                            StatLabel.ShowMinTriangleArea = true;
                        if (typedVal.Value.ToString().Contains("ShowMinTriangleLength"))
                            StatLabel.ShowMinTriangleLength = true;
                        if (typedVal.Value.ToString().Contains("ShowMinXCoord"))
                            StatLabel.ShowMinXCoord = true;
                        if (typedVal.Value.ToString().Contains("ShowMinYCoord"))
                            StatLabel.ShowMinYCoord = true;
                        // Same whole-name guard, so ShowNetVolAdj alone does not turn ShowNetVol
                        // on.
                        if ((typedVal.Value.ToString() + ",").Contains("ShowNetVol,"))
                            StatLabel.ShowNetVol = true;
                        if (typedVal.Value.ToString().Contains("ShowNetVolAdj"))
                            StatLabel.ShowNetVolAdj = true;
                        if (typedVal.Value.ToString().Contains("ShowNumberPoints"))
                            StatLabel.ShowNumberPoints = true;
                        if (typedVal.Value.ToString().Contains("ShowNumberTriangles"))
                            StatLabel.ShowNumberTriangles = true;
                        if (typedVal.Value.ToString().Contains("ShowOrientation"))
                            StatLabel.ShowOrientation = true;
                        if (typedVal.Value.ToString().Contains("ShowRevisionNumber"))
                            StatLabel.ShowRevisionNumber = true;
                        // ShowSurfaceName is true by default, so it is set from the entry either way.
                        StatLabel.ShowSurfaceName = typedVal.Value.ToString().Contains("ShowSurfaceName");
                    }
                }
            }
            // Returns the new instance. Its ID comes from the record, or stays as the base type
            // set it when no "ID" entry was present.
            return StatLabel;
        }
    }
}
