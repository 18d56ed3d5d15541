namespace Megaupload_Downloader.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public Settings() {
            // Mono writes a value still at its default as an empty string: every value is set once
            // more before a save, so the file holds it as it is.
            this.SettingsSaving += delegate {
                foreach (global::System.Configuration.SettingsPropertyValue value in this.PropertyValues)
                    value.PropertyValue = value.PropertyValue;
            };
        }
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool askClose {
            get {
                return ((bool)(this["askClose"]));
            }
            set {
                this["askClose"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool askDelete {
            get {
                return ((bool)(this["askDelete"]));
            }
            set {
                this["askDelete"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool askName {
            get {
                return ((bool)(this["askName"]));
            }
            set {
                this["askName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool checkOnAdd {
            get {
                return ((bool)(this["checkOnAdd"]));
            }
            set {
                this["checkOnAdd"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("downloads.dat")]
        public string currentDownFile {
            get {
                return ((string)(this["currentDownFile"]));
            }
            set {
                this["currentDownFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Downloads/")]
        public string downDir {
            get {
                return ((string)(this["downDir"]));
            }
            set {
                this["downDir"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool hotKey {
            get {
                return ((bool)(this["hotKey"]));
            }
            set {
                this["hotKey"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("250")]
        public int infoWidth {
            get {
                return ((int)(this["infoWidth"]));
            }
            set {
                this["infoWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Italiano")]
        public string lang {
            get {
                return ((string)(this["lang"]));
            }
            set {
                this["lang"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool listenToClipboard {
            get {
                return ((bool)(this["listenToClipboard"]));
            }
            set {
                this["listenToClipboard"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool quickStart {
            get {
                return ((bool)(this["quickStart"]));
            }
            set {
                this["quickStart"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool retryDownload {
            get {
                return ((bool)(this["retryDownload"]));
            }
            set {
                this["retryDownload"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int retryWait {
            get {
                return ((int)(this["retryWait"]));
            }
            set {
                this["retryWait"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool showMessages {
            get {
                return ((bool)(this["showMessages"]));
            }
            set {
                this["showMessages"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Temp/")]
        public string tempDir {
            get {
                return ((string)(this["tempDir"]));
            }
            set {
                this["tempDir"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool trayIcon {
            get {
                return ((bool)(this["trayIcon"]));
            }
            set {
                this["trayIcon"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://project.example/version.txt")]
        public string updateUrl {
            get {
                return ((string)(this["updateUrl"]));
            }
            set {
                this["updateUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Utility/")]
        public string utilityDir {
            get {
                return ((string)(this["utilityDir"]));
            }
            set {
                this["utilityDir"] = value;
            }
        }
    }
}
