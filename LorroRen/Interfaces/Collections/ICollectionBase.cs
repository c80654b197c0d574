using System.Collections.Generic;
namespace LorroRen.Interfaces.Collections
{
    /// <summary>
    /// Provides methods to update and retrieve a collection of <see cref="ICollectible"/> objects
    /// </summary>
    public interface ICollectionBase : IEnumerable<ICollectible>
    {
        /// <summary>
        /// The list of collectible keys stored in the collection object.
        /// </summary>
        List<KeyValuePair<string, System.Type>> CollectibleKeys { get; }
        /// <summary>
        /// The count of <see cref="ICollectible"/> objects stored in the collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Adds a new <see cref="ICollectible"/> object to the collection.
        /// </summary>
        void Add(ICollectible newCollectible);
        /// <summary>
        /// Clears all of the <see cref="ICollectible"/> objects in the collection.
        /// </summary>
        void Clear();
        /// <summary>
        /// Determines if the collection contains the collectible.
        /// </summary>
        /// <param name="keyName"></param>
        bool Contains(string keyName);
        /// <summary>
        /// Determines if the collection contains the collectible.
        /// </summary>
        /// <param name="id"></param>
        bool Contains(long id);
        /// <summary>
        /// Removes the collectible at the specified index.
        /// </summary>
        void Remove(int index);
        /// <summary>
        /// Removes the collectible by the <see cref="ICollectible.Name">name</see> of the collectible.
        /// </summary>
        void Remove(string keyName);
        /// <summary>
        /// Updates the selected member of the collection.
        /// </summary>
        /// <param name="collectible"></param>
        void Update(ICollectible collectible);
        /// <summary>
        /// Returns a new instance of an <see cref="ICollectible">ICollectible</see> implementation.
        /// </summary>
        /// <param name="collectibleName">The name of the collectible.</param>
        /// <returns>A new instance of an <see cref="ICollectible">ICollectible</see> implementation.</returns>
        ICollectible NewCollectible(string collectibleName = "");
    }
}
