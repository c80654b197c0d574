using System.Collections.Generic;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Contract for view-level actions in the host drawing: highlighting, selecting, zooming to
    /// entities, and turning colors between their string form and IColor.
    /// </summary>
    public interface IDisplay
    {
        /// <summary>
        /// Changes the highlight state of the entities.
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="highlight"></param>
        void ChangeEntityHighlight(List<IEntity> entities = null, bool highlight = true);
        /// <summary>
        /// Selects the entities passed in.
        /// </summary>
        /// <param name="entities"></param>
        void SelectEntities(List<IEntity> entities);
        /// <summary>
        /// Zooms the view to the specified entity.
        /// </summary>
        /// <param name="entity"></param>
        void ZoomToEntity(IEntity entity);

        /// <summary>
        /// Prompts the user for a color using the label from the calling routine.
        /// </summary>
        /// <param name="LabelColor"></param>
        /// <returns></returns>
        string PromptForColorAsString(string LabelColor);
        /// <summary>
        /// Creates an IColor object from the string representation.
        /// </summary>
        /// <param name="colorString"></param>
        /// <returns></returns>
        IColor GetColorFromString(string colorString);
    }
}
