/*
 * Maps one IChangeDetailsPageAct object onto a new staging row. The constructor stores the object
 * and an IUtil. MapDataRow appends the row and fills the keys, page and doc ids, reject note and
 * action fields. GetObject returns the source object.
 */
using System.Data;

using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    /// <summary>
    /// Class for mapping change_details_page_act to data table
    /// </summary>
    internal class MapChangeDetailsPageAct : IMapDataTask
    {
        private IChangeDetailsPageAct _o;
        private IUtil _util;

        private DBDataUtil _dataUtil = new DBDataUtil();

        /// <summary>
        /// Initializes MapChangeDetailsPageAct object
        /// </summary>
        public MapChangeDetailsPageAct(IChangeDetailsPageAct o, IUtil util)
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
            // The row is added first, so a throw on any column below leaves a partly filled row in
            // the table.
            table.Rows.Add(row);

            #region Fill data row

            row["change_details_page_act_key"] = _dataUtil.GetKeyOrDef(_o.ChangeDetailsPageActKey);
            row["batch_edit_key"] = _dataUtil.GetKeyOrDef(_o.BatchEditKey);
            row["parent_alt_key"] = _dataUtil.GetStringOrDef(_o.ParentAltKey);
            row["page_id"] = _dataUtil.GetStringOrDef(_o.PageId);
            // other_page_id and doc_id are strings like page_id; only action_datetime goes through
            // IUtil.
            row["other_page_id"] = _dataUtil.GetStringOrDef(_o.OtherPageId);
            row["doc_id"] = _dataUtil.GetStringOrDef(_o.DocId);
            row["action_type"] = _dataUtil.GetIntOrDef(_o.ActionType);
            row["action_datetime"] = _util.GetDBValidDate(_o.ActionDatetime);
            row["is_interactive"] = _dataUtil.GetBoolOrDef(_o.IsInteractive);
            row["reject_note"] = _dataUtil.GetStringOrDef(_o.RejectNote);
            row["sequence_num"] = _dataUtil.GetIntOrDef(_o.SequenceNum);
            row["comments"] = _dataUtil.GetStringOrDef(_o.Comments);
            #endregion

            return row;
        }
    }
}
