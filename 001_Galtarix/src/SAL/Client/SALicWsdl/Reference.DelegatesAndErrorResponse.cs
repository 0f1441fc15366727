namespace Galtarix.SAL.Client.SALicWsdl
{

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void PingCompletedEventHandler( object sender, PingCompletedEventArgs e );

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetLicSrvKeyWithExceptionCompletedEventHandler( object sender, GetLicSrvKeyWithExceptionCompletedEventArgs e );

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetLicenseInfoCompletedEventHandler( object sender, GetLicenseInfoCompletedEventArgs e );

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void ExecuteWithExceptionCompletedEventHandler( object sender, ExecuteWithExceptionCompletedEventArgs e );

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute( Namespace = "http://schemas.datacontract.org/2004/07/Galtarix.SAL.Inf" )]
    public enum SALicClientErrResponseEnum {

        /// <remarks/>
        Retry,

        /// <remarks/>
        Reconnect,

        /// <remarks/>
        RetryNextServer,

        /// <remarks/>
        ThrowIfNoAvailableServers,

        /// <remarks/>
        Throw,
    }
}
