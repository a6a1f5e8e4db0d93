/*
 * Tests the sync client library end to end: a client built with the helper executable's path,
 * whose operations must go through pipes to that helper; parsing of connection specs and picking a
 * master from a local sync web server; the per-user registry list of recent connections; and
 * log4net setup under the common application data folder. Each test makes its own names from
 * GUIDs, free ports and temp folders, and removes what it created in finally blocks. The first
 * test depends on the helper keeping login and account state across calls on one client, so the
 * order of its calls matters.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CmnGeneral;
using Microsoft.Win32;
using PrilelixSyncClientLib;
using Xunit;

namespace Tests
{
    [Collection("Libraries")]
    public class SyncClientTests
    {
        /// <summary>
        /// Zero owner handle passed as the first argument of every client call, since the tests
        /// have no window to give.
        /// </summary>
        static readonly IntPtr NoOwner = IntPtr.Zero;

        [Fact]
        public async Task EveryOperationGoesThroughThePipesToTheHelper()
        {
            // Each test builds its own client, and the using block disposes it when the test ends,
            // even after a failed assert.
            using (var client = new EnhancedSyncClient_HWND("SyncClientTests", StandIns.PathOf("PrilelixDatabaseUtility.exe")))
            {
                // These three calls fix the logged-out baseline: no cached credentials, null
                // instead of an exception for a wrong password, and false when packaging changes
                // before login.
                Assert.Null((await client.GetLoginStateAsync(NoOwner)).CachedCredentials);
                Assert.Null(await client.PerformLoginAsync(NoOwner, "admin", "wrong"));
                Assert.False(await client.PackageChangesAsync(NoOwner, "before login"));

                // The returned account record and its GUID are used by the switch-user, list,
                // edit, delete and restore calls below, so those calls depend on this login.
                var admin = await client.PerformLoginAsync(NoOwner, "admin", "admin");
                Assert.Equal("Administrator", admin.m_FullName);
                Assert.Equal("admin", (await client.GetLoginStateAsync(NoOwner)).CachedCredentials.m_UserName);
                // Switching to an unknown user with a bad password leaves the admin logged in, so
                // the admin's GUID comes back.
                Assert.Equal(admin.m_UserGUID, (await client.SwitchUserDlgAsync(NoOwner, "nobody", "x")).m_UserGUID);
                await client.ConfigureLoginDlgAsync(NoOwner);

                // A null filter lists every account, here only the admin; a fresh random GUID as
                // the filter matches nothing and gives an empty list rather than null or an error.
                var accounts = await client.GetUserAccountsAsync(NoOwner, null);
                Assert.Equal(new[] { admin.m_UserGUID }, accounts.Select(a => a.m_UserGUID));
                Assert.Empty(await client.GetUserAccountsAsync(NoOwner, Guid.NewGuid().ToString()));
                // On the same account, passing false returns true and passing true returns false.
                Assert.True(await client.EditUserAccountAsync(NoOwner, admin.m_UserGUID, false));
                Assert.False(await client.EditUserAccountAsync(NoOwner, admin.m_UserGUID, true));
                // Deleting is a soft delete: the account stays listed with m_bDeleted set, and
                // restoring clears the flag, so Single() finds exactly one account both times.
                await client.DeleteUserAccountAsync(NoOwner, admin.m_UserGUID);
                Assert.True((await client.GetUserAccountsAsync(NoOwner, null)).Single().m_bDeleted);
                await client.RestoreUserAccountAsync(NoOwner, admin.m_UserGUID);
                Assert.False((await client.GetUserAccountsAsync(NoOwner, null)).Single().m_bDeleted);

                // Asking for the whole supported schema range returns its upper bound.
                Assert.Equal(ConstDef.Num.PRILELIX_MAX_SYNCH_SCHEMA, await client.ValidateSchemaAsync(NoOwner, ConstDef.Num.PRILELIX_MIN_SYNCH_SCHEMA, ConstDef.Num.PRILELIX_MAX_SYNCH_SCHEMA));
                // Once logged in, packaging changes and syncing both succeed, and a site-license
                // request with arbitrary bytes gets a null reply.
                Assert.True(await client.PackageChangesAsync(NoOwner, "changes"));
                Assert.True(await client.SyncAsync(NoOwner));
                Assert.Null(await client.HandleSiteLicenseRequestAsync(NoOwner, new byte[] { 1, 2, 3 }));

                // After logout the cached credentials are gone, which is the same state the test
                // checked before logging in.
                await client.LogoutAsync(NoOwner);
                Assert.Null((await client.GetLoginStateAsync(NoOwner)).CachedCredentials);
            }
        }

        [Fact]
        public async Task ErrorsOnTheFarSideAreThrownToTheCaller()
        {
            using (var client = new EnhancedSyncClient_HWND("SyncClientTests", StandIns.PathOf("PrilelixDatabaseUtility.exe")))
            {
                // Errors from the helper reach the caller as a plain Exception that keeps the far
                // side's message word for word, so the test can match both the exact type and the
                // text.
                var ex = await Assert.ThrowsAsync<Exception>(() => client.EditUserAccountAsync(NoOwner, "no-such-user", false));
                Assert.Equal("Unknown user account \"no-such-user\"!", ex.Message);
                ex = await Assert.ThrowsAsync<Exception>(() => client.ValidateSchemaAsync(NoOwner, 1, 2));
                Assert.Contains("outside 1 to 2", ex.Message);
            }
        }

        [Fact]
        public async Task ConnectionSpecsParseAndPickTheMasterThatAnswers()
        {
            // A spec is one or more URIs each in braces, a single bare URI, or a database
            // connection string, and ToString gives back the braced form unchanged. An unclosed
            // brace or empty braces make TryParse return false instead of throwing.
            Assert.True(SyncConnectionSpec.TryParse("{http://a.example/}{http://b.example/sync}", out var two));
            Assert.Equal(2, two.Uris.Length);
            Assert.Equal("{http://a.example/}{http://b.example/sync}", two.ToString());
            Assert.Single(SyncConnectionSpec.Parse("https://a.example/").Uris);
            // A string that is not a URI becomes a local spec, and its DbConnectionString gives
            // the database name, here Sync.
            var db = SyncConnectionSpec.Parse("server=local;database=Sync");
            Assert.False(db.IsRemote);
            Assert.Equal("Sync", db.DbConnectionString.GetDatabaseName());
            Assert.False(SyncConnectionSpec.TryParse("{http://a.example/", out _));
            Assert.False(SyncConnectionSpec.TryParse("{}", out _));

            // StartSyncServer serves this unique temp folder on a free loopback port and returns
            // only after the server prints its "Listening on" line.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SyncClientTests" + Guid.NewGuid().ToString("N"))).FullName;
            var server = StandIns.StartSyncServer(folder, out string url);
            try
            {
                // A port is bound and released at once, so nothing listens there and the URL built
                // from it refuses connections.
                var deadPort = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                deadPort.Start();
                var dead = "http://127.0.0.1:" + ((System.Net.IPEndPoint)deadPort.LocalEndpoint).Port + "/";
                deadPort.Stop();

                // With the dead master listed first and the live one second, SelectMasterAsync
                // skips the one that does not answer; with only the dead one it throws.
                var spec = SyncConnectionSpec.Parse("{" + dead + "}{" + url + "}");
                Assert.Equal(new Uri(url), await spec.SelectMasterAsync());
                await Assert.ThrowsAsync<Exception>(() => SyncConnectionSpec.Parse(dead).SelectMasterAsync());
            }
            finally
            {
                // The server process is killed before the folder it serves is deleted.
                StandIns.Stop(server);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RecentConnectionsKeepTheLastTenNewestFirst()
        {
            // A unique application name gives a fresh registry subkey on every run, so the first
            // read finds nothing and returns null rather than an empty list.
            var app = "SyncClientTests" + Guid.NewGuid().ToString("N");
            try
            {
                Assert.Null(PrilelixSyncRegistry.GetRecentMasterConnections(app));
                // Adding m0 to m10 and then m5 again keeps ten entries: m0 falls off as the
                // oldest, and m5 moves to the front instead of appearing twice, which gives the
                // order m5, m10, m9.
                for (int i = 0; i < 11; i++)
                    PrilelixSyncRegistry.UpdateRecentMasterConnections(app, SyncConnectionSpec.Parse("http://m" + i + ".example/"));
                PrilelixSyncRegistry.UpdateRecentMasterConnections(app, SyncConnectionSpec.Parse("http://m5.example/"));

                var recent = PrilelixSyncRegistry.GetRecentMasterConnections(app).Select(c => c.ToString()).ToArray();
                Assert.Equal(10, recent.Length);
                Assert.Equal(new[] { "http://m5.example/", "http://m10.example/", "http://m9.example/" }, recent.Take(3));
                Assert.DoesNotContain("http://m0.example/", recent);
                Assert.Equal(10, recent.Distinct().Count());

                // A local connection string is read back in normalized form, with server and
                // database rewritten as Data Source and Initial Catalog.
                PrilelixSyncRegistry.UpdateRecentLocalConnections(app, "server=local;database=Sync");
                Assert.Equal("Data Source=local;Initial Catalog=Sync", PrilelixSyncRegistry.GetRecentLocalConnections(app).Single().ToString());
            }
            finally
            {
                // Removes the test's subkey under the current user's Software key; false means no
                // error if the key was never created.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Example Software Co\" + app, false);
            }
        }

        [Fact]
        public void ConfigureLog4netWritesUnderTheApplicationsLogFolder()
        {
            var app = "SyncClientTests" + Guid.NewGuid().ToString("N");
            // Writes a config file beside the test assembly's original path with a .log4net.config
            // extension. Its file appender writes to the LogFolderPath property, which
            // ConfigureLog4net must set.
            var config = Path.ChangeExtension(typeof(SyncClientTests).Assembly.GetOriginalAssemblyPath(), ".log4net.config");
            File.WriteAllText(config, @"<log4net>
  <appender name=""File"" type=""log4net.Appender.FileAppender"">
    <file type=""log4net.Util.PatternString"" value=""%property{LogFolderPath}/sync.log"" />
    <layout type=""log4net.Layout.PatternLayout""><conversionPattern value=""%message%newline"" /></layout>
  </appender>
  <root><level value=""INFO"" /><appender-ref ref=""File"" /></root>
</log4net>");
            // The assert expects LogFolderPath to be the LogFiles subfolder of this application's
            // folder under the common application data folder.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), app);
            try
            {
                Logging.ConfigureLog4net(app);
                // Shutting down the repository flushes and closes the file appender, so the log
                // can be read here and deleted afterwards.
                log4net.LogManager.ShutdownRepository(typeof(SyncClientTests).Assembly);
                Assert.Contains("log4net initialized for Tests", File.ReadAllText(Path.Combine(folder, "LogFiles", "sync.log")));
            }
            finally
            {
                // Resetting drops the test's appender, so later logging from this assembly does
                // not go to the deleted file.
                log4net.LogManager.ResetConfiguration(typeof(SyncClientTests).Assembly);
                File.Delete(config);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
