using System.Collections.Generic;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines an XRecord object.
    /// </summary>
    public interface IXRecord
    {
        /// <summary>
        /// Gets the parent dictionary object.
        /// </summary>
        IDBDictionary ParentDictionary { get; }
        /// <summary>
        /// Gets the state of whether the XRecord object exists.
        /// </summary>
        bool Exists { get; }
        /// <summary>
        /// Gets the name of the XRecord object.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Gets or sets the ResBuffer data of the XRecord.
        /// </summary>
        List<KeyValuePair<string, object>> ResultBufferData { get; set; }
    }
}
