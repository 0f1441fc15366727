namespace Galtarix.SAL.Client.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10." +
        "0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
#region Default

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
#endregion
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://activation.example/AutoActSvr/AutoActSvr.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string KSALicClnt_com_galtarix_activation_AutoActSvr {
            get {
                return ((string)(this["KSALicClnt_com_galtarix_activation_AutoActSvr"]));
            }
        }
    }
}
