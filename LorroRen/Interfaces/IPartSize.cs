using LorroRen.Enums;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// One catalog size within a part family. It carries its part type and a link back to the
    /// family that owns it.
    /// </summary>
    public interface IPartSize : ICivilEntity
    {
        /// <summary>
        /// Returns the part type of the part.
        /// </summary>
        NetworkPartType PartType { get; }
        /// <summary>
        /// Returns the part family of the part.
        /// </summary>
        IPartFamily PartFamily { get; }
    }
}
