/*
 * Exposes an ISyncOperationIPC implementation over a named pipe in the same way as the startup
 * host: a stub wrapped in an ExecutorCmdProc is served by a NamedPipeHost that starts inside the
 * constructor. Requests name a method as a string and carry JSON arguments. The stub deserializes
 * them into that method's input struct, calls the implementation and wraps the return value in an
 * output struct that is serialized back to JSON. Besides the login, account, schema, packaging,
 * sync and license calls, it answers the same keep-alive, completion, result, process-ID and
 * window calls as the startup stub. A failure in any step comes back as ExceptionInfo in the
 * result.
 */
using System;
using System.Threading.Tasks;
using CmnWebAPI;
using Newtonsoft.Json.Linq;

namespace PrilelixSyncClientLib
{
    /// <summary>
    /// Owns the pipe host; with no finalizer, the pipe is released only through Dispose.
    /// </summary>
    internal sealed class SyncOperationIPC_Host : IDisposable
    {
        private NamedPipeHost m_NpHost;

        /// <summary>
        /// The pipe name and implementation go straight to the pipe host and the stub without
        /// checks.
        /// </summary>
        public SyncOperationIPC_Host(string pipeName, ISyncOperationIPC impl)
        {
            ExecutorCmdProc cmdProc = new ExecutorCmdProc(new SyncOperationIPC_Stub(impl));
            m_NpHost = new NamedPipeHost(pipeName, cmdProc, 4096, 4096);
            // Serving starts inside the constructor, so there is no separate start step.
            m_NpHost.Run();
        }

        public void Dispose()
        {
            // Forwards to the pipe host, which is set whenever the constructor finished.
            m_NpHost.Dispose();
        }

        /// <summary>
        /// Maps each string method name to one ISyncOperationIPC member; every case follows the
        /// same steps: deserialize the input, call the member, store the return value in the output
        /// struct, serialize it.
        /// </summary>
        [PrilelixRpcStub(typeof(ISyncOperationIPC))]
        private class SyncOperationIPC_Stub : IMethodExecutor
        {
            private ISyncOperationIPC m_Impl;

            public SyncOperationIPC_Stub(ISyncOperationIPC impl)
            {
                m_Impl = impl;
            }

            public OutputWrapper<JObject> ExecuteMethod(string methodName, JObject inputParamsJson)
            {
                // Returns at once because ExecuteMethodAsync completes synchronously and hands
                // back a finished task.
                return ExecuteMethodAsync(methodName, inputParamsJson).Result;
            }

            public Task<OutputWrapper<JObject>> ExecuteMethodAsync(string methodName, JObject inputParamsJson)
            {
                // Output is assigned last in each case, so after a failure only Error is set.
                OutputWrapper<JObject> result = default(OutputWrapper<JObject>);
                try
                {
                    switch (methodName)
                    {
                        case "Logout":
                        {
                            // With a nullable ownerCenter, an absent or null value reaches Logout
                            // as null.
                            Logout_InputParams input = inputParamsJson.ToObject<Logout_InputParams>();
                            Logout_OutputParams output;
                            // Logout returns a Guid, the same type as the operationID that
                            // IsComplete, GetResults, Activate and CloseWindow take.
                            output._returnValue_ = m_Impl.Logout(input.ownerCenter);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "GetLoginState":
                        {
                            GetLoginState_InputParams input = inputParamsJson.ToObject<GetLoginState_InputParams>();
                            GetLoginState_OutputParams output;
                            output._returnValue_ = m_Impl.GetLoginState(input.ownerCenter);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "PerformLogin":
                        {
                            PerformLogin_InputParams input = inputParamsJson.ToObject<PerformLogin_InputParams>();
                            PerformLogin_OutputParams output;
                            // The user name and password are passed on as sent; a property missing
                            // from the JSON arrives as null.
                            output._returnValue_ = m_Impl.PerformLogin(input.ownerCenter, input.userName, input.password);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "SwitchUserDlg":
                        {
                            SwitchUserDlg_InputParams input = inputParamsJson.ToObject<SwitchUserDlg_InputParams>();
                            SwitchUserDlg_OutputParams output;
                            // Takes the same three inputs as PerformLogin, read through its own
                            // struct of identical shape.
                            output._returnValue_ = m_Impl.SwitchUserDlg(input.ownerCenter, input.userName, input.password);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "ConfigureLoginDlg":
                        {
                            // ConfigureLoginDlg takes a non-nullable WindowPos: an absent
                            // ownerCenter gives its default value, while a JSON null fails
                            // conversion and is reported in Error.
                            ConfigureLoginDlg_InputParams input = inputParamsJson.ToObject<ConfigureLoginDlg_InputParams>();
                            ConfigureLoginDlg_OutputParams output;
                            output._returnValue_ = m_Impl.ConfigureLoginDlg(input.ownerCenter);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "GetUserAccounts":
                        {
                            GetUserAccounts_InputParams input = inputParamsJson.ToObject<GetUserAccounts_InputParams>();
                            GetUserAccounts_OutputParams output;
                            // regionGUID is a string, not a Guid, so its text reaches the
                            // implementation without any format check here.
                            output._returnValue_ = m_Impl.GetUserAccounts(input.ownerCenter, input.regionGUID);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "EditUserAccount":
                        {
                            EditUserAccount_InputParams input = inputParamsJson.ToObject<EditUserAccount_InputParams>();
                            EditUserAccount_OutputParams output;
                            // bReadOnly is false when the JSON omits it.
                            output._returnValue_ = m_Impl.EditUserAccount(input.ownerCenter, input.userGUID, input.bReadOnly);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "DeleteUserAccount":
                        {
                            DeleteUserAccount_InputParams input = inputParamsJson.ToObject<DeleteUserAccount_InputParams>();
                            DeleteUserAccount_OutputParams output;
                            // Delete and restore take the same ownerCenter and userGUID pair, both
                            // passed on as received.
                            output._returnValue_ = m_Impl.DeleteUserAccount(input.ownerCenter, input.userGUID);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "RestoreUserAccount":
                        {
                            RestoreUserAccount_InputParams input = inputParamsJson.ToObject<RestoreUserAccount_InputParams>();
                            RestoreUserAccount_OutputParams output;
                            output._returnValue_ = m_Impl.RestoreUserAccount(input.ownerCenter, input.userGUID);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "ValidateSchema":
                        {
                            ValidateSchema_InputParams input = inputParamsJson.ToObject<ValidateSchema_InputParams>();
                            ValidateSchema_OutputParams output;
                            // minSchema and maxSchema arrive as ints with no ordering check here;
                            // a missing bound becomes 0.
                            output._returnValue_ = m_Impl.ValidateSchema(input.ownerCenter, input.minSchema, input.maxSchema);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "PackageChanges":
                        {
                            PackageChanges_InputParams input = inputParamsJson.ToObject<PackageChanges_InputParams>();
                            PackageChanges_OutputParams output;
                            // The description may be null when the property is absent.
                            output._returnValue_ = m_Impl.PackageChanges(input.ownerCenter, input.description);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "Sync":
                        {
                            Sync_InputParams input = inputParamsJson.ToObject<Sync_InputParams>();
                            Sync_OutputParams output;
                            // Sync needs only a non-nullable ownerCenter.
                            output._returnValue_ = m_Impl.Sync(input.ownerCenter);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "HandleSiteLicenseRequest":
                        {
                            // reqData is a byte array, which Json.NET reads from a base64 string;
                            // bSilent is false when omitted.
                            HandleSiteLicenseRequest_InputParams input = inputParamsJson.ToObject<HandleSiteLicenseRequest_InputParams>();
                            HandleSiteLicenseRequest_OutputParams output;
                            output._returnValue_ = m_Impl.HandleSiteLicenseRequest(input.ownerCenter, input.reqData, input.bSilent);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "KeepAlive":
                        {
                            // KeepAlive takes no arguments, so the deserialized empty struct is
                            // dropped.
                            inputParamsJson.ToObject<KeepAlive_InputParams>();
                            m_Impl.KeepAlive();
                            // An empty output struct serializes to {}, the reply for calls without
                            // a return value.
                            KeepAlive_OutputParams output = new KeepAlive_OutputParams();
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "SetKeepAliveTimeout":
                        {
                            SetKeepAliveTimeout_InputParams input = inputParamsJson.ToObject<SetKeepAliveTimeout_InputParams>();
                            m_Impl.SetKeepAliveTimeout(input.seconds);
                            SetKeepAliveTimeout_OutputParams output = new SetKeepAliveTimeout_OutputParams();
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "IsComplete":
                        {
                            IsComplete_InputParams input = inputParamsJson.ToObject<IsComplete_InputParams>();
                            IsComplete_OutputParams output;
                            // IsComplete returns a bool and GetResults a string, unlike the Guid
                            // results of the dialog, login and sync calls.
                            output._returnValue_ = m_Impl.IsComplete(input.operationID);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "GetResults":
                        {
                            GetResults_InputParams input = inputParamsJson.ToObject<GetResults_InputParams>();
                            GetResults_OutputParams output;
                            output._returnValue_ = m_Impl.GetResults(input.operationID);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "GetProcessID":
                        {
                            inputParamsJson.ToObject<GetProcessID_InputParams>();
                            GetProcessID_OutputParams output;
                            output._returnValue_ = m_Impl.GetProcessID();
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "Activate":
                        {
                            Activate_InputParams input = inputParamsJson.ToObject<Activate_InputParams>();
                            // Activate, CloseWindow and GetActivatePermission return nothing, so
                            // only an empty object or an Error goes back.
                            m_Impl.Activate(input.operationID);
                            Activate_OutputParams output = new Activate_OutputParams();
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "GetActivatePermission":
                        {
                            GetActivatePermission_InputParams input = inputParamsJson.ToObject<GetActivatePermission_InputParams>();
                            // Both operationID and processID are passed; a missing processID
                            // becomes 0 and a missing operationID becomes an empty Guid.
                            m_Impl.GetActivatePermission(input.operationID, input.processID);
                            GetActivatePermission_OutputParams output = new GetActivatePermission_OutputParams();
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "CloseWindow":
                        {
                            CloseWindow_InputParams input = inputParamsJson.ToObject<CloseWindow_InputParams>();
                            m_Impl.CloseWindow(input.operationID);
                            CloseWindow_OutputParams output = new CloseWindow_OutputParams();
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        default:
                            // An unknown name is thrown into the catch below, so it comes back as
                            // Error like any other failure.
                            throw new Exception("Unknown method name \"" + methodName + "\"");
                    }
                }
                catch (Exception ex)
                {
                    // Conversion, implementation and serialization failures all end here instead
                    // of leaving the method.
                    result.Error = new ExceptionInfo(ex);
                }
                // The task is already complete; all work above ran on the calling thread.
                return Task.FromResult(result);
            }

            /// <summary>
            /// These structs define the JSON format: field names are the property names, and they
            /// are ordered alphabetically rather than in dispatch order.
            /// </summary>
            private struct Activate_InputParams
            {
                public Guid operationID;
            }

            private struct Activate_OutputParams
            {
            }

            private struct CloseWindow_InputParams
            {
                public Guid operationID;
            }

            private struct CloseWindow_OutputParams
            {
            }

            private struct ConfigureLoginDlg_InputParams
            {
                /// <summary>
                /// Non-nullable here, unlike in GetLoginState, so a JSON null is rejected during
                /// conversion.
                /// </summary>
                public WindowPos ownerCenter;
            }

            private struct ConfigureLoginDlg_OutputParams
            {
                public Guid _returnValue_;
            }

            private struct DeleteUserAccount_InputParams
            {
                public WindowPos ownerCenter;
                public string userGUID;
            }

            private struct DeleteUserAccount_OutputParams
            {
                public Guid _returnValue_;
            }

            private struct EditUserAccount_InputParams
            {
                public WindowPos ownerCenter;
                public string userGUID;
                public bool bReadOnly;
            }

            private struct EditUserAccount_OutputParams
            {
                public Guid _returnValue_;
            }

            private struct GetActivatePermission_InputParams
            {
                public Guid operationID;
                public int processID;
            }

            private struct GetActivatePermission_OutputParams
            {
            }

            private struct GetLoginState_InputParams
            {
                /// <summary>
                /// Nullable ownerCenter: null and absent both reach GetLoginState as null.
                /// </summary>
                public WindowPos? ownerCenter;
            }

            private struct GetLoginState_OutputParams
            {
                /// <summary>
                /// Serialized under the property name _returnValue_, as in every output struct that
                /// carries a value.
                /// </summary>
                public Guid _returnValue_;
            }

            private struct GetProcessID_InputParams
            {
            }

            private struct GetProcessID_OutputParams
            {
                public int _returnValue_;
            }

            private struct GetResults_InputParams
            {
                public Guid operationID;
            }

            private struct GetResults_OutputParams
            {
                public string _returnValue_;
            }

            private struct GetUserAccounts_InputParams
            {
                public WindowPos ownerCenter;
                public string regionGUID;
            }

            private struct GetUserAccounts_OutputParams
            {
                public Guid _returnValue_;
            }

            private struct HandleSiteLicenseRequest_InputParams
            {
                public WindowPos? ownerCenter;
                /// <summary>
                /// Carried in JSON as a base64 string.
                /// </summary>
                public byte[] reqData;
                public bool bSilent;
            }

            private struct HandleSiteLicenseRequest_OutputParams
            {
                public Guid _returnValue_;
            }

            private struct IsComplete_InputParams
            {
                public Guid operationID;
            }

            private struct IsComplete_OutputParams
            {
                public bool _returnValue_;
            }

            private struct KeepAlive_InputParams
            {
            }

            private struct KeepAlive_OutputParams
            {
            }

            private struct Logout_InputParams
            {
                public WindowPos? ownerCenter;
            }

            private struct Logout_OutputParams
            {
                public Guid _returnValue_;
            }

            private struct PackageChanges_InputParams
            {
                public WindowPos ownerCenter;
                public string description;
            }

            private struct PackageChanges_OutputParams
            {
                public Guid _returnValue_;
            }

            private struct PerformLogin_InputParams
            {
                public WindowPos? ownerCenter;
                public string userName;
                public string password;
            }

            private struct PerformLogin_OutputParams
            {
                public Guid _returnValue_;
            }

            private struct RestoreUserAccount_InputParams
            {
                public WindowPos ownerCenter;
                public string userGUID;
            }

            private struct RestoreUserAccount_OutputParams
            {
                public Guid _returnValue_;
            }

            private struct SetKeepAliveTimeout_InputParams
            {
                /// <summary>
                /// Whole seconds as an int; the stub applies no range check.
                /// </summary>
                public int seconds;
            }

            private struct SetKeepAliveTimeout_OutputParams
            {
            }

            private struct SwitchUserDlg_InputParams
            {
                public WindowPos? ownerCenter;
                public string userName;
                public string password;
            }

            private struct SwitchUserDlg_OutputParams
            {
                /// <summary>
                /// SwitchUserDlg returns a Guid, as PerformLogin does.
                /// </summary>
                public Guid _returnValue_;
            }

            private struct Sync_InputParams
            {
                public WindowPos ownerCenter;
            }

            private struct Sync_OutputParams
            {
                public Guid _returnValue_;
            }

            private struct ValidateSchema_InputParams
            {
                public WindowPos? ownerCenter;
                public int minSchema;
                /// <summary>
                /// Both bounds are passed on in the order received.
                /// </summary>
                public int maxSchema;
            }

            private struct ValidateSchema_OutputParams
            {
                public Guid _returnValue_;
            }
        }
    }
}
