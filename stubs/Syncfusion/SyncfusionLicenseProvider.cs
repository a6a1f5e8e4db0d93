/*
 * Stand-in for Syncfusion.Licensing.SyncfusionLicenseProvider, whose RegisterLicense 019's App
 * calls at start with its key for the Syncfusion controls. It keeps the key; nothing in the tree
 * checks it.
 */
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static string LicenseKey { get; private set; }

        public static void RegisterLicense(string licenseKey)
        {
            LicenseKey = licenseKey;
        }
    }
}
