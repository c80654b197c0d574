/*
 * Wraps a Civil 3D marker style by ObjectId; name, identity and equality come from StyleBase.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;

namespace SolsaTix.Objects.Styles
{
    public class MarkerStyle : StyleBase, IMarkerStyle
    {
        private readonly ObjectId _styleId;

        public MarkerStyle(ObjectId styleId) : base(styleId)
        {
            _styleId = styleId;
        }
    }
}
