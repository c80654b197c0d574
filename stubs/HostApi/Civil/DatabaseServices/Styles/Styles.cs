// Stand-in of the CAD host's managed API (civil styles and their collections): only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Civil.DatabaseServices.Styles
{
    /// <summary>A style: a named object of the drawing; label styles may have child styles.</summary>
    public abstract partial class StyleBase : DBObject
    {
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";

        /// <summary>for the stand-in: the collection the style belongs to where one style type serves several.</summary>
        internal string Collection { get; set; } = "";

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("name", Name);
            if (!string.IsNullOrEmpty(Description)) e.SetAttributeValue("description", Description);
            if (!string.IsNullOrEmpty(Collection)) e.SetAttributeValue("collection", Collection);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Name = (string)e.Attribute("name") ?? "";
            Description = (string)e.Attribute("description") ?? "";
            Collection = (string)e.Attribute("collection") ?? "";
        }
    }

    public partial class SurfaceStyle : StyleBase { }
    public partial class AlignmentStyle : StyleBase { }
    public partial class ProfileStyle : StyleBase { }
    public partial class ProfileViewStyle : StyleBase { }
    public partial class SectionStyle : StyleBase { }
    public partial class FeatureLineStyle : StyleBase { }
    public partial class MarkerStyle : StyleBase { }
    public partial class PipeStyle : StyleBase { }
    public partial class StructureStyle : StyleBase { }
    public partial class ProfileLabelSetStyle : StyleBase { }

    /// <summary>A label style; child styles name their parent.</summary>
    public partial class LabelStyle : StyleBase
    {
        public ObjectId ParentLabelStyleId { get; internal set; }

        private List<ObjectId> Children =>
            CivilHost.All<LabelStyle>(Database).Where(s => s.ParentLabelStyleId == ObjectId).Select(s => s.ObjectId).ToList();

        public int ChildrenCount => Children.Count;

        public ObjectId this[int index] => Children[index];

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("parent", CivilHost.Ref(ParentLabelStyleId));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            ParentLabelStyleId = CivilHost.Resolve(Database, e, "parent");
        }
    }

    /// <summary>The styles of one kind in a drawing, by id.</summary>
    public partial class StyleCollectionBase : IEnumerable<ObjectId>
    {
        internal readonly Database database;
        private readonly Func<StyleBase, bool> member;

        internal StyleCollectionBase(Database database, Func<StyleBase, bool> member)
        {
            this.database = database;
            this.member = member;
        }

        private List<StyleBase> Styles => CivilHost.All<StyleBase>(database).Where(member).ToList();

        public int Count => Styles.Count;

        public ObjectId this[int index] => Styles[index].ObjectId;

        public ObjectId this[string name] =>
            Styles.FirstOrDefault(s => s.Name == name)?.ObjectId ?? throw new ArgumentException("No style named " + name);

        public bool Contains(string name) => Styles.Any(s => s.Name == name);

        public IEnumerator<ObjectId> GetEnumerator() => Styles.Select(s => s.ObjectId).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal static StyleCollectionBase Of<T>(Database db) where T : StyleBase => new StyleCollectionBase(db, s => s is T);
    }

    public partial class LabelStyleCollection : StyleCollectionBase
    {
        internal LabelStyleCollection(Database db, string collection)
            : base(db, s => s is LabelStyle l && l.Collection == collection && l.ParentLabelStyleId.IsNull) { }
    }

    public sealed partial class StylesRoot
    {
        private readonly Database db;
        internal StylesRoot(Database db) { this.db = db; }

        public StyleCollectionBase SurfaceStyles => StyleCollectionBase.Of<SurfaceStyle>(db);
        public StyleCollectionBase AlignmentStyles => StyleCollectionBase.Of<AlignmentStyle>(db);
        public StyleCollectionBase ProfileStyles => StyleCollectionBase.Of<ProfileStyle>(db);
        public StyleCollectionBase SectionStyles => StyleCollectionBase.Of<SectionStyle>(db);
        public StyleCollectionBase FeatureLineStyles => StyleCollectionBase.Of<FeatureLineStyle>(db);
        public StyleCollectionBase MarkerStyles => StyleCollectionBase.Of<MarkerStyle>(db);
        public StyleCollectionBase PipeStyles => StyleCollectionBase.Of<PipeStyle>(db);
        public StyleCollectionBase StructureStyles => StyleCollectionBase.Of<StructureStyle>(db);
        public LabelStylesRoot LabelStyles => new LabelStylesRoot(db);
        public LabelSetStylesRoot LabelSetStyles => new LabelSetStylesRoot(db);
    }

    public sealed partial class LabelStylesRoot
    {
        private readonly Database db;
        internal LabelStylesRoot(Database db) { this.db = db; }
        public SurfaceLabelStylesRoot SurfaceLabelStyles => new SurfaceLabelStylesRoot(db);
        public LabelStyleCollection GeneralMarkerLabelStyles => new LabelStyleCollection(db, "GeneralMarker");
    }

    public sealed partial class SurfaceLabelStylesRoot
    {
        private readonly Database db;
        internal SurfaceLabelStylesRoot(Database db) { this.db = db; }
        public LabelStyleCollection ContourLabelStyles => new LabelStyleCollection(db, "SurfaceContour");
        public LabelStyleCollection SpotElevationLabelStyles => new LabelStyleCollection(db, "SurfaceSpotElevation");
        public LabelStyleCollection SlopeLabelStyles => new LabelStyleCollection(db, "SurfaceSlope");
    }

    public sealed partial class LabelSetStylesRoot
    {
        private readonly Database db;
        internal LabelSetStylesRoot(Database db) { this.db = db; }
        public StyleCollectionBase ProfileLabelSetStyles => StyleCollectionBase.Of<ProfileLabelSetStyle>(db);
    }
}

namespace Autodesk.Civil.DatabaseServices.Styles
{
    // in the order of the numbers the plug-in passes for each component (2 is the border)
    public enum SurfaceDisplayStyleType { Points, Triangles, Boundary, MajorContour, MinorContour, UserContours, Grid, Directions, Elevations, Slopes, SlopeArrows, Watersheds }
}
