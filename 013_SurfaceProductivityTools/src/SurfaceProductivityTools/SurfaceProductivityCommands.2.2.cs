using System;
using System.IO;
using Autodesk.AutoCAD.Runtime;
using MELMEVEX_AppCoreResources.Core;
using CalviVex.Localization;
using Autodesk.AutoCAD.ApplicationServices;
using System.Reflection;


namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands
    {
        /// <summary>
        /// NoUndoMarker keeps this command out of the undo history, since it does not change the
        /// drawing.
        /// </summary>
        [CommandMethod("MELMEVEX_SptHelp", CommandFlags.NoUndoMarker)]
        public static void HelpCommand()

        {
            string achmfile = GetHelpFileLocation().LocalPath;
            
            // Check to see if help file exists and show help
            if (!File.Exists(achmfile))
            {
                UiUtility.ShowMessageBoxError("Error", "Unable to locate the help file", achmfile, null);
            }
            else
            {
                // Run html file
                Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(achmfile, "");
            }
        }


        /// <summary>
        /// Two directories up from the folder holding this assembly, under Resources. Example: for
        /// an assembly at X\A\B\dll.dll the help page path is X\Resources\RalvaBex.html. GetParent
        /// returns null near a drive root, which would throw here.
        /// </summary>
        public static Uri GetHelpFileLocation()
        {
            string location = Assembly.GetExecutingAssembly().Location;

            string installParentDir = Directory.GetParent(Directory.GetParent(System.IO.Path.GetDirectoryName(location)).FullName).FullName;


            return new System.Uri(Path.Combine(installParentDir, "Resources", "RalvaBex.html"), UriKind.Absolute);
        }

    }
}
