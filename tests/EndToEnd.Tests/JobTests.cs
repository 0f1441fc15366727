namespace Galtarix.Reporting.Tests.EndToEnd
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Xml.Linq;

    using Galtarix.Reporting.Common.Logging;
    using Galtarix.Reporting.ETLAgent;
    using Galtarix.Reporting.ETLAgent.Core.Config;
    using Galtarix.Reporting.ETLAgent.Core.DataAccess;
    using Galtarix.Reporting.ETLAgent.Core.Tasks;
    using WsaService;

    using Xunit;

    using Semaphore = Galtarix.Reporting.ETLAgent.Core.Threading.Semaphore;

    /// <summary>
    /// The agent's data jobs on PostgreSQL with the schema that setup.sh loads, through the tasks as
    /// the start creates them, on the shipped settings file pointed at a WSA stand-in of the test's
    /// own. The messages carry ids of the test's own (the batch and document ids are GUIDs, as the
    /// warehouse load expects), and the test removes the rows it staged and loaded.
    /// </summary>
    public class JobTests : IDisposable
    {
        private readonly string _id = Guid.NewGuid().ToString();
        private readonly string _doc = Guid.NewGuid().ToString();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "e2e_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> _configPaths = new List<string>();
        private readonly string _prefix;
        private readonly WsaMessageService _wsa;
        private readonly IConfiguration _config;
        private readonly IDBMSProvider _staging;
        private readonly IDBMSProvider _warehouse;
        private IServiceTask _failover;

        public JobTests()
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            _prefix = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/wsa/";
            port.Stop();
            _wsa = new WsaMessageService(_prefix, _folder);
            _wsa.Start();

            _config = this.Settings();
            LogRegistry.ConfigureLogger(_config.GetLogConfigPath(), _config.GetLogFilePath());
            var factory = new DBProviderFactory(_config);
            _staging = factory.GetStagingDatabaseProvider();
            _warehouse = factory.GetWHDatabaseProvider();
            _staging.GetConnection();
            _warehouse.GetConnection();
        }

        public void Dispose()
        {
            _wsa.Stop();
            _failover?.FinalizeTask();
            Directory.Delete(_folder, true);
            _configPaths.ForEach(File.Delete);
            // Staging keys continue from the largest in each table, so no child row may outlive its
            // parent: the next parent would take over its key.
            foreach (string table in new[] { "status_kc_doc_field", "status_kc_doc_page" })
                this.Staged("delete from " + table + " where status_kc_doc_key in (select status_kc_doc_key from status_kc_doc where kc_doc_id = :id)", _doc);
            this.Staged("delete from status_kc_doc where kc_doc_id = :id", _doc);
            foreach (string table in new[] { "batch_field", "folder" })
                this.Staged("delete from " + table + " where parent_alt_key like :id", "KBA-" + _id + "%");
            this.Staged("delete from kc_batch_action where kc_batch_action_id like :id", "KBA-" + _id + "%");
            foreach (string kind in new[] { "batch", "folder", "doc", "page", "field", "general" })
                this.Staged("delete from change_details_" + kind + "_act where parent_alt_key = :id", "BE-" + _id);
            this.Staged("delete from batch_edit where batch_edit_id = :id", "BE-" + _id);
            this.Staged("delete from admin_action where admin_action_id = :id", "AA-" + _id);
            this.Staged("delete from workstation where machine_name = :id", "PC-" + _id);
            const string OfBatch = " where batch_key in (select batch_key from batch_dim where batch_id = :id)";
            foreach (string fact in new[] { "batch_accum_fact", "batch_field_fact", "batch_sess_snapshot_fact", "doc_sess_snapshot_fact", "doc_accum_fact", "field_accum_fact", "field_aggregate_fact" })
                this.InWarehouse("delete from " + fact + OfBatch, _id);
            this.InWarehouse("delete from doc_export_fact where doc_key in (select doc_key from doc_dim where doc_id = :id)", _doc);
            this.InWarehouse("delete from object_audit_fact where machine_key in (select machine_key from machine_dim where machine_name = :id)", "PC-" + _id);
            this.InWarehouse("delete from batch_edit_fact where batch_edit_id = :id", "BE-" + _id);
            this.InWarehouse("delete from admin_audit_fact where admin_audit_id = :id", "AA-" + _id);
            this.InWarehouse("delete from page_dim where page_id = :id", "P-" + _id);
            this.InWarehouse("delete from doc_dim where doc_id = :id", _doc);
            this.InWarehouse("delete from batch_dim where batch_id = :id", _id);
            this.InWarehouse("delete from field_dim where field_name = :id", "Amount-" + _id);
            this.InWarehouse("delete from machine_dim where machine_name = :id", "PC-" + _id);
            _staging.CloseConnection();
            _warehouse.CloseConnection();
        }

        [Fact]
        public void MqStagingStagesTheThreeKindsOfMessageAndConfirmsThem()
        {
            this.Queue("kc_batch_action", "batch_edit", "admin_action");

            this.RunMqStaging();

            Assert.Equal(1, this.Staged("kc_batch_action where kc_batch_action_id = :id", "KBA-" + _id));
            Assert.Equal(1, this.Staged("batch_field where parent_alt_key = :id", "KBA-" + _id));
            Assert.Equal(1, this.Staged("folder where parent_alt_key = :id", "KBA-" + _id));
            Assert.Equal(1, this.Staged("status_kc_doc where kc_doc_id = :id", _doc));
            Assert.Equal(1, this.Staged("status_kc_doc_field f join status_kc_doc d on d.status_kc_doc_key = f.status_kc_doc_key where d.kc_doc_id = :id", _doc));
            Assert.Equal(1, this.Staged("status_kc_doc_page where page_id = :id", "P-" + _id));
            Assert.Equal(1, this.Staged("batch_edit where batch_edit_id = :id", "BE-" + _id));
            foreach (string kind in new[] { "batch", "folder", "doc", "page", "field", "general" })
                Assert.Equal(1, this.Staged("change_details_" + kind + "_act where parent_alt_key = :id", "BE-" + _id));
            Assert.Equal(1, this.Staged("admin_action where admin_action_id = :id", "AA-" + _id));
            Assert.Equal(1, this.Staged("workstation where machine_name = :id", "PC-" + _id));
            Assert.Empty(Directory.GetFiles(_folder, "*.xml"));
        }

        [Fact]
        public void AMessageSentAgainIsDiscardedWhileStagedAndFlaggedAsADuplicateOnceLoaded()
        {
            this.Queue("kc_batch_action");
            this.RunMqStaging();
            this.Queue("kc_batch_action");
            this.RunMqStaging();

            Assert.Equal(1, this.Staged("kc_batch_action where kc_batch_action_id = :id", "KBA-" + _id));
            Assert.Equal(1, this.Staged("status_kc_doc where kc_doc_id = :id", _doc));
            Assert.Empty(Directory.GetFiles(_folder, "*.xml"));

            // Loaded, and its staged rows deleted as old: sent again, it is staged, and the warehouse job flags it.
            Assert.Equal(TaskExitCode.Success, EtlTaskFactory.CreateWarehouseTask(this.Settings("DeleteStagingDataOlderThanDays", "1")).Execute());
            this.Queue("kc_batch_action");
            this.RunMqStaging();
            Assert.Equal(TaskExitCode.Success, EtlTaskFactory.CreateWarehouseTask(_config).Execute());

            Assert.Equal(1, this.Staged("kc_batch_action where etl_job_status = 3 and kc_batch_action_id = :id", "KBA-" + _id));
            Assert.Equal(1, this.InWarehouse("batch_sess_snapshot_fact f where batch_sess_id = :id", "KBA-" + _id));
        }

        /// <summary>A confirmation that failed waits in wsa_confirm_retry and goes through on the next run.</summary>
        [Fact]
        public void AFailedConfirmationIsRetriedOnTheNextRun()
        {
            this.Queue("admin_action");
            IDataReceiver receiver = new DBProviderFactory(_config).GetWSAReceiver()[0];
            List<object> data;
            List<string> ids;
            receiver.Receive(out data, out ids);
            receiver.SetupConfirmRetry(ids);
            Assert.Equal(1, this.Staged("wsa_confirm_retry where correl_id = :id", ids[0]));

            this.RunMqStaging();

            Assert.Equal(0, this.Staged("wsa_confirm_retry where correl_id = :id", ids[0]));
            Assert.Empty(Directory.GetFiles(_folder, "*.xml"));
        }

        /// <summary>A confirmation that keeps failing leaves wsa_confirm_retry once it has been retried the most times.</summary>
        [Fact]
        public void AConfirmationThatKeepsFailingIsDroppedAfterTheMostRetries()
        {
            IDataReceiver receiver = new DBProviderFactory(_config).GetWSAReceiver()[0];
            receiver.SetupConfirmRetry(new List<string> { "KBA-" + _id });
            _wsa.Stop();

            for (int i = 0; i < _config.GetMaxConfirmRetries(); i++)
                receiver.ProcessRetryQueues();

            Assert.Equal(0, this.Staged("wsa_confirm_retry where correl_id = :id", "KBA-" + _id));
        }

        /// <summary>A batch action without an id cannot be loaded: it stays queued for a later run.</summary>
        [Fact]
        public void AMessageThatCannotBeLoadedIsDelayed()
        {
            this.Queue("kc_batch_action");
            string file = Directory.GetFiles(_folder, "*.xml")[0];
            File.WriteAllText(file, File.ReadAllText(file).Replace("KBA-" + _id, " "));

            this.RunMqStaging();

            Assert.Equal(0, this.Staged("status_kc_doc where kc_doc_id = :id", _doc));
            Assert.True(File.Exists(file));
            Assert.False(Directory.Exists(_wsa.QuarantineFolder));
        }

        [Fact]
        public void WarehouseEtlMovesTheStagedRowsIntoDimensionsAndFactsAndPurgesOldData()
        {
            this.Queue("kc_batch_action", "batch_edit", "admin_action");
            this.RunMqStaging();

            Assert.Equal(TaskExitCode.Success, EtlTaskFactory.CreateWarehouseTask(_config).Execute());

            Assert.Equal(1, this.Staged("kc_batch_action where etl_job_status = 2 and session_kc_batch_id = :id", _id));
            Assert.Equal(1, this.Staged("batch_edit where etl_job_status = 2 and session_kc_batch_id = :id", _id));
            Assert.Equal(1, this.Staged("admin_action where etl_job_status = 2 and admin_action_id = :id", "AA-" + _id));
            const string Batch = " join batch_dim b on b.batch_key = f.batch_key where b.batch_id = :id";
            const string Doc = " join doc_dim d on d.doc_key = f.doc_key where d.doc_id = :id";
            Assert.Equal(1, this.InWarehouse("batch_dim f where batch_id = :id", _id));
            Assert.Equal(1, this.InWarehouse("doc_dim f where doc_id = :id", _doc));
            Assert.Equal(1, this.InWarehouse("page_dim f where page_id = :id", "P-" + _id));
            Assert.Equal(1, this.InWarehouse("field_dim f where field_name = :id", "Amount-" + _id));
            Assert.Equal(1, this.InWarehouse("machine_dim f where machine_name = :id", "PC-" + _id));
            Assert.Equal(1, this.InWarehouse("batch_sess_snapshot_fact f where batch_sess_id = :id", "KBA-" + _id));
            Assert.Equal(1, this.InWarehouse("doc_sess_snapshot_fact f" + Doc, _doc));
            Assert.Equal(1, this.InWarehouse("batch_accum_fact f" + Batch, _id));
            Assert.Equal(1, this.InWarehouse("batch_field_fact f" + Batch, _id));
            Assert.Equal(1, this.InWarehouse("doc_accum_fact f" + Doc, _doc));
            Assert.Equal(1, this.InWarehouse("field_accum_fact f" + Doc, _doc));
            Assert.Equal(1, this.InWarehouse("field_aggregate_fact f" + Batch, _id));
            Assert.Equal(1, this.InWarehouse("doc_export_fact f" + Doc, _doc));
            // The session itself and the batch, folder, document, page and general change details.
            Assert.Equal(6, this.InWarehouse("object_audit_fact f join machine_dim m on m.machine_key = f.machine_key where m.machine_name = :id", "PC-" + _id));
            Assert.Equal(1, this.InWarehouse("batch_edit_fact f where batch_edit_id = :id", "BE-" + _id));
            Assert.Equal(1, this.InWarehouse("admin_audit_fact f where admin_audit_id = :id", "AA-" + _id));
            Assert.Equal(1, this.InWarehouse("etl_job j where j.etl_job_key = (select etl_job_key from batch_sess_snapshot_fact where batch_sess_id = :id)" +
                                             " and exists (select 1 from etl_job_details t where t.etl_job_key = j.etl_job_key)", "KBA-" + _id));

            // The messages are two days old: a day's limit removes them, the shipped limits kept them.
            var purging = this.Settings("DeleteStagingDataOlderThanDays", "1", "PurgeIntervalForFieldData", "1");
            Assert.Equal(TaskExitCode.Success, EtlTaskFactory.CreateWarehouseTask(purging).Execute());

            Assert.Equal(0, this.Staged("kc_batch_action where session_kc_batch_id = :id", _id));
            Assert.Equal(0, this.Staged("status_kc_doc where kc_doc_id = :id", _doc));
            Assert.Equal(0, this.Staged("batch_edit where session_kc_batch_id = :id", _id));
            Assert.Equal(0, this.Staged("admin_action where admin_action_id = :id", "AA-" + _id));
            Assert.Equal(0, this.InWarehouse("field_accum_fact f" + Doc, _doc));
        }

        /// <summary>A batch field sent without a value is staged with the value "Not set".</summary>
        [Fact]
        public void ABatchFieldWithoutAValueIsStaged()
        {
            this.Queue("kc_batch_action");
            string file = Directory.GetFiles(_folder, "*.xml")[0];
            File.WriteAllText(file, File.ReadAllText(file).Replace("<fie_val>42</fie_val></bat_fie>", "</bat_fie>"));

            this.RunMqStaging();

            Assert.Equal(1, this.Staged("batch_field where field_value = 'Not set' and parent_alt_key = :id", "KBA-" + _id));
        }

        /// <summary>A later session of a loaded batch updates its page, with the job key of the run that loads it.</summary>
        [Fact]
        public void AReloadedPageTakesTheJobKeyOfTheRunThatLoadsIt()
        {
            this.Queue("kc_batch_action");
            this.RunMqStaging();
            Assert.Equal(TaskExitCode.Success, EtlTaskFactory.CreateWarehouseTask(_config).Execute());
            this.Queue("kc_batch_action");
            string file = Directory.GetFiles(_folder, "*.xml")[0];
            File.WriteAllText(file, File.ReadAllText(file).Replace("KBA-" + _id, "KBA-" + _id + "-2").Replace("T10:05:00", "T11:05:00"));
            this.RunMqStaging();

            Assert.Equal(TaskExitCode.Success, EtlTaskFactory.CreateWarehouseTask(_config).Execute());

            Assert.Equal(1, this.InWarehouse("page_dim p join batch_sess_snapshot_fact f on f.batch_key = p.batch_key and f.etl_job_key = p.etl_job_key where f.batch_sess_id = :id", "KBA-" + _id + "-2"));
        }

        /// <summary>A later recognition session of a loaded field keeps the values of its first recognition.</summary>
        [Fact]
        public void ALaterRecognitionKeepsTheFirstRecognitionValues()
        {
            foreach (string session in new[] { "", "-2" })
            {
                this.Queue("kc_batch_action");
                string file = Directory.GetFiles(_folder, "*.xml")[0];
                string text = File.ReadAllText(file).Replace("s_typ_is_val", "s_typ_is_rec");
                File.WriteAllText(file, session == "" ? text : text.Replace("KBA-" + _id, "KBA-" + _id + session).Replace("T10:05:00", "T11:05:00").Replace("<rec_con_per>90", "<rec_con_per>50"));
                this.RunMqStaging();
                Assert.Equal(TaskExitCode.Success, EtlTaskFactory.CreateWarehouseTask(_config).Execute());
            }

            Assert.Equal(1, this.InWarehouse("field_accum_fact f join doc_dim d on d.doc_key = f.doc_key where f.field_confidence_perc = 90 and d.doc_id = :id", _doc));
        }

        [Fact]
        public void AStandbyAgentTakesOverWhenThePrimaryStopsCheckingIn()
        {
            this.BecomePrimary();
            var standby = EtlTaskFactory.CreateFailoverTask(_config, "EndToEndStandby");

            standby.Execute();
            Assert.False(Semaphore.GetInstance().IsMePrimary);
            Thread.Sleep((_config.GetFailoverTimeoutSeconds() + 1) * 1000);
            standby.Execute();

            Assert.True(Semaphore.GetInstance().IsMePrimary);
            Assert.Equal(Dns.GetHostName() + "_EndToEndStandby", _warehouse.ExecuteScalarString("select etl_agent_id from etl_failover where etl_failover_key = 1"), true);
            standby.FinalizeTask();
        }

        /// <summary>
        /// The shipped settings file with the test's WSA stand-in, a short failover timeout, no wait
        /// between warehouse jobs and no wait between confirm retries, then the given key-value pairs.
        /// </summary>
        private IConfiguration Settings(params string[] keyValues)
        {
            var values = new Dictionary<string, string>
            {
                { "WSAUrl", _prefix }, { "FailoverTimeoutSeconds", "3" }, { "WaitTimeBetweenJobsSec", "0" }, { "ConfirmRetryIntervalMinutes", "0" },
            };
            for (int i = 0; i < keyValues.Length; i += 2)
                values[keyValues[i]] = keyValues[i + 1];
            var settings = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ETLAgent.config"));
            foreach (var setting in settings.Root.Element("appSettings").Elements("add"))
            {
                string value;
                if (values.TryGetValue((string)setting.Attribute("key"), out value))
                    setting.SetAttributeValue("value", value);
            }
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "e2e_" + Guid.NewGuid().ToString("N") + ".config");
            settings.Save(path);
            _configPaths.Add(path);
            return new FileConfiguration(path);
        }

        /// <summary>Queues the named messages of Messages/, with this test's ids, dated two days ago.</summary>
        private void Queue(params string[] messages)
        {
            foreach (string message in messages)
            {
                string text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Messages", message + ".xml"))
                    .Replace("{id}", _id).Replace("{doc}", _doc).Replace("{date}", DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd"));
                File.WriteAllText(Path.Combine(_folder, message + "_" + Guid.NewGuid().ToString("N") + ".xml"), text);
            }
        }

        private void RunMqStaging()
        {
            this.BecomePrimary();
            Assert.Equal(TaskExitCode.Success, EtlTaskFactory.CreateMqStagingTask(_config).Execute());
        }

        /// <summary>
        /// Checks in through the failover task until this agent holds the primary role; another
        /// test assembly's agent may hold it until it checks out or its timeout passes.
        /// </summary>
        private void BecomePrimary()
        {
            _failover = _failover ?? EtlTaskFactory.CreateFailoverTask(_config, "EndToEnd");
            var deadline = DateTime.Now.AddSeconds(90);
            while (_failover.Execute() == TaskExitCode.Success && !Semaphore.GetInstance().IsMePrimary && DateTime.Now < deadline)
                Thread.Sleep(1000);
            Assert.True(Semaphore.GetInstance().IsMePrimary);
        }

        /// <summary>Counts the warehouse rows, or runs the given delete.</summary>
        private int InWarehouse(string fromWhere, string id)
        {
            var parameter = _warehouse.CreateParameter("id", id);
            return fromWhere.StartsWith("delete") ? _warehouse.ExecuteNonQuery(fromWhere, parameter) : _warehouse.ExecuteScalarInt("select count(*) from " + fromWhere, parameter);
        }

        /// <summary>Counts the staged rows, or runs the given delete.</summary>
        private int Staged(string fromWhere, string id)
        {
            var parameter = _staging.CreateParameter("id", id);
            return fromWhere.StartsWith("delete") ? _staging.ExecuteNonQuery(fromWhere, parameter) : _staging.ExecuteScalarInt("select count(*) from " + fromWhere, parameter);
        }
    }
}
