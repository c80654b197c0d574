/*
 * Hands out WPF pack URI strings for the command images, one static get-only property per image,
 * each fixed when the type initializes and never reassigned. Every command except CollapseExpand
 * has a base image and a _Hover image with the same Cmd_ stem, where _Hover sits before the
 * _256x256 suffix. The strings are only returned. Loading, caching and choosing between base and
 * hover happen in whatever code reads them, so a bad path shows up there, not here.
 */
namespace CalviVex.Graphics
{
    /// <summary>
    /// All members are static, so values are read through the type, as in Commands.Help, or from
    /// XAML with {x:Static}. The class itself is not static and carries no state, so creating an
    /// instance gains nothing.
    /// </summary>
    public class Commands
    {
        public static string About { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_About_256x256.png";
        /// <summary>
        /// Hover entries insert _Hover between the command name and the size suffix. The _256x256
        /// part is only text in the file name, and nothing here checks the image's pixel size.
        /// </summary>
        public static string About_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_About_Hover_256x256.png";
        public static string BorrowLicense { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_BorrowLicense_256x256.png";
        public static string BorrowLicense_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_BorrowLicense_Hover_256x256.png";
        /// <summary>
        /// CollapseExpand alone points into the MelmevexAppCoreResources assembly and at a 96x96
        /// arrow image, and it has no _Hover partner. It resolves only when that assembly is loaded
        /// in the process.
        /// </summary>
        public static string CollapseExpand { get; }
            = "pack://application:,,,/MelmevexAppCoreResources;component/Resources/ActionButtonIcon_Arrow_Active_96x96.png";
        public static string Help { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_Help_256x256.png";
        public static string Help_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_Help_Hover_256x256.png";
        public static string LoadRibbon { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_LoadRibbon_256x256.png";
        public static string LoadRibbon_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_LoadRibbon_Hover_256x256.png";
        public static string ResetPalette { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ResetPalette_256x256.png";
        public static string ResetPalette_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ResetPalette_Hover_256x256.png";
        public static string Settings { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_Settings_256x256.png";
        public static string Settings_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_Settings_Hover_256x256.png";
        public static string Support { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_Support_256x256.png";
        public static string Support_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_Support_Hover_256x256.png";
        public static string ToggleCommandUpdates { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ToggleCommandUpdates_256x256.png";
        public static string ToggleCommandUpdates_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ToggleCommandUpdates_Hover_256x256.png";
        public static string Updates { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_Updates_256x256.png";
        public static string Updates_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_Updates_Hover_256x256.png";

        /// <summary>
        /// The remaining entries keep the Cmd_&lt;stem&gt;_256x256.png and
        /// Cmd_&lt;stem&gt;_Hover_256x256.png pattern, but the stem does not always match the
        /// property name; the mismatches are noted at each group.
        /// </summary>
        public static string AssociatedStyles { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_AssociatedStyles_256x256.png";
        public static string AssociatedStyles_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_AssociatedStyles_Hover_256x256.png";
        public static string ExtendedStepOffset { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ExtendedStepOffset_256x256.png";
        public static string ExtendedStepOffset_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ExtendedStepOffset_Hover_256x256.png";
        public static string ExtractBorder { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ExtractBorder_256x256.png";
        public static string ExtractBorder_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ExtractBorder_Hover_256x256.png";
        public static string ExtractContours { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ExtractContours_256x256.png";
        public static string ExtractContours_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ExtractContours_Hover_256x256.png";
        public static string GradeSlopeSurface { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_GradeSlopeSurface_256x256.png";
        public static string GradeSlopeSurface_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_GradeSlopeSurface_Hover_256x256.png";
        /// <summary>
        /// ImportExportSurfAnal maps to stem Cmd_IEA, so searching the Resources folder for the
        /// property name finds nothing. If the file is renamed, both strings must change with it or
        /// the image fails to load.
        /// </summary>
        public static string ImportExportSurfAnal { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_IEA_256x256.png";
        public static string ImportExportSurfAnal_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_IEA_Hover_256x256.png";

        /// <summary>
        /// ImportExportSurfAnalInvert maps to stem Cmd_IEAInvertAnlFile, and its hover entry to
        /// Cmd_IEAInvertAnlFile_Hover.
        /// </summary>
        public static string ImportExportSurfAnalInvert { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_IEAInvertAnlFile_256x256.png";
        public static string ImportExportSurfAnalInvert_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_IEAInvertAnlFile_Hover_256x256.png";

        /// <summary>
        /// The Iesa prefix is not part of the file names: IesaEContour, IesaEDirection,
        /// IesaEElevation, IesaESlopeArrows and IesaESlopes use stems Cmd_EContour, Cmd_EDirection,
        /// Cmd_EElevation, Cmd_ESlopeArrows and Cmd_ESlopes.
        /// </summary>
        public static string IesaEContour { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_EContour_256x256.png";
        public static string IesaEContour_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_EContour_Hover_256x256.png";
        public static string IesaEDirection { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_EDirection_256x256.png";
        public static string IesaEDirection_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_EDirection_Hover_256x256.png";
        public static string IesaEElevation { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_EElevation_256x256.png";
        public static string IesaEElevation_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_EElevation_Hover_256x256.png";
        public static string IesaESlopeArrows { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ESlopeArrows_256x256.png";
        public static string IesaESlopeArrows_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ESlopeArrows_Hover_256x256.png";
        public static string IesaESlopes { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ESlopes_256x256.png";
        public static string IesaESlopes_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ESlopes_Hover_256x256.png";

        public static string IesaIContour { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_IContour_256x256.png";
        public static string IesaIContour_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_IContour_Hover_256x256.png";
        public static string IesaIDirection { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_IDirection_256x256.png";
        public static string IesaIDirection_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_IDirection_Hover_256x256.png";
        public static string IesaIElevation { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_IElevation_256x256.png";
        public static string IesaIElevation_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_IElevation_Hover_256x256.png";
        public static string IesaISlopeArrows { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ISlopeArrows_256x256.png";
        public static string IesaISlopeArrows_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ISlopeArrows_Hover_256x256.png";
        public static string IesaISlopes { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ISlopes_256x256.png";
        public static string IesaISlopes_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ISlopes_Hover_256x256.png";

        /// <summary>
        /// ImportExportSurfLabel maps to stem Cmd_IELabel. Its hover partner is the property named
        /// ImportExportSurfLable_Hover just below.
        /// </summary>
        public static string ImportExportSurfLabel { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_IELabel_256x256.png";
        public static string ImportExportSurfLable_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_IELabel_Hover_256x256.png";

        public static string IeslELabel { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ELabel_256x256.png";
        public static string IeslELabel_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ELabel_Hover_256x256.png";
        public static string IeslILabel { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ILabel_256x256.png";
        public static string IeslILabel_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ILabel_Hover_256x256.png";

        /// <summary>
        /// The four Profile entries and TraceProfile below use stems identical to their property
        /// names, e.g. ProfileViewMatch is Cmd_ProfileViewMatch.
        /// </summary>
        public static string ProfileCopyRaise { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ProfileCopyRaise_256x256.png";
        public static string ProfileCopyRaise_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ProfileCopyRaise_Hover_256x256.png";
        public static string ProfilePlanView { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ProfilePlanView_256x256.png";
        public static string ProfilePlanView_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ProfilePlanView_Hover_256x256.png";
        public static string ProfileViewMatch { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ProfileViewMatch_256x256.png";
        public static string ProfileViewMatch_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ProfileViewMatch_Hover_256x256.png";
        public static string ProfileViewReplicate { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ProfileViewReplicate_256x256.png";
        public static string ProfileViewReplicate_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_ProfileViewReplicate_Hover_256x256.png";

        public static string TraceProfile { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_TraceProfile_256x256.png";
        public static string TraceProfile_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_TraceProfile_Hover_256x256.png";

        /// <summary>
        /// SetUserContours, SurfaceToggle and SurfaceVolumes likewise match their stems one to one,
        /// each with a hover pair.
        /// </summary>
        public static string SetUserContours { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_SetUserContours_256x256.png";
        public static string SetUserContours_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_SetUserContours_Hover_256x256.png";
        public static string SurfaceToggle { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_SurfaceToggle_256x256.png";
        public static string SurfaceToggle_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_SurfaceToggle_Hover_256x256.png";
        public static string SurfaceVolumes { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_SurfaceVolumes_256x256.png";
        public static string SurfaceVolumes_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_SurfaceVolumes_Hover_256x256.png";

        /// <summary>
        /// SurfaceStats maps to the different stem Cmd_SurfStatistics, for both the base and the
        /// hover file.
        /// </summary>
        public static string SurfaceStats { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_SurfStatistics_256x256.png";
        public static string SurfaceStats_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Cmd_SurfStatistics_Hover_256x256.png";
    }
}
