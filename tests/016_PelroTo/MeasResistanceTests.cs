/*
 * Drives clsMeasResistance.iMeasure_FW on a worker thread, with the simulator set up for the H1-H2
 * winding, and collects each OnMTOData event in a list. The tests poll that list for a data type
 * and end the measurement by clearing m_bMeasureResistance. A separate test checks
 * clsRunningAverage on its own.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DorroNix;
using PelroTo;
using Xunit;

namespace Tests
{
    // The stability rule of a winding's resistance measurement, clsMeasResistance through clsMTOReadWrite and
    // DorroNix's simulator, in the firmware mode the simulator's firmware version selects.
    public class MeasResistanceTests : PelroToSim
    {
        private readonly clsMeasResistance m_clsMeasRes = new clsMeasResistance();
        private readonly List<MTODataEventArgs> m_lData = new List<MTODataEventArgs>();
        private Thread m_thread;

        public MeasResistanceTests()
        {
            // Firmware mode is on, and clsRW hands its readings to this measurement object.
            Program.s_bUseFW = true;
            Program.clsRW.m_clsMeasRes = m_clsMeasRes;
            m_clsMeasRes.m_uIControl = clsHWIO.c_uCurrentControlHigh;
            // Events arrive on the measurement thread, so the list is locked both here and in
            // bWait_for.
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
            // iMeasure_FW keeps measuring until m_bMeasureResistance is cleared, so it gets its
            // own thread.
            m_thread = new Thread(() => m_clsMeasRes.iMeasure_FW());
            m_thread.Start();
        }

        /// <summary>
        /// Polls every 100 ms until an event of the type has arrived; returns false after iSeconds.
        /// </summary>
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

        // the running average of the readings keeps the last readings up to the number it is set to
        [Fact]
        public void TheRunningAverageKeepsAsManyReadingsAsItIsSetTo()
        {
            clsRunningAverage clsRAvg = new clsRunningAverage();
            clsRAvg.uMaxPtsToAvg = 12;
            // 13 readings with room for 12: the average covers 2 to 13, so (2 + 13) / 2 = 7.5.
            for (int i = 1; i <= 13; i++) clsRAvg.dRunningAvg(i);
            Assert.Equal(7.5, clsRAvg.dAvg, 6);
        }

        [Fact]
        public void ReadingsThatVaryMoreThanTheStabilityLevelDoNotSettle()
        {
            Program.s_clsCfg.m_dStabLevelPct = 99.99;
            Program.s_clsCfg.m_uiResTimLimMSec = 1000;
            vStart();

            Assert.True(bWait_for(eMTODataType.MRD_RH, 30));
            // A reading arrived within 30 s, yet no settled event may come in the next 4 seconds.
            Assert.False(bWait_for(eMTODataType.MRD_EXT_RH_SETTLED, 4));
            // Clearing the flag ends the measurement so the thread returns; the join gives it 30
            // s.
            m_clsMeasRes.m_bMeasureResistance = false;
            Assert.True(m_thread.Join(30000));
        }
    }
}
