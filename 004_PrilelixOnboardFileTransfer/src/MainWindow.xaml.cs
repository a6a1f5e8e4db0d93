/*
 * Runs one window that is both the file-transfer service another instance calls and the client
 * that calls another instance. At startup it picks a working folder, lists its .pdbxml and .pdf
 * files, opens a net.tcp service host on port 8000 for each local IPv4 address, and starts a
 * background UDP loop that answers discovery broadcasts. Connecting, by typed address or by UDP
 * detect, opens a TransferClient to the peer and then asks the peer through SetIpAddressAndConnect
 * to open its own client back, so either side can push, pull and refresh both lists. Local and
 * remote lists are rebuilt together so IsDuplicate marks names found on both sides. Long work runs
 * on tasks that clear IsUserInputEnabled, which also makes the UDP loop sleep instead of
 * receiving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Text;
using System.Net.Sockets;

namespace PrilelixOnboardFileTransfer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public partial class MainWindow : Window, INotifyPropertyChanged, IFileTransfer
    {
        /// <summary>
        /// Outgoing connection to the peer. Null, or any state other than Opened, means there is no
        /// usable peer; failed calls set it back to null so later checks treat the connection as
        /// lost.
        /// </summary>
        private TransferClient _client;
        /// <summary>
        /// One host per local IPv4 address that opened successfully; all of them are closed when
        /// the window closes.
        /// </summary>
        private List<ServiceHost> _serviceHosts = new List<ServiceHost>();
        /// <summary>
        /// Bound to the local grid and cleared and refilled in place by UpdateLocalFileList rather
        /// than replaced.
        /// </summary>
        private ObservableCollection<OnboardFileInfo> _localFiles = new ObservableCollection<OnboardFileInfo>();
        /// <summary>
        /// Bound to the remote grid and cleared and refilled in place by UpdateRemoteFileList.
        /// </summary>
        private ObservableCollection<OnboardFileInfo> _remoteFiles = new ObservableCollection<OnboardFileInfo>();
        private string _localWorkingDirectory;
        private string _localIPAddressList;
        private IPAddress _remoteIPAddress = new IPAddress(0);
        private string _statusText;
        /// <summary>
        /// True while idle. Connect, detect and transfer tasks clear it for their duration, and
        /// ListenForUDP skips receiving while it is false.
        /// </summary>
        private bool _isUserInputEnabled = true;
        private Task<bool> _udpListenerTask;
        /// <summary>
        /// ListenForUDP polls this source between receives, so after Cancel the loop can still take
        /// up to one 2-second receive timeout to end.
        /// </summary>
        private CancellationTokenSource _udpListenerCancelSource = new CancellationTokenSource();
        /// <summary>
        /// Discovery request text: DoDetect broadcasts it to UDP_FIND_SERVER_PORT and ListenForUDP
        /// answers only an exact ASCII match.
        /// </summary>
        private readonly string UDP_FIND_SERVER = "PrilelixOnboardUDP";
        /// <summary>
        /// Reply text that ListenForUDP broadcasts to UDP_FIND_SERVER_RESPONSE_PORT and DoDetect
        /// compares against.
        /// </summary>
        private readonly string UDP_FIND_SERVER_RESPONSE = "PrilelixOnboardUDP_HERE!";
        private readonly int UDP_FIND_SERVER_PORT = 8001;
        private readonly int UDP_FIND_SERVER_RESPONSE_PORT = 8000;

        public MainWindow()
        {
            // DataContext is set to the window itself so every binding reads the properties below,
            // whose setters raise PropertyChanged.
            InitializeComponent();
            DataContext = this;

            // The firewall rule and the switch to DHCP run only on machines where this folder
            // exists.
            if (Directory.Exists(@"D:\RaldaVo"))
            {
                ForceAdaptersToDHCP();
            }

            // An empty or unparsable saved value is ignored by the string setter, leaving 0.0.0.0.
            RemoteIPAddressStr = Properties.Settings.Default.LastRemoteIP;

            // The folder must be chosen before the list is built, because UpdateLocalFileList
            // reads LocalWorkingDirectory.
            SetDefaultFolder();
            UpdateLocalFileList();
            UpdateLocalIPs();

            // Hosts are opened only for the addresses present now; an address gained later gets no
            // host until restart.
            CreateServiceHost();

            // The token only stops the task if it is cancelled before starting; the running loop
            // watches the source itself.
            _udpListenerTask = new Task<bool>(() => ListenForUDP(), _udpListenerCancelSource.Token);
            _udpListenerTask.Start();
        }

        #region Properties

        public string LocalWorkingDirectory
        {
            get => _localWorkingDirectory;
            set => SetProperty(ref _localWorkingDirectory, value, nameof(LocalWorkingDirectory));
        }

        public ObservableCollection<OnboardFileInfo> LocalFiles
        {
            get => _localFiles;
            set => SetProperty(ref _localFiles, value, nameof(LocalFiles));
        }

        public ObservableCollection<OnboardFileInfo> RemoteFiles
        {
            get => _remoteFiles;
            set => SetProperty(ref _remoteFiles, value, nameof(RemoteFiles));
        }

        public string LocalIPAddressList
        {
            get => _localIPAddressList;
            set => SetProperty(ref _localIPAddressList, value, nameof(LocalIPAddressList));
        }

        public IPAddress RemoteIPAddress
        {
            get => _remoteIPAddress;
            // RemoteIPAddressStr is derived from the same field, so its change is announced too
            // whenever the address changes.
            set => SetProperty(ref _remoteIPAddress, value, nameof(RemoteIPAddress), () => { OnPropertyChanged(nameof(RemoteIPAddressStr)); });
        }

        public string RemoteIPAddressStr
        {
            get => _remoteIPAddress.ToString();
            // Text that does not parse, such as "abc", leaves the previous address in place
            // instead of clearing it.
            set
            {
                IPAddress newIP;
                if (IPAddress.TryParse(value, out newIP))
                {
                    RemoteIPAddress = newIP;
                }
            }
        }

        public string StatusText
        {
            get => _statusText;
            // No name is passed, so SetProperty raises PropertyChanged with an empty name, which
            // WPF treats as every property having changed.
            set => SetProperty(ref _statusText, value);
        }

        public bool IsUserInputEnabled
        {
            get => _isUserInputEnabled;
            // Same empty-name notification as StatusText; it is set from worker tasks as well as
            // the UI thread.
            set => SetProperty(ref _isUserInputEnabled, value);
        }

        /// <summary>
        /// Safely invokes a return Action that needs access to Dispatcher thread
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="action"></param>
        /// <returns></returns>
        public TResult DispatchInvoke<TResult>(Func<TResult> action)
        {
            // On the UI thread the function runs inline; from any other thread the call blocks
            // until the dispatcher has run it and returns its result.
            if (Dispatcher.CheckAccess())
            {
                return action();
            }

            return Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Safely invokes an Action that needs access to Dispatcher thread
        /// </summary>
        /// <param name="action"></param>
        public void DispatchInvoke(Action action)
        {
            // Same rule as the generic overload: run inline on the UI thread, otherwise block
            // until the dispatcher has run the action.
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }

        #endregion

        #region MainWindow Events

        private void TheMainWindow_Closing(object sender, CancelEventArgs e)
        {
            // The listener is cancelled first, then the client and every host are closed, so no
            // new calls arrive while shutting down.
            _udpListenerCancelSource?.Cancel();
            _client?.Close();
            foreach (ServiceHost sh in _serviceHosts)
            {
                sh.Close();
            }

        }

        #endregion

        /// <summary>
        /// Uses the first folder that exists, in this order: last saved path, D:\RaldaVo, then
        /// RaldaVo.v11.2 under the user's Documents folder. If none exists, LocalWorkingDirectory
        /// stays unset and the local list stays empty.
        /// </summary>
        private void SetDefaultFolder()
        {
            var paths = new List<string>();
            paths.Add(Properties.Settings.Default.LastLocalPath);
            paths.Add(@"D:\RaldaVo");
            paths.Add(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\RaldaVo.v11.2");

            foreach (string path in paths)
            {
                if (Directory.Exists(path))
                {
                    LocalWorkingDirectory = path;
                    break;
                }
            }
        }

        /// <summary>
        /// Clears the local list and resets every remote IsDuplicate flag, then re-marks pairs
        /// while adding each file. For example local "A.pdf" and remote "a.PDF" both end up marked,
        /// because UpdateDuplicates compares lower-cased names.
        /// </summary>
        private void UpdateLocalFileList()
        {
            LocalFiles.Clear();
            foreach (var remoteFile in RemoteFiles)
            {
                remoteFile.IsDuplicate = false;
            }

            if (Directory.Exists(LocalWorkingDirectory))
            {
                DirectoryInfo di = new DirectoryInfo(LocalWorkingDirectory);
                // Both patterns are searched in the top folder only; subfolders are not listed.
                var files = di.GetFiles("*.pdbxml").Union(di.GetFiles("*.pdf"));
                foreach (var file in files)
                {
                    var ofi = new OnboardFileInfo(file);
                    UpdateDuplicates(ofi, RemoteFiles);
                    LocalFiles.Add(ofi);
                }
            }

            // Hack - forces redraw
            LocalFilesGrid.Items.Refresh();
            // Swapping ItemsSource to an empty string and back makes the grid rebuild every row
            // from LocalFiles, so changed IsDuplicate flags show. The grid is a UI control, so
            // this method has to run on the dispatcher thread.
            LocalFilesGrid.ItemsSource = "";
            LocalFilesGrid.Items.Refresh();
            LocalFilesGrid.ItemsSource = LocalFiles;

        }

        /// <summary>
        /// Mirror of UpdateLocalFileList for the peer's files. It needs an Opened client; on any
        /// failure while fetching, the client is closed and set to null, leaving the remote list
        /// empty.
        /// </summary>
        public void UpdateRemoteFileList()
        {
            RemoteFiles.Clear();
            foreach (var localFile in LocalFiles)
            {
                localFile.IsDuplicate = false;
            }

            if (_client != null && _client.State == CommunicationState.Opened)
            {
                try
                {
                    // Each entry gives a name and LastWriteTime, as built by GetFileList on the
                    // peer.
                    List<RemoteFileInfo> fileList = _client.Ch.GetFileList();
                    foreach (var file in fileList)
                    {
                        var ofi = new OnboardFileInfo(file);
                        UpdateDuplicates(ofi, LocalFiles);
                        RemoteFiles.Add(ofi);
                    }
                }
                catch (Exception)
                {
                    _client?.Close();
                    _client = null;
                }
            }

            // Hack - forces redraw
            RemoteFilesGrid.Items.Refresh();
            // Same rebuild of every row as for the local grid, so duplicate marks on remote rows
            // show.
            RemoteFilesGrid.ItemsSource = "";
            RemoteFilesGrid.Items.Refresh();
            RemoteFilesGrid.ItemsSource = RemoteFiles;

        }

        /// <summary>
        /// Marks FileToCheck and every same-named file in OtherList, ignoring case. Flags are only
        /// ever set here; callers reset the other list beforehand so stale marks disappear.
        /// </summary>
        private void UpdateDuplicates(OnboardFileInfo FileToCheck, ObservableCollection<OnboardFileInfo> OtherList)
        {

            var matches = OtherList.Where(x => x.Name.ToLower() == FileToCheck.Name.ToLower());
            foreach(OnboardFileInfo otherFile in matches)
            {
                FileToCheck.IsDuplicate = true;
                otherFile.IsDuplicate = true;
            }
        }

        #region LocalSide

        private void Browse_Button_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = LocalWorkingDirectory;

                // Cancelling the dialog or picking a blank path leaves the folder, the setting and
                // the list untouched.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
                {
                    if (Directory.Exists(dialog.SelectedPath))
                    {
                        LocalWorkingDirectory = dialog.SelectedPath;
                        // The chosen folder is saved so SetDefaultFolder tries it first at the
                        // next start.
                        Properties.Settings.Default.LastLocalPath = LocalWorkingDirectory;
                        Properties.Settings.Default.Save();
                        UpdateLocalFileList();
                    }
                }
            }
        }

        /// <summary>
        /// Adds an inbound firewall allow rule for this executable, then runs netsh once for each
        /// IPv4 address on every up Wi-Fi or Ethernet adapter to switch that adapter to DHCP. Each
        /// netsh call blocks until it exits, so the constructor waits for all of them.
        /// </summary>
        private void ForceAdaptersToDHCP()
        {
            Process prc = new Process();
            //set up the Process object
            string assemblyFullName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            // CodeBase is a file URI; LocalPath turns it into a filesystem path that netsh accepts
            // as program=.
            string executingPath = new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath;
            // The rule name is the assembly name and the rule is tied to this executable's path.
            ProcessStartInfo startInfo = new ProcessStartInfo("netsh", @"advfirewall firewall add rule name=""" + assemblyFullName + @""" dir=in action=allow program=""" + executingPath + @""" enable=yes");
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            prc.StartInfo = startInfo;

            //start it and wait for exit
            prc.Start();
            prc.WaitForExit();
            prc.Dispose();

            foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (netInterface.OperationalStatus == OperationalStatus.Up)
                {
                    if (netInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || netInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        // The command runs once per IPv4 address, so an adapter with two addresses
                        // is switched twice.
                        foreach (UnicastIPAddressInformation ip in netInterface.GetIPProperties().UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {

                                Process prc2 = new Process();
                                //set up the Process object
                                string interfaceName = netInterface.Name.Replace("\"", "");
                                ProcessStartInfo startInfo2 = new ProcessStartInfo("netsh", @"interface ip set address """ + interfaceName + @""" source=DHCP 255.255.0.0");
                                startInfo2.RedirectStandardOutput = true;
                                startInfo2.RedirectStandardError = true;
                                startInfo2.UseShellExecute = false;
                                startInfo2.CreateNoWindow = true;
                                prc2.StartInfo = startInfo2;

                                //start it and wait for exit
                                prc2.Start();
                                prc2.WaitForExit();
                                prc2.Dispose();

                            }
                        }
                    }
                }
            }

        }



        /// <summary>
        /// Same adapter filter as ForceAdaptersToDHCP: IPv4 addresses of up Wi-Fi and Ethernet
        /// adapters. Loopback is left out because its adapter type is neither.
        /// </summary>
        private List<IPAddress> GetLocalIPs()
        {
            var localIpAddresses = new List<IPAddress>();

            foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (netInterface.OperationalStatus == OperationalStatus.Up)
                {
                    if (netInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || netInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        foreach (UnicastIPAddressInformation ip in netInterface.GetIPProperties().UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                localIpAddresses.Add(ip.Address);
                            }
                        }
                    }
                }
            }

            return localIpAddresses;
        }

        private void UpdateLocalIPs()
        {
            string ipStr = "";
            foreach (var ip in GetLocalIPs())
            {
                if (!string.IsNullOrEmpty(ipStr))
                    ipStr += "; ";

                ipStr += ip.ToString();
            }

            LocalIPAddressList = ipStr;
        }

        private void RefreshLocal_Button_Click(object sender, RoutedEventArgs e)
        {
            UpdateLocalFileList();
        }

        #endregion

        #region Transfer

        private void RefreshRemote_Button_Click(object sender, RoutedEventArgs e)
        {
            // Runs on the UI thread; clearing the flag also keeps ListenForUDP from receiving
            // while the peer is queried.
            IsUserInputEnabled = false;
            UpdateRemoteFileList();
            IsUserInputEnabled = true;
        }

        /// <summary>
        /// Checks, in order, that a client is Opened and that the peer reports it can write to its
        /// working folder, through the peer's CanTransferFiles. Any exception from that call is
        /// reported as a lost connection. Each failure shows its own message and returns false.
        /// </summary>
        private bool CanStartTransfer()
        {

            if (_client == null || _client.State != CommunicationState.Opened)
            {
                System.Windows.MessageBox.Show(Properties.Resources.CannotTransferFiles_NoConnectionWithRemote);
                return false;
            }
            try
            {
                if (!_client.Ch.CanTransferFiles())
                {
                    System.Windows.MessageBox.Show(Properties.Resources.CannotTransferFiles_CheckLocalWorkingDirectoryOnRemote);
                    return false;
                }
            }
            catch
            {
                System.Windows.MessageBox.Show(Properties.Resources.CannotTransferFiles_LostConnectionWithRemote);
                return false;
            }
            return true;
        }
        private void TransferLocal_Button_Click(object sender, RoutedEventArgs e)
        {
            // Runs on a worker task so the window stays responsive; the flag is restored after the
            // transfer whether files failed or not.
            var transferTask = new Task(() =>
            {
                IsUserInputEnabled = false;
                TransferLocalToRemote();
                IsUserInputEnabled = true;
            });
            transferTask.Start();
        }

        /// <summary>
        /// For each selected local file, reads the whole file into memory and pushes it in one
        /// call. Only an exception sets failedLocalFile, and only the last one is kept; a push that
        /// returns a non-success status is reported in StatusText only.
        /// </summary>
        private void TransferLocalToRemote()
        {
            if (!CanStartTransfer())
            {
                return;
            }

            string failedLocalFile = null;
            foreach (OnboardFileInfo ofi in LocalFiles)
            {
                if (ofi.IsSelected)
                {
                    try
                    {
                        FileTransferRequest ftr = new FileTransferRequest();
                        ftr.FileName = ofi.Name;
                        ftr.Content = File.ReadAllBytes(ofi.FullName);

                        // The peer saves the bytes through its Push, which checks the request and
                        // keeps the path inside its working folder.
                        FileTransferResponse fileTransferResponse = _client.Ch.Push(ftr);
                        StatusText = fileTransferResponse.ResponseStatus == FileTransfer.RESPONSE_STATUS_SUCCESS ?
                            string.Format(Properties.Resources.FileTransferStatus_SuccessFmt, ofi.Name) :
                            string.Format(Properties.Resources.FileTransferStatus_FailedFmt, ofi.Name);
                    }
                    catch
                    {
                        failedLocalFile = ofi.Name;
                        StatusText = string.Format(Properties.Resources.FileTransferStatus_FailedFmt, ofi.Name);
                    }
                }
            }

            // Refreshes both grids here, then asks the peer to refresh its own; a failure of that
            // second call is ignored.
            UpdateFiles();

            try
            {
                _client.Ch.UpdateFiles();
            }
            catch
            {
            }

            // The final message box runs through the dispatcher because this method runs on a
            // worker task.
            DispatchInvoke(() => System.Windows.MessageBox.Show(failedLocalFile == null ?
                Properties.Resources.TransferComplete :
                string.Format(Properties.Resources.FileTransferStatus_FailedFmt, failedLocalFile)));
        }

        private void TransferRemote_Button_Click(object sender, RoutedEventArgs e)
        {
            // Same task pattern as the push button: the flag is cleared for the whole pull.
            var transferTask = new Task(() =>
            {
                IsUserInputEnabled = false;
                TransferRemoteToLocal();
                IsUserInputEnabled = true;
            });
            transferTask.Start();
        }

        /// <summary>
        /// Pulls each selected remote file and saves it under the local working folder. A null
        /// request or null content, which the peer's Pull returns when it cannot read the file,
        /// only updates StatusText. Only an exception, such as a name resolving outside the folder,
        /// counts toward the final failure message.
        /// </summary>
        private void TransferRemoteToLocal()
        {
            if (!CanStartTransfer())
            {
                return;
            }

            string failedRemoteFile = null;
            foreach (OnboardFileInfo ofi in RemoteFiles)
            {
                if (ofi.IsSelected)
                {
                    try
                    {
                        StatusText = string.Format(Properties.Resources.Transfer_RetrievingFileFmt, ofi.Name);
                        FileTransferRequest ftr = _client.Ch.Pull(ofi.Name);
                        if (ftr != null && ftr.Content != null)
                        {
                            // GetPathInWorkingDirectory throws for names that lead outside the
                            // folder, so such a file lands in the catch below.
                            FileTransfer.SaveFileStream(GetPathInWorkingDirectory(ofi.Name), new MemoryStream(ftr.Content));
                        }
                        else
                        {
                            StatusText = string.Format(Properties.Resources.Transfer_ErrorRetrievingFileFmt, ofi.Name);
                        }
                    }
                    catch
                    {
                        failedRemoteFile = ofi.Name;
                        StatusText = string.Format(Properties.Resources.Transfer_ErrorRetrievingFileFmt, ofi.Name);
                    }

                }
            }
            // Status is cleared once every selected file has been tried.
            StatusText = "";

            UpdateFiles();

            DispatchInvoke(() => System.Windows.MessageBox.Show(failedRemoteFile == null ?
                Properties.Resources.TransferComplete :
                string.Format(Properties.Resources.Transfer_ErrorRetrievingFileFmt, failedRemoteFile)));
        }

        #endregion

        #region PDA Server

        /// <summary>
        /// Host and client both build their binding and address here, so both ends agree on the TCP
        /// settings, port 8000 and the service path.
        /// </summary>
        private (System.ServiceModel.Channels.Binding Binding, Uri AddressURI) GetBindingAndURI(IPAddress IP)
        {
            var netTcpBinding = GetTcpBinding();
            var uriForIP = new Uri("net.tcp://" + IP.ToString() + ":8000/PrilelixOnboardFileTransferHost");
            return (Binding: netTcpBinding, AddressURI: uriForIP);
        }

        /// <summary>
        /// Builds a streamed BasicHttpBinding that caps each message at 64 MB; GetBindingAndURI
        /// uses the TCP binding instead.
        /// </summary>
        private BasicHttpBinding GetHttpBinding()
        {
            return new BasicHttpBinding()
            {
                Name = "PrilelixOnboardFileTransferHostHttpStreaming",
                TransferMode = TransferMode.Streamed,
                MaxReceivedMessageSize = 67108864, //64 MB
                Security = new BasicHttpSecurity()
                {
                    Transport = new HttpTransportSecurity()
                    {
                        ClientCredentialType = HttpClientCredentialType.None,
                        ProxyCredentialType = HttpProxyCredentialType.None,
                        Realm = ""
                    },
                    Message = new BasicHttpMessageSecurity()
                    {
                        ClientCredentialType = BasicHttpMessageCredentialType.Certificate,
                        AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default
                    }
                }
            };
        }

        /// <summary>
        /// Whole files travel as byte arrays inside one message, so a file must fit within
        /// MaxReceivedMessageSize and the reader quota MaxArrayLength. Security mode is None and no
        /// credentials are sent, so both ends must build the same binding to talk.
        /// </summary>
        private NetTcpBinding GetTcpBinding()
        {
            return new NetTcpBinding()
            {
                TransferMode = TransferMode.Streamed,
                TransactionFlow = false,
                TransactionProtocol = TransactionProtocol.OleTransactions,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                ListenBacklog = 10,
                MaxReceivedMessageSize = 79623599,
                MaxBufferPoolSize = 79623599,
                MaxBufferSize = 4967295,
                MaxConnections = 10,

                ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas()
                {
                    MaxDepth = 32,
                    MaxStringContentLength = 8192,
                    MaxArrayLength = 555555555,
                    MaxBytesPerRead = 4096,
                    MaxNameTableCharCount = 79623599
                },

                ReliableSession = new OptionalReliableSession()
                {
                    Ordered = true,
                    Enabled = false
                },

                Security = new NetTcpSecurity()
                {
                    Mode = SecurityMode.None,
                    Message = new MessageSecurityOverTcp()
                    {
                        ClientCredentialType = MessageCredentialType.None,
                    },
                    Transport = new TcpTransportSecurity()
                    {
                        ClientCredentialType = TcpClientCredentialType.None,
                    }
                }
            };
        }


        /// <summary>
        /// Produces the same address form as GetBindingAndURI for a given IP.
        /// </summary>
        private Uri GetUriForIP(System.Net.IPAddress IP)
        {
            return new Uri("net.tcp://" + IP.ToString() + ":8000/PrilelixOnboardFileTransferHost");
        }

        /// <summary>
        /// Opens a host per local IPv4 address, all serving this window instance, which is why the
        /// class is marked InstanceContextMode.Single. An address that fails to open is logged and
        /// skipped while the others continue.
        /// </summary>
        private void CreateServiceHost()
        {
            foreach (IPAddress ip in GetLocalIPs())
            {
                try
                {
                    ServiceHost serviceHost = new ServiceHost(this);
                    var bindingEndpointTuple = GetBindingAndURI(ip);
                    serviceHost.AddServiceEndpoint(typeof(IFileTransfer), bindingEndpointTuple.Binding, bindingEndpointTuple.AddressURI);
                    serviceHost.Open();
                    _serviceHosts.Add(serviceHost);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ERROR: CreateServiceHost: " + ex.Message);
                }
            }
        }

        #endregion

        #region PDA Client

        /// <summary>
        /// Receives UDP packets on each local IP interface
        /// Replies to those packets if they say a certain phrase
        /// Allows the CE 'remote' client to detect this host 'server' and be provided
        /// an exact path for connecting.
        /// returns: false
        /// </summary>
        private bool ListenForUDP()
        {
            // Binds the discovery port on all local addresses; the 2-second timeouts make Receive
            // return regularly so the loop can recheck cancellation and the busy flag.
            var udpClient = new UdpClient(UDP_FIND_SERVER_PORT);
            udpClient.Client.SendTimeout = 2000;
            udpClient.Client.ReceiveTimeout = 2000;
            var udpBytes = Encoding.ASCII.GetBytes(UDP_FIND_SERVER_RESPONSE);

            // Runs until cancelled and always returns false.
            while (!_udpListenerCancelSource.IsCancellationRequested)
            {
                if (!IsUserInputEnabled)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                try
                {
                    IPEndPoint remoteEndpoint = new IPEndPoint(IPAddress.Any, UDP_FIND_SERVER_PORT);
                    var data = udpClient.Receive(ref remoteEndpoint);
                    // Requests from this machine's own addresses are ignored, so this instance
                    // does not answer its own DoDetect broadcast.
                    if (Encoding.ASCII.GetString(data) == UDP_FIND_SERVER && !IsLocalIpAddress(remoteEndpoint.Address.ToString()))
                    {
                        try
                        {
                            // Picks the local address whose route reaches the sender, so the reply
                            // leaves on the network the request came from.
                            string actualIP = GetLocalIPForRemoteIP(remoteEndpoint.Address.ToString());
                            StatusText = "Replying to detect from " + remoteEndpoint.Address.ToString() + " on " + actualIP;
                            IPAddress localIP;
                            if (IPAddress.TryParse(actualIP, out localIP))
                            {
                                // The reply socket is bound to that local address at the response
                                // port and broadcasts to the same port, where DoDetect is
                                // listening.
                                using (UdpClient udpSender = new UdpClient(new IPEndPoint(localIP, UDP_FIND_SERVER_RESPONSE_PORT)))
                                {
                                    udpSender.EnableBroadcast = true;
                                    udpSender.Send(udpBytes, udpBytes.Length, new IPEndPoint(IPAddress.Broadcast, UDP_FIND_SERVER_RESPONSE_PORT));
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.ToString());
                            StatusText = "Error sending response on " + remoteEndpoint.Address.ToString();
                        }
                    }
                }
                catch (SocketException se)
                {
                    Console.WriteLine(se.ToString());
                    // A timeout only means no request arrived in 2 seconds; it shows the waiting
                    // text only when no peer is connected and no task is running.
                    if (se.SocketErrorCode == SocketError.TimedOut)
                    {
                        if (_client == null || _client.State != CommunicationState.Opened)
                        {
                            if (IsUserInputEnabled)
                            {
                                StatusText = "Waiting for remote connection...";
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }

            udpClient.Close();
            return false;

        }
        /// <summary>
        /// For each IPv4 address from this host's DNS entry, listens on the response port,
        /// broadcasts the request from that address and waits up to 2 seconds for one reply. The
        /// first correct reply makes its sender the remote address, saves it, connects both ways
        /// and stops the search.
        /// </summary>
        private void DoDetect()
        {

            var localHostEntry = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress localIP in localHostEntry.AddressList)
            {
                if (localIP.AddressFamily == AddressFamily.InterNetwork)
                {
                    StatusText = "Detecting on " + localIP.ToString() + "...";

                    bool sentUdp = false;
                    bool receivedUdp = false;
                    string responseStr = null;
                    // After Receive this endpoint holds the responder's address, which is then
                    // used as the remote address.
                    var localEndpoint = new IPEndPoint(IPAddress.Any, UDP_FIND_SERVER_RESPONSE_PORT);
                    UdpClient udpReceiver = null;
                    try
                    {
                        udpReceiver = new UdpClient(localEndpoint);
                        udpReceiver.Client.SendTimeout = 2000;
                        udpReceiver.Client.ReceiveTimeout = 2000;
                        udpReceiver.EnableBroadcast = true;
                        // Port 0 lets the system choose the sending port; only the source address
                        // matters here.
                        using (UdpClient udpSender = new UdpClient(new IPEndPoint(localIP, 0)))
                        {
                            udpSender.Client.SendTimeout = 2000;
                            udpSender.Client.ReceiveTimeout = 2000;
                            udpSender.EnableBroadcast = true;
                            Byte[] sendBytes = Encoding.ASCII.GetBytes(UDP_FIND_SERVER);
                            udpSender.Send(sendBytes, sendBytes.Length, new IPEndPoint(IPAddress.Broadcast, UDP_FIND_SERVER_PORT));
                            sentUdp = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        // A failure to bind or send closes the receiver and moves on to the next
                        // address.
                        udpReceiver?.Close();
                    }

                    if (sentUdp)
                    {
                        try
                        {
                            var data = udpReceiver.Receive(ref localEndpoint);
                            responseStr = Encoding.ASCII.GetString(data);
                            receivedUdp = true;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                        finally
                        {
                            udpReceiver.Close();
                        }

                        // Any other text, or none after the timeout, leaves this address
                        // undetected.
                        if (responseStr == UDP_FIND_SERVER_RESPONSE)
                        {
                            StatusText = "Connecting to " + localEndpoint.Address.ToString();
                            RemoteIPAddress = localEndpoint.Address;
                            Properties.Settings.Default.LastRemoteIP = RemoteIPAddressStr;
                            Properties.Settings.Default.Save();
                            DoConnectToRemote();
                            // The peer is asked to connect back only after this side's client is
                            // open; DoConnectRemoteToLocal checks that.
                            DoConnectRemoteToLocal(localEndpoint.Address.ToString());
                            return;
                        }
                    }

                    if (!receivedUdp)
                    {
                        StatusText = "Unable to detect on " + localIP.ToString() + "...";
                    }
                }
            }


        }

        /// <summary>
        /// Listens on the given address and port, polling every 10 ms for up to 3 seconds for one
        /// connection. If one arrives, it reads text until the sender closes and returns it with
        /// the sender's endpoint; otherwise it returns null with a null endpoint.
        /// </summary>
        private string DoTCPListen(IPAddress LocalIP, int Port, out IPEndPoint RemoteIpEndPoint)
        {
            RemoteIpEndPoint = null;
            TcpListener tcpListener = null;
            TcpClient tcpClient = null;
            string returnData = null;
            try
            {
                tcpListener = new TcpListener(LocalIP, Port);
                tcpListener.Server.ReceiveTimeout = 2000;
                tcpListener.Start();

                var now = DateTime.UtcNow;
                while (!tcpListener.Pending() && (DateTime.UtcNow - now) < TimeSpan.FromSeconds(3))
                {
                    System.Threading.Thread.Sleep(10);
                }

                if (tcpListener.Pending())
                {
                    tcpClient = tcpListener.AcceptTcpClient();
                    using (var ns = tcpClient.GetStream())
                    using (var sr = new StreamReader(ns))
                    {
                        returnData = sr.ReadToEnd();
                    }
                    RemoteIpEndPoint = tcpClient.Client.RemoteEndPoint as IPEndPoint;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                tcpClient?.Close();
                tcpListener?.Stop();
            }

            return returnData;
        }

        /// <summary>
        /// Connects, writes the text as ASCII and closes; any failure is logged and shown in
        /// StatusText instead of thrown.
        /// </summary>
        private void DoTCPSend(IPAddress RemoteIP, int Port, string Data)
        {
            try
            {
                TcpClient tcpClient = new TcpClient(RemoteIP.ToString(), Port);

                var messageBytes = Encoding.ASCII.GetBytes(Data);
                NetworkStream ns = tcpClient.GetStream();
                ns.Write(messageBytes, 0, messageBytes.Length);
                ns.Close();
                tcpClient.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                StatusText = "Error sending response to " + RemoteIP.ToString();
            }
        }

        private void Detect_Button_Click(object sender, RoutedEventArgs e)
        {
            // Detection waits up to 2 seconds per address, so it runs on a task with input
            // disabled.
            var task = new Task(() =>
            {
                IsUserInputEnabled = false;
                DoDetect();
                IsUserInputEnabled = true;
            });

            task.Start();
        }

        /// <summary>
        /// Given a Remote IP endpoint to connect to, returns the local IP we can use to reach this destination
        /// </summary>
        /// <param name="RemoteIP"></param>
        /// <returns></returns>
        private string GetLocalIPForRemoteIP(string RemoteIP)
        {
            // Connecting a datagram socket sends no packet; it only makes the system choose the
            // local address on the route to RemoteIP, which LocalEndPoint then reports. Any
            // failure returns null.
            string output = null;

            try
            {
                using (System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                {
                    socket.Connect(RemoteIP, 65530);

                    IPEndPoint endPoint = socket.LocalEndPoint as IPEndPoint;
                    output = endPoint.Address.ToString();
                }
            }
            catch { }

            return output;

        }

        /// <summary>
        /// Resolves host (an IP literal resolves to itself) and returns true if any result is
        /// loopback or equals one of this machine's addresses. A resolution failure returns false.
        /// </summary>
        public static bool IsLocalIpAddress(string host)
        {
            try
            { // get host IP addresses
                IPAddress[] hostIPs = Dns.GetHostAddresses(host);
                // get local IP addresses
                IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                // iterate through scan ips
                foreach (IPAddress hostIP in hostIPs)
                {
                    // is scan ip is loopback
                    if (IPAddress.IsLoopback(hostIP)) return true;
                    // iterate through local ips
                    foreach (IPAddress localIP in localIPs)
                    {
                        // if scan ip matches a local ip, then it's local
                        if (hostIP.Equals(localIP)) return true;
                    }
                }
            }
            catch { }
            return false;
        }


        private void Connect_Button_Click(object sender, RoutedEventArgs e)
        {
            // The address is saved before connecting, so it is kept even if the connection fails.
            Properties.Settings.Default.LastRemoteIP = RemoteIPAddressStr;
            Properties.Settings.Default.Save();

            var task = new Task(() =>
            {
                IsUserInputEnabled = false;
                DoConnectToRemote();
                // The peer is asked to connect back only after DoConnectToRemote has opened this
                // side's client.
                DoConnectRemoteToLocal(RemoteIPAddress.ToString());
                IsUserInputEnabled = true;
            });
            task.Start();
        }

        /// <summary>
        /// Closes any previous client and opens a new one with a 3-second open timeout. On success
        /// the remote list is refreshed on the UI thread; on failure the client is null and a
        /// message is shown.
        /// </summary>
        private void DoConnectToRemote()
        {
            if (RemoteIPAddress == null)
            {
                return;
            }

            _client?.Close();
            var bindingAndURI = GetBindingAndURI(RemoteIPAddress);
            bindingAndURI.Binding.OpenTimeout = TimeSpan.FromSeconds(3);

            _client = new TransferClient(bindingAndURI.Binding, new EndpointAddress(bindingAndURI.AddressURI));
            StatusText = "Connecting to: " + RemoteIPAddressStr + "...";
            try
            {
                _client?.Open();
            }
            catch (Exception)
            {
                _client = null;
            }

            if (_client != null && _client.State == CommunicationState.Opened)
            {
                // Let UI update
                DispatchInvoke(() => UpdateRemoteFileList());
            }
            else
            {
                DispatchInvoke(() => System.Windows.MessageBox.Show(Properties.Resources.Connect_FailedToConnectToRemote));
            }
        }

        /// <summary>
        /// Tells the peer which local address reaches it, by calling the peer's
        /// SetIpAddressAndConnect, so the peer opens its own client back here. Nothing happens if
        /// this side is not connected or no local address can be found; on failure this side's
        /// client is closed too.
        /// </summary>
        private void DoConnectRemoteToLocal(string RemoteIPStr)
        {
            if (_client != null && _client.State == CommunicationState.Opened)
            {
                string localIP = GetLocalIPForRemoteIP(RemoteIPStr);
                StatusText = string.Format(Properties.Resources.Connect_ConnectingToRemoteIPFromLocalIPFmt, RemoteIPStr, localIP);

                if (!string.IsNullOrEmpty(localIP) && IPAddress.TryParse(localIP, out var localIPAddress))
                {
                    try
                    {
                        _client.Ch.SetIpAddressAndConnect(localIPAddress);
                        StatusText = "";
                        DispatchInvoke(() => System.Windows.MessageBox.Show(Properties.Resources.Connect_SuccessfullyConnectedToRemote));

                    }
                    catch
                    {
                        DispatchInvoke(() => System.Windows.MessageBox.Show(Properties.Resources.Connect_FailedToConnectToRemote));
                        _client?.Close();
                        _client = null;
                    }
                }

            }
        }

        #endregion

        #region ServiceBehavior
        /// <summary>
        /// Return true if it's likely to be able to transfer files
        /// Return false if working directory doesn't exist or doesn't work
        /// </summary>
        /// <returns></returns>
        public bool CanTransferFiles()
        {
            // Called by the peer through CanStartTransfer before any push or pull.
            return !string.IsNullOrEmpty(LocalWorkingDirectory) &&
                Directory.Exists(LocalWorkingDirectory) &&
                IsDirectoryWritable(LocalWorkingDirectory);
        }

        /// <summary>
        /// Tests writing by creating a randomly named file with a 1-byte buffer that is deleted
        /// when the stream closes. Any failure returns false, or is rethrown when throwIfFails is
        /// true.
        /// </summary>
        public bool IsDirectoryWritable(string dirPath, bool throwIfFails = false)
        {
            try
            {
                using (var fs = System.IO.File.Create(
                    Path.Combine(
                        dirPath,
                        Path.GetRandomFileName()
                    ),
                    1,
                    FileOptions.DeleteOnClose)
                )
                { }

                return true;
            }
            catch
            {
                if (throwIfFails)
                    throw;
                else
                    return false;
            }
        }

        /// <summary>
        ///  Get file listing
        ///  returns: RemoteFileInfo objects for PRILELIX files in the Local Working Directory
        /// </summary>
        /// <returns></returns>
        public List<RemoteFileInfo> GetFileList()
        {
            // Rescans the folder first so the peer sees current files; this also resets and
            // re-marks duplicate flags on this side.
            UpdateLocalFileList();
            List<RemoteFileInfo> fileList = new List<RemoteFileInfo>();

            foreach (OnboardFileInfo ofi in LocalFiles)
            {
                fileList.Add(new RemoteFileInfo { FileName = ofi.Name, LastWriteTime = ofi.LastWriteTime });
            }

            return fileList;
        }

        /// <summary>
        /// Pushes an incoming file to local working directory
        /// </summary>
        /// <param name="FileToPush"></param>
        /// <returns></returns>
        public FileTransferResponse Push(FileTransferRequest FileToPush)
        {
            // Any status other than valid from the shared check goes back to the caller unchanged,
            // and nothing is written.
            FileTransferResponse response = FileTransfer.CheckFileTransferRequest(FileToPush);

            if (response.ResponseStatus != FileTransfer.RESPONSE_STATUS_VALID)
            {
                return response;
            }
            else
            {
                try
                {
                    // The target path comes from GetPathInWorkingDirectory, so a name leading
                    // outside the folder throws and is returned as an error response with its
                    // message.
                    FileTransfer.SaveFileStream(GetPathInWorkingDirectory(FileToPush.FileName), new MemoryStream(FileToPush.Content));

                    FileTransferResponse _response = new FileTransferResponse();
                    _response.CreateAt = System.DateTime.Now;
                    _response.FileName = FileToPush.FileName;
                    _response.Message = "File was transferred.";
                    _response.ResponseStatus = FileTransfer.RESPONSE_STATUS_SUCCESS;
                    return _response;
                }
                catch (Exception ex)
                {
                    FileTransferResponse _response = new FileTransferResponse();
                    _response.CreateAt = System.DateTime.Now;
                    _response.FileName = FileToPush.FileName;
                    _response.Message = ex.Message;
                    _response.ResponseStatus = FileTransfer.RESPONSE_STATUS_ERROR;
                    return _response;
                }
            }

        }

        /// <summary>
        /// Handles file pull request     
        /// </summary>
        /// <param name="FileToPull"></param>
        /// <returns></returns>
        public FileTransferRequest Pull(string FileToPull)
        {
            // Read failures are returned as null content plus a message instead of an exception;
            // TransferRemoteToLocal on the calling side treats null content as a retrieval error.
            FileTransferRequest fp = new FileTransferRequest();
            fp.FileName = FileToPull;
            try
            {
                fp.Content = File.ReadAllBytes(GetPathInWorkingDirectory(FileToPull));
            }
            catch (Exception ex)
            {
                fp.Content = null;
                fp.Message = ex.Message;
            }

            return fp;
        }

        /// <summary>
        /// Resolves a file name against the local working directory and ensures it stays inside it
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string GetPathInWorkingDirectory(string fileName)
        {
            // An empty working folder falls back to the current directory. Example: base C:\Work
            // with "a.pdf" gives C:\Work\a.pdf, but "..\x.pdf" gives C:\x.pdf, which fails the
            // prefix test and throws.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(LocalWorkingDirectory) ? "." : LocalWorkingDirectory);
            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            // The trailing separator keeps a sibling such as C:\Work2\x.pdf from passing a check
            // against C:\Work.
            string basePrefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The file name refers to a location outside the working directory.");
            }
            return fullPath;
        }

        /// <summary>
        /// Set the local IP address the remote host can use when it calls back to us
        /// </summary>
        /// <param name="RemoteIP"></param>
        public void SetIpAddressAndConnect(IPAddress RemoteIP)
        {
            // Called by the peer after it has connected here. It only opens the client back and
            // does not call DoConnectRemoteToLocal, so the two sides do not keep asking each other
            // to reconnect.
            RemoteIPAddress = RemoteIP;
            DoConnectToRemote();
        }

        /// <summary>
        /// Syncs up the file listing on both local and remote side.
        /// </summary>
        public void UpdateFiles()
        {
            // Called by the peer after a push and by local transfers; both lists are rebuilt on
            // the UI thread, local first so duplicates are marked against fresh local entries.
            DispatchInvoke(() =>
            {
                UpdateLocalFileList();
                UpdateRemoteFileList();
            });
        }

        #endregion

        #region Boilerplate

        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T backingStore, T value, string propertyName = "", Action onChanged = null)
        {
            // Equal values return false without raising PropertyChanged.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;

            // onChanged runs before the property's own notification, so RemoteIPAddressStr is
            // announced before RemoteIPAddress.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
