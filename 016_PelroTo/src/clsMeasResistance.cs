/*
 * Runs winding resistance measurements and demagnetization on MTO hardware, sharing state through
 * public fields and the Program objects and reporting every result through events. In the
 * PC-driven path, iMeasure calls iMeasure_setup, which resets the A/D, charges through iTest_setup
 * and calibrates channels through iCalib_volt_channel. It then cycles the state table from
 * vSetup_states, averaging current and voltage readings, deriving resistance and checking
 * settling, and ends with iMeasureTerm. In the firmware path, iMeasure_FW sends TestSetup and
 * opcodes, then polls text replies that iPoll_for_responses parses into the same events and settle
 * checks. iDeMagnetizeNew2 picks relays and runs iDoDemag or iDoDemag_FW.
 */
using System;
using System.Windows.Forms;

using DorroNix;

namespace PelroTo
{
    /// <summary>
    /// Measure Resistance class
    /// </summary>
    public class clsMeasResistance
    {
        #region Fields

        /// <summary>
        /// Counts consecutive current averages outside the allowed band. iMeasure stops with
        /// RC_BB4M_LONG once the count reaches this value, and any average back inside the band
        /// resets the count to zero. With 2, one stray average is tolerated, but two in a row end
        /// the test.
        /// </summary>
        public const ushort c_uMaxBadIValues = 2;              // If bad I value count this number of times, stop the test.
        /// <summary>
        /// Lower edge of the allowed current band, as a fraction of clsRW.m_dISet. With a set
        /// current of 10 A, averages below 8 A count as bad. The check only runs on MTO_300 and
        /// MTO_250 models outside calibration verification.
        /// </summary>
        public const double c_dMinIPercent  = 0.8;             // Minimum I value allowed before stopping.
        /// <summary>
        /// Upper edge of the same band: with a set current of 10 A, averages above 12 A count as
        /// bad. Averages from 8 A to 12 A inclusive reset the bad-value counter.
        /// </summary>
        public const double c_dMaxIPercent  = 1.2;             // Maximum I value allowed before stopping.

        /// <summary>
        /// Loop flag for the measuring loops. iMeasure and iMeasure_FW set it true before their
        /// loops and test it on every pass, so clearing it from elsewhere ends the loop after the
        /// current pass. iMeasure clears it again on exit.
        /// </summary>
        public bool m_bMeasureResistance;
        /// <summary>
        /// Current control level for this measurement. It is handed to clsFnc.iTest_setup when
        /// charging and selects the range opcode in iMeasure_FW (1, 2, 4 or 8; anything else is
        /// treated like 1). On MTO_250 a value of 1 makes dCalc_display_resistance rescale the
        /// current from mA to A.
        /// </summary>
        public ushort m_uIControl;
        /// <summary>
        /// Starting Vicor setting that iTest_setup hands to clsFnc.iTest_setup when it charges a
        /// winding.
        /// </summary>
        public float m_fStartVicor;
        /// <summary>
        /// Starting current reference that iTest_setup hands to clsFnc.iTest_setup alongside
        /// m_fStartVicor.
        /// </summary>
        public float m_fStartIRef;
        /// <summary>
        /// When true, a run resumes instead of starting fresh. iMeasure keeps the stored voltage
        /// gains and skips iMeasure_setup, only re-selecting the mux input and break-before-make
        /// checking. iMeasure_FW sends PauseTest 0 instead of TestSetup.
        /// </summary>
        public bool m_bSkipMeasSetup;
        /// <summary>
        /// When true, a run ends by pausing rather than stopping and discharging, unless a cancel
        /// or a hardware error forces termination. iMeasure then skips iMeasureTerm, and
        /// iMeasure_FW pauses the firmware and skips RunScriptFromPC.
        /// </summary>
        public bool m_bSkipMeasTerm;
        /// <summary>
        /// True while setup is in progress. iMeasure_setup sets it itself when Program.s_bUseStop
        /// is false; otherwise iMeasure sets it around its whole setup phase.
        /// </summary>
        public bool m_bInSetup;
        /// <summary>
        /// True while iMeasureTerm is discharging and shutting down.
        /// </summary>
        public bool m_bInTerm;
        /// <summary>
        /// When true, iMeasure leaves its loop as soon as both m_bHSettled and m_bXSettled are true
        /// after a successful state.
        /// </summary>
        public bool m_bStopWhenSettled;
        /// <summary>
        /// Whole H side settled. iMeasure clears it at the start, and iMeasure_setup sets it true
        /// when the transformer has no H side, so a missing side does not hold up
        /// m_bStopWhenSettled. The settle checks set and clear it afterwards.
        /// </summary>
        public bool m_bHSettled;
        /// <summary>
        /// Same as m_bHSettled for the X side.
        /// </summary>
        public bool m_bXSettled;
        /// <summary>
        /// Selects the last-digit settle criterion (bCheck_settle_lastdigit) instead of the percent
        /// criterion. Calibration verification uses the percent criterion regardless of this flag.
        /// </summary>
        public bool m_bLastDigitPct;
        /// <summary>
        /// Measurement unit chosen by clsMMath.strFmt_resistance for the H winding 1 settle values.
        /// It is passed by ref so the start and current values are formatted in the same unit, and
        /// it is reset to NONE at the start of each run.
        /// </summary>
        private clsMMath.eMeasurementUnits m_emuRH;
        /// <summary>
        /// Unit carried between formatting calls for H winding 2, used like m_emuRH.
        /// </summary>
        private clsMMath.eMeasurementUnits m_emuRH1;
        /// <summary>
        /// Unit carried between formatting calls for X winding 1.
        /// </summary>
        private clsMMath.eMeasurementUnits m_emuRX;
        /// <summary>
        /// Unit carried between formatting calls for X winding 2.
        /// </summary>
        private clsMMath.eMeasurementUnits m_emuRX1;
        /// <summary>
        /// Gain that iCalib_volt_channel last applied to the hardware.
        /// </summary>
        public ushort m_uLastGain;                          // last voltage gain
        /// <summary>
        /// Side currently being measured. It decides the voltage channel on MTO_250 and which
        /// stored gain is checked and changed. On non-250 models it also decides whether a
        /// break-before-make is reported against H or X.
        /// </summary>
        private eResistanceType m_ertResType = eResistanceType.RT_RX;
        public bool m_bResetTestSeq = false;
        /// <summary>
        /// Last current average in amps after mA scaling, kept for the graph label.
        /// </summary>
        public double m_dLastMeasI;                         // last measured I value, for graph label
        /// <summary>
        /// Position in m_eStates of the state being run. It advances after each successful state
        /// and wraps to 0 on reaching MS_NONE.
        /// </summary>
        private int m_iStateIndex;
        /// <summary>
        /// Start of the current stable stretch for H, as the low 32 bits of DateTime.Ticks; 0 means
        /// no stretch has started. The elapsed difference divided by 10000 gives milliseconds.
        /// </summary>
        private uint m_uiHStableStartTime;
        /// <summary>
        /// Same as m_uiHStableStartTime for the X side.
        /// </summary>
        private uint m_uiXStableStartTime;
        /// <summary>
        /// Reset to MRD_NONE by iMeasure_setup.
        /// </summary>
        public eMTODataType m_eThisMeasurement = eMTODataType.MRD_NONE;
        public bool  m_bDemagWithResistance;
        /// <summary>
        /// Set during calibration verification. Averages then use 6 points, break-before-make
        /// checking is switched off, the current band check is skipped and settling uses the
        /// percent criterion.
        /// </summary>
        public bool m_bCalibVerification;

        /// <summary>
        /// Discharge-only run. iMeasure skips starting the test and the state loop and goes
        /// straight to stop and discharge; iMeasure_FW goes straight to its discharge loop.
        /// </summary>
        public bool m_bDischargeOnly;
        /// <summary>
        /// State being run by the iMeasure loop, always taken from m_eStates.
        /// </summary>
        public eMeterState m_eState;

        /// <summary>
        /// Request to set the power supply to m_fPowerSupply. The oscillation correction in the
        /// settle checks raises it, and the iMeasure loop consumes it on non-250 models.
        /// </summary>
        public bool m_bSetPowerSupplyVolt;
        /// <summary>
        /// Target voltage for that request; the oscillation correction writes 23 into it.
        /// </summary>
        public Single m_fPowerSupply;
        /// <summary>
        /// Set once the iMeasure loop has applied the request successfully; while it is true,
        /// further requests are not acted on.
        /// </summary>
        bool m_bPowerSupplyVoltLowered;

        /// <summary>
        /// Extra unsettled points to wait after the resistance buffer first fills, before the
        /// oscillation correction asks for a lower supply voltage. It is four times the buffer size
        /// and is shared by H and X.
        /// </summary>
        private ushort m_uNumAddPntsForSettleCheck;
        /// <summary>
        /// H oscillation correction armed: the resistance buffer has filled once since the last
        /// disarm.
        /// </summary>
        private bool m_bHResAvgFullFirstTime;
        /// <summary>
        /// Unsettled H points counted since arming; reaching m_uNumAddPntsForSettleCheck requests
        /// the lower supply voltage.
        /// </summary>
        private ushort m_uHResAvgPntsForVoltLower;
        /// <summary>
        /// Points seen while H is settled; more than twice the buffer size disarms the H
        /// oscillation correction.
        /// </summary>
        private ushort m_uHNumPntsSettled;

        /// <summary>
        /// X oscillation correction armed, like m_bHResAvgFullFirstTime.
        /// </summary>
        private bool m_bXResAvgFullFirstTime;
        /// <summary>
        /// Unsettled X points counted since arming.
        /// </summary>
        private ushort m_uXResAvgPntsForVoltLower;
        /// <summary>
        /// Points seen while X is settled; more than twice the buffer size disarms the X
        /// correction.
        /// </summary>
        private ushort m_uXNumPntsSettled;

        /// <summary>
        /// Error left by the last iMeasure state loop, before the stop and discharge errors are
        /// combined into the returned value.
        /// </summary>
        public eError m_eErr;

        /// <summary>
        /// Measure two windings of one side at once. This adds the winding-2 states on non-250
        /// models, separate H and X states on MTO_250, and per-winding settled flags that must all
        /// agree before a side counts as settled.
        /// </summary>
        public bool m_b2WindingsAtOnce;
        /// <summary>
        /// Two H windings are measured. This adds the H winding-2 states, and on non-250 models
        /// both H windings must be inside the stability limit before the H timer may start.
        /// </summary>
        public bool m_b2HWindings;
        /// <summary>
        /// Two X windings are measured; the X counterpart of m_b2HWindings.
        /// </summary>
        public bool m_b2XWindings;

        /// <summary>
        /// Per-winding settled flags used with m_b2WindingsAtOnce. A side's overall flag becomes
        /// true only when both of its winding flags are true.
        /// </summary>
        public bool m_bXSettledWinding1;
        public bool m_bXSettledWinding2;
        /// <summary>
        /// H counterparts of the per-winding settled flags above.
        /// </summary>
        public bool m_bHSettledWinding1;
        public bool m_bHSettledWinding2;
        /// <summary>
        /// Per-winding flags that mark the latest check as inside the stability limit, before the
        /// time limit has passed. They gate when the stable timer may start.
        /// </summary>
        public bool m_bXResSettledWinding1;
        public bool m_bXResSettledWinding2;
        /// <summary>
        /// H counterparts of the in-limit flags above.
        /// </summary>
        public bool m_bHResSettledWinding1;
        public bool m_bHResSettledWinding2;

        /// <summary>
        /// Included in the setup debug messages of iTest_setup.
        /// </summary>
        public string m_strConnection = "";         // Temporarily used for the dlgStatus and Test pages

        /// <summary>
        /// Passed to clsFnc.iTest_setup when charging for a measurement; demagnetization passes
        /// false instead.
        /// </summary>
        public bool m_bUseNoiseResistors = true;
        /// <summary>
        /// Passed to clsFnc.iTest_setup alongside m_bUseNoiseResistors; demagnetization passes
        /// false.
        /// </summary>
        public bool m_bAdjVicor = true;
        public string[] m_straDemagWindings = new string[3];

        /// <summary>
        /// Start of the current stabilize window. vCheck_settle compares it with now and resets it
        /// after each settled reading or each accepted Stabilize command.
        /// </summary>
        private DateTime m_dtStartMeas;

        public double m_dMinResistance;
        /// <summary>
        /// Set by iTest_setup while it charges, and cleared right afterwards.
        /// </summary>
        public bool m_bDontShowCalibStatus = false;

        /// <summary>
        /// Reference value for the H winding 1 last-digit check, as a formatted string. Empty means
        /// the next check captures a new reference and skips comparing.
        /// </summary>
        private string m_strLastDigitStartValueH = "";
        /// <summary>
        /// Reference string for H winding 2, handled like m_strLastDigitStartValueH.
        /// </summary>
        private string m_strLastDigitStartValueH1 = "";
        /// <summary>
        /// Reference string for X winding 1.
        /// </summary>
        private string m_strLastDigitStartValueX = "";
        /// <summary>
        /// Reference string for X winding 2.
        /// </summary>
        private string m_strLastDigitStartValueX1 = "";

        /// <summary>
        /// State table built by vSetup_states: MS_CURRENT first, then the voltage states for the
        /// present windings, then MS_NONE entries that mark the end. Thirteen slots leave room
        /// after the longest table of nine states, so an MS_NONE always follows the last state.
        /// </summary>
        private eMeterState[] m_eStates = new eMeterState[13];

        /// <summary>
        /// Set when vCheck_volt_reading resets the H averages. The next H settle check then clears
        /// all H settled flags and reports not settled.
        /// </summary>
        private bool m_bForceNotSettledH;
        /// <summary>
        /// X counterpart of m_bForceNotSettledH.
        /// </summary>
        private bool m_bForceNotSettledX;

        /// <summary>
        /// Set when an H voltage jump reset the H averages. The next negative H state then skips
        /// its read, so that pass does not compute a resistance from the just-reset averages.
        /// iDo_reading_volt_50 also leaves the discarded reading out.
        /// </summary>
        private bool m_bPosVoltResetH;
        /// <summary>
        /// X counterpart of m_bPosVoltResetH.
        /// </summary>
        private bool m_bPosVoltResetX;

        /// <summary>
        /// Number of times the H averages were reset, only used in debug messages.
        /// </summary>
        private int m_iResetAvgArraysH;
        /// <summary>
        /// Number of times the X averages were reset, only used in debug messages.
        /// </summary>
        private int m_iResetAvgArraysX;

        /// <summary>
        /// Demagnetization cycle counter, starting at -1.
        /// </summary>
        public structDeMagState m_stDeMagState = new structDeMagState(-1);

        public string[] m_strCurrentLevels = new string[3]; // ML, H, and L
        public string[] m_strCurrentCtrl = new string[3];   // ML, H, and L

        /// <summary>
        /// True while iMeasure_FW runs.
        /// </summary>
        public bool m_bMeasureResistanceFW;
        /// <summary>
        /// Last status reported during firmware-driven runs. It is used to avoid repeating
        /// discharge notices, to ignore cancel codes while discharging, and to recognize the
        /// charging phase when deciding on ERR_NO_CURRENT.
        /// </summary>
        public eStatusMsgs m_eTestState;
        /// <summary>
        /// Last current value parsed from a testi field, compared with the configured maximum
        /// current to detect that no current flows.
        /// </summary>
        public double m_dMeasuredCurrent;
        /// <summary>
        /// When true, vCheck_settle does nothing, so the settled flags stay as they are.
        /// </summary>
        public bool m_bSkipSettleCheck;
        public ushort m_uReadV1V2 = 3;
        /// <summary>
        /// Seconds between parsed readings in iMeasure_FW; 0 or less parses on every poll.
        /// </summary>
        public int m_iDryOutReadTime = -1;
        /// <summary>
        /// Reference time for dry-out pacing. It advances by whole intervals so readings do not
        /// drift.
        /// </summary>
        public System.DateTime m_dtDryOutStartTime;
        /// <summary>
        /// True: Disable BB4M during test.
        /// False: Enable BB4M during test.
        /// </summary>
        public bool m_bDisableBB4M = true;

        /// <summary>
        /// Lower-cased response text that ends the discharge. The asterisks keep it apart from
        /// c_strDischarge, since '*discharge*' does not occur inside '*discharge done*'.
        /// </summary>
        private const string c_strDischargeDone = "*discharge done*";
        /// <summary>
        /// Lower-cased response text that marks the start of discharging.
        /// </summary>
        private const string c_strDischarge = "*discharge*";
        #endregion Fields

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public clsMeasResistance()
        {
        }

        /// <summary>
        /// Setups the MTO for measuring resistance
        /// </summary>
        /// <returns>eError</returns>
        public eError iMeasure_setup()
        {
            // Each stage runs only while this stays ERR_NONE and the test is not cancelled, so the
            // first failure skips the remaining hardware steps and is returned.
            eError iErr = eError.ERR_NONE;

            // With s_bUseStop, iMeasure owns the m_bInSetup flag for its whole setup phase;
            // otherwise this method sets and clears it itself.
            if (!Program.s_bUseStop)
            {
                m_bInSetup = true;
            }

            m_eThisMeasurement = eMTODataType.MRD_NONE;
            // iErr is still ERR_NONE here, so only a cancel skips the A/D reset and charging.
            if ((iErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
            {
                // reset A/D
                vRaise_debug_event("Reset A/D");
                // The reset command must succeed before the A/D mode register is written. A
                // failure skips the mode write, the lamp and the H setup.
                if ((iErr = Program.s_clsIO.iSend(0x0302, 0x00FFFFFF, false)) == eError.ERR_NONE)
                {
                    vRaise_debug_event("Set A/D to normal op mode");
                    if ((iErr = Program.s_clsIO.iSetADC(RegisterSelect.MODE, 7, false)) == eError.ERR_NONE)
                    {
                        // The remote lamp is scheduled only for the MTO_250 model, before the
                        // local test lamp is switched on.
                        if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                        {
                            Program.clsRW.iSchedule_remote_test_lamp((ushort)brTestLampCmd.AUDIO_STEADY, 0, 0, 0);
                        }
                        vRaise_debug_event("Turn on test lamp");
                        if ((iErr = Program.clsRW.iTurn_on_test_lamp(true)) == eError.ERR_NONE)
                        {
                            // H resistance only if there is an H side windings
                            if (Program.clsTD.m_uVPosRlyIndexH != ushort.MaxValue)
                            {
                                vRaise_debug_event(clsMMath.strGet_time() + "  Setup H");
                                m_ertResType = eResistanceType.RT_RH;
                                // Charges through the positive current relay and switches in the H
                                // voltage relays. m_ertResType must be set first because
                                // iTest_setup picks the channel and the stored gain from it.
                                iErr = iTest_setup(Program.clsTD.m_uIPosRelay, Program.clsTD.m_uVPosRlyIndexH, Program.clsTD.m_uVNegRlyIndexH);
                            }
                            else
                            {
                                // mark measurement as settled
                                m_bHSettled = true;
                            }
                        }

                        if (iErr != eError.ERR_NONE)
                        {
                            vRaise_debug_event(iErr.ToString());
                        }
                    }
                }

                // X resistance only if there is an X side windings
                if ((iErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
                {
                    // X setup runs only after everything above succeeded and only if the
                    // transformer has an X side; otherwise X is marked settled, like H above.
                    if (Program.clsTD.m_uVPosRlyIndexX != ushort.MaxValue)
                    {
                        uint uiI;
                        // If H was set up, current already flows. uint.MaxValue then tells
                        // iTest_setup to skip charging and current calibration and only switch the
                        // X voltage relays and gain. With no H side, X is charged through the
                        // positive current relay.
                        if (Program.clsTD.m_uVPosRlyIndexH != ushort.MaxValue)
                        {
                            uiI = uint.MaxValue;
                        }
                        else
                        {
                            uiI = Program.clsTD.m_uIPosRelay;
                        }
                        m_ertResType = eResistanceType.RT_RX;
                        vRaise_debug_event(clsMMath.strGet_time() + "  Setup X");
                        iErr = iTest_setup(uiI, Program.clsTD.m_uVPosRlyIndexX, Program.clsTD.m_uVNegRlyIndexX);
                    }
                    else
                    {
                        // mark measurement as settled
                        m_bXSettled = true;
                    }
                }

                if (iErr != eError.ERR_NONE)
                {
                    vRaise_debug_event(iErr.ToString());
                }
            }

            // Calibration runs after charging, while current flows, and only if setup succeeded.
            if ((iErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
            {
                bool bIs20K;

                // MTO_250 types have no 20K resistor step. On other types the resistor's current
                // state is remembered in bIs20K so it can be put back after a successful
                // calibration.
                if (Program.s_eMTOType != eMTOType.MTO_250)
                {
                    // If 20K resistor is in on the V relay board, take it out for the 
                    // internal calibration.
                    if (Program.clsRW.bIs_20K_resistor((UInt16)Program.s_clsIO.VRly))
                    {
                        bIs20K = true;
                        iErr = Program.clsRW.iSet_20K_resistor(false);
                    }
                    else
                    {
                        bIs20K = false;
                    }
                }
                else
                {
                    bIs20K = false;
                }

                // Calibrate the A/D voltage channel
                if (iErr == eError.ERR_NONE)
                {
                    vRaise_debug_event("CALIBRATE VOLTAGE");

                    // MTO_250 calibrates channel 1 only when there is an H side and channel 4 only
                    // when there is an X side, each with its own gain, then re-applies the stored
                    // X and H reference gains. Other types calibrate channel 1 only.
                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        // Calibrate channel 1.
                        if (Program.clsTD.m_uVPosRlyIndexH != ushort.MaxValue)
                        {
                            iErr = iCalib_volt_channel(clsHWIO.c_uChannel1, 0x0080);
                        }

                        // Calibrate channel 4.
                        if (Program.clsTD.m_uVPosRlyIndexX != ushort.MaxValue)
                        {
                            iErr = iCalib_volt_channel(clsHWIO.c_uChannel4, 0x0010);
                        }

                        Program.clsRW.iSet_volt_ref_gain(Program.clsTD.m_uVoltGainX);
                        Program.clsRW.iSet_volt_ref_gain(Program.clsTD.m_uVoltGainH);
                    }
                    else
                    {
                        iErr = iCalib_volt_channel(clsHWIO.c_uChannel1, 0x0080);
                    }
                }

                // A calibration error skips the pause and leaves the 20K resistor out.
                if (iErr != eError.ERR_NONE)
                {
                    vRaise_debug_event("Error during calibration: " + iErr.ToString());
                }
                else
                {
                    // Waits 500 ms after calibration before putting the 20K resistor back.
                    System.Threading.Thread.Sleep(500);

                    if (Program.s_eMTOType != eMTOType.MTO_250)
                    {
                        if (bIs20K)
                        {
                            iErr = Program.clsRW.iSet_20K_resistor(true);
                        }
                    }
                }
            }

            if (Program.s_bResetSnubOff)
            {
                // V3.5 hardware might have SNUB_OFF bit stuck high, attempt to reset it.
                Program.clsRW.iSet_snuboff(false);
                vRaise_debug_event("Reset SNUB_OFF (0x0080) bit: 0x" + Program.s_clsIO.Power.ToString("X"));
            }

            if (!Program.s_bUseStop)
            {
                m_bInSetup = false;
            }

            return iErr;
        }

        /// <summary>
        /// Calibrates the given A/D channel's voltage.
        /// </summary>
        /// <param name="uChannel">A/D Channel</param>
        /// <param name="uGain">Voltage Gain</param>
        /// <returns>eError</returns>
        public eError iCalib_volt_channel(ushort uChannel, ushort uGain)
        {
            // Held true for the whole calibration and cleared at the end on every path, since the
            // method has a single exit.
            Program.clsFnc.m_bCalibratingADC = true;

            vRaise_debug_event("Calibrating channel " + uChannel.ToString());

            eError iErr;
            // The relay settings here, may need to changed.
            if ((iErr = Program.clsRW.iSet_channel(uChannel)) == eError.ERR_NONE)
            {
                vRaise_debug_event("Zero calibration for 2.5V");
                if ((iErr = Program.clsFnc.iZeroCalib_1(uGain, true)) == eError.ERR_NONE)
                {
                    // On MTO_250, channel 1 results go to the base fields and any other channel to
                    // the Ch2 fields, which vSetup_gain_calib uses for X. Other types always use
                    // the base fields. The same rule applies to the three stores below.
                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        if (uChannel == clsHWIO.c_uChannel1)
                        {
                            Program.clsTD.m_uZeroCalibVoltGain = Program.clsRW.m_uCalZero;
                        }
                        else
                        {
                            Program.clsTD.m_uZeroCalibVoltGainCh2 = Program.clsRW.m_uCalZero;
                        }
                    }
                    else
                    {
                        Program.clsTD.m_uZeroCalibVoltGain = Program.clsRW.m_uCalZero;
                    }

                    vRaise_debug_event("Full scale calibration for 2.5V");
                    if ((iErr = Program.clsFnc.iFullCalib_1(uGain, true)) == eError.ERR_NONE)
                    {
                        if (Program.s_eMTOType == eMTOType.MTO_250)
                        {
                            if (uChannel == clsHWIO.c_uChannel1)
                            {
                                Program.clsTD.m_uFullScaleCalibVoltGain = Program.clsRW.m_uCalFull;
                            }
                            else
                            {
                                Program.clsTD.m_uFullScaleCalibVoltGainCh2 = Program.clsRW.m_uCalFull;
                            }
                        }
                        else
                        {
                            Program.clsTD.m_uFullScaleCalibVoltGain = Program.clsRW.m_uCalFull;
                        }
                    }
                }

                // The 25 V pass also runs only if the test has not been cancelled.
                if ((iErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
                {
                    vRaise_debug_event("Zero calibration for 25V");
                    if ((iErr = Program.clsFnc.iZeroCalib_1(0x0040, true)) == eError.ERR_NONE)
                    {
                        if (Program.s_eMTOType == eMTOType.MTO_250)
                        {
                            if (uChannel == clsHWIO.c_uChannel1)
                            {
                                Program.clsTD.m_uZeroCalibRefGain = Program.clsRW.m_uCalZero;
                            }
                            else
                            {
                                Program.clsTD.m_uZeroCalibRefGainCh2 = Program.clsRW.m_uCalZero;
                            }
                        }
                        else
                        {
                            Program.clsTD.m_uZeroCalibRefGain = Program.clsRW.m_uCalZero;
                        }

                        vRaise_debug_event("Full scale calibration for 25V");
                        if ((iErr = Program.clsFnc.iFullCalib_1(0x0040, true)) == eError.ERR_NONE)
                        {
                            if (Program.s_eMTOType == eMTOType.MTO_250)
                            {
                                if (uChannel == clsHWIO.c_uChannel1)
                                {
                                    Program.clsTD.m_uFullScaleCalibRefGain = Program.clsRW.m_uCalFull;
                                }
                                else
                                {
                                    Program.clsTD.m_uFullScaleCalibRefGainCh2 = Program.clsRW.m_uCalFull;
                                }
                            }
                            else
                            {
                                Program.clsTD.m_uFullScaleCalibRefGain = Program.clsRW.m_uCalFull;
                            }
                        }
                    }
                }

                // Recomputes the H and X calibration offsets for their current stored gains;
                // m_ertResType ends as RT_RX.
                if ((iErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
                {
                    // Setup gain calibration data
                    m_ertResType = eResistanceType.RT_RH;
                    vSetup_gain_calib(Program.clsTD.m_uVoltGainH, m_ertResType);

                    m_ertResType = eResistanceType.RT_RX;
                    vSetup_gain_calib(Program.clsTD.m_uVoltGainX, m_ertResType);

                    // On MTO_250, only the side that belongs to the calibrated channel gets its
                    // gain applied, and only if that side's stored gain is nonzero. Other types
                    // apply X's gain when it is nonzero and H's otherwise. The applied gain is
                    // recorded in m_uLastGain.
                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        if ((Program.clsTD.m_uVoltGainX != 0) && (uChannel == clsHWIO.c_uChannel4))
                        {
                            iErr = Program.clsFnc.iChange_volt_gain(eResistanceType.RT_RX, true);
                            m_uLastGain = Program.clsTD.m_uVoltGainX;
                        }
                        else if ((Program.clsTD.m_uVoltGainH != 0) && (uChannel == clsHWIO.c_uChannel1))
                        {
                            iErr = Program.clsFnc.iChange_volt_gain(eResistanceType.RT_RH, true);
                            m_uLastGain = Program.clsTD.m_uVoltGainH;
                        }
                    }
                    else
                    {
                        if (Program.clsTD.m_uVoltGainX != 0)
                        {
                            iErr = Program.clsFnc.iChange_volt_gain(eResistanceType.RT_RX, true);
                            m_uLastGain = Program.clsTD.m_uVoltGainX;
                        }
                        else
                        {
                            iErr = Program.clsFnc.iChange_volt_gain(eResistanceType.RT_RH, true);
                            m_uLastGain = Program.clsTD.m_uVoltGainH;
                        }
                    }
                }
            }
            Program.clsFnc.m_bCalibratingADC = false;
            return iErr; 
        }

        /// <summary>
        /// Measures the winding resistance
        /// </summary>
        /// <returns>eError</returns>
        public eError iMeasure()
        {
            // Three errors are kept and merged at the end. iErr holds the loop and termination
            // result, iErr1 a cancel, interlock or ESD result, and iErr2 the result of telling the
            // MTO that the test stopped.
            eError iErr = eError.ERR_NONE;
            eError iErr1 = eError.ERR_NONE;
            eError iErr2 = eError.ERR_NONE;
            ushort uBBMCount;
            long lTimeInMilliSec;
            long lSetupTime;

            // With s_bUseStop, this method owns m_bInSetup from here until the loop starts, and
            // clears it again on exit.
            if (Program.s_bUseStop)
            {
                m_bInSetup = true;
            }
            // Every run starts unsettled. The side and winding flags, the last-digit reference
            // strings and the units carried between formatting calls are cleared, so the settle
            // checks begin from scratch.
            m_bHSettled = false;
            m_bHSettledWinding1 = false;
            m_bHSettledWinding2 = false;
            m_bXSettled = false;
            m_bXSettledWinding1 = false;
            m_bXSettledWinding2 = false;
            m_bXResSettledWinding1 = false;
            m_bXResSettledWinding2 = false;
            m_bHResSettledWinding1 = false;
            m_bHResSettledWinding2 = false;
            m_strLastDigitStartValueH = "";
            m_strLastDigitStartValueH1 = "";
            m_strLastDigitStartValueX = "";
            m_strLastDigitStartValueX1 = "";
            m_emuRH = clsMMath.eMeasurementUnits.NONE;
            m_emuRH1 = clsMMath.eMeasurementUnits.NONE;
            m_emuRX = clsMMath.eMeasurementUnits.NONE;
            m_emuRX1 = clsMMath.eMeasurementUnits.NONE;
            // A fresh setup starts both sides at gain 0 with matching previous gains; a resumed
            // run keeps whatever gains the last run left.
            if (!m_bSkipMeasSetup)
            {
                Program.clsTD.m_uVoltGainH = 0; // make sure it starts out as a high gain, since inital setup is with high current
                Program.clsTD.m_uVoltGainHPrev = 0; // assume high side and initialize to high gain
                Program.clsTD.m_uVoltGainX = 0; // make sure it starts out as a high gain, since inital setup is with high current
                Program.clsTD.m_uVoltGainXPrev = 0; // assume high side and initialize to high gain
            }
            // Break-before-make checking is switched off while configuring; the result is
            // overwritten by later calls.
            iErr = Program.s_clsIO.iCheck_break_b4_make(false);
            m_uiHStableStartTime = 0;
            m_uiXStableStartTime = 0;
            // Primes the simulator, if one is active, with the current relay words before any
            // reading.
            vSetup_simulator();
            Application.DoEvents();

            // Ticks are 100 ns, so dividing by 10000 gives milliseconds; this is used to log the
            // total setup time.
            DateTime dtNow = DateTime.Now;
            lSetupTime = dtNow.Ticks / 10000;

            if (!m_bDischargeOnly)
            {
                vRaise_debug_event(clsMMath.strGet_time() + "  Start Resistance Test");
                // Tells the MTO a resistance test is starting. A failure leaves iErr set, which
                // skips averaging setup, charging and the whole measuring loop.
                if ((iErr = Program.s_clsIO.iStart_stop_test(true)) != eError.ERR_NONE)
                {
                    vRaise_debug_event("  Error telling MTO resistance measurement is starting: " + iErr.ToString());
                }
                else
                {
                    // On non-250 types the Vicor temperature is read. A read failure is logged
                    // with its error and, since it stays in iErr, stops the run before setup.
                    if (Program.s_eMTOType != eMTOType.MTO_250)
                    {
                        double dTemp;
                        if ((iErr = Program.clsFnc.iRead_vicor_temp(out dTemp)) != eError.ERR_NONE)
                        {
                            vRaise_debug_event("  Vicor temperature: " + dTemp.ToString("N2") + ", Error: " + iErr.ToString());
                        }
                    }
                    if ((iErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
                    {
                        // Sizes the raw V/I and resistance running averages: from the
                        // configuration normally, or 6 and 6 during calibration verification.
                        if (!m_bCalibVerification)
                        {
                            Program.clsTD.vInit_averages(Program.s_clsCfg.m_uRawReadingPntsToAvg, Program.s_clsCfg.m_uResistancePntsToAvg);
                            vRaise_debug_event("  V/I pnts to avg: " + Program.s_clsCfg.m_uRawReadingPntsToAvg.ToString() +
                                    ", Resistance pnts to avg: " + Program.s_clsCfg.m_uResistancePntsToAvg.ToString());
                        }
                        else
                        {
                            Program.clsTD.vInit_averages(6, 6);
                        }

                        // A fresh run powers up and charges through iMeasure_setup; a resumed run
                        // only re-selects the voltage mux and re-enables break-before-make
                        // checking.
                        if ((!m_bSkipMeasSetup) && (!Program.m_bCancelTest))
                        {
                            // Setup power supply etc
                            iErr = iMeasure_setup();    // This will power up the vicor, and ramp up the current.
                        }
                        else
                        {
                            vRaise_debug_event("Set Register 0x314 to VMUX IM_S1");
                            // The mux error is only logged, because iErr is replaced by the next
                            // call.
                            if ((iErr = Program.clsRW.iSet_mux_input(0x20)) != eError.ERR_NONE)
                            {
                                vRaise_debug_event(iErr.ToString());
                            }

                            // Send the break-b4-make count for checking.
                            iErr = Program.s_clsIO.iCheck_break_b4_make(true);
                        }
                    }
                }
            }
            else
            {
                vRaise_debug_event(clsMMath.strGet_time() + "  Start Discharge only");
            }
            Application.DoEvents();

            // From here on, only runs that set up cleanly and were not cancelled take
            // measurements.
            if ((iErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
            {
                if (!m_bDischargeOnly)
                {
                    // During calibration verification, break-before-make checking stays off;
                    // otherwise it is switched on now that the current is up.
                    if (!m_bCalibVerification)
                    {
                        // Send command to MTO board to check long and short break-b4-make counts.
                        vRaise_debug_event("  Start checking for break before make.");
                        iErr = Program.s_clsIO.iCheck_break_b4_make(true);
                    }
                    else
                    {
                        vRaise_debug_event("  In calibration verification, stop checking for break before make.");
                        // Stop checking for break before make during calibration verification.
                        iErr = Program.s_clsIO.iCheck_break_b4_make(false);
                    }

                    // Turn on checking for discharge sense on the timer.
                    Program.clsRW.m_bCheckDischargeSense = true;

                    // Setup the test state
                    vSetup_states();
                    // vSetup_states must run before the first state is taken, since it writes
                    // m_eStates and resets m_iStateIndex to 0.
                    m_eState = m_eStates[0];

                    vRaise_debug_event("Send individual commands to read current and voltages.");

                    vRaise_status_event(eStatusMsgs.SM_TESTING);

                    vRaise_debug_event(clsMMath.strGet_time() + "  Start resistance measuring");

                    lTimeInMilliSec = (DateTime.Now.Ticks / 10000) - lSetupTime;
                    vRaise_debug_event("  Total setup time: " + lTimeInMilliSec.ToString());

                    // Counts consecutive out-of-band current averages; it is reset whenever an
                    // average falls back inside the band.
                    ushort uOutOfSpecI = 0;

                    vRaise_debug_event("  Reset soft and hard break before make flags.");
                    // Reads and clears the long and short break-before-make counts (second
                    // argument true), so counts gathered during setup are not reported in the
                    // loop.
                    Program.s_clsIO.iGet_break_before_make(true, true, out uBBMCount);
                    Program.s_clsIO.iGet_break_before_make(false, true, out uBBMCount);
                    // On MTO_250 types the actual current is read on channel 3. With a firmware
                    // version above 1024 and no simulator, the IDAC is set to that current as a
                    // fraction of full scale. iErr is forced back to ERR_NONE afterwards, so a
                    // failure here never stops the run.
                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        // Get the actual current
                        vRaise_debug_event("iMeasure: setting channel to 3.");
                        if ((iErr = Program.clsRW.iSet_channel(clsHWIO.c_uChannel3)) == eError.ERR_NONE)
                        {
                            double dCurrent;
                            vRaise_debug_event("iMeasure: reading current.");
                            iErr = Program.clsRW.iRead_current(out dCurrent);
                            vRaise_debug_event("    Current = " + dCurrent.ToString("N7") + ", iErr = " + iErr.ToString());
                            if ((Program.s_clsIO.m_uFWVersion) > 1024 && clsLibMain.s_clsSim.m_iSimulate == 0)
                            {
                                iErr = Program.clsRW.iSet_IDAC((float)dCurrent/Program.clsFnc.fGet_full_scale_current());
                            }
                            iErr = eError.ERR_NONE;
                        }
                    }

                    if (Program.s_clsCfg.m_bStabilizeReadingsEnable)
                    {
                        // Starts the stabilize window that vCheck_settle measures against.
                        m_dtStartMeas = DateTime.Now;
                    }

                    if (Program.s_bUseStop)
                    {
                        m_bInSetup = false;
                    }

                    m_bMeasureResistance = true;
                    // Each pass runs one state, then checks break-before-make, advances the state
                    // and yields to the UI. Any error, a cancel or a cleared m_bMeasureResistance
                    // ends the loop.
                    while ((m_bMeasureResistance) && (!Program.m_bCancelTest) && (iErr == eError.ERR_NONE))
                    {
                        double dValue = 0;
                        // If power supply voltage needs to be set...
                        if ((Program.s_eMTOModel != eMTOModel.MODEL_MTO_250) && (m_bSetPowerSupplyVolt) && (!m_bPowerSupplyVoltLowered))
                        {
                            // Applies a lower supply voltage requested by the oscillation
                            // correction, on non-250 models. The request flag is cleared first, so
                            // a failed attempt is only logged and is not retried until a new
                            // request arrives.
                            m_bSetPowerSupplyVolt = false;

                            clsLog.vLog("Set power supply to: " + m_fPowerSupply.ToString("N2"));
                            eError iErrPwr = Program.clsRW.iSet_voltage(m_fPowerSupply);
                            if (iErrPwr != eError.ERR_NONE)
                            {
                                clsLog.vLog("Error setting power supply voltage: " + iErrPwr.ToString());
                            }
                            else
                            {
                                m_bPowerSupplyVoltLowered = true;
                                vRaise_debug_event("Power Supply Lowered");
                            }
                        }

                        switch (m_eState)
                        {
                            // Current state: reads channel 3 into the current running average,
                            // shows it in amps and checks the set-current band.
                            case eMeterState.MS_CURRENT:
                                if (Program.bIs_MTO250())
                                {
                                    Program.clsRW.vRequest_250_status();
                                    // On a 250 unit an open interlock cancels the test; the read
                                    // below still runs, and the loop ends at its next check.
                                    if (Program.s_clsIO.m_b250InterLock == false)
                                    {
                                        Program.m_bCancelTest = true;
                                    }
                                }

                                vRaise_debug_event("Read Current");
                                // The relay index is not used for current, so ushort.MaxValue is
                                // passed.
                                iErr = iResistance_meter(ushort.MaxValue, eMeasType.MT_CURRENT, Program.clsTD.m_clsRACurrent);
                                if (iErr == eError.ERR_NONE)
                                {
                                    // Scales the averaged reading from mA to A according to the
                                    // hardware control level.
                                    dValue = clsMMath.dScale_mAmp_to_Amp(Program.s_clsIO.m_uIControl, Program.clsTD.m_clsRACurrent.dAvg);
                                    m_dLastMeasI = dValue;

                                    vShow_current(dValue);

                                    if (!m_bCalibVerification)
                                    {
                                        // Band check against the set current, MTO_300 and MTO_250
                                        // models only. Example: with a set current of 10 A,
                                        // averages of 7.5 A then 7.8 A make uOutOfSpecI 1 then 2.
                                        // That reaches c_uMaxBadIValues and stops the loop with
                                        // RC_BB4M_LONG.
                                        if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_300) || (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250))
                                        {
                                            if ((Program.clsTD.m_clsRACurrent.dAvg < c_dMinIPercent * Program.clsRW.m_dISet) ||
                                                (Program.clsTD.m_clsRACurrent.dAvg > c_dMaxIPercent * Program.clsRW.m_dISet))
                                            {
                                                if (++uOutOfSpecI >= c_uMaxBadIValues)
                                                {
                                                    vRaise_debug_event("I = " + Program.clsTD.m_clsRACurrent.dAvg.ToString("N7") +
                                                            ", Start I = " + Program.clsRW.m_dISet.ToString("N7"));
                                                    iErr = (eError)MTOErr.RC_BB4M_LONG;
                                                }
                                            }
                                            else
                                            {
                                                uOutOfSpecI = 0;
                                            }
                                        }
                                    }

                                    // Check for instability
                                    if (iCheck_stddev(Program.clsTD.m_clsRACurrent, 0.05) != eError.ERR_NONE)
                                    {
                                        Program.m_bCancelTest = true;
                                    }
                                }
                                break;

                            // The positive X reading only feeds its average; resistance is formed
                            // after the matching negative reading in the next state.
                            case eMeterState.MS_POS_VOLT_X:
                                if (Program.clsTD.m_uVPosRlyIndexX != ushort.MaxValue)
                                {
                                    m_ertResType = eResistanceType.RT_RX;
                                    vSet_active_label(m_eState);
                                    vRaise_debug_event("Read Pos X Volt: Idx=" + Program.clsTD.m_uVPosRlyIndexX.ToString());
                                    iErr = iResistance_meter(Program.clsTD.m_uVPosRlyIndexX, eMeasType.MT_POS_VOLT, Program.clsTD.m_clsRAPosVoltX);
                                    if (iErr == eError.ERR_NONE)
                                    {
                                        // Check for instability
                                        if (iCheck_stddev(Program.clsTD.m_clsRAPosVoltX, 0.2) != eError.ERR_NONE)
                                        {
                                            Program.m_bCancelTest = true;
                                        }
                                    }
                                }
                                break;

                            case eMeterState.MS_NEG_VOLT_X:
                                // Skipped for one pass after vCheck_volt_reading reset the X
                                // averages. The flag is cleared after this case in every event, so
                                // the next cycle reads normally.
                                if ((Program.clsTD.m_uVNegRlyIndexX != ushort.MaxValue) && (!m_bPosVoltResetX))
                                {
                                    m_ertResType = eResistanceType.RT_RX;
                                    vSet_active_label(m_eState);
                                    vRaise_debug_event("Read Neg X Volt: Idx=" + Program.clsTD.m_uVNegRlyIndexX.ToString());
                                    iErr = iResistance_meter(Program.clsTD.m_uVNegRlyIndexX, eMeasType.MT_NEG_VOLT, Program.clsTD.m_clsRANegVoltX);
                                    if (iErr == eError.ERR_NONE)
                                    {
                                        // Check for instability
                                        if (iCheck_stddev(Program.clsTD.m_clsRANegVoltX, 0.2) != eError.ERR_NONE)
                                        {
                                            Program.m_bCancelTest = true;
                                        }
                                        else
                                        {
                                            // The voltage across the winding is half the
                                            // difference of the averages, taken by magnitude.
                                            // Example: +1.05 V positive and -0.95 V negative give
                                            // |2.00| / 2 = 1.00 V.
                                            dValue = Math.Abs(Program.clsTD.m_clsRAPosVoltX.dAvg - Program.clsTD.m_clsRANegVoltX.dAvg) / 2;

                                            vRaise_data_event(eMTODataType.MRD_VX, dValue.ToString("N6"), dValue);

                                            // Polarity is positive when the positive-relay average
                                            // is the larger of the two, equality included.
                                            if (Program.clsTD.m_clsRAPosVoltX.dAvg >= Program.clsTD.m_clsRANegVoltX.dAvg)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_POLARITY_X, "+", 0);
                                            }
                                            else
                                            {
                                                vRaise_data_event(eMTODataType.MRD_POLARITY_X, "-", 0);
                                            }

                                            // Computes, averages and displays resistance from the
                                            // averaged voltages and current. The returned single
                                            // value is what the high-resistance check and the
                                            // settle check see. A value above the configured
                                            // maximum stops the loop with RC_RES_TOO_HIGH.
                                            dValue = dCalc_display_resistance(Program.clsTD.m_clsRANegVoltX.dAvg, Program.clsTD.m_clsRAPosVoltX.dAvg,
                                                                Program.clsTD.m_clsRACurrent.dAvg,
                                                                Program.clsTD.m_clsRARx, eMTODataType.MRD_RX);
                                            if (bResistance_too_high(dValue))
                                            {
                                                iErr = (eError)MTOErr.RC_RES_TOO_HIGH;
                                            }
                                            else
                                            {
                                                vRaise_debug_event("Check settle for X.");
                                                vCheck_settle(dValue, Program.clsTD.m_clsRARx, eMTODataType.MRD_RX_SETTLE);
                                            }
                                        }
                                    }
                                }
                                // Cleared even when the read was skipped, so only one negative
                                // read is lost per reset.
                                m_bPosVoltResetX = false;
                                break;

                            // X winding 2 uses its own relay indexes and averages but the shared
                            // current average; its polarity event is shared with winding 1.
                            case eMeterState.MS_POS_VOLT_X_WINDING_2:
                                if (Program.clsTD.m_uVPosRlyIndexXWinding2 != ushort.MaxValue)
                                {
                                    m_ertResType = eResistanceType.RT_RX;
                                    vSet_active_label(m_eState);
                                    vRaise_debug_event("Read Pos X Volt winding 2: Idx=" + Program.clsTD.m_uVPosRlyIndexXWinding2.ToString());
                                    iErr = iResistance_meter(Program.clsTD.m_uVPosRlyIndexXWinding2, eMeasType.MT_POS_VOLT, Program.clsTD.m_clsRAPosVoltXWinding2);
                                    if (iErr == eError.ERR_NONE)
                                    {
                                        // Check for instability
                                        if (iCheck_stddev(Program.clsTD.m_clsRAPosVoltXWinding2, 0.2) != eError.ERR_NONE)
                                        {
                                            Program.m_bCancelTest = true;
                                        }
                                    }
                                }
                                break;

                            case eMeterState.MS_NEG_VOLT_X_WINDING_2:
                                if (Program.clsTD.m_uVNegRlyIndexXWinding2 != ushort.MaxValue)
                                {
                                    m_ertResType = eResistanceType.RT_RX;
                                    vSet_active_label(m_eState);
                                    vRaise_debug_event("Read Neg X Volt winding 2: Idx=" + Program.clsTD.m_uVNegRlyIndexXWinding2.ToString());
                                    iErr = iResistance_meter(Program.clsTD.m_uVNegRlyIndexXWinding2, eMeasType.MT_NEG_VOLT, Program.clsTD.m_clsRANegVoltXWinding2);
                                    if (iErr == eError.ERR_NONE)
                                    {
                                        // Check for instability
                                        if (iCheck_stddev(Program.clsTD.m_clsRANegVoltXWinding2, 0.2) != eError.ERR_NONE)
                                        {
                                            Program.m_bCancelTest = true;
                                        }
                                        else
                                        {
                                            dValue = Math.Abs(Program.clsTD.m_clsRAPosVoltXWinding2.dAvg - Program.clsTD.m_clsRANegVoltXWinding2.dAvg) / 2;
                                            vRaise_data_event(eMTODataType.MRD_VX_WINDING_2, dValue.ToString("N6"), dValue);

                                            if (Program.clsTD.m_clsRAPosVoltXWinding2.dAvg >= Program.clsTD.m_clsRANegVoltXWinding2.dAvg)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_POLARITY_X, "+", 0);
                                            }
                                            else
                                            {
                                                vRaise_data_event(eMTODataType.MRD_POLARITY_X, "-", 0);
                                            }

                                            // Resistance for X winding 2 goes into its own running
                                            // average and display field, and settles under
                                            // MRD_RX_SETTLE_WINDING_2.
                                            dValue = dCalc_display_resistance(Program.clsTD.m_clsRANegVoltXWinding2.dAvg, Program.clsTD.m_clsRAPosVoltXWinding2.dAvg,
                                                                Program.clsTD.m_clsRACurrent.dAvg,
                                                                Program.clsTD.m_clsRARxWinding2, eMTODataType.MRD_RX_WINDING_2);
                                            if (bResistance_too_high(dValue))
                                            {
                                                iErr = (eError)MTOErr.RC_RES_TOO_HIGH;
                                            }
                                            else
                                            {
                                                vRaise_debug_event("Check settle for X winding 2.");
                                                vCheck_settle(dValue, Program.clsTD.m_clsRARxWinding2, eMTODataType.MRD_RX_SETTLE_WINDING_2);
                                            }
                                        }
                                    }
                                }
                                break;

#region POS_VOLT_H
                            // The H states mirror the X states: the positive reading comes first,
                            // then the negative state forms voltage, polarity and resistance.
                            case eMeterState.MS_POS_VOLT_H:
                                if (Program.clsTD.m_uVPosRlyIndexH != ushort.MaxValue)
                                {
                                    m_ertResType = eResistanceType.RT_RH;
                                    vSet_active_label(m_eState);
                                    vRaise_debug_event("Read Pos H Volt: Idx=" + Program.clsTD.m_uVPosRlyIndexH.ToString());
                                    iErr = iResistance_meter(Program.clsTD.m_uVPosRlyIndexH, eMeasType.MT_POS_VOLT, Program.clsTD.m_clsRAPosVoltH);
                                    if (iErr == eError.ERR_NONE)
                                    {
                                        // Check for instability
                                        if (iCheck_stddev(Program.clsTD.m_clsRAPosVoltH, 0.2) != eError.ERR_NONE)
                                        {
                                            Program.m_bCancelTest = true;
                                        }
                                    }
                                }
                                break;
#endregion POS_VOLT_H

#region NEG_VOLT_H
                            case eMeterState.MS_NEG_VOLT_H:
                                // Like the negative X state, this is skipped once after an H
                                // average reset.
                                if ((Program.clsTD.m_uVNegRlyIndexH != ushort.MaxValue) && (!m_bPosVoltResetH))
                                {
                                    m_ertResType = eResistanceType.RT_RH;
                                    vSet_active_label(m_eState);
                                    vRaise_debug_event("Read Neg H Volt: Idx=" + Program.clsTD.m_uVNegRlyIndexH.ToString());
                                    iErr = iResistance_meter(Program.clsTD.m_uVNegRlyIndexH, eMeasType.MT_NEG_VOLT, Program.clsTD.m_clsRANegVoltH);
                                    if (iErr == eError.ERR_NONE)
                                    {
                                        // Check for instability
                                        if (iCheck_stddev(Program.clsTD.m_clsRANegVoltH, 0.2) != eError.ERR_NONE)
                                        {
                                            Program.m_bCancelTest = true;
                                        }
                                        else
                                        {
                                            // Same half-difference rule as for X; for example,
                                            // +0.52 V and -0.48 V give 0.50 V.
                                            dValue = Math.Abs(Program.clsTD.m_clsRAPosVoltH.dAvg - Program.clsTD.m_clsRANegVoltH.dAvg) / 2;
                                            vRaise_data_event(eMTODataType.MRD_VH, dValue.ToString("N6"), dValue);

                                            if (Program.clsTD.m_clsRAPosVoltH.dAvg >= Program.clsTD.m_clsRANegVoltH.dAvg)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_POLARITY_H, "+", 0);
                                            }
                                            else
                                            {
                                                vRaise_data_event(eMTODataType.MRD_POLARITY_H, "-", 0);
                                            }

                                            dValue = dCalc_display_resistance(Program.clsTD.m_clsRANegVoltH.dAvg, Program.clsTD.m_clsRAPosVoltH.dAvg,
                                                                Program.clsTD.m_clsRACurrent.dAvg,
                                                                Program.clsTD.m_clsRARh, eMTODataType.MRD_RH);
                                            if (bResistance_too_high(dValue))
                                            {
                                                iErr = (eError)MTOErr.RC_RES_TOO_HIGH;
                                            }
                                            else
                                            {
                                                vRaise_debug_event("Check settle for H.");
                                                vCheck_settle(dValue, Program.clsTD.m_clsRARh, eMTODataType.MRD_RH_SETTLE);
                                            }
                                        }
                                    }
                                }
                                // Cleared after every pass through this state, whether or not the
                                // reading was taken.
                                m_bPosVoltResetH = false;
                                break;
#endregion NEG_VOLT_H

#region POS_VOLT_H_WINDING_2
                            // H winding 2 positive reading, present only when m_b2HWindings added
                            // it to the table.
                            case eMeterState.MS_POS_VOLT_H_WINDING_2:
                                if (Program.clsTD.m_uVPosRlyIndexHWinding2 != ushort.MaxValue)
                                {
                                    m_ertResType = eResistanceType.RT_RH;
                                    vSet_active_label(m_eState);
                                    vRaise_debug_event("Read Pos H Volt winding 2: Idx=" + Program.clsTD.m_uVPosRlyIndexHWinding2.ToString());
                                    iErr = iResistance_meter(Program.clsTD.m_uVPosRlyIndexHWinding2, eMeasType.MT_POS_VOLT, Program.clsTD.m_clsRAPosVoltHWinding2);
                                    if (iErr == eError.ERR_NONE)
                                    {
                                        // Check for instability
                                        if (iCheck_stddev(Program.clsTD.m_clsRAPosVoltHWinding2, 0.2) != eError.ERR_NONE)
                                        {
                                            Program.m_bCancelTest = true;
                                        }
                                    }
                                }
                                break;
#endregion POS_VOLT_H_WINDING_2

#region NEG_VOLT_H_WINDING_2
                            case eMeterState.MS_NEG_VOLT_H_WINDING_2:
                                if (Program.clsTD.m_uVNegRlyIndexHWinding2 != ushort.MaxValue)
                                {
                                    m_ertResType = eResistanceType.RT_RH;
                                    vSet_active_label(m_eState);
                                    vRaise_debug_event("Read Neg H Volt winding 2: Idx=" + Program.clsTD.m_uVNegRlyIndexHWinding2.ToString());
                                    iErr = iResistance_meter(Program.clsTD.m_uVNegRlyIndexHWinding2, eMeasType.MT_NEG_VOLT, Program.clsTD.m_clsRANegVoltHWinding2);
                                    if (iErr == eError.ERR_NONE)
                                    {
                                        // Check for instability
                                        if (iCheck_stddev(Program.clsTD.m_clsRANegVoltHWinding2, 0.2) != eError.ERR_NONE)
                                        {
                                            Program.m_bCancelTest = true;
                                        }
                                        else
                                        {
                                            // Voltage, polarity and resistance for H winding 2,
                                            // sharing the H polarity event with winding 1.
                                            dValue = Math.Abs(Program.clsTD.m_clsRAPosVoltHWinding2.dAvg - Program.clsTD.m_clsRANegVoltHWinding2.dAvg) / 2;
                                            vRaise_data_event(eMTODataType.MRD_VH_WINDING_2, dValue.ToString("N6"), dValue);
                                            if (Program.clsTD.m_clsRAPosVoltHWinding2.dAvg >= Program.clsTD.m_clsRANegVoltHWinding2.dAvg)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_POLARITY_H, "+", 0);
                                            }
                                            else
                                            {
                                                vRaise_data_event(eMTODataType.MRD_POLARITY_H, "-", 0);
                                            }

                                            dValue = dCalc_display_resistance(Program.clsTD.m_clsRANegVoltHWinding2.dAvg, Program.clsTD.m_clsRAPosVoltHWinding2.dAvg,
                                                                Program.clsTD.m_clsRACurrent.dAvg,
                                                                Program.clsTD.m_clsRARhWinding2, eMTODataType.MRD_RH_WINDING_2);
                                            if (bResistance_too_high(dValue))
                                            {
                                                iErr = (eError)MTOErr.RC_RES_TOO_HIGH;
                                            }
                                            else
                                            {
                                                vRaise_debug_event("Check settle for H winding 2.");
                                                vCheck_settle(dValue, Program.clsTD.m_clsRARhWinding2, eMTODataType.MRD_RH_SETTLE_WINDING_2);
                                            }
                                        }
                                    }
                                }
                                break;
#endregion NEG_VOLT_H_WINDING_2
                            case eMeterState.MS_POS_VOLT_H_X:
                                // MTO_250 single-winding table: one pass reads both sides'
                                // positive voltages with a single relay write through
                                // iDo_reading_volt_50.
                                vSet_active_label(eMeterState.MS_POS_VOLT_H_X);
                                // Read Pos Volt H and X
                                iErr = iDo_reading_volt_50(Program.clsTD.m_uVPosRlyIndexH, Program.clsTD.m_uVPosRlyIndexX, Program.clsTD.m_clsRAPosVoltH, 
                                Program.clsTD.m_clsRAPosVoltX);
                                if (iErr == eError.ERR_NONE)
                                {
                                    vRaise_debug_event("Read Pos H Volt: Idx=" + Program.clsTD.m_uVPosRlyIndexH.ToString());
                                    vRaise_debug_event("Read Pos X Volt: Idx=" + Program.clsTD.m_uVPosRlyIndexX.ToString());

                                    // Check for instability
                                    if (iCheck_stddev(Program.clsTD.m_clsRAPosVoltH, 0.2) != eError.ERR_NONE)
                                    {
                                        Program.m_bCancelTest = true;
                                    }
                                    else if (iCheck_stddev(Program.clsTD.m_clsRAPosVoltX, 0.2) != eError.ERR_NONE)
                                    {
                                        Program.m_bCancelTest = true;
                                    }
                                }
                                break;

                            case eMeterState.MS_NEG_VOLT_H_X:
                                ushort uIndexX;
                                ushort uIndexH;
                                // Negative pass for both sides. A side whose averages were reset
                                // gets ushort.MaxValue, which makes iDo_reading_volt_50 leave it
                                // out of the relay write and skip its read, and the side's reset
                                // flag is cleared here.
                                if (!m_bPosVoltResetX)
                                {
                                    uIndexX = Program.clsTD.m_uVNegRlyIndexX;
                                }
                                else
                                {
                                    uIndexX = ushort.MaxValue;
                                    m_bPosVoltResetX = false;
                                }

                                if (!m_bPosVoltResetH)
                                {
                                    uIndexH = Program.clsTD.m_uVNegRlyIndexH;
                                }
                                else
                                {
                                    uIndexH = ushort.MaxValue;
                                    m_bPosVoltResetH = false;
                                }

                                vSet_active_label(eMeterState.MS_NEG_VOLT_H_X);

                                iErr = iDo_reading_volt_50(uIndexH, uIndexX, Program.clsTD.m_clsRANegVoltH, Program.clsTD.m_clsRANegVoltX);
                                if (iErr == eError.ERR_NONE)
                                {
                                    // These messages show the stored indexes even for a side that
                                    // was left out.
                                    vRaise_debug_event("Read Neg H Volt: Idx=" + Program.clsTD.m_uVNegRlyIndexH.ToString());
                                    vRaise_debug_event("Read Neg X Volt: Idx=" + Program.clsTD.m_uVNegRlyIndexX.ToString());

                                    // H results are formed only when H was read; the X block below
                                    // runs only if H did not cancel the test.
                                    if (uIndexH != ushort.MaxValue)
                                    {
                                        // Check for instability
                                        if (iCheck_stddev(Program.clsTD.m_clsRANegVoltH, 0.2) != eError.ERR_NONE)
                                        {
                                            Program.m_bCancelTest = true;
                                        }
                                        else
                                        {
                                            // H voltage, polarity and resistance, computed the
                                            // same way as in the MS_NEG_VOLT_H state.
                                            dValue = Math.Abs(Program.clsTD.m_clsRAPosVoltH.dAvg - Program.clsTD.m_clsRANegVoltH.dAvg) / 2;

                                            vRaise_data_event(eMTODataType.MRD_VH, dValue.ToString("N6"), dValue);

                                            if (Program.clsTD.m_clsRAPosVoltH.dAvg >= Program.clsTD.m_clsRANegVoltH.dAvg)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_POLARITY_H, "+", 0);
                                            }
                                            else
                                            {
                                                vRaise_data_event(eMTODataType.MRD_POLARITY_H, "-", 0);
                                            }

                                            dValue = dCalc_display_resistance(Program.clsTD.m_clsRANegVoltH.dAvg, Program.clsTD.m_clsRAPosVoltH.dAvg,
                                                                Program.clsTD.m_clsRACurrent.dAvg,
                                                                Program.clsTD.m_clsRARh, eMTODataType.MRD_RH);
                                            if (bResistance_too_high(dValue))
                                            {
                                                iErr = (eError)MTOErr.RC_RES_TOO_HIGH;
                                            }
                                            else
                                            {
                                                vRaise_debug_event("Check settle for H.");
                                                vCheck_settle(dValue, Program.clsTD.m_clsRARh, eMTODataType.MRD_RH_SETTLE);
                                            }
                                        }
                                    }

                                    if ((!Program.m_bCancelTest) && (uIndexX != ushort.MaxValue))
                                    {
                                        // Check for instability
                                        if (iCheck_stddev(Program.clsTD.m_clsRANegVoltX, 0.2) != eError.ERR_NONE)
                                        {
                                            Program.m_bCancelTest = true;
                                        }
                                        else
                                        {
                                            // X voltage, polarity and resistance, computed the
                                            // same way as in the MS_NEG_VOLT_X state.
                                            dValue = Math.Abs(Program.clsTD.m_clsRAPosVoltX.dAvg - Program.clsTD.m_clsRANegVoltX.dAvg) / 2;

                                            vRaise_data_event(eMTODataType.MRD_VX, dValue.ToString("N6"), dValue);

                                            if (Program.clsTD.m_clsRAPosVoltX.dAvg >= Program.clsTD.m_clsRANegVoltX.dAvg)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_POLARITY_X, "+", 0);
                                            }
                                            else
                                            {
                                                vRaise_data_event(eMTODataType.MRD_POLARITY_X, "-", 0);
                                            }

                                            dValue = dCalc_display_resistance(Program.clsTD.m_clsRANegVoltX.dAvg, Program.clsTD.m_clsRAPosVoltX.dAvg,
                                                                Program.clsTD.m_clsRACurrent.dAvg,
                                                                Program.clsTD.m_clsRARx, eMTODataType.MRD_RX);
                                            if (bResistance_too_high(dValue))
                                            {
                                                iErr = (eError)MTOErr.RC_RES_TOO_HIGH;
                                            }
                                            else
                                            {
                                                vRaise_debug_event("Check settle for X.");
                                                vCheck_settle(dValue, Program.clsTD.m_clsRARx, eMTODataType.MRD_RX_SETTLE);
                                            }
                                        }
                                    }
                                }
                                break;

                            default:
                                // MS_NONE or any unlisted state rewinds the index. iErr is
                                // unchanged, so the advance below then moves to entry 1.
                                m_iStateIndex = 0;
                                break;
                        }

                        if (m_bMeasureResistance)
                        {
                            // Set when either counter reports a break-before-make during this
                            // pass.
                            bool bBB4MTriggered = false;
                            // Check for break before make. Don't bother checking if the state loop should've stopped
                            // etc.
                            if ((!Program.s_clsErr.bEthernet_err(iErr)) &&
                                (iErr != (eError)MTOErr.RC_ESD) &&
                                (iErr != (eError)MTOErr.RC_INTERLOCK) &&
                                (iErr != (eError)MTOErr.RC_RES_TOO_HIGH) &&
                                (!m_bCalibVerification))
                            {
                                // A long break-before-make count above zero becomes RC_BB4M_LONG,
                                // which ends the loop, and the count is cleared afterwards.
                                if (((iErr = Program.s_clsIO.iGet_break_before_make(true, false, out uBBMCount)) == eError.ERR_NONE) && (uBBMCount > 0))
                                {
                                    vRaise_debug_event("Got long break before make: " + uBBMCount.ToString());
                                    vRaise_debug_event("      " + Program.s_clsIO.Response);
                                    bBB4MTriggered = true;

                                    iErr = (eError)MTOErr.RC_BB4M_LONG;

                                    Program.s_clsIO.iGet_break_before_make(true, true, out uBBMCount);
                                }

                                // A short break-before-make is only reported: the count is cleared
                                // and iErr stays ERR_NONE, so measuring continues.
                                if (!bBB4MTriggered)
                                {
                                    if (((iErr = Program.s_clsIO.iGet_break_before_make(false, false, out uBBMCount)) == eError.ERR_NONE) && (uBBMCount > 0))
                                    {
                                        vRaise_debug_event("Got short break before make.");
                                        bBB4MTriggered = true;
                                        iErr = eError.ERR_NONE;
                                        Program.s_clsIO.iGet_break_before_make(false, true, out uBBMCount);
                                    }
                                }

                                // On a 250 model the event is raised for every side present;
                                // elsewhere only for the side being measured, taken from
                                // m_ertResType. The error code decides long versus short.
                                if (((int)iErr == (int)MTOErr.RC_BB4M_LONG) || bBB4MTriggered)
                                {
                                    if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                                    {
                                        if ((int)iErr == (int)MTOErr.RC_BB4M_LONG)
                                        {
                                            if (Program.clsTD.m_uVPosRlyIndexH != ushort.MaxValue)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_BB4M_LONG_H, "I", 0);
                                            }

                                            if (Program.clsTD.m_uVPosRlyIndexX != ushort.MaxValue)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_BB4M_LONG_X, "I", 0);
                                            }
                                        }
                                        else
                                        {
                                            if (Program.clsTD.m_uVPosRlyIndexH != ushort.MaxValue)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_BB4M_SHORT_H, "I", 0);
                                            }

                                            if (Program.clsTD.m_uVPosRlyIndexX != ushort.MaxValue)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_BB4M_SHORT_X, "I", 0);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if ((int)iErr == (int)MTOErr.RC_BB4M_LONG)
                                        {
                                            if (m_ertResType == eResistanceType.RT_RH)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_BB4M_LONG_H, "I", 0);
                                            }
                                            else if (m_ertResType == eResistanceType.RT_RX)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_BB4M_LONG_X, "I", 0);
                                            }
                                        }
                                        else
                                        {
                                            if (m_ertResType == eResistanceType.RT_RH)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_BB4M_SHORT_H, "I", 0);
                                            }
                                            else if (m_ertResType == eResistanceType.RT_RX)
                                            {
                                                vRaise_data_event(eMTODataType.MRD_BB4M_SHORT_X, "I", 0);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (iErr == eError.ERR_NONE)
                        {
                            // Advances only after a successful state. Example: non-250 with both
                            // sides gives CURRENT, POS_X, NEG_X, POS_H, NEG_H, then MS_NONE at
                            // index 5, so the index wraps to 0 and the cycle restarts with a new
                            // current reading.
                            m_eState = m_eStates[++m_iStateIndex];
                            if (m_eState == eMeterState.MS_NONE)
                            {
                                m_iStateIndex = 0;
                                m_eState = m_eStates[0];
                            }

                            // If both the H and X sides are settled, stop measuring.
                            if ((m_bStopWhenSettled) && (m_bHSettled) && (m_bXSettled))
                            {
                                break;
                            }
                        }

                        if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && (Program.s_clsIO.m_b250HaveRemote))
                        {
                            // Small delay gives the 250 remote hand switch a little time to respond.
                            System.Threading.Thread.Sleep(Program.s_clsCfg.m_iRemoteSwitchLoopDelay);
                        }
                        // Lets UI events, including a cancel, be handled between passes.
                        Application.DoEvents();
                    }
                    vRaise_debug_event(clsMMath.strGet_time() + "  Stop resistance measuring");
                    
                    // Clear the resistance graph
                    if (!m_bSkipMeasTerm)
                    {
                        // Clears the graph unless the run is being paused for a later resume.
                        vRaise_graph_data_event(0);
                    }
                }
                else
                {
                    // Discharge-only runs reach here; clearing the skip flag makes the termination
                    // below stop the test and discharge.
                    m_bSkipMeasTerm = false;
                }
            }


            m_eErr = iErr;


            // Everything should be stopped now...

            m_bMeasureResistance = false;
            // Clears the highlighted labels.
            vRaise_active_label_event(eActiveLabel.AL_RESET, true);
            // After a communication error the hardware cannot be reached, so the lamp, counters
            // and termination steps are all skipped.
            if (!Program.s_clsErr.bEthernet_err(iErr))
            {
                if (Program.s_eMTOModel != eMTOModel.MODEL_MTO_250)
                {
                    Program.clsRW.iSchedule_remote_test_lamp((ushort)brTestLampCmd.OFF, 700, 0, 0);
                }

                // Clears both break-before-make counts left over from the loop.
                Program.s_clsIO.iGet_break_before_make(true, true, out uBBMCount);
                Program.s_clsIO.iGet_break_before_make(false, true, out uBBMCount);

                vRaise_status_event(eStatusMsgs.SM_CLEAR);

                // Stop the resistance measurment

                if (Program.m_bCancelTest)
                {
                    // A cancel is turned into a result code: on a 250 model an open interlock
                    // reports RC_INTERLOCK, otherwise RC_CANCEL_TEST. Without a cancel, the loop
                    // error is carried.
                    if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                    {
                        if (!Program.s_clsIO.m_b250InterLock)
                        {
                            iErr1 = (eError)MTOErr.RC_INTERLOCK;
                        }
                        else
                        {
                            iErr1 = (eError)MTOErr.RC_CANCEL_TEST;
                        }
                    }
                    else
                    {
                        iErr1 = (eError)MTOErr.RC_CANCEL_TEST;
                    }
                }
                else
                {
                    iErr1 = iErr;
                }

                vRaise_debug_event("  Stop checking for break before make, iErr = " + iErr.ToString() +
                    ", iErr1 = " + iErr2.ToString());

                // Stop checking for break before make.
                if ((!Program.s_clsErr.bEthernet_err(iErr)) && (!Program.s_clsErr.bEthernet_err(iErr2)))
                {
                    // Stops and discharges unless the run is being paused for a resume. A cancel,
                    // break-before-make, ESD, interlock or a set ESD status forces termination
                    // even then.
                    if ((!m_bSkipMeasTerm) ||
                        (Program.m_bCancelTest) ||
                        (iErr == (eError)MTOErr.RC_BB4M_LONG) ||
                        (iErr == (eError)MTOErr.RC_ESD) ||
                        (iErr == (eError)MTOErr.RC_INTERLOCK) ||
                        (Program.s_clsIO.StsRegESD))
                    {
                        vRaise_debug_event("  Tell the MTO that resistance measurement has stopped.");
                        if ((iErr2 = Program.s_clsIO.iStart_stop_test(false)) != eError.ERR_NONE)
                        {
                            vRaise_debug_event("  Error telling MTO measurement has stopped: " + iErr2.ToString());
                        }
                        // The discharge result replaces iErr, and the transformer is then treated
                        // as discharged.
                        iErr = iMeasureTerm();
                        Program.m_bXfrmrCharged = false;
                    }
                }
            }

            // The hardware is asked for an ESD condition only when there is no cancel result and
            // no communication error.
            if ((iErr1 == eError.ERR_NONE) && (!Program.s_clsErr.bEthernet_err(iErr)) && (!Program.s_clsErr.bEthernet_err(iErr2)))
            {
                iErr1 = Program.clsRW.iGet_ESD();
            }

            // Result priority: the cancel, interlock or ESD code first, then the loop or
            // termination error, then the error from stopping the test. Example: a clean loop with
            // a failed stop command returns that stop error.
            if (iErr1 == eError.ERR_NONE)
            {
                iErr1 = iErr;
                if (iErr1 == eError.ERR_NONE)
                {
                    iErr1 = iErr2;
                }
            }

            if (Program.s_bUseStop)
            {
                m_bInSetup = false;
            }

            // return the restrictive error
            return iErr1;
        }

        /// <summary>
        /// Measure Resistance Termination
        /// </summary>
        /// <returns>eError</returns>
        public eError iMeasureTerm()
        {
            eError iErr = eError.ERR_NONE;

            // m_bInTerm marks shutdown for the whole method.
            m_bInTerm = true;

            // Discharges first; on ESD or interlock the current display is set to zero.
            iErr = Program.clsFnc.iDischarge();
            if (iErr != eError.ERR_NONE)
            {
                vRaise_debug_event(iErr.ToString());
                if ((iErr == (eError)MTOErr.RC_ESD) || (iErr == (eError)MTOErr.RC_INTERLOCK))
                {
                    vRaise_data_event(eMTODataType.MRD_I, "0.0", 0);
                }
            }

            // Reset A/D
            if (!Program.s_clsErr.bEthernet_err(iErr))
            {
                ushort uBBMCount;

                // Clears the long and short break-before-make counts.
                Program.s_clsIO.iGet_break_before_make(true, true, out uBBMCount);
                Program.s_clsIO.iGet_break_before_make(false, true, out uBBMCount);

                vRaise_status_event(eStatusMsgs.SM_TURN_OFF_TEST_LAMP);
                vRaise_debug_event("Turn off test lamp");
                // The voltage relays are cleared only after the test lamp is switched off
                // successfully.
                if ((iErr = Program.clsRW.iTurn_on_test_lamp(false)) == eError.ERR_NONE)
                {
                    iErr = Program.clsRW.iSet_VRly(0);
                }
            }

            m_bInTerm = false;
            return iErr;
        }

        /// <summary>
        /// Setup Notes:
        ///  Initially we don't know which polarity will be positive or negative.
        ///  So, try 10 A first to see which polarity appears positive.
        ///
        ///  Once the polarity is known, the current polarity is reversed using the seriers resistance/capacitor
        ///  since the voltage relays need the correct polarity.
        ///
        ///  To read the voltage, relays switch in the resistor/capacitor to reverse the polarity,
        /// </summary>
        /// <returns></returns>
        public eError iTest_setup(uint uIRelay, ushort uVRlyIndexPos, ushort uVRlyIndexNeg)
        {
            // Passing uint.MaxValue as uIRelay skips charging, current calibration and their
            // messages, leaving only channel, voltage relay and gain setup. iMeasure_setup does
            // this for X when H has already charged the transformer.
            eError iErr = eError.ERR_NONE;
            // Hides the calibration status while charging; it is cleared right after.
            m_bDontShowCalibStatus = true;

            if (uIRelay != uint.MaxValue)
            {
                // From here the transformer counts as charged. iDeMagnetizeNew2 and the measure
                // methods read this flag to decide on discharging.
                Program.m_bXfrmrCharged = true;
                if (m_ertResType == eResistanceType.RT_RX)
                {
                    vRaise_debug_event("TEST Setup X: " + m_strConnection);
                    vRaise_status_event(eStatusMsgs.SM_SETUP_X);
                }
                else
                {
                    vRaise_debug_event("TEST setup H: " + m_strConnection);
                    vRaise_status_event(eStatusMsgs.SM_SETUP_H);
                }
                vRaise_debug_event("    I Relay = 0x" + uIRelay.ToString("X"));
            }
            vRaise_debug_event("    VRly Indexes = " + uVRlyIndexPos.ToString() 
                + ", " + uVRlyIndexNeg.ToString());

            if (uIRelay != uint.MaxValue)
            {
                // Charges the winding with the stored control level, Vicor setting, current
                // reference and the noise-resistor and Vicor-adjustment flags.
                if ((iErr = Program.clsFnc.iTest_setup(m_uIControl, m_fStartVicor, m_fStartIRef, uIRelay,
                                                                m_bUseNoiseResistors, m_bAdjVicor, true, true)) != eError.ERR_NONE)
                {
                    vRaise_debug_event(iErr.ToString());
                }
            }
            m_bDontShowCalibStatus = false;

            if ((iErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
            {
                vRaise_status_event(eStatusMsgs.SM_WAIT_FOR_STABLE);
                // Zeros the current average, when it exists, before the current calibration.
                if (Program.clsTD.m_clsRACurrent != null)
                {
                    Program.clsTD.m_clsRACurrent.dAvg = 0;
                }

                if (uIRelay != uint.MaxValue)
                {
                    // Calibrate once the current is settled.
                    // Setting the register under the hood.
                    iErr = Program.clsFnc.iCalib_current();
                }

                if ((iErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
                {
                    // Each hardware switch is followed by a pause before the gain is chosen: 100
                    // ms after calibration, 100 ms after the channel change, and 500 ms after the
                    // voltage relays.
                    System.Threading.Thread.Sleep(100);
                    ushort uVChannel;

                    // MTO_250 reads H on channel 1 and X on channel 4; other types read both sides
                    // on channel 1.
                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        if (m_ertResType == eResistanceType.RT_RH)
                        {
                            uVChannel = clsHWIO.c_uChannel1;
                        }
                        else
                        {
                            uVChannel = clsHWIO.c_uChannel4;
                        }
                    }
                    else
                    {
                        uVChannel = clsHWIO.c_uChannel1;
                    }

                    // Set ADC up for H,X voltage 
                    vRaise_debug_event("Set Channel = " + uVChannel.ToString());
                    if ((iErr = Program.clsRW.iSet_channel(uVChannel)) == eError.ERR_NONE)
                    {
                        System.Threading.Thread.Sleep(100);

                        vRaise_debug_event("Set V Rly: 0x" + Program.clsXFD.m_uVRly308[uVRlyIndexPos].ToString("X") +
                                    ", 0x" + Program.clsXFD.m_uVRly30A[uVRlyIndexPos].ToString("X"));
                        // set voltage meter relays
                        if ((iErr = Program.clsRW.iSet_voltage_relays(uVRlyIndexPos, true)) == eError.ERR_NONE)
                        {
                            if (!Program.m_bCancelTest)
                            {
                                System.Threading.Thread.Sleep(500);

                                // select the gain based on the resistance type
                                if ((iErr = Program.clsFnc.iSelect_volt_gain(m_ertResType)) == eError.ERR_NONE)
                                {
                                    if (m_ertResType == eResistanceType.RT_RX)
                                    {
                                        Program.clsTD.m_uVoltGainX = Program.s_clsIO.m_uVoltGain;
                                    }
                                    else
                                    {
                                        Program.clsTD.m_uVoltGainH = Program.s_clsIO.m_uVoltGain;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (iErr == eError.ERR_NO_CURRENT)
            {
                // A charge that produced no current is discharged here before the error is
                // returned.
                Program.clsFnc.iDischarge();
            }

            if (iErr != eError.ERR_NONE)
            {   
                vRaise_debug_event(iErr.ToString());
            }
            return iErr;
        }

        /// <summary>
        /// Maps a gain code to the matching calibration pair and reports the range. Gains 0x40 and
        /// 0x00 take the values from the 0x0040 (25 V) calibration and show (25); any other gain
        /// takes the uGain calibration and shows (2.5). Example: X gain 0x10 on MTO_250 uses the
        /// Ch2 volt-gain values.
        /// </summary>
        public void vSetup_gain_calib(ushort uGain, eResistanceType ertResType)
        {
            if (ertResType == eResistanceType.RT_RX)
            {
                vRaise_debug_event("      X gain is 0x" + uGain.ToString("X"));
                if ((uGain == 0x40) || (uGain == 0x00))
                {
                    vRaise_data_event(eMTODataType.MRD_GAINX, "(25)", 25);
                    // X on MTO_250 uses the Ch2 calibration, which iCalib_volt_channel fills from
                    // channel 4; other types share the base values.
                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        Program.clsTD.m_uFullScaleCalibX = Program.clsTD.m_uFullScaleCalibRefGainCh2;
                        Program.clsTD.m_uZeroCalibX = Program.clsTD.m_uZeroCalibRefGainCh2;
                    }
                    else
                    {
                        Program.clsTD.m_uFullScaleCalibX = Program.clsTD.m_uFullScaleCalibRefGain;
                        Program.clsTD.m_uZeroCalibX = Program.clsTD.m_uZeroCalibRefGain;
                    }
                }
                else
                {
                    vRaise_data_event(eMTODataType.MRD_GAINX, "(2.5)", 2.5);
                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        Program.clsTD.m_uFullScaleCalibX = Program.clsTD.m_uFullScaleCalibVoltGainCh2;
                        Program.clsTD.m_uZeroCalibX = Program.clsTD.m_uZeroCalibVoltGainCh2;
                    }
                    else
                    {
                        Program.clsTD.m_uFullScaleCalibX = Program.clsTD.m_uFullScaleCalibVoltGain;
                        Program.clsTD.m_uZeroCalibX = Program.clsTD.m_uZeroCalibVoltGain;
                    }
                }
                vRaise_debug_event("      X Calibration values for gain 0x" + Program.clsTD.m_uVoltGainX.ToString("X"));
                vRaise_debug_event("        Offset calib X: " + Program.clsTD.m_uFullScaleCalibX.ToString());
                vRaise_debug_event("        Zero calib X: " + Program.clsTD.m_uZeroCalibX.ToString());
            }
            else
            {
                vRaise_debug_event("      H gain is 0x" + uGain.ToString("X"));
                // H always uses the base calibration fields, which on MTO_250 come from channel 1.
                if ((uGain == 0x40) || (uGain == 0x00))
                {
                    vRaise_data_event(eMTODataType.MRD_GAINH, "(25)", 25);
                    Program.clsTD.m_uFullScaleCalibH = Program.clsTD.m_uFullScaleCalibRefGain;
                    Program.clsTD.m_uZeroCalibH = Program.clsTD.m_uZeroCalibRefGain;
                }
                else
                {
                    vRaise_data_event(eMTODataType.MRD_GAINH, "(2.5)", 2.5);
                    Program.clsTD.m_uFullScaleCalibH = Program.clsTD.m_uFullScaleCalibVoltGain;
                    Program.clsTD.m_uZeroCalibH = Program.clsTD.m_uZeroCalibVoltGain;
                }
                vRaise_debug_event("      H Calibration values for gain 0x" + Program.clsTD.m_uVoltGainH.ToString("X"));
                vRaise_debug_event("        Full Scale calib H: " + Program.clsTD.m_uFullScaleCalibH.ToString());
                vRaise_debug_event("        Zero calib H: " + Program.clsTD.m_uZeroCalibH.ToString());
            }
        }

        /// <summary>
        /// Takes one reading of the requested kind and adds it to clsRA when it succeeds. For
        /// voltage readings it then lets vCheck_set_volt_gain re-pick the gain. Returns the reading
        /// error.
        /// </summary>
        private eError iResistance_meter(ushort uVRlyIndex, eMeasType eMT, clsRunningAverage clsRA)
        {
            eError iErr = eError.ERR_NONE;
            double dValue;

            if (eMT == eMeasType.MT_POS_VOLT)
            {
                // On MTO_250, only MS_POS_VOLT_H reads channel 1 and other positive states read
                // channel 4; other types read channel 1.
                if(Program.s_eMTOType == eMTOType.MTO_250)
                {
                    if (m_eState == eMeterState.MS_POS_VOLT_H)
                    {
                        iErr = iDo_reading(clsHWIO.c_uChannel1, uVRlyIndex, out dValue);
                    }
                    else
                    {
                        iErr = iDo_reading(clsHWIO.c_uChannel4, uVRlyIndex, out dValue);
                    }
                }
                else
                {
                    iErr = iDo_reading(clsHWIO.c_uChannel1, uVRlyIndex, out dValue);
                }

                if (iErr == eError.ERR_NONE)
                {
                    clsRA.dRunningAvg(dValue);
                    vRaise_debug_event(">> Pos Volt avg: " + clsRA.dAvg.ToString("N7") +
                        ", actual: " + dValue.ToString("N7") + " <<");
                }
            }
            else if (eMT == eMeasType.MT_CURRENT)
            {
                // Current is read on channel 3; the relay index is ignored.
                if ((iErr = iDo_reading(clsHWIO.c_uChannel3, 0, out dValue)) == eError.ERR_NONE)
                {
                    clsRA.dRunningAvg(dValue);
                    vRaise_debug_event(">> I: " + clsRA.dAvg.ToString("N7") + "  <<");
                    vRaise_debug_event("   I (instantaneout): " + dValue.ToString("N7"));
                }
                else
                {
                    vRaise_debug_event(">> I (got error): " + dValue.ToString("N7") + "  <<");
                }
            }
            else
            {
                // Negative readings follow the same channel rule, keyed on MS_NEG_VOLT_H.
                if (Program.s_eMTOType == eMTOType.MTO_250)
                {
                    if (m_eState == eMeterState.MS_NEG_VOLT_H)
                    {
                        iErr = iDo_reading(clsHWIO.c_uChannel1, uVRlyIndex, out dValue);
                    }
                    else
                    {
                        iErr = iDo_reading(clsHWIO.c_uChannel4, uVRlyIndex, out dValue);
                    }
                }
                else
                {
                    iErr = iDo_reading(clsHWIO.c_uChannel1, uVRlyIndex, out dValue);
                }

                if (iErr == eError.ERR_NONE)
                {
                    clsRA.dRunningAvg(dValue);
                    vRaise_debug_event(">> Neg Volt avg: " + clsRA.dAvg.ToString("N7") +
                        ", actual: " + dValue.ToString("N7") + " <<");
                }
            }
            // Gain re-selection uses the single reading just taken, not the average.
            if (eMT != eMeasType.MT_CURRENT)
            {
                vCheck_set_volt_gain(dValue, m_eState, m_ertResType);
            }

            if (iErr != eError.ERR_NONE)
            {
                vRaise_debug_event("    !!!!!!! Error: " + iErr.ToString());
            }
            return iErr;
        }

        /// <summary>
        /// Picks the stored gain for the next reading of a side from one voltage, with a dead band
        /// between 1.9 and 2.1 V where the gain is kept. It only updates stored values and
        /// calibration; the reading methods apply the change to the hardware later through
        /// eCheck_volt_gain and clsFnc.iChange_volt_gain.
        /// </summary>
        private void vCheck_set_volt_gain(double dValue, eMeterState eState, eResistanceType ertResType)
        {
            ushort uNewGain;
            ushort uGain;
            if (ertResType == eResistanceType.RT_RX)
            {
                uGain = Program.clsTD.m_uVoltGainX;
            }
            else
            {
                uGain = Program.clsTD.m_uVoltGainH;
            }

            if (Program.s_eMTOType == eMTOType.MTO_250)
            {
                vRaise_debug_event("vCheck_set_volt_gain: dValue = " + dValue.ToString() + ", eState = " +
                    eState.ToString() + ", ertResType = " + ertResType.ToString());

                // On MTO_250, the H states and MS_POS_VOLT_H_X use 0x80 below the band, and every
                // other state uses 0x10. Example: |2.3| V gives 0x40, |1.5| V gives 0x80 for H or
                // 0x10 for X, and 2.0 V keeps the current gain.
                if ((eState == eMeterState.MS_POS_VOLT_H) || 
                    (eState == eMeterState.MS_NEG_VOLT_H) ||
                    (eState == eMeterState.MS_POS_VOLT_H_X))
                {
                    // 50A model
                    if (Math.Abs(dValue) > 2.1)
                    {
                        uNewGain = 0x40;
                    }
                    else if (Math.Abs(dValue) < 1.9)
                    {
                        uNewGain = 0x80;
                    }
                    else
                    {
                        uNewGain = uGain;
                    }
                    vRaise_debug_event("    H new Gain = 0x" + uNewGain.ToString("X"));
                }
                else
                {
                    // 50A model
                    if (Math.Abs(dValue) > 2.1)
                    {
                        uNewGain = 0x40;
                    }
                    else if (Math.Abs(dValue) < 1.9)
                    {
                        uNewGain = 0x10;
                    }
                    else
                    {
                        uNewGain = uGain;
                    }
                    vRaise_debug_event("    X new Gain = 0x" + uNewGain.ToString("X"));
                }
                
            }
            else
            {
                // Other types: below 1.9 V use 0x80, above 2.1 V use 0x40, in between keep the
                // gain.
                if (Math.Abs(dValue) < 1.9)
                {
                    uNewGain = 0x80;
                }
                else if (Math.Abs(dValue) > 2.1)
                {
                    uNewGain = 0x40;
                }
                else
                {
                    uNewGain = uGain;
                }
            }
            // On a change, the old gain is kept as the previous gain, which iDo_reading_volt_50
            // compares against, and the calibration offsets follow the new gain.
            if (uGain != uNewGain)
            {
                vRaise_debug_event("    Change gain: volt = " + dValue.ToString("N7") +
                    ", gain now: 0x" + uGain.ToString("X") + ", new gain 0x" + uNewGain.ToString("X")); 
                if (ertResType == eResistanceType.RT_RX)
                {
                    Program.clsTD.m_uVoltGainXPrev = Program.clsTD.m_uVoltGainX;
                    Program.clsTD.m_uVoltGainX = uNewGain;
                }
                else
                {
                    Program.clsTD.m_uVoltGainHPrev = Program.clsTD.m_uVoltGainH;
                    Program.clsTD.m_uVoltGainH = uNewGain;
                }
                vSetup_gain_calib(uNewGain, ertResType);
            }
        }

        /// <summary>
        /// Measures the specified channel or current
        /// </summary>
        /// <param name="uChannel"></param>
        /// <param name="uVRlyIndex"></param>
        /// <param name="dValue"></param>
        /// <returns></returns>
        private eError iDo_reading(ushort uChannel, ushort uVRlyIndex,
            out double dValue)
        {
            eError iErr = eError.ERR_NONE;
            // dValue starts at 0.0 and is only changed by the read calls below.
            dValue = 0.0;

            // Channel 3 is the current channel: select it, wait the current ADC delay, then read.
            if (uChannel == clsHWIO.c_uChannel3)
            {
                vRaise_debug_event("Set channel to 3");
                if ((iErr = Program.clsRW.iSet_channel(clsHWIO.c_uChannel3)) != eError.ERR_NONE)
                {
                    vRaise_debug_event(iErr.ToString());
                }
                else
                {
                    vRaise_debug_event("Read ADC for current");
                    System.Threading.Thread.Sleep(new clsConst().CurrentAdcReadDelay);
                    if ((iErr = Program.clsRW.iRead_current(out dValue)) != eError.ERR_NONE)
                    {
                        vRaise_debug_event(iErr.ToString());
                    }
                }
            }
            else
            {
                eVoltRefGainChange eChgGain;
                // Voltage reads decide the gain direction first. A change to a higher gain is
                // applied before the voltage relays switch, and a change to a lower gain after.
                eChgGain = eCheck_volt_gain(m_ertResType);
                vRaise_debug_event("Volt/Ref gain: " + eChgGain.ToString());
            

                // Improve resolution of reads, it the current requirement isn't too high.
                // If the gain change higher because of the next channel read, change it now.
                if (eChgGain == eVoltRefGainChange.VRGC_TO_HIGHER)
                {
                    if ((iErr = Program.clsFnc.iChange_volt_gain(m_ertResType, false)) != eError.ERR_NONE)
                    {
                        vRaise_debug_event(iErr.ToString());
                    }
                }

                vRaise_debug_event("Set VRly: Idx: " + uVRlyIndex.ToString() + ", 0x" + 
                            Program.clsXFD.m_uVRly308[uVRlyIndex].ToString("X") +
                            ", 0x" + Program.clsXFD.m_uVRly30A[uVRlyIndex].ToString("X"));
                // Switches the voltage relays for uVRlyIndex; a failure skips the channel change
                // and the read.
                if ((iErr = Program.clsRW.iSet_voltage_relays(uVRlyIndex, true)) != eError.ERR_NONE)
                {
                    vRaise_debug_event(iErr.ToString());
                }
                else
                {
                    if (eChgGain == eVoltRefGainChange.VRGC_TO_LOWER)
                    {
                        // Improve resolution of reads, it the current requirement isn't too high.
                        // If the gain change lower because of the next channel read, change now.
                        if ((iErr = Program.clsFnc.iChange_volt_gain(m_ertResType, false)) != eError.ERR_NONE)
                        {
                            vRaise_debug_event(iErr.ToString());
                        }
                    }

                    if (eChgGain == eVoltRefGainChange.VRGC_NONE)
                    {
                        if (m_ertResType == eResistanceType.RT_RX)
                        {
                            vRaise_debug_event("Volt/Ref gain(X): 0x" + Program.clsTD.m_uVoltGainX.ToString("X"));
                        }
                        else
                        {
                            vRaise_debug_event("Volt/Ref gain(H): 0x" + Program.clsTD.m_uVoltGainH.ToString("X"));
                        }
                    }


                    vRaise_debug_event("Set channel to " + uChannel.ToString());
                    if ((iErr = Program.clsRW.iSet_channel(uChannel)) != eError.ERR_NONE)
                    {
                        vRaise_debug_event(iErr.ToString());
                    }
                    else
                    {
                        // Waits the voltage ADC delay after selecting the channel and before
                        // reading.
                        System.Threading.Thread.Sleep(new clsConst().VoltageAdcReadDelay);

                        vRaise_debug_event("Read ADC for voltage");
                        if ((iErr = Program.clsRW.iRead_volt(out dValue)) != eError.ERR_NONE)
                        {
                            vRaise_debug_event(iErr.ToString());
                        }
                        else
                        {
                            // Only the four single-winding states compare the reading with their
                            // running average; winding-2 states skip that check.
                            if (m_eState == eMeterState.MS_POS_VOLT_H)
                            {
                                vCheck_volt_reading(dValue, Program.clsTD.m_clsRAPosVoltH, eResistanceType.RT_RH);
                            }
                            else if (m_eState == eMeterState.MS_NEG_VOLT_H)
                            {
                                vCheck_volt_reading(dValue, Program.clsTD.m_clsRANegVoltH, eResistanceType.RT_RH);
                            }
                            else if (m_eState == eMeterState.MS_POS_VOLT_X)
                            {
                                vCheck_volt_reading(dValue, Program.clsTD.m_clsRAPosVoltX, eResistanceType.RT_RX);
                            }
                            else if (m_eState == eMeterState.MS_NEG_VOLT_X)
                            {
                                vCheck_volt_reading(dValue, Program.clsTD.m_clsRANegVoltX, eResistanceType.RT_RX);
                            }
                        }
                    }
                }
            }

            return iErr;
        }

        /// <summary>
        /// Reads the H and X voltages of the 50A unit.
        /// </summary>
        /// <param name="uVRlyIndexH"></param>
        /// <param name="uVRlyIndexX"></param>
        /// <param name="clsRAH"></param>
        /// <param name="clsRAX"></param>
        /// <returns></returns>
        private eError iDo_reading_volt_50(ushort uVRlyIndexH, ushort uVRlyIndexX, 
            clsRunningAverage clsRAH, clsRunningAverage clsRAX)
        {
            // Reads H and X voltages in one relay setup. Both sides' relay words are merged, gains
            // are raised before the write and lowered after it, then channel 1 gives H and channel
            // 4 gives X. A side passed as ushort.MaxValue is left out of every step.
            eError iErr = eError.ERR_NONE;
            ushort uRelayHigh;
            ushort uRelayLow;
            ushort uPosTempX, uNegTempX;
            eVoltRefGainChange eGainChangeH, eGainChangeX;
            double dVH = 0, dVX = 0;

            vRaise_debug_event("Enter iDo_reading_volt_50()");

            eGainChangeH = eVoltRefGainChange.VRGC_NONE;
            eGainChangeX = eVoltRefGainChange.VRGC_NONE;

            uRelayHigh = 0;
            uRelayLow = 0;
            uPosTempX = 0;
            uNegTempX = 0;
            if (uVRlyIndexH != ushort.MaxValue)
            {
                // Relay words come from two tables indexed alike: m_uVRly30A gives the high word
                // and m_uVRly308 the low word.
                uRelayHigh = Program.clsXFD.m_uVRly30A[uVRlyIndexH];
                uRelayLow = Program.clsXFD.m_uVRly308[uVRlyIndexH];
            }

            if (uVRlyIndexX != ushort.MaxValue)
            {
                uPosTempX = Program.clsXFD.m_uVRly30A[uVRlyIndexX];
                uNegTempX = Program.clsXFD.m_uVRly308[uVRlyIndexX];
                // OR-ing the words lets one relay write connect both H and X at once.
                uRelayHigh |= uPosTempX;
                uRelayLow |= uNegTempX;
            }

            // Bit 0x8000 is set in the low relay word before every write.
            uRelayLow |= 0x8000;

            // A gain change is considered only when the stored gain differs from the previous one,
            // that is, after vCheck_set_volt_gain changed it. The previous gain is updated once
            // the hardware change succeeds, so the same change is not repeated.
            if ((uVRlyIndexH != ushort.MaxValue) && (Program.clsTD.m_uVoltGainH != Program.clsTD.m_uVoltGainHPrev))
            {
                eGainChangeH = eCheck_volt_gain(eResistanceType.RT_RH);
                vRaise_debug_event("Gain H: 0x" + Program.clsTD.m_uVoltGainH.ToString("X") + ", Volt/Ref gain(H): " + eGainChangeH.ToString());
                if (eGainChangeH == eVoltRefGainChange.VRGC_TO_HIGHER)
                {
                    vRaise_debug_event("Set channel to 1");
                    if ((iErr = Program.clsRW.iSet_channel(clsHWIO.c_uChannel1)) != eError.ERR_NONE)
                    {
                        vRaise_debug_event(iErr.ToString());
                    }
                    // Improve resolution of reads, it the current requirement isn't too high.
                    // If the gain change higher because of the next channel read, change it now.
                    else if ((iErr = Program.clsFnc.iChange_volt_gain(eResistanceType.RT_RH, false)) != eError.ERR_NONE)
                    {
                        vRaise_debug_event(iErr.ToString());
                    }
                    else
                    {
                        Program.clsTD.m_uVoltGainHPrev = Program.clsTD.m_uVoltGainH;
                        // Waits 150 ms only when clsFnc reports that the gain really changed.
                        if (Program.clsFnc.m_bVoltGainChanged)
                        {
                            System.Threading.Thread.Sleep(150);
                        }
                    }
                }
            }

            if ((uVRlyIndexX != ushort.MaxValue) && (Program.clsTD.m_uVoltGainX != Program.clsTD.m_uVoltGainXPrev))
            {
                eGainChangeX = eCheck_volt_gain(eResistanceType.RT_RX);
                vRaise_debug_event("Gain X: 0x" + Program.clsTD.m_uVoltGainX.ToString("X") + ", Volt/Ref gain(X): " + eGainChangeX.ToString());

                if (eGainChangeX == eVoltRefGainChange.VRGC_TO_HIGHER)
                {
                    vRaise_debug_event("Set channel to 4");
                    if ((iErr = Program.clsRW.iSet_channel(clsHWIO.c_uChannel4)) != eError.ERR_NONE)
                    {
                        vRaise_debug_event(iErr.ToString());
                    }
                    // Improve resolution of reads, it the current requirement isn't too high.
                    // If the gain change higher because of the next channel read, change now.
                    else if ((iErr = Program.clsFnc.iChange_volt_gain(eResistanceType.RT_RX, false)) != eError.ERR_NONE)
                    {
                        vRaise_debug_event(iErr.ToString());
                    }
                    else
                    {
                        Program.clsTD.m_uVoltGainXPrev = Program.clsTD.m_uVoltGainX;
                        if (Program.clsFnc.m_bVoltGainChanged)
                        {
                            System.Threading.Thread.Sleep(150);
                        }
                    }
                }
            }

            if (iErr == eError.ERR_NONE)
            {
                vRaise_debug_event("Set uRelayLow: 0x" + uRelayLow.ToString("X") + ", uRelayHigh: 0x" +
                            uRelayHigh.ToString("X"));
                // One write sets both relay words; a failure skips every read below.
                if ((iErr = Program.clsRW.iSet_VRly(uRelayLow, uRelayHigh)) != eError.ERR_NONE)
                {
                    vRaise_debug_event(iErr.ToString());
                }
                else
                {
                    // Waits 450 ms after the relays switch, before lowering gains and reading.
                    System.Threading.Thread.Sleep(450);
                    Application.DoEvents();

                    // Improve resolution of reads, it the current requirement isn't too high.
                    // If the gain change lower because of the next channel read, change now.
                    if (uVRlyIndexH != ushort.MaxValue)
                    {
                        if (eGainChangeH == eVoltRefGainChange.VRGC_TO_LOWER)
                        {
                            vRaise_debug_event("Set channel to 1");
                            if ((iErr = Program.clsRW.iSet_channel(clsHWIO.c_uChannel1)) != eError.ERR_NONE)
                            {
                                vRaise_debug_event(iErr.ToString());
                            }
                            else if ((iErr = Program.clsFnc.iChange_volt_gain(eResistanceType.RT_RH, false)) != eError.ERR_NONE)
                            {
                                vRaise_debug_event(iErr.ToString());
                            }
                            else
                            {
                                Program.clsTD.m_uVoltGainHPrev = Program.clsTD.m_uVoltGainH;
                                if (Program.clsFnc.m_bVoltGainChanged)
                                {
                                    System.Threading.Thread.Sleep(150);
                                }
                            }
                        }

                        vRaise_debug_event("Volt/Ref gain(H): 0x" + Program.clsTD.m_uVoltGainH.ToString("X"));
                    }

                    if (uVRlyIndexX != ushort.MaxValue)
                    {
                        if (eGainChangeX == eVoltRefGainChange.VRGC_TO_LOWER)
                        {
                            vRaise_debug_event("Set channel to 4");
                            if ((iErr = Program.clsRW.iSet_channel(clsHWIO.c_uChannel4)) != eError.ERR_NONE)
                            {
                                vRaise_debug_event(iErr.ToString());
                            }
                            else if ((iErr = Program.clsFnc.iChange_volt_gain(eResistanceType.RT_RX, false)) != eError.ERR_NONE)
                            {
                                vRaise_debug_event(iErr.ToString());
                            }
                            else
                            {
                                Program.clsTD.m_uVoltGainXPrev = Program.clsTD.m_uVoltGainX;
                                if (Program.clsFnc.m_bVoltGainChanged)
                                {
                                    System.Threading.Thread.Sleep(150);
                                }
                            }
                        }

                        vRaise_debug_event("Volt/Ref gain(X): 0x" + Program.clsTD.m_uVoltGainX.ToString("X"));
                    }

#region READ_VH
                    // Each side's read block runs on its own: select the channel, wait 100 ms,
                    // copy that side's stored gain into s_clsIO.m_uVoltGain, then read.
                    if (uVRlyIndexH != ushort.MaxValue)
                    {
                        vRaise_debug_event("Set channel to 1");
                        if ((iErr = Program.clsRW.iSet_channel(clsHWIO.c_uChannel1)) != eError.ERR_NONE)
                        {
                            vRaise_debug_event(iErr.ToString());
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(100);

                            vRaise_debug_event("Read ADC for H voltage, gain = 0x" + Program.clsTD.m_uVoltGainH.ToString("X"));
                            Program.s_clsIO.m_uVoltGain = Program.clsTD.m_uVoltGainH;
                            if ((iErr = Program.clsRW.iRead_volt(out dVH)) != eError.ERR_NONE)
                            {
                                vRaise_debug_event(iErr.ToString());
                            }
                            else
                            {
                                // The outlier check may reset this side's averages and set its
                                // reset flag; the reading is then not added and no gain change
                                // follows.
                                vCheck_volt_reading(dVH, clsRAH, eResistanceType.RT_RH);
                                if ((iErr == eError.ERR_NONE) && (!m_bPosVoltResetH))
                                {
                                    clsRAH.dRunningAvg(dVH);
                                    if (m_eState == eMeterState.MS_POS_VOLT_H_X)
                                    {
                                        vRaise_debug_event(">> Pos H Volt avg: " + clsRAH.dAvg.ToString("N7") +
                                            ", actual: " + dVH.ToString("N7") + ", Cnts: " + Program.clsRW.m_uiRawADC + " <<");
                                    }
                                    else
                                    {
                                        vRaise_debug_event(">> Neg H Volt avg: " + clsRAH.dAvg.ToString("N7") +
                                           ", actual: " + dVH.ToString("N7") + ", Cnts: " + Program.clsRW.m_uiRawADC + " <<");
                                    }

                                    // MS_POS_VOLT_H is passed for negative passes too; either H
                                    // state selects the H branch in vCheck_set_volt_gain.
                                    vCheck_set_volt_gain(dVH, eMeterState.MS_POS_VOLT_H, eResistanceType.RT_RH);
                                }
                            }
                        }
                    }
#endregion READ_VH

#region READ_VX
                    if (uVRlyIndexX != ushort.MaxValue)
                    {
                        vRaise_debug_event("Set channel to 4");
                        if ((iErr = Program.clsRW.iSet_channel(clsHWIO.c_uChannel4)) != eError.ERR_NONE)
                        {
                            vRaise_debug_event(iErr.ToString());
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(100);

                            vRaise_debug_event("Read ADC for X voltage, gain = 0x" + Program.clsTD.m_uVoltGainX.ToString("X"));
                            Program.s_clsIO.m_uVoltGain = Program.clsTD.m_uVoltGainX;
                            if ((iErr = Program.clsRW.iRead_volt(out dVX)) != eError.ERR_NONE)
                            {
                                vRaise_debug_event(iErr.ToString());
                            }
                            else
                            {
                                vCheck_volt_reading(dVX, clsRAX, eResistanceType.RT_RX);
                                if ((iErr == eError.ERR_NONE) && (!m_bPosVoltResetX))
                                {
                                    clsRAX.dRunningAvg(dVX);
                                    if (m_eState == eMeterState.MS_POS_VOLT_H_X)
                                    {
                                        vRaise_debug_event(">> Pos X Volt avg: " + clsRAX.dAvg.ToString("N7") +
                                            ", actual: " + dVX.ToString("N7") + ", Cnts: " + Program.clsRW.m_uiRawADC + " <<");
                                    }
                                    else
                                    {
                                        vRaise_debug_event(">> Neg X Volt avg: " + clsRAX.dAvg.ToString("N7") +
                                           ", actual: " + dVX.ToString("N7") + ", Cnts: " + Program.clsRW.m_uiRawADC + " <<");
                                    }

                                    // MS_POS_VOLT_X selects the X branch of vCheck_set_volt_gain
                                    // for positive and negative passes alike.
                                    vCheck_set_volt_gain(dVX, eMeterState.MS_POS_VOLT_X, eResistanceType.RT_RX);
                                }
                            }
                        }
                    }
#endregion READ_VX
                }
            }
            return iErr;
        }

        /// <summary>
        /// Guards the averages against a jump. With at least two values, the reading's difference
        /// from the oldest average value, as a fraction of that value, is compared with
        /// m_dVoltDiffPct. Example: oldest 1.000 V and reading 1.050 V give 0.05; with a limit of
        /// 0.01, a second reading is taken after 50 ms, and if it also differs by more, the side's
        /// averages are reset.
        /// </summary>
        private void vCheck_volt_reading(double dVolt, clsRunningAverage clsRA, eResistanceType ertType)
        {
            // If there's more than one value, see how much this value differs from its 
            // lowest value. If it over 1%, throw it away and get a new reading.
            if (clsRA.uNumValues > 1)
            {
                double dDiffPct;
                eError iErr;

                dDiffPct = Math.Abs(dVolt - clsRA.dOldestValue()) / clsRA.dOldestValue();
                if (dDiffPct > Program.s_clsCfg.m_dVoltDiffPct)
                {
                    System.Threading.Thread.Sleep(50);

                    double dV;
                    // The second reading only confirms the jump; the caller keeps the first
                    // reading.
                    if ((iErr = Program.clsRW.iRead_volt(out dV)) != eError.ERR_NONE)
                    {
                        vRaise_debug_event(iErr.ToString());
                    }
                    else
                    {
                        dDiffPct = Math.Abs(dV - clsRA.dOldestValue()) / clsRA.dOldestValue();
                        if (dDiffPct > Program.s_clsCfg.m_dVoltDiffPct)
                        {
                            // A confirmed jump resets the side's voltage and resistance averages,
                            // forces the next settle check to report not settled, makes the next
                            // negative read skip, then waits one second.
                            if (ertType == eResistanceType.RT_RH)
                            {
                                Program.clsTD.vReset_averages_h();
                                m_bForceNotSettledH = true;
                                m_bPosVoltResetH = true;
                                m_iResetAvgArraysH++;
                                vRaise_debug_event("  Reset voltage and resistance averages for H, times reset = " + m_iResetAvgArraysH.ToString());
                            }
                            else
                            {
                                Program.clsTD.vReset_averages_x();
                                m_bForceNotSettledX = true;
                                m_bPosVoltResetX = true;
                                m_iResetAvgArraysX++;
                                vRaise_debug_event("  Reset voltage and resistance averages for X, times reset = " + m_iResetAvgArraysX.ToString());
                            }
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check if the voltage gain needs changing.
        /// </summary>
        /// <param name="ertType"></param>
        /// <returns></returns>
        private eVoltRefGainChange eCheck_volt_gain(eResistanceType ertType)
        {
            // Tells the reading methods which way a pending gain change goes. MTO_250: a gain of
            // 0x40 or 0x00 means TO_HIGHER, anything else TO_LOWER. Other types: NONE when H and X
            // share a gain or the side's gain is 0; otherwise 0x40 means TO_HIGHER and other
            // values TO_LOWER. Example: X 0x40 and H 0x80, asked for X, give TO_HIGHER.
            eVoltRefGainChange retVal = eVoltRefGainChange.VRGC_NONE;

            // The gain of 0x00 refers to the 50 amp unit
            if (Program.s_eMTOType == eMTOType.MTO_250)
            {
                if (ertType == eResistanceType.RT_RX)
                {
                    if ((Program.clsTD.m_uVoltGainX == 0x40) || (Program.clsTD.m_uVoltGainX == 0x00))
                    {
                        retVal = eVoltRefGainChange.VRGC_TO_HIGHER;
                    }
                    else
                    {
                        retVal = eVoltRefGainChange.VRGC_TO_LOWER;
                    }
                }
                else if (ertType == eResistanceType.RT_RH)
                {
                    if ((Program.clsTD.m_uVoltGainH == 0x40) || (Program.clsTD.m_uVoltGainH == 0x00))
                    {
                        retVal = eVoltRefGainChange.VRGC_TO_HIGHER;
                    }
                    else
                    {
                        retVal = eVoltRefGainChange.VRGC_TO_LOWER;
                    }

                }
            }
            else
            {
                // On these types both sides read through channel 1; a change is reported only when
                // the sides' stored gains differ and the asked side's gain is nonzero.
                if (Program.clsTD.m_uVoltGainX != Program.clsTD.m_uVoltGainH)
                {
                    if (ertType == eResistanceType.RT_RX)
                    {
                        if (Program.clsTD.m_uVoltGainX != 0)
                        {
                            if (Program.clsTD.m_uVoltGainX == 0x40)
                            {
                                retVal = eVoltRefGainChange.VRGC_TO_HIGHER;
                            }
                            else
                            {
                                retVal = eVoltRefGainChange.VRGC_TO_LOWER;
                            }
                        }
                    }
                    else if (ertType == eResistanceType.RT_RH)
                    {
                        if (Program.clsTD.m_uVoltGainH != 0)
                        {
                            if (Program.clsTD.m_uVoltGainH == 0x40)
                            {
                                retVal = eVoltRefGainChange.VRGC_TO_HIGHER;
                            }
                            else
                            {
                                retVal = eVoltRefGainChange.VRGC_TO_LOWER;
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Calculates the resistance, running average, and displays its unit as well as the 
        /// resistance value.
        /// </summary>
        /// <param name="dVn"></param>
        /// <param name="dVp"></param>
        /// <param name="dI"></param>
        /// <param name="clsRAR"></param>
        /// <param name="eDataType"></param>
        /// <returns></returns>
        public double dCalc_display_resistance(double dVn, double dVp, double dI, 
            clsRunningAverage clsRAR, eMTODataType eDataType)
        {
            // Turns the averaged voltages and current into one resistance and adds it to clsRAR.
            // It shows the running average in the format for the control level and returns the
            // single value, not the average.
            double dR;
            string strFmt;

            // With zero current, 0 is pushed into the resistance average instead of dividing.
            if (dI != 0.0)
            {
                // 50A ranges from 0.1 to 50, so it needs translating.

                if (Program.s_eMTOType == eMTOType.MTO_250)
                {
                    if (m_uIControl == 1)
                    {
                        dI = clsMMath.dScale_mAmp_to_Amp(Program.s_clsIO.m_uIControl, dI);
                    }
                }
                else
                {
                    if ((Program.s_clsIO.m_uIControl == 1) ||
                        (Program.s_clsIO.m_uIControl == 2))
                    {
                        dI = clsMMath.dScale_mAmp_to_Amp(Program.s_clsIO.m_uIControl, dI);
                    }
                }

                // This half-difference voltage is only logged; the resistance itself comes from
                // clsMMath.dCalc_resistance.
                dR = Math.Abs(dVp - dVn) / 2;
                vRaise_debug_event("V: " + dR.ToString("N5") + ", I: " + dI.ToString("N5"));

                // If there's a valid current, a valid voltage reading and different offsets.
                dR = clsMMath.dCalc_resistance(dVp, dVn, dI);

                vRaise_debug_event("Vneg: " + dVn.ToString("N7") + ", Vpos: " + dVp.ToString("N7") +
                ", I: " + dI.ToString("N7") + ", R: " + dR.ToString("N7"));

            }
            else
            {
                dR = 0;
            }
            clsRAR.dRunningAvg(dR);

            vRaise_debug_event(">> Resistance: avg: " + clsRAR.dAvg.ToString("N7") +
                ", calc: " + dR.ToString("N7") + "<<");

            // The display format depends on the control level and the averaged value.
            strFmt = clsMTOFunctions.strResistance_fmt(Program.s_clsIO.m_uIControl, clsRAR.dAvg);
            vRaise_data_event(eDataType, clsRAR.dAvg.ToString(strFmt), clsRAR.dAvg);
            return dR;
        }

        private void vSet_active_label(eMeterState eMS)
        {
            // Clears all highlighted labels, then highlights the pair for the state. States
            // without a pair, such as MS_CURRENT, leave everything cleared.
            eActiveLabel eAL = eActiveLabel.AL_NONE;

            vRaise_active_label_event(eActiveLabel.AL_RESET, true);
            switch (eMS)
            {
                case eMeterState.MS_POS_VOLT_X:
                case eMeterState.MS_NEG_VOLT_X:
                    eAL = eActiveLabel.AL_VX;
                    break;

                case eMeterState.MS_POS_VOLT_H:
                case eMeterState.MS_NEG_VOLT_H:
                    eAL = eActiveLabel.AL_VH;
                    break;

                case eMeterState.MS_POS_VOLT_X_WINDING_2:
                case eMeterState.MS_NEG_VOLT_X_WINDING_2:
                    eAL = eActiveLabel.AL_VX_WINDING_2;
                    break;

                case eMeterState.MS_POS_VOLT_H_WINDING_2:
                case eMeterState.MS_NEG_VOLT_H_WINDING_2:
                    eAL = eActiveLabel.AL_VH_WINDING_2;
                    break;

                case eMeterState.MS_POS_VOLT_H_X:
                case eMeterState.MS_NEG_VOLT_H_X:
                    eAL = eActiveLabel.AL_VH_VX;
                    break;

            }
            if (eAL != eActiveLabel.AL_NONE)
            {
                vRaise_active_label_event(eAL, true);
            }
            Application.DoEvents();
        }

        private void vSet_active_label(eMeterState eMS, bool bReset)
        {
            // Variant that can leave other labels lit: it clears first only when bReset is true,
            // then raises the state's label, AL_NONE included. The firmware parser calls it with
            // false.
            eActiveLabel eAL = eActiveLabel.AL_NONE;

            if (bReset)
            {
                vRaise_active_label_event(eActiveLabel.AL_RESET, true);
            }

            switch (eMS)
            {
                case eMeterState.MS_POS_VOLT_X:
                case eMeterState.MS_NEG_VOLT_X:
                    eAL = eActiveLabel.AL_VX;
                    break;

                case eMeterState.MS_POS_VOLT_H:
                case eMeterState.MS_NEG_VOLT_H:
                    eAL = eActiveLabel.AL_VH;
                    break;

                case eMeterState.MS_POS_VOLT_X_WINDING_2:
                case eMeterState.MS_NEG_VOLT_X_WINDING_2:
                    eAL = eActiveLabel.AL_VX_WINDING_2;
                    break;

                case eMeterState.MS_POS_VOLT_H_WINDING_2:
                case eMeterState.MS_NEG_VOLT_H_WINDING_2:
                    eAL = eActiveLabel.AL_VH_WINDING_2;
                    break;

                case eMeterState.MS_POS_VOLT_H_X:
                case eMeterState.MS_NEG_VOLT_H_X:
                    eAL = eActiveLabel.AL_VH_VX;
                    break;

            }
            vRaise_active_label_event(eAL, bReset);

            Application.DoEvents();
        }

        private eError iCheck_stddev(clsRunningAverage clsRA, double dPctStdDev)
        {
            // Only runs once the average is full. The spread of its values is compared with 2.5
            // when the hardware gain is 0x40 and with 0.25 otherwise, and the result is logged.
            eError iErr = eError.ERR_NONE;
            if (clsRA.uNumValues == clsRA.uMaxPtsToAvg)
            {
                double dSDv;
                double dValue;
                dSDv = clsMMath.dStdDev(clsRA.dValues, clsRA.dAvg, clsRA.uMaxPtsToAvg);
                if (Program.s_clsIO.m_uVoltGain == 0x40)
                {
                    dValue = 2.5;
                }
                else
                {
                    dValue = 0.25;
                }
                vRaise_debug_event("     StdDev: " + dSDv.ToString("N7"));
                vRaise_debug_event("     Max StdDev: " + dValue.ToString("N7"));
                if (dSDv > dValue)
                {
                    vRaise_debug_event("       !!!!!! STD DEV TOO HIGH");
                }
            }

            return iErr;
        }

        private void vCheck_settle(double dValue, clsRunningAverage clsRAR, eMTODataType eDataType)
        {
            // Runs the chosen settle criterion and lights the remote lamp steady once every
            // present side is settled. On PC-driven runs it sends a Stabilize command when
            // readings stay unsettled and noisy for too long. Nothing here runs when
            // m_bSkipSettleCheck is set.
            if (!m_bSkipSettleCheck)
            {
                uint uiStableTime = 0;
                bool bIsSettled;
                // Percent criterion unless last-digit is chosen; calibration verification always
                // uses percent.
                if ((!m_bLastDigitPct) || (m_bCalibVerification))
                {
                    bIsSettled = bCheck_settle_pct(dValue, clsRAR, eDataType);
                }
                else
                {
                    bIsSettled = bCheck_settle_lastdigit(dValue, clsRAR, eDataType);
                }


                // Remote lamp handling applies when status input bit 16 is set or a 250 remote is
                // present. A side without a positive relay index counts as settled.
                if (((Program.s_clsIO.Inp & 16) != 0) || (Program.s_clsIO.m_b250HaveRemote))
                {
                    bool bXIsSettled = false;
                    bool bHIsSettled = false;
                    if (Program.clsTD.m_uVPosRlyIndexX != ushort.MaxValue)
                    {
                        if (m_bXSettled)
                        {
                            bXIsSettled = true;
                        }
                    }
                    else
                    {
                        bXIsSettled = true;
                    }

                    if (Program.clsTD.m_uVPosRlyIndexH != ushort.MaxValue)
                    {
                        if (m_bHSettled)
                        {
                            bHIsSettled = true;
                        }
                    }
                    else
                    {
                        bHIsSettled = true;
                    }
                    if (bXIsSettled)
                    {
                        if (bHIsSettled)
                        {
                            vRaise_debug_event("Turn remote on steady.");
                            Program.clsRW.iSchedule_remote_test_lamp((ushort)brTestLampCmd.ON_STEADY, 0, 0, 0);
                        }
                    }
                }

                // Stabilizing is only done on PC-driven runs and when it is enabled in the
                // configuration.
                if (Program.s_clsCfg.m_bStabilizeReadingsEnable && !Program.s_bUseFW)
                {
                    DateTime dtNow;
                    if (!bIsSettled)
                    {
                        dtNow = DateTime.Now;
                        // Elapsed unsettled time in ms. The limit is configured in seconds, so a
                        // setting of 5 means more than 5000 ms.
                        uiStableTime = (uint)((dtNow.Ticks - m_dtStartMeas.Ticks) / 10000);
                        if (uiStableTime > 1000 * Program.s_clsCfg.m_uiStabilizeReadingsTime)  // convert to milliseconds
                        {
                            double dStdDev;
                            dStdDev = clsMMath.dStdDev(clsRAR.dValues, clsRAR.dAvg);
                            // Only a spread at or above the limit triggers Stabilize. The window
                            // restarts when the command is accepted, so the next attempt waits a
                            // full period.
                            if (dStdDev >= Program.s_clsCfg.m_dStabilizeReadingsStdDevLim)
                            {
                                vRaise_debug_event("     Unstable: dStdDev = " + dStdDev.ToString("N4"));
                                string strData;
                                // Pass: DrainVHighThreshold, SetLoopOffDelay, ResetLoopOffDelay
                                strData = Program.s_clsCfg.m_fStabilizeReadingsDrainVoltTooHigh.ToString("N2") + "," +
                                    Program.s_clsCfg.m_uiFWDelayBeforeSetLoopOff.ToString() + "," +
                                    Program.s_clsCfg.m_uiFWDelayBeforeResetLoopOff.ToString();
                                if (Program.s_clsIO.iSend_cmd("Stabilize", strData) == eError.ERR_NONE)
                                {
                                    m_dtStartMeas = DateTime.Now;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A settled reading restarts the window.
                        m_dtStartMeas = DateTime.Now;
                    }
                }
            }
        }


        /// <summary>
        /// Computes a stability figure where 100 means no change and compares it with
        /// m_dStabLevelPct. The figure must stay there for m_uiResTimLimMSec before the side or
        /// winding is marked settled. It also drives the oscillation correction and returns the
        /// side's settled flag.
        /// </summary>
        private bool bCheck_settle_pct(double dValue, clsRunningAverage clsRAR, eMTODataType eDataType)
        {
            double dPct;
            uint uiStableTime = 0;
            double dNewValue = 0;
            double dOldValue = 0;

            vRaise_debug_event("Settle check using percent");

            bool bIsSettled;
            eMTODataType eMTDataTypeSettling;
            eMTODataType eMTDataTypeSettled;
            eMTODataType eMTDataTypeNotSettled;

            // The three data types and the starting flag are chosen by side and winding; H and X
            // share the structure of the logic below.
            bIsSettled = m_bXSettled;

            if ((eDataType == eMTODataType.MRD_RH_SETTLE) ||
                (eDataType == eMTODataType.MRD_RH_SETTLE_WINDING_2))
            {
                bIsSettled = m_bHSettled;
                if (eDataType == eMTODataType.MRD_RH_SETTLE)
                {
                    vRaise_debug_event("Settle check for H");
                    eMTDataTypeSettling = eMTODataType.MRD_EXT_RH_SETTLE;
                    eMTDataTypeSettled = eMTODataType.MRD_EXT_RH_SETTLED;
                    eMTDataTypeNotSettled = eMTODataType.MRD_EXT_RH_NOT_SETTLED;
                }
                else
                {
                    vRaise_debug_event("Settle check for H on winding 2");
                    eMTDataTypeSettling = eMTODataType.MRD_EXT_RH_SETTLE_WINDING_2;
                    eMTDataTypeSettled = eMTODataType.MRD_EXT_RH_SETTLED_WINDING_2;
                    eMTDataTypeNotSettled = eMTODataType.MRD_EXT_RH_NOT_SETTLED_WINDING_2;
                }
            }
            else
            {
                bIsSettled = m_bXSettled;
                if (eDataType == eMTODataType.MRD_RX_SETTLE)
                {
                    vRaise_debug_event("Settle check for X");
                    eMTDataTypeSettling = eMTODataType.MRD_EXT_RX_SETTLE;
                    eMTDataTypeSettled = eMTODataType.MRD_EXT_RX_SETTLED;
                    eMTDataTypeNotSettled = eMTODataType.MRD_EXT_RX_NOT_SETTLED;
                }
                else
                {
                    vRaise_debug_event("Settle check for X on winding 2");
                    eMTDataTypeSettling = eMTODataType.MRD_EXT_RX_SETTLE_WINDING_2;
                    eMTDataTypeSettled = eMTODataType.MRD_EXT_RX_SETTLED_WINDING_2;
                    eMTDataTypeNotSettled = eMTODataType.MRD_EXT_RX_NOT_SETTLED_WINDING_2;
                }
            }
            dPct = 0;
            // PC-driven: compares the average of the older half of the buffer with the newer half,
            // relative to the whole average. Example: average 10.00 with halves 10.01 and 9.99
            // gives 0.02 / 10 * 100 = 0.2, later turned into 99.8.
            if (!Program.s_bUseFW)
            {
                // Calculate the percentage of how much the average first half is different from the second
                // half of the average buffer.
                double dFirstHalf = clsRAR.dAvg_first_half();
                double dSecondHalf = clsRAR.dAvg_second_half();
                // Equal nonzero halves count as fully stable; an all-zero average gives 0.
                if ((dFirstHalf != 0) && (dFirstHalf == dSecondHalf))
                {
                    dPct = 100;
                }
                else if (clsRAR.dAvg != 0)
                {
                    dPct = Math.Abs(dFirstHalf - dSecondHalf) / clsRAR.dAvg * 100;
                }
                else
                {
                    dPct = 0;
                }
            }
            else if (clsRAR.uNumValues >= 2)
            {
                // Firmware-driven: compares the newest value with the oldest, relative to the
                // oldest. Values equal to seven decimals count as 100.
                dOldValue = clsRAR.dOldestValue();
                dNewValue = clsRAR.dValue();
                if (dNewValue.ToString("N7") == dOldValue.ToString("N7"))
                {
                    dPct = 100;
                }
                else
                {
                    dPct = Math.Abs(dNewValue - dOldValue) / dOldValue * 100;
                }
            }
            else
            {
                dPct = 0;
            }

            // Turns the difference into stability, so 0.2 becomes 99.8. A value of 0 or exactly
            // 100 is left as it is, and one above 100 stays above 100.
            if ((dPct > 0) && (dPct < 100))
            {
                dPct = 100 - dPct;
            }

            // NaN, for example from a zero oldest value, and negative values count as 0, that is,
            // unstable.
            if ((Double.IsNaN(dPct)) || (dPct < 0))
            {
                dPct = 0;
            }

            vRaise_debug_event("  Percent settled: " + dPct.ToString("N4") + ", dNewestValue: " + dNewValue.ToString("N4") +
                ", dOldestValue: " + dOldValue.ToString("N4"));
            // Above 100 only happens when the values moved by more than their own size; the buffer
            // is then dumped to the debug log.
            if (dPct > 100)
            {
                vRaise_debug_event("  Resistance Running average class:");
                vRaise_debug_event("    Running average array:");
                for (int i = 0; i < clsRAR.dValues.Length; i++)
                {
                    vRaise_debug_event("      value[" + i.ToString() + "]=" + clsRAR.dValues[i].ToString("N4"));
                }
                vRaise_debug_event("    dAvg=" + clsRAR.dAvg.ToString("N4"));
                vRaise_debug_event("    uMaxPtsToAvg=" + clsRAR.uMaxPtsToAvg.ToString("N4"));
                vRaise_debug_event("    uNumValues=" + clsRAR.uNumValues.ToString("N4"));
                vRaise_debug_event("    dFirstHalfAvg: " + clsRAR.dAvg_first_half().ToString("N4"));
                vRaise_debug_event("    dSecondHalfAvg: " + clsRAR.dAvg_second_half().ToString("N4"));
                vRaise_debug_event("    Index of oldest value: " + clsRAR.IndexOfOldestValue.ToString());
                vRaise_debug_event("    Sum of values in array: " + clsRAR.Sum.ToString());
            }
            if (!Program.s_bUseFW)
            {
                vRaise_debug_event("    (" + clsRAR.dAvg.ToString("N7") + " - " + dValue.ToString("N7") + ") / " +
                clsRAR.dAvg.ToString("N7"));
            }
            else
            {
                vRaise_debug_event("Number of points in average = " + clsRAR.uNumValues.ToString());
                vRaise_debug_event("    (" + clsRAR.dValue().ToString("N7") + " - " + clsRAR.dOldestValue().ToString("N7") + ") / " +
                clsRAR.dOldestValue().ToString("N7"));
            }
            vRaise_debug_event("  Stability level: " + Program.s_clsCfg.m_dStabLevelPct.ToString("N7"));
            vRaise_debug_event("  Stability time limit: " + Program.s_clsCfg.m_uiResTimLim.ToString());

            if ((eDataType == eMTODataType.MRD_RH_SETTLE) ||
                (eDataType == eMTODataType.MRD_RH_SETTLE_WINDING_2))
            {
                // After an average reset, all H flags are cleared and not settled is reported
                // once.
                if (m_bForceNotSettledH)
                {
                    m_bForceNotSettledH = false;
                    vRaise_data_event(eMTDataTypeNotSettled, dPct.ToString("N2"), dPct);
                    m_bHSettled = false;
                    m_bHSettledWinding1 = false;
                    m_bHSettledWinding2 = false;
                    m_bHResSettledWinding1 = false;
                    m_bHResSettledWinding2 = false;
                }
                vRaise_data_event(eMTDataTypeSettling, dPct.ToString("N2"), dPct);
                if (m_b2WindingsAtOnce)
                {
                    if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                    {
                        bIsSettled = m_bHSettledWinding1 || m_bXSettledWinding1;
                    }
                    else
                    {
                        bIsSettled = m_bHSettledWinding1 || m_bHSettledWinding2;
                    }
                }
                else
                {
                    bIsSettled = m_bHSettled;
                }
                // Below the stability level: this winding's in-limit flag, its settled flag and
                // the side flag are cleared, and the stable timer restarts. On MTO_250 with two H
                // windings, the X timer restarts too.
                if (Math.Abs(dPct) < Program.s_clsCfg.m_dStabLevelPct)
                {
                    if (eDataType == eMTODataType.MRD_RH_SETTLE)
                    {
                        m_bHResSettledWinding1 = false;
                    }
                    else if (eDataType == eMTODataType.MRD_RH_SETTLE_WINDING_2)
                    {
                        m_bHResSettledWinding2 = false;
                    }

                    if (m_bHSettled)
                    {
                        vRaise_data_event(eMTDataTypeNotSettled, dPct.ToString("N2"), dPct);
                        vRaise_debug_event("    H Resistance became unstable: " + dPct.ToString("N2"));
                    }

                    if (m_b2WindingsAtOnce)
                    {
                        if (eDataType == eMTODataType.MRD_RH_SETTLE)
                        {
                            m_bHSettledWinding1 = false;
                        }
                        else
                        {
                            m_bHSettledWinding2 = false;
                        }
                    }
                    m_bHSettled = false;
                    m_uiHStableStartTime = 0;

                    // For AA2
                    if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && m_b2HWindings)
                    {
                        m_uiXStableStartTime = 0;
                    }
                }

                // At or above the level: marks this winding in-limit and decides whether the
                // stable timer may run. MTO_250 with two windings needs H and X winding 1 both
                // in-limit; other models with two H windings need both H windings.
                if (Math.Abs(dPct) >= Program.s_clsCfg.m_dStabLevelPct)
                {
                    if (eDataType == eMTODataType.MRD_RH_SETTLE)
                    {
                        m_bHResSettledWinding1 = true;
                    }
                    else if (eDataType == eMTODataType.MRD_RH_SETTLE_WINDING_2)
                    {
                        m_bHResSettledWinding2 = true;
                    }

                    bool bRMT_TestDone = false;

                    if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                    {
                        if (m_b2WindingsAtOnce)
                        {
                            if (m_bHResSettledWinding1 && m_bXResSettledWinding1)
                            {
                                bRMT_TestDone = true;
                            }
                        }
                        else
                        {
                           bRMT_TestDone = true;
                        }
                    }
                    else
                    {
                        if (!m_b2HWindings)
                        {
                            bRMT_TestDone = true;
                        }
                        else if (m_bHResSettledWinding1 && m_bHResSettledWinding2)
                        {
                            bRMT_TestDone = true;
                        }
                    }

                    if (bRMT_TestDone)
                    {
                        vRaise_debug_event("     H m_uiHStableStartTime: " + m_uiHStableStartTime);
                        // The first stable pass only stores the start, so uiStableTime stays 0 and
                        // settling needs a later pass unless the limit is 0. Example: with a 3000
                        // ms limit, a pass 3200 ms after the start gives 3200 and settles.
                        if (m_uiHStableStartTime == 0)
                        {
                            m_uiHStableStartTime = (uint)DateTime.Now.Ticks;
                        }
                        else
                        {
                            DateTime dt2 = DateTime.Now;
                            uiStableTime = (uint)(((uint)dt2.Ticks - m_uiHStableStartTime) / 10000);
                        }
                        vRaise_debug_event("     H uiStableTime: " + uiStableTime);
                    }


                    // Once settled, a side stays settled while it remains in the limit, even
                    // though the timer value is recomputed.
                    if ((uiStableTime >= Program.s_clsCfg.m_uiResTimLimMSec) || m_bHSettled)
                    {
                        // With two windings, each winding settles on its own, and the side flag
                        // waits for both.
                        if (m_b2WindingsAtOnce)
                        {
                            if (eDataType == eMTODataType.MRD_RH_SETTLE)
                            {
                                m_bHSettledWinding1 = true;
                                vRaise_debug_event("     Resistance settled for H winding 1: " + dPct.ToString("N2"));
                            }
                            else
                            {
                                m_bHSettledWinding2 = true;
                                vRaise_debug_event("     Resistance settled for H winding 2: " + dPct.ToString("N2"));
                            }
                            if (m_bHSettledWinding1 && m_bHSettledWinding2)
                            {
                                m_bHSettled = true;
                            }
                        }
                        else
                        {
                            m_bHSettled = true;
                        }

                        vRaise_data_event(eMTDataTypeSettled, dPct.ToString("N2"), dPct);
                        if (m_bHSettled)
                        {
                            vRaise_debug_event("     H Resistance settled: " + dPct.ToString("N2"));
                        }
                    }
                }

#region H_Oscillation
                // Oscillation correction, only on non-250 MTOs.
                // If the resistance is 75% into its settle range, then disable and
                // reenable power supply.
                if (Program.s_eMTOModel != eMTOModel.MODEL_MTO_250)
                {
                    // Oscillation correction, non-250 only. While settled, points are counted, and
                    // after more than twice the buffer size the correction is disarmed. While
                    // unsettled, stability under 75 disarms it; the first full buffer arms it with
                    // four buffer sizes of extra points; once that many unsettled points pass, the
                    // supply is asked to go to 23. Example: a buffer of 10 means 40 further
                    // unsettled points.
                    if (Program.s_clsCfg.m_bOscillationCorrection)
                    {
                        if (m_bHSettled)
                        {
                            if (++m_uHNumPntsSettled > clsRAR.uMaxPtsToAvg * 2)
                            {
                                vRaise_debug_event("     OSC_DBG: m_uHNumPntsSettled = " + m_uHNumPntsSettled.ToString() + " > " + (clsRAR.uMaxPtsToAvg * 3).ToString());
                                m_uHNumPntsSettled = 0;
                                m_uHResAvgPntsForVoltLower = 0;
                                m_bHResAvgFullFirstTime = false;
                            }
                        }

                        if (!m_bHSettled)
                        {
                            if (dPct < 75)
                            {
                                m_uHResAvgPntsForVoltLower = 0;
                                m_bHResAvgFullFirstTime = false;
                            }

                            m_uHNumPntsSettled = 0;
                            if (clsRAR.uNumValues == clsRAR.uMaxPtsToAvg)
                            {
                                vRaise_debug_event("     OSC_DBG: clsRAR.uNumValues = " + clsRAR.uNumValues.ToString() + " == " + clsRAR.uMaxPtsToAvg.ToString());
                                if (!m_bHResAvgFullFirstTime)
                                {
                                    vRaise_debug_event("     OSC_DBG: m_bHResAvgFullFirstTime = " + m_bHResAvgFullFirstTime.ToString());
                                    m_uNumAddPntsForSettleCheck = (ushort)(clsRAR.uMaxPtsToAvg * 4);
                                    m_uHResAvgPntsForVoltLower = 0;
                                    m_bHResAvgFullFirstTime = true;
                                }
                                else
                                {
                                    if (++m_uHResAvgPntsForVoltLower >= m_uNumAddPntsForSettleCheck)
                                    {
                                        vRaise_debug_event("     OSC_DBG: m_uHResAvgPntsForVoltLower = " + m_uHResAvgPntsForVoltLower.ToString());
                                        m_fPowerSupply = 23;
                                        m_bSetPowerSupplyVolt = true;
                                    }
                                }
                            }
                        }
                    }
                }
#endregion H_Oscillation

                // The return value is the side's flag after all updates.
                bIsSettled = m_bHSettled;
            }
            else if ((eDataType == eMTODataType.MRD_RX_SETTLE) ||
                (eDataType == eMTODataType.MRD_RX_SETTLE_WINDING_2))
            {
                // X mirrors the H handling above with its own flags and timer.
                if (m_bForceNotSettledX)
                {
                    m_bForceNotSettledX = false;
                    vRaise_data_event(eMTDataTypeNotSettled, dPct.ToString("N2"), dPct);
                    m_bXSettled = false;
                    m_bXSettledWinding1 = false;
                    m_bXSettledWinding2 = false;
                    m_bXResSettledWinding1 = false;
                    m_bXResSettledWinding2 = false;
                }
                vRaise_data_event(eMTDataTypeSettling, dPct.ToString("N2"), dPct);
                // For X, this value decides below whether becoming unstable is reported; on
                // MTO_250 with two windings it also counts H winding 1.
                if (m_b2WindingsAtOnce)
                {
                    if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                    {
                        bIsSettled = m_bXSettledWinding1 || m_bHSettledWinding1;
                    }
                    else
                    {
                        bIsSettled = m_bXSettledWinding1 || m_bXSettledWinding2;
                    }
                }
                else
                {
                    bIsSettled = m_bXSettled;
                }

                // Below the level: X flags are cleared and the X timer restarts; on MTO_250 with
                // two X windings, the H timer restarts too.
                if (Math.Abs(dPct) < Program.s_clsCfg.m_dStabLevelPct)
                {
                    if (eDataType == eMTODataType.MRD_RX_SETTLE)
                    {
                        m_bXResSettledWinding1 = false;
                    }
                    else if (eDataType == eMTODataType.MRD_RX_SETTLE_WINDING_2)
                    {
                        m_bXResSettledWinding2 = false;
                    }

                    if (bIsSettled)
                    {
                        vRaise_data_event(eMTDataTypeNotSettled, dPct.ToString("N2"), dPct);
                        vRaise_debug_event("    X Resistance became unstable: " + dPct.ToString("N2"));
                    }

                    if (m_b2WindingsAtOnce)
                    {
                        if (eDataType == eMTODataType.MRD_RX_SETTLE)
                        {
                            m_bXSettledWinding1 = false;
                        }
                        else
                        {
                            m_bXSettledWinding2 = false;
                        }
                    }
                    m_bXSettled = false;
                    m_uiXStableStartTime = 0;

                    // For AA2
                    if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && m_b2XWindings)
                    {
                        m_uiHStableStartTime = 0;
                    }
                }
                
                // At or above the level, the X winding is in-limit; the timer rule matches H.
                if (Math.Abs(dPct) >= Program.s_clsCfg.m_dStabLevelPct)
                {
                    if (eDataType == eMTODataType.MRD_RX_SETTLE)
                    {
                        m_bXResSettledWinding1 = true;
                    }
                    else if (eDataType == eMTODataType.MRD_RX_SETTLE_WINDING_2)
                    {
                        m_bXResSettledWinding2 = true;
                    }

                    bool bRMT_TestDone = false;

                    if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                    {
                        if (m_b2WindingsAtOnce)
                        {
                            if (m_bHResSettledWinding1 && m_bXResSettledWinding1)
                            {
                                bRMT_TestDone = true;
                            }
                        }
                        else
                        {
                           bRMT_TestDone = true;
                        }
                    }
                    else
                    {
                        if (!m_b2XWindings)
                        {
                            bRMT_TestDone = true;
                        }
                        else if (m_bXResSettledWinding1 && m_bXResSettledWinding2)
                        {
                            bRMT_TestDone = true;
                        }
                    }
                    
                    if (bRMT_TestDone)
                    {
                        vRaise_debug_event("     X m_uiHStableStartTime: " + m_uiXStableStartTime);
                        if (m_uiXStableStartTime == 0)
                        {
                            m_uiXStableStartTime = (uint)DateTime.Now.Ticks;
                        }
                        else
                        {
                            uiStableTime = (uint)(((uint)DateTime.Now.Ticks - m_uiXStableStartTime) / 10000);
                        }
                        vRaise_debug_event("     X uiStableTime: " + uiStableTime);
                    }


                    if ((uiStableTime >= Program.s_clsCfg.m_uiResTimLimMSec) || m_bXSettled)
                    {
                        if (m_b2WindingsAtOnce)
                        {
                            if (eDataType == eMTODataType.MRD_RX_SETTLE)
                            {
                                m_bXSettledWinding1 = true;
                                vRaise_debug_event("     Resistance settled for X winding 1: " + dPct.ToString("N2"));
                            }
                            else
                            {
                                m_bXSettledWinding2 = true;
                                vRaise_debug_event("     Resistance settled for X winding 2: " + dPct.ToString("N2"));
                            }
                            if (m_bXSettledWinding1 && m_bXSettledWinding2)
                            {
                                m_bXSettled = true;
                            }
                        }
                        else
                        {
                            m_bXSettled = true;
                        }
                        vRaise_data_event(eMTDataTypeSettled, dPct.ToString("N2"), dPct);
                        if (m_bXSettled)
                        {
                            vRaise_debug_event("     X Resistance settled: " + dPct.ToString("N2"));
                        }
                    }
                }

#region X_Oscillation
                // Oscillation correction, only on non-250 MTOs.
                // If the resistance is 75% into its settle range, then disable and
                // reenable power supply.
                if (Program.s_eMTOModel != eMTOModel.MODEL_MTO_250)
                {
                    // Same oscillation correction for X, with its own counters but the shared
                    // point target m_uNumAddPntsForSettleCheck.
                    if (Program.s_clsCfg.m_bOscillationCorrection)
                    {
                        if (m_bXSettled)
                        {
                            if (++m_uXNumPntsSettled > clsRAR.uMaxPtsToAvg * 2)
                            {
                                vRaise_debug_event("     OSC_DBG: m_uXNumPntsSettled = " + m_uXNumPntsSettled.ToString() + " > " + (clsRAR.uMaxPtsToAvg * 3).ToString());
                                m_uXNumPntsSettled = 0;
                                m_uXResAvgPntsForVoltLower = 0;
                                m_bXResAvgFullFirstTime = false;
                            }
                        }

                        if (!m_bXSettled)
                        {
                            if (dPct < 75)
                            {
                                m_uXResAvgPntsForVoltLower = 0;
                                m_bXResAvgFullFirstTime = false;
                            }

                            m_uXNumPntsSettled = 0;
                            if (clsRAR.uNumValues == clsRAR.uMaxPtsToAvg)
                            {
                                vRaise_debug_event("     OSC_DBG: clsRAR.uNumValues = " + clsRAR.uNumValues.ToString() + " == " + clsRAR.uMaxPtsToAvg.ToString());
                                if (!m_bXResAvgFullFirstTime)
                                {
                                    vRaise_debug_event("     OSC_DBG: m_bXResAvgFullFirstTime = " + m_bXResAvgFullFirstTime.ToString());
                                    m_uNumAddPntsForSettleCheck = (ushort)(clsRAR.uMaxPtsToAvg * 4);
                                    m_uXResAvgPntsForVoltLower = 0;
                                    m_bXResAvgFullFirstTime = true;
                                }
                                else
                                {
                                    if (++m_uXResAvgPntsForVoltLower == m_uNumAddPntsForSettleCheck)
                                    {
                                        vRaise_debug_event("     OSC_DBG: m_uXResAvgPntsForVoltLower = " + m_uXResAvgPntsForVoltLower.ToString());
                                        m_fPowerSupply = 23;
                                        m_bSetPowerSupplyVolt = true;
                                    }
                                }
                            }
                        }
                    }
                }
#endregion X_Oscillation

                // The return value is the X flag after all updates.
                bIsSettled = m_bXSettled;
            }

            return bIsSettled;
        }

        private bool bCheck_settle_lastdigit(double dValue, clsRunningAverage clsRAR, eMTODataType eDataType)
        {
            // Settles on the displayed digits. Two values are formatted in a shared unit, and
            // their difference is compared with a tolerance of m_uStabLevelLastDig counts in the
            // last decimal place of the stored reference string. Out of tolerance replaces the
            // reference; inside it, the timer and settled flags follow the same rules as the
            // percent check.
            uint uiStableTime = 0;
            double dLastDigit = 0;

            vRaise_debug_event("Settle check using last digit");

            bool bIsSettled;
            eMTODataType eMTDataTypeSettling;
            eMTODataType eMTDataTypeSettled;
            eMTODataType eMTDataTypeNotSettled;
            string strCurrentValue;
            string strStartValue;
            string strSignRemoved;
            double dStartValue;
            double dCurrentValue;
            double dOutOfRange = 0;

            bIsSettled = m_bXSettled;
            if ((eDataType == eMTODataType.MRD_RH_SETTLE) ||
                (eDataType == eMTODataType.MRD_RH_SETTLE_WINDING_2))
            {
                bIsSettled = m_bHSettled;
                if (eDataType == eMTODataType.MRD_RH_SETTLE)
                {
                    vRaise_debug_event("Settle check for H");
                    eMTDataTypeSettling = eMTODataType.MRD_EXT_RH_SETTLE;
                    eMTDataTypeSettled = eMTODataType.MRD_EXT_RH_SETTLED;
                    eMTDataTypeNotSettled = eMTODataType.MRD_EXT_RH_NOT_SETTLED;
                }
                else
                {
                    vRaise_debug_event("Settle check for H on winding 2");
                    eMTDataTypeSettling = eMTODataType.MRD_EXT_RH_SETTLE_WINDING_2;
                    eMTDataTypeSettled = eMTODataType.MRD_EXT_RH_SETTLED_WINDING_2;
                    eMTDataTypeNotSettled = eMTODataType.MRD_EXT_RH_NOT_SETTLED_WINDING_2;
                }
            }
            else
            {
                bIsSettled = m_bXSettled;
                if (eDataType == eMTODataType.MRD_RX_SETTLE)
                {
                    vRaise_debug_event("Settle check for X");
                    eMTDataTypeSettling = eMTODataType.MRD_EXT_RX_SETTLE;
                    eMTDataTypeSettled = eMTODataType.MRD_EXT_RX_SETTLED;
                    eMTDataTypeNotSettled = eMTODataType.MRD_EXT_RX_NOT_SETTLED;
                }
                else
                {
                    vRaise_debug_event("Settle check for X on winding 2");
                    eMTDataTypeSettling = eMTODataType.MRD_EXT_RX_SETTLE_WINDING_2;
                    eMTDataTypeSettled = eMTODataType.MRD_EXT_RX_SETTLED_WINDING_2;
                    eMTDataTypeNotSettled = eMTODataType.MRD_EXT_RX_NOT_SETTLED_WINDING_2;
                }
            }


            // PC-driven compares the newer half average with the older half; firmware-driven
            // compares this reading with the oldest buffered value. Each winding carries its own
            // unit so both strings share one unit.
            if (!Program.s_bUseFW)
            {
                if ((eDataType == eMTODataType.MRD_RH_SETTLE) ||
                    (eDataType == eMTODataType.MRD_RH_SETTLE_WINDING_2))
                {
                    if (eDataType == eMTODataType.MRD_RH_SETTLE)
                    {
                        strCurrentValue = clsMMath.strFmt_resistance(clsRAR.dAvg_second_half(), ref m_emuRH);
                        strSignRemoved = clsMMath.strFmt_resistance(clsRAR.dAvg_first_half(), ref m_emuRH);
                    }
                    else
                    {
                        strCurrentValue = clsMMath.strFmt_resistance(clsRAR.dAvg_second_half(), ref m_emuRH1);
                        strSignRemoved = clsMMath.strFmt_resistance(clsRAR.dAvg_first_half(), ref m_emuRH1);
                    }
                }
                else if (eDataType == eMTODataType.MRD_RX_SETTLE)
                {
                    strCurrentValue = clsMMath.strFmt_resistance(clsRAR.dAvg_second_half(), ref m_emuRX);
                    strSignRemoved = clsMMath.strFmt_resistance(clsRAR.dAvg_first_half(), ref m_emuRX);
                }
                else
                {
                    strCurrentValue = clsMMath.strFmt_resistance(clsRAR.dAvg_second_half(), ref m_emuRX1);
                    strSignRemoved = clsMMath.strFmt_resistance(clsRAR.dAvg_first_half(), ref m_emuRX1);
                }
                // The formatted strings are converted back, so the comparison uses only the
                // displayed precision.
                dCurrentValue = clsMConvert.fConvert_to_single(strCurrentValue);
                dStartValue = clsMConvert.fConvert_to_single(strSignRemoved);
                vRaise_debug_event("Using FW: strCurrentValue = " + strCurrentValue + ", strOldestValue = " + strSignRemoved);
            }
            else
            {
                if ((eDataType == eMTODataType.MRD_RH_SETTLE) ||
                    (eDataType == eMTODataType.MRD_RH_SETTLE_WINDING_2))
                {
                    if (eDataType == eMTODataType.MRD_RH_SETTLE)
                    {
                        strCurrentValue = clsMMath.strFmt_resistance(dValue, ref m_emuRH);
                        strSignRemoved = clsMMath.strFmt_resistance(clsRAR.dOldestValue(), ref m_emuRH);
                    }
                    else
                    {
                        strCurrentValue = clsMMath.strFmt_resistance(dValue, ref m_emuRH1);
                        strSignRemoved = clsMMath.strFmt_resistance(clsRAR.dOldestValue(), ref m_emuRH1);
                    }
                }
                else if (eDataType == eMTODataType.MRD_RX_SETTLE)
                {
                    strCurrentValue = clsMMath.strFmt_resistance(dValue, ref m_emuRX);
                    strSignRemoved = clsMMath.strFmt_resistance(clsRAR.dOldestValue(), ref m_emuRX);
                }
                else
                {
                    strCurrentValue = clsMMath.strFmt_resistance(dValue, ref m_emuRX1);
                    strSignRemoved = clsMMath.strFmt_resistance(clsRAR.dOldestValue(), ref m_emuRX1);
                }
                dCurrentValue = clsMConvert.fConvert_to_single(strCurrentValue);
                dStartValue = clsMConvert.fConvert_to_single(strSignRemoved);
                vRaise_debug_event("Using FW: strCurrentValue = " + strCurrentValue + ", strOldestValue = " + strSignRemoved);
            }

            strStartValue = "";

            bool bDoSettleCheck = true;
            // Percentage calculation for easier use later.
            if ((eDataType == eMTODataType.MRD_RH_SETTLE) ||
                (eDataType == eMTODataType.MRD_RH_SETTLE_WINDING_2))
            {
                // The first check for a winding only stores the reference string and skips
                // comparing.
                if (eDataType == eMTODataType.MRD_RH_SETTLE)
                {
                    // Save the starting value for comparison
                    if (m_strLastDigitStartValueH == "")
                    {
                        if (!Program.s_bUseFW)
                        {
                            m_strLastDigitStartValueH = clsMMath.strFmt_resistance(clsRAR.dAvg, ref m_emuRH);
                        }
                        else
                        {
                            m_strLastDigitStartValueH = clsMMath.strFmt_resistance(clsRAR.dValue(), ref m_emuRH);
                        }
                        bDoSettleCheck = false;
                    }
                    strStartValue = m_strLastDigitStartValueH;
                }
                else if (eDataType == eMTODataType.MRD_RH_SETTLE_WINDING_2)
                {
                    // Save the starting value for comparison
                    if (m_strLastDigitStartValueH1 == "")
                    {
                        if (!Program.s_bUseFW)
                        {
                            m_strLastDigitStartValueH1 = clsMMath.strFmt_resistance(clsRAR.dAvg, ref m_emuRH1);
                        }
                        else
                        {
                            m_strLastDigitStartValueH1 = clsMMath.strFmt_resistance(clsRAR.dValue(), ref m_emuRH1);
                        }
                        bDoSettleCheck = false;
                    }
                    strStartValue = m_strLastDigitStartValueH1;
                }

                if (bDoSettleCheck)
                {

                    // Check for resistance getting too unstable
                    if (m_bForceNotSettledH)
                    {
                        m_bForceNotSettledH = false;
                        vRaise_data_event(eMTDataTypeNotSettled, clsRAR.dAvg.ToString("N2"), clsRAR.dAvg);
                        m_bHSettled = false;
                        m_bHSettledWinding1 = false;
                        m_bHSettledWinding2 = false;
                        m_bHResSettledWinding1 = false;
                        m_bHResSettledWinding2 = false;
                    }

                    if (m_b2WindingsAtOnce)
                    {
                        if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                        {
                            bIsSettled = m_bHSettledWinding1 || m_bXSettledWinding1;
                        }
                        else
                        {
                            bIsSettled = m_bHSettledWinding1 || m_bHSettledWinding2;
                        }
                    }
                    else
                    {
                        bIsSettled = m_bHSettled;
                    }

                    // The decimal places of the reference set the tolerance. Example: reference
                    // '12.345' and m_uStabLevelLastDig 2 give three places, '2' padded to '002',
                    // then '.002', so 0.002. Without a decimal point, the tolerance is the setting
                    // itself.
                    ushort uSignificantDigits = 0;
                    string strSignificantDigits;

                    int iSigCount;
                    if ((iSigCount = strStartValue.IndexOf(".")) >= 0)
                    {
                        uSignificantDigits = (ushort)(strStartValue.Length - iSigCount - 1);
                        strSignificantDigits = Program.s_clsCfg.m_uStabLevelLastDig.ToString();
                        strSignificantDigits = strSignificantDigits.PadLeft(uSignificantDigits, '0');
                        strSignificantDigits = strSignificantDigits.Insert(0, ".");
                        dLastDigit = clsMConvert.fConvert_to_single(strSignificantDigits);
                    }
                    else
                    {
                        dLastDigit = Program.s_clsCfg.m_uStabLevelLastDig;
                        uSignificantDigits = 0;
                    }

                    // The difference is taken between the two freshly formatted values; the
                    // reference string only sets the decimal places. It is also shown in
                    // last-digit counts, so 0.003 with three places shows as 3.
                    dOutOfRange = dCurrentValue - dStartValue;
                    double dTempOutOfRange = dOutOfRange * Math.Pow(10, uSignificantDigits);
                    string strOutOfRangeDigits = dTempOutOfRange.ToString("N0");

                    vRaise_data_event(eMTDataTypeSettling, strOutOfRangeDigits, dTempOutOfRange);
                    vRaise_debug_event("dOutOfRange = " + dOutOfRange.ToString("N4") + ", strOutOfRangeDigits = " + strOutOfRangeDigits);
                    dOutOfRange = Math.Abs(dOutOfRange);

                    vRaise_debug_event("    H current value: " + strCurrentValue + ", H Start Value: " + strStartValue);

                    // Both values are rounded to the reference's decimal places before comparing,
                    // so floating-point remainders below the last digit do not count.
                    dLastDigit = Math.Round(dLastDigit, uSignificantDigits);
                    dOutOfRange = Math.Round(dOutOfRange, uSignificantDigits);
                    vRaise_debug_event("dRange = " + dLastDigit.ToString("N4") + ", dOutOfRange = " + dOutOfRange.ToString("N4"));

                    // Check to see if the value is outside the digit range.
                    if (dOutOfRange > dLastDigit)
                    {
                        // Out of tolerance: the current reading, formatted, becomes the new
                        // reference. The winding's in-limit and settled flags and the side flag
                        // are cleared, and the timer restarts as in the percent check.
                        if (eDataType == eMTODataType.MRD_RH_SETTLE)
                        {
                            m_strLastDigitStartValueH = clsMMath.strFmt_resistance(dValue, ref m_emuRH);
                            m_bHResSettledWinding1 = false;
                        }
                        else if (eDataType == eMTODataType.MRD_RH_SETTLE_WINDING_2)
                        {
                            m_strLastDigitStartValueH1 = clsMMath.strFmt_resistance(dValue, ref m_emuRH1);
                            m_bHResSettledWinding2 = false;
                        }

                        if (m_bHSettled)
                        {
                            vRaise_data_event(eMTDataTypeNotSettled, strOutOfRangeDigits, dTempOutOfRange);
                            vRaise_debug_event("    H Resistance became unstable: " + clsRAR.dAvg.ToString("N2") + "Out of range digits: " + strOutOfRangeDigits);
                        }

                        if (m_b2WindingsAtOnce)
                        {
                            if (eDataType == eMTODataType.MRD_RH_SETTLE)
                            {
                                m_bHSettledWinding1 = false;
                            }
                            else
                            {
                                m_bHSettledWinding2 = false;
                            }
                        }
                        m_bHSettled = false;
                        m_uiHStableStartTime = 0;

                        // For AA2
                        if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && m_b2HWindings)
                        {
                            m_uiXStableStartTime = 0;
                        }
                    }
                    else
                    {
                        // Within tolerance: the same in-limit, timer and settled rules as
                        // bCheck_settle_pct.
                        if (eDataType == eMTODataType.MRD_RH_SETTLE)
                        {
                            m_bHResSettledWinding1 = true;
                        }
                        else if (eDataType == eMTODataType.MRD_RH_SETTLE_WINDING_2)
                        {
                            m_bHResSettledWinding2 = true;
                        }

                        bool bRMT_TestDone = false;


                        if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                        {
                            if (m_b2WindingsAtOnce)
                            {
                                if (m_bHResSettledWinding1 && m_bXResSettledWinding1)
                                {
                                    bRMT_TestDone = true;
                                }
                            }
                            else
                            {
                               bRMT_TestDone = true;
                            }
                        }
                        else
                        {
                            if (!m_b2HWindings)
                            {
                                bRMT_TestDone = true;
                            }
                            else if (m_bHResSettledWinding1 && m_bHResSettledWinding2)
                            {
                                bRMT_TestDone = true;
                            }
                        }
                        
                        if (bRMT_TestDone)
                        {
                            vRaise_debug_event("     H m_uiHStableStartTime: " + m_uiHStableStartTime);
                            if (m_uiHStableStartTime == 0)
                            {
                                m_uiHStableStartTime = (uint)DateTime.Now.Ticks;
                            }
                            else
                            {
                                DateTime dtTemp = DateTime.Now;
                                uiStableTime = (uint)(((uint)dtTemp.Ticks - m_uiHStableStartTime) / 10000);
                            }
                            vRaise_debug_event("     H uiStableTime: " + uiStableTime);
                        }

                        if ((uiStableTime >= Program.s_clsCfg.m_uiResTimLimMSec) || m_bHSettled)
                        {
                            if (m_b2WindingsAtOnce)
                            {
                                if (eDataType == eMTODataType.MRD_RH_SETTLE)
                                {
                                    m_bHSettledWinding1 = true;
                                    vRaise_debug_event("     Resistance settled for H winding 1: " + clsRAR.dAvg.ToString("N2"));
                                }
                                else
                                {
                                    m_bHSettledWinding2 = true;
                                    vRaise_debug_event("     Resistance settled for H winding 2: " + clsRAR.dAvg.ToString("N2"));
                                }
                                if (m_bHSettledWinding1 && m_bHSettledWinding2)
                                {
                                    m_bHSettled = true;
                                }
                            }
                            else
                            {
                                m_bHSettled = true;
                            }

                            vRaise_data_event(eMTDataTypeSettled, strOutOfRangeDigits, dTempOutOfRange);
                            if (m_bHSettled)
                            {
                                vRaise_debug_event("     H Resistance settled: " + clsRAR.dAvg.ToString("N2"));
                            }
                        }
                    }

#region H_Oscillation
                    // Oscillation correction, only on non-250 MTOs.
                    // If the resistance is 75% into its settle range, then disable and
                    // reenable power supply.
                    if (Program.s_eMTOModel != eMTOModel.MODEL_MTO_250)
                    {
                        if (Program.s_clsCfg.m_bOscillationCorrection)
                        {
                            if (m_bHSettled)
                            {
                                if (++m_uHNumPntsSettled > clsRAR.uMaxPtsToAvg * 2)
                                {
                                    vRaise_debug_event("     OSC_DBG: m_uHNumPntsSettled = " + m_uHNumPntsSettled.ToString() + " > " +  (clsRAR.uMaxPtsToAvg * 3).ToString());
                                    m_uHNumPntsSettled = 0;
                                    m_uHResAvgPntsForVoltLower = 0;
                                    m_bHResAvgFullFirstTime = false;
                                }
                            }

                            if (!m_bHSettled)
                            {
                                // Here the correction is disarmed when the difference exceeds ten
                                // times the tolerance, for example more than 0.02 for a 0.002
                                // tolerance.
                                if (dOutOfRange > 10 * dLastDigit)
                                {
                                    m_uHResAvgPntsForVoltLower = 0;
                                    m_bHResAvgFullFirstTime = false;
                                }

                                m_uHNumPntsSettled = 0;
                                if (clsRAR.uNumValues == clsRAR.uMaxPtsToAvg)
                                {
                                    vRaise_debug_event("     OSC_DBG: clsRAR.uNumValues = " + clsRAR.uNumValues.ToString() + " == " + clsRAR.uMaxPtsToAvg.ToString());
                                    if (!m_bHResAvgFullFirstTime)
                                    {
                                        vRaise_debug_event("     OSC_DBG: m_bHResAvgFullFirstTime = " + m_bHResAvgFullFirstTime.ToString());
                                        m_uNumAddPntsForSettleCheck = (ushort)(clsRAR.uMaxPtsToAvg * 4);
                                        m_uHResAvgPntsForVoltLower = 0;
                                        m_bHResAvgFullFirstTime = true;
                                    }
                                    else
                                    {
                                        if (++m_uHResAvgPntsForVoltLower >= m_uNumAddPntsForSettleCheck)
                                        {
                                            vRaise_debug_event("     OSC_DBG: m_uHResAvgPntsForVoltLower = " + m_uHResAvgPntsForVoltLower.ToString());
                                            m_fPowerSupply = 23;
                                            m_bSetPowerSupplyVolt = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
#endregion H_Oscillation
                }
                // The return value is the H flag after all updates; a first pass that only stored
                // the reference changes nothing else.
                bIsSettled = m_bHSettled;
            }
            else if ((eDataType == eMTODataType.MRD_RX_SETTLE) ||
                (eDataType == eMTODataType.MRD_RX_SETTLE_WINDING_2))
            {
                // X mirrors the H handling with its own reference strings, units, flags and timer.
                if (eDataType == eMTODataType.MRD_RX_SETTLE)
                {
                    // Save the starting value for comparison
                    if (m_strLastDigitStartValueX == "")
                    {
                        if (!Program.s_bUseFW)
                        {
                            m_strLastDigitStartValueX = clsMMath.strFmt_resistance(clsRAR.dAvg, ref m_emuRX);
                        }
                        else
                        {
                            m_strLastDigitStartValueX = clsMMath.strFmt_resistance(clsRAR.dValue(), ref m_emuRX);
                        }
                        bDoSettleCheck = false;
                    }
                    strStartValue = m_strLastDigitStartValueX;
                }
                if (eDataType == eMTODataType.MRD_RX_SETTLE_WINDING_2)
                {
                    // Save the starting value for comparison
                    if (m_strLastDigitStartValueX1 == "")
                    {
                        if (!Program.s_bUseFW)
                        {
                            m_strLastDigitStartValueX1 = clsMMath.strFmt_resistance(clsRAR.dAvg, ref m_emuRX1);
                        }
                        else
                        {
                            m_strLastDigitStartValueX1 = clsMMath.strFmt_resistance(clsRAR.dValue(), ref m_emuRX1);
                        }
                        bDoSettleCheck = false;
                    }
                    strStartValue = m_strLastDigitStartValueX1;
                }

                if (bDoSettleCheck)
                {
                    // Check for resistance getting too unstable
                    if (m_bForceNotSettledX)
                    {
                        m_bForceNotSettledX = false;
                        vRaise_data_event(eMTDataTypeNotSettled, clsRAR.dAvg.ToString("N2"), clsRAR.dAvg);
                        m_bXSettled = false;
                        m_bXSettledWinding1 = false;
                        m_bXSettledWinding2 = false;
                        m_bXResSettledWinding1 = false;
                        m_bXResSettledWinding2 = false;
                    }

                    if (m_b2WindingsAtOnce)
                    {
                        if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                        {
                            bIsSettled = m_bHSettledWinding1 || m_bXSettledWinding1;
                        }
                        else
                        {
                            bIsSettled = m_bXSettledWinding1 || m_bXSettledWinding2;
                        }
                    }
                    else
                    {
                        bIsSettled = m_bXSettled;
                    }

                    ushort uSignificantDigits = 0;
                    string strSignificantDigits;

                    int iSigCount;
                    if ((iSigCount = strStartValue.IndexOf(".")) >= 0)
                    {
                        uSignificantDigits = (ushort)(strStartValue.Length - iSigCount - 1);
                        strSignificantDigits = Program.s_clsCfg.m_uStabLevelLastDig.ToString();
                        strSignificantDigits = strSignificantDigits.PadLeft(uSignificantDigits, '0');
                        strSignificantDigits = strSignificantDigits.Insert(0, ".");
                        dLastDigit = clsMConvert.fConvert_to_single(strSignificantDigits);
                    }
                    else
                    {
                        dLastDigit = Program.s_clsCfg.m_uStabLevelLastDig;
                        uSignificantDigits = 0;
                    }


                    // Difference and display counts are computed as for H.
                    dOutOfRange = dCurrentValue - dStartValue;
                    double dTempOutOfRange = dOutOfRange * Math.Pow(10, uSignificantDigits);
                    string strOutOfRangeDigits = dTempOutOfRange.ToString("N0");

                    vRaise_data_event(eMTDataTypeSettling, strOutOfRangeDigits, dTempOutOfRange);
                    vRaise_debug_event("dOutOfRange = " + dOutOfRange.ToString("N4") + ", strOutOfRangeDigits = " + strOutOfRangeDigits);
                    dOutOfRange = Math.Abs(dOutOfRange);

                    vRaise_debug_event("    X current value: " + strCurrentValue + ", X Start Value: " + strStartValue);

                    dLastDigit = Math.Round(dLastDigit, uSignificantDigits);
                    dOutOfRange = Math.Round(dOutOfRange, uSignificantDigits);
                    vRaise_debug_event("dRange = " + dLastDigit.ToString("N4") + ", dOutOfRange = " + dOutOfRange.ToString("N4"));


                    // Out of tolerance resets the X reference and flags; inside it, the timer rule
                    // matches H.
                    if (dOutOfRange > dLastDigit)
                    {
                        if (eDataType == eMTODataType.MRD_RX_SETTLE)
                        {
                            m_strLastDigitStartValueX = clsMMath.strFmt_resistance(dValue, ref m_emuRX);
                            m_bXResSettledWinding1 = false;
                        }
                        else if (eDataType == eMTODataType.MRD_RX_SETTLE_WINDING_2)
                        {
                            m_strLastDigitStartValueX1 = clsMMath.strFmt_resistance(dValue, ref m_emuRX1);
                            m_bXResSettledWinding2 = false;
                        }

                        if (m_bXSettled)
                        {
                            vRaise_data_event(eMTDataTypeNotSettled, strOutOfRangeDigits, dTempOutOfRange);
                            vRaise_debug_event("    X Resistance became unstable: " + clsRAR.dAvg.ToString("N2") + "Out of range digits: " + strOutOfRangeDigits);
                        }

                        if (m_b2WindingsAtOnce)
                        {
                            if (eDataType == eMTODataType.MRD_RX_SETTLE)
                            {
                                m_bXSettledWinding1 = false;
                            }
                            else
                            {
                                m_bXSettledWinding2 = false;
                            }
                        }

                        m_bXSettled = false;
                        m_uiXStableStartTime = 0;

                        // For AA2
                        if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && m_b2XWindings)
                        {
                            m_uiHStableStartTime = 0;
                        }
                    }
                    else
                    {
                        if (eDataType == eMTODataType.MRD_RX_SETTLE)
                        {
                            m_bXResSettledWinding1 = true;
                        }
                        else if (eDataType == eMTODataType.MRD_RX_SETTLE_WINDING_2)
                        {
                            m_bXResSettledWinding2 = true;
                        }

                        bool bRMT_TestDone = false;
                        if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                        {
                            if (m_b2WindingsAtOnce)
                            {
                                if (m_bHResSettledWinding1 && m_bXResSettledWinding1)
                                {
                                    bRMT_TestDone = true;
                                }
                            }
                            else
                            {
                               bRMT_TestDone = true;
                            }
                        }
                        else
                        {
                            if (!m_b2XWindings)
                            {
                                bRMT_TestDone = true;
                            }
                            else if (m_bXResSettledWinding1 && m_bXResSettledWinding2)
                            {
                                bRMT_TestDone = true;
                            }
                        }

                        if (bRMT_TestDone)
                        {
                            vRaise_debug_event("     X m_uiXStableStartTime: " + m_uiXStableStartTime);
                            if (m_uiXStableStartTime == 0)
                            {
                                m_uiXStableStartTime = (uint)DateTime.Now.Ticks;
                            }
                            else
                            {
                                uiStableTime = (uint)(((uint)DateTime.Now.Ticks - m_uiXStableStartTime) / 10000);
                            }
                            vRaise_debug_event("     X uiStableTime: " + uiStableTime);
                        }


                        if ((uiStableTime >= Program.s_clsCfg.m_uiResTimLimMSec) || m_bXSettled)
                        {
                            if (m_b2WindingsAtOnce)
                            {
                                if (eDataType == eMTODataType.MRD_RX_SETTLE)
                                {
                                    m_bXSettledWinding1 = true;
                                    vRaise_debug_event("     Resistance settled for X winding 1: " + clsRAR.dAvg.ToString("N2"));
                                }
                                else
                                {
                                    m_bXSettledWinding2 = true;
                                    vRaise_debug_event("     Resistance settled for X winding 2: " + clsRAR.dAvg.ToString("N2"));
                                }
                                if (m_bXSettledWinding1 && m_bXSettledWinding2)
                                {
                                    m_bXSettled = true;
                                }
                            }
                            else
                            {
                                m_bXSettled = true;
                            }

                            vRaise_data_event(eMTDataTypeSettled, strOutOfRangeDigits, dTempOutOfRange);
                            if (m_bXSettled)
                            {
                                vRaise_debug_event("     X Resistance settled: " + clsRAR.dAvg.ToString("N2"));
                            }
                        }
                    }


#region X_Oscillation
                    // Oscillation correction, only on non-250 MTOs.
                    // If the resistance is 75% into its settle range, then disable and
                    // reenable power supply.
                    if (Program.s_eMTOModel != eMTOModel.MODEL_MTO_250)
                    {
                        if (Program.s_clsCfg.m_bOscillationCorrection)
                        {
                            if (m_bXSettled)
                            {
                                if (++m_uXNumPntsSettled > clsRAR.uMaxPtsToAvg * 2)
                                {
                                    vRaise_debug_event("     OSC_DBG: m_uXNumPntsSettled = " + m_uXNumPntsSettled.ToString() + " > " +  (clsRAR.uMaxPtsToAvg * 3).ToString());
                                    m_uXNumPntsSettled = 0;
                                    m_uXResAvgPntsForVoltLower = 0;
                                    m_bXResAvgFullFirstTime = false;
                                }
                            }

                            if (!m_bXSettled)
                            {
                                // Disarm threshold of ten times the tolerance, as for H.
                                if (dOutOfRange > 10 * dLastDigit)
                                {
                                    m_uXResAvgPntsForVoltLower = 0;
                                    m_bXResAvgFullFirstTime = false;
                                }

                                m_uXNumPntsSettled = 0;
                                if (clsRAR.uNumValues == clsRAR.uMaxPtsToAvg)
                                {
                                    vRaise_debug_event("     OSC_DBG: clsRAR.uNumValues = " + clsRAR.uNumValues.ToString() + " == " + clsRAR.uMaxPtsToAvg.ToString());
                                    if (!m_bXResAvgFullFirstTime)
                                    {
                                        vRaise_debug_event("     OSC_DBG: m_bXResAvgFullFirstTime = " + m_bXResAvgFullFirstTime.ToString());
                                        m_uNumAddPntsForSettleCheck = (ushort)(clsRAR.uMaxPtsToAvg * 4);
                                        m_uXResAvgPntsForVoltLower = 0;
                                        m_bXResAvgFullFirstTime = true;
                                    }
                                    else
                                    {
                                        if (++m_uXResAvgPntsForVoltLower >= m_uNumAddPntsForSettleCheck)
                                        {
                                            vRaise_debug_event("     OSC_DBG: m_uXResAvgPntsForVoltLower = " + m_uXResAvgPntsForVoltLower.ToString());
                                            m_fPowerSupply = 23;
                                            m_bSetPowerSupplyVolt = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
#endregion X_Oscillation
                }
                bIsSettled = m_bXSettled;
            }

            return bIsSettled;
        }

        /// <summary>
        /// Demagnetizes the given winding.
        /// </summary>
        /// <param name="fIDac"></param>
        /// <param name="fVICOR"></param>
        /// <returns></returns>
        public eError iDeMagnetizeNew2(string strWinding, string strCurrent, string strCurrentCtrl,
            float fIDac, float fVICOR, string strXfrmrStd, bool bDemagHighSide)
        {
            // Keeps the first error worth reporting in iReportedErr while later cleanup steps
            // continue where the hardware is still reachable; a cancel overrides it with
            // RC_CANCEL_TEST.
            eError iErr = eError.ERR_NONE;
            eError iReportedErr = eError.ERR_NONE;

            // Nothing else runs unless the MTO accepts the start.
            if ((iErr = Program.s_clsIO.iStart_stop_test(true)) != eError.ERR_NONE)
            {
                iReportedErr = iErr;
                vRaise_debug_event("  Error telling MTO Demag is starting: " + iErr.ToString());
            }
            else
            {
                vRaise_data_event(eMTODataType.MRD_I, "", 0);

                // Marks demagnetization in progress; it is cleared after the Vicor step below.
                Program.clsFnc.m_bDeMagnetize = true;

                // The high side fills the H relay indexes, the other side the X ones; MTO_3XX and
                // other types use different relay lookups. Only the positive voltage relay index
                // is switched.
                if (bDemagHighSide)
                {
                    // Get the current and voltage relays and relay indexes
                    if (Program.s_eMTOType == eMTOType.MTO_3XX)
                    {
                        Program.clsTD.m_uIPosRelay = Program.clsXFD.uiGet_IRelays(strWinding, "", true);
                        Program.clsTD.m_uINegRelay = Program.clsXFD.uiGet_IRelays(strWinding, "", false);

                        Program.clsXFD.vGet_VRelay_index(strWinding, out Program.clsTD.m_uVPosRlyIndexH, out Program.clsTD.m_uVNegRlyIndexH);
                    }
                    else
                    {
                        Program.clsTD.m_uIPosRelay = Program.clsXFD.uiGet_210_IRelays(true, strWinding, "");
                        Program.clsTD.m_uINegRelay = Program.clsXFD.uiGet_210_IRelays(false, strWinding, "");

                        Program.clsXFD.vGet_210_VRelay_index(strWinding, out Program.clsTD.m_uVPosRlyIndexH, out Program.clsTD.m_uVNegRlyIndexH);
                    }

                    iErr = Program.clsRW.iSet_voltage_relays(Program.clsTD.m_uVPosRlyIndexH, false);
                }
                else
                {
                    // Get the current and voltage relays and relay indexes
                    if (Program.s_eMTOType == eMTOType.MTO_3XX)
                    {
                        Program.clsTD.m_uIPosRelay = Program.clsXFD.uiGet_IRelays("", strWinding, true);
                        Program.clsTD.m_uINegRelay = Program.clsXFD.uiGet_IRelays("", strWinding, false);

                        Program.clsXFD.vGet_VRelay_index(strWinding, out Program.clsTD.m_uVPosRlyIndexX, out Program.clsTD.m_uVNegRlyIndexX);
                    }
                    else
                    {
                        Program.clsTD.m_uIPosRelay = Program.clsXFD.uiGet_210_IRelays(true, "", strWinding);
                        Program.clsTD.m_uINegRelay = Program.clsXFD.uiGet_210_IRelays(false, "", strWinding);

                        Program.clsXFD.vGet_210_VRelay_index(strWinding, out Program.clsTD.m_uVPosRlyIndexX, out Program.clsTD.m_uVNegRlyIndexX);
                    }

                    iErr = Program.clsRW.iSet_voltage_relays(Program.clsTD.m_uVPosRlyIndexX, false);
                }
                
                vRaise_debug_event("iDeMagnetizeNew2(): strWinding = " + strWinding);

                if (iErr == eError.ERR_NONE)
                {
                    uint uiCurrentRelay;
                    ushort uICtrl;

                    // Maps the current control letters to levels: L 1, ML 2, MH 4, H 8; anything
                    // else is treated as L.
                    switch (strCurrentCtrl)
                    {
                        case "L":
                        {
                            // Low current
                            uICtrl = 1;
                            break;
                        }

                        case "H":
                        {
                            // High current
                            uICtrl = 8;
                            break;
                        }
                        case "MH":
                        {
                            // Medium High current
                            uICtrl = 4;
                            break;
                        }
                        case "ML":
                        {
                            // Medium Low current
                            uICtrl = 2;
                            break;
                        }
                        default:
                        {
                            // Low current
                            uICtrl = 1;
                            break;
                        }
                    }

                    // Used for demag current logging
                    Program.clsRW.m_dDeMagILevel = DorroNix.clsMConvert.dConvert_to_double(strCurrent);
                    Program.clsRW.m_fDeMagStartIRef = fIDac;
                    // The sign of the requested current picks the negative or positive current
                    // relay and sets the negative-current flag that vShow_current uses to flip
                    // displayed values.
                    if (Program.clsRW.m_dDeMagILevel < 0)
                    {
                        uiCurrentRelay = Program.clsTD.m_uINegRelay;
                        Program.clsRW.m_bUseNegCurrent = true;
                    }
                    else
                    {
                        uiCurrentRelay = Program.clsTD.m_uIPosRelay;
                        Program.clsRW.m_bUseNegCurrent = false;
                    }

                    vRaise_debug_event("  I: " + Program.clsRW.m_dDeMagILevel.ToString("N7"));
                    // Shows the target current labels before charging.
                    vRaise_target_I_event(uICtrl, Program.clsRW.m_bUseNegCurrent, Program.clsRW.m_dDeMagILevel);

                    Program.clsRW.iTurn_on_test_lamp(true);

                    // Firmware-driven units run the whole cycle on the MTO; otherwise the PC
                    // charges and discharges through iDoDemag.
                    if (Program.s_bUseFW)
                    {
                        iErr = iDoDemag_FW(strCurrent, uICtrl, uiCurrentRelay);
                    }
                    else
                    {
                        iErr = iDoDemag(uiCurrentRelay, uICtrl, fIDac, fVICOR);
                    }

                    if (iErr != eError.ERR_NONE)
                    {
                        iReportedErr = iErr;
                    }

                    // After a communication error, all remaining cleanup is skipped.
                    if (!Program.s_clsErr.bEthernet_err(iErr))
                    {
                        iErr = Program.clsFnc.iReset_registers();
                        if ((iErr != eError.ERR_NONE) && (iReportedErr == eError.ERR_NONE))
                        {
                            iReportedErr = iErr;
                        }

                        if (!Program.s_clsErr.bEthernet_err(iErr))
                        {

                            // Waits the configured discharge delay, divided by 1000 before it is
                            // passed, only on real PC-driven hardware without ESD status. Example:
                            // 5000 becomes 5.
                            if ((clsLibMain.s_clsSim.m_iSimulate == 0) && (!Program.s_clsIO.StsRegESD) && (!Program.s_bUseFW))
                            {
                                iErr = Program.clsFnc.iMTO_delay(Program.s_clsCfg.m_uiDischargeDelay / 1000);
                                if (iReportedErr == eError.ERR_NONE)
                                {
                                    iReportedErr = iErr;
                                }
                            }

                            // Stop the demagnetization
                            vRaise_debug_event("  iDeMagnetizeNew2: Tell the MTO that Demag has stopped.");
                            // Tells the MTO that demagnetization ended; a failure is logged and
                            // reported if nothing earlier was.
                            if ((iErr = Program.s_clsIO.iStart_stop_test(false)) != eError.ERR_NONE)
                            {
                                vRaise_debug_event("  Error telling MTO Demag has stopped: " + iErr.ToString());
                                if (iReportedErr == eError.ERR_NONE)
                                {
                                    iReportedErr = iErr;
                                }
                            }

                            Program.clsRW.vEnable_DischargeSense_checks(false);

                            vRaise_data_event(eMTODataType.MRD_I, "", 0);

                            if (!Program.s_clsErr.bEthernet_err(iErr))
                            {
                                iErr = Program.clsRW.iTurn_on_test_lamp(false);

                                if ((iErr != eError.ERR_NONE) && (iReportedErr == eError.ERR_NONE))
                                {
                                    iReportedErr = iErr;
                                }

                                // A cancel is reported as RC_CANCEL_TEST and the flag is cleared,
                                // so later operations are not cancelled by it; MTO_250 also
                                // switches off its demag lamp.
                                if (Program.m_bCancelTest)
                                {
                                    if(Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                                    {
                                        Program.s_clsIO.eSend_250_demaglamp(false);
                                    }
                                    iReportedErr = (eError)MTOErr.RC_CANCEL_TEST;
                                    Program.m_bCancelTest = false;
                                }

                                if (!Program.s_clsErr.bEthernet_err(iErr))
                                {
                                    // Turn off the vicor.

                                    /* It seems like the MTO won't let the voltage be turned off the
                                     * vicor if it's already low. Made check for Vicor state, and only
                                     * turned it off if it is on.
                                     */
                                    if (Program.clsRW.bIs_vicor_on())
                                    {
                                        iErr = Program.clsRW.iTurn_vicor_off();
                                        if ((iErr != eError.ERR_NONE) && (iReportedErr == eError.ERR_NONE))
                                        {

                                            iReportedErr = iErr;
                                        }

                                    }

                                    Program.clsFnc.m_bDeMagnetize = false;
    
                                }
                            }
                        }
                    }
                }
                else
                {
                    iReportedErr = iErr;
                }

                // If a measurement was canceled during the charge, make sure the transformer
                // is discharged before exiting.
                if ((iReportedErr != eError.ERR_NONE) && !Program.s_clsErr.bEthernet_err(iReportedErr) && (Program.m_bXfrmrCharged))
                {
                    // Runs only for a non-communication error while the transformer is still
                    // marked charged.
                    iErr = Program.clsFnc.iDischarge();
                    if ((iErr != eError.ERR_NONE) && (iReportedErr == eError.ERR_NONE))
                    {
                        iReportedErr = iErr;
                    }
                }
            }

            return iReportedErr;
        }

        private eError iDoDemag(uint uiIRelay, ushort uICtrl,
            float fIDac, float fVICOR)
        {
            // PC-driven demagnetization: resets registers, charges through clsFnc.iTest_setup
            // without noise resistors or Vicor adjustment, and unless cancelled turns off the lamp
            // and discharges. The charging and sense-timeout flags are cleared on every path. An
            // error with ESD status becomes ERR_HW_RCVD_ABORT_ESD, or on MWA the interlock status.
            Program.clsFnc.m_bDischargeSenseTimeOut = true;
            eError iErr;

            if ((iErr = Program.clsFnc.iReset_registers()) == eError.ERR_NONE)
            {
                // Marked charged before charging starts, so a failure part way is still discharged
                // by the caller.
                Program.m_bXfrmrCharged = true;
                vRaise_status_event(eStatusMsgs.SM_CHARGING);
                vRaise_debug_event("    Charge winding to: " + fIDac.ToString("N2"));

                Program.clsRW.vEnable_DischargeSense_checks(true);

                Program.clsFnc.m_bDeMagCharging = true;
                if ((iErr = Program.clsFnc.iTest_setup(uICtrl, fVICOR, fIDac, uiIRelay,
                    false, false, true, false)) == eError.ERR_NONE)
                {
                    Program.clsFnc.m_bDeMagCharging = false;
                    if (!Program.m_bCancelTest)
                    {
                        vRaise_debug_event("  Turn off Test Lamp");
                        Program.clsRW.iTurn_on_test_lamp(false);

                        vRaise_status_event(eStatusMsgs.SM_DISCHARGE);
                        vRaise_debug_event("  Discharge winding");
                        // Discharge sense checks stop and the current display clears only after a
                        // successful discharge.
                        if ((iErr = Program.clsFnc.iDischarge()) == eError.ERR_NONE)
                        {
                            Program.clsRW.vEnable_DischargeSense_checks(false);
                            vRaise_data_event(eMTODataType.MRD_I, "", 0);
                        }
                    }
                }

            }

            Program.clsFnc.m_bDeMagCharging = false;
            Program.clsFnc.m_bDischargeSenseTimeOut = false;
            Application.DoEvents();

            if ((iErr != eError.ERR_NONE) && Program.s_clsIO.StsRegESD)
            {
                iErr = eError.ERR_HW_RCVD_ABORT_ESD;
                if (Program.s_eMTOModel == eMTOModel.MODEL_MWA)
                {
                    iErr = Program.clsRW.eGet_MWA_Interlock_status();
                }
            }

            return iErr;
        }

        public eError iDoDemag_FW(string strCurrent, ushort uICtrl,
            uint uiRelay)
        {
            // Firmware-driven demagnetization: sets up the cycle, starts it with opcode 20, polls
            // responses every 250 ms until done, an error or a cancel, then sends opcode 0.
            // Discharge sense checks are then switched off and RunScriptFromPC is sent; its error
            // is returned only when nothing failed earlier.
            eError iErr = eError.ERR_NONE;
            bool bDemagDone = false;

            // The current text is converted to a number for setup, and the hardware control level
            // is then set to match uICtrl.
            if ((iErr = Program.s_clsIO.iDemag_setup(DorroNix.clsMConvert.dConvert_to_double(strCurrent),
                uICtrl, uiRelay)) == eError.ERR_NONE)
            {
                Program.clsRW.vEnable_DischargeSense_checks(true);
                Program.s_clsIO.m_uIControl = uICtrl;
                Program.clsRW.vDisable_BB4M(m_bDisableBB4M);
                if (Program.s_clsIO.iSend_cmd("Opcode", 20u) == eError.ERR_NONE)
                {
                    Program.m_bXfrmrCharged = true;
                    vRaise_status_event(eStatusMsgs.SM_CHARGING);

                    while ((!Program.m_bCancelTest) && (iErr == eError.ERR_NONE) && (!bDemagDone))
                    {
                        if (Program.s_clsIO.iPoll_for_all_responses(100) == eError.ERR_NONE)
                        {
                            String[] Items;
                            // Responses are lower-cased and split on '<br>' with empty pieces
                            // dropped, and each piece is matched in order.
                            Items = Program.s_clsIO.Response.ToLower().Split(new String[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);

                            vRaise_debug_event("iDoDemag_FW: resp: " + Program.s_clsIO.Response);

                            foreach (string item in Items)
                            {
                                int i;
                                int j;

                                vRaise_debug_event("---- " + item);

                                // ESD ends parsing of this response with ERR_HW_RCVD_ABORT_ESD, or
                                // with the MWA interlock status.
                                if (item.IndexOf("esd") >= 0)
                                {
                                    iErr = eError.ERR_HW_RCVD_ABORT_ESD;
                                    if (Program.s_eMTOModel == eMTOModel.MODEL_MWA)
                                    {
                                        iErr = Program.clsRW.eGet_MWA_Interlock_status();
                                    }
                                    break;
                                }
                                else if (item.IndexOf("discharge winding") >= 0)
                                {
                                    // Discharging is logged once on entering that state; the
                                    // status event repeats for each such item.
                                    if (m_eTestState != eStatusMsgs.SM_DISCHARGE)
                                    {
                                        vRaise_debug_event("FW: Discharging.");
                                    }
                                    vRaise_status_event(eStatusMsgs.SM_DISCHARGE);
                                    m_eTestState = eStatusMsgs.SM_DISCHARGE;
                                }
                                else if (item.IndexOf("demag ok") >= 0)
                                {
                                    vRaise_status_event(eStatusMsgs.SM_CLEAR);
                                    bDemagDone = true;
                                    break;
                                }
                                else if ((i = item.IndexOf("demag failed")) >= 0)
                                {
                                    if ((i = item.IndexOf("error=", i)) > 0)
                                    {
                                        if ((j = item.Length) > i + 6)
                                        {
                                            string strTemp;
                                            strTemp = item.Substring(i + 6, j - i - 6);
                                            iErr = (eError) DorroNix.clsMConvert.iConvert_to_int(strTemp);
                                        }
                                    }

                                    if (iErr != eError.ERR_NONE)
                                    {
                                        Program.m_bCancelTest = true;
                                    }
                                    break;
                                }
                                else if ((i = item.IndexOf("testi")) >= 0)
                                {
                                    if ((i = item.IndexOf("=", i)) >= 0)
                                    {
                                        double dValue;
                                        i++;
                                        if ((j = item.IndexOf("*", i)) >= 0)
                                        {
                                            string strValue;
                                            strValue = item.Substring(i, j - i);
                                            dValue = DorroNix.clsMConvert.dConvert_to_double_US(strValue);
                                            vRaise_data_event(eMTODataType.MRD_I, strValue, dValue);
                                        }
                                        else
                                        {
                                            string strValue;
                                            strValue = item.Substring(i);
                                            dValue = DorroNix.clsMConvert.dConvert_to_double_US(strValue);
                                            vRaise_data_event(eMTODataType.MRD_I, strValue, dValue);

                                        }
                                    }
                                }
                                else if ((i = item.IndexOf("rror")) >= 0)
                                {
                                    Program.m_bCancelTest = true;
                                    break;
                                }
                            }
                        }

                        // A 250 unit with an open interlock ends the loop with
                        // ERR_HW_ABORT_INTERLOCK.
                        if (Program.bIs_MTO250())
                        {
                            vRaise_debug_event("iDoDemag_FW: Measurement poll for 250 status");
                            Program.clsRW.vRequest_250_status();
                            vRaise_debug_event("iDoDemag_FW: 250 status: " + Program.s_clsIO.Response);
                            if (Program.s_clsIO.m_b250InterLock == false)
                            {
                                iErr = eError.ERR_HW_ABORT_INTERLOCK;
                            }
                        }

                        System.Threading.Thread.Sleep(250);
                        Application.DoEvents();
                    }
                    // Opcode 0 is sent after the loop whatever ended it, and the transformer is
                    // then treated as discharged.
                    Program.s_clsIO.iSend_cmd("Opcode", 0u);
                    Program.m_bXfrmrCharged = false;
                }
            }

            Program.clsRW.vEnable_DischargeSense_checks(false);

            eError iScriptErr = Program.s_clsIO.iSend_cmd("RunScriptFromPC", 0u);
            if (iErr == eError.ERR_NONE)
            {
                iErr = iScriptErr;
            }

            return iErr;
        }

        public void vRaise_target_I_event(ushort uICtrl, bool bUseNegI,
            double dMaxI)
        {
            // Updates the target current label, the target value scaled into the unit for the
            // level, and the current column label with mA or A.
            string strValue;
            string strRPT_I_Units;

            // mA or A
            clsMMath.eMeasurementUnits eMU = clsMMath.eGet_I_units(uICtrl);

            if (eMU == clsMMath.eMeasurementUnits.MILLI_AMPS)
            {
                strRPT_I_Units = Program.s_clsLang.strGet_text(eLanguageID.MILLI_AMPS);
            }
            else
            {
                strRPT_I_Units = Program.s_clsLang.strGet_text(eLanguageID.A_AMP);
            }

            strValue = strFmt_target_I_lbl(uICtrl, bUseNegI);
            vRaise_data_event(eMTODataType.MRD_DEMAG_TARGET_I_LABEL, strValue, 0);

            dMaxI = clsMMath.dScale_Amp_to_mAmp(uICtrl, dMaxI);
            vRaise_data_event(eMTODataType.MRD_DEMAG_TARGET_I, dMaxI.ToString("N3"), 0);

            strValue = Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "\n" +
                strRPT_I_Units;
            vRaise_data_event(eMTODataType.MRD_I_LABEL, strValue, 0);
        }

        public string strFmt_target_I_lbl(ushort uICtrl, bool bUseNegI)
        {
            // Builds the label shown for the target current from the translated 'target' and
            // 'current' texts and the unit for the level.
            string str;
            string strUnits;
            string strLbl;

            if (Program.s_eMTOType == eMTOType.MTO_250)
            {
                switch (uICtrl)
                {
                    case 1:
                    {
                        str = "100 mA";
                        break;
                    }

                    case 2:
                    {
                        str = "1 A";
                        break;
                    }

                    case 4:
                    {
                        str = "10 A";
                        break;
                    }

                    case 8:
                    {
                        str = "50 A";
                        break;
                    }

                    default:
                    {
                        str = "100 mA";
                        break;
                    }
                }
            }
            else
            {
                switch (uICtrl)
                {
                    case 1:
                    {
                        str = "10 mA";
                        break;
                    }

                    case 2:
                    {
                        str = "100 mA";
                        break;
                    }

                    case 4:
                    {
                        str = "1 A";
                        break;
                    }

                    case 8:
                    {
                        str = "10 A";
                        break;
                    }

                    default:
                    {
                        str = "1 mA";
                        break;
                    }
                }
            }

            if (bUseNegI)
            {
                str = str.Insert(0, "-");
            }

            // The unit follows the control level: mA or A.
            clsMMath.eMeasurementUnits eMU = clsMMath.eGet_I_units(uICtrl);
            if (eMU == clsMMath.eMeasurementUnits.MILLI_AMPS)
            {
                strUnits = Program.s_clsLang.strGet_text(eLanguageID.MILLI_AMPS);
            }
            else 
            {
                strUnits = Program.s_clsLang.strGet_text(eLanguageID.A_AMP);
            }

            strLbl = Program.s_clsLang.strGet_text(eLanguageID.TARGET) + "\n" +
                Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + " (" + strUnits + ")";

            return strLbl;
        }


        public eError iWait_for_demag_continue()
        {
            // When pausing is enabled, clears the continue flag and pumps UI events until another
            // part sets it, the test is cancelled, or iGet_ESD returns ERR_HW_RCVD_ABORT. Returns
            // the last ESD result, or ERR_NONE when pausing is off.
            eError iErr = eError.ERR_NONE;

            if (Program.m_bUseDemagContinue)
            {
                vRaise_debug_event("  Pause");
                Program.m_bDemagContinue = false;
                while ((!Program.m_bCancelTest) && (!Program.m_bDemagContinue))
                {
                    Application.DoEvents();
                    if ((iErr = Program.clsRW.iGet_ESD()) == eError.ERR_HW_RCVD_ABORT)
                    {
                        break;
                    }
                }
            }
            return iErr;
        }

        /// <summary>
        /// Holds the demagnetization cycle number; the field in this class starts it at -1.
        /// </summary>
        public struct structDeMagState
        {
            public short iCycleNum;

            public structDeMagState(short iCycNum)
            {
                iCycleNum = iCycNum;
            }
        }

        public bool bIs_RemStsSw_pressed()
        {
            // Only 10 A units are checked. A successful status read with bit 0x10 clear counts as
            // pressed; a read error counts as not pressed.
            ushort uStatus;
            bool bIsPressed = false;

            if (Program.bIs_10A())
            {
                if (Program.clsRW.iGet_status(out uStatus) == eError.ERR_NONE)
                {
                    if ((uStatus & 0x10) == 0)
                    {
                        bIsPressed = true;
                    }
                }
            }

            return bIsPressed;
        }

        /// <summary>
        /// Before starting the resistance test, setup the states.
        /// </summary>
        private void vSetup_states()
        {
            // Fills m_eStates: MS_CURRENT at index 0 and MS_NONE everywhere else, then appends
            // voltage states. Non-250: positive and negative X, X winding 2 if enabled, H, then H
            // winding 2 if enabled, each only when its relay index exists. MTO_250: combined H_X
            // states, or separate H and X states with two windings. Example: MTO_250 single
            // winding gives CURRENT, POS_VOLT_H_X, NEG_VOLT_H_X, NONE.
            m_eStates[0] = eMeterState.MS_CURRENT;
            m_iStateIndex = 0;
            int i = 1;
            for (; i < m_eStates.Length; i++)
            {
                m_eStates[i] = eMeterState.MS_NONE;
            }

            i = 1;
            if (Program.s_eMTOType != eMTOType.MTO_250)
            {
                if (Program.clsTD.m_uVPosRlyIndexX != ushort.MaxValue)
                {
                    m_eStates[i++] = eMeterState.MS_POS_VOLT_X;
                }

                if (Program.clsTD.m_uVNegRlyIndexX != ushort.MaxValue)
                {
                    m_eStates[i++] = eMeterState.MS_NEG_VOLT_X;
                }

                if (m_b2WindingsAtOnce)
                {
                    if (m_b2XWindings)
                    {
                        if (Program.clsTD.m_uVPosRlyIndexXWinding2 != ushort.MaxValue)
                        {
                            m_eStates[i++] = eMeterState.MS_POS_VOLT_X_WINDING_2;
                        }

                        if (Program.clsTD.m_uVNegRlyIndexXWinding2 != ushort.MaxValue)
                        {
                            m_eStates[i++] = eMeterState.MS_NEG_VOLT_X_WINDING_2;
                        }
                    }
                }

                if (Program.clsTD.m_uVPosRlyIndexH != ushort.MaxValue)
                {
                    m_eStates[i++] = eMeterState.MS_POS_VOLT_H;
                }

                if (Program.clsTD.m_uVNegRlyIndexH != ushort.MaxValue)
                {
                    m_eStates[i++] = eMeterState.MS_NEG_VOLT_H;
                }

                if (m_b2WindingsAtOnce)
                {
                    if (m_b2HWindings)
                    {
                        if (Program.clsTD.m_uVPosRlyIndexHWinding2 != ushort.MaxValue)
                        {
                            m_eStates[i++] = eMeterState.MS_POS_VOLT_H_WINDING_2;
                        }

                        if (Program.clsTD.m_uVNegRlyIndexHWinding2 != ushort.MaxValue)
                        {
                            m_eStates[i++] = eMeterState.MS_NEG_VOLT_H_WINDING_2;
                        }
                    }
                }
            }
            else
            {
                // The MTO_250 branch adds states without checking relay indexes; the state cases
                // and iDo_reading_volt_50 skip sides whose index is ushort.MaxValue.
                if (!m_b2WindingsAtOnce)
                {
                    m_eStates[i++] = eMeterState.MS_POS_VOLT_H_X;
                    m_eStates[i++] = eMeterState.MS_NEG_VOLT_H_X;
                }
                else
                {
                    m_eStates[i++] = eMeterState.MS_POS_VOLT_H;
                    m_eStates[i++] = eMeterState.MS_NEG_VOLT_H;
                    m_eStates[i++] = eMeterState.MS_POS_VOLT_X;
                    m_eStates[i++] = eMeterState.MS_NEG_VOLT_X;
                }
            }
        }

        /// <summary>
        /// Shows the current value
        /// </summary>
        /// <param name="dI"></param>
        public void vShow_current(double dI)
        {
            // Shows currents driven through the negative relay as negative values, with six
            // decimals.
            if (Program.clsRW.m_bUseNegCurrent)
            {
                dI = -dI;
            }
            vRaise_data_event(eMTODataType.MRD_I, dI.ToString("N6"), dI);
        }

        private void vSetup_simulator()
        {
            // Tells the simulator whether firmware mode is used. When simulating and the
            // transformer is not yet charged, it also passes the maximum current and relay words.
            // It then starts the simulator's resistance measurement whenever simulating.
            clsLibMain.s_clsSim.m_bUseFW = Program.s_bUseFW;

            if (clsLibMain.s_clsSim.m_iSimulate > 0)
            {
                if (!Program.m_bXfrmrCharged)
                {
                    clsLibMain.s_clsSim.m_fMaxCurrent = Program.clsFnc.fGet_max_current();

                    // MTO_250 also gets fixed simulator parameters and the rating of the enabled
                    // VOX modules.
                    if (Program.s_eMTOType == eMTOType.MTO_250)
                    {
                        clsLibMain.s_clsSim.m_bMTO50A = true;
                        clsLibMain.s_clsSim.m_fPct = 0.1f;
                        clsLibMain.s_clsSim.m_fVoxIRating = clsVOX.fGet_I_rating(clsVOX.ModulesEnabled);
                        clsLibMain.s_clsSim.m_fVoxMaxCurrentOutput = 1.25f;
                        clsLibMain.s_clsSim.m_fVoxMinAdj = 0.6f;
                        clsLibMain.s_clsSim.m_fHWCorrFactor = 1.66f;

                        if (Program.clsTD.m_uVPosRlyIndexX != ushort.MaxValue)
                        {
                            // Each relay word packs the m_uVRly30A entry in the upper 16 bits and
                            // the m_uVRly308 entry in the lower 16, only for indexes that exist.
                            clsLibMain.s_clsSim.m_uiVPosRlyX = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVPosRlyIndexX] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVPosRlyIndexX];
                        }

                        if (Program.clsTD.m_uVNegRlyIndexX != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVNegRlyX = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVNegRlyIndexX] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVNegRlyIndexX];
                        }

                        if (Program.clsTD.m_uVPosRlyIndexH != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVPosRlyH = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVPosRlyIndexH] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVPosRlyIndexH];
                        }

                        if (Program.clsTD.m_uVNegRlyIndexH != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVNegRlyH = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVNegRlyIndexH] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVNegRlyIndexH];
                        }

                        if (Program.clsTD.m_uVPosRlyIndexXWinding2 != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVPosRlyXWinding2 = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVPosRlyIndexXWinding2] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVPosRlyIndexXWinding2];
                        }

                        if (Program.clsTD.m_uVNegRlyIndexXWinding2 != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVNegRlyXWinding2 = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVNegRlyIndexXWinding2] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVNegRlyIndexXWinding2];
                        }

                        if (Program.clsTD.m_uVPosRlyIndexHWinding2 != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVPosRlyHWinding2 = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVPosRlyIndexHWinding2] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVPosRlyIndexHWinding2];
                        }

                        if (Program.clsTD.m_uVNegRlyIndexHWinding2 != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVNegRlyHWinding2 = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVNegRlyIndexHWinding2] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVNegRlyIndexHWinding2];
                        }

                    } else
                    {
                        clsLibMain.s_clsSim.m_bMTO50A = false;
                        if (Program.clsTD.m_uVPosRlyIndexX != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVPosRlyX = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVPosRlyIndexX] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVPosRlyIndexX];
                        }

                        if (Program.clsTD.m_uVNegRlyIndexX != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVNegRlyX = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVNegRlyIndexX] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVNegRlyIndexX];
                        }

                        if (Program.clsTD.m_uVPosRlyIndexH != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVPosRlyH = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVPosRlyIndexH] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVPosRlyIndexH];
                        }

                        if (Program.clsTD.m_uVNegRlyIndexH != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVNegRlyH = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVNegRlyIndexH] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVNegRlyIndexH];
                        }

                        if (Program.clsTD.m_uVPosRlyIndexXWinding2 != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVPosRlyXWinding2 = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVPosRlyIndexXWinding2] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVPosRlyIndexXWinding2];
                        }

                        if (Program.clsTD.m_uVNegRlyIndexXWinding2 != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVNegRlyXWinding2 = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVNegRlyIndexXWinding2] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVNegRlyIndexXWinding2];
                        }

                        if (Program.clsTD.m_uVPosRlyIndexHWinding2 != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVPosRlyHWinding2 = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVPosRlyIndexHWinding2] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVPosRlyIndexHWinding2];
                        }

                        if (Program.clsTD.m_uVNegRlyIndexHWinding2 != ushort.MaxValue)
                        {
                            clsLibMain.s_clsSim.m_uiVNegRlyHWinding2 = (uint)Program.clsXFD.m_uVRly30A[Program.clsTD.m_uVNegRlyIndexHWinding2] << 16 |
                                Program.clsXFD.m_uVRly308[Program.clsTD.m_uVNegRlyIndexHWinding2];
                        }
                    }
                }
                clsLibMain.s_clsSim.vStart_resistance_measurement();
            }
        }

        /// <summary>
        /// Checks if the given resistance value is too high
        /// </summary>
        /// <param name="dR">Resistance value</param>
        /// <returns>True if an error occurred, False if no error occurred</returns>
        private bool bResistance_too_high(double dR)
        {
            // True above the configured maximum resistance, or always when the simulator runs in
            // mode 4.
            bool bRetCode;

            // If R is too high, something else on the wire is probably shorting it out.
            if ((dR > Program.s_clsCfg.m_dMaxResistance) ||
                (clsLibMain.s_clsSim.m_iSimulate == 4))
            {
                bRetCode = true;
            }
            else
            {
                bRetCode = false;
            }
            return bRetCode;
        }

        public eError iMeasure_FW()
        {
            // Firmware-driven measurement. It resets settle state like iMeasure, sends TestSetup
            // and a current range opcode (or resumes with PauseTest 0), and polls responses every
            // 250 ms until discharge, error, cancel or a remote press. It then either discharges
            // with opcode 0 or pauses with PauseTest 1. The first error found is returned and also
            // sets the cancel flag.
            eError iErr = eError.ERR_NONE;
            eError iReportedErr = eError.ERR_NONE;
            string strCmd;
            // Whether the run ends in a discharge; decided after the loop.
            bool bDoMTOTerminate = true;

            m_bMeasureResistanceFW = true;
            m_bHSettled = false;
            m_bHSettledWinding1 = false;
            m_bHSettledWinding2 = false;
            m_bXSettled = false;
            m_bXSettledWinding1 = false;
            m_bXSettledWinding2 = false;
            m_bXResSettledWinding1 = false;
            m_bXResSettledWinding2 = false;
            m_bHResSettledWinding1 = false;
            m_bHResSettledWinding2 = false;
            m_strLastDigitStartValueH = "";
            m_strLastDigitStartValueH1 = "";
            m_strLastDigitStartValueX = "";
            m_strLastDigitStartValueX1 = "";
            m_emuRH = clsMMath.eMeasurementUnits.NONE;
            m_emuRH1 = clsMMath.eMeasurementUnits.NONE;
            m_emuRX = clsMMath.eMeasurementUnits.NONE;
            m_emuRX1 = clsMMath.eMeasurementUnits.NONE;

            if (!m_bSkipMeasSetup)
            {
                Program.clsTD.m_uVoltGainH = 0; // make sure it starts out as a high gain, since inital setup is with high current
                Program.clsTD.m_uVoltGainHPrev = 0; // assume high side and initialize to high gain
                Program.clsTD.m_uVoltGainX = 0; // make sure it starts out as a high gain, since inital setup is with high current
                Program.clsTD.m_uVoltGainXPrev = 0; // assume high side and initialize to high gain
            }
            if (clsLibMain.s_clsSim.m_iSimulate != 0)
            {
                clsLibMain.s_clsSim.m_uCurrentCtrlLevel = m_uIControl;
                vSetup_simulator();
            }
            m_uiHStableStartTime = 0;
            m_uiXStableStartTime = 0;
            m_bMeasureResistance = true;
            // The transformer counts as charged from the start; the discharge-done handling clears
            // it, which ends the polling loops.
            Program.m_bXfrmrCharged = true;

            if (!m_bCalibVerification)
            {
                // Resistance averages use the PC-side point count here, while TestSetup below
                // sends the regular resistance count to the firmware.
                Program.clsTD.vInit_averages(Program.s_clsCfg.m_uRawReadingPntsToAvg, Program.s_clsCfg.m_uResistancePntsToAvgPC);
                vRaise_debug_event("  V/I pnts to avg: " + Program.s_clsCfg.m_uRawReadingPntsToAvg.ToString() +
                        ", Resistance pnts to avg: " + Program.s_clsCfg.m_uResistancePntsToAvgPC.ToString());
            }
            else
            {
                Program.clsTD.vInit_averages(6, 6);
            }

            if (!m_bDischargeOnly)
            {
                if (!m_bSkipMeasSetup)
                {
                    // Calibrate current
                    float fMaxIRef = Program.clsFnc.fGet_max_current();
                    strCmd = fMaxIRef.ToString("N2", Program.s_nfiUS);
                    if (!Program.bIs_MTO250())
                    {
                        strCmd += ',';

                        // Append current relay
                        strCmd += Program.clsTD.m_uIPosRelay.ToString();

                        // Append Voltage Relays
                        uint uiRlyValue;
                        uiRlyValue = Program.clsRW.uiGet_voltage_relays(Program.clsTD.m_uVPosRlyIndexH);
                        strCmd += ',';
                        strCmd += uiRlyValue.ToString();

                        uiRlyValue = Program.clsRW.uiGet_voltage_relays(Program.clsTD.m_uVNegRlyIndexH);
                        strCmd += ',';
                        strCmd += uiRlyValue.ToString();

                        uiRlyValue = Program.clsRW.uiGet_voltage_relays(Program.clsTD.m_uVPosRlyIndexX);
                        strCmd += ',';
                        strCmd += uiRlyValue.ToString();

                        uiRlyValue = Program.clsRW.uiGet_voltage_relays(Program.clsTD.m_uVNegRlyIndexX);
                        strCmd += ',';
                        strCmd += uiRlyValue.ToString();

                        uiRlyValue = Program.clsRW.uiGet_voltage_relays(Program.clsTD.m_uVPosRlyIndexHWinding2);
                        strCmd += ',';
                        strCmd += uiRlyValue.ToString();

                        uiRlyValue = Program.clsRW.uiGet_voltage_relays(Program.clsTD.m_uVNegRlyIndexHWinding2);
                        strCmd += ',';
                        strCmd += uiRlyValue.ToString();

                        uiRlyValue = Program.clsRW.uiGet_voltage_relays(Program.clsTD.m_uVPosRlyIndexXWinding2);
                        strCmd += ',';
                        strCmd += uiRlyValue.ToString();

                        uiRlyValue = Program.clsRW.uiGet_voltage_relays(Program.clsTD.m_uVNegRlyIndexXWinding2);
                        strCmd += ',';
                        strCmd += uiRlyValue.ToString();
                    }

                    // Append # of raw points to average
                    strCmd += ',';
                    strCmd += Program.s_clsCfg.m_uRawReadingPntsToAvg.ToString();
                    
                    // Append # of resistance points to average
                    strCmd += ',';
                    strCmd += Program.s_clsCfg.m_uResistancePntsToAvg.ToString();
                    uint uiWinding;
                    // Winding code: two windings at once gives 3 with two H windings and 4
                    // otherwise; no H side gives 1, no X side gives 2, and both sides give 0.
                    if (m_b2WindingsAtOnce)
                    {
                        if (m_b2HWindings)
                        {
                            uiWinding = 3;
                        }
                        else
                        {
                            uiWinding = 4;
                        }
                    }
                    else if (!Program.clsTD.m_xfmrCfgData.m_bHSide)
                    {
                        uiWinding = 1;
                    }
                    else if (!Program.clsTD.m_xfmrCfgData.m_bXSide)
                    {
                        uiWinding = 2;
                    }
                    else
                    {
                        uiWinding = 0;
                    }
                    strCmd += ',';
                    strCmd += uiWinding.ToString();

                    strCmd += ",1"; // Temperature compensation, always default to 1.
                    vRaise_debug_event("Test setup parameters: " + strCmd);

                    if ((iReportedErr = Program.s_clsIO.iSend_cmd("TestSetup", strCmd)) != eError.ERR_NONE)
                    {
                        vRaise_debug_event("Error setting up for resistance measurement: " + iReportedErr.ToString());
                    }
                    else
                    {
                        vRaise_status_event(eStatusMsgs.SM_CHARGING);
                        m_eTestState = eStatusMsgs.SM_CHARGING;

                        uint uiIRange;
                        // Chooses the range opcode from the control level. Levels 2 and 4 use the
                        // next lower code on the MTO_250 model. Level 8 on a 250 type uses the
                        // lower code when the configured maximum is under 50 A. Unknown levels use
                        // the level 1 code.
                        switch (m_uIControl)
                        {
                            case 1:
                            {
                                uiIRange = 0x000E;
                                break;
                            }

                            case 2:
                            {
                                if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                                {
                                    uiIRange = 0x000E;
                                }
                                else
                                {
                                    uiIRange = 0x000F;
                                }

                                break;
                            }

                            case 4:
                            {
                                if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                                {
                                    uiIRange = 0x000F;
                                }
                                else
                                {
                                    uiIRange = 0x0010;
                                }

                                break;
                            }

                            case 8:
                            {
                                if (Program.s_eMTOType != eMTOType.MTO_250)
                                {
                                    uiIRange = 0x0011;
                                }
                                else
                                {
                                    if (Program.s_clsCfg.m_fMaxCurrent < 50)
                                    {
                                        uiIRange = 0x0010;
                                    }
                                    else
                                    {
                                        uiIRange = 0x0011;
                                    }
                                }

                                break;
                            }
                            default:
                            {
                                uiIRange = 0x000E;
                                break;
                            }
                        }

                        vRaise_debug_event("Set up which current level is being tested: 0x" + uiIRange.ToString("X"));


                        // Turns on the lamp first, then the remote lamp on MTO_250, then sends the
                        // range opcode that starts charging; each step needs the one before it to
                        // succeed.
                        if ((iReportedErr = Program.clsRW.iTurn_on_test_lamp(true)) == eError.ERR_NONE)
                        {
                            if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                            {
                                iReportedErr = Program.clsRW.iSchedule_remote_test_lamp((ushort)brTestLampCmd.AUDIO_STEADY, 0, 0, 0);
                            }
                            if (iReportedErr == eError.ERR_NONE)
                            {
                                iReportedErr = Program.s_clsIO.iSend_cmd("Opcode", uiIRange);
                            }
                            if (iReportedErr == eError.ERR_NONE)
                            {
                                vRaise_status_event(eStatusMsgs.SM_CHARGING);
                                m_eTestState = eStatusMsgs.SM_CHARGING;
                            }
                        }
                    }
                }
                else
                {
                    // Resuming after a pause only un-pauses the firmware.
                    vRaise_debug_event("Resume resistance measurement after pause.");
                    if ((iReportedErr = Program.s_clsIO.iSend_cmd("PauseTest", 0u)) == eError.ERR_NONE)
                    {
                        m_eTestState = eStatusMsgs.SM_TESTING;
                        vRaise_status_event(eStatusMsgs.SM_TESTING);
                    }
                }

                if (iReportedErr == eError.ERR_NONE)
                {
                    DateTime dtRTLCheckStartTime;
                    bool bOKToCheckRTL;

                    // Remote switch presses are ignored for the first 2000 ms of the loop,
                    // measured in ticks divided by 10000.
                    dtRTLCheckStartTime = DateTime.Now;
                    bOKToCheckRTL = false;
                    // If the measurement has been canceled or there's an ESD error, the transformer will
                    // be discharged at the bottom of this function.
                    vRaise_debug_event("Enter resistance loop: m_bMeasureResistance: " +
                    m_bMeasureResistance.ToString() + ", m_bCancelTest: " + Program.m_bCancelTest.ToString() +
                    ", iErr: " + iErr.ToString());
                    while ((m_bMeasureResistance) && (!Program.m_bCancelTest) && (iErr == eError.ERR_NONE))
                    {
                        bool bDoReading = false;

                        // Dry-out pacing: with a positive interval, responses are parsed only once
                        // that many seconds have passed since m_dtDryOutStartTime, which then
                        // advances by one interval. Example: with a 60 s interval, a pass 61 s
                        // after the start parses data and moves the start 60 s on, keeping the
                        // schedule fixed.
                        if (m_iDryOutReadTime > 0)
                        {
                            if (m_dtDryOutStartTime == DateTime.Now)
                            {
                                bDoReading = true;
                            }
                            else
                            {
                                TimeSpan tSpan = DateTime.Now - m_dtDryOutStartTime;
                                if (tSpan.TotalSeconds >= m_iDryOutReadTime)
                                {
                                    bDoReading = true;
                                    m_dtDryOutStartTime = m_dtDryOutStartTime.AddSeconds(m_iDryOutReadTime);
                                    vRaise_debug_event("iMeasure_FW: Reading data for DryOut.");
                                }
                            }
                        }
                        else
                        {
                            bDoReading = true;
                        }

                        // Unparsed polls still drain responses; a discharge seen while parsing
                        // ends the loop.
                        if ((iErr = iPoll_for_responses(100, bDoReading)) == eError.ERR_NONE)
                        {
                            if (!Program.m_bXfrmrCharged)
                            {
                                vRaise_debug_event("iMeasure_FW: Transformer is discharged.");
                                // We need to wait until the transformer is discharged before moving out of the loop.
                                break;
                            }
                        }

                        if (Program.bIs_MTO250())
                        {
                            vRaise_debug_event("iMeasure_FW: Measurement poll for 250 status");
                            Program.clsRW.vRequest_250_status();
                            vRaise_debug_event("iMeasure_FW: 250 status: " + Program.s_clsIO.Response);
                            if (Program.s_clsIO.m_b250InterLock == false)
                            {
                                iErr = eError.ERR_HW_ABORT_INTERLOCK;
                                vRaise_debug_event("iMeasure_FW: InterLock out: iErr: " + iErr.ToString());
                            }
                        }

                        if (!bOKToCheckRTL)
                        {
                            if ((DateTime.Now.Ticks - dtRTLCheckStartTime.Ticks) / 10000 > 2000)
                            {
                                bOKToCheckRTL = true;
                            }
                        }

                        if (Program.clsRW.m_bHaveRemTestLamp)
                        {
                            // A remote switch press raises the press event and leaves the loop;
                            // the decision below then discharges unless termination is being
                            // skipped.
                            if (bOKToCheckRTL && bIs_RemStsSw_pressed())
                            {
                                vRaise_debug_event("iMeasure_FW: remote pressed.");
                                vRaise_RemPress_event(true);
                                break;
                            }
                        }

                        System.Threading.Thread.Sleep(250);
                        Application.DoEvents();
                    }

                    if (iErr != eError.ERR_NONE)
                    {
                        // An over-level report while still charging, with a measured current under
                        // 10% of the configured maximum, is reported as no current. Example: a 10
                        // A maximum and 0.4 A measured.
                        if ((m_eTestState == eStatusMsgs.SM_CHARGING) &&
                            ((int)iErr == (int)eMTODataSpyErr.MTO_LC_OVER_LEVEL) &&
                            (m_dMeasuredCurrent < Program.s_clsCfg.m_fMaxCurrent * 0.1))
                        {
                            iErr = eError.ERR_NO_CURRENT;
                        }

                        iReportedErr = iErr;
                        vRaise_debug_event("iMeasure_FW: Measurement error: " + iReportedErr.ToString());
                        // A hard break-before-make is reported and forces a discharge even when
                        // the run was to be paused.
                        if ((int)iReportedErr == (int)MTOErr.RC_BB4M_LONG)
                        {
                            vRaise_debug_event("Received break before make.");
                            vRaise_bb4m_event(eBB4M_Type.HARD);
                            bDoMTOTerminate = true;
                            m_bSkipMeasTerm = false;
                        }
                    }
                    else if (Program.m_bCancelTest)
                    {
                        vRaise_debug_event("iMeasure_FW: test cancelled.");
                        bDoMTOTerminate = true;
                    }
                    else if (m_bSkipMeasTerm)
                    {
                        // If we're not measuring R, we won't bother to discharge.
                        bDoMTOTerminate = false;
                    }

                    // This should be last regardless how it's set above.
                    if (!Program.m_bXfrmrCharged)
                    {
                        // There is nothing to discharge once the transformer is discharged.
                        bDoMTOTerminate = false;
                    }
                }
            }
            else
            {
                bDoMTOTerminate = true;
            }

            if (bDoMTOTerminate)
            {
                // Abort and test buttons are disabled during the discharge; abort is re-enabled
                // afterwards.
                vRaise_set_prop_event(eControlProp.FP_ENABLE_ABORT, false, 0);
                vRaise_set_prop_event(eControlProp.FP_ENABLE_TEST, false, 0);
                vRaise_status_event(eStatusMsgs.SM_DISCHARGE);
                m_eTestState = eStatusMsgs.SM_DISCHARGE;
                vRaise_debug_event("iMeasure_FW: Discharging");
                // Reset the discharge timer here, since the MTO turns off discharge status and test lamp
                // sense pulses before sending the resistance test completion command.
                Program.s_DischargeSnsPollTimer.Reset();
                Program.s_DischargeSnsPollTimer.Start(1000);
                iErr = eError.ERR_NONE;
                // Opcode 0 starts the discharge; the loop below waits for the discharge-done
                // response or the sense timer.
                Program.s_clsIO.iSend_cmd("Opcode", 0u);

                Program.clsRW.vDisable_BB4M(m_bDisableBB4M);

                while (true)
                {
                    // Polls every 250 ms with parsing on, until the transformer is discharged or
                    // an error occurs.
                    iErr = iPoll_for_responses(250, true);
                    if (!Program.m_bXfrmrCharged)
                    {
                        vRaise_debug_event("iMeasure_FW: m_bXfrmrCharged: " + Program.m_bXfrmrCharged.ToString());
                        break;
                    }
                    if (Program.bIs_MTO250())
                    {
                        vRaise_debug_event("iMeasure_FW: Measurement poll for 250 status");
                        Program.clsRW.vRequest_250_status();
                        vRaise_debug_event("iMeasure_FW: 250 status: " + Program.s_clsIO.Response);
                        if (Program.s_clsIO.m_b250InterLock == false)
                        {
                            iErr = eError.ERR_HW_ABORT_INTERLOCK;
                        }
                    }

                    if (iErr != eError.ERR_NONE)
                    {
                        vRaise_debug_event("Error while discharging: " + iErr.ToString());
                        // Abort, ESD and interlock errors leave the discharge loop with the
                        // transformer treated as discharged, the lamp off and the current shown as
                        // zero; any other error also leaves the loop.
                        switch (iErr)
                        {
                            case eError.ERR_HW_RCVD_ABORT:
                            case eError.ERR_HW_RCVD_ABORT_ESD:
                            case eError.ERR_HW_ABORT_INTERLOCK:
                            {
                                Program.m_bXfrmrCharged = false;
                                Program.clsRW.iTurn_on_test_lamp(false);
                                vRaise_data_event(eMTODataType.MRD_I, "0.0", 0);
                                break;
                            }
                        }
                        break;
                    }
                    Application.DoEvents();
                }
                Program.s_DischargeSnsPollTimer.Reset();

                vRaise_set_prop_event(eControlProp.FP_ENABLE_ABORT, true, 0);
                vRaise_debug_event("iMeasure_FW: discharge loop done, m_bCancelTest: " + Program.m_bCancelTest.ToString());

                // Leaves the firmware paused after the discharge.
                Program.s_clsIO.iSend_cmd("PauseTest", 0u);
            }
            else
            {
                // Without a discharge the firmware is paused, except after ESD or interlock
                // aborts.
                switch (iReportedErr)
                {
                    case eError.ERR_HW_RCVD_ABORT_ESD:
                    case eError.ERR_HW_ABORT_INTERLOCK:
                    {
                        break;
                    }
                    default:
                    {
                        vRaise_debug_event("Pause resistance measurement.");
                        iErr = Program.s_clsIO.iSend_cmd("PauseTest", 1u);
                        break;
                    }
                }
            }

            if ((!Program.s_clsErr.bEthernet_err(iErr)) && (Program.s_eMTOModel != eMTOModel.MODEL_MTO_250))
            {
                iErr = Program.clsRW.iSchedule_remote_test_lamp((ushort)brTestLampCmd.OFF, 700, 0, 0);
            }

            if ((iReportedErr == eError.ERR_NONE) && (iErr != eError.ERR_NONE))
            {
                iReportedErr = iErr;
            }

            if (iReportedErr != eError.ERR_NONE)
            {
                // Any reported error cancels the test for the caller.
                Program.m_bCancelTest = true;
            }

            if (!m_bSkipMeasTerm)
            {
                // RunScriptFromPC is sent unless the run is paused for a resume; its error is kept
                // only if none came earlier.
                if ((iErr = Program.s_clsIO.iSend_cmd("RunScriptFromPC", 0u)) != eError.ERR_NONE)
                {
                    if (iReportedErr == eError.ERR_NONE)
                    {
                        iReportedErr = iErr;
                    }
                }
            }

            m_eTestState = eStatusMsgs.SM_CLEAR;

            vRaise_debug_event("iMeasure_FW: Done: iReportedErr = " + iReportedErr.ToString());

            m_bMeasureResistanceFW = false;
            return iReportedErr;
        }

        public eError iPoll_for_responses(int iPollDelay, bool bReadData)
        {
            // Polls the MTO for iPollDelay. When bReadData is set, it splits the lower-cased
            // response on '<br>' and handles each item: ESD, discharge start and end, error codes,
            // status changes, data lines and soft break-before-make. Returns the last error set
            // while parsing.
            eError iErr = eError.ERR_NONE;
            string str = "";
            String[] Items;

            if (Program.s_clsIO.iPoll_for_all_responses(iPollDelay) == eError.ERR_NONE)
            {
                if (bReadData)
                {
                    str = Program.s_clsIO.Response.ToLower();
                    vRaise_debug_event("iPoll_for_responses: resp: " + str);
                    Items = str.Split(new String[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string item in Items)
                    {
                        vRaise_debug_event("---- " + item);
                        // ESD is reported as ERR_HW_RCVD_ABORT_ESD, or as the MWA interlock status
                        // on MWA models.
                        if (item.IndexOf("esd") >= 0)
                        {
                            iErr = eError.ERR_HW_RCVD_ABORT_ESD;
                            vRaise_debug_event("iPoll_for_responses: ESD error: " + iErr.ToString());
                            if (Program.s_eMTOModel == eMTOModel.MODEL_MWA)
                            {
                                iErr = Program.clsRW.eGet_MWA_Interlock_status();
                                vRaise_debug_event("iPoll_for_responses: interlock status error: " + iErr.ToString());
                            }
                        }

                        if (item.IndexOf(c_strDischarge) >= 0)
                        {
                            // The status event and the 1000 ms discharge sense timer start only on
                            // entering discharge, not on repeated messages.
                            if (m_eTestState != eStatusMsgs.SM_DISCHARGE)
                            {
                                vRaise_status_event(eStatusMsgs.SM_DISCHARGE);
                                Program.s_DischargeSnsPollTimer.Reset();
                                Program.s_DischargeSnsPollTimer.Start(1000);
                            }
                            vRaise_debug_event("iPoll_for_responses: Discharging");
                            m_eTestState = eStatusMsgs.SM_DISCHARGE;
                        }

                        // A discharge-done text finishes the discharge. Otherwise, each time the
                        // sense timer expires the input status is read, and bit 0x40 set counts as
                        // done; if not, the timer restarts at 250 ms.
                        if (item.IndexOf(c_strDischargeDone) >= 0)
                        {
                            vDischarge_Done();
                        }
                        else if (Program.s_DischargeSnsPollTimer.Expired)
                        {
                            // Sometimes the * Discharge Done * response doesn't get sent during the
                            // discharge loop, so on expiration of the S_DischargeSnsPollTimer, poll the sense status.
                            if ((Program.s_clsIO.uiGet_status(clsHWIO.StatusValue.SV_INP) & 0x40) == 0x40)
                            {
                                vDischarge_Done();
                                break;
                            }
                            Program.s_DischargeSnsPollTimer.Reset();
                            Program.s_DischargeSnsPollTimer.Start(250, true);
                        }

                        int i;
                        // An 'err' item with '=' carries a numeric code after the '='; it is not
                        // parsed when iErr already holds an ESD or interlock code. A cancel code
                        // during discharge is ignored.
                        if (((i = item.IndexOf("err")) >= 0) &&
                            ((int)iErr != (int)MTOErr.RC_ESD) && ((int)iErr != (int)MTOErr.RC_INTERLOCK))
                        {
                            int j;
                            if ((j = item.IndexOf("=", i)) >= 0)
                            {
                                string strTemp;
                                strTemp = item.Substring(j + 1);

                                iErr = (eError)DorroNix.clsMConvert.iConvert_to_int(strTemp);
                                vRaise_debug_event("iPoll_for_responses: Error: " + iErr.ToString() + ", m_eTestState: " + m_eTestState.ToString());
                                if ((int)iErr == (int)MTOErr.RC_CANCEL_TEST)
                                {
                                    if (m_eTestState == eStatusMsgs.SM_DISCHARGE)
                                    {
                                        iErr = eError.ERR_NONE;
                                    }
                                }
                            }
                        }

                        if (item.IndexOf("stabilizing") >= 0)
                        {
                            m_eTestState = eStatusMsgs.SM_WAIT_FOR_STABLE;
                            vRaise_status_event(eStatusMsgs.SM_WAIT_FOR_STABLE);
                        }

                        if ((item.IndexOf("windingtesting") >= 0) && (m_eTestState != eStatusMsgs.SM_DISCHARGE))
                        {
                            m_eTestState = eStatusMsgs.SM_TESTING;
                            vRaise_status_event(eStatusMsgs.SM_TESTING);
                        }

                        // A test ok or test failed item ends parsing of this response.
                        if ((item.IndexOf("winding resistance test ok") >= 0) ||
                            (item.IndexOf("winding resistance test failed") >= 0))
                        {
                            break;
                        }

                        // Items with '*' carry data fields for vParse_mto210_line_for_form_fields.
                        if (item.IndexOf("*") >= 0)
                        {
                            vParse_mto210_line_for_form_fields(item);
                        }

                        // A soft break-before-make item is reported unless its value text reads '=
                        // 0x0'.
                        if ((i = item.IndexOf("soft break before make")) >= 0)
                        {
                            if (item.IndexOf("= 0x0", i) < 0)
                            {
                                vRaise_bb4m_event(eBB4M_Type.SOFT);
                            }
                        }
                    }
                }
            }
            vRaise_debug_event("iPoll_for_responses: error: " + iErr.ToString());
            return iErr;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="strItem">
        /// 
        /// strItem format for non 250
        /// resh=5.20e+0mohms*vh=4.15e+0v<br>
        /// resh1=*vh1=7<br></p>resx=2.16e+0mohms*vx=1.73e+0v<br>resx1=*vx1=7<br></p><p>testi=1.09e+0a(no range)<br>testi=valuea(range)<br>
        /// testi=10.9ma*=first.second<br>second seems to be optional, instead just use the
        /// part before the *
        ///     testi=9.94e-1a*=99.4ma
        /// start: loop
        ///   resh=8.72e+0mohms*vh=6.98e+0v<br></p><p>resx=*vx=<br></p><p>testi=9.18e-1a*=91.8ma
        /// </param>
        private void vParse_mto210_line_for_form_fields(string strItem)
        {
            // Handles one data item by its first recognized key: resh=, resh1=, resx=, resx1= or
            // testi. For resistance keys, the text between '=' and '*' is shown and, when nonzero,
            // averaged and settle-checked; the voltage after 'vh' or 'vx' is shown only when a
            // comma ends it. Example: 'resh=5.20e+0mohms*vh=4.15e+0v' shows '5.20e+0mohms' as RH
            // and, with no comma, no VH.
            int i;
            int j;
            string strData;
            double dValue;

            // Look for a H
            if ((i = strItem.IndexOf("resh=")) >= 0)
            {
                // Look for resistance field
                if ((i = strItem.IndexOf("=", i)) >= 0)
                {
                    i++;
                    // If *, there's a value to show
                    if ((j = strItem.IndexOf("*", i)) >= 0)
                    {
                        strData = strItem.Substring(i, j - i);

                        // The strItem returns a weird formatted number, so the DorroNix can't handle
                        // the 9.55e-1 field.
                        dValue = DorroNix.clsMConvert.dConvert_to_double_US(strData);

                        vRaise_data_event(eMTODataType.MRD_RH, strData, dValue);

                        // Highlights the H label without clearing the others.
                        vSet_active_label(eMeterState.MS_POS_VOLT_H, false);
                        // A zero value is shown but kept out of the average and the settle check.
                        if (dValue != 0)
                        {
                            Program.clsTD.m_clsRARh.dRunningAvg(dValue);
                            vRaise_debug_event("    Check settle for H.");
                            vCheck_settle(dValue, Program.clsTD.m_clsRARh, eMTODataType.MRD_RH_SETTLE);
                        }
                    }

                    // Look for V
                    if ((i = strItem.IndexOf("vh", i)) >= 0)
                    {
                        // Look for resistance field
                        if ((i = strItem.IndexOf("=", i)) >= 0)
                        {
                            i++;
                            // The last V might not have a comma at the end.
                            if ((j = strItem.IndexOf(",", i)) >= 0)
                            {
                                strData = strItem.Substring(i, j - i);
                                dValue = DorroNix.clsMConvert.dConvert_to_double_US(strData);
                                vRaise_data_event(eMTODataType.MRD_VH, strData, dValue);
                            }
                        }
                    }
                }
            }
            else if ((i = strItem.IndexOf("resh1=")) >= 0)
            {
                // Look for resistance field
                if ((i = strItem.IndexOf("=", i)) >= 0)
                {
                    i++;
                    // If *, there's a value to show
                    if ((j = strItem.IndexOf("*", i)) >= 0)
                    {
                        strData = strItem.Substring(i, j - i);

                        // The strItem returns a weird formatted number, so the DorroNix can't handle
                        // the 9.55e-1 field.
                        dValue = DorroNix.clsMConvert.dConvert_to_double_US(strData);

                        vRaise_data_event(eMTODataType.MRD_RH_WINDING_2, strData, dValue);

                        vSet_active_label(eMeterState.MS_POS_VOLT_H_WINDING_2, false);
                        if (dValue != 0)
                        {
                            Program.clsTD.m_clsRARhWinding2.dRunningAvg(dValue);
                            vRaise_debug_event("    Check settle for H.");
                            vCheck_settle(dValue, Program.clsTD.m_clsRARhWinding2, eMTODataType.MRD_RH_SETTLE_WINDING_2);
                        }
                    }

                    // Look for V
                    if ((i = strItem.IndexOf("vh", i)) >= 0)
                    {
                        // Look for resistance field
                        if ((i = strItem.IndexOf("=", i)) >= 0)
                        {
                            i++;
                            // The last V might not have a comma at the end.
                            if ((j = strItem.IndexOf(",", i)) >= 0)
                            {
                                strData = strItem.Substring(i, j - i);
                                dValue = DorroNix.clsMConvert.dConvert_to_double_US(strData);
                                vRaise_data_event(eMTODataType.MRD_VH_WINDING_2, strData, dValue);
                            }
                        }
                    }
                }
            }
            else if ((i = strItem.IndexOf("resx=")) >= 0)
            {
                // Look for resistance field
                if ((i = strItem.IndexOf("=", i)) >= 0)
                {
                    i++;
                    // If *, there's a value to show
                    if ((j = strItem.IndexOf("*", i)) >= 0)
                    {
                        strData = strItem.Substring(i, j - i);

                        // The strItem returns a weird formatted number, so the DorroNix can't handle
                        // the 9.55e-1 field.
                        dValue = DorroNix.clsMConvert.dConvert_to_double_US(strData);

                        vRaise_data_event(eMTODataType.MRD_RX, strData, dValue);

                        vSet_active_label(eMeterState.MS_POS_VOLT_X, false);
                        if (dValue != 0)
                        {
                            Program.clsTD.m_clsRARx.dRunningAvg(dValue);
                            vRaise_debug_event("    Check settle for X.");
                            vCheck_settle(dValue, Program.clsTD.m_clsRARx, eMTODataType.MRD_RX_SETTLE);
                        }
                    }

                    // Look for V
                    if ((i = strItem.IndexOf("vx", i)) >= 0)
                    {
                        // Look for resistance field
                        if ((i = strItem.IndexOf("=", i)) >= 0)
                        {
                            i++;
                            // The last V might not have a comma at the end.
                            if ((j = strItem.IndexOf(",", i)) >= 0)
                            {
                                strData = strItem.Substring(i, j - i);
                                dValue = DorroNix.clsMConvert.dConvert_to_double_US(strData);
                                vRaise_data_event(eMTODataType.MRD_VX, strData, dValue);
                            }
                        }
                    }
                }
            }
            else if ((i = strItem.IndexOf("resx1=")) >= 0)
            {
                // Look for resistance field
                if ((i = strItem.IndexOf("=", i)) >= 0)
                {
                    i++;
                    // If *, there's a value to show
                    if ((j = strItem.IndexOf("*", i)) >= 0)
                    {
                        strData = strItem.Substring(i, j - i);

                        // The strItem returns a weird formatted number, so the DorroNix can't handle
                        // the 9.55e-1 field.
                        dValue = DorroNix.clsMConvert.dConvert_to_double_US(strData);

                        vRaise_data_event(eMTODataType.MRD_RX_WINDING_2, strData, dValue);

                        vSet_active_label(eMeterState.MS_POS_VOLT_X_WINDING_2, false);
                        if (dValue != 0)
                        {
                            Program.clsTD.m_clsRARxWinding2.dRunningAvg(dValue);
                            vRaise_debug_event("    Check settle for X.");
                            vCheck_settle(dValue, Program.clsTD.m_clsRARxWinding2, eMTODataType.MRD_RX_SETTLE_WINDING_2);
                        }
                    }

                    // Look for V
                    if ((i = strItem.IndexOf("vx", i)) >= 0)
                    {
                        // Look for resistance field
                        if ((i = strItem.IndexOf("=", i)) >= 0)
                        {
                            i++;
                            // The last V might not have a comma at the end.
                            if ((j = strItem.IndexOf(",", i)) >= 0)
                            {
                                strData = strItem.Substring(i, j - i);
                                dValue = DorroNix.clsMConvert.dConvert_to_double_US(strData);
                                vRaise_data_event(eMTODataType.MRD_VX_WINDING_2, strData, dValue);
                            }
                        }
                    }
                }
            }
            else if ((i = strItem.IndexOf("testi")) >= 0)
            {
                // Look for "="
                if ((i = strItem.IndexOf("=", i)) >= 0)
                {
                    i++;
                    // If *, there's a value to show
                    if ((j = strItem.IndexOf("*", i)) >= 0)
                    {
                        strData = strItem.Substring(i, j - i);

                        m_dMeasuredCurrent = DorroNix.clsMConvert.dConvert_to_double_US(strData);
                        vRaise_data_event(eMTODataType.MRD_I, strData, m_dMeasuredCurrent);
                    }
                    else    // Use the whole thing
                    {
                        strData = strItem.Substring(i);

                        m_dMeasuredCurrent = DorroNix.clsMConvert.dConvert_to_double_US(strData);
                        vRaise_data_event(eMTODataType.MRD_I, strData, m_dMeasuredCurrent);
                    }
                }
            }
        }

        private void vDischarge_Done()
        {
            // Marks the transformer discharged, which ends the polling loops in iMeasure_FW. It
            // then switches the lamp off, shows zero current, waits 100 ms and stops the sense
            // timer.
            Program.m_bXfrmrCharged = false;
            Program.clsRW.iTurn_on_test_lamp(false);
            vRaise_data_event(eMTODataType.MRD_I, "0.0", 0);
            Application.DoEvents();
            System.Threading.Thread.Sleep(100);
            Program.s_DischargeSnsPollTimer.Stop();
            vRaise_debug_event("Discharge Done");
        }

        #region Events

        #region MTODebug
        //Create a delegate
        public delegate void MTOMRDbgHandler(object Hardware, MTOMRDbgEventArgs MTOMRDbg);
        //Create an event "connection point"AKA the event object
        public event MTOMRDbgHandler OnMTOMRDbg;

        /// <summary>
        /// Raises the test event.
        /// </summary>
        /// <param name="strSts"></param>
        private void vRaise_debug_event(string strSts)
        {
            // Raises the event only when a handler is attached; handlers run synchronously on the
            // calling thread.
            if (OnMTOMRDbg != null)
            {
                MTOMRDbgEventArgs e = new MTOMRDbgEventArgs(strSts);
                OnMTOMRDbg(this, e);
            }
        }
        #endregion

        #region MTOData
        //Create a delegate
        public delegate void MTODataHandler(object Hardware, MTODataEventArgs MTOData);
        //Create an event "connection point"AKA the event object
        public event MTODataHandler OnMTOData;

        /// <summary>
        /// Raises the data event.
        /// </summary>
        /// <param name="eDataType"></param>
        /// <param name="strData"></param>
        /// <param name="dData"></param>
        private void vRaise_data_event(eMTODataType eDataType, string strData, double dData)
        {
            // Carries the data type, the text to show and its numeric value.
            if (OnMTOData != null)
            {
                MTODataEventArgs e = new MTODataEventArgs(eDataType, strData, dData);
                OnMTOData(this, e);
            }
        }
        #endregion MTODataHWriteEvent

        #region MTOMRProp
        //Create a delegate
        public delegate void MTOMRPropHandler(object Hardware, MTOMRPropEventArgs MTOMRProp);
        //Create an event "connection point"AKA the event object
        public event MTOMRPropHandler OnMTOMRProp;

        /// <summary>
        /// Raises the property event.
        /// </summary>
        /// <param name="eProp"></param>
        /// <param name="bSet"></param>
        /// <param name="iValue"></param>
        private void vRaise_set_prop_event(eControlProp eProp, bool bSet, int iValue)
        {
            // Carries the control property, its on or off setting and an integer value.
            if (OnMTOMRProp != null)
            {
                MTOMRPropEventArgs e = new MTOMRPropEventArgs(eProp, bSet, iValue);
                OnMTOMRProp(this, e);
            }
        }
        #endregion MTOMRPropEvent

        #region MTOMRActiveLbl
        //Create a delegate
        public delegate void MTOMRActLblHandler(object Hardware, MTOMRActLblEventArgs MTOMRActLbl);
        //Create an event "connection point"AKA the event object
        public event MTOMRActLblHandler OnMTOMRActLbl;

        /// <summary>
        /// Raises the active label event.
        /// </summary>
        /// <param name="eActLbl"></param>
        /// <param name="bReset"></param>
        private void vRaise_active_label_event(eActiveLabel eActLbl, bool bReset)
        {
            if (OnMTOMRActLbl != null)
            {
                // The event args carry true as their second value; only the label and the reset
                // flag vary.
                MTOMRActLblEventArgs e = new MTOMRActLblEventArgs(eActLbl, true, bReset);
                OnMTOMRActLbl(this, e);
            }
        }
        #endregion MTOMRActiveLbl

        #region MTOMRStatus
        //Create a delegate
        public delegate void MTOMRStatusHandler(object Hardware, MTOMRStsEventArgs MTOMRStatus);
        //Create an event "connection point"AKA the event object
        public event MTOMRStatusHandler OnMTOMRStatus;

        /// <summary>
        /// Raises the status event.
        /// </summary>
        /// <param name="eStsMsg"></param>
        private void vRaise_status_event(eStatusMsgs eStsMsg)
        {
            // Carries the status message shown to the user.
            if (OnMTOMRStatus != null)
            {
                MTOMRStsEventArgs e = new MTOMRStsEventArgs(eStsMsg);
                OnMTOMRStatus(this, e);
            }
        }
        #endregion MTOMRStatus

        #region MTOMRGraph
        //Create a delegate
        public delegate void MTOMRGraphHandler(object Hardware, MTOMRGraphEventArgs MTOMRGrph);
        //Create an event "connection point"AKA the event object
        public event MTOMRGraphHandler OnMTOMRGrph;

        /// <summary>
        /// Raises the graph data event.
        /// </summary>
        /// <param name="dData"></param>
        private void vRaise_graph_data_event(double dData)
        {
            // Carries one graph value; iMeasure sends 0 to clear the graph.
            if (OnMTOMRGrph != null)
            {
                MTOMRGraphEventArgs e = new MTOMRGraphEventArgs(dData);
                OnMTOMRGrph(this, e);
            }
        }
        #endregion MTOMRGraphDataEvent

        #region MTOMRBBRM
        //Create a delegate
        public delegate void MTOMRBBRMHandler(object Hardware, MTOMRBB4MEventArgs MTOMRBB4M);
        //Create an event "connection point"AKA the event object
        public event MTOMRBBRMHandler OnMTOMRBBK4M;

        /// <summary>
        /// Raises the break before make event.
        /// </summary>
        /// <param name="eType"></param>
        private void vRaise_bb4m_event(eBB4M_Type eType)
        {
            // Carries whether the break-before-make was soft or hard.
            if (OnMTOMRBBK4M != null)
            {
                MTOMRBB4MEventArgs e = new MTOMRBB4MEventArgs(eType);
                OnMTOMRBBK4M(this, e);
            }
        }
        #endregion MTOMRBBRMHandler

        #region MTOMRRemPress
        //Create a delegate
        public delegate void MTOMRRemPressHandler(object Hardware, MTOMRRemPressEventArgs MTOMRRemPress);
        //Create an event "connection point"AKA the event object
        public event MTOMRRemPressHandler OnMTOMRRemPress;

        /// <summary>
        /// Raises the remote press event.
        /// </summary>
        /// <param name="bPressed"></param>
        private void vRaise_RemPress_event(bool bPressed)
        {
            // Carries whether the remote switch was pressed.
            if (OnMTOMRRemPress != null)
            {
                MTOMRRemPressEventArgs e = new MTOMRRemPressEventArgs(bPressed);
                OnMTOMRRemPress(this, e);
            }
        }
        #endregion MTOMRRemPress


        #endregion

        #endregion Methods
    }
}
