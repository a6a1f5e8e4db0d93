/*
 * Passes the informational messages of a SQL Server connection (PRINT output, low-severity
 * errors) to log4net, one entry per message.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using log4net;

namespace CmnDatabaseExt {

  public static class DbLogAppender {

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public static void DbLogHandler(Object sender, SqlInfoMessageEventArgs e) {
      foreach (SqlError error in e.Errors) {
        log.InfoFormat("SQL {0} (class {1}, line {2}): {3}", error.Number, error.Class, error.LineNumber, error.Message);
      }
    }
  }

}
