/*
 * Pipe length modes, center or end based in 2D or 3D, and the choices for structure measurement.
 */
namespace Settings.Enums
{
    public enum PipeLengthType
    {
        CenterToCenter2D,
        CenterToCenter3D,
        EndToEnd2D,
        EndToEnd3D
    }

    public enum MeasureStructureLocationType
    {
        ToBottom,
        ToSump
    }
}
