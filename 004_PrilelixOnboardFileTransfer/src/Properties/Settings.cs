using System.Configuration;

namespace PrilelixOnboardFileTransfer.Properties
{
    /// <summary>
    /// User settings: the last remote IP connected to and the last local working directory
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastRemoteIP
        {
            get => (string)this["LastRemoteIP"];
            set => this["LastRemoteIP"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastLocalPath
        {
            get => (string)this["LastLocalPath"];
            set => this["LastLocalPath"] = value;
        }
    }
}
