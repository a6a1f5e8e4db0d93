/*
 * Base for both ends of a named-pipe WCF channel: it holds one pipe stream in m_pipe, which the
 * derived class sets, and moves whole messages over it using the session encoder and a shared
 * buffer pool. WriteMessage encodes a message into a pooled buffer and writes it in one call.
 * ReadMessage reads into a pooled buffer that grows while the pipe reports more bytes pending,
 * then decodes the result. A pipe failure in either path aborts the channel, which disposes and
 * clears m_pipe, and is rethrown as a WCF communication exception; close and abort both just
 * dispose the pipe.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using WCF_NamedPipeEnhLib;

namespace WCF_NamedPipeEnhTransportLib
{
    internal abstract class PrilelixPipeChannelBase : ChannelBase
    {
        /// <summary>
        /// Largest encoded size passed to the encoder when a message is written; reads are bounded
        /// by maxReceivedMessageSize instead.
        /// </summary>
        private const int MaxBufferSize = 65536;
        /// <summary>
        /// Used only to size the first read buffer.
        /// </summary>
        private const int MaxSizeOfHeaders = 4096;
        private readonly EndpointAddress address;
        private readonly BufferManager bufferManager;
        private readonly MessageEncoder encoder;
        private readonly long maxReceivedMessageSize;
        /// <summary>
        /// Assigned by the derived channel (the server pipe at construction, or a client pipe
        /// created on open), and disposed and set to null by OnAbort.
        /// </summary>
        protected PipeStreamEnh m_pipe;

        public EndpointAddress RemoteAddress { get { return address; } }

        /// <summary>
        /// The pipe name is the URI path alone, so scheme, host and port are dropped: two addresses
        /// that differ only in host map to the same pipe.
        /// </summary>
        public static string MakePipeName(Uri uri)
        {
            return uri.AbsolutePath;
        }

        /// <summary>
        /// Returns the remote pipe name.
        /// </summary>
        public string RemotePipeName { get { return MakePipeName(RemoteAddress.Uri); } }

        public PrilelixPipeChannelBase(BufferManager bufferManager,
            MessageEncoderFactory encoderFactory, EndpointAddress address, ChannelManagerBase parent, long maxReceivedMessageSize)
            : base(parent)
        {
            this.address = address;
            this.bufferManager = bufferManager;
            encoder = encoderFactory.CreateSessionEncoder();
            this.maxReceivedMessageSize = maxReceivedMessageSize;
        }

        /// <summary>
        /// TimeSpan.MaxValue becomes -1, the stream's infinite value; other spans become whole
        /// milliseconds, e.g. 30 seconds gives 30000 and 1.5 ms gives 1.
        /// </summary>
        public static int ConvertTimeoutToInt(TimeSpan timeout)
        {
            return timeout == TimeSpan.MaxValue ? -1 : (int)timeout.TotalMilliseconds;
        }

        /// <summary>
        /// Aborting first disposes the pipe, so a channel that hit an I/O error here can't be used
        /// again.
        /// </summary>
        protected Exception ConvertException(Exception exception)
        {
            Abort();
            return ConvertExceptionNoAbort(exception);
        }

        protected static Exception ConvertExceptionNoAbort(Exception exception)
        {
            // Types are compared exactly, so a subclass of these IO exceptions maps to
            // CommunicationException. E.g. a FileNotFoundException becomes
            // EndpointNotFoundException and a plain IOException becomes CommunicationException,
            // each keeping the original as inner exception.
            var exceptionType = exception.GetType();
            if (exceptionType == typeof(System.IO.DirectoryNotFoundException)
                || exceptionType == typeof(System.IO.FileNotFoundException)
                || exceptionType == typeof(System.IO.PathTooLongException))
                return new EndpointNotFoundException(exception.Message, exception);

            return new CommunicationException(exception.Message, exception);
        }

        protected override void OnAbort()
        {
            if (m_pipe != null)
            {
                m_pipe.Dispose();
                m_pipe = null;
            }
        }

        /// <summary>
        /// Closing does no graceful exchange; it disposes the pipe exactly as Abort does, and the
        /// timeout is ignored.
        /// </summary>
        protected override void OnClose(TimeSpan timeout)
        {
            OnAbort();
        }

        protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state)
        {
            // The task itself is the IAsyncResult: the state object becomes its AsyncState, and
            // the callback gets the task once OnClose finishes, whether it succeeded or threw.
            var asyncResult = Task.Factory.StartNew(_ => OnClose(timeout), state);
            if (callback != null)
                asyncResult.ContinueWith(res => { callback(asyncResult); });

            return asyncResult;
        }

        /// <summary>
        /// Wait blocks until the close task ends and rethrows any OnClose exception wrapped in an
        /// AggregateException.
        /// </summary>
        protected override void OnEndClose(IAsyncResult asyncResult)
        {
            ((Task)asyncResult).Wait();
        }

        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            // OnOpen is supplied by the derived class; as with close, the task doubles as the
            // IAsyncResult and OnEndOpen waits on it.
            var asyncResult = Task.Factory.StartNew(_ => OnOpen(timeout), state);
            if (callback != null)
                asyncResult.ContinueWith(res => { callback(asyncResult); });

            return asyncResult;
        }

        protected override void OnEndOpen(IAsyncResult asyncResult)
        {
            ((Task)asyncResult).Wait();
        }

        protected Message ReadMessage(TimeSpan timeout)
        {
            return BufferedReadMessage(timeout);
        }

        protected void WriteMessage(Message message, TimeSpan timeout)
        {
            BufferedWriteMessage(message, timeout);
        }

        private Message BufferedReadMessage(TimeSpan timeout)
        {
            // The pipe's ReadTimeout is set from the timeout on every call, so each Read below
            // waits at most that long.
            ThrowIfDisposedOrNotOpen();
            byte[] bytes;
            int count;
            try
            {
                // A first request size of headers plus 4096 bytes. With MaxSizeOfHeaders at 4096,
                // that is 8192 bytes.
                count = MaxSizeOfHeaders + 4096;
                // A maxReceivedMessageSize below 8192 makes every read fail here before anything
                // is read; like any error in this block, it aborts the channel.
                if (count > maxReceivedMessageSize)
                    throw new Exception(String.Format("Message exceeds maximum size: {0} > {1}.", count, maxReceivedMessageSize));

                bytes = bufferManager.TakeBuffer(count);
                m_pipe.ReadTimeout = ConvertTimeoutToInt(timeout);
                int offset = 0, pending;
                do
                {
                    // Reads are bounded by count, not bytes.Length, because the pool may hand back
                    // a larger buffer than was asked for.
                    var i = m_pipe.Read(bytes, offset, count - offset);
                    if (i == 0)
                        throw new CommunicationException(String.Format("Unexpected end of message after {0} of {1} bytes.", offset, count));
                    offset += i;
                    // The rest of a longer message, or of one that arrives over more than one
                    // read, is still waiting in the pipe: the buffer grows to hold it.
                    if ((pending = m_pipe.GetPendingMessageSize()) > count - offset)
                    {
                        // E.g. a 10000-byte message: the first read fills 8192, pending reports
                        // 1808, count becomes 10000, the 8192 bytes move to a new pooled buffer
                        // and the old one is returned; the next read takes the last 1808 and a
                        // pending of 0 ends the loop.
                        count = offset + pending;
                        if (count > maxReceivedMessageSize)
                            throw new Exception(String.Format("Message exceeds maximum size: {0} > {1}.", count, maxReceivedMessageSize));
                        var larger = bufferManager.TakeBuffer(count);
                        Buffer.BlockCopy(bytes, 0, larger, 0, offset);
                        bufferManager.ReturnBuffer(bytes);
                        bytes = larger;
                    }
                } while (pending > 0);
                // From here count holds the bytes actually read, which can be less than the buffer
                // length.
                count = offset;
            }
            catch (Exception ex)
            {
                throw ConvertException(ex);
            }

            // The encoder owns a pooled copy of the bytes and returns it when the message is
            // closed; the read buffer goes back to the pool here.
            var messageBytes = bufferManager.TakeBuffer(count);
            Buffer.BlockCopy(bytes, 0, messageBytes, 0, count);
            var buffer = new ArraySegment<byte>(messageBytes, 0, count);
            var message = encoder.ReadMessage(buffer, bufferManager);
            bufferManager.ReturnBuffer(bytes);
            return message;
        }

        private void BufferedWriteMessage(Message message, TimeSpan timeout)
        {
            ThrowIfDisposedOrNotOpen();
            ArraySegment<byte> buffer;
            // The message is disposed once encoded, so callers must not use it after WriteMessage.
            using (message)
            {
                // ApplyTo writes this channel's target address into the message headers before
                // encoding.
                address.ApplyTo(message);
                // Encoding runs outside the try below, so an encoder error reaches the caller as
                // it is and leaves the channel open.
                buffer = encoder.WriteMessage(message, MaxBufferSize, bufferManager);
            }

            try
            {
                m_pipe.WriteTimeout = ConvertTimeoutToInt(timeout);
                // The whole encoded message goes out in a single Write; the pooled array goes back
                // to the pool once the write returns.
                m_pipe.Write(buffer.Array, buffer.Offset, buffer.Count);
                bufferManager.ReturnBuffer(buffer.Array);
            }
            catch (Exception exception)
            {
                throw ConvertException(exception);
            }
        }
    }
}
