/*
 * Describes a drawing layer's display settings as read-write properties, with its color held as an
 * untyped object.
 */
namespace LorroRen.Interfaces
{
    public interface ILayer
    {
        string Name { get; set; }
        string Description { get; set; }
        object Color { get; set; }
        string LineType { get; set; }
        string LineWeight { get; set; }
        int Transparency { get; set; }
        bool On { get; set; }
        bool Frozen { get; set; }
        bool Plottable { get; set; }
    }
}
