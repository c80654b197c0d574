/*
 * A surface style that combines style, entity and spatial contracts, and can look up a display
 * style by integer type and view.
 */
using LorroRen.Enums;

namespace LorroRen.Interfaces.Styles
{
    public interface ISurfaceStyle : IStyle, IEntity, System.IComparable, ISpatialObject
    {
        object GetDisplayStyle(int displayStyleType, ObjectDisplayView objectDisplayView);

        ISurfaceDisplayStyle DisplayStyle { get; }

        bool ContourStyleUseColorScheme { get; set; }
    }
}
