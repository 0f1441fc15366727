// Stand-in for Oracle.DataAccess.Client (ODP.NET), which no registry serves: commands, parameters
// and the schema adapter, run on PostgreSQL through Npgsql after OracleDialect has rewritten them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Npgsql;
using NpgsqlTypes;

namespace Oracle.DataAccess.Client
{
    /// <summary>The Oracle parameter types the agent binds.</summary>
    public enum OracleDbType
    {
        Int16,
        Int32,
        NVarchar2,
        Raw,
        TimeStamp,
        Varchar2
    }

    /// <summary>
    /// A SQL statement or stored procedure call. Text is rewritten by OracleDialect; parameters are
    /// bound by name, except for a stored procedure, whose arguments are bound by position.
    /// </summary>
    public class OracleCommand : IDisposable
    {
        private readonly string _commandText;
        private readonly OracleConnection _connection;

        public OracleCommand(string commandText, OracleConnection connection)
        {
            _commandText = commandText;
            _connection = connection;
            this.CommandType = CommandType.Text;
            this.CommandTimeout = 30;
            this.FetchSize = 131072;
            this.Parameters = new OracleParameterCollection();
        }

        public int CommandTimeout { get; set; }

        public CommandType CommandType { get; set; }

        /// <summary>The session's open transaction applies to every command, set here or not.</summary>
        public OracleTransaction Transaction { get; set; }

        public OracleParameterCollection Parameters { get; private set; }

        /// <summary>PostgreSQL streams the rows, so there is no row size to tune the fetch by.</summary>
        public long RowSize => 0;

        public long FetchSize { get; set; }

        public int ExecuteNonQuery()
        {
            return Convert.ToInt32(Run(false));
        }

        public object ExecuteScalar()
        {
            return Run(true);
        }

        /// <summary>
        /// An Oracle session keeps several readers open beside its other commands; a PostgreSQL
        /// session runs one command at a time. So the rows are read at once, and the reader handed
        /// back holds them.
        /// </summary>
        public DbDataReader ExecuteReader()
        {
            return OracleException.Run(() =>
            {
                using (NpgsqlCommand cmd = CreateNpgsqlCommand(out _))
                using (NpgsqlDataReader reader = cmd.ExecuteReader())
                {
                    DataTable rows = new DataTable();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        string name = reader.GetName(i);
                        rows.Columns.Add(rows.Columns.Contains(name) ? name + "_" + i : name, reader.GetFieldType(i));
                    }
                    object[] values = new object[reader.FieldCount];
                    rows.BeginLoadData();
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        rows.LoadDataRow(values, true);
                    }
                    rows.EndLoadData();
                    return rows.CreateDataReader();
                }
            });
        }

        /// <summary>Each run makes and releases its own Npgsql command, so nothing is held here.</summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Runs the command. A rewritten RETURNING hands the new key to its output parameter, a
        /// rewritten row-count block the rows affected, and a procedure its output arguments.
        /// </summary>
        private object Run(bool scalar)
        {
            return OracleException.Run(() =>
            {
                OracleDialect.Statement statement;
                using (NpgsqlCommand cmd = CreateNpgsqlCommand(out statement))
                {
                    if (statement.ReturningInto != null)
                    {
                        object key = cmd.ExecuteScalar();
                        this.Parameters[statement.ReturningInto].Value = key;
                        return scalar ? key : 1;
                    }
                    object result = scalar ? cmd.ExecuteScalar() : cmd.ExecuteNonQuery();
                    if (statement.RowCountInto != null)
                    {
                        this.Parameters[statement.RowCountInto].Value = result;
                    }
                    if (this.CommandType == CommandType.StoredProcedure)
                    {
                        for (int i = 0; i < cmd.Parameters.Count; i++)
                        {
                            this.Parameters[i].Value = cmd.Parameters[i].Value;
                        }
                    }
                    return result;
                }
            });
        }

        internal NpgsqlCommand CreateNpgsqlCommand(out OracleDialect.Statement statement)
        {
            NpgsqlCommand cmd;
            if (this.CommandType == CommandType.StoredProcedure)
            {
                statement = new OracleDialect.Statement(_commandText);
                cmd = new NpgsqlCommand(_commandText, _connection.Npgsql) { CommandType = CommandType.StoredProcedure };
                foreach (OracleParameter param in this.Parameters)
                {
                    // By position: Npgsql would otherwise name each argument.
                    NpgsqlParameter arg = param.ToNpgsql(string.Empty);
                    arg.Direction = param.Direction;
                    cmd.Parameters.Add(arg);
                }
            }
            else
            {
                statement = OracleDialect.Translate(_commandText);
                cmd = new NpgsqlCommand(statement.Sql, _connection.Npgsql);
                foreach (OracleParameter param in this.Parameters)
                {
                    if (param.Direction != ParameterDirection.Output)
                    {
                        cmd.Parameters.Add(param.ToNpgsql(param.ParameterName));
                    }
                }
            }
            cmd.CommandTimeout = this.CommandTimeout;
            return cmd;
        }
    }

    /// <summary>The parameters of one command, in the order they were added.</summary>
    public class OracleParameterCollection : List<OracleParameter>
    {
        public OracleParameter Add(IDataParameter param)
        {
            OracleParameter oracleParam = (OracleParameter)param;
            base.Add(oracleParam);
            return oracleParam;
        }

        public OracleParameter this[string name]
        {
            get { return Find(p => p.ParameterName == name); }
        }
    }

    /// <summary>
    /// A bind value. Its value is converted to the Oracle type before it is sent, as Oracle does:
    /// null and the empty string become NULL, a flag a number, and a time keeps its clock reading
    /// whatever its DateTimeKind.
    /// </summary>
    public class OracleParameter : IDataParameter
    {
        public OracleParameter(string parameterName, OracleDbType oracleDbType)
        {
            this.ParameterName = parameterName;
            this.OracleDbType = oracleDbType;
            this.Direction = ParameterDirection.Input;
        }

        public OracleDbType OracleDbType { get; set; }

        public DbType DbType { get; set; }

        public ParameterDirection Direction { get; set; }

        public bool IsNullable => true;

        public string ParameterName { get; set; }

        public string SourceColumn { get; set; }

        public DataRowVersion SourceVersion { get; set; }

        public object Value { get; set; }

        internal NpgsqlParameter ToNpgsql(string name)
        {
            NpgsqlParameter param = new NpgsqlParameter { ParameterName = name, Value = DBNull.Value };
            object value = this.Value;
            bool isNull = value == null || value == DBNull.Value || (value is string && ((string)value).Length == 0);
            switch (this.OracleDbType)
            {
                case OracleDbType.Int16:
                    param.NpgsqlDbType = NpgsqlDbType.Smallint;
                    if (!isNull) param.Value = Convert.ToInt16(value, CultureInfo.InvariantCulture);
                    break;
                case OracleDbType.Int32:
                    param.NpgsqlDbType = NpgsqlDbType.Integer;
                    if (!isNull) param.Value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    break;
                case OracleDbType.TimeStamp:
                    param.NpgsqlDbType = NpgsqlDbType.Timestamp;
                    if (!isNull) param.Value = DateTime.SpecifyKind(Convert.ToDateTime(value, CultureInfo.InvariantCulture), DateTimeKind.Unspecified);
                    break;
                case OracleDbType.Raw:
                    param.NpgsqlDbType = NpgsqlDbType.Bytea;
                    if (!isNull) param.Value = value;
                    break;
                default:
                    // Untyped text, so PostgreSQL converts it to the column it meets, as Oracle does.
                    param.NpgsqlDbType = NpgsqlDbType.Unknown;
                    if (!isNull) param.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
                    break;
            }
            return param;
        }
    }

    /// <summary>Reads the columns of a query's result into a DataTable.</summary>
    public class OracleDataAdapter
    {
        private readonly OracleCommand _selectCommand;

        public OracleDataAdapter(OracleCommand selectCommand)
        {
            _selectCommand = selectCommand;
        }

        public DataTable FillSchema(DataTable dataTable, SchemaType schemaType)
        {
            return OracleException.Run(() =>
            {
                using (NpgsqlCommand cmd = _selectCommand.CreateNpgsqlCommand(out _))
                using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(cmd))
                {
                    return adapter.FillSchema(dataTable, schemaType);
                }
            });
        }
    }
}
