using System.Collections.Generic;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Contract for a multi-line leader. It has the same placement, content, style and size members
    /// as IMText, plus LeaderPoints, the vertices of the leader line. A style is named both by
    /// StyleName and by StyleHandle, a long database handle, so an implementation has to keep the
    /// two in agreement.
    /// </summary>
    public interface IMLeader : IEntity
    {
        /// <summary>
        /// The insertion point of the multi-line leader.
        /// </summary>
        IPoint Location { get; set; }
        /// <summary>
        /// The text content of the multi-line leader.
        /// </summary>
        string Content { get; set; }
        /// <summary>
        /// The name of the multi-line leader style.
        /// </summary>
        string StyleName { get; set; }
        /// <summary>
        /// The handle of the multi-line leader style.
        /// </summary>
        long StyleHandle { get; set; }
        /// <summary>
        /// The width of the multi-line leader.
        /// </summary>
        double Width { get; set; }
        /// <summary>
        /// The height of the multi-line leader.
        /// </summary>
        double Height { get; set; }
        /// <summary>
        /// The text height of the multi-line leader.
        /// </summary>
        double TextHeight { get; set; }
        /// <summary>
        /// The list of points that make up the leader of the multi-line leader.
        /// </summary>
        List<IPoint> LeaderPoints { get; set; }
        /// <summary>
        /// The rotation of the multi-line leader.
        /// </summary>
        double Rotation { get; set; }
    }
}
