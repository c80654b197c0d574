/*
 * Wraps an AutoCAD table style by its ObjectId, with all behaviour inherited from StyleBase.
 */
using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Interfaces.Styles;

namespace SolsaTix.Objects.Styles
{
    public class AcadTableStyle : StyleBase, IAcadTableStyle
    {
        public AcadTableStyle(ObjectId styleId) : base(styleId)
        {

        }
    }
}
