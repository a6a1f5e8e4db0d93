/*
 * Builds and refreshes the dry-out screen of the form: translated captions, the graph layout, a
 * live plot of the recorded resistance or temperature samples, and the buttons that show the saved
 * setup values. vSetup_graph must run before vGraph_data, because it sizes the two sample arrays
 * to m_iNumDryOutCycles and those arrays are indexed by m_iDOCycle. vGraph_data holds
 * Program.s_mutDryOut and uses the m_bGraphing flag, so only one plot update runs at a time. The
 * same form also relays connection, log and message-pump events from the DorroNix library and runs
 * a resistance measurement. It can stop that measurement, start the external performance setup
 * program and wait for it, and show a lead connection dialog for a 250 unit.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DorroNix;
using GraphCtrl;
using MMessageBox;
using System.Drawing;

namespace PelroTo
{
    public partial class frmDryOut : Form
    {
        /// <summary>
        /// Sets every caption from the language table, then calls vUpdate_Ohms so the ohms-related
        /// display matches the current language.
        /// </summary>
        private void vSetup_text()
        {
            btnTest.Text = Program.s_clsLang.strGet_text(eLanguageID.START);
            btnCancelTest.Text = Program.s_clsLang.strGet_text(eLanguageID.EXIT);

            lblIntervalTime.Text = Program.s_clsLang.strGet_text(eLanguageID.INTERVAL_TIME);
            lblDateTime.Text = Program.s_clsLang.strGet_text(eLanguageID.DATE_TIME);
            lblCurrentTitle.Text = Program.s_clsLang.strGet_text(eLanguageID.TEST_CURRENT);
            lblTestDurationTitle.Text = Program.s_clsLang.strGet_text(eLanguageID.TEST_DURATION);
            lblIntervalTitle.Text = Program.s_clsLang.strGet_text(eLanguageID.INTERVAL);
            lblAmbTemp.Text = Program.s_clsLang.strGet_text(eLanguageID.AMBIENT_TEMPERATURE);
            lblAmbResistance.Text = Program.s_clsLang.strGet_text(eLanguageID.RESISTANCE_AT_AMBIENT);
            lblMaterial.Text = Program.s_clsLang.strGet_text(eLanguageID.MATERIAL);
            lblCloseWhenComplete.Text = Program.s_clsLang.strGet_text(eLanguageID.CLOSE_MEAS_WHEN_COMPLETE);
            lblOhms.Text = Program.s_clsLang.strGet_text(eLanguageID.OHMS_SYM);
            lblDegreesC.Text = Program.s_clsLang.strGet_text(eLanguageID.DEGREES_C);
            lblOhmsSettings.Text = Program.s_clsLang.strGet_text(eLanguageID.OHMS_SYM);
            lblMilliOhmsSettings.Text = Program.s_clsLang.strGet_text(eLanguageID.MILLI_OHMS_SYM);
            lblMicroOhmsSettings.Text = Program.s_clsLang.strGet_text(eLanguageID.MICRO_OHMS_SYM);
            lblWinding.Text = Program.s_clsLang.strGet_text(eLanguageID.WINDING);

            vUpdate_Ohms();
        }

        /// <summary>
        /// Allocates one resistance slot and one temperature slot per dry-out cycle and resets the
        /// graph control. It then sets the X axis ticks from the configured duration (in hours) and
        /// the interval (in minutes), and ends with a first draw of the empty graph.
        /// </summary>
        private void vSetup_graph()
        {
            graphCtrl1.ValueAtCursor = true;
            m_faDataResistance = new float[m_iNumDryOutCycles];
            m_faDataTemperature = new float[m_iNumDryOutCycles];

            graphCtrl1.PreSetMaxPnts = m_iNumDryOutCycles;
            graphCtrl1.RefreshGraph = false;
            graphCtrl1.EnableKeyInput = false;
            graphCtrl1.GraphMax = 0.0f;
            graphCtrl1.GraphMin = 0.0f;
            graphCtrl1.vReset_y_offsets();
            graphCtrl1.LeftCurPos = -1;
            graphCtrl1.RightCurPos = -1;
            graphCtrl1.ModeSet = 0;
            graphCtrl1.ClearData();
            graphCtrl1.Init();

            // How many pixels per point for tick rate calcs.
            int iPixelsPerPoint = graphCtrl1.iGet_max_data_points() / m_iNumDryOutCycles;
            graphCtrl1.PixelsPerPoint = iPixelsPerPoint;

            graphCtrl1.NumDataPoints = m_iNumDryOutCycles;

            // Samples per hour are 60 / interval, truncated to an int. For example, a 5 minute
            // interval gives 12 samples per hour, and with 5 pixels per point that is 60 pixels
            // per hour. A 7 minute interval gives 8.57, truncated to 8.
            int iPixelsPerHour = iPixelsPerPoint * (int)((1.0f / (Program.s_clsCfg.m_iDryOutInterval)) * 60.0f);

            graphCtrl1.SetColor(0, Color.Red);
            graphCtrl1.vSet_y_offset(0, 0);
            graphCtrl1.GraphTitle = "";
            graphCtrl1.HideCursors = true;
            graphCtrl1.m_iHorizontalScalePrecision = 0;

            // "To" label isn't drawn.
            graphCtrl1.XAxisLabelTickIncrement = 1;
            
            // First X axis tick starts at 3 no matter the time.
            graphCtrl1.XAxisLabelStartTick = 3;

            // change major and minor tick intervals here.
            if (Program.s_clsCfg.m_iDryOutDuration <= 30)
            {
                // Short runs of 10 hours or less get three minor ticks per major tick; runs of 11
                // to 30 hours get one.
                if (Program.s_clsCfg.m_iDryOutDuration <= 10)
                {
                    // 3 mins, 4 between each of the 12 major ticks
                    // 10 mins, 20 per
                    // 1 hour, 30 secs per
                    graphCtrl1.MajorTickRate = 3;
                    graphCtrl1.XAxisTickRate = 3;
                    graphCtrl1.m_iXAxisTickRateSeconds = iPixelsPerHour / 4;    //Note: At the time m_iXAxisTickRateSeconds is used it actually = seconds / 4.
                }
                else
                {
                    // 15 mins, 8 between each of the 12 major ticks
                    // 30 mins, 30 per
                    // 1 hour and most, 1 minute per
                    graphCtrl1.MajorTickRate = 1;
                    graphCtrl1.XAxisTickRate = 1;
                    graphCtrl1.m_iXAxisTickRateSeconds = iPixelsPerHour / 2;    //Note: At the time m_iXAxisTickRateSeconds is used it actually = seconds / 2.
                }

                graphCtrl1.DrawMinorTicks = true;
                graphCtrl1.HaveMinorTicks = true;
                // Holds one X coordinate per tick, minor and major, for every hour, plus one more.
                // For example, a tick rate of 3 over 10 hours gives 4 * 10 + 1 = 41 entries.
                graphCtrl1.m_iXCoordHashMark = new int[((graphCtrl1.XAxisTickRate + 1) *
                                                        Program.s_clsCfg.m_iDryOutDuration) + 1];
                // One pixel or time slot per sample, plus a spare; vGraph_data writes index
                // m_iDOCycle here.
                graphCtrl1.m_iPntTimeSeconds = new int[m_iNumDryOutCycles + 1];
            }
            else
            {
                // 10 hours
                // 4 hours
                // 18 hours
                graphCtrl1.HaveMinorTicks = false;
                // Over 30 hours, each hour gets one major tick and there are no minor ticks, so
                // the tick array needs only duration + 1 entries.
                graphCtrl1.NumMajorTicks = Program.s_clsCfg.m_iDryOutDuration;
                graphCtrl1.MajorTickRate = -1;              // Space between major ticks equals one interval.
                graphCtrl1.XAxisTickRate = 0;
                graphCtrl1.DrawMinorTicks = false;
                graphCtrl1.m_iXAxisTickRateSeconds = iPixelsPerHour;   //Note: At the time m_iXAxisTickRateSeconds is used it actually = seconds.
                graphCtrl1.m_iXCoordHashMark = new int[Program.s_clsCfg.m_iDryOutDuration + 1];
                graphCtrl1.m_iPntTimeSeconds = new int[m_iNumDryOutCycles + 1];
            }

            graphCtrl1.GraphByPixels = true;

            // Sets how often a tick gets a text label; for example, 100 hours or more labels every
            // fifth tick so the labels do not crowd each other.
            if (Program.s_clsCfg.m_iDryOutDuration >= 100)
            {
                graphCtrl1.LabelForTicks = 5;
            }
            else if (Program.s_clsCfg.m_iDryOutDuration >= 70)
            {
                graphCtrl1.LabelForTicks = 2;
            }
            else
            {
                graphCtrl1.LabelForTicks = 1;
            }
            graphCtrl1.DrawFixedXAxisScale = true;
            graphCtrl1.DrawHorizTicksOnly = false;
            graphCtrl1.VerticalScale = true;
            graphCtrl1.MaxXAxisTickValue = Program.s_clsCfg.m_iDryOutDuration;

            // Pin the last data point to the last pixel.
            graphCtrl1.PinLastPntToLastPix = true;

            graphCtrl1.IgnoreClipping = true;
            graphCtrl1.DrawPointsOnly = false;
            graphCtrl1.DrawPointsAndLine = false;

            // Draws the graph once with the settings above, before any samples exist.
            m_clsGraph.vGraph_data();
        }

        /// <summary>
        /// With bRecordAndGraph true, stores the latest resistance and temperature at m_iDOCycle
        /// and then plots; with it false, only redraws what is stored. Plotting starts once a
        /// second sample exists (m_iDOCycle of 1 or more). If another call is already plotting,
        /// this call only sets m_bDrawGraph so the redraw can be done later.
        /// </summary>
        private void vGraph_data(bool bRecordAndGraph)
        {
            bool bData = false;
            float fMax;
            float fCurrentValue = 0.0f;
            string strUnits;
            int iNumSteps;

            // The mutex blocks until the other thread that shares Program.s_mutDryOut releases it;
            // it is released at the end of this method on both paths.
            Program.s_mutDryOut.WaitOne();

            if (!m_bGraphing)
            {
                m_bGraphing = true;

                // If recording and graphing, want to display the most recent data.
                // The first time through, index should be 0.
                int iIndex = m_iDOCycle;
                if (bRecordAndGraph)
                {
                    // Both series are always stored, so the user can switch between resistance and
                    // temperature without losing history.
                    m_faDataResistance[m_iDOCycle] = (float)m_dResistance;
                    m_faDataTemperature[m_iDOCycle] = (float)m_dTemperature;

                    if (m_bGraphTemp)
                    {
                        fCurrentValue = m_faDataTemperature[m_iDOCycle];
                    }
                    else
                    {
                        fCurrentValue = m_faDataResistance[m_iDOCycle];
                    }

                    if (m_iDOCycle >= 1)
                        bData = true;

                    if (!graphCtrl1.GraphByPixels)
                        graphCtrl1.m_iPntTimeSeconds[m_iDOCycle] = (int)m_uiElapsedTime;

                    // When graphing by pixels, just use the pixel count.
                    else
                        graphCtrl1.m_iPntTimeSeconds[m_iDOCycle] = m_iPixelCnt++;
                }
                else
                {
                    if (m_iDOCycle >= 1)
                        bData = true;

                    // While the measurement keeps running, the plot stops one slot before
                    // m_iDOCycle and does not include that slot.
                    if (m_clsMeasRes.m_bMeasureResistance)
                        iIndex--;
                }

                if (bData)
                {
                    // Towards the end, if the interval time changed, resolution will get recalculated
                    // and if it changed, the graph will be updated hence this is retested.
                    if (m_bRecalcTempUpdate)
                    {
                        m_bRecalcTempUpdate = false;
                        // The last argument passed is the opposite of bRecordAndGraph, so a
                        // redraw-only call tells vRecal_temp_graph_update that it did not come
                        // from recording.
                        vRecal_temp_graph_update(true, !bRecordAndGraph, true);
                    }

                    if (m_bGraphTemp)
                    {
                        graphCtrl1.NumDecPlacesValue = 1;
                    }
                    else
                    {
                        graphCtrl1.NumDecPlacesValue = m_iNumDecPlacesResistance;
                    }

                    if (!m_bGraphTemp)
                    {
                        // The Y scale comes from the larger of the first and latest samples, not
                        // from the whole series. A sample in between that is higher than both can
                        // go above GraphMax.
                        fMax = Math.Max(m_faDataResistance[iIndex], m_faDataResistance[0]);
                    }
                    else
                    {
                        fMax = Math.Max(m_faDataTemperature[iIndex], m_faDataTemperature[0]);
                    }

                    if (!m_bGraphTemp)
                    {
                        // Small resistances are scaled into a readable unit. For example, 0.0042
                        // ohms gives 4.2 milli-ohms (multiplier 1000), and 0.0000035 ohms gives
                        // 3.5 micro-ohms (multiplier 1e6). Values above 1 stay in ohms.
                        if (fMax <= 1.0f)
                        {
                            if (fMax >= .001f)
                            {
                                strUnits = Program.s_clsLang.strGet_text(eLanguageID.MILLI_OHMS_SYM);
                                fMax = fMax * 1000;
                                m_fValueMult = 1e3f;

                            }
                            else
                            {
                                strUnits = Program.s_clsLang.strGet_text(eLanguageID.MICRO_OHMS_SYM);
                                fMax = fMax * 1000 * 1000;
                                m_fValueMult = 1e6f;

                            }
                        }
                        else
                        {
                            strUnits = Program.s_clsLang.strGet_text(eLanguageID.OHMS_SYM);
                            m_fValueMult = 1;
                        }
                    }
                    else
                    {
                        strUnits = Program.s_clsLang.strGet_text(eLanguageID.DEGREES_C);
                        m_fValueMult = 1;
                    }
                    graphCtrl1.m_strYAxisUnits = strUnits;

                    // The Y ticks and GraphMax are only recalculated when the scaled maximum
                    // changes and is not zero, so a series that is all zero keeps the previous
                    // scale.
                    if (m_fGraphUpperLimit != fMax && fMax != 0.0f)
                    {
                        m_fGraphUpperLimit = fMax;

                        // Each band of the scaled maximum gets its own major tick step, from 1 up
                        // to 200, so the axis keeps a usable number of labels.
                        if (m_fGraphUpperLimit <= 4.0f)
                        {
                            graphCtrl1.FirstMinorTickY = 1;
                            graphCtrl1.YAxisMajorTickRate = 3;
                            graphCtrl1.YAxisTickRate = 0.25f;
                            graphCtrl1.YAxisMajorTickValue = 1f;
                            graphCtrl1.YAxisMajorTickValueInc = 1f;
                        }
                        else if (m_fGraphUpperLimit <= 10.0f)
                        {
                            graphCtrl1.FirstMinorTickY = 1;
                            graphCtrl1.YAxisMajorTickRate = 1;
                            graphCtrl1.YAxisTickRate = 0.5f;
                            graphCtrl1.YAxisMajorTickValue = 1;
                            graphCtrl1.YAxisMajorTickValueInc = 1f;
                        }
                        else if (m_fGraphUpperLimit <= 50.0f)
                        {
                            graphCtrl1.FirstMinorTickY = 1;
                            graphCtrl1.YAxisMajorTickRate = 4;
                            graphCtrl1.YAxisTickRate = 1.0f;
                            graphCtrl1.YAxisMajorTickValue = 5f;
                            graphCtrl1.YAxisMajorTickValueInc = 5f;
                        }
                        else if (m_fGraphUpperLimit <= 100.0f)
                        {
                            graphCtrl1.FirstMinorTickY = 1;
                            graphCtrl1.YAxisMajorTickRate = 1;
                            graphCtrl1.YAxisTickRate = 5.0f;
                            graphCtrl1.YAxisMajorTickValue = 10f;
                            graphCtrl1.YAxisMajorTickValueInc = 10f;
                        }
                        else if (m_fGraphUpperLimit <= 800.0f)
                        {
                            graphCtrl1.FirstMinorTickY = 1;
                            graphCtrl1.YAxisMajorTickRate = 1;
                            graphCtrl1.YAxisTickRate = 25.0f;
                            graphCtrl1.YAxisMajorTickValue = 50f;
                            graphCtrl1.YAxisMajorTickValueInc = 50f;
                        }
                        else if (m_fGraphUpperLimit <= 1400.0f)
                        {
                            graphCtrl1.FirstMinorTickY = 1;
                            graphCtrl1.YAxisMajorTickRate = 1;
                            graphCtrl1.YAxisTickRate = 50.0f;
                            graphCtrl1.YAxisMajorTickValue = 100f;
                            graphCtrl1.YAxisMajorTickValueInc = 100f;
                        }
                        else
                        {
                            graphCtrl1.FirstMinorTickY = 1;
                            graphCtrl1.YAxisMajorTickRate = 1;
                            graphCtrl1.YAxisTickRate = 100.0f;
                            graphCtrl1.YAxisMajorTickValue = 200f;
                            graphCtrl1.YAxisMajorTickValueInc = 200f;
                        }

                        // Rounds up to the next whole major step, always leaving headroom. For
                        // example, 4.2 in the 10 band (step 1) gives 5 steps and GraphMax 5. A
                        // value of 37 in the 50 band (step 5) gives 8 steps and 40. A value of
                        // exactly 40 gives 9 steps and 45.
                        iNumSteps = (int)(fMax / graphCtrl1.YAxisMajorTickValueInc) + 1;

                        graphCtrl1.GraphMax = iNumSteps * graphCtrl1.YAxisMajorTickValueInc;
                    }

                    // A new array each call holds samples 0 to iIndex, so the caller's arrays are
                    // never scaled in place.
                    m_faDataGraph = new float[iIndex + 1];

                    if (!m_bGraphTemp)
                    {
                        Array.Copy(m_faDataResistance, m_faDataGraph, m_faDataGraph.Length);
                    }
                    else
                    {
                        Array.Copy(m_faDataTemperature, m_faDataGraph, m_faDataGraph.Length);
                    }

                    // Volt Drop is in ohms and if it is really low < 1, the graph
                    // doesn't have enough resolution. Must multiple the values to get the
                    // grapher to work... i.e. in dncsample example.
                    if (m_fValueMult > 1)
                    {
                        // Applies the same multiplier as the axis units, so the plotted values
                        // agree with the milli-ohm or micro-ohm labels.
                        for (int j = 0; j < m_faDataGraph.Length; j++)
                        {
                            m_faDataGraph[j] *= m_fValueMult;
                        }
                    }

                    m_clsGraph.vSet_data(0, m_faDataGraph, 0, m_faDataGraph.Length);
                    clsLog.vLog("Graph: value = " + fCurrentValue.ToString("N2") + ", elapsed time: " + m_uiElapsedTime.ToString());

                    m_clsGraph.vGraph_data();
                }
                // Cleared before the mutex is released, so the next call can plot again.
                m_bGraphing = false;
            }
            else
                m_bDrawGraph = true;

            Program.s_mutDryOut.ReleaseMutex();
        }

        /// <summary>
        /// Exactly 60 minutes is shown as one hour and exactly 1 minute uses the singular word. Any
        /// other value is shown in minutes with the plural word, even multiples of 60 such as 120.
        /// </summary>
        private void vDisplay_interval()
        {
            // Show interval.
            if (Program.s_clsCfg.m_iDryOutInterval == 60)
            {
                SetPropText("1 " + Program.s_clsLang.strGet_text(eLanguageID.HOUR), btnInterval);
            }
            else if (Program.s_clsCfg.m_iDryOutInterval == 1)
            {
                SetPropText(Program.s_clsCfg.m_iDryOutInterval.ToString() +
                    " " + Program.s_clsLang.strGet_text(eLanguageID.MINUTE), btnInterval);
            }
            else
            {
                SetPropText(Program.s_clsCfg.m_iDryOutInterval.ToString() +
                    " " + Program.s_clsLang.strGet_text(eLanguageID.MINUTES), btnInterval);
            }
        }

        private void vDisplay_duration()
        {
            // Show duration.
            // Is duration one day or more?
            int iDays = Program.s_clsCfg.m_iDryOutDuration / 24;
            int iHours = Program.s_clsCfg.m_iDryOutDuration % 24;

            string strDays;

            if (iDays == 1)
                strDays = Program.s_clsLang.strGet_text(eLanguageID.DAY);
            else
                strDays = Program.s_clsLang.strGet_text(eLanguageID.DAYS);

            string strHours;
            if (iHours == 1)
                strHours = Program.s_clsLang.strGet_text(eLanguageID.HOUR);
            else
                strHours = Program.s_clsLang.strGet_text(eLanguageID.HOURS);

            if (iHours == 0)
                SetPropText(iDays.ToString() + " " + strDays, btnTestDuration);
            else if (iDays == 0)
                SetPropText(iHours.ToString() + " " + strHours, btnTestDuration);
            else
                SetPropText(iDays.ToString() + " " + strDays + " "
                    + iHours.ToString() + " " + strHours, btnTestDuration);
        }

        /// <summary>
        /// Copies the saved setup into the buttons and picture boxes: current, auto close,
        /// duration, interval, winding, ambient values, units, material and which quantity is
        /// plotted.
        /// </summary>
        private void vDisplay_setup_settings()
        {
            // Display something in all controls for aesthetic reasons.
            // Display setup settings in the same order de as on the setup screen.
            // Current.

            SetPropText(Program.clsFnc.strFmt_current(Program.s_clsCfg.m_strMaxCurrent), btnCurrent);
            SetProp(Program.s_clsCfg.m_bAutoPgmClose, 4, eControlProp.FP_IMAGE, pbxAutoPgmClose);

            vDisplay_duration();
            vDisplay_interval();

            // Dry Out Winding
            lblR.Text = Program.s_clsCfg.m_strDryOutWinding;
            btnWinding.Text = Program.s_clsCfg.m_strDryOutWinding;

            // Ambient Temp
            if (Program.s_clsCfg.m_strAmbTemp != "" &&
                Program.s_clsCfg.m_strAmbTemp.IndexOf(".") < 0)
                Program.s_clsCfg.m_strAmbTemp = Program.s_clsCfg.m_strAmbTemp + ".0";

            btnAmbTemp.Text = strFmt_temperature(0, Program.s_clsCfg.m_strAmbTemp);

            // Ambient Resistance
            btnAmbResistance.Text = strFmt_resistance(0, Program.s_clsCfg.m_strAmbResistance, true);

            // Works like a radio group: one unit picture is set on and the others off. An unknown
            // or empty units string turns all three off.
            if (Program.s_clsCfg.m_strAmbResistanceUnits == "Ohms")
            {
                SetProp(true, 4, eControlProp.FP_IMAGE, pbxOhmsSettings);
                SetProp(false, 4, eControlProp.FP_IMAGE, pbxMilliOhmsSettings);
                SetProp(false, 4, eControlProp.FP_IMAGE, pbxMicroOhmsSettings);
            }
            else if (Program.s_clsCfg.m_strAmbResistanceUnits == "Milli")
            {
                SetProp(false, 4, eControlProp.FP_IMAGE, pbxOhmsSettings);
                SetProp(true, 4, eControlProp.FP_IMAGE, pbxMilliOhmsSettings);
                SetProp(false, 4, eControlProp.FP_IMAGE, pbxMicroOhmsSettings);
            }
            else if (Program.s_clsCfg.m_strAmbResistanceUnits == "Micro")
            {
                SetProp(false, 4, eControlProp.FP_IMAGE, pbxOhmsSettings);
                SetProp(false, 4, eControlProp.FP_IMAGE, pbxMilliOhmsSettings);
                SetProp(true, 4, eControlProp.FP_IMAGE, pbxMicroOhmsSettings);
            }
            else
            {
                SetProp(false, 4, eControlProp.FP_IMAGE, pbxOhmsSettings);
                SetProp(false, 4, eControlProp.FP_IMAGE, pbxMilliOhmsSettings);
                SetProp(false, 4, eControlProp.FP_IMAGE, pbxMicroOhmsSettings);
            }

            // Any material string other than "Aluminum", including an empty one, is shown as
            // copper.
            if(Program.s_clsCfg.m_strMaterial== "Aluminum")
                btnMaterial.Text = Program.s_clsLang.strGet_text(eLanguageID.ALUMINUM);
            else
                btnMaterial.Text = Program.s_clsLang.strGet_text(eLanguageID.COPPER);

            if (!m_bGraphTemp)
            {
                SetProp(true, 4, eControlProp.FP_IMAGE, pbxOhms);
                // If any ambient value is missing, the temperature picture is set with 5 as the
                // second argument instead of 4, unlike the other calls here.
                if (Program.s_clsCfg.m_strAmbTemp == "" ||
                    Program.s_clsCfg.m_strAmbResistance == "" ||
                    Program.s_clsCfg.m_strAmbResistanceUnits == "")
                {
                    SetProp(false, 5, eControlProp.FP_IMAGE, pbxDegreesC);

                }
                else
                {
                    SetProp(false, 4, eControlProp.FP_IMAGE, pbxDegreesC);
                }
            }
            else
            {
                SetProp(false, 4, eControlProp.FP_IMAGE, pbxOhms);
                SetProp(true, 4, eControlProp.FP_IMAGE, pbxDegreesC);
            }
        }

        private void vEnable_focus_btn(Button btn)
        {
            SetProp(true, 0, eControlProp.FP_ENABLE, btn);
            SetProp(true, 0, eControlProp.FP_FOCUS, btn);
        }

        /// <summary>
        /// Shows connection progress as the connecting text followed by one " ." per progress
        /// count; for example, a count of 3 appends " . . .".
        /// </summary>
        public void vHandle_Enet_conn_event(System.Object obj, DorroNixConnEventArgs e)
        {
            string strMsg = Program.s_clsLang.strGet_text(eLanguageID.CONNECTING);

            for (int i = 0; i < e.m_iProgressCnt; i++)
                strMsg += " .";

            vDisplay_form_data(strMsg, eMTODataType.MRD_STATUS);
        }
        public void vRecord_dorronix_sts(System.Object obj, DorroNixStsEventArgs e)
        {
            clsLog.vLog(e.m_strLogMsg);
        }

        /// <summary>
        /// Runs pending window messages when the library asks, so the form keeps redrawing during
        /// long library calls.
        /// </summary>
        public void vDo_Events(System.Object obj, DorroNixDoEventsEventArgs e)
        {
            Application.DoEvents();
        }

        /// <summary>
        /// Runs one resistance measurement through the firmware path or the direct path and returns
        /// its error code.
        /// </summary>
        private eError iMeasure_resistance()
        {
            // Gives the simulator the same test part as this form before measuring.
            clsLibMain.s_clsSim.m_iTestPart = m_iTestPart;
            eError iErr;

            if (Program.s_bUseFW)
                iErr = m_clsMeasRes.iMeasure_FW();
            else
                iErr = m_clsMeasRes.iMeasure();

            if (iErr == eError.ERR_HW_I_BRK_B4_MAKE)
            {
                // A break-before-make error sets a flag for the caller and sets the remote lamp to
                // blink.
                m_bGotBreakBeforeMake = true;
                Program.clsRW.eSet_LTC_lamp(clsHWIO.eRemoteLampStates.BLINK_CONSTANT);
            }
            else
            {
                if (Program.m_bCancelTest)
                {
                    // After a cancel, any failure is reported as an abort; a successful result
                    // stays ERR_NONE.
                    if (iErr != eError.ERR_NONE)
                        iErr = eError.ERR_HW_RCVD_ABORT;
                }
            }

            return iErr;
        }

        /// <summary>
        /// Clears the flag that the measurement loop checks. With bWait, it then polls every 100 ms
        /// and runs window messages until m_bResistanceThreadDone is set, so the UI keeps updating
        /// while it waits.
        /// </summary>
        private void vStop_resistance_measurement(bool bWait)
        {
            m_clsMeasRes.m_bMeasureResistance = false;

            if (bWait)
            {
                while (!m_bResistanceThreadDone)
                {
                    Thread.Sleep(100);
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// Runs the external setup program and blocks this form until that program exits.
        /// m_bExtPgmRunning stops a second launch while the flag is set.
        /// </summary>
        private void vRun_performance_setup_program()
        {
            if (!Program.s_sRPD.m_bExtPgmRunning)
            {
                Program.s_sRPD.m_bExtPgmRunning = true;

                // Saves the test button's enabled state, so it can be put back as it was once the
                // program ends.
                Program.s_sRPD.m_bTestBtnState = btnTest.Enabled;

                SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                // Turns off always-on-top so the external program's window can appear over this
                // form.
                SetProp(false, 0, eControlProp.FP_TOP_MOST, this);

                // Run the program in a separate process.               
                if (m_ProcessRun != null)
                    m_ProcessRun.Dispose();
                m_ProcessRun = new Process();
                m_ProcessRun.StartInfo.UseShellExecute = true;
                m_ProcessRun.StartInfo.WorkingDirectory = System.Environment.CurrentDirectory;
                m_ProcessRun.StartInfo.FileName = ".\\MTOPerformanceSetup.exe";
                // The data file path is the only argument; the MWA model adds two more flags after
                // it.
                m_ProcessRun.StartInfo.Arguments = Program.s_strCmdDataFilePath;
                if (Program.s_eMTOModel == eMTOModel.MODEL_MWA)
                    m_ProcessRun.StartInfo.Arguments = m_ProcessRun.StartInfo.Arguments + " -MWA -On";

                try
                {
                    // Pauses the idle loop for the whole time the external program runs, and
                    // clears the pause again on both the success and failure paths.
                    m_bPauseIdleLoop = true;
                    m_ProcessRun.Start();
                    // Blocks the UI thread until the external process exits.
                    m_ProcessRun.WaitForExit();
                    m_bPauseIdleLoop = false;
                }

                catch (System.ComponentModel.Win32Exception e)
                {
                    // Puts this form back on top so the error box is visible. A Win32Exception
                    // here means the process could not be started.
                    TopMost = true;
                    string strMsg = Program.s_clsLang.strGet_text(eLanguageID.FAILED_START_PERFORMANCE_SETUP) + "\n" + e.Message;
                    Program.eShowMsgBox(strMsg, MMessageBox.eMBMsgType.ERROR, MMessageBox.eMBButtons.OK);

                    m_bPauseIdleLoop = false;
                }

                SetProp(Program.s_sRPD.m_bTestBtnState, 0, eControlProp.FP_ENABLE, btnTest);
                btnTest.Enabled = Program.s_sRPD.m_bTestBtnState;
                SetProp(true, 0, eControlProp.FP_TOP_MOST, this);
            }
        }

        /// <summary>
        /// Shows the lead connection dialog only on a 250 unit whose interlock reports that it is
        /// attached, and only when a winding label is set.
        /// </summary>
        private void vDisplay_jumper_msgbox(int iTestPart)
        {
            bool bIs250_attached = false;
            if(Program.bIs_MTO250())
                bIs250_attached = Program.s_clsIO.m_b250InterLock;

            if (bIs250_attached)
            {
                if (Program.s_eMTOType == eMTOType.MTO_250 || Program.s_eMTOType == eMTOType.MTO_250)
                {
                    if (lblR.Text != "")
                    {
                        string strFrom = "";
                        string strTo = "";
                        string strV1 = "";
                        string strI = "";

                        int iHyphen;
                        // Splits a winding label such as "H1-H2" at the first hyphen into "H1" and
                        // "H2". With no hyphen, or a hyphen at the start, both ends stay empty.
                        if ((iHyphen = lblR.Text.IndexOf('-')) > 0)
                        {
                            strFrom = lblR.Text.Substring(0, iHyphen);
                            strTo = lblR.Text.Substring(iHyphen + 1);
                        }

                        string strAttach = Program.s_clsLang.strGet_text(eLanguageID.GETS_ATTACHED_TO);

                        // Builds two lines each for V1 and I, connecting the plus lead to the
                        // first end and the minus lead to the second.
                        strV1 = Program.s_clsLang.strGet_text(eLanguageID.V1) + "+ " +
                                        strAttach + " " + strFrom + "\n" +
                                Program.s_clsLang.strGet_text(eLanguageID.V1) + "- " +
                                        strAttach + " " + strTo + "\n";

                        strI = Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "+ " +
                                strAttach + " " + strFrom + "\n" +
                               Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "- " +
                               strAttach + " " + strTo;

                        SetProp(true, 1, eControlProp.FP_TOP_MOST, this);
                        SetProp(true, 0, eControlProp.FP_FOCUS, this);
                        // Disables this form while the modal dialog is open, and enables it again
                        // after the dialog is disposed.
                        SetProp(false, 0, eControlProp.FP_ENABLE, this);

                        frmLeadConnections frm = new frmLeadConnections(Program.s_rectScreenBounds);

                        frm.V1 = strV1;
                        frm.V2 = "";
                        frm.I = strI;
                        frm.Jumper = false;
                        frm.Focus();
                        frm.ShowDialog();
                        frm.Dispose();

                        SetProp(true, 0, eControlProp.FP_ENABLE, this);
                        SetProp(true, 0, eControlProp.FP_FOCUS, this);
                    }
                }
            }
        }
    }
}
