using LorroRen.Enums;
using LorroRen.Interfaces.Styles;
namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// Defines a base object that associates an AutoCAD drawing entity that has been labeled with the label style object.
    /// </summary>
    public interface ILabelBase : IEntity
    {
        /// <summary>
        /// The unique ID of the label.
        /// </summary>
        long ID { get; }
        /// <summary>
        /// The name of the label.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// The description of the label.
        /// </summary>
        string Description { get; }
        /// <summary>
        /// The rotation of the label.
        /// </summary>
        double Rotation { get; set; }
        /// <summary>
        /// The 3D insertion point of the label.
        /// </summary>
        IPoint InsertionLocation { get; set; }
        /// <summary>
        /// The 3D location of the dragged label.
        /// </summary>
        IPoint DraggedLocation { get; set; }
        /// <summary>
        /// The type of label.
        /// </summary>
        LabelType Type { get; }
        /// <summary>
        /// The label style object of the label.
        /// </summary>
        IStyle Style { get; set; }
        /// <summary>
        /// Calculates the result of the expression and place it into the label content string.
        /// </summary>
        /// <param name="labelContent"></param>
        /// <returns></returns>
        string ProcessLabelContentString(string labelContent);
    }
}
