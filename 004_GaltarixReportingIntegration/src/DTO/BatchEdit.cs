using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// A batch edit message: the changes made to a batch, by kind.
    /// Root element bat_edi in the namespace www.galtarix.com/reporting/integration.
    /// </summary>
    [XmlRoot("bat_edi", Namespace = IntegrationXml.Namespace)]
    [XmlType(Namespace = IntegrationXml.Namespace)]
    public class BatchEdit : IBatchEdit
    {
        [XmlElement("bat_edi_key")]
        [ColumnAttributes("batch_edit_key", typeof(int))]
        public int BatchEditKey { get; set; }

        [XmlElement("bat_edi_id")]
        [ColumnAttributes("batch_edit_id", typeof(string))]
        public string BatchEditId { get; set; } = String.Empty;

        [XmlElement("etl_job_sta")]
        [ColumnAttributes("etl_job_status", typeof(int))]
        public int EtlJobStatus { get; set; }

        [XmlElement("etl_job_key")]
        [ColumnAttributes("etl_job_key", typeof(int))]
        public int EtlJobKey { get; set; }

        [XmlElement("ses_pro_id")]
        [ColumnAttributes("session_product_id", typeof(int))]
        public int SessionProductId { get; set; }

        [XmlElement("ses_mac_nam")]
        [ColumnAttributes("session_machine_name", typeof(string))]
        public string SessionMachineName { get; set; }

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

        [XmlElement("act_dat")]
        [ColumnAttributes("action_datetime", typeof(DateTime))]
        public DateTime ActionDatetime { get; set; }

        [XmlElement("cha_det_bat_act")]
        public List<ChangeDetailsBatchAct> ChangeDetailsBatchActs { get; set; } = new List<ChangeDetailsBatchAct>();

        [XmlElement("cha_det_fol_act")]
        public List<ChangeDetailsFolderAct> ChangeDetailsFolderActs { get; set; } = new List<ChangeDetailsFolderAct>();

        [XmlElement("cha_det_doc_act")]
        public List<ChangeDetailsDocAct> ChangeDetailsDocActs { get; set; } = new List<ChangeDetailsDocAct>();

        [XmlElement("cha_det_fie_act")]
        public List<ChangeDetailsFieldAct> ChangeDetailsFieldActs { get; set; } = new List<ChangeDetailsFieldAct>();

        [XmlElement("cha_det_gen_act")]
        public List<ChangeDetailsGeneralAct> ChangeDetailsGeneralActs { get; set; } = new List<ChangeDetailsGeneralAct>();

        [XmlElement("cha_det_pag_act")]
        public List<ChangeDetailsPageAct> ChangeDetailsPageActs { get; set; } = new List<ChangeDetailsPageAct>();

        public IList<IChangeDetailsBatchAct> GetChangeDetailsBatchActList()
        {
            return new List<IChangeDetailsBatchAct>(this.ChangeDetailsBatchActs);
        }

        public IList<IChangeDetailsFolderAct> GetChangeDetailsFolderActList()
        {
            return new List<IChangeDetailsFolderAct>(this.ChangeDetailsFolderActs);
        }

        public IList<IChangeDetailsDocAct> GetChangeDetailsDocActList()
        {
            return new List<IChangeDetailsDocAct>(this.ChangeDetailsDocActs);
        }

        public IList<IChangeDetailsFieldAct> GetChangeDetailsFieldActList()
        {
            return new List<IChangeDetailsFieldAct>(this.ChangeDetailsFieldActs);
        }

        public IList<IChangeDetailsGeneralAct> GetChangeDetailsGeneralActList()
        {
            return new List<IChangeDetailsGeneralAct>(this.ChangeDetailsGeneralActs);
        }

        public IList<IChangeDetailsPageAct> GetChangeDetailsPageActList()
        {
            return new List<IChangeDetailsPageAct>(this.ChangeDetailsPageActs);
        }
    }
}
