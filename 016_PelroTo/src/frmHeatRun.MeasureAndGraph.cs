/*
 * Runs the heat-run measurement for the winding columns and turns each reading into a point on the
 * live graph. vMeasure is the entry point. On three listed models in automatic mode it hands off
 * to iDo_automatic_test, which measures up to three columns in a fixed order. Otherwise it
 * measures one column and prepares the next one for the operator. Either way it writes the outcome
 * to the data file and resets the buttons. bResistance_settled and vEnable_record_reading_button
 * use the stability boxes' colours and text to decide when a reading may be kept. vSetup_graph
 * sizes the graph arrays, and vGraph_data adds one point per cycle and rescales the Y axis.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DorroNix;

namespace PelroTo
{
    public partial class frmHeatRun : Form
    {
        //heat run test

        private void vMeasure()
        {
            // Assigned in both the automatic and the manual branch. Its value then drives the
            // shared error, status and state handling at the end.
            eError eErr;

            // Stays true for the whole measurement. It is cleared on error, when further windings
            // remain for the operator, or when the command file has at most one tap.
            m_bTestingPhase = true;
            vRecord_error(eError.ERR_NONE);
            // Start is disabled while measuring; vSet_test_button at the end restores the buttons
            // to suit the final test state.
            SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
            // Entering in TS_FINISH makes this the last measurement. The tail of the method then
            // clears the break-before-make disable and sets m_bLastMeasurementComplete.
            if (m_etsTestState == eTestState.TS_FINISH)
            {
                m_bLastMeasurement = true;
            }
            m_clsMeasRes.m_strConnection = m_clsCF.m_strVectorGroup;
            // Copies the configured break-before-make sensitivity into the data-file slot of the
            // column under test. A column value outside the three named ones writes no slot.
            if (m_iTestPart == clsMTOTestDevice.NO_UTILITY_SIDE)
            {
                m_clsDF.m_uiBreakB4MakeSensitivity1 = Program.s_clsCfg.m_uiBkB4MkTransSens;
            }
            else if (m_iTestPart == clsMTOTestDevice.MAIN_BUSHINGS)
            {
                m_clsDF.m_uiBreakB4MakeSensitivity2 = Program.s_clsCfg.m_uiBkB4MkTransSens;
            }
            else if (m_iTestPart == clsMTOTestDevice.TAP_CHANGER)
            {
                m_clsDF.m_uiBreakB4MakeSensitivity3 = Program.s_clsCfg.m_uiBkB4MkTransSens;
            }
            m_clsMeasRes.m_bLastDigitPct = m_clsCF.m_bLastDigitPct;
            // The simulator gets the same columns, so simulated readings follow the real relay
            // choice.
            clsLibMain.s_clsSim.m_iTestPart = m_iTestPart;
            clsLibMain.s_clsSim.m_iTestPartWinding2 = m_iTestPartWinding2;

            // Only the MTO 210, 300 and 330 run the whole automatic sequence in one call. Other
            // models in AUTOMATIC mode take the manual branch and measure one column per call.
            if ((m_eAutomatic == clsConfig.eHRModes.AUTOMATIC) && ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_210) || (Program.s_eMTOModel == eMTOModel.MODEL_MTO_300) || (Program.s_eMTOModel == eMTOModel.MODEL_MTO_330)))
            {
                eErr = iDo_automatic_test();
                if (eErr == eError.ERR_NONE)
                {
                    // The data file's error number decides the status of a run that returned no
                    // error: start not made gives INCOMPLETE, no valid points gives NO_ACTION, and
                    // anything else gives COMLETE with an empty status text.
                    if (m_clsDF.m_iErrNum == clsDataFile.c_iStartNotMade)
                    {
                        m_clsDF.m_easStatus = clsDataFile.eActionStatus.INCOMPLETE;
                        m_clsDF.m_strActionStatus = Program.s_clsLang.strGet_text(eLanguageID.HEAT_RUN_INCOMPLETE);
                    }
                    else if (m_clsDF.m_iErrNum == clsDataFile.c_iNoValidPntsCollected)
                    {
                        m_clsDF.m_easStatus = clsDataFile.eActionStatus.NO_ACTION;
                        m_clsDF.m_strActionStatus = Program.s_clsLang.strGet_text(eLanguageID.HEAT_RUN_NOT_STARTED);
                    }
                    else
                    {
                        m_clsDF.m_easStatus = clsDataFile.eActionStatus.COMLETE;
                        m_clsDF.m_strActionStatus = "";
                    }
                }
                else if (eErr != eError.ERR_NONE)
                {
                    m_clsDF.m_easStatus = clsDataFile.eActionStatus.INCOMPLETE;
                    m_clsDF.m_strActionStatus = Program.s_clsLang.strGet_text(eLanguageID.HEAT_RUN_INCOMPLETE);
                }
            }
            else
            {
                // Clears any earlier record click. bResistance_settled treats m_bRecordReading as
                // an instant settle, so a stale click would end the new measurement at once.
                m_bRecordReading = false;
                Program.clsRW.vDisable_BB4M(m_bDisableBB4M);
                eErr = iMeasure_resistance();
                // Only a measurement that finished without error, cancel or stop counts toward the
                // phases tested.
                if (!Program.m_bCancelTest && eErr == eError.ERR_NONE && !m_bStopTest)
                {
                    m_iNumPhasesTested++;
                    // m_bPhasesTested is indexed by column minus one, so columns 1 to 3 map to
                    // entries 0 to 2.
                    m_bPhasesTested[m_iTestPart - 1] = true;
                    // Both windings of a two-at-once measurement are counted. All second-winding
                    // flags and relay indices are then cleared, so the next measurement covers a
                    // single winding.
                    if (m_b2WindingsAtOnce)
                    {
                        m_iNumPhasesTested++;
                        m_bPhasesTested[m_iTestPartWinding2 - 1] = true;

                        m_b2WindingsAtOnce = false;
                        m_clsMeasRes.m_b2WindingsAtOnce = false;
                        m_b2HWindings = false;
                        m_b2XWindings = false;
                        Program.clsTD.m_uVPosRlyIndexXWinding2 = clsMTOTestDevice.c_uNoRlyIndex;
                        Program.clsTD.m_uVNegRlyIndexXWinding2 = clsMTOTestDevice.c_uNoRlyIndex;
                        Program.clsTD.m_uVPosRlyIndexHWinding2 = clsMTOTestDevice.c_uNoRlyIndex;
                        Program.clsTD.m_uVNegRlyIndexHWinding2 = clsMTOTestDevice.c_uNoRlyIndex;
                    }
                    // Further windings remain below three tested, except in SEMI_AUTO_1PH, which
                    // goes straight to the completed branch. In SEMI_AUTO_3PH, for example, a
                    // count of 1 prompts for the next phase, 2 picks the remaining column, and 3
                    // marks the run complete.
                    if ((m_iNumPhasesTested < 3) && (m_eAutomatic != clsConfig.eHRModes.SEMI_AUTO_1PH))
                    {
                        if ((m_iNumPhasesTested == 1) && (m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_3PH))
                        {
                            vDisplay_next_test_msg(eLanguageID.SEL_NEXT_PHASE_FOR_TEST);
                        }
                        m_bTestingPhase = false;
                        // After two windings the first untested column is chosen, checked in the
                        // order no-utility side, main bushings, tap changer. If the first and
                        // tap-changer columns are done, main bushings is picked.
                        if (m_iNumPhasesTested == 2)
                        {
                            if (!m_bPhasesTested[clsMTOTestDevice.NO_UTILITY_SIDE - 1])
                            {
                                m_iTestPart = clsMTOTestDevice.NO_UTILITY_SIDE;
                            }
                            else if (!m_bPhasesTested[clsMTOTestDevice.MAIN_BUSHINGS - 1])
                            {
                                m_iTestPart = clsMTOTestDevice.MAIN_BUSHINGS;
                            }
                            else
                            {
                                m_iTestPart = clsMTOTestDevice.TAP_CHANGER;
                            }
                            
                            vHighlight_test_column(m_iTestPart, false, false);
                            vSet_heatrun_testpart(m_iTestPart);
                            vSetup_graph_key();
                        
                            // On an MTO 250 in semi-automatic three-phase mode, the operator is
                            // shown the jumper message for the newly chosen column.
                            if (Program.bIs_MTO250() && (m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_3PH))
                            {
                                vDisplay_jumper_msgbox(m_iTestPart);
                            }
                        }
                        if (Program.bIs_MTO250())
                        {
                            // An MTO 250 in automatic mode moves straight to the tap-changer
                            // column after its first winding.
                            if (m_eAutomatic == clsConfig.eHRModes.AUTOMATIC)
                            {
                                if (m_iNumPhasesTested == 1)
                                {
                                    m_iTestPart = clsMTOTestDevice.TAP_CHANGER;
                                    vHighlight_test_column(m_iTestPart, false, false);
                                    vSetup_graph_key();

                                }
                            }
                            else
                            { 
                                m_bDisplayConnectionFrm = false;
                            }
                        }
                        // Start is re-enabled and focused for the next winding. It blinks unless
                        // the test is already finishing.
                        vEnable_focus_btn(btnTest);

                        if (m_etsTestState == eTestState.TS_FINISH)
                        {
                            m_bBlinkButton = false;
                        }
                        else
                        {
                            m_bBlinkButton = true;
                        }
                    }
                    else
                    { //automatic heat run has been completed
                        m_clsDF.m_easStatus = clsDataFile.eActionStatus.COMLETE;
                        m_clsDF.m_strActionStatus = "";
                    }
                }
            }
            // Any measurement error ends the test: the test-time timer stops, the error is
            // recorded and shown, readings are marked bad, and the state is forced to TS_FINISH.
            if (eErr != eError.ERR_NONE)
            {
                vCalc_stability_pass_fail();
                tmrTestTime.Enabled = false;
                vRecord_error(eErr);
                vDisplay_error(eErr, false);
                vMark_measurements_bad();
                m_bTestingPhase = false;
                m_etsTestState = eTestState.TS_FINISH;
                SetProp(false, 0, eControlProp.FP_ENABLE, btnStartRefTime);
            }
            // The status line is blanked when the transformer is not charged, and shows the
            // testing text while it still is.
            if ((eErr == eError.ERR_NONE) && !Program.m_bCancelTest)
            {
                if (!Program.m_bXfrmrCharged)
                {
                    vDisplay_form_data(" ", eMTODataType.MRD_STATUS);
                }
                else
                {
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.TESTING), eMTODataType.MRD_STATUS_TEST);
                }
            }

            // With at most one tap there is nothing further in this phase, whatever happened
            // above.
            if (m_clsCF.m_iNumTaps <= 1)
            {
                m_bTestingPhase = false;
            }
            // Cancel or stop forces TS_FINISH before vSet_test_button, so the buttons reflect a
            // finished test.
            if (Program.m_bCancelTest || m_bStopTest)
            {
                m_etsTestState = eTestState.TS_FINISH;
            }
            vSet_test_button(m_etsTestState);
            
            // Break-before-make is re-enabled both on the form and through Program.clsRW. This
            // happens after the last measurement and again on cancel.
            if (m_bLastMeasurement)
            {
                vDisable_BB4M(false);
                Program.clsRW.vDisable_BB4M(false);
                m_bLastMeasurementComplete = true;
            }
            if (Program.m_bCancelTest)
            {
                vDisable_BB4M(false);
                Program.clsRW.vDisable_BB4M(false);
            }
        }
        /// <summary>
        /// Measures up to three columns in one call. Without continuation the order is no-utility
        /// side, then tap changer, then main bushings if still untested. A two-at-once first
        /// measurement goes straight to main bushings. With continuation, a start on the tap
        /// changer adds main bushings, and any other start measures only one winding. It returns
        /// the error of the last measurement run.
        /// </summary>
        private eError iDo_automatic_test()
        {
            eError eErr;
            bool bOnlyNeedOneWinding = false;

            // A continuation keeps the column already set, so the run resumes where it was.
            if (m_clsCF.m_bHeatRunContinuation == false)
            {
                //always start with no utility side
                m_iTestPart = clsMTOTestDevice.NO_UTILITY_SIDE;
            }

            m_bRecordReading = false;
            Program.clsRW.vDisable_BB4M(m_bDisableBB4M);
            eErr = iMeasure_resistance();

            if ((eErr == eError.ERR_NONE) && !m_bStopTest)
            {
                // Marked only after a clean measurement. The later untested check relies on these
                // entries.
                m_bPhasesTested[m_iTestPart - 1] = true;

                if (m_clsCF.m_bHeatRunContinuation)
                {
                    if (m_iTestPart == clsMTOTestDevice.TAP_CHANGER)
                    {
                        //start with main bushings if heat run continuation later
                        m_iTestPart = clsMTOTestDevice.MAIN_BUSHINGS;
                    }
                    else
                    {
                        // Continuation from a column other than the tap changer needs no further
                        // winding, so the second and third measurements are skipped.
                        bOnlyNeedOneWinding = true;
                    }
                }
                else if (!m_b2WindingsAtOnce)
                {
                    m_iTestPart = clsMTOTestDevice.TAP_CHANGER;
                }
                else
                {
                    //if 2winding at once, set test part to part that has not yet been tested.
                    m_bPhasesTested[m_iTestPartWinding2 - 1] = true;

                    m_iTestPart = clsMTOTestDevice.MAIN_BUSHINGS;

                    m_b2WindingsAtOnce = false;
                    m_clsMeasRes.m_b2WindingsAtOnce = false;
                    m_b2HWindings = false;
                    m_b2XWindings = false;
                    Program.clsTD.m_uVPosRlyIndexXWinding2 = clsMTOTestDevice.c_uNoRlyIndex;
                    Program.clsTD.m_uVNegRlyIndexXWinding2 = clsMTOTestDevice.c_uNoRlyIndex;
                    Program.clsTD.m_uVPosRlyIndexHWinding2 = clsMTOTestDevice.c_uNoRlyIndex;
                    Program.clsTD.m_uVNegRlyIndexHWinding2 = clsMTOTestDevice.c_uNoRlyIndex;
                }
                // Before each further measurement the stability boxes go back to their original
                // colour. bResistance_settled compares them with c_RSettledColor, so a leftover
                // settled colour would end the next winding at once. vGet_Relays then selects
                // relays for the new column.
                if (bOnlyNeedOneWinding == false)
                {
                    vHighlight_test_column(m_iTestPart, false, false);
                    txtRhStability.BackColor = m_OrgTextBackColor;
                    txtRxStability.BackColor = m_OrgTextBackColor;
                    m_bRecordReading = false;
                    vGet_Relays();
                    Program.clsRW.vDisable_BB4M(m_bDisableBB4M);
                    eErr = iMeasure_resistance();
                    if ((eErr == eError.ERR_NONE) && !m_bStopTest)
                    {
                        m_bPhasesTested[m_iTestPart - 1] = true;
                        // Main bushings is measured only if no earlier step covered it. After a
                        // two-at-once start, for example, it is already marked and no third
                        // measurement runs.
                        m_iTestPart = clsMTOTestDevice.MAIN_BUSHINGS;
                        if (!m_bPhasesTested[m_iTestPart - 1])
                        {
                            vHighlight_test_column(m_iTestPart, false, false);
                            txtRhStability.BackColor = m_OrgTextBackColor;
                            txtRxStability.BackColor = m_OrgTextBackColor;
                            m_bRecordReading = false;
                            vGet_Relays();
                            Program.clsRW.vDisable_BB4M(m_bDisableBB4M);
                            eErr = iMeasure_resistance();
                            m_bPhasesTested[m_iTestPart - 1] = true;
                        }
                    }
                }
            }
            return eErr;
        }

        /// <summary>
        /// Reports whether the current reading may be kept, and latches the result in
        /// m_bResistanceSettled. The cases are checked in order: a pending record click, the
        /// heat-run column when saving, the no-utility or tap-changer column in automatic mode, and
        /// semi-automatic three-phase with fewer than two windings. A side that is not configured
        /// counts as settled, so an H-only transformer needs only txtRhStability in the settled
        /// colour.
        /// </summary>
        private bool bResistance_settled(bool bCheckingToSave)
        {
            if (!m_bResistanceSettled)
            {
                if (m_bRecordReading)
                {
                    m_bResistanceSettled = true;
                    // The record click is used up here, so one press settles one reading.
                    m_bRecordReading = false;
                }
                else if ((m_iTestPart == m_iHRTestPart) && (bCheckingToSave == true))
                {
                    if (((txtRhStability.BackColor == c_RSettledColor) || (Program.clsTD.m_xfmrCfgData.m_bHSide == false))
                        && ((txtRxStability.BackColor == c_RSettledColor) || (Program.clsTD.m_xfmrCfgData.m_bXSide == false)))
                    {
                        m_bResistanceSettled = true;
                    }
                }
                else if (m_eAutomatic == clsConfig.eHRModes.AUTOMATIC)
                {
                    // In automatic mode the main-bushings column never settles by colour alone. It
                    // settles only through a record click or the heat-run column save check.
                    if (((m_iTestPart == clsMTOTestDevice.NO_UTILITY_SIDE) || (m_iTestPart == clsMTOTestDevice.TAP_CHANGER)) 
                        && ((txtRhStability.BackColor == c_RSettledColor) || (Program.clsTD.m_xfmrCfgData.m_bHSide == false))
                        && ((txtRxStability.BackColor == c_RSettledColor) || (Program.clsTD.m_xfmrCfgData.m_bXSide == false)))
                    {
                        m_bResistanceSettled = true;
                    }
                }
                else if ((m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_3PH) && (m_iNumPhasesTested < 2))
                {
                    if ((txtRhStability.BackColor == c_RSettledColor) || (Program.clsTD.m_xfmrCfgData.m_bHSide == false))
                    {
                        if ((txtRxStability.BackColor == c_RSettledColor) || (Program.clsTD.m_xfmrCfgData.m_bXSide == false))
                        {
                            m_bResistanceSettled = true;
                        }
                    }
                }
            }
            return m_bResistanceSettled;
        }

        /// <summary>
        /// Enables and focuses the record button only when it is disabled, no record is pending and
        /// a measurement is running. It applies only during the single-reading cycles, that is
        /// while m_iHRCycle is not above m_iNumSingleReadings. This method never disables the
        /// button.
        /// </summary>
        private void vEnable_record_reading_button()
        {
            bool bEnableBtn = false;

            if (!btnRecordReading.Enabled)
            {
                if (!m_bRecordReading)
                {
                    if (m_clsMeasRes.m_bMeasureResistance)
                    {

                        if (m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_1PH)
                        {
                            if (m_iHRCycle <= m_iNumSingleReadings)
                            {
                                bEnableBtn = true;
                            }
                        }
                        else
                        {
                            if (m_iHRCycle <= m_iNumSingleReadings)
                            {
                                // Outside SEMI_AUTO_1PH the column under test must show an H or X
                                // resistance value, or one of the sides must be unconfigured. Any
                                // one of these four conditions is enough.
                                if (m_iTestPart == clsMTOTestDevice.NO_UTILITY_SIDE)
                                {
                                    if ((txtRh.Text != "") || (Program.clsTD.m_xfmrCfgData.m_bHSide == false) ||
                                        (txtRx.Text != "") || (Program.clsTD.m_xfmrCfgData.m_bXSide == false))
                                    {
                                        bEnableBtn = true;
                                    }
                                }
                                else if (m_iTestPart == clsMTOTestDevice.MAIN_BUSHINGS)
                                {
                                    if ((txtRh1.Text != "") || (Program.clsTD.m_xfmrCfgData.m_bHSide == false) ||
                                        (txtRx1.Text != "") || (Program.clsTD.m_xfmrCfgData.m_bXSide == false))
                                    {
                                        bEnableBtn = true;
                                    }
                                }
                                else if (m_iTestPart == clsMTOTestDevice.TAP_CHANGER)
                                {
                                    if ((txtRh2.Text != "") || (Program.clsTD.m_xfmrCfgData.m_bHSide == false) ||
                                        (txtRx2.Text != "") || (Program.clsTD.m_xfmrCfgData.m_bXSide == false))
                                    {
                                        bEnableBtn = true;
                                    }
                                }
                            }
                        }
                        if (bEnableBtn)
                        {
                            SetProp(true, 0, eControlProp.FP_ENABLE, btnRecordReading);
                            SetProp(true, 0, eControlProp.FP_FOCUS, btnRecordReading);
                            // The record-and-stop button is offered only where a later winding
                            // would otherwise follow: the no-utility or tap-changer column in
                            // automatic mode, and at most one tested winding in semi-automatic
                            // three-phase mode.
                            if (m_eAutomatic == clsConfig.eHRModes.AUTOMATIC)
                            {
                                if ((m_iTestPart == clsMTOTestDevice.NO_UTILITY_SIDE) || (m_iTestPart == clsMTOTestDevice.TAP_CHANGER))
                                {
                                    SetProp(true, 0, eControlProp.FP_ENABLE, btnRecordReadingStop);
                                }
                            }
                            else if (m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_3PH)
                            {
                                if (m_iNumPhasesTested <= 1)
                                {
                                    SetProp(true, 0, eControlProp.FP_ENABLE, btnRecordReadingStop);
                                }
                            }
                        
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Loads every fixed caption from the language table, so calling it again refreshes the
        /// texts after a language change.
        /// </summary>
        private void vSetup_text()
        {
            btnTest.Text = Program.s_clsLang.strGet_text(eLanguageID.START);
            btnCancelTest.Text = Program.s_clsLang.strGet_text(eLanguageID.EXIT);
            btnRecordReading.Text = Program.s_clsLang.strGet_text(eLanguageID.RECORD_READING);
            btnStartRefTime.Text = Program.s_clsLang.strGet_text(eLanguageID.START_REF_TIME);
            btnRecordReadingStop.Text = Program.s_clsLang.strGet_text(eLanguageID.RECORD_READING_STOP);
            lblH.Text = Program.s_clsLang.strGet_text(eLanguageID.HIGH_VOLT_TEST);
            lblX.Text = Program.s_clsLang.strGet_text(eLanguageID.LOW_VOLT_TEST);
            lblRHTitle.Text = Program.s_clsLang.strGet_text(eLanguageID.MEASURED_RESISTANCE);
            lblRXTitle.Text = Program.s_clsLang.strGet_text(eLanguageID.MEASURED_RESISTANCE);
            lblHTap.Text = Program.s_clsLang.strGet_text(eLanguageID.TAP);
            lblXTap.Text = Program.s_clsLang.strGet_text(eLanguageID.TAP);
            vDisplay_stability();
            // These overwrite the TAP captions set above, so the column headers end up showing
            // TIME.
            lblHTap.Text = Program.s_clsLang.strGet_text(eLanguageID.TIME);
            lblXTap.Text = Program.s_clsLang.strGet_text(eLanguageID.TIME);
            lblCurrentTitle.Text = Program.s_clsLang.strGet_text(eLanguageID.TEST_CURRENT);
            lblTestDurationTitle.Text = Program.s_clsLang.strGet_text(eLanguageID.TEST_DURATION);
            lblIntervalTitle.Text = Program.s_clsLang.strGet_text(eLanguageID.INTERVAL);
            lblReadiingStabilityIndicator.Text = Program.s_clsLang.strGet_text(eLanguageID.READING_STABILITY_INDICATOR);
            lblReadingStability.Text = Program.s_clsLang.strGet_text(eLanguageID.READING_STABILITY);
            lblHRRecordMode.Text = Program.s_clsLang.strGet_text(eLanguageID.HR_RECORD_MODE);
        }
        /// <summary>
        /// Allocates the graph arrays and styles the graph control before any point exists, then
        /// draws the empty graph through m_clsGraph.
        /// </summary>
        private void vSetup_graph()
        {
            // One slot per graphed cycle, because the single-reading cycles are not plotted. With
            // 40 cycles and 4 single readings there are 36 slots, and the time array gets 37.
            m_faDataH = new float[((int)m_iNumHeatRunCycles - (int)m_iNumSingleReadings)];
            m_faDataX = new float[((int)m_iNumHeatRunCycles - (int)m_iNumSingleReadings)];
            graphCtrl1.m_iPntTimeSeconds = new int[(int)m_iNumHeatRunCycles - (int)m_iNumSingleReadings + 1];
            graphCtrl1.PreSetMaxPnts = (int)m_iNumHeatRunCycles - (int)m_iNumSingleReadings;
            graphCtrl1.RefreshGraph = false;
            graphCtrl1.EnableKeyInput = false;
            graphCtrl1.GraphMax = 0;
            graphCtrl1.GraphMin = 0;
            graphCtrl1.vReset_y_offsets();
            graphCtrl1.LeftCurPos = -1;
            graphCtrl1.RightCurPos = -1;
            graphCtrl1.ModeSet = GraphCtrl.GraphCtrl.GRMODENAV;
            graphCtrl1.ClearData();
            graphCtrl1.Init();
            // Series 0 is the H side in red and series 1 the X side in blue. Only configured sides
            // get a colour and an offset.
            if (Program.clsTD.m_xfmrCfgData.m_bHSide == true)
            {
                graphCtrl1.SetColor(0, System.Drawing.Color.Red);
                graphCtrl1.vSet_y_offset(0, 0);
            }
            if (Program.clsTD.m_xfmrCfgData.m_bXSide == true)
            {
                graphCtrl1.SetColor(1, System.Drawing.Color.Blue);
                graphCtrl1.vSet_y_offset(1, 0);
            }
            graphCtrl1.GraphTitle = "";
            graphCtrl1.HideCursors = true;
            graphCtrl1.m_iHorizontalScalePrecision = 0;
            graphCtrl1.XAxisLabelTickIncrement = 1;
            graphCtrl1.XAxisLabelStartTick = 3;
            // The X tick settings depend on the command-file duration in minutes: up to 20 uses
            // rate 3 and 15 seconds, up to 40 uses rate 1 and 30, and longer uses rate 0 and
            // c_iHeatRunDurationMax.
            if (m_clsCF.m_iHeatRunDuration <= 20)
            {
                graphCtrl1.MajorTickRate = 3;
                graphCtrl1.XAxisTickRate = 3;
                graphCtrl1.m_iXAxisTickRateSeconds = 15;
            }
            else if (m_clsCF.m_iHeatRunDuration <= 40)
            {
                graphCtrl1.MajorTickRate = 1;
                graphCtrl1.XAxisTickRate = 1;
                graphCtrl1.m_iXAxisTickRateSeconds = 30;
            }
            else
            {
                graphCtrl1.MajorTickRate = 0;
                graphCtrl1.XAxisTickRate = 0;
                graphCtrl1.m_iXAxisTickRateSeconds = c_iHeatRunDurationMax;
            }
            // One hash mark per tick across the whole duration, plus one. For 20 minutes at rate 3
            // that is 4 × 20 + 1 = 81 entries.
            graphCtrl1.m_iXCoordHashMark = new int[(graphCtrl1.MajorTickRate + 1) * m_clsCF.m_iHeatRunDuration + 1];
            graphCtrl1.DrawFixedXAxisScale = true;
            graphCtrl1.DrawHorizTicksOnly = false;
            graphCtrl1.VerticalScale = true;
            // The axis end comes from the configuration's HeatRunDuration, while the tick arrays
            // above use the command file's duration.
            graphCtrl1.MaxXAxisTickValue = Program.s_clsCfg.HeatRunDuration;
            graphCtrl1.PinLastPntToLastPix = true;
            graphCtrl1.IgnoreClipping = true;
            graphCtrl1.DrawPointsOnly = false;
            graphCtrl1.DrawPointsAndLine = false;
            m_clsGraph.vGraph_data();
        }
        /// <summary>
        /// Stores the current cycle's reading for the column under test and records its elapsed
        /// time. Once every configured side has at least two points, it picks a display unit,
        /// rescales the Y axis if needed and redraws both series.
        /// </summary>
        private void vGraph_data()
        {
            bool bPointAvailable = false;
            bool bPointAvailableX = false;
            bool bPointAvailableH = false;
            float fGraphMax;
            float fgraphMaxTemp = 0;
            string uniValueUnits;
            int iF;
            // The slot index must stay within the arrays sized by vSetup_graph, or the store
            // throws. In cycle 5 with 4 single readings the point goes to slot 1.
            int iArrCnt = m_iHRCycle - m_iNumSingleReadings;

            if (Program.clsTD.m_xfmrCfgData.m_bHSide == true)
            {
                // The column chooses the tap-data field (m_dTRH, m_dTRH1 or m_dTRH2). Any column
                // other than the first two reads the third field.
                if (m_iTestPart == clsMTOTestDevice.NO_UTILITY_SIDE)
                {
                    m_faDataH[iArrCnt] = (float)m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRH;
                }
                else if (m_iTestPart == clsMTOTestDevice.MAIN_BUSHINGS)
                {
                    m_faDataH[iArrCnt] = (float)m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRH1;
                }
                else
                {
                    m_faDataH[iArrCnt] = (float)m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRH2;
                }

                // Slot 0 alone draws nothing, because a line needs two points.
                if (iArrCnt >= 1)
                {
                    bPointAvailableH = true;
                }
                // Used only for the log line. When both sides are configured, the X value
                // overwrites the H value.
                fgraphMaxTemp = m_faDataH[iArrCnt];

            }
            if (Program.clsTD.m_xfmrCfgData.m_bXSide == true)
            {
                if (m_iTestPart == clsMTOTestDevice.NO_UTILITY_SIDE)
                {
                    m_faDataX[iArrCnt] = (float)m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRX;
                }
                else if (m_iTestPart == clsMTOTestDevice.MAIN_BUSHINGS)
                {
                    m_faDataX[iArrCnt] = (float)m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRX1;
                }
                else
                {
                    m_faDataX[iArrCnt] = (float)m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRX2;
                }

                if (iArrCnt >= 1)
                {
                    bPointAvailableX = true;
                }
                fgraphMaxTemp = m_faDataX[iArrCnt];
            }
            graphCtrl1.m_iPntTimeSeconds[iArrCnt] = (int)m_uiElapsedTime;
            // With both sides configured, a redraw waits until both have their second point.
            if (Program.clsTD.m_xfmrCfgData.m_bXSide == true &&  Program.clsTD.m_xfmrCfgData.m_bHSide == true)
            {
                if (bPointAvailableH && bPointAvailableX)
                {
                    bPointAvailable = true;
                }
            }
            else if (Program.clsTD.m_xfmrCfgData.m_bHSide == true)
            {
                bPointAvailable = bPointAvailableH;
            }
            else if (Program.clsTD.m_xfmrCfgData.m_bXSide == true)
            {
                bPointAvailable = bPointAvailableX;
            }

            if (bPointAvailable)
            {
                //Calculate fGraphMax here
                if (Program.clsTD.m_xfmrCfgData.m_bHSide == true)
                {
                    // The maximum uses only the first and the latest points. For readings 0.8, 1.2
                    // and 1.0 Ω, the third update gives max(1.0, 0.8) = 1.0.
                    fGraphMax = Math.Max(m_faDataH[iArrCnt], m_faDataH[0]);
                }
                else
                {
                    fGraphMax = 0;
                }
                if (Program.clsTD.m_xfmrCfgData.m_bXSide == true)
                {
                    fGraphMax = Math.Max(fGraphMax, Math.Max(m_faDataX[iArrCnt], m_faDataX[0]));
                }
                // Picks the unit from the maximum in ohms: above 1 stays Ω, down to 0.001 becomes
                // mΩ (×1000), and below that becomes µΩ (×1,000,000). For 0.0045 Ω this gives 4.5
                // mΩ with a multiplier of 1000.
                if (fGraphMax <= 1)
                {
                    if (fGraphMax >= 0.001F)
                    {
                        uniValueUnits = Program.s_clsLang.strGet_text(eLanguageID.MOHM);
                        fGraphMax = (fGraphMax * 1000);
                        m_fValueMult = 1000;
                    }
                    else
                    {
                        uniValueUnits = Program.s_clsLang.strGet_text(eLanguageID.UOHM);
                        fGraphMax = (fGraphMax * 1000000);
                        m_fValueMult = 1000000;
                    }
                }
                else
                {
                    uniValueUnits = Program.s_clsLang.strGet_text(eLanguageID.OHM);
                    m_fValueMult = 1;
                }
                graphCtrl1.m_strYAxisUnits = uniValueUnits;
                // The unit and multiplier are refreshed on every redraw, but the tick layout only
                // when the scaled maximum changes and is non-zero.
                if ((m_fGraphUpperLimit != fGraphMax) && (fGraphMax != 0))
                {
                    m_fGraphUpperLimit = fGraphMax;

                    // Each band of the scaled maximum gets its own minor and major tick spacing.
                    // The bands are 4, 10, 50, 100, 800, 1400 and above.
                    if (m_fGraphUpperLimit <= 4)
                    {
                        graphCtrl1.FirstMinorTickY = 1;	// Determines first minor tick on Y axis to be drawn 
                        graphCtrl1.YAxisMajorTickRate = 3; //Determines major tick rate on vertical axis for drawn graph
                        graphCtrl1.YAxisTickRate = 0.25F; // Determines tickrate on y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValue = 1;	// Determines major tick value for y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValueInc = 1; // Determines major tick value increments for y axis
                    }
                    else if (m_fGraphUpperLimit <= 10)
                    {
                        graphCtrl1.FirstMinorTickY = 1;	// Determines first minor tick on Y axis to be drawn 
                        graphCtrl1.YAxisMajorTickRate = 1; //Determines major tick rate on vertical axis for drawn graph
                        graphCtrl1.YAxisTickRate = 0.5F; // Determines tickrate on y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValue = 1;	// Determines major tick value for y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValueInc = 1; // Determines major tick value increments for y axis
                    }
                    else if (m_fGraphUpperLimit <= 50)
                    {
                        graphCtrl1.FirstMinorTickY = 1;	// Determines first minor tick on Y axis to be drawn 
                        graphCtrl1.YAxisMajorTickRate = 4; //Determines major tick rate on vertical axis for drawn graph
                        graphCtrl1.YAxisTickRate = 1; // Determines tickrate on y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValue = 5;	// Determines major tick value for y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValueInc = 5; // Determines major tick value increments for y axis
                    }
                    else if (m_fGraphUpperLimit <= 100)
                    {
                        graphCtrl1.FirstMinorTickY = 1;	// Determines first minor tick on Y axis to be drawn 
                        graphCtrl1.YAxisMajorTickRate = 1; //Determines major tick rate on vertical axis for drawn graph
                        graphCtrl1.YAxisTickRate = 5.0F; // Determines tickrate on y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValue = 10;	// Determines major tick value for y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValueInc = 10; // Determines major tick value increments for y axis
                    }
                    else if (m_fGraphUpperLimit <= 800)
                    {
                        graphCtrl1.FirstMinorTickY = 1;	// Determines first minor tick on Y axis to be drawn 
                        graphCtrl1.YAxisMajorTickRate = 1; //Determines major tick rate on vertical axis for drawn graph
                        graphCtrl1.YAxisTickRate = 25; // Determines tickrate on y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValue = 50;	// Determines major tick value for y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValueInc = 50; // Determines major tick value increments for y axis
                    }
                    else if (m_fGraphUpperLimit <= 1400)
                    {
                        graphCtrl1.FirstMinorTickY = 1;	// Determines first minor tick on Y axis to be drawn 
                        graphCtrl1.YAxisMajorTickRate = 1; //Determines major tick rate on vertical axis for drawn graph
                        graphCtrl1.YAxisTickRate = 50; // Determines tickrate on y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValue = 100;	// Determines major tick value for y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValueInc = 100; // Determines major tick value increments for y axis
                    }
                    else
                    {
                        graphCtrl1.FirstMinorTickY = 1;	// Determines first minor tick on Y axis to be drawn 
                        graphCtrl1.YAxisMajorTickRate = 1; //Determines major tick rate on vertical axis for drawn graph
                        graphCtrl1.YAxisTickRate = 100; // Determines tickrate on y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValue = 200;	// Determines major tick value for y axis for drawn graph
                        graphCtrl1.YAxisMajorTickValueInc = 200; // Determines major tick value increments for y axis
                    }
                    // Rounds the axis top up to the next major increment strictly above the
                    // maximum. For 4.5 with an increment of 1 the top is 5, for 120 with 50 it is
                    // 150, and an exact 100 with 10 gives 110.
                    int iValX100 = (int)(fGraphMax/graphCtrl1.YAxisMajorTickValueInc) + 1;
                    graphCtrl1.GraphMax = (float)(iValX100 * graphCtrl1.YAxisMajorTickValueInc);
                }

                if (Program.clsTD.m_xfmrCfgData.m_bHSide == true)
                {
                    // Copies the raw points collected so far and scales them to the chosen unit.
                    // Because the raw arrays stay in ohms, a unit change rescales the whole series
                    // consistently.
                    m_faDataHGraph = new float[iArrCnt + 1];
                    Array.Copy(m_faDataH, m_faDataHGraph, m_faDataHGraph.Length);
                    for (iF = 0; iF < m_faDataHGraph.Length; iF++)
                    {
                        m_faDataHGraph[iF] *= m_fValueMult;
                    }
                    m_clsGraph.vSet_data(0, m_faDataHGraph, 0, m_faDataHGraph.Length);
                }
                if (Program.clsTD.m_xfmrCfgData.m_bXSide == true)
                {
                    m_faDataXGraph = new float[iArrCnt + 1];
                    Array.Copy(m_faDataX, m_faDataXGraph, m_faDataXGraph.Length);
                    for (iF = 0; iF < m_faDataXGraph.Length; iF++)
                    {
                        m_faDataXGraph[iF] *= m_fValueMult;
                    }
                    m_clsGraph.vSet_data(1, m_faDataXGraph, 0, m_faDataXGraph.Length);
                }
                clsLog.vLog("Graph: value = " + fgraphMaxTemp.ToString("N2") + ", time: " + m_uiElapsedTime);

                m_clsGraph.vGraph_data();
            }
        }
        /// <summary>
        /// Labels the graph key with the winding names of the heat-run column m_iHRTestPart, not
        /// the column currently measured. An unknown column clears the label, and unconfigured
        /// sides are left untouched.
        /// </summary>
        private void vSetup_graph_key()
        {
            if (Program.clsTD.m_xfmrCfgData.m_bHSide == true)
            {
                if (m_iHRTestPart == clsMTOTestDevice.NO_UTILITY_SIDE)
                {
                    SetPropText(m_clsCF.m_strHWinding, lblHKey);
                }
                else if (m_iHRTestPart == clsMTOTestDevice.MAIN_BUSHINGS)
                {
                    SetPropText(m_clsCF.m_strHWinding1, lblHKey);
                }
                else if (m_iHRTestPart == clsMTOTestDevice.TAP_CHANGER)
                {
                    SetPropText(m_clsCF.m_strHWinding2, lblHKey);
                }
                else
                {
                    SetPropText("", lblHKey);
                }
            }
            if (Program.clsTD.m_xfmrCfgData.m_bXSide == true)
            {
                if (m_iHRTestPart == clsMTOTestDevice.NO_UTILITY_SIDE)
                {
                    SetPropText(m_clsCF.m_strXWinding, lblXKey);
                }
                else if (m_iHRTestPart == clsMTOTestDevice.MAIN_BUSHINGS)
                {
                    SetPropText(m_clsCF.m_strXWinding1, lblXKey);
                }
                else if (m_iHRTestPart == clsMTOTestDevice.TAP_CHANGER)
                {
                    SetPropText(m_clsCF.m_strXWinding2, lblXKey);
                }
                else
                {
                    SetPropText("", lblXKey);
                }
            }
        }
        /// <summary>
        /// Shows the configuration values on the setup buttons. The percentage and last-digit
        /// stability images are set from opposite values of one flag, so exactly one of them is
        /// marked.
        /// </summary>
        private void vDisplay_setup_settings()
        {
            SetPropText(Program.clsFnc.strFmt_current(Program.s_clsCfg.m_strMaxCurrent), btnCurrent);
            SetPropText(strFormat_stability_pct(m_clsCF.m_dStabLevel, true), btnStability);
            SetPropText(Program.s_clsCfg.m_uiResTimLim.ToString() + " " + Program.s_clsLang.strGet_text(eLanguageID.SECONDS_ABBREV), btnStableTime); 
            SetProp(Program.s_clsCfg.m_bAutoPgmClose, 4, eControlProp.FP_IMAGE, pbxAutoPgmClose);
            SetProp(Program.s_clsCfg.m_bLastDigitPct, 4, eControlProp.FP_IMAGE, pbxLastDigitStability);
            SetProp(!Program.s_clsCfg.m_bLastDigitPct, 4, eControlProp.FP_IMAGE, pbxPctStability);
            SetPropText(Program.s_clsCfg.HeatRunDuration.ToString() + " " + Program.s_clsLang.strGet_text(eLanguageID.MINUTES), btnTestDuration);
            SetPropText(Program.s_clsCfg.HeatRunInterval.ToString() + " " + Program.s_clsLang.strGet_text(eLanguageID.SECONDS), btnInterval);
        }

        /// <summary>
        /// Replaces the first "%s" in the message with a winding name, then shows it as an info
        /// box. SEL_PHASE_FOR_TEST searches H, X, H1, X1, H2, X2, and SEL_NEXT_PHASE_FOR_TEST
        /// searches H2, X2, H1, X1, H, X. If no name is found, the placeholder stays in the text.
        /// For example, "Connect %s" with m_strHWinding2 set to "H2" becomes "Connect H2".
        /// </summary>
        private void vDisplay_next_test_msg(eLanguageID eID)
        {
            string strNextMsg = Program.s_clsLang.strGet_text(eID);
            string strWinding;
            int iOffset;

            if ((iOffset = strNextMsg.IndexOf("%s")) >= 0)
            {
                if (eID == eLanguageID.SEL_PHASE_FOR_TEST)
                {
                    if (m_clsCF.m_strHWinding != "")
                    {
                        strWinding = m_clsCF.m_strHWinding;
                    }
                    else if (m_clsCF.m_strXWinding != "")
                    {
                        strWinding = m_clsCF.m_strXWinding;
                    }
                    else if (m_clsCF.m_strHWinding1 != "")
                    {
                        strWinding = m_clsCF.m_strHWinding1;
                    }
                    else if (m_clsCF.m_strXWinding1 != "")
                    {
                        strWinding = m_clsCF.m_strXWinding1;
                    }
                    else if (m_clsCF.m_strHWinding2 != "")
                    {
                        strWinding = m_clsCF.m_strHWinding2;
                    }
                    else if (m_clsCF.m_strXWinding2 != "")
                    {
                        strWinding = m_clsCF.m_strXWinding2;
                    }
                    else
                    {
                        strWinding = "";
                    }
                }
                else if (eID == eLanguageID.SEL_NEXT_PHASE_FOR_TEST)
                {
                    if (m_clsCF.m_strHWinding2 != "")
                    {
                        strWinding = m_clsCF.m_strHWinding2;
                    }
                    else if (m_clsCF.m_strXWinding2 != "")
                    {
                        strWinding = m_clsCF.m_strXWinding2;
                    }
                    else if (m_clsCF.m_strHWinding1 != "")
                    {
                        strWinding = m_clsCF.m_strHWinding1;
                    }
                    else if (m_clsCF.m_strXWinding1 != "")
                    {
                        strWinding = m_clsCF.m_strXWinding1;
                    }
                    else if (m_clsCF.m_strHWinding != "")
                    {
                        strWinding = m_clsCF.m_strHWinding;
                    }
                    else if (m_clsCF.m_strXWinding != "")
                    {
                        strWinding = m_clsCF.m_strXWinding;
                    }
                    else
                    {
                        strWinding = "";
                    }
                }
                else
                {
                    strWinding = "";
                }

                if (strWinding != "")
                {
                    strNextMsg = strNextMsg.Substring(0, iOffset) + strWinding + strNextMsg.Substring(iOffset + 2);
                }
            }
            Program.eShowMsgBox(strNextMsg, MMessageBox.eMBMsgType.INFO, MMessageBox.eMBButtons.OK);
        }
        /// <summary>
        /// On each tick the focused Start or Start Ref Time button switches between blue on white
        /// and its original colours. ForeColor Black marks the off phase, so any other fore colour
        /// is treated as on and restored. Start Ref Time blinks only while enabled.
        /// </summary>
        private void timerButtonBlink_Tick(object sender, EventArgs e)
        {
            Button myButton = null;

            if (m_bBlinkButton)
            {
                if (btnStartRefTime.Focused)
                {
                    if (btnStartRefTime.Enabled)
                    {
                        myButton = btnStartRefTime;
                    }
                }
                else if (btnTest.Focused)
                {
                    myButton = btnTest;
                }
                else
                {
                    myButton = null;
                }
                if (myButton != null)
                {
                    if (myButton.ForeColor == Color.Black)
                    {
                        myButton.BackColor = Color.Blue;
                        myButton.ForeColor = Color.White;
                    }
                    else
                    {
                        myButton.BackColor = m_OrgBtnBackColor;
                        myButton.ForeColor = Color.Black;
                    }
                }
            }
        }
      
        /// <summary>
        /// Enables the given button and gives it focus.
        /// </summary>
        private void vEnable_focus_btn(Button btn)
        {
            bool bEnableBtn;

            if(btn == btnStartRefTime)
            {
                if (m_eSettingChg == eSettingChange.None)
                {
                    bEnableBtn = true;
                }
                else
                {
                    bEnableBtn = true;
                }
            }
            else
            {
                bEnableBtn = true;
            }
            if (bEnableBtn)
            {
                SetProp(true, 0, eControlProp.FP_ENABLE, btn);
                SetProp(true, 0, eControlProp.FP_FOCUS, btn);
            }
        }

        /// <summary>
        /// Shows the connecting text with one " ." per progress count. A count of 3 appends " . .
        /// .".
        /// </summary>
        public void vHandle_Enet_conn_event(System.Object obj, DorroNixConnEventArgs e)
        {
            string strMsg = Program.s_clsLang.strGet_text(eLanguageID.CONNECTING);
            for (int i = 0; i < e.m_iProgressCnt; i++)
            {
                strMsg += " .";
            }
            vDisplay_form_data(strMsg, eMTODataType.MRD_STATUS);
        }
        public void vRecord_dorronix_sts(System.Object obj, DorroNixStsEventArgs e)
        {
            clsLog.vLog(e.m_strLogMsg);
        }

        /// <summary>
        /// Pumps the message queue when the library asks. Clicks and timer ticks can then run, and
        /// re-enter handlers, while the library call is still in progress.
        /// </summary>
        public void vDo_Events(System.Object obj, DorroNixDoEventsEventArgs e)
        {
            Application.DoEvents();
        }
    }
}
