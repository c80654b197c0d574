namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// What a product shares with every part of it: its software definition, set by the
    /// product's own AppCommon.
    /// </summary>
    public class AppCommon
    {
        public SoftwareDefinition software;
    }
}
