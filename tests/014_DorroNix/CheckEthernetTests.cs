using System.IO;
using DorroNix;
using MTOWebServer;
using Xunit;

namespace Tests
{
    // Job 2: clsCheckEthernet finds the instrument at the configured address (127.0.0.1) and
    // times the replies of its web server (the stand-in in stubs/MTOWebServer).
    public class CheckEthernetTests
    {
        private static clsConfig cfgLoopback(int iPort)
        {
            clsConfig cfg = new clsConfig();
            cfg.m_strTCPAddr = "127.0.0.1";
            cfg.m_iPort = iPort;
            return cfg;
        }

        [Fact]
        public void SetupFindsTheInstrumentAndTimesItsReplies()
        {
            clsMTOWebServer srv = new clsMTOWebServer();
            srv.m_iDelayMs = 5;     // an instrument's web server takes a few ms
            // The port the server listens on is returned and handed to the config, so the test
            // never relies on a fixed port.
            int iPort = srv.iStart(0);
            try
            {
                clsConfig cfg = cfgLoopback(iPort);
                clsHWIO io = new clsHWIO();
                clsCheckEthernet ce = new clsCheckEthernet(cfg);

                Assert.Equal(eError.ERR_NONE, ce.eSetup_enet(eMTOModel.MODEL_MTO_300, eMTOModel.MODEL_MTO_NONE, cfg, io));
                Assert.Equal("127.0.0.1", ce.ActiveIPAddress);
                Assert.Equal("127.0.0.1", io.TCPAddr);
                Assert.Equal(iPort, io.Port);

                // More than one request reaching the server shows several messages were timed, and
                // their average has to stay within m_uiMaxEnetRespTime.
                ce.vTime_enet_msgs(cfg.m_uiMaxEnetRespTime);
                Assert.True(ce.AvgTimePerMsg <= cfg.m_uiMaxEnetRespTime);
                Assert.True(srv.m_iRequests > 1);
            }
            finally
            {
                srv.vStop();
            }
        }

        [Fact]
        public void SlowRepliesAreRetriedAndReportedAsSlow()
        {
            clsMTOWebServer srv = new clsMTOWebServer();
            srv.m_iDelayMs = 60;
            int iPort = srv.iStart(0);
            try
            {
                clsCheckEthernet ce = new clsCheckEthernet(cfgLoopback(iPort));
                // Setup is skipped here, so the active address is set directly before timing.
                ce.ActiveIPAddress = "127.0.0.1";
                // With a 30 ms limit and a 60 ms server delay, the average per message cannot drop
                // below 60.
                ce.vTime_enet_msgs(30);
                Assert.True(ce.AvgTimePerMsg >= 60);
            }
            finally
            {
                srv.vStop();
            }
        }
    }
}
