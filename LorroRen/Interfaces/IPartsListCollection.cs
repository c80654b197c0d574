using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// A collection of parts lists. PartFamilies gathers the families from every list it holds.
    /// </summary>
    public interface IPartsListCollection : ICollection<IPartsList>
    {
        /// <summary>
        /// Returns the list of part families in the pipe network.
        /// </summary>
        List<IPartFamily> PartFamilies { get; }
    }
}
