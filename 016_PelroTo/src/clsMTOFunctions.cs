/*
 * Runs the instrument's hardware sequences through the shared Program objects (s_clsIO for raw
 * register writes and commands, clsRW for higher-level read and write steps): ADC zero and
 * full-scale calibration, current test setup that charges the transformer, discharge, register
 * reset and power-supply shutdown, plus lookup and validation helpers for current ranges and UI
 * text. Every hardware method returns an eError, where 0 means success, and reports progress as
 * text through OnMTOFncSts. A normal test calls iTest_setup to charge and iDischarge to finish;
 * iDischarge clears Program.m_bXfrmrCharged, which setup sets. The branches depend on shared
 * state: Program.s_eMTOType (MTO_250 against other types), Program.s_bUseFW, Program.m_bCancelTest
 * and the demagnetize flags. The waits use Thread.Sleep, and the polling loops call
 * Application.DoEvents so the Windows Forms message queue is still processed while they wait.
 */
using System;
using System.Threading;
using DorroNix;
using System.Windows.Forms;

namespace PelroTo
{
  class clsMTOFunctions
  {
    /// <summary>
    /// Signature for plain-text status events. Hardware receives the raising clsMTOFunctions
    /// instance.
    /// </summary>
    public delegate void MTOFncStsHandler(object Hardware, MTOFncStsEventArgs MTOFncSts);

    /// <summary>
    /// Signature for structured test-status events, which carry an eStatusMsgs value instead of
    /// text.
    /// </summary>
    public delegate void MTOFncExtTestStsHandler(object Hardware, MTOFncExtTestStsEventArgs MTOFncExtTestSts);

    /// <summary>
    /// Receives every progress line and every "ERROR: " line raised by the methods below. Handlers
    /// run synchronously on the thread that calls those methods.
    /// </summary>
    public event MTOFncStsHandler OnMTOFncSts;
    /// <summary>
    /// In this class it is raised only with SM_DISCHARGE, when a discharge starts.
    /// </summary>
    public event MTOFncExtTestStsHandler OnMTOFncExtTestSts;

    /// <summary>
    /// Inclusive accepted range for the zero-calibration count in m_uCalZero. iZeroCalib_1 and
    /// iZeroCalib_3 return ERR_ADC_SYS_ZERO_CAL for any result outside 7549746..9227468.
    /// </summary>
    public const uint m_uiCalibZeroMin = 7549746;
    public const uint m_uiCalibZeroMax = 9227468;
    // We raise an error if the FSR is below 5000000 or above this value.
    public const uint m_uiCalibFullScaleMax = 6000000;

    /// <summary>
    /// When true, test setup and discharge take their demagnetize variants: no charge-sense wait,
    /// some status and SM_DISCHARGE messages are suppressed, and iChange_volt_gain skips writing
    /// calibration values.
    /// </summary>
    public Boolean m_bDeMagnetize = false;
    /// <summary>
    /// Filled through the out argument of the charge-sense wait in iTest_setup. When that wait is
    /// skipped, the field keeps its earlier value.
    /// </summary>
    public uint m_uChargeTime = 0;
    public Boolean m_bDeMagCharging = false;
    public Boolean m_bDischargeSenseTimeOut = false;
    /// <summary>
    /// Re-entry guard for iDischarge. While it is true, a nested call skips the whole discharge
    /// sequence and only runs the final lamp-off and AllowRemote steps.
    /// </summary>
    public Boolean m_bInDischargeMode = false;
    /// <summary>
    /// Zero-current reading in scaled units. iGet_zero_current_offset resets it to 0 before
    /// measuring, so a failed measurement leaves 0 here.
    /// </summary>
    public double m_dZeroCurrentOffset = 0.0;
    // function status
    private void vRaise_status_event(string strSts)
    {
      // With no subscribers the message is dropped, so none of the status text costs more than the
      // string building.
      if (OnMTOFncSts != null)
      {
        MTOFncStsEventArgs e = new MTOFncStsEventArgs(strSts);
        OnMTOFncSts(this, e);
      }
    }

    /// <summary>
    /// Formats the error as "ERROR: " plus the enum name and sends it through the same status
    /// event, not a separate error channel.
    /// </summary>
    private void vRaise_error_event(eError iErr)
    {
      if (OnMTOFncSts != null)
      {
        string strSts = "ERROR: " + iErr.ToString();
        MTOFncStsEventArgs e = new MTOFncStsEventArgs(strSts);
        OnMTOFncSts(this, e);
      }
    }

    /// <summary>
    /// Raised only when OnMTOFncExtTestSts has subscribers; otherwise the status value is
    /// discarded.
    /// </summary>
    private void vRaise_ExtTest_event(eStatusMsgs eStsMsg)
    {
      if (OnMTOFncExtTestSts != null)
      {
        MTOFncExtTestStsEventArgs e = new MTOFncExtTestStsEventArgs(eStsMsg);
        OnMTOFncExtTestSts(this, e);
      }
    }
    /// <summary>
    /// Set true for the duration of iCalib_current and false again on every exit path of that
    /// method.
    /// </summary>
    public Boolean m_bCalibratingADC = false;
    /// <summary>
    /// Reset to false at the start of each iChange_volt_gain call and set true only when that call
    /// actually rewrites the gain.
    /// </summary>
    public Boolean m_bVoltGainChanged = false;

    #region Calibration

    /// <summary>
    /// Zero-calibrates the ADC on a voltage channel. It switches the voltage relays to a
    /// calibration index, applies the requested reference gain, runs the zero calibration,
    /// range-checks the result, then restores the control register and the relays it saved at
    /// entry.
    /// </summary>
    public eError iZeroCalib_1(ushort uVoltRefGain, bool bTestLamp)
    {
      eError iErr = 0;
      eError iErrCtrl = 0;
      eError iErrVRly = 0;

      // Snapshots of the control register and the relay word, taken before anything changes, so
      // they can be written back afterwards.
      ushort uCtrl = Program.s_clsIO.Ctrl;
      ushort uVRly;
      uint uiVRlyReg = Program.s_clsIO.VRly;

      // Chooses the relay index by instrument type: MTO_210P uses 27, MTO_3XX uses 32, and any
      // other type uses 35 for channel 1 and 36 for the others.
      if (Program.s_eMTOType == eMTOType.MTO_210P)
      {
        uVRly = 27;
      }
      else if (Program.s_eMTOType == eMTOType.MTO_3XX)
      {
        uVRly = 32;
      }
      else 
      {
        if (Program.s_clsIO.m_uChannel == 1)
        {
          uVRly = 35;
        }
        else
        {
          uVRly = 36;
        }
      }
      vRaise_status_event("Set VRly to index " + uVRly.ToString());
      if (uVRly != 0)
      {
        if ((iErr = Program.clsRW.iSet_voltage_relays(uVRly, bTestLamp)) == 0)
        {
          // Gives the relays 100 ms to switch before the gain changes.
          Thread.Sleep(100);
          vRaise_status_event("Set RefGain = 0x" + uVoltRefGain.ToString("X"));
          if ((iErr = Program.clsRW.iSet_volt_ref_gain_specific(uVoltRefGain)) == 0)
          {
            // Wait for voltage left on. 500ms is good enough.
            Thread.Sleep(500);
            vRaise_status_event("Perform Zero Calibration");
            // Sends 0xC000 to the zero calibration. The result is read back from clsRW.m_uCalZero.
            if ((iErr = Program.clsRW.iZero_calib(0xC000)) == 0)
            {
              vRaise_status_event("    Zero calib: " + Program.clsRW.m_uCalZero.ToString());
              // For example, a count of 8000000 passes. 7000000 fails, and the error is raised
              // here as well as returned.
              if (Program.clsRW.m_uCalZero < m_uiCalibZeroMin || Program.clsRW.m_uCalZero > m_uiCalibZeroMax)
              {
                iErr = eError.ERR_ADC_SYS_ZERO_CAL;
                vRaise_error_event(iErr);
              }
              vRaise_status_event("Restore CTRL reg to 0x" + uCtrl.ToString("X"));
              // The control register is restored even when the range check failed, as long as the
              // calibration command itself succeeded.
              iErrCtrl = Program.s_clsIO.iSend(0x310, uCtrl, true);
            }
          }
          // The relays are restored only when every step so far succeeded. After a relay, gain,
          // calibration or range failure they are left at the calibration index.
          if (iErr == 0)
          {
            Thread.Sleep(50);
            vRaise_status_event("Restore voltage relays to 0x" + uiVRlyReg.ToString("X"));
            iErrVRly = Program.clsRW.iSet_VRly(uiVRlyReg);
          }
        }
        // Decides which error is returned: the first calibration-path error wins, then a
        // control-register restore failure, then a relay-restore failure.
        if (iErr == 0)
        {
          iErr = iErrCtrl;
          if (iErr == 0)
          {
            iErr = iErrVRly;
          }
        }
      }
      return iErr;
    }
    //***************************************************************************
    // Function:    iFullCalib_1
    //
    // PURPOSE:     Perform Full Calibration
    //***************************************************************************
    public eError iFullCalib_1(ushort uVoltRefGain, bool bTestLamp)
    {
      eError iErr = 0;
      eError iErrCtrl = 0;
      eError iErrVRly = 0;

      ushort uCtrl = Program.s_clsIO.Ctrl;
      ushort uVRly;
      uint uiVRlyReg = Program.s_clsIO.VRly;
      uVRly = 0;
      // Same sequence as iZeroCalib_1, but with indices 28, 33, 37 and 38 and a full-scale
      // calibration.
      if (Program.s_eMTOType == eMTOType.MTO_210P)
      {
        uVRly = 28;
      }
      else if (Program.s_eMTOType == eMTOType.MTO_3XX)
      {
        uVRly = 33;
      }
      else 
      {
        if (Program.s_clsIO.m_uChannel == 1)
        {
          uVRly = 37;
        }
        else
        {
          uVRly = 38;
        }
      }
      // Logs both the index and the relay word that m_uVRly308 holds at that index.
      vRaise_status_event("Set VRly to index " + uVRly.ToString() + ", 0x" + Program.clsXFD.m_uVRly308[uVRly].ToString("X"));
      if (uVRly != 0)
      {
        if ((iErr = Program.clsRW.iSet_voltage_relays(uVRly, bTestLamp)) == 0)
        {
          Thread.Sleep(100);
          vRaise_status_event("Set Gain = 0x" + uVoltRefGain.ToString("X"));
          if ((iErr = Program.clsRW.iSet_volt_ref_gain_specific(uVoltRefGain)) == 0)
          {
            vRaise_status_event("MeasCtrl register (0x310) = 0x" + Program.s_clsIO.Ctrl.ToString("X"));
            // Wait for voltage left on. 500ms is good enough.
            Thread.Sleep(500);
            vRaise_status_event("Perform Full Scale Calibration");

            // Sends 0xE000 to the full-scale calibration. The result is read back from
            // clsRW.m_uCalFull.
            if ((iErr = Program.clsRW.iFull_scale_calib(0xE000)) == 0)
            {
              vRaise_status_event("    Full Scale calib: " + Program.clsRW.m_uCalFull.ToString());
              // Accepts 5000000..6000000 inclusive. For example, 5500000 passes and 6100000
              // returns ERR_ADC_SYS_FS_CAL.
              if (Program.clsRW.m_uCalFull < 5000000 || Program.clsRW.m_uCalFull > m_uiCalibFullScaleMax)
              {
                iErr = eError.ERR_ADC_SYS_FS_CAL;
                vRaise_error_event(iErr);
              }
              vRaise_status_event("Restore CTRL reg to 0x" + uCtrl.ToString("X"));
              iErrCtrl = Program.s_clsIO.iSend(0x310, uCtrl, true);
            }
          }
          if (iErr == 0)
          {
            Thread.Sleep(50);
            vRaise_status_event("Restore voltage relays to 0x" + uiVRlyReg.ToString("X"));
            iErrVRly = Program.clsRW.iSet_VRly(uiVRlyReg);
          }
        }
        if (iErr == 0)
        {
          iErr = iErrCtrl;
          if (iErr == 0)
          {
            iErr = iErrVRly;
          }
        }
      }
      return iErr;
    }

    //***************************************************************************
    // Function:    iZeroCalib_3
    //
    // PURPOSE:     Perform zero calibration.
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Error Code
    //***************************************************************************
    public eError iZeroCalib_3()
    {
      eError iErr;
      eError iErrMux = 0;
      vRaise_status_event("Set VMUX IMS0 = 1");
      // Keeps only bits 0x70 of the current mux value for the restore. For example, a Mux of 0x75
      // is restored as 0x70.
      ushort uMux = (ushort)((ushort)(Program.s_clsIO.Mux & 0x70));
      // Selects mux input 16 for the zero reference; the 500 ms wait follows before calibrating.
      if ((iErr = Program.clsRW.iSet_vmux_im(16)) == 0)
      {
        // Wait for VMUX to settle and the reading to stablize
        Thread.Sleep(500);
        vRaise_status_event("Do zero calibration");
        if ((iErr = Program.clsRW.iZero_calib(0xC000)) == 0)
        {
          vRaise_status_event("    Zero calib: " + Program.clsRW.m_uCalZero.ToString());
          if (Program.clsRW.m_uCalZero < m_uiCalibZeroMin || Program.clsRW.m_uCalZero > m_uiCalibZeroMax)
          {
            iErr = eError.ERR_ADC_SYS_ZERO_CAL;
            vRaise_error_event(iErr);
          }
          vRaise_status_event("Restore VMUX: " + uMux.ToString("X"));
          // The restore runs even after a range failure, but only once the calibration command has
          // succeeded.
          iErrMux = Program.clsRW.iSet_vmux_im(uMux);
        }
      }
      // A mux-restore error is returned only when calibration reported none.
      if (iErr == 0)
      {
        iErr = iErrMux;
      }
      return iErr;
    }
    //***************************************************************************
    // Function:    iFullCalib_3
    //
    // PURPOSE:     Perform full scale calibration - channel 3.
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Error Code
    //***************************************************************************
    public eError iFullCalib_3()
    {
      eError iErr;
      eError iErrMux = 0;
      // Same masking as iZeroCalib_3: only bits 0x70 are written back at the end.
      ushort uMux = (ushort)((ushort)(Program.s_clsIO.Mux & 0x70));
      vRaise_status_event("Reset VMUX IMS0 and IMS1");
      // Clears the mux input bits to 0 for the full-scale reference.
      if ((iErr = Program.clsRW.iSet_vmux_im(0)) == 0)
      {
        // Wait for VMUX to settle and the reading to stablize
        Thread.Sleep(500);
        vRaise_status_event("Do Full Scale calibration");
        if ((iErr = Program.clsRW.iFull_scale_calib(0xE000)) == 0)
        {
          vRaise_status_event("    Full Scale calib: " + Program.clsRW.m_uCalFull.ToString());
          if (Program.clsRW.m_uCalFull < 5000000 || Program.clsRW.m_uCalFull > m_uiCalibFullScaleMax)
          {
            iErr = eError.ERR_ADC_SYS_FS_CAL;
            vRaise_error_event(iErr);
          }
          vRaise_status_event("Restore VMUX: " + uMux.ToString("X"));
          // Restores through a raw iSend to 0x314 rather than through iSet_vmux_im, as
          // iZeroCalib_3 does.
          iErrMux = Program.s_clsIO.iSend(0x314, uMux, true);
        }
      }
      if (iErr == 0)
      {
        iErr = iErrMux;
      }
      return iErr;
    }
    #endregion Calibration

    /// <summary>
    /// Maps a reference code to a value through two fixed tables, one for MTO_250 and one for all
    /// other types. Codes that are not in the table give 100 on MTO_250 and 10 otherwise. For
    /// example, code 4 gives 10 on MTO_250 and 1 elsewhere.
    /// </summary>
    public double dGet_IRef_value(ushort uIRef)
    {
      double dIRefVal;
      switch (Program.s_eMTOType)
      {
        case eMTOType.MTO_250:
          {
            switch (uIRef)
            {
              case 4:
                dIRefVal = 10;
                break;
              case 2:
                dIRefVal = 1;
                break;
              case 3:
                dIRefVal = 100;
                break;
              case 8:
                dIRefVal = 50;
                break;
              default:
                dIRefVal = 100;
                break;
            }
            break;
          }
        default:
          {
            switch (uIRef)
            {
              case 4:
                dIRefVal = 1;
                break;
              case 2:
                dIRefVal = 100;
                break;
              case 3:
                dIRefVal = 10;
                break;
              case 8:
                dIRefVal = 10;
                break;
              default:
                dIRefVal = 10;
                break;
            }
            break;
          }
      }
      return dIRefVal;
    }

    //***************************************************************************
    // Function:    iTest_setup
    //
    // PURPOSE:     Perform test setup
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Error Code
    //***************************************************************************
    public eError iTest_setup(ushort uLevel, float fVICOR, float fIRef, uint uIRelay,
      bool bUseNoiseResistors, bool bAdjustVicor, bool bRampupI, bool bLowerVolt)
    {
      // Logs every parameter first, so the status stream records the requested setup even when a
      // later step fails.
      vRaise_status_event("TEST SETUP");
      vRaise_status_event("    Current control Level: " + uLevel.ToString("X"));
      vRaise_status_event("    VICOR: " + fVICOR.ToString("N2"));
      vRaise_status_event("    IRef: " + fIRef.ToString("N2"));
      vRaise_status_event("    uIRelay: 0x" + uIRelay.ToString("X"));
      vRaise_status_event("    Use Noise Resistors: " + bUseNoiseResistors.ToString());
      vRaise_status_event("    Adjust Vicor: " + bAdjustVicor.ToString());
      vRaise_status_event("    Rampup Current: " + bRampupI.ToString());
      vRaise_status_event("    Lower voltage after current rampup: " + bLowerVolt.ToString());

      eError iErr;

      // MTO_250 hands off completely to iTest_setup_250, which ignores fVICOR, bUseNoiseResistors
      // and bAdjustVicor. The ESD check at the end still applies to its result.
      if (Program.s_eMTOType == eMTOType.MTO_250)
      {
        vRaise_status_event("Test Setup for 50A.");

        iErr = iTest_setup_250(uLevel, fIRef, uIRelay, bRampupI, bLowerVolt);
      }
      else
      {
        vRaise_status_event("Test Setup for 10A.");

        // Set Register 0x314 to VMUX IM_S1
        vRaise_status_event("Set Register 0x314 to VMUX IM_S1");
        // The transformer is marked charged before any hardware write, so even a failed setup
        // leaves the flag set until iDischarge clears it.
        Program.m_bXfrmrCharged = true;
        if ((iErr = Program.clsRW.iSet_mux_input(32)) != 0)
        {
          vRaise_error_event(iErr);
        }

        // Set current relays
        if (iErr == 0)
        {
          vRaise_status_event("Set I relay 0x" + uIRelay.ToString("X"));
          iErr = Program.clsRW.iSet_IRly(uIRelay);
        }

        // set 20K resistor to on
        if (iErr == 0)
        {
          // The 20K resistor is switched on only for control level 8 and explicitly switched off
          // for every other level.
          if (uLevel == 8)
          {
            iErr = Program.clsRW.iSet_20K_resistor(true);
          }
          else
          {
            iErr = Program.clsRW.iSet_20K_resistor(false);
          }
          // Turn on test lamp
          if (iErr == 0)
          {
            if ((iErr = Program.clsRW.iTurn_on_test_lamp(true)) == 0)
            {
              vRaise_status_event("Set current control level: " + uLevel.ToString("X"));
              // Each later stage runs only if this one and all earlier ones returned 0. This gives
              // the deep nesting below.
              if ((iErr = Program.clsRW.iSet_current_level(uLevel)) != 0)
              {
                vRaise_error_event(iErr);
              }
              else
              {
                // Ramp up current to high level
                if (bRampupI == true)
                {
                  // Ramping starts the current with 0.1 as the second argument before the VICOR
                  // voltage is set; without ramping, this stage is skipped.
                  vRaise_status_event("Voltage relays: " + Program.s_clsIO.VRly.ToString("X"));

                  if (m_bDeMagnetize == true)
                  {
                    iErr = Program.clsRW.iSet_current_start(fIRef, 0.1f, bRampupI);
                  }
                  else
                  {
                    // Ramp the current up with a relatively low voltage to prevent wiring inductance 
                    // from overloading the power supply.
                    iErr = Program.clsRW.iSet_current_start(fIRef, 0.1f, bRampupI);
                  }
                  if (iErr != 0)
                  {
                    vRaise_error_event(iErr);
                  }
                }
                if (iErr == 0)
                {
                  // Set Vicor voltage
                  ushort uVicorBits = 0;
                  // uVicorBits is always 0 here, so the logged bits and the value passed on are
                  // both 0.
                  vRaise_status_event("Set VICOR, " + fVICOR.ToString("N3") + ", Bits: 0x" + uVicorBits.ToString("X"));

                  // Without ramping, the VICOR supply is set directly; with ramping,
                  // iSet_vicor_volt_ramp is used instead.
                  if (bRampupI == false)
                  {
                    iErr = Program.clsRW.iSet_vicor(fVICOR, uVicorBits);
                  }
                  else
                  {
                    iErr = Program.clsRW.iSet_vicor_volt_ramp(fVICOR, uVicorBits);
                  }

                  if (iErr != 0)
                  {
                    vRaise_error_event(iErr);
                  }
                  if (iErr == 0)
                  {
                    // wait until the output has stablized.
                    Thread.Sleep(1000);

                    // Set channel 3
                    vRaise_status_event("Set channel to 3");
                    // Switches to channel 3 after the 1 s settling wait and before the final
                    // current reference is applied.
                    if ((iErr = Program.clsRW.iSet_channel(3)) != 0)
                    {
                      vRaise_error_event(iErr);
                    }
                    else
                    {
                      // Wait for power supply to stablize
                      Thread.Sleep(100);

                      // Ramp up to test current.
                      vRaise_status_event("Set final I-Ref, " + fIRef.ToString("N3") + "(" + clsMMath.uCalc_IREF(fIRef) + ")");
                      // Applies the final reference current. bRampupI and bLowerVolt are passed on
                      // to clsRW, which controls the ramp and any later voltage reduction.
                      if ((iErr = Program.clsRW.iSet_current(fIRef, bRampupI, bLowerVolt)) != 0)
                      {
                        vRaise_error_event(iErr);
                      }
                      if (iErr == 0)
                      {
                        // Wait for voltage and current to convert to ADC.
                        if (bRampupI == false &&
                        m_bDeMagnetize == false)
                        {
                          // The charge-sense wait below runs only when setup neither ramps nor
                          // demagnetizes.
                          Thread.Sleep(100);
                          // Wait for "charge sense" in Status.
                          uint uTimeOutInMs = 60000;

                          vRaise_status_event("Wait for I-SENSE = 1, wait for " + uTimeOutInMs.ToString() + " msec.");
                          vRaise_status_event("    Wait for UNDER,OVER = 0");
                          // Waits up to 60000 ms for status register 138 to match mask 128,
                          // storing the elapsed time in m_uChargeTime. A failure raises
                          // ERR_ISENSE_FAIL and discharges at once, without leaving this branch.
                          ushort uReg = 138;
                          if ((iErr = Program.clsRW.iWait_for_Status_read(uReg,
                            128,
                            uTimeOutInMs, out m_uChargeTime, eError.ERR_ISENSE_FAIL)) != 0)
                          {
                            vRaise_error_event(iErr);
                            vRaise_status_event("Discharge");
                            iDischarge();
                          }
                          else
                          {
                            vRaise_status_event("  Charge Time(ms): " + m_uChargeTime.ToString());
                          }

                        }
                        if (iErr == 0)
                        {
                          // Adjusts the voltage only once. Another setup skips this while
                          // clsRW.m_bVicorAdjusted is true.
                          if (bAdjustVicor == true && Program.clsRW.m_bVicorAdjusted == false)
                          {
                            // Adjust voltage
                            vRaise_status_event("  Adjust Vicor");
                            vRaise_status_event("    Set VMux = 0x" + ((ushort)3).ToString("X"));
                            if ((iErr = Program.clsRW.iRead_pos_volt_ch2(out double v)) == 0)
                            {
                              // Sets the supply 2.5 V above the channel 2 positive voltage just
                              // read. For example, a reading of 20.0 V sets 22.5 V.
                              v = v + 2.5;
                              vRaise_status_event("    Set Vicor = " + v.ToString("N2"));
                              iErr = Program.clsRW.iSet_voltage((float)v);
                            }
                            if (iErr != 0)
                            {
                              vRaise_error_event(iErr);
                            }
                          }
                        }
                        if (iErr == 0)
                        {
                          if (iErr == 0)
                          {
                            // Waits 500 ms before setting SNUB_OFF. This is the last step of a
                            // successful charge sequence.
                            Thread.Sleep(500);
                            vRaise_status_event("Set SNUB_OFF = 1");
                            if ((iErr = Program.clsRW.iSet_snuboff(true)) != 0)
                            {
                              vRaise_error_event(iErr);
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }

        if (iErr == 0)
        {
          // Noise resistors are chosen from uLevel by iSetup_noise_resistors, and the extra 1 s
          // wait happens only on that path. Otherwise they are cleared with 0.
          if (bUseNoiseResistors == true)
          {
            if ((iErr = iSetup_noise_resistors(uLevel)) != 0)
            {
              vRaise_error_event(iErr);
            }
            // Give a little time for charge and current ramp up time.
            Thread.Sleep(1000);
          }
          else
          {
            if ((iErr = Program.clsRW.iSet_noise_resistor(0)) != 0)
            {
              vRaise_error_event(iErr);
            }
          }
        }
      }
      // Any failure that happens while the ESD status flag is set is reported as ESD abort
      // instead. When the model value is 1005, the MWA interlock status is returned in its place.
      if (iErr != 0)
      {
        if (Program.s_clsIO.StsRegESD == true)
        {
          iErr = eError.ERR_HW_RCVD_ABORT_ESD;
          if ((int)Program.s_eMTOModel == 1005)
          {
            iErr = Program.clsRW.eGet_MWA_Interlock_status();
          }
        }
      }
      return iErr;
    }
    //***************************************************************************
    // Function:    iTest_setup_250
    //
    // PURPOSE:     Perform test setup - MTO-250 version
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Error Code
    //***************************************************************************
    public eError iTest_setup_250(ushort uLevel, float fIRef, uint uIRelay, bool bRampupI, bool bLowerVolt)
    {
      // MTO_250 variant. It turns the LTC lamp off and the break-before-make interlock off before
      // anything else. The interlock's return value is replaced by the mux step that follows.
      Program.clsRW.eSet_LTC_lamp(clsHWIO.eRemoteLampStates.OFF);

      // Turn-off interlock
      eError iErr = Program.s_clsIO.iCheck_break_b4_make(false);

      // Set Register 0x314 to VMUX IM_S1
      vRaise_status_event("Set Register 0x314 to VMUX IM_S1");
      // Marked charged up front, as in iTest_setup.
      Program.m_bXfrmrCharged = true;
      if ((iErr = Program.clsRW.iSet_mux_input(32)) != 0)
      {
        vRaise_error_event(iErr);
      }

      // Turn on test lamp
      if (iErr == 0)
      {
        // Resets the clsVOX state before the modules are enabled later in this method.
        clsVOX.vReset();

        if ((iErr = Program.clsRW.iTurn_on_test_lamp(true)) == 0)
        {
          vRaise_status_event("Set current control level: " + uLevel.ToString("X"));
          if ((iErr = Program.clsRW.iSet_current_level(uLevel)) != 0)
          {
            vRaise_error_event(iErr);
          }
          else
          {
            // zero current setup
            iErr = iGet_zero_current_offset();


            // After the zero-current offset is measured, the charging steps run only when ramping
            // is requested; with bRampupI false the method stops here.
            if (iErr == 0 && bRampupI == true)
            {
              ushort uModsToEnable;
              // Chooses the power-module mask from the control level: 4 gives 48, 8 gives 240, and
              // 1, 2 or any other level gives 16.
              switch (uLevel)
              {
                case 4:
                  uModsToEnable = 48;
                  break;
                case 8:
                  uModsToEnable = 240;
                  break;
                case 2:
                  uModsToEnable = 16;
                  break;
                case 1:
                default:
                  uModsToEnable = 16;
                  break;
              }
              // The enabled mask is recorded in clsVOX. In simulation the simulator's current
              // rating is derived from it.
              clsVOX.ModulesEnabled = uModsToEnable;
              if (clsLibMain.s_clsSim.m_iSimulate != 0)
              {
                clsLibMain.s_clsSim.m_fVoxIRating = clsVOX.fGet_I_rating(clsVOX.ModulesEnabled);
              }
              // Writes the module mask to 0x30C. iDischarge_50 later clears this register with 0.
              iErr = Program.s_clsIO.iSend(0x30C, uModsToEnable, true);
              vRaise_status_event("Set power bits: 0x" + uModsToEnable.ToString("X"));
              if (iErr != 0)
              {
                vRaise_error_event(iErr);
              }
              else
              {
                // Step the voltage adjust register down to its initial value
                ushort uVoltAdjust = 65535;
                // Steps 0x30E down in 10000-count steps with 50 ms between writes: 65535, 55535,
                // 45535, 35535, 25535, 15535. The next value, 5535, ends the loop, and 15000 is
                // written as the final value.
                do
                {
                  iErr = Program.s_clsIO.iSend(0x30E, uVoltAdjust, true);
                  Thread.Sleep(50);
                  uVoltAdjust -= 10000;
                }
                while (uVoltAdjust > 15000);
                iErr = Program.s_clsIO.iSend(0x30E, 15000, true);

                // Set HI current relays
                vRaise_status_event("Set I relay 0x" + uIRelay.ToString("X"));
                // The current relays are switched only after the voltage register has been stepped
                // down.
                iErr = Program.clsRW.iSet_IRly(uIRelay);

                // The start current is always fGet_max_current(). The second argument is 0.3 only
                // for control level 1 outside demagnetizing, and 0.1 in every other case.
                if (m_bDeMagnetize == true)
                {
                  iErr = Program.clsRW.iSet_current_start_250(Program.clsFnc.fGet_max_current(), 0.1f);
                }
                else
                {
                  if (uLevel == 1)
                  {
                    iErr = Program.clsRW.iSet_current_start_250(Program.clsFnc.fGet_max_current(), 0.3f);
                  }
                  else
                  {
                    iErr = Program.clsRW.iSet_current_start_250(Program.clsFnc.fGet_max_current(), 0.1f);
                  }
                }
                if (iErr != 0)
                {
                  vRaise_error_event(iErr);
                }
              }

              // A cancel request set during ramp-up stops the setup here without an error code.
              if (iErr == 0 && Program.m_bCancelTest == false)
              {
                Thread.Sleep(1000);

                // Set channel 3
                vRaise_status_event("Set channel to 3");
                if ((iErr = Program.clsRW.iSet_channel(3)) != 0)
                {
                  vRaise_error_event(iErr);
                }
                else
                {
                  // Wait for power supply to stablize
                  Thread.Sleep(100);

                  // Ramp up to test current.
                  vRaise_status_event("Set final I-Ref, " + Program.clsFnc.fGet_max_current().ToString("N3") + "(" + clsMMath.uCalc_power_supply_volt(Program.clsFnc.fGet_max_current()) + ")");

                  // Ramps to fGet_max_current() through the MTO_250 current routine. bRampupI is
                  // always true at this point.
                  if ((iErr = Program.clsRW.iSet_current_250(Program.clsFnc.fGet_max_current(), bRampupI, bLowerVolt)) != 0)
                  {
                    vRaise_error_event(iErr);
                  }
                  else
                  {
                    // The interlock is turned back on only when the firmware version is above
                    // 1024. Otherwise it stays off, as set at the start.
                    if (Program.s_clsIO.m_uFWVersion > 1024)
                    {
                      // Turn-on interlock
                      iErr = Program.s_clsIO.iCheck_break_b4_make(true);
                    }

                    // While demagnetizing, waits 1 s through iMTO_delay, which also stops early on
                    // cancel or ESD.
                    if (iErr == 0 && Program.clsFnc.m_bDeMagnetize == true)
                    {
                      // delay for the gain gating transistors to turn on.
                      vRaise_status_event("  Wait 1 second");
                      iErr = iMTO_delay(1);
                    }
                  }
                }
              }
            }
          }
        }
      }
      // Same ESD override as in iTest_setup.
      if (iErr != 0)
      {
        if (Program.s_clsIO.StsRegESD == true)
        {
          iErr = eError.ERR_HW_RCVD_ABORT_ESD;
          if ((int)Program.s_eMTOModel == 1005)
          {
            iErr = Program.clsRW.eGet_MWA_Interlock_status();
          }
        }
      }
      return iErr;
    }

    /// <summary>
    /// Measures the zero-current reading. It calibrates the current ADC, waits 100 ms, reads the
    /// current once and stores the scaled raw ADC value in m_dZeroCurrentOffset. Both offsets are
    /// cleared first, so any failure leaves them at 0.
    /// </summary>
    public eError iGet_zero_current_offset()
    {
      m_dZeroCurrentOffset = 0;
      Program.clsRW.m_uiZeroCurrentOffsetCnts = 0;
      double dI;
      eError iErr;
      if ((iErr = iCalib_current()) == 0)
      {
        // wait 100ms - wait for current calib to complete.
        Thread.Sleep(100);

        if ((iErr = Program.clsRW.iRead_current(out dI)) == 0)
        {
          // The offset comes from the raw ADC count through dScaleData_3_raw, not from the scaled
          // dI that was read.
          m_dZeroCurrentOffset = clsMMath.dScaleData_3_raw(Program.clsRW.m_uiRawADC);
          // In simulation the count offset is forced to 0, while the scaled offset is still
          // stored.
          if (clsLibMain.s_clsSim.m_iSimulate == 0)
          {
            Program.clsRW.m_uiZeroCurrentOffsetCnts = Program.clsRW.m_uiRawADC;
          }
          else
          {
            Program.clsRW.m_uiZeroCurrentOffsetCnts = 0;
          }
        }
      }
      vRaise_status_event("Zero current offset counts: " + Program.clsRW.m_uiZeroCurrentOffsetCnts.ToString());

      return iErr;
    }

    //***************************************************************************
    // Function:    iSetup_noise_resistors
    //
    // PURPOSE:     Select the noise resistor for the current control level
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Error Code
    //***************************************************************************
    public eError iSetup_noise_resistors(ushort uICtrlLevel)
    {
      eError iErr;
      ushort uNoiseRes;
      // Control level 2 selects 32, 4 selects 16 and 8 selects 8. Any other level gives 0, the
      // same value iTest_setup writes to clear the resistors.
      if (uICtrlLevel == 2)
      {
        uNoiseRes = 32;
      }
      else if (uICtrlLevel == 4)
      {
        uNoiseRes = 16;
      }
      else if (uICtrlLevel == 8)
      {
        uNoiseRes = 8;
      }
      else
      {
        uNoiseRes = 0;
      }
      vRaise_status_event("Set Noise Resistor: 0x" + uNoiseRes.ToString("X"));
      iErr = Program.clsRW.iSet_noise_resistor(uNoiseRes);
      return iErr;
    }

    /// <summary>
    /// Reads the VICOR temperature as a voltage on channel 2, mux input 7. A reading at or below
    /// 0.5 returns ERR_VICOR_TEMP_OUT_OF_RANGE_HIGH, and dTemp still holds that voltage.
    /// </summary>
    public eError iRead_vicor_temp(out double dTemp)
    {
      eError iErr;
      // Read temperature. 
      
      double v = 0;
      double d = 0;
      dTemp = 0;
      // The channel select is retried once, and only the retry's result is kept.
      if ((iErr = Program.clsRW.iSet_channel(2)) != 0)
      {
        iErr = Program.clsRW.iSet_channel(2);
      }
      if (iErr == 0)
      {
        if ((iErr = Program.clsRW.iSet_mux_input(7)) == 0)
        {
          // Wait for VMUX...
          Thread.Sleep(100);
          if ((iErr = Program.clsRW.iRead_volt(out v, out d, 5, 0.01, 10000)) == 0)
          {
            // When the second output of iRead_volt, which iSelect_volt_gain reports as the
            // standard deviation, exceeds 0.05, the reading is taken once more and the second
            // result is used whatever its spread.
            if (d > 0.05)
            {
              iErr = Program.clsRW.iRead_volt(out v, out d, 5, 0.01, 10000);
            }
            if (iErr == 0)
            {
              dTemp = v;

              if (v <= 0.5)
              {
                iErr = eError.ERR_VICOR_TEMP_OUT_OF_RANGE_HIGH;
              }
            }
          }
        }
      }
      return iErr;
    }
    /// <summary>
    /// Sets break before make time and in the case of MTO250 bit
    /// </summary>
    public eError iWrite_MTO_breakb4make(uint uiTime, ushort uBit)
    {
      eError iErr;
      // Sends the time command and, only if it succeeds, the bit command. The first failing code
      // is returned.
      if ((iErr = Program.s_clsIO.iSend_cmd("brkb4maktim", uiTime)) == 0)
      {
        iErr = Program.s_clsIO.iSend_cmd("brkb4makbit", uBit);
      }
      return iErr;
    }

    //***************************************************************************
    // Function:    iDischarge
    //
    // PURPOSE:     Discharge test sequence
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Error Code
    //***************************************************************************

    public eError iDischarge()
    {
      eError iErr = 0;

      eError iErrFinal = 0;
      ushort uCtrl = 0;

      // Discharges the transformer. This guard makes a nested call skip straight to the final
      // lamp-off and AllowRemote steps, which run on every call.
      if (m_bInDischargeMode == false)
      {
        // Set in discharge mode
        vRaise_status_event("m_bXfrmrCharged:  " + Program.m_bXfrmrCharged.ToString());
        m_bInDischargeMode = true;

        // Saves the cancel flag and clears it, so the discharge loops below, which stop on
        // m_bCancelTest, are not cut short by a cancel that was already pending.
        Boolean bCancelLastState = Program.m_bCancelTest;
        Program.m_bCancelTest = false;

        // Firmware path: the instrument runs the discharge itself after a command, and the host
        // only polls its responses.
        if (Program.s_bUseFW == true)
        {
          Boolean bDone = false;

          vRaise_ExtTest_event(eStatusMsgs.SM_DISCHARGE);
          // Reset time display
          vRaise_status_event("Discharge:  " + clsMMath.strGet_time());

          // Send discharge command and wait for done status ready.
          eError iErrTmp = Program.s_clsIO.iSend_cmd("Opcode", 25);
          iErr = iErrTmp;
          // Polling continues even when the command reports an ESD or interlock abort. Any other
          // command error skips polling and becomes the result.
          if (iErrTmp == 0 || iErrTmp == eError.ERR_HW_RCVD_ABORT_ESD || iErrTmp == eError.ERR_HW_ABORT_INTERLOCK)
          {

            // Polling starts with a 1000 ms timer that acts as a fallback check on the
            // discharge-sense input bit.
            Program.s_DischargeSnsPollTimer.Reset();
            Program.s_DischargeSnsPollTimer.Start(1000);
            iErr = 0;
            // Polls responses for 100 ms at a time. The loop ends on any error, a cancel, a
            // "*Discharge done*" response, or the input bit being seen.
            while (iErr == 0 && Program.m_bCancelTest == false)
            {
              if ((iErr = Program.s_clsIO.iPoll_for_all_responses(100)) == 0)
              {
                vRaise_status_event("iDischarge: resp: " + Program.s_clsIO.Response);

                int iPos;
                // A response containing "ESD" ends the discharge with an ESD error, or with the
                // interlock status when the model value is 1005. bDone is still set, so the lamp
                // cleanup runs.
                if (Program.s_clsIO.Response.IndexOf("ESD") >= 0)
                {
                  iErr = eError.ERR_HW_RCVD_ABORT_ESD;
                  if ((int)Program.s_eMTOModel == 1005)
                  {
                    iErr = Program.clsRW.eGet_MWA_Interlock_status();
                  }
                  bDone = true;
                  Program.s_DischargeSnsPollTimer.Reset();
                }
                else
                {
                  if ((iPos = Program.s_clsIO.Response.IndexOf("*Discharge done*")) >= 0)
                  {
                    bDone = true;
                    Program.s_DischargeSnsPollTimer.Reset();
                    break;
                  }
                  // When the timer expires, SV_INP bit 0x40 counts as done. If it is clear, the
                  // timer restarts with 250 ms and polling continues.
                  if (Program.s_DischargeSnsPollTimer.Expired == true)
                  {
                    if ((Program.s_clsIO.uiGet_status(clsHWIO.StatusValue.SV_INP) & 0x40) == 0x40)
                    {
                      bDone = true;
                      Program.s_DischargeSnsPollTimer.Reset();
                      break;
                    }
                    else
                    {
                      Program.s_DischargeSnsPollTimer.Reset();
                      Program.s_DischargeSnsPollTimer.Start(250, true);
                    }
                  }
                }
                // Takes the number between "=" and "<br>" after "rror" as an error code. For
                // example, a response containing "Error=12<br>" sets iErr to 12 and ends the loop.
                if ((iPos = Program.s_clsIO.Response.IndexOf("rror")) >= 0)
                {
                  if ((iPos = Program.s_clsIO.Response.IndexOf("=", iPos)) >= 0)
                  {
                    int iPos2;
                    if ((iPos2 = Program.s_clsIO.Response.IndexOf("<br>", iPos)) >= 0)
                    {
                      string strErr = Program.s_clsIO.Response.Substring(iPos + 1, iPos2 - iPos - 1);
                      iErr = (eError)clsMConvert.iConvert_to_int(strErr);
                    }
                  }
                }
              }
              // Lets the Windows Forms message loop run between polls, so a cancel can be
              // processed.
              Application.DoEvents();
            }
            // Lamps, remote schedule and the 20K resistor are reset, and the transformer flag is
            // cleared, only when done was detected. An error without done leaves them unchanged.
            if (bDone == true)
            {
              // This is the end state for the test.
              Program.m_bXfrmrCharged = false;
              Program.clsRW.iTurn_on_test_lamp(false);
              Program.clsRW.iSchedule_remote_test_lamp(0, 0, 0, 0);
              Program.clsRW.iSet_20K_resistor(false);
            }
          }
          iErrFinal = iErr;
        }
        // MTO250 version
        else if (Program.s_eMTOType == eMTOType.MTO_250)
        {
          // MTO_250 uses iDischarge_50. Its return value goes to iErr, not iErrFinal, so the final
          // lamp step below still runs.
          iErr = iDischarge_50();
        }
        else
        {
          // Keeps only the low 4 bits of the control register, so the current level can be
          // restored after discharge.
          uCtrl = (ushort)(Program.s_clsIO.Ctrl & 15);
          // Turn-off interlock
          iErr = Program.s_clsIO.iCheck_break_b4_make(false);
          if (iErr != 0)
          {
            iErrFinal = iErr;
          }

          Program.clsRW.m_bCheckISense = false;
          // Gating rule for this path: each step records any failure in iErrFinal, but only an
          // Ethernet error stops the following steps. Other failures let the sequence go on, and
          // the last recorded failure is returned.
          if (Program.s_clsErr.bEthernet_err(iErr) == false)
          {
            iErr = Program.clsRW.iSet_20K_resistor(false);
            if (iErr != 0)
            {
              iErrFinal = iErr;
            }
            if (Program.s_clsErr.bEthernet_err(iErr) == false)
            {
              if (Program.clsFnc.m_bDeMagnetize == false)
              {
                vRaise_ExtTest_event(eStatusMsgs.SM_DISCHARGE);
                // Reset time display
                vRaise_status_event("Discharge:  " + clsMMath.strGet_time());
              }
              // Turn off noise resistors
              if ((iErr = Program.clsRW.iSet_noise_resistor(0)) != 0)
              {
                iErrFinal = iErr;
                vRaise_error_event(iErr);
              }
              if (Program.s_clsErr.bEthernet_err(iErr) == false)
              {
                vRaise_status_event("Turn on warning lamp");
                if ((iErr = Program.clsRW.iTurn_on_warn_lamp(true)) != 0)
                {
                  iErrFinal = iErr;
                  vRaise_error_event(iErr);
                }
                if (Program.s_clsErr.bEthernet_err(iErr) == false)
                {
                  vRaise_status_event("    Set SNUB_OFF");
                  iErr = Program.clsRW.iSet_snuboff(true);
                  if (iErr != 0)
                  {
                    iErrFinal = iErr;
                  }
                  if (Program.s_clsErr.bEthernet_err(iErr) == false)
                  {
                    // Ramp voltage down
                    vRaise_status_event("    Ramping down VICOR");
                    // Ramps the VICOR voltage down after SNUB_OFF is set, before the current DAC
                    // is zeroed.
                    iErr = Program.clsRW.iRamp_down_volt();
                    if (iErr != 0)
                    {
                      iErrFinal = iErr;
                    }
                  }
                }
                if (Program.s_clsErr.bEthernet_err(iErr) == false)
                {
                  if (Program.clsFnc.m_bDeMagnetize == false)
                  {
                    vRaise_status_event("    Current DAC = 0");
                  }
                  // Sets the current reference to 0 without ramping or voltage lowering.
                  if ((iErr = Program.clsRW.iSet_current(0, false, false)) != 0)
                  {
                    iErrFinal = iErr;
                    vRaise_error_event(iErr);
                  }
                  if (Program.s_clsErr.bEthernet_err(iErr) == false)
                  {
                    vRaise_status_event("    Turn off VICOR");
                    if ((iErr = iShutdown_power_supply()) != 0)
                    {
                      iErrFinal = iErr;
                      vRaise_error_event(iErr);
                    }
                  }
                  // Opening the voltage relays and the later steps need iErr to be 0 here. A
                  // power-supply shutdown failure stops the sequence, not only an Ethernet error.
                  if (iErr == 0)
                  {
                    iErr = Program.clsRW.iSet_voltage_relays(0, true);
                    if (iErr != 0)
                    {
                      iErrFinal = iErr;
                    }
                    // The discharge wait is skipped when Program.m_bESD is set, and the voltage
                    // read and relay reset steps then follow at once.
                    if (iErr == 0 && Program.m_bESD == false)
                    {
                      if (Program.clsFnc.m_bDeMagnetize == false)
                      {
                        vRaise_status_event("DISCHARGING TRANSFORMER");
                      }

                      // Wait for the discharge to complete.
                      if ((iErr = iWait_for_Discharge()) != 0)
                      {
                        iErrFinal = iErr;
                        vRaise_error_event(iErr);
                      }
                    }
                    if (iErr == 0)
                    {
                      // Read the channel 2 positive output voltage for up to 3 seconds.
                      double v;
                      uint uRetryTime = 0;
                      DateTime dtStart = DateTime.Now;
                      // Polls the channel 2 positive voltage until it reads below 7.50 or about
                      // 3000 ms pass. A failed read is kept and retried until the time runs out.
                      do
                      {
                        if ((iErr = Program.clsRW.iRead_pos_volt_ch2(out v)) == 0)
                        {
                          vRaise_status_event("      PosV: " + v.ToString("N7"));
                          if (v < 7.50)
                          {
                            break;
                          }
                        }
                        uRetryTime = (uint)((DateTime.Now.Ticks - dtStart.Ticks) / TimeSpan.TicksPerMillisecond);
                      }
                      while (uRetryTime <= 3000);
                      if (iErr != 0)
                      {
                        iErrFinal = iErr;
                        vRaise_error_event(iErr);
                      }

                      // Opens the current relays and restores the control level saved at entry.
                      if ((iErr = Program.clsRW.iSet_IRly(0)) != 0)
                      {
                        iErrFinal = iErr;
                      }
                      if ((iErr = Program.clsRW.iSet_current_level(uCtrl)) != 0)
                      {
                        iErrFinal = iErr;
                        vRaise_error_event(iErr);
                      }
                      else
                      {
                        if(Program.clsFnc.m_bDeMagnetize == false)
                        {
                          Thread.Sleep(1000);
                          // Turn off warning LED
                          vRaise_status_event("Turn off warning lamp");
                        }
                        if ((iErr = Program.clsRW.iTurn_on_warn_lamp(false)) != 0)
                        {
                          iErrFinal = iErr;

                          vRaise_error_event(iErr);
                        }
                      }
                    }
                  }
                }
              }
            }
            // Because && binds tighter than ||, an ESD abort always enters this block, while an
            // interlock abort enters it only when it is not an Ethernet error.
            if (iErrFinal == eError.ERR_HW_RCVD_ABORT_ESD || iErrFinal == eError.ERR_HW_ABORT_INTERLOCK && Program.s_clsErr.bEthernet_err(iErrFinal) == false)
            {
              if (Program.clsFnc.m_bDeMagnetize == false)
              {
                // Leave the LED on a while after the test.
                vRaise_status_event("Turn off warning lamp");
                // Outside demagnetize mode, waits 10 s before the warning lamp is switched off.
                Thread.Sleep(10000);
              }

              // Turn off warning LED
              if ((iErr = Program.clsRW.iTurn_on_warn_lamp(false)) != 0)
              {
                iErrFinal = iErr;
                vRaise_error_event(iErr);
              }
            }
            // On this path the flag is cleared and the lamp schedule reset whether or not the
            // steps succeeded.
            Program.m_bXfrmrCharged = false;

            // Clear schedule message
            Program.clsRW.iSchedule_remote_test_lamp(0, 0, 0, 0);
          }
        }
        // Releases the guard before the cancel flag is restored.
        m_bInDischargeMode = false;
        // Restore state from when function was called.
        if (Program.m_bCancelTest == false)
        {
          // A cancel raised during discharge is kept. Otherwise the flag returns to the value it
          // had on entry.
          Program.m_bCancelTest = bCancelLastState;
        }
      }
      // Runs on every call, nested ones included, unless the result is an Ethernet error.
      if (Program.s_clsErr.bEthernet_err(iErrFinal) == false)
      {
        vRaise_status_event("Turn off warning lamp");
        if ((iErr = Program.clsRW.iTurn_on_warn_lamp(false)) != 0)
        {
          iErrFinal = iErr;
          vRaise_error_event(iErr);
        }
      }
      // Conection can now be made from the service port.
      Program.s_clsIO.AllowRemote = true;

      return iErrFinal;
    }

    /// <summary>
    /// MTO_250 discharge. It drops the interlock, lights the warning lamp, opens the current
    /// relays, zeroes the supply and the module bits, opens the voltage relays and then waits for
    /// the discharge-sense bit. Failures are collected in iErrFinal and only Ethernet errors stop
    /// later steps.
    /// </summary>
    public eError iDischarge_50()
    {
      eError iErr = 0;
      eError iErrFinal = 0;
      ushort uCtrl = (ushort)(Program.s_clsIO.Ctrl);

      // Turn-off interlock
      iErr = Program.s_clsIO.iCheck_break_b4_make(false);
      if (iErr != 0)
      {
        iErrFinal = iErr;
      }

      Program.clsRW.m_bCheckISense = false;
      if (Program.s_clsErr.bEthernet_err(iErr) == false)
      {
        if (Program.clsFnc.m_bDeMagnetize == false)
        {
          vRaise_ExtTest_event(eStatusMsgs.SM_DISCHARGE);
          // Reset time display
          vRaise_status_event("Discharge:  " + clsMMath.strGet_time());
        }
        // Start with the warning LED on.
        vRaise_status_event("Turn on warning lamp");
        if ((iErr = Program.clsRW.iTurn_on_warn_lamp(true)) != 0)
        {
          iErrFinal = iErr;
          vRaise_error_event(iErr);
        }
        if (Program.s_clsErr.bEthernet_err(iErr) == false)
        {
          // open current relays - "capacitor discharge".
          vRaise_status_event("    Turn off current relays.");
          iErr = Program.clsRW.iSet_IRly(0);
          if (iErr != 0)
          {
            iErrFinal = iErr;
          }
          if (Program.s_clsErr.bEthernet_err(iErr) == false)
          {
            // The IDAC is zeroed only when the model value is 1004 and the firmware version is
            // above 1024; its result is not checked.
            if ((int)Program.s_eMTOModel == 1004 && Program.s_clsIO.m_uFWVersion > 1024)
            {
              Program.clsRW.iSet_IDAC(0.0f);
            }

            // turn off power supply and high current power switching bits
            vRaise_status_event("    Turn off power supply");
            iErr = Program.clsRW.iSet_voltage(0.0f); 
            if (iErr != 0)
            {
              iErrFinal = iErr;
            }
            // Clears the module-enable register that iTest_setup_250 set.
            iErr = Program.s_clsIO.iSend(0x30C, 0, true);
            if (iErr != 0)
            {
              iErrFinal = iErr;
            }
          }
          if (Program.s_clsErr.bEthernet_err(iErr) == false)
          {
            iErr = Program.clsRW.iSet_voltage_relays(0, false);
            if (iErr == 0 && Program.m_bESD == false)
            {
              if (Program.clsFnc.m_bDeMagnetize == false)
              {
                vRaise_status_event("DISCHARGING TRANSFORMER");
              }

              // Wait for the discharge-sense bit.
              ushort uTestSts;
              // Waits for bit 0x40 of Inp, polling every 100 ms with DoEvents, until it is set, a
              // status read fails or a cancel arrives. A cancel leaves without error.
              while (iErr == 0 && Program.m_bCancelTest == false)
              {
                if ((iErr = Program.clsRW.iGet_status(out uTestSts)) == 0)
                {
                  vRaise_status_event("Discharge Sense: 0x" + (Program.s_clsIO.Inp & 0x40).ToString("X"));
                  if ((Program.s_clsIO.Inp & 0x40) == 0)
                  {
                    Thread.Sleep(100);
                    Application.DoEvents();
                    continue;
                  }
                  vRaise_status_event("Done discharge, Discharge Sense: 0x" + (Program.s_clsIO.Inp & 0x40).ToString("X"));
                  Program.clsRW.vShow_current(0d, true, "");
                  break;
                }
                iErrFinal = iErr;
                vRaise_error_event(iErr);
                break;
              }
            }
            else
            {
              iErrFinal = iErr;
            }
          }
        }

        // Same precedence as in iDischarge: ESD always qualifies, interlock only when it is not an
        // Ethernet error. The 10 s wait runs before the lamp goes off.
        if (iErr == eError.ERR_HW_RCVD_ABORT_ESD || iErr == eError.ERR_HW_ABORT_INTERLOCK && Program.s_clsErr.bEthernet_err(iErr) == false)
        {
          Thread.Sleep(10000);

          if (Program.clsFnc.m_bDeMagnetize == false)
          {
            // Turn off warning LED
            vRaise_status_event("Turn off warning lamp");
          }
          if ((iErr = Program.clsRW.iTurn_on_warn_lamp(false)) != 0)
          {
            vRaise_error_event(iErr);
          }
        }
        // Cleared whenever the first Ethernet check passed, whatever happened in the later steps.
        Program.m_bXfrmrCharged = false;
      }

      return iErrFinal;
    }
    /// <summary>
    /// Decides when the transformer has discharged by watching a 5-point running average of the
    /// measured current, then turns the warning lamp off. When the configuration enables it, it
    /// also waits for the discharge-sense input bit.
    /// </summary>
    public eError iWait_for_Discharge()
    {
      eError iErr = eError.ERR_NONE;

      // Take a few converted values and ananlyze the average for 
      // discharge completion.
      ushort uNumFullScaleRdgsToAvg = 5;
      clsRunningAverage clsCurrent = new clsRunningAverage(uNumFullScaleRdgsToAvg);

      bool bComplete = false;
      double dLowestMinVal;
      double dMinVolt = 0.2;
      double dRawCurrent;
      double dCurrent;
      double dPrevAvg;
      ushort uTestSts;

      DateTime dtStart = DateTime.Now;
      DateTime dtLastnonZeroTime = DateTime.Now;

      uint uElapsedTime;

      // The completion threshold follows the low 4 bits of m_uIControl. For example, level 4 gives
      // 0.1 on MTO_250 and 0.01 on other types; unknown levels give the smallest value.
      if (Program.s_eMTOType == eMTOType.MTO_250)
      {
        switch ((int)Program.s_clsIO.m_uIControl & 15)
        {
          case 8:
            dLowestMinVal = 0.5;
            break;
          case 4:
            dLowestMinVal = 0.1;
            break;
          case 2:
            dLowestMinVal = 0.01;
            break;
          default:
            dLowestMinVal = 0.001;
            break;
        }
      }
      else
      {
        switch ((int)Program.s_clsIO.m_uIControl & 15)
        {
          case 8:
            dLowestMinVal = 0.1;
            break;
          case 4:
            dLowestMinVal = 0.01;
            break;
          case 2:
            dLowestMinVal = 0.001;
            break;
          default:
            dLowestMinVal = 0.0001;
            break;
        }
      }
      vRaise_status_event("Min I: " + dLowestMinVal.ToString("N7"));
      vRaise_status_event("Min V: " + dMinVolt.ToString("N3"));

      // Sets the stored X voltage gain to 64, which iChange_volt_gain later compares against the
      // hardware gain and reports as 25V.
      Program.clsTD.m_uVoltGainX = 64;
      bool bVErr;
      bVErr = false;

      // If channel 3 cannot be selected, no current is read and the first pass counts the
      // discharge as complete.
      if (Program.clsRW.iSet_channel(3) != 0)
      {
        bVErr = true;
      }

      while (iErr == 0 && Program.m_bCancelTest == false)
      {
        if (bComplete == false)
        {
          if (bVErr == false)
          {
            vRaise_status_event("Read ADC for current");
            // Waits the configured ADC delay before each current read.
            Thread.Sleep(new clsConst().CurrentAdcReadDelay);
            if ((iErr = Program.clsRW.iRead_current(out dRawCurrent)) == 0)
            {
              // Converts the raw reading to amps for the active control level. dPrevAvg uses
              // double.MaxValue while the average is empty, so the first comparison always counts
              // as decreasing.
              dCurrent = clsMMath.dScale_mAmp_to_Amp((ushort)(Program.s_clsIO.m_uIControl & 15), dRawCurrent);
              // Average before this reading
              dPrevAvg = (clsCurrent.uNumValues > 0) ? clsCurrent.dAvg : double.MaxValue;
              // Get running average
              clsCurrent.dRunningAvg(dCurrent);
              vRaise_status_event("    Raw I: " + dRawCurrent.ToString() + ", I: " + dCurrent.ToString("N7") + ", I(avg): " + clsCurrent.dAvg.ToString("N7"));
              bComplete = false;
              // The decision waits until the window holds 5 readings.
              if (clsCurrent.uNumValues >= clsCurrent.uMaxPtsToAvg)
              {
                // Done when the average reaches the threshold, or when it has not fallen for more
                // than 5000 ms. That time is measured from the last falling average, or from the
                // start if none has fallen since the window filled.
                if (clsCurrent.dAvg <= dLowestMinVal)
                {
                  bComplete = true;
                }
                else if (dPrevAvg <= clsCurrent.dAvg)
                {
                  uElapsedTime = (uint)((DateTime.Now.Ticks - dtLastnonZeroTime.Ticks) / TimeSpan.TicksPerMillisecond);
                  vRaise_status_event("      Elapsed time(ms): " + uElapsedTime.ToString());
                  if (uElapsedTime > 5000)
                  {
                    bComplete = true;
                  }
                }
                else
                {
                  // Not done, recycle the timer
                  dtLastnonZeroTime = DateTime.Now;
                }
              }
            }
            else
            {
              vRaise_error_event(iErr);
            }
          }
          else
          {
            // The channel-select failure path completes without reading current.
            bComplete = true;
          }
          // Lamp failures are raised as errors and end the loop, because iErr becomes nonzero.
          if (bComplete == true)
          {
            vRaise_status_event("Turn off warning lamp");
            if ((iErr = Program.clsRW.iTurn_on_warn_lamp(false)) != 0)
            {
              vRaise_error_event(iErr);
            }
          }
        }
        else
        {
          // When the configuration does not use discharge sense, the loop ends as soon as the
          // current test completes.
          if (Program.s_clsCfg.m_bUseDischrgSensInDischrg == false)
          {
            break;
          }
          if ((iErr = Program.clsRW.iGet_status(out uTestSts)) == 0)
          {
            vRaise_status_event("Discharge Sense: 0x" + (Program.s_clsIO.Inp & 0x40).ToString("X"));
            // A set bit 0x40 ends the wait; a clear bit repeats after 100 ms.
            if ((Program.s_clsIO.Inp & 0x40) != 0)
            {
              vRaise_status_event("Done discharge, Discharge Sense: 0x" + (Program.s_clsIO.Inp & 0x40).ToString("X"));
              Program.clsRW.vShow_current(0d, true, "");
              break;
            }
          }
          else
          {
            vRaise_error_event(iErr);
            break;
          }
        }
        Thread.Sleep(100);
        Application.DoEvents();
      }

      DateTime dtFinishedTime = DateTime.Now;
      // Total wait time in milliseconds, logged only outside demagnetize mode.
      uElapsedTime = (uint)((dtFinishedTime.Ticks - dtStart.Ticks) / TimeSpan.TicksPerMillisecond);

      if (Program.clsFnc.m_bDeMagnetize == false)
      {

        vRaise_status_event("Discharge complete: " + clsMMath.strGet_time());
        vRaise_status_event("      Time(ms): " + uElapsedTime.ToString());
      }
      return iErr;
    }

    //***************************************************************************
    // Function:    iCalib_current
    //
    // PURPOSE:     Calibrate current factory function
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Error Code
    //***************************************************************************
    public eError iCalib_current()
    {
      // Runs channel 3 zero and full calibration, then writes the whole mux value saved at entry
      // back to 0x314. This replaces the masked restores done inside the two calibrations.
      m_bCalibratingADC = true;
      vRaise_status_event("CALIBRATE CURRENT");
      eError iErr;

      ushort uMux = Program.s_clsIO.Mux;

      vRaise_status_event("Set channel to 3");
      if ((iErr = Program.clsRW.iSet_channel(3)) == 0)
      {
        // Wait for stable reading
        Thread.Sleep(200);

        vRaise_status_event("Zero Calib, chnl 3");
        // Zero calibration must succeed before full-scale calibration is attempted.
        if ((iErr = iZeroCalib_3()) == 0)
        {
          vRaise_status_event("Full Calib, chnl 3");
          if ((iErr = iFullCalib_3()) == 0)
          {
            vRaise_status_event("Restore Mux Input(0x314): 0x" + uMux.ToString("X"));
            iErr = Program.s_clsIO.iSend(0x314, uMux, true);
          }
        }
        if (iErr != 0)
        {
          vRaise_error_event(iErr);
        }
      }
      // The flag is cleared even when a step failed.
      m_bCalibratingADC = false;
      return iErr;
    }

    //-------------------------------------------------------------------------
    // Function: iSelect_volt_gain
    // Selects the voltage gain from the absolute value of the reading.
    //-------------------------------------------------------------------------
    public eError iSelect_volt_gain(eResistanceType eRT)
    {
      vRaise_status_event("Select Voltage Gain, resistance type = " + eRT.ToString());
      eError iErr;
      double v, v2;
      ushort uVoltGain;
      ushort uSetVal = 0x40;
      vRaise_status_event("Set Volt Gain: 0x" + uSetVal.ToString("X"));
      // Sets the reference gain to 0, reads the voltage, then chooses a gain. Below 2.1 V on
      // MTO_250 it picks 0x80 for RT_RH and 0x10 otherwise; below 2.0 V on other types it picks
      // 0x80; otherwise it picks 0x40.
      if ((iErr = Program.clsRW.iSet_volt_ref_gain(0)) == 0)
      {
        if ((iErr = Program.clsRW.iRead_volt(out v, out v2, 5, 10, 10000)) == 0)
        {
          vRaise_status_event("Sel V: Avg: " + v.ToString("N7"));
          vRaise_status_event("Sel V: StdDev: " + v2.ToString("N7"));
          if (Program.s_eMTOType == eMTOType.MTO_250)
          {
            // For example, a reading of -1.5 V on a non-MTO_250 unit gives 0x80 because the
            // absolute value is compared, and 3.0 V gives 0x40.
            if (Math.Abs(v) < 2.1)
            {
              if(eRT == eResistanceType.RT_RH)
              {
                uVoltGain = 0x80;
              }
              else
              {
                uVoltGain = 0x10;
              }
            }
            else
            {
              uVoltGain = uSetVal;
            }
          }
          else
          {
            if (Math.Abs(v) < 2.0)
            {
              uVoltGain = 0x80;
            }
            else
            {
              uVoltGain = uSetVal;
            }
          }
          vRaise_status_event("Set Volt Gain: 0x" + uVoltGain.ToString("X") + ", value = " + v.ToString());
          iErr = Program.clsRW.iSet_volt_ref_gain(uVoltGain);
        }
      }
      return iErr;
    }

    //***************************************************************************
    // Function:    iReset_registers()
    //
    // PURPOSE:     Reset DACs and Regs
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Error Code
    //***************************************************************************
    public eError iReset_registers()
    {
      eError iErr = 0;
      eError iErrReturn = 0;
      // Without firmware, each register is reset one by one. Each failure is only logged, and
      // later writes still run unless it is an Ethernet error. The returned code is the last one
      // written.
      if (Program.s_bUseFW == false)
      {
        vRaise_status_event("  Reset Register 0x300");
        if ((iErr = Program.clsRW.iSet_IDAC(0)) != 0)
        {
          vRaise_status_event("!!! ERROR (DISPLAY ER1.1) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
        }

        if (Program.s_clsErr.bEthernet_err(iErr) == false)
        {
          Program.clsRW.iSchedule_remote_test_lamp(0, 0, 0, 0);

          vRaise_status_event("Reset Register 0x308");
          if ((iErr = Program.s_clsIO.iSend(0x308, (uint)0, true)) != 0)
          {
            vRaise_status_event("!!! ERROR (DISPLAY ER1.3) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
          }
        }
        if (Program.s_clsErr.bEthernet_err(iErr) == false)
        {
          vRaise_status_event("Reset Register 0x30A");
          if ((iErr = Program.s_clsIO.iSend(0x30A, 0, true)) != 0)
          {
            vRaise_status_event("!!! ERROR (DISPLAY ER1.31) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
          }
        }

        if (Program.s_clsErr.bEthernet_err(iErr) == false)
        {
          vRaise_status_event("Reset Register 0x30C");
          if ((iErr = Program.s_clsIO.iSend(0x30C, 0, true)) != 0)
          {
            vRaise_status_event("!!! ERROR (DISPLAY ER1.4) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
          }
        }
        // MTO_250 resets 0x30E to 15000, the level iTest_setup_250 steps down to, 0x310 to 8 and
        // 0x312 to 3. Other types write 0 to all three.
        if (Program.s_eMTOType == eMTOType.MTO_250)
        {
          if (Program.s_clsErr.bEthernet_err(iErr) == false)
          {
            vRaise_status_event("Reset Register 0x30E to 15000 counts");
            if ((iErr = Program.s_clsIO.iSend(0x30E, 15000, true)) != 0)
            {
              vRaise_status_event("!!! ERROR (DISPLAY ER1.5) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }
          }
          if (Program.s_clsErr.bEthernet_err(iErr) == false)
          {
            vRaise_status_event("Reset Register 0x310 to control level high");
            if ((iErr = Program.s_clsIO.iSend(0x310, 8, true)) != 0)
            {
              vRaise_status_event("!!! ERROR (DISPLAY ER1.6) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }
          }
          if (Program.s_clsErr.bEthernet_err(iErr) == false)
          {
            vRaise_status_event("Reset Register 0x312 to CSS0,CSS1");
            if ((iErr = Program.s_clsIO.iSend(0x312, 3, true)) != 0)
            {
              vRaise_status_event("!!! ERROR (DISPLAY ER1.7) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }
          }
        }
        else
        {
          if (Program.s_clsErr.bEthernet_err(iErr) == false)
          {
            vRaise_status_event("Reset Register 0x30E");
            if ((iErr = Program.s_clsIO.iSend(0x30E, 0, true)) != 0)
            {
              vRaise_status_event("!!! ERROR (DISPLAY ER1.5) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }
          }
          if (Program.s_clsErr.bEthernet_err(iErr) == false)
          {
            vRaise_status_event("Reset Register 0x310");
            if ((iErr = Program.s_clsIO.iSend(0x310, 0, true)) != 0)
            {
              vRaise_status_event("!!! ERROR (DISPLAY ER1.6) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }
          }
          if (Program.s_clsErr.bEthernet_err(iErr) == false)
          {
            vRaise_status_event("Reset Register 0x312");
            if ((iErr = Program.s_clsIO.iSend(0x312, 0, true)) != 0)
            {
              vRaise_status_event("!!! ERROR (DISPLAY ER1.7) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }
          }
        }
        if (Program.s_clsErr.bEthernet_err(iErr) == false)
        {
          vRaise_status_event("Set Register 0x314 to VMUX IM_S1");
          if ((iErr = Program.clsRW.iSet_mux_input(32)) != 0)
          {
            vRaise_status_event("!!! ERROR (DISPLAY ER1.8) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
          }
        }


        if (Program.s_clsErr.bEthernet_err(iErr) == false)
        {
          vRaise_status_event("Reset Register 0x302");
          // Unlike the other writes, 0x302 is sent with false as the last argument.
          if ((iErr = Program.s_clsIO.iSend(0x302, 0x0, false)) != 0)
          {
            vRaise_status_event("!!! ERROR (DISPLAY ER1.9) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
          }
        }


        if (Program.s_clsErr.bEthernet_err(iErr) == false && Program.s_clsErr.bEthernet_err(iErrReturn) == false)
        {
          if (Program.s_clsErr.bEthernet_err(iErr) == false)
          {
            vRaise_status_event("Reset Register 0x306");
            if ((iErr = Program.clsRW.iSet_IRly(0)) != 0)
            {
              vRaise_status_event("!!! ERROR (DISPLAY ER1.2) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }
          }

          if (Program.s_clsErr.bEthernet_err(iErr) == false)
          {
            // Sets the ADC mode register to 7 after the current relays are cleared.
            vRaise_status_event("Set ADC Mode: 0x" + ((ushort)7).ToString("X"));
            // Reset ADC mode to bipolar. This prevents confusing
            // and incorrect ADC output
            if ((iErr = Program.s_clsIO.iSetADC((RegisterSelect)0x8, 0x7, false)) != 0)
            {
              vRaise_status_event("!!! ERROR (setting ADC Mode) " + iErr.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }
          }
        }

        // The MTO_250 panel lamps are reset only when not demagnetizing and a top panel is
        // present. Their results are not checked.
        if (Program.s_eMTOType == eMTOType.MTO_250 && (Program.clsFnc.m_bDeMagnetize == false && Program.s_bMTO250HasTopPanel == true))
        {
          vRaise_status_event("MTO250: Reset demag lamp.");
          Program.s_clsIO.eSend_250_demaglamp(false);
          vRaise_status_event("MTO250: Reset test lamp.");
          Program.s_clsIO.eSend_250_testlamp(false);
        }
      }
      else
      {
        // With firmware, a single ResetRegs command replaces the register writes. The lamps are
        // turned off only if that command succeeds.
        if ((iErr = Program.s_clsIO.iSend_cmd("ResetRegs", 0)) == 0)
        {
          if (Program.s_eMTOType == eMTOType.MTO_250 && Program.s_bMTO250HasTopPanel == true)
          {
            iErr = Program.s_clsIO.eSend_250_all_lamps(false);
          }
        }
      }
      // Always waits 100 ms before returning, whatever the result.
      Thread.Sleep(100);
      if (iErrReturn != 0)
      {
        iErr = iErrReturn;
      }
      return iErr;
    }

    //***************************************************************************
    // Function:    iShutdown_power_supply()
    //
    // PURPOSE:     Shutdown power supply, sets pwr relays to zero.
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Error Code
    //***************************************************************************
    public eError iShutdown_power_supply()
    {
      eError iErr;
      // MTO_250 clears the power bits. Other types wait 110 ms and then turn the VICOR off.
      if (Program.s_eMTOType == eMTOType.MTO_250)
      {
        iErr = Program.clsRW.iSet_power_bits(0);
      }
      else
      {
        Thread.Sleep(110);
        iErr = Program.clsRW.iTurn_vicor_off();
      }
      return iErr;
    }

    //***************************************************************************
    // Function:    strResistance_fmt
    //
    // PURPOSE:     Format string for printing resistance to screen and report.
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Format string
    //***************************************************************************
    public static string strResistance_fmt(ushort uIControl, double dValue)
    {
      string strFmt;
      // For model value 1004, the decimals depend on the value. For example, 0.0005 gives N7, 0.5
      // gives N4 and 50 gives N2. The choice is logged. Other models pick by control level, and
      // unknown levels use N7.
      if ((int)Program.s_eMTOModel == 1004)
      {
        if (dValue < 0.001d)
        {
          strFmt = "N7";
        }
        else if (dValue < 1.0d)
        {
          strFmt = "N4";
        }
        else if (dValue < 10.0d)
        {
          strFmt = "N3";
        }
        else if (dValue < 100.0d)
        {
          strFmt = "N2";
        }
        else
        {
          strFmt = "N1";
        }
        clsLog.vLog("strResistance_fmt: strFmt = " + strFmt + ", value = " + dValue.ToString());
      }
      else
      {
        switch (uIControl)
        {
          case 1:
            strFmt = "N4";
            break;
          case 2:
            strFmt = "N5";
            break;
          case 4:
            strFmt = "N6";
            break;
          case 8:
          default:
            strFmt = "N7";
            break;
        }
      }
      return strFmt;
    }

    //***************************************************************************
    // Function:    fGet_max_current
    //
    // PURPOSE:     Get the maximum amount of current available for testing
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Maximum current
    //***************************************************************************
    public float fGet_max_current()
    {
      float fCurrent;

      // MTO_250 starts from the configured maximum. Demagnetizing uses clsRW.m_dDeMagILevel
      // instead, and the engineering interface uses a per-level table with level 8 capped at 50.
      if (Program.s_eMTOType == eMTOType.MTO_250)
      {
        fCurrent = Program.s_clsCfg.m_fMaxCurrent;
        if (Program.s_bEngineeringInterface == false && Program.clsFnc.m_bDeMagnetize == false)
        {
          fCurrent = Program.s_clsCfg.m_fMaxCurrent;
        }

        if (Program.clsFnc.m_bDeMagnetize == true)
        {
          fCurrent = (float)Program.clsRW.m_dDeMagILevel;
        }
        else if (Program.s_bEngineeringInterface == true)
        {
          switch (Program.s_clsIO.m_uIControl)
          {
            case 1:
              fCurrent = 0.1f;
              break;
            case 2:
              fCurrent = 1.0f;
              break;
            case 4:
              fCurrent = 10.0f;
              break;
            case 8:
              // For example, a configured maximum of 30 gives 30, and 60 gives 50.
              if (Program.s_clsCfg.m_fMaxCurrent < 50.0f)
              {
                fCurrent = Program.s_clsCfg.m_fMaxCurrent;
              }
              else
              {
                fCurrent = 50.0f;
              }
              break;
            default:
              fCurrent = 0.1f;
              break;
          }
        }
      }
      else // MTO 1000
      {
        // Other types return the configured maximum unless the engineering interface or
        // demagnetize is active. Those use a table from 0.01 to 10 A, with level 8 capped at 10.
        fCurrent = Program.s_clsCfg.m_fMaxCurrent;
        if (Program.s_bEngineeringInterface == false && Program.clsFnc.m_bDeMagnetize == false && Program.clsFnc.m_bDeMagnetize == false)
        {
          fCurrent = Program.s_clsCfg.m_fMaxCurrent;
        }

        if (Program.s_bEngineeringInterface == true || Program.clsFnc.m_bDeMagnetize == true)
        {
          switch (Program.s_clsIO.m_uIControl)
          {
            case 1:
              fCurrent = 0.01f;
              break;
            case 2:
              fCurrent = 0.1f;
              break;
            case 4:
              fCurrent = 1.0f;
              break;
            case 8:
              if (Program.s_clsCfg.m_fMaxCurrent < 10.0f)
              {
                fCurrent = Program.s_clsCfg.m_fMaxCurrent;
              }
              else
              {
                fCurrent = 10.0f;
              }
              break;
            default:
              fCurrent = 0.01f;
              break;
          }
        }
      }
      return fCurrent;
    }

    //***************************************************************************
    // Function:    fGet_max_allowed_current
    //
    // PURPOSE:     Get the maximum amount of current allowed for testing for
    //              CT and PT, do not allow testing above 5 amps.
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Maximum allowed current
    //***************************************************************************
    public float fGet_max_allowed_current(string strTestType)
    {
      float fCurrent;
      
      // The comparison is exact and case-sensitive. Any other string, including "ct", gives
      // float.MaxValue, meaning no limit.
      if (strTestType == "CT" || strTestType == "PT")
      {
        fCurrent = 5.0f;
      }
      else
      {
        fCurrent = float.MaxValue;
      }
      return fCurrent;
    }
    //***************************************************************************
    // Function:    fGet_full_scale_current
    //
    // PURPOSE:     Get the full scale value of the indicated current settings. 
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      full scale value.    
    //***************************************************************************
    public float fGet_full_scale_current()
    {
      float fFullScale;

      // Full-scale amps per control level. MTO_250 goes from 0.1 to 50 and other types from 0.01
      // to 10; unknown levels give the lowest range.
      if (Program.s_eMTOType == eMTOType.MTO_250)
      {
        switch (Program.s_clsIO.m_uIControl)
        {
          case 1:
            fFullScale = 0.1f;
            break;
          case 2:
            fFullScale = 1.0f;
            break;
          case 4:
            fFullScale = 10.0f;
            break;
          case 8:
            fFullScale = 50.0f;
            break;
          default:
            fFullScale = 0.1f;
            break;
        }
      }
      else
      {
        switch (Program.s_clsIO.m_uIControl)
        {
          case 1:
            fFullScale = 0.01f;
            break;
          case 2:
            fFullScale = 0.1f;
            break;
          case 4:
            fFullScale = 1.0f;
            break;
          case 8:
            fFullScale = 10.0f;
            break;
          default:
            fFullScale = 0.01f;
            break;
        }
      }
      return fFullScale;
    }

    //***************************************************************************
    // Function:    fGet_starting_current_level
    //
    // PURPOSE:     Lowest test current level for each setup.
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Lowest test current level.    
    //***************************************************************************
    public float fGet_starting_current_level()
    {
      // Unknown control levels return 0 on both types.
      float fLevel;
      if (Program.s_eMTOType == eMTOType.MTO_250)
      {
        switch (Program.s_clsIO.m_uIControl)
        {
          case 1:
            fLevel = 0.03f;
            break;
          case 2:
            fLevel = 0.1f;
            break;
          case 4:
            fLevel = 1.0f;
            break;
          case 8:
            fLevel = 5.0f;
            break;
          default:
            fLevel = 0.0f;
            break;
        }
      }
      else
      {
        switch (Program.s_clsIO.m_uIControl)
        {
          case 1:
            fLevel = 0.001f;
            break;
          case 2:
            fLevel = 0.01f;
            break;
          case 4:
            fLevel = 0.1f;
            break;
          case 8:
            fLevel = 1.0f;
            break;
          default:
            fLevel = 0.0f;
            break;
        }
      }
      return fLevel;
    }

    //***************************************************************************
    // Function:    fGet_starting_current
    //
    // PURPOSE:     This current levle is arrived at by Ir * 6/60.
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Allocated starting current level.    
    //***************************************************************************
    public float fGet_starting_current(float fIRef)
    {
      // For example, a reference of 5 A gives a starting current of 0.5 A.
      float fCurrent = fIRef * (1f/10f);
      return fCurrent;
    }

    //***************************************************************************
    // Function:    iChange_volt_gain
    //
    // PURPOSE:     Set the voltage gain, channel and calibration values for
    //              the resistance type.
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Error Code
    //***************************************************************************
    public eError iChange_volt_gain(eResistanceType ertType, bool bForceChange)
    {
      eError iErr = 0;
      m_bVoltGainChanged = false;
      // Writes the stored X or H gain only when it differs from the hardware gain or bForceChange
      // is set, then selects the channel and, unless demagnetizing, writes the matching
      // calibration. Every call waits 250 ms, even when nothing changed.
      if (ertType == eResistanceType.RT_RX)
      {
        vRaise_status_event("Set X Volt gain: 0x" + Program.clsTD.m_uVoltGainX.ToString("X"));
        if (Program.clsTD.m_uVoltGainX != Program.s_clsIO.m_uVoltGain || bForceChange == true)
        {
          m_bVoltGainChanged = true;
          // Gain values 64 and 0 are logged as 25V and every other value as 2.5V. The log text is
          // the only effect.
          if (Program.clsTD.m_uVoltGainX == 64 || Program.clsTD.m_uVoltGainX == 0)
          {
            vRaise_status_event("    gain = 25V");
          }
          else
          {
            vRaise_status_event("    gain = 2.5V");
          }
          if ((iErr = Program.clsRW.iSet_volt_ref_gain(Program.clsTD.m_uVoltGainX)) == 0)
          {
            // The X path selects channel 4 on MTO_250 and channel 1 on other types. The H path
            // always uses channel 1.
            if (Program.s_eMTOType == eMTOType.MTO_250)
            {
              vRaise_status_event("Set channel to 4");
              iErr = Program.clsRW.iSet_channel(4);
            }
            else
            {
              vRaise_status_event("Set channel to 1");
              iErr = Program.clsRW.iSet_channel(1);
            }
            // X calibration values are written without checking for zero.
            if (iErr == 0 && m_bDeMagnetize == false)
            {
              vRaise_status_event("Set calib values X (Zero, FS):");
              vRaise_status_event("  " + Program.clsTD.m_uZeroCalibX.ToString() + ", " + Program.clsTD.m_uFullScaleCalibX.ToString());
              iErr = Program.clsRW.iWrite_calibration(Program.clsTD.m_uZeroCalibX, Program.clsTD.m_uFullScaleCalibX);
            }
          }
        }
      }
      else
      {
        vRaise_status_event("Set H Volt gain: 0x" + Program.clsTD.m_uVoltGainH.ToString("X"));
        if (Program.clsTD.m_uVoltGainH != Program.s_clsIO.m_uVoltGain || bForceChange == true)
        {
          m_bVoltGainChanged = true;
          if (Program.clsTD.m_uVoltGainH == 64 || Program.clsTD.m_uVoltGainH == 0)
          {
            vRaise_status_event("    gain = 25V");
          }
          else
          {
            vRaise_status_event("    gain = 2.5V");
          }
          if ((iErr = Program.clsRW.iSet_volt_ref_gain(Program.clsTD.m_uVoltGainH)) == 0)
          {
            vRaise_status_event("Set channel to 1");
            if ((iErr = Program.clsRW.iSet_channel(1)) == 0 && m_bDeMagnetize == false)
            {
              // H calibration is written only when both the zero and the full-scale values are
              // nonzero. Otherwise it is only logged.
              if (Program.clsTD.m_uZeroCalibH != 0 && Program.clsTD.m_uFullScaleCalibH != 0)
              {
                vRaise_status_event("Set calib values H (Zero, FS):");
                vRaise_status_event("  " + Program.clsTD.m_uZeroCalibH.ToString() + ", " + Program.clsTD.m_uFullScaleCalibH.ToString());
                iErr = Program.clsRW.iWrite_calibration(Program.clsTD.m_uZeroCalibH, Program.clsTD.m_uFullScaleCalibH);
              }
              else
              {
                vRaise_status_event("Calib values not set: H (Zero, FS):");
                vRaise_status_event("  " + Program.clsTD.m_uZeroCalibH.ToString() + ", " + Program.clsTD.m_uFullScaleCalibH.ToString());
              }
            }
          }
        }
      }
      Thread.Sleep(250);
      if (iErr != 0)
      {
        vRaise_status_event(iErr.ToString());
      }
      return iErr;
    }

    //***************************************************************************
    // Function:    iDo_idle_loop_messaging
    //
    // PURPOSE:     Polls status register and positive voltage
    // 
    // ASSUMPTIONS: None
    // 
    // RETURN:      Error Code
    //***************************************************************************
    public eError iDo_idle_loop_messaging(ref ushort uErrCntSts, ref ushort uErrCntVolt)
    {
      // One idle-loop poll. uErrCntSts counts consecutive status failures and uErrCntVolt counts
      // voltage-read failures; both are kept across calls by the caller. Ordinary failures are
      // tolerated a few times, while ESD and interlock aborts are returned at once.
      eError iErr = 0;
      clsLog.vLog("Start Idle Loop messaging.");
      // The status check is skipped while a voltage-read failure is pending, meaning uErrCntVolt
      // is nonzero.
      if (uErrCntVolt == 0)
      {
        Program.s_clsIO.uiGet_status(clsHWIO.StatusValue.SV_ALL);
        if (Program.s_clsIO.StsRegESD == true)
        {
          clsLog.vLog("               s_clsIO get status Response: " + Program.s_clsIO.Response);
        }
        if ((int)Program.s_eMTOModel == 1005)
        {
          iErr = Program.clsRW.eGet_MWA_Interlock_status();
        }
        // An empty Error string, a clear ESD flag and no interlock error count as success and
        // reset the status counter.
        if (Program.s_clsIO.Error != "" || Program.s_clsIO.StsRegESD == true || iErr == eError.ERR_HW_ABORT_INTERLOCK)
        {
          if (Program.s_clsIO.StsRegESD == true)
          {
            iErr = eError.ERR_HW_RCVD_ABORT_ESD;
          }
          // ESD and interlock set the counter to 3, so it passes 3 on the following increment.
          // Their own error code is returned, not the Ethernet one.
          if (iErr == eError.ERR_HW_ABORT_INTERLOCK || iErr == eError.ERR_HW_RCVD_ABORT_ESD)
          {
            uErrCntSts = 3;
          }
          // An ordinary status failure returns NONE for counts 1 to 3. The fourth consecutive one
          // returns ERR_ETHERNET_CMD_FAIL.
          if (++uErrCntSts > 3 && iErr == eError.ERR_NONE)
          {
            iErr = eError.ERR_ETHERNET_CMD_FAIL;
          }
          clsLog.vLog("Idle Loop error, uErrCntSts: " + uErrCntSts.ToString() + ", iErr: " + iErr.ToString());
          clsLog.vLog("               s_clsIO.Error: " + Program.s_clsIO.Error);
          clsLog.vLog("               s_clsIO.Response: " + Program.s_clsIO.Response);
        }
        else
        {
          uErrCntSts = 0;
        }
      }
      else
      {
        clsLog.vLog("Idle Loop: Skipped status, uErrCntVolt = " + uErrCntVolt.ToString());
      }

      double dVoltPos;
      if (iErr == eError.ERR_NONE)
      {
        if (uErrCntSts == 0)
        {
          // The voltage is read only when no external program is running and the status counter is
          // 0.
          if (Program.s_sRPD.m_bExtPgmRunning == false)
          {
            if ((iErr = Program.clsRW.iRead_pos_volt_ch2_from_idle_loop(out dVoltPos)) == 0)
            {
              uErrCntVolt = 0;
              clsLog.vLog("Pos Volt: " + dVoltPos.ToString("N3"));
            }
            else
            {
              if ((int)Program.s_eMTOModel == 1005)
              {
                iErr = Program.clsRW.eGet_MWA_Interlock_status();
              }
              // ESD and interlock set the counter to 3, so the increment below makes it 4 and the
              // error is returned.
              if (iErr == eError.ERR_HW_ABORT_INTERLOCK || iErr == eError.ERR_HW_RCVD_ABORT_ESD)
              {
                uErrCntVolt = 3;
              }
              clsLog.vLog("Idle Loop error, uErrCntVolt: " + uErrCntVolt.ToString() + ", iErr: " + iErr.ToString());
              clsLog.vLog("               iErr: " + iErr.ToString());
              clsLog.vLog("               s_clsIO.Response: " + Program.s_clsIO.Response);
              // An ordinary read failure is suppressed for counts 1 to 3, and the fourth
              // consecutive one is returned. A successful read resets the counter to 0.
              if (++uErrCntVolt <= 3)
              {
                iErr = eError.ERR_NONE;
              }
            }
          }
        }
        else
        {
          clsLog.vLog("Idle Loop: Skipped pos volt, uErrCntSts = " + uErrCntSts.ToString());
        }
      }
      clsLog.vLog("End Idle Loop messaging, iErr = " + iErr.ToString());
      return iErr;
    }

    #region User Interface

    public eError iMTO_delay(uint uiSeconds)
    {
      eError iErr = eError.ERR_NONE;
      uint uLoopcnt;
      ushort uStatusReg = 0;

      // Polls twice per second, so 1 second means 2 reads of register 0x320 with 500 ms sleeps. A
      // value of 0 returns NONE without reading.
      uLoopcnt = uiSeconds * 2;
      while (uLoopcnt-- > 0 && Program.m_bCancelTest == false)
      {
        iErr = Program.s_clsIO.iRead(0x320, ref uStatusReg);

        // The ESD flag or bit 0x20 in the status value stops the delay with ESD abort, unless the
        // read itself returned the interlock abort, which is kept.
        if (Program.s_clsIO.StsRegESD == true || (uStatusReg & 0x20) != 0)
        {
          if (iErr == eError.ERR_HW_ABORT_INTERLOCK)
          {
            break;
          }
          iErr = eError.ERR_HW_RCVD_ABORT_ESD;
          break;
        }
        else if (iErr != 0)
        {
          break;
        }

        Thread.Sleep(500);

        Application.DoEvents();
      }
      return iErr;
    }

    public ushort uGet_current_ctrl_level(string strCurrentCtrl, out eLanguageID eLangID)
    {
      // Looks up the configuration first. A return of 0 means the text was not recognised, and it
      // is then parsed as a number.
      ushort uLevel = Program.s_clsCfg.uGet_current_ctrl_level(strCurrentCtrl, Program.s_eMTOType);
      double dCurrent;
      // Maps amps to the smallest range that holds them. For example, 0.5 gives level 4 on other
      // types and level 2 on MTO_250. Values above the top range, 50 or 10, give level 1.
      if (uLevel == 0)
      {
        dCurrent = clsMConvert.dConvert_to_double_US(strCurrentCtrl);
        if (Program.s_eMTOType == eMTOType.MTO_250)
        {
          if (dCurrent <= 0.1)
          {
            uLevel = 1;
          }
          else if (dCurrent <= 1.0)
          {
            uLevel = 2;
          }
          else if (dCurrent <= 10.0)
          {
            uLevel = 4;
          }
          else if (dCurrent <= 50.0)
          {
            uLevel = 8;
          }
          else
          {
            uLevel = 1;
          }
        }
        else
        {
          if (dCurrent <= 0.01)
          {
            uLevel = 1;
          }
          else if (dCurrent <= 0.1)
          {
            uLevel = 2;
          }
          else if (dCurrent <= 1.0)
          {
            uLevel = 4;
          }
          else if (dCurrent <= 10.0)
          {
            uLevel = 8;
          }
          else
          {
            uLevel = 1;
          }
        }
      }
      // The unit follows the level. Level 2 is amps on MTO_250 and milliamps elsewhere, and
      // unknown levels use milliamps.
      switch (uLevel)
      {
        case 1:
          eLangID = eLanguageID.MILLI_AMPS;
          break;
        case 2:
          if (Program.s_eMTOType == eMTOType.MTO_250)
          {
            eLangID = eLanguageID.A_AMP;
          }
          else
          {
            eLangID = eLanguageID.MILLI_AMPS;
          }
          break;
        case 4:
          eLangID = eLanguageID.A_AMP;
          break;
        case 8:
          eLangID = eLanguageID.A_AMP;
          break;
        default:
          eLangID = eLanguageID.MILLI_AMPS;
          break;
      }
      return uLevel;
    }

    public string strGet_title_current()
    {
      string strTitle, strUnit, strFmt;
      float fCurrent;
      // Below 1 A the maximum is shown in whole milliamps, for example 0.25 as "250" plus the mA
      // text. Otherwise it is shown in amps with one decimal.
      if (Program.s_clsCfg.m_fMaxCurrent < 1.0f)
      {
        strUnit = Program.s_clsLang.strGet_text(eLanguageID.MILLI_AMPS);
        strFmt = "N0";
        fCurrent = Program.s_clsCfg.m_fMaxCurrent * 1000.0f;
      }
      else
      {
        strUnit = Program.s_clsLang.strGet_text(eLanguageID.A_AMP);
        strFmt = "N1";
        fCurrent = Program.s_clsCfg.m_fMaxCurrent;
      }
      strTitle = fCurrent.ToString(strFmt) + " " + strUnit;
      return strTitle;
    }

    public string strGet_current_level(string strCurrent)
    {
      string strLevel;
      // Uses the absolute value and returns the upper bound of the range. For example, -2.0 gives
      // "10.0" on both types, and 0.05 gives "0.1" on MTO_250 and elsewhere.
      float fCurrent = Math.Abs(clsMConvert.fConvert_to_single(strCurrent));
      if (Program.s_eMTOType == eMTOType.MTO_250)
      {
        if (fCurrent > 10.0f)
        {
          strLevel = "50.0";
        }
        else if (fCurrent > 1.0f)
        {
          strLevel = "10.0";
        }
        else if (fCurrent > 0.1f)
        {
          strLevel = "1.0";
        }
        else
        {
          strLevel = "0.1";
        }
      }
      else
      {
        if (fCurrent > 1.0f)
        {
          strLevel = "10.0";
        }
        else if (fCurrent > 0.1f)
        {
          strLevel = "1.0";
        }
        else if (fCurrent > 0.01f)
        {
          strLevel = "0.1";
        }
        else
        {
          strLevel = "0.01";
        }
      }
      return strLevel;
    }

    public bool bValidate_test_current(eMTOType eType, ref float fI)
    {
      bool bChanged = false;
      // Only exact range values pass: 1, 5, 10, 25 and 50 on MTO_250, and 0.01, 0.1, 1, 5, 7.5 and
      // 10 elsewhere. Any other value becomes 10 and returns true, for example 3.0.
      if (eType == eMTOType.MTO_250)
      {
        if (fI < 1.0f || fI > 50.0f)
        {
          fI = 10.0f;
          bChanged = true;
        }
        else if ((fI > 1.0f && fI < 5.0f) || (fI > 5.0f && fI < 10.0f) ||
          (fI > 10.0f && fI < 25.0f) || (fI > 25.0f && fI < 50.0f))
        {
          bChanged = true;
          fI = 10.0f;
        }
      }
      else
      {
        if (fI < 0.01f || fI > 10.0f)
        {
          fI = 10.0f;
          bChanged = true;
        }
        else if ((fI > 0.01f && fI < 0.1f) || (fI > 0.1f && fI < 1.0f) ||
          (fI > 1.0f && fI < 5.0f) || (fI > 5.0f && fI < 7.5f) || (fI > 7.5f && fI < 10.0f))
        {
          fI = 10.0f;
          bChanged = true;
        }
      }
      return bChanged;
    }

    public bool bValidate_BB4M_sensitivity(ref uint uiSensitivity, ref string strSensitivity)
    {
      bool bChanged = false;
      // Allowed values are 0, 5, 20, 50, 80 and 100. Values in between snap down to the next lower
      // allowed value, values above 100 become 100, and 1 to 4 become 0. For example, 30 gives 20.
      if (uiSensitivity > 100)
      {
        bChanged = true;
        uiSensitivity = 100;
      }
      else if (uiSensitivity >= 1 && uiSensitivity < 5)
      {
        bChanged = true;
        uiSensitivity = 0;
      }
      else if (uiSensitivity > 5 && uiSensitivity < 20)
      {
        bChanged = true;
        uiSensitivity = 5;
      }
      else if (uiSensitivity > 20 && uiSensitivity < 50)
      {
        bChanged = true;
        uiSensitivity = 20;
      }
      else if (uiSensitivity > 50 && uiSensitivity < 80)
      {
        bChanged = true;
        uiSensitivity = 50;
      }
      else if (uiSensitivity > 80 && uiSensitivity < 100)
      {
        bChanged = true;
        uiSensitivity = 80;
      }
      // A value of 0 is shown as "Off"; any other value is shown with the milliseconds text.
      if (uiSensitivity == 0)
      {
        strSensitivity = "Off";
      }
      else
      {
        strSensitivity = uiSensitivity.ToString() + " " + Program.s_clsLang.strGet_text(eLanguageID.MSEC);
      }
      return bChanged;
    }

    public string strFmt_current(string strCurrent)
    {
      string strFmt;
      float fCurrent = clsMConvert.fConvert_to_single_US(strCurrent);
      // Below 1 A the value is shown in whole milliamps, for example "0.05" as "50" plus the mA
      // text. Otherwise it is shown in amps with one decimal.
      if (fCurrent < 1.0f)
      {
        fCurrent *= 1000.0f;
        strFmt = fCurrent.ToString("N0") + " " + Program.s_clsLang.strGet_text(eLanguageID.MILLI_AMPS);
      }
      else
      {
        strFmt = fCurrent.ToString("N1") + " " + Program.s_clsLang.strGet_text(eLanguageID.A_AMP);
      }
      return strFmt;
    }
    #endregion User interface
  }
}
