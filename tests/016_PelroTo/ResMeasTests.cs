using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DorroNix;
using PelroTo;
using Xunit;

namespace Tests
{
    // The ResMeas test form (frmExtTest) from PelroTo's start on DorroNix's simulator.
    public class ResMeasTests : ResMeasForm
    {
        private XmlDocument docData()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(m_strDir, "Data.xml"));
            return doc;
        }

        private static double dValue(XmlNode nodeData, string strPath)
        {
            return double.Parse(nodeData.SelectSingleNode(strPath).InnerText, System.Globalization.CultureInfo.InvariantCulture);
        }

        // Job 1: a tap-changer test on two taps: Next moves on to the second phase, which is read on each tap,
        // saved and the tap changed; Exit then writes the results and signals the host.
        [Fact]
        public void TapsAreMeasuredSavedAndWrittenWithDataReady()
        {
            vWrite_cmd("H,1,2|1,2N", "H1-H2,H2-H3", "X1-X0");
            vStart();

            vClick("btnContinue");
            vWait(() => Get<int>("m_iTestPartH") == 2, 10, "second phase");
            vPress_test(eLanguageID.START);
            vPress_test(eLanguageID.SAVE_RESULTS);
            vPress_test(eLanguageID.CHANGE_TAP);
            vPress_test(eLanguageID.SAVE_RESULTS);
            // Job 6: the live graph holds each tap's reading of the phase (B) in its points, in the units shown
            float[] faGraph = Get<float[]>("m_faResistancePhaseB");
            Assert.True(Get<GraphCtrl.GraphCtrl>("graphCtrl1").Visible);
            // the first phase is still to test; Exit closes with what was saved
            vWait(() => Get<Button>("btnTest").Text == strText(eLanguageID.TEST) && !Program.m_bXfrmrCharged, 60, "next phase");
            vClick("btnCancelTest");
            vWait_exit();

            Assert.Equal(0, m_iExit);
            Assert.Equal("1", strFile("DataReady.txt").Trim());
            XmlNodeList nlData = docData().SelectNodes("/MTOData/Data");
            Assert.Equal(2, nlData.Count);
            Assert.Equal("1", nlData[0].SelectSingleNode("Tap").InnerText);
            Assert.Equal("2", nlData[1].SelectSingleNode("Tap").InnerText);
            // R = V / I of each tap's winding as the simulator's taps differ
            for (int i = 0; i < 2; i++)
            {
                double dR = dValue(nlData[i], "Resistance/TRh[Connection='H2-H3']/Value");
                double dV = dValue(nlData[i], "Voltage/Vh[Connection='H2-H3']/Value");
                double dI = dValue(nlData[i], "Current/Ih[Connection='H2-H3']/Value");
                Assert.Equal(dV / dI, dR, 4);
                Assert.Equal("", nlData[i].SelectSingleNode("Resistance/TRh[Connection='H1-H2']/Value").InnerText);
                Assert.Equal(dR * 1000, faGraph[i], 3);     // mOhm, as shown
            }
            Assert.NotEqual(dValue(nlData[0], "Resistance/TRh[Connection='H2-H3']/Value"), dValue(nlData[1], "Resistance/TRh[Connection='H2-H3']/Value"));
        }

        private static string strNode(XmlDocument doc, string strPath) => doc.SelectSingleNode(strPath).InnerText;

        // Abort while the winding charges: it is discharged, nothing is read, and the results the user then
        // declines to save are neither written nor signalled
        [Fact]
        public void CancelWhileChargingDischargesAndSavesNothing()
        {
            vWrite_cmd("", "H1-H2", "X1-X0");
            vStart();

            vPress_test(eLanguageID.START);
            vWait(() => Program.m_bXfrmrCharged, 30, "charging");
            vClick("btnCancelTest");
            vWait(() => !Program.m_bXfrmrCharged && Get<Button>("btnCancelTest").Text == strText(eLanguageID.EXIT), 60, "discharged");
            Assert.Equal("", Get<TextBox>("txtRh").Text);

            vClick("btnCancelTest");
            Assert.Contains(strText(eLanguageID.WANT_TO_SAVE_RESULTS), strAnswer(typeof(MMessageBox.MMsgBox), "btn2"));
            vWait_exit();

            Assert.False(File.Exists(Path.Combine(m_strDir, "DataReady.txt")));
            Assert.False(File.Exists(Path.Combine(m_strDir, "Data.xml")));
        }

        // Job 2: a break during the tap change from 1 to 2 is shown and recorded against tap 2; once detection
        // is turned off through its warning dialog, the form no longer watches the change from 2 to 3
        [Fact]
        public void BreakBeforeMakeIsDetectedUntilDisabled()
        {
            vWrite_cmd("H,1,2,3|1,2N,3", "H1-H2", "X1-X0");
            vStart();

            vPress_test(eLanguageID.START);
            vPress_test(eLanguageID.SAVE_RESULTS);
            vWait(() => Get<Button>("btnTest").Text == strText(eLanguageID.CHANGE_TAP), 60, "tap change");
            // the simulator's soft break (a right click on the phase B key)
            vRaise("lblPhaseBKey_MouseClick", new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
            vWait(() => Get<Label>("lblStatus").Text == strText(eLanguageID.DETECT_SHORT_BREAK), 20, "break shown");
            vPress_test(eLanguageID.CHANGE_TAP);
            vPress_test(eLanguageID.SAVE_RESULTS);

            vClick("btnDisableBB4M");
            strAnswer(typeof(frmDisableBB4MWarn), "btnOK");
            vWait(() => Get<bool>("m_bDisableBB4M"), 10, "disabled");
            Assert.False(Get<Button>("btnMakeBreak").Enabled);
            vWait(() => Get<Button>("btnTest").Text == strText(eLanguageID.CHANGE_TAP), 60, "tap change");
            string strMonitor = Get<Label>("lblStatus").Text;
            vRaise("lblPhaseBKey_MouseClick", new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
            System.Threading.Thread.Sleep(3000);
            Assert.Equal(strMonitor, Get<Label>("lblStatus").Text);
            Assert.True(Get<Button>("btnTest").Enabled);
            vPress_test(eLanguageID.CHANGE_TAP);
            vPress_test(eLanguageID.SAVE_RESULTS);
            vPress_test(eLanguageID.FINISH);
            vWait_exit();

            XmlNodeList nlBB4M = docData().SelectNodes("/MTOData/Data/Breakb4Make/H1");
            Assert.Equal("20", nlBB4M[0].InnerText);
            Assert.Equal("F20", nlBB4M[1].InnerText);
        }

        // Job 3: each setting changed on the form is kept in MTOConfig.xml and handed back in Command.xml
        [Fact]
        public void SettingsAreSavedToConfigAndCommandFile()
        {
            vWrite_cmd("", "H1-H2", "X1-X0");
            vStart();

            vClick("btnCurrent");
            vPick("5.00");
            vClick("btnStability");
            vPick("99.95");
            vClick("btnStableTime");
            vType("4");
            vClick("btnMakeBreak");
            vPick("50");
            vRaise("pbxAutoDataRecord_Click", EventArgs.Empty);
            vRaise("pbxAutoPgmClose_Click", EventArgs.Empty);
            vWait(() => Get<eSettingChange>("m_eSettingChg") == eSettingChange.None, 10, "saved");

            XmlDocument docCfg = new XmlDocument();
            docCfg.Load(Path.Combine(m_strDir, "MTOConfig.xml"));
            Assert.Equal("5.00", strNode(docCfg, "//CurrentLevel"));
            Assert.Equal("99.95", strNode(docCfg, "//ResStabLevel"));
            Assert.Equal("4", strNode(docCfg, "//ResTimLim"));
            Assert.Equal("50", strNode(docCfg, "//BkB4MkTransSens"));
            Assert.Equal("True", strNode(docCfg, "//AutoDataRec"));
            Assert.Equal("True", strNode(docCfg, "//AutoPgmClose"));
            XmlDocument docCmd = new XmlDocument();
            docCmd.Load(Path.Combine(m_strDir, "Command.xml"));
            Assert.Equal("5", strNode(docCmd, "//Settings/MaxCurrent"));
            Assert.Equal("99.95", strNode(docCmd, "//Settings/ResStabLevel"));
            Assert.Equal("4", strNode(docCmd, "//Settings/ResTimLim"));
            Assert.Equal("True", strNode(docCmd, "//Settings/AutoDataRec"));
            Assert.Equal("True", strNode(docCmd, "//Settings/AutoPgmClose"));
            Assert.Equal(strNode(docCmd, "//SeqNum"), strFile("CommandReady.txt").Trim());
        }

        // a stability level outside 99.5-100 % in the command file is reported and replaced by 99.5 %
        [Fact]
        public void SettingOutOfRangeIsReportedAndReplaced()
        {
            vWrite_cmd("", "H1-H2", "X1-X0");
            File.WriteAllText(Path.Combine(m_strDir, "Command.xml"), strFile("Command.xml").Replace("<ResStabLevel>99.9<", "<ResStabLevel>98<"));
            vStart(false);

            string strMsg = strAnswer(typeof(MMessageBox.MMsgBox), "btn1", 60);
            Assert.Contains(strText(eLanguageID.PCT_STABILITY), strMsg);
            vWait(() => (m_frm = (frmExtTest)frmOpen(typeof(frmExtTest))) != null && Get<bool>("m_bIdle"), 60, "idle");
            Assert.StartsWith("99.5 ", Get<Button>("btnStability").Text);
            XmlDocument docCfg = new XmlDocument();
            docCfg.Load(Path.Combine(m_strDir, "MTOConfig.xml"));
            Assert.Equal("99.5", strNode(docCfg, "//ResStabLevel"));
        }

        // Job 4: the MTO 250 shows where the leads go before the first phase: H1-H2 with X1-X0 in series
        // through a jumper
        [Fact]
        public void LeadConnectionsAreShownBeforeThePhase()
        {
            vWrite_cmd("", "H1-H2,H2-H3,H3-H1", "X1-X0,X2-X0,X3-X0", "", "250");
            vStart(false);

            string strLeads = strAnswer(typeof(frmLeadConnections), "btnOK", 60);
            Assert.Contains("V1+ " + strText(eLanguageID.GETS_ATTACHED_TO) + " H1", strLeads);
            Assert.Contains("V2- " + strText(eLanguageID.GETS_ATTACHED_TO) + " X0", strLeads);
            Assert.Contains(strText(eLanguageID.JUMPER) + " H2 " + strText(eLanguageID.TO) + " X1", strLeads);
        }

        // Job 7: in simulate mode 6 the start opens a tap-test CSV, whose three phases over five taps become
        // the graph's points
        [Fact]
        public void TapTestCsvIsReplayedIntoTheGraph()
        {
            vWrite_cmd("H,1,2,3|1,2N,3", "H1-H2,H2-H3,H3-H1", "X1-X0", "", "3XX", "ResMeas", 6);
            string strCsv = Path.Combine(m_strDir, "taps.csv");
            File.WriteAllLines(strCsv, new[] { "Tap side: H", "TapTestDesc: 1,2,3N,4,5" });
            for (int iTap = 1; iTap <= 5; iTap++)
            {
                File.AppendAllText(strCsv, iTap + ",H1-H2,0.01" + (10 - iTap) + ",H2-H3,0.02" + (10 - iTap) + ",H3-H1,0.03" + (10 - iTap) + "\n");
            }
            vStart(false);

            Form frmOpenCsv = null;
            vWait(() => (frmOpenCsv = frmOpen(typeof(Form).Assembly.GetType("System.Windows.Forms.CommonDialog+DialogForm"))) != null, 60, "open dialog");
            vOn_ui(frmOpenCsv, () =>
            {
                foreach (Control c in frmOpenCsv.Controls)
                {
                    if (c is ComboBox && c.Text == "") c.Text = strCsv;
                }
                foreach (Control c in frmOpenCsv.Controls)
                {
                    if (c is Button && c.Text == "Open") ((Button)c).PerformClick();
                }
            });
            vWait(() => Get<bool>("m_bIdle"), 60, "idle");

            // in mOhm, as the graph shows them
            Assert.Equal(new float[] { 19, 18, 17, 16, 15 }, Get<float[]>("m_faResistancePhaseA"));
            Assert.Equal(new float[] { 29, 28, 27, 26, 25 }, Get<float[]>("m_faResistancePhaseB"));
            Assert.Equal(new float[] { 39, 38, 37, 36, 35 }, Get<float[]>("m_faResistancePhaseC"));
        }

        // Jobs 8 and 9: the start reads the instrument's calibration (individual commands: the simulator's
        // EEPROM), which Data.xml carries; on exit the command and data files are dumped into the log
        [Fact]
        public void StartReadsTheCalibrationAndExitDumpsItIntoTheLog()
        {
            vWrite_cmd("", "H1-H2", "X1-X0");
            vWrite_config(cfg => cfg.m_bForceIndividualCmds = true);
            vStart();
            vClick("btnCancelTest");
            vWait_exit();

            XmlDocument doc = docData();
            Assert.Equal("Sim", strNode(doc, "/MTOData/Version/SerialNumber"));
            Assert.Equal("557", strNode(doc, "/MTOData/Version/Firmware"));
            Assert.Equal(System.DateTime.Now.ToShortDateString(), strNode(doc, "/MTOData/CalibData/Date"));
            string[] astrLog = Directory.GetFiles(Path.Combine(m_strDir, "MTOLog"), "MTO_Log*.txt");
            string strLog = File.ReadAllText(astrLog[0]);
            Assert.Contains("Command file contents:", strLog);
            Assert.Contains("Test Results:", strLog);
            Assert.Contains("SerialNumber: Sim", strLog);
        }

        // Job 10: with the MWA switch box the beacon (through clsMWA and the IPSC stand-in) is on while the
        // winding is charged and off once it is discharged
        [Fact]
        public void MwaBeaconIsOnWhileCharged()
        {
            IPSCDevice.clsIPSCDevice dev = new IPSCDevice.clsIPSCDevice("/dev/ttyUSB58");
            dev.vStart();
            try
            {
                vWrite_cmd("", "H1-H2", "X1-X0", "", "MWA");
                vStart();
                vPress_test(eLanguageID.START);
                vWait(() => Program.m_bXfrmrCharged && dev.m_bBeaconOn, 30, "beacon on");
                vPress_test(eLanguageID.SAVE_RESULTS);
                vWait(() => !Program.m_bXfrmrCharged && !dev.m_bBeaconOn, 60, "beacon off");
                vPress_test(eLanguageID.FINISH);
                vWait_exit();
            }
            finally
            {
                Dispose();
                dev.vStop();
            }
        }

        // Jobs 5 and 10: an instrument that answers slowly brings the slow-Ethernet warning; Setup runs the
        // performance setup on the data folder, which turns the MWA's MTO on through the IPSC stand-in
        [Fact]
        public void SlowEthernetRunsThePerformanceSetupWhichTurnsTheMwaOn()
        {
            MTOWebServer.clsMTOWebServer srv = new MTOWebServer.clsMTOWebServer();
            srv.m_iDelayMs = 80;
            int iPort = srv.iStart(0);
            IPSCDevice.clsIPSCDevice dev = new IPSCDevice.clsIPSCDevice("/dev/ttyUSB59");
            dev.vStart();
            string strMonoCfg = System.Environment.GetEnvironmentVariable("MONO_CONFIG");
            // MTOPerformanceSetup opens the pseudo-terminal from its own process (see clsIPSCDevice)
            System.Environment.SetEnvironmentVariable("MONO_CONFIG", IPSCDevice.clsIPSCDevice.strWrite_mono_config(Path.Combine(m_strDir, "mono.config")));
            try
            {
                vWrite_cmd("", "H1-H2", "X1-X0", "", "MWA", "ResMeas", 0);
                vWrite_config(cfg => { cfg.m_strTCPAddr = "127.0.0.1"; cfg.m_iPort = iPort; });
                vStart(false);

                Assert.Contains("too slow", strAnswer(typeof(frmEnetSlow), "btnSetup", 120));
                vWait(() => File.Exists(Path.Combine(m_strDir, "MTO_TCPIPConfig.xml")) && dev.m_strMuxState == "MTO", 60, "performance setup");
                Assert.True(srv.m_iRequests > 5);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("MONO_CONFIG", strMonoCfg);
                Dispose();
                dev.vStop();
                srv.vStop();
            }
        }

        // Job 11: the DeMag action, which has no screen, runs MTODemag.xml's current steps on the command
        // file's low side center leg and writes Data.xml
        [Fact]
        public void DeMagActionRunsTheDemagStepsWithoutAScreen()
        {
            vWrite_cmd("", "H1-H2,H2-H3,H3-H1", "X1-X0,X2-X0,X3-X0", "<Demag>Low Side center leg</Demag>", "3XX", "DeMag");
            File.WriteAllText(Path.Combine(m_strDir, "Command.xml"), strFile("Command.xml").Replace("<MaxCurrent>10<", "<MaxCurrent>0.01<"));
            clsConfig cfg = new clsConfig();
            cfg.CmdDataFilePath = m_strDir;
            cfg.bRead_demag();
            string strDemag = strFile("MTODemag.xml");
            int iCut = strDemag.IndexOf("<PhaseCurrent>-0.006");
            File.WriteAllText(Path.Combine(m_strDir, "MTODemag.xml"), strDemag.Substring(0, iCut) + strDemag.Substring(strDemag.IndexOf("</DemagSteps>")));

            int iExit = (int)typeof(Program).GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Invoke(null, new object[] { new[] { m_strDir } });

            Assert.Equal(0, iExit);
            Assert.Equal("0", strNode(docData(), "/MTOData/Error/Number"));
            Assert.True(File.Exists(Path.Combine(m_strDir, "DataReady.txt")));
            string[] astrSteps = File.ReadAllLines(Directory.GetFiles(Path.Combine(m_strDir, "MTOLog"), "MTO_LogDemag*.txt")[0]);
            Assert.Equal(new[] { "-0.01", "0.008" }, System.Array.ConvertAll(astrSteps, l => l.Substring(l.IndexOf("Demag X2-X0: ") + 13).Split(' ')[0]));
            Assert.True(clsLibMain.s_clsSim.m_bDemag);
        }
    }
}
