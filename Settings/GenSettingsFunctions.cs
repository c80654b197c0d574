using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using FlexLicense;
using System;
using System.IO;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Settings
{
    public static class GenSettingsFunctions
    {
        private static string SettingsTag = "Settings";

        /// <summary>
        /// Reads settings from the application's AutoCAD dictionary in the current drawing
        /// </summary>
        /// <param name="appData">Application-specific data from flex configuration file</param>
        /// <returns>The serialized settings from the drawing</returns>
        public static string ReadSettingsFromDrawing(FlexAppData appData)
        {
            string settingsData = null;

            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    Database db = doc.Database;

                    // settingsData is always null at this point, so the read always runs.
                    if (settingsData == null)
                        settingsData = ReadSettingsFromDrawing(appData, db);
                }
            }
            catch (Exception e)
            {
            }

            return settingsData;
        }

        /// <summary>
        /// Reads settings from the application's AutoCAD dictionary in the provided database
        /// </summary>
        /// <param name="appData">Application-specific data from flex configuration file</param>
        /// <param name="db">Database object from drawing.</param>
        /// <returns>The serialized settings from the drawing</returns>
        internal static string ReadSettingsFromDrawing(FlexAppData appData, Database db)
        {
            string settingsData = null;

            try
            {
                // An active document is required and gets locked even when db belongs to another
                // drawing. Without one, null is returned.
                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    using (doc.LockDocument())
                    {
                        using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            DBDictionary namedObjsDict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                            if (namedObjsDict.Contains(appData.AppName) == true)
                            {
                                DBDictionary appNameDict = (DBDictionary)tr.GetObject(namedObjsDict.GetAt(appData.AppName), OpenMode.ForRead);
                                if (appNameDict.Contains(SettingsTag))
                                {
                                    // The record is opened for write although it is only read.
                                    Xrecord xRec = (Xrecord)tr.GetObject(appNameDict.GetAt(SettingsTag), OpenMode.ForWrite);
                                    // Only the first value of the record's data is read as the
                                    // settings text.
                                    if (xRec.Data != null)
                                        settingsData = xRec.Data.AsArray()[0].Value.ToString();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }

            return settingsData;
        }

        /// <summary>
        /// Reads settings from the application's AutoCAD dictionary in the provided database
        /// </summary>
        /// <param name="appData">Application-specific data from flex configuration file</param>
        /// <param name="filePath">File path to drawing.</param>
        /// <returns>The serialized settings from the drawing</returns>
        public static string ReadSettingsFromDrawing(FlexAppData appData, string filePath)
        {
            string settingsData = "";

            using (Database db = new Database(false, false))
            {
                try
                {
                    // The file is opened read-only with shared read access and no password.
                    // Exceptions from here propagate to the caller.
                    db.ReadDwgFile(filePath, FileShare.Read, true, "");

                    settingsData = ReadSettingsFromDrawing(appData, db);
                    // A drawing without stored settings returns an empty string rather than null.
                    if(settingsData == null)
                    {
                        settingsData = "";
                    }

                    // Finishes loading the drawing into memory and releases the file before the
                    // database is disposed.
                    db.CloseInput(true);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            return settingsData;
        }

        /// <summary>
        /// Saves settings to the application's AutoCAD dictionary in the current drawing
        /// </summary>
        /// <param name="appData">Application-specific data from flex configuration file</param>
        /// <param name="settingsData">The serialized settings to save to the drawing</param>
        public static void WriteSettingsToDrawing(FlexAppData appData, string settingsData)
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    Database db = doc.Database;
                    using (doc.LockDocument())
                    {
                        using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            DBDictionary namedObjsDict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                            DBDictionary appNameDict;

                            // The application dictionary is created on first save under the
                            // AppName key.
                            if (namedObjsDict.Contains(appData.AppName) == false)
                            {
                                appNameDict = new DBDictionary();

                                // The named objects dictionary was opened for read, so it must be
                                // upgraded before SetAt.
                                namedObjsDict.UpgradeOpen();
                                namedObjsDict.SetAt(appData.AppName, appNameDict);
                                tr.AddNewlyCreatedDBObject(appNameDict, true);
                            }
                            else
                            {
                                appNameDict = (DBDictionary)tr.GetObject(namedObjsDict.GetAt(appData.AppName), OpenMode.ForRead);
                            }

                            Xrecord xRec;

                            if (appNameDict.Contains(SettingsTag) == true)
                            {
                                xRec = (Xrecord)tr.GetObject(appNameDict.GetAt(SettingsTag), OpenMode.ForWrite);
                            }
                            else
                            {
                                xRec = new Xrecord();

                                // Assure that appNameDict is open for write
                                if (appNameDict.IsWriteEnabled == false)
                                    appNameDict.UpgradeOpen();

                                appNameDict.SetAt(SettingsTag, xRec);
                                tr.AddNewlyCreatedDBObject(xRec, true);
                            }

                            // All the settings text is stored as a single text value. This
                            // replaces any earlier data.
                            xRec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, settingsData));
                            // If an exception occurs first, the transaction ends without Commit
                            // and the drawing is left unchanged.
                            tr.Commit();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes all saved settings from the drawing
        /// </summary>
        /// <param name="appData">Application-specific data from flex configuration file</param>
        public static void RemoveSettingsFromDrawing(FlexAppData appData)
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    Database db = doc.Database;
                    using (doc.LockDocument())
                    {
                        using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            DBDictionary namedObjsDict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                            if (namedObjsDict.Contains(appData.AppName) == true)
                            {
                                DBDictionary appNameDict = (DBDictionary)tr.GetObject(namedObjsDict.GetAt(appData.AppName), OpenMode.ForWrite);
                                // The whole application dictionary is erased only when it holds a
                                // Settings entry; otherwise it stays.
                                if (appNameDict.Contains(SettingsTag))
                                {
                                    Xrecord xRec = (Xrecord)tr.GetObject(appNameDict.GetAt(SettingsTag), OpenMode.ForWrite);
                                    if (xRec.Data != null)
                                        xRec.Erase();

                                    appNameDict.Erase();
                                }
                            }
                            tr.Commit();
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Determines where to write the settings to based on the StoreInDrawing bool in the given Settings collection
        /// and calls the appropriate write function.
        /// </summary>
        /// <param name="appData">Application-specific data from flex configuration file</param>
        /// <param name="settings">The settings to write to the drawing or the file specific by the setting file</param>
        public static void SaveSettings(FlexAppData appData, SettingsCollection settings)
        {
            // The startup settings decide the storage location. Without them, settings always go
            // to the file.
            SettingsStartup startup = (settings.GetSettingsByType(typeof(SettingsStartup))) as SettingsStartup;
            if (startup != null)
            {
                if (startup.StoreInDrawing)
                {
                    // The XML declaration is dropped before storing in the drawing, matching what
                    // ToString produces.
                    WriteSettingsToDrawing(appData, settings.WriteSettings(true));
                }
                else
                {
                    // File storage also clears any copy in the drawing, so stale drawing settings
                    // cannot take precedence.
                    RemoveSettingsFromDrawing(appData);
                    settings.WriteSettingsFile(null);
                }
            }
            else
            {
                RemoveSettingsFromDrawing(appData);
                settings.WriteSettingsFile(null);
            }
        }

        /// <summary>
        /// Replaces the "{0}" and "{1}" placeholders in the given string with spaces
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string FormatCommandName(string name)
        {
            // Example: "Pipe{0}Tools" becomes "Pipe Tools". A null name throws
            // NullReferenceException.
            return name.Replace("{0}", " ").Replace("{1}", " ");
        }
    }
}
