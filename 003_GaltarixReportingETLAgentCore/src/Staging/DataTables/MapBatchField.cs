using System.Data;

using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    /// <summary>
    /// Class for mapping batch_field to data table
    /// </summary>
    internal class MapBatchField : IMapDataTask
    {
        /// <summary>
        /// Source batch field whose values become one new row.
        /// </summary>
        private IBatchField _o;
        private IUtil _util;

        private DBDataUtil _dataUtil = new DBDataUtil();

        /// <summary>
        /// Initializes MapBatchField object
        /// </summary>
        public MapBatchField(IBatchField o, IUtil util)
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
            // The row is added before filling; an exception leaves a partly filled row in the
            // table.
            table.Rows.Add(row);

            #region Fill data row

            row["batch_field_key"] = _dataUtil.GetKeyOrDef(_o.BatchFieldKey);
            row["kc_batch_action_key"] = _dataUtil.GetKeyOrDef(_o.KcBatchActionKey);
            row["parent_alt_key"] = _dataUtil.GetStringOrDef(_o.ParentAltKey);
            row["field_name"] = _dataUtil.GetStringOrDef(_o.FieldName);
            // Values over 1024 characters are cut to 1024. The length is taken from the value
            // returned by the default helper.
            string fieldValue = _dataUtil.GetStringOrDef(_o.FieldValue);
            int maxlngth = fieldValue.Length <= 1024 ? fieldValue.Length : 1024;
            // For example, a 1500-character value keeps only its first 1024 characters.
            row["field_value"] = fieldValue.Substring(0, maxlngth);
            #endregion

            return row;
        }
    }
}
