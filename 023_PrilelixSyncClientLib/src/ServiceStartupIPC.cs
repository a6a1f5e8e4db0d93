/*
 * Exposes the base operation machinery as the public IStartupIPC surface for one Start operation.
 * Start hands the owner window and a pipe name to the implementation's StartAsync. The other
 * public methods forward to the protected base members of the same name.
 */
using System;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace PrilelixSyncClientLib
{
    internal class ServiceStartupIPC : ServiceIPC<ServiceStartupIPC.Operation, IClientStartup<Window>>, IStartupIPC
    {
        public enum Operation { Start };

        public ServiceStartupIPC(IClientStartup<Window> impl)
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

        public string GetResults(Guid operationID)
        {
            lock (m_ActiveOperations)
            {
                // Start produces no return value, so its result is the empty JSON object. Any
                // other op code raises an exception.
                if (!m_ActiveOperations.TryGetValue(operationID, out var status)) throw new Exception("Unknown operation!");

                var jsonResp = new JObject();

                switch (status.OpCode)
                {
                    case Operation.Start:
                        break;
                    default:
                        throw new Exception("Unknown operation!");
                }

                return jsonResp.ToString();
            }
        }

        public int GetProcessID() { return (base.GetProcessID()); }

        public void Activate(Guid operationID) { base.Activate(operationID); }

        public void GetActivatePermission(Guid operationID, int processID) { base.GetActivatePermission(operationID, processID); }

        public void CloseWindow(Guid operationID) { base.CloseWindow(operationID); }

        /// <summary>
        /// pipeName is captured by the lambda and passed through unchanged. A null ownerCenter
        /// starts the operation without an owner window.
        /// </summary>
        public Guid Start(WindowPos? ownerCenter, string pipeName)
        {
            return StartOperation(Operation.Start, ownerCenter, (opInterface, owner) => opInterface.StartAsync(owner, pipeName));
        }
    }
}
