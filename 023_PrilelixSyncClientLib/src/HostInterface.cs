/*
 * The server halves that other programs host. HostClientStartup serves a loader's
 * IClientStartup on a pipe until the client stops sending keep-alives. The helper program that
 * carries out the sync operations hosts them with the internal ServiceSyncOperationIPC and
 * SyncOperationIPC_Host, so this library opens its internals to it.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

[assembly: InternalsVisibleTo("PrilelixDatabaseUtility")]

namespace PrilelixSyncClientLib
{
	public static class HostInterface
	{
		public static async Task HostClientStartup(string pipeName, IClientStartup<Window> impl)
		{
			ServiceStartupIPC service = new ServiceStartupIPC(impl);

			using (new StartupIPC_Host(pipeName, service))
			{
				await service.WaitForClientAsync();
			}
		}
	}
}
