// Stand-in of the CAD host's managed API (the application: documents, main window, system variables, idle): only the members the plug-in calls.
using System;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>The host application: its open documents, its main window and its system variables.</summary>
    public static partial class Application
    {
        private static readonly DocumentCollection documentManager = new DocumentCollection();
        private static readonly Autodesk.AutoCAD.Windows.Window mainWindow = new Autodesk.AutoCAD.Windows.Window();

        public static DocumentCollection DocumentManager => documentManager;
        public static Autodesk.AutoCAD.Windows.Window MainWindow => mainWindow;
        public static Version Version => typeof(Application).Assembly.GetName().Version;

        /// <summary>Raised when the host waits for input (Host.exe raises it before each command line).</summary>
        public static event EventHandler Idle;

        // for the stand-in: Host.exe raises Idle when it waits for the next command line.
        public static void RaiseIdle()
        {
            Idle?.Invoke(null, EventArgs.Empty);
        }

        public static object GetSystemVariable(string name)
        {
            var doc = documentManager.MdiActiveDocument;
            if (doc == null) throw new InvalidOperationException("No drawing is open.");
            return doc.GetSystemVariable(name);
        }

        public static void SetSystemVariable(string name, object value)
        {
            var doc = documentManager.MdiActiveDocument;
            if (doc == null) throw new InvalidOperationException("No drawing is open.");
            doc.SetSystemVariable(name, value);
        }

        /// <summary>Shows a WPF window modally above the host's main window.</summary>
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow, bool persistSizeAndPosition)
        {
            return formToShow.ShowDialog();
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>The host application under its other name: the same documents, window, variables and idle event.</summary>
    public static partial class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static Autodesk.AutoCAD.Windows.Window MainWindow => Core.Application.MainWindow;

        public static event EventHandler Idle
        {
            add { Core.Application.Idle += value; }
            remove { Core.Application.Idle -= value; }
        }

        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);

        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow, bool persistSizeAndPosition)
            => Core.Application.ShowModalWindow(owner, formToShow, persistSizeAndPosition);

        /// <summary>Opens a help file at a topic: the stand-in names the file and topic on the command line.</summary>
        public static void InvokeHelp(string helpFile, string helpTopic)
        {
            Console.Out.WriteLine("Help: " + helpFile + (string.IsNullOrEmpty(helpTopic) ? "" : " (" + helpTopic + ")"));
        }
    }
}
