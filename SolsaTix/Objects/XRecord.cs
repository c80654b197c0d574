/*
 * Wraps an xrecord by id and keeps the name and parent dictionary given to the constructor; Name
 * returns that stored name.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using LorroRen.Interfaces;
using SolsaTix.Classes;
using Color = Autodesk.AutoCAD.Colors.Color;

namespace SolsaTix.Objects
{
    public  class XRecord : DBObject, IXRecord
    {
        private IDBDictionary _parentDict;
        private string _xrecordName;

        public IDBDictionary ParentDictionary => null;

        public string Name => _xrecordName;

        public bool Exists => false;

        /// <summary>
        /// The name and dictionary are stored as passed in, without being checked against the
        /// database.
        /// </summary>
        public XRecord(ObjectId xrecordId, string name, IDBDictionary parentDict) : base(xrecordId)
        {
            _parentDict = parentDict;
            _xrecordName = name;
            ObjectId = xrecordId;
        }


    }
}
