using System.Collections.Generic;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines a registered application data object.
    /// </summary>
    public interface IRegAppData
    {
        /// <summary>
        /// The application name of the data values.
        /// </summary>
        string RegAppName { get; set; }
        /// <summary>
        /// The list of data values for the registered application.
        /// </summary>
        List<object> Values { get; set; }
    }
}
