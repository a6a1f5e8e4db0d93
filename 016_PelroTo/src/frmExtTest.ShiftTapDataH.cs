/*
 * Moves the active row of a three-row display of H-side tap readings forward or back, and scrolls
 * the rows when the active one would leave the window. After a scroll it refills the newly exposed
 * row from stored tap data. As the shift copies show, the rows are the unsuffixed controls, then
 * the _1 controls, then the _2 controls, and m_iRow holds the 1-based position of the active row
 * among them. vShift_tap_data_H points the m_txt* fields at the active row, so every later write
 * through those fields lands in that row. It calls vPopulate_row_shifted_in_H only after a scroll,
 * and the break-before-make highlight colour travels with its row's text during a scroll.
 */
using System.Windows.Forms;
using DorroNix;
using MMessageBox;

namespace PelroTo
{
	// This forms lets the user run an external HV test.
	public partial class frmExtTest : System.Windows.Forms.Form
	{
		/// <summary>
		/// ettd chooses the direction, and any value other than TTD_FORWARD is handled as a
		/// backward step. bClearFields decides whether the resistance fields picked at the end are
		/// emptied before SetProp is applied to them.
		/// </summary>
		private void vShift_tap_data_H(eTapTestDir ettd, bool bClearFields)
		{
            // Reset so that the second-winding field is touched further down only when a
            // two-windings branch below assigns it; for any m_iTestPartWinding2H other than 1 to 3
            // it stays null.
            m_txtRhWinding2 = null;

			if(ettd == eTapTestDir.TTD_FORWARD)
			{
				// m_iRow still holds the current position here: 1 moves to the _1 row, 2 moves to
				// the _2 row, and 3, already the last row, scrolls instead. Example: m_iRow 2
				// selects the _2 controls, and the increment below makes it 3.
				if(m_iRow == 1)
				{
					m_txtHNum = txtHNum_1;
					m_txtHTap = txtHTap_1;
					m_txtHI = txtHI_1;
					m_txtRh = txtRh_1;
					m_txtRh1 = txtRh1_1;
					m_txtRh2 = txtRh2_1;
					m_txtRhStability = txtRhStability_1;
					m_txtHBreakB4Make = txtHBreakB4Make_1;
					m_txtH1BreakB4Make = txtH1BreakB4Make_1;
					m_txtH2BreakB4Make = txtH2BreakB4Make_1;

					// In two-windings mode the second winding's resistance goes in the same row,
					// in the column picked by m_iTestPartWinding2H.
					if(m_b2WindingsAtOnce && m_b2HWindings)
					{

						if(m_iTestPartWinding2H == 1)
						{
							m_txtRhWinding2 = txtRh_1;
						}
						else if(m_iTestPartWinding2H == 2)
						{
							m_txtRhWinding2 = txtRh1_1;
						}
						else if(m_iTestPartWinding2H == 3)
						{
							m_txtRhWinding2 = txtRh2_1;
						}
					}
				}
				else if(m_iRow == 2)
				{
					m_txtHNum = txtHNum_2;
					m_txtHTap = txtHTap_2;
					m_txtHI = txtHI_2;
					m_txtRh = txtRh_2;
					m_txtRh1 = txtRh1_2;
					m_txtRh2 = txtRh2_2;
					m_txtRhStability = txtRhStability_2;
					m_txtHBreakB4Make = txtHBreakB4Make_2;
					m_txtH1BreakB4Make = txtH1BreakB4Make_2;
					m_txtH2BreakB4Make = txtH2BreakB4Make_2;

					if(m_b2WindingsAtOnce && m_b2HWindings)
					{
						if(m_iTestPartWinding2H == 1)
						{
							m_txtRhWinding2 = txtRh_2;
						}
						else if(m_iTestPartWinding2H == 2)
						{
							m_txtRhWinding2 = txtRh1_2;
						}
						else if(m_iTestPartWinding2H == 3)
						{
							m_txtRhWinding2 = txtRh2_2;
						}
					}
				}
				else
				{
					// shift rows up
					SetPropText(txtHNum_1.Text, txtHNum);
					SetPropText(txtHTap_1.Text, txtHTap);
					SetPropText(txtHI_1.Text, txtHI);
					SetPropText(txtRh_1.Text, txtRh);
					SetPropText(txtRh1_1.Text, txtRh1);
					SetPropText(txtRh2_1.Text, txtRh2);
					SetPropText(txtRhStability_1.Text, txtRhStability);
					SetPropText(txtHBreakB4Make_1.Text, txtHBreakB4Make);
					SetPropText(txtH1BreakB4Make_1.Text, txtH1BreakB4Make);
					SetPropText(txtH2BreakB4Make_1.Text, txtH2BreakB4Make);
					
					// Row _1 is copied upward before row _2 overwrites it; the reverse order would
					// lose row _1's text.
					SetPropText(txtHNum_2.Text, txtHNum_1);
					SetPropText(txtHTap_2.Text, txtHTap_1);
					SetPropText(txtHI_2.Text, txtHI_1);
					SetPropText(txtRh_2.Text, txtRh_1);
					SetPropText(txtRh1_2.Text, txtRh1_1);
					SetPropText(txtRh2_2.Text, txtRh2_1);
					SetPropText(txtRhStability_2.Text, txtRhStability_1);
					SetPropText(txtHBreakB4Make_2.Text, txtHBreakB4Make_1);
					SetPropText(txtH1BreakB4Make_2.Text, txtH1BreakB4Make_1);
					SetPropText(txtH2BreakB4Make_2.Text, txtH2BreakB4Make_1);

					// reset BB4M colors before move
					if(txtHBreakB4Make.BackColor == c_BB4MBackColor)
					{
						SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
							txtHBreakB4Make);
					}
					if(txtH1BreakB4Make.BackColor == c_BB4MBackColor)
					{
						SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
							txtH1BreakB4Make);
					}
					if(txtH2BreakB4Make.BackColor == c_BB4MBackColor)
					{
						SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
							txtH2BreakB4Make);
					}

					// shift color
					if(txtHBreakB4Make_1.BackColor == c_BB4MBackColor)
					{
						SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, 
							txtHBreakB4Make);
						SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
							txtHBreakB4Make_1);
					}
					if(txtH1BreakB4Make_1.BackColor == c_BB4MBackColor)
					{
						SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, 
							txtH1BreakB4Make);
						SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
							txtH1BreakB4Make_1);
					}
					if(txtH2BreakB4Make_1.BackColor == c_BB4MBackColor)
					{
						SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, 
							txtH2BreakB4Make);
						SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
							txtH2BreakB4Make_1);
					}
					// The _1-to-top colour moves above must run before these _2-to-_1 moves;
					// otherwise a colour just moved into _1 would be moved again, to the top row.
					if(txtHBreakB4Make_2.BackColor == c_BB4MBackColor)
					{
						SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, 
							txtHBreakB4Make_1);
						SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
							txtHBreakB4Make_2);
					}
					if(txtH1BreakB4Make_2.BackColor == c_BB4MBackColor)
					{
						SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, 
							txtH1BreakB4Make_1);
						SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
							txtH1BreakB4Make_2);
					}
					if(txtH2BreakB4Make_2.BackColor == c_BB4MBackColor)
					{
						SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, 
							txtH2BreakB4Make_1);
						SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
							txtH2BreakB4Make_2);
					}


					// The m_txt* fields are not reassigned in this branch, so they keep the row
					// set by an earlier call; only the second-winding field is pointed at the _2
					// row.
					if(m_b2WindingsAtOnce && m_b2HWindings)
					{
						if(m_iTestPartWinding2H == 1)
						{
							m_txtRhWinding2 = txtRh_2;
						}
						else if(m_iTestPartWinding2H == 2)
						{
							m_txtRhWinding2 = txtRh1_2;
						}
						else if(m_iTestPartWinding2H == 3)
						{
							m_txtRhWinding2 = txtRh2_2;
						}
					}

					int iTapIndex;
					// m_bNextPrev picks which stored index feeds the refreshed row: m_iTapIndex
					// when it is set, otherwise m_iNextTapIndex.
					if(m_bNextPrev)
					{
						iTapIndex = m_iTapIndex;
					}
					else
					{
						iTapIndex = m_iNextTapIndex;
					}
					vPopulate_row_shifted_in_H(iTapIndex);
				}

				// Clamp so that repeated forward steps at the last row keep scrolling: from 3 the
				// increment gives 4, which goes back to 3.
				m_iRow++;
				if(m_iRow > 3)
				{
					m_iRow = 3;
				}
			}
			else
			{
				// Backward steps decrement first, so the test below reads the new position: 3
				// becomes 2 and selects the _1 row, and 2 becomes 1 and selects the top row.
				m_iRow--;

				bool bDoingInitial = false;
				// Stepping back from position 1 gives 0; it is clamped to 1 and flagged, so the
				// rows scroll down instead of the active row moving.
				if(m_iRow < 1)
				{
					bDoingInitial = true;
					m_iRow = 1;
				}
				
				if(m_iRow == 2)
				{
					m_txtHNum = txtHNum_1;
					m_txtHTap = txtHTap_1;
					m_txtHI = txtHI_1;
					m_txtRh = txtRh_1;
					m_txtRh1 = txtRh1_1;
					m_txtRh2 = txtRh2_1;
					m_txtRhStability = txtRhStability_1;
					m_txtHBreakB4Make = txtHBreakB4Make_1;
					m_txtH1BreakB4Make = txtH1BreakB4Make_1;
					m_txtH2BreakB4Make = txtH2BreakB4Make_1;

					if(m_b2WindingsAtOnce && m_b2HWindings)
					{
						if(m_iTestPartWinding2H == 1)
						{
							m_txtRhWinding2 = txtRh_1;
						}
						else if(m_iTestPartWinding2H == 2)
						{
							m_txtRhWinding2 = txtRh1_1;
						}
						else if(m_iTestPartWinding2H == 3)
						{
							m_txtRhWinding2 = txtRh2_1;
						}
					}
				}
				else
				{
					// No scroll here: the top row simply becomes the active row.
					if(!bDoingInitial)
					{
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
					}
					else
					{
						// shift rows down
						SetPropText(txtHNum_1.Text, txtHNum_2);
						SetPropText(txtHTap_1.Text, txtHTap_2);
						SetPropText(txtHI_1.Text, txtHI_2);
						SetPropText(txtRh_1.Text, txtRh_2);
						SetPropText(txtRh1_1.Text, txtRh1_2);
						SetPropText(txtRh2_1.Text, txtRh2_2);
						SetPropText(txtRhStability_1.Text, txtRhStability_2);
						SetPropText(txtHBreakB4Make_1.Text, txtHBreakB4Make_2);
						SetPropText(txtH1BreakB4Make_1.Text, txtH1BreakB4Make_2);
						SetPropText(txtH2BreakB4Make_1.Text, txtH2BreakB4Make_2);

						// These run after the _1-to-_2 copies, so _1's old text is saved before
						// the top row overwrites it.
						SetPropText(txtHNum.Text, txtHNum_1);
						SetPropText(txtHTap.Text, txtHTap_1);
						SetPropText(txtHI.Text, txtHI_1);
						SetPropText(txtRh.Text, txtRh_1);
						SetPropText(txtRh1.Text, txtRh1_1);
						SetPropText(txtRh2.Text, txtRh2_1);
						SetPropText(txtRhStability.Text, txtRhStability_1);
						SetPropText(txtHBreakB4Make.Text, txtHBreakB4Make_1);
						SetPropText(txtH1BreakB4Make.Text, txtH1BreakB4Make_1);
						SetPropText(txtH2BreakB4Make.Text, txtH2BreakB4Make_1);

						// reset BB4M colors before move
						if(txtHBreakB4Make_2.BackColor == c_BB4MBackColor)
						{
							SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
								txtHBreakB4Make_2);
						}
						if(txtH1BreakB4Make_2.BackColor == c_BB4MBackColor)
						{
							SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
								txtH1BreakB4Make_2);
						}
						if(txtH2BreakB4Make_2.BackColor == c_BB4MBackColor)
						{
							SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
								txtH2BreakB4Make_2);
						}

						// shift color
						if(txtHBreakB4Make_1.BackColor == c_BB4MBackColor)
						{
							SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, 
								txtHBreakB4Make_2);
							SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
								txtHBreakB4Make_1);
						}
						if(txtH1BreakB4Make_1.BackColor == c_BB4MBackColor)
						{
							SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, 
								txtH1BreakB4Make_2);
							SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
							txtH1BreakB4Make_1);
						}
						if(txtH2BreakB4Make_1.BackColor == c_BB4MBackColor)
						{
							SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, 
								txtH2BreakB4Make_2);
							SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
								txtH2BreakB4Make_1);
						}
						// These top-to-_1 colour moves follow the _1-to-_2 moves, so a colour is
						// not carried down two rows.
						if(txtHBreakB4Make.BackColor == c_BB4MBackColor)
						{
							SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, 
								txtHBreakB4Make_1);
							SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
								txtHBreakB4Make);
						}
						if(txtH1BreakB4Make.BackColor == c_BB4MBackColor)
						{
							SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, 
								txtH1BreakB4Make_1);
							SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR,
								txtH1BreakB4Make);
						}
						if(txtH2BreakB4Make.BackColor == c_BB4MBackColor)
						{
							SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, 
								txtH2BreakB4Make_1);
							SetColorProp(m_OrgTextBackColor, eControlProp.FP_BACKCOLOR, 
								txtH2BreakB4Make);
						}

						int iTapIndex;
						if(m_bNextPrev)
						{
							iTapIndex = m_iTapIndex;
						}
						else
						{
							iTapIndex = m_iNextTapIndex;
						}
						vPopulate_row_shifted_in_H(iTapIndex);
					}

					// Once a backward step reaches position 1 the top row is active, so the
					// second-winding column is taken from the top row, whether or not it scrolled.
					if(m_b2WindingsAtOnce && m_b2HWindings)
					{
						if(m_iTestPartWinding2H == 1)
						{
							m_txtRhWinding2 = txtRh;
						}
						else if(m_iTestPartWinding2H == 2)
						{
							m_txtRhWinding2 = txtRh1;
						}
						else if(m_iTestPartWinding2H == 3)
						{
							m_txtRhWinding2 = txtRh2;
						}
					}
				}

			}	// if(ettd == eTapTestDir.TTD_FORWARD)


            // The resistance field named by m_iTestPartH is optionally cleared, and SetProp with
            // true is applied to it only when its label has text. Any value other than 1 or 2
            // falls to the Rh2 field.
            if(m_iTestPartH == 1)
            {
                if(bClearFields)
                {
				    SetPropText("", m_txtRh);
                }
				if(lblRh.Text != "")
				{
					SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRh);
				}
            }
            else if(m_iTestPartH == 2)
            {
                if(bClearFields)
                {
                    SetPropText("", m_txtRh1);
                }
				if(lblRh1.Text != "")
				{
					SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRh1);
				}
            }
            else
            {
                if (bClearFields)
                {
                    SetPropText("", m_txtRh2);
                }

				if(lblRh2.Text != "")
				{
					SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRh2);
				}
            }

            // Set above only in two-windings mode with m_iTestPartWinding2H from 1 to 3; unlike
            // the main field it does not check a label.
            if (m_txtRhWinding2 != null)
            {
                if (bClearFields)
                {
                    SetPropText("", m_txtRhWinding2);
                }
                SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRhWinding2);
            }
            
            // The active row's stability field always gets SetProp with false, whichever part is
            // under test.
            SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRhStability);


			

			// The X-side fields are not assigned in this file. SetProp with true is applied to the
			// field m_iTestPartX names and then to the one m_iTestPartWinding2X names, which may
			// be the same field; the second check is not gated on m_b2WindingsAtOnce.
			if(m_iTestPartX == 1)
			{
				SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRx);
			}
			else if(m_iTestPartX == 2)
			{
				SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRx1);
			}
			else if(m_iTestPartX == 3)
			{
				SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRx2);
			}
			if(m_iTestPartWinding2X == 1)
			{
                SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRx);
            }
            else if(m_iTestPartWinding2X == 2)
			{
                SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRx1);
			}
            else if(m_iTestPartWinding2X == 3)
			{
                SetProp(true, 0, eControlProp.FP_BACKCOLOR, m_txtRx2);
			}
		}

		// populate active row with data from from clsDF (using tap;
		// leave status alone)
		private void vPopulate_row_shifted_in_H(int iTapIndex)
		{
			// Writes into whatever row the m_txt* fields reference, so vShift_tap_data_H must
			// point them at the row first; iTapIndex must be a valid index into m_clsaTapData.
			SetPropText(m_clsDF.m_clsaTapData[iTapIndex].m_iTap.ToString(), m_txtHNum);
			SetPropText(m_clsDF.m_clsaTapData[iTapIndex].m_strTapDesc, m_txtHTap);

            // -100000 marks a missing value in the tap data, and a missing value shows as an empty
            // field. The current shown depends on m_iTestPartH, and any value outside 1 to 3
            // leaves the field empty.
            string strRdg = "";
            if (m_iTestPartH == 1)
            {
                if (m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentH != -100000d)
                {
                    strRdg = clsMMath.strFmt_value(m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentH,
                        clsMMath.eGet_I_units(Program.s_clsIO.m_uIControl));
                }
            }
            else if (m_iTestPartH == 2)
            {
                if (m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentH1 != -100000d)
                {
                    strRdg = clsMMath.strFmt_value(m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentH1,
                        clsMMath.eGet_I_units(Program.s_clsIO.m_uIControl));
                }
            }
            else if (m_iTestPartH == 3)
            {
                if (m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentH2 != -100000d)
                {
                    strRdg = clsMMath.strFmt_value(m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentH2,
                        clsMMath.eGet_I_units(Program.s_clsIO.m_uIControl));
                }
            }
			SetPropText(strRdg, m_txtHI);

			// force measurement units to be appropriate to stored value
			if(m_clsDF.m_clsaTapData[iTapIndex].m_dTRH == -100000d)
			{
				strRdg = "";
			}
			else
			{
				// When no resistance unit has been chosen yet, strFmt_resistance is called for its
				// effect on m_emuRH through ref, and its return value is not used. The unit then
				// stays fixed for TRH1, TRH2 and later rows. Example: if TRH is missing but TRH1
				// is present, TRH1 sets the unit.
				if(m_emuRH == clsMMath.eMeasurementUnits.NONE)
				{
					clsMMath.strFmt_resistance(m_clsDF.m_clsaTapData[iTapIndex].m_dTRH,
						ref m_emuRH);
				}
				strRdg = clsMMath.strFmt_value(m_clsDF.m_clsaTapData[iTapIndex].m_dTRH,
					m_emuRH);
			}
			SetPropText(strRdg, m_txtRh);


			if(m_clsDF.m_clsaTapData[iTapIndex].m_dTRH1 == -100000d)
			{
				strRdg = "";
			}
			else
			{
				if(m_emuRH == clsMMath.eMeasurementUnits.NONE)
				{
					clsMMath.strFmt_resistance(m_clsDF.m_clsaTapData[iTapIndex].m_dTRH1,
						ref m_emuRH);
				}
				strRdg = clsMMath.strFmt_value(m_clsDF.m_clsaTapData[iTapIndex].m_dTRH1,
					m_emuRH);
			}
			SetPropText(strRdg, m_txtRh1);
			if(m_clsDF.m_clsaTapData[iTapIndex].m_dTRH2 == -100000d)
			{
				strRdg = "";
			}
			else
			{
				if(m_emuRH == clsMMath.eMeasurementUnits.NONE)
				{
					clsMMath.strFmt_resistance(m_clsDF.m_clsaTapData[iTapIndex].m_dTRH2,
						ref m_emuRH);
				}
				strRdg = clsMMath.strFmt_value(m_clsDF.m_clsaTapData[iTapIndex].m_dTRH2,
					m_emuRH);
			}
			SetPropText(strRdg, m_txtRh2);

            // Stability and the three break-before-make fields start empty in the new row,
            // whatever the tap data holds.
            SetPropText("", m_txtRhStability);  // no reading yet

			SetPropText("", m_txtHBreakB4Make);  // not yet available
			SetPropText("", m_txtH1BreakB4Make);  // not yet available
			SetPropText("", m_txtH2BreakB4Make);  // not yet available
			

		}


	}
}
