using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// A change made to a field, in a batch edit.
    /// </summary>
    [XmlType(Namespace = IntegrationXml.Namespace)]
    public class ChangeDetailsFieldAct : IChangeDetailsFieldAct
    {
        [XmlElement("cha_det_fie_act_key")]
        [ColumnAttributes("change_details_field_act_key", typeof(int))]
        public int ChangeDetailsFieldActKey { get; set; }

        [XmlElement("bat_edi_key")]
        [ColumnAttributes("batch_edit_key", typeof(int))]
        public int BatchEditKey { get; set; }

        [XmlElement("par_alt_key")]
        [ColumnAttributes("parent_alt_key", typeof(string))]
        public string ParentAltKey { get; set; }

        [XmlElement("doc_id")]
        [ColumnAttributes("doc_id", typeof(string))]
        public string DocId { get; set; }

        [XmlElement("act_typ")]
        [ColumnAttributes("action_type", typeof(int))]
        public int ActionType { get; set; }

        [XmlElement("act_dat")]
        [ColumnAttributes("action_datetime", typeof(DateTime))]
        public DateTime ActionDatetime { get; set; }

        [XmlElement("fie_nam")]
        [ColumnAttributes("field_name", typeof(string))]
        public string FieldName { get; set; }

        [XmlElement("fie_col_nam")]
        [ColumnAttributes("field_column_name", typeof(string))]
        public string FieldColumnName { get; set; }

        [XmlElement("row_id")]
        [ColumnAttributes("row_id", typeof(int))]
        public int RowId { get; set; }

        [XmlElement("is_int")]
        [ColumnAttributes("is_interactive", typeof(bool))]
        public bool IsInteractive { get; set; }

        [XmlElement("seq_num")]
        [ColumnAttributes("sequence_num", typeof(int))]
        public int SequenceNum { get; set; }

        [XmlElement("com")]
        [ColumnAttributes("comments", typeof(string))]
        public string Comments { get; set; }
    }
}
