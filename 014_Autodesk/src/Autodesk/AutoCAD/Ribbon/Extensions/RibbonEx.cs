/*
 * Declares four named ribbon states and a delegate type taking a sender object and a
 * RibbonStateEventArgs, the shape a handler needs for ribbon state notifications.
 */
using Windows = System.Windows;
using Autodesk.Windows;

using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using WinApp = Autodesk.Windows.ComponentManager;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon.Extensions;



namespace Autodesk.AutoCAD.Ribbon.Extensions
{
    public enum RibbonState
    {
        Active,
        Initalizing,
        WorkspaceLoaded,
        RefreshContent
    }

    public delegate void RibbonStateEventHandler(object sender, RibbonStateEventArgs e);
}
