using LorroRen.Interfaces.Styles;
using System.Collections.Generic;
namespace LorroRen.Interfaces.LabelStyles
{
    /// <summary>
    /// Defines a surface contour label style object.
    /// </summary>
    public interface ISurfaceContourLabelStyle : INestableStyle
    {
        /// <summary>
        /// Gets the parent of the surface contour label style.
        /// </summary>
        ISurfaceContourLabelStyle Parent { get; }
        /// <summary>
        /// Gets the list of children of the surface contour label style.
        /// </summary>
        List<ISurfaceContourLabelStyle> Children { get; }
    }
}
