using System.Collections.Generic;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines an XData object.
    /// </summary>
    public interface IXData
    {
        /// <summary>
        /// Gets or sets the list of RegApp data objects.
        /// </summary>
        List<IRegAppData> AppData { get; set; }
        /// <summary>
        /// Gets the RegAppData object by the RegAppName.
        /// </summary>
        /// <param name="appId"></param>
        /// <returns></returns>
        IRegAppData GetAppData(string appId);
        /// <summary>
        /// Adds a new RegAppData object to the list.
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="data"></param>
        void AddAppData(string appId, List<object> data);
        /// <summary>
        /// Removes a RegAppData object from the list.
        /// </summary>
        /// <param name="appId"></param>
        void RemoveAppData(string appId);
    }
}
