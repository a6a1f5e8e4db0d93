/*
 * Runs the heat-run test on this form: it stamps tap-data rows with times, stores resistance
 * readings, picks relays from the winding setup and steps the test through its start, next-test
 * and finish states. m_iHRCycle is the row index into m_clsDF.m_clsaTapData that the timer check,
 * the measurement store and the display all share. Rows up to m_iNumSingleReadings advance only
 * after a settled reading; later rows advance on every heat-run interval until m_uiDuration.
 * vProcess_status runs on a threading-timer callback and posts work to the form's thread with
 * BeginInvoke. vTest waits for the resistance thread, the idle thread and the status timer before
 * it acts on m_etsTestState.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Xml.XPath;
using System.Xml.Schema;
using DorroNix;
using GraphCtrl;

namespace PelroTo
{
    public partial class frmHeatRun : Form
    {
        /// <summary>
        /// Splits m_uiElapsedTime (seconds) into hours, minutes and seconds, and stamps the current
        /// row with both an absolute time (m_dtTRef plus elapsed) and the raw elapsed seconds. It
        /// then takes one of two paths. In the single-reading phase (m_iHRCycle &lt;=
        /// m_iNumSingleReadings) the row advances only when the settle check passes. In the
        /// interval phase a row is written each time the elapsed time reaches m_iNextIntervalTime
        /// or m_uiDuration.
        /// </summary>
        private void vCheck_save_heatrun_data()
        {
            String strET;
            uint uiMin, uiSec, uiHour;

            // Example: 3725 s gives hour 1 and remainder 125, then minutes 2 and seconds 5, so
            // strET is "1:02:05". At 125 s the hour part is dropped and strET is "02:05".
            uiHour = m_uiElapsedTime / 3600;
            uiSec  = m_uiElapsedTime - (uiHour * 3600);
            uiMin  = uiSec / 60;
            uiSec -= (uiMin * 60);

            strET = (uiHour > 0 ? uiHour.ToString() + ":" : "") + uiMin.ToString("D2") + ":" + uiSec.ToString("D2");

            // The TimeSpan rebuilt from the three parts equals the elapsed seconds, so dt is the
            // reference time moved forward by the run time so far.
            System.TimeSpan diff   = new System.TimeSpan((int)uiHour,(int)uiMin,(int)uiSec);
            System.DateTime dt     = (m_dtTRef + diff);
            clsTapData      clsTap = m_clsDF.m_clsaTapData[m_iHRCycle];
            // The stamp is built by hand in month/day/year hour:minute:second order; every field
            // but the year is padded to two digits.
            clsTap.m_strDateTime = dt.Month.ToString("D2") + "/" + dt.Day.ToString("D2") + "/" + dt.Year + " " + dt.Hour.ToString("D2") + ":" + dt.Minute.ToString("D2") + ":" + dt.Second.ToString("D2");
            m_clsDF.m_clsaTapData[m_iHRCycle].m_strRelativeTime = m_uiElapsedTime.ToString();

            // In two-windings mode the second winding's data lives in the next row (m_iHRCycle+1),
            // so that row gets the same time stamps. That row must exist in the array.
            if (m_b2WindingsAtOnce) 
            {
                m_clsDF.m_clsaTapData[m_iHRCycle+1].m_strDateTime     = m_clsDF.m_clsaTapData[m_iHRCycle].m_strDateTime;
                m_clsDF.m_clsaTapData[m_iHRCycle+1].m_strRelativeTime = m_clsDF.m_clsaTapData[m_iHRCycle].m_strRelativeTime;
            }

            clsLog.vLog("    m_strDateTime (cycle): " + m_clsDF.m_clsaTapData[m_iHRCycle].m_strDateTime + " (" + m_iHRCycle + ")");

            if (m_iHRCycle <= m_iNumSingleReadings)
            {
                // The settled flag is cleared right away so the next single reading has to settle
                // again before it is recorded.
                if (bResistance_settled(true))
                {
                    m_bResistanceSettled = false;

                    // Both record buttons are disabled and focus moves to Cancel while the row is
                    // written.
                    SetProp(false,0,eControlProp.FP_ENABLE, btnRecordReading);
                    SetProp(false,0,eControlProp.FP_ENABLE, btnRecordReadingStop);
                    SetProp( true,0,eControlProp.FP_FOCUS , btnCancelTest);

                    vCalc_stability_pass_fail();

                    // A failed write only shows m_strErr; the cycle still advances below.
                    if (!m_clsDF.bWrite())
			            Program.eShowMsgBox(m_clsDF.m_strErr, MMessageBox.eMBMsgType.ERROR, MMessageBox.eMBButtons.OK);

                    // The run continues only while elapsed time is below HeatRunDuration times
                    // c_iHeatRunDurationMax; past that limit, measurement stops and the state
                    // becomes TS_FINISH.
                    if (m_uiElapsedTime < (Program.s_clsCfg.HeatRunDuration * c_iHeatRunDurationMax)) 
                    {
                        // On the last single-reading row the heat-run graph starts. Its start
                        // offset counts intervals already elapsed, e.g. 900 s with a 60 s interval
                        // gives round(15.0) = 15.
                        if (m_iHRCycle == m_iNumSingleReadings) 
                        {
                            clsLibMain.s_clsSim.m_bStartHeatRun = true;
                            graphCtrl1.vSet_graph_start_offset((int)Math.Round((float)m_uiElapsedTime / Program.s_clsCfg.HeatRunInterval));
                            vGraph_data();
                        }
                        // The index advances by two in two-windings mode because each cycle fills
                        // two rows.
                        m_iHRCycle++;
                        if (m_b2WindingsAtOnce)
                            m_iHRCycle++;

                        // The display rolls over only once the interval phase is reached, or in
                        // every cycle for SEMI_AUTO_1PH.
                        if ((m_iHRCycle > m_iNumSingleReadings) || (m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_1PH))
                            vUpdate_display(strET);

                        // The next deadline is counted from the actual elapsed time, e.g. 900 s
                        // plus a 60 s interval gives 960 s. A late tick therefore moves all later
                        // deadlines back by the same amount.
                        m_iNextIntervalTime = (int)m_uiElapsedTime + Program.s_clsCfg.HeatRunInterval;
                    }
                    else 
                    {
                        vStop_resistance_measurement(false);
                        m_etsTestState = eTestState.TS_FINISH;
                    }
                }
                else 
                {
                    // If the reading never settles but the duration runs out, measurement stops
                    // and the display updates; the state is not changed here.
                    if (m_uiElapsedTime >= m_uiDuration) 
                    {
                        vStop_resistance_measurement(false);
                        vUpdate_display(strET);
                    }
                }
            }
            else 
            {
                // Either trigger writes a row, so the final row is written even when the duration
                // ends between two intervals.
                if ((m_uiElapsedTime >= m_iNextIntervalTime) || (m_uiElapsedTime >= m_uiDuration)) 
                {
                    vCalc_stability_pass_fail();
                    if (!m_clsDF.bWrite())
			            Program.eShowMsgBox(m_clsDF.m_strErr, MMessageBox.eMBMsgType.ERROR, MMessageBox.eMBButtons.OK);

                    vGraph_data();

                    // At the end the test timer is turned off, measurement stops, blinking stops,
                    // and the state is set to TS_FINISH before the button is updated. With
                    // m_bStopTest set, vSet_test_button picks the save-and-exit text.
                    if (m_uiElapsedTime >= m_uiDuration) 
                    {
                        m_bStopTest = true;
                        tmrTestTime.Enabled = false;
                        vStop_resistance_measurement(false);
                        m_bBlinkButton = false;
                        m_etsTestState = eTestState.TS_FINISH;
                        vSet_test_button(m_etsTestState);
                    }
                    else 
                    {
                        m_iHRCycle++;
                        m_iNextIntervalTime = (int)m_uiElapsedTime + Program.s_clsCfg.HeatRunInterval;
                    }
                    // This call comes after the duration check, so on the last row only the time
                    // box is written and no rollover happens.
                    vUpdate_display(strET);
                }
            }
        }

        /// <summary>
        /// Shows strTime and, while the run is still going, copies the current H and X reading
        /// boxes into their "_1" boxes and blanks the current ones. The reading number counts rows
        /// after the single readings: cycle 5 with 4 single readings gives 5-4+1 = 2. Zero or less,
        /// as in early single readings, leaves the number box blank. Each side is handled only when
        /// its flag in the transformer config is set.
        /// </summary>
        private void vUpdate_display(string strTime)
        {
            int iCurrRead = m_iHRCycle - m_iNumSingleReadings + 1;

            if (Program.clsTD.m_xfmrCfgData.m_bHSide) 
            {
                SetPropText(strTime, txtHTime);
                if (m_uiElapsedTime < m_uiDuration) 
                {
                    SetPropText(txtHNum.Text,      txtHNum_1);
                    SetPropText(txtHTime.Text,     txtHTime_1);
                    SetPropText(txtHI.Text,        txtHI_1);
                    SetPropText(txtRh.Text,        txtRh_1);
                    SetPropText(txtRh1.Text,       txtRh1_1);
                    SetPropText(txtRh2.Text,       txtRh2_1);
                    SetPropText(txtRhStability.Text, txtRhStability_1);

                    SetPropText("",  txtHNum);
                    SetPropText("",  txtHTime);
                    SetPropText("",  txtHI);
                    SetPropText("",  txtRh);
                    SetPropText("",  txtRh1);
                    SetPropText("",  txtRh2);
                    SetPropText("",  txtRhStability);
                }
                if (iCurrRead > 0)
                    SetPropText(iCurrRead.ToString(),  txtHNum);
            }

            if (Program.clsTD.m_xfmrCfgData.m_bXSide) 
            {
                SetPropText(strTime, txtXTime);
                if (m_uiElapsedTime < m_uiDuration) 
                {
                    SetPropText(txtXNum.Text,    txtXNum_1);
                    SetPropText(txtXTime.Text,   txtXTime_1);
                    SetPropText(txtXI.Text,      txtXI_1);
                    SetPropText(txtRx.Text,      txtRx_1);
                    SetPropText(txtRx1.Text,     txtRx1_1);
                    SetPropText(txtRx2.Text,     txtRx2_1);
                    SetPropText(txtRxStability.Text, txtRxStability_1);

                    SetPropText("", txtXNum);
                    SetPropText("", txtXTime);
                    SetPropText("", txtXI);
                    SetPropText("", txtRx);
                    SetPropText("", txtRx1);
                    SetPropText("", txtRx2);
                    SetPropText("", txtRxStability);
                }
                if (iCurrRead > 0)
                    SetPropText(iCurrRead.ToString(),  txtXNum);
            }
        }

        /// <summary>
        /// Stores a measured resistance in the tap row and shows it on the form. eDT selects H or
        /// X, and first or second winding. m_iTestPart (for the first winding) or
        /// m_iTestPartWinding2 (for the second) picks the base, "1" or "2" winding slot. A slot is
        /// filled only if that winding's name in m_clsCF is not empty. First-winding values go to
        /// row m_iHRCycle; second-winding values go to row m_iHRCycle + 1.
        /// </summary>
        private void vCalc_display_resistance(eMTODataType eDT, double dMeas)
        {
            bool bGooddata = true;

            if (eDT == eMTODataType.MRD_RH)
            {
                // For first-winding types the value is stored only while m_bMeasureResistance is
                // set. When it is clear, bGooddata stays true, so the value is still shown but not
                // stored.
                if (m_clsMeasRes.m_bMeasureResistance) 
                {
                    if ((m_iTestPart == 1) && (m_clsCF.m_strHWinding != "")) 
                    {
                        m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRH = dMeas;
                        m_clsDF.m_clsaTapData[m_iHRCycle].m_eMeasStsH = eMeasurementStatus.MS_GOOD;
                    }
                    else if ((m_iTestPart == 2) && (m_clsCF.m_strHWinding1 != ""))
                    {
                        m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRH1 = dMeas;
                        m_clsDF.m_clsaTapData[m_iHRCycle].m_eMeasStsH1 = eMeasurementStatus.MS_GOOD;
                    }
                    else if ((m_iTestPart == 3) && (m_clsCF.m_strHWinding2 != ""))
                    {
                        m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRH2 = dMeas;
                        m_clsDF.m_clsaTapData[m_iHRCycle].m_eMeasStsH2 = eMeasurementStatus.MS_GOOD;
                    }
                    else
                        bGooddata = false;
                }
                // When no slot matches, nothing is displayed.
                if (bGooddata) 
                {
                    // The unit is chosen from the first value shown, by strFmt_resistance through
                    // ref, and kept in m_emuRH. Every later H value is then formatted in that same
                    // unit.
                    if (m_emuRH == clsMMath.eMeasurementUnits.NONE)
                        clsMMath.strFmt_resistance(dMeas, ref m_emuRH);

                    vDisplay_form_data(clsMMath.strFmt_value(dMeas, m_emuRH), eMTODataType.MRD_RH);
                }
            }
            else if (eDT == eMTODataType.MRD_RH_WINDING_2)
            {
                // m_iTestPartWinding2 is 1-based counter of windings (wdg1, wdg2, wdg3) in group for 'Both' mode
                if ((m_iTestPartWinding2 == 1) && (m_clsCF.m_strHWinding != "")) 
                {
                    m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dTRH = dMeas;
                    m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_eMeasStsH = eMeasurementStatus.MS_GOOD;
                }
                else if ((m_iTestPartWinding2 == 2) && (m_clsCF.m_strHWinding1 != ""))
                {
                    m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dTRH1 = dMeas;
                    m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_eMeasStsH1 = eMeasurementStatus.MS_GOOD;
                }
                else if ((m_iTestPartWinding2 == 3) && (m_clsCF.m_strHWinding2 != ""))
                {
                    m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dTRH2 = dMeas;
                    m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_eMeasStsH2 = eMeasurementStatus.MS_GOOD;
                }
                else
                    bGooddata = false;

                if (bGooddata) 
                {
                    if (m_emuRH == clsMMath.eMeasurementUnits.NONE)
                        clsMMath.strFmt_resistance(dMeas, ref m_emuRH);
                    vDisplay_form_data(clsMMath.strFmt_value(dMeas, m_emuRH), eMTODataType.MRD_RH_WINDING_2);
                }
            }
            else if (eDT == eMTODataType.MRD_RX)
            {
                if (m_clsMeasRes.m_bMeasureResistance) 
                {
                    if ((m_iTestPart == 1) && (m_clsCF.m_strXWinding != ""))
                    {
                        m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRX = dMeas;
                        m_clsDF.m_clsaTapData[m_iHRCycle].m_eMeasStsX = eMeasurementStatus.MS_GOOD;
                    }
                    else if ((m_iTestPart == 2) && (m_clsCF.m_strXWinding1 != ""))
                    {
                        m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRX1 = dMeas;
                        m_clsDF.m_clsaTapData[m_iHRCycle].m_eMeasStsX1 = eMeasurementStatus.MS_GOOD;
                    }
                    else if ((m_iTestPart == 3) && (m_clsCF.m_strXWinding2 != ""))
                    {
                        m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRX2 = dMeas;
                        m_clsDF.m_clsaTapData[m_iHRCycle].m_eMeasStsX2 = eMeasurementStatus.MS_GOOD;
                    } 
                    else
                        bGooddata = false;
                }
                if (bGooddata) 
                {
                    // The X side keeps its own unit in m_emuRX, chosen the same way from its first
                    // value.
                    if (m_emuRX == clsMMath.eMeasurementUnits.NONE)
                        clsMMath.strFmt_resistance(dMeas, ref m_emuRX);

                    vDisplay_form_data(clsMMath.strFmt_value(dMeas, m_emuRX), eMTODataType.MRD_RX);
                }
            }
            else if (eDT == eMTODataType.MRD_RX_WINDING_2)
            {
                if ((m_iTestPartWinding2 == 1) && (m_clsCF.m_strXWinding != ""))
                {
                    m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dTRX = dMeas;
                    m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_eMeasStsX = eMeasurementStatus.MS_GOOD;
                    clsLog.vLog("**** vCalc_display_resistance 2: TRX = " + dMeas.ToString("N3"));
                }
                else if ((m_iTestPartWinding2 == 2) && (m_clsCF.m_strXWinding1 != ""))
                {
                    m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dTRX1 = dMeas;
                    m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_eMeasStsX1 = eMeasurementStatus.MS_GOOD;
                    clsLog.vLog("**** vCalc_display_resistance 2: TRX1 = " + dMeas.ToString("N3"));
                }
                else if ((m_iTestPartWinding2 == 3) && (m_clsCF.m_strXWinding2 != ""))
                {
                    m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dTRX2 = dMeas;
                    m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_eMeasStsX2 = eMeasurementStatus.MS_GOOD;
                    clsLog.vLog("**** vCalc_display_resistance 2: TRX2 = " + dMeas.ToString("N3"));
                }
                else 
                    bGooddata = false;

                if (bGooddata) 
                {
                    if (m_emuRX == clsMMath.eMeasurementUnits.NONE)
                        clsMMath.strFmt_resistance(dMeas, ref m_emuRX);
                    vDisplay_form_data(clsMMath.strFmt_value(dMeas, m_emuRX), eMTODataType.MRD_RX_WINDING_2);
                }
            }
        }

        /// <summary>
        /// Calls SetProp with false for the back-colour property on the H and X current boxes and
        /// the three resistance boxes of each side.
        /// </summary>
        private void vReset_active_labels()
        {
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtHI);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRh);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRh1);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRh2);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtXI);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRx);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRx1);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRx2);
        }

        /// <summary>
        /// Counts the empty winding names on each side. All three empty turns that side off.
        /// Exactly two empty (one winding), or SEMI_AUTO_1PH mode, sets m_bSinglePhase. For
        /// example, H "H1-H2" with H1 and H2 empty gives a count of 2, so single phase. A count of
        /// 0 or 1 leaves m_bSinglePhase as it was; it is never set back to false here.
        /// </summary>
        private void vSet_single_three_phase()
        {
            uint unChkBoxCount = 0;

            if (m_clsCF.m_strHWinding == "") 
                unChkBoxCount++;
            if (m_clsCF.m_strHWinding1 == "") 
                unChkBoxCount++;
            if (m_clsCF.m_strHWinding2 == "") 
                unChkBoxCount++;

            if (unChkBoxCount == 3) 
                Program.clsTD.m_xfmrCfgData.m_bHSide = false;
            else if ((unChkBoxCount == 2) || ( m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_1PH))
                m_bSinglePhase = true;

            // The counter is reset so the X side is judged on its own windings.
            unChkBoxCount = 0;
            if (m_clsCF.m_strXWinding == "") 
                unChkBoxCount++;
            if (m_clsCF.m_strXWinding1 == "") 
                unChkBoxCount++;
            if (m_clsCF.m_strXWinding2 == "") 
                unChkBoxCount++;

            if (unChkBoxCount == 3) 
                Program.clsTD.m_xfmrCfgData.m_bXSide = false;
            else if ((unChkBoxCount == 2) || (m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_1PH))
                m_bSinglePhase = true;
        }

        /// <summary>
        /// Blanks all six connection labels first, so a connection left empty in m_clsDF does not
        /// keep an older label.
        /// </summary>
        private void vDisplay_connections()
        {
            lblRh.Text  = "";
            lblRh1.Text = "";
            lblRh2.Text = "";
            lblRx.Text  = "";
            lblRx1.Text = "";
            lblRx2.Text = "";
            if (m_clsDF.m_strConnH != "") lblRh.Text = m_clsDF.m_strConnH;
            if (m_clsDF.m_strConnH1 != "") lblRh1.Text = m_clsDF.m_strConnH1;
            if (m_clsDF.m_strConnH2 != "") lblRh2.Text = m_clsDF.m_strConnH2;
            if (m_clsDF.m_strConnX != "") lblRx.Text = m_clsDF.m_strConnX;
            if (m_clsDF.m_strConnX1 != "") lblRx1.Text = m_clsDF.m_strConnX1;
            if (m_clsDF.m_strConnX2 != "") lblRx2.Text = m_clsDF.m_strConnX2;
        }

        /// <summary>
        /// Sets the main test button's text. The only text ever chosen is SAVE_RESULTS_EXIT. For
        /// start and next-test states it applies when the unit is not an MTO250 and the mode is not
        /// SEMI_AUTO_3PH. For finish it applies in SEMI_AUTO_3PH, after a cancel or stop, or on an
        /// MTO250. When no text is chosen, the button keeps its current text.
        /// </summary>
        private void vSet_test_button(eTestState ets)
        {
            String strBtnText = "";

            switch (ets)
         {
            case eTestState.TS_START:
                if (((!Program.bIs_MTO250()) && (m_eAutomatic != clsConfig.eHRModes.SEMI_AUTO_3PH))) 
                    strBtnText = Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS_EXIT);
                break;
            case eTestState.TS_NEXT_TEST:
                if (((!Program.bIs_MTO250()) && (m_eAutomatic != clsConfig.eHRModes.SEMI_AUTO_3PH))) 
                    strBtnText = Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS_EXIT);
                break;
            case eTestState.TS_FINISH:
                if ((m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_3PH) || Program.m_bCancelTest || m_bStopTest || Program.bIs_MTO250()) 
                    strBtnText = Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS_EXIT);

                // Finish always passes btnTest to vEnable_focus_btn, whatever text was chosen.
                vEnable_focus_btn(btnTest);
                break;
            case eTestState.TS_STOP:
                break;
         }

            if (strBtnText != "")
                vDisplay_form_data(strBtnText, eMTODataType.MRD_TEST_BUTTON);
        }

        /// <summary>
        /// Clears m_bIdle and then polls m_bIdleThreadDone every c_TimerInterval ms. DoEvents keeps
        /// the form's messages flowing meanwhile. The loop has no time limit and returns only once
        /// the flag is set. If m_bIdle was already false, it returns at once.
        /// </summary>
        private void vWait_for_idle_thread()
        {
            //wait for idle thread to finish
            if (m_bIdle)
            {
                m_bIdle = false;
                while (!m_bIdleThreadDone)
                {
                    System.Threading.Thread.Sleep(c_TimerInterval);
                    System.Windows.Forms.Application.DoEvents();
                }
            }
        }
        
        /// <summary>
        /// Runs the next step of the test on the form's thread, either from the button or posted by
        /// vProcess_status. First it stops resistance measurement and waits for
        /// m_bResistanceThreadDone, then it waits for the idle thread. Only after that does it
        /// switch on m_etsTestState. Each wait pumps messages with DoEvents, so other handlers can
        /// run while vTest waits.
        /// </summary>
        private void vTest()
        {
            eError eErr = eError.ERR_NONE;

            vStop_resistance_measurement(true);
            while(!m_bResistanceThreadDone)
            {
                System.Threading.Thread.Sleep(c_TimerInterval);
                System.Windows.Forms.Application.DoEvents();
            }

            vWait_for_idle_thread();

            // m_bStopTimer is read by vProcess_status, which turns the status timer off on its
            // next run and sets m_bTimerStopped. The loop ends once the timer has stopped or no
            // status callback is running at that moment. The fixed 125 ms pause follows in either
            // case.
            if (!m_bTimerStopped)
            {
                if ((m_bLastMeasurementComplete == true) ||
                    (Program.m_bCancelTest == true) ||
                    (m_eMeasErr != eError.ERR_NONE))
                {
                    m_bStopTimer = true;						

                    while (!m_bTimerStopped && s_bProcessingStatus)
                    {
                        System.Threading.Thread.Sleep(c_TimerInterval);
                        System.Windows.Forms.Application.DoEvents();			
                    }

                    System.Threading.Thread.Sleep(125);						
                    System.Windows.Forms.Application.DoEvents();
                }
            }

            switch (m_etsTestState)
            {
                // Start: picks relays, clears cancel and the current-sense check, and resets
                // registers unless the transformer is already charged. When charged, the reset is
                // skipped and eErr stays ERR_NONE.
                case eTestState.TS_START:
                    vGet_Relays();
                    Program.clsTD.m_iTestPart = m_iTestPart;

                    vReset_settled_text();
                    Program.m_bCancelTest = false;
                    Program.clsRW.m_bCheckISense = false;

                    if (!Program.m_bXfrmrCharged)
                    {
                        vAdd_test_status("Reset registers");
                        // The discharge-sense timeout flag is set only around the register reset
                        // and is cleared afterwards on every path.
                        Program.clsFnc.m_bDischargeSenseTimeOut = true;
                        if ((eErr = Program.clsFnc.iReset_registers()) != eError.ERR_NONE) 
                        {
                            vAdd_test_status("Error resetting registers: " + eErr.ToString());
                        }
                        else
                        {
                            // The same VICOR voltage and a 2.5 reference are written to both the
                            // read/write object and the measurement object, so their values match
                            // before the current level is set.
                            Program.clsRW.m_fVicor                 = Program.s_clsCfg.m_fVICORVolts; 
                            m_clsMeasRes.m_fStartVicor             = Program.s_clsCfg.m_fVICORVolts;
                            Program.clsRW.m_fIRef                  = 2.5f;
                            m_clsMeasRes.m_fStartIRef              = 2.5f;
                            m_clsMeasRes.m_uIControl               = m_uIControl;

                            if ((eErr = Program.clsRW.iSet_current_level(m_uIControl)) != eError.ERR_NONE) 
                            {
                                vRecord_error(eErr);
                                vDisplay_error(eErr, true);
                            }
                        }
                    }
                    Program.clsFnc.m_bDischargeSenseTimeOut = false;

                    // States advance only when no error occurred. After an error the state stays
                    // TS_START, so the next call repeats the start step.
                    if (eErr == eError.ERR_NONE)
                    {
                        m_clsMeasRes.m_bSkipMeasSetup = false;
                        m_clsMeasRes.m_bSkipMeasTerm = false;
                        vSet_test_button(m_etsTestState);
                        if (m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_1PH)
                        {
                            //this cause the form to close and save results
                            m_etsTestState = eTestState.TS_FINISH;
                        }
                        else
                            m_etsTestState = eTestState.TS_NEXT_TEST;

                        // When the transformer is already charged, measurement setup is skipped on
                        // the next run.
                        if (Program.m_bXfrmrCharged)
                            m_clsMeasRes.m_bSkipMeasSetup = true;
                    }

                    break;
                // Next test: reselects relays for the current part. A current relay of 0 means
                // nothing is left to test, so the run finishes and the test button is enabled.
                case eTestState.TS_NEXT_TEST:
                    m_clsMeasRes.m_bSkipMeasSetup = false;
                    m_clsMeasRes.m_bSkipMeasTerm = false;

                    vGet_Relays();
                    if (Program.clsTD.m_uIPosRelay != 0)
                    {
                        Program.clsTD.m_iTestPart = m_iTestPart;
                        vSet_test_button(eTestState.TS_START);
                        vReset_text_bckclr();
                        vReset_settled_text();
                        // The tap number and description come from row 0 and are shown only when
                        // the tap number is not 0.
                        if (m_clsDF.m_clsaTapData[0].m_iTap != 0)
                        {
                            vDisplay_form_data((m_clsDF.m_clsaTapData[0].m_iTap).ToString(), eMTODataType.MRD_TAP_NUMBER);
                            vDisplay_form_data(m_clsDF.m_clsaTapData[0].m_strTapDesc, eMTODataType.MRD_TAP_DESCRIPTION);
                        }
                        // With two phases already tested, the button is updated while the state is
                        // still TS_NEXT_TEST, then the state becomes TS_FINISH so the next vTest
                        // call saves and closes.
                        if (m_iNumPhasesTested == 2)
                        {
                            vSet_test_button(m_etsTestState);
                            m_etsTestState = eTestState.TS_FINISH;
                        }
                        vRun_thread();
                    }
                    else
                    {
                        m_etsTestState = eTestState.TS_FINISH;
                        SetProp(true,0,eControlProp.FP_ENABLE,btnTest);
                        vSet_test_button(m_etsTestState);
                    }
                    break;
                // Finish and close share one path. If the transformer is charged, it ends the
                // measurement or discharges, depending on s_bUseFW. It then saves results and
                // closes the form.
                case eTestState.TS_FINISH:
                case eTestState.TS_CLOSE:
                    if (Program.s_bUseFW == false) 
                    {
                        if (Program.m_bXfrmrCharged)
                            m_clsMeasRes.iMeasureTerm();
                    }
                    else
                    {
                        if (Program.m_bXfrmrCharged)
                            Program.clsFnc.iDischarge();
                    }

                    SetProp(false,0,eControlProp.FP_ENABLE,btnCancelTest);
                    System.Windows.Forms.Application.DoEvents();

                    // The dot animation lasts 4 × 500 ms (2 s) normally and 2 × 500 ms (1 s) in
                    // simulate mode.
                    int iSeconds;
                    if (m_clsCF.m_iSimulateMode == 0)
                        iSeconds = 4;
                    else
                        iSeconds = 2;

                    lblStatus.Font   = fntCreate_status_font(true);
                    lblStatus.Text   = Program.s_clsLang.strGet_text(eLanguageID.SAVING_RESULTS) + " ";
                    lblStatus.BackColor = m_OrgStatusBackColor;
                    lblStatus.ForeColor = Color.Black;
                    System.Windows.Forms.Application.DoEvents();

                    vSave_results();

                    for (int i = 0; i < iSeconds; i++)
                    {
                        System.Threading.Thread.Sleep(500);
                        lblStatus.Text += ".";
                        System.Windows.Forms.Application.DoEvents();
                    }

                    // Setting m_bFormClosing before Close stops vProcess_status from posting more
                    // work to this form.
                    m_bFormClosing = true;

                    System.Threading.Thread.Sleep(125);
                    System.Windows.Forms.Application.DoEvents();
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Status-timer callback, with the form passed as state. The static s_bProcessingStatus
        /// marks a run in progress for vTest's wait loop. A stop request or cancel disables the
        /// timer with Change(-1, -1) and reports it through m_bTimerStopped. Otherwise, unless the
        /// form is closing, it checks the remote cancel input and the measurement phase.
        /// </summary>
        private static void vProcess_status(Object StatusInfo)
        {
            s_bProcessingStatus = true;
            frmHeatRun frmHR = (frmHeatRun)StatusInfo;

            if (frmHR.m_bStopTimer || Program.m_bCancelTest)
            {
                frmHR.m_tmrStatus.Change(-1, -1);
                frmHR.m_bTimerStopped = true;
            }
            else
            {
                if (!frmHR.m_bFormClosing)
                {		
                    //check for the remote cancel button
                    if (frmHR.m_bHaveRemTestLamp && 
                        ((Program.s_clsIO.Inp & (ushort)eIOPorts.REMOTE_CANCEL_BUTTON) == 0) && 
                        frmHR.m_clsMeasRes.m_bMeasureResistance &&
                        frmHR.btnTest.Enabled)
                    {
                        frmHR.BeginInvoke(new InvokeDelegate(frmHR.InvokeMethod));
                    }
                    //make sure we have the remote cancel button
                    if ((Program.s_clsIO.Inp & (ushort)eIOPorts.REMOTE_CANCEL_BUTTON) != 0)
                    {
                        frmHR.m_bHaveRemTestLamp = true;
                    }

                    // During measurement setup or termination, btnTest is disabled on the form's
                    // thread through InvokeDisMethod.
                    if (frmHR.m_clsMeasRes.m_bInSetup || frmHR.m_clsMeasRes.m_bInTerm)
                    {
                        frmHR.BeginInvoke(new InvokeDelegate(frmHR.InvokeDisMethod));
                    }
                }
            }

            s_bProcessingStatus = false;
        }

        //converts from the thread to the main code thread
        public void InvokeMethod()
        {
            // Posted by vProcess_status with BeginInvoke when the remote cancel input triggers.
            vTest();
        }
        public void InvokeDisMethod()
        {
            SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
        }

        /// <summary>
        /// Re-sends the status text each tick. A red fore colour sends it as an error, any other
        /// colour as test status.
        /// </summary>
        private void timerBlink_Tick(object sender, System.EventArgs e)
        {
            if (lblStatus.ForeColor == Color.Red)
            {
                vDisplay_form_data(lblStatus.Text, eMTODataType.MRD_ERROR);
            }
            else
            {
                vDisplay_form_data(lblStatus.Text, eMTODataType.MRD_STATUS_TEST);
            }
        }

        /// <summary>
        /// Stops the blink timer if it is running, clears the status, and restores the original
        /// status back colour and font.
        /// </summary>
        private void vReset_blinking_field()
        {
            if (timerBlink.Enabled)
                timerBlink.Enabled = false;

            vDisplay_status(eStatusMsgs.SM_CLEAR);
            lblStatus.BackColor = m_OrgStatusBackColor;
            lblStatus.Font = m_OrgStatusFont;
        }

        /// <summary>
        /// Looks up positive and negative voltage relay indices for the H and X windings of
        /// m_iTestPart. In two-windings mode it also looks them up for m_iTestPartWinding2 into the
        /// Winding2 fields.
        /// </summary>
        private void vGet_volt_relays()
        {
            String strH = "", strX = "";
            vGet_windings_for_test_part(m_iTestPart, out strH, out strX);
            Program.clsXFD.vGet_VRelay_index(strH, out Program.clsTD.m_uVPosRlyIndexH, out Program.clsTD.m_uVNegRlyIndexH);
            Program.clsXFD.vGet_VRelay_index(strX, out Program.clsTD.m_uVPosRlyIndexX, out Program.clsTD.m_uVNegRlyIndexX);

            if (m_b2WindingsAtOnce)
            {
                vGet_windings_for_test_part(m_iTestPartWinding2, out strH, out strX);
                Program.clsXFD.vGet_VRelay_index(strH, out Program.clsTD.m_uVPosRlyIndexHWinding2, out Program.clsTD.m_uVNegRlyIndexHWinding2);
                Program.clsXFD.vGet_VRelay_index(strX, out Program.clsTD.m_uVPosRlyIndexXWinding2, out Program.clsTD.m_uVNegRlyIndexXWinding2);
            }
        }
        /// <summary>
        /// Builds the winding names used to choose the current relays. Single-winding runs take
        /// them from m_iTestPart. In two-windings mode, m_strTestAs is the H name when there are
        /// two H windings, and the X name comes from replacing "H" with "X" (e.g. "H1-H3" gives
        /// "X1-X3") when there are also two X windings. Otherwise m_strTestAs is the X name.
        /// </summary>
        private void vGet_relays_I()
        {
            String strH = "", strX = "";

            if (!m_b2WindingsAtOnce)
                vGet_windings_for_test_part(m_iTestPart, out strH, out strX);
            else
            {
                if (m_b2HWindings)
                {
                    strH = m_strTestAs;
                    if (m_b2XWindings)
                        strX = m_strTestAs.Replace("H", "X");
                }
                else
                    strX = m_strTestAs;
            }

            Program.clsTD.m_uIPosRelay = Program.clsXFD.uiGet_IRelays(strH, strX, true);
        }

        /// <summary>
        /// Maps test part 1, 2, 3 to the base, "1" and "2" winding slots. The X name falls back to
        /// the Y winding when the X winding is empty. Any other part number leaves both names
        /// empty.
        /// </summary>
        private void vGet_windings_for_test_part(int iTestPart, out String strH, out String strX)
        {
            strX = "";

            if (iTestPart == 1)
            {
                strH = m_clsCF.m_strHWinding;
                if (m_clsCF.m_strXWinding != "")
                    strX = m_clsCF.m_strXWinding;
                else if (m_clsCF.m_strYWinding != "")
                    strX = m_clsCF.m_strYWinding;
            }
            else if (iTestPart == 2)
            {
                strH = m_clsCF.m_strHWinding1;
                if (m_clsCF.m_strXWinding1 != "")
                    strX = m_clsCF.m_strXWinding1;
                else if (m_clsCF.m_strYWinding1 != "")
                    strX = m_clsCF.m_strYWinding1;
            }
            else if (iTestPart == 3)
            {
                strH = m_clsCF.m_strHWinding2;
                if (m_clsCF.m_strXWinding2 != "")
                    strX = m_clsCF.m_strXWinding2;
                else if (m_clsCF.m_strYWinding2 != "")
                    strX = m_clsCF.m_strYWinding2;
            }
            else
                strH = "";
        }

        /// <summary>
        /// MTO_3XX units use the generic relay lookups. Other units use the 210 lookups, where the
        /// current relays always come from the base H and X windings whatever the test part is.
        /// </summary>
        private void vGet_Relays()
        {
            if (Program.s_eMTOType == eMTOType.MTO_3XX)
            {
                vGet_relays_I();
                vGet_volt_relays();
            }
            else
            {
                Program.clsTD.m_uIPosRelay = Program.clsXFD.uiGet_210_IRelays(true, m_clsCF.m_strHWinding, m_clsCF.m_strXWinding);

                if (m_iTestPart == 1)
                {
                    Program.clsXFD.vGet_210_VRelay_index(m_clsCF.m_strHWinding, out Program.clsTD.m_uVPosRlyIndexH, out Program.clsTD.m_uVNegRlyIndexH);
                    Program.clsXFD.vGet_210_VRelay_index(m_clsCF.m_strXWinding, out Program.clsTD.m_uVPosRlyIndexX, out Program.clsTD.m_uVNegRlyIndexX);
                }
                else if (m_iTestPart == 2)
                {
                    Program.clsXFD.vGet_210_VRelay_index(m_clsCF.m_strHWinding1, out Program.clsTD.m_uVPosRlyIndexH, out Program.clsTD.m_uVNegRlyIndexH);
                    Program.clsXFD.vGet_210_VRelay_index(m_clsCF.m_strXWinding1, out Program.clsTD.m_uVPosRlyIndexX, out Program.clsTD.m_uVNegRlyIndexX);
                }
                else if (m_iTestPart == 3)
                {
                    Program.clsXFD.vGet_210_VRelay_index(m_clsCF.m_strHWinding2, out Program.clsTD.m_uVPosRlyIndexH, out Program.clsTD.m_uVNegRlyIndexH);
                    Program.clsXFD.vGet_210_VRelay_index(m_clsCF.m_strXWinding2, out Program.clsTD.m_uVPosRlyIndexX, out Program.clsTD.m_uVNegRlyIndexX);
                }

                // With two H windings, X indices are H + 16 (e.g. 3 gives 19). With two X
                // windings, H indices are X − 16. If both flags are set, the second step works on
                // the values from the first, which returns H to its original value.
                if (m_b2HWindings)
                {
                    Program.clsTD.m_uVPosRlyIndexX = (ushort)(Program.clsTD.m_uVPosRlyIndexH + 16);
                    Program.clsTD.m_uVNegRlyIndexX = (ushort)(Program.clsTD.m_uVNegRlyIndexH + 16);
                }
                if (m_b2XWindings)
                {
                    Program.clsTD.m_uVPosRlyIndexH = (ushort)(Program.clsTD.m_uVPosRlyIndexX - 16);
                    Program.clsTD.m_uVNegRlyIndexH = (ushort)(Program.clsTD.m_uVNegRlyIndexX - 16);
                }
            }
        }

        private void vReset_settled_text()
        {
            vDisplay_form_data("", eMTODataType.MRD_RH_SETTLE);
            vDisplay_form_data("", eMTODataType.MRD_RX_SETTLE);
        }

        /// <summary>
        /// Resets the same back colours as vReset_active_labels plus both stability boxes, but
        /// leaves txtXI unchanged.
        /// </summary>
        private void vReset_text_bckclr()
        {
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtHI);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRh);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRh1);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRh2);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRx);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRx1);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRx2);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRxStability);
            SetProp(false,0,eControlProp.FP_BACKCOLOR, txtRhStability);
        }

        /// <summary>
        /// Labels the cancel button Abort or Stop depending on s_bUseStop. Each call starts a new
        /// thread on ResistanceThreadProc and overwrites m_ResistanceThread. vTest later waits on
        /// m_bResistanceThreadDone rather than joining that thread.
        /// </summary>
        private void vRun_thread()
        {
            if (Program.s_bUseStop == false)
                SetPropText(Program.s_clsLang.strGet_text(eLanguageID.ABORT), btnCancelTest);
            else
                SetPropText(Program.s_clsLang.strGet_text(eLanguageID.STOP), btnCancelTest);

            m_ResistanceThread = new Thread(new ThreadStart(ResistanceThreadProc));
            m_ResistanceThread.Start();
        }
    }
}
