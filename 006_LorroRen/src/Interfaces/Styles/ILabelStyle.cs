/*
 * Declares label style contracts: a general label style with text, rotation, layer, color,
 * properties and expressions, and a contour label style whose nesting members return its own type.
 */
using LorroRen.Interfaces.Labels;
using System.Collections.Generic;

namespace LorroRen.Interfaces.Styles
{
    public interface ILabelStyle : IStyle
    {
        string Description { get; set; }
        Enums.StyleType StyleType { get; set; }
        string AcadObjectStyleName { get; set; }
        double LabelRotation { get; set; }
        string LabelContent { get; set; }
        string LabelLayerName { get; set; }
        IList<IProperty> Properties { get; }
        IList<IExpression> Expressions { get; }
        object Color { get; set; }
    }
    public interface ISurfaceContourLabelStyle : INestableStyle, IStyle
    {
        /// <summary>
        /// The new modifier hides the inherited members of the same names, so callers see typed
        /// contour styles.
        /// </summary>
        new ISurfaceContourLabelStyle Parent { get; }
        new List<ISurfaceContourLabelStyle> Children { get; }
    }
}
