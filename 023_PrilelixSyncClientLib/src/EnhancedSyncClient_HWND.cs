/*
 * The enhanced sync operations for a native host whose windows are HWNDs. The first operation
 * starts the loader (PrilelixEnhSyncLoader.exe beside this library unless another path is given)
 * with {LocalDatabase, PipeName} as its JSON argument, asks it on that startup pipe to Start the
 * helper program on a second pipe, and waits for the start. Each operation is then started on
 * the helper, waited for (behind a ClientParentForm when an owner window is given, else by
 * polling) and its {"ReturnValue": ...} result read. While connected, a timer sends KeepAlive on
 * both pipes; Dispose stops it and lets the loader and the helper time out at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CmnGeneral;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PrilelixSyncClientLib
{
	public sealed class EnhancedSyncClient_HWND : IEnhancedSyncOperations<IntPtr>, IDisposable
	{
		private static ILog			log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private const int			KEEP_ALIVE_INTERVAL_MS = 10000;

		private string				m_LocalConnection;
		private string				m_LoaderPath;
		private StartupIPC_Client	m_StartupClient;
		private SyncOperationIPC_Client	m_SyncClient;
		private System.Threading.Timer	m_KeepAliveTimer;
		private SemaphoreSlim		m_StartLock = new SemaphoreSlim(1);


		public EnhancedSyncClient_HWND(string localConnection, string loaderPath)
		{
			m_LocalConnection = localConnection;
			m_LoaderPath = loaderPath ?? Path.Combine(Path.GetDirectoryName(typeof(EnhancedSyncClient_HWND).Assembly.GetOriginalAssemblyPath()), "PrilelixEnhSyncLoader.exe");
		}

		public void Dispose()
		{
			m_KeepAliveTimer?.Dispose();
			m_KeepAliveTimer = null;

			Release(m_SyncClient?.Proxy, m_SyncClient);
			Release(m_StartupClient?.Proxy, m_StartupClient);
			m_SyncClient = null;
			m_StartupClient = null;
		}

		public Task LogoutAsync(IntPtr owner)
		{
			return RunOperationAsync<JToken>(owner, p => p.Logout(GetOwnerCenter(owner)));
		}

		public Task<PrilelixLocalLoginState> GetLoginStateAsync(IntPtr owner)
		{
			return RunOperationAsync<PrilelixLocalLoginState>(owner, p => p.GetLoginState(GetOwnerCenter(owner)));
		}

		public Task<PrilelixUserInfo> PerformLoginAsync(IntPtr owner, string userName, string password)
		{
			return RunOperationAsync<PrilelixUserInfo>(owner, p => p.PerformLogin(GetOwnerCenter(owner), userName, password));
		}

		public Task<PrilelixUserInfo> SwitchUserDlgAsync(IntPtr owner, string userName, string password)
		{
			return RunOperationAsync<PrilelixUserInfo>(owner, p => p.SwitchUserDlg(GetOwnerCenter(owner), userName, password));
		}

		public Task ConfigureLoginDlgAsync(IntPtr owner)
		{
			return RunOperationAsync<JToken>(owner, p => p.ConfigureLoginDlg(GetOwnerPos(owner)));
		}

		public Task<PrilelixUserInfo[]> GetUserAccountsAsync(IntPtr owner, string regionGUID)
		{
			return RunOperationAsync<PrilelixUserInfo[]>(owner, p => p.GetUserAccounts(GetOwnerPos(owner), regionGUID));
		}

		public Task<bool> EditUserAccountAsync(IntPtr owner, string userGUID, bool bReadOnly)
		{
			return RunOperationAsync<bool>(owner, p => p.EditUserAccount(GetOwnerPos(owner), userGUID, bReadOnly));
		}

		public Task DeleteUserAccountAsync(IntPtr owner, string userGUID)
		{
			return RunOperationAsync<JToken>(owner, p => p.DeleteUserAccount(GetOwnerPos(owner), userGUID));
		}

		public Task RestoreUserAccountAsync(IntPtr owner, string userGUID)
		{
			return RunOperationAsync<JToken>(owner, p => p.RestoreUserAccount(GetOwnerPos(owner), userGUID));
		}

		public Task<int> ValidateSchemaAsync(IntPtr owner, int minSchema, int maxSchema)
		{
			return RunOperationAsync<int>(owner, p => p.ValidateSchema(GetOwnerCenter(owner), minSchema, maxSchema));
		}

		public Task<bool> PackageChangesAsync(IntPtr owner, string description = null)
		{
			return RunOperationAsync<bool>(owner, p => p.PackageChanges(GetOwnerPos(owner), description));
		}

		public Task<bool> SyncAsync(IntPtr owner)
		{
			return RunOperationAsync<bool>(owner, p => p.Sync(GetOwnerPos(owner)));
		}

		public Task<byte[]> HandleSiteLicenseRequestAsync(IntPtr owner, byte[] reqData, bool bSilent = false)
		{
			return RunOperationAsync<byte[]>(owner, p => p.HandleSiteLicenseRequest(GetOwnerCenter(owner), reqData, bSilent));
		}


		private async Task<T> RunOperationAsync<T>(IntPtr owner, Func<ISyncOperationIPC, Guid> startOperation)
		{
			await EnsureStartedAsync(owner);

			ISyncOperationIPC	proxy = m_SyncClient.Proxy;
			Guid				operationID = startOperation(proxy);

			await WaitForCompletionAsync(proxy, operationID, owner);

			JToken	returnValue = JObject.Parse(proxy.GetResults(operationID))["ReturnValue"];
			return (returnValue == null || returnValue.Type == JTokenType.Null) ? default(T) : returnValue.ToObject<T>();
		}

		private async Task EnsureStartedAsync(IntPtr owner)
		{
			await m_StartLock.WaitAsync();
			try
			{
				if (m_SyncClient != null)
					return;

				string	startupPipeName = "PrilelixEnhSync." + Guid.NewGuid().ToString("N");
				string	syncPipeName = "PrilelixEnhSync." + Guid.NewGuid().ToString("N");
				JObject	args = new JObject { ["LocalDatabase"] = m_LocalConnection, ["PipeName"] = startupPipeName };

				log.InfoFormat("Starting \"{0}\" on pipe \"{1}\"", m_LoaderPath, startupPipeName);
				ProcessStartInfo	startInfo = new ProcessStartInfo(m_LoaderPath, _CommandLineExtensions.QuoteArgument(args.ToString(Formatting.None)));
				startInfo.UseShellExecute = false;
				Process.Start(startInfo).Dispose();

				m_StartupClient = new StartupIPC_Client(startupPipeName);
				try
				{
					Guid	operationID = m_StartupClient.Proxy.Start(GetOwnerCenter(owner), syncPipeName);
					await WaitForCompletionAsync(m_StartupClient.Proxy, operationID, owner);
				}
				catch
				{
					// A loader that never answered has nothing to release.
					m_StartupClient.Dispose();
					m_StartupClient = null;
					throw;
				}

				m_SyncClient = new SyncOperationIPC_Client(syncPipeName);
				m_KeepAliveTimer = new System.Threading.Timer(KeepAlive, null, KEEP_ALIVE_INTERVAL_MS, KEEP_ALIVE_INTERVAL_MS);
			}
			finally
			{
				m_StartLock.Release();
			}
		}

		private void KeepAlive(object state)
		{
			try
			{
				m_StartupClient?.Proxy.KeepAlive();
				m_SyncClient?.Proxy.KeepAlive();
			}
			catch (Exception ex)
			{
				DebugHelp.StdException(log, ex, "KeepAlive failed");
			}
		}

		/// <summary>
		/// With an owner window, a modal ClientParentForm polls the operation and hands the
		/// foreground back and forth; without one, the operation is polled every 250 ms.
		/// </summary>
		private static async Task WaitForCompletionAsync(IBaseIPC proxy, Guid operationID, IntPtr owner)
		{
			if (owner != IntPtr.Zero)
			{
				using (ClientParentForm form = new ClientParentForm(proxy, operationID))
				{
					form.ShowDialog(new OwnerWindow(owner));
				}
			}
			else
			{
				while (!proxy.IsComplete(operationID))
				{
					await Task.Delay(250);
				}
			}
		}

		/// <summary>
		/// A keep-alive timeout of zero lets the far side end at once.
		/// </summary>
		private static void Release(IBaseIPC proxy, IDisposable client)
		{
			if (client == null)
				return;

			try
			{
				proxy.SetKeepAliveTimeout(0);
			}
			catch (Exception ex)
			{
				log.InfoFormat("Release - the far side is gone already: {0}", ex.Message);
			}
			client.Dispose();
		}

		private static WindowPos? GetOwnerCenter(IntPtr owner)
		{
			return owner == IntPtr.Zero ? (WindowPos?)null : GetOwnerPos(owner);
		}

		/// <summary>
		/// The centre of the owner window, or of the primary screen when there is none.
		/// </summary>
		private static WindowPos GetOwnerPos(IntPtr owner)
		{
			System.Drawing.Rectangle	bounds;
			if (owner == IntPtr.Zero)
			{
				bounds = Screen.PrimaryScreen.Bounds;
			}
			else
			{
				GetWindowRect(owner, out RECT rect);
				bounds = System.Drawing.Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
			}
			return new WindowPos { X = bounds.Left + bounds.Width / 2, Y = bounds.Top + bounds.Height / 2 };
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct RECT
		{
			public int	Left, Top, Right, Bottom;
		}

		[DllImport("user32.dll")]
		private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

		private sealed class OwnerWindow : IWin32Window
		{
			public IntPtr	Handle		{ get; private set; }

			public OwnerWindow(IntPtr handle)
			{
				Handle = handle;
			}
		}
	}
}
