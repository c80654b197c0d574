namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines an object factory that provides methods for creating new instances of specified types.
    /// </summary>
    public interface IObjectFactory
    {
        /// <summary>
        /// Creates a new instance of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of object to create.</typeparam>
        /// <returns>A new instance of the specified type.</returns>
        T Create<T>() where T : class;

        /// <summary>
        /// Creates a new instance of the specified type from a prototype object.
        /// </summary>
        /// <typeparam name="T">The type of object to create.</typeparam>
        /// <param name="prototype">The prototype object.</param>
        /// <returns>A new instance of the specified type.</returns>
        T Create<T>(object prototype) where T : class;
    }
}
