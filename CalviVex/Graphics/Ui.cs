/*
 * Hands out pack URI strings for four logos, AppLogo plus the GSOS, EXPV and IESA variants. Each
 * is a 256x256 base image paired with a _Hover image, and all are static and fixed at type
 * initialization.
 */
namespace CalviVex.Graphics
{
    public class Ui
    {
        public static string AppLogo { get; }
            = "pack://application:,,,/CalviVex;component/Resources/AppLogo_256x256.png";
        public static string AppLogo_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/AppLogo_Hover_256x256.png";

        /// <summary>
        /// Each suffix appears in the file stem after an underscore, e.g. AppLogoGSOS is
        /// AppLogo_GSOS_256x256.png.
        /// </summary>
        public static string AppLogoGSOS { get; }
            = "pack://application:,,,/CalviVex;component/Resources/AppLogo_GSOS_256x256.png";
        public static string AppLogoGSOS_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/AppLogo_GSOS_Hover_256x256.png";

        public static string AppLogoEXPV { get; }
            = "pack://application:,,,/CalviVex;component/Resources/AppLogo_EXPV_256x256.png";
        public static string AppLogoEXPV_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/AppLogo_EXPV_Hover_256x256.png";


        public static string AppLogoIESA { get; }
            = "pack://application:,,,/CalviVex;component/Resources/AppLogo_IESA_256x256.png";
        public static string AppLogoIESA_Hover { get; }
            = "pack://application:,,,/CalviVex;component/Resources/AppLogo_IESA_Hover_256x256.png";
    }
}
