/*
 * Declares the WCF operations each side serves to the other: a readiness check, the remote working
 * directory listed as RemoteFileInfo rows, single-file Push and Pull, and two calls without file
 * data, one of which takes the IP to connect to.
 */
using System.Collections.Generic;
using System.Net;
using System.ServiceModel;

namespace PrilelixOnboardFileTransfer
{
    /// <summary>
    /// Service that each side hosts on net.tcp://IP:8000/PrilelixOnboardFileTransferHost
    /// </summary>
    [ServiceContract]
    public interface IFileTransfer
    {
        [OperationContract]
        bool CanTransferFiles();

        [OperationContract]
        List<RemoteFileInfo> GetFileList();

        [OperationContract]
        FileTransferResponse Push(FileTransferRequest FileToPush);

        [OperationContract]
        FileTransferRequest Pull(string FileToPull);

        [OperationContract]
        void SetIpAddressAndConnect(IPAddress RemoteIP);

        [OperationContract]
        void UpdateFiles();
    }
}
