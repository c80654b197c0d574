/*
 * Wraps a Civil 3D profile by its ObjectId, inheriting Name, Description and XData access from
 * MelmevexCivilEntity.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using static SolsaTix.Classes.AutoCAD;
using LorroRen.Interfaces;
using SolsaTix.Classes;

namespace SolsaTix.Objects
{
    public class Profile : MelmevexCivilEntity, IProfile
    {
        public Profile(ObjectId id)
            : base(id)
        {
        }
    }
}
