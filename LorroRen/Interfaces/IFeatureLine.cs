using LorroRen.Interfaces.Styles;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Definition of a feature line.
    /// </summary>
    public interface IFeatureLine : ICivilEntity
    {
        /// <summary>
        /// The style of the feature line.
        /// </summary>
        IFeatureLineStyle Style { get; set; }
        /// <summary>
        /// The site object that the feature line belongs to.
        /// </summary>
        ISite Site { get; }
    }
}
