/*
 * Ambient settings grouped by kind of value, each returned as an untyped object, plus a generic
 * GetSettings that returns settings for a type bound to this interface.
 */
namespace LorroRen.Interfaces.Settings
{
    public interface ISettingsAmbient
    {
        #region Properties

        /// <summary>
        /// Sits in the Properties region but is a generic method, and T must implement
        /// ISettingsAmbient.
        /// </summary>
        ISettingsAmbient GetSettings<T>() where T : ISettingsAmbient;

        object Acceleration { get; }

        object Angle { get; }

        object Area { get; }

        object Coordinates { get; }

        object DegreeOfCurvature { get; }

        object Dimensions { get; }

        object Direction { get; }

        object Distance { get; }

        object Elevation { get; }

        object General { get; }

        object Grade { get; }

        object GradeSlope { get; }

        object GridCoordinate { get; }

        object Labeling { get; }

        object LatLong { get; }

        object Pressure { get; }

        object Slope { get; }

        object Speed { get; }

        object Station { get; }

        object Time { get; }

        object TransparentCommands { get; }

        object Unitless { get; }

        object Volume { get; }

        #endregion
    }
}
