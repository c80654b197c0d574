/*
 * Hands out pack URI strings for the About logos and one 64x64 image. None has a _Hover variant,
 * and only VelsaBex carries a size suffix in its file name.
 */
namespace CalviVex.Graphics
{
    public class UiOther
    {
        public static string About_Logo { get; }
            = "pack://application:,,,/CalviVex;component/Resources/About_Logo.png";
        /// <summary>
        /// Property suffixes differ from the file stems: About_Logo_GSOS points at
        /// About_Logo_GradeSlopeAlongSurface.png.
        /// </summary>
        public static string About_Logo_GSOS { get; }
            = "pack://application:,,,/CalviVex;component/Resources/About_Logo_GradeSlopeAlongSurface.png";
        public static string About_Logo_EXPV { get; }
            = "pack://application:,,,/CalviVex;component/Resources/About_Logo_ExportProfileViewsToDxf.png";
        public static string About_Logo_IESA { get; }
            = "pack://application:,,,/CalviVex;component/Resources/About_Logo_ImportExportSurfaceAnalysis.png";
        public static string About_Logo_SST { get; }
            = "pack://application:,,,/CalviVex;component/Resources/About_Logo_SurfaceStyleToggle.png";
        public static string VelsaBex { get; }
            = "pack://application:,,,/CalviVex;component/Resources/Ui_VelsaBex_64x64.png";
    }
}
