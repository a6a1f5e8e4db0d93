using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        // H2-H3 and X2-X0 resistances (ohm) of the Data.xml readings from index iFrom on
        private static List<double> lReadings(XmlDocument xd, string strConn, int iFrom)
        {
            return xd.SelectNodes("/MTOData/Data").Cast<XmlNode>().Skip(iFrom)
                .Select(n => double.Parse(n.SelectSingleNode("Resistance/TRh[Connection='" + strConn + "']/Value").InnerText,
                                          System.Globalization.CultureInfo.InvariantCulture)).ToList();
        }

        [Fact]
        public void AutomaticHeatRunReadsTheOtherPhasesOnceThenTheHeatedPhaseEveryIntervalUntilTheDuration()
        {
            vStart("AUTOMATIC");
            Assert.True(bShown("MMsgBox: Select the phase to test."));

            vClick("btnStartRefTime");
            Assert.NotEqual("", tGet<clsDataFile>("m_clsDF").m_strT0);
            vClick("btnTest");

            // H1-H2 and H3-H1 are read once when settled, then the heat run of H2-H3 starts; the
            // clock moves on once the heated winding has been read in the current interval
            Assert.True(bWait_for(() => tGet<int>("m_iHRCycle") == 3, 120));
            for (int i = 0; i < 12 && tGet<eTestState>("m_etsTestState") != eTestState.TS_FINISH; i++)
            {
                int iCycle = tGet<int>("m_iHRCycle");
                Assert.True(bWait_for(() => tGet<clsDataFile>("m_clsDF").m_clsaTapData[iCycle].m_dTRH1 != clsDataFile.c_dInvalidMeasurement, 30));
                vAdvance_clock(10);
                Assert.True(bWait_for(() => tGet<int>("m_iHRCycle") > iCycle || tGet<eTestState>("m_etsTestState") == eTestState.TS_FINISH, 30));
            }
            Assert.Equal(eTestState.TS_FINISH, tGet<eTestState>("m_etsTestState"));
            vSave_and_exit();

            XmlDocument xd = xdData();
            Assert.True(File.Exists(strFile("DataReady.txt")));
            Assert.Equal("0", xd.SelectSingleNode("/MTOData/Error/Number").InnerText);
            Assert.NotEqual("", xd.SelectSingleNode("/MTOData/T0").InnerText);
            XmlNodeList xnlData = xd.SelectNodes("/MTOData/Data");
            Assert.NotEqual("", xnlData[0].SelectSingleNode("Resistance/TRh[Connection='H1-H2']/Value").InnerText);
            Assert.NotEqual("", xnlData[1].SelectSingleNode("Resistance/TRh[Connection='H3-H1']/Value").InnerText);
            // every interval a reading of the heated winding, which cools once the heat run has started
            List<int> liTime = xnlData.Cast<XmlNode>().Skip(2).Select(n => int.Parse(n.SelectSingleNode("RelativeTime").InnerText)).ToList();
            List<double> ldR = lReadings(xd, "H2-H3", 2);
            Assert.True(ldR.Count >= 9);
            Assert.True(liTime.Last() >= 120);
            for (int i = 1; i < ldR.Count; i++)
            {
                Assert.True(liTime[i] - liTime[i - 1] >= 10);
                Assert.True(i < 2 || ldR[i] < ldR[i - 1]);
            }
        }
    }
}
