/*
 * A pipe network whose parts are quantified: it enumerates its quantified parts, keeps structures
 * and pipes in separate lists, loads depth range settings, and finds structures or pipes that
 * match a text, with a flag for using the part size name.
 */
using System.Collections.Generic;

namespace LorroRen.Interfaces.Labels.NetworkQuantityLabel
{
    public interface IQuantifiedNetwork : IEnumerable<IQuantifiedPart>
    {
        #region Properties

        string NetworkName { get; set; }

        IPipeNetwork Network { get; set; }

        List<IQuantifiedPart> Structures { get; }

        List<IQuantifiedPart> Pipes { get; }

        #endregion

        #region Methods

        void QuantifyParts(object quantitySettingsObject);

        void LoadDepthRangeSettings();

        List<IQuantifiedPart> MatchStructures(string matchText, bool usePartSizeName);

        List<IQuantifiedPart> MatchPipes(string matchText, bool usePartSizeName);

        #endregion
    }
}
