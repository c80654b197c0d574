// Stand-in of the CAD host's managed API (graphics interface: drawables, transient modes): only the members the plug-in calls.
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract partial class Drawable : RXObject
    {
    }

    public enum TransientDrawingMode
    {
        Main,
        Highlight,
        DirectTopmost
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    /// <summary>Temporary graphics: the stand-in draws nothing and only keeps what is shown.</summary>
    public sealed partial class TransientManager
    {
        private readonly System.Collections.Generic.List<Drawable> shown = new System.Collections.Generic.List<Drawable>();

        private TransientManager() { }

        public static TransientManager CurrentTransientManager { get; } = new TransientManager();

        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, Autodesk.AutoCAD.Geometry.IntegerCollection viewportNumbers)
        {
            shown.Add(drawable);
            return true;
        }

        public bool EraseTransient(Drawable drawable, Autodesk.AutoCAD.Geometry.IntegerCollection viewportNumbers) => shown.Remove(drawable);
    }
}
