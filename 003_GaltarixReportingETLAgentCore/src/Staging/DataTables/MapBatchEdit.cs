/*
 * Copies one IBatchEdit object into a new row of a staging DataTable. The constructor keeps the
 * object and an IUtil. MapDataRow adds a row and fills its batch-edit, ETL job and session
 * columns. GetObject returns the source object. Keys, strings and ints go through a DBDataUtil
 * helper, and only the action date goes through IUtil.
 */
using System.Data;

using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    /// <summary>
    /// Class for mapping batch_edit to data table
    /// </summary>
    internal class MapBatchEdit : IMapDataTask
    {
        private IBatchEdit _o;
        private IUtil _util;

        private DBDataUtil _dataUtil = new DBDataUtil();

        /// <summary>
        /// Initializes MapBatchEdit object
        /// </summary>
        public MapBatchEdit(IBatchEdit o, IUtil util)
        {
            _o = o;
            _util = util;
        }

        public object GetObject()
        {
            return _o;
        }

        public DataRow MapDataRow(ref DataTable table)
        {
            // Generate DataRow from src
            DataRow row = table.NewRow();
            // The row is added before it is filled. An exception from a helper or from an unknown
            // column name leaves a partial row in the table.
            table.Rows.Add(row);

            #region Fill data row

            row["batch_edit_key"] = _dataUtil.GetKeyOrDef(_o.BatchEditKey);
            row["batch_edit_id"] = _dataUtil.GetStringOrDef(_o.BatchEditId);
            // etl_job_status is mapped as an int. session_user_type further down goes through the
            // string helper, not the int one.
            row["etl_job_status"] = _dataUtil.GetIntOrDef(_o.EtlJobStatus);
            row["etl_job_key"] = _dataUtil.GetKeyOrDef(_o.EtlJobKey);
            row["session_product_id"] = _dataUtil.GetIntOrDef(_o.SessionProductId);
            row["session_machine_name"] = _dataUtil.GetStringOrDef(_o.SessionMachineName);
            row["session_module"] = _dataUtil.GetStringOrDef(_o.SessionModule);
            row["session_module_id"] = _dataUtil.GetStringOrDef(_o.SessionModuleId);
            row["session_kc_user"] = _dataUtil.GetStringOrDef(_o.SessionKcUser);
            row["session_kc_user_fullname"] = _dataUtil.GetStringOrDef(_o.SessionKcUserFullname);
            row["session_user_type"] = _dataUtil.GetStringOrDef(_o.SessionUserType);
            row["session_station_id"] = _dataUtil.GetStringOrDef(_o.SessionStationId);

            row["session_batch_name"] = _dataUtil.GetStringOrDef(_o.SessionBatchName);
            row["session_batch_descr"] = _dataUtil.GetStringOrDef(_o.SessionBatchDescr);
            row["session_batch_priority"] = _dataUtil.GetIntOrDef(_o.SessionBatchPriority);
            row["session_kc_batch_id"] = _dataUtil.GetStringOrDef(_o.SessionKcBatchId);
            row["session_batch_class"] = _dataUtil.GetStringOrDef(_o.SessionBatchClass);
            row["session_batch_class_descr"] = _dataUtil.GetStringOrDef(_o.SessionBatchClassDescr);

            row["session_site_name"] = _dataUtil.GetStringOrDef(_o.SessionSiteName);
            row["session_site_id"] = _dataUtil.GetIntOrDef(_o.SessionSiteId);

            // The date comes from IUtil.GetDBValidDate rather than a DBDataUtil helper, so its
            // conversion depends on the IUtil passed in.
            row["action_datetime"] = _util.GetDBValidDate(_o.ActionDatetime);
            #endregion

            return row;
        }
    }
}
