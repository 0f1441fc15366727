using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// A general change, in a batch edit.
    /// </summary>
    [XmlType(Namespace = IntegrationXml.Namespace)]
    public class ChangeDetailsGeneralAct : IChangeDetailsGeneralAct
    {
        [XmlElement("cha_det_gen_act_key")]
        [ColumnAttributes("change_details_general_act_key", typeof(int))]
        public int ChangeDetailsGeneralActKey { get; set; }

        [XmlElement("bat_edi_key")]
        [ColumnAttributes("batch_edit_key", typeof(int))]
        public int BatchEditKey { get; set; }

        [XmlElement("par_alt_key")]
        [ColumnAttributes("parent_alt_key", typeof(string))]
        public string ParentAltKey { get; set; }

        [XmlElement("act_typ")]
        [ColumnAttributes("action_type", typeof(int))]
        public int ActionType { get; set; }

        [XmlElement("is_int")]
        [ColumnAttributes("is_interactive", typeof(bool))]
        public bool IsInteractive { get; set; }

        [XmlElement("act_dat")]
        [ColumnAttributes("action_datetime", typeof(DateTime))]
        public DateTime ActionDatetime { get; set; }

        [XmlElement("seq_num")]
        [ColumnAttributes("sequence_num", typeof(int))]
        public int SequenceNum { get; set; }

        [XmlElement("com")]
        [ColumnAttributes("comments", typeof(string))]
        public string Comments { get; set; }
    }
}
