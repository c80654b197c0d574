using LorroRen.Enums;
using System.Collections.Generic;
namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// Defines a property that can be used in a label.
    /// </summary>
    public interface IProperty
    {
        /// <summary>
        /// The code of the property.
        /// </summary>
        string Code { get; }
        /// <summary>
        /// The value of the property.
        /// </summary>
        string Value { get; }
        /// <summary>
        /// The name of the property.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// The modifiers of the property.
        /// </summary>
        Dictionary<LabelStyleModifierType, int> Modifiers { get; }
        /// <summary>
        /// Updates the properties of the object if it expires from the time the object is created until it is used.
        /// </summary>
        void UpdateValues(string propertyCode);
    }
}
