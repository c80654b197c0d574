/*
 * The view an object is displayed in: plan, model, profile or section.
 */
namespace LorroRen.Enums
{
    public enum ObjectDisplayView
    {
        Plan = 0,
        Model = 1,
        Profile = 2,
        Section = 3
    }
}
