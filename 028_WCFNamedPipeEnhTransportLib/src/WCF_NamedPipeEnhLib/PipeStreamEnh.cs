using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace WCF_NamedPipeEnhLib
{
    /// <summary>
    /// Shared part of the enhanced pipe streams: a System.IO.Pipes stream with time-outs on Read
    /// and Write, and a look at the size of the message waiting to be read.
    /// </summary>
    public abstract class PipeStreamEnh : IDisposable
    {
        private const uint FIONREAD = 0x541B;
        private const int MSG_PEEK = 0x02;
        private const int MSG_DONTWAIT = 0x40;

        /// <summary>
        /// Windows pipes carry whole messages. Elsewhere System.IO.Pipes builds a pipe on a Unix
        /// domain socket, a byte stream.
        /// </summary>
        protected static readonly bool s_bWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        protected PipeStream m_pipe;

        /// <summary>
        /// Milliseconds; -1 waits without limit.
        /// </summary>
        public int ReadTimeout { get; set; } = -1;
        public int WriteTimeout { get; set; } = -1;

        /// <summary>
        /// The callers name a pipe by a URI path ("/Name"). Windows drops the leading '/' when it
        /// builds \\.\pipe\Name; elsewhere System.IO.Pipes would take "/Name" for a socket file in
        /// the root folder, so it is dropped here for both.
        /// </summary>
        protected static string SystemPipeName(string pipeName)
        {
            return pipeName.TrimStart('/');
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            var task = m_pipe.ReadAsync(buffer, offset, count);
            WaitFor(task, ReadTimeout);
            return task.Result;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            WaitFor(m_pipe.WriteAsync(buffer, offset, count), WriteTimeout);
        }

        private static void WaitFor(Task task, int timeout)
        {
            if (!((IAsyncResult)task).AsyncWaitHandle.WaitOne(timeout))
                throw new TimeoutException("The pipe operation has timed out.");
            // Rethrows the pipe's own exception, not an AggregateException.
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the number of bytes of the message waiting to be read, 0 when none is. A pipe
        /// that the other end has closed throws, as PeekNamedPipe reports a broken pipe.
        /// </summary>
        public int GetPendingMessageSize()
        {
            var handle = m_pipe.SafePipeHandle.DangerousGetHandle();
            int nSize;
            if (s_bWindows)
            {
                int nTotal;
                if (!PeekNamedPipe(handle, IntPtr.Zero, 0, IntPtr.Zero, out nTotal, out nSize))
                    throw new IOException("Pipe is broken.", Marshal.GetHRForLastWin32Error());
                return nSize;
            }

            if (ioctl((int)handle, (UIntPtr)FIONREAD, out nSize) != 0)
                throw new IOException("Pipe is broken.");
            // A socket with nothing waiting that still reads 0 bytes has been closed by the other end.
            if (nSize == 0 && (long)recv((int)handle, new byte[1], (IntPtr)1, MSG_PEEK | MSG_DONTWAIT) == 0)
                throw new IOException("Pipe is broken.");
            return nSize;
        }

        public void Dispose()
        {
            m_pipe.Dispose();
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool PeekNamedPipe(IntPtr hNamedPipe, IntPtr lpBuffer, int nBufferSize, IntPtr lpBytesRead, out int lpTotalBytesAvail, out int lpBytesLeftThisMessage);

        [DllImport("libc", SetLastError = true)]
        private static extern int ioctl(int fd, UIntPtr request, out int count);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr recv(int fd, byte[] buffer, IntPtr length, int flags);
    }
}
