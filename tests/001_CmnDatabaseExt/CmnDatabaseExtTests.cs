/*
 * Tests the CmnDatabaseExt library without a database server. Each SqlProcessor is built with a
 * callback that collects the SQL it would run, so tests assert on the exact batches or
 * declarations produced. The tests cover script splitting, SqlConnectionString expansion and
 * shortening, SqlTypeTable lookups, ProcBase and ProcArchive declarations, and bulk format XML.
 * The nested Document entity is shared by the type-declaration, column-list and bulk-format tests.
 * One test reads a named connection string inside a second AppDomain given its own configuration
 * file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using CmnDatabaseExt;
using CmnGeneral;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit runs classes in the same named collection one after another, not in parallel.
    /// </summary>
    [Collection("Libraries")]
    public class CmnDatabaseExtTests
    {
        /// <summary>
        /// A byte-backed enum, so the lookup at 460 must map an enum through its underlying type to
        /// TINYINT.
        /// </summary>
        public enum ByteEnum : byte { A, B }

        /// <summary>
        /// Each call gives a new stream at position 0, so the count and the execution each read the
        /// whole script.
        /// </summary>
        static Stream Script(string text) { return new MemoryStream(Encoding.UTF8.GetBytes(text)); }

        [Fact]
        public void SqlScriptsSplitAtGoLinesWithCommentsStripped()
        {
            // Splits as follows: the trailing "-- first" is stripped from the CREATE, "-- GO" is a
            // comment and does not split, lowercase "go" does split, the batch of blanks and a
            // comment runs nothing, and the final SELECT counts without a closing GO; that gives 3
            // batches, and the block comment is kept.
            var script = "CREATE TABLE A (X INT) -- first\nGO\n-- GO\n/* note */ INSERT A VALUES (1)\ngo\n   \n-- only a comment\nGO\nSELECT 1\n";
            Assert.Equal(3, SqlProcessor.GetSqlScriptCommandCount(Script(script)));

            var batches = new List<string>();
            var progress = new List<int>();
            using (var proc = new SqlProcessor(sql => batches.Add(sql)))
                proc.ExecuteSqlScript(Script(script), reportProgress: progress.Add);
            Assert.Equal(new[] { "CREATE TABLE A (X INT)", "/* note */ INSERT A VALUES (1)", "SELECT 1" }, batches);
            // Five reports for three executed batches; the count stays at 2 across one report, the
            // one for the batch that is empty once its comments are stripped.
            Assert.Equal(new[] { 0, 1, 2, 2, 3 }, progress);
        }

        [Fact]
        public void ConnectionStringsExpandAndCollapse()
        {
            // A bare first part is taken as the data source; Full adds integrated security, MARS
            // and a 60-second timeout, while ToString gives the short form back.
            SqlConnectionString partial = "myserver;initial catalog=Sales";
            Assert.Equal("data source=myserver;initial catalog=Sales;integrated security=True;MultipleActiveResultSets=True;Connection Timeout=60", partial.Full);
            Assert.Equal("Data Source=myserver;Initial Catalog=Sales", partial.ToString());
            Assert.Equal("Sales", partial.GetDatabaseName());
            Assert.Equal("Data Source=myserver;Integrated Security=True;MultipleActiveResultSets=True;Connect Timeout=60", partial.GetServerConnection());
            // Round trip: parsing the short form again must expand to an equivalent full string.
            Assert.True(new System.Data.SqlClient.SqlConnectionStringBuilder(partial.Full).EquivalentTo(
                new System.Data.SqlClient.SqlConnectionStringBuilder(new SqlConnectionString(partial.ToString()).Full)));

            // A login in the string rules out integrated security.
            var sqlUser = new SqlConnectionString("server=db;user id=sa;password=x");
            Assert.DoesNotContain("integrated security", sqlUser.Full);

            // A path to an .mdf file makes a LocalDB connection whose database name and short form
            // are the path itself.
            var path = Path.Combine(Path.GetTempPath(), "Data", "App.mdf");
            var file = new SqlConnectionString(path);
            Assert.True(file.IsLocalDB);
            Assert.Equal(path, file.GetDatabaseName());
            Assert.Equal(path, file.ToString());

            // On the default LocalDB server, the short form shrinks to the catalog name alone and
            // must still round-trip.
            SqlConnectionString catalog = $"data source={SqlConnectionString.DefaultLocalDbServer};initial catalog=Sales";
            Assert.Equal("Sales", catalog.ToString());
            Assert.True(new System.Data.SqlClient.SqlConnectionStringBuilder(catalog.Full).EquivalentTo(
                new System.Data.SqlClient.SqlConnectionStringBuilder(new SqlConnectionString(catalog.ToString()).Full)));
        }

        [Fact]
        public void ConnectionStringsKeepAUidLoginAndAConnectTimeout()
        {
            // "uid" counts as a login, like "user id", and a timeout already given stops the
            // default of 60 from being added.
            Assert.DoesNotContain("integrated security", new SqlConnectionString("server=db;uid=sa;pwd=x").Full);
            Assert.DoesNotContain("Timeout=60", new SqlConnectionString("server=db;connect timeout=5").Full);
        }

        /// <summary>
        /// Static so DoCallBack can run it in the other domain; the result comes back through
        /// SetData because the callback returns nothing.
        /// </summary>
        internal static void ReadNamedEntry()
        {
            AppDomain.CurrentDomain.SetData("Full", new SqlConnectionString("name=Master").Full);
        }

        [Fact]
        public void ConnectionStringsExpandANamedConfigEntry()
        {
            var config = Path.GetTempFileName();
            File.WriteAllText(config, @"<?xml version=""1.0""?>
<configuration><connectionStrings><add name=""Master"" connectionString=""server=central;database=Sync"" /></connectionStrings></configuration>");
            // The new domain reads the temp file as its configuration, so "name=Master" resolves
            // there without touching the test host's own configuration.
            var domain = AppDomain.CreateDomain("config", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = config,
            });
            try
            {
                domain.DoCallBack(ReadNamedEntry);
                // The named entry's text is expanded with the same defaults as a partial string.
                Assert.Equal("server=central;database=Sync;integrated security=True;MultipleActiveResultSets=True;Connection Timeout=60", domain.GetData("Full"));
            }
            finally
            {
                // Unload first so the domain no longer has the config file in use before it is
                // deleted.
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }

        /// <summary>
        /// The table name comes from the Table attribute; Scratch is NotMapped, and Body is a field
        /// rather than a property.
        /// </summary>
        [Table("Documents")]
        public class Document
        {
            [Key] public int Id { get; set; }
            [StringLength(50)] public string Title { get; set; }
            public short? Rank { get; set; }
            public DateTime Saved { get; set; }
            [NotMapped] public string Scratch { get; set; }
            public DbExtensions.DbLargeBinary Body;
        }

        [Fact]
        public void SqlTypeTableConvertsBetweenNamesTypesAndClrTypes()
        {
            Assert.Equal(SqlDbType.NVarChar, SqlTypeTable.LookupSqlType("nvarchar"));
            Assert.Null(SqlTypeTable.LookupSqlType("NOSUCHTYPE"));
            Assert.Equal(SqlDbType.Int, SqlTypeTable.LookupSqlType(typeof(int?)));
            Assert.Equal(SqlDbType.TinyInt, SqlTypeTable.LookupSqlType(typeof(ByteEnum)));
            Assert.Equal(SqlDbType.VarBinary, SqlTypeTable.LookupSqlType(typeof(DbExtensions.DbLargeBinary)));
            Assert.Equal("DATETIME2", SqlTypeTable.LookupName(typeof(DateTime)));
            Assert.Null(SqlTypeTable.LookupName(typeof(DbExtensions.DbLargeString)));
            Assert.Equal(typeof(Guid), SqlTypeTable.LookupManagedType(SqlDbType.UniqueIdentifier));
            Assert.Equal(typeof(TimeSpan), SqlTypeTable.LookupManagedType("time"));
        }

        [Fact]
        public void ProcBaseBuildsDeclarationsFromMacrosAndEntityTypes()
        {
            var commands = new List<string>();
            var proc = new SqlProcessor(sql => commands.Add(sql));
            var procBase = new ProcBase(proc);

            procBase.DeclareTableType(true, typeof(Document));
            // Traced: Key int gives INT NOT NULL, StringLength(50) gives NVARCHAR(50), short?
            // gives SMALLINT NULL, DateTime gives DATETIME2, DbLargeBinary gives VARBINARY(MAX),
            // and Scratch is left out.
            Assert.Equal("CREATE TYPE [dbo].[_pdbtype_Document] AS TABLE ([Id] INT NOT NULL, [Title] NVARCHAR(50) NULL, [Rank] SMALLINT NULL, [Saved] DATETIME2 NOT NULL, [Body] VARBINARY(MAX) NULL);", commands.Single());
            // Plain decimal gets precision 18 and scale 2, and WithNull writes NOT NULL for a
            // non-nullable type.
            Assert.Equal("DECIMAL(18,2) NOT NULL", ProcBase.GetSqlTypeName(typeof(decimal), null, ProcBase.SqlTypeStrFlags.WithNull));

            procBase.DeclareConstant(true, "Limit", 10);
            // {Limit} comes from the declared constant, {Document} from the declared table type,
            // and {Rank} from the call's own dictionary.
            procBase.ExecuteCmd("SELECT TOP {Limit} * FROM [{Document}] WHERE Rank = {Rank}", new Dictionary<string, object> { { "Rank", 1 } });
            Assert.Equal("SELECT TOP 10 * FROM [_pdbtype_Document] WHERE Rank = 1", commands.Last());

            // An unknown macro throws and names itself, while KeepUnknownMacros leaves it in place
            // and still fills {Limit}.
            var ex = Assert.Throws<Exception>(() => procBase.ExecuteCmd("SELECT {Nothing}"));
            Assert.Contains("{Nothing}", ex.Message);
            Assert.Equal("SELECT {Nothing} 10", procBase.FormatCmd(StringEx.FormatOptions.KeepUnknownMacros, "SELECT {Nothing} {Limit}"));

            // The column list has four names and omits Body, although the bulk format at 515
            // includes it.
            Assert.Equal("[Id], [Title], [Rank], [Saved]", DbExtensions.GetEntityColumnList(typeof(Document)));
            Assert.Equal("Documents", DbExtensions.GetTableName(typeof(Document)));
        }

        [Fact]
        public void ProcArchiveDeclaresAndDropsItsFunctionsInOrder()
        {
            var commands = new List<string>();
            var procArchive = new ProcArchive(new ProcBase(new SqlProcessor(sql => commands.Add(sql))));

            // Declaring all functions gives 33 commands, each with every macro filled in.
            procArchive.DeclareAll(true);
            Assert.Equal(33, commands.Count);
            Assert.All(commands, c => Assert.DoesNotContain("{", c));
            Assert.StartsWith("CREATE FUNCTION [dbo].[_pdbfunc_ProcArchive_", commands[0].Trim());
            Assert.Contains(commands, c => c.Contains("(@value FLOAT)"));
            // Split on brackets turns "CREATE FUNCTION [dbo].[_pdbfunc_…]" into "CREATE FUNCTION
            // ", "dbo", ".", then the name at index 3, so some later function must call the first
            // one with a CAST argument.
            Assert.Contains(commands, c => c.Contains("[dbo].[" + commands[0].Trim().Split('[', ']')[3] + "](CAST("));

            commands.Clear();
            // Dropping issues the same 33 commands, each guarded by IF EXISTS.
            procArchive.DeclareAll(false);
            Assert.Equal(33, commands.Count);
            Assert.All(commands, c => Assert.StartsWith("IF EXISTS (SELECT * FROM sys.objects WHERE name = '_pdbfunc_ProcArchive_", c));
        }

        [Fact]
        public void BulkFormatFilesMatchEntityPropertiesToTableColumns()
        {
            var format = SqlBulkOperations.CreateEntityFormat(typeof(Document));
            Assert.Equal("Documents", format.TableName);
            Assert.Equal(new[] { "Id", "Title", "Rank", "Saved", "Body" }, format.Props.Select(p => p.Name));
            Assert.True(format.Props.Last().IsLargeObject);

            // Column metadata is given by hand here, with ordinals 1 to 5 matching the property
            // order.
            var columns = new[]
            {
                new SqlBulkOperations.DatabaseColumn { Name = "Id", OrdinalPosition = 1 },
                new SqlBulkOperations.DatabaseColumn { Name = "Title", OrdinalPosition = 2, CollationName = "Latin1_General_CI_AS" },
                new SqlBulkOperations.DatabaseColumn { Name = "Rank", OrdinalPosition = 3 },
                new SqlBulkOperations.DatabaseColumn { Name = "Saved", OrdinalPosition = 4 },
                new SqlBulkOperations.DatabaseColumn { Name = "Body", OrdinalPosition = 5 },
            };
            var stream = new MemoryStream();
            format.WriteSqlBulkFormatXml(stream, columns);
            var xml = Encoding.ASCII.GetString(stream.ToArray());
            // Title has a collation, so it becomes a Unicode field with a 4-byte length prefix
            // that carries the collation; Body, the fifth source field, maps to a varbinary
            // column.
            Assert.Contains(@"<FIELD ID=""2"" xsi:type=""NCharPrefix"" PREFIX_LENGTH=""4"" COLLATION=""Latin1_General_CI_AS""/>", xml);
            Assert.Contains(@"<COLUMN SOURCE=""5"" NAME=""Body"" xsi:type=""SQLVARYBIN""/>", xml);
        }
    }
}
