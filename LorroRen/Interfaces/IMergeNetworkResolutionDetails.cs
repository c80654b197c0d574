/*
 * Records the result of resolving one merge conflict: whether it succeeded, a message, and which
 * structures and pipes were touched.
 */
using System.Collections.Generic;

namespace LorroRen.Interfaces
{
	public interface IMergeNetworkResolutionDetails
	{
		bool? ResolutionSuccess { get; set; }
		string ResolutionMessage { get; set; }
		List<IStructure> StructuresRemoved { get; set; }
		List<IStructure> StructuresAdded { get; set; }
		List<IStructure> StructuresModified { get; set; }
		List<IPipe> PipesAdded { get; set; }
		List<IPipe> PipesBroken { get; set; }
		List<IPipe> PipesModified { get; set; }
    }
}
