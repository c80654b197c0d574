/*
 * Builds the volumes ribbon panel: one large button for creating multiple volume surfaces, placed
 * inside a row panel. RibbonImageProvider is first initialised with the given context, so the
 * button images can be fetched.
 */
using CalviVex.Localization;
using Autodesk.Windows;
using LanvoNo.RibbonHelpers;
using LanvoNo.Objects;
using System;
using System.Windows.Controls;

namespace PelveTor.Panels
{
    public class VolumesPanel
    {
        #region Methods

        /// <summary>
        /// Returns a new panel on every call. The command string is used as stored, with no product
        /// acronym filled in.
        /// </summary>
        public static RibbonPanelSource CreateVolumesPanel(ResourceManagerContext context, Uri helpSource)
        {
            RibbonImageProvider.Initialize(context);
            var createMultipleVolumeSurfacesButton = Buttons.CreateRibbonButton(Commands.Cmd_CreateMultipleVolumeSurfaces_Text,
                    Commands.Cmd_CreateMultipleVolumeSurfaces_Desc,
                    Commands.Cmd_CreateMultipleVolumeSurfaces_Command,
                    Orientation.Vertical,
                    RibbonItemSize.Large,
                    RibbonImageProvider.Get32("Cmd_SurfaceVolumes_256x256"),
                    RibbonImageProvider.Get16("Cmd_SurfaceVolumes_256x256"),
                    RibbonImageProvider.Get32("Cmd_SurfaceVolumes_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_SurfaceVolumes_Hover_256x256"), helpSource);

            var volumesDefaultPanel = new RibbonPanelSource { Title = Commands.Panel_Volumes };
            // Holds only this one button. Any buttons added later would share its row layout.
            var volumesRowPanel = new RibbonRowPanel();
            volumesRowPanel.Items.Add(createMultipleVolumeSurfacesButton);
            volumesDefaultPanel.Items.Add(volumesRowPanel);
            return volumesDefaultPanel;
        }

        #endregion Methods
    }
}
