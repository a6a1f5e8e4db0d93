using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using PrilelixOnboardFileTransfer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Push and pull over net.tcp on 127.0.0.1 under Mono. The program's own service is MainWindow, a WPF
    /// window that Mono can't load, so the host here serves a folder the way MainWindow's Push, Pull and
    /// GetFileList do; the contract, client, data contracts and FileTransfer are the program's.
    /// Mono's streamed net.tcp carries one call per client, so each call takes a new TransferClient.
    /// </summary>
    [Collection("Libraries")]
    public class OnboardFileTransferTests : IDisposable
    {
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
        private class FolderService : IFileTransfer
        {
            public string Folder;
            public bool CanTransferFiles() => Directory.Exists(Folder);
            public List<RemoteFileInfo> GetFileList() =>
                new DirectoryInfo(Folder).GetFiles().Select(f => new RemoteFileInfo { FileName = f.Name, LastWriteTime = f.LastWriteTime }).ToList();
            public FileTransferResponse Push(FileTransferRequest FileToPush)
            {
                FileTransferResponse response = FileTransfer.CheckFileTransferRequest(FileToPush);
                if (response.ResponseStatus != FileTransfer.RESPONSE_STATUS_VALID)
                    return response;
                FileTransfer.SaveFileStream(Path.Combine(Folder, FileToPush.FileName), new MemoryStream(FileToPush.Content));
                response.ResponseStatus = FileTransfer.RESPONSE_STATUS_SUCCESS;
                return response;
            }
            public FileTransferRequest Pull(string FileToPull) =>
                new FileTransferRequest { FileName = FileToPull, Content = File.ReadAllBytes(Path.Combine(Folder, FileToPull)) };
            public void SetIpAddressAndConnect(IPAddress RemoteIP) { }
            public void UpdateFiles() { }
        }

        private readonly string _remote = Path.Combine(Path.GetTempPath(), "onboard-remote-" + Guid.NewGuid().ToString("N"));
        private readonly string _local = Path.Combine(Path.GetTempPath(), "onboard-local-" + Guid.NewGuid().ToString("N"));
        private readonly ServiceHost _host;
        private readonly Uri _uri;

        // MainWindow.GetTcpBinding's transfer mode, security and quotas
        private static NetTcpBinding TcpBinding() => new NetTcpBinding
        {
            TransferMode = TransferMode.Streamed,
            MaxReceivedMessageSize = 79623599,
            MaxBufferSize = 4967295,
            ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas { MaxDepth = 32, MaxStringContentLength = 8192, MaxArrayLength = 555555555, MaxBytesPerRead = 4096, MaxNameTableCharCount = 79623599 },
            Security = new NetTcpSecurity { Mode = SecurityMode.None },
            OpenTimeout = TimeSpan.FromSeconds(3),
        };

        public OnboardFileTransferTests()
        {
            Directory.CreateDirectory(_remote);
            Directory.CreateDirectory(_local);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _uri = new Uri("net.tcp://127.0.0.1:" + port + "/PrilelixOnboardFileTransferHost");
            _host = new ServiceHost(new FolderService { Folder = _remote });
            _host.AddServiceEndpoint(typeof(IFileTransfer), TcpBinding(), _uri);
            _host.Open();
        }

        public void Dispose()
        {
            _host.Close();
            Directory.Delete(_remote, true);
            Directory.Delete(_local, true);
        }

        private T Call<T>(Func<IFileTransfer, T> call)
        {
            var client = new TransferClient(TcpBinding(), new EndpointAddress(_uri));
            client.Open();
            Assert.Equal(CommunicationState.Opened, client.State);
            try
            {
                return call(client.Ch);
            }
            finally
            {
                client.Abort();
            }
        }

        private static byte[] Content(int length) => Enumerable.Range(0, length).Select(i => (byte)(i * 7)).ToArray();

        [Fact]
        public void PushSavesTheFileOnTheRemoteAndListsIt()
        {
            byte[] content = Content(100000);
            FileTransferResponse response = Call(ch => ch.Push(new FileTransferRequest { FileName = "Test1.pdbxml", Content = content }));

            Assert.Equal(FileTransfer.RESPONSE_STATUS_SUCCESS, response.ResponseStatus);
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(_remote, "Test1.pdbxml")));
            Assert.Equal("Test1.pdbxml", new OnboardFileInfo(Call(ch => ch.GetFileList()).Single()).Name);
        }

        [Fact]
        public void PullBringsTheRemoteFileBackAndSavesIt()
        {
            byte[] content = Content(50000);
            File.WriteAllBytes(Path.Combine(_remote, "Report.pdf"), content);
            File.WriteAllBytes(Path.Combine(_local, "Report.pdf"), new byte[200000]);

            FileTransferRequest pulled = Call(ch => ch.Pull("Report.pdf"));
            FileTransfer.SaveFileStream(Path.Combine(_local, "Report.pdf"), new MemoryStream(pulled.Content));

            Assert.Equal(content, File.ReadAllBytes(Path.Combine(_local, "Report.pdf")));
        }

        [Fact]
        public void PushOfABadRequestIsRefusedAndSavesNothing()
        {
            FileTransferResponse response = Call(ch => ch.Push(new FileTransferRequest { FileName = "Empty.pdf" }));

            Assert.Equal(FileTransfer.RESPONSE_STATUS_ERROR, response.ResponseStatus);
            Assert.Empty(Directory.GetFiles(_remote));
            Assert.Equal(FileTransfer.RESPONSE_STATUS_ERROR, FileTransfer.CheckFileTransferRequest(null).ResponseStatus);
            Assert.Equal(FileTransfer.RESPONSE_STATUS_ERROR, FileTransfer.CheckFileTransferRequest(new FileTransferRequest { FileName = " ", Content = new byte[1] }).ResponseStatus);
            Assert.Equal(FileTransfer.RESPONSE_STATUS_VALID, FileTransfer.CheckFileTransferRequest(new FileTransferRequest { FileName = "a.pdf", Content = new byte[0] }).ResponseStatus);
        }
    }
}
