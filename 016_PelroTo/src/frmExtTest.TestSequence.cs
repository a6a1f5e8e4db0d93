/*
 * Runs the form's test sequence as a state machine whose current step is kept in m_etsTestState.
 * vTest works in two modes. When m_bSaveResults is set, it waits for the worker threads and the
 * status timer to stop, saves results and calls vPrepare_for_next_test. Otherwise it carries out
 * the action for the current state and picks the state that follows. vPrepare_for_next_test
 * chooses what runs next, moves m_iTapIndex to m_iNextTapIndex when that index is in range, and
 * either prepares an idle thread or starts the monitor thread. vSet_test_button turns the state
 * into the test button caption, and the small helpers clear stability fields, build time-stamped
 * file names and log status text.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using DorroNix;

namespace PelroTo
{
	public partial class frmExtTest : System.Windows.Forms.Form
	{
		#region Methods
		#region Test state handling methods.

		/// <summary>
		/// Advances the state machine by one step. It first stops resistance measurement and
		/// blocks, pumping the message loop, until the resistance flag, the idle thread and the
		/// monitor thread are done, so no worker reaches the hardware while the state changes.
		/// ResistanceThreadProc sets m_bResistanceThreadDone to true before it calls this method,
		/// so the first wait ends at once.
		/// </summary>
		private void vTest()
		{
			// Stays ERR_NONE unless the register reset or the current setting fails in TS_START,
			// and the state is only advanced there while it is still ERR_NONE.
			eError			eErr = eError.ERR_NONE;

			// In save mode the test button is disabled before the waits below, so a press made
			// during them cannot start another step.
			if( m_bSaveResults)
			{
					SetProp( false, 0, eControlProp.FP_ENABLE, btnTest);
				m_stRepeatInfo.bRepeating = false;
			}

			vStop_resistance_measurement( true);
			
			// Sleep plus DoEvents keeps the UI responsive while polling; the resistance thread
			// sets this flag as its last step.
			while( !m_bResistanceThreadDone)
			{
				Thread.Sleep( c_TimerInterval);
				Application.DoEvents();
			}

			vWait_for_idle_thread();
			
			vStop_monitor_thread();

			// Wait until tmrBrkB4Mak has stopped.
			if( !m_bTimerStopped)
			{
				// The status timer is asked to stop only after the last measurement, a cancel or a
				// measurement error. The wait ends when the timer reports stopped or
				// s_bProcessingStatus falls to false.
				if( m_bLastMeasurementComplete || Program.m_bCancelTest || m_eMeasErr != eError.ERR_NONE)
				{
					m_bStopTimer = true;
					while( !m_bTimerStopped && s_bProcessingStatus)
					{
						Thread.Sleep( c_TimerInterval);
						Application.DoEvents();
					}

					Thread.Sleep( 125); // Wait for ongoing plots.
					Application.DoEvents();
				}
			}

            // Receives the break-before-make read values below; they are not inspected here.
            ushort				uErr;

            // Save branch: the results are written, an earlier abort is turned into an error, and
            // the form is prepared for the next test part or tap.
            if( m_bSaveResults)
			{
					SetProp( false, 0, eControlProp.FP_ENABLE, btnTest);
				m_dtAltMeasResisAutoDataRecord = DateTime.MinValue;
          
				// The remote lamp is scheduled only for a pending tap change on a model other than
				// MODEL_MTO_NONE.
				if( m_etsTestState == eTestState.TS_CHANGE_TAP && Program.s_eMTOModel != eMTOModel.MODEL_MTO_NONE)
				{
					Program.clsRW.iSchedule_remote_test_lamp( 3/*RLMP_MODE_BLINK_SLOW*/, 300/*in ms*/, 3/*STARTUP_BEHAVIOR_BLINK*/, 3/*STARTUP_BEHAVIOR_BLINK*/);
				}

					SetProp( false, 0, eControlProp.FP_ENABLE, btnCancelTest);
				System.Windows.Forms.Application.DoEvents();
	
				// Cleared before saving so that from here on vSet_test_button shows state captions
				// instead of the save prompt.
				m_bSaveResults = false;
				vSave_results();
				// Number of dots added to the saving text at 500 ms each; 4 gives about 2 s of
				// delay, 2 gives about 1 s.
				int	iLoopCt;
				if( m_clsCF.m_iSimulateMode == 0)
				    iLoopCt = 4;
				else
				    iLoopCt = 2;	// Lower for quicker simulated test execution.
				string		strStatus;
				// The assignments below without new show this is a struct; the status label is the
				// first target, and txtbx is reassigned later for each stability field.
				FieldToUpdate	fldToUpdate;
				fldToUpdate.lbl = lblStatus;
				fldToUpdate.btn = null;
				fldToUpdate.txtbx = null;
				fldToUpdate.txtbx1 = null;

				SetFont( fntCreate_status_font( c_fLargeFont), lblStatus);

				strStatus = Program.s_clsLang.strGet_text( eLanguageID.SAVING_RESULTS) + " ";
				SetText( strStatus, eMTODataType.MRD_STATUS, fldToUpdate);
				SetColorProp( m_OrgStatusBackColor, eControlProp.FP_BACKCOLOR, lblStatus);
				SetColorProp( System.Drawing.Color.Black, eControlProp.FP_FORECOLOR, lblStatus);

				Application.DoEvents();
	
				// An abort seen during the test becomes the measurement error. On an MTO250 with
				// an open interlock it is ERR_HW_ABORT_INTERLOCK, in every other case
				// ERR_HW_RCVD_ABORT. Outside stop mode the state jumps to TS_FINISH.
				if( m_bTestAborted)
				{
					if( Program.bIs_MTO250())
					{
						if( !Program.s_clsIO.m_b250InterLock)
							m_eMeasErr = eError.ERR_HW_ABORT_INTERLOCK;
						else
							m_eMeasErr = eError.ERR_HW_RCVD_ABORT;
					} 
					else
						m_eMeasErr = eError.ERR_HW_RCVD_ABORT;
					
					if( !Program.s_bUseStop)
					{
						m_etsTestState = eTestState.TS_FINISH;
						vSet_test_button( m_etsTestState);
					}
				}

				// Cleared so the same abort is not mapped again at the next save.
				m_bTestAborted = false;

				// Example: with iLoopCt 4 the status reads the saving text plus four dots after
				// about two seconds.
				for( int i=0; i<iLoopCt; ++i)
				{
					System.Threading.Thread.Sleep( 500);
					strStatus += ".";
					SetText( strStatus, eMTODataType.MRD_STATUS, fldToUpdate);
					Application.DoEvents();
				}

				// false means the tap direction is not forced to change; true lets a created idle
				// thread start.
				m_bGoingToNextTap = true;
				vPrepare_for_next_test( false, true);
	
				// With the transformer uncharged and phases still untested, the settle text boxes
				// are cleared, one Rh/Rx pair per tap column: m_iNumTaps 1 clears the first pair,
				// 2 the first two, and 3 or more all three. In stop mode this is skipped after a
				// cancel. Once all phases are tested, the stability box backgrounds are reset
				// instead.
				if( !Program.m_bXfrmrCharged)
				{
					if( !bAre_all_phases_tested())
					{
						if (!Program.s_bUseStop)
						{
							fldToUpdate.txtbx = txtRhStability; SetText("", eMTODataType.MRD_EXT_RH_SETTLE, fldToUpdate);
							fldToUpdate.txtbx = txtRxStability; SetText("", eMTODataType.MRD_EXT_RX_SETTLE, fldToUpdate);

							if (m_clsCF.m_iNumTaps > 1)
							{

								fldToUpdate.txtbx = txtRhStability_1; SetText("", eMTODataType.MRD_EXT_RH_SETTLE, fldToUpdate);
								fldToUpdate.txtbx = txtRxStability_1; SetText("", eMTODataType.MRD_EXT_RX_SETTLE, fldToUpdate);

								if (m_clsCF.m_iNumTaps > 2)
								{

									fldToUpdate.txtbx = txtRhStability_2; SetText("", eMTODataType.MRD_EXT_RH_SETTLE, fldToUpdate);
									fldToUpdate.txtbx = txtRxStability_2; SetText("", eMTODataType.MRD_EXT_RX_SETTLE, fldToUpdate);
								}
							}
						}
						else if( !Program.m_bCancelTest)
						{
							fldToUpdate.txtbx = txtRhStability; SetText(	"", eMTODataType.MRD_EXT_RH_SETTLE, fldToUpdate);
							fldToUpdate.txtbx = txtRxStability; SetText(	"", eMTODataType.MRD_EXT_RX_SETTLE, fldToUpdate);

							if( m_clsCF.m_iNumTaps > 1)
							{
								fldToUpdate.txtbx = txtRhStability_1; SetText("", eMTODataType.MRD_EXT_RH_SETTLE, fldToUpdate);
								fldToUpdate.txtbx = txtRxStability_1; SetText("", eMTODataType.MRD_EXT_RX_SETTLE, fldToUpdate);
								if( m_clsCF.m_iNumTaps > 2)
								{
									fldToUpdate.txtbx = txtRhStability_2; SetText("", eMTODataType.MRD_EXT_RH_SETTLE, fldToUpdate);
									fldToUpdate.txtbx = txtRxStability_2; SetText("", eMTODataType.MRD_EXT_RX_SETTLE, fldToUpdate);
								}
							}
						}
					}
					else
					{
					    SetProp( false, 0, eControlProp.FP_BACKCOLOR, m_txtRhStability);
					    SetProp( false, 0, eControlProp.FP_BACKCOLOR, m_txtRxStability);
					}
				}

				// The test button is re-enabled and focused only if there is no remote with a
				// charged transformer, no press is being handled, and the state is not
				// TS_NEXT_TEST with auto data record configured.
				if(	( !Program.s_clsIO.m_b250HaveRemote || !Program.m_bXfrmrCharged) &&
					!m_bBtnPressInProgress &&
					( m_etsTestState != eTestState.TS_NEXT_TEST || !m_clsCF.m_bAutoDataRec))
				{// PC test button pressed, noOpt
					SetProp(	true, 0, eControlProp.FP_ENABLE,	btnTest);
					SetProp(	true, 0, eControlProp.FP_FOCUS,		btnTest);
				}
			}
			else
			{
				// Normal branch: one action for the current state.
				switch( m_etsTestState)
				{
					// TS_START clears data flags and break-before-make state and reads the relays.
					// If the transformer is not yet charged, it resets the registers and sets the
					// current level, then chooses the next state.
					case eTestState.TS_START:
						vReset_data_flags();
						m_bHaveNextTestPart = false;
						vReset_bb4m();
						vGet_Relays();
						vReset_stability_fields();
						Program.m_bCancelTest = false;
						Program.clsRW.m_bCheckISense = false;

						if( !Program.m_bXfrmrCharged)
						{
							vAdd_test_status( "Reset registers");

							// This flag is held true only around the reset and current setup, and
							// it is cleared again after that whatever the result.
							Program.clsFnc.m_bDischargeSenseTimeOut = true;

							if( !Program.s_bUseFW)
							{
								// In firmware mode (s_bUseFW) no register reset is done here and
								// eErr is forced to ERR_NONE.
								if( ( eErr = Program.clsFnc.iReset_registers()) != eError.ERR_NONE)
								{
									vAdd_test_status( "Error resetting registers: " + eErr.ToString());
								}
							}
							else
							{
								eErr = eError.ERR_NONE;
							}

							if( eErr == eError.ERR_NONE)
							{
								if( !Program.s_bUseFW)
								{
									// A true second argument resets the latched flag; hard (true)
									// and soft (false) break-before-make are both cleared before
									// the test.
									Program.s_clsIO.iGet_break_before_make( true, true, out uErr);
									Program.s_clsIO.iGet_break_before_make( false, true, out uErr);
								}

								Program.clsRW.m_fVicor = Program.s_clsCfg.m_fVICORVolts;
								m_clsMeasRes.m_fStartVicor = Program.s_clsCfg.m_fVICORVolts;

								// The starting reference current is fixed at 2.5 and stored in
								// both places, so the driver and the result start out equal.
								Program.clsRW.m_fIRef = 2.5f;
								m_clsMeasRes.m_fStartIRef = 2.5f;

								m_clsMeasRes.m_uIControl = m_uIControl;
								if( !Program.s_bUseFW)
								{
									// On failure the error is recorded and shown, and eErr stays
									// set, so the block below is skipped and the state remains
									// TS_START.
									if( ( eErr = Program.clsRW.iSet_current_level(m_uIControl)) != eError.ERR_NONE)
									{
										vRecord_error( eErr);
										vDisplay_error( eErr, true);
									}
								}
								else
									Program.s_clsIO.m_uIControl = m_uIControl;

							}
						}

						Program.clsFnc.m_bDischargeSenseTimeOut = false;

						if( eErr == eError.ERR_NONE)
						{
							// Single tap: setup and termination both run, and the next state is
							// TS_FINISH for the last test part and TS_NEXT_TEST otherwise.
							if( m_clsDF.m_iNumTaps <= 1)
							{
								m_clsMeasRes.m_bSkipMeasSetup = false;
								m_clsMeasRes.m_bSkipMeasTerm = false;

								vSet_test_button( m_etsTestState);
								if( bIs_last_test_part())
									m_etsTestState = eTestState.TS_FINISH;
								else
									m_etsTestState = eTestState.TS_NEXT_TEST;
							}
							else
							{
								// Several taps: termination is skipped so the setup carries across
								// taps, and TS_CHANGE_TAP is chosen while another tap exists in
								// the current direction. Example: forward with 5 taps at index 2
								// gives TS_CHANGE_TAP; at index 4 it becomes TS_FINISH or
								// TS_NEXT_TEST, and in the TS_NEXT_TEST case termination is turned
								// back on.
								m_bFirstTapOfPhase = true;
								m_bAutoDataRecord = false;
								m_clsMeasRes.m_bSkipMeasSetup = false;
								m_clsMeasRes.m_bSkipMeasTerm = true;

								vSet_test_button( m_etsTestState);
								if( (	m_eTapTestDir == eTapTestDir.TTD_FORWARD && m_iTapIndex < m_clsCF.m_iNumTaps - 1) ||
									( m_eTapTestDir == eTapTestDir.TTD_REVERSE && m_iTapIndex > 0))
								{
									m_etsTestState = eTestState.TS_CHANGE_TAP;
								}
								else if( bIs_last_test_part())
								{
									m_etsTestState = eTestState.TS_FINISH;
								}
								else
								{
									m_etsTestState = eTestState.TS_NEXT_TEST;
									m_clsMeasRes.m_bSkipMeasTerm = false;
								}

								// When repeating, the tap number and description at the current
								// index are shown again before the repeat flag is cleared.
								if( m_stRepeatInfo.bRepeating)
								{
									vDisplay_form_data( m_clsDF.m_clsaTapData[m_iTapIndex].m_iTap.ToString(), eMTODataType.MRD_TAP_NUMBER);
									vDisplay_form_data( m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc, eMTODataType.MRD_TAP_DESCRIPTION);
									m_stRepeatInfo.bRepeating = false;
								}

								// If vCalc_next_tap leaves no further tap, termination runs after
								// this measurement.
								vCalc_next_tap();
								if( !bIs_another_tap())
								{
									m_clsMeasRes.m_bSkipMeasTerm = false;
								}
							}

							// A charged transformer skips measurement setup.
							if( Program.m_bXfrmrCharged)
								m_clsMeasRes.m_bSkipMeasSetup = true;
						}
						break;

					// TS_CHANGE_TAP stops the break-before-make timer. A repeat keeps this state
					// and only shows the monitoring message and button; otherwise the state moves
					// to TS_NEXT_TAP_TEST and the tap info is shown.
					case eTestState.TS_CHANGE_TAP:
						tmrBrkB4Mak.Enabled = false;
						if( m_stRepeatInfo.bRepeating)
						{
							vDisplay_status( eStatusMsgs.SM_MONITOR_TAP_TRANS);
							vSet_test_button( m_etsTestState);
							m_stRepeatInfo.bRepeating = false;
						}
						else
						{
							m_etsTestState = eTestState.TS_NEXT_TAP_TEST;
							vSet_test_button( m_etsTestState);
							vDisplay_tap_info();
						}
						break;

					// TS_NEXT_TAP_TEST stops monitoring. Unless this is a discharge-only pass, it
					// resets flags, sets the current level and works out the state that follows
					// this tap. vRun_thread is called in both cases.
					case eTestState.TS_NEXT_TAP_TEST:
						vAdd_test_status( "vTest: TS_NEXT_TAP_TEST: tap: " + m_iTapIndex.ToString());

						vStop_monitor_thread();
						if( !m_clsMeasRes.m_bDischargeOnly)
						{
							// The tap index is passed on to the library's simulator.
							DorroNix.clsLibMain.s_clsSim.m_iTapIndex = m_iTapIndex;

							vReset_data_flags();

							if( !Program.s_bUseFW)
							{
								if( ( eErr = Program.clsRW.iSet_current_level( m_uIControl)) != eError.ERR_NONE)
								{
									vRecord_error( eErr);
									vDisplay_error( eErr, true);
								}
							}
							else
								Program.s_clsIO.m_uIControl = m_uIControl;

							if( m_eTapTestDir == eTapTestDir.TTD_FORWARD)
							{
								m_stRepeatInfo.bChangeTapNum = true;

								vReset_bb4m();

								// Forward: the index m_iNumTaps - 1 ends the tap run and turns
								// termination on, going to TS_NEXT_TEST or TS_FINISH. Earlier
								// indices keep TS_CHANGE_TAP with termination skipped. Example:
								// with 3 taps, index 1 skips termination and index 2 runs it.
								if( m_iTapIndex < m_clsDF.m_iNumTaps)
								{
									m_etsTestState = eTestState.TS_CHANGE_TAP;
									m_clsMeasRes.m_bSkipMeasSetup = true;

									if( m_iTapIndex == m_clsDF.m_iNumTaps - 1)
									{
										m_clsMeasRes.m_bSkipMeasTerm = false;
										if( !bIs_last_test_part())
											m_etsTestState = eTestState.TS_NEXT_TEST;
										else
											m_etsTestState = eTestState.TS_FINISH;
									}
									else
										m_clsMeasRes.m_bSkipMeasTerm = true;
								}
							}
							// Reverse mirrors this, with index 0 as the end of the run; there it
							// goes to TS_NEXT_TEST without the last-test-part check.
							if( m_eTapTestDir == eTapTestDir.TTD_REVERSE)
							{
								m_stRepeatInfo.bChangeTapNum = true;

								vReset_bb4m();

								if( m_iTapIndex >= 0)
								{
									m_etsTestState = eTestState.TS_CHANGE_TAP;
									m_clsMeasRes.m_bSkipMeasSetup = true;

									if( m_iTapIndex == 0)
									{
										m_clsMeasRes.m_bSkipMeasTerm = false;
										m_etsTestState = eTestState.TS_NEXT_TEST;
									}
									else
										m_clsMeasRes.m_bSkipMeasTerm = true;
								}
							}

							// While the measurement runs, the button shows the TS_START caption,
							// not the caption of the state just chosen.
							vSet_test_button( eTestState.TS_START);
							vReset_stability_fields();

							// Setup stays skipped only while the transformer is charged.
							if( !Program.m_bXfrmrCharged)
								m_clsMeasRes.m_bSkipMeasSetup = false;
							if( m_clsMeasRes.m_bSkipMeasSetup && Program.s_eMTOModel == eMTOModel.MODEL_MTO_NONE)
							{
								Program.clsRW.iSchedule_remote_test_lamp( 3/*RLMP_MODE_BLINK_SLOW*/, 0/*in ms*/, 0/*Setup*/, 0/*Setup*/);
							}

							m_stRepeatInfo.bRepeating = false;
						}
						vRun_thread();
						break;

					// TS_NEXT_TEST moves to the next test part. With several taps and phases still
					// untested on the tap side, it returns to TS_CHANGE_TAP and reverses the tap
					// direction, unless the direction was already changed.
					case eTestState.TS_NEXT_TEST:
						vWait_for_idle_thread();

						m_clsMeasRes.m_bSkipMeasSetup = false;
						m_clsMeasRes.m_bSkipMeasTerm = false;

						vReset_bb4m();

						m_bHaveNextTestPart = false;

						vGet_Relays();

						if( m_clsCF.m_iNumTaps > 1)
						{
							m_bFirstTapOfPhase = true;
							m_bAutoDataRecord = false;
							if( ( m_clsCF.m_bTapSideH && !bAre_all_H_phases_tested()) || ( !m_clsCF.m_bTapSideH && !bAre_all_X_phases_tested()))
							{ 
							    m_etsTestState = eTestState.TS_CHANGE_TAP;

							    m_clsMeasRes.m_bSkipMeasTerm = true;

								if( !m_bTapDirAlreadyChanged)
								{
									vSet_tap_direction();
									vReset_tap_number();
								}
								else
								{
									m_bGoingToNextTap = true;
									// The assignment stores bIs_another_tap() in m_bSkipMeasTerm
									// and tests it. With another tap, termination is skipped and
									// TS_CHANGE_TAP is kept; with none, termination runs and the
									// state goes back to TS_NEXT_TEST.
									if( !( m_clsMeasRes.m_bSkipMeasTerm = bIs_another_tap()))
									{
										m_etsTestState = eTestState.TS_NEXT_TEST;
									}
								}
							}
						}

						// Cleared here so that the next TS_NEXT_TEST may change direction again.
						m_bTapDirAlreadyChanged = false;


                        // With m_uIPosRelay at zero, no measurement is started: the state becomes
                        // TS_FINISH and the test button is enabled.
                        if (Program.clsTD.m_uIPosRelay != 0)
                        {

                            vReset_data_flags();

						    Program.clsTD.m_iTestPart = m_iTestPart;
						    vSet_test_button( eTestState.TS_START);
						    vReset_stability_fields();

						    // A tap value of 0 is not displayed.
						    if( m_clsDF.m_clsaTapData[ m_iTapIndex].m_iTap != 0)
						    {
							    vDisplay_form_data( m_clsDF.m_clsaTapData[ m_iTapIndex].m_iTap.ToString(), eMTODataType.MRD_TAP_NUMBER);
							    vDisplay_form_data( m_clsDF.m_clsaTapData[ m_iTapIndex].m_strTapDesc, eMTODataType.MRD_TAP_DESCRIPTION);
						    }

						    // The last test part normally ends in TS_FINISH. With several taps, a
						    // next tap other than 0 and phases still untested on the tap side, it
						    // is turned back into TS_CHANGE_TAP.
						    if( bIs_last_test_part())
							    m_etsTestState = eTestState.TS_FINISH;

						    if( m_etsTestState == eTestState.TS_FINISH && m_clsDF.m_iNumTaps > 1 && m_iNextTap != 0)
						    {
							    if( ( m_clsCF.m_bTapSideH && !bAre_all_H_phases_tested())  || 
								    ( !m_clsCF.m_bTapSideH && !bAre_all_X_phases_tested()))
							    {
								    m_etsTestState = eTestState.TS_CHANGE_TAP;
							    }
						    }

						    // Clears latched hard and soft break-before-make flags before the run
						    // starts.
						    Program.s_clsIO.iGet_break_before_make( true, true, out uErr);
						    Program.s_clsIO.iGet_break_before_make( false, true, out uErr);
						    m_clsTestSetup.vAdd();

                            vRun_thread();
                        }
                        else
						{
							m_etsTestState = eTestState.TS_FINISH;
							SetProp(	true, 0, eControlProp.FP_ENABLE,	btnTest);
							vSet_test_button( m_etsTestState);
						}
						m_stRepeatInfo.bRepeating = false;
						break;

					// A charged transformer gets iMeasureTerm first unless the stored error is an
					// Ethernet error. Close then enters frmExtTest_FormClosing with m_bFormClosing
					// already set.
					case eTestState.TS_FINISH:
					case eTestState.TS_CLOSE:
						if( Program.m_bXfrmrCharged && !Program.s_clsErr.bEthernet_err( m_eMeasErr))
							m_clsMeasRes.iMeasureTerm();

						m_bFormClosing = true;
						System.Threading.Thread.Sleep( 125);	// Wait for ongoing plots.
						Application.DoEvents();
						Close();
						break;

					// These states need no action in vTest.
					case eTestState.TS_STOP:
						break;

					case eTestState.TS_NEXT_TAP:
						break;
					case eTestState.TS_STOP1:
						break;

					case eTestState.TS_STOP3:
						break;

				}
			}
		}

		/// <summary>
		/// Flips forward and reverse only when there are several taps, but marks the direction as
		/// changed in every case; TS_NEXT_TEST reads and clears that mark.
		/// </summary>
		private void vSet_tap_direction()
		{
			if( m_clsCF.m_iNumTaps > 1)
			{
				if( m_eTapTestDir == eTapTestDir.TTD_FORWARD)
					m_eTapTestDir = eTapTestDir.TTD_REVERSE;
				else
					m_eTapTestDir = eTapTestDir.TTD_FORWARD;
			}

			m_bTapDirAlreadyChanged = true;
		}

		/// <summary>
		/// Decides the next state and which thread follows a save. m_IdleThread is cleared first,
		/// and branches that want idle processing create a new one, which is started at the end
		/// only when bGoToIdleThread is true. A monitor thread, when chosen, is started at once.
		/// bForceTapDirChg reverses the tap direction even when the next index is in range.
		/// </summary>
		private void vPrepare_for_next_test( bool bForceTapDirChg, bool bGoToIdleThread)
		{

			
			m_IdleThread = null;
			

			// The button is enabled only for local manual use: no press being handled, no tap
			// change, no MTO250 remote and no auto data record.
			if( !m_bBtnPressInProgress && m_etsTestState != eTestState.TS_CHANGE_TAP && !Program.s_clsIO.m_b250HaveRemote && !m_clsCF.m_bAutoDataRec)
			{
				SetProp(	true, 0, eControlProp.FP_ENABLE,	btnTest);
				SetProp(	true, 0, eControlProp.FP_FOCUS,		btnTest);
			}

            if (m_clsCF.m_iNumTaps > 1)
			{
				// With phases still untested on the tap side, Repeat and Continue are offered for
				// local use and the next tap is computed. Running past either end reverses
				// direction and resets the tap number. Example: with 3 taps a next index of 3 or
				// -1 triggers the flip.
				if( ( m_clsCF.m_bTapSideH && !bAre_all_H_phases_tested()) || ( !m_clsCF.m_bTapSideH && !bAre_all_X_phases_tested()))
				{
					if(  m_etsTestState != eTestState.TS_CHANGE_TAP  && !Program.s_clsIO.m_b250HaveRemote && !m_clsCF.m_bAutoDataRec)
					{
						SetProp(	true, 0, eControlProp.FP_ENABLE,	btnRepeat);
						SetProp(	true, 0, eControlProp.FP_ENABLE,	btnContinue);
					}

					if( !Program.m_bCancelTest)
					{
						vCalc_next_tap();
						if( m_iNextTapIndex < 0 || m_iNextTapIndex > m_clsCF.m_iNumTaps - 1 || bForceTapDirChg)
						{
							vSet_tap_direction();
							vReset_tap_number();
						}
					}
				}
			}

			// In stop mode a finished state is reopened: TS_NEXT_TAP_TEST while tap-side phases
			// remain, otherwise TS_NEXT_TEST.
			if( Program.s_bUseStop && m_etsTestState == eTestState.TS_FINISH)
			{
				if( m_clsCF.m_iNumTaps > 1)
				{
					if( ( m_clsCF.m_bTapSideH && !bAre_all_H_phases_tested()) || ( !m_clsCF.m_bTapSideH && !bAre_all_X_phases_tested()))
					{
						m_etsTestState = eTestState.TS_NEXT_TAP_TEST;
					}
					else
					{
						m_etsTestState = eTestState.TS_NEXT_TEST;
					}
				}
				else
				{
					m_etsTestState = eTestState.TS_NEXT_TEST;
				}
			}

			vSet_test_button( m_etsTestState);
			
			if( m_etsTestState == eTestState.TS_FINISH)
			{
				m_bTestStarted = false;
				SetProp(	true, 0, eControlProp.FP_ENABLE,	btnTest);
				SetProp(	true, 0, eControlProp.FP_FOCUS,		btnTest);
			}

			// Error path: the error is recorded and shown. Abort, timeout, interlock and ESD abort
			// disable Repeat and Continue and, outside stop mode, end in TS_FINISH with an idle
			// thread. Other errors enable Continue unless this is the last test part with no
			// tap-side phases left ahead of the current tap.
			if( m_eMeasErr != eError.ERR_NONE)
			{
				vRecord_error( m_eMeasErr);
				vReset_blinking_field();
				vDisplay_error( m_eMeasErr, false);

				if( m_eMeasErr == eError.ERR_HW_RCVD_ABORT	||
					m_eMeasErr == eError.ERR_TIMEOUT 	||
					m_eMeasErr == eError.ERR_HW_ABORT_INTERLOCK  ||
					m_eMeasErr == eError.ERR_HW_RCVD_ABORT_ESD)
				{
					SetProp(	false, 0, eControlProp.FP_ENABLE,  btnRepeat);
					SetProp(	false, 0, eControlProp.FP_ENABLE,	btnContinue);

					if( !Program.s_bUseStop)
					{
						m_etsTestState = eTestState.TS_FINISH;
						vSet_test_button( m_etsTestState);

						clsLog.vLog( "vPrepare_for_next_test 1: Start idle thread.");
						m_IdleThread = new Thread( new ThreadStart( IdleThreadProc));
					}
				}
				else
				if( bIs_last_test_part())
				{
					if(m_clsCF.m_iNumTaps > 1 && m_iTapIndex < m_clsCF.m_iNumTaps - 1)
					{
						if( ( m_clsCF.m_bTapSideH && !bAre_all_H_phases_tested()) || ( !m_clsCF.m_bTapSideH && !bAre_all_X_phases_tested()))
						{
							SetProp(	true, 0, eControlProp.FP_ENABLE,	btnContinue);
						}
						else
						{
							SetProp(	false, 0, eControlProp.FP_ENABLE,	btnContinue);
						}
					}
					else
					{
						SetProp(	false, 0, eControlProp.FP_ENABLE,	btnContinue);
					}
				}
				else
				{
					SetProp(	true, 0, eControlProp.FP_ENABLE,	btnContinue);
				}
			}
			else
			{
				// No error. TS_NEXT_TEST looks up the next part and prepares an idle thread. A
				// charged transformer, or outside stop mode an unfinished phase tested with error,
				// shifts the tap data for a tap change. Everything else prepares an idle thread.
				int		iIndex;

				if( !Program.s_bUseStop)
				{
					// A charged transformer goes from TS_CHANGE_TAP straight to TS_NEXT_TAP_TEST,
					// and the monitor thread started below then watches the tap change.
					if( m_etsTestState == eTestState.TS_CHANGE_TAP && Program.m_bXfrmrCharged)
						m_etsTestState = eTestState.TS_NEXT_TAP_TEST;

					if( m_etsTestState == eTestState.TS_NEXT_TEST)
					{
						// Updates the H and X part counters by reference; a result of 0 means no
						// part is left, which ends in TS_FINISH.
						iIndex = iGet_next_test_part( ref m_iTestPartH, ref m_iTestPartX);
						if( iIndex != 0)
						{
							if( !m_clsMeasRes.m_bDischargeOnly)
							{
								vHighlight_test_column();
							}
						}
						else
						{
							m_etsTestState = eTestState.TS_FINISH;
							vSet_test_button( m_etsTestState);
						}

						if( m_clsCF.m_iNumTaps > 1)
						{
							vDisplay_tap_data( m_iTapIndex);
						}

						clsLog.vLog( "vPrepare_for_next_test 2: Start idle thread.");
						m_IdleThread = new Thread( new ThreadStart( IdleThreadProc));
					}
					else if( Program.m_bXfrmrCharged || ( m_bPhaseTestedWithError && m_etsTestState != eTestState.TS_FINISH))
					{
						// Descriptions of the current and the next tap, used in the tap-change
						// display.
						m_strFromTap = m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc;
						m_strToTap = m_strNextTapDesc;
						vReset_active_text_fields( true);
						vDisplay_tap_data( m_iTapIndex);
						vShift_tap_data( m_eTapTestDir, true);
						vDisplay_tap_info();
						SetProp(	false, 0, eControlProp.FP_ENABLE,	btnTest);
						SetProp(	false, 0, eControlProp.FP_FOCUS,	btnTest);

						if( Program.m_bXfrmrCharged)
						{
							vDisplay_status( eStatusMsgs.SM_MONITOR_TAP_TRANS);
							m_MonitorThread = new System.Threading.Thread( new ThreadStart( MonitorThreadProc));
							m_MonitorThread.Start();
						}
						else
						{
							// With an uncharged transformer after a phase tested with error, no
							// monitor thread is started and the sequence moves on to the next
							// test.
							m_etsTestState = eTestState.TS_NEXT_TEST;
						}
					}
					else
					{

						clsLog.vLog("vPrepare_for_next_test 3: Start idle thread.");
						m_IdleThread = new Thread( new ThreadStart( IdleThreadProc));
					}
				}
				else
				{
					if( m_etsTestState == eTestState.TS_CHANGE_TAP && Program.m_bXfrmrCharged)
						m_etsTestState = eTestState.TS_NEXT_TAP_TEST;

					// Stop mode makes the same choices, except that a cancel blocks moving to the
					// next part and the tested-with-error case is not considered.
					if( m_etsTestState == eTestState.TS_NEXT_TEST && !Program.m_bCancelTest)
					{
						iIndex = iGet_next_test_part( ref m_iTestPartH, ref m_iTestPartX);
						if( iIndex != 0)
						{
							if( !m_clsMeasRes.m_bDischargeOnly)
							{
								vHighlight_test_column();
							}
						}
						else
						{
							m_etsTestState = eTestState.TS_FINISH;
							vSet_test_button( m_etsTestState);
						}

						clsLog.vLog( "vPrepare_for_next_test 4: Start idle thread.");
						m_IdleThread = new Thread( new ThreadStart( IdleThreadProc));
					}
					else if( Program.m_bXfrmrCharged)
					{
						m_strFromTap = m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc;
						m_strToTap = m_strNextTapDesc;
						vDisplay_status( eStatusMsgs.SM_MONITOR_TAP_TRANS);
						vReset_active_text_fields( true);
						vShift_tap_data( m_eTapTestDir, true);
						vDisplay_tap_info();
						SetProp(	false, 0, eControlProp.FP_ENABLE,	btnTest);
						SetProp(	false, 0, eControlProp.FP_FOCUS,	btnTest);

						m_MonitorThread = new System.Threading.Thread( new ThreadStart( MonitorThreadProc));
						m_MonitorThread.Start();
					}
					else
					{
						clsLog.vLog( "vPrepare_for_next_test 5: Start idle thread.");
						m_IdleThread = new Thread( new ThreadStart( IdleThreadProc));
					}
				}
			}

			// Cancel is enabled again after every preparation.
			SetProp(	true, 0, eControlProp.FP_ENABLE,	btnCancelTest);
		
			if( !Program.s_bUseStop)
			{
				// The tap index advances only when the next index lies in 0..m_iNumTaps - 1.
				// Outside stop mode TS_LAST also advances it; in stop mode a cancel blocks it.
				// Example: with 4 taps, a next index of 4 leaves the index unchanged.
				if( ( m_etsTestState == eTestState.TS_NEXT_TAP_TEST || m_etsTestState == eTestState.TS_LAST) && 
					( m_iNextTapIndex < m_clsCF.m_iNumTaps && m_iNextTapIndex >= 0)
					)
				{
					m_iTapIndex = m_iNextTapIndex;
				} 
			}
			else
			{
				if( !Program.m_bCancelTest && m_etsTestState == eTestState.TS_NEXT_TAP_TEST && m_iNextTapIndex < m_clsCF.m_iNumTaps && m_iNextTapIndex >= 0)
				{
  					m_iTapIndex = m_iNextTapIndex;
				}
			}

			// An idle thread that has been created stays unstarted when bGoToIdleThread is false.
			if( m_IdleThread != null)
			{
				if( bGoToIdleThread)
				{
					m_IdleThread.Start();
				}

			}
		}

		/// <summary>
		/// The second-winding settle fields are cleared only when two windings are measured at
		/// once.
		/// </summary>
		private void vReset_stability_fields()
		{
			vDisplay_form_data( "", eMTODataType.MRD_RH_SETTLE);
			vDisplay_form_data( "", eMTODataType.MRD_RX_SETTLE);
		    if (m_b2WindingsAtOnce)
		    {
                vDisplay_form_data("", eMTODataType.MRD_RH_SETTLE_WINDING_2);
                vDisplay_form_data("", eMTODataType.MRD_RX_SETTLE_WINDING_2);
		    }
		}

		/// <summary>
		/// Builds the prefix, a space, the current date and time and then "." plus the extension.
		/// Each '/' becomes '-' and each ':' becomes '.', so a time shown as 3:04:05 appears as
		/// 3.04.05. Other characters pass through unchanged.
		/// </summary>
		private string strSet_file_name( string strPrefix, string strExtension)
		{
			string	strDT;
			string	strFN = "";

			char	c;
    
			strDT = strPrefix + " " + DateTime.Now.ToString() + "." + strExtension;
			foreach( char ch in strDT)
			{
				c = ch;
				if( c == '/')
					strFN += '-';
				else if( c == ':')
					strFN += '.';
				else
					strFN += c;
			}    

			return strFN;
		}

		/// <summary>
		/// Every text goes to the main log. A text containing "&gt;&gt;" and "&lt;&lt;", with
		/// "&lt;&lt;" not at position 0, is also sent to the IVR log.
		/// </summary>
		private void vAdd_test_status( string strText)
		{
			clsLog.vLog(strText);
			if( strText.IndexOf( ">>") >= 0 && strText.IndexOf( "<<") > 0)
				clsLog.vLog_IVR(strText);
		}

		/// <summary>
		/// In save mode the caption is a save prompt, or a press-remote prompt when an MTO250
		/// remote is present without a hard break-before-make. In stop mode no save caption is set
		/// after a cancel or ESD. Otherwise the caption follows ets. An empty caption leaves the
		/// button unchanged, and TS_CLOSE writes btnTest.Text directly.
		/// </summary>
		private void vSet_test_button( eTestState ets)
		{
			string		strTextBtnTest = "";

			if( m_bSaveResults)
			{
				if( !Program.s_bUseStop)
				{
					if( Program.s_clsIO.m_b250HaveRemote && !m_bHardBreakBeforeMake)
					{
						strTextBtnTest = Program.s_clsLang.strGet_text( eLanguageID.PRESS_REMOTE_TO_SAVE);
					} 
					else
					{
						strTextBtnTest = Program.s_clsLang.strGet_text( eLanguageID.SAVE_RESULTS);
					}
				}
				else if( !Program.m_bCancelTest && !Program.m_bESD)
				{
					if( Program.s_clsIO.m_b250HaveRemote && !m_bHardBreakBeforeMake)
					{
						strTextBtnTest = Program.s_clsLang.strGet_text( eLanguageID.PRESS_REMOTE_TO_SAVE);
					} 
					else
					{
						strTextBtnTest = Program.s_clsLang.strGet_text( eLanguageID.SAVE_RESULTS);
					}
				}
			}
			else
			{
				switch( ets)
				{
					case eTestState.TS_START:
						strTextBtnTest = Program.s_clsLang.strGet_text( eLanguageID.TEST);
						break;

					case eTestState.TS_CHANGE_TAP:
						if( m_clsDF.m_iNumTaps > 1)
						{
							if( Program.s_clsIO.m_b250HaveRemote)
								strTextBtnTest = Program.s_clsLang.strGet_text( eLanguageID.PRESS_REMOTE_AFTER_TAP_CHANGE);
							else
								strTextBtnTest = Program.s_clsLang.strGet_text( eLanguageID.CHANGE_TAP);

							vAdd_test_status( "Change tap");
						}
						else
							strTextBtnTest = Program.s_clsLang.strGet_text( eLanguageID.TEST);

						break;

					case eTestState.TS_NEXT_TEST:
					case eTestState.TS_NEXT_TAP_TEST:
					case eTestState.TS_NEXT_TAP:
						strTextBtnTest = Program.s_clsLang.strGet_text( eLanguageID.TEST);
						break;

					// Finishing also stops the break-before-make blinking.
					case eTestState.TS_FINISH:
						m_bStopBB4MBlink = true;
						strTextBtnTest = Program.s_clsLang.strGet_text( eLanguageID.FINISH);
						break;

					case eTestState.TS_CLOSE:
						btnTest.Text = Program.s_clsLang.strGet_text( eLanguageID.CLOSE);
						break;
						
				}
			}

			if( strTextBtnTest != "")
			{
				vDisplay_form_data( strTextBtnTest, eMTODataType.MRD_TEST_BUTTON);
			}
		}
		#endregion

        #endregion // Methods
    }
}
