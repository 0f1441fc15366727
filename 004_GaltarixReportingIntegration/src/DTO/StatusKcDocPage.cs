using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// A page of a document.
    /// </summary>
    [XmlType(Namespace = IntegrationXml.Namespace)]
    public class StatusKcDocPage : IStatusKcDocPage
    {
        [XmlElement("sta_kc_doc_pag_key")]
        [ColumnAttributes("status_kc_doc_page_key", typeof(int))]
        public int StatusKcDocPageKey { get; set; }

        [XmlElement("sta_kc_doc_key")]
        [ColumnAttributes("status_kc_doc_key", typeof(int))]
        public int StatusKcDocKey { get; set; }

        [XmlElement("par_alt_key")]
        [ColumnAttributes("parent_alt_key", typeof(string))]
        public string ParentAltKey { get; set; }

        [XmlElement("pag_id")]
        [ColumnAttributes("page_id", typeof(string))]
        public string PageId { get; set; }

        [XmlElement("ori_pag_id")]
        [ColumnAttributes("original_page_id", typeof(string))]
        public string OriginalPageId { get; set; }
    }
}
