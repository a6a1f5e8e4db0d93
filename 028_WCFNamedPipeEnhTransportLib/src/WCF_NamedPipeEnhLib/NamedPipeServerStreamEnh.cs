using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace WCF_NamedPipeEnhLib
{
    /// <summary>
    /// Server end of an enhanced pipe: one instance of the named pipe, waiting for a client with a
    /// time-out, and telling which program the connected client runs.
    /// </summary>
    public class NamedPipeServerStreamEnh : PipeStreamEnh
    {
        private const int SOL_SOCKET = 1;
        private const int SO_PEERCRED = 17;

        /// <summary>
        /// The wait for a client outlives a timed-out WaitForConnection, so the next call goes on
        /// with it.
        /// </summary>
        private Task m_connectTask;

        private NamedPipeServerStream ServerPipe { get { return (NamedPipeServerStream)m_pipe; } }

        /// <summary>
        /// bMultipleInstances lets further instances of the same name be created while this one
        /// serves a client. The access rules apply on Windows; System.IO.Pipes elsewhere refuses any
        /// PipeSecurity, so the socket file's own permissions apply there.
        /// </summary>
        public NamedPipeServerStreamEnh(string pipeName, bool bMultipleInstances, int nInBufferSize, int nOutBufferSize, PipeSecurity pipeSecurity)
        {
            var nMaxInstances = bMultipleInstances ? NamedPipeServerStream.MaxAllowedServerInstances : 1;
            if (s_bWindows)
                m_pipe = new NamedPipeServerStream(SystemPipeName(pipeName), PipeDirection.InOut, nMaxInstances,
                    PipeTransmissionMode.Message, PipeOptions.Asynchronous, nInBufferSize, nOutBufferSize, pipeSecurity);
            else
                m_pipe = new NamedPipeServerStream(SystemPipeName(pipeName), PipeDirection.InOut, nMaxInstances,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous, nInBufferSize, nOutBufferSize);
        }

        /// <summary>
        /// Returns true once a client is connected, false when none came within the time-out.
        /// </summary>
        public bool WaitForConnection(int timeout)
        {
            if (m_connectTask == null)
                m_connectTask = ServerPipe.WaitForConnectionAsync();
            if (!((IAsyncResult)m_connectTask).AsyncWaitHandle.WaitOne(timeout))
                return false;
            m_connectTask.GetAwaiter().GetResult();
            return true;
        }

        /// <summary>
        /// Returns the full path of the connected client's program, or null when it can't be told.
        /// </summary>
        public string GetClientProcessPath()
        {
            var handle = ServerPipe.SafePipeHandle.DangerousGetHandle();
            int nProcessId;
            if (s_bWindows)
            {
                if (!GetNamedPipeClientProcessId(handle, out nProcessId))
                    return null;
            }
            else
            {
                // struct ucred { pid, uid, gid } of the process at the other end of the socket.
                var cred = new int[3];
                var nLength = 12;
                if (getsockopt((int)handle, SOL_SOCKET, SO_PEERCRED, cred, ref nLength) != 0)
                    return null;
                nProcessId = cred[0];
            }

            try
            {
                using (var process = Process.GetProcessById(nProcessId))
                    return process.MainModule.FileName;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Drops the connected client; the instance can then wait for the next one.
        /// </summary>
        public void DisconnectClient()
        {
            m_connectTask = null;
            ServerPipe.Disconnect();
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetNamedPipeClientProcessId(IntPtr hPipe, out int clientProcessId);

        [DllImport("libc", SetLastError = true)]
        private static extern int getsockopt(int fd, int level, int optname, int[] optval, ref int optlen);
    }
}
