/*
 * Reads the table layout of an entity type. Its columns are the public instance properties that
 * are not [NotMapped], plus the large objects: public instance fields typed DbLargeString or
 * DbLargeBinary, which Entity Framework leaves out of its model and which are loaded on their own.
 * The table name comes from [Table], else the type name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace CmnDatabaseExt {

  public static class DbExtensions {

    /// <summary>
    /// Marks a large object field stored as NVARCHAR(MAX).
    /// </summary>
    public class DbLargeString {
    }

    /// <summary>
    /// Marks a large object field stored as VARBINARY(MAX).
    /// </summary>
    public class DbLargeBinary {
    }

    public class EntityMemberInfo {
      public String Name {get;set;}
      public Type DataType {get;set;}
      public MemberInfo Info {get;set;}
    }

    public static IEnumerable<EntityMemberInfo> GetEntityProperties(Type entityType) {
      return from p in entityType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
             where !p.IsDefined(typeof(NotMappedAttribute)) && !IsLargeObjectType(p.PropertyType)
             select new EntityMemberInfo() { Name = p.Name, DataType = p.PropertyType, Info = p };
    }

    public static IEnumerable<EntityMemberInfo> GetLargeObjectFields(Type entityType) {
      return from f in entityType.GetFields(BindingFlags.Public | BindingFlags.Instance)
             where IsLargeObjectType(f.FieldType)
             select new EntityMemberInfo() { Name = f.Name, DataType = f.FieldType, Info = f };
    }

    public static IEnumerable<EntityMemberInfo> GetEntityMembers(Type entityType) {
      return GetEntityProperties(entityType).Concat(GetLargeObjectFields(entityType));
    }

    public static String GetTableName(Type entityType) {
      var tableAttr = entityType.GetCustomAttribute<TableAttribute>();
      return (tableAttr != null)?tableAttr.Name:entityType.Name;
    }

    /// <summary>
    /// The bracketed property columns, for example "[Id], [Name]"; large objects are left out.
    /// </summary>
    public static String GetEntityColumnList(Type entityType) {
      return String.Join(", ", from p in GetEntityProperties(entityType) select "[" + p.Name.Replace("]", "]]") + "]");
    }

    public static SqlParameter MakeSqlParameter(String name, Object value, ParameterDirection direction = ParameterDirection.Input) {
      return new SqlParameter(name, value ?? DBNull.Value) { Direction = direction };
    }

    private static bool IsLargeObjectType(Type type) {
      return type == typeof(DbLargeString) || type == typeof(DbLargeBinary);
    }
  }

}
