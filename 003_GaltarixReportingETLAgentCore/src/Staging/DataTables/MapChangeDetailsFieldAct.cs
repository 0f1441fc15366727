/*
 * Maps one IChangeDetailsFieldAct object onto a new staging row. The constructor stores the object
 * and an IUtil. MapDataRow appends the row and fills the keys, doc id, field name and column, row
 * id and action fields. GetObject returns the source object.
 */
using System.Data;

using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    /// <summary>
    /// Class for mapping change_details_field_act to data table
    /// </summary>
    internal class MapChangeDetailsFieldAct : IMapDataTask
    {
        private IChangeDetailsFieldAct _o;
        private IUtil _util;

        private DBDataUtil _dataUtil = new DBDataUtil();

        /// <summary>
        /// Initializes MapChangeDetailsFieldAct object
        /// </summary>
        public MapChangeDetailsFieldAct(IChangeDetailsFieldAct o, IUtil util)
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
            // The row is added before it is filled, so an unknown column name or a throwing helper
            // leaves a partial row in the table.
            table.Rows.Add(row);

            #region Fill data row

            row["change_details_field_act_key"] = _dataUtil.GetKeyOrDef(_o.ChangeDetailsFieldActKey);
            row["batch_edit_key"] = _dataUtil.GetKeyOrDef(_o.BatchEditKey);
            row["parent_alt_key"] = _dataUtil.GetStringOrDef(_o.ParentAltKey);
            row["doc_id"] = _dataUtil.GetStringOrDef(_o.DocId);
            row["action_type"] = _dataUtil.GetIntOrDef(_o.ActionType);
            row["action_datetime"] = _util.GetDBValidDate(_o.ActionDatetime);
            row["field_name"] = _dataUtil.GetStringOrDef(_o.FieldName);
            row["field_column_name"] = _dataUtil.GetStringOrDef(_o.FieldColumnName);
            // row_id is mapped as an int, while doc_id and the field names go through the string
            // helper; only the date uses IUtil.
            row["row_id"] = _dataUtil.GetIntOrDef(_o.RowId);
            row["is_interactive"] = _dataUtil.GetBoolOrDef(_o.IsInteractive);
            row["sequence_num"] = _dataUtil.GetIntOrDef(_o.SequenceNum);
            row["comments"] = _dataUtil.GetStringOrDef(_o.Comments);
            #endregion

            return row;
        }
    }
}
