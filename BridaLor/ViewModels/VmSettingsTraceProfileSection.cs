/*
 * Binds the trace profile section tab's polyline layer name to PolylineLayer on its settings
 * object, returning null and ignoring writes while Settings is null.
 */
using Settings;
using Settings.Enums;

namespace BridaLor.ViewModels
{
    public class VmSettingsTraceProfileSection : VmSurfContainerBase
    {

        public string PolylineLayerName
        {
            get { return Settings != null ? (Settings as SettingsTraceProfileSection).PolylineLayer : null; }
            set { if (Settings != null) { ((Settings as SettingsTraceProfileSection)).PolylineLayer = value; OnPropertyChanged("PolylineLayerName"); } }
        }
    }
}
