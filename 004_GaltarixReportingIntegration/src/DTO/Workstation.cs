using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// A workstation that sent a message; the agent builds it from the message, it is never received.
    /// </summary>
    [XmlType(Namespace = IntegrationXml.Namespace)]
    public class Workstation : IWorkstation
    {
        [XmlElement("wor_key")]
        [ColumnAttributes("workstation_key", typeof(int))]
        public int WorkstationKey { get; set; }

        [XmlElement("mac_nam")]
        [ColumnAttributes("machine_name", typeof(string))]
        public string MachineName { get; set; }

        [XmlElement("sit_nam")]
        [ColumnAttributes("site_name", typeof(string))]
        public string SiteName { get; set; }

        [XmlElement("cal_dat")]
        [ColumnAttributes("call_date", typeof(DateTime))]
        public DateTime CallDate { get; set; }

        [XmlElement("cal_inf")]
        [ColumnAttributes("call_info", typeof(string))]
        public string CallInfo { get; set; }
    }
}
