namespace jalvivik.client.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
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

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MiniFormNotNextShow
        {
            get
            {
                return ((bool)(this["MiniFormNotNextShow"]));
            }
            set
            {
                this["MiniFormNotNextShow"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("90")]
        public string RotateAngle
        {
            get
            {
                return ((string)(this["RotateAngle"]));
            }
            set
            {
                this["RotateAngle"] = value;
            }
        }
    }
}
