/*
 * Builds Autodesk ribbon panels for the profile commands. One method makes a new panel with two
 * large split buttons; the other adds an export button to a panel the caller supplies. Both
 * methods first initialise RibbonImageProvider with the given resource context, and only then
 * fetch the 32 and 16 pixel images, normal and hover, for each button. Every command string is a
 * resource template filled with the product acronym. Some descriptions are also filled with the
 * product name.
 */
using Autodesk.Windows;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using CalviVex.Localization;

namespace PelveTor.Panels
{
    /// <summary>
    /// Has no fields. Each method works only from its arguments and the Commands and Product
    /// resource classes.
    /// </summary>
    public class ProfilesPanel
    {
        #region Methods

        /// <summary>
        /// Builds all six buttons first, then nests them into two split buttons, and only those
        /// split buttons go into the new panel. Match, replicate and raise/lower fill productName
        /// into their descriptions, while trace, plan line and export use theirs as stored. Each
        /// command template takes productAcronym, so a template such as "{0}X" with acronym "AB"
        /// gives "ABX".
        /// </summary>
        public static RibbonPanelSource CreateProfilesPanelFullSuite(ResourceManagerContext context, string productAcronym, string productName, Uri helpSource)
        {
            // Called before every Get32 and Get16 lookup in this method; moving it below the
            // button creation would put image lookups ahead of initialisation.
            RibbonImageProvider.Initialize(context);
            var matchProfileViewButton = Buttons.CreateRibbonButton(Commands.Cmd_MatchProfileViews_Text,
                    String.Format(Commands.Cmd_MatchProfileViews_Desc, productName),
                    String.Format(Commands.Cmd_MatchProfileViews_Command, productAcronym),
                    Orientation.Vertical,
                    RibbonItemSize.Large,
                    RibbonImageProvider.Get32("Cmd_ProfileViewMatch_256x256"),
                    RibbonImageProvider.Get16("Cmd_ProfileViewMatch_256x256"),
                    RibbonImageProvider.Get32("Cmd_ProfileViewMatch_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_ProfileViewMatch_Hover_256x256"), helpSource);
            var replicateProfileViewButton = Buttons.CreateRibbonButton(Commands.Cmd_ReplicateProfileViews_Text,
                    String.Format(Commands.Cmd_ReplicateProfileViews_Desc, productName),
                    String.Format(Commands.Cmd_ReplicateProfileViews_Command, productAcronym),
                    Orientation.Vertical,
                    RibbonItemSize.Large,
                    RibbonImageProvider.Get32("Cmd_ProfileViewReplicate_256x256"),
                    RibbonImageProvider.Get16("Cmd_ProfileViewReplicate_256x256"),
                    RibbonImageProvider.Get32("Cmd_ProfileViewReplicate_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_ProfileViewReplicate_Hover_256x256"), helpSource);
            var raiseLowerProfileViewButton = Buttons.CreateRibbonButton(Commands.Cmd_CopyRaiseLowerProfile_Text,
                    String.Format(Commands.Cmd_CopyRaiseLowerProfile_Desc, productName),
                    String.Format(Commands.Cmd_CopyRaiseLowerProfile_Command, productAcronym),
                    Orientation.Vertical,
                    RibbonItemSize.Large,
                    RibbonImageProvider.Get32("Cmd_ProfileCopyRaise_256x256"),
                    RibbonImageProvider.Get16("Cmd_ProfileCopyRaise_256x256"),
                    RibbonImageProvider.Get32("Cmd_ProfileCopyRaise_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_ProfileCopyRaise_Hover_256x256"), helpSource);
            var traceProfileButton = Buttons.CreateRibbonButton(Commands.Cmd_TraceProfile_Text,
                    Commands.Cmd_TraceProfile_Desc,
                    String.Format(Commands.Cmd_TraceProfile_Command, productAcronym),
                    Orientation.Vertical,
                    RibbonItemSize.Large,
                    RibbonImageProvider.Get32("Cmd_TraceProfile_256x256"),
                    RibbonImageProvider.Get16("Cmd_TraceProfile_256x256"),
                    RibbonImageProvider.Get32("Cmd_TraceProfile_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_TraceProfile_Hover_256x256"), helpSource);
            var drawPlanLineProfileButton = Buttons.CreateRibbonButton(Commands.Cmd_DrawPlanLineProfile_Text,
                    Commands.Cmd_DrawPlanLineProfile_Desc,
                    String.Format(Commands.Cmd_DrawPlanLineProfile_Command, productAcronym),
                    Orientation.Vertical,
                    RibbonItemSize.Large,
                    RibbonImageProvider.Get32("Cmd_ProfilePlanView_256x256"),
                    RibbonImageProvider.Get16("Cmd_ProfilePlanView_256x256"),
                    RibbonImageProvider.Get32("Cmd_ProfilePlanView_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_ProfilePlanView_Hover_256x256"), helpSource);
            var exportProfileViewsButton = Buttons.CreateRibbonButton(Commands.Cmd_ExportProfileView_Text,
                    Commands.Cmd_ExportProfileView_Desc,
                    String.Format(Commands.Cmd_ExportProfileView_Command, productAcronym),
                    Orientation.Vertical,
                    RibbonItemSize.Large,
                    RibbonImageProvider.Get32("Cmd_ExportProfileView_256x256"),
                    RibbonImageProvider.Get16("Cmd_ExportProfileView_256x256"),
                    RibbonImageProvider.Get32("Cmd_ExportProfileView_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_ExportProfileView_Hover_256x256"), helpSource);

            // The six buttons are not added here directly; they are reachable only through the two
            // split buttons built next.
            var profilesDefaultPanel = new RibbonPanelSource { Title = Commands.Panel_Profiles };
            // Groups match, replicate and export in that order. The closed split button uses the
            // same four images as the match button, so it looks like its first item.
            var matchProfilesSplitButton = Buttons.CreateLargeRibbonSplitButton(Commands.Cmd_MatchProfileViews_Text, true, Orientation.Vertical, RibbonImageSize.Large, RibbonImageProvider.Get32("Cmd_ProfileViewMatch_256x256"), RibbonImageProvider.Get16("Cmd_ProfileViewMatch_256x256"), RibbonImageProvider.Get32("Cmd_ProfileViewMatch_Hover_256x256"), RibbonImageProvider.Get16("Cmd_ProfileViewMatch_Hover_256x256"), new Collection<RibbonItem> { matchProfileViewButton, replicateProfileViewButton, exportProfileViewsButton }, helpSource);
            // Add order sets panel order: the match group comes first and the raise/lower group
            // second.
            profilesDefaultPanel.Items.Add(matchProfilesSplitButton);
            // Groups raise/lower, trace and plan line in that order. Its images repeat those of
            // the raise/lower button.
            var raiseLowerProfileViewsSplitButton = Buttons.CreateLargeRibbonSplitButton(Commands.Cmd_CopyRaiseLowerProfile_Text, true, Orientation.Vertical, RibbonImageSize.Large, RibbonImageProvider.Get32("Cmd_ProfileCopyRaise_256x256"), RibbonImageProvider.Get16("Cmd_ProfileCopyRaise_256x256"), RibbonImageProvider.Get32("Cmd_ProfileCopyRaise_Hover_256x256"), RibbonImageProvider.Get16("Cmd_ProfileCopyRaise_Hover_256x256"), new Collection<RibbonItem> { raiseLowerProfileViewButton, traceProfileButton, drawPlanLineProfileButton }, helpSource);
            profilesDefaultPanel.Items.Add(raiseLowerProfileViewsSplitButton);
            return profilesDefaultPanel;
        }

        /// <summary>
        /// Changes and returns the caller's panel instead of making a new one, so calling it twice
        /// on one panel inserts two export buttons. The title is overwritten, and a null
        /// panelSource fails at that assignment.
        /// </summary>
        public static RibbonPanelSource CreateProfilesPanelApp(ResourceManagerContext context, RibbonPanelSource panelSource, string productAcronym, string productName, Uri helpSource)
        {
            RibbonImageProvider.Initialize(context);
            var exportProfileViewsButton = Buttons.CreateRibbonButton(Commands.Cmd_ExportProfileView_Text,
                    Commands.Cmd_ExportProfileView_Desc,
                    String.Format(Commands.Cmd_ExportProfileView_Command, productAcronym),
                    Orientation.Vertical,
                    RibbonItemSize.Large,
                    RibbonImageProvider.Get32("Cmd_ExportProfileView_256x256"),
                    RibbonImageProvider.Get16("Cmd_ExportProfileView_256x256"),
                    RibbonImageProvider.Get32("Cmd_ExportProfileView_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_ExportProfileView_Hover_256x256"), helpSource);
            panelSource.Title = Product.ExportProfileViewToDxf;
            // Index 2 needs at least two existing items. With exactly two, the button becomes
            // last; with five, it becomes third of six and later items shift right by one.
            panelSource.Items.Insert(2, exportProfileViewsButton);
            return panelSource;
        }

        #endregion Methods
    }
}
