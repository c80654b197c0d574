/*
 * Pipe network settings on top of ambient settings, where only ProfileLabelPlacement is strongly
 * typed and the other groups are untyped objects.
 */
using LorroRen.Interfaces.Settings.PipeNetwork;

namespace LorroRen.Interfaces.Settings
{
    public interface ISettingsPipeNetwork : ISettingsAmbient
    {
        #region Properties

        object NameFormat { get; }

        ISettingsProfileLabelPlacement ProfileLabelPlacement { get; }

        object Rules { get; }

        object SectionLabelPlacement { get; }

        object StormSewersMigration { get; }

        object Styles { get; }

        #endregion
    }
}
