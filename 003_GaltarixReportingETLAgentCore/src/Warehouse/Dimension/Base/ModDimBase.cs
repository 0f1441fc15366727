/*
 * Defines the mod dimension record for the mod_dim table: type, name, id, id type, last-change
 * time, ETL job key and product key, plus a surrogate key. Each field has a flag that is set when
 * it is assigned. Insert commands always carry all seven data fields. Update commands and
 * MapUpdateDataRow carry only the flagged fields, with the key last so it becomes the where
 * clause. The name column used for registry lookups is mod_id_type, not mod_name. GetKey checks
 * the instance, then DimensionLookupRegistry.ModDimRegistry, then returns -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
	internal abstract class ModDimBase : IDimension
	{
		private int _modType;
		private string _modName;
		private string _modId;
		private string _modIdType;
		private DateTime _dtLastChange;
		private int _etlJobKey;
		private int _productKey;

		/// <summary>
		/// Every setter sets its flag, so each flag is cleared after its default is assigned. This
		/// keeps a new object looking empty to GetUpdateParameters and MapUpdateDataRow.
		/// </summary>
		public ModDimBase()
		{
			Key = -1;
			IsKeySpecified = false;
			ModType = 0;
			IsModTypeSpecified = false;
			ModName = "Not set";
			IsModNameSpecified = false;
			ModId = "Not set";
			IsModIdSpecified = false;
			ModIdType = "Not set";
			IsModIdTypeSpecified = false;
			// This placeholder date is what gets inserted when no real change time has been
			// assigned.
			DtLastChange = new DateTime(1753, 1, 1, 0, 0, 0);
			IsDtLastChangeSpecified = false;
			EtlJobKey = -1;
			IsEtlJobKeySpecified = false;
			ProductKey = -1;
			IsProductKeySpecified = false;
		}

		/// <summary>
		/// The key starts at -1, meaning not yet known, and only SetKeyValue marks it as specified.
		/// </summary>
		private int Key { get; set; }
		public bool IsKeySpecified { get; set; }
		public bool IsModTypeSpecified { get; set; }

		public int ModType
		{
			get
			{
				return _modType;
			}
			set
			{
				_modType = value;
				IsModTypeSpecified = true;
			}
		}

		public bool IsModNameSpecified { get; set; }

		public string ModName
		{
			get
			{
				return _modName;
			}
			set
			{
				_modName = value;
				IsModNameSpecified = true;
			}
		}

		public bool IsModIdSpecified { get; set; }

		public string ModId
		{
			get
			{
				return _modId;
			}
			set
			{
				_modId = value;
				IsModIdSpecified = true;
			}
		}

		public bool IsModIdTypeSpecified { get; set; }

		public string ModIdType
		{
			get
			{
				return _modIdType;
			}
			set
			{
				_modIdType = value;
				IsModIdTypeSpecified = true;
			}
		}
		public bool IsDtLastChangeSpecified { get; set; }

		public DateTime DtLastChange
		{
			get
			{
				return _dtLastChange;
			}
			set
			{
				_dtLastChange = value;
				IsDtLastChangeSpecified = true;
			}
		}
		public bool IsEtlJobKeySpecified { get; set; }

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
		public bool IsProductKeySpecified { get; set; }

		public int ProductKey
		{
			get
			{
				return _productKey;
			}
			set
			{
				_productKey = value;
				IsProductKeySpecified = true;
			}
		}

		public void SetKeyValue(int key)
		{
			Key = key;
			IsKeySpecified = true;
		}

		/// <summary>
		/// The registry key and name column are ModIdType, so mods sharing an id type resolve to
		/// one key in GetKey.
		/// </summary>
		public string GetNameColumnValue()
		{
			return ModIdType;
		}

		public void SetNameColumnValue(string s)
		{
			ModIdType = s;
		}

		public string GetNameColumnName()
		{
			return "mod_id_type";
		}

		public string GetKeyColumnName()
		{
			return "mod_key";
		}

		public string GetTableName()
		{
			return "mod_dim";
		}

		/// <summary>
		/// The seven-column order here must stay in step with the parameter order in
		/// GetInsertParameters. mod_key is not inserted.
		/// </summary>
		public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
		{
			return "insert into mod_dim (mod_type, mod_name, mod_id, mod_id_type, dt_last_change, etl_job_key, product_key) values (" +
				provider.GetInsertParameterVarsString(paramList) +
				") ";
		}

		public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
		{
			List<IDataParameter> paramList = new List<IDataParameter> { provider.CreateParameter("mod_type", ModType),  provider.CreateParameter("mod_name", ModName),  provider.CreateParameter("mod_id", ModId),  provider.CreateParameter("mod_id_type", ModIdType),  provider.CreateParameter("dt_last_change", DtLastChange),  provider.CreateParameter("etl_job_key", EtlJobKey), provider.CreateParameter("product_key", ProductKey) };

			return paramList.ToArray();
		}

		/// <summary>
		/// The key parameter is added last and only when set. Without it, GetUpdateString keeps its
		/// where clause that matches nothing.
		/// </summary>
		public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
		{
			List<IDataParameter> paramList = new List<IDataParameter>();
			if (IsModTypeSpecified) paramList.Add(provider.CreateParameter("mod_type", ModType));
			if (IsModNameSpecified) paramList.Add(provider.CreateParameter("mod_name", ModName));
			if (IsModIdSpecified) paramList.Add(provider.CreateParameter("mod_id", ModId));
			if (IsModIdTypeSpecified) paramList.Add(provider.CreateParameter("mod_id_type", ModIdType));
			if (IsDtLastChangeSpecified) paramList.Add(provider.CreateParameter("dt_last_change", DtLastChange));
			if (IsEtlJobKeySpecified) paramList.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
			if (IsProductKeySpecified) paramList.Add(provider.CreateParameter("product_key", ProductKey));
			if (IsKeySpecified) paramList.Add(provider.CreateParameter("mod_key", Key));

			return paramList.ToArray();
		}

		/// <summary>
		/// For example, flagged mod_name, dt_last_change and key give "update mod_dim set mod_name
		/// = p1,dt_last_change = p2 where mod_key = p3 ", where p1 to p3 are the provider's
		/// placeholders. The trailing comma is removed by dropping the last character, which
		/// assumes at least one non-key parameter.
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
		/// A stored key other than -1 wins, then the registry entry for the current ModIdType, else
		/// -1.
		/// </summary>
		public int GetKey()
		{

			if (this.Key != -1) return this.Key;
			if (DimensionLookupRegistry.ModDimRegistry.ContainsKey(GetNameColumnValue()))
			{
				return DimensionLookupRegistry.ModDimRegistry[GetNameColumnValue()];
			}

			return -1;
		}

		/// <summary>
		/// All eight columns are filled from the current values, defaults included, and the row is
		/// appended to the given table.
		/// </summary>
		public DataRow MapNewDataRow(DataTable table)
		{
			DataRow row = table.NewRow();
			row["mod_key"] = Key;
			row["mod_type"] = ModType;
			row["mod_name"] = ModName;
			row["mod_id"] = ModId;
			row["mod_id_type"] = ModIdType;
			row["dt_last_change"] = DtLastChange;
			row["etl_job_key"] = EtlJobKey;
			row["product_key"] = ProductKey;
			table.Rows.Add(row);
			return row;
		}

		/// <summary>
		/// Only flagged fields overwrite the row, so columns for unassigned fields keep their
		/// current values.
		/// </summary>
		public void MapUpdateDataRow(DataRow row)
		{
			if (IsKeySpecified) row["mod_key"] = Key;
			if (IsModTypeSpecified) row["mod_type"] = ModType;
			if (IsModNameSpecified) row["mod_name"] = ModName;
			if (IsModIdSpecified) row["mod_id"] = ModId;
			if (IsModIdTypeSpecified) row["mod_id_type"] = ModIdType;
			if (IsDtLastChangeSpecified) row["dt_last_change"] = DtLastChange;
			if (IsEtlJobKeySpecified) row["etl_job_key"] = EtlJobKey;
			if (IsProductKeySpecified) row["product_key"] = ProductKey;
		}

		public DataTable CreateTableSchema()
		{
			var table = new DataTable(GetTableName());
			return CreateTableSchema(table);
		}

		/// <summary>
		/// The passed table is renamed to mod_dim and gains the eight columns. It must not already
		/// contain any of them.
		/// </summary>
		public DataTable CreateTableSchema(DataTable rv)
		{
			rv.TableName = GetTableName();
			rv.Columns.Add("mod_key", typeof(int));
			rv.Columns.Add("mod_type", typeof(int));
			rv.Columns.Add("mod_name", typeof(string));
			rv.Columns.Add("mod_id", typeof(string));
			rv.Columns.Add("mod_id_type", typeof(string));
			rv.Columns.Add("dt_last_change", typeof(DateTime));
			rv.Columns.Add("etl_job_key", typeof(int));
			rv.Columns.Add("product_key", typeof(int));
			return rv;
		}

		/// <summary>
		/// Every column disallows nulls here, so a row with a null string field is rejected by this
		/// table.
		/// </summary>
		public DataTable CreateTableSchemaWithConstraints()
		{
			var table = new DataTable(GetTableName());
			DataColumn deliveryStatusIdColumn = table.Columns.Add("mod_key", typeof(int));
			deliveryStatusIdColumn.AllowDBNull = false;
			DataColumn modTypeColumn = table.Columns.Add("mod_type", typeof(int));
			modTypeColumn.AllowDBNull = false;
			DataColumn modNameColumn = table.Columns.Add("mod_name", typeof(string));
			modNameColumn.AllowDBNull = false;
			DataColumn modIdColumn = table.Columns.Add("mod_id", typeof(string));
			modIdColumn.AllowDBNull = false;
			DataColumn modIdTypeColumn = table.Columns.Add("mod_id_type", typeof(string));
			modIdTypeColumn.AllowDBNull = false;
			DataColumn dtLastChangeColumn = table.Columns.Add("dt_last_change", typeof(DateTime));
			dtLastChangeColumn.AllowDBNull = false;
			DataColumn etlJobKey = table.Columns.Add("etl_job_key", typeof(int));
			etlJobKey.AllowDBNull = false;
			DataColumn productKey = table.Columns.Add("product_key", typeof(int));
			productKey.AllowDBNull = false;
			return table;
		}

		public IDictionary<String, int> GetRegistry()
		{
			return DimensionLookupRegistry.ModDimRegistry;
		}
	}
}
