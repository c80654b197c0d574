/*
 * License categories that GetLicenseType works out; a Multi value means several registry entries
 * of that kind.
 */
namespace FlexLicense
{
    public enum LicenseType
    {
        UnableToDetermine = 0,
        Standalone = 1,
        Network = 2,
        Trial = 3,
        StandaloneAndNetwork = 4,
        MultiNetwork = 5,
        MultiStandalone = 6,
        MultiTrial = 7
    }
}
