/*
 * Hands out WPF pack URI strings for the icons, one static get-only property per image, each set
 * once at type initialization. Most icons come as a base image and a _Hover image sharing an Icon_
 * stem. Decimal, Global, NonGlobal and Percentage have only a base image, while _True and _False
 * have only hover images and live in another assembly. As in Commands, nothing here loads the
 * files, so a wrong path is found only by the code that resolves it.
 */
namespace CalviVex.Graphics
{
    /// <summary>
    /// Members are static and read through the type, as in Icons.Surface; the class holds no state
    /// of its own.
    /// </summary>
    public class Icons
    {
        /// <summary>
        /// _True and _False point at 96x96 check and X images in the MELMEVEX_AppCoreResources
        /// assembly, using those files' _Hover names. That assembly segment is spelled differently
        /// from the MelmevexAppCoreResources segment in Commands.CollapseExpand. Each string
        /// resolves only if an assembly with the short name it spells is loaded.
        /// </summary>
        public static string _True { get; }
            = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/ActionButtonIcon_Check_Hover_96x96.png";
        public static string _False { get; }
            = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/ActionButtonIcon_X_Hover_96x96.png";

        /// <summary>
        /// Alignment has four entries. A base and hover pair uses stem Icon_Alignment, and a _Style
        /// base and hover pair uses Icon_Alignment_Style. FeatureLine and Profile below use the
        /// same four-entry layout.
        /// </summary>
        public static string Alignment { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Alignment_256x256.png";
        public static string Alignment_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Alignment_Hover_256x256.png";
        public static string Alignment_Style { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Alignment_Style_256x256.png";
        public static string Alignment_Style_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Alignment_Style_Hover_256x256.png";

        /// <summary>
        /// AssociatedStyles_Style maps to the shortened stem Icon_AssStylesStyle, not to a name
        /// built from the property.
        /// </summary>
        public static string AssociatedStyles_Style { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_AssStylesStyle_256x256.png";
        public static string AssociatedStyles_Style_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_AssStylesStyle_Hover_256x256.png";
        /// <summary>
        /// Decimal is a single image with no _Hover variant.
        /// </summary>
        public static string Decimal { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Decimal_256x256.png";
        public static string Description { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Description_256x256.png";
        public static string Description_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Description_Hover_256x256.png";

        /// <summary>
        /// Drawing maps to stem Icon_Dwg for both base and hover.
        /// </summary>
        public static string Drawing { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Dwg_256x256.png";
        public static string Drawing_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Dwg_Hover_256x256.png";


        public static string ErrorComment { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_ErrorComment_256x256.png";
        public static string ErrorComment_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_ErrorComment_Hover_256x256.png";
        /// <summary>
        /// ExtendedOffsetStyle maps to stem Icon_ExtStepOffsetStyle, which contains Step where the
        /// property name does not.
        /// </summary>
        public static string ExtendedOffsetStyle { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_ExtStepOffsetStyle_256x256.png";
        public static string ExtendedOffsetStyle_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_ExtStepOffsetStyle_Hover_256x256.png";

        public static string FeatureLine { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_FeatureLine_256x256.png";
        public static string FeatureLine_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_FeatureLine_Hover_256x256.png";
        public static string FeatureLine_Style { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_FeatureLine_Style_256x256.png";
        public static string FeatureLine_Style_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_FeatureLine_Style_Hover_256x256.png";

        /// <summary>
        /// Global, and NonGlobal further down, are single images with no _Hover variant.
        /// </summary>
        public static string Global { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Global_256x256.png";

        /// <summary>
        /// LabelStyle, Layer, Mtext, MtextStyle, Multileader, MultileaderStyle and Name use stems
        /// identical to their property names, e.g. MtextStyle is Icon_MtextStyle.
        /// </summary>
        public static string LabelStyle { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_LabelStyle_256x256.png";
        public static string LabelStyle_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_LabelStyle_Hover_256x256.png";
        public static string Layer { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Layer_256x256.png";
        public static string Layer_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Layer_Hover_256x256.png";
        public static string Mtext { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Mtext_256x256.png";
        public static string Mtext_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Mtext_Hover_256x256.png";
        public static string MtextStyle { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_MtextStyle_256x256.png";
        public static string MtextStyle_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_MtextStyle_Hover_256x256.png";

        public static string Multileader { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Multileader_256x256.png";
        public static string Multileader_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Multileader_Hover_256x256.png";
        public static string MultileaderStyle { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_MultileaderStyle_256x256.png";
        public static string MultileaderStyle_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_MultileaderStyle_Hover_256x256.png";

        public static string Name { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Name_256x256.png";
        public static string Name_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Name_Hover_256x256.png";

        public static string NonGlobal { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_NonGlobal_256x256.png";

        /// <summary>
        /// Percentage maps to stem Icon_Percent and has no _Hover variant.
        /// </summary>
        public static string Percentage { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Percent_256x256.png";

        /// <summary>
        /// ProfileView is a plain base and hover pair. Profile follows the four-entry layout of
        /// Alignment, with Profile_Style on stem Icon_Profile_Style.
        /// </summary>
        public static string ProfileView { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_ProfileView_256x256.png";
        public static string ProfileView_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_ProfileView_Hover_256x256.png";
        public static string Profile { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Profile_256x256.png";
        public static string Profile_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Profile_Hover_256x256.png";
        public static string Profile_Style { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Profile_Style_256x256.png";
        public static string Profile_Style_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Profile_Style_Hover_256x256.png";

        /// <summary>
        /// Refresh, SectionStyle, SettingsGlobal, SettingsRibbon, Site and StatsLabelStyle all
        /// match their stems and come in base and hover pairs.
        /// </summary>
        public static string Refresh { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Refresh_256x256.png";
        public static string Refresh_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Refresh_Hover_256x256.png";

        public static string SectionStyle { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_SectionStyle_256x256.png";
        public static string SectionStyle_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_SectionStyle_Hover_256x256.png";

        public static string SettingsGlobal { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_SettingsGlobal_256x256.png";
        public static string SettingsGlobal_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_SettingsGlobal_Hover_256x256.png";
        public static string SettingsRibbon { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_SettingsRibbon_256x256.png";
        public static string SettingsRibbon_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_SettingsRibbon_Hover_256x256.png";

        public static string Site { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Site_256x256.png";
        public static string Site_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Site_Hover_256x256.png";

        public static string StatsLabelStyle { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_StatsLabelStyle_256x256.png";
        public static string StatsLabelStyle_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_StatsLabelStyle_Hover_256x256.png";

        /// <summary>
        /// Surface, SurfaceXref and SurfaceStyle match their stems; the three surface entries after
        /// them do not.
        /// </summary>
        public static string Surface { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Surface_256x256.png";
        public static string Surface_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Surface_Hover_256x256.png";
        public static string SurfaceXref { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_SurfaceXref_256x256.png";
        public static string SurfaceXref_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_SurfaceXref_Hover_256x256.png";
        public static string SurfaceStyle { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_SurfaceStyle_256x256.png";
        public static string SurfaceStyle_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_SurfaceStyle_Hover_256x256.png";

        /// <summary>
        /// These entries put the qualifier before Surface in the file name: SurfaceTinVol is
        /// Icon_TinVolSurface, SurfaceGrid is Icon_GridSurface and SurfaceGridVol is
        /// Icon_GridVolSurface. A search for a file named after the property will not find any of
        /// them.
        /// </summary>
        public static string SurfaceTinVol { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_TinVolSurface_256x256.png";
        public static string SurfaceTinVol_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_TinVolSurface_Hover_256x256.png";
        public static string SurfaceGrid { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_GridSurface_256x256.png";
        public static string SurfaceGrid_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_GridSurface_Hover_256x256.png";
        public static string SurfaceGridVol { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_GridVolSurface_256x256.png";
        public static string SurfaceGridVol_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_GridVolSurface_Hover_256x256.png";

        /// <summary>
        /// Table and TableStyle match their stems, each with a hover pair.
        /// </summary>
        public static string Table { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Table_256x256.png";
        public static string Table_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_Table_Hover_256x256.png";
        public static string TableStyle { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_TableStyle_256x256.png";
        public static string TableStyle_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_TableStyle_Hover_256x256.png";

        /// <summary>
        /// The tree view collapse and expand icons are separate 256x256 images in CalviVex, each
        /// with a hover variant. They are not the single 96x96 arrow that Commands.CollapseExpand
        /// takes from the shared resources assembly.
        /// </summary>
        public static string TreeView_Collapse { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_TreeView_Collapse_256x256.png";
        public static string TreeView_Collapse_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_TreeView_Collapse_Hover_256x256.png";
        public static string TreeView_Expand { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_TreeView_Expand_256x256.png";
        public static string TreeView_Expand_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Icon_TreeView_Expand_Hover_256x256.png";
    }
}
