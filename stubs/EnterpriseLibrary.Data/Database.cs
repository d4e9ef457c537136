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

        // As in the block, the command gets its connection only once ExecuteDataSet has opened one.
        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return new MySqlCommand(storedProcedureName) { CommandType = CommandType.StoredProcedure };
        }

        public DataSet ExecuteDataSet(DbCommand command)
        {
            DataSet ds = new DataSet();
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                command.Connection = connection;
                new MySqlDataAdapter((MySqlCommand)command).Fill(ds);
            }
            return ds;
        }
    }
}
