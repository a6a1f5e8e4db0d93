/*
 * Drives a three-row scrolling grid of X tap text boxes, the phase-completion checks, the launch
 * of an external setup program and the per-tap resistance graph. The grid rows are the unsuffixed
 * boxes, the _1 boxes and the _2 boxes. vShift_tap_data_X moves the shared m_txt* target
 * references to the next or previous row. When the cursor is already at an edge, it instead
 * scrolls the row texts and break-before-make highlight colors, then calls
 * vPopulate_row_shifted_in_X to fill the target row from the m_clsDF tap data. vSet_phase_tested
 * fills the per-phase flags that bAre_all_phases_tested and its H and X helpers read. vSetup_graph
 * must run before vSave_graph_data, because it allocates the per-phase arrays and sets the
 * GraphMax and GraphMin starting values that the first saved value replaces.
 */
using System;
using System.Windows.Forms;
using MMessageBox;
using DorroNix;

namespace PelroTo
{
    public partial class frmExtTest : Form
    {
        /// <summary>
        /// Steps m_iRow in direction ettd and keeps it within 1 to 3. Forward from 1 targets the _1
        /// boxes and sets the row to 2. From 2 it targets _2 and sets the row to 3. At 3 it scrolls
        /// up and refills the targets, and the row stays 3. Backward from 3 targets _1, from 2
        /// targets the unsuffixed boxes, and from 1 scrolls down and refills. Afterwards the active
        /// resistance boxes are re-marked, and when bClearFields is true the active one is emptied.
        /// </summary>
        private void vShift_tap_data_X(frmExtTest.eTapTestDir ettd, bool bClearFields)
        {

            // Reset first so a second-winding box is kept only when a branch below assigns one;
            // the null check near the end skips all winding-2 handling otherwise.
            m_txtRxWinding2 = null;

            // don't shift the x values if we are at the last row, instead, shift in the data

            // shift up
            if (ettd == frmExtTest.eTapTestDir.TTD_FORWARD)
            {
                // Rows 1 and 2 still have room, so only the target references move and no text is
                // copied.
                if (m_iRow == 1)
                {
                    m_txtXNum = txtXNum_1;
                    m_txtXTap = txtXTap_1;
                    m_txtXI = txtXI_1;
                    m_txtRx = txtRx_1;
                    m_txtRx1 = txtRx1_1;
                    m_txtRx2 = txtRx2_1;
                    m_txtRxStability = txtRxStability_1;

                    m_txtXBreakB4Make = txtXBreakB4Make_1;
                    m_txtX1BreakB4Make = txtX1BreakB4Make_1;
                    m_txtX2BreakB4Make = txtX2BreakB4Make_1;

                    // The second-winding box is chosen by m_iTestPartWinding2X within the same
                    // row; any value other than 1, 2 or 3 leaves it null.
                    if (m_b2WindingsAtOnce && m_b2XWindings)
                    {
                        if (m_iTestPartWinding2X == 1)
                            m_txtRxWinding2 = txtRx_1;
                        else if (m_iTestPartWinding2X == 2)
                            m_txtRxWinding2 = txtRx1_1;
                        else if (m_iTestPartWinding2X == 3)
                            m_txtRxWinding2 = txtRx2_1;
                    }
                }
                else if (m_iRow == 2)
                {
                    m_txtXNum = txtXNum_2;
                    m_txtXTap = txtXTap_2;
                    m_txtXI = txtXI_2;
                    m_txtRx = txtRx_2;
                    m_txtRx1 = txtRx1_2;
                    m_txtRx2 = txtRx2_2;
                    m_txtRxStability = txtRxStability_2;

                    m_txtXBreakB4Make = txtXBreakB4Make_2;
                    m_txtX1BreakB4Make = txtX1BreakB4Make_2;
                    m_txtX2BreakB4Make = txtX2BreakB4Make_2;

                    if (m_b2WindingsAtOnce && m_b2XWindings)
                    {
                        if (m_iTestPartWinding2X == 1)
                            m_txtRxWinding2 = txtRx_2;
                        else if (m_iTestPartWinding2X == 2)
                            m_txtRxWinding2 = txtRx1_2;
                        else if (m_iTestPartWinding2X == 3)
                            m_txtRxWinding2 = txtRx2_2;
                    }
                }
                else
                {
                    // At row 3 the grid is full, so its contents scroll up: the unsuffixed row
                    // takes row 1's text and row 1 takes row 2's, which frees row 2. The m_txt*
                    // targets are not reassigned here and keep what the previous call set.
                    SetPropText(txtXNum_1.Text, txtXNum);
                    SetPropText(txtXTap_1.Text, txtXTap);
                    SetPropText(txtXI_1.Text, txtXI);

                    SetPropText(txtRx_1.Text, txtRx);
                    SetPropText(txtRx1_1.Text, txtRx1);
                    SetPropText(txtRx2_1.Text, txtRx2);
                    SetPropText(txtRxStability_1.Text, txtRxStability);

                    SetPropText(txtXBreakB4Make_1.Text, txtXBreakB4Make);
                    SetPropText(txtX1BreakB4Make_1.Text, txtX1BreakB4Make);
                    SetPropText(txtX2BreakB4Make_1.Text, txtX2BreakB4Make);

                    SetPropText(txtXNum_2.Text, txtXNum_1);
                    SetPropText(txtXTap_2.Text, txtXTap_1);
                    SetPropText(txtXI_2.Text, txtXI_1);

                    SetPropText(txtRx_2.Text, txtRx_1);
                    SetPropText(txtRx1_2.Text, txtRx1_1);
                    SetPropText(txtRx2_2.Text, txtRx2_1);
                    SetPropText(txtRxStability_2.Text, txtRxStability_1);

                    SetPropText(txtXBreakB4Make_2.Text, txtXBreakB4Make_1);
                    SetPropText(txtX1BreakB4Make_2.Text, txtX1BreakB4Make_1);
                    SetPropText(txtX2BreakB4Make_2.Text, txtX2BreakB4Make_1);

                    // Highlight colors travel with the text. The unsuffixed row's highlight is
                    // cleared first because the content it marked has scrolled off.
                    if (txtXBreakB4Make.BackColor == c_BB4MBackColor)
                        SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtXBreakB4Make);
                    if (txtX1BreakB4Make.BackColor == c_BB4MBackColor)
                        SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtX1BreakB4Make);
                    if (txtX2BreakB4Make.BackColor == c_BB4MBackColor)
                        SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtX2BreakB4Make);

                    // Row 1 is handled before row 2. If row 2's highlight moved into row 1 first,
                    // this check would see it and carry it on into the unsuffixed row.
                    if (txtXBreakB4Make_1.BackColor == c_BB4MBackColor)
                    {
                        SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtXBreakB4Make);
                        SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtXBreakB4Make_1);
                    }
                    if (txtX1BreakB4Make_1.BackColor == c_BB4MBackColor)
                    {
                        SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtX1BreakB4Make);
                        SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtX1BreakB4Make_1);
                    }
                    if (txtX2BreakB4Make_1.BackColor == c_BB4MBackColor)
                    {
                        SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtX2BreakB4Make);
                        SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtX2BreakB4Make_1);
                    }
                    if (txtXBreakB4Make_2.BackColor == c_BB4MBackColor)
                    {
                        SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtXBreakB4Make_1);
                        SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtXBreakB4Make_2);
                    }
                    if (txtX1BreakB4Make_2.BackColor == c_BB4MBackColor)
                    {
                        SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtX1BreakB4Make_1);
                        SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtX1BreakB4Make_2);
                    }
                    if (txtX2BreakB4Make_2.BackColor == c_BB4MBackColor)
                    {
                        SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtX2BreakB4Make_1);
                        SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtX2BreakB4Make_2);
                    }

                    // The second-winding box is taken from row 2, the row being refilled.
                    if (m_b2WindingsAtOnce && m_b2XWindings)
                    {
                        if (m_iTestPartWinding2X == 1)
                            m_txtRxWinding2 = txtRx_2;
                        else if (m_iTestPartWinding2X == 2)
                            m_txtRxWinding2 = txtRx1_2;
                        else if (m_iTestPartWinding2X == 3)
                            m_txtRxWinding2 = txtRx2_2;
                    }


                    // m_bNextPrev chooses whether the current tap index or the next one supplies
                    // the stored data for the freed row.
                    int iShiftedTapIndex;
                    if (m_bNextPrev)
                        iShiftedTapIndex = m_iTapIndex;
                    else
                        iShiftedTapIndex = m_iNextTapIndex;
                    vPopulate_row_shifted_in_X(iShiftedTapIndex);
                }
                // Advance and cap at 3, so every later forward call at the last row scrolls again
                // instead of moving.
                m_iRow++;
                if (m_iRow > 3)
                    m_iRow = 3;
            }

            // shift down
            else
            {
                // don't shift the x values if we are at the first row, instead, shift in the data
                m_iRow--;
                bool bFirstRow;
                // Dropping below 1 means the cursor was already on the first row. bFirstRow
                // records that a downward scroll is needed, and the counter is clamped back to 1.
                if (m_iRow < 1)
                {
                    bFirstRow = true;
                    m_iRow = 1;
                }
                else
                {
                    bFirstRow = false;
                }

                // After the decrement, 2 means the cursor came from row 3, so it now targets the
                // _1 boxes.
                if (m_iRow == 2)
                {
                    m_txtXNum = txtXNum_1;
                    m_txtXTap = txtXTap_1;
                    m_txtXI = txtXI_1;
                    m_txtRx = txtRx_1;
                    m_txtRx1 = txtRx1_1;
                    m_txtRx2 = txtRx2_1;
                    m_txtRxStability = txtRxStability_1;

                    m_txtXBreakB4Make = txtXBreakB4Make_1;
                    m_txtX1BreakB4Make = txtX1BreakB4Make_1;
                    m_txtX2BreakB4Make = txtX2BreakB4Make_1;

                    if (m_b2WindingsAtOnce && m_b2XWindings)
                    {
                        if (m_iTestPartWinding2X == 1)
                            m_txtRxWinding2 = txtRx_1;
                        else if (m_iTestPartWinding2X == 2)
                            m_txtRxWinding2 = txtRx1_1;
                        else if (m_iTestPartWinding2X == 3)
                            m_txtRxWinding2 = txtRx2_1;
                    }
                }
                else
                {
                    // Coming from row 2, the cursor only moves to the unsuffixed top row, and no
                    // text is copied.
                    if (!bFirstRow)
                    {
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
                        // Scroll down, copying row 1 into row 2 before copying the top row into
                        // row 1. The reverse order would overwrite row 1 before it was copied.
                        SetPropText(txtXNum_1.Text, txtXNum_2);
                        SetPropText(txtXTap_1.Text, txtXTap_2);
                        SetPropText(txtXI_1.Text, txtXI_2);

                        SetPropText(txtRx_1.Text, txtRx_2);
                        SetPropText(txtRx1_1.Text, txtRx1_2);
                        SetPropText(txtRx2_1.Text, txtRx2_2);
                        SetPropText(txtRxStability_1.Text, txtRxStability_2);

                        SetPropText(txtXBreakB4Make_1.Text, txtXBreakB4Make_2);
                        SetPropText(txtX1BreakB4Make_1.Text, txtX1BreakB4Make_2);
                        SetPropText(txtX2BreakB4Make_1.Text, txtX2BreakB4Make_2);

                        SetPropText(txtXNum.Text, txtXNum_1);
                        SetPropText(txtXTap.Text, txtXTap_1);
                        SetPropText(txtXI.Text, txtXI_1);

                        SetPropText(txtRx.Text, txtRx_1);
                        SetPropText(txtRx1.Text, txtRx1_1);
                        SetPropText(txtRx2.Text, txtRx2_1);
                        SetPropText(txtRxStability.Text, txtRxStability_1);

                        SetPropText(txtXBreakB4Make.Text, txtXBreakB4Make_1);
                        SetPropText(txtX1BreakB4Make.Text, txtX1BreakB4Make_1);
                        SetPropText(txtX2BreakB4Make.Text, txtX2BreakB4Make_1);

                        // Highlights move bottom first. Row 2's highlight is cleared because its
                        // text was overwritten, then row 1's moves down, then the top row's moves
                        // into row 1. This order keeps a highlight from being moved twice.
                        if (txtXBreakB4Make_2.BackColor == c_BB4MBackColor)
                            SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtXBreakB4Make_2);
                        if (txtX1BreakB4Make_2.BackColor == c_BB4MBackColor)
                            SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtX1BreakB4Make_2);
                        if (txtX2BreakB4Make_2.BackColor == c_BB4MBackColor)
                            SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtX2BreakB4Make_2);

                        if (txtXBreakB4Make_1.BackColor == c_BB4MBackColor)
                        {
                            SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtXBreakB4Make_2);
                            SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtXBreakB4Make_1);
                        }
                        if (txtX1BreakB4Make_1.BackColor == c_BB4MBackColor)
                        {
                            SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtX1BreakB4Make_2);
                            SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtX1BreakB4Make_1);
                        }
                        if (txtX2BreakB4Make_1.BackColor == c_BB4MBackColor)
                        {
                            SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtX2BreakB4Make_2);
                            SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtX2BreakB4Make_1);
                        }

                        if (txtXBreakB4Make.BackColor == c_BB4MBackColor)
                        {
                            SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtXBreakB4Make_1);
                            SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtXBreakB4Make);
                        }
                        if (txtX1BreakB4Make.BackColor == c_BB4MBackColor)
                        {
                            SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtX1BreakB4Make_1);
                            SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtX1BreakB4Make);
                        }
                        if (txtX2BreakB4Make.BackColor == c_BB4MBackColor)
                        {
                            SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtX2BreakB4Make_1);
                            SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, txtX2BreakB4Make);
                        }

                        // Same choice of tap index as in the upward scroll.
                        int iShiftedTapIndex;
                        if (m_bNextPrev)
                            iShiftedTapIndex = m_iTapIndex;
                        else
                            iShiftedTapIndex = m_iNextTapIndex;
                        vPopulate_row_shifted_in_X(iShiftedTapIndex);
                    }

                    // In both sub-cases of this branch the second-winding box comes from the
                    // unsuffixed row.
                    if (m_b2WindingsAtOnce && m_b2XWindings)
                    {
                        if (m_iTestPartWinding2X == 1)
                            m_txtRxWinding2 = txtRx;
                        else if (m_iTestPartWinding2X == 2)
                            m_txtRxWinding2 = txtRx1;
                        else if (m_iTestPartWinding2X == 3)
                            m_txtRxWinding2 = txtRx2;
                    }
                }
            }

            // With the targets set, m_iTestPartX selects the active X resistance box, and any
            // value other than 1 or 2 selects the Rx2 box. That box is emptied when bClearFields
            // is true. It is passed to SetProp with true only when its column label has text.
            if (m_iTestPartX == 1)
            {
                if (bClearFields)
                    SetPropText("", m_txtRx);

                if (lblRx.Text != "")
                    SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRx);
            }
            else if (m_iTestPartX == 2)
            {
                if (bClearFields)
                    SetPropText("", m_txtRx1);

                if (lblRx1.Text != "")
                    SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRx1);
            }
            else
            {
                if (bClearFields)
                    SetPropText("", m_txtRx2);

                if (lblRx2.Text != "")
                    SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRx2);
            }
            // A second-winding box is handled whenever one was assigned, with no label check.
            if (m_txtRxWinding2 != null)
            {
                if (bClearFields)
                    SetPropText("", m_txtRxWinding2);

                SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRxWinding2);
            }

            // The stability box of the target row always gets SetProp with false.
            SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRxStability);

            // H boxes are selected by m_iTestPartH through the m_txtRh* targets. The second H
            // winding always uses the fixed unsuffixed txtRh boxes instead. Values outside 1 to 3
            // mark nothing.
            if (m_iTestPartH == 1)
                SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRh);
            else if (m_iTestPartH == 2)
                SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRh1);
            else if (m_iTestPartH == 3)
                SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRh2);

            if (m_iTestPartWinding2H == 1)
                SetProp(true, 0, eControlProp.FP_BACKCOLOR, txtRh);
            else if (m_iTestPartWinding2H == 2)
                SetProp(true, 0, eControlProp.FP_BACKCOLOR, txtRh1);
            else if (m_iTestPartWinding2H == 3)
                SetProp(true, 0, eControlProp.FP_BACKCOLOR, txtRh2);
        }

        /// <summary>
        /// Writes the tap number, description, X current and the three X resistances of
        /// m_clsaTapData[iTapIndex] into the current m_txt* targets, so callers must set the
        /// targets first. Any stored value equal to -100000 is shown as an empty box. The stability
        /// box and the three break-before-make boxes are emptied whatever the stored data holds.
        /// </summary>
        private void vPopulate_row_shifted_in_X(int iTapIndex)
        {
            SetPropText(m_clsDF.m_clsaTapData[iTapIndex].m_iTap.ToString(), m_txtXNum);
            SetPropText(m_clsDF.m_clsaTapData[iTapIndex].m_strTapDesc, m_txtXTap);

            // strValue stays empty if m_iTestPartX is outside 1 to 3, and the current box is then
            // cleared.
            string strValue = "";
            if (m_iTestPartX == 1)
            {
                // Only the current for the phase selected by m_iTestPartX is shown. It is
                // formatted in the unit that eGet_I_units derives from the IO object's
                // m_uIControl.
                if (m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentX != -100000d)
                {
                    // Recall that m_emuI will be the X current for the winding being tested
                    strValue = clsMMath.strFmt_value(m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentX,
                                                        clsMMath.eGet_I_units(Program.s_clsIO.m_uIControl));
                }
                else
                {
                    strValue = "";
                }
            }
            else if (m_iTestPartX == 2)
            {
                if (m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentX1 != -100000d)
                {
                    // Recall that m_emuI will be the X current for the winding being tested
                    strValue = clsMMath.strFmt_value(m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentX1,
                                                        clsMMath.eGet_I_units(Program.s_clsIO.m_uIControl));
                }
                else
                {
                    strValue = "";
                }
            }
            else if (m_iTestPartX == 3)
            {
                if (m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentX2 != -100000d)
                {
                    // Recall that m_emuI will be the X current for the winding being tested
                    strValue = clsMMath.strFmt_value(m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentX2,
                                                        clsMMath.eGet_I_units(Program.s_clsIO.m_uIControl));
                }
                else
                {
                    strValue = "";
                }
            }
            SetPropText(strValue, m_txtXI);

            // All three resistances share one unit, m_emuRX. While it still equals zero,
            // strFmt_resistance picks a unit from the first present value through the ref
            // argument, and later values reuse it. For example, if TRX is missing and TRX1 is
            // present, TRX1 sets the unit and TRX2 is shown in that unit.
            if (m_clsDF.m_clsaTapData[iTapIndex].m_dTRX != -100000d)
            {
                if (m_emuRX == 0)
                    clsMMath.strFmt_resistance(m_clsDF.m_clsaTapData[iTapIndex].m_dTRX, ref m_emuRX);

                strValue = clsMMath.strFmt_value(m_clsDF.m_clsaTapData[iTapIndex].m_dTRX, m_emuRX);
            }
            else
            {
                strValue = "";
            }
            SetPropText(strValue, m_txtRx);

            if (m_clsDF.m_clsaTapData[iTapIndex].m_dTRX1 != -100000d)
            {
                if (m_emuRX == 0)
                    clsMMath.strFmt_resistance(m_clsDF.m_clsaTapData[iTapIndex].m_dTRX1, ref m_emuRX);

                strValue = clsMMath.strFmt_value(m_clsDF.m_clsaTapData[iTapIndex].m_dTRX1, m_emuRX);
            }
            else
            {
                strValue = "";
            }
            SetPropText(strValue, m_txtRx1);

            if (m_clsDF.m_clsaTapData[iTapIndex].m_dTRX2 != -100000d)
            {
                if (m_emuRX == 0)
                    clsMMath.strFmt_resistance(m_clsDF.m_clsaTapData[iTapIndex].m_dTRX2, ref m_emuRX);

                strValue = clsMMath.strFmt_value(m_clsDF.m_clsaTapData[iTapIndex].m_dTRX2, m_emuRX);
            }
            else
            {
                strValue = "";
            }
            SetPropText(strValue, m_txtRx2);

            SetPropText("", m_txtRxStability);

            SetPropText("", m_txtXBreakB4Make);
            SetPropText("", m_txtX1BreakB4Make);
            SetPropText("", m_txtX2BreakB4Make);
        }

        /// <summary>
        /// Clears m_bMeasureResistance on m_clsMeasRes. With bWait it then loops until
        /// m_bResistanceThreadDone becomes true, sleeping c_TimerInterval on each pass.
        /// Application.DoEvents keeps the form processing window messages during the wait. Without
        /// bWait it returns at once.
        /// </summary>
        private void vStop_resistance_measurement(bool bWait)
        {
            m_clsMeasRes.m_bMeasureResistance = false;

            if (bWait)
            {
                while (m_bResistanceThreadDone == false)
                {
                    System.Threading.Thread.Sleep(c_TimerInterval);
                    Application.DoEvents();
                }
            }
        }

        // this method goes thru all the H*****Status fields and sets the phases as being tested
        private void vSet_phase_tested()
        {
            // The counts restart at zero on each call, but the flags are only ever set here and
            // never cleared, so a phase marked by an earlier call stays marked. The arguments 1, 2
            // and 4 fill array slots 0, 1 and 2.
            m_iNumPhasesTestedH = 0;
            if (bAre_all_H_taps_tested(1))
            {
                m_bPhasesTestedH[0] = true;
                m_iNumPhasesTestedH++;
            }
            if (bAre_all_H_taps_tested(2))
            {
                m_bPhasesTestedH[1] = true;
                m_iNumPhasesTestedH++;
            }
            if (bAre_all_H_taps_tested(4))
            {
                m_bPhasesTestedH[2] = true;
                m_iNumPhasesTestedH++;
            }

            m_iNumPhasesTestedX = 0;
            if (bAre_all_X_taps_tested(1))
            {
                m_bPhasesTestedX[0] = true;
                m_iNumPhasesTestedX++;
            }
            if (bAre_all_X_taps_tested(2))
            {
                m_bPhasesTestedX[1] = true;
                m_iNumPhasesTestedX++;
            }
            if (bAre_all_X_taps_tested(4))
            {
                m_bPhasesTestedX[2] = true;
                m_iNumPhasesTestedX++;
            }
        }

        /// <summary>
        /// True only when both the H check and the X check pass.
        /// </summary>
        private bool bAre_all_phases_tested()
        {
            return ((bAre_all_H_phases_tested() && bAre_all_X_phases_tested()) ? true : false);
        }

        /// <summary>
        /// The three X column labels decide the rule. All empty means there is nothing to test and
        /// returns true, all filled requires every phase flag, and a mix requires any one flag. For
        /// example, with Rx and Rx1 labelled, Rx2 empty and only m_bPhasesTestedX[1] set, the
        /// result is true.
        /// </summary>
        private bool bAre_all_X_phases_tested()
        {
            bool bRet;
            if (lblRx.Text == "" && lblRx1.Text == "" && lblRx2.Text == "")
            {
                bRet = true;
            }
            else if (lblRx.Text != "" && lblRx1.Text != "" && lblRx2.Text != "")
            {
                bRet = m_bPhasesTestedX[0] && m_bPhasesTestedX[1] && m_bPhasesTestedX[2];
            }
            else
            {
                bRet = m_bPhasesTestedX[0] || m_bPhasesTestedX[1] || m_bPhasesTestedX[2];
            }

            return bRet;
        }

        /// <summary>
        /// Same rule as the X check, applied to the H labels and m_bPhasesTestedH.
        /// </summary>
        private bool bAre_all_H_phases_tested()
        {
            bool bRet;
            if (lblRh.Text == "" && lblRh1.Text == "" && lblRh2.Text == "")
            {
                bRet = true;
            }
            else if (lblRh.Text != "" && lblRh1.Text != "" && lblRh2.Text != "")
            {
                bRet = m_bPhasesTestedH[0] && m_bPhasesTestedH[1] && m_bPhasesTestedH[2];
            }
            else
            {
                bRet = m_bPhasesTestedH[0] || m_bPhasesTestedH[1] || m_bPhasesTestedH[2];
            }

            return bRet;
        }

        /// <summary>
        /// Runs the external performance setup executable with the quoted data file path as its
        /// argument and blocks the UI thread until it exits. Beforehand the form is disabled and no
        /// longer TopMost, so it does not stay above the child window. Both settings are restored
        /// afterwards, after a normal exit and after a Win32Exception alike.
        /// </summary>
        private void vRun_performance_setup_program()
        {
            SetProp(false, 0, eControlProp.FP_ENABLE, this);
            SetProp(false, 0, eControlProp.FP_TOP_MOST, this);

            // A process object left from an earlier run is disposed before the new one replaces
            // it.
            if (m_ProcessRun != null)
                m_ProcessRun.Dispose();
            m_ProcessRun = new System.Diagnostics.Process();
            // With shell execute on, the relative file name below is resolved against
            // WorkingDirectory, which is set to the current directory.
            m_ProcessRun.StartInfo.UseShellExecute = true;

            // setup the working directory to the current directory
            m_ProcessRun.StartInfo.WorkingDirectory = System.Environment.CurrentDirectory;

            // This line specifies the process filename, e.g. "notepad.exe"
            m_ProcessRun.StartInfo.FileName = ".\\MTOPerformanceSetup.exe";

            // This line specifies the argument - datafile path - passed to the new process
            m_ProcessRun.StartInfo.Arguments = "\"" + Program.s_strCmdDataFilePath + "\"";
            // The MWA model gets two extra switches appended after the data file path.
            if (Program.s_eMTOModel == eMTOModel.MODEL_MWA)
            {
                // This is for any model of the MTO330.
                m_ProcessRun.StartInfo.Arguments += " -MWA -On";
            }

            try
            {
                // pause the idle loop while running Performance Setup, this way there won't be any resource contention
                m_bPauseIdleLoop = true;

                m_ProcessRun.Start();
                // The UI thread waits here, so the form neither paints nor handles input until the
                // child exits.
                m_ProcessRun.WaitForExit();

                m_bPauseIdleLoop = false;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Start throws Win32Exception when, for example, the executable cannot be found.
                // TopMost is restored before the message box. The idle loop is resumed here
                // because the reset after WaitForExit was skipped.
                TopMost = true;
                String strMsg = Program.s_clsLang.strGet_text(eLanguageID.FAILED_START_PERFORMANCE_SETUP);
                strMsg += "\n" + ex.Message;
                Program.eShowMsgBox(strMsg, (eMBMsgType)2, (eMBButtons)0);
                m_bPauseIdleLoop = false;
            }

            SetProp(true, 0, eControlProp.FP_ENABLE, this);
            SetProp(true, 0, eControlProp.FP_TOP_MOST, this);

            // Forces a repaint, since the blocked UI thread painted nothing while the child ran.
            this.Invalidate();

        }

        /// <summary>
        /// Cuts a winding string down to a winding number whose form depends on
        /// m_clsCF.m_strXfrmrStd. A string shorter than the offsets a branch uses makes Substring
        /// throw ArgumentOutOfRangeException. For example, a string of fewer than two characters
        /// fails in the AUS and IEC branches, and an empty string fails in every branch.
        /// </summary>
        private String strGet_non_neutral_winding_num(String strWinding)
        {
            // RE: ISSUE: We need to display a winding number for cancel

            // We need to find one non-neutral winding number to display
            // if the test set is configured for more than 1 non-neut.
            // winding, we can't display a winding num. for the apply
            // button.
            String strRet;
            // For AUS or Australian, a leading N in either case returns everything from index 2,
            // and otherwise the first two characters. For example, "Nx1b" gives "1b" and "1bN"
            // gives "1b".
            if (m_clsCF.m_strXfrmrStd == "AUS" || m_clsCF.m_strXfrmrStd == "Australian")
            {
                // example say we test H1 ph. C, if we have the AUS winding convention
                if (strWinding.ToUpper().IndexOf('N') == 0)
                {   // return 2B
                    strRet = strWinding.Substring(2);
                }
                else
                {   // return 1B
                    strRet = strWinding.Substring(0, 2);
                }
            }
            else if (m_clsCF.m_strXfrmrStd == "IEC")
            {
                // example say we test H1 ph. C, if we have the IEC winding convention
                if (strWinding.ToUpper().IndexOf('N') == 1)
                {   // return 2b
                    // For IEC, an N in either case at index 1 returns everything from index 3, and
                    // otherwise the first two characters. For example, "xNy2b" gives "2b".
                    strRet = strWinding.Substring(3);
                }
                else
                {   // return 1b
                    strRet = strWinding.Substring(0, 2);
                }
            }
            else
            {
                // assume American
                // example say we test H1 ph. C, if we have the American winding convention
                strRet = strWinding.Substring(0, 1);
                // For any other standard, the first character is kept, followed by the last
                // character when index 1 holds '0', otherwise by the second character. For
                // example, "H0B" gives "HB" and "H1B" gives "H1", and a one-character string comes
                // back unchanged.
                if (strWinding.IndexOf('0') == 1)
                {   // return H0Y
                    strRet += strWinding.Substring(strWinding.Length - 1, 1);
                }
                else if (strWinding.Length > 1)
                {   // return H1Y
                    strRet += strWinding.Substring(1, 1);
                }
            }

            return strRet;
        }

        /// <summary>
        /// Prepares the legend and the graph control for one point per tap and three phase series,
        /// and resets the phase arrays to the -1 no-data marker. It must run before
        /// vSave_graph_data writes into those arrays.
        /// </summary>
        private void vSetup_graph()
        {
            // label and color the keys
            lblPhaseAKey.ForeColor = m_clrPhaseA;
            lblPhaseBKey.ForeColor = m_clrPhaseB;
            lblPhaseCKey.ForeColor = m_clrPhaseC;
            // The legend shows the H winding names when the tap side is H, otherwise the X names.
            if (m_clsCF.m_bTapSideH)
            {
                lblPhaseAKey.Text = m_clsCF.m_strHWinding;
                lblPhaseBKey.Text = m_clsCF.m_strHWinding1;
                lblPhaseCKey.Text = m_clsCF.m_strHWinding2;
            }
            else
            {
                lblPhaseAKey.Text = m_clsCF.m_strXWinding;
                lblPhaseBKey.Text = m_clsCF.m_strXWinding1;
                lblPhaseCKey.Text = m_clsCF.m_strXWinding2;
            }

            // set up the resistance array for the graph
            m_faResistancePhaseA = new float[m_clsCF.m_iNumTaps];
            m_faResistancePhaseB = new float[m_clsCF.m_iNumTaps];
            m_faResistancePhaseC = new float[m_clsCF.m_iNumTaps];
            // initialize as no data
            for (int i = 0; i < m_clsCF.m_iNumTaps; i++)
            {       // -100000. is the arbitrary no data value that MTOData uses internally, don't use this as the
                    // basis, graph may change it's algorithms and we use a pos. data value as a no data flag, so
                    // initialize it to -1.
                // also, we hope that there will be no resistance measured that is less than m1 mohm
                m_faResistancePhaseA[i] = -1;
                m_faResistancePhaseB[i] = -1;
                m_faResistancePhaseC[i] = -1;
            }

            graphCtrl1.PreSetMaxPnts = m_clsCF.m_iNumTaps;

            // The hash-mark and time arrays have one slot more than there are taps.
            graphCtrl1.m_iXCoordHashMark = new int[m_clsCF.m_iNumTaps + 1];
            graphCtrl1.m_iPntTimeSeconds = new int[m_clsCF.m_iNumTaps + 1];

            graphCtrl1.m_iXAxisTickRateSeconds = 1;

            graphCtrl1.RefreshGraph = false;
            graphCtrl1.EnableKeyInput = false;
            // GraphMax starts at 0 and GraphMin at float.MaxValue, so the first positive value
            // saved by vSave_graph_data sets both. For example, a first value of 20 gives a max of
            // 20.2 and a min of 19.8.
            graphCtrl1.GraphMax = 0.0f;
            graphCtrl1.GraphMin = float.MaxValue;

            graphCtrl1.vReset_y_offsets();

            graphCtrl1.LeftCurPos = -1;
            graphCtrl1.RightCurPos = -1;
            graphCtrl1.ModeSet = 0; // not range mode
            graphCtrl1.ClearData();
            graphCtrl1.Init();
            graphCtrl1.SetColor(0, m_clrPhaseA);
            graphCtrl1.SetColor(1, m_clrPhaseB);
            graphCtrl1.SetColor(2, m_clrPhaseC);
            graphCtrl1.GraphTitle = "";
            graphCtrl1.HideCursors = true;
            graphCtrl1.m_iHorizontalScalePrecision = 0;
            graphCtrl1.XAxisLabelTickIncrement = 1.0f;

            // Eleven taps or fewer label every tick and use point size 8. More taps label every
            // fifth tick and use size 6. The else-if condition always holds when it is reached.
            if (m_clsCF.m_iNumTaps <= 11)
            {
                graphCtrl1.LabelForTicks = 1;
                graphCtrl1.DataPointSize = 8;
            }
            else if (m_clsCF.m_iNumTaps > 11)
            {
                graphCtrl1.LabelForTicks = 5;
                graphCtrl1.DataPointSize = 6;
            }

            graphCtrl1.vSet_y_offset(0, 0);
            graphCtrl1.vSet_y_offset(1, 0);
            graphCtrl1.vSet_y_offset(2, 0);

            // Set the x axis labels;
            char[] separator = new char[] { ',' };
            // Each comma-separated entry of m_strTapTestDesc becomes one x-axis label, in order,
            // and Split keeps empty entries.
            graphCtrl1.vSet_XAxis_labels(m_clsCF.m_strTapTestDesc.Split(separator));

            graphCtrl1.XAxisLabelStartTick = 1;
            graphCtrl1.MajorTickRate = 0;
            graphCtrl1.XAxisTickRate = 1;
            graphCtrl1.DrawMinorTicks = false;
            graphCtrl1.DrawFixedXAxisScale = true;
            graphCtrl1.DrawHorizTicksOnly = false;
            graphCtrl1.VerticalScale = false;
            graphCtrl1.DrawYAxisUnits = false;
            graphCtrl1.ShowYAxisMaxMinOnly = false;
            graphCtrl1.XAxisTickLabelStartValue = (float)1.0;
            graphCtrl1.DrawFixedNumDataPoints = true;
            // Together with the start value of 1, this fixes the x axis to span tap 1 through the
            // number of taps.
            graphCtrl1.MaxXAxisTickValue = (float)m_clsCF.m_iNumTaps;
            graphCtrl1.PinLastPntToLastPix = true;
            graphCtrl1.IgnoreClipping = true;
            graphCtrl1.DrawPointsOnly = true;

            // Update the graph to prevent the first data point
            //  from showing up on the left side, 
            // prevent momentarily seeing the horiz. line between min & max values.
            // There's probably a better solution but this works.
            m_clsGraph.vGraph_data();
        }

        /// <summary>
        /// Stores one measured value at m_iTapIndex in the phase array chosen by iTestPart, so
        /// m_iTapIndex must lie from 0 to m_iNumTaps minus 1. Nothing is stored when there is one
        /// tap or none. Nothing is stored either when eDataType is not a resistance type for the
        /// tap side, so currents and the other side's resistances are skipped.
        /// </summary>
        private void vSave_graph_data(Double dData, int iTestPart, eMTODataType eDataType)
        {
            if (m_clsCF.m_iNumTaps <= 1)
            {
                // don't graph single tap data!
                return;
            }

            // On the H tap side only MRD_RH and MRD_RH_WINDING_2 count, and on the X side only
            // MRD_RX and MRD_RX_WINDING_2.
            bool bTapSideResMode;
            if (m_clsCF.m_bTapSideH)
            {
                bTapSideResMode = (eDataType == eMTODataType.MRD_RH ||
                                    eDataType == eMTODataType.MRD_RH_WINDING_2) ? true : false;
            }
            else
            {
                bTapSideResMode = (eDataType == eMTODataType.MRD_RX ||
                                    eDataType == eMTODataType.MRD_RX_WINDING_2) ? true : false;
            }

            if (bTapSideResMode)
            {
                // don't graph currents!
                clsMMath.eMeasurementUnits emu;
                if (m_clsCF.m_bTapSideH)
                    emu = m_emuRH;
                else
                    emu = m_emuRX;

                // The value is scaled into the display unit of the tap side. For example, 0.0205
                // with MILLI_OHMS becomes 20.5, and any other unit leaves the value as given.
                if (emu == clsMMath.eMeasurementUnits.MILLI_OHMS)
                    dData = dData * 1000;

                else if (emu == clsMMath.eMeasurementUnits.MICRO_OHMS)
                    dData = dData * 1000000;

                // iTestPart 1 fills phase A and 2 fills phase B; any other value fills phase C.
                if (iTestPart == 1)
                    m_faResistancePhaseA[m_iTapIndex] = (float)dData;
                else if (iTestPart == 2)
                    m_faResistancePhaseB[m_iTapIndex] = (float)dData;
                else
                    m_faResistancePhaseC[m_iTapIndex] = (float)dData;

                // The graph control recalculates the visible graph area as the data appears with the margins
                // as specified from owning graph control. The graph control will round the data to the next 2 MSDigits.
                // So GraphMax and GraphMin representThe Graph Canvas area to plot the data which may be larger than the 
                // min/max values recorded. e.g. the data may have a min of 20208 but the graph's min will be
                // 20208 * 0.99 = 20005.92. Its max may be 20096 but the cavas' max will be 20096*1.01 = 20296.96 etc.
                if (dData > graphCtrl1.GraphMax)
                    graphCtrl1.GraphMax = (float)(dData * 1.01);
                if (dData < graphCtrl1.GraphMin)
                    graphCtrl1.GraphMin = (float)(dData * 0.99);

                // m_fMaxData keeps the largest scaled value stored so far, compared after the
                // float cast.
                if ((float)dData > m_fMaxData)
                    m_fMaxData = (float)dData;

                // Recounted for the current tap only. The -1 no-data marker is not above zero, so
                // only phases with a positive stored value count; for example, A at 20.5, B at -1
                // and C at 20.4 gives 2.
                m_iNumPhasesWithData = 0;
                if (m_faResistancePhaseA[m_iTapIndex] > 0.0f)
                    m_iNumPhasesWithData++;
                if (m_faResistancePhaseB[m_iTapIndex] > 0.0f)
                    m_iNumPhasesWithData++;
                if (m_faResistancePhaseC[m_iTapIndex] > 0.0f)
                    m_iNumPhasesWithData++;
            }
        }

    }
}
