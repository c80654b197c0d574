/*
 * Describes a pipe network structure with a settable location and the list of pipes attached to
 * it.
 */
using System.Collections.Generic;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using Settings.Enums;
namespace LorroRen.Interfaces
{
    public interface IStructure : IPart
    {
        List<IPipe> ConnectedPipes { get; }
        /// <summary>
        /// Connecting and disconnecting both return a bool.
        /// </summary>
        bool ConnectToPipe(IPipe pipe);
        bool DisconnectFromPipe(IPipe pipe);
        IPoint Location { get; set; }
        double GetHeightFrom(MeasureStructureLocationType measureLocation);
    }
}
