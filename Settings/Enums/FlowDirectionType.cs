/*
 * Flow direction options, where Bidirectional has value 0 and so is the default.
 */
namespace Settings.Enums
{
    public enum FlowDirectionType
    {
        Bidirectional,
        StartToEnd,
        EndToStart,
        NoFlowDirection
    }
}
