using System;
namespace LorroRen.Interfaces.Collections
{
    /// <summary>
    /// Defines a collectible item that can be stored in an <see cref="ICollectionBase">ICollectionBase</see> object.
    /// </summary>
    public interface ICollectible
    {
        /// <summary>
        /// The name of the collectible item.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// The description of the collectible item.
        /// </summary>
        string Description { get; set; }
        /// <summary>
        /// The unique ID of the collectible item.
        /// </summary>
        long ID { get; set; }
        /// <summary>
        /// Gets if the collectible item has been modified.
        /// </summary>
        bool IsModified { get; }
        /// <summary>
        /// Writes the collectible to an xrecord.
        /// </summary>
        /// <param name="parentDictionary"></param>
        object ToXRecord(object parentDictionary = null);
        /// <summary>
        /// Called when the collectible item has been modified.
        /// </summary>
        event EventHandler<ICollectibleEventArgs> Modified;
    }
    /// <summary>
    /// Defines the event arguments for the collectible item.
    /// </summary>
    public interface ICollectibleEventArgs
    {
        /// <summary>
        /// Get the key name of the collectible item.
        /// </summary>
        string KeyName { get; }
    }
}
