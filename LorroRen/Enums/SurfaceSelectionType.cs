/*
 * Surface filter; Converter.GetSurfaceSelectionType maps member names to it and defaults to
 * AllSurfaces.
 */
namespace LorroRen.Enums
{
    public enum SurfaceSelectionType
    {
        AllSurfaces = 0,
        TinOnly = 1,
        GridOnly = 2,
        TinVolumeOnly = 3,
        GridVolumeOnly = 4,
        TinAndGrid = 5,
        TinAndGridVolume = 6
    }
}
