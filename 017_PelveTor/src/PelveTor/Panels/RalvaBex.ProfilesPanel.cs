/*
 * Builds AutoCAD ribbon content for the profile commands in two forms. The full-suite method
 * creates six command buttons and folds them into two large split buttons of three commands each,
 * on a new panel titled from the localized Commands resources. The app method takes an existing
 * panel instead, retitles it and inserts a single export button into it. Both methods initialize
 * the shared RibbonImageProvider with the caller's resource context before any normal or hover
 * image is looked up, and both pass the same help Uri to every item they create.
 */
using System.Windows.Controls;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using CalviVex.Localization;
using CalviVex.Modules;
using Autodesk.Windows;
using System;

namespace PelveTor.Panels
{
    /// <summary>
    /// Holds only static factory methods and no state, so each call builds new ribbon objects.
    /// </summary>
    public class ProfilesPanel
    {
        #region Full Suite Methods

        /// <summary>
        /// Returns a new panel with two split buttons. The first holds match, replicate and export;
        /// the second holds copy/raise/lower, trace and draw-plan-line. productAcronym is formatted
        /// into all six command strings, but productName goes only into the descriptions of the
        /// first three buttons, and the other three descriptions are used as they stand.
        /// </summary>
        public static RibbonPanelSource CreateProfilesPanelFullSuite(ResourceManagerContext context, string productAcronym, string productName, Uri helpSource)
        {
            // The provider is initialized with the given context ahead of every Get32 and Get16
            // lookup in this method, so all the image names below are resolved through it.
            RibbonImageProvider.Initialize(context);

            // MatchProfileViews
            RibbonButton matchProfileViewsButton = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_MatchProfileViews_Text,
                string.Format(Commands.Cmd_MatchProfileViews_Desc, productName),
                string.Format(Commands.Cmd_MatchProfileViews_Command, productAcronym),
                Orientation.Vertical,
                RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ProfileViewMatch_256x256"),
                RibbonImageProvider.Get16("Cmd_ProfileViewMatch_256x256"),
                RibbonImageProvider.Get32("Cmd_ProfileViewMatch_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ProfileViewMatch_Hover_256x256"),
                helpSource
            );

            // ReplicateProfileViews
            RibbonButton replicateProfileViewsButton = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ReplicateProfileViews_Text,
                string.Format(Commands.Cmd_ReplicateProfileViews_Desc, productName),
                string.Format(Commands.Cmd_ReplicateProfileViews_Command, productAcronym),
                Orientation.Vertical,
                RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ProfileViewReplicate_256x256"),
                RibbonImageProvider.Get16("Cmd_ProfileViewReplicate_256x256"),
                RibbonImageProvider.Get32("Cmd_ProfileViewReplicate_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ProfileViewReplicate_Hover_256x256"),
                helpSource
            );

            // CopyRaiseLowerProfile
            RibbonButton copyRaiseLowerProfileButton = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_CopyRaiseLowerProfile_Text,
                string.Format(Commands.Cmd_CopyRaiseLowerProfile_Desc, productName),
                string.Format(Commands.Cmd_CopyRaiseLowerProfile_Command, productAcronym),
                Orientation.Vertical,
                RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ProfileCopyRaise_256x256"),
                RibbonImageProvider.Get16("Cmd_ProfileCopyRaise_256x256"),
                RibbonImageProvider.Get32("Cmd_ProfileCopyRaise_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ProfileCopyRaise_Hover_256x256"),
                helpSource
            );

            // TraceProfile
            RibbonButton traceProfileButton = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_TraceProfile_Text,
                Commands.Cmd_TraceProfile_Desc,
                string.Format(Commands.Cmd_TraceProfile_Command, productAcronym),
                Orientation.Vertical,
                RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_TraceProfile_256x256"),
                RibbonImageProvider.Get16("Cmd_TraceProfile_256x256"),
                RibbonImageProvider.Get32("Cmd_TraceProfile_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_TraceProfile_Hover_256x256"),
                helpSource
            );

            // DrawPlan Line in Profile
            RibbonButton drawPlanLineInProfileButton = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_DrawPlanLineProfile_Text,
                Commands.Cmd_DrawPlanLineProfile_Desc,
                string.Format(Commands.Cmd_DrawPlanLineProfile_Command, productAcronym),
                Orientation.Vertical,
                RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ProfilePlanView_256x256"),
                RibbonImageProvider.Get16("Cmd_ProfilePlanView_256x256"),
                RibbonImageProvider.Get32("Cmd_ProfilePlanView_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ProfilePlanView_Hover_256x256"),
                helpSource
            );

            // Export Profile View
            RibbonButton exportProfileViewButton = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExportProfileView_Text,
                Commands.Cmd_ExportProfileView_Desc,
                string.Format(Commands.Cmd_ExportProfileView_Command, productAcronym),
                Orientation.Vertical,
                RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ExportProfileView_256x256"),
                RibbonImageProvider.Get16("Cmd_ExportProfileView_256x256"),
                RibbonImageProvider.Get32("Cmd_ExportProfileView_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ExportProfileView_Hover_256x256"),
                helpSource
            );

            // The panel title comes from the Commands resources, while the app method takes its
            // title from Product.
            RibbonPanelSource profilesPanelSource = new RibbonPanelSource()
            {
                Title = Commands.Panel_Profiles,
            };

            // The split button reuses the match button's caption and its normal and hover images,
            // so it looks like its first entry. The order of the collection sets the order of the
            // drop-down entries.
            RibbonSplitButton matchProfileSplitButton = LanvoNo.RibbonHelpers.Buttons.CreateLargeRibbonSplitButton(
                Commands.Cmd_MatchProfileViews_Text,
                true,
                Orientation.Vertical,
                RibbonImageSize.Large,
                RibbonImageProvider.Get32("Cmd_ProfileViewMatch_256x256"),
                RibbonImageProvider.Get16("Cmd_ProfileViewMatch_256x256"),
                RibbonImageProvider.Get32("Cmd_ProfileViewMatch_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ProfileViewMatch_Hover_256x256"),
                new System.Collections.ObjectModel.Collection<RibbonItem>()
                {
                    matchProfileViewsButton,
                    replicateProfileViewsButton,
                    exportProfileViewButton
                },
                helpSource
            );
            // Items are added in order, so the match group comes before the copy group on the
            // panel.
            profilesPanelSource.Items.Add(matchProfileSplitButton);

            // Built the same way: it uses the copy/raise/lower button's caption and images, and
            // trace and draw-plan-line follow in that order.
            RibbonSplitButton copyRaiseLowerProfileSplitButton = LanvoNo.RibbonHelpers.Buttons.CreateLargeRibbonSplitButton(
                Commands.Cmd_CopyRaiseLowerProfile_Text,
                true,
                Orientation.Vertical,
                RibbonImageSize.Large,
                RibbonImageProvider.Get32("Cmd_ProfileCopyRaise_256x256"),
                RibbonImageProvider.Get16("Cmd_ProfileCopyRaise_256x256"),
                RibbonImageProvider.Get32("Cmd_ProfileCopyRaise_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ProfileCopyRaise_Hover_256x256"),
                new System.Collections.ObjectModel.Collection<RibbonItem>()
                {
                    copyRaiseLowerProfileButton,
                    traceProfileButton,
                    drawPlanLineInProfileButton
                },
                helpSource
            );
            profilesPanelSource.Items.Add(copyRaiseLowerProfileSplitButton);

            return profilesPanelSource;
        }

        #endregion

        #region App Panel Methods

        /// <summary>
        /// Changes and returns the same panel object that was passed in rather than building a new
        /// one, so after the call the caller's panel already has the new title and the export
        /// button.
        /// </summary>
        public static RibbonPanelSource CreateProfilesPanelApp(ResourceManagerContext context, RibbonPanelSource panelSource, string productAcronym, string productName, Uri helpSource)
        {
            // Same initialization step as in the full-suite method, and the export button below is
            // built the same way there.
            RibbonImageProvider.Initialize(context);

            // Export Profile View
            RibbonButton exportProfileViewButton = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExportProfileView_Text,
                Commands.Cmd_ExportProfileView_Desc,
                string.Format(Commands.Cmd_ExportProfileView_Command, productAcronym),
                Orientation.Vertical,
                RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ExportProfileView_256x256"),
                RibbonImageProvider.Get16("Cmd_ExportProfileView_256x256"),
                RibbonImageProvider.Get32("Cmd_ExportProfileView_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ExportProfileView_Hover_256x256"),
                helpSource
            );

            // Overwrites whatever title the panel had with the Product resource text.
            panelSource.Title = Product.ExportProfileViewToDxf;

            // Index 2 makes the button the third item. A panel holding A, B, C becomes A, B,
            // export, C, and a panel holding exactly A, B gets the button appended at the end. The
            // panel needs at least two items for this position to exist.
            panelSource.Items.Insert(2, exportProfileViewButton);

            return panelSource;
        }

        #endregion
    }
}
