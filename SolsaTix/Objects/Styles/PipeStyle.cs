/*
 * Wraps a pipe style by ObjectId; all behaviour is inherited from StyleBase.
 */
using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Interfaces.Styles;

namespace SolsaTix.Objects.Styles
{
    public class PipeStyle : StyleBase, IPipeStyle
    {
        public PipeStyle(ObjectId objectId) : base(objectId)
        {
            
        }
    }
}
