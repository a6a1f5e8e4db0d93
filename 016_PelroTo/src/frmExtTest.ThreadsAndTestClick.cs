/*
 * Holds the worker thread procedures and the test button handling of the test form.
 * MonitorThreadProc runs between measurements: it polls the MTO250 status, waits for a PC or
 * remote test press, checks soft and then hard break-before-make, and shows the averaged current.
 * When it exits it either queues InvokeTest on the UI thread or, after a hard break-before-make,
 * discharges and reconnects. InitializeThreadProc connects to the instrument and sets up the
 * buttons, and ResistanceThreadProc starts the status timer, runs vTest for TS_START and then
 * vMeasure. The threads coordinate through the Done flags and m_bMonitor, which FormClosing and
 * vTest wait on, while btnTest_Click and vProcess_test_click block double presses and drive vTest.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using MMessageBox;
using GraphCtrl;

using DorroNix;

namespace PelroTo
{
	public partial class frmExtTest : System.Windows.Forms.Form
	{
		#region threads
		/// <summary>
		/// Runs on its own thread, started from vPrepare_for_next_test. The loop runs while
		/// m_bMonitor is set and no cancel is pending. It is left by a test press, an error, an
		/// auto tap change, or a hard break-before-make on a charged transformer.
		/// m_bMonitorThreadDone stays false until the last step.
		/// </summary>
		private void MonitorThreadProc()
		{
			eError Err, RetErr;
			clsMMath.eMeasurementUnits eMU;
			double dI;
			// Readings pass through a clsRunningAverage built with 5, and its average, not the raw
			// reading, is displayed.
			clsRunningAverage IMeas = new clsRunningAverage(5);
			// The hard and soft flags hold what the current pass found. bShowBB4M_Msg limits the
			// short message to one display per thread run, and bLongBB4M does the same for the
			// long message on the X side; every occurrence is still recorded.
			bool bHardBB4M = false;
			bool bSoftBB4M = false;
			bool bShowBB4M_Msg = false;
			bool bLongBB4M = false;
			bool bRemLampPressed = false;
			ushort uValue;
			bool bAutoTapChangeVoltageDetected = false;

			m_bMonitorThreadDone = false;
			m_bMonitor = true;
			m_bMonitorHardBB4M = false;

			vEnable_buttons(true, null); //disable all buttons except cancel

			if(m_bConnected && !Program.m_bCancelTest)
			{
				if(Program.s_eMTOModel == eMTOModel.MODEL_MTO_250 &&
					Program.s_clsIO.m_b250HaveRemote &&
					m_eMeasErr == eError.ERR_NONE)
				{
					//Show remote lamps: Green LED's on, yellow and red off.
					Program.clsRW.iSchedule_remote_test_lamp(2, 0, 0, 0);
				}

				if(!Program.s_clsIO.m_b250HaveRemote)
				{
					clsLog.vLog("No remote, enable test button.");
					SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
				
					//Make it differently from the initial Test button state.
					SetProp(true, 0, eControlProp.FP_FOCUS, btnTest);
				}

				//didn't connect, allow user to use the front panel test. For comm errors.
				SetProp(true, 0, eControlProp.FP_ENABLE, btnContinue);
				SetProp(true, 0, eControlProp.FP_ENABLE, btnRepeat);

				//set current channel;
				Err = Program.clsRW.iSet_channel((ushort)ADCChannel.ISense);
				
				// The loop only runs after the ISense channel has been selected without error.
				if(Err == eError.ERR_NONE)
				{
					clsLog.vLog("Monitor loop starting.");
					while(m_bMonitor && !Program.m_bCancelTest)
					{
						if(Program.bIs_MTO250())
						{
							//request from the 250 switch status.
							clsLog.vLog("MonitorThreadProc requesting 250 remote switch status.");
							Program.clsRW.vRequest_250_status();
							clsLog.vLog("MonitorThreadProc: 250 status: " + Program.s_clsIO.Response);

							if(Program.s_clsIO.m_b250InterLock == false)
							{
								//Enclosure switch open, cancel the test.
								Program.m_bCancelTest = true;
							}else if(Program.s_clsIO.m_b250HaveRemote)
							{
								//Flash remote test lamp
								Program.clsRW.iSchedule_remote_test_lamp(5, 0, 0, 0);
							}
						}

						if(!Program.m_bCancelTest)
						{
							// A PC press leaves the loop without marking a remote press. A remote
							// lamp press sets bRemLampPressed, which later turns the test lamp on
							// and waits for the switch to be released. With no press, the loop
							// sleeps 20 ms and goes on to the break-before-make check.
							if(bIs_remote_lamp_pressed() || m_bTestButtonPressed)
							{
								if(m_bTestButtonPressed)
								{
									break;
								}

								bRemLampPressed = true;
								break;
							}
							else
							{
								Thread.Sleep(20);
								System.Windows.Forms.Application.DoEvents();

							}
						}
						
						// The soft flag is read first, without reset. A non-zero value disables
						// Test, Continue and Repeat and sets Err to ERR_HW_I_BRK_B4_MAKE. The do
						// loop then reads the hard flag every 10 ms; it continues only while Err
						// is ERR_NONE and a soft event was seen, stops after about 200 ms, and
						// stops at the first hard event.
						if(!Program.m_bCancelTest && !m_bDisableBB4M)
						{
							uint uiElapsedTime, uiMaxTime;

							uiElapsedTime = 0;

							// Tells the host that an abort inside this section could affect other
							// tasks in the application domain.
							Thread.BeginCriticalRegion();
							if(!Program.m_bCancelTest && m_bMonitor)
							{
								//The 10 msec delay to allow registers to settle
								//was already built into iGet_break_before_make() - hard bb4m.
								Err = Program.s_clsIO.iGet_break_before_make(false, false, out uValue);
								if(Err == eError.ERR_NONE)
								{
									clsLog.vLog("Monitor: Checking for soft BB4M: Response:");
									clsLog.vLog((Program.s_clsIO.Response));

									if(uValue != 0)
									{
                                        SetProp(false, 0, eControlProp.FP_ENABLE, this.btnTest);
										SetProp(false, 0, eControlProp.FP_ENABLE, this.btnContinue);
										SetProp(false, 0, eControlProp.FP_ENABLE, this.btnRepeat);
										bSoftBB4M = true;
										clsLog.vLog("Got soft break before make: " + uValue.ToString());
										Err = eError.ERR_HW_I_BRK_B4_MAKE;
									}
								}
							}
							Thread.Sleep(c_TimerInterval);
							uiMaxTime = 200;
							DateTime StartDateTime = System.DateTime.Now;

							do
							{
								System.Threading.Thread.Sleep(10);

								//break out of the loop if the form is closing.
								if(Program.m_bCancelTest || !m_bMonitor)
								{
									break;
								}

								RetErr = Program.s_clsIO.iGet_break_before_make(true, false, out uValue);

								clsLog.vLog("Monitor: Checking for hard BB4M: Response:");
								clsLog.vLog((Program.s_clsIO.Response));

								// A hard event is also recognised from the return code alone. It
								// is shown at once and its hardware flag is reset.
								if(uValue != 0 || RetErr == eError.ERR_HW_I_BRK_B4_MAKE)
								{
									clsLog.vLog("Got Hard break before make: " + uValue.ToString());

									bHardBB4M = true;
									Err = eError.ERR_HW_I_BRK_B4_MAKE;
									m_bMonitorHardBB4M = true;
									vShow_bb4m_err(eBB4M_Type.HARD);
									Program.s_clsIO.iGet_break_before_make(true, true, out uValue);

									break;
								}
								else if(Err != eError.ERR_NONE || !bSoftBB4M)
								{
									break;
								}

								// Ticks count 100 ns units, so dividing by 10000 gives
								// milliseconds; 2,000,000 ticks give 200, the last value the loop
								// still accepts.
								uiElapsedTime = (uint)((DateTime.Now.Ticks - StartDateTime.Ticks) / 10000);
							}while(uiElapsedTime <= uiMaxTime);

							Thread.EndCriticalRegion();

							clsLog.vLog("Elapsed time to check for hard bb4m: " + uiElapsedTime.ToString());

							// A soft event without a hard one gives the buttons back, and the soft
							// flag is reset while no cancel is pending.
							if(bSoftBB4M && !bHardBB4M)
							{
								clsLog.vLog("Monitor thread: enabling Test button.");
								SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
								//Set keyboard focus on the button
								SetProp(true, 0, eControlProp.FP_FOCUS, btnTest);

								SetProp(true, 0, eControlProp.FP_ENABLE, btnContinue);
								SetProp(true, 0, eControlProp.FP_ENABLE, btnRepeat);
							}

							if(bSoftBB4M && !Program.m_bCancelTest)
							{
								//Reset flags.
								Program.s_clsIO.iGet_break_before_make(false, true, out uValue);
							}

						}
	
						// Current is read and shown only when Err is neither a break-before-make
						// nor an ESD error and monitoring is still active; a failed read leaves
						// the display as it was.
						switch(Err)
						{
							case eError.ERR_HW_I_BRK_B4_MAKE: 
								//This error is handled below
								break;
						
							case eError.ERR_HW_RCVD_ABORT_ESD:
								break;

							default:
								if(!Program.m_bCancelTest && m_bMonitor)
								{
									if(!Program.m_bCancelTest && m_bMonitor)
									{
										clsLog.vLog("MonitorThreadProc: read current");
										if((RetErr = Program.clsRW.iRead_current(out dI))
											== eError.ERR_NONE)
										{
											IMeas.dRunningAvg(dI);
											dI = clsMMath.dScale_mAmp_to_Amp(Program.s_clsIO.m_uIControl, IMeas.dAvg);
											eMU = clsMMath.eGet_I_units(Program.s_clsIO.m_uIControl);
											vDisplay_form_data(clsMMath.strFmt_value(dI , eMU),
												eMTODataType.MRD_I);
										}
									}
								}
								break;
						}//end switch Err

						//250's remote test switch.
						if(!Program.m_bCancelTest)
						{
							// Break-before-make handling: the lamps are set by model, and the
							// short or long event for the tap side is displayed and recorded. Both
							// flags are cleared in memory and in hardware at the end, so the next
							// pass starts clean.
							if(Err == eError.ERR_HW_I_BRK_B4_MAKE && !m_bDisableBB4M)
							{
								if(Program.s_eMTOModel != eMTOModel.MODEL_MTO_250)
								{
									Program.clsRW.iSchedule_remote_test_lamp(2, 0, 0, 0);
								}
								else
								{
									//lamps were off
									Program.clsRW.iSchedule_remote_test_lamp(5, 0, 0, 0);
									Program.clsRW.iTurn_on_test_lamp(false);
									if(bSoftBB4M)
									{
										Program.clsRW.eSet_LTC_lamp
											(clsHWIO.eRemoteLampStates.ERROR_FLASH);
									}
								}

								if(m_clsCF.m_bTapSideH)
								{
									if(bHardBB4M)
									{	
										// On the H side the long message is displayed on every
										// event; only the X side uses bLongBB4M to show it once.
										bLongBB4M = true;
										vDisplay_break_before_make(eMTODataType.MRD_BB4M_LONG_H);
										vRecord_break_before_make(eMTODataType.MRD_BB4M_LONG_H);
									}
									else
									{
										if(bShowBB4M_Msg == false)
										{
											bShowBB4M_Msg = true;
											vDisplay_break_before_make(eMTODataType.MRD_BB4M_SHORT_H);
										}
										vRecord_break_before_make(eMTODataType.MRD_BB4M_SHORT_H);
									}
								}
								else
								{
									if(bHardBB4M)
									{	
										if(!bLongBB4M)
										{
											bLongBB4M = true;
											vDisplay_break_before_make(eMTODataType.MRD_BB4M_LONG_X);
										}
										vRecord_break_before_make(eMTODataType.MRD_BB4M_LONG_X);
									}
									else
									{
										if(bShowBB4M_Msg == false)
										{
											bShowBB4M_Msg = true;
											vDisplay_break_before_make(eMTODataType.MRD_BB4M_SHORT_X);
										}
										vRecord_break_before_make(eMTODataType.MRD_BB4M_SHORT_X);
									}
								}

								// A hard event is recorded. With a charged transformer, buttons
								// are disabled, the transformer is discharged, lamps are switched
								// off and registers reset, and the break leaves the loop without
								// the clearing below. bHardBB4M therefore stays true and the exit
								// path takes the hard branch.
								if(bHardBB4M)
								{
									vRecord_error(eError.ERR_HW_I_BRK_B4_MAKE);

									//only process hard BB4M if the transformer is charged.
									if(Program.m_bXfrmrCharged)
									{
										clsLog.vLog("Hard BB4M: disable test button.");
										vEnable_buttons(false, null);
										Application.DoEvents();
									
										Program.clsFnc.iDischarge();
										//show the long break before make msg here.
										vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.DETECT_LONG_BREAK),
											eMTODataType.MRD_ERROR);
								
										if(m_etsTestState == eTestState.TS_NEXT_TAP_TEST)
										{
											vSet_test_button(m_etsTestState);
										}

										if(!Program.m_bCancelTest)
										{
											if(Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
											{
												Program.s_clsIO.eSend_250_all_lamps(false);
											}
											else
											{
												Program.clsRW.iTurn_on_remote_lamp(false);
											}

											clsLog.vLog("Reset registers.");
											Program.clsFnc.iReset_registers();
											Program.clsRW.eSet_LTC_lamp(clsHWIO.eRemoteLampStates.ON_STEADY);
										
											//take care of the test lamp problem after a BB4M error.
											Program.clsRW.iSchedule_remote_test_lamp(5, 0, 0, 0);
											break;
										}
									}

									if(Program.s_eMTOModel != eMTOModel.MODEL_MTO_250)
									{
										Program.s_clsIO.iCheck_break_b4_make(false);
									}
								}
								else
								{
									vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.DETECT_SHORT_BREAK),
										eMTODataType.MRD_ERROR);
								}

								//clear bb4m flag and stop monitoring
								if(bHardBB4M || bSoftBB4M)
								{
									bHardBB4M = false;
									bSoftBB4M = false;

									Program.s_clsIO.iGet_break_before_make(false, true, out uValue);
									Program.s_clsIO.iGet_break_before_make(true, true, out uValue);
								}
							}
							else
							{
								// Any other error ends monitoring. ESD, from the flag or the code,
								// also switches to save mode, relabels Cancel as Exit, disables
								// Continue and Repeat, and discharges a charged transformer and
								// sets the voltage relay to 0. On MWA the interlock status
								// replaces the ESD error.
								switch(Err)
								{
									case eError.ERR_NONE:
										break;

									default:
										if(Err == eError.ERR_HW_RCVD_ABORT_ESD || Err == eError.ERR_HW_RCVD_ABORT_ESD ||
											Program.m_bESD)
										{
											if(Program.m_bESD)
											{
												Err = eError.ERR_HW_RCVD_ABORT_ESD;
												if(Program.s_eMTOModel == eMTOModel.MODEL_MWA)
												{
													Err = Program.clsRW.eGet_MWA_Interlock_status();
												}
											}

											vRecord_error(Err);
											m_bSaveResults = true;
											if(!Program.s_bUseStop)
											{
												FieldToUpdate fldToU = new FieldToUpdate();
												fldToU.btn = btnTest;
												SetText(Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS),
													eMTODataType.MRD_TEST_BUTTON, fldToU);
											}

											SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);
											SetProp(false, 0, eControlProp.FP_ENABLE, btnContinue);
											SetProp(false, 0, eControlProp.FP_ENABLE, btnRepeat);
											if(Program.m_bXfrmrCharged)
											{
												Program.clsFnc.iDischarge();
												clsLog.vLog("Turn off test lamp");
												Program.clsRW.iTurn_on_test_lamp(false);
											
												Program.clsRW.iSet_VRly(0);
											}

											//clear the current meter
											vDisplay_form_data("0.0", eMTODataType.MRD_I);
											//Display the ESD error
											vDisplay_error(Err, false);
											vRecord_error(Err);
										}

										vDisplay_error(Err, true);
										m_bMonitor = false;
										break;
								}
							}

							//Run the auto tap change thread only if transformer is charged.
							//Vect not taken until after discharge.  Allow the test to be canceled.
							if(m_bAutoTapChangeSim && Program.m_bXfrmrCharged)
							{
								// Makes the exit path start the next test as if the button had
								// been pressed.
								bAutoTapChangeVoltageDetected = true;
								break;
							}
								
							// An MTO250 with a remote adds the configured switch loop delay to the
							// usual interval.
							if(Program.s_eMTOModel == eMTOModel.MODEL_MTO_250 && Program.s_clsIO.m_b250HaveRemote)
							{

								System.Threading.Thread.Sleep(Program.s_clsCfg.m_iRemoteSwitchLoopDelay);
							}

							System.Threading.Thread.Sleep(c_TimerInterval);
	
							System.Windows.Forms.Application.DoEvents();
						}
					}//end while

				}//end if iSet_channel
			}//end if m_bConnected

			// After a cancel in firmware mode, Opcode 0 is sent and responses are polled until the
			// transformer reports uncharged, a poll fails or a new cancel arrives. The cancel flag
			// is cleared so the loop can run and is restored afterwards.
			if(Program.m_bCancelTest && Program.s_bUseFW)
			{
				bool bCancel;

				bCancel = Program.m_bCancelTest;
				RetErr = eError.ERR_NONE;

				clsLog.vLog("MonitorThreadProc: send opcode 0");
				vDisplay_status(eStatusMsgs.SM_DISCHARGE);
				Program.m_bCancelTest = false;
				RetErr = Program.s_clsIO.iSend_cmd("Opcode", 0);

				while(!Program.m_bCancelTest && RetErr == eError.ERR_NONE)
				{
					if((RetErr = m_clsMeasRes.iPoll_for_responses(c_TimerInterval, true)) == eError.ERR_NONE)
					{
						if(!Program.m_bXfrmrCharged)
						{
							break;
						}
					}
					System.Windows.Forms.Application.DoEvents();
				}

				Program.m_bCancelTest = bCancel;
			}

			clsLog.vLog("End of monitor thread loop.");

			vSave_bbrm_instances();

			// On an MTO250 the lamp is rescheduled only when there is no measurement error; other
			// models always get the break-before-make lamps.
			if(Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
			{
				if(m_eMeasErr == eError.ERR_NONE)
				{
					Program.clsRW.iSchedule_remote_test_lamp(1, 0, 0, 0);
				}
			}
			else
			{
				//Show BB4M lamps
				Program.clsRW.iSchedule_remote_test_lamp(2, 700, 0, 0);
			}

			// Without a hard event, a PC press, a remote press or an auto tap change starts the
			// next test. A remote press turns the test lamp on and polls every 50 ms until the
			// switch is released, then clears lamps and flags. BeginInvoke queues InvokeTest to
			// run on the UI thread.
			if(!bHardBB4M)
			{
				//Only if no long break before make error
				if(bRemLampPressed || m_bTestButtonPressed || bAutoTapChangeVoltageDetected)
				{
					if(bRemLampPressed)
					{
						//start test - turn on lamp
						Program.clsRW.iTurn_on_test_lamp(true);

						do
						{
							//wait for remote lamp to reset.
							System.Threading.Thread.Sleep(50);
							Program.s_clsIO.uiGet_status(clsHWIO.StatusValue.SV_INP);
						}while(Program.s_clsIO.RemoteSwitchPressed);

						Program.clsRW.iSchedule_remote_test_lamp(0, 0, 0, 0);
						Program.clsRW.eSet_LTC_lamp(clsHWIO.eRemoteLampStates.OFF);

						m_bRemTestLampPressed = false;
						m_bGotRemTestLampPress = false;

						//prevent pressing the test button before test starts.
						m_bTestStarted = true;
					}

					m_bAutoDataRecord = Program.s_clsCfg.m_bAutoDataRec;
					m_bFirstTapOfPhase = false;
					m_strAutoDataRecordDisabled = "";

					clsLog.vLog("Testing tap: " + m_iTapIndex.ToString());
					this.BeginInvoke(new InvokeDelegate(InvokeTest));
				}
			}//end if(!bHardBB4M)
			else
			{
				//disable test button.
				clsLog.vLog("Hard BB4M: disable test button.");
                // Hard break-before-make exit: Test is disabled, the status timer is asked to
                // stop, both flags are reset and the lead connection form is skipped. An MTO250
                // goes to the idle thread; other models close the connection, wait 1 s and
                // reconnect through InitializeThreadProc.
                SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);

                //Remove keyboard focus from the test button
                SetProp(false, 0, eControlProp.FP_FOCUS, btnTest);

				m_bStopTimer = true;

				//so test thread can detect it.
				Program.s_clsIO.iCheck_break_b4_make(false);

				RetErr = Program.s_clsIO.iSend_IAM(true, out uValue);

				clsLog.vLog("Reset the Soft break before make flag.");
				Program.s_clsIO.iGet_break_before_make(false, true, out uValue);

				clsLog.vLog("Reset the Hard break before make flag.");
				Program.s_clsIO.iGet_break_before_make(true, true, out uValue);

				//do not show connection form.
				m_bSkipLeadConnectionForm = true;

				SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);
				if(Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
				{
					clsLog.vLog("MonitorThreadProc: Run idle thread.");
					vRun_idle_thread();
				}
				else
				{
					Program.s_clsIO.iCheck_break_b4_make(false);
					m_bReConnect = true;

					//will connect in test thread if not m_bXfrmrCharged.
					Program.s_clsIO.iReset_IAM();
					Program.s_clsIO.vClose_connection();
					Thread.Sleep(1000);//need to wait for all IAMs to expire
					vHighlight_test_column();
					m_InitializeThread = new System.Threading.Thread(new ThreadStart(InitializeThreadProc));
					m_InitializeThread.Start(); //re-connect.
				}
			}
			// Cleared last; m_bMonitorThreadDone true releases code that waits for this thread,
			// such as FormClosing. An open interlock then runs cancel processing.
			m_bTestButtonPressed = false;
			m_bMonitor = false;
			m_bMonitorThreadDone = true;
			if(Program.s_clsIO.m_b250InterLock == false)
			{
				vProcess_cancel_click();
			}
		}

		/// <summary>
		/// Waits for the resistance thread, disables the test buttons and connects with iConnect.
		/// On success it applies command file settings and enables buttons according to model,
		/// setting changes and errors. It ends by running the idle thread and setting
		/// m_bInitializeThreadDone, which vProcess_test_click requires before it handles a press.
		/// </summary>
		private void InitializeThreadProc()
		{
			while(m_bResistanceThreadDone == false)
			{
				Thread.Sleep(c_TimerInterval);
				Application.DoEvents();
			}
			// Uses m_InitializeThread, so the caller must store the thread there before starting
			// it, as the monitor exit path does.
			m_InitializeThread.Name = "Initialize Thread";
			m_bInitializeThreadDone = false;
			Thread.Sleep(c_TimerInterval);
			Application.DoEvents();

			SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
			SetProp(false, 0, eControlProp.FP_ENABLE, btnContinue);
			SetProp(false, 0, eControlProp.FP_ENABLE, btnRepeat);
			
			// On a reconnect after a hard break-before-make, the checking-connection text is not
			// shown.
			if(m_bReConnect == false)
			{
				vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.CHECKING_CONNECTION),
					eMTODataType.MRD_STATUS);
			}
		
			Application.DoEvents();
			Thread.Sleep(500);

			eError Err;

			if((Err = iConnect()) == eError.ERR_NONE)
			{
				Thread.Sleep(500);
				vProcess_cmd_settings(m_bCmdFileSettingsErr);
				if(Program.s_eMTOType == eMTOType.MTO_250)
				{
					Program.clsRW.iSchedule_remote_test_lamp(0, 0, 0, 0);
				}
			}
			else
			{
				vDisplay_error(Err, false);
			}
			
			if(Err == eError.ERR_NONE)
			{
				vDisplay_status(eStatusMsgs.SM_CLEAR);

				// A non-empty recommended-current warning is shown and the current selection is
				// opened.
				if(m_strRecommendedCurrentError != "")
				{
					Program.eShowMsgBox(m_strRecommendedCurrentError,
						MMessageBox.eMBMsgType.WARNING, MMessageBox.eMBButtons.OK);

					vSelect_current();
				}

				// On an MTO250 the test button is not enabled here.
				if(Program.bIs_MTO250() == false &&
					m_eSettingChg == eSettingChange.None)
				{
					vEnable_buttons(true, btnTest);
				}

				//Enable continue and Repeat buttons
				if(m_eSettingChg == eSettingChange.None && 
					m_eMeasErr == eError.ERR_NONE &&
					btnContinue.Visible)
				{
					SetProp(true, 0, eControlProp.FP_ENABLE, btnContinue);
				}

				// Repeat is only enabled for three-phase tests with taps.
				if(btnRepeat.Visible)
				{
					if(bIs_three_phase_with_taps())
					{
						SetProp(true, 0, eControlProp.FP_ENABLE, btnRepeat);
					}
					else
					{
						SetProp(false, 0, eControlProp.FP_ENABLE, btnRepeat);
					}
				}

				Thread.Sleep(50);
				Application.DoEvents();
			}

			clsLog.vLog("InitializeThreadProc: Run idle thread.");
			vRun_idle_thread();

			m_bInitializeThreadDone = true;
		}

		/// <summary>
		/// Runs one measurement pass. It clears its done flags, starts or restarts the status
		/// timer, connects if needed, runs vTest for TS_START and then vMeasure unless canceled.
		/// m_bAllowedToClose is false during the pass, so FormClosing refuses to close. With auto
		/// data record and settled resistances, the next step is triggered through
		/// vProcess_test_click.
		/// </summary>
		private void ResistanceThreadProc()
		{
			m_bAllResistanceProcessingDone = false;
			m_bResistanceThreadDone = false;
		
			if(m_bFormClosing == false || Program.m_bCancelTest == false)
			{
				if(Program.m_bXfrmrCharged == false)
				{
					//wait until highlit button
					Thread.Sleep(1000);

					//kludge - allow user to cancel test
					SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
				}
			}
			
			// The timer is created only once; a stopped timer has both stop flags cleared and is
			// restarted with the same period.
			if(m_tmrStatus == null)
			{
				m_tmrStatus = new System.Threading.Timer(timerDelegate, this, c_TimerInterval, c_TimerInterval);
			}else if(m_bTimerStopped == true)
			{
				m_bTimerStopped = false;
				m_bStopTimer = false;
				//restart the timer;
				m_tmrStatus.Change(c_TimerInterval, c_TimerInterval);
			}

			m_bAllowedToClose = false;

			if(m_bConnected == false)
			{
				// A failed connection only changes the caption; the measurement below runs only
				// when m_bConnected is true.
				if(iConnect() != eError.ERR_NONE)
				{
					vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.FINISH),
					eMTODataType.MRD_TEST_BUTTON);
				}
			}

			if(m_bConnected)
			{
				m_eMeasErr = eError.ERR_NONE;

				if(m_etsTestState == eTestState.TS_START)
				{
					//we need the thread to be false so that vWait_for_idle_thread() 
					//will wait until the thread is done.
					m_bResistanceThreadDone = true;
					vTest();
				}
				
				if(!Program.m_bCancelTest)
				{
					// Set back to false so waiting code sees the measurement as running during
					// vMeasure.
					m_bResistanceThreadDone = false;
					vMeasure();
				}
			}

			if(Program.m_bXfrmrCharged == false)
			{
				SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);
			}
	
			m_bAllowedToClose = true;

			m_bResistanceThreadDone = true;
			
			// Auto data record: settled resistances start the next step without a press, and after
			// the last measurement auto record is turned off so the chain stops.
			if(m_bAutoDataRecord && m_bMeasResistancesSettled)
			{
                m_bMeasResistancesSettled = false;
                if (m_bLastMeasurementComplete) 
                {
                    m_bAutoDataRecord = false;
                }

				clsLog.vLog("ResistanceThreadProc: call vProcess_test_click()");
				vProcess_test_click();
			}

			m_bAllResistanceProcessingDone = true;
		}
		#endregion


		#region event handlers
		/// <summary>
		/// Closing is allowed only when m_bAllowedToClose is set and the transformer is uncharged;
		/// otherwise the close is canceled and m_bFormClosing cleared. When allowed, it stops the
		/// monitor and idle loops, waits for all four done flags, cleans up a connected controlling
		/// instrument, closes the connection, disposes the timer, handles results unless the state
		/// is TS_CLOSE, and dumps the log.
		/// </summary>
		private void frmExtTest_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if(m_bAllowedToClose && !Program.m_bXfrmrCharged)
			{
				tmrRemLampErr.Enabled = false;

				if(!m_bFormClosing)
				{
					m_bFormClosing = true;
					Thread.Sleep(200);
					Application.DoEvents();
				}

				bool bSaveResults = bCheck_to_save_results();

				m_bMonitor = false;
				m_bIdle = false;

				//wait for all threads to finish
				while(!m_bMonitorThreadDone || !m_bIdleThreadDone ||
					!m_bInitializeThreadDone || !m_bResistanceThreadDone)
				{
					Thread.Sleep(c_TimerInterval);
					Application.DoEvents();
				}

				if(Program.s_clsIO.bConnected() && Program.s_clsIO.ControllingMTO)
				{
					Program.clsRW.vDisable_BB4M(false);

					if(Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
					{
						Program.s_clsIO.eSend_250_all_lamps(false);
					}
					else
					{
						Program.clsRW.iTurn_on_remote_lamp(false);
					}

					if(Program.s_bUseFW)
					{
						Program.s_clsIO.iSend_cmd("Cleanup", 0);
					}
					else
					{
						Program.s_clsIO.iStart_stop_test(false);
						Program.clsFnc.iReset_registers();
						Program.s_clsIO.iReset_IAM();
					}
				}

				Program.s_clsIO.vClose_connection();

				if(m_tmrStatus != null)
				{
					m_tmrStatus.Dispose();
				}

				// Final results are written when requested. A successful write, or a true
				// bCheck_to_save_results, sets up the data files; otherwise bDeleteDataReady is
				// called.
				if(m_etsTestState != eTestState.TS_CLOSE)
				{
					if(m_bSaveFinalResults)
					{
						if(!m_clsDF.bWrite())
						{
							Program.eShowMsgBox(m_clsDF.m_strErr,
								MMessageBox.eMBMsgType.WARNING, MMessageBox.eMBButtons.OK);
						}
						else
						{
							bSaveResults = true;
						}
					}

					if(bSaveResults)
					{
						if(!m_clsDF.bSetup_data_files())
						{
							Program.eShowMsgBox(m_clsDF.m_strErr,
								MMessageBox.eMBMsgType.WARNING, MMessageBox.eMBButtons.OK);
						}
					}
					else
					{
						m_clsDF.bDeleteDataReady();
					}
				}

				Program.s_clsLog.m_eErr = m_eMeasErr;
				Program.s_clsLog.bDump_log_file(m_clsCF, m_clsDF, true);
				return;
			}

			m_bFormClosing = false;
			e.Cancel = true;
		}

		/// <summary>
		/// Stores the current bounds for the size handler.
		/// </summary>
		private void frmExtTest_Move(object sender, System.EventArgs e)
		{
			Program.s_rectScreenBounds = this.Bounds;
		}

		/// <summary>
		/// Keeps the graph width in step with the form's right edge; if the right edge moves from
		/// 800 to 900, the graph grows by 100. A stored right edge of 0 or less skips the
		/// adjustment.
		/// </summary>
		private void frmExtTest_SizeChanged(object sender, System.EventArgs e)
		{
			if(Program.s_rectScreenBounds.Right > 0)
			{
				Rectangle rectBounds = this.Bounds;

				if(rectBounds.Right > Program.s_rectScreenBounds.Right)
				{
					((System.Windows.Forms.Control)graphCtrl1).Width += this.Bounds.Right - Program.s_rectScreenBounds.Right;
				}
				else
				{
					((System.Windows.Forms.Control)graphCtrl1).Width -= Program.s_rectScreenBounds.Right - this.Bounds.Right;
				}

				Program.s_rectScreenBounds = this.Bounds;
			}
		}

		/// <summary>
		/// Ignored during a setting change, and while a charged transformer is under remote
		/// control. m_bBtnPressInProgress blocks re-entry, since DoEvents in called code can
		/// deliver a second click. While monitoring, or idle in TS_NEXT_TAP_TEST, the press only
		/// sets m_bTestButtonPressed for the running thread.
		/// </summary>
		private void btnTest_Click(object sender, System.EventArgs e)
		{
			//Prevent a second click performed before BeginInvoke gets executed.
			//But OK if the test is canceled.

			if(m_eSettingChg == eSettingChange.None)
			{
				if(Program.m_bXfrmrCharged && Program.s_clsIO.m_b250HaveRemote)
				{
					clsLog.vLog("Mouse click while transformer is charge and the remote is active.");
					return;
				}

				if(!m_bBtnPressInProgress)
				{
					
					m_bBtnPressInProgress = true;
					clsLog.vLog("Test button pressed.");
					m_btnActiveButton = null;

					if(m_bMonitor || (m_bIdle && m_etsTestState == eTestState.TS_NEXT_TAP_TEST))
					{
						//avoid having both monitor and test action's messages at the 
						//same time.
						vEnable_buttons(false, null);
						m_bTestButtonPressed = true;
					}
					else
					{
						// Marks a local start with an uncharged transformer.
						if(!Program.m_bXfrmrCharged && !Program.s_clsIO.m_b250HaveRemote &&
							m_etsTestState != eTestState.TS_FINISH)
						{
							m_bTestStarted = true;
						}

						vEnable_buttons(false, null);
						if(Program.s_bUseStop && Program.m_bCancelTest)
						{
							Program.m_bCancelTest = false;
						}
					
						//term state? 
						if(m_etsTestState == eTestState.TS_LAST)
						{
							// Leaving TS_LAST marks the data file action incomplete; TS_LAST,
							// TS_START and TS_NEXT_TEST all disable remote starts.
							m_clsDF.m_easStatus = clsDataFile.eActionStatus.INCOMPLETE;
							m_clsDF.m_strActionStatus = Program.s_clsLang.strGet_text(eLanguageID.RES_MEAS_INCOMPLETE);
							Program.s_clsIO.AllowRemote = false;
						}else if(m_etsTestState == eTestState.TS_START || m_etsTestState == eTestState.TS_NEXT_TEST)
						{
							Program.s_clsIO.AllowRemote = false;
						}

						//OK to do this here because close up connection has been performed.
						if(m_eMeasErr == (eError)468)
						{
							Program.s_clsIO.iReset_IAM();
						}

						//steps to do before starting the test with 250 step test.


						if(Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
						{
							// On an MTO250 in these states, a remote keeps the buttons disabled
							// and the start waits for the remote. Without one, once the resistance
							// thread is done, the LTC lamp goes off and a charged transformer gets
							// the test lamp.
							if(m_etsTestState == eTestState.TS_LAST || m_etsTestState == eTestState.TS_NEXT_TEST ||
								m_etsTestState == eTestState.TS_NEXT_TAP_TEST)
							{
								if(Program.s_clsIO.m_b250HaveRemote)
								{
									vEnable_buttons(false, null);
									m_bStartTestWithRemote = true;
								}
								else if(m_bResistanceThreadDone)
								{
									//clean up respoinses to test program.
									clsLog.vLog("btnTest_Click: turn off 250 lamps");
									Program.clsRW.eSet_LTC_lamp(clsHWIO.eRemoteLampStates.OFF);
                                    if(Program.m_bXfrmrCharged)
                                    {
                                        clsLog.vLog("btnTest_Click: turn on test lamp.");
                                        Program.clsRW.iTurn_on_test_lamp(true);
                                    }
								}
							}
						}

						m_clsMeasRes.m_bDischargeOnly = false;

						// The press is processed directly unless it waits for the remote, and
						// TS_FINISH is always processed. With the remote on an MTO250, only a
						// charged next test, a tap change or a charged next tap test is processed.
						if(!m_bStartTestWithRemote || m_etsTestState == eTestState.TS_FINISH)
						{
							clsLog.vLog("btnTest_Click: m_bStartTestWithRemote: " + m_bStartTestWithRemote.ToString() +
								", m_etsTestState: " + m_etsTestState.ToString());

							vProcess_test_click();
						}else if(Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
						{
							if((m_etsTestState == eTestState.TS_NEXT_TEST && Program.m_bXfrmrCharged) ||
								(m_etsTestState == eTestState.TS_CHANGE_TAP || 
								(m_etsTestState == eTestState.TS_NEXT_TAP_TEST && Program.m_bXfrmrCharged)))
							{
								clsLog.vLog("btnTest_Click: MTO250: m_etsTestState: " + m_etsTestState.ToString() +
									", m_bXfrmrCharged: " + Program.m_bXfrmrCharged.ToString());

								vProcess_test_click();
							}
						}
						clsLog.vLog("Test button End of press event handler.");
					}

					// Cleared at the end so the next click is accepted.
					m_bBtnPressInProgress = false;
				}
				else
				{
					clsLog.vLog("Got a second click.");
				}
			}
		}

		#endregion

        #region helper functions
        /// <summary>
        /// Acts only after InitializeThreadProc has finished. TS_LAST restarts at TS_START on a new
        /// thread. Other states stop the monitor and idle threads and run vTest on the calling
        /// thread.
        /// </summary>
        private void vProcess_test_click()
		{
			//This prevents a second click event before the first events
			//were properly handled.  Prob. for connection errors.
			if(m_bInitializeThreadDone)
			{
				clsLog.vLog("vProcess_test_click: m_etsTestState: " + m_etsTestState.ToString());

                //look ahead in the state machine
                vCalc_test_part();

				// vCalc_test_part runs first, so this check sees the state after that look-ahead.
				if(m_etsTestState == eTestState.TS_LAST)
				{
					m_etsTestState = eTestState.TS_START;
					vRun_thread();
				}
				else
				{
					if(m_etsTestState != eTestState.TS_CHANGE_TAP)
					{
						vEnable_buttons(false, null);
					}

					if(m_bNextPrev)
					{
						m_bNextPrev = false;	
				
						// A discharge requested by next/previous navigation runs first as a
						// discharge-only pass, and the method polls until the resistance thread
						// reports done before continuing.
						if(m_bDischarge)
						{
							//do this now!
							m_bDischarge = false;

							vStop_monitor_thread();
							vWait_for_idle_thread();

							m_clsMeasRes.m_bDischargeOnly = true;
							vRun_thread();

							do
							{
								Thread.Sleep(c_TimerInterval);
								Application.DoEvents();
							}while(m_bResistanceThreadDone == false);

							m_clsMeasRes.m_bDischargeOnly = false;
							m_clsMeasRes.m_bSkipMeasSetup = false;

							//if this is the last tap in which case we 
							//should only do the discharge. reset before calling vCalc_next_tap
							if(m_iTapIndex < m_clsCF.m_iNumTaps - 1)
							{
								// After the discharge, termination is skipped only at the last tap
								// index, and this is set before vCalc_next_tap is called.
								m_clsMeasRes.m_bSkipMeasTerm = false;
							}
							else
							{
								m_clsMeasRes.m_bSkipMeasTerm = true;
							}

							vCalc_next_tap();
						}
					}

					vStop_monitor_thread();
					vWait_for_idle_thread();

					m_eStatusMsgState = eStatusMsgs.SM_CLEAR;
					vTest();
				}
			}
		}
		#endregion
	}
}
