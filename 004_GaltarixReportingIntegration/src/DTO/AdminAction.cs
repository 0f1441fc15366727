using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// An administration action message.
    /// Root element adm_act in the namespace www.galtarix.com/reporting/integration.
    /// </summary>
    [XmlRoot("adm_act", Namespace = IntegrationXml.Namespace)]
    [XmlType(Namespace = IntegrationXml.Namespace)]
    public class AdminAction : IAdminAction
    {
        [XmlElement("adm_act_key")]
        [ColumnAttributes("admin_action_key", typeof(int))]
        public int AdminActionKey { get; set; }

        [XmlElement("adm_act_id")]
        [ColumnAttributes("admin_action_id", typeof(string))]
        public string AdminActionId { get; set; } = String.Empty;

        [XmlElement("etl_job_key")]
        [ColumnAttributes("etl_job_key", typeof(int))]
        public int EtlJobKey { get; set; }

        [XmlElement("act_id")]
        [ColumnAttributes("action_id", typeof(int))]
        public int ActionId { get; set; }

        [XmlElement("act_typ_id")]
        [ColumnAttributes("action_type_id", typeof(int))]
        public int ActionTypeId { get; set; }

        [XmlElement("act_mod_nam")]
        [ColumnAttributes("action_mod_name", typeof(string))]
        public string ActionModName { get; set; }

        [XmlElement("act_mod_id")]
        [ColumnAttributes("action_mod_id", typeof(string))]
        public string ActionModId { get; set; }

        [XmlElement("act_use")]
        [ColumnAttributes("action_user", typeof(string))]
        public string ActionUser { get; set; }

        [XmlElement("act_use_ful")]
        [ColumnAttributes("action_user_fullname", typeof(string))]
        public string ActionUserFullname { get; set; }

        [XmlElement("act_sta_id")]
        [ColumnAttributes("action_station_id", typeof(string))]
        public string ActionStationId { get; set; }

        [XmlElement("act_mac_nam")]
        [ColumnAttributes("action_machine_name", typeof(string))]
        public string ActionMachineName { get; set; }

        [XmlElement("act_pro_id")]
        [ColumnAttributes("action_product_id", typeof(int))]
        public int ActionProductId { get; set; }

        [XmlElement("act_sit_id")]
        [ColumnAttributes("action_site_id", typeof(int))]
        public int ActionSiteId { get; set; }

        [XmlElement("act_sit_nam")]
        [ColumnAttributes("action_site_name", typeof(string))]
        public string ActionSiteName { get; set; }

        [XmlElement("act_dat")]
        [ColumnAttributes("action_datetime", typeof(DateTime))]
        public DateTime ActionDatetime { get; set; }

        [XmlElement("con_id")]
        [ColumnAttributes("context_id", typeof(int))]
        public int ContextId { get; set; }

        [XmlElement("seq_num")]
        [ColumnAttributes("sequence_num", typeof(int))]
        public int SequenceNum { get; set; }

        [XmlElement("p1_typ")]
        [ColumnAttributes("p1_type", typeof(int))]
        public int P1Type { get; set; }

        [XmlElement("p1_val")]
        [ColumnAttributes("p1_value", typeof(string))]
        public string P1Value { get; set; }

        [XmlElement("p1_ver")]
        [ColumnAttributes("p1_version", typeof(string))]
        public string P1Version { get; set; }

        [XmlElement("p2_typ")]
        [ColumnAttributes("p2_type", typeof(int))]
        public int P2Type { get; set; }

        [XmlElement("p2_val")]
        [ColumnAttributes("p2_value", typeof(string))]
        public string P2Value { get; set; }

        [XmlElement("p2_ver")]
        [ColumnAttributes("p2_version", typeof(string))]
        public string P2Version { get; set; }

        [XmlElement("p3_typ")]
        [ColumnAttributes("p3_type", typeof(int))]
        public int P3Type { get; set; }

        [XmlElement("p3_val")]
        [ColumnAttributes("p3_value", typeof(string))]
        public string P3Value { get; set; }

        [XmlElement("p3_ver")]
        [ColumnAttributes("p3_version", typeof(string))]
        public string P3Version { get; set; }

        [XmlElement("p4_typ")]
        [ColumnAttributes("p4_type", typeof(int))]
        public int P4Type { get; set; }

        [XmlElement("p4_val")]
        [ColumnAttributes("p4_value", typeof(string))]
        public string P4Value { get; set; }

        [XmlElement("p4_ver")]
        [ColumnAttributes("p4_version", typeof(string))]
        public string P4Version { get; set; }

        [XmlElement("p5_typ")]
        [ColumnAttributes("p5_type", typeof(int))]
        public int P5Type { get; set; }

        [XmlElement("p5_val")]
        [ColumnAttributes("p5_value", typeof(string))]
        public string P5Value { get; set; }

        [XmlElement("p5_ver")]
        [ColumnAttributes("p5_version", typeof(string))]
        public string P5Version { get; set; }

        [XmlElement("act_use_typ")]
        [ColumnAttributes("action_user_type", typeof(int))]
        public int ActionUserType { get; set; }
    }
}
