// Stand-in of the CAD host's managed API (id and object collections, enumerators, small enums): only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class ObjectIdCollection : IList, IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> items = new List<ObjectId>();

        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { if (ids != null) items.AddRange(ids); }

        public int Add(ObjectId value) { items.Add(value); return items.Count - 1; }
        public bool Contains(ObjectId value) => items.Contains(value);
        public void Remove(ObjectId value) => items.Remove(value);
        public void Clear() => items.Clear();
        public int Count => items.Count;
        public ObjectId this[int index] { get => items[index]; set => items[index] = value; }
        public IEnumerator<ObjectId> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        object IList.this[int index] { get => items[index]; set => items[index] = (ObjectId)value; }
        bool IList.IsReadOnly => false;
        bool IList.IsFixedSize => false;
        int IList.Add(object value) => Add((ObjectId)value);
        void IList.Clear() => items.Clear();
        bool IList.Contains(object value) => value is ObjectId id && Contains(id);
        int IList.IndexOf(object value) => value is ObjectId id ? items.IndexOf(id) : -1;
        void IList.Insert(int index, object value) => items.Insert(index, (ObjectId)value);
        void IList.Remove(object value) { if (value is ObjectId id) Remove(id); }
        void IList.RemoveAt(int index) => items.RemoveAt(index);
        void ICollection.CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
        object ICollection.SyncRoot => this;
        bool ICollection.IsSynchronized => false;
    }

    public partial class DBObjectCollection : IEnumerable<DBObject>, IDisposable
    {
        private readonly List<DBObject> items = new List<DBObject>();

        public int Add(DBObject value) { items.Add(value); return items.Count - 1; }
        public void Remove(DBObject value) => items.Remove(value);
        public void Clear() => items.Clear();
        public int Count => items.Count;
        public DBObject this[int index] => items[index];
        public IEnumerator<DBObject> GetEnumerator() => items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public sealed partial class XrecordEnumerator : IEnumerator
    {
        private readonly TypedValue[] values;
        private int index = -1;
        internal XrecordEnumerator(TypedValue[] values) { this.values = values ?? new TypedValue[0]; }
        public TypedValue Current => values[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < values.Length;
        public void Reset() => index = -1;
    }

    public sealed partial class ResultBufferEnumerator : IEnumerator
    {
        private readonly TypedValue[] values;
        private int index = -1;
        internal ResultBufferEnumerator(TypedValue[] values) { this.values = values; }
        public TypedValue Current => values[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < values.Length;
        public void Reset() => index = -1;
    }

    public sealed partial class SymbolTableEnumerator : IEnumerator
    {
        private readonly ObjectId[] ids;
        private int index = -1;
        internal SymbolTableEnumerator(ObjectId[] ids) { this.ids = ids; }
        public ObjectId Current => ids[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < ids.Length;
        public void Reset() => index = -1;
    }

    public enum DuplicateRecordCloning { Ignore = 1 }
    public enum Intersect { OnBothOperands = 0, ExtendThis = 1 }
    public enum BooleanOperationType { BoolUnite = 0 }
    public enum ContentType { MTextContent = 2 }
    public enum RowType { DataRow = 1 }
    [Flags] public enum CellStates { None = 0, ContentLocked = 2 }
    public enum AnnotativeStates { False = 0, True = 1 }
}
