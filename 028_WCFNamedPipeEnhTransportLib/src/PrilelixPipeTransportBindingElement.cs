using System.ServiceModel.Channels;

namespace WCF_NamedPipeEnhTransportLib
{
    /// <summary>
    /// Request/reply transport over enhanced named pipes. Put it last in a CustomBinding, after a
    /// message encoding element. When RestrictClientsDir is set, the service accepts only clients
    /// whose program lies in that folder.
    /// </summary>
    public class PrilelixPipeTransportBindingElement : TransportBindingElement
    {
        public string RestrictClientsDir { get; set; }

        public PrilelixPipeTransportBindingElement()
        {
        }

        protected PrilelixPipeTransportBindingElement(PrilelixPipeTransportBindingElement other)
            : base(other)
        {
            RestrictClientsDir = other.RestrictClientsDir;
        }

        public override string Scheme { get { return "net.pipe"; } }

        public override BindingElement Clone()
        {
            return new PrilelixPipeTransportBindingElement(this);
        }

        /// <summary>
        /// The factory and the listener take the encoding element from the binding parameters.
        /// .NET's encoding elements put themselves there; Mono's don't, so the binding's own is
        /// added when none is there.
        /// </summary>
        private static void AddEncodingElement(BindingContext context)
        {
            if (context.BindingParameters.Find<MessageEncodingBindingElement>() == null)
                context.BindingParameters.Add(context.Binding.Elements.Find<MessageEncodingBindingElement>());
        }

        public override bool CanBuildChannelFactory<TChannel>(BindingContext context)
        {
            return typeof(TChannel) == typeof(IRequestChannel);
        }

        public override bool CanBuildChannelListener<TChannel>(BindingContext context)
        {
            return typeof(TChannel) == typeof(IReplyChannel);
        }

        public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
        {
            AddEncodingElement(context);
            return (IChannelFactory<TChannel>)(object)new PrilelixPipeRequestChannelFactory(this, context);
        }

        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            AddEncodingElement(context);
            return (IChannelListener<TChannel>)(object)new PrilelixPipeReplyChannelListener(this, context, RestrictClientsDir);
        }
    }
}
