/*
 * Builds ribbon content for surface-analysis commands in two ways, both driven by a resource
 * context, a product acronym and a help URI. Each method first initializes the static
 * RibbonImageProvider from the context. It then creates buttons whose labels, descriptions and
 * command templates come from the Commands resources and whose icons come from paired normal and
 * hover image keys. Thirteen of those buttons (six export, six import and one invert) are grouped
 * under one large split button. CreateAnalysisPanelFullSuite puts that split button between two
 * stand-alone buttons in a new panel, while CreateAnalysisPanelApp inserts it, inside a row, into
 * a panel the caller supplies.
 */
using Autodesk.Windows;
using CalviVex.Localization;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using System;
using System.Windows.Controls;

namespace PelveTor.Panels
{
    /// <summary>
    /// Holds only static factory methods and no fields; the only shared state they touch is the
    /// static RibbonImageProvider, which each method initializes from its context before any image
    /// lookup. Every button takes four images from one key pair: for the export contour entry,
    /// Get32 and Get16 both read Cmd_EContour_256x256, and Get32 and Get16 both read
    /// Cmd_EContour_Hover_256x256, the hover key being the base key with _Hover before the size
    /// suffix. The thirteen split-button entries are written out separately in both methods with
    /// the same resources, orientations and keys, so a change to one entry must be made in both
    /// places to keep the two panels alike.
    /// </summary>
    public class AnalysisPanel
    {
        /// <summary>
        /// Returns a new panel titled with the Panel_Analysis resource, holding three top-level
        /// items: the Set User Contours button, the import/export split button and the Stage
        /// Storage By Volume button. Each of the thirteen split-button commands is built by
        /// string.Format with productAcronym as argument 0, so a template X{0} with acronym AB
        /// yields XAB. A null acronym formats as an empty string, and a template that refers to any
        /// index above 0 throws FormatException while the buttons are still being built. Every
        /// button receives helpSource and RibbonItemSize.Large.
        /// </summary>
        public static RibbonPanelSource CreateAnalysisPanelFullSuite(
           ResourceManagerContext context, string productAcronym,
           Uri helpSource)
        {
            //Initialize Ribbon Image Provider
            RibbonImageProvider.Initialize(context);

            //Contour Export Analysis Button (Vertical)
            RibbonButton exportContour = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExportSurfaceContourAnalysis_Text,
                Commands.Cmd_ExportSurfaceContourAnalysis_Desc,
                string.Format(Commands.Cmd_ExportSurfaceContourAnalysis_Command, productAcronym),
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_EContour_256x256"),
                RibbonImageProvider.Get16("Cmd_EContour_256x256"),
                RibbonImageProvider.Get32("Cmd_EContour_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_EContour_Hover_256x256"),
                helpSource);

            //Direction Export Analysis Button (Vertical)
            RibbonButton exportDirection = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExportSurfaceDirectionalAnalysis_Text,
                Commands.Cmd_ExportSurfaceDirectionalAnalysis_Desc,
                string.Format(Commands.Cmd_ExportSurfaceDirectionalAnalysis_Command, productAcronym),
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_EDirection_256x256"),
                RibbonImageProvider.Get16("Cmd_EDirection_256x256"),
                RibbonImageProvider.Get32("Cmd_EDirection_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_EDirection_Hover_256x256"),
                helpSource);

            //Elevation Export Analysis Button
            RibbonButton exportElevation = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExportSurfaceElevationAnalysis_Text,
                Commands.Cmd_ExportSurfaceElevationAnalysis_Desc,
                string.Format(Commands.Cmd_ExportSurfaceElevationAnalysis_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_EElevation_256x256"),
                RibbonImageProvider.Get16("Cmd_EElevation_256x256"),
                RibbonImageProvider.Get32("Cmd_EElevation_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_EElevation_Hover_256x256"),
                helpSource);

            //Slope % Export Analysis Button
            RibbonButton exportSlopePercent = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExportSurfaceSlopeAnalaysis_Text,
                Commands.Cmd_ExportSurfaceSlopeAnalaysis_Desc,
                string.Format(Commands.Cmd_ExportSurfaceSlopeAnalaysis_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ESlopes_256x256"),
                RibbonImageProvider.Get16("Cmd_ESlopes_256x256"),
                RibbonImageProvider.Get32("Cmd_ESlopes_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ESlopes_Hover_256x256"),
                helpSource);

            //Slope Arrow Direction Export Analysis Button
            RibbonButton exportSlopeArrowDirection = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExportSurfaceSlopeArrowAnalysis_Text,
                Commands.Cmd_ExportSurfaceSlopeArrowAnalysis_Desc,
                string.Format(Commands.Cmd_ExportSurfaceSlopeArrowAnalysis_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ESlopeArrows_256x256"),
                RibbonImageProvider.Get16("Cmd_ESlopeArrows_256x256"),
                RibbonImageProvider.Get32("Cmd_ESlopeArrows_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ESlopeArrows_Hover_256x256"),
                helpSource);

            //User Contours Export Analysis Button
            RibbonButton exportUserContours = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExportUserContoursAnalysis_Name,
                Commands.Cmd_ExportUserContoursAnalysis_Desc,
                string.Format(Commands.Cmd_ExportUserContoursAnalysis_Command, productAcronym),
                 Orientation.Horizontal, RibbonItemSize.Large,
               RibbonImageProvider.Get32("Cmd_EUserContours_256x256"),
                RibbonImageProvider.Get16("Cmd_EUserContours_256x256"),
                RibbonImageProvider.Get32("Cmd_EUserContours_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_EUserContours_Hover_256x256"),
                helpSource);

            //Contour Import Analysis Button (Vertical)
            RibbonButton importContour = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ImportSurfaceContourAnalysis_Text,
                Commands.Cmd_ImportSurfaceContourAnalysis_Desc,
                string.Format(Commands.Cmd_ImportSurfaceContourAnalysis_Command, productAcronym),
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_IContour_256x256"),
                RibbonImageProvider.Get16("Cmd_IContour_256x256"),
                RibbonImageProvider.Get32("Cmd_IContour_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_IContour_Hover_256x256"),
                helpSource);

            //Direction Import Analysis Button (Vertical)
            RibbonButton importDirection = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ImportSurfaceDirectionalAnalysis_Text,
                Commands.Cmd_ImportSurfaceDirectionalAnalysis_Desc,
                string.Format(Commands.Cmd_ImportSurfaceDirectionalAnalysis_Command, productAcronym),
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_IDirection_256x256"),
                RibbonImageProvider.Get16("Cmd_IDirection_256x256"),
                RibbonImageProvider.Get32("Cmd_IDirection_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_IDirection_Hover_256x256"),
                helpSource);

            //Elevation Import Analysis Button (Column)
            RibbonButton importElevation = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ImportSurfaceElevationAnalysis_Text,
                Commands.Cmd_ImportSurfaceElevationAnalysis_Desc,
                string.Format(Commands.Cmd_ImportSurfaceElevationAnalysis_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_IElevation_256x256"),
                RibbonImageProvider.Get16("Cmd_IElevation_256x256"),
                RibbonImageProvider.Get32("Cmd_IElevation_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_IElevation_Hover_256x256"),
                helpSource);

            //Slope % Import Analysis Button (Column)
            RibbonButton importSlopePercent = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ImportSurfaceSlopeAnalaysis_Text,
                Commands.Cmd_ImportSurfaceSlopeAnalaysis_Desc,
                string.Format(Commands.Cmd_ImportSurfaceSlopeAnalaysis_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                 RibbonImageProvider.Get32("Cmd_ISlopes_256x256"),
                RibbonImageProvider.Get16("Cmd_ISlopes_256x256"),
                RibbonImageProvider.Get32("Cmd_ISlopes_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ISlopes_Hover_256x256"),
                helpSource);

            //Slope Arrow Direction Import Analysis Button (Column)
            RibbonButton importSlopeArrowDirection = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ImportSurfaceSlopeArrowAnalysis_Text,
                Commands.Cmd_ImportSurfaceSlopeArrowAnalysis_Desc,
                string.Format(Commands.Cmd_ImportSurfaceSlopeArrowAnalysis_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ISlopeArrows_256x256"),
                RibbonImageProvider.Get16("Cmd_ISlopeArrows_256x256"),
                RibbonImageProvider.Get32("Cmd_ISlopeArrows_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ISlopeArrows_Hover_256x256"),
                helpSource);

            //User Contours Import Analysis Button
            RibbonButton importUserContours = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ImportUserContoursAnalysis_Text,
                Commands.Cmd_ImportUserContoursAnalysis_Desc,
                string.Format(Commands.Cmd_ImportUserContoursAnalysis_Command, productAcronym),
                 Orientation.Horizontal, RibbonItemSize.Large,
               RibbonImageProvider.Get32("Cmd_IUserContours_256x256"),
                RibbonImageProvider.Get16("Cmd_IUserContours_256x256"),
                RibbonImageProvider.Get32("Cmd_IUserContours_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_IUserContours_Hover_256x256"),
                helpSource);

            //Invert EA File Button 
            RibbonButton invertEAVertCommand = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
               Commands.Cmd_InvertAnalysis_Text,
                Commands.Cmd_InvertAnalysis_Desc,
                 string.Format(Commands.Cmd_InvertAnalysis_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_IEAInvertAnlFile_256x256"),
                RibbonImageProvider.Get16("Cmd_IEAInvertAnlFile_256x256"),
                RibbonImageProvider.Get32("Cmd_IEAInvertAnlFile_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_IEAInvertAnlFile_Hover_256x256"),
                helpSource);

            //Set User Contours Vertical Button
            RibbonButton setUserContours = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
               Commands.Cmd_SetUserContours_Text, Commands.Cmd_SetUserContours_Desc, Commands.Cmd_SetUserContours_Command,
               Orientation.Vertical, RibbonItemSize.Large,
               RibbonImageProvider.Get32("Cmd_SetUserContours_256x256"),
               RibbonImageProvider.Get16("Cmd_SetUserContours_256x256"),
               RibbonImageProvider.Get32("Cmd_SetUserContours_Hover_256x256"),
               RibbonImageProvider.Get16("Cmd_SetUserContours_Hover_256x256"),
               helpSource);

            //Stage Storage By Volume Vertical Button
            RibbonButton stageStorageByVolume = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
               Commands.Cmd_StageStorageByVolume_Text, Commands.Cmd_StageStorageByVolume_Desc, Commands.Cmd_StageStorageByVolume_Command,
               Orientation.Vertical, RibbonItemSize.Large,
               RibbonImageProvider.Get32("Cmd_StageStorage_256x256"),
               RibbonImageProvider.Get16("Cmd_StageStorage_256x256"),
               RibbonImageProvider.Get32("Cmd_StageStorage_Hover_256x256"),
               RibbonImageProvider.Get16("Cmd_StageStorage_Hover_256x256"),
               helpSource);

            // Split Analysis Panel Item
            RibbonSplitButton analysisPulldownSplitButton = Buttons.CreateLargeRibbonSplitButton(Commands.Cmd_ImportExportSurfAnal_Text,
                false, Orientation.Vertical, RibbonImageSize.Large,
                RibbonImageProvider.Get32("AppLogo_IESA_256x256"),
                RibbonImageProvider.Get16("AppLogo_IESA_256x256"),
                RibbonImageProvider.Get32("AppLogo_IESA_Hover_256x256"),
                RibbonImageProvider.Get16("AppLogo_IESA_Hover_256x256"),
                new System.Collections.ObjectModel.Collection<RibbonItem>
                {exportContour, exportDirection, exportElevation, exportSlopePercent,
                 exportSlopeArrowDirection, exportUserContours,
                 importContour, importDirection, importElevation, importSlopePercent,
                 importSlopeArrowDirection, importUserContours, invertEAVertCommand},
                helpSource);

            // Create the analysis panel
            RibbonPanelSource analysisSource = new RibbonPanelSource { Title = Commands.Panel_Analysis };
            // Items are added in display order, so the Set User Contours button comes first, the
            // split button second and Stage Storage last; reordering these three calls reorders
            // the panel. setUserContours takes its command resource unformatted, so productAcronym
            // never reaches it. Inside the split button, the four contour and direction entries
            // (export and import) were created with Orientation.Vertical and the other nine with
            // Orientation.Horizontal.
            analysisSource.Items.Add(setUserContours);
            // The split button carries its thirteen entries in the collection order given to
            // CreateLargeRibbonSplitButton. The exports come first (contour, direction, elevation,
            // slope percent, slope arrow, user contours), then the matching imports in the same
            // sequence, then invert. This single item stands for all thirteen commands, which is
            // why the panel adds three items rather than fifteen.
            analysisSource.Items.Add(analysisPulldownSplitButton);
            // Added last, so the stage-storage button ends the panel. Like setUserContours, its
            // command resource is passed as-is rather than through string.Format, so any
            // placeholder text in it stays literal in the command string.
            analysisSource.Items.Add(stageStorageByVolume);
            // The panel and all fifteen buttons are created fresh on each call, so two calls give
            // two independent panels that share no items. This method does not attach the panel to
            // any tab.
            return analysisSource;
        }

        /// <summary>
        /// Adds the import/export split button to an existing panel instead of building a new one,
        /// and leaves out the Set User Contours and Stage Storage buttons that the full-suite
        /// method adds. The thirteen entries and the split button use the same resources,
        /// orientations and image keys as in CreateAnalysisPanelFullSuite, with productAcronym
        /// formatted into each command template. panelSource is modified in place: its title is
        /// replaced, a row is inserted and the same instance is returned. panelSource is not
        /// checked up front, so a null value throws NullReferenceException only at the title
        /// assignment, after every button has been created.
        /// </summary>
        public static RibbonPanelSource CreateAnalysisPanelApp(
           ResourceManagerContext context,RibbonPanelSource panelSource,
           string productAcronym, Uri helpSource)
        {
            //Initialize Ribbon Image Provider
            RibbonImageProvider.Initialize(context);

            //Contour Export Analysis Button (Vertical)
            RibbonButton exportContour = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExportSurfaceContourAnalysis_Text, 
                Commands.Cmd_ExportSurfaceContourAnalysis_Desc,
                string.Format(Commands.Cmd_ExportSurfaceContourAnalysis_Command,productAcronym),
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_EContour_256x256"), 
                RibbonImageProvider.Get16("Cmd_EContour_256x256"),
                RibbonImageProvider.Get32("Cmd_EContour_Hover_256x256"),  
                RibbonImageProvider.Get16("Cmd_EContour_Hover_256x256"),
                helpSource);

            //Direction Export Analysis Button (Vertical)
            RibbonButton exportDirection = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExportSurfaceDirectionalAnalysis_Text,
                Commands.Cmd_ExportSurfaceDirectionalAnalysis_Desc,
                string.Format(Commands.Cmd_ExportSurfaceDirectionalAnalysis_Command, productAcronym),
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_EDirection_256x256"), 
                RibbonImageProvider.Get16("Cmd_EDirection_256x256"),
                RibbonImageProvider.Get32("Cmd_EDirection_Hover_256x256"), 
                RibbonImageProvider.Get16("Cmd_EDirection_Hover_256x256"),
                helpSource);

            //Elevation Export Analysis Button
            RibbonButton exportElevation = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(Commands.Cmd_ExportSurfaceElevationAnalysis_Text,
                Commands.Cmd_ExportSurfaceElevationAnalysis_Desc, 
                string.Format(Commands.Cmd_ExportSurfaceElevationAnalysis_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_EElevation_256x256"),
                RibbonImageProvider.Get16("Cmd_EElevation_256x256"),
                RibbonImageProvider.Get32("Cmd_EElevation_Hover_256x256"), 
                RibbonImageProvider.Get16("Cmd_EElevation_Hover_256x256"),
                helpSource);

            //Slope % Export Analysis Button
            RibbonButton exportSlopePercent = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(Commands.Cmd_ExportSurfaceSlopeAnalaysis_Text,
                Commands.Cmd_ExportSurfaceSlopeAnalaysis_Desc, 
                string.Format(Commands.Cmd_ExportSurfaceSlopeAnalaysis_Command,productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ESlopes_256x256"),
                RibbonImageProvider.Get16("Cmd_ESlopes_256x256"),
                RibbonImageProvider.Get32("Cmd_ESlopes_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ESlopes_Hover_256x256"),
                helpSource);

            //Slope Arrow Direction Export Analysis Button
            RibbonButton exportSlopeArrowDirection = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExportSurfaceSlopeArrowAnalysis_Text,
                Commands.Cmd_ExportSurfaceSlopeArrowAnalysis_Desc,
                string.Format(Commands.Cmd_ExportSurfaceSlopeArrowAnalysis_Command,productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large, 
                RibbonImageProvider.Get32("Cmd_ESlopeArrows_256x256"),
                RibbonImageProvider.Get16("Cmd_ESlopeArrows_256x256"),
                RibbonImageProvider.Get32("Cmd_ESlopeArrows_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ESlopeArrows_Hover_256x256"), 
                helpSource);

            //User Contours Export Analysis Button
            RibbonButton exportUserContours = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ExportUserContoursAnalysis_Name,
                Commands.Cmd_ExportUserContoursAnalysis_Desc,
                string.Format(Commands.Cmd_ExportUserContoursAnalysis_Command, productAcronym), 
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_EUserContours_256x256"),
                RibbonImageProvider.Get16("Cmd_EUserContours_256x256"),
                RibbonImageProvider.Get32("Cmd_EUserContours_Hover_256x256"), 
                RibbonImageProvider.Get16("Cmd_EUserContours_Hover_256x256"),
                helpSource);

            //Contour Import Analysis Button (Vertical)
            RibbonButton importContour = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ImportSurfaceContourAnalysis_Text,
                Commands.Cmd_ImportSurfaceContourAnalysis_Desc,
                string.Format(Commands.Cmd_ImportSurfaceContourAnalysis_Command, productAcronym), 
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_IContour_256x256"), 
                RibbonImageProvider.Get16("Cmd_IContour_256x256"),
                RibbonImageProvider.Get32("Cmd_IContour_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_IContour_Hover_256x256"), 
                helpSource);

            //Direction Import Analysis Button (Vertical)
            RibbonButton importDirection = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ImportSurfaceDirectionalAnalysis_Text,
                Commands.Cmd_ImportSurfaceDirectionalAnalysis_Desc,
                string.Format(Commands.Cmd_ImportSurfaceDirectionalAnalysis_Command, productAcronym),
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_IDirection_256x256"),
                RibbonImageProvider.Get16("Cmd_IDirection_256x256"),
                RibbonImageProvider.Get32("Cmd_IDirection_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_IDirection_Hover_256x256"), 
                helpSource);

            //Elevation Import Analysis Button (Column)
            RibbonButton importElevation = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ImportSurfaceElevationAnalysis_Text,
                Commands.Cmd_ImportSurfaceElevationAnalysis_Desc,
                string.Format(Commands.Cmd_ImportSurfaceElevationAnalysis_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large, 
                RibbonImageProvider.Get32("Cmd_IElevation_256x256"), 
                RibbonImageProvider.Get16("Cmd_IElevation_256x256"),
                RibbonImageProvider.Get32("Cmd_IElevation_Hover_256x256"), 
                RibbonImageProvider.Get16("Cmd_IElevation_Hover_256x256"),
                helpSource);

            //Slope % Import Analysis Button (Column)
            RibbonButton importSlopePercent = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ImportSurfaceSlopeAnalaysis_Text,
                Commands.Cmd_ImportSurfaceSlopeAnalaysis_Desc,
                string.Format(Commands.Cmd_ImportSurfaceSlopeAnalaysis_Command,productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ISlopes_256x256"),
                RibbonImageProvider.Get16("Cmd_ISlopes_256x256"),
                RibbonImageProvider.Get32("Cmd_ISlopes_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ISlopes_Hover_256x256"),
                helpSource);

            //Slope Arrow Direction Import Analysis Button (Column)
            RibbonButton importSlopeArrowDirection = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ImportSurfaceSlopeArrowAnalysis_Text,
                Commands.Cmd_ImportSurfaceSlopeArrowAnalysis_Desc,
                string.Format(Commands.Cmd_ImportSurfaceSlopeArrowAnalysis_Command,productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ISlopeArrows_256x256"),
                RibbonImageProvider.Get16("Cmd_ISlopeArrows_256x256"), 
                RibbonImageProvider.Get32("Cmd_ISlopeArrows_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ISlopeArrows_Hover_256x256"), 
                helpSource);

            //User Contours Import Analysis Button
            RibbonButton importUserContours = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
                Commands.Cmd_ImportUserContoursAnalysis_Text,
                Commands.Cmd_ImportUserContoursAnalysis_Desc,
                string.Format(Commands.Cmd_ImportUserContoursAnalysis_Command, productAcronym), 
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_IUserContours_256x256"),
                RibbonImageProvider.Get16("Cmd_IUserContours_256x256"),
                RibbonImageProvider.Get32("Cmd_IUserContours_Hover_256x256"), 
                RibbonImageProvider.Get16("Cmd_IUserContours_Hover_256x256"),
                helpSource);

            //Invert EA File Button 
            RibbonButton invertEAVertCommand = LanvoNo.RibbonHelpers.Buttons.CreateRibbonButton(
               Commands.Cmd_InvertAnalysis_Text,
                Commands.Cmd_InvertAnalysis_Desc,
                string.Format(Commands.Cmd_InvertAnalysis_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_IEAInvertAnlFile_256x256"),
                RibbonImageProvider.Get16("Cmd_IEAInvertAnlFile_256x256"),
                RibbonImageProvider.Get32("Cmd_IEAInvertAnlFile_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_IEAInvertAnlFile_Hover_256x256"),
                helpSource);

            // Split Analysis Panel Item
            RibbonSplitButton IESASplitButton = Buttons.CreateLargeRibbonSplitButton(Commands.Cmd_ImportExportSurfAnal_Text,
                false, Orientation.Vertical, RibbonImageSize.Large,
                RibbonImageProvider.Get32("AppLogo_IESA_256x256"),
                RibbonImageProvider.Get16("AppLogo_IESA_256x256"),
                RibbonImageProvider.Get32("AppLogo_IESA_Hover_256x256"),
                RibbonImageProvider.Get16("AppLogo_IESA_Hover_256x256"),
                new System.Collections.ObjectModel.Collection<RibbonItem>
                {exportContour, exportDirection, exportElevation, exportSlopePercent,
                 exportSlopeArrowDirection, exportUserContours,
                 importContour, importDirection, importElevation, importSlopePercent,
                 importSlopeArrowDirection, importUserContours, invertEAVertCommand},
                helpSource);

            //Create Panel Row For IESA Split Button
            RibbonRowPanel ribbonRowPanel = new RibbonRowPanel();
            // The split button is wrapped in a RibbonRowPanel rather than added directly, so the
            // panel receives one row item, and that row holds the split button alone. As in the
            // full-suite panel, the split button was created with Orientation.Vertical and large
            // images.
            ribbonRowPanel.Items.Add(IESASplitButton);
            // Overwrites whatever title the caller gave panelSource with the
            // Product.ImportExportSurfaceAnalysis resource, not the Panel_Analysis title used by
            // the full-suite method. This is also the first use of panelSource in the method.
            panelSource.Title = Product.ImportExportSurfaceAnalysis;
            // Inserting at index 1 places the row directly after the panel's current first item
            // and shifts later items down one place. With items A and B the result is A, row, B;
            // with only A it is A, row. An empty Items collection has no position 1, so the
            // caller's panel must already hold at least one item.
            panelSource.Items.Insert(1, ribbonRowPanel);
            // Returns the same object that was passed in, now carrying the new title and row, so
            // the caller's reference and the return value point to one panel. Each call inserts
            // another row, so calling this twice on one panel adds two split buttons.
            return panelSource;
        }
    }
}
