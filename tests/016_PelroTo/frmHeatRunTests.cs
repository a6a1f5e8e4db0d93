using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using DorroNix;
using PelroTo;
using Xunit;

namespace Tests
{
    // Jobs of the heat-run form (Action HeatRun) on DorroNix's simulator: a two-minute heat run with
    // readings every 10 s, the test clock moved on through the form's own timer handler.
    public class frmHeatRunTests : frmHeatRunSim
    {
        // resistance (ohm) of an H winding in the Data.xml readings, NaN where not read
        private static List<double> lReadings(XmlDocument xd, string strConn)
        {
            return xd.SelectNodes("/MTOData/Data").Cast<XmlNode>()
                .Select(n => n.SelectSingleNode("Resistance/TRh[Connection='" + strConn + "']/Value").InnerText)
                .Select(str => str == "" ? double.NaN : double.Parse(str, System.Globalization.CultureInfo.InvariantCulture)).ToList();
        }

        // a one-phase heat run: t0, then H1-H2 and X1-X0 read from the start and every interval until the
        // duration, drawn on the graph; "Save results and exit" writes Data.xml and DataReady.txt
        [Fact]
        public void HeatRunReadsTheWindingEveryIntervalUntilTheDurationAndGraphsIt()
        {
            vStart("SEMI_AUTO_1PH");
            vClick("btnStartRefTime");
            Assert.NotEqual("", tGet<clsDataFile>("m_clsDF").m_strT0);
            vClick("btnTest");

            // the clock moves on once the winding has been read in the current interval
            Assert.True(bWait_for(() => tGet<int>("m_iHRCycle") == 1, 60));
            for (int i = 0; i < 15 && !tGet<bool>("m_bStopTest"); i++)
            {
                int iCycle = tGet<int>("m_iHRCycle");
                Assert.True(bWait_for(() => tGet<clsDataFile>("m_clsDF").m_clsaTapData[iCycle].m_dTRH != clsDataFile.c_dInvalidMeasurement || tGet<bool>("m_bStopTest"), 30));
                vAdvance_clock(10);
                Assert.True(bWait_for(() => tGet<int>("m_iHRCycle") > iCycle || tGet<bool>("m_bStopTest"), 30));
            }
            Assert.True(tGet<bool>("m_bStopTest"));

            GraphCtrl.GraphCtrl graph = tGet<GraphCtrl.GraphCtrl>("graphCtrl1");
            clsTapData[] aTD = tGet<clsDataFile>("m_clsDF").m_clsaTapData;
            float[] faH, faX;
            graph.vGet_data(out faH, 0);
            graph.vGet_data(out faX, 1);
            Assert.Equal("mOhm", graph.m_strYAxisUnits);
            // every reading up to the one at the end of the duration
            Assert.Equal(tGet<int>("m_iHRCycle") + 1, faH.Length);
            Assert.Equal(faH.Length, faX.Length);
            Assert.True(faH.Length >= 9);
            for (int i = 0; i < faH.Length; i++)
            {
                // H red and X blue, in milliohm, each at the reading's time since t0
                Assert.Equal((float)aTD[i].m_dTRH * 1000, faH[i], 3);
                Assert.Equal((float)aTD[i].m_dTRX * 1000, faX[i], 3);
                Assert.True(graph.GraphMax >= faH[i]);
                Assert.True(i == 0 || graph.m_iPntTimeSeconds[i] >= graph.m_iPntTimeSeconds[i - 1] + 10 || i == faH.Length - 1);
            }
            Assert.Equal("H1-H2", tGet<System.Windows.Forms.Label>("lblHKey").Text);
            vSave_and_exit();

            XmlDocument xd = xdData();
            Assert.True(File.Exists(strFile("DataReady.txt")));
            Assert.NotEqual("", xd.SelectSingleNode("/MTOData/T0").InnerText);
            // the heated winding cools once the heat run has started
            List<double> ldR = lReadings(xd, "H1-H2").Where(d => !double.IsNaN(d)).ToList();
            Assert.Equal(faH.Length, ldR.Count);
            for (int i = 2; i < ldR.Count - 1; i++)
            {
                Assert.True(ldR[i] < ldR[i - 1]);
            }
        }

        [Fact]
        public void RecordReadingTakesAReadingThatDoesNotSettleAndStopRecordingEndsTheHeatRun()
        {
            // manual 3 phase; a reading needs 100 s of stability, more than the test waits
            vStart("SEMI_AUTO_3PH", 100);
            vClick("btnStartRefTime");
            Assert.True(bShown("MMsgBox: Are the leads connected to the test object?"));
            vClick("btnTest");

            Assert.True(bWait_for(() => tGet<System.Windows.Forms.Button>("btnRecordReading").Enabled, 60));
            System.Threading.Thread.Sleep(3000);
            Assert.Equal(0, tGet<int>("m_iHRCycle"));
            vClick("btnRecordReading");
            Assert.True(bWait_for(() => tGet<int>("m_iHRCycle") == 1 && !tGet<bool>("m_bTestingPhase"), 60));
            Assert.True(bShown("MMsgBox: Select the next phase to test."));

            // the operator picks H3-H1 next, and stops the heat run with its reading
            vCall("lblRh2_Click");
            vClick("btnTest");
            Assert.True(bWait_for(() => tGet<System.Windows.Forms.Button>("btnRecordReadingStop").Enabled, 60));
            vClick("btnRecordReadingStop");
            Assert.True(bWait_for(() => tGet<eTestState>("m_etsTestState") == eTestState.TS_FINISH, 60));
            Assert.False(tGet<System.Windows.Forms.Timer>("tmrTestTime").Enabled);
            vSave_and_exit();

            XmlDocument xd = xdData();
            Assert.Equal("2", xd.SelectSingleNode("/MTOData/Error/Number").InnerText);
            Assert.Equal("Heat run incomplete", xd.SelectSingleNode("/MTOData/Error/Description").InnerText);
            Assert.Single(lReadings(xd, "H1-H2"), d => !double.IsNaN(d));
            Assert.Single(lReadings(xd, "H3-H1"), d => !double.IsNaN(d));
        }

        [Fact]
        public void RecordModeIntervalAndDurationAreSavedToTheConfigAndTheCommandFile()
        {
            vStart("AUTOMATIC");

            // Record mode: the second item, manual 1 phase
            vClick("btnRecordMode");
            ctrlSelectItem csi = tGet<ctrlSelectItem>("m_ctrlSelItem");
            Assert.True(bWait_for(() => csi.Created, 10));
            m_frm.Invoke(new Action(() =>
            {
                ((System.Windows.Forms.ListBox)oField(csi, "lstItems")).SelectedIndex = 1;
                csi.GetType().GetMethod("lstItems_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(csi, new object[] { null, EventArgs.Empty });
            }));
            Assert.Equal("Manual 1 phase", tGet<System.Windows.Forms.Button>("btnRecordMode").Text);
            Assert.Equal(clsConfig.eHRModes.SEMI_AUTO_1PH, tGet<clsConfig.eHRModes>("m_eAutomatic"));

            vSet_value("btnInterval", 5);
            Assert.Equal("5 seconds", tGet<System.Windows.Forms.Button>("btnInterval").Text);
            vSet_value("btnTestDuration", 3);
            Assert.Equal("3 minutes", tGet<System.Windows.Forms.Button>("btnTestDuration").Text);
            // a reading every 5 s for 3 minutes, none of other phases first
            Assert.Equal(180 / 5 + 1, tGet<int>("m_iNumHeatRunCycles"));
            Assert.Equal(180 / 5 + 1, tGet<clsDataFile>("m_clsDF").m_clsaTapData.Length);

            XmlDocument xdCmd = new XmlDocument();
            xdCmd.Load(strFile("Command.xml"));
            Assert.Equal("SEMI_AUTO_1PH", xdCmd.SelectSingleNode("/MTOCommand/Settings/Automatic").InnerText);
            Assert.Equal("5", xdCmd.SelectSingleNode("/MTOCommand/Settings/HeatRunInterval").InnerText);
            Assert.Equal("3", xdCmd.SelectSingleNode("/MTOCommand/Settings/HeatRunDuration").InnerText);
            Assert.True(File.Exists(strFile("CommandReady.txt")));
            XmlDocument xdCfg = new XmlDocument();
            xdCfg.Load(strFile("MTOConfig.xml"));
            Assert.Equal("SEMI_AUTO_1PH", xdCfg.SelectSingleNode("//Automatic").InnerText);
            Assert.Equal("5", xdCfg.SelectSingleNode("//HeatRunInterval").InnerText);
            Assert.Equal("3", xdCfg.SelectSingleNode("//HeatRunDuration").InnerText);
        }

        // two minutes at a reading every 7 s: readings at 0, 7, ... 119 s and one more at the end of the duration
        [Fact]
        public void ADurationNotAMultipleOfTheIntervalKeepsRoomForTheLastReading()
        {
            vStart("SEMI_AUTO_1PH");
            vSet_value("btnInterval", 7);
            Assert.Equal(120 / 7 + 2, tGet<int>("m_iNumHeatRunCycles"));
            Assert.Equal(120 / 7 + 2, tGet<clsDataFile>("m_clsDF").m_clsaTapData.Length);
        }

        // a setting button pressed, a new value typed into its selector and saved with its save picture
        private void vSet_value(string strButton, double dValue)
        {
            vClick(strButton);
            ctrlSelectValue csv = tGet<ctrlSelectValue>("m_ctrlSelValue");
            Assert.True(bWait_for(() => csv.Created, 10));
            m_frm.Invoke(new Action(() =>
            {
                ((System.Windows.Forms.TextBox)oField(oField(csv, "ctrlNumUpDown"), "txtNumber")).Text = dValue.ToString();
                csv.GetType().GetMethod("pbCloseSave_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(csv, new object[] { null, EventArgs.Empty });
            }));
        }

        [Fact]
        public void TheConnectChecksReplyTimeAgainstTheConfigsLimit()
        {
            // the check the form's connect runs, against the instrument's web server (stand-in)
            MTOWebServer.clsMTOWebServer srv = new MTOWebServer.clsMTOWebServer();
            int iPort = srv.iStart(0);
            try
            {
                clsConfig cfg = new clsConfig();
                cfg.m_iPort = iPort;
                clsCheckEthernet ce = new clsCheckEthernet(cfg);
                Assert.Equal(eError.ERR_NONE, ce.eCheck_enet_resp_time("127.0.0.1"));
                srv.m_iDelayMs = 60;
                Assert.Equal(eError.ERR_ENET_MSGS_TOO_SLOW, ce.eCheck_enet_resp_time("127.0.0.1"));
                Assert.True(ce.AvgTimePerMsg > cfg.m_uiMaxEnetRespTime);
            }
            finally
            {
                srv.vStop();
            }
        }
    }
}
