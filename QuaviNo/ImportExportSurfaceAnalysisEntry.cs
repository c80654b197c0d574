/*
 * Declares an empty public class whose only member is a parameterless constructor that does
 * nothing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace QuaviNo
{
    public class ImportExportSurfaceAnalysisEntry
    {
        public ImportExportSurfaceAnalysisEntry()
        {
        }
    }
}
