namespace Galtarix.Reporting.ETLAgent.Core.Common
{
    /// <summary>
    /// Names and values shared by the extract steps.
    /// </summary>
    internal static class Constants
    {
        internal static class Number
        {
            /// <summary>
            /// The "no key" value used throughout the warehouse.
            /// </summary>
            public const int INVALID = -1;
        }

        internal static class TableName
        {
            public const string TABLE_KC_BATCH_ACTION = "kc_batch_action";
        }

        internal static class TableColumnName
        {
            public const string COL_ETL_JOB_KEY = "etl_job_key";
            public const string COL_ETL_JOB_STATUS = "etl_job_status";
        }

        /// <summary>
        /// etl_job_status of the staging rows marked for the current job; ExtractAdminAction and
        /// ExtractBatchEdit write the same value as the literal 1.
        /// </summary>
        internal enum EnumETLJobStatus
        {
            STATUS_READY = 1
        }
    }
}
