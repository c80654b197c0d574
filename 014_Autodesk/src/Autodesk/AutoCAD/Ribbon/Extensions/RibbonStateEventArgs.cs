/*
 * Event data that carries a ribbon state and lets handlers add tabs to the ribbon control reached
 * through the ribbon services palette set.
 */
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.Ribbon.Extensions
{
	public class RibbonStateEventArgs : EventArgs
	{
		public RibbonStateEventArgs(RibbonState state)
		{
			State = state;
		}

		public int AddTabs(params RibbonTab[] items)
		{
			// The cast picks the enumerable overload instead of calling this one again.
			return AddTabs((IEnumerable<RibbonTab>)items);
		}

		public int AddTabs(IEnumerable<RibbonTab> items)
		{
			// With no ribbon control, nothing is added and 0 is returned, even when items is null.
			if (RibbonControl == null)
				return 0;

			if(items == null)
				throw new ArgumentNullException(nameof(items));

			return RibbonControlExtensions.TryAddTabs(RibbonControl, items.ToArray());
		}

		public RibbonState State { get; private set; }

		public RibbonPaletteSet RibbonPaletteSet => RibbonServices.RibbonPaletteSet;

		public RibbonControl RibbonControl => RibbonPaletteSet?.RibbonControl;
	}
}
