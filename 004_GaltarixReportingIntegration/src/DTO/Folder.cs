using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// A folder of a KC batch action.
    /// </summary>
    [XmlType(Namespace = IntegrationXml.Namespace)]
    public class Folder : IFolder
    {
        [XmlElement("fol_key")]
        [ColumnAttributes("folder_key", typeof(int))]
        public int FolderKey { get; set; }

        [XmlElement("kc_bat_act_key")]
        [ColumnAttributes("kc_batch_action_key", typeof(int))]
        public int KcBatchActionKey { get; set; }

        [XmlElement("par_alt_key")]
        [ColumnAttributes("parent_alt_key", typeof(string))]
        public string ParentAltKey { get; set; }

        [XmlElement("fol_id")]
        [ColumnAttributes("folder_id", typeof(string))]
        public string FolderId { get; set; }

        [XmlElement("fol_nam")]
        [ColumnAttributes("folder_name", typeof(string))]
        public string FolderName { get; set; }
    }
}
