/*
 * Read-only unit and zone settings: angle and drawing units, drawing scale, coordinate system
 * code, foot conversion type, and a feet flag.
 */
using Settings.Enums;

namespace LorroRen.Interfaces.Settings
{
    public interface ISettingsUnitZone
    {
        AngleUnitType AngularUnits { get; }

        string CoordinateSystemCode { get; }

        double DrawingScale { get; }

        DrawingUnitType DrawingUnits { get; }

        bool UnitIsFeet { get; }

        ImperialToMetricConversionType ImperialToMetricConversion { get; }

        bool ScaleObjectsFromOtherDrawings { get; }
    }
}
