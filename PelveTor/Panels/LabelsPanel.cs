/*
 * Builds the labeling ribbon panel. It creates eight buttons through Buttons.CreateRibbonButton
 * after initializing RibbonImageProvider with the given resource context, then arranges them. The
 * surface label export and import buttons are not placed on the panel directly; they are handed to
 * a large split button, which is the only place they appear. The other buttons go either straight
 * onto the panel or into row panels that stack them one above another. No product name or acronym
 * is taken, so every text and command comes from resources as is.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Autodesk.Windows;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using CalviVex.Localization;

namespace PelveTor.Panels
{
    /// <summary>
    /// Contains methods to create a ribbon panel for the labeling tools
    /// </summary>
    public class LabelsPanel
    {
        /// <summary>
        /// Creates the panel to render labels on a drawing such as Surface Statistics and Final Line labels
        /// </summary>
        /// <param name="context">The resource manager context</param>
        /// <param name="helpSource">The help source to show the help for the product on button click</param>
        /// <returns>The ribbon panel source</returns>
        public static RibbonPanelSource CreateLabelsPanel(ResourceManagerContext context, Uri helpSource)
        {
            //*********************************
            //* Initialize the ribbon provider
            //*********************************
            RibbonImageProvider.Initialize(context);

            #region Cmd_SurfaceStatisticsLabelStyle
            // The one large, vertical command button; it is added first, so it comes first in the
            // panel.
            var btnSfLabels = Buttons.CreateRibbonButton(
                Commands.Cmd_SurfaceStatisticsLabelStyle_Text,
                Commands.Cmd_SurfaceStatisticsLabelStyle_Desc,
                Commands.Cmd_SurfaceStatisticsLabelStyle_Command,
                Orientation.Vertical,
                RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_SurfStatistics_256x256"),
                RibbonImageProvider.Get16("Cmd_SurfStatistics_256x256"),
                RibbonImageProvider.Get32("Cmd_SurfStatistics_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_SurfStatistics_Hover_256x256"),
                helpSource,
                true);
            #endregion

            #region Btn_SurfStatStylesExp
            // Settings export for the surface statistics styles. It uses one icon for normal and
            // hover, so it shows no hover change, and it ends up in the row panel placed after the
            // panel break.
            var btnSfLabelsExp = Buttons.CreateRibbonButton(
                Commands.Btn_SurfStatStylesExp_Text,
                Commands.Btn_SurfStatStylesExp_Desc,
                Commands.Btn_SurfStatStylesExp_Command,
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Icon_SettingsExport_256x256"),
                RibbonImageProvider.Get16("Icon_SettingsExport_256x256"),
                RibbonImageProvider.Get32("Icon_SettingsExport_256x256"),
                RibbonImageProvider.Get16("Icon_SettingsExport_256x256"),
                helpSource,
                true);
            #endregion

            #region Btn_SurfStatStylesImp
            // Counterpart to the export button, placed beneath it in the same row panel.
            var btnSfLabelsImp = Buttons.CreateRibbonButton(
                Commands.Btn_SurfStatStylesImp_Text,
                Commands.Btn_SurfStatStylesImp_Desc,
                Commands.Btn_SurfStatStylesImp_Command,
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Icon_SettingsImport_256x256"),
                RibbonImageProvider.Get16("Icon_SettingsImport_256x256"),
                RibbonImageProvider.Get32("Icon_SettingsImport_256x256"),
                RibbonImageProvider.Get16("Icon_SettingsImport_256x256"),
                helpSource,
                true);
            #endregion

            #region Cmd_SurfaceStatisticsLabelStyleUpdate
            // Shares the refresh icons with the rotation reset button, so on the ribbon these two
            // differ only by their text.
            var btnSurfStatUpdt = Buttons.CreateRibbonButton(
                Commands.Cmd_SurfaceStatisticsLabelStyleUpdate_Text,
                Commands.Cmd_SurfaceStatisticsLabelStyleUpdate_Desc,
                Commands.Cmd_SurfaceStatisticsLabelStyleUpdate_Command,
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Icon_Refresh_256x256"),
                RibbonImageProvider.Get16("Icon_Refresh_256x256"),
                RibbonImageProvider.Get32("Icon_Refresh_Hover_256x256"),
                RibbonImageProvider.Get16("Icon_Refresh_Hover_256x256"),
                helpSource,
                true);
            #endregion

            #region Cmd_ExportSurfaceLabels
            // Standard-size and horizontal; this button and the import button are not added to the
            // panel themselves, only to the split button's item list.
            var btnExportLabels = Buttons.CreateRibbonButton(
                Commands.Cmd_ExportSurfaceLabels_Text,
                Commands.Cmd_ExportSurfaceLabels_Desc,
                Commands.Cmd_ExportSurfaceLabels_Command,
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_ELabel_256x256"),
                RibbonImageProvider.Get16("Cmd_ELabel_256x256"),
                RibbonImageProvider.Get32("Cmd_ELabel_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ELabel_Hover_256x256"),
                helpSource,
                true);
            #endregion

            #region Cmd_ImportSurfaceLabels
            var btnImportLabels = Buttons.CreateRibbonButton(
                Commands.Cmd_ImportSurfaceLabels_Text,
                Commands.Cmd_ImportSurfaceLabels_Desc,
                Commands.Cmd_ImportSurfaceLabels_Command,
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_ILabel_256x256"),
                RibbonImageProvider.Get16("Cmd_ILabel_256x256"),
                RibbonImageProvider.Get32("Cmd_ILabel_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ILabel_Hover_256x256"),
                helpSource,
                true);
            #endregion

            #region Cmd_SpotLabelRotation
            // Sits in the middle of the three-row stack, between the update and reset buttons.
            var btnSpotRotation = Buttons.CreateRibbonButton(
                Commands.Cmd_SpotLabelRotation_Text,
                Commands.Cmd_SpotLabelRotation_Desc,
                Commands.Cmd_SpotLabelRotation_Command,
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_LabelRotate_256x256"),
                RibbonImageProvider.Get16("Cmd_LabelRotate_256x256"),
                RibbonImageProvider.Get32("Cmd_LabelRotate_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_LabelRotate_Hover_256x256"),
                helpSource,
                true);
            #endregion

            #region Cmd_SpotLabelRotationReset
            // Placed last in the three-row stack, directly below the rotation button.
            var btnSpotRotationReset = Buttons.CreateRibbonButton(
                Commands.Cmd_SpotLabelRotationReset_Text,
                Commands.Cmd_SpotLabelRotationReset_Desc,
                Commands.Cmd_SpotLabelRotationReset_Command,
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Icon_Refresh_256x256"),
                RibbonImageProvider.Get16("Icon_Refresh_256x256"),
                RibbonImageProvider.Get32("Icon_Refresh_Hover_256x256"),
                RibbonImageProvider.Get16("Icon_Refresh_Hover_256x256"),
                helpSource,
                true);
            #endregion

            // Titled from the Panel_Labeling resource; items are appended below in display order.
            var panelSource = new RibbonPanelSource
            {
                Title = Commands.Panel_Labeling,
            };

            // Groups the export and import buttons under one large vertical split button titled
            // from resources; their order in the collection puts export first and import second in
            // its list.
            var splitButton = Buttons.CreateLargeRibbonSplitButton(
                Commands.Cmd_ImportExportSurfaceLabels_Text,
                false,
                Orientation.Vertical,
                RibbonImageSize.Large,
                RibbonImageProvider.Get32("Cmd_IELabel_256x256"),
                RibbonImageProvider.Get16("Cmd_IELabel_256x256"),
                RibbonImageProvider.Get32("Cmd_IELabel_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_IELabel_Hover_256x256"),
                new Collection<RibbonItem>() { btnExportLabels, btnImportLabels },
                helpSource);

            // Three standard buttons stacked with a RibbonRowBreak between each pair, giving a
            // column of update, rotation and reset.
            var spotRenderPanel = new RibbonRowPanel();

            spotRenderPanel.Items.Add(btnSurfStatUpdt);
            spotRenderPanel.Items.Add(new RibbonRowBreak());
            spotRenderPanel.Items.Add(btnSpotRotation);
            spotRenderPanel.Items.Add(new RibbonRowBreak());
            spotRenderPanel.Items.Add(btnSpotRotationReset);

            // The settings export/import pair, stacked the same way as in the grading panel.
            var sfRenderPanel = new RibbonRowPanel();

            sfRenderPanel.Items.Add(btnSfLabelsExp);
            sfRenderPanel.Items.Add(new RibbonRowBreak());
            sfRenderPanel.Items.Add(btnSfLabelsImp);

            // The main area runs in this order: statistics button, split button, then the
            // three-row stack.
            panelSource.Items.Add(btnSfLabels);
            panelSource.Items.Add(splitButton);
            panelSource.Items.Add(spotRenderPanel);
            // Everything after this break, here only the settings row panel, moves to the panel's
            // slide-out area.
            panelSource.Items.Add(new RibbonPanelBreak());
            panelSource.Items.Add(sfRenderPanel);

            // A new panel and new buttons are built on each call; nothing is kept between calls.
            return panelSource;
        }
    }

}
