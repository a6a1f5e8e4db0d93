/*
 * Runs one measurement pass of a winding resistance test and routes each reading or status text to
 * the matching on-screen control. vMeasure first prepares state shared by the form, the
 * measurement object and the simulator: phases under test, first-resistance flags and winding
 * layout. It then blocks in either the firmware-flow or the C#-flow measurement call and
 * afterwards sets the test state and the Test, Repeat, Continue and Cancel buttons from the error
 * code, the tap position and the stop mode. vDisplay_form_data maps a data type to a text box,
 * button or label from the phase or winding under test. It either writes the text at once or, off
 * the UI thread, hands the chosen fields to SetText through Invoke, and SetText repeats the write
 * on the UI thread with extra per-type handling. txtbxGet_text_field_for_bb4m picks the
 * break-before-make field from the phase and row.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DorroNix;
using Microsoft.Win32;
using MMessageBox;    
 

namespace PelroTo
{
    public partial class frmExtTest : System.Windows.Forms.Form
    {
        /// <summary>
        /// Runs one measurement of the current phase or tap and leaves the form ready for the next
        /// user action. The order matters: the flags and result-object fields set before the
        /// measure call describe this pass, and everything after the call reads eErr and the
        /// tested-phase state to decide buttons and test state. m_bTestingPhase is raised here and
        /// lowered later, either by an error or when no further tap follows.
        /// </summary>
        private void vMeasure()
        {
            DorroNix.eError eErr = eError.ERR_NONE;
            m_bTestingPhase = true;
            // Records ERR_NONE at the start of the pass; if the measurement fails, the real code
            // is recorded again further down once it is known.
            vRecord_error(eError.ERR_NONE);
            
            // A state already at TS_FINISH means the loop of phases is complete, so this pass is
            // flagged as the last measurement before the measure call runs.
            if (m_etsTestState == eTestState.TS_FINISH)  // the loop test done, so the last measurement
            {
                m_bLastMeasurement = true; // keep this here before m_clsMeasRes.iMeasure_FW()
            }

            m_clsMeasRes.m_strConnection = m_clsCF.m_strVectorGroup;

            // save the tap index tested
            if ( m_clsDF.m_iNumTaps != 0) {
                int unused = (m_clsDF.m_iNumTaps);
            }

            // Test part values 1 to 3 select the phase on each side, and a phase index used on
            // either the H or the X side gets the configured transition sensitivity. Example: H
            // part 2 with X part 0 sets only m_uiBreakB4MakeSensitivity2; H 1 with X 3 sets
            // sensitivities 1 and 3.
            if ((m_iTestPartH == 1) || (m_iTestPartX == 1))
            {
                m_clsDF.m_uiBreakB4MakeSensitivity1 = Program.s_clsCfg.m_uiBkB4MkTransSens;
            }
            if ((m_iTestPartH == 2) || (m_iTestPartX == 2))
            {
                m_clsDF.m_uiBreakB4MakeSensitivity2 = Program.s_clsCfg.m_uiBkB4MkTransSens;
            }
            if ((m_iTestPartH == 3) || (m_iTestPartX == 3))
            {
                m_clsDF.m_uiBreakB4MakeSensitivity3 = Program.s_clsCfg.m_uiBkB4MkTransSens;
            }

            // The remote test lamp is scheduled for every model except MODEL_MTO_250, which
            // handles its lamp in the error path below.
            if (Program.s_eMTOModel != eMTOModel.MODEL_MTO_250)
            {
                Program.clsRW.iSchedule_remote_test_lamp(2, 700, 0, 0);
            }

            // tell the simulator which phases to simulate
            clsLibMain.s_clsSim.m_iTestPartH = m_iTestPartH;
            // The simulator gets the same phase and winding selections so that a simulated run
            // produces data for the same fields as a real one.
            clsLibMain.s_clsSim.m_iTestPartX = m_iTestPartX;
            clsLibMain.s_clsSim.m_iTestPartWinding2H = m_iTestPartWinding2H;
            clsLibMain.s_clsSim.m_iTestPartWinding2X = m_iTestPartWinding2X;

            // if the xfrmr is not charged the save the test phase under test
            if (Program.m_bXfrmrCharged == false)
            {
                m_iPhaseUnderTestH = m_iTestPartH;
                m_iPhaseUnderTestX = m_iTestPartX;
            }

            // All first-resistance flags are cleared, then a flag is pre-set to true for every
            // winding this test does not include, so only the windings actually measured stay
            // pending. Example: with m_b2HWindings false and m_uXTestWindings 0, the H winding-2
            // and X flags start true and only H and X winding 2 wait for a first reading.
            m_bGotFirstResistanceHWinding2 = false;
            m_bGotFirstResistanceXWinding2 = false;
            m_bGotFirstResistanceX = false;
            m_bGotFirstResistanceH = false;
            m_bGotAllFirstResistances = false;

            if (m_b2HWindings == false)
                m_bGotFirstResistanceHWinding2 = true;
            if (m_b2XWindings == false)
                m_bGotFirstResistanceXWinding2 = true;
            if (m_uXTestWindings == 0)
                m_bGotFirstResistanceX = true;
            if (m_uHTestWindings == 0)
                m_bGotFirstResistanceH = true;

            // The winding layout and last-digit setting are handed to the measurement object
            // before the measure call, so the call works with this pass's settings.
            m_clsMeasRes.m_b2HWindings = m_b2HWindings;
            m_clsMeasRes.m_b2XWindings = m_b2XWindings;
            m_clsMeasRes.m_b2WindingsAtOnce = m_b2WindingsAtOnce;

            m_clsMeasRes.m_bLastDigitPct = m_clsCF.m_bLastDigitPct;

            // These two flags are reset before each measurement so that a start or error seen in a
            // previous pass does not carry over.
            m_bTestStarted = false;
            m_bPhaseTestedWithError = false;

            // The break-before-make disable setting is sent to the hardware before measuring, and
            // the error and last-measurement paths below send false again.
            Program.clsRW.vDisable_BB4M(m_bDisableBB4M);

            // Program.s_bUseFW selects between the firmware test flow and the C# test flow; both
            // return an eError, and whichever path runs, eErr drives the rest of the method.
            if (Program.s_bUseFW) // use test flow Firmware.
            {
                eErr = m_clsMeasRes.iMeasure_FW();
            }
            else                // a  use test flow  in C-code
                eErr = m_clsMeasRes.iMeasure();   // this blocs while phase under test is being measured, including the soft break before make

            // Break-before-make instances are saved straight after the measurement, before the
            // error check, so they are stored on both good and failed passes.
            vSave_bbrm_instances();

            // in the discharge only do not clear the old traces/data point or the next graph data 
            if (!m_clsMeasRes.m_bDischargeOnly)
            {
                vGraph_data();
            }

            // Error handling splits two ways: a hard break-before-make current error ends in a
            // forced save with the Test button disabled, and any other error marks the
            // measurements bad and lets the user retest.
            if (eErr != eError.ERR_NONE)
            {
                vRecord_error(eErr);
               
                // Hard break-before-make: the Test button is disabled and the timer stopped, the
                // I/O layer is told to stop checking, the soft and hard break-before-make flags
                // are reset on the device, and results are saved while a status animation runs.
                if (eErr == eError.ERR_HW_I_BRK_B4_MAKE)
                {
                    clsLog.vLog("Hard BB4M: disable test button.");
                    SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                    SetProp(false, 0, eControlProp.FP_FOCUS, btnTest);

                    m_bStopTimer = true;
                    Program.s_clsIO.iCheck_break_b4_make(false);
                    ushort sts;
                    // The status word returned by iSend_IAM is not examined here.
                    Program.s_clsIO.iSend_IAM(true, out sts);
                    clsLog.vLog("Reset the Soft break before make flag.");

                    ushort usBB4MresistivityPass;
                    // The two calls differ only in the first argument, and the surrounding log
                    // lines pair false with the soft flag reset and true with the hard flag reset;
                    // the pass value written to usBB4MresistivityPass is not used.
                    Program.s_clsIO.iGet_break_before_make(false, true, out usBB4MresistivityPass);
                    clsLog.vLog("Reset the Hard break before make flag.");
                    Program.s_clsIO.iGet_break_before_make(true, true, out usBB4MresistivityPass);

                    // Results are saved here directly, and m_bSaveResults is cleared right after
                    // the save.
                    vSave_results();
                    m_bSaveResults = false;
                    int iSecondsHoldSaveText;
                    // Each step of the loop below sleeps 500 ms, so the Saving Results text is
                    // held for 4 × 500 = 2000 ms on real hardware and 2 × 500 = 1000 ms in
                    // simulate mode.
                    if (m_clsCF.m_iSimulateMode == 0)
                    {
                        iSecondsHoldSaveText = 4;
                    }
                    else
                        iSecondsHoldSaveText = 2;

                    string strSaveBase;
                    string strSave;
                    FieldToUpdate fldUpd;

                    // Only lbl is set, so SetText takes its label branch and writes lblStatus;
                    // FieldToUpdate is a struct, so every field must be assigned before use.
                    fldUpd.lbl = lblStatus;   // label to update = status message field
                    fldUpd.btn = null;
                    fldUpd.txtbx = null;
                    fldUpd.txtbx1 = null;

                    SetFont(fntCreate_status_font( c_fLargeFont), lblStatus);

                    strSaveBase = Program.s_clsLang.strGet_text(eLanguageID.SAVING_RESULTS) + " ";
                    strSave = strSaveBase;
                    
                    SetText(strSave, eMTODataType.MRD_STATUS, fldUpd); // display Save Results on process

                    SetColorProp(m_OrgStatusBackColor, eControlProp.FP_BACKCOLOR, lblStatus);
                    SetColorProp(System.Drawing.Color.Black, eControlProp.FP_FORECOLOR, lblStatus);          
                    // The UI thread sleeps inside this method, so Application.DoEvents is what
                    // lets the form repaint the status text before and between the sleeps; without
                    // it the text would appear only after the loop ends.
                    Application.DoEvents(); 
                    // Each step appends one dot. Example with 4 steps: the label shows the base
                    // text, then base ".", "..", "...", "....".
                    for (int i = 0; i < iSecondsHoldSaveText; i++)
                    {
                        System.Threading.Thread.Sleep(500); // msec
                        strSave += ".";
                        
                        SetText(strSave, eMTODataType.MRD_STATUS, fldUpd); // display Save Results on process
                        
                        Application.DoEvents(); 
                    }

                    // A button-only FieldToUpdate sends SetText to its button branch, where
                    // MRD_TEST_BUTTON text may be swapped for the remote-save prompt.
                    FieldToUpdate fldUpd1;
                    fldUpd1.lbl = null;
                    fldUpd1.btn = btnTest;
                    fldUpd1.txtbx = null;
                    fldUpd1.txtbx1 = null;
                    SetText(Program.s_clsLang.strGet_text(eLanguageID.TEST), eMTODataType.MRD_TEST_BUTTON, fldUpd1);
                    
                    // After the forced save the lead connection form is skipped, Cancel is
                    // relabelled Exit, the cancel flag is cleared, and the error is shown last so
                    // it replaces the saving message.
                    m_bSkipLeadConnectionForm = true;
                    SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);
                    Program.m_bCancelTest = false;
                    vDisplay_error(eErr, false);
                }
                else
                {
                    // For any other error, the state in which the error happened is kept in
                    // m_eTestStateErr before the state is possibly moved to TS_FINISH below, and
                    // the readings of this pass are marked bad.
                    m_eTestStateErr = m_etsTestState;
                    vDisplay_error(eErr, false);
                    vMark_measurements_bad();
                    if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                    {
                        // test error, kill the test light
                        Program.clsRW.iSchedule_remote_test_lamp(5, 0, 0, 0);
                    }

                    if (Program.bIs_MTO250() && (eErr == eError.ERR_HW_I_BRK_B4_MAKE))
                    {
                        Program.clsRW.eSet_LTC_lamp(DorroNix.clsHWIO.eRemoteLampStates.ERROR_FLASH);
                    }
                    m_bTestingPhase = false;
                    // Without stop mode the test is finished on error; the Test button stays
                    // enabled so the same phase can be retested.
                    if (!Program.s_bUseStop)
                    {
                        m_etsTestState = eTestState.TS_FINISH;
                    }
                    SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);  // no next phase to test, but they still can retest it in case the error was random

                    // An aborted test or a low-voltage or not-high-enough current error limits
                    // further testing: without stop mode Repeat and Continue are both disabled,
                    // while in stop mode they follow the tap position below.
                    if (m_bTestAborted || (eErr == eError.ERR_VOLT_TOO_LOW) || (eErr == eError.ERR_VOLT_TOO_LOW) ||
                        (eErr == eError.ERR_HW_I_BRK_B4_MAKE) || (eErr == eError.ERR_HW_I_NOT_HIGH_ENOUGH))
                    {
                        if (!Program.s_bUseStop)
                        {
                            SetProp(false, 0, eControlProp.FP_ENABLE, btnRepeat);         // on an error, turn these off
                            SetProp(false, 0, eControlProp.FP_ENABLE, btnContinue);       // on an error, turn these off
                        }
                        else
                        {
                            // Continue is enabled only when there is a later tap and the tap side
                            // still has untested phases. Example: 5 taps at index 2 gives 2 < 4,
                            // so Continue depends on the phase check; at index 4 it is disabled.
                            if ((m_clsCF.m_iNumTaps > 1) && (m_iTapIndex < m_clsCF.m_iNumTaps - 1))
                            {
                                if ((m_clsCF.m_bTapSideH && (!bAre_all_H_phases_tested())) ||
                                    ((!m_clsCF.m_bTapSideH) && (!bAre_all_X_phases_tested())))
                                {
                                    SetProp(true, 0, eControlProp.FP_ENABLE, btnContinue);
                                }
                                else
                                {
                                    SetProp(false, 0, eControlProp.FP_ENABLE, btnContinue);       // on an error, turn these off
                                }
                            }
                            else
                                SetProp(false, 0, eControlProp.FP_ENABLE, btnContinue);       // on an error, turn these off
                            
                            // Repeat needs a multi-tap test past the first tap. Example: 3 taps at
                            // index 0 disables it, at index 1 enables it.
                            if ((m_clsCF.m_iNumTaps > 1) && ((m_iTapIndex > 0)))
                                SetProp(true, 0, eControlProp.FP_ENABLE, btnRepeat);
                            else
                                SetProp(false, 0, eControlProp.FP_ENABLE, btnRepeat);
                        }
                        // In the firmware flow a low-voltage or insufficient-current error
                        // relabels Cancel as Exit.
                        if (Program.s_bUseFW && ((eErr == eError.ERR_VOLT_TOO_LOW) || (eErr == eError.ERR_HW_I_NOT_HIGH_ENOUGH)))
                        {
                            SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);
                        }                        
                    }
                    else
                    {
                        // Errors outside the list above enable both Repeat and Continue so the
                        // user can retry or move on.
                        SetProp(true, 0, eControlProp.FP_ENABLE, btnRepeat);          // no next phase to test, but they still can retest it in case the error was random
                        SetProp(true, 0, eControlProp.FP_ENABLE, btnContinue);        // no next phase to test, but they still can retest it in case the error was random
                    }
                }
                // After any error, break-before-make is re-enabled both on the form side and on
                // the hardware.
                vDisable_BB4M(false);                // let it run forever
                Program.clsRW.vDisable_BB4M(false);  // let it run forever
            }
            
            // a good measurement was taken
            if ((eErr == eError.ERR_NONE) && (!Program.m_bCancelTest))
            {
                vSet_phase_tested();  // uses the global - Must be set prior to iccDisplayTTR because iccDisplayTTR refers to it
                // Once every phase is tested, the C# flow discharges a charged transformer itself,
                // while the firmware flow only clears the charged flag; the tap data is shown and
                // the state moves to TS_FINISH as the last measurement.
                bool bAllPhasesTested = bAre_all_phases_tested();
                Program.s_bAtLeastOnePhaseTested = true;
                if (bAllPhasesTested)
                {
                    if (!Program.s_bUseFW)
                    {
                        if (Program.m_bXfrmrCharged == true)
                            Program.clsFnc.iDischarge();
                    }
                    else
                        Program.m_bXfrmrCharged = false;
                    vDisplay_tap_data(m_iTapIndex);
                    vReset_active_text_fields(true);
                    m_etsTestState = eTestState.TS_FINISH;
                    m_bLastMeasurement = true;
                }
                // With the transformer discharged the status line is blanked; while it is still
                // charged, the resistance status message is written with the MRD_STATUS_TEST type.
                if (Program.m_bXfrmrCharged == false)
                { 
                    vDisplay_form_data(" ", eMTODataType.MRD_STATUS);
                }
                else
                {
                    // this is because the 'good reading' message is seen after the button states are set
                    vDisplay_form_data(m_strMeasResisStsMsg, eMTODataType.MRD_STATUS_TEST);
                }
            }

            // The testing-phase flag drops for a single-tap test, on the last tap, or in
            // discharge-only mode. Example: 3 taps at index 2 gives 2 >= 2, so the flag is
            // cleared.
            if ((m_clsCF.m_iNumTaps < 2)          || 
                ((m_iTapIndex >= m_clsCF.m_iNumTaps - 1)) || m_clsMeasRes.m_bDischargeOnly )  // if discharge only, must go to next tap   
            {
                m_bTestingPhase = false;
            }
            
            // This runs after the error branch, so in a multi-tap discharge-only pass it
            // re-enables Repeat and Continue even if an error disabled them.
            if ((m_clsCF.m_iNumTaps > 1) && (m_clsMeasRes.m_bDischargeOnly))
            {
                SetProp(true, 0, eControlProp.FP_ENABLE, btnRepeat);        
                SetProp(true, 0, eControlProp.FP_ENABLE, btnContinue); 
            }

            if (Program.clsTD.m_clsRACurrent == null)
            { // only check when it's the mto measurement
                vEnable_buttons(true, btnTest);  
            }

            // Without stop mode, a single-tap test or any result other than a hard
            // break-before-make error updates the Test button from the state (forced to TS_FINISH
            // on cancel); a hard break-before-make error on a multi-tap test instead moves the
            // state to TS_NEXT_TAP_TEST without touching the button.
            if (!Program.s_bUseStop)
            {
                if ((m_clsCF.m_iNumTaps == 1) || ((m_clsCF.m_iNumTaps > 1) && (eErr != eError.ERR_HW_I_BRK_B4_MAKE)))
                {
                    if (Program.m_bCancelTest)
                    {
                        m_etsTestState = eTestState.TS_FINISH;
                    }
                    vSet_test_button(m_etsTestState);
                }
                else if ((m_clsCF.m_iNumTaps > 1) && (eErr == eError.ERR_HW_I_BRK_B4_MAKE))
                {
                    // on Rbreak error, go to the next tap
                    m_etsTestState = eTestState.TS_NEXT_TAP_TEST;
                }
            }

            // After the last measurement, break-before-make is re-enabled and the data file status
            // is set to the complete value, which also marks m_bLastMeasurementComplete.
            if (m_bLastMeasurement)
            {
                vDisable_BB4M(false);
                Program.clsRW.vDisable_BB4M(false);
                m_clsDF.m_easStatus = clsDataFile.eActionStatus.COMLETE;
                m_bLastMeasurementComplete = true;
            }
            // On cancel, break-before-make is re-enabled locally and the DisableBB4M command is
            // sent with argument 0, which the status log describes as enabling break before make.
            if (Program.m_bCancelTest)
            {
                vDisable_BB4M(false);
                vAdd_test_status("Send enable break before make");
                Program.s_clsIO.iSend_cmd("DisableBB4M", 0);
            }
        }

        // -------- vMeasure and all related methods -------------
        // -------- vMeasure and all related methods -------------
        #region vMeasure_Related

        #region Control_Form_Fields
        private void SetText(string text, eMTODataType eDataType, FieldToUpdate fldUpd)
        {  
            
            // Fields are tried in the order text box, then button, then label, and only the first
            // non-null one is written. Called from a worker thread, the method re-invokes itself
            // through this.Invoke with the same arguments, and the second call runs on the UI
            // thread and takes the else branch.
            if (fldUpd.txtbx != null)
            {
                if (fldUpd.txtbx.InvokeRequired)
                {
                    SetTextCallback d = new SetTextCallback(SetText);
                    this.Invoke(d, new object[] { text, eDataType, fldUpd });                
                }
                else
                {
                    // txtbx1 is set when one reading belongs in two boxes, for example the current
                    // shown in both the H and X fields.
                    fldUpd.txtbx.Text = text;
                    if (fldUpd.txtbx1 != null)
                    {
                        fldUpd.txtbx1.Text = text;
                    }

                    // Tap number and description are also written to the H or X tap field chosen
                    // by m_clsCF.m_bTapSideH.
                    if (eDataType == eMTODataType.MRD_TAP_NUMBER)
                    {
                        if (m_clsCF.m_bTapSideH)
                            m_txtHNum.Text = text;
                        else
                            m_txtXNum.Text = text;
                    }
                    else if (eDataType == eMTODataType.MRD_TAP_DESCRIPTION)
                    {
                        if (m_clsCF.m_bTapSideH)
                            m_txtHTap.Text = text;
                        else
                            m_txtXTap.Text = text;
                    }
                    else if ((eDataType == eMTODataType.MRD_BB4M_SHORT_H) || (eDataType == eMTODataType.MRD_BB4M_SHORT_X))
                    {
                        // Short break-before-make results are shown blinking and long ones solid,
                        // both handled by the helpers named here.
                        vBlink_break_before_make(text, eDataType);
                    }
                    else if ((eDataType == eMTODataType.MRD_BB4M_LONG_H) || (eDataType == eMTODataType.MRD_BB4M_LONG_X))
                    {
                        vSet_bb4m_solid(text, eDataType);
                    }
                    else if (eDataType == eMTODataType.MRD_TEST_BUTTON)
                    {
                        if ( (text == Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS)) && 
                              (Program.s_clsIO.m_b250HaveRemote) && (Program.m_bXfrmrCharged == true) )
                        { 
                            text = Program.s_clsLang.strGet_text(eLanguageID.PRESS_REMOTE_TO_SAVE);
                        } 
                    }
                    else if ((eDataType == eMTODataType.MRD_RH) || (eDataType == eMTODataType.MRD_RX))
                    {
                        // For resistance readings the H or X title label is rebuilt with the unit.
                        // Example: MRD_RX with MILLI_OHMS gives the measured-resistance text
                        // followed by " (" plus the mohm text plus ")". Because FieldToUpdate is a
                        // struct passed by value, setting lbl here changes only this call's copy.
                        clsMMath.eMeasurementUnits eUnits;
                        if (eDataType == eMTODataType.MRD_RH)
                        {
                            eUnits = m_emuRH;
                            fldUpd.lbl = lblRHTitle;
                        }
                        else if (eDataType == eMTODataType.MRD_RX)
                        {
                            eUnits = m_emuRX;
                            fldUpd.lbl = lblRXTitle;
                        }
                        else
                            eUnits = clsMMath.eMeasurementUnits.NONE;
                        
                        if(eUnits != clsMMath.eMeasurementUnits.NONE)
                        {
                            fldUpd.lbl.Text = Program.s_clsLang.strGet_text(eLanguageID.MEASURED_RESISTANCE);
                            if (eUnits == clsMMath.eMeasurementUnits.MICRO_OHMS)
                            {
                                fldUpd.lbl.Text += " (" + Program.s_clsLang.strGet_text(eLanguageID.UOHM) + ")";
                            }
                            else if (eUnits == clsMMath.eMeasurementUnits.MILLI_OHMS)
                            {
                                fldUpd.lbl.Text += " (" + Program.s_clsLang.strGet_text(eLanguageID.MOHM) + ")";
                            }
                            else
                            {
                                fldUpd.lbl.Text += " (" + Program.s_clsLang.strGet_text(eLanguageID.OHM) + ")";
                            }
                        }                        
                    }
                }

            }
            else
            {
                // Button branch: when a remote is present and the transformer is charged, the Save
                // Results caption is replaced by the press-remote-to-save prompt before it is
                // written.
                if (fldUpd.btn != null)
                {
                    if (fldUpd.btn.InvokeRequired)
                    {
                        SetTextCallback d = new SetTextCallback(SetText);
                        this.Invoke(d, new object[] { text, eDataType, fldUpd });
                    }
                    else
                    {
                        if ((eDataType == eMTODataType.MRD_TEST_BUTTON) &&
                            (text == Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS)) &&
                            (Program.s_clsIO.m_b250HaveRemote) && (Program.m_bXfrmrCharged == true))
                        {
                            text = Program.s_clsLang.strGet_text(eLanguageID.PRESS_REMOTE_TO_SAVE);
                        }
                        fldUpd.btn.Text = text;
                    }

                }
                else
                { // status label update
                    // Label branch: the status and title labels are written through
                    // vDisplay_label_text, which also receives the data type.
                    if (fldUpd.lbl != null)
                    {
                        if (fldUpd.lbl.InvokeRequired)
                        {
                            SetTextCallback d = new SetTextCallback(SetText);
                            this.Invoke(d, new object[] { text, eDataType, fldUpd });
                        }
                        else
                        {
                            vDisplay_label_text(text, eDataType, fldUpd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the data type to the controls that show it, then writes the text. Phase and winding
        /// selections from m_iTestPart* decide which of the three H or X boxes is used, and
        /// m_bFieldHasData records which of the six boxes (0 to 2 for H, 3 to 5 for X) received
        /// data.
        /// </summary>
        public void vDisplay_form_data(String strData, eMTODataType eDataType)
        {
            // All four targets start null; a data type matched by no branch, or a phase value
            // outside the handled cases, leaves them null, and nothing is written.
            FieldToUpdate fldUpd;
            fldUpd.btn = null;
            fldUpd.lbl = null;
            fldUpd.txtbx = null;
            fldUpd.txtbx1 = null;

            // The current goes to the H box, the X box or both, depending on which sides the
            // transformer config has and which sides have a phase under test.
            if (eDataType == eMTODataType.MRD_I)
            {
                if (Program.clsTD.m_xfmrCfgData.m_bXSide && Program.clsTD.m_xfmrCfgData.m_bHSide)
                {
                    if (((m_iTestPartH > 0) && (m_iTestPartX > 0)))
                    {
                        fldUpd.txtbx = m_txtHI;
                        fldUpd.txtbx1 = m_txtXI;
                    }
                    else if (m_iTestPartH > 0)
                    {
                        fldUpd.txtbx = m_txtHI;
                    }
                    else if (m_iTestPartX > 0)
                    {
                        fldUpd.txtbx = m_txtXI;
                    }
                }
                else if (Program.clsTD.m_xfmrCfgData.m_bXSide)
                {
                    fldUpd.txtbx = m_txtXI;
                }
                else if (Program.clsTD.m_xfmrCfgData.m_bHSide)
                {
                    fldUpd.txtbx = m_txtHI;
                }
            }
            else if (eDataType == eMTODataType.MRD_RH)
            {
                // H phase 1, 2 and 3 map to m_txtRh, m_txtRh1 and m_txtRh2 and set
                // m_bFieldHasData[0..2]; phase 0 leaves no target.
                if (m_iTestPartH == 1)
                {
                    fldUpd.txtbx = m_txtRh;
                    m_bFieldHasData[0] = true;
                }
                else if (m_iTestPartH == 2)
                {
                    fldUpd.txtbx = m_txtRh1;
                    m_bFieldHasData[1] = true;
                }
                else if (m_iTestPartH == 3)
                {
                    fldUpd.txtbx = m_txtRh2;
                    m_bFieldHasData[2] = true;
                }
            }
            else if (eDataType == eMTODataType.MRD_RH_WINDING_2)
            {
                // For the second H winding, every value other than 1 or 2, including 0, selects
                // m_txtRh2 and index 2.
                if (m_iTestPartWinding2H == 1)
                {
                    fldUpd.txtbx = m_txtRh;
                    m_bFieldHasData[0] = true;
                }
                else if (m_iTestPartWinding2H == 2)
                {
                    fldUpd.txtbx = m_txtRh1;
                    m_bFieldHasData[1] = true;
                }
                else
                {
                    fldUpd.txtbx = m_txtRh2;
                    m_bFieldHasData[2] = true;
                }
            }
            else if ((eDataType == eMTODataType.MRD_RH_SETTLE) || (eDataType == eMTODataType.MRD_EXT_RH_SETTLE) ||
                     (eDataType == eMTODataType.MRD_RH_SETTLE_WINDING_2) || (eDataType == eMTODataType.MRD_EXT_RH_SETTLE_WINDING_2))
            {
                // On MODEL_MTO_250 with two X windings the H stability value is shown in the X
                // stability box, because both windings there belong to the X side.
                if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && m_b2XWindings == true)
                {
                    fldUpd.txtbx = m_txtRxStability;
                }
                else
                {
                    fldUpd.txtbx = m_txtRhStability;
                }
            }
            else if ((eDataType == eMTODataType.MRD_EXT_RH_SETTLED) ||
                    (eDataType == eMTODataType.MRD_EXT_RH_SETTLED_WINDING_2))
            {
                // A settled result colours the stability box; with auto data recording, the
                // measurement stops once both sides show the settled colour, and a side with no
                // phase under test counts as settled. Example: H part 0, so bH is true and the
                // stop happens as soon as the X box is settled.
                if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && m_b2XWindings == true)
                { 
                    fldUpd.txtbx = m_txtRxStability;
                    SetProp(true, 0, eControlProp.FP_BACKCOLOR_SETTLED, m_txtRxStability);
                    if (m_bAutoDataRecord == true)
                    {
                        bool bH = false; bool bX = false;
                        if (m_iTestPartH > 0)
                        {
                            if (m_txtRhStability.BackColor == c_RSettledColor)
                                bH = true;
                        }
                        else
                        {
                            bH = true;
                        }

                        if (m_txtRxStability.BackColor == c_RSettledColor)
                            bX = true;

                        if (bH)
                        {
                            if (bX)
                            { 
                                m_bMeasResistancesSettled = true;
                                vStop_resistance_measurement(false);
                            }
                        }
                    }
                }    
                else
                {                    
                    // In this layout the H box was just coloured, so bH follows its colour, and bX
                    // is true when no X phase is under test.
                    fldUpd.txtbx = m_txtRhStability;
                    SetProp(true, 0, eControlProp.FP_BACKCOLOR_SETTLED, m_txtRhStability);
                    if (m_bAutoDataRecord == true)
                    {
                        bool bH = false; bool bX = false;
                        if (m_txtRhStability.BackColor == c_RSettledColor)
                            bH = true;

                        if (m_iTestPartX > 0)
                        {
                            if (m_txtRxStability.BackColor == c_RSettledColor)
                                bX = true;
                        }
                        else
                        {
                            bX = true;
                        }

                        if (bH)
                        {
                            if (bX)
                            {
                                m_bMeasResistancesSettled = true;
                                vStop_resistance_measurement(false);
                            }
                        }
                    }                   
                }
            }
            else if ((eDataType == eMTODataType.MRD_EXT_RH_NOT_SETTLED) ||
                     (eDataType == eMTODataType.MRD_EXT_RH_NOT_SETTLED_WINDING_2))
            {
                // A not-settled result resets the stability box to its normal back colour, which
                // clears a settled marking from an earlier reading.
                if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && m_b2XWindings == true)
                {                    
                    fldUpd.txtbx = m_txtRxStability;
                    SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRxStability);
                }
                else
                {                    
                    fldUpd.txtbx = m_txtRhStability;
                    SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRhStability);
                }
            }
            else if (eDataType == eMTODataType.MRD_RX)
            {
                // On MODEL_MTO_250 with two H windings, X-type readings go into the H boxes chosen
                // by m_iTestPartWinding2H, mirroring the H-side layout swap above.
                if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && m_b2HWindings == true)
                {
                    if (m_iTestPartWinding2H == 1)
                    {
                        fldUpd.txtbx = m_txtRh;
                        m_bFieldHasData[0] = true;
                    }
                    else if (m_iTestPartWinding2H == 2)
                    {
                        fldUpd.txtbx = m_txtRh1;
                        m_bFieldHasData[1] = true;
                    }
                    else
                    {
                        fldUpd.txtbx = m_txtRh2;
                        m_bFieldHasData[2] = true;
                    }
                }
                else if (m_iTestPartX == 1)
                {
                    // X phases 1 to 3 map to m_txtRx, m_txtRx1 and m_txtRx2 and set
                    // m_bFieldHasData[3..5]; each write is also logged with the value.
                    fldUpd.txtbx = m_txtRx;
                    m_bFieldHasData[3] = true;
                    clsLog.vLog("**** vDisplay_form_data: MRD_RX = " + strData);
                }
                else if (m_iTestPartX == 2)
                {
                    fldUpd.txtbx = m_txtRx1;
                    m_bFieldHasData[4] = true;
                    clsLog.vLog("**** vDisplay_form_data: MRD_RX1 = " + strData);
                }
                else if (m_iTestPartX == 3)
                {
                    fldUpd.txtbx = m_txtRx2;
                    m_bFieldHasData[5] = true;
                    clsLog.vLog("**** vDisplay_form_data: MRD_RX2 = " + strData);
                }
            }
            else if (eDataType == eMTODataType.MRD_RX_WINDING_2)
            {
                // For the second X winding only values 1 to 3 are mapped; 0 leaves no target.
                if (m_iTestPartWinding2X == 1)
                {
                    fldUpd.txtbx = m_txtRx;
                    m_bFieldHasData[3] = true;
                    clsLog.vLog("**** vDisplay_form_data 2: MRD_RX = " + strData);
                }
                else if (m_iTestPartWinding2X == 2)
                {
                    fldUpd.txtbx = m_txtRx1;
                    m_bFieldHasData[4] = true;
                    clsLog.vLog("**** vDisplay_form_data 2: MRD_RX1 = " + strData);
                }
                else if (m_iTestPartWinding2X == 3)
                {
                    fldUpd.txtbx = m_txtRx2;
                    m_bFieldHasData[5] = true;
                    clsLog.vLog("**** vDisplay_form_data 2: MRD_RX2 = " + strData);
                }
            }
            else if ((eDataType == eMTODataType.MRD_RX_SETTLE) || (eDataType == eMTODataType.MRD_EXT_RX_SETTLE) ||
                     (eDataType == eMTODataType.MRD_RX_SETTLE_WINDING_2) || (eDataType == eMTODataType.MRD_EXT_RX_SETTLE_WINDING_2))
            {
                // Mirror of the H stability handling: with two H windings on MODEL_MTO_250, X
                // stability is shown in the H stability box.
                if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && m_b2HWindings == true)
                {
                    fldUpd.txtbx = m_txtRhStability;
                }
                else
                {
                    fldUpd.txtbx = m_txtRxStability;
                }
            }
            else if ((eDataType == eMTODataType.MRD_EXT_RX_SETTLED) ||
                     (eDataType == eMTODataType.MRD_EXT_RX_SETTLED_WINDING_2))
            {
                // Same settle logic as the H case with the sides swapped: the box just coloured
                // decides one side, and a side with no phase under test counts as settled.
                if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && m_b2HWindings == true)
                {
                    fldUpd.txtbx = m_txtRhStability;
                    SetProp(true, 0, eControlProp.FP_BACKCOLOR_SETTLED, m_txtRhStability);
                    if (m_bAutoDataRecord == true)
                    {
                        bool bH = false; bool bX = false;
                        if (m_txtRhStability.BackColor == c_RSettledColor)
                            bH = true;

                        if (m_iTestPartX > 0)
                        {
                            if (m_txtRxStability.BackColor == c_RSettledColor)
                                bX = true;
                        }
                        else
                        {
                            bX = true;
                        }

                        if (bH)
                        {
                            if (bX)
                            {  
                                m_bMeasResistancesSettled = true;
                                vStop_resistance_measurement(false);
                            }
                        }
                    }
                }
                else
                {
                    fldUpd.txtbx = m_txtRxStability;
                    SetProp(true, 0, eControlProp.FP_BACKCOLOR_SETTLED, m_txtRxStability);
                    if (m_bAutoDataRecord == true)
                    {
                        bool bH = false; bool bX = false;

                        if (m_iTestPartH > 0)
                        {
                            if (m_txtRhStability.BackColor == c_RSettledColor)
                                bH = true;
                        }
                        else
                        {
                            bH = true;
                        }

                        if (m_txtRxStability.BackColor == c_RSettledColor)
                            bX = true;

                        if (bH)
                        {
                            if (bX)
                            {  
                                m_bMeasResistancesSettled = true;
                                vStop_resistance_measurement(false);
                            }
                        }
                    }
                }
            }
            else if ((eDataType == eMTODataType.MRD_EXT_RX_NOT_SETTLED) ||
                     (eDataType == eMTODataType.MRD_EXT_RX_NOT_SETTLED_WINDING_2))
            {
                // Not-settled X results reset the back colour of whichever stability box the
                // layout uses.
                if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) && m_b2HWindings == true)
                {
                    fldUpd.txtbx = m_txtRhStability;
                    SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRhStability);
                }
                else
                {
                    fldUpd.txtbx = m_txtRxStability;
                    SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRxStability);
                }
            }
            else if (eDataType == eMTODataType.MRD_TEST_BUTTON)
            {
                fldUpd.btn = btnTest;
            }
            else if (eDataType == eMTODataType.MRD_ERROR)
            {
                fldUpd.lbl = lblStatus;
            }
            else if(eDataType == eMTODataType.MRD_STATUS 
                 || eDataType == eMTODataType.MRD_STATUS_TEST 
                 || eDataType == eMTODataType.MRD_STATUS_BLINK)
            {
                fldUpd.lbl = lblStatus;
            }
            else if (eDataType == eMTODataType.MRD_TAP_NUMBER)
            {
                if (m_clsCF.m_bTapSideH)
                    fldUpd.txtbx = m_txtHNum;
                else
                    fldUpd.txtbx = m_txtXNum;
            }
            else if (eDataType == eMTODataType.MRD_TAP_DESCRIPTION)
            {               
                if (m_clsCF.m_bTapSideH)
                    fldUpd.txtbx = m_txtHTap;
                else
                    fldUpd.txtbx = m_txtXTap;
            }
            else if ((eDataType == eMTODataType.MRD_BB4M_PASS_H) || (eDataType == eMTODataType.MRD_BB4M_PASS_X))
            {               
                // All break-before-make types share one lookup that chooses the box from phase and
                // row.
                fldUpd.txtbx = txtbxGet_text_field_for_bb4m(eDataType);
            }
            else if ((eDataType == eMTODataType.MRD_BB4M_LONG_X) || (eDataType == eMTODataType.MRD_BB4M_SHORT_X))
            {               
                fldUpd.txtbx = txtbxGet_text_field_for_bb4m(eDataType);
            }
            else if ((eDataType == eMTODataType.MRD_BB4M_LONG_H) || (eDataType == eMTODataType.MRD_BB4M_SHORT_H))
            {
                fldUpd.txtbx = txtbxGet_text_field_for_bb4m(eDataType);
            }
            else if (eDataType == eMTODataType.MRD_TARGET_CURRENT_X)
            {
                fldUpd.lbl = lblXI;
            }
            else if (eDataType == eMTODataType.MRD_TARGET_CURRENT_H)
            {
                fldUpd.lbl = lblHI;
            }
            else if (eDataType == eMTODataType.MRD_FORM_TITLE)
            {
                fldUpd.lbl = lblTitle;
            }
            else if (eDataType == eMTODataType.MRD_VERSION)
            {
                fldUpd.lbl = lblVersion;
            }
            else if (eDataType == eMTODataType.MRD_TIME)
            {
                // Elapsed time is shown in the tap description boxes of the sides the transformer
                // config has.
                if (Program.clsTD.m_xfmrCfgData.m_bXSide && Program.clsTD.m_xfmrCfgData.m_bHSide)
                {
                    fldUpd.txtbx = m_txtHTap;
                    fldUpd.txtbx1 = m_txtXTap;
                }
                else if (Program.clsTD.m_xfmrCfgData.m_bXSide)
                {
                    fldUpd.txtbx = m_txtXTap;
                }
                else if (Program.clsTD.m_xfmrCfgData.m_bHSide)
                {
                    fldUpd.txtbx = m_txtHTap;
                }
            }
            else if (eDataType == eMTODataType.MRD_I_LABEL)
            {
                 fldUpd.lbl = lblHI;
            }     


            // Same text box, button, label order as SetText. Off the UI thread the already chosen
            // fields are passed to SetText through Invoke, so the mapping above runs once, on the
            // calling thread.
            if (fldUpd.txtbx != null)
            {
                // this is where the form is updated with the new info
                if (fldUpd.txtbx.InvokeRequired)
                {
                    SetTextCallback d = new SetTextCallback(SetText);
                    this.Invoke(d, new object[] { strData, eDataType, fldUpd });
                }
                else
                {
                    fldUpd.txtbx.Text = strData;
                    if (fldUpd.txtbx1 != null)
                    {
                        fldUpd.txtbx1.Text = strData;
                        clsLog.vLog("**** vDisplay_form_data: " + strData);
                    }

                    // On this direct path a short result blinks only while m_bBB4MTimerActive is
                    // true; long results are set solid in every case.
                    if ((eDataType == eMTODataType.MRD_BB4M_SHORT_H) || (eDataType == eMTODataType.MRD_BB4M_SHORT_X))
                    {
                        if (m_bBB4MTimerActive == true)
                        {
                            vBlink_break_before_make(strData, eDataType);
                        }
                    }
                    else if ((eDataType == eMTODataType.MRD_BB4M_LONG_H) || (eDataType == eMTODataType.MRD_BB4M_LONG_X))
                    {
                        vSet_bb4m_solid(strData, eDataType);
                    }

                }

            }
            else
            {

                // Button text is written without the remote-save substitution that SetText applies
                // to the Test button.
                if (fldUpd.btn != null)
                {
                    if (fldUpd.btn.InvokeRequired)  
                    {
                        SetTextCallback d = new SetTextCallback(SetText);
                        this.Invoke(d, new object[] { strData, eDataType, fldUpd });
                    }
                    else
                    {
                        fldUpd.btn.Text = strData;
                    }
                }
                else
                {
                    if (fldUpd.lbl != null)
                    {
                        if (fldUpd.lbl.InvokeRequired)
                        {
                            SetTextCallback d = new SetTextCallback(SetText);
                            this.Invoke(d, new object[] { strData, eDataType, fldUpd });
                        }
                        else
                        {
                            vDisplay_label_text(strData, eDataType, fldUpd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the break-before-make box for the current phase and row, or null when the phase
        /// value is outside 1 to 3 or the type is not a break-before-make type. Rows map as 1 to
        /// the base box, 2 to the _1 box and any other value to the _2 box.
        /// </summary>
        public System.Windows.Forms.TextBox txtbxGet_text_field_for_bb4m( eMTODataType eDT)
        {
            System.Windows.Forms.TextBox txtbx = null;
            // The row starts from m_iRow, the row of the current test.
            int iTestNum = m_iRow;
            if ((eDT == eMTODataType.MRD_BB4M_PASS_H) || (eDT == eMTODataType.MRD_BB4M_SHORT_H) ||
                (eDT == eMTODataType.MRD_BB4M_LONG_H))
            {
                // With pass display turned on and the tap on the X side, H results go to row 1.
                // Example: tap side X with H part 2 gives txtH1BreakB4Make whatever m_iRow holds.
                if (Program.s_clsCfg.m_bDisplayBreakBeforeMakePass == true && m_clsCF.m_bTapSideH == false)
                { 
                    iTestNum = 1;
                }
                if (m_iTestPartH == 1)
                {
                    if (iTestNum == 1)
                        txtbx = txtHBreakB4Make; 
                    else if (iTestNum == 2)
                        txtbx = txtHBreakB4Make_1;
                    else 
                        txtbx = txtHBreakB4Make_2;
                }
                else if (m_iTestPartH == 2)
                {
                    if (iTestNum == 1)
                        txtbx = txtH1BreakB4Make;
                    else if (iTestNum == 2)
                        txtbx = txtH1BreakB4Make_1;
                    else 
                        txtbx = txtH1BreakB4Make_2;
                }
                else if (m_iTestPartH == 3)
                {
                    if (iTestNum == 1)
                        txtbx = txtH2BreakB4Make;
                    else if (iTestNum == 2)
                        txtbx = txtH2BreakB4Make_1;
                    else
                        txtbx = txtH2BreakB4Make_2;
                }
            }
            else if ((eDT == eMTODataType.MRD_BB4M_PASS_X) || (eDT == eMTODataType.MRD_BB4M_SHORT_X) ||
                (eDT == eMTODataType.MRD_BB4M_LONG_X))
            {
                // The X side follows the same rule with the sides swapped: pass display on and the
                // tap on the H side puts X results in row 1.
                if (Program.s_clsCfg.m_bDisplayBreakBeforeMakePass == true && m_clsCF.m_bTapSideH == true)
                {
                    iTestNum = 1;
                }
                if (m_iTestPartX == 1)
                {
                    if (iTestNum == 1)
                        txtbx = txtXBreakB4Make;
                    else if (iTestNum == 2)
                        txtbx = txtXBreakB4Make_1;
                    else
                        txtbx = txtXBreakB4Make_2;
                }
                else if (m_iTestPartX == 2)
                {
                    if (iTestNum == 1)
                        txtbx = txtX1BreakB4Make;
                    else if (iTestNum == 2)
                        txtbx = txtX1BreakB4Make_1;
                    else
                        txtbx = txtX1BreakB4Make_2;
                }
                else if (m_iTestPartX == 3)
                {
                    if (iTestNum == 1)
                        txtbx = txtX2BreakB4Make;
                    else if (iTestNum == 2)
                        txtbx = txtX2BreakB4Make_1;
                    else
                        txtbx = txtX2BreakB4Make_2;
                }
            }
                // The result can be null, and vDisplay_form_data then skips the write because it
                // finds no target.
                return (txtbx);
        }
        #endregion

        #endregion
        // -------- vMeasure and all related methods -------------
        // -------- vMeasure and all related methods -------------

    }// end of class frmExtTest
}
