/*
 * Holds one batch_accum_fact row as a set of integer counters and turns it into SQL insert and
 * update statements, provider parameters and ADO.NET DataRows. Each counter has a paired
 * Is...Specified flag that its setter raises. Insert paths (GetInsertParameters, GetInsertString,
 * MapNewDataRow) ignore the flags and write every column. Update paths (GetUpdateParameters,
 * GetUpdateString, MapUpdateDataRow) write only flagged columns. The row key is private, reaches
 * the instance only through SetKeyValue, and decides which row an update string targets. A caller
 * normally builds the parameter array first and passes that same array to the matching string
 * builder, so column names and placeholders line up.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base
{
    /// <summary>
    /// Abstract base for the batch accumulation fact; it declares no abstract members, so
    /// subclasses only add to it. It keeps no shared or static state: every instance carries its
    /// own values and flags, so one instance describes exactly one row.
    /// </summary>
    internal abstract class BatchAccumFactBase : IFact
    {

        /// <summary>
        /// Backing fields for the public counters. Code outside the properties writes to them
        /// directly without raising the matching Is...Specified flag, so that column would be left
        /// out of GetUpdateParameters and MapUpdateDataRow; go through the properties to keep value
        /// and flag in step.
        /// </summary>
        private int _batchKey;
        private int _docsNum;
        private int _pagesNum;
        private int _endToEndSecNum;
        private int _processingSecNum;
        private int _docsCreatedNum;
        private int _docsDeletedNum;
        private int _docsComplNum;
        private int _pagesScannedNum;
        private int _pagesReplacedNum;
        private int _pagesDeletedNum;
        private int _formTypesChangedNum;
        private int _keyStrokNum;
        private int _confClassesChangedNum;
        private int _suggClassesAcceptedNum;
        private int _suggClassesChangedNum;
        private int _corrSplitPointsNum;
        private int _wrongSplitPointsNum;
        private int _missedSplitPointsNum;
        private int _foldersSplitNum;
        private int _foldersMergedNum;
        private int _foldersCreatedNum;
        private int _foldersDeletedNum;
        private int _docsUnclassifiedNum;
        private int _batchRuleFailureNum;
        private int _batchRuleProblemNum;
        private int _docRuleFailureNum;
        private int _docRuleProblemNum;
        private int _folderRuleFailureNum;
        private int _folderRuleProblemNum;
        /// <summary>
        /// Backing field for EtlJobKey; like _batchKey it starts at -1 from the constructor rather
        /// than 0, so an unset key is distinguishable from a zero counter.
        /// </summary>
        private int _etlJobKey;

        /// <summary>
        /// Gives every column a default and leaves every flag cleared. Each setter raises its flag,
        /// so each default assignment is followed by an explicit reset of that flag. If the reset
        /// lines were dropped, every column would count as specified and updates would overwrite
        /// all stored counters with zeros and -1 keys.
        /// </summary>
        public BatchAccumFactBase()
        {
            // -1 marks "no key yet"; GetKey and MapNewDataRow return or write this value until
            // SetKeyValue is called.
            Key = -1;
            // Key has no flag-raising setter, but the flag is still cleared so a fresh instance
            // never emits batch_accum_key into update parameters or rows.
            IsKeySpecified = false;
            // BatchKey's setter raises IsBatchKeySpecified, which is why the next line must follow
            // this one and not precede it.
            BatchKey = -1;
            IsBatchKeySpecified = false;
            // Counters default to 0; because of the flag reset that follows, an insert still
            // writes 0 for a counter that was never set, while an update leaves the stored value
            // alone.
            DocsNum = 0;
            IsDocsNumSpecified = false;
            PagesNum = 0;
            IsPagesNumSpecified = false;
            EndToEndSecNum = 0;
            IsEndToEndSecNumSpecified = false;
            ProcessingSecNum = 0;
            IsProcessingSecNumSpecified = false;
            DocsCreatedNum = 0;
            IsDocsCreatedNumSpecified = false;
            DocsDeletedNum = 0;
            IsDocsDeletedNumSpecified = false;
            DocsComplNum = 0;
            IsDocsComplNumSpecified = false;
            PagesScannedNum = 0;
            IsPagesScannedNumSpecified = false;
            PagesReplacedNum = 0;
            IsPagesReplacedNumSpecified = false;
            PagesDeletedNum = 0;
            IsPagesDeletedNumSpecified = false;
            FormTypesChangedNum = 0;
            IsFormTypesChangedNumSpecified = false;
            KeyStrokNum = 0;
            IsKeyStrokNumSpecified = false;
            ConfClassesChangedNum = 0;
            IsConfClassesChangedNumSpecified = false;
            SuggClassesAcceptedNum = 0;
            IsSuggClassesAcceptedNumSpecified = false;
            SuggClassesChangedNum = 0;
            IsSuggClassesChangedNumSpecified = false;
            CorrSplitPointsNum = 0;
            IsCorrSplitPointsNumSpecified = false;
            WrongSplitPointsNum = 0;
            IsWrongSplitPointsNumSpecified = false;
            MissedSplitPointsNum = 0;
            IsMissedSplitPointsNumSpecified = false;
            FoldersSplitNum = 0;
            IsFoldersSplitNumSpecified = false;
            FoldersMergedNum = 0;
            IsFoldersMergedNumSpecified = false;
            FoldersCreatedNum = 0;
            IsFoldersCreatedNumSpecified = false;
            FoldersDeletedNum = 0;
            IsFoldersDeletedNumSpecified = false;
            DocsUnclassifiedNum = 0;
            IsDocsUnclassifiedNumSpecified = false;
            BatchRuleFailureNum = 0;
            IsBatchRuleFailureNumSpecified = false;
            BatchRuleProblemNum = 0;
            IsBatchRuleProblemNumSpecified = false;
            DocRuleFailureNum = 0;
            IsDocRuleFailureNumSpecified = false;
            DocRuleProblemNum = 0;
            IsDocRuleProblemNumSpecified = false;
            FolderRuleFailureNum = 0;
            IsFolderRuleFailureNumSpecified = false;
            FolderRuleProblemNum = 0;
            IsFolderRuleProblemNumSpecified = false;
            // EtlJobKey shares the -1 default with BatchKey; an insert made before it is assigned
            // writes -1 into etl_job_key.
            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;
        }

        /// <summary>
        /// Private so the only way to set it from outside is SetKeyValue, which also raises
        /// IsKeySpecified; writing it from inside the class without raising the flag would leave it
        /// out of updates.
        /// </summary>
        private int Key { get; set; }
        /// <summary>
        /// Publicly settable, so a caller can clear it after SetKeyValue; GetUpdateString would
        /// then receive no key parameter and fall back to a where clause that matches nothing.
        /// </summary>
        public bool IsKeySpecified { get; set; }
        /// <summary>
        /// Each Is...Specified flag is a plain public property; clearing one after a set removes
        /// that column from the next update without changing the stored value, and setting one
        /// without assigning sends the current value, which may be the default.
        /// </summary>
        public bool IsBatchKeySpecified { get; set; }


        /// <summary>
        /// Same pattern as every counter below: the getter returns the backing field and the setter
        /// stores the value and raises the flag. Assigning the value it already holds still raises
        /// the flag, so BatchKey = -1 causes an update to write -1.
        /// </summary>
        public int BatchKey
        {
            get { return _batchKey; }
            set { _batchKey = value; IsBatchKeySpecified = true; }
        }
        /// <summary>
        /// Nothing in this class clears a flag after an update; reusing an instance for a second
        /// update resends every column flagged earlier.
        /// </summary>
        public bool IsDocsNumSpecified { get; set; }


        /// <summary>
        /// No range checks are made on any counter; negative values and int.MaxValue are stored and
        /// written as given.
        /// </summary>
        public int DocsNum
        {
            get { return _docsNum; }
            set { _docsNum = value; IsDocsNumSpecified = true; }
        }
        public bool IsPagesNumSpecified { get; set; }


        /// <summary>
        /// Setting PagesNum = 0 on a fresh instance raises IsPagesNumSpecified, so a later update
        /// writes pages_num = 0 even though the value equals the default.
        /// </summary>
        public int PagesNum
        {
            get { return _pagesNum; }
            set { _pagesNum = value; IsPagesNumSpecified = true; }
        }
        public bool IsEndToEndSecNumSpecified { get; set; }


        /// <summary>
        /// The setter performs no unit conversion; whatever integer the caller supplies goes into
        /// end_to_end_sec_num unchanged.
        /// </summary>
        public int EndToEndSecNum
        {
            get { return _endToEndSecNum; }
            set { _endToEndSecNum = value; IsEndToEndSecNumSpecified = true; }
        }
        public bool IsProcessingSecNumSpecified { get; set; }


        public int ProcessingSecNum
        {
            get { return _processingSecNum; }
            set { _processingSecNum = value; IsProcessingSecNumSpecified = true; }
        }
        public bool IsDocsCreatedNumSpecified { get; set; }


        public int DocsCreatedNum
        {
            get { return _docsCreatedNum; }
            set { _docsCreatedNum = value; IsDocsCreatedNumSpecified = true; }
        }
        public bool IsDocsDeletedNumSpecified { get; set; }


        public int DocsDeletedNum
        {
            get { return _docsDeletedNum; }
            set { _docsDeletedNum = value; IsDocsDeletedNumSpecified = true; }
        }
        public bool IsDocsComplNumSpecified { get; set; }


        public int DocsComplNum
        {
            get { return _docsComplNum; }
            set { _docsComplNum = value; IsDocsComplNumSpecified = true; }
        }
        public bool IsPagesScannedNumSpecified { get; set; }


        public int PagesScannedNum
        {
            get { return _pagesScannedNum; }
            set { _pagesScannedNum = value; IsPagesScannedNumSpecified = true; }
        }
        public bool IsPagesReplacedNumSpecified { get; set; }


        public int PagesReplacedNum
        {
            get { return _pagesReplacedNum; }
            set { _pagesReplacedNum = value; IsPagesReplacedNumSpecified = true; }
        }
        public bool IsPagesDeletedNumSpecified { get; set; }


        public int PagesDeletedNum
        {
            get { return _pagesDeletedNum; }
            set { _pagesDeletedNum = value; IsPagesDeletedNumSpecified = true; }
        }
        public bool IsFormTypesChangedNumSpecified { get; set; }


        public int FormTypesChangedNum
        {
            get { return _formTypesChangedNum; }
            set { _formTypesChangedNum = value; IsFormTypesChangedNumSpecified = true; }
        }
        public bool IsKeyStrokNumSpecified { get; set; }


        /// <summary>
        /// The property name KeyStrokNum maps to the column key_strok_num in every method below;
        /// renaming one without the other breaks the DataRow and parameter mappings.
        /// </summary>
        public int KeyStrokNum
        {
            get { return _keyStrokNum; }
            set { _keyStrokNum = value; IsKeyStrokNumSpecified = true; }
        }
        public bool IsConfClassesChangedNumSpecified { get; set; }


        public int ConfClassesChangedNum
        {
            get { return _confClassesChangedNum; }
            set { _confClassesChangedNum = value; IsConfClassesChangedNumSpecified = true; }
        }
        public bool IsSuggClassesAcceptedNumSpecified { get; set; }


        public int SuggClassesAcceptedNum
        {
            get { return _suggClassesAcceptedNum; }
            set { _suggClassesAcceptedNum = value; IsSuggClassesAcceptedNumSpecified = true; }
        }
        public bool IsSuggClassesChangedNumSpecified { get; set; }


        public int SuggClassesChangedNum
        {
            get { return _suggClassesChangedNum; }
            set { _suggClassesChangedNum = value; IsSuggClassesChangedNumSpecified = true; }
        }
        public bool IsCorrSplitPointsNumSpecified { get; set; }


        public int CorrSplitPointsNum
        {
            get { return _corrSplitPointsNum; }
            set { _corrSplitPointsNum = value; IsCorrSplitPointsNumSpecified = true; }
        }
        public bool IsWrongSplitPointsNumSpecified { get; set; }


        public int WrongSplitPointsNum
        {
            get { return _wrongSplitPointsNum; }
            set { _wrongSplitPointsNum = value; IsWrongSplitPointsNumSpecified = true; }
        }
        public bool IsMissedSplitPointsNumSpecified { get; set; }


        public int MissedSplitPointsNum
        {
            get { return _missedSplitPointsNum; }
            set { _missedSplitPointsNum = value; IsMissedSplitPointsNumSpecified = true; }
        }
        public bool IsFoldersSplitNumSpecified { get; set; }


        public int FoldersSplitNum
        {
            get { return _foldersSplitNum; }
            set { _foldersSplitNum = value; IsFoldersSplitNumSpecified = true; }
        }
        public bool IsFoldersMergedNumSpecified { get; set; }


        public int FoldersMergedNum
        {
            get { return _foldersMergedNum; }
            set { _foldersMergedNum = value; IsFoldersMergedNumSpecified = true; }
        }
        public bool IsFoldersCreatedNumSpecified { get; set; }


        public int FoldersCreatedNum
        {
            get { return _foldersCreatedNum; }
            set { _foldersCreatedNum = value; IsFoldersCreatedNumSpecified = true; }
        }
        public bool IsFoldersDeletedNumSpecified { get; set; }


        public int FoldersDeletedNum
        {
            get { return _foldersDeletedNum; }
            set { _foldersDeletedNum = value; IsFoldersDeletedNumSpecified = true; }
        }
        public bool IsDocsUnclassifiedNumSpecified { get; set; }


        public int DocsUnclassifiedNum
        {
            get { return _docsUnclassifiedNum; }
            set { _docsUnclassifiedNum = value; IsDocsUnclassifiedNumSpecified = true; }
        }
        public bool IsBatchRuleFailureNumSpecified { get; set; }


        public int BatchRuleFailureNum
        {
            get { return _batchRuleFailureNum; }
            set { _batchRuleFailureNum = value; IsBatchRuleFailureNumSpecified = true; }
        }
        public bool IsBatchRuleProblemNumSpecified { get; set; }


        public int BatchRuleProblemNum
        {
            get { return _batchRuleProblemNum; }
            set { _batchRuleProblemNum = value; IsBatchRuleProblemNumSpecified = true; }
        }
        public bool IsDocRuleFailureNumSpecified { get; set; }


        public int DocRuleFailureNum
        {
            get { return _docRuleFailureNum; }
            set { _docRuleFailureNum = value; IsDocRuleFailureNumSpecified = true; }
        }
        public bool IsDocRuleProblemNumSpecified { get; set; }


        public int DocRuleProblemNum
        {
            get { return _docRuleProblemNum; }
            set { _docRuleProblemNum = value; IsDocRuleProblemNumSpecified = true; }
        }
        public bool IsFolderRuleFailureNumSpecified { get; set; }


        public int FolderRuleFailureNum
        {
            get { return _folderRuleFailureNum; }
            set { _folderRuleFailureNum = value; IsFolderRuleFailureNumSpecified = true; }
        }
        public bool IsFolderRuleProblemNumSpecified { get; set; }


        public int FolderRuleProblemNum
        {
            get { return _folderRuleProblemNum; }
            set { _folderRuleProblemNum = value; IsFolderRuleProblemNumSpecified = true; }
        }
        public bool IsEtlJobKeySpecified { get; set; }


        /// <summary>
        /// Last column in insert order; GetUpdateParameters also emits it last among the counters,
        /// just before the row key.
        /// </summary>
        public int EtlJobKey
        {
            get { return _etlJobKey; }
            set { _etlJobKey = value; IsEtlJobKeySpecified = true; }
        }
        /// <summary>
        /// The only public way to set the row key; raising IsKeySpecified here is what lets
        /// GetUpdateParameters add batch_accum_key and GetUpdateString build a real where clause.
        /// </summary>
        public void SetKeyValue(int key)
        {
            Key = key;
            IsKeySpecified = true;
        }

        #region IFact Members
        /// <summary>
        /// Not supported: the fact table has no name column.
        /// </summary>
        public string GetNameColumnValue()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws for the same reason as GetNameColumnValue: the table has no name column, so
        /// callers must not use the name-based IFact members with this fact.
        /// </summary>
        public void SetNameColumnValue(string s)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Also unsupported; any generic code that looks up facts by name column will throw for
        /// this type.
        /// </summary>
        public string GetNameColumnName()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// GetUpdateString compares each parameter name against this value to decide which
        /// parameter goes into the where clause, so it must equal the name GetUpdateParameters
        /// gives the key parameter.
        /// </summary>
        public string GetKeyColumnName()
        {
            return "batch_accum_key";
        }

        /// <summary>
        /// Used as the update target and as the DataTable name in all three schema builders; the
        /// insert string spells the table name out instead of calling this method.
        /// </summary>
        public string GetTableName()
        {
            return "batch_accum_fact";
        }


        /// <summary>
        /// The column list holds the 31 non-key columns in the same order GetInsertParameters
        /// builds them and omits batch_accum_key; the provider supplies the text inside values(...)
        /// from paramList, so adding or moving a column means changing both methods together.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            
            return ("insert into batch_accum_fact (batch_key, docs_num, pages_num, end_to_end_sec_num, processing_sec_num, docs_created_num, docs_deleted_num, docs_compl_num, pages_scanned_num, pages_replaced_num, pages_deleted_num, form_types_changed_num, key_strok_num, conf_classes_changed_num, sugg_classes_accepted_num, sugg_classes_changed_num, corr_split_points_num, wrong_split_points_num, missed_split_points_num, folders_split_num, folders_merged_num, folders_created_num, folders_deleted_num, docs_unclassified_num, batch_rule_failure_num, batch_rule_problem_num, doc_rule_failure_num, doc_rule_problem_num, folder_rule_failure_num, folder_rule_problem_num, etl_job_key) values (" + provider.GetInsertParameterVarsString(paramList)+ ") ");
        }

        /// <summary>
        /// Builds all 31 non-key parameters regardless of the flags, so unset counters go in as 0
        /// and unset BatchKey or EtlJobKey as -1. The key is never included, matching the column
        /// list in GetInsertString.
        /// </summary>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            var list = new List<IDataParameter>(){ provider.CreateParameter("batch_key", BatchKey), provider.CreateParameter("docs_num", DocsNum), provider.CreateParameter("pages_num", PagesNum), provider.CreateParameter("end_to_end_sec_num", EndToEndSecNum), provider.CreateParameter("processing_sec_num", ProcessingSecNum), provider.CreateParameter("docs_created_num", DocsCreatedNum), provider.CreateParameter("docs_deleted_num", DocsDeletedNum), provider.CreateParameter("docs_compl_num", DocsComplNum), provider.CreateParameter("pages_scanned_num", PagesScannedNum), provider.CreateParameter("pages_replaced_num", PagesReplacedNum), provider.CreateParameter("pages_deleted_num", PagesDeletedNum), provider.CreateParameter("form_types_changed_num", FormTypesChangedNum), provider.CreateParameter("key_strok_num", KeyStrokNum), provider.CreateParameter("conf_classes_changed_num", ConfClassesChangedNum), provider.CreateParameter("sugg_classes_accepted_num", SuggClassesAcceptedNum), provider.CreateParameter("sugg_classes_changed_num", SuggClassesChangedNum), provider.CreateParameter("corr_split_points_num", CorrSplitPointsNum), provider.CreateParameter("wrong_split_points_num", WrongSplitPointsNum), provider.CreateParameter("missed_split_points_num", MissedSplitPointsNum), provider.CreateParameter("folders_split_num", FoldersSplitNum), provider.CreateParameter("folders_merged_num", FoldersMergedNum), provider.CreateParameter("folders_created_num", FoldersCreatedNum), provider.CreateParameter("folders_deleted_num", FoldersDeletedNum), provider.CreateParameter("docs_unclassified_num", DocsUnclassifiedNum), provider.CreateParameter("batch_rule_failure_num", BatchRuleFailureNum), provider.CreateParameter("batch_rule_problem_num", BatchRuleProblemNum), provider.CreateParameter("doc_rule_failure_num", DocRuleFailureNum), provider.CreateParameter("doc_rule_problem_num", DocRuleProblemNum), provider.CreateParameter("folder_rule_failure_num", FolderRuleFailureNum), provider.CreateParameter("folder_rule_problem_num", FolderRuleProblemNum), provider.CreateParameter("etl_job_key", EtlJobKey)};
            
            return list.ToArray();
        }

        /// <summary>
        /// Collects only columns whose flags are raised, in declaration order, and appends the row
        /// key last. Example: after DocsNum = 5 and SetKeyValue(7) on a fresh instance, the array
        /// holds docs_num = 5 and batch_accum_key = 7, nothing else.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            var list = new List<IDataParameter>();

            if (IsBatchKeySpecified) 
                list.Add(provider.CreateParameter("batch_key", BatchKey));
            if (IsDocsNumSpecified) 
                list.Add(provider.CreateParameter("docs_num", DocsNum));
            if (IsPagesNumSpecified) 
                list.Add(provider.CreateParameter("pages_num", PagesNum));
            if (IsEndToEndSecNumSpecified) 
                list.Add(provider.CreateParameter("end_to_end_sec_num", EndToEndSecNum));
            if (IsProcessingSecNumSpecified) 
                list.Add(provider.CreateParameter("processing_sec_num", ProcessingSecNum));
            if (IsDocsCreatedNumSpecified) 
                list.Add(provider.CreateParameter("docs_created_num", DocsCreatedNum));
            if (IsDocsDeletedNumSpecified) 
                list.Add(provider.CreateParameter("docs_deleted_num", DocsDeletedNum));
            if (IsDocsComplNumSpecified) 
                list.Add(provider.CreateParameter("docs_compl_num", DocsComplNum));
            if (IsPagesScannedNumSpecified) 
                list.Add(provider.CreateParameter("pages_scanned_num", PagesScannedNum));
            if (IsPagesReplacedNumSpecified) 
                list.Add(provider.CreateParameter("pages_replaced_num", PagesReplacedNum));
            if (IsPagesDeletedNumSpecified) 
                list.Add(provider.CreateParameter("pages_deleted_num", PagesDeletedNum));
            if (IsFormTypesChangedNumSpecified) 
                list.Add(provider.CreateParameter("form_types_changed_num", FormTypesChangedNum));
            if (IsKeyStrokNumSpecified) 
                list.Add(provider.CreateParameter("key_strok_num", KeyStrokNum));
            if (IsConfClassesChangedNumSpecified) 
                list.Add(provider.CreateParameter("conf_classes_changed_num", ConfClassesChangedNum));
            if (IsSuggClassesAcceptedNumSpecified) 
                list.Add(provider.CreateParameter("sugg_classes_accepted_num", SuggClassesAcceptedNum));
            if (IsSuggClassesChangedNumSpecified) 
                list.Add(provider.CreateParameter("sugg_classes_changed_num", SuggClassesChangedNum));
            if (IsCorrSplitPointsNumSpecified) 
                list.Add(provider.CreateParameter("corr_split_points_num", CorrSplitPointsNum));
            if (IsWrongSplitPointsNumSpecified) 
                list.Add(provider.CreateParameter("wrong_split_points_num", WrongSplitPointsNum));
            if (IsMissedSplitPointsNumSpecified) 
                list.Add(provider.CreateParameter("missed_split_points_num", MissedSplitPointsNum));
            if (IsFoldersSplitNumSpecified) 
                list.Add(provider.CreateParameter("folders_split_num", FoldersSplitNum));
            if (IsFoldersMergedNumSpecified) 
                list.Add(provider.CreateParameter("folders_merged_num", FoldersMergedNum));
            if (IsFoldersCreatedNumSpecified) 
                list.Add(provider.CreateParameter("folders_created_num", FoldersCreatedNum));
            if (IsFoldersDeletedNumSpecified) 
                list.Add(provider.CreateParameter("folders_deleted_num", FoldersDeletedNum));
            if (IsDocsUnclassifiedNumSpecified) 
                list.Add(provider.CreateParameter("docs_unclassified_num", DocsUnclassifiedNum));
            if (IsBatchRuleFailureNumSpecified) 
                list.Add(provider.CreateParameter("batch_rule_failure_num", BatchRuleFailureNum));
            if (IsBatchRuleProblemNumSpecified) 
                list.Add(provider.CreateParameter("batch_rule_problem_num", BatchRuleProblemNum));
            if (IsDocRuleFailureNumSpecified) 
                list.Add(provider.CreateParameter("doc_rule_failure_num", DocRuleFailureNum));
            if (IsDocRuleProblemNumSpecified) 
                list.Add(provider.CreateParameter("doc_rule_problem_num", DocRuleProblemNum));
            if (IsFolderRuleFailureNumSpecified) 
                list.Add(provider.CreateParameter("folder_rule_failure_num", FolderRuleFailureNum));
            if (IsFolderRuleProblemNumSpecified) 
                list.Add(provider.CreateParameter("folder_rule_problem_num", FolderRuleProblemNum));
            if (IsEtlJobKeySpecified) 
                list.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
            // Added after every counter so the key parameter is the final element; GetUpdateString
            // finds it by name, not position, so this order only matters for the parameter array
            // itself.
            if (IsKeySpecified)  
                list.Add(provider.CreateParameter("batch_accum_key", Key));

            return list.ToArray();
        }

        /// <summary>
        /// Turns the parameter array from GetUpdateParameters into an update statement: every
        /// non-key parameter becomes "name = placeholder," and the key parameter becomes the where
        /// clause, with the placeholder text coming from the provider.
        /// </summary>
        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            StringBuilder sb = new StringBuilder(String.Format("update {0} set ", GetTableName()));

            // Default where clause that matches no row, so a parameter array without the key
            // produces an update that changes nothing rather than one that rewrites every row.
            string whereClause = String.Format(" where 1 = 2 ");

            foreach (var param in paramList)
            {
                // Matching is by exact parameter name, so a provider that renames parameters on
                // creation would stop the key from being recognised.
                if (param.ParameterName != GetKeyColumnName())
                {
                    sb.Append(param.ParameterName + " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }
                else
                {
                    // If the array held the key twice, the later one wins since the clause is
                    // replaced, not appended.
                    whereClause = String.Format(" where {0} = {1} ", param.ParameterName, provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }
            // Drops the last character, which is the trailing comma after the final assignment.
            // With docs_num and the key, the result reads "update batch_accum_fact set docs_num =
            // P1 where batch_accum_key = P2", where P1 and P2 are the provider's placeholders for
            // those names.
            return sb.ToString().Remove(sb.Length - 1) + whereClause;
        }

        /// <summary>
        /// Returns -1 until SetKeyValue is called; callers can test for -1 to see whether the key
        /// has been assigned.
        /// </summary>
        public int GetKey()
        {
            return Key;
        }

        /// <summary>
        /// Creates a row from the table, fills all 32 columns regardless of the flags, and adds it
        /// to the table before returning it. The table needs every column name used here, which
        /// CreateTableSchema and CreateTableSchemaWithConstraints supply.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            DataRow row = table.NewRow();

            // Writes Key even when it was never set, so a new row can carry -1 as batch_accum_key;
            // under CreateTableSchemaWithConstraints that passes the non-null rule since -1 is not
            // null.
            row["batch_accum_key"] = Key;
            row["batch_key"] = BatchKey;
            row["docs_num"] = DocsNum;
            row["pages_num"] = PagesNum;
            row["end_to_end_sec_num"] = EndToEndSecNum;
            row["processing_sec_num"] = ProcessingSecNum;
            row["docs_created_num"] = DocsCreatedNum;
            row["docs_deleted_num"] = DocsDeletedNum;
            row["docs_compl_num"] = DocsComplNum;
            row["pages_scanned_num"] = PagesScannedNum;
            row["pages_replaced_num"] = PagesReplacedNum;
            row["pages_deleted_num"] = PagesDeletedNum;
            row["form_types_changed_num"] = FormTypesChangedNum;
            row["key_strok_num"] = KeyStrokNum;
            row["conf_classes_changed_num"] = ConfClassesChangedNum;
            row["sugg_classes_accepted_num"] = SuggClassesAcceptedNum;
            row["sugg_classes_changed_num"] = SuggClassesChangedNum;
            row["corr_split_points_num"] = CorrSplitPointsNum;
            row["wrong_split_points_num"] = WrongSplitPointsNum;
            row["missed_split_points_num"] = MissedSplitPointsNum;
            row["folders_split_num"] = FoldersSplitNum;
            row["folders_merged_num"] = FoldersMergedNum;
            row["folders_created_num"] = FoldersCreatedNum;
            row["folders_deleted_num"] = FoldersDeletedNum;
            row["docs_unclassified_num"] = DocsUnclassifiedNum;
            row["batch_rule_failure_num"] = BatchRuleFailureNum;
            row["batch_rule_problem_num"] = BatchRuleProblemNum;
            row["doc_rule_failure_num"] = DocRuleFailureNum;
            row["doc_rule_problem_num"] = DocRuleProblemNum;
            row["folder_rule_failure_num"] = FolderRuleFailureNum;
            row["folder_rule_problem_num"] = FolderRuleProblemNum;
            row["etl_job_key"] = EtlJobKey;

            // The row is already part of table.Rows on return; callers must not add it a second
            // time, which DataRowCollection would reject.
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Copies only flagged values into an existing row and leaves other columns as they were.
        /// Unlike GetUpdateParameters it writes the key first when flagged, so a row can be
        /// re-keyed through SetKeyValue.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            // The row must belong to a table that has every column named below, or the indexer
            // throws as soon as a flagged column is missing.
            if (IsKeySpecified) 
                row["batch_accum_key"] = Key;
            if (IsBatchKeySpecified) 
                row["batch_key"] = BatchKey;
            if (IsDocsNumSpecified) 
                row["docs_num"] = DocsNum;
            if (IsPagesNumSpecified) 
                row["pages_num"] = PagesNum;
            if (IsEndToEndSecNumSpecified) 
                row["end_to_end_sec_num"] = EndToEndSecNum;
            if (IsProcessingSecNumSpecified) 
                row["processing_sec_num"] = ProcessingSecNum;
            if (IsDocsCreatedNumSpecified) 
                row["docs_created_num"] = DocsCreatedNum;
            if (IsDocsDeletedNumSpecified) 
                row["docs_deleted_num"] = DocsDeletedNum;
            if (IsDocsComplNumSpecified) 
                row["docs_compl_num"] = DocsComplNum;
            if (IsPagesScannedNumSpecified) 
                row["pages_scanned_num"] = PagesScannedNum;
            if (IsPagesReplacedNumSpecified) 
                row["pages_replaced_num"] = PagesReplacedNum;
            if (IsPagesDeletedNumSpecified) 
                row["pages_deleted_num"] = PagesDeletedNum;
            if (IsFormTypesChangedNumSpecified) 
                row["form_types_changed_num"] = FormTypesChangedNum;
            if (IsKeyStrokNumSpecified) 
                row["key_strok_num"] = KeyStrokNum;
            if (IsConfClassesChangedNumSpecified) 
                row["conf_classes_changed_num"] = ConfClassesChangedNum;
            if (IsSuggClassesAcceptedNumSpecified) 
                row["sugg_classes_accepted_num"] = SuggClassesAcceptedNum;
            if (IsSuggClassesChangedNumSpecified) 
                row["sugg_classes_changed_num"] = SuggClassesChangedNum;
            if (IsCorrSplitPointsNumSpecified) 
                row["corr_split_points_num"] = CorrSplitPointsNum;
            if (IsWrongSplitPointsNumSpecified) 
                row["wrong_split_points_num"] = WrongSplitPointsNum;
            if (IsMissedSplitPointsNumSpecified) 
                row["missed_split_points_num"] = MissedSplitPointsNum;
            if (IsFoldersSplitNumSpecified) 
                row["folders_split_num"] = FoldersSplitNum;
            if (IsFoldersMergedNumSpecified) 
                row["folders_merged_num"] = FoldersMergedNum;
            if (IsFoldersCreatedNumSpecified) 
                row["folders_created_num"] = FoldersCreatedNum;
            if (IsFoldersDeletedNumSpecified) 
                row["folders_deleted_num"] = FoldersDeletedNum;
            if (IsDocsUnclassifiedNumSpecified) 
                row["docs_unclassified_num"] = DocsUnclassifiedNum;
            if (IsBatchRuleFailureNumSpecified) 
                row["batch_rule_failure_num"] = BatchRuleFailureNum;
            if (IsBatchRuleProblemNumSpecified) 
                row["batch_rule_problem_num"] = BatchRuleProblemNum;
            if (IsDocRuleFailureNumSpecified) 
                row["doc_rule_failure_num"] = DocRuleFailureNum;
            if (IsDocRuleProblemNumSpecified) 
                row["doc_rule_problem_num"] = DocRuleProblemNum;
            if (IsFolderRuleFailureNumSpecified) 
                row["folder_rule_failure_num"] = FolderRuleFailureNum;
            if (IsFolderRuleProblemNumSpecified) 
                row["folder_rule_problem_num"] = FolderRuleProblemNum;
            // Last flagged column; the method returns without adding the row to any table or
            // accepting changes, leaving that to the caller.
            if (IsEtlJobKeySpecified)
                row["etl_job_key"] = EtlJobKey;
            
        }

        /// <summary>
        /// Creates a new table named after the fact and delegates to the overload, so both schema
        /// paths stay identical.
        /// </summary>
        public DataTable CreateTableSchema()
        {
            DataTable table = new DataTable(GetTableName());
            return CreateTableSchema(table);
        }

        /// <summary>
        /// Renames the given table and appends all 32 integer columns in the order MapNewDataRow
        /// fills them. The table must not already contain any of these names, since
        /// DataColumnCollection.Add throws on a duplicate column name.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            // The table name is overwritten even when the caller supplied a table with another
            // name.
            rv.TableName = GetTableName();
            // Columns here allow DBNull; a row built outside MapNewDataRow may leave values empty
            // without error.
            rv.Columns.Add("batch_accum_key", typeof(int));
            rv.Columns.Add("batch_key", typeof(int));
            rv.Columns.Add("docs_num", typeof(int));
            rv.Columns.Add("pages_num", typeof(int));
            rv.Columns.Add("end_to_end_sec_num", typeof(int));
            rv.Columns.Add("processing_sec_num", typeof(int));
            rv.Columns.Add("docs_created_num", typeof(int));
            rv.Columns.Add("docs_deleted_num", typeof(int));
            rv.Columns.Add("docs_compl_num", typeof(int));
            rv.Columns.Add("pages_scanned_num", typeof(int));
            rv.Columns.Add("pages_replaced_num", typeof(int));
            rv.Columns.Add("pages_deleted_num", typeof(int));
            rv.Columns.Add("form_types_changed_num", typeof(int));
            rv.Columns.Add("key_strok_num", typeof(int));
            rv.Columns.Add("conf_classes_changed_num", typeof(int));
            rv.Columns.Add("sugg_classes_accepted_num", typeof(int));
            rv.Columns.Add("sugg_classes_changed_num", typeof(int));
            rv.Columns.Add("corr_split_points_num", typeof(int));
            rv.Columns.Add("wrong_split_points_num", typeof(int));
            rv.Columns.Add("missed_split_points_num", typeof(int));
            rv.Columns.Add("folders_split_num", typeof(int));
            rv.Columns.Add("folders_merged_num", typeof(int));
            rv.Columns.Add("folders_created_num", typeof(int));
            rv.Columns.Add("folders_deleted_num", typeof(int));
            rv.Columns.Add("docs_unclassified_num", typeof(int));
            rv.Columns.Add("batch_rule_failure_num", typeof(int));
            rv.Columns.Add("batch_rule_problem_num", typeof(int));
            rv.Columns.Add("doc_rule_failure_num", typeof(int));
            rv.Columns.Add("doc_rule_problem_num", typeof(int));
            rv.Columns.Add("folder_rule_failure_num", typeof(int));
            rv.Columns.Add("folder_rule_problem_num", typeof(int));
            rv.Columns.Add("etl_job_key", typeof(int));
            return rv;
        }

        /// <summary>
        /// Builds the same 32 columns on a new table but marks each as non-nullable, so any row
        /// that leaves a column unset is rejected. MapNewDataRow fills every column, so rows it
        /// creates meet this rule.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            DataTable rv = new DataTable(GetTableName());
            DataColumn col;
            col = rv.Columns.Add("batch_accum_key", typeof(int));
            // AllowDBNull = false is applied column by column through the returned DataColumn;
            // adding a column without this step would make that column nullable, unlike the rest.
            col.AllowDBNull = false;
            col = rv.Columns.Add("batch_key", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("docs_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("pages_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("end_to_end_sec_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("processing_sec_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("docs_created_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("docs_deleted_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("docs_compl_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("pages_scanned_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("pages_replaced_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("pages_deleted_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("form_types_changed_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("key_strok_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("conf_classes_changed_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("sugg_classes_accepted_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("sugg_classes_changed_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("corr_split_points_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("wrong_split_points_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("missed_split_points_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("folders_split_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("folders_merged_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("folders_created_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("folders_deleted_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("docs_unclassified_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("batch_rule_failure_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("batch_rule_problem_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("doc_rule_failure_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("doc_rule_problem_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("folder_rule_failure_num", typeof(int));
            col.AllowDBNull = false;
            col = rv.Columns.Add("folder_rule_problem_num", typeof(int));
            col.AllowDBNull = false;
            // etl_job_key is the last column in every schema, insert and row mapping here; adding
            // columns after it means extending each of those lists in the same position.
            col = rv.Columns.Add("etl_job_key", typeof(int));
            col.AllowDBNull = false;
            return rv;
        }
        #endregion
    }
}
