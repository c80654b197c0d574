/*
 * Builds the grading panels for the ribbon. CreateGradingPanelFullSuite creates a new panel with
 * two large command buttons and then, after a panel break, a stacked pair of style export and
 * import buttons. CreateGradingPanelApp instead adds one large button to a panel the caller
 * supplies and retitles that panel. Both methods initialise the image provider with the given
 * context before they fetch any icon.
 */
using Autodesk.Windows;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using CalviVex.Localization;
using System.Windows.Controls;

namespace PelveTor.Panels
{
    public class GradingPanel
    {
        /// <summary>
        /// The product name fills any placeholder in each large button's description format, and
        /// the product acronym fills its command format, so one resource string can serve different
        /// products.
        /// </summary>
        public static RibbonPanelSource CreateGradingPanelFullSuite(ResourceManagerContext context, string productAcronym, string productName, System.Uri helpSource)
        {
            // Runs before every Get32/Get16 lookup below so the icons resolve against this
            // context. Each method makes this call itself rather than relying on the other method
            // having run first.
            RibbonImageProvider.Initialize(context);

            //#1 Btn_GradeSlopeAlongSurface
            RibbonButton btn_GradeSlopeAlongSurface = Buttons.CreateRibbonButton(Commands.Cmd_GradeSlopeAlongSurface_Text, string.Format(Commands.Cmd_GradeSlopeAlongSurface_Desc, productName), string.Format(Commands.Cmd_GradeSlopeAlongSurface_Command, productAcronym), Orientation.Vertical, RibbonItemSize.Large, RibbonImageProvider.Get32("Cmd_GradeSlopeSurface_256x256"), RibbonImageProvider.Get16("Cmd_GradeSlopeSurface_256x256"), RibbonImageProvider.Get32("Cmd_GradeSlopeSurface_Hover_256x256"), RibbonImageProvider.Get16("Cmd_GradeSlopeSurface_Hover_256x256"), helpSource, true);

            //#2 Cmd_FLStepOffsetExtended
            RibbonButton btn_ExtendedStepOffset = Buttons.CreateRibbonButton(Commands.Cmd_FLStepOffsetExtended_Text, string.Format(Commands.Cmd_FLStepOffsetExtended_Desc, productName), string.Format(Commands.Cmd_FLStepOffsetExtended_Command, productAcronym), Orientation.Vertical, RibbonItemSize.Large, RibbonImageProvider.Get32("Cmd_ExtendedStepOffset_256x256"), RibbonImageProvider.Get16("Cmd_ExtendedStepOffset_256x256"), RibbonImageProvider.Get32("Cmd_ExtendedStepOffset_Hover_256x256"), RibbonImageProvider.Get16("Cmd_ExtendedStepOffset_Hover_256x256"), helpSource, true);

            //#3 Btn_SteppedFlStylesExp
            RibbonButton button_steppedFlStylesExport = Buttons.CreateRibbonButton(Commands.Btn_SteppedFlStylesExp_Text, Commands.Btn_SteppedFlStylesExp_Desc, Commands.Btn_SteppedFlStylesExp_Command, Orientation.Horizontal, RibbonItemSize.Standard, RibbonImageProvider.Get32("Icon_SettingsExport_256x256"), RibbonImageProvider.Get16("Icon_SettingsExport_256x256"), RibbonImageProvider.Get32("Icon_SettingsExport_256x256"), RibbonImageProvider.Get16("Icon_SettingsExport_256x256"), helpSource, true);

            //#4 Btn_SteppedFlStylesImp
            RibbonButton button_steppedFlStylesImport = Buttons.CreateRibbonButton(Commands.Btn_SteppedFlStylesImp_Text, Commands.Btn_SteppedFlStylesImp_Desc, Commands.Btn_SteppedFlStylesImp_Command, Orientation.Horizontal, RibbonItemSize.Standard, RibbonImageProvider.Get32("Icon_SettingsImport_256x256"), RibbonImageProvider.Get16("Icon_SettingsImport_256x256"), RibbonImageProvider.Get32("Icon_SettingsImport_256x256"), RibbonImageProvider.Get16("Icon_SettingsImport_256x256"), helpSource, true);

            RibbonPanelSource grading_PanelSource = new RibbonPanelSource
            {
                Title = Commands.Panel_Grading
            };

            // The row break stacks the export button above the import button, so the pair takes up
            // a single column.
            RibbonRowPanel rowPanel_flStyles = new RibbonRowPanel();
            rowPanel_flStyles.Items.Add(button_steppedFlStylesExport);
            rowPanel_flStyles.Items.Add(new RibbonRowBreak());
            rowPanel_flStyles.Items.Add(button_steppedFlStylesImport);

            grading_PanelSource.Items.Add(btn_GradeSlopeAlongSurface);
            grading_PanelSource.Items.Add(btn_ExtendedStepOffset);
            // Items after the panel break go to the panel's slide-out area, so the style column
            // only shows when the panel is expanded, while the two large buttons stay visible.
            grading_PanelSource.Items.Add(new RibbonPanelBreak());
            grading_PanelSource.Items.Add(rowPanel_flStyles);

            return grading_PanelSource;
        }

        /// <summary>
        /// Unlike the full-suite method, this one changes and returns the caller's panelSource
        /// instead of creating a new one.
        /// </summary>
        public static RibbonPanelSource CreateGradingPanelApp(ResourceManagerContext context, RibbonPanelSource panelSource, string productAcronym, string productName, System.Uri helpSource)
        {
            RibbonImageProvider.Initialize(context);

            //#1 Cmd_GradeSlopeAlongSurface
            RibbonButton btn_GradeSlopeAlongSurface = Buttons.CreateRibbonButton(Commands.Cmd_GradeSlopeAlongSurface_Text, string.Format(Commands.Cmd_GradeSlopeAlongSurface_Desc, productName), string.Format(Commands.Cmd_GradeSlopeAlongSurface_Command, productAcronym), Orientation.Vertical, RibbonItemSize.Large, RibbonImageProvider.Get32("Cmd_GradeSlopeSurface_256x256"), RibbonImageProvider.Get16("Cmd_GradeSlopeSurface_256x256"), RibbonImageProvider.Get32("Cmd_GradeSlopeSurface_Hover_256x256"), RibbonImageProvider.Get16("Cmd_GradeSlopeSurface_Hover_256x256"), helpSource, true);

            // Overwrites any title the caller had set.
            panelSource.Title = Product.GradeSlopeAlongSurface;

            // Index 2 places the button third, after the first two existing items. The panel must
            // already hold at least two items for this index to be valid.
            panelSource.Items.Insert(2, btn_GradeSlopeAlongSurface);
            return panelSource;
        }
    }
}
