namespace Settings.Enums
{
    /// <summary>
    /// Ways a slope value can be shown.
    /// </summary>
    public enum SlopeMode
    {
        Decimal,
        Percentage,
        PerMille
    }

    public enum SettingsTypes
    {
        SettingsStartup,
        SettingsGlobals,
        SettingsPNTStartup,
        SettingsGeneral
    }

    /// <summary>
    /// Dictionary keys used in the drawing; MelmevexRootKey must match the root name written by
    /// CollectionBase.
    /// </summary>
    public static class CollectionKeys
    {
        public const string MelmevexRootKey = "Melmevex_Apps";
        public const string SurfaceToolsKey = "Melmevex_SurfaceTools";
        public const string SurfaceStatisticsLabelKey = "Melmevex_SurfStatLabels";
        public const string ExtendedFeatureLineOffsetsKey = "Melmevex_ExtendedFLOffsets";
        public const string PipeNetworkToolsKey = "Melmevex_PipeNetworkTools";
        public const string PipeCrossingLabelsKey = "Melmevex_PipeCrossingLabels";
        public const string PipeCrossingLabelStylesKey = "Melmevex_PipeCrossingLabelStyles";
        public const string PipeCrossingLabelExpressionsKey = "Melmevex_PipeCrossingLabelExpressions";
        public const string PipeCrossingTableStylesKey = "Melmevex_PipeCrossingTableStyles";
        public const string PipeCrossingTablesKey = "Melmevex_PipeCrossingTables";
        /// <summary>
        /// Unlike the others, this key and the one below lack the "Melmevex_" prefix; keys already
        /// stored in drawings depend on the exact text.
        /// </summary>
        public const string LabelProfileViewPartsStyleSetsKey = "LabelProfileViewPartsStyleSets";
        public const string PipeCrossingsKey = "MelmevexCrossings";
    }
}
