/*
 * Process-wide settable static slots for a FlexAppProgram, an IDrawing and an IApplication; each
 * is null until assigned.
 */
using FlexLicense;
using LorroRen.Interfaces;

namespace CalviVex.Modules
{
    public static class Globals
    {
        public static FlexAppProgram FlexAppProgram { get; set; }
        public static IDrawing Drawing { get; set; }
        public static IApplication Application { get; set; }
    }
}
