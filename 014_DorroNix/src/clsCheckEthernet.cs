/*
 * Finds which address an instrument answers on over Ethernet and measures how fast it replies. The
 * address search pings candidates in a fixed order through ePing, which maps each ping status to
 * SUCCESS, TIMED_OUT or NO_NET_LINK. Callers keep searching after TIMED_OUT and stop after
 * NO_NET_LINK. The response-time test opens a fresh TCP connection per message, sends a request,
 * drains the reply and averages the elapsed milliseconds. All methods share the socket, the active
 * address, the abort flag and the config object, and they report progress and log text only
 * through the three events.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Text;

namespace DorroNix
{
    /// <summary>
    /// Every event is raised with a null sender, so handlers must rely on the event arguments
    /// alone.
    /// </summary>
    public class clsCheckEthernet
    {
        /// <summary>
        /// Encoded once per round in vTest_ethernet and sent right after each fresh connect.
        /// </summary>
        private const string c_strMsg = "GET /client.shtml%0D%0A HTTP/1.1"; // HTTP Request Message
        /// <summary>
        /// Used twice: it bounds how long vTest_ethernet keeps sending messages, and it is the
        /// socket receive timeout, so a silent device makes Receive throw after about one second.
        /// </summary>
        private const UInt32 c_uiTestTime = 1000; // in ms
        /// <summary>
        /// Maximum number of full test runs vTime_enet_msgs makes before it accepts a slow average.
        /// </summary>
        private const Int32 c_iMaxTime = 3;

        /// <summary>
        /// Holds UInt32.MaxValue after a run in which no message produced a usable non-zero time,
        /// so any limit comparison treats that run as too slow.
        /// </summary>
        private UInt32 m_uiAvgTimePerMsg;
        /// <summary>
        /// Only one connection exists at a time; bConnect closes the previous socket before it
        /// replaces this one.
        /// </summary>
        private Socket m_sSock;
        private clsConfig m_clsCfg;     // Config file class
        /// <summary>
        /// Set from outside through Abort and polled between pings and messages; some search loops
        /// clear it again when they stop because of it.
        /// </summary>
        private bool m_bAbort;          // True to abort network operation

        /// <summary>
        /// Only replies whose status is something other than TimedOut are stored here, so after a
        /// run of timeouts it still holds an older reply.
        /// </summary>
        public PingReply m_pngReply;    // Reply from most recent ping operation

        /// <summary>
        /// Subscribers are optional; each raise below checks for null first, so with no handler
        /// attached the search runs silently.
        /// </summary>
        public event DorroNixConnHandler OnDorroNixConn;
        public event DorroNixDoEventsHandler OnDorroNixDoEvents;
        public event DorroNixStsHandler OnDorroNixSts;

        // Raise the connection event to update the LabVIEW momitor program
        private void vRaise_connection_event(string strIPAddr)
        {
            // The shared progress counter only advances while a connection handler is attached.
            if (OnDorroNixConn != null)
            {
                // Cycles the counter through 1..4: a value of 4 becomes 5 here and is reset to 1,
                // so the monitor always receives 1, 2, 3 or 4.
                if (++clsLibMain.s_iProgressCnt > 4)
                {
                    clsLibMain.s_iProgressCnt = 1;
                }

                DorroNixConnEventArgs e;

                e = new DorroNixConnEventArgs(strIPAddr, clsLibMain.s_iProgressCnt);
                // Sends the address being tried together with the step count, so the monitor can
                // show progress during long searches.
                OnDorroNixConn(null, e);
            }
        }

        // Raise the ethernet event to run under the GUI program if requested
        // or send the data to a log file if the GUI is not running
        private void vRaise_Enet_event(bool bDoEVents, string strLog)
        {
            // The flag picks exactly one event: the do-events event, which ignores strLog, or the
            // status event, which carries the log text.
            if (bDoEVents)
            {
                if (OnDorroNixDoEvents != null)
                {
                    DorroNixDoEventsEventArgs e;

                    e = new DorroNixDoEventsEventArgs();
                    OnDorroNixDoEvents(null, e);
                }
            }
            else
            {
                // With no status handler attached, log text is dropped without notice.
                if (OnDorroNixSts != null)
                {
                    DorroNixStsEventArgs e;

                    e = new DorroNixStsEventArgs(strLog);
                    OnDorroNixSts(null, e);
                }
            }
        }

        /// <summary>
        /// Return the average time in ms per message
        /// </summary>
        public UInt32 AvgTimePerMsg { get { return m_uiAvgTimePerMsg; } }
        
        /// <summary>
        /// To abort the network operation
        /// </summary>
        public bool Abort { get { return m_bAbort; } set { m_bAbort = value; } }

        /// <summary>
        /// Set/get the active IP address
        /// </summary>
        private string m_strIPAddr = "";
        /// <summary>
        /// The same field is the target of bConnect and is overwritten by eCheck_enet_resp_time and
        /// eSetup_enet.
        /// </summary>
        public string ActiveIPAddress { get { return m_strIPAddr; } set { m_strIPAddr = value; } }

        /// <summary>
        /// Class initializer
        /// </summary>
        public clsCheckEthernet(clsConfig clsCfg)
        {
            // The config supplies the TCP port for bConnect and the response-time limit for
            // eCheck_enet_resp_time.
            m_clsCfg = clsCfg;
        }

        /// <summary>
        /// Delegates for the events. Event handlers are defined in the GUI.
        /// </summary>
        public delegate void DorroNixConnHandler(object Hardware, DorroNixConnEventArgs DorroNixConn);
        /// <summary>
        /// All three delegates share the sender-plus-args shape used by the raise helpers above.
        /// </summary>
        public delegate void DorroNixDoEventsHandler(object Hardware, DorroNixDoEventsEventArgs DorroNixDoEvents);
        public delegate void DorroNixStsHandler(object Hardware, DorroNixStsEventArgs DorroNixSts);

        /// <summary>
        /// Ping result codes
        /// </summary>
        public enum PingErrors : int
        {
            SUCCESS = 0,
            /// <summary>
            /// Produced for TimedOut and DestinationHostUnreachable; search code reads it as "no
            /// device here yet, try the next address".
            /// </summary>
            TIMED_OUT = 1,
            /// <summary>
            /// Produced for every other ping status and for exceptions in ePing; search loops stop
            /// as soon as they see it.
            /// </summary>
            NO_NET_LINK = 2,
        }

        /// <summary>
        /// Run an Ehternet test to check communications
        /// </summary>
        public void vTest_ethernet()
        {
            byte[] baMsg;
            UInt32 uiTickSum = 0;
            UInt32 uiTickCnt = 0;
            UInt32 uiTicks;
            Int32 iCntTest;
            DateTime dtConnAttempt = DateTime.Now;
            DateTime dtRecvRsp;
            DateTime TicsStart = DateTime.Now;

            // Cleared before the loop so callers never see the result of the previous run while
            // this one is in progress.
            m_uiAvgTimePerMsg = 0;
            for (iCntTest = 0; ; iCntTest++)
            {
                // Abort is checked only at the top of each round, so a message already in flight
                // finishes or times out first.
                if (m_bAbort) break;
                baMsg = Encoding.UTF8.GetBytes(c_strMsg);
                try
                {
                    dtConnAttempt = DateTime.Now;
                    // Each message gets its own connection; a connect failure, send failure or
                    // receive timeout throws and lands in the catch below.
                    bConnect();
                    m_sSock.Send(baMsg);
                    vGet_response();
                    dtRecvRsp = DateTime.Now;
                }
                catch
                {
                    // Equal start and end times give zero milliseconds, which the sample filter
                    // below discards.
                    dtRecvRsp = dtConnAttempt; // Failed attempt, not counted as a response time
                }
                // Round 0 always includes connection setup and warm-up, so its time is never
                // averaged.
                if (iCntTest == 0)
                {
                    // Drop first msg time
                }
                else
                {
                    // Elapsed milliseconds from the start of the connect to the end of the full
                    // response. Example: 15,000,000 ticks at 10,000 ticks per ms gives 1500.
                    uiTicks = (UInt32)((dtRecvRsp.Ticks - dtConnAttempt.Ticks) / TimeSpan.TicksPerMillisecond);
                    // Zero is skipped, so failed attempts and sub-millisecond replies both leave
                    // the average unchanged. Example: times 12, 0, 8 give count 2, sum 20 and an
                    // average of 10.
                    if (uiTicks != 0)
                    {
                        uiTickCnt++;
                        uiTickSum += uiTicks;
                    }
                }
                // The run stops after the first round that finishes past c_uiTestTime since the
                // start, so one slow round can push the total past one second.
                if ((((DateTime.Now.Ticks - TicsStart.Ticks) / TimeSpan.TicksPerMillisecond) > c_uiTestTime)) break;
            }
            try
            {
                // Close errors are ignored because the average is already computed and the socket
                // is discarded right after.
                vClose_connection();
            }
            catch
            {
            }
            // Cleared so a later vClose_connection call does not touch the closed socket.
            m_sSock = null;
            // The integer division truncates: a sum of 25 over 2 samples gives 12.
            if (uiTickCnt > 0)
            {
                m_uiAvgTimePerMsg = uiTickSum / uiTickCnt;
            }
            else
            {
                // With no valid samples, the maximum value guarantees the result fails every
                // response-time limit.
                m_uiAvgTimePerMsg = UInt32.MaxValue;
            }
        }

        /// <summary>
        /// Check the IP response time. All eMTO's have a built in web page. When
        /// IP message is received, eMTO will reply with the HTML formatted text
        /// of the web page. This test will return the time for the response. 
        /// </summary>
        public void vTime_enet_msgs(UInt32 uiMaxRespTime)
        {
            Int32 iCntErr;

            // Example with a 50 ms limit: averages of 80, 40 stop after the second run; three
            // averages above 50 leave the last one in m_uiAvgTimePerMsg.
            for (iCntErr = 0; iCntErr < c_iMaxTime && !m_bAbort; iCntErr++)
            {
                vTest_ethernet();
                // A run with no valid samples reports UInt32.MaxValue, so it always counts as too
                // slow and triggers another run.
                if (m_uiAvgTimePerMsg <= uiMaxRespTime)
                {
                    break;
                }
                // Short pause between runs to give the device time before the next burst of
                // connections.
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Connect to the IP address and port for the ethernet
        /// </summary>
        private bool bConnect()
        {
            // Frees any socket left by the previous round before a new one is created.
            vClose_connection();
            m_sSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Without this timeout, a device that stops sending would block Receive and stall the
            // whole one-second test.
            m_sSock.ReceiveTimeout = (int)c_uiTestTime;
            // Uses the shared active address and the config port; an unreachable address throws
            // here.
            m_sSock.Connect(m_strIPAddr, m_clsCfg.m_iPort);
            m_sSock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            // vTest_ethernet ignores this value and relies on exceptions to detect failure.
            return m_sSock.Connected;
        }

        /// <summary>
        /// Close the TCP connection
        /// </summary>
        private void vClose_connection()
        {
            if (m_sSock != null)
            {
                // Shutdown is only attempted on a connected socket; Close is always called.
                if (m_sSock.Connected == true)
                {
                    m_sSock.Shutdown(SocketShutdown.Both);
                }
                m_sSock.Close();
            }
        }

        /// <summary>
        /// Read the server result
        /// </summary>
        private void vGet_response()
        {
            Int32 iBytes;
            byte[] baRxMsg = new byte[1024];
            byte[] baMsg;
            string strResult = "";

            // The first chunk is read separately so that the acknowledgment is sent only if it
            // actually carried data.
            iBytes = m_sSock.Receive(baRxMsg);
            // The device is answered with a bare CRLF after every non-empty chunk it sends.
            if (iBytes != 0)
            {
                // Send Acknowledgement
                baMsg = Encoding.UTF8.GetBytes("\r\n");
                m_sSock.Send(baMsg);
            }
            strResult = Encoding.UTF8.GetString(baRxMsg, 0, iBytes);
            // Reads until Receive returns 0 (peer closed) or a chunk is exactly "EOT"; if the
            // device does neither, the receive timeout throws and the caller treats the whole
            // attempt as failed.
            do
            {
                iBytes = m_sSock.Receive(baRxMsg);
                if (iBytes != 0)
                {
                    strResult += "\r\n" + Encoding.UTF8.GetString(baRxMsg, 0, iBytes);
                    // Send Acknowledgement
                    baMsg = Encoding.UTF8.GetBytes("\r\n");
                    m_sSock.Send(baMsg);
                     // This last part is for Etherlight LED controller (add HEY.... msg.)
                    string strEND = Encoding.UTF8.GetString(baRxMsg, 0, iBytes);
                    // The chunk must equal the marker exactly; a marker that arrives together with
                    // other data does not end the loop.
                    if (strEND == "EOT")
                    {
                        iBytes = 0;
                    }
                    else
                    {
                        strResult = strResult + "\r\n" + Encoding.UTF8.GetString(baRxMsg, 0, iBytes);
                    }
                }
            } while (iBytes != 0);
        }

        /// <summary>
        /// Checks the instrument's average reply time against the config limit, or, when a
        /// simulation number is set, returns the fixed result for that number. A value of 0 runs
        /// the real test at strIPAddr. The too-slow simulation number forces
        /// ERR_ENET_MSGS_TOO_SLOW, and any other simulation number returns ERR_NONE.
        /// </summary>
        public eError eCheck_enet_resp_time(string strIPAddr)
        {
            eError eErr = eError.ERR_NONE;

            // The instrument's reply time against the config's limit; the simulator answers by its number
            if (clsLibMain.s_clsSim.m_iSimulate == 0)
            {
                // Must be set before the test, because bConnect reads the address from this field.
                m_strIPAddr = strIPAddr;
                vTime_enet_msgs(m_clsCfg.m_uiMaxEnetRespTime);
                if (m_uiAvgTimePerMsg > m_clsCfg.m_uiMaxEnetRespTime)
                {
                    eErr = eError.ERR_ENET_MSGS_TOO_SLOW;
                }
            }
            else if (clsLibMain.s_clsSim.m_iSimulate == (int)clsSimulate.eSimulateNumbers.SIM_NUM_ENET_MSGS_TOO_SLOW)
            {
                eErr = eError.ERR_ENET_MSGS_TOO_SLOW;
            }

            return eErr;
        }

        /// <summary>
        /// Ping the new IP address. Since Ping does not work with all IP addresses.
        /// </summary>
        public PingErrors ePing(string strIPAddr)
        {
            PingErrors eErr;
            Ping Png = null;

            // Creates the Ping object inside try so that the finally block always disposes it,
            // including after exceptions.
            try
            {
                Png = new Ping();
                PingOptions PngOpts = new PingOptions();            
                PngOpts.DontFragment = true;
                PingReply Reply;

                string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                byte[] buffer = Encoding.ASCII.GetBytes(data);
                DateTime StartPing = DateTime.Now;

                uint uiTime;
                do
                {
                    // The second argument is a 128 ms timeout for each ping attempt.
                    Reply = Png.Send(strIPAddr, 128);
                    vLog("      ePing: ping addr: " + strIPAddr + ", status: " + Reply.Status.ToString());

                    // The loop only repeats on TimedOut; any other status, good or bad, is final
                    // and ends the retries.
                    if (Reply.Status == IPStatus.Success ||
                        Reply.Status != IPStatus.TimedOut)
                    {
                        m_pngReply = Reply;
                        break;
                    }
                    // Elapsed time is measured before the sleep. If each attempt uses its full 128
                    // ms, this gives roughly four attempts and about 2.5 s in the worst case.
                    uiTime = (uint)((DateTime.Now.Ticks - StartPing.Ticks) / TimeSpan.TicksPerMillisecond);
                    Thread.Sleep(500);
                } while (uiTime < 2000);

                // Maps the last reply's status, so a run that only ever timed out returns
                // TIMED_OUT.
                eErr = eGet_ping_error(Reply.Status);
            }
            catch (Exception e)
            {
                // Exceptions, such as an unparseable or unresolvable host, are reported as
                // NO_NET_LINK, which makes every search loop stop.
                eErr = PingErrors.NO_NET_LINK;
                vLog("bIs_valid_ip_addr Exception: " + e.Message);
            }
            finally
            {
                // The Ping object is disposed on success, failure and exception alike.
                if (Png != null)
                {
                    Png.Dispose();
                }
            }
            return eErr;
        }

        /// <summary>
        /// Ping all the predefined IP addresses and return the first IP address
        /// that the eMTO responds to
        /// </summary>
        public string strPing_all(string strStartIPAddr, string[] straIpAddr)
        {
            PingErrors eErr;
            string strIP = "";
            bool bIEvents = true;
            int iCnt, iIdx;
            int iEvents = 0;

            // Clears any earlier abort so that a stale request does not end this search at once.
            Abort = false;
            try
            {
                // Is the start address in the predefined table, if so, start with that 
                iIdx = 0;
                // Linear lookup of the start address; if it is in the table, the scan below starts
                // at its index.
                for (; iIdx < straIpAddr.Length; iIdx++)
                {
                    if (straIpAddr[iIdx] == strStartIPAddr)
                    {
                        break;
                    }
                }
                // If the start address is not in the predefined table, check that before proceeding
                if (iIdx >= straIpAddr.Length)
                {
                    // When the start address is not in the table, the scan below starts at the
                    // first entry.
                    iIdx = 0;
                    // Check if the start address exists and that it works
                    eErr = ePing(strStartIPAddr);
                    // A start address that answers is returned directly and the table scan is
                    // skipped.
                    if (eErr == PingErrors.SUCCESS)
                    {
                        strIP = strStartIPAddr;
                    }
                    else if (eErr == PingErrors.NO_NET_LINK)
                    {
                        // Reports the failed start address before trying the fixed fallback
                        // address.
                        vRaise_connection_event(strStartIPAddr);
                        vRaise_Enet_event(true, "");
                        // Did not even timeout so device not responding, check topPanel address
                        eErr = ePing("20.50.95.1");
                        if (eErr == PingErrors.SUCCESS)
                        {
                            strIP = "20.50.95.1";
                        }
                        else if (eErr == PingErrors.NO_NET_LINK)
                        {
                            // A second NO_NET_LINK suppresses the table scan entirely, so "" is
                            // returned.
                            bIEvents = false;
                        }
                        else
                        {
                            vRaise_connection_event(strStartIPAddr);
                            vRaise_Enet_event(true, "");
                        }
                    }
                }
                // Reached when the start address is in the table, when it timed out, or when the
                // fallback address timed out.
                if (bIEvents && strIP == "")
                {
                    // Walks the table circularly at most once. Example with 3 entries and a start
                    // index of 2: it pings entries 2, 0, 1 and stops.
                    for (iCnt = 0; iCnt < straIpAddr.Length; iCnt++)
                    {
                        // NO_NET_LINK does not stop this scan; only success, abort or one full
                        // pass ends it.
                        eErr = ePing(straIpAddr[iIdx]);
                        if (eErr == PingErrors.SUCCESS)
                        {
                            strIP = straIpAddr[iIdx];
                            break;
                        }
                        if (Abort)
                        {
                            break;
                        }
                        // Wraps the index back to 0 after the last entry.
                        if (++iIdx == straIpAddr.Length)
                        {
                            iIdx = 0;
                        }
                        if (++iEvents > 4)
                        {
                            iEvents = 0;
                        }
                        // The event names the next address to be pinged, because the index has
                        // already advanced.
                        vRaise_connection_event(straIpAddr[iIdx]);
                        vRaise_Enet_event(true, "");
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception makes the whole search report that no address was found.
                strIP = "";
                vLog("bIs_valid_ip_addr Exception: " + e.Message);
            }

            return strIP;
        }

        /// <summary>
        /// Find eMTO IP address within the private address range
        /// </summary>
        /// <param name="strAddrToSkip">IP address to skip</param>
        public PingErrors peFind_ip_address(out string strFoundAddr, bool bKnownAddrOnly, string strAddrToSkip)
        {
            int iA;
            string strStart;
            string strAddr;

            // Stays NO_NET_LINK only if an exception occurs before the first ping.
            PingErrors eErr = PingErrors.NO_NET_LINK;

            Abort = false;
            strFoundAddr = "";

            try
            {
                // A skipped address is treated as TIMED_OUT, so the cascade moves on to the next
                // address without pinging it.
                if ("169.254.1.1" != strAddrToSkip)
                {
                    eErr = ePing("169.254.1.1");
                }
                else
                {
                    // Every step below follows the same pattern: go to the next fixed address only
                    // while the last result was neither SUCCESS nor NO_NET_LINK and no abort is
                    // pending.
                    eErr = PingErrors.TIMED_OUT;
                }
                // The cascade tries the five fixed link-local addresses in order and then the
                // fallback address; the first success sets strFoundAddr and ends the cascade.
                if (eErr == PingErrors.SUCCESS)
                {
                    strFoundAddr = "169.254.1.1";
                }
                else if (eErr != PingErrors.NO_NET_LINK && !Abort)
                {
                    if ("169.254.1.1" != strAddrToSkip)
                    {
                        vLog("    Ping error: " + eErr + " on IP Addr: " + "169.254.1.1");
                    }
                    vRaise_connection_event("169.254.1.1");
                    vDoEvents();
                    if ("169.254.1.2" != strAddrToSkip)
                    {
                        eErr = ePing("169.254.1.2");
                    }
                    else
                    {
                        eErr = PingErrors.TIMED_OUT;
                    }
                    if (eErr == PingErrors.SUCCESS)
                    {
                        strFoundAddr = "169.254.1.2";
                    }
                    else if (eErr != PingErrors.NO_NET_LINK && !Abort)
                    {
                        if ("169.254.1.2" != strAddrToSkip)
                        {
                            vLog("    Ping error: " + eErr + " on IP Addr: " + "169.254.1.2");
                        }
                        vRaise_connection_event("169.254.1.2");
                        vDoEvents();

                        if ("169.254.1.3" != strAddrToSkip)
                        {
                            eErr = ePing("169.254.1.3");
                        }
                        else
                        {
                            eErr = PingErrors.TIMED_OUT;
                        }
                        if (eErr == PingErrors.SUCCESS)
                        {
                            strFoundAddr = "169.254.1.3";
                        }
                        else if (eErr != PingErrors.NO_NET_LINK && !Abort)
                        {
                            if ("169.254.1.3" != strAddrToSkip)
                            {
                                vLog("    Ping error: " + eErr + " on IP Addr: " + "169.254.1.3");
                            }
                            vRaise_connection_event("169.254.1.3");
                            vDoEvents();

                            if ("169.254.1.4" != strAddrToSkip)
                            {
                                eErr = ePing("169.254.1.4");
                            }
                            else
                            {
                                eErr = PingErrors.TIMED_OUT;
                            }
                            if (eErr == PingErrors.SUCCESS)
                            {
                                strFoundAddr = "169.254.1.4";
                            }
                            else if (eErr != PingErrors.NO_NET_LINK && !Abort)
                            {
                                if ("169.254.1.4" != strAddrToSkip)
                                {
                                    vLog("    Ping error: " + eErr + " on IP Addr: " + "169.254.1.4");
                                }
                                vRaise_connection_event("169.254.1.4");
                                vDoEvents();

                                if ("169.254.1.5" != strAddrToSkip)
                                {
                                    eErr = ePing("169.254.1.5");
                                }
                                else
                                {
                                    eErr = PingErrors.TIMED_OUT;
                                }
                                if (eErr == PingErrors.SUCCESS)
                                {
                                    strFoundAddr = "169.254.1.5";
                                }
                                else if (eErr != PingErrors.NO_NET_LINK && !Abort)
                                {
                                    if ("169.254.1.5" != strAddrToSkip)
                                    {
                                        vLog("    Ping error: " + eErr + " on IP Addr: " + "169.254.1.5");
                                    }
                                    vRaise_connection_event("169.254.1.5");
                                    vDoEvents();

                                    if ("20.50.95.1" != strAddrToSkip)
                                    {
                                        eErr = ePing("20.50.95.1");
                                    }
                                    else
                                    {
                                        eErr = PingErrors.TIMED_OUT;
                                    }
                                    if (eErr == PingErrors.SUCCESS)
                                    {
                                        strFoundAddr = "20.50.95.1";
                                    }
                                    else
                                    {
                                        if ("20.50.95.1" != strAddrToSkip)
                                        {
                                            vLog("    Ping error: " + eErr + " on IP Addr: " + "20.50.95.1");
                                        }
                                        // Any failure of the last fixed address, including
                                        // NO_NET_LINK, is forced to TIMED_OUT so that the full
                                        // range sweep below can still run.
                                        eErr = PingErrors.TIMED_OUT;
                                    }
                                }
                            }
                        }
                    }
                }
                // SUCCESS and NO_NET_LINK return at once; only TIMED_OUT reaches the sweep.
                switch (eErr)
                {
                    case PingErrors.SUCCESS:
                        break;
                    case PingErrors.NO_NET_LINK:
                        break;
                    default:
                        // With bKnownAddrOnly true, the search ends after the fixed addresses and
                        // returns TIMED_OUT.
                        if (!Abort)
                        {
                            if (!bKnownAddrOnly)
                            {
                                vRaise_connection_event("20.50.95.1");
                                vDoEvents();
                                // Builds the first three parts of the sweep address from
                                // clsEthernet constants; the sweep appends the last number in the
                                // loop.
                                strStart = "" + clsEthernet.c_bytIPAddrByte1 + "." + clsEthernet.c_bytIPAddrByte2 + "." + clsEthernet.c_bytIPAddrByte3 + ".";
                                // The bounds come from clsEthernet and are inclusive at both ends.
                                for (iA = clsEthernet.c_bytMinEnetMTO; iA <= clsEthernet.c_bytMaxEnetMTO; iA++)
                                {
                                    Thread.Sleep(50);
                                    vDoEvents();
                                    // An abort seen here is consumed: the flag is cleared, so the
                                    // caller's Abort reads false afterwards.
                                    if (m_bAbort)
                                    {
                                        m_bAbort = false;
                                        break;
                                    }
                                    strAddr = strStart + iA;
                                    // A skipped address is neither pinged nor logged, but a
                                    // progress event is still raised for it.
                                    if (strAddr != strAddrToSkip)
                                    {
                                        eErr = ePing(strAddr);
                                        if (eErr == PingErrors.SUCCESS)
                                        {
                                            strFoundAddr = strAddr;
                                            break;
                                        }
                                        else if (eErr == PingErrors.NO_NET_LINK)
                                        {
                                            // A NO_NET_LINK result ends the sweep and is returned
                                            // to the caller.
                                            break; // Did not even timeout so device not responding
                                        }
                                        vLog("    Ping error: " + eErr + " on IP Addr: " + strAddr);
                                    }
                                    vRaise_connection_event(strAddr);
                                    vDoEvents();
                                    // This check leaves the flag set, unlike the one at the top of
                                    // the loop.
                                    if (Abort)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // On an exception eErr keeps the last ping result, so the caller may see TIMED_OUT
                // together with an empty address.
                strFoundAddr = "";
                vLog("strFind_ip_address() Exception: " + ex.Message);
            }

            // Returns the result of the most recent ping; after a sweep that found nothing this is
            // normally TIMED_OUT.
            return eErr;
        }

        /// <summary>
        /// Return ping error based on the ping status
        /// </summary>
        public PingErrors eGet_ping_error(IPStatus PngSts)
        {
            PingErrors eErr;

            // Three-way mapping that every search relies on to decide between continue and stop.
            if (PngSts == IPStatus.Success)
            {
                eErr = PingErrors.SUCCESS;
            }
            else if (PngSts == IPStatus.TimedOut || PngSts == IPStatus.DestinationHostUnreachable)
            {
                // An unreachable host is grouped with a timeout, so the search keeps scanning
                // instead of giving up.
                eErr = PingErrors.TIMED_OUT;
            }
            else
            {
                // Every other status falls here, including statuses that do not mean the link is
                // down.
                eErr = PingErrors.NO_NET_LINK;
            }
            return eErr;
        }
        /// <summary>
        /// Is the IP address a valid 169.254.1.x address for an eMTO
        /// </summary>
        public bool bIs_valid_ip_addr(string strIPAddr)
        {
            bool bIVal = false;

            try
            {
                IPAddress Req;
                Req = System.Net.IPAddress.Parse(strIPAddr);   // IP address
                byte[] baBytes = Req.GetAddressBytes();

                if (baBytes[0] == 169 &&
                    baBytes[1] == 254 &&
                    baBytes[2] == 1 &&
                    baBytes[3] != 11) // IP address
                {
                    if (baBytes[3] >= 1 && baBytes[3] <= 5) // IP address
                    {
                        bIVal = true;
                    }
                    else if (baBytes[3] >= 1 && baBytes[3] <= 10) // IP address
                    {
                        bIVal = true;
                    }
                    else if (baBytes[3] == 131)
                    {
                        // The last part 131 is the one accepted value outside the 1..10 range.
                        bIVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                bIVal = false;
                vLog("bIs_valid_ip_addr Exception: " + e.Message);
            }
            return bIVal;
        }

        /// <summary>
        /// Return the IP address based on the model type
        /// </summary>
        public string strSel_IPAddr_for_model(eMTOModel eModel)
        {
            string strIPAddr;

            // Each model has one fixed link-local address. Unknown models, including
            // MODEL_MTO_NONE, fall to the default branch.
            switch (eModel)
            {
                case eMTOModel.MODEL_MTO_210:
                    strIPAddr = "169.254.1.1"; // IP address
                    break;
                case eMTOModel.MODEL_MTO_250:
                    strIPAddr = "169.254.1.4"; // IP address
                    break;
                case eMTOModel.MODEL_MTO_300:
                    strIPAddr = "169.254.1.2"; // IP address
                    break;
                case eMTOModel.MODEL_MTO_330:
                    strIPAddr = "169.254.1.3"; // IP address
                    break;
                case eMTOModel.MODEL_MWA:
                    strIPAddr = "169.254.1.5"; // IP address
                    break;
                default:
                    // The default gives the same address as MODEL_MTO_300.
                    strIPAddr = "169.254.1.2"; // IP address
                    break;
            }
            return strIPAddr;
        }

        /// <summary>
        /// Call this to log Ethernet IP info to the log file
        /// </summary>
        private void vLog(string strLogMsg)
        {
            // Log text goes out only as a status event; nothing is written here directly.
            vRaise_Enet_event(false, strLogMsg);
        }

        /// <summary>
        /// Handle events
        /// </summary>
        private void vDoEvents()
        {
            // Gives the GUI a chance to process events during long blocking ping sequences.
            vRaise_Enet_event(true, "");
        }

        // Find the ethernet address based on input parameters
        public eError eGet_ethernet_addr(string strStartAddr, string strStartAddr1, string strInstAddr, out string strFinalAddr)
        {
            eError eErr = eError.ERR_NONE;
            int iA;
            PingErrors ePngErr = PingErrors.NO_NET_LINK;

            // A simulation value of 0 runs the real search; any other value returns a fixed result
            // after a short delay.
            if (clsLibMain.s_clsSim.m_iSimulate == 0)
            {
                // Up to 7 rounds. Each round tries the config address, then the command-file model
                // address, then the instrument address, stopping at the first that answers.
                strFinalAddr = "";
                // See if there is an IP address listed in the config file
                // Check if the start address exists and that it works
                for (iA = 0; iA < 7; iA++)
                {
                    // Empty candidates are not pinged, and the success checks below require them
                    // to be non-empty.
                    if (strStartAddr != "" )
                    {
                      ePngErr = ePing(strStartAddr);
                    }
                    // A success here skips the other two candidates for this round.
                    if (strStartAddr != "" && ePngErr == PingErrors.SUCCESS)
                    {
                        strFinalAddr = strStartAddr;
                    }
                    else
                    {
                        vRaise_connection_event(strStartAddr);
                        if (strStartAddr != "") vLog("Ping error: " + ePngErr + " on IP Addr: " + strStartAddr);
                        vDoEvents();
                        // An abort between candidates skips the rest of the round; the check after
                        // the candidates then ends the loop.
                        if (!m_bAbort)
                        {
                            if (strStartAddr1 != "")
                            {
                                ePngErr = ePing(strStartAddr1);
                            }
                            if (strStartAddr1 != "" && ePngErr == PingErrors.SUCCESS)
                            {
                                strFinalAddr = strStartAddr1;
                            }
                            else
                            {
                                if (strStartAddr1 != "") vLog("Ping error: " + ePngErr + " on IP Addr: " + strStartAddr1);
                                vRaise_connection_event(strStartAddr1);
                                vDoEvents();
                                if (!m_bAbort)
                                {
                                    // The instrument address is the last candidate and is only set
                                    // when the instrument model differs from the command-file
                                    // model.
                                    if (strInstAddr != "")
                                    {
                                        ePngErr = ePing(strInstAddr);
                                        if (ePngErr != PingErrors.SUCCESS)
                                        {
                                            if (strInstAddr != "") vLog("Ping error: " + ePngErr + " on IP Addr: " + strInstAddr);
                                            vRaise_connection_event(strInstAddr);
                                            vDoEvents();
                                        }
                                        else
                                        {
                                            strFinalAddr = strInstAddr;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // If found, stop searching
                    if (m_bAbort || ePngErr == PingErrors.SUCCESS)
                    {
                        break;
                    }
                    // After a timeout the next round comes one second later; after any other
                    // failure the wait is three seconds, with a progress event each second.
                    if (ePngErr == PingErrors.TIMED_OUT)
                    {
                        Thread.Sleep(1000); // Wait a second, Etherlight LED controller (changed wating)
                    }
                    else
                    {
                        for (int i = 0; i < 3; i++) // Shorter wait for Etherlight LED controller
                        {
                            vRaise_connection_event("");
                            Thread.Sleep(1000); // Wait a second
                        }
                    }
                    // Only in standalone dry-out, on the third round, does a search of the fixed
                    // addresses run, skipping the instrument address; the fourth to seventh rounds
                    // still run if it fails.
                    if (clsLibMain.s_bStandaloneDryOut == true && ePngErr != PingErrors.SUCCESS && iA == 2)
                    {
                        // Try to find eMTO at random IP address as long as it is in the private range and not the model  address
                        if (m_bAbort) break;
                        vLog("Checking all IP addresses.");
                        // bKnownAddrOnly is true, so this search never sweeps the full range.
                        ePngErr = peFind_ip_address(out strFinalAddr, true, strInstAddr);
                        if (ePngErr == PingErrors.SUCCESS)
                        {
                            break;
                        }
                    }
                }
                // Outside standalone dry-out, failing all 7 rounds leads to the full search
                // including the range sweep; in dry-out the failure is returned as is.
                if (m_bAbort == false)
                {
                    if (ePngErr != PingErrors.SUCCESS)
                    {
                        if (clsLibMain.s_bStandaloneDryOut == false)
                        {
                            // Try to find eMTO at random IP address as long as it is in the private range
                            vLog("Checking all IP addresses.");
                            if (!m_bAbort)
                            {
                                // The instrument address is skipped because the rounds above have
                                // already pinged it repeatedly.
                                ePngErr = peFind_ip_address(out strFinalAddr, false, strInstAddr);
                            }
                        }
                    }
                }
                if (ePngErr == PingErrors.SUCCESS)
                {
                    vLog("Final TCP address: " + strFinalAddr);
                }
                else
                {
                    // Any final ping result other than SUCCESS, including TIMED_OUT, is reported
                    // as no link.
                    eErr = eError.ERR_ETHERNET_NO_LINK;
                }
            }
            else
            {
                // Short delay so that simulated runs still take some time before returning.
                Thread.Sleep(100);
                // A simulation value of 101 reports no link with an empty address; any other
                // non-zero value gets the first fixed address.
                if (clsLibMain.s_clsSim.m_iSimulate == 101)
                {
                    eErr = eError.ERR_ETHERNET_NO_LINK;
                    strFinalAddr = "";
                }
                else
                {
                    strFinalAddr = "169.254.1.1"; // IP address
                }
            }
            // An abort overrides every result, including a found address, although strFinalAddr
            // keeps whatever was found.
            if (m_bAbort)
            {
                vLog("eGet_ethernet_addr: got abort.");
                eErr = eError.ERR_ETHERNET_NO_LINK;
            }
            return eErr;
        }

        // Find the ethernet address based on input parameters
        public eError eGet_top_panel_addr(string strStartAddr, out string strFinalAddr)
        {
            eError eErr = eError.ERR_NONE;
            PingErrors ePngErr;

            if (clsLibMain.s_clsSim.m_iSimulate == 0)
            {
                strFinalAddr = "";
                // One ping of the given address, with no retry rounds, unlike eGet_ethernet_addr.
                ePngErr = ePing(strStartAddr);
                // Only a timeout leads to the full search, which sweeps the whole range with no
                // address skipped.
                if (ePngErr == PingErrors.TIMED_OUT)
                {
                    vRaise_connection_event(strStartAddr);
                    vRaise_Enet_event(true, "");
                    if (!m_bAbort)
                    {
                        ePngErr = peFind_ip_address(out strFinalAddr, false, "");
                    }
                }
                else
                {
                    // Reaching this branch means SUCCESS; with NO_NET_LINK the address stays
                    // empty.
                    if (ePngErr != PingErrors.NO_NET_LINK)
                    {
                        strFinalAddr = strStartAddr;
                    }
                }
                // The start-address ping or the full search decides the result; anything but
                // SUCCESS means no link.
                if (ePngErr != PingErrors.SUCCESS)
                {
                    eErr = eError.ERR_ETHERNET_NO_LINK;
                }
                else
                {
                    vLog("Final TCP address: " + strFinalAddr);
                }
            }
            else
            {
                // The simulation branch mirrors eGet_ethernet_addr: 101 reports no link, and any
                // other non-zero value gets the first fixed address.
                Thread.Sleep(100);
                if (clsLibMain.s_clsSim.m_iSimulate == 101)
                {
                    eErr = eError.ERR_ETHERNET_NO_LINK;
                    strFinalAddr = "";
                }
                else
                {
                    strFinalAddr = "169.254.1.1"; // IP address
                }
            }
            // An abort at any point turns the result into no link.
            if (m_bAbort)
            {
                eErr = eError.ERR_ETHERNET_NO_LINK;
            }
            return eErr;
        }

        /// <summary>
        /// Find eMTO IP address within the private address range
        /// </summary>
        public string strFind_top_panel_ip_address()
        {
            int iA;
            int iEvents = 0;
            string strStart;
            string strAddr;
            string strFoundAddr = "";

            PingErrors eErr;

            // Clears any earlier abort so the sweep starts fresh.
            Abort = false;

            try
            {
                #region 169.254.1.x
                // Builds the sweep address from the same clsEthernet constants as
                // peFind_ip_address, but over the top-panel range.
                strStart = "" + clsEthernet.c_bytIPAddrByte1 + "." + clsEthernet.c_bytIPAddrByte2 + "." + clsEthernet.c_bytIPAddrByte3 + ".";
                // The inclusive range comes from the top-panel bounds in clsEthernet.
                for (iA = clsEthernet.c_bytMinEnetTopPanel; iA <= clsEthernet.c_bytMaxEnetTopPanel; iA++)
                {
                    Thread.Sleep(50);
                    vDoEvents();
                    // As in the main sweep, an abort seen here is consumed by clearing the flag.
                    if (m_bAbort)
                    {
                        m_bAbort = false;
                        break;
                    }
                    strAddr = strStart + iA;
                    eErr = ePing(strAddr);
                    if (eErr == PingErrors.SUCCESS)
                    {
                        strFoundAddr = strAddr;
                        break;
                    }
                    else if (eErr == PingErrors.NO_NET_LINK)
                    {
                        // A NO_NET_LINK result ends the sweep and "" is returned.
                        break; // Did not even timeout so device not responding
                    }
                    if (++iEvents > 4)
                    {
                        iEvents = 0;
                    }
                    vRaise_connection_event(strAddr);
                    vRaise_Enet_event(true, "");
                    if (Abort)
                    {
                        break;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception makes the sweep report that no address was found.
                strFoundAddr = "";
                vLog("bIs_valid_ip_addr Exception: " + ex.Message);
            }

            return strFoundAddr;
        }


        /// <summary>
        /// Setup final ethernet address with model and config file addresses
        /// </summary>
        public eError eSetup_enet(eMTOModel eCmdFileModel, eMTOModel eInstrModel, clsConfig clsCfg, clsHWIO clsIO)
        {
            string strAddr;
            string strInstAddr;
            string strAddrToUse;
            eMTOModel eEnetModel;
            eError eErr = eError.ERR_NONE;

            if (eInstrModel != eMTOModel.MODEL_MTO_NONE)
            {
                // With matching models, the instrument address would repeat the model address, so
                // it is left empty.
                if (eInstrModel != eCmdFileModel)
                {
                    eEnetModel = eCmdFileModel;
                    strAddrToUse = strSel_IPAddr_for_model(eEnetModel);
                    strInstAddr = strSel_IPAddr_for_model(eInstrModel);
                }
                else
                {
                    eEnetModel = eInstrModel;
                    strAddrToUse = strSel_IPAddr_for_model(eEnetModel);
                    strInstAddr = "";
                }
            }
            else
            {
                eEnetModel = eCmdFileModel;
                strAddrToUse = strSel_IPAddr_for_model(eEnetModel);
                strInstAddr = "";
            }
            // In standalone dry-out the model address is blanked, so eGet_ethernet_addr only pings
            // the config and instrument addresses, plus its dry-out search.
            if (clsLibMain.s_bStandaloneDryOut)
            {
                strAddrToUse = "";
            }

            vLog("TCP command file model address: " + strAddrToUse);
            vLog("TCP config file address: " + clsCfg.m_strTCPAddr);
            vLog("TCP instrument address: " + strInstAddr);

            // MODEL_MWA is never written to the I/O object; it is stored as MODEL_MTO_330, while
            // the address search still uses the MWA address.
            if (eEnetModel == eMTOModel.MODEL_MWA)
            {
                clsIO.MTOModel = eMTOModel.MODEL_MTO_330; //*** Does not exist for this model
            }
            else
            {
                clsIO.MTOModel = eEnetModel;
            }
            // The config address is always the first candidate; the model and instrument addresses
            // follow.
            eErr = eGet_ethernet_addr(clsCfg.m_strTCPAddr, strAddrToUse, strInstAddr, out strAddr);

            // The result is written to the I/O object and ActiveIPAddress whether or not the
            // search succeeded, so after a failure these may hold an empty string.
            clsIO.TCPAddr = strAddr;
            clsIO.TCPAddrENet = strAddr;
            clsIO.Port = clsCfg.m_iPort;
            vLog("TCP final address: " + strAddr);
            this.ActiveIPAddress = strAddr;
            if (eErr == eError.ERR_NONE)
            {
                // Update config file addresss only when there is no instrument
                if (eInstrModel == eMTOModel.MODEL_MTO_NONE)
                {
                    // Only a successful search with no instrument updates the config address, so a
                    // known instrument never rewrites the stored address.
                    clsCfg.m_strTCPAddr = clsIO.TCPAddr;
                }
            }
            return eErr;
        }
    }
}
