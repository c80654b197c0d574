// Stand-in of the CAD host's managed API (the open drawings and their events): only the members the plug-in calls.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public partial class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    /// <summary>The drawings open in the host; one of them is the active one.</summary>
    public partial class DocumentCollection
    {
        private readonly List<Document> documents = new List<Document>();
        private Document active;

        internal DocumentCollection() { }

        public Document MdiActiveDocument => active;

        public Document CurrentDocument => active;

        public event DocumentCollectionEventHandler DocumentBecameCurrent;
        public event DocumentCollectionEventHandler DocumentActivated;

        /// <summary>Opens a drawing file as a new document and makes it the active one.</summary>
        public Document Open(string fileName, bool forReadOnly)
        {
            var doc = new Document(Database.Load(fileName)) ;
            Add(doc);
            return doc;
        }

        private void Add(Document document)
        {
            documents.Add(document);
            Activate(document);
        }

        internal void Activate(Document document)
        {
            if (document == active) return;
            active = document;
            if (document == null) return;
            DocumentBecameCurrent?.Invoke(this, new DocumentCollectionEventArgs(document));
            DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(document));
        }

        internal void Close(Document document)
        {
            if (!documents.Contains(document)) return;
            documents.Remove(document);
            if (active == document)
            {
                active = null;
                Activate(documents.Count > 0 ? documents[documents.Count - 1] : null);
            }
        }
    }
}
