/*
 * Finds, caches and removes ribbon tabs through ComponentManager.Ribbon. Lookups by name or id
 * compare tab ids, either with spaces stripped from the given name or exactly, and any exception
 * during a search yields null. The Add-ins tab is cached in a static field. If the ribbon does not
 * exist yet, GetAddInsRibbonTab subscribes to ItemInitialized and returns whatever is cached, and
 * the handler fills the cache and unsubscribes once the ribbon appears.
 */
using System;
using Autodesk.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

using Microsoft.Win32;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;

namespace LanvoNo.RibbonHelpers
{
    public class Tabs
    {
        /// <summary>
        /// Null until the ribbon exists and the Add-ins search has run, and also null if no tab
        /// matched.
        /// </summary>
        static RibbonTab AddIns;

        public static void RemoveRibbonTab(string TabName)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            RibbonTab ribTab = GetRibbonTab(TabName);

            // GetRibbonTab returns null when no tab matches or the ribbon is unavailable, so in
            // those cases nothing is removed.
            if (ribTab != null)
            {
                ribbon.Tabs.Remove(ribTab);
            }
        }

        public static RibbonTab GetRibbonTab(string TabName)
        {
            try
            {
                RibbonControl ribbon = ComponentManager.Ribbon;
                RibbonTab ribTab = null;

                foreach (RibbonTab rt in ribbon.Tabs)
                {
                    // Spaces are stripped from the name only, so My Tools matches the id MyTools
                    // but not a tab whose id is My Tools.
                    if (rt.Id == TabName.Replace(" ", ""))
                    {
                        ribTab = rt;
                        break;
                    }
                }

                return ribTab;
            }
            catch (Exception)
            {
                // A null ribbon or a null TabName throws inside the try block and ends up here as
                // null.
                return null;
            }


        }

        /// <summary>
        /// Returns the ribbon's Add-Ins Ribbon Tab object
        /// </summary>
        /// <returns>Returns the ribbon's Add-Ins Ribbon Tab object</returns>
        public static RibbonTab GetAddInsRibbonTab()
        {
            // A call made before the ribbon exists returns the cached value, which is null unless
            // an earlier call already filled it. Callers get the tab only on a later call, after
            // ItemInitialized has run.
            if (ComponentManager.Ribbon == null)
                ComponentManager.ItemInitialized += new EventHandler<RibbonItemEventArgs>(ComponentManager_ItemInitialized);
            else
                AddIns = GetAddInsTab();

            return AddIns;
        }
        public static RibbonTab GetRibbonTabById(string TabId)
        {
            try
            {
                RibbonControl ribbon = ComponentManager.Ribbon;
                RibbonTab ribTab = null;

                foreach (RibbonTab rt in ribbon.Tabs)
                {
                    // Unlike GetRibbonTab, this requires an exact id match.
                    if (rt.Id == TabId)
                    {
                        ribTab = rt;
                        break;
                    }
                }

                return ribTab;
            }
            catch (Exception)
            {
                return null;
            }


        }
        private static void ComponentManager_ItemInitialized(object sender, RibbonItemEventArgs e)
        {
            // ItemInitialized can fire before the ribbon exists, so the handler stays subscribed
            // until a call finds the ribbon present.
            if (ComponentManager.Ribbon != null)
            {
                AddIns = GetAddInsTab();
                // A new delegate for the same static method compares equal, so this removes the
                // subscription added in GetAddInsRibbonTab.
                ComponentManager.ItemInitialized -= new EventHandler<RibbonItemEventArgs>(ComponentManager_ItemInitialized);
            }
        }
        private static RibbonTab GetAddInsTab()
        {
            try
            {
                RibbonControl ribbon = ComponentManager.Ribbon;
                RibbonTab ribTab = null;

                foreach (RibbonTab tab in ribbon.Tabs)
                {
                    // The first tab with the alias ID_ADDINSTAB or the id ID_Civil3DAddins is
                    // taken.
                    if (tab.HasAlias("ID_ADDINSTAB") || tab.Id == "ID_Civil3DAddins")
                    {
                        ribTab = tab;
                        break;
                    }
                }
                return ribTab;
            }
            catch (Exception err)
            {
                // Any failure during the search shows its message and stack trace in a dialog and
                // then returns null.
                System.Windows.Forms.MessageBox.Show("Unable to locate ribbon Add-ins Ribbon tab to display the tool set: " + err.Message.ToString() + Environment.NewLine + Environment.NewLine + err.StackTrace);
                return null;
            }
        }
    }

}
