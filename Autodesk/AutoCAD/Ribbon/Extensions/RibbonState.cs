namespace Autodesk.AutoCAD.Ribbon.Extensions
{
    /// <summary>
    /// Loading stages a ribbon component passes through, reported to handlers through
    /// RibbonStateEventArgs.
    /// </summary>
    public enum RibbonState
    {
        /// <summary>
        /// This is the state before any tabs 
        /// or panels have been added to the ribbon.
        /// </summary>
        Active,

        /// <summary>
        /// This state isn't set via a call to any event, 
        /// as there is no call after instantiating our 
        /// RibbonComponent and initializing its values.
        /// </summary>
        Initalizing,

        /// <summary>
        /// This is the state after the ribbon has loaded 
        /// (both the workspace and any tabs/panels/buttons 
        /// added by our own code).
        /// </summary>
        WorkspaceLoaded,

        /// <summary>
        /// Called after we have just completed updating 
        /// the ribbon content, that is to say that we've added 
        /// or removed a tab/panel/button.
        /// </summary>
        RefreshContent,
    }
}
