/*
 * Alignment reference modes, with implicit values 0 for Top through 4 for Bottom.
 */
namespace Settings.Enums
{
    public enum AlignMode
    {
        Top,
        Crown,
        Centerline,
        Invert,
        Bottom
    }
}
