using LorroRen.Enums;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines a polyline.
    /// </summary>
    public interface IPolyline : IEntity
    {
        /// <summary>
        /// The name of the layer on which the polyline resides.
        /// </summary>
        string LayerName { get; set; }
        /// <summary>
        /// The type of polyline that the object is.
        /// </summary>
        PolylineType Type { get; }
        /// <summary>
        /// The elevation of the polyline.
        /// </summary>
        double Elevation { get; set; }
    }
}
