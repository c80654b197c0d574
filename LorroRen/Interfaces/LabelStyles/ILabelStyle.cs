using LorroRen.Enums;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace LorroRen.Interfaces.LabelStyles
{
    /// <summary>
    /// Describes a label style object.
    /// </summary>
    public interface ILabelStyle : IStyle
    {
        /// <summary>
        /// The style description of the label style.
        /// </summary>
        string Description { get; set; }
        /// <summary>
        /// The type of style of the label style.
        /// </summary>
        StyleType StyleType { get; set; }
        /// <summary>
        /// Determines the AutoCAD set style name of the label style.
        /// </summary>
        string AcadObjectStyleName { get; set; }
        /// <summary>
        /// Determines the label rotation value of the label style.
        /// </summary>
        double LabelRotation { get; set; }
        /// <summary>
        /// Determines the content string of the label style.
        /// </summary>
        string LabelContent { get; set; }
        /// <summary>
        /// Determines the name of the geometry layer of the label style.
        /// </summary>
        string LabelLayerName { get; set; }
        /// <summary>
        /// Gets the list of <see cref="IProperty"/> objects of the label style.
        /// </summary>
        IList<IProperty> Properties { get; }
        /// <summary>
        /// Gets the list of <see cref="IExpression"/> objects of the label style.
        /// </summary>
        IList<IExpression> Expressions { get; }
        /// <summary>
        /// Determines the color of the label style.
        /// </summary>
        object Color { get; set; }
    }
}
