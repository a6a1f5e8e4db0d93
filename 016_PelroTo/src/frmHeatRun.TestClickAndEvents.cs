/*
 * Runs the heat run form's test button, its cancel path and the marking of results, and turns
 * measurement events into stored readings and on-screen highlights. A test click either restarts
 * the worker thread from TS_LAST or, after checking the automatic-mode phase counts, calls vTest.
 * Cancelling waits for any discharge and for the idle thread, marks the current part's tap data
 * aborted and moves the state to TS_FINISH. The public handlers receive status, property, data and
 * active-label events. Data events write into m_clsDF.m_clsaTapData at index m_iHRCycle, or
 * m_iHRCycle + 1 for a second winding, in fields picked by m_iTestPart or m_iTestPartWinding2.
 * Several loops and handlers call Application.DoEvents so the form keeps painting while they wait
 * or update.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DorroNix;
using MMessageBox;
using GraphCtrl;
using System.Threading;





namespace PelroTo
{
  /// <summary>
  /// Heat run test form.
  /// </summary>
  public partial class frmHeatRun : System.Windows.Forms.Form
  {
    #region Private Functions


    //-------------------------------------------------------------------------
    private void vProcess_test_click()
      {
      // Starts as NO, so any path that does not set YES ends with the test button blinking again
      // instead of calling vTest.
      eMBResults eRetry = eMBResults.NO;

      // Stop the blink and restore the button's normal colours first; the blink flag is set again
      // at the end only if the test is not started.
      m_bBlinkButton = false;
      btnTest.BackColor = m_OrgBtnBackColor;
      btnTest.ForeColor = Color.Black;

      // Until the initialization thread has finished, a click only clears the blink and does
      // nothing else.
      if (m_bInitializeThreadDone == true)
        {
        // Wait for the background thread to go idle before m_etsTestState is read or changed, so
        // the click and the worker do not act on the state at the same time.
        vWait_for_idle_thread();

        // TS_LAST means the previous run ended, so the click restarts the worker at TS_START and
        // skips the phase checks. Otherwise a cancelled test or a measurement error allows an
        // immediate retry.
        if (m_etsTestState == eTestState.TS_LAST)
            {
            m_etsTestState = eTestState.TS_START;
            // The worker started here picks up the TS_START state set on the line above.
            vRun_thread();
            return;
            }
        else if ((Program.m_bCancelTest == true) || (m_eMeasErr != eError.ERR_NONE))
          eRetry = eMBResults.YES;
        //Automatic filename
        else if (m_eAutomatic != clsConfig.eHRModes.NONE)
          {

          //24APR18 this allows resuming auto save after manually saving a file
          if (m_bStopTest == true)
            {
            // A stopped test lets the next click go ahead, so auto-save can resume after a file
            // was saved by hand.
            eRetry = eMBResults.YES;
            }
          //13APR22 SCNBP-575, make sure we get all three phases
          else if ((m_iNumPhasesTested == 3) || (m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_1PH))
            eRetry = eMBResults.YES;
          //30SEP22 SCNBP-687, use array instead, as that is the only way to now to see if a phase has been tested.
          //as we can have a mixture of automatic file name (which increments the count) and manual (which doesn't)
          else if (m_bPhasesTested[m_iTestPart - 1] == true)
            {
            // Reached when the current part is already flagged in m_bPhasesTested, which is
            // indexed by m_iTestPart - 1, so parts 1 to 3 map to 0 to 2. Only a warning is shown
            // and eRetry stays NO, so the button blinks. This check comes after the three-phase
            // and single-phase checks, so those two cases never give this warning.
            Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.PHASE_ALREADY_TESTED), eMBMsgType.WARNING, eMBButtons.OK);
            }
          else if (m_iNumPhasesTested == 1)
            {
            // After one phase the operator must confirm the connection, and answering NO leaves
            // the button blinking. When m_iNumPhasesTested is 0 and the part is not flagged, none
            // of these branches match, so eRetry also stays NO.
            eRetry = Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.QUES_CONN_TO_TEST), eMBMsgType.CONFIRM, eMBButtons.YES_NO);
            }
          else if (m_iNumPhasesTested == 2)
            {
            // With two phases done, the next click tests without a prompt.
            eRetry = eMBResults.YES;
            }
        }
        else
          {
          // Manual file naming skips the phase bookkeeping, so the test starts straight away.
          eRetry = eMBResults.YES;
          }

        if (eRetry == eMBResults.YES)
          {
          //12DEC18 SCNBP-158
          vTest();
          }
        else
          {
          // Blinking shows that the click was refused or that the operator declined.
          m_bBlinkButton = true;
          }
        }
      }



    //-------------------------------------------------------------------------
    /// <summary>
    /// vHighlight_test_column
    /// </summary>
    /// <param name="iTestPart"></param>
    /// <param name="bDisplayConn"></param>
    /// <param name="bAllowMultColumns"></param>
    private void vHighlight_test_column(int iTestPart, Boolean bDisplayConn, Boolean bAllowMultColumns)
      {
      // When only one column may be highlighted, every earlier highlight is cleared first. With
      // bAllowMultColumns true, earlier highlights stay and the new column is added to them.
      if (bAllowMultColumns == false)
        vReset_text_bckclr();

      // iTestPart 1, 2 and 3 select the unsuffixed column, the 1 column and the 2 column. A column
      // is highlighted only if its H or X label has text, so unconfigured windings stay plain. Any
      // other value highlights no column.
      if (iTestPart == 1)
        {
        // Is there text in the H or X Column
        if ((lblRh.Text != "") || (lblRx.Text != ""))
          {

          if (lblRh.Text != "")
            lblRh.BackColor = m_clrLblActBackGround;

          if (lblRx.Text != "")
            lblRx.BackColor = m_clrLblActBackGround;

          //Remove the extra highlite
          if (bAllowMultColumns == false)
            {
            // Clear the label highlight of the other two columns so that only this part's labels
            // stand out.
            lblRh1.BackColor = m_clrLblBackGround;
            lblRh2.BackColor = m_clrLblBackGround;
            lblRx1.BackColor = m_clrLblBackGround;

            lblRx2.BackColor = m_clrLblBackGround;
            }

          // string txtRx Phase A, will be the only Column
          if (lblRx.Text != "")
            txtRx.BackColor = c_ActiveColor;

          // string txtRh Phase A, will be the only Column
          if (lblRh.Text != "")
            txtRh.BackColor = c_ActiveColor;
          }
        }

      if (iTestPart == 2)
        {
        // Is there text in Column H1 or X1
        if ((lblRh1.Text != "") || (lblRx1.Text != ""))
          {

          if (lblRh1.Text != "")
            lblRh1.BackColor = m_clrLblActBackGround;

          if (lblRx1.Text != "")
            lblRx1.BackColor = m_clrLblActBackGround;

          if (bAllowMultColumns == false)
            {
            // Same clearing as for part 1, this time for the unsuffixed and 2 columns.
            lblRh.BackColor = m_clrLblBackGround;
            lblRh2.BackColor = m_clrLblBackGround;

            lblRx.BackColor = m_clrLblBackGround;
            lblRx2.BackColor = m_clrLblBackGround;
            }

          //  We should only change the backcolor if some text exists
          if (lblRx1.Text != "")
            {
            // A text box is made active only when its label has text, so an empty winding's box is
            // left unchanged.
            txtRx1.BackColor = c_ActiveColor;
            }

          if (lblRh1.Text != "")
            {
            txtRh1.BackColor = c_ActiveColor;
            }
          }
        }

      if (iTestPart == 3)
        {
        // Is there text in Column H2 or X2
        if ((lblRh2.Text != "") || (lblRx2.Text != ""))
          {

          if (lblRh2.Text != "")
            lblRh2.BackColor = m_clrLblActBackGround;

          if (lblRx2.Text != "")
            lblRx2.BackColor = m_clrLblActBackGround;

          //  Remove the extra highlite
          if (bAllowMultColumns == false)
            {
            // Same clearing, this time for the unsuffixed and 1 columns.
            lblRh1.BackColor = m_clrLblBackGround;
            lblRh.BackColor = m_clrLblBackGround;
            lblRx1.BackColor = m_clrLblBackGround;

            lblRx.BackColor = m_clrLblBackGround;
            }

          if (lblRx2.Text != "")
            {
            txtRx2.BackColor = c_ActiveColor;
            }

          if (lblRh2.Text != "")
            {
            txtRh2.BackColor = c_ActiveColor;
            }
          }
        }

      //////////  now highlite the text boxes
      //======= 1 winding extra highlite
      if (m_b2WindingsAtOnce)
        {
        // We are testing 2 H-Side Windings, send it to H1
        if (m_b2HWindings)
          {
          // In a Quick test the second H winding goes to txtRh1, whatever the value of
          // m_iTestPartWinding2.
          if (m_clsCF.m_strTestType == "Quick")
            {
            txtRh1.BackColor = c_ActiveColor;
            }
          else
            {
            // Otherwise the second winding's box comes from m_iTestPartWinding2. That value can
            // differ from iTestPart, so two text boxes may end up active at once.
            if (m_iTestPartWinding2 == 1)
              {
              txtRh.BackColor = c_ActiveColor;
              }
            else if (m_iTestPartWinding2 == 2)
              {
              txtRh1.BackColor = c_ActiveColor;
              }
            else if (m_iTestPartWinding2 == 3)
              {
              txtRh2.BackColor = c_ActiveColor;
              }
            }
          }

        // We are testing 2 X-Side Windings, send it to X1
        if (m_b2XWindings)
          {
          // X-side pairs have no Quick special case and follow m_iTestPartWinding2.
          if (m_iTestPartWinding2 == 1)
            {
            txtRx.BackColor = c_ActiveColor;
            }
          else if (m_iTestPartWinding2 == 2)
            {
            txtRx1.BackColor = c_ActiveColor;
            }
          else if (m_iTestPartWinding2 == 3)
            {
            txtRx2.BackColor = c_ActiveColor;
            }
          }
        }

      // Setup to save log header
      if (Program.clsXFD.bIs_auto_xfrmr(m_clsCF.m_strVectorGroup))
        {
        // m_strTestAs labels the log header. It is set only for auto-transformer vector groups
        // that have no Y winding. It reads the field m_iTestPart, not the iTestPart argument, and
        // any part other than 1 or 2 is treated as part 3.
        if (m_clsCF.m_strYWinding == "")
          {
          if (m_iTestPart == 1)
            {
            // m_bHSide chooses H or X naming. When two windings are tested together the pair name
            // is fixed; otherwise the configured winding name is used. For example, part 2 on the
            // H side gives "H2-H3" or m_strHWinding1.
            if (Program.clsTD.m_xfmrCfgData.m_bHSide)
              {
              if (m_b2WindingsAtOnce)
                {
                m_strTestAs = "H1-H3";
                }
              else
                {
                m_strTestAs = m_clsCF.m_strHWinding;
                }
              }
            else
              {
              if (m_b2WindingsAtOnce)
                {
                m_strTestAs = "X1-X3";
                }
              else
                {
                m_strTestAs = m_clsCF.m_strXWinding;
                }
              }
            }
          else if (m_iTestPart == 2)
            {
            if (Program.clsTD.m_xfmrCfgData.m_bHSide)
              {
              if (m_b2WindingsAtOnce)
                {
                m_strTestAs = "H2-H3";
                }
              else
                {
                m_strTestAs = m_clsCF.m_strHWinding1;
                }
              }
            else
              {
              if (m_b2WindingsAtOnce)
                {
                m_strTestAs = "X2-X3";
                }
              else
                {
                m_strTestAs = m_clsCF.m_strXWinding1;
                }
              }
            }
          else
            {
            if (Program.clsTD.m_xfmrCfgData.m_bHSide)
              {
              if (m_b2WindingsAtOnce)
                {
                m_strTestAs = "H3-H1";
                }
              else
                {
                m_strTestAs = m_clsCF.m_strHWinding2;
                }
              }
            else
              {
              if (m_b2WindingsAtOnce)
                {
                m_strTestAs = "X3-X1";
                }
              else
                {
                m_strTestAs = m_clsCF.m_strXWinding2;
                }
              }
            }
          }
        }
      }


    //-----------------------------------------------------------------------
    private void vCancel_test()
      {
      // Raise the stop flag first so that vProcess_test_click and the worker see the test as
      // stopped.
      m_bStopTest = true;
      // Block until any discharge in progress ends. Thread.Sleep with Application.DoEvents keeps
      // the form painting and handling input while the UI thread waits here.
      while (Program.clsFnc.m_bInDischargeMode == true)
        {
        Thread.Sleep(c_TimerInterval);
        Application.DoEvents();
        }
      // The global cancel flag is raised only after discharge mode has ended, then the resistance
      // measurement is stopped and the current part is marked aborted.
      Program.m_bCancelTest = true;

      vStop_resistance_measurement(true);
      eError eRetCode;
      // fui tells SetText which control to update; it points at btnTest so the text lands on the
      // test button.
      FieldToUpdate fui = new FieldToUpdate();
      fui.btn = btnTest;

      // Mark the measurement as it was cancelled
      vMark_measurements_bad();
      // Go to the test state - save results next
      // Set state to finish so reading will be updated
      m_etsTestState = eTestState.TS_FINISH;
      // If last state then change to finish state.
      if (m_etsTestState == eTestState.TS_LAST)
        {
        m_etsTestState = eTestState.TS_FINISH;
        SetText(Program.s_clsLang.strGet_text(eLanguageID.FINISH), eMTODataType.MRD_TEST_BUTTON, fui);
        }
      else
        {
        // add a delay here to make sure the bw thread is not accessing the device
        m_bIdle = false;
        // The loop ends only when the worker sets m_bIdleThreadDone; until then the form keeps
        // pumping messages.
        while (m_bIdleThreadDone == false)
          {
          Thread.Sleep(c_TimerInterval);
          Application.DoEvents();
          }

        // Discharge unit if we charged it.
        if ((Program.m_bXfrmrCharged == true) && (m_clsMeasRes.m_bMeasureResistance == false))
          {
          // A discharge is needed only when the transformer is charged and no resistance
          // measurement is running. The test and cancel buttons are first relabelled to save
          // results and exit.
          fui.btn = btnTest;
          SetText(Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS), eMTODataType.MRD_TEST_BUTTON, fui);
          // Unlike frmResistanceMeas, this displays a message from the discharge command, then
          // this UI sets the status text back to "Test has been aborted, ready to exit"
          SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);
          if (Program.s_bUseFW == false)
            {
            // The cancel flag is cleared for the software discharge call, then raised again only
            // if discharge mode has ended by the time the call returns.
            Program.m_bCancelTest = false;
            // Only ERR_NONE is acted on. It shows the abort status and stops the blink; any other
            // return code shows nothing in this branch.
            eRetCode = Program.clsFnc.iDischarge();
            // If we were unable to discharge, then display that.
            if (eRetCode == eError.ERR_NONE)
              {
              vDisplay_form_data(eError.ERR_HW_RCVD_ABORT.ToString(), eMTODataType.MRD_STATUS);

              // Stop the status blink and restore lblStatus's original background so that the
              // abort text shows steadily.
              if (timerBlink.Enabled == true)
                {
                timerBlink.Enabled = false;
                lblStatus.BackColor = m_OrgStatusBackColor;
                }
              }
            // If we aren't in discharge mode, then setting the cancel flag to
            // true stops the xfrmr charge (meter blink).
            if (Program.clsFnc.m_bInDischargeMode == false)
              Program.m_bCancelTest = true;
            }
          else // using FW discharge
            {
            // Assume FW performed auto-discharge

            vDisplay_form_data(eError.ERR_HW_RCVD_ABORT.ToString(), eMTODataType.MRD_STATUS);

            // Same blink shutdown as the software discharge path.
            if (timerBlink.Enabled == true)
              {
              timerBlink.Enabled = false;
              lblStatus.BackColor = m_OrgStatusBackColor;
              }
            }
          }
        // The test button is set to the finish state whether or not a discharge was needed.
        vSet_test_button(eTestState.TS_FINISH);
        }
      // Enable the focus on the button
      vEnable_focus_btn(btnTest);

      // The cancel button is disabled last. It is enabled again by vSet_prop_event when an
      // FP_ENABLE_ABORT event arrives.
      SetProp(false, 0, eControlProp.FP_ENABLE, btnCancelTest);
      }


    //-----------------------------------------------------------------------
    /// <summary>
    /// vSave_results
    /// </summary>
    //16JAN17 This is a partial copy of vSave_blank_results

    private void vSave_results()
      {
      //  Mark the measurement of the tested winding as good.
      if (m_iTestPart == 1)
        {
        // Only tap slot 0 is marked, whatever m_iHRCycle holds. Both the H and X status of the
        // part's column become MS_GOOD, and a part outside 1 to 3 changes nothing before the file
        // is written.
        m_clsDF.m_clsaTapData[0].m_eMeasStsH = eMeasurementStatus.MS_GOOD;
        m_clsDF.m_clsaTapData[0].m_eMeasStsX = eMeasurementStatus.MS_GOOD;
        }
      else if (m_iTestPart == 2)
        {
        m_clsDF.m_clsaTapData[0].m_eMeasStsH1 = eMeasurementStatus.MS_GOOD;
        m_clsDF.m_clsaTapData[0].m_eMeasStsX1 = eMeasurementStatus.MS_GOOD;
        }
      else if (m_iTestPart == 3)
        {
        m_clsDF.m_clsaTapData[0].m_eMeasStsH2 = eMeasurementStatus.MS_GOOD;
        m_clsDF.m_clsaTapData[0].m_eMeasStsX2 = eMeasurementStatus.MS_GOOD;
        }

      // Save the data so the file is complete
      if (m_clsDF.bWrite() == false)
        {
        // Show error, continue testing.
        Program.eShowMsgBox(m_clsDF.m_strErr, eMBMsgType.WARNING, eMBButtons.OK);
        }
      }


    //-------------------------------------------------------------------------
    private void vMark_measurements_bad()
      {
      // Uses the same slot and column rules as vSave_results, with MS_ABORTED in place of MS_GOOD.
      // No file is written here.
      if (m_iTestPart == 1)
        {
        m_clsDF.m_clsaTapData[0].m_eMeasStsH = eMeasurementStatus.MS_ABORTED;
        m_clsDF.m_clsaTapData[0].m_eMeasStsX = eMeasurementStatus.MS_ABORTED;
        }
      else if (m_iTestPart == 2)
        {
        m_clsDF.m_clsaTapData[0].m_eMeasStsH1 = eMeasurementStatus.MS_ABORTED;
        m_clsDF.m_clsaTapData[0].m_eMeasStsX1 = eMeasurementStatus.MS_ABORTED;
        }
      else if (m_iTestPart == 3)
        {
        m_clsDF.m_clsaTapData[0].m_eMeasStsH2 = eMeasurementStatus.MS_ABORTED;
        m_clsDF.m_clsaTapData[0].m_eMeasStsX2 = eMeasurementStatus.MS_ABORTED;
        }
      }


    #endregion // Private Functions
    #region Public Interface Functions

    //-------------------------------------------------------------------------
    public void vShow_fnc_status(object obj, MTOFncStsEventArgs e)
      {
      // Append the status text, then pump messages so the new line is painted before the event's
      // sender continues.
      vAdd_test_status(e.m_strSts);
      Application.DoEvents();
      }


    //-------------------------------------------------------------------------
    public void vShow_rw_status(object obj, MTORWStsEventArgs e)
      {
      // Same handling as vShow_fnc_status, here for read/write status events.
      vAdd_test_status(e.m_strSts);
      Application.DoEvents();
      }

    //-------------------------------------------------------------------------
    public void vShow_MeasRes_debug(object obj, MTOMRDbgEventArgs e)
      {
      // Debug text from the measurement takes the same route as the other text status events.
      vAdd_test_status(e.m_strSts);
      Application.DoEvents();
      }




    //-------------------------------------------------------------------------
    public void vShow_fnc_exttest_status(object obj, MTOFncExtTestStsEventArgs e)
      {
      // Extended test status carries an enum message, which goes through vDisplay_status instead
      // of the text path used by the handlers above.
      vDisplay_status(e.m_eStsMsg);
      }

    //-------------------------------------------------------------------------
    public void vShow_rw_exttest_status(object obj, MTORWExtTestStsEventArgs e)
      {
      vDisplay_status(e.m_eStsMsg);
      }

    //-------------------------------------------------------------------------
    // Status messages from Winding Resistance Measurement calculations
    public void vShow_MeasRes_status(object obj, MTOMRStsEventArgs e)
      {
      vDisplay_status(e.m_eStsMsg);
      }

    //-------------------------------------------------------------------------
    // Enables the abort button on request
    public void vSet_prop_event(object obj, MTOMRPropEventArgs e)
      {
      // Only FP_ENABLE_ABORT is acted on. It becomes FP_ENABLE on btnCancelTest with the event's
      // flag and value, and every other property is ignored.
      if (e.m_eProp == eControlProp.FP_ENABLE_ABORT)
        SetProp(e.m_bSet, e.m_iValue, eControlProp.FP_ENABLE, btnCancelTest);
      }

    //-------------------------------------------------------------------------
    // Displays values from Winding Resistance Measurement calculations
    public void vShow_MeasRes_data(object obj, MTODataEventArgs e)
      {
      // txt only marks that a displayable value was produced. At the end the value is routed by
      // e.m_eDataType, and any case that leaves txt null displays nothing from here.
      TextBox txt = null;
      String strValue = "";

      switch (e.m_eDataType)
        {
        // Current used for measurement and result of RL/R-L/L-R measurement
        case eMTODataType.MRD_I:
            {
            clsMMath.eMeasurementUnits eUnits;

            // Work on a copy so the scaling below leaves e.m_dData unchanged.
            Double dData = e.m_dData;

            // In the first 5 seconds of simulation, the time constant in idle mode is read. It produces dData=0
            if ((DorroNix.clsLibMain.s_clsSim.m_iSimulate != 0) &&     // == 1  or == 2
                (m_clsMeasRes.m_eTestState == eStatusMsgs.SM_TESTING))
              {
              // Get units - microohms, milliohms, or milliamps
              eUnits = clsMMath.eGet_I_units(Program.s_clsIO.m_uIControl);

              // In simulation while testing, the raw value is scaled by the unit the current
              // control reports. MICRO_OHMS divides by 1,000,000, while MILLI_OHMS and MILLI_AMPS
              // divide by 1000; for example, 2500 in milliamps becomes 2.5.
              if (eUnits == clsMMath.eMeasurementUnits.MICRO_OHMS)
                dData = dData / 1000000.0F;
              else if (eUnits == clsMMath.eMeasurementUnits.MILLI_OHMS)
                dData = dData / 1000.0F;
              else if (eUnits == clsMMath.eMeasurementUnits.MILLI_AMPS)
                dData = dData / 1000.0F;
              }

            // Don't display nonsense
            if ((dData <= 100.0F) && (dData >= 0.0F))
              {
              // Reached only for 0 <= dData <= 100. A reading outside that range is neither stored
              // nor displayed.
              txt = txtHI;

              // Units are looked up again here because the earlier lookup runs only in simulation,
              // and the value needs them for formatting.
              eUnits = clsMMath.eGet_I_units(Program.s_clsIO.m_uIControl);

              // While measuring one winding, update values
              if (m_clsMeasRes.m_bMeasureResistance == true)
                {
                // Check to see if the resistance has settled
                if (bResistance_settled(false) == true)
                  {
                  // Once settled, the measurement stops if the current part differs from
                  // m_iHRTestPart. On the heat run part's cycle 0 the record buttons are disabled
                  // but measuring goes on; on that part's later cycles neither happens.
                  if ((m_iTestPart != m_iHRTestPart) || ((m_iTestPart == m_iHRTestPart) && (m_iHRCycle == 0)))
                    {
                    if (m_iTestPart != m_iHRTestPart)
                      {
                      vStop_resistance_measurement(false);
                      }

                    SetProp(false, 0, eControlProp.FP_ENABLE, btnRecordReading);
                    SetProp(false, 0, eControlProp.FP_ENABLE, btnRecordReadingStop);
                    }
                  }

                // Runs on every in-range current event while measuring, whether or not the
                // resistance has settled.
                vCheck_save_heatrun_data();

                // Check to see if the test state was changed and resistance measurement
                // was stopped - # of readings maxed out
                if (m_clsMeasRes.m_bMeasureResistance == true)
                  {
                  // Store the current in both the H and X fields of the part's column at index
                  // m_iHRCycle. Part 1 uses the unsuffixed fields, and parts 2 and 3 use the 1 and
                  // 2 suffixes.
                  if (m_iTestPart == 1)
                    {
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dCurrentH = dData;
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dCurrentX = dData;
                    }
                  else if (m_iTestPart == 2)
                    {
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dCurrentH1 = dData;
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dCurrentX1 = dData;
                    }
                  else if (m_iTestPart == 3)
                    {
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dCurrentH2 = dData;
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dCurrentX2 = dData;
                    }

                  // handle multiple winding case.  Copy the electrical current reading into both the
                  // primary and secondary winding.
                  if (m_b2WindingsAtOnce == true)
                      {
                      // With two windings at once, the same current also goes into slot m_iHRCycle
                      // + 1, chosen by m_iTestPart rather than m_iTestPartWinding2. m_clsaTapData
                      // therefore needs at least m_iHRCycle + 2 entries.
                      if (m_iTestPart == 1)
                        {
                        m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dCurrentH = dData;
                        m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dCurrentX = dData;
                        }
                      else if (m_iTestPart == 2)
                        {
                        m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dCurrentH1 = dData;
                        m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dCurrentX1 = dData;
                        }
                      else if (m_iTestPart == 3)
                        {
                        m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dCurrentH2 = dData;
                        m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dCurrentX2 = dData;
                        }
                    }
                  }
                }
              // Formatted only inside the range check, so an out-of-range reading leaves strValue
              // empty.
              strValue = clsMMath.strFmt_value(dData, eUnits);
              }
            }
          break;



        //readings of Resistance of H winding
        case eMTODataType.MRD_RH:
          {
          // Resistance is processed only while measuring. On an MTO 250 with two X windings, an
          // H-channel reading is handled as an X resistance. txt stays null, so nothing more is
          // displayed from here.
          if (m_clsMeasRes.m_bMeasureResistance == true)
            {
            if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && (m_b2XWindings == true))
              {
              vCalc_display_resistance(eMTODataType.MRD_RX, e.m_dData);
              }
            else
              {
              vCalc_display_resistance(eMTODataType.MRD_RH, e.m_dData);
              }

            // The record button is offered only from the main H and X resistance events, not from
            // the winding 2 events.
            vEnable_record_reading_button();
            }
          break;
          }

        case eMTODataType.MRD_RH_WINDING_2:
          {
          if (m_clsMeasRes.m_bMeasureResistance == true)
            {
            vCalc_display_resistance(eMTODataType.MRD_RH_WINDING_2, e.m_dData);
            }
          break;
          }

        //readings of Stability of H winding
        case eMTODataType.MRD_EXT_RH_SETTLE:
        case eMTODataType.MRD_EXT_RH_SETTLED:
        case eMTODataType.MRD_EXT_RH_NOT_SETTLED:
          {
          //only record while measuring
          if (m_clsMeasRes.m_bMeasureResistance == true)
            {
            // strFmt_stability gets true for the H channel. The raw value is stored in the settled
            // slot numbered by m_iTestPart inside the cycle's stability structure.
            strValue = strFmt_stability(true, e.m_dData, e.m_strData);

            // On an MTO 250 with two X windings, the H-channel stability belongs to the X side, so
            // it goes to txtRxStability and m_structSDX.
            if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && (m_b2XWindings == true))
              {
              txt = txtRxStability;

              if (m_iTestPart == 1)
                m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDX.m_dSettled1 = e.m_dData;
              else if (m_iTestPart == 2)
                m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDX.m_dSettled2 = e.m_dData;
              else if (m_iTestPart == 3)
                m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDX.m_dSettled3 = e.m_dData;
              }
            else
              {
              txt = txtRhStability;

              if (m_iTestPart == 1)
                m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDH.m_dSettled1 = e.m_dData;
              else if (m_iTestPart == 2)
                m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDH.m_dSettled2 = e.m_dData;
              else if (m_iTestPart == 3)
                m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDH.m_dSettled3 = e.m_dData;
              }
            }
          break;
          }

        //readings of Blocking voltage of H winding
        case eMTODataType.MRD_VH:
          {
          //only record while measuring
          if (m_clsMeasRes.m_bMeasureResistance == true)
            {
            // Blocking voltage is only stored, never displayed, because txt stays null.
            if (m_iTestPart == 1)
              m_clsDF.m_clsaTapData[m_iHRCycle].m_dVH = e.m_dData;
            else if (m_iTestPart == 2)
              m_clsDF.m_clsaTapData[m_iHRCycle].m_dVH1 = e.m_dData;
            else if (m_iTestPart == 3)
              m_clsDF.m_clsaTapData[m_iHRCycle].m_dVH2 = e.m_dData;
            }
          break;
          }

        //readings of Blocking voltage of H winding
        case eMTODataType.MRD_VH_WINDING_2:
          {
          //only record while measuring
          if (m_clsMeasRes.m_bMeasureResistance == true)
            {
            // Second-winding voltages go to the next tap slot and are indexed by
            // m_iTestPartWinding2 rather than m_iTestPart.
            if (m_iTestPartWinding2 == 1)
              m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dVH = e.m_dData;
            else if (m_iTestPartWinding2 == 2)
              m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dVH1 = e.m_dData;
            else if (m_iTestPartWinding2 == 3)
              m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dVH2 = e.m_dData;
            }
          break;
          }

        //readings of Resistance of X winding
        case eMTODataType.MRD_RX:
          {
          if (m_clsMeasRes.m_bMeasureResistance == true)
            {
            // On an MTO 250 the X channel is relabelled as the second H winding when there are two
            // H windings, or as the second X winding when there are two X windings. Otherwise it
            // is the plain X resistance.
            if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && (m_b2HWindings == true))
              {
              vCalc_display_resistance(eMTODataType.MRD_RH_WINDING_2, e.m_dData);
              }
            else if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && (m_b2XWindings == true))
              {
              vCalc_display_resistance(eMTODataType.MRD_RX_WINDING_2, e.m_dData);
              }
            else
              {
              vCalc_display_resistance(eMTODataType.MRD_RX, e.m_dData);
              }

            vEnable_record_reading_button();
            }
          break;
          }

        case eMTODataType.MRD_RX_WINDING_2:
          {
          if (m_clsMeasRes.m_bMeasureResistance == true)
            {
            vCalc_display_resistance(eMTODataType.MRD_RX_WINDING_2, e.m_dData);
            }
          break;
          }

        //readings of Stability of X winding
        case eMTODataType.MRD_EXT_RX_SETTLE:
        case eMTODataType.MRD_EXT_RX_SETTLED:
        case eMTODataType.MRD_EXT_RX_NOT_SETTLED:
          {
          //keep calculating and recording, but don't display until test is stopped
          //record this so that we can determine if we need another auto save
          if (m_clsMeasRes.m_bMeasureResistance == true)
            {
            // false tells strFmt_stability that this is the X channel.
            strValue = strFmt_stability(false, e.m_dData, e.m_strData);

            // With two H windings on an MTO 250, the X-channel stability is the second H
            // winding's. It is stored in m_structSDH by m_iTestPartWinding2 but still at index
            // m_iHRCycle, unlike the winding 2 voltages.
            if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && (m_b2HWindings == true))
              {
              txt = txtRhStability;

              if (m_iTestPartWinding2 == 1)
                m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDH.m_dSettled1 = e.m_dData;
              else if (m_iTestPartWinding2 == 2)
                m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDH.m_dSettled2 = e.m_dData;
              else if (m_iTestPartWinding2 == 3)
                m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDH.m_dSettled3 = e.m_dData;
              }
            else
              {
              txt = txtRxStability;

              if (m_iTestPart == 1)
                m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDX.m_dSettled1 = e.m_dData;
              else if (m_iTestPart == 2)
                m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDX.m_dSettled2 = e.m_dData;
              else if (m_iTestPart == 3)
                m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDX.m_dSettled3 = e.m_dData;
              }
            }
          break;
          }

        //readings of Blocking voltage of X winding
        case eMTODataType.MRD_VX:
          {
          //keep calculating and recording, but don't display until test is stopped
          if (m_clsMeasRes.m_bMeasureResistance == true)
            {
            // Same slot rules as MRD_VH, using the X voltage fields.
            if (m_iTestPart == 1)
              m_clsDF.m_clsaTapData[m_iHRCycle].m_dVX = e.m_dData;
            else if (m_iTestPart == 2)
              m_clsDF.m_clsaTapData[m_iHRCycle].m_dVX1 = e.m_dData;
            else if (m_iTestPart == 3)
              m_clsDF.m_clsaTapData[m_iHRCycle].m_dVX2 = e.m_dData;
            }
          break;
          }

        //readings of Blocking voltage of X winding
        case eMTODataType.MRD_VX_WINDING_2:
          {
          //keep calculating and recording, but don't display until test is stopped
          if (m_clsMeasRes.m_bMeasureResistance == true)
            {
            // Same next-slot rule as MRD_VH_WINDING_2, using the X voltage fields.
            if (m_iTestPartWinding2 == 1)
              m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dVX = e.m_dData;
            else if (m_iTestPartWinding2 == 2)
              m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dVX1 = e.m_dData;
            else if (m_iTestPartWinding2 == 3)
              m_clsDF.m_clsaTapData[m_iHRCycle + 1].m_dVX2 = e.m_dData;
            }
          break;
          }

          //not used here
          case eMTODataType.MRD_GAINX:
          // Controller measured the relationship of X ADC to X preamp.
          break;

        //not used here
        case eMTODataType.MRD_GAINH:
          // Controller measured the relationship of H ADC to H preamp.
          break;

        //not used here
        case eMTODataType.MRD_RX_SETTLE:
          // The settle and gain cases leave txt null, so they reach only the DoEvents call below.
          break;

        case eMTODataType.MRD_RH_SETTLE:
          break;
        }

      // Only the current and stability cases set txt, so only they are displayed from here.
      if (txt != null)
        {
        vDisplay_form_data(strValue, e.m_eDataType);
        }
      // Pump messages on every data event so the form repaints while a measurement is streaming.
      Application.DoEvents();
      }// -------------------end of ShowMeasRes_data ---------------------


    //-------------------------------------------------------------------------
    // Sets which text boxes are on and which are grayed out.
    public void vShow_MeasRes_actlbl(object obj, MTOMRActLblEventArgs e)
      {
      // ctrl and ctrl1 stay null when the matching winding name is empty or the part is out of
      // range, and SetProp is then skipped for them.
      Control ctrl = null;
      Control ctrl1 = null;
      // iActive and iActive1 pass the settled state to SetProp: 1 when the channel has settled, 0
      // otherwise.
      Int32 iActive = 0;
      Int32 iActive1 = 0;

      // A reset request clears all active labels before the chosen label is applied.
      if (e.m_bReset == true)
        vReset_active_labels();

      switch (e.m_eActLbl)
        {
        case eActiveLabel.AL_RESET:
          {
          // AL_RESET clears the labels only when the tested part is not the heat run part.
          if (m_iTestPart != m_iHRTestPart)
            {
            vReset_active_labels();
            }
          break;
          }
        case eActiveLabel.AL_VH:
          {
          // On an MTO 250 with two X windings, the H channel drives the X text boxes. The box is
          // still chosen only when the matching H winding name is set.
          if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && (m_b2XWindings == true))
            {
            if ((m_iTestPart == 1) && (m_clsCF.m_strHWinding != ""))
              {
              ctrl = txtRx;
              }
            else if ((m_iTestPart == 2) && (m_clsCF.m_strHWinding1 != ""))
              {
              ctrl = txtRx1;
              }
            else if ((m_iTestPart == 3) && (m_clsCF.m_strHWinding2 != ""))
              {
              ctrl = txtRx2;
              }

            // This path also accepts m_bHSettledWinding1, while the path below looks only at the
            // resistance-settled flag.
            if ((m_clsMeasRes.m_bHSettledWinding1 == true) || (m_clsMeasRes.m_bHResSettledWinding1 == true))
              iActive = 1;
            else
              iActive = 0;
            }
          else
            {
            // Otherwise the H box for m_iTestPart is used, and iActive follows
            // m_bHResSettledWinding1 whether or not two windings are tested.
            if ((m_iTestPart == 1) && (m_clsCF.m_strHWinding != ""))
              {
              ctrl = txtRh;
              }
            else if ((m_iTestPart == 2) && (m_clsCF.m_strHWinding1 != ""))
              {
              ctrl = txtRh1;
              }
            else if ((m_iTestPart == 3) && (m_clsCF.m_strHWinding2 != ""))
              {
              ctrl = txtRh2;
              }

            if (m_b2WindingsAtOnce == true)
              {
              if (m_clsMeasRes.m_bHResSettledWinding1 == true)
                iActive = 1;
              else
                iActive = 0;
              }
            else
              {
              if (m_clsMeasRes.m_bHResSettledWinding1 == true)
                iActive = 1;
              else
                iActive = 0;
              }
            }

          break;
          }
        case eActiveLabel.AL_VX:
          {
          // There are three layouts. Two H windings on an MTO 250 send the X channel to the H
          // boxes by m_iTestPartWinding2. Two X windings send it to the X boxes by
          // m_iTestPartWinding2. Otherwise the X box for m_iTestPart is used.
          if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && (m_b2HWindings == true))
            {
            if ((m_iTestPartWinding2 == 1) && (m_clsCF.m_strXWinding != ""))
              {
              ctrl = txtRh;
              }
            else if ((m_iTestPartWinding2 == 2) && (m_clsCF.m_strXWinding1 != ""))
              {
              ctrl = txtRh1;
              }
            else if ((m_iTestPartWinding2 == 3) && (m_clsCF.m_strXWinding2 != ""))
              {
              ctrl = txtRh2;
              }

            // Only the two-H layout also accepts m_bXSettledWinding1 as settled.
            if ((m_clsMeasRes.m_bXSettledWinding1 == true) || (m_clsMeasRes.m_bXResSettledWinding1 == true))
              iActive = 1;
            else
              iActive = 0;
            }
          else if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && (m_b2XWindings == true))
            {
            if ((m_iTestPartWinding2 == 1) && (m_clsCF.m_strXWinding != ""))
              {
              ctrl = txtRx;
              }
            else if ((m_iTestPartWinding2 == 2) && (m_clsCF.m_strXWinding1 != ""))
              {
              ctrl = txtRx1;
              }
            else if ((m_iTestPartWinding2 == 3) && (m_clsCF.m_strXWinding2 != ""))
              {
              ctrl = txtRx2;
              }

            if (m_clsMeasRes.m_bXResSettledWinding1 == true)
              iActive = 1;
            else
              iActive = 0;
            }
          else
            {
            if ((m_iTestPart == 1) && (m_clsCF.m_strXWinding != ""))
              {
              ctrl = txtRx;
              }
            else if ((m_iTestPart == 2) && (m_clsCF.m_strXWinding1 != ""))
              {
              ctrl = txtRx1;
              }
            else if ((m_iTestPart == 3) && (m_clsCF.m_strXWinding2 != ""))
              {
              ctrl = txtRx2;
              }

            if (m_b2WindingsAtOnce == true)
              {
              if (m_clsMeasRes.m_bXResSettledWinding1 == true)
                iActive = 1;
              else
                iActive = 0;
              }
            else
              {
              if (m_clsMeasRes.m_bXResSettledWinding1 == true)
                iActive = 1;
              else
                iActive = 0;
              }
            }

          break;
          }
        case eActiveLabel.AL_VX_WINDING_2:
          {
          // Winding 2 labels pick the box by m_iTestPartWinding2 and report the winding 2 settled
          // flag.
          if ((m_iTestPartWinding2 == 1) && (m_clsCF.m_strXWinding != ""))
            {
            ctrl = txtRx;
            }
          else if ((m_iTestPartWinding2 == 2) && (m_clsCF.m_strXWinding1 != ""))
            {
            ctrl = txtRx1;
            }
          else if ((m_iTestPartWinding2 == 3) && (m_clsCF.m_strXWinding2 != ""))
            {
            ctrl = txtRx2;
            }

          if (m_clsMeasRes.m_bXSettledWinding2 == true)
            iActive = 1;
          else
            iActive = 0;
          break;
          }
        case eActiveLabel.AL_VH_WINDING_2:
          {
          // The H counterpart of AL_VX_WINDING_2, checked against the H winding names.
          if ((m_iTestPartWinding2 == 1) && (m_clsCF.m_strHWinding != ""))
            {
            ctrl = txtRh;
            }
          else if ((m_iTestPartWinding2 == 2) && (m_clsCF.m_strHWinding1 != ""))
            {
            ctrl = txtRh1;
            }
          else if ((m_iTestPartWinding2 == 3) && (m_clsCF.m_strHWinding2 != ""))
            {
            ctrl = txtRh2;
            }

          if (m_clsMeasRes.m_bHSettledWinding2 == true)
            iActive = 1;
          else
            iActive = 0;
          break;
          }
        case eActiveLabel.AL_VH_VX:
          {
          // Both the H and X names must be set for the part. The H and X boxes are then chosen
          // independently by the configured sides, so a single configured side yields only one
          // control.
          if ((m_iTestPart == 1) && (m_clsCF.m_strXWinding != "") && (m_clsCF.m_strHWinding != ""))
            {
            if (Program.clsTD.m_xfmrCfgData.m_bHSide == true)
              ctrl = txtRh;

            if (Program.clsTD.m_xfmrCfgData.m_bXSide == true)
              ctrl1 = txtRx;
            }
          else if ((m_iTestPart == 2) && (m_clsCF.m_strXWinding1 != "") && (m_clsCF.m_strHWinding1 != ""))
            {
            if (Program.clsTD.m_xfmrCfgData.m_bHSide == true)
              ctrl = txtRh1;

            if (Program.clsTD.m_xfmrCfgData.m_bXSide == true)
              ctrl1 = txtRx1;
            }
          else if ((m_iTestPart == 3) && (m_clsCF.m_strXWinding2 != "") && (m_clsCF.m_strHWinding2 != ""))
            {
            if (Program.clsTD.m_xfmrCfgData.m_bHSide == true)
              ctrl = txtRh2;

            if (Program.clsTD.m_xfmrCfgData.m_bXSide == true)
              ctrl1 = txtRx2;
            }

          // State of "notebook tab"
          if ((m_clsMeasRes.m_bHSettled == true) || (m_clsMeasRes.m_bHResSettledWinding1 == true))
            iActive = 1;
          else
            iActive = 0;

          // iActive1 belongs to ctrl1, the X box, and is computed even when ctrl1 stays null.
          if ((m_clsMeasRes.m_bXSettled == true) || (m_clsMeasRes.m_bXResSettledWinding1 == true))
            iActive1 = 1;
          else
            iActive1 = 0;
          break;
          }
        }

      // e.m_bActState and the settled value are applied to each chosen box's back colour.
      if (ctrl != null)
        {
        SetProp(e.m_bActState, iActive, eControlProp.FP_BACKCOLOR, ctrl);
        }
      if (ctrl1 != null)
        {
        SetProp(e.m_bActState, iActive1, eControlProp.FP_BACKCOLOR, ctrl1);
        }
      } // -------------------------------end of ShoeMEasRes_actlbl


    #endregion // Public Interface Functions




    } //-----------------------class frmHeatRun
  } //---------------namespace PelroTo
