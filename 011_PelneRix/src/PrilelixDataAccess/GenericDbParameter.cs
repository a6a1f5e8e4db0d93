/*
 * Creates parameters for the provider DbProperties.Class selects, translating a provider-neutral
 * DbType into OleDbType or SqlDbType before calling the provider's constructor. Each public
 * overload mirrors a provider constructor and differs only in how much it sets at creation. The
 * two private mappers hold a fixed table of six types and hand any other type to the provider's
 * own mapping.
 */
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace PrilelixDataAccess
{
    public class GenericDbParameter
    {

        //Returns a new parameter

        public static DbParameter GetNewParameter()
        {
            // The parameter has no name, type or value; these are set through the DbParameter
            // properties before use.
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbParameter();
            else
                return new SqlParameter();
        }

        /// <summary>
        /// No type is given here, so the provider infers the type from Value.
        /// </summary>
        public static DbParameter GetNewParameter(string name, object Value)
        {
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbParameter(name, Value);
            else
                return new SqlParameter(name, Value);
        }

        public static DbParameter GetNewParameter(string name, System.Data.DbType dbType)
        {
            // dbType goes through a mapper first because the provider constructors take their own
            // type enums, not DbType.
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbParameter(name, GetOleDbType(dbType));
            else
                return new SqlParameter(name, GetSqlDbType(dbType));
        }

        public static DbParameter GetNewParameter(string name, System.Data.DbType dbType, int size)
        {
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbParameter(name, GetOleDbType(dbType), size);
            else
                return new SqlParameter(name, GetSqlDbType(dbType), size);
        }

        /// <summary>
        /// srcColumn names the DataTable column that an adapter reads the value from when the
        /// parameter is used in an update command.
        /// </summary>
        public static DbParameter GetNewParameter(string name, System.Data.DbType dbType, int size, string srcColumn)
        {
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbParameter(name, GetOleDbType(dbType), size, srcColumn);
            else
                return new SqlParameter(name, GetSqlDbType(dbType), size, srcColumn);
        }

        /// <summary>
        /// The ten-argument form passes identical values to both providers, including isNullable.
        /// </summary>
        public static DbParameter GetNewParameter(string parameterName, System.Data.DbType dbType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string srcColumn, DataRowVersion srcVersion, object value)
        {
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbParameter(parameterName, GetOleDbType(dbType), size, direction, isNullable, precision, scale, srcColumn, srcVersion, value);
            else
                return new SqlParameter(parameterName, GetSqlDbType(dbType), size, direction, isNullable, precision, scale, srcColumn, srcVersion, value);
        }

        /// <summary>
        /// The three xml schema collection arguments reach only SqlParameter. The OleDbParameter
        /// constructor has no place for them, so under OleDb they are dropped.
        /// </summary>
        public static DbParameter GetNewParameter(string parameterName, System.Data.DbType dbType, int size, ParameterDirection direction, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, bool sourceColumnNullMapping, object value, string xmlSchemaCollectionDatabase, string xmlSchemaCollectionOwningSchema, string xmlSchemaCollectionName)
        {
            if (DbProperties.Class == DbClass.OleDb)
                return new OleDbParameter(parameterName, GetOleDbType(dbType), size, direction, precision, scale, sourceColumn, sourceVersion, sourceColumnNullMapping, value);
            else
                return new SqlParameter(parameterName, GetSqlDbType(dbType), size, direction, precision, scale, sourceColumn, sourceVersion, sourceColumnNullMapping, value, xmlSchemaCollectionDatabase, xmlSchemaCollectionOwningSchema, xmlSchemaCollectionName);
        }

        //Private methods to convert DbType to OleDbType and SqlDbType
        //Need to do because the OleDbType and SqlDbType don't match up with DbType and you cannot get an equivilent for certian types
        //because they are different types.
        //Any other type takes the mapping that the provider's own parameter gives it.

        private static OleDbType GetOleDbType(System.Data.DbType dbType)
        {
            // The explicit cases cover Int32, String, DateTime, Byte, Binary and Double. For
            // OleDb, String maps to VarChar, a non-Unicode type. Any other DbType is set on a
            // throwaway OleDbParameter and the OleDbType it takes is read back, so DbType.Boolean
            // yields OleDbType.Boolean.
            if (dbType == System.Data.DbType.Int32)
                return OleDbType.Integer;
            else if (dbType == System.Data.DbType.String)
                return OleDbType.VarChar;
            else if (dbType == System.Data.DbType.DateTime)
                return OleDbType.Date;
            else if (dbType == System.Data.DbType.Byte)
                return OleDbType.UnsignedTinyInt;
            else if (dbType == System.Data.DbType.Binary)
                return OleDbType.Binary;
            else if (dbType == System.Data.DbType.Double)
                return OleDbType.Double;
            else
                return new OleDbParameter { DbType = dbType }.OleDbType;
        }

        /// <summary>
        /// The same six types are mapped explicitly here, with String going to NVarChar. Any other
        /// DbType is set on a throwaway SqlParameter and the resulting SqlDbType is read back, so
        /// DbType.Boolean yields SqlDbType.Bit. Adding a case here and not in GetOleDbType makes
        /// the two providers map that type by different rules.
        /// </summary>
        private static SqlDbType GetSqlDbType(System.Data.DbType dbType)
        {
            if (dbType == System.Data.DbType.Int32)
                return SqlDbType.Int;
            else if (dbType == System.Data.DbType.String)
                return SqlDbType.NVarChar;
            else if (dbType == System.Data.DbType.DateTime)
                return SqlDbType.DateTime;
            else if (dbType == System.Data.DbType.Byte)
                return SqlDbType.TinyInt;
            else if (dbType == System.Data.DbType.Binary)
                return SqlDbType.VarBinary;
            else if (dbType == System.Data.DbType.Double)
                return SqlDbType.Float;
            else
                return new SqlParameter { DbType = dbType }.SqlDbType;
        }

    }
}
