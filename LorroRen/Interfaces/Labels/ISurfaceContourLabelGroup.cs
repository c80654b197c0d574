using LorroRen.Interfaces.LabelStyles;
using System.Collections.Generic;
using Settings.Enums;
namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// Defines a surface contour label group.
    /// </summary>
    public interface ISurfaceContourLabelGroup : ISurfaceLabel
    {
        /// <summary>
        /// The owner of the surface contour label group.
        /// </summary>
        ISurface Owner { get; set; }
        /// <summary>
        /// The LabelStyle object of the major label.
        /// </summary>
        ISurfaceContourLabelStyle MajorStyle { get; set; }
        /// <summary>
        /// The visibility state of the major label.
        /// </summary>
        bool MajorIsVisible { get; set; }
        /// <summary>
        /// The LabelStyle object of the minor label.
        /// </summary>
        ISurfaceContourLabelStyle MinorStyle { get; set; }
        /// <summary>
        /// The visibility state of the minor label.
        /// </summary>
        bool MinorIsVisible { get; set; }
        /// <summary>
        /// The LabelStyle object of the user label.
        /// </summary>
        ISurfaceContourLabelStyle UserStyle { get; set; }
        /// <summary>
        /// The visibility state of the user label.
        /// </summary>
        bool UserIsVisible { get; set; }
        /// <summary>
        /// Gets the list of points of the contour line.
        /// </summary>
        List<IPoint> Points { get; set; }
    }
}
