/*
 * Wraps one network part with its type, description, size name, length, height, depth ranges and
 * parent network; Quantify computes these, either from a passed settings object or without one.
 */
using LorroRen.Enums;
using System.Collections.Generic;

namespace LorroRen.Interfaces.Labels.NetworkQuantityLabel
{
    public interface IQuantifiedPart
    {
        #region Properties

        IPart Part { get; }

        NetworkPartType PartType { get; set; }

        string Description { get; set; }

        string PartSizeName { get; set; }

        /// <summary>
        /// Part was quantified and Length was calculated without error
        /// </summary>
        bool IsQuantified { get; }

        double Length { get; set; }

        double Height { get; set; }

        List<IDepthRange> DepthRanges { get; }

        IPipeNetwork ParentNetwork { get; set; }

        /// <summary>
        /// Each entry pairs a depth range with a double value for that range.
        /// </summary>
        List<KeyValuePair<IDepthRange, double>> DepthData { get; set; }

        string QuantifyError { get; set; }

        #endregion

        #region Methods

        void Quantify(object quantitySettings);

        void Quantify();

        #endregion
    }
}
