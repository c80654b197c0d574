// Stand-in of the CAD host's managed API (civil point groups): only the members the plug-in calls.
namespace Autodesk.Civil.DatabaseServices
{
    public partial class PointGroup : Autodesk.AutoCAD.DatabaseServices.DBObject { }
}
