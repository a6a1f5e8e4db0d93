/*
 * Stand-in for PrilelixDatabaseUtility.exe, the helper program that the sync loader (006)
 * downloads and starts, which the tree doesn't hold. It takes the same JSON argument. Started by
 * the loader (which adds InstallFolder), it hosts the sync operations on PipeName. Started in the
 * loader's place (by 023's EnhancedSyncClient_HWND), it hosts the startup interface on PipeName,
 * and Start hosts the sync operations on the pipe that Start names, as the helper would. It runs
 * until every client has stopped sending keep-alives. Started with no PipeName, it has no one to
 * serve and ends at once.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PrilelixSyncClientLib;

namespace PrilelixDatabaseUtility
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            JObject options = JObject.Parse(string.Join(" ", args));
            string pipeName = (string)options["PipeName"];
            if (string.IsNullOrEmpty(pipeName))
            {
                return 0;
            }
            Run(pipeName, options["InstallFolder"] == null).GetAwaiter().GetResult();
            return 0;
        }

        private static async Task Run(string pipeName, bool bLoaderRole)
        {
            var database = new Database();
            if (bLoaderRole)
            {
                var startup = new StartupService(database);
                using (new StartupIPC_Host(pipeName, startup))
                {
                    await startup.WaitForClientAsync();
                }
                await startup.WaitForSyncClientAsync();
            }
            else
            {
                var sync = new SyncService(database);
                using (new SyncOperationIPC_Host(pipeName, sync))
                {
                    await sync.WaitForClientAsync();
                }
            }
        }
    }
}
