/*
 * Turns a reader of page actions into two output tables: result[1] gets one status row per
 * distinct page id, and result[2] gets one action fact row per input row. Each row's date/time
 * keys and machine, product, module, station and user keys are resolved first, with dimension keys
 * found or inserted through one shared lookup. The first row for a page adds its status row, and
 * later rows update that same row by key. The status table sits in a temporary DataSet so
 * constraints can be toggled, and its helper key column and DataSet are removed once all rows are
 * read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform.Lookup;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform
{
	/// <summary>
	/// calculates the outer join result between change status page and page action
	/// and outputs the result to using DataTable
	/// <item>DataTable[1] = Page Status Dim</item>
	/// <item>DataTable[2] = Page Action Fact</item>
	/// </summary>
 	internal class TransformChangeDetailPageAction: ITransformDataTask2
	{		
		private IDBMSProvider _dbProvider;
		/// <summary>
		/// Job key stamped on every dimension and fact object this transform builds.
		/// </summary>
		private Int32 _etlJobKey = -1;
		/// <summary>
		/// Flag values are ORed together in the status table's action_type column;
		/// PageFromStatusSession is 0 and is written to session_type.
		/// </summary>
		[Flags]
		public enum PageAction 
		{
			PageFromStatusSession = 0x0000,
			NoAction = 0x0001,
			Delete = 0x0002,
			Create = 0x0004,
			Reject = 0x0008
		};		
		private DBDataUtil _dbUtil = new DBDataUtil();
		private ILogger _logger = LogRegistry.LoggerInstance;
		
		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="dbProvider">
		/// Database connection provider instance
		/// </param>
		/// <param name="etlJobKey">
		/// The job key 
		/// </param>
		public TransformChangeDetailPageAction(IDBMSProvider dbProvider, Int32 etlJobKey)
		{
			_dbProvider = dbProvider;
			_etlJobKey = etlJobKey;
		}

		/// <summary>
		/// Transforms data
		/// </summary>
		/// <param name="sourceData">
		/// The input data
		/// </param>
		/// <param name="result">
		/// The transformed data
		/// </param>
		public void Transform(IDataReader sourceData,DataTableEx[] result)
		{
			// lookup helpers
			var dateKeyLookup = new LookupDateKey();

			var timeKeyLookup = new LookupTimeKey();
			var surrogateKeyLookup = new LookupOrInsertDimKey(null,_dbProvider,_etlJobKey);

			#region CHANGE STATUS PAGE STATUS Dim

			//Page status dim output
			var pageDimPageStatus = new BatchDim();
			// The batch and document dimension objects only supply the name column names used for
			// the doc_id and session_kc_batch_id columns in both tables.
			var pageDimPageStatusDoc = new DocDim();
			var pageDimPageStatusAux = new PageDim();
			pageDimPageStatusAux.CreateTableSchema((DataTable) result[1]);

			DataTableEx pageDimSourceDataStatus = result[1];
			pageDimSourceDataStatus.Columns.Add(pageDimPageStatusDoc.GetNameColumnName(), typeof(String));
			pageDimSourceDataStatus.Columns.Add(pageDimPageStatus.GetNameColumnName(), typeof(String));
			pageDimSourceDataStatus.Columns.Add("action_type", typeof (Int32));
			// Helper column holding the page id; as the primary key it lets Rows.Find locate a
			// page's existing row.
			pageDimSourceDataStatus.Columns.Add("key", typeof (String));
			pageDimSourceDataStatus.Columns.Add("session_type", typeof (Int32));
			pageDimSourceDataStatus.PrimaryKey = new DataColumn[] { pageDimSourceDataStatus.Columns["key"] };

			// EnforceConstraints is a DataSet property, so the status table is placed in a DataSet
			// to be able to toggle it.
			var pageDimDataSetStatus = new DataSet();
			pageDimDataSetStatus.Tables.Add(pageDimSourceDataStatus);
		
			#endregion

			#region CHANGE STATUS PAGE ACTION Fact

			// Page action output
			var pageActionFact = new ObjectAuditFact();
			pageActionFact.CreateTableSchema((DataTable)result[2]);

			DataTableEx pageActionSourceData = result[2];
			pageActionSourceData.Columns.Add(pageDimPageStatusDoc.GetNameColumnName(), typeof(String));
			pageActionSourceData.Columns.Add(pageDimPageStatus.GetNameColumnName(), typeof(String));
			pageActionSourceData.Columns.Add(pageDimPageStatusAux.GetNameColumnName(), typeof(String));

			#endregion

			// source table
			pageDimSourceDataStatus.BeginLoadData();
			pageActionSourceData.BeginLoadData();

			// Page ids that already have a status row, checked so each id gets one row.
			IDictionary<string, string> pageTable = new Dictionary<string, string>();
			// Milliseconds since startup; the final log divides the elapsed time by 1000 with
			// integer division, so 12500 ms logs as 12 seconds.
			long start = Environment.TickCount;

            int cnt = 0;
			// change status page - loop changed page status and page action records
			while (sourceData.Read())
			{
				DateTime actionDateTime = _dbUtil.GetDateOrDef(sourceData["action_datetime"]);
				// Date and time keys are both derived from the same action timestamp.
				Int32 actionDateKey = dateKeyLookup.SetValue(actionDateTime).LookupInt();
				Int32 actionTimeKey = timeKeyLookup.SetValue(actionDateTime).LookupInt();

				Int32 actionType = _dbUtil.GetIntOrDef(sourceData["action_type"]);
				// Stays NoAction unless this row's action type counts as a creation.
				PageAction actionPage = PageAction.NoAction;

                // The product lookup is created fresh for every row.
                GetKeysForRecord(
                    actionDateTime, sourceData, surrogateKeyLookup, new LookupProductDimKey(),
                    out var actionModKey, out var actionStationKey, out var actionUserKey, out var actionMachineKey, out var actionProductKey
                );

				// A new page object per row carries the page id and marks this row's action as the
				// last processed one.
				pageDimPageStatusAux = new PageDim
				{
                    EtlJobKey = _etlJobKey,
                    PageId = _dbUtil.GetStringOrDef(sourceData["page_id"]),
                    LastProcDateKey = actionDateKey,
                    LastProcTimeKey = actionTimeKey,
                    DtLastProcDatetime = actionDateTime,
				};

				string pageKey = pageDimPageStatusAux.PageId;
				if (!pageTable.ContainsKey(pageKey))
				{
					// Constraints are switched off only while the new row is added and back on
					// right after, so the primary key is checked for each inserted page.
					pageDimDataSetStatus.EnforceConstraints = false; // temporary deferred for performance reasons - are checked at the very end
					// Action types 10013, 10001 and 10008 set the create date, create time and
					// product on the new status row.
					if(actionType == 10013 ||
						actionType == 10001 ||
						actionType == 10008)
					{
						actionPage = PageAction.Create;
						pageDimPageStatusAux.DtCreateDatetime = actionDateTime;
						pageDimPageStatusAux.CreateDateKey = actionDateKey;						
						pageDimPageStatusAux.CreateTimeKey = actionTimeKey;
                        pageDimPageStatusAux.ProductKey = actionProductKey;
					}
					// Maps the page fields into a new row, then fills the helper and name columns.
					DataRow targetRow = pageDimPageStatusAux.MapNewDataRow(pageDimSourceDataStatus);
					targetRow["key"] = pageKey;				
					targetRow["action_type"] = (Int32)actionPage;
					targetRow["session_type"] = (Int32)PageAction.PageFromStatusSession;	
					targetRow[pageDimPageStatusDoc.GetNameColumnName()] = _dbUtil.GetStringOrDef(sourceData["doc_id"]);
					targetRow[pageDimPageStatus.GetNameColumnName()] = _dbUtil.GetStringOrDef(sourceData["session_kc_batch_id"]);
					pageTable.Add(pageKey,pageKey);
					pageDimDataSetStatus.EnforceConstraints = true;
				} 
				else
				{
					// Find cannot miss here because pageTable and the primary key hold the same
					// page ids.
					DataRow oldRow = pageDimSourceDataStatus.Rows.Find(pageKey);
					// indicate that this row was updated
					oldRow[pageDimPageStatusDoc.GetNameColumnName()] = _dbUtil.GetStringOrDef(sourceData["doc_id"]);
					oldRow[pageDimPageStatus.GetNameColumnName()] = _dbUtil.GetStringOrDef(sourceData["session_kc_batch_id"]);
					oldRow["session_type"] = (Int32)PageAction.PageFromStatusSession;
                   
					if (actionType == 10013 ||
					    actionType == 10001 ||
					    actionType == 10008)
					{
						DateTime createDateTime = _dbUtil.GetDateOrDef(oldRow["dt_create_datetime"]);
						// A create-type row replaces the stored create values only if none is set
						// yet or this action is earlier. Example: a stored 10:05 create with a
						// 09:50 action moves the create time to 09:50.
						if (createDateTime == _dbUtil.GetDateOrDef(DateTime.MinValue) || actionDateTime < createDateTime)
						{
							actionPage = PageAction.Create;
							pageDimPageStatusAux.DtCreateDatetime = actionDateTime;
							pageDimPageStatusAux.CreateDateKey = actionDateKey;							
							pageDimPageStatusAux.CreateTimeKey = actionTimeKey;
                            pageDimPageStatusAux.ProductKey = actionProductKey;
						}
					}
					
					// ORs this row's flag into the stored flags. Example: a page first seen as
					// NoAction (1) that later gets a create-type row ends as 1 | 4 = 5.
					oldRow["action_type"] = _dbUtil.GetIntOrDef(oldRow["action_type"]) | (Int32)actionPage;
					// Writes this row's page values, including any new create values, onto the
					// existing status row.
					pageDimPageStatusAux.MapUpdateDataRow(oldRow);
				}					
				{
					// Every input row yields one fact row, whichever branch ran above.
					pageActionFact = new ObjectAuditFact
					{
                        EtlJobKey = _etlJobKey,
                        DateKey = actionDateKey,
                        TimeKey = actionTimeKey,
						MachineKey = actionMachineKey,
						ModKey = actionModKey,
						StationKey = actionStationKey,
						UserKey = actionUserKey,
						ObjectActionKey = actionType,
						IsInteractive = _dbUtil.GetBoolOrDef(sourceData["is_interactive"]),                        
                        SequenceNum = _dbUtil.GetIntOrDef(sourceData["sequence_num"]),
						Comments = _dbUtil.GetStringOrDef(sourceData["comments"])
					};

					// For action type 10010 the fact also gets the key of a reject note dimension
					// row built from reject_note, found or inserted.
					if(actionType == 10010) 
					{
						RejectNoteDim objDimReject = new RejectNoteDim() { EtlJobKey = _etlJobKey, RejectNote = _dbUtil.GetStringOrDef(sourceData["reject_note"])};
						pageActionFact.RejectNoteKey = surrogateKeyLookup.SetValue(objDimReject).LookupInt();
					}

					var targetRow = pageActionFact.MapNewDataRow(pageActionSourceData);
					targetRow[pageDimPageStatus.GetNameColumnName()] = _dbUtil.GetStringOrDef(sourceData["session_kc_batch_id"]);
					targetRow[pageDimPageStatusDoc.GetNameColumnName()] = _dbUtil.GetStringOrDef(sourceData["doc_id"]);
					targetRow[pageDimPageStatusAux.GetNameColumnName()] = _dbUtil.GetStringOrDef(sourceData["page_id"]);

					// Progress is logged every 10000 fact rows.
					cnt++;
					if (cnt % 10000 == 0)
						_logger.LogInfo(GetType(), "Transformed {0} records ... ", cnt.ToString());
				}
			}

			//Commit changes
			pageDimSourceDataStatus.AcceptChanges(true);
			pageActionSourceData.AcceptChanges(true);
			
			pageDimSourceDataStatus.EndLoadData();
			pageActionSourceData.EndLoadData();  

			// Remove holding tables
			pageDimSourceDataStatus.PrimaryKey = null;
			pageDimSourceDataStatus.Columns.Remove("key");
			// Detaching the table from the temporary DataSet frees it, because a DataTable can
			// belong to only one DataSet.
			pageDimDataSetStatus.Tables.Remove(pageDimSourceDataStatus);
			
			_logger.LogInfo(GetType(), "Time " + (Environment.TickCount - start) / 1000 + " seconds, Total transformed records = " + cnt);
		}

		/// <summary>
		/// Resolves the five dimension keys for one input row. The product key comes first because
		/// the module dimension needs it. Machine, module, station and user keys go through the
		/// shared lookup-or-insert helper, and the last three pass their objects through ComposeKey
		/// first.
		/// </summary>
		private void GetKeysForRecord(DateTime actionDateTime, IDataReader sourceData, LookupOrInsertDimKey dimLookupIns, LookupProductDimKey lookupDimKey,
             out int moduleKey, out int stationKey, out int userKey, out int machineKey, out int productKey)
        {

            machineKey = dimLookupIns.SetValue(new MachineDim() { EtlJobKey = _etlJobKey, MachineName = _dbUtil.GetStringOrDef(sourceData["session_machine_name"])}).LookupInt();

            productKey = lookupDimKey.SetValue(_dbUtil.GetIntOrDef(sourceData["session_product_id"])).LookupInt();

		    string moduleId = _dbUtil.GetStringOrDef(sourceData["session_module_id"]);
		    string moduleName = _dbUtil.GetStringOrDef(sourceData["session_module"]);
		
			// The module is recorded with the standard module type and the action time as its last
			// change.
			moduleKey = dimLookupIns.SetValue(
				new ModDim
				{
                    EtlJobKey = _etlJobKey,
                    ProductKey = productKey,
                    ModId = moduleId,
                    ModName = moduleName,
                    ModType = _dbUtil.MOD_TYPE_STANDARD,
                    DtLastChange = actionDateTime
				}.ComposeKey(_dbProvider)
			).LookupInt();

			stationKey = dimLookupIns.SetValue(
				new StationDim
				{
                    EtlJobKey = _etlJobKey,
                    SiteId = _dbUtil.GetKeyOrDef(sourceData["session_site_id"]),
                    SiteName = _dbUtil.GetStringOrDef(sourceData["session_site_name"]),
                    StationName = _dbUtil.GetStringOrDef(sourceData["session_station_id"]),
                    DtLastChange = actionDateTime
				}.ComposeKey(_dbProvider)
				).LookupInt();

			userKey = dimLookupIns.SetValue(
				new UserDim
				{
                    EtlJobKey = _etlJobKey,
                    UserLogonName = _dbUtil.GetStringOrDef(sourceData["session_kc_user"]),
                    UserFullname = _dbUtil.GetStringOrDef(sourceData["session_kc_user_fullname"]),
					DtLastChange = actionDateTime,
					UserType = _dbUtil.GetIntOrDef(sourceData["session_user_type"]),
				}
				.ComposeKey(_dbProvider)
			).LookupInt();
		}


	}
}
