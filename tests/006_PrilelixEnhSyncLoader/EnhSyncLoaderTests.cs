/*
 * Tests the loader program's internal ClientLoader and ClientCache through reflection: downloading
 * a client from the first master that answers, checking and trimming the on-disk cache, launching
 * the cached helper with JSON arguments, and updating in the background after a launch from the
 * cache. Each fact runs inside WithCache, which points XDG_DATA_HOME at a fresh temporary folder
 * so the loader's cache is created under RaldaVo/EnhancedSync there, then restores the variable
 * and deletes the folder. The helpers write ClientCache.json and read-only files under
 * ClientBinaries/<manifest id>/, which is the layout the assertions expect the loader to produce.
 * The static constructor installs the WPF type names before the loader assembly is loaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CmnWebAPI;
using Newtonsoft.Json.Linq;
using PrilelixSyncClientLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 006's loader and cache, reached by reflection (its classes are internal to the program), with
    /// the cache under a temporary XDG_DATA_HOME, Mono's local application data folder.
    /// </summary>
    public class EnhSyncLoaderTests
    {
        static readonly Assembly Loader;
        static readonly Type ClientLoader;

        /// <summary>
        /// Install must run before Assembly.Load so that the loader's references to WPF assemblies
        /// resolve to the in-memory types that WpfTypeNames registers.
        /// </summary>
        static EnhSyncLoaderTests()
        {
            WpfTypeNames.Install();
            Loader = Assembly.Load("PrilelixEnhSyncLoader");
            ClientLoader = Loader.GetType("PrilelixEnhSyncLoader.ClientLoader", true);
        }

        static async Task<object> Call(string method, params object[] args)
        {
            // Finds a static method by name, public or not, and awaits the returned Task, so a
            // failure inside the task reaches the caller as its own exception type. The result
            // type is unknown here, so Result is read by reflection.
            var task = (Task)ClientLoader.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
            await task;
            return task.GetType().GetProperty("Result")?.GetValue(task);
        }

        sealed class Progress : IProgress<float>
        {
            public readonly List<float> Reports = new List<float>();
            /// <summary>
            /// The list is locked because reports may come from other threads while the test is
            /// running.
            /// </summary>
            public void Report(float value) { lock (Reports) Reports.Add(value); }
        }

        /// <summary>
        /// Runs the test with an empty cache root; returns the cache folder.
        /// </summary>
        static async Task WithCache(Func<string, Task> test)
        {
            // A new uniquely named folder, so each fact starts with an empty cache.
            var home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "EnhSyncLoaderTests" + Guid.NewGuid().ToString("N"))).FullName;
            // Saved so the finally block can put it back. Setting the variable to null removes it.
            var previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            try
            {
                // The path where the loader is expected to put its cache, given the XDG_DATA_HOME
                // set above.
                await test(Path.Combine(home, "RaldaVo", "EnhancedSync"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
                // Cache files are left read-only by both the loader and CachedManifest, so their
                // attributes are cleared before the recursive delete.
                foreach (var file in Directory.GetFiles(home, "*", SearchOption.AllDirectories))
                    File.SetAttributes(file, FileAttributes.Normal);
                Directory.Delete(home, true);
            }
        }

        /// <summary>
        /// Puts the files into the cache folder of a manifest, read-only as the loader leaves them,
        /// and returns the manifest as the cache file holds it.
        /// </summary>
        static JObject CachedManifest(string cacheRoot, Guid id, DateTime lastUsed, IEnumerable<(string Name, byte[] Data)> files)
        {
            // Each file is written to ClientBinaries/<id>/<name> and recorded with its size, time
            // and SHA-256 hash. The loader checks the copies on disk against these values.
            var entries = new JArray();
            foreach (var file in files)
            {
                var path = Path.Combine(cacheRoot, "ClientBinaries", id.ToString(), file.Name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, file.Data);
                File.SetAttributes(path, FileAttributes.ReadOnly);
                using (var sha = SHA256.Create())
                    entries.Add(new JObject { ["Name"] = file.Name, ["Properties"] = new JObject { ["Size"] = file.Data.Length, ["LastModified"] = DateTime.Now, ["Sha256"] = sha.ComputeHash(file.Data) } });
            }
            // LastUpdated and LastUsed both take lastUsed, which is the date the expiry check
            // looks at.
            return new JObject { ["LastUpdated"] = lastUsed, ["LastUsed"] = lastUsed, ["ManifestID"] = id, ["FileEntryArray"] = entries };
        }

        static void WriteCache(string cacheRoot, Guid? active, params (string Master, JObject Manifest)[] entries)
        {
            // ActiveManifestID may be null, meaning no manifest is marked active.
            var cache = new JObject
            {
                ["ActiveManifestID"] = active,
                ["CacheEntryArray"] = new JArray(entries.Select(e => new JObject { ["MasterConnection"] = e.Master, ["Manifest"] = e.Manifest })),
            };
            // The cache root must already exist, which is why some facts create it first.
            File.WriteAllText(Path.Combine(cacheRoot, "ClientCache.json"), cache.ToString());
        }

        static JObject ReadCache(string cacheRoot)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(cacheRoot, "ClientCache.json")));
        }

        /// <summary>
        /// The stand-in helper program and what it loads, as a client the master served earlier.
        /// </summary>
        static IEnumerable<(string, byte[])> HelperFiles()
        {
            // The helper executable and the libraries it loads, read from the paths that
            // StandIns.PathOf gives.
            return new[] { "PrilelixDatabaseUtility.exe", "PrilelixSyncClientLib.dll", "CmnWebAPI.dll", "CmnGeneral.dll", "ConstDef.dll", "Newtonsoft.Json.dll", "log4net.dll" }
                .Select(name => (name, File.ReadAllBytes(StandIns.PathOf(name))));
        }

        static string DeadUrl()
        {
            // Binding to port 0 gets a free loopback port. Once the listener stops, nothing
            // accepts on that port, so connecting to the URL fails.
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            var url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            return url;
        }

        static string ServerFolder(params (string Name, string Text)[] files)
        {
            // File names may contain subfolders such as "sub/data.json", so each file's directory
            // is created first.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "EnhSyncLoaderServer" + Guid.NewGuid().ToString("N"))).FullName;
            foreach (var file in files)
            {
                var path = Path.Combine(folder, file.Name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file.Text);
            }
            return folder;
        }

        [Fact]
        public Task TheClientIsDownloadedFromTheMasterThatAnswersAndChecked()
        {
            return WithCache(async cacheRoot =>
            {
                var folder = ServerFolder(("readme.txt", "hello"), ("sub/data.json", "{\"a\":1}"));
                var server = StandIns.StartSyncServer(folder, out string url);
                try
                {
                    // Loads from a file that does not exist, which gives the empty starting cache
                    // that UpdateClientAsync is given here.
                    var cache = Loader.GetType("PrilelixEnhSyncLoader.ClientCache").GetMethod("Load").Invoke(null, new object[] { Path.Combine(cacheRoot, "none.json") });
                    var progress = new Progress();
                    // Two masters in braces, the first of them dead, so the update has to fall
                    // through to the second.
                    var spec = SyncConnectionSpec.Parse("{" + DeadUrl() + "}{" + url + "}");
                    var manifest = (ClientManifest)await Call("UpdateClientAsync", cache, spec, progress, CancellationToken.None);

                    // Files in subfolders are keyed with forward slashes.
                    Assert.Equal(new[] { "readme.txt", "sub/data.json" }, manifest.Files.Keys.OrderBy(k => k));
                    var data = Path.Combine(cacheRoot, "ClientBinaries", manifest.ManifestID.ToString(), "sub", "data.json");
                    Assert.Equal("{\"a\":1}", File.ReadAllText(data));
                    Assert.True(File.GetAttributes(data).HasFlag(FileAttributes.ReadOnly));
                    Assert.NotEmpty(progress.Reports);

                    // With only a dead master, the update fails. ThrowsAsync checks the exact
                    // type, so a plain Exception is expected.
                    var ex = await Assert.ThrowsAsync<Exception>(() => Call("UpdateClientAsync", cache, SyncConnectionSpec.Parse(DeadUrl()), progress, CancellationToken.None));
                    Assert.StartsWith("Connection failed", ex.Message);
                }
                finally
                {
                    StandIns.Stop(server);
                    Directory.Delete(folder, true);
                }
            });
        }

        [Fact]
        public Task TheCacheIsSeededValidatedExpiredAndTidied()
        {
            return WithCache(async cacheRoot =>
            {
                // With an empty cache root, this is expected to create ClientCache.json with an
                // empty entry array.
                ClientLoader.GetMethod("EnsureClientCache", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                Assert.Empty((JArray)ReadCache(cacheRoot)["CacheEntryArray"]);

                Guid good = Guid.NewGuid(), expired = Guid.NewGuid(), damaged = Guid.NewGuid();
                var file = new[] { ("a.txt", Encoding.ASCII.GetBytes("abc")) };
                // Three entries: one used now, one last used 400 days ago, and one whose file is
                // corrupted below.
                WriteCache(cacheRoot, good,
                    ("http://good.example/", CachedManifest(cacheRoot, good, DateTime.UtcNow, file)),
                    ("http://old.example/", CachedManifest(cacheRoot, expired, DateTime.UtcNow.AddDays(-400), file)),
                    ("http://damaged.example/", CachedManifest(cacheRoot, damaged, DateTime.UtcNow, file)));
                var damagedFile = Path.Combine(cacheRoot, "ClientBinaries", damaged.ToString(), "a.txt");
                // The read-only flag must be cleared before the file can be overwritten.
                File.SetAttributes(damagedFile, FileAttributes.Normal);
                // "xyz" has the same length as "abc", so only the SHA-256 check can detect the
                // damage, not the size check.
                File.WriteAllText(damagedFile, "xyz");
                // A folder whose name is not a GUID, and below it a GUID folder with no cache
                // entry; cleanup is expected to remove both.
                Directory.CreateDirectory(Path.Combine(cacheRoot, "ClientBinaries", "junk"));
                Directory.CreateDirectory(Path.Combine(cacheRoot, "ClientBinaries", Guid.NewGuid().ToString()));

                await Call("PerformCacheCleanupAsync");

                var cache = ReadCache(cacheRoot);
                // Only the fresh, intact entry survives; the expired one and the damaged one are
                // both dropped.
                Assert.Equal(new[] { "http://good.example/" }, cache["CacheEntryArray"].Select(e => (string)e["MasterConnection"]));
                Assert.Equal(new[] { good.ToString() }, Directory.GetDirectories(Path.Combine(cacheRoot, "ClientBinaries")).Select(Path.GetFileName));
            });
        }

        [Fact]
        public Task TheHelperIsLaunchedFromTheCacheWithTheJsonArguments()
        {
            return WithCache(async cacheRoot =>
            {
                var master = "http://master.example/";
                var id = Guid.NewGuid();
                Directory.CreateDirectory(cacheRoot);
                // No manifest is active yet; the only entry holds the helper files and was last
                // used a day ago.
                WriteCache(cacheRoot, null, (master, CachedManifest(cacheRoot, id, DateTime.UtcNow.AddDays(-1), HelperFiles())));

                var pipeName = "EnhSyncLoaderTests." + Guid.NewGuid().ToString("N");
                var args = new JObject { ["Silent"] = true };
                // The JSON arguments object is changed in place: the launch adds MasterConnection,
                // and the cache then records the launched manifest as active.
                Assert.NotNull(await Call("LaunchClientAsync", SyncConnectionSpec.Parse(master), args, null, pipeName));
                Assert.Equal(master, (string)args["MasterConnection"]);
                Assert.Equal((string)ReadCache(cacheRoot)["ActiveManifestID"], id.ToString());

                Process helper = null;
                try
                {
                    // Connects to the launched helper on the pipe name that was passed to the
                    // launch, waiting up to 10 seconds.
                    using (var client = new NamedPipeClient(pipeName) { ConnectTimeoutMs = 10000 })
                    {
                        var executor = new CmdProcExecutor(client);
                        var pid = (int)executor.ExecuteMethod<JObject, JObject>("GetProcessID", new JObject())["_returnValue_"];
                        helper = Process.GetProcessById(pid);
                        // Reads the process command line from Linux's /proc to confirm that the
                        // executable ran from the manifest's cache folder.
                        Assert.Contains(Path.Combine(id.ToString(), "PrilelixDatabaseUtility.exe"), File.ReadAllText("/proc/" + pid + "/cmdline"));
                        // A keep-alive of 0 seconds lets the helper exit, which the next line
                        // waits for for up to 90 seconds.
                        executor.ExecuteMethod<JObject, JObject>("SetKeepAliveTimeout", new JObject { ["seconds"] = 0 });
                    }
                    Assert.True(helper.WaitForExit(90000));
                }
                finally
                {
                    if (helper != null) StandIns.Stop(helper);
                }
            });
        }

        [Fact]
        public Task ALaunchFromTheCacheIsFollowedByABackgroundUpdate()
        {
            return WithCache(async cacheRoot =>
            {
                var folder = ServerFolder(("client.txt", "version 2"));
                var server = StandIns.StartSyncServer(folder, out string url);
                try
                {
                    var old = Guid.NewGuid();
                    Directory.CreateDirectory(cacheRoot);
                    // The cache entry is keyed by the live server's URL, so the update that
                    // follows targets the same entry.
                    WriteCache(cacheRoot, null, (url, CachedManifest(cacheRoot, old, DateTime.UtcNow.AddDays(-1), HelperFiles())));

                    // Launches from the cache and then updates. The assertions below expect that
                    // update to be finished once the task completes.
                    await Call("StartClientAsync", SyncConnectionSpec.Parse(url), new JObject { ["Silent"] = true }, null);

                    var cache = ReadCache(cacheRoot);
                    var latest = (JObject)cache["CacheEntryArray"].Single()["Manifest"];
                    // The single entry now holds a new manifest taken from the server.
                    Assert.NotEqual(old.ToString(), (string)latest["ManifestID"]);
                    // The running client keeps the old manifest as the active one.
                    Assert.Equal(old.ToString(), (string)cache["ActiveManifestID"]);
                    Assert.Equal("version 2", File.ReadAllText(Path.Combine(cacheRoot, "ClientBinaries", (string)latest["ManifestID"], "client.txt")));
                    // The old manifest's files stay on disk because that manifest is still active.
                    Assert.True(File.Exists(Path.Combine(cacheRoot, "ClientBinaries", old.ToString(), "PrilelixDatabaseUtility.exe")));
                }
                finally
                {
                    StandIns.Stop(server);
                    Directory.Delete(folder, true);
                }
            });
        }
    }
}
