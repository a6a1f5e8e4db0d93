/*
 * Connects the form to the instrument and runs the background threads that surround a test. The
 * initialization thread connects, applies command-file settings and then starts the idle thread.
 * The idle thread polls status, tracks the interlock and read errors, and animates an idle message
 * until it is cancelled. The resistance thread makes sure the status timer is running, reconnects
 * if needed, runs vTest and vMeasure, and then restarts the idle thread. iConnect sets up
 * Ethernet, reads the firmware version, and chooses either the script-based or the
 * individual-command connection path; all of these share m_bConnected, m_bReConnect,
 * m_etsTestState, m_b250TopPanelReady and Program.m_bCancelTest.
 */
using System;
using System.Threading;
using System.Timers;
using System.Drawing;
using System.Windows.Forms;
using GraphCtrl;
using DorroNix;
using MMessageBox;

namespace PelroTo
{
    /// <summary>
    /// Summary description for frmHeatRun.
    /// </summary>
    public partial class frmHeatRun : System.Windows.Forms.Form
    {
        #region Subroutine to Draw Focus Rectangle
        //~~~~~~~~~~~~~~~~~~~~~~~~~~
        private void vDraw_focus_rectangle(System.Windows.Forms.Control ctrl,
                                            System.Windows.Forms.PaintEventArgs e)
        {
            // Draws a border along the four edges of ctrl's client rectangle with a 7-pixel blue
            // pen, using the Graphics object the caller's paint handler supplies.
            Pen focus_pen = new Pen(Color.Blue, 7);
            PointF start_point, end_point;

            //Top
            start_point = new PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y);
            // The right and bottom edges use X+Width and Y+Height. For a 100x30 control, the top
            // line runs from (0,0) to (100,0) and the bottom line from (0,30) to (100,30).
            end_point = new PointF((ctrl.ClientRectangle.X + ctrl.ClientRectangle.Width),
                                    ctrl.ClientRectangle.Y);
            e.Graphics.DrawLine(focus_pen, start_point, end_point);

            //Bottom
            start_point = new PointF(ctrl.ClientRectangle.X,
                                    ctrl.ClientRectangle.Y + ctrl.ClientRectangle.Height);
            end_point = new PointF((ctrl.ClientRectangle.X + ctrl.ClientRectangle.Width),
                                    (ctrl.ClientRectangle.Y + ctrl.ClientRectangle.Height));
            e.Graphics.DrawLine(focus_pen, start_point, end_point);

            //Left
            start_point = new PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y);
            end_point = new PointF(ctrl.ClientRectangle.X,
                                            ctrl.ClientRectangle.Y + ctrl.ClientRectangle.Height);
            e.Graphics.DrawLine(focus_pen, start_point, end_point);

            //Right
            start_point = new PointF((ctrl.ClientRectangle.X + ctrl.ClientRectangle.Width),
                                        ctrl.ClientRectangle.Y);
            end_point = new PointF((ctrl.ClientRectangle.X + ctrl.ClientRectangle.Width),
                                        (ctrl.ClientRectangle.Y + ctrl.ClientRectangle.Height));
            e.Graphics.DrawLine(focus_pen, start_point, end_point);
            // The pen is created on every call, so it is released here once all four lines have
            // been drawn.
            focus_pen.Dispose();

        }
        #endregion

        #region Subroutine to initialize variables and connect
        //~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        private void InitializeThreadProc()
        {
            eError eErr = eError.ERR_NONE;

            // This flag stays false while the method runs and becomes true only after the idle
            // thread has been started at the end.
            m_bInitializeThreadDone = false;

            // Waits one timer interval and pumps messages before the first control update and the
            // connect attempt.
            Thread.Sleep(c_TimerInterval);
            Application.DoEvents();

            if (!Program.bIs_MTO250())
            {
                // On models other than the 250, btnTest is disabled before connecting. It is
                // disabled again after a successful connect.
                SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
            }

            vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.CHECKING_CONNECTION), eMTODataType.MRD_STATUS);
            Application.DoEvents();

            // A pending recommended-current error is shown to the operator, and vSelect_current
            // runs before any connect attempt is made.
            if(m_strRecommendedCurrentError != "")
            {
                Program.eShowMsgBox(m_strRecommendedCurrentError , eMBMsgType.ERROR,
                                                eMBButtons.OK);
                vSelect_current();
            }

            Thread.Sleep(500);
            // On success the method marks the form connected, waits 500 ms, and applies the
            // command-file settings along with the stored settings-error flag. On failure it only
            // displays the error.
            eErr = iConnect();
            if (eErr == eError.ERR_NONE)
            {
                m_bConnected = true;

                Thread.Sleep(500);
                vProcess_cmd_settings_update(m_bCmdFileSettingsErr);
            }
            else
            {
                vDisplay_error(eErr, false);
            }
            // The success branch clears the status line. In an automatic heat-run mode with
            // winding confirmation turned on, it also prompts the operator to select a phase.
            if (eErr == eError.ERR_NONE)
            {
                vDisplay_status(eStatusMsgs.SM_CLEAR);
                if (!Program.bIs_MTO250())
                {
                    SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                }
                Thread.Sleep(50);
                Application.DoEvents();

                if (m_eAutomatic != clsConfig.eHRModes.NONE)
                {
                    if (m_bConfirmWinding)
                    {
                        vDisplay_next_test_msg(eLanguageID.SEL_PHASE_FOR_TEST);
                    }
                }
            }

            // The idle thread starts whether or not the connect succeeded. IdleThreadProc checks
            // m_bConnected itself and, when not connected, only enables the cancel button.
            m_IdleThread = new System.Threading.Thread(IdleThreadProc);
            m_IdleThread.Start();

            m_bInitializeThreadDone = true;
        }
        #endregion Subroutine to initialize variables and connect

        #region Idle Thread Proc Process Register 250 Status

        //~~~~~~~~~~~~~~
   private void IdleThreadProc()
  {
    eError eErr;
    string strDots = "";

    ushort uStsErrCnt;
    ushort uVoltErrCnt;
    ushort uCntr = 0;
    DateTime dtBefore;
    DateTime dtAfter;
    uint uiElapsedMS;

    // True until an idle-messaging failure is reported. Only the first failure of a run updates
    // the display and the buttons. The next success sets it back to true and re-enables the
    // reference-time button.
    bool bFirstReadErr = true;

    // bCurrentControlNext is false while the interlock is open. bNonCurentControlFocusSave is true
    // until the button state has been saved for the current open-interlock episode.
    // bNonCurentControlFocusNxt holds the saved Enabled state of btnStartRefTime, which is
    // restored when the interlock closes.
    bool bCurrentControlNext = true;
    bool bNonCurentControlFocusSave = true;
    bool bNonCurentControlFocusNxt = true;

      if ((m_etsTestState == eTestState.TS_FINISH) &&
          Program.s_clsCfg.m_bAutoPgmClose &&
          (m_eMeasErr == eError.ERR_NONE))
      {
        // A finished, error-free test with auto-close configured closes the form through
        // BeginInvoke, so Close runs on the UI thread. No polling happens on this path.
        BeginInvoke(new InvokeDelegate(Close));
      }
      else
      {
        uStsErrCnt = 0;
        uVoltErrCnt = 0;
        uCntr = 0;
        // Cleared here and set again at the end of the method on every path. It is false only
        // while the idle thread is actually doing work.
        m_bIdleThreadDone = false;

        if (!m_bFormClosing)
        {
          if (!Program.m_bXfrmrCharged)
          {
            float fCurrent = 0f;

            // When the transformer is not charged, the current field shows 0.0, because "N1"
            // formats the value with one decimal place.
            vDisplay_form_data(fCurrent.ToString("N1"), eMTODataType.MRD_I);
          }

          if (m_bConnected)
          {
            if (Program.bIs_MTO250())
            {
              if (m_b250TopPanelReady)
              {
                // A single status request and interlock check run before the loop. If the
                // interlock is open, the warning box is shown once and the reference-time button
                // is disabled.
                Program.clsRW.vRequest_250_status();

                if (!Program.s_clsIO.m_b250InterLock)
                {
                  m_bBtnRefTimeEnabled = false;
                  bCurrentControlNext = false;
                  if (bNonCurentControlFocusSave)
                  {
                    bNonCurentControlFocusNxt = btnStartRefTime.Enabled;
                    SetProp(false, 0, eControlProp.FP_ENABLE, btnStartRefTime);
                    bNonCurentControlFocusSave = false;

                    Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.INTERLOCK_MISSING), eMBMsgType.WARNING,
                                        eMBButtons.OK);

                    eErr = eError.ERR_HW_ABORT_INTERLOCK;
                  }
                }
              } // If I have 250 Status
            }

            if (m_etsTestState != eTestState.TS_FINISH)
            {
              if (Program.bIs_MTO250())
              {
                if (Program.s_clsIO.m_uFWVersion > 0x400)
                {
                  // The break-before-make check is sent only when the firmware version is above
                  // 0x400.
                  eErr = Program.s_clsIO.iCheck_break_b4_make(false);
                }

                // Turn on the remote test light
                if (Program.s_clsIO.m_b250HaveRemote && m_b250TopPanelReady)
                {
                  Program.clsRW.iSchedule_remote_test_lamp(0,0,0,0);
                }

                // Present a message box informing the operator to plug in the
                // jumper.
                if (m_bDisplayConnectionFrm)
                {
                  // On the first idle entry the flag is only set, so the jumper message appears
                  // from the next idle entry onward, for the current m_iTestPart.
                  vDisplay_jumper_msgbox(m_iTestPart);
                }
                else
                {
                  m_bDisplayConnectionFrm = true;
                }
              }
              else
                if (m_etsTestState == eTestState.TS_LAST)
                {
                  // Models other than the 250 enable and focus the reference-time button only when
                  // the test is in the TS_LAST state.
                  vEnable_focus_btn(btnStartRefTime);
                }
            }

            m_bIdle = true;

            // dtBefore marks the start of the current 500 ms window for the idle-dots animation.
            dtBefore = DateTime.Now;

            // The loop keeps running while m_bIdle is true. In this method the only ways out are
            // the three cancel checks, and the flag is cleared after the loop.
            while (m_bIdle)
            {
              if (!m_bPauseIdleLoop)
              {
                if (Program.bIs_MTO250())
                {
                  if (!m_b250TopPanelReady)
                  {
                    // The reference-time button stays disabled until the 250 top panel counts as
                    // ready.
                    SetProp(false, 0, eControlProp.FP_ENABLE, btnStartRefTime);

                    if (DorroNix.clsLibMain.s_clsSim.m_iSimulate == 0)
                    {
                      // On real hardware the panel counts as ready 12000 ms after
                      // m_dt250TopPanelDelay, which the connect routines set. Ticks are 100 ns
                      // each, so dividing by TicksPerMillisecond (10,000) gives milliseconds. For
                      // example, a delay set 12.5 s earlier gives 12500 > 12000, and the panel
                      // becomes ready.
                      if ((uint)((DateTime.Now.Ticks - m_dt250TopPanelDelay.Ticks) / TimeSpan.TicksPerMillisecond) > 12000)
                      {
                        m_b250TopPanelReady = true;

                        // After the delay, the button is enabled and focused only if the ESD
                        // status bit is clear, the button is still disabled, no other button is
                        // active, and reference time is allowed.
                        if ((!Program.s_clsIO.StsRegESD) && (!btnStartRefTime.Enabled) &&
                            (m_btnActiveButton == null) && m_bBtnRefTimeEnabled)
                        {
                          SetProp(true, 0, eControlProp.FP_ENABLE, btnStartRefTime);
                          SetProp(true, 0, eControlProp.FP_FOCUS, btnStartRefTime);
                        }
                      }
                    }
                    else
                    {
                      // In simulation the panel is ready immediately, and the button is enabled
                      // whenever no other button is active.
                      m_b250TopPanelReady = true;

                      if (m_btnActiveButton == null)
                      {
                        SetProp(true, 0, eControlProp.FP_ENABLE, btnStartRefTime);
                        SetProp(true, 0, eControlProp.FP_FOCUS, btnStartRefTime);
                      }
                    }
                  }

                  if (m_b250TopPanelReady)
                  {
                    // While the panel is ready, every loop pass requests a fresh 250 status. All
                    // lamps are switched off unless break-before-make has been received.
                    Program.clsRW.vRequest_250_status();

                    if (!m_bGotBreakBeforeMake)
                    {
                      Program.s_clsIO.eSend_250_all_lamps(false);
                    }

                    // Check for Interlock
                    if (!Program.s_clsIO.m_b250InterLock)
                    {
                      m_bBtnRefTimeEnabled = false;
                      bCurrentControlNext = false;
                      // The save flag makes this block run once per open-interlock episode. It
                      // saves the reference-time button state, greys out both action buttons,
                      // moves focus to Cancel and shows the warning once, rather than on every 50
                      // ms pass.
                      if (bNonCurentControlFocusSave)
                      {
                        bNonCurentControlFocusNxt = btnStartRefTime.Enabled;
                        SetProp(false, 0, eControlProp.FP_ENABLE, btnStartRefTime);
                        SetProp(true, 0, eControlProp.FP_BACKCOLOR_BTN, btnStartRefTime);
                        SetProp(true, 0, eControlProp.FP_FORECOLOR, btnStartRefTime);
                        SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                        SetProp(true, 0, eControlProp.FP_BACKCOLOR_BTN, btnTest);
                        SetProp(true, 0, eControlProp.FP_FORECOLOR, btnTest);
                        SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
                        bNonCurentControlFocusSave = false;

                        Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.INTERLOCK_MISSING), eMBMsgType.WARNING,
                                            eMBButtons.OK);

                        eErr = eError.ERR_HW_ABORT_INTERLOCK;
                      }
                    }
                    else
                    {
                      // This block runs on the first pass after the interlock closes. It restores
                      // the saved Enabled and Focus state of the reference-time button, re-arms
                      // the save flag, and shows the jumper message again unless the test has
                      // finished.
                      if (!bCurrentControlNext)
                      {
                        m_bBtnRefTimeEnabled = true;
                        bCurrentControlNext = true;
                        if (m_bBtnRefTimeEnabled)
                        {
                          SetProp(bNonCurentControlFocusNxt, 0, eControlProp.FP_ENABLE, btnStartRefTime);
                          SetProp(bNonCurentControlFocusNxt, 0, eControlProp.FP_FOCUS, btnStartRefTime);
                        }
                        bNonCurentControlFocusSave = true;
                        if (m_etsTestState != eTestState.TS_FINISH)
                        {
                          vDisplay_jumper_msgbox(m_iTestPart);
                        }
                      }
                      // Enable Reference Time button if the Test Time timer is disabled.
                      if ((m_etsTestState != eTestState.TS_FINISH) && (!tmrTestTime.Enabled) &&
                          (m_btnActiveButton == null) && m_bBtnRefTimeEnabled &&
                          (!Program.s_clsIO.StsRegESD) && (!btnStartRefTime.Enabled))
                      {
                        // These calls pass 1 as the second argument, whereas every other SetProp
                        // call in this file passes 0.
                        SetProp(true, 1, eControlProp.FP_ENABLE, btnStartRefTime);
                        SetProp(true, 1, eControlProp.FP_FOCUS, btnStartRefTime);
                      }
                    }

                  } // If we got 250 Status
                } // If this is MTO 250

                 dtAfter = DateTime.Now;
                 // For example, if dtBefore is 480 ms old, no update happens yet. At 510 ms the
                 // text is refreshed and the window restarts.
                 uiElapsedMS = (uint)((dtAfter.Ticks - dtBefore.Ticks) / TimeSpan.TicksPerMillisecond);
                 if (uiElapsedMS >= 500)
                 {
                   strDots = Program.s_clsLang.strGet_text(eLanguageID.IDLE);
                   // uCntr cycles 1,2,3,4,5,0, so the status shows IDLE followed by one to five "
                   // ." pairs and then none, advancing every half second.
                   uCntr = (ushort)(uCntr+1);
                   if (uCntr > 5)
                     uCntr = 0;
                   for (int i = 0; i < uCntr; i++)
                     strDots += " .";
                   vDisplay_form_data(strDots, eMTODataType.MRD_STATUS);

                   Application.DoEvents();

                   dtBefore = DateTime.Now;
                 }

                 // Each loop pass sleeps 50 ms and then checks for cancel, so a cancel is noticed
                 // without waiting for the messaging step.
                 Thread.Sleep(50);
                 Application.DoEvents();
                 if (Program.m_bCancelTest)
                 {
                   break;
                 }

              if (!Program.s_sRPD.m_bExtPgmRunning)
              {
                 // This step runs only when no external program is running. It updates the status
                 // and voltage error counters by reference, and those counters decide what the
                 // error text says.
                 eErr = Program.clsFnc.iDo_idle_loop_messaging(ref uStsErrCnt, ref uVoltErrCnt);
                 Application.DoEvents();
                 if (Program.m_bCancelTest)
                 {
                   break;
                 }
                 if (eErr != eError.ERR_NONE)
                 {
                   strDots = "";
                   // A counter must exceed 3 before its text is added. For example, uStsErrCnt = 4
                   // and uVoltErrCnt = 2 gives only "Error from getting status. ". The log lines
                   // below are written on every failing pass.
                   if (uStsErrCnt > 3)
                     strDots = "Error from getting status. ";
                   if (uVoltErrCnt > 3)
                     strDots += "Error reading Pos Volt.";

                   clsLog.vLog("Idle Loop error: " + strDots);
                   clsLog.vLog("                 uErrCntSts: " + uStsErrCnt.ToString());
                   clsLog.vLog("                 uErrCntVolt: " + uVoltErrCnt.ToString());
                   clsLog.vLog("                 iErr: " + eErr.ToString());
                   clsLog.vLog("                 s_clsIO.Error: " + Program.s_clsIO.Error);
                   clsLog.vLog("                 s_clsIO.Response: " + Program.s_clsIO.Response);

                   if (bFirstReadErr)
                   {
                     // Only the first failure in a run records the error (when the ESD status bit
                     // is set) and displays it. Unless the test has finished, it also disables
                     // both action buttons, focuses Cancel, stops blinking and the test timer, and
                     // resets the time to "00:00" and zero ticks.
                     bFirstReadErr = false;
                     if (Program.s_clsIO.StsRegESD)
                     {
                       vRecord_error(eErr);
                     }

                     vDisplay_error(eErr, true);
                     if (m_etsTestState != eTestState.TS_FINISH)
                     {
                       SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                       SetProp(true, 0, eControlProp.FP_BACKCOLOR_BTN, btnTest);
                       SetProp(true, 0, eControlProp.FP_FORECOLOR, btnTest);
                       SetProp(false, 0, eControlProp.FP_ENABLE, btnStartRefTime);
                       SetProp(true, 0, eControlProp.FP_BACKCOLOR_BTN, btnStartRefTime);
                       SetProp(true, 0, eControlProp.FP_FORECOLOR, btnStartRefTime);
                       SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
                       m_bBlinkButton = false;
                       tmrTestTime.Enabled = false;
                       SetPropText("00:00", btnStartRefTime);
                       m_uiTimerTicks = 0;
                     }
                   }
                 }
                 else
                 {
                   if (!bFirstReadErr)
                   {
                     // The first success after a reported failure resets both error counters and
                     // re-enables the reference-time button with focus and blinking.
                     bFirstReadErr = true;

                     uStsErrCnt = 0;
                     uVoltErrCnt = 0;

                     SetProp(true, 0, eControlProp.FP_ENABLE, btnStartRefTime);
                     SetProp(true, 0, eControlProp.FP_FOCUS, btnStartRefTime);
                     m_bBlinkButton = true;
                   }

                   if ((Program.s_clsCfg.m_eHRAutomatic  == clsConfig.eHRModes.SEMI_AUTO_3PH) &&
                       (m_iTestPart > 1))
                   {
                     // In semi-automatic three-phase mode, from the second test part onward,
                     // btnTest is enabled on every successful pass.
                     SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
                   }
                 }
              }
                 // Check for cancel and if no error, get new values for Voltage and Current.
                 Thread.Sleep(c_TimerInterval);
                 // A second sleep of c_TimerInterval with a cancel check ends each active loop
                 // pass. A paused loop instead sleeps 1000 ms without polling.
                 Application.DoEvents();
                 if (Program.m_bCancelTest)
                 {
                   break;
                 }
              }
              else
                Thread.Sleep(1000);
            }
          }
          else
          {
            // When not connected, the loop is skipped entirely. Reference time is disallowed, and
            // only Cancel is enabled and focused.
            m_bBtnRefTimeEnabled = false;
            SetProp(true, 0, eControlProp.FP_ENABLE, btnCancelTest);
            SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
          }
        }
      }

      // Both flags are set on every exit, including the auto-close path.
      m_bIdle = false;
      m_bIdleThreadDone = true;
  }

    #endregion Idle Thread Proc Process Register 250 Status

    #region Resisitance Test Thread Proc

    //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        private void ResistanceThreadProc()
        {
            // The done flag is set to true just before vTest, back to false before vMeasure, and
            // to true again at the end.
            m_bResistanceThreadDone = false;
            if (!m_bFormClosing && !Program.m_bCancelTest)
            {
                // The status timer is created on first use with a period of c_TimerInterval. Later
                // runs restart it only if it was stopped, and they clear both stop flags first.
                SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
                // Start the timer that will send status request.
                if (m_tmrStatus == null)
                    m_tmrStatus = new System.Threading.Timer(timerDelegate, this, c_TimerInterval, c_TimerInterval);
                else
                    if (m_bTimerStopped)
                    {
                        m_bTimerStopped = false;
                        m_bStopTimer = false;
                        m_tmrStatus.Change(c_TimerInterval,c_TimerInterval);
                    }
                if (!m_bConnected)
                {
                    // If the form is not connected, it reconnects first. A failed reconnect shows
                    // FINISH on the test button, and no test or measurement runs.
                    if (iConnect() == eError.ERR_NONE)
                    {
                        m_bConnected = true;
                    }
                    else
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.FINISH), eMTODataType.MRD_TEST_BUTTON);
                    }
                }
                if (m_bConnected)
                {
                    // Bit value 16 of the input register sets the form's remote-test-lamp flag.
                    // iConnect_scripts sets the same-named field on clsRW instead.
                    if ((Program.s_clsIO.Inp & 16) != 0)
                    {
                        m_bHaveRemTestLamp = true;
                    }
                    else
                    {
                        m_bHaveRemTestLamp = false;
                    }
                    // Resistance Routine
                    if (m_etsTestState == eTestState.TS_START)
                    {
                        // vTest runs only from the TS_START state. vMeasure then runs unless a
                        // cancel was raised, including one raised during vTest.
                        m_bResistanceThreadDone = true;
                        vTest();

                    }
                    if (!Program.m_bCancelTest)
                    {
                        m_bResistanceThreadDone = false;
                        vMeasure();
                    }
                }
            }

            if (!Program.m_bXfrmrCharged && m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_3PH)
            {
                // In semi-automatic three-phase mode with the transformer not charged, the cancel
                // button is relabelled EXIT.
                SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);
            }

            m_bResistanceThreadDone = true;

            // The idle thread restarts on every path, so idle polling resumes after a measurement,
            // a cancel or a failed reconnect.
            m_IdleThread = new System.Threading.Thread(IdleThreadProc);
            m_IdleThread.Start();
          }
        #endregion

        #region Routine to Connect to MTO

    #region iConnect Routine For MTO1005 and MTO250

        private eError iConnect()
        {
            eError eErr = eError.ERR_NONE;

            // The socket timeout is logged to the test status before any network activity.
            vAdd_test_status("Socket Read/write timeout: " + clsLibMain.s_iSocketTimeout.ToString());

            vDisplay_status(eStatusMsgs.SM_CONNECTING);

            // Ethernet setup uses the configured model. Only if setup succeeds is the FPGA version
            // read into Program.s_uMTOVersion, which later decides the connection path.
            eErr = Program.s_clsChkEnet.eSetup_enet(m_clsCF.MTOModel, Program.s_eMTOModelInst, Program.s_clsCfg, Program.s_clsIO);

            if (eErr == eError.ERR_NONE)
            {
                eErr = Program.s_clsIO.iRead_FPGA_Version(out Program.s_uMTOVersion);
            }

            // On real hardware, an Ethernet or version failure skips both connection paths and
            // returns that error. In simulation, the individual-command path always runs and
            // overwrites eErr, and s_bUseFW only follows the force flag.
            if (clsLibMain.s_clsSim.m_iSimulate == 0)
            {
                if (eErr == eError.ERR_NONE)
                {
                    Program.vRecord_fw_version(Program.s_uMTOVersion);

                    // Firmware at 0x501 or above uses scripts unless individual commands are
                    // forced. For example, 0x560 takes the script path, and because m_bConnected
                    // was set there and 0x557 <= 0x560 < 0x900, the BB4M disable button is enabled
                    // and vDisable_BB4M(false) is sent.
                    if ((Program.s_uMTOVersion >= 0x501) &&
                        (!Program.s_clsCfg.m_bForceIndividualCmds))
                    {
                        Program.s_bUseFW = true;

                        eErr = iConnect_scripts();
                        if ((m_bConnected) && (Program.s_uMTOVersion >= 0x557) &&
                            (Program.s_uMTOVersion < 0x900))
                        {
                            SetProp(true, 0, eControlProp.FP_ENABLE, btnDisableBB4M);
                            Program.clsRW.vDisable_BB4M(false);
                        }

                    }
                    else
                    {
                        Program.s_bUseFW = false;
                        eErr = iConnect_individual_cmds();
                    }

                }
            }
            else
            {
                if (!Program.s_clsCfg.m_bForceIndividualCmds)
                {
                    Program.s_bUseFW = true;
                }
                eErr = iConnect_individual_cmds();
            }
            return eErr;
        }

        private eError iConnect_individual_cmds()
        {
            ushort uMTOVersion;
            eError eErr = eError.ERR_NONE;

            eMTOTypeFW eFWType;
            string strDots, strTemp;
            int i, j, j2, i2;
            bool bPingSkipped = false;

            if (eErr == eError.ERR_NONE)
            {
                // The current status text is captured so that progress dots can be appended to it
                // during the retries below.
                strTemp = lblStatus.Text;
            // The Ethernet performance check and the reboot wait run only on a full connect, not
            // when m_bReConnect is set.
            if (!m_bReConnect)
            {
                    for (j = 0; j < 5; j++)                                // Need to do the performance test every time on connect
                    {
                        Application.DoEvents();
                        if (Program.m_bCancelTest) break;

                        if (bPingSkipped)
                        {
                            eErr = eError.ERR_ENET_MSGS_TOO_SLOW;
                        }
                        else if (!Program.s_clsCfg.m_bSkipPerformanceChk)
                        {
                            eErr = Program.s_clsChkEnet.eCheck_enet_resp_time(Program.s_clsIO.TCPAddr);
                        }
                        else
                        {
                            eErr = eError.ERR_NONE;
                        }

                        // Only ERR_ENET_MSGS_TOO_SLOW is retried. The loop makes up to five
                        // attempts one second apart and stops at the first success or any other
                        // result.
                        if (eErr == eError.ERR_NONE || eErr != eError.ERR_ENET_MSGS_TOO_SLOW) break;

                        // On the fifth too-slow result, the slow-Ethernet dialog appears. Cancel
                        // runs the performance setup program and arms the reboot wait. Either way,
                        // the error is cleared and the form is re-enabled and made topmost.
                        if (j == 4)
                        {
                            vAdd_test_status("Ethernet messages are too slow: " + Program.s_clsChkEnet.AvgTimePerMsg.ToString());
                            frmEnetSlow f = new frmEnetSlow();
                            DialogResult dlgrslt = f.ShowDialog();
                            f.Dispose();
                            if (dlgrslt == DialogResult.Cancel)
                            {
                                vRun_performance_setup_program();

                                bPingSkipped = true;
                            }

                            eErr = eError.ERR_NONE;
                            SetProp(true, 0, eControlProp.FP_ENABLE, this);
                            SetProp(true, 0, eControlProp.FP_TOP_MOST, this);
                            break;
                        }

                        strDots = "  ";
                        // On attempt j, the status shows j+1 ". " pairs after the saved text.
                        for (i = 0; i <= j; i++)
                        {
                            strDots += ". ";
                        }
                        vDisplay_form_data(strTemp + strDots, eMTODataType.MRD_STATUS);
                        Thread.Sleep(1000);
                    }

                    // Wait 20 or 35 seconds to let the MTO reboot, if an MTO wasn't
                    // ready to process messages.
                    ushort uSecsToWait = 20;
                    // After the setup program runs, this waits 20 s for the MWA model and 35 s
                    // otherwise, one second per step, checking for cancel each second.
                    if (bPingSkipped)
                    {
                        strDots = "  ";
                        bPingSkipped = false;

                        if (Program.s_eMTOModel == eMTOModel.MODEL_MWA)
                        {
                            uSecsToWait = 20;
                        }
                        else
                        {
                            uSecsToWait = 35;
                        }

                        for (j2 = 0; j2 < uSecsToWait; j2++)
                        {
                            if (Program.m_bCancelTest) break;

                            // The dots restart every fifth second. For example, j2 = 0 shows only
                            // spaces, j2 = 1 to 4 add one pair each, and j2 = 5 starts over.
                            if ((j2 % 5) == 0)
                            {
                                strDots = "  ";
                            }
                            else
                            {
                                strDots += ". ";
                            }
                            vDisplay_form_data(strTemp + strDots, eMTODataType.MRD_STATUS);
                            Thread.Sleep(1000);
                        }
                    }
                }

                if (!Program.m_bCancelTest)
                {

                    vAdd_test_status("Get the Firmware Version.");

                    vAdd_test_status("Get status register.");

                    j = 0;
                    // ESD reads are retried up to 11 times (j2 = 0 to 10), with a one-second sleep
                    // after each failure except the last, so the wait is about 10 s. The dots
                    // cycle through one to five pairs.
                    for (j2 = 0; true; j2++)
                    {
                        eErr = Program.clsRW.iGet_ESD();
                        if (eErr == eError.ERR_NONE)
                        {
                            break;
                        }
                        strDots = "  ";
                        for (i2 = 0; i2 <= j; i2++)
                        {
                            strDots += ". ";
                        }
                        if (++j >= 5)
                        {
                            j = 0;
                        }
                        vDisplay_form_data(strTemp + strDots, eMTODataType.MRD_STATUS);
                        if (j2 >= 10)
                        {
                            break;
                        }
                        else
                        {
                            // Retry every second for up to ten seconds
                            Thread.Sleep(1000);
                        }
                    }
                    if (eErr == eError.ERR_NONE)
                    {
                        eErr = Program.s_clsIO.iWho_am_i(out eFWType);

                        if (eFWType != eMTOTypeFW.MTO_NONE)
                        {
                            if ((eFWType == eMTOTypeFW.MTO_250) || (eFWType == eMTOTypeFW.MTO_250_PC))
                            {
                                Program.s_eMTOType = eMTOType.MTO_250;
                                Program.s_eMTOModel = eMTOModel.MODEL_MTO_250;
                                Program.s_clsIO.MTOModel = eMTOModel.MODEL_MTO_250;
                                eErr = Program.s_clsIO.eCheck_for_busy();
                            }
                        }

                        if (eErr == eError.ERR_NONE)
                        {
                            // The FPGA read fills uMTOVersion, but iSend_IAM then overwrites it.
                            // The version from the I-Am message is the one stored and recorded.
                            eErr = Program.s_clsIO.iRead_FPGA_Version(out uMTOVersion);
                            if (eErr == eError.ERR_NONE)
                            {
                                eErr = Program.s_clsIO.iSend_IAM(false, out uMTOVersion);

                                if ((eErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
                                {
                                    Program.s_uMTOVersion = uMTOVersion;
                                    Program.vRecord_fw_version(Program.s_uMTOVersion);

                                    if (Program.bIs_MTO250())
                                    {
                                        // This records the start of the 12-second top-panel wait
                                        // used by the idle loop. If this is not the first time
                                        // under PC control, the panel is marked ready at once.
                                        m_dt250TopPanelDelay = DateTime.Now;

                                        if (!Program.s_clsIO.FirstTimeForPCControl)
                                        {
                                            m_b250TopPanelReady = true;
                                        }
                                    }

                                    // The version is stored in hexadecimal, so 0x271 becomes
                                    // "271".
                                    m_clsDF.m_strFirmwareVersion = uMTOVersion.ToString("X");

                                    vAdd_test_status("MTO Firmware Version: " + uMTOVersion.ToString("X"));

                                    // The FW will get the 250 Top Panel Remote Inputs every
                                    // time that it receives an I Am The PC message.
                                    Program.clsRW.m_bCheckISense = false;

                                    vAdd_test_status("  Stop checking for break before make.");

                                    Program.s_clsIO.iCheck_break_b4_make(false);

                                    vAdd_test_status("Default value, IMS1");

                                    // With FW 5XX the current used to not be the same as the
                                    // old FW.  So to be the same, by default, the IMS1 needs
                                    // to be set by the SW.  The PC should be able to set the
                                    // Current control to LOW and not change the IMS1.
                                    eErr = Program.s_clsIO.iSend((ushort)788,
                                                                    32u,
                                                                    true);
                                    // Each setup step below runs only if every earlier step
                                    // succeeded and no cancel was raised.
                                    if ((eErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
                                    {
                                        vAdd_test_status("ADC, normal operating mode");

                                        eErr = Program.s_clsIO.iSetADC(RegisterSelect.MODE, (ushort)7, false);
                                        if ((eErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
                                        {
                                            vAdd_test_status("Set Current control to LOW.");
                                            eErr = Program.clsRW.iSet_current_level(1);
                                            if ((eErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
                                            {
                                                // The break-before-make settings from the
                                                // configuration are written only for firmware 0x271
                                                // or later.
                                                if (uMTOVersion >= 0x271)
                                                {
                                                    eErr = Program.clsFnc.iWrite_MTO_breakb4make(Program.s_clsCfg.m_uiBkB4MkTransSens,
                                                                                                    Program.s_clsCfg.m_uBreakB4MakeBit);
                                                }

                                                if ((eErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
                                                {
                                                    vAdd_test_status("Get the calibration constants and serial number.");
                                                    eErr = Program.clsEEPrm.iRead(uMTOVersion);
                                                    // ERR_HW_VOLT_CAL still lets the serial number be
                                                    // stored, but it stays in eErr, so the connect is
                                                    // reported as failed.
                                                    if (eErr == eError.ERR_NONE || eErr == eError.ERR_HW_VOLT_CAL)
                                                    {
                                                        m_clsDF.m_strSerialNumber = Program.clsEEPrm.m_strSerialNum;
                                                        vAdd_test_status("Serial Number: " + Program.clsEEPrm.m_strSerialNum);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (Program.m_bCancelTest)
                                    {
                                        // A cancel during any of these steps is reported as
                                        // ERR_HW_RCVD_ABORT, whatever the last step returned.
                                        eErr = eError.ERR_HW_RCVD_ABORT;
                                    }
                                }
                            }
                        }
                        if (eErr != eError.ERR_NONE)
                        {
                            // Any failure after a successful ESD read moves the test to TS_FINISH
                            // and shows the error, so the idle thread later treats the test as
                            // finished.
                            vRecord_error(eErr);
                            m_etsTestState = eTestState.TS_FINISH;
                            vDisplay_error(eErr, false);
                            vAdd_test_status(eErr.ToString());
                        }
                    }
                    else if (eErr == eError.ERR_HW_RCVD_ABORT)
                    {
                        eErr = eError.ERR_HW_RCVD_ABORT;
                    }
                }
            }
            if (eErr == eError.ERR_NONE)
            {
                // On success, the status is cleared, the configuration is written, and on the 250
                // the remote switch handling is turned back on.
                vDisplay_status(eStatusMsgs.SM_CLEAR);
                Program.s_clsCfg.bWrite();
                if (Program.bIs_MTO250())
                {
                    Program.s_clsIO.Ignore2xxRemoteSwitch = false;
                }
            }
            else
            {
                vAdd_test_status(Program.s_clsErr.strGet_error(eErr));
                vRecord_error(eErr);
                // A busy instrument also gets a message box saying it is under the control of
                // another device, with a hint to cycle the power.
                if (eErr == eError.ERR_INSTRUMENT_BUSY)
                {
                    Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.UNDER_CONTROL_OF_ANOTHER_DEVICE) + "\n" +
                                        Program.s_clsLang.strGet_text(eLanguageID.IF_NOT_CYCLE_POWER), eMBMsgType.ERROR,
                                        eMBButtons.OK);
                }
            }
            vAdd_test_status("iConnect: returning: " + eErr.ToString());
            return eErr;
        }
        #endregion iConnect Routine For MTO1005 and MTO250

	/// <summary>
        /// Connects to the MTO using the firmware scripts
	/// </summary>
        /// <return>error</return>
        
        private eError iConnect_scripts()
        {
            eError eErr = eError.ERR_NONE;
            int j, j2, k;
            string strDots,strTemp;
            eMTOTypeFW eFWType;
            ushort uMTOVersion;
            ushort uCurrentControl;
            bool bReadConfig = false;

            j = 0;
            j2 = 0;

            strTemp = lblStatus.Text;
            // The version starts as the one iConnect read and is replaced by the I-Am reply once
            // that succeeds.
            uMTOVersion = Program.s_uMTOVersion;

            // Uses the same ESD retry scheme as the individual-command path: up to 11 reads about
            // one second apart, with cycling dots.
            for (j2 = 0; true; j2++)
            {
                eErr = Program.clsRW.iGet_ESD();
                if (eErr == eError.ERR_NONE)
                {
                    break;
                }
                strDots = "  ";
                for (k = 0; k <= j; k++)
                {
                    strDots += ". ";
                }
                if (++j >= 5)
                {
                    j = 0;
                }
                vDisplay_form_data(strTemp + strDots, eMTODataType.MRD_STATUS);
                if (j2 >= 10)
                {
                    break;
                }
                else
                {
                    // Retry every second for up to ten seconds
                    Thread.Sleep(1000);
                }
            }
            if (eErr == eError.ERR_NONE)
            {

                vAdd_test_status("Send Who Am I.");

                eErr = Program.s_clsIO.iWho_am_i(out eFWType);

                vAdd_test_status("I am = " + eFWType.ToString());

                if (eFWType != eMTOTypeFW.MTO_NONE)
                {
                    if ((eFWType == eMTOTypeFW.MTO_250) || (eFWType == eMTOTypeFW.MTO_250_PC))
                    {
                        if (Program.s_eMTOType != eMTOType.MTO_250)
                            bReadConfig = true;
                        Program.s_eMTOType = eMTOType.MTO_250;
                        Program.s_eMTOModel = eMTOModel.MODEL_MTO_250;
                        Program.s_clsIO.MTOModel = eMTOModel.MODEL_MTO_250;
                        vAdd_test_status("Check for busy.");
                        eErr = Program.s_clsIO.eCheck_for_busy();
                    }
                    else if ((eFWType == eMTOTypeFW.MTO_3XX) || (eFWType == eMTOTypeFW.MTO_210P))
                    {
                        if (Program.s_eMTOType != eMTOType.MTO_3XX)
                            bReadConfig = true;
                    }
                }
                if (eErr == eError.ERR_NONE)
                {
                    eErr = Program.s_clsIO.iSend_IAM(false, out uMTOVersion);
                }

                if (eErr == eError.ERR_NONE)
                {
                    if (Program.bIs_MTO250())
                    {
                        // Same top-panel timing as the individual-command path. The panel is ready
                        // immediately unless this is the first time under PC control.
                        m_dt250TopPanelDelay = DateTime.Now;

                        if (!Program.s_clsIO.FirstTimeForPCControl)
                        {
                            m_b250TopPanelReady = true;
                        }
                    }

                    m_clsDF.m_strFirmwareVersion = uMTOVersion.ToString("X");

                    vAdd_test_status("MTO Firmware Version: " + uMTOVersion.ToString("X"));
                    // The FW will get the 250 Top Panel Remote Inputs every
                    // time that it receives an I Am The PC message.
                    Program.clsRW.m_bCheckISense = false;

                    // Maintain backward compatibility with 5xx FW.
                    uCurrentControl = Program.clsRW.uGet_current_control(1);

                    // The IMS1 value 32, the current-control value from uGet_current_control(1)
                    // and the configured break-before-make settings all go to the instrument in
                    // one iInit_hardware call.
                    eErr = Program.s_clsIO.iInit_hardware((ushort)32,
                                                            uCurrentControl,
                                                            Program.s_clsCfg.m_uiBkB4MkTransSens,
                                                            Program.s_clsCfg.m_uBreakB4MakeBit);
                    // The calibration constants and serial number are read only on a full connect,
                    // not on a reconnect.
                    if ((eErr == eError.ERR_NONE) && (!Program.m_bCancelTest)
                        && (!m_bReConnect))
                    {
                        vAdd_test_status("Get the calibration constants and serial number.");
                        eErr = Program.clsEEPrm.iRead(uMTOVersion);
                        if (eErr == eError.ERR_NONE || eErr == eError.ERR_HW_VOLT_CAL)
                        {
                            m_clsDF.m_strSerialNumber = Program.clsEEPrm.m_strSerialNum;
                            vAdd_test_status("Serial Number: " + Program.clsEEPrm.m_strSerialNum);
                        }
                    }

                    // Does this box have a remote test lamp?
                    if ((Program.s_clsIO.Inp & 16) != 0)
                    {
                        // The remote-test-lamp flag is derived from input bit value 16 and stored
                        // on clsRW.
                        Program.clsRW.m_bHaveRemTestLamp = true;
                    }
                    else
                    {
                        Program.clsRW.m_bHaveRemTestLamp = false;
                    }

                    if (Program.m_bCancelTest)
                    {
                        // A cancel at any point up to here turns the result into
                        // ERR_HW_RCVD_ABORT.
                        eErr = eError.ERR_HW_RCVD_ABORT;
                    }
                }
            }
            else if (eErr == eError.ERR_HW_RCVD_ABORT)
            {
                eErr = eError.ERR_HW_RCVD_ABORT;
            }
            if (eErr != eError.ERR_NONE)
            {
                vRecord_error(eErr);
                // Failure finishes the test and shows the error. A busy instrument additionally
                // gets the message box about another controlling device.
                m_etsTestState = eTestState.TS_FINISH;
                vDisplay_error(eErr, false);
                vAdd_test_status(eErr.ToString());
                if (eErr == eError.ERR_INSTRUMENT_BUSY)
                {
                    Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.UNDER_CONTROL_OF_ANOTHER_DEVICE) + "\n" +
                                        Program.s_clsLang.strGet_text(eLanguageID.IF_NOT_CYCLE_POWER), eMBMsgType.ERROR,
                                         eMBButtons.OK);
                }
            }
            if (eErr == eError.ERR_NONE)
            {
                // This path sets m_bConnected itself, so iConnect's firmware check for the BB4M
                // button sees the new state.
                m_bConnected = true;
                if (bReadConfig)
                {
                    vSetup_current_control_level();
                }
                vDisplay_status(eStatusMsgs.SM_CLEAR);
                Program.s_clsCfg.bWrite();
                if (Program.bIs_MTO250())
                {
                    Program.s_clsIO.Ignore2xxRemoteSwitch = false;
                }
            }
            else
            {
                vAdd_test_status(Program.s_clsErr.strGet_error(eErr));
                vRecord_error(eErr);
            }
            // m_bReConnect is cleared on every exit from this method, so the next script connect
            // will be a full connect.
            m_bReConnect = false;
            return eErr;
        }

    #endregion Routine to Connect to MTO
  }
}
