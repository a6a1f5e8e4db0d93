/*
 * Runs a dry-out test window. On load it reads the configuration and command-file settings,
 * subscribes to status and data events from shared Program objects and its own measurement object,
 * fills and writes the data-file object, sets up the graph, and then starts an initialize thread.
 * The initialize thread connects to the instrument, applies settings, enables the Test button and
 * starts an idle thread. The idle thread polls instrument status in a loop until m_bIdle is
 * cleared or a cancel is flagged. ResistanceThreadProc runs the test and measurement steps. Each
 * thread signals with its own done flag, and FormClosing waits on all three flags before sending
 * stop commands and writing the result files.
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
    public partial class frmDryOut : Form
    {

        #region "Class level variables"

        /// <summary>
        /// Custom add/remove accessors store every subscription in x; Load subscribes
        /// vShow_MeasRes_data through this event.
        /// </summary>
        public event MTODataHandler OnMTOData
        {
            add
            {
                x += value;
            }
            remove
            {
                x -= value;
            }
        }
        /// <summary>
        /// Background given to txtR at load when lblR has text.
        /// </summary>
        private Color c_ActiveColor = Color.Gold;

        /// <summary>
        /// These three done flags start true, so FormClosing's wait loop passes straight through
        /// for any thread that never ran; each thread sets its own flag false while it works and
        /// true when it ends.
        /// </summary>
        private bool m_bIdleThreadDone = true;
        private bool m_bInitializeThreadDone = true;
        private bool m_bResistanceThreadDone = true;
        /// <summary>
        /// Background given to lblR at load when lblR has text.
        /// </summary>
        private Color m_clrLblActBackGround = Color.Cyan;

        private float m_fValueMult = 1.0f;
        /// <summary>
        /// When true, the idle thread shows the jumper message before entering its loop; when
        /// false, that message is skipped once and the flag is set back to true.
        /// </summary>
        private bool m_bDisplayConnectionFrm = true;
        /// <summary>
        /// If this holds text once the connection succeeds, the initialize thread shows it as an
        /// error and then calls vSelect_current.
        /// </summary>
        private string m_strRecommendedCurrentError = "";

        private double m_dAmpTemp = -100000;
        private double m_dAmpTempResistance = -100000; //only used to display, 
        /// <summary>
        /// Set on each Test click from the configured graph type: false for exactly "Resistance",
        /// true for anything else.
        /// </summary>
        private bool m_bGraphTemp = true;//only used to display

        //variables for blocked data form ===============================
        private TextBox[] m_txtaNum = new TextBox[(int)eTransfomerPart.TP_LAST];
        /// <summary>
        /// Like m_txtaNum, these arrays are sized by TP_LAST and indexed by transformer part; Load
        /// fills slots TP_1 to TP_4 with the matching text boxes.
        /// </summary>
        private TextBox[] m_txtaIntervalTime = new TextBox[(int)eTransfomerPart.TP_LAST];
        private TextBox[] m_txtaI = new TextBox[(int)eTransfomerPart.TP_LAST];
        private TextBox[] m_txtaR = new TextBox[(int)eTransfomerPart.TP_LAST];
        private TextBox[] m_txtaDateTime = new TextBox[(int)eTransfomerPart.TP_LAST];

        private int m_iMinInterval = 1;
        private int m_iDryOutXfmrSide = 1;

        private double m_dResistance = -100000;
        private double m_dTemperature = -100000;
        /// <summary>
        /// The idle thread clears this when the interlock is missing or when idle messaging fails,
        /// and sets it again on recovery; Test is re-enabled only while it is true.
        /// </summary>
        private bool m_bBtnTestEnabled = true;

        #endregion

        /// <summary>
        /// The command file is stored before InitializeComponent, because Load reads many of its
        /// settings.
        /// </summary>
        public frmDryOut(clsCmdFile cf)
        {
            m_clsCF = cf;
            
            this.InitializeComponent();

            this.ControlBox = true;
            this.Text = "PelroTo";

        }

        /// <summary>
        /// Order matters here: configuration, command settings, error and language files, then
        /// event wiring, data file, display setup, graph, and finally the initialize thread that
        /// connects to the instrument.
        /// </summary>
        private void frmDryOut_Load(object sender, EventArgs e)
        {
            Program.s_bUseStop = true;

            m_clsGraph = new clsGraph(graphCtrl1);

            m_ctrlsAvailable = new Control[3];
            m_ctrlsAvailable[0] = btnTest;
            m_ctrlsAvailable[1] = btnCancelTest;
            m_ctrlsAvailable[2] = null;

            // Kept current by frmDryOut_Move as well.
            Program.s_rectScreenBounds = Bounds;

            Program.s_sRPD.m_bTestBtnState = btnTest.Enabled;
            Program.s_sRPD.m_bExtPgmRunning = false;
            m_OrgStatusBackColor = lblStatus.BackColor;
            m_OrgStatusFont = lblStatus.Font;

            // Lets Program change this form's TopMost state through vSet_TopMost.
            Program.OnFormTopMost += new PelroTo.Program.FormTopMostHandler(vSet_TopMost);

            //Set up use of arrays for displaying data
            m_txtaNum[(int)eTransfomerPart.TP_1] = txtNum;
            // These assignments let display code pick the text box for a transformer part by index
            // instead of naming each control.
            m_txtaNum[(int)eTransfomerPart.TP_2] = txtNum_1;
            m_txtaNum[(int)eTransfomerPart.TP_3] = txtNum_2;
            m_txtaNum[(int)eTransfomerPart.TP_4] = txtNum_3;
            m_txtaIntervalTime[(int)eTransfomerPart.TP_1] = txtIntervalTime;
            m_txtaIntervalTime[(int)eTransfomerPart.TP_2] = txtIntervalTime_1;
            m_txtaIntervalTime[(int)eTransfomerPart.TP_3] = txtIntervalTime_2;
            m_txtaIntervalTime[(int)eTransfomerPart.TP_4] = txtIntervalTime_3;
            m_txtaDateTime[(int)eTransfomerPart.TP_1] = txtDateTime;
            m_txtaDateTime[(int)eTransfomerPart.TP_2] = txtDateTime_1;
            m_txtaDateTime[(int)eTransfomerPart.TP_3] = txtDateTime_2;
            m_txtaDateTime[(int)eTransfomerPart.TP_4] = txtDateTime_3;
            m_txtaI[(int)eTransfomerPart.TP_1] = txtI;
            m_txtaI[(int)eTransfomerPart.TP_2] = txtI_1;
            m_txtaI[(int)eTransfomerPart.TP_3] = txtI_2;
            m_txtaI[(int)eTransfomerPart.TP_4] = txtI_3;
            m_txtaR[(int)eTransfomerPart.TP_1] = txtR;
            m_txtaR[(int)eTransfomerPart.TP_2] = txtR_1;
            m_txtaR[(int)eTransfomerPart.TP_3] = txtR_2;
            m_txtaR[(int)eTransfomerPart.TP_4] = txtR_3;

            // A configuration read failure is only reported; loading goes on with whatever values
            // the configuration object holds.
            if (!Program.s_clsCfg.bRead())
            {
                Program.eShowMsgBox(Program.s_clsCfg.m_strErr, eMBMsgType.ERROR, eMBButtons.OK);
            }

            // The first-transmit delay and retry count are copied into the IO object now, before
            // the initialize thread makes the first connection.
            Program.s_clsIO.m_iIPTransmitFirstTimeDelay = Program.s_clsCfg.m_iIPTransmitFirstTimeDelay;
            Program.s_clsIO.m_iIPTransmitFirstTimeRetries = Program.s_clsCfg.m_iIPTransmitFirstTimeRetries;

            // The result is kept and later passed to vProcess_cmd_settings_update, once the
            // connection has succeeded.
            m_bCmdFileSettingsErr = bProcess_cmd_settings();

            // The title set here is replaced further down by the DRYOUT language text, once the
            // language file has been read.
            if (Program.s_clsCfg.m_bNormalWindow)
            {
                TopMost = false;
                ControlBox = true;
                MinimizeBox = true;
                this.Text = "PelroTo";
            }

            // Error and language files are re-read for the command file's language before any
            // strGet_text call below, so all later texts come out in that language.
            Program.s_clsErr.vRe_init(m_clsCF.m_strLanguage, Program.s_strCmdDataFilePath);
            Program.vRecord_error_file_errors();
            Program.s_clsLang.vRead_lang_file(Program.s_strCmdDataFilePath, m_clsCF.m_strLanguage);

            clsProgramInfo clsPgmInfo = new clsProgramInfo(this);
            Program.m_strVersion = clsPgmInfo.strVersion();
            vAdd_test_status("PelroTo Version: " + Program.m_strVersion);

            vAdd_test_status("DryOut");

            vSetup_text();

            // TS_LAST serves as the state before any test: a Test click marks the data incomplete
            // from it, and closing in it sets m_iErrNum to 1.
            m_etsTestState = eTestState.TS_LAST;

            lblStatus.Text = "";

            // The measurement object must exist before its events are subscribed below.
            m_clsMeasRes = new clsMeasResistance();
            // Set up RnImpedance status event
            Program.clsFnc.OnMTOFncSts += new clsMTOFunctions.MTOFncStsHandler(vShow_fnc_status);
            Program.clsFnc.OnMTOFncExtTestSts += new clsMTOFunctions.MTOFncExtTestStsHandler(vShow_fnc_exttest_status);

            Program.clsRW.OnMTORWSts += new clsMTOReadWrite.MTORWStsHandler(vShow_rw_status);
            // vShow_MeasRes_data gets data from three sources: clsRW, m_clsMeasRes and this form's
            // own OnMTOData event.
            Program.clsRW.OnMTOData += new clsMTOReadWrite.MTODataHandler(vShow_MeasRes_data);
            Program.clsRW.OnMTORWExtTestSts += new clsMTOReadWrite.MTORWExtTestStsHandler(vShow_rw_exttest_status);

            // Set up Measure Resistance Events
            m_clsMeasRes.OnMTOMRDbg += new clsMeasResistance.MTOMRDbgHandler(vShow_MeasRes_debug);
            m_clsMeasRes.OnMTOData += new clsMeasResistance.MTODataHandler(vShow_MeasRes_data);
            m_clsMeasRes.OnMTOMRStatus += new clsMeasResistance.MTOMRStatusHandler(vShow_MeasRes_status);
            m_clsMeasRes.OnMTOMRProp += new clsMeasResistance.MTOMRPropHandler(vSet_prop_event);
            OnMTOData += new MTODataHandler(vShow_MeasRes_data);

            // Connection events from both the Ethernet checker and the IO object go to one
            // handler, so either source updates the display the same way.
            Program.s_clsChkEnet.OnDorroNixConn += new clsCheckEthernet.DorroNixConnHandler(vHandle_Enet_conn_event);
            Program.s_clsIO.OnDorroNixConn += new clsHWIO.DorroNixConnHandler(vHandle_Enet_conn_event);
            Program.s_clsChkEnet.OnDorroNixDoEvents += new clsCheckEthernet.DorroNixDoEventsHandler(vDo_Events);
            Program.s_clsChkEnet.OnDorroNixSts += new clsCheckEthernet.DorroNixStsHandler(vRecord_dorronix_sts);
            Program.s_clsIO.OnDorroNixHwioSts += new clsHWIO.DorroNixHwioStsHandler(vRecord_dorronix_sts);

            // The shared simulator takes its mode and action from the command file; iConnect later
            // reads m_iSimulate to choose how to connect.
            clsLibMain.s_clsSim.m_iSimulate = m_clsCF.m_iSimulateMode;
            clsLibMain.s_clsSim.m_strAction = m_clsCF.m_strAction;

            // The model and type come from the command file only when no model is known yet; a
            // model already set is kept.
            if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_UNKNOWN)
            {
                Program.s_eMTOModel = m_clsCF.MTOModel;
                Program.s_eMTOType = m_clsCF.MTOType;
            }

            //sets title
            if (Program.s_clsCfg.m_bNormalWindow == true)
            {
                this.Text = Program.s_clsLang.strGet_text(eLanguageID.DRYOUT);
            }

            // The data file starts with NO_ACTION and the not-started text, which is what gets
            // written if no test ever runs.
            m_clsDF = new clsDataFile(Program.s_strCmdDataFilePath);
            m_clsDF.m_clsCF = m_clsCF;
            m_clsDF.m_easStatus = clsDataFile.eActionStatus.NO_ACTION;

            m_clsDF.m_strActionStatus = Program.s_clsLang.strGet_text(eLanguageID.DRYOUT_NOT_STARTED);
            vDisplay_title();// Setup title including XFormer ID and AssetID NUmber.

            // All three break-before-make sensitivities get the same command-file value.
            m_clsDF.m_uiBreakB4MakeSensitivity1 = m_clsCF.m_uiBkB4MkTransSens;
            m_clsDF.m_uiBreakB4MakeSensitivity2 = m_clsCF.m_uiBkB4MkTransSens;
            m_clsDF.m_uiBreakB4MakeSensitivity3 = m_clsCF.m_uiBkB4MkTransSens;

            m_clsDF.m_strMTOTestVersion = Program.m_strVersion;
            m_clsDF.m_iSeqNum = m_clsCF.m_iSequenceNum;

            Program.clsTD.vSet_transformer_std(m_clsCF.m_strXfrmrStd);
            Program.clsTD.m_strVectorGroup = m_clsCF.m_strVectorGroup;

            // set up connection settings
            if (!Program.s_bStandaloneDryOut)
            {
                // In the normal case all six winding connections come from the command file.
                m_clsDF.m_strConnH = m_clsCF.m_strHWinding;
                m_clsDF.m_strConnH1 = m_clsCF.m_strHWinding1;
                m_clsDF.m_strConnH2 = m_clsCF.m_strHWinding2;
                m_clsDF.m_strConnX = m_clsCF.m_strXWinding;
                m_clsDF.m_strConnX1 = m_clsCF.m_strXWinding1;
                m_clsDF.m_strConnX2 = m_clsCF.m_strXWinding2;
            }

            else // Dryout can be separate from ZXRPD configuration.
            {
                // Standalone, one configured winding string goes to the H side if it contains an
                // uppercase H, otherwise to the X side; for example "H1-H2" sets m_strConnH and
                // "X1-X3" sets m_strConnX.
                if (Program.s_clsCfg.m_strDryOutWinding.IndexOf("H") >= 0)
                {
                    m_clsDF.m_strConnH = Program.s_clsCfg.m_strDryOutWinding;
                }

                else
                {
                    m_clsDF.m_strConnX = Program.s_clsCfg.m_strDryOutWinding;
                }

            }

            // Transformer analysis runs only when the command file supplies the winding
            // configuration.
            if (!Program.s_bStandaloneDryOut)
            {
                Program.clsTD.vAnalyze_transformer_cfg(m_clsCF, m_clsDF);
            }

            vSetup_current_control_level();
            vSet_testpart();
            vDisplay_setup_settings();

            // Write the datafile, in case we don't make it through a test.
            vSetup_dryout();

            // A failed write is only reported; the form still finishes loading.
            if (!m_clsDF.bWrite())
            {
                Program.eShowMsgBox(m_clsDF.m_strErr, eMBMsgType.ERROR, eMBButtons.OK);
            }

            m_clsMeasRes.m_b2HWindings = false;
            m_clsMeasRes.m_b2XWindings = false;
            m_clsMeasRes.m_b2WindingsAtOnce = false;

            //Resistance_measurement startup values into data form.
            if (lblR.Text != "")
            {
                //foreground of R colors
                this.lblR.BackColor = m_clrLblActBackGround;
                this.txtR.BackColor = c_ActiveColor;
            }

            // The first reading row starts at number 1 with a zero interval.
            txtNum.Text = "1";
            txtIntervalTime.Text = "00:00";

            vSetup_graph();

            // Cleared only after all setup text has been fetched.
            Program.s_clsLang.Initializing = false;

            if (m_clsCF.m_iSimulateMode != 0)
            {
                clsLibMain.s_clsSim.m_bDryOut = true; // used to signal dryout in Resistance Reading and Current Reading
            }

            // Started last, so every object above is ready before connection work begins; Load
            // returns while this thread connects.
            m_InitializeThread = new Thread(new ThreadStart(InitializeThreadProc));
            m_InitializeThread.Start();
        }

        /// <summary>
        /// Closing signals the threads, waits for them, stops the instrument, closes the connection
        /// and then writes the data, spreadsheet and log files.
        /// </summary>
        private void frmDryOut_FormClosing(object sender, FormClosingEventArgs e)
        {
            // On the first pass the flag is raised, then a 200 ms pause with message pumping gives
            // threads that poll m_bFormClosing time to see it.
            if (m_bFormClosing == false)
            {
                m_bFormClosing = true;
                Thread.Sleep(200);
                Application.DoEvents();
            }

            // Clearing m_bIdle ends the idle loop; the wait then pumps messages so handlers, such
            // as the cancel button's, can still run while the threads finish.
            m_bIdle = false;
            while ((m_bIdleThreadDone == false) || (m_bInitializeThreadDone == false) || (m_bResistanceThreadDone == false))
            {
                Thread.Sleep(100);
                Application.DoEvents();
            }

            // Stop commands are sent only if a connection exists and this program is controlling
            // the instrument.
            if ((Program.s_clsIO.bConnected() == true) && (Program.s_clsIO.ControllingMTO == true))
            {
                if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                {
                    //turn the test lamps off
                    Program.s_clsIO.eSend_250_all_lamps(false);
                }

                // In script mode a single "Cleanup" command stops and clears everything; otherwise
                // the test is stopped, the registers are reset and IAM is reset one command at a
                // time.
                if (Program.s_bUseFW)
                {
                    // send command to stop testing and clear all registers.
                    Program.s_clsIO.iSend_cmd("Cleanup", 0);
                }
                else
                {
                    Program.s_clsIO.iStart_stop_test(false);
                    Program.clsFnc.iReset_registers();
                    Program.s_clsIO.iReset_IAM();
                }
            }

            // The connection is closed whether or not stop commands were sent.
            Program.s_clsIO.vClose_connection();

            // Files are written unless the state is TS_CLOSE; because of short-circuiting, a
            // failed bWrite skips the spreadsheet write, and the error is shown once.
            if (m_etsTestState != eTestState.TS_CLOSE)
            {
                if (m_etsTestState == eTestState.TS_LAST)
                {
                    m_clsDF.m_iErrNum = 1;
                }

                if (!m_clsDF.bWrite() || !m_clsDF.bWrite_dryout_spreadsheet_file())
                {
                    Program.eShowMsgBox(m_clsDF.m_strErr, eMBMsgType.ERROR, eMBButtons.OK);
                }

                if (!m_clsDF.bSetup_data_files())
                {
                    Program.eShowMsgBox(m_clsDF.m_strErr, eMBMsgType.ERROR, eMBButtons.OK);
                }
            }

            // The log receives the last measurement error before the full dump at exit.
            Program.s_clsLog.m_eErr = m_eMeasErr;
            Program.s_clsLog.bDump_log_file(m_clsCF, m_clsDF, true); // writes ALL data at time of exit
        }

        /// <summary>
        /// Every key goes to vProcess_keystroke and is marked handled, so controls do not also act
        /// on it.
        /// </summary>
        private void frmDryOut_KeyDown(object sender, KeyEventArgs e)
        {
            vProcess_keystroke(e.KeyCode);
            e.Handled = true;
        }

        private void frmDryOut_Move(object sender, EventArgs e)
        {
            Program.s_rectScreenBounds = Bounds;
        }

        /// <summary>
        /// m_iControlNow matches positions in m_ctrlsAvailable: 0 for btnTest and 1 for
        /// btnCancelTest.
        /// </summary>
        private void btnCancelTest_Enter(object sender, EventArgs e)
        {
            m_iControlNow = 1;
        }

        /// <summary>
        /// Only the focused button gets the thick focus border.
        /// </summary>
        private void btnCancelTest_Paint(object sender, PaintEventArgs e)
        {
            if (btnCancelTest.Focused == true)
            {
                vDraw_focus_rectangle(btnCancelTest, e);
            }
        }

        /// <summary>
        /// Marking arrow keys as input keys makes the button receive them as ordinary key presses
        /// instead of WinForms using them to move focus.
        /// </summary>
        private void btnCancelTest_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if ((e.KeyCode == Keys.Right) || (e.KeyCode == Keys.Left) || (e.KeyCode == Keys.Down) || (e.KeyCode == Keys.Up))
            {
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// m_bBtnCancelInProgress blocks re-entry, since DoEvents loops elsewhere can dispatch this
        /// click while an earlier one is still running.
        /// </summary>
        private void btnCancelTest_Click(object sender, EventArgs e)
        {
            // Button calls this both through the Operator pressing on it and through the DoEvents being called
            //   in the wait for thread to exit loop.
            if (m_bBtnCancelInProgress == false)
            {
                m_bBtnCancelInProgress = true;
                clsLog.vLog("Cancel button pressed.");
                // Setting Abort on the Ethernet checker stops it from repeating timeouts during
                // cancel.
                if(Program.s_clsChkEnet!=null)
                    Program.s_clsChkEnet.Abort = true; // Set to skip timeout repeats.
                // The button's own text picks the action: when it shows the localized EXIT text
                // the form closes, otherwise the running test is cancelled.
                if (btnCancelTest.Text == Program.s_clsLang.strGet_text(eLanguageID.EXIT))
                {
                    Program.m_bCancelTest = true;
                    this.m_bFormClosing = true;
                    this.Close();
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

            return;
        }

        /// <summary>
        /// Index 0 in m_ctrlsAvailable is btnTest.
        /// </summary>
        private void btnTest_Enter(object sender, EventArgs e)
        {
            m_iControlNow = 0;
        }

        private void btnTest_Paint(object sender, PaintEventArgs e)
        {
            if (btnTest.Focused == true)
            {
                vDraw_focus_rectangle(btnTest, e);
            }
        }

        private void btnTest_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if ((e.KeyCode == Keys.Right) || (e.KeyCode == Keys.Left) || (e.KeyCode == Keys.Down) || (e.KeyCode == Keys.Up))
            {
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// Ignored while a press is already being handled or while a setting change is still
        /// pending.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            if ((m_bBtnPressInProgress == false) && (m_eSettingChg == eSettingChange.None))
            {
                m_bBtnPressInProgress = true;

                // The first press from the no-test state marks the data as incomplete, so if the
                // form closes mid-test the file records that status.
                if (m_etsTestState == eTestState.TS_LAST)
                {
                    m_clsDF.m_easStatus = clsDataFile.eActionStatus.INCOMPLETE;
                    m_clsDF.m_strActionStatus = Program.s_clsLang.strGet_text(eLanguageID.DRY_OUT_INCOMPLETE);
                }

                // After a cable-connection or interlock error, IAM is sent before starting; the
                // returned error count is not used.
                if ((m_eMeasErr == eError.TST_CBL_FLY_CNXN) ||
                    (m_eMeasErr == eError.TST_CBL_VLTG_FBCK_WIRE) ||
                    (m_eMeasErr == eError.TST_CBL_SURGE_FBCK_WIRE) ||
                    (m_eMeasErr == eError.ERR_HW_ABORT_INTERLOCK))
                {
                    ushort uErrCnt;
                    Program.s_clsIO.iSend_IAM(true, out uErrCnt);
                }
                // Both buttons are disabled for the duration of the start sequence.
                vEnable_buttons(false, null);

                // The comparison is exact and case-sensitive, so "resistance" would still graph
                // temperature.
                if (Program.s_clsCfg.m_strGraphType == "Resistance")
                {
                    m_bGraphTemp = false;
                }
                else
                {
                    m_bGraphTemp = true;
                }

                vProcess_test_click();

                m_bBtnPressInProgress = false;

            }
        }

        /// <summary>
        /// Each 7-pixel line is centred on an edge of the client rectangle, so about half its width
        /// falls outside the control and is clipped.
        /// </summary>
        private void vDraw_focus_rectangle(Control ctrl, PaintEventArgs e)
        {
            Pen pen = new Pen(System.Drawing.Color.Blue, 7f);
            PointF p1, p2;

            // top line
            p1 = new System.Drawing.PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y);
            p2 = new System.Drawing.PointF(ctrl.ClientRectangle.X + ctrl.ClientRectangle.Width, ctrl.ClientRectangle.Y);
            e.Graphics.DrawLine(pen, p1, p2);

            // bottom line
            p1 = new System.Drawing.PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y + ctrl.ClientRectangle.Height);
            p2 = new System.Drawing.PointF(ctrl.ClientRectangle.X + ctrl.ClientRectangle.Width, ctrl.ClientRectangle.Y + ctrl.ClientRectangle.Height);
            e.Graphics.DrawLine(pen, p1, p2);

            // left line
            p1 = new System.Drawing.PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y);
            p2 = new System.Drawing.PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y + ctrl.ClientRectangle.Height);
            e.Graphics.DrawLine(pen, p1, p2);

            // right line
            p1 = new System.Drawing.PointF(ctrl.ClientRectangle.X + ctrl.ClientRectangle.Width, ctrl.ClientRectangle.Y);
            p2 = new System.Drawing.PointF(ctrl.ClientRectangle.X + ctrl.ClientRectangle.Width, ctrl.ClientRectangle.Y + ctrl.ClientRectangle.Height);
            e.Graphics.DrawLine(pen, p1, p2);
            pen.Dispose();
        }
        
        /// <summary>
        /// Runs on its own thread so the form appears while the instrument is connected.
        /// </summary>
        private void InitializeThreadProc()
        {
            // Set true only at the very end, after the idle thread has been started.
            m_bInitializeThreadDone = false;
            Thread.Sleep(100);
            Application.DoEvents();

            // Disable start button until tests are underway
            if (!Program.bIs_MTO250())
            {
                // On models other than the MTO250, Test stays disabled until the connection
                // succeeds; for the MTO250 the idle loop's interlock logic controls it.
                SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
            }

            vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.CHECKING_CONNECTION), eMTODataType.MRD_STATUS);
            Application.DoEvents();
            Thread.Sleep(500);
            eError err;

            // On success the form is marked connected; a standalone dry-out first checks its
            // settings against the instrument, then the command-file settings error found during
            // load is processed.
            err = iConnect();
            if (err == eError.ERR_NONE)
            {
                m_bConnected = true;
                Thread.Sleep(500);

                if (Program.s_bStandaloneDryOut)
                {
                    vValidate_settings_for_instrument();
                }

                vProcess_cmd_settings_update(m_bCmdFileSettingsErr);

            }
            else
            {
                // On failure the error is shown, but the idle thread is still started below; with
                // m_bConnected false it disables Test and focuses Cancel.
                vDisplay_error(err, false);
            }

            if (err == eError.ERR_NONE)
            {
                //clear status message
                vDisplay_status(eStatusMsgs.SM_CLEAR);

                // This message is shown only after a successful connection, and the operator is
                // then sent straight to current selection.
                if (m_strRecommendedCurrentError != "")
                {
                    // Show message about changing the TEST_CURRENT_SETUP value in the datafile
                    Program.eShowMsgBox(m_strRecommendedCurrentError, eMBMsgType.ERROR, eMBButtons.OK);

                    vSelect_current();
                }

                // Test is enabled only on models other than the MTO250 and only when no setting
                // change is still pending.
                if (!Program.bIs_MTO250() && m_eSettingChg == eSettingChange.None)
                {
                    vEnable_buttons(true, btnTest);
                }
            }


            // The idle thread starts whether or not the connection succeeded.
            m_IdleThread = new Thread(new ThreadStart(IdleThreadProc));
            m_IdleThread.Start();

            m_bInitializeThreadDone = true;
        }

        /// <summary>
        /// Polls instrument status while the form is idle, updates the idle message and enables or
        /// disables Test as the interlock and status change.
        /// </summary>
        private void IdleThreadProc()
        {
            // Despite its name, uErrCnt here only counts idle dots, cycling 1, 2, 3, 4, 5, 0;
            // uErrCntSts and uErrCntVolt are the real error counts filled by
            // iDo_idle_loop_messaging.
            ushort uErrCntSts = 0, uErrCntVolt = 0, uErrCnt = 0;
            string strIdleDots = "";
            eError iErr = eError.ERR_NONE;
            DateTime dt1, dt2;
            uint delta;
            // bErr is true while no idle error is being shown; it lets an error run be displayed
            // once and its recovery be handled once.
            bool bErr = true;
            bool bInterlock = true;
            // bFirstTimeIntlk limits the interlock warning to one per absence of the interlock.
            bool bFirstTimeIntlk = true;

            // With a finished error-free test and auto-close on, Close is queued to the UI thread
            // through BeginInvoke and this thread ends without entering the loop.
            if ((m_etsTestState == eTestState.TS_FINISH) && Program.s_clsCfg.m_bAutoPgmClose && (m_eMeasErr == eError.ERR_NONE))
            {
                this.BeginInvoke(new InvokeDelegate(this.Close));
            }
            else
            {
                m_bIdleThreadDone = false;

                if (m_bFormClosing == false)
                {
                    // While the transformer is not charged the current display shows 0.0.
                    if (Program.m_bXfrmrCharged == false)
                    {
                        vDisplay_form_data("0.0", eMTODataType.MRD_I);
                    }

                    if (m_bConnected == true)
                    {
                        // An empty winding button means none is chosen yet, so the operator is
                        // warned and asked to pick one before idling.
                        if (btnWinding.Text == "")
                        {
                            Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.SELECT_WINDING), eMBMsgType.WARNING, eMBButtons.OK);
                            vSelect_winding();
                        }

                        // Before the loop, a ready MTO250 panel is asked for status, and a missing
                        // interlock disables Test and warns once.
                        if ((Program.bIs_MTO250() == true)&&(m_b250TopPanelReady == true))
                        {
                            Program.clsRW.vRequest_250_status();

                            //Check for the presence of the interlock
                            if (Program.s_clsIO.m_b250InterLock == false)
                            {
                                m_bBtnTestEnabled = false;
                                bInterlock = false;
                                if (bFirstTimeIntlk == true)
                                {
                                    bFirstTimeIntlk = false;
                                    Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.INTERLOCK_MISSING), eMBMsgType.WARNING, eMBButtons.OK);
                                    iErr = eError.ERR_HW_ABORT_INTERLOCK;
                                }
                            }
                        }

                        if ((m_etsTestState != eTestState.TS_FINISH) && (Program.bIs_MTO250() == true))
                        {
                            //check for the latest Break-b4-make readings from the test panel
                            if (Program.s_clsIO.m_uFWVersion > 1024)
                            {
                                iErr = Program.s_clsIO.iCheck_break_b4_make(false);
                            }
                            if ((Program.s_clsIO.m_b250HaveRemote == true) && (m_b250TopPanelReady == true))
                            {
                                //send defaults to the remote panel (if attached)
                                Program.clsRW.iSchedule_remote_test_lamp(0, 0, 0, 0);
                            }

                            if (m_bDisplayConnectionFrm == true)
                            {
                                vDisplay_jumper_msgbox(m_iTestPart);
                            }

                            else
                            {
                                m_bDisplayConnectionFrm = true;
                            }
                        }

                        // The loop runs until FormClosing clears m_bIdle or Program.m_bCancelTest
                        // is set.
                        m_bIdle = true;

                        // dt1 marks the last idle-dot refresh.
                        dt1 = DateTime.Now;
                        while (m_bIdle == true)
                        {
                            // While paused, each pass only sleeps one second; no status is read
                            // and the cancel flag is not checked.
                            if (m_bPauseIdleLoop == false)
                            {
                                // MTO250 top panel power up logic
                                //after things connect, get any info from the test panel
                                if (Program.bIs_MTO250() == true)
                                {
                                    // The top panel counts as ready once 12000 ms have passed
                                    // since m_dt250TopPanelDelay on real hardware, or at once in
                                    // simulation.
                                    if (m_b250TopPanelReady == false)
                                    {
                                        if (clsLibMain.s_clsSim.m_iSimulate == 0)
                                        {
                                            // check the time
                                            if ((uint)((DateTime.Now.Ticks - m_dt250TopPanelDelay.Ticks) / TimeSpan.TicksPerMillisecond) > 12000)
                                            {
                                                // time expired, go ahead and get back to business
                                                m_b250TopPanelReady = true;
                                            }
                                        }
                                        else
                                        {
                                            //in Simulation mode, no need for a extra delay
                                            m_b250TopPanelReady = true;
                                        }
                                    }

                                    // Each ready pass requests status, turns the lamps off until a
                                    // break-before-make reading has arrived, and checks the
                                    // interlock.
                                    if (m_b250TopPanelReady == true)
                                    {
                                        Program.clsRW.vRequest_250_status();

                                        if (m_bGotBreakBeforeMake == false)
                                        {
                                            // before we are done testing, always turn the lamps off
                                            Program.s_clsIO.eSend_250_all_lamps(false);
                                        }

                                        //Check for the presence of the interlock
                                        if (Program.s_clsIO.m_b250InterLock == false)
                                        {
                                            // Only the first pass of a missing interlock disables
                                            // Test, focuses Cancel, warns and records the error;
                                            // later passes just keep the flags clear.
                                            m_bBtnTestEnabled = false;
                                            bInterlock = false;
                                            if (bFirstTimeIntlk == true)
                                            {
                                                SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                                                SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
                                                bFirstTimeIntlk = false;
                                                Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.INTERLOCK_MISSING), eMBMsgType.WARNING, eMBButtons.OK);
                                                iErr = eError.ERR_HW_ABORT_INTERLOCK;
                                            }
                                        }
                                        else
                                        {
                                            // When the interlock comes back, bFirstTimeIntlk is
                                            // reset so a later removal warns again, and an
                                            // unfinished test shows the jumper message and
                                            // re-enables Test if no setting change is pending and
                                            // no test has run.
                                            if (bInterlock == false)
                                            {
                                                bInterlock = true;
                                                bFirstTimeIntlk = true;
                                                if (m_etsTestState != eTestState.TS_FINISH)
                                                {
                                                    vDisplay_jumper_msgbox(m_iTestPart);
                                                    if (btnTest.Enabled == false)
                                                    {
                                                        m_bBtnTestEnabled = true;
                                                        if (m_eSettingChg == eSettingChange.None) //Don't enable before the required changes are made
                                                        {
                                                            if ((m_etsTestState == eTestState.TS_LAST) && (m_bBtnTestEnabled == true))
                                                            {
                                                                vEnable_buttons(true, btnTest);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if ((btnTest.Enabled == false) &&
                                                     (m_eSettingChg == eSettingChange.None) && // Don't enable before the required changes are made.
                                                     (m_etsTestState == eTestState.TS_LAST) &&
                                                     (m_btnActiveButton == null) &&
                                                     (m_bBtnTestEnabled == true))
                                            {
                                                // With the interlock steadily present, Test is
                                                // re-enabled only when no test has run, no setting
                                                // change is pending, no button is active and the
                                                // enabled flag is set.
                                                vEnable_buttons(true, btnTest);
                                            }
                                        }
                                    }
                                }

                                // Idle message processing
                                dt2 = DateTime.Now;
                                // Elapsed milliseconds: ticks divided by TicksPerMillisecond, so
                                // 5,000,000 ticks gives 500 and triggers a refresh.
                                delta = (uint)((dt2.Ticks - dt1.Ticks) / TimeSpan.TicksPerMillisecond);
                                if (delta >= 500)
                                {
                                    strIdleDots = Program.s_clsLang.strGet_text(eLanguageID.IDLE);
                                    // Dots cycle with the counter: at 3 the status reads the IDLE
                                    // text followed by " . . .", and after 5 the next refresh
                                    // shows no dots.
                                    if (++uErrCnt > 5)
                                    {
                                        uErrCnt = 0;
                                    }
                                    for (int i = 0; i < uErrCnt; ++i)
                                    {
                                        strIdleDots += " .";
                                    }
                                    vDisplay_form_data(strIdleDots, eMTODataType.MRD_STATUS);
                                    Application.DoEvents();
                                    dt1 = DateTime.Now;
                                }

                                // The cancel flag is checked after each sleep and after messaging,
                                // so a cancel ends the loop within one pass.
                                Thread.Sleep(50);
                                Application.DoEvents();

                                if (Program.m_bCancelTest == true) break;

                                // If external reference test program running, don't do time intensive access of Test_error and positive voltage registers.
                                if (Program.s_sRPD.m_bExtPgmRunning == false)
                                {
                                    // Read status and Pos Volt. If there is a voltage when transformer should not be charged, save it in m_ushPosVoltWoCharge

                                    iErr = Program.clsFnc.iDo_idle_loop_messaging(ref uErrCntSts, ref uErrCntVolt);
                                    Application.DoEvents();
                                    if (Program.m_bCancelTest == true) break;

                                    // Every failing pass is logged, but the error is displayed
                                    // only on the first failure of a run; the text is built only
                                    // from counters above 3, so uErrCntSts 4 with uErrCntVolt 2
                                    // gives "Error from getting status. ".
                                    if (iErr != eError.ERR_NONE)
                                    {
                                        strIdleDots = "";
                                        if (uErrCntSts > 3) strIdleDots = "Error from getting status. ";
                                        if (uErrCntVolt > 3) strIdleDots += "Error reading Pos Volt.";
                                        clsLog.vLog("Idle Loop error: " + strIdleDots);
                                        clsLog.vLog("                 uErrCntSts: " + uErrCntSts.ToString());
                                        clsLog.vLog("                 uErrCntVolt: " + uErrCntVolt.ToString());
                                        clsLog.vLog("                 iErr: " + iErr.ToString());
                                        clsLog.vLog("                 s_clsIO.Error: " + Program.s_clsIO.Error);
                                        clsLog.vLog("                 s_clsIO.Response: " + Program.s_clsIO.Response);
                                        if (bErr == true)
                                        {
                                            bErr = false;
                                            // The error is recorded only when the status
                                            // register's ESD flag is set.
                                            if (Program.s_clsIO.StsRegESD == true)
                                            {
                                                vRecord_error(iErr);
                                            }
                                            vDisplay_error(iErr, true);
                                            // Unless the test has finished, an idle error disables
                                            // Test, focuses Cancel and stops the test timer.
                                            if (m_etsTestState != eTestState.TS_FINISH)
                                            {
                                                m_bBtnTestEnabled = false;
                                                SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                                                SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);
                                                tmrTestTime.Enabled = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The first good pass after errors resets both counters,
                                        // re-enables Test and gives it focus.
                                        if (bErr == false)
                                        {
                                            bErr = true;
                                            uErrCntSts = 0;
                                            uErrCntVolt = 0;
                                            m_bBtnTestEnabled = true;
                                            vEnable_focus_btn(btnTest);
                                        }
                                    }
                                }

                                Thread.Sleep(100);
                                Application.DoEvents();

                                if (Program.m_bCancelTest == true) break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                            }
                        }
                    }
                    else
                    {
                        // Without a connection there is no idle loop; only Cancel is usable.
                        m_bBtnTestEnabled = false;
                        vEnable_focus_btn(btnCancelTest);
                    }
                }
                //  End of If not closing
            }   //  End of if FINISHED 
            // Both are cleared on every exit path, including the auto-close branch.
            m_bIdle = false;
            m_bIdleThreadDone = true;
         }

        /// <summary>
        /// Connects if needed, runs the test while in TS_START, then measures unless a cancel was
        /// flagged.
        /// </summary>
        private void ResistanceThreadProc()
        {
            m_bResistanceThreadDone = false;

            // Nothing runs if the form is closing or a cancel has already been flagged.
            if ((m_bFormClosing == false) && (Program.m_bCancelTest == false))
            {
                SetProp(true, 0, eControlProp.FP_FOCUS, btnCancelTest);

                // if not connected, then connect
                if (m_bConnected == false)
                {
                    // A failed connection puts the FINISH text on the test button, and no test or
                    // measurement follows.
                    if (iConnect() == eError.ERR_NONE)
                    {
                        m_bConnected = true;
                    }
                    else
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.FINISH), eMTODataType.MRD_TEST_BUTTON);
                    }
                }

                if (m_bConnected == true)
                {
                    if (m_etsTestState == eTestState.TS_START)
                    {
                        // Because the flag is true while vTest runs, FormClosing does not wait on
                        // this thread during the test; it is set false again before vMeasure.
                        m_bResistanceThreadDone = true; // cannot get past here until test is done
                        vTest();
                    }

                    if (Program.m_bCancelTest == false)
                    {
                        m_bResistanceThreadDone = false;
                        vMeasure();
                    }
                }
            }

            // When the transformer is not charged the cancel button shows EXIT, so its next click
            // closes the form instead of cancelling.
            if (Program.m_bXfrmrCharged == false)
            {
                SetPropText(Program.s_clsLang.strGet_text(eLanguageID.EXIT), btnCancelTest);
            }

            m_bResistanceThreadDone = true;
        }

        /// <summary>
        /// Sets up Ethernet to the controlling instrument, reads its FPGA version and then connects
        /// either in script mode or with individual commands, setting Program.s_bUseFW, which
        /// FormClosing later uses to pick its stop commands.
        /// </summary>
        private eError iConnect()
        {
            eError errCon = eError.ERR_NONE;

            vAdd_test_status("Socket Read/write timeout: " + clsLibMain.s_iSocketTimeout.ToString());

            vDisplay_status(eStatusMsgs.SM_CONNECTING);

            // A standalone dry-out uses the model held by Program; otherwise the command file's
            // model is used.
            if (Program.s_bStandaloneDryOut)
            {
                //connect with the instrument type that will be controlling the test
                errCon = Program.s_clsChkEnet.eSetup_enet(Program.s_eMTOModel, Program.s_eMTOModelInst, Program.s_clsCfg, Program.s_clsIO);
            }

            else
            {
                //connect with the instrument type that will be controlling the test
                errCon = Program.s_clsChkEnet.eSetup_enet(m_clsCF.MTOModel, Program.s_eMTOModelInst, Program.s_clsCfg, Program.s_clsIO);
            }

            if (errCon == eError.ERR_NONE)
            {
                // The version is read only if the Ethernet setup succeeded; any earlier error is
                // kept.
                errCon = Program.s_clsIO.iRead_FPGA_Version(out Program.s_uMTOVersion);
            }

            // On real hardware a version of 1281 or higher, unless individual commands are forced,
            // selects script mode; for example 1280 connects with individual commands.
            if (clsLibMain.s_clsSim.m_iSimulate == 0)   // zero must be zero, not SIMULATION
            {
                if (errCon == eError.ERR_NONE)
                {
                    Program.vRecord_fw_version(Program.s_uMTOVersion);
                    if (Program.s_uMTOVersion >= 1281 && !Program.s_clsCfg.m_bForceIndividualCmds)
                    {
                        Program.s_bUseFW = true;
                        errCon = iConnect_scripts();
                    }
                    else
                    {
                        Program.s_bUseFW = false;
                        errCon = iConnect_individual_cmds();
                    }
                }
            }
            else
            {
                // always have to execute iConnect_individual_cmds() if s_bForceIndividualCmds
                if (!Program.s_clsCfg.m_bForceIndividualCmds)
                {
                    Program.s_bUseFW = true;
                }
                errCon = iConnect_individual_cmds();
            }

            return errCon;
        }
    }
}
