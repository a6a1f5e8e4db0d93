/*
 * Wraps two named-pipe connections to the helper process in typed proxies, and describes the
 * manifest of client files. Each client class opens a pipe client, wraps it in a command executor
 * and builds a private proxy on that executor. Each proxy method copies its arguments into a
 * private input struct and sends the struct with the method's name. It then returns the
 * _returnValue_ field of the output struct. Operations that start work return a Guid, which the
 * caller then passes to IsComplete, GetResults, Activate, GetActivatePermission and CloseWindow on
 * the same proxy. The manifest keeps file properties in a case-insensitive dictionary and
 * serializes them through an array view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using CmnWebAPI;

namespace PrilelixSyncClientLib
{
	internal sealed partial class StartupIPC_Client : IDisposable
	{
		/// <summary>
		/// Shared by the executor and proxy built in the constructor, and owned by this wrapper.
		/// </summary>
		private NamedPipeClient				m_Client;

		/// <summary>
		/// Set once in the constructor; callers reach the helper's startup methods only through
		/// this interface.
		/// </summary>
		public IStartupIPC					Proxy					{ get; private set; }


		public StartupIPC_Client(string pipeName)
		{
			m_Client = new NamedPipeClient(pipeName);
			// A connect timeout of 30000 ms, that is 30 seconds, applies whenever this pipe client
			// connects.
			m_Client.ConnectTimeoutMs = 30000;

			CmdProcExecutor		cmdExec = new CmdProcExecutor(m_Client);
			Proxy = new StartupIPC_Proxy(cmdExec);
		}

		/// <summary>
		/// Disposes only the pipe client, while Proxy stays set, so dispose the wrapper only after
		/// the last proxy call.
		/// </summary>
		public void	Dispose()
		{
			m_Client.Dispose();
		}


		[PrilelixRpcProxy(typeof(IStartupIPC))]
		private partial class StartupIPC_Proxy : IStartupIPC
		{
			private IMethodExecutor	m_Executor;

			/// <summary>
			/// Takes any IMethodExecutor, so the proxy does no pipe I/O itself; the client passes
			/// the pipe-backed executor.
			/// </summary>
			public StartupIPC_Proxy(IMethodExecutor methodExecutor)
			{
				m_Executor = methodExecutor;
			}

			public Guid		Start(WindowPos? ownerCenter, string pipeName)
			{
				// The method name string and the struct field names mirror the interface member
				// and its parameters, so keep all three in step when renaming.
				var input = new Start_InputParams { ownerCenter = ownerCenter, pipeName = pipeName };
				var output = m_Executor.ExecuteMethod<
										Start_InputParams, Start_OutputParams>("Start", input);
				// The Guid identifies the started operation and is the key for the later polling
				// and window calls.
				return output._returnValue_;
			}

			public void		KeepAlive()
			{
				var input = new KeepAlive_InputParams { };
				// The output is never read; the call is made for its effect, and any failure
				// surfaces as whatever ExecuteMethod throws.
				var output = m_Executor.ExecuteMethod<
										KeepAlive_InputParams, KeepAlive_OutputParams>("KeepAlive", input);
			}

			public void		SetKeepAliveTimeout(int seconds)
			{
				// seconds travels unchanged; no range check is made here, so zero or negative
				// values are sent as given.
				var input = new SetKeepAliveTimeout_InputParams { seconds = seconds };
				var output = m_Executor.ExecuteMethod<
										SetKeepAliveTimeout_InputParams, SetKeepAliveTimeout_OutputParams>("SetKeepAliveTimeout", input);
			}

			public bool		IsComplete(Guid operationID)
			{
				var input = new IsComplete_InputParams { operationID = operationID };
				// Each poll is a fresh round trip, since the proxy keeps no cached answer.
				var output = m_Executor.ExecuteMethod<
										IsComplete_InputParams, IsComplete_OutputParams>("IsComplete", input);
				return output._returnValue_;
			}

			public string	GetResults(Guid operationID)
			{
				var input = new GetResults_InputParams { operationID = operationID };
				var output = m_Executor.ExecuteMethod<
										GetResults_InputParams, GetResults_OutputParams>("GetResults", input);
				// Returns the string exactly as the output struct holds it, null included.
				return output._returnValue_;
			}

			public int		GetProcessID()
			{
				var input = new GetProcessID_InputParams { };
				var output = m_Executor.ExecuteMethod<
										GetProcessID_InputParams, GetProcessID_OutputParams>("GetProcessID", input);
				return output._returnValue_;
			}

			public void		Activate(Guid operationID)
			{
				var input = new Activate_InputParams { operationID = operationID };
				var output = m_Executor.ExecuteMethod<
										Activate_InputParams, Activate_OutputParams>("Activate", input);
			}

			public void		GetActivatePermission(Guid operationID, int processID)
			{
				// Pairs the operation ID with a process ID; ClientParentForm passes its own
				// process ID and makes this call just before activating itself and calling
				// CloseWindow.
				var input = new GetActivatePermission_InputParams { operationID = operationID, processID = processID };
				var output = m_Executor.ExecuteMethod<
										GetActivatePermission_InputParams, GetActivatePermission_OutputParams>("GetActivatePermission", input);
			}

			public void		CloseWindow(Guid operationID)
			{
				var input = new CloseWindow_InputParams { operationID = operationID };
				var output = m_Executor.ExecuteMethod<
										CloseWindow_InputParams, CloseWindow_OutputParams>("CloseWindow", input);
			}


			/// <summary>
			/// Private wire shapes: each field name mirrors a parameter of the same-named method,
			/// and each _returnValue_ carries that method's result type.
			/// </summary>
			private struct Activate_InputParams
			{
				public Guid			operationID;
			}
			private struct CloseWindow_InputParams
			{
				public Guid			operationID;
			}
			private struct GetActivatePermission_InputParams
			{
				public Guid			operationID;
				public int			processID;
			}
			private struct GetProcessID_OutputParams
			{
				public int			_returnValue_;
			}
			private struct GetResults_InputParams
			{
				public Guid			operationID;
			}
			private struct GetResults_OutputParams
			{
				public string		_returnValue_;
			}
			private struct IsComplete_InputParams
			{
				public Guid			operationID;
			}
			private struct IsComplete_OutputParams
			{
				public bool			_returnValue_;
			}
			private struct SetKeepAliveTimeout_InputParams
			{
				public int			seconds;
			}
			private struct Start_InputParams
			{
				public WindowPos?	ownerCenter;
				public string		pipeName;
			}
			private struct Start_OutputParams
			{
				public Guid		_returnValue_;
			}
		}
	}

	internal sealed partial class SyncOperationIPC_Client : IDisposable
	{
		/// <summary>
		/// Owned here and shared with this wrapper's executor and proxy; it is separate from the
		/// startup client's pipe, and each wrapper is disposed on its own.
		/// </summary>
		private NamedPipeClient				m_Client;

		public ISyncOperationIPC			Proxy					{ get; private set; }


		public SyncOperationIPC_Client(string pipeName)
		{
			m_Client = new NamedPipeClient(pipeName);
			// Same 30-second connect timeout as the startup client.
			m_Client.ConnectTimeoutMs = 30000;

			CmdProcExecutor		cmdExec = new CmdProcExecutor(m_Client);
			Proxy = new SyncOperationIPC_Proxy(cmdExec);
		}

		public void	Dispose()
		{
			m_Client.Dispose();
		}


		[PrilelixRpcProxy(typeof(ISyncOperationIPC))]
		private partial class SyncOperationIPC_Proxy : ISyncOperationIPC
		{
			private IMethodExecutor	m_Executor;

			public SyncOperationIPC_Proxy(IMethodExecutor methodExecutor)
			{
				m_Executor = methodExecutor;
			}

			/// <summary>
			/// Like the other operation methods, Logout returns a Guid naming the operation rather
			/// than its outcome; poll IsComplete and read GetResults with that Guid.
			/// </summary>
			public Guid		Logout(WindowPos? ownerCenter)
			{
				var input = new Logout_InputParams { ownerCenter = ownerCenter };
				var output = m_Executor.ExecuteMethod<
										Logout_InputParams, Logout_OutputParams>("Logout", input);
				return output._returnValue_;
			}

			public Guid		GetLoginState(WindowPos? ownerCenter)
			{
				// A null ownerCenter is carried as is in the nullable field. Methods taking a
				// plain WindowPos, such as ConfigureLoginDlg and Sync, always send a position.
				var input = new GetLoginState_InputParams { ownerCenter = ownerCenter };
				var output = m_Executor.ExecuteMethod<
										GetLoginState_InputParams, GetLoginState_OutputParams>("GetLoginState", input);
				return output._returnValue_;
			}

			public Guid		PerformLogin(WindowPos? ownerCenter, string userName, string password)
			{
				// userName and password are copied into the input struct and sent as given, with
				// no trimming or checks.
				var input = new PerformLogin_InputParams { ownerCenter = ownerCenter, userName = userName, password = password };
				var output = m_Executor.ExecuteMethod<
										PerformLogin_InputParams, PerformLogin_OutputParams>("PerformLogin", input);
				return output._returnValue_;
			}

			public Guid		SwitchUserDlg(WindowPos? ownerCenter, string userName, string password)
			{
				var input = new SwitchUserDlg_InputParams { ownerCenter = ownerCenter, userName = userName, password = password };
				var output = m_Executor.ExecuteMethod<
										SwitchUserDlg_InputParams, SwitchUserDlg_OutputParams>("SwitchUserDlg", input);
				return output._returnValue_;
			}

			public Guid		ConfigureLoginDlg(WindowPos ownerCenter)
			{
				var input = new ConfigureLoginDlg_InputParams { ownerCenter = ownerCenter };
				var output = m_Executor.ExecuteMethod<
										ConfigureLoginDlg_InputParams, ConfigureLoginDlg_OutputParams>("ConfigureLoginDlg", input);
				return output._returnValue_;
			}

			public Guid		GetUserAccounts(WindowPos ownerCenter, string regionGUID)
			{
				// regionGUID and the userGUID arguments below travel as strings, not Guid values,
				// so their format is not checked on this side.
				var input = new GetUserAccounts_InputParams { ownerCenter = ownerCenter, regionGUID = regionGUID };
				var output = m_Executor.ExecuteMethod<
										GetUserAccounts_InputParams, GetUserAccounts_OutputParams>("GetUserAccounts", input);
				return output._returnValue_;
			}

			public Guid		EditUserAccount(WindowPos ownerCenter, string userGUID, bool bReadOnly)
			{
				// bReadOnly is forwarded with the user ID; the proxy does not interpret it.
				var input = new EditUserAccount_InputParams { ownerCenter = ownerCenter, userGUID = userGUID, bReadOnly = bReadOnly };
				var output = m_Executor.ExecuteMethod<
										EditUserAccount_InputParams, EditUserAccount_OutputParams>("EditUserAccount", input);
				return output._returnValue_;
			}

			public Guid		DeleteUserAccount(WindowPos ownerCenter, string userGUID)
			{
				var input = new DeleteUserAccount_InputParams { ownerCenter = ownerCenter, userGUID = userGUID };
				var output = m_Executor.ExecuteMethod<
										DeleteUserAccount_InputParams, DeleteUserAccount_OutputParams>("DeleteUserAccount", input);
				return output._returnValue_;
			}

			public Guid		RestoreUserAccount(WindowPos ownerCenter, string userGUID)
			{
				var input = new RestoreUserAccount_InputParams { ownerCenter = ownerCenter, userGUID = userGUID };
				var output = m_Executor.ExecuteMethod<
										RestoreUserAccount_InputParams, RestoreUserAccount_OutputParams>("RestoreUserAccount", input);
				return output._returnValue_;
			}

			public Guid		ValidateSchema(WindowPos? ownerCenter, int minSchema, int maxSchema)
			{
				// The bounds are sent unchanged, and no check is made that minSchema is at most
				// maxSchema, so a pair such as 5 and 3 is passed along as given.
				var input = new ValidateSchema_InputParams { ownerCenter = ownerCenter, minSchema = minSchema, maxSchema = maxSchema };
				var output = m_Executor.ExecuteMethod<
										ValidateSchema_InputParams, ValidateSchema_OutputParams>("ValidateSchema", input);
				return output._returnValue_;
			}

			public Guid		PackageChanges(WindowPos ownerCenter, string description)
			{
				var input = new PackageChanges_InputParams { ownerCenter = ownerCenter, description = description };
				var output = m_Executor.ExecuteMethod<
										PackageChanges_InputParams, PackageChanges_OutputParams>("PackageChanges", input);
				return output._returnValue_;
			}

			public Guid		Sync(WindowPos ownerCenter)
			{
				var input = new Sync_InputParams { ownerCenter = ownerCenter };
				var output = m_Executor.ExecuteMethod<
										Sync_InputParams, Sync_OutputParams>("Sync", input);
				return output._returnValue_;
			}

			public Guid		HandleSiteLicenseRequest(WindowPos? ownerCenter, byte[] reqData, bool bSilent)
			{
				// reqData and bSilent go into the struct unchanged, including a null or empty
				// array.
				var input = new HandleSiteLicenseRequest_InputParams { ownerCenter = ownerCenter, reqData = reqData, bSilent = bSilent};
				var output = m_Executor.ExecuteMethod<
										HandleSiteLicenseRequest_InputParams, HandleSiteLicenseRequest_OutputParams>("HandleSiteLicenseRequest", input);
				return output._returnValue_;
			}

			public void		KeepAlive()
			{
				// The keep-alive, polling and window methods below match the startup proxy's, but
				// go over this proxy's own pipe.
				var input = new KeepAlive_InputParams { };
				var output = m_Executor.ExecuteMethod<
										KeepAlive_InputParams, KeepAlive_OutputParams>("KeepAlive", input);
			}

			public void		SetKeepAliveTimeout(int seconds)
			{
				var input = new SetKeepAliveTimeout_InputParams { seconds = seconds };
				var output = m_Executor.ExecuteMethod<
										SetKeepAliveTimeout_InputParams, SetKeepAliveTimeout_OutputParams>("SetKeepAliveTimeout", input);
			}

			public bool		IsComplete(Guid operationID)
			{
				var input = new IsComplete_InputParams { operationID = operationID };
				var output = m_Executor.ExecuteMethod<
										IsComplete_InputParams, IsComplete_OutputParams>("IsComplete", input);
				return output._returnValue_;
			}

			public string	GetResults(Guid operationID)
			{
				var input = new GetResults_InputParams { operationID = operationID };
				var output = m_Executor.ExecuteMethod<
										GetResults_InputParams, GetResults_OutputParams>("GetResults", input);
				return output._returnValue_;
			}

			public int		GetProcessID()
			{
				var input = new GetProcessID_InputParams { };
				var output = m_Executor.ExecuteMethod<
										GetProcessID_InputParams, GetProcessID_OutputParams>("GetProcessID", input);
				return output._returnValue_;
			}

			public void		Activate(Guid operationID)
			{
				var input = new Activate_InputParams { operationID = operationID };
				var output = m_Executor.ExecuteMethod<
										Activate_InputParams, Activate_OutputParams>("Activate", input);
			}

			public void		GetActivatePermission(Guid operationID, int processID)
			{
				var input = new GetActivatePermission_InputParams { operationID = operationID, processID = processID };
				var output = m_Executor.ExecuteMethod<
										GetActivatePermission_InputParams, GetActivatePermission_OutputParams>("GetActivatePermission", input);
			}

			public void		CloseWindow(Guid operationID)
			{
				var input = new CloseWindow_InputParams { operationID = operationID };
				var output = m_Executor.ExecuteMethod<
										CloseWindow_InputParams, CloseWindow_OutputParams>("CloseWindow", input);
			}


			/// <summary>
			/// Field names mirror the parameters of the same-named method; the structs of
			/// nullable-owner methods use WindowPos? and the others use WindowPos, matching their
			/// signatures.
			/// </summary>
			private struct Activate_InputParams
			{
				public Guid			operationID;
			}
			private struct CloseWindow_InputParams
			{
				public Guid			operationID;
			}
			private struct ConfigureLoginDlg_InputParams
			{
				public WindowPos	ownerCenter;
			}
			private struct ConfigureLoginDlg_OutputParams
			{
				public Guid		_returnValue_;
			}
			private struct DeleteUserAccount_InputParams
			{
				public WindowPos	ownerCenter;
				public string		userGUID;
			}
			private struct DeleteUserAccount_OutputParams
			{
				public Guid		_returnValue_;
			}
			private struct EditUserAccount_InputParams
			{
				public WindowPos	ownerCenter;
				public string		userGUID;
				public bool			bReadOnly;
			}
			private struct EditUserAccount_OutputParams
			{
				public Guid			_returnValue_;
			}
			private struct GetActivatePermission_InputParams
			{
				public Guid			operationID;
				public int			processID;
			}
			private struct GetLoginState_InputParams
			{
				public WindowPos?	ownerCenter;
			}
			private struct GetLoginState_OutputParams
			{
				public Guid		_returnValue_;
			}
			private struct GetProcessID_OutputParams
			{
				public int			_returnValue_;
			}
			private struct GetResults_InputParams
			{
				public Guid			operationID;
			}
			private struct GetResults_OutputParams
			{
				public string		_returnValue_;
			}
			private struct GetUserAccounts_InputParams
			{
				public WindowPos	ownerCenter;
				public string		regionGUID;
			}
			private struct GetUserAccounts_OutputParams
			{
				public Guid		_returnValue_;
			}
			private struct HandleSiteLicenseRequest_InputParams
			{
				public WindowPos?	ownerCenter;
				public byte[]		reqData;
				public bool			bSilent;
			}
			private struct HandleSiteLicenseRequest_OutputParams
			{
				public Guid		_returnValue_;
			}
			private struct IsComplete_InputParams
			{
				public Guid			operationID;
			}
			private struct IsComplete_OutputParams
			{
				public bool			_returnValue_;
			}
			private struct Logout_InputParams
			{
				public WindowPos?	ownerCenter;
			}
			private struct Logout_OutputParams
			{
				public Guid		_returnValue_;
			}
			private struct PackageChanges_InputParams
			{
				public WindowPos	ownerCenter;
				public string		description;
			}
			private struct PackageChanges_OutputParams
			{
				public Guid		_returnValue_;
			}
			private struct PerformLogin_InputParams
			{
				public WindowPos?	ownerCenter;
				public string		userName;
				public string		password;
			}
			private struct PerformLogin_OutputParams
			{
				public Guid		_returnValue_;
			}
			private struct RestoreUserAccount_InputParams
			{
				public WindowPos	ownerCenter;
				public string		userGUID;
			}
			private struct RestoreUserAccount_OutputParams
			{
				public Guid		_returnValue_;
			}
			private struct SetKeepAliveTimeout_InputParams
			{
				public int			seconds;
			}
			private struct SwitchUserDlg_InputParams
			{
				public WindowPos?	ownerCenter;
				public string		userName;
				public string		password;
			}
			private struct SwitchUserDlg_OutputParams
			{
				public Guid		_returnValue_;
			}
			private struct Sync_InputParams
			{
				public WindowPos	ownerCenter;
			}
			private struct Sync_OutputParams
			{
				public Guid		_returnValue_;
			}
			private struct ValidateSchema_InputParams
			{
				public WindowPos?	ownerCenter;
				public int			minSchema;
				public int			maxSchema;
			}
			private struct ValidateSchema_OutputParams
			{
				public Guid		_returnValue_;
			}
		}
	}

	/// <summary>
	/// Only ManifestID and FileEntryArray carry DataMember, so serialized form sees the files as an
	/// array of name and properties pairs, while code works with the Files dictionary.
	/// </summary>
	[DataContract]
	public class ClientManifest
	{
		/// <summary>
		/// These are path fragments that each begin with a slash; for example, ClientUrlRoot
		/// followed by ClientManifestUrlName reads /Client/NetCore3.1/ClientManifest.json.
		/// </summary>
		public const string		ClientUrlRoot = "/Client/NetCore3.1";
		public const string		ClientManifestUrlName = "/ClientManifest.json";
		public const string		ClientBinariesUrlRoot = "/ClientBinaries";
		public const string		ClientBinaryUrlExtension = ".binary";
		public const string		ClientBackgroundUrlExtension = ".bkgnd";

		[DataMember]
		public Guid				ManifestID					{ get; set; }

		/// <summary>
		/// Exposes the live dictionary, not a copy, so edits made through Files change what
		/// FileEntryArray returns next.
		/// </summary>
		public Dictionary<string, FileProperties>	Files
								{ get { return m_Files; } }
		[DataMember]
		public FileEntry[]		FileEntryArray
								{
									// Builds a new array on every read, in dictionary enumeration
									// order, so changing the array leaves Files alone; entries
									// still share the same FileProperties objects.
									get { return Files.Select(entry => new FileEntry{ Name = entry.Key, Properties = entry.Value }).ToArray(); }
									set
									{
										// Replaces every entry by clearing first and then adding
										// each one. Because keys ignore case, names such as a.dll
										// and A.DLL collide, and Add throws. A null array or a
										// null Name also throws, and after a throw Files holds
										// only the entries added before it.
										Files.Clear();
										foreach (var	entry in value)
											Files.Add(entry.Name, entry.Properties);
									}
								}
		/// <summary>
		/// OrdinalIgnoreCase makes lookups by file name case-insensitive and independent of
		/// culture.
		/// </summary>
		protected Dictionary<string, FileProperties>	m_Files =
								new Dictionary<string, FileProperties>(StringComparer.OrdinalIgnoreCase);


		/// <summary>
		/// Sha256 is a raw byte array, and the class overrides no equality, so two instances
		/// compare equal only by reference.
		/// </summary>
		public class FileProperties
		{
			public long			Size						{ get; set; }
			public DateTime		LastModified				{ get; set; }
			public byte[]		Sha256						{ get; set; }
		}


		/// <summary>
		/// Pairs a dictionary key with its value for the serialized array form.
		/// </summary>
		public class FileEntry
		{
			public string		Name						{ get; set; }
			public FileProperties	Properties				{ get; set; }
		}

	}
}
