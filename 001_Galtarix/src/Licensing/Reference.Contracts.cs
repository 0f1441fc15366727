namespace Galtarix.Licensing {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://server.sal.example", ConfigurationName="SALicWsdl.ISALicInterface")]
    public interface ISALicInterface
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://server.sal.example/ISALicInterface/Ping", ReplyAction="http://server.sal.example/ISALicInterface/PingResponse")]
        System.Guid Ping();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://server.sal.example/ISALicInterface/GetLicSrvKeyWithException", ReplyAction="http://server.sal.example/ISALicInterface/GetLicSrvKeyWithExceptionResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicenseInfo))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.ServerData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicSrvException))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SAException))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicClientErrResponseEnum))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Exception))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(string[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<int, string>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(int[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(byte[][]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ACLicInf.LicOperationEnum))]
        void GetLicSrvKeyWithException(string strHost, string strName, ref long lLicServerKey, ref System.Guid oBootGuid, ref Galtarix.SAL.Inf.SALicSrvExceptionWcf ex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://server.sal.example/ISALicInterface/ExecuteWithException", ReplyAction="http://server.sal.example/ISALicInterface/ExecuteWithExceptionResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicSrvExceptionWcf))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicenseInfo))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.ServerData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicSrvException))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SAException))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicClientErrResponseEnum))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Exception))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(string[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<int, string>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(int[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(byte[][]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ACLicInf.LicOperationEnum))]
        void ExecuteWithException(long lLicServerKey, System.Guid oBootGuid, int eOperation, object[] oArgArray, ref object oReturn, ref object[] oRefArgArray, ref Galtarix.SAL.Inf.SALicSrvExceptionWcf ex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://server.sal.example/ISALicInterface/GetLicenseInfo", ReplyAction="http://server.sal.example/ISALicInterface/GetLicenseInfoResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicSrvExceptionWcf))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicenseInfo))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.ServerData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicSrvException))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SAException))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicClientErrResponseEnum))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Exception))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(string[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<int, string>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(int[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(byte[][]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ACLicInf.LicOperationEnum))]
        void GetLicenseInfo(long lLicServerKey, System.Guid oBootGuid, int eOperation, object[] oArgArray, ref object oReturn, ref object[] oRefArgArray, ref Galtarix.SAL.Inf.SALicenseInfo licInfo, ref Galtarix.SAL.Inf.SALicSrvExceptionWcf ex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://server.sal.example/ISALicInterface/Execute2", ReplyAction="http://server.sal.example/ISALicInterface/Execute2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Galtarix.SAL.Inf.SALicSrvExceptionWcf), Action="http://server.sal.example/ISALicInterface/Execute2SALicSrvExceptionWcfFault", Name="SALicSrvExceptionWcf", Namespace="http://knowntypes.sal.example/KnownTypes/1.0")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicSrvExceptionWcf))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicenseInfo))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.ServerData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicSrvException))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SAException))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Galtarix.SAL.Inf.SALicClientErrResponseEnum))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Exception))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(string[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<int, string>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(int[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(byte[][]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ACLicInf.LicOperationEnum))]
        object Execute2(string strHost, string strName, ref long lLicServerKey, ref System.Guid oBootGuid, System.DateTime clientDate, ACLicInf.LicOperationEnum eOperation, bool bDisposeConnection, object[] oArgArray, ref object[] oRefArgArray);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://server.sal.example", ConfigurationName="SALicWsdl.ISALicMetaInterface")]
    public interface ISALicMetaInterface
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://server.sal.example/ISALicMetaInterface/GetServerVersion", ReplyAction="http://server.sal.example/ISALicMetaInterface/GetServerVersionResponse")]
        string GetServerVersion();
    }
}
