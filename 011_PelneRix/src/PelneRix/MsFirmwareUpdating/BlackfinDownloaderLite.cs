/*
 * Drives a firmware upload to the unit over TCP. Connect opens one of two sockets, chosen by
 * deviceInfo.IsBFmode. When the unit runs its application, it opens a command socket on m_IPport,
 * which moves to port 8002 when a probe send fails. When the unit is in bootloader mode, it opens
 * a socket on port 8002. SwitchToBootloader sends the switch command on the command socket and
 * closes everything. Once the unit is found again, the caller reconnects in bootloader mode and
 * calls DownloadSelectedApplication, which sends a header and streams 512-byte blocks, each
 * answered by the unit, until a reply contains "COMP;". Status and progress go out both as
 * property change notifications and through two events, and socket failures are logged to the
 * console and closed rather than thrown.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;

namespace PelneRix.MsFirmwareUpdating
{
    /// <summary>
    /// Holds one unit's connection state; each Connect replaces exactly one of the two sockets, and
    /// every later call assumes the socket it uses was set up by that Connect.
    /// </summary>
    public class BlackfinDownloaderLite : INotifyPropertyChanged
    {
        /// <summary>
        /// Read on every Connect, so replacing it, as FirmwareLoader does once the unit reappears
        /// in bootloader mode, points the next connection at the address the unit reported then.
        /// </summary>
        public DallenoDeviceInfo deviceInfo;

        public Socket rtsSocket;
        public Socket tcpSocket;

        /// <summary>
        /// Size of every data block sent while programming and the send buffer size of both
        /// sockets; the read loop takes a block shorter than this as the end of the file.
        /// </summary>
        private const int APP_BUF_SZ = 512;
        /// <summary>
        /// Port of the bootloader connection, and also the command port used after the probe on
        /// m_IPport fails.
        /// </summary>
        private const int m_IPportAlt = 8002;

        /// <summary>
        /// Besides UpdateStatus, SendCommandPacket writes the unit's raw replies here directly, so
        /// bound views can show text that never reaches StatusMessageUpdater.
        /// </summary>
        public string StatusData
        {
            get { return m_StatusData; }
            set //set to update the status textbox.
            {
                m_StatusData = value;
                OnPropertyChanged("StatusData");
            }
        }

        /// <summary>
        /// Holds a byte count, not a percentage. SendCommandPacket sets it to the header bytes sent
        /// on OK, and each block adds its bytes sent, capped at the file length.
        /// </summary>
        public int m_ProgressBarData;
        public int ProgressBarData
        {
            get { return m_ProgressBarData; }
            set
            {
                m_ProgressBarData = value;
                OnPropertyChanged("ProgressBarData");
            }
        }

        /// <summary>
        /// Raised on whatever thread runs the download, so listeners must marshal to the UI
        /// themselves.
        /// </summary>
        public event EventHandler<string> StatusMessageUpdater;
        public event EventHandler<int> ProgressValueUpdater;
        public event PropertyChangedEventHandler PropertyChanged;

        private string LoaderRevList = "";
        /// <summary>
        /// Starts at 8000 and is overwritten with m_IPportAlt after a failed probe, so every later
        /// command connection from this instance goes straight to 8002.
        /// </summary>
        private int m_IPport = 8000;        
        private string m_AppPath = "";
        private string m_StatusData = "";

        /// <summary>
        /// Set once a bootloader connection is made; it only changes the wording of status
        /// messages, and only when ldrFlag is true.
        /// </summary>
        private bool bNewLoader;

        private const string OK = "OK";
        private const string ERROR = "ERROR";

        public BlackfinDownloaderLite(DallenoDeviceInfo PmmDeviceInfo)
        {
            this.deviceInfo = PmmDeviceInfo;
        }

        /// <summary>
        /// Reports no failure itself; callers check rtsSocket.Connected or tcpSocket.Connected
        /// afterwards to learn whether the connection came up.
        /// </summary>
        public void Connect()
        {
            if (!deviceInfo.IsBFmode)
            {
                SetupRtsConnection();
            }
            else
            {
                SetupIPconnection();
                bNewLoader = true;
            }
        }

        /// <summary>
        /// Tests each socket for null first, so it may run before the first Connect; the TCP state
        /// is always reported, the command socket only when one was open.
        /// </summary>
        public void Disconnect()
        {
            if (tcpSocket != null && tcpSocket.Connected)
            {
                ShutdownIpSocket();
                UpdateStatus("TCP/IP Socket disconnected.");
            }
            else
            {
                UpdateStatus("TCP/IP Socket not connected.");
            }

            if (rtsSocket != null && rtsSocket.Connected)
            {
                ShutdownRtsSocket();
                UpdateStatus("RTS disconnected.");
            }
        }

        /// <summary>
        /// The Connected check matters because Socket.Shutdown throws on a socket that is not
        /// connected.
        /// </summary>
        private void ShutdownIpSocket()
        {
            if (tcpSocket.Connected)
            {
                tcpSocket.Shutdown(SocketShutdown.Both);
                tcpSocket.Close();
            }
        }

        /// <summary>
        /// Needs an open command socket from Connect. Afterwards both sockets are closed, and the
        /// unit has to be found again on the network before a bootloader connection can be made.
        /// </summary>
        public void SwitchToBootloader()
        {
            if (deviceInfo.IpAddress == null || deviceInfo.StringIpAddress.Contains("Find Timeout"))
            {
                UpdateStatus("Ensure the device contains a valid IP address and try again.");
                return;
            }

            // Both commands go out in one send, each terminated by ';'.
            String cmd = "SWI;SWI2;";
            byte[] cmdBuf = Encoding.ASCII.GetBytes(cmd);
            //Send Switch to BF mode.
            SendRtsCmd(cmdBuf);
            //breaking connection takes a sec.
            Thread.Sleep(1000);

            // The unit drops the connection to reboot, so the old sockets are closed here rather
            // than reused.
            CloseSockets();
        }

        /// <summary>
        /// Sends nothing when the socket is not connected; a failed send closes the command socket
        /// and the caller is not told.
        /// </summary>
        private void SendRtsCmd(byte[] cmd)
        {
            if (rtsSocket.Connected)
            {
                try
                {
                    rtsSocket.Send(cmd, cmd.Length, SocketFlags.None);
                }
                catch
                {
                    ShutdownRtsSocket();
                }
            }
        }

        private void CloseSockets()
        {
            if (rtsSocket != null && rtsSocket.Connected)
            {
                ShutdownRtsSocket();                
            }

            if (tcpSocket != null && tcpSocket.Connected)
            {
                ShutdownIpSocket();
            }
        }

        /// <summary>
        /// Connects to m_IPport and then sends a probe. If the probe send throws, the command
        /// socket is closed and a second connection is made on m_IPportAlt. A failed connect on
        /// either port is logged and closes the socket, leaving rtsSocket unconnected, which
        /// FirmwareLoader checks.
        /// </summary>
        private void SetupRtsConnection()
        {
            IPAddress dallenoIp = deviceInfo.IpAddress;
            
            rtsSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            var serverAddress = new IPEndPoint(dallenoIp, m_IPport);
            rtsSocket.ReceiveBufferSize = 6000;
            rtsSocket.SendBufferSize = APP_BUF_SZ;

            try
            {
                rtsSocket.Connect(serverAddress);
            }
            catch (Exception e)
            {
                Log("BlackfinDownloaderLite:SetupRtsConnection(): Error occurred while setting up RTS connection.", e);
                rtsSocket.Close();
                return;
            }

            if (IfSocketForciblyClosed())
            {
                m_IPport = m_IPportAlt;

                // A new Socket is required because the one closed by the probe failure cannot be
                // connected again.
                rtsSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                serverAddress = new IPEndPoint(dallenoIp, m_IPport);
                rtsSocket.ReceiveBufferSize = 6000;
                rtsSocket.SendBufferSize = APP_BUF_SZ;
                try
                {
                    rtsSocket.Connect(serverAddress);
                }
                catch (Exception e)
                {
                    Log("BlackfinDownloaderLite:SetupRtsConnection(): Error occurred while setting up RTS connection (part 2).", e);
                    rtsSocket.Close();
                    return;
                }
            }
            UpdateStatus("RTS connected.");
        }

        /// <summary>
        /// Always uses m_IPportAlt, whatever m_IPport holds. A failed connect is logged and closes
        /// the socket, so ConnectToBFDevice decides success from tcpSocket.Connected.
        /// </summary>
        private void SetupIPconnection()
        {
            //codes for after reboot..Connecting to the IP port
            IPAddress dallenoIp = deviceInfo.IpAddress;
            tcpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            var serverAddress = new IPEndPoint(dallenoIp, m_IPportAlt);
            tcpSocket.ReceiveBufferSize = APP_BUF_SZ;
            tcpSocket.SendBufferSize = APP_BUF_SZ;
            try
            {
                tcpSocket.Connect(serverAddress);
            }
            catch (Exception e)
            {
                Log("BlackfinDownloaderLite:SetupIPconnection(): Error occurred while setting up TCP connection.", e);
                tcpSocket.Close();
            }

        }

        /// <summary>
        /// Sends "QLR:" and stores the 10-byte receive buffer decoded whole, so a shorter reply
        /// keeps trailing NUL characters. On any failure the TCP socket is closed and LoaderRevList
        /// keeps its previous value.
        /// </summary>
        private void QueryLoaderRev()
        {
            byte[] recBuf = new byte[10]; //Receive buffer
            String cmd = "QLR:";
            byte[] cmdBuf = Encoding.ASCII.GetBytes(cmd); //Command buffer

            //send query loader rev command
            String QLRPayload;
            try
            {
                tcpSocket.Send(cmdBuf, cmdBuf.Length, SocketFlags.None);
            }
            catch (Exception e)
            {
                Log(string.Format("BlackfinDownloaderLite:QueryLoaderRev(): Error occurred while querying loader revision cmd. Cmd = {0}. Shutting down and closing TCP socket.", cmd), e);
                tcpSocket.Shutdown(SocketShutdown.Both);
                tcpSocket.Close();
                return;
            }

            //receive load rev response.
            try
            {
                tcpSocket.Receive(recBuf, recBuf.Length, SocketFlags.None);
                QLRPayload = Encoding.ASCII.GetString(recBuf);
            }
            catch (SocketException e)
            {
                var msg = e.Message;
                UpdateStatus("Received timeout on QLR cmd.");
                Log("BlackfinDownloaderLite:QueryLoaderRev(): SocketException occurred while receiving response from loader revision query. Shutting down and closing TCP socket.", e);
                tcpSocket.Shutdown(SocketShutdown.Both);
                tcpSocket.Close();
                return;
            }
            catch (Exception e)
            {
                Log("BlackfinDownloaderLite:QueryLoaderRev(): Error occurred while receiving response from loader revision query. Shutting down and closing TCP socket.", e);
                tcpSocket.Shutdown(SocketShutdown.Both);
                tcpSocket.Close();
                return;
            }              
            LoaderRevList = QLRPayload;
        }

        /// <summary>
        /// Returns true whenever the probe send throws, whatever the exception, and closes
        /// rtsSocket in that case; returns false without sending when the socket is not connected.
        /// </summary>
        private bool IfSocketForciblyClosed()
        {
            bool detectForciblyClose = false;
            String cmd = "QT;";
            byte[] cmdBuf = Encoding.ASCII.GetBytes(cmd);

            if (rtsSocket.Connected) 
            {
                try
                {
                    //send tripping comman, should be fake.
                    rtsSocket.Send(cmdBuf, cmdBuf.Length, SocketFlags.None);
                }
                catch (Exception e)
                {
                    bool forcibly = e.Message.Contains("forcibly closed");
                    Log(string.Format("BlackfinDownloaderLite:IfSocketForciblyClosed(): Error occurred while checking if socket forcibly closed. Cmd = {0}. Shutting down and closing RTS socket.", cmd), e);
                    detectForciblyClose = true;
                    ShutdownRtsSocket();
                }
            }
            return detectForciblyClose;
        }

        /// <summary>
        /// Unlike ShutdownIpSocket it does not test Connected, so SendRtsCmd, CloseSockets and
        /// Disconnect test it before calling.
        /// </summary>
        private void ShutdownRtsSocket()
        {
            rtsSocket.Shutdown(SocketShutdown.Both);
            rtsSocket.Close();
        }

        /// <summary>
        /// Path overload. It remembers the path in m_AppPath, which DoExecuteDownload also uses to
        /// reopen an unreadable stream, and does nothing when tcpSocket is not connected.
        /// </summary>
        public void DownloadSelectedApplication(String AppPath)
        {
            if (AppPath.Length == 0)
            {
                UpdateStatus("No Selected App to download");
                return;
            }
            this.m_AppPath = AppPath;
            if (tcpSocket.Connected)
            {
                ExecuteDownload(false);
            }
        }

        /// <summary>
        /// ldrFlag is a boxed bool: false selects the "PRO," programming header, true the "LDR,"
        /// header.
        /// </summary>
        private void ExecuteDownload(Object ldrFlag)
        {
            int file_count = 0; // used to be based on the type of file. seems could only be one.

            var cmdId = (bool)ldrFlag == false ? "PRO," : "LDR,";
            if (file_count != 0)
            {
                UpdateStatus("ERROR- File have only One App");
                return;
            }

            FileInfo appFileInfo = new FileInfo(this.m_AppPath);
            Stream file = ConvertFileToStream();
            DoExecuteDownload(file, appFileInfo.Length, ldrFlag, file_count, cmdId);
        }

        /// <summary>
        /// Copies the whole file into memory; the returned MemoryStream is left at its end, and
        /// DoExecuteDownload rewinds it with Position = 0.
        /// </summary>
        private Stream ConvertFileToStream()
        {
            System.IO.FileStream filestream = System.IO.File.OpenRead(m_AppPath);
            MemoryStream data = new MemoryStream();
            filestream.CopyTo(data);
            filestream.Close();
            var binaryData = data.ToArray();
            data.Read(binaryData, 0, binaryData.Length);
            return data;
        }

        /// <summary>
        /// Stream overload used by FirmwareLoader. It always programs with "PRO,", needs tcpSocket
        /// from an earlier bootloader-mode Connect, and returns true only when DoExecuteDownload
        /// finishes.
        /// </summary>
        public bool DownloadSelectedApplication(Stream file, long fileLength)
        {
            if (fileLength == 0)
            {
                UpdateStatus("No Selected App to download");
                return false;
            }
            if (tcpSocket.Connected)
            {

                var ldrFlag = false; // used to be based on the type of file. seems could only be one.
                var cmdId = (bool)ldrFlag == false ? "PRO," : "LDR,";

                return DoExecuteDownload(file, fileLength, ldrFlag, 0, cmdId);
            }

            UpdateStatus("Failed sending selected firmware file to device. Check the connection and try again.");
            return false;
        }

        /// <summary>
        /// Sends the header and waits up to 30 s for OK or ERROR while the unit erases flash. It
        /// then loops: read a block, send it, read a 10-byte reply, advance progress, until the
        /// file ends or a reply contains "COMP;". Every failure closes the TCP socket and returns
        /// false.
        /// </summary>
        private bool DoExecuteDownload(Stream file, Int64 fileLength, Object ldrFlag, int AppsFlag, string cmdId)
        {
            try
            {
                // This method closes the stream at its end, so a stream from an earlier run is
                // replaced by a fresh one from m_AppPath. If m_AppPath is empty, as when only the
                // Stream overload was used, OpenRead throws and the catch reports the failure.
                if (file.CanRead == false)
                {
                    file.Close();
                    file = File.OpenRead(m_AppPath);
                }

                bool canRead = file.CanRead;

                if (canRead == false)
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                UpdateStatus("Failed reading file. Ensure the correct file was selected and try again.");
                Log("BlackfinDownloaderLite:DoExecuteDownload(): Failed opening file stream. File = " + m_AppPath, e);
                return false;
            }

            // Rewinds because ConvertFileToStream leaves the memory stream at its end and a reused
            // stream may sit anywhere.
            file.Position = 0;
            BinaryReader br = new BinaryReader(file);

            Int64 Length = fileLength;

            // Uses the passed fileLength, not the stream's length; for a 1100-byte file with
            // ldrFlag false this is "PRO,1100,0;", 11 bytes.
            byte[] cmdBuf = Encoding.ASCII.GetBytes(cmdId + Length.ToString() + "," + "0" + ";"); //Command buffer
          
            // Convert.ToInt32 throws OverflowException for a length above Int32.MaxValue, and this
            // lies outside any try block, so the exception reaches the caller.
            Int32 total = System.Convert.ToInt32(Length);

            UpdateStatus("Erasing Flash...");
            // On failure SendCommandPacket has already closed the socket and put the reason in
            // StatusData.
            if (SendCommandPacket(cmdBuf) == -1)
            {
                return false;
            }

            byte[] recBuf = new byte[10]; //Receive buffer
            int sent = 0;
            bool done = false;
            int count = 0;
            int length = 0;
            int i = 0;
            byte[] buf = new byte[512];
            
            if ((bool)ldrFlag == true && bNewLoader == true)
                UpdateStatus("Downloading loader...");
            else if ((bool)ldrFlag == true)
                UpdateStatus("Programming loader...");
            else
                UpdateStatus("Programming application...");

			bool bFinalResponse = false;
			
			// Ends either at the end of the file or early when the unit sends "COMP;" before the
			// last block.
			while (done == false && bFinalResponse == false)
			{
				// Read a block from the HEX file
				length = br.Read(buf, 0, APP_BUF_SZ);
				// count is the running byte total. A 1100-byte file reads 512, 512 and then 76,
				// and stops on the third pass; a 1024-byte file stops on the second pass because
				// count equals Length.
				count += length;

				// Keep track of the number of packets sent
				i += count / APP_BUF_SZ;

				if (length < APP_BUF_SZ || count == Length)
				{
					done = true;
				}

				try
				{
					sent = tcpSocket.Send(buf, buf.Length, SocketFlags.None);
				}
				catch (Exception e)
				{
					UpdateStatus("Failed loading the firmware update into the unit. Check the connection with the unit and the file and try again.");
					Log(string.Format("BlackfinDownloaderLite:DoExecuteDownload(): Exception sending data buffer number {0}. Shutting down and closing TCP socket.", i), e);
					tcpSocket.Shutdown(SocketShutdown.Both);
					tcpSocket.Close();
					return false;
				}

				// Wait for response
				try
				{
					// Each block waits for its reply before the next is read. The 30 s
					// ReceiveTimeout set in SendCommandPacket is still in force, so a silent unit
					// ends in the SocketException branch.
					tcpSocket.Receive(recBuf, recBuf.Length, SocketFlags.None);
					string response = Encoding.ASCII.GetString(recBuf);
					// Worked example for a 1100-byte file: OK sets 11, then 523, 1035, and 1547
					// capped to 1100, which UpdateProgress turns into 100%.
					int progress = ProgressBarData + sent;
					ProgressBarData = progress > total ? total : progress;
					UpdateProgress(ProgressBarData, total);
					if (response.Contains("COMP;"))
					{
						bFinalResponse = true;
						ProgressBarData = total;
						UpdateProgress(ProgressBarData, total);
					}

				}
				catch (SocketException e)
				{
					var msg = e.Message;
					UpdateStatus("Lost connection to the unit. Check the unit's connection and try again.");
					Log(string.Format("BlackfinDownloaderLite:DoExecuteDownload(): SocketException: Received timeout on data packet number {0}. Shutting down and closing TCP socket.", i), e);
					tcpSocket.Shutdown(SocketShutdown.Both);
					tcpSocket.Close();
					return false;
				}
				catch (Exception e)
				{
					UpdateStatus("Failed updating the unit's firmware. Try again.");
					Log("BlackfinDownloaderLite:DoExecuteDownload(): Exception receiving data response number " + Convert.ToString(i) + ". Shutting down and closing TCP socket.", e);
					tcpSocket.Shutdown(SocketShutdown.Both);
					tcpSocket.Close();
					return false;
				}
			}

			// Reports completion before waiting for COMP; the wait below can still fail the run.
			UpdateStatus("Download Complete...");
            file.Close();

            // Changing from 'if' to 'while' in case received COMPLETE earlier
            if ((bool)ldrFlag == false && bFinalResponse == false)
            {
                // Runs only for programming when the loop ended at the end of the file. It reads
                // 10-byte replies until one contains "COMP;", and each read is bounded by the 30 s
                // timeout.
                while (bFinalResponse == false)
                {
                    try
                    {
                        if (this.tcpSocket.Receive(recBuf, recBuf.Length, SocketFlags.None) == 0)
                        {
                            UpdateStatus("Lost connection to the unit. Check the unit's connection and try again.");
                            Log("BlackfinDownloaderLite:DoExecuteDownload(): Connection closed before Program Complete response. Closing TCP socket.");
                            tcpSocket.Close();
                            return false;
                        }
                        string response = System.Text.Encoding.ASCII.GetString(recBuf);
                        if (response.Contains("COMP;"))
                        {
                            bFinalResponse = true;
                        }
                    }
                    catch (SocketException e)
                    {
                        var msg = e.Message;
                        UpdateStatus("Received timeout on Program Complete response.");
                        Log("BlackfinDownloaderLite:DoExecuteDownload(): SocketException: Received timeout on Program Complete response. Shutting down and closing TCP socket.", e);
                        tcpSocket.Shutdown(SocketShutdown.Both);
                        tcpSocket.Close();
                        return false;
                    }
                    catch (Exception e)
                    {
                        Log("BlackfinDownloaderLite:DoExecuteDownload(): Exception receiving Program Complete response. Shutting down and closing TCP socket.", e);
                        tcpSocket.Shutdown(SocketShutdown.Both);
                        tcpSocket.Close();
                        return false;
                    }
                }
            }

			if ((bool)ldrFlag == true && bNewLoader == true)
                UpdateStatus("Download Complete");
            else
                UpdateStatus("Programming Complete");

            //breaking connection takes a sec.
            Thread.Sleep(1000);
			// The unit reboots after programming, so the session ends here; talking to the unit
			// again needs a new Connect.
			CloseSockets();

            if ((bool)ldrFlag == true && bNewLoader == true)
                UpdateStatus("Programming Loader and Waiting for Reboot.......");
            else
                UpdateStatus("Waiting for Reboot.......");

		    // The unit is not contacted again before the "Reboot finished" message; only this
		    // one-second wait separates it from the message above.
		    Thread.Sleep(1000);
			UpdateStatus("Reboot finished...");
            

			return true;
        }


        /// <summary>
        /// Returns -1 after closing the socket when the send fails, the reply times out or the
        /// reply contains "ERROR". Returns 0 otherwise, including for a reply with neither OK nor
        /// ERROR and for a SocketException that is not a timeout. The 30 s ReceiveTimeout stays set
        /// on the socket for all later receives.
        /// </summary>
        private int SendCommandPacket(byte[] cmd)
        {
            int sent = 0;

            try
            {
                sent = tcpSocket.Send(cmd, cmd.Length, SocketFlags.None);
            }
            catch (Exception e)
            {
                Log("BlackfinDownloaderLite:SendCommandPacket(): Failed sending command packet. Shutting down and closing TCP socket.", e);
                tcpSocket.Shutdown(SocketShutdown.Both);
                tcpSocket.Close();
                return -1;
            }

            byte[] recBuf = new byte[200]; //Receive buffer
            var timeout = 30000; // in milliseconds
            tcpSocket.ReceiveTimeout = timeout;

            // Wait for response
            SocketError errorCode = System.Net.Sockets.SocketError.Fault;
            try
            {
                var bytesReceived = this.tcpSocket.Receive(recBuf, 0, recBuf.Length, SocketFlags.None, out errorCode);
                // The 200-byte buffer is decoded whole, so the status text can carry trailing NUL
                // characters after a short reply.
                string response = StatusData = Encoding.ASCII.GetString(recBuf);

                // This Receive overload with an out SocketError reports socket errors through
                // errorCode instead of throwing, so a timeout is caught here rather than in the
                // catch branch.
                if (errorCode == System.Net.Sockets.SocketError.TimedOut)
                {
                    StatusData = "Received timeout on command packet: " + errorCode.ToString();
                    tcpSocket.Shutdown(SocketShutdown.Both);
                    tcpSocket.Close();
                    return -1;
                }
                else if (response.Contains(OK))
                {
                    // Progress starts at the header's byte count, for example 11 for
                    // "PRO,1100,0;".
                    ProgressBarData = sent;
                }

                // Checked even after OK, so a reply containing both words still fails.
                if (response.Contains(ERROR))
                {
                    StatusData = response;
                    tcpSocket.Shutdown(SocketShutdown.Both);
                    tcpSocket.Close();
                    return -1;
                }

            }
            catch (SocketException e)
            {
                if (errorCode == System.Net.Sockets.SocketError.TimedOut)
                {
                    StatusData = string.Format("Received timeout on command packet: {0}", e.ErrorCode);
                    Log("BlackfinDownloaderLite:SendCommandPacket(): Received timeout on command packet. Shutting down and closing TCP socket.", e);
                    tcpSocket.Shutdown(SocketShutdown.Both);
                    tcpSocket.Close();
                    return -1;
                }
                else
                {
                    Log("BlackfinDownloaderLite:SendCommandPacket(): Error occurred while sending command packet.", e);
                }
            }
            catch (Exception e)
            {
                Log("BlackfinDownloaderLite:SendCommandPacket(): Failed sending command packet. Shutting down and closing TCP socket.", e);
                tcpSocket.Shutdown(SocketShutdown.Both);
                tcpSocket.Close();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Sets StatusData for bindings and raises StatusMessageUpdater, so both routes show the
        /// same text.
        /// </summary>
        public void UpdateStatus(string Status)
        {
            StatusData = Status;
            StatusMessageUpdater?.Invoke(this, Status);
        }

        /// <summary>
        /// Turns a byte count into a percentage: 1035 of 1100 gives 94.09, which becomes 94.
        /// Convert.ToInt32 rounds halves to even, so 12.5 gives 12. A maxProgress of 0 makes the
        /// quotient infinite or NaN, which Convert.ToInt32 rejects with OverflowException.
        /// </summary>
        public void UpdateProgress(int currentProgress, int maxProgress)
        {
            double progress = (double)currentProgress / (double)maxProgress * 100;
            ProgressValueUpdater?.Invoke(this, Convert.ToInt32(progress));
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Writes only to the console; no log file is kept.
        /// </summary>
        private void Log(string message)
        {
            System.Console.WriteLine(message);
        }

        private void Log(string message, Exception ex)
        {
            Log(message + "  " + ex.Message);
        }
    }

}
