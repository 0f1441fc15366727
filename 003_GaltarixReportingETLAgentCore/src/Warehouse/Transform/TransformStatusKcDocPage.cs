/*
 * Collapses status-session rows from a reader into one PageDim per page_id and writes them into
 * the third output table. Transform first adds document name, batch name, action_type and
 * session_type columns to the PageDim schema of that table. It then reads the source once,
 * resolving date, time, product, category, class and reviewer keys for each row and updating the
 * matching page. Pages stay in a dictionary until the reader is exhausted and only then become
 * DataRows. The constructor's provider and job key feed the dimension lookups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform.Lookup;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform
{
	internal class TransformStatusKcDocPage : ITransformDataTask2
	{
		/// <summary>
		/// Passed to the insert-or-lookup dimension lookup and to every ComposeKey call inside
		/// Transform.
		/// </summary>
		private IDBMSProvider _dbProvider;
		public List<IDataReader> readers;

		/// <summary>
		/// Stamped on every page and dimension built in Transform; the -1 initializer is replaced
		/// by the constructor argument.
		/// </summary>
		private int _etlJobKey = -1;
		/// <summary>
		/// Supplies GetIntOrDef for the product id and user type read from the source.
		/// </summary>
		private readonly DBDataUtil _dbUtil = new DBDataUtil();
		private readonly ILogger _logger = LogRegistry.LoggerInstance;

		public TransformStatusKcDocPage(IDBMSProvider dbProvider, int etlJobKey)
		{
			_dbProvider = dbProvider;
			_etlJobKey = etlJobKey;
		}

		/// <summary>
		/// A null result means this page id has not yet been seen in the current Transform call,
		/// and the caller then creates and registers a page.
		/// </summary>
		private PageDim GetPage(string pageId, IDictionary<string, PageDim> dict)
		{
			if (dict.ContainsKey(pageId))
			{
				return dict[pageId];
			}
			return null;
		}

		/// <summary>
		/// Keys on PageId, so PageId must be set before this call; Dictionary.Add throws on a
		/// duplicate id, which the GetPage check ahead of every call avoids.
		/// </summary>
		private void AddToList(PageDim pageDim, IDictionary<string, PageDim> dict)
		{
			dict.Add(pageDim.PageId, pageDim);
		}

		/// <summary>
		/// Only result[2] is written, so result needs at least three entries. The reader must
		/// expose every column named below, because GetOrdinal throws on an unknown name.
		/// </summary>
		public void Transform(IDataReader sourceData, DataTableEx[] result)
		{
			var historyPageDim = result[2];

			LookupDateKey dateKeyLookup = new LookupDateKey();
			LookupTimeKey timeKeyLookup = new LookupTimeKey();
			// One lookup instance serves the category, class and user dimensions; each use passes
			// a new dimension through SetValue.
			LookupOrInsertDimKey dimLookup = new LookupOrInsertDimKey(null, _dbProvider, _etlJobKey);
			LookupProductDimKey funcProductDimKeyLookup = new LookupProductDimKey();

			// These instances are used only for their name column names and for building the
			// PageDim schema.
			BatchDim batchDim = new BatchDim();
			PageDim pageDimDoc = new PageDim();
			DocDim docDim = new DocDim();

			pageDimDoc.CreateTableSchema(historyPageDim);

			//here we manually add some additional columns which are not in the PageDim dimension table, but are needed to join the result fact
			historyPageDim.Columns.Add(docDim.GetNameColumnName(), typeof(string));
			historyPageDim.Columns.Add(batchDim.GetNameColumnName(), typeof(string));
			// action_type receives the same fixed value for every output row, while session_type
			// carries each page's computed session type.
			historyPageDim.Columns.Add("action_type", typeof(int));
			historyPageDim.Columns.Add("session_type", typeof(int));

			// Later rows for the same page update the same instance. For example, three source
			// rows for page P1 give one output row.
			var pages = new Dictionary<string, PageDim>();

			long millisStart = Environment.TickCount;
			// Counts source rows read, not distinct pages.
			int cnt = 0;

			//move data to intermediate datatable as we need to add some aggregates and FK data there which
			//are not avalable in source table

			//find out column ordinals
			int libCol = sourceData.GetOrdinal("session_end_datetime");
			int clsCol = sourceData.GetOrdinal("class_tsf_class");
			int pageColInd = sourceData.GetOrdinal("page_id");
			int originalPageIdColInd = sourceData.GetOrdinal("original_page_id");
			int recColInd = sourceData.GetOrdinal("s_type_is_recognition");
			int valColInd = sourceData.GetOrdinal("s_type_is_validation");
			int classColInd = sourceData.GetOrdinal("s_type_is_classification");
			int correctionColInd = sourceData.GetOrdinal("s_type_is_correction");
			int reviewColInd = sourceData.GetOrdinal("s_type_is_docreview");
			int userLogonNameColInd = sourceData.GetOrdinal("session_kc_user");
			int userFullNameColInd = sourceData.GetOrdinal("session_kc_user_fullname");
			int userTypeColInd = sourceData.GetOrdinal("session_user_type");
			int docColInd = sourceData.GetOrdinal("kc_doc_id");
			int batchColInd = sourceData.GetOrdinal("session_kc_batch_id");
			int isExportedColInd = sourceData.GetOrdinal("is_exported_completely");
			var taDocumentTypeIdColInd = sourceData.GetOrdinal("ta_document_type_id");
			var taDocumentGroupNameColInd = sourceData.GetOrdinal("ta_document_group_name");
			var taDocumentGroupVersionColInd = sourceData.GetOrdinal("ta_document_group_version");
			var taDocumentGroupIdColInd = sourceData.GetOrdinal("ta_document_group_id");
			var taDocumentGroupCatIdColInd = sourceData.GetOrdinal("ta_document_group_cat_id");
			var taDocumentGroupCatNameColInd = sourceData.GetOrdinal("ta_document_group_cat_name");

			while (sourceData.Read())// read the status table as parent
			{
				// session_end_datetime supplies the date key, the time key and every DtLast* value
				// set from this row.
				var dt = sourceData.GetDateOrDef(libCol);
				int dateKey = dateKeyLookup.SetValue(dt).LookupInt();
				int timeKey = timeKeyLookup.SetValue(dt).LookupInt();
				var pageId = sourceData.GetStringOrDef(pageColInd);
				// session_product_id is read by name rather than by a cached ordinal, and it
				// passes through GetIntOrDef before the product lookup.
				int sessionProductKey = funcProductDimKeyLookup.SetValue(_dbUtil.GetIntOrDef(sourceData["session_product_id"])).LookupInt();

				var pageDim = GetPage(pageId, pages);
				if (pageDim == null)
				{
					pageDim = new PageDim();
					pageDim.PageId = pageId;
					AddToList(pageDim, pages);
				}


				//lookup categorization information
				var categoryId = sourceData.GetStringOrDef(taDocumentGroupCatIdColInd);
                                var categoryName = sourceData.GetStringOrDef(taDocumentGroupCatNameColInd);
				// Resolved before the class dimension because that dimension stores this value as
				// TaDocumentGroupCategoryKey.
				int taCategoryKey = dimLookup.SetValue(new TaCategoriesDim()
				{
					CategoryId = categoryId,
					CategoryName = categoryName,

					DtLastChange = dt,
					EtlJobKey = this._etlJobKey,
				}).LookupInt();

				// The lookup receives what ComposeKey returns for the fully populated TsfClassDim,
				// so sessionProductKey and taCategoryKey must already be known.
				var taDcumentGroupDim = dimLookup.SetValue(new TsfClassDim()
				{
					TsfClass = sourceData.GetStringOrDef(clsCol),
					EtlJobKey = _etlJobKey,
					ProductKey = sessionProductKey,
					
					DtLastChange = dt,
					
					TaDocumentTypeId = sourceData.GetStringOrDef(taDocumentTypeIdColInd),
					TaDocumentGroupId = sourceData.GetStringOrDef( taDocumentGroupIdColInd),
					TaDocumentGroupVersion = sourceData.GetStringOrDef( taDocumentGroupVersionColInd),
					TaDocumentGroupName = sourceData.GetStringOrDef(taDocumentGroupNameColInd),

					TaDocumentGroupCategoryKey = taCategoryKey
				}.ComposeKey(_dbProvider));
				int tsfClassKey = taDcumentGroupDim.LookupInt();

				//fill in the last information for the corresponding page
				
				pageDim.EtlJobKey = _etlJobKey;
				// A -1 key keeps the class key found earlier. If row one resolves 42 and row two
				// resolves -1, the page keeps 42.
				pageDim.TsfClassKey = (tsfClassKey != -1) ? tsfClassKey : pageDim.TsfClassKey;
				// These fields are overwritten on every row, so they end up holding the last row
				// read for the page.
				pageDim.DocId = sourceData.GetStringOrDef(docColInd);
				pageDim.BatchId = sourceData.GetStringOrDef(batchColInd);
				pageDim.EtlJobKey = _etlJobKey;
				pageDim.LastProcDateKey = dateKey;
				pageDim.LastProcTimeKey = timeKey;
				pageDim.DtLastProcDatetime = dt;
				pageDim.IsExported = sourceData.GetBoolOrDef(isExportedColInd);

				//fill original page id, as first row always load-reocord we do not care about overwriting it for multipage docs
				var originalPageId = sourceData.GetStringOrDef(originalPageIdColInd);
				// Any value other than "Not set" (compared case-insensitively) overwrites the
				// stored id; a "Not set" row keeps the earlier value.
				if (!originalPageId.Equals("Not set", StringComparison.OrdinalIgnoreCase))
				{
					pageDim.OriginalPageId = originalPageId;
				}

				// The product key comes only from the first row that resolves one. With 5 on row
				// one and 7 on row two, the page keeps 5.
				if (pageDim.ProductKey == -1 && sessionProductKey != -1)
				{
					pageDim.ProductKey = sessionProductKey;
				}

				//figure out session type
				var recActionTypeYes = sourceData.GetBoolOrDef(recColInd);
				var valActionTypeYes = sourceData.GetBoolOrDef(valColInd);
				var classActionTypeYes = sourceData.GetBoolOrDef(classColInd);
				var correctionActionTypeYes = sourceData.GetBoolOrDef(correctionColInd);
				var reviewActionTypeYes = sourceData.GetBoolOrDef(reviewColInd);

				// The page's current session type goes in with this row's five flags, so the
				// result can depend on earlier rows as well as this one.
				pageDim.SessionType = new LookupSessionType(pageDim.SessionType, recActionTypeYes, valActionTypeYes, classActionTypeYes, correctionActionTypeYes, reviewActionTypeYes).LookupInt();


				// With several classification rows the last one read wins. InitialTsfClassKey
				// takes tsfClassKey even when it is -1, unlike TsfClassKey above.
				if (classActionTypeYes)
				{
					pageDim.InitialTsfClassKey = tsfClassKey;
					pageDim.ClassifiedDateKey = dateKey;
					pageDim.ClassifiedTimeKey = timeKey;
					pageDim.DtLastClassDatetime = dt;
				}


				// Review rows record the review date and time and resolve the reviewing user from
				// this row's session user columns through the shared lookup.
				if (reviewActionTypeYes)
				{
					pageDim.ReviewedDateKey = dateKey;
					pageDim.ReviewedTimeKey = timeKey;

					//lookup review user
					int reviewUserKey = dimLookup.SetValue(new UserDim()
					{
						UserLogonName = sourceData.GetStringOrDef(userLogonNameColInd),
						UserFullname = sourceData.GetStringOrDef(userFullNameColInd),
						DtLastChange = dt,
						EtlJobKey = this._etlJobKey,
						UserType = _dbUtil.GetIntOrDef(sourceData[userTypeColInd])
					}.ComposeKey(_dbProvider)).LookupInt();

					pageDim.ReviewUserKey = reviewUserKey;
					pageDim.DtLastReviewDatetime = dt;
				}

				// Pre-increment counts the first row as 1, so the log fires at rows 10000, 20000
				// and so on.
				if ((++cnt % 10000) == 0)
				{
					_logger.LogInfo(GetType(), "Transformed {0} records ... ", cnt.ToString());
				}
			}

			_logger.LogDebug(GetType(), "Filling the datable ....");
			// Suspends notifications, index maintenance and constraint checks while the rows are
			// added; EndLoadData below turns them back on.
			historyPageDim.BeginLoadData();

			// Emits one row per collected page. Dictionary enumeration order is unspecified, so
			// the output row order cannot be relied on.
			foreach (var p in pages)
			{
				var pageDim = p.Value;
				// MapNewDataRow fills the PageDim columns; the four extra columns added before the
				// loop are then set by name.
				var row = pageDim.MapNewDataRow(historyPageDim);
				row[docDim.GetNameColumnName()] = pageDim.DocId;
				row[batchDim.GetNameColumnName()] = pageDim.BatchId;
				row["action_type"] = (int) TransformChangeDetailPageAction.PageAction.PageFromStatusSession;
				row["session_type"] = pageDim.SessionType;
			}

			historyPageDim.AcceptChanges(true);
			historyPageDim.EndLoadData();

			_logger.LogDebug(GetType(), "OK ....");
			// Integer division truncates the elapsed time, so 12,345 ms logs as 12 seconds; the
			// total is cnt source rows, not the number of pages.
			_logger.LogInfo(GetType(), string.Concat("Time ", (Environment.TickCount - millisStart) / 1000, " seconds, Total transformed records = ", cnt));
		}
	}
}
