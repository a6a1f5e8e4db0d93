/*
 * Handles dry-out setup and temperature logic: the test current, winding and material selection,
 * ambient resistance and temperature, and the ohms or temperature graph mode. Setting handlers
 * open a selector or toggle a picture box while m_eSettingChg marks which change is active. Most
 * of them persist to Program.s_clsCfg and the command file through bWrite, bWriteCmd and
 * bWriteCmdReady. Temperatures come from dCalc_temp_at_resistance, which uses the ambient pair
 * m_dAmpTemp and m_dAmpTempResistance. Unit or mode changes reach the graph and data rows through
 * vRecal_temp_graph_update.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DorroNix;
using System.Globalization;
using System.Media;

namespace PelroTo
{
    /// <summary>
    /// Dry out form.
    /// </summary>
    public partial class frmDryOut : System.Windows.Forms.Form
    {
        /// <summary>
        /// Chooses the test current from the recommended value and the list of currents for the
        /// instrument type. An exact match is used as is. Otherwise the largest list entry below
        /// the recommendation is used, or the first entry if it is already higher, or the largest
        /// entry if all are lower. A missing, non-positive or over-maximum recommendation sets an
        /// error message and falls back to 10.
        /// </summary>
        private void vUse_recommended_currents()
        {
            float fMinCurrent = -1f;
            float fActualCurrent;
            float fCurrentToUse = -1f;
            float fSmallestCurrent;
            float fLargestCurrent = -1f;

            fSmallestCurrent = -1f;

            int iCurrentIndex;
            string strCurrentList;
            string strCurr = "";

            m_strRecommendedCurrentError = "";

            strCurrentList = Program.s_clsCfg.strGet_type_attrib(Program.s_eMTOType);

            iCurrentIndex = 0;

            float fMaxCurrent = Program.s_clsCfg.fGet_max_current_for_type(strCurrentList);

            // With no recommended currents at all, a saved maximum current stands in as the
            // recommendation; if none is saved, it is an error.
            if ((m_clsCF.m_strRecommendedIH == "") && (m_clsCF.m_strRecommendedIX == "") && (m_clsCF.m_strRecommendedIY == ""))
            {
                if (m_clsCF.m_fMaxCurrent == 0)
                {
                    m_strRecommendedCurrentError = Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_CURRENT_NONE) + "   " +
                                                   Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_SELECT_CURRENT);
                    fCurrentToUse = 10f;
                }
                else
                {
                    fMinCurrent = m_clsCF.m_fMaxCurrent;
                }
            }

            if (m_strRecommendedCurrentError == "")
            {
                // The per-side recommendation is read when no current was saved yet or the winding
                // just changed. Side 1 reads H, side 2 reads X and any other side reads Y.
                if ((m_clsCF.m_fMaxCurrent == 0) || (m_eSettingChg == eSettingChange.DryOutWinding))
                {
                    if (m_iDryOutXfmrSide == 1)
                    {
                        fMinCurrent = clsMConvert.fConvert_to_single_US(m_clsCF.m_strRecommendedIH);
                    }
                    else
                    {
                        if (m_iDryOutXfmrSide == 2)
                        {
                            fMinCurrent = clsMConvert.fConvert_to_single_US(m_clsCF.m_strRecommendedIX);
                        }
                        else
                        {
                            fMinCurrent = clsMConvert.fConvert_to_single_US(m_clsCF.m_strRecommendedIY);
                        }
                    }
                }
                else
                {
                    fMinCurrent = m_clsCF.m_fMaxCurrent;
                }
                if (fMinCurrent > fMaxCurrent)
                {
                    m_strRecommendedCurrentError = Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_CURRENT_EXCEEDS_MAX) + "   " +
                                                   Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_SELECT_CURRENT);
                    fCurrentToUse = 10f;
                }
                else
                {
                    if (fMinCurrent <= 0)
                    {
                        m_strRecommendedCurrentError = Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_CURRENT_NONE) + "   " +
                                                       Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_SELECT_CURRENT);

                        fCurrentToUse = 10f;
                    }
                    else
                    {
                        // For example, with recommendation 7 and entries read as 1, 5, 10: 1 and 5
                        // are lower and become fSmallestCurrent, then 10 is higher, so 5 is
                        // chosen. With recommendation 0.5, entry 1 is already higher and nothing
                        // smaller was seen, so 1 is chosen.
                        while ((strCurr = Program.s_clsCfg.strGet_current_for_type(ref iCurrentIndex, strCurrentList)) != "")
                        {
                            fActualCurrent = clsMConvert.fConvert_to_single_US(strCurr);

                            if (fLargestCurrent < fActualCurrent)
                            {
                                fLargestCurrent = fActualCurrent;
                            }
                            if (fMinCurrent == fActualCurrent)
                            {
                                fCurrentToUse = fMinCurrent;
                                break;
                            }
                            else
                            {
                                if (fMinCurrent < fActualCurrent)
                                {
                                    if (fSmallestCurrent < 0)
                                    {
                                        fCurrentToUse = fActualCurrent;
                                        break;
                                    }
                                    else
                                    {
                                        fCurrentToUse = fSmallestCurrent;
                                        break;
                                    }
                                }
                                else
                                {
                                    fSmallestCurrent = fActualCurrent;
                                    iCurrentIndex += 1;
                                }
                            }
                        }
                        // No entry matched or exceeded the recommendation, so the largest one seen
                        // is used.
                        if (fCurrentToUse < 0)
                        {
                            fCurrentToUse = fLargestCurrent;
                        }
                    }
                }
            }

            // The choice is written to both configuration objects, and the current text is
            // formatted with two decimals in US number format.
            Program.s_clsCfg.m_fMaxCurrent = fCurrentToUse;
            m_clsCF.m_fMaxCurrent = fCurrentToUse;
            m_clsCF.m_bSettHaveMaxCurrent = true;
            Program.s_clsCfg.m_strCurrentLevel = m_clsCF.m_fMaxCurrent.ToString("N2", Program.s_nfiUS);
            Program.s_clsCfg.m_strMaxCurrent = Program.s_clsCfg.m_strCurrentLevel;
        }

        /// <summary>
        /// Returns focus to whichever of the test or cancel buttons last held it, as
        /// m_bCancelButtonHasFocus records.
        /// </summary>
        private void vPut_focus_back()
        {
            if (!m_bCancelButtonHasFocus)
            {
                vEnable_focus_btn(btnTest);
            }
            else
            {
                vEnable_focus_btn(btnCancelTest);
            }
        }

        /// <summary>
        /// The current button has its own flag so it can be enabled separately from the other setup
        /// buttons.
        /// </summary>
        private void vEnable_settings(bool bEnable,
                                      bool bEnableCurrent)
        {
            SetProp(bEnableCurrent, 0, eControlProp.FP_ENABLE, btnCurrent);
            SetProp(bEnable, 0, eControlProp.FP_ENABLE, btnInterval);
            SetProp(bEnable, 0, eControlProp.FP_ENABLE, btnTestDuration);
            SetProp(bEnable, 0, eControlProp.FP_ENABLE, btnMaterial);
            SetProp(bEnable, 0, eControlProp.FP_ENABLE, btnWinding);
        }

        /// <summary>
        /// Toggles automatic program close and saves it. It is ignored while another setting change
        /// is open.
        /// </summary>
        private void pbxAutoPgmClose_Click(object sender, System.EventArgs e)
        {
            if (m_eSettingChg == eSettingChange.None)
            {
                if (Program.s_clsCfg.m_bAutoPgmClose == true)
                {
                    Program.s_clsCfg.m_bAutoPgmClose = false;
                }
                else
                {
                    Program.s_clsCfg.m_bAutoPgmClose = true;
                }
                m_clsCF.m_bAutoPgmClose = Program.s_clsCfg.m_bAutoPgmClose;
                SetProp(Program.s_clsCfg.m_bAutoPgmClose, 4, eControlProp.FP_IMAGE, pbxAutoPgmClose);
                Program.s_clsCfg.bWrite();
                m_clsCF.bWriteCmd(null);
                m_clsCF.bWriteCmdReady();
            }
        }

        /// <summary>
        /// Draws a deferred graph once no draw is in progress. The timer disables itself after a
        /// measurement error, a cancel or a stop.
        /// </summary>
        private void tmrTestTime_Tick(object sender, System.EventArgs e)
        {
            if ((m_clsMeasRes.m_eErr == eError.ERR_NONE) && (!Program.m_bCancelTest) && (!m_bStopTest))
            {
                if (m_bDrawGraph == true && m_bGraphing == false)
                {
                    m_bDrawGraph = false;
                    vGraph_data(false);
                } 
            }
            else
            {
                tmrTestTime.Enabled = false;
            }
        }
        private void btnWinding_Click(object sender, System.EventArgs e)
        {
            vSelect_winding();
        }

        /// <summary>
        /// Opens the winding selector when a setting change is allowed. A second call while the
        /// winding selector is open closes it. The call is ignored during a timed test, cancel or
        /// stop, and focus is restored instead.
        /// </summary>
        private void vSelect_winding()
        {
            string[] strList;
            int iIndex;
            string strWindings = "";

            if (bSetting_chg_ok() == true)
            {
                m_eSettingChg = eSettingChange.DryOutWinding;
                m_btnActiveButton = btnWinding;
                // The test button stays disabled while the selector is open.
                btnTest.Enabled = false;

                m_ctrlSelItem = new ctrlSelectItem();

                // Normally the list holds the non-empty winding names from the command file; the
                // trailing comma is then removed. Standalone dry-out offers a fixed list of twelve
                // H and X terminal pairs.
                if (Program.s_bStandaloneDryOut == false)
                {
                    if (m_clsCF.m_strHWinding != "")
                    {
                        strWindings = strWindings + m_clsCF.m_strHWinding + ",";
                    }
                    if (m_clsCF.m_strHWinding1 != "")
                    {
                        strWindings = strWindings + m_clsCF.m_strHWinding1 + ",";
                    }
                    if (m_clsCF.m_strHWinding2 != "")
                    {
                        strWindings = strWindings + m_clsCF.m_strHWinding2 + ",";
                    }
                    if (m_clsCF.m_strXWinding != "")
                    {
                        strWindings = strWindings + m_clsCF.m_strXWinding + ",";
                    }
                    if (m_clsCF.m_strXWinding1 != "")
                    {
                        strWindings = strWindings + m_clsCF.m_strXWinding1 + ",";
                    }
                    if (m_clsCF.m_strXWinding2 != "")
                    {
                        strWindings = strWindings + m_clsCF.m_strXWinding2 + ",";
                    }
                    strWindings = strWindings.Remove(strWindings.Length - 1, 1);
                }
                else
                {
                    strWindings = "H1-H0"; 
                    strWindings = strWindings + ",H2-H0";
                    strWindings = strWindings + ",H3-H0";
                  
                    strWindings = strWindings + ",H1-H2";
                    strWindings = strWindings + ",H1-H3";
                    strWindings = strWindings + ",H2-H3";
                    strWindings = strWindings + ",X1-X0";
                    strWindings = strWindings + ",X2-X0";
                    strWindings = strWindings + ",X3-X0";
                    strWindings = strWindings + ",X1-X2";
                    strWindings = strWindings + ",X1-X3";
                    strWindings = strWindings + ",X2-X3";
                }

                strList = strWindings.Split(',');

                for (iIndex = 0; iIndex < strList.Length; iIndex++)
                {
                    if (Program.s_clsCfg.m_strDryOutWinding == strList[iIndex])
                    {
                        break;
                    }
                }
                // If the configured winding is not in the list, the first item is preselected.
                if (iIndex >= strList.Length)
                {
                    iIndex = 0;
                }

                // Control_Removed is wired so closing the selector can end the setting change.
                m_ctrlSelItem.ControlRemoved += Control_Removed;

                m_ctrlSelItem.ParentHeight = btnCurrent.Height;
                m_ctrlSelItem.InitialLocation = new System.Drawing.Point(grpbxTestSetupSettings.Left + btnWinding.Left, grpbxTestSetupSettings.Top + btnWinding.Bottom);
                m_ctrlSelItem.ParentRight = grpbxTestSetupSettings.Left + btnWinding.Right;
                m_ctrlSelItem.vSet_items(strList, iIndex);
                vAdd_control(m_ctrlSelItem);
            }
            else
            {
                if (tmrTestTime.Enabled == true)
                {
                    vPut_focus_back();
                    return;
                }
                if (Program.m_bCancelTest || m_bStopTest)
                {
                    vPut_focus_back();
                    return;
                }
                if (m_eSettingChg == eSettingChange.DryOutWinding)
                {
                    vRemove_control(m_ctrlSelItem, m_ctrlSelItem.ClosedByEnterKey);
                }
            }
        }

        /// <summary>
        /// Offers copper or aluminum in the current language. Any stored material that does not
        /// match the copper text preselects aluminum. Open, close and ignore handling match
        /// vSelect_winding.
        /// </summary>
        private void btnMaterial_Click(object sender, System.EventArgs e)
        {
            string[] strItemList = new string[2];
            int iIndex;

            if (bSetting_chg_ok() == true)
            {
                m_eSettingChg = eSettingChange.Material;
                btnTest.Enabled = false;
                m_btnActiveButton = btnMaterial;
                m_ctrlSelItem = new ctrlSelectItem();
                strItemList[0] = Program.s_clsLang.strGet_text(eLanguageID.COPPER);
                strItemList[1] = Program.s_clsLang.strGet_text(eLanguageID.ALUMINUM);
                if (Program.s_clsCfg.m_strMaterial == strItemList[0])
                {
                    iIndex = 0;
                }
                else
                {
                    iIndex = 1;
                }
                m_ctrlSelItem.ControlRemoved += Control_Removed;
                m_ctrlSelItem.ParentHeight = btnCurrent.Height;
                m_ctrlSelItem.InitialLocation = new System.Drawing.Point(grpbxTestSetupSettings.Left + btnMaterial.Left, grpbxTestSetupSettings.Top + btnMaterial.Bottom);
                m_ctrlSelItem.ParentRight = grpbxTestSetupSettings.Left + btnMaterial.Right;
                m_ctrlSelItem.vSet_items(strItemList, iIndex);
                vAdd_control(m_ctrlSelItem);
            }
            else
            {
                if (tmrTestTime.Enabled == true)
                {
                    vPut_focus_back();
                    return;
                }
                if (Program.m_bCancelTest || m_bStopTest)
                {
                    vPut_focus_back();
                    return;
                }
                if (m_eSettingChg == eSettingChange.Material)
                {
                    vRemove_control(m_ctrlSelItem, m_ctrlSelItem.ClosedByEnterKey);
                }
            }
        }

        private void pbxOhmsSettings_Click(object sender, System.EventArgs e)
        {
            vSelect_ohms_setting(false);
        }

        /// <summary>
        /// Switches the ambient resistance units to ohms. With bChangeValue false (user click), the
        /// stored number keeps its digits and is reinterpreted in ohms; for example, 250 in Milli
        /// becomes 250 Ω. With true, called from measured units, the ohm value is kept and its text
        /// is re-expressed in the new units. m_eSettingChg guards against reentry and is reset to
        /// None at the end.
        /// </summary>
        private void vSelect_ohms_setting(Boolean bChangeValue)
        {
            if (m_eSettingChg == eSettingChange.None)
            {
                m_eSettingChg = eSettingChange.OhmsSettings;
                if (Program.s_clsCfg.m_strAmbResistanceUnits != "Ohms")
                {
                    SetProp(true, 4, eControlProp.FP_IMAGE, pbxOhmsSettings);
                    if (Program.s_clsCfg.m_strAmbResistanceUnits == "Milli")
                    {
                        SetProp(false, 4, eControlProp.FP_IMAGE, pbxMilliOhmsSettings);
                    }
                    else
                    {
                        SetProp(false, 4, eControlProp.FP_IMAGE, pbxMicroOhmsSettings);
                    }
                    Program.s_clsCfg.m_strAmbResistanceUnits = "Ohms";
                    m_clsCF.m_strAmbResistanceUnits = Program.s_clsCfg.m_strAmbResistanceUnits;
                    if (bChangeValue == false)
                    {
                        m_dAmpTempResistance = dConvert_amb_resistance_to_ohms();
                    }
                    else
                    {
                        Program.s_clsCfg.m_strAmbResistance = strFmt_resistance(m_dAmpTempResistance, null, c_bNoFmt);
                        m_clsCF.m_strAmbResistance = Program.s_clsCfg.m_strAmbResistance;
                        SetPropText(strFmt_resistance(m_dAmpTempResistance, null, c_bUseFmt), btnAmbResistance);
                    }
                    // The ambient value is clamped to the configured maximum resistance before
                    // temperatures are recalculated.
                    if(m_dAmpTempResistance > Program.s_clsCfg.m_dMaxResistance)
                    {
                        m_dAmpTempResistance = Program.s_clsCfg.m_dMaxResistance;
                    }
                    vRecal_temp_graph_update(false, m_bGraphTemp, true);
                    vUpdate_Ohms();
                    Program.s_clsCfg.bWrite();
                    m_clsCF.bWriteCmd(null);
                    m_clsCF.bWriteCmdReady();
                }

                if (bChangeValue == false)
                {
                    SetPropText(strFmt_resistance(0, Program.s_clsCfg.m_strAmbResistance, c_bUseFmt), btnAmbResistance);
                }
                // The degrees picture is only refreshed when an ambient temperature is set.
                if (m_dAmpTemp != -100000)
                {
                    if (m_bGraphTemp == true)
                    {
                        SetProp(true, 4, eControlProp.FP_IMAGE, pbxDegreesC);
                    }
                    else
                    {
                        SetProp(false, 4, eControlProp.FP_IMAGE, pbxDegreesC);
                    }
                }
                m_eSettingChg = eSettingChange.None;
            }
        }

        private void pbxMilliOhmsSettings_Click(object sender, System.EventArgs e)
        {
            vSelect_milliohms_setting(false);
        }

        /// <summary>
        /// Same flow as vSelect_ohms_setting, targeting milliohms.
        /// </summary>
        private void vSelect_milliohms_setting(Boolean bChangeValue)
        {
            if (m_eSettingChg == eSettingChange.None)
            {
                m_eSettingChg = eSettingChange.MilliOhmsSettings;
                if (Program.s_clsCfg.m_strAmbResistanceUnits != "Milli")
                {
                    SetProp(true, 4, eControlProp.FP_IMAGE, pbxMilliOhmsSettings);
                    if (Program.s_clsCfg.m_strAmbResistanceUnits == "Ohms")
                    {
                        SetProp(false, 4, eControlProp.FP_IMAGE, pbxOhmsSettings);
                    }
                    else
                    {
                        SetProp(false, 4, eControlProp.FP_IMAGE, pbxMicroOhmsSettings);
                    }
                    Program.s_clsCfg.m_strAmbResistanceUnits = "Milli";
                    m_clsCF.m_strAmbResistanceUnits = Program.s_clsCfg.m_strAmbResistanceUnits;
                    if (bChangeValue == false)
                    {
                        m_dAmpTempResistance = dConvert_amb_resistance_to_ohms();
                    }
                    else
                    {
                        Program.s_clsCfg.m_strAmbResistance = strFmt_resistance(m_dAmpTempResistance, null, c_bNoFmt);
                        m_clsCF.m_strAmbResistance = Program.s_clsCfg.m_strAmbResistance;
                        SetPropText(strFmt_resistance(m_dAmpTempResistance, null, c_bUseFmt), btnAmbResistance);
                    }
                    if (m_dAmpTempResistance > Program.s_clsCfg.m_dMaxResistance)
                    {
                        m_dAmpTempResistance = Program.s_clsCfg.m_dMaxResistance;
                    }
                    vRecal_temp_graph_update(false, m_bGraphTemp, true);
                    vUpdate_Ohms();
                    Program.s_clsCfg.bWrite();
                    m_clsCF.bWriteCmd(null);
                    m_clsCF.bWriteCmdReady();
                }

                if (bChangeValue == false)
                {
                    SetPropText(strFmt_resistance(0, Program.s_clsCfg.m_strAmbResistance, c_bUseFmt), btnAmbResistance);
                }
                if (m_dAmpTemp != -100000)
                {
                    if (m_bGraphTemp == true)
                    {
                        SetProp(true, 4, eControlProp.FP_IMAGE, pbxDegreesC);
                    }
                    else
                    {
                        SetProp(false, 4, eControlProp.FP_IMAGE, pbxDegreesC);
                    }
                }
                m_eSettingChg = eSettingChange.None;
            }
        }

        private void pbxMicroOhmsSettings_Click(object sender, System.EventArgs e)
        {
            vSelect_microohms_setting(false);
        }

        /// <summary>
        /// Same flow as vSelect_ohms_setting, targeting microohms.
        /// </summary>
        private void vSelect_microohms_setting(Boolean bChangeValue)
        {
            if (m_eSettingChg == eSettingChange.None)
            {
                m_eSettingChg = eSettingChange.MicroOhmsSettings;
                if (Program.s_clsCfg.m_strAmbResistanceUnits != "Micro")
                {
                    SetProp(true, 4, eControlProp.FP_IMAGE, pbxMicroOhmsSettings);
                    if (Program.s_clsCfg.m_strAmbResistanceUnits == "Ohms")
                    {
                        SetProp(false, 4, eControlProp.FP_IMAGE, pbxOhmsSettings);
                    }
                    else
                    {
                        SetProp(false, 4, eControlProp.FP_IMAGE, pbxMilliOhmsSettings);
                    }
                    Program.s_clsCfg.m_strAmbResistanceUnits = "Micro";
                    m_clsCF.m_strAmbResistanceUnits = Program.s_clsCfg.m_strAmbResistanceUnits;
                    if (bChangeValue == false)
                    {
                        m_dAmpTempResistance = dConvert_amb_resistance_to_ohms();
                    }
                    else
                    {
                        Program.s_clsCfg.m_strAmbResistance = strFmt_resistance(m_dAmpTempResistance, null, c_bNoFmt);
                        m_clsCF.m_strAmbResistance = Program.s_clsCfg.m_strAmbResistance;
                        SetPropText(strFmt_resistance(m_dAmpTempResistance, null, c_bUseFmt), btnAmbResistance);
                    }
                    if (m_dAmpTempResistance > Program.s_clsCfg.m_dMaxResistance)
                    {
                        m_dAmpTempResistance = Program.s_clsCfg.m_dMaxResistance;
                    }
                    vRecal_temp_graph_update(false, m_bGraphTemp, true);
                    vUpdate_Ohms();
                    Program.s_clsCfg.bWrite();
                    m_clsCF.bWriteCmd(null);
                    m_clsCF.bWriteCmdReady();
                }

                if (bChangeValue == false)
                {
                    SetPropText(strFmt_resistance(0, Program.s_clsCfg.m_strAmbResistance, c_bUseFmt), btnAmbResistance);
                }
                if (m_dAmpTemp != -100000)
                {
                    if (m_bGraphTemp == true)
                    {
                        SetProp(true, 4, eControlProp.FP_IMAGE, pbxDegreesC);
                    }
                    else
                    {
                        SetProp(false, 4, eControlProp.FP_IMAGE, pbxDegreesC);
                    }
                }
                m_eSettingChg = eSettingChange.None;
            }
        }

        /// <summary>
        /// Toggles the graph between temperature and resistance, updating both pictures and the
        /// stored graph type. It then recalculates data fields and, in temperature mode, the
        /// temperatures.
        /// </summary>
        private void pbxDegreesC_Click(object sender, EventArgs e)
        {
            if (m_eSettingChg == eSettingChange.None)
            {
                m_eSettingChg = eSettingChange.DegreesC;
                if (m_bGraphTemp == true)
                {
                    SetProp(false, 4, eControlProp.FP_IMAGE, pbxDegreesC);
                    SetProp(true, 4, eControlProp.FP_IMAGE, pbxOhms);
                    Program.s_clsCfg.m_strGraphType = "Resistance";
                    m_bGraphTemp = false;
                }
                else
                {
                    SetProp(true, 4, eControlProp.FP_IMAGE, pbxDegreesC);
                    SetProp(false, 4, eControlProp.FP_IMAGE, pbxOhms);
                    Program.s_clsCfg.m_strGraphType = "Temp";
                    m_bGraphTemp = true;
                }
                m_clsCF.m_strGraphType = Program.s_clsCfg.m_strGraphType;
                Program.s_clsCfg.bWrite();
                m_clsCF.bWriteCmd(null);
                m_clsCF.bWriteCmdReady();
                vRecal_temp_graph_update(false, true, m_bGraphTemp);
                m_eSettingChg = eSettingChange.None;
            }
        }

        /// <summary>
        /// Switching back to resistance always works. Switching to temperature from here needs both
        /// an ambient temperature and an ambient resistance; without them only the saved type is
        /// rewritten.
        /// </summary>
        private void pbxOhms_Click(object sender, EventArgs e)
        {
            if (m_eSettingChg == eSettingChange.None)
            {
                m_eSettingChg = eSettingChange.Ohms;
                if (m_bGraphTemp == true)
                {
                    SetProp(false, 4, eControlProp.FP_IMAGE, pbxDegreesC);
                    SetProp(true, 4, eControlProp.FP_IMAGE, pbxOhms);
                    Program.s_clsCfg.m_strGraphType = "Resistance";
                    m_bGraphTemp = false;
                }
                else
                {
                    if ((Program.s_clsCfg.m_strAmbTemp != "") && (Program.s_clsCfg.m_strAmbResistance != ""))
                    {
                        SetProp(true, 4, eControlProp.FP_IMAGE, pbxDegreesC);
                        SetProp(false, 4, eControlProp.FP_IMAGE, pbxOhms);
                        Program.s_clsCfg.m_strGraphType = "Temp";
                        m_bGraphTemp = true;
                    }
                }
                m_clsCF.m_strGraphType = Program.s_clsCfg.m_strGraphType;
                Program.s_clsCfg.bWrite();
                m_clsCF.bWriteCmd(null);
                m_clsCF.bWriteCmdReady();
                vRecal_temp_graph_update(false, true, m_bGraphTemp);
                m_eSettingChg = eSettingChange.None;
            }
        }

        /// <summary>
        /// Opens a value editor for the ambient resistance in the current units, or closes it if
        /// already open. Focus goes back to the test buttons while a timed test runs.
        /// </summary>
        private void btnAmbResistance_Click(object sender, System.EventArgs e)
        {
            if (m_eSettingChg == eSettingChange.None)
            {
                m_eSettingChg = eSettingChange.AmbResistance;
                btnTest.Enabled = false;
                m_btnActiveButton = btnAmbResistance;

                m_ctrlSelValue = new ctrlSelectValue();

                m_ctrlSelValue.ControlRemoved += Control_Removed;

                m_ctrlSelValue.InitialLocation = new System.Drawing.Point(grpbxTestSetupSettings.Left + btnAmbResistance.Left, grpbxTestSetupSettings.Top + btnAmbResistance.Bottom);
                m_ctrlSelValue.ParentRight = grpbxTestSetupSettings.Left + btnAmbResistance.Right;
                // The upper limit is the maximum resistance scaled to the chosen units and capped
                // at int.MaxValue; for example, 10 Ω in Micro gives 10,000,000. Entries are whole
                // numbers.
                m_ctrlSelValue.MaxValue = Math.Min(int.MaxValue, Program.s_clsCfg.m_dMaxResistance *
                                          ((Program.s_clsCfg.m_strAmbResistanceUnits == "Micro") ? 1000000.0 :
                                           ((Program.s_clsCfg.m_strAmbResistanceUnits == "Milli") ? 1000.0 : 1.0)));
                m_ctrlSelValue.MinValue = 0;
                m_ctrlSelValue.NumDecimalPlaces = 0;
                m_ctrlSelValue.FixedDecPlaces = false;

                if (Program.s_clsCfg.m_strAmbResistanceUnits == "Ohms")
                {
                    m_ctrlSelValue.Units = Program.s_clsLang.strGet_text(eLanguageID.OHMS_SYM);
                }
                else
                {
                    if (Program.s_clsCfg.m_strAmbResistanceUnits == "Milli")
                    {
                        m_ctrlSelValue.Units = Program.s_clsLang.strGet_text(eLanguageID.MILLI_OHMS_SYM);
                    }
                    else
                    {
                        if (Program.s_clsCfg.m_strAmbResistanceUnits == "Micro")
                        {
                            m_ctrlSelValue.Units = Program.s_clsLang.strGet_text(eLanguageID.MICRO_OHMS_SYM);
                        }
                    }
                }
                m_ctrlSelValue.Value = clsMConvert.dConvert_to_double(Program.s_clsCfg.m_strAmbResistance);
                vAdd_control(m_ctrlSelValue);
            }
            else
            {
                if (m_eSettingChg == eSettingChange.AmbResistance)
                {
                    vRemove_control(m_ctrlSelValue, m_ctrlSelValue.ClosedByEnterKey);
                }
            }
            if (tmrTestTime.Enabled == true)
            {
                vPut_focus_back();
            }
        }

        /// <summary>
        /// Opens a value editor for ambient temperature from 0 to 120 °C with one decimal, or
        /// closes it if already open.
        /// </summary>
        private void btnAmbTemp_Click(object sender, System.EventArgs e)
        {
            if (m_eSettingChg == eSettingChange.None)
            {
                m_eSettingChg = eSettingChange.AmbTemperature;
                btnTest.Enabled = false;
                m_btnActiveButton = btnAmbTemp;

                m_ctrlSelValue = new ctrlSelectValue();

                m_ctrlSelValue.ControlRemoved += Control_Removed;

                m_ctrlSelValue.InitialLocation = new System.Drawing.Point(grpbxTestSetupSettings.Left + btnAmbTemp.Left, grpbxTestSetupSettings.Top + btnAmbTemp.Bottom);
                m_ctrlSelValue.ParentRight = grpbxTestSetupSettings.Left + btnAmbTemp.Right;
                m_ctrlSelValue.MaxValue = 120;
                m_ctrlSelValue.MinValue = 0;
                m_ctrlSelValue.NumDecimalPlaces = 1;
                m_ctrlSelValue.Units = "°C";
                m_ctrlSelValue.Value = clsMConvert.dConvert_to_double(Program.s_clsCfg.m_strAmbTemp);
                vAdd_control(m_ctrlSelValue);
            }
            else
            {
                if (m_eSettingChg == eSettingChange.AmbTemperature)
                {
                    vRemove_control(m_ctrlSelValue, m_ctrlSelValue.ClosedByEnterKey);
                }
            }
            if (tmrTestTime.Enabled == true)
            {
                vPut_focus_back();
            }
        }

        /// <summary>
        /// Converts a winding resistance to temperature with T = (Ta + k)·R/Ra − k, where k is the
        /// copper or aluminum constant. For example, R/Ra = 1.1 at Ta = 20 gives 22 + 0.1k. The
        /// result is capped at c_dMaxTemperature. It returns -100000 when any input is the -100000
        /// marker or either resistance is not positive.
        /// </summary>
        private double dCalc_temp_at_resistance(double dResistance)
        {
            double dTemperature;
            double dCalcFactor;

            // Only the exact text "Copper" selects the copper constant; anything else uses
            // aluminum.
            if (Program.s_clsCfg.m_strMaterial == "Copper")
            {
                dCalcFactor = c_dTempConstCu;
            }
            else
            {
                dCalcFactor = c_dTempConstAl;
            }
            if ((m_dAmpTempResistance != -100000) && (dResistance != -100000) && (m_dAmpTemp != -100000) && (dResistance > 0) && (m_dAmpTempResistance > 0))
            {
                dTemperature = (((m_dAmpTemp + dCalcFactor) - (m_dAmpTempResistance * dCalcFactor / dResistance)) * dResistance / m_dAmpTempResistance);
                if (dTemperature > c_dMaxTemperature)
                {
                    dTemperature = c_dMaxTemperature;
                }
            }
            else
            {
                dTemperature = -100000;
            }
            return dTemperature;
        }

        /// <summary>
        /// Maps the configured dry-out winding to test part 1, 2 or 3 by matching the H and X
        /// winding names. With no match the previous part is kept. Standalone dry-out is always
        /// part 1.
        /// </summary>
        private void vSet_testpart()
        {
            if (Program.s_bStandaloneDryOut == false)
            {
                if ((Program.s_clsCfg.m_strDryOutWinding == m_clsCF.m_strHWinding) || (Program.s_clsCfg.m_strDryOutWinding == m_clsCF.m_strXWinding))
                {
                    m_iTestPart = 1;
                }
                else
                {
                    if ((Program.s_clsCfg.m_strDryOutWinding == m_clsCF.m_strHWinding1) || (Program.s_clsCfg.m_strDryOutWinding == m_clsCF.m_strXWinding1))
                    {
                        m_iTestPart = 2;
                    }
                    else
                    {
                        if ((Program.s_clsCfg.m_strDryOutWinding == m_clsCF.m_strHWinding2) || (Program.s_clsCfg.m_strDryOutWinding == m_clsCF.m_strXWinding2))
                        {
                            m_iTestPart = 3;
                        }
                    }
                }
            }
            else
            {
                m_iTestPart = 1;
            }
        }

        /// <summary>
        /// Recomputes stored temperatures for cycles 0 through m_iDOCycle, bounded by the data
        /// array and tap rows, plus the current temperature. It returns false and changes nothing
        /// when the ambient pair or the current resistance is missing.
        /// </summary>
        private bool bRecalc_temperature()
        {
            bool bRet;
            int iIndex;
            if ((m_dAmpTemp != -100000) && (m_dAmpTempResistance != -100000) && (m_dResistance > 0) && (m_dAmpTempResistance > 0))
            {
                bRet = true;

                for (iIndex = 0; iIndex < m_faDataResistance.Length; iIndex++)
                {
                    if ((iIndex >= (m_iDOCycle + 1)))
                    {
                        break;
                    }
                    m_faDataTemperature[iIndex] = (float)dCalc_temp_at_resistance(m_faDataResistance[iIndex]);
                    if (iIndex < m_clsDF.m_clsaTapData.Length)
                    {
                        m_clsDF.m_clsaTapData[iIndex].m_dTemperature = (double)(m_faDataTemperature[iIndex]);
                    }
                }
                m_dTemperature = dCalc_temp_at_resistance(m_dResistance);
            }
            else
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Refreshes the value column of history rows 1 to 3 and the live row 0 in resistance or
        /// temperature mode. Each history row's displayed test number minus one indexes the data
        /// arrays.
        /// </summary>
        private void vUpdate_data_fields()
        {
            int iIndex;
            int iTestNumber;
            string strTemp;

            for (iIndex = 1; iIndex < 4; iIndex++)
            {
                if (m_txtaNum[iIndex].Text != "")
                {
                    iTestNumber = clsMConvert.iConvert_to_int(m_txtaNum[iIndex].Text) - 1; 
                    if (m_bGraphTemp == false)
                    { 
                        SetPropText(strFmt_resistance(m_faDataResistance[iTestNumber], null, c_bUseFmt), m_txtaR[iIndex]);
                    }
                    else
                    {
                        // A zero temperature with a nonzero resistance is treated as never
                        // calculated and is computed on demand.
                        if ((m_faDataTemperature[iTestNumber] == 0) && (m_faDataResistance[iTestNumber] != 0))
                        {
                            m_faDataTemperature[iTestNumber] = (float)dCalc_temp_at_resistance((double)(m_faDataResistance[iTestNumber]));
                        }
                        SetPropText(strFmt_temperature(m_faDataTemperature[iTestNumber], null), m_txtaR[iIndex]);
                    }
                }
            }
            // Row 0 is blanked when it shows nothing yet or no resistance has been measured.
            if ((m_txtaR[0].Text != "") && (m_dResistance != -100000))
            {
                if (m_bGraphTemp == true)
                {
                    strTemp = strFmt_temperature(m_dTemperature, null);
                }
                else
                {
                    strTemp = strFmt_resistance(m_dResistance, null, c_bUseFmt);
                }
            }
            else
            {
                strTemp = "";
            }
            SetPropText(strTemp, m_txtaR[0]);
        }

        /// <summary>
        /// Returns the stored ambient resistance in ohms; for example, "250" in Milli gives 0.25.
        /// Units other than Micro or Milli are taken as ohms.
        /// </summary>
        private double dConvert_amb_resistance_to_ohms()
        {
            double dRes = clsMConvert.dConvert_to_double(Program.s_clsCfg.m_strAmbResistance);

            if (Program.s_clsCfg.m_strAmbResistanceUnits == "Micro")
            {
                dRes = dRes / 1000000;
            }
            else
            {
                if (Program.s_clsCfg.m_strAmbResistanceUnits == "Milli")
                {
                    dRes = dRes / 1000;
                }
            }
            return dRes;
        }

        /// <summary>
        /// Recalculates temperatures, redraws the graph and refreshes data fields as requested.
        /// While a graph draw is running and neither a forced update nor a stop applies, it only
        /// sets m_bRecalcTempUpdate. A forced update skips the graph redraw.
        /// </summary>
        private void vRecal_temp_graph_update(bool bForceUpdate,
                                              bool bUpdateDataFields,
                                              bool bCalcTemp)
        {
            if ((!m_bGraphing) ||
                (m_bGraphing && (bForceUpdate == true || m_bStopTest || bForceUpdate)))
            {
                if (bCalcTemp == true)
                {
                    bRecalc_temperature();
                }
                if (bForceUpdate == false)
                {
                    vGraph_data(false);
                }
                if (bUpdateDataFields == true)
                {
                    vUpdate_data_fields();
                }
                // In resistance mode the graph's decimal places follow the current txtR text.
                if (m_bGraphTemp == false)
                {
                    vCalc_dec_places_resistance(txtR.Text);
                }
            }
            else
            {
                m_bRecalcTempUpdate = true;
            }
        }

        /// <summary>
        /// Updates the units label from the ambient units only while no resistance measurement runs
        /// and the test is not finished; otherwise the measured units stay shown.
        /// </summary>
        private void vUpdate_Ohms()
        {
            if (((m_clsMeasRes != null) && (m_clsMeasRes.m_bMeasureResistance == false)) || (m_clsMeasRes == null))
            {
                if (m_etsTestState != eTestState.TS_FINISH)
                {
                    string strUnits;
                    if (Program.s_clsCfg.m_strAmbResistanceUnits == "Micro")
                    {
                        strUnits = Program.s_clsLang.strGet_text(eLanguageID.MICRO_OHMS_SYM);
                    }
                    else
                    {
                        if (Program.s_clsCfg.m_strAmbResistanceUnits == "Milli")
                        {
                            strUnits = Program.s_clsLang.strGet_text(eLanguageID.MILLI_OHMS_SYM);
                        }
                        else
                        {
                            strUnits = Program.s_clsLang.strGet_text(eLanguageID.OHMS_SYM);
                        }
                    }
                    SetPropText(strUnits, lblOhms);
                }
            }
        }

        /// <summary>
        /// Add a given control to a form.
        /// </summary>
        /// 
        /// <param name="frm">Form where control will be added.</param>
        /// <param name="ctrl">Control to be added.</param>
        public void AddControl(frmDryOut frm, Control ctrl)
        {
            // Calls from another thread are marshalled to the UI thread with Invoke, because
            // controls may only be added on their owning thread.
            if (frm.InvokeRequired == true)
            {
                AddControlCallback d = new AddControlCallback(AddControl);
                this.Invoke(d, new object[] { frm, ctrl });
            }
            else
            {
                frm.Controls.Add(ctrl);
            }
        }

        /// <summary>
        /// Sets the dry-out side from the winding name: any "H" gives side 1, otherwise any "X"
        /// gives side 2, and anything else gives side 4. Side 4 is flagged as the X side in the
        /// configuration and simulator.
        /// </summary>
        private void vSet_dryout_winding_xfmr_side()
        {
            if (Program.s_clsCfg.m_strDryOutWinding.IndexOf("H") >= 0)
            {
                clsLibMain.s_clsSim.vSet_H_X_sides(true, false);
                m_iDryOutXfmrSide = 1;
                Program.clsTD.m_xfmrCfgData.m_bHSide = true;
                Program.clsTD.m_xfmrCfgData.m_bXSide = false;
            }
            else
            {
                Program.clsTD.m_xfmrCfgData.m_bHSide = false;
                Program.clsTD.m_xfmrCfgData.m_bXSide = true;
                clsLibMain.s_clsSim.vSet_H_X_sides(false, true);
                if (Program.s_clsCfg.m_strDryOutWinding.IndexOf("X") >= 0)
                {
                    m_iDryOutXfmrSide = 2;
                }
                else
                {
                    m_iDryOutXfmrSide = 4;
                }
            }
        }

        /// <summary>
        /// Counts decimals in the number before the first space, using the current culture's
        /// separator. For example, "12.345 mΩ" gives 3, and text without a separator gives 0. The
        /// count is passed to the graph.
        /// </summary>
        private void vCalc_dec_places_resistance(string strResistance)
        {
            string strTmp;
            int iIndex;

            iIndex = strResistance.IndexOf(" ");
            if (iIndex >= 0)
            {
                strTmp = strResistance.Substring(0, iIndex);
            }
            else
            {
                strTmp = strResistance;
            }
            iIndex = strTmp.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            if (iIndex >= 0)
            {
                m_iNumDecPlacesResistance = strTmp.Length - iIndex - 1;
            }
            else
            {
                m_iNumDecPlacesResistance = 0;
            }
            graphCtrl1.NumDecPlacesValue = m_iNumDecPlacesResistance;
        }

        /// <summary>
        /// Aligns the ambient resistance units with the measured units in m_emuR, re-expressing the
        /// ohm value rather than reinterpreting the digits. It does nothing while units are unknown
        /// or already match.
        /// </summary>
        private void vUpdate_resistance_units_settings()
        {
            if (m_emuR != clsMMath.eMeasurementUnits.NONE)
            {
                if (m_emuR == clsMMath.eMeasurementUnits.OHMS)
                {
                    if (Program.s_clsCfg.m_strAmbResistanceUnits != "Ohms")
                    {
                        vSelect_ohms_setting(true);
                        return;
                    }
                }
                else
                {
                    if (m_emuR == clsMMath.eMeasurementUnits.MILLI_OHMS)
                    {
                        if (Program.s_clsCfg.m_strAmbResistanceUnits != "Milli")
                        {
                            vSelect_milliohms_setting(true);
                            return;
                        }
                    }
                    else
                    {
                        if (m_emuR == clsMMath.eMeasurementUnits.MICRO_OHMS)
                        {
                            if (Program.s_clsCfg.m_strAmbResistanceUnits != "Micro")
                            {
                                vSelect_microohms_setting(true);
                            }
                        }
                    }
                }
            }
        }
    }
}
