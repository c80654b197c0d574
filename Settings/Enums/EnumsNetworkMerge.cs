/*
 * Lists the conflict kinds between source and destination network parts during a network merge,
 * and the resolutions that can be picked for them.
 */
namespace Settings.Enums
{
    public enum MergeNetworkConflictType
    {
        SourceStructureOverlapsDestinationStructure,
        SourceStructureOverlapsDestinationPipe,
        SourcePipeEndsWithinDestinationStructure,
        SourcePipeEndsAlongDestinationPipe,
        SourcePipeCrossesThroughDestinationPipe,
        SourcePipeCrossesThroughDestinationStructure,
        DestinationPipeEndsAlongSourcePipe
    }

    public enum MergeNetworkConflictResolutionType
    {
        /// <summary>
        /// DoNothing has value 0, so it is the value of any resolution field left unset.
        /// </summary>
        DoNothing,

        /// <summary>
        /// The remaining resolutions come in groups: which structure to keep, how to connect a pipe
        /// to a structure, and how to break pipes at a new structure.
        /// </summary>
        RemoveSourceStructure_KeepDestinationStructure,
        RemoveDestinationStructure_KeepSourceStructure,

        BreakDestinationPipe_ConnectToSourceStructure,
        ConnectSourcePipeToDestinationStructure,

        BreakDestinationPipe_AddStructure_ConnectSourcePipeToNewStructure,
        BreakSourcePipe_AddStructure_ConnectDestinationPipeToNewStructure,

        BreakSourcePipe_ConnectToDestinationStructure,
        BreakAllPipes_AddStructure_ConnectPipesToNewStructure
    }
}
