/*
 * The point on a structure where its profile label is placed.
 */
namespace LorroRen.Enums
{
    public enum StructureProfileLabelPlacementType
    {
        AtStructureTop = 0,
        AtStructureMiddle = 1,
        AtStructureBottom = 2
    }
}
