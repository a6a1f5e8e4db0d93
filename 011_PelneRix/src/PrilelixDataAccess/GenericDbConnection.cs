/*
 * Creates connection objects for the provider DbProperties.Class selects, and supplies a default
 * connection string for each provider.
 */
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace PrilelixDataAccess
{
    public class GenericDbConnection
    {

        /// <summary>
        /// This returns a connection with no connection string, which must be set before the
        /// connection is opened.
        /// </summary>
        public static DbConnection GetNewConnection()
        {

            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbConnection();
            else
                return new SqlConnection();
        }

        public static DbConnection GetNewConnection(string ConnectionString)
        {

            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbConnection(ConnectionString);
            else
                return new SqlConnection(ConnectionString);
        }

        public static string GetDefaultConnectionString()
        {
            // Neither default string names a data source or server, so that part must be added
            // before the connection can be opened.
            if (DbProperties.Class == DbClass.OleDb)
                return "Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=False;Jet OLEDB:Database Password=DB_PASSWORD_PLACEHOLDER;";
            else
                return "Persist Security Info=True;User ID=raldavo;Password=DB_PASSWORD_PLACEHOLDER";
        }

    }
}
