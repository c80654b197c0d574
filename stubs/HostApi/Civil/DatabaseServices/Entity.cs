// Stand-in of the CAD host's managed API (civil entities: name, description, style, data references): only the members the plug-in calls.
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>A civil object in the drawing: named, described, drawn with a style found by handle.</summary>
    public abstract partial class Entity : Autodesk.AutoCAD.DatabaseServices.Entity
    {
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public ObjectId StyleId { get; set; }

        /// <summary>Data references come in by data shortcut; the stand-in's drawings hold their own objects.</summary>
        public bool IsReferenceObject { get; internal set; }

        /// <summary>for the stand-in: the drawing a data reference comes from.</summary>
        internal string SourceDrawing { get; set; } = "";

        /// <summary>Where a data reference comes from.</summary>
        public DataReferenceInfo GetReferenceInfo() => new DataReferenceInfo(SourceDrawing);

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("name", Name);
            if (!string.IsNullOrEmpty(Description)) e.SetAttributeValue("description", Description);
            e.SetAttributeValue("style", CivilHost.Ref(StyleId));
            if (IsReferenceObject) e.SetAttributeValue("reference", "true");
            if (!string.IsNullOrEmpty(SourceDrawing)) e.SetAttributeValue("sourceDrawing", SourceDrawing);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Name = (string)e.Attribute("name") ?? "";
            Description = (string)e.Attribute("description") ?? "";
            StyleId = CivilHost.Resolve(Database, e, "style");
            IsReferenceObject = (string)e.Attribute("reference") == "true";
            SourceDrawing = (string)e.Attribute("sourceDrawing") ?? "";
        }
    }

    public sealed partial class DataReferenceInfo
    {
        internal DataReferenceInfo(string sourceDrawing) { SourceDrawing = sourceDrawing; }
        public string SourceDrawing { get; }
    }
}
