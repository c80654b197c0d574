/*
 * Declares an empty class whose constructor does nothing.
 */
namespace SolsaTix._2025
{
    public class Class1
    {
        public Class1()
        {

        }
    }
}
