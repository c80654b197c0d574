using LorroRen.Interfaces;
using Settings.Enums;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines a pipe object.
    /// </summary>
    public interface IPipe : IPart
    {
        /// <summary>
        /// The slope of the pipe.
        /// </summary>
        double Slope { get; }
        /// <summary>
        /// The inner height of the pipe.
        /// </summary>
        double InnerHeight { get; }
        /// <summary>
        /// The inner width of the pipe.
        /// </summary>
        double InnerWidth { get; }
        /// <summary>
        /// The outer height of the pipe.
        /// </summary>
        double OuterHeight { get; }
        /// <summary>
        /// The outer width of the pipe.
        /// </summary>
        double OuterWidth { get; }
        /// <summary>
        /// Starting 3D point of the pipe.
        /// </summary>
        IPoint StartPoint { get; set; }
        /// <summary>
        /// Ending 3D point of the pipe.
        /// </summary>
        IPoint EndPoint { get; set; }
        /// <summary>
        /// The state of whether the pipe is a curve.
        /// </summary>
        bool IsCurve { get; }
        /// <summary>
        /// The radius of the pipe.
        /// </summary>
        double Radius { get; set; }
        /// <summary>
        /// The thickness of the pipe.
        /// </summary>
        double WallThickness { get; }
        /// <summary>
        /// The structure at the start of the pipe.
        /// </summary>
        IStructure StartStructure { get; set; }
        /// <summary>
        /// The structure at the end of the pipe.
        /// </summary>
        IStructure EndStructure { get; set; }
        /// <summary>
        /// The directionality of the pipe.
        /// </summary>
        FlowDirectionType FlowDirection { get; }
        /// <summary>
        /// Gets the size name of the pipe.
        /// </summary>
        string PartSizeName { get; }
        /// <summary>
        /// The material of the pipe.
        /// </summary>
        string Material { get; }
        /// <summary>
        /// Gets the 3D elevation at the start of the pipe by the specified align mode.
        /// </summary>
        /// <param name="alignMode">The alignment mode.</param>
        /// <returns></returns>
        double GetStartElevation(AlignMode alignMode);
        /// <summary>
        /// Gets the 3D elevation at the end of the pipe by the specified align mode.
        /// </summary>
        /// <param name="alignMode"></param>
        /// <returns></returns>
        double GetEndElevation(AlignMode alignMode);
        /// <summary>
        /// Gets the 3D elevation at the distance along the pipe by the specified align mode.
        /// </summary>
        /// <param name="alignMode"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        double GetElevationAtDistance(AlignMode alignMode, double distance);
        /// <summary>
        /// Gets the 3D elevation at the point along the pipe by the specified align mode.
        /// </summary>
        /// <param name="alignMode"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        double GetElevationAtPoint(AlignMode alignMode, IPoint point);
        /// <summary>
        /// Gets the 2D or 3D length of the pipe by the specified length type.
        /// </summary>
        /// <param name="pipeLengthType"></param>
        /// <returns></returns>
        double GetLength(PipeLengthType pipeLengthType);
        /// <summary>
        /// Gets the point along the pipe at a horizontal distance by the specified distance.
        /// </summary>
        /// <param name="distanceAlongPipe"></param>
        /// <returns></returns>
        IPoint GetPointAtDistance(double distanceAlongPipe);
        /// <summary>
        /// Sets the slope of the pipe from the start point of the pipe.
        /// </summary>
        /// <param name="slope"></param>
        void SetSlopeFromStart(double slope);
        /// <summary>
        /// Sets the slope of the pipe from the end point of the pipe.
        /// </summary>
        /// <param name="slope"></param>
        void SetSlopeFromEnd(double slope);
        /// <summary>
        /// Gets the start station of the pipe by the specified pipe length type.
        /// </summary>
        /// <param name="pipeLengthType"></param>
        /// <param name="insideStructWall"></param>
        /// <returns></returns>
        double GetPipeStartStation(PipeLengthType pipeLengthType, bool insideStructWall = false);
        /// <summary>
        /// Gets the end station of the pipe by the specified part length type.
        /// </summary>
        /// <param name="pipeLengthType"></param>
        /// <param name="insideStructWall"></param>
        /// <returns></returns>
        double GetPipeEndStation(PipeLengthType pipeLengthType, bool insideStructWall = false);
        /// <summary>
        /// Breaks the pipe at the specified structure.
        /// </summary>
        /// <param name="insertStructure"></param>
        /// <returns></returns>
        IPipe BreakPipe(IStructure insertStructure);
    }
}
