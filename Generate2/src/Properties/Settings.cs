namespace Generate2.Properties
{
    /// <summary>
    /// The program's user settings (designer-style). Their defaults are in app.config's
    /// userSettings section and in the attributes below; Save writes changed values to the
    /// user's own file (SettingsFileProvider).
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.Configuration.SettingsProviderAttribute(typeof(SettingsFileProvider))]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings m_defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// The one shared instance.
        /// </summary>
        public static Settings Default
        {
            get
            {
                return m_defaultInstance;
            }
        }

        /// <summary>
        /// Path of the last configuration file opened or saved; "" when there is none.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastConfigFile
        {
            get
            {
                return ((string)(this["LastConfigFile"]));
            }
            set
            {
                this["LastConfigFile"] = value;
            }
        }

        /// <summary>
        /// IP address of the Navigation Sensor Hub that OutputControl connects to.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("192.168.179.1")]
        public string NSHAddress
        {
            get
            {
                return ((string)(this["NSHAddress"]));
            }
            set
            {
                this["NSHAddress"] = value;
            }
        }
    }
}
