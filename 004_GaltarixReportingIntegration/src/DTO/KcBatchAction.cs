using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// A KC batch action message: one batch session event, with its batch fields, folders and documents.
    /// Root element kc_bat_act in the namespace www.galtarix.com/reporting/integration.
    /// </summary>
    [XmlRoot("kc_bat_act", Namespace = IntegrationXml.Namespace)]
    [XmlType(Namespace = IntegrationXml.Namespace)]
    public class KcBatchAction : IKcBatchAction
    {
        [XmlElement("kc_bat_act_key")]
        [ColumnAttributes("kc_batch_action_key", typeof(int))]
        public int KcBatchActionKey { get; set; }

        [XmlElement("kc_bat_act_id")]
        [ColumnAttributes("kc_batch_action_id", typeof(string))]
        public string KcBatchActionId { get; set; } = String.Empty;

        [XmlElement("etl_job_key")]
        [ColumnAttributes("etl_job_key", typeof(int))]
        public int EtlJobKey { get; set; }

        [XmlElement("ses_pro_id")]
        [ColumnAttributes("session_product_id", typeof(int))]
        public int SessionProductId { get; set; }

        [XmlElement("ses_mac_nam")]
        [ColumnAttributes("session_machine_name", typeof(string))]
        public string SessionMachineName { get; set; }

        [XmlElement("ses_eve_typ")]
        [ColumnAttributes("session_event_type", typeof(int))]
        public int SessionEventType { get; set; }

        [XmlElement("ses_mod")]
        [ColumnAttributes("session_module", typeof(string))]
        public string SessionModule { get; set; }

        [XmlElement("ses_mod_id")]
        [ColumnAttributes("session_module_id", typeof(string))]
        public string SessionModuleId { get; set; }

        [XmlElement("ses_kc_use")]
        [ColumnAttributes("session_kc_user", typeof(string))]
        public string SessionKcUser { get; set; }

        [XmlElement("ses_kc_use_ful")]
        [ColumnAttributes("session_kc_user_fullname", typeof(string))]
        public string SessionKcUserFullname { get; set; }

        [XmlElement("ses_use_typ")]
        [ColumnAttributes("session_user_type", typeof(int))]
        public int SessionUserType { get; set; }

        [XmlElement("ses_sta_id")]
        [ColumnAttributes("session_station_id", typeof(string))]
        public string SessionStationId { get; set; }

        [XmlElement("ses_bat_nam")]
        [ColumnAttributes("session_batch_name", typeof(string))]
        public string SessionBatchName { get; set; }

        [XmlElement("ses_bat_des")]
        [ColumnAttributes("session_batch_descr", typeof(string))]
        public string SessionBatchDescr { get; set; }

        [XmlElement("ses_bat_pri")]
        [ColumnAttributes("session_batch_priority", typeof(int))]
        public int SessionBatchPriority { get; set; }

        [XmlElement("ses_end_dat")]
        [ColumnAttributes("session_end_datetime", typeof(DateTime))]
        public DateTime SessionEndDatetime { get; set; }

        [XmlElement("ses_kc_bat_id")]
        [ColumnAttributes("session_kc_batch_id", typeof(string))]
        public string SessionKcBatchId { get; set; }

        [XmlElement("ses_bat_cla")]
        [ColumnAttributes("session_batch_class", typeof(string))]
        public string SessionBatchClass { get; set; }

        [XmlElement("ses_bat_cla_des")]
        [ColumnAttributes("session_batch_class_descr", typeof(string))]
        public string SessionBatchClassDescr { get; set; }

        [XmlElement("ses_sit_nam")]
        [ColumnAttributes("session_site_name", typeof(string))]
        public string SessionSiteName { get; set; }

        [XmlElement("ses_sit_id")]
        [ColumnAttributes("session_site_id", typeof(int))]
        public int SessionSiteId { get; set; }

        [XmlElement("ch_sum_ch_for_typ_num")]
        [ColumnAttributes("ch_sum_ch_form_types_num", typeof(int))]
        public int ChSumChFormTypesNum { get; set; }

        [XmlElement("ch_sum_doc_cre_num")]
        [ColumnAttributes("ch_sum_docs_created_num", typeof(int))]
        public int ChSumDocsCreatedNum { get; set; }

        [XmlElement("ch_sum_doc_del_num")]
        [ColumnAttributes("ch_sum_docs_deleted_num", typeof(int))]
        public int ChSumDocsDeletedNum { get; set; }

        [XmlElement("ch_sum_doc_com_num")]
        [ColumnAttributes("ch_sum_docs_completed_num", typeof(int))]
        public int ChSumDocsCompletedNum { get; set; }

        [XmlElement("ch_sum_pag_del_num")]
        [ColumnAttributes("ch_sum_pages_deleted_num", typeof(int))]
        public int ChSumPagesDeletedNum { get; set; }

        [XmlElement("ch_sum_pag_rep_num")]
        [ColumnAttributes("ch_sum_pages_replaced_num", typeof(int))]
        public int ChSumPagesReplacedNum { get; set; }

        [XmlElement("ch_sum_pag_sca_tot_num")]
        [ColumnAttributes("ch_sum_pages_scanned_total_num", typeof(int))]
        public int ChSumPagesScannedTotalNum { get; set; }

        [XmlElement("ch_tsf_doc_unc_num")]
        [ColumnAttributes("ch_tsf_docs_unclassfied_num", typeof(int))]
        public int ChTsfDocsUnclassfiedNum { get; set; }

        [XmlElement("ch_tsf_bat_rul_fai_num")]
        [ColumnAttributes("ch_tsf_batch_rule_fail_num", typeof(int))]
        public int ChTsfBatchRuleFailNum { get; set; }

        [XmlElement("ch_tsf_bat_pro_num")]
        [ColumnAttributes("ch_tsf_batch_problems_num", typeof(int))]
        public int ChTsfBatchProblemsNum { get; set; }

        [XmlElement("ch_tsf_fol_rul_fai_num")]
        [ColumnAttributes("ch_tsf_folder_rule_fail_num", typeof(int))]
        public int ChTsfFolderRuleFailNum { get; set; }

        [XmlElement("ch_tsf_fol_pro_num")]
        [ColumnAttributes("ch_tsf_folder_problems_num", typeof(int))]
        public int ChTsfFolderProblemsNum { get; set; }

        [XmlElement("ch_tsf_doc_rul_fai_num")]
        [ColumnAttributes("ch_tsf_doc_rule_fail_num", typeof(int))]
        public int ChTsfDocRuleFailNum { get; set; }

        [XmlElement("ch_tsf_doc_pro_num")]
        [ColumnAttributes("ch_tsf_doc_problems_num", typeof(int))]
        public int ChTsfDocProblemsNum { get; set; }

        [XmlElement("ch_tsf_fol_mer_num")]
        [ColumnAttributes("ch_tsf_folders_merged_num", typeof(int))]
        public int ChTsfFoldersMergedNum { get; set; }

        [XmlElement("ch_tsf_fol_spl_num")]
        [ColumnAttributes("ch_tsf_folders_split_num", typeof(int))]
        public int ChTsfFoldersSplitNum { get; set; }

        [XmlElement("ch_tsf_fol_cre_num")]
        [ColumnAttributes("ch_tsf_folders_created_num", typeof(int))]
        public int ChTsfFoldersCreatedNum { get; set; }

        [XmlElement("ch_tsf_fol_del_num")]
        [ColumnAttributes("ch_tsf_folders_deleted_num", typeof(int))]
        public int ChTsfFoldersDeletedNum { get; set; }

        [XmlElement("ch_tsf_sep_cor_spl_num")]
        [ColumnAttributes("ch_tsf_sep_correct_split_num", typeof(int))]
        public int ChTsfSepCorrectSplitNum { get; set; }

        [XmlElement("ch_tsf_sep_wro_spl_num")]
        [ColumnAttributes("ch_tsf_sep_wrong_split_num", typeof(int))]
        public int ChTsfSepWrongSplitNum { get; set; }

        [XmlElement("ch_tsf_sep_mis_spl_num")]
        [ColumnAttributes("ch_tsf_sep_missing_split_num", typeof(int))]
        public int ChTsfSepMissingSplitNum { get; set; }

        [XmlElement("ch_tsf_con_cla_ch_num")]
        [ColumnAttributes("ch_tsf_conf_classes_ch_num", typeof(int))]
        public int ChTsfConfClassesChNum { get; set; }

        [XmlElement("ch_tsf_sug_cla_ch_num")]
        [ColumnAttributes("ch_tsf_sugg_classes_ch_num", typeof(int))]
        public int ChTsfSuggClassesChNum { get; set; }

        [XmlElement("ch_tsf_sug_cla_ac_num")]
        [ColumnAttributes("ch_tsf_sugg_classes_ac_num", typeof(int))]
        public int ChTsfSuggClassesAcNum { get; set; }

        [XmlElement("per_sum_ses_dur_sec")]
        [ColumnAttributes("perf_sum_session_dur_sec", typeof(int))]
        public int PerfSumSessionDurSec { get; set; }

        [XmlElement("per_tsf_tim_cla_sep_ms")]
        [ColumnAttributes("perf_tsf_time_class_sep_ms", typeof(int))]
        public int PerfTsfTimeClassSepMs { get; set; }

        [XmlElement("ses_sta_tim")]
        [ColumnAttributes("session_start_time", typeof(DateTime))]
        public DateTime SessionStartTime { get; set; }

        [XmlElement("per_sum_key_str_num")]
        [ColumnAttributes("perf_sum_key_strokes_num", typeof(int))]
        public int PerfSumKeyStrokesNum { get; set; }

        [XmlElement("sta_bat_cre_tim")]
        [ColumnAttributes("status_batch_creation_time", typeof(DateTime))]
        public DateTime StatusBatchCreationTime { get; set; }

        [XmlElement("sta_bat_cre_use")]
        [ColumnAttributes("status_batch_creation_user", typeof(string))]
        public string StatusBatchCreationUser { get; set; }

        [XmlElement("sta_bat_cre_sta")]
        [ColumnAttributes("status_batch_creation_station", typeof(string))]
        public string StatusBatchCreationStation { get; set; }

        [XmlElement("sta_bat_sta")]
        [ColumnAttributes("status_batch_state", typeof(int))]
        public int StatusBatchState { get; set; }

        [XmlElement("sta_loo_pag_num")]
        [ColumnAttributes("status_loose_pages_num", typeof(int))]
        public int StatusLoosePagesNum { get; set; }

        [XmlElement("sta_doc_num")]
        [ColumnAttributes("status_documents_num", typeof(int))]
        public int StatusDocumentsNum { get; set; }

        [XmlElement("sta_pag_num")]
        [ColumnAttributes("status_pages_num", typeof(int))]
        public int StatusPagesNum { get; set; }

        [XmlElement("sta_nex_mod")]
        [ColumnAttributes("status_next_module", typeof(string))]
        public string StatusNextModule { get; set; }

        [XmlElement("sta_nex_mod_id")]
        [ColumnAttributes("status_next_module_id", typeof(string))]
        public string StatusNextModuleId { get; set; }

        [XmlElement("s_typ_is_rec")]
        [ColumnAttributes("s_type_is_recognition", typeof(bool))]
        public bool STypeIsRecognition { get; set; }

        [XmlElement("s_typ_is_val")]
        [ColumnAttributes("s_type_is_validation", typeof(bool))]
        public bool STypeIsValidation { get; set; }

        [XmlElement("s_typ_is_cla")]
        [ColumnAttributes("s_type_is_classification", typeof(bool))]
        public bool STypeIsClassification { get; set; }

        [XmlElement("s_typ_is_cor")]
        [ColumnAttributes("s_type_is_correction", typeof(bool))]
        public bool STypeIsCorrection { get; set; }

        [XmlElement("s_typ_is_doc")]
        [ColumnAttributes("s_type_is_docreview", typeof(bool))]
        public bool STypeIsDocreview { get; set; }

        [XmlElement("s_typ_is_att")]
        [ColumnAttributes("s_type_is_attended", typeof(bool))]
        public bool STypeIsAttended { get; set; }

        [XmlElement("pag_add_num")]
        [ColumnAttributes("pages_added_num", typeof(int))]
        public int PagesAddedNum { get; set; }

        [XmlElement("doc_add_num")]
        [ColumnAttributes("docs_added_num", typeof(int))]
        public int DocsAddedNum { get; set; }

        [XmlElement("ta_job_id")]
        [ColumnAttributes("ta_job_id", typeof(string))]
        public string JobId { get; set; }

        [XmlElement("ta_nod_id")]
        [ColumnAttributes("ta_node_id", typeof(short))]
        public short NodeId { get; set; }

        [XmlElement("ta_emb_pro_cou")]
        [ColumnAttributes("ta_embedded_process_count", typeof(short))]
        public short EmbeddedProcessCount { get; set; }

        [XmlElement("ta_cla_gro_nam")]
        [ColumnAttributes("ta_classif_group_name", typeof(string))]
        public string ClassificationGroupName { get; set; }

        [XmlElement("ta_cla_gro_ver")]
        [ColumnAttributes("ta_classif_group_version", typeof(string))]
        public string ClassificationGroupVersion { get; set; }

        [XmlElement("ta_cla_gro_id")]
        [ColumnAttributes("ta_classif_group_id", typeof(string))]
        public string ClassificationGroupId { get; set; }

        [XmlElement("ta_cla_gro_cat_nam")]
        [ColumnAttributes("ta_classif_group_cat_name", typeof(string))]
        public string ClassificationGroupCategoryName { get; set; }

        [XmlElement("ta_cla_gro_cat_id")]
        [ColumnAttributes("ta_classif_group_cat_id", typeof(string))]
        public string ClassificationGroupCategoryId { get; set; }

        [XmlElement("bat_fie")]
        public List<BatchField> BatchFields { get; set; } = new List<BatchField>();

        [XmlElement("fol")]
        public List<Folder> Folders { get; set; } = new List<Folder>();

        [XmlElement("sta_kc_doc")]
        public List<StatusKcDoc> StatusKcDocs { get; set; } = new List<StatusKcDoc>();

        public IList<IBatchField> GetBatchFieldList()
        {
            return new List<IBatchField>(this.BatchFields);
        }

        public IList<IFolder> GetFolderList()
        {
            return new List<IFolder>(this.Folders);
        }

        public IList<IStatusKcDoc> GetStatusKcDocList()
        {
            return new List<IStatusKcDoc>(this.StatusKcDocs);
        }
    }
}
