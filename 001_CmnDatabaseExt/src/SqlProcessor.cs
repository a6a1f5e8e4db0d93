/*--------------------------------------------------------------------+
 | Using directives                                                   |
 +-------------------------------------------------------------------*/
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

using log4net;

using CmnGeneral;

using EnumEx = CmnGeneral.EnumEx;
using StringEx = CmnGeneral.StringEx;


namespace CmnDatabaseExt {
  /// <summary>
  /// Routes every command and query through two delegates, m_ExecuteScalar and m_PerformQuery, so
  /// the same public methods work against a live connection, a caller-supplied callback or a
  /// count-only stub. The connection-backed constructors share one DbCommand between both
  /// delegates, so only one command or open reader is active at a time.
  /// </summary>
  public class SqlProcessor: IDisposable {
    #region Utility Classes

    #region class DbFileInfo
    public class DbFileInfo {
      /// <summary>
      /// The values match the type column of sys.master_files, 0 for data files and 1 for log
      /// files, so the column can be stored into this enum by GetDatabaseFiles.
      /// </summary>
      public enum FileType {
        Data = 0,
        Log = 1
      } // enum FileType

      public string DbName { get; set; }
      public string Path { get; set; }
      public FileType Type { get; set; }
      public long Size { get; set; }
    } // class DbFileInfo
    #endregion
    #endregion

    #region Member Variables
    /// <summary>
    /// Receives the command text and its parameters and returns the first column of the first row;
    /// the command-only constructor returns null and the count-only processor returns 0.
    /// </summary>
    protected Func<string, object[], object> m_ExecuteScalar;
    /// <summary>
    /// Receives the element type, query and parameters and returns a sequence whose rows are mapped
    /// as they are enumerated.
    /// </summary>
    protected Func<Type, string, object[], IEnumerable> m_PerformQuery;

    /// <summary>
    /// Set only when this instance began the transaction itself; a transaction passed in is
    /// attached to the command but left null here, so Commit, Rollback and Dispose never touch a
    /// caller's transaction.
    /// </summary>
    protected DbTransaction m_Transaction;
    /// <summary>
    /// Slot 0 holds the reader of the latest query, slot 1 the shared command and slot 2 the
    /// connection, present only when this instance owns it; stays null for the delegate-only
    /// constructors.
    /// </summary>
    protected IDisposable[] m_Disposables;
    /// <summary>
    /// True while DbLogAppender.DbLogHandler is subscribed to the connection's InfoMessage event
    /// by this instance.
    /// </summary>
    private bool m_bLogHandlerAdded;
    #endregion Member Variables

    #region Properties
    public bool IsCountOnly { get; protected set; }

    /// <summary>
    /// Stays null for the delegate-only constructors.
    /// </summary>
    public DbConnection DbConnection { get; protected set; }
    #endregion Properties

    #region Construction

    public SqlProcessor(DbContext db)
      : this(db.Database) {
    } // SqlProcessor constructor

    /// <summary>
    /// Reuses the Entity Framework connection and joins its current transaction if one exists; it
    /// never creates a transaction or closes the connection. A null CommandTimeout becomes 0, which
    /// ADO.NET treats as no time limit.
    /// </summary>
    public SqlProcessor(Database db)
      : this( db.Connection, false, (db.CurrentTransaction == null) ? null : db.CurrentTransaction.UnderlyingTransaction,
              db.CommandTimeout.HasValue ? db.CommandTimeout.Value : 0
            ) {

    } // SqlProcessor

    /// <summary>
    /// Opens a new connection from the connection string and owns it, so Dispose closes it; with
    /// bCreateTransaction it also begins its own transaction at isolationLevel.
    /// </summary>
    public SqlProcessor(SqlConnectionString connectionString, bool bCreateTransaction, int timeout=60,
                        IsolationLevel isolationLevel = IsolationLevel.Serializable)
      : this( new SqlConnection(connectionString.Full), bCreateTransaction, null, timeout, true, isolationLevel: isolationLevel ) {
    } // SqlProcessor constructor

    /// <summary>
    /// Never creates a transaction; a transaction passed in is only attached to the command, and
    /// the connection is closed on Dispose only when bCloseConnection is true.
    /// </summary>
    public SqlProcessor(
      DbConnection dbConn, DbTransaction transaction = null, int timeout = 60, bool bCloseConnection = false,
      bool bUseLogHandler = false, IsolationLevel isolationLevel = IsolationLevel.Serializable)
      : this(dbConn, false, transaction, timeout, bCloseConnection, bUseLogHandler, isolationLevel: isolationLevel) {
    } // SqlProcessor constructor

    protected SqlProcessor(
      DbConnection dbConn, bool bCreateTransaction, DbTransaction transaction = null, int timeout = 60, bool bCloseConnection = false,
      bool bUseLogHandler = false, IsolationLevel isolationLevel = IsolationLevel.Serializable) {
      DbCommand dbCmd = null;
      IsCountOnly = false;
      DbConnection = dbConn;
      
      try {
        // An already open connection is used as it is, and only a closed one is opened here.
        if( dbConn.State == ConnectionState.Closed ) {
          dbConn.Open();
        } // if...

        if( bCreateTransaction ) {
          if( transaction != null ) {
            // A transaction given by the caller and one created here cannot both be attached to
            // the single shared command.
            throw DebugHelp.NEW_EXCEPTION( "Cannot specify a transaction and also create a new one!" );
          } // if...

          transaction = dbConn.BeginTransaction( isolationLevel );
          m_Transaction = transaction;
        } else {
          m_Transaction = null;
        } // if..else

        // The cast needs a SqlConnection whenever bUseLogHandler is true; server info messages are
        // then passed to DbLogAppender.DbLogHandler.
        if( bUseLogHandler ) {
          ((SqlConnection)dbConn).InfoMessage += DbLogAppender.DbLogHandler;
          m_bLogHandlerAdded = true;
        } // if...

        // This one command object serves every later call, so each call overwrites the text and
        // parameters of the one before it.
        dbCmd = dbConn.CreateCommand();
        dbCmd.CommandType = CommandType.Text;
        dbCmd.Transaction = transaction;
        dbCmd.CommandTimeout = timeout;

        m_ExecuteScalar = ( cmd, parameters ) => {
          // The previous query's reader is closed first, because a connection cannot run another
          // command while a reader is open on it; any sequence from an earlier SqlQuery can no
          // longer be read after this.
          if( m_Disposables[0] != null ) {
            m_Disposables[0].Dispose();
            m_Disposables[0] = null;
          } // if...

          dbCmd.CommandText = cmd;
          dbCmd.Parameters.Clear();

          // Values that are not DbParameter get positional names from their array index, so for {
          // a named @x parameter, 5 } the 5 is sent as @p1, not @p0.
          for( int i = 0; i < parameters.Length; ++i ) {
            object parameter = parameters[i];

            if( parameter is DbParameter ) {
              dbCmd.Parameters.Add( parameter );
            } else {
              dbCmd.Parameters.Add(
                new SqlParameter( String.Format( "@p{0}", i ), parameter )
              );
            } // if..else
          } // for i

          return dbCmd.ExecuteScalar();
        };

        m_PerformQuery = ( type, query, parameters ) => {
          dbCmd.CommandText = query;
          dbCmd.Parameters.Clear();

          for( int i = 0; i < parameters.Length; ++i ) {
            object parameter = parameters[i];

            if( parameter is DbParameter ) {
              dbCmd.Parameters.Add( parameter );
            } else {
              dbCmd.Parameters.Add(
                new SqlParameter( String.Format( "@p{0}", i ), parameter )
              );
            } // if..else
          } // for i

          // Here the old reader is closed after the parameters are set but before the new reader
          // is opened.
          if( m_Disposables[0] != null ) {
            m_Disposables[0].Dispose();
            m_Disposables[0] = null;
          } // if...

          // The query runs now, at the call, while rows are only read as the result is enumerated.
          DbDataReader dbReader = dbCmd.ExecuteReader();

          // Kept so that the next call, or Dispose, closes this reader.
          m_Disposables[0] = dbReader;

          // The true argument makes the enumerator close the reader once enumeration ends.
          var recordEnumerator = new DbEnumerator( dbReader, true );

          Type baseType;

          // Nullable types are unwrapped, so int? is mapped the same way as int.
          if( !Archiveable.IsNullableType( type, out baseType ) ) {
            baseType = type;
          } // if...

          IEnumerable result;

          // Only primitives, string, byte[] and DateTime, or their nullable forms, are read as a
          // single value from column 0; every other type goes through property mapping. DBNull
          // becomes null.
          if( baseType.IsPrimitive || baseType == typeof( string ) || baseType == typeof( byte[] ) || baseType == typeof( DateTime ) ) {
            result = new LambdaEnumerable<object>(() => new LambdaEnumerator<object>( recordEnumerator, r => {
              var value = ((IDataRecord)r).GetValue( 0 );

              return (value is DBNull) ? null : value;
            }));
          } else {
            var props = baseType.GetProperties( BindingFlags.Public | BindingFlags.Instance );

            // Checked at the call rather than during enumeration, so a type with no public
            // instance properties fails at once.
            if( !props.Any() ) {
              throw new ArgumentException( "No public instance properties in this type!" );
            } // if...

            // Each row becomes a new instance built with the parameterless constructor, and every
            // mapped property needs a column of the same name in the result.
            result = new LambdaEnumerable<object>( () => new LambdaEnumerator<object>( recordEnumerator, r => {
              var rslt = Activator.CreateInstance( baseType );

              foreach( var p in props ) {
                // Don't attempt to initialize any "not mapped" properties
                if( p.IsDefined( typeof( NotMappedAttribute ) ) ) {
                  continue;
                } // if...

                var value = ((IDataRecord)r)[p.Name];

                p.SetValue( rslt, (value is DBNull) ? null : value );
              } // for each property

              return rslt;
            } ));
          } // if..else

          return result;
        };

        // Dispose walks this array from front to back, so the reader is closed before the command
        // and the command before the connection.
        if( bCloseConnection ) {
          m_Disposables = new IDisposable[] { null, dbCmd, dbConn };
        } else {
          m_Disposables = new IDisposable[] { null, dbCmd };
        } // if..else
      } catch( Exception ) {
        // Only resources this constructor created or owns are released before the exception is
        // rethrown; a transaction passed in by the caller is left alone.
        if( m_Transaction != null ) {
          m_Transaction.Dispose();
        } // if...

        if( dbCmd != null ) {
          dbCmd.Dispose();
        } // if...

        if( bCloseConnection && (dbConn != null) ) {
          dbConn.Dispose();
        } // if...

        throw;
      } // try..catch
    } // SqlProcessor constructor

    /// <summary>
    /// Creates a custom SQL command processor.
    /// </summary>
    /// <param name="executeScalar">Function that will be called to execute a command that returns a single value.
    /// The first parameter is the actual SQL command and the second is an array of the parameters that were to be
    /// passed into the command.</param>
    /// <param name="performQuery">Function that will be called to perform a SQL query and returns
    /// an enumerable of the data collected.</param>
    public SqlProcessor( Func<string, object[], object> executeScalar, Func<Type, string, object[], IEnumerable> performQuery ) {
      // With these custom delegates there is no connection and no transaction: m_Disposables stays
      // null, and Commit or Rollback will throw.
      IsCountOnly = false;
      m_ExecuteScalar = executeScalar;
      m_PerformQuery = performQuery;
    } // SqlProcessor constructor

    /// <summary>
    /// Creates a custom SQL command only processor.
    /// </summary>
    /// <param name="executeSQL">Action that will be called to execute a SQL command without parameters.</param>
    public SqlProcessor( Action<string> executeSQL ) {
      IsCountOnly = false;

      m_ExecuteScalar = (cmd, parameters) => {
        // A null or empty parameter array is accepted; any real parameter is refused.
        if( (parameters != null) && parameters.Any() ) {
          throw DebugHelp.NEW_EXCEPTION( "This SQL processor cannot perform parameterized commands!" );
        } // if...

        executeSQL.Invoke( cmd );

        return null;
      };
      m_PerformQuery = (type, query, parameters) => {
        throw DebugHelp.NEW_EXCEPTION( "This SQL processor cannot perform queries!" );
      };
    } // SqlProcessor constructor
        #endregion Construction

    #region Utility Methods

    #region CreateCountOnlyProcessor
    /// <summary>
    /// Commands do nothing except get counted by ExecuteSqlCommand. Queries go to queryProcessor
    /// only until the first command runs, because both lambdas share the captured bAllowQueries
    /// flag. For example, query, query, command, query runs the first two queries and throws on the
    /// last.
    /// </summary>
    public static SqlProcessor CreateCountOnlyProcessor( SqlProcessor queryProcessor = null ) {
      bool bAllowQueries = queryProcessor != null;

      var result = new SqlProcessor(
        (cmd, parameters) => {
          bAllowQueries = false;
          return 0;
        },
        (type, query, parameters) => {
          if( bAllowQueries ) {
            return queryProcessor.m_PerformQuery( type, query, parameters );
          }
          else if( queryProcessor == null ) {
            throw new InvalidOperationException( "No query processor available!" );
          } else {
            throw new InvalidOperationException( "Queries cannot be performed once a command has executed!" );
          } // if..else
        }
      );

      result.IsCountOnly = true;

      return result;
    } // CreateCountOnlyProcessor
        #endregion CreateCountOnlyProcessor

    #region Simplified query methods

    #region GetDatabaseNames, DoesDatabaseExist, DoesTableExist
    public string[] GetDatabaseNames() {
      // ToArray reads every row at once, so the reader does not stay open after this call returns.
      return SqlQuery<string>( "SELECT name FROM sys.databases;" ).ToArray();
    } // GetDatabaseNames

    public bool DoesDatabaseExist( string databaseName ) {
      // The comparison ignores case and is done in memory on the full list of names.
      return GetDatabaseNames().Any( n => String.Equals( n, databaseName, StringComparison.OrdinalIgnoreCase ) );
    } // DoesDatabaseExist
    #endregion GetDatabaseNames, DoesDatabaseExist, DoesTableExist

    #region DoesTableExist
    /// <summary>
    /// SET NOCOUNT ON suppresses row-count messages, so the batch returns only the one BIT row.
    /// </summary>
    private static readonly string SQL_DoesTableExist = @"
SET NOCOUNT ON;

DECLARE @bExists BIT;

IF( EXISTS
    (
      SELECT 1 
      FROM INFORMATION_SCHEMA.TABLES
      WHERE TABLE_SCHEMA = @schemaName
      AND TABLE_NAME = @tableName
    )
  )
  SET @bExists = 1;
ELSE
  SET @bExists = 0;

SELECT @bExists;
";

    public bool DoesTableExist( string tableName, string schemaName = "dbo" ) {
      // The BIT comes back as bool and goes through the single-value path; Single expects exactly
      // one row.
      return SqlQuery<bool>(
        SQL_DoesTableExist, new object[] {
          DbExtensions.MakeSqlParameter( "@tableName", tableName ),
          DbExtensions.MakeSqlParameter( "@schemaName", schemaName )
        }
      ).Single();
    } // DoesTableExist
    #endregion DoesTableExist

    #region GetDatabaseFiles
    public SqlProcessor.DbFileInfo[] GetDatabaseFiles() {
      // sys.master_files lists the files of every database on the server, and DB_NAME turns each
      // database_id into its name.
      return SqlQuery<DbFileInfo>( @"
SELECT DB_NAME([database_id]) AS [DbName], [physical_name] AS [Path], [Type], [Size]
FROM sys.master_files;
" ).ToArray();
    } // GetDatabaseFiles
    #endregion GetDatabaseFiles

    #region DetachDatabase
    public void DetachDatabase( string databaseName, bool bMustExist = true ) {
      // Only files of the named database are kept, matched without regard to case.
      var dbfiles = GetDatabaseFiles().Where( dbfi => dbfi.DbName.Equals( databaseName, StringComparison.OrdinalIgnoreCase ) ).ToArray();

      if( dbfiles.Any() ) {
        // When every recorded file exists, other sessions are forced off by switching to
        // SINGLE_USER with ROLLBACK IMMEDIATE, then back to MULTI_USER, before the database is
        // detached.
        if( dbfiles.All( dbfi => File.Exists( dbfi.Path ) ) ) { // Database files exist, so must specify that we're to rollback current transactions
          // The name is bracket-quoted with any ] doubled, so a]b becomes [a]]b]; sp_detach_db
          // receives the name as a parameter instead.
          ExecuteSqlCommand( String.Format( @"
ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;
ALTER DATABASE [{0}] SET MULTI_USER WITH ROLLBACK IMMEDIATE;
EXEC sp_detach_db @dbName, 'true';
", databaseName.Replace( "]", "]]" ) ), DbExtensions.MakeSqlParameter( "@dbName", databaseName ) );
        } else { // SQL database may exist but it's a broken link so KISS and just detach
          ExecuteSqlCommand( "EXEC sp_detach_db @dbName, 'true';", DbExtensions.MakeSqlParameter( "@dbName", databaseName ) );
        } // if..else
      } else if( bMustExist ) {
        // With bMustExist false, a database that does not exist is simply ignored.
        throw DebugHelp.NEW_EXCEPTION( "Database \"{0}\" does not exist!", databaseName );
      } // if..else
    } // DetachDatabase
    #endregion DetachDatabase

    #region DropDatabase
    public void DropDatabase( string databaseName, bool bMustExist = true ) {
      // The full file list is kept because the path-based step further down looks for other
      // databases that use the same files.
      var dbfiles = GetDatabaseFiles();
      var matchingFiles = dbfiles.Where( dbfi => dbfi.DbName.Equals( databaseName, StringComparison.OrdinalIgnoreCase ) ).ToArray();

      if( matchingFiles.Any() ) {
        // A DROP of a database whose files are all present also removes those files from disk.
        if( matchingFiles.All( dbfi => File.Exists( dbfi.Path ) ) ) { // Database files exist, so must specify that we're to rollback current transactions
          ExecuteSqlCommand( String.Format( @"
ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;
DROP DATABASE [{0}];
", databaseName.Replace( "]", "]]" ) ) );
        } else { // SQL database may exist but it's a broken link so KISS and just detach
          // When some files are missing, the database is detached and whatever files still exist
          // are deleted directly.
          ExecuteSqlCommand( "EXEC sp_detach_db @dbName, 'true';", DbExtensions.MakeSqlParameter( "@dbName", databaseName ) );

          foreach( var dbfi in matchingFiles.Where( dbfi => File.Exists( dbfi.Path ) ).Select( dbfi => dbfi.Path ) ) {
            File.Delete( dbfi );
          } // foreach...
        } // if..else
      } else if( bMustExist ) {
        throw DebugHelp.NEW_EXCEPTION( "Database \"{0}\" does not exist!", databaseName );
      } // if..else

      // A path-style name such as C:\Data\App.mdf yields C:\Data\App.mdf and C:\Data\App_log.ldf,
      // the same file names CreateBlankDatabase gives such a database.
      if( databaseName.Contains( '\\' ) && Path.IsPathRooted( databaseName ) && Path.GetExtension( databaseName ).Equals( ".mdf", StringComparison.OrdinalIgnoreCase ) ) {
        var directory = Path.GetDirectoryName( databaseName );
        var baseName = Path.GetFileNameWithoutExtension( databaseName );
        var dbFile = Path.Combine( directory, baseName + ".mdf" );
        var logFile = Path.Combine( directory, baseName + "_log.ldf" );

        // Databases registered under a different name that still point at either file are dropped
        // first, with bMustExist false, so the files are released before deletion.
        matchingFiles = dbfiles.Where( dbfi => !dbfi.DbName.Equals( databaseName, StringComparison.OrdinalIgnoreCase ) &&
                                    ( dbfi.Path.Equals( dbFile, StringComparison.OrdinalIgnoreCase ) ||
                                      dbfi.Path.Equals( logFile, StringComparison.OrdinalIgnoreCase ) )
                              ).ToArray();

        foreach( var dbName in matchingFiles.Select( dbfi => dbfi.DbName ).Distinct() ) {
          DropDatabase( dbName, false );
        } // foreach...

        // Both files are deleted whether or not a database with this name was found.
        if( File.Exists( dbFile ) ) {
          File.Delete( dbFile );
        } // if...

        if( File.Exists( logFile ) ) {
          File.Delete( logFile );
        } // if...
      } // if...
    } // DropDatabase
    #endregion DropDatabase

    #region RemoveLogFile
    public void RemoveLogFile( string databaseName ) {
      // Only path-style names, rooted and ending in .mdf, are accepted here.
      if( databaseName.Contains( '\\' ) && Path.IsPathRooted( databaseName ) && Path.GetExtension( databaseName ).Equals( ".mdf", StringComparison.OrdinalIgnoreCase ) ) {
        var directory = Path.GetDirectoryName( databaseName );
        var baseName = Path.GetFileNameWithoutExtension( databaseName );
        var dbFile = Path.Combine( directory, baseName + ".mdf" );
        var logFile = Path.Combine( directory, baseName + "_log.ldf" );

        var logDbFiles = GetDatabaseFiles().Where( dbfi => dbfi.Type == DbFileInfo.FileType.Log && dbfi.DbName.Equals( databaseName, StringComparison.OrdinalIgnoreCase ) )
                                           .ToArray();

        if( logDbFiles.Any() ) {
          // Exactly one log file is expected, at the derived _log.ldf path; any other layout stops
          // the method before the database is changed.
          if( (logDbFiles.Length > 1) || !logDbFiles[0].Path.Equals( logFile, StringComparison.OrdinalIgnoreCase ) ) {
            throw DebugHelp.NEW_EXCEPTION( "Unexpected log file structure!" );
          } // if...

          // The database is detached so its log file is no longer in use and can be deleted; it is
          // not attached again afterwards.
          ExecuteSqlCommand( String.Format( @"
ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;
ALTER DATABASE [{0}] SET MULTI_USER WITH ROLLBACK IMMEDIATE;
EXEC sp_detach_db @dbName, 'true';
", logDbFiles[0].DbName.Replace( "]", "]]" ) ), DbExtensions.MakeSqlParameter( "@dbName", logDbFiles[0].DbName ) );
        } // if...

        if( File.Exists( logFile ) ) {
          File.Delete( logFile );
        } // if...
      } else {
        throw new InvalidOperationException( "Only LocalDB databases can have the log file removed!" );
      } // if..else
    } // RemoveLogFile
    #endregion RemoveLogFile

    #region CreateBlankDatabase
    public void CreateBlankDatabase( string databaseName ) {
      string sqlCmd;

      // For a path-style name, for example C:\Data\App.mdf, the files are placed explicitly:
      // App_dat at C:\Data\App.mdf and App_log at C:\Data\App_log.ldf.
      if( databaseName.Contains( '\\' ) && Path.IsPathRooted( databaseName ) && Path.GetExtension( databaseName ).Equals( ".mdf", StringComparison.OrdinalIgnoreCase ) ) {
        string directoryName = Path.GetDirectoryName( databaseName );
        string baseName = Path.GetFileNameWithoutExtension( databaseName );
        string dbFile = Path.Combine( directoryName, baseName + ".mdf" );
        string logFile = Path.Combine( directoryName, baseName + "_log.ldf" );

        sqlCmd = StringEx.Format( @"
CREATE DATABASE [{DatabaseName}]
ON
(
  NAME = [{BaseName}_dat],
  FILENAME = '{DbFile}'
)
LOG ON
(
  NAME = [{BaseName}_log],
  FILENAME = '{LogFile}'
)
",
          new {
            DatabaseName = databaseName.Replace( "]", "]]" ),
            BaseName = baseName.Replace( "]", "]]" ),
            DbFile = dbFile.Replace( "'", "''" ),
            LogFile = logFile.Replace( "'", "''" )
          } );
      } else {
        // Any other name creates the database with the server's default file locations.
        sqlCmd = String.Format( "CREATE DATABASE [{0}]", databaseName.Replace( "]", "]]" ) );
      } // if..else

      ExecuteSqlCommand( sqlCmd );
    } // CreateBlankDatabase
    #endregion CreateBlankDatabase

    #endregion Simplified query methods

    #region Commit, Rollback
    public void Commit() {
      if( m_Transaction == null ) {
        throw new Exception( "No transaction in progress!" );
      } // if...

      // The transaction is disposed and cleared even if Commit throws, so the processor always
      // ends with no transaction and a second Commit throws.
      try {
        m_Transaction.Commit();
      } finally {
        m_Transaction.Dispose();
        m_Transaction = null;
      } // try..finally
    } // Commit

    public void Rollback() {
      if( m_Transaction == null ) {
        throw new Exception( "No transaction in progress!" );
      } // if...

      // As with Commit, the transaction is cleared even when Rollback fails.
      try {
        m_Transaction.Rollback();
      } finally {
        m_Transaction.Dispose();
        m_Transaction = null;
      } // try..finally
    } // Rollback
    #endregion Commit, Rollback

    #region ExecuteSqlCommand
    public void ExecuteSqlCommand( string sqlCmd, params object[] parameters ) {
      // The result is discarded, and the count grows only after the command returns, so a command
      // that throws is never counted.
      m_ExecuteScalar( sqlCmd, parameters );
      CommandsProcessed++;
    } // ExecuteSqlCommand
    #endregion ExecuteSqlCommand

    #region ExecuteScalar
    public object ExecuteScalar( string sqlCmd, params object[] parameters ) {
      // Unlike ExecuteSqlCommand, this does not change CommandsProcessed.
      return m_ExecuteScalar( sqlCmd, parameters );
    } // ExecuteScalar
    #endregion ExecuteScalar

    #region SqlQuery / SqlQueryEx
    public IEnumerable<T> SqlQuery<T>( string query, params object[] parameters ) {
      // The reader is opened here, at the call; every enumeration of the returned sequence shares
      // it, so the rows can be read through only once.
      var result = m_PerformQuery( typeof( T ), query, parameters );

      return new LambdaEnumerable<T>( () => new LambdaEnumerator<T>( result.GetEnumerator(), null ) );
    } // SqlQuery

    private static readonly ILog log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

    public IEnumerable<T> SqlQueryEx<T>( string query, params object[] parameters ) {
      // Placeholders {Columns} and {Table} in the query are filled from T before it runs, as in
      // "SELECT {Columns} FROM {Table} WHERE Id = @p0".
      return SqlQuery<T>( StringEx.Format( query, new { Columns = DbExtensions.GetEntityColumnList( typeof(T) ),
                                                        Table = DbExtensions.GetTableName( typeof( T ) ) } ),
                          parameters );
    } // SqlQueryEx
    #endregion SqlQuery / SqlQueryEx

    #region ExecuteSqlScript, GetSqlScriptCommandCount
    public static int GetSqlScriptCommandCount( Stream script, Func<string, string> formatter = null ) {
      // No connection is needed: each non-empty batch is only counted. The StreamReader closes the
      // stream when it finishes, so the same stream cannot be passed on to ExecuteSqlScript
      // afterwards.
      var processor = CreateCountOnlyProcessor();

      processor.ExecuteSqlScript( script, formatter );

      return processor.CommandsProcessed;
    } // GetSqlScriptCommandCount

    /// <summary>
    /// Lines equal to GO, ignoring case, split the script into batches that run one at a time
    /// through ProcessSqlScriptCmd. Progress reports the running CommandsProcessed value, which is
    /// never reset here and so keeps adding across calls.
    /// </summary>
    public void ExecuteSqlScript( Stream script, Func<string, string> formatter = null,
                                  Action<int> reportProgress = null, Func<string, object[]> createParameters = null,
                                  CancellationToken? cancellationToken = null ) {
      var sb = new StringBuilder();

      if (formatter == null) {
        formatter = ( sql ) => sql;
      } // if...
      if( createParameters == null ) {
        createParameters = ( cmd ) => new object[ 0 ];
      } // if...
      if( reportProgress != null ) {
        reportProgress( CommandsProcessed );
      } // if...

      // Disposing the reader also closes the script stream.
      using( var reader = new StreamReader( script ) ) {
        while( !reader.EndOfStream ) {
          if( cancellationToken != null ) {
            // Cancellation is checked before each line; batches that already ran are not undone
            // here.
            cancellationToken.Value.ThrowIfCancellationRequested();
          } // if...

          // The formatter runs before the GO test, so a formatted line can become a separator or
          // stop being one.
          string sqlLine = formatter( reader.ReadLine() );

          // Only a line that is exactly GO counts; "GO " with a trailing space or "GO 5" is kept
          // as SQL.
          if( String.Compare( sqlLine, "GO", StringComparison.OrdinalIgnoreCase ) == 0 ) {
            string sqlCmd = sb.ToString();

            ProcessSqlScriptCmd( sqlCmd, createParameters( sqlCmd ) );

            if( reportProgress != null ) {
              reportProgress( CommandsProcessed );
            } // if...

            sb.Clear();
          } else { // Strip any comments
            // Everything from the first "--" on a line is dropped, wherever on the line it
            // appears.
            int idx = sqlLine.IndexOf( "--" );

            if( idx >= 0 ) {
              sqlLine = sqlLine.Substring( 0, idx );
            } // if...

            sb.AppendLine( sqlLine );
          } // if..else
        } // while...
      } // using reader

      {// Process any partial command
        // Text after the last GO forms the final batch. Since blank batches are skipped, "A GO B"
        // gives 2 commands, while "A GO" followed only by blank lines gives 1.
        string sqlCmd = sb.ToString();

        ProcessSqlScriptCmd( sqlCmd, createParameters( sqlCmd ) );

        if( reportProgress != null ) {
          reportProgress( CommandsProcessed );
        } // if...
      }
    } // ExecuteSqlScript

    public bool ProcessSqlScriptCmd( string cmd, params object[] parameters ) {
      // Trimming makes a batch of only whitespace or stripped comments count as empty, so it is
      // neither run nor counted.
      cmd = cmd.Trim();

      bool bExecuted = cmd.Length > 0;

      if( bExecuted ) {
        ExecuteSqlCommand( cmd, parameters );
      } // if...

      return bExecuted;
    } // ProcessSqlScriptCmd
    #endregion ExecuteSqlScript, GetSqlScriptCommandCount

    #region CommandsProcessed
    /// <summary>
    /// Increased by ExecuteSqlCommand; the public setter lets a caller reset or preset the count
    /// before running a script.
    /// </summary>
    public int CommandsProcessed { get; set; }
    #endregion CommandsProcessed

    #region IDisposable interface
    ~SqlProcessor() {
      Dispose( false );
    }

    public void Dispose() {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    protected virtual void Dispose( bool bDisposing ) {
      // A transaction this instance began that is still open is rolled back, and errors are
      // swallowed so disposal always finishes.
      if( m_Transaction != null ) {
        DebugHelp.TRACE( "*** WARNING *** - SqlProcessor rolling back by default\n" );

        try {
          m_Transaction.Rollback();
          m_Transaction.Dispose();
        } catch {
        } // try..catch

        m_Transaction = null;
      } // if...

      if( m_bLogHandlerAdded ) {
        ((SqlConnection)DbConnection).InfoMessage -= DbLogAppender.DbLogHandler;
        m_bLogHandlerAdded = false;
      } // if...

      if( m_Disposables != null ) {
        // Errors from each resource are swallowed so that the later entries are still released.
        foreach( var d in m_Disposables ) {
          if( d != null ) {
            try {
              d.Dispose();
            } catch {
            } // try..catch
          } // if...
        } // for each disposable

        // Clearing the array makes a second Dispose do nothing.
        m_Disposables = null;
      } // if...
    } // Dispose
    #endregion IDisposable interface
    #endregion Utility Methods
  } // class SqlProcessor
} // namespace CmnDatabaseExt
