namespace Galtarix.Reporting.Tests.Agent
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Threading;

    using Galtarix.Reporting.ETLAgent;
    using Galtarix.Reporting.ETLAgent.Core.Config;
    using Galtarix.Reporting.ETLAgent.Core.Util;

    using Xunit;

    using Semaphore = Galtarix.Reporting.ETLAgent.Core.Threading.Semaphore;

    public class EtlAgentTests
    {
        /// <summary>
        /// Needs PostgreSQL with the warehouse schema, as the shipped settings file describes it.
        /// </summary>
        [Fact]
        public void StartTakesThePrimaryRoleAndStopHandsItBack()
        {
            var config = new FileConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ETLAgent.config"));
            var agent = new EtlAgent(config, "AgentTests");

            agent.Start();
            // An agent that stopped without checking out holds the role until the failover timeout.
            var deadline = DateTime.Now.AddSeconds(config.GetFailoverTimeoutSeconds() + 30);
            while (!Semaphore.GetInstance().IsMePrimary && DateTime.Now < deadline)
            {
                Thread.Sleep(500);
            }
            Assert.Equal(Dns.GetHostName() + "_AgentTests", ReadPrimaryServiceId(config), true);

            var stopwatch = Stopwatch.StartNew();
            agent.Stop();
            Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(30), "Stop took " + stopwatch.Elapsed);
            Assert.False(Semaphore.GetInstance().IsMePrimary);
            Assert.Equal(DBDataUtil.GetDefaultValue(), ReadPrimaryServiceId(config));
        }

        private static string ReadPrimaryServiceId(IConfiguration config)
        {
            var whProvider = new DBProviderFactory(config).GetWHDatabaseProvider();
            whProvider.GetConnection();
            try
            {
                return whProvider.ExecuteScalarString("select etl_agent_id from etl_failover where etl_failover_key = 1");
            }
            finally
            {
                whProvider.CloseConnection();
            }
        }
    }
}
