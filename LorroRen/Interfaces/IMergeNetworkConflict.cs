/*
 * Pairs a source and destination part that clash when pipe networks are merged, with the chosen
 * resolution and its recorded outcome.
 */
using Settings.Enums;

namespace LorroRen.Interfaces
{
	public interface IMergeNetworkConflict
	{
		IPipeNetwork SourceNetwork { get; set; }
		IPart SourcePart { get; set; }
		IPart DestinationPart { get; set; }
		MergeNetworkConflictType ConflictType { get; set; }
		MergeNetworkConflictResolutionType ResolutionMethod { get; set; }
		IMergeNetworkResolutionDetails ResolutionDetails { get; set; }
		IPipe BreakPipe { get; set; }
    }
}
