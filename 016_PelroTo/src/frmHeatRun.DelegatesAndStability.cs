/*
 * Manages the heat-run form's test-setup buttons, the stability setting (last-digit or percent),
 * the recommended test current, and the blinking disable-BB4M button. Setting handlers first check
 * m_eSettingChg, which marks one setting change in progress at a time. Each change is copied
 * between m_clsCF and Program.s_clsCfg and then saved with bWrite followed by bWriteCmd(null) and
 * bWriteCmdReady. Screen updates go through SetProp and SetPropText, and pop-up controls are added
 * through AddControl, which switches to the UI thread with Invoke when needed. Pass/fail results
 * are worked out across every entry of m_clsDF.m_clsaTapData using the stability level held in
 * m_clsCF.m_dStabLevel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net.NetworkInformation;


using DorroNix;
using GraphCtrl;

namespace PelroTo
{
    public partial class frmHeatRun : Form
    {
        /// <summary>
        /// Matches AddControl's parameters, so AddControl can pass itself to Invoke when called off
        /// the UI thread.
        /// </summary>
        private delegate void AddControlCallback(frmHeatRun frm, Control ctrl);

        /// <summary>
        /// Groups the controls one text update may touch; it is passed by value through
        /// SetTextCallback.
        /// </summary>
        private struct FieldToUpdate
        {
            public TextBox txtbx;
            public TextBox txtbx1;
            public Button btn;
            public Label lbl;
        }

        public delegate void MTODataHandler(object Hardware, MTODataEventArgs MTOData);
        /// <summary>
        /// Parameter list matches the SetProp calls below: a flag, an eCtrlsAvailable index as int,
        /// the property to change, and the target control.
        /// </summary>
        private delegate void SetPropCallback(bool bSet, int iValue, eControlProp eProperty, Control ctrl);
        private delegate void SetPropTextCallback(string strValue, Control ctrl);
        private delegate void SetTextCallback(string text, eMTODataType eDataType, FieldToUpdate fldUpd);

        /// <summary>
        /// Values are cast to int and passed as SetProp's second argument; BTN_LAST comes after the
        /// last button entry.
        /// </summary>
        private enum eCtrlsAvailable
        {
            BTN_TEST_SETUP,
            BTN_START_REF_TIME,
            BTN_TEST,
            BTN_ABORT,
            BTN_RECORD_READING,
            BTN_RECORD_READING_STOP,

            BTN_LAST
        }

        public delegate void InvokeDelegate();

        /// <summary>
        /// When enabling, later SetProp calls override earlier ones on the same control. In state
        /// TS_LAST the second vEnable_settings(true, true) call also turns on the current button,
        /// and a non-null btnFocus takes focus last, so it wins over btnCancelTest. btnDisableBB4M
        /// follows bEnable in both branches.
        /// </summary>
        private void vEnable_buttons(bool bEnable, Button btnFocus)
        {
            if (bEnable)
            {
                // Settings are only unlocked while connected and while Program.m_bXfrmrCharged is
                // false; the current button stays off in this call.
                if ((m_bConnected) && (!Program.m_bXfrmrCharged))
                {
                    vEnable_settings(true, false);
                }

                if (m_etsTestState == eTestState.TS_LAST)
                {
                    SetProp(true, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_ENABLE, btnTest);
                    SetProp(true, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_FOCUS, btnCancelTest);
                    SetProp(true, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_ENABLE, btnStartRefTime);
                    vEnable_settings(true, true);
                }

                // In TS_NEXT_TEST only the test button is enabled; the settings keep whatever
                // state they already had.
                if (m_etsTestState == eTestState.TS_NEXT_TEST)
                {
                    SetProp(true, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_ENABLE, btnTest);
                }

                if (btnFocus != null)
                {
                    SetProp(true, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_FOCUS, btnFocus);
                }
                SetProp(true, (int)eCtrlsAvailable.BTN_TEST, eControlProp.FP_ENABLE, btnDisableBB4M);

            }
            else
            {
                SetProp(false, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_ENABLE, btnTest);
                SetProp(false, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_FOCUS, btnCancelTest);
                vEnable_settings(false, false);
                SetProp(false, (int)eCtrlsAvailable.BTN_TEST, eControlProp.FP_ENABLE, btnDisableBB4M);
            }
        }

        /// <summary>
        /// Returns true only when connected, no cancel or stop is pending, and no other setting
        /// change is in progress. The stability picture-box handlers use it to block a second
        /// change while one is being applied.
        /// </summary>
        private bool bSetting_chg_ok()
        {
            bool bOK;

            if (m_bConnected && !Program.m_bCancelTest && !m_bStopTest && (m_eSettingChg == eSettingChange.None))
            {
                bOK = true;
            }
            else
            {
                bOK = false;
            }

            return bOK;
        }

        /// <summary>
        /// Chooses the test current for the MWA model only and does nothing when
        /// m_bDisableRecommendedCurrents is set. The wanted current comes from
        /// m_clsCF.m_fMaxCurrent if that is nonzero, or else from the recommended winding currents.
        /// It is then snapped to a value in the configured list for the model type. Whenever the
        /// wanted current is missing, zero or negative, or above the type maximum, an error text is
        /// set and 10 is used. The result is written to both configs and formatted "N2" with US
        /// number format, so 12 becomes "12.00".
        /// </summary>
        private void vUse_recommended_currents()
        {
            if (!m_bDisableRecommendedCurrents)
            {
                float fPrimary, fSecondary, fTertiary, fCurrent, fAvailCurrent;
                float fSelCurrent, fSelCurrentMax, fCurrentMax;
                float fMaxCurrentForType;
                string strType;

                // -1 marks "not chosen yet" for these values; the later checks test for values
                // below 0.
                fSelCurrent = -1;
                fAvailCurrent = -1;
                fSelCurrentMax = -1;
                fCurrentMax = -1;
                int iIndex;
                string strAvailCurrent = "";

                m_strRecommendedCurrentError = "";

                if (Program.s_eMTOModel == eMTOModel.MODEL_MWA)
                {
                    strType = Program.s_clsCfg.strGet_type_attrib(Program.s_eMTOType);
                    iIndex = 0;
                    fMaxCurrentForType = Program.s_clsCfg.fGet_max_current_for_type(strType);

                    if ((m_clsCF.m_strRecommendedIH == "") && (m_clsCF.m_strRecommendedIX == "") && (m_clsCF.m_strRecommendedIY == ""))
                    {
                        if (m_clsCF.m_fMaxCurrent == 0)
                        {
                            m_strRecommendedCurrentError = Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_CURRENT_NONE) + "   " + Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_SELECT_CURRENT);
                            fSelCurrent = 10;
                        }
                        else
                        {
                            fCurrent = m_clsCF.m_fMaxCurrent;
                        }
                    }

                    if (m_strRecommendedCurrentError == "")
                    {
                        // A zero stored maximum means the recommended strings are parsed. Primary
                        // takes priority, then secondary, then tertiary. The checks below replace
                        // that choice with the smaller value when primary is combined with
                        // secondary or tertiary: IH "15" and IX "12" with both flags set give 12.
                        if (m_clsCF.m_fMaxCurrent == 0)
                        {
                            fPrimary = clsMConvert.fConvert_to_single_US(m_clsCF.m_strRecommendedIH);
                            fSecondary = clsMConvert.fConvert_to_single_US(m_clsCF.m_strRecommendedIX);
                            fTertiary = clsMConvert.fConvert_to_single_US(m_clsCF.m_strRecommendedIY);

                            if (m_clsCF.m_bPrimary)
                            {
                                fCurrent = fPrimary;
                            }
                            else
                            {
                                if (m_clsCF.m_bSecondary)
                                {
                                    fCurrent = fSecondary;
                                }
                                else
                                {
                                    fCurrent = fTertiary;
                                }
                            }
                            if (m_clsCF.m_bPrimary && m_clsCF.m_bSecondary) // Select min of Primary & Secondary.
                            {
                                fCurrent = Math.Min(fPrimary, fSecondary);
                            }
                            else
                            {
                                if (m_clsCF.m_bPrimary && m_clsCF.m_bTertiary) // Select min of Primary & Tertiary.
                                {
                                    fCurrent = Math.Min(fPrimary, fTertiary);
                                }
                            }
                        }
                        else
                        {
                            fCurrent = m_clsCF.m_fMaxCurrent;
                        }

                        if (fCurrent > fMaxCurrentForType)
                        {
                            m_strRecommendedCurrentError = Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_CURRENT_EXCEEDS_MAX) + "   " + Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_SELECT_CURRENT);
                            fSelCurrent = 10;
                        }
                        else
                        {
                            if (fCurrent <= 0)
                            {
                                m_strRecommendedCurrentError = Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_CURRENT_NONE) + "   " + Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_SELECT_CURRENT);
                                fSelCurrent = 10;
                            }
                            else
                            {
                                // Walks the configured currents for the type until an empty string
                                // comes back, and also advances iIndex after each entry.
                                // fSelCurrentMax tracks the largest value seen. fCurrentMax holds
                                // the last value below the request. The first value above the
                                // request selects that last lower value, or the higher value
                                // itself if no lower one came before. With the list 5, 10, 20: a
                                // request of 12 gives 10, 3 gives 5, 10 gives 10 exactly, and 25
                                // ends the loop and falls back to 20.
                                while ((strAvailCurrent = Program.s_clsCfg.strGet_current_for_type(ref iIndex, strType)) != "")
                                {
                                    fAvailCurrent = clsMConvert.fConvert_to_single_US(strAvailCurrent);

                                    if (fSelCurrentMax < fAvailCurrent)
                                    {
                                        fSelCurrentMax = fAvailCurrent;
                                    }
                                    if (fCurrent == fAvailCurrent) // Exact match.
                                    {
                                        fSelCurrent = fCurrent;
                                        break;
                                    }
                                    else
                                    {
                                        if (fCurrent < fAvailCurrent)
                                        {
                                            if (fCurrentMax < 0)
                                            {
                                                fSelCurrent = fAvailCurrent;
                                                break;
                                            }
                                            else
                                            {
                                                fSelCurrent = fCurrentMax;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            fCurrentMax = fAvailCurrent;
                                        }
                                    }

                                    iIndex++;
                                }
                                // No match or higher value was found, so the largest listed value
                                // is used. If the list was empty this stays -1.
                                if (fSelCurrent < 0)
                                {
                                    fSelCurrent = fSelCurrentMax;
                                }
                            }
                        }
                    }

                    Program.s_clsCfg.m_fMaxCurrent = fSelCurrent;

                    m_clsCF.m_fMaxCurrent = fSelCurrent;
                    m_clsCF.m_bSettHaveMaxCurrent = true;

                    Program.s_clsCfg.m_strCurrentLevel = m_clsCF.m_fMaxCurrent.ToString("N2", Program.s_nfiUS);
                    Program.s_clsCfg.m_strMaxCurrent = Program.s_clsCfg.m_strCurrentLevel;
                }
            }
        }

        /// <summary>
        /// Restores focus in priority order: btnStartRefTime in state TS_LAST, otherwise cancel,
        /// then manual record, then the test button, as recorded by the m_b...HasFocus flags.
        /// </summary>
        private void vPut_focus_back()
        {
            if (m_etsTestState == eTestState.TS_LAST)
            {
                SetProp(true, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_FOCUS, btnStartRefTime);
            }
            else
            {
                if (m_bCancelButtonHasFocus)
                {
                    SetProp(true, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_FOCUS, btnCancelTest);
                }
                else
                {
                    if (m_bManualRecordButtonHasFocus)
                    {
                        SetProp(true, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_FOCUS, btnRecordReading);
                    }
                    else
                    {
                        SetProp(true, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_FOCUS, btnTest);
                    }
                }
            }
        }

        /// <summary>
        /// bEnableCurrent controls btnCurrent on its own, separate from the other setting buttons,
        /// so callers can lock the current while leaving the rest usable. Each picture box gets the
        /// image matching m_bLastDigitPct, and the enabled and disabled cases pass different
        /// eCtrlsAvailable indices.
        /// </summary>
        private void vEnable_settings(bool bEnable, bool bEnableCurrent)
        {
            SetProp(bEnableCurrent, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_ENABLE, btnCurrent);
            SetProp(bEnable, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_ENABLE, btnStability);
            SetProp(bEnable, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_ENABLE, btnStableTime);
            SetProp(bEnable, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_ENABLE, btnInterval);
            SetProp(bEnable, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_ENABLE, btnTestDuration);
            SetProp(bEnable, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_ENABLE, btnRecordMode);


            if (bEnable)
            {
                SetProp(Program.s_clsCfg.m_bLastDigitPct, (int)eCtrlsAvailable.BTN_RECORD_READING, eControlProp.FP_IMAGE, pbxLastDigitStability);
                SetProp(!Program.s_clsCfg.m_bLastDigitPct, (int)eCtrlsAvailable.BTN_RECORD_READING, eControlProp.FP_IMAGE, pbxPctStability);
            }
            else
            {
                SetProp(Program.s_clsCfg.m_bLastDigitPct, (int)eCtrlsAvailable.BTN_RECORD_READING_STOP, eControlProp.FP_IMAGE, pbxLastDigitStability);
                SetProp(!Program.s_clsCfg.m_bLastDigitPct, (int)eCtrlsAvailable.BTN_RECORD_READING_STOP, eControlProp.FP_IMAGE, pbxPctStability);

            }
        }

        /// <summary>
        /// Builds display text for a stability value. In last-digit mode dStability is ignored and
        /// the text is "±" plus the configured digit level, using the singular word for levels
        /// below 2. In percent mode values up to 99.91 are shown with one decimal, so 99.87 becomes
        /// "99.9"; larger values go through the range check and the default ToString. The percent
        /// word is only appended when bAddPct is true.
        /// </summary>
        private string strFormat_stability_pct(double dStability, bool bAddPct)
        {
            string strStability;

            if (m_clsCF.m_bLastDigitPct)
            {
                strStability = "±" + Program.s_clsCfg.m_strResStabLevelLastDig + " ";
                if (Program.s_clsCfg.m_uStabLevelLastDig < 2)
                {
                    strStability += Program.s_clsLang.strGet_text(eLanguageID.DIGIT);
                }
                else
                {
                    strStability += Program.s_clsLang.strGet_text(eLanguageID.DIGITS);
                }
            }
            else
            {
                if (dStability <= 99.91)
                {
                    strStability = dStability.ToString("N1");
                }
                else
                {
                    if ((dStability >= 99.4) && (dStability <= 99.6))
                    {
                        strStability = dStability.ToString("N2");
                    }
                    else
                    {
                        strStability = dStability.ToString();
                    }
                }
                if (bAddPct)
                {
                    strStability += " " + Program.s_clsLang.strGet_text(eLanguageID.PERCENT);
                }
            }

            return strStability;
        }

        /// <summary>
        /// Writes the current setting onto btnStability and fills in defaults first: "1" digit or
        /// "99.9" percent when the stored text is empty. The digit/digits choice reads
        /// m_uSelStabilityLastDig as it stands at the time of the call.
        /// </summary>
        private void vShow_stability()
        {
            if (m_clsCF.m_bLastDigitPct)
            {
                if (m_strResStabLevelLastDig == "")
                {
                    m_strResStabLevelLastDig = "1";
                }

                btnStability.Text = "±" + m_strResStabLevelLastDig + " ";
                if (m_uSelStabilityLastDig < 2)
                {
                    btnStability.Text += Program.s_clsLang.strGet_text(eLanguageID.DIGIT);
                }
                else
                {
                    btnStability.Text += Program.s_clsLang.strGet_text(eLanguageID.DIGITS);
                }
            }
            else
            {
                if (m_strResStabLevelPct == "")
                {
                    m_strResStabLevelPct = "99.9";
                }

                btnStability.Text = m_strResStabLevelPct + " " + Program.s_clsLang.strGet_text(eLanguageID.PERCENT);
            }
        }

        /// <summary>
        /// Switches between last-digit and percent mode, whichever one is active, rather than
        /// forcing last-digit. m_eSettingChg is set to Stability during the change so
        /// bSetting_chg_ok rejects other changes, and it is reset to None at the end. The temporary
        /// change text on btnStability is replaced straight away by vShow_stability.
        /// </summary>
        private void pbxLastDigitStability_Click(object sender, EventArgs e)
        {
            if (bSetting_chg_ok())
            {
                m_eSettingChg = eSettingChange.Stability;
                if (m_clsCF.m_bLastDigitPct)
                {
                    m_clsCF.m_bLastDigitPct = false;
                    btnStability.Text = Program.s_clsLang.strGet_text(eLanguageID.PCT_CHANGE);
                }
                else
                {
                    m_clsCF.m_bLastDigitPct = true;
                    btnStability.Text = Program.s_clsLang.strGet_text(eLanguageID.LAST_DIGIT_CHANGE);
                }
                Program.s_clsCfg.m_bLastDigitPct = m_clsCF.m_bLastDigitPct;
                vShow_stability();

                // Loads the last-digit level into m_uSelStabilityLastDig, the config and
                // m_clsCF.m_dStabLevel. This happens after vShow_stability has already used the
                // old value.
                m_uSelStabilityLastDig = clsMConvert.uConvert_to_ushort(m_strResStabLevelLastDig);
                Program.s_clsCfg.m_uStabLevelLastDig = m_uSelStabilityLastDig;
                m_clsCF.m_dStabLevel = m_uSelStabilityLastDig;

                SetProp(Program.s_clsCfg.m_bLastDigitPct, (int)eCtrlsAvailable.BTN_RECORD_READING, eControlProp.FP_IMAGE, pbxLastDigitStability);
                SetProp(!Program.s_clsCfg.m_bLastDigitPct, (int)eCtrlsAvailable.BTN_RECORD_READING, eControlProp.FP_IMAGE, pbxPctStability);

                vDisplay_stability();

                // Saves the config first, then sends the command file to m_clsCF.
                Program.s_clsCfg.bWrite();
                m_clsCF.bWriteCmd(null);
                m_clsCF.bWriteCmdReady();

                m_eSettingChg = eSettingChange.None;
            }
        }

        /// <summary>
        /// Same toggle as the last-digit handler, except that it loads the percent level into
        /// m_dSelStabilityPct, the config and m_clsCF.m_dStabLevel.
        /// </summary>
        private void pbxPctStability_Click(object sender, EventArgs e)
        {
            if (bSetting_chg_ok())
            {
                m_eSettingChg = eSettingChange.Stability;
                if (m_clsCF.m_bLastDigitPct)
                {
                    m_clsCF.m_bLastDigitPct = false;
                    btnStability.Text = Program.s_clsLang.strGet_text(eLanguageID.PCT_CHANGE);
                }
                else
                {
                    m_clsCF.m_bLastDigitPct = true;
                    btnStability.Text = Program.s_clsLang.strGet_text(eLanguageID.LAST_DIGIT_CHANGE);
                }
                Program.s_clsCfg.m_bLastDigitPct = m_clsCF.m_bLastDigitPct;
                vShow_stability();

                m_dSelStabilityPct = clsMConvert.dConvert_to_double(m_strResStabLevelPct);
                Program.s_clsCfg.m_dStabLevelPct = m_dSelStabilityPct;
                m_clsCF.m_dStabLevel = m_dSelStabilityPct;

                SetProp(!Program.s_clsCfg.m_bLastDigitPct, (int)eCtrlsAvailable.BTN_RECORD_READING, eControlProp.FP_IMAGE, pbxPctStability);
                SetProp(Program.s_clsCfg.m_bLastDigitPct, (int)eCtrlsAvailable.BTN_RECORD_READING, eControlProp.FP_IMAGE, pbxLastDigitStability);

                vDisplay_stability();

                Program.s_clsCfg.bWrite();
                m_clsCF.bWriteCmd(null);
                m_clsCF.bWriteCmdReady();

                m_eSettingChg = eSettingChange.None;
            }
        }

        /// <summary>
        /// Works as a toggle. With no change in progress it opens a ctrlSelectItem list below
        /// btnRecordMode. The position is converted to form coordinates by adding the group box
        /// offset. btnStartRefTime's enabled state is saved to m_bBtnRefTimeEnabled before that
        /// button is disabled. A second click while HeatRunMode is active removes the list again.
        /// </summary>
        private void btnRecordMode_Click(object sender, EventArgs e)
        {
            int iSel;
            string[] strItems = new string[3];

            if (m_eSettingChg == eSettingChange.None)
            {
                m_bBtnRefTimeEnabled = btnStartRefTime.Enabled;
                SetProp(false, 0, eControlProp.FP_ENABLE, btnStartRefTime);
                m_eSettingChg = eSettingChange.HeatRunMode;
                m_btnActiveButton = btnRecordMode;

                m_ctrlSelItem = new ctrlSelectItem();
                m_ctrlSelItem.ControlRemoved += new ControlEventHandler(Control_Removed);
                m_ctrlSelItem.ParentHeight = btnRecordMode.Height;
                m_ctrlSelItem.InitialLocation = new Point(grpbxTestSetupSettings.Left + btnRecordMode.Left, grpbxTestSetupSettings.Top + btnRecordMode.Bottom);
                m_ctrlSelItem.ParentRight = grpbxTestSetupSettings.Left + btnRecordMode.Right;

                strItems[0] = Program.s_clsLang.strGet_text(eLanguageID.HR_AUTOMATIC);
                strItems[1] = Program.s_clsLang.strGet_text(eLanguageID.HR_MANUAL_1_PHASE);
                strItems[2] = Program.s_clsLang.strGet_text(eLanguageID.HR_MANUAL_3_PHASE);
                // Maps the stored mode to a list index: AUTOMATIC to 0, SEMI_AUTO_1PH to 1, any
                // other mode to 2, matching the order of strItems.
                if (Program.s_clsCfg.m_eHRAutomatic == clsConfig.eHRModes.AUTOMATIC)
                {
                    iSel = 0;
                }
                else
                {
                    if (Program.s_clsCfg.m_eHRAutomatic == clsConfig.eHRModes.SEMI_AUTO_1PH)
                    {
                        iSel = 1;
                    }
                    else
                    {
                        iSel = 2;
                    }
                }
                m_ctrlSelItem.vSet_items(strItems, iSel);

                vAdd_control(m_ctrlSelItem);
            }
            else
            {
                if (m_eSettingChg == eSettingChange.HeatRunMode)
                {
                    vRemove_control(m_ctrlSelItem, m_ctrlSelItem.ClosedByEnterKey);
                }
            }
        }

        /// <summary>
        /// Flips the auto program-close flag, copies it to the config, updates its picture, and
        /// saves both files. It only runs when no other setting change is in progress.
        /// </summary>
        private void pbxAutoPgmClose_Click(object sender, EventArgs e)
        {
            if (m_eSettingChg == eSettingChange.None)
            {
                if (m_clsCF.m_bAutoPgmClose)
                {
                    m_clsCF.m_bAutoPgmClose = false;
                }
                else
                {
                    m_clsCF.m_bAutoPgmClose = true;
                }

                Program.s_clsCfg.m_bAutoPgmClose = m_clsCF.m_bAutoPgmClose;

                SetProp(Program.s_clsCfg.m_bAutoPgmClose, (int)eCtrlsAvailable.BTN_RECORD_READING, eControlProp.FP_IMAGE, pbxAutoPgmClose);

                Program.s_clsCfg.bWrite();

                m_clsCF.bWriteCmd(null);
                m_clsCF.bWriteCmdReady();
            }
        }

        /// <summary>
        /// Automatic data recording is on only in AUTOMATIC mode and off in both manual modes; the
        /// result is copied into both configs.
        /// </summary>
        private void vSet_auto_data_record()
        {
            if (m_eAutomatic == clsConfig.eHRModes.AUTOMATIC)
            {
                m_bAutoDataRecord = true;
            }
            else
            {
                m_bAutoDataRecord = false;
            }
            Program.s_clsCfg.m_bAutoDataRec = m_bAutoDataRecord;
            m_clsCF.m_bAutoDataRec = m_bAutoDataRecord;
        }

        /// <summary>
        /// In last-digit mode, reads the resistance text box for the current test part (1, 2, or
        /// anything else for the third; H side or X side) and counts the digits after its first
        /// '.'. dValue is divided by 10 to that power and formatted with the same number of
        /// decimals. For example, text "12.345" with dValue 4 gives "0.004". If the box has no '.',
        /// or percent mode is active, strValue is returned unchanged. The mode is read from
        /// Program.s_clsCF.
        /// </summary>
        private string strFmt_stability(bool bHSide, double dValue, string strValue)
        {
            string strNewValue = "";
            string strText;
            int iPos;
            int iNumDec = 0;

            if (Program.s_clsCF.m_bLastDigitPct)
            {
                if (bHSide)
                {
                    if (m_iTestPart == 1) { strText = txtRh.Text; }
                    else if (m_iTestPart == 2) { strText = txtRh1.Text; }
                    else { strText = txtRh2.Text; }

                    if ((iPos = strText.IndexOf(".")) >= 0)
                    {
                        iNumDec = strText.Length - iPos - 1;
                    }
                    else
                    {
                        strNewValue = strValue;
                    }
                }
                else
                {
                    if (m_iTestPart == 1) { strText = txtRx.Text; }
                    else if (m_iTestPart == 2) { strText = txtRx1.Text; }
                    else { strText = txtRx2.Text; }

                    if ((iPos = strText.IndexOf(".")) >= 0)
                    {
                        iNumDec = strText.Length - iPos - 1;
                    }
                    else
                    {
                        strNewValue = strValue;
                    }
                }

                // An empty strNewValue here means a decimal point was found; if the '.' is the
                // last character, iNumDec is 0 and the value is formatted with no decimals.
                if (strNewValue == "")
                {
                    dValue /= Math.Pow(10, iNumDec);
                    strNewValue = dValue.ToString("N" + iNumDec.ToString());
                }
            }
            else
            {
                strNewValue = strValue;
            }

            return strNewValue;
        }

        /// <summary>
        /// Sets both stability column labels to the digit or percent heading, reading the mode from
        /// Program.s_clsCF.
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

        /// <summary>
        /// First stores decimal-place counts from all six resistance boxes, but only for the
        /// current cycle m_iHRCycle; boxes without a '.' keep their previous count. Then it
        /// recomputes pass flags for every tap entry. Last-digit mode compares rounded settled
        /// values against the rounded level. Percent mode passes a reading when it is at or above
        /// m_dStabLevel, so 99.95 passes against 99.9.
        /// </summary>
        private void vCalc_stability_pass_fail()
        {
            int iStability;
            int iDecPl;
            int iCycle = m_iHRCycle;

            if ((iDecPl = txtRh.Text.IndexOf(".")) >= 0)
            {
                m_clsDF.m_clsaTapData[iCycle].m_structSDH.m_iNumDecPlaces1 = txtRh.Text.Length - iDecPl - 1;
            }
            if ((iDecPl = txtRh1.Text.IndexOf(".")) >= 0)
            {
                m_clsDF.m_clsaTapData[iCycle].m_structSDH.m_iNumDecPlaces2 = txtRh1.Text.Length - iDecPl - 1;
            }
            if ((iDecPl = txtRh2.Text.IndexOf(".")) >= 0)
            {
                m_clsDF.m_clsaTapData[iCycle].m_structSDH.m_iNumDecPlaces3 = txtRh2.Text.Length - iDecPl - 1;
            }
            if ((iDecPl = txtRx.Text.IndexOf(".")) >= 0)
            {
                m_clsDF.m_clsaTapData[iCycle].m_structSDX.m_iNumDecPlaces1 = txtRx.Text.Length - iDecPl - 1;
            }
            if ((iDecPl = txtRx1.Text.IndexOf(".")) >= 0)
            {
                m_clsDF.m_clsaTapData[iCycle].m_structSDX.m_iNumDecPlaces2 = txtRx1.Text.Length - iDecPl - 1;
            }
            if ((iDecPl = txtRx2.Text.IndexOf(".")) >= 0)
            {
                m_clsDF.m_clsaTapData[iCycle].m_structSDX.m_iNumDecPlaces3 = txtRx2.Text.Length - iDecPl - 1;
            }

            // Math.Round with no mode rounds halves to even, so a level of 2.5 becomes 2.
            iStability = (int)Math.Round(m_clsCF.m_dStabLevel, 0);

            clsTapData clsTD;
            if (Program.s_clsCF.m_bLastDigitPct)
            {
                for (int i = 0; i < m_clsDF.m_clsaTapData.Length; i++)
                {
                    clsTD = m_clsDF.m_clsaTapData[i];

                    clsTD.m_structSDH.m_bPass1 = bGet_last_digit_pass_fail(clsTD.m_structSDH.m_dSettled1, iStability);
                    clsTD.m_structSDH.m_bPass2 = bGet_last_digit_pass_fail(clsTD.m_structSDH.m_dSettled2, iStability);
                    clsTD.m_structSDH.m_bPass3 = bGet_last_digit_pass_fail(clsTD.m_structSDH.m_dSettled3, iStability);
                    clsTD.m_structSDX.m_bPass1 = bGet_last_digit_pass_fail(clsTD.m_structSDX.m_dSettled1, iStability);
                    clsTD.m_structSDX.m_bPass2 = bGet_last_digit_pass_fail(clsTD.m_structSDX.m_dSettled2, iStability);
                    clsTD.m_structSDX.m_bPass3 = bGet_last_digit_pass_fail(clsTD.m_structSDX.m_dSettled3, iStability);
                }
            }
            else // Percent test
            {
                // A reading of -100000 also fails here, because it is below any positive level.
                for (int i = 0; i < m_clsDF.m_clsaTapData.Length; i++)
                {
                    clsTD = m_clsDF.m_clsaTapData[i];

                    clsTD.m_structSDH.m_bPass1 = (clsTD.m_structSDH.m_dSettled1 >= m_clsCF.m_dStabLevel);
                    clsTD.m_structSDH.m_bPass2 = (clsTD.m_structSDH.m_dSettled2 >= m_clsCF.m_dStabLevel);
                    clsTD.m_structSDH.m_bPass3 = (clsTD.m_structSDH.m_dSettled3 >= m_clsCF.m_dStabLevel);
                    clsTD.m_structSDX.m_bPass1 = (clsTD.m_structSDX.m_dSettled1 >= m_clsCF.m_dStabLevel);
                    clsTD.m_structSDX.m_bPass2 = (clsTD.m_structSDX.m_dSettled2 >= m_clsCF.m_dStabLevel);
                    clsTD.m_structSDX.m_bPass3 = (clsTD.m_structSDX.m_dSettled3 >= m_clsCF.m_dStabLevel);
                }
            }
        }

        /// <summary>
        /// -100000 means no reading was taken, and such a reading always fails. Other readings are
        /// rounded and pass when their size is within iStability in either direction: -1.6 rounds
        /// to -2 and passes with iStability 2, while 2.6 rounds to 3 and fails.
        /// </summary>
        private bool bGet_last_digit_pass_fail(double dSettled, int iStability)
        {
            int iSettled;
            bool bPass = false;

            if (dSettled != -100000d)
            {
                iSettled = (int)Math.Round(dSettled, 0);
                if (Math.Abs(iSettled) <= iStability)
                {
                    bPass = true;
                }
                else
                {
                    bPass = false;
                }
            }
            else
            {
                bPass = false;  // No reading so cannot pass.
            }

            return bPass;
        }

        /// <summary>
        /// Adds the control, then brings it in front of the existing controls and gives it focus,
        /// so a pop-up list does not open behind the buttons.
        /// </summary>
        private void vAdd_control(Control ctrl)
        {
            AddControl(this, ctrl);
            SetProp(true, 0, eControlProp.FP_BRING_TO_FRONT, ctrl);
            SetProp(true, 0, eControlProp.FP_FOCUS, ctrl);
        }

        /// <summary>
        /// When called off the UI thread, re-enters itself through Invoke, which waits until the
        /// control has been added on the UI thread.
        /// </summary>
        public void AddControl(frmHeatRun frm, Control ctrl)
        {
            if (frm.InvokeRequired)
            {
                AddControlCallback d = new AddControlCallback(AddControl);
                Invoke(d, new object[] { frm, ctrl });
            }
            else
            {
                frm.Controls.Add(ctrl);
            }
        }

        /// <summary>
        /// Does nothing to BB4M unless m_bBB4MButtonEnabled is set. A running blink timer means
        /// BB4M is already disabled, so a click turns it back on without asking. Otherwise the
        /// warning dialog must return OK before BB4M is disabled. Either way, focus goes back to
        /// m_ctrlFocused afterwards.
        /// </summary>
        private void btnDisableBB4M_Click(object sender, EventArgs e)
        {
            if (m_bBB4MButtonEnabled)
            {
                if (!tmrDisableBB4M.Enabled)
                {
                    frmDisableBB4MWarn fdbw = new frmDisableBB4MWarn();
                    fdbw.ShowDialog();
                    if (fdbw.m_dr == DialogResult.OK)
                    {
                        vDisable_BB4M(true);
                    }
                    fdbw.Dispose();
                }
                else
                {
                    vDisable_BB4M(false);
                }
            }

            if (m_ctrlFocused != null)
            {
                SetProp(true, (int)eCtrlsAvailable.BTN_TEST_SETUP, eControlProp.FP_FOCUS, m_ctrlFocused);
            }
        }

        /// <summary>
        /// Swaps the button between the on and off blink images on each tick. When the form is
        /// closing, the timer is stopped, but this tick still swaps the image once.
        /// </summary>
        private void tmrDisableBB4M_Tick(object sender, EventArgs e)
        {
            if (m_bFormClosing)
            {
                tmrDisableBB4M.Stop();
            }
            if (m_bBlinkDisableBB4M)
            {
                btnDisableBB4M.Image = Properties.Resources.DisableBB4MBlinkOff;
                m_bBlinkDisableBB4M = false;
            }
            else
            {
                btnDisableBB4M.Image = Properties.Resources.DisableBB4MBlinkOn;
                m_bBlinkDisableBB4M = true;
            }
        }

        /// <summary>
        /// Disabling sets the flag and starts the blink timer. Enabling stops the timer, restores
        /// the plain image, and resets m_bBlinkDisableBB4M to true, so the next blink starts with
        /// the off image.
        /// </summary>
        public void vDisable_BB4M(bool bDisable)
        {
            if (bDisable)
            {
                m_bDisableBB4M = true;
                tmrDisableBB4M.Start();
            }
            else
            {
                m_bDisableBB4M = false;
                tmrDisableBB4M.Stop();
                btnDisableBB4M.Image = Properties.Resources.DisableBB4M;
                m_bBlinkDisableBB4M = true;
            }
        }
    }
}
