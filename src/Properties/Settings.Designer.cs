namespace VALMEBEX.Client.Properties {
    
    
    /// <summary>
    ///   The user's settings: the instance id and the stored activation data.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string InstanceId {
            get {
                return ((string)(this["InstanceId"]));
            }
            set {
                this["InstanceId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        public byte[] PrivateActivationData {
            get {
                return ((byte[])(this["PrivateActivationData"]));
            }
            set {
                this["PrivateActivationData"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        public byte[] ActivationSignature {
            get {
                return ((byte[])(this["ActivationSignature"]));
            }
            set {
                this["ActivationSignature"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RegistrationKeyHint {
            get {
                return ((string)(this["RegistrationKeyHint"]));
            }
            set {
                this["RegistrationKeyHint"] = value;
            }
        }
    }
}
