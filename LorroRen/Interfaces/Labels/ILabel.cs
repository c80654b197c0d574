using LorroRen.Enums;
using LorroRen.Interfaces.Styles;
namespace LorroRen.Interfaces.Labels
{

    /// <summary>
    /// Defines a label object.
    /// </summary>
    public interface ILabel
    {
        /// <summary>
        /// Gets the name of the label.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Gets the description of the label.
        /// </summary>
        string Description { get; }
        /// <summary>
        /// The visible rotation of the label.
        /// </summary>
        double Rotation { get; set; }
        /// <summary>
        /// The 3D insertion point of the label.
        /// </summary>
        IPoint InsertionLocation { get; set; }
        /// <summary>
        /// The 3D dragged location of the label.
        /// </summary>
        IPoint DraggedLocation { get; set; }
        /// <summary>
        /// Gets the type of label.
        /// </summary>
        LabelType Type { get; }
        /// <summary>
        /// The label style object of the label.
        /// </summary>
        IStyle Style { get; set; }

        /// <summary>
        /// Generates the content of the label.
        /// </summary>
        /// <param name="owner"></param>
        bool Create(ICivilEntity owner);
    }




}
