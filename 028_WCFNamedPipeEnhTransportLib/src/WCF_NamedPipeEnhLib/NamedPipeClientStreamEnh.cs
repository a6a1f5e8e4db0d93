using System.IO.Pipes;

namespace WCF_NamedPipeEnhLib
{
    /// <summary>
    /// Client end of an enhanced pipe, connected to the server on this machine when it is made.
    /// </summary>
    public class NamedPipeClientStreamEnh : PipeStreamEnh
    {
        /// <summary>
        /// How long to wait for a free server instance.
        /// </summary>
        private const int ConnectTimeout = 1000;

        public NamedPipeClientStreamEnh(string pipeName)
        {
            var pipe = new NamedPipeClientStream(".", SystemPipeName(pipeName), PipeDirection.InOut, PipeOptions.Asynchronous);
            m_pipe = pipe;
            pipe.Connect(ConnectTimeout);
            if (s_bWindows)
                pipe.ReadMode = PipeTransmissionMode.Message;
        }
    }
}
