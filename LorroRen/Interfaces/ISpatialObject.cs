using MELMEVEX_Math;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// Anything that can be placed in space. A bounding box plus a string Id lets entities be
    /// indexed or compared spatially.
    /// </summary>
    public interface ISpatialObject
    {
        /// <summary>
        /// Gets the bounding box of the spatial object.
        /// </summary>
        /// <returns></returns>
        BoundingBox3D GetBoundingBox();

        /// <summary>
        /// Gets the identifier of the spatial object.
        /// </summary>
        string Id { get; }
    }
}
