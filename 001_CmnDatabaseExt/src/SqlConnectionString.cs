/*
 * Holds a SQL Server connection string in two forms. Full is the complete, normalised string.
 * Short (also returned by ToString) strips the settings that Expand adds by default. Expand turns
 * a config entry name, a partial connection string or a file path into a full string. Collapse
 * reverses this, so a collapsed value expands back to an equivalent string. Strings convert
 * implicitly through ConnectionStringCreator.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using CmnGeneral;

namespace CmnDatabaseExt {

  [DataContract()]
  public class SqlConnectionString {

    /// <summary>
    /// Used by Expand for bare file paths and by Collapse to decide when to reduce a string to just
    /// a database name or file.
    /// </summary>
    public static String DefaultLocalDbServer = @"(LocalDB)\v11.0";

    /// <summary>
    /// Null stays null instead of becoming an empty instance.
    /// </summary>
    public static implicit operator SqlConnectionString(String connectionString) {
      if (connectionString != null) return ConnectionStringCreator(connectionString);
      return null;
    }

    public static bool IsNullOrEmpty(SqlConnectionString connectionString) {
      return (connectionString == null) || connectionString.IsEmpty;
    }

    /// <summary>
    /// Swapping this factory makes implicit conversions create a subclass, which can override
    /// Expand and Collapse.
    /// </summary>
    public static Func<String, SqlConnectionString> ConnectionStringCreator = (c) => new SqlConnectionString(c);

    public String Full {get;protected set;}
    public String Short {get {return Collapse(Full);}}

    /// <summary>
    /// Serialization stores the full string. Setting it runs Expand again.
    /// </summary>
    [DataMember()]
    public String Default {get {return Full;}set {Full = Expand(value);}}

    public bool IsEmpty {get {return Full.Length == 0;}}

    public bool IsLocalDB {
      get {return Full.ToLowerInvariant().Contains("(localdb)");}
    }

    public SqlConnectionString() {
      Full = "";
    }

    public SqlConnectionString(String nameOrConnectionString) {
      Full = Expand(nameOrConnectionString);
    }

    public SqlConnectionString(SqlConnectionString connectionString) {
      Full = connectionString.Full;
    }

    /// <summary>
    /// Drops the database and attach file, leaving a string that connects to the server only.
    /// </summary>
    public String GetServerConnection() {
      var sb = new SqlConnectionStringBuilder(Full);
      sb.Remove("Initial Catalog");
      sb.Remove("AttachDBFilename");
      return sb.ConnectionString;
    }

    /// <summary>
    /// An attached file path takes precedence over Initial Catalog.
    /// </summary>
    public String GetDatabaseName() {
      var sb = new SqlConnectionStringBuilder(Full);
      String databaseName = sb.AttachDBFilename;
      if (String.IsNullOrEmpty(databaseName)) {
        databaseName = sb.InitialCatalog;
      }
      return databaseName;
    }

    public override String ToString() {
      return Collapse(Full);
    }

    /// <summary>
    /// On the default LocalDB server with integrated security, only the file or catalog name is
    /// kept. Otherwise it removes the false Encrypt and TrustServerCertificate flags, credentials
    /// under integrated security, MARS when on, and a 60-second timeout. These are the values
    /// Expand adds back.
    /// </summary>
    protected virtual String Collapse(String fullConnectionString) {
      String collapsedConnectionString = "";
      if (fullConnectionString != null) {
        var sb = new SqlConnectionStringBuilder(fullConnectionString);
        if (sb.DataSource.Equals(DefaultLocalDbServer, StringComparison.OrdinalIgnoreCase) && sb.IntegratedSecurity) {
          collapsedConnectionString = sb.AttachDBFilename;
          if (String.IsNullOrEmpty(collapsedConnectionString)) {
            collapsedConnectionString = sb.InitialCatalog;
          }
        } else {
          if (!sb.Encrypt) sb.Remove("Encrypt");
          if (!sb.TrustServerCertificate) sb.Remove("TrustServerCertificate");
          if (sb.IntegratedSecurity) {
            sb.Remove("Integrated Security");
            sb.Remove("User ID");
            sb.Remove("Password");
          }
          if (sb.MultipleActiveResultSets) sb.Remove("MultipleActiveResultSets");
          if (sb.ConnectTimeout == 60) sb.Remove("Connection Timeout");
          collapsedConnectionString = sb.ConnectionString;
        }
      }
      return collapsedConnectionString;
    }

    /// <summary>
    /// Example: "Server=x;Database=y" has a server key and no user or integrated security key. It
    /// gains ";integrated security=True;MultipleActiveResultSets=True;Connection Timeout=60". A
    /// value with no ';', '=', '\', '/' or '.' is a database name on the default LocalDB server,
    /// as Collapse leaves it.
    /// </summary>
    protected virtual String Expand(String nameOrConnectionString) {
      if (String.IsNullOrEmpty(nameOrConnectionString)) {
        nameOrConnectionString = "";
      } else if (nameOrConnectionString.StartsWith("name=", StringComparison.Ordinal)) {
        nameOrConnectionString = ConfigurationManager.ConnectionStrings[nameOrConnectionString.Substring(5)].ConnectionString;
      }
      // A ';' or '=' marks the value as a connection string, not a path.
      if (nameOrConnectionString.IndexOfAny(new char[] {';', '='}) >= 0) {
        nameOrConnectionString = nameOrConnectionString.TrimEnd();
        // One trailing semicolon is removed so that Split does not yield an empty last entry.
        if (nameOrConnectionString[nameOrConnectionString.Length - 1] == ';') nameOrConnectionString = nameOrConnectionString.Substring(0, nameOrConnectionString.Length - 1);
        // Only a lowercased copy is used for key lookups. The returned string keeps its original
        // case.
        var pairs = nameOrConnectionString.ToLowerInvariant().Split(';');
        Func<String, KeyValuePair<String, String>> getKeyPairs = (s) => {
          int k = s.IndexOf('=');
          if (k >= 0) {
            var key = s.Substring(0, k);
            var value = s.Substring(k+1);
            return new KeyValuePair<String, String>(key.Trim(), value.Trim());
          }
          return new KeyValuePair<String, String>(s.Trim(), null);
        };
        var keyValues = from c in pairs select getKeyPairs(c);
        var keyValuePairs = new Dictionary<String, String>();
        // Dictionary.Add throws if a key appears twice.
        foreach (var kvp in keyValues) keyValuePairs.Add(kvp.Key, kvp.Value);
        // A string without a server key is taken to start with the server name, so
        // "myserver;initial catalog=db" becomes "data source=myserver;...".
        if (!keyValuePairs.ContainsKey("data source") && !keyValuePairs.ContainsKey("server")) nameOrConnectionString = "data source=" + nameOrConnectionString;
        if (!keyValuePairs.ContainsKey("integrated security")) {
          // Any key containing "user" (such as "user id"), or "uid", counts as SQL credentials and
          // suppresses integrated security.
          if (!keyValuePairs.Any(s => s.Key.Contains("user") || s.Key == "uid")) {
            nameOrConnectionString += ";integrated security=True";
          }
        }
        if (!keyValuePairs.ContainsKey("multipleactiveresultsets")) nameOrConnectionString += ";MultipleActiveResultSets=True";
        if (!keyValuePairs.ContainsKey("connection timeout") && !keyValuePairs.ContainsKey("connect timeout") && !keyValuePairs.ContainsKey("timeout")) nameOrConnectionString += ";Connection Timeout=60";
      } else if (nameOrConnectionString.IndexOfAny(new char[] {'\\', '/', '.'}) >= 0) {
        nameOrConnectionString = $"data source={DefaultLocalDbServer};AttachDbFilename={System.IO.Path.GetFullPath(nameOrConnectionString)};integrated security=True;MultipleActiveResultSets=True;Connection Timeout=60;";
      } else if (nameOrConnectionString.Length > 0) {
        nameOrConnectionString = $"data source={DefaultLocalDbServer};initial catalog={nameOrConnectionString};integrated security=True;MultipleActiveResultSets=True;Connection Timeout=60;";
      }
      return nameOrConnectionString;
    }

  }

}
