using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// A batch field of a KC batch action.
    /// </summary>
    [XmlType(Namespace = IntegrationXml.Namespace)]
    public class BatchField : IBatchField
    {
        [XmlElement("bat_fie_key")]
        [ColumnAttributes("batch_field_key", typeof(int))]
        public int BatchFieldKey { get; set; }

        [XmlElement("kc_bat_act_key")]
        [ColumnAttributes("kc_batch_action_key", typeof(int))]
        public int KcBatchActionKey { get; set; }

        [XmlElement("par_alt_key")]
        [ColumnAttributes("parent_alt_key", typeof(string))]
        public string ParentAltKey { get; set; }

        [XmlElement("fie_nam")]
        [ColumnAttributes("field_name", typeof(string))]
        public string FieldName { get; set; }

        [XmlElement("fie_val")]
        [ColumnAttributes("field_value", typeof(string))]
        public string FieldValue { get; set; } = String.Empty;
    }
}
