/*
 * Listens on one named pipe path and turns each client connection into a reply channel. Opening
 * creates a server pipe; accepting waits for a client on it, optionally rejects clients whose
 * process path is outside the restricted directory, then hands the connected pipe to a new
 * PrilelixPipeReplyChannel and puts a fresh server pipe in its place for the next client.
 * m_handleLock guards every creation, swap and disposal of m_serverPipe. All channels share this
 * listener's buffer pool and encoder factory, and the Begin/End methods run the sync versions on
 * tasks.
 */
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using WCF_NamedPipeEnhLib;

namespace WCF_NamedPipeEnhTransportLib
{
    internal class PrilelixPipeReplyChannelListener : ChannelListenerBase<IReplyChannel>
    {
        private readonly BufferManager bufferManager;
        /// <summary>
        /// Read by each channel this listener creates and used there as its read limit.
        /// </summary>
        public readonly long MaxReceivedMessageSize;
        private readonly MessageEncoderFactory encoderFactory;
        private readonly Uri uri;
        /// <summary>
        /// The pipe waiting for the next client; once a client connects it is handed to a channel
        /// and replaced, so the channel then owns it.
        /// </summary>
        private NamedPipeServerStreamEnh m_serverPipe;
        /// <summary>
        /// Upper-cased at construction; null means no client path check.
        /// </summary>
        string m_RestrictClientsDir;

        public override Uri Uri { get { return uri; } }

        /// <summary>
        /// Returns the local pipe name to listen for request on.
        /// </summary>
        public string LocalPipeName { get { return PrilelixPipeChannelBase.MakePipeName(uri); } }

        private object m_handleLock = new object();

        public PrilelixPipeReplyChannelListener(PrilelixPipeTransportBindingElement transportElement, BindingContext context, string restrictClientsDir)
            : base(context.Binding)
        {
            MaxReceivedMessageSize = transportElement.MaxReceivedMessageSize;
            // Remove takes the encoding element out of the binding parameters, so it is consumed
            // here.
            var messageEncodingBindingElement = context.BindingParameters.Remove<MessageEncodingBindingElement>();
            // The pool's largest buffer is MaxReceivedMessageSize cast to int; the same pool
            // serves reads, writes and the encoder.
            bufferManager = BufferManager.CreateBufferManager(transportElement.MaxBufferPoolSize, (int)MaxReceivedMessageSize);
            encoderFactory = messageEncodingBindingElement.CreateMessageEncoderFactory();
            uri = new Uri(context.ListenUriBaseAddress, context.ListenUriRelativeAddress);

            if ( restrictClientsDir != null )
                m_RestrictClientsDir = restrictClientsDir.ToUpper();
        }

        /// <summary>
        /// Creates a local server pipe stream used to listen for requests.
        /// </summary>
        protected NamedPipeServerStreamEnh CreatePipeStream()
        {
            // Pipe ACL: LocalSystem and Administrators get full control, Users get read and write;
            // each server pipe, including the replacement made on every accept, gets the same
            // rules.
            var localSystem = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
            var localAdmin = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            var localUsers = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

            var ps = new PipeSecurity();
            ps.AddAccessRule(new PipeAccessRule(localSystem, PipeAccessRights.FullControl, AccessControlType.Allow));
            ps.AddAccessRule(new PipeAccessRule(localAdmin, PipeAccessRights.FullControl, AccessControlType.Allow));
            ps.AddAccessRule(new PipeAccessRule(localUsers, PipeAccessRights.ReadWrite, AccessControlType.Allow));

            return new NamedPipeServerStreamEnh(LocalPipeName, true, 8192, 8192, ps);
        }

        protected override void OnOpen(TimeSpan timeout)
        {
            lock (m_handleLock)
            {
                // Until this runs, waits and accepts throw ObjectDisposedException.
                m_serverPipe = CreatePipeStream();
            }
        }

        protected override void OnClose(TimeSpan timeout)
        {
            lock (m_handleLock)
            {
                if (m_serverPipe != null)
                {
                    m_serverPipe.Dispose();
                    m_serverPipe = null;
                }
            }
        }

        protected override IReplyChannel OnAcceptChannel(TimeSpan timeout)
        {
            ThrowIfDisposedOrNotOpen();
            // A timeout throws CommunicationException instead of returning null.
            if (!OnWaitForChannel(timeout))
                throw new CommunicationException("No channel available within timeout");

            lock (m_handleLock)
            {
                // Close or Abort may have run during the unlocked wait above.
                if (m_serverPipe == null)
                    throw new ObjectDisposedException("PrilelixPipeReplyChannelListener");

                // Make sure client is authorized with security options
                if (m_RestrictClientsDir != null && !IsClientPathInRestrictedDir(m_serverPipe.GetClientProcessPath()))
                {
                    // The rejected client is disconnected and the same server pipe stays in place,
                    // so the next accept waits on it again.
                    m_serverPipe.DisconnectClient(); // Client is executing from an unauthorized dir/location
                    throw new CommunicationException("Unauthorized client!");
                }


                // The replacement is created before the channel takes the connected pipe; if
                // creation throws, m_serverPipe still holds the connected pipe.
                var retval = CreatePipeStream();
                var address = new EndpointAddress(Uri);
                var channel = new PrilelixPipeReplyChannel(bufferManager, encoderFactory, address, this, m_serverPipe);
                // From here the channel owns the connected pipe and disposes it on its own close
                // or abort.
                m_serverPipe = retval;

                return channel;
            }
        }

        private bool IsClientPathInRestrictedDir(string clientPath)
        {
            if (clientPath == null)
                return false;

            var path = clientPath.ToUpper();
            // E.g. a restriction of "C:\Apps\" is stored as "C:\APPS\" and trimmed to "C:\APPS";
            // "c:\apps\tool.exe" upper-cased starts with "C:\APPS\" and passes, while
            // "C:\APPSX\TOOL.EXE" fails because a separator must follow the directory.
            var dir = m_RestrictClientsDir.TrimEnd('\\', '/');
            // A directory made only of separators, such as "\", trims to empty, so the untrimmed
            // value is used as the prefix instead.
            if (dir.Length == 0)
                return path.StartsWith(m_RestrictClientsDir, StringComparison.Ordinal);

            return path.StartsWith(dir + "\\", StringComparison.Ordinal)
                || path.StartsWith(dir + "/", StringComparison.Ordinal);
        }

        protected override bool OnWaitForChannel(TimeSpan timeout)
        {
            ThrowIfDisposedOrNotOpen();
            NamedPipeServerStreamEnh pipe;
            lock (m_handleLock)
            {
                // The pipe is taken under the lock but waited on outside it, so Close and Abort
                // can take the lock and dispose the pipe while a wait is in progress.
                pipe = m_serverPipe;
            }
            if (pipe == null)
                throw new ObjectDisposedException("PrilelixPipeReplyChannelListener");

            // TimeSpan.MaxValue, or any timeout beyond int range, is mapped to infinite here as it
            // is in ConvertTimeoutToInt.
            return pipe.WaitForConnection(timeout.TotalMilliseconds >= int.MaxValue ? Timeout.Infinite : (int)timeout.TotalMilliseconds);
        }

        protected override void OnAbort()
        {
            lock (m_handleLock)
            {
                if (m_serverPipe != null)
                {
                    m_serverPipe.Dispose();
                    m_serverPipe = null;
                }
            }
        }

        protected override IAsyncResult OnBeginAcceptChannel(TimeSpan timeout, AsyncCallback callback, object state)
        {
            ThrowIfDisposedOrNotOpen();

            // The whole accept, wait included, runs on the task.
            var asyncResult = Task<IReplyChannel>.Factory.StartNew(_ => OnAcceptChannel(timeout), state);
            if (callback != null)
                asyncResult.ContinueWith(res => { callback(asyncResult); });

            return asyncResult;
        }

        protected override IReplyChannel OnEndAcceptChannel(IAsyncResult asyncResult)
        {
            // Result blocks and wraps accept errors, such as a timeout or an unauthorized client,
            // in an AggregateException.
            return ((Task<IReplyChannel>)asyncResult).Result;
        }

        protected override IAsyncResult OnBeginWaitForChannel(TimeSpan timeout, AsyncCallback callback, object state)
        {
            ThrowIfDisposedOrNotOpen();

            var asyncResult = Task<bool>.Factory.StartNew(_ => OnWaitForChannel(timeout), state);
            if (callback != null)
                asyncResult.ContinueWith(res => { callback(asyncResult); });

            return asyncResult;
        }

        protected override bool OnEndWaitForChannel(IAsyncResult asyncResult)
        {
            return ((Task<bool>)asyncResult).Result;
        }

        protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state)
        {
            // CommunicationObject sets the state to Closing before it calls this, and
            // ThrowIfDisposedOrNotOpen throws in that state, so the check is skipped then.
            if (State != CommunicationState.Closing)
                ThrowIfDisposedOrNotOpen();

            var asyncResult = Task.Factory.StartNew(_ => OnClose(timeout), state);
            if (callback != null)
                asyncResult.ContinueWith(res => { callback(asyncResult); });

            return asyncResult;
        }

        protected override void OnEndClose(IAsyncResult asyncResult)
        {
            ((Task)asyncResult).Wait();
        }

        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            // The pipe is created on a pool thread; OnEndOpen rethrows any creation error wrapped
            // in an AggregateException.
            var asyncResult = Task.Factory.StartNew(_ => OnOpen(timeout), state);
            if (callback != null)
                asyncResult.ContinueWith(res => { callback(asyncResult); });

            return asyncResult;
        }

        protected override void OnEndOpen(IAsyncResult asyncResult)
        {
            ((Task)asyncResult).Wait();
        }
    }
}
