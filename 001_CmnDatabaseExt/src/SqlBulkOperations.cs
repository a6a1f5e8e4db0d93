/*
 * Produces and runs SQL Server bulk loads for entity types. CreateEntityFormat turns an entity
 * type's properties into an EntityFormat. GetTableColumns reads the target table's columns.
 * WriteSqlBulkFormatXml matches the two and writes an XML format file. BulkImport then runs BULK
 * INSERT with that format file and a data file whose fields appear in the same order as Props. The
 * constraint and trigger helpers can be called around the import, for example disable, import,
 * enable, then ValidateConstraints to check the loaded rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using CmnGeneral;
using static CmnDatabaseExt.DbExtensions;

namespace CmnDatabaseExt {

  public static class SqlBulkOperations {

    [DataContract()]
    public class DatabaseFormat {
      [DataMember()]
      public EntityFormat[] Entities {get;set;}
    }

    /// <summary>
    /// The order of Props sets the order of the fields expected in the data file.
    /// </summary>
    [DataContract()]
    public class EntityFormat {
      [DataMember()]
      public String TableName {get;set;}
      [DataMember()]
      public EntityProperty[] Props {get;set;}

      /// <summary>
      /// Emits one FIELD per property in Props order, then one COLUMN per table column in ordinal
      /// order. Each COLUMN's SOURCE equals the ID of the FIELD that has the same name. Example:
      /// Props [Id, Name, Extra] and columns Id=1, Name=2 give FIELD IDs 1, 2, -1. The COLUMNs
      /// SOURCE=1 and SOURCE=2 bind Id and Name, and field -1 is read from the file but loaded
      /// nowhere.
      /// </summary>
      public void WriteSqlBulkFormatXml(Stream stream, IEnumerable<DatabaseColumn> columns, Encoding encoding = null) {
        var fieldsXml = new StringBuilder();
        var columnsXml = new StringBuilder();
        // Counts down, so each property without a matching column gets a distinct negative ID (-1,
        // -2, ...) that cannot clash with a column ordinal.
        int outOfOrderBcpFieldIndex = 0;
        foreach (var prop in Props) {
          // Names match case-insensitively. SingleOrDefault throws if two columns differ only in
          // case.
          var column = columns.Where(c => String.Compare(c.Name, prop.Name, StringComparison.OrdinalIgnoreCase) == 0).SingleOrDefault();
          int bcpFieldIndex = column != null?column.OrdinalPosition:--outOfOrderBcpFieldIndex;
          // PREFIX_LENGTH 4 means every field in the data file is preceded by a 4-byte length.
          var fieldXml = StringEx.Format(@"    <FIELD ID=""{FieldID}"" xsi:type=""{XsiFieldType}"" PREFIX_LENGTH=""4"" {StringCharacteristics}/>", new {
            FieldID = bcpFieldIndex,
            prop.Name,
            prop.XsiFieldType,
            StringCharacteristics = prop.DataType.Equals(typeof(string).ToString(), StringComparison.Ordinal)?String.Format(@"COLLATION=""{0}""", (column == null)?"":column.CollationName):""
          });
          fieldsXml.AppendLine(fieldXml);
        }
        foreach (var column in columns.OrderBy(col => col.OrdinalPosition)) {
          var prop = Props.Where(p => String.Compare(column.Name, p.Name, StringComparison.OrdinalIgnoreCase) == 0).SingleOrDefault();
          // Every table column must have a property, so a table with extra columns fails here
          // before anything is written.
          if (prop == null) throw DebugHelp.NEW_EXCEPTION("The database column {0} is not defined in the properties!", column.Name);
          var columnXml = StringEx.Format(@"    <COLUMN SOURCE=""{FieldID}"" NAME=""{ColumnName}"" xsi:type=""{XsiColumnType}""/>", new {
            FieldID = column.OrdinalPosition,
            ColumnName = column.Name,
            XsiColumnType = prop.XsiColumnType
          });
          columnsXml.AppendLine(columnXml);
        }

        // ASCII is the default encoding for the XML text.
        if (encoding == null) encoding = Encoding.ASCII;
        // Disposing the StreamWriter also closes the caller's stream, so the stream cannot be used
        // after this call.
        using (var sw = new StreamWriter(stream, encoding)) {
          var xmlFormat = @"<?xml version=""1.0""?>
<BCPFORMAT xmlns=""http://schemas.microsoft.com/sqlserver/2004/bulkload/format"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <RECORD>
{FieldDefinitions}  </RECORD>
  <ROW>
{ColumnDefinitions}  </ROW>
</BCPFORMAT>
";
          sw.Write(StringEx.Format(xmlFormat, new {
            FieldDefinitions = fieldsXml.ToString(),
            ColumnDefinitions = columnsXml.ToString()
          }));
        }
      }
    }

    /// <summary>
    /// DataType and BaseType hold the full .NET type names as text, so the format survives
    /// DataContract serialization without Type objects.
    /// </summary>
    [DataContract()]
    public class EntityProperty {
      [DataMember()]
      public String Name {get;set;}
      [DataMember()]
      public String DataType {get;set;}
      [DataMember()]
      public String BaseType {get;set;}
      [DataMember()]
      public String SqlType {get;set;}
      [DataMember()]
      public String XsiFieldType {get;set;}
      [DataMember()]
      public String XsiColumnType {get;set;}
      [DataMember()]
      public Boolean IsLargeObject {get;set;}
    }

    /// <summary>
    /// The property names match the column aliases selected by GetTableColumns.
    /// </summary>
    public class DatabaseColumn {
      public String Name {get;set;}
      public String Schema {get;set;}
      public int OrdinalPosition {get;set;}
      public String SqlType {get;set;}
      public Boolean IsNullable {get;set;}
      public String CollationName {get;set;}
    }

    // XML defined here: http://www.microsoft.com/en-us/download/confirmation.aspx?id=30746
    // Bcp format file: https://msdn.microsoft.com/en-us/library/ms178129(v=sql.90).aspx

    /// <summary>
    ///   Creates the entity format for the specified entity type.
    /// </summary>
    /// <param name="entityType">Type of the entity.</param>
    /// <param name="query">
    /// The function takes the list of properties and can perform operations
    /// on them to cause the final list of properties to be different.
    /// </param>
    public static EntityFormat CreateEntityFormat(Type entityType, Func<IEnumerable<EntityProperty>, IEnumerable<EntityProperty>> query = null) {
      var tableName = DbExtensions.GetTableName(entityType);
      // Both lambdas call ProcBase.GetSqlTypeInfo with the Auto flag. One keeps the out type and
      // the other keeps the returned SQL type text.
      Func<Type, MemberInfo, Type> getBaseType = (type, info) => {
        Type baseType;
        ProcBase.GetSqlTypeInfo(out baseType, type, info, ProcBase.SqlTypeStrFlags.Auto);
        return baseType;
      };
      Func<Type, MemberInfo, String> getSqlType = (type, info) => {
        Type baseType;
        return ProcBase.GetSqlTypeInfo(out baseType, type, info, ProcBase.SqlTypeStrFlags.Auto);
      };
      // Ordinary properties and large-object fields are built the same way and differ only in
      // IsLargeObject. The Xsi type helpers throw for unsupported property types, so such an
      // entity fails here.
      var edmProps =
      (from p in DbExtensions.GetEntityProperties(entityType) select new EntityProperty(){
        Name = p.Name,
        DataType = p.DataType.ToString(),
        BaseType = getBaseType(p.DataType, p.Info).ToString(),
        SqlType = getSqlType(p.DataType, p.Info),
        XsiFieldType = GetXsiFieldType(p.DataType),
        XsiColumnType = GetXsiColumnType(p.DataType),
        IsLargeObject = false
      }).Union(
      from o in DbExtensions.GetLargeObjectFields(entityType) select new EntityProperty(){
        Name = o.Name,
        DataType = o.DataType.ToString(),
        BaseType = getBaseType(o.DataType, o.Info).ToString(),
        SqlType = getSqlType(o.DataType, o.Info),
        XsiFieldType = GetXsiFieldType(o.DataType),
        XsiColumnType = GetXsiColumnType(o.DataType),
        IsLargeObject = true
      });
      // The optional query can filter, reorder or add properties. Its result becomes the field
      // order of the format file.
      if (query != null) {
        edmProps = query(edmProps);
      }
      // ToArray forces the lazy sequence once, so the query and the type lookups run only once.
      return new EntityFormat() {
        TableName = DbExtensions.GetTableName(entityType),
        Props = edmProps.ToArray()
      };
    }

    /// <summary>
    ///   Gets the table columns.
    /// </summary>
    /// <param name="proc">The database processor.</param>
    /// <param name="tableName">Name of the table.</param>
    /// <param name="schemaName">Name of the schema.</param>
    public static IEnumerable<DatabaseColumn> GetTableColumns(SqlProcessor proc, String tableName, String schemaName = "dbo") {
      // The names are sent as parameters, not spliced into the text, so they need no escaping
      // here.
      var param1 = DbExtensions.MakeSqlParameter("@tableName", tableName, System.Data.ParameterDirection.Input);
      var param2 = DbExtensions.MakeSqlParameter("@schemaName", schemaName, System.Data.ParameterDirection.Input);
      var sql = @"
SELECT COLUMN_NAME AS [Name], TABLE_SCHEMA AS [Schema], ORDINAL_POSITION AS [OrdinalPosition], DATA_TYPE AS [SqlType],
       CAST(CASE WHEN IS_NULLABLE = 'YES' THEN 1 ELSE 0 END AS BIT) AS [IsNullable], COLLATION_NAME AS [CollationName]
FROM INFORMATION_SCHEMA.COLUMNS
WHERE TABLE_NAME = @tableName AND TABLE_SCHEMA = @schemaName;
";
      // Ordinal positions come straight from INFORMATION_SCHEMA and become the FIELD IDs and
      // COLUMN SOURCE values.
      return proc.SqlQuery<DatabaseColumn>(sql, param1, param2);
    }

    /// <summary>
    ///   Performs a SQL Bulk Insert on the specified server, database, and table given a data file and a format xml file.
    /// </summary>
    /// <param name="proc">The database processor.</param>
    /// <param name="tableName">Name of the table.</param>
    /// <param name="dataFilePath">The data file path.</param>
    /// <param name="formatFilePath">The format file path.</param>
    /// <param name="schemaName">Name of the schema.</param>
    public static void BulkImport(this SqlProcessor proc, String tableName, String dataFilePath, String formatFilePath, String schemaName = "dbo", bool bCheckConstraints = false, bool bFireTriggers = false, bool bKeepNulls = true, bool bTableLock = true) {
      // It is critical that the schema xml is listed first, otherwise the import will not work!!!
      var options = new List<String>();
      // The paths are read by SQL Server itself, so they must be valid on the server. Quotes are
      // doubled because the path sits inside a string literal.
      options.Add(String.Format("FORMATFILE = '{0}'", EscapeSqlLiteral(formatFilePath)));
      if (bCheckConstraints) options.Add("CHECK_CONSTRAINTS");
      if (bFireTriggers) options.Add("FIRE_TRIGGERS");
      if (bKeepNulls) options.Add("KEEPNULLS");
      if (bTableLock) options.Add("TABLOCK");
      // By default the load skips constraint checks and triggers, keeps NULLs instead of column
      // defaults, and takes a table lock. Example options text: FORMATFILE = '...',\r\n
      // KEEPNULLS,\r\n  TABLOCK.
      var param = new {
        TableName = EscapeSqlIdentifier(tableName),
        SchemaName = EscapeSqlIdentifier(schemaName),
        DataFilePath = EscapeSqlLiteral(dataFilePath),
        Options = String.Join(",\r\n  ", options)
      };
      var sql = @"
BULK INSERT [{SchemaName}].[{TableName}]
FROM '{DataFilePath}'
WITH ({Options});
";
      proc.ExecuteSqlCommand(StringEx.Format(sql, param));
    }

    /// <summary>
    ///   Enables the column constraints.
    /// </summary>
    /// <param name="proc">The database processor.</param>
    /// <param name="tableName">Name of the table.</param>
    /// <param name="schemaName">Name of the schema.</param>
    public static void EnableConstraints(this SqlProcessor proc, String tableName, String schemaName = "dbo") {
      // CHECK CONSTRAINT ALL turns foreign key and check constraints back on but does not verify
      // rows already in the table.
      var param = new {
        TableName = EscapeSqlIdentifier(tableName),
        SchemaName = EscapeSqlIdentifier(schemaName)
      };
      var sql = @"
ALTER TABLE [{SchemaName}].[{TableName}] CHECK CONSTRAINT ALL;
";
      proc.ExecuteSqlCommand(StringEx.Format(sql, param));
    }

    /// <summary>
    ///   Disables the column constraints.
    /// </summary>
    /// <param name="proc">The database processor.</param>
    /// <param name="tableName">Name of the table.</param>
    /// <param name="schemaName">Name of the schema.</param>
    public static void DisableConstraints(this SqlProcessor proc, String tableName, String schemaName = "dbo") {
      // NOCHECK CONSTRAINT ALL stops foreign key and check constraints from being enforced on
      // later inserts and updates until EnableConstraints or ValidateConstraints is run.
      var param = new {
        TableName = EscapeSqlIdentifier(tableName),
        SchemaName = EscapeSqlIdentifier(schemaName)
      };
      var sql = @"
ALTER TABLE [{SchemaName}].[{TableName}] NOCHECK CONSTRAINT ALL;
";
      proc.ExecuteSqlCommand(StringEx.Format(sql, param));
    }

    /// <summary>
    ///   Enables the triggers attached to the table.
    /// </summary>
    /// <param name="proc">The database processor.</param>
    /// <param name="tableName">Name of the table.</param>
    /// <param name="schemaName">Name of the schema.</param>
    public static void EnableTriggers(this SqlProcessor proc, String tableName, String schemaName = "dbo") {
      // Affects every trigger on the table, not just those for insert.
      var param = new {
        TableName = EscapeSqlIdentifier(tableName),
        SchemaName = EscapeSqlIdentifier(schemaName)
      };
      var sql = @"
ALTER TABLE [{SchemaName}].[{TableName}] ENABLE TRIGGER ALL;
";
      proc.ExecuteSqlCommand(StringEx.Format(sql, param));
    }

    /// <summary>
    ///   Disables the triggers attached to the table.
    /// </summary>
    /// <param name="proc">The database processor.</param>
    /// <param name="tableName">Name of the table.</param>
    /// <param name="schemaName">Name of the schema.</param>
    public static void DisableTriggers(this SqlProcessor proc, String tableName, String schemaName = "dbo") {
      var param = new {
        TableName = EscapeSqlIdentifier(tableName),
        SchemaName = EscapeSqlIdentifier(schemaName)
      };
      var sql = @"
ALTER TABLE [{SchemaName}].[{TableName}] DISABLE TRIGGER ALL;
";
      proc.ExecuteSqlCommand(StringEx.Format(sql, param));
    }

    /// <summary>
    ///   Validates the column constraints, throws exeption on constraint violation. 
    /// </summary>
    /// <param name="proc">The database processor.</param>
    /// <param name="tableName">Name of the table.</param>
    /// <param name="schemaName">Name of the schema.</param>
    public static void ValidateConstraints(this SqlProcessor proc, String tableName, String schemaName = "dbo") {
      // WITH CHECK re-verifies every existing row, so rows loaded while constraints were off make
      // this statement fail.
      var param = new {
        TableName = EscapeSqlIdentifier(tableName),
        SchemaName = EscapeSqlIdentifier(schemaName)
      };
      var sql = @"
ALTER TABLE [{SchemaName}].[{TableName}] WITH CHECK CHECK CONSTRAINT ALL;
";
      proc.ExecuteSqlCommand(StringEx.Format(sql, param));
    }

    /// <summary>
    /// Doubles closing brackets so the name stays inside [..]. Example: a]b becomes a]]b. Null
    /// passes through.
    /// </summary>
    private static String EscapeSqlIdentifier(String name) {
      return (name == null)?null:name.Replace("]", "]]");
    }

    /// <summary>
    /// Doubles single quotes for use inside '..'. Example: O'Brien becomes O''Brien.
    /// </summary>
    private static String EscapeSqlLiteral(String value) {
      return (value == null)?null:value.Replace("'", "''");
    }

    /// <summary>
    /// Picks how a value is laid out in the data file. Text, DateTime and DbLargeString are written
    /// as prefixed Unicode characters, and every other supported type is written in native binary
    /// form. It must accept the same types as GetXsiColumnType, since CreateEntityFormat calls
    /// both.
    /// </summary>
    public static String GetXsiFieldType(Type valueType) {
      String xsiFieldType;
      Type baseType;
      // The chain compares baseType, which this call fills, rather than valueType.
      Archiveable.IsNullableType(valueType, out baseType);
      if (baseType == typeof(String)) {
        xsiFieldType = "NCharPrefix";
      } else if (baseType == typeof(int)) {
        xsiFieldType = "NativePrefix";
      } else if (baseType == typeof(long)) {
        xsiFieldType = "NativePrefix";
      } else if (baseType == typeof(Int16)) {
        xsiFieldType = "NativePrefix";
      } else if (baseType == typeof(byte[])) {
        xsiFieldType = "NativePrefix";
      } else if (baseType == typeof(byte)) {
        xsiFieldType = "NativePrefix";
      } else if (baseType == typeof(DateTime)) {
        xsiFieldType = "NCharPrefix";
      } else if (baseType == typeof(double)) {
        xsiFieldType = "NativePrefix";
      } else if (baseType == typeof(float)) {
        xsiFieldType = "NativePrefix";
      } else if (baseType == typeof(DbLargeString)) {
        xsiFieldType = "NCharPrefix";
      } else if (baseType == typeof(DbLargeBinary)) {
        xsiFieldType = "NativePrefix";
      } else if (baseType == typeof(bool)) {
        xsiFieldType = "NativePrefix";
      } else if (baseType == typeof(Guid)) {
        xsiFieldType = "NativePrefix";
      } else if (baseType == typeof(decimal)) {
        xsiFieldType = "NativePrefix";
      } else if (baseType == typeof(Object)) {
        xsiFieldType = "NativePrefix";
      } else {
        throw DebugHelp.NEW_EXCEPTION("Unsupported data type {0}!", valueType);
      }
      return xsiFieldType;
    }

    /// <summary>
    /// Picks the SQL column type named in each COLUMN element. DateTime maps to SQLNVARCHAR,
    /// matching its character field type.
    /// </summary>
    public static String GetXsiColumnType(Type valueType) {
      String xsiColumnType;
      Type baseType;
      Archiveable.IsNullableType(valueType, out baseType);
      if (baseType == typeof(String)) {
        xsiColumnType = "SQLNVARCHAR";
      }else if (baseType == typeof(int)) {
        xsiColumnType = "SQLINT";
      } else if (baseType == typeof(long)) {
        xsiColumnType = "SQLBIGINT";
      } else if (baseType == typeof(Int16)) {
        xsiColumnType = "SQLSMALLINT";
      } else if (baseType == typeof(byte[])) {
        xsiColumnType = "SQLVARYBIN";
      } else if (baseType == typeof(byte)) {
        xsiColumnType = "SQLTINYINT";
      } else if (baseType == typeof(DateTime)) {
        xsiColumnType = "SQLNVARCHAR";
      } else if (baseType == typeof(double)) {
        xsiColumnType = "SQLFLT8";
      } else if (baseType == typeof(float)) {
        xsiColumnType = "SQLFLT4";
      } else if (baseType == typeof(DbLargeString)) {
        xsiColumnType = "SQLNVARCHAR";
      } else if (baseType == typeof(DbLargeBinary)) {
        xsiColumnType = "SQLVARYBIN";
      } else if (baseType == typeof(bool)) {
        xsiColumnType = "SQLBIT";
      } else if (baseType == typeof(Guid)) {
        xsiColumnType = "SQLUNIQUEID";
      } else if (baseType == typeof(decimal)) {
        xsiColumnType = "SQLDECIMAL";
      } else if (baseType == typeof(Object)) {
        xsiColumnType = "SQLVARIANT";
      } else {
        throw DebugHelp.NEW_EXCEPTION("Unsupported data type {0}!", valueType);
      }
      return xsiColumnType;
    }

  }

}
