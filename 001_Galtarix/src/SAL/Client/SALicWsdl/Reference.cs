namespace Galtarix.SAL.Client.SALicWsdl {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BasicHttpBinding_ISALicInterface", Namespace="http://tempuri.org/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(object[]))]
    public class SALicInterface : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback PingOperationCompleted;
        private System.Threading.SendOrPostCallback GetLicSrvKeyWithExceptionOperationCompleted;
        private System.Threading.SendOrPostCallback ExecuteWithExceptionOperationCompleted;
        private System.Threading.SendOrPostCallback GetLicenseInfoOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;

        /// <remarks/>
        public SALicInterface()  {
			string URLString = "http://" + "203.0.113.10" + "" + ":" + "20001" + "" + "/" + "ISALWcf" + "" + "/"+"SALIC";

            this.Url = URLString;

            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }

            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if (((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        /// <remarks/>
        public event PingCompletedEventHandler PingCompleted;

        /// <remarks/>
        public event GetLicSrvKeyWithExceptionCompletedEventHandler GetLicSrvKeyWithExceptionCompleted;

        /// <remarks/>
        public event ExecuteWithExceptionCompletedEventHandler ExecuteWithExceptionCompleted;

        /// <remarks/>
        public event GetLicenseInfoCompletedEventHandler GetLicenseInfoCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Server.SAL.Galtarix.com/ISALicInterface/Ping", RequestNamespace="http://Server.SAL.Galtarix.com", ResponseNamespace="http://Server.SAL.Galtarix.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Ping() {
            object[] results = this.Invoke("Ping", new object[0]);
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void PingAsync() {
            this.PingAsync(null);
        }

        /// <remarks/>
        public void PingAsync(object userState) {
            if ((this.PingOperationCompleted == null)) {
                this.PingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPingOperationCompleted);
            }
            this.InvokeAsync("Ping", new object[0], this.PingOperationCompleted, userState);
        }

        private void OnPingOperationCompleted(object arg) {
            if ((this.PingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PingCompleted(this, new PingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Server.SAL.Galtarix.com/ISALicInterface/GetLicSrvKeyWithException", RequestNamespace="http://Server.SAL.Galtarix.com", ResponseNamespace="http://Server.SAL.Galtarix.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GetLicSrvKeyWithException([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string strHost, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string strName, ref long lLicServerKey, [System.Xml.Serialization.XmlIgnoreAttribute()] ref bool lLicServerKeySpecified, ref string oBootGuid, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ref SALicSrvExceptionWcf ex) {
            object[] results = this.Invoke("GetLicSrvKeyWithException", new object[] {
                        strHost,
                        strName,
                        lLicServerKey,
                        lLicServerKeySpecified,
                        oBootGuid,
                        ex});
            lLicServerKey = ((long)(results[0]));
            lLicServerKeySpecified = ((bool)(results[1]));
            oBootGuid = ((string)(results[2]));
            ex = ((SALicSrvExceptionWcf)(results[3]));
        }

        /// <remarks/>
        public void GetLicSrvKeyWithExceptionAsync(string strHost, string strName, long lLicServerKey, bool lLicServerKeySpecified, string oBootGuid, SALicSrvExceptionWcf ex) {
            this.GetLicSrvKeyWithExceptionAsync(strHost, strName, lLicServerKey, lLicServerKeySpecified, oBootGuid, ex, null);
        }

        /// <remarks/>
        public void GetLicSrvKeyWithExceptionAsync(string strHost, string strName, long lLicServerKey, bool lLicServerKeySpecified, string oBootGuid, SALicSrvExceptionWcf ex, object userState) {
            if ((this.GetLicSrvKeyWithExceptionOperationCompleted == null)) {
                this.GetLicSrvKeyWithExceptionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLicSrvKeyWithExceptionOperationCompleted);
            }
            this.InvokeAsync("GetLicSrvKeyWithException", new object[] {
                        strHost,
                        strName,
                        lLicServerKey,
                        lLicServerKeySpecified,
                        oBootGuid,
                        ex}, this.GetLicSrvKeyWithExceptionOperationCompleted, userState);
        }

        private void OnGetLicSrvKeyWithExceptionOperationCompleted(object arg) {
            if ((this.GetLicSrvKeyWithExceptionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLicSrvKeyWithExceptionCompleted(this, new GetLicSrvKeyWithExceptionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Server.SAL.Galtarix.com/ISALicInterface/ExecuteWithException", RequestNamespace="http://Server.SAL.Galtarix.com", ResponseNamespace="http://Server.SAL.Galtarix.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ExecuteWithException(long lLicServerKey, [System.Xml.Serialization.XmlIgnoreAttribute()] bool lLicServerKeySpecified, string oBootGuid, int eOperation, [System.Xml.Serialization.XmlIgnoreAttribute()] bool eOperationSpecified, [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)] [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays")] object[] oArgArray, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ref object oReturn, [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)] [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays")] ref object[] oRefArgArray, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ref SALicSrvExceptionWcf ex) {
            object[] results = this.Invoke("ExecuteWithException", new object[] {
                        lLicServerKey,
                        lLicServerKeySpecified,
                        oBootGuid,
                        eOperation,
                        eOperationSpecified,
                        oArgArray,
                        oReturn,
                        oRefArgArray,
                        ex});
            oReturn = ((object)(results[0]));
            oRefArgArray = ((object[])(results[1]));
            ex = ((SALicSrvExceptionWcf)(results[2]));
        }
        
        /// <remarks/>
        public void ExecuteWithExceptionAsync(long lLicServerKey, bool lLicServerKeySpecified, string oBootGuid, int eOperation, bool eOperationSpecified, object[] oArgArray, object oReturn, object[] oRefArgArray, SALicSrvExceptionWcf ex) {
            this.ExecuteWithExceptionAsync(lLicServerKey, lLicServerKeySpecified, oBootGuid, eOperation, eOperationSpecified, oArgArray, oReturn, oRefArgArray, ex, null);
        }
        
        /// <remarks/>
        public void ExecuteWithExceptionAsync(long lLicServerKey, bool lLicServerKeySpecified, string oBootGuid, int eOperation, bool eOperationSpecified, object[] oArgArray, object oReturn, object[] oRefArgArray, SALicSrvExceptionWcf ex, object userState) {
            if ((this.ExecuteWithExceptionOperationCompleted == null)) {
                this.ExecuteWithExceptionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnExecuteWithExceptionOperationCompleted);
            }
            this.InvokeAsync("ExecuteWithException", new object[] {
                        lLicServerKey,
                        lLicServerKeySpecified,
                        oBootGuid,
                        eOperation,
                        eOperationSpecified,
                        oArgArray,
                        oReturn,
                        oRefArgArray,
                        ex}, this.ExecuteWithExceptionOperationCompleted, userState);
        }

        private void OnExecuteWithExceptionOperationCompleted(object arg) {
            if ((this.ExecuteWithExceptionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ExecuteWithExceptionCompleted(this, new ExecuteWithExceptionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Server.SAL.Galtarix.com/ISALicInterface/GetLicenseInfo", RequestNamespace="http://Server.SAL.Galtarix.com", ResponseNamespace="http://Server.SAL.Galtarix.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GetLicenseInfo(long lLicServerKey, [System.Xml.Serialization.XmlIgnoreAttribute()] bool lLicServerKeySpecified, string oBootGuid, int eOperation, [System.Xml.Serialization.XmlIgnoreAttribute()] bool eOperationSpecified, [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)] [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays")] object[] oArgArray, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ref object oReturn, [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)] [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays")] ref object[] oRefArgArray, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ref SALicenseInfo licInfo, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ref SALicSrvExceptionWcf ex) {
            object[] results = this.Invoke("GetLicenseInfo", new object[] {
                        lLicServerKey,
                        lLicServerKeySpecified,
                        oBootGuid,
                        eOperation,
                        eOperationSpecified,
                        oArgArray,
                        oReturn,
                        oRefArgArray,
                        licInfo,
                        ex});
            oReturn = ((object)(results[0]));
            oRefArgArray = ((object[])(results[1]));
            licInfo = ((SALicenseInfo)(results[2]));
            ex = ((SALicSrvExceptionWcf)(results[3]));
        }
        
        /// <remarks/>
        public void GetLicenseInfoAsync(long lLicServerKey, bool lLicServerKeySpecified, string oBootGuid, int eOperation, bool eOperationSpecified, object[] oArgArray, object oReturn, object[] oRefArgArray, SALicenseInfo licInfo, SALicSrvExceptionWcf ex) {
            this.GetLicenseInfoAsync(lLicServerKey, lLicServerKeySpecified, oBootGuid, eOperation, eOperationSpecified, oArgArray, oReturn, oRefArgArray, licInfo, ex, null);
        }
        
        /// <remarks/>
        public void GetLicenseInfoAsync(long lLicServerKey, bool lLicServerKeySpecified, string oBootGuid, int eOperation, bool eOperationSpecified, object[] oArgArray, object oReturn, object[] oRefArgArray, SALicenseInfo licInfo, SALicSrvExceptionWcf ex, object userState) {
            if ((this.GetLicenseInfoOperationCompleted == null)) {
                this.GetLicenseInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLicenseInfoOperationCompleted);
            }
            this.InvokeAsync("GetLicenseInfo", new object[] {
                        lLicServerKey,
                        lLicServerKeySpecified,
                        oBootGuid,
                        eOperation,
                        eOperationSpecified,
                        oArgArray,
                        oReturn,
                        oRefArgArray,
                        licInfo,
                        ex}, this.GetLicenseInfoOperationCompleted, userState);
        }

        private void OnGetLicenseInfoOperationCompleted(object arg) {
            if ((this.GetLicenseInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLicenseInfoCompleted(this, new GetLicenseInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localhost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Galtarix.SAL.Server/KnownTypes/1.0")]
    public class SALicSrvExceptionWcf {
        
        private SALicClientErrResponseEnum clientResponseField;
        
        private bool clientResponseFieldSpecified;
        
        private int errorField;
        
        private bool errorFieldSpecified;
        
        private string messageField;
        
        private object[] messageArgumentsField;
        
        private string moduleIDField;
        
        private string sourceField;
        
        private string stackTraceField;

        /// <remarks/>
        public SALicClientErrResponseEnum ClientResponse {
            get {
                return this.clientResponseField;
            }
            set {
                this.clientResponseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ClientResponseSpecified {
            get {
                return this.clientResponseFieldSpecified;
            }
            set {
                this.clientResponseFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int Error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ErrorSpecified {
            get {
                return this.errorFieldSpecified;
            }
            set {
                this.errorFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays")]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        public object[] MessageArguments {
            get {
                return this.messageArgumentsField;
            }
            set {
                this.messageArgumentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string ModuleID {
            get {
                return this.moduleIDField;
            }
            set {
                this.moduleIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Source {
            get {
                return this.sourceField;
            }
            set {
                this.sourceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string StackTrace {
            get {
                return this.stackTraceField;
            }
            set {
                this.stackTraceField = value;
            }
        }
    }
}
