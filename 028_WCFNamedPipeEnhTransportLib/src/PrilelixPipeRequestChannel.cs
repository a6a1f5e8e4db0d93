/*
 * Client side of the exchange: opening connects a client pipe to the path of the remote address,
 * and each Request writes one message and reads one reply on that pipe. writeLock covers the write
 * and the read together, so concurrent callers get their replies in turn rather than reading each
 * other's. The Begin/End pair runs Request on a task.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using WCF_NamedPipeEnhLib;

namespace WCF_NamedPipeEnhTransportLib
{
    internal class PrilelixPipeRequestChannel : PrilelixPipeChannelBase, IRequestChannel
    {
        private readonly Uri via;
        private readonly object writeLock;

        public Uri Via { get { return via; } }

        /// <summary>
        /// Returns the client pipe stream.  Used to send a request to a server.
        /// </summary>
        protected NamedPipeClientStreamEnh ClientPipe { get { return m_pipe as NamedPipeClientStreamEnh; } }

        public PrilelixPipeRequestChannel(BufferManager bufferManager,
            MessageEncoderFactory encoderFactory, EndpointAddress address, PrilelixPipeRequestChannelFactory parent, Uri via)
            :
           base(bufferManager, encoderFactory, address, parent, parent.MaxReceivedMessageSize)
        {
            this.via = via;
            writeLock = new object();
        }

        protected override void OnOpen(TimeSpan timeout)
        {
            // The pipe name comes from the endpoint address, not from via.
            m_pipe = new NamedPipeClientStreamEnh(RemotePipeName);
        }

        public Message Request(Message message)
        {
            return Request(message, DefaultReceiveTimeout);
        }

        public Message Request(Message message, TimeSpan timeout)
        {
            ThrowIfDisposedOrNotOpen();
            Message retval;
            lock (writeLock)
            {
                // The send uses DefaultSendTimeout; the caller's timeout applies only to waiting
                // for the reply. A failure in either step aborts the channel.
                WriteMessage(message, DefaultSendTimeout);
                retval = ReadMessage(timeout);
            }

            return retval;
        }

        public IAsyncResult BeginRequest(Message message, AsyncCallback callback, object state)
        {
            return BeginRequest(message, DefaultReceiveTimeout, callback, state);
        }

        public IAsyncResult BeginRequest(Message message, TimeSpan timeout, AsyncCallback callback, object state)
        {
            ThrowIfDisposedOrNotOpen();

            // The state object becomes the task's AsyncState and the callback gets the task when
            // Request ends.
            var asyncResult = Task<Message>.Factory.StartNew(_ => Request(message, timeout), state);
            if (callback != null)
                asyncResult.ContinueWith(res => { callback(asyncResult); });

            return asyncResult;
        }

        public Message EndRequest(IAsyncResult asyncResult)
        {
            // Result blocks and wraps any Request error in an AggregateException.
            return ((Task<Message>)asyncResult).Result;
        }
    }
}
