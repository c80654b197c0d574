// Stand-in of the CAD host's managed API (the drawing database: objects by id and handle): only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An in-memory drawing: every object keyed by its handle.</summary>
    public sealed partial class Database : IDisposable
    {
        private readonly SortedDictionary<long, DBObject> objects = new SortedDictionary<long, DBObject>();
        private long nextHandle = 1;

        public Database() : this(true, true) { }

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            if (buildDefaultDrawing) EnsureDefaults();
        }

        public TransactionManager TransactionManager { get; }

        public string Filename { get; set; } = "";

        // for the stand-in: every object of the drawing, erased ones included
        public IEnumerable<DBObject> Objects => objects.Values.ToList();

        // for the stand-in: gives the object its id and handle and makes it part of this drawing
        public ObjectId AddObject(DBObject obj)
        {
            if (obj.Database == this && !obj.ObjectId.IsNull) return obj.ObjectId;
            var handle = nextHandle++;
            Attach(obj, handle);
            TransactionManager.TopTransaction?.NoteAdded(obj);
            obj.OnAdded();
            return obj.ObjectId;
        }

        internal void Attach(DBObject obj, long handle)
        {
            obj.Database = this;
            obj.ObjectId = new ObjectId(this, handle);
            objects[handle] = obj;
            if (handle >= nextHandle) nextHandle = handle + 1;
        }

        internal void Detach(DBObject obj)
        {
            objects.Remove(obj.ObjectId.Handle.Value);
        }

        // for the stand-in
        public DBObject GetObjectInternal(ObjectId id)
        {
            if (id.Database != this) return null;
            objects.TryGetValue(id.Handle.Value, out var obj);
            return obj;
        }

        // for the stand-in
        public ObjectId GetObjectIdByHandle(string hex)
        {
            if (string.IsNullOrEmpty(hex)) return ObjectId.Null;
            var value = Convert.ToInt64(hex, 16);
            return objects.ContainsKey(value) ? new ObjectId(this, value) : ObjectId.Null;
        }

        internal T Find<T>() where T : DBObject => objects.Values.OfType<T>().FirstOrDefault(o => !o.IsErased);

        /// <summary>Creates what every drawing has when it is missing.</summary>
        internal void EnsureDefaults()
        {
            if (NamedObjectsDictionaryId.IsNull) AddObject(new DBDictionary { IsNamedObjectsDictionary = true });
            EnsureRecord<BlockTable, BlockTableRecord>(BlockTableRecord.ModelSpace);
            EnsureRecord<BlockTable, BlockTableRecord>(BlockTableRecord.PaperSpace);
            EnsureRecord<LinetypeTable, LinetypeTableRecord>("ByBlock");
            EnsureRecord<LinetypeTable, LinetypeTableRecord>("ByLayer");
            EnsureRecord<LinetypeTable, LinetypeTableRecord>("Continuous");
            EnsureRecord<LayerTable, LayerTableRecord>("0");
            EnsureRecord<RegAppTable, RegAppTableRecord>("ACAD");
            EnsureRecord<TextStyleTable, TextStyleTableRecord>("Standard");
            EnsureRecord<DimStyleTable, DimStyleTableRecord>("Standard");
            EnsureStyle<MLeaderStyle>("ACAD_MLEADERSTYLE");
            EnsureStyle<TableStyle>("ACAD_TABLESTYLE");
        }

        /// <summary>A named-objects dictionary entry holding the styles of one kind, with a "Standard" style.</summary>
        private ObjectId EnsureStyle<T>(string dictionaryName) where T : DBObject, new()
        {
            var nod = (DBDictionary)GetObjectInternal(NamedObjectsDictionaryId);
            if (!nod.Contains(dictionaryName)) nod.SetAt(dictionaryName, new DBDictionary());
            var dict = (DBDictionary)GetObjectInternal(nod.GetAt(dictionaryName));
            if (dict.Count == 0) dict.SetAt("Standard", new T());
            return dict.ObjectId;
        }

        private ObjectId StyleDictionaryId(string dictionaryName)
        {
            var nod = (DBDictionary)GetObjectInternal(NamedObjectsDictionaryId);
            return nod != null && nod.Contains(dictionaryName) ? nod.GetAt(dictionaryName) : ObjectId.Null;
        }

        public ObjectId MLeaderStyleDictionaryId => StyleDictionaryId("ACAD_MLEADERSTYLE");
        public ObjectId TableStyleDictionaryId => StyleDictionaryId("ACAD_TABLESTYLE");
        public ObjectId DimStyleTableId => Find<DimStyleTable>()?.ObjectId ?? ObjectId.Null;

        private void EnsureRecord<TTable, TRecord>(string name) where TTable : SymbolTable, new() where TRecord : SymbolTableRecord, new()
        {
            var table = Find<TTable>();
            if (table == null) AddObject(table = new TTable());
            if (!table.Has(name)) table.Add(new TRecord { Name = name });
        }

        public ObjectId NamedObjectsDictionaryId => Find<DBDictionary>(d => d.IsNamedObjectsDictionary);
        public ObjectId BlockTableId => Find<BlockTable>()?.ObjectId ?? ObjectId.Null;
        public ObjectId LayerTableId => Find<LayerTable>()?.ObjectId ?? ObjectId.Null;
        public ObjectId RegAppTableId => Find<RegAppTable>()?.ObjectId ?? ObjectId.Null;
        public ObjectId LinetypeTableId => Find<LinetypeTable>()?.ObjectId ?? ObjectId.Null;
        public ObjectId TextStyleTableId => Find<TextStyleTable>()?.ObjectId ?? ObjectId.Null;

        private ObjectId Find<T>(Func<T, bool> where) where T : DBObject =>
            objects.Values.OfType<T>().FirstOrDefault(o => !o.IsErased && where(o))?.ObjectId ?? ObjectId.Null;

        internal ObjectId ModelSpaceId
        {
            get
            {
                var bt = Find<BlockTable>();
                return bt != null && bt.Has(BlockTableRecord.ModelSpace) ? bt[BlockTableRecord.ModelSpace] : ObjectId.Null;
            }
        }

        public void Dispose() { }
    }
}
