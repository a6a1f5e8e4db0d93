/*
 * Turns measurement-engine events into what the external-test form shows and keeps. Three status
 * handlers all forward to vDisplay_status, which maps each status code to localized text,
 * sometimes with a tap suffix, and updates the status areas through vDisplay_form_data.
 * vShow_MeasRes_data routes each incoming value by data type, model and winding flags into the
 * current tap's record in m_clsDF.m_clsaTapData, and shows or graphs it. Both paths rely on shared
 * form state: m_iTapIndex, the m_iTestPart* counters and the winding flags. These must describe
 * the step in progress before an event arrives.
 */
using System.Windows.Forms;
using DorroNix;



namespace PelroTo
{
	/// <summary>
	/// Summary description for frmExtTest.
	/// </summary>
	public partial class frmExtTest : System.Windows.Forms.Form
	{
        /// <summary>
        /// Shares one display path with the read/write and measured-result status handlers below:
        /// only the status code in the event args is used, and the sender is ignored.
        /// </summary>
        public void vShow_fnc_exttest_status(object obj, MTOFncExtTestStsEventArgs e)
        {
            vDisplay_status(e.m_eStsMsg);
        }
        /// <summary>
        /// Same forwarding as the functional handler. Status text looks the same whichever
        /// external-test event source raised it.
        /// </summary>
        public void vShow_rw_exttest_status(object obj, MTORWExtTestStsEventArgs e)
        {
            vDisplay_status(e.m_eStsMsg);
        }
        /// <summary>
        /// Forwards measured-result status codes to the same switch, so one status can come from
        /// any of the three event sources.
        /// </summary>
        public void vShow_MeasRes_status(object obj, MTOMRStsEventArgs e)
        {
            vDisplay_status(e.m_eStsMsg);
        }
        /// <summary>
        /// Builds the localized status text for one status code and writes it to the form. Some
        /// codes also record m_eStatusMsgState or add a line to the test status log. Codes not
        /// listed fall to the default and change nothing. Any case that appends a tap description
        /// reads m_clsDF.m_clsaTapData[m_iTapIndex]. So whenever m_clsDF.m_iNumTaps is above zero,
        /// m_iTapIndex must be a valid index into that array.
        /// </summary>
        public void vDisplay_status(eStatusMsgs eStsMsg)
        {
            switch (eStsMsg)
            {
                case eStatusMsgs.SM_CLEAR:
                    // Clearing writes an empty string tagged MRD_STATUS only. Text previously
                    // shown under MRD_STATUS_TEST is not cleared here.
                    vDisplay_form_data("", eMTODataType.MRD_STATUS);
                    break;
                case eStatusMsgs.SM_SETUP_H:
                    vAdd_test_status("Starting test, charging.");
                    // strMsg is declared inside this case but is in scope for the whole switch
                    // block, which is why the later cases assign it without declaring it. Each
                    // case assigns it before reading, so no value carries over between calls.
                    string strMsg = Program.s_clsLang.strGet_text(eLanguageID.CHARGING);
                    // The tap suffix is added only when the transformer has taps. With m_iNumTaps
                    // at zero, the bare charging text is shown.
                    if (m_clsDF.m_iNumTaps > 0)
                    {
                        // The side being tapped decides which part counter gates the suffix. With
                        // taps on H, the suffix needs m_iTestPartH above zero; otherwise it needs
                        // m_iTestPartX above zero.
                        if (m_clsCF.m_bTapSideH == true)
                        {
                            if (m_iTestPartH > 0)
                            {
                                // Appends a suffix in the form " (<TAP text> <tap description>)".
                                // For example, if the texts were "Charging" and "Tap" and the
                                // description were "5R", the result would be "Charging (Tap 5R)".
                                strMsg += " (" + Program.s_clsLang.strGet_text(eLanguageID.TAP) + " " + m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc + ")";
                            }
                        }
                        else
                        {
                            if (m_iTestPartX > 0)
                            {
                                strMsg += " (" + Program.s_clsLang.strGet_text(eLanguageID.TAP) + " " + m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc + ")";
                            }
                        }
                    }
                    // Charging text goes to the MRD_STATUS_TEST area, not the MRD_STATUS area used
                    // by clear, connecting and test-lamp messages.
                    vDisplay_form_data(strMsg, eMTODataType.MRD_STATUS_TEST);
                    break;
                // Unlike the H setup case, the X setup case does not check m_iTestPartX: the
                // suffix is added whenever the transformer has taps and the tap side is not H.
                case eStatusMsgs.SM_SETUP_X:
                    vAdd_test_status("Starting test, charging.");
                    strMsg = Program.s_clsLang.strGet_text(eLanguageID.CHARGING);
                    if (m_clsDF.m_iNumTaps > 0 && m_clsCF.m_bTapSideH == false)
                    {
                        strMsg += " (" + Program.s_clsLang.strGet_text(eLanguageID.TAP) + " " + m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc + ")";
                    }
                    vDisplay_form_data(strMsg, eMTODataType.MRD_STATUS_TEST);
                    break;
                // Plain message with no tap suffix and no state change. Only the text and its
                // target area differ between this case and the next few.
                case eStatusMsgs.SM_TURN_OFF_VICOR:
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.TURN_OFF_VICOR), eMTODataType.MRD_STATUS_TEST);
                    break;
                case eStatusMsgs.SM_TURN_OFF_TEST_LAMP:
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.TURN_OFF_TST_LMP), eMTODataType.MRD_STATUS);
                    break;
                case eStatusMsgs.SM_DISCHARGE:
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.DISCHARGING), eMTODataType.MRD_STATUS_TEST);
                    break;
                case eStatusMsgs.SM_CHARGING:
                    // Charging, testing and wait-for-stable are the only codes that record
                    // themselves in m_eStatusMsgState. The setup codes show the same charging text
                    // but leave that state unchanged.
                    m_eStatusMsgState = eStatusMsgs.SM_CHARGING;
                    vAdd_test_status("Starting test, charging.");
                    // Same tap-suffix rules as SM_SETUP_H: H side gated on m_iTestPartH, otherwise
                    // on m_iTestPartX.
                    strMsg = Program.s_clsLang.strGet_text(eLanguageID.CHARGING);
                    if (m_clsDF.m_iNumTaps > 0)
                    {
                        if (m_clsCF.m_bTapSideH == true)
                        {
                            if (m_iTestPartH > 0)
                            {
                                strMsg += " (" + Program.s_clsLang.strGet_text(eLanguageID.TAP) + " " + m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc + ")";
                            }
                        }
                        else
                        {
                            if (m_iTestPartX > 0)
                            {
                                strMsg += " (" + Program.s_clsLang.strGet_text(eLanguageID.TAP) + " " + m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc + ")";
                            }
                        }
                    }
                    vDisplay_form_data(strMsg, eMTODataType.MRD_STATUS_TEST);
                    break;
                case eStatusMsgs.SM_TESTING:
                    // Recorded before building the message, so m_eStatusMsgState reads SM_TESTING
                    // from this point even though the text is stored in a field rather than a
                    // local.
                    m_eStatusMsgState = eStatusMsgs.SM_TESTING;
                    vAdd_test_status("Starting test.");
                    // The measuring text is kept in the field m_strMeasResisStsMsg, not in strMsg,
                    // so it outlives this call. It is rebuilt from scratch each time SM_TESTING
                    // arrives, so suffixes never stack.
                    m_strMeasResisStsMsg = Program.s_clsLang.strGet_text(eLanguageID.MEASURING_RESISTANCE);
                    if (m_clsDF.m_iNumTaps > 0)
                    {
                        if (m_clsCF.m_bTapSideH == true)
                        {
                            if (m_iTestPartH > 0)
                            {
                                m_strMeasResisStsMsg += " (" + Program.s_clsLang.strGet_text(eLanguageID.TAP) + " " + m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc + ")";
                            }
                        }
                        else
                        {
                            if (m_iTestPartX > 0)
                            {
                                m_strMeasResisStsMsg += " (" + Program.s_clsLang.strGet_text(eLanguageID.TAP) + " " + m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc + ")";
                            }
                        }
                    }
                    // With automatic data recording on, the first tap of a phase on a multi-tap
                    // unit stores a two-line notice joined by "\n". This check reads
                    // m_clsCF.m_iNumTaps, while the suffix logic above reads m_clsDF.m_iNumTaps.
                    // The notice is only assigned here, never cleared.
                    if (Program.s_clsCfg.m_bAutoDataRec == true)
                    {
                        if (m_clsCF.m_iNumTaps > 1 && m_bFirstTapOfPhase == true)
                        {
                            m_strAutoDataRecordDisabled = Program.s_clsLang.strGet_text(eLanguageID.AUTO_DATA_RECORD_DISABLED_FIRST_TAP) + "\n" + Program.s_clsLang.strGet_text(eLanguageID.SEE_MANUAL);
                        }
                    }
                    vDisplay_form_data(m_strMeasResisStsMsg, eMTODataType.MRD_STATUS_TEST);
                    break;
                case eStatusMsgs.SM_CONNECTING:
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.CONNECTING), eMTODataType.MRD_STATUS);
                    break;
                case eStatusMsgs.SM_MONITOR_TAP_TRANS:
                    strMsg = Program.s_clsLang.strGet_text(eLanguageID.MONITORING_TAP_TRANSITION);
                    // The from–to range is shown only when the transformer has taps and the two
                    // tap strings differ. For example, from "4" to "5" gives "<text> (4 - 5)",
                    // while "4" to "4" shows the text alone.
                    if (m_clsDF.m_iNumTaps > 0 && m_strFromTap != m_strToTap)
                    {
                        strMsg += " (" + m_strFromTap + " - " + m_strToTap + ")";
                    }
                    vDisplay_form_data(strMsg, eMTODataType.MRD_STATUS_TEST);
                    break;
                case eStatusMsgs.SM_WAITING_FOR_TEST:
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.WAITING_FOR_TEST), eMTODataType.MRD_STATUS_TEST);
                    break;
                case eStatusMsgs.SM_WAIT_FOR_STABLE:
                    // The state is set before the status log line and the screen text, the same
                    // order as the charging and testing cases.
                    m_eStatusMsgState = eStatusMsgs.SM_WAIT_FOR_STABLE;
                    vAdd_test_status("Waiting for stabilization.");
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.WAIT_FOR_STABLE), eMTODataType.MRD_STATUS_TEST);
                    break;
                default:
                    break;
            }//switch

        }//vDisplay_status
        /// <summary>
        /// Maps the engine's button requests onto this form's buttons. FP_ENABLE_ABORT drives
        /// btnCancelTest and FP_ENABLE_TEST drives btnTest, both as FP_ENABLE with the event's
        /// m_bSet and m_iValue passed through unchanged. Any other property in the event is
        /// ignored.
        /// </summary>
        public void vSet_prop_event(object obj, MTOMRPropEventArgs e)
        {
            if (e.m_eProp == eControlProp.FP_ENABLE_ABORT)
            {
                SetProp(e.m_bSet, e.m_iValue, eControlProp.FP_ENABLE, btnCancelTest);
            }
            else if (e.m_eProp == eControlProp.FP_ENABLE_TEST)
            {
                SetProp(e.m_bSet, e.m_iValue, eControlProp.FP_ENABLE, btnTest);
            }
        }
        /// <summary>
        /// Handles one measured value per call and chooses by data type. Current is scaled in
        /// simulation, range-checked and stored for each active test part. Resistances go to
        /// vCalc_display_resistance and vSave_graph_data. Stability values are formatted, stored in
        /// the settled slots and may trigger vGraph_data. Voltages are only stored. After the
        /// switch, it checks once whether all four first resistances have arrived, then shows any
        /// text prepared in the switch.
        /// </summary>
        public void vShow_MeasRes_data(object obj, MTODataEventArgs e)
        {
            // TextBoxObj is only a marker and is never written to. A non-null value at the end
            // means strData should be shown through vDisplay_form_data under the event's data
            // type. Cases that leave it null either display their own text or display nothing
            // here.
            System.Windows.Forms.TextBox TextBoxObj = null;
            string strData = "";
            switch (e.m_eDataType)
            {
                case eMTODataType.MRD_I:
                    double dData = e.m_dData;
                    if (clsLibMain.s_clsSim.m_iSimulate != 0)
                    {
                        if (m_clsMeasRes.m_eTestState == eStatusMsgs.SM_TESTING)
                        {
                            clsMMath.eMeasurementUnits eUnits = clsMMath.eGet_I_units(Program.s_clsIO.m_uIControl);
                            if (eUnits == clsMMath.eMeasurementUnits.MICRO_OHMS)
                            {
                                dData = dData / 1000000;
                            }
                            else if (eUnits == clsMMath.eMeasurementUnits.MILLI_OHMS)
                            {
                                dData = dData / 1000;
                            }
                            else if (eUnits == clsMMath.eMeasurementUnits.MILLI_AMPS)
                            {
                                dData = dData / 1000;
                            }
                        }
                    }
                    // Values outside 0 to 100 inclusive, such as 150 or -1, are neither stored nor
                    // formatted. TextBoxObj stays null and strData stays empty, so nothing is
                    // displayed for that reading.
                    if (dData <= 100.0 && dData >= 0)
                    {
                        TextBoxObj = m_txtHI;
                        clsMMath.eMeasurementUnits eUnits = clsMMath.eGet_I_units(Program.s_clsIO.m_uIControl);
                        // Currents are stored only while resistance is being measured. Otherwise
                        // the in-range value is still formatted, but no tap data changes.
                        if (m_clsMeasRes.m_bMeasureResistance == true)
                        {
                            // Each part counter picks a slot: 1 goes to the base field, 2 to the
                            // "1" field, and any other non-zero value, not just 3, to the "2"
                            // field. A zero counter stores nothing.
                            if (m_iTestPartH != 0)
                            {
                                if (m_iTestPartH == 1)
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dCurrentH = dData;
                                }
                                else if (m_iTestPartH == 2)
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dCurrentH1 = dData;
                                }
                                else 
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dCurrentH2 = dData;
                                }
                            }
                            if (m_iTestPartX != 0)
                            {
                                if (m_iTestPartX == 1)
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dCurrentX = dData;
                                }
                                else if (m_iTestPartX == 2)
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dCurrentX1 = dData;
                                }
                                else
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dCurrentX2 = dData;
                                }
                            }
                            // The second-winding counters write into the same H and X current
                            // fields as the primary counters. If both an H counter and the
                            // winding-2 H counter are non-zero, the same current lands in the slot
                            // each one selects.
                            if (m_iTestPartWinding2H != 0)
                            {
                                if (m_iTestPartWinding2H == 1)
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dCurrentH = dData;
                                }
                                else if (m_iTestPartWinding2H == 2)
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dCurrentH1 = dData;
                                }
                                else
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dCurrentH2 = dData;
                                }
                            }
                            if (m_iTestPartWinding2X != 0)
                            {
                                if (m_iTestPartWinding2X == 1)
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dCurrentX = dData;
                                }
                                else if (m_iTestPartWinding2X == 2)
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dCurrentX1 = dData;
                                }
                                else
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_dCurrentX2 = dData;
                                }
                            }
                        }
                        strData = clsMMath.strFmt_value(dData, eUnits);
                    }
                    break;
                case eMTODataType.MRD_RH:
                    // On MODEL_MTO_250 with m_b2XWindings set, an RH reading is handled as X data.
                    // It is displayed as MRD_RX, graphed with m_iTestPartX, and marks the X
                    // winding-2 first resistance as received rather than H.
                    if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                    {
                        if (m_b2XWindings == true)
                        {
                            vCalc_display_resistance(eMTODataType.MRD_RX, e.m_dData);
                            vSave_graph_data(e.m_dData, m_iTestPartX, eMTODataType.MRD_RX);
                            m_bGotFirstResistanceXWinding2 = true;
                        }
                        else
                        {
                            vCalc_display_resistance(eMTODataType.MRD_RH, e.m_dData);
                            vSave_graph_data(e.m_dData, m_iTestPartH, e.m_eDataType);
                            m_bGotFirstResistanceH = true;
                        }
                    }
                    else
                    {
                        // Every other model, or MTO_250 without two X windings, treats the reading
                        // as the H winding. It graphs under the original data type and marks the
                        // first H resistance as received.
                        vCalc_display_resistance(eMTODataType.MRD_RH, e.m_dData);
                        vSave_graph_data(e.m_dData, m_iTestPartH, e.m_eDataType);
                        m_bGotFirstResistanceH = true;
                    }
                    break;
                // Second H winding resistance has no model branching. It is graphed against the
                // winding-2 H part counter.
                case eMTODataType.MRD_RH_WINDING_2:
                    vCalc_display_resistance(eMTODataType.MRD_RH_WINDING_2, e.m_dData);
                    vSave_graph_data(e.m_dData, m_iTestPartWinding2H, e.m_eDataType);
                    m_bGotFirstResistanceHWinding2 = true;
                    break;
                case eMTODataType.MRD_EXT_RH_SETTLE:
                case eMTODataType.MRD_EXT_RH_SETTLED:
                case eMTODataType.MRD_EXT_RH_NOT_SETTLED:
                    // The first argument of strFmt_stability is true for the H family and false
                    // for the X family below. The formatted text is shown at the end because
                    // TextBoxObj is set on every path of this case.
                    strData = strFmt_stability(true, e.m_dData, e.m_strData);
                    // MTO_250 with two X windings shows H stability in the X box and stores it in
                    // the X settled data.
                    if(Program.s_eMTOModel == eMTOModel.MODEL_MTO_250 && m_b2XWindings == true)
                    {
                        TextBoxObj = m_txtRxStability;
                        // Part counters 1 to 3 pick settled slots 1 to 3. Any other value stores
                        // nothing, but the text is still displayed.
                        if (m_iTestPartX == 1)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled1 = e.m_dData;
                        }
                        else if (m_iTestPartX == 2)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled2 = e.m_dData;
                        }
                        else if (m_iTestPartX == 3)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled3 = e.m_dData;
                        }
                        // Graphing runs only on the SETTLED variant, and only when taps are on the
                        // same side the value was stored for. On this path that is X, so the tap
                        // side must not be H.
                        if (e.m_eDataType == eMTODataType.MRD_EXT_RH_SETTLED && m_clsCF.m_bTapSideH == false)
                        {
                            vGraph_data();
                        }
                    }
                    else
                    {
                        TextBoxObj = m_txtRhStability;
                        if (m_iTestPartH == 1)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDH.m_dSettled1 = e.m_dData;
                        }
                        else if (m_iTestPartH == 2)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDH.m_dSettled2 = e.m_dData;
                        }
                        else if (m_iTestPartH == 3)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDH.m_dSettled3 = e.m_dData;
                        }
                        // With two H windings, the winding-2 counter writes into the same
                        // m_structSDH slots. When both counters are set, two slots can receive the
                        // same value.
                        if(m_b2HWindings == true)
                        {
                            if (m_iTestPartWinding2H == 1)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDH.m_dSettled1 = e.m_dData;
                            }
                            else if (m_iTestPartWinding2H == 2)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDH.m_dSettled2 = e.m_dData;
                            }
                            else if (m_iTestPartWinding2H == 3)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDH.m_dSettled3 = e.m_dData;
                            }
                        }
                        // The graph updates once the H reading has settled, but only when taps are
                        // on the H side. SETTLE and NOT_SETTLED readings update the stored value
                        // and the text but never the graph.
                        if (e.m_eDataType == eMTODataType.MRD_EXT_RH_SETTLED && m_clsCF.m_bTapSideH == true)
                        {
                            vGraph_data();
                        }
                    }
                    break;
                case eMTODataType.MRD_VH:
                    // On MTO_250 with two X windings, VH readings are stored in the X voltage
                    // fields using m_iTestPartX. Otherwise they go to the H fields by
                    // m_iTestPartH. Unlike current, only counter values 1, 2 and 3 store anything.
                    if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                    {
                        if (m_b2XWindings == true)
                        {
                            if (m_iTestPartX == 1)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX = e.m_dData;
                            }
                            else if (m_iTestPartX == 2)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX1 = e.m_dData;
                            }
                            else if (m_iTestPartX == 3)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX2 = e.m_dData;
                            }
                        }
                        else
                        {
                            if (m_iTestPartH == 1)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVH = e.m_dData;
                            }
                            else if (m_iTestPartH == 2)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVH1 = e.m_dData;
                            }
                            else if (m_iTestPartH == 3)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVH2 = e.m_dData;
                            }
                        }
                    }
                    else
                    {
                        if (m_iTestPartH == 1)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_dVH = e.m_dData;
                        }
                        else if (m_iTestPartH == 2)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_dVH1 = e.m_dData;
                        }
                        else if (m_iTestPartH == 3)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_dVH2 = e.m_dData;
                        }
                    }
                    break;
                // Second H winding voltages share the VH, VH1 and VH2 fields with the primary H
                // winding, and the slot is chosen by the winding-2 counter.
                case eMTODataType.MRD_VH_WINDING_2:
                    if (m_iTestPartWinding2H == 1)
                    {
                        m_clsDF.m_clsaTapData[m_iTapIndex].m_dVH = e.m_dData;
                    }
                    else if (m_iTestPartWinding2H == 2)
                    {
                        m_clsDF.m_clsaTapData[m_iTapIndex].m_dVH1 = e.m_dData;
                    }
                    else if (m_iTestPartWinding2H == 3)
                    {
                        m_clsDF.m_clsaTapData[m_iTapIndex].m_dVH2 = e.m_dData;
                    }
                    break;
                case eMTODataType.MRD_RX:
                    // On MTO_250 the X resistance event is redirected by winding flags. Two H
                    // windings take priority and route it as the second H winding. Otherwise two X
                    // windings route it as the second X winding. The two-X path sets
                    // m_bGotFirstResistanceX, not the winding-2 X flag.
                    if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                    {
                        if (m_b2HWindings == true)
                        {
                            vCalc_display_resistance(eMTODataType.MRD_RH_WINDING_2, e.m_dData);
                            vSave_graph_data(e.m_dData, m_iTestPartWinding2H, eMTODataType.MRD_RH_WINDING_2);
                            m_bGotFirstResistanceHWinding2 = true;
                        }
                        else if(m_b2XWindings == true)
                        {
                                vCalc_display_resistance(eMTODataType.MRD_RX_WINDING_2, e.m_dData);
                                vSave_graph_data(e.m_dData, m_iTestPartWinding2X, eMTODataType.MRD_RX_WINDING_2);
                                m_bGotFirstResistanceX = true;
                        }
                        else
                        {
                            vCalc_display_resistance(eMTODataType.MRD_RX, e.m_dData);
                            vSave_graph_data(e.m_dData, m_iTestPartX, e.m_eDataType);
                            m_bGotFirstResistanceX = true;
                        }
                    }
                    else
                    {
                        // Other models always treat the reading as the first X winding.
                        vCalc_display_resistance(eMTODataType.MRD_RX, e.m_dData);
                        vSave_graph_data(e.m_dData, m_iTestPartX, e.m_eDataType);
                        m_bGotFirstResistanceX = true;
                    }
                    break;
                // Second X winding resistance marks its own first-reading flag, one of the four
                // checked after the switch.
                case eMTODataType.MRD_RX_WINDING_2:
                    vCalc_display_resistance(eMTODataType.MRD_RX_WINDING_2, e.m_dData);
                    vSave_graph_data(e.m_dData, m_iTestPartWinding2X, e.m_eDataType);
                    m_bGotFirstResistanceXWinding2 = true;
                    break;
                case eMTODataType.MRD_EXT_RX_SETTLE:
                case eMTODataType.MRD_EXT_RX_SETTLED:
                case eMTODataType.MRD_EXT_RX_NOT_SETTLED:
                    // X-family stability is formatted with false. On MTO_250 with two H windings,
                    // it is shown in the H box and stored in m_structSDH.
                    strData = strFmt_stability(false, e.m_dData, e.m_strData);
                    if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                    {
                        if (m_b2HWindings == true)
                        {
                            TextBoxObj = m_txtRhStability;
                            if (m_iTestPartWinding2H == 1)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDH.m_dSettled1 = e.m_dData;
                            }
                            else if (m_iTestPartWinding2H == 2)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDH.m_dSettled2 = e.m_dData;
                            }
                            else if (m_iTestPartWinding2H == 3)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDH.m_dSettled3 = e.m_dData;
                            }
                            // Although this value is stored as H data, graphing still needs the X
                            // SETTLED variant. It also needs taps on the H side.
                            if (e.m_eDataType == eMTODataType.MRD_EXT_RX_SETTLED && m_clsCF.m_bTapSideH == true)
                            {
                                vGraph_data();
                            }
                        }
                        else
                        {
                            TextBoxObj = m_txtRxStability;
                            if (m_iTestPartX == 1)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled1 = e.m_dData;
                            }
                            else if (m_iTestPartX == 2)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled2 = e.m_dData;
                            }
                            else if (m_iTestPartX == 3)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled3 = e.m_dData;
                            }
                            // With two X windings, the winding-2 counter writes into the same X
                            // settled slots as the primary counter.
                            if(m_b2XWindings == true)
                            {
                                if (m_iTestPartWinding2X == 1)
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled1 = e.m_dData;
                                }
                                else if (m_iTestPartWinding2X == 2)
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled2 = e.m_dData;
                                }
                                else if (m_iTestPartWinding2X == 3)
                                {
                                    m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled3 = e.m_dData;
                                }
                            }
                            // On this X path, the graph is refreshed only when the X reading has
                            // settled and taps are on the X side.
                            if (e.m_eDataType == eMTODataType.MRD_EXT_RX_SETTLED && m_clsCF.m_bTapSideH == false)
                            {
                                vGraph_data();
                            }
                        }
                    }
                    else
                    {
                        // Models other than MTO_250 store X stability by the primary counter and,
                        // with two X windings, also by the winding-2 counter.
                        TextBoxObj = m_txtRxStability;
                        if (m_iTestPartX == 1)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled1 = e.m_dData;
                        }
                        else if (m_iTestPartX == 2)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled2 = e.m_dData;
                        }
                        else if (m_iTestPartX == 3)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled3 = e.m_dData;
                        }
                        if(m_b2XWindings == true)
                        {
                            if (m_iTestPartWinding2X == 1)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled1 = e.m_dData;
                            }
                            else if (m_iTestPartWinding2X == 2)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled2 = e.m_dData;
                            }
                            else if (m_iTestPartWinding2X == 3)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_structSDX.m_dSettled3 = e.m_dData;
                            }
                        }
                        if (e.m_eDataType == eMTODataType.MRD_EXT_RX_SETTLED && m_clsCF.m_bTapSideH == false)
                        {
                            vGraph_data();
                        }
                    }
                    break;
                case eMTODataType.MRD_VX:
                    // On MTO_250, VX readings follow the same routing as MRD_RX. Two H windings
                    // store them in the H voltage fields by the winding-2 H counter. Two X
                    // windings use the winding-2 X counter. Otherwise the primary X counter picks
                    // the slot.
                    if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250)
                    {
                        if (m_b2HWindings == true)
                        {
                            if (m_iTestPartWinding2H == 1)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVH = e.m_dData;
                            }
                            else if (m_iTestPartWinding2H == 2)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVH1 = e.m_dData;
                            }
                            else if (m_iTestPartWinding2H == 3)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVH2 = e.m_dData;
                            }
                        }
                        else if(m_b2XWindings == true)
                        {
                            if (m_iTestPartWinding2X == 1)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX = e.m_dData;
                            }
                            else if (m_iTestPartWinding2X == 2)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX1 = e.m_dData;
                            }
                            else if (m_iTestPartWinding2X == 3)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX2 = e.m_dData;
                            }
                        }
                        else
                        {
                            if (m_iTestPartX == 1)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX = e.m_dData;
                            }
                            else if (m_iTestPartX == 2)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX1 = e.m_dData;
                            }
                            else if (m_iTestPartX == 3)
                            {
                                m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX2 = e.m_dData;
                            }
                        }
                    }
                    else
                    {
                        if (m_iTestPartX == 1)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX = e.m_dData;
                        }
                        else if (m_iTestPartX == 2)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX1 = e.m_dData;
                        }
                        else if (m_iTestPartX == 3)
                        {
                            m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX2 = e.m_dData;
                        }
                    }
                    break;
                // Second X winding voltages share the VX fields with the primary X winding, and
                // the slot is chosen by the winding-2 X counter.
                case eMTODataType.MRD_VX_WINDING_2:
                    if (m_iTestPartWinding2X == 1)
                    {
                        m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX = e.m_dData;
                    }
                    else if (m_iTestPartWinding2X == 2)
                    {
                        m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX1 = e.m_dData;
                    }
                    else if (m_iTestPartWinding2X == 3)
                    {
                        m_clsDF.m_clsaTapData[m_iTapIndex].m_dVX2 = e.m_dData;
                    }
                    break;
                case eMTODataType.MRD_BB4M_LONG_H:
                case eMTODataType.MRD_BB4M_LONG_X:
                case eMTODataType.MRD_BB4M_SHORT_H:
                case eMTODataType.MRD_BB4M_SHORT_X:
                    // All four break-before-make types show the same localized current text,
                    // tagged with the specific BB4M type, before the event is recorded.
                    vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT), e.m_eDataType);
                    vRecord_break_before_make(e.m_eDataType);
                    // With a remote present, the flag is set before vSet_test_button is called.
                    // Any read of it during that call already sees true. The button is refreshed
                    // using the stored m_etsTestState.
                    if (Program.s_clsIO.m_b250HaveRemote == true)
                    {
                        m_bHardBreakBeforeMake = true;
                        vSet_test_button(m_etsTestState);
                    }
                    break;
                case eMTODataType.MRD_I_LABEL:
                    // The label text arrives ready-made in the event and is shown without
                    // translation.
                    vDisplay_form_data(e.m_strData, e.m_eDataType);
                    break;
                case eMTODataType.MRD_DBG_RESET_H:
                    // Debug reset counts go to lblHlpSelectWinding only while measuring
                    // resistance. The number is converted with the default double ToString
                    // formatting.
                    if(m_clsMeasRes.m_bMeasureResistance == true)
                    {
                        SetPropText("Reset H average arrays: " + e.m_dData.ToString(),lblHlpSelectWinding);
                    }
                    break;
                case eMTODataType.MRD_DBG_RESET_X:
                    if (m_clsMeasRes.m_bMeasureResistance == true)
                    {
                        SetPropText("Reset X average arrays: " + e.m_dData.ToString(), lblHlpSelectWinding);
                    }
                    break;
                default:
                    break;
            }//switch
            // This runs after every event, whatever its type. It fires only once:
            // m_bGotAllFirstResistances latches true, so later readings skip it until that flag is
            // cleared. All four first-resistance flags must be set, including both winding-2
            // flags.
            if (m_bGotFirstResistanceH == true && m_bGotFirstResistanceHWinding2 == true && 
                m_bGotFirstResistanceX == true && m_bGotFirstResistanceXWinding2 == true && 
                m_bGotAllFirstResistances == false)
            {
                m_bGotAllFirstResistances = true;
                // With no remote present, the test button is re-enabled and given focus. With a
                // remote, the button is left unchanged here.
                if (Program.s_clsIO.m_b250HaveRemote == false)
                {
                    SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
                    SetProp(true, 0, eControlProp.FP_FOCUS, btnTest);
                }
            }
            // Only current, when it is within range, and the stability cases reach this point with
            // text to show. Resistance display is handled by vCalc_display_resistance instead.
            if (TextBoxObj != null)
            {
                vDisplay_form_data(strData, e.m_eDataType);
            } 
            // Pumps the Windows message queue so the updated controls repaint before returning.
            // Other queued events, including further calls into these handlers, can run during
            // this call.
            Application.DoEvents();
        }//vShow_MeasRes_data
    }//class frmExtTest
}//namespace
