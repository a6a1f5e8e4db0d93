/*
 * Steps the H and X test parts (phases 1 to 3) forward or back, picks the voltage and current
 * relay indexes for the current parts, and records, blinks and clears break-before-make results
 * and per-tap measurement status. m_iTestPartH and m_iTestPartX pick the winding names, and
 * m_uHTestWindings and m_uXTestWindings are bit masks (1, 2, 4 for parts 1, 2, 3) naming every
 * winding in the current measurement. iGet_next_test_part_prev_next sets those masks, and
 * vRecord_break_before_make and vBlink_break_before_make read them. Per-tap results go into
 * m_clsDF.m_clsaTapData[m_iTapIndex]. vGet_Relays either delegates to vGet_relays_I and then
 * vGet_volt_relays, or uses the 210 V relay lookup.
 */
using System.Drawing;
using System.Windows.Forms;
using GraphCtrl;
using MMessageBox;
using DorroNix;

namespace PelroTo
{
    public partial class frmExtTest:Form
    {
        #region PelroTo_including_MTOCM4XP-210V

        /// <summary>
        /// This function sets up the next test part to be measured
        /// </summary>
        /// <param name="iTestPartH">H Winding Test Part</param>
        /// <param name="iTestPartX">X Winding Test Part</param>
        int iGet_next_test_part_prev_next( ref int iTestPartH, ref int iTestPartX )
        {
            // The return value is always 1; the real results are the updated ref parameters and
            // the mask and pairing fields.
            int iRetVal = 1;
            // Setup the test part:
            // Get the phase test to perform next
            // 1- A Phase, 2- B Phase, 3- C Phase

            #region m_iTestPartH

            // Check for 2 windings tested at the same time:
            // H: 1-A, 2-BC
            // H: 1-AC, 3-B
            // H: 2-BC, 3-A
            if( iTestPartH == 1 )
            {
                if( m_iTestPartWinding2H == 0 )
                {
                    if( m_bPrevBtn == c_FALSE )
                    {
                        iTestPartH = 2; // BC
                        m_uHTestWindings = 2;
                    }
                    else // Previous Button
                    {
                        iTestPartH = 3; // AC
                        m_uHTestWindings = 4;
                    }
                }
                else if( m_iTestPartWinding2H == 2 ) // BC
                {
                    iTestPartH = 3; // AC
                    m_uHTestWindings = 4;
                }
                else // m_iTestPartWinding2H == 3 ) // AC
                {
                    iTestPartH = 2; // BC
                    m_uHTestWindings = 2;
                }
            }
            else if( iTestPartH == 2 )
            {
                // Any nonzero m_iTestPartWinding2H other than 3 leaves the part at 2.
                if( m_iTestPartWinding2H == 0 )
                {
                    if( m_bPrevBtn == c_FALSE )
                    {
                        iTestPartH = 3; // AC
                        m_uHTestWindings = 4;
                    }
                    else // Previous Button
                    {
                        iTestPartH = 1; // a
                        m_uHTestWindings = 1;
                    }
                }
                else if( m_iTestPartWinding2H == 3 ) // AC
                {
                    iTestPartH = 1; // a
                    m_uHTestWindings = 1;
                }
            }                
            else if( iTestPartH == 3 )
            {
                // Part 3 ignores the pairing field: forward wraps to 1 and back goes to 2.
                if( m_bPrevBtn == c_FALSE )
                {
                    iTestPartH = 1; // A
                    m_uHTestWindings = 1;
                }
                else // Previous Button
                {
                    iTestPartH = 2; // BC
                    m_uHTestWindings = 2;
                }
            }
            // A part of 0 skips the mask update, so a side with no test part keeps its old mask
            // and pairing state.
            if( iTestPartH > 0 )
            {
                m_uHTestWindings = m_uaHTestWindings[iTestPartH-1];
                // A pending pair is cleared without checking the new mask, so pairing never starts
                // on the same call that ends the previous pair.
                if( m_iTestPartWinding2H != 0 )
                {
                    m_iTestPartWinding2H = 0;
                    m_b2HWindings = c_FALSE;
                    m_b2WindingsAtOnce = c_FALSE;
                }
                else if( (m_uHTestWindings == 3) || (m_uHTestWindings >= 5) )
                {
                    m_b2HWindings = c_TRUE;
                    m_b2WindingsAtOnce = c_TRUE;
                    if( m_uHTestWindings == 3 )
                    {
                        m_iTestPartWinding2H = 2;
                    }
                    else
                    {
                        m_iTestPartWinding2H = 3;
                    }
                }
            }

            #endregion m_iTestPartH

            #region m_iTestPartX

            // Check for 2 windings tested at the same time:
            // X: 1-A, 2-BC
            // X: 1-AC, 3-B
            // X: 2-BC, 3-A
            if( iTestPartX == 1 )
            {
                // The X block repeats the H logic on the X fields. It runs after the H block, so
                // when both change m_b2WindingsAtOnce, the X result is what remains.
                if( m_iTestPartWinding2X == 0 )
                {
                    if( m_bPrevBtn == c_FALSE )
                    {
                        iTestPartX = 2; // BC
                        m_uXTestWindings = 2;
                    }
                    else // Previous Button
                    {
                        iTestPartX = 3; // AC    
                        m_uXTestWindings = 4;
                    }
                }
                else if( m_iTestPartWinding2X == 2 ) // BC
                {
                    iTestPartX = 3; // AC    
                    m_uXTestWindings = 4;
                }
                else // m_iTestPartWinding2X == 3 ) // AC
                {
                    iTestPartX = 2; // BC
                    m_uXTestWindings = 2;
                }
            }
            else if( iTestPartX == 2 )
            {
                if( m_iTestPartWinding2X == 0 )
                {
                    if( m_bPrevBtn == c_FALSE )
                    {
                        iTestPartX = 3; // AC
                        m_uXTestWindings = 4;
                    }
                    else // Previous Button
                    {
                        iTestPartX = 1; // a
                        m_uXTestWindings = 1;
                    }
                }
                else if( m_iTestPartWinding2X == 3 ) // AC
                {
                    iTestPartX = 1; // a
                    m_uXTestWindings = 1;
                }
            }                
            else if( iTestPartX == 3 )
            {
                if( m_bPrevBtn == c_FALSE )
                {
                    iTestPartX = 1; // A
                    m_uXTestWindings = 1;
                }
                else // Previous Button
                {
                    iTestPartX = 2; // BC
                    m_uXTestWindings = 2;
                }
            }
            if( iTestPartX > 0 )
            {
                // The array index is part minus one, so part 1 reads element 0.
                m_uXTestWindings = m_uaXTestWindings[iTestPartX - 1];
                if( m_iTestPartWinding2X != 0 )
                {
                    m_iTestPartWinding2X = 0;
                    m_b2XWindings = c_FALSE;
                    m_b2WindingsAtOnce = c_FALSE;
                }
                else if( (m_uXTestWindings == 3) || (m_uXTestWindings >= 5) )
                {
                    m_b2XWindings = c_TRUE;
                    m_b2WindingsAtOnce = c_TRUE;
                    if( m_uXTestWindings == 3 )
                    {
                        m_iTestPartWinding2X = 2;
                    }
                    else
                    {
                        m_iTestPartWinding2X = 3;
                    }
                }
            }
            #endregion m_iTestPartX

            return iRetVal;
        }

        /// <summary>
        /// This functions returns true/false for whether it is last test part
        /// </summary>
        /// <returns>True if the is the last test part otherwise returns false</returns>
        bool bIs_last_test_part()
        {
            bool bRetVal;

            // && binds tighter than ||, so each line is one (H, X) pair. The result is true for
            // phase counts (2,2), (3,2) and (2,3) and false for all others, including (3,3).
            if( (m_iNumPhasesTestedH == 2) && (m_iNumPhasesTestedX == 2) ||
                (m_iNumPhasesTestedH == 3) && (m_iNumPhasesTestedX == 2) ||
                (m_iNumPhasesTestedH == 2) && (m_iNumPhasesTestedX == 3) )
            {
                bRetVal = c_TRUE;
            }
            else
            {
                bRetVal = c_FALSE;
            }
            return bRetVal;
        }

        void vGet_volt_relays()
        {
            // Voltage relay lookup for the path with no MTO type. The winding names come from
            // vGet_windings_for_test_part, and the index pairs are written straight into
            // Program.clsTD through out parameters.
            string strHWindingTemp, strXWindingTemp;
            vGet_windings_for_test_part( m_iTestPartH, m_iTestPartX, out strHWindingTemp, out strXWindingTemp );
            Program.clsXFD.vGet_VRelay_index( strHWindingTemp,
                out Program.clsTD.m_uVPosRlyIndexH, out Program.clsTD.m_uVNegRlyIndexH );
            Program.clsXFD.vGet_VRelay_index( strXWindingTemp,
                out Program.clsTD.m_uVPosRlyIndexX, out Program.clsTD.m_uVNegRlyIndexX );

            // Support for 2 windings tested at once
            if( m_b2WindingsAtOnce == true )
            {
                // In pair mode the second parts are resolved the same way into the Winding2
                // fields. A side that is not paired has a second part of 0, which resolves to an
                // empty name.
                vGet_windings_for_test_part( m_iTestPartWinding2H, m_iTestPartWinding2X, out strHWindingTemp, out strXWindingTemp );
                Program.clsXFD.vGet_VRelay_index( strHWindingTemp,
                    out Program.clsTD.m_uVPosRlyIndexHWinding2, out Program.clsTD.m_uVNegRlyIndexHWinding2 );
                Program.clsXFD.vGet_VRelay_index( strXWindingTemp,
                    out Program.clsTD.m_uVPosRlyIndexXWinding2, out Program.clsTD.m_uVNegRlyIndexXWinding2 );
            }
        }

        void vGet_relays_I()
        {
            // Current relay lookup for the path with no MTO type. The result is stored in
            // Program.clsTD.m_uIPosRelay and logged.
            string strHWindingTemp = "";
            string strXWindingTemp = "";

            vGet_windings_for_test_part( m_iTestPartH, m_iTestPartX, out strHWindingTemp, out strXWindingTemp );

            // A non-empty m_strTestAsH or m_strTestAsX replaces the winding name derived from the
            // test part.
            if( m_strTestAsH != "" )
            {
                strHWindingTemp = m_strTestAsH;
            }
            if( m_strTestAsX != "" )
            {
                strXWindingTemp = m_strTestAsX;
            }
            // For an auto transformer without a tertiary, when both names are present, only the H
            // name is passed and the X name is sent as empty.
            if ( (Program.clsXFD.bIs_auto_xfrmr(m_clsCF.m_strVectorGroup) == true) && (m_clsCF.m_bTertiary == false) && 
                (strHWindingTemp != "" ) && (strXWindingTemp != "") )
            {
                Program.clsTD.m_uIPosRelay = Program.clsXFD.uiGet_IRelays( strHWindingTemp, "", c_TRUE );
            }
            else
            {
                Program.clsTD.m_uIPosRelay = Program.clsXFD.uiGet_IRelays( strHWindingTemp, strXWindingTemp, c_TRUE );
            }

            // ToString("X") writes uppercase hex with no padding, so a relay value of 26 logs as
            // 0x1A.
            clsLog.vLog("Current relays: 0x" + Program.clsTD.m_uIPosRelay.ToString("X"));
        }

        /// <summary>
        /// Maps part numbers to configured winding names: H parts 1, 2 and 3 map to m_strHWinding,
        /// m_strHWinding1 and m_strHWinding2. Any other part, including 0, gives an empty string on
        /// either side.
        /// </summary>
        void vGet_windings_for_test_part( int iTestPartH, int iTestPartX,  
            out string strH, out string strX )
        {
            #region Calcs H winding name based on test part since list box no longer used

            // Determine the H phase: A, B, or C
            if( iTestPartH == 1)
            {
                strH = m_clsCF.m_strHWinding;
            }
            else if( iTestPartH == 2)
            {
                strH = m_clsCF.m_strHWinding1;
            }
            else if( iTestPartH == 3)
            {
                strH = m_clsCF.m_strHWinding2;
            }
            else
            {
                strH = "";
            }
            #endregion

            #region Calcs X winding name based on test part since list box no longer used
            // Each X part uses the X winding name when it is set and falls back to the matching Y
            // winding name. When both are empty, strX stays "".
            strX = "";
            // No X Windings - SweepCapacitanceH
            if( iTestPartX == 1 )
            {
                if( m_clsCF.m_strXWinding != "" )
                {
                    strX = m_clsCF.m_strXWinding;
                }
                else if( m_clsCF.m_strYWinding != "" )
                {
                    strX = m_clsCF.m_strYWinding;
                }
            }
            else if( iTestPartX == 2 )
            {
                if( m_clsCF.m_strXWinding1 != "" )
                {
                    strX = m_clsCF.m_strXWinding1;
                }
                else if( m_clsCF.m_strYWinding1 != "" )
                {
                    strX = m_clsCF.m_strYWinding1;
                }
            }            
            else if( iTestPartX == 3 )
            {
                if( m_clsCF.m_strXWinding2 != "" )
                {
                    strX = m_clsCF.m_strXWinding2;
                }
                else if( m_clsCF.m_strYWinding2 != "" )
                {
                    strX = m_clsCF.m_strYWinding2;
                }
            }
            #endregion
        }

        void vGet_Relays()
        {
            string strHWinding = "", strXWinding = "";

            // With no MTO type, current relays are resolved before voltage relays, and the 210 V
            // steps below are skipped.
            if( Program.s_eMTOType == eMTOType.MTO_NONE )
            {
                vGet_relays_I();
                vGet_volt_relays();
                return ;
            }

            // 65535 is the ushort maximum. Any side with no test part keeps this value, because
            // only parts 1 to 3 overwrite it.
            Program.clsTD.m_uVPosRlyIndexH = 65535;
            Program.clsTD.m_uVNegRlyIndexH = 65535;
            Program.clsTD.m_uVPosRlyIndexX = 65535;
            Program.clsTD.m_uVNegRlyIndexX = 65535;

            #region Get the voltage relay indexs  // Use above for 210 V
            // Unlike the path with no MTO type, these names come straight from the H and X fields,
            // with no test-as override and no Y fallback.
            if( m_iTestPartH > 0 )
            {
                if( m_iTestPartH == 1 )
                {
                    Program.clsXFD.vGet_210_VRelay_index( m_clsCF.m_strHWinding,
                        out Program.clsTD.m_uVPosRlyIndexH, out Program.clsTD.m_uVNegRlyIndexH );
                    strHWinding = m_clsCF.m_strHWinding;
                }
                else if( m_iTestPartH == 2 )
                {
                    Program.clsXFD.vGet_210_VRelay_index( m_clsCF.m_strHWinding1,
                        out Program.clsTD.m_uVPosRlyIndexH, out Program.clsTD.m_uVNegRlyIndexH );
                    strHWinding = m_clsCF.m_strHWinding1;
                }
                else if( m_iTestPartH == 3 )
                {
                    Program.clsXFD.vGet_210_VRelay_index( m_clsCF.m_strHWinding2,
                        out Program.clsTD.m_uVPosRlyIndexH, out Program.clsTD.m_uVNegRlyIndexH );
                    strHWinding = m_clsCF.m_strHWinding2;
                }

                // Support for 2 windings tested at once
                if( m_b2HWindings == c_TRUE )
                {
                    // When two H windings are measured at once, the X indexes are the H indexes
                    // plus 16; for example, H positive 3 gives X positive 19. The cast is
                    // unchecked by default, so an H index still at 65535 would wrap to 15.
                    Program.clsTD.m_uVPosRlyIndexX = (ushort)(Program.clsTD.m_uVPosRlyIndexH + 16 );
                    Program.clsTD.m_uVNegRlyIndexX = (ushort)(Program.clsTD.m_uVNegRlyIndexH + 16 );
                }
            }
            if( m_iTestPartX > 0 )
            {
                if( m_iTestPartX == 1 )
                {
                    Program.clsXFD.vGet_210_VRelay_index( m_clsCF.m_strXWinding,
                        out Program.clsTD.m_uVPosRlyIndexX, out Program.clsTD.m_uVNegRlyIndexX );
                    strXWinding = m_clsCF.m_strXWinding;
                }
                else if( m_iTestPartX == 2 )
                {
                    Program.clsXFD.vGet_210_VRelay_index( m_clsCF.m_strXWinding1,
                        out Program.clsTD.m_uVPosRlyIndexX, out Program.clsTD.m_uVNegRlyIndexX );
                    strXWinding = m_clsCF.m_strXWinding1;
                }
                else if( m_iTestPartX == 3 )
                {
                    Program.clsXFD.vGet_210_VRelay_index( m_clsCF.m_strXWinding2,
                        out Program.clsTD.m_uVPosRlyIndexX, out Program.clsTD.m_uVNegRlyIndexX );
                    strXWinding = m_clsCF.m_strXWinding2;
                }

                // Support for 2 windings tested at once
                if( m_b2XWindings == c_TRUE )
                {
                    // In X pair mode the H indexes become the X indexes minus 16, replacing the H
                    // lookup made above. An X index of 5, for example, gives an H index of 65525
                    // after wraparound.
                    Program.clsTD.m_uVPosRlyIndexH = (ushort)(Program.clsTD.m_uVPosRlyIndexX - 16 );
                    Program.clsTD.m_uVNegRlyIndexH = (ushort)(Program.clsTD.m_uVNegRlyIndexX - 16 );
                }
            }
            #endregion Get the voltage relay indexs

            // The current relay is looked up from the two names gathered above. Either name is
            // empty when its side has no part 1 to 3.
            Program.clsTD.m_uIPosRelay = Program.clsXFD.uiGet_210_IRelays( true, strHWinding, strXWinding );
        }

        /// <summary>
        /// This function handles the necessary works when a test aborted due to 
        /// some unforeseeable events
        /// </summary>
        void vReset_blinking_field( )
        {
            // Stops the blink timer, clears the status message, and restores the status label's
            // saved back color and font.
            if( timerBlink.Enabled == true )
            {
                timerBlink.Enabled = false;
            }

            vDisplay_status( eStatusMsgs.SM_CLEAR );
            this.lblStatus.BackColor = m_OrgStatusBackColor;
            this.lblStatus.Font = m_OrgStatusFont;
        }

        /// <summary>
        /// Indicates that the break before make started prior to the H or X
        /// </summary>
        /// <param name="eDT">eMTODataType.MRD_BB4M_SHORT_H H Measurement; eMTODataType.MRD_BB4M_SHORT_X X Measurement</param>
        #region Hardware break before make test
        void vRecord_break_before_make(eMTODataType eDT)
        {
            // For each bit set in the side's mask, the break-before-make flag is set on the
            // current tap. Mask 6, for example, sets the H2 and H3 flags. SHORT types set the
            // m_bBrkb4Mak flags, LONG types set the m_bHardBrkb4Mak flags, and flags are only ever
            // set to true here.
            if( eDT == eMTODataType.MRD_BB4M_SHORT_H )
            {
                #region MRD_BB4M_SHORT_H
                if( (m_uHTestWindings & 1) == 1 )
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_bBrkb4MakH1 = c_TRUE;
                }
                if( (m_uHTestWindings & 2) == 2 )
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_bBrkb4MakH2 = c_TRUE;
                }
                if( (m_uHTestWindings & 4) == 4 )
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_bBrkb4MakH3 = c_TRUE;
                }
                #endregion MRD_BB4M_SHORT_H
            }
            else if( eDT == eMTODataType.MRD_BB4M_LONG_H )
            {
                #region MRD_BB4M_LONG_H
                if( (m_uHTestWindings & 1) == 1 )
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_bHardBrkb4MakH1 = c_TRUE;
                }
                if( (m_uHTestWindings & 2) == 2 )
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_bHardBrkb4MakH2 = c_TRUE;
                }
                if( (m_uHTestWindings & 4) == 4 )
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_bHardBrkb4MakH3 = c_TRUE;
                }
                #endregion MRD_BB4M_LONG_H
            }
            else if( eDT == eMTODataType.MRD_BB4M_SHORT_X )
            {
                #region MRD_BB4M_SHORT_X
                if( (m_uXTestWindings & 1) == 1 )
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_bBrkb4MakX1 = c_TRUE;
                }
                if( (m_uXTestWindings & 2) == 2 )
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_bBrkb4MakX2 = c_TRUE;
                }
                if( (m_uXTestWindings & 4) == 4 )
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_bBrkb4MakX3 = c_TRUE;
                }
                #endregion MRD_BB4M_SHORT_X
            }
            else
            {
                #region MRD_BB4M_LONG_X
                // Any data type other than the three tested above is recorded as LONG_X.
                if( (m_uXTestWindings & 1) == 1 )
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_bHardBrkb4MakX1 = c_TRUE;
                }
                if( (m_uXTestWindings & 2) == 2 )
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_bHardBrkb4MakX2 = c_TRUE;
                }
                if( (m_uXTestWindings & 4) == 4 )
                {
                    m_clsDF.m_clsaTapData[m_iTapIndex].m_bHardBrkb4MakX3 = c_TRUE;
                }
                #endregion MRD_BB4M_LONG_X
            }
        }
        #endregion Hardware break before make test

        /// <summary>
        /// This function clears the timer underfield if "Display
        /// break-before-make result" option is unchecked
        /// </summary>
        void vClear_bb4m()
        {
            // Check whether to display measurement results or not
            if( Program.s_clsCfg.m_bDisplayBreakBeforeMakePass == false )
            {
                // Blanks both LONG fields by passing empty text to vDisplay_form_data.
                vDisplay_form_data( "", eMTODataType.MRD_BB4M_LONG_H );
                vDisplay_form_data( "", eMTODataType.MRD_BB4M_LONG_X );
            }
        }

        void vDisplay_tap_setting()
        {
            // The tap setting goes into the H boxes only when the setting side is H and the
            // winding is primary. Otherwise it goes into the X boxes if the winding is secondary
            // or tertiary. When neither holds, nothing is shown.
            if( m_clsCF.m_bTapSettingSideH == true && m_clsCF.m_bPrimary == c_TRUE )
            {
                m_txtHNum.Text = m_clsCF.m_strTapSettingNum;
                m_txtHTap.Text = m_clsCF.m_strTapSettingDesc;
            }
            else if((m_clsCF.m_bSecondary == c_TRUE) || 
                    (m_clsCF.m_bTertiary == c_TRUE) )
            {
                m_txtXNum.Text = m_clsCF.m_strTapSettingNum;
                m_txtXTap.Text = m_clsCF.m_strTapSettingDesc;
            }
        }

        /// <summary>
        /// This function shows tap changer timer performance therefore preventing
        /// over-heating and contact damages.
        ///
        /// Brk B4 Mk can be monitored in 2 ways: Hardware and Software
        /// Software is active after the test is stopped.
        /// This function does both.
        ///
        /// </summary>
        private void tmrBrkB4Mak_Tick( object sender, System.EventArgs e )
        {
            // m_bBB4MTimerActive is true only for the length of this tick. Each tick re-sends the
            // localized I_CURRENT text as SHORT data for any side whose current part's box still
            // shows that text.
            bool bContinueBlink = false;
            string strTemp = Program.s_clsLang.strGet_text( eLanguageID.I_CURRENT );
            m_bBB4MTimerActive = true;
            // When m_bStopBB4MBlink is set, both checks are skipped, so this tick falls through to
            // the color reset and stops the timer.
            if( m_bStopBB4MBlink == false )
            {
                if( (m_iTestPartH == 1 && m_txtHBreakB4Make.Text == strTemp) ||
                    (m_iTestPartH == 2 && m_txtH1BreakB4Make.Text == strTemp) ||
                    (m_iTestPartH == 3 && m_txtH2BreakB4Make.Text == strTemp) )
                {
                    // just blink timer
                    bContinueBlink = true;
                    vDisplay_form_data( strTemp, eMTODataType.MRD_BB4M_SHORT_H );
                }
                if( (m_iTestPartX == 1 && m_txtXBreakB4Make.Text == strTemp) ||
                    (m_iTestPartX == 2 && m_txtX1BreakB4Make.Text == strTemp) ||
                    (m_iTestPartX == 3 && m_txtX2BreakB4Make.Text == strTemp) )
                {
                    // just blink timer
                    bContinueBlink = true;
                    vDisplay_form_data( strTemp, eMTODataType.MRD_BB4M_SHORT_X );
                }
            }
            // The timer stops itself on the first tick where neither side's box shows the
            // I_CURRENT text, so blinking ends once that box text changes.
            if( bContinueBlink == false )
            {
                // revert to background color in case timer manually stopped blinking and is still backcolored to
                // indicate excessive time during software monitoring:
                SetProp( false, 0, eControlProp.FP_BACKCOLOR, m_txtHBreakB4Make );
                SetProp( false, 0, eControlProp.FP_BACKCOLOR, m_txtH1BreakB4Make );
                SetProp( false, 0, eControlProp.FP_BACKCOLOR, m_txtH2BreakB4Make );
                SetProp( false, 0, eControlProp.FP_BACKCOLOR, m_txtXBreakB4Make );
                SetProp( false, 0, eControlProp.FP_BACKCOLOR, m_txtX1BreakB4Make );
                SetProp( false, 0, eControlProp.FP_BACKCOLOR, m_txtX2BreakB4Make );

                // Disabling here means a later vBlink_break_before_make call with non-empty data
                // is needed to start blinking again.
                tmrBrkB4Mak.Enabled = false;
            }
            m_bBB4MTimerActive = false;
        }

        /// <summary>
        /// This function blinks break before make screen
        /// </summary>
        /// <param name="strData" >Timer value</param>
        /// <param name="eDataType">H or X Data Type</param>
        void vBlink_break_before_make( string strData, eMTODataType eDataType )
        {
            // Non-empty data toggles the back color of every box whose bit is in the side's mask.
            // A box at its original color switches to c_BB4MBackColor, and any other color returns
            // to the original, so repeated calls blink.
            if( strData != "" )
            {
                // The tick should be running, but just in case, start it if not running:
                if( tmrBrkB4Mak.Enabled == false )
                {
                    tmrBrkB4Mak.Enabled = true;
                }
                // Every data type other than SHORT_H is handled as X here.
                if( eDataType == eMTODataType.MRD_BB4M_SHORT_H )
                {
                    #region MRD_BB4M_SHORT_H
                    if( (m_uHTestWindings & 1) == 1 )
                    {
                        if ( m_txtHBreakB4Make.BackColor == m_OrgTextBackColor )
                        {
                            m_txtHBreakB4Make.BackColor = c_BB4MBackColor;
                        }
                        else
                        {
                            m_txtHBreakB4Make.BackColor = m_OrgTextBackColor;
                        }
                    }
                    if( (m_uHTestWindings & 2) == 2 )
                    {
                        if ( m_txtH1BreakB4Make.BackColor == m_OrgTextBackColor )
                        {
                            m_txtH1BreakB4Make.BackColor = c_BB4MBackColor;
                        }
                        else
                        {
                            m_txtH1BreakB4Make.BackColor = m_OrgTextBackColor;
                        }
                    }
                    if( (m_uHTestWindings & 4) == 4 )
                    {
                        if ( m_txtH2BreakB4Make.BackColor == m_OrgTextBackColor )
                        {
                            m_txtH2BreakB4Make.BackColor = c_BB4MBackColor;
                        }
                        else
                        {
                            m_txtH2BreakB4Make.BackColor = m_OrgTextBackColor;
                        }
                    }
                    #endregion MRD_BB4M_SHORT_H
                }
                else
                {
                    #region MRD_BB4M_SHORT_X
                    if( (m_uXTestWindings & 1) == 1 )
                    {
                        if ( m_txtXBreakB4Make.BackColor == m_OrgTextBackColor )
                        {
                            m_txtXBreakB4Make.BackColor = c_BB4MBackColor;
                        }
                        else
                        {
                            m_txtXBreakB4Make.BackColor = m_OrgTextBackColor;
                        }
                    }
                    if( (m_uXTestWindings & 2) == 2 )
                    {
                        if ( m_txtX1BreakB4Make.BackColor == m_OrgTextBackColor )
                        {
                            m_txtX1BreakB4Make.BackColor = c_BB4MBackColor;
                        }
                        else
                        {
                            m_txtX1BreakB4Make.BackColor = m_OrgTextBackColor;
                        }
                    }
                    if( (m_uXTestWindings & 4) == 4 )
                    {
                        if ( m_txtX2BreakB4Make.BackColor == m_OrgTextBackColor )
                        {
                            m_txtX2BreakB4Make.BackColor = c_BB4MBackColor;
                        }
                        else
                        {
                            m_txtX2BreakB4Make.BackColor = m_OrgTextBackColor;
                        }
                    }
                    #endregion MRD_BB4M_SHORT_X
                }
            }
            else // Write blank
            {
                // Empty data skips the blinking and is handed to vSet_bb4m_solid with the same
                // type.
                vSet_bb4m_solid( strData, eDataType );
            }
        }


        void vSave_results()
        {
            // Mark these test part's status since bNoMoreInstances will not be called by
            // this instance. Something prevented it from beig called!
            if( m_iTestPartH == 1 )
            {
                // Only the status field matching each side's current part is set to MS_GOOD. A
                // side with part 0 is left unchanged.
                m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsH  = eMeasurementStatus.MS_GOOD;
            }
            else if( m_iTestPartH == 2 )
            {
                m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsH1 = eMeasurementStatus.MS_GOOD;
            }
            else if( m_iTestPartH == 3 )
            {
                m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsH2 = eMeasurementStatus.MS_GOOD;
            }
            
            if( m_iTestPartX == 1 )
            {
                m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsX  = eMeasurementStatus.MS_GOOD;
            }
            else if( m_iTestPartX == 2 )
            {
                m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsX1 = eMeasurementStatus.MS_GOOD;
            }
            else if( m_iTestPartX == 3 )
            {
                m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsX2 = eMeasurementStatus.MS_GOOD;
            }

            // The status fields are set before the stability calculation and the bWrite call, so
            // both see them. A failed write shows m_clsDF.m_strErr in an error box, and nothing
            // else is undone.
            vCalc_stability_pass_fail(  );
            if( m_clsDF.bWrite() != c_TRUE )
            {
                Program.eShowMsgBox(m_clsDF.m_strErr, eMBMsgType.ERROR, eMBButtons.OK);
            }                        
        }

        /// <summary>
        /// Uses the same part-to-field mapping as vSave_results but sets MS_ABORTED, and it does
        /// not write the data file.
        /// </summary>
        void vMark_measurements_bad()
        {
            // Mark these test part's status since bNoMoreInstances will not be called by
            // this instance. Something prevented it from being called!
            if( m_iTestPartH == 1 )
            {
                m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsH  = eMeasurementStatus.MS_ABORTED;
            }
            else if( m_iTestPartH == 2 )
            {
                m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsH1 = eMeasurementStatus.MS_ABORTED;
            }
            else if( m_iTestPartH == 3 )
            {
                m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsH2 = eMeasurementStatus.MS_ABORTED;
            }

            if( m_iTestPartX == 1 )
            {
                m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsX  = eMeasurementStatus.MS_ABORTED;
            }
            else if( m_iTestPartX == 2 )
            {
                m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsX1 = eMeasurementStatus.MS_ABORTED;
            }
            else if( m_iTestPartX == 3 )
            {
                m_clsDF.m_clsaTapData[m_iTapIndex].m_eMeasStsX2 = eMeasurementStatus.MS_ABORTED;
            }
        }

        /// <summary>
        /// This function checks if the user wants to save results and save it if
        /// the needs to be saved. otherwise set bMeasurmentFinalValue to true such that doesn't overwrite
        /// values when test is cancelled/stopped
        /// </summary>
        bool bCheck_to_save_results()
        {
            eMBResults eResults;
            string strMsg;
            bool bResults = c_FALSE;

            // The prompt appears only when results are pending and the action is "ResMeas".
            // Otherwise the method returns false and changes nothing.
            if( (m_bSaveResults == c_TRUE) &&
                (m_clsCF.m_strAction == "ResMeas") )
            {
                strMsg = Program.s_clsLang.strGet_text( eLanguageID.RESULTS_NOT_SAVED ) + "\n" +
                    Program.s_clsLang.strGet_text( eLanguageID.WANT_TO_SAVE_RESULTS );
                // YES is passed as the dialog's default result.
                eResults = Program.eShowMsgBox( strMsg,
                    eMBMsgType.CONFIRM, eMBButtons.YES_NO, eMBResults.YES );
                if( eResults == eMBResults.YES )
                {
                    // If it needs to be saved, save it and mark it as a Pass
                    vSave_results( );
                    bResults = c_TRUE;
                }
                else
                {
                    // Declining clears m_bSaveFinalResults and returns false. Accepting saves,
                    // marks the parts good and returns true.
                    m_bSaveFinalResults = c_FALSE;
                }
            }
            return bResults;
        }

        /// <summary>
        /// Clears only the SHORT break-before-make flags, at the given tap index rather than
        /// m_iTapIndex. The flag is chosen by part number, not by mask, so in pair mode the second
        /// winding's flag is left as it was.
        /// </summary>
        void vClear_bb4m_data( int iTapIndex )
        {
            if( m_iTestPartH == 1 )
            {
                m_clsDF.m_clsaTapData[iTapIndex].m_bBrkb4MakH1 = c_FALSE;
            }
            else if( m_iTestPartH == 2 )
            {
                m_clsDF.m_clsaTapData[iTapIndex].m_bBrkb4MakH2 = c_FALSE;
            }
            else if( m_iTestPartH == 3 )
            {
                m_clsDF.m_clsaTapData[iTapIndex].m_bBrkb4MakH3 = c_FALSE;
            }

            if( m_iTestPartX == 1 )
            {
                m_clsDF.m_clsaTapData[iTapIndex].m_bBrkb4MakX1 = c_FALSE;
            }
            else if( m_iTestPartX == 2 )
            {
                m_clsDF.m_clsaTapData[iTapIndex].m_bBrkb4MakX2 = c_FALSE;
            }
            else if( m_iTestPartX == 3 )
            {
                m_clsDF.m_clsaTapData[iTapIndex].m_bBrkb4MakX3 = c_FALSE;
            }
        }

        void vReset_bb4m()
        {
            // The timer is stopped first, so no later tick repaints the fields.
            tmrBrkB4Mak.Enabled = c_FALSE;
            // The displayed values are blanked only when the data has more than one tap, and
            // vClear_bb4m blanks them only when the display-pass option is off.
            if( m_clsDF.m_iNumTaps > 1 )
            {
                vClear_bb4m();
            }
        }

        #endregion

    }
}
