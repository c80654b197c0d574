/*
 * Adds ribbon tabs to a RibbonControl, skipping tabs it already holds, and returns how many were
 * actually added. The params overload only checks for null and then forwards to the IEnumerable
 * overload.
 */
namespace Autodesk.AutoCAD.Ribbon
{
    using System.Collections.Generic;
    using Autodesk.Windows;

    public static class RibbonControlExtensions
    {
        public static int TryAddTabs(this RibbonControl ribbon, params RibbonTab[] items)
        {
            if (items == null) throw new System.ArgumentNullException(nameof(items));
            return TryAddTabs(ribbon, items as IEnumerable<RibbonTab>);
        }

        public static int TryAddTabs(this RibbonControl ribbon, IEnumerable<RibbonTab> items)
        {
            if (ribbon == null) throw new System.ArgumentNullException(nameof(ribbon));
            if (items == null) throw new System.ArgumentNullException(nameof(items));

            int added = 0;

            var tabs = ribbon.Tabs;

            foreach (var tab in items)
            {
                // A null element throws only when it is reached, so tabs earlier in the sequence
                // stay added.
                if (tab == null)
                    throw new System.ArgumentException("null element");

                if (tabs.Contains(tab) == false)
                {
                    added++;
                    tabs.Add(tab);
                }
            }

            return added;
        }
    }
}
