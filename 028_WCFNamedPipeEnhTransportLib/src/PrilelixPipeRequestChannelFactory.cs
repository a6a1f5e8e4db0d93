/*
 * Creates client request channels for the binding, building once the buffer pool and encoder
 * factory that every channel it creates shares; each channel reads MaxReceivedMessageSize back
 * from this factory.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace WCF_NamedPipeEnhTransportLib
{
    internal class PrilelixPipeRequestChannelFactory : ChannelFactoryBase<IRequestChannel>
    {
        private readonly BufferManager bufferManager;
        public readonly long MaxReceivedMessageSize;
        private readonly MessageEncoderFactory encoderFactory;

        public PrilelixPipeRequestChannelFactory(PrilelixPipeTransportBindingElement transportElement, BindingContext context)
            : base(context.Binding)
        {
            // Remove takes the encoding element out of the binding parameters, so it is consumed
            // here.
            var messageEncodingBindingElement = context.BindingParameters.Remove<MessageEncodingBindingElement>();
            MaxReceivedMessageSize = transportElement.MaxReceivedMessageSize;
            // Sized as on the listener: the largest pooled buffer is MaxReceivedMessageSize cast
            // to int.
            bufferManager = BufferManager.CreateBufferManager(transportElement.MaxBufferPoolSize, (int)MaxReceivedMessageSize);
            encoderFactory = messageEncodingBindingElement.CreateMessageEncoderFactory();
        }

        protected override IRequestChannel OnCreateChannel(EndpointAddress address, Uri via)
        {
            // No pipe is opened here; the channel connects in its own OnOpen.
            return new PrilelixPipeRequestChannel(bufferManager, encoderFactory, address, this, via);
        }

        /// <summary>
        /// Nothing to set up; the async open just runs this on a task and OnEndOpen waits on it.
        /// </summary>
        protected override void OnOpen(TimeSpan timeout)
        {
        }

        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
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
