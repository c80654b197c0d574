/*
 * Contract for a label that turns selected parts into quantified networks, formats those networks
 * as output text, gives a string for a pipe length type, and merges two depth-range entries into
 * one.
 */
using System.Collections.Generic;

namespace LorroRen.Interfaces.Labels.NetworkQuantityLabel
{
    public interface INetworkQuantityLabel
    {
        object Settings { get; }

        List<IQuantifiedNetwork> ProcessSelectionSet(List<IPart> selectedParts, FlexLicense.FlexAppData appData);
        string FormatDataForOutput(List<IQuantifiedNetwork> networks, FlexLicense.FlexAppData appData);
        string ConvertPipeTypeToString(global::Settings.Enums.PipeLengthType pipeLengthType);
        KeyValuePair<IDepthRange, double> AddRangeData(KeyValuePair<IDepthRange, double> range1, KeyValuePair<IDepthRange, double> range2);
    }
}
