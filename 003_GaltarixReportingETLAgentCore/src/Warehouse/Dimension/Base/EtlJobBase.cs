namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
  using System;
  using Galtarix.Reporting.ETLAgent.Core.DataAccess;
  using System.Collections.Generic;
  using System.Data;

  /// <summary>
  /// NOTES: Do not edit these files, these scripts should be auto-generated. This is the base
  /// class (or whatever corresponds the the OOP structure). If you would like to change some
  /// of the behaviors of the methods, or if you would like to add a function that is not generated,
  /// only modify the file one inherits from the this file.
  /// </summary>
  internal abstract class EtlJobBase : IDimension
  {
    private int _etlStatus;
    private DateTime? _etlStartTime;
    private DateTime? _etlEndTime;
    private string _etlServerName;

    public EtlJobBase()
    {
      Key = -1;
      IsKeySpecified = false;
      EtlStatus = 0;
      IsEtlStatusSpecified = false;
      EtlStartTime = null;
      IsEtlStartTimeSpecified = false;
      EtlEndTime = null;
      IsEtlEndTimeSpecified = false;
      EtlServerName = null;
      IsEtlServerNameSpecified = false;
    }

    private int Key { get; set; }

    public bool IsKeySpecified { get; set; }

    public bool IsEtlStatusSpecified { get; set; }

    public int EtlStatus
    {
      get
      {
        return _etlStatus;
      }

      set
      {
        _etlStatus = value;
        IsEtlStatusSpecified = true;
      }
    }

    public bool IsEtlStartTimeSpecified { get; set; }

    public DateTime? EtlStartTime
    {
      get
      {
        return _etlStartTime;
      }

      set
      {
        _etlStartTime = value;
        IsEtlStartTimeSpecified = true;
      }
    }

    public bool IsEtlEndTimeSpecified { get; set; }

    public DateTime? EtlEndTime
    {
      get
      {
        return _etlEndTime;
      }

      set
      {
        _etlEndTime = value;
        IsEtlEndTimeSpecified = true;
      }
    }

    public bool IsEtlServerNameSpecified { get; set; }

    public string EtlServerName
    {
      get
      {
        return _etlServerName;
      }

      set
      {
        _etlServerName = value;
        IsEtlServerNameSpecified = true;
      }
    }

    public void SetKeyValue(int key)
    {
      Key = key;
      IsKeySpecified = true;
    }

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
      return "etl_job_key";
    }

    public string GetTableName()
    {
      return "etl_job";
    }

    public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
    {
      return "insert into etl_job (etl_status, etl_start_time, etl_end_time, etl_server_name) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
    }

    public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
    {
      var rv = new List<IDataParameter>
      {
        provider.CreateParameter("etl_status", EtlStatus),
        provider.CreateParameter("etl_start_time", EtlStartTime),
        provider.CreateParameter("etl_end_time", EtlEndTime),
        provider.CreateParameter("etl_server_name", EtlServerName)
      };
      
      return rv.ToArray();
    }

    public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
    {
      var rv = new List<IDataParameter>();

      if (IsEtlStatusSpecified) 
      {
        rv.Add(provider.CreateParameter("etl_status", EtlStatus));
      }

      if (IsEtlStartTimeSpecified) 
      {
        rv.Add(provider.CreateParameter("etl_start_time", EtlStartTime));
      }

      if (IsEtlEndTimeSpecified) 
      {
        rv.Add(provider.CreateParameter("etl_end_time", EtlEndTime));
      }

      if (IsEtlServerNameSpecified) 
      {
        rv.Add(provider.CreateParameter("etl_server_name", EtlServerName));
      }

      if (IsKeySpecified)
      {
        rv.Add(provider.CreateParameter("etl_job_key", Key));
      }

      return rv.ToArray();
    }

    public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
    {
      var rv = new System.Text.StringBuilder(string.Format("update {0} set ", GetTableName()));
      var whereClause = string.Format(" where 1 = 2 ");

      foreach (var dbParam in paramList)
      {
        if (dbParam.ParameterName != GetKeyColumnName())
        {
          // Parameter provider.FormatParamPlaceHolder(...) has to be equal to the parameter names created in GetUpdateParameters
          rv.Append(dbParam.ParameterName + " = " + provider.FormatParamPlaceHolder(dbParam.ParameterName) + ",");
        }
        else
        {
          // Parameter provider.FormatParamPlaceHolder(...) has to be equal to the parameter names created in GetUpdateParameters
          whereClause = string.Format(" where {0} = {1} ", dbParam.ParameterName, provider.FormatParamPlaceHolder(dbParam.ParameterName));
        }
      }

      return rv.ToString().Remove((rv.Length - 1)) + whereClause;
    }

    public int GetKey ()
    {
      return Key;
    }

    public DataRow MapNewDataRow(DataTable table)
    {
      var rv = table.NewRow();
      rv["etl_job_key"] = Key;
      rv["etl_status"] = EtlStatus;
      rv["etl_start_time"] = (object)EtlStartTime ?? DBNull.Value;
      rv["etl_end_time"] = (object)EtlEndTime ?? DBNull.Value;
      rv["etl_server_name"] = EtlServerName;

      table.Rows.Add(rv);
      return rv;
    }

    public void MapUpdateDataRow(DataRow row)
    {
      if (IsKeySpecified)
      {
        row["etl_job_key"] = Key;
      }

      if (IsEtlStatusSpecified)
      {
        row["etl_status"] = EtlStatus;
      }

      if (IsEtlStartTimeSpecified)
      {
        row["etl_start_time"] = (object)EtlStartTime ?? DBNull.Value;
      }

      if (IsEtlEndTimeSpecified)
      {
        row["etl_end_time"] = (object)EtlEndTime ?? DBNull.Value;
      }

      if (IsEtlServerNameSpecified)
      {
        row["etl_server_name"] = EtlServerName;
      }
    }

    public DataTable CreateTableSchema()
    {
      var rv = new DataTable(GetTableName());

      return CreateTableSchema(rv);
    }

    public DataTable CreateTableSchema(DataTable rv)
    {
      rv.TableName = GetTableName();

      rv.Columns.Add("etl_job_key", typeof(int));
      rv.Columns.Add("etl_status", typeof(int));
      rv.Columns.Add("etl_start_time", typeof(DateTime));
      rv.Columns.Add("etl_end_time", typeof(DateTime));
      rv.Columns.Add("etl_server_name", typeof(string));

      return rv;
    }

    public DataTable CreateTableSchemaWithConstraints ()
    {
      var rv = new DataTable(GetTableName());

      var col0 = rv.Columns.Add("etl_job_key", typeof(int));
      col0.AllowDBNull = false;

      var col1 = rv.Columns.Add("etl_status", typeof(int));
      col1.AllowDBNull = false;

      var col2 = rv.Columns.Add("etl_start_time", typeof(DateTime));
      col2.AllowDBNull = true;

      var col3 = rv.Columns.Add("etl_end_time", typeof(DateTime));
      col3.AllowDBNull = true;

      var col4 = rv.Columns.Add("etl_server_name", typeof(string));
      col4.AllowDBNull = true;

      return rv;
    }

    public IDictionary<string, int> GetRegistry ()
    {
      throw new NotSupportedException();
    }
  }
}
