/*
 * Records measured winding resistances into the current tap's data and shows them on screen, and
 * manages what the form displays and how it reacts while a tap-changer resistance test runs.
 * Measurements are stored in `m_clsDF.m_clsaTapData[m_iTapIndex]`, in the slot picked by the
 * current H or X test part number, and then formatted and displayed. `vCancel_test` stops a
 * running test. It waits for discharge mode and for the monitor and idle threads, discharges when
 * needed, updates the remote lamps, then sets the button states and `m_etsTestState` for the next
 * step. The other methods localise captions, highlight the active columns from winding bitmasks,
 * add or strip '>' jumper markers on labels, work out the next tap index and map keystrokes to
 * test-part selection, focus movement and test or cancel.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DorroNix;

namespace PelroTo
{
    public partial class frmExtTest : System.Windows.Forms.Form
    {
        /// <summary>
        /// Stores `dMeas` in the current tap record and shows it formatted. The test part number
        /// picks the slot: 1 selects the base field (`m_dTRH`/`m_dTRX`), 2 the "1" field and 3 the
        /// "2" field, and that slot's status becomes `MS_GOOD`. For example, `eDT` = `MRD_RX` with
        /// `m_iTestPartX` = 2 writes `m_dTRX1` and `m_eMeasStsX1`. The WINDING_2 types write the
        /// same fields as their primary types, but choose the slot by `m_iTestPartWinding2H`/`X`.
        /// An `eDT` outside these four types does nothing.
        /// </summary>
        private void vCalc_display_resistance(eMTODataType eDT, double dMeas)
        {
            string strTemp;

            // For `MRD_RH` and `MRD_RX`, a part number outside 1–3 stores nothing, but the value
            // is still formatted and displayed.
            if (eDT == eMTODataType.MRD_RH)
            {
                if (m_iTestPartH == 1)
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dTRH = dMeas;
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsH = eMeasurementStatus.MS_GOOD;
                }
                else if (m_iTestPartH == 2)
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dTRH1 = dMeas;
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsH1 = eMeasurementStatus.MS_GOOD;
                }
                else if (m_iTestPartH == 3)
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dTRH2 = dMeas;
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsH2 = eMeasurementStatus.MS_GOOD;
                }
                // `strFmt_resistance` takes the unit by ref, so it must run first: it can update
                // `m_emuRH` from `dMeas` before `strFmt_value` formats with that unit.
                clsMMath.strFmt_resistance(dMeas, ref m_emuRH);
                strTemp = clsMMath.strFmt_value(dMeas, m_emuRH);
                vDisplay_form_data(strTemp, eMTODataType.MRD_RH);
            }
            else if (eDT == eMTODataType.MRD_RH_WINDING_2)
            {
                // Unlike the `MRD_RH` branch, any part number other than 1 or 2 (including 0 or 4)
                // falls through to the third slot, `m_dTRH2`.
                if (m_iTestPartWinding2H == 1)
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dTRH = dMeas;
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsH = eMeasurementStatus.MS_GOOD;
                }
                else if (m_iTestPartWinding2H == 2)
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dTRH1 = dMeas;
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsH1 = eMeasurementStatus.MS_GOOD;
                }
                else
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dTRH2 = dMeas;
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsH2 = eMeasurementStatus.MS_GOOD;
                }
                clsMMath.strFmt_resistance(dMeas, ref m_emuRH);
                strTemp = clsMMath.strFmt_value(dMeas, m_emuRH);
                vDisplay_form_data(strTemp, eMTODataType.MRD_RH_WINDING_2);
            }
            else if (eDT == eMTODataType.MRD_RX)
            {
                if (m_iTestPartX == 1)
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dTRX = dMeas;
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsX = eMeasurementStatus.MS_GOOD;
                }
                else if (m_iTestPartX == 2)
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dTRX1 = dMeas;
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsX1 = eMeasurementStatus.MS_GOOD;
                }
                else if (m_iTestPartX == 3)
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dTRX2 = dMeas;
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsX2 = eMeasurementStatus.MS_GOOD;
                }
                clsMMath.strFmt_resistance(dMeas, ref m_emuRX);
                strTemp = clsMMath.strFmt_value(dMeas, m_emuRX);
                vDisplay_form_data(strTemp, eMTODataType.MRD_RX);
            }
            else if (eDT == eMTODataType.MRD_RX_WINDING_2)
            {
                // Same as the H winding-2 case: any value other than 1 or 2 lands in `m_dTRX2`.
                if (m_iTestPartWinding2X == 1)
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dTRX = dMeas;
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsX = eMeasurementStatus.MS_GOOD;
                }
                else if (m_iTestPartWinding2X == 2)
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dTRX1 = dMeas;
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsX1 = eMeasurementStatus.MS_GOOD;
                }
                else
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dTRX2 = dMeas;
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsX2 = eMeasurementStatus.MS_GOOD;
                }
                clsMMath.strFmt_resistance(dMeas, ref m_emuRX);
                strTemp = clsMMath.strFmt_value(dMeas, m_emuRX);
                vDisplay_form_data(strTemp, eMTODataType.MRD_RX_WINDING_2);
            }
        }

        /// <summary>
        /// Each call builds a new bold Tahoma font at `fSize` points. `Font` is `IDisposable`, so
        /// the caller owns the returned object.
        /// </summary>
        private Font fntCreate_status_font(float fSize)
        {
            Font fntReturn;

            fntReturn = new Font("Tahoma", fSize, FontStyle.Bold);
            return fntReturn;
        }

        /// <summary>
        /// Fills the form's captions from the language table. It reads
        /// `m_iNumPhasesForTestingH`/`X` and `m_clsCF`, so those must be set before it runs.
        /// </summary>
        private void vSetup_text()
        {
            string strTemp;
            int iLoc;

            btnTest.Text = Program.s_clsLang.strGet_text(eLanguageID.TEST);
            btnCancelTest.Text = Program.s_clsLang.strGet_text(eLanguageID.EXIT);
            btnRepeat.Text = Program.s_clsLang.strGet_text(eLanguageID.PREV_TEST);
            btnContinue.Text = Program.s_clsLang.strGet_text(eLanguageID.NEXT_TEST);
            // The winding-selection help is shown only when either side has more than one phase to
            // choose from; otherwise the label is blanked.
            if (m_iNumPhasesForTestingH > 1 ||
                m_iNumPhasesForTestingX > 1)
            {
                lblHlpSelectWinding.Text = Program.s_clsLang.strGet_text(eLanguageID.HLP_SELECT_WINDINGS);
            }
            else
            {
                lblHlpSelectWinding.Text = "";
            }
            lblH.Text = Program.s_clsLang.strGet_text(eLanguageID.HIGH_VOLT_TEST);
            // The X-side caption reads tertiary or low voltage depending on the configuration's
            // tertiary flag.
            if (m_clsCF.m_bTertiary)
            {
                lblX.Text = Program.s_clsLang.strGet_text(eLanguageID.TERTIARY_VOLT_TEST);
            }
            else
            {
                lblX.Text = Program.s_clsLang.strGet_text(eLanguageID.LOW_VOLT_TEST);
            }
            lblRHTitle.Text = Program.s_clsLang.strGet_text(eLanguageID.MEASURED_RESISTANCE);
            lblRXTitle.Text = Program.s_clsLang.strGet_text(eLanguageID.MEASURED_RESISTANCE);
            lblHTap.Text = Program.s_clsLang.strGet_text(eLanguageID.TAP);
            lblXTap.Text = Program.s_clsLang.strGet_text(eLanguageID.TAP);
            strTemp = Program.s_clsLang.strGet_text(eLanguageID.MAKE_BREAK);
            // Splits the make/break caption after its first '/', keeping the slash on the first
            // line. A made-up "Make/Break" becomes "Make/" and "Break" on two lines. A slash at
            // index 0, or no slash at all, leaves the text on one line.
            iLoc = strTemp.IndexOf('/');
            if (iLoc > 0)
            {
                strTemp = strTemp.Substring(0, iLoc + 1) + "\n" + strTemp.Substring(iLoc + 1);
                lblXMakeBreak.Text = strTemp;
                lblHMakeBreak.Text = strTemp;
            }
            else
            {
                lblXMakeBreak.Text = Program.s_clsLang.strGet_text(eLanguageID.MAKE_BREAK);
                lblHMakeBreak.Text = Program.s_clsLang.strGet_text(eLanguageID.MAKE_BREAK);
            }
            vDisplay_stability();
            // These captions exist only on the large form layout, so they are set only when
            // `m_bLargeFormSize` is true.
            if (m_bLargeFormSize)
            {
                lblCurrentTitle.Text = Program.s_clsLang.strGet_text(eLanguageID.TEST_CURRENT);
                lblMakeBreakTitle.Text = Program.s_clsLang.strGet_text(eLanguageID.BRKB4MAK_SENS);
                lblAutoDataRecordTitle.Text = Program.s_clsLang.strGet_text(eLanguageID.AUTO_DATA_REC);
                lblReadiingStabilityIndicator.Text = Program.s_clsLang.strGet_text(eLanguageID.READING_STABILITY_INDICATOR);
                lblReadingStability.Text = Program.s_clsLang.strGet_text(eLanguageID.READING_STABILITY);
                lblAutoPgmClose.Text = Program.s_clsLang.strGet_text(eLanguageID.CLOSE_MEAS_WHEN_COMPLETE);
            }
        }

        /// <summary>
        /// Both stability labels show the last-digit or percent stability caption, chosen by the
        /// program-wide `s_clsCF.m_bLastDigitPct`. Updates go through `SetPropText` rather than
        /// direct assignment.
        /// </summary>
        private void vDisplay_stability()
        {
            if (Program.s_clsCF.m_bLastDigitPct)
            {
                SetPropText(Program.s_clsLang.strGet_text(eLanguageID.STABILITY_DIGIT), lblRhStability);
                SetPropText(Program.s_clsLang.strGet_text(eLanguageID.STABILITY_DIGIT), lblRxStability);
            }
            else
            {
                SetPropText(Program.s_clsLang.strGet_text(eLanguageID.STABILITY_PCT), lblRhStability);
                SetPropText(Program.s_clsLang.strGet_text(eLanguageID.STABILITY_PCT), lblRxStability);
            }
        }

        private void vSetup_current_control_level()
        {
            eLanguageID eLanguageLevel;

            // `uGet_current_ctrl_level` returns the control value kept in `m_uIControl` and,
            // through its out parameter, the language id of the level's name. That id is used for
            // both target-current fields below.
            m_uIControl = Program.clsFnc.uGet_current_ctrl_level(Program.s_clsCfg.m_strCurrentLevel, out eLanguageLevel);

            vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "\n" +
                Program.s_clsLang.strGet_text(eLanguageLevel), eMTODataType.MRD_TARGET_CURRENT_H);
            vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "\n" +
                Program.s_clsLang.strGet_text(eLanguageLevel), eMTODataType.MRD_TARGET_CURRENT_X);
        }

        /// <summary>
        /// Cancels the running test. Every path first waits out discharge mode, raises
        /// `Program.m_bCancelTest` and stops the resistance measurement. The rest depends on
        /// `Program.s_bUseStop`: when it is false, the test is aborted, measurements are marked bad
        /// and saving is offered. When it is true, the behaviour depends on whether measurement
        /// setup is in progress. A charged transformer with no active resistance measurement is
        /// discharged before the abort message is shown.
        /// </summary>
        private void vCancel_test()
        {
            eError eErr = 0;
            bool bMonitorSaved = false;

            clsLog.vLog("vCancel_test()");
            m_bTestStarted = false;
            // Polls every `c_TimerInterval` and pumps messages with `DoEvents` until discharge
            // mode ends, so the cancel flag below is not raised while a discharge is in progress.
            while (Program.clsFnc.m_bInDischargeMode)
            {
                System.Threading.Thread.Sleep(c_TimerInterval);
                Application.DoEvents();
            }

            Program.m_bCancelTest = true;
            vStop_resistance_measurement(true);

            // On the MTO-250 model the remote test lamp stays steady while the transformer is
            // charged, warning that it still holds charge, and turns off otherwise.
            if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
            {
                // Update Remote Test Lamp on Continuous Remote
                if (Program.m_bXfrmrCharged)
                {
                    Program.clsRW.iSchedule_remote_test_lamp((int)clsHWIO.eRemoteLampStates.ON_STEADY, 0, 0, 0);
                }
                else
                {
                    Program.clsRW.iSchedule_remote_test_lamp((int)clsHWIO.eRemoteLampStates.OFF, 0, 0, 0);
                }
            }

            if (Program.bIs_MTO250() == true)
            {
                Program.clsRW.eSet_LTC_lamp(clsHWIO.eRemoteLampStates.OFF);
            }

            
            // `s_bUseStop` false: a full abort. The test is stopped, remote control is disabled
            // and results are marked bad.
            if (!Program.s_bUseStop)
            {
                FieldToUpdate fldUpd = new FieldToUpdate();

                if (Program.m_bXfrmrCharged)
                {
                    Application.DoEvents();
                }
                Program.m_bCancelTest = true;
                m_bTestAborted = true;
                // When the firmware ramps the current itself, the stop opcode is sent before
                // `iStart_stop_test(false)` ends the test.
                if (Program.clsRW.m_bRampIinFW)
                {
                    Program.s_clsIO.iSend_cmd("Opcode", 0);	// stop
                }
                Program.s_clsIO.iStart_stop_test(false);
         
                //Disable Remote in Software
                if (Program.s_clsIO.m_b250HaveRemote == true)
                {
                    // Sets `Ignore2xxRemoteSwitch`, clears `AllowRemote` and drops
                    // `m_b250HaveRemote`, so a remote that was present is not acted on after the
                    // abort.
                    Program.s_clsIO.Ignore2xxRemoteSwitch = true;
                    Program.s_clsIO.AllowRemote = false;
                    Program.s_clsIO.m_b250HaveRemote = false;
                }

                fldUpd.btn = btnTest;
                vMark_measurements_bad();
                // On the last state the button only changes to FINISH. Thread shutdown, discharge
                // and the abort message are skipped.
                if (m_etsTestState == eTestState.TS_LAST)
                {
                    m_etsTestState = eTestState.TS_FINISH;
                    SetText(Program.s_clsLang.strGet_text(eLanguageID.FINISH), eMTODataType.MRD_TEST_BUTTON, fldUpd);
                }
                else
                {
                    // Remembers that monitoring was running, so the idle thread can be restarted
                    // once the cancel is done.
                    if (m_bMonitor)
                    {
                        bMonitorSaved = true;
                    }
                    // Clearing `m_bMonitor` and `m_bIdle` asks both threads to stop. The loop then
                    // waits, pumping messages, until each has set its done flag, so neither thread
                    // touches the hardware during the discharge.
                    m_bMonitor = false;
                    m_bIdle = false;
                    while (!m_bMonitorThreadDone || !m_bIdleThreadDone)
                    {
                        System.Threading.Thread.Sleep(c_TimerInterval);
                        Application.DoEvents();
                    }

                    // Discharge is needed only when the transformer is charged and no resistance
                    // measurement is active.
                    if (Program.m_bXfrmrCharged && !m_clsMeasRes.m_bMeasureResistance)
                    {
                        if (!Program.s_bUseStop)
                        {
                            fldUpd.btn = btnTest;
                            SetText(Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS), eMTODataType.MRD_TEST_BUTTON, fldUpd);
                        }

                        SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);

                        clsLog.vLog("vCancel_test(): Discharge");
                        // The cancel flag is lowered while `iDischarge` runs. It is raised again
                        // afterwards only if discharge mode has ended.
                        Program.m_bCancelTest = false;
                        eErr = Program.clsFnc.iDischarge();
                        if (eErr == eError.ERR_NONE)
                        {
                            clsLog.vLog("Turn off test lamp");
                            // The test lamp is turned off only after a successful discharge, and
                            // the voltage relay is zeroed only after the lamp call succeeds, so
                            // the first failure stops the chain and its code is displayed.
                            eErr = Program.clsRW.iTurn_on_test_lamp(false);
                            if (eErr == eError.ERR_NONE)
                            {
                                eErr = Program.clsRW.iSet_VRly(0);
                            }
                        }
                        if (!Program.clsFnc.m_bInDischargeMode)
                        {
                            Program.m_bCancelTest = true;
                        }
                    }

                    // Display some error.
                    if (eErr == eError.ERR_NONE)
                    {
                        // On the MTO-250 family the abort message tells apart an open interlock
                        // from a received abort, then turns the remote lamps off.
                        if (Program.bIs_MTO250())
                        {
                            if (Program.s_clsIO.m_b250InterLock == false)
                            {
                                vDisplay_error(eError.ERR_HW_ABORT_INTERLOCK, false);
                            }
                            else
                            {
                                vDisplay_error(eError.ERR_HW_RCVD_ABORT, false);
                            }
                            if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                            {
                                // Turn off lamps on remote.
                                Program.clsRW.iSchedule_remote_test_lamp((int)clsHWIO.eRemoteLampStates.OFF, 0, 0, 0);
                            }

                            // Turn off test lamp on remote.
                            Program.clsRW.eSet_LTC_lamp(clsHWIO.eRemoteLampStates.OFF);
                        }
                        else
                        {
                            vDisplay_error(eError.ERR_HW_RCVD_ABORT, false);
                        }

                        // The remote test lamp is scheduled off on every model once the abort
                        // succeeds.
                        Program.clsRW.iSchedule_remote_test_lamp((int)clsHWIO.eRemoteLampStates.OFF, 0, 0, 0);

                        // Stops the status blink, if it is running, and restores the label's
                        // original background.
                        if (timerBlink.Enabled)
                        {
                            timerBlink.Enabled = false;
                            lblStatus.BackColor = m_OrgStatusBackColor;
                        }
                    }
                    else
                    {
                        vDisplay_error(eErr, false);
                    }
                    System.Windows.Forms.Application.DoEvents();

                    // After a non-final abort the test button becomes SAVE RESULTS and
                    // `m_bSaveResults` is set, so the next press saves instead of testing.
                    m_bSaveResults = true;
                    SetText(Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS), eMTODataType.MRD_TEST_BUTTON, fldUpd);
                }
                // Final button state for this path: TEST enabled and focused, EXIT caption on
                // cancel, continue and repeat disabled.
                SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
                SetProp(true, 0, eControlProp.FP_FOCUS, btnTest);
                SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);
                SetProp(false, 0, eControlProp.FP_ENABLE, btnContinue);
                SetProp(false, 0, eControlProp.FP_ENABLE, btnRepeat);
                // Restarts the idle thread only if monitoring was running when the cancel began.
                if (bMonitorSaved)
                {
                    clsLog.vLog("vCancel_test 1: Run idle thread.");
                    vRun_idle_thread();
                }
            }
            else
            {
                // `s_bUseStop` true: the test is stopped without marking results bad, unless
                // measurement setup is in progress.
                Program.m_bCancelTest = true;
                if (!m_clsMeasRes.m_bInSetup)
                {
                    // Same thread shutdown and discharge as above, but the lamp and relay calls
                    // are not made on this path.
                    if (Program.m_bXfrmrCharged && !m_clsMeasRes.m_bMeasureResistance)
                    {
                        m_bMonitor = false;
                        m_bIdle = false;

                        while (!m_bMonitorThreadDone || !m_bIdleThreadDone)
                        {
                            System.Threading.Thread.Sleep(c_TimerInterval);
                            Application.DoEvents();
                        }

                        SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);
                        Program.m_bCancelTest = false;
                        eErr = Program.clsFnc.iDischarge();

                        if (eErr == eError.ERR_NONE)
                        {
                            if (Program.bIs_MTO250())
                            {
                                if (Program.s_clsIO.m_b250InterLock == false)
                                {
                                    vDisplay_error(eError.ERR_HW_ABORT_INTERLOCK, false);
                                }
                                else
                                {
                                    vDisplay_error(eError.ERR_HW_RCVD_ABORT, false);
                                }
                            }
                            else
                            {
                                vDisplay_error(eError.ERR_HW_RCVD_ABORT, false);
                            }

                            if (timerBlink.Enabled)
                            {
                                timerBlink.Enabled = false;
                                lblStatus.BackColor = m_OrgStatusBackColor;
                            }
                        }
                        System.Windows.Forms.Application.DoEvents();
                    }
                    else
                    {
                        clsLog.vLog("vCancel_test 2: Run idle thread.");
                        // With nothing to discharge, the cancel is handled as a press of the test
                        // button.
                        vProcess_test_click();
                    }

                    // Restarts the idle thread only if it has already finished, so two idle
                    // threads never run at once.
                    if (m_bIdleThreadDone)
                    {
                        vRun_idle_thread();
                    }

                    // With more than one tap, continue and repeat are enabled while phases on the
                    // tap-changer side are still untested.
                    if (m_clsCF.m_iNumTaps > 1)
                    {
                        if ((m_clsCF.m_bTapSideH && !bAre_all_H_phases_tested()) ||
                            (!m_clsCF.m_bTapSideH && !bAre_all_X_phases_tested()))
                        {
                            SetProp(true, 0, eControlProp.FP_ENABLE, btnContinue);
                            SetProp(true, 0, eControlProp.FP_ENABLE, btnRepeat);
                        }
                    }

                    // A cancel during a tap change, or while waiting for the next tap test, leaves
                    // the form ready for the next tap test.
                    if (m_etsTestState == eTestState.TS_CHANGE_TAP || m_etsTestState == eTestState.TS_NEXT_TAP_TEST)
                    {
                        m_etsTestState = eTestState.TS_NEXT_TAP_TEST;
                        vSet_test_button(m_etsTestState);
                    }
                }
                else
                {
                    // In setup: the test is aborted and measurements are marked bad, as in the
                    // full-abort path, but the test-start/stop call and the remote disabling are
                    // not made.
                    if (Program.m_bXfrmrCharged)
                    {
                        Application.DoEvents();
                    }
                    Program.m_bCancelTest = true;
                    m_bTestAborted = true;

                    FieldToUpdate fldUpd = new FieldToUpdate();
                    fldUpd.btn = btnTest;

                    if (Program.clsRW.m_bRampIinFW)
                    {
                        Program.s_clsIO.iSend_cmd("Opcode", 0);	// stop
                    }
                    vMark_measurements_bad();

                    // Every state except `TS_LAST` stops the threads and discharges if needed.
                    // `TS_LAST` goes straight to the state and button updates.
                    if (m_etsTestState != eTestState.TS_LAST)
                    {
                        m_bMonitor = false;
                        m_bIdle = false;

                        while (!m_bMonitorThreadDone || !m_bIdleThreadDone)
                        {
                            System.Threading.Thread.Sleep(c_TimerInterval);
                            Application.DoEvents();
                        }

                        if (Program.m_bXfrmrCharged && !m_clsMeasRes.m_bMeasureResistance)
                        {
                            SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);
                            Program.m_bCancelTest = false;
                            eErr = Program.clsFnc.iDischarge();

                            // Discharge done.  Show message.
                            if (eErr == eError.ERR_NONE)
                            {
                                if (Program.bIs_MTO250())
                                {
                                    if (Program.s_clsIO.m_b250InterLock == false)
                                    {
                                        vDisplay_error(eError.ERR_HW_ABORT_INTERLOCK, false);
                                    }
                                    else
                                    {
                                        vDisplay_error(eError.ERR_HW_RCVD_ABORT, false);
                                    }
                                }
                                else
                                {
                                    vDisplay_error(eError.ERR_HW_RCVD_ABORT, false);
                                }

                                if (timerBlink.Enabled)
                                {
                                    timerBlink.Enabled = false;
                                    lblStatus.BackColor = m_OrgStatusBackColor;
                                }
                            }
                            if (!Program.clsFnc.m_bInDischargeMode)
                            {
                                Program.m_bCancelTest = true;
                            }
                            System.Windows.Forms.Application.DoEvents();
                        }

                        m_bSaveResults = true;
                    }

                    // A finished test advances to `TS_NEXT_TAP_TEST` when there are several taps
                    // and the tap side still has untested phases; otherwise it advances to
                    // `TS_NEXT_TEST`. A tap change becomes the next tap test.
                    if (m_etsTestState == eTestState.TS_FINISH)
                    {
                        if (m_clsCF.m_iNumTaps > 1)
                        {
                            if ((m_clsCF.m_bTapSideH && !bAre_all_H_phases_tested()) ||
                                (!m_clsCF.m_bTapSideH && !bAre_all_X_phases_tested()))

                            {
                                m_etsTestState = eTestState.TS_NEXT_TAP_TEST;
                            }
                            else
                            {
                                m_etsTestState = eTestState.TS_NEXT_TEST;
                            }
                        }
                        else
                        {
                            m_etsTestState = eTestState.TS_NEXT_TEST;
                        }
                    }
                    else if (m_etsTestState == eTestState.TS_CHANGE_TAP)
                    {
                        m_etsTestState = eTestState.TS_NEXT_TAP_TEST;
                    }

                    SetText(Program.s_clsLang.strGet_text(eLanguageID.TEST), eMTODataType.MRD_TEST_BUTTON, fldUpd);

                    // When this path returns, the button reads TEST again and saving is not
                    // pending, whatever was set above.
                    m_bSaveResults = false;
                    SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
                    SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);

                    // Continue and repeat are enabled whenever the configuration has more than one
                    // tap, whether or not phases remain.
                    if (m_clsCF.m_iNumTaps > 1)
                    {
                        SetProp(true, 0, eControlProp.FP_ENABLE, btnContinue);
                        SetProp(true, 0, eControlProp.FP_ENABLE, btnRepeat);
                    }
                    else
                    {
                        SetProp(false, 0, eControlProp.FP_ENABLE, btnContinue);
                        SetProp(false, 0, eControlProp.FP_ENABLE, btnRepeat);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each of the six resistance text boxes to the label of the same column. Any other
        /// text box returns null.
        /// </summary>
        private Label lblFind_conn_lbl(TextBox txtbx)
        {
            Label lblRet = null;

            if (txtbx == txtRh)
            {
                lblRet = lblRh;
            }
            else if (txtbx == txtRh1)
            {
                lblRet = lblRh1;
            }
            else if (txtbx == txtRh2)
            {
                lblRet = lblRh2;
            }
            else if (txtbx == txtRx)
            {
                lblRet = lblRx;
            }
            else if (txtbx == txtRx1)
            {
                lblRet = lblRx1;
            }
            else if (txtbx == txtRx2)
            {
                lblRet = lblRx2;
            }
            return lblRet;
        }

        /// <summary>
        /// Replaces every occurrence of `strOld` with `strNew` in `fldUpd.lbl`'s text and does
        /// nothing when no label is set. From a worker thread, `Invoke` blocks the caller until the
        /// UI thread has run this same method, which then takes the direct branch.
        /// </summary>
        private void ReplaceText(FieldToUpdate fldUpd, string strOld, string strNew)
        {
            if (fldUpd.lbl != null)
            {
                // If the call did not originate in the same thread then the Invoke
                // property of the control will be set to true.
                if (fldUpd.lbl.InvokeRequired)
                {
                    // Do not update the property  Simply call the Begin Invoke method
                    // with an Delegate parameter that holds a treference to function updating the property from a different thread

                    // It doesn't matter if we invoking btn or txt , what matters is
                    // that we are making the call to the form control.
                    ReplaceTextCallback d = new ReplaceTextCallback(ReplaceText);

                    // InvokeRequired required compares the thread ID of the
                    // calling thread to the thread ID of the creating thread. if they differ
                    // it returns true
                    this.Invoke(d, new object[] { fldUpd, strOld, strNew });
                }
                else
                {
                    fldUpd.lbl.Text = fldUpd.lbl.Text.Replace(strOld, strNew);
                }
            }
        }

        /// <summary>
        /// Clears the has-data flag for the current parts only. H parts 1–3 map to indices 0–2 and
        /// X parts 1–3 to indices 3–5. For example, H part 2 with X part 1 clears indices 1 and 3.
        /// A part number outside 1–3 clears nothing on that side.
        /// </summary>
        private void vReset_data_flags()
        {
            if (m_iTestPartH == 1)
            {
                m_bFieldHasData[0] = false;
            }
            else if (m_iTestPartH == 2)
            {
                m_bFieldHasData[1] = false;
            }
            else if (m_iTestPartH == 3)
            {
                m_bFieldHasData[2] = false;
            }
            if (m_iTestPartX == 1)
            {
                m_bFieldHasData[3] = false;
            }
            else if (m_iTestPartX == 2)
            {
                m_bFieldHasData[4] = false;
            }
            else if (m_iTestPartX == 3)
            {
                m_bFieldHasData[5] = false;
            }
        }

        /// <summary>
        /// Works out the tap after `m_iTapIndex` in the current test direction, but only while the
        /// tap-changer side still has untested phases. Once all are tested, `m_iNextTap` becomes 0
        /// and the description is left as it was.
        /// </summary>
        private void vCalc_next_tap()
        {
            if ((m_clsCF.m_bTapSideH && !bAre_all_H_phases_tested()) ||
                (!m_clsCF.m_bTapSideH && !bAre_all_X_phases_tested()))
            {
                if (m_eTapTestDir == eTapTestDir.TTD_FORWARD)
                {
                    // `m_iNextTapIndex` is set even when it falls out of range, but the tap number
                    // and description are read only for a valid index. For example, with 5 taps
                    // and index 4 moving forward, the next index becomes 5 and `m_iNextTap` keeps
                    // its old value.
                    m_iNextTapIndex = m_iTapIndex + 1;
                    if (m_iTapIndex + 1 < m_clsDF.m_iNumTaps)
                    {
                        m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                        m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                    }
                }
                else
                {
                    // Reverse direction: at index 0 the next index becomes -1, and the previous
                    // tap number and description stay as they were.
                    m_iNextTapIndex = m_iTapIndex - 1;
                    if (m_iTapIndex > 0)
                    {
                        m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                        m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                    }
                }
            }
            else
            {
                m_iNextTap = 0;
            }
        }

        /// <summary>
        /// Resets every column to the inactive colours, then highlights the columns whose bits are
        /// set. Bits 1, 2 and 4 of `m_uHTestWindings` select `Rh`, `Rh1` and `Rh2`, and the same
        /// bits of `m_uXTestWindings` select `Rx`, `Rx1` and `Rx2`. For example, H = 5 highlights
        /// `Rh` and `Rh2`.
        /// </summary>
        private void vHighlight_test_column()
        {
            vReset_active_text_fields(true);
            
            lblRh.BackColor = m_clrLblBackGround;
            lblRh1.BackColor = m_clrLblBackGround;
            lblRh2.BackColor = m_clrLblBackGround;
            lblRx.BackColor = m_clrLblBackGround;
            lblRx1.BackColor = m_clrLblBackGround;
            lblRx2.BackColor = m_clrLblBackGround;


            if ((m_uHTestWindings & 1) == 1)
            {
                lblRh.BackColor = m_clrLblActBackGround;
                m_txtRh.BackColor = c_ActiveColor;
            }
            if ((m_uHTestWindings & 2) == 2)
            {
                lblRh1.BackColor = m_clrLblActBackGround;
                m_txtRh1.BackColor = c_ActiveColor;
            }
            if ((m_uHTestWindings & 4) == 4)
            {
                lblRh2.BackColor = m_clrLblActBackGround;
                m_txtRh2.BackColor = c_ActiveColor;

            }
            if ((m_uXTestWindings & 1) == 1)
            {
                lblRx.BackColor = m_clrLblActBackGround;
                m_txtRx.BackColor = c_ActiveColor;
            }
            if ((m_uXTestWindings & 2) == 2)
            {
                lblRx1.BackColor = m_clrLblActBackGround;
                m_txtRx1.BackColor = c_ActiveColor;
            }
            if ((m_uXTestWindings & 4) == 4)
            {
                lblRx2.BackColor = m_clrLblActBackGround;
                m_txtRx2.BackColor = c_ActiveColor;
            }
        }

        /// <summary>
        /// Marks the jumper link for `iTestPart` by appending '&gt;' to that column's H label and
        /// prefixing '&gt;' to its X label. It then strips the markers from the other two columns:
        /// H labels keep the text before the '&gt;', X labels the text after it. A part number
        /// outside 1–3 changes nothing.
        /// </summary>
        private void vShow_jumper_connections(int iTestPart)
        {
            int iLoc;
            FieldToUpdate fldUpd = new FieldToUpdate();

            if (iTestPart == 1)
            {
                // The link is drawn only when both labels of the column have text. The '>' checks
                // keep repeated calls from adding a second marker.
                if (lblRh.Text != "" && lblRx.Text != "")
                {
                    if (lblRh.Text.IndexOf('>') < 0)
                    {
                        fldUpd.lbl = lblRh;
                        SetText(lblRh.Text + ">", eMTODataType.MRD_NONE, fldUpd);
                    }
                    if (lblRx.Text.IndexOf('>') < 0)
                    {
                        fldUpd.lbl = lblRx;
                        SetText(">" + lblRx.Text, eMTODataType.MRD_NONE, fldUpd);
                    }
                }
                // Stripping example: "H1>" becomes "H1" and ">X1" becomes "X1". A label without a
                // marker is left unchanged.
                if ((iLoc = lblRh1.Text.IndexOf('>')) >= 0)
                {
                    fldUpd.lbl = lblRh1;
                    // One `FieldToUpdate` is reused throughout; its `lbl` is reassigned before
                    // each `SetText`, so each update goes to the intended label.
                    SetText(lblRh1.Text.Substring(0, iLoc), eMTODataType.MRD_NONE, fldUpd);
                }
                if ((iLoc = lblRx1.Text.IndexOf('>')) >= 0)
                {
                    fldUpd.lbl = lblRx1;
                    SetText(lblRx1.Text.Substring(iLoc + 1), eMTODataType.MRD_NONE, fldUpd);
                }

                if ((iLoc = lblRh2.Text.IndexOf('>')) >= 0)
                {
                    fldUpd.lbl = lblRh2;
                    SetText(lblRh2.Text.Substring(0, iLoc), eMTODataType.MRD_NONE, fldUpd);
                }
                if ((iLoc = lblRx2.Text.IndexOf('>')) >= 0)
                {
                    fldUpd.lbl = lblRx2;
                    SetText(lblRx2.Text.Substring(iLoc + 1), eMTODataType.MRD_NONE, fldUpd);
                }
            }
            else if (iTestPart == 2)
            {
                if (lblRh1.Text != "" && lblRx1.Text != "")
                {
                    if (lblRh1.Text.IndexOf('>') < 0)
                    {
                        fldUpd.lbl = lblRh1;
                        SetText(lblRh1.Text + ">", eMTODataType.MRD_NONE, fldUpd);
                    }
                    if (lblRx1.Text.IndexOf('>') < 0)
                    {
                        fldUpd.lbl = lblRx1;
                        SetText(">" + lblRx1.Text, eMTODataType.MRD_NONE, fldUpd);
                    }
                }
                if ((iLoc = lblRh.Text.IndexOf('>')) >= 0)
                {
                    fldUpd.lbl = lblRh;
                    SetText(lblRh.Text.Substring(0, iLoc), eMTODataType.MRD_NONE, fldUpd);
                }
                if ((iLoc = lblRx.Text.IndexOf('>')) >= 0)
                {
                    fldUpd.lbl = lblRx;
                    SetText(lblRx.Text.Substring(iLoc + 1), eMTODataType.MRD_NONE, fldUpd);
                }

                if ((iLoc = lblRh2.Text.IndexOf('>')) >= 0)
                {
                    fldUpd.lbl = lblRh2;
                    SetText(lblRh2.Text.Substring(0, iLoc), eMTODataType.MRD_NONE, fldUpd);
                }
                if ((iLoc = lblRx2.Text.IndexOf('>')) >= 0)
                {
                    fldUpd.lbl = lblRx2;
                    SetText(lblRx2.Text.Substring(iLoc + 1), eMTODataType.MRD_NONE, fldUpd);
                }
            }
            else if (iTestPart == 3)
            {
                if (lblRh2.Text != "" && lblRx2.Text != "")
                {
                    if (lblRh2.Text.IndexOf('>') < 0)
                    {
                        fldUpd.lbl = lblRh2;
                        SetText(lblRh2.Text + ">", eMTODataType.MRD_NONE, fldUpd);
                    }
                    if (lblRx2.Text.IndexOf('>') < 0)
                    {
                        fldUpd.lbl = lblRx2;
                        SetText(">" + lblRx2.Text, eMTODataType.MRD_NONE, fldUpd);
                    }
                }
                if ((iLoc = lblRh1.Text.IndexOf('>')) >= 0)
                {
                    fldUpd.lbl = lblRh1;
                    SetText(lblRh1.Text.Substring(0, iLoc), eMTODataType.MRD_NONE, fldUpd);
                }
                if ((iLoc = lblRx1.Text.IndexOf('>')) >= 0)
                {
                    fldUpd.lbl = lblRx1;
                    SetText(lblRx1.Text.Substring(iLoc + 1), eMTODataType.MRD_NONE, fldUpd);
                }

                if ((iLoc = lblRh.Text.IndexOf('>')) >= 0)
                {
                    fldUpd.lbl = lblRh;
                    SetText(lblRh.Text.Substring(0, iLoc), eMTODataType.MRD_NONE, fldUpd);
                }
                if ((iLoc = lblRx.Text.IndexOf('>')) >= 0)
                {
                    fldUpd.lbl = lblRx;
                    SetText(lblRx.Text.Substring(iLoc + 1), eMTODataType.MRD_NONE, fldUpd);
                }
            }
        }

        /// <summary>
        /// Handles form keys. Digits 1–3 pick the test part when no phase is being tested. Left and
        /// Right move focus among five controls, but only when no setting change is in progress. F2
        /// starts the test, or cancels it while a phase is being tested.
        /// </summary>
        private void vProcess_keystroke(Keys kKey)
        {
            if (!m_bTestingPhase)
            {
                if (kKey == Keys.D1 || kKey == Keys.NumPad1)
                {
                    // A part can be chosen only if its column has a label on the H or X side.
                    // Choosing it sets `m_bHaveNextTestPart` and re-highlights the columns.
                    if (lblRh.Text != "" || lblRx.Text != "")
                    {
                        m_iTestPart = 1;
                        m_bHaveNextTestPart = true;
                        vHighlight_test_column();
                    }
                }
                else if (kKey == Keys.D2 || kKey == Keys.NumPad2)
                {
                    if (lblRh1.Text != "" || lblRx1.Text != "")
                    {
                        m_iTestPart = 2;
                        m_bHaveNextTestPart = true;
                        vHighlight_test_column();
                    }
                }
                else if (kKey == Keys.D3 || kKey == Keys.NumPad3)
                {
                    if (lblRh2.Text != "" || lblRx2.Text != "")
                    {
                        m_iTestPart = 3;
                        m_bHaveNextTestPart = true;
                        vHighlight_test_column();
                    }
                }
            }

            if (kKey == Keys.Right && m_eSettingChg == eSettingChange.None)
            {
                int iRow;
                int iControl;

                iRow = 0;
                iControl = m_iControlNow + 1;
                // Steps forward through the five slots of `m_ctrlsAvailable`, wrapping from 4 to 0
                // and skipping null or disabled slots. It stops at the first enabled slot, or on
                // returning to the current slot. For example, from slot 3 with slot 4 disabled,
                // focus moves to slot 0 if it is enabled.
                while (iRow < 5)
                {
                    if (iControl >= 5)
                    {
                        iControl = 0;
                    }
                    if (iControl == m_iControlNow)
                    {
                        break;
                    }
                    if (m_ctrlsAvailable[iControl] != null)
                    {
                        if (m_ctrlsAvailable[iControl].Enabled)
                        {
                            m_iControlNow = iControl;
                            m_ctrlsAvailable[iControl].Focus();
                            break;
                        }
                    }
                    iRow++;
                    iControl++;
                }
            }
            else if (kKey == Keys.Left && m_eSettingChg == eSettingChange.None)
            {
                int iRow;
                int iControl;

                iRow = 0;
                iControl = m_iControlNow - 1;
                // Same search as for Right but backwards, wrapping from 0 to 4.
                while (iRow < 5)
                {
                    if (iControl < 0)
                    {
                        iControl = 4;
                    }
                    if (iControl == m_iControlNow)
                    {
                        break;
                    }
                    if (m_ctrlsAvailable[iControl] != null)
                    {
                        if (m_ctrlsAvailable[iControl].Enabled)
                        {
                            m_iControlNow = iControl;
                            m_ctrlsAvailable[iControl].Focus();
                            break;
                        }
                    }
                    iRow++;
                    iControl--;
                }
            }
            else if (kKey == Keys.F2)
            {
                // The same key starts the test when idle and cancels it while a phase is being
                // tested.
                if (!m_bTestingPhase)
                {
                    clsLog.vLog("vProcess_keystroke: got F2 key.");
                    vProcess_test_click();
                }
                else
                {
                    vProcess_cancel_click();
                }
            }
        }
    }
}
