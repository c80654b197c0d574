using MELMEVEX_Math;
using LorroRen.Enums;
using LorroRen.Interfaces.LabelStyles;
using Settings.Enums;
namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// Defines a pipe crossing label.
    /// </summary>
    public interface IPipeCrossingLabel : ILabelBase
    {
        /// <summary>
        /// The unique ID of the crossing label.
        /// </summary>
        long ID { get; }
        /// <summary>
        /// The pipe crossing object of the crossing label.
        /// </summary>
        IPipeCrossing PipeCrossing { get; }
        /// <summary>
        /// The surface object of the crossing label.
        /// </summary>
        ISurface Surface { get; set; }
        /// <summary>
        /// The alignment object of the crossing label.
        /// </summary>
        IAlignment Alignment { get; set; }

        /// <summary>
        /// Number of the crossing.
        /// </summary>
        int CrossingNumber { get; set; }
        /// <summary>
        /// Determines if the label is read-only mode.
        /// </summary>
        bool IsReadOnly { get; }
        /// <summary>
        /// Updates the label.
        /// </summary>
        /// <returns></returns>
        bool Update();
        /// <summary>
        /// The crossing label style.
        /// </summary>
        ICrossingLabelStyle Style { get; set; }
        /// <summary>
        /// The plan crossing label style.
        /// </summary>
        ICrossingLabelStyle PlanStyle { get; set; }
        /// <summary>
        /// The profile crossing label style.
        /// </summary>
        ICrossingLabelStyle ProfileStyle { get; set; }
        /// <summary>
        /// The proximity crossing label style.
        /// </summary>
        ICrossingLabelStyle ProximityStyle { get; set; }
        /// <summary>
        /// The conflict crossing label style.
        /// </summary>
        ICrossingLabelStyle ConflictStyle { get; set; }
        /// <summary>
        /// Determines if the pipe crossing label has been modified.
        /// </summary>
        bool IsModified { get; }
        /// <summary>
        /// Sets the layer of the pipe crossing label.
        /// </summary>
        /// <param name="layerName"></param>
        void SetLayer(string layerName);
    }
}
