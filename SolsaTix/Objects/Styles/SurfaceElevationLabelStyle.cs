using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Interfaces.LabelStyles;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;

namespace SolsaTix.Objects.Styles
{
    /// <summary>
    /// Keeps its own copy of the id as well as the one held by StyleBase.
    /// </summary>
    public class SurfaceElevationLabelStyle : StyleBase, ISurfaceElevationLabelStyle
    {
        private ObjectId _styleId;

        public SurfaceElevationLabelStyle(ObjectId styleId) : base(styleId)
        {
            _styleId = styleId;
        }
    }
}
