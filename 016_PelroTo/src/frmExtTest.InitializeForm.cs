/*
 * Builds the resistance-test form's working state once at startup and then hands off to background
 * threads. vInitialize_form reads the configuration, loads error and language text, and subscribes
 * the form to status and data events from the shared I/O, read/write and measurement objects. It
 * then builds the tap data file, picks which H and X windings to test from the test type and
 * vector group, and starts InitializeThreadProc. The winding masks, flags and text-box aliases it
 * sets are later read by the test logic and by m_clsMeasRes. The key handler forwards keys, and
 * the two thread starters launch the resistance run and a single idle thread.
 */
namespace PelroTo
{
    public partial class frmExtTest : System.Windows.Forms.Form
    {
        void vInitialize_form()
        {
            string strWinding1, strWinding2;

            strWinding1 = "";
            strWinding2 = "";
            m_clsTestSetup = new clsTestSetup(this);

            m_clsGraph = new clsGraph(graphCtrl1);
            // Six slots with null at both ends, so the four test buttons sit at indexes 1 to 4 in
            // Repeat, Test, Continue, Cancel order.
            m_ctrlsAvailable = new System.Windows.Forms.Control[6] { null, btnRepeat, btnTest, btnContinue, btnCancelTest, null };

            // Stores the form's bounds in a shared static field, so other code can read them
            // without a reference to this form.
            Program.s_rectScreenBounds = Bounds;

            // The Rx label's starting back colour is kept as the reference background colour.
            m_clrLblBackGround = lblRx.BackColor;

            // Records the starting enabled state of the Test, Next and Previous buttons in the
            // shared s_sRPD record. These are the designer values, taken before the tap logic
            // below changes the buttons.
            Program.s_sRPD.m_bTestBtnState = btnTest.Enabled;
            Program.s_sRPD.m_bNextBtnState = btnContinue.Enabled;
            Program.s_sRPD.m_bPrevBtnState = btnRepeat.Enabled;

            Program.s_sRPD.m_bExtPgmRunning = false;

            // Lets Program change this form's top-most state through vSet_TopMost.
            Program.OnFormTopMost += new Program.FormTopMostHandler(vSet_TopMost);

            // A failed configuration read only shows the error, and start-up goes on with whatever
            // s_clsCfg holds. The vector group is parsed only when the read succeeds.
            if (!Program.s_clsCfg.bRead())
            {
                Program.eShowMsgBox(Program.s_clsCfg.m_strErr, MMessageBox.eMBMsgType.ERROR, MMessageBox.eMBButtons.OK);
            }
            else
            {
                Program.clsXFD.vParse_vector_group(m_clsCF.m_strVectorGroup);
            }

            // Copies the first-transmit delay and retry count from the configuration into the I/O
            // object. These values come from s_clsCfg even when bRead failed above.
            Program.s_clsIO.m_iIPTransmitFirstTimeDelay = Program.s_clsCfg.m_iIPTransmitFirstTimeDelay;
            Program.s_clsIO.m_iIPTransmitFirstTimeRetries = Program.s_clsCfg.m_iIPTransmitFirstTimeRetries;

            // fix the max current with the current ranges prop.

            if (DorroNix.eMTOModel.MODEL_MWA == Program.s_eMTOModel && DorroNix.clsMConvert.fConvert_to_single_US(Program.s_clsCfg.m_strCurrentLevel) < 1.0f)
            {
                Program.s_clsCfg.m_strCurrentLevel = "1.0";
                Program.s_clsCfg.m_strMaxCurrent = "1.0";
                Program.s_clsCfg.m_fMaxCurrent = 1.0f;
            }

            // The normal-window setting has an effect here only on the large form. There it drops
            // top-most and restores the caption buttons.
            if (Program.s_clsCfg.m_bNormalWindow && m_bLargeFormSize)
            {
                TopMost = false;
                ControlBox = true;
                MinimizeBox = true;
                Text = "PelroTo";
            }

            // Error and language text are loaded for the command file's language before
            // vSetup_text and every strGet_text call below.
            Program.s_clsErr.vRe_init(m_clsCF.m_strLanguage, Program.s_strCmdDataFilePath);

            Program.vRecord_error_file_errors();

            Program.s_clsLang.vRead_lang_file(Program.s_strCmdDataFilePath, m_clsCF.m_strLanguage);

            // Stores the result of processing the command-file settings for later checks.
            m_bCmdFileSettingsErr = bProcess_cmd_settings();

            // if all three phases are to be tested for H windings then set var to 3
            if (m_clsCF.m_strHWinding != "" && m_clsCF.m_strHWinding1 != "" && m_clsCF.m_strHWinding2 != "")
            {
                m_iNumPhasesForTestingH = 3;
            }
            else
            {
                m_iNumPhasesForTestingH = 1;
            }
            // if three phases are to be tested for X windings then set var to 3
            if (m_clsCF.m_strXWinding != "" && m_clsCF.m_strXWinding1 != "" && m_clsCF.m_strXWinding2 != "")
            {
                m_iNumPhasesForTestingX = 3;
            }
            else
            {
                m_iNumPhasesForTestingX = 1;
            }

            vSetup_text();
            vDisplay_settings();

            // Starts the test state at TS_LAST before any test has run.
            m_etsTestState = eTestState.TS_LAST;

            btnTest.Text = Program.s_clsLang.strGet_text(eLanguageID.START);

            // The repeat state starts with no repeat in progress and with tap-number changes
            // allowed.
            m_stRepeatInfo.bChangeTapNum = true;
            m_stRepeatInfo.bRepeating = false;

            // Reads the program version and shows it in the status list. The same string is later
            // stored in the data file.
            clsProgramInfo clsGetProgramInfo = new clsProgramInfo(this);
            Program.m_strVersion = clsGetProgramInfo.strVersion();
            vAdd_test_status("PelroTo Version: " + Program.m_strVersion);

            // Keeps the original text-box and status colours and the status font in fields.
            m_OrgTextBackColor = txtHI.BackColor;
            m_OrgStatusBackColor = lblStatus.BackColor;
            m_OrgStatusFont = lblStatus.Font;

            lblStatus.Text = "";

            // One measurement object is shared by this form and Program.clsRW, so both work on the
            // same instance.
            m_clsMeasRes = new clsMeasResistance();
            Program.clsRW.m_clsMeasRes = m_clsMeasRes;

            // vShow_MeasRes_data is subscribed to three sources: clsRW, m_clsMeasRes and this
            // form's own OnMTOData. Connection events from both the Ethernet checker and the I/O
            // object go to vHandle_Enet_conn_event, and their status events go to
            // vRecord_dorronix_sts.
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
            m_clsMeasRes.OnMTOMRBBK4M += new clsMeasResistance.MTOMRBBRMHandler(vShow_bb4m);
            Program.s_clsChkEnet.OnDorroNixConn += new DorroNix.clsCheckEthernet.DorroNixConnHandler(vHandle_Enet_conn_event);
            Program.s_clsIO.OnDorroNixConn += new DorroNix.clsHWIO.DorroNixConnHandler(vHandle_Enet_conn_event);
            Program.s_clsChkEnet.OnDorroNixDoEvents += new DorroNix.clsCheckEthernet.DorroNixDoEventsHandler(vDo_Events);
            Program.s_clsChkEnet.OnDorroNixSts += new DorroNix.clsCheckEthernet.DorroNixStsHandler(vRecord_dorronix_sts);
            Program.s_clsIO.OnDorroNixHwioSts += new DorroNix.clsHWIO.DorroNixHwioStsHandler(vRecord_dorronix_sts);
            Program.s_clsIO.OnDorroNixDoEvents += new DorroNix.clsHWIO.DorroNixDoEventsHandler(vDoEvents_io);

            Program.clsRW.OnMTORWStsReg += new clsMTOReadWrite.MTORWStsRegHandler(vShow_sts_reg);
            m_clsMeasRes.OnMTOMRGrph += new clsMeasResistance.MTOMRGraphHandler(vGraph_MeasRes_data);
            m_clsMeasRes.OnMTOMRRemPress += new clsMeasResistance.MTOMRRemPressHandler(vRemPress);
            Program.clsRW.OnMTORWSetFrmFld += new clsMTOReadWrite.MTORWSetFrmFldHandler(vSet_form_field);

            // The MWA status event is wired only when the model is already known to be MWA at this
            // point.
            if (DorroNix.eMTOModel.MODEL_MWA == Program.s_eMTOModel)
            {
                Program.s_clsMWA.OnMWASts += new DorroNix.clsMWA.MWAStsHandler(vShow_MWA_sts);
            }

            OnMTOData += new MTODataHandler(vShow_MeasRes_data);

            // Copies the simulation mode and action from the command file into the library's
            // shared simulator.
            DorroNix.clsLibMain.s_clsSim.m_iSimulate = m_clsCF.m_iSimulateMode;
            DorroNix.clsLibMain.s_clsSim.m_strAction = m_clsCF.m_strAction;

            // Set up the nominal tap for simulation.
            DorroNix.clsLibMain.s_clsSim.vSet_nom_tap(m_clsCF.m_strTapTestDesc);

            // Passes the vector group to clsXFD, which parsed it earlier when the configuration
            // was read successfully.
            Program.clsXFD.m_strVectorGroup = m_clsCF.m_strVectorGroup;

            if (m_clsCF.m_strHWinding != "")
            {
                // Takes the second character of the winding string as the side number. For
                // example, a string that starts with "H2" gives "2"; an empty string gives "".
                Program.clsXFD.m_strAusHighSideNum = m_clsCF.m_strHWinding.Substring(1, 1);
            }
            else
            {
                Program.clsXFD.m_strAusHighSideNum = "";
            }

            if (m_clsCF.m_strXWinding != "")
            {
                Program.clsXFD.m_strAusLowSideNum = m_clsCF.m_strXWinding.Substring(1, 1);
            }
            else
            {
                Program.clsXFD.m_strAusLowSideNum = "";
            }

            // When the model is still unknown, it is taken from the command file. The MWA checks
            // above have already run with the unknown model, while the MWA block further down sees
            // the new value.
            if (DorroNix.eMTOModel.MODEL_MTO_UNKNOWN == Program.s_eMTOModel)
            {
                Program.s_eMTOModel = m_clsCF.MTOModel;
                Program.s_eMTOType = m_clsCF.MTOType;
            }

            // In a normal window the title is replaced by the localized Measure Resistance text,
            // overriding the "PelroTo" caption set above.
            if (Program.s_clsCfg.m_bNormalWindow)
            {
                Text = Program.s_clsLang.strGet_text(eLanguageID.MEASURE_RESISTANCE);
            }

            m_bAutoDataRecord = Program.s_clsCfg.m_bAutoDataRec;

            // Creates the data file for the command file's tap count. The second argument is 0.
            // The file starts in the not-started state, and its tap list is built from the test
            // sequence and the tap descriptions.
            m_clsDF = new clsDataFile(m_clsCF.m_iNumTaps, 0, Program.s_strCmdDataFilePath);
            m_clsDF.m_clsCF = m_clsCF;
            m_clsDF.m_easStatus = PelroTo.clsDataFile.eActionStatus.NO_ACTION;
            m_clsDF.m_strActionStatus = Program.s_clsLang.strGet_text(eLanguageID.RES_MEAS_NOT_STARTED);
            m_clsDF.vSet_taps(m_clsCF.m_strTapTestSeq, m_clsCF.m_strTapTestDesc);

            // The same break-before-make sensitivity from the configuration is given to all three
            // phase slots.
            m_clsDF.m_uiBreakB4MakeSensitivity1 = Program.s_clsCfg.m_uiBkB4MkTransSens;
            m_clsDF.m_uiBreakB4MakeSensitivity2 = Program.s_clsCfg.m_uiBkB4MkTransSens;
            m_clsDF.m_uiBreakB4MakeSensitivity3 = Program.s_clsCfg.m_uiBkB4MkTransSens;

            m_clsDF.m_strMTOTestVersion = Program.m_strVersion;

            m_clsDF.m_iSeqNum = m_clsCF.m_iSequenceNum;

            Program.clsTD.vSet_transformer_std(m_clsCF.m_strXfrmrStd);
            Program.clsTD.m_strVectorGroup = m_clsCF.m_strVectorGroup;

            // Copies all six connection strings into the data file before the transformer
            // analysis, which takes both the command file and the data file.
            m_clsDF.m_strConnH = m_clsCF.m_strHWinding;
            m_clsDF.m_strConnH1 = m_clsCF.m_strHWinding1;
            m_clsDF.m_strConnH2 = m_clsCF.m_strHWinding2;
            m_clsDF.m_strConnX = m_clsCF.m_strXWinding;
            m_clsDF.m_strConnX1 = m_clsCF.m_strXWinding1;
            m_clsDF.m_strConnX2 = m_clsCF.m_strXWinding2;

            // Fills m_xfmrCfgData. Its m_bHSide and m_bXSide flags decide the tap count and the
            // Quick-test windings below.
            Program.clsTD.vAnalyze_transformer_cfg(m_clsCF, m_clsDF);

            vAdd_test_status("Measure Resistance");

            // The simulator gets the tap count before the count is reduced below.
            DorroNix.clsLibMain.s_clsSim.m_iNumTaps = m_clsDF.m_iNumTaps;

            // set test type - taps, set positions
            // when taps conn not in use, set num taps to zero
            // graph cannot be visible for taps
            // when in Set Positions set numtaps zero for taps side not in use
            if (m_clsDF.m_iNumTaps > 1)
            {
                if (m_clsCF.m_bTapSideH && !Program.clsTD.m_xfmrCfgData.m_bHSide)
                {
                    m_clsCF.m_iNumTaps = 1;
                    m_clsDF.m_iNumTaps = 1;
                }
                else if (!m_clsCF.m_bTapSideH && !Program.clsTD.m_xfmrCfgData.m_bXSide)
                {
                    m_clsCF.m_iNumTaps = 1;
                    m_clsDF.m_iNumTaps = 1;
                }
            }
            // With more than one tap, Repeat and Continue act as previous-tap and next-tap
            // buttons, and the test starts going forward.
            if (m_clsDF.m_iNumTaps > 1)
            {
                m_eTapTestDir = eTapTestDir.TTD_FORWARD;

                btnContinue.Enabled = true;
                btnContinue.Text = Program.s_clsLang.strGet_text(eLanguageID.NEXT_TAP);
                btnRepeat.Enabled = true;
                btnRepeat.Text = Program.s_clsLang.strGet_text(eLanguageID.PREV_TAP);
            }
            // This check uses the command file's count, which the reduction above keeps in step
            // with the data file. With one tap or none, the tap navigation buttons are hidden and
            // disabled.
            if (m_clsCF.m_iNumTaps <= 1)
            {
                btnRepeat.Visible = false;
                btnRepeat.Enabled = false;
                btnContinue.Visible = false;
                btnContinue.Enabled = false;
            }

            vHide_move_res_meas_fields();

            // Both form sizes start at row 1 and tap index 0, and point the m_txt fields at the
            // same designer text boxes. Later code writes results through these m_txt aliases.
            if (!m_bLargeFormSize)
            {
                m_iRow = 1;
                m_iTapIndex = 0;
                m_bGoingToNextTap = true;

                m_txtHNum = txtHNum;
                m_txtHTap = txtHTap;

                m_txtHI = txtHI;
                m_txtRh = txtRh;
                m_txtRh1 = txtRh1;
                m_txtRh2 = txtRh2;
                m_txtRhStability = txtRhStability;
                m_txtHBreakB4Make = txtHBreakB4Make;
                m_txtH1BreakB4Make = txtH1BreakB4Make;
                m_txtH2BreakB4Make = txtH2BreakB4Make;

                m_txtXNum = txtXNum;
                m_txtXTap = txtXTap;

                m_txtXI = txtXI;
                m_txtRx = txtRx;
                m_txtRx1 = txtRx1;
                m_txtRx2 = txtRx2;
                m_txtRxStability = txtRxStability;
                m_txtXBreakB4Make = txtXBreakB4Make;
                m_txtX1BreakB4Make = txtX1BreakB4Make;
                m_txtX2BreakB4Make = txtX2BreakB4Make;
            }
            else
            {
                m_iRow = 1;
                m_iTapIndex = 0;
                m_bGoingToNextTap = true;

                m_txtHNum = txtHNum;
                m_txtHTap = txtHTap;

                m_txtHI = txtHI;
                m_txtRh = txtRh;
                m_txtRh1 = txtRh1;
                m_txtRh2 = txtRh2;
                m_txtRhStability = txtRhStability;
                m_txtHBreakB4Make = txtHBreakB4Make;
                m_txtH1BreakB4Make = txtH1BreakB4Make;
                m_txtH2BreakB4Make = txtH2BreakB4Make;

                m_txtXNum = txtXNum;
                m_txtXTap = txtXTap;

                m_txtXI = txtXI;
                m_txtRx = txtRx;
                m_txtRx1 = txtRx1;
                m_txtRx2 = txtRx2;
                m_txtRxStability = txtRxStability;
                m_txtXBreakB4Make = txtXBreakB4Make;
                m_txtX1BreakB4Make = txtX1BreakB4Make;
                m_txtX2BreakB4Make = txtX2BreakB4Make;
            }

            vDisplay_tap_setting();
            vDisplay_connections();

            // The new data file is written at once. A failure only shows its error message, and
            // start-up continues.
            if (!m_clsDF.bWrite())
            {
                Program.eShowMsgBox(m_clsDF.m_strErr, MMessageBox.eMBMsgType.ERROR, MMessageBox.eMBButtons.OK);
            }

            // Shows the current tap on the tap side. The large form also previews the next one or
            // two taps: with 3 taps at index 0 it fills entries 0, 1 and 2, and with 2 taps only
            // the _1 boxes are filled.
            if (m_clsDF.m_iNumTaps > 0)
            {
                if (m_clsCF.m_bTapSideH)
                {
                    m_txtHNum.Text = m_clsDF.m_clsaTapData[m_iTapIndex].m_iTap.ToString();
                    m_txtHTap.Text = m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc;
                    if (m_bLargeFormSize && (m_clsDF.m_iNumTaps > 1))
                    {
                        txtHNum_1.Text = m_clsDF.m_clsaTapData[m_iTapIndex + 1].m_iTap.ToString();
                        txtHTap_1.Text = m_clsDF.m_clsaTapData[m_iTapIndex + 1].m_strTapDesc;
                        if (m_clsDF.m_iNumTaps > 2)
                        {
                            txtHNum_2.Text = m_clsDF.m_clsaTapData[m_iTapIndex + 2].m_iTap.ToString();
                            txtHTap_2.Text = m_clsDF.m_clsaTapData[m_iTapIndex + 2].m_strTapDesc;
                        }
                    }
                }
                else
                {
                    m_txtXNum.Text = m_clsDF.m_clsaTapData[m_iTapIndex].m_iTap.ToString();
                    m_txtXTap.Text = m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc;
                    if (m_bLargeFormSize && (m_clsDF.m_iNumTaps > 1))
                    {
                        txtXNum_1.Text = m_clsDF.m_clsaTapData[m_iTapIndex + 1].m_iTap.ToString();
                        txtXTap_1.Text = m_clsDF.m_clsaTapData[m_iTapIndex + 1].m_strTapDesc;
                        if (m_clsDF.m_iNumTaps > 2)
                        {
                            txtXNum_2.Text = m_clsDF.m_clsaTapData[m_iTapIndex + 2].m_iTap.ToString();
                            txtXTap_2.Text = m_clsDF.m_clsaTapData[m_iTapIndex + 2].m_strTapDesc;
                        }
                    }
                }
            }

            // Set up windings data.
            // Set up the H side windings (numbers that indicate the connections of the test boards).
            if (m_clsCF.m_strTestType == "Quick")
            {
                // Quick test with only the H side in use: the mask starts at 1 even when
                // m_strHWinding is empty. If the second H winding includes H0, bit 2 is added, so
                // the mask becomes 1 + 2 = 3 and both windings are measured together. m_strTestAsH
                // then joins the two non-neutral winding numbers with a dash.
                m_uHTestWindings = 0;
                m_uaHTestWindings[0] = 0;
                // check to see if the low side doesn't have windings to test and t
                // the high side does
                if ((Program.clsTD.m_xfmrCfgData.m_bHSide) && (!Program.clsTD.m_xfmrCfgData.m_bXSide))
                {
                    m_iNumHWindingsHighlighted = 0;
                    m_uHTestWindings = 1;
                    if (m_clsCF.m_strHWinding != "")
                    {
                        m_uaHTestWindings[0] = 1;
                        m_iNumHWindingsHighlighted++;
                        if (m_clsCF.m_strHWinding.IndexOf("H0") >= 0)
                        {
                            strWinding1 = strGet_non_neutral_winding_num(m_clsCF.m_strHWinding);
                        }
                    }
                    if (m_clsCF.m_strHWinding1 != "")
                    {
                        if (m_clsCF.m_strHWinding1.IndexOf("H0") >= 0)
                        {
                            m_uHTestWindings += 2;
                            m_uaHTestWindings[0] += 2;
                            m_iNumHWindingsHighlighted++;
                            strWinding2 = strGet_non_neutral_winding_num(m_clsCF.m_strHWinding1);

                            clsLog.vLog("Test 2 windings at once on H.");
                            m_b2HWindings = true; // need to highlight two winding at a time
                            m_b2WindingsAtOnce = true;
                            m_strTestAsH = strWinding1 + "-" + strWinding2;
                        }
                        else
                        {
                            // When the second H winding has no neutral, it gets its own slot with
                            // value 2, and the mask stays at 1.
                            m_uaHTestWindings[1] = 2;
                        }
                    }
                }
                // check to see if the high side doesn't have windings to test and
                // the low side does
                else if ((!Program.clsTD.m_xfmrCfgData.m_bHSide) && (Program.clsTD.m_xfmrCfgData.m_bXSide))
                {
                    // The X-only case mirrors the H-only case. The first X winding is always
                    // counted here without an empty check, and a neutral in the second winding
                    // gives a mask of 3 and m_strTestAsX.
                    m_iNumXWindingsHighlighted = 0;
                    m_uXTestWindings = 1;
                    m_uaXTestWindings[0] = 1;
                    m_iNumXWindingsHighlighted = 1;
                    if (m_clsCF.m_strXWinding.IndexOf("X0") >= 0)
                    {
                        strWinding1 = strGet_non_neutral_winding_num(m_clsCF.m_strXWinding);
                    }
                    if (m_clsCF.m_strXWinding1 != "")
                    {
                        if (m_clsCF.m_strXWinding1.IndexOf("X0") >= 0)
                        {
                            m_uXTestWindings += 2;
                            m_uaXTestWindings[0] += 2;
                            m_iNumXWindingsHighlighted++;
                            strWinding2 = strGet_non_neutral_winding_num(m_clsCF.m_strXWinding1);
                            m_b2XWindings = true; // need to highlight two winding at a time
                            m_b2WindingsAtOnce = true;
                            m_strTestAsX = strWinding1 + "-" + strWinding2;
                        }
                        else
                        {
                            m_uaXTestWindings[1] = 2;
                        }
                    }
                }
                else
                // both high side and low side have windings to test
                {
                    // make quick test run more quickly
                    m_uHTestWindings = 1;
                    // When both sides are in use, or neither is, the Quick test measures only the
                    // first winding of each side. Any settings from earlier branches are not
                    // cleared here.
                    m_uaHTestWindings[0] = 1;
                    m_iNumHWindingsHighlighted = 1;

                    m_uXTestWindings = 1;
                    m_uaXTestWindings[0] = 1;
                    m_iNumXWindingsHighlighted = 1;
                }
            }
            else if ((m_clsCF.m_strTestType == "CT") || (m_clsCF.m_strTestType == "PT"))
            {
                // CT and PT tests measure a single winding: the H side when m_strHWinding is set,
                // otherwise the X side.
                if (m_clsCF.m_strHWinding != "")
                {
                    m_iNumHWindingsHighlighted = 1;
                    m_uHTestWindings = 1;
                    m_uaHTestWindings[0] = 1;
                }
                else
                {
                    m_iNumXWindingsHighlighted = 1;
                    m_uXTestWindings = 1;
                    m_uaXTestWindings[0] = 1;
                }

                // for 100 amp mode set current to max setting at end of test
                // Because we do not know if there is a current setting for CT and 
                // devices fixedCurrent = -1 for this mode and so 100 amp mode will not
                // be set.  We need to do this to prevent damage to device as 40 amp conn
                // will be present at the end of the test causing the MTO device to smoke.

                if (DorroNix.clsMConvert.fConvert_to_single_US(Program.s_clsCfg.m_strCurrentLevel) >= 5.0f)
                {
                    // Any level of 5.0 or more is rewritten to exactly 5.0 in the configuration
                    // and the command file. The current button caption is then refreshed.
                    Program.s_clsCfg.m_strCurrentLevel = "5.0"; // so that user can tell current is set to max
                    Program.s_clsCfg.m_fMaxCurrent = 5.0f;
                    m_clsCF.m_fMaxCurrent = Program.s_clsCfg.m_fMaxCurrent;
                    m_clsCF.m_bSettHaveMaxCurrent = true;
                    SetPropText(Program.clsFnc.strGet_title_current(), btnCurrent);
                }

            }
            else if (m_clsCF.m_strTestType == "Full")
            {
                // Single-phase and VREG groups each test only the first winding on each side that
                // has one.
                if (Program.clsXFD.bIs_single_phase(m_clsCF.m_strVectorGroup))
                {
                    if (m_clsCF.m_strHWinding != "")
                    {
                        m_uaHTestWindings[0] = 1;
                        m_uHTestWindings = 1;
                        m_iNumHWindingsHighlighted = 1;
                    }
                    if (m_clsCF.m_strXWinding != "")
                    {
                        m_uaXTestWindings[0] = 1;
                        m_uXTestWindings = 1;
                        m_iNumXWindingsHighlighted = 1;
                    }
                }
                else if (m_clsCF.m_strVectorGroup == "VREG")
                {
                    // VREG
                    clsLog.vLog("VReg: test as 1 phase transformer");
                    if (m_clsCF.m_strHWinding != "")
                    {
                        m_iNumHWindingsHighlighted = 1;
                        m_uHTestWindings = 1;
                        m_uaHTestWindings[0] = 1;
                    }
                    if (m_clsCF.m_strXWinding != "")
                    {
                        m_iNumXWindingsHighlighted = 1;
                        m_uXTestWindings = 1;
                        m_uaXTestWindings[0] = 1;
                    }
                }
                else
                {
                    // For other groups, each non-empty winding string sets its own slot to 1, 2 or
                    // 4. The overall mask takes the value of the first non-empty one. For example,
                    // with only the second and third H windings set, the slots are 0, 2, 4 and the
                    // mask is 2. The YN and non-YN branches make the same assignments for H, and
                    // again for X.
                    if (Program.clsXFD.m_bYNPrimary)
                    {
                        m_uHTestWindings = 0;
                        m_uaHTestWindings[0] = 0;
                        m_uaHTestWindings[1] = 0;
                        m_uaHTestWindings[2] = 0;
                        if (m_clsCF.m_strHWinding != "")
                        {
                            if (m_uHTestWindings == 0)
                                m_uHTestWindings = 1;

                            m_uaHTestWindings[0] = 1;
                        }
                        if (m_clsCF.m_strHWinding1 != "")
                        {
                            if (m_uHTestWindings == 0)
                                m_uHTestWindings = 2;

                            m_uaHTestWindings[1] = 2;
                        }
                        if (m_clsCF.m_strHWinding2 != "")
                        {
                            if (m_uHTestWindings == 0)
                                m_uHTestWindings = 4;
                            m_uaHTestWindings[2] = 4;
                        }
                    }
                    else
                    {
                        m_uHTestWindings = 0;
                        m_uaHTestWindings[0] = 0;
                        m_uaHTestWindings[1] = 0;
                        m_uaHTestWindings[2] = 0;
                        if (m_clsCF.m_strHWinding != "")
                        {
                            if (m_uHTestWindings == 0)
                                m_uHTestWindings = 1;

                            m_uaHTestWindings[0] = 1;
                        }
                        if (m_clsCF.m_strHWinding1 != "")
                        {
                            if (m_uHTestWindings == 0)
                                m_uHTestWindings = 2;

                            m_uaHTestWindings[1] = 2;
                        }
                        if (m_clsCF.m_strHWinding2 != "")
                        {
                            if (m_uHTestWindings == 0)
                                m_uHTestWindings = 4;

                            m_uaHTestWindings[2] = 4;
                        }
                    }

                    if (Program.clsXFD.m_bYNSecondary || Program.clsXFD.m_bYNTertiary)
                    {
                        m_uXTestWindings = 0;
                        m_uaXTestWindings[0] = 0;
                        m_uaXTestWindings[1] = 0;
                        m_uaXTestWindings[2] = 0;
                        if (m_clsCF.m_strXWinding != "")
                        {
                            if (m_uXTestWindings == 0)
                                m_uXTestWindings = 1;

                            m_uaXTestWindings[0] = 1;
                        }
                        if (m_clsCF.m_strXWinding1 != "")
                        {
                            if (m_uXTestWindings == 0)
                                m_uXTestWindings = 2;
                            m_uaXTestWindings[1] = 2;
                        }
                        if (m_clsCF.m_strXWinding2 != "")
                        {
                            if (m_uXTestWindings == 0)
                                m_uXTestWindings = 4;
                            m_uaXTestWindings[2] = 4;
                        }
                    }
                    else
                    {
                        m_uXTestWindings = 0;
                        m_uaXTestWindings[0] = 0;
                        m_uaXTestWindings[1] = 0;
                        m_uaXTestWindings[2] = 0;
                        if (m_clsCF.m_strXWinding != "")
                        {
                            if (m_uXTestWindings == 0)
                                m_uXTestWindings = 1;

                            m_uaXTestWindings[0] = 1;
                        }
                        if (m_clsCF.m_strXWinding1 != "")
                        {
                            if (m_uXTestWindings == 0)
                                m_uXTestWindings = 2;

                            m_uaXTestWindings[1] = 2;
                        }
                        if (m_clsCF.m_strXWinding2 != "")
                        {
                            if (m_uXTestWindings == 0)
                                m_uXTestWindings = 4;

                            m_uaXTestWindings[2] = 4;
                        }
                    }

                }
            }

            // Set up windings data.
            // Set up the H side windings (numbers that indicate the connections of the test boards).
            if (DorroNix.eMTOModel.MODEL_MWA == Program.s_eMTOModel)
            {
                // On the MWA model with windings on both sides, the two-at-once settings and the
                // earlier masks are cleared and rebuilt. The slots run from the third to the
                // first, so the lowest-numbered non-empty winding sets the final mask and test
                // part. For example, with only the second and third X windings set, the slots are
                // 0, 2, 4, the mask is 2 and m_iTestPartX is 2.
                if ((m_clsCF.m_strHWinding != "") || (m_clsCF.m_strHWinding1 != "") || (m_clsCF.m_strHWinding2 != ""))
                {
                    // ok there is something on H

                    if ((m_clsCF.m_strXWinding != "") || (m_clsCF.m_strXWinding1 != "") || (m_clsCF.m_strXWinding2 != ""))
                    {
                        m_b2HWindings = false;
                        m_b2XWindings = false;
                        m_b2WindingsAtOnce = false;

                        m_uHTestWindings = 0;
                        m_uaHTestWindings[0] = 0;
                        m_uaHTestWindings[1] = 0;
                        m_uaHTestWindings[2] = 0;
                        m_iNumHWindingsHighlighted = 0;
                        m_iTestPartH = 0;
                        if (m_clsCF.m_strHWinding2 != "")
                        {
                            m_uHTestWindings = 4;
                            m_iTestPartH = 3;
                            m_uaHTestWindings[2] = 4;
                        }
                        if (m_clsCF.m_strHWinding1 != "")
                        {
                            m_uHTestWindings = 2;
                            m_iTestPartH = 2;
                            m_uaHTestWindings[1] = 2;
                        }
                        if (m_clsCF.m_strHWinding != "")
                        {
                            m_uHTestWindings = 1;
                            m_iTestPartH = 1;
                            m_uaHTestWindings[0] = 1;
                        }

                        m_uXTestWindings = 0;
                        m_uaXTestWindings[0] = 0;
                        m_uaXTestWindings[1] = 0;
                        m_uaXTestWindings[2] = 0;
                        m_iNumXWindingsHighlighted = 0;
                        m_iTestPartX = 0;

                        if (m_clsCF.m_strXWinding2 != "")
                        {
                            m_iTestPartX = 3;
                            m_uXTestWindings = 4;
                            m_uaXTestWindings[2] = 4;
                        }
                        if (m_clsCF.m_strXWinding1 != "")
                        {
                            m_uXTestWindings = 2;
                            m_iTestPartX = 2;
                            m_uaXTestWindings[1] = 2;
                        }
                        if (m_clsCF.m_strXWinding != "")
                        {
                            m_uXTestWindings = 1;
                            m_iTestPartX = 1;
                            m_uaXTestWindings[0] = 1;
                        }
                        m_strTestAsX = "";
                        m_strTestAsH = "";
                    }
                }
            }

            // A non-empty first winding always sets test part 1, whatever the branches above
            // chose.
            if (m_clsCF.m_strHWinding != "")
                m_iTestPartH = 1;
            if (m_clsCF.m_strXWinding != "")
                m_iTestPartX = 1;

            // Test part 3 is used for the second winding only when two windings on that side are
            // measured at once.
            if (m_b2HWindings)
            {
                m_iTestPartWinding2H = 3;
            }
            if (m_b2XWindings)
            {
                m_iTestPartWinding2X = 3;
            }
            // Second-winding and whole-side first-resistance flags start as already obtained when
            // that winding or side is not tested. This holds when there is no two-at-once pairing
            // or the mask is 0, while m_bGotAllFirstResistances always starts false.
            if (!m_b2HWindings)
            {
                m_bGotFirstResistanceHWinding2 = true;
            }
            if (!m_b2XWindings)
            {
                m_bGotFirstResistanceXWinding2 = true;
            }
            if (0 == m_uXTestWindings)
            {
                m_bGotFirstResistanceX = true;
            }
            if (0 == m_uHTestWindings)
            {
                m_bGotFirstResistanceH = true;
            }
            m_bGotAllFirstResistances = false;

            // Title, current control and column highlighting run only after the masks and flags
            // above are final.
            vDisplay_title();

            vSetup_current_control_level();

            // The measurement object gets copies of the final two-winding flags. They must be
            // assigned after every branch above that may change them.
            m_clsMeasRes.m_b2HWindings = m_b2HWindings;
            m_clsMeasRes.m_b2XWindings = m_b2XWindings;
            m_clsMeasRes.m_b2WindingsAtOnce = m_b2WindingsAtOnce;

            vHighlight_test_column();

            m_bHaveNextTestPart = false;

            m_clsTestSetup.vAdd();

            // Simulation mode 6 draws the tap graph even for one tap. Otherwise the graph is set
            // up only for multi-tap tests.
            if (6 == m_clsCF.m_iSimulateMode)
            {
                vDraw_tap_graph();
            }
            else if (m_clsDF.m_iNumTaps > 1)
            {
                vSetup_graph();
            }

            // Automatic data recording, copied from the configuration above, is turned off for
            // multi-tap tests.
            if (m_clsCF.m_iNumTaps > 1)
                m_bAutoDataRecord = false;

            // Marks language loading as finished before the initialize thread starts.
            Program.s_clsLang.Initializing = false;

            // InitializeThreadProc is started last, on a separate thread, after all the form state
            // above has been set.
            m_InitializeThread = new System.Threading.Thread(new System.Threading.ThreadStart(InitializeThreadProc));
            m_InitializeThread.Start();
        }

        private void frmExtTest_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Every key goes to vProcess_keystroke and is marked handled.
            vProcess_keystroke(e.KeyCode);
            e.Handled = true;
        }

        void vRun_thread()
        {
            // Sets the cancel button to read Abort or Stop, according to s_bUseStop, before the
            // measurement thread starts.
            if (!Program.s_bUseStop)
            {
                SetPropText(Program.s_clsLang.strGet_text(eLanguageID.ABORT), btnCancelTest);
            }
            else
            {
                SetPropText(Program.s_clsLang.strGet_text(eLanguageID.STOP), btnCancelTest);
            }

            // Each call starts a new named thread running ResistanceThreadProc and keeps it in
            // m_ResistanceThread.
            m_ResistanceThread = new System.Threading.Thread(new System.Threading.ThreadStart(ResistanceThreadProc));
            m_ResistanceThread.Name = "Resistance thread";
            m_ResistanceThread.Start();

        }

        void vRun_idle_thread()
        {
            // A new idle thread starts when there is none, or when the stored one is not in the
            // Running state and m_bIdle is false. A thread blocked in a wait reports WaitSleepJoin
            // rather than Running, so m_bIdle keeps a second idle thread from starting in that
            // case.
            if (null == m_IdleThread || (System.Threading.ThreadState.Running != m_IdleThread.ThreadState && !m_bIdle))
            {
                clsLog.vLog("vRun_idle_thread: Start idle thread.");

                // m_bIdle is set before Start, so a call arriving while the thread is starting
                // does not create another one.
                m_bIdle = true;
                m_IdleThread = new System.Threading.Thread(new System.Threading.ThreadStart(IdleThreadProc));
                m_IdleThread.Start();
            }
        }
    }
}
