/*
 * Turns clicks on the high-side (Rh) and low-side (Rx) phase columns of the test form into a
 * choice of which phase windings make up each test part. Label background colour is the selection
 * state: uGet_highlighted_phases reads it back, and vProcess_winding_column_selection changes it
 * together with the matching textbox and rewrites that side's per-part winding array, current test
 * part number and pairing flags. Depending on the transformer's wye settings, a side allows either
 * one selected column at a time or two columns paired into one test part. Each accepted change
 * resets the test setups, applies the new selection, then recalculates the test part, adds the
 * setup back and shows the jumper message, in that order. iGet_next_test_part later walks the same
 * arrays to pick the next test part on each side while stepping to the next tap.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DorroNix;
using GraphCtrl;

namespace PelroTo
{
	public partial class frmExtTest : System.Windows.Forms.Form
	{
        /// <summary>
        /// Picks the resistance textbox for one phase column on one side. Only the side that
        /// carries the taps (m_bTapSideH true for high, false for low) has three rows per phase,
        /// picked by m_iRow; the other side always returns the row-1 box. Any phase other than A or
        /// B falls through to the C column, and any row other than 1 or 2 falls through to row 3,
        /// so every input yields a box. Example: bHighSide true, taps on the high side, uPhase B
        /// and m_iRow 2 give txtRh1_1.
        /// </summary>
        private TextBox txtGet_txtbox_for_row(ushort uPhase, bool bHighSide)
        {           
            TextBox txtbox;
          
            // The high side uses the plain Rh boxes unless the taps are on this side.
            if (bHighSide == true)
            {
                if (m_clsCF.m_bTapSideH == false)
                {
                    if (uPhase == (int)ePhase.A)
                        txtbox = this.txtRh;
                    else if (uPhase == (int)ePhase.B)
                        txtbox = this.txtRh1;
                    else
                        txtbox = this.txtRh2;
                }
                else
                {
                                   
                    // Tap rows exist only on this side; the final else in each phase catches every
                    // m_iRow other than 1 or 2.
                    if (uPhase == (int)ePhase.A)
                    {
                        if (m_iRow == 1)
                            txtbox = this.txtRh;
                        else if (m_iRow == 2)
                            txtbox = this.txtRh_1;
                        else // m_iRow == 3
                            txtbox = this.txtRh_2;
                    }
                    else if (uPhase == (int)ePhase.B)
                    {
                        if (m_iRow == 1)
                            txtbox = this.txtRh1;
                        else if (m_iRow == 2)
                            txtbox = this.txtRh1_1;
                        else // m_iRow == 3
                            txtbox = this.txtRh1_2;
                    }
                    else
                    { 
                        if (m_iRow == 1)
                            txtbox = this.txtRh2;
                        else if (m_iRow == 2)
                            txtbox = this.txtRh2_1;
                        else // m_iRow == 3
                            txtbox = this.txtRh2_2;
                    }
                }
            }
            else
            {
                // The low side mirrors the high side with the tap test inverted: taps on the high
                // side leave the low side with one row.
                if (m_clsCF.m_bTapSideH == true)
                {
                    if (uPhase == (int)ePhase.A)
                        txtbox = this.txtRx;
                    else if (uPhase == (int)ePhase.B)
                        txtbox = this.txtRx1;
                    else
                        txtbox = this.txtRx2;
                }
                else
                {					
                    // Low-side row selection when the low side carries the taps; same layout as
                    // the high-side block above.
                    if (uPhase == (int)ePhase.A)
                    {
                        if (m_iRow == 1)
                            txtbox = this.txtRx;
                        else if (m_iRow == 2)
                            txtbox = this.txtRx_1;
                        else // m_iRow == 3
                            txtbox = this.txtRx_2;
                    }
                    else if (uPhase == (int)ePhase.B)
                    {
                        if (m_iRow == 1)
                            txtbox = this.txtRx1;
                        else if (m_iRow == 2)
                            txtbox = this.txtRx1_1;
                        else // m_iRow == 3
                            txtbox = this.txtRx1_2;
                    }
                    else
                    {
                        if (m_iRow == 1)
                            txtbox = this.txtRx2;
                        else if (m_iRow == 2)
                            txtbox = this.txtRx2_1;
                        else // m_iRow == 3
                            txtbox = this.txtRx2_2;
                    }
                }
            }

            return txtbox;
        }
  
      
        /// <summary>
        /// Builds a phase mask from label colours, because a label whose BackColor equals
        /// m_clrLblActBackGround is what marks its column as selected in this form. Each
        /// highlighted label ORs its phase flag in, and no highlighted label gives 0. Example: with
        /// bHighSide true and only lblRh and lblRh2 highlighted, the result is ePhase.A | ePhase.C.
        /// The comparison is exact, so any other colour counts as not selected.
        /// </summary>
        private ushort uGet_highlighted_phases(bool bHighSide)
        {
            ushort uPhases = 0;

            if (bHighSide == true)//Rh
            {
                if (lblRh.BackColor == m_clrLblActBackGround)
                    uPhases |= (ushort)ePhase.A;

                if (lblRh1.BackColor == m_clrLblActBackGround)
                    uPhases |= (ushort)ePhase.B;

                if (lblRh2.BackColor == m_clrLblActBackGround)
                    uPhases |= (ushort)ePhase.C;
            }
            else
            {
                if (lblRx.BackColor == m_clrLblActBackGround)
                    uPhases |= (ushort)ePhase.A;

                if (lblRx1.BackColor == m_clrLblActBackGround)
                    uPhases |= (ushort)ePhase.B;

                if (lblRx2.BackColor == m_clrLblActBackGround)
                    uPhases |= (ushort)ePhase.C;
            }	

            return uPhases;
        }
        
       
        /// <summary>
        /// Applies one click on a phase column of one side; lbl is that column's label and uPhase
        /// its single phase flag. Steps run in a fixed order: guard checks, setup reset, textbox
        /// lookup, a snapshot of the highlighted phases taken before any colour changes, the search
        /// for the test part that holds the clicked phase, then either the single-column or the
        /// paired-column rules, and finally the recalculation and setup add unless a message box
        /// was shown. It writes the side's winding array, test part number, active winding mask,
        /// pairing flags and the label and textbox colours.
        /// </summary>
        void vProcess_winding_column_selection(Label lbl, bool bHighSide, ushort uPhase)
        {

            TextBox txtbox;
            ushort uPhases;
            int iTestPart;
            // clr stays Color.Empty unless the paired rules decide to colour or restore the
            // clicked textbox; the Empty check near the end of each side skips colouring when
            // nothing changed.
            Color clr = Color.Empty;
            // Set when the user is asked to deselect first; it suppresses the recalculation, setup
            // add and jumper message at the end.
            bool bDisplayMsgBox = false;
            bool bProcess = true;

            // No selection changes while the transformer is charged, for CT or PT test types, or
            // when column selection is turned off; in these cases the click does nothing, not even
            // the setup reset.
            if (Program.m_bXfrmrCharged == true)
            {
                bProcess = false;
            }
            else if (m_clsCF.m_strTestType == "CT" || m_clsCF.m_strTestType == "PT")
            {
                bProcess = false;
            }
            else if (m_bAllowWindingColumnSelection == false)
            {
                bProcess = false;
            }
            if (bProcess == true)
            {

                // The reset happens before any state changes, and vAdd near the end adds the setup
                // back from the new state; vAdd is skipped only when the deselect message was
                // shown.
                m_clsTestSetup.vReset(); // only blank out 2 winding at a time and auto-transform setups
                // This is the entire column (presumably A, B, or C phase, but it could any row)
                txtbox = txtGet_txtbox_for_row(uPhase, bHighSide);
                // Make it a little more convenient to find our winding
                uPhases = uGet_highlighted_phases(bHighSide);

                // High-side rules; the low-side branch below mirrors them with the X fields, the
                // Rx controls and the tertiary or secondary wye flags.
                if (bHighSide == true)
                {					
                        // Finds the test part that already holds the clicked phase by masking it
                        // against each part's winding entry; the first match wins and no match
                        // falls back to part 0. Example: if only m_uaHTestWindings[1] shares a bit
                        // with uPhase, iTestPart is 1.
                        if ((uPhase & m_uaHTestWindings[0]) != 0)
                            iTestPart = 0;
                        else if ((uPhase & m_uaHTestWindings[1]) != 0)
                            iTestPart = 1;
                        else if ((uPhase & m_uaHTestWindings[2]) != 0)
                            iTestPart = 2;
                        else
                            iTestPart = 0;
                   

                    /* for Wye/Wye YES on primary or secondary transformer, user can only select 1 winding column
                        for Wye/Wye YES on tertiary transformer, user can only select 2 winding column
                        for Wye/Wye YES on both primary and secondary User can select all 3 winding columns, but not 2 at a time */
                    if (Program.clsXFD.m_bYNPrimary == false || (Program.s_eMTOModel == eMTOModel.MODEL_MTO_NONE && Program.clsXFD.m_bYNPrimary == true && Program.clsTD.m_xfmrCfgData.m_bXSide == true))
                    {
                        // Single-column mode, taken when m_bYNPrimary is off, or when it is on
                        // with MODEL_MTO_NONE and m_bXSide set in the config. Clicking an
                        // unselected column selects it and drops whatever column was selected
                        // before; clicking the selected column clears the high side's test part.
                        if (lbl.BackColor != m_clrLblActBackGround)
                        {
                            // Empty label text means the column is unused for this transformer, so
                            // it cannot be selected.
                            if (lbl.Text != "")
                            {
                                // The clicked column is highlighted first; uPhases was read before
                                // this, so it still describes the earlier selection and not this
                                // click.
                                lbl.BackColor = m_clrLblActBackGround;
                                txtbox.BackColor = c_ActiveColor;

                                // A nonzero uPhases means another column was selected and must be
                                // switched back. A value equal to A or B picks that column; any
                                // other value, including a mask of several phases, picks the C
                                // column. lbl and txtbox are reused to point at the old column.
                                if (uPhases != 0)
                                {
                                    if (uPhases == (int)ePhase.A)
                                    {
                                        lbl = lblRh;
                                        // On the tap side the old column's highlighted box is the
                                        // one in the current row m_iRow.
                                        if (m_clsCF.m_iNumTaps > 1 && m_clsCF.m_bTapSideH == true)
                                        {
                                            if (m_iRow == 1)
                                                txtbox = txtRh;
                                            else if (m_iRow == 2)
                                                txtbox = txtRh_1;
                                            else if (m_iRow == 3)
                                                txtbox = txtRh_2;
                                        }
                                        else
                                            txtbox = txtRh;
                                    }
                                    else if (uPhases == (int)ePhase.B)
                                    {
                                        lbl = lblRh1;
                                        if (m_clsCF.m_iNumTaps > 1 && m_clsCF.m_bTapSideH == true)
                                        {
                                            if (m_iRow == 1)
                                                txtbox = txtRh1;
                                            else if (m_iRow == 2)
                                                txtbox = txtRh1_1;
                                            else if (m_iRow == 3)
                                                txtbox = txtRh1_2;
                                        }
                                        else
                                            txtbox = txtRh1;
                                    }
                                    else
                                    {
                                        lbl = lblRh2;
                                        if (m_clsCF.m_iNumTaps > 1 && m_clsCF.m_bTapSideH == true)
                                        {
                                            if (m_iRow == 1)
                                                txtbox = txtRh2;
                                            else if (m_iRow == 2)
                                                txtbox = txtRh2_1;
                                            else if (m_iRow == 3)
                                                txtbox = txtRh2_2;
                                        }
                                        else
                                            txtbox = txtRh2;
                                    }

                                    // Restores the old column's default colours; the clicked
                                    // column keeps the active colours set above.
                                    lbl.BackColor = m_clrLblBackGround;
                                    txtbox.BackColor = m_OrgTextBackColor;
                                }

                                // Single-phase vector groups keep test part number 1 whatever
                                // column was clicked; otherwise the test part number is iTestPart
                                // made 1-based. In both cases the phase goes into the slot found
                                // above.
                                if (Program.clsXFD.bIs_single_phase(m_clsCF.m_strVectorGroup))
                                {
                                    m_uaHTestWindings[iTestPart] = uPhase; // this is the current test part winding
                                    m_iTestPartH = 1;  // always first test part for single phase voltage
                                    m_uHTestWindings = 1; // only have one test part, we will not use uGet_winding_for_this_test_part()
                                }
                                else
                                {
                                    m_uaHTestWindings[iTestPart] = uPhase; // this is the current test part winding
                                    m_iTestPartH = iTestPart + 1;  // this is the current test part number
                                    m_uHTestWindings = uPhase;
                                }
                            }
                        }
                        else
                        {
                            // Deselecting in single-column mode restores both colours and sets the
                            // slot, test part number and active mask to 0, so no high-side test
                            // part stays selected.
                            lbl.BackColor = m_clrLblBackGround;
                            txtbox.BackColor = m_OrgTextBackColor;

                            if (Program.clsXFD.bIs_single_phase(m_clsCF.m_strVectorGroup))
                            {
                                m_uaHTestWindings[iTestPart] = 0; // this test part winding is off
                                m_iTestPartH = 0;
                                m_uHTestWindings = 0; // If all are off: winding off and test part off
                            }
                            else
                            {
                                m_uaHTestWindings[iTestPart] = 0;
                                m_iTestPartH = 0;
                                m_uHTestWindings = 0;
                            }
                        }
                    }
                    else // can only select primary of tertiary bushings on 2 bushing at one time
                    {
                        // Paired mode: up to two columns of this side can be selected at once.
                        // Clicking a selected column has an effect only when its test part holds
                        // one of the paired values the select branches below write (3, 5 or 6,
                        // tested here as 3 or at least 5); a selected column in a single entry is
                        // left unchanged and clr stays Empty.
                        if (lbl.BackColor == m_clrLblActBackGround)
                        {
                            // Removes the clicked phase's bits from the paired entry so only the
                            // other column's phase remains there, unhighlights the label and sets
                            // clr so the textbox is restored further down.
                            if (m_uaHTestWindings[iTestPart] == 3 || m_uaHTestWindings[iTestPart] >= 5)
                            {
                                // deselecting for 2 bushings/windings at a time
                                m_uaHTestWindings[iTestPart] &= (ushort)~uPhase;
                                lbl.BackColor = m_clrLblBackGround;
                                clr = m_OrgTextBackColor;

                                // If the clicked phase's own slot (A slot 0, B slot 1, C slot 2)
                                // is empty after the split, the phase goes back into it as a test
                                // part of its own.
                                if (uPhase == (int)ePhase.A && m_uaHTestWindings[0] == 0)
                                    m_uaHTestWindings[0] = uPhase;
                                else if (uPhase == (int)ePhase.B && m_uaHTestWindings[1] == 0)
                                    m_uaHTestWindings[1] = uPhase;
                                else if (uPhase == (int)ePhase.C && m_uaHTestWindings[2] == 0)
                                    m_uaHTestWindings[2] = uPhase;

                                // When the entry at m_iTestPartWinding2H (1-based) is no longer a
                                // paired value, the pairing flags and the second part number are
                                // cleared. The index m_iTestPartWinding2H - 1 needs that field to
                                // be 1 to 3 here; the select branches below set it to 2 or 3
                                // whenever they write a paired value.
                                if (m_uaHTestWindings[m_iTestPartWinding2H - 1] < 5 && m_uaHTestWindings[m_iTestPartWinding2H - 1] != 3)
                                {
                                    m_iTestPartWinding2H = 0;
                                    m_b2HWindings = false;
                                    m_b2WindingsAtOnce = false;
                                }
                            }
                        }
                        else
                        {
                            /* If user de-selects a winding in one test part and then selects a winding in the current test part, then
                                we will have multiple test parts showing in the b/p phase columns.  Ask the user to deselect before
                                doing this. */
                            if ((uPhase == (int)ePhase.A && lblRh1.BackColor == m_clrLblActBackGround && lblRh2.BackColor == m_clrLblActBackGround) ||
                                (uPhase == (int)ePhase.B && lblRh.BackColor == m_clrLblActBackGround && lblRh2.BackColor == m_clrLblActBackGround) ||
                                (uPhase == (int)ePhase.C && lblRh.BackColor == m_clrLblActBackGround && lblRh1.BackColor == m_clrLblActBackGround))
                            {
                                // Nothing in the winding table changes in this case. With label
                                // text the message is shown and bDisplayMsgBox makes the end of
                                // the method skip the final steps; with empty text no message
                                // appears and the final steps still run on the unchanged table.
                                if (lbl.Text != "")
                                {
                                    bDisplayMsgBox = true;
                                    Program.eShowMsgBox(Program.s_clsLang.strGet_text(eLanguageID.DESELECT_WINDING),
                                        MMessageBox.eMBMsgType.INFO, MMessageBox.eMBButtons.OK);
                                }
                            }
                            else
                            {
                                // Rewrites all three slots as a fixed layout chosen by the clicked
                                // phase and whichever other column is already selected. With a
                                // partner, one slot gets a paired value, the slot of the phase now
                                // held in the pair is emptied, m_iTestPartWinding2H names the
                                // emptied part, m_iTestPartH names the part holding the pair, and
                                // both pairing flags turn on. Alone, the slots go back to 1, 2, 4
                                // and pairing is off. Example: clicking A while B is selected
                                // gives slots 3, 0, 4, test part 1 and second part 2.
                                if (uPhase == (int)ePhase.A)
                                {
                                    if (lblRh1.BackColor == m_clrLblActBackGround)
                                    {
                                        m_iTestPartH = 1;
                                        m_uaHTestWindings[0] = 3;
                                        m_uaHTestWindings[1] = 0;
                                        m_uaHTestWindings[2] = 4;
                                        m_iTestPartWinding2H = 2;
                                        m_b2HWindings = true;
                                        m_b2WindingsAtOnce = true;
                                    }
                                    else if (lblRh2.BackColor == m_clrLblActBackGround)
                                    {
                                        // A with C: the pair sits in slot 0 and C's slot is
                                        // emptied, so the second part number is 3.
                                        m_iTestPartH = 1;
                                        m_uaHTestWindings[0] = 5;
                                        m_uaHTestWindings[1] = 2;
                                        m_uaHTestWindings[2] = 0;
                                        m_iTestPartWinding2H = 3;
                                        m_b2HWindings = true;
                                        m_b2WindingsAtOnce = true;
                                    }
                                    else
                                    {
                                        // A alone: every slot holds its own phase again, the test
                                        // part is 1 and pairing is off.
                                        m_iTestPartH = 1;
                                        m_uaHTestWindings[0] = 1;
                                        m_uaHTestWindings[1] = 2;
                                        m_uaHTestWindings[2] = 4;
                                        m_iTestPartWinding2H = 0;
                                        m_b2HWindings = false;
                                        m_b2WindingsAtOnce = false;
                                    }
                                }
                                else if (uPhase == (int)ePhase.B)
                                {
                                    // B with A gives the same layout as A with B, so the result
                                    // does not depend on click order.
                                    if (lblRh.BackColor == m_clrLblActBackGround)
                                    {
                                        m_iTestPartH = 1;
                                        m_uaHTestWindings[0] = 3;
                                        m_uaHTestWindings[1] = 0;
                                        m_uaHTestWindings[2] = 4;
                                        m_iTestPartWinding2H = 2;
                                        m_b2HWindings = true;
                                        m_b2WindingsAtOnce = true;
                                    }
                                    else if (lblRh2.BackColor == m_clrLblActBackGround)
                                    {
                                        // B with C: the pair sits in slot 1 and C's slot is
                                        // emptied, so the test part is 2 and the second part is 3.
                                        m_iTestPartH = 2;
                                        m_uaHTestWindings[0] = 1;
                                        m_uaHTestWindings[1] = 6;
                                        m_uaHTestWindings[2] = 0;
                                        m_iTestPartWinding2H = 3;
                                        m_b2HWindings = true;
                                        m_b2WindingsAtOnce = true;
                                    }
                                    else
                                    {
                                        // B alone: single layout with test part 2.
                                        m_iTestPartH = 2;
                                        m_uaHTestWindings[0] = 1;
                                        m_uaHTestWindings[1] = 2;
                                        m_uaHTestWindings[2] = 4;
                                        m_iTestPartWinding2H = 0;
                                        m_b2HWindings = false;
                                        m_b2WindingsAtOnce = false;
                                    }
                                }
                                else
                                {
                                    if (lblRh.BackColor == m_clrLblActBackGround)
                                    {
                                        // C with A gives the same layout as A with C.
                                        m_iTestPartH = 1;
                                        m_uaHTestWindings[0] = 5;
                                        m_uaHTestWindings[1] = 2;
                                        m_uaHTestWindings[2] = 0;
                                        m_iTestPartWinding2H = 3;
                                        m_b2HWindings = true;
                                        m_b2WindingsAtOnce = true;
                                    }
                                    else if (lblRh1.BackColor == m_clrLblActBackGround)
                                    {
                                        // C with B gives the same layout as B with C.
                                        m_iTestPartH = 2;
                                        m_uaHTestWindings[0] = 1;
                                        m_uaHTestWindings[1] = 6;
                                        m_uaHTestWindings[2] = 0;
                                        m_iTestPartWinding2H = 3;
                                        m_b2HWindings = true;
                                        m_b2WindingsAtOnce = true;
                                    }
                                    else
                                    {
                                        // C alone: single layout with test part 3.
                                        m_iTestPartH = 3;
                                        m_uaHTestWindings[0] = 1;
                                        m_uaHTestWindings[1] = 2;
                                        m_uaHTestWindings[2] = 4;
                                        m_iTestPartWinding2H = 0;
                                        m_b2HWindings = false;
                                        m_b2WindingsAtOnce = false;
                                    }
                                }

                                // The label is highlighted only when it has text; clr then makes
                                // the shared colouring step below light its textbox.
                                if (lbl.Text != "")
                                {
                                    lbl.BackColor = m_clrLblActBackGround;
                                    clr = c_ActiveColor;
                                }
                            }
                        }

                        // Colours the clicked column's textbox with clr: on the tap side it is the
                        // box in row m_iRow, otherwise the row-1 box. In paired mode lbl is still
                        // the clicked label, so the reference comparisons pick its column.
                        if (clr != Color.Empty)
                        {
                            if (m_clsCF.m_iNumTaps > 1 && m_clsCF.m_bTapSideH == true)
                            {
                                if (lbl == lblRh)
                                {
                                    if (m_iRow == 1)
                                        txtRh.BackColor = clr;
                                    else if (m_iRow == 2)
                                        txtRh_1.BackColor = clr;
                                    else if (m_iRow == 3)
                                        txtRh_2.BackColor = clr;
                                }
                                else if (lbl == lblRh1)
                                {
                                    if (m_iRow == 1)
                                        txtRh1.BackColor = clr;
                                    else if (m_iRow == 2)
                                        txtRh1_1.BackColor = clr;
                                    else if (m_iRow == 3)
                                        txtRh1_2.BackColor = clr;
                                }
                                else if (lbl == lblRh2)
                                {
                                    if (m_iRow == 1)
                                        txtRh2.BackColor = clr;
                                    else if (m_iRow == 2)
                                        txtRh2_1.BackColor = clr;
                                    else if (m_iRow == 3)
                                        txtRh2_2.BackColor = clr;
                                }
                            }
                            else
                            {
                                if (lbl == lblRh)
                                    txtRh.BackColor = clr;
                                else if (lbl == lblRh1)
                                    txtRh1.BackColor = clr;
                                else if (lbl == lblRh2)
                                    txtRh2.BackColor = clr;
                            }
                        }

                        // Publishes the active part's slot as the current high-side mask. Example:
                        // after A and then B are selected, the test part is 1 and the slots are 3,
                        // 0, 4, so m_uHTestWindings becomes 3. The index m_iTestPartH - 1 needs
                        // m_iTestPartH to be 1 to 3 here.
                        m_uHTestWindings = m_uaHTestWindings[m_iTestPartH - 1];
                    }
                }
                else
                {
                    
                        // Same search as the high side, against the low-side winding array.
                        if ((uPhase & m_uaXTestWindings[0]) != 0)
                            iTestPart = 0;
                        else if ((uPhase & m_uaXTestWindings[1]) != 0)
                            iTestPart = 1;
                        else if ((uPhase & m_uaXTestWindings[2]) != 0)
                            iTestPart = 2;
                        else
                            iTestPart = 0;
                  

                    /* for Wye/Wye YES on primary or secondary transformer, user can only select 1 winding column
                        for Wye/Wye YES on tertiary transformer, user can only select 2 winding column
                        for Wye/Wye YES on both primary and secondary User can select all 3 winding columns, but not 2 at a time */
                    if ((m_clsCF.m_bTertiary == true && Program.clsXFD.m_bYNTertiary == false) ||
                        (m_clsCF.m_bTertiary == false && Program.clsXFD.m_bYNSecondary == false) || (Program.s_eMTOModel == eMTOModel.MODEL_MTO_NONE && ((m_clsCF.m_bTertiary == true && Program.clsXFD.m_bYNTertiary == true) || (m_clsCF.m_bTertiary == false && Program.clsXFD.m_bYNSecondary == true)) && Program.clsTD.m_xfmrCfgData.m_bHSide))
                    {
                        // Single-column mode for the low side, taken when the relevant wye flag
                        // (tertiary when m_bTertiary is set, otherwise secondary) is off, or when
                        // it is on with MODEL_MTO_NONE and m_bHSide set in the config; otherwise
                        // the paired rules below apply.
                        if (lbl.BackColor != m_clrLblActBackGround)
                        {
                            // Empty label text marks an unused column, which cannot be selected.
                            if (lbl.Text != "")
                            {
                                lbl.BackColor = m_clrLblActBackGround;
                                txtbox.BackColor = c_ActiveColor;

                                // A column selected earlier is switched back: A or B pick that
                                // column, and any other nonzero mask picks the C column.
                                if (uPhases != 0)
                                {
                                    if (uPhases == (int)ePhase.A)
                                    {
                                        lbl = lblRx;
                                        // Row-specific boxes exist only when the low side carries
                                        // the taps, that is, when m_bTapSideH is false.
                                        if (m_clsCF.m_iNumTaps > 1 && m_clsCF.m_bTapSideH == false)
                                        {
                                            if (m_iRow == 1)
                                                txtbox = txtRx;
                                            else if (m_iRow == 2)
                                                txtbox = txtRx_1;
                                            else if (m_iRow == 3)
                                                txtbox = txtRx_2;
                                        }
                                        else
                                            txtbox = txtRx;
                                    }
                                    else if (uPhases == (int)ePhase.B)
                                    {
                                        lbl = lblRx1;
                                        if (m_clsCF.m_iNumTaps > 1 && m_clsCF.m_bTapSideH == false)
                                        {
                                            if (m_iRow == 1)
                                                txtbox = txtRx1;
                                            else if (m_iRow == 2)
                                                txtbox = txtRx1_1;
                                            else if (m_iRow == 3)
                                                txtbox = txtRx1_2;
                                        }
                                        else
                                            txtbox = txtRx1;
                                    }
                                    else
                                    {
                                        lbl = lblRx2;
                                        if (m_clsCF.m_iNumTaps > 1 && m_clsCF.m_bTapSideH == false)
                                        {
                                            if (m_iRow == 1)
                                                txtbox = txtRx2;
                                            else if (m_iRow == 2)
                                                txtbox = txtRx2_1;
                                            else if (m_iRow == 3)
                                                txtbox = txtRx2_2;
                                        }
                                        else
                                            txtbox = txtRx2;
                                    }
                                   
                                    // Restores the old low-side column; the clicked one keeps its
                                    // active colours.
                                    lbl.BackColor = m_clrLblBackGround;
                                    txtbox.BackColor = m_OrgTextBackColor;
                                }

                                // Single-phase vector groups fix the low-side test part at 1;
                                // otherwise the number is iTestPart made 1-based.
                                if (Program.clsXFD.bIs_single_phase(m_clsCF.m_strVectorGroup))
                                {
                                    m_uaXTestWindings[iTestPart] = uPhase; // this is the current test part winding
                                    m_iTestPartX = 1;  // always first test part for single phase voltage
                                    m_uXTestWindings = 1; // only have one test part, we will not use uGet_winding_for_this_test_part()
                                }
                                else
                                {
                                    m_uaXTestWindings[iTestPart] = uPhase; // this is the current test part winding
                                    m_iTestPartX = iTestPart + 1;  // this is the current test part number
                                    m_uXTestWindings = uPhase;
                                }
                            }
                        }
                        else
                        {
                            // Deselecting clears the low-side slot, test part number and active
                            // mask to 0.
                            lbl.BackColor = m_clrLblBackGround;
                            txtbox.BackColor = m_OrgTextBackColor;

                            if (Program.clsXFD.bIs_single_phase(m_clsCF.m_strVectorGroup))
                            {
                                m_uaXTestWindings[iTestPart] = 0; // this test part winding is off
                                m_iTestPartX = 0;
                                m_uXTestWindings = 0; // If all are off: winding off and test part off
                            }
                            else
                            {
                                m_uaXTestWindings[iTestPart] = 0;
                                m_iTestPartX = 0;
                                m_uXTestWindings = 0;
                            }
                        }
                    }
                    else // can only select primary of tertiary bushings on 2 bushing at one time
                    {
                        // Paired-mode deselect for the low side; only a column whose test part
                        // holds a paired value (3 or at least 5) is split, and any other selected
                        // column is left unchanged.
                        if (lbl.BackColor == m_clrLblActBackGround)
                        {
                            if (m_uaXTestWindings[iTestPart] == 3 || m_uaXTestWindings[iTestPart] >= 5)
                            {
                                // deselecting for 2 bushings/windings at a time
                                m_uaXTestWindings[iTestPart] &= (ushort)~uPhase;
                                lbl.BackColor = m_clrLblBackGround;
                                clr = m_OrgTextBackColor;

                                // If the clicked phase's own slot was emptied by the pairing, the
                                // phase returns to it as a test part of its own.
                                if (uPhase == (int)ePhase.A && m_uaXTestWindings[0] == 0)
                                    m_uaXTestWindings[0] = uPhase;
                                else if (uPhase == (int)ePhase.B && m_uaXTestWindings[1] == 0)
                                    m_uaXTestWindings[1] = uPhase;
                                else if (uPhase == (int)ePhase.C && m_uaXTestWindings[2] == 0)
                                    m_uaXTestWindings[2] = uPhase;

                                // Clears the low-side pairing state once the entry at
                                // m_iTestPartWinding2X is no longer paired; that field must be 1
                                // to 3 for the index to be valid.
                                if (m_uaXTestWindings[m_iTestPartWinding2X - 1] < 5 && m_uaXTestWindings[m_iTestPartWinding2X - 1] != 3)
                                {
                                    m_iTestPartWinding2X = 0;
                                    m_b2XWindings = false;
                                    m_b2WindingsAtOnce = false;
                                }
                            }
                        }
                        else
                        {
                            /* If user de-selects a winding in one test part and then selects a winding in the current test part, then
                                we will have multiple test parts showing in the b/p phase columns.  Ask the user to deselect before
                                doing this. */
                            if ((uPhase == (int)ePhase.A && lblRx1.BackColor == m_clrLblActBackGround && lblRx2.BackColor == m_clrLblActBackGround) ||
                                (uPhase == (int)ePhase.B && lblRx.BackColor == m_clrLblActBackGround && lblRx2.BackColor == m_clrLblActBackGround) ||
                                (uPhase == (int)ePhase.C && lblRx.BackColor == m_clrLblActBackGround && lblRx1.BackColor == m_clrLblActBackGround))
                            {
                                // Low-side counterpart of the deselect prompt; the table is not
                                // touched, and with label text the final steps are skipped.
                                if (lbl.Text != "")
                                {
                                    bDisplayMsgBox = true;
                                    Program.eShowMsgBox("You must de-select a winding.",
                                        MMessageBox.eMBMsgType.INFO, MMessageBox.eMBButtons.OK);
                                }
                            }
                            else
                            {
                                // Same fixed layouts as the high side, written to the X array,
                                // m_iTestPartX and m_iTestPartWinding2X; m_b2WindingsAtOnce is
                                // shared with the high side.
                                if (uPhase == (int)ePhase.A)
                                {
                                    if (lblRx1.BackColor == m_clrLblActBackGround)
                                    {
                                        m_iTestPartX = 1;
                                        m_uaXTestWindings[0] = 3;
                                        m_uaXTestWindings[1] = 0;
                                        m_uaXTestWindings[2] = 4;
                                        m_iTestPartWinding2X = 2;
                                        m_b2XWindings = true;
                                        m_b2WindingsAtOnce = true;
                                    }
                                    else if (lblRx2.BackColor == m_clrLblActBackGround)
                                    {
                                        // A with C: the pair sits in slot 0 and C's slot is
                                        // emptied.
                                        m_iTestPartX = 1;
                                        m_uaXTestWindings[0] = 5;
                                        m_uaXTestWindings[1] = 2;
                                        m_uaXTestWindings[2] = 0;
                                        m_iTestPartWinding2X = 3;
                                        m_b2XWindings = true;
                                        m_b2WindingsAtOnce = true;
                                    }
                                    else
                                    {
                                        m_iTestPartX = 1;
                                        m_uaXTestWindings[0] = 1;
                                        m_uaXTestWindings[1] = 2;
                                        m_uaXTestWindings[2] = 4;
                                        m_iTestPartWinding2X = 0;
                                        m_b2XWindings = false;
                                        m_b2WindingsAtOnce = false;
                                    }
                                }
                                else if (uPhase == (int)ePhase.B)
                                {
                                    if (lblRx.BackColor == m_clrLblActBackGround)
                                    {
                                        m_iTestPartX = 1;
                                        m_uaXTestWindings[0] = 3;
                                        m_uaXTestWindings[1] = 0;
                                        m_uaXTestWindings[2] = 4;
                                        m_iTestPartWinding2X = 2;
                                        m_b2XWindings = true;
                                        m_b2WindingsAtOnce = true;
                                    }
                                    else if (lblRx2.BackColor == m_clrLblActBackGround)
                                    {
                                        // B with C: the pair sits in slot 1 and the test part is
                                        // 2.
                                        m_iTestPartX = 2;
                                        m_uaXTestWindings[0] = 1;
                                        m_uaXTestWindings[1] = 6;
                                        m_uaXTestWindings[2] = 0;
                                        m_iTestPartWinding2X = 3;
                                        m_b2XWindings = true;
                                        m_b2WindingsAtOnce = true;
                                    }
                                    else
                                    {
                                        m_iTestPartX = 2;
                                        m_uaXTestWindings[0] = 1;
                                        m_uaXTestWindings[1] = 2;
                                        m_uaXTestWindings[2] = 4;
                                        m_iTestPartWinding2X = 0;
                                        m_b2XWindings = false;
                                        m_b2WindingsAtOnce = false;
                                    }
                                }
                                else
                                {
                                    if (lblRx.BackColor == m_clrLblActBackGround)
                                    {
                                        m_iTestPartX = 1;
                                        m_uaXTestWindings[0] = 5;
                                        m_uaXTestWindings[1] = 2;
                                        m_uaXTestWindings[2] = 0;
                                        m_iTestPartWinding2X = 3;
                                        m_b2XWindings = true;
                                        m_b2WindingsAtOnce = true;
                                    }
                                    else if (lblRx1.BackColor == m_clrLblActBackGround)
                                    {
                                        m_iTestPartX = 2;
                                        m_uaXTestWindings[0] = 1;
                                        m_uaXTestWindings[1] = 6;
                                        m_uaXTestWindings[2] = 0;
                                        m_iTestPartWinding2X = 3;
                                        m_b2XWindings = true;
                                        m_b2WindingsAtOnce = true;
                                    }
                                    else
                                    {
                                        // C alone: single layout with test part 3.
                                        m_iTestPartX = 3;
                                        m_uaXTestWindings[0] = 1;
                                        m_uaXTestWindings[1] = 2;
                                        m_uaXTestWindings[2] = 4;

                                        m_iTestPartWinding2X = 0;
                                        m_b2XWindings = false;
                                        m_b2WindingsAtOnce = false;
                                    }
                                }

                                // Highlights only a label that has text; clr drives the textbox
                                // colouring below.
                                if (lbl.Text != "")
                                {
                                    lbl.BackColor = m_clrLblActBackGround;
                                    clr = c_ActiveColor;
                                }
                            }
                        }

                        // Colours the clicked low-side textbox, row-specific only when the taps
                        // are on the low side.
                        if (clr != Color.Empty)
                        {
                            if (m_clsCF.m_iNumTaps > 1 && m_clsCF.m_bTapSideH == false)
                            {
                                if (lbl == lblRx)
                                {
                                    if (m_iRow == 1)
                                        txtRx.BackColor = clr;
                                    else if (m_iRow == 2)
                                        txtRx_1.BackColor = clr;
                                    else if (m_iRow == 3)
                                        txtRx_2.BackColor = clr;
                                }
                                else if (lbl == lblRx1)
                                {
                                    if (m_iRow == 1)
                                        txtRx1.BackColor = clr;
                                    else if (m_iRow == 2)
                                        txtRx1_1.BackColor = clr;
                                    else if (m_iRow == 3)
                                        txtRx1_2.BackColor = clr;
                                }
                                else if (lbl == lblRx2)
                                {
                                    if (m_iRow == 1)
                                        txtRx2.BackColor = clr;
                                    else if (m_iRow == 2)
                                        txtRx2_1.BackColor = clr;
                                    else if (m_iRow == 3)
                                        txtRx2_2.BackColor = clr;
                                }
                            }
                            else
                            {
                                if (lbl == lblRx)
                                    txtRx.BackColor = clr;
                                else if (lbl == lblRx1)
                                    txtRx1.BackColor = clr;
                                else if (lbl == lblRx2)
                                    txtRx2.BackColor = clr;
                            }
                        }

                        // Publishes the active low-side slot; m_iTestPartX must be 1 to 3 here for
                        // the index to be valid.
                        m_uXTestWindings = m_uaXTestWindings[m_iTestPartX - 1];
                    }

                }

                // Skipped after a deselect prompt, so in that case only the reset at the start has
                // run. vCalc_test_part runs before vAdd, and the jumper message gets both current
                // test part numbers, which are 0 on a side after a single-column deselect.
                if (bDisplayMsgBox == false)
                {
                    vCalc_test_part();
                    m_clsTestSetup.vAdd();
                    vDisplay_jumper_msgbox(m_iTestPartH, m_iTestPartX);
                }
            }
        }

        /// <summary>
        /// A label click reaches the selection logic only when the column has text and the high
        /// side has more than one phase to test.
        /// </summary>
        void lblRh_Click(object sender, System.EventArgs e)
        {
            if (lblRh.Text != "" && m_iNumPhasesForTestingH > 1)
                vProcess_winding_column_selection(lblRh, true, (int)ePhase.A);
        }

        void lblRh1_Click(object sender, System.EventArgs e)
        {
            if (lblRh1.Text != "" && m_iNumPhasesForTestingH > 1)
                vProcess_winding_column_selection(lblRh1, true, (int)ePhase.B);
        }

        void lblRh2_Click(object sender, System.EventArgs e)
        {
            if (lblRh2.Text != "" && m_iNumPhasesForTestingH > 1)
                vProcess_winding_column_selection(lblRh2, true, (int)ePhase.C);
        }

        /// <summary>
        /// Textbox clicks route to the same column's label and phase but skip the text and
        /// phase-count checks, leaving only the checks inside vProcess_winding_column_selection.
        /// </summary>
        void txtRh_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            vProcess_winding_column_selection(lblRh, true, (int)ePhase.A);
        }

        void txtRh1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            vProcess_winding_column_selection(lblRh1, true, (int)ePhase.B);
        }

        void txtRh2_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            vProcess_winding_column_selection(lblRh2, true, (int)ePhase.C);
        }

        /// <summary>
        /// The low side uses the same gate with m_iNumPhasesForTestingX.
        /// </summary>
        void lblRx_Click(object sender, System.EventArgs e)
        {
            if (lblRx.Text != "" && m_iNumPhasesForTestingX > 1)
                vProcess_winding_column_selection(lblRx, false, (int)ePhase.A);
        }

        void lblRx1_Click(object sender, System.EventArgs e)
        {
            if (lblRx1.Text != "" && m_iNumPhasesForTestingX > 1)
                vProcess_winding_column_selection(lblRx1, false, (int)ePhase.B);
        }

        void lblRx2_Click(object sender, System.EventArgs e)
        {
            if (lblRx2.Text != "" && m_iNumPhasesForTestingX > 1)
                vProcess_winding_column_selection(lblRx2, false, (int)ePhase.C);
        }

        /// <summary>
        /// Low-side textbox clicks route to their column without the label's gate.
        /// </summary>
        void txtRx_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            vProcess_winding_column_selection(lblRx, false, (int)ePhase.A);
        }

        void txtRx1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            vProcess_winding_column_selection(lblRx1, false, (int)ePhase.B);
        }

        void txtRx2_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            vProcess_winding_column_selection(lblRx2, false, (int)ePhase.C);
        }

        /// <summary>
		/// Determine which test part to process next and send back new test part test settings
		/// </summary>
		/// <param name="iTestPartH">High test part</param>
		/// <param name="iTestPartX">X low test part</param>
		/// <returns>0 if there is no new test parts, 1 if there is a new set</returns>
		int iGet_next_test_part(ref int iTestPartH, ref int iTestPartX)
		{
			// Candidates start at 0, which means no next part on that side; both end up copied
			// into the ref parameters.
			int iTestPartTempH = 0;
			int iTestPartTempX = 0;
			
			// The search runs only while moving to the next tap with no next part already pending;
			// otherwise the caller's values pass straight through and the winding masks are not
			// touched.
			if (m_bHaveNextTestPart == false && m_bGoingToNextTap == true)
			{
				// Get next test part for high voltage
				if (m_iTestPartH == 1)
				{
					// Searches forward from the current high-side part with wrap-around: from 1
					// try 2 then 3, from 2 try 3 then 1, from 3 try 1 then 2. A candidate needs a
					// nonzero slot and must either be untested or have m_bNextPrev set. A current
					// part of 0 leaves the candidate at 0. Example: part 1, part 2 already tested,
					// slot 2 nonzero and untested, m_bNextPrev false gives 3.
					if ((m_bPhasesTestedH[1] == false || m_bNextPrev == true) && m_uaHTestWindings[1] != 0)
						iTestPartTempH = 2;
					else if ((m_bPhasesTestedH[2] == false || m_bNextPrev == true) && m_uaHTestWindings[2] != 0)
						iTestPartTempH = 3;
				}
				else if (m_iTestPartH == 2)
				{
					if ((m_bPhasesTestedH[2] == false || m_bNextPrev == true) && m_uaHTestWindings[2] != 0)
						iTestPartTempH = 3;
					else if ((m_bPhasesTestedH[0] == false || m_bNextPrev == true) && m_uaHTestWindings[0] != 0)
						iTestPartTempH = 1;
				}
				else if (m_iTestPartH == 3)
				{
					if ((m_bPhasesTestedH[0] == false || m_bNextPrev == true) && m_uaHTestWindings[0] != 0)
						iTestPartTempH = 1;
					else if ((m_bPhasesTestedH[1] == false || m_bNextPrev == true) && m_uaHTestWindings[1] != 0)
						iTestPartTempH = 2;
				}

				// Get next test part for low voltage
				if (m_iTestPartX == 1)
				{
					// The same wrap-around search on the low side, using m_bPhasesTestedX and the
					// X slots.
					if ((m_bPhasesTestedX[1] == false || m_bNextPrev == true) && m_uaXTestWindings[1] != 0)
						iTestPartTempX = 2;
					else if ((m_bPhasesTestedX[2] == false || m_bNextPrev == true) && m_uaXTestWindings[2] != 0)
                        iTestPartTempX = 3;
				}
				else if (m_iTestPartX == 2)
				{
					if ((m_bPhasesTestedX[2] == false || m_bNextPrev == true) && m_uaXTestWindings[2] != 0)
						iTestPartTempX = 3;
					else if ((m_bPhasesTestedX[0] == false || m_bNextPrev == true) && m_uaXTestWindings[0] != 0)
						iTestPartTempX = 1;
				}
				else if (m_iTestPartX == 3)
				{
					if ((m_bPhasesTestedX[0] == false || m_bNextPrev == true) && m_uaXTestWindings[0] != 0)
						iTestPartTempX = 1;
                    else if ((m_bPhasesTestedX[1] == false || m_bNextPrev == true) && m_uaXTestWindings[1] != 0)
						iTestPartTempX = 2;
				}

                // Checks the high candidate: a part whose winding name is empty drops to 0 and
                // clears the mask. Otherwise, when bGet_test_setup returns false the mask becomes
                // that part's single phase; when it returns true this method leaves
                // m_uHTestWindings as it was.
                switch (iTestPartTempH)
				{
					case 1:
						// Only part 1 is also dropped in a Quick test while two windings are
						// paired at once.
						if ((m_b2WindingsAtOnce == true && m_clsCF.m_strTestType == "Quick") || m_clsCF.m_strHWinding == "")
						{
							iTestPartTempH = 0;
							m_uHTestWindings = 0;
						}
						else if (m_clsTestSetup.bGet_test_setup(iTestPartTempH, 0) == false)
							m_uHTestWindings = (ushort)ePhase.A;
						break;
					case 2:
						if (m_clsCF.m_strHWinding1 == "")
						{
							iTestPartTempH = 0;
							m_uHTestWindings = 0;
						}
						else if (m_clsTestSetup.bGet_test_setup(iTestPartTempH, 0) == false)
							m_uHTestWindings = (ushort)ePhase.B;
						break;
					case 3:
						if (m_clsCF.m_strHWinding2 == "")
						{
							iTestPartTempH = 0;
							m_uHTestWindings = 0;
						}
						else if (m_clsTestSetup.bGet_test_setup(iTestPartTempH, 0) == false)
							m_uHTestWindings = (ushort)ePhase.C;
						break;
                    // No candidate means no next high-side winding, so the active mask is cleared.
                    default:  // No test part
                        m_uHTestWindings = 0;
                        break;
				}

                // Low voltage
				switch (iTestPartTempX)
				{
					// Checks the low candidate the same way, with the Quick and paired check again
					// only on part 1.
					case 1:
						if ((m_b2WindingsAtOnce == true && m_clsCF.m_strTestType == "Quick") || m_clsCF.m_strXWinding == "")
						{
							iTestPartTempX = 0;
							m_uXTestWindings = 0;
						}
						else if (m_clsTestSetup.bGet_test_setup(0, iTestPartTempX) == false)
							m_uXTestWindings = (ushort)ePhase.A;
						break;
					case 2:
						if (m_clsCF.m_strXWinding1 == "")
						{
							iTestPartTempX = 0;
							m_uXTestWindings = 0;
						}
						else if (m_clsTestSetup.bGet_test_setup(0, iTestPartTempX) == false)
							m_uXTestWindings = (ushort)ePhase.B;
						break;
					case 3:
						if (m_clsCF.m_strXWinding2 == "")
						{
							iTestPartTempX = 0;
							m_uXTestWindings = 0;
						}
						else if (m_clsTestSetup.bGet_test_setup(0, iTestPartTempX) == false)
							m_uXTestWindings = (ushort)ePhase.C;
						break;
                    // No low-side candidate clears the low-side mask.
                    default:  // No test part
                        m_uXTestWindings = 0;
                        break;
				}
			}
			else
			{
				// Pass-through case: the returned parts are the caller's own inputs.
				iTestPartTempH = iTestPartH;
				iTestPartTempX = iTestPartX;
			}

			iTestPartH = iTestPartTempH;
			iTestPartX = iTestPartTempX;

			// Returns 1 when either side has a part and 0 only when both are 0. Example: high 3
			// and low 0 returns 1.
			return (iTestPartH == 0 && iTestPartX == 0 ? 0 : 1);
		}
    }
}
