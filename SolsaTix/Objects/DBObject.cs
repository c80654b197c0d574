/*
 * Base wrapper for database objects, tying an ObjectId to an XData helper. It reads
 * extension-dictionary and Xrecord contents through short transactions. Constructors take an id,
 * an open object, or a handle resolved against a database, and all but the parameterless one set
 * ObjectId. DBDictionary builds on this class.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_Logger.Enums;
using LorroRen.Enums;
using LorroRen.Interfaces;
using CalviVex.Modules;
using System;
using System.Collections.Generic;

namespace SolsaTix.Objects
{
    public class DBObject : MelmevexEntity
    { 
        #region Public Properties

        /// <summary>
        /// Opens the object for read and wraps the id of its extension dictionary. For an object
        /// without one, that id is null, so the resulting DBDictionary returns empty lists and null
        /// lookups.
        /// </summary>
        public DBDictionary ExtensionDictionary
        {
            get
            {
                DBDictionary retVal = null;
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, new Action<Transaction>((tr) =>
                {
                var dbObj = tr.GetObject(ObjectId, OpenMode.ForRead);
                retVal = new DBDictionary(dbObj.ExtensionDictionary);
                }));

                return retVal;
            }
        }

        /// <summary>
        /// Treats the object as an Xrecord and splits each TypedValue's value text at '=' into key
        /// and value, so "width=2.5" becomes ("width", "2.5"). Any text after a second '=' is
        /// dropped. A value with no '=', or an object that is not an Xrecord, throws inside the
        /// lambda. The exception is logged as an error, and the entries read before it are kept.
        /// </summary>
        public List<KeyValuePair<string, object>> ResultBufferData
        {
            get
            {
                var retVal = new List<KeyValuePair<string, object>>();

                try
                {
                    Classes.AutoCAD.UsingTransactionAbort(Classes.AutoCAD.Active.Database, new Action<Transaction>((tr) =>
                    {
                        var xRecord = tr.GetObject(ObjectId, OpenMode.ForRead) as Xrecord;
                        var xRecordEnum = xRecord.GetEnumerator();
                        while (xRecordEnum.MoveNext())
                        {
                            var xRTypedValue = xRecordEnum.Current.Value.ToString().Split('=');
                            retVal.Add(new KeyValuePair<string, object>(xRTypedValue[0], xRTypedValue[1]));
                        }
                    }));
                }
                catch (Exception er)
                {
                    Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(er.Message, LogLevel.Error));
                }

                return retVal;
            }

            set
            {
            }
        }

        #endregion Public Properties


        #region Constructors

        /// <summary>
        /// Stores the id and creates the XData helper for it.
        /// </summary>
        public DBObject(ObjectId dbObjId) : base(dbObjId)
        {
            ObjectId = dbObjId;
            XData = new XData(ObjectId);
        }

        public DBObject(Autodesk.AutoCAD.DatabaseServices.DBObject dbObj) : base(dbObj.ObjectId)
        {
            ObjectId = dbObj.ObjectId;
            XData = new XData(ObjectId);
        }


        /// <summary>
        /// Falls back to the active database when none is given. The handle is resolved without
        /// creating a new id. An unknown handle yields a null ObjectId, and XData is then left
        /// unset.
        /// </summary>
        public DBObject(Handle handle, Database database = null) : base(handle, database)
        {
            if (database == null)
            {
                database = Classes.AutoCAD.Active.Database;
            }

            ObjectId = database.GetObjectId(false, handle, 0);
            if (!ObjectId.IsNull)
            {
                XData = new XData(ObjectId);
            }
        }

        public DBObject()
        {
        }

        #endregion Constructors
    }
}
