using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// A change made to a page, in a batch edit.
    /// </summary>
    [XmlType(Namespace = IntegrationXml.Namespace)]
    public class ChangeDetailsPageAct : IChangeDetailsPageAct
    {
        [XmlElement("cha_det_pag_act_key")]
        [ColumnAttributes("change_details_page_act_key", typeof(int))]
        public int ChangeDetailsPageActKey { get; set; }

        [XmlElement("bat_edi_key")]
        [ColumnAttributes("batch_edit_key", typeof(int))]
        public int BatchEditKey { get; set; }

        [XmlElement("par_alt_key")]
        [ColumnAttributes("parent_alt_key", typeof(string))]
        public string ParentAltKey { get; set; }

        [XmlElement("pag_id")]
        [ColumnAttributes("page_id", typeof(string))]
        public string PageId { get; set; }

        [XmlElement("oth_pag_id")]
        [ColumnAttributes("other_page_id", typeof(string))]
        public string OtherPageId { get; set; }

        [XmlElement("doc_id")]
        [ColumnAttributes("doc_id", typeof(string))]
        public string DocId { get; set; }

        [XmlElement("act_typ")]
        [ColumnAttributes("action_type", typeof(int))]
        public int ActionType { get; set; }

        [XmlElement("act_dat")]
        [ColumnAttributes("action_datetime", typeof(DateTime))]
        public DateTime ActionDatetime { get; set; }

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
