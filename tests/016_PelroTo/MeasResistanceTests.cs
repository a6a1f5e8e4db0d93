using System;
using System.Collections.Generic;
using System.Threading;
using DorroNix;
using PelroTo;
using Xunit;

namespace Tests
{
    // Job: a resistance measurement of a winding, clsMeasResistance through clsMTOReadWrite and
    // DorroNix's simulator, in the firmware mode the simulator's firmware version selects.
    public class MeasResistanceTests : PelroToSim
    {
        private readonly clsMeasResistance m_clsMeasRes = new clsMeasResistance();
        private readonly List<MTODataEventArgs> m_lData = new List<MTODataEventArgs>();
        private eError m_eErr = eError.ERR_NONE;
        private Thread m_thread;

        public MeasResistanceTests()
        {
            Program.s_bUseFW = true;
            Program.clsRW.m_clsMeasRes = m_clsMeasRes;
            m_clsMeasRes.m_uIControl = clsHWIO.c_uCurrentControlHigh;
            m_clsMeasRes.OnMTOData += (o, e) => { lock (m_lData) m_lData.Add(e); };

            // the H1-H2 winding, as frmExtTest picks its relays
            Program.clsXFD.vGet_VRelay_index("H1-H2", out Program.clsTD.m_uVPosRlyIndexH, out Program.clsTD.m_uVNegRlyIndexH);
            Program.clsTD.m_uIPosRelay = Program.clsXFD.uiGet_IRelays("H1-H2", "", true);
            Program.clsTD.m_xfmrCfgData.m_bHSide = true;
            clsLibMain.s_clsSim.vSet_H_X_sides(true, false);
            clsLibMain.s_clsSim.m_iTestPartH = 1;
        }

        private void vStart()
        {
            m_thread = new Thread(() => { m_eErr = m_clsMeasRes.iMeasure_FW(); });
            m_thread.Start();
        }

        private bool bWait_for(eMTODataType eType, int iSeconds)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(iSeconds);
            while (DateTime.Now < dtEnd)
            {
                lock (m_lData)
                {
                    if (m_lData.Exists(e => e.m_eDataType == eType)) return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        // value of eType in the instrument reply that held the last resistance reading
        private double dOf_last_reading(eMTODataType eType)
        {
            lock (m_lData)
            {
                int iR = m_lData.FindLastIndex(e => e.m_eDataType == eMTODataType.MRD_RH);
                int i = (eType == eMTODataType.MRD_I) ? m_lData.FindLastIndex(iR, e => e.m_eDataType == eType)
                                                       : m_lData.FindIndex(iR, e => e.m_eDataType == eType);
                return m_lData[i].m_dData;
            }
        }

        [Fact]
        public void WindingIsMeasuredUntilSettledThenDischarged()
        {
            Program.s_clsCfg.m_dStabLevelPct = 99.9;
            Program.s_clsCfg.m_uiResTimLimMSec = 1000;
            vStart();

            Assert.True(bWait_for(eMTODataType.MRD_EXT_RH_SETTLED, 30));
            Assert.True(Program.m_bXfrmrCharged);
            // the form ends the measurement once the reading has settled
            m_clsMeasRes.m_bMeasureResistance = false;
            Assert.True(m_thread.Join(30000));

            Assert.Equal(eError.ERR_NONE, m_eErr);
            Assert.False(Program.m_bXfrmrCharged);
            // R = V / I of the winding the relays picked: both polarities were read
            double dR = dOf_last_reading(eMTODataType.MRD_RH), dV = dOf_last_reading(eMTODataType.MRD_VH), dI = dOf_last_reading(eMTODataType.MRD_I);
            Assert.True(dV > 0.03 && dR > 0);
            Assert.Equal(dV / dI, dR, 6);
        }

        [Fact]
        public void ReadingsThatVaryMoreThanTheStabilityLevelDoNotSettle()
        {
            Program.s_clsCfg.m_dStabLevelPct = 99.99;
            Program.s_clsCfg.m_uiResTimLimMSec = 1000;
            vStart();

            Assert.True(bWait_for(eMTODataType.MRD_RH, 30));
            Assert.False(bWait_for(eMTODataType.MRD_EXT_RH_SETTLED, 4));
            m_clsMeasRes.m_bMeasureResistance = false;
            Assert.True(m_thread.Join(30000));
        }

        [Fact]
        public void CancelWhileChargingDischargesWithoutAReading()
        {
            vStart();
            Assert.True(bWait_for(eMTODataType.MRD_I, 30));
            Program.m_bCancelTest = true;
            Assert.True(m_thread.Join(30000));

            Assert.False(Program.m_bXfrmrCharged);
            lock (m_lData) Assert.DoesNotContain(m_lData, e => e.m_eDataType == eMTODataType.MRD_RH);
            Assert.False(clsLibMain.s_clsSim.m_bMeasureResistance);
        }
    }
}
