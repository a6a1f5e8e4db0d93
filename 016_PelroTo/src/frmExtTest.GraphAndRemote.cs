/*
 * Drives the test form's graph, settings popups and remote or simulation hooks. vGraph_data copies
 * one or two phases' per-tap resistances into the graph object, using the tap side, the tap index
 * and the test direction. bProcess_cmd_settings clamps each command file setting to its range,
 * copies it into the program configuration and returns whether any was in error;
 * vProcess_cmd_settings then lists those errors in a warning. The stability, stable-time and
 * break-before-make buttons open a popup selector. When the popup is removed, Control_Removed
 * stores the choice in the configuration and command files, and vRemove_control disposes the popup
 * and restores focus. A timer requests remote status, and a discharge-only run blocks the UI while
 * it pumps messages until the resistance thread finishes.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GraphCtrl;
using MMessageBox;
using DorroNix;

#endregion

namespace PelroTo
{
    public partial class frmExtTest : Form
    {
        /// <summary>
        /// Builds the graph for the tap side in use: H when m_bTapSideH is set, otherwise X. The
        /// first phase number picks one of the A, B or C arrays, and an optional second winding
        /// phase adds a second series. Each series goes into the graph slot phase minus 1, and then
        /// the graph is redrawn.
        /// </summary>
        private void vGraph_data()
        {
            bool bGraph = false;
            int iPhase = 0;
            int iPhase2 = 0;
            clsLog.vLog("Graph data");
            // With one tap, bGraph stays false, so nothing is plotted and no point time is set.
            if (m_clsCF.m_iNumTaps > 1)
            {
                if (m_clsCF.m_bTapSideH)
                {
                    iPhase = m_iTestPartH;
                    iPhase2 = m_iTestPartWinding2H;
                }
                else
                {
                    iPhase = m_iTestPartX;
                    iPhase2 = m_iTestPartWinding2X;
                }
                // A phase of 0 means no phase is under test. A second phase requires data from at
                // least two phases before anything is drawn.
                if (iPhase != 0)
                {
                    if (iPhase2 == 0)
                    {
                        bGraph = true;
                    }

                    else if (m_iNumPhasesWithData >= 2)
                    {
                        bGraph = true;
                    }
                }


                // Runs on every multi-tap call, whether or not a graph is drawn. The point's time
                // value is the tap index itself, so tap index 3 gets 3.
                graphCtrl1.m_iPntTimeSeconds[m_iTapIndex] = m_iTapIndex;
            }

            if (bGraph)
            {
                float[] fPhaseRes;
                float[] fPhaseRes2;

                // Both buffers are one tap count long. Array.Copy fills them from the shared phase
                // arrays, so the graph does not hold the live arrays.
                fPhaseRes = new float[m_clsCF.m_iNumTaps];
                fPhaseRes2 = new float[fPhaseRes.Length];

                // 1 selects phase A and 2 selects phase B; any other non-zero value selects phase
                // C.
                if (iPhase == 1)
                {
                    Array.Copy(m_faResistancePhaseA, fPhaseRes, fPhaseRes.Length);
                }
                else if (iPhase == 2)
                {
                    Array.Copy(m_faResistancePhaseB, fPhaseRes, fPhaseRes.Length);
                }
                else
                {
                    Array.Copy(m_faResistancePhaseC, fPhaseRes, fPhaseRes.Length);
                }
                if (iPhase2 != 0)
                {
                    if (iPhase2 == 1)
                    {
                        Array.Copy(m_faResistancePhaseA, fPhaseRes2, fPhaseRes2.Length);
                    }
                    else if (iPhase2 == 2)
                    {
                        Array.Copy(m_faResistancePhaseB, fPhaseRes2, fPhaseRes2.Length);
                    }
                    else
                    {
                        Array.Copy(m_faResistancePhaseC, fPhaseRes2, fPhaseRes2.Length);
                    }
                }

                // Forward order sends only taps 0 through the one shown. For example, with 5 taps
                // and tap index 2, the graph gets 3 points.
                if (m_eTapTestDir == eTapTestDir.TTD_FORWARD)
                {
                    m_clsGraph.vSet_data(iPhase - 1, fPhaseRes, 0, m_iTapIndex + 1);
                    if (iPhase2 != 0)
                    {
                        m_clsGraph.vSet_data(iPhase2 - 1, fPhaseRes2, 0, m_iTapIndex + 1);
                    }
                }
                else
                {
                    // In any other direction the whole array is sent, and drawing starts from
                    // point 0 of each series.
                    m_clsGraph.vSet_data(iPhase - 1, fPhaseRes, 0, fPhaseRes.Length);
                    graphCtrl1.vSet_start_index_for_drawing_points(iPhase - 1, 0);
                    if (iPhase2 != 0)
                    {
                        m_clsGraph.vSet_data(iPhase2 - 1, fPhaseRes2, 0, fPhaseRes2.Length);
                        graphCtrl1.vSet_start_index_for_drawing_points(iPhase2 - 1, 0);
                    }
                }
                m_clsGraph.vGraph_data();
            }
        }

        /// <summary>
        /// Handler for the measurement graph event; it redraws from the current form state.
        /// </summary>
        public void vGraph_MeasRes_data(object obj, MTOMRGraphEventArgs e)
        {
            vGraph_data();
        }


        /// <summary>
        /// Handler that records whether the remote is pressed, as reported by the event.
        /// </summary>
        public void vRemPress(object obj, MTOMRRemPressEventArgs e)
        {
            m_bRemotePressed = e.m_bPRessed;
        }

        /// <summary>
        /// Works only in simulate mode. Turning on the simulated automatic tap change forces
        /// automatic data recording on. Turning it off restores the value saved in
        /// m_bAutoDataRecordSave. The resulting state is shown on the status line.
        /// </summary>
        private void lblPhaseAKey_MouseClick(object sender, MouseEventArgs e)
        {
            if (m_clsCF.m_iSimulateMode > 0)
            {
                if (!m_bAutoTapChangeSim)
                {
                    m_bAutoDataRecord = true;
                    m_bAutoTapChangeSim = true;
                }
                else
                {
                    m_bAutoDataRecord = m_bAutoDataRecordSave;
                    m_bAutoTapChangeSim = false;
                }
                if (m_bAutoDataRecord)
                {
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.AUTO_DATA_REC) + " " + Program.s_clsLang.strGet_text(eLanguageID.ON), eMTODataType.MRD_STATUS);
                }
                else
                {
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.AUTO_DATA_REC) + " " + Program.s_clsLang.strGet_text(eLanguageID.OFF), eMTODataType.MRD_STATUS);
                }
            }
        }

        /// <summary>
        /// uPhase is a bit mask: bit 1 checks m_dTRH, bit 2 checks m_dTRH1 and bit 4 checks
        /// m_dTRH2. A value equal to -100000.0 counts as untested, and the first one found ends the
        /// scan with false. For example, a uPhase of 5 checks only m_dTRH and m_dTRH2 of each tap.
        /// </summary>
        private bool bAre_all_H_taps_tested(ushort uPhase)
        {
            bool bAll_tested = true;

            foreach (clsTapData cTD in m_clsDF.m_clsaTapData)
            {
                if ((uPhase & 1) != 0)
                {
                    if (cTD.m_dTRH == -100000.0D)
                    {
                        bAll_tested = false;
                        break;
                    }
                }

                if ((uPhase & 2) != 0)
                {
                    if (cTD.m_dTRH1 == -100000.0D)
                    {
                        bAll_tested = false;
                        break;
                    }
                }

                if ((uPhase & 4) != 0)
                {
                    if (cTD.m_dTRH2 == -100000.0D)
                    {
                        bAll_tested = false;
                        break;
                    }
                }

                // When the tap test sequence is "X", only the first tap record is examined.
                if (m_clsCF.m_strTapSideTestSequence == "X")
                {
                    break;
                }
            }

            return bAll_tested;
        }

        /// <summary>
        /// Mirror of bAre_all_H_taps_tested for the X resistances. Here the sequence "H" limits the
        /// scan to the first tap record.
        /// </summary>
        private bool bAre_all_X_taps_tested(ushort uPhase)
        {
            bool bAll_tested = true;

            foreach (clsTapData cTD in m_clsDF.m_clsaTapData)
            {
                if ((uPhase & 1) != 0)
                {
                    if (cTD.m_dTRX == -100000.0D)
                    {
                        bAll_tested = false;
                        break;
                    }
                }

                if ((uPhase & 2) != 0)
                {
                    if (cTD.m_dTRX1 == -100000.0D)
                    {
                        bAll_tested = false;
                        break;
                    }
                }

                if ((uPhase & 4) != 0)
                {
                    if (cTD.m_dTRX2 == -100000.0D)
                    {
                        bAll_tested = false;
                        break;
                    }
                }

                if (m_clsCF.m_strTapSideTestSequence == "H")
                {
                    break;
                }
            }

            return bAll_tested;
        }

        /// <summary>
        /// Runs only while the measurement is in setup or termination, no ADC calibration is
        /// running, the form is connected and the top panel is ready.
        /// </summary>
        private void tmrReqRemSts_Tick(object sender, EventArgs e)
        {
            if (m_clsMeasRes.m_bInSetup || m_clsMeasRes.m_bInTerm)
            {
                if (!Program.clsFnc.m_bCalibratingADC)
                {
                    if (m_bConnected)
                    {
                        if (m_b250TopPanelReady)
                        {
                            // A cleared interlock cancels the test, and no status is requested on
                            // that tick.
                            if (!Program.s_clsIO.m_b250InterLock)
                            {
                                Program.m_bCancelTest = true;
                                return;
                            }

                            // Sets the request only when none is pending, so repeated ticks do not
                            // log or request again.
                            if (!Program.s_clsIO.m_b250RequestStatus)
                            {
                                clsLog.vLog("tmrReqRemSts_Tick: request status");
                                Program.s_clsIO.m_b250RequestStatus = true;
                            }
                        }
                    }
                }
            }
        }


        private void tmrRemLampErr_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Hides the winding-selection help label and moves every H and X column label and box up
        /// by its height plus 5. For example, a 40-pixel label moves each control up 45 pixels.
        /// </summary>
        private void vAdjust_form_for_small_screen()
        {
            int iAdjustLoc = 0;
            lblHlpSelectWinding.Enabled = false;
            lblHlpSelectWinding.Visible = false;
            iAdjustLoc = lblHlpSelectWinding.Height + 5;


            lblH.Top = lblH.Top - iAdjustLoc;
            lblRHTitle.Top = lblRHTitle.Top - iAdjustLoc;
            lblHNum.Top = lblHNum.Top - iAdjustLoc;
            lblHTap.Top = lblHTap.Top - iAdjustLoc;
            lblHI.Top = lblHI.Top - iAdjustLoc;
            lblRh.Top = lblRh.Top - iAdjustLoc;
            lblRh1.Top = lblRh1.Top - iAdjustLoc;
            lblRh2.Top = lblRh2.Top - iAdjustLoc;
            lblRhStability.Top = lblRhStability.Top - iAdjustLoc;
            lblHMakeBreak.Top = lblHMakeBreak.Top - iAdjustLoc;
            txtHNum.Top = txtHNum.Top - iAdjustLoc;
            txtHTap.Top = txtHTap.Top - iAdjustLoc;
            txtHI.Top = txtHI.Top - iAdjustLoc;
            txtRh.Top = txtRh.Top - iAdjustLoc;
            txtRh1.Top = txtRh1.Top - iAdjustLoc;
            txtRh2.Top = txtRh2.Top - iAdjustLoc;
            txtRhStability.Top = txtRhStability.Top - iAdjustLoc;
            txtHBreakB4Make.Top = txtHBreakB4Make.Top - iAdjustLoc;
            txtH1BreakB4Make.Top = txtH1BreakB4Make.Top - iAdjustLoc;
            txtH2BreakB4Make.Top = txtH2BreakB4Make.Top - iAdjustLoc;
            lblX.Top = lblX.Top - iAdjustLoc;
            lblRXTitle.Top = lblRXTitle.Top - iAdjustLoc;
            lblXNum.Top = lblXNum.Top - iAdjustLoc;
            lblXTap.Top = lblXTap.Top - iAdjustLoc;
            lblXI.Top = lblXI.Top - iAdjustLoc;
            lblRx.Top = lblRx.Top - iAdjustLoc;
            lblRx1.Top = lblRx1.Top - iAdjustLoc;
            lblRx2.Top = lblRx2.Top - iAdjustLoc;
            lblRxStability.Top = lblRxStability.Top - iAdjustLoc;
            lblXMakeBreak.Top = lblXMakeBreak.Top - iAdjustLoc;
            txtXNum.Top = txtXNum.Top - iAdjustLoc;
            txtXTap.Top = txtXTap.Top - iAdjustLoc;
            txtXI.Top = txtXI.Top - iAdjustLoc;
            txtRx.Top = txtRx.Top - iAdjustLoc;
            txtRx1.Top = txtRx1.Top - iAdjustLoc;
            txtRx2.Top = txtRx2.Top - iAdjustLoc;
            txtRxStability.Top = txtRxStability.Top - iAdjustLoc;
            txtXBreakB4Make.Top = txtXBreakB4Make.Top - iAdjustLoc;
            txtX1BreakB4Make.Top = txtX1BreakB4Make.Top - iAdjustLoc;
            txtX2BreakB4Make.Top = txtX2BreakB4Make.Top - iAdjustLoc;
        }

        /// <summary>
        /// Stops the monitor thread and runs the resistance thread in discharge-only mode, waiting
        /// on the UI thread until it finishes. It then clears the discharge and setup-skip flags
        /// and restarts the idle thread.
        /// </summary>
        private void vDischarge_only_taps()
        {
            vStop_monitor_thread();
            m_clsMeasRes.m_bDischargeOnly = true;
            vRun_thread();
            // Sleeps 100 ms per pass and pumps messages so that the worker's Invoke calls can run.
            // Without DoEvents, the worker and this loop would wait on each other.
            do
            {
                Thread.Sleep((int)c_TimerInterval);
                Application.DoEvents(); //Let InvokeRequired messages run
            } while (!m_bResistanceThreadDone);

            m_clsMeasRes.m_bDischargeOnly = false;
            m_clsMeasRes.m_bSkipMeasSetup = false;
            // Termination is skipped only on the last tap. For example, with 4 taps, index 3 skips
            // it and indexes 0 to 2 do not.
            if (m_iTapIndex < (m_clsCF.m_iNumTaps - 1))
            {
                m_clsMeasRes.m_bSkipMeasTerm = false;
            }
            else
            {
                m_clsMeasRes.m_bSkipMeasTerm = true;
            }

            m_bNextPrev = false;

            clsLog.vLog("vDischarge_only_taps: Start idle thread.");
            m_IdleThread = new Thread(IdleThreadProc);
            m_IdleThread.Start();
        }

        /// <summary>
        /// True only when there are several taps and all three resistance column titles on the tap
        /// side have text.
        /// </summary>
        private bool bIs_three_phase_with_taps()
        {
            bool bPhase = false;
            if (m_clsCF.m_iNumTaps > 1)
            {
                if (m_clsCF.m_bTapSideH)
                {
                    if ((lblRh.Text != "") && (lblRh1.Text != "") && (lblRh2.Text != ""))
                    {
                        bPhase = true;
                    }
                }
                else
                {
                    if ((lblRx.Text != "") && (lblRx1.Text != "") && (lblRx2.Text != ""))
                    {
                        bPhase = true;
                    }
                }
            }

            return bPhase;
        }

        /// <summary>
        /// Applies test-button requests raised by the measurement side. With no remote, the button
        /// text follows the mode: change tap while monitoring or running past setup, and save
        /// results while measuring. Enabling still requires that no setting popup is open.
        /// </summary>
        private void vSet_form_field(object obj, MTORWSetFrmFldEventArgs e)
        {
            switch (e.m_eSetFrmFld)
            {
                case eSetFormField.TEST_BUTTON_ENABLE:
                    if (e.m_bEnable)
                    {
                        if (!Program.s_clsIO.m_b250HaveRemote)
                        {
                            // The thread counts as running past setup when it is not done and the
                            // measurement is no longer in setup.
                            if ((m_bMonitor) || (!m_bResistanceThreadDone && !m_clsMeasRes.m_bInSetup))
                            {
                                if (m_clsCF.m_iNumTaps > 1)
                                {
                                    SetPropText(Program.s_clsLang.strGet_text(eLanguageID.CHANGE_TAP), btnTest);
                                }

                                // The state before enabling is saved so that focus moves to
                                // btnTest only when the button has just changed from disabled.
                                bool bBtn = btnTest.Enabled;
                                if (m_eSettingChg == eSettingChange.None)
                                {
                                    SetProp(e.m_bEnable, 1, eControlProp.FP_ENABLE, btnTest);
                                }

                                if (!bBtn)
                                {
                                    SetProp(e.m_bEnable, 0, eControlProp.FP_FOCUS, btnTest);
                                }
                            }
                            else if (m_clsMeasRes.m_bMeasureResistance)
                            {
                                SetPropText(Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS), btnTest);
                            }
                        }
                    }

                    // Runs whatever the remote state or e.m_bEnable. Once all first resistances
                    // are in, the button's enabled state follows e.m_bEnable, so false disables
                    // it.
                    if (!(m_clsMeasRes.m_bInSetup) && m_clsMeasRes.m_bMeasureResistance &&
                        m_bGotAllFirstResistances)
                    {
                        SetProp(e.m_bEnable, 1, eControlProp.FP_ENABLE, btnTest);
                    }

                    break;

                case eSetFormField.TEST_BUTTON_FOCUS:
                    if (!m_bMonitor && m_bResistanceThreadDone)
                    {
                        SetProp(e.m_bEnable, 0, eControlProp.FP_FOCUS, btnTest);
                    }

                    break;

                // Like TEST_BUTTON_ENABLE, but it does not check m_eSettingChg and focuses the
                // button only under the final condition.
                case eSetFormField.TEST_BUTTON_ENABLE_FOCUS:
                    if (e.m_bEnable)
                    {
                        if (!Program.s_clsIO.m_b250HaveRemote)
                        {
                            if (m_bMonitor)
                            {
                                if (m_clsCF.m_iNumTaps > 1)
                                {
                                    SetPropText(Program.s_clsLang.strGet_text(eLanguageID.CHANGE_TAP), btnTest);
                                }
                            }
                            else if (m_clsMeasRes.m_bMeasureResistance)
                            {
                                SetPropText(Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS), btnTest);
                            }
                        }
                    }

                    if (!(m_clsMeasRes.m_bInSetup) && m_clsMeasRes.m_bMeasureResistance &&
                        m_bGotAllFirstResistances)
                    {
                        SetProp(e.m_bEnable, 1, eControlProp.FP_ENABLE, btnTest);
                        SetProp(e.m_bEnable, 0, eControlProp.FP_FOCUS, btnTest);
                    }

                    break;

                case eSetFormField.SIM_REMOTE_PRESSED:
                    break;


                default:
                    break;
            }
        }

        /// <summary>
        /// In simulation only, this toggles the simulated remote presence and the remote test lamp
        /// flag together, so the two always match.
        /// </summary>
        private void lblRemoteDetectedTitle_Click(object sender, EventArgs e)
        {
            if (clsLibMain.s_clsSim.m_iSimulate != 0)
            {
                if (clsLibMain.s_clsSim.m_bSimHaveRemote)
                {
                    clsLibMain.s_clsSim.m_bSimHaveRemote = false;
                    Program.clsRW.m_bHaveRemTestLamp = false;
                }
                else
                {
                    clsLibMain.s_clsSim.m_bSimHaveRemote = true;
                    Program.clsRW.m_bHaveRemTestLamp = true;
                }
            }
        }

        /// <summary>
        /// In simulation only, this marks the simulated remote as pressed.
        /// </summary>
        private void lblRemoteDetected_Click(object sender, EventArgs e)
        {
            if (clsLibMain.s_clsSim.m_iSimulate != 0)
            {
                clsLibMain.s_clsSim.m_bSimRemotePressed = true;
            }
        }

        /// <summary>
        /// Validates the command file settings, copies them into the program configuration and
        /// writes the configuration. It returns true if any setting was in error, adds one status
        /// line per reported error, and puts defaults in place of out-of-range values.
        /// </summary>
        private bool bProcess_cmd_settings()
        {
            bool bErr = false;

            vUse_recommended_currents();
            if (m_clsCF.m_bSettHaveMaxCurrent)
            {
                // The validator returns the error flag and may adjust the current through ref
                // before it is stored in text form.
                m_clsCF.m_bSettErrMaxCurrent = Program.clsFnc.bValidate_test_current(m_clsCF.MTOType, ref m_clsCF.m_fMaxCurrent);

                Program.s_clsCfg.m_fMaxCurrent = m_clsCF.m_fMaxCurrent;
                Program.s_clsCfg.m_strCurrentLevel = m_clsCF.m_fMaxCurrent.ToString("N2", Program.s_nfiUS);
                Program.s_clsCfg.m_strMaxCurrent = Program.s_clsCfg.m_strCurrentLevel;
            }

            if (m_clsCF.m_bSettHaveAutoPgmClose)
            {
                // A bad automatic close setting falls back to closing automatically.
                if (m_clsCF.m_bSettErrAutoPgmClose)
                {
                    m_clsCF.m_bAutoPgmClose = true;
                }

                Program.s_clsCfg.m_bAutoPgmClose = m_clsCF.m_bAutoPgmClose;
            }
            else
            {
                m_clsCF.m_bAutoPgmClose = Program.s_clsCfg.m_bAutoPgmClose;
            }

            if (m_clsCF.m_bSettHaveResTimLim)
            {
                // Limits outside 2 to 100 seconds become 5. For example, 150 is stored as 5, the
                // millisecond value becomes 5000, and the error flag is set.
                if ((m_clsCF.m_uiResTimLim < 2) || (m_clsCF.m_uiResTimLim > 100))
                {
                    m_clsCF.m_uiResTimLim = 5;
                    m_clsCF.m_bSettErrResTimLim = true;
                }

                Program.s_clsCfg.m_uiResTimLim = m_clsCF.m_uiResTimLim;
                Program.s_clsCfg.m_uiResTimLimMSec = Program.s_clsCfg.m_uiResTimLim * 1000;
            }

            if (m_clsCF.m_bSettHaveResStabLevel)
            {
                Program.s_clsCfg.m_bLastDigitPct = m_clsCF.m_bLastDigitPct;
            }
            else
            {
                // Without a stability setting in the command file, percent mode at 99.5 is used.
                Program.s_clsCfg.m_bLastDigitPct = false;
                m_clsCF.m_bLastDigitPct = false;
                m_clsCF.m_dStabLevel = 99.5D;
            }

            if (m_clsCF.m_bLastDigitPct)
            {
                // Last-digit mode accepts 0 to 9; anything else becomes 0 and is flagged.
                if ((m_clsCF.m_dStabLevel < 0.0D) || (m_clsCF.m_dStabLevel > 9.0D))
                {
                    m_clsCF.m_dStabLevel = 0.0D;
                    m_clsCF.m_bSettErrResStabLevel = true;
                }

                // The cast drops any fraction, so 3.7 would be stored as 3.
                Program.s_clsCfg.m_uStabLevelLastDig = (ushort)m_clsCF.m_dStabLevel;
                Program.s_clsCfg.m_strResStabLevelLastDig = m_clsCF.m_dStabLevel.ToString();
                m_strResStabLevelLastDig = Program.s_clsCfg.m_strResStabLevelLastDig;
                m_uSelStabilityLastDig = Program.s_clsCfg.m_uStabLevelLastDig;
            }

            else
            {
                // Percent mode accepts 99.5 to 100; anything else becomes 99.5 and is flagged.
                if ((m_clsCF.m_dStabLevel < 99.5D) || (m_clsCF.m_dStabLevel > 100.00D))
                {
                    m_clsCF.m_dStabLevel = 99.5D;
                    m_clsCF.m_bSettErrResStabLevel = true;
                }

                Program.s_clsCfg.m_dStabLevelPct = m_clsCF.m_dStabLevel;
                Program.s_clsCfg.m_strResStabLevelPct = strFormat_stability_pct(m_clsCF.m_dStabLevel, false);
                m_strResStabLevelPct = Program.s_clsCfg.m_strResStabLevelPct;
                m_dSelStabilityPct = Program.s_clsCfg.m_dStabLevelPct;
            }

            // One picture box gets the selected image and the other the cleared one, showing which
            // stability mode is active.
            SetProp(Program.s_clsCfg.m_bLastDigitPct, 4, eControlProp.FP_IMAGE,
                pbxLastDigitStability);
            SetProp((!Program.s_clsCfg.m_bLastDigitPct), 4, eControlProp.FP_IMAGE,
                pbxPctStability);


            if (m_clsCF.m_bSettHaveBkB4MkTransSens)
            {
                m_clsCF.m_bSettErrBkB4MkTransSens =
                    Program.clsFnc.bValidate_BB4M_sensitivity(ref m_clsCF.m_uiBkB4MkTransSens,
                        ref Program.s_clsCfg.m_strBkB4MkTransSensDisplay);
                Program.s_clsCfg.m_uiBkB4MkTransSens = m_clsCF.m_uiBkB4MkTransSens;
            }

            if (m_clsCF.m_bSettHaveAutoDataRec)
            {
                Program.s_clsCfg.m_bAutoDataRec = m_clsCF.m_bAutoDataRec;
                m_bAutoDataRecord = m_clsCF.m_bAutoDataRec;
            }

            // The result is true if any error flag is set; the checks stop at the first one found.
            bErr = m_clsCF.m_bSettErrMaxCurrent;
            if (!(bErr))
            {
                bErr = m_clsCF.m_bSettErrResStabLevel;
            }

            if (!(bErr))
            {
                bErr = m_clsCF.m_bSettErrResTimLim;
            }

            if (!(bErr))
            {
                bErr = m_clsCF.m_bSettErrAutoPgmClose;
            }

            if (!(bErr))
            {
                bErr = m_clsCF.m_bSettErrBkB4MkTransSens;
            }

            if (!(bErr))
            {
                bErr = m_clsCF.m_bSettErrAutoDataRec;
            }

            if (m_clsCF.m_bSettErrMaxCurrent)
            {
                vAdd_test_status("CmdFile ERROR: Max current = " + m_clsCF.m_strMaxCurrentOrig);
            }

            if (m_clsCF.m_bSettErrAutoPgmClose)
            {
                vAdd_test_status("CmdFile ERROR: Auto Pgm Close = " + m_clsCF.m_strAutoPgmCloseOrig);
            }

            if (m_clsCF.m_bSettErrResTimLim)
            {
                vAdd_test_status("CmdFile ERROR: Res Time Limit = " + m_clsCF.m_strResTimLimOrig);
            }

            if (m_clsCF.m_bSettErrResStabLevel)
            {
                vAdd_test_status("CmdFile ERROR: Res Stability level = " + m_clsCF.m_strStabLevelOrig);
            }

            if (m_clsCF.m_bSettErrBkB4MkTransSens)
            {
                vAdd_test_status("CmdFile ERROR: BBRM Sensitivity = " + m_clsCF.m_strBkB4MkTransSensOrig);
            }

            // The configuration is written whether or not any setting changed or failed.
            Program.s_clsCfg.bWrite();

            return (bErr);
        }

        /// <summary>
        /// Shows a warning that lists one localized name per setting in error; nothing happens when
        /// bErr is false.
        /// </summary>
        private void vProcess_cmd_settings(bool bErr)
        {
            string strMsg;

            if (bErr)
            {
                strMsg = Program.s_clsLang.strGet_text(eLanguageID.CMD_FILE_SETTINGS_ERR1) + "\n" +
                         Program.s_clsLang.strGet_text(eLanguageID.VERIFY_SETTINGS) + "\n\n" +
                         Program.s_clsLang.strGet_text(eLanguageID.SETTINGS_IN_ERROR) + "\n";

                if (m_clsCF.m_bSettErrMaxCurrent)
                {
                    strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.CURRENT);
                }

                if (m_clsCF.m_bSettErrAutoPgmClose)
                {
                    strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.CLOSE_WHEN_COMPLETE);
                }

                if (m_clsCF.m_bSettErrResStabLevel)
                {
                    strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.PCT_STABILITY);
                }

                if (m_clsCF.m_bSettErrResTimLim)
                {
                    strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.TIME_FOR_STABLE_READING);
                }

                if (m_clsCF.m_bSettErrBkB4MkTransSens)
                {
                    strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.BRKB4MAK_SENS);
                }

                if (m_clsCF.m_bSettErrAutoDataRec)
                {
                    strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.AUTO_DATA_REC);
                }

                Program.eShowMsgBox(strMsg, MMessageBox.eMBMsgType.WARNING, MMessageBox.eMBButtons.OK);
            }
        }

        /// <summary>
        /// Sends the current control level to the measurement object and the instrument, then sends
        /// the break-before-make settings. Each error is displayed, and the second write runs even
        /// if the first failed.
        /// </summary>
        private void vUpdate_MTO()
        {
            eError iErr = eError.ERR_NONE;

            if (m_clsMeasRes != null)
            {
                m_clsMeasRes.m_uIControl = m_uIControl;
            }

            iErr = Program.clsRW.iSet_current_level(m_uIControl);
            if (iErr != eError.ERR_NONE)
            {
                vDisplay_error(iErr, true);
            }

            iErr = Program.clsFnc.iWrite_MTO_breakb4make(Program.s_clsCfg.m_uiBkB4MkTransSens,
                Program.s_clsCfg.m_uBreakB4MakeBit);
            if (iErr != eError.ERR_NONE)
            {
                vDisplay_error(iErr, true);
            }
        }


        /// <summary>
        /// Fires when a settings popup is removed. It tells the popups apart by comparing the
        /// control name with their type names, applies the new value for the open setting, saves
        /// both files, and then disposes the popup.
        /// </summary>
        private void Control_Removed(object sender, ControlEventArgs e)
        {
            bool bClosedByEnterKey = false;
            ctrlSelectValue cSelValue;
            ctrlSelectItem cSelItem;
            eLanguageID eCurrentMsgID;

            eError iErr = 0;

            if (e.Control.Name == typeof(ctrlSelectValue).Name)
            {
                cSelValue = (ctrlSelectValue)e.Control;
                bClosedByEnterKey = cSelValue.ClosedByEnterKey;
                // A value popup closed without a new value changes nothing and writes nothing.
                if (cSelValue.HaveNewValue)
                {
                    if (m_eSettingChg == eSettingChange.ResistanceStableTime)
                    {
                        Program.s_clsCfg.m_uiResTimLim = (uint)cSelValue.Value;
                        m_clsCF.m_uiResTimLim = Program.s_clsCfg.m_uiResTimLim;

                        btnStableTime.Text = cSelValue.Value.ToString() + " " +
                                             Program.s_clsLang.strGet_text(eLanguageID.SECONDS_ABBREV);

                        Program.s_clsCfg.m_uiResTimLimMSec = (Program.s_clsCfg.m_uiResTimLim * 1000);
                    }

                    // Saves the configuration and the command file so that both hold the same
                    // value.
                    Program.s_clsCfg.bWrite();
                    m_clsCF.bWriteCmd(null);
                    m_clsCF.bWriteCmdReady();
                }
            }
            else if (e.Control.Name == typeof(ctrlSelectItem).Name)
            {
                cSelItem = (ctrlSelectItem)e.Control;
                bClosedByEnterKey = cSelItem.ClosedByEnterKey;
                switch (m_eSettingChg)
                {
                    case eSettingChange.Current:
                        float fCurrent;


                        // Formats the current as "N2" with US formatting and parses it back, so
                        // the stored number matches its text. For example, 2.5 becomes "2.50".
                        fCurrent = clsMConvert.fConvert_to_single(cSelItem.SelItem);
                        Program.s_clsCfg.m_strCurrentLevel = fCurrent.ToString("N2", Program.s_nfiUS);
                        Program.s_clsCfg.m_fMaxCurrent = clsMConvert.fConvert_to_single_US(Program.s_clsCfg.m_strCurrentLevel);
                        Program.s_clsCfg.m_strMaxCurrent = Program.s_clsCfg.m_strCurrentLevel;

                        m_clsCF.m_fMaxCurrent = Program.s_clsCfg.m_fMaxCurrent;

                        SetPropText(Program.clsFnc.strGet_title_current(), btnCurrent);

                        // The new current is turned into a control level, then the title and the
                        // control level setup are refreshed.
                        m_uIControl = Program.clsFnc.uGet_current_ctrl_level(Program.s_clsCfg.m_strCurrentLevel, out eCurrentMsgID);
                        m_clsMeasRes.m_uIControl = m_uIControl;
                        vDisplay_title();
                        vSetup_current_control_level();
                        break;

                    case eSettingChange.BreakMakeSensitivity:
                        string strSel = cSelItem.SelItem;
                        // An entry that does not start with a digit turns the sensitivity off: the
                        // value becomes 0 and the display reads "Off".
                        if (Char.IsDigit(strSel[0]))
                        {
                            Program.s_clsCfg.m_uiBkB4MkTransSens = clsMConvert.uiConvert_to_uint(strSel);
                            Program.s_clsCfg.m_strBkB4MkTransSensDisplay = Program.s_clsCfg.m_uiBkB4MkTransSens + " " + Program.s_clsLang.strGet_text(eLanguageID.MSEC);
                        }
                        else
                        {
                            Program.s_clsCfg.m_uiBkB4MkTransSens = 0;
                            Program.s_clsCfg.m_strBkB4MkTransSensDisplay = "Off";
                        }

                        m_clsCF.m_uiBkB4MkTransSens = Program.s_clsCfg.m_uiBkB4MkTransSens;
                        btnMakeBreak.Text = cSelItem.SelItem;

                        iErr = Program.clsFnc.iWrite_MTO_breakb4make(Program.s_clsCfg.m_uiBkB4MkTransSens, Program.s_clsCfg.m_uBreakB4MakeBit);

                        if (iErr != eError.ERR_NONE)
                        {
                            Program.eShowMsgBox(Program.s_clsErr.strGet_error(iErr), MMessageBox.eMBMsgType.WARNING, MMessageBox.eMBButtons.OK);
                        }

                        break;

                    case eSettingChange.Stability:
                        // Only the stability of the active mode is updated, and it is also copied
                        // into the command file's stability level.
                        if (m_clsCF.m_bLastDigitPct)
                        {
                            m_uSelStabilityLastDig = clsMConvert.uConvert_to_ushort(cSelItem.SelItem);
                            m_strResStabLevelLastDig = cSelItem.SelItem;
                            Program.s_clsCfg.m_strResStabLevelLastDig = m_strResStabLevelLastDig;
                            Program.s_clsCfg.m_uStabLevelLastDig = m_uSelStabilityLastDig;
                            m_clsCF.m_dStabLevel = m_uSelStabilityLastDig;
                        }
                        else
                        {
                            m_dSelStabilityPct = clsMConvert.dConvert_to_double(cSelItem.SelItem);
                            m_strResStabLevelPct = cSelItem.SelItem;
                            Program.s_clsCfg.m_strResStabLevelPct = m_strResStabLevelPct;
                            Program.s_clsCfg.m_dStabLevelPct = m_dSelStabilityPct;
                            m_clsCF.m_dStabLevel = m_dSelStabilityPct;
                        }

                        vShow_stability();

                        break;
                }

                // Both files are written on every item popup close, whether or not the choice
                // changed.
                Program.s_clsCfg.bWrite();
                m_clsCF.bWriteCmd(null);
                m_clsCF.bWriteCmdReady();
            }

            vRemove_control(e.Control, bClosedByEnterKey);
        }

        /// <summary>
        /// Unhooks the handler, removes and disposes the popup, and ends the setting change. Then
        /// it restores btnTest's enabled state.
        /// </summary>
        private void vRemove_control(Control ctrl, bool bClosedByEnterKey)
        {
            if (ctrl != null)
            {
                // Unhooking first means the disposed popup no longer routes removal events into
                // Control_Removed.
                ctrl.ControlRemoved -= Control_Removed;
                Controls.Remove(ctrl);
                ctrl.Dispose();
                m_eSettingChg = eSettingChange.None;

                // Focus returns to the button that opened the popup only when it was closed with
                // Enter and such a button is known; otherwise btnTest gets focus.
                if ((!bClosedByEnterKey) || (m_btnActiveButton == null))
                {
                    SetProp(m_bBtnTestEnabled, 0, eControlProp.FP_ENABLE, btnTest);
                    SetProp(true, 0, eControlProp.FP_FOCUS, btnTest);
                    m_btnActiveButton = null;
                }
                else
                {
                    SetProp(m_bBtnTestEnabled, 0, eControlProp.FP_ENABLE, btnTest);
                    m_btnActiveButton.Enabled = true;
                    m_btnActiveButton.Focus();
                }
            }
        }

        /// <summary>
        /// Opens the stability list when a setting change is allowed. Clicking again while the
        /// stability list is open closes it.
        /// </summary>
        private void btnStability_Click(object sender, EventArgs e)
        {
            string[] straItems = null;
            int iInitSelItem = 0;

            if (bSetting_chg_ok())
            {
                SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                m_eSettingChg = eSettingChange.Stability;
                m_btnActiveButton = btnStability;
                if (m_clsCF.m_bLastDigitPct)
                {
                    if (!(Program.s_clsCfg.bGet_stability_last_digits(out straItems)))
                    {
                        clsLog.vLog("Last digit stability not in config file, using default items.");
                    }

                    // In last-digit mode the initial item is chosen by position. For example,
                    // level 3 selects the fourth entry, whatever its text.
                    for (iInitSelItem = 0; iInitSelItem < straItems.Length; iInitSelItem++)
                    {
                        if (iInitSelItem == (ushort)m_clsCF.m_dStabLevel)
                        {
                            break;
                        }
                    }

                    // If no item matches, the sixth item (index 5) is selected.
                    if (iInitSelItem >= straItems.Length)
                    {
                        iInitSelItem = 5;
                    }
                }
                else
                {
                    if (!(Program.s_clsCfg.bGet_stability_percents(out straItems)))
                    {
                        clsLog.vLog("Percent stability not in config file, using default items.");
                    }

                    for (iInitSelItem = 0; iInitSelItem < straItems.Length; iInitSelItem++)
                    {
                        // In percent mode an item must equal the level exactly after conversion to
                        // double.
                        if (clsMConvert.dConvert_to_double(straItems[iInitSelItem]) == m_clsCF.m_dStabLevel)
                        {
                            break;
                        }
                    }

                    if (iInitSelItem >= straItems.Length)
                    {
                        iInitSelItem = 5;
                    }
                }

                m_ctrlSelItem = new ctrlSelectItem();
                m_ctrlSelItem.ControlRemoved += Control_Removed;
                m_ctrlSelItem.ParentHeight = btnStability.Height;
                // The button sits inside the group box, so the group box offset is added to place
                // the popup just below the button on the form.
                m_ctrlSelItem.InitialLocation = new Point(btnStability.Left + grpbxTestSetupSettings.Left,
                    btnStability.Bottom + grpbxTestSetupSettings.Top);
                m_ctrlSelItem.ParentRight = Right;
                m_ctrlSelItem.vSet_items(straItems, iInitSelItem);
                vAdd_control(m_ctrlSelItem);
            }
            else if (m_eSettingChg == eSettingChange.Stability)
            {
                vRemove_control(m_ctrlSelItem, m_ctrlSelItem.ClosedByEnterKey);
            }
        }

        /// <summary>
        /// Opens a whole-second value popup limited to 2 to 100 seconds, seeded with the current
        /// limit clamped to that range. When no change can start, the click either returns focus or
        /// closes the open stable-time popup.
        /// </summary>
        private void btnStableTime_Click(object sender, EventArgs e)
        {
            if (bSetting_chg_ok())
            {
                SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                m_eSettingChg = eSettingChange.ResistanceStableTime;
                m_btnActiveButton = btnStableTime;
                m_ctrlSelValue = new ctrlSelectValue();
                m_ctrlSelValue.ControlRemoved += Control_Removed;
                m_ctrlSelValue.InitialLocation = new Point(
                    grpbxTestSetupSettings.Left + btnStableTime.Left,
                    grpbxTestSetupSettings.Top + btnStableTime.Bottom);
                m_ctrlSelValue.ParentRight = grpbxTestSetupSettings.Left + btnStableTime.Right;
                m_ctrlSelValue.Units = Program.s_clsLang.strGet_text(eLanguageID.SECONDS_ABBREV);
                m_ctrlSelValue.MinValue = 2.00;
                m_ctrlSelValue.MaxValue = 100.00;
                m_ctrlSelValue.NumDecimalPlaces = 0;

                if (Program.s_clsCfg.m_uiResTimLim < 2)
                {
                    m_ctrlSelValue.Value = 2.00;
                }
                else if (Program.s_clsCfg.m_uiResTimLim > 100)
                {
                    m_ctrlSelValue.Value = 100.00;
                }
                else
                {
                    m_ctrlSelValue.Value = Program.s_clsCfg.m_uiResTimLim;
                }

                vAdd_control(m_ctrlSelValue);
            }
            else
            {
                // When connected and no popup is open, focus goes back to the test button or, if
                // it had focus, the cancel button.
                if ((m_bConnected) && (m_eSettingChg == eSettingChange.None))
                {
                    if (!m_bCancelButtonHasFocus)
                    {
                        SetProp(true, 0, eControlProp.FP_FOCUS, btnTest);
                    }
                    else
                    {
                        SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
                    }
                }
                else if (m_eSettingChg == eSettingChange.ResistanceStableTime)
                {
                    vRemove_control(m_ctrlSelValue, m_ctrlSelValue.ClosedByEnterKey);
                }
            }
        }

        private void btnCurrent_Click(object sender, EventArgs e)
        {
            vSelect_current();
        }

        /// <summary>
        /// Opens the break-before-make sensitivity list and preselects the configured value.
        /// Clicking again while it is open closes it.
        /// </summary>
        private void btnMakeBreak_Click(object sender, EventArgs e)
        {
            string[] straItems = null;
            int iInitSelItem = 0;

            if (bSetting_chg_ok())
            {
                SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                m_eSettingChg = eSettingChange.BreakMakeSensitivity;
                m_btnActiveButton = btnMakeBreak;
                if (!(Program.s_clsCfg.bGet_break_before_make_sensitivities(out straItems)))
                {
                    clsLog.vLog("Break before make sensitivities not in config file.");
                    // Without a list in the configuration, the only choice is the current value.
                    straItems = new string[] { Program.s_clsCfg.m_uiBkB4MkTransSens.ToString() };
                }

                for (iInitSelItem = 0; iInitSelItem < straItems.Length; iInitSelItem++)
                {
                    if (clsMConvert.uiConvert_to_uint(straItems[iInitSelItem]) == Program.s_clsCfg.m_uiBkB4MkTransSens)
                    {
                        break;
                    }
                }

                // An unmatched sensitivity selects the first item.
                if (iInitSelItem >= straItems.Length)
                {
                    iInitSelItem = 0;
                }

                m_ctrlSelItem = new ctrlSelectItem();
                m_ctrlSelItem.ControlRemoved += Control_Removed;
                m_ctrlSelItem.ParentHeight = btnMakeBreak.Height;
                m_ctrlSelItem.InitialLocation = new Point(grpbxTestSetupSettings.Left + btnMakeBreak.Left,
                    grpbxTestSetupSettings.Top + btnMakeBreak.Bottom);
                m_ctrlSelItem.ParentRight = grpbxTestSetupSettings.Left + btnMakeBreak.Right;
                m_ctrlSelItem.vSet_items(straItems, iInitSelItem);
                vAdd_control(m_ctrlSelItem);
            }
            else if (m_eSettingChg == eSettingChange.BreakMakeSensitivity)
            {
                vRemove_control(m_ctrlSelItem, m_ctrlSelItem.ClosedByEnterKey);
            }
        }
    }
}
