using System;
using LorroRen.Enums;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Definition of an entity.
    /// </summary>
    public interface IEntity : IComparable, ISpatialObject
    {
        /// <summary>
        /// The parent drawing object.
        /// </summary>
        IDrawing ParentDrawing { get; }
        /// <summary>
        /// The state of whether the entity is displayed.
        /// </summary>
        bool IsDrawn { get; }
        /// <summary>
        /// The handle of the entity in the database.
        /// </summary>
        long Handle { get; }
        /// <summary>
        /// The extended data object.
        /// </summary>
        IXData XData { get; set; }
        /// <summary>
        /// The reference type of the entity.
        /// </summary>
        ReferenceType ReferenceType { get; }
        /// <summary>
        /// The entity layer object.
        /// </summary>
        ILayer Layer { get; set; }
        /// <summary>
        /// The state of whether the entity is contained in an external reference.
        /// </summary>
        bool IsInXRef { get; }
        /// <summary>
        /// Erases the entity.
        /// </summary>
        void Erase();
        /// <summary>
        /// Copies the entity.
        /// </summary>
        /// <returns></returns>
        IEntity Copy();
        /// <summary>
        /// Updates the modified event.
        /// </summary>
        event EventHandler Modified;
    }
}
