using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace CmnWebAPI
{
    /// <summary>
    /// Serves a command processor on a named pipe. Run starts accepting clients in the background;
    /// each client gets its own pipe instance, on which every command is answered in turn until
    /// the client closes it. Dispose stops accepting and closes the open pipes.
    /// </summary>
    public class NamedPipeHost : IDisposable
    {
        private string m_PipeName;
        private ICommandProcessor m_CmdProc;
        private int m_InBufferSize;
        private int m_OutBufferSize;
        private CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private HashSet<NamedPipeServerStream> m_Pipes = new HashSet<NamedPipeServerStream>();

        public NamedPipeHost(string pipeName, ICommandProcessor cmdProc, int inBufferSize, int outBufferSize)
        {
            m_PipeName = pipeName;
            m_CmdProc = cmdProc;
            m_InBufferSize = inBufferSize;
            m_OutBufferSize = outBufferSize;
        }

        public void Run()
        {
            // The first pipe instance is made here, so a client can connect as soon as Run returns.
            NamedPipeServerStream pipe = CreatePipe();
            Task.Run(() => AcceptAsync(pipe));
        }

        private NamedPipeServerStream CreatePipe()
        {
            var pipe = new NamedPipeServerStream(m_PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                                                 PipeTransmissionMode.Byte, PipeOptions.Asynchronous, m_InBufferSize, m_OutBufferSize);
            lock (m_Pipes)
            {
                m_Pipes.Add(pipe);
            }
            return pipe;
        }

        private async Task AcceptAsync(NamedPipeServerStream pipe)
        {
            while (true)
            {
                try
                {
                    await pipe.WaitForConnectionAsync(m_Cancel.Token);
                }
                catch (Exception)
                {
                    Close(pipe);
                    return;
                }
                _ = ServeAsync(pipe);
                if (m_Cancel.IsCancellationRequested)
                {
                    return;
                }
                pipe = CreatePipe();
            }
        }

        private async Task ServeAsync(NamedPipeServerStream pipe)
        {
            try
            {
                byte[] cmd;
                while ((cmd = await PipeMessage.ReadAsync(pipe, m_Cancel.Token)) != null)
                {
                    byte[] answer = await m_CmdProc.ProcessCommandAsync(cmd);
                    await PipeMessage.WriteAsync(pipe, answer, m_Cancel.Token);
                }
            }
            catch (Exception)
            {
                // A client that goes away mid-message, or a host being disposed, ends this pipe only.
            }
            finally
            {
                Close(pipe);
            }
        }

        private void Close(NamedPipeServerStream pipe)
        {
            lock (m_Pipes)
            {
                m_Pipes.Remove(pipe);
            }
            pipe.Dispose();
        }

        public void Dispose()
        {
            m_Cancel.Cancel();
            NamedPipeServerStream[] pipes;
            lock (m_Pipes)
            {
                pipes = new NamedPipeServerStream[m_Pipes.Count];
                m_Pipes.CopyTo(pipes);
            }
            foreach (var pipe in pipes)
            {
                Close(pipe);
            }
        }
    }
}
