/*
 * Stand-in for the operations of PrilelixDatabaseUtility.exe (see Program.cs): each operation
 * runs as a task on a small in-memory database (user accounts, the logged-in user, packaged
 * changes, the schema number) and is tracked by a Guid until the client has read its result,
 * which is {"ReturnValue": ...} as the helper answers. There are no windows, so activation does
 * nothing beyond checking the operation. A site-licence request is always refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PrilelixSyncClientLib;

namespace PrilelixDatabaseUtility
{
    internal class Database
    {
        public readonly List<PrilelixUserInfo> Users = new List<PrilelixUserInfo>();
        public readonly Dictionary<string, string> Passwords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<string> PackagedChanges = new List<string>();
        public PrilelixUserInfo LoggedIn;
        public int Schema = ConstDef.Num.PRILELIX_MAX_SYNCH_SCHEMA;

        public Database()
        {
            AddUser("admin", "admin", "Administrator", 0);
        }

        public void AddUser(string userName, string password, string fullName, int privilege)
        {
            Users.Add(new PrilelixUserInfo { m_UserGUID = Guid.NewGuid().ToString(), m_RegionGUID = Guid.Empty.ToString(), m_UserName = userName, m_FullName = fullName, m_Privilege = privilege });
            Passwords[userName] = password;
        }

        public PrilelixUserInfo FindUser(string userGUID)
        {
            var user = Users.FirstOrDefault(u => u.m_UserGUID == userGUID);
            if (user == null) throw new Exception("Unknown user account \"" + userGUID + "\"!");
            return user;
        }
    }

    internal abstract class ServiceBase : IBaseIPC
    {
        protected readonly Database m_Database;
        private readonly Dictionary<Guid, Task<JToken>> m_Operations = new Dictionary<Guid, Task<JToken>>();
        private DateTime m_LastActive = DateTime.UtcNow;
        private TimeSpan m_KeepAliveTimeout = TimeSpan.FromSeconds(60);

        protected ServiceBase(Database database)
        {
            m_Database = database;
        }

        /// <summary>
        /// Starts an operation; it takes a moment, so a client sees it running before it completes.
        /// </summary>
        protected Guid StartOperation(Func<JToken> operation)
        {
            var id = Guid.NewGuid();
            var task = Task.Run(async () =>
            {
                await Task.Delay(300);
                lock (m_Database) return operation();
            });
            lock (m_Operations) m_Operations.Add(id, task);
            return id;
        }

        private Task<JToken> GetOperation(Guid operationID)
        {
            lock (m_Operations)
            {
                if (!m_Operations.TryGetValue(operationID, out var task)) throw new Exception("Unknown operation!");
                return task;
            }
        }

        public void KeepAlive() { lock (m_Operations) m_LastActive = DateTime.UtcNow; }
        public void SetKeepAliveTimeout(int seconds) { lock (m_Operations) m_KeepAliveTimeout = TimeSpan.FromSeconds(seconds); }
        public bool IsComplete(Guid operationID) { return GetOperation(operationID).IsCompleted; }

        public string GetResults(Guid operationID)
        {
            var result = new JObject();
            var value = GetOperation(operationID).GetAwaiter().GetResult();
            if (value != null) result["ReturnValue"] = value;
            return result.ToString();
        }

        public int GetProcessID() { return PrilelixSyncClientLib.Extensions.ProcessID; }
        public void Activate(Guid operationID) { GetOperation(operationID); }
        public void GetActivatePermission(Guid operationID, int processID) { GetOperation(operationID); }
        public void CloseWindow(Guid operationID) { GetOperation(operationID); }

        public async Task WaitForClientAsync()
        {
            while (true)
            {
                await Task.Delay(200);
                lock (m_Operations)
                {
                    if (DateTime.UtcNow - m_LastActive > m_KeepAliveTimeout) return;
                }
            }
        }
    }

    internal sealed class StartupService : ServiceBase, IStartupIPC
    {
        private SyncService m_Sync;
        private SyncOperationIPC_Host m_SyncHost;

        public StartupService(Database database) : base(database) { }

        public Guid Start(WindowPos? ownerCenter, string pipeName)
        {
            return StartOperation(() =>
            {
                if (m_Sync != null) throw new Exception("The helper has been started already!");
                m_Sync = new SyncService(m_Database);
                m_SyncHost = new SyncOperationIPC_Host(pipeName, m_Sync);
                return null;
            });
        }

        public async Task WaitForSyncClientAsync()
        {
            if (m_Sync == null) return;
            await m_Sync.WaitForClientAsync();
            m_SyncHost.Dispose();
        }
    }

    internal sealed class SyncService : ServiceBase, ISyncOperationIPC
    {
        public SyncService(Database database) : base(database) { }

        public Guid Logout(WindowPos? ownerCenter)
        {
            return StartOperation(() => { m_Database.LoggedIn = null; return null; });
        }

        public Guid GetLoginState(WindowPos? ownerCenter)
        {
            return StartOperation(() => JToken.FromObject(new PrilelixLocalLoginState { CachedCredentials = m_Database.LoggedIn }));
        }

        public Guid PerformLogin(WindowPos? ownerCenter, string userName, string password)
        {
            return StartOperation(() => Login(userName, password));
        }

        public Guid SwitchUserDlg(WindowPos? ownerCenter, string userName, string password)
        {
            return StartOperation(() => Login(userName, password) ?? (m_Database.LoggedIn == null ? null : JToken.FromObject(m_Database.LoggedIn)));
        }

        /// <summary>
        /// A wrong name or password, or a deleted or disabled account, logs nobody in and answers null.
        /// </summary>
        private JToken Login(string userName, string password)
        {
            var user = m_Database.Users.FirstOrDefault(u => string.Equals(u.m_UserName, userName, StringComparison.OrdinalIgnoreCase));
            if (user == null || user.m_bDeleted || user.m_bAccountDisabled || m_Database.Passwords[user.m_UserName] != password) return null;
            m_Database.LoggedIn = user;
            return JToken.FromObject(user);
        }

        public Guid ConfigureLoginDlg(WindowPos ownerCenter)
        {
            return StartOperation(() => null);
        }

        public Guid GetUserAccounts(WindowPos ownerCenter, string regionGUID)
        {
            return StartOperation(() => JToken.FromObject(m_Database.Users.Where(u => string.IsNullOrEmpty(regionGUID) || u.m_RegionGUID == regionGUID).ToArray()));
        }

        /// <summary>
        /// The account is opened for editing; read-only, nothing can be saved and it answers false.
        /// </summary>
        public Guid EditUserAccount(WindowPos ownerCenter, string userGUID, bool bReadOnly)
        {
            return StartOperation(() => JToken.FromObject(m_Database.FindUser(userGUID) != null && !bReadOnly));
        }

        public Guid DeleteUserAccount(WindowPos ownerCenter, string userGUID)
        {
            return StartOperation(() =>
            {
                var user = m_Database.FindUser(userGUID);
                user.m_bDeleted = true;
                user.m_DeleteInfo = "Deleted by " + (m_Database.LoggedIn?.m_UserName ?? "nobody");
                return null;
            });
        }

        public Guid RestoreUserAccount(WindowPos ownerCenter, string userGUID)
        {
            return StartOperation(() =>
            {
                var user = m_Database.FindUser(userGUID);
                user.m_bDeleted = false;
                user.m_DeleteInfo = null;
                return null;
            });
        }

        public Guid ValidateSchema(WindowPos? ownerCenter, int minSchema, int maxSchema)
        {
            return StartOperation(() =>
            {
                if (m_Database.Schema < minSchema || m_Database.Schema > maxSchema)
                    throw new Exception(string.Format("The database schema {0} is outside {1} to {2}!", m_Database.Schema, minSchema, maxSchema));
                return JToken.FromObject(m_Database.Schema);
            });
        }

        /// <summary>
        /// Changes are packaged, and synced, only for a logged-in user.
        /// </summary>
        public Guid PackageChanges(WindowPos ownerCenter, string description = null)
        {
            return StartOperation(() =>
            {
                if (m_Database.LoggedIn == null) return JToken.FromObject(false);
                m_Database.PackagedChanges.Add(description ?? "");
                return JToken.FromObject(true);
            });
        }

        public Guid Sync(WindowPos ownerCenter)
        {
            return StartOperation(() =>
            {
                if (m_Database.LoggedIn == null) return JToken.FromObject(false);
                m_Database.PackagedChanges.Clear();
                return JToken.FromObject(true);
            });
        }

        public Guid HandleSiteLicenseRequest(WindowPos? ownerCenter, byte[] reqData, bool bSilent = false)
        {
            return StartOperation(() => null);
        }
    }
}
