namespace Client.Properties
{
    /// <summary>
    /// Application settings of the client, read from the applicationSettings section of
    /// obmetro_Client.exe.config.
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Logs the process's processor time and memory figures when a job ends.
        /// </summary>
        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("False")]
        public bool ShowProcessInfo
        {
            get { return (bool)this["ShowProcessInfo"]; }
        }
    }
}
