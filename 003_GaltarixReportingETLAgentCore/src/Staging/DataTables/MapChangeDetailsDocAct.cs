/*
 * Maps one IChangeDetailsDocAct object onto a new staging row. The constructor stores the object
 * and an IUtil. MapDataRow appends the row, then fills the keys, doc ids, export details, reject
 * note and action fields. GetObject gives the source object back.
 */
using System.Data;

using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    /// <summary>
    /// Class for mapping change_details_doc_act to data table
    /// </summary>
    internal class MapChangeDetailsDocAct : IMapDataTask
    {
        private IChangeDetailsDocAct _o;
        private IUtil _util;

        private DBDataUtil _dataUtil = new DBDataUtil();

        /// <summary>
        /// Initializes MapChangeDetailsDocAct object
        /// </summary>
        public MapChangeDetailsDocAct(IChangeDetailsDocAct o, IUtil util)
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
            // The row is added first, so a failure on any column below leaves a partly filled row
            // in the table.
            table.Rows.Add(row);

            #region Fill data row

            row["change_details_doc_act_key"] = _dataUtil.GetKeyOrDef(_o.ChangeDetailsDocActKey);
            row["batch_edit_key"] = _dataUtil.GetKeyOrDef(_o.BatchEditKey);
            row["parent_alt_key"] = _dataUtil.GetStringOrDef(_o.ParentAltKey);
            row["doc_id"] = _dataUtil.GetStringOrDef(_o.DocId);
            row["action_type"] = _dataUtil.GetIntOrDef(_o.ActionType);
            row["action_datetime"] = _util.GetDBValidDate(_o.ActionDatetime);
            // other_doc_id, export_connector, export_doc_id and reject_note all pass through the
            // string helper like doc_id; is_interactive uses the bool helper, and the date uses
            // IUtil.
            row["other_doc_id"] = _dataUtil.GetStringOrDef(_o.OtherDocId);
            row["export_connector"] = _dataUtil.GetStringOrDef(_o.ExportConnector);
            row["export_doc_id"] = _dataUtil.GetStringOrDef(_o.ExportDocId);
            row["is_interactive"] = _dataUtil.GetBoolOrDef(_o.IsInteractive);
            row["reject_note"] = _dataUtil.GetStringOrDef(_o.RejectNote);
            row["sequence_num"] = _dataUtil.GetIntOrDef(_o.SequenceNum);
            row["comments"] = _dataUtil.GetStringOrDef(_o.Comments);
            #endregion

            return row;
        }
    }
}
