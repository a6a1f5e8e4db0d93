/*
 * Handles the test form's setting changes and related display work: picking a test current from a
 * pop-up list, switching the stability criterion between last-digit and percent, toggling auto
 * data record and auto program close, and turning the BB4M feature off or on with a blinking
 * button. Each setting handler checks that m_eSettingChg is None, sets it to its own change kind
 * while it works, saves through Program.s_clsCfg.bWrite, m_clsCF.bWriteCmd(null) and
 * m_clsCF.bWriteCmdReady in that order, and then resets it to None. Other methods format stability
 * values, compute pass/fail flags for every tap from the settled values, show BB4M results one
 * winding at a time, and replay tap test data from a CSV file onto the graph. Control changes go
 * through SetProp and AddControl rather than touching most controls directly.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.IO;
using System.Security.Principal;

using Microsoft.Win32;

using GraphCtrl;
using DorroNix;
using MMessageBox;
using PelroTo.Properties;
using System.Resources;

namespace PelroTo
{
    public partial class frmExtTest : Form
    {
        
        /// <summary>
        /// Works as a toggle driven by m_eSettingChg. When a change is allowed, it builds the list
        /// of currents and opens a ctrlSelectItem pop-up under btnCurrent. When a Current change is
        /// already in progress, it closes that pop-up. When nothing is in progress but a change is
        /// not allowed, it only moves focus.
        /// </summary>
        private void vSelect_current()
        {
            // Stays null when the configuration reports no currents, and that null is what
            // vSet_items receives.
            string[] aCurrents = null;

           
            if (bSetting_chg_ok())
            {
                // Marking the change as Current makes the next call take the closing branch below.
                // It also makes bSetting_chg_ok fail, so the other setting handlers do nothing
                // while the pop-up is open.
                m_eSettingChg = eSettingChange.Current;

                m_btnActiveButton = btnCurrent;

                // btnTest stays disabled while the pop-up is open.
                SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                
                m_ctrlSelItem = new ctrlSelectItem();

                int iItems;
                int iSelected = 0;
                int iCurrIndex;
                int iCnt;
                string strCurrent;
               
                // Upper bound for the list, taken from the test type. The configuration is asked
                // only for currents up to this value.
                float fMaxCurrent = Program.clsFnc.fGet_max_allowed_current(m_clsCF.m_strTestType);

                string strCurrentAttrib = Program.s_clsCfg.strGet_type_attrib(Program.s_eMTOType);

                // The count sizes the array. Slots left unfilled because the loop broke early stay
                // null.
                iItems = Program.s_clsCfg.iGet_num_currents_for_type(strCurrentAttrib, 
                        fMaxCurrent);

                if (iItems > 0)
                {
                    aCurrents = new string[iItems];

                    // iCurrIndex is passed by ref, so strGet_current_for_type can move it. The
                    // loop also increments it after each accepted entry, so the two advances
                    // together choose the next entry.
                    iCurrIndex = 0;

                    for (iCnt = 0; iCnt < iItems; iCnt++)
                    {
                        strCurrent = Program.s_clsCfg.strGet_current_for_type(ref iCurrIndex,
                                strCurrentAttrib);

                        // An empty string ends the list early.
                        if (strCurrent == "")
                        {
                            break;
                        }

                        float fCurrent = clsMConvert.fConvert_to_single_US(strCurrent);

                        // The loop stops at the first current above the maximum, and nothing after
                        // it is examined.
                        if (fCurrent > fMaxCurrent)
                        {
                            break;
                        }

                        // Exact float equality with the configured current picks the preselected
                        // row. If nothing matches, row 0 stays selected. For example, entries 1,
                        // 5, 10 with m_fMaxCurrent 5 give iSelected 1.
                        if (Program.s_clsCfg.m_fMaxCurrent == fCurrent)
                        {
                            iSelected = iCnt;
                        }


                        // Shown with two decimals in the current culture's number format, so 10
                        // becomes "10.00".
                        aCurrents[iCnt] = fCurrent.ToString("N2");

                        iCurrIndex++;
                    }
                }

                // Lets the form react when the pop-up removes itself.
                m_ctrlSelItem.ControlRemoved +=
                        new ControlEventHandler(Control_Removed);

                m_ctrlSelItem.ParentHeight = btnCurrent.Height;

                // btnCurrent sits inside the group box, so the group box offset is added to get
                // form coordinates. For example, group Left 20 and Top 100 with button Left 10 and
                // Bottom 40 place the pop-up at (30, 140), just under the button.
                m_ctrlSelItem.InitialLocation = new Point(
                        grpbxTestSetupSettings.Left + btnCurrent.Left,
                        grpbxTestSetupSettings.Top + btnCurrent.Bottom);

                // Right edge of btnCurrent in form coordinates, found the same way.
                m_ctrlSelItem.ParentRight = grpbxTestSetupSettings.Left
                        + btnCurrent.Right;

                m_ctrlSelItem.vSet_items(aCurrents, iSelected);

                // Adds the pop-up to the form, brings it to the front and focuses it.
                vAdd_control(m_ctrlSelItem);
            }
            else if (m_eSettingChg == eSettingChange.None)
            {
                // If no controls were clicked to get here,
                // try to give the Cancel button focus so that
                // <Enter> will cancel the test.
                if (m_bCancelButtonHasFocus == false)
                {
                    // m_bCancelButtonHasFocus is kept by the two GotFocus handlers below. Focus
                    // goes back to whichever of btnTest and btnCancelTest last had it.
                    SetProp(true, 0, eControlProp.FP_FOCUS, btnTest);
                }
                else
                {
                    SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
                }
            }
            else if (m_eSettingChg == eSettingChange.Current)
            {
                // Passes on whether Enter closed the list, so vRemove_control can tell a confirmed
                // choice from another close.
                vRemove_control(m_ctrlSelItem, m_ctrlSelItem.ClosedByEnterKey);
            }
        }

        /// <summary>
        /// True only when connected, when either Program.m_bXfrmrCharged is false or m_bMonitor is
        /// set, and when no other setting change is in progress.
        /// </summary>
        private bool bSetting_chg_ok()
        {
            if (m_bConnected == true &&
                (Program.m_bXfrmrCharged == false || m_bMonitor) &&
                m_eSettingChg == eSettingChange.None)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Records that the cancel button had focus for vSelect_current, and clears
        /// m_btnActiveButton because no setting button is active now.
        /// </summary>
        private void btnCancelTest_GotFocus(object sender, EventArgs e)
        {
            m_bCancelButtonHasFocus = true;

            m_btnActiveButton = null;
        }

        /// <summary>
        /// Same bookkeeping as for the cancel button, but records that btnTest had focus.
        /// </summary>
        private void btnTest_GotFocus(object sender, EventArgs e)
        {
            m_bCancelButtonHasFocus = false;

            m_btnActiveButton = null;
        }

        private void btnCurrent_EnabledChanged(object sender, EventArgs e)
        {
            // Resets the button to a fixed light grey each time its enabled state changes either
            // way.
            btnCurrent.BackColor = Color.FromArgb(255, 240, 240, 240);
        }

        /// <summary>
        /// Right-clicking in any simulate mode sets the simulator's m_uShortBB4M flag to 1. Nothing
        /// here clears it.
        /// </summary>
        private void lblPhaseBKey_MouseClick(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Right) && (m_clsCF.m_iSimulateMode > (int)eSimulate.NoSimulation))
            {
                clsLibMain.s_clsSim.m_uShortBB4M = 1;
            }

        }

        /// <summary>
        /// The same right-click, used to set the simulator's m_uLongBB4M flag.
        /// </summary>
        private void lblPhaseCKey_MouseClick(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Right) && (m_clsCF.m_iSimulateMode > (int)eSimulate.NoSimulation))
            {
                clsLibMain.s_clsSim.m_uLongBB4M = 1;
            }

        }

        /// <summary>
        /// Disabling turns off every test and setting button and sends focus to cancel. Enabling
        /// only adds: each block below turns on its own group of buttons and never turns any off.
        /// </summary>
        private void vEnable_buttons(bool bEnable, Button btnFocus)
        {
            if (bEnable == false)
            {
                SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
                SetProp(false, 0, eControlProp.FP_ENABLE, btnContinue);
                SetProp(false, 0, eControlProp.FP_ENABLE, btnRepeat);
                SetProp(false, 0, eControlProp.FP_ENABLE, btnStability);
                SetProp(false, 0, eControlProp.FP_ENABLE, btnStableTime);
                SetProp(false, 0, eControlProp.FP_ENABLE, btnMakeBreak);
                // The pair of stability images always receives opposite flags, so exactly one of
                // them shows as selected.
                SetProp(Program.s_clsCfg.m_bLastDigitPct,
                        5, eControlProp.FP_IMAGE, pbxLastDigitStability);
                SetProp(!Program.s_clsCfg.m_bLastDigitPct,
                        5, eControlProp.FP_IMAGE, pbxPctStability);
                SetProp(false, 0, eControlProp.FP_ENABLE, btnCurrent);
                SetProp(false, 2, eControlProp.FP_ENABLE,
                        btnDisableBB4M);
            }
            else
            {

                // Same condition as bSetting_chg_ok but without the in-progress check, so the
                // setting buttons come back even during a change.
                if (m_bConnected == true &&
                    (Program.m_bXfrmrCharged == false || m_bMonitor))
                {
                    SetProp(true, 0, eControlProp.FP_ENABLE, btnStability);
                    SetProp(true, 0, eControlProp.FP_ENABLE, btnStableTime);
                    SetProp(true, 0, eControlProp.FP_ENABLE, btnMakeBreak);
                    SetProp(Program.s_clsCfg.m_bAutoDataRec,
                            4, eControlProp.FP_IMAGE, pbxAutoDataRecord);
                    SetProp(Program.s_clsCfg.m_bLastDigitPct,
                            4, eControlProp.FP_IMAGE, pbxLastDigitStability);
                    SetProp(!Program.s_clsCfg.m_bLastDigitPct,
                            4, eControlProp.FP_IMAGE, pbxPctStability);
                }

                // In TS_LAST the whole set comes back, including the navigation buttons and
                // btnCurrent.
                if (m_etsTestState == eTestState.TS_LAST)
                {
                    SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
                    SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
                    SetProp(true, 0, eControlProp.FP_ENABLE, btnContinue);
                    SetProp(true, 0, eControlProp.FP_ENABLE, btnRepeat);
                    SetProp(true, 0, eControlProp.FP_ENABLE, btnCurrent);

                    SetProp(true, 0, eControlProp.FP_ENABLE, btnStability);

                    SetProp(true, 0, eControlProp.FP_ENABLE, btnStableTime);
                    SetProp(true, 0, eControlProp.FP_ENABLE, btnMakeBreak);
                    SetProp(Program.s_clsCfg.m_bAutoDataRec,
                            4, eControlProp.FP_IMAGE, pbxAutoDataRecord);
                    SetProp(Program.s_clsCfg.m_bLastDigitPct,
                            4, eControlProp.FP_IMAGE, pbxLastDigitStability);
                    SetProp(!Program.s_clsCfg.m_bLastDigitPct,
                            4, eControlProp.FP_IMAGE, pbxPctStability);
                }

                if (m_etsTestState == eTestState.TS_NEXT_TEST)
                {
                    SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
                }

                // The button is enabled before it is focused, because a disabled WinForms control
                // cannot take focus.
                if (btnFocus != null)
                {
                    SetProp(true, 0, eControlProp.FP_ENABLE, btnFocus);
                    SetProp(true, 0, eControlProp.FP_FOCUS, btnFocus);
                }

                // btnDisableBB4M is enabled only when Program.s_uMTOVersion is at least 1367 and
                // below 2304. It is never re-enabled on this path otherwise.
                if (Program.s_uMTOVersion >= 1367 &&
                    Program.s_uMTOVersion < 2304)
                {
                    SetProp(true, 0, eControlProp.FP_ENABLE,
                            btnDisableBB4M);
                }
            }
        }

        /// <summary>
        /// For each bit set in the winding mask (1, 2, 4), the mask is narrowed to that bit and the
        /// part number set to 1, 2 or 3 before vDisplay_form_data runs. The mask and the part are
        /// then restored. For example, mask 5 gives two calls: part 1 with mask 1 and part 3 with
        /// mask 4.
        /// </summary>
        private void vDisplay_break_before_make(eMTODataType eMDT)
        {
            int iPartH;
            ushort uWindings;


            if (eMDT == eMTODataType.MRD_BB4M_SHORT_H ||
                eMDT == eMTODataType.MRD_BB4M_LONG_H)
            {
                iPartH = m_iTestPartH;
                uWindings = m_uHTestWindings;

                // The full mask has to be restored after each call, because the next bit test
                // reads the same field.
                if ((m_uHTestWindings & 1) == 1)
                {
                    m_iTestPartH = 1;
                    m_uHTestWindings = 1;
                    vDisplay_form_data(Program.s_clsLang.strGet_text(
                            eLanguageID.I_CURRENT), eMDT);

                    m_uHTestWindings = uWindings;
                }
                if ((m_uHTestWindings & 2) == 2)
                {
                    m_iTestPartH = 2;
                    m_uHTestWindings = 2;
                    vDisplay_form_data(Program.s_clsLang.strGet_text(
                            eLanguageID.I_CURRENT), eMDT);

                    m_uHTestWindings = uWindings;
                }
                if ((m_uHTestWindings & 4) == 4)
                {
                    m_iTestPartH = 3;
                    m_uHTestWindings = 4;
                    vDisplay_form_data(Program.s_clsLang.strGet_text(
                            eLanguageID.I_CURRENT), eMDT);

                    m_uHTestWindings = uWindings;
                }

                // The part number is restored once, after all three bit tests.
                m_iTestPartH = iPartH;
            }

            if (eMDT == eMTODataType.MRD_BB4M_SHORT_X ||
                eMDT == eMTODataType.MRD_BB4M_LONG_X)
            {
                // iPartH is reused here to hold the X-side part number.
                iPartH = m_iTestPartX;
                uWindings = m_uXTestWindings;

                if ((m_uXTestWindings & 1) == 1)
                {
                    m_iTestPartX = 1;
                    m_uXTestWindings = 1;
                    vDisplay_form_data(Program.s_clsLang.strGet_text(
                            eLanguageID.I_CURRENT), eMDT);

                    m_uXTestWindings = uWindings;
                }
                if ((m_uXTestWindings & 2) == 2)
                {
                    m_iTestPartX = 2;
                    m_uXTestWindings = 2;
                    vDisplay_form_data(Program.s_clsLang.strGet_text(
                            eLanguageID.I_CURRENT), eMDT);

                    m_uXTestWindings = uWindings;
                }
                if ((m_uXTestWindings & 4) == 4)
                {
                    m_iTestPartX = 3;
                    m_uXTestWindings = 4;
                    vDisplay_form_data(Program.s_clsLang.strGet_text(
                            eLanguageID.I_CURRENT), eMDT);

                    m_uXTestWindings = uWindings;
                }

                m_iTestPartX = iPartH;
            }
        }

        /// <summary>
        /// Clears the back color of each BB4M text box whose flag is set for the current tap. The
        /// flags map H1, H2 and H3 to m_txtHBreakB4Make, m_txtH1BreakB4Make and m_txtH2BreakB4Make,
        /// and the X side maps the same way.
        /// </summary>
        private void vReset_soft_bb4m_bckgrnd_clr()
        {
            if (m_clsDF.m_clsaTapData[m_iTapIndex].m_bBrkb4MakH1)
            {
                SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtHBreakB4Make);
            }
            if (m_clsDF.m_clsaTapData[m_iTapIndex].m_bBrkb4MakH2)
            {
                SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtH1BreakB4Make);
            }
            if (m_clsDF.m_clsaTapData[m_iTapIndex].m_bBrkb4MakH3)
            {
                SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtH2BreakB4Make);
            }
            if (m_clsDF.m_clsaTapData[m_iTapIndex].m_bBrkb4MakX1)
            {
                SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtXBreakB4Make);
            }
            if (m_clsDF.m_clsaTapData[m_iTapIndex].m_bBrkb4MakX2)
            {
                SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtX1BreakB4Make);
            }
            if (m_clsDF.m_clsaTapData[m_iTapIndex].m_bBrkb4MakX3)
            {
                SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtX2BreakB4Make);
            }
        }

        /// <summary>
        /// Switches the stability mode whichever mode is current, only when bSetting_chg_ok allows
        /// it. It then rebuilds the button, saves the level, updates both images and saves the
        /// configuration.
        /// </summary>
        private void pbxLastDigitStability_Click(object sender, EventArgs e)
        {
            if (bSetting_chg_ok())
            {
                m_eSettingChg = eSettingChange.Stability;

                if (m_clsCF.m_bLastDigitPct == false)
                {
                    m_clsCF.m_bLastDigitPct = true;
                    btnStability.Text = Program.s_clsLang.strGet_text(
                            eLanguageID.LAST_DIGIT_CHANGE);
                }
                else
                {
                    m_clsCF.m_bLastDigitPct = false;
                    btnStability.Text = Program.s_clsLang.strGet_text(
                            eLanguageID.PCT_CHANGE);
                }

                Program.s_clsCfg.m_bLastDigitPct = m_clsCF.m_bLastDigitPct;

                // vShow_stability replaces the btnStability.Text set just above with the
                // level-based text.
                vShow_stability();

                // Parses the last-digit level string, which vShow_stability has just given a
                // default of "1" if it was empty. m_dStabLevel is what vCalc_stability_pass_fail
                // later compares against.
                m_uSelStabilityLastDig =
                    clsMConvert.uConvert_to_ushort(m_strResStabLevelLastDig);

                Program.s_clsCfg.m_uStabLevelLastDig = m_uSelStabilityLastDig;
                m_clsCF.m_dStabLevel = m_uSelStabilityLastDig;

                SetProp(Program.s_clsCfg.m_bLastDigitPct,
                        4, eControlProp.FP_IMAGE, pbxLastDigitStability);
                SetProp(!Program.s_clsCfg.m_bLastDigitPct,
                        4, eControlProp.FP_IMAGE, pbxPctStability);

                vDisplay_stability();

                // The configuration is written first, and then the command is sent and marked
                // ready.
                Program.s_clsCfg.bWrite();
                m_clsCF.bWriteCmd(null);
                m_clsCF.bWriteCmdReady();

                // Reset even though nothing here can fail part way, so later handlers are not
                // blocked.
                m_eSettingChg = eSettingChange.None;
            }
        }

        /// <summary>
        /// Builds the stability button text from the string levels, first filling in the defaults
        /// "1" or "99.9" when a string is empty. For example, level "3" gives "±3 " followed by the
        /// DIGITS text.
        /// </summary>
        private void vShow_stability()
        {
            if (m_clsCF.m_bLastDigitPct == true)
            {
                if (m_strResStabLevelLastDig == "")
                {
                    m_strResStabLevelLastDig = "1";
                }

                btnStability.Text = "±" + m_strResStabLevelLastDig + " ";

                // Singular or plural is chosen from the parsed m_uSelStabilityLastDig, not from
                // the string just shown.
                if (m_uSelStabilityLastDig < 2)
                {
                    btnStability.Text += Program.s_clsLang.strGet_text(
                            eLanguageID.DIGIT);
                }
                else
                {
                    btnStability.Text += Program.s_clsLang.strGet_text(
                            eLanguageID.DIGITS);
                }
            }
            else
            {
                if (m_strResStabLevelPct == "")
                {
                    m_strResStabLevelPct = "99.9";
                }

                btnStability.Text = m_strResStabLevelPct + " " +
                        Program.s_clsLang.strGet_text(eLanguageID.PERCENT);
            }
        }

        /// <summary>
        /// In last-digit mode both arguments are ignored and the configured level is shown. In
        /// percent mode the value is formatted and the percent text is added only when bAddPct is
        /// true.
        /// </summary>
        private string strFormat_stability_pct(double dStability, bool bAddPct)
        {
            string strReturn;

            if (m_clsCF.m_bLastDigitPct == true)
            {
                strReturn = "±" + Program.s_clsCfg.m_strResStabLevelLastDig + " ";

                if (Program.s_clsCfg.m_uStabLevelLastDig < 2)
                {
                    strReturn += Program.s_clsLang.strGet_text(
                            eLanguageID.DIGIT);
                }
                else
                {
                    strReturn += Program.s_clsLang.strGet_text(
                            eLanguageID.DIGITS);
                }
            }
            else
            {
                // Values up to 99.91 are shown with one decimal, so 99.5 gives "99.5".
                if (dStability <= 99.91)
                {
                    strReturn = dStability.ToString("N1");
                }
                else if (dStability >= 99.4 && dStability <= 99.6)
                {
                    strReturn = dStability.ToString("N2");
                }
                else
                {
                    // Larger values use the default ToString, so 99.95 stays "99.95" rather than
                    // being rounded to one decimal.
                    strReturn = dStability.ToString();
                }

                if (bAddPct == true)
                {
                    strReturn += " " + Program.s_clsLang.strGet_text(
                        eLanguageID.PERCENT);
                }
            }

            return strReturn;
        }

        /// <summary>
        /// Mirror of the last-digit handler. It switches the mode, rebuilds the button text and
        /// stores the parsed percent level as the active m_dStabLevel.
        /// </summary>
        private void pbxPctStability_Click(object sender, EventArgs e)
        {
            if (bSetting_chg_ok())
            {
                m_eSettingChg = eSettingChange.Stability;

                if (m_clsCF.m_bLastDigitPct == true)
                {
                    m_clsCF.m_bLastDigitPct = false;
                    btnStability.Text = Program.s_clsLang.strGet_text(
                            eLanguageID.PCT_CHANGE);
                }
                else
                {
                    m_clsCF.m_bLastDigitPct = true;
                    btnStability.Text = Program.s_clsLang.strGet_text(
                            eLanguageID.LAST_DIGIT_CHANGE);
                }

                // vShow_stability reads m_clsCF.m_bLastDigitPct, which is already switched, so it
                // does not matter that the configuration copy is written after this call.
                vShow_stability();

                Program.s_clsCfg.m_bLastDigitPct = m_clsCF.m_bLastDigitPct;

                // Parsed after vShow_stability has given the string its default of "99.9" if it
                // was empty.
                m_dSelStabilityPct =
                        clsMConvert.dConvert_to_double(m_strResStabLevelPct);

                Program.s_clsCfg.m_dStabLevelPct = m_dSelStabilityPct;
                m_clsCF.m_dStabLevel = m_dSelStabilityPct;

                SetProp(!Program.s_clsCfg.m_bLastDigitPct,
                        4, eControlProp.FP_IMAGE, pbxPctStability);
                SetProp(Program.s_clsCfg.m_bLastDigitPct,
                        4, eControlProp.FP_IMAGE, pbxLastDigitStability);

                vDisplay_stability();

                Program.s_clsCfg.bWrite();
                m_clsCF.bWriteCmd(null);
                m_clsCF.bWriteCmdReady();

                m_eSettingChg = eSettingChange.None;
            }
        }

        /// <summary>
        /// Checks only that no change is in progress, not bSetting_chg_ok, so it also works while
        /// disconnected. The new value is the inverse of the saved configuration flag, and it is
        /// copied to the field, the configuration and m_clsCF.
        /// </summary>
        private void pbxAutoDataRecord_Click(object sender, EventArgs e)
        {
            if (m_eSettingChg == eSettingChange.None)
            {
                m_eSettingChg = eSettingChange.AutoDataRecord;

                if (Program.s_clsCfg.m_bAutoDataRec == true)
                {
                    m_bAutoDataRecord = false;
                }
                else
                {
                    m_bAutoDataRecord = true;
                }

                SetProp(m_bAutoDataRecord, 4, eControlProp.FP_IMAGE,
                        pbxAutoDataRecord);

                Program.s_clsCfg.m_bAutoDataRec = m_bAutoDataRecord;
                m_clsCF.m_bAutoDataRec = m_bAutoDataRecord;

                Program.s_clsCfg.bWrite();
                m_clsCF.bWriteCmd(null);
                m_clsCF.bWriteCmdReady();

                m_eSettingChg = eSettingChange.None;
            }
        }

        /// <summary>
        /// Switches auto program close in the configuration, copies it to Program.s_clsCF and
        /// updates the image. It then saves through the same write sequence as the other handlers.
        /// </summary>
        private void pbxAutoPgmClose_Click(object sender, EventArgs e)
        {
            if (m_eSettingChg == eSettingChange.None)
            {
                m_eSettingChg = eSettingChange.AutoProgramClose;

                if (Program.s_clsCfg.m_bAutoPgmClose == true)
                {
                    Program.s_clsCfg.m_bAutoPgmClose = false;
                }
                else
                {
                    Program.s_clsCfg.m_bAutoPgmClose = true;
                }

                Program.s_clsCF.m_bAutoPgmClose = Program.s_clsCfg.m_bAutoPgmClose;

                SetProp(Program.s_clsCfg.m_bAutoPgmClose, 4, eControlProp.FP_IMAGE,
                        pbxAutoPgmClose);

                Program.s_clsCfg.bWrite();
                m_clsCF.bWriteCmd(null);
                m_clsCF.bWriteCmdReady();

                m_eSettingChg = eSettingChange.None;
            }
        }

        /// <summary>
        /// In last-digit mode, dValue is taken as a count of last-digit units. It is scaled down to
        /// match the decimals of the resistance text now shown for the current part and formatted
        /// with that many decimals. For example, shown text "12.345" gives 3 decimals, and dValue 2
        /// becomes 0.002, shown as "0.002".
        /// </summary>
        private string strFmt_stability(bool bHSide, double dValue, string strValue)
        {
            string strReturn = "";

            if (Program.s_clsCF.m_bLastDigitPct == true)
            {
                string strOrigVal;
                int iPos;
                int iNumDecPlaces = 0;

                if (bHSide == true)
                {
                    // Part 1 uses the first text box, part 2 the second, and any other value the
                    // third.
                    if (m_iTestPartH == 1)
                    {
                        strOrigVal = m_txtRh.Text;
                    }
                    else if (m_iTestPartH == 2)
                    {
                        strOrigVal = m_txtRh1.Text;
                    }
                    else
                    {
                        strOrigVal = m_txtRh2.Text;
                    }

                    if ((iPos = strOrigVal.IndexOf(".")) >= 0)
                    {
                        iNumDecPlaces = strOrigVal.Length - iPos - 1;
                    }
                    else
                    {
                        // Without a decimal point the caller's text is used as it is.
                        strReturn = strValue;
                    }
                }
                else
                {
                    if (m_iTestPartX == 1)
                    {
                        strOrigVal = m_txtRx.Text;
                    }
                    else if (m_iTestPartX == 2)
                    {
                        strOrigVal = m_txtRx1.Text;
                    }
                    else
                    {
                        strOrigVal = m_txtRx2.Text;
                    }

                    if ((iPos = strOrigVal.IndexOf(".")) >= 0)
                    {
                        iNumDecPlaces = strOrigVal.Length - iPos - 1;
                    }
                    else
                    {
                        strReturn = strValue;
                    }
                }

                // An empty strReturn is how the method knows that a decimal point was found. If
                // strValue is itself empty, this path also runs with 0 decimals and formats dValue
                // with "N0".
                if (strReturn == "")
                {
                    dValue = dValue / Math.Pow(10, (double)iNumDecPlaces);

                    strReturn = dValue.ToString("N" + iNumDecPlaces.ToString());
                }
            }
            else
            {
                strReturn = strValue;
            }

            return strReturn;
        }

        /// <summary>
        /// Asks for a CSV file and replays its rows onto the tap graph. A "Tap side:" line picks H
        /// or X. A "TapTestDesc:" line sets the tap count from its comma-separated entries, sets up
        /// the graph and makes the following lines count as data rows.
        /// </summary>
        private void vDraw_tap_graph()
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.InitialDirectory = Directory.GetCurrentDirectory();
            openFileDialog1.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;


            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    using (System.IO.StreamReader file = new System.IO.StreamReader(
                            openFileDialog1.FileName))
                    {

                    string strLine;
                    string strSide = "";
                    string[] astrVals;
                    int iPos;
                    int iValStart;
                    bool bTests = false;
                    eMTODataType eETDT = eMTODataType.MRD_NONE;
                    double dResistance;


                    // Lines before the TapTestDesc line are ignored unless they contain "Tap
                    // side:".
                    while ((strLine = file.ReadLine()) != null)
                    {
                        if ((iPos = strLine.IndexOf("Tap side:")) >= 0)
                        {
                            strSide = strLine.Substring(
                                    iPos + ("Tap side:").Length).Trim();

                            // Any side text other than "H" is treated as the X side.
                            if (strSide == "H")
                            {
                                m_clsCF.m_bTapSideH = true;
                            }
                            else
                            {
                                m_clsCF.m_bTapSideH = false;
                            }
                        }
                        else if ((iPos = strLine.IndexOf("TapTestDesc:")) >= 0)
                        {
                            m_clsCF.m_strTapTestDesc = strLine.Substring(
                                    iPos + ("TapTestDesc:").Length).Trim();
                            bTests = true;

                            astrVals = m_clsCF.m_strTapTestDesc.Split(',');
                            m_clsCF.m_iNumTaps = astrVals.Length;
                            vSetup_graph();
                        }
                        else if (bTests == true)
                        {
                            iValStart = 0;

                            astrVals = strLine.Split(',');

                            // Column 0 holds the 1-based tap number, so 3 becomes index 2.
                            m_iTapIndex = Convert.ToInt32(astrVals[0]) - 1;

                            // A row holds two groups of six columns. Whichever group's first name
                            // starts with the side letter gives the value start, 2 or 8, and the
                            // three winding names at offsets 0, 2 and 4 from the group start. If
                            // neither matches, iValStart stays 0 and eETDT keeps its previous
                            // value.
                            if (astrVals[1].Substring(0, 1) == strSide)
                            {
                                iValStart = 2;

                                if (strSide == "H")
                                {
                                    eETDT = eMTODataType.MRD_RH;
                                    m_clsCF.m_strHWinding = astrVals[1];
                                    m_clsCF.m_strHWinding1 = astrVals[3];
                                    m_clsCF.m_strHWinding2 = astrVals[5];
                                }
                                else
                                {
                                    eETDT = eMTODataType.MRD_RX;
                                    m_clsCF.m_strXWinding = astrVals[1];
                                    m_clsCF.m_strXWinding1 = astrVals[3];
                                    m_clsCF.m_strXWinding2 = astrVals[5];
                                }
                            }
                            else if (astrVals[7].Substring(0, 1) == strSide)
                            {
                                iValStart = 8;

                                if (strSide == "H")
                                {
                                    eETDT = eMTODataType.MRD_RH;
                                    m_clsCF.m_strHWinding = astrVals[7];
                                    m_clsCF.m_strHWinding1 = astrVals[9];
                                    m_clsCF.m_strHWinding2 = astrVals[11];
                                }
                                else
                                {
                                    eETDT = eMTODataType.MRD_RX;
                                    m_clsCF.m_strXWinding = astrVals[7];
                                    m_clsCF.m_strXWinding1 = astrVals[9];
                                    m_clsCF.m_strXWinding2 = astrVals[11];
                                }
                            }


                            // Only the first winding's value picks the unit, and that unit is
                            // applied to both sides. For example, 0.0005 gives micro-ohms, 0.25
                            // milli-ohms and 12 ohms.
                            dResistance = Convert.ToDouble(astrVals[iValStart]);

                            if (dResistance < .001)
                            {
                                m_emuRH = clsMMath.eMeasurementUnits.MICRO_OHMS;
                                m_emuRX = clsMMath.eMeasurementUnits.MICRO_OHMS;
                            }
                            else if (dResistance < 1)
                            {
                                m_emuRH = clsMMath.eMeasurementUnits.MILLI_OHMS;
                                m_emuRX = clsMMath.eMeasurementUnits.MILLI_OHMS;
                            }
                            else
                            {
                                m_emuRH = clsMMath.eMeasurementUnits.OHMS;
                                m_emuRX = clsMMath.eMeasurementUnits.OHMS;
                            }

                            // Each of the three values is saved with its own part number set
                            // first, because vSave_graph_data and vGraph_data read the part from
                            // the form.
                            if (eETDT == eMTODataType.MRD_RX)
                            {
                                m_iTestPartX = 1;
                            }
                            else
                            {
                                m_iTestPartH = 1;
                            }

                            // Replayed points are always saved in the forward direction.
                            m_eTapTestDir = eTapTestDir.TTD_FORWARD;
                            vSave_graph_data(dResistance, 1, eETDT);
                            vGraph_data();

                            if (eETDT == eMTODataType.MRD_RX)
                            {
                                m_iTestPartX = 2;
                            }
                            else
                            {
                                m_iTestPartH = 2;
                            }

                            m_eTapTestDir = eTapTestDir.TTD_FORWARD;
                            vSave_graph_data(Convert.ToDouble(astrVals[iValStart + 2]),
                                    2, eETDT);
                            vGraph_data();

                            // Lets the form repaint between points while the file is still being
                            // read.
                            Application.DoEvents();

                            if (eETDT == eMTODataType.MRD_RX)
                            {
                                m_iTestPartX = 3;
                            }
                            else
                            {
                                m_iTestPartH = 3;
                            }

                            m_eTapTestDir = eTapTestDir.TTD_FORWARD;
                            vSave_graph_data(Convert.ToDouble(astrVals[iValStart + 4]),
                                    3, eETDT);
                            vGraph_data();

                            Application.DoEvents();
                        }

                    }

                    file.Close();
                    }

                }
                catch (Exception ex)
                {
                    // Any failure shows only its message. Examples are a file that cannot be read,
                    // an unparsable number, a row too short for column 7 or 11, or an empty side
                    // field. Rows already drawn stay on the graph and reading stops at the failing
                    // row.
                    Program.eShowMsgBox(ex.Message, eMBMsgType.ERROR, eMBButtons.OK);
                }

            }
        }

        /// <summary>
        /// First stores the decimal count of the six shown resistances, for the current tap only.
        /// It then recomputes all six pass flags for every tap against m_dStabLevel, using the rule
        /// of the active stability mode.
        /// </summary>
        private void vCalc_stability_pass_fail()
        {
            int iStability;
            int iPos;

            // A text without a decimal point leaves the previously stored count unchanged.
            if ((iPos = m_txtRh.Text.IndexOf(".")) >= 0)
            {
                m_clsDF.m_clsaTapData[m_iTapIndex]
                    .m_structSDH.m_iNumDecPlaces1 =
                    m_txtRh.Text.Length - iPos - 1;
            }
            if ((iPos = m_txtRh1.Text.IndexOf(".")) >= 0)
            {
                m_clsDF.m_clsaTapData[m_iTapIndex]
                    .m_structSDH.m_iNumDecPlaces2 =
                    m_txtRh1.Text.Length - iPos - 1;
            }
            if ((iPos = m_txtRh2.Text.IndexOf(".")) >= 0)
            {
                m_clsDF.m_clsaTapData[m_iTapIndex]
                    .m_structSDH.m_iNumDecPlaces3 =
                    m_txtRh2.Text.Length - iPos - 1;
            }
            if ((iPos = m_txtRx.Text.IndexOf(".")) >= 0)
            {
                m_clsDF.m_clsaTapData[m_iTapIndex]
                    .m_structSDX.m_iNumDecPlaces1 =
                    m_txtRx.Text.Length - iPos - 1;
            }
            if ((iPos = m_txtRx1.Text.IndexOf(".")) >= 0)
            {
                m_clsDF.m_clsaTapData[m_iTapIndex]
                    .m_structSDX.m_iNumDecPlaces2 =
                    m_txtRx1.Text.Length - iPos - 1;
            }
            if ((iPos = m_txtRx2.Text.IndexOf(".")) >= 0)
            {
                m_clsDF.m_clsaTapData[m_iTapIndex]
                    .m_structSDX.m_iNumDecPlaces3 =
                    m_txtRx2.Text.Length - iPos - 1;
            }

            // Math.Round uses banker's rounding here, so 2.5 gives 2 and 3.5 gives 4.
            iStability = (int)Math.Round(m_clsCF.m_dStabLevel, 0);

            if (Program.s_clsCF.m_bLastDigitPct == true)
            {
                for (int i=0; i<m_clsDF.m_clsaTapData.Length; i++)
                {
                    clsTapData ctdTap = m_clsDF.m_clsaTapData[i];

                    ctdTap.m_structSDH.m_bPass1 = 
                        bGet_last_digit_pass_fail(
                        ctdTap.m_structSDH.m_dSettled1,
                        iStability);

                    ctdTap.m_structSDH.m_bPass2 =
                        bGet_last_digit_pass_fail(
                        ctdTap.m_structSDH.m_dSettled2,
                        iStability);

                    ctdTap.m_structSDH.m_bPass3 =
                        bGet_last_digit_pass_fail(
                        ctdTap.m_structSDH.m_dSettled3,
                        iStability);

                    ctdTap.m_structSDX.m_bPass1 =
                        bGet_last_digit_pass_fail(
                        ctdTap.m_structSDX.m_dSettled1,
                        iStability);

                    ctdTap.m_structSDX.m_bPass2 =
                        bGet_last_digit_pass_fail(
                        ctdTap.m_structSDX.m_dSettled2,
                        iStability);

                    ctdTap.m_structSDX.m_bPass3 =
                        bGet_last_digit_pass_fail(
                        ctdTap.m_structSDX.m_dSettled3,
                        iStability);
                }

            }
            else
            {
                // In percent mode a settled value passes when it is at least the level. For
                // example, with level 99.9, 99.95 passes and 99.85 fails.
                for (int i = 0; i < m_clsDF.m_clsaTapData.Length; i++)
                {
                    clsTapData ctdTap = m_clsDF.m_clsaTapData[i];

                    ctdTap.m_structSDH.m_bPass1 =
                        ctdTap.m_structSDH.m_dSettled1 >= m_clsCF.m_dStabLevel;

                    ctdTap.m_structSDH.m_bPass2 =
                        ctdTap.m_structSDH.m_dSettled2 >= m_clsCF.m_dStabLevel;

                    ctdTap.m_structSDH.m_bPass3 =
                        ctdTap.m_structSDH.m_dSettled3 >= m_clsCF.m_dStabLevel;

                    ctdTap.m_structSDX.m_bPass1 =
                        ctdTap.m_structSDX.m_dSettled1 >= m_clsCF.m_dStabLevel;

                    ctdTap.m_structSDX.m_bPass2 =
                        ctdTap.m_structSDX.m_dSettled2 >= m_clsCF.m_dStabLevel;

                    ctdTap.m_structSDX.m_bPass3 =
                        ctdTap.m_structSDX.m_dSettled3 >= m_clsCF.m_dStabLevel;
                }
            }
        }

        /// <summary>
        /// Passes when the settled deviation, rounded to a whole number, is within plus or minus
        /// iStability. For example, -2.6 rounds to -3, and with iStability 3 that passes. The
        /// sentinel compared against is matched exactly, and it always fails.
        /// </summary>
        private bool bGet_last_digit_pass_fail(double dSettled, int iStability)
        {
            bool bReturn = false;

            if (dSettled != -100000)  // value for infinity
            {
                int iSettled = (int)Math.Round(dSettled, 0);

                if (Math.Abs(iSettled) <= iStability)
                {
                    bReturn = true;
                }
            }

            return bReturn;
        }

        private delegate void AddControlCallback(frmExtTest frm,
                        Control ctrl);

        /// <summary>
        /// Groups the controls that a text update may touch, so one value can be handed to the
        /// update callbacks.
        /// </summary>
        struct FieldToUpdate
        {
            public TextBox txtbx;
            public TextBox txtbx1;
            public Button btn;
            public Label lbl;
        }

        private delegate void ReplaceTextCallback(FieldToUpdate fldUpd,
                        string strOld, string strNew);

        /// <summary>
        /// vDraw_tap_graph uses only TTD_FORWARD.
        /// </summary>
        private enum eTapTestDir { TTD_FORWARD = 0, TTD_REVERSE = 1 };

        private delegate void SetColorPropCallback(Color clr, eControlProp eCP, 
                        Control ctrl);

        private delegate void SetCtrlTextCallback(string strText,
                        Control ctrl);

        private delegate void SetFontCallback(Font fnt, Control ctrl);

        private delegate void SetPropCallback(bool bSet, int iValue,
                        eControlProp eProperty, Control ctrl);

        private delegate void SetPropTextCallback(string strValue,
                        Control ctrl);

        private delegate void SetTextCallback(string text, eMTODataType eDataType,
                        FieldToUpdate fldUpd);

        public delegate void InvokeDelegate();

        private struct structRepeatInfo
        {
            public bool bRepeating;
            public bool bChangeTapNum;
        }

        public delegate void MTODataHandler(Object Hardware,
                                  MTODataEventArgs MTOData);

        private enum eCtrlsAvailable
        {
            BTN_TEST_SETUP,
            BTN_PREV,
            BTN_TEST,
            BTN_NEXT,
            BTN_ABORT,
            BTN_LAST,
        };

        /// <summary>
        /// Order matters: the control has to be on the form before it can be brought to the front
        /// and focused.
        /// </summary>
        private void vAdd_control(Control ctrl)
        {
            AddControl(this, ctrl);
            SetProp(true, 0, eControlProp.FP_BRING_TO_FRONT, ctrl);
            SetProp(true, 0, eControlProp.FP_FOCUS, ctrl);
        }

        /// <summary>
        /// Works only when m_bBB4MButtonEnabled is set. The running blink timer is what marks BB4M
        /// as disabled: when it is stopped, the warning dialog must return OK before BB4M is
        /// disabled; when it is running, a click re-enables BB4M. btnMakeBreak follows the state
        /// either way.
        /// </summary>
        private void btnDisableBB4M_Click(object sender, EventArgs e)
        {
            if (m_bBB4MButtonEnabled == true)
            {
                if (tmrDisableBB4M.Enabled == false)
                {
                    frmDisableBB4MWarn frmDBBW = new frmDisableBB4MWarn();

                    frmDBBW.ShowDialog();

                    if (frmDBBW.m_dr == System.Windows.Forms.DialogResult.OK)
                    {
                        vDisable_BB4M(true);

                        SetProp(false, 0, eControlProp.FP_ENABLE, btnMakeBreak);
                    }
                    // A form shown with ShowDialog is not disposed when it closes, so it is
                    // disposed here whatever the result.
                    frmDBBW.Dispose();
                }
                else
                {
                    vDisable_BB4M(false);

                    SetProp(true, 0, eControlProp.FP_ENABLE, btnMakeBreak);
                }
            }

            // Puts focus back on the control that had it before the click or the dialog.
            if (m_ctrlFocused != null)
            {
                SetProp(true, 0, eControlProp.FP_FOCUS, m_ctrlFocused);
            }
        }

        private void tmrDisableBB4M_Tick(object sender, EventArgs e)
        {
            // Stops the timer once the form is closing, but this tick still swaps the image once.
            if (m_bFormClosing == true)
            {
                tmrDisableBB4M.Stop();
            }

            // Swaps between the two blink images on each tick.
            if (m_bBlinkDisableBB4M == true)
            {
                btnDisableBB4M.Image = Resources.DisableBB4MBlinkOff;
                m_bBlinkDisableBB4M = false;
            }
            else
            {
                btnDisableBB4M.Image = Resources.DisableBB4MBlinkOn;
                m_bBlinkDisableBB4M = true;
            }
        }

        /// <summary>
        /// The flag and the timer always change together. Re-enabling restores the steady image and
        /// sets m_bBlinkDisableBB4M so the next blink starts with the off image.
        /// </summary>
        public void vDisable_BB4M(bool bDisable)
        {
            if (bDisable == true)
            {
                m_bDisableBB4M = true;
                tmrDisableBB4M.Start();
            }
            else
            {
                m_bDisableBB4M = false;
                tmrDisableBB4M.Stop();
                btnDisableBB4M.Image = Resources.DisableBB4M;
                m_bBlinkDisableBB4M = true;
            }
        }
    }
}
