using LorroRen.Interfaces.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace LorroRen.Interfaces.LabelStyles
{
        /// <summary>
        /// Defines a LabelSet object.
        /// </summary>
        public interface ILabelProfileViewPartsStyleSet : ICollectible, IXmlSerializable
        {
            /// <summary>
            /// Gets or sets the list of <see cref="ILabelProfileViewPartsStyleItem"/> objects of the label set.
            /// </summary>
            List<ILabelProfileViewPartsStyleItem> LabelStandardsArray { get; set; }
        }
}
