using CmnGeneral;
using System;
using System.Data;
using System.Linq;

namespace CmnDatabaseExt
{
  public static class SqlTypeTable
  {
    /// <summary>
    /// Looks up the SqlDbType for the given SQL type name.
    /// 
    /// Returns 'null' if the SQL Type name is not known/recognized.
    /// </summary>
    /// <param name="sqlTypeName">SQL Type name</param>
    /// <returns>Corresponding DB Type</returns>
    public static SqlDbType? LookupSqlType(string sqlTypeName)
    {
      var entry = m_Rows
                    .Where(r => ((r.SqlTypeName != null) && r.SqlTypeName.Equals(sqlTypeName, StringComparison.OrdinalIgnoreCase)))
                    .FirstOrDefault();

      if(entry != null)
      {
        return entry.SqlType;
      }

      return null;
    }

    /// <summary>
    /// Looks up the SqlDbType for the given managed type.
    /// 
    /// Returns 'null' if the type is not known/recognized.
    /// </summary>
    /// <param name="managedType">Managed Type</param>
    /// <returns>Corresponding DB Type</returns>
    public static SqlDbType? LookupSqlType(Type managedType)
    {
      Archiveable.IsNullableType(managedType, out var baseType);

      if(baseType.IsEnum)
      {
        baseType = Enum.GetUnderlyingType(baseType);
      }

      var entry = m_Rows
                    .Where(r => (r.ManagedType == baseType))
                    .FirstOrDefault();

      if(entry != null)
      {
        return entry.SqlType;
      }

      return null;
    }

    /// <summary>
    /// Looks up the SQL type name for the given SqlDbType.
    /// 
    /// Throws an exception if the SQL type is not known.
    /// </summary>
    /// <param name="sqlType">SQL Type</param>
    /// <returns>Name of the corresponding DB type</returns>
    public static string LookupName(SqlDbType sqlType)
    {
      var entry = m_Rows
                    .Where(r => (r.SqlType == sqlType))
                    .First();
      
      return entry.SqlTypeName;
    }

    /// <summary>
    /// Looks up the SQL type name for the given managed type.
    /// 
    /// Returns null if the type is unknown.
    /// </summary>
    /// <param name="managedType">Managed Type</param>
    /// <returns>Name of the corresponding DB type</returns>
    public static string LookupName(Type managedType)
    {
      Archiveable.IsNullableType(managedType, out var baseType);

      if(baseType.IsEnum)
      {
        baseType = Enum.GetUnderlyingType(baseType);
      }

      var entry = m_Rows
                    .Where(r => (r.ManagedType == baseType))
                    .FirstOrDefault();

      return entry?.SqlTypeName;
    }

    /// <summary>
    /// Looks up the managed type for the given SQL type.
    /// 
    /// Throws an exception if the type is unknown.
    /// </summary>
    /// <param name="sqlType">SQL Type</param>
    /// <returns>Corresponding managed type</returns>
    public static Type LookupManagedType(SqlDbType sqlType)
    {
      var entry = m_Rows
                    .Where(r => (r.SqlType == sqlType))
                    .First();

      return entry.ManagedType;
    }

    /// <summary>
    /// Looks up the managed type for the given SQL type name.
    /// 
    /// Returns null if the type is unknown.
    /// </summary>
    /// <param name="sqlTypeName">SQL Type name</param>
    /// <returns>Corresponding managed type</returns>
    public static Type LookupManagedType(string sqlTypeName)
    {
      var entry = m_Rows
                    .Where(r => ((r.SqlTypeName != null) && r.SqlTypeName.Equals(sqlTypeName, StringComparison.OrdinalIgnoreCase)))
                    .FirstOrDefault();

      return entry?.ManagedType;
    }

    /// <summary>
    /// Represents a SQL type table record.
    /// </summary>
    public class Entry
    {
      /// <summary>
      /// The database type.
      /// </summary>
      public SqlDbType SqlType { get; protected set; }

      /// <summary>
      /// The database type name. May be NULL to denote an inferred type.
      /// </summary>
      public string SqlTypeName { get; protected set; }

      /// <summary>
      /// The managed type that corresponds best with the database type.
      /// </summary>
      public Type ManagedType { get; protected set; }

      public Entry(SqlDbType sqlType, string sqlTypeName, Type managedType)
      {
        SqlType = sqlType;
        SqlTypeName = sqlTypeName;
        ManagedType = managedType;
      }
    }

    /// <summary>
    /// Rows right now only contain the primitive types.
    /// </summary>
    public static Entry[] Rows { get => m_Rows; }

    private static Entry[] m_Rows = new Entry[] {
      new Entry(SqlDbType.Bit,              "BIT",                   typeof(bool)),                // Gets the typed boolean value. 
      new Entry(SqlDbType.TinyInt,          "TINYINT",               typeof(byte)),                // Gets the typed single-byte unsigned integer value. 
      new Entry(SqlDbType.SmallInt,         "SMALLINT",              typeof(short)),               // Gets the typed 2-byte signed integer value. 
      new Entry(SqlDbType.Int,              "INT",                   typeof(int)),                 // Gets the typed 4-byte signed integer value. 
      new Entry(SqlDbType.BigInt,           "BIGINT",                typeof(long)),                // Gets the typed 8-byte signed integer value. 
      new Entry(SqlDbType.Float,            "FLOAT",                 typeof(double)),              // Gets the typed double-precision floating point value. 
      new Entry(SqlDbType.Real,             "REAL",                  typeof(float)),               // Gets the typed single-precision floating point value. 
      new Entry(SqlDbType.UniqueIdentifier, "UNIQUEIDENTIFIER",      typeof(Guid)),                // Gets the typed globally unique identifier (GUID). 
      new Entry(SqlDbType.DateTimeOffset,   "DATETIMEOFFSET",        typeof(DateTimeOffset)),      // Date, time and timezone offset.
      new Entry(SqlDbType.Variant,          "SQL_VARIANT",           typeof(object)),              // Gets the typed Object value. 
      new Entry(SqlDbType.Time,             "TIME",                  typeof(TimeSpan)),            // Gets the typed TimeSpan value.
      new Entry(SqlDbType.NVarChar,         "NVARCHAR",              typeof(string)),              // Gets the typed unicode string value, nvarchar. 
      new Entry(SqlDbType.NChar,            "NCHAR",                 typeof(string)),              // Gets the typed unicode string value, nchar. 
      new Entry(SqlDbType.NText,            "NTEXT",                 typeof(string)),              // Gets the typed unicode string value, ntext. 
      new Entry(SqlDbType.VarChar,          "VARCHAR",               typeof(string)),              // Gets the typed variable-length, non-unicode string value. 
      new Entry(SqlDbType.Char,             "CHAR",                  typeof(string)),              // Gets the typed fixed-length, non-unicode string value. 
      new Entry(SqlDbType.Text,             "TEXT",                  typeof(string)),              // Gets the typed variable-length, non-unicode string value. 
      new Entry(SqlDbType.Xml,              "XML",                   typeof(string)),              // An XML value. Obtain the XmlReader to parse the value with. 
      new Entry(SqlDbType.NVarChar,         null,                    typeof(DbExtensions.DbLargeString)),
      new Entry(SqlDbType.VarBinary,        "VARBINARY",             typeof(byte[])),              // Gets the typed variable-length binary value. 
      new Entry(SqlDbType.Binary,           "BINARY",                typeof(byte[])),              // Gets the typed fixed-length binary value. 
      new Entry(SqlDbType.Image,            "IMAGE",                 typeof(byte[])),              // Gets the typed variable-length binary value. old type, replaced by VarBinary.
      new Entry(SqlDbType.Timestamp,        "ROWVERSION",            typeof(byte[])),              // 8-byte unique value, similar to GUIDs, often used to detect record versioning. 
      new Entry(SqlDbType.VarBinary,        null,                    typeof(DbExtensions.DbLargeBinary)),
      new Entry(SqlDbType.DateTime2,        "DATETIME2",             typeof(DateTime)),            // Gets the typed DateTime value. Successor of DateTime. 
      new Entry(SqlDbType.DateTime,         "DATETIME",              typeof(DateTime)),            // Gets the typed DateTime value. 
      new Entry(SqlDbType.SmallDateTime,    "SMALLDATETIME",         typeof(DateTime)),            // Gets the typed SmallDateTime value. 
      new Entry(SqlDbType.Date,             "DATE",                  typeof(DateTime)),            // Gets the typed DateTime value. No time, no timezone, typically used for birthdays. 
      new Entry(SqlDbType.Decimal,          "DECIMAL",               typeof(decimal)),             // Gets the typed decimal value. 
      new Entry(SqlDbType.Money,            "MONEY",                 typeof(decimal)),             // Gets the typed 8-byte currency value. 
      new Entry(SqlDbType.SmallMoney,       "SMALLMONEY",            typeof(decimal)),             // Gets the typed 4-byte currency value. 
      new Entry(SqlDbType.Structured,       "TABLE",                 typeof(DataTable)),                 
      new Entry(SqlDbType.Udt,              null,                    null),
    };
  }
}
