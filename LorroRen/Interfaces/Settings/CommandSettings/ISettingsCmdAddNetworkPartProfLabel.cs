/*
 * Command settings that merge pipe-network and ambient settings and expose a read-only profile
 * label placement hiding the inherited one.
 */
using LorroRen.Enums;

namespace LorroRen.Interfaces.Settings.CommandSettings
{
    public interface ISettingsCmdAddNetworkPartProfLabel : ISettingsPipeNetwork, ISettingsAmbient
    {
        #region Properties

        ISettingsPipeNetworkSettingsProfileLabelPlacement ProfileLabelPlacement { get; }

        #endregion
    }
}
