using System;
using System.Collections.Generic;
using Galtarix.SAL;
using Galtarix.SAL.Common;
using Galtarix.SAL.Client.SALicWsdl;

namespace Galtarix.SAL.Client
{
    public class SALicClientWcfConn : ISALClientConn, IDisposable
    {
        private SALicInterface m_oWsdlService;
        private SALicServerInfo m_oServer;
        private string m_strName;
        private string m_strHostName;
        private int m_nInstanceID;
        private Guid m_oServerBootGuid = Guid.Empty;
        /// <summary>
        /// A value of -1 means no server object is held. Dispose, IsInvalid and Connect all test
        /// against this value.
        /// </summary>
        private long m_lSALicenseServiceObjectKey = -1;
        private int m_nConnectTimeout = -1;

        public SALicClientWcfConn(SALicServerInfo oServer, string strName, int nInstanceID, string strHostName)
        {
            // Only stores the settings. Nothing reaches the server until Connect or Ping is
            // called.
            Init(oServer, strName, nInstanceID, strHostName);
        }

        #region Implementation of ISALClientConn

        #region ISALClientConn Members

        /// <summary>
        /// Intializes the connetion object with the
        /// server and connection details.
        /// </summary>
        /// <param name="oServer">SALicServerInfo identifying the license server instance</param>
        /// <param name="strName">strName of the instance (for debugging)</param>
        /// <param name="nInstanceID">client application instance id
        /// this is for future multiple instance feature support, 
        /// for now always use 0</param>
        public void Init(SALicServerInfo oServer, string strName, int nInstanceID, string strHostKey)
        {
            m_oServer = oServer;
            m_strName = strName;
            m_nInstanceID = nInstanceID;
            m_strHostName = strHostKey;
        }

        /// <summary>
        /// Dispose objects and call shut down.
        /// </summary>
        public void Dispose()
        {
            //dispose of license object
            if (m_lSALicenseServiceObjectKey != -1)
                try { this.Execute(Galtarix.SAL.Client.Constants.SALicOperationEnum.Dispose); } catch { }
            // The fields are reset even if the remote Dispose failed, so the object always reads
            // as invalid afterwards.
            m_lSALicenseServiceObjectKey = -1;
            m_oServerBootGuid = Guid.Empty;
            m_oWsdlService = null;
        }

        public virtual string HostKey
        {
            get
            {
                return m_strHostName;
            }
        }

        public bool IsInvalid()
        {
            // The connection is usable only when all three hold: a proxy exists, a server key was
            // obtained, and a boot guid was recorded. Dispose and a failed Connect clear all
            // three.
            return (m_oWsdlService == null || //connect is not initialized
                m_lSALicenseServiceObjectKey == -1 ||
                m_oServerBootGuid.CompareTo(Guid.Empty) == 0);
        }

        /// <summary>
        /// server boot guid which error is correspond to, used for exception only
        /// </summary>
        /// <returns></returns>
        public string ServerBootGuid
        {
            get
            {
                return m_oServerBootGuid.ToString();
            }
        }

        /// <summary>
        /// indicates the number of millisecond for connection to timeout
        /// </summary>
        public int ConnectionTimeoutMilliSeconds
        {
            get
            {
                return this.m_nConnectTimeout;
            }
            set
            {
                this.m_nConnectTimeout = value;
            }
        }

        /// <summary>
        /// using windows proxy or not
        /// </summary>
        private bool m_useDefaultWebProxy=true;
        public bool UseDefaultWebProxy
        {
            get {
                return this.m_useDefaultWebProxy;
            }
            set {
                this.m_useDefaultWebProxy = value;
            }
        }

        /// <summary>
        /// ping the server connection to see if it's still alive
        /// </summary>
        /// <returns>Returns server boot guid</returns>
        public Guid Ping()
        {
            if (null == m_oWsdlService)
                this.CreateWsdlService();
            DateTime oBegin = System.DateTime.Now;
            try
            {
                Guid guid = new Guid(m_oWsdlService.Ping());
                // An empty stored guid means no session has been opened yet, so any guid is
                // accepted. A different non-empty guid means the server has restarted since
                // Connect, and the old key is no longer valid there.
                if (m_oServerBootGuid.CompareTo(Guid.Empty) != 0 &&
                        m_oServerBootGuid.CompareTo(guid) != 0)
                {
                    throw new Galtarix.SAL.Client.SALicClientException(this, Constants.SALicErrorCodes.ServerInvalidConnection);
                }
                return guid;
            }
            catch (Exception)
            {
                TimeSpan ts = DateTime.Now - oBegin;
                throw;
            }
        }

        /// <summary>
        /// Connect to the server once per connection (Init). 
        /// This should be called once before subsequent
        /// calls to Execute. Subsequent calls will be ignored
        /// until Dispose is called.
        /// </summary>
        public void Connect()
        {
            // Releases any server object held from an earlier Connect, so calling Connect again
            // replaces the session instead of leaking it.
            this.Dispose();//release a connection 
            CreateWsdlService();
            try
            {
                GetLicSrvKey();
                //Verify that license supports Multiple Instances.
                if (m_nInstanceID > 0 && !VerifyEnterprise())
                    throw new Galtarix.SAL.Client.SALicClientException(this, Constants.SALicErrorCodes.ClientMultiInstancesNoEnterprise);

            }
            catch
            {
                // Leaves the object in the invalid state, so a half-opened session (key obtained
                // but licence check failed) is released on the server.
                this.Dispose();
                throw;
            }
        }

        #endregion

        /// <summary>
        /// serverName of the license server
        /// </summary>
        public string ServerName
        {
            get
            {
                return m_oServer.Name;
            }
        }

        #endregion


        public object Execute(Constants.SALicOperationEnum eOperation)
        {
            return Execute(eOperation, null);
        }

        public object Execute(Constants.SALicOperationEnum eOperation, object[] oArgArray)
        {
            object[] oRefArgArray = null;
            return Execute(eOperation, oArgArray, ref oRefArgArray);
        }

        public object Execute(Constants.SALicOperationEnum eOperation, object[] oArgArray, ref object[] oRefArgArray)
        {
            System.Exception ex = null;
            object aReturn = Execute(eOperation, oArgArray, ref oRefArgArray, ref ex);
            if (null != ex) //if there was an error, throw exception
                throw ex;
            return aReturn;
        }

        /// <summary>
        /// Server-side errors come back in wcfEx and are handed out through ex with a null return,
        /// not thrown. Transport failures from the SOAP call still throw.
        /// </summary>
        public object Execute(Constants.SALicOperationEnum eOperation, object[] oArgArray, ref object[] oRefArgArray, ref System.Exception ex)
        {
            using (SAKdbLog LOG = new SAKdbLog())
            {
                LOG.Log("Executing operation " + eOperation + " on server " + m_oServer.Name);

                DateTime oBegin = System.DateTime.Now;
                object aReturn = null;
                SALicSrvExceptionWcf wcfEx = null;
                // The server is given the stored key together with the boot guid seen at connect
                // time, so it can reject a key that belongs to an earlier boot.
                this.m_oWsdlService.ExecuteWithException(m_lSALicenseServiceObjectKey, true, m_oServerBootGuid.ToString(),
                    (int)eOperation, true, oArgArray, ref aReturn, ref oRefArgArray, ref wcfEx);
                if (wcfEx != null) //if there was an error, throw exception
                {
                    ex = new Galtarix.SAL.Inf.SALicSrvException(
                        wcfEx.Source, wcfEx.Error, (Galtarix.SAL.Inf.SALicClientErrResponseEnum)wcfEx.ClientResponse, wcfEx.Message, "");
                    TimeSpan oSpan = DateTime.Now - oBegin;
                    LOG.Log("Execution operation failed on server " +
                        m_oServer.Name + " with error " + ex.Message);
                    return null;
                }
                else
                {
                    // These two operations return their data in the ref array rather than in the
                    // return value, so the array is returned in its place.
                    if (eOperation == Constants.SALicOperationEnum.GetLicHosts ||
                        eOperation == Constants.SALicOperationEnum.GetMachineIds)
                        aReturn = oRefArgArray;
                }
                return aReturn;
            }
        }

        /// <summary>
        /// Creates WSDL service.
        /// </summary>
        private void CreateWsdlService()
        {
            if (!UseDefaultWebProxy)
            {
                // This clears the process-wide default proxy, not just this connection's. It also
                // stays cleared for later connections that do ask for the default proxy.
                System.Net.WebRequest.DefaultWebProxy = null;
            }
            //instantiate the WSDL service
            string strURL = string.Format("http://{0}:{1}/ISALWcf/SALIC",
                m_oServer.Name, m_oServer.PortNumber);
            try
            {
                this.m_oWsdlService = new SALicInterface();
                this.m_oWsdlService.Url = strURL;
                // The default of -1 is the infinite timeout of SoapHttpClientProtocol. The value
                // is read when the proxy is created, so a change after Connect has no effect until
                // the next Connect.
                this.m_oWsdlService.Timeout = this.ConnectionTimeoutMilliSeconds;
            }
            catch (Exception e)
            {
                SALicClientException.ThrowLicClientException(this, e);
            }
        }

        /// <summary>
        /// Retreives the contract from the server.
        /// </summary>
        private void GetLicSrvKey()
        {
            using (SAKdbLog LOG = new SAKdbLog())
            {
                DateTime oBegin = System.DateTime.Now;
                try
                {
                    LOG.Log("Connecting to server " + m_oServer.Name + " with timeout " + this.ConnectionTimeoutMilliSeconds + " ms");
                    //call server to initiate contract, getting the guid that identifies the connection
                    string oGuid = m_oServerBootGuid.ToString();//initialize the return value
                    bool bKeySpecified = false;
                    SALicSrvExceptionWcf wcfEx = null;
                    // The server key is written through ref even when wcfEx is set. A failure here
                    // is followed by Dispose in Connect, which then tries to release that key.
                    this.m_oWsdlService.GetLicSrvKeyWithException(HostKey, m_strName,
                        ref m_lSALicenseServiceObjectKey, ref bKeySpecified, ref oGuid, ref wcfEx);
                    LOG.Log("Connected to server " + m_oServer.Name + " with boot guid "
                        + m_oServerBootGuid.ToString() + " service key " + m_lSALicenseServiceObjectKey);
                    if (wcfEx != null)
                    {
                        throw new Galtarix.SAL.Inf.SALicSrvException(
                            wcfEx.Source, wcfEx.Error, (Galtarix.SAL.Inf.SALicClientErrResponseEnum)wcfEx.ClientResponse, wcfEx.Message, "");
                    }
                    // The boot guid is recorded only after the server reported no error, so a
                    // failed connect leaves it empty.
                    m_oServerBootGuid = new Guid(oGuid);

                }
                catch (Exception e)
                {
                    TimeSpan oSpan = DateTime.Now - oBegin;
                    LOG.Log("Connecting to server " + m_oServer.Name + " failed with error " + e.Message);
                    throw;
                }
            }
        }

        private bool VerifyEnterprise()
        {
            try
            {
                int dwLicKeyIndex = 0;
                // Asks for key index 0 of the Enterprise licence. Any server error here ends in an
                // exception, which is what signals "not licensed".
                int licenseId = (int)Constants.SALicenseIds.Enterprise;
                object[] aArgs = { licenseId, dwLicKeyIndex };
                object[] aRefArgs = null;
                this.Execute(Constants.SALicOperationEnum.CheckFeatureLicense, aArgs, ref aRefArgs);
                return true;
            }
            catch (Galtarix.SAL.Inf.SALicSrvException ex)
            {
                int errorNUmber = ex.Error;
                // Only these two error numbers mean the feature is not licensed. Every other error
                // is rethrown, so Connect fails with the original server error.
                if (errorNUmber == 8010 || errorNUmber == 8034)
                    return false;
                else
                    throw;
            }
        }



        //caching of binding tokens for user binding
        class bindTokenInfo
        {
            public long token;
            public Guid serverboot;
        }

        Dictionary<string, bindTokenInfo> m_userTokenMap = new Dictionary<string, bindTokenInfo>();
        /// <summary>
        /// Tokens are cached per user name for the lifetime of this object. They are not tied to
        /// the main session key, and Dispose does not clear them.
        /// </summary>
        private bindTokenInfo GetContractForUser(string user, string debugName)
        {
            //if token was already obtained for that user, use it.
            if (m_userTokenMap.ContainsKey(user))
                return m_userTokenMap[user];

            //contract is not in cache - go and get the contract
            bindTokenInfo newBindInfo = new bindTokenInfo();
            // A new entry's guid is Guid.Empty, so its string form is sent as the starting boot
            // guid.
            string oGuid = newBindInfo.serverboot.ToString();
            bool bKeySpecified = true;
            SALicSrvExceptionWcf wcfEx = null;
            this.m_oWsdlService.GetLicSrvKeyWithException(user, debugName,
                ref newBindInfo.token, ref bKeySpecified, ref oGuid, ref wcfEx);
            if (wcfEx != null)
                throw new Galtarix.SAL.Inf.SALicSrvException(
                    wcfEx.Source, wcfEx.Error, (Galtarix.SAL.Inf.SALicClientErrResponseEnum)wcfEx.ClientResponse, wcfEx.Message, "");
            newBindInfo.serverboot = new Guid(oGuid);

            // Add would throw on a duplicate user. The ContainsKey check above and the Remove
            // before a rebind prevent that.
            m_userTokenMap.Add(user, newBindInfo);//cache this token for user
            return newBindInfo;
        }

        public object executeForUser(string user, string debugName, Constants.SALicOperationEnum eOperation,
           object[] oArgArray, ref object[] oRefArgArray)
        {
            object aReturn = null;
            bindTokenInfo bindInfo = this.GetContractForUser(user, debugName);
            SALicSrvExceptionWcf wcfEx = null;
            this.m_oWsdlService.ExecuteWithException(bindInfo.token, true, bindInfo.serverboot.ToString(),
                (int)eOperation, true, oArgArray, ref aReturn, ref oRefArgArray, ref wcfEx);
            if (wcfEx != null) //if there was an error, throw exception
            {
                // Only error 9004 leads to a rebind. The cached token is dropped, a new one is
                // fetched, and the operation is retried exactly once.
                if (wcfEx.Error == 9004)
                {
                    m_userTokenMap.Remove(user);//remove the token from the list
                    //attempt to re-bind and re-creat the contract
                    bindInfo = this.GetContractForUser(user, debugName);
                    this.m_oWsdlService.ExecuteWithException(bindInfo.token, true, bindInfo.serverboot.ToString(),
                        (int)eOperation, true, oArgArray, ref aReturn, ref oRefArgArray, ref wcfEx);
                    // A second failure is thrown without another retry, so a persistent 9004
                    // cannot loop.
                    if (null != wcfEx) //if there is an error the second time, just throw it
                        throw new Galtarix.SAL.Inf.SALicSrvException(
                        wcfEx.Source, wcfEx.Error, (Galtarix.SAL.Inf.SALicClientErrResponseEnum)wcfEx.ClientResponse, wcfEx.Message, "");
                }
                else//if the error was anything else - just throw it
                    throw new Galtarix.SAL.Inf.SALicSrvException(
                    wcfEx.Source, wcfEx.Error, (Galtarix.SAL.Inf.SALicClientErrResponseEnum)wcfEx.ClientResponse, wcfEx.Message, "");
            }
            return aReturn;
        }
    }
}
