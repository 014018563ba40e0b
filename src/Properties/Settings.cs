namespace ReportDesigner.Properties {
    using System.Configuration;

    /// <summary>
    /// User settings kept in App.config's userSettings section; UserCS is the database connection
    /// string that App's first argument or the Configure DB dialog replaces.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string UserCS {
            get { return (string)this["UserCS"]; }
            set { this["UserCS"] = value; }
        }
    }
}
