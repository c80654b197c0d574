/*
 * Handles an entity's extended data for each registered application name. Every public method
 * first makes sure the application name is registered in the active database's RegAppTable, and
 * adds it there if it is missing. It then works through a new RegAppData wrapper for the parent
 * object and that name. Reading returns the wrapper, adding assigns the data list to its Values,
 * and removing assigns null to Values.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using MELMEVEX_Logger.Enums;
using LorroRen.Interfaces;
using SolsaTix.Classes;
using SolsaTix.Enums;

// ReSharper disable InconsistentNaming
namespace SolsaTix.Objects
{
    /// <summary>
    /// XData Class to handle data added to entities.
    /// </summary>
    public class XData : IXData
    {
        /// <summary>
        /// Id of the entity whose extended data is read and written.
        /// </summary>
        private ObjectId _parentObjectId;
        
        public XData(ObjectId parentObjectId)
        {
            _parentObjectId = parentObjectId;
            // Starts empty; these methods return or write data through RegAppData and never add to
            // this list.
            AppData = new List<IRegAppData>();
        }
        
        public List<IRegAppData> AppData { get; set; }

        public IRegAppData GetAppData(string appId)
        {
            // verify the regapp exists before returning the data:
            if (VerifyRegAppExists(appId))
            {
                // Returns null only when the name could not be registered.
                return new RegAppData(_parentObjectId, appId);
            }

            return null;
        }

        public void AddAppData(string appId, List<object> data)
        {
            // verify the regapp exists before adding data:
            if (VerifyRegAppExists(appId))
            {
                IRegAppData regappData = new RegAppData(_parentObjectId, appId);
                regappData.Values = data;
            }
        }

        public void RemoveAppData(string appId)
        {
            
            if (VerifyRegAppExists(appId))
            {
                IRegAppData regappData = new RegAppData(_parentObjectId, appId);
                // Clearing is done by assigning null to Values on a new wrapper for this
                // application name.
                regappData.Values = null;
            }
        }

        /// <summary>
        /// Returns true when the name was already registered or was added here, so callers can
        /// treat true as ready to use.
        /// </summary>
        private bool VerifyRegAppExists(string appId)
        {
            bool retVal = false;
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                RegAppTable rat = tr.GetObject(AutoCAD.Active.Database.RegAppTableId, OpenMode.ForRead) as RegAppTable;
                retVal = rat.Has(appId);

                if (!retVal)
                {
                    // Upgrades the table to write only when a record must be added, and registers
                    // the new record with the transaction so the commit stores it.
                    using (RegAppTableRecord rgRec = new RegAppTableRecord())
                    {
                        rgRec.Name = appId;
                        rat.UpgradeOpen();
                        rat.Add(rgRec);
                        tr.AddNewlyCreatedDBObject(rgRec, true);
                    }

                    // check again after adding.
                    retVal = rat.Has(appId);
                }
            });

            return retVal;
        }
    }
}
