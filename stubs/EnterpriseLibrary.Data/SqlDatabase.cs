// Stand-in for Enterprise Library's SqlDatabase: see Database.cs.
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    public class SqlDatabase : Database
    {
        public SqlDatabase(string connectionString) : base(connectionString)
        {
        }

        // MariaDB binds "@Name" to the procedure's parameter Name and takes its type from there,
        // so dbType is not needed.
        public void AddParameter(DbCommand command, string name, SqlDbType dbType, ParameterDirection direction, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            command.Parameters.Add(new MySqlParameter(name, value) { Direction = direction, SourceColumn = sourceColumn, SourceVersion = sourceVersion });
        }
    }
}
