namespace ProgramRelayFBD.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.2.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool GoogleAnalyticsInitialInfoSet {
            get {
                return ((bool)(this["GoogleAnalyticsInitialInfoSet"]));
            }
            set {
                this["GoogleAnalyticsInitialInfoSet"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000, 600")]
        public global::System.Drawing.Size DeviceSettingsViewSize {
            get {
                return ((global::System.Drawing.Size)(this["DeviceSettingsViewSize"]));
            }
            set {
                this["DeviceSettingsViewSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("220")]
        public int DeviceSettingsViewSplitPosition {
            get {
                return ((int)(this["DeviceSettingsViewSplitPosition"]));
            }
            set {
                this["DeviceSettingsViewSplitPosition"] = value;
            }
        }
    }
}
