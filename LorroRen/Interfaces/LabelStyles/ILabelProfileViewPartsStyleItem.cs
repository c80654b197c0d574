using System.Xml.Schema;
using System.Xml.Serialization;
namespace LorroRen.Interfaces.LabelStyles
{
    /// <summary>
    /// Provides properties for an item in the ILabelSet object.
    /// </summary>
    public interface ILabelProfileViewPartsStyleItem : IXmlSerializable
    {
        /// <summary>
        /// The ID of the label set item.
        /// </summary>
        int ID { get; set; }
        /// <summary>
        /// The label type of the label set item.
        /// </summary>
        string LabelType { get; set; }
        /// <summary>
        /// The name of the style of the label set item.
        /// </summary>
        string StyleName { get; set; }
        /// <summary>
        /// The graph view type of the label set item.
        /// </summary>
        string GraphView { get; set; }
        /// <summary>
        /// The anchor value of the label set item.
        /// </summary>
        double AnchorVal { get; set; }
        /// <summary>
        /// The placement type of the label set item.
        /// </summary>
        string Placement { get; set; }
    }
}
