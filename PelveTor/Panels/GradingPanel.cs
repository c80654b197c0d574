/*
 * Builds Autodesk ribbon panels for grading commands. Each button is made through
 * Buttons.CreateRibbonButton, with icons fetched from RibbonImageProvider after that provider is
 * initialized with the given resource context. CreateGradingPanelFullSuite builds a new panel with
 * two large slope and step-offset buttons, then a panel break, then a stacked pair of settings
 * export and import buttons. CreateGradingPanelApp instead takes a panel the caller already built,
 * retitles it and inserts only the grade-along-surface button.
 */
using System;
using System.Windows.Controls;
using Autodesk.Windows;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using CalviVex.Localization;

namespace PelveTor.Panels
{
    /// <summary>
    /// Contains methods to create a ribbon panel for the grading tools
    /// </summary>
    public class GradingPanel
    {
        /// <summary>
        /// Creates the full grading panel
        /// </summary>
        /// <param name="context">The resource manager context</param>
        /// <param name="productAcronym">The acronym of the product</param>
        /// <param name="productName">The name of the product</param>
        /// <param name="helpSource">The help source to show the help for the product on button click</param>
        /// <returns>The ribbon panel source</returns>
        public static RibbonPanelSource CreateGradingPanelFullSuite(ResourceManagerContext context, string productAcronym, string productName, Uri helpSource)
        {
            //*********************************
            //* Initialize the ribbon provider
            //*********************************
            RibbonImageProvider.Initialize(context);

            // Icon lookups here rely on RibbonImageProvider having been initialized with context
            // just above. The description template is filled with productName and the command
            // template with productAcronym, so one set of resource strings serves several
            // products; a template with no placeholder comes through unchanged.
            var btnGradeAlongSurface =
                Buttons.CreateRibbonButton(
                    Commands.Cmd_GradeSlopeAlongSurface_Text,
                    string.Format(Commands.Cmd_GradeSlopeAlongSurface_Desc, productName),
                    string.Format(Commands.Cmd_GradeSlopeAlongSurface_Command, productAcronym),
                    Orientation.Vertical,
                    RibbonItemSize.Large,
                    RibbonImageProvider.Get32("Cmd_GradeSlopeSurface_256x256"),
                    RibbonImageProvider.Get16("Cmd_GradeSlopeSurface_256x256"),
                    RibbonImageProvider.Get32("Cmd_GradeSlopeSurface_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_GradeSlopeSurface_Hover_256x256"),
                    helpSource,
                    true);

            // Built the same way as the slope button, large and vertical, with its own normal and
            // hover icons in both Get32 and Get16 forms.
            var btnSteppedExtended =
                Buttons.CreateRibbonButton(
                    Commands.Cmd_FLStepOffsetExtended_Text,
                    string.Format(Commands.Cmd_FLStepOffsetExtended_Desc, productName),
                    string.Format(Commands.Cmd_FLStepOffsetExtended_Command, productAcronym),
                    Orientation.Vertical,
                    RibbonItemSize.Large,
                    RibbonImageProvider.Get32("Cmd_ExtendedStepOffset_256x256"),
                    RibbonImageProvider.Get16("Cmd_ExtendedStepOffset_256x256"),
                    RibbonImageProvider.Get32("Cmd_ExtendedStepOffset_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_ExtendedStepOffset_Hover_256x256"),
                    helpSource,
                    true);

            // Unlike the two command buttons, text, description and command come straight from
            // resources without string.Format, so this command does not vary with productAcronym.
            // The same settings-export icon is used for normal and hover, so the button shows no
            // hover change.
            var btnStepLabelsExport =
                Buttons.CreateRibbonButton(
                    Commands.Btn_SteppedFlStylesExp_Text,
                    Commands.Btn_SteppedFlStylesExp_Desc,
                    Commands.Btn_SteppedFlStylesExp_Command,
                    Orientation.Horizontal,
                    RibbonItemSize.Standard,
                    RibbonImageProvider.Get32("Icon_SettingsExport_256x256"),
                    RibbonImageProvider.Get16("Icon_SettingsExport_256x256"),
                    RibbonImageProvider.Get32("Icon_SettingsExport_256x256"),
                    RibbonImageProvider.Get16("Icon_SettingsExport_256x256"),
                    helpSource,
                    true);

            // Mirror of the export button above, using the settings-import icon for both states.
            var btnStepLabelsImport =
                Buttons.CreateRibbonButton(
                    Commands.Btn_SteppedFlStylesImp_Text,
                    Commands.Btn_SteppedFlStylesImp_Desc,
                    Commands.Btn_SteppedFlStylesImp_Command,
                    Orientation.Horizontal,
                    RibbonItemSize.Standard,
                    RibbonImageProvider.Get32("Icon_SettingsImport_256x256"),
                    RibbonImageProvider.Get16("Icon_SettingsImport_256x256"),
                    RibbonImageProvider.Get32("Icon_SettingsImport_256x256"),
                    RibbonImageProvider.Get16("Icon_SettingsImport_256x256"),
                    helpSource,
                    true);

            var panelSource = new RibbonPanelSource
            {
                Title = Commands.Panel_Grading
            };

            // Holds the standard-size export and import buttons; the RibbonRowBreak between them
            // puts import on a new row beneath export.
            var rowPanel = new RibbonRowPanel();

            rowPanel.Items.Add(btnStepLabelsExport);
            rowPanel.Items.Add(new RibbonRowBreak());
            rowPanel.Items.Add(btnStepLabelsImport);

            // The two large buttons sit side by side in the main part of the panel, in the order
            // they are added.
            panelSource.Items.Add(btnGradeAlongSurface);
            panelSource.Items.Add(btnSteppedExtended);
            // Items after a RibbonPanelBreak go to the panel's slide-out area, so the settings
            // export/import pair stays out of sight until the panel is expanded.
            panelSource.Items.Add(new RibbonPanelBreak());
            panelSource.Items.Add(rowPanel);

            return panelSource;
        }

        /// <summary>
        /// Creates the grading panel for the surface productivity tools application
        /// </summary>
        /// <param name="context">The resource manager context</param>
        /// <param name="panelSource">The default panel source</param>
        /// <param name="productAcronym">The acronym of the product</param>
        /// <param name="productName">The name of the product</param>
        /// <param name="helpSource">The help source to show the help for the product on button click</param>
        /// <returns>The ribbon panel source</returns>
        public static RibbonPanelSource CreateGradingPanelApp(ResourceManagerContext context, RibbonPanelSource panelSource, string productAcronym, string productName, Uri helpSource)
        {
            //*********************************
            //* Initialize the ribbon provider
            //*********************************
            RibbonImageProvider.Initialize(context);

            // Same button definition as in CreateGradingPanelFullSuite; the two copies are kept in
            // step only by hand.
            var btnGradeAlongSurface =
                Buttons.CreateRibbonButton(
                    Commands.Cmd_GradeSlopeAlongSurface_Text,
                    string.Format(Commands.Cmd_GradeSlopeAlongSurface_Desc, productName),
                    string.Format(Commands.Cmd_GradeSlopeAlongSurface_Command, productAcronym),
                    Orientation.Vertical,
                    RibbonItemSize.Large,
                    RibbonImageProvider.Get32("Cmd_GradeSlopeSurface_256x256"),
                    RibbonImageProvider.Get16("Cmd_GradeSlopeSurface_256x256"),
                    RibbonImageProvider.Get32("Cmd_GradeSlopeSurface_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_GradeSlopeSurface_Hover_256x256"),
                    helpSource,
                    true);

            // Overwrites whatever title the caller's panel had.
            panelSource.Title = Product.GradeSlopeAlongSurface;

            // Index 2 places the button after the first two existing items, so the passed panel
            // must already hold at least two items or Insert throws; a null panelSource already
            // fails at the title assignment above.
            panelSource.Items.Insert(2, btnGradeAlongSurface);

            // The caller's own instance is returned after being changed in place, not a new panel.
            return panelSource;
        }
    }
}
