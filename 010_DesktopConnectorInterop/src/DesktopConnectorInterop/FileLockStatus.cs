/*
 * Wraps a connector LockStatus and forwards its state, owner, time and lock availability. The
 * getters are virtual. With the parameterless constructor, LockStatus stays null, so the base
 * getters throw unless a subclass overrides them.
 */
using Autodesk.DesktopConnector.API;
using System;
using Newtonsoft.Json;
using CollaborationUtils;
using Newtonsoft.Json.Linq;

namespace DesktopConnectorInterop
{
    public class FileLockStatus
    {
        public FileLockStatus()
        {

        }

        public FileLockStatus(Autodesk.DesktopConnector.API.LockStatus lockStatus)
        {
            LockStatus = lockStatus;
        }

        public LockStatus LockStatus { get; private set; }

        public virtual LockState State
        {
            get { return LockStatus.State; }
        }

        public virtual string LockOwner
        {
            get { return LockStatus.LockOwner; }
        }

        public virtual DateTime LockTime
        {
            get { return LockStatus.LockTime; }
        }

        public virtual FeatureAvailability CanLock
        {
            get { return LockStatus.CanLock; }
        }
    }
}
