using System.Collections.Generic;
using LorroRen.Enums;
using LorroRen.Interfaces;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines a pipe network.
    /// </summary>
    public interface IPipeNetwork : ICivilEntity, IDataShortcut
    {
        /// <summary>
        /// Returns the network type of the pipe network.
        /// </summary>
        NetworkType NetworkType { get; }
        /// <summary>
        /// Gets the parts list of the pipe network.
        /// </summary>
        IPartsList PartsList { get; }
        /// <summary>
        /// Gets the list of pipes in the pipe network.
        /// </summary>
        List<IPipe> Pipes { get; }
        /// <summary>
        /// Gets the list of structures in the pipe network.
        /// </summary>
        List<IStructure> Structures { get; }
    }
}
