/*
 * Holds one row of the batch_sess_snapshot_fact warehouse table in memory and turns it into
 * parameterised SQL or DataTable rows. Each column value sits behind a property whose setter also
 * raises a matching Is...Specified flag. The constructor fills in defaults and then clears every
 * flag, so a fresh object reports nothing as specified. The insert paths (GetInsertString with
 * GetInsertParameters, and MapNewDataRow) write every value column whatever the flags say. The
 * update paths (GetUpdateParameters with GetUpdateString, and MapUpdateDataRow) write only flagged
 * columns. The row key is set through SetKeyValue and becomes the WHERE target of an update.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base
{
        /// <summary>
        /// Abstract, so a concrete fact class derives from it. It keeps the column state and the
        /// SQL and DataTable mapping for batch_sess_snapshot_fact. Instances are mutable. The
        /// Specified flags are plain public auto-properties, so a caller can also raise or clear a
        /// flag directly without touching the value it guards.
        /// </summary>
        internal abstract class BatchSessSnapshotFactBase : IFact
        {
             /// <summary>
             /// Assigns a default to each column and then sets that column's flag back to false.
             /// The reset has to come after the assignment, because the property setters raise the
             /// flag. Without the second line of each pair, every column of a fresh object would
             /// count as specified, and GetUpdateParameters would send all the defaults. Keys start
             /// at -1, counters at 0, the text id at a placeholder string, and the end time at
             /// 1753-01-01 midnight.
             /// </summary>
             public BatchSessSnapshotFactBase()
             {
                        // Key is a plain auto-property whose setter touches no flag.
                        // IsKeySpecified starts false here and is raised only by SetKeyValue, so
                        // -1 with a false flag marks an object that has no key yet.
                        Key = -1;
                        IsKeySpecified = false;

                        // This placeholder string, not null, is what GetInsertParameters and
                        // MapNewDataRow send for batch_sess_id when the caller never assigns
                        // BatchSessId, because neither method consults the flag.
                        BatchSessId = "Not set";
                        // Example of the ordering rule: the line above ran the BatchSessId setter,
                        // which set this flag to true. This line returns it to false, so an update
                        // built from a fresh object leaves batch_sess_id out.
                        IsBatchSessIdSpecified = false;

                        // ModKey, StationKey, UserKey, BatchKey and the start and end date and
                        // time keys below all start at -1. That is the value the insert paths
                        // write for any of them the caller never sets.
                        ModKey = -1;
                        IsModKeySpecified = false;

                        StationKey = -1;
                        IsStationKeySpecified = false;

                        UserKey = -1;
                        IsUserKeySpecified = false;

                        BatchKey = -1;
                        IsBatchKeySpecified = false;

                        StartDateKey = -1;
                        IsStartDateKeySpecified = false;

                        StartTimeKey = -1;
                        IsStartTimeKeySpecified = false;

                        EndDateKey = -1;
                        IsEndDateKeySpecified = false;

                        EndTimeKey = -1;
                        IsEndTimeKeySpecified = false;

                        // Built without a DateTimeKind argument, so its Kind is Unspecified. The
                        // insert and new-row paths send this value as it is when DtEndDatetime is
                        // never assigned, because they do not look at IsDtEndDatetimeSpecified.
                        DtEndDatetime = new DateTime(1753, 1, 1, 0, 0, 0);
                        IsDtEndDatetimeSpecified = false;

                        // SessionType, BatchState and the counters from here on start at 0. An
                        // unset counter is therefore inserted as zero, and the stored row cannot
                        // tell it apart from a counted zero.
                        SessionType = 0;
                        IsSessionTypeSpecified = false;

                        // IsAttendedSess defaults to false. Its flag is spelled
                        // IsIsAttendedSessSpecified, which is the Is...Specified pattern applied
                        // to the name IsAttendedSess, so search for that exact spelling when
                        // changing it.
                        IsAttendedSess = false;
                        IsIsAttendedSessSpecified = false;

                        BatchState = 0;
                        IsBatchStateSpecified = false;

                        SessDurationSec = 0;
                        IsSessDurationSecSpecified = false;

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

                        DocsNum = 0;
                        IsDocsNumSpecified = false;

                        PagesNum = 0;
                        IsPagesNumSpecified = false;

                        MsInClassSep = 0;
                        IsMsInClassSepSpecified = false;

                        // EtlJobKey starts at -1, like the other key columns and unlike the
                        // counters around it, so an unset job key is written as -1 by the insert
                        // paths.
                        EtlJobKey = -1;
                        IsEtlJobKeySpecified = false;

                        PagesAddedNum = 0;
                        IsPagesAddedNumSpecified = false;

                        DocsAddedNum = 0;
                        IsDocsAddedNumSpecified = false;

                        // A new 16-byte array, so TaJobId is non-null from construction on and the
                        // insert and new-row paths have an array to send. The TaJobId setter later
                        // replaces this reference rather than writing into the array.
                        TaJobId = new byte[16];
                        IsTaJobIdSpecified = false;

                        // TaNodeId and TaEmbeddedProcessCount are short fields.
                        // GetInsertParameters and GetUpdateParameters widen them to int before
                        // building parameters, while the DataRow methods store the short value
                        // directly.
                        TaNodeId = 0;
                        IsTaNodeIdSpecified = false;

                        TaEmbeddedProcessCount = 0;
                        IsTaEmbeddedProcessCountSpecified = false;

                        // TaClassificationGroupKey is an int key defaulting to -1, unlike the two
                        // short ta_ fields just before it.
                        TaClassificationGroupKey = -1;
                        IsTaClassificationGroupKeySpecified = false;
             }

            /// <summary>
            /// Private, so other code, subclasses included, reads it through GetKey and writes it
            /// through SetKeyValue. SetKeyValue is what raises IsKeySpecified, since this
            /// auto-property has no flag logic.
            /// </summary>
            private int Key { get; set; }

            /// <summary>
            /// Decides whether GetUpdateParameters adds the key parameter and whether
            /// MapUpdateDataRow writes the key column. GetUpdateString depends on that parameter
            /// for a WHERE clause that can match any row.
            /// </summary>
            public bool IsKeySpecified { get; set; }

      	    /// <summary>
      	    /// Each flag pairs with the property that follows it. The property's setter raises the
      	    /// flag on any assignment, even one that stores the value already held. Nothing in this
      	    /// class lowers a flag after construction, so an assigned field stays in every later
      	    /// update built from this object unless the caller clears the flag directly.
      	    /// </summary>
      	    public bool IsBatchSessIdSpecified { get; set; }

            private string _batchSessId;
            /// <summary>
            /// GetNameColumnValue and SetNameColumnValue also read and write this property, so
            /// setting the name by either route raises IsBatchSessIdSpecified. The setter accepts
            /// and stores null without a check.
            /// </summary>
            public string BatchSessId
            {
                  get
                  {
                             return _batchSessId;
                  }
                  set
                  {
                             _batchSessId = value;
                             IsBatchSessIdSpecified = true;
                  }
            }

      	    public bool IsModKeySpecified { get; set; }

            private int _modKey;
            /// <summary>
            /// Example of the flag rule: after construction ModKey is -1 and unflagged. Assigning
            /// ModKey = -1 leaves the value the same but raises IsModKeySpecified, so mod_key = -1
            /// then appears in GetUpdateParameters and MapUpdateDataRow.
            /// </summary>
            public int ModKey
            {
                  get
                  {
                             return _modKey;
                  }
                  set
                  {
                             _modKey = value;
                             IsModKeySpecified = true;
                  }
            }

      	    public bool IsStationKeySpecified { get; set; }

            private int _stationKey;
            public int StationKey
            {
                  get
                  {
                             return _stationKey;
                  }
                  set
                  {
                             _stationKey = value;
                             IsStationKeySpecified = true;
                  }
            }

      	    public bool IsUserKeySpecified { get; set; }

            private int _userKey;
            public int UserKey
            {
                  get
                  {
                             return _userKey;
                  }
                  set
                  {
                             _userKey = value;
                             IsUserKeySpecified = true;
                  }
            }

      	    public bool IsBatchKeySpecified { get; set; }

            private int _batchKey;
            public int BatchKey
            {
                  get
                  {
                             return _batchKey;
                  }
                  set
                  {
                             _batchKey = value;
                             IsBatchKeySpecified = true;
                  }
            }

      	    public bool IsStartDateKeySpecified { get; set; }

            private int _startDateKey;
            public int StartDateKey
            {
                  get
                  {
                             return _startDateKey;
                  }
                  set
                  {
                             _startDateKey = value;
                             IsStartDateKeySpecified = true;
                  }
            }

      	    public bool IsStartTimeKeySpecified { get; set; }

            private int _startTimeKey;
            public int StartTimeKey
            {
                  get
                  {
                             return _startTimeKey;
                  }
                  set
                  {
                             _startTimeKey = value;
                             IsStartTimeKeySpecified = true;
                  }
            }

      	    public bool IsEndDateKeySpecified { get; set; }

            private int _endDateKey;
            public int EndDateKey
            {
                  get
                  {
                             return _endDateKey;
                  }
                  set
                  {
                             _endDateKey = value;
                             IsEndDateKeySpecified = true;
                  }
            }

      	    public bool IsEndTimeKeySpecified { get; set; }

            private int _endTimeKey;
            public int EndTimeKey
            {
                  get
                  {
                             return _endTimeKey;
                  }
                  set
                  {
                             _endTimeKey = value;
                             IsEndTimeKeySpecified = true;
                  }
            }

      	    public bool IsDtEndDatetimeSpecified { get; set; }

            private DateTime _dtEndDatetime;
            /// <summary>
            /// Stored as given, with its DateTimeKind. No conversion or range check happens here,
            /// so whatever is assigned goes unchanged to the parameter and DataRow code.
            /// </summary>
            public DateTime DtEndDatetime
            {
                  get
                  {
                             return _dtEndDatetime;
                  }
                  set
                  {
                             _dtEndDatetime = value;
                             IsDtEndDatetimeSpecified = true;
                  }
            }

      	    public bool IsSessionTypeSpecified { get; set; }

            private int _sessionType;
            public int SessionType
            {
                  get
                  {
                             return _sessionType;
                  }
                  set
                  {
                             _sessionType = value;
                             IsSessionTypeSpecified = true;
                  }
            }

      	    public bool IsIsAttendedSessSpecified { get; set; }

            private bool _isAttendedSess;
            /// <summary>
            /// Sent as a bool parameter and stored in the bool-typed is_attended_sess column.
            /// Assigning it through this setter raises the doubled-prefix flag above.
            /// </summary>
            public bool IsAttendedSess
            {
                  get
                  {
                             return _isAttendedSess;
                  }
                  set
                  {
                             _isAttendedSess = value;
                             IsIsAttendedSessSpecified = true;
                  }
            }

      	    public bool IsBatchStateSpecified { get; set; }

            private int _batchState;
            public int BatchState
            {
                  get
                  {
                             return _batchState;
                  }
                  set
                  {
                             _batchState = value;
                             IsBatchStateSpecified = true;
                  }
            }

      	    public bool IsSessDurationSecSpecified { get; set; }

            private int _sessDurationSec;
            public int SessDurationSec
            {
                  get
                  {
                             return _sessDurationSec;
                  }
                  set
                  {
                             _sessDurationSec = value;
                             IsSessDurationSecSpecified = true;
                  }
            }

      	    public bool IsDocsCreatedNumSpecified { get; set; }

            private int _docsCreatedNum;
            public int DocsCreatedNum
            {
                  get
                  {
                             return _docsCreatedNum;
                  }
                  set
                  {
                             _docsCreatedNum = value;
                             IsDocsCreatedNumSpecified = true;
                  }
            }

      	    public bool IsDocsDeletedNumSpecified { get; set; }

            private int _docsDeletedNum;
            public int DocsDeletedNum
            {
                  get
                  {
                             return _docsDeletedNum;
                  }
                  set
                  {
                             _docsDeletedNum = value;
                             IsDocsDeletedNumSpecified = true;
                  }
            }

      	    public bool IsDocsComplNumSpecified { get; set; }

            private int _docsComplNum;
            public int DocsComplNum
            {
                  get
                  {
                             return _docsComplNum;
                  }
                  set
                  {
                             _docsComplNum = value;
                             IsDocsComplNumSpecified = true;
                  }
            }

      	    public bool IsPagesScannedNumSpecified { get; set; }

            private int _pagesScannedNum;
            public int PagesScannedNum
            {
                  get
                  {
                             return _pagesScannedNum;
                  }
                  set
                  {
                             _pagesScannedNum = value;
                             IsPagesScannedNumSpecified = true;
                  }
            }

      	    public bool IsPagesReplacedNumSpecified { get; set; }

            private int _pagesReplacedNum;
            public int PagesReplacedNum
            {
                  get
                  {
                             return _pagesReplacedNum;
                  }
                  set
                  {
                             _pagesReplacedNum = value;
                             IsPagesReplacedNumSpecified = true;
                  }
            }

      	    public bool IsPagesDeletedNumSpecified { get; set; }

            private int _pagesDeletedNum;
            public int PagesDeletedNum
            {
                  get
                  {
                             return _pagesDeletedNum;
                  }
                  set
                  {
                             _pagesDeletedNum = value;
                             IsPagesDeletedNumSpecified = true;
                  }
            }

      	    public bool IsFormTypesChangedNumSpecified { get; set; }

            private int _formTypesChangedNum;
            public int FormTypesChangedNum
            {
                  get
                  {
                             return _formTypesChangedNum;
                  }
                  set
                  {
                             _formTypesChangedNum = value;
                             IsFormTypesChangedNumSpecified = true;
                  }
            }

      	    public bool IsKeyStrokNumSpecified { get; set; }

            private int _keyStrokNum;
            public int KeyStrokNum
            {
                  get
                  {
                             return _keyStrokNum;
                  }
                  set
                  {
                             _keyStrokNum = value;
                             IsKeyStrokNumSpecified = true;
                  }
            }

      	    public bool IsConfClassesChangedNumSpecified { get; set; }

            private int _confClassesChangedNum;
            public int ConfClassesChangedNum
            {
                  get
                  {
                             return _confClassesChangedNum;
                  }
                  set
                  {
                             _confClassesChangedNum = value;
                             IsConfClassesChangedNumSpecified = true;
                  }
            }

      	    public bool IsSuggClassesAcceptedNumSpecified { get; set; }

            private int _suggClassesAcceptedNum;
            public int SuggClassesAcceptedNum
            {
                  get
                  {
                             return _suggClassesAcceptedNum;
                  }
                  set
                  {
                             _suggClassesAcceptedNum = value;
                             IsSuggClassesAcceptedNumSpecified = true;
                  }
            }

      	    public bool IsSuggClassesChangedNumSpecified { get; set; }

            private int _suggClassesChangedNum;
            public int SuggClassesChangedNum
            {
                  get
                  {
                             return _suggClassesChangedNum;
                  }
                  set
                  {
                             _suggClassesChangedNum = value;
                             IsSuggClassesChangedNumSpecified = true;
                  }
            }

      	    public bool IsCorrSplitPointsNumSpecified { get; set; }

            private int _corrSplitPointsNum;
            public int CorrSplitPointsNum
            {
                  get
                  {
                             return _corrSplitPointsNum;
                  }
                  set
                  {
                             _corrSplitPointsNum = value;
                             IsCorrSplitPointsNumSpecified = true;
                  }
            }

      	    public bool IsWrongSplitPointsNumSpecified { get; set; }

            private int _wrongSplitPointsNum;
            public int WrongSplitPointsNum
            {
                  get
                  {
                             return _wrongSplitPointsNum;
                  }
                  set
                  {
                             _wrongSplitPointsNum = value;
                             IsWrongSplitPointsNumSpecified = true;
                  }
            }

      	    public bool IsMissedSplitPointsNumSpecified { get; set; }

            private int _missedSplitPointsNum;
            public int MissedSplitPointsNum
            {
                  get
                  {
                             return _missedSplitPointsNum;
                  }
                  set
                  {
                             _missedSplitPointsNum = value;
                             IsMissedSplitPointsNumSpecified = true;
                  }
            }

      	    public bool IsFoldersSplitNumSpecified { get; set; }

            private int _foldersSplitNum;
            public int FoldersSplitNum
            {
                  get
                  {
                             return _foldersSplitNum;
                  }
                  set
                  {
                             _foldersSplitNum = value;
                             IsFoldersSplitNumSpecified = true;
                  }
            }

      	    public bool IsFoldersMergedNumSpecified { get; set; }

            private int _foldersMergedNum;
            public int FoldersMergedNum
            {
                  get
                  {
                             return _foldersMergedNum;
                  }
                  set
                  {
                             _foldersMergedNum = value;
                             IsFoldersMergedNumSpecified = true;
                  }
            }

      	    public bool IsFoldersCreatedNumSpecified { get; set; }

            private int _foldersCreatedNum;
            public int FoldersCreatedNum
            {
                  get
                  {
                             return _foldersCreatedNum;
                  }
                  set
                  {
                             _foldersCreatedNum = value;
                             IsFoldersCreatedNumSpecified = true;
                  }
            }

      	    public bool IsFoldersDeletedNumSpecified { get; set; }

            private int _foldersDeletedNum;
            public int FoldersDeletedNum
            {
                  get
                  {
                             return _foldersDeletedNum;
                  }
                  set
                  {
                             _foldersDeletedNum = value;
                             IsFoldersDeletedNumSpecified = true;
                  }
            }

      	    public bool IsDocsUnclassifiedNumSpecified { get; set; }

            private int _docsUnclassifiedNum;
            public int DocsUnclassifiedNum
            {
                  get
                  {
                             return _docsUnclassifiedNum;
                  }
                  set
                  {
                             _docsUnclassifiedNum = value;
                             IsDocsUnclassifiedNumSpecified = true;
                  }
            }

      	    public bool IsBatchRuleFailureNumSpecified { get; set; }

            private int _batchRuleFailureNum;
            public int BatchRuleFailureNum
            {
                  get
                  {
                             return _batchRuleFailureNum;
                  }
                  set
                  {
                             _batchRuleFailureNum = value;
                             IsBatchRuleFailureNumSpecified = true;
                  }
            }

      	    public bool IsBatchRuleProblemNumSpecified { get; set; }

            private int _batchRuleProblemNum;
            public int BatchRuleProblemNum
            {
                  get
                  {
                             return _batchRuleProblemNum;
                  }
                  set
                  {
                             _batchRuleProblemNum = value;
                             IsBatchRuleProblemNumSpecified = true;
                  }
            }

      	    public bool IsDocRuleFailureNumSpecified { get; set; }

            private int _docRuleFailureNum;
            public int DocRuleFailureNum
            {
                  get
                  {
                             return _docRuleFailureNum;
                  }
                  set
                  {
                             _docRuleFailureNum = value;
                             IsDocRuleFailureNumSpecified = true;
                  }
            }

      	    public bool IsDocRuleProblemNumSpecified { get; set; }

            private int _docRuleProblemNum;
            public int DocRuleProblemNum
            {
                  get
                  {
                             return _docRuleProblemNum;
                  }
                  set
                  {
                             _docRuleProblemNum = value;
                             IsDocRuleProblemNumSpecified = true;
                  }
            }

      	    public bool IsFolderRuleFailureNumSpecified { get; set; }

            private int _folderRuleFailureNum;
            public int FolderRuleFailureNum
            {
                  get
                  {
                             return _folderRuleFailureNum;
                  }
                  set
                  {
                             _folderRuleFailureNum = value;
                             IsFolderRuleFailureNumSpecified = true;
                  }
            }

      	    public bool IsFolderRuleProblemNumSpecified { get; set; }

            private int _folderRuleProblemNum;
            public int FolderRuleProblemNum
            {
                  get
                  {
                             return _folderRuleProblemNum;
                  }
                  set
                  {
                             _folderRuleProblemNum = value;
                             IsFolderRuleProblemNumSpecified = true;
                  }
            }

      	    public bool IsDocsNumSpecified { get; set; }

            private int _docsNum;
            public int DocsNum
            {
                  get
                  {
                             return _docsNum;
                  }
                  set
                  {
                             _docsNum = value;
                             IsDocsNumSpecified = true;
                  }
            }

      	    public bool IsPagesNumSpecified { get; set; }

            private int _pagesNum;
            public int PagesNum
            {
                  get
                  {
                             return _pagesNum;
                  }
                  set
                  {
                             _pagesNum = value;
                             IsPagesNumSpecified = true;
                  }
            }

      	    public bool IsMsInClassSepSpecified { get; set; }

            private int _msInClassSep;
            public int MsInClassSep
            {
                  get
                  {
                             return _msInClassSep;
                  }
                  set
                  {
                             _msInClassSep = value;
                             IsMsInClassSepSpecified = true;
                  }
            }

      	    public bool IsEtlJobKeySpecified { get; set; }

            private int _etlJobKey;
            public int EtlJobKey
            {
                  get
                  {
                             return _etlJobKey;
                  }
                  set
                  {
                             _etlJobKey = value;
                             IsEtlJobKeySpecified = true;
                  }
            }

      	    public bool IsPagesAddedNumSpecified { get; set; }

            private int _pagesAddedNum;
            public int PagesAddedNum
            {
                  get
                  {
                             return _pagesAddedNum;
                  }
                  set
                  {
                             _pagesAddedNum = value;
                             IsPagesAddedNumSpecified = true;
                  }
            }

      	    public bool IsDocsAddedNumSpecified { get; set; }

            private int _docsAddedNum;
            public int DocsAddedNum
            {
                  get
                  {
                             return _docsAddedNum;
                  }
                  set
                  {
                             _docsAddedNum = value;
                             IsDocsAddedNumSpecified = true;
                  }
            }

      	    public bool IsTaJobIdSpecified { get; set; }

            private byte[] _taJobId;
            /// <summary>
            /// The setter stores the caller's array reference. Later changes the caller makes to
            /// that array therefore show up in parameters and rows built from this object
            /// afterwards. Assigning null is accepted and still raises the flag.
            /// </summary>
            public byte[] TaJobId
            {
                  get
                  {
                             return _taJobId;
                  }
                  set
                  {
                             _taJobId = value;
                             IsTaJobIdSpecified = true;
                  }
            }

      	    public bool IsTaNodeIdSpecified { get; set; }

            private short _taNodeId;
            /// <summary>
            /// A short property. The parameter builders cast it to int, and the row mappers store
            /// it as short, matching the short ta_node_id column in both schema methods.
            /// </summary>
            public short TaNodeId
            {
                  get
                  {
                             return _taNodeId;
                  }
                  set
                  {
                             _taNodeId = value;
                             IsTaNodeIdSpecified = true;
                  }
            }

      	    public bool IsTaEmbeddedProcessCountSpecified { get; set; }

            private short _taEmbeddedProcessCount;
            /// <summary>
            /// Handled like TaNodeId: int when sent as a parameter, short in DataRows. Its column
            /// is one of the two that CreateTableSchemaWithConstraints leaves nullable.
            /// </summary>
            public short TaEmbeddedProcessCount
            {
                  get
                  {
                             return _taEmbeddedProcessCount;
                  }
                  set
                  {
                             _taEmbeddedProcessCount = value;
                             IsTaEmbeddedProcessCountSpecified = true;
                  }
            }

      	    public bool IsTaClassificationGroupKeySpecified { get; set; }

            private int _taClassificationGroupKey;
            /// <summary>
            /// Last value column. GetUpdateParameters adds it just before the key parameter, and
            /// MapUpdateDataRow writes it last.
            /// </summary>
            public int TaClassificationGroupKey
            {
                  get
                  {
                             return _taClassificationGroupKey;
                  }
                  set
                  {
                             _taClassificationGroupKey = value;
                             IsTaClassificationGroupKeySpecified = true;
                  }
            }

            /// <summary>
            /// Sets the key and raises IsKeySpecified together; this is how the key reaches
            /// GetUpdateParameters and MapUpdateDataRow. GetInsertParameters never reads Key, so
            /// the key plays no part in an insert. MapNewDataRow writes Key into the row whether or
            /// not the flag is set.
            /// </summary>
            public void SetKeyValue(int key)
            {
                    Key = key;
        	        IsKeySpecified = true;
            }

            /// <summary>
            /// Pairs the current BatchSessId with the column name from GetNameColumnName, so code
            /// that works through these accessors need not know the property itself. Until a value
            /// is set, it returns the constructor's placeholder string.
            /// </summary>
            public string GetNameColumnValue()
            {
                    return BatchSessId;
            }

            /// <summary>
            /// Goes through the BatchSessId setter, so the new name is flagged and included in the
            /// next update.
            /// </summary>
            public void SetNameColumnValue(string s)
            {
                    BatchSessId = s;
            }

            /// <summary>
            /// Must match the batch_sess_id literal used in the insert column list, the parameter
            /// names, both row mappers and both schema methods. These are separate string literals,
            /// so renaming the column means changing each one.
            /// </summary>
            public string GetNameColumnName()
            {
                    return "batch_sess_id";
            }

            /// <summary>
            /// GetUpdateString compares each parameter name with this value to tell the WHERE
            /// parameter from the SET parameters. GetUpdateParameters, both row mappers and the
            /// schema methods repeat the same literal. If they drift apart, the key parameter is
            /// treated as an ordinary SET column.
            /// </summary>
            public string GetKeyColumnName()
            {
                    return "batch_sess_snapshot_key";
            }

            /// <summary>
            /// Used by GetUpdateString and as the DataTable name in the schema methods. The insert
            /// statement writes the table name out itself, so a rename has to reach both places.
            /// </summary>
            public string GetTableName()
            {
                    return "batch_sess_snapshot_fact";
            }

            /// <summary>
            /// Builds the insert text from a fixed column list plus a values list that the provider
            /// makes from paramList. It is meant to take the array returned by GetInsertParameters,
            /// because the column list here and that array have to line up one to one.
            /// </summary>
            public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
            {

                     // The column order here must stay identical to the parameter order in
                     // GetInsertParameters, since the values clause comes from that array. A new
                     // column has to be added in both places at the same position. The key column
                     // is not in this list, so this class never sends a row key with an insert.
                     var sCmd = "insert into batch_sess_snapshot_fact (batch_sess_id, mod_key, station_key, user_key, batch_key, start_date_key, start_time_key, end_date_key, end_time_key, dt_end_datetime, session_type, is_attended_sess, batch_state, sess_duration_sec, docs_created_num, docs_deleted_num, docs_compl_num, pages_scanned_num, pages_replaced_num, pages_deleted_num, form_types_changed_num, key_strok_num, conf_classes_changed_num, sugg_classes_accepted_num, sugg_classes_changed_num, corr_split_points_num, wrong_split_points_num, missed_split_points_num, folders_split_num, folders_merged_num, folders_created_num, folders_deleted_num, docs_unclassified_num, batch_rule_failure_num, batch_rule_problem_num, doc_rule_failure_num, doc_rule_problem_num, folder_rule_failure_num, folder_rule_problem_num, docs_num, pages_num, ms_in_class_sep, etl_job_key, pages_added_num, docs_added_num, ta_job_id, ta_node_id, ta_embedded_process_count, ta_classification_group_key) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";

                     return sCmd;
            }

            /// <summary>
            /// Builds one parameter per value column in the insert-column order and reads current
            /// values without checking any Specified flag. Unset fields go in as the constructor
            /// defaults: -1 for keys, 0 for counters, the placeholder id, the 1753 end time and the
            /// 16-byte array. Key is not included.
            /// </summary>
            public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
            {
                    // Parameter names equal the column names, which GetUpdateString's name
                    // matching also relies on in the update path. The two short fields are cast to
                    // int here, so they reach CreateParameter as int values.
                    var paramList = new List<IDataParameter>
                    {
                          provider.CreateParameter("batch_sess_id", BatchSessId),
                          provider.CreateParameter("mod_key", ModKey),
                          provider.CreateParameter("station_key", StationKey),
                          provider.CreateParameter("user_key", UserKey),
                          provider.CreateParameter("batch_key", BatchKey),
                          provider.CreateParameter("start_date_key", StartDateKey),
                          provider.CreateParameter("start_time_key", StartTimeKey),
                          provider.CreateParameter("end_date_key", EndDateKey),
                          provider.CreateParameter("end_time_key", EndTimeKey),
                          provider.CreateParameter("dt_end_datetime", DtEndDatetime),
                          provider.CreateParameter("session_type", SessionType),
                          provider.CreateParameter("is_attended_sess", IsAttendedSess),
                          provider.CreateParameter("batch_state", BatchState),
                          provider.CreateParameter("sess_duration_sec", SessDurationSec),
                          provider.CreateParameter("docs_created_num", DocsCreatedNum),
                          provider.CreateParameter("docs_deleted_num", DocsDeletedNum),
                          provider.CreateParameter("docs_compl_num", DocsComplNum),
                          provider.CreateParameter("pages_scanned_num", PagesScannedNum),
                          provider.CreateParameter("pages_replaced_num", PagesReplacedNum),
                          provider.CreateParameter("pages_deleted_num", PagesDeletedNum),
                          provider.CreateParameter("form_types_changed_num", FormTypesChangedNum),
                          provider.CreateParameter("key_strok_num", KeyStrokNum),
                          provider.CreateParameter("conf_classes_changed_num", ConfClassesChangedNum),
                          provider.CreateParameter("sugg_classes_accepted_num", SuggClassesAcceptedNum),
                          provider.CreateParameter("sugg_classes_changed_num", SuggClassesChangedNum),
                          provider.CreateParameter("corr_split_points_num", CorrSplitPointsNum),
                          provider.CreateParameter("wrong_split_points_num", WrongSplitPointsNum),
                          provider.CreateParameter("missed_split_points_num", MissedSplitPointsNum),
                          provider.CreateParameter("folders_split_num", FoldersSplitNum),
                          provider.CreateParameter("folders_merged_num", FoldersMergedNum),
                          provider.CreateParameter("folders_created_num", FoldersCreatedNum),
                          provider.CreateParameter("folders_deleted_num", FoldersDeletedNum),
                          provider.CreateParameter("docs_unclassified_num", DocsUnclassifiedNum),
                          provider.CreateParameter("batch_rule_failure_num", BatchRuleFailureNum),
                          provider.CreateParameter("batch_rule_problem_num", BatchRuleProblemNum),
                          provider.CreateParameter("doc_rule_failure_num", DocRuleFailureNum),
                          provider.CreateParameter("doc_rule_problem_num", DocRuleProblemNum),
                          provider.CreateParameter("folder_rule_failure_num", FolderRuleFailureNum),
                          provider.CreateParameter("folder_rule_problem_num", FolderRuleProblemNum),
                          provider.CreateParameter("docs_num", DocsNum),
                          provider.CreateParameter("pages_num", PagesNum),
                          provider.CreateParameter("ms_in_class_sep", MsInClassSep),
                          provider.CreateParameter("etl_job_key", EtlJobKey),
                          provider.CreateParameter("pages_added_num", PagesAddedNum),
                          provider.CreateParameter("docs_added_num", DocsAddedNum),
                          provider.CreateParameter("ta_job_id", TaJobId),
                          provider.CreateParameter("ta_node_id", (int)TaNodeId),
                          provider.CreateParameter("ta_embedded_process_count", (int)TaEmbeddedProcessCount),
                          provider.CreateParameter("ta_classification_group_key", TaClassificationGroupKey)
                    };

                    // Converted to an array, the type GetInsertString and the provider's
                    // GetInsertParameterVarsString take.
                    return paramList.ToArray();
             }

            /// <summary>
            /// Collects parameters for flagged columns only, then the key parameter if a key was
            /// set. The result can range from empty to every column plus the key. The key is
            /// appended last, but GetUpdateString finds it by name, not by position.
            /// </summary>
            public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
            {
                    // Starts empty. An object on which nothing was assigned after construction
                    // yields an empty array.
                    var paramList = new List<IDataParameter>();

                    // Example: a fresh object given BatchState = 3 and SetKeyValue(42) yields two
                    // parameters, batch_state = 3 and then batch_sess_snapshot_key = 42. Every
                    // other column is left out of the resulting update and keeps its stored
                    // database value.
                    if (IsBatchSessIdSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("batch_sess_id", BatchSessId));
                    }
                    if (IsModKeySpecified)
                    {
        	             paramList.Add(provider.CreateParameter("mod_key", ModKey));
                    }
                    if (IsStationKeySpecified)
                    {
        	             paramList.Add(provider.CreateParameter("station_key", StationKey));
                    }
                    if (IsUserKeySpecified)
                    {
        	             paramList.Add(provider.CreateParameter("user_key", UserKey));
                    }
                    if (IsBatchKeySpecified)
                    {
        	             paramList.Add(provider.CreateParameter("batch_key", BatchKey));
                    }
                    if (IsStartDateKeySpecified)
                    {
        	             paramList.Add(provider.CreateParameter("start_date_key", StartDateKey));
                    }
                    if (IsStartTimeKeySpecified)
                    {
        	             paramList.Add(provider.CreateParameter("start_time_key", StartTimeKey));
                    }
                    if (IsEndDateKeySpecified)
                    {
        	             paramList.Add(provider.CreateParameter("end_date_key", EndDateKey));
                    }
                    if (IsEndTimeKeySpecified)
                    {
        	             paramList.Add(provider.CreateParameter("end_time_key", EndTimeKey));
                    }
                    if (IsDtEndDatetimeSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("dt_end_datetime", DtEndDatetime));
                    }
                    if (IsSessionTypeSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("session_type", SessionType));
                    }
                    if (IsIsAttendedSessSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("is_attended_sess", IsAttendedSess));
                    }
                    if (IsBatchStateSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("batch_state", BatchState));
                    }
                    if (IsSessDurationSecSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("sess_duration_sec", SessDurationSec));
                    }
                    if (IsDocsCreatedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("docs_created_num", DocsCreatedNum));
                    }
                    if (IsDocsDeletedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("docs_deleted_num", DocsDeletedNum));
                    }
                    if (IsDocsComplNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("docs_compl_num", DocsComplNum));
                    }
                    if (IsPagesScannedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("pages_scanned_num", PagesScannedNum));
                    }
                    if (IsPagesReplacedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("pages_replaced_num", PagesReplacedNum));
                    }
                    if (IsPagesDeletedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("pages_deleted_num", PagesDeletedNum));
                    }
                    if (IsFormTypesChangedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("form_types_changed_num", FormTypesChangedNum));
                    }
                    if (IsKeyStrokNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("key_strok_num", KeyStrokNum));
                    }
                    if (IsConfClassesChangedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("conf_classes_changed_num", ConfClassesChangedNum));
                    }
                    if (IsSuggClassesAcceptedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("sugg_classes_accepted_num", SuggClassesAcceptedNum));
                    }
                    if (IsSuggClassesChangedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("sugg_classes_changed_num", SuggClassesChangedNum));
                    }
                    if (IsCorrSplitPointsNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("corr_split_points_num", CorrSplitPointsNum));
                    }
                    if (IsWrongSplitPointsNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("wrong_split_points_num", WrongSplitPointsNum));
                    }
                    if (IsMissedSplitPointsNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("missed_split_points_num", MissedSplitPointsNum));
                    }
                    if (IsFoldersSplitNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("folders_split_num", FoldersSplitNum));
                    }
                    if (IsFoldersMergedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("folders_merged_num", FoldersMergedNum));
                    }
                    if (IsFoldersCreatedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("folders_created_num", FoldersCreatedNum));
                    }
                    if (IsFoldersDeletedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("folders_deleted_num", FoldersDeletedNum));
                    }
                    if (IsDocsUnclassifiedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("docs_unclassified_num", DocsUnclassifiedNum));
                    }
                    if (IsBatchRuleFailureNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("batch_rule_failure_num", BatchRuleFailureNum));
                    }
                    if (IsBatchRuleProblemNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("batch_rule_problem_num", BatchRuleProblemNum));
                    }
                    if (IsDocRuleFailureNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("doc_rule_failure_num", DocRuleFailureNum));
                    }
                    if (IsDocRuleProblemNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("doc_rule_problem_num", DocRuleProblemNum));
                    }
                    if (IsFolderRuleFailureNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("folder_rule_failure_num", FolderRuleFailureNum));
                    }
                    if (IsFolderRuleProblemNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("folder_rule_problem_num", FolderRuleProblemNum));
                    }
                    if (IsDocsNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("docs_num", DocsNum));
                    }
                    if (IsPagesNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("pages_num", PagesNum));
                    }
                    if (IsMsInClassSepSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("ms_in_class_sep", MsInClassSep));
                    }
                    if (IsEtlJobKeySpecified)
                    {
        	             paramList.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
                    }
                    if (IsPagesAddedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("pages_added_num", PagesAddedNum));
                    }
                    if (IsDocsAddedNumSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("docs_added_num", DocsAddedNum));
                    }
                    // Here ta_node_id and ta_embedded_process_count come before ta_job_id, unlike
                    // the insert order. GetUpdateString builds SET entries from parameter names,
                    // so this order changes only the order of the SET list text.
                    if (IsTaNodeIdSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("ta_node_id", (int)TaNodeId));
                    }
                    if (IsTaEmbeddedProcessCountSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("ta_embedded_process_count", (int)TaEmbeddedProcessCount));
                    }
                    if (IsTaJobIdSpecified)
                    {
        	             paramList.Add(provider.CreateParameter("ta_job_id", TaJobId));
                    }
                    if (IsTaClassificationGroupKeySpecified)
                    {
        	             paramList.Add(provider.CreateParameter("ta_classification_group_key", TaClassificationGroupKey));
                    }
                    // Without this parameter, GetUpdateString keeps its fallback WHERE clause and
                    // the resulting statement matches no rows.
                    if(IsKeySpecified)
                    {
		                paramList.Add(provider.CreateParameter("batch_sess_snapshot_key", Key));
                    }
                    return paramList.ToArray();
             }

            /// <summary>
            /// Builds an UPDATE from the parameters returned by GetUpdateParameters. Each non-key
            /// parameter becomes "name = placeholder," in the SET list, and the key parameter
            /// becomes the WHERE condition. Example with mod_key and the key, P being
            /// provider.FormatParamPlaceHolder: "update batch_sess_snapshot_fact set mod_key =
            /// P(mod_key) where batch_sess_snapshot_key = P(batch_sess_snapshot_key) ".
            /// </summary>
            public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
            {

                      // The text ends with a space after "set". The removal of the last character
                      // at the end expects at least one SET entry after it, so paramList should
                      // contain a non-key parameter.
                      var sb = new StringBuilder($"update {GetTableName()} set ");

                      // A fallback condition that is never true, so an update built from
                      // parameters without the key column changes zero rows rather than every row
                      // of the table.
                      var whereColumn = $@" where 1 = 2 ";

                      // Parameters are handled in array order. SET entries come out in the same
                      // order as paramList, and the key's position in the array does not matter.
                      foreach (var i in paramList)
                      {
                                 // Exact, case-sensitive string comparison against the key column
                                 // name from GetKeyColumnName.
                                 if (i.ParameterName != GetKeyColumnName())
                                 {
                                        // Each entry ends with a comma. After the loop, the last
                                        // character of the builder is removed, dropping the comma
                                        // of the final entry before the WHERE text is appended.
                                        sb.Append(i.ParameterName + " = " + provider.FormatParamPlaceHolder(i.ParameterName) + ",");
                                 }
                                 else
                                 {
                                        // Replaces the fallback condition. The placeholder comes
                                        // from the same provider method used for the SET entries,
                                        // so both refer to parameters by the same naming scheme.
                                        whereColumn = $@" where {i.ParameterName} = {provider.FormatParamPlaceHolder(i.ParameterName)} ";
                                 }
                      }
                      //remove last comma 
                      return sb.ToString().Remove(sb.Length - 1) + whereColumn;
             }

            /// <summary>
            /// Returns the key as last stored: -1 until SetKeyValue runs. IsKeySpecified is not
            /// consulted.
            /// </summary>
            public int GetKey()
            {
                return Key;
            }

            /// <summary>
            /// Creates a row from table, fills every schema column from current values without
            /// checking flags, adds it to table.Rows and returns it. The table needs the columns
            /// made by CreateTableSchema or CreateTableSchemaWithConstraints; a missing column name
            /// makes the DataRow indexer throw ArgumentException.
            /// </summary>
            public DataRow MapNewDataRow(DataTable table)
            {
                            // NewRow takes its columns from table, so the assignments below must
                            // use that table's column names.
                            var rv = table.NewRow();
                            // Written even when IsKeySpecified is false, so the row for an object
                            // without a key carries -1 in the key column.
                            rv["batch_sess_snapshot_key"] = Key;
                            rv["batch_sess_id"] = BatchSessId;
                            rv["mod_key"] = ModKey;
                            rv["station_key"] = StationKey;
                            rv["user_key"] = UserKey;
                            rv["batch_key"] = BatchKey;
                            rv["start_date_key"] = StartDateKey;
                            rv["start_time_key"] = StartTimeKey;
                            rv["end_date_key"] = EndDateKey;
                            rv["end_time_key"] = EndTimeKey;
                            // An unset end time is written as the 1753 DateTime value, not as
                            // DBNull.
                            rv["dt_end_datetime"] = DtEndDatetime;
                            rv["session_type"] = SessionType;
                            rv["is_attended_sess"] = IsAttendedSess;
                            rv["batch_state"] = BatchState;
                            rv["sess_duration_sec"] = SessDurationSec;
                            rv["docs_created_num"] = DocsCreatedNum;
                            rv["docs_deleted_num"] = DocsDeletedNum;
                            rv["docs_compl_num"] = DocsComplNum;
                            rv["pages_scanned_num"] = PagesScannedNum;
                            rv["pages_replaced_num"] = PagesReplacedNum;
                            rv["pages_deleted_num"] = PagesDeletedNum;
                            rv["form_types_changed_num"] = FormTypesChangedNum;
                            rv["key_strok_num"] = KeyStrokNum;
                            rv["conf_classes_changed_num"] = ConfClassesChangedNum;
                            rv["sugg_classes_accepted_num"] = SuggClassesAcceptedNum;
                            rv["sugg_classes_changed_num"] = SuggClassesChangedNum;
                            rv["corr_split_points_num"] = CorrSplitPointsNum;
                            rv["wrong_split_points_num"] = WrongSplitPointsNum;
                            rv["missed_split_points_num"] = MissedSplitPointsNum;
                            rv["folders_split_num"] = FoldersSplitNum;
                            rv["folders_merged_num"] = FoldersMergedNum;
                            rv["folders_created_num"] = FoldersCreatedNum;
                            rv["folders_deleted_num"] = FoldersDeletedNum;
                            rv["docs_unclassified_num"] = DocsUnclassifiedNum;
                            rv["batch_rule_failure_num"] = BatchRuleFailureNum;
                            rv["batch_rule_problem_num"] = BatchRuleProblemNum;
                            rv["doc_rule_failure_num"] = DocRuleFailureNum;
                            rv["doc_rule_problem_num"] = DocRuleProblemNum;
                            rv["folder_rule_failure_num"] = FolderRuleFailureNum;
                            rv["folder_rule_problem_num"] = FolderRuleProblemNum;
                            rv["docs_num"] = DocsNum;
                            rv["pages_num"] = PagesNum;
                            rv["ms_in_class_sep"] = MsInClassSep;
                            rv["etl_job_key"] = EtlJobKey;
                            rv["pages_added_num"] = PagesAddedNum;
                            rv["docs_added_num"] = DocsAddedNum;
                            // The row holds the same array reference as TaJobId.
                            rv["ta_job_id"] = TaJobId;
                            // Stored as short here, not as the int used for database parameters,
                            // matching the short ta_node_id column.
                            rv["ta_node_id"] = TaNodeId;
                            rv["ta_embedded_process_count"] = TaEmbeddedProcessCount;
                            rv["ta_classification_group_key"] = TaClassificationGroupKey;
                            // The row joins the table at this call, so a column constraint that
                            // rejects it, such as AllowDBNull false, raises here. The returned row
                            // is then already part of table.
                            table.Rows.Add(rv);
                            return rv;
            }

            /// <summary>
            /// Copies only flagged fields into an existing row, key first, and leaves every other
            /// column with what the row already held. It suits a row made earlier by MapNewDataRow
            /// or filled from the database. The row has to come from a table with these column
            /// names.
            /// </summary>
            public void MapUpdateDataRow(DataRow row)
            {
                        // Unlike the SQL update path, the key is written into the row as a column
                        // value when flagged, because a DataRow has no separate WHERE part.
                        if (IsKeySpecified)
                        {
                                row["batch_sess_snapshot_key"] = Key;
                        }
                        // Each block below mirrors one in GetUpdateParameters. A new column needs
                        // a flagged block in both methods so the row and the SQL update change the
                        // same fields.
                        if (IsBatchSessIdSpecified)
                        {
                                row["batch_sess_id"] = BatchSessId;
                        }
                        if (IsModKeySpecified)
                        {
                                row["mod_key"] = ModKey;
                        }
                        if (IsStationKeySpecified)
                        {
                                row["station_key"] = StationKey;
                        }
                        if (IsUserKeySpecified)
                        {
                                row["user_key"] = UserKey;
                        }
                        if (IsBatchKeySpecified)
                        {
                                row["batch_key"] = BatchKey;
                        }
                        if (IsStartDateKeySpecified)
                        {
                                row["start_date_key"] = StartDateKey;
                        }
                        if (IsStartTimeKeySpecified)
                        {
                                row["start_time_key"] = StartTimeKey;
                        }
                        if (IsEndDateKeySpecified)
                        {
                                row["end_date_key"] = EndDateKey;
                        }
                        if (IsEndTimeKeySpecified)
                        {
                                row["end_time_key"] = EndTimeKey;
                        }
                        if (IsDtEndDatetimeSpecified)
                        {
                                row["dt_end_datetime"] = DtEndDatetime;
                        }
                        if (IsSessionTypeSpecified)
                        {
                                row["session_type"] = SessionType;
                        }
                        if (IsIsAttendedSessSpecified)
                        {
                                row["is_attended_sess"] = IsAttendedSess;
                        }
                        if (IsBatchStateSpecified)
                        {
                                row["batch_state"] = BatchState;
                        }
                        if (IsSessDurationSecSpecified)
                        {
                                row["sess_duration_sec"] = SessDurationSec;
                        }
                        if (IsDocsCreatedNumSpecified)
                        {
                                row["docs_created_num"] = DocsCreatedNum;
                        }
                        if (IsDocsDeletedNumSpecified)
                        {
                                row["docs_deleted_num"] = DocsDeletedNum;
                        }
                        if (IsDocsComplNumSpecified)
                        {
                                row["docs_compl_num"] = DocsComplNum;
                        }
                        if (IsPagesScannedNumSpecified)
                        {
                                row["pages_scanned_num"] = PagesScannedNum;
                        }
                        if (IsPagesReplacedNumSpecified)
                        {
                                row["pages_replaced_num"] = PagesReplacedNum;
                        }
                        if (IsPagesDeletedNumSpecified)
                        {
                                row["pages_deleted_num"] = PagesDeletedNum;
                        }
                        if (IsFormTypesChangedNumSpecified)
                        {
                                row["form_types_changed_num"] = FormTypesChangedNum;
                        }
                        if (IsKeyStrokNumSpecified)
                        {
                                row["key_strok_num"] = KeyStrokNum;
                        }
                        if (IsConfClassesChangedNumSpecified)
                        {
                                row["conf_classes_changed_num"] = ConfClassesChangedNum;
                        }
                        if (IsSuggClassesAcceptedNumSpecified)
                        {
                                row["sugg_classes_accepted_num"] = SuggClassesAcceptedNum;
                        }
                        if (IsSuggClassesChangedNumSpecified)
                        {
                                row["sugg_classes_changed_num"] = SuggClassesChangedNum;
                        }
                        if (IsCorrSplitPointsNumSpecified)
                        {
                                row["corr_split_points_num"] = CorrSplitPointsNum;
                        }
                        if (IsWrongSplitPointsNumSpecified)
                        {
                                row["wrong_split_points_num"] = WrongSplitPointsNum;
                        }
                        if (IsMissedSplitPointsNumSpecified)
                        {
                                row["missed_split_points_num"] = MissedSplitPointsNum;
                        }
                        if (IsFoldersSplitNumSpecified)
                        {
                                row["folders_split_num"] = FoldersSplitNum;
                        }
                        if (IsFoldersMergedNumSpecified)
                        {
                                row["folders_merged_num"] = FoldersMergedNum;
                        }
                        if (IsFoldersCreatedNumSpecified)
                        {
                                row["folders_created_num"] = FoldersCreatedNum;
                        }
                        if (IsFoldersDeletedNumSpecified)
                        {
                                row["folders_deleted_num"] = FoldersDeletedNum;
                        }
                        if (IsDocsUnclassifiedNumSpecified)
                        {
                                row["docs_unclassified_num"] = DocsUnclassifiedNum;
                        }
                        if (IsBatchRuleFailureNumSpecified)
                        {
                                row["batch_rule_failure_num"] = BatchRuleFailureNum;
                        }
                        if (IsBatchRuleProblemNumSpecified)
                        {
                                row["batch_rule_problem_num"] = BatchRuleProblemNum;
                        }
                        if (IsDocRuleFailureNumSpecified)
                        {
                                row["doc_rule_failure_num"] = DocRuleFailureNum;
                        }
                        if (IsDocRuleProblemNumSpecified)
                        {
                                row["doc_rule_problem_num"] = DocRuleProblemNum;
                        }
                        if (IsFolderRuleFailureNumSpecified)
                        {
                                row["folder_rule_failure_num"] = FolderRuleFailureNum;
                        }
                        if (IsFolderRuleProblemNumSpecified)
                        {
                                row["folder_rule_problem_num"] = FolderRuleProblemNum;
                        }
                        if (IsDocsNumSpecified)
                        {
                                row["docs_num"] = DocsNum;
                        }
                        if (IsPagesNumSpecified)
                        {
                                row["pages_num"] = PagesNum;
                        }
                        if (IsMsInClassSepSpecified)
                        {
                                row["ms_in_class_sep"] = MsInClassSep;
                        }
                        if (IsEtlJobKeySpecified)
                        {
                                row["etl_job_key"] = EtlJobKey;
                        }
                        if (IsPagesAddedNumSpecified)
                        {
                                row["pages_added_num"] = PagesAddedNum;
                        }
                        if (IsDocsAddedNumSpecified)
                        {
                                row["docs_added_num"] = DocsAddedNum;
                        }
                        // Here ta_job_id comes before the short ta_ fields, as in the insert
                        // order. The order of assignments has no effect on the row.
                        if (IsTaJobIdSpecified)
                        {
                                row["ta_job_id"] = TaJobId;
                        }
                        if (IsTaNodeIdSpecified)
                        {
                                row["ta_node_id"] = TaNodeId;
                        }
                        if (IsTaEmbeddedProcessCountSpecified)
                        {
                                row["ta_embedded_process_count"] = TaEmbeddedProcessCount;
                        }
                        if (IsTaClassificationGroupKeySpecified)
                        {
                                row["ta_classification_group_key"] = TaClassificationGroupKey;
                        }
            }


            /// <summary>
            /// Builds a new table named after GetTableName and lets the overload add the columns
            /// without null rules.
            /// </summary>
            public DataTable CreateTableSchema()
            {
                    var rv = new DataTable(GetTableName());
                    // The overload sets the table name again, which leaves it unchanged here.
                    return CreateTableSchema(rv);
            }

            /// <summary>
            /// Renames the given table and appends the columns, leaving AllowDBNull at the
            /// DataColumn default. Columns.Add throws DuplicateNameException if a column name
            /// already exists, and the columns added before that point remain. Call it on a table
            /// that lacks these columns.
            /// </summary>
            public DataTable CreateTableSchema(DataTable rv)
            {
                            // Overwrites whatever name the caller's table had.
                            rv.TableName = GetTableName();
                            // The key column is included here, although the insert statement
                            // leaves it out, because MapNewDataRow writes Key into each new row.
                            rv.Columns.Add("batch_sess_snapshot_key", typeof(int));
                            rv.Columns.Add("batch_sess_id", typeof(string));
                            rv.Columns.Add("mod_key", typeof(int));
                            rv.Columns.Add("station_key", typeof(int));
                            rv.Columns.Add("user_key", typeof(int));
                            rv.Columns.Add("batch_key", typeof(int));
                            rv.Columns.Add("start_date_key", typeof(int));
                            rv.Columns.Add("start_time_key", typeof(int));
                            rv.Columns.Add("end_date_key", typeof(int));
                            rv.Columns.Add("end_time_key", typeof(int));
                            rv.Columns.Add("dt_end_datetime", typeof(DateTime));
                            rv.Columns.Add("session_type", typeof(int));
                            rv.Columns.Add("is_attended_sess", typeof(bool));
                            rv.Columns.Add("batch_state", typeof(int));
                            rv.Columns.Add("sess_duration_sec", typeof(int));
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
                            rv.Columns.Add("docs_num", typeof(int));
                            rv.Columns.Add("pages_num", typeof(int));
                            rv.Columns.Add("ms_in_class_sep", typeof(int));
                            rv.Columns.Add("etl_job_key", typeof(int));
                            rv.Columns.Add("pages_added_num", typeof(int));
                            rv.Columns.Add("docs_added_num", typeof(int));
                            // Binary column typed as byte[]; MapNewDataRow and MapUpdateDataRow
                            // put the TaJobId array there.
                            rv.Columns.Add("ta_job_id", typeof(byte[]));
                            // Short columns, matching the short values the row mappers store.
                            rv.Columns.Add("ta_node_id", typeof(short));
                            rv.Columns.Add("ta_embedded_process_count", typeof(short));
                            rv.Columns.Add("ta_classification_group_key", typeof(short));
                            return rv;
            }


            /// <summary>
            /// Builds a fresh table with the same column names as CreateTableSchema and sets
            /// AllowDBNull false on every column except ta_node_id and ta_embedded_process_count.
            /// Adding a row with DBNull in any other column then throws NoNullAllowedException at
            /// Rows.Add.
            /// </summary>
            public DataTable CreateTableSchemaWithConstraints()
            {
                            var rv = new DataTable(GetTableName());
                            // Columns.Add returns the new DataColumn. The single column variable
                            // is reused to set each column's null rule before the next column is
                            // added.
                            var column = rv.Columns.Add("batch_sess_snapshot_key", typeof(int));
                            // The key column is required in this schema, and MapNewDataRow fills
                            // it even when no key was set, writing -1.
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("batch_sess_id", typeof(string));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("mod_key", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("station_key", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("user_key", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("batch_key", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("start_date_key", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("start_time_key", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("end_date_key", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("end_time_key", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("dt_end_datetime", typeof(DateTime));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("session_type", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("is_attended_sess", typeof(bool));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("batch_state", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("sess_duration_sec", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("docs_created_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("docs_deleted_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("docs_compl_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("pages_scanned_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("pages_replaced_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("pages_deleted_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("form_types_changed_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("key_strok_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("conf_classes_changed_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("sugg_classes_accepted_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("sugg_classes_changed_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("corr_split_points_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("wrong_split_points_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("missed_split_points_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("folders_split_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("folders_merged_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("folders_created_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("folders_deleted_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("docs_unclassified_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("batch_rule_failure_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("batch_rule_problem_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("doc_rule_failure_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("doc_rule_problem_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("folder_rule_failure_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("folder_rule_problem_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("docs_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("pages_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("ms_in_class_sep", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("etl_job_key", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("pages_added_num", typeof(int));
                            column.AllowDBNull = false;
                            column = rv.Columns.Add("docs_added_num", typeof(int));
                            column.AllowDBNull = false;
                            // The binary job id is required here.
                            column = rv.Columns.Add("ta_job_id", typeof(byte[]));
                            column.AllowDBNull = false;
                            // These two short columns accept DBNull in this schema.
                            column = rv.Columns.Add("ta_node_id", typeof(short));
                            column.AllowDBNull = true;
                            column = rv.Columns.Add("ta_embedded_process_count", typeof(short));
                            column.AllowDBNull = true;
                            // Int-typed, matching the int TaClassificationGroupKey property, and
                            // required.
                            column = rv.Columns.Add("ta_classification_group_key", typeof(int));
                            column.AllowDBNull = false;
                            return rv;
            }

        }
}
