/*
 * Declares the contracts between a caller and a sync client running in another process. The IPC
 * interfaces start an operation and hand back a Guid. The caller then polls IsComplete with that
 * Guid and reads the outcome as a string from GetResults. IEnhancedSyncOperations offers the same
 * operations as awaitable tasks with typed results, generic over the caller's window type.
 * WindowPos carries the owner window's center, and it is nullable on calls where an owner is
 * optional.
 */
using System;
using System.Threading.Tasks;

namespace PrilelixSyncClientLib {
	/// <summary>
	/// Marked serializable because it is passed as an argument through the IPC interfaces below.
	/// </summary>
	[Serializable]
	public struct WindowPos {
		public int X;
		public int Y;
	}

	/// <summary>
	/// Members common to both IPC interfaces; the per-operation members take the Guid returned by
	/// the call that started the operation.
	/// </summary>
	public interface IBaseIPC {
		void KeepAlive();
		void SetKeepAliveTimeout(int seconds);
		bool IsComplete(Guid operationID);
		string GetResults(Guid operationID);
		int GetProcessID();
		void Activate(Guid operationID);
		void GetActivatePermission(Guid operationID, int processID);
		void CloseWindow(Guid operationID);
	}

	/// <summary>
	/// Each method starts an operation and returns its Guid rather than a result; the result is
	/// read later through IsComplete and GetResults.
	/// </summary>
	public interface ISyncOperationIPC : IBaseIPC {
		Guid Logout(WindowPos? ownerCenter);
		Guid GetLoginState(WindowPos? ownerCenter);
		Guid PerformLogin(WindowPos? ownerCenter, string userName, string password);
		Guid SwitchUserDlg(WindowPos? ownerCenter, string userName, string password);
		Guid ConfigureLoginDlg(WindowPos ownerCenter);
		Guid GetUserAccounts(WindowPos ownerCenter, string regionGUID);
		Guid EditUserAccount(WindowPos ownerCenter, string userGUID, bool bReadOnly);
		Guid DeleteUserAccount(WindowPos ownerCenter, string userGUID);
		Guid RestoreUserAccount(WindowPos ownerCenter, string userGUID);
		Guid ValidateSchema(WindowPos? ownerCenter, int minSchema, int maxSchema);
		Guid PackageChanges(WindowPos ownerCenter, string description = null);
		Guid Sync(WindowPos ownerCenter);
		Guid HandleSiteLicenseRequest(WindowPos? ownerCenter, byte[] reqData, bool bSilent = false);
	}

	/// <summary>
	/// Startup channel: Start takes the pipe name and, like the other operations, returns a Guid to
	/// poll.
	/// </summary>
	public interface IStartupIPC : IBaseIPC {
		Guid Start(WindowPos? ownerCenter, string pipeName);
	}

	/// <summary>
	/// Task-based startup, where WindowType is the caller's own window class used as the owner.
	/// </summary>
	public interface IClientStartup<WindowType> {
		Task StartAsync(WindowType owner, string pipeName);
	}

	/// <summary>
	/// Task-based counterparts of ISyncOperationIPC that take an owner window instead of a
	/// WindowPos and return typed results instead of strings.
	/// </summary>
	public interface IEnhancedSyncOperations<WindowType> {
		Task LogoutAsync(WindowType owner);
		Task<PrilelixLocalLoginState> GetLoginStateAsync(WindowType owner);
		Task<PrilelixUserInfo> PerformLoginAsync(WindowType owner, string userName, string password);
		Task<PrilelixUserInfo> SwitchUserDlgAsync(WindowType owner, string userName, string password);
		Task ConfigureLoginDlgAsync(WindowType owner);
		Task<PrilelixUserInfo[]> GetUserAccountsAsync(WindowType owner, string regionGUID);
		Task<bool> EditUserAccountAsync(WindowType owner, string userGUID, bool bReadOnly);
		Task DeleteUserAccountAsync(WindowType owner, string userGUID);
		Task RestoreUserAccountAsync(WindowType owner, string userGUID);
		Task<int> ValidateSchemaAsync(WindowType owner, int minSchema, int maxSchema);
		Task<bool> PackageChangesAsync(WindowType owner, string description = null);
		Task<bool> SyncAsync(WindowType owner);
		Task<byte[]> HandleSiteLicenseRequestAsync(WindowType owner, byte[] reqData, bool bSilent = false);
	}
}
