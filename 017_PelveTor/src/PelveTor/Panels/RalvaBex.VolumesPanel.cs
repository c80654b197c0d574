/*
 * Builds the volumes ribbon panel. After initializing the shared RibbonImageProvider with the
 * caller's context, it creates one large create-multiple-volume-surfaces button, wraps it in a row
 * panel and puts that on a new panel titled from the Commands resources. The command string is
 * used without formatting, and the help Uri is attached to the button.
 */
using System.Windows.Controls;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using CalviVex.Localization;
using Autodesk.Windows;
using System;

namespace PelveTor.Panels
{
    public class VolumesPanel
    {
        public static RibbonPanelSource CreateVolumesPanel(ResourceManagerContext context, Uri helpSource)
        {
            RibbonImageProvider.Initialize(context);

            // Create Multiple Volume Surfaces
            RibbonButton createMultipleVolumeSurfacesButton = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_CreateMultipleVolumeSurfaces_Text,
                Commands.Cmd_CreateMultipleVolumeSurfaces_Desc,
                Commands.Cmd_CreateMultipleVolumeSurfaces_Command,
                Orientation.Vertical,
                RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_SurfaceVolumes_256x256"),
                RibbonImageProvider.Get16("Cmd_SurfaceVolumes_256x256"),
                RibbonImageProvider.Get32("Cmd_SurfaceVolumes_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_SurfaceVolumes_Hover_256x256"),
                helpSource
            );

            RibbonPanelSource createMultipleVolumesPanelSource = new RibbonPanelSource()
            {
                Title = Commands.Panel_Volumes,
            };

            // Row panel: Create Multiple Volume Surface
            RibbonRowPanel rowPanel = new RibbonRowPanel();
            // The row panel has a single item, so no row break is needed.
            rowPanel.Items.Add(createMultipleVolumeSurfacesButton);

            createMultipleVolumesPanelSource.Items.Add(rowPanel);

            return createMultipleVolumesPanelSource;
        }
    }
}
