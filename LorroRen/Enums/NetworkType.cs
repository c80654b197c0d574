/*
 * Network flow kinds; Undefined is -1, so 0 means Gravity.
 */
namespace LorroRen.Enums
{
    public enum NetworkType
    {
        Undefined = -1,
        Gravity = 0,
        Pressure = 1
    }
}
