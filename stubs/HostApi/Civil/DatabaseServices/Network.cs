// Stand-in of the CAD host's managed API (civil pipe networks): only the members the plug-in calls.
namespace Autodesk.Civil.DatabaseServices
{
    public partial class Network : Entity { }
}
