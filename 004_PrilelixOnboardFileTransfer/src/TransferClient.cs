using System.ServiceModel;
using System.ServiceModel.Channels;

namespace PrilelixOnboardFileTransfer
{
    /// <summary>
    /// Client of the remote side's IFileTransfer service
    /// </summary>
    public class TransferClient : ClientBase<IFileTransfer>
    {
        public TransferClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public IFileTransfer Ch => Channel;
    }
}
