/*
 * Declares an empty public class with no members or behavior.
 */
namespace IxviLia.FW
{
    public class Class1
    {
    }
}
