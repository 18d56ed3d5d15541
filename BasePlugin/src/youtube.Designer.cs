namespace BasePlugin {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class youtube : global::System.Configuration.ApplicationSettingsBase {
        
        private static youtube defaultInstance = ((youtube)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new youtube())));
        
        public static youtube Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte type {
            get {
                return ((byte)(this["type"]));
            }
            set {
                this["type"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool high {
            get {
                return ((bool)(this["high"]));
            }
            set {
                this["high"] = value;
            }
        }
    }
}
