/*
 * Runs the onboard file transfer service and client in one process over net.tcp. Each test gets a
 * fresh remote and local temp folder, a free loopback port and a ServiceHost hosting the window
 * object with its working folder set to the remote folder. Each call goes through Call, which
 * opens a new TransferClient, runs one contract method and aborts the client. The tests cover push
 * and pull round trips and the refusal of requests with no content or with a path outside the
 * working folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using PrilelixOnboardFileTransfer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Push and pull over net.tcp on 127.0.0.1 under Mono. The service is the program's own MainWindow, created
    /// without its WPF constructor (Mono lacks WPF; WpfTypeNames gives the type names it holds), its working
    /// folder set as Browse sets it; the contract, client, data contracts and FileTransfer are the program's.
    /// Mono's streamed net.tcp carries one call per client, so each call takes a new TransferClient.
    /// </summary>
    [Collection("Libraries")]
    public class OnboardFileTransferTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folders and host.
        /// </summary>
        private readonly string _remote = Path.Combine(Path.GetTempPath(), "onboard-remote-" + Guid.NewGuid().ToString("N"));
        private readonly string _local = Path.Combine(Path.GetTempPath(), "onboard-local-" + Guid.NewGuid().ToString("N"));
        private readonly ServiceHost _host;
        private readonly Uri _uri;

        // MainWindow.GetTcpBinding's settings, less its ReliableSession, which Mono's NetTcpBinding lacks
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
            // Port 0 lets the system pick a free port; the listener is stopped only to free that
            // number for the service host.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _uri = new Uri("net.tcp://127.0.0.1:" + port + "/PrilelixOnboardFileTransferHost");
            // Installed before the host is created, which needs those type names.
            WpfTypeNames.Install();
            _host = HostTheRemoteWindow();
        }

        // as MainWindow.CreateServiceHost hosts the window, on 127.0.0.1 (the tests build without WPF, hence reflection)
        private ServiceHost HostTheRemoteWindow()
        {
            // Skips the constructor, so only the property set here is initialised on the window.
            object window = FormatterServices.GetUninitializedObject(typeof(MainWindow));
            typeof(MainWindow).GetProperty("LocalWorkingDirectory").SetValue(window, _remote);
            var host = new ServiceHost(window);
            host.AddServiceEndpoint(typeof(IFileTransfer), TcpBinding(), _uri);
            host.Open();
            return host;
        }

        public void Dispose()
        {
            _host.Close();
            Directory.Delete(_remote, true);
            Directory.Delete(_local, true);
        }

        private T Call<T>(Func<IFileTransfer, T> call)
        {
            // One client per call; Abort in the finally releases it even when the call throws.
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

        /// <summary>
        /// Each byte is i*7 wrapped to 0–255, for example i = 37 gives 259, stored as 3, so the
        /// content is not all zeros.
        /// </summary>
        private static byte[] Content(int length) => Enumerable.Range(0, length).Select(i => (byte)(i * 7)).ToArray();

        [Fact]
        public void PushSavesTheFileInTheRemoteWorkingFolder()
        {
            byte[] content = Content(100000);
            Assert.True(Call(ch => ch.CanTransferFiles()));
            FileTransferResponse response = Call(ch => ch.Push(new FileTransferRequest { FileName = "Test1.pdbxml", Content = content }));

            Assert.Equal(FileTransfer.RESPONSE_STATUS_SUCCESS, response.ResponseStatus);
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(_remote, "Test1.pdbxml")));
        }

        [Fact]
        public void PullBringsTheRemoteFileBackAndSavesIt()
        {
            byte[] content = Content(50000);
            File.WriteAllBytes(Path.Combine(_remote, "Report.pdf"), content);
            // The local file is larger beforehand, so the equality check proves SaveFileStream
            // replaces the file rather than writing over its start and leaving a tail.
            File.WriteAllBytes(Path.Combine(_local, "Report.pdf"), new byte[200000]);

            FileTransferRequest pulled = Call(ch => ch.Pull("Report.pdf"));
            FileTransfer.SaveFileStream(Path.Combine(_local, "Report.pdf"), new MemoryStream(pulled.Content));

            Assert.Equal(content, File.ReadAllBytes(Path.Combine(_local, "Report.pdf")));
        }

        [Fact]
        public void PushOfABadRequestIsRefusedAndSavesNothing()
        {
            // Content is left null, which is refused, while 733 shows that an empty array is
            // accepted.
            FileTransferResponse response = Call(ch => ch.Push(new FileTransferRequest { FileName = "Empty.pdf" }));
            Assert.Equal(FileTransfer.RESPONSE_STATUS_ERROR, response.ResponseStatus);

            // a name outside the working folder is refused both ways
            response = Call(ch => ch.Push(new FileTransferRequest { FileName = Path.Combine("..", Path.GetFileName(_local), "x.pdf"), Content = new byte[1] }));
            Assert.Equal(FileTransfer.RESPONSE_STATUS_ERROR, response.ResponseStatus);
            // The relative name climbs out of the remote folder into its sibling local folder, and
            // a pull of it returns no content.
            Assert.Null(Call(ch => ch.Pull(Path.Combine("..", Path.GetFileName(_local), "x.pdf"))).Content);
            // Both folders stay empty, so no refused request wrote anything.
            Assert.Empty(Directory.GetFiles(_remote));
            Assert.Empty(Directory.GetFiles(_local));
            Assert.Equal(FileTransfer.RESPONSE_STATUS_ERROR, FileTransfer.CheckFileTransferRequest(null).ResponseStatus);
            // A blank file name is refused even when content is present.
            Assert.Equal(FileTransfer.RESPONSE_STATUS_ERROR, FileTransfer.CheckFileTransferRequest(new FileTransferRequest { FileName = " ", Content = new byte[1] }).ResponseStatus);
            Assert.Equal(FileTransfer.RESPONSE_STATUS_VALID, FileTransfer.CheckFileTransferRequest(new FileTransferRequest { FileName = "a.pdf", Content = new byte[0] }).ResponseStatus);
        }
    }
}
