// Stand-in of the CAD host's managed API (civil drawing settings): only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Civil.Settings
{
    public enum DrawingUnitType { Feet, Meters }

    /// <summary>One setting value, kept in the drawing's settings object under its path.</summary>
    public partial class Property<T>
    {
        private readonly SettingsSource store;
        private readonly string key;
        private readonly T fallback;

        internal Property(SettingsSource store, string key, T fallback)
        {
            this.store = store;
            this.key = key;
            this.fallback = fallback;
        }

        /// <summary>
        /// In this stub each read parses a stored invariant-culture string and falls back to the
        /// fixed default given to the constructor when the key is absent. The host keeps typed
        /// values in the drawing's own settings, so a drawing's defaults come from the drawing
        /// itself rather than from these fixed values.
        /// </summary>
        public T Value
        {
            get
            {
                var text = store?.Get(key);
                if (text == null) return fallback;
                if (typeof(T).IsEnum) return (T)Enum.Parse(typeof(T), text);
                return (T)Convert.ChangeType(text, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            set { store?.Set(key, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)); }
        }
    }

    /// <summary>for the stand-in: the drawing's civil settings, saved with the drawing as name/value pairs.</summary>
    public partial class CivilDrawingSettings : DBObject
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        internal string Get(string key) => values.TryGetValue(key, out var v) ? v : null;
        internal void Set(string key, string value) { values[key] = value; }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            foreach (var kv in values) e.Add(new XElement("Setting", new XAttribute("name", kv.Key), new XAttribute("value", kv.Value)));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            values.Clear();
            foreach (var s in e.Elements("Setting")) values[(string)s.Attribute("name")] = (string)s.Attribute("value");
        }

    }

    /// <summary>for the stand-in: reads a setting from the drawing's settings object, creating it on the first write.</summary>
    internal sealed class SettingsSource
    {
        private readonly Database db;
        internal SettingsSource(Database db) { this.db = db; }

        private CivilDrawingSettings Find() => db?.Objects.OfType<CivilDrawingSettings>().FirstOrDefault(o => !o.IsErased);

        internal string Get(string key) => Find()?.Get(key);

        internal void Set(string key, string value)
        {
            if (db == null) return;
            var store = Find();
            if (store == null)
            {
                store = new CivilDrawingSettings();
                db.AddObject(store);
            }
            store.Set(key, value);
        }
    }

    public partial class SettingsRoot
    {
        internal SettingsRoot(Database db) { DrawingSettings = new SettingsDrawing(new SettingsSource(db)); }
        public SettingsDrawing DrawingSettings { get; }
    }

    public partial class SettingsDrawing
    {
        internal SettingsDrawing(SettingsSource s)
        {
            UnitZoneSettings = new SettingsUnitZone(s);
            AmbientSettings = new SettingsAmbient(s);
            AbbreviationsSettings = new SettingsAbbreviation(s);
        }
        public SettingsUnitZone UnitZoneSettings { get; }
        public SettingsAmbient AmbientSettings { get; }
        public SettingsAbbreviation AbbreviationsSettings { get; }
    }

    public partial class SettingsUnitZone
    {
        private readonly Property<DrawingUnitType> drawingUnits;
        private readonly Property<ImperialToMetricConversion> conversion;
        internal SettingsUnitZone(SettingsSource s)
        {
            drawingUnits = new Property<DrawingUnitType>(s, "UnitZone.DrawingUnits", DrawingUnitType.Meters);
            conversion = new Property<ImperialToMetricConversion>(s, "UnitZone.ImperialToMetricConversion", ImperialToMetricConversion.UsSurveyFoot);
        }
        public DrawingUnitType DrawingUnits { get => drawingUnits.Value; set => drawingUnits.Value = value; }
        public ImperialToMetricConversion ImperialToMetricConversion { get => conversion.Value; set => conversion.Value = value; }
    }

    public partial class SettingsAbbreviation
    {
        internal SettingsAbbreviation(SettingsSource s) { GeneralText = new SettingsAbbreviationGeneral(s); }
        public SettingsAbbreviationGeneral GeneralText { get; }
    }

    public partial class SettingsAbbreviationGeneral
    {
        private readonly Property<string> left, right;
        internal SettingsAbbreviationGeneral(SettingsSource s)
        {
            left = new Property<string>(s, "Abbreviations.GeneralText.Left", "L");
            right = new Property<string>(s, "Abbreviations.GeneralText.Right", "R");
        }
        public string Left { get => left.Value; set => left.Value = value; }
        public string Right { get => right.Value; set => right.Value = value; }
    }

    public partial class SettingsAmbient
    {
        internal SettingsAmbient(SettingsSource s)
        {
            Coordinate = new LinearSettings(s, "Coordinate", 3);
            Distance = new LinearSettings(s, "Distance", 3);
            Elevation = new LinearSettings(s, "Elevation", 3);
            Dimension = new LinearSettings(s, "Dimension", 3);
            Station = new StationSettings(s);
            Angle = new AngleSettings(s, "Angle");
            LatLong = new LatLongSettings(s);
            Area = new AreaSettings(s);
            Volume = new VolumeSettings(s);
            Grade = new GradeSettings(s);
            Slope = new SlopeSettings(s);
            GradeSlope = new GradeSlopeSettings(s);
            Unitless = new UnitlessSettings(s, "Unitless", 3);
        }

        public LinearSettings Coordinate { get; }
        public LinearSettings Distance { get; }
        public LinearSettings Elevation { get; }
        public LinearSettings Dimension { get; }
        public StationSettings Station { get; }
        public AngleSettings Angle { get; }
        public LatLongSettings LatLong { get; }
        public AreaSettings Area { get; }
        public VolumeSettings Volume { get; }
        public GradeSettings Grade { get; }
        public SlopeSettings Slope { get; }
        public GradeSlopeSettings GradeSlope { get; }
        public UnitlessSettings Unitless { get; }

        public partial class UnitlessSettings
        {
            internal UnitlessSettings(SettingsSource s, string name, int precision)
            {
                Precision = new Property<int>(s, "Ambient." + name + ".Precision", precision);
                Rounding = new Property<RoundingType>(s, "Ambient." + name + ".Rounding", RoundingType.RoundNormal);
                Sign = new Property<SignType>(s, "Ambient." + name + ".Sign", SignType.NegativeIfNeeded);
            }
            public Property<int> Precision { get; }
            public Property<RoundingType> Rounding { get; }
            public Property<SignType> Sign { get; }
        }

        public partial class LinearSettings : UnitlessSettings
        {
            internal LinearSettings(SettingsSource s, string name, int precision) : base(s, name, precision)
            {
                Unit = new Property<LinearUnitType>(s, "Ambient." + name + ".Unit", LinearUnitType.Meter);
            }
            public Property<LinearUnitType> Unit { get; }
        }

        public partial class StationSettings : LinearSettings
        {
            internal StationSettings(SettingsSource s) : base(s, "Station", 2)
            {
                Format = new Property<StationFormatType>(s, "Ambient.Station.Format", StationFormatType.Full);
                MinimumDisplayWidth = new Property<int>(s, "Ambient.Station.MinimumDisplayWidth", 3);
                StationDelimiterCharacter = new Property<StationDelimiterCharacterType>(s, "Ambient.Station.StationDelimiterCharacter", StationDelimiterCharacterType.Plus);
                StationDelimiterPosition = new Property<StationDelimiterPositionType>(s, "Ambient.Station.StationDelimiterPosition", StationDelimiterPositionType.Left);
            }
            public Property<StationFormatType> Format { get; }
            public Property<int> MinimumDisplayWidth { get; }
            public Property<StationDelimiterCharacterType> StationDelimiterCharacter { get; }
            public Property<StationDelimiterPositionType> StationDelimiterPosition { get; }
        }

        public partial class AngleSettings : UnitlessSettings
        {
            internal AngleSettings(SettingsSource s, string name) : base(s, name, 4)
            {
                Unit = new Property<AngleUnitType>(s, "Ambient." + name + ".Unit", AngleUnitType.Degree);
                Format = new Property<AngleFormatType>(s, "Ambient." + name + ".Format", AngleFormatType.DegreesMinutesSeconds);
            }
            public Property<AngleUnitType> Unit { get; }
            public Property<AngleFormatType> Format { get; }
        }

        public partial class LatLongSettings : AngleSettings
        {
            internal LatLongSettings(SettingsSource s) : base(s, "LatLong")
            {
                Direction = new Property<LatLongDirectionType>(s, "Ambient.LatLong.Direction", LatLongDirectionType.NorthEast);
                DropDecimalForWholeNumbers = new Property<DropDecimalWholeType>(s, "Ambient.LatLong.DropDecimalForWholeNumbers", DropDecimalWholeType.Show);
                DropLeadingZerosForDegrees = new Property<DropLeadingZeroType>(s, "Ambient.LatLong.DropLeadingZerosForDegrees", DropLeadingZeroType.Show);
            }
            public Property<LatLongDirectionType> Direction { get; }
            public Property<DropDecimalWholeType> DropDecimalForWholeNumbers { get; }
            public Property<DropLeadingZeroType> DropLeadingZerosForDegrees { get; }
        }

        public partial class AreaSettings : UnitlessSettings
        {
            internal AreaSettings(SettingsSource s) : base(s, "Area", 2)
            {
                Unit = new Property<AreaUnitType>(s, "Ambient.Area.Unit", AreaUnitType.SquareMeters);
            }
            public Property<AreaUnitType> Unit { get; }
        }

        public partial class VolumeSettings : UnitlessSettings
        {
            internal VolumeSettings(SettingsSource s) : base(s, "Volume", 2)
            {
                Unit = new Property<VolumeUnitType>(s, "Ambient.Volume.Unit", VolumeUnitType.CubicMeter);
            }
            public Property<VolumeUnitType> Unit { get; }
        }

        public partial class GradeSettings : UnitlessSettings
        {
            internal GradeSettings(SettingsSource s) : base(s, "Grade", 2)
            {
                Format = new Property<GradeFormatType>(s, "Ambient.Grade.Format", GradeFormatType.Percent);
            }
            public Property<GradeFormatType> Format { get; }
        }

        public partial class SlopeSettings : UnitlessSettings
        {
            internal SlopeSettings(SettingsSource s) : base(s, "Slope", 2)
            {
                Format = new Property<SlopeFormatType>(s, "Ambient.Slope.Format", SlopeFormatType.Ratio);
            }
            public Property<SlopeFormatType> Format { get; }
        }

        public partial class GradeSlopeSettings : UnitlessSettings
        {
            internal GradeSlopeSettings(SettingsSource s) : base(s, "GradeSlope", 2)
            {
                Format = new Property<GradeSlopeFormatType>(s, "Ambient.GradeSlope.Format", GradeSlopeFormatType.Percent);
            }
            public Property<GradeSlopeFormatType> Format { get; }
        }
    }
}
