/*
 * Wraps a structure style by ObjectId; all behaviour is inherited from StyleBase.
 */
using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Interfaces.Styles;

namespace SolsaTix.Objects.Styles
{
    public class StructureStyle : StyleBase, IStructureStyle
    {
        public StructureStyle(ObjectId objectId) : base(objectId)
        {
        }
    }
}
