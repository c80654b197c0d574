// Stand-in of the CAD host's managed API (civil sections, section views, sample line groups): only the members the plug-in calls.
namespace Autodesk.Civil.DatabaseServices
{
    public partial class Section : Entity { }
    public partial class SectionView : Entity { }
    public partial class SampleLineGroup : Entity { }
}
