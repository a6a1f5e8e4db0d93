/*
 * Exposes the sync, login and user-account operations of an IEnhancedSyncOperations implementation
 * as GUID-tracked operations through the ServiceIPC base. Each public operation method wraps the
 * matching Async interface call in a lambda and starts it. The client then calls IsComplete and
 * afterwards GetResults. GetResults casts the stored task to that operation's result type and
 * serializes the result into a JSON object under ReturnValue. Operations without a result give an
 * empty JSON object.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace PrilelixSyncClientLib
{
    internal class ServiceSyncOperationIPC : ServiceIPC<ServiceSyncOperationIPC.Operation, IEnhancedSyncOperations<Window>>, ISyncOperationIPC
    {
        /// <summary>
        /// Each value tags a stored operation, and GetResults switches on it to pick the result
        /// type. A new value therefore needs both a starting method and a case there.
        /// </summary>
        public enum Operation { Logout, GetLoginState, PerformLogin, SwitchUserDlg, ConfigureLoginDlg, GetUserAccounts, EditUserAccount, DeleteUserAccount, RestoreUserAccount, ValidateSchema, PackageChanges, Sync, HandleSiteLicenseRequest };

        public ServiceSyncOperationIPC(IEnhancedSyncOperations<Window> impl)
        {
            m_OperationsInterface = impl;
        }

        public void KeepAlive()
        {
            base.KeepAlive();
        }

        public void SetKeepAliveTimeout(int seconds)
        {
            base.SetKeepAliveTimeout(seconds);
        }

        public bool IsComplete(Guid operationID)
        {
            return (base.IsComplete(operationID));
        }

        /// <summary>
        /// Reading Task.Result blocks until the task finishes and rethrows a failure wrapped in
        /// AggregateException, so clients are expected to poll IsComplete first.
        /// </summary>
        public string GetResults(Guid operationID)
        {
            lock (m_ActiveOperations)
            {
                if (!m_ActiveOperations.TryGetValue(operationID, out var status)) throw new Exception("Unknown operation!");

                var jsonResp = new JObject();

                switch (status.OpCode)
                {
                    case Operation.GetLoginState:
                        // Each cast must match the exact Task<T> the interface method returns. A
                        // mismatch throws InvalidCastException here rather than when the operation
                        // starts.
                        jsonResp["ReturnValue"] = JToken.FromObject(((Task<PrilelixLocalLoginState>)status.OpTask).Result); break;
                    case Operation.PerformLogin:
                        {
                            var info = ((Task<PrilelixUserInfo>)status.OpTask).Result;
                            // A null result is written as JSON null, so the client can tell it
                            // apart from a populated user record.
                            jsonResp["ReturnValue"] = (info != null ? JToken.FromObject(info) : null);
                            break;
                        }
                    case Operation.SwitchUserDlg:
                        {
                            var info = ((Task<PrilelixUserInfo>)status.OpTask).Result;
                            jsonResp["ReturnValue"] = (info != null ? JToken.FromObject(info) : null);
                            break;
                        }
                    case Operation.GetUserAccounts:
                        {
                            var info = ((Task<PrilelixUserInfo[]>)status.OpTask).Result;
                            jsonResp["ReturnValue"] = (info != null ? JToken.FromObject(info) : null);
                            break;
                        }
                    case Operation.EditUserAccount:
                        {
                            jsonResp["ReturnValue"] = JToken.FromObject(((Task<bool>)status.OpTask).Result);
                            break;
                        }
                    case Operation.ValidateSchema:
                        {
                            jsonResp["ReturnValue"] = JToken.FromObject(((Task<int>)status.OpTask).Result);
                            break;
                        }
                    case Operation.PackageChanges:
                        {
                            jsonResp["ReturnValue"] = JToken.FromObject(((Task<bool>)status.OpTask).Result);
                            break;
                        }
                    case Operation.Sync:
                        {
                            jsonResp["ReturnValue"] = JToken.FromObject(((Task<bool>)status.OpTask).Result);
                            break;
                        }
                    case Operation.HandleSiteLicenseRequest:
                        {
                            // Json.NET writes a byte array as a base64 string.
                            jsonResp["ReturnValue"] = JToken.FromObject(((Task<byte[]>)status.OpTask).Result);
                            break;
                        }
                    default:
                        throw new Exception("Unknown operation!");
                    // These operations return no value, so their response is the empty JSON
                    // object. Placing the default case above them does not affect matching.
                    case Operation.Logout:
                    case Operation.ConfigureLoginDlg:
                    case Operation.DeleteUserAccount:
                    case Operation.RestoreUserAccount:
                        break;
                }

                return jsonResp.ToString();
            }
        }

        public int GetProcessID() { return (base.GetProcessID()); }

        public void Activate(Guid operationID) { base.Activate(operationID); }

        public void GetActivatePermission(Guid operationID, int processID) { base.GetActivatePermission(operationID, processID); }

        public void CloseWindow(Guid operationID) { base.CloseWindow(operationID); }

        /// <summary>
        /// Methods taking WindowPos? run without an owner window when passed null. Those taking a
        /// plain WindowPos always get one, since the value converts to a non-null WindowPos?.
        /// </summary>
        public Guid Logout(WindowPos? ownerCenter) { return StartOperation(Operation.Logout, ownerCenter, (opInterface, owner) => opInterface.LogoutAsync(owner)); }

        public Guid GetLoginState(WindowPos? ownerCenter) { return StartOperation(Operation.GetLoginState, ownerCenter, (opInterface, owner) => opInterface.GetLoginStateAsync(owner)); }

        /// <summary>
        /// The credentials are captured by the lambda and passed straight to the implementation;
        /// the operation entry does not store them.
        /// </summary>
        public Guid PerformLogin(WindowPos? ownerCenter, string userName, string password) { return StartOperation(Operation.PerformLogin, ownerCenter, (opInterface, owner) => opInterface.PerformLoginAsync(owner, userName, password)); }

        public Guid SwitchUserDlg(WindowPos? ownerCenter, string userName, string password) { return StartOperation(Operation.SwitchUserDlg, ownerCenter, (opInterface, owner) => opInterface.SwitchUserDlgAsync(owner, userName, password)); }

        public Guid ConfigureLoginDlg(WindowPos ownerCenter) { return StartOperation(Operation.ConfigureLoginDlg, ownerCenter, (opInterface, owner) => opInterface.ConfigureLoginDlgAsync(owner)); }

        public Guid GetUserAccounts(WindowPos ownerCenter, string regionGUID) { return StartOperation(Operation.GetUserAccounts, ownerCenter, (opInterface, owner) => opInterface.GetUserAccountsAsync(owner, regionGUID)); }

        public Guid EditUserAccount(WindowPos ownerCenter, string userGUID, bool bReadOnly) { return StartOperation(Operation.EditUserAccount, ownerCenter, (opInterface, owner) => opInterface.EditUserAccountAsync(owner, userGUID, bReadOnly)); }

        public Guid DeleteUserAccount(WindowPos ownerCenter, string userGUID) { return StartOperation(Operation.DeleteUserAccount, ownerCenter, (opInterface, owner) => opInterface.DeleteUserAccountAsync(owner, userGUID)); }

        public Guid RestoreUserAccount(WindowPos ownerCenter, string userGUID) { return StartOperation(Operation.RestoreUserAccount, ownerCenter, (opInterface, owner) => opInterface.RestoreUserAccountAsync(owner, userGUID)); }

        public Guid ValidateSchema(WindowPos? ownerCenter, int minSchema, int maxSchema) { return StartOperation(Operation.ValidateSchema, ownerCenter, (opInterface, owner) => opInterface.ValidateSchemaAsync(owner, minSchema, maxSchema)); }

        /// <summary>
        /// description defaults to null and is passed through as it is.
        /// </summary>
        public Guid PackageChanges(WindowPos ownerCenter, string description = null) { return StartOperation(Operation.PackageChanges, ownerCenter, (opInterface, owner) => opInterface.PackageChangesAsync(owner, description)); }

        public Guid Sync(WindowPos ownerCenter) { return StartOperation(Operation.Sync, ownerCenter, (opInterface, owner) => opInterface.SyncAsync(owner)); }

        /// <summary>
        /// reqData and bSilent are forwarded unchanged, and the resulting bytes come back
        /// base64-encoded from GetResults.
        /// </summary>
        public Guid HandleSiteLicenseRequest(WindowPos? ownerCenter, byte[] reqData, bool bSilent = false) { return StartOperation(Operation.HandleSiteLicenseRequest, ownerCenter, (opInterface, owner) => opInterface.HandleSiteLicenseRequestAsync(owner, reqData, bSilent)); }

    }
}
