namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
  using Galtarix.Reporting.ETLAgent.Core.DataAccess;
  using System.Collections.Generic;
  using System.Data;

  /// <summary>
  /// NOTES: Do not edit these files, these scripts should be auto-generated. This is the base
  /// class (or whatever corresponds the the OOP structure). If you would like to change some
  /// of the behaviors of the methods, or if you would like to add a function that is not generated,
  /// only modify the file one inherits from the this file.
  /// </summary>
  internal abstract class FieldColumnDimBase : IDimension
  {
    private string _fieldColumnName;
    private int _etlJobKey;
    
    public FieldColumnDimBase()
    {
      Key = -1;
      IsKeySpecified = false;
      FieldColumnName = "Not set";
      IsFieldColumnNameSpecified = false;
      EtlJobKey = -1;
      IsEtlJobKeySpecified = false;
    }

    private int Key { get; set; }

    public bool IsKeySpecified { get; set; }

    public bool IsFieldColumnNameSpecified { get; set; }

    public string FieldColumnName
    {
      get
      {
        return _fieldColumnName;
      }

      set
      {
        _fieldColumnName = value;
        IsFieldColumnNameSpecified = true;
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

    public void SetKeyValue(int key)
    {
      Key = key;
      IsKeySpecified = true;
    }

    public string GetNameColumnValue()
    {
      return FieldColumnName;
    }

    public void SetNameColumnValue(string s)
    {
      FieldColumnName = s;
    }

    public string GetNameColumnName()
    {
      return "field_column_name";
    }

    public string GetKeyColumnName()
    {
      return "field_column_key";
    }

    public string GetTableName()
    {
      return "field_column_dim";
    }

    public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
    {
      return "insert into field_column_dim (field_column_name, etl_job_key) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
    }

    public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
    {
      var rv = new List<IDataParameter>
      {
        provider.CreateParameter("field_column_name", FieldColumnName),
        provider.CreateParameter("etl_job_key", EtlJobKey)
      };
      
      return rv.ToArray();
    }

    public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
    {
      var rv = new List<IDataParameter>();

      if (IsFieldColumnNameSpecified) 
      {
        rv.Add(provider.CreateParameter("field_column_name", FieldColumnName));
      }

      if (IsEtlJobKeySpecified) 
      {
        rv.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
      }

      if (IsKeySpecified)
      {
        rv.Add(provider.CreateParameter("field_column_key", Key));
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
      if (Key != -1)
      {
        return Key;
      }
      else
      {
        if (DimensionLookupRegistry.FieldColumnDimRegistry.ContainsKey(GetNameColumnValue()))
        {
          return DimensionLookupRegistry.FieldColumnDimRegistry[GetNameColumnValue()];
        }
      }

      return -1;
    }

    public DataRow MapNewDataRow(DataTable table)
    {
      var rv = table.NewRow();
      rv["field_column_key"] = Key;
      rv["field_column_name"] = FieldColumnName;
      rv["etl_job_key"] = EtlJobKey;

      table.Rows.Add(rv);
      return rv;
    }

    public void MapUpdateDataRow(DataRow row)
    {
      if (IsKeySpecified)
      {
        row["field_column_key"] = Key;
      }

      if (IsFieldColumnNameSpecified)
      {
        row["field_column_name"] = FieldColumnName;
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

    public DataTable CreateTableSchema(DataTable rv)
    {
      rv.TableName = GetTableName();

      rv.Columns.Add("field_column_key", typeof(int));
      rv.Columns.Add("field_column_name", typeof(string));
      rv.Columns.Add("etl_job_key", typeof(int));

      return rv;
    }

    public DataTable CreateTableSchemaWithConstraints ()
    {
      var rv = new DataTable(GetTableName());

      var col0 = rv.Columns.Add("field_column_key", typeof(int));
      col0.AllowDBNull = false;

      var col1 = rv.Columns.Add("field_column_name", typeof(string));
      col1.AllowDBNull = false;

      var col2 = rv.Columns.Add("etl_job_key", typeof(int));
      col2.AllowDBNull = false;

      return rv;
    }

    public IDictionary<string, int> GetRegistry ()
    {
      return DimensionLookupRegistry.FieldColumnDimRegistry;
    }
  }
}
