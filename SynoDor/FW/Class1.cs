/*
 * Declares an empty public class with no members or behavior.
 */
namespace SynoDor.FW
{
    public class Class1
    {
    }
}
