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
  internal abstract class EtlJobDetailsBase : IDimension
  {
    private int _etlJobKey;
    private string _etlTaskName;
    private int _taskStatus;
    private DateTime? _taskStartTime;
    private DateTime? _taskEndTime;

    public EtlJobDetailsBase()
    {
      Key = -1;
      IsKeySpecified = false;
      EtlJobKey = -1;
      IsEtlJobKeySpecified = false;
      EtlTaskName = "Not set";
      IsEtlTaskNameSpecified = false;
      TaskStatus = 0;
      IsTaskStatusSpecified = false;
      TaskStartTime = null;
      IsTaskStartTimeSpecified = false;
      TaskEndTime = null;
      IsTaskEndTimeSpecified = false;
    }

    private int Key { get; set; }

    public bool IsKeySpecified { get; set; }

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

    public bool IsEtlTaskNameSpecified { get; set; }

    public string EtlTaskName
    {
      get
      {
        return _etlTaskName;
      }

      set
      {
        _etlTaskName = value;
        IsEtlTaskNameSpecified = true;
      }
    }

    public bool IsTaskStatusSpecified { get; set; }

    public int TaskStatus
    {
      get
      {
        return _taskStatus;
      }

      set
      {
        _taskStatus = value;
        IsTaskStatusSpecified = true;
      }
    }

    public bool IsTaskStartTimeSpecified { get; set; }

    public DateTime? TaskStartTime
    {
      get
      {
        return _taskStartTime;
      }

      set
      {
        _taskStartTime = value;
        IsTaskStartTimeSpecified = true;
      }
    }

    public bool IsTaskEndTimeSpecified { get; set; }

    public DateTime? TaskEndTime
    {
      get
      {
        return _taskEndTime;
      }

      set
      {
        _taskEndTime = value;
        IsTaskEndTimeSpecified = true;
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
      return "etl_job_details_key";
    }

    public string GetTableName()
    {
      return "etl_job_details";
    }

    public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
    {
      return "insert into etl_job_details (etl_job_key, etl_task_name, task_status, task_start_time, task_end_time) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
    }

    public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
    {
      var rv = new List<IDataParameter>
      {
        provider.CreateParameter("etl_job_key", EtlJobKey),
        provider.CreateParameter("etl_task_name", EtlTaskName),
        provider.CreateParameter("task_status", TaskStatus),
        provider.CreateParameter("task_start_time", TaskStartTime),
        provider.CreateParameter("task_end_time", TaskEndTime)
      };
      
      return rv.ToArray();
    }

    public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
    {
      var rv = new List<IDataParameter>();

      if (IsEtlJobKeySpecified) 
      {
        rv.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
      }

      if (IsEtlTaskNameSpecified) 
      {
        rv.Add(provider.CreateParameter("etl_task_name", EtlTaskName));
      }

      if (IsTaskStatusSpecified) 
      {
        rv.Add(provider.CreateParameter("task_status", TaskStatus));
      }

      if (IsTaskStartTimeSpecified) 
      {
        rv.Add(provider.CreateParameter("task_start_time", TaskStartTime));
      }

      if (IsTaskEndTimeSpecified) 
      {
        rv.Add(provider.CreateParameter("task_end_time", TaskEndTime));
      }

      if (IsKeySpecified)
      {
        rv.Add(provider.CreateParameter("etl_job_details_key", Key));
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
      rv["etl_job_details_key"] = Key;
      rv["etl_job_key"] = EtlJobKey;
      rv["etl_task_name"] = EtlTaskName;
      rv["task_status"] = TaskStatus;
      rv["task_start_time"] = (object)TaskStartTime ?? DBNull.Value;
      rv["task_end_time"] = (object)TaskEndTime ?? DBNull.Value;

      table.Rows.Add(rv);
      return rv;
    }

    public void MapUpdateDataRow(DataRow row)
    {
      if (IsKeySpecified)
      {
        row["etl_job_details_key"] = Key;
      }

      if (IsEtlJobKeySpecified)
      {
        row["etl_job_key"] = EtlJobKey;
      }

      if (IsEtlTaskNameSpecified)
      {
        row["etl_task_name"] = EtlTaskName;
      }

      if (IsTaskStatusSpecified)
      {
        row["task_status"] = TaskStatus;
      }

      if (IsTaskStartTimeSpecified)
      {
        row["task_start_time"] = (object)TaskStartTime ?? DBNull.Value;
      }

      if (IsTaskEndTimeSpecified)
      {
        row["task_end_time"] = (object)TaskEndTime ?? DBNull.Value;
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

      rv.Columns.Add("etl_job_details_key", typeof(int));
      rv.Columns.Add("etl_job_key", typeof(int));
      rv.Columns.Add("etl_task_name", typeof(string));
      rv.Columns.Add("task_status", typeof(int));
      rv.Columns.Add("task_start_time", typeof(DateTime));
      rv.Columns.Add("task_end_time", typeof(DateTime));

      return rv;
    }

    public DataTable CreateTableSchemaWithConstraints ()
    {
      var rv = new DataTable(GetTableName());

      var col0 = rv.Columns.Add("etl_job_details_key", typeof(int));
      col0.AllowDBNull = false;

      var col1 = rv.Columns.Add("etl_job_key", typeof(int));
      col1.AllowDBNull = false;

      var col2 = rv.Columns.Add("etl_task_name", typeof(string));
      col2.AllowDBNull = false;

      var col3 = rv.Columns.Add("task_status", typeof(int));
      col3.AllowDBNull = false;

      var col4 = rv.Columns.Add("task_start_time", typeof(DateTime));
      col4.AllowDBNull = true;

      var col5 = rv.Columns.Add("task_end_time", typeof(DateTime));
      col5.AllowDBNull = true;

      return rv;
    }

    public IDictionary<string, int> GetRegistry ()
    {
      throw new NotSupportedException();
    }
  }
}
