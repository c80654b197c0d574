/*
 * Builds the surfaces ribbon panels. One is a full panel with three small surface commands stacked
 * in rows beside one large styles button; the other holds only the surface toggle. Each method
 * initialises RibbonImageProvider with the given context before fetching button images. Each
 * method then places its buttons in a RibbonRowPanel, where row breaks decide how they stack. The
 * toggle command template is filled with a fixed code that differs between the two panels.
 */
using Autodesk.Windows;
using CalviVex.Localization;
using LanvoNo.RibbonHelpers;
using LanvoNo.Objects;
using System;
using System.Windows.Controls;

namespace PelveTor.Panels
{
    public class SurfacesPanel
    {
        #region Methods

        /// <summary>
        /// The three small buttons are horizontal and standard sized so they can stack inside one
        /// row panel. The styles button is large and vertical and stands beside that stack.
        /// </summary>
        public static RibbonPanelSource CreateSurfacesPanel(ResourceManagerContext context, Uri helpSource)
        {
            RibbonImageProvider.Initialize(context);
            var extractBoundaryButton = Buttons.CreateRibbonButton(Commands.Cmd_ExtractSurfaceBoundaries_Text,
                    Commands.Cmd_ExtractSurfaceBoundaries_Desc,
                    Commands.Cmd_ExtractSurfaceBoundaries_Command,
                    Orientation.Horizontal,
                    RibbonItemSize.Standard,
                    RibbonImageProvider.Get32("Cmd_ExtractBorder_256x256"),
                    RibbonImageProvider.Get16("Cmd_ExtractBorder_256x256"),
                    RibbonImageProvider.Get32("Cmd_ExtractBorder_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_ExtractBorder_Hover_256x256"), helpSource);
            var extractContourButton = Buttons.CreateRibbonButton(Commands.Cmd_ExtractSurfaceContours_Text,
                    Commands.Cmd_ExtractSurfaceContours_Desc,
                    Commands.Cmd_ExtractSurfaceContours_Command,
                    Orientation.Horizontal,
                    RibbonItemSize.Standard,
                    RibbonImageProvider.Get32("Cmd_ExtractContours_256x256"),
                    RibbonImageProvider.Get16("Cmd_ExtractContours_256x256"),
                    RibbonImageProvider.Get32("Cmd_ExtractContours_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_ExtractContours_Hover_256x256"), helpSource);
            // Unlike the profile commands, this template is filled with the fixed text "SPT", not
            // with a product acronym passed in by the caller.
            var surfaceStyleToggleButton = Buttons.CreateRibbonButton(Commands.Cmd_SurfaceToggle_Text,
                    Commands.Cmd_SurfaceToggle_Desc,
                    String.Format(Commands.Cmd_SurfaceToggle_Command, "SPT"),
                    Orientation.Horizontal,
                    RibbonItemSize.Standard,
                    RibbonImageProvider.Get32("Cmd_SurfaceToggle_256x256"),
                    RibbonImageProvider.Get16("Cmd_SurfaceToggle_256x256"),
                    RibbonImageProvider.Get32("Cmd_SurfaceToggle_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_SurfaceToggle_Hover_256x256"), helpSource);
            // Reuses the surface toggle images, so the styles button and the toggle button show
            // the same icon.
            var surfaceStyleToggleStylesButton = Buttons.CreateRibbonButton(Commands.Cmd_AssociatedStyles_Text,
                    Commands.Cmd_AssociatedStyles_Desc,
                    Commands.Cmd_AssociatedStyles_Command,
                    Orientation.Vertical,
                    RibbonItemSize.Large,
                    RibbonImageProvider.Get32("Cmd_SurfaceToggle_256x256"),
                    RibbonImageProvider.Get16("Cmd_SurfaceToggle_256x256"),
                    RibbonImageProvider.Get32("Cmd_SurfaceToggle_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_SurfaceToggle_Hover_256x256"), helpSource);

            var surfaceDefaultPanel = new RibbonPanelSource { Title = Commands.Panel_Surfaces };
            // Each RibbonRowBreak starts a new row, so the three buttons stack as three rows:
            // boundaries, contours, then toggle. Removing a break would put two buttons on one
            // row.
            var surfaceRowPanel = new RibbonRowPanel();
            surfaceRowPanel.Items.Add(extractBoundaryButton);
            surfaceRowPanel.Items.Add(new RibbonRowBreak());
            surfaceRowPanel.Items.Add(extractContourButton);
            surfaceRowPanel.Items.Add(new RibbonRowBreak());
            surfaceRowPanel.Items.Add(surfaceStyleToggleButton);
            surfaceDefaultPanel.Items.Add(surfaceRowPanel);
            // Added after the row panel, so the large styles button follows the three-row stack in
            // the panel.
            surfaceDefaultPanel.Items.Add(surfaceStyleToggleStylesButton);
            return surfaceDefaultPanel;
        }

        /// <summary>
        /// Makes a panel for the toggle alone. Here the template is filled with "Sst" instead of
        /// "SPT", and the button is large and vertical rather than standard and horizontal.
        /// </summary>
        public static RibbonPanelSource CreateSurfacesSstPanel(ResourceManagerContext context, Uri helpSource)
        {
            RibbonImageProvider.Initialize(context);
            var surfaceStyleToggleButton = Buttons.CreateRibbonButton(Commands.Cmd_SurfaceToggle_Text,
                    Commands.Cmd_SurfaceToggle_Desc,
                    String.Format(Commands.Cmd_SurfaceToggle_Command, "Sst"),
                    Orientation.Vertical,
                    RibbonItemSize.Large,
                    RibbonImageProvider.Get32("Cmd_SurfaceToggle_256x256"),
                    RibbonImageProvider.Get16("Cmd_SurfaceToggle_256x256"),
                    RibbonImageProvider.Get32("Cmd_SurfaceToggle_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_SurfaceToggle_Hover_256x256"), helpSource);

            // Takes its title from Product rather than Commands, unlike the full surfaces panel.
            var surfaceToggleSstPanel = new RibbonPanelSource { Title = Product.SurfaceStyleToggle };
            // The single button still sits inside a row panel, the same container the full panel
            // uses for its toggle.
            var surfaceToggleSstRowPanel = new RibbonRowPanel();
            surfaceToggleSstRowPanel.Items.Add(surfaceStyleToggleButton);
            surfaceToggleSstPanel.Items.Add(surfaceToggleSstRowPanel);
            return surfaceToggleSstPanel;
        }

        #endregion Methods
    }
}
