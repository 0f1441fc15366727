/*
 * Defines the machine dimension record for the machine_dim table: a surrogate key, machine_name
 * and etl_job_key, each paired with a flag that records whether it was assigned. Callers build
 * insert commands from GetInsertString and GetInsertParameters, or update commands by passing
 * GetUpdateParameters into GetUpdateString. The same values can also be copied into an ADO.NET
 * DataTable built by CreateTableSchema. GetKey resolves the key from the instance, then from the
 * shared DimensionLookupRegistry by machine name.
 */
using System;
using System.Collections.Generic;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
	internal abstract class MachineDimBase : IDimension
	{
		/// <summary>
		/// Each setter below sets its Specified flag to true, so the flags are cleared only after
		/// the defaults are assigned. Reversing the order would make an untouched object look fully
		/// specified.
		/// </summary>
		public MachineDimBase()
		{
			Key = -1;
			IsKeySpecified = false;
			MachineName = "Not set";
			IsMachineNameSpecified = false;
			EtlJobKey = -1;
			IsEtlJobKeySpecified = false;
		}

		/// <summary>
		/// A value of -1 means no surrogate key yet, and GetKey then falls back to the registry. A
		/// key set to -1 through SetKeyValue looks the same as no key.
		/// </summary>
		private int Key { get; set; }
		public bool IsKeySpecified { get; set; }
		public bool IsMachineNameSpecified { get; set; }
		private string _machineName;
		public string MachineName
		{
			get
			{
				return _machineName;
			}
			set
			{
				_machineName = value;
				IsMachineNameSpecified = true;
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

		public string GetNameColumnValue()
		{
			return MachineName;
		}

		public void SetNameColumnValue(string s)
		{
			MachineName = s;
		}

		public string GetNameColumnName()
		{
			return "machine_name";
		}

		public string GetKeyColumnName()
		{
			return "machine_key";
		}

		public string GetTableName()
		{
			return "machine_dim";
		}

		/// <summary>
		/// The key column is left out of the insert. The column list order matches the parameter
		/// order built by GetInsertParameters.
		/// </summary>
		public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
		{
			return "insert into machine_dim (machine_name, etl_job_key) values (" +
				provider.GetInsertParameterVarsString(paramList) +
				") ";
		}

		public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
		{
			List<IDataParameter> paramList = new List<IDataParameter> { provider.CreateParameter("machine_name", MachineName),  provider.CreateParameter("etl_job_key", EtlJobKey) };

			return paramList.ToArray();
		}

		/// <summary>
		/// Only flagged fields are sent, and machine_key comes last. GetUpdateString moves that
		/// parameter into the where clause.
		/// </summary>
		public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
		{
			List<IDataParameter> paramList = new List<IDataParameter>();
			if (IsMachineNameSpecified) paramList.Add(provider.CreateParameter("machine_name", MachineName));
			if (IsEtlJobKeySpecified) paramList.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
			if (IsKeySpecified) paramList.Add(provider.CreateParameter("machine_key", Key));

			return paramList.ToArray();
		}

		/// <summary>
		/// With the name and key flagged, this gives "update machine_dim set machine_name = p1
		/// where machine_key = p2 ", where p1 and p2 are the provider's placeholders. Removing the
		/// final character drops the trailing comma only when at least one non-key parameter is
		/// present.
		/// </summary>
		public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
		{
			var rv = new System.Text.StringBuilder(string.Format("update {0} set ", GetTableName()));
			// The default predicate matches no row, so an update without the key parameter changes
			// nothing.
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
		/// The lookup uses the name column value, so two machines with the same name resolve to the
		/// same registry key.
		/// </summary>
		public int GetKey()
		{

			if (this.Key != -1) return this.Key;
			if (DimensionLookupRegistry.MachineDimRegistry.ContainsKey(GetNameColumnValue()))
			{
				return DimensionLookupRegistry.MachineDimRegistry[GetNameColumnValue()];
			}

			return -1;
		}

		/// <summary>
		/// Every column is written, including a key of -1 when none was set, and the row is added
		/// to the table. The table needs the columns from CreateTableSchema.
		/// </summary>
		public DataRow MapNewDataRow(DataTable table)
		{
			DataRow row = table.NewRow();
			row["machine_key"] = Key;
			row["machine_name"] = MachineName;
			row["etl_job_key"] = EtlJobKey;
			table.Rows.Add(row);
			return row;
		}

		public void MapUpdateDataRow(DataRow row)
		{
			if (IsKeySpecified) row["machine_key"] = Key;
			if (IsMachineNameSpecified) row["machine_name"] = MachineName;
			if (IsEtlJobKeySpecified) row["etl_job_key"] = EtlJobKey;
		}

		public DataTable CreateTableSchema()
		{
			var table = new DataTable(GetTableName());
			return CreateTableSchema(table);
		}

		/// <summary>
		/// Adding columns that already exist in rv throws a DuplicateNameException, so pass a table
		/// without these columns.
		/// </summary>
		public DataTable CreateTableSchema(DataTable rv)
		{
			rv.TableName = GetTableName();
			rv.Columns.Add("machine_key", typeof(int));
			rv.Columns.Add("machine_name", typeof(string));
			rv.Columns.Add("etl_job_key", typeof(int));
			return rv;
		}

		public DataTable CreateTableSchemaWithConstraints()
		{
			var table = new DataTable(GetTableName());
			DataColumn deliveryStatusIdColumn = table.Columns.Add("machine_key", typeof(int));
			deliveryStatusIdColumn.AllowDBNull = false;

			DataColumn statusCodeColumn = table.Columns.Add("machine_name", typeof(string));
			statusCodeColumn.AllowDBNull = false;
			
			DataColumn isEndStateColumn = table.Columns.Add("etl_job_key", typeof(int));
			isEndStateColumn.AllowDBNull = false;

			return table;
		}

		public IDictionary<String, int> GetRegistry()
		{
			return DimensionLookupRegistry.MachineDimRegistry;
		}
	}
}
