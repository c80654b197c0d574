namespace LorroRen.Interfaces
{
    /// <summary>
    /// Named drawing entity that also has a spatial location.
    /// </summary>
    public interface ICivilEntity : IEntity, 
        ISpatialObject
    {
        /// <summary>
        /// the Name of the entity.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets a description.
        /// </summary>
        string Description { get; set; }
    }
}
