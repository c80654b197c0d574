/*
 * A class with no members besides an empty parameterless constructor.
 */
using MELMEVEX_AppCoreResources.Core;

namespace ValvaFen.FW
{
    public class Class1
    {
        public Class1()
        {
        }

    }
}
