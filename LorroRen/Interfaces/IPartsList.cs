using System.Collections.Generic;
using LorroRen.Enums;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// A parts list for one network type. It groups the part families that a pipe network may draw
    /// its sizes from.
    /// </summary>
    public interface IPartsList : ICivilEntity
    {
        /// <summary>
        /// Returns the network type of the parts list.
        /// </summary>
        NetworkType NetworkType { get; }
        /// <summary>
        /// Returns the list of part families in the pipe network.
        /// </summary>
        List<IPartFamily> PartFamilies { get; }
    }
}
