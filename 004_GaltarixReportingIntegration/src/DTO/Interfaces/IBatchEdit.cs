using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// A batch edit message: the changes made to a batch, by kind.
    /// </summary>
    public interface IBatchEdit
    {
        int BatchEditKey { get; set; }
        string BatchEditId { get; set; }
        int EtlJobStatus { get; }
        int EtlJobKey { get; }
        int SessionProductId { get; }
        string SessionMachineName { get; }
        string SessionModule { get; }
        string SessionModuleId { get; }
        string SessionKcUser { get; }
        string SessionKcUserFullname { get; }
        int SessionUserType { get; }
        string SessionStationId { get; }
        string SessionBatchName { get; }
        string SessionBatchDescr { get; }
        int SessionBatchPriority { get; }
        string SessionKcBatchId { get; }
        string SessionBatchClass { get; }
        string SessionBatchClassDescr { get; }
        string SessionSiteName { get; }
        int SessionSiteId { get; }
        DateTime ActionDatetime { get; set; }

        /// <summary>The change_details_batch_act items; never null.</summary>
        IList<IChangeDetailsBatchAct> GetChangeDetailsBatchActList();

        /// <summary>The change_details_folder_act items; never null.</summary>
        IList<IChangeDetailsFolderAct> GetChangeDetailsFolderActList();

        /// <summary>The change_details_doc_act items; never null.</summary>
        IList<IChangeDetailsDocAct> GetChangeDetailsDocActList();

        /// <summary>The change_details_field_act items; never null.</summary>
        IList<IChangeDetailsFieldAct> GetChangeDetailsFieldActList();

        /// <summary>The change_details_general_act items; never null.</summary>
        IList<IChangeDetailsGeneralAct> GetChangeDetailsGeneralActList();

        /// <summary>The change_details_page_act items; never null.</summary>
        IList<IChangeDetailsPageAct> GetChangeDetailsPageActList();
    }
}
