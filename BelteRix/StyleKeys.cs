/*
 * Defines string key constants; ExtendedFeatureLineOffsetsKey equals the literal the offsets
 * collection passes to its base.
 */
namespace BelteRix
{
    public static class StyleKeys
    {
        public const string MelmevexRootKey = "Melmevex_Apps";
        public const string SurfaceToolsKey = "Melmevex_SurfaceTools";
        public const string SurfaceStatisticsLabelKey = "Melmevex_SurfStatLabels";
        public const string ExtendedFeatureLineOffsetsKey = "Melmevex_ExtendedFLOffsets";
    }
}
