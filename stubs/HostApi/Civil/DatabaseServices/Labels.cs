// Stand-in of the CAD host's managed API (civil labels: label base, surface spot elevation, slope and contour labels): only the members the plug-in calls.
using System;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Civil.DatabaseServices
{
    public enum SurfaceSlopeLabelType { OnePoint, TwoPoints }

    /// <summary>What every label has: its style, by name.</summary>
    public abstract partial class LabelBase : Entity
    {
        public string StyleName => CivilHost.Get<Styles.StyleBase>(StyleId)?.Name ?? "";
    }

    /// <summary>A label of a feature (here a surface), placed at a location.</summary>
    public abstract partial class Label : LabelBase
    {
        /// <summary>The labelled object.</summary>
        public ObjectId FeatureId { get; internal set; }

        internal static ObjectIdCollection LabelsOf<T>(ObjectId featureId) where T : Label
        {
            var ids = new ObjectIdCollection();
            foreach (var l in CivilHost.All<T>(featureId.Database).Where(l => l.FeatureId == featureId)) ids.Add(l.ObjectId);
            return ids;
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("feature", CivilHost.Ref(FeatureId));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            FeatureId = CivilHost.Resolve(Database, e, "feature");
        }
    }

    /// <summary>A spot elevation label: its anchor on the surface, its dragged text location and rotations.</summary>
    public partial class SurfaceElevationLabel : Label
    {
        public Point2d Location { get; set; }
        public Point3d LabelLocation { get; set; }
        public double RotationAngle { get; set; }
        public double AnchorMarkerRotationAngle { get; set; }
        public ObjectId AnchorMarkerStyleId { get; set; }

        public static ObjectIdCollection GetAvailableSurfaceElevationLabelIds(ObjectId surfaceId) => LabelsOf<SurfaceElevationLabel>(surfaceId);

        public static ObjectId Create(ObjectId surfaceId, Point2d location, ObjectId labelStyleId, ObjectId markerStyleId)
        {
            var surface = CivilHost.Get<Surface>(surfaceId);
            double z = surface.FindElevationAtXY(location.X, location.Y);
            var label = new SurfaceElevationLabel
            {
                FeatureId = surfaceId, Location = location, LabelLocation = new Point3d(location.X, location.Y, z),
                StyleId = labelStyleId, AnchorMarkerStyleId = markerStyleId
            };
            return CivilHost.Add(surfaceId.Database, label);
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("x", CivilHost.D(Location.X));
            e.SetAttributeValue("y", CivilHost.D(Location.Y));
            e.Add(new XElement("LabelLocation", CivilHost.P(LabelLocation.X, LabelLocation.Y, LabelLocation.Z)));
            e.SetAttributeValue("rotation", CivilHost.D(RotationAngle));
            e.SetAttributeValue("markerRotation", CivilHost.D(AnchorMarkerRotationAngle));
            e.SetAttributeValue("marker", CivilHost.Ref(AnchorMarkerStyleId));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Location = new Point2d(CivilHost.Num(e, "x"), CivilHost.Num(e, "y"));
            var p = e.Element("LabelLocation")?.Element("P");
            LabelLocation = p == null ? new Point3d(Location.X, Location.Y, 0) : new Point3d(CivilHost.Num(p, "x"), CivilHost.Num(p, "y"), CivilHost.Num(p, "z"));
            RotationAngle = CivilHost.Num(e, "rotation");
            AnchorMarkerRotationAngle = CivilHost.Num(e, "markerRotation");
            AnchorMarkerStyleId = CivilHost.Resolve(Database, e, "marker");
        }
    }

    /// <summary>A slope label at one point, or between two points.</summary>
    public partial class SurfaceSlopeLabel : Label
    {
        public Point2d Location { get; set; }
        public Point2d Location2 { get; set; }
        public SurfaceSlopeLabelType SlopeLabelType { get; internal set; }

        public static ObjectIdCollection GetAvailableSurfaceSlopeLabelIds(ObjectId surfaceId) => LabelsOf<SurfaceSlopeLabel>(surfaceId);

        public static ObjectId Create(ObjectId surfaceId, Point2d location, ObjectId styleId) =>
            CivilHost.Add(surfaceId.Database, new SurfaceSlopeLabel { FeatureId = surfaceId, Location = location, Location2 = location, StyleId = styleId, SlopeLabelType = SurfaceSlopeLabelType.OnePoint });

        public static ObjectId Create(ObjectId surfaceId, Point2d location1, Point2d location2, ObjectId styleId) =>
            CivilHost.Add(surfaceId.Database, new SurfaceSlopeLabel { FeatureId = surfaceId, Location = location1, Location2 = location2, StyleId = styleId, SlopeLabelType = SurfaceSlopeLabelType.TwoPoints });

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("type", SlopeLabelType);
            e.SetAttributeValue("x", CivilHost.D(Location.X));
            e.SetAttributeValue("y", CivilHost.D(Location.Y));
            e.SetAttributeValue("x2", CivilHost.D(Location2.X));
            e.SetAttributeValue("y2", CivilHost.D(Location2.Y));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            SlopeLabelType = (SurfaceSlopeLabelType)Enum.Parse(typeof(SurfaceSlopeLabelType), (string)e.Attribute("type") ?? "OnePoint");
            Location = new Point2d(CivilHost.Num(e, "x"), CivilHost.Num(e, "y"));
            Location2 = new Point2d(CivilHost.Num(e, "x2", Location.X), CivilHost.Num(e, "y2", Location.Y));
        }
    }

    /// <summary>Contour labels along a label line.</summary>
    public partial class SurfaceContourLabelGroup : Label
    {
        private double[][] points = new double[0][];

        public bool IsLabelLineVisible { get; set; }
        public bool IsMajorContourLabelVisible { get; set; } = true;
        public bool IsMinorContourLabelVisible { get; set; }
        public bool IsUserContourLabelVisible { get; set; }
        public ObjectId MajorContourLabelStyleId { get; set; }
        public ObjectId MinorContourLabelStyleId { get; set; }
        public ObjectId UserContourLabelStyleId { get; set; }

        public Point2dCollection LabelLinePoints
        {
            get
            {
                var c = new Point2dCollection();
                foreach (var p in points) c.Add(new Point2d(p[0], p[1]));
                return c;
            }
        }

        public static ObjectIdCollection GetAvailableLabelGroupIds(ObjectId surfaceId) => LabelsOf<SurfaceContourLabelGroup>(surfaceId);

        public static ObjectId Create(ObjectId surfaceId, Point2dCollection points, ObjectId majorStyleId, ObjectId minorStyleId, ObjectId userStyleId)
        {
            var group = new SurfaceContourLabelGroup
            {
                FeatureId = surfaceId, MajorContourLabelStyleId = majorStyleId, MinorContourLabelStyleId = minorStyleId, UserContourLabelStyleId = userStyleId,
                points = points.Cast<Point2d>().Select(p => new[] { p.X, p.Y, 0.0 }).ToArray()
            };
            return CivilHost.Add(surfaceId.Database, group);
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("lineVisible", IsLabelLineVisible);
            e.SetAttributeValue("majorVisible", IsMajorContourLabelVisible);
            e.SetAttributeValue("minorVisible", IsMinorContourLabelVisible);
            e.SetAttributeValue("userVisible", IsUserContourLabelVisible);
            e.SetAttributeValue("majorStyle", CivilHost.Ref(MajorContourLabelStyleId));
            e.SetAttributeValue("minorStyle", CivilHost.Ref(MinorContourLabelStyleId));
            e.SetAttributeValue("userStyle", CivilHost.Ref(UserContourLabelStyleId));
            foreach (var p in points) e.Add(CivilHost.P(p));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            IsLabelLineVisible = (string)e.Attribute("lineVisible") == "true";
            IsMajorContourLabelVisible = (string)e.Attribute("majorVisible") != "false";
            IsMinorContourLabelVisible = (string)e.Attribute("minorVisible") == "true";
            IsUserContourLabelVisible = (string)e.Attribute("userVisible") == "true";
            MajorContourLabelStyleId = CivilHost.Resolve(Database, e, "majorStyle");
            MinorContourLabelStyleId = CivilHost.Resolve(Database, e, "minorStyle");
            UserContourLabelStyleId = CivilHost.Resolve(Database, e, "userStyle");
            points = e.Elements("P").Select(CivilHost.ReadP).ToArray();
        }
    }
}
