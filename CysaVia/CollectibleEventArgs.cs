/*
 * Carries the key name of a Modified event. CollectionBase.CollectionModified saves under that
 * key.
 */
using LorroRen.Interfaces.Collections;
using System;

namespace CysaVia
{
    public class CollectibleEventArgs: EventArgs, ICollectibleEventArgs
    {
        #region Public Properties
        public string KeyName { get; }
        #endregion
        public CollectibleEventArgs(string keyName)
        {
            KeyName = keyName;
        }
    }
}
