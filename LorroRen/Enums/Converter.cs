/*
 * Turns a settings string into a SurfaceSelectionType by exact, case-sensitive match on the member
 * names. Any other text falls back to AllSurfaces. That includes an empty string or a name with
 * different casing, and a null argument also matches no case and gives AllSurfaces.
 */
using LorroRen.Enums;

namespace LorroRen.Enums
{
    public static class Converter
    {
        public static SurfaceSelectionType GetSurfaceSelectionType( string selectionTypeString)
        {
            switch( selectionTypeString)
            {
                case "AllSurfaces":
                    return SurfaceSelectionType.AllSurfaces;
                case "TinOnly":
                    return SurfaceSelectionType.TinOnly;
                case "GridOnly":
                    return SurfaceSelectionType.GridOnly;
                case "TinVolumeOnly":
                    return SurfaceSelectionType.TinVolumeOnly;
                case "GridVolumeOnly":
                    return SurfaceSelectionType.GridVolumeOnly;
                case "TinAndGrid":
                    return SurfaceSelectionType.TinAndGrid;
                case "TinAndGridVolume":
                    return SurfaceSelectionType.TinAndGridVolume;
                default:
                    return SurfaceSelectionType.AllSurfaces;


            }
        }
    }

    
}
