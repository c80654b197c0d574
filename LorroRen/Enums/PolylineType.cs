/*
 * Tells apart the plain, 2D and 3D polyline entity kinds.
 */
namespace LorroRen.Enums
{
    public enum PolylineType
    {
        Polyline = 0,
        Polyline2d = 1,
        Polyline3d = 2,
    }
}
