using Autodesk.Windows;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace LanvoNo.RibbonHelpers
{
    public class Panels
    {
        #region Methods

        /// <summary>
        /// Checks a ribbon tab to see if it contains a specified panel name
        /// </summary>
        /// <param name="ribTab">The ribbon tab to search</param>
        /// <param name="panelName">The name of the panel to search for</param>
        /// <returns>True if the panel name exists</returns>
        public static bool DoesTabContainPanelName(RibbonTab ribTab, string panelName)
        {
            try
            {
                // Panels are matched by their source's Title, exactly and case-sensitively. Any
                // exception, such as a null tab or a panel without a Source, yields false.
                foreach (RibbonPanel rPan in ribTab.Panels)
                {
                    if (rPan.Source.Title == panelName)
                    {
                        return true;
                    }
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            return false;
        }
        #endregion
    }
}
