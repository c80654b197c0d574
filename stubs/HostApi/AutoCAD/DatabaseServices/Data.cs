// Stand-in of the CAD host's managed API (typed values, result buffers, dictionaries, xrecords): only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Typed values, result buffers, dictionaries and xrecords keep their contents in managed
    /// lists, and the WriteXml and ReadXml overrides write them to and read them from the drawing's
    /// XML.
    /// </summary>
    public enum DxfCode
    {
        Operator = -4,
        Start = 0,
        Text = 1,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
        ExtendedDataHandle = 1005,
        ExtendedDataReal = 1040,
        ExtendedDataInteger32 = 1071
    }

    public partial struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }

        public override string ToString() => "(" + TypeCode + "," + Convert.ToString(Value, CultureInfo.InvariantCulture) + ")";

        internal static XElement ToXml(TypedValue v)
        {
            var e = new XElement("TypedValue", new XAttribute("code", v.TypeCode));
            if (v.Value != null)
            {
                e.SetAttributeValue("type", v.Value.GetType().FullName);
                e.SetAttributeValue("value", Convert.ToString(v.Value, CultureInfo.InvariantCulture));
            }
            return e;
        }

        internal static TypedValue FromXml(XElement e)
        {
            var code = (int)e.Attribute("code");
            var type = (string)e.Attribute("type");
            var text = (string)e.Attribute("value");
            object value = type == null ? null : Convert.ChangeType(text, Type.GetType(type), CultureInfo.InvariantCulture);
            return new TypedValue(code, value);
        }
    }

    /// <summary>A list of typed values.</summary>
    public sealed partial class ResultBuffer : Autodesk.AutoCAD.Runtime.DisposableWrapper, IEnumerable
    {
        private readonly List<TypedValue> values = new List<TypedValue>();

        public ResultBuffer() { }

        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }

        public void Add(TypedValue value) => values.Add(value);

        public TypedValue[] AsArray() => values.ToArray();

        internal int Count => values.Count;

        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(values.ToArray());

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Splits extended data into runs that each begin with an application name (1001).</summary>
        internal static IEnumerable<TypedValue[]> SplitByApplication(TypedValue[] data)
        {
            var run = new List<TypedValue>();
            foreach (var v in data)
            {
                if (v.TypeCode == (int)DxfCode.ExtendedDataRegAppName && run.Count > 0)
                {
                    yield return run.ToArray();
                    run = new List<TypedValue>();
                }
                run.Add(v);
            }
            if (run.Count > 0 && run[0].TypeCode == (int)DxfCode.ExtendedDataRegAppName) yield return run.ToArray();
        }
    }

    /// <summary>Named entries, each the id of an object the dictionary owns.</summary>
    public partial class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        private readonly List<KeyValuePair<string, ObjectId>> entries = new List<KeyValuePair<string, ObjectId>>();

        internal bool IsNamedObjectsDictionary { get; set; }

        private int IndexOf(string key) =>
            entries.FindIndex(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase));

        private IEnumerable<KeyValuePair<string, ObjectId>> Live =>
            entries.Where(p => !p.Value.IsErased);

        public bool Contains(string key)
        {
            var i = IndexOf(key);
            return i >= 0 && !entries[i].Value.IsErased;
        }

        public ObjectId GetAt(string key)
        {
            var i = IndexOf(key);
            if (i < 0 || entries[i].Value.IsErased) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.KeyNotFound);
            return entries[i].Value;
        }

        /// <summary>
        /// This stub never checks that the dictionary is open for write, unlike AutoCAD, which
        /// throws NotOpenForWrite when a dictionary opened for read is changed; both Remove
        /// overloads skip that check too.
        /// </summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            Database.AddObject(newValue);
            newValue.OwnerId = ObjectId;
            var i = IndexOf(searchKey);
            var entry = new KeyValuePair<string, ObjectId>(searchKey, newValue.ObjectId);
            if (i >= 0)
            {
                var old = Database.GetObjectInternal(entries[i].Value);
                if (old != null && old != newValue) old.Erase();
                entries[i] = entry;
            }
            else entries.Add(entry);
            return newValue.ObjectId;
        }

        /// <summary>
        /// This returns nothing in the stub, whereas AutoCAD's Remove by key returns the id of the
        /// removed entry.
        /// </summary>
        public void Remove(string key)
        {
            var i = IndexOf(key);
            if (i < 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.KeyNotFound);
            var obj = Database.GetObjectInternal(entries[i].Value);
            if (obj != null) obj.OwnerId = ObjectId.Null;
            entries.RemoveAt(i);
        }

        public void Remove(ObjectId objectId)
        {
            var key = NameAt(objectId);
            if (key == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.KeyNotFound);
            Remove(key);
        }

        public string NameAt(ObjectId id) => Live.FirstOrDefault(p => p.Value == id).Key;

        public int Count => Live.Count();

        public DbDictionaryEnumerator GetEnumerator() => new DbDictionaryEnumerator(Live.Select(p => new DBDictionaryEntry(p.Key, p.Value)).ToList());

        IEnumerator<DBDictionaryEntry> IEnumerable<DBDictionaryEntry>.GetEnumerator() => GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (IsNamedObjectsDictionary) e.SetAttributeValue("named", "true");
            foreach (var p in entries)
                e.Add(new XElement("Entry", new XAttribute("key", p.Key), new XAttribute("handle", p.Value.Handle.ToString())));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            IsNamedObjectsDictionary = (string)e.Attribute("named") == "true";
            entries.Clear();
            foreach (var x in e.Elements("Entry"))
            {
                var id = Database.GetObjectIdByHandle((string)x.Attribute("handle"));
                if (!id.IsNull) entries.Add(new KeyValuePair<string, ObjectId>((string)x.Attribute("key"), id));
            }
        }
    }

    public partial struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public ObjectId Value { get; }
    }

    public sealed partial class DbDictionaryEnumerator : IEnumerator<DBDictionaryEntry>
    {
        private readonly List<DBDictionaryEntry> entries;
        private int index = -1;

        internal DbDictionaryEnumerator(List<DBDictionaryEntry> entries) { this.entries = entries; }

        public DBDictionaryEntry Current => entries[index];
        object IEnumerator.Current => Current;
        public string Key => Current.Key;
        public ObjectId Value => Current.Value;
        public bool MoveNext() => ++index < entries.Count;
        public void Reset() => index = -1;
        public void Dispose() { }
    }

    public partial class Xrecord : DBObject
    {
        private ResultBuffer data;

        /// <summary>
        /// Setting Data here makes no write-open check, unlike AutoCAD, which throws
        /// NotOpenForWrite on an xrecord opened only for read.
        /// </summary>
        public ResultBuffer Data
        {
            get => data == null ? null : new ResultBuffer(data.AsArray());
            set => data = value == null ? null : new ResultBuffer(value.AsArray());
        }

        public void Append(ResultBuffer values) => data = new ResultBuffer((data?.AsArray() ?? new TypedValue[0]).Concat(values.AsArray()).ToArray());

        public XrecordEnumerator GetEnumerator() => new XrecordEnumerator(data?.AsArray());

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (data != null) e.Add(new XElement("Data", data.AsArray().Select(TypedValue.ToXml)));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            var d = e.Element("Data");
            data = d == null ? null : new ResultBuffer(d.Elements().Select(TypedValue.FromXml).ToArray());
        }
    }
}
