using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace WalkInService
{
    public class DataAccess
    {
        SqlDatabase sqlDatabase = null;

        public DataSet GetDataSet(string storeProcedureName, ref DbCommand dbCommand, params object[] nameTypeValue)
        {
            DataSet ds;
            // The using disposes the command, and with it the ref variable the caller holds, once
            // the data set has been filled.
            using (dbCommand = GetStoreProcCommand(storeProcedureName, nameTypeValue))
            {
                try
                {
                    ds = sqlDatabase.ExecuteDataSet(dbCommand);
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // The finally block closes the connection only if one was attached and is still
                    // open, so an error does not leave it open and a failed open keeps its own error.
                    if (dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open)
                    {
                        dbCommand.Connection.Close();
                        dbCommand.Connection.Dispose();
                    }
                }
            }
            return ds;
        }
        private DbCommand GetStoreProcCommand(string storedProcedureName, object[] nameTypeValue)
        {
            sqlDatabase = new SqlDatabase(GetConnectionString());
            DbCommand dbCommand = sqlDatabase.GetStoredProcCommand(storedProcedureName);
            // Zero means no time limit, so a stalled procedure blocks the job indefinitely.
            dbCommand.CommandTimeout = 0;
            BuildSqlParameterArray(sqlDatabase, ref dbCommand, nameTypeValue);
            return dbCommand;
        }
        private void BuildSqlParameterArray(SqlDatabase sqlDatabase, ref DbCommand dbCommand, params object[] nameTypeValue)
        {
            // Parameters come in groups of four: name, SqlDbType, value, direction. Trailing items
            // short of a full group are ignored; for example, 10 items give 2 parameters.
            int nc = nameTypeValue.Length / 4;
            int j = 0;
            for (int i = 0; i < nc; i++)
            {
                // The value sits at offset 2 and the direction at offset 3, the reverse of the
                // order AddParameter takes them in.
                sqlDatabase.AddParameter(dbCommand, (string)nameTypeValue[j], (SqlDbType)nameTypeValue[j + 1], (ParameterDirection)nameTypeValue[j + 3], string.Empty, DataRowVersion.Default, nameTypeValue[j + 2]);
                j = j + 4;
            }
        }
        private string GetConnectionString()
        {
            // To avoid storing the connection string in your code, 
            // you can retrieve it from a configuration file. 
            return ConfigurationManager.ConnectionStrings["godrejcpmsConnectionString"].ConnectionString;
        }
    }
}
