/*
 * Surface kinds: TIN and grid, their volume variants, and top soil strip.
 */
namespace LorroRen.Enums
{
    public enum SurfaceType
    {
        TinSurface = 0,
        GridSurface = 1,
        TinVolumeSurface = 2,
        GridVolumeSurface = 3,
        Top_Soil_Strip_Surface = 4
    }
}
