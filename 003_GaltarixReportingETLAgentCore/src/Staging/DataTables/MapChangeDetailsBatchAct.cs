/*
 * Maps one IChangeDetailsBatchAct object onto a new staging row, holding the object and an IUtil
 * from construction. MapDataRow appends the row and fills its own key, batch_edit_key,
 * parent_alt_key and the action columns. GetObject returns the source object.
 */
using System.Data;

using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    /// <summary>
    /// Class for mapping change_details_batch_act to data table
    /// </summary>
    internal class MapChangeDetailsBatchAct : IMapDataTask
    {
        private IChangeDetailsBatchAct _o;
        private IUtil _util;

        private DBDataUtil _dataUtil = new DBDataUtil();

        /// <summary>
        /// Initializes MapChangeDetailsBatchAct object
        /// </summary>
        public MapChangeDetailsBatchAct(IChangeDetailsBatchAct o, IUtil util)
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
            // The row is already in the table while it is filled, so a throw on a missing column
            // leaves it partly set.
            table.Rows.Add(row);

            #region Fill data row

            row["change_details_batch_act_key"] = _dataUtil.GetKeyOrDef(_o.ChangeDetailsBatchActKey);
            row["batch_edit_key"] = _dataUtil.GetKeyOrDef(_o.BatchEditKey);
            row["parent_alt_key"] = _dataUtil.GetStringOrDef(_o.ParentAltKey);
            row["action_type"] = _dataUtil.GetIntOrDef(_o.ActionType);
            // is_interactive goes through the bool helper; only the date goes through IUtil.
            row["is_interactive"] = _dataUtil.GetBoolOrDef(_o.IsInteractive);
            row["action_datetime"] = _util.GetDBValidDate(_o.ActionDatetime);
            row["sequence_num"] = _dataUtil.GetIntOrDef(_o.SequenceNum);
            row["comments"] = _dataUtil.GetStringOrDef(_o.Comments);
            #endregion

            return row;
        }
    }
}
