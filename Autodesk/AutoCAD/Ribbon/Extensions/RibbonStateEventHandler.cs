/*
 * Declares the callback signature for ribbon state changes, carrying RibbonStateEventArgs.
 */
namespace Autodesk.AutoCAD.Ribbon.Extensions
{
    public delegate void RibbonStateEventHandler(object sender, RibbonStateEventArgs e);
}
