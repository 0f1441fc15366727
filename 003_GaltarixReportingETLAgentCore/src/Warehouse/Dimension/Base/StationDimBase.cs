/*
 * Holds one station_dim row and renders it as SQL statements, parameters and DataTable rows. The
 * row is a station with its site id, its site name, a combined name-and-site text, a last-change
 * date and an ETL job key. Every field setter raises its own Specified flag. Inserts send all six
 * data fields, while GetUpdateParameters and MapUpdateDataRow carry only the flagged ones.
 * StationNameSiteId serves as the name column, so GetKey resolves an unset key by that text in a
 * registry. Update SQL is built in two steps: call GetUpdateParameters first, then GetUpdateString
 * over the same array.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
	internal abstract class StationDimBase : IDimension
	{
        #region Attributes, accessors

		private string _stationName;
		private int _siteId;
		/// <summary>
		/// Backing field for the name column. GetKey and the registry look the station up by this
		/// text rather than by StationName.
		/// </summary>
		private string _stationNameSiteId;
		private string _siteName;
		private DateTime _dtLastChange;
		private int _etlJobKey;

        /// <summary>
        /// Stays -1 until SetKeyValue runs. It feeds station_key in new and updated rows and in the
        /// update where clause.
        /// </summary>
        private int Key { get; set; }

		public bool IsKeySpecified { get; set; }

		public bool IsStationNameSpecified { get; set; }

		public string StationName
		{
			get
			{
                return _stationName;
			}
			set
			{					
				_stationName  = value;
				IsStationNameSpecified = true;
			}
		}

		public bool IsSiteIdSpecified { get; set; }

		public int SiteId
		{
			get
			{
                return _siteId;
			}
			set
			{					
				_siteId  = value;
				IsSiteIdSpecified = true;
			}
		}

		public bool IsStationNameSiteIdSpecified { get; set; }

		public string StationNameSiteId
		{
			get
			{
                return _stationNameSiteId;
			}
			set
			{					
				_stationNameSiteId  = value;
				IsStationNameSiteIdSpecified = true;
			}
		}

		public bool IsSiteNameSpecified { get; set; }

		public string SiteName
		{
			get
			{
                return _siteName;
			}
			set
			{					
				_siteName  = value;
				IsSiteNameSpecified = true;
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
				_dtLastChange  = value;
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
				_etlJobKey  = value;
				IsEtlJobKeySpecified = true;
			}
		}

		#endregion

		public StationDimBase()
		{
            // Each setter call flags its field, so the flag is cleared right after. The defaults
            // ("Not set", 0 for SiteId, -1 and the fixed date) are therefore written by inserts
            // and new rows but never by updates.
            Key = -1;
			IsKeySpecified = false;
            StationName = "Not set";
            IsStationNameSpecified = false;
            SiteId = 0; 
			IsSiteIdSpecified = false;
            StationNameSiteId = "Not set";
            IsStationNameSiteIdSpecified = false;
            SiteName = "Not set";
            IsSiteNameSpecified = false;
            DtLastChange = new DateTime(1753, 1, 1); 
			IsDtLastChangeSpecified = false;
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
            return StationNameSiteId;
        }
        public void SetNameColumnValue(string s)
        {
            StationNameSiteId = s;
        }
        public string GetNameColumnName()
        {
            return "station_name_site_id";
        }
        

        public string GetKeyColumnName()
		{
			return "station_key";
		}

        public string GetTableName()
		{
			return "station_dim";
		}

        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
		{
            // Lists six columns and leaves out station_key. paramList must follow this order,
            // which GetInsertParameters does.
            return "insert into " + GetTableName() + " (station_name, site_id, station_name_site_id, site_name, dt_last_change, etl_job_key) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
		}	
		
		public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
		{
		    // Parameters are listed in the same order as the insert column list, since the values
		    // clause matches them by position.
		    var rv = new List<IDataParameter>
		        {
		            provider.CreateParameter("station_name", StationName),
		            provider.CreateParameter("site_id", SiteId),
		            provider.CreateParameter("station_name_site_id", StationNameSiteId),
		            provider.CreateParameter("site_name", SiteName),
		            provider.CreateParameter("dt_last_change", DtLastChange),
		            provider.CreateParameter("etl_job_key", EtlJobKey)
		        };
		    return rv.ToArray();
		}

		public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
		{
		    var rv = new List<IDataParameter>();
			
			if (IsStationNameSpecified)
			{
			    rv.Add(provider.CreateParameter("station_name", StationName));
			}
			
			if (IsSiteIdSpecified)
			{
			    rv.Add(provider.CreateParameter("site_id", SiteId));
			}
			
			if (IsStationNameSiteIdSpecified)
			{
			    rv.Add(provider.CreateParameter("station_name_site_id", StationNameSiteId));
			}
			
			if (IsSiteNameSpecified)
			{
			    rv.Add(provider.CreateParameter("site_name", SiteName));
			}
			
			if (IsDtLastChangeSpecified)
			{
			    rv.Add(provider.CreateParameter("dt_last_change", DtLastChange));
			}
			
			if (IsEtlJobKeySpecified)
			{
			    rv.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
			}
			
			// station_key is appended last, and only after SetKeyValue. GetUpdateString turns it
			// into the where clause; without it the update matches no row.
			if (IsKeySpecified)
			{
			    rv.Add(provider.CreateParameter("station_key", Key));
			}

			return rv.ToArray();
        }
		
		
		public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
		{
            var sb = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // This default condition never holds. It is kept when paramList contains no
            // station_key.
            string where = string.Format(" where 1 = 2 ");
            foreach (IDataParameter param in paramList)
            {
                // The key is detected by name, so the order of paramList does not affect the where
                // clause.
                if (param.ParameterName != GetKeyColumnName())
                {
                    sb.Append(param.ParameterName + " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }
                else
                {
                    where = string.Format(" where {0} = {1} ", param.ParameterName, provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }
            // Example: site_name, dt_last_change and station_key give "update station_dim set
            // site_name = {p1},dt_last_change = {p2} where station_key = {p3} ". Remove strips the
            // final comma.
            string rv = sb.ToString().Remove(sb.Length - 1) + where;
		    return rv;
		}

        public int GetKey()
        {
            // Uses an explicit Key first, then the registry entry for StationNameSiteId, and
            // otherwise returns -1. Example: with Key at -1 and the registry mapping the current
            // combined text to 3, it returns 3.
            return Key != -1 ? Key : DimensionLookupRegistry.StationDimRegistry.ContainsKey(GetNameColumnValue()) ? DimensionLookupRegistry.StationDimRegistry[GetNameColumnValue()] : -1;
        }

		public DataRow MapNewDataRow(DataTable table)
		{
            // Fills all seven columns from the current values, flagged or not, and adds the row to
            // the table before returning it. The table must have the columns from
            // CreateTableSchema.
            var dr = table.NewRow();
			dr["station_key"]  = Key;
			dr["station_name"]  = StationName;
			dr["site_id"]  = SiteId;
			dr["station_name_site_id"]  = StationNameSiteId;
			dr["site_name"]  = SiteName;
			dr["dt_last_change"]  = DtLastChange;
			dr["etl_job_key"]  = EtlJobKey;
            table.Rows.Add(dr);
			return dr;
		}

        public void MapUpdateDataRow(DataRow row)
        {
			// Overwrites only the fields assigned since construction, or the key set by
			// SetKeyValue, and leaves the other row values intact.
			if (IsKeySpecified)
			{
                row["station_key"] = Key;
			}

			if (IsStationNameSpecified)
			{
                row["station_name"] = StationName;
			}

			if (IsSiteIdSpecified)
			{
                row["site_id"] = SiteId;
			}

			if (IsStationNameSiteIdSpecified)
			{
                row["station_name_site_id"] = StationNameSiteId;
			}

			if (IsSiteNameSpecified)
			{
                row["site_name"] = SiteName;
			}

			if (IsDtLastChangeSpecified)
			{
                row["dt_last_change"] = DtLastChange;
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
        /// Renames the given table and appends the seven columns. A table that already has any of
        /// these names throws on Add.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();
            rv.Columns.Add("station_key", typeof (Int32));
            rv.Columns.Add("station_name", typeof (String));
            rv.Columns.Add("site_id", typeof (Int32));
            rv.Columns.Add("station_name_site_id", typeof (String));
            rv.Columns.Add("site_name", typeof (String));
            rv.Columns.Add("dt_last_change", typeof (DateTime));
            rv.Columns.Add("etl_job_key", typeof (Int32));
			
            return rv;
        }
		
		/// <summary>
		/// Builds the same seven columns with DBNull rejected in each, so every field must carry a
		/// value before a row is added.
		/// </summary>
		public DataTable CreateTableSchemaWithConstraints()
		{
            var rv = new DataTable(GetTableName());

            DataColumn dimensionKey = rv.Columns.Add("station_key", typeof(Int32));
			dimensionKey.AllowDBNull = false;
            DataColumn stationName = rv.Columns.Add("station_name", typeof(String));
            stationName.AllowDBNull = false;
            DataColumn siteId = rv.Columns.Add("site_id", typeof(Int32));
            siteId.AllowDBNull = false;
            DataColumn stationNameSiteId = rv.Columns.Add("station_name_site_id", typeof(String));
            stationNameSiteId.AllowDBNull = false;
            DataColumn siteName = rv.Columns.Add("site_name", typeof(String));
            siteName.AllowDBNull = false;
            DataColumn dtLastChange = rv.Columns.Add("dt_last_change", typeof(DateTime));
            dtLastChange.AllowDBNull = false;
            DataColumn etlJobKey = rv.Columns.Add("etl_job_key", typeof(Int32));
            etlJobKey.AllowDBNull = false;           

            return rv;
		}
		#endregion

        public IDictionary<string, int> GetRegistry()
        {
            // Returns the registry that GetKey reads from.
            return DimensionLookupRegistry.StationDimRegistry;
        }
	}
}
