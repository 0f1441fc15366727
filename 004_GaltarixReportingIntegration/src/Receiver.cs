using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO;

namespace Galtarix.Reporting.Integration
{
    /// <summary>
    /// Receives the reporting messages from a message service and tells it what became of them.
    /// </summary>
    public abstract class Receiver
    {
        /// <summary>
        /// The message class of each root element; the serializers are made once, as they are
        /// costly to build.
        /// </summary>
        private static readonly Dictionary<string, XmlSerializer> Serializers = new Dictionary<string, XmlSerializer>
        {
            { "kc_bat_act", new XmlSerializer(typeof(KcBatchAction)) },
            { "bat_edi", new XmlSerializer(typeof(BatchEdit)) },
            { "adm_act", new XmlSerializer(typeof(AdminAction)) },
        };

        /// <summary>
        /// A receiver for the WSA message service at the url.
        /// </summary>
        /// <param name="wsaUrl">The service's base url, such as http://127.0.0.1:8765/wsa/.</param>
        /// <param name="configurationPath">The agent's configuration folder; the WSA receiver needs nothing from it.</param>
        public static Receiver CreateWsaReceiver(string wsaUrl, string configurationPath)
        {
            return new WsaReceiver(wsaUrl);
        }

        /// <summary>
        /// A receiver for a tenant's messages in Azure storage; the tenant is set up first by
        /// <see cref="Reporting.InitializeTenant"/>.
        /// </summary>
        public static Receiver CreateAzureReceiver(string tenantCode)
        {
            Reporting.TenantSettings tenant = Reporting.GetTenant(tenantCode);
            if (tenant == null)
                throw new InvalidOperationException("Tenant " + tenantCode + " is not initialized: call Reporting.InitializeTenant first.");
            return new AzureReceiver(tenantCode, tenant.StorageConnectionString, tenant.RetryPolicy);
        }

        /// <summary>
        /// Takes up to batchSize messages. Each one comes with its correlation id: a message class
        /// (KcBatchAction, BatchEdit or AdminAction), or the message's own text when it cannot be read.
        /// </summary>
        public abstract void ReceiveBulkData(int batchSize, out List<object> data, out List<string> correlationIds);

        /// <summary>
        /// Confirms, delays or quarantines the messages with these correlation ids; null or none is
        /// nothing to do. Answers true when the service took the request.
        /// </summary>
        public abstract bool ConfirmMessages(List<string> correlationIds, ConfirmActions action);

        /// <summary>
        /// The message class that the root element names, read from the text; the text itself when
        /// it is no message of a known kind, so that the caller can pass it over.
        /// </summary>
        protected static object ReadMessage(string text)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(text), settings))
                {
                    reader.MoveToContent();
                    XmlSerializer serializer;
                    if (Serializers.TryGetValue(reader.LocalName, out serializer) && serializer.CanDeserialize(reader))
                        return serializer.Deserialize(reader);
                }
            }
            catch (XmlException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            return text;
        }
    }
}
