/*
 * Stand-in for the IPSC controller of the MWA switch box, the serial device that AldeVan.IPSC
 * drives (014 clsMWA finds it by trying every name from SerialPort.GetPortNames()). It opens a
 * pseudo-terminal, links its slave under a serial port name that Mono lists (/dev/ttyUSBn), and
 * answers each command that IPSC writes (no terminator; a pause ends it) with one line ending in
 * "\n": MUX_STATE, TURN_ON_MTO/TTR/FRAX/MLR10, TURN_OFF_ALL, SENSE_INTLOCK, BEACON_ON/OFF,
 * INT_CTRL, IPSC_VER, GET_SETTINGS, SET_SETTINGS <name,sn,date,v>; anything else gets COMMAND_ERR.
 * Linux only (libc pseudo-terminals); creating the link in /dev needs root.
 * A pseudo-terminal has no modem lines: Mono 6.8's SerialPort.Open sets DTR and RTS through
 * MonoPosixHelper's set_signal, whose TIOCMGET the kernel refuses on it (ENOTTY since Linux 5.13),
 * so the port never opens. The stand-in maps that one call to a no-op: in its own process by
 * vMap_modem_lines, and for a client in another process through the Mono config file that
 * strWrite_mono_config writes (start the client with MONO_CONFIG=<that file>).
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace IPSCDevice
{
    public class clsIPSCDevice
    {
        public string m_strMuxState = "NONE";
        public bool m_bInterlockOk = true;
        public bool m_bBeaconOn;
        public bool m_bInternal = true;
        public string m_strVersion = "1.4,B";
        public string m_strSettings = "MWA300A,MWA00012345,01/01/2024,0";
        public TextWriter m_twLog;

        private readonly string m_strLink;
        private int m_iMaster = -1;
        private int m_iSlave = -1;
        private volatile bool m_bStop;
        private Thread m_thRun;

        public clsIPSCDevice(string strLink)
        {
            m_strLink = strLink;
        }

        /// <summary>
        /// Opens the pseudo-terminal, links it as m_strLink and starts answering.
        /// </summary>
        public void vStart()
        {
            vMap_modem_lines();
            m_iMaster = posix_openpt(O_RDWR | O_NOCTTY);
            if (m_iMaster < 0 || grantpt(m_iMaster) != 0 || unlockpt(m_iMaster) != 0)
            {
                throw new IOException("no pseudo-terminal");
            }
            string strSlave = Marshal.PtrToStringAnsi(ptsname(m_iMaster));
            // Keep the slave open so the master never sees a hang-up between IPSC's exchanges, and
            // raw, so nothing is echoed back.
            m_iSlave = open(strSlave, O_RDWR | O_NOCTTY);
            byte[] baTermios = new byte[256];
            tcgetattr(m_iSlave, baTermios);
            cfmakeraw(baTermios);
            tcsetattr(m_iSlave, 0, baTermios);
            unlink(m_strLink);
            if (symlink(strSlave, m_strLink) != 0)
            {
                throw new IOException("cannot link " + m_strLink + " to " + strSlave);
            }
            m_bStop = false;
            m_thRun = new Thread(vRun) { IsBackground = true };
            m_thRun.Start();
        }

        public void vStop()
        {
            m_bStop = true;
            if (m_thRun != null)
            {
                m_thRun.Join();
            }
            unlink(m_strLink);
            close(m_iSlave);
            close(m_iMaster);
        }

        private void vRun()
        {
            byte[] baBuf = new byte[256];
            StringBuilder sbCmd = new StringBuilder();
            pollfd[] pfd = new pollfd[] { new pollfd { fd = m_iMaster, events = POLLIN } };

            while (!m_bStop)
            {
                pfd[0].revents = 0;
                if (poll(pfd, 1, 50) > 0 && (pfd[0].revents & POLLIN) != 0)
                {
                    int iLen = (int)read(m_iMaster, baBuf, (IntPtr)baBuf.Length);
                    if (iLen > 0)
                    {
                        sbCmd.Append(Encoding.ASCII.GetString(baBuf, 0, iLen));
                    }
                }
                else if (sbCmd.Length > 0)
                {
                    // A 50 ms pause ends the command.
                    string strCmd = sbCmd.ToString().Trim();
                    sbCmd.Length = 0;
                    string strReply = strAnswer(strCmd);
                    if (m_twLog != null)
                    {
                        m_twLog.WriteLine(strCmd + " -> " + strReply);
                    }
                    byte[] baReply = Encoding.ASCII.GetBytes(strReply + "\n");
                    write(m_iMaster, baReply, (IntPtr)baReply.Length);
                }
            }
        }

        /// <summary>
        /// Carries out one command and returns the reply line.
        /// </summary>
        public string strAnswer(string strCmd)
        {
            string strArg = "";
            int iSp = strCmd.IndexOf(' ');
            if (iSp > 0)
            {
                strArg = strCmd.Substring(iSp + 1);
                strCmd = strCmd.Substring(0, iSp);
            }
            switch (strCmd)
            {
                case "MUX_STATE":
                    return m_strMuxState;
                case "TURN_ON_MTO":
                case "TURN_ON_TTR":
                case "TURN_ON_FRAX":
                case "TURN_ON_MLR10":
                    m_strMuxState = strCmd.Substring("TURN_ON_".Length);
                    return "COMMAND_OK";
                case "TURN_OFF_ALL":
                    m_strMuxState = "NONE";
                    return "COMMAND_OK";
                case "BEACON_ON":
                case "BEACON_OFF":
                    m_bBeaconOn = (strCmd == "BEACON_ON");
                    return "COMMAND_OK";
                case "SENSE_INTLOCK":
                    return m_bInterlockOk ? "I_LOCK_OK" : "I_LOCK_MISSING";
                case "INT_CTRL":
                    return m_bInternal ? "1" : "0";
                case "IPSC_VER":
                    return m_strVersion;
                case "GET_SETTINGS":
                    return m_strSettings;
                case "SET_SETTINGS":
                    // name,serial number,calibration date,voltage code
                    if (strArg.Split(',').Length != 4)
                    {
                        return "COMMAND_ERR";
                    }
                    m_strSettings = strArg;
                    return "COMMAND_OK";
                default:
                    return "COMMAND_ERR";
            }
        }

        /// <summary>
        /// Maps MonoPosixHelper's set_signal to a call that succeeds, in this process; it must run
        /// before this process first opens a serial port.
        /// </summary>
        public static void vMap_modem_lines()
        {
            // Mono takes the first entry whose library matches, so the whole-library entry goes
            // in last (in front) and the function entry behind it.
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libc.so.6", "getpid");
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", null, "libMonoPosixHelper.so", null);
        }

        /// <summary>
        /// Writes a copy of Mono's config with the same mapping, for a client in another process.
        /// </summary>
        public static string strWrite_mono_config(string strFile)
        {
            string strCfg = File.ReadAllText("/etc/mono/config");
            // Entries are put in front as they are read, so the whole-library entry comes last.
            strCfg = strCfg.Replace("</configuration>",
                "<dllmap dll=\"MonoPosixHelper\" target=\"libMonoPosixHelper.so\">" +
                "<dllentry dll=\"libc.so.6\" name=\"set_signal\" target=\"getpid\"/></dllmap>\n" +
                "<dllmap dll=\"MonoPosixHelper\" target=\"libMonoPosixHelper.so\"/>\n</configuration>");
            File.WriteAllText(strFile, strCfg);
            return strFile;
        }

        private const int O_RDWR = 2;
        private const int O_NOCTTY = 0x100;
        private const short POLLIN = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct pollfd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("__Internal")] private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);
        [DllImport("libc")] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int actions, byte[] termios);
        [DllImport("libc")] private static extern int poll([In, Out] pollfd[] fds, uint nfds, int timeout);
        [DllImport("libc")] private static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] private static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] private static extern int symlink(string target, string linkpath);
        [DllImport("libc")] private static extern int unlink(string path);
    }
}
