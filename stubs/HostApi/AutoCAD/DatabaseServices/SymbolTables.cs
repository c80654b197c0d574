// Stand-in of the CAD host's managed API (symbol tables: blocks, layers, linetypes, text styles, registered applications): only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A table of named records; its records are the objects it owns.</summary>
    public abstract partial class SymbolTable : DBObject, IEnumerable
    {
        internal IEnumerable<SymbolTableRecord> Records =>
            Database == null ? Enumerable.Empty<SymbolTableRecord>() :
            Database.Objects.OfType<SymbolTableRecord>().Where(r => !r.IsErased && r.OwnerId == ObjectId);

        private SymbolTableRecord Record(string key) =>
            Records.FirstOrDefault(r => string.Equals(r.Name, key, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Has skips erased records in this stub, unlike the host, whose Has also finds an erased
        /// record of that name.
        /// </summary>
        public bool Has(string key) => Record(key) != null;

        public ObjectId this[string key]
        {
            get
            {
                var r = Record(key);
                if (r == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.KeyNotFound);
                return r.ObjectId;
            }
        }

        /// <summary>
        /// Add takes a name that is already in the table here, unlike the host, which refuses a
        /// duplicate record name with an exception.
        /// </summary>
        public ObjectId Add(SymbolTableRecord value)
        {
            Database.AddObject(value);
            value.OwnerId = ObjectId;
            return value.ObjectId;
        }

        public SymbolTableEnumerator GetEnumerator() => new SymbolTableEnumerator(Records.Select(r => r.ObjectId).ToArray());

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract partial class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = "";

        internal abstract ObjectId DefaultTableId(Database db);

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("name", Name);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Name = (string)e.Attribute("name") ?? "";
        }
    }

    public sealed partial class BlockTable : SymbolTable { }

    /// <summary>A block; its entities are those it owns.</summary>
    public sealed partial class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        internal override ObjectId DefaultTableId(Database db) => db.BlockTableId;

        internal IEnumerable<Entity> Entities =>
            Database == null ? Enumerable.Empty<Entity>() :
            Database.Objects.OfType<Entity>().Where(r => !r.IsErased && r.OwnerId == ObjectId);

        public ObjectId AppendEntity(Entity entity)
        {
            Database.AddObject(entity);
            entity.OwnerId = ObjectId;
            return entity.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator() => Entities.Select(r => r.ObjectId).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool IsLayout => Name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase) || Name.Equals(ModelSpace, StringComparison.OrdinalIgnoreCase);
    }

    public sealed partial class LayerTable : SymbolTable { }

    public sealed partial class LayerTableRecord : SymbolTableRecord
    {
        internal override ObjectId DefaultTableId(Database db) => db.LayerTableId;

        public string Description { get; set; } = "";
        public Autodesk.AutoCAD.Colors.Color Color { get; set; } = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 7);
        public ObjectId LinetypeObjectId { get; set; }
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;
        public Autodesk.AutoCAD.Colors.Transparency Transparency { get; set; }
        public bool IsOff { get; set; }
        public bool IsFrozen { get; set; }
        public bool IsLocked { get; set; }
        public bool IsPlottable { get; set; } = true;

        internal override void OnAdded()
        {
            base.OnAdded();
            if (LinetypeObjectId.IsNull && Database.GetObjectInternal(Database.LinetypeTableId) is LinetypeTable lt && lt.Has("Continuous"))
                LinetypeObjectId = lt["Continuous"];
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("description", Description);
            e.SetAttributeValue("color", Color.ToXml());
            if (!LinetypeObjectId.IsNull) e.SetAttributeValue("linetype", LinetypeObjectId.Handle.ToString());
            e.SetAttributeValue("lineWeight", LineWeight);
            e.SetAttributeValue("transparency", Transparency.Alpha);
            e.SetAttributeValue("off", IsOff);
            e.SetAttributeValue("frozen", IsFrozen);
            e.SetAttributeValue("locked", IsLocked);
            e.SetAttributeValue("plottable", IsPlottable);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Description = (string)e.Attribute("description") ?? "";
            Color = e.Attribute("color") == null ? Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 7) : Autodesk.AutoCAD.Colors.Color.FromXml((string)e.Attribute("color"));
            LinetypeObjectId = Ref(e, "linetype");
            LineWeight = e.Attribute("lineWeight") == null ? LineWeight.ByLineWeightDefault : (LineWeight)Enum.Parse(typeof(LineWeight), (string)e.Attribute("lineWeight"));
            Transparency = new Autodesk.AutoCAD.Colors.Transparency((byte?)(int?)e.Attribute("transparency") ?? 0);
            IsOff = (bool?)e.Attribute("off") ?? false;
            IsFrozen = (bool?)e.Attribute("frozen") ?? false;
            IsLocked = (bool?)e.Attribute("locked") ?? false;
            IsPlottable = (bool?)e.Attribute("plottable") ?? true;
        }
    }

    public sealed partial class LinetypeTable : SymbolTable { }

    public sealed partial class LinetypeTableRecord : SymbolTableRecord
    {
        internal override ObjectId DefaultTableId(Database db) => db.LinetypeTableId;
    }

    public sealed partial class TextStyleTable : SymbolTable { }

    public sealed partial class TextStyleTableRecord : SymbolTableRecord
    {
        internal override ObjectId DefaultTableId(Database db) => db.TextStyleTableId;

        public bool IsShapeFile { get; set; }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (IsShapeFile) e.SetAttributeValue("shapeFile", true);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            IsShapeFile = (bool?)e.Attribute("shapeFile") ?? false;
        }
    }

    public sealed partial class RegAppTable : SymbolTable { }

    public sealed partial class RegAppTableRecord : SymbolTableRecord
    {
        internal override ObjectId DefaultTableId(Database db) => db.RegAppTableId;
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class DimStyleTable : SymbolTable { }

    public sealed partial class DimStyleTableRecord : SymbolTableRecord
    {
        internal override ObjectId DefaultTableId(Database db) => db.DimStyleTableId;
    }

    /// <summary>A view: what the editor shows.</summary>
    public sealed partial class ViewTableRecord : SymbolTableRecord
    {
        internal override ObjectId DefaultTableId(Database db) => ObjectId.Null;

        public Point2d CenterPoint { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public Vector3d ViewDirection { get; set; } = new Vector3d(0, 0, 1);
        public Point3d Target { get; set; }
        public double ViewTwist { get; set; }
    }
}
