/*
 * Runs as the form's idle thread between measurements and ends by either going idle, starting the
 * next step, closing the form or handing a test start back to the UI thread. A setup pass comes
 * first (for the 250 model: interlock lockout, break-before-make check, remote lamp scheduling;
 * then the jumper prompt), then a decision on whether to enter the idle loop. The loop polls the
 * instrument in short slices, animates an idle status text, and enables or disables Test, Continue
 * and Repeat as interlock, ESD, errors and remote state change. The loop ends on cancel, on a
 * remote lamp or Test button press, or when m_bIdle is cleared elsewhere. On exit it sets
 * m_bIdleThreadDone and, after a press, waits for the remote switch to be released before queuing
 * InvokeTest with BeginInvoke.
 */
using System;
using System.Windows.Forms;
using MMessageBox;
using DorroNix;
using System.Threading;
using System.Media;



namespace PelroTo
{
    public partial class frmExtTest : System.Windows.Forms.Form
    {

        #region Idle Thread Methods

        /// <summary>
        /// Returns nothing; all results are side effects on form fields, button properties and
        /// Program state. Fields such as m_bIdle, m_bPauseIdleLoop, m_bTestButtonPressed and
        /// Program.m_bCancelTest are read on every pass, so other code steers or stops this thread
        /// by setting them.
        /// </summary>
        private void IdleThreadProc()
        {

            ushort uErrCntSts;
            ushort uErrCntVolt;
            ushort uTic;
            string s;
            eError iErr = eError.ERR_NONE;
            DateTime dtStart;
            DateTime dtEnd;
            uint uMSec;
            // Latches error handling so the error display and button lockout happen once per run
            // of failed polls; it is set back to true on the first successful poll.
            bool bFirstErrPass = true;
            // Length of the last sleep in each loop pass: 20 ms normally, 500 ms once any status
            // or voltage error has been counted. A normal pass is three 50 ms sleeps plus 20 ms,
            // about 170 ms plus messaging time; with errors it is about 650 ms.
            int iLoopDelay = 20;
            bool bGoIdle;
            // True means the next interlock outage is the first one seen, so button states are
            // saved and the warning is shown; it is reset to true when the interlock returns.
            bool bFirstPass = true;
            // Enabled states of Test, Continue and Repeat saved at the start of an interlock
            // outage and restored when it ends; they default to true if nothing was saved.
            bool bTestBtn = true;
            bool bContinueBtn = true;
            bool bRepeatBtn = true;
            bool bRemoteTestLampPressed = false;
            // Local copy of m_bBtnTestEnabled, used to detect the change from interlock missing to
            // interlock present.
            bool bBtnTestEnabled = true;
            // When the form is already closing nothing runs, no log entry is written and
            // m_bIdleThreadDone is left as it is.
            if (!m_bFormClosing)
            {
                clsLog.vLog("Idle thread starting.");
                m_IdleThread.Name = "Idle thread";
                this.m_bIdleThreadDone = false;
                // Cleared on each start; the remote-start state is set by other code.
                this.m_bStartTestWithRemote = false;  //clear this for time being.
                // The setup pass only runs while connected and before the test sequence has
                // finished.
                if (m_bConnected && (m_etsTestState != eTestState.TS_FINISH))
                {
                    if (Program.bIs_MTO250())
                    {
                        // The interlock is only checked once the top panel is marked ready; status
                        // is requested first so m_b250InterLock reflects the latest reply.
                        if (this.m_b250TopPanelReady)
                        {
                            //gives out status info....
                            Program.clsRW.vRequest_250_status();
                            // lockout at the External Transfomer Control Keypad
                            if (!Program.s_clsIO.m_b250InterLock)
                            {
                                // Both the field and the local copy are cleared so the loop can
                                // later see the interlock return and restore the buttons.
                                this.m_bBtnTestEnabled = false;
                                bBtnTestEnabled = false;
                                if (bFirstPass)
                                {
                                    bTestBtn = btnTest.Enabled;
                                    bContinueBtn = btnContinue.Enabled;
                                    bRepeatBtn = btnRepeat.Enabled;
                                    SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                                    SetProp(false, 0, eControlProp.FP_ENABLE, btnContinue);
                                    SetProp(false, 0, eControlProp.FP_ENABLE, btnRepeat);
                                    bFirstPass = false;
                                    clsLog.vLog("Interlock missing outside idle loop.");
                                    Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.INTERLOCK_MISSING),
                                        eMBMsgType.WARNING, eMBButtons.OK);
                                    // Makes the jumper prompt below be skipped for this start,
                                    // since the test is locked out.
                                    m_bSkipLeadConnectionForm = true;
                                }
                            }
                        }
                        // The break-before-make check is only run when the reported firmware
                        // version is greater than 0x400.
                        if (Program.s_clsIO.m_uFWVersion > 0x400)
                        {
                            iErr = Program.s_clsIO.iCheck_break_b4_make(false);
                        }
                        if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                        {
                            // The NOTREADY lamp frequency is only scheduled when a remote is
                            // present, the top panel is ready and there is no measurement error.
                            if (Program.s_clsIO.m_b250HaveRemote && m_b250TopPanelReady && (m_eMeasErr == eError.ERR_NONE))
                            {
                                Program.clsRW.iSchedule_remote_test_lamp(0, 0, 0, 0); // schedule Remote Lamp NOTREADY frequency
                            }
                            // Called before vDisplay_jumper_msgbox below, which takes m_iTestPartH
                            // and m_iTestPartX.
                            vCalc_test_part();
                        }
                    }

                    // Search for a jumper needed via the message box if required
                    if (!m_bSkipLeadConnectionForm && !Program.m_bCancelTest)
                    {
                        // The jumper prompt is skipped when a test cancel is pending.
                        vDisplay_jumper_msgbox(m_iTestPartH, m_iTestPartX);
                    }
                    else
                    {
                        // The skip flag is consumed here, so it suppresses only one prompt.
                        m_bSkipLeadConnectionForm = false;
                    }
                }
                // Decides bGoIdle. With auto data recording and more tests pending, non-250 models
                // without hard BB4M monitoring advance straight away through vProcess_test_click
                // and do not idle; everything else idles.
                if (m_bAutoDataRecord && (m_etsTestState != eTestState.TS_LAST) && (m_etsTestState != eTestState.TS_FINISH))
                {
                    if (Program.s_eMTOModel != eMTOModel.MODEL_MTO_250)
                    {
                        if (!m_bMonitorHardBB4M)
                        {
                            vAdd_test_status("IdleThreadProc: call vProcess_test_click()");
                            vProcess_test_click();   // this covers next wind and test complete
                            bGoIdle = false;
                        }
                        else
                        {
                            bGoIdle = true;
                        }
                    }
                    else
                    {
                        bGoIdle = true;
                    }
                }
                else
                {
                    // Auto close applies only after the last test finished without a measurement
                    // error; it does not idle.
                    if ((m_etsTestState == eTestState.TS_FINISH) && Program.s_clsCfg.m_bAutoPgmClose && (m_eMeasErr == eError.ERR_NONE))
                    {
                        bGoIdle = false;
                        // Polls every c_TimerInterval, pumping messages, until resistance
                        // processing is done, so the form is not closed while results are still
                        // being processed.
                        while (!m_bAllResistanceProcessingDone)
                        {
                            Thread.Sleep(c_TimerInterval);
                            Application.DoEvents();
                        }
                        // Close is queued to the form's thread with BeginInvoke; this thread does
                        // not wait for it.
                        this.BeginInvoke(new InvokeDelegate(this.Close));
                    }
                    else if ((m_eMeasErr == eError.ERR_NO_CURRENT) || (m_eMeasErr == eError.ERR_VOLT_TOO_LOW))
                    {
                        // No current or too-low voltage lets the user retry: the test is marked
                        // not started and Test is re-enabled and focused instead of idling.
                        m_bTestStarted = false;
                        SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
                        SetProp(true, 0, eControlProp.FP_FOCUS, btnTest);
                        bGoIdle = false;
                    }
                    else
                    {
                        bGoIdle = true;
                    }
                }
                if (bGoIdle)
                {
                    // Counters are zeroed on each entry to idle and then updated by reference in
                    // iDo_idle_loop_messaging.
                    uErrCntSts = 0;
                    uErrCntVolt = 0;
                    uTic = 0;
                    if (!m_bFormClosing)
                    {
                        if (!Program.m_bXfrmrCharged)
                        {
                            //  Clear out actual data in display.
                            float f = 0;
                            // Shows zero current, formatted with one decimal in the current
                            // culture, while the transformer is not charged.
                            vDisplay_form_data(f.ToString("N1"), eMTODataType.MRD_I);
                        }
                        // Without a connection there is no loop; only Cancel is enabled and
                        // focused.
                        if (m_bConnected)
                        {
                            // m_bIdle is the loop's run flag; clearing it elsewhere ends the loop
                            // at the next check.
                            m_bIdle = true;
                            iErr = eError.ERR_NONE;
                            this.m_bAllowWindingColumnSelection = true;
                            // Start time of the 0.5 s display refresh period.
                            dtStart = System.DateTime.Now;
                            while (m_bIdle == true)
                            {
                                // While paused, each pass only sleeps 1 s, with no polling and no
                                // message pumping.
                                if (!m_bPauseIdleLoop)
                                {
                                    // block form processing for 12 seconds to give the Top Panel Redneck time to boot
                                    if (Program.bIs_MTO250())
                                    {
                                        // For 250 models, button handling waits until the top
                                        // panel is marked ready.
                                        if (!m_b250TopPanelReady)
                                        {
                                            if (clsLibMain.s_clsSim.m_iSimulate == 0)
                                            {
                                                // Elapsed time since m_dt250TopPanelDelay, converted
                                                // from ticks to milliseconds. For example
                                                // 120,000,000 ticks is 12,000 ms, which is not yet
                                                // greater than 12000, so readiness is set on a later
                                                // pass.
                                                if ((UInt32)((System.DateTime.Now.Ticks - this.m_dt250TopPanelDelay.Ticks) / TimeSpan.TicksPerMillisecond) > 12000)
                                                {
                                                    m_b250TopPanelReady = true;
                                                    vAdd_test_status("Top panel ready.");
                                                    // Test is enabled only with no ESD, no pending
                                                    // setting change and a test state other than 0.
                                                    if (!Program.s_clsIO.StsRegESD && (m_eSettingChg == 0) && (m_etsTestState != 0))
                                                    {
                                                        vEnable_buttons(true, btnTest);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // In simulation the 12 s wait is skipped and the
                                                // panel is marked ready on the first pass.
                                                vAdd_test_status("Top panel ready, simulation.");
                                                m_b250TopPanelReady = true;
                                                if ((m_eSettingChg == 0) && (m_etsTestState != 0))
                                                {
                                                    vEnable_buttons(true, btnTest);
                                                }
                                            }
                                        }
                                        if (this.m_b250TopPanelReady)
                                        {
                                            Program.clsRW.vRequest_250_status();
                                            if (!Program.s_clsIO.m_b250HaveRemote)
                                            {
                                                m_bStartTestWithRemote = false;
                                            }
                                            // All panel lamps are switched off whenever
                                            // BB4MLampSts reads 0.
                                            if (Program.s_clsIO.BB4MLampSts == 0)
                                            {
                                                Program.s_clsIO.eSend_250_all_lamps(false);     //Turn off the lamp on the Reddneck (no ESD and BB4M lamp both always on)
                                            }
                                            // lockout at the External Transfomer Control Keypad
                                            if (!Program.s_clsIO.m_b250InterLock)
                                            {
                                                this.m_bBtnTestEnabled = false;
                                                bBtnTestEnabled = false;
                                                if (bFirstPass)
                                                {
                                                    bTestBtn = btnTest.Enabled;
                                                    bContinueBtn = btnContinue.Enabled;
                                                    bRepeatBtn = btnRepeat.Enabled;
                                                    SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                                                    SetProp(false, 0, eControlProp.FP_ENABLE, btnContinue);
                                                    SetProp(false, 0, eControlProp.FP_ENABLE, btnRepeat);
                                                    SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
                                                    bFirstPass = false;
                                                    clsLog.vLog("Interlock missing inside idle loop.");
                                                    Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.INTERLOCK_MISSING),
                                                        eMBMsgType.WARNING, eMBButtons.OK);
                                                }
                                            }
                                            else
                                            {
                                                // Interlock is present again after an outage: the
                                                // saved button states are restored, bFirstPass is
                                                // re-armed for the next outage and the jumper prompt
                                                // is shown again unless the sequence has finished.
                                                if (!bBtnTestEnabled)
                                                {
                                                    this.m_bBtnTestEnabled = true;
                                                    bBtnTestEnabled = true;
                                                    vAdd_test_status("Interlock in, was previously out.  bTestBtnState: " + bTestBtn.ToString());
                                                    SetProp(bTestBtn, 0, eControlProp.FP_ENABLE, btnTest);
                                                    SetProp(bContinueBtn, 0, eControlProp.FP_ENABLE, btnContinue);
                                                    SetProp(bRepeatBtn, 0, eControlProp.FP_ENABLE, btnRepeat);
                                                    SetProp(true, 0, eControlProp.FP_FOCUS, btnTest);
                                                    bFirstPass = true;
                                                    if (m_etsTestState != eTestState.TS_FINISH)
                                                    {
                                                        vDisplay_jumper_msgbox(m_iTestPartH, m_iTestPartX);
                                                    }
                                                }
                                                // Runs only with no next/previous navigation, no
                                                // remote start and no ESD.
                                                if (!m_bNextPrev && !m_bStartTestWithRemote && !Program.s_clsIO.StsRegESD)  // This code allows for any transition from locked at KP to unlocked at KP
                                                {
                                                    if (!btnTest.Enabled && (m_eSettingChg == 0))
                                                    {
                                                        // Test is re-enabled only for TS_LAST or
                                                        // TS_NEXT_TEST, and only when no button action is
                                                        // active.
                                                        if ((m_etsTestState == eTestState.TS_LAST) || (m_etsTestState == eTestState.TS_NEXT_TEST))
                                                        {   
                                                            if (m_btnActiveButton == null)
                                                            {
                                                                vEnable_buttons(true, btnTest);
                                                            }
                                                        }
                                                    }
                                                    // When the remote-start caption is still shown but
                                                    // remote start no longer applies, the caption
                                                    // becomes TEST for TS_NEXT_TEST or START for
                                                    // TS_LAST; in other states the caption is left as it
                                                    // is.
                                                    if (btnTest.Text == Program.s_clsLang.strGet_text(eLanguageID.PRESS_REMOTE_TO_START))
                                                    {
                                                        if (m_etsTestState == eTestState.TS_NEXT_TEST)
                                                        {
                                                            SetPropText(Program.s_clsLang.strGet_text(eLanguageID.TEST), btnTest);
                                                        }
                                                        else if (m_etsTestState == eTestState.TS_LAST)
                                                        {
                                                            SetPropText(Program.s_clsLang.strGet_text(eLanguageID.START), btnTest);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (!m_bNextPrev && !Program.s_clsIO.StsRegESD && iErr == eError.ERR_NONE) //283 has xfrm power indication
                                    {
                                        // Non-250 path: Test is enabled when it is disabled, or
                                        // when the transformer is uncharged before finish,
                                        // provided there is no pending setting change, a nonzero
                                        // state and no active button.
                                        if (!btnTest.Enabled || (!Program.m_bXfrmrCharged && (m_etsTestState != eTestState.TS_FINISH)))
                                        {
                                            if ((m_eSettingChg == 0) && (m_etsTestState != 0) && (m_btnActiveButton == null))
                                            {
                                                this.m_bBtnTestEnabled = true;
                                                SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
                                                SetProp(true, 0, eControlProp.FP_FOCUS, btnTest);
                                            }
                                        }
                                    }
                                    // Check for the 'HD ESD' and remote test lamp switch via the ESD or TEST.
                                    if (bIs_remote_lamp_pressed() || m_bTestButtonPressed)
                                    {
                                        // Both branches leave the loop. The only difference is
                                        // bRemoteTestLampPressed, which later decides whether to
                                        // wait for the switch to be released.
                                        if (Program.clsRW.m_bHaveRemTestLamp)
                                        {
                                            bRemoteTestLampPressed = true;
                                            break;  //Exit since we will Get_test for next column selection and test start.
                                        }
                                        else
                                        {
                                            bRemoteTestLampPressed = false;
                                            break;
                                        }
                                    }
                                    // Each pass is cut into 50 ms slices, each followed by
                                    // DoEvents and a cancel check, so a cancel is seen soon after
                                    // it is set.
                                    Thread.Sleep(50);
                                    Application.DoEvents();
                                    if (Program.m_bCancelTest)
                                    {
                                        break;
                                    }
                                    dtEnd = System.DateTime.Now;
                                    // Milliseconds since the last status refresh, from tick
                                    // differences.
                                    uMSec = (UInt32)((dtEnd.Ticks - dtStart.Ticks) / TimeSpan.TicksPerMillisecond);
                                    if (uMSec >= 500) // every 0.5s update display
                                    {
                                        s = Program.s_clsLang.strGet_text(eLanguageID.IDLE);
                                        // In remote-start mode, every refresh sets the remote
                                        // caption, disables Test and schedules the READY lamp
                                        // frequency again.
                                        if (m_bStartTestWithRemote)
                                        {
                                            FieldToUpdate fld;
                                            fld.btn = btnTest;
                                            fld.lbl = null;
                                            fld.txtbx = null;
                                            fld.txtbx1 = null;
                                            SetText(Program.s_clsLang.strGet_text(eLanguageID.PRESS_REMOTE_TO_START),
                                                eMTODataType.MRD_TEST_BUTTON, fld);
                                            SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                                            SetProp(false, 0, eControlProp.FP_FOCUS, btnTest);
                                            Program.clsRW.iSchedule_remote_test_lamp(1, 0, 0, 0); // schedule Remote Lamp READY frequency
                                        }
                                        // uTic counts 1 to 5 and then wraps to 0, so successive
                                        // refreshes show the idle text with 1, 2, 3, 4, 5 and then
                                        // 0 dots.
                                        if ((++uTic) > 5)
                                        {
                                            uTic = 0;
                                        }
                                        for (int i = 0; i < uTic; i++)
                                        {
                                            s += " .";
                                        }
                                        vDisplay_form_data(s, eMTODataType.MRD_STATUS);
                                        dtStart = System.DateTime.Now;
                                    }
                                    Thread.Sleep(50);
                                    Application.DoEvents();
                                    // A Test button press also ends the loop here, leaving
                                    // bRemoteTestLampPressed unchanged.
                                    if (Program.m_bCancelTest || m_bTestButtonPressed)
                                    {
                                        break;
                                    }
                                    // get status and error count since it is possible to not get a response
                                    iErr = Program.clsFnc.iDo_idle_loop_messaging(ref uErrCntSts, ref uErrCntVolt);
                                    Thread.Sleep(50);
                                    Application.DoEvents();
                                    if (Program.m_bCancelTest)
                                    {
                                        break;
                                    }
                                    // Status is requested again between slices so the remote flag
                                    // stays current before the press check.
                                    if (Program.bIs_MTO250() && m_b250TopPanelReady)
                                    {
                                        Program.clsRW.vRequest_250_status();
                                        if (!Program.s_clsIO.m_b250HaveRemote)
                                        {
                                            m_bStartTestWithRemote = false;
                                        }
                                    }
                                    // Check for the 'HD ESD' and remote test lamp switch via the ESD or TEST.
                                    if (bIs_remote_lamp_pressed() || m_bTestButtonPressed)
                                    {
                                        if (Program.clsRW.m_bHaveRemTestLamp)
                                        {
                                            bRemoteTestLampPressed = true;
                                            break;  //Exit since we will Get_test for next column selection and test start.
                                        }
                                        else
                                        {
                                            bRemoteTestLampPressed = false;
                                            break;
                                        }
                                    }
                                    // Any counted error switches the pass to the slow 500 ms delay
                                    // until a successful poll sets it back to 20 ms.
                                    if ((uErrCntSts > 0) || (uErrCntVolt > 0))
                                    {
                                        iLoopDelay = 500;
                                    }
                                    // Each failed pass writes a full log block. The text is filled
                                    // only when a count exceeds 3; with lower counts the logged
                                    // message is empty.
                                    if (iErr != eError.ERR_NONE)
                                    {
                                        s = "";
                                        if (uErrCntSts > 3)
                                        {
                                            s = "Error from getting status. ";
                                        }
                                        if (uErrCntVolt > 3)
                                        {
                                            s += "Error reading Pos Volt.";
                                        }
                                        clsLog.vLog("Idle Loop error: " + s);
                                        clsLog.vLog("                 uErrCntSts: " + uErrCntSts.ToString());
                                        clsLog.vLog("                 uErrCntVolt: " + uErrCntVolt.ToString());
                                        clsLog.vLog("                 iErr: " + iErr.ToString());
                                        clsLog.vLog("                 s_clsIO.Error: " + Program.s_clsIO.Error);
                                        clsLog.vLog("                 s_clsIO.Response: " + Program.s_clsIO.Response);
                                        // Only the first failed pass of a run records the error
                                        // (only during ESD), displays it and disables Test, plus
                                        // Continue and Repeat when there is more than one tap.
                                        // Focus goes to Cancel.
                                        if (bFirstErrPass)
                                        {
                                            bFirstErrPass = false;
                                            if (Program.s_clsIO.StsRegESD)
                                            {
                                                vRecord_error(iErr);
                                            }
                                            vDisplay_error(iErr, true);
                                            // After finish the buttons are left as they are.
                                            if (m_etsTestState != eTestState.TS_FINISH)
                                            {
                                                m_bBtnTestEnabled = false;
                                                SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                                                if (m_clsCF.m_iNumTaps > 1)
                                                {
                                                    SetProp(false, 0, eControlProp.FP_ENABLE, btnContinue);
                                                    SetProp(false, 0, eControlProp.FP_ENABLE, btnRepeat);
                                                }
                                                SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);  // Give Cancel button focus so test button not pushed by mistake.
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // First successful poll after errors: the counters are
                                        // cleared and Test is re-enabled and focused.
                                        if (!bFirstErrPass)
                                        {
                                            bFirstErrPass = true;
                                            uErrCntSts = 0;
                                            uErrCntVolt = 0;
                                            m_bBtnTestEnabled = true;
                                            SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
                                            SetProp(true, 0, eControlProp.FP_FOCUS, btnTest);
                                        }
                                        iLoopDelay = 20;
                                        // Test is re-enabled only with no remote start, interlock
                                        // present, no external program running, no button press in
                                        // progress, no ESD and no test started.
                                        if (!m_bStartTestWithRemote && Program.s_clsIO.m_b250InterLock && !Program.s_sRPD.m_bExtPgmRunning && !m_bBtnPressInProgress && !Program.s_clsIO.StsRegESD && !m_bTestStarted) // This code allows for any transition from locked at KP to unlocked at KP
                                        {
                                            if (Program.bIs_MTO250())
                                            {
                                                // For 250 models this only enables Test when the
                                                // panel is ready and there is no pending setting
                                                // change; focus is not moved.
                                                if (this.m_b250TopPanelReady && (!btnTest.Enabled && (m_eSettingChg == 0)))
                                                {
                                                    SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
                                                }
                                            }
                                            else if ((m_eSettingChg == 0) && m_btnActiveButton == null)
                                            {
                                                this.m_bBtnTestEnabled = true;
                                                SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
                                                SetProp(true, 0, eControlProp.FP_FOCUS, btnTest);
                                            }
                                        }
                                    }
                                    Thread.Sleep(50);
                                    Application.DoEvents();
                                    if (Program.m_bCancelTest)
                                    {
                                        break;
                                    }
                                    // Third status refresh and press check of the pass, before the
                                    // variable-length sleep.
                                    if (Program.bIs_MTO250() && m_b250TopPanelReady)
                                    {
                                        Program.clsRW.vRequest_250_status();
                                        if (!Program.s_clsIO.m_b250HaveRemote)
                                        {
                                            m_bStartTestWithRemote = false;
                                        }
                                    }
                                    // Check for the 'HD ESD' and remote test lamp switch via the ESD or TEST.
                                    if (bIs_remote_lamp_pressed() || m_bTestButtonPressed)
                                    {
                                        if (Program.clsRW.m_bHaveRemTestLamp)
                                        {
                                            bRemoteTestLampPressed = true;
                                            break;  //Exit since we will Get_test for next column selection and test start.
                                        }
                                        else
                                        {
                                            bRemoteTestLampPressed = false;
                                            break;
                                        }
                                    }
                                    // Final slice of the pass, 20 or 500 ms depending on the error
                                    // state.
                                    Thread.Sleep(iLoopDelay);
                                    Application.DoEvents();
                                    if (Program.m_bCancelTest)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    // Pause delay; no cancel check is made while paused.
                                    Thread.Sleep(1000);
                                }
                            }  // while m_bIdle loop
                        }
                        else
                        {
                            // Not connected: the test flag is cleared and only Cancel is offered.
                            this.m_bBtnTestEnabled = false;
                            SetProp(true, 0, eControlProp.FP_ENABLE, btnCancelTest);
                            SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
                        }
                    }
                }  // if bGoIdle
                // Reached after the loop ends or when idle was skipped; it marks the thread
                // finished for code that waits on m_bIdleThreadDone.
                m_bIdle = false;
                this.m_bIdleThreadDone = true;
                clsLog.vLog("Idle loop exited.");
                // A test is only started after a remote lamp press or a Test button press.
                if (bRemoteTestLampPressed || m_bTestButtonPressed)
                {
                    if (bRemoteTestLampPressed)
                    {
                        //  Wait utill the external switch is released.
                        do
                        {
                            Thread.Sleep(50);
                            Program.s_clsIO.uiGet_status(clsHWIO.StatusValue.SV_INP);
                        }
                        while (Program.s_clsIO.RemoteSwitchPressed);
                        m_bGotRemTestLampPress = false;
                        m_bRemTestLampPressed = false;
                    }
                    // The button flag is cleared and the test marked started before InvokeTest is
                    // queued, so the next idle run does not see the old press.
                    m_bTestButtonPressed = false;
                    m_bTestStarted = true;
                    clsLog.vLog("IdleThreadProc: call InvokeTest(): bRemLampPressed: " + bRemoteTestLampPressed.ToString() + ", m_bTestButtonPressed: " + m_bTestButtonPressed.ToString());
                    // InvokeTest is queued to the form's thread with BeginInvoke; this thread ends
                    // without waiting for it.
                    this.BeginInvoke(new InvokeDelegate(this.InvokeTest));
                }
 
            }
        }
        #endregion
    }
}
