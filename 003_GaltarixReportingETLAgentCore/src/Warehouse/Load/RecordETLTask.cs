/*
 * Records the start and end of a named ETL task as a row in the job-details table through the
 * given provider. ETLTaskStart inserts a row for the current job key and returns its generated
 * key, which ETLTaskEnd needs to stamp that row's end time.
 */
using System;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
    internal class RecordETLTask
    {   
        private DataAccess.IDBMSProvider _provider;
        private int _etlJobKey;

        public void SetETLJobKey(int etlJobKey)
        {
            _etlJobKey = etlJobKey;
        }

        public RecordETLTask(int etlJobKey,DataAccess.IDBMSProvider provider)
        {   
            _etlJobKey = etlJobKey;
            this._provider = provider;
        }
        public int ETLTaskStart(string taskName)
        {
            EtlJobDetails etlJobRec = new EtlJobDetails();
            etlJobRec.EtlJobKey = this._etlJobKey;
            etlJobRec.EtlTaskName = taskName;
            etlJobRec.TaskStartTime = DateTime.Now;
            // A null end time marks the task as still running until ETLTaskEnd updates it.
            etlJobRec.TaskEndTime = null;
                        
            var pramsEtlJob = etlJobRec.GetInsertParameters(this._provider);
            // Returns the generated etl_job_details_key value of the new row.
            return this._provider.InsertOneReturnId("etl_job_details_key",etlJobRec.GetInsertString(this._provider, pramsEtlJob), pramsEtlJob);
        }
        public int ETLTaskEnd(int taskDetailKey)
        {
            EtlJobDetails etlJobRec = new EtlJobDetails();
            etlJobRec.TaskEndTime = DateTime.Now;   
            // This key picks the row the update targets, so it must be a value returned by
            // ETLTaskStart.
            etlJobRec.SetKeyValue(taskDetailKey);

            var pramsEtlJob = etlJobRec.GetUpdateParameters(this._provider);
            return this._provider.ExecuteNonQuery(etlJobRec.GetUpdateString(this._provider, pramsEtlJob), pramsEtlJob);
        }
    }
}
