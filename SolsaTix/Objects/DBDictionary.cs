/*
 * Wraps an AutoCAD dictionary, identified by its ObjectId, and exposes its entries as wrapper
 * objects. Each reader opens the dictionary for read inside the helper's committing transaction,
 * enumerates its entries and builds wrappers. Contents wraps entries as nested DBDictionary
 * objects, while XRecords and the lookups build XRecord objects that carry the entry key and this
 * dictionary as owner. The wrappers are returned after the transaction ends. A null id skips the
 * transaction, so lists come back empty and lookups return null.
 */
using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Enums;
using LorroRen.Interfaces;
using System;
using System.Collections.Generic;

namespace SolsaTix.Objects
{
    public class DBDictionary : DBObject, IDBDictionary
    {
        #region Private Fields

        /// <summary>
        /// Id of the wrapped dictionary. Only the constructor sets it, and every reader checks it
        /// for null before opening.
        /// </summary>
        private ObjectId _dictId;

        #endregion Private Fields


        #region Public Properties

        public string Name { get => null; set { } }

        public int Count => 0;

        /// <summary>
        /// Every entry value is wrapped as a DBDictionary, whatever object it points to. If _dictId
        /// does not open as a dictionary, the pattern check fails and the list stays empty.
        /// </summary>
        public List<IDBDictionary> Contents
        {
            get
            {
                var retVal = new List<IDBDictionary>();
                if (!_dictId.IsNull)
                {
                    // The lambda fills retVal inside the transaction, and the list is returned
                    // after the transaction finishes, so callers hold ids rather than open
                    // objects.
                    Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, new Action<Transaction>((tr) =>
                    {
                        if (tr.GetObject(_dictId, OpenMode.ForRead) is Autodesk.AutoCAD.DatabaseServices.DBDictionary dictObj)
                        {
                            var dictObjEnum = dictObj.GetEnumerator();
                            while (dictObjEnum.MoveNext())
                            {
                                var xRecord = new DBDictionary(dictObjEnum.Value);
                                retVal.Add(xRecord);
                            }
                        }

                    }));
                }

                return retVal;
            }
        }

        /// <summary>
        /// Entries become XRecord wrappers in the dictionary's own enumeration order, each given
        /// its key and this dictionary as owner.
        /// </summary>
        public List<IXRecord> XRecords
        {
            get
            {
                var retVal = new List<IXRecord>();
                if (!_dictId.IsNull)
                {
                    Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, new Action<Transaction>((tr) =>
                    {
                        var dictObj = tr.GetObject(_dictId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                        var dictObjEnum = dictObj.GetEnumerator();
                        while (dictObjEnum.MoveNext())
                        {
                            var xRecord = new XRecord(dictObjEnum.Value, dictObjEnum.Key, this);
                            retVal.Add(xRecord);
                        }
                    }));
                }

                return retVal;
            }
        }
        #endregion Public Properties


        #region Constructors

        /// <summary>
        /// The same id is passed to the base DBObject and kept locally for the dictionary readers.
        /// </summary>
        public DBDictionary(ObjectId dictId) : base(dictId)
        {
            _dictId = dictId;
        }

        #endregion Constructors


        #region Public Methods

        /// <summary>
        /// Looks up the entry id by key, then uses NameAt to map that id back to the name the
        /// dictionary itself stores, which becomes the wrapper's key.
        /// </summary>
        public IXRecord GetXRecordAt(string name)
        {
            IXRecord retVal = null;
            if (!_dictId.IsNull)
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, new Action<Transaction>((tr) =>
                {
                    var dictObj = tr.GetObject(_dictId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                    retVal = new XRecord(dictObj.GetAt(name), dictObj.NameAt(dictObj.GetAt(name)), this);
                }));
            }

            return retVal;
        }

        /// <summary>
        /// Counts entries from 0 in enumeration order. For keys A, B and C, index 2 gives the
        /// XRecord for C. A negative index, or one at or above the entry count, never matches and
        /// leaves the result null.
        /// </summary>
        public IXRecord GetXRecordAt(int index)
        {
            IXRecord retVal = null;
            if (!_dictId.IsNull)
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, new Action<Transaction>((tr) =>
                {
                    var dictObj = tr.GetObject(_dictId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                    var dictObjEnum = dictObj.GetEnumerator();
                    var i = 0;
                    while (dictObjEnum.MoveNext())
                    {
                        if (i == index)
                        {
                            retVal = new XRecord(dictObjEnum.Value, dictObjEnum.Key, this);
                        }

                        i++;
                    }
                }));
            }

            return retVal;
        }

        #endregion Public Methods
    }
}
