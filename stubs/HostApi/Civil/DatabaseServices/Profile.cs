// Stand-in of the CAD host's managed API (civil profiles with PVIs, profile views with bands and graph overrides): only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices.Styles;

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>
    /// Profiles hold their PVIs in a plain list, which ElevationAt interpolates and which profile
    /// views read to find their automatic elevation range and to fill their graph overrides. The
    /// band set and band item collections hand out the view's own band lists, so bands added or
    /// replaced through them change the view. The WriteXml and ReadXml pairs store these objects as
    /// XML attributes and child elements and read them back.
    /// </summary>
    public enum ProfileType { EG, FG, File, CorridorFeature, OffsetProfile, QuickProfile }
    public enum ProfileUpdateType { Static, Dynamic }

    /// <summary>A profile along an alignment: elevations at stations (its PVIs), joined by straight grades.</summary>
    public partial class Profile : Entity
    {
        internal readonly List<ProfilePVI> pvis = new List<ProfilePVI>();

        public ObjectId AlignmentId { get; internal set; }
        public ProfileType ProfileType { get; internal set; } = ProfileType.FG;
        public ProfileUpdateType UpdateMode { get; set; } = ProfileUpdateType.Static;
        public double Offset { get; internal set; }

        /// <summary>The surface an EG profile is sampled from.</summary>
        public ObjectId DataSourceId { get; internal set; }

        public ProfilePVICollection PVIs => new ProfilePVICollection(pvis);

        public double StartingStation => pvis.Count == 0 ? 0 : pvis.Min(p => p.Station);
        public double EndingStation => pvis.Count == 0 ? 0 : pvis.Max(p => p.Station);
        public double Length => EndingStation - StartingStation;

        public double ElevationAt(double station)
        {
            var list = pvis.OrderBy(p => p.Station).ToList();
            if (list.Count == 0 || station < list[0].Station - 1e-9 || station > list[list.Count - 1].Station + 1e-9)
                throw new ArgumentOutOfRangeException(nameof(station), "The station is outside the profile.");
            for (int i = 1; i < list.Count; i++)
                if (station <= list[i].Station + 1e-9)
                {
                    var a = list[i - 1];
                    var b = list[i];
                    double run = b.Station - a.Station;
                    // Between two neighbouring PVIs the elevation changes in a straight line, so a
                    // station a quarter of the way from a PVI at 100 to one at 104 gives 101.
                    // Profiles in the host API can also have vertical curves at their PVIs, and
                    // this stub does not follow those curves.
                    return run <= 0 ? b.Elevation : a.Elevation + (b.Elevation - a.Elevation) * (station - a.Station) / run;
                }
            return list[list.Count - 1].Elevation;
        }

        /// <summary>A profile of the surface along the alignment: the surface's elevation sampled at the alignment's stations.</summary>
        public static ObjectId CreateFromSurface(string profileName, ObjectId alignmentId, ObjectId surfaceId, ObjectId layerId, ObjectId styleId,
            ObjectId labelSetId, double sampleOffset, double startStation, double endStation)
        {
            var alignment = CivilHost.Get<Alignment>(alignmentId);
            var surface = CivilHost.Get<Surface>(surfaceId);
            var db = alignmentId.Database;
            var profile = new Profile
            {
                Name = profileName, AlignmentId = alignmentId, DataSourceId = surfaceId, StyleId = styleId,
                ProfileType = ProfileType.EG, UpdateMode = ProfileUpdateType.Dynamic, Offset = sampleOffset
            };
            // The labelSetId argument is not used anywhere in this stub. In the host API, this
            // argument sets the label set for the new profile.
            double length = endStation - startStation;
            double step = Math.Max(length / 500.0, 1e-3);
            foreach (var s in alignment.Sample(startStation, endStation, step))
            {
                double x = 0, y = 0;
                alignment.PointLocation(s[0], sampleOffset, ref x, ref y);
                int t = surface.Mesh.FindTriangle(x, y);
                if (t >= 0) profile.pvis.Add(new ProfilePVI(s[0], surface.Mesh.ElevationAt(t, x, y)));
            }
            var id = CivilHost.Add(db, profile);
            if (!layerId.IsNull) profile.LayerId = layerId;
            return id;
        }

        /// <summary>As above, at the alignment itself, over its whole length.</summary>
        public static ObjectId CreateFromSurface(string profileName, ObjectId alignmentId, ObjectId surfaceId, ObjectId layerId, ObjectId styleId, ObjectId labelSetId)
        {
            var alignment = CivilHost.Get<Alignment>(alignmentId);
            return CreateFromSurface(profileName, alignmentId, surfaceId, layerId, styleId, labelSetId, 0, alignment.StartingStation, alignment.EndingStation);
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("alignment", CivilHost.Ref(AlignmentId));
            e.SetAttributeValue("type", ProfileType);
            e.SetAttributeValue("update", UpdateMode);
            e.SetAttributeValue("offset", CivilHost.D(Offset));
            e.SetAttributeValue("surface", CivilHost.Ref(DataSourceId));
            foreach (var p in pvis) e.Add(new XElement("PVI", new XAttribute("station", CivilHost.D(p.Station)), new XAttribute("elevation", CivilHost.D(p.Elevation))));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            AlignmentId = CivilHost.Resolve(Database, e, "alignment");
            ProfileType = (ProfileType)Enum.Parse(typeof(ProfileType), (string)e.Attribute("type") ?? "FG");
            UpdateMode = (ProfileUpdateType)Enum.Parse(typeof(ProfileUpdateType), (string)e.Attribute("update") ?? "Static");
            Offset = CivilHost.Num(e, "offset");
            DataSourceId = CivilHost.Resolve(Database, e, "surface");
            pvis.Clear();
            pvis.AddRange(e.Elements("PVI").Select(x => new ProfilePVI(CivilHost.Num(x, "station"), CivilHost.Num(x, "elevation"))));
        }
    }

    public sealed partial class ProfilePVI
    {
        internal ProfilePVI(double station, double elevation)
        {
            Station = station;
            Elevation = elevation;
        }
        public double Station { get; set; }
        public double Elevation { get; set; }
    }

    public sealed partial class ProfilePVICollection : ItemCollection<ProfilePVI>
    {
        internal ProfilePVICollection(List<ProfilePVI> items) : base(items.OrderBy(p => p.Station).ToList()) { }
    }

    /// <summary>Whether a profile is drawn in a profile view.</summary>
    public sealed partial class ProfileOverride
    {
        internal ProfileOverride(ObjectId profileId, bool draw)
        {
            ProfileId = profileId;
            Draw = draw;
        }
        public ObjectId ProfileId { get; }
        public bool Draw { get; set; }
        public string ProfileName => CivilHost.Get<Profile>(ProfileId)?.Name ?? "";
    }

    public sealed partial class ProfileOverrideCollection : ItemCollection<ProfileOverride>
    {
        internal ProfileOverrideCollection(List<ProfileOverride> items) : base(items) { }
    }

    /// <summary>
    /// A profile view: a grid whose lower left corner (Location) is at StationStart and ElevationMin; X runs with
    /// the station, Y with the elevation times the style's vertical exaggeration.
    /// </summary>
    public partial class ProfileView : Entity
    {
        internal readonly List<ProfileOverride> overrides = new List<ProfileOverride>();
        internal readonly List<ProfileViewBandItem> bottomBands = new List<ProfileViewBandItem>();
        internal readonly List<ProfileViewBandItem> topBands = new List<ProfileViewBandItem>();
        private double elevationMin, elevationMax;
        internal bool matchIncrement;

        public ObjectId AlignmentId { get; internal set; }
        public Point3d Location { get; set; }
        public double StationStart { get; internal set; }
        public double StationEnd { get; internal set; }
        public ElevationRangeType ElevationRangeMode { get; set; } = ElevationRangeType.Automatic;

        public double ElevationMin
        {
            get => ElevationRangeMode == ElevationRangeType.Automatic ? AutomaticRange().Item1 : elevationMin;
            set => elevationMin = value;
        }

        public double ElevationMax
        {
            get => ElevationRangeMode == ElevationRangeType.Automatic ? AutomaticRange().Item2 : elevationMax;
            set => elevationMax = value;
        }

        /// <summary>The lowest and highest elevation of the alignment's profiles within the view's stations.</summary>
        private Tuple<double, double> AutomaticRange()
        {
            var elevations = CivilHost.All<Profile>(Database).Where(p => p.AlignmentId == AlignmentId)
                .SelectMany(p => p.pvis).Where(v => v.Station >= StationStart - 1e-9 && v.Station <= StationEnd + 1e-9)
                .Select(v => v.Elevation).ToList();
            if (elevations.Count == 0) return Tuple.Create(elevationMin, elevationMax);
            return Tuple.Create(Math.Floor(elevations.Min()), Math.Ceiling(elevations.Max()));
        }

        private double Exaggeration
        {
            get
            {
                var style = CivilHost.Get<ProfileViewStyle>(StyleId);
                return style == null || style.GraphStyle.VerticalExaggeration == 0 ? 1 : style.GraphStyle.VerticalExaggeration;
            }
        }

        public ProfileOverrideCollection GraphOverrides
        {
            get
            {
                // every profile of the alignment has an override; a profile new to the view is drawn
                foreach (var p in CivilHost.All<Profile>(Database).Where(p => p.AlignmentId == AlignmentId))
                    if (!overrides.Any(o => o.ProfileId == p.ObjectId)) overrides.Add(new ProfileOverride(p.ObjectId, true));
                return new ProfileOverrideCollection(overrides);
            }
        }

        public ProfileViewBandSet Bands => new ProfileViewBandSet(this);

        public static ObjectId Create(ObjectId alignmentId, Point3d insertionPoint)
        {
            var alignment = CivilHost.Get<Alignment>(alignmentId);
            var view = new ProfileView
            {
                Name = alignment.Name, AlignmentId = alignmentId, Location = insertionPoint,
                StationStart = alignment.StartingStation, StationEnd = alignment.EndingStation
            };
            var style = CivilHost.All<ProfileViewStyle>(alignmentId.Database).FirstOrDefault();
            if (style != null) view.StyleId = style.ObjectId;
            return CivilHost.Add(alignmentId.Database, view);
        }

        /// <summary>The start of the view's base line: its lower left corner.</summary>
        public Point3d StartPoint => Location;

        /// <summary>Drawing units per station (X) and per elevation (Y, the vertical exaggeration).</summary>
        public Vector2d ViewScale => new Vector2d(1, Exaggeration);

        public bool FindXYAtStationAndElevation(double station, double elevation, ref double x, ref double y)
        {
            x = Location.X + (station - StationStart);
            y = Location.Y + (elevation - ElevationMin) * Exaggeration;
            return InGraph(station, elevation);
        }

        public bool FindStationAndElevationAtXY(double x, double y, ref double station, ref double elevation)
        {
            double s = StationStart + (x - Location.X);
            double e = ElevationMin + (y - Location.Y) / Exaggeration;
            if (!InGraph(s, e)) return false;
            station = s;
            elevation = e;
            return true;
        }

        /// <summary>Whether a station and elevation lie within the view's graph.</summary>
        private bool InGraph(double station, double elevation) =>
            station >= StationStart - 1e-9 && station <= StationEnd + 1e-9 && elevation >= ElevationMin - 1e-9 && elevation <= ElevationMax + 1e-9;

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("alignment", CivilHost.Ref(AlignmentId));
            e.SetAttributeValue("x", CivilHost.D(Location.X));
            e.SetAttributeValue("y", CivilHost.D(Location.Y));
            e.SetAttributeValue("stationStart", CivilHost.D(StationStart));
            e.SetAttributeValue("stationEnd", CivilHost.D(StationEnd));
            e.SetAttributeValue("elevationRange", ElevationRangeMode);
            e.SetAttributeValue("elevationMin", CivilHost.D(elevationMin));
            e.SetAttributeValue("elevationMax", CivilHost.D(elevationMax));
            foreach (var o in overrides) e.Add(new XElement("GraphOverride", new XAttribute("profile", CivilHost.Ref(o.ProfileId) ?? ""), new XAttribute("draw", o.Draw)));
            foreach (var b in bottomBands) e.Add(b.ToXml("BottomBand"));
            foreach (var b in topBands) e.Add(b.ToXml("TopBand"));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            AlignmentId = CivilHost.Resolve(Database, e, "alignment");
            Location = new Point3d(CivilHost.Num(e, "x"), CivilHost.Num(e, "y"), 0);
            StationStart = CivilHost.Num(e, "stationStart");
            StationEnd = CivilHost.Num(e, "stationEnd");
            ElevationRangeMode = (ElevationRangeType)Enum.Parse(typeof(ElevationRangeType), (string)e.Attribute("elevationRange") ?? "Automatic");
            elevationMin = CivilHost.Num(e, "elevationMin");
            elevationMax = CivilHost.Num(e, "elevationMax");
            overrides.Clear();
            overrides.AddRange(e.Elements("GraphOverride").Select(x => new ProfileOverride(CivilHost.Resolve(Database, x, "profile"), (string)x.Attribute("draw") != "false")));
            bottomBands.Clear();
            bottomBands.AddRange(e.Elements("BottomBand").Select(x => ProfileViewBandItem.FromXml(Database, x)));
            topBands.Clear();
            topBands.AddRange(e.Elements("TopBand").Select(x => ProfileViewBandItem.FromXml(Database, x)));
        }
    }

    public enum ElevationRangeType { Automatic, UserSpecified }

    /// <summary>The bands of a profile view.</summary>
    public sealed partial class ProfileViewBandSet
    {
        private readonly ProfileView view;
        internal ProfileViewBandSet(ProfileView view) { this.view = view; }

        public ProfileViewBandItemCollection GetBottomBandItems() => new ProfileViewBandItemCollection(view, view.bottomBands);
        public ProfileViewBandItemCollection GetTopBandItems() => new ProfileViewBandItemCollection(view, view.topBands);

        public void SetBottomBandItems(ProfileViewBandItemCollection items) => Replace(view.bottomBands, items);
        public void SetTopBandItems(ProfileViewBandItemCollection items) => Replace(view.topBands, items);

        private static void Replace(List<ProfileViewBandItem> bands, ProfileViewBandItemCollection items)
        {
            var copy = items.ToList();
            bands.Clear();
            bands.AddRange(copy);
        }

        public bool MatchIncrementToGridIntervals
        {
            get => view.matchIncrement;
            set => view.matchIncrement = value;
        }
    }

    /// <summary>One band under or over a profile view.</summary>
    public sealed partial class ProfileViewBandItem
    {
        internal ProfileViewBandItem() { }

        public ObjectId BandStyleId { get; internal set; }
        public ObjectId DataSourceId { get; set; }
        public ObjectId Profile1Id { get; set; }
        public ObjectId Profile2Id { get; set; }
        public double Gap { get; set; }
        public bool LabelAtStartStation { get; set; }
        public bool LabelAtEndStation { get; set; }
        public double MajorInterval { get; set; }
        public double MinorInterval { get; set; }
        public bool ShowLabels { get; set; } = true;
        public bool StaggerLabel { get; set; }
        private bool[] verticalOptions = new bool[0], horizontalOptions = new bool[0];
        public bool[] GetVerticalGeometryPointsOptions() => (bool[])verticalOptions.Clone();
        public void SetVerticalGeometryPointsOptions(bool[] options) => verticalOptions = (bool[])options.Clone();
        public bool[] GetHorizontalGeometryPointsOptions() => (bool[])horizontalOptions.Clone();
        public void SetHorizontalGeometryPointsOptions(bool[] options) => horizontalOptions = (bool[])options.Clone();
        public double StaggerLineHeight { get; set; }
        public bool Weeding { get; set; }

        internal XElement ToXml(string name) => new XElement(name,
            new XAttribute("style", CivilHost.Ref(BandStyleId) ?? ""), new XAttribute("source", CivilHost.Ref(DataSourceId) ?? ""),
            new XAttribute("profile1", CivilHost.Ref(Profile1Id) ?? ""), new XAttribute("profile2", CivilHost.Ref(Profile2Id) ?? ""),
            new XAttribute("gap", CivilHost.D(Gap)), new XAttribute("labelStart", LabelAtStartStation), new XAttribute("labelEnd", LabelAtEndStation),
            new XAttribute("major", CivilHost.D(MajorInterval)), new XAttribute("minor", CivilHost.D(MinorInterval)),
            new XAttribute("showLabels", ShowLabels), new XAttribute("weeding", Weeding));

        internal static ProfileViewBandItem FromXml(Database db, XElement x) => new ProfileViewBandItem
        {
            BandStyleId = CivilHost.Resolve(db, x, "style"), DataSourceId = CivilHost.Resolve(db, x, "source"),
            Profile1Id = CivilHost.Resolve(db, x, "profile1"), Profile2Id = CivilHost.Resolve(db, x, "profile2"),
            Gap = CivilHost.Num(x, "gap"), LabelAtStartStation = (string)x.Attribute("labelStart") == "true",
            LabelAtEndStation = (string)x.Attribute("labelEnd") == "true", MajorInterval = CivilHost.Num(x, "major"),
            MinorInterval = CivilHost.Num(x, "minor"), ShowLabels = (string)x.Attribute("showLabels") != "false",
            Weeding = (string)x.Attribute("weeding") == "true"
        };
    }

    /// <summary>The bands on one side of a profile view; adding a band adds it to the view.</summary>
    public sealed partial class ProfileViewBandItemCollection : IEnumerable<ProfileViewBandItem>
    {
        private readonly List<ProfileViewBandItem> items;

        internal ProfileViewBandItemCollection(ProfileView view, List<ProfileViewBandItem> items) { this.items = items; }

        public ProfileViewBandItemCollection(ObjectId profileViewId, BandLocationType location)
        {
            var view = CivilHost.Get<ProfileView>(profileViewId);
            items = location == BandLocationType.Bottom ? view.bottomBands : view.topBands;
        }

        public int Count => items.Count;
        public ProfileViewBandItem this[int index] => items[index];

        public void Add(ObjectId bandStyleId) => items.Add(new ProfileViewBandItem { BandStyleId = bandStyleId });

        public IEnumerator<ProfileViewBandItem> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
