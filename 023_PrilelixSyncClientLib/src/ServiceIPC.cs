/*
 * Generic base for services that run UI-bound operations through an implementation interface and
 * let a client poll them by GUID. StartOperation can create an invisible owner window centred on a
 * client-supplied screen point. It starts the operation's task on the dispatcher captured at
 * construction and records both in m_ActiveOperations. Activate, GetActivatePermission and
 * CloseWindow later look the entry up and act on its window on that same dispatcher. The
 * dictionary is also the lock for the keep-alive timestamp and timeout, which WaitForClientAsync
 * polls to notice a client that has stopped calling KeepAlive.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

using log4net;

using System.Windows;
using System.Windows.Threading;

using CmnGeneral;

namespace PrilelixSyncClientLib
{
    internal class ServiceIPC<OpType, InterfaceType> where OpType : Enum
                                                     where InterfaceType : class
    {
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected InterfaceType m_OperationsInterface;
        private Dispatcher m_Dispatcher;

        /// <summary>
        /// Keyed by the GUID that StartOperation returns. Every access happens under a lock on this
        /// dictionary, and that lock also guards the two keep-alive fields.
        /// </summary>
        protected Dictionary<Guid, OperationStatus<OpType>> m_ActiveOperations = new Dictionary<Guid, OperationStatus<OpType>>();

        private DateTime m_LastActiveTime = DateTime.UtcNow;
        private TimeSpan m_KeepAliveTimeout = TimeSpan.FromSeconds(60);
        public DateTime LastActiveTime
        {
            get { lock (m_ActiveOperations) { return m_LastActiveTime; } }
        }
        public TimeSpan KeepAliveTimeout
        {
            get { lock (m_ActiveOperations) { return m_KeepAliveTimeout; } }
        }

        public ServiceIPC()
        {
            // Captures the calling thread's dispatcher, so the service must be constructed on the
            // UI thread that will own the operation windows.
            m_Dispatcher = Dispatcher.CurrentDispatcher;
        }

        protected void KeepAlive()
        {
            log.DebugFormat("ServiceIPC<{0}>.KeepAlive", typeof(InterfaceType).Name);

            lock (m_ActiveOperations)
            {
                m_LastActiveTime = DateTime.UtcNow;
            }
        }

        protected void SetKeepAliveTimeout(int seconds)
        {
            lock (m_ActiveOperations)
            {
                m_KeepAliveTimeout = TimeSpan.FromSeconds(seconds);
            }
        }

        protected bool IsComplete(Guid operationID)
        {
            lock (m_ActiveOperations)
            {
                // An unknown ID is logged and raised as an exception rather than reported as not
                // complete.
                if (!m_ActiveOperations.TryGetValue(operationID, out var operation)) { log.ErrorFormat("ServiceIPC.IsComplete - Unknown operation {0}", operationID); throw new Exception("Unknown operation!"); }

                return operation.OpTask.IsCompleted;
            }
        }

        protected int GetProcessID()
        {
            return (Extensions.ProcessID);
        }

        protected void Activate(Guid operationID)
        {
            OperationStatus<OpType> status;
            // Only the lookup runs under the lock, and the window work runs in Invoke outside it.
            // StartOperation takes this lock on the dispatcher thread, so holding it across Invoke
            // could leave each thread waiting on the other.
            lock (m_ActiveOperations)
            {
                if (!m_ActiveOperations.TryGetValue(operationID, out status)) { log.ErrorFormat("ServiceIPC.Activate - Unknown operation {0}", operationID); throw new Exception("Unknown operation!"); }
            }

            m_Dispatcher.Invoke((Action)(() =>
            {
                if (status.MainWindow == null) return;

                // Activate returns false when the window could not come to the foreground. Topmost
                // is then set as a fallback so the window still shows above others, and a later
                // successful activation clears it again.
                if (status.MainWindow.Activate()) { status.MainWindow.Topmost = false; return; }

                log.Info("Unable to activate the server window! Setting topmost...");
                status.MainWindow.Topmost = true;
            }));
        }

        protected void GetActivatePermission(Guid operationID, int processID)
        {
            OperationStatus<OpType> status;
            lock (m_ActiveOperations)
            {
                if (!m_ActiveOperations.TryGetValue(operationID, out status)) { log.ErrorFormat("ServiceIPC.GetActivatePermission - Unknown operation {0}", operationID); throw new Exception("Unknown operation!"); }
            }

            m_Dispatcher.Invoke((Action)(() =>
            {
                if (status.MainWindow == null) return;

                // Lets the given process take the foreground so it can activate its own window. A
                // failure is only logged, with its Win32 error code.
                if (!Extensions.AllowSetForegroundWindow(processID)) log.InfoFormat("ServiceIPC.GetActivatePermission - AllowSetForegroundWindow({0}) failed ({1}) for operation {2}!", processID, Marshal.GetLastWin32Error(), operationID);
            }));
        }

        protected void CloseWindow(Guid operationID)
        {
            OperationStatus<OpType> status;
            lock (m_ActiveOperations)
            {
                if (!m_ActiveOperations.TryGetValue(operationID, out status)) { log.ErrorFormat("ServiceIPC.CloseWindow - Unknown operation {0}", operationID); throw new Exception("Unknown operation!"); }
            }

            m_Dispatcher.Invoke((Action)(() =>
            {
                if (status.MainWindow == null) return;

                status.MainWindow.Close();
                // Clearing the reference turns later Activate, GetActivatePermission and
                // CloseWindow calls for this operation into no-ops.
                status.MainWindow = null;
            }));
        }

        protected Guid StartOperation(OpType opCode, WindowPos? ownerCenter, Func<InterfaceType, Window, Task> opFunc)
        {
            Guid opID = new Guid();

            log.InfoFormat("ServiceIPC.StartOperation - {0}", opCode);

            m_Dispatcher.Invoke((Action)(() =>
            {
                try
                {
                    lock (m_ActiveOperations)
                    {
                        opID = Guid.NewGuid();
                        OperationStatus<OpType> opStatus = new OperationStatus<OpType>();

                        opStatus.OpCode = opCode;

                        log.Info("ServiceIPC.StartOperation - creating window");

                        if (ownerCenter != null)
                        {
                            opStatus.MainWindow = new ServerParentWPF();

                            opStatus.MainWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                            // The window is shown before it is positioned because
                            // PresentationSource and ActualWidth/ActualHeight are only available
                            // once it is laid out.
                            opStatus.MainWindow.Show();

                            Point opPos = new Point() { X = ownerCenter.Value.X, Y = ownerCenter.Value.Y };

                            // ownerCenter is in device pixels, and TransformFromDevice converts it
                            // to WPF units. Example: (960, 540) at 150% scaling becomes (640,
                            // 360), so a 200 by 40 window gets Left 540 and Top 340.
                            var m = PresentationSource.FromVisual(opStatus.MainWindow).CompositionTarget.TransformFromDevice;
                            opPos = m.Transform(opPos);

                            opStatus.MainWindow.Left = opPos.X - opStatus.MainWindow.ActualWidth / 2;
                            opStatus.MainWindow.Top = opPos.Y - opStatus.MainWindow.ActualHeight / 2;
                        }
                        else
                        {
                            opStatus.MainWindow = null;
                        }

                        // opFunc runs on the dispatcher thread with the lock held and must return
                        // its Task promptly. The task is stored so that IsComplete and GetResults
                        // can inspect it.
                        opStatus.OpTask = opFunc(m_OperationsInterface, opStatus.MainWindow);

                        m_ActiveOperations.Add(opID, opStatus);
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("ServiceIPC.StartOperation - {0}", ex);
                    // The wrapped exception propagates out of Dispatcher.Invoke to the caller, so
                    // a failed start returns no ID.
                    throw new Exception("ServiceIPC.StartOperation - Could not start the operation!", ex);
                }
            }));

            return opID;
        }

        public async System.Threading.Tasks.Task WaitForClientAsync()
        {
            DateTime now, lastActive;

            do
            {
                // Polls once a second and ends at the first check where more than KeepAliveTimeout
                // has passed since the last KeepAlive. Example: with the default 60 seconds and no
                // KeepAlive after construction, it returns about 61 seconds later.
                await Task.Delay(1000);

                now = DateTime.UtcNow;
                lastActive = LastActiveTime;

            } while (((now - lastActive) <= KeepAliveTimeout));

            log.InfoFormat("Client has timed out at {0} (last active {1})", now, lastActive);

            return;
        }
    }
}
