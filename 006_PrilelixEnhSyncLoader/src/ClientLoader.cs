/*
 * Looks up the master connection in a local database, makes sure a verified copy of the client
 * exists in a per-user cache folder, starts that client and then tidies the cache.
 * StartClientAsync drives the flow. It either calls LaunchClientAsync directly or hands a loader
 * instance to a pipe host, whose StartAsync calls LaunchClientAsync. LaunchClientAsync starts a
 * cached manifest that passes a quick check, or first runs UpdateClientAsync behind a progress
 * window. ClientCache.json maps each master connection string to a manifest, and each manifest's
 * files live under ClientBinaries in a folder named by its GUID. After a launch from the cache, a
 * background update stores the newest manifest for the next start, and PerformCacheCleanupAsync
 * drops stale or damaged manifests and unreferenced folders.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json.Linq;
using CmnDatabaseExt;
using CmnGeneral;
using PrilelixSyncClientLib;
using log4net;
using System.Reflection;

namespace PrilelixEnhSyncLoader
{
    /// <summary>
    /// The logger and HttpClient are static and set up once in the static constructor. Instances
    /// are used only on the pipe-hosted path, where they carry the arguments into StartAsync and
    /// carry its cache result back out.
    /// </summary>
    class ClientLoader : IClientStartup<Window>
    {
        static ILog log;
        /// <summary>
        /// One HttpClient is shared by every manifest request and every file download.
        /// </summary>
        static HttpClient m_HttpClient;

        protected SyncConnectionSpec m_MasterConnection;
        protected JObject m_Args;
        /// <summary>
        /// Set by StartAsync only when the client was launched from an already valid cached
        /// manifest. It stays null otherwise, and StartClientAsync then skips the background
        /// update.
        /// </summary>
        protected ClientCache m_ClientCache;

        static ClientLoader()
        {
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            m_HttpClient = new HttpClient();
            // Runs before any member is used, so the cache folder is seeded from the embedded
            // archive before the first ClientCache.Load.
            EnsureClientCache();
        }

        protected ClientLoader(SyncConnectionSpec masterConnection, JObject args)
        {
            m_MasterConnection = masterConnection;
            m_Args = args;
            m_ClientCache = null;
        }

        public static async Task<SyncConnectionSpec> ReadMasterConnectionAsync(SqlConnectionString localDatabase)
        {
            SyncConnectionSpec masterConnection = null;

            try
            {
                using (SqlConnection dbConn = new SqlConnection(localDatabase.Full))
                {
                    if (dbConn.State == System.Data.ConnectionState.Closed)
                    {
                        await dbConn.OpenAsync();
                    }

                    using (SqlCommand dbCmd = dbConn.CreateCommand())
                    {
                        dbCmd.CommandType = System.Data.CommandType.Text;
                        // Reads the single 'Master Connection' row of the local config table; the
                        // scalar text goes straight to SyncConnectionSpec.TryParse.
                        dbCmd.CommandText = "SELECT ConfigValue FROM PrilelixConfig_Local WHERE Name = N'Master Connection'";
                        SyncConnectionSpec.TryParse((string)await dbCmd.ExecuteScalarAsync(), out masterConnection);
                    }
                }
            }
            finally
            {
                // ClearAllPools empties every connection pool in the process, not only this
                // connection string's. As a result, no pooled connection to the local database
                // stays open after the read, even when the query throws.
                SqlConnection.ClearAllPools();
            }

            return masterConnection;
        }

        /// <summary>
        /// Only URL masters are accepted. Without a pipe name the client is launched directly; with
        /// one, the loader is handed to HostInterface and its m_ClientCache is read afterwards.
        /// </summary>
        public static async Task StartClientAsync(SyncConnectionSpec masterConnection, JObject args, string pipeName)
        {
            if (!masterConnection.IsRemote)
            {
                throw new ArgumentException("Master connection must be a URL!", nameof(masterConnection));
            }

            ClientCache clientCache;

            if (string.IsNullOrEmpty(pipeName))
            {
                clientCache = await LaunchClientAsync(masterConnection, args);
            }
            else
            {
                ClientLoader loader = new ClientLoader(masterConnection, args);
                await HostInterface.HostClientStartup(pipeName, loader);
                clientCache = loader.m_ClientCache;
            }

            // A non-null cache means the client was started from an older cached manifest. The
            // newest manifest is then fetched with no progress, using the ".bkgnd.binary" URLs,
            // and stored for this master. ActiveManifestID is left unchanged, so the new manifest
            // is used on the next start. Errors are only logged because the client is already
            // running.
            if (clientCache != null)
            {
                try
                {
                    ClientManifestEx latest = await UpdateClientAsync(clientCache, masterConnection);

                    latest.LastUpdated = latest.LastUsed = DateTime.UtcNow;
                    clientCache.Manifests[masterConnection.ToString()] = latest;
                    clientCache.Save(GetCacheFilePath());
                }
                catch (Exception e)
                {
                    log.ErrorFormat("Error during manifest update: {0}", e);
                }
            }

            // Cleanup runs on every path, even when no update happened, and its failures are
            // logged rather than thrown.
            try
            {
                await PerformCacheCleanupAsync();
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error during cache cleanup: {0}", e);
            }
        }

        /// <summary>
        /// Pipe-hosted entry point. The given window becomes the progress window's owner, and the
        /// returned cache is kept in m_ClientCache for StartClientAsync.
        /// </summary>
        async Task IClientStartup<Window>.StartAsync(Window owner, string pipeName)
        {
            log.InfoFormat("IClientStartup<Window>.StartAsync - Launching client on pipe \"{0}\"", pipeName);
            m_ClientCache = await LaunchClientAsync(m_MasterConnection, m_Args, owner, pipeName);
        }

        /// <summary>
        /// Returns the loaded cache only when a cached manifest passed the quick check and was
        /// launched. After a fresh download it returns null, because the cache already holds the
        /// new manifest and no further update is needed.
        /// </summary>
        private static async Task<ClientCache> LaunchClientAsync(SyncConnectionSpec masterConnection, JObject args, Window owner = null, string pipeName = null)
        {
            ClientCache clientCache = ClientCache.Load(GetCacheFilePath());
            ClientManifestEx clientManifest;

            if (clientCache.Manifests.TryGetValue(masterConnection.ToString(), out clientManifest))
            {
                // The quick check looks at size and the read-only flag, with no hashing. It also
                // deletes any bad file it finds, so a failing manifest falls through to a full
                // update that fetches whatever is missing.
                if (!await ValidateManifestFilesAsync(masterConnection.ToString(), clientManifest, false))
                {
                    clientManifest = null;
                }
            }

            if (clientManifest != null)
            {
                clientManifest.LastUsed = DateTime.UtcNow;
                // ActiveManifestID names the manifest in use, so cleanup keeps its folder.
                clientCache.ActiveManifestID = clientManifest.ManifestID;
                clientCache.Save(GetCacheFilePath());
                LaunchClient(clientManifest, masterConnection, args, pipeName);
            }
            else
            {
                // A true "Silent" value in args replaces the progress window with
                // SilentProgressMonitor; null args or a missing key means not silent.
                bool bSilentUpdate = args?["Silent"]?.ToObject<bool>() ?? false;

                if (bSilentUpdate)
                {
                    log.Info("Waiting for client to update (silent)");
                    using (SilentProgressMonitor monitory = new SilentProgressMonitor(log))
                    {
                        clientManifest = await UpdateClientAsync(clientCache, masterConnection, monitory.Marshaller, monitory.CancelToken);
                    }
                }
                else
                {
                    log.Info("Waiting for client to update");

                    using (CancellationTokenSource cancelSource = new CancellationTokenSource())
                    {
                        DownloadProgressWPF progressWindow = new DownloadProgressWPF(cancelSource);

                        progressWindow.Owner = owner;
                        // An owned progress window stays off the taskbar, while a standalone one
                        // appears there.
                        progressWindow.ShowInTaskbar = (owner == null);
                        progressWindow.Show();

                        try
                        {
                            clientManifest = await UpdateClientAsync(clientCache, masterConnection, progressWindow.Progress, cancelSource.Token);
                        }
                        finally
                        {
                            // The window closes whether the update finishes, fails or is
                            // cancelled. The exception still propagates, so nothing is launched.
                            progressWindow.Close();
                        }
                    }
                }

                log.Info("Client update complete");

                // Both timestamps start at now; LastUsed later drives the 365-day expiry in
                // cleanup.
                clientManifest.LastUpdated = clientManifest.LastUsed = DateTime.UtcNow;
                clientCache.Manifests[masterConnection.ToString()] = clientManifest;
                clientCache.ActiveManifestID = clientManifest.ManifestID;
                clientCache.Save(GetCacheFilePath());
                LaunchClient(clientManifest, masterConnection, args, pipeName);
                clientCache = null;
            }

            return clientCache;
        }

        /// <summary>
        /// Adds MasterConnection, InstallFolder and PipeName to args, which edits the caller's
        /// object when one was passed. It then starts PrilelixDatabaseUtility.exe from the manifest
        /// folder, passing the whole JSON text as a single argument.
        /// </summary>
        private static void LaunchClient(ClientManifestEx clientManifest, SyncConnectionSpec masterConnection, JObject args, string pipeName)
        {
            if (args == null)
            {
                args = new JObject();
            }

            args["MasterConnection"] = masterConnection.ToString();
            args["InstallFolder"] = App.InstallFolder;
            args["PipeName"] = pipeName;

            ProcessStartInfo startInfo = new ProcessStartInfo();

            startInfo.FileName = MakeBinaryPath(clientManifest, "PrilelixDatabaseUtility.exe", null);
            startInfo.Arguments = _CommandLineExtensions.QuoteArgument(args.ToString());
            startInfo.UseShellExecute = false;

            using (Process clientProcess = Process.Start(startInfo))
            {
                // Waits until the new process's message loop is idle. Disposing the Process object
                // only releases the handle and leaves the client running.
                clientProcess.WaitForInputIdle();
            }
        }

        /// <summary>
        /// Fetches the master's manifest, then downloads or copies every file not yet present in
        /// that manifest's folder and verifies each one. It returns the manifest without saving it;
        /// callers store it in the cache.
        /// </summary>
        private static async Task<ClientManifestEx> UpdateClientAsync(ClientCache clientCache, SyncConnectionSpec masterConnection, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            Uri masterUrl = (await masterConnection.SelectMasterAsync()).Append("/Client/NetCore3.1");
            Uri manifestUrl = masterUrl.Append("/ClientManifest.json");
            Uri binariesUrlRoot = masterUrl.Append("/ClientBinaries");
            // A null progress marks a background update, which requests files with the
            // ".bkgnd.binary" suffix instead of ".binary".
            string binariesUrlExtension = (progress == null ? ".bkgnd.binary" : ".binary");
            JObject manifestJson = JObject.Parse(await m_HttpClient.GetStringAsync(manifestUrl));
            ClientManifestEx manifest = manifestJson.ToObject<ClientManifestEx>();
            long totalBytes = 0;

            // The first pass sums the sizes of the files still to fetch, so the percentage covers
            // only this run's work.
            foreach (KeyValuePair<string, ClientManifest.FileProperties> entry in manifest.Files)
            {
                if (ShouldDownload(manifest, entry.Key, entry.Value, out _))
                {
                    totalBytes += entry.Value.Size;
                }
            }

            long totalBytesRetrieved = 0;
            // Percent is (bytes of finished files plus bytes of the current file) divided by the
            // total. For example, with a total of 1000, one 400-byte file done and 250 bytes of
            // the next received, it reports 65. A total of 0 reports 100.
            IProgress<DownloadExtensions.Status> fileProgress = new Progress<DownloadExtensions.Status>(
                (DownloadExtensions.Status status) =>
                {
                    long bytesCompleted = totalBytesRetrieved + status.m_BytesReceived;
                    float percentComplete = ((totalBytes > 0) ? (100.0f * ((float)bytesCompleted / totalBytes)) : 100.0f);

                    Trace.WriteLine(string.Format("Retrieved {0} bytes of {1} ({2}%)", bytesCompleted, totalBytes, percentComplete));

                    if (progress != null)
                    {
                        progress.Report(percentComplete);
                    }
                });

            // The second pass fetches each file. Any failure deletes that partial file and aborts
            // the whole update.
            foreach (KeyValuePair<string, ClientManifest.FileProperties> entry in manifest.Files)
            {
                if (ShouldDownload(manifest, entry.Key, entry.Value, out string filePath))
                {
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                        // A file with the same size, LastModified and hash in another cached
                        // manifest's folder is copied instead of downloaded.
                        string compatibleFile = FindLocalCopy(clientCache, manifest, entry.Key, entry.Value);

                        if (string.IsNullOrEmpty(compatibleFile))
                        {
                            log.Info("Downloading \"" + entry.Key + "\"");

                            using (SHA256 sha256 = SHA256.Create())
                            {
                                long lByteCount;

                                // Writing through a CryptoStream computes SHA-256 during the
                                // download. leaveOpen keeps the FileStream usable after the hash
                                // stream is disposed; that disposal finalizes the hash and lets
                                // the length be read.
                                using (FileStream file = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                                {
                                    using (CryptoStream hashStream = new CryptoStream(file, sha256, CryptoStreamMode.Write, true))
                                    {
                                        string fileUrl = binariesUrlRoot.ToString() + "/" + entry.Key + binariesUrlExtension;
                                        await m_HttpClient.DownloadAsync(fileUrl, hashStream, fileProgress, cancellationToken);
                                    }

                                    lByteCount = file.Length;
                                }

                                // The size and the hash must both match the manifest before the
                                // file is kept.
                                if (lByteCount != entry.Value.Size)
                                {
                                    throw new Exception("Size mismatch!");
                                }

                                if (!sha256.Hash.SequenceEqual(entry.Value.Sha256))
                                {
                                    throw new Exception("Hash mismatch!");
                                }
                            }

                            // Executables and installer packages must carry a trusted Authenticode
                            // signature whose certificate simple name is on the allowed list.
                            if (filePath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ||
                                filePath.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ||
                                filePath.EndsWith(".msi", StringComparison.OrdinalIgnoreCase) ||
                                filePath.EndsWith(".msp", StringComparison.OrdinalIgnoreCase))
                            {
                                if (!AuthenticodeTools.IsTrusted(filePath))
                                {
                                    throw new Exception("Executable is not trusted!");
                                }

                                using (X509Certificate2 cert = new X509Certificate2(X509Certificate.CreateFromSignedFile(filePath)))
                                {
                                    string commonName = cert.GetNameInfo(X509NameType.SimpleName, false);

                                    if (!commonName.Equals("Microsoft Corporation", StringComparison.Ordinal) &&
                                        !commonName.Equals(".NET", StringComparison.Ordinal) &&
                                        !commonName.Equals("RaldaVo, Inc.", StringComparison.Ordinal) &&
                                        !commonName.Equals("RaldaVo, Inc.", StringComparison.Ordinal))
                                    {
                                        throw new Exception("Unexpected publisher (" + cert.Subject + ")");
                                    }
                                }
                            }

                            // The file is stamped with the time recorded in the manifest rather
                            // than the download time.
                            File.SetLastWriteTime(filePath, entry.Value.LastModified);
                        }
                        else
                        {
                            log.Info("Copying \"" + entry.Key + "\"");
                            File.Copy(compatibleFile, filePath);
                        }

                        // Read-only marks a finished file, and the quick check in
                        // ValidateManifestFilesAsync treats a file without it as damaged.
                        FileAttributes attributes = File.GetAttributes(filePath);
                        attributes |= FileAttributes.ReadOnly;
                        File.SetAttributes(filePath, attributes);

                        // Adding this file's size and reporting zero received bytes moves the
                        // percentage to the end of this file.
                        totalBytesRetrieved += entry.Value.Size;
                        fileProgress.Report(new DownloadExtensions.Status() { m_ContentLength = null, m_BytesReceived = 0 });
                    }
                    catch (OperationCanceledException e)
                    {
                        File.Delete(filePath);
                        throw e;
                    }
                    catch (Exception e)
                    {
                        File.Delete(filePath);
                        throw new Exception(string.Format("Error downloading file \"{0}\"", entry.Key), e);
                    }
                }
            }

            return manifest;
        }

        /// <summary>
        /// Returns true for every file, so ShouldDownload depends only on whether the file already
        /// exists.
        /// </summary>
        private static bool ShouldCache(string fileName, ClientManifest.FileProperties fileProps)
        {
            return true;
        }

        /// <summary>
        /// Also returns the target path, which MakeBinaryPath has checked stays inside the manifest
        /// folder.
        /// </summary>
        private static bool ShouldDownload(ClientManifestEx clientManifest, string fileName, ClientManifest.FileProperties fileProps, out string filePath)
        {
            filePath = MakeBinaryPath(clientManifest, fileName, fileProps);
            return ShouldCache(fileName, fileProps) && !File.Exists(filePath);
        }

        /// <summary>
        /// Scans manifests with a different ManifestID for an entry of the same name with equal
        /// size, LastModified and hash whose file still exists. It returns the first such path, or
        /// null.
        /// </summary>
        private static string FindLocalCopy(ClientCache clientCache, ClientManifestEx manifest, string fileName, ClientManifest.FileProperties fileProps)
        {
            string compatibileFile = null;

            foreach (KeyValuePair<string, ClientManifestEx> otherManifestEntry in clientCache.Manifests)
            {
                ClientManifestEx otherManifest = otherManifestEntry.Value;
                Guid otherManifestID = otherManifest.ManifestID;

                if (!otherManifestID.Equals(manifest.ManifestID) && otherManifest.Files.TryGetValue(fileName, out ClientManifest.FileProperties otherFileProps))
                {
                    if (fileProps.Size == otherFileProps.Size && fileProps.LastModified == otherFileProps.LastModified && fileProps.Sha256.SequenceEqual(otherFileProps.Sha256))
                    {
                        string otherFilePath = MakeBinaryPath(otherManifest, fileName, otherFileProps);

                        if (File.Exists(otherFilePath))
                        {
                            compatibileFile = otherFilePath;
                            break;
                        }
                    }
                }
            }

            return compatibileFile;
        }

        /// <summary>
        /// Runs only when ClientCache.json is missing. It unpacks the embedded ClientCache.zip into
        /// the cache root, extracting only entries not already on disk. It also restores the
        /// read-only bit from each entry's external attributes, so the quick check accepts these
        /// files.
        /// </summary>
        private static void EnsureClientCache()
        {
            string cacheRoot = GetCacheRoot();

            if (!File.Exists(GetCacheFilePath()))
            {
                using (Stream cacheResourceStream = EmbeddedResources.GetResourceStream("PrilelixEnhSyncLoader.Resources.ClientCache.zip", null, StringComparison.OrdinalIgnoreCase))
                {
                    using (ZipArchive cacheArchive = new ZipArchive(cacheResourceStream, ZipArchiveMode.Read))
                    {
                        foreach (ZipArchiveEntry cacheEntry in cacheArchive.Entries)
                        {
                            string cacheEntryPath = Path.Combine(cacheRoot, cacheEntry.FullName);

                            if (!File.Exists(cacheEntryPath))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(cacheEntryPath));
                                cacheEntry.ExtractToFile(cacheEntryPath);

                                if ((cacheEntry.ExternalAttributes & (int)FileAttributes.ReadOnly) != 0)
                                {
                                    FileAttributes cacheEntryAttributes = File.GetAttributes(cacheEntryPath);
                                    cacheEntryAttributes |= FileAttributes.ReadOnly;
                                    File.SetAttributes(cacheEntryPath, cacheEntryAttributes);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks every cacheable file of a manifest: with bCheckHash it checks size and SHA-256,
        /// otherwise size and the read-only flag. A missing file only fails the check, while a file
        /// that fails verification is also deleted. The loop does not stop early, so every bad file
        /// is removed in one pass.
        /// </summary>
        private static async Task<bool> ValidateManifestFilesAsync(string masterConnection, ClientManifestEx clientManifest, bool bCheckHash)
        {
            bool bValid = true;

            foreach (KeyValuePair<string, ClientManifest.FileProperties> fileEntry in clientManifest.Files)
            {
                if (ShouldCache(fileEntry.Key, fileEntry.Value))
                {
                    string filePath = MakeBinaryPath(clientManifest, fileEntry.Key, fileEntry.Value);

                    if (!File.Exists(filePath))
                    {
                        log.InfoFormat("File \"{0}\" in manifest \"{1}\" does not exist!", fileEntry.Key, masterConnection);
                        bValid = false;
                    }
                    else
                    {
                        try
                        {
                            if (bCheckHash)
                            {
                                using (SHA256 sha256 = SHA256.Create())
                                {
                                    using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                                    {
                                        // A CryptoStream over Stream.Null only feeds the hash;
                                        // disposing it finalizes the hash that is compared below.
                                        using (CryptoStream hashStream = new CryptoStream(Stream.Null, sha256, CryptoStreamMode.Write))
                                        {
                                            if (file.Length != fileEntry.Value.Size)
                                            {
                                                throw new Exception("Size mismatch!");
                                            }

                                            await file.CopyToAsync(hashStream);
                                        }
                                    }

                                    if (!sha256.Hash.SequenceEqual(fileEntry.Value.Sha256))
                                    {
                                        throw new Exception("Hash mismatch!");
                                    }
                                }
                            }
                            else
                            {
                                FileInfo fileInfo = new FileInfo(filePath);

                                if (fileInfo.Length != fileEntry.Value.Size)
                                {
                                    throw new Exception("Size mismatch!");
                                }
                                if (!fileInfo.Attributes.HasFlag(FileAttributes.ReadOnly))
                                {
                                    throw new Exception("File is not marked read-only!");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            log.ErrorFormat("Error verifying file \"{0}\" in manifest \"{1}\": {2}", fileEntry.Key, masterConnection, e);
                            RemoveCacheFile(filePath);
                            bValid = false;
                        }
                    }
                }
            }

            return bValid;
        }

        /// <summary>
        /// Reloads the cache from disk so it sees whatever StartClientAsync just saved.
        /// </summary>
        private static async Task PerformCacheCleanupAsync()
        {
            log.Info("PerformCacheCleanupAsync starting");

            ClientCache clientCache = ClientCache.Load(GetCacheFilePath());
            bool bCacheModified = false;
            // Entries are copied to an array so the dictionary can be edited inside the loops.
            KeyValuePair<string, ClientManifestEx>[] manifestEntries = clientCache.Manifests.ToArray();
            // Manifests unused for over 365 days are dropped. For example, one last used 400 days
            // ago is removed here, and its folder is deleted below unless it is still the active
            // manifest.
            DateTime utcCutoff = DateTime.UtcNow - TimeSpan.FromDays(365);

            foreach (KeyValuePair<string, ClientManifestEx> manifestEntry in manifestEntries)
            {
                if (manifestEntry.Value.LastUsed < utcCutoff)
                {
                    log.InfoFormat("Manifest \"{0}\" has expired.", manifestEntry.Key);
                    clientCache.Manifests.Remove(manifestEntry.Key);
                    bCacheModified = true;
                }
            }

            if (bCacheModified)
            {
                // A fresh snapshot keeps the expired manifests out of the hash check.
                manifestEntries = clientCache.Manifests.ToArray();
            }

            foreach (KeyValuePair<string, ClientManifestEx> manifestEntry in manifestEntries)
            {
                // Full hash check; a failing manifest is removed, and its bad files were already
                // deleted by the check.
                if (!await ValidateManifestFilesAsync(manifestEntry.Key, manifestEntry.Value, true))
                {
                    clientCache.Manifests.Remove(manifestEntry.Key);
                    bCacheModified = true;
                }
            }

            if (bCacheModified)
            {
                log.Info("PerformCacheCleanupAsync: saving modified cache");
                clientCache.Save(GetCacheFilePath());
            }

            // Folders to keep are the active manifest's, even if its entry was removed above, and
            // every remaining manifest's.
            HashSet<Guid> activeManifests = new HashSet<Guid>();

            if (clientCache.ActiveManifestID.HasValue)
            {
                activeManifests.Add(clientCache.ActiveManifestID.Value);
            }

            foreach (KeyValuePair<string, ClientManifestEx> entry in clientCache.Manifests)
            {
                activeManifests.Add(entry.Value.ManifestID);
            }

            DirectoryInfo binariesDir = new DirectoryInfo(GetBinariesFolder());

            foreach (DirectoryInfo manifestDir in binariesDir.EnumerateDirectories())
            {
                // Any folder under ClientBinaries whose name is not a GUID, or is a GUID not in
                // the keep set, is deleted.
                if (!Guid.TryParse(manifestDir.Name, out Guid manifestID) || !activeManifests.Contains(manifestID))
                {
                    RemoveCacheFolder(manifestDir);
                }
            }

            log.Info("PerformCacheCleanupAsync done");
        }

        /// <summary>
        /// Clears read-only first because File.Delete refuses read-only files; errors are logged,
        /// never thrown.
        /// </summary>
        private static void RemoveCacheFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    FileAttributes fileAttributes = File.GetAttributes(filePath);

                    if ((fileAttributes & FileAttributes.ReadOnly) != 0)
                    {
                        fileAttributes &= ~FileAttributes.ReadOnly;
                        File.SetAttributes(filePath, fileAttributes);
                    }

                    File.Delete(filePath);
                    log.InfoFormat("RemoveCacheFile: Deleted \"{0}\"", filePath);
                }
                else
                {
                    log.InfoFormat("RemoveCacheFile: File \"{0}\" does not exist", filePath);
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("RemoveCacheFile: Unable to delete \"{0}\": {1}", filePath, e);
            }
        }

        /// <summary>
        /// Deletes files and then subfolders, depth first. The final non-recursive Delete fails,
        /// and is only logged, if anything inside could not be removed.
        /// </summary>
        private static void RemoveCacheFolder(DirectoryInfo dir)
        {
            foreach (FileInfo file in dir.GetFiles())
            {
                RemoveCacheFile(file.FullName);
            }

            foreach (DirectoryInfo subdir in dir.GetDirectories())
            {
                RemoveCacheFolder(subdir);
            }

            try
            {
                dir.Delete();
                log.InfoFormat("RemoveCacheFolder: Deleted \"{0}\"", dir.FullName);
            }
            catch (Exception e)
            {
                log.ErrorFormat("RemoveCacheFolder: Unable to delete \"{0}\": {1}", dir.FullName, e);
            }
        }

        private static string GetCacheRoot()
        {
            // The cache root sits under the user's local application data folder.
            string appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            return Path.Combine(appDataFolderPath, "RaldaVo\\EnhancedSync");
        }

        private static string GetCacheFilePath()
        {
            return Path.Combine(GetCacheRoot(), "ClientCache.json");
        }

        private static string GetBinariesFolder()
        {
            return Path.Combine(GetCacheRoot(), "ClientBinaries");
        }

        /// <summary>
        /// Returns the relative path "&lt;ManifestID&gt;\&lt;name&gt;" with forward slashes
        /// converted; for example, "bin/a.dll" becomes "&lt;guid&gt;\bin\a.dll".
        /// </summary>
        private static string MakeBinaryName(ClientManifestEx clientManifest, string fileName, ClientManifest.FileProperties fileProps)
        {
            return Path.Combine(clientManifest.ManifestID.ToString(), fileName.Replace('/', '\\'));
        }

        private static string MakeBinaryPath(ClientManifestEx clientManifest, string fileName, ClientManifest.FileProperties fileProps)
        {
            string binaryPath = Path.Combine(GetBinariesFolder(), MakeBinaryName(clientManifest, fileName, fileProps));
            string manifestFolder = Path.GetFullPath(Path.Combine(GetBinariesFolder(), clientManifest.ManifestID.ToString()));

            // Full paths are compared so that a name such as "../x.dll", which resolves outside
            // the manifest folder, is rejected with InvalidDataException. The trailing separator
            // also stops a sibling folder whose name merely begins with the GUID.
            if (!Path.GetFullPath(binaryPath).StartsWith(manifestFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException(string.Format("Invalid file name \"{0}\" in manifest", fileName));
            }

            return binaryPath;
        }
    }
}
