/*
 * Drives the instrument hardware through the shared IO object Program.s_clsIO. It reads ADC
 * samples and scales them to volts or current, sets relays, power bits, voltage and current
 * references, and runs the closed-loop ramps that bring current up to a target and then lower the
 * voltage. Many hardware methods first call iGet_ESD_state or iGet_ESD, which refresh
 * Program.m_bESD from the status word, and the long loops check ESD and Program.m_bCancelTest on
 * each pass so that a stop or a cancel ends them. Progress and readings go out through events, and
 * m_bInhibitStatusEvents silences only the text status event. iSet_current and iSet_current_250
 * call iWait_I, iRamp_I, iWait_for_volt_stable and iLower_voltage in that order, and iSet_current
 * also calls iLower_current; the channel, mux and gain stored in Program.s_clsIO decide how later
 * reads are scaled.
 */
using System;
using System.Windows.Forms;
using DorroNix;

namespace PelroTo
{
    /// <summary>
    /// Several methods reach back into Program.clsRW (bIs_20K_resistor, m_dDeMagILevel, m_fIRef,
    /// iRead_volt, iSet_channel), so field state here is shared with that object only when it is
    /// this same instance.
    /// </summary>
    class clsMTOReadWrite
    {
        #region Delegates
        /// <summary>
        /// Each public event wraps a private delegate field through explicit add and remove
        /// accessors; subscribers are combined with += and the raise helpers invoke the field only
        /// when it isn't null.
        /// </summary>
        public event MTORWStsHandler OnMTORWSts
        {
            add { OnMTORWStsEvent += value; }
            remove { OnMTORWStsEvent -= value; }
        }
        /// <summary>
        /// Status handlers receive this instance as the sender and a free-text progress line, the
        /// form most logging in this class takes.
        /// </summary>
        public delegate void MTORWStsHandler(object Hardware, MTORWStsEventArgs MTORWSts);
        /// <summary>
        /// Raised with the IO object's Inp word after status reads, lamp changes and waits;
        /// iGet_status withholds it while m_bRampingUpI is set.
        /// </summary>
        public event MTORWStsRegHandler OnMTORWStsReg
        {
            add { OnMTORWStsRegEvent += value; }
            remove { OnMTORWStsRegEvent -= value; }
        }
        /// <summary>
        /// Handlers get the 16-bit value as passed by the caller, not one read fresh for the event.
        /// </summary>
        public delegate void MTORWStsRegHandler(object Hardware, MTORWStsRegsEventArgs MTORWStsReg);
        /// <summary>
        /// Carries typed measurements; in this class it is raised for current readings (MRD_I),
        /// with the value both formatted to seven decimals and as a double.
        /// </summary>
        public event MTODataHandler OnMTOData
        {
            add { OnMTODataEvent += value; }
            remove { OnMTODataEvent -= value; }
        }
        /// <summary>
        /// Type tag, display string and raw double arrive together, so a handler can use either
        /// form.
        /// </summary>
        public delegate void MTODataHandler(object Hardware, MTODataEventArgs MTOData);
        public event MTORWExtTestStsHandler OnMTORWExtTestSts
        {
            add { OnMTORWExtTestStsEvent += value; }
            remove { OnMTORWExtTestStsEvent -= value; }
        }
        public delegate void MTORWExtTestStsHandler(object Hardware, MTORWExtTestStsEventArgs MTORWExtTestSts);
        /// <summary>
        /// Raised by vRequest_250_status to tell the form whether a remote is present and whether
        /// the test button should be enabled and focused.
        /// </summary>
        public event MTORWSetFrmFldHandler OnMTORWSetFrmFld
        {
            add { OnMTORWSetFrmFldEvent += value; }
            remove { OnMTORWSetFrmFldEvent -= value; }
        }
        /// <summary>
        /// A form field identifier plus an enable flag; the handler decides what enabling means for
        /// that field.
        /// </summary>
        public delegate void MTORWSetFrmFldHandler(object Hardware, MTORWSetFrmFldEventArgs MTORWSetFrmFld);
        #endregion //Delegates

        #region Constants

        /// <summary>
        /// The five-sample iRead_volt prints exactly indexes 0 to 4 and divides the middle three by
        /// 3, so it depends on this value being 5.
        /// </summary>
        public const UInt16 c_uNumADCSamples = 5;
        /// <summary>
        /// Sentinel that uiGet_voltage_relays returns for relay index ushort.MaxValue in place of a
        /// packed relay word.
        /// </summary>
        public const UInt32 c_uInvalidWaitTime = 0xffffffff;
        /// <summary>
        /// In the no-ramp path of iSet_current_250, a demagnetize level above this value but under
        /// 0.3 steps counts up from the 0.001 setting; at or below it, stepping starts near
        /// m_u250ZeroCnts100mA.
        /// </summary>
        public const float c_fStartCurrentFract = 0.1f;
        /// <summary>
        /// Twenty percent floor: a measured current below dMaxI times this gives
        /// ERR_RESISTANCE_TOO_HI (5 A maximum gives a 1.0 A floor). Non-MTO_250 voltage lowering
        /// also uses it as a 0.2 V step, and iRamp_down_volt scales it into its step.
        /// </summary>
        public const double c_dMinIPct = 0.2;
        /// <summary>
        /// IDAC setting taken as full scale: fI / 2.5 is the fraction of the maximum current
        /// requested, so fI = 1.25 with a 10 A maximum gives dMaxI = 5 A in iSet_current.
        /// </summary>
        public const float c_fIDACFullScale = 2.5f;
        /// <summary>
        /// Floor applied by iSet_current_start: a computed start reference of 0.2 is raised to 0.25
        /// before it is converted and sent.
        /// </summary>
        public const float c_fMinIDAC = 0.25f;
        /// <summary>
        /// Replaced with a new array of the requested length on every call to the averaging
        /// iRead_volt, so it holds the last batch of scaled readings; entries not reached after an
        /// early break stay 0.
        /// </summary>
        public double[] m_dVolt = new double[5];
        public double[] m_dI = new double[5];
        /// <summary>
        /// Number of leading current reads in iWait_for_Status_read that are added into m_dSum;
        /// later reads in the same wait are not summed.
        /// </summary>
        public UInt16 m_uNumPntsToSum = 10;
        #endregion //Constants

        #region Member Data

        /// <summary>
        /// Backing delegates for the public events; null means no subscriber, and each raise helper
        /// checks for that before invoking.
        /// </summary>
        private MTORWStsHandler OnMTORWStsEvent;
        private MTORWStsRegHandler OnMTORWStsRegEvent;
        private MTODataHandler OnMTODataEvent;
        private MTORWExtTestStsHandler OnMTORWExtTestStsEvent;
        private MTORWSetFrmFldHandler OnMTORWSetFrmFldEvent;
        /// <summary>
        /// Response captured by iFull_scale_calib; the calibration succeeds only when it falls
        /// between 5,000,000 and 6,000,000 inclusive.
        /// </summary>
        public UInt32 m_uCalFull;
        /// <summary>
        /// Response captured by iZero_calib, stored without any range check.
        /// </summary>
        public UInt32 m_uCalZero;
        /// <summary>
        /// Last count written to the SetVicor register, whether converted from volts by
        /// iSet_voltage and the ramps or passed raw through iSet_vox_current.
        /// </summary>
        public UInt16 m_uVoltageSetting;
        /// <summary>
        /// Volts last requested through iSet_voltage, or the last step reached by
        /// iSet_vicor_volt_ramp.
        /// </summary>
        public float m_fVicor;
        /// <summary>
        /// Last value accepted by iSet_IDAC; it is updated only when the send succeeds, and
        /// iRamp_down_volt starts its current ramp-down from it.
        /// </summary>
        public float m_fIRef;
        /// <summary>
        /// Running sum filled by iWait_for_Status_read from its first m_uNumPntsToSum current
        /// reads; reset to 0 at the start of each call.
        /// </summary>
        public double m_dSum;
        /// <summary>
        /// While true, uiFmt_relay_bits adds the lamp bit to every relay word it formats, so relay
        /// changes keep the lamp lit.
        /// </summary>
        private bool m_bTestLampOn = false;
        /// <summary>
        /// Latched true by iRead_pos_volt_ch2_from_idle_loop if the remote switch reads as pressed
        /// at any of its sampling points; cleared at the start of each such call.
        /// </summary>
        public bool m_bRemSwitchPressed = false;
        /// <summary>
        /// Demagnetize current level: the target in iWait_for_Status_read during demagnetize and
        /// the level compared against when no status bit is given; the ramps use its absolute
        /// value.
        /// </summary>
        public double m_dDeMagILevel;
        public float m_fDeMagStartIRef;
        /// <summary>
        /// Raw ADC count from the latest successful read in several read paths; for the five-sample
        /// read it is the trimmed mean, not a single sample.
        /// </summary>
        public UInt32 m_uiRawADC;
        public bool m_bCheckISense = false;
        /// <summary>
        /// Arms the discharge-sense watch in iGet_ESD_state and iGet_ESD; set through
        /// vEnable_DischargeSense_checks.
        /// </summary>
        public bool m_bCheckDischargeSense = false;
        /// <summary>
        /// True until the discharge sense bit is first seen clear after arming; it then drops to
        /// false, so the reset time is stamped only once per arming.
        /// </summary>
        public bool m_bDischargeSenseSts = true;
        /// <summary>
        /// Time at which the discharge sense bit was seen clear, or the arming time if it hasn't
        /// been seen clear yet.
        /// </summary>
        public DateTime m_dtDischargeSenseResetTime = DateTime.Now;
        /// <summary>
        /// Suppresses only the free-text status event; register, data and form-field events still
        /// fire.
        /// </summary>
        public bool m_bInhibitStatusEvents = false;
        /// <summary>
        /// Cleared at the start of each set-current call and set true by iLower_voltage when it
        /// actually lowers the supply.
        /// </summary>
        public bool m_bVicorAdjusted = false;
        /// <summary>
        /// Start reference chosen by iSet_current_start or iSet_current_start_250; iSet_current
        /// scales its first target by it, and iTurn_vicor_off resets it to 0.
        /// </summary>
        private float m_fStartIRef = 0f;
        /// <summary>
        /// When true, vShow_current negates values before publishing them; the readings used for
        /// decisions are not changed.
        /// </summary>
        public bool m_bUseNegCurrent = false;
        /// <summary>
        /// Raw current read at the very end of iSet_current and iSet_current_250, before conversion
        /// to amps for display.
        /// </summary>
        public double m_dISet = 0;
        public bool m_bRampIinFW = false;
        /// <summary>
        /// Refreshed from the 250 status reply in vRequest_250_status; iSchedule_remote_test_lamp
        /// does nothing while it is false.
        /// </summary>
        public bool m_bHaveRemTestLamp = false;
        /// <summary>
        /// Seeds the count variables of the formula ramp in iRamp_I.
        /// </summary>
        UInt16 m_uIStartCounts = 0;
        /// <summary>
        /// Start current from iSet_current_start_250, kept whether or not it was written;
        /// iSet_current_250 bases its first wait and its ramp start on it.
        /// </summary>
        double m_dIStart = 0;
        /// <summary>
        /// Power-supply counts computed for the start current in iSet_current_start_250.
        /// </summary>
        UInt16 m_uVOXStartICnts = 0;
        /// <summary>
        /// Raw DAC counts for the start current; the numerator of the correction factor, replaced
        /// during the MTO_250 formula ramp with the raw counts for each new target.
        /// </summary>
        UInt16 m_uVOXStartICntsRaw = 0;
        /// <summary>
        /// Counts last sent by the MTO_250 formula ramp; a zero from the conversion ends the ramp,
        /// and iLower_voltage steps down from this value.
        /// </summary>
        public UInt16 m_uVOXCntsFinal = 0;
        /// <summary>
        /// Set for the whole of iRamp_I, so iGet_status stops raising status-register events during
        /// the ramp.
        /// </summary>
        bool m_bRampingUpI = false;
        /// <summary>
        /// Debounce state for the 250 remote switch: the flag and start time of the window in which
        /// further presses are ignored.
        /// </summary>
        bool m_bRemoteSwitchTimeStarted = false;
        DateTime m_dtRemoteSwitchTime;
        /// <summary>
        /// Counts associated with 100 mA on the 250; iSet_current_250 primes 5000 counts below it
        /// and then steps upward from just under it.
        /// </summary>
        private UInt16 m_u250ZeroCnts100mA = 24000;

        public UInt32 m_uiZeroCurrentOffsetCnts = 0;

        public clsMeasResistance m_clsMeasRes;

        #endregion //Member Data

        #region Properties

        /// <summary>
        /// Reads and writes the lamp flag only; setting it sends nothing, but it changes what
        /// uiFmt_relay_bits adds to the next relay word.
        /// </summary>
        public bool TestLampOn
        {
            get { return m_bTestLampOn; }
            set { m_bTestLampOn = value; }
        }
        #endregion //Properties

        #region Methods

        /// <summary>
        /// Status text is dropped when nobody subscribes or m_bInhibitStatusEvents is set; the
        /// caller builds the message string either way.
        /// </summary>
        private void vRaise_status_event(string strSts)
        {
            if (OnMTORWStsEvent != null && !m_bInhibitStatusEvents)
            {
                MTORWStsEventArgs MTORWStsEvent = new MTORWStsEventArgs(strSts);
                OnMTORWStsEvent(this, MTORWStsEvent);
            }
        }

        /// <summary>
        /// Passes the given register value to subscribers; callers here hand in Program.s_clsIO.Inp
        /// rather than a value they just read.
        /// </summary>
        private void vRaise_sts_reg_event(UInt16 uStsReg)
        {
            if (OnMTORWStsRegEvent != null)
            {
                MTORWStsRegsEventArgs MTORWStsRegEvent = new MTORWStsRegsEventArgs(uStsReg);
                OnMTORWStsRegEvent(this, MTORWStsRegEvent);
            }
        }

        /// <summary>
        /// Wraps the type tag, text and number into one event args object; does nothing without a
        /// subscriber.
        /// </summary>
        private void vRaise_data_event(eMTODataType eDataType, String strData, double dData)
        {
            if (OnMTODataEvent != null)
            {
                MTODataEventArgs MTODataEvent = new MTODataEventArgs(eDataType, strData, dData);
                OnMTODataEvent(this, MTODataEvent);
            }
        }

        private void vRaise_ExtTest_event(eStatusMsgs eStsMsg)
        {
            if (OnMTORWExtTestStsEvent != null)
            {
                MTORWExtTestStsEventArgs MTORWExtTestStsEvent = new MTORWExtTestStsEventArgs(eStsMsg);
                OnMTORWExtTestStsEvent(this, MTORWExtTestStsEvent);
            }
        }

        /// <summary>
        /// Used for form updates driven by the 250 status poll; does nothing without a subscriber.
        /// </summary>
        private void vRaise_set_field_event(eSetFormField eSetFrmFld, bool bEnable)
        {
            if (OnMTORWSetFrmFldEvent != null)
            {
                MTORWSetFrmFldEventArgs MTORWSetFrmFldEvent = new MTORWSetFrmFldEventArgs(eSetFrmFld, bEnable);
                OnMTORWSetFrmFldEvent(this, MTORWSetFrmFldEvent);
            }
        }

        /// <summary>
        /// Optionally writes uRegValue to uReg (a uReg of 0 skips the write), waits uDelay ms, then
        /// takes a five-reading averaged voltage. The delay runs even after a failed write, but the
        /// read is then skipped and the write error returned.
        /// </summary>
        public eError iRead_pos_volt(UInt16 uReg, UInt16 uRegValue, ref double dAvg,
            ref double dStd, UInt16 uDelay)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                if (uReg != 0)
                {
                    iError = Program.s_clsIO.iSend(uReg, uRegValue, true);
                }

                if (uDelay > 0)
                {
                    System.Threading.Thread.Sleep(uDelay);
                }

                if (iError == eError.ERR_NONE)
                {
                    // dAvg and dStd are ref parameters passed on as out, so they are overwritten
                    // even when the read stops early.
                    iError = iRead_volt(out dAvg, out dStd, c_uNumADCSamples);
                }
            }

            return iError;
        }

        /// <summary>
        /// Takes five ADC samples 10 ms apart, sorts them, drops the lowest and highest, and
        /// averages the middle three, which discards one outlier at either end. Example: 99, 100,
        /// 101, 102, 250 gives (100 + 101 + 102) / 3 = 101; integer division truncates. The scaling
        /// is chosen from Program.s_clsIO.m_uChannel, which the caller must already have set with
        /// iSet_channel.
        /// </summary>
        public eError iRead_volt(out double dV)
        {
            eError iError;
            UInt32 uADCData = 0;
            UInt32[] uADCTmp = new UInt32[c_uNumADCSamples];
            UInt16 i = 0;

            dV = 0;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                // A failed read stops sampling; dV stays 0 and the read error is returned.
                for (i = 0; i < uADCTmp.Length; i++)
                {
                    if ((iError = iReadADC_data(out uADCData)) != eError.ERR_NONE)
                    {
                        break;
                    }

                    uADCTmp[i] = uADCData;
                    // Ten milliseconds between samples spreads the five readings over about 50 ms.
                    System.Threading.Thread.Sleep(10);
                }

                if (iError == eError.ERR_NONE)
                {
                    // Sorting puts the extremes at both ends, so the loop below can skip index 0
                    // and the last index.
                    Array.Sort(uADCTmp);
                    vRaise_status_event("iRead_volt: " + uADCTmp[0].ToString() + ", " +
                        uADCTmp[1].ToString() + ", " + uADCTmp[2].ToString() + ", " +
                        uADCTmp[3].ToString() + ", " + uADCTmp[4].ToString());

                    uADCData = 0;

                    // Indexes 1 to 3 of the sorted five; the status line above and the divide by 3
                    // below both assume exactly five samples.
                    for (i = 1; i < uADCTmp.Length - 1; i++)
                    {
                        uADCData += uADCTmp[i];
                    }

                    uADCData /= 3;
                    m_uiRawADC = uADCData;

                    // Unipolar, bipolar and drain channels each have their own clsMMath scaling;
                    // any other channel returns the trimmed count unscaled.
                    if (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Unipolar)
                    {
                        if (Program.s_eMTOType == eMTOType.MTO_250)
                        {
                            // On MTO_250 units this overwrites the shared m_uVoltGain with the H
                            // gain before scaling, and the change persists for later reads.
                            Program.s_clsIO.m_uVoltGain = Program.clsTD.m_uVoltGainH;
                        }

                        dV = clsMMath.dScaleData_1(uADCData, Program.s_clsIO.m_uVoltGain);
                        vRaise_status_event("iRead_volt: uADCData = " + uADCData.ToString() +
                            ", Gain = 0x" + Program.s_clsIO.m_uVoltGain.ToString("X") +
                            ", Calib factor = " + clsMMath.s_fCalibFactor.ToString("N5"));
                    }
                    else if (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Bipolar)
                    {
                        dV = clsMMath.dScaleData_2(uADCData);
                    }
                    else if (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Drain)
                    {
                        if (Program.s_eMTOType == eMTOType.MTO_250)
                        {
                            // Drain on MTO_250 switches the shared gain to the X value and scales
                            // like unipolar; other types use dScaleData_4 without a gain.
                            Program.s_clsIO.m_uVoltGain = Program.clsTD.m_uVoltGainX;
                            dV = clsMMath.dScaleData_1(uADCData, Program.s_clsIO.m_uVoltGain);
                            vRaise_status_event("iRead_volt: uADCData = " + uADCData.ToString() +
                                ", Gain = 0x" + Program.s_clsIO.m_uVoltGain.ToString("X") +
                                ", Calib factor = " + clsMMath.s_fCalibFactor.ToString("N5"));
                        }
                        else
                        {
                            dV = clsMMath.dScaleData_4(uADCData);
                        }
                    }
                    else
                    {
                        dV = uADCData;
                    }
                }
            }

            return iError;
        }

        /// <summary>
        /// Single read from a given ADC channel, with no averaging. The channel goes only to the
        /// read; the scaling is still picked from the stored m_uChannel, and unlike the five-sample
        /// read it uses m_uVoltGain as it stands instead of loading the MTO_250 H or X gain.
        /// </summary>
        public eError iRead_volt(out double dV, UInt16 uChannel)
        {
            eError iError;
            UInt32 uADCData = 0;

            dV = 0;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                // iReadADC_data already retries up to three times, with ADC recovery between
                // attempts, before an error gets here.
                if ((iError = iReadADC_data(out uADCData, uChannel)) == eError.ERR_NONE)
                {
                    m_uiRawADC = uADCData;

                    if (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Unipolar)
                    {
                        dV = clsMMath.dScaleData_1(uADCData, Program.s_clsIO.m_uVoltGain);
                    }
                    else if (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Bipolar)
                    {
                        dV = clsMMath.dScaleData_2(uADCData);
                    }
                    else if (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Drain)
                    {
                        if (Program.s_eMTOType == eMTOType.MTO_250)
                        {
                            dV = clsMMath.dScaleData_1(uADCData, Program.s_clsIO.m_uVoltGain);
                        }
                        else
                        {
                            dV = clsMMath.dScaleData_4(uADCData);
                        }
                    }
                    else
                    {
                        dV = uADCData;
                    }
                }
            }

            return iError;
        }

        /// <summary>
        /// Takes uNumReadings scaled readings 125 ms apart and returns their mean and standard
        /// deviation from clsMMath. Each pass pumps UI messages and checks ESD and cancel first. An
        /// early break leaves the remaining array entries at 0, and they still go into the average
        /// and the deviation.
        /// </summary>
        public eError iRead_volt(out double dV, out double dStdDev, UInt16 uNumReadings)
        {
            eError iError = eError.ERR_NONE;
            UInt32 uADCData = 0;

            // A fresh array on each call; a caller holding a reference to an older m_dVolt won't
            // see new readings.
            m_dVolt = new double[uNumReadings];

            for (int i = 0; i < uNumReadings; i++)
            {
                // Processing UI messages here is what lets a cancel click set
                // Program.m_bCancelTest during the measurement.
                Application.DoEvents();
                // iGet_ESD reads the status register on each pass, so a stop asserted
                // mid-measurement ends the loop with its error.
                if ((iError = iGet_ESD()) != eError.ERR_NONE || Program.m_bCancelTest) break;
                // No pause before the first reading; later readings are 125 ms apart, so five
                // readings span about half a second.
                if (i > 0) System.Threading.Thread.Sleep(125);
                if ((iError = iReadADC_data(out uADCData)) != eError.ERR_NONE) break;
                if (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Unipolar)
                {
                    m_dVolt[i] = clsMMath.dScaleData_1(uADCData, Program.s_clsIO.m_uVoltGain);
                }
                else if (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Bipolar)
                {
                    m_dVolt[i] = clsMMath.dScaleData_2(uADCData);
                }
                else if (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Drain)
                {
                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        m_dVolt[i] = clsMMath.dScaleData_1(uADCData, Program.s_clsIO.m_uVoltGain);
                    }
                    else
                    {
                        m_dVolt[i] = clsMMath.dScaleData_4(uADCData);
                    }
                }
                else
                {
                    m_dVolt[i] = uADCData;
                }

                vRaise_status_event(m_dVolt[i].ToString("N7"));
            }

            dV = clsMMath.dAverage(m_dVolt);
            dStdDev = clsMMath.dStdDev(m_dVolt, dV);

            return iError;
        }

        /// <summary>
        /// Reads continuously, 125 ms apart, keeping a running average over the last uNumReadings
        /// values, and stops once that window's standard deviation is at or below a target chosen
        /// from channel and gain, or once uTimeout ms pass. A timeout still returns ERR_NONE with
        /// dV set to the running average, after a 'Too much ripple' status line; only ESD, cancel
        /// and read failures return an error.
        /// </summary>
        public eError iRead_volt(out double dV, out double dStdDev, UInt16 uNumReadings,
            double dPctStdDev, UInt32 uTimeout)
        {
            eError iError = eError.ERR_NONE;
            UInt32 uADCData = 0;
            dStdDev = 0;
            UInt32 uElapsedTime;
            // The window length caps the points kept in the running average; older readings drop
            // out as new ones arrive.
            clsRunningAverage clsRAvg = new clsRunningAverage();
            clsRAvg.uMaxPtsToAvg = uNumReadings;
            DateTime dtStart = DateTime.Now;
            DateTime dtEnd;

            while (true)
            {
                Application.DoEvents();
                if ((iError = iGet_ESD()) != eError.ERR_NONE || Program.m_bCancelTest) break;
                if ((iError = iReadADC_data(out uADCData)) != eError.ERR_NONE) break;
                m_uiRawADC = uADCData;

                // Gate for taking a reading into the average: on the unipolar channel a zero count
                // is skipped. Readings on channels not listed here, such as drain on types other
                // than MTO_250, never enter the average, so such calls run until the timeout.
                if ((Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Unipolar && uADCData > 0) ||
                    (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Bipolar && uADCData >= 0) ||
                    (Program.s_eMTOType == eMTOType.MTO_250 && Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Drain
                    && uADCData >= 0))
                {
                    double dReading;

                    if (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Unipolar)
                    {
                        dReading = clsMMath.dScaleData_1(uADCData, Program.s_clsIO.m_uVoltGain);
                    }
                    else if (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Bipolar)
                    {
                        dReading = clsMMath.dScaleData_2(uADCData);
                    }
                    else if (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Drain)
                    {
                        if (Program.s_eMTOType == eMTOType.MTO_250)
                        {
                            dReading = clsMMath.dScaleData_1(uADCData, Program.s_clsIO.m_uVoltGain);
                        }
                        else
                        {
                            dReading = clsMMath.dScaleData_4(uADCData);
                        }
                    }
                    else
                    {
                        dReading = uADCData;
                    }

                    // Adds the reading to the window; the deviation below is taken over the window
                    // contents about the window's average.
                    clsRAvg.dRunningAvg(dReading);
                    dStdDev = clsMMath.dStdDev(clsRAvg.dValues, clsRAvg.dAvg, uNumReadings);
                    vRaise_status_event(dReading.ToString ("N7") + ", counts: " + uADCData.ToString());

                    // Targets are judged only once the window is full, so at least uNumReadings
                    // accepted readings, about uNumReadings × 125 ms, come before an early stop.
                    if (clsRAvg.uNumValues == uNumReadings)
                    {
                        double dStdDevTgt;

                        // Bipolar accepts a deviation of 0.5, the AuxHV and Gain40 gains 0.25, and
                        // every other gain 0.025.
                        if (Program.s_clsIO.m_uChannel == (UInt16)ADCChannel.Bipolar)
                        {
                            dStdDevTgt = 0.5;
                        }
                        else
                        {
                            if (Program.s_clsIO.m_uVoltGain == (ushort)VoltRefGain.AuxHV ||
                                Program.s_clsIO.m_uVoltGain == (ushort)VoltRefGain.Gain40)
                            {
                                dStdDevTgt = 0.25;
                            }
                            else
                            {
                                dStdDevTgt = 0.025;
                            }
                        }

                        vRaise_status_event("    Value = " + dReading.ToString("N7"));
                        vRaise_status_event("    Avg = " + clsRAvg.dAvg.ToString("N7"));
                        vRaise_status_event("    Std dev = " + dStdDev.ToString("N7"));
                        vRaise_status_event("      Target std dev = " + dStdDevTgt.ToString("N7"));
                        
                        if (dStdDev <= dStdDevTgt) 
                        {
                            break;
                        }
                    }
                }

                dtEnd = DateTime.Now;
                // Elapsed milliseconds since the call began, truncated to whole milliseconds.
                uElapsedTime = (UInt32)((dtEnd.Ticks - dtStart.Ticks) / TimeSpan.TicksPerMillisecond);

                // With uTimeout 0 the loop ends on the first pass in which at least 1 ms has
                // elapsed, usually after one or two readings; iRead_pos_volt_ch2 passes 0 during
                // demagnetize when not charging.
                if (uElapsedTime > uTimeout)
                {
                    vRaise_status_event("        Too much ripple: channel: " +
                        Program.s_clsIO.m_uChannel.ToString() + ", elapsed time = " +
                        uElapsedTime.ToString());
                    break;
                }

                System.Threading.Thread.Sleep(125);
            }

            dV = clsRAvg.dAvg;
            return iError;
        }

        /// <summary>
        /// Reads one current sample and scales it with dScaleData_3 for the range in m_uIControl. A
        /// count of 0x1000000 or more is treated as saturated: the zero calibration register is
        /// written, the ADC is returned to normal mode, the ISense channel is reselected, and the
        /// read is tried again, up to three attempts. Callers such as iWait_I convert the result
        /// with dScale_mAmp_to_Amp.
        /// </summary>
        public eError iRead_current(out double dI)
        {
            eError iError = eError.ERR_NONE;

            UInt32 uADCData = 0;
            UInt16 uNumAttemps = 0;

            dI = 0;

            // In ForceDataRec simulation no hardware is touched: dI stays 0 and ERR_NONE is
            // returned.
            if (clsLibMain.s_clsSim.m_iSimulate != (Int32)eSimulate.ForceDataRec)
            {
                // Only saturation loops back; a good reading or a read error leaves the loop on
                // its first pass.
                while (uNumAttemps < 3)
                {
                    if ((iError = iReadADC_data(out uADCData)) != eError.ERR_NONE)
                    {
                        break;
                    }

                    if (uADCData >= 0x1000000)
                    {
                        vRaise_status_event("iRead_current: Current is saturated");

                        // Try to recover from saturation
                        uNumAttemps++;

                        // Recovery runs only if the zero calibration write succeeds; the loop then
                        // reads again, and that read's result replaces whatever the recovery steps
                        // returned.
                        if ((iError = Program.s_clsIO.iSend(Registers.WrZeroCalib,
                            0x00ffffff, false)) == eError.ERR_NONE)
                        {
                            iError = iSet_adc_norm_op_mode();
                            System.Threading.Thread.Sleep(100);
                            // Reselecting ISense after the mode change points the ADC back at the
                            // current input; its result is not checked.
                            iSet_channel((UInt16)ADCChannel.ISense);
                        }
                    }
                    else
                    {
                        m_uiRawADC = uADCData;
                        dI = clsMMath.dScaleData_3(uADCData, Program.s_clsIO.m_uIControl);

                        // Only the MTO_250 model logs the raw count and subtracts the zero-current
                        // offset from Program.clsFnc, and only outside simulation; both branches
                        // then end the loop.
                        if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                        {
                            vRaise_status_event("iRead_current: uADCData = " + uADCData.ToString() +
                                ", Calib factor = " + clsMMath.s_fCalibFactor.ToString("N5"));

                            vRaise_status_event("        Current before zero correction: " + dI.ToString("N4"));

                            if (clsLibMain.s_clsSim.m_iSimulate == (Int32)eSimulate.NoSimulation)
                            {
                                dI -= Program.clsFnc.m_dZeroCurrentOffset;
                            }

                            vRaise_status_event("        Current after zero correction: " + dI.ToString("N4"));

                            // Below 0.99 the corrected reading is logged as a drop; the value is
                            // still returned unchanged.
                            if (dI < 0.99)
                            {
                                vRaise_status_event("        Drop in current: " + dI.ToString("N4"));
                            }

                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // A failed read keeps its error; the ESD state is brought up to date either way.
                eError iESDError = iGet_ESD_state();
                if (iError == eError.ERR_NONE)
                {
                    iError = iESDError;
                }

                // Three saturated reads override any other result with ERR_HW_ADC_CHAN_3.
                if (uNumAttemps >= 3)
                {
                    iError = eError.ERR_HW_ADC_CHAN_3;
                }

                // An ESD flag in Program.m_bESD overrides everything with the ESD abort; on MWA
                // units the interlock query then decides, and an interlock reported as in turns
                // the result back into ERR_NONE.
                if (Program.m_bESD)
                {
                    iError = eError.ERR_HW_RCVD_ABORT_ESD;

                    // Check to see what is the interlock status
                    if (Program.s_eMTOModel == eMTOModel.MODEL_MWA)
                    {
                        iError = Program.clsRW.eGet_MWA_Interlock_status();
                    }
                }
            }
            else
            {
                iError = eError.ERR_NONE;
            }

            return iError;
        }

        /// <summary>
        /// Averaging variant: uNumReadings scaled current reads 125 ms apart, with mean and
        /// standard deviation over the whole array. It fills a local array, not the m_dI field, and
        /// an early stop leaves zeros that count in both results.
        /// </summary>
        public eError iRead_current(out double dI, out double dStdDev, UInt16 uNumReadings)
        {
            eError iError = eError.ERR_NONE;
            UInt32 uADCData = 0;
            double[] m_dI = new double[uNumReadings];

            for (int i = 0; i < uNumReadings; i++)
            {
                if (i > 0) System.Threading.Thread.Sleep(125);
                Application.DoEvents();
                if ((iError = iGet_ESD()) != eError.ERR_NONE || Program.m_bCancelTest) break;
                if ((iError = iReadADC_data(out uADCData)) != eError.ERR_NONE) break;
                m_dI[i] = clsMMath.dScaleData_3(uADCData, Program.s_clsIO.m_uIControl);
                vRaise_status_event(m_dI[i].ToString("N7"));
            }

            dI = clsMMath.dAverage(m_dI);
            dStdDev = clsMMath.dStdDev(m_dI, dI);

            return iError;
        }

        /// <summary>
        /// Runs the ADC full-scale calibration up to three times. Each attempt ORs the mode bits
        /// mask into the mode value, sends it expecting a response, stores that response in
        /// m_uCalFull, and returns the ADC to mode 7, the value iSet_adc_norm_op_mode writes. An
        /// attempt succeeds only when the response lies between 5,000,000 and 6,000,000;
        /// out-of-range values and send errors are retried, while an ESD error ends the retries.
        /// </summary>
        public eError iFull_scale_calib(UInt16 uModeReg)
        {
            eError iError = eError.ERR_NONE;

            for (int i = 0; i < 3; i++)
            {
                if ((iError = iGet_ESD()) != eError.ERR_NONE)
                {
                    break;
                }

                // OR-ing the same mask into the parameter again on later attempts leaves it
                // unchanged.
                uModeReg |= (UInt16)(ADCMODECONTROL.ModeBits0_2Mask);

                if ((iError = Program.s_clsIO.iSetADC(RegisterSelect.MODE, uModeReg,
                    true)) == eError.ERR_NONE)
                {
                    // uiRespValue is read from the shared IO object right after the send, before
                    // another send can replace it.
                    m_uCalFull = Program.s_clsIO.uiRespValue;

                    iError = Program.s_clsIO.iSetADC(RegisterSelect.MODE, 7, false);

                    if (iError == eError.ERR_NONE)
                    {
                        if (m_uCalFull < 5000000)
                        {
                            iError = eError.ERR_ADC_SYS_FS_CAL;
                        }
                        else if (m_uCalFull > 6000000)
                        {
                            iError = eError.ERR_ADC_SYS_FS_CAL;
                        }
                    }

                    // A 200 ms pause follows every attempt that got a response, including one that
                    // failed the range check, before the next try.
                    System.Threading.Thread.Sleep(200);
                }

                if (iError == eError.ERR_NONE)
                {
                    break;
                }

                // Reported only for failed attempts; after the third failure the last error is
                // returned.
                vRaise_status_event("iFull_scale_calib retry, error: " + iError.ToString());
            }

            return iError;
        }

        /// <summary>
        /// Single-attempt zero calibration: the same mode write as iFull_scale_calib, storing the
        /// response in m_uCalZero and restoring mode 7, with no retry and no range check.
        /// </summary>
        public eError iZero_calib(UInt16 uModeReg)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                uModeReg |= (UInt16)(ADCMODECONTROL.ModeBits0_2Mask);

                if ((iError = Program.s_clsIO.iSetADC(RegisterSelect.MODE, uModeReg,
                    true)) == eError.ERR_NONE)
                {
                    m_uCalZero = Program.s_clsIO.uiRespValue;
                    iError = Program.s_clsIO.iSetADC(RegisterSelect.MODE, 7, false);
                }
            }

            return iError;
        }

        /// <summary>
        /// Looks up the two relay words for uRlyIndex in the 30A and 308 tables, adds the test-lamp
        /// bit when asked, records the lamp state, sends through iSet_VRly and then waits 250 ms.
        /// Because m_bTestLampOn is set before iSet_VRly, uiFmt_relay_bits adds its own lamp bit as
        /// well.
        /// </summary>
        public eError iSet_voltage_relays(UInt16 uRlyIndex, bool bTestLamp)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                UInt16 uVRlyA = Program.clsXFD.m_uVRly30A[uRlyIndex];
                UInt16 uVRlyB = Program.clsXFD.m_uVRly308[uRlyIndex];

                if (bTestLamp)
                {
                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        // On MTO_250 the lamp is bit 15 of the 308 word; other types use bit 6 of
                        // the 30A word, plus bit 7 when Program.s_uMTOVersion is 784 or lower.
                        uVRlyB |= 0x8000;
                    }
                    else
                    {
                        uVRlyA |= 64;

                        if (Program.s_uMTOVersion <= 784)
                        {
                            uVRlyA |= 128;
                        }
                    }

                    m_bTestLampOn = true;
                }
                else
                {
                    m_bTestLampOn = false;
                }

                // Argument order matters: the 308 word becomes the low half and the 30A word the
                // high half of the packed 32-bit value.
                iError = iSet_VRly(uVRlyB, uVRlyA);
                // Fixed 250 ms pause after the relay write, also after a failed send.
                System.Threading.Thread.Sleep(250);
            }

            return iError;
        }

        /// <summary>
        /// Computes, without sending, the packed relay word iSet_voltage_relays would produce for
        /// this index (30A word high, 308 word low), plus the lamp and 20K bits uiFmt_relay_bits
        /// adds from the present state. Index ushort.MaxValue returns c_uInvalidWaitTime.
        /// </summary>
        public UInt32 uiGet_voltage_relays(UInt16 uRlyIndex)
        {
            UInt16 uVRlyA, uVRlyB;
            UInt32 uiVRly;

            if (uRlyIndex == ushort.MaxValue)
            {
                uiVRly = c_uInvalidWaitTime;
            }
            else
            {
                uVRlyA = Program.clsXFD.m_uVRly30A[uRlyIndex];
                uVRlyB = Program.clsXFD.m_uVRly308[uRlyIndex];
                // Example: 30A entry 0x0001 and 308 entry 0x0002 pack to 0x00010002 before
                // formatting.
                uiVRly = uiFmt_relay_bits((UInt32)(uVRlyA << 16 | uVRlyB));
            }

            return uiVRly;
        }

        /// <summary>
        /// uVRly2 becomes the upper 16 bits and uVRly1 the lower 16, then the lamp and 20K bits are
        /// added before sending to SetVRlys.
        /// </summary>
        public eError iSet_VRly(UInt16 uVRly1, UInt16 uVRly2)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                UInt32 uiVRly = uiFmt_relay_bits((UInt32)(uVRly2 << 16 | uVRly1));
                iError = Program.s_clsIO.iSend(Registers.SetVRlys, uiVRly, true);
            }

            return iError;
        }

        /// <summary>
        /// Already-packed variant; the word still passes through uiFmt_relay_bits, which can add
        /// lamp and 20K bits but never removes any.
        /// </summary>
        public eError iSet_VRly(UInt32 uiVRly)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                uiVRly = uiFmt_relay_bits(uiVRly);
                iError = Program.s_clsIO.iSend(Registers.SetVRlys, uiVRly, true);
            }

            return iError;
        }

        /// <summary>
        /// Adds state-dependent bits to a packed relay word: the test-lamp bit while m_bTestLampOn
        /// is true, and on types other than MTO_250 the 20K resistor bit if the relay word last
        /// sent (Program.s_clsIO.VRly) has it. This keeps both settings across relay changes; bits
        /// already in uiRelay are never cleared.
        /// </summary>
        public UInt32 uiFmt_relay_bits(UInt32 uiRelay)
        {
            UInt32 uiNewValue = uiRelay;

            if (m_bTestLampOn)
            {
                if (Program.s_eMTOType == eMTOType.MTO_250)
                {
                    // The MTO_250 lamp bit is bit 15 of the low word; other types take 30A table
                    // entry 30 shifted into the high word.
                    uiNewValue |= 0x8000;
                }
                else
                {
                    uiNewValue |= ((UInt32)Program.clsXFD.m_uVRly30A[30] << 16);
                }
            }

            // The 20K check tests the previously sent relay word, not uiRelay, so the resistor
            // stays in once iSet_20K_resistor has switched it in.
            if (Program.s_eMTOType != eMTOType.MTO_250 &&
                    Program.clsRW.bIs_20K_resistor(Program.s_clsIO.VRly))
            {
                // MTO_210P keeps the 20K bit in the low word (308 table entry 34); other non-250
                // types use 30A table entry 29 in the high word, matching bIs_20K_resistor.
                if (Program.s_eMTOType == eMTOType.MTO_210P)
                {
                    uiNewValue |= (UInt32)Program.clsXFD.m_uVRly308[34];
                }
                else
                {
                    uiNewValue |= ((UInt32)Program.clsXFD.m_uVRly30A[29] << 16);
                }
            }

            return uiNewValue;
        }

        /// <summary>
        /// Switches the 20K resistor in or out by setting or clearing its bit in the relay word
        /// last sent and resending the whole word, so other relay bits stay as they were. On
        /// MTO_250 units the call returns ERR_NONE without sending.
        /// </summary>
        public eError iSet_20K_resistor(bool bOn)
        {
            eError iError = eError.ERR_NONE;
            UInt32 uiVRly;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                if (Program.s_eMTOType != eMTOType.MTO_250)
                {
                    if (bOn)
                    {
                        if (Program.s_eMTOType == eMTOType.MTO_210P)
                        {
                            uiVRly = Program.s_clsIO.VRly | (UInt32)Program.clsXFD.m_uVRly308[34];
                        }
                        else
                        {
                            UInt32 uiBit = ((UInt32)Program.clsXFD.m_uVRly30A[29] << 16);
                            uiVRly = Program.s_clsIO.VRly | uiBit;
                        }

                        vRaise_status_event("  Setting 20K Resistor");
                    }
                    else
                    {
                        if (Program.s_eMTOType == eMTOType.MTO_210P)
                        {
                            // Clearing masks out only the resistor bit; this send bypasses
                            // uiFmt_relay_bits, so the bit really goes off.
                            uiVRly = Program.s_clsIO.VRly & ~((UInt32)Program.clsXFD.m_uVRly308[34]);
                        }
                        else
                        {
                            UInt32 uiBit = ((UInt32)Program.clsXFD.m_uVRly30A[29] << 16);
                            uiVRly = Program.s_clsIO.VRly & ~uiBit;
                        }

                        vRaise_status_event("  ReSetting 20K Resistor");
                    }

                    iError = Program.s_clsIO.iSend(Registers.SetVRlys, uiVRly, true);
                }
            }

            return iError;
        }

        /// <summary>
        /// Tests a relay word for the 20K bit at the position iSet_20K_resistor uses. It has no
        /// MTO_250 case; uiFmt_relay_bits checks the type before calling it.
        /// </summary>
        public bool bIs_20K_resistor(UInt32 uiVRly)
        {
            bool bOn;

            if (Program.s_eMTOType == eMTOType.MTO_210P)
            {
                if ((uiVRly & (UInt32)Program.clsXFD.m_uVRly308[34]) > 0)
                {
                    bOn = true;
                }
                else
                {
                    bOn = false;
                }
            }
            else
            {
                UInt32 uiBit = ((UInt32)Program.clsXFD.m_uVRly30A[29] << 16);

                if ((uiVRly & uiBit) > 0)
                {
                    bOn = true;
                }
                else
                {
                    bOn = false;
                }
            }

            return bOn;
        }

        /// <summary>
        /// Writes the current range: the low four bits of Ctrl are replaced by uCurrentLevel and
        /// sent to CurrCtrl, then m_uIControl records the level, and the sense-resistor selection
        /// from clsMMath.uCalc_ISense replaces the low two bits of Cs. Example: Ctrl 0x00A3 with
        /// level 0x5 sends 0x00A5. A level wider than four bits would spill into the other control
        /// bits.
        /// </summary>
        public eError iSet_current_level(UInt16 uCurrentLevel)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                UInt16 uCs;
                UInt16 uCtrl = (UInt16)(Program.s_clsIO.Ctrl & 0xfff0);
                uCtrl |= uCurrentLevel;

                if ((iError = Program.s_clsIO.iSend(Registers.CurrCtrl, uCtrl, true))
                    == eError.ERR_NONE)
                {
                    // m_uIControl changes only after the control write succeeds, so scaling keeps
                    // the old range on failure; it holds the bare level, without any bit
                    // iTurn_on_warn_lamp had set there.
                    Program.s_clsIO.m_uIControl = uCurrentLevel;
                    uCs = clsMMath.uCalc_ISense(uCurrentLevel);
                    uCtrl = (UInt16)(Program.s_clsIO.Cs & 0xfffc);
                    uCtrl |= uCs;

                    // The sense-resistor write follows the range write; if it fails, the range has
                    // already changed.
                    iError = Program.s_clsIO.iSend(Registers.SetSnsResist, uCtrl, true);
                }
            }

            return iError;
        }

        /// <summary>
        /// Returns the control word iSet_current_level would send for this level, without sending
        /// it or touching m_uIControl.
        /// </summary>
        public UInt16 uGet_current_control(UInt16 uCurrentLevel)
        {
            UInt16 uCtrl = (UInt16)(Program.s_clsIO.Ctrl & 0xfff0);
            uCtrl |= uCurrentLevel;

            return uCtrl;
        }

        /// <summary>
        /// Sets the snubber-off flag in the power word or clears bit 7 (mask 0xff7f), then resends
        /// the whole power word; the other bits come from the last power word the IO object holds.
        /// </summary>
        public eError iSet_snuboff(bool bOnOff)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                UInt16 uPwr;

                if (bOnOff)
                {
                    uPwr = (UInt16)(Program.s_clsIO.Power | (UInt16)PwrSupplyControl.SnubberOffState);
                }
                else
                {
                    uPwr = (UInt16)(Program.s_clsIO.Power & 0xff7f);
                }

                iError = Program.s_clsIO.iSend(Registers.SetPower, uPwr, true);
            }

            return iError;
        }

        /// <summary>
        /// Same pattern for the CPLOff flag: on ORs it in, off clears bit 0.
        /// </summary>
        public eError iSet_cploff(bool bOnOff)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                UInt16 uPwr;

                if (bOnOff)
                {
                    uPwr = (UInt16)(Program.s_clsIO.Power | (UInt16)PwrSupplyControl.CPLOff);
                }
                else
                {
                    uPwr = (UInt16)(Program.s_clsIO.Power & 0xfffe);
                }

                iError = Program.s_clsIO.iSend(Registers.SetPower, uPwr, true);
            }

            return iError;
        }

        /// <summary>
        /// Same pattern for the FaultLoopOff flag: on ORs it in, off clears bit 1.
        /// </summary>
        public eError iSet_loopoff(bool bOnOff)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                UInt16 uPwr;

                if (bOnOff)
                {
                    uPwr = (UInt16)(Program.s_clsIO.Power | (UInt16)PwrSupplyControl.FaultLoopOff);
                }
                else
                {
                    uPwr = (UInt16)(Program.s_clsIO.Power & 0xfffd);
                }

                iError = Program.s_clsIO.iSend(Registers.SetPower, uPwr, true);
            }

            return iError;
        }

        /// <summary>
        /// Sets the supply voltage first, then rewrites the power word: bits 0, 1, 3 and 7 are
        /// cleared (mask 0xff74), uBits is added and HVOnControlBit3 is set. If the voltage write
        /// fails, the power word isn't sent.
        /// </summary>
        public eError iSet_vicor(float fVolt, UInt16 uBits)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                if ((iError = iSet_voltage(fVolt)) == eError.ERR_NONE)
                {
                    UInt16 uPwr = (UInt16)(Program.s_clsIO.Power & 0xff74);
                    uPwr = (UInt16)(uPwr | uBits );
                    uPwr = (UInt16)(uPwr | (UInt16)PwrSupplyControl.HVOnControlBit3);
                    iError = Program.s_clsIO.iSend(Registers.SetPower, uPwr, true);
                }
            }

            return iError;
        }

        /// <summary>
        /// Replaces the power-control bits with uBits. MTO_250 starts from 0, so every other bit is
        /// turned off; other types keep all bits outside 0, 1, 3 and 7.
        /// </summary>
        public eError iSet_power_bits(UInt16 uBits)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                UInt16 uPwr;

                if (Program.s_eMTOType == eMTOType.MTO_250)
                {
                    // Clear power
                    uPwr = 0;
                }
                else
                {
                    // Clear all bits
                    uPwr = (UInt16)(Program.s_clsIO.Power & 0xff74);
                }

                uPwr |= uBits;
                iError = Program.s_clsIO.iSend(Registers.SetPower, uPwr, true);
            }

            return iError;
        }

        /// <summary>
        /// Converts volts to supply counts with clsMMath.uCalc_power_supply_volt, stores both
        /// values and writes the counts to SetVicor. iSet_current_start_250 and the MTO_250 step
        /// ramp pass a current value here, so on that hardware the same register is driven with
        /// current settings.
        /// </summary>
        public eError iSet_voltage(float fVolt)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                m_fVicor = fVolt;
                m_uVoltageSetting = clsMMath.uCalc_power_supply_volt(fVolt);
                vRaise_status_event("iSet_voltage: fVolt = " + fVolt.ToString ("N3") +
                    ", m_uVoltageSetting = " + m_uVoltageSetting.ToString());
                iError = Program.s_clsIO.iSend(Registers.SetVicor, m_uVoltageSetting, true);
            }

            return iError;
        }
        /// <summary>
        /// Writes raw counts to the SetVicor register without conversion and records them in
        /// m_uVoltageSetting; the status-register event is raised after every call, even when the
        /// write did not happen or failed.
        /// </summary>
        public eError iSet_vox_current(UInt16 uCnts)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                m_uVoltageSetting = uCnts;
                iError = Program.s_clsIO.iSend(Registers.SetVicor, uCnts, true);
            }

            vRaise_sts_reg_event(Program.s_clsIO.Inp);

            return iError;
        }

        /// <summary>
        /// Brings the supply up in steps: iSet_vicor starts at 5 V with the given power bits, then
        /// 20 equal increments move toward fVolt. Example: fVolt 25 gives 1 V steps, 6, 7 and on up
        /// to 25. Each step checks ESD, and the loop stops on a send error or once the target is
        /// reached. For a target under 5 V the first step already lies above it and is clamped to
        /// it.
        /// </summary>
        public eError iSet_vicor_volt_ramp(float fVolt, UInt16 uBits)
        {
            eError iError = eError.ERR_NONE;
            UInt16 i;
            float fDiff;
            float fRampV = 0;

            iError = iSet_vicor(5.0f, uBits);

            if (iError == eError.ERR_NONE)
            {
                fDiff = (fVolt - 5.0f) / (20.0f);
                fRampV = 5.0f;

                for (i = 0; i < 20; i++)
                {
                    fRampV += fDiff;

                    // Clamping keeps float rounding from carrying the last step past fVolt.
                    if (fRampV > fVolt)
                    {
                        fRampV = fVolt;
                    }

                    if ((iError = iGet_ESD()) != eError.ERR_NONE)
                    {
                        break;
                    }

                    vRaise_status_event("    Setting VICOR = " + fRampV.ToString("N7"));
                    m_uVoltageSetting = clsMMath.uCalc_power_supply_volt(fRampV);
                    
                    if ((iError = Program.s_clsIO.iSend(Registers.SetVicor,
                        m_uVoltageSetting, true)) != eError.ERR_NONE || fRampV >= fVolt)
                    {
                        break;
                    }
                }
            }

            // m_fVicor ends at the last step value tried, and at 0 if the 5 V start failed.
            m_fVicor = fRampV;

            return iError;
        }

        /// <summary>
        /// Clears bit 3 of the power word (mask 0xfff7) and sends it with no ESD check, so it still
        /// runs while a stop is active; it also resets the start reference to 0.
        /// </summary>
        public eError iTurn_vicor_off()
        {
            eError iError;
            UInt16 uPwr = (UInt16)(Program.s_clsIO.Power & 0xfff7);
            iError = Program.s_clsIO.iSend(Registers.SetPower, uPwr, true);
            m_fStartIRef = 0;

            return iError;
        }

        /// <summary>
        /// Answers from the power word the IO object last held; nothing is read from hardware.
        /// </summary>
        public bool bIs_vicor_on()
        {
            bool bOn;

            if ((Program.s_clsIO.Power & (UInt16)PwrSupplyControl.HVOnControlBit3) != 0)
            {
                bOn = true;
            }
            else
            {
                bOn = false;
            }

            return bOn;
        }

        /// <summary>
        /// Reads the status register into uSts. The status-register event that follows carries
        /// Program.s_clsIO.Inp and is withheld while m_bRampingUpI is set by iRamp_I.
        /// </summary>
        public eError iGet_status(out UInt16 uSts)
        {
            uSts = 0;
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                iError = Program.s_clsIO.iRead(Registers.RdStatus, ref uSts);
            }

            if (!m_bRampingUpI)
            {
                vRaise_sts_reg_event(Program.s_clsIO.Inp);
            }

            return iError;
        }

        /// <summary>
        /// Polls the status register about every millisecond until the masked bits equal uState on
        /// two consecutive reads, or on one read for DisSenseBit with uState 0. The test is
        /// (register &amp; uStatusBit) == uState, so uState may use only bits inside uStatusBit,
        /// typically 0 or the mask itself. A run past uWaitTime ms returns eErr; ESD, cancel and
        /// read errors end the wait early with their own error.
        /// </summary>
        public eError iWait_for_Status(UInt16 uStatusBit, UInt16 uState, UInt32 uWaitTime,
            out UInt32 uElapsedTime, eError eErr)
        {
            eError iError = eError.ERR_NONE;
            UInt16 uStsReg = 0;
            UInt16 uSuccessfulReadCount;    // count of successful read goes in this variable
            UInt16 uTimesToConfirm = 2; // times to let '2 successful read pass' from reading start,else mark read fail
            uSuccessfulReadCount = 0;
            UInt16 uBadReads = 0;
            DateTime dtStart = DateTime.Now;
            DateTime dtCurr;

            uElapsedTime = 0;

            do
            {
                Application.DoEvents();
                if ((iError = iGet_ESD()) != eError.ERR_NONE || Program.m_bCancelTest) break;
                if ((iError = Program.s_clsIO.iRead(Registers.RdStatus, ref uStsReg)) != eError.ERR_NONE)
                {
                    break;
                }

                // A match raises the consecutive count; uBadReads counts every match, never
                // resets, and is what the final 'Good reads' line reports.
                if ((uStsReg & uStatusBit) == uState)
                {
                    uSuccessfulReadCount++;
                    uBadReads++;
                }
                else
                {
                    // Any mismatch restarts confirmation, so a bit that flickers never satisfies
                    // the wait.
                    uSuccessfulReadCount = 0;
                }

                if (uSuccessfulReadCount >= uTimesToConfirm ||
                    (uStatusBit == (UInt16)HardwareStsAndCtrl.DisSenseBit && uState == 0 && uSuccessfulReadCount == 1))
                {
                    break;
                }

                System.Threading.Thread.Sleep(1);
                dtCurr = DateTime.Now;
                uElapsedTime = (UInt32)((dtCurr.Ticks - dtStart.Ticks) / TimeSpan.TicksPerMillisecond) - 1;
            }
            while (uElapsedTime <= uWaitTime);
            

            // Only a run past the limit sets eErr; a confirmed match leaves uElapsedTime within
            // the limit.
            if (uElapsedTime > uWaitTime) iError = eErr;
            System.Threading.Thread.Sleep(1);
            dtCurr = DateTime.Now;
            // Recomputed without the one-millisecond deduction used inside the loop, so callers
            // get the full elapsed time.
            uElapsedTime = (UInt32)((dtCurr.Ticks - dtStart.Ticks) / TimeSpan.TicksPerMillisecond);
            vRaise_sts_reg_event(Program.s_clsIO.Inp);
            vRaise_status_event("-------- Status Reg: 0x" + uStsReg.ToString("X"));
            vRaise_status_event("-------- Elapsed time: " + uElapsedTime);
            vRaise_status_event("-------- Error: " + iError.ToString());
            vRaise_status_event("-------- Good reads: " + uBadReads.ToString());
            return iError;
        }

        // Wait for the status bit (or, without a status bit, for the current level) to be reached.
        // If it isn't reached after uWaitTime, return eErr
        public eError iWait_for_Status_read(UInt16 uStatusBit, UInt16 uState, UInt32 uWaitTime,
            out UInt32 uElapsedTime, eError eErr)
        {
            eError iError = eError.ERR_NONE;
            UInt16 uStsReg = 0;

            UInt16 uReadGoodCount = 0;      // used for count of good read results from status register read
            UInt16 uReadCount = 0;
            DateTime dtStart;
            double dI, dTarget;

            clsRunningAverage clsRAvg = new clsRunningAverage();

            // During demagnetize the target is the demagnetize level; otherwise it is the
            // reference value for the present current range.
            if (!Program.clsFnc.m_bDeMagnetize)
            {
                dTarget = Program.clsFnc.dGet_IRef_value(Program.s_clsIO.m_uIControl);
            }
            else
            {
                dTarget = m_dDeMagILevel;
            }

            m_dSum = 0;
            uElapsedTime = 0;
            uReadCount = 0;
            uReadGoodCount = 0;
            dtStart = DateTime.Now;
            DateTime dtPrev = dtStart;
            DateTime dtStartDischarge = dtStart;
            DateTime dtCurClock;
            bool bContinue = true;

            while (bContinue)
            {
                Application.DoEvents();

                if ((iError = iGet_ESD()) != eError.ERR_NONE || Program.m_bCancelTest)
                {
                    break;
                }

                // With a status bit, a single matching read ends the wait, though this pass still
                // reads current, checks the timeout and runs the slope check before leaving.
                if (uStatusBit != 0)
                {
                    if ((iError = Program.s_clsIO.iRead(Registers.RdStatus, ref uStsReg)) != eError.ERR_NONE)
                    {
                        break;
                    }

                    if ((uStsReg & uStatusBit) == uState)
                    {
                        uReadGoodCount++;
                    }
                    else
                    {
                        uReadGoodCount = 0;
                    }

                    if (uReadGoodCount >= 1)
                    {
                        bContinue = false;
                    }
                }

                // Current is read on every pass, with or without a status bit; its error is not
                // checked here.
                iRead_current(out dI);

                // Without a status bit the wait ends after three consecutive reads at or above 90%
                // of m_dDeMagILevel; a level of 2.0 needs three reads of 1.8 or more.
                if (uStatusBit == 0)
                {
                    if (dI >= m_dDeMagILevel * 0.9)
                    {
                        uReadGoodCount++;
                    }
                    else
                    {
                        uReadGoodCount = 0;
                    }

                    if (uReadGoodCount >= 3)
                    {
                        bContinue = false;
                    }
                }

                dtCurClock = DateTime.Now;
                uElapsedTime = (UInt32)((dtCurClock.Ticks - dtStart.Ticks) / TimeSpan.TicksPerMillisecond);

                // Past uWaitTime the caller's eErr is returned at once, skipping this pass's log
                // line and slope check.
                if (uElapsedTime > uWaitTime)
                {
                    iError = eErr;
                    break;
                }

                vRaise_status_event("      " + dI.ToString("N7") + "  Sts: 0x" + uStsReg.ToString("X"));

                // Reminder: we are comparing the current while discharging - so "Target I" is really the max
                if (dI < dTarget * 0.9)
                {
                    // Only readings under 90% of the target feed the slope window; readings at or
                    // above it are not used for the slope.
                    clsRAvg.dRunningAvg(dI);

                    if (clsRAvg.uNumValues == clsRAvg.uMaxPtsToAvg)
                    {
                        // Slope over the window: newest minus oldest, divided by the window
                        // length.
                        double dRawISlope = (clsRAvg.dValue() - clsRAvg.dOldestValue()) / clsRAvg.uMaxPtsToAvg;

                        // BCAD-113
                        if (Program.s_clsIO.m_uIControl == (UInt16)ISenseGain.Gain50 || Program.s_clsIO.m_uIControl == 8)
                        {
                            // Gain50 and control value 8 have their raw slope multiplied by 1000
                            // before the division by time.
                            dRawISlope = dRawISlope * 1000;
                        }

                        // dtPrev moves only when a slope is computed, so the first interval runs
                        // from the start of the wait.
                        uint nElapsedTime = (UInt32)((dtCurClock.Ticks - dtPrev.Ticks) / TimeSpan.TicksPerMillisecond);
                        double dMSSlope = dRawISlope / nElapsedTime;
                        dtPrev = dtCurClock;

                        vRaise_status_event("          Slope=" + dRawISlope.ToString("N7") +
                            ", Slope/msec=" + dMSSlope.ToString("N7"));

                        // The configured minimum is divided by 60000, the number of milliseconds
                        // in a minute, to compare with this per-millisecond slope. Staying below
                        // it for longer than m_uiNegSlopeTimeOut ms since the last adequate slope
                        // ends the wait with eErr.
                        if (dMSSlope < Program.s_clsCfg.m_dCurrentSlopeMin / 60000)
                        {
                            UInt32 uiTimePassed = (UInt32)((dtCurClock.Ticks - dtStartDischarge.Ticks)
                                / TimeSpan.TicksPerMillisecond);

                            vRaise_status_event("          Slope elapsed time=" + uiTimePassed.ToString());
                            if (uiTimePassed > Program.s_clsCfg.m_uiNegSlopeTimeOut)
                            {
                                iError = eErr;
                                bContinue = false;
                            }
                        }
                        else
                        {
                            // An adequate slope restarts the clock for the slow-slope timeout.
                            dtStartDischarge = dtCurClock;
                        }
                    }
                }

                if (uReadCount < m_uNumPntsToSum)
                {
                    m_dSum += dI;
                }

                uReadCount++;
            }

            vRaise_status_event("      Sum: " + m_dSum.ToString("N7"));
            dtCurClock = DateTime.Now;
            // Recomputed after the loop so uElapsedTime covers the whole wait, including the last
            // pass.
            uElapsedTime = (UInt32)((dtCurClock.Ticks - dtStart.Ticks) / TimeSpan.TicksPerMillisecond);
            vRaise_sts_reg_event(Program.s_clsIO.Inp);
            return iError;
        }

        /// <summary>
        /// Confirms that a status condition holds for the whole of uWaitTime: it reads the status
        /// register back to back, with no pause, and fails with eErr once three consecutive reads
        /// differ from uState. One or two mismatches followed by a match reset the count. With
        /// uWaitTime 0 the do-while still runs once.
        /// </summary>
        public eError iVerify_Status(UInt16 uStatusBit, UInt16 uState, UInt32 uWaitTime,
            out UInt32 uElapsedTime, eError eErr)
        {
            eError iError = eError.ERR_NONE;
            UInt16 uStsReg = 0;
            DateTime dtStart = DateTime.Now;

            uElapsedTime = 0;
            UInt16 uErrCnt = 0;

            do
            {
                Application.DoEvents();
                if ((iError = iGet_ESD()) != eError.ERR_NONE || Program.m_bCancelTest) break;
                if ((iError = Program.s_clsIO.iRead(Registers.RdStatus, ref uStsReg))
                    != eError.ERR_NONE)
                {
                    break;
                }

                uElapsedTime = (UInt32)((DateTime.Now.Ticks - dtStart.Ticks) / TimeSpan.TicksPerMillisecond);

                if ((uStsReg & uStatusBit) != uState)
                {
                    if (++uErrCnt > 2)
                    {
                        iError = eErr;
                        break;
                    }
                }
                else
                {
                    uErrCnt = 0;
                }
            }
            while (uElapsedTime < uWaitTime);

            vRaise_sts_reg_event(Program.s_clsIO.Inp);

            return iError;
        }

        /// <summary>
        /// m_uChannel is updated before the configuration write, so later reads scale for the new
        /// channel even if the write fails; several readers restore a saved channel through this
        /// call.
        /// </summary>
        public eError iSet_channel(UInt16 uChannel)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                Program.s_clsIO.m_uChannel = uChannel;
                iError = Program.s_clsIO.iSetADC(RegisterSelect.CONFIG, uChannel, true);
            }

            return iError;
        }

        /// <summary>
        /// Sends the current relay word as given, followed by a fixed 250 ms pause that also runs
        /// after a failed send.
        /// </summary>
        public eError iSet_IRly(UInt32 uiIRly)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                iError = Program.s_clsIO.iSend(Registers.SetIRlys, uiIRly, true);
                System.Threading.Thread.Sleep(250);
            }

            return iError;
        }

        /// <summary>
        /// Sends the starting reference fI × fFractI, raised to at least c_fMinIDAC, to SetIRef and
        /// keeps it in m_fStartIRef for iSet_current. Example: fI 2.0 with fraction 0.1 gives 0.2,
        /// which becomes 0.25. There is no ESD check, and unlike iSet_IDAC it does not update
        /// m_fIRef.
        /// </summary>
        public eError iSet_current_start(float fI, float fFractI, bool bRampup)
        {
            eError iError = eError.ERR_NONE;

            m_fStartIRef = fI * fFractI;

            if (m_fStartIRef < c_fMinIDAC)
            {
                m_fStartIRef = c_fMinIDAC;
            }

            vRaise_status_event("iSet_current_start(): " + m_fStartIRef.ToString("N3") + ", " +
                clsMMath.uCalc_IREF(m_fStartIRef).ToString());

            iError = Program.s_clsIO.iSend(Registers.SetIRef,
                clsMMath.uCalc_IREF(m_fStartIRef), true);

            return iError;
        }

        /// <summary>
        /// MTO_250 counterpart: the start current |fI × fFractI| is converted both to supply counts
        /// and to raw DAC counts, the latter kept for the correction factor. It is written through
        /// iSet_voltage except in demagnetize at levels of 0.3 or less, where iSet_current_250 sets
        /// counts itself. m_dIStart is recorded either way. Example: fI -2.0 with fraction 0.1
        /// gives 0.2.
        /// </summary>
        public eError iSet_current_start_250(float fI, float fFractI)
        {
            eError iError = eError.ERR_NONE;

            vRaise_status_event("iSet_current_start_250(): fI = " + fI.ToString("N2") +
                ", fFractI = " + fFractI.ToString("N2"));

            m_fStartIRef = fI * fFractI;
            m_fStartIRef = Math.Abs(m_fStartIRef);

            m_uVOXStartICnts = clsMMath.uCalc_power_supply_volt(m_fStartIRef);

            m_uVOXStartICntsRaw = clsVOX.uCalc_DAC_cnts_raw(m_fStartIRef);

            if (!Program.clsFnc.m_bDeMagnetize ||
                (Program.clsFnc.m_bDeMagnetize && Math.Abs(fI) > 0.3f))
            {
                vRaise_status_event("iSet_current_start(): " + m_fStartIRef.ToString("N3") +
                    ", " + m_uVOXStartICnts.ToString());
                vRaise_status_event("    DAC = " +
                    clsVOX.fGet_DAC_setting(m_fStartIRef, clsVOX.ModulesEnabled).ToString("N4"));
                iError = iSet_voltage(m_fStartIRef);
            }

            m_dIStart = m_fStartIRef;

            if (iError != eError.ERR_NONE)
            {
                vRaise_status_event("  start current error: " + iError.ToString());
            }

            return iError;
        }

        /// <summary>
        /// Brings the current up to reference fI and checks the load. With bRampUp it waits for the
        /// start current, ramps through iRamp_I, rejects a final current under 20% of dMaxI, and
        /// with bLowerVolt waits for the voltage to stabilize, lowers it and, if it was lowered,
        /// trims the current back. Without ramping, or with zero ramp steps, it sets the IDAC
        /// directly. A last current read fills m_dISet.
        /// </summary>
        public eError iSet_current(float fI, bool bRampUp, bool bLowerVolt)
        {
            eError iError = eError.ERR_NONE;
            bool bVoltLowered = false;

            vRaise_status_event("iSet_current(), final I-Ref: " + fI.ToString("N4"));
            m_bVicorAdjusted = false;

            UInt32 uiElapsedTime = 0;
            Int64 iTime;
            float fValue;
            float fCurrentInc;
            float fI2;
            double dTargetI;
            double dCurrent = 0;
            double dIInc;
            double dTargetCurrPct;
            double dMaxI = 0;

            if (!Program.clsFnc.m_bDeMagnetize)
            {
                // Acceptance fraction for waits: a configured 10 percent gives 0.9, so a target
                // counts as reached at 90% of its nominal value.
                dTargetCurrPct = (100 - (Program.s_clsCfg.m_uiPctTargetI)) / 100.0;
            }
            else
            {
                dTargetCurrPct = (100 - (Program.s_clsCfg.m_uiPctTargetIDemag)) / 100.0;
            }

            if (Program.clsFnc.m_bDeMagnetize)
            {
                // Expected full current for this reference: fI as a fraction of c_fIDACFullScale
                // times the range maximum, or times the absolute demagnetize level; 10 A at fI
                // 1.25 gives 5 A.
                dMaxI = (double)(Math.Abs(Program.clsRW.m_dDeMagILevel) * (fI / c_fIDACFullScale));
            }
            else
            {
                dMaxI = (double)(Program.clsFnc.fGet_max_current() * (fI / c_fIDACFullScale));
            }

            UInt16 uStepsRampup = Program.s_clsCfg.uGet_current_rampup_steps(Program.s_clsCfg.m_strCurrentLevel, Program.s_eMTOType);

            if (bRampUp)
            {
                // First target: starting level times start reference times the acceptance
                // fraction; the start reference must already have been set by iSet_current_start.
                dTargetI = Program.clsFnc.fGet_starting_current_level() * m_fStartIRef * dTargetCurrPct;
                iError = iWait_I(dTargetI, dMaxI, ref uiElapsedTime, out dCurrent, true);
                vRaise_status_event("  Done waiting for first 10% current: error=" + iError.ToString());

                // A start current that can't get high enough becomes a ramp-up failure, while
                // ERR_NO_CURRENT is accepted and the ramp proceeds.
                if (iError == eError.ERR_HW_I_NOT_HIGH_ENOUGH)
                {
                    iError = eError.ERR_VICOR_FAIL_I_RAMPUP;
                }
                else if (iError == eError.ERR_NO_CURRENT)
                {
                    iError = eError.ERR_NONE;
                }

                vShow_current(dCurrent, true, "  Start current I: ");
            }

            if (iError == eError.ERR_NONE && bRampUp && uStepsRampup > 0)
            {
                vRaise_status_event("  Max I: " + dMaxI.ToString("N3"));

                // If the start current already meets dMaxI, the ramp and the checks after it are
                // skipped and only the final read runs.
                if (dCurrent < dMaxI)
                {
                    DateTime dt = DateTime.Now;
                    iTime = dt.Ticks / TimeSpan.TicksPerMillisecond;
                    fValue = m_fStartIRef;
                    vRaise_status_event("  Start current: " + fValue.ToString("N7"));

                    fI2 = fValue;
                    dTargetI = Program.clsFnc.fGet_starting_current_level() * (fI / c_fIDACFullScale);

                    // Per-step increments: the reference moves from the start reference to fI, and
                    // the expected current from the starting level to the maximum, both in
                    // uStepsRampup equal parts.
                    fCurrentInc = (fI - fI2) / uStepsRampup;
                    dIInc = (double)(Program.clsFnc.fGet_max_current() * (fI / c_fIDACFullScale) - dTargetI) / uStepsRampup;

                    vRaise_status_event("  Current Inc: " + fCurrentInc.ToString("N3") +
                        ", Target Inc: " + dIInc.ToString("N3"));

                    iError = iRamp_I(dTargetI, dMaxI, dIInc, dTargetCurrPct, fCurrentInc, fValue, fI, out dCurrent);

                    if (iError == eError.ERR_NONE)
                    {
                        iTime = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - iTime;
                        vRaise_status_event("  Total time to charge: " + iTime);

                        // The resistance check is skipped in demagnetize; with dMaxI 5 A anything
                        // under 1.0 A is rejected.
                        if (dCurrent < dMaxI * c_dMinIPct && !Program.clsFnc.m_bDeMagnetize)
                        {
                            vRaise_status_event("  Resistance too High, I = " + dCurrent.ToString("N7") +
                                ", MaxI = " + dMaxI.ToString("N7"));
                            iError = eError.ERR_RESISTANCE_TOO_HI;
                        }

                        if (iError == eError.ERR_NONE)
                        {
                            // Each stage runs only if the previous one returned ERR_NONE and the
                            // test wasn't cancelled; iLower_current runs only when iLower_voltage
                            // actually lowered the supply.
                            if (bLowerVolt && !Program.clsFnc.m_bDeMagnetize &&
                                !Program.m_bCancelTest)
                            {
                                if ((iError = iWait_for_volt_stable()) == eError.ERR_NONE &&
                                        !Program.m_bCancelTest)
                                {
                                    if ((iError = iLower_voltage(out bVoltLowered)) ==
                                            eError.ERR_NONE && !Program.m_bCancelTest)
                                    {
                                        if (bVoltLowered)
                                        {
                                            iError = iLower_current(fI, dMaxI);
                                        }

                                        if (iError == eError.ERR_NONE)
                                        {
                                            iError = iCheck_current(dMaxI);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Also reached when bRampUp is set but the ramp has zero steps; the current
                // reference then goes straight to fI.
                if (iError == eError.ERR_NONE && !Program.m_bCancelTest)
                {
                    vRaise_status_event("      No ramp up, set current: " + fI.ToString("N3"));
                    iError = iSet_IDAC(fI);

                    // With ramping asked for, it waits for the full expected current; otherwise it
                    // pauses a fixed 500 ms.
                    if (bRampUp && fI > 0)
                    {
                        dTargetI = Program.clsFnc.fGet_max_current() * (fI / c_fIDACFullScale);
                        vRaise_status_event("  Wait for I to be: " + dTargetI.ToString("N7"));
                        iError = iWait_I(dTargetI, dMaxI, ref uiElapsedTime, out dCurrent, true);
                        vRaise_status_event("  No rampup I: " + dCurrent.ToString("N7"));
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }
            }

            if (iError == eError.ERR_NONE && !Program.m_bCancelTest)
            {
                if ((iError = iRead_current(out m_dISet)) == eError.ERR_NONE)
                {
                    // Only the low four bits of m_uIControl pick the range for conversion, so a
                    // warning-lamp bit stored there doesn't affect it.
                    dCurrent = clsMMath.dScale_mAmp_to_Amp((UInt16)
                        (Program.s_clsIO.m_uIControl & 0xf), m_dISet);
                    vShow_current(dCurrent, true, "      Final current: ");
                }
            }

            return iError;
        }

        /// <summary>
        /// MTO_250 version of iSet_current, driving current through supply counts instead of an
        /// IDAC reference. Once the start current is reached it waits for the reading to settle,
        /// derives the correction factor and maximum counts, recalibrates current, then ramps to
        /// the maximum. Demagnetize levels under 0.3 skip the ramp and step counts up until the
        /// measured current reaches the level. AlwaysSkipBB4M is cleared on entry and set only when
        /// a low-current setup ends below m_dCurrentLevelToStopBB4M.
        /// </summary>
        public eError iSet_current_250(float fI, bool bRampUp, bool bLowerVolt)
        {
            eError iError = eError.ERR_NONE;
            bool bVoltLowered = false;

            vRaise_status_event("iSet_current_210_50(), final I-Ref: " + fI.ToString("N4"));
            Program.s_clsIO.AlwaysSkipBB4M = false;
            m_bVicorAdjusted = false;

            UInt32 uiElapsedTime = 0;
            Int64 iTime;
            float fValue;
            float fCurrentInc;
            float fI2;
            double dTargetI;
            float fDACCurrentLevel;
            double dCurrent = 0;
            double dIInc;
            double dTargetCurrPct;

            if (!Program.clsFnc.m_bDeMagnetize)
            {
                dTargetCurrPct = (100 - (Program.s_clsCfg.m_uiPctTargetI)) / 100.0;
                fDACCurrentLevel = Program.clsFnc.fGet_max_current();
            }
            else
            {
                dTargetCurrPct = (100 - (Program.s_clsCfg.m_uiPctTargetIDemag)) / 100.0;
                fDACCurrentLevel = Program.clsFnc.fGet_max_current();
                // Small demagnetize levels, under 0.3 in magnitude, always take the no-ramp path.
                if (Math.Abs(Program.clsRW.m_dDeMagILevel) < 0.3)
                {
                    bRampUp = false;
                }
            }

            // A single step; iRamp_I decides the real progression on this path.
            UInt16 uStepsRampup = 1;
            ushort uVoxCalcCntsCur, uVoxCalcCntsMax;

            if (bRampUp)
            {
                dTargetI = m_dIStart * dTargetCurrPct;
                iError = iWait_I(dTargetI, fDACCurrentLevel, ref uiElapsedTime, out dCurrent, true);
                vRaise_status_event("  Done waiting for first 10% current: error=" + iError.ToString());

                if (iError == eError.ERR_HW_I_NOT_HIGH_ENOUGH)
                {
                    iError = eError.ERR_VICOR_FAIL_I_RAMPUP;
                }
                else if (iError == eError.ERR_NO_CURRENT)
                {
                    iError = eError.ERR_NONE;
                }

                vShow_current(dCurrent, true, "  Start current I: ");

                // Calculate correction factor, because iWait_I above causes the current to get close to the end result
                // Wait for the current to settle and then read it again and calculate correction factor

                if (!Program.m_bCancelTest && iError == eError.ERR_NONE)
                {
                    // Settle loop: reads every 20 ms and ends once a reading is below 1.01 times
                    // the average of the last five; a reading of 2.03 against an average of 2.00
                    // gives 1.015 and keeps waiting, while 2.01 gives 1.005 and ends it. A zero
                    // reading fails the ramp-up.
                    clsRunningAverage clsRAvg = new clsRunningAverage(5);
                    clsRAvg.dRunningAvg(dCurrent);
                    double dSlope;

                    while (true)
                    {
                        if (Program.m_bCancelTest)
                        {
                            break;
                        }

                        if ((iError = iGet_ESD()) != eError.ERR_NONE)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(20);

                        // Re read the current
                        if ((iError = iRead_current(out dCurrent)) != eError.ERR_NONE)
                        {
                            break;
                        }

                        if (dCurrent == 0)
                        {
                            iError = eError.ERR_VICOR_FAIL_I_RAMPUP;
                            break;
                        }

                        vShow_current(dCurrent, true, "      Start current I: ");
                        // The ratio isn't checked until the five-point window is full.
                        if (clsRAvg.uNumValues == clsRAvg.uMaxPtsToAvg)
                        {
                            dSlope = dCurrent / clsRAvg.dAvg;

                            if (dSlope < 1.01)
                            {
                                break;
                            }
                        }

                        clsRAvg.dRunningAvg(dCurrent);
                    }

                    ushort uVoxCalcCnts = clsVOX.uCalc_DAC_cnts((float)dCurrent);
                    // Correction factor = raw counts sent for the start current / counts
                    // calculated back from the settled current; 12000 / 10000 gives 1.2.
                    clsVOX.s_fCorrFact = (float)m_uVOXStartICntsRaw / (float)uVoxCalcCnts;
                    clsVOX.s_bHaveCorrFact = true;

                    vRaise_status_event("Correction factor for ICtrl: 0x" + (Program.s_clsIO.m_uIControl & 0xf).ToString("X"));
                    vRaise_status_event("    VOX raw Cnts: " + m_uVOXStartICntsRaw.ToString() +
                        ", I: " + dCurrent.ToString("N3"));
                    vRaise_status_event("    VOX Calculated Cnts: " + uVoxCalcCnts.ToString());
                    vRaise_status_event("    Corr Fact: " + clsVOX.s_fCorrFact.ToString("N3"));

                    // Counts for the full range maximum, computed after the correction factor is
                    // in place.
                    clsVOX.s_uMaxCnts = clsVOX.uCalc_DAC_cnts(fDACCurrentLevel);
                    vRaise_status_event("    VOX max cnts: " + clsVOX.s_uMaxCnts.ToString() +
                        ", for max I: " + fDACCurrentLevel.ToString("N3"));

                    iError = Program.clsFnc.iCalib_current();
                    System.Threading.Thread.Sleep(200);
                }
            }

            if (iError == eError.ERR_NONE && bRampUp && uStepsRampup > 0)
            {
                vRaise_status_event("  Max I: " + fDACCurrentLevel.ToString("N3"));

                if (dCurrent < Math.Abs(fDACCurrentLevel))
                {
                    DateTime dt = DateTime.Now;
                    iTime = dt.Ticks / TimeSpan.TicksPerMillisecond;
                    fValue = (float)m_dIStart;
                    vRaise_status_event("  Start current: " + fValue.ToString("N7"));

                    fI2 = fValue;
                    dTargetI = fValue;

                    fCurrentInc = (fI - fI2) / uStepsRampup;
                    dIInc = (double)(Program.clsFnc.fGet_max_current() - dTargetI) / uStepsRampup;

                    vRaise_status_event("  Current Inc: " + fCurrentInc.ToString("N3") +
                        ", Target Inc: " + dIInc.ToString("N3"));
                    iError = iRamp_I(dTargetI, fDACCurrentLevel, dIInc, dTargetCurrPct, fCurrentInc, fValue, fI, out dCurrent);
                    if (iError == eError.ERR_NONE)
                    {
                        iTime = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - iTime;
                        vRaise_status_event("  Total time to charge: " + iTime);

                        // The resistance check applies only when the configured maximum current
                        // exceeds 1.
                        if (dCurrent < fDACCurrentLevel * c_dMinIPct && Program.s_clsCfg.m_fMaxCurrent > 1)
                        {
                            vRaise_status_event("  Resistance too High, I = " + dCurrent.ToString("N7") +
                                ", MaxI = " + fDACCurrentLevel.ToString("N7"));
                            iError = eError.ERR_RESISTANCE_TOO_HI;
                        }
                        vShow_current(dCurrent, true, "Final I: ");
                        Application.DoEvents();

                        if (iError == eError.ERR_NONE)
                        {
                            if (bLowerVolt && !Program.m_bCancelTest)
                            {
                                if ((iError = iWait_for_volt_stable()) == eError.ERR_NONE &&
                                        !Program.m_bCancelTest)
                                {
                                    if ((iError = iLower_voltage(out bVoltLowered)) ==
                                            eError.ERR_NONE && !Program.m_bCancelTest)
                                    {
                                        // Large ranges check the current level; for small ranges a
                                        // final current under m_dCurrentLevelToStopBB4M instead
                                        // turns on AlwaysSkipBB4M in the IO object.
                                        if (Program.s_clsCfg.m_fMaxCurrent > 1)
                                        {
                                            iError = iCheck_current(fDACCurrentLevel);
                                        }
                                        else if ((iError = iRead_current(out dCurrent)) == eError.ERR_NONE &&
                                            dCurrent < Program.s_clsCfg.m_dCurrentLevelToStopBB4M)
                                        {
                                            Program.s_clsIO.AlwaysSkipBB4M = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (iError == eError.ERR_NONE && !Program.m_bCancelTest)
                {
                    vRaise_status_event("      No ramp up, set current: " + fI.ToString("N3"));
                    // The no-ramp path ignores the caller's fI and uses the absolute demagnetize
                    // level; levels of 0.3 or more get no write in this branch.
                    fI = (float)Math.Abs(Program.clsRW.m_dDeMagILevel);

                    if (fI < 0.3f)
                    {
                        // Above c_fStartCurrentFract: counts start at the value for 0.001 and rise
                        // by 50 per step, 50 ms apart, until the measured current reaches fI or
                        // counts pass the value for fI plus 1000.
                        if (fI > c_fStartCurrentFract)
                        {
                            uVoxCalcCntsCur = clsVOX.uCalc_DAC_cnts(.001f);
                            uVoxCalcCntsMax = (ushort)(clsVOX.uCalc_DAC_cnts(fI) + 1000);

                            for (; uVoxCalcCntsCur < uVoxCalcCntsMax && !Program.m_bCancelTest; uVoxCalcCntsCur += 50)
                            {
                                Application.DoEvents();

                                if ((iError = iGet_ESD()) != eError.ERR_NONE || Program.m_bCancelTest)
                                {
                                    break;
                                }

                                if ((iError = iSet_vox_current(uVoxCalcCntsCur)) == eError.ERR_NONE)
                                {
                                    System.Threading.Thread.Sleep(50);
                                    if ((iError = iRead_current(out dCurrent)) == eError.ERR_NONE)
                                    {
                                        if (Program.clsFnc.m_bDeMagnetize)
                                        {
                                            clsLog.vLog_demag("iSet_current_250: Counts: " + uVoxCalcCntsCur.ToString() + ", I: " + dCurrent.ToString("N3"));
                                        }

                                        vShow_current(dCurrent, true, "");

                                        if ((float)dCurrent >= fI)
                                        {
                                            vRaise_status_event("  Set VOX: " + fI.ToString("N3") +
                                                ", Calc cnts: " + uVoxCalcCntsCur.ToString()
                                                + ", DAC: " + clsVOX.fGet_DAC_setting(fI, clsVOX.ModulesEnabled).ToString("N3"));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            ushort uIncVal;

                            // At or below c_fStartCurrentFract: steps of 10 counts for levels up
                            // to 0.02, otherwise 50.
                            if (fI <= 0.02)
                            {
                                uIncVal = 10;
                            }
                            else
                            {
                                uIncVal = 50;
                            }

                            // The first write is 5000 counts below m_u250ZeroCnts100mA; being
                            // under that point, the next value jumps to just below it. With 24000
                            // and step 10 it writes 19000, then 24000, 24010 and upward, reading
                            // current after each write from 24000 on.
                            uVoxCalcCntsCur = (ushort)(m_u250ZeroCnts100mA - 5000);
                            uVoxCalcCntsMax = (ushort)(clsVOX.uCalc_DAC_cnts(fI) + 1000);

                            while (uVoxCalcCntsCur <= uVoxCalcCntsMax && !Program.m_bCancelTest)
                            {
                                Application.DoEvents();

                                if ((iError = iGet_ESD()) != eError.ERR_NONE || Program.m_bCancelTest)
                                {
                                    break;
                                }

                                if ((iError = iSet_vox_current(uVoxCalcCntsCur)) == eError.ERR_NONE)
                                {
                                    if (uVoxCalcCntsCur < m_u250ZeroCnts100mA)
                                    {
                                        uVoxCalcCntsCur = (ushort)(m_u250ZeroCnts100mA - uIncVal);
                                        System.Threading.Thread.Sleep(100);
                                    }
                                    else
                                    {
                                        System.Threading.Thread.Sleep(50);

                                        if ((iError = iRead_current(out dCurrent)) == eError.ERR_NONE)
                                        {
                                            if (Program.clsFnc.m_bDeMagnetize)
                                            {
                                                clsLog.vLog_demag("iSet_current_250: Counts: " + uVoxCalcCntsCur.ToString() + ", I: " + dCurrent.ToString("N3"));
                                            }

                                            dCurrent = clsMMath.dScale_mAmp_to_Amp((ushort)(Program.s_clsIO.m_uIControl & 0xf), dCurrent);
                                            vShow_current(dCurrent, true, "");

                                            if ((float)dCurrent >= fI)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }

                                uVoxCalcCntsCur += (ushort)uIncVal;
                            }
                        }
                    }
                }
            }

            if (iError == eError.ERR_NONE && !Program.m_bCancelTest)
            {
                if ((iError = iRead_current(out m_dISet)) == eError.ERR_NONE)
                {
                    dCurrent = clsMMath.dScale_mAmp_to_Amp((UInt16)
                        (Program.s_clsIO.m_uIControl & 0xf), m_dISet);
                    vShow_current(dCurrent, true, "      Final current: ");
                }
            }

            return iError;
        }

        /// <summary>
        /// Trims the current after the voltage was lowered. It steps a target down from the present
        /// reading by 1% of dMaxI per pass, writes the matching IDAC value when it is below fIREF,
        /// reads current and status 100 ms later, and stops once UNDER is set with the
        /// sense-resistor bit clear on m_uUnderBitResetTimes consecutive passes. A current or
        /// stepped target below 20% of dMaxI ends with ERR_RESISTANCE_TOO_HI.
        /// </summary>
        private eError iLower_current(float fIREF, double dMaxI)
        {
            eError iError = eError.ERR_NONE;
            float fTmpIREF;
            UInt16 uSts;

            vRaise_status_event("  Lowering current");
            UInt16 uCount = 0;
            UInt16 uTries = Program.s_clsCfg.m_uUnderBitResetTimes;
            double dI, dInc;
            double dCurrent;

            if ((iError = iRead_current(out dCurrent)) == eError.ERR_NONE)
            {
                // The 1% step is worked out in the raw reading's units: dMaxI converted for the
                // present range, then times 0.01; a scaled maximum of 5000 gives a step of 50.
                dI = clsMMath.dScale_Amp_to_mAmp(Program.s_clsIO.m_uIControl, dMaxI);
                dI *= 0.01;
                // dInc is the target current handed to fCalc_IREF_from_I, starting one step below
                // the present reading.
                dInc = dCurrent - dI;
                dCurrent = clsMMath.dScale_mAmp_to_Amp(Program.s_clsIO.m_uIControl, dCurrent);
                vRaise_data_event(eMTODataType.MRD_I, dCurrent.ToString("N7"),
                    dCurrent);
                vRaise_status_event("    Lower current, start from: " + dCurrent.ToString("N7"));
                uCount = 0;

                // With m_uUnderBitResetTimes 0 the loop body never runs.
                while ((iError == eError.ERR_NONE) && !Program.m_bCancelTest &&
                    uCount < uTries)
                {
                    fTmpIREF = clsMMath.fCalc_IREF_from_I(dInc, fIREF);

                    // Only references below the caller's fIREF are written.
                    if (fTmpIREF < fIREF)
                    {
                        vRaise_status_event("    Setting IDAC to: " + fTmpIREF.ToString("N3") +
                            " (I = " + dInc.ToString("N7") + ")");

                        if ((iError = iSet_IDAC(fTmpIREF)) != eError.ERR_NONE)
                        {
                            vRaise_status_event("    Error Setting IDAC: " + iError);
                        }
                    }

                    System.Threading.Thread.Sleep(100);

                    if ((iError = iRead_current(out dCurrent)) == eError.ERR_NONE)
                    {
                        dCurrent = clsMMath.dScale_mAmp_to_Amp(Program.s_clsIO.m_uIControl,
                            dCurrent);

                        vRaise_data_event(eMTODataType.MRD_I, dCurrent.ToString("N7"),
                            dCurrent);
                        vRaise_status_event("    dI: " + dCurrent.ToString("N7"));
                    }
                    else
                    {
                        vRaise_status_event("    Error reading current: " + iError);
                    }

                    // The status read's result replaces the current-read error; a failure here
                    // ends the loop through its condition.
                    if ((iError = iGet_status(out uSts)) == eError.ERR_NONE)
                    {
                        vRaise_status_event("    Check UNDER to be reset, sts: 0x" + uSts.ToString("X"));
                        // UNDER set with the sense-resistor bit clear counts toward the required
                        // run; anything else restarts it.
                        if ((uSts & (UInt16)HardwareStsAndCtrl.UndervoltageBit) != 0 &&
                            (uSts & (UInt16)HardwareStsAndCtrl.SenseResistorBit) == 0)
                        {
                            if (++uCount >= uTries)
                            {
                                vRaise_status_event("    UNDER is reset and I-Sense is set.");
                                break;
                            }
                        }
                        else
                        {
                            uCount = 0;
                        }
                    }
                    else
                    {
                        vRaise_status_event("    Error reading status: " + iError);
                    }

                    if (dCurrent < dMaxI * c_dMinIPct)
                    {
                        vRaise_status_event("  Resistance too High, I = " + dCurrent.ToString("N7") +
                            ", MaxI = " + dMaxI.ToString("N7"));
                        iError = eError.ERR_RESISTANCE_TOO_HI;
                    }

                    // The target falls by one step per pass whatever the reading did.
                    dInc -= dI;
                    if (dInc < dMaxI * c_dMinIPct)
                    {
                        vRaise_status_event("  Resistance too High, I = " + dInc.ToString("N7") +
                            ", MaxI = " + dMaxI.ToString("N7"));
                        iError = eError.ERR_RESISTANCE_TOO_HI;
                        break;

                    }
                }
            }
            else
            {
                vRaise_status_event("    Error reading current: " + iError);
            }

            return iError;
        }

        /// <summary>
        /// Reads the current once, converts it to amps for the present range and rejects anything
        /// below 20% of dMaxI with ERR_RESISTANCE_TOO_HI; dMaxI 5 A needs at least 1.0 A.
        /// </summary>
        public eError iCheck_current(double dMaxI)
        {
            eError iError = eError.ERR_NONE;
            double dI;

            if ((iError = iRead_current(out dI)) == eError.ERR_NONE)
            {
                dI = clsMMath.dScale_mAmp_to_Amp(Program.s_clsIO.m_uIControl, dI);
                vShow_current(dI, true, "    Current: ");

                if (dI < dMaxI * c_dMinIPct)
                {
                    vShow_current(dI, false, "  Resistance too High, I = ");
                    iError = eError.ERR_RESISTANCE_TOO_HI;
                }
            }

            return iError;
        }

        /// <summary>
        /// Watches the positive voltage on mux input CH8 and the bipolar channel until its average
        /// changes by at least the configured minimum between compared blocks. Readings come in
        /// blocks of 30, and every other block is discarded. Once the mux switch succeeded, the
        /// saved mux is restored and the saved channel too unless it was Invalid, and the restore's
        /// result replaces the wait's own result.
        /// </summary>
        private eError iWait_for_volt_stable()
        {
            vRaise_status_event("  Waiting for voltage to stabilize.");
            eError iError;
            double dVolt = 0;
            double dPrevAverage;
            double dAverage;
            double dDeltaAvg;
            UInt16 uHalts;
            UInt16 uNumReads;
            UInt16 uCount = 0;

            UInt16 uMux = Program.s_clsIO.Mux;
            UInt16 uChannel = Program.s_clsIO.m_uChannel;
            vRaise_status_event("    Set VMux = 0x" +
                ((UInt16)ADCInputMuxSetup.CH8).ToString("X"));

            if ((iError = iSet_mux_input((UInt16)ADCInputMuxSetup.CH8)) == eError.ERR_NONE)
            {
                System.Threading.Thread.Sleep(100);
                vRaise_status_event("    Set channel 2, unipolar");

                if ((iError = iSet_channel((UInt16)ADCChannel.Bipolar)) == eError.ERR_NONE)
                {
                    bool bFirstTry, bFirstDelta, bVoltStabilizing;

                    bFirstDelta = true;
                    bVoltStabilizing = true;
                    bFirstTry = false;
                    uHalts = 0;
                    uNumReads = 0;
                    dAverage = double.MinValue;
                    double dSumVolt = 0;
                    dPrevAverage = double.MinValue;

                    // Each pass checks ESD first; an ESD or a cancel ends the wait.
                    while ((iError = iGet_ESD()) == eError.ERR_NONE && !Program.m_bCancelTest)
                    {
                        if ((iError = iRead_volt(out dVolt)) != eError.ERR_NONE)
                        {
                            // Up to five consecutive read failures are skipped; the sixth ends the
                            // wait.
                            if (++uCount <= 5)
                            {
                                continue;
                            }

                            vRaise_status_event("      Error: " + iError.ToString());
                            break;
                        }

                        uCount = 0;
                        vRaise_status_event("    Positive voltage = " + dVolt.ToString("N7"));

                        // Up to five consecutive readings at or below the configured minimum are
                        // skipped; the sixth ends the wait.
                        if (dVolt <= Program.s_clsCfg.uiGet_pos_volt_min_limit(Program.s_eMTOType))
                        {
                            if (++uHalts <= 5)
                            {
                                continue;
                            }

                            break;
                        }

                        uHalts = 0;
                        uNumReads++;
                        dSumVolt += dVolt;

                        if (uNumReads == 30)
                        {
                            // bFirstTry alternates: one block of 30 is averaged and compared, the
                            // next only clears the sums, so compared averages come from blocks one
                            // block apart.
                            if (!bFirstTry)
                            {
                                vRaise_status_event("    Sum: " + dSumVolt.ToString("N7"));
                                bFirstTry = true;
                                dPrevAverage = dAverage;
                                dAverage = dSumVolt / uNumReads;

                                if (dPrevAverage != double.MinValue)
                                {
                                    vRaise_status_event("    Prev Avg: " + dPrevAverage.ToString("N7") +
                                        ", Avg: " + dAverage.ToString("N7"));
                                    dDeltaAvg = dAverage - dPrevAverage;
                                    vRaise_status_event("    Avg diff: " + dDeltaAvg.ToString("N7"));

                                    // A rise on the very first comparison doesn't count; every
                                    // later comparison can end the wait.
                                    if (dDeltaAvg > 0 && bFirstDelta == true)
                                    {
                                        bVoltStabilizing = false;
                                    }
                                    else
                                    {
                                        bVoltStabilizing = true;
                                    }
                                    

                                    if (bVoltStabilizing && dDeltaAvg >= Program.s_clsCfg.m_dMinVoltDrop)
                                    {
                                        vRaise_status_event("  Voltage stable.");
                                        break;
                                    }

                                    bFirstDelta = false;
                                }
                                else
                                {
                                    vRaise_status_event("    Avg: " + dAverage.ToString("N7"));
                                }
                            }
                            else
                            {
                                bFirstTry = false;
                            }

                            uNumReads = 0;
                            dSumVolt = 0;
                        }
                    }
                    
                }

                iError = iSet_mux_input(uMux);

                if (iError == eError.ERR_NONE && uChannel != (UInt16)ADCChannel.Invalid)
                {
                    iError = iSet_channel(uChannel);
                }
            }

            return iError;
        }

        /// <summary>
        /// Lowers the supply until the measured positive voltage reaches the configured minimum for
        /// this type, if it is above it. MTO_250 models step counts down from m_uVOXCntsFinal by
        /// m_uVOXLowerVoltCnt and re-read the voltage after each step. Other models lower the
        /// setpoint from the measured value by 0.2 V per step, clamped to the target, and stop when
        /// the setpoint reaches it without re-reading. Example: 24.5 V with a 24 V target sets
        /// 24.3, 24.1 and 24.0.
        /// </summary>
        private eError iLower_voltage(out bool bVoltLowered)
        {
            vRaise_status_event("  Lowering voltage");
            eError iError;
            bVoltLowered = false;
            double dTargetPosV;
            double dDec, dPosV;
            UInt16 uLowerVoltValue;
            UInt16 uVoxCalcCntsCur = 0;

            if ((iError = iRead_pos_volt_ch2(out dPosV)) == eError.ERR_NONE)
            {
                dTargetPosV = Program.s_clsCfg.uiGet_pos_volt_min_limit(Program.s_eMTOType);
                vRaise_status_event("  Pos V: " + dPosV.ToString("N3"));

                if (dPosV > dTargetPosV)
                {
                    // Both flags are set before any step is written, so they read true even if the
                    // first write fails.
                    bVoltLowered = true;
                    m_bVicorAdjusted = true;
                    vRaise_status_event("  Lowering voltage to " + dTargetPosV.ToString ("N2") + "V");

                    if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                    {
                        uVoxCalcCntsCur = m_uVOXCntsFinal;
                        uLowerVoltValue = Program.s_clsCfg.m_uVOXLowerVoltCnt;

                        vRaise_status_event("    VOX counts to decrement by: " + uLowerVoltValue.ToString());
                        dDec = 0;
                    }
                    else
                    {
                        uLowerVoltValue = 0;
                        vRaise_status_event("    V decrement: " + c_dMinIPct.ToString("N3"));
                        dDec = c_dMinIPct;
                    }

                    while ((iError = iGet_ESD()) == eError.ERR_NONE && !Program.m_bCancelTest)
                    {
                        if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                        {
                            uVoxCalcCntsCur -= uLowerVoltValue;
                            vRaise_status_event("    Set VOX counts to " + uVoxCalcCntsCur.ToString());

                            if ((iError = iSet_vox_current(uVoxCalcCntsCur)) != eError.ERR_NONE)
                            {
                                break;
                            }
                        }
                        else
                        {
                            dPosV -= dDec;

                            if (dPosV < dTargetPosV)
                            {
                                dPosV = dTargetPosV;
                            }

                            vRaise_status_event("    Set voltage: " + dPosV.ToString("N3"));

                            if ((iError = iSet_voltage((float)dPosV)) != eError.ERR_NONE)
                            {
                                break;
                            }
                        }

                        // 50 ms between steps.
                        System.Threading.Thread.Sleep(50);

                        if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                        {
                            // Now read the current voltage
                            if ((iError = iRead_pos_volt_ch2(out dPosV)) != eError.ERR_NONE)
                            {
                                break;
                            }

                            vRaise_status_event("    Voltage read: " + dPosV.ToString("N3"));

                            if (dPosV <= dTargetPosV)
                            {
                                vRaise_status_event("    Done lowering voltage");
                                break;
                            }
                        }
                        else
                        {
                            if (dPosV <= dTargetPosV)
                            {
                                vRaise_status_event("    Done lowering voltage");
                                break;
                            }
                        }
                    }
                }
            }

            if (!bVoltLowered)
            {
                vRaise_status_event("  Voltage not lowered.");
            }

            return iError;
        }

        /// <summary>
        /// Ramps current toward dActualMaxI, the given maximum (or the demagnetize level on
        /// MTO_250) times m_dPctIToStopRampup percent. Formula mode derives each next target from
        /// the last reading or target; step mode adds fixed increments. After each write iWait_I
        /// waits for the target times dTargetIPct, and a not-high-enough result ends the ramp
        /// without error. m_bRampingUpI is set for the duration, and every exit passes through its
        /// reset.
        /// </summary>
        private eError iRamp_I(double dTargetI, double dMaxI, double dTargetIInc,
            double dTargetIPct, float fCurrentInc, float fValue, float fI, out double dI)
        {
            eError iError = eError.ERR_NONE;
            int i;
            UInt32 uiSlope;
            double dTargetIChk;
            bool bFirstStepDone = false;

            m_bRampingUpI = true;
            uiSlope = 0;
            dI = 0;
            double dActualMaxI;

            if (Program.s_eMTOType == eMTOType.MTO_250)
            {
                if (!Program.clsFnc.m_bDeMagnetize)
                {
                    dActualMaxI = dMaxI;
                }
                else
                {
                    dActualMaxI = Math.Abs(Program.clsRW.m_dDeMagILevel);
                }
            }
            else
            {
                dActualMaxI = dMaxI;
            }

            // Example: dMaxI 5 A with 95 percent stops the ramp at 4.75 A.
            dActualMaxI *= (Program.s_clsCfg.m_dPctIToStopRampup / 100.0);

            if (Program.s_clsCfg.m_bUseRampupFormula)
            {
                vRaise_status_event("  Ramping up current with formula.");
                UInt16 uTargetVolt;
                // Count bookkeeping for the counts-based variant: uTargetCnts starts from
                // m_uIStartCounts and grows by m_uNumCountsInc per pass.
                UInt16 uCounts = m_uIStartCounts;
                UInt16 uFinalCounts = clsMMath.uCalc_power_supply_volt(Program.clsFnc.fGet_max_current());
                UInt16 uTargetCnts = uCounts;

                if ((iError = iRead_current(out dI)) == eError.ERR_NONE)
                {
                    while (true)
                    {
                        Application.DoEvents();
                        if ((iError = iGet_ESD()) != eError.ERR_NONE || Program.m_bCancelTest) break;
                        // On 250 hardware the 250 status is polled on each pass, and a lost
                        // interlock aborts the ramp with ERR_HW_ABORT_INTERLOCK.
                        if (Program.bIs_MTO250())
                        {
                            Program.clsRW.vRequest_250_status();
                            if (!Program.s_clsIO.m_b250InterLock)
                            {
                                iError = eError.ERR_HW_ABORT_INTERLOCK;
                                break;
                            }
                        }

                        if (Program.s_eMTOType == eMTOType.MTO_250)
                        {
                            if (Program.s_clsCfg.m_bUseCounts)
                            {
                                // A negative target puts iWait_I into slope mode: it waits for the
                                // current to rise faster than the minimum slope instead of for a
                                // level.
                                dTargetI = -1;
                                uTargetCnts += Program.s_clsCfg.m_uNumCountsInc;
                                vRaise_status_event("  uTargetCnts = " + uTargetCnts.ToString());
                                vRaise_status_event("    uFinalCounts = " + uFinalCounts.ToString() +
                                    ", uCounts = " + uCounts.ToString());
                                vRaise_status_event("    m_dPctRemainingI50A = " +
                                    Program.s_clsCfg.m_dPctRemainingI50A.ToString());
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(50);
                                double tempdI;
                                if ((iError = iRead_current(out tempdI)) == eError.ERR_NONE)
                                {
                                    dI = tempdI;
                                }

                                // Base for the next target: the old target if the reading lags it,
                                // else the reading plus 0.1 on the 1 A range or plus 1 otherwise,
                                // capped at the maximum.
                                if (dI < dTargetI) tempdI = dTargetI;
                                else if ((Program.s_clsIO.Ctrl & 0x0f) == (UInt16)ISenseGain.Gain1A) tempdI = dI + 0.1;
                                else tempdI = dI + 1;
                                
                                if (tempdI > dActualMaxI)
                                {
                                    tempdI = dActualMaxI;
                                }
                                vRaise_status_event("Calculating target I");
                                vRaise_status_event("    dI = " + dI.ToString("N3") + ", dTempI = " + tempdI.ToString("N3") +
                                    ", dActualMaxI = " + dActualMaxI.ToString("N3") + ", dTargetI = " + dTargetI.ToString("N3"));
                                vRaise_status_event("    Program.s_clsCfg.m_dPctRemainingI50A = " +
                                    Program.s_clsCfg.m_dPctRemainingI50A.ToString("N3") + ", Program.s_clsCfg.m_dPctMaxI50A = " +
                                    Program.s_clsCfg.m_dPctMaxI50A.ToString("N3"));

                                // Next target = base + remaining fraction × (max − old target) +
                                // max fraction × max, capped. Example: reading 2, old target 1.5,
                                // max 4.75, fractions 0.1 and 0.05: base 3, plus 0.325, plus
                                // 0.2375 gives 3.5625.
                                dTargetI = tempdI + (Program.s_clsCfg.m_dPctRemainingI50A)
                                    * (dActualMaxI - dTargetI)
                                    + (Program.s_clsCfg.m_dPctMaxI50A) * dActualMaxI;
                                if (dTargetI > dActualMaxI)
                                {
                                    dTargetI = dActualMaxI;
                                }
                                
                                vRaise_status_event("@@@@@@@ dTarget: " + dTargetI.ToString("N5"));
                                vRaise_status_event("       dI: " + dI.ToString() +
                                    ", dActualMaxI: " + dActualMaxI.ToString("N5") + ", dTempI: " + tempdI.ToString("N5"));
                            }
                        }
                        else
                        {
                            // Other types move a fraction of the remaining gap plus a fraction of
                            // the maximum on each pass; target 1, max 4.75 and fractions 0.2 and
                            // 0.02 give 1 + 0.75 + 0.095 = 1.845.
                            dTargetI += Program.s_clsCfg.m_dPctRemainingI10A * (dActualMaxI - dTargetI)
                                + Program.s_clsCfg.m_dPctMaxI10A * dActualMaxI;
                        }
                        
                        if (Program.s_eMTOType == eMTOType.MTO_250)
                        {
                            if (Program.s_clsCfg.m_bUseCounts)
                            {
                                vRaise_status_event("  Set VOX: " + uTargetCnts.ToString());

                                if ((iError = iSet_vox_current(uTargetCnts)) != eError.ERR_NONE)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // Counts for the new target are kept in m_uVOXCntsFinal;
                                // iLower_voltage later steps down from them.
                                m_uVOXCntsFinal = clsMMath.uCalc_power_supply_volt((float)dTargetI);
                                uTargetVolt = m_uVOXCntsFinal;
                                vRaise_status_event("  Set VOX: " + dTargetI.ToString("N3") +
                                    ", Calc cnts: " + uTargetVolt.ToString() + ", Actual Cnts: " + m_uVOXCntsFinal.ToString()
                                    + ", DAC: " + clsVOX.fGet_DAC_setting((float)dTargetI, clsVOX.ModulesEnabled).ToString("N3"));

                                // Check if Vox counts are maxed out
                                if (m_uVOXCntsFinal == 0)
                                {
                                    vRaise_status_event("Dac counts are too high (" + clsVOX.s_uiCalcCnts.ToString() + "). Stop rampup.");
                                    // A zero conversion ends the ramp with ERR_NONE; the caller
                                    // sees the current reached so far.
                                    break;
                                }

                                if ((iError = iSet_vox_current(m_uVOXCntsFinal)) != eError.ERR_NONE)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // The IDAC value scales fI by the target's share of the maximum
                            // current; a target of 2.5 out of 5 A with fI 2.5 writes 1.25.
                            fValue = (float)(dTargetI / Program.clsFnc.fGet_max_current()) * fI;
                            vRaise_status_event("  Set I: " + dTargetI.ToString("N3") +
                                ", " + fValue.ToString());

                            if ((iError = iSet_IDAC(fValue)) != eError.ERR_NONE)
                            {
                                break;
                            }
                        }

                        // The wait accepts the target times dTargetIPct, for example 90% of it.
                        dTargetIChk = dTargetI * dTargetIPct;

                        vRaise_status_event("  Target I: " + dTargetI.ToString("N7") +
                            ", check for: " + dTargetIChk.ToString("N7"));
                        if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250 && Program.clsFnc.m_bDeMagnetize)
                        {
                            clsLog.vLog_demag("       Target I: " + dTargetIChk.ToString("N3"));
                        }

                        if ((iError = iWait_I(dTargetIChk, dActualMaxI, ref uiSlope, out dI, true)) !=
                                eError.ERR_NONE)
                        {
                            if (iError == eError.ERR_HW_I_NOT_HIGH_ENOUGH)
                            {
                                // BCAD-88
                                iError = eError.ERR_NONE;
                            }

                            break;
                        }

                        vShow_current(dI, true, "");

                        if (Program.s_eMTOType == eMTOType.MTO_250)
                        {
                            if (Program.clsFnc.m_bDeMagnetize)
                            {
                                clsLog.vLog_demag("       Reached I: " + dI.ToString("N3"));
                            }

                            // MTO_250 stops when the reading or the target reaches the maximum;
                            // otherwise it refreshes the correction factor from the counts sent
                            // and the raw counts for the measured current.
                            if (dI >= dActualMaxI || dTargetI >= dActualMaxI)
                            {
                                vRaise_status_event("  Done Ramp up I: dTargetIChk=" +
                                    dTargetIChk.ToString("N5") + ", fValue=" +
                                    fValue.ToString() + ", fI=" +
                                    fI.ToString() + ", dI=" + dI.ToString("N5") + 
                                    ", dActualMaxI=" + dActualMaxI.ToString("N5"));
                                break;
                            }

                            ushort uVoxCalcCntsRaw = clsVOX.uCalc_DAC_cnts_raw((float)dI);
                            m_uVOXStartICntsRaw = clsVOX.uCalc_DAC_cnts_raw((float)dTargetI);
                            clsVOX.s_fCorrFact = (float)m_uVOXCntsFinal / (float)uVoxCalcCntsRaw;

                            vRaise_status_event("Correction factor: " + clsVOX.s_fCorrFact.ToString("N3"));
                            vRaise_status_event("    VOX m_uVOXCntsFinal (calc): " + m_uVOXCntsFinal.ToString() +
                                    ", dTargetI: " + dTargetI.ToString("N3"));
                            vRaise_status_event("    VOX uVoxCalcCnts (raw): " + uVoxCalcCntsRaw.ToString() +
                                ", I: " + dI.ToString("N3"));
                        }
                        else if (dI >= dActualMaxI || dTargetI > dActualMaxI)
                        {
                            vRaise_status_event("  Done Ramp up I: dTargetIChk=" +
                                dTargetIChk.ToString("N5") + ", fValue=" +
                                fValue.ToString() + ", fI=" +
                                fI.ToString() + ", dI=" + dI.ToString("N5")
                                + ", dActualMaxI=" + dActualMaxI.ToString("N5"));
                            break;
                        }
                    }
                }
            }
            else
            {
                dTargetIChk = 0;
                vRaise_status_event("  Ramping up current with steps.");

                // The step count comes from configuration; on MTO_250 the Gain310mA and Gain50
                // ranges use 75 steps instead.
                UInt16 uStepsRampup = Program.s_clsCfg.uGet_current_rampup_steps(Program.s_clsCfg.m_strCurrentLevel, Program.s_eMTOType);
                if (Program.s_eMTOType == eMTOType.MTO_250)
                {
                    if (Program.s_clsIO.m_uIControl == (UInt16)ISenseGain.Gain310mA || Program.s_clsIO.m_uIControl == (UInt16)ISenseGain.Gain50)
                    {
                        uStepsRampup = 75;
                    }
                }

                // Runs uStepsRampup + 1 passes, index 0 through uStepsRampup inclusive.
                for (i = 0; i <= uStepsRampup; i++)
                {
                    Application.DoEvents();
                    if ((iError = iGet_ESD()) != eError.ERR_NONE || Program.m_bCancelTest) break;
                    fValue += fCurrentInc;
                    dTargetI += dTargetIInc;

                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        vRaise_status_event("  Set VOX: " + fValue.ToString("N3") + ", " +
                            clsMMath.uCalc_power_supply_volt(fValue).ToString() + ", DAC: " +
                            clsVOX.fGet_DAC_setting(fValue, clsVOX.ModulesEnabled).ToString("N3"));

                        // Check if Vox counts are maxed out
                        if (clsVOX.uCalc_DAC_cnts(fValue) == 0)
                        {
                            vRaise_status_event("Dac counts are too high (" + clsVOX.s_uiCalcCnts.ToString() + "). Stop rampup.");
                            break;
                        }

                        // On MTO_250 the stepped value goes through iSet_voltage, so
                        // uCalc_power_supply_volt converts it to counts.
                        if ((iError = iSet_voltage(fValue)) != eError.ERR_NONE)
                        {
                            break;
                        }
                    }
                    else
                    {
                        vRaise_status_event("  Set I: " + fValue.ToString("N3") + ", " +
                            clsMMath.uCalc_IREF(fValue).ToString());

                        // Once the reference reaches fI it is clamped to fI for one pass, and the
                        // pass after that stops. Example: start 0.25, fI 2.5 and 9 steps of 0.25:
                        // the value reaches about 2.5 on the ninth pass, and the tenth stops
                        // before writing.
                        if (fValue >= fI)
                        {
                            if (!bFirstStepDone)
                            {
                                fValue = fI;
                                bFirstStepDone = true;

                                vRaise_status_event("  DAC setting at max value (" + fValue.ToString("N2") + ")");
                            }
                            else
                            {
                                vRaise_status_event("  Stop at step: " + i.ToString() +
                                    ", DAC setting (" + fValue.ToString("N2") + ") > max (" +
                                    fI.ToString("N2") + ")");
                                break;
                            }

                        }

                        if ((iError = iSet_IDAC(fValue)) != eError.ERR_NONE)
                        {
                            break;
                        }
                    }

                    dTargetIChk = dTargetI * dTargetIPct;
                    vRaise_status_event("  Target I: " + dTargetI.ToString("N7") +
                        ", check for: " + dTargetIChk.ToString("N7"));
                    if ((iError = iWait_I(dTargetIChk, dActualMaxI, ref uiSlope,
                        out dI, true)) != eError.ERR_NONE)
                    {
                        if (iError == eError.ERR_HW_I_NOT_HIGH_ENOUGH)
                        {
                            // BCAD-88
                            iError = eError.ERR_NONE;
                        }

                        break;
                    }

                    vShow_current(dI, true, "");

                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        if (dI >= dActualMaxI)
                        {
                            vRaise_status_event("  Stop at step: " + i.ToString() + ", I > max");
                            vRaise_status_event("  Done Ramp up I: dTargetIChk=" +
                                dTargetIChk.ToString("N5") + ", fValue=" +
                                    fValue.ToString() + ", fI=" +
                                    fI.ToString() + ", dI=" + dI.ToString("N5") +
                                    ", dActualMaxI=" + dActualMaxI.ToString("N5"));
                            break;
                        }

                        // MTO_250 has already done its own stop check and skips the general one
                        // below.
                        continue;
                    }

                    if (dI >= dActualMaxI)
                    {
                        vRaise_status_event("  Stop at step: " + i.ToString() + ", I > max");
                        break;
                    }
                }

                vRaise_status_event("  Done Ramp up I: dTargetIChk=" +
                    dTargetIChk.ToString("N5") + ", fValue=" +
                    fValue.ToString() + ", fI=" +
                    fI.ToString() + ", dI=" + dI.ToString("N5") +
                    ", dActualMaxI=" + dActualMaxI.ToString("N5"));
            }

            m_bRampingUpI = false;

            return iError;
        }

        /// <summary>
        /// Waits for the current, read continuously and converted to amps, to reach dTargetI
        /// (rising) or fall below it (not rising). A crossing ends the wait only if the slope
        /// between the last two reads isn't too steep; otherwise reading goes on. A negative target
        /// instead waits for a read-to-read slope above m_dRampupIMinSlope. Zero readings over 2 s,
        /// a sluggish average slope, low supply voltage, ESD or cancel end it with errors.
        /// uiElapsedTime returns the total wait in ms; its incoming value is not used.
        /// </summary>
        public eError iWait_I(double dTargetI, double dMaxI, ref UInt32 uiElapsedTime, out double dI, bool bRising)
        {
            eError iError = eError.ERR_NONE;
            const UInt16 uiAvgCount = 30;

            vRaise_status_event("iWait_I(): dTargetI = " + dTargetI.ToString("N3") +
                ", dMaxI = " + dMaxI.ToString("N3"));
            vShow_current(dTargetI, false, "  iWait_I(), Target I: ");

            DateTime dtStart;
            DateTime dtFirstCheck;
            DateTime dtNow;
            DateTime dtPrev;
            DateTime dt;
            double dPosV;
            double dSlope;
            double dGoodRead;
            double dAvg1;
            double dAvg2;
            double dITime;
            double dPrevI;
            UInt32 uiElapsedTimeTmp;
            UInt32 uiSlopeCheckElapsedTime;
            UInt32 uiReadElapsedTime;
            UInt32 uiADCStatus;
            bool bEndWait;
            bool bRisingTooFast;
            UInt16 uiSlopeReadElapsedTime;
            UInt16 uiBadReads;
            UInt16 uErrCnt;
            UInt16 uMaxReadsToReachTarget;
            UInt16 uiMaxSlopeTrys;
            UInt16 uiPrintCount;
            UInt16 uNegSlope = 0;

            dI = double.MinValue;
            uiElapsedTimeTmp = 0;
            uiSlopeCheckElapsedTime = 0;
            dtStart = DateTime.Now;
            dtFirstCheck = DateTime.Now;
            dt = DateTime.Now;
            bRisingTooFast = false;
            // Retry budgets are half the configured timeouts, and each retry follows a 2000 ms
            // stretch; a zero-current timeout of 20 allows 10 retries.
            uMaxReadsToReachTarget = (UInt16)(Program.s_clsCfg.m_uiRampupZeroTimeOut / 2);

            if (bRising)
            {
                uiMaxSlopeTrys = (UInt16)(Program.s_clsCfg.m_uiRampupMinSlopTimeOut / 2);
            }
            else
            {
                // A falling wait gets one slope retry before failing.
                uiMaxSlopeTrys = 1;
            }

            dtNow = DateTime.MinValue;
            dtPrev = DateTime.MinValue;
            dGoodRead = 0;
            uiSlopeReadElapsedTime = 0;
            dAvg2 = double.MinValue;
            dAvg1 = double.MinValue;
            dPrevI = double.MinValue;
            bEndWait = false;
            uiBadReads = 0;
            uErrCnt = 0;
            dITime = 1;
            uiPrintCount = 0;

            while ((iError = iGet_ESD()) == eError.ERR_NONE && !Program.m_bCancelTest)
            {
                // dPrevI is double.MinValue on the first pass, which keeps the slope code below
                // from running until two reads exist.
                dPrevI = dI;

                if ((iError = iRead_current(out dI)) != eError.ERR_NONE)
                {
                    break;
                }

                dI = clsMMath.dScale_mAmp_to_Amp(Program.s_clsIO.m_uIControl, dI);

                // BCAD-140
                if (++uiPrintCount >= 5)
                {
                    vShow_current(dI, true, "");
                    uiPrintCount = 0;
                }

                dtPrev = dtNow;
                dtNow = DateTime.Now;
                vShow_current(dI, false, "    I(" + uiSlopeReadElapsedTime.ToString() + "): ");

                if (dTargetI >= 0)
                {
                    if (((bRising && dI >= dTargetI) || (!bRising && dI < dTargetI)) &&
                        dPrevI != double.MinValue && dtPrev != DateTime.MinValue)
                    {
                        uiReadElapsedTime = (UInt32)((dtNow.Ticks - dtPrev.Ticks) / TimeSpan.TicksPerMillisecond);
                        dITime = uiReadElapsedTime / 1000.0;
                        // Slope in amps per second between the two latest reads.
                        dSlope = (dI - dPrevI) / dITime;
                        vRaise_status_event("    Final slope(dt: " + dITime.ToString("N7") + "): " + dSlope.ToString("N7"));

                        if (bRising)
                        {
                            bRisingTooFast = false;

                            // The stricter 'last' limit applies when the target is the range
                            // maximum or the reading already reaches dMaxI.
                            if (dTargetI == Program.clsFnc.fGet_max_current() || dI >= dMaxI)
                            {
                                vRaise_status_event("    Check current rising too fast > " +
                                    Program.s_clsCfg.m_dIRisingTooFastLast.ToString("N4"));

                                if (!(dSlope > Program.s_clsCfg.m_dIRisingTooFastLast))
                                {
                                    break;
                                }

                                bRisingTooFast = true;
                                vRaise_status_event("    Current rising too fast");
                            }
                            else
                            {
                                vRaise_status_event("    Check current rising too fast > " +
                                    Program.s_clsCfg.m_dIRisingTooFast.ToString("N4"));

                                if (!(dSlope > Program.s_clsCfg.m_dIRisingTooFast))
                                {
                                    break;
                                }

                                vRaise_status_event("    Current rising too fast");
                                bRisingTooFast = true;
                            }
                        }
                        else
                        {
                            // A falling wait ends at the crossing unless the slope is below -1.
                            if (!(dSlope < -1))
                            {
                                break;
                            }

                            vRaise_status_event("    Current falling too fast");
                        }
                    }
                }
                else if (dPrevI != double.MinValue && dtPrev != DateTime.MinValue && !bRisingTooFast)
                {
                    uiReadElapsedTime = (UInt32)((dtNow.Ticks - dtPrev.Ticks) / TimeSpan.TicksPerMillisecond);
                    dITime = uiReadElapsedTime / 1000.0;
                    dSlope = (dI - dPrevI) / dITime;
                    vRaise_status_event("    Final slope(dt: " + dITime.ToString("N7") + "): " + dSlope.ToString("N7"));

                    if (dSlope > Program.s_clsCfg.m_dRampupIMinSlope)
                    {
                        break;
                    }
                }

                // Only an exact zero counts as no current; the 2000 ms clock restarts on any
                // non-zero reading.
                if (dI == 0)
                {
                    // Check if we have been reading zero current for too long
                    uiElapsedTimeTmp = (UInt32)((DateTime.Now.Ticks - dt.Ticks) / TimeSpan.TicksPerMillisecond);

                    if (uiElapsedTimeTmp > 2000)
                    {
                        uiSlopeReadElapsedTime = 0;

                        // A failing ADC status read ends the wait with that error.
                        if ((iError = Program.s_clsIO.iReadADC(RegisterSelect.STATUS, out uiADCStatus)) == eError.ERR_NONE)
                        {
                            vRaise_status_event("      ADC Status: 0x" + uiADCStatus.ToString("X"));
                        }
                        else
                        {
                            vRaise_status_event("      ERROR: Read ADC Status: " + iError.ToString());
                            break;
                        }

                        if (Program.s_eMTOType != eMTOType.MTO_250)
                        {
                            if ((iError = iRead_pos_volt_ch2(out dPosV)) != eError.ERR_NONE)
                            {
                                vRaise_status_event("      Error reading PosV: " + iError.ToString());
                                break;
                            }

                            vRaise_status_event("      PosV: " + dPosV.ToString("N7"));

                            // A low positive voltage must be seen twice, 50 ms apart, before
                            // ERR_VOLT_TOO_LOW is returned.
                            if (dPosV < Program.s_clsCfg.m_dMinPosVolt)
                            {
                                System.Threading.Thread.Sleep(50);

                                if ((iError = iRead_pos_volt_ch2(out dPosV)) == eError.ERR_NONE)
                                {
                                    vRaise_status_event("      PosV: " + dPosV.ToString("N7"));

                                    if (dPosV < Program.s_clsCfg.m_dMinPosVolt)
                                    {
                                        vRaise_status_event("      ERROR: " + iError.ToString());
                                        iError = eError.ERR_VOLT_TOO_LOW;
                                        break;
                                    }
                                }
                            }
                        }

                        vRaise_status_event("    No current timeout, Retries: " + uErrCnt.ToString());

                        // With 10 allowed retries, about 20 s of zero readings ends the wait with
                        // ERR_VICOR_FAIL_I_RAMPUP.
                        if (++uErrCnt >= uMaxReadsToReachTarget)
                        {
                            vRaise_status_event("    ERROR: No current");
                            iError = eError.ERR_VICOR_FAIL_I_RAMPUP;
                            break;
                        }

                        dt = DateTime.Now;
                    }
                }
                else
                {
                    uErrCnt = 0;

                    if (uiElapsedTimeTmp != 0 && uiSlopeReadElapsedTime == 0)
                    {
                        // This is an edge case where current was zero and rose a little bit
                        // and now went back to zero => timer wasn't supposed to start
                        uiElapsedTimeTmp = 0;
                        dtFirstCheck = DateTime.Now;
                    }

                    dt = DateTime.Now;
                }

                // Readings accumulate into windows of 30 whose averages are compared.
                dGoodRead += dI;

                // Each window of 30 reads yields one average; the first only seeds the comparison,
                // and slopes start with the second.
                if (++uiSlopeReadElapsedTime == uiAvgCount)
                {
                    if (!bEndWait)
                    {
                        // Calculate the average
                        dAvg2 = dAvg1;
                        dAvg1 = dGoodRead / uiSlopeReadElapsedTime;

                        if (dAvg2 != double.MinValue)
                        {
                            vRaise_status_event("    Prev Avg: " + dAvg2.ToString("N7") +
                                ", Avg: " + dAvg1.ToString("N7"));
                        }
                        else
                        {
                            vRaise_status_event("    Avg: " + dAvg1.ToString("N7"));
                        }
                    }

                    // Window-to-window slope: the change in average divided by dITime, which
                    // counts windows here (1, or 2 after a skipped window), compared against the
                    // minimum slope.
                    if ((dAvg2 != double.MinValue) && (dAvg1 != 0) && !bEndWait)
                    {
                        // Check if the slope is nice and smooth
                        dSlope = (dAvg1 - dAvg2) / dITime;
                        vRaise_status_event("    Slope(dT:" + dITime.ToString("N2") + ") :" + dSlope.ToString("N7"));
                        vRaise_status_event("    Min Slope:" + Program.s_clsCfg.m_dRampupIMinSlope.ToString("N7"));
                        dITime = 1;
                        uiSlopeCheckElapsedTime = (UInt32)((DateTime.Now.Ticks - dtFirstCheck.Ticks) /
                            TimeSpan.TicksPerMillisecond);
                        vRaise_status_event("    Elapsed time: " + uiSlopeCheckElapsedTime.ToString());

                        if ((bRising && dSlope < Program.s_clsCfg.m_dRampupIMinSlope) || (!bRising && dSlope > -Program.s_clsCfg.m_dRampupIMinSlope))
                        {
                            if (bRising && dSlope < 0)
                            {
                                uNegSlope++;
                                vRaise_status_event("    Neg slope: " + dSlope.ToString("N7") + ", uRisingWithNegSlope: " + uNegSlope.ToString());
                            }

                            // A weak slope counts as a failure only once it has lasted over 2000
                            // ms since the last good window.
                            if (uiSlopeCheckElapsedTime > 2000)
                            {
                                if (bRising)
                                {
                                    // Current isn't taking off
                                    vRaise_status_event("    Current not rising, slope: " + dSlope.ToString("N7"));

                                    vRaise_status_event("      Setting up current again.");

                                    if (Program.s_eMTOType != eMTOType.MTO_250)
                                    {
                                        if ((iError = iRead_pos_volt_ch2(out dPosV)) != eError.ERR_NONE)
                                        {
                                            vRaise_status_event("      Error reading PosV: " + iError.ToString());
                                            break;
                                        }

                                        vRaise_status_event("      PosV: " + dPosV.ToString("N7"));

                                        if (dPosV < Program.s_clsCfg.m_dMinPosVolt)
                                        {
                                            System.Threading.Thread.Sleep(50);

                                            if ((iError = iRead_pos_volt_ch2(out dPosV)) == eError.ERR_NONE)
                                            {
                                                vRaise_status_event("      PosV: " + dPosV.ToString("N7"));

                                                if (dPosV < Program.s_clsCfg.m_dMinPosVolt)
                                                {
                                                    vRaise_status_event("      ERROR: " + iError.ToString());
                                                    iError = eError.ERR_VOLT_TOO_LOW;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            vRaise_status_event("      Retries: " + uiBadReads.ToString());

                                            // A rising wait fails when uiMaxSlopeTrys is used up
                                            // or when negative-slope windows exceed
                                            // m_uiRisingIWithNegSlopeRetries; otherwise the next
                                            // window's average is skipped.
                                            if (++uiBadReads >= uiMaxSlopeTrys || uNegSlope > Program.s_clsCfg.m_uiRisingIWithNegSlopeRetries)
                                            {
                                                // Detect case that current wasn't able to go above the minimum value
                                                iError = eError.ERR_HW_I_NOT_HIGH_ENOUGH;
                                                vRaise_status_event("      ERROR: " + iError.ToString());
                                                break;
                                            }

                                            bEndWait = true;
                                        }
                                    }
                                    else // 50 A board
                                    {
                                        vRaise_status_event("      Retries: " + uiBadReads.ToString());

                                        if (++uiBadReads >= uiMaxSlopeTrys)
                                        {
                                            // Detect case that current wasn't able to go above the minimum value
                                            iError = eError.ERR_HW_I_NOT_HIGH_ENOUGH;
                                            vRaise_status_event("      ERROR: " + iError.ToString());
                                            break;
                                        }

                                        bEndWait = true;
                                    }
                                }
                                else
                                {
                                    vRaise_status_event("    Current not falling, slope: " + dSlope.ToString("N7"));
                                    vRaise_status_event("      Retries: " + uiBadReads.ToString());

                                    if (++uiBadReads >= uiMaxSlopeTrys)
                                    {
                                        iError = eError.ERR_HW_I_NOT_HIGH_ENOUGH;
                                        vRaise_status_event("      ERROR: " + iError.ToString());
                                        break;
                                    }

                                    bEndWait = true;
                                }
                            }
                        }
                        else
                        {
                            vRaise_status_event("    Slope OK.");
                            dtFirstCheck = DateTime.Now;
                            // A good window resets the bad-slope count and its 2-second clock.
                            uiBadReads = 0;
                        }
                    }
                    else if (bEndWait)
                    {
                        // A skipped window leaves both averages as they were and widens the next
                        // slope's divisor by one window.
                        vRaise_status_event("    Skipped average");
                        bEndWait = false;
                        dITime += 1;
                    }

                    // Reset for next measurement set
                    uiSlopeReadElapsedTime = 0;
                    dGoodRead = 0;
                }

                Application.DoEvents();
            }

            uiElapsedTime = (UInt32)((DateTime.Now.Ticks - dtStart.Ticks) / TimeSpan.TicksPerMillisecond);
            vRaise_status_event("    Elapsed time: " + uiElapsedTime.ToString());
            vRaise_status_event("    iWait_I Return: " + iError.ToString());

            return iError;
        }

        /// <summary>
        /// Puts uGain into the control word's gain bits: bits 4, 6 and 7 are cleared (mask 0xff2f)
        /// and uGain is ORed in, then m_uVoltGain records it for scaling. Unlike iSet_volt_ref_gain
        /// it never keeps an existing bit on MTO_250.
        /// </summary>
        public eError iSet_volt_ref_gain_specific(UInt16 uGain)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                UInt16 uCtrl = (UInt16)(Program.s_clsIO.Ctrl & 0xff2f);
                uCtrl |= uGain;
                Program.s_clsIO.m_uVoltGain = uGain;
                iError = Program.s_clsIO.iSend(Registers.CurrCtrl, uCtrl, true);
            }

            return iError;
        }

        /// <summary>
        /// Sets the voltage gain for the present channel. On MTO_250 the existing bit 4 (unipolar)
        /// or bit 7 (other channels) is kept while the other of the two is cleared along with bit
        /// 6, then uGain is added; other types replace bits 4, 6 and 7 with uGain. Example: MTO_250
        /// unipolar with Ctrl 0x0090 and gain 0x40 sends 0x0050. m_uVoltGain stores uGain alone.
        /// </summary>
        public eError iSet_volt_ref_gain(UInt16 uGain)
        {
            eError iError;
            UInt16 uCtrl = 0;
            UInt16 uExistingGain = 0;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                if (Program.s_eMTOType == eMTOType.MTO_250)
                {
                    vRaise_status_event("    Program.s_clsIO.Ctrl now = 0x" + Program.s_clsIO.Ctrl.ToString("X") +
                        ", Set gain to = 0x" + uGain.ToString("X") + ", Channel = " + Program.s_clsIO.m_uChannel.ToString());
                    if(Program.s_clsIO.m_uChannel == (UInt16)(ADCChannel.Unipolar))
                    {
                        uExistingGain =(UInt16) (Program.s_clsIO.Ctrl & 0x0010);
                    }
                    else
                    {
                        uExistingGain = (UInt16)(Program.s_clsIO.Ctrl & 0x0080);
                    }
                    uCtrl = (UInt16)(Program.s_clsIO.Ctrl & 0xff2f);
                    uCtrl |= (UInt16)(uGain | uExistingGain);
                    vRaise_status_event("    Existing gain = 0x" + uExistingGain.ToString("X"));
                }
                else
                {
                    uCtrl = (UInt16)(Program.s_clsIO.Ctrl & 0xff2f);
                    uCtrl |= uGain;
                }
                Program.s_clsIO.m_uVoltGain = uGain;
                iError = Program.s_clsIO.iSend(Registers.CurrCtrl, uCtrl, true);
            }

            vRaise_status_event("    Program.s_clsIO.Ctrl = 0x" + Program.s_clsIO.Ctrl.ToString("X") +
                ", value set = 0x" + uCtrl.ToString("X"));
            return iError;
        }

        /// <summary>
        /// Turns the test lamp on or off. On 250 hardware it uses the dedicated 250 lamp command
        /// and is skipped entirely during demagnetize; other hardware sends the lamp bits from 30A
        /// table entry 30 (and 31 for version 784 or lower) through iSend_lamp_cmd, and MWA models
        /// also toggle the beacon. m_bTestLampOn follows the request, so later relay words keep or
        /// drop the lamp bit.
        /// </summary>
        public eError iTurn_on_test_lamp(bool bOnOff)
        {
            clsLog.vLog("iTurn_on_test_lamp: " + bOnOff.ToString ());

            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                UInt32 uiVRly = Program.s_clsIO.VRly;

                if (Program.bIs_MTO250())
                {
                    if (!Program.clsFnc.m_bDeMagnetize)
                    {
                        if (bOnOff)
                        {
                            uiVRly = (UInt32)VoxRly.HighVoxRelayA;
                        }
                        else
                        {
                            uiVRly = ~((UInt32)VoxRly.HighVoxRelayA);
                        }

                        m_bTestLampOn = bOnOff;
                        Program.s_clsIO.eSend_250_testlamp(bOnOff);
                    }
                }
                else
                {
                    uiVRly = (UInt32)(Program.clsXFD.m_uVRly30A[30] << 16);

                    if (Program.s_uMTOVersion <= 784)
                    {
                        uiVRly |= (UInt32)(Program.clsXFD.m_uVRly30A[31] << 16);
                    }

                    m_bTestLampOn = bOnOff;
                    // The lamp command's result is what the caller gets; a beacon failure below is
                    // only logged.
                    iError = Program.s_clsIO.iSend_lamp_cmd(bOnOff, uiVRly, false);

                    if (Program.s_eMTOModel == eMTOModel.MODEL_MWA)
                    {
                        clsLog.vLog("Turning on beacon.");

                        // The MWA helper is created on first use and kept in Program.s_clsMWA.
                        if (Program.s_clsMWA == null)
                        {
                            Program.s_clsMWA = new clsMWA(Program.s_bInstrument);
                        }

                        clsLog.vLog("Turning on beacon.");
                        if (!Program.s_clsMWA.bToggle_beacon(bOnOff))
                        {
                            clsLog.vLog("Failed to turn on/off beacon, error: " + Program.s_clsMWA.Error);
                        }
                    }
                }
            }

            vRaise_sts_reg_event(Program.s_clsIO.Inp);

            return iError;
        }

        /// <summary>
        /// Remote lamp: the 250 model sends state 1 or 0 through its lamp command; other models
        /// send the relay bit from 30A table entry 31 in the high word.
        /// </summary>
        public eError iTurn_on_remote_lamp(bool bOnOff)
        {
            eError iError = eError.ERR_NONE;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                {
                    if (!bOnOff)
                    {
                        iError = Program.s_clsIO.eSend_250_remotelamp(0);
                    }
                    else
                    {
                        iError = Program.s_clsIO.eSend_250_remotelamp(1);
                    }
                }
                else
                {
                    UInt32 uiVRly = (UInt32)(Program.clsXFD.m_uVRly30A[31] << 16);
                    vRaise_status_event("Set remote lamp to: " + bOnOff.ToString());
                    iError = Program.s_clsIO.iSend_lamp_cmd(bOnOff, uiVRly, false);
                }

                vRaise_status_event("      remote lamp set");
            }

            vRaise_sts_reg_event(Program.s_clsIO.Inp);

            return iError;
        }

        /// <summary>
        /// Sets or clears bit 5 (0x20) of m_uIControl and sends the whole value to CurrCtrl. The
        /// bit is kept in the stored range value, so the next iSet_current_level, which stores the
        /// bare level, drops it from m_uIControl.
        /// </summary>
        public eError iTurn_on_warn_lamp(bool bOnOff)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                if (bOnOff)
                {
                    Program.s_clsIO.m_uIControl = (UInt16)(Program.s_clsIO.m_uIControl | 0x20);
                }
                else
                {
                    Program.s_clsIO.m_uIControl = (UInt16)(Program.s_clsIO.m_uIControl & 0xffdf);
                }

                iError = Program.s_clsIO.iSend(Registers.CurrCtrl,
                    Program.s_clsIO.m_uIControl, true);
            }

            vRaise_sts_reg_event(Program.s_clsIO.Inp);

            return iError;
        }

        /// <summary>
        /// Replaces bits 3 to 5 of the sense-resistor word (mask 0xffc7) with uResistor; the low
        /// two bits set by iSet_current_level are kept.
        /// </summary>
        public eError iSet_noise_resistor(UInt16 uResistor)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                UInt16 uCs = (UInt16)(Program.s_clsIO.Cs & 0xffc7);
                uCs |= uResistor;

                iError = Program.s_clsIO.iSend(Registers.SetSnsResist, uCs, true);
            }

            return iError;
        }

        /// <summary>
        /// Checks ESD from the cached Inp word, reading status only if the ESD bit is already set
        /// there, and then polling six reads through iPoll_ESD_state; discharge mode skips that
        /// polling. The outcome goes into Program.m_bESD, and the method returns ERR_NONE in every
        /// case, so callers that need a hard stop test Program.m_bESD or use iGet_ESD.
        /// </summary>
        public eError iGet_ESD_state()
        {
            eError iError = eError.ERR_NONE;

            if (!Program.clsFnc.m_bInDischargeMode && (Program.s_clsIO.Inp &
                (UInt16)(HardwareStsAndCtrl.ESD_Bit)) != 0)
            {
                vRaise_status_event("        ...CHECKING ESD: 0x" + Program.s_clsIO.Inp.ToString("X"));

                iError = iPoll_ESD_state((UInt16)(HardwareStsAndCtrl.ESD_Bit), (UInt16)HardwareStsAndCtrl.ESD_Bit);

                vRaise_status_event("            Sts Reg = 0x" + Program.s_clsIO.Inp.ToString("X"));
            }

            // Discharge-sense watch, armed by vEnable_DischargeSense_checks: the first time the
            // bit reads clear, the time is stamped and m_bDischargeSenseSts drops to false.
            if (m_bCheckDischargeSense && (Program.s_clsIO.Inp &
                 (UInt16)HardwareStsAndCtrl.DisSenseBit) == 0)
            {
                // Now is the time to check for discharge sense being reset
                if (m_bDischargeSenseSts)
                {
                    m_bDischargeSenseSts = false;
                    m_dtDischargeSenseResetTime = DateTime.Now;
                    vRaise_status_event("        Discharge Sense Bit is reset - " +
                        clsMMath.strGet_time());
                }
            }

            // Abort or interlock results set the flag; otherwise the flag follows the ESD bit as
            // Inp now holds it.
            switch (iError)
            {
                case eError.ERR_HW_RCVD_ABORT_ESD:
                case eError.ERR_HW_ABORT_INTERLOCK:
                    Program.m_bESD = true;
                    break;

                default:
                    if ((Program.s_clsIO.Inp & (UInt16)(HardwareStsAndCtrl.ESD_Bit)) != 0)
                    {
                        Program.m_bESD = true;
                        break;
                    }
                    
                    Program.m_bESD = false;
                    break;
            }

            iError = eError.ERR_NONE;
            return iError;
        }

        /// <summary>
        /// Fresh variant: reads the status register first and returns that read's error, then polls
        /// ESD if the bit is set outside discharge mode and returns ERR_HW_RCVD_ABORT_ESD when six
        /// reads confirm it. Loops call this on each pass so a stop ends them. Program.m_bESD
        /// changes only inside the ESD branch, so it keeps its previous value when the bit is
        /// clear.
        /// </summary>
        public eError iGet_ESD()
        {
            eError iError = eError.ERR_NONE;
            UInt16 uStatus;

            if ((iError = iGet_status(out uStatus)) == eError.ERR_NONE)
            {
                if (!Program.clsFnc.m_bInDischargeMode && (Program.s_clsIO.Inp &
                    (UInt16)(HardwareStsAndCtrl.ESD_Bit)) != 0)
                {
                    vRaise_status_event("        ...CHECKING ESD: 0x" + Program.s_clsIO.Inp.ToString("X"));

                    iError = iPoll_ESD_state((UInt16)(HardwareStsAndCtrl.ESD_Bit), (UInt16)HardwareStsAndCtrl.ESD_Bit);

                    vRaise_status_event("            Sts Reg = 0x" + Program.s_clsIO.Inp.ToString("X"));

                    if (iError == eError.ERR_HW_RCVD_ABORT_ESD || ((Program.s_clsIO.Inp &
                        (UInt16)HardwareStsAndCtrl.ESD_Bit) > 0))
                    {
                        Program.m_bESD = true;
                    }
                    else
                    {
                        Program.m_bESD = false;
                    }
                }

                if (m_bCheckDischargeSense && (Program.s_clsIO.Inp & 
                    (UInt16)HardwareStsAndCtrl.DisSenseBit) == 0)
                {
                    // Now is the time to check for discharge sense being reset
                    if (m_bDischargeSenseSts)
                    {
                        m_bDischargeSenseSts = false;
                        m_dtDischargeSenseResetTime = DateTime.Now;
                        vRaise_status_event("        Discharge Sense Bit is reset - " + 
                            clsMMath.strGet_time());
                    }
                }
            }

            return iError;
        }

        /// <summary>
        /// Reads status up to six times, counting successful reads whose masked bits equal
        /// uBitValue; a read showing otherwise stops early. Only six matches out of six yield
        /// ERR_HW_RCVD_ABORT_ESD for the ESD bit, or ERR_TIMEOUT for others; a failed read doesn't
        /// count, and the last read's error is returned. Example: the bit clear on the third read
        /// ends with j = 2 and ERR_NONE.
        /// </summary>
        public eError iPoll_ESD_state(UInt16 uBit, UInt16 uBitValue)
        {
            eError iError = eError.ERR_NONE;

            UInt16 i, j, uStsReg;
            UInt16 uTries = 6;

            j = 0;
            uStsReg = 0;

            for (i = 0; i < uTries; i++)
            {
                if ((iError = Program.s_clsIO.iRead(Registers.RdStatus, ref uStsReg)) == eError.ERR_NONE)
                {
                    if ((uStsReg & uBit) != uBitValue)
                    {
                        break;
                    }

                    j++;
                }
            }

            if (j == uTries)
            {
                if (uBit == (UInt16)HardwareStsAndCtrl.ESD_Bit)
                {
                    iError = eError.ERR_HW_RCVD_ABORT_ESD;
                }
                else
                {
                    iError = eError.ERR_TIMEOUT;
                }
            }

            return iError;
        }

        /// <summary>
        /// Writes the whole mux word; iWait_for_volt_stable and the positive-voltage reads save
        /// Program.s_clsIO.Mux first and restore it through this call.
        /// </summary>
        public eError iSet_mux_input(UInt16 uValue)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                iError = Program.s_clsIO.iSend(ftFWRegisters.SetMux, uValue, true);
            }

            return iError;
        }

        /// <summary>
        /// Replaces only the bits under VoltageMuxBitMask, keeping the rest of the mux word.
        /// </summary>
        public eError iSet_vmux(UInt16 uValue)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                UInt16 uMux = (UInt16)(Program.s_clsIO.Mux & ~(UInt16)MTO25XVMuxControl.VoltageMuxBitMask);
                uMux |= uValue;
                iError = Program.s_clsIO.iSend(ftFWRegisters.SetMux, uMux, true);
            }

            return iError;
        }

        /// <summary>
        /// Same as iSet_vmux, but for the bits under InternalMuxSetupMask.
        /// </summary>
        public eError iSet_vmux_im(UInt16 uValue)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                UInt16 uMux = (UInt16)(Program.s_clsIO.Mux &
                    ~(UInt16)MTO25XVMuxControl.InternalMuxSetupMask);

                uMux |= uValue;
                iError = Program.s_clsIO.iSend(ftFWRegisters.SetMux, uMux, true);
            }

            return iError;
        }

        /// <summary>
        /// Hands the zero and full-scale values to the IO object's calibration write after the ESD
        /// check.
        /// </summary>
        public eError iWrite_calibration(UInt32 uZero, UInt32 uFullScale)
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                iError = Program.s_clsIO.iWrite_calib(uZero, uFullScale);
            }

            return iError;
        }

        /// <summary>
        /// Writes mode value 7 to the ADC without expecting a response; the calibration routines
        /// restore the same value, and ADC read recovery calls this after writing the zero
        /// calibration register.
        /// </summary>
        public eError iSet_adc_norm_op_mode()
        {
            eError iError;

            if ((iError = iGet_ESD_state()) == eError.ERR_NONE)
            {
                iError = Program.s_clsIO.iSetADC(RegisterSelect.MODE, 7, false);
            }

            return iError;
        }

        /// <summary>
        /// Positive-voltage read for the idle loop: like iRead_pos_volt_ch2, but it also latches
        /// m_bRemSwitchPressed from the IO object before and after each step, so a press at any
        /// point during the mux switch, channel change and read is kept. In demagnetize, read
        /// errors are ignored and the result is ERR_NONE with whatever average was reached.
        /// </summary>
        public eError iRead_pos_volt_ch2_from_idle_loop(out double dVolt)
        {
            m_bRemSwitchPressed = false;
            eError iError;
            double dStdDev;
            UInt16 uMux, uChannel;
            UInt32 uTimeOut;

            // The timeout is 10 s, except in demagnetize while not charging, where 0 makes the
            // read return after one or two readings.
            if (Program.clsFnc.m_bDeMagnetize == false)
            {
                uTimeOut = 10000;
            }
            else 
            {
                if (Program.clsFnc.m_bDeMagCharging == false)
                {
                    uTimeOut = 0;
                }
                else
                {
                    uTimeOut = 10000;
                }
            }

            dVolt = 0;

            uMux = Program.s_clsIO.Mux;
            uChannel = Program.s_clsIO.m_uChannel;
            vRaise_status_event("    Set VMux = 0x" +
                ((UInt16)ADCInputMuxSetup.CH8).ToString("X"));

            if ((iError = iSet_mux_input((UInt16)ADCInputMuxSetup.CH8)) == eError.ERR_NONE)
            {
                m_bRemSwitchPressed = Program.s_clsIO.RemoteSwitchPressed;
                System.Threading.Thread.Sleep(100);
                vRaise_status_event("    Set channel 2, unipolar");

                if ((iError = iSet_channel((UInt16)ADCChannel.Bipolar)) == eError.ERR_NONE)
                {
                    if (!m_bRemSwitchPressed)
                    {
                        m_bRemSwitchPressed = Program.s_clsIO.RemoteSwitchPressed;
                    }

                    vRaise_status_event("    Read positive voltage, timeout: " + uTimeOut.ToString());

                    if ((iError = iRead_volt(out dVolt, out dStdDev, c_uNumADCSamples, 
                        0.01, uTimeOut)) != eError.ERR_NONE)
                    {
                        vRaise_status_event("      Error: " + iError.ToString());

                        if (Program.clsFnc.m_bDeMagnetize)
                        {
                            iError = eError.ERR_NONE;
                        }
                    }

                    if (iError == eError.ERR_NONE)
                    {
                        if (!m_bRemSwitchPressed)
                        {
                            m_bRemSwitchPressed = Program.s_clsIO.RemoteSwitchPressed;
                        }

                        // The mux is restored only after a successful read; the channel is
                        // restored below unless it was Invalid or a step failed.
                        iError = iSet_mux_input(uMux);

                        if (!m_bRemSwitchPressed)
                        {
                            m_bRemSwitchPressed = Program.s_clsIO.RemoteSwitchPressed;
                        }
                    }
                }

                if (iError == eError.ERR_NONE && uChannel != (UInt16)ADCChannel.Invalid)
                {
                    iError = iSet_channel(uChannel);
                }

                if (!m_bRemSwitchPressed)
                {
                    m_bRemSwitchPressed = Program.s_clsIO.RemoteSwitchPressed;
                }
            }

            return iError;
        }

        /// <summary>
        /// Switches the mux to CH8 and the ADC to the bipolar channel, waits 100 ms, takes a
        /// settled reading through the convergence iRead_volt, then restores the saved mux and
        /// channel. The timeout rules are the same as in the idle-loop variant.
        /// </summary>
        public eError iRead_pos_volt_ch2(out double dVolt)
        {
            eError iError;
            double dStdDev;
            UInt16 uMux, uChannel;
            UInt32 uTimeOut;

            if (Program.clsFnc.m_bDeMagnetize == false)
            {
                uTimeOut = 10000;
            }
            else
            {
                if (Program.clsFnc.m_bDeMagCharging == false)
                {
                    uTimeOut = 0;
                }
                else
                {
                    uTimeOut = 10000;
                }
            }

            dVolt = 0;

            uMux = Program.s_clsIO.Mux;
            uChannel = Program.s_clsIO.m_uChannel;
            vRaise_status_event("    Set VMux = 0x" + 
                ((UInt16)ADCInputMuxSetup.CH8).ToString ("X"));

            if ((iError = iSet_mux_input((UInt16)ADCInputMuxSetup.CH8)) == eError.ERR_NONE)
            {
                System.Threading.Thread.Sleep(100);
                vRaise_status_event("    Set channel 2, unipolar");

                if ((iError = iSet_channel((UInt16)ADCChannel.Bipolar)) == eError.ERR_NONE)
                {
                    vRaise_status_event("    Read positive voltage, timeout: " + uTimeOut.ToString());

                    if ((iError = iRead_volt(out dVolt, out dStdDev, c_uNumADCSamples,
                        0.01, uTimeOut)) != eError.ERR_NONE)
                    {
                        vRaise_status_event("      Error: " + iError.ToString());

                        if (Program.clsFnc.m_bDeMagnetize)
                        {
                            // It takes a long time to charge the cap, so sometimes the reading might not be there
                            // when you want it.  If the resistance is small enough or the cap is big enough, then lets
                            // assume that the cap charged up
                            iError = eError.ERR_NONE;
                        }
                    }

                    if (iError == eError.ERR_NONE)
                    {
                        iError = iSet_mux_input(uMux);
                    }
                }

                if (iError == eError.ERR_NONE && uChannel != (UInt16)ADCChannel.Invalid)
                {
                    iError = iSet_channel(uChannel);
                }
            }

            return iError;
        }

        /// <summary>
        /// Takes m_uiPosVoltNumOfReads trimmed readings on CH8, averages all but the first three,
        /// and predicts the voltage 10 s ahead from the slope between read 3 and the last read.
        /// Example: 10 reads, read 3 at 20.0 V and read 9 at 20.3 V 600 ms later give 0.0005 V/ms
        /// and a prediction of 20.0 + 5.0 = 25.0 V. The configured count must exceed four so the
        /// divisor and the slope's time span are non-zero.
        /// </summary>
        public eError iRead_pos_volt_ch2(out double dVolt, out double dFuturePosVolt)
        {
            eError iError;
            UInt16 uMux, uChannel;
            DateTime[] dtTimes = new DateTime[Program.s_clsCfg.m_uiPosVoltNumOfReads];
            double[] dPosVoltRead = new double[Program.s_clsCfg.m_uiPosVoltNumOfReads];
            double dSumVolt;
            UInt32 uElapsedTime;
            double dSlope;
            double dDelta;
            int n;

            dFuturePosVolt = 0;
            dVolt = 0;
            uMux = Program.s_clsIO.Mux;
            uChannel = Program.s_clsIO.m_uChannel;
            vRaise_status_event("    Set VMux = 0x" +
                ((UInt16)ADCInputMuxSetup.CH8).ToString("X"));

            if ((iError = iSet_mux_input((UInt16)ADCInputMuxSetup.CH8)) == eError.ERR_NONE)
            {
                System.Threading.Thread.Sleep(100);
                vRaise_status_event("    Set channel 2, unipolar");

                if ((iError = iSet_channel((UInt16)ADCChannel.Bipolar)) == eError.ERR_NONE)
                {
                    System.Threading.Thread.Sleep(100);
                    vRaise_status_event("    Read positive voltage");
                    dSumVolt = 0;

                    for (n = 0; n < Program.s_clsCfg.m_uiPosVoltNumOfReads; n++)
                    {
                        if ((iError = iRead_volt(out dPosVoltRead[n])) != eError.ERR_NONE)
                        {
                            break;
                        }

                        // Each reading is time-stamped right after it is taken, and the slope uses
                        // these stamps.
                        dtTimes[n] = DateTime.Now;

                        // Filter off first three
                        if (n >= 3)
                        {
                            dSumVolt += dPosVoltRead[n];
                        }

                        vRaise_status_event("        " + dPosVoltRead[n].ToString("N7"));
                    }

                    dVolt = dSumVolt / (Program.s_clsCfg.m_uiPosVoltNumOfReads - 3);
                    vRaise_status_event("          Avg = " + dVolt.ToString("N7"));
                    uElapsedTime = (UInt32)((dtTimes[Program.s_clsCfg.m_uiPosVoltNumOfReads - 1].Ticks
                        - dtTimes[3].Ticks) / TimeSpan.TicksPerMillisecond);

                    dDelta = dPosVoltRead[Program.s_clsCfg.m_uiPosVoltNumOfReads - 1] - dPosVoltRead[3];
                    dSlope = dDelta / uElapsedTime;
                    vRaise_status_event("          dV = " + dDelta.ToString("N7"));
                    vRaise_status_event("          dT(msec) = " + uElapsedTime.ToString());
                    vRaise_status_event("          Slope = " + dSlope.ToString("N7"));

                    // 10000 = 10 second future prediction
                    dFuturePosVolt = dSlope * 10000 + dPosVoltRead[3];
                    vRaise_status_event("          Volt(10sec) = " + dFuturePosVolt.ToString("N7"));

                    if (iError != eError.ERR_NONE)
                    {
                        vRaise_status_event("      Error: " + iError.ToString());
                    }
                    else
                    {
                        iError = iSet_mux_input(uMux);
                    }
                }

                if (iError == eError.ERR_NONE)
                {
                    iError = iSet_channel(uChannel);
                }
            }

            return iError;
        }

        /// <summary>
        /// Selects the drain channel, takes a settled reading with a 10 s timeout, then restores
        /// the previous channel. These calls go through Program.clsRW instead of this instance, and
        /// the mux is left as it is.
        /// </summary>
        public eError iRead_drain_volt_ch4(out double dVolt)
        {
            dVolt = 0;
            eError iError;
            double dStdDev;
            UInt16 uChannel = Program.s_clsIO.m_uChannel;

            vRaise_status_event("    Set channel 4, bipolar");

            if ((iError = Program.clsRW.iSet_channel((UInt16)ADCChannel.Drain)) == eError.ERR_NONE)
            {
                vRaise_status_event("    Read drain voltage");

                if ((iError = Program.clsRW.iRead_volt(out dVolt, out dStdDev, c_uNumADCSamples,
                    0.01, 10000)) != eError.ERR_NONE)
                {
                    vRaise_status_event("      Error: " + iError.ToString());
                }
                else
                {
                    iError = Program.clsRW.iSet_channel(uChannel);
                }
            }

            return iError;
        }


        /// <summary>
        /// Arms or disarms the discharge-sense watch; m_bDischargeSenseSts is reset to true so the
        /// next clear bit gets a new time stamp.
        /// </summary>
        public void vEnable_DischargeSense_checks(bool bEnable)
        {
            m_bCheckDischargeSense = bEnable;
            m_bDischargeSenseSts = true;
            m_dtDischargeSenseResetTime = DateTime.Now;
        }

        /// <summary>
        /// Converts the reference with clsMMath.uCalc_IREF and writes it to SetIRef with no ESD
        /// check; m_fIRef changes only on success.
        /// </summary>
        public eError iSet_IDAC(float fValue)
        {
            eError iError;

            if ((iError = Program.s_clsIO.iSend(Registers.SetIRef,
                clsMMath.uCalc_IREF(fValue), true)) == eError.ERR_NONE)
            {
                m_fIRef = fValue;
            }

            return iError;
        }

        /// <summary>
        /// Ramps down: selects ISense, lowers the supply from the measured positive voltage to 5 V
        /// in steps of 0.2 × (steps for 8 / configured steps), then lowers the IDAC from m_fIRef to
        /// 0 in the configured number of equal steps, reading current after each step when ISense
        /// was selected. Example: m_fIRef 2.5 over 10 steps drops it by 0.25 each time.
        /// </summary>
        public eError iRamp_down_volt()
        {
            eError iError;
            double dVolt;
            double dCurrent = 0;
            double dMinVolt = 5;
            double dDec;
            Boolean bNoCurrent;
            float fCurrIDACSetting;
            float fIncrDec;
            UInt32 uIDACState;

            UInt16 uCtrl = (UInt16)(Program.s_clsIO.m_uIControl & 0x0f);
            UInt16 uSteps = Program.s_clsCfg.uGet_current_rampup_steps(Program.s_clsCfg.m_strCurrentLevel, Program.s_eMTOType);

            vRaise_status_event("Set channel to 3");
            if ((iError = iSet_channel((UInt16)ADCChannel.ISense)) != eError.ERR_NONE)
            {
                bNoCurrent = true;
                vRaise_status_event("    Error: " + iError.ToString());
            }
            else
            {
                bNoCurrent = false;
            }

            vRaise_status_event("  Lowering voltage");
            uIDACState = Program.s_clsCfg.uiGet_rampup_steps(8);
            // Example: uiGet_rampup_steps(8) of 20 and 10 configured steps give 0.2 × 2 = 0.4 V
            // per step.
            dDec = c_dMinIPct * ((double)uIDACState / uSteps);
            dMinVolt = 5;
            vRaise_status_event("    V decrement: " + dDec.ToString("N3"));

            if ((iError = iRead_pos_volt_ch2(out dVolt)) == eError.ERR_NONE)
            {
                vRaise_status_event("    VICOR start volt: " + dVolt.ToString("N3"));

                while ((iError = iGet_ESD()) == eError.ERR_NONE && !Program.m_bCancelTest)
                {
                    dVolt -= dDec;

                    if (dVolt < dMinVolt)
                    {
                        dVolt = dMinVolt;
                    }

                    vRaise_status_event("    Set VICOR: " + dVolt.ToString("N3"));
                    if ((iError = iSet_voltage((float)dVolt)) != eError.ERR_NONE)
                    {
                        break;
                    }

                    if (!bNoCurrent)
                    {
                        if ((iError = iRead_current(out dCurrent)) != eError.ERR_NONE)
                        {
                            break;
                        }

                        dCurrent = clsMMath.dScale_mAmp_to_Amp(uCtrl, dCurrent);
                        vShow_current(dCurrent, true, "    dI: ");
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(20);
                    }

                    if (dVolt <= dMinVolt)
                    {
                        vRaise_status_event("    Done lowering voltage");
                        break;
                    }
                }
            }
            else
            {
                // If the starting voltage can't be read, the supply goes straight to 5 V, followed
                // by a 100 ms pause.
                iError = iSet_voltage((float)dMinVolt);
                System.Threading.Thread.Sleep(100);
            }

            // The current ramp-down runs even after the voltage loop ended on an error; a cancel
            // stops it.
            vRaise_status_event("  Lowering current");
            fCurrIDACSetting = Program.clsRW.m_fIRef;

            fIncrDec = fCurrIDACSetting / uSteps;

            vRaise_status_event("  Current decrement: " + fIncrDec.ToString("N7"));

            vRaise_status_event("      IDAC: " + fCurrIDACSetting.ToString("N2"));
            vRaise_status_event("      Ramp down steps: " + uSteps.ToString());

            for (int i = 0; i < uSteps && !Program.m_bCancelTest; i++)
            {
                fCurrIDACSetting -= fIncrDec;

                // Clamped at 0 so rounding can't send a negative reference.
                if (fCurrIDACSetting < 0)
                {
                    fCurrIDACSetting = 0;
                }

                vRaise_status_event("    Setting IDAC to (" + i.ToString() + ") : " + fCurrIDACSetting.ToString("N3"));

                if ((iError = iSet_IDAC(fCurrIDACSetting)) != eError.ERR_NONE)
                {
                    vRaise_status_event("    Error: " + iError.ToString() + ", iSet_IDAC to " + fCurrIDACSetting.ToString("N2"));
                    break;
                }

                if (!bNoCurrent)
                {
                    if ((iError = iRead_current(out dCurrent)) != eError.ERR_NONE)
                    {
                        break;
                    }

                    dCurrent = clsMMath.dScale_mAmp_to_Amp(uCtrl, dCurrent);
                    vShow_current(dCurrent, true, "    dI: ");
                }
                else
                {
                    System.Threading.Thread.Sleep(20);
                }
            }

            return iError;
        }

        /// <summary>
        /// Publishes a current for display: negated when m_bUseNegCurrent is set, sent as a data
        /// event when bDataEvent is true, and as status text prefixed with strStatusTxt unless that
        /// text is empty. The caller's variable is unaffected because dI is passed by value.
        /// </summary>
        public void vShow_current(double dI, bool bDataEvent, string strStatusTxt)
        {
            if (m_bUseNegCurrent)
            {
                dI = -dI;
            }

            if (bDataEvent)
            {
                vRaise_data_event(eMTODataType.MRD_I, dI.ToString("N7"), dI);
            }

            if (strStatusTxt != "")
            {
                vRaise_status_event(strStatusTxt + dI.ToString("N7"));
            }
        }

        /// <summary>
        /// Reads the ADC data register, trying up to three times; after each failure it writes the
        /// zero calibration register, returns the ADC to normal mode and waits 100 ms. The last
        /// read's error is returned, so three failures in a row yield the third error.
        /// </summary>
        public eError iReadADC_data(out UInt32 uADCData)
        {
            eError iError = eError.ERR_NONE;
            UInt16 uTries = 0;

            uADCData = 0;
            
            for (; uTries < 3; uTries++)
            {
                if ((iError = Program.s_clsIO.iReadADC(RegisterSelect.DATA,
                    out uADCData)) == eError.ERR_NONE)
                {
                    break;
                }

                vRaise_status_event("iReadADC_data(): Error: " + iError.ToString());
                // The recovery's own result does not replace the read error.
                if (Program.s_clsIO.iSend(Registers.WrZeroCalib,
                    0x00ffffff, false) == eError.ERR_NONE)
                {
                    iSet_adc_norm_op_mode();
                    System.Threading.Thread.Sleep(100);
                }
            }
            
            return iError;
        }

        /// <summary>
        /// Channel-specific variant with the same three tries and recovery, without the status
        /// line.
        /// </summary>
        public eError iReadADC_data(out UInt32 uADCData, UInt16 uChannel)
        {
            eError iError = eError.ERR_NONE;
            UInt16 uTries = 0;

            uADCData = 0;

            for (; uTries < 3; uTries++)
            {
                if ((iError = Program.s_clsIO.iReadADC(RegisterSelect.DATA,
                    out uADCData, uChannel)) == eError.ERR_NONE)
                {
                    break;
                }

                if (Program.s_clsIO.iSend(Registers.WrZeroCalib,
                    0x00ffffff, false) == eError.ERR_NONE)
                {
                    iSet_adc_norm_op_mode();
                    System.Threading.Thread.Sleep(100);
                }
            }

            return iError;
        }

        /// <summary>
        /// Sends a remote test lamp schedule only when a remote lamp is known to be present.
        /// MTO_250 types send 'SchedRemTestLamp' with state, blink rate, on time and off time
        /// joined by commas, such as '1,500,1000,1000'; otherwise the MTO_250 model sends just the
        /// state and records it in Program.s_eRemoteLampState. Other hardware returns ERR_NONE
        /// without sending.
        /// </summary>
        public eError iSchedule_remote_test_lamp(UInt16 uLampState, UInt32 uiBlinkRate,
            UInt32 uiTimeOn, UInt32 uiTimeOff)
        {
            eError iError = eError.ERR_NONE;
            string strCmd;

            if (m_bHaveRemTestLamp)
            {
                if (Program.s_eMTOType == eMTOType.MTO_250)
                {
                    strCmd = uLampState.ToString() + "," + uiBlinkRate.ToString() +
                            "," + uiTimeOn.ToString() + "," + uiTimeOff.ToString();

                    vRaise_status_event("MTO3XX: set remote lamp: " + strCmd);

                    iError = Program.s_clsIO.iSend_cmd("SchedRemTestLamp", strCmd);
                }
                else if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                {
                    vRaise_status_event("MTO250: set remote lamp: " + uLampState.ToString());
                    iError = Program.s_clsIO.eSend_250_remotelamp(uLampState);
                    Program.s_eRemoteLampState = (clsHWIO.eRemoteLampStates)uLampState;
                }
            }

            return iError;
        }

        /// <summary>
        /// On MTO_250 types, stores the LTC lamp state in the IO object and sends the 250 status
        /// command that carries it; other types return ERR_NONE.
        /// </summary>
        public eError eSet_LTC_lamp(clsHWIO.eRemoteLampStates eState)
        {
            eError eError = eError.ERR_NONE;

            if (Program.s_eMTOType == eMTOType.MTO_250)
            {
                Program.s_clsIO.BB4MLampSts = (UInt16)eState;
                eError = Program.s_clsIO.eSend_250_sts_cmd();
            }

            return eError;
        }

        /// <summary>
        /// Polls 250 status and updates remote-related state. With a remote present it enables the
        /// remote field and, on a first switch press, opens a window of m_iRemoteSwitchDelay ms in
        /// which the IO layer ignores further presses. Without a remote it disables the remote
        /// field and, if Program.m_bXfrmrCharged is set, enables and focuses the test button.
        /// </summary>
        public void vRequest_250_status()
        {
            if (Program.bIs_MTO250())
            {
                Program.s_clsIO.eSend_250_request_sts();
                m_bHaveRemTestLamp = Program.s_clsIO.m_b250HaveRemote;
                
                if (Program.s_clsIO.m_b250HaveRemote)
                {
                    vRaise_set_field_event(eSetFormField.HAVE_REMOTE, true);

                    if (Program.s_clsIO.RemoteSwitchPressed && !m_bRemoteSwitchTimeStarted)
                    {
                        m_dtRemoteSwitchTime = DateTime.Now;
                        m_bRemoteSwitchTimeStarted = true;

                        // Now ignore the subsequent remote switch presses
                        Program.s_clsIO.Ignore2xxRemoteSwitch = true;
                    }

                    if (m_bRemoteSwitchTimeStarted)
                    {
                        UInt32 uiElapsedTime = (UInt32)((DateTime.Now.Ticks - m_dtRemoteSwitchTime.Ticks) / TimeSpan.TicksPerMillisecond);
                        // The window closes only when this method runs again after the delay, so
                        // its real length also depends on how often it is polled.
                        if (uiElapsedTime >= Program.s_clsCfg.m_iRemoteSwitchDelay)
                        {
                            Program.s_clsIO.Ignore2xxRemoteSwitch = false;
                            m_bRemoteSwitchTimeStarted = false;
                        }
                    }
                }
                else
                {
                    if (Program.m_bXfrmrCharged)
                    {
                        vRaise_set_field_event(eSetFormField.TEST_BUTTON_ENABLE_FOCUS, true);
                    }

                    vRaise_set_field_event(eSetFormField.HAVE_REMOTE, false);
                }
            }
        }

        /// <summary>
        /// Reads the MWA interlock: in maps to ERR_NONE, out to ERR_HW_ABORT_INTERLOCK, and any
        /// other answer to ERR_SERIAL_PORT. Under any simulation mode it reports in without
        /// touching hardware.
        /// </summary>
        public eError eGet_MWA_Interlock_status()
        {
            eError eError;

            if (clsLibMain.s_clsSim.m_iSimulate == (Int32)eSimulate.NoSimulation)
            {
                if (Program.s_clsMWA == null)
                {
                    Program.s_clsMWA = new clsMWA(Program.s_bInstrument);
                }

                clsMWA.eMWAInterlockSts eSts;
                if ((eSts = Program.s_clsMWA.eGet_interlock_status()) == clsMWA.eMWAInterlockSts.IN)
                {
                    eError = eError.ERR_NONE;
                    clsLog.vLog("Interlock is in");
                }
                else if (eSts == clsMWA.eMWAInterlockSts.OUT)
                {
                    eError = eError.ERR_HW_ABORT_INTERLOCK;
                    clsLog.vLog("Interlock is out");
                }
                else
                {
                    eError = eError.ERR_SERIAL_PORT;
                    clsLog.vLog("Error getting interlock status, error: " + Program.s_clsMWA.Error);
                }
            }
            else
            {
                eError = eError.ERR_NONE;
                clsLog.vLog("Interlock is in (simulate mode)");
            }
            

            return eError;
        }

        /// <summary>
        /// Sends the DisableBB4M command with 1 to disable or 0 to enable; the command's result is
        /// not returned.
        /// </summary>
        public void vDisable_BB4M(bool bDisable)
        {
            if (bDisable)
            {
                clsLog.vLog("Send disable break before make");
                UInt32 uiBBDisable = 1;
                Program.s_clsIO.iSend_cmd("DisableBB4M", uiBBDisable);
            }
            else
            {
                clsLog.vLog("Send enable break before make");
                UInt32 uiBBDisable = 0;
                Program.s_clsIO.iSend_cmd("DisableBB4M", uiBBDisable);
            }
        }
        #endregion //Methods

        #region MTODiagram Support Functions
        /// <summary>
        /// Same value as the initial m_u250ZeroCnts100mA; iSet_current_250 reads the field, not
        /// this constant.
        /// </summary>
        private const UInt16 m_u250ZeroCnts100mADefault = 24000; // associate 100mA to this DAC setting
        #endregion
    }
}
