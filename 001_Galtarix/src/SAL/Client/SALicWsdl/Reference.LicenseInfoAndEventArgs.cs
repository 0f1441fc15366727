namespace Galtarix.SAL.Client.SALicWsdl {
    using System.Diagnostics;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Galtarix.SAL.Server/KnownTypes/1.0")]
    public partial class SALicenseInfo {
        
        private int absoluteVolumeCurrentField;
        
        private bool absoluteVolumeCurrentFieldSpecified;
        
        private int absoluteVolumeMaxField;
        
        private bool absoluteVolumeMaxFieldSpecified;
        
        private System.DateTime expiresField;
        
        private bool expiresFieldSpecified;
        
        private int featureCountCurrentField;
        
        private bool featureCountCurrentFieldSpecified;
        
        private int featureCountMaxField;
        
        private bool featureCountMaxFieldSpecified;
        
        private int idField;
        
        private bool idFieldSpecified;
        
        private string nameField;
        
        private System.DateTime periodStartField;
        
        private bool periodStartFieldSpecified;
        
        private int periodicVolumeCurrentField;
        
        private bool periodicVolumeCurrentFieldSpecified;
        
        private int periodicVolumeMaxField;
        
        private bool periodicVolumeMaxFieldSpecified;
        
        private int periodicVolumeTimeField;
        
        private bool periodicVolumeTimeFieldSpecified;
        
        private bool systemLicenseField;
        
        private bool systemLicenseFieldSpecified;

        public int AbsoluteVolumeCurrent {
            get {
                return this.absoluteVolumeCurrentField;
            }
            set {
                this.absoluteVolumeCurrentField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AbsoluteVolumeCurrentSpecified {
            get {
                return this.absoluteVolumeCurrentFieldSpecified;
            }
            set {
                this.absoluteVolumeCurrentFieldSpecified = value;
            }
        }

        public int AbsoluteVolumeMax {
            get {
                return this.absoluteVolumeMaxField;
            }
            set {
                this.absoluteVolumeMaxField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AbsoluteVolumeMaxSpecified {
            get {
                return this.absoluteVolumeMaxFieldSpecified;
            }
            set {
                this.absoluteVolumeMaxFieldSpecified = value;
            }
        }

        public System.DateTime Expires {
            get {
                return this.expiresField;
            }
            set {
                this.expiresField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExpiresSpecified {
            get {
                return this.expiresFieldSpecified;
            }
            set {
                this.expiresFieldSpecified = value;
            }
        }

        public int FeatureCountCurrent {
            get {
                return this.featureCountCurrentField;
            }
            set {
                this.featureCountCurrentField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FeatureCountCurrentSpecified {
            get {
                return this.featureCountCurrentFieldSpecified;
            }
            set {
                this.featureCountCurrentFieldSpecified = value;
            }
        }

        public int FeatureCountMax {
            get {
                return this.featureCountMaxField;
            }
            set {
                this.featureCountMaxField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FeatureCountMaxSpecified {
            get {
                return this.featureCountMaxFieldSpecified;
            }
            set {
                this.featureCountMaxFieldSpecified = value;
            }
        }

        public int ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IDSpecified {
            get {
                return this.idFieldSpecified;
            }
            set {
                this.idFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        public System.DateTime PeriodStart {
            get {
                return this.periodStartField;
            }
            set {
                this.periodStartField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PeriodStartSpecified {
            get {
                return this.periodStartFieldSpecified;
            }
            set {
                this.periodStartFieldSpecified = value;
            }
        }

        public int PeriodicVolumeCurrent {
            get {
                return this.periodicVolumeCurrentField;
            }
            set {
                this.periodicVolumeCurrentField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PeriodicVolumeCurrentSpecified {
            get {
                return this.periodicVolumeCurrentFieldSpecified;
            }
            set {
                this.periodicVolumeCurrentFieldSpecified = value;
            }
        }

        public int PeriodicVolumeMax {
            get {
                return this.periodicVolumeMaxField;
            }
            set {
                this.periodicVolumeMaxField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PeriodicVolumeMaxSpecified {
            get {
                return this.periodicVolumeMaxFieldSpecified;
            }
            set {
                this.periodicVolumeMaxFieldSpecified = value;
            }
        }

        public int PeriodicVolumeTime {
            get {
                return this.periodicVolumeTimeField;
            }
            set {
                this.periodicVolumeTimeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PeriodicVolumeTimeSpecified {
            get {
                return this.periodicVolumeTimeFieldSpecified;
            }
            set {
                this.periodicVolumeTimeFieldSpecified = value;
            }
        }

        public bool SystemLicense {
            get {
                return this.systemLicenseField;
            }
            set {
                this.systemLicenseField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SystemLicenseSpecified {
            get {
                return this.systemLicenseFieldSpecified;
            }
            set {
                this.systemLicenseFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PingCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal PingCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetLicSrvKeyWithExceptionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetLicSrvKeyWithExceptionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public long lLicServerKey {
            get {
                this.RaiseExceptionIfNecessary();
                return ((long)(this.results[0]));
            }
        }
        
        public bool lLicServerKeySpecified {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[1]));
            }
        }
        
        public string oBootGuid {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[2]));
            }
        }
        
        public SALicSrvExceptionWcf ex {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SALicSrvExceptionWcf)(this.results[3]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ExecuteWithExceptionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ExecuteWithExceptionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public object oReturn {
            get {
                this.RaiseExceptionIfNecessary();
                return ((object)(this.results[0]));
            }
        }
        
        public object[] oRefArgArray {
            get {
                this.RaiseExceptionIfNecessary();
                return ((object[])(this.results[1]));
            }
        }
        
        public SALicSrvExceptionWcf ex {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SALicSrvExceptionWcf)(this.results[2]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetLicenseInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetLicenseInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public object oReturn {
            get {
                this.RaiseExceptionIfNecessary();
                return ((object)(this.results[0]));
            }
        }
        
        public object[] oRefArgArray {
            get {
                this.RaiseExceptionIfNecessary();
                return ((object[])(this.results[1]));
            }
        }
        
        public SALicenseInfo licInfo {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SALicenseInfo)(this.results[2]));
            }
        }
        
        public SALicSrvExceptionWcf ex {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SALicSrvExceptionWcf)(this.results[3]));
            }
        }
    }
}
