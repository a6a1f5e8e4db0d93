/*
 * Creates ADO.NET command objects for whichever provider DbProperties.Class selects, OleDb or SQL
 * Server, and returns them as the provider-neutral DbCommand. A helper renders a command's text
 * with its parameter values written in. The provider is checked on every call, so objects created
 * before the setting changes keep their old type.
 */
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Linq;

namespace PrilelixDataAccess
{
    public class GenericDbCommand
    {
        //Get New Command

        public static DbCommand GetNewCommand()
        {
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbCommand();
            else
                return new SqlCommand();

        }

        public static DbCommand GetNewCommand(string cmdText)
        {
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbCommand(cmdText);
            else
                return new SqlCommand(cmdText);

        }

        public static DbCommand GetNewCommand(string cmdText, DbConnection connection)
        {
            // The connection must belong to the provider that DbProperties.Class selects. A
            // connection of the other kind fails the cast with InvalidCastException, while null
            // passes through.
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbCommand(cmdText, (OleDbConnection)connection);
            else
                return new SqlCommand(cmdText, (SqlConnection)connection);
        }

        public static DbCommand GetNewCommand(string commandString, DbConnection connection, DbTransaction transaction)
        {
            // The connection and transaction are both cast to the selected provider's types, so
            // both must come from that provider.
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbCommand(commandString, (OleDbConnection)connection, (OleDbTransaction)transaction);
            else
                return new SqlCommand(commandString, (SqlConnection)connection, (SqlTransaction)transaction);

        }

        //Get New Command Collections

        public static DbCommand[] GetNewCommandCollection(int size)
        {
            // The returned array's elements are all null. Its runtime type is the provider's own
            // array type, so storing a command of the other provider in it throws
            // ArrayTypeMismatchException.
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbCommand[size];
            else
                return new SqlCommand[size];
        }

        //Gets the text of the command with it's corresponding parameter values

        public static string GetCommandText(DbCommand command)
        {
            var returnStr = command.CommandText;
            // Longer names are replaced first so that a name which is a prefix of another does not
            // break it. With @p1 and @p10, replacing @p1 first would turn @p10 into @p1's value
            // followed by 0.
            var parameters = command.Parameters.Cast<DbParameter>().OrderByDescending(p => p.ParameterName.Length).ToArray();
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].Value != null)
                {
                    // Every non-null value is wrapped in quotes whatever its type, so 5 becomes
                    // '5'. Replacement is plain substring replacement, so every occurrence of the
                    // name anywhere in the text is substituted.
                    returnStr = returnStr.Replace(parameters[i].ParameterName, "'" + parameters[i].Value.ToString() + "'");
                }
                else
                {
                    returnStr = returnStr.Replace(parameters[i].ParameterName, "NULL");
                }
            }
            return returnStr;
        }

    }
}
