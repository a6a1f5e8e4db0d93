/*
 * Builds SQL Server objects (scalar functions, table types, tables, triggers and procedures) from
 * CLR types and SQL text templates, and drops them again. A shared macro dictionary maps short
 * names to generated object names and to constants, and every command is expanded against it
 * before it is sent to the SQL processor. Each Declare method takes a create flag: true creates
 * the object and registers its macro, false drops it and removes the macro. DeclareItems runs a
 * list of such actions in order on create and in reverse on drop, so later declarations can refer
 * to macros that earlier ones registered.
 */
using CmnDatabaseExt;
using CmnGeneral;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;

namespace CmnDatabaseExt
{
  // ----- ProcBase -----
  public class ProcBase
	{
		// ----- Données -----
		#region Données
		protected SqlProcessor m_Processor;
		/// <summary>
		/// Macro table read by FormatCmd and ExecuteBatch. The name methods set entries by indexer,
		/// so a repeated create overwrites an entry, while DeclareConstant uses Add, which throws
		/// if the name is already present.
		/// </summary>
		protected Dictionary<string, object> m_Params = new Dictionary<string, object>();
		#endregion

		// ----- Méthodes -----
		#region Méthodes

		// Constructeur
		public ProcBase(SqlProcessor processor) {
			// The processor runs every command this object builds.
			m_Processor = processor;
		}

		// Déclarations
		public void DeclareAll(bool bCreate) {
			// Subclasses can build a similar list of their own Declare methods and pass it to
			// DeclareItems.
			Action<bool> [] declareList = new Action<bool>[] {
				(_bCreate) => DeclareThrowError(_bCreate)
			};

			DeclareItems(bCreate, declareList);
		}

		// Divers
		public void DeclareThrowError(bool bCreate) {
			// GetCurrentMethod gives DeclareThrowError, so the name becomes
			// "_pdbfunc_ProcBase_ThrowError" and the macro "ThrowError" maps to it, even when a
			// subclass calls this method.
			string funcName = DeclareFuncName(bCreate, System.Reflection.MethodBase.GetCurrentMethod());
			var declareParams = new { DeclareName = funcName };

			if (bCreate) {
				// Adding the text to 'Error: ' and casting the result to INT makes SQL Server
				// raise a conversion error whose message contains the text, which lets SQL code
				// raise an error from inside an expression.
				ExecuteCmd(@"
CREATE FUNCTION [dbo].[{DeclareName}](@errorMsg NVARCHAR(MAX))
RETURNS INT WITH SCHEMABINDING AS
BEGIN
  RETURN CAST((N'Error: ' + @errorMsg) AS INT);
END;
", declareParams);
			}
			else {
				// Drop only if present, so dropping twice does not fail.
				ExecuteCmd(MakeDropFunctionCmd("{DeclareName}"), declareParams);
			}
		}

		// Format the command string (replacing {MacroName} format macros
		//  which refer to existing declared entities)
		public string FormatCmd(string cmd, params object [] parameters) {
			return StringEx.Format(cmd, m_Params, parameters);
		}
		public string FormatCmd(StringEx.FormatOptions options, string cmd, params object [] parameters) {
			return StringEx.Format(options, cmd, m_Params, parameters);
		}

		// Execute a parameterized SQL cmd
		public void ExecuteCmd(string cmd, params object [] parameters) {
			// The formatted text is also used in the error message, so a failure shows the SQL
			// that was actually sent.
			var finalCmd = FormatCmd(cmd, parameters);
			try {
				m_Processor.ExecuteSqlCommand(finalCmd);
			}
			catch (Exception e) {
				throw new Exception($"SQL error \"{e.Message}\" in {finalCmd}", e);
			}

		}

		// Execute a list of SQL cmds, adding the command text to exceptions thrown
		public void ExecuteBatch(string[] cmdList, params object [] parameters) {
			// Commands run one at a time; the first failure stops the loop, and commands that
			// already ran are not undone.
			foreach(var cmd in cmdList) {
				var finalCmd = StringEx.Format(cmd, m_Params, parameters);
				try {
					m_Processor.ExecuteSqlCommand(finalCmd);
				}
				catch(Exception e) {
					throw new Exception($"SQL error \"{e.Message}\" in {finalCmd}", e);
				}
			}
		}

		// Execute a list of declaration actions in the correct order (inverse order when deleting)
		public void DeclareItems(bool bCreate, Action<bool> [] declareList) {
			if (bCreate) {
				foreach (var action in declareList) {
					action(true);
				}
			}
			else {
				// Reverse order drops an object before the ones it depends on. For example, with
				// list [A, B], create runs A then B, and drop runs B then A.
				for (var i = declareList.Length - 1; i >= 0; --i)
					declareList[i](false);
			}
		}

		// Declare a constant (as a 'macro')
		public void DeclareConstant(bool bCreate, string name, object value) {
			if (bCreate) {
				// Dictionary.Add throws on a duplicate name; Remove on a missing name does
				// nothing.
				m_Params.Add(name, value);
			}
			else {
				m_Params.Remove(name);
			}
		}

		// Create the body of a table declaration string: (key1, key2, field1, ...)
		public static string MakeTableDefinition(Type entityType) {
			// Gets the table name and its members from DbExtensions.
			var members = DbExtensions.GetEntityMembers(entityType);

			return MakeTableDefinition(DbExtensions.GetTableName(entityType), members);
		}
		public static string MakeTableDefinition(string tableName, IEnumerable<DbExtensions.EntityMemberInfo> memberInfo) {
			// Prepare the table declaration
			StringBuilder tableDecl = new StringBuilder("(");

			int index = 0;
			foreach (var member in memberInfo) {
				if (index > 0)
					tableDecl.Append(", ");

				string typeName;
				// A Key or Required attribute forces NOT NULL. Any other member gets the
				// nullability that its CLR type implies.
				if (member.Info.IsDefined(typeof(System.ComponentModel.DataAnnotations.KeyAttribute))
					|| member.Info.IsDefined(typeof(System.ComponentModel.DataAnnotations.RequiredAttribute))) {
					typeName = GetSqlTypeName(member.DataType, member.Info, SqlTypeStrFlags.WithNull | SqlTypeStrFlags.NotNullable);
				}
				else {
					typeName = GetSqlTypeName(member.DataType, member.Info, SqlTypeStrFlags.WithNull);
				}
				// For example, an int key Id gives "[Id] INT NOT NULL". A full result looks like
				// "([Id] INT NOT NULL, [Name] NVARCHAR(MAX) NULL)".
				tableDecl.AppendFormat("[{0}] {1}", member.Name, typeName);

				++index;
			}
			tableDecl.Append(")");

			return tableDecl.ToString();
		}

		// TableType
		public void DeclareTableType(bool bCreate, Type classType) {
			var members = DbExtensions.GetEntityMembers(classType);

			// The CLR class name becomes both the macro name and the suffix of the type name.
			DeclareTableType(bCreate, classType.Name, members);
		}
		public void DeclareTableType(bool bCreate, string tableName, IEnumerable<DbExtensions.EntityMemberInfo> fields) {
			// Registers the macro before the SQL runs, so {DeclareName} and any template that uses
			// the class name resolve to "_pdbtype_<name>".
			string typeName = DeclareTableTypeName(bCreate, tableName);
			string tableDef = MakeTableDefinition(tableName, fields);
			var declareParams = new { DeclareName = typeName, TableDef = tableDef };

			if (bCreate) {
				ExecuteCmd("CREATE TYPE [dbo].[{DeclareName}] AS TABLE {TableDef};", declareParams);
			}
			else {
				// The check in sys.types limits the drop to a table type of that name and makes it
				// a no-op when the type is absent.
				ExecuteCmd("IF EXISTS (SELECT * FROM sys.types WHERE is_table_type = 1 AND name = N'{DeclareName}') DROP TYPE [dbo].[{DeclareName}];", declareParams);
			}
		}

		// Generate a function or procedure name based on the containing type
		public string DeclareFuncName(bool bCreate, System.Reflection.MethodBase method) {
			string name;
			// Removes the 7-letter "Declare" prefix, so "DeclareFoo" gives the macro name "Foo".
			if (method.Name.StartsWith("Declare", StringComparison.Ordinal))
				name = method.Name.Substring(7);
			else
				name = method.Name;

			return DeclareFuncName(bCreate, method.DeclaringType, name);
		}
		public string DeclareFuncName(bool bCreate, Type classType, string name) {
			// The class name is part of the name, so two classes can declare functions with the
			// same short name.
			string fullName = $"_pdbfunc_{classType.Name}_{name}";

			if (bCreate) {
				m_Params[name] = fullName;
			}
			else {
				m_Params.Remove(name);
			}

			return fullName;
		}

		public string DeclareProcName(bool bCreate, System.Reflection.MethodBase method) {
			string name;
			if (method.Name.StartsWith("Declare", StringComparison.Ordinal))
				name = method.Name.Substring(7);
			else
				name = method.Name;

			return DeclareProcName(bCreate, method.DeclaringType, name);
		}
		/// <summary>
		/// Same rules as DeclareFuncName, with the "_pdbproc_" prefix.
		/// </summary>
		public string DeclareProcName(bool bCreate, Type classType, string name) {
			string fullName = $"_pdbproc_{classType.Name}_{name}";

			if (bCreate) {
				m_Params[name] = fullName;
			}
			else {
				m_Params.Remove(name);
			}

			return fullName;
		}

		public string DeclareTrigName(bool bCreate, string name) {
			// Triggers are not tied to a class: only the given name is added to the prefix.
			string fullName = $"_prilelixTRG_{name}";

			if (bCreate) {
				m_Params[name] = fullName;
			}
			else {
				m_Params.Remove(name);
			}

			return fullName;
		}

		public string DeclareTableTypeName(bool bCreate, string name) {
			string fullName = $"_pdbtype_{name}";

			if (bCreate) {
				m_Params[name] = fullName;
			}
			else {
				m_Params.Remove(name);
			}

			return fullName;
		}
		public string DeclareTableTypeName(bool bCreate, Type classType) {
			return DeclareTableTypeName(bCreate, classType.Name);
		}

		// SQL Helpers
		public static string MakeDropTableCmd(string name, string schema = "dbo") {
			// Name and schema are placed directly into the SQL text, both as string literals and
			// as bracketed identifiers.
			return $@"
IF EXISTS (SELECT *
           FROM INFORMATION_SCHEMA.TABLES
           WHERE TABLE_SCHEMA = N'{schema}' AND TABLE_NAME = N'{name}')
  DROP TABLE [{schema}].[{name}];";
		}
		public static string MakeDropFunctionCmd(string name) {
			return $"IF EXISTS (SELECT * FROM sys.objects WHERE name = '{name}') DROP FUNCTION [dbo].[{name}];";
		}
		public static string MakeDropProcedureCmd(string name) {
			return $"IF EXISTS (SELECT * FROM sys.objects WHERE name = '{name}') DROP PROCEDURE [dbo].[{name}];";
		}
		public static string MakeDropTriggerCmd(string name) {
			// Triggers are looked up in sys.triggers and dropped without a schema prefix.
			return $"IF EXISTS (SELECT * FROM sys.triggers WHERE name = '{name}') DROP TRIGGER [{name}];";
		}

		// Type/Database helpers
		[Flags]
		public enum SqlTypeStrFlags {
			/// <summary>
			/// Auto adds no length rule and no NULL or NOT NULL suffix. WithNull turns the suffix
			/// on, and Nullable or NotNullable chooses it.
			/// </summary>
			Auto = 0,
			WithoutLen = 1,
			WithNull = 2,
			Nullable = 4,
			NotNullable = 8,
		}

		public static System.Data.SqlDbType GetSqlDbType(Type clrType, System.Reflection.MemberInfo info = null) {
			// The base type and nullability are thrown away; only the SqlDbType is returned.
			return GetSqlDbTypeInfo(out Type baseType, out bool bIsNullable, clrType, info);
		}

		// Get SQL type, specifying a CLR type
		public static System.Data.SqlDbType GetSqlDbTypeInfo(out Type baseType, out bool bIsNullable, Type clrType, System.Reflection.MemberInfo info = null) {
			// Extract the relevant info
			bIsNullable = Archiveable.IsNullableType(clrType, out baseType);
			// Enums map through their underlying type, so an enum whose underlying type is int
			// becomes Int.
			if (baseType.IsEnum) {
				baseType = Enum.GetUnderlyingType(baseType);
			}
			else if (baseType == typeof(DbExtensions.DbLargeString)) {
				baseType = typeof(string);
			}
			else if (baseType == typeof(DbExtensions.DbLargeBinary)) {
				baseType = typeof(byte[]);
			}

			// Switch on base type
			System.Data.SqlDbType sqlType;
			if (baseType == typeof(string)) {
				var propAttr = info == null ? null : info.GetCustomAttribute<System.ComponentModel.DataAnnotations.Schema.ColumnAttribute>();
				if (propAttr != null && propAttr.TypeName != null && propAttr.TypeName.Equals("XML", StringComparison.OrdinalIgnoreCase))
					sqlType = System.Data.SqlDbType.Xml;
				else
					sqlType = System.Data.SqlDbType.NVarChar;

				// String, byte[] and object always report nullable, whatever the wrapper type
				// said, because they are reference types.
				bIsNullable = true;
			}
			else if (baseType == typeof(int))
				sqlType = System.Data.SqlDbType.Int;
			else if (baseType == typeof(long))
				sqlType = System.Data.SqlDbType.BigInt;
			else if (baseType == typeof(short))
				sqlType = System.Data.SqlDbType.SmallInt;
			else if (baseType == typeof(byte[])) {
				sqlType = System.Data.SqlDbType.VarBinary;
				bIsNullable = true;
			}
			else if (baseType == typeof(byte))
				sqlType = System.Data.SqlDbType.TinyInt;
			else if (baseType == typeof(DateTime))
				sqlType = System.Data.SqlDbType.DateTime2;
			else if (baseType == typeof(DateTimeOffset))
				sqlType = System.Data.SqlDbType.DateTimeOffset;
			else if (baseType == typeof(bool))
				sqlType = System.Data.SqlDbType.Bit;
			else if (baseType == typeof(decimal))
				sqlType = System.Data.SqlDbType.Decimal;
			else if (baseType == typeof(double))
				sqlType = System.Data.SqlDbType.Float;
			else if (baseType == typeof(float))
				sqlType = System.Data.SqlDbType.Real;
			else if (baseType == typeof(Guid))
				sqlType = System.Data.SqlDbType.UniqueIdentifier;
			else if (baseType == typeof(object)) {
				sqlType = System.Data.SqlDbType.Variant;
				bIsNullable = true;
			}
			else if (baseType == typeof(TimeSpan))
				sqlType = System.Data.SqlDbType.Time;
			else
				throw DebugHelp.NEW_EXCEPTION("The {0} type is not supported!", baseType);

			return sqlType;
		}

		// Get SQL type name, specifying the type of SQL type
		public static string GetSqlTypeName(System.Data.SqlDbType eSqlType, SqlTypeStrFlags flags = SqlTypeStrFlags.Auto, System.Reflection.MemberInfo info = null) {
			// The enum name in upper case is already valid SQL for most cases, for example
			// DateTime2 gives "DATETIME2".
			var strType = eSqlType.ToString().ToUpperInvariant();

			string strLen = default;
			bool bIsNullable = default;
			switch(eSqlType) {
				case System.Data.SqlDbType.NVarChar:
					var lenAttr = info == null ? null : info.GetCustomAttribute<System.ComponentModel.DataAnnotations.StringLengthAttribute>();
					if(lenAttr != null) {
						// For example, StringLength(50) gives "NVARCHAR(50)"; with no attribute
						// the result is "NVARCHAR(MAX)".
						strLen = $"({lenAttr.MaximumLength})";
					}
					else
						strLen = "(MAX)";

					bIsNullable = true;
					break;

				case System.Data.SqlDbType.VarBinary:
					strLen = "(MAX)";
					bIsNullable = true;
					break;

				case System.Data.SqlDbType.Decimal:
					// Plain DECIMAL has scale 0; this is the scale Entity Framework gives a decimal.
					strLen = "(18,2)";
					break;

				case System.Data.SqlDbType.Variant:
					strType = "SQL_VARIANT";
					bIsNullable = true;
					break;

			}

			// strLen stays null for types that take no length, so only NVarChar, VarBinary and
			// Decimal can get a suffix.
			if(strLen != null) {
				// Append length unless excluded
				if ((flags & SqlTypeStrFlags.WithoutLen) == 0)
					strType += strLen;
			}

			if((flags & SqlTypeStrFlags.WithNull) != 0) {
				if ((flags & SqlTypeStrFlags.Nullable) != 0) {
					bIsNullable = true;
				}
				else if((flags & SqlTypeStrFlags.NotNullable) != 0) {
					bIsNullable = false;
				}

				// For example, with flags set to WithNull alone, VarBinary gives "VARBINARY(MAX)
				// NULL" and Int gives "INT NOT NULL".
				strType += bIsNullable ? " NULL" : " NOT NULL";
			}

			return strType;
		}
		public static string GetSqlTypeName(Type clrType, System.Reflection.MemberInfo info = null, SqlTypeStrFlags flags = SqlTypeStrFlags.Auto) {
			// Used by MakeTableDefinition; the base type is thrown away.
			return GetSqlTypeInfo(out Type baseType, clrType, info, flags);
		}

		// Get SQL type name + type, specifying a CLR type
		public static string GetSqlTypeInfo(out Type baseType, Type clrType, System.Reflection.MemberInfo info = null, SqlTypeStrFlags flags = SqlTypeStrFlags.Auto) {
			// An explicit Nullable or NotNullable flag from the caller wins over the nullability
			// worked out from the type. The result only shows NULL or NOT NULL when WithNull is
			// also set.
			var sqlType = GetSqlDbTypeInfo(out baseType, out bool bIsNullable, clrType, info);

			// Set the nullability if not already set
			if ((flags & (SqlTypeStrFlags.Nullable | SqlTypeStrFlags.NotNullable)) == 0)
				flags |= bIsNullable ? SqlTypeStrFlags.Nullable : SqlTypeStrFlags.NotNullable;

			return GetSqlTypeName(sqlType, flags, info);
		}

		#endregion
	}
}
