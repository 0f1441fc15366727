using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// A KC batch action message: one batch session event, with its batch fields, folders and documents.
    /// </summary>
    public interface IKcBatchAction
    {
        int KcBatchActionKey { get; set; }
        string KcBatchActionId { get; set; }
        int EtlJobKey { get; }
        int SessionProductId { get; }
        string SessionMachineName { get; }
        int SessionEventType { get; }
        string SessionModule { get; }
        string SessionModuleId { get; }
        string SessionKcUser { get; }
        string SessionKcUserFullname { get; }
        int SessionUserType { get; }
        string SessionStationId { get; }
        string SessionBatchName { get; }
        string SessionBatchDescr { get; }
        int SessionBatchPriority { get; }
        DateTime SessionEndDatetime { get; }
        string SessionKcBatchId { get; }
        string SessionBatchClass { get; }
        string SessionBatchClassDescr { get; }
        string SessionSiteName { get; }
        int SessionSiteId { get; }
        int ChSumChFormTypesNum { get; }
        int ChSumDocsCreatedNum { get; }
        int ChSumDocsDeletedNum { get; }
        int ChSumDocsCompletedNum { get; }
        int ChSumPagesDeletedNum { get; }
        int ChSumPagesReplacedNum { get; }
        int ChSumPagesScannedTotalNum { get; }
        int ChTsfDocsUnclassfiedNum { get; }
        int ChTsfBatchRuleFailNum { get; }
        int ChTsfBatchProblemsNum { get; }
        int ChTsfFolderRuleFailNum { get; }
        int ChTsfFolderProblemsNum { get; }
        int ChTsfDocRuleFailNum { get; }
        int ChTsfDocProblemsNum { get; }
        int ChTsfFoldersMergedNum { get; }
        int ChTsfFoldersSplitNum { get; }
        int ChTsfFoldersCreatedNum { get; }
        int ChTsfFoldersDeletedNum { get; }
        int ChTsfSepCorrectSplitNum { get; }
        int ChTsfSepWrongSplitNum { get; }
        int ChTsfSepMissingSplitNum { get; }
        int ChTsfConfClassesChNum { get; }
        int ChTsfSuggClassesChNum { get; }
        int ChTsfSuggClassesAcNum { get; }
        int PerfSumSessionDurSec { get; }
        int PerfTsfTimeClassSepMs { get; }
        DateTime SessionStartTime { get; }
        int PerfSumKeyStrokesNum { get; }
        DateTime StatusBatchCreationTime { get; }
        string StatusBatchCreationUser { get; }
        string StatusBatchCreationStation { get; }
        int StatusBatchState { get; }
        int StatusLoosePagesNum { get; }
        int StatusDocumentsNum { get; }
        int StatusPagesNum { get; }
        string StatusNextModule { get; }
        string StatusNextModuleId { get; }
        bool STypeIsRecognition { get; }
        bool STypeIsValidation { get; }
        bool STypeIsClassification { get; }
        bool STypeIsCorrection { get; }
        bool STypeIsDocreview { get; }
        bool STypeIsAttended { get; }
        int PagesAddedNum { get; }
        int DocsAddedNum { get; }
        string JobId { get; }
        short NodeId { get; }
        short EmbeddedProcessCount { get; }
        string ClassificationGroupName { get; }
        string ClassificationGroupVersion { get; }
        string ClassificationGroupId { get; }
        string ClassificationGroupCategoryName { get; }
        string ClassificationGroupCategoryId { get; }

        /// <summary>The batch_field items; never null.</summary>
        IList<IBatchField> GetBatchFieldList();

        /// <summary>The folder items; never null.</summary>
        IList<IFolder> GetFolderList();

        /// <summary>The status_kc_doc items; never null.</summary>
        IList<IStatusKcDoc> GetStatusKcDocList();
    }
}
