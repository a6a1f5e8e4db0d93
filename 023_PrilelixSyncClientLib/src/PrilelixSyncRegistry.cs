/*
 * Keeps a newest-first list of connection strings for each application in the current user's
 * registry. Each list is one multi-string value under a Settings key, and the key path has the
 * application name substituted in. Each public Get/Update pair reads or updates one list. Reads
 * parse every stored string into a SyncConnectionSpec and drop the ones that don't parse. Writes
 * put the new connection first, remove earlier copies of it and cap the list at ten entries.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using CmnDatabaseExt;

using CmnGeneral;

namespace PrilelixSyncClientLib
{
    public static class PrilelixSyncRegistry
    {
        private static readonly string APP_NAME_TAG = @"{PrilelixAppName}";
        /// <summary>
        /// The app-name tag is replaced with the caller's appName on every read and write, so each
        /// application gets its own Settings key.
        /// </summary>
        private static readonly string REG_KEY_NAME = @"HKEY_CURRENT_USER\Software\Example Software Co" + @"\" + APP_NAME_TAG + @"\Settings";

        private static readonly string REG_MASTERS = @"Master Connection Strings";
        private static readonly string REG_LOCAL_DBS = @"Local DB Connection Strings";
        private static readonly string REG_INTERMEDIATE_DBS = @"Intermediate DB Connection Strings";

        private static readonly string REG_MASTER_DBS = @"Master Database Connections";

        /// <summary>
        /// Upper bound on stored entries per list, counting the newly added one.
        /// </summary>
        private const int KEEP_LAST_COUNT = 10;

        public static SyncConnectionSpec[] GetRecentMasterConnections(string appName)
        {
            return GetRecentConnections(appName, REG_MASTERS);
        }

        public static void UpdateRecentMasterConnections(string appName, SyncConnectionSpec connection)
        {
            UpdateRecentConnection(appName, REG_MASTERS, connection);
        }

        public static SqlConnectionString[] GetRecentLocalConnections(string appName)
        {
            var connections = GetRecentConnections(appName, REG_LOCAL_DBS);
            // Entries that parse but carry no DbConnectionString are left out. A missing registry
            // value yields null rather than an empty array.
            return connections?.Select(c => c.DbConnectionString)?.Where(c => c != null)?.ToArray();
        }

        public static void UpdateRecentLocalConnections(string appName, SqlConnectionString connection)
        {
            UpdateRecentConnection(appName, REG_LOCAL_DBS, (SyncConnectionSpec)connection);
        }

        public static SqlConnectionString[] GetRecentIntermediateConnections(string appName)
        {
            var connections = GetRecentConnections(appName, REG_INTERMEDIATE_DBS);
            return connections?.Select(c => c.DbConnectionString)?.Where(c => c != null)?.ToArray();
        }

        public static void UpdateRecentIntermediateConnections(string appName, SqlConnectionString connection)
        {
            UpdateRecentConnection(appName, REG_INTERMEDIATE_DBS, (SyncConnectionSpec)connection);
        }

        public static SqlConnectionString[] GetRecentMasterDbConnections(string appName)
        {
            var connections = GetRecentConnections(appName, REG_MASTER_DBS);
            return connections?.Select(c => c.DbConnectionString)?.Where(c => c != null)?.ToArray();
        }

        public static void UpdateRecentMasterDbConnections(string appName, SqlConnectionString connection)
        {
            UpdateRecentConnection(appName, REG_MASTER_DBS, (SyncConnectionSpec)connection);
        }

        private static SyncConnectionSpec[] GetRecentConnections(string appName, string valueName)
        {
            // Returns null when the value is absent or is not a string[], so callers must treat
            // null as having no history.
            if (!(CmnGeneral.Registry32.GetValue(REG_KEY_NAME.Replace(APP_NAME_TAG, appName), valueName, null) is string[] strValue)) return null;

            // Strings that TryParse cannot turn into a connection are dropped by the null filter
            // below instead of failing the whole read.
            return strValue.Select(connectionString => { SyncConnectionSpec.TryParse(connectionString, out var connection); 
                                                         return connection; })?.Where(c => c != null)?.ToArray();
        }

        private static void UpdateRecentConnection(string appName, string valueName, SyncConnectionSpec connection)
        {
            var keyName = REG_KEY_NAME.Replace(APP_NAME_TAG, appName);

            var connections = new System.Collections.Generic.List<SyncConnectionSpec>(KEEP_LAST_COUNT);
            connections.Add(connection);

            var prevConnections = GetRecentConnections(appName, valueName);
            // Duplicates are matched by their ToString text. Example: stored [A, B, C] and B is
            // added, which gives [B, A, C]. With ten stored entries plus a new one, only the first
            // nine old entries are kept, for ten in total.
            if (prevConnections != null) connections.AddRange(prevConnections.Where(r => r.ToString() != connection.ToString()).Take(KEEP_LAST_COUNT - 1));

            // Overwrites the whole value as a multi-string, so the stored order is always newest
            // first.
            Registry32.SetValue(keyName, valueName, connections.Select(c => c.ToString())?.ToArray(), RegistryValueKind.MultiString);
        }
    }
}
