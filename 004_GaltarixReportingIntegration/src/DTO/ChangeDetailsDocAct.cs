using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// A change made to a document, in a batch edit.
    /// </summary>
    [XmlType(Namespace = IntegrationXml.Namespace)]
    public class ChangeDetailsDocAct : IChangeDetailsDocAct
    {
        [XmlElement("cha_det_doc_act_key")]
        [ColumnAttributes("change_details_doc_act_key", typeof(int))]
        public int ChangeDetailsDocActKey { get; set; }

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

        [XmlElement("oth_doc_id")]
        [ColumnAttributes("other_doc_id", typeof(string))]
        public string OtherDocId { get; set; }

        [XmlElement("exp_con")]
        [ColumnAttributes("export_connector", typeof(string))]
        public string ExportConnector { get; set; }

        [XmlElement("exp_doc_id")]
        [ColumnAttributes("export_doc_id", typeof(string))]
        public string ExportDocId { get; set; }

        [XmlElement("is_int")]
        [ColumnAttributes("is_interactive", typeof(bool))]
        public bool IsInteractive { get; set; }

        [XmlElement("rej_not")]
        [ColumnAttributes("reject_note", typeof(string))]
        public string RejectNote { get; set; }

        [XmlElement("seq_num")]
        [ColumnAttributes("sequence_num", typeof(int))]
        public int SequenceNum { get; set; }

        [XmlElement("com")]
        [ColumnAttributes("comments", typeof(string))]
        public string Comments { get; set; }
    }
}
