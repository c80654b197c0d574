/*
 * Wraps a Civil 3D profile view by ObjectId, with all behavior inherited unchanged.
 */
using LorroRen.Interfaces;
using Autodesk.AutoCAD.DatabaseServices;

namespace SolsaTix.Objects
{
    public class ProfileView : MelmevexCivilEntity, IProfileView
    {
        public ProfileView(ObjectId pvId)
            : base(pvId)
        {
        }
    }
}
