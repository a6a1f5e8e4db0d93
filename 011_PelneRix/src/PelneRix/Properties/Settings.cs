/*
 * Settings of the engine, read from the host program's configuration
 * (section PelneRix.Properties.Settings). DeviceSearchAddress is where MsUdpScanner sends its
 * search for units (port 8001); a loopback address also makes it listen on loopback. On the
 * instrument's network the host sets it to the broadcast address 255.255.255.255.
 */
namespace PelneRix.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("127.0.0.1")]
        public string DeviceSearchAddress
        {
            get
            {
                return ((string)(this["DeviceSearchAddress"]));
            }
        }
    }
}
