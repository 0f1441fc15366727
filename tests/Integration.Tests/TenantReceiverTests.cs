namespace Galtarix.Reporting.Tests.Integration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;

    using Azure.Storage.Queues;
    using Galtarix.Reporting.ETLAgent;
    using Galtarix.Reporting.ETLAgent.Core.Config;
    using Galtarix.Reporting.ETLAgent.Core.DataAccess;
    using Galtarix.Reporting.Integration.DTO.Interfaces;

    using Xunit;

    /// <summary>
    /// Tenant mode against Azurite's queue service on 127.0.0.1:10001, which .ci/run starts.
    /// </summary>
    public class TenantReceiverTests
    {
        private const string Ns = "www.galtarix.com/reporting/integration";

        [Fact]
        public void TheTenantsMessagesAreReceivedConfirmedDelayedAndQuarantined()
        {
            // The agent's own settings file, with a tenant of this test's own and no WSA.
            string tenant = "tenant" + Guid.NewGuid().ToString("N").Substring(0, 12);
            string settingsFile = Path.Combine(Path.GetTempPath(), tenant + ".config");
            File.WriteAllText(settingsFile, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ETLAgent.config"))
                .Replace("\"TenantCode\" value=\"\"", "\"TenantCode\" value=\"" + tenant + "\"")
                .Replace("http://127.0.0.1:8765/wsa/", ""));
            var config = new FileConfiguration(settingsFile);
            IDataReceiver receiver = new DBProviderFactory(config).GetWSAReceiver().Single();
            var queue = new QueueClient(config.StorageConnectionString, tenant);
            queue.SendMessage("<kc_bat_act xmlns=\"" + Ns + "\"><kc_bat_act_id>K1</kc_bat_act_id></kc_bat_act>");
            queue.SendMessage("<adm_act xmlns=\"" + Ns + "\"><adm_act_id>A1</adm_act_id></adm_act>");

            List<object> data;
            List<string> ids;
            receiver.Receive(out data, out ids);

            Assert.Equal("K1", Assert.IsAssignableFrom<IKcBatchAction>(data[0]).KcBatchActionId);
            Assert.Equal("A1", Assert.IsAssignableFrom<IAdminAction>(data[1]).AdminActionId);

            receiver.Confirm(new List<string> { ids[0] });
            receiver.Delay(new List<string> { ids[1] });
            receiver.Receive(out data, out ids);
            Assert.Empty(data);

            Thread.Sleep(TimeSpan.FromSeconds(6));
            receiver.Receive(out data, out ids);
            Assert.Equal("A1", ((IAdminAction)data.Single()).AdminActionId);

            receiver.Reject(ids);
            Assert.Empty(queue.ReceiveMessages(32).Value);
            Assert.Contains("A1", new QueueClient(config.StorageConnectionString, tenant + "-quarantine").ReceiveMessages().Value.Single().MessageText);
            File.Delete(settingsFile);
        }
    }
}
