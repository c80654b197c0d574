using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// XRecords are counted separately from Count.
    /// </summary>
    public interface IDBDictionary
    {
        /// <summary>
        /// Gets or sets the name of the DBDictionary.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the number of native items in the dictionary.
        /// </summary>
        /// <remarks>If you add an item to the dictionary that is not a recognized native
        /// item, AutoCAD provides an XRecord object to contain your item. Each XRecord is
        /// not included in the Count value, but in the XRecordsCount value.</remarks>
        int Count { get; }

        /// <summary>
        /// Gets an extension record at a given name.
        /// </summary>
        /// <param name="name"></param>
        IXRecord GetXRecordAt(string name);

        /// <summary>
        /// Gets an extension record at a given index.
        /// </summary>
        /// <param name="index"></param>
        IXRecord GetXRecordAt(int index);

        /// <summary>
        /// Gets a list of Dictionaries at and under this level.
        /// </summary>
        List<IDBDictionary> Contents { get; }

        /// <summary>
        /// Gets all the extension records at and under this level.
        /// </summary>
        List<IXRecord> XRecords { get; }
    }
}
