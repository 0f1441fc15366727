/*
 * Turns one IAdminAction object into a row of a staging DataTable. The object and an IUtil are
 * held from construction. MapDataRow appends a new row and copies each property into its
 * snake_case column, for example ActionUserFullname into action_user_fullname. Keys, strings and
 * ints pass through DBDataUtil helpers; only the action date passes through IUtil.GetDBValidDate.
 * GetObject hands the source object back typed as object.
 */
using System.Data;

using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    /// <summary>
    /// Class for mapping admin_action to data table
    /// </summary>
    internal class MapAdminAction : IMapDataTask
    {
        private IAdminAction _o;
        private IUtil _util;

        /// <summary>
        /// Each mapper creates its own helper instance for the key, string, int and bool
        /// conversions; _util is used only for the date.
        /// </summary>
        private DBDataUtil _dataUtil = new DBDataUtil();

        /// <summary>
        /// Initializes MapAdminAction object
        /// </summary>
        public MapAdminAction(IAdminAction o, IUtil util)
        {
            _o = o;
            _util = util;
        }

        public object GetObject()
        {
            return _o;
        }

        /// <summary>
        /// The table is passed by ref but never reassigned here, so the caller's reference is
        /// unchanged. The table must already define every column named below, because the DataRow
        /// indexer throws ArgumentException for an unknown name.
        /// </summary>
        public DataRow MapDataRow(ref DataTable table)
        {
            // Generate DataRow from src
            DataRow row = table.NewRow();
            // The row joins the table before it is filled. If any assignment below throws, a
            // partly filled row stays in the table.
            table.Rows.Add(row);

            #region Fill data row

            row["admin_action_key"] = _dataUtil.GetKeyOrDef(_o.AdminActionKey);
            row["admin_action_id"] = _dataUtil.GetStringOrDef(_o.AdminActionId);
            row["etl_job_key"] = _dataUtil.GetKeyOrDef(_o.EtlJobKey);
            row["action_id"] = _dataUtil.GetIntOrDef(_o.ActionId);
            row["action_type_id"] = _dataUtil.GetIntOrDef(_o.ActionTypeId);
            row["action_mod_name"] = _dataUtil.GetStringOrDef(_o.ActionModName);
            row["action_mod_id"] = _dataUtil.GetStringOrDef(_o.ActionModId);
            row["action_user"] = _dataUtil.GetStringOrDef(_o.ActionUser);
            row["action_user_fullname"] = _dataUtil.GetStringOrDef(_o.ActionUserFullname);
            row["action_station_id"] = _dataUtil.GetStringOrDef(_o.ActionStationId);

            row["action_machine_name"] = _dataUtil.GetStringOrDef(_o.ActionMachineName);
            row["action_product_id"] = _dataUtil.GetIntOrDef(_o.ActionProductId);

            row["action_site_id"] = _dataUtil.GetIntOrDef(_o.ActionSiteId);
            row["action_site_name"] = _dataUtil.GetStringOrDef(_o.ActionSiteName);

            row["action_datetime"] = _util.GetDBValidDate(_o.ActionDatetime);

            row["context_id"] = _dataUtil.GetIntOrDef(_o.ContextId);
            row["sequence_num"] = _dataUtil.GetIntOrDef(_o.SequenceNum);
            // The five p slots follow one pattern: type as int, value and version as strings.
            row["p1_type"] = _dataUtil.GetIntOrDef(_o.P1Type);
            row["p1_value"] = _dataUtil.GetStringOrDef(_o.P1Value);
            row["p1_version"] = _dataUtil.GetStringOrDef(_o.P1Version);
            row["p2_type"] = _dataUtil.GetIntOrDef(_o.P2Type);
            row["p2_value"] = _dataUtil.GetStringOrDef(_o.P2Value);
            row["p2_version"] = _dataUtil.GetStringOrDef(_o.P2Version);
            row["p3_type"] = _dataUtil.GetIntOrDef(_o.P3Type);
            row["p3_value"] = _dataUtil.GetStringOrDef(_o.P3Value);
            row["p3_version"] = _dataUtil.GetStringOrDef(_o.P3Version);
            row["p4_type"] = _dataUtil.GetIntOrDef(_o.P4Type);
            row["p4_value"] = _dataUtil.GetStringOrDef(_o.P4Value);
            row["p4_version"] = _dataUtil.GetStringOrDef(_o.P4Version);
            row["p5_type"] = _dataUtil.GetIntOrDef(_o.P5Type);
            row["p5_value"] = _dataUtil.GetStringOrDef(_o.P5Value);
            row["p5_version"] = _dataUtil.GetStringOrDef(_o.P5Version);
            row["action_user_type"] = _dataUtil.GetIntOrDef(_o.ActionUserType);
            #endregion

            return row;
        }
    }
}
