// Stand-in of the CAD host's managed API (transactions): only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Hands out a drawing's objects; keeps the changes on Commit, restores them otherwise.</summary>
    public partial class Transaction : IDisposable
    {
        private readonly Database database;
        private readonly Transaction parent;
        private readonly Dictionary<long, XElement> snapshots = new Dictionary<long, XElement>();
        private readonly List<DBObject> added = new List<DBObject>();
        private bool done;

        internal Transaction(Database database, Transaction parent)
        {
            this.database = database;
            this.parent = parent;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);

        /// <summary>
        /// The forceOpenOnLockedLayer argument is ignored in this stub, so an entity on a locked
        /// layer opens for write anyway. AutoCAD instead throws an OnLockedLayer exception unless
        /// that flag is true.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (id.IsNull) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullObjectId);
            var obj = id.Database.GetObjectInternal(id);
            if (obj == null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound);
            if (obj.IsErased && !openErased) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.WasErased);
            if (mode == OpenMode.ForWrite)
            {
                NoteWrite(obj);
                obj.IsWriteEnabled = true;
            }
            return obj;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (!add) return;
            if (obj.ObjectId.IsNull) database.AddObject(obj);
            obj.IsWriteEnabled = true;
        }

        internal void NoteAdded(DBObject obj) => added.Add(obj);

        internal void NoteWrite(DBObject obj)
        {
            var key = obj.ObjectId.Handle.Value;
            if (obj.Database == null || snapshots.ContainsKey(key) || added.Contains(obj)) return;
            snapshots[key] = Drawing.DrawingXml.ToElement(obj);
        }

        public void Commit()
        {
            if (done) return;
            done = true;
            if (parent != null)
            {
                foreach (var s in snapshots)
                    if (!parent.snapshots.ContainsKey(s.Key)) parent.snapshots[s.Key] = s.Value;
                parent.added.AddRange(added);
            }
            else
            {
                foreach (var obj in database.Objects) obj.IsWriteEnabled = false;
            }
            database.TransactionManager.End(this);
        }

        public void Abort()
        {
            if (done) return;
            done = true;
            foreach (var obj in added) database.Detach(obj);
            foreach (var s in snapshots) Drawing.DrawingXml.Restore(database, s.Value);
            database.TransactionManager.End(this);
        }

        public void Dispose() => Abort();
    }

    public partial class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(Database database, Transaction parent) : base(database, parent) { }
    }

    public partial class TransactionManager
    {
        private readonly Database database;
        private readonly Stack<Transaction> open = new Stack<Transaction>();

        internal TransactionManager(Database database) { this.database = database; }

        public Transaction TopTransaction => open.Count == 0 ? null : open.Peek();

        public Transaction StartTransaction()
        {
            var tr = new Transaction(database, TopTransaction);
            open.Push(tr);
            return tr;
        }

        public OpenCloseTransaction StartOpenCloseTransaction()
        {
            var tr = new OpenCloseTransaction(database, TopTransaction);
            open.Push(tr);
            return tr;
        }

        internal void End(Transaction tr)
        {
            if (open.Count == 0) return;
            if (open.Peek() == tr) { open.Pop(); return; }
            var rest = new Stack<Transaction>();
            while (open.Count > 0 && open.Peek() != tr) rest.Push(open.Pop());
            if (open.Count > 0) open.Pop();
            while (rest.Count > 0) open.Push(rest.Pop());
        }
    }
}
