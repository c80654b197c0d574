/*
 * Wraps a profile style id on DBObject directly, without StyleBase's members.
 */
using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Interfaces.Styles;

namespace SolsaTix.Objects.Styles
{
    public class ProfileStyle : DBObject, IProfileStyle
    {
        public ProfileStyle(ObjectId objectId) : base(objectId)
        {
        }
    }
}
