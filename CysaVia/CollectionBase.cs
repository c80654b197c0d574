/*
 * Keeps an in-memory list of collectibles in step with Xrecords in the current AutoCAD drawing.
 * Counting, indexing, searching, enumerating and each mutating member first reload the list
 * through GetCollectibles, so the drawing's state replaces whatever was cached. Mutating members
 * set IsModifying, change the list and call OnModified. The collection's own CollectionModified
 * handler then rewrites the content dictionary, but only while IsModifying is set and IsLoading is
 * not. Subclasses rebuild items from Xrecords through the conversion methods, matched by
 * CollectibleKeys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Interfaces.Collections;

namespace CysaVia
{
    /// <summary>
    /// Base for a named collection of collectibles kept in the drawing's named objects dictionary
    /// under "Melmevex_Apps", then the collection key, then a content key, with one Xrecord per
    /// item.
    /// </summary>
    public abstract class CollectionBase : ICollectionBase, IEnumerable<ICollectible>, IStyleCollectionBase, IXmlSerializable
    {
        /// <summary>
        /// Names the app dictionary under the root that saves write to. It is empty after the
        /// parameterless constructor, and GetCollectibles chooses the read overload by whether it
        /// is empty.
        /// </summary>
        protected string collectibleKey = string.Empty;
        /// <summary>
        /// Replaced by a freshly read list on each GetCollectibles call.
        /// </summary>
        protected List<ICollectible> collectibles = new List<ICollectible>();
        /// <summary>
        /// Set only for the span of a mutating member. CollectionModified writes to the drawing
        /// only while it is true.
        /// </summary>
        protected bool IsModifying;
        /// <summary>
        /// While true, CollectionModified does not save. Only the keyed constructor sets it.
        /// </summary>
        protected bool IsLoading;

        /// <summary>
        /// Fallback used by ReadFromDrawing when ConvertXrecordToCollectible throws with the
        /// default NotImplementedException message. It receives the name/value pairs split from
        /// each Xrecord entry.
        /// </summary>
        protected abstract ICollectible ConvertXrecordDataToCollectible(List<KeyValuePair<string, object>> data, KeyValuePair<string, Type> contentKeyPair);

        /// <summary>
        /// The contentKeyPair holds the content key being read and the Type that CollectibleKeys
        /// pairs with it.
        /// </summary>
        protected abstract ICollectible ConvertXrecordToCollectible(object xrecord,
            KeyValuePair<string, Type> contentKeyPair);

        /// <summary>
        /// Lists the content keys that ReadFromDrawing accepts. The base returns a new empty list,
        /// so without an override every content dictionary is skipped and no items are read.
        /// </summary>
        public virtual List<KeyValuePair<string, Type>> CollectibleKeys => new List<KeyValuePair<string, Type>>();
        public virtual int Count
        {
            get
            {
                GetCollectibles();
                return collectibles.Count;
            }
        }

        /// <summary>
        /// The getter returns null only when the list is empty; with items present, an out-of-range
        /// index throws. The setter acts only when the reference differs: it moves the ItemModified
        /// subscription to the new item and saves through OnModified.
        /// </summary>
        public virtual ICollectible this[int index]
        {
            get
            {
                GetCollectibles();
                if (collectibles.Count > 0)
                {
                    return collectibles[index];
                }
                return null;
            }
            set
            {
                IsModifying = true;
                GetCollectibles();
                if (collectibles[index] != value)
                {
                    collectibles[index].Modified -= ItemModified;
                    collectibles[index] = value;
                    collectibles[index].Modified += ItemModified;
                    OnModified();
                }
                IsModifying = false;
            }
        }

        /// <summary>
        /// The getter uses First, so it throws when no item has the name. The setter searches from
        /// the end and replaces the last item with that name, and does nothing when there is no
        /// match or that item is already the given object.
        /// </summary>
        public virtual ICollectible this[string keyName]
        {
            get
            {
                GetCollectibles();
                return collectibles.First(s => s.Name == keyName);
            }
            set
            {
                IsModifying = true;
                GetCollectibles();
                for (int i = collectibles.Count - 1; i >= 0; i--)
                {
                    if (collectibles[i].Name == keyName && collectibles[i] != value)
                    {
                        collectibles[i].Modified -= ItemModified;
                        collectibles[i] = value;
                        collectibles[i].Modified += ItemModified;
                        OnModified();
                        break;
                    }
                }
                IsModifying = false;
            }
        }

        /// <summary>
        /// Overridden CollectibleKeys and ReadFromDrawing run here, before any derived constructor
        /// body, so they must not depend on fields that body sets. collectibleKey stays empty and
        /// no initial save is made.
        /// </summary>
        protected CollectionBase()
        {
            GetCollectibles();
            Modified += CollectionModified;
        }

        /// <summary>
        /// Reads the drawing and writes the result straight back under keyName, which creates the
        /// root, app and content dictionaries on first use. Modified is hooked only afterwards, so
        /// this explicit call is the only save made during construction.
        /// </summary>
        protected CollectionBase(string keyName)
        {
            IsLoading = true;
            collectibleKey = keyName ?? string.Empty;
            GetCollectibles();
            SaveToDrawing(collectibles, keyName);
            Modified += CollectionModified;
            IsLoading = false;
        }

        /// <summary>
        /// Creates a base item with a fresh ID and the given name but does not add it; callers pass
        /// it to Add.
        /// </summary>
        public virtual ICollectible NewCollectible(string collectibleName = "")
        {
            var collectible = new CollectibleBase();
            collectible.Name = collectibleName;
            return collectible;
        }

        /// <summary>
        /// Copies the cached list without reloading, so it reflects the last read or change rather
        /// than the drawing as it is now.
        /// </summary>
        public List<ICollectible> ToList()
        {
            var selectedCollectibles = new List<ICollectible>();
            foreach (var collectible in collectibles)
            {
                selectedCollectibles.Add(collectible);
            }
            return selectedCollectibles;
        }

        /// <summary>
        /// An empty key selects the parameterless read. Otherwise the keyed overload runs, and in
        /// this class it falls through to the same read.
        /// </summary>
        protected void GetCollectibles()
        {
            collectibles = string.IsNullOrEmpty(collectibleKey) ? ReadFromDrawing() : ReadFromDrawing(collectibleKey);
        }

        /// <summary>
        /// A null item is ignored. For a non-null item the last-element check holds right after
        /// List.Add, so the item is subscribed and the list is saved.
        /// </summary>
        public virtual void Add(ICollectible newCollectible)
        {
            IsModifying = true;
            GetCollectibles();
            if (newCollectible != null)
            {
                collectibles.Add(newCollectible);
                if (collectibles.Count > 0 && collectibles[collectibles.Count - 1] == newCollectible)
                {
                    collectibles[collectibles.Count - 1].Modified += ItemModified;
                    OnModified();
                }
            }
            IsModifying = false;
        }

        /// <summary>
        /// Unsubscribes and removes the items from the end, then calls OnModified even when the
        /// list was already empty, so the content dictionary is rewritten with no entries.
        /// </summary>
        public virtual void Clear()
        {
            IsModifying = true;
            GetCollectibles();
            for (int i = collectibles.Count - 1; i >= 0; i--)
            {
                collectibles[i].Modified -= ItemModified;
                collectibles.RemoveAt(i);
            }
            OnModified();
            IsModifying = false;
        }

        /// <summary>
        /// Matches names by exact, case-sensitive string equality.
        /// </summary>
        public bool Contains(string keyName)
        {
            GetCollectibles();
            return collectibles.Any(s => s.Name == keyName);
        }

        public bool Contains(long id)
        {
            GetCollectibles();
            return collectibles.Any(s => s.ID == id);
        }

        /// <summary>
        /// An out-of-range index throws before anything is saved.
        /// </summary>
        public virtual void Remove(int index)
        {
            IsModifying = true;
            GetCollectibles();
            collectibles[index].Modified -= ItemModified;
            collectibles.RemoveAt(index);
            OnModified();
            IsModifying = false;
        }

        /// <summary>
        /// Removes only the last item with the name. OnModified runs whether or not a match was
        /// found, so the drawing is rewritten either way.
        /// </summary>
        public virtual void Remove(string keyName)
        {
            IsModifying = true;
            GetCollectibles();
            for (int i = collectibles.Count - 1; i >= 0; i--)
            {
                if (collectibles[i].Name == keyName)
                {
                    collectibles.RemoveAt(i);
                    break;
                }
            }
            OnModified();
            IsModifying = false;
        }

        /// <summary>
        /// Replaces by ID: the last item with a matching ID is removed and the given one is
        /// appended, so the updated item moves to the end. Example: IDs [5, 7, 9] updated with an
        /// item of ID 7 give [5, 9, 7]. When no ID matches, the item is simply added.
        /// </summary>
        public virtual void Update(ICollectible collectible)
        {
            IsModifying = true;
            GetCollectibles();
            for (int i = collectibles.Count - 1; i >= 0; i--)
            {
                if (collectibles[i].ID.Equals(collectible.ID))
                {
                    collectibles[i].Modified -= ItemModified;
                    collectibles.RemoveAt(i);
                    break;
                }
            }
            collectibles.Add(collectible);
            collectibles[collectibles.Count - 1].Modified += ItemModified;
            OnModified();
            IsModifying = false;
        }

        /// <summary>
        /// Enumerates a copy of the freshly read list, so changing the collection inside a foreach
        /// does not disturb the enumeration.
        /// </summary>
        public virtual IEnumerator<ICollectible> GetEnumerator()
        {
            GetCollectibles();
            return new CollectibleEnumerator(collectibles.ToArray());
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// e.KeyName comes from OnModified as collectibleKey, so the content key equals the app
        /// dictionary key. Item edits made outside a mutating member arrive here with IsModifying
        /// false and are not saved.
        /// </summary>
        protected void CollectionModified(object sender, ICollectibleEventArgs e)
        {
            if (!IsLoading && IsModifying)
            {
                SaveToDrawing(collectibles, e.KeyName);
            }
        }

        /// <summary>
        /// Passes an item's change on as a collection change, under the collection's own key rather
        /// than the item's.
        /// </summary>
        protected void ItemModified(object sender, ICollectibleEventArgs e)
        {
            OnModified();
        }

        protected virtual void OnModified()
        {
            Modified?.Invoke(this, new CollectibleEventArgs(collectibleKey));
        }

        /// <summary>
        /// In one transaction with undo recording off, opens or creates the root dictionary, then
        /// the app dictionary named by collectibleKey, then the content dictionary named by
        /// keyName. It erases every Xrecord in that content dictionary and adds one Xrecord per
        /// item, keyed by item name. An exception inside the try is reported on the console and the
        /// command line, and the transaction is then disposed without Commit.
        /// </summary>
        protected virtual void SaveToDrawing<T>(List<T> allCollectibles, string keyName)
            where T : ICollectible
        {
            var currentDocument = Application.DocumentManager.CurrentDocument; ;
            if (currentDocument != null)
            {
                var db = currentDocument.Database;
                // Undo recording is switched back on after the try/catch; the early return below
                // switches it back on itself.
                db.DisableUndoRecording(true);
                try
                {
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        DBDictionary rootApp;
                        DBDictionary rootAppDict =
                            transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                        if (rootAppDict.Contains("Melmevex_Apps"))
                        {
                            rootApp =
                                transaction.GetObject(rootAppDict.GetAt("Melmevex_Apps"),
                                    OpenMode.ForWrite) as DBDictionary;
                        }
                        else
                        {
                            rootApp = new DBDictionary();
                            // The named objects dictionary was opened for read, so it has to be
                            // upgraded before SetAt can add the root.
                            rootAppDict.UpgradeOpen();
                            rootAppDict.SetAt("Melmevex_Apps", rootApp);
                            transaction.AddNewlyCreatedDBObject(rootApp, true);
                        }

                        if (rootApp != null)
                        {
                            DBDictionary appDict;
                            if (rootApp.Contains(collectibleKey))
                            {
                                appDict = transaction.GetObject(rootApp.GetAt(collectibleKey),
                                    OpenMode.ForWrite) as DBDictionary;
                            }
                            else
                            {
                                appDict = new DBDictionary();
                                // Upgrades only when rootApp is not already open for write.
                                if (!rootApp.IsWriteEnabled)
                                {
                                    rootApp.UpgradeOpen();
                                }
                                rootApp.SetAt(collectibleKey, appDict);
                                transaction.AddNewlyCreatedDBObject(appDict, true);
                            }

                            if (appDict != null)
                            {
                                DBDictionary appDictContent;
                                if (appDict.Contains(keyName))
                                {
                                    appDictContent = transaction.GetObject(appDict.GetAt(keyName),
                                        OpenMode.ForWrite) as DBDictionary;
                                }
                                else
                                {
                                    if (!appDict.IsWriteEnabled)
                                    {
                                        try
                                        {
                                            appDict.UpgradeOpen();
                                        }
                                        catch (Exception ex)
                                        {
                                            // When upgrading fails, the app dictionary is reopened
                                            // for write through the transaction instead.
                                            ObjectId id = appDict.ObjectId;
                                            appDict = transaction.GetObject(id, OpenMode.ForWrite) as DBDictionary;
                                        }
                                    }
                                    try
                                    {
                                        appDictContent = new DBDictionary();
                                        appDict.SetAt(keyName, appDictContent);
                                        transaction.AddNewlyCreatedDBObject(appDictContent, true);
                                    }
                                    catch (Exception e)
                                    {
                                        // When the content dictionary cannot be created, the
                                        // method leaves without committing, so disposing the
                                        // transaction discards the changes made so far.
                                        db.DisableUndoRecording(false);
                                        return;
                                    }
                                }
                                // The IDs are collected first and erased in a second loop, so the
                                // dictionary is not changed while it is being enumerated.
                                DbDictionaryEnumerator movehere = appDictContent.GetEnumerator();
                                var oldEntryIds = new List<ObjectId>();
                                while (movehere.MoveNext())
                                {
                                    oldEntryIds.Add(movehere.Current.Value);
                                }
                                foreach (ObjectId oldEntryId in oldEntryIds)
                                {
                                    Xrecord commitData = transaction.GetObject(oldEntryId, OpenMode.ForWrite) as Xrecord;
                                    appDictContent.Remove(commitData.ObjectId);
                                    commitData.Erase();
                                }
                                foreach (var item in allCollectibles)
                                {
                                    Xrecord result = new Xrecord();
                                    // ToXRecord is called here to test for null and again below to
                                    // take its result, so a non-null implementation runs twice for
                                    // each item.
                                    if (item.ToXRecord(appDictContent) == null)
                                    {
                                        //The ToXRecord() method have not been compatible with this class
                                        //Manually save the collectible to xrecord
                                        foreach (var prop in new List<System.Reflection.PropertyInfo>(item.GetType().GetProperties().Where(x => x.GetCustomAttributes().OfType<DataSerializeAttribute>().Any())))
                                        {
                                            string propWriter = prop.Name + "=";
                                            var propVal = prop.GetValue(item, null);
                                            // A list becomes one bracket group per element,
                                            // listing the element's non-null marked properties.
                                            // Example: two elements with A=1,B=2 and A=3 give
                                            // "Items=[(A:1)(B:2)];[(A:3)]", with the trailing ';'
                                            // trimmed.
                                            if (propVal is System.Collections.IList ilist)
                                            {
                                                //Save list to string
                                                foreach (var detail in ilist)
                                                {
                                                    propWriter += "[";
                                                    foreach (var detailProp in new List<System.Reflection.PropertyInfo>(detail.GetType().GetProperties().Where(x => x.GetCustomAttributes().OfType<DataSerializeAttribute>().Any())))
                                                    {
                                                        object detailPropVal = detailProp.GetValue(detail, null);
                                                        if (detailPropVal != null)
                                                        {
                                                            propWriter += $"({detailProp.Name}:{detailPropVal})";
                                                        }
                                                    }
                                                    propWriter += "];";
                                                }
                                                if (propWriter.EndsWith(";"))
                                                {
                                                    propWriter = propWriter.TrimEnd(';');
                                                }
                                            }
                                            else
                                            {
                                                propWriter += propVal;
                                            }
                                            // Each property goes into the Xrecord as its own
                                            // ASCII-string TypedValue, the form ReadFromDrawing
                                            // splits back into pairs.
                                            ResultBuffer dataResultBuffer = new ResultBuffer();
                                            dataResultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, propWriter));
                                            result.Append(dataResultBuffer);
                                        }
                                    }
                                    else
                                    {
                                        result = (Xrecord)item.ToXRecord(appDictContent);
                                    }
                                    // When two items share a name, only the first in list order is
                                    // stored under that key.
                                    if (!appDictContent.Contains(item.Name)) 
                                    {
                                        try
                                        {
                                            appDictContent.SetAt(item.Name, result);
                                        }
                                        catch (System.AccessViolationException e)
                                        {
                                            // Retries after upgrading the content dictionary to
                                            // write.
                                            try
                                            {
                                                appDictContent.UpgradeOpen();
                                                appDictContent.SetAt(item.Name, result);
                                            }
                                            catch (Exception ex)
                                            {
                                                
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            
                                        }
                                        transaction.AddNewlyCreatedDBObject(result, true);
                                    }
                                }   
                            }
                        }
                        // Commit makes the erasures and the new Xrecords take effect together.
                        transaction.Commit();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error in SaveToDrawing: {ex.Message}");
                    currentDocument.Editor.WriteMessage($"\nError in SaveToDrawing: {ex.Message}");
                }
                db.DisableUndoRecording(false);
            }
        }

        /// <summary>
        /// In this class this defers to the parameterless read, so the key does not narrow the
        /// result unless a subclass overrides it.
        /// </summary>
        protected virtual List<ICollectible> ReadFromDrawing(string keyName)
        {
            return ReadFromDrawing();
        }

        /// <summary>
        /// Locks the document and walks from the root through every app dictionary, each content
        /// dictionary whose key appears in CollectibleKeys, and each Xrecord in it. Every Xrecord
        /// is converted and added to the result. With no current document the result is empty. An
        /// error stops the walk, is written to the console, and the items gathered so far are
        /// returned.
        /// </summary>
        protected virtual List<ICollectible> ReadFromDrawing()
        {
            var selectedColletibles = new List<ICollectible>();
            var currentDocument = Application.DocumentManager.CurrentDocument;
            if (currentDocument != null)
            {
                var db = currentDocument.Database;
                db.DisableUndoRecording(true);
                using (currentDocument.LockDocument())
                {
                    try
                    {
                        // An open/close transaction is used for this read pass.
                        using (Transaction transaction = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            DBDictionary rootApp;
                            DBDictionary rootAppDict =
                                transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                            if (rootAppDict.Contains("Melmevex_Apps"))
                            {
                                try
                                {
                                    rootApp = transaction.GetObject(rootAppDict.GetAt("Melmevex_Apps"),
                                        OpenMode.ForRead) as DBDictionary;
                                }
                                catch (Exception e)
                                {
                                    // When opening through the transaction fails, the root is
                                    // opened directly from its ObjectId.
                                    rootApp = rootAppDict.GetAt("Melmevex_Apps")
                                        .GetObject(OpenMode.ForRead) as DBDictionary;
                                }
                            }
                            else
                            {
                                // Creates the root on the first read and commits at once, so the
                                // loop below finds it empty.
                                rootApp = new DBDictionary();
                                rootAppDict.UpgradeOpen();
                                rootAppDict.SetAt("Melmevex_Apps", rootApp);
                                transaction.AddNewlyCreatedDBObject(rootApp, true);
                                transaction.Commit();
                            }

                            DbDictionaryEnumerator appDictEnumerator = rootApp.GetEnumerator();
                            while (appDictEnumerator.MoveNext())
                            {

                                var appDict = transaction.GetObject(appDictEnumerator.Value, OpenMode.ForRead) as DBDictionary;

                                DbDictionaryEnumerator appDictContentEnumerator = appDict.GetEnumerator();
                                while (appDictContentEnumerator.MoveNext())
                                {
                                    var contentKeyPair =
                                        CollectibleKeys.Where(x => x.Key == appDictContentEnumerator.Current.Key)
                                            .FirstOrDefault();
                                    // When no key matches, FirstOrDefault returns a default pair
                                    // with a null Key, so content keys that are not registered are
                                    // skipped.
                                    if (string.IsNullOrEmpty(contentKeyPair.Key))
                                    {
                                        continue;
                                    }

                                    var appDictContent = transaction.GetObject(appDictContentEnumerator.Value, OpenMode.ForRead) as DBDictionary;

                                    DbDictionaryEnumerator contentEnumerator = appDictContent.GetEnumerator();

                                    while (contentEnumerator.MoveNext())
                                    {
                                        var theXrecord =
                                            transaction.GetObject(contentEnumerator.Value, OpenMode.ForRead) as Xrecord;
                                        if (theXrecord != null)
                                        {
                                            try
                                            {
                                                var theCollectible =
                                                    ConvertXrecordToCollectible(theXrecord, contentKeyPair);
                                                selectedColletibles.Add(theCollectible);
                                            }
                                            catch (Exception e)
                                            {
                                                // Only the default NotImplementedException message
                                                // triggers the text fallback. Any other conversion
                                                // failure drops that Xrecord.
                                                if (e.Message == "The method or operation is not implemented.")
                                                {
                                                    var collectibleData =
                                                        new List<KeyValuePair<string, object>>();
                                                    XrecordEnumerator xrecEnum = theXrecord.GetEnumerator();
                                                    while (xrecEnum.MoveNext())
                                                    {
                                                        // Splits each entry at '=' and keeps the first two
                                                        // parts, so "Name=Pipe" becomes the pair (Name,
                                                        // Pipe) and any text after a second '=' is lost.
                                                        var xrecord = xrecEnum.Current.Value.ToString().Split('=');
                                                        collectibleData.Add(new KeyValuePair<string, object>(xrecord[0], xrecord[1]));
                                                    }
                                                    selectedColletibles.Add(ConvertXrecordDataToCollectible(collectibleData, contentKeyPair));
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Error in ReadFromDrawing: {ex.Message}");
                    }
                }
                // Undo recording is switched back on after the document lock is released.
                db.DisableUndoRecording(false);
            }
            return selectedColletibles;
        }

        /// <summary>
        /// Only a rooted path is accepted; a relative one returns false and no file is touched. The
        /// file is created or overwritten before serializing, so a failed serialization leaves it
        /// empty or partial. The empty namespace mapping suppresses the default xsi and xsd
        /// declarations, and the content comes from this class's WriteXml.
        /// </summary>
        public virtual bool ExportAsXML(string path)
        {
            bool success = false;
            if (Path.IsPathRooted(path))
            {
                using (StreamWriter file = new StreamWriter(path, false))
                {
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(GetType());
                        XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                        ns.Add(string.Empty, string.Empty);
                        serializer.Serialize(file, this, ns);
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        Console.WriteLine(ex.InnerException);
                    }
                }
            }
            return success;
        }

        public virtual event EventHandler<ICollectibleEventArgs> Modified;

        public virtual System.Xml.Schema.XmlSchema GetSchema() { return null; }

        public virtual void ReadXml(XmlReader reader) { }

        public virtual void WriteXml(XmlWriter writer) 
        {
            writer.WriteStartElement("CollectionBase");
            writer.WriteEndElement();
        }
    }
}
