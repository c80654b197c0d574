/*
 * Watches sheet set database events and, depending on a cached system variable, ties them to cloud
 * file locks. The manager registration in RegisterSheetSetMgrEvents routes every event into one
 * shared handler, which first posts usage waypoints through ConstructADP and then, only when the
 * EnableDSTLock flag is on, does the locking. When a sheet set in the docs drive opens, the
 * handler takes its cloud lock, locks the database locally if that fails, and subscribes itself to
 * that database with a cookie keyed by file name. When the set is closing, it releases an
 * exclusive cloud lock, unsubscribes with the stored cookie and unlocks the database.
 * UnRegisterSheetSetMgrEvents undoes only the manager registration.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Interop;
using Autodesk.DesktopConnector.API;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices;
using CollaborationUtils;
using DesktopConnectorInterop;

namespace CollaborationInterop
{
    public class SheetSets
    {
        /// <summary>
        /// Stays null unless RegisterSheetSetMgrEvents runs while the flag is on.
        /// </summary>
        AcSmSheetSetMgr m_ssMgr = null;
        /// <summary>
        /// The value -1 means not registered, so UnRegisterSheetSetMgrEvents does nothing before
        /// registration or when called a second time.
        /// </summary>
        int m_ssMgrCookie = -1;

        struct CookieData
        {
            public CookieData(int database, int sheetset)
            {
                this.Database = database;
                this.SheetSet = sheetset;
            }
            public int Database { get; set; }
            public int SheetSet { get; set; }

        }

        /// <summary>
        /// The class for the event notification, inherited from IAcSmEvents interface.
        /// </summary>
        public class SheetSetEventHandler : IAcSmEvents
        {
            /// <summary>
            /// Maps each sheet set file name to the cookie from db.Register. It keeps a database
            /// from being subscribed twice and supplies the cookie needed to unsubscribe when that
            /// file closes.
            /// </summary>
            private Dictionary<string, int> m_cookies = new Dictionary<string,int>();

            /// <summary>
            /// The member function for event notification.
            /// eventcode: Event code identifying the change.
            /// comp: The Autodesk SheetSet Object Model component related to the event.
            /// </summary>
            /// <param name="eventcode"></param>
            /// <param name="comp"></param>
            public void OnChanged(AcSmEvent eventcode, IAcSmPersist comp)
            {
                // This runs before the flag check, so open, lock and create waypoints are posted
                // for every event that reaches the handler, even when locking is off.
                SheetSets.ConstructADP(eventcode, comp);
                if (!ShouldEnableDSTLock)
                    return;

                if (eventcode == AcSmEvent.ACSM_DATABASE_OPENED)
                {
                    AcSmDatabase db = comp.GetDatabase();
                    string sheetSetFile = db.GetFileName();

                    DocsDrive docsDrive = new DocsDrive();
                    if (docsDrive.Contains(sheetSetFile))
                    {
                        // Item1 takes only the lock result from the returned tuple.
                        DesktopConnectorDrive.LockFileResult result = docsDrive.LockFile(sheetSetFile, true).Item1;

                        // IsCloud is fixed at true because this branch is reached only for files
                        // inside the docs drive.
                        AdpWaypoint waypoint = new AdpWaypoint(WaypointNames.LockSheetSet);
                        waypoint.addAttribute<bool>(WaypointAttributes.IsCloud, true);
                        waypoint.addAttribute<string>(WaypointAttributes.DCItemId, docsDrive.GetDCItemId(sheetSetFile));
                        waypoint.addAttribute<string>(WaypointAttributes.ProjectId, docsDrive.GetProjectId(sheetSetFile));
                        waypoint.reached();

                        // The local database lock is applied only when the cloud lock was neither
                        // newly taken (Success) nor already held by this user (LockByMe).
                        if (result != DesktopConnectorDrive.LockFileResult.Success
                         && result != DesktopConnectorDrive.LockFileResult.LockByMe)
                        {
                            db.LockDb(db);
                        }
                    }

                    // The subscription happens for every opened sheet set, cloud or local. A
                    // repeated open event for the same file name reuses the existing entry.
                    if (!m_cookies.ContainsKey(sheetSetFile))
                    {
                        // Subscribes this handler to the database itself, so that database's own
                        // events also reach OnChanged. The cookie is kept for Unregister.
                        int acsm_db_cookie = db.Register(this);
                        m_cookies.Add(sheetSetFile, acsm_db_cookie);
                    }
                }
                else if (eventcode == AcSmEvent.ACSM_DATABASE_IS_CLOSING)
                {
                    AcSmDatabase db = comp.GetDatabase();
                    string sheetSetFile = db.GetFileName();                   

                    DocsDrive docsDrive = new DocsDrive();
                    if (docsDrive.Contains(sheetSetFile))
                    {
                        FileLockStatus fileLockStatus = docsDrive.GetFileLockStatus(sheetSetFile);
                        // Only an exclusive lock is released. The force flag is true only when the
                        // synchronisation lock option is Enable.
                        if (fileLockStatus.LockStatus.State == LockState.Exclusive)
                        {
                            bool isForceUnlock = CloudCollaboration.syncLockOption == CloudCollaboration.SyncLockOption.Enable;
                            docsDrive.UnLockFile(sheetSetFile, isForceUnlock, true);
                        }
                    }

                    // Only databases subscribed at open are unsubscribed and unlocked here.
                    // Removing the entry lets a later reopen subscribe again.
                    if (m_cookies.ContainsKey(sheetSetFile))
                    {
                        db.Unregister(m_cookies[sheetSetFile]);
                        m_cookies.Remove(sheetSetFile);

                        // When the SheetSet is closing, the SheetSetFile is locking, need to unlock it, but the db is closing,
                        // But do not want to change lock status, will not lock it, so directly unlock it.
                        if (db.GetLockStatus() != AcSmLockStatus.AcSmLockStatus_UnLocked)
                        {
                            db.UnlockDb(db, true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A single handler instance serves the manager registration and every database
        /// subscription, so m_cookies covers all open sheet sets.
        /// </summary>
        SheetSetEventHandler m_ssHandler = new SheetSetEventHandler();

        /// <summary>
        /// Null means the system variable has not been read yet. Because the field is static, the
        /// first read is kept for the whole process and later changes to the variable are not seen.
        /// </summary>
        static bool? m_bShouldEnableDSTLock = null;
        static bool ShouldEnableDSTLock
        {
            get
            {
                if (!m_bShouldEnableDSTLock.HasValue)
                {
                    // A missing variable yields false. Otherwise the boxed value is unboxed as
                    // short, and any non-zero value enables locking.
                    object sysvarValue = Application.TryGetSystemVariable("EnableDSTLock");
                    if (sysvarValue == null)
                    {
                        m_bShouldEnableDSTLock = false;
                    }
                    else
                    {
                        m_bShouldEnableDSTLock = ((short)sysvarValue) != 0;
                    }
                }
                return m_bShouldEnableDSTLock.Value;
            }
        }

        public void RegisterSheetSetMgrEvents()
        {
            if (ShouldEnableDSTLock)
            {
                // Initial sheetset Mgr to deal with cloud SheetSet file.
                m_ssMgr = (AcSmSheetSetMgr)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("1C3AEBB1-823D-4831-980F-C1481311B3A0")));
                m_ssMgrCookie = m_ssMgr.Register(m_ssHandler);
            }
        }

        /// <summary>
        /// Removes only the manager registration. Database subscriptions held in the handler are
        /// removed by their own closing events.
        /// </summary>
        public void UnRegisterSheetSetMgrEvents()
        {
            if (ShouldEnableDSTLock
             && m_ssMgrCookie != -1)
            {
                m_ssMgr.Unregister(m_ssMgrCookie);
                m_ssMgrCookie = -1;
            }
        }

        /// <summary>
        /// Posts one waypoint for each opened, locked or created event, and ignores all other event
        /// codes. Files ending in .tmp are skipped case-insensitively, so "Plan.TMP" posts nothing.
        /// The drive flag and ids are looked up once and captured by the delegate, so each waypoint
        /// carries the same three attributes.
        /// </summary>
        static void ConstructADP(AcSmEvent eventcode, IAcSmPersist comp)
        {
            switch (eventcode)
            {
                case AcSmEvent.ACSM_DATABASE_OPENED:
                case AcSmEvent.ACSM_DATABASE_LOCKED:
                case AcSmEvent.ACSM_DATABASE_CREATED:
                {
                    AcSmDatabase db = comp.GetDatabase();
                    String sheetSetFile = db.GetFileName();
                    if (sheetSetFile.ToLower().EndsWith(@".tmp"))
                        return;

                    DocsDrive docsDrive = new DocsDrive();
                    Boolean isCloud = docsDrive.Contains(sheetSetFile);
                    String dcItemId = docsDrive.GetDCItemId(sheetSetFile);
                    String projectId = docsDrive.GetProjectId(sheetSetFile);

                    Action<WaypointNames> postWaypoint = delegate(WaypointNames wayPointIndex)
                    {
                        AdpWaypoint waypoint = new AdpWaypoint(wayPointIndex);
                        waypoint.addAttribute<bool>(WaypointAttributes.IsCloud, isCloud);
                        waypoint.addAttribute<string>(WaypointAttributes.DCItemId, dcItemId);
                        waypoint.addAttribute<string>(WaypointAttributes.ProjectId, projectId);
                        waypoint.reached();
                    };

                    if (eventcode == AcSmEvent.ACSM_DATABASE_OPENED)
                    {
                        postWaypoint(WaypointNames.OpenSheetSet);
                    }
                    else if (eventcode == AcSmEvent.ACSM_DATABASE_LOCKED)
                    {
                        postWaypoint(WaypointNames.AutoCadLockSheetSet);
                    }
                    else if (eventcode == AcSmEvent.ACSM_DATABASE_CREATED)
                    {
                        postWaypoint(WaypointNames.CreateSheetSet);
                    }

                    break;
                }
            }
        }
    }
}
