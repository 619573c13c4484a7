// Stand-in for Microsoft Enterprise Library's Data Access Application Block (Microsoft.Practices.EnterpriseLibrary.Data),
// which the NuGet here does not serve: only the members AutoUpdateDataAccess calls, handed on to System.Data.SqlClient.
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public abstract class Database
    {
        /// <summary>
        /// This stub's constructor takes only a connection string, while Enterprise Library's
        /// Database constructor also takes a DbProviderFactory; here every command, parameter and
        /// connection is built directly from SqlClient types.
        /// </summary>
        protected Database(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; private set; }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    public class SqlDatabase : Microsoft.Practices.EnterpriseLibrary.Data.Database
    {
        public SqlDatabase(string connectionString) : base(connectionString)
        {
        }

        public DbCommand GetSqlStringCommand(string query)
        {
            return new SqlCommand(query) { CommandType = CommandType.Text };
        }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return new SqlCommand(storedProcedureName) { CommandType = CommandType.StoredProcedure };
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, value);
        }

        public void AddOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            AddParameter(command, name, dbType, size, ParameterDirection.Output, null);
        }

        public DataSet ExecuteDataSet(DbCommand command)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                command.Connection = connection;
                try
                {
                    DataSet ds = new DataSet();
                    new SqlDataAdapter((SqlCommand)command).Fill(ds);
                    return ds;
                }
                finally
                {
                    command.Connection = null;
                }
            }
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                command.Connection = connection;
                try
                {
                    return command.ExecuteNonQuery();
                }
                finally
                {
                    command.Connection = null;
                }
            }
        }

        public object ExecuteScalar(CommandType commandType, string commandText)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            using (SqlCommand command = new SqlCommand(commandText, connection))
            {
                command.CommandType = commandType;
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        private static void AddParameter(DbCommand command, string name, DbType dbType, int size, ParameterDirection direction, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name.StartsWith("@") ? name : "@" + name;
            parameter.DbType = dbType;
            parameter.Size = size;
            parameter.Direction = direction;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }
    }
}
