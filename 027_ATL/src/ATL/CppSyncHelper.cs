/*
 * Keeps one shared sync client per local connection, replacing it when the connection changes and
 * disposing it on shutdown. It also forwards native handle copy and release to native routines,
 * and blocks on a task while native code pumps messages.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using PrilelixSyncClientLib;
using System.Threading.Tasks;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [NativeCppClass]
    internal struct NativeHandle
    {
        [SpecialName]
        public static unsafe void Assign(NativeHandle* target, NativeHandle* source)
        {
            Module1.CopyHandle(target, source);
        }

        [SpecialName]
        public static unsafe void Release(NativeHandle* handle)
        {
            Module1.ClearHandle(handle);
        }
    }
}

internal class CppSyncHelper
{
    protected static EnhancedSyncClient_HWND m_SyncClient;
    protected static string m_LocalConnection;

    static CppSyncHelper()
    {
    }

    public static IEnhancedSyncOperations<IntPtr> GetSyncInterface(string localConnection)
    {
        // Logging is set up only when no client exists, which is on the first call and again after
        // Shutdown.
        if (m_SyncClient == null)
        {
            Logging.ConfigureLog4net("RaldaVo.v11.3");
        }

        // The match ignores case, so "DB" and "db" reuse one client; a null connection never
        // matches, so each such call builds a new client.
        if (m_LocalConnection == null || !m_LocalConnection.Equals(localConnection, StringComparison.OrdinalIgnoreCase))
        {
            if (m_SyncClient != null)
            {
                m_SyncClient.Dispose();

                m_SyncClient = null;
            }

            m_LocalConnection = localConnection;
            m_SyncClient = new EnhancedSyncClient_HWND(localConnection, null);
        }

        return m_SyncClient;
    }

    public static void Shutdown()
    {
        if (m_SyncClient != null)
        {
            m_SyncClient.Dispose();

            m_SyncClient = null;
        }
    }

    public static unsafe void WaitForCompletion(Task task)
    {
        Module1.WaitPumpingMessages((void*)((IAsyncResult)task).AsyncWaitHandle.Handle);
        // Then waits up to one more second; a faulted task rethrows here as an AggregateException.
        task.Wait(1000);
    }
}
