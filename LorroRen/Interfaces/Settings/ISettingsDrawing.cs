/*
 * Settings held per drawing: the application settings list, unit and zone settings, ambient
 * settings, settings collections, and depth range settings from the network quantity label
 * namespace.
 */
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Labels.NetworkQuantityLabel;
using System.Collections.Generic;

namespace LorroRen.Interfaces.Settings
{
    public interface ISettingsDrawing
    {
        #region Properties

        List<ISettings> AppSettingsCollection { get; set; }
        ISettingsUnitZone UnitZoneSettings { get; }
        ISettingsAmbient AmbientSettings { get; }
        List<ICollectionBase> SettingsCollections { get; }
        IDepthRangeSettings GetDepthRangeSettings { get; }

        #endregion
    }
}
