/*
 * The parameter-less wire shapes of the proxies: empty structs for the calls that send or return
 * nothing, matching the host stubs' structs of the same names.
 */
namespace PrilelixSyncClientLib
{
	internal sealed partial class StartupIPC_Client
	{
		private partial class StartupIPC_Proxy
		{
			private struct KeepAlive_InputParams
			{
			}
			private struct KeepAlive_OutputParams
			{
			}
			private struct SetKeepAliveTimeout_OutputParams
			{
			}
			private struct GetProcessID_InputParams
			{
			}
			private struct Activate_OutputParams
			{
			}
			private struct GetActivatePermission_OutputParams
			{
			}
			private struct CloseWindow_OutputParams
			{
			}
		}
	}

	internal sealed partial class SyncOperationIPC_Client
	{
		private partial class SyncOperationIPC_Proxy
		{
			private struct KeepAlive_InputParams
			{
			}
			private struct KeepAlive_OutputParams
			{
			}
			private struct SetKeepAliveTimeout_OutputParams
			{
			}
			private struct GetProcessID_InputParams
			{
			}
			private struct Activate_OutputParams
			{
			}
			private struct GetActivatePermission_OutputParams
			{
			}
			private struct CloseWindow_OutputParams
			{
			}
		}
	}
}
