/*
 * Builds the labelling ribbon panel from the surface-statistics, label import/export, spot-label
 * rotation and style import/export commands. Every button is created first, with its texts,
 * command, and 32- and 16-pixel normal and hover icons. The buttons are then grouped: the label
 * export and import buttons go into one split button, the statistics style update and the two
 * spot-label rotation commands go into a stacked row panel, and the style export/import pair goes
 * into a second row panel placed after a panel break.
 */
using Autodesk.Windows;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using CalviVex.Localization;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace PelveTor.Panels
{
    public class LabelsPanel
    {
        public static RibbonPanelSource CreateLabelsPanel(ResourceManagerContext context, System.Uri helpSource)
        {
            // Must precede every Get32/Get16 call below so the icons resolve against this context.
            RibbonImageProvider.Initialize(context);

            // This is the only standalone large button, and it is added first. Unlike the grading
            // panel, no product name or acronym is formatted into these strings, so the resource
            // texts are used exactly as given.
            RibbonButton button_SurfaceStatisticsLabelStyle = Buttons.CreateRibbonButton(Commands.Cmd_SurfaceStatisticsLabelStyle_Text, Commands.Cmd_SurfaceStatisticsLabelStyle_Desc, Commands.Cmd_SurfaceStatisticsLabelStyle_Command, Orientation.Vertical, RibbonItemSize.Large, RibbonImageProvider.Get32("Cmd_SurfStatistics_256x256"), RibbonImageProvider.Get16("Cmd_SurfStatistics_256x256"), RibbonImageProvider.Get32("Cmd_SurfStatistics_Hover_256x256"), RibbonImageProvider.Get16("Cmd_SurfStatistics_Hover_256x256"), helpSource, true);

            // The export/import pair reuses one image for both the normal and hover states, so
            // these icons stay the same on hover.
            RibbonButton button_SurfStatStylesExport = Buttons.CreateRibbonButton(Commands.Btn_SurfStatStylesExp_Text, Commands.Btn_SurfStatStylesExp_Desc, Commands.Btn_SurfStatStylesExp_Command, Orientation.Horizontal, RibbonItemSize.Standard, RibbonImageProvider.Get32("Icon_SettingsExport_256x256"), RibbonImageProvider.Get16("Icon_SettingsExport_256x256"), RibbonImageProvider.Get32("Icon_SettingsExport_256x256"), RibbonImageProvider.Get16("Icon_SettingsExport_256x256"), helpSource, true);
            RibbonButton button_SurfStatStylesImport = Buttons.CreateRibbonButton(Commands.Btn_SurfStatStylesImp_Text, Commands.Btn_SurfStatStylesImp_Desc, Commands.Btn_SurfStatStylesImp_Command, Orientation.Horizontal, RibbonItemSize.Standard, RibbonImageProvider.Get32("Icon_SettingsImport_256x256"), RibbonImageProvider.Get16("Icon_SettingsImport_256x256"), RibbonImageProvider.Get32("Icon_SettingsImport_256x256"), RibbonImageProvider.Get16("Icon_SettingsImport_256x256"), helpSource, true);

            // These are standard-size horizontal buttons, which matches where they are placed
            // below, inside row panels or the split button rather than directly on the panel.
            RibbonButton button_SurfaceStatisticsLabelStyleUpdate = Buttons.CreateRibbonButton(Commands.Cmd_SurfaceStatisticsLabelStyleUpdate_Text, Commands.Cmd_SurfaceStatisticsLabelStyleUpdate_Desc, Commands.Cmd_SurfaceStatisticsLabelStyleUpdate_Command, Orientation.Horizontal, RibbonItemSize.Standard, RibbonImageProvider.Get32("Icon_Refresh_256x256"), RibbonImageProvider.Get16("Icon_Refresh_256x256"), RibbonImageProvider.Get32("Icon_Refresh_Hover_256x256"), RibbonImageProvider.Get16("Icon_Refresh_Hover_256x256"), helpSource, true);
            RibbonButton button_ExportSurfaceLabels = Buttons.CreateRibbonButton(Commands.Cmd_ExportSurfaceLabels_Text, Commands.Cmd_ExportSurfaceLabels_Desc, Commands.Cmd_ExportSurfaceLabels_Command, Orientation.Horizontal, RibbonItemSize.Standard, RibbonImageProvider.Get32("Cmd_ELabel_256x256"), RibbonImageProvider.Get16("Cmd_ELabel_256x256"), RibbonImageProvider.Get32("Cmd_ELabel_Hover_256x256"), RibbonImageProvider.Get16("Cmd_ELabel_Hover_256x256"), helpSource, true);
            RibbonButton button_ImportSurfaceLabels = Buttons.CreateRibbonButton(Commands.Cmd_ImportSurfaceLabels_Text, Commands.Cmd_ImportSurfaceLabels_Desc, Commands.Cmd_ImportSurfaceLabels_Command, Orientation.Horizontal, RibbonItemSize.Standard, RibbonImageProvider.Get32("Cmd_ILabel_256x256"), RibbonImageProvider.Get16("Cmd_ILabel_256x256"), RibbonImageProvider.Get32("Cmd_ILabel_Hover_256x256"), RibbonImageProvider.Get16("Cmd_ILabel_Hover_256x256"), helpSource, true);
            RibbonButton button_SpotLabelRotation = Buttons.CreateRibbonButton(Commands.Cmd_SpotLabelRotation_Text, Commands.Cmd_SpotLabelRotation_Desc, Commands.Cmd_SpotLabelRotation_Command, Orientation.Horizontal, RibbonItemSize.Standard, RibbonImageProvider.Get32("Cmd_LabelRotate_256x256"), RibbonImageProvider.Get16("Cmd_LabelRotate_256x256"), RibbonImageProvider.Get32("Cmd_LabelRotate_Hover_256x256"), RibbonImageProvider.Get16("Cmd_LabelRotate_Hover_256x256"), helpSource, true);
            // The reset button reuses the same refresh icons as the statistics style update
            // button.
            RibbonButton button_SpotLabelRotationReset = Buttons.CreateRibbonButton(Commands.Cmd_SpotLabelRotationReset_Text, Commands.Cmd_SpotLabelRotationReset_Desc, Commands.Cmd_SpotLabelRotationReset_Command, Orientation.Horizontal, RibbonItemSize.Standard, RibbonImageProvider.Get32("Icon_Refresh_256x256"), RibbonImageProvider.Get16("Icon_Refresh_256x256"), RibbonImageProvider.Get32("Icon_Refresh_Hover_256x256"), RibbonImageProvider.Get16("Icon_Refresh_Hover_256x256"), helpSource, true);

            RibbonPanelSource label_PanelSource = new RibbonPanelSource
            {
                Title = Commands.Panel_Labeling
            };

            // The split button gathers the export and import label buttons into one large
            // drop-down entry. Those two buttons reach the panel only through this collection and
            // are never added on their own.
            RibbonSplitButton button_ImportExportSurfaceLabels = Buttons.CreateLargeRibbonSplitButton(Commands.Cmd_ImportExportSurfaceLabels_Text, false, Orientation.Vertical, RibbonImageSize.Large, RibbonImageProvider.Get32("Cmd_IELabel_256x256"), RibbonImageProvider.Get16("Cmd_IELabel_256x256"), RibbonImageProvider.Get32("Cmd_IELabel_Hover_256x256"), RibbonImageProvider.Get16("Cmd_IELabel_Hover_256x256"), new Collection<RibbonItem> { button_ExportSurfaceLabels, button_ImportSurfaceLabels }, helpSource);

            // Two row breaks stack the three buttons in one column, in this order: style update,
            // then rotation, then rotation reset.
            RibbonRowPanel rowPanel_Styles = new RibbonRowPanel();
            rowPanel_Styles.Items.Add(button_SurfaceStatisticsLabelStyleUpdate);
            rowPanel_Styles.Items.Add(new RibbonRowBreak());
            rowPanel_Styles.Items.Add(button_SpotLabelRotation);
            rowPanel_Styles.Items.Add(new RibbonRowBreak());
            rowPanel_Styles.Items.Add(button_SpotLabelRotationReset);

            // A second stacked column holds the style export button above the style import button.
            RibbonRowPanel rowPanel_StyleManager = new RibbonRowPanel();
            rowPanel_StyleManager.Items.Add(button_SurfStatStylesExport);
            rowPanel_StyleManager.Items.Add(new RibbonRowBreak());
            rowPanel_StyleManager.Items.Add(button_SurfStatStylesImport);

            // The order of these adds sets the left-to-right order on the panel: the statistics
            // button, then the split button, then the three-button column.
            label_PanelSource.Items.Add(button_SurfaceStatisticsLabelStyle);
            label_PanelSource.Items.Add(button_ImportExportSurfaceLabels);
            label_PanelSource.Items.Add(rowPanel_Styles);
            // Everything after this break, here the style export/import column, lands in the
            // panel's slide-out area and stays hidden until the panel is expanded.
            label_PanelSource.Items.Add(new RibbonPanelBreak());
            label_PanelSource.Items.Add(rowPanel_StyleManager);

            return label_PanelSource;
        }
    }
}
