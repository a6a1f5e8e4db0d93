/*
 * Runs the dry-out test on the form. Key and button input start a resistance thread; the second
 * test press fixes the reference time T0. Measurement events then reach vShow_MeasRes_data, which
 * stores currents and resistances in the current tap-data row and calls vCheck_save_dryout_data to
 * save and advance an interval once enough minutes have passed. State is shared through
 * m_etsTestState, m_eTstBtnState, m_iDOCycle and the cancel and stop flags. The waits poll these
 * flags with Thread.Sleep plus Application.DoEvents so the form keeps painting. vTest ends a run
 * by terminating or discharging, saving results and closing the form.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using DorroNix;
using MMessageBox;

namespace PelroTo
{
	public partial class frmDryOut : Form
	{
		/// <summary>
		/// Handles the arrow keys and F2. Arrow keys move focus between the two entries of
		/// m_ctrlsAvailable, wrapping around and skipping null or disabled ones; they are ignored
		/// while a setting selector is open. F2 starts the test when no resistance measurement is
		/// running and cancels it otherwise.
		/// </summary>
		private void vProcess_keystroke(Keys kKey)
		{
			if (kKey == Keys.Right)
			{
				if (m_eSettingChg != eSettingChange.None) return;
				// With two slots the loop checks only the other slot. For example, with
				// m_iControlNow 1, iIndex starts at 2 and wraps to 0; if slot 0 is unusable, the
				// next pass reaches 1, equals the current slot and stops.
				for (int i = 0, iIndex = m_iControlNow + 1; i < 2; ++i, ++iIndex)
				{
					if (iIndex >= 2) iIndex = 0;
					if (iIndex == m_iControlNow) break;
					if (m_ctrlsAvailable[iIndex] != null && m_ctrlsAvailable[iIndex].Enabled)
					{
						m_iControlNow = iIndex;
						m_ctrlsAvailable[iIndex].Focus();
						break;
					}
				}
			}
			else if (kKey == Keys.Left)
			{
				if (m_eSettingChg != eSettingChange.None) return;
				// Mirror of the Right case: with m_iControlNow 0, iIndex starts at -1 and wraps to
				// 1.
				for (int i = 0, iIndex = m_iControlNow - 1; i < 2; ++i, --iIndex)
				{
					if (iIndex < 0) iIndex = 1;
					if (iIndex == m_iControlNow) break;
					if (m_ctrlsAvailable[iIndex] != null && m_ctrlsAvailable[iIndex].Enabled)
					{
						m_iControlNow = iIndex;
						m_ctrlsAvailable[iIndex].Focus();
						break;
					}
				}
			}
			else if (kKey == Keys.F2)
			{
				if (!m_clsMeasRes.m_bMeasureResistance)
					vProcess_test_click();
				else
					vCancel_test();
			}
		}

		/// <summary>
		/// Advances the test one step per press, but only after the initialize thread has finished.
		/// From TS_LAST it starts the resistance thread and shows the start-intervals text. While
		/// measuring in START_INTERVAL it fixes T0 and switches the button to save results. In any
		/// other case it hands off to vTest.
		/// </summary>
		private void vProcess_test_click()
		{
			if (m_bInitializeThreadDone)
			{
				vWait_for_idle_thread();

				if (m_etsTestState == eTestState.TS_LAST)
				{
					m_etsTestState = eTestState.TS_START;
					m_eTstBtnState = eTestButtonState.START_INTERVAL;
					vSet_test_button(eTestState.TS_T0);
					vRun_resistance_thread();
				}
				else
				{
					if (m_eTstBtnState == eTestButtonState.START_INTERVAL && m_clsMeasRes.m_bMeasureResistance)
					{
						m_eTstBtnState = eTestButtonState.SAVE_RESULTS;
						// T0, the previous interval start and elapsed minutes all restart here.
						// Later intervals are timed from m_dtPrevInterval and anchored to
						// m_dtTRef.
						m_dtPrevInterval = System.DateTime.Now;
						m_uiElapsedTime = 0;
						m_dtTRef = System.DateTime.Now;
						// T0 is stored as MM/DD/YYYY HH:MM:SS with two-digit fields, built by hand
						// rather than from the current culture.
						m_clsDF.m_strT0 = m_dtTRef.Month.ToString("D2") + "/" + m_dtTRef.Day.ToString("D2") + "/" +
							m_dtTRef.Year.ToString() + " " +
							m_dtTRef.Hour.ToString("D2") + ":" + m_dtTRef.Minute.ToString("D2") + ":" + m_dtTRef.Second.ToString("D2");
						if (m_clsDF.bWrite() == false)
							Program.eShowMsgBox(m_clsDF.m_strErr, eMBMsgType.ERROR, eMBButtons.OK);
						// The test button stays disabled after T0; intervals are then saved
						// automatically by vCheck_save_dryout_data.
						SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
						vSet_test_button(eTestState.TS_START);
						clsLog.vLog("Starting intervals");
					}
					else
						vTest();
				}
			}
		}

		/// <summary>
		/// Cancels a run. It sets the stop flag, waits for any discharge to finish, then raises the
		/// global cancel flag and stops measurement. If the run never left TS_LAST, only the button
		/// text changes. Otherwise it stops the idle thread, and if the transformer is still
		/// charged and no measurement runs, it offers save and exit and discharges.
		/// </summary>
		private void vCancel_test()
		{
			m_bStopTest = true;

			// Sleeping in 100 ms steps with DoEvents keeps the UI responsive while another thread
			// clears m_bInDischargeMode.
			while (Program.clsFnc.m_bInDischargeMode)
			{
				Thread.Sleep(100);
				Application.DoEvents();
			}

			Program.m_bCancelTest = true;
			vStop_resistance_measurement(true);

			eError eErr;

			FieldToUpdate sFld = new FieldToUpdate();

			sFld.btn = btnTest;

			if (m_etsTestState == eTestState.TS_LAST)
			{
				m_etsTestState = eTestState.TS_FINISH;
				SetText(Program.s_clsLang.strGet_text(eLanguageID.FINISH), eMTODataType.MRD_TEST_BUTTON, sFld);
			}
			else
			{
				m_etsTestState = eTestState.TS_FINISH;
				m_bIdle = false;
				// Clearing m_bIdle asks the idle thread to stop; the loop waits for it to report
				// done.
				while (m_bIdleThreadDone == false)
				{
					Thread.Sleep(100);
					Application.DoEvents();
				}

				if (Program.m_bXfrmrCharged == true && !m_clsMeasRes.m_bMeasureResistance)
				{
					sFld.btn = btnTest;
					SetText(Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS), eMTODataType.MRD_TEST_BUTTON, sFld);
					SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);

					if (!Program.s_bUseFW)
					{
						// The cancel flag is cleared around the local discharge call and raised
						// again only once discharge mode has ended.
						Program.m_bCancelTest = false;
						if ((eErr = Program.clsFnc.iDischarge()) == eError.ERR_NONE)
						{
							// The status code is converted to its enum name for display.
							vDisplay_form_data(((eError)468).ToString(), eMTODataType.MRD_STATUS);

							// Any blinking status label is stopped and restored to its original
							// background.
							if (timerBlink.Enabled)
							{
								timerBlink.Enabled = false;
								lblStatus.BackColor = m_OrgStatusBackColor;
							}
						}
						if (!Program.clsFnc.m_bInDischargeMode)
							Program.m_bCancelTest = true;
					}
					else
					{
						vDisplay_form_data(((eError)468).ToString(), eMTODataType.MRD_STATUS);

						if (timerBlink.Enabled)
						{
							timerBlink.Enabled = false;
							lblStatus.BackColor = m_OrgStatusBackColor;
						}
					}
				}

				// Both branches end with the test button re-enabled and focused and the cancel
				// button disabled.
				vSet_test_button(eTestState.TS_FINISH);
			}

			vEnable_focus_btn(btnTest);
			SetProp(false, 0, eControlProp.FP_ENABLE, btnCancelTest);
		}

		/// <summary>
		/// Writes the data file and then the spreadsheet; the second write is skipped if the first
		/// fails, and one error box shows m_strErr. After a cancel, it first bumps the elapsed
		/// minutes by one and recalculates the current row's temperature from the last resistance.
		/// </summary>
		private void vSave_results()
		{
			if (Program.m_bCancelTest)
			{
				m_uiElapsedTime++;
				m_clsDF.m_clsaTapData[m_iDOCycle].m_dTemperature = dCalc_temp_at_resistance(m_dResistance);
				strUpdate_tap_data_time();
			}

			if (!m_clsDF.bWrite() || !m_clsDF.bWrite_dryout_spreadsheet_file())
				Program.eShowMsgBox(m_clsDF.m_strErr, eMBMsgType.ERROR, eMBButtons.OK);
		}

		/// <summary>
		/// The next three handlers append free-text status strings from different event sources to
		/// the test status list.
		/// </summary>
		public void vShow_fnc_status(object obj, MTOFncStsEventArgs e)
		{
			vAdd_test_status(e.m_strSts);
		}

		public void vShow_rw_status(object obj, MTORWStsEventArgs e)
		{
			vAdd_test_status(e.m_strSts);
		}

		public void vShow_MeasRes_debug(object obj, MTOMRDbgEventArgs e)
		{
			vAdd_test_status(e.m_strSts);
		}

		/// <summary>
		/// These handlers show enumerated status messages instead of free text.
		/// </summary>
		public void vShow_fnc_exttest_status(object obj, MTOFncExtTestStsEventArgs e)
		{
			vDisplay_status(e.m_eStsMsg);
		}

		public void vShow_rw_exttest_status(object obj, MTORWExtTestStsEventArgs e)
		{
			vDisplay_status(e.m_eStsMsg);
		}

		public void vShow_MeasRes_status(object obj, MTOMRStsEventArgs e)
		{
			vDisplay_status(e.m_eStsMsg);
			// Reaching SM_TESTING re-enables and focuses the test button, which makes it usable
			// for the T0 press.
			if (e.m_eStsMsg == eStatusMsgs.SM_TESTING) vEnable_focus_btn(this.btnTest);
		}
		
		/// <summary>
		/// Only the abort-enable property is handled; it maps to the cancel button's Enabled state.
		/// </summary>
		public void vSet_prop_event(object obj, MTOMRPropEventArgs e)
		{
			if (e.m_eProp == eControlProp.FP_ENABLE_ABORT)
				SetProp(e.m_bSet, e.m_iValue, eControlProp.FP_ENABLE, btnCancelTest);
		}

		/// <summary>
		/// Routes each measurement event by data type. Current is shown in txtI and stored per
		/// side. H resistance is used only when m_iDryOutXfmrSide is 1, and X resistance only
		/// otherwise. Voltages are stored in the current tap row. Any resistance display also
		/// refreshes the units label from m_emuR.
		/// </summary>
		public void vShow_MeasRes_data(object obj, MTODataEventArgs e)
		{
			TextBox txt = null;
			Label lbl = null;
			string strR;
			string strI = "";

			switch (e.m_eDataType)
			{
				case eMTODataType.MRD_I:
					clsMMath.eMeasurementUnits emu;
					double dMeas = e.m_dData;

					// In simulation while testing, the raw value is scaled down by its units; for
					// example, 5000 with MILLI_AMPS becomes 5.0.
					if (clsLibMain.s_clsSim.m_iSimulate != 0 && m_clsMeasRes.m_eTestState == eStatusMsgs.SM_TESTING)
					{
						emu = clsMMath.eGet_I_units(Program.s_clsIO.m_uIControl);
						if (emu == clsMMath.eMeasurementUnits.MICRO_OHMS)
							dMeas /= 1000000.0;
						else if (emu == clsMMath.eMeasurementUnits.MILLI_OHMS)
							dMeas /= 1000.0;
						else if (emu == clsMMath.eMeasurementUnits.MILLI_AMPS)
							dMeas /= 1000.0;
					}

					// Readings below 0 or above 100 are dropped entirely, with no display and no
					// storage.
					if (dMeas > (double)100.0 || dMeas < (double)0.0) break;

					txt = this.txtI;
					emu = clsMMath.eGet_I_units(Program.s_clsIO.m_uIControl);
					if (m_clsMeasRes.m_bMeasureResistance)
					{
						// The interval check runs before the current is stored and may end the
						// measurement through vStop_resistance_measurement, so
						// m_bMeasureResistance is read again before writing.
						vCheck_save_dryout_data();
						if (m_clsMeasRes.m_bMeasureResistance)
						{
							if (m_iDryOutXfmrSide == 1)
								m_clsDF.m_clsaTapData[m_iDOCycle].m_dCurrentH = dMeas;
							else
								m_clsDF.m_clsaTapData[m_iDOCycle].m_dCurrentX = dMeas;
						}
					}
					strI = clsMMath.strFmt_value(dMeas, emu);
					break;
				case eMTODataType.MRD_RH:
					if (m_clsMeasRes.m_bMeasureResistance && m_iDryOutXfmrSide == 1)
					{
						// The test-time timer starts on the first resistance reading of the active
						// side.
						if (!tmrTestTime.Enabled) tmrTestTime.Enabled = true;
						vCalc_display_resistance(eMTODataType.MRD_RH, e.m_dData);
						lbl = this.lblR;
					}
					break;
				case eMTODataType.MRD_VH:
					if (m_clsMeasRes.m_bMeasureResistance && m_iDryOutXfmrSide == 1)
					{
						m_clsDF.m_clsaTapData[m_iDOCycle].m_dVH = e.m_dData;
					}
					break;
				case eMTODataType.MRD_RX:
					if (m_clsMeasRes.m_bMeasureResistance && m_iDryOutXfmrSide != 1)
					{
						if (!tmrTestTime.Enabled) tmrTestTime.Enabled = true;
						vCalc_display_resistance(eMTODataType.MRD_RX, e.m_dData);
						lbl = this.lblR;
					}
					break;
				case eMTODataType.MRD_VX:
					if (m_clsMeasRes.m_bMeasureResistance && m_iDryOutXfmrSide != 1)
					{
						m_clsDF.m_clsaTapData[m_iDOCycle].m_dVX = e.m_dData;
					}
					break;

				default:
					break;
			}

			// txt and lbl are only set by the branches that accepted a value; they decide what
			// gets redrawn.
			if (txt != null) vDisplay_form_data(strI, e.m_eDataType);
			if (lbl != null)
			{
				if (m_emuR == clsMMath.eMeasurementUnits.MICRO_OHMS)
				{
					strR = Program.s_clsLang.strGet_text(eLanguageID.MICRO_OHMS_SYM);
				}
				else if (m_emuR == clsMMath.eMeasurementUnits.MILLI_OHMS)
				{
					strR = Program.s_clsLang.strGet_text(eLanguageID.MILLI_OHMS_SYM);
				}
				else if (m_emuR == clsMMath.eMeasurementUnits.OHMS)
				{
					strR = Program.s_clsLang.strGet_text(eLanguageID.OHMS_SYM);
				}
				else strR = "";
				SetPropText(strR, this.lblOhms);
			}

			// Pumps pending UI messages so the new values paint while the handler keeps being
			// called.
			Application.DoEvents();
		}

		/// <summary>
		/// Saves an interval row when due. Time is only tracked in SAVE_RESULTS, after T0. A row is
		/// saved only while txtR shows a reading, and then only on cycle 0, once the configured
		/// interval in whole minutes has passed, or once elapsed minutes reach the duration minus
		/// one.
		/// </summary>
		private void vCheck_save_dryout_data()
		{
			if (m_eTstBtnState == eTestButtonState.SAVE_RESULTS)
			{
				if (m_dtPrevCheckTime == System.DateTime.MinValue) m_dtPrevCheckTime = System.DateTime.Now;
				System.DateTime dtNow = System.DateTime.Now;
				System.TimeSpan tsTimeInInterval = dtNow - m_dtPrevInterval;
				m_dtPrevCheckTime = dtNow;

				// Seconds become whole minutes by integer division. For example, 754 s gives 12
				// minutes and is shown as 12:34.
				m_uiSecInInterval = (uint)tsTimeInInterval.TotalSeconds;
				m_uiElapsedIntervalTime = m_uiSecInInterval / 60;
				string strTimeSaved;

				strTimeSaved = strUpdate_tap_data_time();

				if (m_iDOCycle > 0)
					SetPropText((m_uiSecInInterval / 60).ToString() + ":" + (m_uiSecInInterval % 60).ToString("D2"), m_txtaIntervalTime[0]);

				if (txtR.Text != "")
				{
					if (m_iDOCycle == 0 || m_uiElapsedIntervalTime >= Program.s_clsCfg.m_iDryOutInterval
						|| m_uiElapsedTime >= m_uiDuration - 1)
					{
						// Elapsed time grows by the whole minutes of this interval; leftover
						// seconds are dropped.
						m_uiElapsedTime = m_uiElapsedTime + m_uiElapsedIntervalTime;
						DorroNix.clsLibMain.s_clsSim.m_uiElapsedTime = m_uiElapsedTime;
						m_uiSecInInterval = 0;
						m_uiElapsedIntervalTime = 0;

						if (m_iDOCycle == 0)
						{
							m_dtPrevInterval = dtNow;
						}
						else
						{
							// After cycle 0 the next interval start is anchored to T0 plus the
							// elapsed minutes. For example, T0 at 10:00 with 60 elapsed minutes
							// sets 11:00, even if the reading arrived at 11:00:40.
							m_dtPrevInterval = m_dtTRef.AddMinutes(m_uiElapsedTime);
						}
						SetPropText(dtNow.ToShortDateString() + " " + dtNow.ToLongTimeString(), this.txtDateTime);

						if (m_clsDF.bWrite() == false || m_clsDF.bWrite_dryout_spreadsheet_file() == false)
							Program.eShowMsgBox(m_clsDF.m_strErr, eMBMsgType.ERROR, eMBButtons.OK);

						// If a graph draw is in progress, drawing is deferred; tmrTestTime_Tick
						// picks up m_bDrawGraph later.
						if (m_bGraphing == false)
						{
							vGraph_data(true);
						}
						else
						{
							m_bDrawGraph = true;
						}

						// The last interval stops the timer and the measurement and sets
						// TS_FINISH. Earlier intervals advance m_iDOCycle and shift the history
						// rows.
						if (m_uiElapsedTime >= m_uiDuration - 1)
						{
							m_bStopTest = true;

							this.tmrTestTime.Enabled = false;
							vStop_resistance_measurement(false);

							m_etsTestState = eTestState.TS_FINISH;
							vSet_test_button(m_etsTestState);
							SetPropText(strTimeSaved, m_txtaIntervalTime[0]);
						}
						else
						{
							m_iDOCycle++;

							m_iNextIntervalTime = (int)m_uiElapsedTime + Program.s_clsCfg.m_iDryOutInterval;

							vUpdate_display(strTimeSaved);
						}

						clsLog.vLog("TimeSpan: " + tsTimeInInterval.Minutes + ":" + tsTimeInInterval.Seconds + ", m_iNextIntervalTime: "
							+ m_iNextIntervalTime.ToString());
						clsLog.vLog("          m_uiElapsedTime: " + m_uiElapsedTime.ToString());
						clsLog.vLog("          m_iDOCycle: " + m_iDOCycle.ToString());
						clsLog.vLog("          m_dtPrevInterval: " + m_dtPrevInterval.Hour.ToString() + ":" + m_dtPrevInterval.Minute.ToString()
							+ ":" + m_dtPrevInterval.Second.ToString());

						m_dtPrevCheckTime = System.DateTime.Now;
					}
				}
			}
		}

		/// <summary>
		/// Scrolls the four-row history down one row. Row 0 first gets the saved time so it carries
		/// into row 1. The loop runs from 3 down so each row is copied before it is overwritten.
		/// Row 0 is then cleared and numbered with the new cycle plus one, but its resistance text
		/// is kept.
		/// </summary>
		private void vUpdate_display(string strTime)
		{
			SetPropText(strTime, m_txtaIntervalTime[0]);

			for (int i = 3; i > 0; i--)
			{
				SetPropText(m_txtaNum[i - 1].Text, m_txtaNum[i]);
				SetPropText(m_txtaIntervalTime[i - 1].Text, m_txtaIntervalTime[i]);
				SetPropText(m_txtaDateTime[i - 1].Text, m_txtaDateTime[i]);
				SetPropText(m_txtaI[i - 1].Text, m_txtaI[i]);
				SetPropText(m_txtaR[i - 1].Text, m_txtaR[i]);
			}

			SetPropText((m_iDOCycle + 1).ToString(), m_txtaNum[0]);
			SetPropText("", m_txtaIntervalTime[0]);
			SetPropText("", m_txtaI[0]);
			SetPropText("", m_txtaDateTime[0]);
		}

		/// <summary>
		/// Stores a resistance reading and its derived temperature in the current tap row. The slot
		/// is chosen by test part and by which winding names are set. In standalone dry-out the
		/// first slot is always used, because &amp;&amp; binds tighter than || in these conditions.
		/// If no slot matches, nothing is displayed.
		/// </summary>
		private void vCalc_display_resistance(eMTODataType eDT, double dMeas)
		{
			bool bSuccess = true;

			m_dTemperature = dCalc_temp_at_resistance(dMeas);
			m_clsDF.m_clsaTapData[m_iDOCycle].m_dTemperature = m_dTemperature;
			m_dResistance = dMeas;

			if (eDT == eMTODataType.MRD_RH)
			{
				if (m_clsMeasRes.m_bMeasureResistance)
				{
					if     (m_iTestPart == 1 && m_clsCF.m_strHWinding != "" || Program.s_bStandaloneDryOut)
					{
						m_clsDF.m_clsaTapData[m_iDOCycle].m_dTRH = dMeas;
						m_clsDF.m_clsaTapData[m_iDOCycle].m_eMeasStsH = eMeasurementStatus.MS_GOOD;
					}
					else if (m_iTestPart == 2 && m_clsCF.m_strHWinding1 != "")
					{
						m_clsDF.m_clsaTapData[m_iDOCycle].m_dTRH1 = dMeas;
						m_clsDF.m_clsaTapData[m_iDOCycle].m_eMeasStsH1 = eMeasurementStatus.MS_GOOD;
					}
					else if (m_iTestPart == 3 && m_clsCF.m_strHWinding2 != "")
					{
						m_clsDF.m_clsaTapData[m_iDOCycle].m_dTRH2 = dMeas;
						m_clsDF.m_clsaTapData[m_iDOCycle].m_eMeasStsH2 = eMeasurementStatus.MS_GOOD;
					}
					else
						bSuccess = false;
				}
			}
			else if (eDT == eMTODataType.MRD_RX)
			{
				if (m_clsMeasRes.m_bMeasureResistance)
				{
					if     (m_iTestPart == 1 && m_clsCF.m_strXWinding != "" || Program.s_bStandaloneDryOut)
					{
						m_clsDF.m_clsaTapData[m_iDOCycle].m_dTRX = dMeas;
						m_clsDF.m_clsaTapData[m_iDOCycle].m_eMeasStsX = eMeasurementStatus.MS_GOOD;
					}
					else if (m_iTestPart == 2 && m_clsCF.m_strXWinding1 != "")
					{
						m_clsDF.m_clsaTapData[m_iDOCycle].m_dTRX1 = dMeas;
						m_clsDF.m_clsaTapData[m_iDOCycle].m_eMeasStsX1 = eMeasurementStatus.MS_GOOD;
					}
					else if (m_iTestPart == 3 && m_clsCF.m_strXWinding2 != "")
					{
						m_clsDF.m_clsaTapData[m_iDOCycle].m_dTRX2 = dMeas;
						m_clsDF.m_clsaTapData[m_iDOCycle].m_eMeasStsX2 = eMeasurementStatus.MS_GOOD;
					}
					else
						bSuccess = false;
				}
			}
			else
				bSuccess = false;

			if (bSuccess)
			{
				// Units are fixed by the first good reading through the ref argument and reused
				// afterwards.
				if (m_emuR == clsMMath.eMeasurementUnits.NONE) clsMMath.strFmt_resistance(dMeas, ref m_emuR);

				if (!m_bGraphTemp)
					vDisplay_form_data(strFmt_resistance(dMeas, null, true), eDT);
				else
					vDisplay_form_data(strFmt_temperature(m_dTemperature, null), eDT);

				// With no ambient resistance yet (the -100000 marker or 0), the first reading
				// becomes the ambient value. It takes the displayed number before the first space,
				// is clamped to m_dMaxResistance and is saved to the configuration and command
				// files.
				if (m_dAmpTempResistance == -100000.0 || m_dAmpTempResistance == 0)
				{
					SetPropText(txtR.Text, this.btnAmbResistance);
					string strTemp;
					int iIndex;

					if ((iIndex = txtR.Text.IndexOf(' ')) >= 0)
						strTemp = txtR.Text.Substring(0, iIndex);
					else
						strTemp = txtR.Text;

					Program.s_clsCfg.m_strAmbResistance = strTemp;
					m_dAmpTempResistance = dMeas;

					if (m_dAmpTempResistance > Program.s_clsCfg.m_dMaxResistance) m_dAmpTempResistance = Program.s_clsCfg.m_dMaxResistance;

					// Temperatures can be recalculated only when an ambient temperature is also
					// known.
					if (m_dAmpTemp != -100000.0)
					{
						vRecal_temp_graph_update(false, m_bGraphTemp, true);

						if (this.btnAmbTemp.Text != "") SetProp(false, 4, eControlProp.FP_IMAGE, this.pbxDegreesC);
					}

					Program.s_clsCfg.bWrite();
					m_clsCF.bWriteCmd((System.Xml.XmlWriter)null);
					m_clsCF.bWriteCmdReady();
				}

				// Brings the ambient-resistance units in line with the measured units.
				vUpdate_resistance_units_settings();
			}
		}

		/// <summary>
		/// Sets the test button text for a state. TS_START shows save-and-exit except on MTO250.
		/// TS_FINISH shows it only after a cancel, a stop or on MTO250, and always re-focuses the
		/// button. An empty result leaves the text unchanged.
		/// </summary>
		private void vSet_test_button(eTestState ets)
		{
			string strButton = "";

			switch (ets)
			{
				case eTestState.TS_START:
					if (!Program.bIs_MTO250()) strButton = Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS_EXIT);
					break;
				case eTestState.TS_T0:
					strButton = Program.s_clsLang.strGet_text(eLanguageID.START_INTERVALS);
					break;
				case eTestState.TS_FINISH:
					if (Program.m_bCancelTest || m_bStopTest || Program.bIs_MTO250())
						strButton = Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS_EXIT);
					vEnable_focus_btn(btnTest);
					break;
				case eTestState.TS_CLOSE:
					break;
				default:
					break;
			}

			if (strButton != "") vDisplay_form_data(strButton, eMTODataType.MRD_TEST_BUTTON);
		}

		/// <summary>
		/// Does nothing unless the idle thread is marked running. Otherwise it clears m_bIdle and
		/// waits until the idle thread reports done.
		/// </summary>
		private void vWait_for_idle_thread()
		{
			if (m_bIdle)
			{
				m_bIdle = false;
				while (m_bIdleThreadDone == false)
				{
					Thread.Sleep(100);
					Application.DoEvents();
				}
			}
		}

		/// <summary>
		/// Performs the step after the start press. TS_START resolves relays and, if the
		/// transformer is not charged, resets registers and sets the current level, then moves to
		/// TS_FINISH. TS_FINISH or TS_CLOSE terminates or discharges, saves results while animating
		/// dots, and closes the form.
		/// </summary>
		private void vTest()
		{
			eError eErr = eError.ERR_NONE;

			vStop_resistance_measurement(true);
			vWait_for_idle_thread();

			// After a final measurement, a cancel or an error, the timer stops and a 1.1 s pause
			// lets pending work settle before the state switch.
			if (m_bLastMeasurementComplete || Program.m_bCancelTest || m_eMeasErr != eError.ERR_NONE)
			{
				tmrTestTime.Enabled = false;
				Thread.Sleep(1100);
				Application.DoEvents();
			}

			switch (m_etsTestState)
			{
				case eTestState.TS_START:
					vGet_Relays();
					Program.clsTD.m_iTestPart = m_iTestPart;

					Program.m_bCancelTest = false;
					Program.clsRW.m_bCheckISense = false;

					if (!Program.m_bXfrmrCharged)
					{
						vAdd_test_status("Reset registers");
						Program.clsFnc.m_bDischargeSenseTimeOut = true;
						if ((eErr = Program.clsFnc.iReset_registers()) != eError.ERR_NONE)
						{
							vAdd_test_status("Error resetting registers: " + eErr);
						}
						else
						{
							Program.clsRW.m_fVicor = Program.s_clsCfg.m_fVICORVolts;
							m_clsMeasRes.m_fStartVicor = Program.s_clsCfg.m_fVICORVolts;
							Program.clsRW.m_fIRef = (float)2.5;
							m_clsMeasRes.m_fStartIRef = (float)2.5;
							m_clsMeasRes.m_uIControl = m_uIControl;

							if ((eErr = Program.clsRW.iSet_current_level(m_uIControl)) != eError.ERR_NONE)
							{
								vRecord_error(eErr);
								vDisplay_error(eErr, true);
							}
						}
					}
					Program.clsFnc.m_bDischargeSenseTimeOut = false;
					// On error the state stays TS_START, so the next call retries the start path.
					if (eErr != eError.ERR_NONE)
					// Do not do anything if error
					{
						break;
					}

					m_clsMeasRes.m_bSkipMeasSetup = false;
					m_clsMeasRes.m_bSkipMeasTerm = false;
					m_etsTestState = eTestState.TS_FINISH;
					// A charged transformer returns early with setup skipped, so the measurement
					// continues without re-initializing.
					if (Program.m_bXfrmrCharged)
					{
						m_clsMeasRes.m_bSkipMeasSetup = true;
						return;
					}

					break;
				case eTestState.TS_FINISH:
				case eTestState.TS_CLOSE:
					if (!Program.s_bUseFW)
					{
						if (Program.m_bXfrmrCharged)
							m_clsMeasRes.iMeasureTerm();
					}
					else
						if (Program.m_bXfrmrCharged)
							Program.clsFnc.iDischarge();
					SetProp(false, 0, eControlProp.FP_ENABLE, btnCancelTest);

					Application.DoEvents();

					int iNumPeriods;

					// The dot animation runs 4 periods of 500 ms (2 s) normally, or 2 periods (1
					// s) in simulate mode.
					if (m_clsCF.m_iSimulateMode == 0)
						iNumPeriods = 4;
					else
						iNumPeriods = 2;

					lblStatus.Font = fntCreate_status_font(true);
					SetPropText(Program.s_clsLang.strGet_text(eLanguageID.SAVING_RESULTS) + " ", lblStatus);
					lblStatus.BackColor = m_OrgStatusBackColor;
					lblStatus.ForeColor = Color.Black;
					Application.DoEvents();
					vSave_results();
					for (int i = 0; i < iNumPeriods; ++i)
					{
						Thread.Sleep(500);
						SetPropText(lblStatus.Text + ".", lblStatus);
						Application.DoEvents();
					}
					// m_bFormClosing is set before Close so other handlers can see the form is
					// shutting down.
					m_bFormClosing = true;
					Thread.Sleep(125);
					Application.DoEvents();
					this.Close();
					break;
			}
		}

		/// <summary>
		/// Redraws the status text in the error style when it is red, otherwise in the testing
		/// style. Repeated redraws are what make the label blink.
		/// </summary>
		private void timerBlink_Tick(object sender, System.EventArgs e)
		{
			if (this.lblStatus.ForeColor == Color.Red)
				vDisplay_form_data(this.lblStatus.Text, eMTODataType.MRD_ERROR);
			else
				vDisplay_form_data(this.lblStatus.Text, eMTODataType.MRD_STATUS_TEST);
		}

		/// <summary>
		/// Resolves the positive and negative voltage relay indexes for H and X. Only the dry-out
		/// side receives a winding; the other side gets an empty name.
		/// </summary>
		private void vGet_volt_relays()
		{
			string strH, strX;

			vGet_windings_for_test_part(m_iTestPart, out strH, out strX);

			Program.clsXFD.vGet_VRelay_index(strH, out Program.clsTD.m_uVPosRlyIndexH, out Program.clsTD.m_uVNegRlyIndexH);
			Program.clsXFD.vGet_VRelay_index(strX, out Program.clsTD.m_uVPosRlyIndexX, out Program.clsTD.m_uVNegRlyIndexX);
		}

		/// <summary>
		/// Resolves the current relay from the same H and X winding pair.
		/// </summary>
		private void vGet_relays_I()
		{
			string strH, strX;

			vGet_windings_for_test_part(m_iTestPart, out strH, out strX);

			Program.clsTD.m_uIPosRelay = Program.clsXFD.uiGet_IRelays(strH, strX, true);
		}

		/// <summary>
		/// The dry-out winding goes to H when m_iDryOutXfmrSide is 1 and to X otherwise; the other
		/// output stays empty.
		/// </summary>
		private void vGet_windings_for_test_part(int iTestPart, out string strH, out string strX)
		{
			strH = "";
			strX = "";

			if (m_iDryOutXfmrSide == 1)
				strH = Program.s_clsCfg.m_strDryOutWinding;
			else
				strX = Program.s_clsCfg.m_strDryOutWinding;
		}

		/// <summary>
		/// MTO_3XX units use the generic relay lookups. Other types use the 210 lookups, passing
		/// the configured winding to the active side and an empty name to the other.
		/// </summary>
		private void vGet_Relays()
		{
			if (Program.s_eMTOType == eMTOType.MTO_3XX)
			{
				vGet_relays_I();
				vGet_volt_relays();
			}
			else
			{
				if (m_iDryOutXfmrSide == 1)
				{
					Program.clsTD.m_uIPosRelay = Program.clsXFD.uiGet_210_IRelays(true, Program.s_clsCfg.m_strDryOutWinding, "");
					Program.clsXFD.vGet_210_VRelay_index(Program.s_clsCfg.m_strDryOutWinding, out Program.clsTD.m_uVPosRlyIndexH,
						out Program.clsTD.m_uVNegRlyIndexH);
					Program.clsXFD.vGet_210_VRelay_index("", out Program.clsTD.m_uVPosRlyIndexX,
						out Program.clsTD.m_uVNegRlyIndexX);
				}
				else
				{
					Program.clsTD.m_uIPosRelay = Program.clsXFD.uiGet_210_IRelays(true, "", Program.s_clsCfg.m_strDryOutWinding);
					Program.clsXFD.vGet_210_VRelay_index("", out Program.clsTD.m_uVPosRlyIndexH,
						out Program.clsTD.m_uVNegRlyIndexH);
					Program.clsXFD.vGet_210_VRelay_index(Program.s_clsCfg.m_strDryOutWinding, out Program.clsTD.m_uVPosRlyIndexX,
						out Program.clsTD.m_uVNegRlyIndexX);
				}
			}
		}

		/// <summary>
		/// The cancel button shows STOP or ABORT depending on s_bUseStop. It is labelled before the
		/// measurement thread is created and started.
		/// </summary>
		private void vRun_resistance_thread()
		{
			if (!Program.s_bUseStop)
				SetPropText(Program.s_clsLang.strGet_text(eLanguageID.ABORT), btnCancelTest);
			else
				SetPropText(Program.s_clsLang.strGet_text(eLanguageID.STOP), btnCancelTest);
			m_ResistanceThread = new Thread(new ThreadStart(this.ResistanceThreadProc));
			m_ResistanceThread.Start();
		}

		/// <summary>
		/// Runs one resistance measurement pass. It disables the test button and marks the last
		/// measurement when finishing. It records the break-before-make sensitivity for the active
		/// test part and converts the ambient resistance to ohms before measuring. Afterwards it
		/// reports errors, updates status and the test button, and flags the last measurement
		/// complete.
		/// </summary>
		private void vMeasure()
		{
			eError eErr = eError.ERR_NONE;

			vRecord_error(eErr);

			SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);

			if (m_etsTestState == eTestState.TS_FINISH) m_bLastMeasurement = true;

			m_clsMeasRes.m_strConnection = m_clsCF.m_strVectorGroup;

			if (m_iTestPart == 1)
			{
				m_clsDF.m_uiBreakB4MakeSensitivity1 = m_clsCF.m_uiBkB4MkTransSens;
			}
			else if (m_iTestPart == 2)
			{
				m_clsDF.m_uiBreakB4MakeSensitivity2 = m_clsCF.m_uiBkB4MkTransSens;
			}
			else if (m_iTestPart == 3)
			{
				m_clsDF.m_uiBreakB4MakeSensitivity3 = m_clsCF.m_uiBkB4MkTransSens;
			}

			clsLibMain.s_clsSim.m_iTestPart = m_iTestPart;

			// Only a real ambient value is converted; the -100000 marker is left as is.
			if (m_dAmpTempResistance != -100000.0)
			{
				m_dAmpTempResistance = dConvert_amb_resistance_to_ohms();
			}

			m_clsMeasRes.m_bSkipSettleCheck = true;
			eErr = iMeasure_resistance();
			if (!Program.m_bCancelTest && eErr == eError.ERR_NONE)
			{
				m_clsDF.m_easStatus = clsDataFile.eActionStatus.COMLETE;
				m_clsDF.m_strActionStatus = "";
			}


			// Any error stops the timer, shows the error, clears the status and forces TS_FINISH.
			if (eErr != eError.ERR_NONE)
			{
				tmrTestTime.Enabled = false;
				vRecord_error(eErr);
				vDisplay_error(eErr, false);
				vDisplay_status(eStatusMsgs.SM_CLEAR);
				m_etsTestState = eTestState.TS_FINISH;
			}

			if (eErr == eError.ERR_NONE && !Program.m_bCancelTest)
			{
				if (!Program.m_bXfrmrCharged)
					vDisplay_form_data(" ", eMTODataType.MRD_STATUS);
				else
					vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.TESTING), eMTODataType.MRD_STATUS_TEST);
			}

			// A cancel or stop also forces TS_FINISH, so the button then offers save-and-exit.
			if (Program.m_bCancelTest || this.m_bStopTest)
			{
				m_etsTestState = eTestState.TS_FINISH;
			}

			vSet_test_button(m_etsTestState);

			if (m_bLastMeasurement) m_bLastMeasurementComplete = true;
		}
	}
}
