using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// The status of a document in a KC batch action, with its fields and pages.
    /// </summary>
    public interface IStatusKcDoc
    {
        int StatusKcDocKey { get; set; }
        string StatusKcDocId { get; set; }
        string ParentAltKey { get; set; }
        int KcBatchActionKey { get; set; }
        string KcDocId { get; }
        string ClassTsfGroupValue { get; }
        string ClassTsfClass { get; }
        string ClassDocClass { get; }
        string ClassFormType { get; }
        bool ClassTsfIsConfClass { get; }
        int ClassTsfConfPerc { get; }
        bool IsExportedCompletely { get; }
        bool IsCompleted { get; }
        int FieldsNum { get; }
        int PagesNum { get; }
        int TsfKeyStrokesNum { get; }
        int TsfTimeOcrMs { get; }
        int TsfTimeExtrMs { get; }
        int TsfTimeSpentMs { get; }
        int TsfTimeClassMs { get; }
        string OriginalDocId { get; }
        string DocumentGroupName { get; }
        string DocumentGroupVersion { get; }
        string DocumentGroupCategoryName { get; }
        string DocumentGroupCategoryId { get; }
        string DocumentGroupId { get; }
        string DocumentTypeId { get; }

        /// <summary>The status_kc_doc_field items; never null.</summary>
        IList<IStatusKcDocField> GetStatusKcDocFieldList();

        /// <summary>The status_kc_doc_page items; never null.</summary>
        IList<IStatusKcDocPage> GetStatusKcDocPageList();
    }
}
