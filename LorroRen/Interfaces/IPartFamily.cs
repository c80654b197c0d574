using System.Collections.Generic;
using LorroRen.Enums;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// A family of part sizes for one network type. The sizes are split into four lists by part
    /// kind: pipes, structures, fittings and appurtenances, each of which may be empty.
    /// </summary>
    public interface IPartFamily : ICivilEntity
    {
        /// <summary>
        /// Returns the network type of the part family.
        /// </summary>
        NetworkType NetworkType { get; }
        /// <summary>
        /// Returns the pipe collection of the part family.
        /// </summary>
        List<IPartSize> Pipes { get; }
        /// <summary>
        /// Returns the structure collection of the part family.
        /// </summary>
        List<IPartSize> Structures { get; }
        /// <summary>
        /// Returns the fitting collection of the part family.
        /// </summary>
        List<IPartSize> Fittings { get; }
        /// <summary>
        /// Returns the appurtenance collection of the part family.
        /// </summary>
        List<IPartSize> Appurtenances { get; }
    }
}
