/*
 * Builds two AutoCAD ribbon panels for surface commands from localized resources and the shared
 * RibbonImageProvider, which each method initializes with the given context before it loads
 * images. The main surfaces panel stacks three small buttons in one row panel (extract boundaries,
 * extract contours and the style toggle) and puts a large associated-styles button beside them.
 * The second panel carries only a large style-toggle button. Both methods format the same toggle
 * command string but with different literal tokens, so their toggle buttons issue different
 * command names.
 */
using System.Windows.Controls;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using CalviVex.Localization;
using Autodesk.Windows;
using System;

namespace PelveTor.Panels
{
    public class SurfacesPanel
    {
        #region Methods - Public

        /// <summary>
        /// Returns a new panel with two items: the row panel of three small buttons, then the large
        /// associated-styles button. The extract and associated-styles command strings are used
        /// without formatting, and this method takes no product name or acronym.
        /// </summary>
        public static RibbonPanelSource CreateSurfacesPanel(ResourceManagerContext context, Uri helpSource)
        {
            // Three of the buttons are horizontal and standard size so they fit the stacked row
            // panel. Associated styles is vertical and large, and it reuses the toggle button's
            // normal and hover images.
            RibbonImageProvider.Initialize(context);

            // Extract Surface Boundaries
            RibbonButton extractSurfaceBoundariesButton = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExtractSurfaceBoundaries_Text,
                Commands.Cmd_ExtractSurfaceBoundaries_Desc,
                Commands.Cmd_ExtractSurfaceBoundaries_Command,
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_ExtractBorder_256x256"),
                RibbonImageProvider.Get16("Cmd_ExtractBorder_256x256"),
                RibbonImageProvider.Get32("Cmd_ExtractBorder_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ExtractBorder_Hover_256x256"),
                helpSource
            );

            // Extract Surface Contours
            RibbonButton extractSurfaceContoursButton = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExtractSurfaceContours_Text,
                Commands.Cmd_ExtractSurfaceContours_Desc,
                Commands.Cmd_ExtractSurfaceContours_Command,
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_ExtractContours_256x256"),
                RibbonImageProvider.Get16("Cmd_ExtractContours_256x256"),
                RibbonImageProvider.Get32("Cmd_ExtractContours_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ExtractContours_Hover_256x256"),
                helpSource
            );

            // Toggle Surface Style
            RibbonButton surfaceStyleToggleButton = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_SurfaceToggle_Text,
                Commands.Cmd_SurfaceToggle_Desc,
                string.Format(Commands.Cmd_SurfaceToggle_Command, "SPT"),
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_SurfaceToggle_256x256"),
                RibbonImageProvider.Get16("Cmd_SurfaceToggle_256x256"),
                RibbonImageProvider.Get32("Cmd_SurfaceToggle_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_SurfaceToggle_Hover_256x256"),
                helpSource
            );

            // Associated Styles
            RibbonButton associatedStylesButton = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_AssociatedStyles_Text,
                Commands.Cmd_AssociatedStyles_Desc,
                Commands.Cmd_AssociatedStyles_Command,
                Orientation.Vertical,
                RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_SurfaceToggle_256x256"),
                RibbonImageProvider.Get16("Cmd_SurfaceToggle_256x256"),
                RibbonImageProvider.Get32("Cmd_SurfaceToggle_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_SurfaceToggle_Hover_256x256"),
                helpSource
            );

            // Row panel: Extract Border, Extract Contours, Surface Style Toggle
            RibbonRowPanel rowPanel = new RibbonRowPanel();
            // Each RibbonRowBreak ends a row, so the three buttons stack as three rows in one
            // column instead of sitting side by side.
            rowPanel.Items.Add(extractSurfaceBoundariesButton);
            rowPanel.Items.Add(new RibbonRowBreak());
            rowPanel.Items.Add(extractSurfaceContoursButton);
            rowPanel.Items.Add(new RibbonRowBreak());
            rowPanel.Items.Add(surfaceStyleToggleButton);

            RibbonPanelSource surfacesPanelSource = new RibbonPanelSource()
            {
                Title = Commands.Panel_Surfaces,
            };

            // The row panel is added before the associated-styles button, so the stacked column
            // sits to its left.
            surfacesPanelSource.Items.Add(rowPanel);
            surfacesPanelSource.Items.Add(associatedStylesButton);

            return surfacesPanelSource;
        }

        /// <summary>
        /// Returns a new panel holding one large style-toggle button inside a row panel, titled
        /// from Product.SurfaceStyleToggle instead of Commands. Its command uses the token "Sst"
        /// where the main panel uses "SPT", so the same format string yields a different command.
        /// </summary>
        public static RibbonPanelSource CreateSurfacesSstPanel(ResourceManagerContext context, Uri helpSource)
        {
            RibbonImageProvider.Initialize(context);

            // Surface Style Toggle
            RibbonButton surfaceStyleToggleButton = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_SurfaceToggle_Text,
                Commands.Cmd_SurfaceToggle_Desc,
                string.Format(Commands.Cmd_SurfaceToggle_Command, "Sst"),
                Orientation.Vertical,
                RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_SurfaceToggle_256x256"),
                RibbonImageProvider.Get16("Cmd_SurfaceToggle_256x256"),
                RibbonImageProvider.Get32("Cmd_SurfaceToggle_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_SurfaceToggle_Hover_256x256"),
                helpSource
            );

            RibbonPanelSource SurfacesSstPanelSource = new RibbonPanelSource()
            {
                Title = Product.SurfaceStyleToggle,
            };

            // Row panel: Surface Style Toggle
            RibbonRowPanel rowPanel = new RibbonRowPanel();
            // The row panel has only one item, so no row break is needed.
            rowPanel.Items.Add(surfaceStyleToggleButton);
            SurfacesSstPanelSource.Items.Add(rowPanel);

            return SurfacesSstPanelSource;
        }

        #endregion
    }
}
