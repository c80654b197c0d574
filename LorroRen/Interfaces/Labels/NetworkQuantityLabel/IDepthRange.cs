using LorroRen.Interfaces.Collections;
using System;
namespace LorroRen.Interfaces.Labels.NetworkQuantityLabel
{
    /// <summary>
    /// Describes a depth range bucket for the network quantity label.
    /// </summary>
    public interface IDepthRange : ICollectible , IComparable<IDepthRange>
    {
        /// <summary>
        /// Gets or sets the min value of the depth range.
        /// </summary>
        double Min { get; set; }
        /// <summary>
        /// Gets or sets the max value of the depth range.
        /// </summary>
        double Max { get; set; }
        /// <summary>
        /// Gets the range value.
        /// </summary>
        double Range { get; }
        /// <summary>
        /// Determines if a depth is within this depth range.
        /// </summary>
        /// <param name="depth">The depth value to check if 
        /// in the depth range.</param>
        /// <returns>True, if the depth is within the depth range.
        ///     False, if the depth is not within the depth range.</returns>
        bool IsWithinRange(double depth);
        /// <summary>
        /// Opens a dialog window to obtain the settings for the depth range.
        /// </summary>
        void Create();
        /// <summary>
        /// Sets up the depth range from the given values.
        /// </summary>
        /// <param name="id">The ID of the depth range.</param>
        /// <param name="min">The min value of the depth range.</param>
        /// <param name="max">The max value of the depth range.</param>
        void Create(int id, double min, double max);
    }
}
