namespace Galtarix.Reporting.Tests.Database
{
    using System;
    using System.Data;
    using System.IO;

    using Galtarix.Reporting.ETLAgent;
    using Galtarix.Reporting.ETLAgent.Core.Config;
    using Galtarix.Reporting.ETLAgent.Core.DataAccess;
    using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
    using Galtarix.Reporting.ETLAgent.Core.Staging.DataTables;
    using Galtarix.Reporting.ETLAgent.Core.Warehouse.ETLTask;
    using Galtarix.Reporting.ETLAgent.Core.Warehouse.Extract;
    using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact;
    using Galtarix.Reporting.ETLAgent.Core.Warehouse.Load;
    using Galtarix.Reporting.Integration.DTO;

    using Xunit;

    /// <summary>
    /// The agent's Oracle provider on PostgreSQL through the Oracle.DataAccess stand-in, as the
    /// shipped settings file describes it. Needs PostgreSQL with the schema that setup.sh loads.
    /// </summary>
    public class OracleProviderTests : IDisposable
    {
        private readonly DBProviderFactory _factory;
        private readonly IDBMSProvider _staging;
        private readonly IDBMSProvider _warehouse;

        public OracleProviderTests()
        {
            _factory = new DBProviderFactory(new FileConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ETLAgent.config")));
            _staging = _factory.GetStagingDatabaseProvider();
            _warehouse = _factory.GetWHDatabaseProvider();
            _staging.GetConnection();
            _warehouse.GetConnection();
        }

        public void Dispose()
        {
            _staging.CloseConnection();
            _warehouse.CloseConnection();
        }

        /// <summary>
        /// ExecuteMergeQuery's row-count block, and Oracle's "when matched then update ... where":
        /// a matched workstation changes only for a later call.
        /// </summary>
        [Fact]
        public void WorkstationMergeCountsTheRowsItChanges()
        {
            string machine = "ws_" + Guid.NewGuid().ToString("N");
            var task = new LoadWorkstationEx(new LoadWorkstation());

            Assert.Equal(1, LoadWorkstation(task, machine, new DateTime(2024, 5, 1)));
            Assert.Equal(0, LoadWorkstation(task, machine, new DateTime(2024, 4, 1)));
            Assert.Equal(1, LoadWorkstation(task, machine, new DateTime(2024, 6, 1)));
            Assert.Equal(1, _staging.ExecuteScalarInt("select count(*) from workstation where machine_name = :machine_name and call_date = :call_date",
                                                      _staging.CreateParameter("machine_name", machine), _staging.CreateParameter("call_date", new DateTime(2024, 6, 1))));
        }

        /// <summary>An admin action that is staged already is flagged by LoadAdminActionEx and not inserted again.</summary>
        [Fact]
        public void AnAdminActionStagedAlreadyIsNotInsertedAgain()
        {
            string id = Guid.NewGuid().ToString();
            DataTable table = new DataTableFactory(_staging).CreateTable(typeof(AdminAction), "admin_action");
            DataRow row = table.NewRow();
            row["admin_action_id"] = id;
            row["action_datetime"] = new DateTime(2024, 5, 1);
            table.Rows.Add(row);
            var task = new LoadAdminActionEx(new LoadAdminAction());

            try
            {
                for (int i = 0; i < 2; i++)
                {
                    task.LoadData(_staging, table);
                    task.UpdateData(_staging, table, table.TableName);
                }

                Assert.Equal(1, CountStaging("select count(*) from admin_action where admin_action_id = :id", "id", id));
            }
            finally
            {
                _staging.ExecuteNonQuery("delete from admin_action where admin_action_id = :id", _staging.CreateParameter("id", id));
            }
        }

        /// <summary>InsertOneReturnId's "returning ... into", with systimestamp in the insert.</summary>
        [Fact]
        public void CreateEtlJobReturnsTheKeyOfTheNewJob()
        {
            int first = new CreateEtlJob(_warehouse).Execute();
            int second = new CreateEtlJob(_warehouse).Execute();

            Assert.True(second > first);
            Assert.Equal(1, _warehouse.ExecuteScalarInt("select count(*) from etl_job where etl_job_key = :etl_job_key and etl_start_time is not null",
                                                        _warehouse.CreateParameter("etl_job_key", second)));
        }

        /// <summary>The sp_del_* procedures, called by position, hand back their row counts.</summary>
        [Fact]
        public void DeleteStagingDataRemovesOldProcessedRows()
        {
            string id = Guid.NewGuid().ToString();
            _staging.ExecuteNonQuery("insert into admin_action (admin_action_id, etl_job_status, action_datetime) values (:admin_action_id, :etl_job_status, :action_datetime)",
                                     _staging.CreateParameter("admin_action_id", id), _staging.CreateParameter("etl_job_status", 2),
                                     _staging.CreateParameter("action_datetime", new DateTime(2000, 1, 1)));

            Assert.True(new DeleteStagingData(30, 1000, _staging).PerformUpdates() >= 1);
            Assert.Equal(0, CountStaging("select count(*) from admin_action where admin_action_id = :admin_action_id", "admin_action_id", id));
        }

        /// <summary>
        /// Bulk copies of the staging tables keep flags, small numbers and a UTC time as they were
        /// given, and the inserts from the work tables take their keys from the sequences.
        /// </summary>
        [Fact]
        public void StagedBatchActionKeepsItsValuesAndItsFieldsGetKeys()
        {
            var factory = new DataTableFactory(_staging);
            string id = Guid.NewGuid().ToString();
            int key = _staging.ExecuteScalarInt("select coalesce(max(kc_batch_action_key), 0) + 1 from kc_batch_action");
            DateTime ended = new DateTime(2024, 5, 1, 13, 30, 15, DateTimeKind.Utc);

            try
            {
                DataTable actions = factory.CreateTable(typeof(KcBatchAction), "kc_batch_action");
                DataRow action = actions.NewRow();
                action["kc_batch_action_key"] = key;
                action["kc_batch_action_id"] = id;
                action["s_type_is_attended"] = true;
                action["ta_node_id"] = (short)7;
                action["session_end_datetime"] = ended;
                actions.Rows.Add(action);
                var loadActions = new LoadKcBatchAction();
                loadActions.LoadData(_staging, actions);
                loadActions.UpdateData(_staging, actions, null);

                DataTable fields = factory.CreateTable(typeof(BatchField), "batch_field");
                fields.Rows.Add(0, key, id, "Invoice", "42");
                var loadFields = new LoadBatchField();
                loadFields.LoadData(_staging, fields);
                loadFields.UpdateData(_staging, fields, "kc_batch_action");

                IDataReader reader = _staging.Select("select s_type_is_attended, ta_node_id, session_end_datetime from kc_batch_action where kc_batch_action_id = :id",
                                                     _staging.CreateParameter("id", id));
                Assert.True(reader.Read());
                Assert.Equal(1, Convert.ToInt32(reader[0]));
                Assert.Equal(7, Convert.ToInt32(reader[1]));
                Assert.Equal(new DateTime(2024, 5, 1, 13, 30, 15), reader[2]);
                reader.Close();
                Assert.Equal(1, CountStaging("select count(*) from batch_field where parent_alt_key = :id and batch_field_key > 0 and field_value = '42'", "id", id));
            }
            finally
            {
                // The staged action would otherwise wait for the warehouse job of another test.
                _staging.ExecuteNonQuery("delete from batch_field where parent_alt_key = :id", _staging.CreateParameter("id", id));
                _staging.ExecuteNonQuery("delete from kc_batch_action where kc_batch_action_id = :id", _staging.CreateParameter("id", id));
            }
        }

        /// <summary>
        /// LoadFieldAccumFact's merges: qualified SET targets, a qualified insert list, seq.nextval,
        /// NVL, bitand and "when matched then update ... where".
        /// </summary>
        [Fact]
        public void FieldAccumMergesInsertAndAccumulateTheField()
        {
            string docId = Guid.NewGuid().ToString();
            _warehouse.ExecuteNonQuery("insert into doc_dim (doc_id) values (:doc_id)", _warehouse.CreateParameter("doc_id", docId));
            int etlJobKey = new CreateEtlJob(_warehouse).Execute();

            DataTable table = new FieldAccumFact().CreateTableSchema();
            table.Columns.Add("doc_id", typeof(string));
            table.Columns.Add("batch_id", typeof(string));
            table.Columns.Add("field_name", typeof(string));
            table.Columns.Add("field_column_name", typeof(string));
            table.Columns.Add("session_type", typeof(int));
            DataRow row = table.NewRow();
            foreach (string keyColumn in new[] { "field_accum_key", "batch_key", "doc_key", "field_key", "group_value_key", "field_column_key" })
            {
                row[keyColumn] = -1;
            }
            row["doc_id"] = docId;
            row["field_tbl_index"] = 0;
            row["key_strok_num"] = 3;
            row["field_value"] = "42";
            row["dt_last_sess"] = new DateTime(2024, 5, 1);
            row["is_deleted"] = false;
            row["session_type"] = 1 | 2 | 8;
            table.Rows.Add(row);

            var load = new LoadFieldAccumFact(table, _warehouse, etlJobKey);
            load.BulkLoad();
            _warehouse.BeginWork();
            load.PerformUpdates();
            _warehouse.CommitWork();

            Assert.Equal(3, _warehouse.ExecuteScalarInt("select f.key_strok_num from field_accum_fact f join doc_dim d on d.doc_key = f.doc_key where d.doc_id = :doc_id",
                                                        _warehouse.CreateParameter("doc_id", docId)));
        }

        /// <summary>PurgeFieldData's "rownum &lt; n" delete, with the server time from dual.</summary>
        [Fact]
        public void PurgeFieldDataRemovesOldFieldRows()
        {
            string value = Guid.NewGuid().ToString();
            _warehouse.ExecuteNonQuery("insert into field_accum_fact (field_value, dt_last_sess) values (:field_value, :dt_last_sess)",
                                       _warehouse.CreateParameter("field_value", value), _warehouse.CreateParameter("dt_last_sess", new DateTime(2000, 1, 1)));

            Assert.True(new PurgeFieldData(90, 1000, _warehouse).PerformUpdates() >= 1);
            Assert.Equal(0, _warehouse.ExecuteScalarInt("select count(*) from field_accum_fact where field_value = :field_value",
                                                        _warehouse.CreateParameter("field_value", value)));
        }

        /// <summary>The extract's "rownum &lt;= n ... order by" picks the first rows by that order.</summary>
        [Fact]
        public void ExtractBatchEditTakesTheOldestEditFirst()
        {
            string id = Guid.NewGuid().ToString();
            int key = _staging.ExecuteScalarInt("select coalesce(max(batch_edit_key), 0) + 1 from batch_edit");
            _staging.ExecuteNonQuery("insert into batch_edit (batch_edit_key, batch_edit_id, etl_job_status, action_datetime) values (:batch_edit_key, :batch_edit_id, 0, :action_datetime)",
                                     _staging.CreateParameter("batch_edit_key", key), _staging.CreateParameter("batch_edit_id", id),
                                     _staging.CreateParameter("action_datetime", new DateTime(1900, 1, 1)));
            IDBMSProvider bulkStaging = _factory.GetStagingDatabaseProvider();
            bulkStaging.GetConnection();
            try
            {
                Assert.Equal(1, new ExtractBatchEdit(_staging, _warehouse, bulkStaging, -1, 1).ExecuteInt());
                Assert.Equal(1, CountStaging("select count(*) from batch_edit where batch_edit_id = :id and etl_job_status = 1", "id", id));
            }
            finally
            {
                bulkStaging.CloseConnection();
                _staging.ExecuteNonQuery("delete from batch_edit where batch_edit_id = :id", _staging.CreateParameter("id", id));
            }
        }

        /// <summary>A server that refuses the session fails as the provider's DataAccessException.</summary>
        [Fact]
        public void ARefusedConnectionIsADataAccessException()
        {
            var provider = new OracleDataProvider("localhost", 5432, "etl_staging", "etl", "not the password", "staging", 30);

            Assert.Throws<DataAccessException>(() => provider.GetConnection());
        }

        private int LoadWorkstation(LoadWorkstationEx task, string machine, DateTime callDate)
        {
            DataTable table = new DataTableFactory(_staging).CreateTable(typeof(Workstation), "workstation");
            table.Columns.Remove("is_dupl");
            DataRow row = table.NewRow();
            row["machine_name"] = machine;
            row["site_name"] = "site";
            row["call_date"] = callDate;
            row["call_info"] = "Batch action";
            table.Rows.Add(row);
            task.LoadData(_staging, table);
            return task.UpdateData(_staging, table, null);
        }

        private int CountStaging(string sql, string name, string value)
        {
            return _staging.ExecuteScalarInt(sql, _staging.CreateParameter(name, value));
        }
    }
}
