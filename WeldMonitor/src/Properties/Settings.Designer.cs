namespace WeldMonitor.Properties
{
    /// <summary>
    /// The program's user settings: the options dialog's values and the remote-control services'
    /// ports, enabled flags and client address.
    /// </summary>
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
        public bool SignalWeldOutOfLimits
        {
            get { return ((bool)(this["SignalWeldOutOfLimits"])); }
            set { this["SignalWeldOutOfLimits"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WebServiceEnabled
        {
            get { return ((bool)(this["WebServiceEnabled"])); }
            set { this["WebServiceEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8733")]
        public int WebServicePort
        {
            get { return ((int)(this["WebServicePort"])); }
            set { this["WebServicePort"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TcpIpServerEnabled
        {
            get { return ((bool)(this["TcpIpServerEnabled"])); }
            set { this["TcpIpServerEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5000")]
        public int TcpIpServerPort
        {
            get { return ((int)(this["TcpIpServerPort"])); }
            set { this["TcpIpServerPort"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TcpIpClientEnabled
        {
            get { return ((bool)(this["TcpIpClientEnabled"])); }
            set { this["TcpIpClientEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("127.0.0.1")]
        public string TcpIpClientAddress
        {
            get { return ((string)(this["TcpIpClientAddress"])); }
            set { this["TcpIpClientAddress"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5001")]
        public int TcpIpClientPort
        {
            get { return ((int)(this["TcpIpClientPort"])); }
            set { this["TcpIpClientPort"] = value; }
        }
    }
}
