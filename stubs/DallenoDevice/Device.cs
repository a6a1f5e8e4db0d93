/*
 * Stand-in for a Dalleno unit on the network, as far as 011 PelneRix's firmware update talks to it
 * (MsUdpScanner, BlackfinDownloaderLite). It answers the UDP search "DALLENO" on SearchPort with
 * "SPI-<serial>-<model>-<firmware>-<bootloader>" while running its application, or "BF-<serial>" in
 * bootloader mode. In application mode it takes commands on CommandPort (TCP); "SWI;SWI2;" reboots
 * it into bootloader mode. In bootloader mode it takes, on BootloaderPort, the header
 * "PRO,<length>,0;" (answered "OK;") and then 512-byte blocks, each answered "ACK;" and the last
 * one "COMP;"; it writes the image to ReceivedFile and reboots into its application. FailAtBlock n
 * makes it stay silent after block n. Address and ports come from settings.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DallenoDevice
{
    public class DeviceSettings
    {
        public string Address = "127.0.0.1";
        public int CommandPort = 8000, SearchPort = 8001, BootloaderPort = 8002;
        public string SerialNumber = "12345", Model = "4000", FirmwareVersion = "1.0.0", BootloaderVersion = "1.0";
        public string ReceivedFile = "received.ldr";
        public int FailAtBlock = 0;

        public static DeviceSettings FromConfig()
        {
            var s = ConfigurationManager.AppSettings;
            var d = new DeviceSettings();
            d.Address = s["Address"] ?? d.Address;
            d.CommandPort = int.Parse(s["CommandPort"] ?? "8000");
            d.SearchPort = int.Parse(s["SearchPort"] ?? "8001");
            d.BootloaderPort = int.Parse(s["BootloaderPort"] ?? "8002");
            d.SerialNumber = s["SerialNumber"] ?? d.SerialNumber;
            d.Model = s["Model"] ?? d.Model;
            d.FirmwareVersion = s["FirmwareVersion"] ?? d.FirmwareVersion;
            d.BootloaderVersion = s["BootloaderVersion"] ?? d.BootloaderVersion;
            d.ReceivedFile = s["ReceivedFile"] ?? d.ReceivedFile;
            d.FailAtBlock = int.Parse(s["FailAtBlock"] ?? "0");
            return d;
        }
    }

    public class Device : IDisposable
    {
        readonly DeviceSettings m_Settings;
        UdpClient m_Search;
        TcpListener m_Command, m_Bootloader;
        volatile bool m_Stopped;
        public volatile bool InBootloader;
        public event Action<string> Logged;

        public Device(DeviceSettings settings)
        {
            m_Settings = settings;
        }

        public void Start()
        {
            IPAddress address = IPAddress.Parse(m_Settings.Address);
            // held alone, so that a scanner on this machine can't take the search port too
            m_Search = new UdpClient(AddressFamily.InterNetwork) { ExclusiveAddressUse = true };
            m_Search.Client.Bind(new IPEndPoint(address, m_Settings.SearchPort));
            m_Command = new TcpListener(address, m_Settings.CommandPort);
            m_Bootloader = new TcpListener(address, m_Settings.BootloaderPort);
            foreach (TcpListener listener in new[] { m_Command, m_Bootloader })
            {
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Start();
            }
            Run(SearchLoop);
            Run(() => AcceptLoop(m_Command, ServeCommands));
            Run(() => AcceptLoop(m_Bootloader, ServeBootloader));
            Log("listening on " + m_Settings.Address + ": search " + m_Settings.SearchPort + "/udp, commands " + m_Settings.CommandPort + ", bootloader " + m_Settings.BootloaderPort);
        }

        void Run(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }

        void Log(string text)
        {
            Logged?.Invoke(text);
        }

        void SearchLoop()
        {
            while (!m_Stopped)
            {
                try
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = m_Search.Receive(ref from);
                    if (Encoding.ASCII.GetString(data) != "DALLENO")
                        continue;
                    string reply = InBootloader ? "BF-" + m_Settings.SerialNumber
                        : string.Join("-", "SPI", m_Settings.SerialNumber, m_Settings.Model, m_Settings.FirmwareVersion, m_Settings.BootloaderVersion);
                    byte[] bytes = Encoding.ASCII.GetBytes(reply);
                    m_Search.Send(bytes, bytes.Length, from);
                }
                catch
                {
                }
            }
        }

        void AcceptLoop(TcpListener listener, Action<Socket> serve)
        {
            while (!m_Stopped)
            {
                try
                {
                    Socket socket = listener.AcceptSocket();
                    Run(() => { try { serve(socket); } catch (Exception e) { Log(e.Message); } finally { socket.Close(); } });
                }
                catch
                {
                }
            }
        }

        void ServeCommands(Socket socket)
        {
            if (InBootloader)
                return;
            string commands = "";
            byte[] buf = new byte[256];
            int n;
            while ((n = socket.Receive(buf)) > 0)
            {
                commands += Encoding.ASCII.GetString(buf, 0, n);
                if (commands.Contains("SWI2;"))
                {
                    Log("switching to the bootloader");
                    InBootloader = true;
                    return;
                }
            }
        }

        void ServeBootloader(Socket socket)
        {
            if (!InBootloader)
                return;
            string header = "";
            while (!header.EndsWith(";"))
            {
                byte[] one = new byte[1];
                if (socket.Receive(one) == 0)
                    return;
                header += (char)one[0];
            }
            string[] parts = header.TrimEnd(';').Split(',');
            int length = parts.Length > 1 ? int.Parse(parts[1]) : 0;
            Log("header " + header);
            socket.Send(Encoding.ASCII.GetBytes("OK;"));
            var image = new MemoryStream();
            byte[] block = new byte[512];
            for (int blockNo = 1; image.Length < length; blockNo++)
            {
                int got = 0;
                while (got < block.Length)
                {
                    int n = socket.Receive(block, got, block.Length - got, SocketFlags.None);
                    if (n == 0)
                        return;
                    got += n;
                }
                if (blockNo == m_Settings.FailAtBlock)
                {
                    Log("not acknowledging block " + blockNo);
                    while (socket.Receive(block) > 0)
                    {
                    }
                    return;
                }
                image.Write(block, 0, (int)Math.Min(block.Length, length - image.Length));
                socket.Send(Encoding.ASCII.GetBytes(image.Length < length ? "ACK;" : "COMP;"));
            }
            File.WriteAllBytes(m_Settings.ReceivedFile, image.ToArray());
            Log("programmed " + image.Length + " bytes into " + m_Settings.ReceivedFile);
            Thread.Sleep(500);
            InBootloader = false;
        }

        public void Dispose()
        {
            m_Stopped = true;
            m_Search?.Close();
            m_Command?.Stop();
            m_Bootloader?.Stop();
        }
    }

    internal static class Program
    {
        private static int Main(string[] args)
        {
            using (var device = new Device(DeviceSettings.FromConfig()))
            {
                device.Logged += Console.WriteLine;
                device.Start();
                Console.WriteLine("Press Enter to stop.");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
