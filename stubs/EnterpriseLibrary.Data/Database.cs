// Stand-in for Enterprise Library's Data block: only what WalkInService.DataAccess calls, handed on to
// MySqlConnector and MariaDB, since neither the block nor SQL Server can be had here.
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public abstract class Database
    {
        private readonly string connectionString;

        protected Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        // The command carries its own connection, which the caller closes.
        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return new MySqlCommand(storedProcedureName, new MySqlConnection(connectionString)) { CommandType = CommandType.StoredProcedure };
        }

        public DataSet ExecuteDataSet(DbCommand command)
        {
            DataSet ds = new DataSet();
            new MySqlDataAdapter((MySqlCommand)command).Fill(ds);
            return ds;
        }
    }
}
