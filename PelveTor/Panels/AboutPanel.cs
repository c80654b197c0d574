/*
 * Builds the About ribbon panel source for a product from eleven buttons. Their text, description
 * and command come from localized resources, with the product name and acronym put in through
 * string.Format, and their images come from RibbonImageProvider once it has been initialized with
 * the given context. The buttons go into two row panels: the first, plus an optional large
 * Settings button, forms the part always in view, and the second follows a panel break. The title
 * gains the acronym for the lite variant, and the result is returned as a RibbonPanelSource
 * without being attached to any tab.
 */
using System;
using Autodesk.Windows;
using System.Windows.Controls;
using LanvoNo.RibbonHelpers;
using LanvoNo.Objects;

namespace PelveTor.Panels
{
    /// <summary>
    /// Holds a single static factory and keeps no state.
    /// </summary>
    public class AboutPanel
    {
        /// <summary>
        /// showSettings decides only whether the Settings button is added, and appLiteVersion
        /// decides only the title; every other button is always created and placed. The same
        /// helpSource is passed to every button.
        /// </summary>
        public static RibbonPanelSource CreateAboutPanel(ResourceManagerContext context, string productAcronym, string productName, Uri helpSource, bool showSettings = true, bool appLiteVersion = false)
        {
            // Runs before every Get32 and Get16 call below.
            RibbonImageProvider.Initialize(context);
            
            // Each button follows one pattern: the command resource is a format string with the
            // acronym as {0}, and the images come as a Get32 and a Get16 lookup for the normal
            // resource, then the same for its hover resource. If Btn_Updates_Command were
            // "{0}UPDATES" and the acronym "ABC", the command would be "ABCUPDATES".
            RibbonButton btnUpgrade = Buttons.CreateRibbonButton(
                CalviVex.Localization.Commands.Btn_Updates_Text,
                string.Format(CalviVex.Localization.Commands.Btn_Updates_DescriptionCurrent, productName),
                string.Format(CalviVex.Localization.Commands.Btn_Updates_Command, productAcronym),
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_Updates_256x256"),
                RibbonImageProvider.Get16("Cmd_Updates_256x256"),
                RibbonImageProvider.Get32("Cmd_Updates_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_Updates_Hover_256x256"),
                helpSource,
                true);

            RibbonButton btnAbout = Buttons.CreateRibbonButton(
                CalviVex.Localization.Commands.Btn_About_Text,
                string.Format(CalviVex.Localization.Commands.Btn_About_Desc, productName),
                string.Format(CalviVex.Localization.Commands.Btn_About_Command, productAcronym),
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_About_256x256"),
                RibbonImageProvider.Get16("Cmd_About_256x256"),
                RibbonImageProvider.Get32("Cmd_About_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_About_Hover_256x256"),
                helpSource,
                true);

            RibbonButton btnHelp = Buttons.CreateRibbonButton(
                CalviVex.Localization.Commands.Btn_Help_Text,
                string.Format(CalviVex.Localization.Commands.Btn_Help_Desc, productName),
                string.Format(CalviVex.Localization.Commands.Btn_Help_Command, productAcronym),
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_Help_256x256"),
                RibbonImageProvider.Get16("Cmd_Help_256x256"),
                RibbonImageProvider.Get32("Cmd_Help_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_Help_Hover_256x256"),
                helpSource,
                true);

            // This description is used as it stands, with no product name put in; the same holds
            // for the reload, transfer-license, toggle, who-has and stand-alone buttons.
            RibbonButton btnPalette = Buttons.CreateRibbonButton(
                CalviVex.Localization.Commands.Btn_ResetPalette_Text,
                CalviVex.Localization.Commands.Btn_ResetPalette_Desc,
                string.Format(CalviVex.Localization.Commands.Btn_ResetPalette_Command, productAcronym),
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_ResetPalette_256x256"),
                RibbonImageProvider.Get16("Cmd_ResetPalette_256x256"),
                RibbonImageProvider.Get32("Cmd_ResetPalette_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ResetPalette_Hover_256x256"),
                helpSource,
                true);

            RibbonButton btnReloadRibbon = Buttons.CreateRibbonButton(
                CalviVex.Localization.Commands.Btn_LoadRib_Text,
                CalviVex.Localization.Commands.Btn_LoadRib_Desc,
                string.Format(CalviVex.Localization.Commands.Btn_LoadRib_Command, productAcronym),
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_LoadRibbon_256x256"),
                RibbonImageProvider.Get16("Cmd_LoadRibbon_256x256"),
                RibbonImageProvider.Get32("Cmd_LoadRibbon_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_LoadRibbon_Hover_256x256"),
                helpSource,
                true);

            RibbonButton btnGetSupport = Buttons.CreateRibbonButton(
                CalviVex.Localization.Commands.Btn_Support_Text,
                string.Format(CalviVex.Localization.Commands.Btn_Support_Desc, productName),
                string.Format(CalviVex.Localization.Commands.Btn_Support_Command, productAcronym),
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_Support_256x256"),
                RibbonImageProvider.Get16("Cmd_Support_256x256"),
                RibbonImageProvider.Get32("Cmd_Support_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_Support_Hover_256x256"),
                helpSource,
                true);

            RibbonButton btnTransferLicense = Buttons.CreateRibbonButton(
                CalviVex.Localization.Commands.Btn_BorrowLic_Text,
                CalviVex.Localization.Commands.Btn_BorrowLic_Desc,
                string.Format(CalviVex.Localization.Commands.Btn_BorrowLic_Command, productAcronym),
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_BorrowLicense_256x256"),
                RibbonImageProvider.Get16("Cmd_BorrowLicense_256x256"),
                RibbonImageProvider.Get32("Cmd_BorrowLicense_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_BorrowLicense_Hover_256x256"),
                helpSource,
                true);

            RibbonButton btnToggleUpdateId = Buttons.CreateRibbonButton(
                CalviVex.Localization.Commands.Btn_ToggleUpdateIdentifier_Text,
                CalviVex.Localization.Commands.Btn_ToggleUpdateIdentifier_Desc,
                string.Format(CalviVex.Localization.Commands.Btn_ToggleUpdateIdentifier_Command, productAcronym),
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_ToggleCommandUpdates_256x256"),
                RibbonImageProvider.Get16("Cmd_ToggleCommandUpdates_256x256"),
                RibbonImageProvider.Get32("Cmd_ToggleCommandUpdates_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ToggleCommandUpdates_Hover_256x256"),
                helpSource,
                true);

            // Settings is the only vertical, large button, and it stands on its own in the panel
            // rather than inside a row panel.
            RibbonButton btnSettings = Buttons.CreateRibbonButton(
                CalviVex.Localization.Commands.Btn_Settings_Text,
                string.Format(CalviVex.Localization.Commands.Btn_Settings_Desc, productName),
                string.Format(CalviVex.Localization.Commands.Btn_Settings_Command, productAcronym),
                Orientation.Vertical,
                RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_Settings_256x256"),
                RibbonImageProvider.Get16("Cmd_Settings_256x256"),
                RibbonImageProvider.Get32("Cmd_Settings_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_Settings_Hover_256x256"),
                helpSource,
                true);

            // The who-has and stand-alone license buttons reuse the borrow-license images, so
            // three buttons share one icon set.
            RibbonButton btnWhoHasLic = Buttons.CreateRibbonButton(
                CalviVex.Localization.Commands.Btn_LicenseWhohas_Text,
                CalviVex.Localization.Commands.Btn_LicenseWhohas_Desc,
                string.Format(CalviVex.Localization.Commands.Btn_LicenseWhohas_Command, productAcronym),
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_BorrowLicense_256x256"),
                RibbonImageProvider.Get16("Cmd_BorrowLicense_256x256"),
                RibbonImageProvider.Get32("Cmd_BorrowLicense_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_BorrowLicense_Hover_256x256"),
                helpSource,
                true);

            RibbonButton btnStandAloneLic = Buttons.CreateRibbonButton(
                CalviVex.Localization.Commands.Btn_LicenseStandAlone_Text,
                CalviVex.Localization.Commands.Btn_LicenseStandAlone_Desc,
                string.Format(CalviVex.Localization.Commands.Btn_LicenseStandAlone_Command, productAcronym),
                Orientation.Horizontal,
                RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_BorrowLicense_256x256"),
                RibbonImageProvider.Get16("Cmd_BorrowLicense_256x256"),
                RibbonImageProvider.Get32("Cmd_BorrowLicense_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_BorrowLicense_Hover_256x256"),
                helpSource,
                true);

            // Each RibbonRowBreak starts a new row within the row panel, so row2 stacks four rows:
            // Help and Palette, Reload Ribbon and the toggle button, the stand-alone license
            // button alone, then Transfer and Who Has.
            RibbonRowPanel row2 = new RibbonRowPanel();
            
            row2.Items.Add(btnHelp);
            row2.Items.Add(btnPalette);
            row2.Items.Add(new RibbonRowBreak());
            
            row2.Items.Add(btnReloadRibbon);
            row2.Items.Add(btnToggleUpdateId);
            row2.Items.Add(new RibbonRowBreak());
            row2.Items.Add(btnStandAloneLic);
            row2.Items.Add(new RibbonRowBreak());

            row2.Items.Add(btnTransferLicense);
            row2.Items.Add(btnWhoHasLic);
            
            RibbonPanelSource aboutPanel = new RibbonPanelSource();
            // The plain localized title is set first and is replaced only for the lite variant.
            aboutPanel.Title = CalviVex.Localization.Commands.Panel_About;
            if (appLiteVersion)
            {
                // For example, a title resource "About" with the acronym "ABC" gives "About -
                // ABC".
                aboutPanel.Title = CalviVex.Localization.Commands.Panel_About + " - " + productAcronym; 
            }

            //Add a panel break
            RibbonPanelBreak rpb = new RibbonPanelBreak();

            // row1 stacks About, Updates and Support in three rows.
            RibbonRowPanel row1 = new RibbonRowPanel();
            row1.Items.Add(btnAbout);
            row1.Items.Add(new RibbonRowBreak());
            row1.Items.Add(btnUpgrade);
            row1.Items.Add(new RibbonRowBreak());
            row1.Items.Add(btnGetSupport);

            
            // Items are added in display order: row1, the optional Settings button, the panel
            // break, then row2. Items after a RibbonPanelBreak fall into the panel's slide-out
            // area, so reordering these calls changes what can be seen without expanding the
            // panel.
            aboutPanel.Items.Add(row1);

            if (showSettings)
            {
                aboutPanel.Items.Add(btnSettings);
            }
            
            //Add a panel break
            aboutPanel.Items.Add(rpb);

            // row2 is the only content after the break, so all its buttons sit in the slide-out
            // area.
            aboutPanel.Items.Add(row2);




            // The source is returned unattached; the caller decides where it goes.
            return aboutPanel;
        }
    }
}
