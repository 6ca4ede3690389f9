namespace MouseCrossingUI.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsFirstStartApp
        {
            get { return ((bool)(this["IsFirstStartApp"])); }
            set { this["IsFirstStartApp"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsGreenHand
        {
            get { return ((bool)(this["IsGreenHand"])); }
            set { this["IsGreenHand"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Refresh_Tip
        {
            get { return ((int)(this["Refresh_Tip"])); }
            set { this["Refresh_Tip"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoUpgrade
        {
            get { return ((bool)(this["AutoUpgrade"])); }
            set { this["AutoUpgrade"] = value; }
        }
    }
}
