/*
 * Defines the object-action dimension record for object_action_dim: a surrogate key, an action
 * name, an optional description and the ETL job key, each with a flag that records assignment.
 * Insert and update commands, and DataRow mapping, follow the same pattern as the other dimension
 * records. The difference is that this record has no name column: those three IDimension methods
 * throw NotSupportedException. Key resolution therefore depends on SetKeyValue, because any
 * registry lookup goes through the name column.
 */
using System;
using System.Collections.Generic;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
	internal abstract class ObjectActionDimBase : IDimension
	{
		/// <summary>
		/// Clearing each flag after assigning its default matters because every setter sets the
		/// flag. ObjectActionDescr starts as null, unlike the name default.
		/// </summary>
		public ObjectActionDimBase()
		{
			Key = -1;
			IsKeySpecified = false;
			ObjectActionName = "Not set";
			IsObjectActionNameSpecified = false;
			ObjectActionDescr = null;
			IsObjectActionDescrSpecified = false;
			EtlJobKey = -1;
			IsEtlJobKeySpecified = false;
		}

		/// <summary>
		/// A value of -1 means unknown, and GetKey cannot fall back to the registry for this type.
		/// </summary>
		private int Key { get; set; }
		public bool IsKeySpecified { get; set; }
		public bool IsObjectActionNameSpecified { get; set; }
		private string _objectActionName;
		public string ObjectActionName
		{
			get
			{
				return _objectActionName;
			}
			set
			{
				_objectActionName = value;
				IsObjectActionNameSpecified = true;
			}
		}
		public bool IsObjectActionDescrSpecified { get; set; }
		private string _objectActionDescr;
		public string ObjectActionDescr
		{
			get
			{
				return _objectActionDescr;
			}
			set
			{
				_objectActionDescr = value;
				IsObjectActionDescrSpecified = true;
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

		public void SetKeyValue(int key)
		{
			Key = key;
			IsKeySpecified = true;
		}

		/// <summary>
		/// Every name-column method throws, so code that handles dimensions through IDimension must
		/// avoid calling them for this type.
		/// </summary>
		public string GetNameColumnValue()
		{
			throw new NotSupportedException();
		}

		public void SetNameColumnValue(string s)
		{
			throw new NotSupportedException();
		}

		public string GetNameColumnName()
		{
			throw new NotSupportedException();
		}

		public string GetKeyColumnName()
		{
			return "object_action_key";
		}

		public string GetTableName()
		{
			return "object_action_dim";
		}

		/// <summary>
		/// object_action_key is omitted. The three listed columns must match GetInsertParameters in
		/// order.
		/// </summary>
		public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
		{
			return "insert into object_action_dim (object_action_name, object_action_descr, etl_job_key) values (" +
				provider.GetInsertParameterVarsString(paramList) +
				") ";
		}

		public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
		{
			List<IDataParameter> paramList = new List<IDataParameter> { provider.CreateParameter("object_action_name", ObjectActionName),  provider.CreateParameter("object_action_descr", ObjectActionDescr),  provider.CreateParameter("etl_job_key", EtlJobKey) };

			return paramList.ToArray();
		}

		/// <summary>
		/// Parameters appear only for flagged fields, so an assigned null description is still
		/// sent. The key comes last for GetUpdateString.
		/// </summary>
		public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
		{
			List<IDataParameter> paramList = new List<IDataParameter>();
			if (IsObjectActionNameSpecified) paramList.Add(provider.CreateParameter("object_action_name", ObjectActionName));
			if (IsObjectActionDescrSpecified) paramList.Add(provider.CreateParameter("object_action_descr", ObjectActionDescr));
			if (IsEtlJobKeySpecified) paramList.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
			if (IsKeySpecified) paramList.Add(provider.CreateParameter("object_action_key", Key));

			return paramList.ToArray();
		}

		/// <summary>
		/// Flagged name and key give "update object_action_dim set object_action_name = p1 where
		/// object_action_key = p2 ", where p1 and p2 are the provider's placeholders. Without the
		/// key parameter, the " where 1 = 2 " predicate keeps the statement from matching rows.
		/// </summary>
		public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
		{
			var rv = new System.Text.StringBuilder(string.Format("update {0} set ", GetTableName()));
			var wherePredicate = string.Format(" where 1 = 2 ");
			foreach (var sqlParam in paramList)
			{
				
				if (sqlParam.ParameterName != GetKeyColumnName())
				{
					rv.Append(sqlParam.ParameterName + " = " + provider.FormatParamPlaceHolder(sqlParam.ParameterName) + ",");
				} else
				{
					
					wherePredicate = string.Format(" where {0} = {1} ", sqlParam.ParameterName, provider.FormatParamPlaceHolder(sqlParam.ParameterName)); //override where clause; constant
				}
				
			}
			//remove the last comma
			return rv.ToString().Remove(rv.Length - 1) + wherePredicate;
		}

		/// <summary>
		/// When Key is still -1, the registry check calls GetNameColumnValue and throws
		/// NotSupportedException rather than returning -1.
		/// </summary>
		public int GetKey()
		{

			if (this.Key != -1) return this.Key;
			if (DimensionLookupRegistry.ObjectActionDimRegistry.ContainsKey(GetNameColumnValue()))
			{
				return DimensionLookupRegistry.ObjectActionDimRegistry[GetNameColumnValue()];
			}

			return -1;
		}

		/// <summary>
		/// Every column is written from current values, including the -1 key and a possibly null
		/// description, and the row is added to the table.
		/// </summary>
		public DataRow MapNewDataRow(DataTable table)
		{
			DataRow row = table.NewRow();
			row["object_action_key"] = Key;
			row["object_action_name"] = ObjectActionName;
			row["object_action_descr"] = ObjectActionDescr;
			row["etl_job_key"] = EtlJobKey;
			table.Rows.Add(row);
			return row;
		}

		/// <summary>
		/// Only flagged fields are copied, leaving other columns of the existing row unchanged.
		/// </summary>
		public void MapUpdateDataRow(DataRow row)
		{
			if (IsKeySpecified) row["object_action_key"] = Key;
			if (IsObjectActionNameSpecified) row["object_action_name"] = ObjectActionName;
			if (IsObjectActionDescrSpecified) row["object_action_descr"] = ObjectActionDescr;
			if (IsEtlJobKeySpecified) row["etl_job_key"] = EtlJobKey;
		}

		public DataTable CreateTableSchema()
		{
			var table = new DataTable(GetTableName());
			return CreateTableSchema(table);
		}

		public DataTable CreateTableSchema(DataTable rv)
		{
			rv.TableName = GetTableName();
			rv.Columns.Add("object_action_key", typeof(int));
			rv.Columns.Add("object_action_name", typeof(string));
			rv.Columns.Add("object_action_descr", typeof(string));
			rv.Columns.Add("etl_job_key", typeof(int));
			return rv;
		}

		/// <summary>
		/// The description is the only column here that accepts nulls, matching its null default in
		/// the constructor.
		/// </summary>
		public DataTable CreateTableSchemaWithConstraints()
		{
			var table = new DataTable(GetTableName());
			DataColumn deliveryStatusIdColumn = table.Columns.Add("object_action_key", typeof(int));
			deliveryStatusIdColumn.AllowDBNull = false;
			DataColumn statusCodeColumn = table.Columns.Add("object_action_name", typeof(string));
			statusCodeColumn.AllowDBNull = false;
			DataColumn isEndStateColumn = table.Columns.Add("object_action_descr", typeof(string));
			isEndStateColumn.AllowDBNull = true;
			DataColumn dtLastChangeColumn = table.Columns.Add("etl_job_key", typeof(int));
			dtLastChangeColumn.AllowDBNull = false;
			return table;
		}

		public IDictionary<String, int> GetRegistry()
		{
			return DimensionLookupRegistry.ObjectActionDimRegistry;
		}
	}
}
