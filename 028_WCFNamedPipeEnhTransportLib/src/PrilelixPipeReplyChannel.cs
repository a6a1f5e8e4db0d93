/*
 * Server side of a request-reply exchange over one server pipe that the listener hands in already
 * connected, so OnOpen has nothing to do. ReceiveRequest reads a whole message under readLock and
 * wraps it in a request context, whose Reply writes the response back through this channel's
 * WriteMessage. WaitForRequest polls the pipe's pending message size every 10 ms until something
 * arrives or the timeout passes, and the Try and Wait variants build on it. Each Begin method runs
 * its sync counterpart on a task that doubles as the IAsyncResult, and the End methods block on
 * that task.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using WCF_NamedPipeEnhLib;

namespace WCF_NamedPipeEnhTransportLib
{
    internal class PrilelixPipeReplyChannel : PrilelixPipeChannelBase, IReplyChannel
    {
        /// <summary>
        /// Per-request reply handle. Its state only gates Reply: abort marks it faulted, close
        /// marks it closed, and after either one Reply throws; closing it does nothing to the pipe.
        /// </summary>
        private class PrilelixPipeRequestContext : RequestContext
        {
            private bool aborted;
            private readonly Message message;
            private readonly PrilelixPipeReplyChannel parent;
            private CommunicationState state;
            private readonly object thisLock;
            private readonly object writeLock;

            public override Message RequestMessage { get { return message; } }

            public PrilelixPipeRequestContext(Message message, PrilelixPipeReplyChannel parent)
            {
                aborted = false;
                this.message = message;
                this.parent = parent;
                state = CommunicationState.Opened;
                thisLock = new object();
                writeLock = new object();
            }

            public override void Abort()
            {
                lock (thisLock)
                {
                    // A second Abort returns without changing anything.
                    if (aborted)
                        return;

                    aborted = true;
                    state = CommunicationState.Faulted;
                }
            }

            public override void Close()
            {
                Close(parent.DefaultCloseTimeout);
            }

            /// <summary>
            /// Close sets Closed even after an abort, replacing Faulted; Reply still throws because
            /// aborted is checked first.
            /// </summary>
            public override void Close(TimeSpan timeout)
            {
                lock (thisLock)
                {
                    state = CommunicationState.Closed;
                }
            }

            public override void Reply(Message message)
            {
                Reply(message, parent.DefaultSendTimeout);
            }

            public override void Reply(Message message, TimeSpan timeout)
            {
                lock (thisLock)
                {
                    // The checks run in the order aborted, faulted, closed, so an aborted context
                    // always reports CommunicationObjectAbortedException.
                    if (aborted)
                        throw new CommunicationObjectAbortedException();
                    if (state == CommunicationState.Faulted)
                        throw new CommunicationObjectFaultedException();
                    if (state == CommunicationState.Closed)
                        throw new ObjectDisposedException("this");
                }

                // Even a context still in Opened state fails here once the channel itself was
                // closed or aborted, e.g. after a read error aborted it.
                parent.ThrowIfDisposedOrNotOpen();

                lock (writeLock)
                {
                    // WriteMessage disposes the reply message once it is encoded.
                    parent.WriteMessage(message, timeout);
                }
            }

            public override IAsyncResult BeginReply(Message message, AsyncCallback callback, object state)
            {
                return BeginReply(message, parent.DefaultSendTimeout, callback, state);
            }

            public override IAsyncResult BeginReply(Message message, TimeSpan timeout, AsyncCallback callback, object state)
            {
                // Checked before queuing the task, so a closed channel fails on the calling thread
                // rather than in EndReply.
                parent.ThrowIfDisposedOrNotOpen();

                var asyncResult = Task.Factory.StartNew(_ => Reply(message, timeout), state);
                if (callback != null)
                    asyncResult.ContinueWith(res => { callback(asyncResult); });

                return asyncResult;
            }

            /// <summary>
            /// Wait rethrows any Reply error wrapped in an AggregateException.
            /// </summary>
            public override void EndReply(IAsyncResult asyncResult)
            {
                ((Task)asyncResult).Wait();
            }
        }

        private readonly EndpointAddress localAddress;
        /// <summary>
        /// Serializes reads so two receivers can't interleave bytes of different messages taken
        /// from the pipe.
        /// </summary>
        private readonly object readLock;

        /// <summary>
        /// The listener's address; the same object is passed to the base as its remote address.
        /// </summary>
        public EndpointAddress LocalAddress { get { return localAddress; } }

        /// <summary>
        /// Returns the server pipe.  Used by the listener to wait for a client connection.
        /// </summary>
        protected NamedPipeServerStreamEnh ServerPipe { get { return m_pipe as NamedPipeServerStreamEnh; } }

        public PrilelixPipeReplyChannel(BufferManager bufferManager,
            MessageEncoderFactory encoderFactory, EndpointAddress address, PrilelixPipeReplyChannelListener parent, NamedPipeServerStreamEnh pipe)
            :
           base(bufferManager, encoderFactory, address, parent, parent.MaxReceivedMessageSize)
        {
            localAddress = address;
            readLock = new object();
            m_pipe = pipe;
        }

        /// <summary>
        /// The pipe arrives already connected from the listener, so opening needs no I/O.
        /// </summary>
        protected override void OnOpen(TimeSpan timeout)
        {
        }

        public RequestContext ReceiveRequest()
        {
            return ReceiveRequest(DefaultReceiveTimeout);
        }

        /// <summary>
        /// Blocks for a whole message up to timeout; a read failure or timeout aborts this channel
        /// through ReadMessage's exception conversion.
        /// </summary>
        public RequestContext ReceiveRequest(TimeSpan timeout)
        {
            ThrowIfDisposedOrNotOpen();
            lock (readLock)
            {
                return new PrilelixPipeRequestContext(ReadMessage(timeout), this);
            }
        }

        public bool TryReceiveRequest(TimeSpan timeout, out RequestContext context)
        {
            ThrowIfDisposedOrNotOpen();
            // Only the wait uses the caller's timeout; the read that follows uses
            // DefaultReceiveTimeout. A false result means no message was pending in time, and
            // context is null.
            if (WaitForRequest(timeout))
            {
                context = ReceiveRequest(DefaultReceiveTimeout);
                return true;
            }
            else
            {
                context = null;
                return false;
            }
        }

        public bool WaitForRequest(TimeSpan timeout)
        {
            ThrowIfDisposedOrNotOpen();
            try
            {
                bool retval;
                // Elapsed time is taken from the wall clock; TimeSpan.MaxValue never elapses, so
                // it polls until data arrives or m_pipe becomes null. E.g. a 1-second timeout
                // gives about 100 polls 10 ms apart before returning false.
                var sw = DateTime.Now;
                do
                {
                    retval = m_pipe.GetPendingMessageSize() > 0;
                    if (retval || DateTime.Now - sw > timeout)
                        return retval;
                    Thread.Sleep(10);
                } while (m_pipe != null);
                return false;
            }
            catch (Exception ex)
            {
                throw ConvertException(ex);
            }
        }

        public IAsyncResult BeginTryReceiveRequest(TimeSpan timeout, AsyncCallback callback, object state)
        {
            ThrowIfDisposedOrNotOpen();

            // Only the wait runs on the task; EndTryReceiveRequest does the read on the thread
            // that calls it.
            var asyncResult = Task<bool>.Factory.StartNew(_ => WaitForRequest(timeout), state);
            if (callback != null)
                asyncResult.ContinueWith(res => { callback(asyncResult); });

            return asyncResult;
        }

        public bool EndTryReceiveRequest(IAsyncResult asyncResult, out RequestContext context)
        {
            try
            {
                // Result blocks until the wait finishes; a failure there arrives as an
                // AggregateException and, like a failed read, is converted and aborts the channel.
                if (((Task<bool>)asyncResult).Result)
                {
                    context = ReceiveRequest(DefaultReceiveTimeout);
                    return true;
                }
                context = null;
                return false;
            }
            catch (Exception ex)
            {
                throw ConvertException(ex);
            }
        }

        public IAsyncResult BeginReceiveRequest(AsyncCallback callback, object state)
        {
            return BeginReceiveRequest(DefaultReceiveTimeout, callback, state);
        }

        public IAsyncResult BeginReceiveRequest(TimeSpan timeout, AsyncCallback callback, object state)
        {
            ThrowIfDisposedOrNotOpen();

            var asyncResult = Task<RequestContext>.Factory.StartNew(_ => ReceiveRequest(timeout), state);
            if (callback != null)
                asyncResult.ContinueWith(res => { callback(asyncResult); });

            return asyncResult;
        }

        public RequestContext EndReceiveRequest(IAsyncResult asyncResult)
        {
            // Result blocks and wraps any ReceiveRequest exception in an AggregateException.
            return ((Task<RequestContext>)asyncResult).Result;
        }

        public IAsyncResult BeginWaitForRequest(TimeSpan timeout, AsyncCallback callback, object state)
        {
            ThrowIfDisposedOrNotOpen();

            var asyncResult = Task<bool>.Factory.StartNew(_ => WaitForRequest(timeout), state);
            if (callback != null)
                asyncResult.ContinueWith(res => { callback(asyncResult); });

            return asyncResult;
        }

        public bool EndWaitForRequest(IAsyncResult asyncResult)
        {
            // True means a message is pending in the pipe, but nothing has been read yet.
            return ((Task<bool>)asyncResult).Result;
        }
    }
}
