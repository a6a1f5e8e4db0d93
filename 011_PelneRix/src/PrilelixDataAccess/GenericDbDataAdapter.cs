/*
 * Creates data adapters for the provider DbProperties.Class selects and returns them as
 * DbDataAdapter, so callers can fill and update DataSets without naming a provider.
 */
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace PrilelixDataAccess
{
    public class GenericDbDataAdapter
    {
        public static DbDataAdapter GetNewAdapter()
        {
            
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbDataAdapter();
            else
                return new SqlDataAdapter();
        }
        public static DbDataAdapter GetNewAdapter(DbCommand selectCommand)
        {
            // The select command must come from the same provider, for example from
            // GenericDbCommand.GetNewCommand under the same setting. Otherwise the cast throws
            // InvalidCastException.
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbDataAdapter((OleDbCommand)selectCommand);
            else
                return new SqlDataAdapter((SqlCommand)selectCommand);
        }
        /// <summary>
        /// The connection is cast to the selected provider's type, so it must match the current
        /// DbProperties.Class.
        /// </summary>
        public static DbDataAdapter GetNewAdapter(string selectCommandText, DbConnection selectConnection)
        {
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbDataAdapter(selectCommandText, (OleDbConnection)selectConnection);
            else
                return new SqlDataAdapter(selectCommandText, (SqlConnection)selectConnection);
        }
        /// <summary>
        /// Given only a connection string, the adapter builds its own connection from that string.
        /// </summary>
        public static DbDataAdapter GetNewAdapter(string selectCommandText, string selectConnectionString)
        {
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbDataAdapter(selectCommandText, selectConnectionString);
            else
                return new SqlDataAdapter(selectCommandText, selectConnectionString);
        }

    }
}
