/*
 * Holds one reject_note_dim row, which is a reject note text tied to an ETL job key, and renders
 * it as SQL statements, parameters and DataTable rows. Setters flag each assigned field, so
 * updates write only assigned columns while inserts send every non-key field. The private Key, set
 * through SetKeyValue, becomes reject_note_key in rows and the where clause of updates. Without
 * it, GetKey resolves the key from the note text through a registry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
	internal abstract class RejectNoteDimBase : IDimension
	{
        #region Attributes, accessors

		private string _rejectNote;
		private int _etlJobKey;

        /// <summary>
        /// Stays -1 until SetKeyValue runs, and GetKey treats -1 as an unknown key.
        /// </summary>
        private int Key { get; set; }

		public bool IsKeySpecified { get; set; }

		public bool IsRejectNoteSpecified { get; set; }

		public string RejectNote
		{
			get
			{
                return _rejectNote;
			}
			set
			{					
				_rejectNote  = value;
				IsRejectNoteSpecified = true;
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
				_etlJobKey  = value;
				IsEtlJobKeySpecified = true;
			}
		}

		#endregion

		public RejectNoteDimBase()
		{
            // Assigning through the setters raises the Specified flags, so each flag is cleared
            // right after. The defaults then stay out of updates and out of MapUpdateDataRow.
            Key = -1;
			IsKeySpecified = false;
            RejectNote = "Not set";
            IsRejectNoteSpecified = false;
            EtlJobKey = -1;
			IsEtlJobKeySpecified = false;
		}

        public void SetKeyValue(int key)
        {
            Key = key;
            IsKeySpecified = true;
        }
        
        #region IDimension Members
		
        public string GetNameColumnValue()
        {
            return RejectNote;
        }
        public void SetNameColumnValue(string s)
        {
            RejectNote = s;
        }
        public string GetNameColumnName()
        {
            return "reject_note";
        }
        
        public string GetKeyColumnName()
		{
			return "reject_note_key";
		}

        public string GetTableName()
		{
			return "reject_note_dim";
		}
        
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
		{
            // reject_note_key is not in the insert column list. paramList must therefore hold just
            // the note and the job key, in that order, as GetInsertParameters returns them.
            return "insert into " + GetTableName() + " (reject_note, etl_job_key) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
		}	
		
		public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
		{
		    // Both fields are sent whether assigned or not, so an untouched instance inserts "Not
		    // set" and -1.
		    var rv = new List<IDataParameter>
		        {
		            provider.CreateParameter("reject_note", RejectNote),
		            provider.CreateParameter("etl_job_key", EtlJobKey)
		        };
		    return rv.ToArray();
		}

		public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
		{
		    var rv = new List<IDataParameter>();
			
			if (IsRejectNoteSpecified)
			{
			    rv.Add(provider.CreateParameter("reject_note", RejectNote));
			}
			
			if (IsEtlJobKeySpecified)
			{
			    rv.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
			}
			
			// The key parameter is added only after SetKeyValue. Without it, GetUpdateString keeps
			// its where 1 = 2 and the update changes nothing.
			if (IsKeySpecified)
			{
			    rv.Add(provider.CreateParameter("reject_note_key", Key));
			}

			return rv.ToArray();
        }
		
		
		public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
		{
            var sb = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            string where = string.Format(" where 1 = 2 ");
            foreach (IDataParameter param in paramList)
            {
                // The key is recognised by name, not by position, so it may sit anywhere in
                // paramList.
                if (param.ParameterName != GetKeyColumnName())
                {
                    sb.Append(param.ParameterName + " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }
                else
                {
                    where = string.Format(" where {0} = {1} ", param.ParameterName, provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }
            // Remove drops the trailing comma of the last assignment. Example: reject_note and
            // reject_note_key give "update reject_note_dim set reject_note = {p1} where
            // reject_note_key = {p2} ".
            string rv = sb.ToString().Remove(sb.Length - 1) + where;
		    return rv;
		}

        public int GetKey()
        {
            // Uses an explicit Key first, then the registry entry for RejectNote, and otherwise
            // returns -1. Example: with Key at -1 and the registry mapping the note to 12, it
            // returns 12.
            return Key != -1 ? Key : DimensionLookupRegistry.RejectNoteDimRegistry.ContainsKey(GetNameColumnValue()) ? DimensionLookupRegistry.RejectNoteDimRegistry[GetNameColumnValue()] : -1;
        }

		public DataRow MapNewDataRow(DataTable table)
		{
            var dr = table.NewRow();
			// Writes every field, including unassigned defaults such as -1 for the key and the job
			// key. The table needs the columns from CreateTableSchema.
			dr["reject_note_key"]  = Key;
			dr["reject_note"]  = RejectNote;
			dr["etl_job_key"]  = EtlJobKey;
            table.Rows.Add(dr);
			return dr;
		}

        public void MapUpdateDataRow(DataRow row)
        {
			// Only fields assigned since construction, or the key set by SetKeyValue, replace the
			// row's values.
			if (IsKeySpecified)
			{
                row["reject_note_key"] = Key;
			}

			if (IsRejectNoteSpecified)
			{
                row["reject_note"] = RejectNote;
			}

			if (IsEtlJobKeySpecified)
			{
                row["etl_job_key"] = EtlJobKey;
			}
        }

        public DataTable CreateTableSchema()
        {
            var rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }
        
        /// <summary>
        /// Renames the passed table and appends the three columns. Reusing a table that already has
        /// any of them throws on the duplicate name.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();
            rv.Columns.Add("reject_note_key", typeof (Int32));
            rv.Columns.Add("reject_note", typeof (String));
            rv.Columns.Add("etl_job_key", typeof (Int32));
			
            return rv;
        }
		
		/// <summary>
		/// Builds the same columns as CreateTableSchema, but none of them accepts DBNull in the
		/// DataTable.
		/// </summary>
		public DataTable CreateTableSchemaWithConstraints()
		{
            var rv = new DataTable(GetTableName());

            DataColumn dimensionKey = rv.Columns.Add("reject_note_key", typeof(Int32));
			dimensionKey.AllowDBNull = false;
            DataColumn rejectNote = rv.Columns.Add("reject_note", typeof(String));
            rejectNote.AllowDBNull = false;
            DataColumn etlJobKey = rv.Columns.Add("etl_job_key", typeof(Int32));
            etlJobKey.AllowDBNull = false;           

            return rv;
		}
		#endregion

        public IDictionary<string, int> GetRegistry()
        {
            // Returns the same registry that GetKey reads from.
            return DimensionLookupRegistry.RejectNoteDimRegistry;
        }
	}
}
