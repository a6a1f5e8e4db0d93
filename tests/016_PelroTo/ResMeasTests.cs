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
            }
            Assert.NotEqual(dValue(nlData[0], "Resistance/TRh[Connection='H2-H3']/Value"), dValue(nlData[1], "Resistance/TRh[Connection='H2-H3']/Value"));
        }

        private static string strNode(XmlDocument doc, string strPath) => doc.SelectSingleNode(strPath).InnerText;

        // the last tap of the last phase turns Test into Finish, which closes and writes the results
        [Fact]
        public void LastTapReachedFinishes()
        {
            vWrite_cmd("H,1,2|1,2N", "H1-H2", "X1-X0");
            vStart();

            vPress_test(eLanguageID.START);
            vPress_test(eLanguageID.SAVE_RESULTS);
            vPress_test(eLanguageID.CHANGE_TAP);
            vPress_test(eLanguageID.SAVE_RESULTS);
            vPress_test(eLanguageID.FINISH);
            vWait_exit();

            Assert.Equal(0, m_iExit);
            Assert.True(File.Exists(Path.Combine(m_strDir, "DataReady.txt")));
            Assert.Equal(2, docData().SelectNodes("/MTOData/Data/Resistance/TRh[Connection='H1-H2'][Value!='']").Count);
        }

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
        // is turned off through its warning dialog, a break from 2 to 3 goes unrecorded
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
            vWait(() => Get<Button>("btnTest").Text == strText(eLanguageID.CHANGE_TAP), 60, "tap change");
            vRaise("lblPhaseBKey_MouseClick", new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
            vPress_test(eLanguageID.CHANGE_TAP);
            vPress_test(eLanguageID.SAVE_RESULTS);
            vPress_test(eLanguageID.FINISH);
            vWait_exit();

            XmlNodeList nlBB4M = docData().SelectNodes("/MTOData/Data/Breakb4Make/H1");
            Assert.Equal(new[] { "20", "F20", "20" }, new[] { nlBB4M[0].InnerText, nlBB4M[1].InnerText, nlBB4M[2].InnerText });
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

        // Job 4: the MTO 250 shows where the leads go before each phase: H1-H2 with X1-X0 in series through a
        // jumper, then the next phase's terminals
        [Fact]
        public void LeadConnectionsAreShownBeforeEachPhase()
        {
            vWrite_cmd("", "H1-H2,H2-H3,H3-H1", "X1-X0,X2-X0,X3-X0", "", "250");
            vStart(false);

            string strLeads = strAnswer(typeof(frmLeadConnections), "btnOK", 60);
            Assert.Contains("V1+ " + strText(eLanguageID.GETS_ATTACHED_TO) + " H1", strLeads);
            Assert.Contains("V2- " + strText(eLanguageID.GETS_ATTACHED_TO) + " X0", strLeads);
            Assert.Contains(strText(eLanguageID.JUMPER) + " H2 " + strText(eLanguageID.TO) + " X1", strLeads);
            vWait(() => (m_frm = (frmExtTest)frmOpen(typeof(frmExtTest))) != null && Get<bool>("m_bIdle"), 60, "idle");

            vPress_test(eLanguageID.START);
            vPress_test(eLanguageID.SAVE_RESULTS);
            strLeads = strAnswer(typeof(frmLeadConnections), "btnOK", 60);
            Assert.Contains("V1+ " + strText(eLanguageID.GETS_ATTACHED_TO) + " H2", strLeads);
            Assert.Contains("V2+ " + strText(eLanguageID.GETS_ATTACHED_TO) + " X2", strLeads);
        }
    }
}
