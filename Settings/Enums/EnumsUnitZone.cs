/*
 * Unit enums with explicit integer values, which must stay as given for any code that casts them
 * to or from integers.
 */
namespace Settings.Enums
{
    public enum DrawingUnitType
    {
        Meters = 2,
        Feet = 30
    }
    public enum AngleUnitType
    {
        Radian=178, 
        Degree=179, 
        Grad=180 
    }
    public enum ImperialToMetricConversionType
    {
        InternationalFoot = 536870912,
        USSurveyFoot = 1073741824
    }
}
