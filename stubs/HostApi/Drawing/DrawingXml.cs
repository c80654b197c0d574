// Stand-in of the CAD host's managed API (the drawing file: a plain XML file, one element per object): for the stand-in only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database
    {
        // for the stand-in: reads a drawing file into a new database
        public static Database Load(string xmlPath)
        {
            var db = Drawing.DrawingXml.Load(XDocument.Load(xmlPath));
            db.Filename = System.IO.Path.GetFullPath(xmlPath);
            return db;
        }

        // for the stand-in: writes the drawing file
        public void Save(string xmlPath)
        {
            RaiseBeginSave(xmlPath);
            Drawing.DrawingXml.ToDocument(this).Save(xmlPath);
            Filename = System.IO.Path.GetFullPath(xmlPath);
            RaiseSaveComplete(xmlPath);
        }
    }
}

namespace Autodesk.AutoCAD.Drawing
{
    /// <summary>Writes and reads a drawing: a &lt;Drawing&gt; root with one element per object, named by its type.</summary>
    internal static class DrawingXml
    {
        private static Dictionary<string, Type> types;

        private static Type TypeNamed(string name)
        {
            if (types == null)
            {
                var map = new Dictionary<string, Type>();
                foreach (var t in typeof(DBObject).Assembly.GetTypes())
                    if (!t.IsAbstract && typeof(DBObject).IsAssignableFrom(t)) map[t.Name] = t;
                types = map;
            }
            return types.TryGetValue(name, out var type) ? type : null;
        }

        private static DBObject Create(Type type) =>
            (DBObject)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[0], null);

        internal static XElement ToElement(DBObject obj)
        {
            var e = new XElement(obj.GetType().Name, new XAttribute("handle", obj.Handle.ToString()));
            if (!obj.OwnerId.IsNull) e.SetAttributeValue("owner", obj.OwnerId.Handle.ToString());
            obj.WriteXml(e);
            return e;
        }

        internal static XDocument ToDocument(Database db)
        {
            var root = new XElement("Drawing");
            db.WriteHeader(root);
            root.Add(db.Objects.Where(o => !o.IsErased).Select(ToElement));
            return new XDocument(root);
        }

        /// <summary>A copy of the object, added under the owner in the target drawing (or in none when target is null).</summary>
        internal static DBObject Copy(DBObject source, Database target, ObjectId owner)
        {
            var e = ToElement(source);
            var copy = Create(source.GetType());
            if (target != null)
            {
                target.AddObject(copy);
                copy.OwnerId = owner;
            }
            else copy.Database = source.Database;
            copy.ReadXml(e);
            if (target != null && target != source.Database && copy is Entity entity && source is Entity original)
                entity.Layer = ((LayerTable)target.GetObjectInternal(target.LayerTableId)).Has(original.Layer) ? original.Layer : "0";
            return copy;
        }

        internal static Database Load(XDocument doc) => Load(doc, new Database(false, true));

        /// <summary>Reads a drawing into an empty database: every object first gets its handle, then reads its state.</summary>
        internal static Database Load(XDocument doc, Database db)
        {
            db.ReadHeader(doc.Root);
            var read = new List<KeyValuePair<DBObject, XElement>>();
            foreach (var e in doc.Root.Elements())
            {
                var type = TypeNamed(e.Name.LocalName);
                if (type == null) throw new InvalidOperationException("Unknown object in drawing: " + e.Name.LocalName);
                var obj = Create(type);
                db.Attach(obj, Convert.ToInt64((string)e.Attribute("handle"), 16));
                read.Add(new KeyValuePair<DBObject, XElement>(obj, e));
            }
            foreach (var r in read) Read(db, r.Key, r.Value);
            db.EnsureDefaults();
            foreach (var r in read)
                if (r.Key.OwnerId.IsNull) r.Key.OwnerId = DefaultOwner(db, r.Key);
            return db;
        }

        private static void Read(Database db, DBObject obj, XElement e)
        {
            obj.OwnerId = db.GetObjectIdByHandle((string)e.Attribute("owner"));
            obj.ReadXml(e);
        }

        /// <summary>Where an object written without its owner belongs: entities in model space, records in their table.</summary>
        private static ObjectId DefaultOwner(Database db, DBObject obj)
        {
            if (obj is Entity) return db.ModelSpaceId;
            if (obj is SymbolTableRecord record) return record.DefaultTableId(db);
            return ObjectId.Null;
        }

        /// <summary>Puts an object back as a snapshot had it (a transaction's abort).</summary>
        internal static void Restore(Database db, XElement e)
        {
            var obj = Create(TypeNamed(e.Name.LocalName));
            db.Attach(obj, Convert.ToInt64((string)e.Attribute("handle"), 16));
            Read(db, obj, e);
        }
    }
}
