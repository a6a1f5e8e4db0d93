/*
 * Connects the form to the instrument and shows data on it. iConnect_individual_cmds and
 * iConnect_scripts both poll iGet_ESD, identify the instrument, read its firmware version, set up
 * the hardware and read the calibration and serial number. The first sends one command per setting
 * after an Ethernet speed check; the second does the setup through a single iInit_hardware call.
 * When called off the form's thread, the display methods go through Invoke, and they route each
 * eMTODataType to its control and fit, colour and blink the status label. Errors go to the log, to
 * m_eMeasErr and to m_clsDF, and vSetup_dryout sizes the dryout cycles from the configuration.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;


using DorroNix;
using MMessageBox;

namespace PelroTo
{
	/// <summary>
	/// Summary description for frmDryOut.
	/// </summary>
	public partial class frmDryOut : System.Windows.Forms.Form
	{
        /// <summary>
        /// Connects using one command per setting and returns ERR_NONE or the error that stopped
        /// it. On success it clears the status and writes the configuration; on failure it logs and
        /// records the error, and for a busy instrument it shows a message box.
        /// Program.m_bCancelTest is checked between steps, so a cancel becomes ERR_HW_RCVD_ABORT.
        /// </summary>
        private eError iConnect_individual_cmds()
        {
            eError eRet = eError.ERR_NONE;
            ushort uUSBVersion;
            eMTOTypeFW eMTOType;
            string strDsp;
            string strTmp;
            int iDots;
            int i;
            bool bMultipleConnection = false;
            bool bGoToSetup = false;

            if (eRet == eError.ERR_NONE)
            {
                // This is the status text at entry; the waiting dots are always appended to this
                // saved text, so they never pile up on earlier dots.
                strDsp = lblStatus.Text;
                // Up to five response-time checks. Only ERR_ENET_MSGS_TOO_SLOW repeats the check;
                // ERR_NONE or any other result ends the loop at once.
                for (int j = 0; j < 5; j++)
                {
                    // Lets the form handle pending messages between checks, so the window keeps
                    // redrawing and a cancel set meanwhile is seen.
                    Application.DoEvents();
                    if (Program.m_bCancelTest)
                    {
                        break;
                    }
                    if (bMultipleConnection)
                    {
                        eRet = eError.ERR_ENET_MSGS_TOO_SLOW;
                    }
                    else if (!Program.s_clsCfg.m_bSkipPerformanceChk)
                    {
                        eRet = Program.s_clsChkEnet.eCheck_enet_resp_time(Program.s_clsIO.TCPAddr);
                    }
                    else
                    {
                        eRet = eError.ERR_NONE;
                    }
                    if (eRet == eError.ERR_NONE || eRet != eError.ERR_ENET_MSGS_TOO_SLOW)
                    {
                        break;
                    }
                    // After the fifth slow result the user is asked what to do. Cancel starts the
                    // performance setup program and the wait below. Either answer clears the error
                    // so the connection goes ahead, and the form is enabled and put on top again.
                    if (j == 4)
                    {
                        vAdd_test_status("Ethernet messages are too slow: " + Program.s_clsChkEnet.AvgTimePerMsg.ToString());
                        frmEnetSlow frm = new frmEnetSlow();
                        DialogResult dlgres = frm.ShowDialog();
                        frm.Dispose();
                        if (dlgres == DialogResult.Cancel)
                        {
                            vRun_performance_setup_program();
                            bGoToSetup = true;
                        }
                        eRet = eError.ERR_NONE;
                        SetProp(true, 0, eControlProp.FP_ENABLE, this);
                        SetProp(true, 0, eControlProp.FP_TOP_MOST, this);
                    }
                    else
                    {
                        // Shows one dot per attempt so far, so j = 2 shows the status plus "  . .
                        // . ", then waits a second before checking again.
                        strTmp = "  ";
                        for (i = 0; i <= j; i++)
                        {
                            strTmp += ". ";
                        }
                        vDisplay_form_data(strDsp + strTmp, eMTODataType.MRD_STATUS);
                        Thread.Sleep(1000);
                    }
                }
                // Gives the performance setup time to run: 20 seconds for the MWA and 35 for the
                // others, one second per step, stopping early on cancel.
                if (bGoToSetup)
                {
                    strTmp = "  ";
                    bGoToSetup = false;
                    if (Program.s_eMTOModel == eMTOModel.MODEL_MWA)
                    {
                        iDots = 20;
                    }
                    else
                    {
                        iDots = 35;
                    }
                    for (i = 0; i < iDots; i++)
                    {
                        if (Program.m_bCancelTest)
                        {
                            break;
                        }

                        // The dots grow from none to four and start over every five steps: i = 0
                        // shows "  ", i = 4 shows "  . . . . ", and i = 5 shows "  " again.
                        if (i % 5 == 0)
                        {
                            strTmp = "  ";
                        }
                        else
                        {
                            strTmp += ". ";
                        }
                        vDisplay_form_data(strDsp + strTmp, eMTODataType.MRD_STATUS);
                        Thread.Sleep(1000);
                    }
                }

                if (!Program.m_bCancelTest)
                {
                    vAdd_test_status("Get the Firmware Version.");
                    vAdd_test_status("Get status register.");
                    iDots = 0;
                    int iLoops = 0;
                    // Polls until iGet_ESD succeeds. iLoops counts failures and the loop ends
                    // after the 11th, so there are at most 11 tries about a second apart, with one
                    // to five dots shown in turn.
                    while (true)
                    {
                        eRet = Program.clsRW.iGet_ESD();
                        if (eRet == eError.ERR_NONE)
                        {
                            break;
                        }

                        strTmp = "  ";
                        for (i = 0; i <= iDots; i++)
                        {
                            strTmp += ". ";
                        }
                        iDots++;
                        if (iDots >= 5)
                        {
                            iDots = 0;
                        }
                        vDisplay_form_data(strDsp + strTmp, eMTODataType.MRD_STATUS);
                        iLoops++;
                        if (iLoops > 10)
                        {
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                    if (eRet == eError.ERR_NONE)
                    {
                        // Who-am-I decides the model. A 250 reply switches the program-wide type
                        // and model and the I/O layer to the 250, then asks whether the instrument
                        // is busy. For any other reply, eRet keeps the who-am-I result.
                        eRet = Program.s_clsIO.iWho_am_i(out eMTOType);
                        if (eMTOType != eMTOTypeFW.MTO_NONE)
                        {
                            if (eMTOType == eMTOTypeFW.MTO_250 || eMTOType == eMTOTypeFW.MTO_250_PC)
                            {
                                Program.s_eMTOType = DorroNix.eMTOType.MTO_250;
                                Program.s_eMTOModel = eMTOModel.MODEL_MTO_250;
                                Program.s_clsIO.MTOModel = eMTOModel.MODEL_MTO_250;
                                eRet = Program.s_clsIO.eCheck_for_busy();
                            }
                        }
                        if (eRet == eError.ERR_NONE)
                        {
                            // The version read by iRead_FPGA_Version is replaced by the one from
                            // iSend_IAM, and that second value is the one recorded and shown.
                            eRet = Program.s_clsIO.iRead_FPGA_Version(out uUSBVersion);
                            if (eRet == eError.ERR_NONE)
                            {
                                eRet = Program.s_clsIO.iSend_IAM(false, out uUSBVersion);
                                if (eRet == eError.ERR_NONE && !Program.m_bCancelTest)
                                {
                                    Program.s_uMTOVersion = uUSBVersion;
                                    Program.vRecord_fw_version(Program.s_uMTOVersion);
                                    // For a 250, m_dt250TopPanelDelay starts now, and
                                    // m_b250TopPanelReady is set at once only when
                                    // FirstTimeForPCControl is false.
                                    if (Program.bIs_MTO250())
                                    {
                                        m_dt250TopPanelDelay = System.DateTime.Now;
                                        if (!Program.s_clsIO.FirstTimeForPCControl)
                                        {
                                            m_b250TopPanelReady = true;
                                        }
                                    }
                                    m_clsDF.m_strFirmwareVersion = uUSBVersion.ToString("X");
                                    vAdd_test_status("MTO Firmware Version: " + uUSBVersion.ToString("X"));
                                    // Turns off the current-sense check and the instrument's
                                    // break-before-make checking before the setup commands are
                                    // sent.
                                    Program.clsRW.m_bCheckISense = false;
                                    vAdd_test_status("  Stop checking for break before make.");
                                    Program.s_clsIO.iCheck_break_b4_make(false);
                                    vAdd_test_status("Default value, IMS1");
                                    // Each setup step runs only if every earlier step succeeded
                                    // and no cancel came in, so the first failure stops the chain
                                    // with its error left in eRet.
                                    eRet = Program.s_clsIO.iSend(788,
                                                32, true);
                                    if (eRet == eError.ERR_NONE && !Program.m_bCancelTest)
                                    {
                                        vAdd_test_status("ADC, normal operating mode");
                                        eRet = Program.s_clsIO.iSetADC(RegisterSelect.MODE,
                                                        7, false);
                                        if (eRet == eError.ERR_NONE && !Program.m_bCancelTest)
                                        {
                                            vAdd_test_status("Set Current control to LOW.");

                                            // Level 1 is the current control that the log calls
                                            // LOW.
                                            eRet = Program.clsRW.iSet_current_level(1);
                                            if (eRet == eError.ERR_NONE &&!Program.m_bCancelTest)
                                            {
                                                // The configured break-before-make sensitivity and
                                                // bit are written only for firmware 625 and up. Here
                                                // uUSBVersion is compared as a plain number, while
                                                // above it is logged in hex.
                                                if (uUSBVersion >= 625)
                                                {
                                                    eRet = Program.clsFnc.iWrite_MTO_breakb4make(
                                                                    Program.s_clsCfg.m_uiBkB4MkTransSens,
                                                                    Program.s_clsCfg.m_uBreakB4MakeBit);
                                                }
                                                if (eRet == eError.ERR_NONE && !Program.m_bCancelTest)
                                                {
                                                    vAdd_test_status("Get the calibration constants and serial number.");
                                                    // An uninitialized EEPROM still yields a serial
                                                    // number, which is stored and logged. However, eRet
                                                    // keeps ERR_EEPROM_UNINITIALIZED, so the connection
                                                    // is reported as failed.
                                                    eError eTempErr =
                                                                Program.clsEEPrm.iRead(uUSBVersion);
                                                    eRet = eTempErr;
                                                    if (eTempErr == eError.ERR_NONE || eRet == eError.ERR_EEPROM_UNINITIALIZED)
                                                    {
                                                        m_clsDF.m_strSerialNumber = Program.clsEEPrm.m_strSerialNum;
                                                        vAdd_test_status("Serial Number: " + Program.clsEEPrm.m_strSerialNum);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // A cancel at any point in the chain overrides the result with
                                    // ERR_HW_RCVD_ABORT.
                                    if (Program.m_bCancelTest)
                                    {
                                        eRet = eError.ERR_HW_RCVD_ABORT;
                                    }
                                }
                            }
                        }
                        // A failed step ends the test with TS_FINISH and shows the error in the
                        // status field instead of a message box.
                        if (eRet != eError.ERR_NONE)
                        {
                            vRecord_error(eRet);
                            m_etsTestState = eTestState.TS_FINISH;
                            vDisplay_error(eRet, false);
                            vAdd_test_status(eRet.ToString());
                        }
                    }
                    else if (eRet == eError.ERR_HW_RCVD_ABORT)
                    {
                        eRet = eError.ERR_HW_RCVD_ABORT;
                    }
                }
            }
            // The configuration is written only after a successful connection, and from here on a
            // 250 stops ignoring its remote switch.
            if (eRet == eError.ERR_NONE)
            {
                vDisplay_status(eStatusMsgs.SM_CLEAR);
                Program.s_clsCfg.bWrite();
                if (Program.bIs_MTO250())
                {
                    Program.s_clsIO.Ignore2xxRemoteSwitch = false;
                }
            }
            else
            {
                vAdd_test_status(Program.s_clsErr.strGet_error(eRet));
                vRecord_error(eRet);
                // A busy instrument is also reported in a message box built from two language
                // texts, in addition to the status-field error.
                if (eRet == eError.ERR_INSTRUMENT_BUSY)
                {
                    Program.eShowMsgBox(
                                Program.s_clsLang.strGet_text(eLanguageID.UNDER_CONTROL_OF_ANOTHER_DEVICE) + "\n" +
                                Program.s_clsLang.strGet_text(eLanguageID.IF_NOT_CYCLE_POWER),
                                eMBMsgType.ERROR, eMBButtons.OK);
                }
            }
            vAdd_test_status("iConnect: returning: " + eRet);
            return eRet;
        }

		/// <summary>
		/// Connects through iInit_hardware instead of single commands and skips the Ethernet check.
		/// Unlike iConnect_individual_cmds, it sets m_bConnected on success. It also redoes the
		/// current control setup when the instrument's model differs from the one the program had.
		/// </summary>
		private eError iConnect_scripts()
		{
			eError			eRet = eError.ERR_NONE;
			int				iDots;
			int				j;
			string			strDsp;
			string			strTmp;
			eMTOTypeFW		eMTOType;
			ushort			uUSBVersion;
			ushort			uICtrl;
			bool			bMTOModelChanged = false;

			iDots = 0;
			j = 0;
			strDsp = lblStatus.Text;
			// uUSBVersion starts from the version already known and is replaced when iSend_IAM
			// runs.
			uUSBVersion = Program.s_uMTOVersion;

			// Same polling as in iConnect_individual_cmds: at most 11 tries of iGet_ESD about a
			// second apart, with one to five dots after the status text.
			while (true)
			{
				eRet = Program.clsRW.iGet_ESD();
				if(eRet == eError.ERR_NONE)
				{
					break;
				}
				strTmp = "  ";
				for(int i = 0; i <= iDots; i++)
				{
					strTmp += ". ";
				}
				iDots++;
				if(iDots >= 5)
				{
					iDots = 0;
				}
				vDisplay_form_data(strDsp + strTmp, eMTODataType.MRD_STATUS);
				j++;
				if(j > 10)
				{
					break;
				}
				Thread.Sleep(1000);
			}
			if(eRet == eError.ERR_NONE)
			{
				vAdd_test_status("Send Who Am I.");
				eRet = Program.s_clsIO.iWho_am_i(out eMTOType);
				vAdd_test_status("I am = " + eMTOType);
				// bMTOModelChanged is set when the reply is a 250 but Program.s_eMTOType was not,
				// or when the reply is a 3XX or 210P and the type was not MTO_3XX. Only the 250
				// case changes the program-wide type and model here.
				if (eMTOType != eMTOTypeFW.MTO_NONE)
				{
					if (eMTOType == eMTOTypeFW.MTO_250 || eMTOType == eMTOTypeFW.MTO_250_PC)
					{
						if (Program.s_eMTOType != DorroNix.eMTOType.MTO_250)
						{
							bMTOModelChanged = true;
						}
						Program.s_eMTOType = DorroNix.eMTOType.MTO_250;
						Program.s_eMTOModel = eMTOModel.MODEL_MTO_250;
						Program.s_clsIO.MTOModel = eMTOModel.MODEL_MTO_250;
						vAdd_test_status("Check for busy.");
						eRet = Program.s_clsIO.eCheck_for_busy();
					}
					else
					{
						if (eMTOType == eMTOTypeFW.MTO_3XX || eMTOType == eMTOTypeFW.MTO_210P)
						{
							if (Program.s_eMTOType != DorroNix.eMTOType.MTO_3XX)
							{
								bMTOModelChanged = true;
							}
						}
					}
				}
				// At this point eRet is the who-am-I result, or the busy check result for a 250,
				// and iSend_IAM runs only if it is ERR_NONE.
				if (eRet == eError.ERR_NONE)
				{
					eRet = Program.s_clsIO.iSend_IAM(false, out uUSBVersion);
				}
				if (eRet == eError.ERR_NONE)
				{
					if (Program.bIs_MTO250())
					{
						m_dt250TopPanelDelay = System.DateTime.Now;
						if (!Program.s_clsIO.FirstTimeForPCControl)
						{
							m_b250TopPanelReady = true;
						}
					}
					m_clsDF.m_strFirmwareVersion = uUSBVersion.ToString("X");
					vAdd_test_status("MTO Firmware Version: " + uUSBVersion.ToString("X"));

					Program.clsRW.m_bCheckISense = false;
					// Gets the current control value for level 1. It is passed in one
					// iInit_hardware call together with 32 and the configured break-before-make
					// sensitivity and bit, the same values iConnect_individual_cmds sends as
					// separate commands.
					uICtrl = Program.clsRW.uGet_current_control(1);

					eRet = Program.s_clsIO.iInit_hardware(32,
									uICtrl, Program.s_clsCfg.m_uiBkB4MkTransSens,
									Program.s_clsCfg.m_uBreakB4MakeBit);
					if (eRet == eError.ERR_NONE && !Program.m_bCancelTest)
					{
						vAdd_test_status("Get the calibration constants and serial number.");
						// As in the other connect path, an uninitialized EEPROM gives a serial
						// number but leaves its error in eRet.
						eError eTempErr = Program.clsEEPrm.iRead(uUSBVersion);
						eRet = eTempErr;
						if (eTempErr == eError.ERR_NONE || eRet == eError.ERR_EEPROM_UNINITIALIZED)
						{
							m_clsDF.m_strSerialNumber = Program.clsEEPrm.m_strSerialNum;
							vAdd_test_status("Serial Number: " + Program.clsEEPrm.m_strSerialNum);

						}
					}
					// The bit with value 16 in Inp sets whether a remote test lamp is present;
					// this check runs even when the EEPROM read failed.
					if((Program.s_clsIO.Inp & 16) != 0)
					{
						Program.clsRW.m_bHaveRemTestLamp = true;
					}
					else
					{
						Program.clsRW.m_bHaveRemTestLamp = false;
					}
					if (Program.m_bCancelTest)
					{
						eRet = eError.ERR_HW_RCVD_ABORT;
					}
				}
			}
			else if(eRet == eError.ERR_HW_RCVD_ABORT)
			{
				eRet = eError.ERR_HW_RCVD_ABORT;
			}
			// On this path the busy message box goes together with the status-field error display
			// and the TS_FINISH test state.
			if(eRet !=  eError.ERR_NONE)
			{
				vRecord_error(eRet);
				m_etsTestState = eTestState.TS_FINISH;
				vDisplay_error(eRet, false);
				vAdd_test_status(eRet.ToString());
				if (eRet == eError.ERR_INSTRUMENT_BUSY)
				{
					Program.eShowMsgBox(
								Program.s_clsLang.strGet_text(eLanguageID.UNDER_CONTROL_OF_ANOTHER_DEVICE) + "\n" +
								Program.s_clsLang.strGet_text(eLanguageID.IF_NOT_CYCLE_POWER),
								eMBMsgType.ERROR, eMBButtons.OK);
				}
			}
			if(eRet == eError.ERR_NONE)
			{
				m_bConnected = true;
				// When the model changed, m_uIControl and the target current text are computed
				// again through vSetup_current_control_level.
				if (bMTOModelChanged)
				{
					vSetup_current_control_level();
				}
				vDisplay_status(eStatusMsgs.SM_CLEAR);
				Program.s_clsCfg.bWrite();
				if (Program.bIs_MTO250())
				{
					Program.s_clsIO.Ignore2xxRemoteSwitch = false;
				}
			}
			else
			{
				vAdd_test_status(Program.s_clsErr.strGet_error(eRet));
				vRecord_error(eRet);
			}
			return eRet;
		}

		/// <summary>
		/// Sets one property of ctrl on the form's thread. When ctrl needs Invoke, the call is
		/// re-sent through this form's Invoke with the same arguments. FP_TOP_MOST changes this
		/// form's TopMost whatever ctrl is, and ctrl only decides the thread.
		/// </summary>
		public void SetProp(bool bSet, int iValue, eControlProp eProperty, Control ctrl)
		{
			if(ctrl.InvokeRequired)
			{
				SetPropCallback d = new SetPropCallback(SetProp);
				this.Invoke(d, new object[] { bSet, iValue, eProperty, ctrl });
			}
			else
			{
				switch(eProperty)
				{
					case eControlProp.FP_ENABLE:
					{
						ctrl.Enabled = bSet;
                        // The cancel button also shows its state in colour: red when enabled and
                        // salmon when disabled.
                        if (ctrl == btnCancelTest)
                        {
                            if (bSet)
                            {
                                ctrl.BackColor = Color.Red;
                            }
                            else
                            {
                                ctrl.BackColor = Color.Salmon;
                            }
                        }
                        else if (ctrl == btnTest)
                        {
                            // Outside the START_INTERVAL state, the test button stays disabled
                            // even when bSet is true, as long as no winding is chosen or a
                            // resistance measurement is running.
                            if (m_eTstBtnState != eTestButtonState.START_INTERVAL)
                            {
                                if (btnWinding.Text == "" || m_clsMeasRes.m_bMeasureResistance)
                                {
                                    ctrl.Enabled = false;
                                }
                            }
                        }
						break;
					}
					case eControlProp.FP_FOCUS:
					{
						ctrl.Focus();
						break;
					}
					case eControlProp.FP_TOP_MOST:
					{
						this.TopMost = bSet;
						break;
					}
					case eControlProp.FP_IMAGE:
					{
						// bSet picks a checked or unchecked image. iValue 4 loads an enabled
						// checkbox image and enables the box, 5 loads a disabled image and
						// disables it, and any other value changes nothing. The images are loaded
						// by relative path.
						if(bSet)
						{
							if(iValue == 4)
							{
								((PictureBox) ctrl).Load("MTOImage\\checked_checkbox.bmp");
								ctrl.Enabled = true;
								break;
							}
							else if(iValue == 5)
							{
								((PictureBox)ctrl).Load("MTOImage\\disabled_checked_checkbox.bmp");
								ctrl.Enabled = false;
								break;
							}
						}
						else
						{
							if(iValue == 4)
							{
								((PictureBox)ctrl).Load("MTOImage\\unchecked_checkbox.bmp");
								ctrl.Enabled = true;
								break;
							}
							else if(iValue == 5)
							{
								((PictureBox)ctrl).Load("MTOImage\\disabled_unchecked_checkbox.bmp");
								ctrl.Enabled = false;
								break;
							}
						}
						break;
					}
					case eControlProp.FP_BRING_TO_FRONT:
					{
						ctrl.BringToFront();
						break;
					}
					case eControlProp.FP_BACKCOLOR_SETTLED:
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Sizes the dryout from the configuration. m_iMinInterval is the ceiling of duration × 60
		/// over the graph's maximum points, so all points fit the graph: 120 × 60 = 7200 over 1000
		/// points gives 7.2, rounded up to 8. An interval below that is raised to it and the shown
		/// interval is refreshed.
		/// </summary>
		private void vSetup_dryout()
		{
			int iInterval;
			int iMaxDataPoints;
			double dMod;

			iInterval = Program.s_clsCfg.m_iDryOutInterval;

			iMaxDataPoints = graphCtrl1.iGet_max_data_points();
			m_iMinInterval = (Program.s_clsCfg.m_iDryOutDuration * 60) / iMaxDataPoints;
			if (((Program.s_clsCfg.m_iDryOutDuration * 60) % iMaxDataPoints) > 0)
			{
				m_iMinInterval++;
			}
			if (Program.s_clsCfg.m_iDryOutInterval < m_iMinInterval)
			{
				Program.s_clsCfg.m_iDryOutInterval = m_iMinInterval;
			}
			if (iInterval != Program.s_clsCfg.m_iDryOutInterval)
			{
				vDisplay_interval();
			}
			// The cycle count is the ceiling of m_uiDuration over the interval: 7200 / 60 gives
			// 120 full cycles, so m_iLastFullCycle is 120 and m_iNumDryOutCycles is 121 with the
			// closing cycle. A zero duration with a non-zero interval gives 0 and 1.
			m_uiDuration = (uint)Program.s_clsCfg.m_iDryOutDuration * 60;
			m_iNumDryOutCycles = (int)(m_uiDuration / Program.s_clsCfg.m_iDryOutInterval);
			if (Program.s_clsCfg.m_iDryOutDuration > 0)
			{
				dMod = m_uiDuration % Program.s_clsCfg.m_iDryOutInterval;
			}
			else
			{
				dMod = 0;
			}
			if (dMod != 0)
			{
				m_iNumDryOutCycles++;
			}
			m_iLastFullCycle = m_iNumDryOutCycles;
			m_iNumDryOutCycles++;	// Add 1 for the big break_a_wind at the end

			// m_clsDF is initialised with tap 0 and the full cycle count, and the simulator is
			// given the current heat-run test part.
			m_clsDF.vInit_tap_data(0, m_iNumDryOutCycles);
			clsLibMain.s_clsSim.m_iHeatRunTestPart = m_iTestPart;
			clsLog.vLog("Setup dryout: m_iNumDryOutCycles = " + m_iNumDryOutCycles + ", m_iMinInterval = " + m_iMinInterval);
		}

		/// <summary>
		/// Looks up m_uIControl and the language text for the configured current level, then shows
		/// that text under I_CURRENT for both target current fields.
		/// </summary>
		private void vSetup_current_control_level()
		{
			eLanguageID eLangID;

			m_uIControl = Program.clsFnc.uGet_current_ctrl_level(Program.s_clsCfg.m_strCurrentLevel, out eLangID);
			vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "\n" + Program.s_clsLang.strGet_text(eLangID), eMTODataType.MRD_TARGET_CURRENT_H);
			vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "\n" + Program.s_clsLang.strGet_text(eLangID), eMTODataType.MRD_TARGET_CURRENT_X);
		}

		/// <summary>
		/// Nothing is shown while a cancel is under way. An error without text falls back to the
		/// ERROR language text, ": " and the enum's integer value.
		/// </summary>
		private void vDisplay_error(eError eErr, bool bUseMsgBox)
		{
			if (!Program.m_bCancelTest)
			{
				string strError = Program.s_clsErr.strGet_error(eErr);
				if (strError == "")
				{
					strError = Program.s_clsLang.strGet_text(eLanguageID.ERROR) + ": " + (int)eErr;
				}
				if (bUseMsgBox)
				{
					Program.eShowMsgBox(strError, eMBMsgType.ERROR, eMBButtons.OK);
				}
				else
				{
					vDisplay_form_data(strError, eMTODataType.MRD_ERROR);
				}
			}
		}

        /// <summary>
        /// Shows the version label and a title made from the vector group and standard, e.g. "Dyn11
        /// (IEC)". In simulation mode it appends " - Simulation", or shows "Simulation" alone when
        /// the title would otherwise be empty.
        /// </summary>
        private void vDisplay_title()
        {
            string strText = "";
            string strTmp;

            vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.SOFTWARE_VERSION) + "\n" +
                                    Program.m_strVersion, eMTODataType.MRD_VERSION);
            if (m_clsCF.m_strVectorGroup != "")
            {
                strText = m_clsCF.m_strVectorGroup;
            }
            if (m_clsCF.m_strXfrmrStd != "")
            {
                strText += " (" + m_clsCF.m_strXfrmrStd + ")";
            }
            if (m_clsCF.m_iSimulateMode != 0)
            {
                strTmp = " - Simulation";
                if (strText != "")
                {
                    strText += strTmp;
                }
                else
                {
                    strText = "Simulation";
                }
            }
            vDisplay_form_data(strText, eMTODataType.MRD_FORM_TITLE);
        }

		/// <summary>
		/// Invoke target for the display methods. It re-sends itself while still off the control's
		/// thread, then writes to the text box (and its mirror text box, if any), else the button,
		/// else the label through vDisplay_label_text, in that order of priority.
		/// </summary>
		private void SetText(string text, eMTODataType eDataType, FieldToUpdate fldUpd)
		{
			if(fldUpd.txtbx != null)
			{
				if(fldUpd.txtbx.InvokeRequired)
				{
					SetTextCallback d = new SetTextCallback(SetText);
					this.Invoke(d, new object[] { text, eDataType, fldUpd });
				}
				else
				{
					fldUpd.txtbx.Text = text;
					if(fldUpd.txtbx1 != null)
					{
						fldUpd.txtbx1.Text = text;
					}
				}
			}
			else if (fldUpd.btn != null)
			{
				if (fldUpd.btn.InvokeRequired)
				{
					SetTextCallback d = new SetTextCallback(SetText);
					this.Invoke(d, new object[] { text, eDataType, fldUpd });
				}
				else
				{
					fldUpd.btn.Text = text;
				}
			}
			else if (fldUpd.lbl != null)
			{
				if(fldUpd.lbl.InvokeRequired)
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

		private void SetPropText(string strValue, Control ctrl)
		{
			if(ctrl.InvokeRequired)
			{
				SetPropTextCallback d = new SetPropTextCallback(SetPropText);
				this.Invoke(d, new object[] { strValue, ctrl });
			}
			else
			{
				ctrl.Text = strValue;
			}
		}

        /// <summary>
        /// Routes text to the control for eDataType, going through SetText when called off that
        /// control's thread. For MRD_RH and MRD_RX the decimal places are worked out from the text
        /// first, unless m_bGraphTemp is set. Types without a case find no control and are dropped,
        /// as is MRD_TIME when the H side is not configured.
        /// </summary>
        public void vDisplay_form_data(string strData, eMTODataType eDataType)
        {
			if(!m_bGraphTemp)
			{
                if (eDataType == eMTODataType.MRD_RH || eDataType == eMTODataType.MRD_RX)
                {
                    vCalc_dec_places_resistance(strData);
                }
			}
			FieldToUpdate fldUpd;
			fldUpd = new FieldToUpdate();
			fldUpd.btn = null;
			fldUpd.lbl = null;
			fldUpd.txtbx = null;
			fldUpd.txtbx1 = null;
			switch (eDataType)
			{
				case eMTODataType.MRD_I:
				{
					fldUpd.txtbx = txtI;
					break;
				}
				case eMTODataType.MRD_RH:
				case eMTODataType.MRD_RX:
				{
					fldUpd.txtbx = txtR;
					break;
				}
				case eMTODataType.MRD_TIME:
				{
                    if (Program.clsTD.m_xfmrCfgData.m_bXSide && Program.clsTD.m_xfmrCfgData.m_bHSide)
                    {
                        fldUpd.txtbx = txtIntervalTime;
                    }
                    else if (Program.clsTD.m_xfmrCfgData.m_bHSide)
                    {
                        fldUpd.txtbx = txtIntervalTime;
                    }
					break;
				}
				case eMTODataType.MRD_TEST_BUTTON:
				{
					fldUpd.btn = btnTest;
					break;
				}
				case eMTODataType.MRD_ERROR:
				case eMTODataType.MRD_STATUS:
				case eMTODataType.MRD_STATUS_TEST:
				case eMTODataType.MRD_STATUS_BLINK:
				{
					fldUpd.lbl = lblStatus;
					break;
				}
				case eMTODataType.MRD_TARGET_CURRENT_H:
				{
					fldUpd.lbl = lblI;
					break;
				}
				case eMTODataType.MRD_FORM_TITLE:
				{
					fldUpd.lbl = lblTitle;
					break;
				}
				case eMTODataType.MRD_VERSION:
				{
					fldUpd.lbl = lblVersion;
					break;
				}
			}
			if(fldUpd.txtbx != null)
			{
				if(fldUpd.txtbx.InvokeRequired)
				{
					SetTextCallback d = new SetTextCallback(SetText);
					this.Invoke(d, new object[] { strData, eDataType, fldUpd });
				}
				else
				{
					fldUpd.txtbx.Text = strData;
					if(fldUpd.txtbx1 != null)
					{
						fldUpd.txtbx1.Text = strData;
					}
				}
			}
			else if (fldUpd.btn != null)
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
			else if (fldUpd.lbl != null)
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

		/// <summary>
		/// Only the status label gets special handling: its font is fitted to the text, then its
		/// colour and blinking are set; other labels just take the text.
		/// </summary>
		private void vDisplay_label_text(string strText, eMTODataType eDT, FieldToUpdate fldUpd)
		{
			SizeF		stStrSize;
			Graphics	grfTmp = null;

			stStrSize = new SizeF();
			// Measures the text with the label's font. If it is too wide the font switches to 16
			// pt; if narrower, 24 pt is tried, dropping back to 16 pt if that no longer fits.
			// Without a Graphics the font is left as is.
			if (fldUpd.lbl == lblStatus)
			{
				try
				{
					grfTmp = fldUpd.lbl.CreateGraphics();
				}
				catch
				{
					grfTmp = null;
				}
				if(grfTmp != null)
				{
					stStrSize = grfTmp.MeasureString(strText, fldUpd.lbl.Font);
					if (fldUpd.lbl.Width < (int)(stStrSize.Width + 1))
					{
						fldUpd.lbl.Font = fntCreate_status_font(false);
					}
					else if (fldUpd.lbl.Width > (int)(stStrSize.Width + 1))
					{
						fldUpd.lbl.Font = fntCreate_status_font(true);
						stStrSize = grfTmp.MeasureString(strText, fldUpd.lbl.Font);
						if (fldUpd.lbl.Width < (int)(stStrSize.Width + 1))
						{
							fldUpd.lbl.Font = fntCreate_status_font(false);
						}
					}
				}
				// Errors are shown in red and all other types in black.
				if (eDT == eMTODataType.MRD_ERROR)
				{
					fldUpd.lbl.ForeColor = Color.Red;
				}
				else
				{
					fldUpd.lbl.ForeColor = Color.Black;
				}
				// For the three status types the font is then set back to m_OrgStatusFont, so the
				// fitted size stays only for MRD_ERROR. MRD_STATUS_TEST and MRD_STATUS_BLINK go
				// through blinking, while plain MRD_STATUS stops a running blink and restores the
				// background.
				if (eDT == eMTODataType.MRD_STATUS_TEST || eDT == eMTODataType.MRD_STATUS_BLINK ||
					eDT == eMTODataType.MRD_STATUS)
				{
					if (eDT == eMTODataType.MRD_STATUS_TEST || eDT == eMTODataType.MRD_STATUS_BLINK)
					{
						vBlink_status_field(strText, fldUpd);
					}
					else
					{
						if (timerBlink.Enabled)
						{
							timerBlink.Enabled = false;
							fldUpd.lbl.BackColor = m_OrgStatusBackColor;
						}
					}
					fldUpd.lbl.Font = m_OrgStatusFont;
					fldUpd.lbl.ForeColor = Color.Black;
					fldUpd.lbl.Text = strText;
				}
				else
				{
					fldUpd.lbl.Text = strText;
				}
			}
			else
			{
				fldUpd.lbl.Text = strText;
			}
		}

		/// <summary>
		/// Blinks only while Program.m_bXfrmrCharged is set. The first call starts timerBlink with
		/// the large font, and each later call swaps the background between yellow and the
		/// original. When not charged, the timer stops and the background is restored.
		/// </summary>
		private void vBlink_status_field(string text, FieldToUpdate fldUpd)
		{
			if (Program.m_bXfrmrCharged)
			{
				if(!timerBlink.Enabled)
				{
					timerBlink.Enabled = true;
					fldUpd.lbl.Font = fntCreate_status_font(true);
					fldUpd.lbl.ForeColor = Color.Black;
				}
				else
				{
					if (fldUpd.lbl.BackColor == m_OrgStatusBackColor)
					{
						fldUpd.lbl.BackColor = Color.Yellow;
					}
					else
					{
						fldUpd.lbl.BackColor = m_OrgStatusBackColor;
					}
				}
			}
			else
			{
				timerBlink.Enabled = false;
				fldUpd.lbl.BackColor = m_OrgStatusBackColor;
			}
		}

		/// <summary>
		/// Tahoma bold, 24 pt for large and 16 pt otherwise; a new Font is created on every call.
		/// </summary>
		private Font fntCreate_status_font(bool bLargeFont)
		{
			Font fntTmp;

			if (bLargeFont)
			{
				fntTmp = new Font("Tahoma", 24, FontStyle.Bold);
			}
			else
			{
				fntTmp = new Font("Tahoma", 16, FontStyle.Bold);
			}
			return fntTmp;
		}

		/// <summary>
		/// Event handler that applies a TopMost request to this form through SetProp, using e.m_frm
		/// only for the thread check.
		/// </summary>
		private void vSet_TopMost(object obj, FormTopMostEventArgs e)
		{
			SetProp(e.m_bValue, 0, eControlProp.FP_TOP_MOST, e.m_frm);
		}

		/// <summary>
		/// Status notes go only to the log, not to the screen.
		/// </summary>
		private void vAdd_test_status(string strText)
		{
			clsLog.vLog(strText);
		}

		/// <summary>
		/// Ignored during a cancel. Otherwise the error is kept in m_eMeasErr and, when m_clsDF
		/// exists, stored there as the negated error number together with its text.
		/// </summary>
		private void vRecord_error(eError eErr)
		{
			if (!Program.m_bCancelTest)
			{
				m_eMeasErr = eErr;
				if (m_clsDF != null)
				{
					m_clsDF.m_iErrNum = -(int)eErr;
					m_clsDF.m_strErrDesc = Program.s_clsErr.strGet_error(eErr);
				}
			}
		}

        /// <summary>
        /// Maps a status message to its language text. Test and charging states use
        /// MRD_STATUS_TEST, so they blink while the transformer is charged. SM_CLEAR empties the
        /// field and stops any blink, and four states share WAIT_FOR_STABLE.
        /// </summary>
        public void vDisplay_status(eStatusMsgs eStsMsg)
        {
            string strText;
            switch(eStsMsg)
            {
                case eStatusMsgs.SM_CLEAR:
                {
                    vDisplay_form_data("", eMTODataType.MRD_STATUS);
                    break;
                }
                case eStatusMsgs.SM_SETUP_H:
                case eStatusMsgs.SM_SETUP_X:
                {
                    vAdd_test_status("Starting test, charging.");
                    strText = Program.s_clsLang.strGet_text(eLanguageID.CHARGING);
                    vDisplay_form_data(strText, eMTODataType.MRD_STATUS_TEST);
                    break;
                }
                case eStatusMsgs.SM_TURN_OFF_VICOR:
                {
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.TURN_OFF_VICOR), eMTODataType.MRD_STATUS_TEST);
                    break;
                }
                case eStatusMsgs.SM_TURN_OFF_TEST_LAMP:
                {
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.TURN_OFF_TST_LMP), eMTODataType.MRD_STATUS);
                    break;
                }
                case eStatusMsgs.SM_DISCHARGE:
                {
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.DISCHARGING), eMTODataType.MRD_STATUS_TEST);
                    break;
                }
                case eStatusMsgs.SM_CHARGING:
                {
                    vAdd_test_status("Starting test, charging.");
                    strText = Program.s_clsLang.strGet_text(eLanguageID.CHARGING);
                    vDisplay_form_data(strText, eMTODataType.MRD_STATUS_TEST);
                    break;
                }
                case eStatusMsgs.SM_TESTING:
                {
                    vAdd_test_status("Starting test.");
                    strText = Program.s_clsLang.strGet_text(eLanguageID.MEASURING_RESISTANCE);
                    vDisplay_form_data(strText, eMTODataType.MRD_STATUS_TEST);
                    break;
                }
                case eStatusMsgs.SM_CONNECTING:
                {
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.CONNECTING), eMTODataType.MRD_STATUS);
                    break;
                }
                case eStatusMsgs.SM_WAITING_FOR_TEST:
                {
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.WAITING_FOR_TEST), eMTODataType.MRD_STATUS_TEST);
                    break;
                }
                case eStatusMsgs.SM_WAIT_FOR_STABLE:
                case eStatusMsgs.SM_TEST_BUTTON:
                case eStatusMsgs.SM_MONITOR_TAP_TRANS:
                case eStatusMsgs.SM_DEMAG_COMPLETE:
                {
                    vAdd_test_status("Waiting for stabilization.");
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.WAIT_FOR_STABLE), eMTODataType.MRD_STATUS_TEST);
                    break;
                }
            }
        }
	}
}
