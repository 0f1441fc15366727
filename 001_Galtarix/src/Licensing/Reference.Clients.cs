namespace Galtarix.Licensing {
    using System;
    using System.Diagnostics;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LicenseServiceClient : System.ServiceModel.ClientBase<Galtarix.Licensing.ISALicInterface>, Galtarix.Licensing.ISALicInterface {
        
        public LicenseServiceClient() {
        }
        
        public LicenseServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LicenseServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicenseServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicenseServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Guid Ping() {
            return base.Channel.Ping();
        }
        
        public void GetLicSrvKeyWithException(string strHost, string strName, ref long lLicServerKey, ref System.Guid oBootGuid, ref Galtarix.SAL.Inf.SALicSrvExceptionWcf ex) {
            base.Channel.GetLicSrvKeyWithException(strHost, strName, ref lLicServerKey, ref oBootGuid, ref ex);
        }
        
        public void ExecuteWithException(long lLicServerKey, System.Guid oBootGuid, int eOperation, object[] oArgArray, ref object oReturn, ref object[] oRefArgArray, ref Galtarix.SAL.Inf.SALicSrvExceptionWcf ex) {
            base.Channel.ExecuteWithException(lLicServerKey, oBootGuid, eOperation, oArgArray, ref oReturn, ref oRefArgArray, ref ex);
        }
        
        public void GetLicenseInfo(long lLicServerKey, System.Guid oBootGuid, int eOperation, object[] oArgArray, ref object oReturn, ref object[] oRefArgArray, ref Galtarix.SAL.Inf.SALicenseInfo licInfo, ref Galtarix.SAL.Inf.SALicSrvExceptionWcf ex) {
            base.Channel.GetLicenseInfo(lLicServerKey, oBootGuid, eOperation, oArgArray, ref oReturn, ref oRefArgArray, ref licInfo, ref ex);
        }
        
        public object Execute2(string strHost, string strName, ref long lLicServerKey, ref System.Guid oBootGuid, System.DateTime clientDate, ACLicInf.LicOperationEnum eOperation, bool bDisposeConnection, object[] oArgArray, ref object[] oRefArgArray) {
            return base.Channel.Execute2(strHost, strName, ref lLicServerKey, ref oBootGuid, clientDate, eOperation, bDisposeConnection, oArgArray, ref oRefArgArray);
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class VersionServiceClient : System.ServiceModel.ClientBase<Galtarix.Licensing.ISALicMetaInterface>, Galtarix.Licensing.ISALicMetaInterface {
        
        public VersionServiceClient() {
        }
        
        public VersionServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public VersionServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public VersionServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public VersionServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string GetServerVersion() {
            return base.Channel.GetServerVersion();
        }
    }
}
