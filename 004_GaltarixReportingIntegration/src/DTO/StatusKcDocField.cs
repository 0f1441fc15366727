using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// The status of a field of a document.
    /// </summary>
    [XmlType(Namespace = IntegrationXml.Namespace)]
    public class StatusKcDocField : IStatusKcDocField
    {
        [XmlElement("sta_kc_doc_fie_key")]
        [ColumnAttributes("status_kc_doc_field_key", typeof(int))]
        public int StatusKcDocFieldKey { get; set; }

        [XmlElement("sta_kc_doc_key")]
        [ColumnAttributes("status_kc_doc_key", typeof(int))]
        public int StatusKcDocKey { get; set; }

        [XmlElement("par_alt_key")]
        [ColumnAttributes("parent_alt_key", typeof(string))]
        public string ParentAltKey { get; set; }

        [XmlElement("fie_nam")]
        [ColumnAttributes("field_name", typeof(string))]
        public string FieldName { get; set; }

        [XmlElement("fie_col_nam")]
        [ColumnAttributes("field_column_name", typeof(string))]
        public string FieldColumnName { get; set; }

        [XmlElement("fie_val")]
        [ColumnAttributes("field_value", typeof(string))]
        public string FieldValue { get; set; }

        [XmlElement("row_num")]
        [ColumnAttributes("row_num", typeof(int))]
        public int RowNum { get; set; }

        [XmlElement("rec_con_per")]
        [ColumnAttributes("recog_conf_perc", typeof(int))]
        public int RecogConfPerc { get; set; }

        [XmlElement("con_cha_num")]
        [ColumnAttributes("conf_char_num", typeof(int))]
        public int ConfCharNum { get; set; }

        [XmlElement("tsf_cor_con_cha_num")]
        [ColumnAttributes("tsf_corr_conf_char_num", typeof(int))]
        public int TsfCorrConfCharNum { get; set; }

        [XmlElement("tsf_cor_inc_cha_num")]
        [ColumnAttributes("tsf_corr_inconf_char_num", typeof(int))]
        public int TsfCorrInconfCharNum { get; set; }

        [XmlElement("tsf_inc_con_cha_num")]
        [ColumnAttributes("tsf_incorr_conf_char_num", typeof(int))]
        public int TsfIncorrConfCharNum { get; set; }

        [XmlElement("tsf_inc_inc_cha_num")]
        [ColumnAttributes("tsf_incorr_inconf_char_num", typeof(int))]
        public int TsfIncorrInconfCharNum { get; set; }

        [XmlElement("tsf_is_ori_val")]
        [ColumnAttributes("tsf_is_orig_valid", typeof(bool))]
        public bool TsfIsOrigValid { get; set; }

        [XmlElement("tsf_is_cha")]
        [ColumnAttributes("tsf_is_changed", typeof(bool))]
        public bool TsfIsChanged { get; set; }

        [XmlElement("key_str_num")]
        [ColumnAttributes("key_strokes_num", typeof(int))]
        public int KeyStrokesNum { get; set; }

        [XmlElement("is_del")]
        [ColumnAttributes("is_deleted", typeof(int))]
        public bool IsDeleted { get; set; }
    }
}
