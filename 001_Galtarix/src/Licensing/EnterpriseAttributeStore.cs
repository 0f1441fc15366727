/*
 * Makes the enterprise flag of the license configuration store a no-op: setting a server's flag
 * stores nothing, and reading it gives false for every server name. It also turns a server info
 * array into an XML string. It does this by creating a key/value document, writing the server list
 * into it and returning the document's outer XML.
 */
using System;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using System.Timers;
using System.Xml;
using Galtarix.Licensing;
using Galtarix.Licensing.SharedData;
using Galtarix.SAL.Client;

using Timer = System.Timers.Timer;

namespace Galtarix.Licensing
{
    using Galtarix.SAL.Common;

    /// <summary>
    /// License configuration store on top of the server list that treats no server as an enterprise server.
    /// </summary>
    partial class EnterpriseAttributeStore : ServerListBase, ILicenseConfigStore
    {
        private static DateTime? cachedTimestamp;

        public void SetEnterpriseAttribute(string strServerName, bool bEnterprise)
        {
        }

        public bool GetEnterpriseAttribute(string strServerName)
        {
            return false;
        }

        private static string GetKeyValueXmlString(SALicServerInfoArray serverInfo)
        {
            try
            {
                XmlDocument xmlDoc = CreateKeyValueXmlDocument();

                WriteServerListToXml(serverInfo, xmlDoc);

                string output = xmlDoc.OuterXml;
                return output;
            }
            catch (Exception)
            {
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see the failure from document creation or writing unchanged.
                throw;
            }
        }
    }
}
