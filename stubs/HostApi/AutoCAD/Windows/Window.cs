// Stand-in of the CAD host's managed API (the host's main window): only the members the plug-in calls.
using System;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>The host's main window.</summary>
    public partial class Window
    {
        internal Window() { }

        /// <summary>The host has no native window here: the handle is zero (no owner).</summary>
        public IntPtr Handle => IntPtr.Zero;
    }
}
