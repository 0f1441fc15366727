// Stand-in for Oracle.DataAccess.Client (ODP.NET), which no registry serves. Oracle cannot run
// here, so the members the agent calls hand each command on to PostgreSQL through Npgsql.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// One PostgreSQL session opened from an Oracle connection string. HOST, PORT and SID are read
    /// from the Data Source descriptor; the SID names the PostgreSQL database. A Data Source of the
    /// form host[:port]/database or a bare database name (on localhost) is read too.
    /// </summary>
    public class OracleConnection : DbConnection
    {
        private readonly NpgsqlConnection _connection;
        private string _connectionString;

        public OracleConnection(string connectionString)
        {
            _connectionString = connectionString;
            _connection = new NpgsqlConnection(ToNpgsqlConnectionString(connectionString));
        }

        internal NpgsqlConnection Npgsql => _connection;

        public override string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; _connection.ConnectionString = ToNpgsqlConnectionString(value); }
        }

        public override string Database => _connection.Database;

        public override string DataSource => _connection.DataSource;

        public override string ServerVersion => _connection.ServerVersion;

        public override ConnectionState State => _connection.State;

        public override void Open()
        {
            OracleException.Run(() => { _connection.Open(); return 0; });
        }

        public override void Close()
        {
            _connection.Close();
        }

        public new OracleTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return new OracleTransaction(this, OracleException.Run(() => _connection.BeginTransaction(isolationLevel)));
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return BeginTransaction(isolationLevel);
        }

        public override void ChangeDatabase(string databaseName)
        {
            _connection.ChangeDatabase(databaseName);
        }

        protected override DbCommand CreateDbCommand()
        {
            throw new NotSupportedException("Create an OracleCommand with the connection instead.");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _connection.Dispose();
            }
            base.Dispose(disposing);
        }

        private static string ToNpgsqlConnectionString(string connectionString)
        {
            DbConnectionStringBuilder oracle = new DbConnectionStringBuilder { ConnectionString = connectionString };
            NpgsqlConnectionStringBuilder pg = new NpgsqlConnectionStringBuilder();
            string dataSource = Value(oracle, "Data Source");
            Match descriptor = Regex.Match(dataSource, @"\(HOST=([^)]+)\).*?\(PORT=(\d+)\).*?\((?:SID|SERVICE_NAME)=([^)]+)\)", RegexOptions.IgnoreCase);
            Match easyConnect = Regex.Match(dataSource, @"^(?://)?([^:/]+)(?::(\d+))?/(.+)$");
            if (descriptor.Success)
            {
                pg.Host = descriptor.Groups[1].Value;
                pg.Port = int.Parse(descriptor.Groups[2].Value);
                pg.Database = descriptor.Groups[3].Value;
            }
            else if (easyConnect.Success)
            {
                pg.Host = easyConnect.Groups[1].Value;
                pg.Port = easyConnect.Groups[2].Success ? int.Parse(easyConnect.Groups[2].Value) : 5432;
                pg.Database = easyConnect.Groups[3].Value;
            }
            else
            {
                pg.Host = "localhost";
                pg.Database = dataSource;
            }
            pg.Username = Value(oracle, "User Id");
            pg.Password = Value(oracle, "Password");
            pg.Pooling = !string.Equals(Value(oracle, "Pooling"), "false", StringComparison.OrdinalIgnoreCase);
            return pg.ConnectionString;
        }

        private static string Value(DbConnectionStringBuilder builder, string key)
        {
            object value;
            return builder.TryGetValue(key, out value) ? Convert.ToString(value) : string.Empty;
        }
    }

    /// <summary>A transaction on an OracleConnection, held by the PostgreSQL session.</summary>
    public class OracleTransaction : DbTransaction
    {
        private readonly OracleConnection _connection;
        private readonly NpgsqlTransaction _transaction;

        internal OracleTransaction(OracleConnection connection, NpgsqlTransaction transaction)
        {
            _connection = connection;
            _transaction = transaction;
        }

        protected override DbConnection DbConnection => _connection;

        public override IsolationLevel IsolationLevel => _transaction.IsolationLevel;

        public override void Commit()
        {
            OracleException.Run(() => { _transaction.Commit(); return 0; });
        }

        public override void Rollback()
        {
            OracleException.Run(() => { _transaction.Rollback(); return 0; });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _transaction.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>A database error, raised for every error PostgreSQL or Npgsql reports.</summary>
    public class OracleException : DbException
    {
        public OracleException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        internal static T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (NpgsqlException ex)
            {
                throw new OracleException(ex.Message, ex);
            }
        }
    }
}
