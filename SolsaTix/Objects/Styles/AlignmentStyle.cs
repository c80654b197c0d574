/*
 * Wraps a Civil 3D alignment style by ObjectId; the constructor only forwards the id, so identity,
 * equality and the Name property all come from StyleBase.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using MELMEVEX_Logger.Enums;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using CalviVex.Modules;

namespace SolsaTix.Objects.Styles
{
    public class AlignmentStyle : StyleBase, IAlignmentStyle
    {
        public AlignmentStyle(ObjectId objectId) : base(objectId)
        {
            
        }
    }
}
