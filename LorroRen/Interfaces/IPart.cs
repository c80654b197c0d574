using System.Collections.Generic;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Settings;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Base contract for any pipe network part: pipes, structures and the other part types. A part
    /// knows its network, size and family. IntersectsWithPart gives a yes or no answer, and
    /// GetIntersectionPoints returns the actual points where the parts meet. Callers should expect
    /// the list to be empty when the parts do not meet.
    /// </summary>
    public interface IPart : ICivilEntity
    {
        /// <summary>
        /// Returns the part type of the part.
        /// </summary>
        NetworkPartType PartType { get; }
        /// <summary>
        /// Returns the pipe network object that contains the part.
        /// </summary>
        IPipeNetwork Network { get; }
        /// <summary>
        /// Returns the part of the pipe object.
        /// </summary>
        IPartSize PartSize { get; }
        /// <summary>
        /// Returns the part family of the pipe object.
        /// </summary>
        IPartFamily PartFamily { get; }
        /// <summary>
        /// Checks if the part intersects with another part.
        /// </summary>
        /// <param name="other">The part to check for intersection.</param>
        /// <returns>True if the parts intersect, otherwise false.</returns>
        bool IntersectsWithPart(IPart other);
        /// <summary>
        /// Gets the intersection points between the part and another part.
        /// </summary>
        /// <param name="otherPart">The part to get the intersection points with.</param>
        /// <returns>A list of intersection points.</returns>
        List<IPoint> GetIntersectionPoints(IPart otherPart);
    }
}
