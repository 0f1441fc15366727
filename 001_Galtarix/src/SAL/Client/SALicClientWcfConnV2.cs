using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Text;
using Galtarix.SAL.Team.Services;
using Galtarix.SAL.Client.Constants;
using Galtarix.SAL.Common;
using Galtarix.SAL.Inf;

namespace Galtarix.SAL.Client
{
    class SALicClientWcfConnV2 : SALicClientWcfConnV1
    {
        bool m_bStateless;

        public SALicClientWcfConnV2(SALicServerInfo oServer, string strName, int nInstanceID, string strHostName, bool bStateless,
            Version oServerFileVersion) : base(oServer, strName, nInstanceID, strHostName, oServerFileVersion)
        {
            m_bStateless = bStateless;
        }

        public override bool IsInvalid()
        {
            // A faulted WCF channel cannot be reused, so it counts as invalid and must be
            // recreated.
            return null == m_oWcf || m_oWcf.State == CommunicationState.Faulted;
        }

        protected override void GetLicServerConnHandle()
        {

        }

        protected override void ValidateConnection()
        {
            // we don't need to validate here. This is a new service so every request is stateless
        }

        public override object Execute(SALicOperationEnum eOperation, object[] oArgArray, ref object[] oRefArgArray, ref Exception ex)
        {

            using( var kdbLog = new SAKdbLog())
            {

            kdbLog.Log ( "SALicClientWcfConnV2.Execute() op: " + eOperation.ToString() + ", SALicServerInfo.Name: " + m_oServerInfo.Name );
                    
            DateTime start = DateTime.Now;
            object result = null;
            try 
	        {
                // The server key and boot GUID are passed by ref, so the server can update them on
                // each call. The stateless flag is sent with every request.
                result = m_oWcf.Execute2(m_strHostName, m_strName, ref m_lSrvKey, ref m_oServerBootGuid,
                    DateTime.Now, (ACLicInf.LicOperationEnum)eOperation, m_bStateless, oArgArray, ref oRefArgArray);
	        }
	        catch (FaultException<SALicSrvExceptionWcf> e)
	        {
                // changed From SALicClientWcfConn to Execute2(), start from V2
                ex = new SALicSrvException(e.Source, e.Detail.Error, e.Detail.ClientResponse, e.Detail.Message, string.Empty);
                TimeSpan elapsed = DateTime.Now - start;

                kdbLog.Log("SALicClientWcfConnV2.Execute(), SALicServerInfo.Name: " + m_oServerInfo.Name + ", Exception: " + ex.Message);
                // A server fault is reported through ex and a null result rather than thrown.
                // Other exceptions still propagate.
                return null;
	        }

            // For these operations the data comes back in the ref arguments, so the ref array is
            // returned as the result.
            if(eOperation == SALicOperationEnum.GetLicHosts || eOperation==SALicOperationEnum.GetMachineIds)
            {
                result = oRefArgArray;
            }
            return result;
            } // end of using
        }

        /// <summary>
        /// Address of the server's version text, beside the service endpoint and with the same
        /// scheme.
        /// </summary>
        internal static string getURL(SALicServerInfo serverInfo)
        {
            bool https = serverInfo.EnableHttps || serverInfo.PortNumber == SALicServerInfo.WCF_HTTPS_DEFAULT_PORT;
            return string.Format("{0}://{1}:{2}/GaltarixED/Version", https ? "https" : "http", serverInfo.Name, serverInfo.PortNumber);
        }

        internal static Version GetServerFileVersion( SALicServerInfo serverInfo, int delaySecondsOnServer)
        {
            using ( var kdbLog = new SAKdbLog())
            {
            var webReqObj = (HttpWebRequest)WebRequest.Create( getURL( serverInfo));
            // Set the timeout to the WCF binding delay, otherwise we would wait for 300 seconds which is the default web request time.
            webReqObj.Timeout = 1000 * delaySecondsOnServer;
            kdbLog.LogVariable("webReqObj.Timeout", webReqObj.Timeout);
            HttpWebResponse webResp = null;
            try
            {
                webResp = (HttpWebResponse)webReqObj.GetResponse();
                // Throws if the response names no known character set.
                var encode = Encoding.GetEncoding(webResp.CharacterSet);

                string version;
                using (var stream = webResp.GetResponseStream())
                {
                    using (var strInp = new StreamReader(stream, encode))
                    {
                        version = strInp.ReadToEnd();
                    }																			
                }
                // The server returns text such as "v2.8.0"; every 'v' is removed before parsing.
                return new Version(version.Replace( "v", string.Empty));
            }
            catch (WebException exp)
            {
                var respWeb = exp.Response as HttpWebResponse;
                webResp = respWeb;
                if (respWeb != null)
                {
                    // 404 = License server < 2.8.0; this is an expected possibility and allowed.
                    // 400 = Bad request, possibly an OAuth exception. On a 2.8.0 server, such a request here would mean the server is not new enough.
                    if (respWeb.StatusCode == HttpStatusCode.NotFound 
                        || respWeb.StatusCode == HttpStatusCode.BadRequest)
                    {
                        // Servers that do not expose the version endpoint are treated as the V2
                        // service major version. Any other web error is rethrown.
                        return new Version( SALicVersionInfo.SERVICE_MAJOR_VERSION_FOR_V2_SERVICE);
                    }
                }
                throw;
            }
            finally
            {
                if (webResp != null)
                {
                    // Closed in finally so the connection is released on both success and error.
                    webResp.Close();
                }
            }
            } // end of using

        }
    } // end of class SALicClientWcfConnV2
} // end of namespace
