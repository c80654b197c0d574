using System.Collections.ObjectModel;
using LorroRen.Enums;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Settings;
using Settings.Enums;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines a Pipe Crossing.
    /// </summary>
    public interface IPipeCrossing
    {
        /// <summary>
        /// The type of pipe crossing.
        /// </summary>
        CrossingType CrossingType { get; }
        /// <summary>
        /// The unique ID of the pipe crossing.
        /// </summary>
        long ID { get; set; }
        /// <summary>
        /// The list of labels in the pipe crossing.
        /// </summary>
        ObservableCollection<IPipeCrossingLabel> CrossingLabels { get; set; }
        /// <summary>
        /// The 2d location of the pipes crossing in the drawing.
        /// </summary>
        IPoint CrossingLocation { get; }
        /// <summary>
        /// The pipe object that is highest in elevation in the crossing.
        /// </summary>
        IPipe HigherPipe { get; }
        /// <summary>
        /// The pipe object that is lowest in elevation in the crossing.
        /// </summary>
        IPipe LowerPipe { get; }
        /// <summary>
        /// The entity object that is higher than the lower pipe.
        /// </summary>
        IEntity HigherEntity { get; }
        /// <summary>
        /// The entity object that is lower than the higher entity.
        /// </summary>
        IEntity LowerEntity { get; }
        /// <summary>
        /// The distance separating the two pipes.
        /// </summary>
        double SeparationDistance { get; }
        /// <summary>
        /// Determines if the two 3D pipes cross each other.
        /// </summary>
        bool PipesCross { get; }
        /// <summary>
        /// Determines if the two pipes conflict with each other.
        /// </summary>
        bool PipesConflict { get; }
        /// <summary>
        /// Determines if the two 3D pipes are in proximity of each other.
        /// </summary>
        bool PipesInProximity { get; }
        /// <summary>
        /// The separation distance from the edge of the pipes between which the program denotes the pipes as in proximity.
        /// </summary>
        double ProximityDistance { get; }
        /// <summary>
        /// Determines if the pipe crossing has been modified.
        /// </summary>
        bool IsModified { get; }
        /// <summary>
        /// Gets the elevation of the higher pipe by the align mode.
        /// </summary>
        /// <param name="alignMode"></param>
        /// <returns></returns>
        double GetHigherPipeElevation(AlignMode alignMode);
        /// <summary>
        /// Gets the elevation of the lower pipe by the align mode.
        /// </summary>
        /// <param name="alignMode"></param>
        /// <returns></returns>
        double GetLowerPipeElevation(AlignMode alignMode);
        /// <summary>
        /// Creates a new pipe crossing label from the settings.
        /// </summary>
        /// <param name="CrossingPipeLabelSettings"></param>
        /// <returns></returns>
        IPipeCrossingLabel CreateLabel(object CrossingPipeLabelSettings);
        /// <summary>
        /// Adds a pipe crossing label to the list.
        /// </summary>
        /// <param name="newLabel"></param>
        int AddLabel(IPipeCrossingLabel newLabel);
        /// <summary>
        /// Removes a pipe crossing label from the list.
        /// </summary>
        /// <param name="newLabel"></param>
        void RemoveLabel(IPipeCrossingLabel newLabel);
        /// <summary>
        /// Removes a pipe crossing label at the specified position.
        /// </summary>
        /// <param name="index"></param>
        void RemoveLabelAt(int index);

    }
}
