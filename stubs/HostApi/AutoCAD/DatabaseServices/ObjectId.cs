// Stand-in of the CAD host's managed API (object ids and handles): only the members the plug-in calls.
using System;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Refers to one object of one drawing by the drawing and the object's handle.</summary>
    public partial struct ObjectId : IEquatable<ObjectId>
    {
        private readonly Database database;
        private readonly long handle;

        internal ObjectId(Database database, long handle)
        {
            this.database = database;
            this.handle = handle;
        }

        public static ObjectId Null => default(ObjectId);

        public Database Database => database;
        public Handle Handle => new Handle(handle);
        public bool IsNull => database == null || handle == 0;
        public bool IsValid => !IsNull && database.GetObjectInternal(this) != null;
        public bool IsErased => IsNull || database.GetObjectInternal(this)?.IsErased != false;
        public RXClass ObjectClass
        {
            get
            {
                var obj = IsNull ? null : database.GetObjectInternal(this);
                return obj == null ? null : RXClass.Of(obj.GetType());
            }
        }

        public DBObject GetObject(OpenMode mode)
        {
            var tr = database?.TransactionManager.TopTransaction;
            if (tr == null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotTopTransaction);
            return tr.GetObject(this, mode);
        }

        public bool Equals(ObjectId other) => database == other.database && handle == other.handle;
        public override bool Equals(object obj) => obj is ObjectId other && Equals(other);
        public override int GetHashCode() => handle.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => "(" + handle + ")";
    }

    public partial struct Handle : IEquatable<Handle>
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public bool Equals(Handle other) => Value == other.Value;
        public override bool Equals(object obj) => obj is Handle other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(Handle a, Handle b) => a.Value == b.Value;
        public static bool operator !=(Handle a, Handle b) => a.Value != b.Value;
        public override string ToString() => Value.ToString("X");
    }

    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
        ForNotify = 2
    }
}
