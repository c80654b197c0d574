/*
 * Length units with implicit values from 0 (foot) to 7 (decimeter).
 */
namespace LorroRen.Enums
{
    public enum UnitType
    {
        foot, 
        meter,
        mile,
        kilometer,
        inch,
        yard,
        centimeter,
        decimeter,
    }
    
}
