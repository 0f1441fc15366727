using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// The status of a document in a KC batch action, with its fields and pages.
    /// </summary>
    [XmlType(Namespace = IntegrationXml.Namespace)]
    public class StatusKcDoc : IStatusKcDoc
    {
        [XmlElement("sta_kc_doc_key")]
        [ColumnAttributes("status_kc_doc_key", typeof(int))]
        public int StatusKcDocKey { get; set; }

        [XmlElement("sta_kc_doc_id")]
        [ColumnAttributes("status_kc_doc_id", typeof(string))]
        public string StatusKcDocId { get; set; }

        [XmlElement("par_alt_key")]
        [ColumnAttributes("parent_alt_key", typeof(string))]
        public string ParentAltKey { get; set; }

        [XmlElement("kc_bat_act_key")]
        [ColumnAttributes("kc_batch_action_key", typeof(int))]
        public int KcBatchActionKey { get; set; }

        [XmlElement("kc_doc_id")]
        [ColumnAttributes("kc_doc_id", typeof(string))]
        public string KcDocId { get; set; }

        [XmlElement("cla_tsf_gro_val")]
        [ColumnAttributes("class_tsf_group_value", typeof(string))]
        public string ClassTsfGroupValue { get; set; }

        [XmlElement("cla_tsf_cla")]
        [ColumnAttributes("class_tsf_class", typeof(string))]
        public string ClassTsfClass { get; set; }

        [XmlElement("cla_doc_cla")]
        [ColumnAttributes("class_doc_class", typeof(string))]
        public string ClassDocClass { get; set; }

        [XmlElement("cla_for_typ")]
        [ColumnAttributes("class_form_type", typeof(string))]
        public string ClassFormType { get; set; }

        [XmlElement("cla_tsf_is_con_cla")]
        [ColumnAttributes("class_tsf_is_conf_class", typeof(bool))]
        public bool ClassTsfIsConfClass { get; set; }

        [XmlElement("cla_tsf_con_per")]
        [ColumnAttributes("class_tsf_conf_perc", typeof(int))]
        public int ClassTsfConfPerc { get; set; }

        [XmlElement("is_exp_com")]
        [ColumnAttributes("is_exported_completely", typeof(bool))]
        public bool IsExportedCompletely { get; set; }

        [XmlElement("is_com")]
        [ColumnAttributes("is_completed", typeof(bool))]
        public bool IsCompleted { get; set; }

        [XmlElement("fie_num")]
        [ColumnAttributes("fields_num", typeof(int))]
        public int FieldsNum { get; set; }

        [XmlElement("pag_num")]
        [ColumnAttributes("pages_num", typeof(int))]
        public int PagesNum { get; set; }

        [XmlElement("tsf_key_str_num")]
        [ColumnAttributes("tsf_key_strokes_num", typeof(int))]
        public int TsfKeyStrokesNum { get; set; }

        [XmlElement("tsf_tim_ocr_ms")]
        [ColumnAttributes("tsf_time_ocr_ms", typeof(int))]
        public int TsfTimeOcrMs { get; set; }

        [XmlElement("tsf_tim_ext_ms")]
        [ColumnAttributes("tsf_time_extr_ms", typeof(int))]
        public int TsfTimeExtrMs { get; set; }

        [XmlElement("tsf_tim_spe_ms")]
        [ColumnAttributes("tsf_time_spent_ms", typeof(int))]
        public int TsfTimeSpentMs { get; set; }

        [XmlElement("tsf_tim_cla_ms")]
        [ColumnAttributes("tsf_time_class_ms", typeof(int))]
        public int TsfTimeClassMs { get; set; }

        [XmlElement("ori_doc_id")]
        [ColumnAttributes("original_doc_id", typeof(string))]
        public string OriginalDocId { get; set; }

        [XmlElement("ta_doc_gro_nam")]
        [ColumnAttributes("ta_document_group_name", typeof(string))]
        public string DocumentGroupName { get; set; }

        [XmlElement("ta_doc_gro_ver")]
        [ColumnAttributes("ta_document_group_version", typeof(string))]
        public string DocumentGroupVersion { get; set; }

        [XmlElement("ta_doc_gro_cat_nam")]
        [ColumnAttributes("ta_document_group_cat_name", typeof(string))]
        public string DocumentGroupCategoryName { get; set; }

        [XmlElement("ta_doc_gro_cat_id")]
        [ColumnAttributes("ta_document_group_cat_id", typeof(string))]
        public string DocumentGroupCategoryId { get; set; }

        [XmlElement("ta_doc_gro_id")]
        [ColumnAttributes("ta_document_group_id", typeof(string))]
        public string DocumentGroupId { get; set; }

        [XmlElement("ta_doc_typ_id")]
        [ColumnAttributes("ta_document_type_id", typeof(string))]
        public string DocumentTypeId { get; set; }

        [XmlElement("sta_kc_doc_fie")]
        public List<StatusKcDocField> StatusKcDocFields { get; set; } = new List<StatusKcDocField>();

        [XmlElement("sta_kc_doc_pag")]
        public List<StatusKcDocPage> StatusKcDocPages { get; set; } = new List<StatusKcDocPage>();

        public IList<IStatusKcDocField> GetStatusKcDocFieldList()
        {
            return new List<IStatusKcDocField>(this.StatusKcDocFields);
        }

        public IList<IStatusKcDocPage> GetStatusKcDocPageList()
        {
            return new List<IStatusKcDocPage>(this.StatusKcDocPages);
        }
    }
}
