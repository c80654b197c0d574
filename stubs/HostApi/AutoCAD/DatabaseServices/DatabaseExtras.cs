// Stand-in of the CAD host's managed API (the drawing database: header values, files, cloning, xrefs): only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database
    {
        public event DatabaseIOEventHandler BeginSave;
        public event DatabaseIOEventHandler SaveComplete;

        internal void RaiseBeginSave(string fileName) => BeginSave?.Invoke(this, new DatabaseIOEventArgs(fileName));
        internal void RaiseSaveComplete(string fileName) => SaveComplete?.Invoke(this, new DatabaseIOEventArgs(fileName));

        public UnitsValue Insunits { get; set; } = UnitsValue.Undefined;
        public bool TileMode { get; set; } = true;
        public AnnotationScale Cannoscale { get; set; } = new AnnotationScale { Name = "1:1", PaperUnits = 1, DrawingUnits = 1 };
        public ObjectId CurrentSpaceId => TileMode ? ModelSpaceId : PaperSpaceId;

        internal ObjectId PaperSpaceId
        {
            get
            {
                var bt = Find<BlockTable>();
                return bt != null && bt.Has(BlockTableRecord.PaperSpace) ? bt[BlockTableRecord.PaperSpace] : ObjectId.Null;
            }
        }

        public Point3d Extmin => SpaceExtents(ModelSpaceId).MinPoint;
        public Point3d Extmax => SpaceExtents(ModelSpaceId).MaxPoint;
        public Point3d Pextmin => SpaceExtents(PaperSpaceId).MinPoint;
        public Point3d Pextmax => SpaceExtents(PaperSpaceId).MaxPoint;

        private Extents3d SpaceExtents(ObjectId spaceId)
        {
            var ext = new Extents3d();
            var any = false;
            foreach (var e in Objects.OfType<Entity>().Where(x => !x.IsErased && x.OwnerId == spaceId))
            {
                var b = e.Bounds;
                if (b == null) continue;
                if (!any) ext = b.Value; else ext.AddExtents(b.Value);
                any = true;
            }
            return ext;
        }

        public void DisableUndoRecording(bool disable) { }

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            var id = new ObjectId(this, objHandle.Value);
            if (GetObjectInternal(id) == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.UnknownHandle);
            return id;
        }

        /// <summary>Reads a drawing file into this (empty) database.</summary>
        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password)
        {
            Drawing.DrawingXml.Load(XDocument.Load(fileName), this);
            Filename = Path.GetFullPath(fileName);
        }

        public void CloseInput(bool closeFile) { }

        public void SaveAs(string fileName, DwgVersion version) => Save(fileName);

        public DwgVersion[] GetSupportedSaveVersions() => new[] { DwgVersion.AC1032, DwgVersion.AC1027, DwgVersion.AC1024, DwgVersion.AC1021, DwgVersion.AC1015, DwgVersion.AC1014 };

        public DwgVersion[] GetSupportedDxfOutVersions() => GetSupportedSaveVersions();

        /// <summary>Writes the model space entities as a DXF file.</summary>
        public void DxfOut(string fileName, int precision, DwgVersion dwgVersion) => Drawing.DxfWriter.Write(this, fileName, precision);

        /// <summary>Copies the entities into the other drawing's model space, bringing their layers by name.</summary>
        public void Wblock(Database outputDatabase, ObjectIdCollection outObjIds, Point3d basePoint, DuplicateRecordCloning cloning)
        {
            var space = outputDatabase.ModelSpaceId;
            var move = Matrix3d.Displacement(Point3d.Origin - basePoint);
            foreach (ObjectId id in outObjIds)
            {
                if (!(GetObjectInternal(id) is Entity source)) continue;
                var copy = (Entity)Drawing.DrawingXml.Copy(source, outputDatabase, space);
                var layers = (LayerTable)outputDatabase.GetObjectInternal(outputDatabase.LayerTableId);
                if (!layers.Has(source.Layer) && GetObjectInternal(source.LayerId) is LayerTableRecord layer)
                    layers.Add(new LayerTableRecord { Name = layer.Name, Color = layer.Color });
                copy.Layer = source.Layer;
                if (basePoint != Point3d.Origin) copy.TransformBy(move);
            }
        }

        /// <summary>Copies the objects under the owner in this drawing; the mapping pairs each original with its copy.</summary>
        public void DeepCloneObjects(ObjectIdCollection objectIds, ObjectId owner, IdMapping idMap, bool deferXlation)
        {
            foreach (ObjectId id in objectIds)
            {
                var source = GetObjectInternal(id);
                if (source == null) continue;
                var copy = Drawing.DrawingXml.Copy(source, this, owner);
                idMap.Add(new IdPair(id, copy.ObjectId));
            }
        }

        public XrefGraph GetHostDwgXrefGraph(bool includeGhosts) => new XrefGraph(this);
    }

    public enum UnitsValue
    {
        Undefined = 0, Inches = 1, Feet = 2, Miles = 3, Millimeters = 4, Centimeters = 5, Meters = 6, Kilometers = 7,
        Microinches = 8, Mils = 9, Yards = 10, Angstroms = 11, Nanometers = 12, Microns = 13, Decimeters = 14,
        Dekameters = 15, Hectometers = 16, Gigameters = 17, Astronomical = 18, LightYears = 19, Parsecs = 20,
        USSurveyFeet = 21, USSurveyInch = 22, USSurveyYard = 23, USSurveyMile = 24
    }

    public enum DwgVersion
    {
        AC1014 = 23, AC1015 = 25, AC1018 = 26, AC1021 = 27, AC1024 = 29, AC1027 = 31, AC1032 = 33
    }

    public partial class DatabaseIOEventArgs : EventArgs
    {
        internal DatabaseIOEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    public delegate void DatabaseIOEventHandler(object sender, DatabaseIOEventArgs e);

    public partial class AnnotationScale
    {
        public string Name { get; set; }
        public double PaperUnits { get; set; }
        public double DrawingUnits { get; set; }
    }

    /// <summary>The host drawing's reference graph: the host alone (the stand-in attaches no references).</summary>
    public partial class XrefGraph
    {
        private readonly List<XrefGraphNode> nodes = new List<XrefGraphNode>();
        internal XrefGraph(Database host) { nodes.Add(new XrefGraphNode(host)); }
        public int NumNodes => nodes.Count;
        public XrefGraphNode GetXrefNode(int index) => nodes[index];
    }

    public partial class XrefGraphNode
    {
        private readonly List<XrefGraphNode> outgoing = new List<XrefGraphNode>();
        internal XrefGraphNode(Database database) { Database = database; }
        public Database Database { get; }
        public int NumOut => outgoing.Count;
        public XrefGraphNode Out(int index) => outgoing[index];
    }

    public partial class IdMapping
    {
        private readonly List<IdPair> pairs = new List<IdPair>();
        internal void Add(IdPair pair) => pairs.Add(pair);
        public IdPair this[ObjectId key] => pairs.First(p => p.Key == key);
    }

    public partial struct IdPair
    {
        internal IdPair(ObjectId key, ObjectId value) { Key = key; Value = value; }
        public ObjectId Key { get; }
        public ObjectId Value { get; }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database
    {
        /// <summary>The drawing's header values, as attributes of the file's root (for the stand-in).</summary>
        internal void WriteHeader(XElement root)
        {
            root.SetAttributeValue("insunits", Insunits);
            root.SetAttributeValue("tilemode", TileMode);
            root.SetAttributeValue("cannoscale", Cannoscale.Name);
            root.SetAttributeValue("cannoscalePaper", Cannoscale.PaperUnits);
            root.SetAttributeValue("cannoscaleDrawing", Cannoscale.DrawingUnits);
        }

        internal void ReadHeader(XElement root)
        {
            if (root.Attribute("insunits") != null) Insunits = (UnitsValue)Enum.Parse(typeof(UnitsValue), (string)root.Attribute("insunits"));
            if (root.Attribute("tilemode") != null) TileMode = (bool)root.Attribute("tilemode");
            if (root.Attribute("cannoscale") != null)
                Cannoscale = new AnnotationScale
                {
                    Name = (string)root.Attribute("cannoscale"),
                    PaperUnits = (double?)root.Attribute("cannoscalePaper") ?? 1,
                    DrawingUnits = (double?)root.Attribute("cannoscaleDrawing") ?? 1
                };
        }
    }
}
