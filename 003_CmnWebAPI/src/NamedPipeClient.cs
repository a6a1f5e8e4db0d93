using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace CmnWebAPI
{
    /// <summary>
    /// Sends each command to a NamedPipeHost and waits for its answer. The pipe is connected on the
    /// first command, waiting up to ConnectTimeoutMs for the host, and kept for the next ones; calls
    /// are taken one at a time. After a failure the pipe is dropped, so the next command connects
    /// again.
    /// </summary>
    public class NamedPipeClient : ICommandProcessor, IDisposable
    {
        private string m_PipeName;
        private NamedPipeClientStream m_Pipe;
        private object m_Lock = new object();

        public int ConnectTimeoutMs { get; set; }

        public NamedPipeClient(string pipeName)
        {
            m_PipeName = pipeName;
            ConnectTimeoutMs = Timeout.Infinite;
        }

        public byte[] ProcessCommand(byte[] cmd, int offset = 0, int count = -1)
        {
            if (count < 0)
            {
                count = cmd.Length - offset;
            }
            lock (m_Lock)
            {
                try
                {
                    if (m_Pipe == null)
                    {
                        m_Pipe = new NamedPipeClientStream(".", m_PipeName, PipeDirection.InOut);
                        m_Pipe.Connect(ConnectTimeoutMs);
                    }
                    PipeMessage.Write(m_Pipe, cmd, offset, count);
                    byte[] answer = PipeMessage.Read(m_Pipe);
                    if (answer == null)
                    {
                        throw new IOException("The pipe \"" + m_PipeName + "\" was closed by its host!");
                    }
                    return answer;
                }
                catch
                {
                    m_Pipe?.Dispose();
                    m_Pipe = null;
                    throw;
                }
            }
        }

        public Task<byte[]> ProcessCommandAsync(byte[] cmd, int offset = 0, int count = -1)
        {
            return Task.Run(() => ProcessCommand(cmd, offset, count));
        }

        public void Dispose()
        {
            lock (m_Lock)
            {
                m_Pipe?.Dispose();
                m_Pipe = null;
            }
        }
    }
}
