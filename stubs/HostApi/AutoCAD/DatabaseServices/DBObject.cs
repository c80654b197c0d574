// Stand-in of the CAD host's managed API (database objects, entities): only the members the plug-in calls.
using System;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An object of a drawing. Each stand-in type writes its own state to the drawing's XML.</summary>
    public abstract partial class DBObject : Drawable
    {
        public Database Database { get; internal set; }
        public ObjectId ObjectId { get; internal set; }
        public ObjectId Id => ObjectId;
        public Handle Handle => ObjectId.Handle;
        public ObjectId OwnerId { get; internal set; }
        public bool IsErased { get; private set; }
        public bool IsWriteEnabled { get; internal set; }
        public bool IsReadEnabled => !IsErased;

        /// <summary>The extended data, one run of values after each (1001) application name.</summary>
        public ResultBuffer XData
        {
            get => xdata == null || xdata.Count == 0 ? null : new ResultBuffer(xdata.AsArray());
            set => SetXData(value);
        }
        private ResultBuffer xdata;

        private void SetXData(ResultBuffer value)
        {
            if (value == null) return;
            var values = value.AsArray();
            var merged = xdata == null ? new System.Collections.Generic.List<TypedValue>() : xdata.AsArray().ToList();
            // values for each application named replace that application's values
            foreach (var group in ResultBuffer.SplitByApplication(values))
            {
                var existing = ResultBuffer.SplitByApplication(merged.ToArray()).ToList();
                merged.Clear();
                foreach (var e in existing)
                    if (!string.Equals((string)e[0].Value, (string)group[0].Value, StringComparison.OrdinalIgnoreCase)) merged.AddRange(e);
                if (group.Length > 1) merged.AddRange(group);
            }
            xdata = new ResultBuffer(merged.ToArray());
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            if (xdata == null) return null;
            var group = ResultBuffer.SplitByApplication(xdata.AsArray())
                .FirstOrDefault(g => string.Equals((string)g[0].Value, applicationName, StringComparison.OrdinalIgnoreCase));
            return group == null ? null : new ResultBuffer(group);
        }

        public ObjectId ExtensionDictionary { get; internal set; }

        /// <summary>A copy that belongs to no drawing.</summary>
        public object Clone()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.Database = null;
            copy.ObjectId = ObjectId.Null;
            copy.OwnerId = ObjectId.Null;
            return copy;
        }

        /// <summary>A copy under the owner; the mapping pairs this object with it.</summary>
        public DBObject DeepClone(DBObject ownerObject, IdMapping idMap, bool isPrimary)
        {
            var copy = Drawing.DrawingXml.Copy(this, ownerObject.Database, ownerObject.ObjectId);
            idMap.Add(new IdPair(ObjectId, copy.ObjectId));
            return copy;
        }

        public void Erase() => Erase(true);

        public void Erase(bool erasing)
        {
            Database?.TransactionManager.TopTransaction?.NoteWrite(this);
            IsErased = erasing;
        }

        public void UpgradeOpen()
        {
            Database?.TransactionManager.TopTransaction?.NoteWrite(this);
            IsWriteEnabled = true;
        }

        public void DowngradeOpen() => IsWriteEnabled = false;

        /// <summary>Called once the object has joined a drawing (for the stand-in).</summary>
        internal virtual void OnAdded() { }

        /// <summary>The object a written handle refers to, or null where the drawing lacks it (for the stand-in).</summary>
        internal ObjectId Ref(XElement e, string attribute) =>
            Database == null ? ObjectId.Null : Database.GetObjectIdByHandle((string)e.Attribute(attribute));

        /// <summary>Writes this object's state (for the stand-in's drawing file).</summary>
        protected internal virtual void WriteXml(XElement e)
        {
            if (IsErased) e.SetAttributeValue("erased", "true");
            if (!ExtensionDictionary.IsNull) e.SetAttributeValue("extensionDictionary", ExtensionDictionary.Handle.ToString());
            if (xdata != null && xdata.Count > 0)
                e.Add(new XElement("XData", xdata.AsArray().Select(TypedValue.ToXml)));
        }

        /// <summary>Reads this object's state (for the stand-in's drawing file).</summary>
        protected internal virtual void ReadXml(XElement e)
        {
            IsErased = (string)e.Attribute("erased") == "true";
            ExtensionDictionary = Ref(e, "extensionDictionary");
            var x = e.Element("XData");
            xdata = x == null ? null : new ResultBuffer(x.Elements().Select(TypedValue.FromXml).ToArray());
        }
    }
}
