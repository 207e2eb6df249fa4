using System.Configuration;

namespace DocComments
{
    /// <summary>
    /// The package's application settings (the user's folder of framework XML documentation files
    /// is searched first, FrameworkDocPaths).
    /// </summary>
    internal sealed class ConfigSettings : ApplicationSettingsBase
    {
        private static readonly ConfigSettings defaultInstance = (ConfigSettings)Synchronized(new ConfigSettings());

        public static ConfigSettings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string XmlDocPath
        {
            get { return (string)this["XmlDocPath"]; }
            set { this["XmlDocPath"] = value; }
        }
    }
}
