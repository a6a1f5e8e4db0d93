/*
 * Restores and runs the heat-run screen of this form. On a continuation it refills the resistance
 * boxes and the per-cycle tap records from the saved configuration, then picks the next test part
 * (1–3) and highlights it. Other members run one resistance measurement and map its result, stop a
 * running measurement, launch an external setup program and wait for it, and build the
 * lead-connection text shown in a modal dialog before a measurement. They share form fields such
 * as m_iTestPart, m_iTestPartWinding2, m_bPhasesTested and m_iHRCycle, and several of them copy
 * the chosen part or flags into the simulator object as well.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using DorroNix;
using GraphCtrl;
using MMessageBox;

namespace PelroTo
{
    public partial class frmHeatRun : Form
    {
        /// <summary>
        /// Works in three steps, and the order matters. First it formats saved H and X resistances
        /// into the text boxes. Then it copies saved readings into consecutive tap-data slots
        /// starting at m_iHRCycle, which leaves m_iHRCycle past the last filled slot. Last it
        /// chooses m_iTestPart, using that cycle count in automatic mode or the saved dates in
        /// semi-auto 3-phase mode.
        /// </summary>
        private void vSetup_as_continuation()
        {
            // coming from Quick Load, Partial Load, or Auto Resume,
            // so we need to redisplay previous heatrun tests on the screen.

            clsMMath.eMeasurementUnits emuR = clsMMath.eMeasurementUnits.NONE;

            // setting the screen text at startup

            if (m_clsCF.m_strTRH[0] != null && m_clsCF.m_strTRH[0] != "")
                txtRh.Text = clsMMath.strFmt_resistance(clsMConvert.dConvert_to_double_US(m_clsCF.m_strTRH[0]), ref emuR);
            // The same emuR is passed by ref to every format call, so each call can read and
            // change the unit left by the one before; the title shows whatever emuR holds after
            // the last non-empty entry.
            if (m_clsCF.m_strTRH[1] != null && m_clsCF.m_strTRH[1] != "")
                txtRh1.Text = clsMMath.strFmt_resistance(clsMConvert.dConvert_to_double_US(m_clsCF.m_strTRH[1]), ref emuR);
            if (m_clsCF.m_strTRH[2] != null && m_clsCF.m_strTRH[2] != "")
                txtRh2.Text = clsMMath.strFmt_resistance(clsMConvert.dConvert_to_double_US(m_clsCF.m_strTRH[2]), ref emuR);
            // NONE means no H value changed the unit, so the title label keeps its current text.
            if (emuR != clsMMath.eMeasurementUnits.NONE)
            {
                vShow_resistance_units(lblRHTitle, emuR);
            }

            // Reset so the X-side title unit depends only on X values and is not carried over from
            // the H side.
            emuR = clsMMath.eMeasurementUnits.NONE;
            if (m_clsCF.m_strTRX[0] != null && m_clsCF.m_strTRX[0] != "")
                txtRx.Text = clsMMath.strFmt_resistance(clsMConvert.dConvert_to_double_US(m_clsCF.m_strTRX[0]), ref emuR);
            if (m_clsCF.m_strTRX[1] != null && m_clsCF.m_strTRX[1] != "")
                txtRx1.Text = clsMMath.strFmt_resistance(clsMConvert.dConvert_to_double_US(m_clsCF.m_strTRX[1]), ref emuR);
            if (m_clsCF.m_strTRX[2] != null && m_clsCF.m_strTRX[2] != "")
                txtRx2.Text = clsMMath.strFmt_resistance(clsMConvert.dConvert_to_double_US(m_clsCF.m_strTRX[2]), ref emuR);
            if (emuR != clsMMath.eMeasurementUnits.NONE)
            {
                vShow_resistance_units(lblRXTitle, emuR);
            }

            // updating the data structure these values need for later tests

            if (m_clsDF != null)
            {
                // bHisDone marks whether the current slot received any H or X data, and the slot
                // index advances only when it did. Example, starting at m_iHRCycle 0 with saved
                // entries at indices 0 and 2 but not 1: entry 0 fills slot 0 and the cycle becomes
                // 1, entry 1 is skipped, entry 2 fills slot 1, and the cycle ends at 2.
                bool bHisDone = false;

                // An entry counts as present only when its resistance string is non-null and
                // non-empty; the other saved fields at that index are read without their own
                // checks.
                if (m_clsCF.m_strTRH[0] != null && m_clsCF.m_strTRH[0] != "")
                {
                    // Both the H branch and the X branch write date and relative time from the
                    // same saved index into the same slot, so when both run, the values are the
                    // same.
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_strDateTime = (m_clsCF.m_strDate[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_strRelativeTime = (m_clsCF.m_strRelativeTime[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dCurrentH = clsMConvert.dConvert_to_double_US(m_clsCF.m_strCurrent[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRH = clsMConvert.dConvert_to_double_US(m_clsCF.m_strTRH[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dVH = clsMConvert.dConvert_to_double_US(m_clsCF.m_strVH[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_bBrkb4MakH1 = clsMConvert.bConvert_to_bool(m_clsCF.m_strBreakB4MakeH[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDH.m_dSettled1 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strSettledH[0]);
                    // Restored readings are marked MS_GOOD directly; the saved values are not
                    // measured or checked again here.
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_eMeasStsH = eMeasurementStatus.MS_GOOD;
                    bHisDone = true;
                }
                // The X side fills its own fields of the same slot as the H side, so one slot
                // holds both sides of a saved index.
                if (m_clsCF.m_strTRX[0] != null && m_clsCF.m_strTRX[0] != "")
                {
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_strDateTime = (m_clsCF.m_strDate[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_strRelativeTime = (m_clsCF.m_strRelativeTime[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dCurrentX = clsMConvert.dConvert_to_double_US(m_clsCF.m_strCurrent[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRX = clsMConvert.dConvert_to_double_US(m_clsCF.m_strTRX[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dVX = clsMConvert.dConvert_to_double_US(m_clsCF.m_strVX[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_bBrkb4MakX1 = clsMConvert.bConvert_to_bool(m_clsCF.m_strBreakB4MakeX[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDX.m_dSettled1 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strSettledX[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_eMeasStsX = eMeasurementStatus.MS_GOOD;
                    bHisDone = true;
                }

                // Advance to the next slot only if this index produced data, so empty saved
                // indices leave no gaps in the tap-data array.
                if (bHisDone)
                {
                    // Indexing m_clsaTapData with m_iHRCycle assumes the array has room for the
                    // starting cycle plus up to three more slots.
                    m_iHRCycle++;
                    bHisDone = false;
                }

                // The second saved index fills the H1/X1-named fields of whichever slot m_iHRCycle
                // now points to. That is slot 0 again if index 0 was empty.
                if (m_clsCF.m_strTRH[1] != null && m_clsCF.m_strTRH[1] != "")
                {
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_strDateTime = (m_clsCF.m_strDate[1]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_strRelativeTime = (m_clsCF.m_strRelativeTime[1]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dCurrentH1 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strCurrent[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRH1 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strTRH[1]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dVH1 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strVH[1]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_bBrkb4MakH2 = clsMConvert.bConvert_to_bool(m_clsCF.m_strBreakB4MakeH[1]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDH.m_dSettled2 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strSettledH[1]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_eMeasStsH1 = eMeasurementStatus.MS_GOOD;
                    bHisDone = true;
                }
                if (m_clsCF.m_strTRX[1] != null && m_clsCF.m_strTRX[1] != "")
                {
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_strDateTime = (m_clsCF.m_strDate[1]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_strRelativeTime = (m_clsCF.m_strRelativeTime[1]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dCurrentX1 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strCurrent[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRX1 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strTRX[1]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dVX1 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strVX[1]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_bBrkb4MakX2 = clsMConvert.bConvert_to_bool(m_clsCF.m_strBreakB4MakeX[1]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDX.m_dSettled2 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strSettledX[1]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_eMeasStsX1 = eMeasurementStatus.MS_GOOD;
                    bHisDone = true;
                }

                if (bHisDone)
                {
                    m_iHRCycle++;
                    bHisDone = false;
                }

                // The third saved index fills the H2/X2-named fields of the slot now current.
                if (m_clsCF.m_strTRH[2] != null && m_clsCF.m_strTRH[2] != "")
                {
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_strDateTime = (m_clsCF.m_strDate[2]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_strRelativeTime = (m_clsCF.m_strRelativeTime[2]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dCurrentH2 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strCurrent[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRH2 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strTRH[2]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dVH2 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strVH[2]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_bBrkb4MakH2 = clsMConvert.bConvert_to_bool(m_clsCF.m_strBreakB4MakeH[2]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDH.m_dSettled2 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strSettledH[2]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_eMeasStsH2 = eMeasurementStatus.MS_GOOD;
                    bHisDone = true;
                }
                if (m_clsCF.m_strTRX[2] != null && m_clsCF.m_strTRX[2] != "")
                {
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_strDateTime = (m_clsCF.m_strDate[2]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_strRelativeTime = (m_clsCF.m_strRelativeTime[2]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dCurrentX2 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strCurrent[0]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dTRX2 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strTRX[2]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_dVX2 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strVX[2]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_bBrkb4MakX2 = clsMConvert.bConvert_to_bool(m_clsCF.m_strBreakB4MakeX[2]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_structSDX.m_dSettled2 = clsMConvert.dConvert_to_double_US(m_clsCF.m_strSettledX[2]);
                    m_clsDF.m_clsaTapData[m_iHRCycle].m_eMeasStsX2 = eMeasurementStatus.MS_GOOD;
                    bHisDone = true;
                }

                // After this, m_iHRCycle has grown by the number of saved indices that had H or X
                // data, from 0 to 3.
                if (bHisDone)
                    m_iHRCycle++;
            }

            // setting the starting tests and updating the various variables

            if (m_eAutomatic == clsConfig.eHRModes.AUTOMATIC)
            {
                // In automatic mode the next part depends only on how many cycles were restored.
                // Any count other than 1 or 2 leaves m_iTestPart, the phase flags and the count
                // untouched here. Example: one restored cycle gives m_iTestPart 3 and one phase
                // tested.
                if (m_iHRCycle == 1)
                {
                    // finished phase 0, then run 1-2
                    m_iTestPart = 3;

                    // Only phase 0 is marked tested; phases 1 and 2 keep whatever flags they had
                    // before.
                    m_bPhasesTested[0] = true;
                    m_iNumPhasesTested = 1;
                }
                else if (m_iHRCycle == 2)
                {
                    // finished phases 0-1, then run 2-3
                    m_bPhasesTested[0] = true;
                    // Both of the first two phases are marked, and the tested count is set to
                    // match.
                    m_bPhasesTested[1] = true;
                    m_iTestPart = 2;

                    m_iNumPhasesTested = 2;
                }
            }
            else if (m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_3PH)
            {
                // have to check these to make sure they have been run
                // who knows where it got stopped
                m_iNumPhasesTested = 0;
                // In semi-auto 3-phase mode a phase counts as tested when its saved date is
                // non-empty, whether or not resistance values were saved. The flags here are only
                // ever set to true, so a phase already flagged stays flagged even if its date is
                // empty. The count, though, is rebuilt from the dates alone.
                if (m_clsCF.m_strDate[0] != null && m_clsCF.m_strDate[0] != "")
                {
                    m_bPhasesTested[0] = true;
                    m_iNumPhasesTested++;
                }
                if (m_clsCF.m_strDate[1] != null && m_clsCF.m_strDate[1] != "")
                {
                    m_bPhasesTested[1] = true;
                    m_iNumPhasesTested++;
                }
                if (m_clsCF.m_strDate[2] != null && m_clsCF.m_strDate[2] != "")
                {
                    m_bPhasesTested[2] = true;
                    m_iNumPhasesTested++;
                }

                // The first untested phase, checked in order 0, 1, 2, becomes the next part
                // (1-based). If all three are flagged, m_iTestPart keeps its previous value.
                // Example: dates saved for phases 0 and 2 only, so phase 1 is untested and
                // m_iTestPart becomes 2.
                if (m_bPhasesTested[0] == false)
                {
                    m_iTestPart = 1;
                }
                else if (m_bPhasesTested[1] == false)
                {
                    m_iTestPart = 2;
                }
                else if (m_bPhasesTested[2] == false)
                {
                    m_iTestPart = 3;
                }

                // With exactly two phases done, only one part is left. It is pushed to
                // m_iHRTestPart and the simulator, and winding confirmation is turned off. In the
                // example above, vSet_heatrun_testpart(2) runs.
                if (m_iNumPhasesTested == 2)
                {
                    // show the last confirmation of the selected combination.
                    vSet_heatrun_testpart(m_iTestPart);
                    m_bConfirmWinding = false;
                }
            }

            // Runs in every mode, including modes where this method leaves m_iTestPart unchanged,
            // so the highlighted column always shows the current m_iTestPart.
            vHighlight_test_column(m_iTestPart, true, false);
        }

        /// <summary>
        /// Builds a title of the form "measured resistance (unit)" from the language table.
        /// MICRO_OHMS and MILLI_OHMS get their own unit text, and every other value, NONE included,
        /// gets the plain ohm text. Callers in this method pass it only a unit that is not NONE.
        /// </summary>
        private void vShow_resistance_units(Label lbl, clsMMath.eMeasurementUnits emuR)
        {
            string strText;

            strText = Program.s_clsLang.strGet_text(eLanguageID.MEASURED_RESISTANCE);
            if (emuR == clsMMath.eMeasurementUnits.MICRO_OHMS)
            {
                strText = strText + " (" + Program.s_clsLang.strGet_text(eLanguageID.UOHM) + ")";
            }
            else if (emuR == clsMMath.eMeasurementUnits.MILLI_OHMS)
            {
                strText = strText + " (" + Program.s_clsLang.strGet_text(eLanguageID.MOHM) + ")";
            }
            else
            {
                strText = strText + " (" + Program.s_clsLang.strGet_text(eLanguageID.OHM) + ")";
            }

            SetPropText(strText, lbl);
        }

        /// <summary>
        /// Stop handler for the heat-run sequence. It disables both record buttons so neither can
        /// be pressed again, and raises m_bRecordReading and m_bStopTest for code that polls them.
        /// It also stores error number 2 with the incomplete-status text in the data object.
        /// </summary>
        void btnRecordReadingStop_Click(object sender, System.EventArgs e)
        {
            // this one stops heat run sequence

            m_bRecordReading = true;
            SetProp(false, 0, eControlProp.FP_ENABLE, btnRecordReading);
            SetProp(false, 0, eControlProp.FP_ENABLE, btnRecordReadingStop);
            m_bStopTest = true;

            // m_clsDF is used here without the null check that vSetup_as_continuation makes.
            m_clsDF.m_iErrNum = 2;
            m_clsDF.m_strActionStatus = Program.s_clsLang.strGet_text(eLanguageID.HEAT_RUN_INCOMPLETE);
        }

        /// <summary>
        /// Keeps the form's test part and the simulator's test part equal; set both through this
        /// method so they do not drift apart.
        /// </summary>
        private void vSet_heatrun_testpart(int iTestPart)
        {
            m_iHRTestPart = iTestPart;
            clsLibMain.s_clsSim.m_iHeatRunTestPart = iTestPart;
        }

        // *******************************************************************************
        // Measure Resistance
        // *******************************************************************************
        private eError iMeasure_resistance()
        {
            // Runs one resistance measurement. First it tells the simulator whether to start a
            // heat-run leg and which part is active, then it measures by the firmware path or the
            // local path. The raw error is then adjusted for break-before-make and user cancel.
            eError iErr;

            // tell simulator to wait for TestAs before we start leg (only sim)

            int iCount = 0;
            // Counts phases still untested. The simulator leg flag is raised when exactly one
            // phase remains or in single-phase mode. Example: flags {true, true, false} give a
            // count of 1, so the flag is set. It is only set here and never cleared.
            for (int i = 0; i < m_bPhasesTested.Length; i++)
            {
                if (m_bPhasesTested[i] == false)
                    iCount++;
            }
            if (iCount == 1 || m_bSinglePhase == true)
                clsLibMain.s_clsSim.m_bStartHeatRunLeg = true;

            // The simulator gets m_iTestPart here, while vSet_heatrun_testpart sets its separate
            // heat-run test part.
            clsLibMain.s_clsSim.m_iTestPart = m_iTestPart;

            // Program.s_bUseFW picks the measurement routine; both return an eError that the
            // checks below look at.
            if (Program.s_bUseFW)
                iErr = m_clsMeasRes.iMeasure_FW();
            else
                iErr = m_clsMeasRes.iMeasure();

            // Break-before-make is checked first, so it wins over a pending cancel: the flag is
            // recorded, the remote lamp is switched off, and the error is returned unchanged.
            if (iErr == eError.ERR_HW_I_BRK_B4_MAKE)
            {
                m_bGotBreakBeforeMake = true;

                Program.clsRW.eSet_LTC_lamp(clsHWIO.eRemoteLampStates.OFF);
            }
            else if (Program.m_bCancelTest && iErr != eError.ERR_HW_RCVD_ABORT)
            {
                // A pending cancel replaces any other result, success included, so callers see
                // ERR_HW_RCVD_ABORT whatever the measurement returned.
                iErr = eError.ERR_HW_RCVD_ABORT;
            }

            return iErr;
        }

        /// <summary>
        /// Clearing m_bMeasureResistance asks the measurement object to stop. With bWait, the
        /// calling thread checks m_bResistanceThreadDone every c_TimerInterval ms. If that flag
        /// never becomes true, the loop does not end.
        /// </summary>
        private void vStop_resistance_measurement(bool bWait)
        {
            m_clsMeasRes.m_bMeasureResistance = false;

            if (bWait == true)
            {
                while (m_bResistanceThreadDone == false)
                {
                    Thread.Sleep(c_TimerInterval);
                    // DoEvents keeps the form painting while it waits, but it also lets other
                    // event handlers run in the middle of this wait.
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// Runs the external setup program once at a time, guarded by the shared m_bExtPgmRunning
        /// flag. While the program runs, the Test button is disabled and the form gives up
        /// top-most. The calling thread blocks until the program exits, and then the button state
        /// and top-most are restored.
        /// </summary>
        private void vRun_performance_setup_program()
        {
            // start up the XT On program to run the setup for the next test
            // but only if it isn't already running.
            // multiple threads could easily try to execute this routine!

            if (Program.s_sRPD.m_bExtPgmRunning == false)
            {
                // The flag is set before the launch so a second call arriving meanwhile skips the
                // whole block; this method does not clear it again.
                Program.s_sRPD.m_bExtPgmRunning = true;
                // The button's current enabled state is saved so that the restore below puts back
                // what it was, not simply enabled.
                Program.s_sRPD.m_bTestBtnState = btnTest.Enabled;
                SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
                // The form drops top-most so the external program's window can come up in front of
                // it.
                SetProp(false, 0, eControlProp.FP_TOP_MOST, this);
                // Any earlier Process object is disposed before a new one replaces it.
                if (m_ProcessRun != null)
                    m_ProcessRun.Dispose();
                m_ProcessRun = new Process();
                // With shell execute on, the relative file name is resolved against the working
                // directory, which is set to the current directory.
                m_ProcessRun.StartInfo.UseShellExecute = true;
                m_ProcessRun.StartInfo.WorkingDirectory = System.Environment.CurrentDirectory;
                m_ProcessRun.StartInfo.FileName = ".\\MTOPerformanceSetup.exe";
                // The data file path is the only argument, and one model type adds two extra
                // switches.
                m_ProcessRun.StartInfo.Arguments = Program.s_strCmdDataFilePath;
                if ((int)Program.s_eMTOModel == (int)eMTOModel.MODEL_MWA)
                    m_ProcessRun.StartInfo.Arguments += " -MWA -On";

                try
                {
                    // The idle loop is paused while WaitForExit blocks this thread until the
                    // program ends.
                    m_bPauseIdleLoop = true;
                    m_ProcessRun.Start();
                    m_ProcessRun.WaitForExit();
                    m_bPauseIdleLoop = false;
                }
                catch (System.ComponentModel.Win32Exception e)
                {
                    // Start raises Win32Exception when the executable cannot be launched. The form
                    // is made top-most again so the error box appears with it in front, and the
                    // idle loop is unpaused on this path too.
                    TopMost = true;

                    String sMsg = Program.s_clsLang.strGet_text(eLanguageID.FAILED_START_PERFORMANCE_SETUP)
                        + "\n" + e.Message;
                    Program.eShowMsgBox(sMsg, eMBMsgType.ERROR, eMBButtons.OK);

                    m_bPauseIdleLoop = false;
                }

                // Runs after both the success path and the error path, so the Test button always
                // gets its saved state back and the form is top-most again.
                SetProp(Program.s_sRPD.m_bTestBtnState, 0, eControlProp.FP_ENABLE, btnTest);
                SetProp(Program.s_sRPD.m_bTestBtnState, 0, eControlProp.FP_ENABLE, btnTest);
                SetProp(true, 0, eControlProp.FP_TOP_MOST, this);
            }
        }

        /// <summary>
        /// Builds "first-second" from the first two labels on one side whose back colour marks them
        /// active. If the first label is active, the second part comes from the second label when
        /// it is active and from the third otherwise. If only the second label is active, it pairs
        /// with the third. If neither of the first two is active, both parts stay empty and the
        /// result is "-". Example: labels 0 and 2 active gives lblRh's number, a dash, then
        /// lblRh2's number.
        /// </summary>
        private string strGet_current_connection_for_2_windings(bool bHSide)
        {
            string strRet = "";
            string strWind0 = "";
            string strWind1 = "";

            if (bHSide == true)
            {
                // if 1st winding is non-tapped, use the 2nd winding label for current.
                if (lblRh.BackColor == m_clrLblActBackGround)
                {
                    // strGet_non_neutral_winding_num is given each label's full text; the
                    // numbering it returns is what gets joined.
                    strWind0 = strGet_non_neutral_winding_num(lblRh.Text);
                    if (lblRh1.BackColor == m_clrLblActBackGround)
                        strWind1 = strGet_non_neutral_winding_num(lblRh1.Text);
                    else
                        strWind1 = strGet_non_neutral_winding_num(lblRh2.Text);
                }
                else if (lblRh1.BackColor == m_clrLblActBackGround)
                {
                    // if tap pos 1st, BC will be in lblRh1, else in lblRh2
                    strWind0 = strGet_non_neutral_winding_num(lblRh1.Text);
                    // In this branch the third label is used without checking its colour.
                    strWind1 = strGet_non_neutral_winding_num(lblRh2.Text);
                }

                strRet = strWind0 + "-" + strWind1;
            }
            else
            {
                // The X side follows the same rules with the Rx labels.
                if (lblRx.BackColor == m_clrLblActBackGround)
                {
                    // if 1st winding is non-tapped, use the 2nd winding label for current.
                    strWind0 = strGet_non_neutral_winding_num(lblRx.Text);
                    if (lblRx1.BackColor == m_clrLblActBackGround)
                        strWind1 = strGet_non_neutral_winding_num(lblRx1.Text);
                    else
                        strWind1 = strGet_non_neutral_winding_num(lblRx2.Text);
                }
                else if (lblRx1.BackColor == m_clrLblActBackGround)
                {
                    // if tap pos 1st, BC will be in lblRx1, else in lblRx2
                    strWind0 = strGet_non_neutral_winding_num(lblRx1.Text);
                    strWind1 = strGet_non_neutral_winding_num(lblRx2.Text);
                }

                strRet = strWind0 + "-" + strWind1;
            }

            return strRet;
        }

        /// <summary>
        /// Sets m_iTestPart and m_iTestPartWinding2 from the test-as string, using rules chosen by
        /// the transformer standard. For any standard other than ANSI, IEC or AUS, both fields are
        /// left unchanged. Substring throws ArgumentOutOfRangeException when the string is shorter
        /// than the index a rule reads.
        /// </summary>
        private void vGet_TestAs_start_phase(string strTestAs)
        {
            // called when standard changes and there is test-as info

            // Get the machine test # for phase 1 test.
            // Only need to set up first one below tho.

            if (m_clsCF.m_strXfrmrStd == "ANSI")
            {
                // A quick test ignores strTestAs and always starts at parts 1 and 2. Otherwise the
                // digits at index 1 and index 4 are converted; for example "H1-H2" gives 1 and 2.
                if (m_clsCF.m_strTestType == "Quick")
                {
                    m_iTestPart = 1;
                    m_iTestPartWinding2 = 2;
                }
                else
                {
                    // L1-L2
                    m_iTestPart = clsMConvert.iConvert_to_int(strTestAs.Substring(1, 1));

                    // use separate values str value in case we need it
                    m_iTestPartWinding2 = clsMConvert.iConvert_to_int(strTestAs.Substring(4, 1));
                }
            }
            else if (m_clsCF.m_strXfrmrStd == "IEC")
            {
                string strPosition;
                // IEC reads letters at index 0 and index 3: W gives 3, V gives 2, and anything
                // else gives 1. Example: "U1-W1" gives 1 and 3.
                strPosition = strTestAs.Substring(0, 1);
                if (strPosition == "W")
                {
                    m_iTestPart = 3;
                }
                else if (strPosition == "V")
                {
                    m_iTestPart = 2;
                }
                else
                {
                    m_iTestPart = 1;
                }

                strPosition = strTestAs.Substring(3, 1);
                if (strPosition == "W")
                {
                    m_iTestPartWinding2 = 3;
                }
                else if (strPosition == "V")
                {
                    m_iTestPartWinding2 = 2;
                }
                else
                {
                    m_iTestPartWinding2 = 1;
                }
            }
            else if (m_clsCF.m_strXfrmrStd == "AUS")
            {
                string strPosition;
                // AUS uses the same positions as IEC but with the letters C for 3 and B for 2, and
                // anything else falls back to 1.
                strPosition = strTestAs.Substring(0, 1);
                if (strPosition == "C")
                {
                    m_iTestPart = 3;
                }
                else if (strPosition == "B")
                {
                    m_iTestPart = 2;
                }
                else
                {
                    m_iTestPart = 1;
                }

                strPosition = strTestAs.Substring(3, 1);
                if (strPosition == "C")
                {
                    m_iTestPartWinding2 = 3;
                }
                else if (strPosition == "B")
                {
                    m_iTestPartWinding2 = 2;
                }
                else
                {
                    m_iTestPartWinding2 = 1;
                }
            }
        }

        /// <summary>
        /// Shows the lead-connection dialog before a measurement, but only when both
        /// instrument-type checks pass and the interlock flag is set; otherwise it returns without
        /// doing anything. It finds a current winding name and a voltage winding name, splits them
        /// at dashes into up to four terminal names, and builds the V1, V2 and current instruction
        /// texts from them.
        /// </summary>
        private void vDisplay_jumper_msgbox(int iTestPart)
        {
            bool bInterLock = false;
            if (Program.bIs_MTO250() == true)
                bInterLock = Program.s_clsIO.m_b250InterLock;

            if (bInterLock == false)
                return;

            if (Program.s_eMTOType == eMTOType.MTO_250)
            {
                string strCurrent = "";
                string strVoltage1 = "";

                string strWind1 = "";
                string strWind2 = "";
                string strWind3 = "";
                string strWind4 = "";
                string strV1Leads = "";
                string strV2Leads = "";
                string strWindCurrent = "";

                int iDash;
                string strCurrentWinding0 = ""; // low V side jumper 1 current
                string strCurrentWinding1 = ""; // high I+
                int iGT;

                bool bJumper = false;

                // When two windings are tested together, the names come from the configured
                // winding strings chosen by m_iTestPart and m_iTestPartWinding2, not from the
                // iTestPart parameter. The current lead ends come from m_strTestAs.
                if (m_b2WindingsAtOnce == true)
                {
                    if (m_b2HWindings == true)
                    {
                        // The dash must come after position 0. Example: "H1-H3" gives "H1" and
                        // "H3". With no dash, both current ends stay empty.
                        if ((iDash = m_strTestAs.IndexOf('-')) > 0)
                        {
                            strCurrentWinding0 = m_strTestAs.Substring(0, iDash);
                            strCurrentWinding1 = m_strTestAs.Substring(iDash + 1);
                        }

                        if (m_iTestPart == 1)
                        {
                            strCurrent = m_clsCF.m_strHWinding;
                        }
                        else if (m_iTestPart == 2)
                        {
                            strCurrent = m_clsCF.m_strHWinding1;
                        }
                        else if (m_iTestPart == 3)
                        {
                            strCurrent = m_clsCF.m_strHWinding2;
                        }

                        if (m_iTestPartWinding2 == 1)
                        {
                            strVoltage1 = m_clsCF.m_strHWinding;
                        }
                        else if (m_iTestPartWinding2 == 2)
                        {
                            strVoltage1 = m_clsCF.m_strHWinding1;
                        }
                        else if (m_iTestPartWinding2 == 3)
                        {
                            strVoltage1 = m_clsCF.m_strHWinding2;
                        }
                    }
                    else if (m_b2XWindings == true)
                    {
                        if ((iDash = m_strTestAs.IndexOf('-')) > 0)
                        {
                            strCurrentWinding0 = m_strTestAs.Substring(0, iDash);
                            strCurrentWinding1 = m_strTestAs.Substring(iDash + 1);
                        }

                        if (m_iTestPart == 1)
                        {
                            strCurrent = m_clsCF.m_strXWinding;
                        }
                        else if (m_iTestPart == 2)
                        {
                            strCurrent = m_clsCF.m_strXWinding1;
                        }
                        else if (m_iTestPart == 3)
                        {
                            strCurrent = m_clsCF.m_strXWinding2;
                        }

                        if (m_iTestPartWinding2 == 1)
                        {
                            strVoltage1 = m_clsCF.m_strXWinding;
                        }
                        else if (m_iTestPartWinding2 == 2)
                        {
                            strVoltage1 = m_clsCF.m_strXWinding1;
                        }
                        else if (m_iTestPartWinding2 == 3)
                        {
                            strVoltage1 = m_clsCF.m_strXWinding2;
                        }
                    }
                }
                else
                {
                    // figure out the winding names
                    if (iTestPart == 1)
                    {
                        // For part 1 the first non-empty label on each side is used, so a blank
                        // first label still yields a name. Parts 2 and 3 read fixed labels, and
                        // any other part value leaves both names empty.
                        if (lblRh.Text != "")
                            strCurrent = lblRh.Text;
                        else if (lblRh1.Text != "")
                            strCurrent = lblRh1.Text;
                        else if (lblRh2.Text != "")
                            strCurrent = lblRh2.Text;
                        if (lblRx.Text != "")
                            strVoltage1 = lblRx.Text;
                        else if (lblRx1.Text != "")
                            strVoltage1 = lblRx1.Text;
                        else if (lblRx2.Text != "")
                            strVoltage1 = lblRx2.Text;
                    }
                    else if (iTestPart == 2)
                    {
                        strCurrent = lblRh1.Text;
                        strVoltage1 = lblRx1.Text;
                    }
                    else if (iTestPart == 3)
                    {
                        strCurrent = lblRh2.Text;
                        strVoltage1 = lblRx2.Text;
                    }
                }

                // need to show lead msgbox ONLY if we are doing Y52
                if (strCurrent != "" || strVoltage1 != "")
                {
                    // Example: the current name "H1-H2" splits into strWind1 "H1" and strWind2
                    // "H2".
                    if ((iDash = strCurrent.IndexOf('-')) > 0) // O-D
                    {
                        strWind1 = strCurrent.Substring(0, iDash);
                        strWind2 = strCurrent.Substring(iDash + 1);
                    }

                    // A voltage name may carry a prefix ending in '>', and the dash search starts
                    // just after it. Example: "A>X1-X2" gives iGT 2, then strWind3 "X1" and
                    // strWind4 "X2"; without '>', iGT is 0.
                    if ((iGT = strVoltage1.IndexOf('>')) >= 0) // O-D>V.X1-X2,V.X2-X3)
                        iGT++;
                    else
                        iGT = 0;

                    if ((iDash = strVoltage1.IndexOf('-', iGT)) > 0) // O-D>V.X1-X2,V.X2-X3)
                    {
                        strWind3 = strVoltage1.Substring(iGT, iDash - iGT);
                        strWind4 = strVoltage1.Substring(iDash + 1);
                    }

                    string sJump2 = Program.s_clsLang.strGet_text(eLanguageID.GETS_ATTACHED_TO);

                    // Four layouts, tried in order. Two windings at once: V1 and V2 from the four
                    // names, with the current from the test-as ends. All four names present: V1
                    // and V2, with the current run through a series jumper unless the vector group
                    // is an auto transformer. Only the current pair: V1 and the current on the
                    // same two terminals. Only the voltage pair: V2 and the current on those two
                    // terminals.
                    if (m_b2WindingsAtOnce == true)
                    {
                        strV1Leads = Program.s_clsLang.strGet_text(eLanguageID.V1) + "+ " + sJump2 + " " + strWind1 + "\n" +
                            Program.s_clsLang.strGet_text(eLanguageID.V1) + "- " + sJump2 + " " + strWind2 + "\n";

                        strV2Leads = Program.s_clsLang.strGet_text(eLanguageID.V2) + "+ " + sJump2 + " " + strWind3 + "\n" +
                            Program.s_clsLang.strGet_text(eLanguageID.V2) + "- " + sJump2 + " " + strWind4 + "\n";

                        strWindCurrent = Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "+ " + sJump2 + " " + strCurrentWinding0 + "\n" +
                            Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "- " + sJump2 + " " + strCurrentWinding1;

                    }
                    else if (strWind1 != "" && strWind2 != "" && strWind3 != "" && strWind4 != "")
                    {
                        strV1Leads = Program.s_clsLang.strGet_text(eLanguageID.V1) + "+ " + sJump2 + " " + strWind1 + "\n" +
                            Program.s_clsLang.strGet_text(eLanguageID.V1) + "- " + sJump2 + " " + strWind2 + "\n";

                        strV2Leads = Program.s_clsLang.strGet_text(eLanguageID.V2) + "+ " + sJump2 + " " + strWind3 + "\n" +
                            Program.s_clsLang.strGet_text(eLanguageID.V2) + "- " + sJump2 + " " + strWind4 + "\n";

                        // For a non-auto vector group the current enters at strWind1 and leaves at
                        // strWind4, with a jumper linking strWind2 to strWind3. An auto
                        // transformer goes straight from strWind1 to strWind4 with no jumper.
                        if ((!Program.clsXFD.bIs_auto_xfrmr(m_clsCF.m_strVectorGroup)))
                        {
                            strWindCurrent = Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "+ " + sJump2 + " " + strWind1 +
                                "      " + Program.s_clsLang.strGet_text(eLanguageID.JUMPER) + " " + strWind2 + " " +
                                Program.s_clsLang.strGet_text(eLanguageID.TO) + " " + strWind3 + "\n" +
                                Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "- " + sJump2 + " " + strWind4;
                            bJumper = true;
                        }
                        else
                        {
                            strWindCurrent = Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "+ " + sJump2 + " " + strWind1 + "\n" +
                                Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "- " + sJump2 + " " + strWind4;
                            bJumper = false;
                            //lead just across bushing
                        }
                    }
                    else if (strWind1 != "" && strWind2 != "")
                    {
                        strV1Leads = Program.s_clsLang.strGet_text(eLanguageID.V1) + "+ " + sJump2 + " " + strWind1 + "\n" +
                            Program.s_clsLang.strGet_text(eLanguageID.V1) + "- " + sJump2 + " " + strWind2 + "\n";

                        strWindCurrent = Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "+ " + sJump2 + " " + strWind1 + "\n" +
                            Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "- " + sJump2 + " " + strWind2;
                    }
                    else if (strWind3 != "" && strWind4 != "")
                    {
                        strV2Leads = Program.s_clsLang.strGet_text(eLanguageID.V2) + "+ " + sJump2 + " " + strWind3 + "\n" +
                            Program.s_clsLang.strGet_text(eLanguageID.V2) + "- " + sJump2 + " " + strWind4 + "\n";

                        strWindCurrent = Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "+ " + sJump2 + " " + strWind3 + "\n" +
                            Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "- " + sJump2 + " " + strWind4;
                    }

                    // No current text means no layout matched, so no dialog is shown. While the
                    // modal dialog is open the form is top-most, focused and disabled, and
                    // afterwards it is enabled and focused again. The dialog is disposed by hand
                    // because a form shown with ShowDialog is not disposed when it closes.
                    if (strWindCurrent != "")
                    {
                        SetProp(true, 1, eControlProp.FP_TOP_MOST, this);
                        SetProp(true, 0, eControlProp.FP_FOCUS, this);
                        SetProp(false, 0, eControlProp.FP_ENABLE, this);

                        var dlg = new frmLeadConnections(Program.s_rectScreenBounds);
                        dlg.V1 = strV1Leads;
                        dlg.V2 = strV2Leads;
                        dlg.I = strWindCurrent;
                        dlg.Jumper = bJumper;
                        dlg.Focus();
                        dlg.ShowDialog();
                        dlg.Dispose();
                        SetProp(true, 0, eControlProp.FP_ENABLE, this);
                        SetProp(true, 0, eControlProp.FP_FOCUS, this);
                    }
                }
            }
        }
    }
}
