/*
 * Runs a heat-run resistance test for one transformer from a form. Load reads the configuration
 * and the command file, routes status, data and connection events from the shared measurement, I/O
 * and Ethernet-check objects to this form's handlers, and fills the data file. It also decides
 * whether two windings are measured together and then starts an initialization thread. After that,
 * button clicks start the reference clock, run the test, record readings, or cancel and exit,
 * while a timer shows the elapsed time on the reference button. In modes other than automatic,
 * clicking a resistance label or text box selects which phase column to test. On closing, the form
 * waits for the worker threads' done flags, shuts down the instrument, writes the data file unless
 * the test is already closed, and dumps the log.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

using DorroNix;
using MMessageBox;
using GraphCtrl;

namespace PelroTo
{
	public partial class frmHeatRun : Form
	{
		/// <summary>
		/// Load subscribes vShow_MeasRes_data to this event. Data raised here therefore takes the
		/// same display path as data from the read/write layer and the resistance measurement
		/// object.
		/// </summary>
		public event MTODataHandler OnMTOData;

		Color c_ActiveColor = Color.Gold;
		Color c_ActiveColorSettled = Color.GreenYellow;
		Color c_RSettledColor = Color.GreenYellow;

		public int m_iHRTestPart = 2;
		/// <summary>
		/// FormClosing loops until all three done flags are true. They start true so that closing
		/// before a thread has run does not block.
		/// </summary>
		bool m_bIdleThreadDone = true;
		bool m_bInitializeThreadDone = true;
		bool m_bResistanceThreadDone = true;

		/// <summary>
		/// This indexes m_ctrlsAvailable. Each button's Enter handler updates it to the button that
		/// last received focus.
		/// </summary>
		int m_iControlNow = (int)HeatRunControlDefinitions.CTRL_REFERENCE_TIME;
		Color m_clrLblBackGround = Color.Empty;
		/// <summary>
		/// The selection state lives in this color. A phase column counts as chosen when its label
		/// BackColor equals this value, and both vProcess_mouse_click and uGet_highlighted_phases
		/// compare against it.
		/// </summary>
		Color m_clrLblActBackGround = Color.Cyan;

		float m_fValueMult = (float)1.0;
		bool m_bConfirmWinding = true;
		/// <summary>
		/// There is one flag per phase. vProcess_mouse_click indexes it with the phase value minus
		/// one, so phase values are taken as 1-based.
		/// </summary>
		bool[] m_bPhasesTested = new bool[(int)clsDataFile.eConsts.PHASE_ARRAY_SIZE];
		int m_iNumWindings = (int)clsDataFile.eConsts.NUM_PHASES;

		bool m_bBlinkButton = true;

		string m_strTestAs = "";

		bool m_bDisplayConnectionFrm = true;

		string m_strRecommendedCurrentError = "";
		bool m_bDisableRecommendedCurrents = true;

		string m_strResStabLevelPct = "";
		string m_strResStabLevelLastDig = "";
		TimerCallback timerDelegate = new TimerCallback(vProcess_status);

		bool m_bBtnRefTimeEnabled = true;
		bool m_bBlinkDisableBB4M = true;
			bool m_bBB4MButtonEnabled = true;

		public frmHeatRun(clsCmdFile cf)
		{
			m_clsCF = cf;
			InitializeComponent();
			this.ControlBox = true;
			this.Text = "PelroTo";
		}

		private void frmHeatRun_Load(object sender, EventArgs e)
		{
			m_clsGraph = new clsGraph(graphCtrl1);

			// The array is sized by CTRL_LAST and indexed by the control definitions. The
			// disable-break-before-make slot is left null, so code that walks this array sees no
			// control there.
			this.m_ctrlsAvailable = new System.Windows.Forms.Control[(int)HeatRunControlDefinitions.CTRL_LAST];
			m_ctrlsAvailable[(int)HeatRunControlDefinitions.CTRL_REFERENCE_TIME] = btnStartRefTime;
			m_ctrlsAvailable[(int)HeatRunControlDefinitions.CTRL_TEST] = btnTest;
			m_ctrlsAvailable[(int)HeatRunControlDefinitions.CTRL_CANCEL] = btnCancelTest;
			m_ctrlsAvailable[(int)HeatRunControlDefinitions.CTRL_RECORD_READING] = btnRecordReading;
			m_ctrlsAvailable[(int)HeatRunControlDefinitions.CTRL_RECORD_READING_STOP] = btnRecordReadingStop;
			m_ctrlsAvailable[(int)HeatRunControlDefinitions.CTRL_DISABLE_BB4M] = null;

			// The screen bounds are stored globally here, and frmHeatRun_Move keeps them current.
			Program.s_rectScreenBounds = Bounds;
			Program.s_sRPD.m_bTestBtnState = btnTest.Enabled;
			Program.s_sRPD.m_bExtPgmRunning = false;

			m_OrgTextBackColor = txtHI.BackColor;
			m_OrgStatusBackColor = lblStatus.BackColor;
			m_OrgStatusFont = lblStatus.Font;
			m_clrLblBackGround = lblRx.BackColor;
			m_OrgBtnBackColor = btnStartRefTime.BackColor;

			Program.OnFormTopMost += new Program.FormTopMostHandler(vSet_TopMost);
	
			// A failed configuration read is only reported. Loading continues with whatever values
			// the configuration object holds.
			if (!Program.s_clsCfg.bRead())
			{
				Program.eShowMsgBox(Program.s_clsCfg.m_strErr, eMBMsgType.ERROR, eMBButtons.OK);
			}

			// These IP retry settings can only be copied after the configuration read above.
			Program.s_clsIO.m_iIPTransmitFirstTimeDelay = Program.s_clsCfg.m_iIPTransmitFirstTimeDelay;
			Program.s_clsIO.m_iIPTransmitFirstTimeRetries = Program.s_clsCfg.m_iIPTransmitFirstTimeRetries;

			m_bCmdFileSettingsErr = bProcess_cmd_settings();

			if (Program.s_clsCfg.m_bNormalWindow)
			{
				this.TopMost = false;
				this.ControlBox = true;
				this.MinimizeBox = true;
				this.Text = "PelroTo";
			}

            // The error texts are re-initialized with the command file's language and data path.
            Program.s_clsErr.vRe_init(m_clsCF.m_strLanguage, Program.s_strCmdDataFilePath);

            // this is the earliest point that the Error.File can be read!
            Program.vRecord_error_file_errors();

			// read common language file
			Program.s_clsLang.vRead_lang_file(Program.s_strCmdDataFilePath, m_clsCF.m_strLanguage); 
			
			// The program version is read here because it is logged to the status area and later
			// stored in the data file.
			clsProgramInfo pinfo = new clsProgramInfo( this);
			Program.m_strVersion = pinfo.strVersion();
			vAdd_test_status("PelroTo Version: " + Program.m_strVersion);
			vAdd_test_status("HeatRun");
			
			vSetup_text();
			m_etsTestState = eTestState.TS_LAST;
			lblStatus.Text = "";

			m_clsMeasRes = new clsMeasResistance();

			// From here down, function, read/write, measurement, Ethernet-check and hardware-I/O
			// events are wired to this form's handlers. Measurement data from three sources (the
			// read/write layer, the resistance object and this form's own event) all arrive at
			// vShow_MeasRes_data.
			Program.clsFnc.OnMTOFncSts += new clsMTOFunctions.MTOFncStsHandler(vShow_fnc_status);
			Program.clsFnc.OnMTOFncExtTestSts += new clsMTOFunctions.MTOFncExtTestStsHandler(vShow_fnc_exttest_status);
			Program.clsRW.OnMTORWSts += new clsMTOReadWrite.MTORWStsHandler(vShow_rw_status);

			Program.clsRW.OnMTOData += new clsMTOReadWrite.MTODataHandler(vShow_MeasRes_data);
			Program.clsRW.OnMTORWExtTestSts += new clsMTOReadWrite.MTORWExtTestStsHandler(vShow_rw_exttest_status);

			m_clsMeasRes.OnMTOMRDbg += new clsMeasResistance.MTOMRDbgHandler(vShow_MeasRes_debug);
			m_clsMeasRes.OnMTOData += new clsMeasResistance.MTODataHandler(vShow_MeasRes_data);
			m_clsMeasRes.OnMTOMRStatus += new clsMeasResistance.MTOMRStatusHandler(vShow_MeasRes_status);
			m_clsMeasRes.OnMTOMRActLbl += new clsMeasResistance.MTOMRActLblHandler(vShow_MeasRes_actlbl);
			m_clsMeasRes.OnMTOMRProp += new clsMeasResistance.MTOMRPropHandler(vSet_prop_event);

			OnMTOData += new MTODataHandler(vShow_MeasRes_data);

			Program.s_clsChkEnet.OnDorroNixConn += new clsCheckEthernet.DorroNixConnHandler(vHandle_Enet_conn_event);
			Program.s_clsIO.OnDorroNixConn += new clsHWIO.DorroNixConnHandler(vHandle_Enet_conn_event);
			Program.s_clsChkEnet.OnDorroNixDoEvents += new clsCheckEthernet.DorroNixDoEventsHandler(vDo_Events);

			Program.s_clsChkEnet.OnDorroNixSts += new clsCheckEthernet.DorroNixStsHandler(vRecord_dorronix_sts);
			Program.s_clsIO.OnDorroNixHwioSts += new clsHWIO.DorroNixHwioStsHandler(vRecord_dorronix_sts);

                                            
          // Added in PelroTo version 2008.01.00 to support simulation of the external test software using the
          // simulators built into the MTO250 and MTO4M.

          clsLibMain.s_clsSim.m_iSimulate = m_clsCF.m_iSimulateMode;
          clsLibMain.s_clsSim.m_strAction = m_clsCF.m_strAction;

			m_eAutomatic = Program.s_clsCfg.m_eHRAutomatic; 

			//
			// Override transformer configuration and MTO hardware settings from the command file if running in simulator mode
			//
			if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_UNKNOWN)
			{
				// When no instrument model has been identified yet, the model and type come from
				// the command file instead.
				Program.s_eMTOModel = m_clsCF.MTOModel;
				Program.s_eMTOType = m_clsCF.MTOType;
			}

			if (Program.s_clsCfg.m_bNormalWindow)
			{
                this.Text = Program.s_clsLang.strGet_text(eLanguageID.HEAT_RUN); 
			}

			// The data file starts as NO_ACTION with the "not started" text. btnTest_Click changes
			// it to INCOMPLETE on the first press, while the state is still TS_LAST.
			m_clsDF = new clsDataFile(Program.s_strCmdDataFilePath);

			m_clsDF.m_clsCF = m_clsCF;

			m_clsDF.m_easStatus = clsDataFile.eActionStatus.NO_ACTION;
			m_clsDF.m_strActionStatus = Program.s_clsLang.strGet_text(eLanguageID.HEAT_RUN_NOT_STARTED);

            if (m_clsCF.m_bTertiary)
            {
                lblX.Text = Program.s_clsLang.strGet_text(eLanguageID.TERTIARY_VOLT_TEST);
            }

			vDisplay_title();

			m_bAutoDataRecord = Program.s_clsCfg.m_bAutoDataRec;

			// The same break-before-make sensitivity from the command file is used for all three
			// phases.
			m_clsDF.m_uiBreakB4MakeSensitivity1 = m_clsCF.m_uiBkB4MkTransSens;
			m_clsDF.m_uiBreakB4MakeSensitivity2 = m_clsCF.m_uiBkB4MkTransSens;
			m_clsDF.m_uiBreakB4MakeSensitivity3 = m_clsCF.m_uiBkB4MkTransSens;
			m_clsDF.m_strMTOTestVersion = Program.m_strVersion;
			m_clsDF.m_iSeqNum = m_clsCF.m_iSequenceNum;

			Program.clsTD.vSet_transformer_std(m_clsCF.m_strXfrmrStd);
            Program.clsTD.m_strVectorGroup = m_clsCF.m_strVectorGroup;

			m_clsDF.m_strConnH = m_clsCF.m_strHWinding;
			m_clsDF.m_strConnH1 = m_clsCF.m_strHWinding1;
			m_clsDF.m_strConnH2 = m_clsCF.m_strHWinding2;
			m_clsDF.m_strConnX = m_clsCF.m_strXWinding;
			m_clsDF.m_strConnX1 = m_clsCF.m_strXWinding1;
			m_clsDF.m_strConnX2 = m_clsCF.m_strXWinding2;

			// The transformer analysis reads the standard, vector group and connection strings set
			// just above, so it must come after them.
			Program.clsTD.vAnalyze_transformer_cfg(m_clsCF, m_clsDF);

			vSet_single_three_phase();

			// A single-phase transformer forces SEMI_AUTO_1PH, overriding whatever mode the
			// configuration chose.
			if (m_bSinglePhase)
			{
				m_eAutomatic = clsConfig.eHRModes.SEMI_AUTO_1PH;
			}

			vDisplay_connections();

			m_etsTestState = eTestState.TS_LAST;

			vSetup_current_control_level();
            vDisplay_setup_settings();
			vSetup_heat_run();

			// The tap data is initialized with the heat-run cycle count, which is why this call
			// follows vSetup_heat_run.
			m_clsDF.vInit_tap_data(0, m_iNumHeatRunCycles);

			// This first write records the not-started state and the transformer setup before any
			// test runs.
			if (!m_clsDF.bWrite())
			{
				Program.eShowMsgBox(m_clsDF.m_strErr, eMBMsgType.ERROR, eMBButtons.OK);
			}

			// A continuation run skips the winding-pair decision and is set up later by
			// vSetup_as_continuation.
			if (!m_clsCF.m_bHeatRunContinuation)
			{
				if (Program.clsXFD.bIs_auto_xfrmr(m_clsCF.m_strVectorGroup))
				{
					if (m_eAutomatic != clsConfig.eHRModes.SEMI_AUTO_1PH)
					{
						m_b2HWindings = false;
						m_b2XWindings = false;

						if (m_clsCF.m_strYWinding == "")  // tertiary connections cannot both be tested at the same time
						{
							if (m_clsCF.m_strHWinding != "" && 
								m_clsCF.m_strHWinding1 != "" &&
								m_b2HWindings)
							{
								m_b2WindingsAtOnce = true;
								m_strTestAs = "H1-H3";
								clsLog.vLog("Auto: test 4 windings at once: m_strTestAs: " + m_strTestAs);
							}
							else if (m_clsCF.m_strXWinding != "" && 
								m_clsCF.m_strXWinding1 != "" &&
								m_b2XWindings)
							{
								m_b2WindingsAtOnce = true;
								m_strTestAs = "X1-X3";
								clsLog.vLog("Auto: test 4 windings at once: m_strTestAs: " + m_strTestAs);
							}
						}
						else
						{
                            clsLog.vLog("Auto with tertiary windings.");
						}
					}
				}
				else if (m_clsCF.m_strVectorGroup == "VREG")
				{
					if (m_clsCF.m_strHWinding != "")
					{
						m_strTestAs = "H1-H2";
					}
					else if (m_clsCF.m_strXWinding != "")
					{
						m_strTestAs = "X1-X2";
					}
					clsLog.vLog("VReg: test as 1 phase transformer, winding for current: " + m_strTestAs);
				}

				if (m_b2WindingsAtOnce)
				{
					// When two windings are measured together, the start phase is derived from the
					// current-winding string.
					vGet_TestAs_start_phase(m_strTestAs);
					clsLog.vLog("Test 2 windings at once, Test type: " + m_clsCF.m_strTestType + ", current windings: " + m_strTestAs);
				}

				// The pairing flags are copied into the measurement object so it measures the same
				// windings this form displays.
				m_clsMeasRes.m_b2HWindings = m_b2HWindings;
				m_clsMeasRes.m_b2XWindings = m_b2XWindings;
				m_clsMeasRes.m_b2WindingsAtOnce = m_b2WindingsAtOnce;
			}

			// The current test column is highlighted. In two-winding mode the second column is
			// highlighted too, and the third argument marks it as the second winding.
			vHighlight_test_column(m_iTestPart, false, false);
			if (m_b2WindingsAtOnce)
			{
				vHighlight_test_column(m_iTestPartWinding2, false, true);
			}

			if (m_clsCF.m_bHeatRunContinuation)
			{
				vSetup_as_continuation();
			}

			if (m_clsCF.m_bPrimary)
			{
				txtHNum.Text = "1";
			}
			if (m_clsCF.m_bSecondary || 
				m_clsCF.m_bTertiary)
			{
				txtXNum.Text = "1";
			}

			vSetup_graph();
			vSetup_graph_key();

            // The language object's initializing flag is cleared only after every form text has
            // been set.
            Program.s_clsLang.Initializing = false;

			// The initialization thread starts last, after all setup it may rely on. FormClosing
			// waits on m_bInitializeThreadDone.
			m_InitializeThread = new Thread(new ThreadStart(InitializeThreadProc));
			m_InitializeThread.Start();
		}

		private void frmHeatRun_FormClosing(object sender, FormClosingEventArgs e)
		{
            // On the first close request, the form sets the closing flag, then pauses 200 ms and
            // pumps messages so code watching the flag can react. When btnCancelTest_Click has
            // already set the flag, this step is skipped.
            if (!m_bFormClosing)
            {
                m_bFormClosing = true;
                Thread.Sleep(200);
                Application.DoEvents();
            }

			timerButtonBlink.Enabled = false;

			// Clearing m_bIdle comes before the wait. Pumping messages inside the loop keeps the
			// form processing events while the worker threads finish.
			m_bIdle = false;
			while (!m_bIdleThreadDone ||
				!m_bInitializeThreadDone ||
				!m_bResistanceThreadDone)
			{
				Thread.Sleep(c_TimerInterval);
				Application.DoEvents();
			}

			// Instrument cleanup runs only when connected and in control. The firmware path sends
			// a single Cleanup command. Otherwise the test is stopped and the registers and IAM
			// are reset one by one.
			if (Program.s_clsIO.bConnected() && Program.s_clsIO.ControllingMTO)
			{
                Program.clsRW.vDisable_BB4M(false);

                if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                {
                    Program.s_clsIO.eSend_250_all_lamps(false);
                }

                if (Program.s_bUseFW)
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

			// The connection is closed whether or not cleanup ran.
			Program.s_clsIO.vClose_connection();

			if (m_tmrStatus != null)
			{
				m_tmrStatus.Dispose();
			}

			// Unless the test reached TS_CLOSE, the data file is written again. A test that never
			// started (state TS_LAST) is marked HR_UNKNOWN first.
			if (m_etsTestState != eTestState.TS_CLOSE)
			{
                if (m_etsTestState == eTestState.TS_LAST)
                {
                    m_clsDF.m_iErrNum = (int)Program.eHeatRunResults.HR_UNKNOWN;
                }

				if (!m_clsDF.bWrite())
				{
					Program.eShowMsgBox(m_clsDF.m_strErr, eMBMsgType.ERROR, eMBButtons.OK);
				}
				if (!m_clsDF.bSetup_data_files())
				{
					Program.eShowMsgBox(m_clsDF.m_strErr, eMBMsgType.ERROR, eMBButtons.OK);
				}
			}

			// The last measurement error is passed to the log before the dump.
			Program.s_clsLog.m_eErr = m_eMeasErr;
			Program.s_clsLog.bDump_log_file(m_clsCF, m_clsDF, true);
		}

		private void frmHeatRun_KeyDown(object sender, KeyEventArgs e)
		{
			vProcess_keystroke(e.KeyCode);
			// Marking the key handled stops any further default processing once vProcess_keystroke
			// has acted on it.
			e.Handled = true;
		}

        private void frmHeatRun_Move(object sender, EventArgs e)
        {
            Program.s_rectScreenBounds = Bounds;
        }

		/// <summary>
		/// Draws the graph legend: a red line after the H key label and a blue line after the X key
		/// label. Each line runs from 4 to 50 px right of the label at its vertical middle. For
		/// example, a label with top 100 and bottom 120 gives a line at y = 110.
		/// </summary>
		private void frmHeatRun_Paint(object sender, PaintEventArgs e)
		{
			int iMid;
			if (Program.clsTD.m_xfmrCfgData.m_bHSide)
			{
				iMid = (lblHKey.Bottom - lblHKey.Top)/2 + lblHKey.Top;
				using (Pen hTestKeyPen = new Pen(Color.Red,2))
				{
					e.Graphics.DrawLine(hTestKeyPen, lblHKey.Right+4, iMid, lblHKey.Right + 50, iMid);
				}
			}

			if (Program.clsTD.m_xfmrCfgData.m_bXSide)
			{
				iMid = (lblXKey.Bottom - lblXKey.Top)/2 + lblXKey.Top;
				using (Pen xTestKeyPen = new Pen(Color.Blue,2))
				{
					e.Graphics.DrawLine(xTestKeyPen, lblXKey.Right+4, iMid, lblXKey.Right + 50, iMid);
				}
			}
		}

		/// <summary>
		/// Records the focused control and its index so keyboard handling knows where focus is.
		/// </summary>
		private void btnCancelTest_Enter(object sender, EventArgs e)
		{
			m_ctrlNow = btnCancelTest;
			m_iControlNow = (int)HeatRunControlDefinitions.CTRL_CANCEL;
		}

		private void btnCancelTest_Paint(object sender, PaintEventArgs e)
		{
			if (btnCancelTest.Focused)
			{
				vDraw_focus_rectangle(btnCancelTest, e);
			}
		}

		/// <summary>
		/// Marking the arrow keys as input keys stops WinForms from using them for its own focus
		/// navigation, so they reach the form's keystroke handling.
		/// </summary>
		private void btnCancelTest_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Right ||
				e.KeyCode == Keys.Left ||
				e.KeyCode == Keys.Down ||
				e.KeyCode == Keys.Up)
			{
				e.IsInputKey = true;
			}
		}

		/// <summary>
		/// A flag ignores a second click while one is still being handled. The button acts as Exit
		/// or Cancel depending on its current text.
		/// </summary>
		private void btnCancelTest_Click(object sender, EventArgs e)
		{
            if (!m_bBtnCancelInProgress)
            {
                m_bBtnCancelInProgress = true;
				clsLog.vLog("Cancel button pressed.");

				// Setting Abort lets an Ethernet connection check that is in progress stop early.
				if (Program.s_clsChkEnet != null)
				{
					Program.s_clsChkEnet.Abort = true;
				}

                m_bBlinkButton = false;

                btnTest.BackColor = m_OrgBtnBackColor;
                btnTest.ForeColor = Color.Black;

                // The check compares against the localized EXIT text, so the button's role follows
                // its label.
                if (btnCancelTest.Text == Program.s_clsLang.strGet_text(eLanguageID.EXIT))
                {
                    Program.m_bCancelTest = true;
                    m_bFormClosing = true;
                    vDisable_BB4M(false);
                    Program.clsRW.vDisable_BB4M(false);
                    m_bLastMeasurementComplete = true;
                    // Close raises FormClosing, which finds m_bFormClosing already set and skips
                    // its 200 ms pause.
                    Close();
                }
                else
                {
                    vCancel_test();
                }
                m_bBtnCancelInProgress = false;
            }
			else
			{
				clsLog.vLog("Cancel already in process.");
			}
		}

		private void btnTest_Enter(object sender, EventArgs e)
		{
			m_ctrlNow = btnTest;
			m_iControlNow = (int)HeatRunControlDefinitions.CTRL_TEST;
		}

		private void btnTest_Paint(object sender, PaintEventArgs e)
		{
			if (btnTest.Focused)
			{
				vDraw_focus_rectangle(btnTest, e);
			}
		}

		private void btnTest_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Right ||
				e.KeyCode == Keys.Left ||
				e.KeyCode == Keys.Down ||
				e.KeyCode == Keys.Up)
			{
				e.IsInputKey = true;
			}
		}

		/// <summary>
		/// Clicks are ignored while a settings change is pending or another Test or reference-time
		/// press is still running.
		/// </summary>
		private void btnTest_Click(object sender, EventArgs e)
        {
            if (!m_bBtnPressInProgress)
            {
                if (m_eSettingChg == eSettingChange.None)
                {
                    m_bBtnPressInProgress = true;

                    if (m_etsTestState == eTestState.TS_LAST)
                    {
                        m_clsDF.m_easStatus = clsDataFile.eActionStatus.INCOMPLETE;
                        m_clsDF.m_strActionStatus = Program.s_clsLang.strGet_text(eLanguageID.HEAT_RUN_INCOMPLETE);
                    }

                    // After an identification, model, timeout or link error, IAM is re-sent before
                    // testing. Its returned value is not used.
                    if (m_eMeasErr == DorroNix.eError.ERR_IAM || 
                        m_eMeasErr == DorroNix.eError.ERR_UNKNOWN_MTO_MODEL ||
                        m_eMeasErr == DorroNix.eError.ERR_TIMEOUT ||
                        m_eMeasErr == DorroNix.eError.ERR_ETHERNET_NO_LINK)
                    {
                        ushort usT;
                        Program.s_clsIO.iSend_IAM(true, out usT);
                    }

                    vProcess_test_click();
                    m_bBtnPressInProgress = false;
                }
            }
		}

		private void btnStartRefTime_Enter(object sender, EventArgs e)
		{
			m_ctrlNow = btnStartRefTime;
			m_iControlNow = (int)HeatRunControlDefinitions.CTRL_REFERENCE_TIME;
		}

		private void btnStartRefTime_Paint(object sender, PaintEventArgs e)
		{
			if (btnStartRefTime.Focused)
			{
				vDraw_focus_rectangle(btnStartRefTime, e);
			}
		}

		private void btnStartRefTime_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Right ||
				e.KeyCode == Keys.Left ||
				e.KeyCode == Keys.Down ||
				e.KeyCode == Keys.Up)
			{
				e.IsInputKey = true;
			}
		}

		private void btnStartRefTime_Click(object sender, EventArgs e)
		{
			// The result defaults to YES, so automatic mode, or a disabled confirmation, goes
			// ahead without asking.
			eMBResults tmpResult = eMBResults.YES;

			if (!m_bBtnPressInProgress)
            {
                if (m_eSettingChg == eSettingChange.None)
                {
                    m_bBtnPressInProgress = true;

                    btnStartRefTime.BackColor = m_OrgBtnBackColor;

                    if (m_eAutomatic != clsConfig.eHRModes.AUTOMATIC && m_bConfirmWinding)
                    {
                        tmpResult = Program.eShowMsgBox(
                            Program.s_clsLang.strGet_text(eLanguageID.QUES_CONN_TO_TEST),
                            eMBMsgType.CONFIRM,
                            eMBButtons.YES_NO);
                    }

                    if (tmpResult == eMBResults.YES)
                    {
                        btnStartRefTime.BackColor = m_OrgBtnBackColor;
                        btnStartRefTime.ForeColor = Color.Black;

                        vEnable_buttons(false, null);

                        tmrTestTime.Enabled = true;
                        // The clock display and elapsed seconds are reset before the timer's first
                        // tick updates them.
                        btnStartRefTime.Text = "00:00";
                        m_uiElapsedTime = 0;
                        m_dtTRef = DateTime.Now;
                        // The reference time is built as MM/DD/YYYY HH:MM:SS with two-digit
                        // padding, so month 3 is written "03". This does not depend on the
                        // culture.
                        m_clsDF.m_strT0 =
                            m_dtTRef.Month.ToString("D2") + "/" +
                            m_dtTRef.Day.ToString("D2") + "/" +
                            m_dtTRef.Year.ToString() + " " +
                            m_dtTRef.Hour.ToString("D2") + ":" +
                            m_dtTRef.Minute.ToString("D2") + ":" +
                            m_dtTRef.Second.ToString("D2");
                        if (!m_clsDF.bWrite())
                        {
                            Program.eShowMsgBox(m_clsDF.m_strErr,
                                eMBMsgType.ERROR,
                                eMBButtons.OK);
                        }

                        // Focus moves to Test, the next step after the reference time starts.
                        vEnable_focus_btn(btnTest);

                        if (!m_bDisableBB4M)
                        {
                            // The disable-break-before-make button is set not enabled through
                            // SetProp, but only when that feature is not already disabled.
                            SetProp(false, 0, eControlProp.FP_ENABLE, btnDisableBB4M);
                        }
                    }
                }
                // The press flag is cleared even when a pending settings change blocked the
                // action.
                m_bBtnPressInProgress = false;
            }
		}

		private void btnRecordReading_Enter(object sender, EventArgs e)
		{
			m_ctrlNow = btnRecordReading;
			m_iControlNow = (int)HeatRunControlDefinitions.CTRL_RECORD_READING;
		}

		private void btnRecordReading_Paint(object sender, PaintEventArgs e)
		{
			if (btnRecordReading.Focused)
			{
				vDraw_focus_rectangle(btnRecordReading, e);
			}
		}

		private void btnRecordReading_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Right ||
				e.KeyCode == Keys.Left ||
				e.KeyCode == Keys.Down ||
				e.KeyCode == Keys.Up)
			{
				e.IsInputKey = true;
			}
		}

		/// <summary>
		/// Sets m_bRecordReading and disables both record buttons through SetProp, so another
		/// request cannot be made while they are disabled.
		/// </summary>
		private void btnRecordReading_Click(object sender, EventArgs e)
		{
			m_bRecordReading = true;

			SetProp(false, 0, eControlProp.FP_ENABLE, btnRecordReading);
			SetProp(false, 0, eControlProp.FP_ENABLE, btnRecordReadingStop);
		}

		/// <summary>
		/// Each tick adds one, and elapsed seconds are taken as ticks divided by 10. The text is
		/// updated only on every tenth tick. For 3725 s the hours are 1, leaving 125 s, which is 2
		/// min and 5 s, shown as "1:02:05". Under an hour only MM:SS is shown, so 65 s gives
		/// "01:05".
		/// </summary>
		private void tmrTestTime_Tick(object sender, EventArgs e)
		{
			if (m_clsMeasRes.m_eErr == DorroNix.eError.ERR_NONE && 
					!Program.m_bCancelTest &&
					!m_bStopTest)
			{
                m_uiTimerTicks++;
                m_uiElapsedTime = m_uiTimerTicks / 10;

                // The simulator receives the same elapsed seconds the display uses.
                clsLibMain.s_clsSim.m_uiElapsedTime = m_uiElapsedTime;

                if ((m_uiTimerTicks % 10) == 0)
                {
                    uint uiHr;
                    uint uiMin;
                    uint uiSec = m_uiElapsedTime;

                    uiHr = m_uiElapsedTime / 3600;
                    uiSec -= (uiHr * 3600);
                    uiMin = uiSec / 60;
                    uiSec -= uiMin * 60;

                    btnStartRefTime.Text = "";
                    if (uiHr != 0)
                    {
                        btnStartRefTime.Text = uiHr.ToString() + ":";
                    }
                    btnStartRefTime.Text += uiMin.ToString("D2") + ":" + uiSec.ToString("D2");
                }
			}
			else
			{
				// The timer stops itself on a measurement error, a cancel or a stop, which freezes
				// the shown time.
				tmrTestTime.Enabled = false;
			}
		}

		private void lblRh_Click(object sender, EventArgs e)
		{
			// Each label and its text box map to the same phase. The H and X rows share one phase
			// per column.
			vProcess_mouse_click(lblRh, (int)clsDataFile.ePhase.PHASE_1);
		}

		private void lblRh1_Click(object sender, EventArgs e)
		{
			vProcess_mouse_click(lblRh1, (int)clsDataFile.ePhase.PHASE_2);
		}

		private void lblRh2_Click(object sender, EventArgs e)
		{
			vProcess_mouse_click(lblRh2, (int)clsDataFile.ePhase.PHASE_3);
		}

		private void txtRh_MouseClick(object sender, MouseEventArgs e)
		{
			vProcess_mouse_click(lblRh, (int)clsDataFile.ePhase.PHASE_1);
		}

		private void txtRh1_MouseClick(object sender, MouseEventArgs e)
		{
			vProcess_mouse_click(lblRh1, (int)clsDataFile.ePhase.PHASE_2);
		}

		private void txtRh2_MouseClick(object sender, MouseEventArgs e)
		{
			vProcess_mouse_click(lblRh2, (int)clsDataFile.ePhase.PHASE_3);
		}

		private void lblRx_Click(object sender, EventArgs e)
		{
			vProcess_mouse_click(lblRx, (int)clsDataFile.ePhase.PHASE_1);
		}

		private void lblRx1_Click(object sender, EventArgs e)
		{
			vProcess_mouse_click(lblRx1, (int)clsDataFile.ePhase.PHASE_2);
		}

		private void lblRx2_Click(object sender, EventArgs e)
		{
			vProcess_mouse_click(lblRx2, (int)clsDataFile.ePhase.PHASE_3);
		}

		private void txtRx_MouseClick(object sender, MouseEventArgs e)
		{
			vProcess_mouse_click(lblRx, (int)clsDataFile.ePhase.PHASE_1);
		}

		private void txtRx1_MouseClick(object sender, MouseEventArgs e)
		{
			vProcess_mouse_click(lblRx1, (int)clsDataFile.ePhase.PHASE_2);
		}

		private void txtRx2_MouseClick(object sender, MouseEventArgs e)
		{
			vProcess_mouse_click(lblRx2, (int)clsDataFile.ePhase.PHASE_3);
		}

		/// <summary>
		/// Selects or clears a phase column by mouse, but only outside automatic mode and when no
		/// phase is being tested. Clicking a highlighted label clears both rows of that column.
		/// Clicking a label with empty text does nothing.
		/// </summary>
		void vProcess_mouse_click(System.Windows.Forms.Label lbl, int iTestPart)
		{
			if (m_eAutomatic != clsConfig.eHRModes.AUTOMATIC 
                && !m_bTestingPhase)
			{
				if (lbl.BackColor == m_clrLblActBackGround)
				{
					if (iTestPart == (int)clsDataFile.ePhase.PHASE_1)
					{
						lblRh.BackColor = m_clrLblBackGround;
						txtRh.BackColor = (Color) m_OrgTextBackColor;
						lblRx.BackColor = m_clrLblBackGround;
						txtRx.BackColor = (Color) m_OrgTextBackColor;
					}
					else if (iTestPart == (int)clsDataFile.ePhase.PHASE_2)
					{
						lblRh1.BackColor = m_clrLblBackGround;
						txtRh1.BackColor = (Color) m_OrgTextBackColor;
						lblRx1.BackColor = m_clrLblBackGround;
						txtRx1.BackColor = (Color) m_OrgTextBackColor;
					}
					else
					{
						lblRh2.BackColor = m_clrLblBackGround;
						txtRh2.BackColor = (Color) m_OrgTextBackColor;
						lblRx2.BackColor = m_clrLblBackGround;
						txtRx2.BackColor = (Color) m_OrgTextBackColor;
					}
				}
				else
				{
					ushort usHilitePhase = uGet_highlighted_phases();

					if (lbl.Text != "")
					{
						// In two-winding mode, if two columns are already highlighted, the user
						// must clear one before choosing another.
						if  (m_b2WindingsAtOnce &&
							lbl.BackColor != m_clrLblActBackGround)
						{
							switch (usHilitePhase)
							{
								case (ushort)(eTestPhase.PHASE_1 | eTestPhase.PHASE_2):
								case (ushort)(eTestPhase.PHASE_1 | eTestPhase.PHASE_3):
								case (ushort)(eTestPhase.PHASE_2 | eTestPhase.PHASE_3):
								{
									Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.DESELECT_WINDING), eMBMsgType.ERROR, eMBButtons.OK);
									return;
								}
								default:
								{
									break;
								}
							}
						}

						// A phase already marked as tested cannot be chosen again.
						if (!m_bPhasesTested[iTestPart - 1])
						{
							// In pairing mode the lower column becomes m_iTestPart and the other
							// becomes the second winding. For example, with column 2 highlighted,
							// clicking column 3 gives test part 2 and second winding 3. With
							// column 3 highlighted, clicking column 1 gives 1 and 3.
							if (m_b2WindingsAtOnce)
							{
								if (lblRh.BackColor == m_clrLblActBackGround ||
									lblRx.BackColor == m_clrLblActBackGround)
								{
									m_iTestPart = (int)clsDataFile.ePhase.PHASE_1;

									if (lbl == lblRh1 ||
										lbl == lblRx1)
									{
										m_iTestPartWinding2 = (int)clsDataFile.ePhase.PHASE_2;
									}
									else
									{
										m_iTestPartWinding2 = (int)clsDataFile.ePhase.PHASE_3;
									}

								}
								else if (lblRh1.BackColor == m_clrLblActBackGround ||
									lblRx1.BackColor == m_clrLblActBackGround)
								{
									if (lbl == lblRh ||
										lbl == lblRx)
									{
										m_iTestPart = (int)clsDataFile.ePhase.PHASE_1;
										m_iTestPartWinding2 = (int)clsDataFile.ePhase.PHASE_2;
									}
									else
									{
										m_iTestPart = (int)clsDataFile.ePhase.PHASE_2;
										m_iTestPartWinding2 = (int)clsDataFile.ePhase.PHASE_3;
									}
								}
								else if (lblRh2.BackColor == m_clrLblActBackGround ||
									lblRx2.BackColor == m_clrLblActBackGround)
								{
									if (lbl == lblRh ||
										lbl == lblRx)
									{
										m_iTestPart = (int)clsDataFile.ePhase.PHASE_1;
										m_iTestPartWinding2 = (int)clsDataFile.ePhase.PHASE_3;
									}
									else
									{
										m_iTestPart = (int)clsDataFile.ePhase.PHASE_2;
										m_iTestPartWinding2 = (int)clsDataFile.ePhase.PHASE_3;
									}
								}

								iTestPart = m_iTestPart;
							}
							else
							{
								m_iTestPart = iTestPart;
							}

							// In single-phase semi-automatic mode, the heat-run test part and the
							// graph key follow the chosen phase.
							if (m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_1PH)
							{
								vSet_heatrun_testpart(m_iTestPart);
								vSetup_graph_key();
							}

							vHighlight_test_column(iTestPart, true, false);
							if (m_b2WindingsAtOnce)
							{
								vHighlight_test_column(m_iTestPartWinding2, true, true);
							}

							if (m_b2WindingsAtOnce)
							{
								// The current connection string and start phase are recomputed
								// from the new pair. This can change m_iTestPart, which is why
								// iTestPart is reloaded.
								m_strTestAs = strGet_current_connection_for_2_windings(m_b2HWindings);

								clsLog.vLog("Test 2 windings at once, Test type: " + m_clsCF.m_strTestType + ", current windings: " + m_strTestAs);

								vGet_TestAs_start_phase(m_strTestAs);
								iTestPart = m_iTestPart;
							}


							// The jumper prompt is shown only for the model that bIs_MTO250 checks
							// for.
							if (Program.bIs_MTO250())
							{
								vDisplay_jumper_msgbox(m_iTestPart);
							}
						}
						else
						{
							Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.PHASE_ALREADY_TESTED), eMBMsgType.ERROR, eMBButtons.OK);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a phase bit mask from the highlighted labels. A column counts if either its H or
		/// X label is highlighted, so a column lit in both rows sets one bit. vProcess_mouse_click
		/// uses the mask to detect two columns already selected.
		/// </summary>
		ushort uGet_highlighted_phases()
		{
			ushort usPhases = (ushort) eTestPhase.PHASE_NONE;

			if (lblRh.BackColor == m_clrLblActBackGround)
			{
				usPhases |= (ushort) eTestPhase.PHASE_1;
			}
			if (lblRh1.BackColor == m_clrLblActBackGround)
			{
				usPhases |= (ushort) eTestPhase.PHASE_2;
			}
			if (lblRh2.BackColor == m_clrLblActBackGround)
			{
				usPhases |= (ushort) eTestPhase.PHASE_3;
			}


			if (lblRx.BackColor == m_clrLblActBackGround)
			{
				usPhases |= (ushort) eTestPhase.PHASE_1;
			}
			if (lblRx1.BackColor == m_clrLblActBackGround)
			{
				usPhases |= (ushort) eTestPhase.PHASE_2;
			}
			if (lblRx2.BackColor == m_clrLblActBackGround)
			{
				usPhases |= (ushort) eTestPhase.PHASE_3;
			}

			return usPhases;
		}


    }
}
