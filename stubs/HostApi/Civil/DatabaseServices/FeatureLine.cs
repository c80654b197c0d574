// Stand-in of the CAD host's managed API (civil feature lines: 3D points, site, style): only the members the plug-in calls.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices.Styles;

namespace Autodesk.Civil
{
    public enum FeatureLinePointType { AllPoints }
}

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>A feature line: 3D points in drawing order, optionally in a site.</summary>
    public partial class FeatureLine : Entity
    {
        internal readonly List<double[]> points = new List<double[]>();

        public ObjectId SiteId { get; internal set; }

        public static ObjectId Create(string featureLineName, ObjectId curveId) => Create(featureLineName, curveId, ObjectId.Null);

        /// <summary>A feature line through the vertices of a curve (a closed curve ends on its first point), in the site when one is given.</summary>
        public static ObjectId Create(string featureLineName, ObjectId curveId, ObjectId siteId)
        {
            var curve = CivilHost.Get<DBObject>(curveId);
            var line = new FeatureLine { Name = featureLineName, SiteId = siteId };
            var pts = CivilHost.CurvePoints(curve);
            if ((curve as Curve)?.Closed == true && pts.Count > 2) pts.Add((double[])pts[0].Clone());
            line.points.AddRange(pts);
            var style = CivilHost.All<FeatureLineStyle>(curveId.Database).FirstOrDefault();
            if (style != null) line.StyleId = style.ObjectId;
            return CivilHost.Add(curveId.Database, line);
        }

        public Point3dCollection GetPoints(FeatureLinePointType pointType)
        {
            var c = new Point3dCollection();
            foreach (var p in points) c.Add(new Point3d(p[0], p[1], p[2]));
            return c;
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("site", CivilHost.Ref(SiteId));
            foreach (var p in points) e.Add(CivilHost.P(p));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            SiteId = CivilHost.Resolve(Database, e, "site");
            points.Clear();
            points.AddRange(e.Elements("P").Select(CivilHost.ReadP));
        }
    }
}
