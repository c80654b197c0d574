using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Windows;
using Autodesk.AutoCAD.Windows;


namespace Autodesk.AutoCAD.Ribbon.Extensions
{
    /// <summary>
    /// Provides information about the AutoCAD Ribbon state.
    /// <para>
    /// Check the docs for ramificaction.
    /// </para>
    /// </summary>
    public class RibbonStateEventArgs : EventArgs
    {
        /// <summary>
        /// The state is fixed when the instance is created; later ribbon changes do not update it.
        /// </summary>
        public RibbonStateEventArgs(RibbonState state) 
        { 
            State = state; 
        }

        /// <summary>
        /// Helper method that usually should be called after instance is created when valid state is available,
        /// but it still may be called on any instance!
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        /// <returns>The number of new Tabs that were added.</returns>
        public int AddTabs(params RibbonTab[] items) => AddTabs(items as IEnumerable<RibbonTab>);

        /// <summary>
        /// Helper method that usually should be called after instance is created when valid state is available,
        /// but it still may be called on any instance!
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        /// <returns>The number of new Tabs that were added.</returns>
        public int AddTabs(IEnumerable<RibbonTab> items)
        {
            // With no ribbon control this returns 0 before items is checked, so a null items
            // argument only throws when a ribbon exists.
            if (RibbonControl == null) return 0;
            if (items == null) throw new ArgumentNullException(nameof(items));
            // The control is looked up again from the current palette set on each call, not
            // captured when the instance was created.
            return RibbonControl.TryAddTabs(items.ToArray());
        }

        /// <summary>
        /// Current state as event handler is dispatched.
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public RibbonState State { get; private set; }

        /// <summary>
        /// Current RibbonPalletteSet.
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public RibbonPaletteSet RibbonPaletteSet => RibbonServices.RibbonPaletteSet;

        /// <summary>
        /// Current RibbonControl.
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public RibbonControl RibbonControl => RibbonPaletteSet?.RibbonControl;
    }
}
