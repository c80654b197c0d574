// Stand-in of the CAD host's managed API (the command line's input, for the stand-in): only the members the plug-in and Host.exe use.
using System;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>
    /// for the stand-in: where the command line reads its next line. Host.exe sets it to Console.In.ReadLine;
    /// a test may set it to read from a queue. A null line means the input has ended (taken as Escape).
    /// </summary>
    public static partial class HostInput
    {
        public static Func<string> ReadLine = Console.In.ReadLine;
    }
}
