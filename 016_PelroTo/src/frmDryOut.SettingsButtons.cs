/*
 * Applies and edits the dry-out test settings of frmDryOut. Values loaded into m_clsCF from a
 * command file are checked against limits in Program.s_clsCfg, bad ones are replaced by defaults
 * and flagged, and the result is copied into the shared config and written out; a later call turns
 * the flags into one warning box. Each settings button opens a ctrlSelectValue or ctrlSelectItem
 * picker and sets m_eSettingChg. When the picker is removed, Control_Removed applies the chosen
 * value to both s_clsCfg and m_clsCF, rewrites the config and command files, and vRemove_control
 * resets m_eSettingChg so another picker may open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelroTo
{
	public partial class frmDryOut : System.Windows.Forms.Form
	{
		/// <summary>
		/// Returns true when any of eight tracked settings was flagged. When not standalone, each
		/// m_clsCF setting is validated in place and pushed into Program.s_clsCfg. In standalone
		/// mode the direction reverses: m_clsCF is filled from s_clsCfg with no checks, and the
		/// result stays false. In both modes the config is written at the end.
		/// </summary>
		private bool bProcess_cmd_settings()
		{
			bool bErr = false;
            if (!Program.s_bStandaloneDryOut)
            {
                // When the command file gives the setting, its value goes into the shared config.
                // An error on it forces auto close to true first. When the file does not give it,
                // the config value is kept.
                if (m_clsCF.m_bSettHaveAutoPgmClose == true)
                {
                    if (m_clsCF.m_bSettErrAutoPgmClose == true)
                    {
                        m_clsCF.m_bAutoPgmClose = true;
                    }
                    Program.s_clsCfg.m_bAutoPgmClose = m_clsCF.m_bAutoPgmClose;
                }
                else
                {
                    m_clsCF.m_bAutoPgmClose = Program.s_clsCfg.m_bAutoPgmClose;
                }

                // A duration that is missing or outside the configured min/max is set to 6 and
                // flagged. For example, with limits 1..48 a value of 60 becomes 6.
                if (m_clsCF.m_bSettHaveDryOutDuration == true)
                {
                    if ((m_clsCF.m_iDryOutDuration < Program.s_clsCfg.m_iDryOutDurationMin) ||
                        (m_clsCF.m_iDryOutDuration > Program.s_clsCfg.m_iDryOutDurationMax))
                    {
                        m_clsCF.m_iDryOutDuration = 6;
                        m_clsCF.m_bSettErrDryOutDuration = true;
                    }
                }
                else
                {
                    m_clsCF.m_iDryOutDuration = 6;
                    m_clsCF.m_bSettErrDryOutDuration = true;
                }
                Program.s_clsCfg.m_iDryOutDuration = m_clsCF.m_iDryOutDuration;

                // Same rule as the duration, with 1 as the fallback for an interval that is
                // missing or out of range.
                if (m_clsCF.m_bSettHaveDryOutInterval == true)
                {
                    if ((m_clsCF.m_iDryOutInterval < Program.s_clsCfg.m_iDryOutIntervalMin) ||
                        (m_clsCF.m_iDryOutInterval > Program.s_clsCfg.m_iDryOutIntervalMax))
                    {
                        m_clsCF.m_iDryOutInterval = 1;
                        m_clsCF.m_bSettErrDryOutInterval = true;
                    }
                }
                else
                {
                    m_clsCF.m_iDryOutInterval = 1;
                    m_clsCF.m_bSettErrDryOutInterval = true;
                }
                Program.s_clsCfg.m_iDryOutInterval = m_clsCF.m_iDryOutInterval;

                // The ambient temperature is accepted only within 0.0 to 120.0. Outside that range
                // it is flagged and reset to "20"/20.0.
                if (m_clsCF.m_strAmbTemp != "")
                {
                    m_dAmpTemp = DorroNix.clsMConvert.dConvert_to_double(m_clsCF.m_strAmbTemp);
                    if ((m_dAmpTemp < 0.0) || (m_dAmpTemp > 120.0))
                    {
                        m_clsCF.m_bSettErrAmbientTemp = true;
                        m_clsCF.m_strAmbTemp = "20";
                        m_dAmpTemp = 20.0;
                        
                    }
                }
                else
                {
                    // With no temperature given, the field gets a large negative value outside
                    // every accepted range. The string stays empty, and that empty string later
                    // forces the graph to show resistance.
                    m_dAmpTemp = -100000.0;
                }
                Program.s_clsCfg.m_strAmbTemp = m_clsCF.m_strAmbTemp;

                if (m_clsCF.m_strAmbResistance != "")
                {
                    m_dAmpTempResistance = DorroNix.clsMConvert.dConvert_to_double(m_clsCF.m_strAmbResistance);
                    // The parsed resistance is checked against 0 to c_dMaxTemperature. On failure
                    // it is flagged and reset to "20", the same as the temperature.
                    if ((m_dAmpTempResistance < 0.0) || (m_dAmpTempResistance > c_dMaxTemperature))
                    {
                        m_clsCF.m_bSettErrAmbResistance = true;
                        m_clsCF.m_strAmbResistance = "20";
                        m_dAmpTempResistance = 20.0;
                    }
                }
                else
                {
                    m_clsCF.m_strAmbResistance = "";
                    m_dAmpTempResistance = -100000.0;
                }
                Program.s_clsCfg.m_strAmbResistance = m_clsCF.m_strAmbResistance;

                // An empty unit string is allowed here. Any other text except Ohms, Milli or Micro
                // becomes Milli and is flagged.
                if ((m_clsCF.m_strAmbResistanceUnits != "Ohms") &&
                    (m_clsCF.m_strAmbResistanceUnits != "Milli") &&
                    (m_clsCF.m_strAmbResistanceUnits != "Micro") &&
                    (m_clsCF.m_strAmbResistanceUnits != ""))
                {
                    m_clsCF.m_strAmbResistanceUnits = "Milli";
                    m_clsCF.m_bSettErrResistanceUnits = true;
                }

                if ((m_clsCF.m_strMaterial != "Copper") &&
                    (m_clsCF.m_strMaterial != "Aluminum"))
                {
                    m_clsCF.m_strMaterial = "Copper";
                    m_clsCF.m_bSettErrMaterial = true;
                }
                Program.s_clsCfg.m_strMaterial = m_clsCF.m_strMaterial;
                Program.s_clsCfg.m_strAmbResistanceUnits = m_clsCF.m_strAmbResistanceUnits;

                // With no winding named, the first non-empty one is taken in the order H, H1, H2,
                // X, X1, X2. The setting is still flagged as an error even when a fallback is
                // found.
                if (m_clsCF.m_strDryOutWinding == "")
                {
                    if (m_clsCF.m_strHWinding != "")
                        m_clsCF.m_strDryOutWinding = m_clsCF.m_strHWinding;
                    else
                        if (m_clsCF.m_strHWinding1 != "")
                            m_clsCF.m_strDryOutWinding = m_clsCF.m_strHWinding1;
                        else
                            if (m_clsCF.m_strHWinding2 != "")
                                m_clsCF.m_strDryOutWinding = m_clsCF.m_strHWinding2;
                            else
                                if (m_clsCF.m_strXWinding != "")
                                    m_clsCF.m_strDryOutWinding = m_clsCF.m_strXWinding;
                                else
                                    if (m_clsCF.m_strXWinding1 != "")
                                        m_clsCF.m_strDryOutWinding = m_clsCF.m_strXWinding1;
                                    else
                                        if (m_clsCF.m_strXWinding2 != "")
                                            m_clsCF.m_strDryOutWinding = m_clsCF.m_strXWinding2;
                    m_clsCF.m_bSettErrDryOutWinding = true;
                }
                // Checks membership by substring search in a comma-joined list. Any text that
                // appears inside the list passes, and an empty winding is found at index 0, so an
                // empty name is flagged only by the branch above.
                string strWindings = m_clsCF.m_strHWinding + "," +
                    m_clsCF.m_strHWinding1 + "," + m_clsCF.m_strHWinding2 + "," +
                    m_clsCF.m_strXWinding + "," + m_clsCF.m_strXWinding1 + "," +
                    m_clsCF.m_strXWinding2;
                if (strWindings.IndexOf(m_clsCF.m_strDryOutWinding) < 0)
                {
                    m_clsCF.m_bSettErrDryOutWinding = true;
                }

                Program.s_clsCfg.m_strDryOutWinding = m_clsCF.m_strDryOutWinding;
                // Runs after the winding is final, so the transformer side is derived from the
                // validated name.
                vSet_dryout_winding_xfmr_side();

                // A temperature graph needs all three ambient values. If any is empty, the graph
                // type is forced to Resistance without raising a flag.
                if ((m_clsCF.m_strAmbTemp == "") ||
                    (m_clsCF.m_strAmbResistance == "") ||
                    (m_clsCF.m_strAmbResistanceUnits == ""))
                {
                    m_clsCF.m_strGraphType = "Resistance";
                }
                else
                {
                    if ((m_clsCF.m_strGraphType != "Temp") &&
                        (m_clsCF.m_strGraphType != "Resistance"))
                    {
                        m_clsCF.m_strGraphType = "Resistance";
                        m_clsCF.m_bSettErrGraphType = true;
                    }
                }
                if (m_clsCF.m_strGraphType == "Resistance")
                    m_bGraphTemp = false;
                else
                    m_bGraphTemp = true;
                Program.s_clsCfg.m_strGraphType = m_clsCF.m_strGraphType;

                // Called before the max-current check, so a current given in the command file
                // below replaces the recommended one.
                vUse_recommended_currents();

                if (m_clsCF.m_bSettHaveMaxCurrent == true)
                {
                    // bValidate_test_current may adjust m_fMaxCurrent through ref, and its result
                    // becomes the error flag. The shared config then gets the float plus its
                    // US-formatted N2 text in both string fields, e.g. 2.5 becomes "2.50".
                    m_clsCF.m_bSettErrMaxCurrent = Program.clsFnc.bValidate_test_current(m_clsCF.MTOType, ref m_clsCF.m_fMaxCurrent);
                    Program.s_clsCfg.m_fMaxCurrent = m_clsCF.m_fMaxCurrent;
                    Program.s_clsCfg.m_strCurrentLevel = m_clsCF.m_fMaxCurrent.ToString("N2", Program.s_nfiUS);
                    Program.s_clsCfg.m_strMaxCurrent = Program.s_clsCfg.m_strCurrentLevel;
                }

                // Stops at the first set flag. The graph-type and resistance-unit flags set above
                // do not take part here or in the status lines below.
                bErr = m_clsCF.m_bSettErrMaxCurrent;
                if (!bErr)
                    bErr = m_clsCF.m_bSettErrAutoPgmClose;
                if (!bErr)
                    bErr = m_clsCF.m_bSettErrDryOutDuration;
                if (!bErr)
                    bErr = m_clsCF.m_bSettErrDryOutInterval;
                if (!bErr)
                    bErr = m_clsCF.m_bSettErrDryOutWinding;
                if (!bErr)
                    bErr = m_clsCF.m_bSettErrMaterial;
                if (!bErr)
                    bErr = m_clsCF.m_bSettErrAmbientTemp;
                if (!bErr)
                    bErr = m_clsCF.m_bSettErrAmbResistance;
                // Each flagged setting adds one status line, and there can be several. Most lines
                // show the original text from the file; winding, material, temperature and
                // resistance show the current value.
                if (m_clsCF.m_bSettErrMaxCurrent)
                {
                    vAdd_test_status("CmdFile ERROR: Max current = " + m_clsCF.m_strMaxCurrentOrig);
                }
                if (m_clsCF.m_bSettErrAutoPgmClose)
                {
                    vAdd_test_status("CmdFile ERROR: Auto Pgm Close = " + m_clsCF.m_strAutoPgmCloseOrig);
                }
                if (m_clsCF.m_bSettErrDryOutDuration)
                {
                    vAdd_test_status("CmdFile ERROR: DryOut Duration = " + m_clsCF.m_strDryOutDurationOrig);
                }
                if (m_clsCF.m_bSettErrDryOutInterval)
                {
                    vAdd_test_status("CmdFile ERROR: DryOut Interval = " + m_clsCF.m_strDryOutIntervalOrig);
                }
                if (m_clsCF.m_bSettErrDryOutWinding)
                {
                    vAdd_test_status("CmdFile ERROR: DryOut Winding = " + m_clsCF.m_strDryOutWinding);
                    // Cleared after being logged. Program.s_clsCfg already holds the value copied
                    // above, so only m_clsCF loses it.
                    m_clsCF.m_strDryOutWinding = "";
                }
                if (m_clsCF.m_bSettErrMaterial)
                {
                    vAdd_test_status("CmdFile ERROR: DryOut material = " + m_clsCF.m_strMaterial);
                }
                if (m_clsCF.m_bSettErrAmbientTemp)
                {
                    vAdd_test_status("CmdFile ERROR: DryOut ambient temperature = " + m_clsCF.m_strAmbTemp);
                }
                if (m_clsCF.m_bSettErrAmbResistance)
                {
                    vAdd_test_status("CmdFile ERROR: DryOut resistance at ambient temperature = " + m_clsCF.m_strAmbResistance);
                }
            }
            else
            {
                m_clsCF.m_bAutoPgmClose = Program.s_clsCfg.m_bAutoPgmClose;
                m_clsCF.m_iDryOutDuration = Program.s_clsCfg.m_iDryOutDuration;
                m_clsCF.m_iDryOutInterval = Program.s_clsCfg.m_iDryOutInterval;
                m_clsCF.m_strAmbTemp = Program.s_clsCfg.m_strAmbTemp;
                if (m_clsCF.m_strAmbTemp != "")
                {
                    // The temperature is parsed only when present, so m_dAmpTemp keeps its earlier
                    // value when the string is empty. The resistance below is parsed whatever its
                    // value.
                    m_dAmpTemp = DorroNix.clsMConvert.dConvert_to_double(Program.s_clsCfg.m_strAmbTemp);
                }
                m_clsCF.m_strAmbResistance = Program.s_clsCfg.m_strAmbResistance;
                m_dAmpTempResistance = DorroNix.clsMConvert.dConvert_to_double(Program.s_clsCfg.m_strAmbResistance);
                m_clsCF.m_strAmbResistanceUnits = Program.s_clsCfg.m_strAmbResistanceUnits;
                m_clsCF.m_strMaterial = Program.s_clsCfg.m_strMaterial;
                m_clsCF.m_strDryOutWinding = Program.s_clsCfg.m_strDryOutWinding;
                vSet_dryout_winding_xfmr_side();

                // Normalizes the graph type in the shared config itself, following the same rules
                // as the command-file branch but without an error flag.
                if ((Program.s_clsCfg.m_strAmbTemp == "") ||
                    (Program.s_clsCfg.m_strAmbResistance == "") ||
                    (Program.s_clsCfg.m_strAmbResistanceUnits == ""))
                {
                    Program.s_clsCfg.m_strGraphType = "Resistance";
                }
                else
                {
                    if ((Program.s_clsCfg.m_strGraphType != "Temp") &&
                        (Program.s_clsCfg.m_strGraphType != "Resistance"))
                    {
                        Program.s_clsCfg.m_strGraphType = "Resistance";
                    }
                }
                m_clsCF.m_strGraphType = Program.s_clsCfg.m_strGraphType;
                if (Program.s_clsCfg.m_strGraphType == "Resistance")
                    m_bGraphTemp = false;
                else
                    m_bGraphTemp = true;

                m_clsCF.m_fMaxCurrent = Program.s_clsCfg.m_fMaxCurrent;
            }
            Program.s_clsCfg.bWrite();
			return bErr;
		}

		/// <summary>
		/// Shows one warning box only outside standalone mode and only when bErr is true. The box
		/// is built from localized texts: a header, then one line per flagged setting, using the
		/// same eight flags that feed the result of bProcess_cmd_settings.
		/// </summary>
		private void vProcess_cmd_settings_update(bool bErr)
		{
            if (!Program.s_bStandaloneDryOut)
            {
                if (bErr == true)
                {
                    string strMessage = Program.s_clsLang.strGet_text(eLanguageID.CMD_FILE_SETTINGS_ERR1) +
                        "\n" + Program.s_clsLang.strGet_text(eLanguageID.VERIFY_SETTINGS) +
                        "\n\n" + Program.s_clsLang.strGet_text(eLanguageID.SETTINGS_IN_ERROR) + "\n";
                    if (m_clsCF.m_bSettErrMaxCurrent)
                    {
                        strMessage += "\n" + Program.s_clsLang.strGet_text(eLanguageID.CURRENT);
                    }
                    if (m_clsCF.m_bSettErrAutoPgmClose)
                    {
                        strMessage += "\n" + Program.s_clsLang.strGet_text(eLanguageID.CLOSE_WHEN_COMPLETE);
                    }
                    if (m_clsCF.m_bSettErrDryOutDuration)
                    {
                        strMessage += "\n" + Program.s_clsLang.strGet_text(eLanguageID.TEST_DURATION);
                    }
                    if (m_clsCF.m_bSettErrDryOutInterval)
                    {
                        strMessage += "\n" + Program.s_clsLang.strGet_text(eLanguageID.INTERVAL);
                    }
                    if (m_clsCF.m_bSettErrDryOutWinding)
                    {
                        strMessage += "\n" + Program.s_clsLang.strGet_text(eLanguageID.DRYOUT_WINDING);
                    }
                    if (m_clsCF.m_bSettErrMaterial)
                    {
                        strMessage += "\n" + Program.s_clsLang.strGet_text(eLanguageID.MATERIAL);
                    }
                    if (m_clsCF.m_bSettErrAmbientTemp)
                    {
                        strMessage += "\n" + Program.s_clsLang.strGet_text(eLanguageID.AMBIENT_TEMPERATURE);
                    }
                    if (m_clsCF.m_bSettErrAmbResistance)
                    {
                        strMessage += "\n" + Program.s_clsLang.strGet_text(eLanguageID.RESISTANCE_AT_AMBIENT);
                    }
                    Program.eShowMsgBox(strMessage, MMessageBox.eMBMsgType.WARNING, MMessageBox.eMBButtons.OK);
                }
            }
		}

		/// <summary>
		/// Handles the ControlRemoved event subscribed on the pickers. It applies the picked value
		/// for the setting named by m_eSettingChg, persists it, then always disposes the picker
		/// through vRemove_control. The picker kind is found by comparing the control's Name with
		/// the type name, so it depends on the pickers being named after their type.
		/// </summary>
		private void Control_Removed(object sender, System.Windows.Forms.ControlEventArgs e)
		{
			string strOld = "";
			string strFmt = "0";
			bool bClosedByEnterKey = false;
			bool bExtraProcessing = false;

			if (e.Control.Name == typeof(DorroNix.ctrlSelectValue).Name)
			{
				DorroNix.ctrlSelectValue ctrl = (DorroNix.ctrlSelectValue)e.Control;
				bClosedByEnterKey = ctrl.ClosedByEnterKey;
				// Value pickers change nothing and write nothing unless the user committed a new
				// value.
				if (ctrl.HaveNewValue == true)
				{
					switch (m_eSettingChg)
					{
						// Duration and interval changes rebuild the dry-out setup and the graph,
						// in that order, after updating the display.
						case eSettingChange.DryOutDuration:
							Program.s_clsCfg.m_iDryOutDuration = (int)ctrl.Value;
							m_clsCF.m_iDryOutDuration = Program.s_clsCfg.m_iDryOutDuration;
							vDisplay_duration();
							vSetup_dryout();
							vSetup_graph();
							break;
						case eSettingChange.DryOutInterval:
							Program.s_clsCfg.m_iDryOutInterval = (int)ctrl.Value;
							m_clsCF.m_iDryOutInterval = Program.s_clsCfg.m_iDryOutInterval;
							vDisplay_interval();
							vSetup_dryout();
							vSetup_graph();
							break;
						case eSettingChange.AmbResistance:
							strOld = Program.s_clsCfg.m_strAmbResistance;
							// A value of zero or less clears the resistance. Otherwise the format
							// keeps about four significant digits when no decimal point was typed:
							// for ValueText "25" the format is "N2", giving "25.00". When a
							// decimal point was typed, the picker's decimal places are used
							// instead.
							if (ctrl.Value > 0)
							{
								if (ctrl.ValueText.IndexOf(".") < 0)
								{
									strFmt = "N" + (4 - ctrl.ValueText.Length);
								}
								else
								{
									strFmt = "N" + ctrl.NumDecimalPlaces;
								}
								Program.s_clsCfg.m_strAmbResistance = ctrl.Value.ToString(strFmt, Program.s_nfiUS);
								// The stored config text uses US number format. The button text
								// uses the current culture plus the unit label.
								SetPropText(ctrl.Value.ToString(strFmt) + " " + strGet_resistance_units(true), btnAmbResistance);
							}
							else
							{
								Program.s_clsCfg.m_strAmbResistance = "";
								SetPropText("", btnAmbResistance);
							}
							m_clsCF.m_strAmbResistance = Program.s_clsCfg.m_strAmbResistance;
							// The parsed text is immediately replaced by its value in ohms, then
							// capped at the configured maximum resistance.
							m_dAmpTempResistance = DorroNix.clsMConvert.dConvert_to_double(Program.s_clsCfg.m_strAmbResistance);
							m_dAmpTempResistance = dConvert_amb_resistance_to_ohms();
							if (m_dAmpTempResistance > Program.s_clsCfg.m_dMaxResistance)
							{
								m_dAmpTempResistance = Program.s_clsCfg.m_dMaxResistance;
							}
							// Graph recalculation and the data-file writes below happen only when
							// the stored text actually changed.
							if (strOld != Program.s_clsCfg.m_strAmbResistance)
							{
								vRecal_temp_graph_update(false, m_bGraphTemp, true);
								bExtraProcessing = true;
							}
							// When this field goes from empty to set while the other ambient value
							// is already present, pbxDegreesC is updated.
							if (strOld == "")
							{
								if (Program.s_clsCfg.m_strAmbTemp != "")
								{
									SetProp(false, 4, eControlProp.FP_IMAGE, pbxDegreesC);
								}
							}
							break;
						case eSettingChange.AmbTemperature:
							strOld = Program.s_clsCfg.m_strAmbTemp;
							if (ctrl.Value > 0)
							{
								// Stored with one decimal in US format, so a picked 22.46 is kept
								// as "22.5". A value of zero or less clears it, which turns off
								// the temperature graph option in bProcess_cmd_settings.
								Program.s_clsCfg.m_strAmbTemp = ctrl.Value.ToString("N1", Program.s_nfiUS);
								SetPropText(strFmt_temperature(ctrl.Value, null), btnAmbTemp);
							}
							else
							{
								Program.s_clsCfg.m_strAmbTemp = "";
								SetPropText("", btnAmbTemp);
							}
							m_clsCF.m_strAmbTemp = Program.s_clsCfg.m_strAmbTemp;
							m_dAmpTemp = DorroNix.clsMConvert.dConvert_to_double(Program.s_clsCfg.m_strAmbTemp);
							if (strOld != Program.s_clsCfg.m_strAmbTemp)
							{
								vRecal_temp_graph_update(false, m_bGraphTemp, true);
								bExtraProcessing = true;
							}
							if (strOld == "")
							{
								if (Program.s_clsCfg.m_strAmbResistance != "")
								{
									SetProp(false, 4, eControlProp.FP_IMAGE, pbxDegreesC);
								}
							}
							break;
					}
					// Writes the config, rewrites the command file and its ready marker after
					// every committed value. The data and spreadsheet files are rewritten only
					// when an ambient value changed.
					Program.s_clsCfg.bWrite();
					m_clsCF.bWriteCmd(null);
					m_clsCF.bWriteCmdReady();
					if (bExtraProcessing == true)
					{
						m_clsDF.bWrite();
						m_clsDF.bWrite_dryout_spreadsheet_file();
					}
				}
			}
			else if (e.Control.Name == typeof(DorroNix.ctrlSelectItem).Name)
			{
				bClosedByEnterKey = ((DorroNix.ctrlSelectItem)e.Control).ClosedByEnterKey;
				switch (m_eSettingChg)
				{
					case eSettingChange.Current:
						// The pick is reformatted as US N2 and then parsed back, so the float and
						// both strings agree on two decimals. For example, 2.5 is stored as "2.50"
						// and 2.50f.
						float fValue = DorroNix.clsMConvert.fConvert_to_single(((DorroNix.ctrlSelectItem)e.Control).SelItem);
						Program.s_clsCfg.m_strCurrentLevel = fValue.ToString("N2", Program.s_nfiUS);
                        Program.s_clsCfg.m_fMaxCurrent = DorroNix.clsMConvert.fConvert_to_single_US(Program.s_clsCfg.m_strCurrentLevel);
						Program.s_clsCfg.m_strMaxCurrent = Program.s_clsCfg.m_strCurrentLevel;
						m_clsCF.m_fMaxCurrent = Program.s_clsCfg.m_fMaxCurrent;
						SetPropText(Program.clsFnc.strGet_title_current(), btnCurrent);
                        eLanguageID eMsgId;
                        // The current control level is derived from the current text and shared
                        // with m_clsMeasRes before the hardware level is set up.
                        m_uIControl = Program.clsFnc.uGet_current_ctrl_level(Program.s_clsCfg.m_strCurrentLevel, out eMsgId);
                        m_clsMeasRes.m_uIControl = m_uIControl;
                        vSetup_current_control_level();
						break;
					case eSettingChange.DryOutWinding:
						Program.s_clsCfg.m_strDryOutWinding = ((DorroNix.ctrlSelectItem)e.Control).SelItem;
						m_clsCF.m_strDryOutWinding = Program.s_clsCfg.m_strDryOutWinding;
                        btnWinding.Text = Program.s_clsCfg.m_strDryOutWinding;
                        lblR.Text = Program.s_clsCfg.m_strDryOutWinding;
						vSet_testpart();
						vSet_dryout_winding_xfmr_side();
						lblR.BackColor = m_clrLblActBackGround;
						txtR.BackColor = c_ActiveColor;
                        // With a command file, the recommended currents are recomputed for the new
                        // winding. In standalone mode, the winding goes into the H or X connection
                        // depending on whether its name contains "H", and the other connection is
                        // cleared.
                        if (!Program.s_bStandaloneDryOut)
                        {
                            vUse_recommended_currents();
                        }
                        else
                        {
                            if (Program.s_clsCfg.m_strDryOutWinding.IndexOf("H") >= 0)
                            {
                                m_clsDF.m_strConnH = Program.s_clsCfg.m_strDryOutWinding;
                                m_clsDF.m_strConnX = "";
                            }
                            else
                            {
                                m_clsDF.m_strConnX = Program.s_clsCfg.m_strDryOutWinding;
                                m_clsDF.m_strConnH = "";
                            }
                        }
                        SetPropText(Program.clsFnc.strGet_title_current(), btnCurrent);
                        // Runs after the currents may have changed, so the title and control level
                        // follow the possibly new current.
                        m_uIControl = Program.clsFnc.uGet_current_ctrl_level(Program.s_clsCfg.m_strCurrentLevel, out eMsgId);
                        m_clsMeasRes.m_uIControl = m_uIControl;
                        vSetup_current_control_level();
						vDisplay_jumper_msgbox(m_iTestPart);
						break;
					case eSettingChange.Material:
						string strItem = ((DorroNix.ctrlSelectItem)e.Control).SelItem;
						// Compares the picked text with the localized aluminum label. The config
						// stores the fixed English key, while the button shows the localized text.
						// Any other pick becomes Copper.
						if (strItem == Program.s_clsLang.strGet_text(eLanguageID.ALUMINUM))
						{
							Program.s_clsCfg.m_strMaterial = "Aluminum";
						}
						else
						{
							Program.s_clsCfg.m_strMaterial = "Copper";
						}
						m_clsCF.m_strMaterial = Program.s_clsCfg.m_strMaterial;
						btnMaterial.Text = strItem;
						break;
					default:
						break;
				}
				Program.s_clsCfg.bWrite();
				m_clsCF.bWriteCmd(null);
				m_clsCF.bWriteCmdReady();
			}
			vRemove_control(e.Control, bClosedByEnterKey);
		}

		/// <summary>
		/// Undoes what the button handlers set up: unsubscribes, removes and disposes the picker,
		/// and resets m_eSettingChg to None, which bSetting_chg_ok requires before another picker
		/// may open. Focus then goes to btnCancelTest while a resistance measurement runs.
		/// Otherwise it goes back to the settings button if the picker closed by Enter, and to
		/// btnTest in all other cases.
		/// </summary>
		private void vRemove_control(Control ctrl, bool bClosedByEnterKey)
		{
			if (ctrl != null)
			{
				ctrl.ControlRemoved -= new System.Windows.Forms.ControlEventHandler(Control_Removed);
				this.Controls.Remove(ctrl);
				ctrl.Dispose();
				m_eSettingChg = eSettingChange.None;
				if (m_clsMeasRes.m_bMeasureResistance == false)
				{
					SetProp(m_bBtnTestEnabled, 0, eControlProp.FP_ENABLE, btnTest);
					if (!bClosedByEnterKey || m_btnActiveButton == null)
					{
						btnTest.Focus();
					}
					else
					{
						m_btnActiveButton.Enabled = true;
						m_btnActiveButton.Focus();
					}
				}
				else
				{
					btnCancelTest.Enabled = true;
					btnCancelTest.Focus();
				}
			}
		}

		private void btnCurrent_Click(object sender, System.EventArgs e)
		{
			vSelect_current();
		}

		/// <summary>
		/// Opens the current picker with the configured currents for the present type, up to the
		/// maximum allowed for the test type. The entry equal to the configured max current is
		/// preselected.
		/// </summary>
		public void vSelect_current()
		{
			string[] cstr = null;
			if (bSetting_chg_ok())
			{
				m_eSettingChg = eSettingChange.Current;
				m_btnActiveButton = btnCurrent;
				btnTest.Enabled = false;
				m_ctrlSelItem = new DorroNix.ctrlSelectItem();
				int iStart = 0;
                float fMaxCurrentAllowed = Program.clsFnc.fGet_max_allowed_current(m_clsCF.m_strTestType);
				int iDef = 0;
				string strMTOType = Program.s_clsCfg.strGet_type_attrib(Program.s_eMTOType);
				int iRng = Program.s_clsCfg.iGet_num_currents_for_type(strMTOType, fMaxCurrentAllowed);
				// When iRng is zero, cstr stays null and is passed to the picker as is.
				if (iRng > 0)
				{
					cstr = new string[iRng];
					string strC = "";
					float fC;
					int i;
					for (i = 0; i < iRng; i++)
					{
						// iStart is passed by ref so strGet_current_for_type can move it to the
						// found entry. The ++ then steps past it, and the next search starts after
						// that entry.
						strC = Program.s_clsCfg.strGet_current_for_type(ref iStart, strMTOType);
						// The list stops at the first missing entry or the first current above the
						// allowed maximum. Slots after the break stay null.
						if (strC == "")
						{
							break;
						}
						fC = DorroNix.clsMConvert.fConvert_to_single_US(strC);
                        if (fC > fMaxCurrentAllowed)
                        {
                            break;
                        }
						if (Program.s_clsCfg.m_fMaxCurrent == fC)
							iDef = i;
						// Formatted in the current culture, without s_nfiUS, unlike the stored
						// config strings.
						cstr[i] = fC.ToString("N2");
						iStart++;
					}
				}
				m_ctrlSelItem.ControlRemoved += new System.Windows.Forms.ControlEventHandler(Control_Removed);
				m_ctrlSelItem.ParentHeight = btnCurrent.Height;
				m_ctrlSelItem.InitialLocation = new Point(grpbxTestSetupSettings.Left + btnCurrent.Left,
					grpbxTestSetupSettings.Top + btnCurrent.Bottom);
				m_ctrlSelItem.ParentRight = grpbxTestSetupSettings.Left + btnCurrent.Right;
				m_ctrlSelItem.vSet_items(cstr, iDef);
				vAdd_control(m_ctrlSelItem);
			}
			else
			{
				// When a change is not allowed: during a timed test or a cancel/stop the focus is
				// restored. Otherwise, pressing the button of the picker already open closes that
				// picker.
				if (tmrTestTime.Enabled == true)
				{
					vPut_focus_back();
				}
				else if ((Program.m_bCancelTest == true) || (m_bStopTest == true))
				{
					vPut_focus_back();
				}
				else
				{
					if (m_eSettingChg == eSettingChange.Current)
					{
						vRemove_control(m_ctrlSelItem, m_ctrlSelItem.ClosedByEnterKey);
					}
				}
			}
		}

		/// <summary>
		/// Opens a whole-number picker limited by the configured duration min and max and labelled
		/// in hours. A second click on the same button closes it, as in vSelect_current.
		/// </summary>
		private void btnTestDuration_Click(object sender, System.EventArgs e)
		{
			if (bSetting_chg_ok())
			{
				m_eSettingChg = eSettingChange.DryOutDuration;
				btnTest.Enabled = false;
				m_btnActiveButton = btnTestDuration;
				m_ctrlSelValue = new DorroNix.ctrlSelectValue();
				m_ctrlSelValue.ControlRemoved += new System.Windows.Forms.ControlEventHandler(Control_Removed);
				m_ctrlSelValue.InitialLocation = new Point(grpbxTestSetupSettings.Left + btnTestDuration.Left,
					grpbxTestSetupSettings.Top + btnTestDuration.Bottom);
				m_ctrlSelValue.ParentRight = grpbxTestSetupSettings.Left + btnTestDuration.Right;
				m_ctrlSelValue.MaxValue = Program.s_clsCfg.m_iDryOutDurationMax;
				m_ctrlSelValue.MinValue = Program.s_clsCfg.m_iDryOutDurationMin;
				m_ctrlSelValue.NumDecimalPlaces = 0;
				m_ctrlSelValue.Units = Program.s_clsLang.strGet_text(eLanguageID.HOURS);
				m_ctrlSelValue.Value = (double)Program.s_clsCfg.m_iDryOutDuration;
				vAdd_control(m_ctrlSelValue);
			}
			else
			{
				if (tmrTestTime.Enabled == true)
				{
					vPut_focus_back();
				}
				else if ((Program.m_bCancelTest == true) || (m_bStopTest == true))
				{
					vPut_focus_back();
				}
				else
				{
					if (m_eSettingChg == eSettingChange.DryOutDuration)
					{
						vRemove_control(m_ctrlSelValue, m_ctrlSelValue.ClosedByEnterKey);
					}
				}
			}
		}

		private void btnInterval_Click(object sender, System.EventArgs e)
		{
			if (bSetting_chg_ok())
			{
				m_eSettingChg = eSettingChange.DryOutInterval;
				btnTest.Enabled = false;
				m_btnActiveButton = btnInterval;
				m_ctrlSelValue = new DorroNix.ctrlSelectValue();
				m_ctrlSelValue.ControlRemoved += new System.Windows.Forms.ControlEventHandler(Control_Removed);
				m_ctrlSelValue.InitialLocation = new Point(grpbxTestSetupSettings.Left + btnInterval.Left,
					grpbxTestSetupSettings.Top + btnInterval.Bottom);
				m_ctrlSelValue.ParentRight = grpbxTestSetupSettings.Left + btnInterval.Right;
				m_ctrlSelValue.MaxValue = Program.s_clsCfg.m_iDryOutIntervalMax;
				// The lower bound comes from m_iMinInterval, not from the config's interval
				// minimum used in bProcess_cmd_settings.
				m_ctrlSelValue.MinValue = m_iMinInterval;
				m_ctrlSelValue.NumDecimalPlaces = 0;
				m_ctrlSelValue.Units = Program.s_clsLang.strGet_text(eLanguageID.MINUTES_ABBREV);
				m_ctrlSelValue.Value = (double)Program.s_clsCfg.m_iDryOutInterval;
				vAdd_control(m_ctrlSelValue);
			}
			else
			{
				if (tmrTestTime.Enabled == true)
				{
					vPut_focus_back();
				}
				else if ((Program.m_bCancelTest == true) || (m_bStopTest == true))
				{
					vPut_focus_back();
				}
				else
				{
					if (m_eSettingChg == eSettingChange.DryOutInterval)
					{
						vRemove_control(m_ctrlSelValue, m_ctrlSelValue.ClosedByEnterKey);
					}
				}
			}
		}

		/// <summary>
		/// Clearing the active button makes vRemove_control send focus to btnTest instead of a
		/// settings button.
		/// </summary>
		private void btnCancelTest_GotFocus(object sender, System.EventArgs e)
		{
			m_bCancelButtonHasFocus = true;
			m_btnActiveButton = null;
		}

		private void btnTest_GotFocus(object sender, System.EventArgs e)
		{
			m_bCancelButtonHasFocus = false;
			m_btnActiveButton = null;
		}

		/// <summary>
		/// Disabling turns off btnTest and the settings and moves focus to btnCancelTest. Enabling
		/// may enable the settings twice: first with false as the second argument when connected
		/// and the transformer is not charged, then with true only in state TS_LAST, where btnTest
		/// is also enabled.
		/// </summary>
		private void vEnable_buttons(bool bEnable, Button btnFocus)
		{
			if (bEnable == false)
			{
				SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
				SetProp(false, 0, eControlProp.FP_FOCUS, btnCancelTest);
		        vEnable_settings(false, false);
			}
			else
			{
                if ((m_bConnected == true) && (Program.m_bXfrmrCharged == false))
                {
                    vEnable_settings(true, false);
                }
				if (m_etsTestState == eTestState.TS_LAST)
				{
					SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
					SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
                    vEnable_settings(true, true);
				}

				if (btnFocus != null)
				{
					SetProp(true, 0, eControlProp.FP_FOCUS, btnFocus);
				}
			}
		}

		/// <summary>
		/// A setting may change only while connected, with no cancel or stop pending and no picker
		/// already open; all four conditions must hold.
		/// </summary>
		private bool bSetting_chg_ok()
		{
			bool bRetVal = false;

			if ((m_bConnected == true)
				&& (Program.m_bCancelTest == false)
				&& (m_bStopTest == false)
				&& (m_eSettingChg == eSettingChange.None)
				)
			{
				bRetVal = true;
			}
			return bRetVal;
		}
	}
}
