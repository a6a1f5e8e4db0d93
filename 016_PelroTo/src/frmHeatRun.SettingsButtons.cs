/*
 * Handles the heat-run form's test settings, both as read from the command file and as edited
 * through pop-up pickers. bProcess_cmd_settings validates each setting the command file supplies,
 * replaces out-of-range values with defaults, copies the results into the shared Program.s_clsCfg
 * configuration and writes it, and vProcess_cmd_settings_update turns the resulting error flags
 * into a warning box. Each settings button's click handler opens a ctrlSelectItem or
 * ctrlSelectValue pop-up, recording the setting being edited in m_eSettingChg and the button in
 * m_btnActiveButton. When the pop-up is removed, Control_Removed applies the picked value to both
 * m_clsCF and the configuration, rewrites the config and command files, and vRemove_control
 * restores state and focus. While a setting cannot be changed, the same clicks only return focus
 * to the cancel, record or test button, as tracked by the GotFocus handlers, or close an open
 * pop-up for that setting.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing.Imaging;
using DorroNix;
using MMessageBox;
using System.Drawing;
using GraphCtrl;

namespace PelroTo
{
    public partial class frmHeatRun : System.Windows.Forms.Form
    {
        /// <summary>
        /// Returns a shortened winding label whose form depends on m_clsCF.m_strXfrmrStd. Only
        /// "AUS", "Australian" and "IEC" are matched, exactly; any other value, null included,
        /// falls to the last branch. The input must be long enough for the Substring calls: fewer
        /// than two characters throws ArgumentOutOfRangeException in the first two branches, and an
        /// empty string throws in the last.
        /// </summary>
        string strGet_non_neutral_winding_num(string strWinding)
        {
            string strWindingNum;
            if (m_clsCF.m_strXfrmrStd == "AUS" || m_clsCF.m_strXfrmrStd == "Australian")
            {
                // Don't return the 'N' either.

                if (strWinding.ToUpper().IndexOf('N') == 0)
                {
                    // The leading 'N' test is case-insensitive because of ToUpper. The first two
                    // characters are skipped and the rest returned, so "NX12" gives "12" and a
                    // two-character input gives "".
                    strWindingNum = strWinding.Substring(2);
                }
                else
                {
                    // Without a leading N only the first two characters are kept, e.g. "AB34"
                    // gives "AB".
                    strWindingNum = strWinding.Substring(0, 2);
                }
            }
            else if (m_clsCF.m_strXfrmrStd == "IEC")
            {
                // Don't return the 'N' either.

                if (strWinding.ToUpper().IndexOf('N') == 1)
                {
                    // IndexOf finds the first N, so a name starting with N never takes this path;
                    // here the N must be the second character. The first three characters are
                    // dropped, e.g. "XNY5" gives "5".
                    strWindingNum = strWinding.Substring(3);
                }
                else
                {
                    // The first character is always the color, if there is a second character, it is always the number
                    // for the 'non neutral' winding.

                    strWindingNum = strWinding.Substring(0, 2);
                }
            }
            else
            {
                // The first character is always the color, if there is a second character, it is always the number
                // for the 'non neutral' winding.

                strWindingNum = strWinding.Substring(0, 1);
                // IndexOf('0') == 1 means the first zero is the second character; the last
                // character is then appended instead of that zero, so "A05" gives "A5" and "A0"
                // gives "A0".
                if (strWinding.IndexOf('0') == 1)
                {
                    strWindingNum += strWinding.Substring((strWinding.Length - 1), 1);
                }
                else if (strWinding.Length > 1)
                {
                    // Otherwise the second character is kept when present, so "B2x" gives "B2" and
                    // "C" stays "C".
                    strWindingNum += strWinding.Substring(1, 1);
                }
            }
            return strWindingNum;
        }


        // get settings from cmd file. Validate and set to config file if needed.

        private bool bProcess_cmd_settings()
        {
            // For each setting the command file supplied (the m_bSettHave flags), the value is
            // range-checked, replaced by a default and flagged on error, then copied into
            // Program.s_clsCfg. For auto-close, duration and interval, an absent value is instead
            // taken back from the configuration. Returns true when any m_bSettErr flag is set,
            // after listing each failure in the status area and writing the configuration.
            bool bErr = false;

            // Apply the recommended currents

            vUse_recommended_currents();

            // Get max current, validate and set to config file.

            if (m_clsCF.m_bSettHaveMaxCurrent)
            {
                // bValidate_test_current receives the current by ref and may change it; its return
                // value becomes the max-current error flag that feeds bErr and the status message
                // below.
                m_clsCF.m_bSettErrMaxCurrent = Program.clsFnc.bValidate_test_current(m_clsCF.MTOType, ref m_clsCF.m_fMaxCurrent);
                // The validated current is stored as a float and as a two-decimal string in the US
                // number format, e.g. 12.5 becomes "12.50". The current-level and max-current
                // strings are kept equal.
                Program.s_clsCfg.m_fMaxCurrent = m_clsCF.m_fMaxCurrent;
                Program.s_clsCfg.m_strCurrentLevel = m_clsCF.m_fMaxCurrent.ToString("N2", Program.s_nfiUS);
                Program.s_clsCfg.m_strMaxCurrent = Program.s_clsCfg.m_strCurrentLevel;
            }

            // The auto-close error flag is not set in this method, only read. When it is set, the
            // setting falls back to true before being copied to the configuration.
            if (m_clsCF.m_bSettHaveAutoPgmClose)
            {
                // If error, set to default.

                if (m_clsCF.m_bSettErrAutoPgmClose)
                {
                    m_clsCF.m_bAutoPgmClose = true;
                }

                Program.s_clsCfg.m_bAutoPgmClose = m_clsCF.m_bAutoPgmClose;
            }
            else
            {
                // Without a command-file value the setting flows the other way, so m_clsCF matches
                // the configuration afterwards.
                m_clsCF.m_bAutoPgmClose = Program.s_clsCfg.m_bAutoPgmClose;
            }

            if (m_clsCF.m_bSettHaveResTimLim)
            {
                // Accepted range is 2 to 100 seconds inclusive; anything outside becomes 5 and is
                // flagged. The picker in btnStableTime_Click uses the same bounds.
                if (m_clsCF.m_uiResTimLim < 2 || m_clsCF.m_uiResTimLim > 100)
                {
                    m_clsCF.m_uiResTimLim = 5;
                    m_clsCF.m_bSettErrResTimLim = true;
                }
                Program.s_clsCfg.m_uiResTimLim = m_clsCF.m_uiResTimLim;
                // The millisecond copy must be refreshed together with the seconds value, e.g. 5
                // seconds gives 5000.
                Program.s_clsCfg.m_uiResTimLimMSec = Program.s_clsCfg.m_uiResTimLim * 1000;
            }

            // The stability mode is copied unconditionally, before the level check. It decides
            // which range the level is checked against and which picture box is shown below.
            Program.s_clsCfg.m_bLastDigitPct = m_clsCF.m_bLastDigitPct;

            if (m_clsCF.m_bSettHaveResStabLevel)
            {
                // In percent mode the level must lie between 99.5 and 100.0 inclusive, and a
                // failure resets it to 99.5. The value then goes to the config number, its
                // formatted string and the form's own selected-stability fields.
                if (!m_clsCF.m_bLastDigitPct)
                {
                    // LevelStablePct

                    if (m_clsCF.m_dStabLevel < (double)99.5 || m_clsCF.m_dStabLevel > 100.0)
                    {
                        // If error, set to default

                        m_clsCF.m_dStabLevel = 99.5;
                        m_clsCF.m_bSettErrResStabLevel = true;
                    }

                    Program.s_clsCfg.m_dStabLevelPct = m_clsCF.m_dStabLevel;
                    Program.s_clsCfg.m_strResStabLevelPct = strFormat_stability_pct(m_clsCF.m_dStabLevel, false);
                    m_strResStabLevelPct = Program.s_clsCfg.m_strResStabLevelPct;
                    m_dSelStabilityPct = Program.s_clsCfg.m_dStabLevelPct;
                }
                else
                {
                    // Last Digit

                    if (m_clsCF.m_dStabLevel < 0 || m_clsCF.m_dStabLevel > 9)
                    {
                        // If error, set to default

                        m_clsCF.m_dStabLevel = 0;
                        m_clsCF.m_bSettErrResStabLevel = true;
                    }

                    // In last-digit mode the level is limited to 0 through 9 with a default of 0,
                    // so the UInt16 cast gets a value in that range. The cast drops any fractional
                    // part.
                    Program.s_clsCfg.m_uStabLevelLastDig = (UInt16)m_clsCF.m_dStabLevel;
                    Program.s_clsCfg.m_strResStabLevelLastDig = m_clsCF.m_dStabLevel.ToString();
                    m_strResStabLevelLastDig = Program.s_clsCfg.m_strResStabLevelLastDig;
                    m_uSelStabilityLastDig = Program.s_clsCfg.m_uStabLevelLastDig;
                }

                // The mode flag and its inverse are passed to the two picture boxes so they show
                // opposite states. This runs only when the command file supplied a stability
                // level.
                SetProp(Program.s_clsCfg.m_bLastDigitPct, (int)eControlType.CONTROL_PICTUREBOX, eControlProp.FP_IMAGE, pbxLastDigitStability);
                SetProp(!Program.s_clsCfg.m_bLastDigitPct, (int)eControlType.CONTROL_PICTUREBOX, eControlProp.FP_IMAGE, pbxPctStability);
            }

            if (m_clsCF.m_bSettHaveHeatRunDuration)
            {
                // Duration is accepted from 1 to c_iHeatRunDurationMax; values outside become 10
                // and are flagged. btnTestDuration_Click instead bounds its picker by the
                // configuration's minimum and maximum.
                if (m_clsCF.m_iHeatRunDuration < 1 || m_clsCF.m_iHeatRunDuration > c_iHeatRunDurationMax)
                {
                    m_clsCF.m_iHeatRunDuration = 10;
                    m_clsCF.m_bSettErrHeatRunDuration = true;
                }
                Program.s_clsCfg.HeatRunDuration = m_clsCF.m_iHeatRunDuration;
            }
            else
            {
                // Continue with existing duration

                m_clsCF.m_iHeatRunDuration = Program.s_clsCfg.HeatRunDuration;
            }

            if (m_clsCF.m_bSettHaveHeatRunInterval)
            {
                // Interval is accepted from 1 to 600; values outside become 15 and are flagged.
                // The picker in btnInterval_Click uses the configuration's own interval minimum
                // and maximum.
                if (m_clsCF.m_iHeatRunInterval < 1 || m_clsCF.m_iHeatRunInterval > 600)
                {
                    m_clsCF.m_iHeatRunInterval = 15;
                    m_clsCF.m_bSettErrHeatRunInterval = true;
                }
                Program.s_clsCfg.HeatRunInterval = m_clsCF.m_iHeatRunInterval;
            }
            else
            {
                // Continue with existing interval

                m_clsCF.m_iHeatRunInterval = Program.s_clsCfg.HeatRunInterval;
            }

            if (m_clsCF.m_bSettHaveHRAutomatic)
            {
                // A mode that came out of the command file as -1 is treated as invalid, replaced
                // by AUTOMATIC and flagged.
                if ((int)m_clsCF.m_eHRAutomatic == -1)
                {
                    // Set info error first, so proper info processed. 
                    
                    m_clsCF.m_eHRAutomatic = clsConfig.eHRModes.AUTOMATIC;
                    m_clsCF.m_bSettErrHRAutomatic = true;
                }
                // The mode is stored in three places: the command-file object, the configuration
                // and m_eAutomatic. The record-mode caption is chosen to match, and any mode other
                // than the two named ones shows the three-phase caption.
                Program.s_clsCfg.m_eHRAutomatic = m_clsCF.m_eHRAutomatic;
                m_eAutomatic = m_clsCF.m_eHRAutomatic;

                if (m_clsCF.m_eHRAutomatic == clsConfig.eHRModes.AUTOMATIC)
                {
                    btnRecordMode.Text = Program.s_clsLang.strGet_text(eLanguageID.HR_AUTOMATIC);
                }
                else if (m_clsCF.m_eHRAutomatic == clsConfig.eHRModes.SEMI_AUTO_1PH)
                {
                    btnRecordMode.Text = Program.s_clsLang.strGet_text(eLanguageID.HR_MANUAL_1_PHASE);
                }
                else
                {
                    btnRecordMode.Text = Program.s_clsLang.strGet_text(eLanguageID.HR_MANUAL_3_PHASE);
                }
            }


            // Runs whether or not the command file held a mode.
            vSet_auto_data_record();

            // The chain of if (!bErr) tests amounts to a logical OR of the seven error flags.
            bErr = m_clsCF.m_bSettErrMaxCurrent;
            if (!bErr)
            {
                bErr = m_clsCF.m_bSettErrResStabLevel;
            }
            if (!bErr)
            {
                bErr = m_clsCF.m_bSettErrResTimLim;
            }
            if (!bErr)
            {
                bErr = m_clsCF.m_bSettErrAutoPgmClose;
            }
            if (!bErr)
            {
                bErr = m_clsCF.m_bSettErrHeatRunDuration;
            }
            if (!bErr)
            {
                bErr = m_clsCF.m_bSettErrHeatRunInterval;
            }
            if (!bErr)
            {
                bErr = m_clsCF.m_bSettErrHRAutomatic;
            }

            // Show this info in status area. Nobody looks at settings.

            if (m_clsCF.m_bSettErrMaxCurrent)
            {
                // Each failure is reported with the raw text from the command file (the Orig
                // strings), not with the default that replaced it.
                vAdd_test_status("CmdFile ERROR: Max current = " + m_clsCF.m_strMaxCurrentOrig);
            }
            if (m_clsCF.m_bSettErrAutoPgmClose)
            {
                vAdd_test_status("CmdFile ERROR: Auto Pgm Close = " + m_clsCF.m_strAutoPgmCloseOrig);
            }
            if (m_clsCF.m_bSettErrResTimLim)
            {
                vAdd_test_status("CmdFile ERROR: Res Time Limit = " + m_clsCF.m_strResTimLimOrig);
            }
            if (m_clsCF.m_bSettErrResStabLevel)
            {
                vAdd_test_status("CmdFile ERROR: Res Stability level = " + m_clsCF.m_strStabLevelOrig);
            }
            if (m_clsCF.m_bSettErrHeatRunDuration)
            {
                vAdd_test_status("CmdFile ERROR: Heatrun Duration = " + m_clsCF.m_strHeatRunDurationOrig);
            }
            if (m_clsCF.m_bSettErrHeatRunInterval)
            {
                vAdd_test_status("CmdFile ERROR: Heatrun Interval = " + m_clsCF.m_strHeatRunIntervalOrig);
            }
            if (m_clsCF.m_bSettErrHRAutomatic)
            {
                vAdd_test_status("CmdFile ERROR: Heatrun automatic = " + m_clsCF.m_strHRAutomaticOrig);
            }

            // Be sure and write any changes to config file

            Program.s_clsCfg.bWrite();

            // bErr reports only whether any error flag was set; the messages and the configuration
            // write happen before it is returned.
            return bErr;
        } // bProcess_cmd_settings


        private void vProcess_cmd_settings_update(bool bErr)
        {
            // Nothing happens when bErr is false. Otherwise the message starts with a localized
            // heading, a request to verify settings and a settings-in-error title. It then lists
            // one localized setting name per line for each flag set and is shown in a warning box
            // with only an OK button.
            if (bErr)
            {
                string strMsg;

                strMsg = Program.s_clsLang.strGet_text(eLanguageID.CMD_FILE_SETTINGS_ERR1);

                strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.VERIFY_SETTINGS) + "\n\n" +
                      Program.s_clsLang.strGet_text(eLanguageID.SETTINGS_IN_ERROR) + "\n";
                // The names follow a fixed order that differs from the status-area lines in
                // bProcess_cmd_settings, which list the time limit before the stability level.
                if (m_clsCF.m_bSettErrMaxCurrent)
                {
                    strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.CURRENT);
                }
                if (m_clsCF.m_bSettErrAutoPgmClose)
                {
                    strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.CLOSE_WHEN_COMPLETE);
                }
                if (m_clsCF.m_bSettErrResStabLevel)
                {
                    strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.PCT_STABILITY);
                }
                if (m_clsCF.m_bSettErrResTimLim)
                {
                    strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.TIME_FOR_STABLE_READING);
                }
                if (m_clsCF.m_bSettErrHeatRunDuration)
                {
                    strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.TEST_DURATION);
                }
                if (m_clsCF.m_bSettErrHeatRunInterval)
                {
                    strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.INTERVAL);
                }
                if (m_clsCF.m_bSettErrHRAutomatic)
                {
                    strMsg = strMsg + "\n" + Program.s_clsLang.strGet_text(eLanguageID.MODE);
                }
                Program.eShowMsgBox(strMsg, eMBMsgType.WARNING, eMBButtons.OK);
            }
        }

        /// <summary>
        /// Handles the ControlRemoved event subscribed on each pop-up picker. The control is
        /// identified by comparing its Name with a picker class name, so a picker must carry its
        /// class name as its Name for its value to be applied. m_eSettingChg, set when the pop-up
        /// was opened, selects which setting receives the value.
        /// </summary>
        private void Control_Removed(object sender, ControlEventArgs e)
        {
            // Records whether the picker was closed with Enter; in vRemove_control this decides
            // whether focus goes straight back to the button that opened it.
            bool bClosedByEnterKey = false;

            if (e.Control.Name == typeof(ctrlSelectValue).Name)
            {
                ctrlSelectValue ctrl = (ctrlSelectValue)e.Control;

                bClosedByEnterKey = ctrl.ClosedByEnterKey;

                // Value pickers change nothing unless they report a new value; item pickers below
                // are applied without such a check.
                if (ctrl.HaveNewValue)
                {
                    switch (m_eSettingChg)
                    {
                        case eSettingChange.ResistanceStableTime:
                            // The stable-time limit goes to the configuration and is mirrored into
                            // m_clsCF so the rewritten command file carries it. The millisecond
                            // copy is updated too, e.g. 7 seconds gives 7000.
                            Program.s_clsCfg.m_uiResTimLim = (uint)ctrl.Value;
                            m_clsCF.m_uiResTimLim = Program.s_clsCfg.m_uiResTimLim;
                            // The caption shows the whole-number value followed by the localized
                            // seconds abbreviation.
                            btnStableTime.Text = ctrl.Value.ToString() + " " + Program.s_clsLang.strGet_text(eLanguageID.SECONDS_ABBREV);
                            Program.s_clsCfg.m_uiResTimLimMSec = Program.s_clsCfg.m_uiResTimLim * 1000;
                            break;

                        case eSettingChange.HeatRunDuration:
                            Program.s_clsCfg.HeatRunDuration = (int)ctrl.Value;
                            m_clsCF.m_iHeatRunDuration = Program.s_clsCfg.HeatRunDuration;
                            // The caption uses the full localized word for minutes, while the
                            // picker itself showed the abbreviation.
                            SetPropText(Program.s_clsCfg.HeatRunDuration.ToString() + " " + Program.s_clsLang.strGet_text(eLanguageID.MINUTES), btnTestDuration);
                            // vInit_tap_data is called after vSetup_heat_run, so it reads
                            // m_iNumHeatRunCycles as that call left it for the new duration; the
                            // graph is reset afterwards.
                            vSetup_heat_run();
                            m_clsDF.vInit_tap_data(0, m_iNumHeatRunCycles);

                            // Reset graph

                            vSetup_graph();
                            break;

                        case eSettingChange.HeatRunInterval:
                            Program.s_clsCfg.HeatRunInterval = (int)ctrl.Value;
                            m_clsCF.m_iHeatRunInterval = (int)ctrl.Value;
                            // The caption uses the full word for seconds. A new interval then goes
                            // through the same heat-run setup, tap-data reset and graph reset as a
                            // new duration.
                            SetPropText(Program.s_clsCfg.HeatRunInterval.ToString() + " " + Program.s_clsLang.strGet_text(eLanguageID.SECONDS), btnInterval);
                            vSetup_heat_run();
                            m_clsDF.vInit_tap_data(0, m_iNumHeatRunCycles);

                            // Reset graph

                            vSetup_graph();
                            break;

                        default:
                            break;
                    }
                    // Only when a new value was chosen are the configuration and command file
                    // rewritten, with bWriteCmdReady called after bWriteCmd.
                    Program.s_clsCfg.bWrite();  // Write new setting to config file
                    m_clsCF.bWriteCmd(null);  // re-write cmd file
                    m_clsCF.bWriteCmdReady();
                }
            }
            else if (e.Control.Name == typeof(ctrlSelectItem).Name)
            {
                float fCurrent;
                eLanguageID ibrType;

                ctrlSelectItem ctrl = (ctrlSelectItem)e.Control;

                bClosedByEnterKey = ctrl.ClosedByEnterKey;

                // Whatever setting is pending, an item picker's selection is applied and both
                // files are written, even when the item already selected is picked again.
                switch (m_eSettingChg)
                {
                    case eSettingChange.Current:

                        // Calculate UI test current

                        fCurrent = clsMConvert.fConvert_to_single(ctrl.SelItem);

                        // The selected text is parsed, reformatted to two decimals in the US
                        // format and parsed back, so the stored float matches the stored string; a
                        // pick of "12.5" is kept as "12.50" and 12.5.
                        Program.s_clsCfg.m_strCurrentLevel = fCurrent.ToString("N2", Program.s_nfiUS);
                        Program.s_clsCfg.m_fMaxCurrent = clsMConvert.fConvert_to_single_US(Program.s_clsCfg.m_strCurrentLevel);
                        Program.s_clsCfg.m_strMaxCurrent = Program.s_clsCfg.m_strCurrentLevel;                        
                        m_clsCF.m_fMaxCurrent = Program.s_clsCfg.m_fMaxCurrent;

                        // The caption is built by strGet_title_current after the configuration
                        // fields above are set.
                        SetPropText(Program.clsFnc.strGet_title_current(), btnCurrent);

                        // The current-control level is derived from the new current string and
                        // shared with m_clsMeasRes before the title and control level are
                        // refreshed.
                        m_uIControl = Program.clsFnc.uGet_current_ctrl_level(Program.s_clsCfg.m_strCurrentLevel, out ibrType);
                        m_clsMeasRes.m_uIControl = m_uIControl;

                        vDisplay_title();
                        vSetup_current_control_level();

                        break;

                    case eSettingChange.Stability:
                        // The item's meaning depends on the stability mode. In last-digit mode the
                        // text is a single digit stored as a ushort; in percent mode it is parsed
                        // as a double. m_clsCF.m_dStabLevel receives either one, so the rewritten
                        // command file matches.
                        if (m_clsCF.m_bLastDigitPct)
                        {
                            // This value is 0-9 only

                            m_uSelStabilityLastDig = clsMConvert.uConvert_to_ushort((string)ctrl.SelItem);
                            m_strResStabLevelLastDig = (string)ctrl.SelItem;

                            Program.s_clsCfg.m_uStabLevelLastDig = m_uSelStabilityLastDig;
                            m_clsCF.m_dStabLevel = m_uSelStabilityLastDig;
                        }
                        else
                        {
                            // This value is 99.5-100 only

                            m_dSelStabilityPct = clsMConvert.dConvert_to_double((string)ctrl.SelItem);
                            m_strResStabLevelPct = (string)ctrl.SelItem;

                            Program.s_clsCfg.m_dStabLevelPct = m_dSelStabilityPct;
                            m_clsCF.m_dStabLevel = m_dSelStabilityPct;
                        }

                        vShow_stability();

                        break;

                    case eSettingChange.HeatRunMode:

                        // List positions map to modes: 0 is automatic, 1 is single-phase
                        // semi-automatic, and any other index is three-phase semi-automatic. The
                        // mode is copied to the configuration and m_eAutomatic before
                        // vSet_auto_data_record runs.
                        if (ctrl.SelIndex == 0)
                        {
                            m_clsCF.m_eHRAutomatic = clsConfig.eHRModes.AUTOMATIC;
                            btnRecordMode.Text = Program.s_clsLang.strGet_text(eLanguageID.HR_AUTOMATIC);
                        }
                        else if (ctrl.SelIndex == 1)
                        {
                            m_clsCF.m_eHRAutomatic = clsConfig.eHRModes.SEMI_AUTO_1PH;
                            btnRecordMode.Text = Program.s_clsLang.strGet_text(eLanguageID.HR_MANUAL_1_PHASE);
                        }
                        else
                        {
                            m_clsCF.m_eHRAutomatic = clsConfig.eHRModes.SEMI_AUTO_3PH;
                            btnRecordMode.Text = Program.s_clsLang.strGet_text(eLanguageID.HR_MANUAL_3_PHASE);
                        }

                        Program.s_clsCfg.m_eHRAutomatic = m_clsCF.m_eHRAutomatic;
                        m_eAutomatic = m_clsCF.m_eHRAutomatic;

                        vSet_auto_data_record();

                        break;

                    default:
                        break;
                }
                Program.s_clsCfg.bWrite();      // Write new setting to config file

                m_clsCF.bWriteCmd(null);    // re-write cmd file
                m_clsCF.bWriteCmdReady();
            }

            // Reset before closing control.

            e.Control.ControlRemoved -= Control_Removed;
            // The picker is detached, taken off the form and disposed here. vRemove_control below
            // repeats these calls on the same object and then resets state and focus.
            this.Controls.Remove(e.Control);
            e.Control.Dispose();


            // This check must run before vRemove_control, which sets m_eSettingChg back to None.
            // After a switch to a semi-automatic mode with winding confirmation on, the user is
            // prompted to select a phase.
            if (m_eSettingChg == eSettingChange.HeatRunMode && m_eAutomatic != clsConfig.eHRModes.AUTOMATIC && m_bConfirmWinding)
            {
                vDisplay_next_test_msg(eLanguageID.SEL_PHASE_FOR_TEST);
            }

            vRemove_control(e.Control, bClosedByEnterKey);
        }

        /// <summary>
        /// Closes a pop-up picker and undoes what its opening click set up. The pending setting
        /// returns to None, and btnStartRefTime gets back the enabled state saved in
        /// m_bBtnRefTimeEnabled. A null control does nothing, focus included.
        /// </summary>
        private void vRemove_control(Control ctrl, bool bClosedByEnterKey)
        {
            if (ctrl != null)
            {
                ctrl.ControlRemoved -= Control_Removed;
                this.Controls.Remove(ctrl);
                ctrl.Dispose();

                m_eSettingChg = eSettingChange.None;

                SetProp(m_bBtnRefTimeEnabled, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_ENABLE, btnStartRefTime);

                // Give the active button back the focus.

                if (null != m_btnActiveButton)
                {
                    // After an Enter-key close the opening button is enabled, focused and
                    // forgotten. Otherwise vPut_focus_back decides where focus goes, and
                    // m_btnActiveButton is left as it is.
                    if (bClosedByEnterKey)
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_ENABLE, m_btnActiveButton);
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, m_btnActiveButton);
                        m_btnActiveButton = null;
                    }
                    else
                    {
                        vPut_focus_back();
                    }
                }
                else
                {
                    vPut_focus_back();
                }
            }
        }

        /****************************************************************/
        /* Events handled by the dialog									*/
        /****************************************************************/
        private void btnCurrent_Click(object sender, EventArgs e)
        {
            // Only forwards to vSelect_current, which is public and so also reachable from outside
            // the form.
            vSelect_current();
        }

        /// <summary>
        /// Opens the current picker when bSetting_chg_ok allows a change. Otherwise it restores
        /// focus to a test button or, when the pending setting is already Current, closes that
        /// picker, so a second click toggles it off.
        /// </summary>
        public void vSelect_current()
        {
            // Don't allow a change if the test is running

            if (bSetting_chg_ok())
            {
                string[] strItems = null;

                m_eSettingChg = eSettingChange.Current;
                // The opening button and the reference-time button's enabled state are saved so
                // vRemove_control can restore both. The reference-time button stays disabled while
                // the picker is open.
                m_btnActiveButton = btnCurrent;
                m_bBtnRefTimeEnabled = btnStartRefTime.Enabled;

                SetProp(false, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_ENABLE, btnStartRefTime);

                // A new picker is created on each opening click; its ControlRemoved subscription
                // brings the chosen value back through Control_Removed.
                m_ctrlSelItem = new ctrlSelectItem();
                m_ctrlSelItem.ControlRemoved += Control_Removed;
                m_ctrlSelItem.ParentHeight = btnCurrent.Height;
                // The button sits inside grpbxTestSetupSettings while the picker is added to the
                // form, so the group box offset is added to place the picker just below the
                // button.
                m_ctrlSelItem.InitialLocation = new Point(grpbxTestSetupSettings.Left + btnCurrent.Left, grpbxTestSetupSettings.Top + btnCurrent.Bottom);
                m_ctrlSelItem.ParentRight = grpbxTestSetupSettings.Left + btnCurrent.Right;
                float fCurrent;
                int iBaseIdxCurrent;
                int iCurrentListCount;
                string strType;
                string strCurrent;
                float fTmp;
                int iVal;

                

                iBaseIdxCurrent = 0;
                
                // The list is limited to currents for the configured MTO type that do not exceed
                // the maximum allowed for the test type.
                fCurrent = Program.clsFnc.fGet_max_allowed_current(m_clsCF.m_strTestType);
                // Need currents matching current program

                strType = Program.s_clsCfg.strGet_type_attrib(Program.s_eMTOType);

                // We not only need the right type of MTO but the proper current for that type MTO.


                iCurrentListCount = Program.s_clsCfg.iGet_num_currents_for_type(strType, fCurrent);

                // When the count is zero, strItems stays null and vSet_items still receives it
                // with index 0.
                if (iCurrentListCount > 0)
                {
                    strItems = new string[iCurrentListCount];

                    iVal = 0;

                    // If the config file can not support the exact number of entries required, get as many entries as can be supported.

                    for (int i = 0; i < iCurrentListCount; i++)
                    {
                        // iVal is a cursor into the configuration's current list, passed by
                        // reference and also advanced here after each accepted entry. The loop
                        // stops at an empty string or at the first value above the maximum,
                        // leaving later slots null; with a count of 4 and a stop at the third
                        // value, slots 2 and 3 stay null.
                        strCurrent = Program.s_clsCfg.strGet_current_for_type(ref iVal, strType);

                        if (strCurrent == "")
                            break;

                        fTmp = clsMConvert.fConvert_to_single_US(strCurrent);

                        if (fTmp > fCurrent)
                            break;

                        // The preselected entry is the one exactly equal, as a float, to the
                        // configured maximum current; with no match, the first entry is
                        // preselected.
                        if (Program.s_clsCfg.m_fMaxCurrent == fTmp)
                        {
                            iBaseIdxCurrent = i;
                        }
                        // Items are formatted with "N2" in the current culture, unlike the US
                        // format used when the chosen value is stored.
                        strItems[i] = fTmp.ToString("N2");
                        iVal++;
                    }
                }
                m_ctrlSelItem.vSet_items(strItems, iBaseIdxCurrent);
                vAdd_control(m_ctrlSelItem);
            }
            else
            {
                // tmrTestTime running means a test is in progress. Focus returns to whichever of
                // cancel, record or test last held it, as tracked by the GotFocus handlers at the
                // end of this file.
                if (tmrTestTime.Enabled)
                {
                    if (m_bCancelButtonHasFocus)
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnCancelTest);
                    }
                    else if (m_bManualRecordButtonHasFocus)
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnRecordReading);
                    }
                    else
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnTest);
                    }
                }
                else
                {
                    // After a cancel or stop, focus goes to cancel if it last held focus, and
                    // otherwise to the test button.
                    if (Program.m_bCancelTest || m_bStopTest)
                    {
                        if (m_bCancelButtonHasFocus)
                        {
                            SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnCancelTest);
                        }
                        else
                        {
                            SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnTest);
                        }
                    }
                    else
                    {
                        /* If we are displaying the popup controls then this is the 
                        second(double) click on focus control button and the popup control should be removed   */
                        if (m_eSettingChg == eSettingChange.Current)
                        {
                            vRemove_control(m_ctrlSelItem, m_ctrlSelItem.ClosedByEnterKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the stability picker, listing last-digit or percent values from the configuration
        /// according to m_clsCF.m_bLastDigitPct. Unlike the other settings buttons, a refused
        /// change has no running-test branch here.
        /// </summary>
        private void btnStability_Click(object sender, EventArgs e)
        {
            // Don't allow a change if the test is running

            if (bSetting_chg_ok())
            {
                string[] strItems = null;
                int iBaseIdxStability = 0;


                m_eSettingChg = eSettingChange.Stability;
                m_btnActiveButton = btnStability;
                m_bBtnRefTimeEnabled = btnStartRefTime.Enabled;

                SetProp(false, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_ENABLE, btnStartRefTime);

                // Note: last digit and percent use different #'s.

                if (m_clsCF.m_bLastDigitPct)
                {
                    // A missing list in the configuration is only logged; per the log text default
                    // items are used, and the loop below reads strItems.Length.
                    if (!Program.s_clsCfg.bGet_stability_last_digits(out strItems))
                    {
                        clsLog.vLog("Last digit stability not in config file, using default items.");
                    }
                    // Match up what is in config file with item in list

                    for (iBaseIdxStability = 0; iBaseIdxStability < strItems.Length; iBaseIdxStability++)
                    {
                        // In last-digit mode item i is taken to be digit i, so the index itself is
                        // compared with the level rather than the item text; a level of 3
                        // preselects index 3.
                        if (iBaseIdxStability == (ushort)m_clsCF.m_dStabLevel)
                        {
                            break;
                        }
                    }

                    if (iBaseIdxStability >= strItems.Length)
                    {
                        iBaseIdxStability = 5;
                    }
                }
                else  // percent
                {
                    if (!Program.s_clsCfg.bGet_stability_percents(out strItems))
                    {
                        clsLog.vLog("Percent stability not in config file, using default items.");
                    }
                    // Match up what is in config file with item in list

                    for (iBaseIdxStability = 0; iBaseIdxStability < strItems.Length; iBaseIdxStability++)
                    {
                        // In percent mode each item is parsed and compared for exact equality with
                        // the level, so an item such as "99.90" matches a level of 99.9.
                        if (clsMConvert.dConvert_to_double(strItems[iBaseIdxStability]) == m_clsCF.m_dStabLevel)
                        {
                            break;
                        }
                    }

                    // If no item matched, index 5 is preselected.
                    if (iBaseIdxStability >= strItems.Length)
                    {
                        iBaseIdxStability = 5;
                    }
                }
                m_ctrlSelItem = new ctrlSelectItem();
                m_ctrlSelItem.ControlRemoved += Control_Removed;
                m_ctrlSelItem.ParentHeight = btnStability.Height;
                m_ctrlSelItem.InitialLocation = new Point(btnStability.Left + grpbxTestSetupSettings.Left, btnStability.Bottom + grpbxTestSetupSettings.Top);
                // The picker's right limit here is the form's right edge, whereas the other
                // pickers use the button's right edge inside the group box.
                m_ctrlSelItem.ParentRight = this.Right;
                m_ctrlSelItem.vSet_items(strItems, iBaseIdxStability);
                vAdd_control(m_ctrlSelItem);
            }
            else
            {
                if (Program.m_bCancelTest || m_bStopTest)
                {
                    if (m_bCancelButtonHasFocus)
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnCancelTest);
                    }
                    else
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnTest);
                    }
                }
                else
                {
                    /* If we are displaying the popup controls then this is the 
                              second(double) click on focus control button and the popup control should be removed */
                    if (m_eSettingChg == eSettingChange.Stability)
                    {
                        vRemove_control(m_ctrlSelItem, m_ctrlSelItem.ClosedByEnterKey);
                    }
                }
            }
        }

        /// <summary>
        /// Opens a numeric picker for the resistance stable-time limit in whole seconds from 2 to
        /// 100, the same range bProcess_cmd_settings enforces.
        /// </summary>
        private void btnStableTime_Click(object sender, EventArgs e)
        {
            // Don't allow a change if the test is running

            if (bSetting_chg_ok())
            {
                m_eSettingChg = eSettingChange.ResistanceStableTime;
                m_btnActiveButton = btnStableTime;
                m_bBtnRefTimeEnabled = btnStartRefTime.Enabled;

                SetProp(false, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_ENABLE, btnStartRefTime);

                m_ctrlSelValue = new ctrlSelectValue();
                m_ctrlSelValue.ControlRemoved += Control_Removed;
                m_ctrlSelValue.InitialLocation = new Point(grpbxTestSetupSettings.Left + btnStableTime.Left, grpbxTestSetupSettings.Top + btnStableTime.Bottom);
                m_ctrlSelValue.ParentRight = grpbxTestSetupSettings.Left + btnStableTime.Right;
                m_ctrlSelValue.Units = Program.s_clsLang.strGet_text(eLanguageID.SECONDS_ABBREV);
                m_ctrlSelValue.MinValue = 2.0;
                m_ctrlSelValue.MaxValue = 100.0;
                m_ctrlSelValue.NumDecimalPlaces = 0;

                // The starting value is clamped into the picker range, e.g. a stored 150 opens at
                // 100 and a stored 1 opens at 2.
                if (Program.s_clsCfg.m_uiResTimLim < 2)
                    m_ctrlSelValue.Value = 2.0;
                else if (Program.s_clsCfg.m_uiResTimLim > 100)
                    m_ctrlSelValue.Value = 100.0;
                else
                    m_ctrlSelValue.Value = (double)Program.s_clsCfg.m_uiResTimLim;

                vAdd_control(m_ctrlSelValue);
            }
            else
            {
                // A refused change restores focus the same way as in vSelect_current.
                if (tmrTestTime.Enabled)
                {
                    if (m_bCancelButtonHasFocus)
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnCancelTest);
                    }
                    else if (m_bManualRecordButtonHasFocus)
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnRecordReading);
                    }
                    else
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnTest);
                    }
                }
                else
                {
                    if (Program.m_bCancelTest || m_bStopTest)
                    {
                        if (m_bCancelButtonHasFocus)
                        {
                            SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnCancelTest);
                        }
                        else
                        {
                            SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnTest);
                        }
                    }
                    else
                    {
                        /* If we are displaying the popup controls then this is the 
                              second(double) click on focus control button and the popup control should be removed */
                        if (m_eSettingChg == eSettingChange.ResistanceStableTime)
                        {
                            vRemove_control(m_ctrlSelValue, m_ctrlSelValue.ClosedByEnterKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens a whole-number picker for the heat-run duration in minutes, bounded by the
        /// configuration's minimum and maximum. The stored duration is used as the start value
        /// without clamping.
        /// </summary>
        private void btnTestDuration_Click(object sender, EventArgs e)
        {
            // Don't allow a change if the test is running

            if (bSetting_chg_ok())
            {
                m_eSettingChg = eSettingChange.HeatRunDuration;
                m_btnActiveButton = btnTestDuration;
                m_bBtnRefTimeEnabled = btnStartRefTime.Enabled;

                SetProp(false, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_ENABLE, btnStartRefTime);

                m_ctrlSelValue = new ctrlSelectValue();
                m_ctrlSelValue.ControlRemoved += Control_Removed;
                m_ctrlSelValue.InitialLocation = new Point(grpbxTestSetupSettings.Left + btnTestDuration.Left, grpbxTestSetupSettings.Top + btnTestDuration.Bottom);
                m_ctrlSelValue.ParentRight = grpbxTestSetupSettings.Left + btnTestDuration.Right;
                m_ctrlSelValue.MaxValue = (double)Program.s_clsCfg.m_iHeatRunDurationMax;
                m_ctrlSelValue.MinValue = (double)Program.s_clsCfg.m_iHeatRunDurationMin;
                m_ctrlSelValue.NumDecimalPlaces = 0;
                m_ctrlSelValue.Units = Program.s_clsLang.strGet_text(eLanguageID.MINUTES_ABBREV);
                m_ctrlSelValue.Value = (double)Program.s_clsCfg.HeatRunDuration;
                vAdd_control(m_ctrlSelValue);
            }
            else
            {
                if (tmrTestTime.Enabled)
                {
                    if (m_bCancelButtonHasFocus)
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnCancelTest);
                    }
                    else if (m_bManualRecordButtonHasFocus)
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnRecordReading);
                    }
                    else
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnTest);
                    }
                }
                else
                {
                    if (Program.m_bCancelTest || m_bStopTest)
                    {
                        if (m_bCancelButtonHasFocus)
                        {
                            SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnCancelTest);
                        }
                        else
                        {
                            SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnTest);
                        }
                    }
                    else
                    {
                        // A second click while the duration picker is open closes it.
                        if (m_eSettingChg == eSettingChange.HeatRunDuration)
                        {
                            vRemove_control(m_ctrlSelValue, m_ctrlSelValue.ClosedByEnterKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens a whole-number picker for the interval in seconds, bounded by the configuration's
        /// interval minimum and maximum. The change is applied in Control_Removed, which also
        /// resets the heat-run setup and graph.
        /// </summary>
        private void btnInterval_Click(object sender, EventArgs e)
        {
            // Don't allow a change if the test is running

            if (bSetting_chg_ok())
            {
                m_eSettingChg = eSettingChange.HeatRunInterval;
                m_btnActiveButton = btnInterval;
                m_bBtnRefTimeEnabled = btnStartRefTime.Enabled;

                SetProp(false, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_ENABLE, btnStartRefTime);

                m_ctrlSelValue = new ctrlSelectValue();
                m_ctrlSelValue.ControlRemoved += Control_Removed;
                m_ctrlSelValue.InitialLocation = new Point(grpbxTestSetupSettings.Left + btnInterval.Left, grpbxTestSetupSettings.Top + btnInterval.Bottom);
                m_ctrlSelValue.ParentRight = grpbxTestSetupSettings.Left + btnInterval.Right;
                m_ctrlSelValue.MaxValue = (double)Program.s_clsCfg.m_iHeatRunIntervalMax;
                m_ctrlSelValue.MinValue = (double)Program.s_clsCfg.m_iHeatRunIntervalMin;
                m_ctrlSelValue.NumDecimalPlaces = 0;
                m_ctrlSelValue.Units = Program.s_clsLang.strGet_text(eLanguageID.SECONDS_ABBREV);
                m_ctrlSelValue.Value = (double)Program.s_clsCfg.HeatRunInterval;
                vAdd_control(m_ctrlSelValue);
            }
            else
            {
                if (tmrTestTime.Enabled)
                {
                    if (m_bCancelButtonHasFocus)
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnCancelTest);
                    }
                    else if (m_bManualRecordButtonHasFocus)
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnRecordReading);
                    }
                    else
                    {
                        SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnTest);
                    }
                }
                else
                {
                    if (Program.m_bCancelTest || m_bStopTest)
                    {
                        if (m_bCancelButtonHasFocus)
                        {
                            SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnCancelTest);
                        }
                        else
                        {
                            SetProp(true, (int)eControlType.CONTROL_BUTTON, eControlProp.FP_FOCUS, btnTest);
                        }
                    }
                    else
                    {
                        /* If we are displaying the popup controls then this is the 
                              second(double) click on focus control button and the popup control should be removed */
                        if (m_eSettingChg == eSettingChange.HeatRunInterval)
                        {
                            vRemove_control(m_ctrlSelValue, m_ctrlSelValue.ClosedByEnterKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The GotFocus handlers keep two flags recording whether cancel or manual record last had
        /// focus; the settings click handlers read them to put focus back after a refused change.
        /// </summary>
        private void btnCancelTest_GotFocus(object sender, EventArgs e)
        {
            m_bCancelButtonHasFocus = true;
            m_bManualRecordButtonHasFocus = false;
        }

        private void btnTest_GotFocus(object sender, EventArgs e)
        {
            m_bCancelButtonHasFocus = false;
            m_bManualRecordButtonHasFocus = false;
        }

        private void btnRecordReading_GotFocus(object sender, EventArgs e)
        {
            m_bCancelButtonHasFocus = false;
            m_bManualRecordButtonHasFocus = true;
        }

        /// <summary>
        /// Record-stop counts as neither button, so a refused change during a running test then
        /// focuses btnTest.
        /// </summary>
        private void btnRecordReadingStop_GotFocus(object sender, EventArgs e)
        {
            m_bCancelButtonHasFocus = false;
            m_bManualRecordButtonHasFocus = false;
        }
    }
}
