/*
 * Redisplays stored per-tap current, resistance and break-before-make results for three H and
 * three X winding parts on the external test form. It also formats the status and other labels,
 * shows a lead-connection dialog before a resistance measurement, and handles arrow keys, focus
 * tracking and focus drawing for the test buttons. vDisplay_tap_info feeds vDisplay_tap_data,
 * which briefly overwrites the form's tap, test-part and winding-mask fields, sends each part's
 * values through vRaise_data_event and vDisplay_form_data, and then restores those fields.
 * vSet_bb4m_solid and vDisplay_jumper_msgbox read the same part and mask fields, so their results
 * depend on what the caller left in them. vWait_for_idle_thread keeps the UI thread waiting, while
 * still pumping messages, until a flag shows that the idle thread has finished.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Windows.Forms;
using DorroNix;
namespace PelroTo
{
    public partial class frmExtTest : System.Windows.Forms.Form
    {
        /// <summary>
        /// Redisplays the stored results of one tap. Nothing happens unless the configuration has
        /// more than one tap and iTapIndex lies in 0..m_iNumTaps-1; with 5 taps, for example, index
        /// 5 or -1 is ignored. For each H part and then each X part, the method sets the part
        /// number and a one-bit winding mask, emits current and resistance, and shows the
        /// break-before-make state. At the end it puts back the tap, part and mask fields it
        /// changed.
        /// </summary>
        private void vDisplay_tap_data(int iTapIndex)
        {
            if ((m_clsCF.m_iNumTaps > 1))
            {
                if ((iTapIndex < m_clsCF.m_iNumTaps && iTapIndex >= 0))
                {

                    // The caller's tap, parts and winding masks are kept here so the form's live
                    // state is the same once the redisplay ends.
                    int iOrgTapIndex = m_iTapIndex;
                    int iOrgTestpartH;
                    int iOrgTestpartX;

                    ushort uOrgHTestWindings;
                    ushort uOrgXTestWindings;

                    m_iTapIndex = iTapIndex;

                    iOrgTestpartH = m_iTestPartH;
                    iOrgTestpartX = m_iTestPartX;

                    uOrgHTestWindings = m_uHTestWindings;
                    uOrgXTestWindings = m_uXTestWindings;

                    // Part 1 gets vReset_bb4m while parts 2 and 3 get vClear_bb4m; each call runs
                    // with the matching part number in both m_iTestPartH and m_iTestPartX.
                    m_iTestPartH = 1;
                    m_iTestPartX = 1;
                    vReset_bb4m();

                    m_iTestPartH = 2;
                    m_iTestPartX = 2;
                    vClear_bb4m();

                    m_iTestPartH = 3;
                    m_iTestPartX = 3;
                    vClear_bb4m();

                    // The back colors of the three H break-before-make boxes are reset before the
                    // hard-break case below can color any of them.
                    SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtHBreakB4Make);
                    SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtH1BreakB4Make);
                    SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtH2BreakB4Make);

                    // Mask bits 1, 2 and 4 each select one H box in vSet_bb4m_solid; setting 1
                    // here and 2 and 4 later keeps each part to its own box.
                    m_iTestPartH = 1;
                    m_uHTestWindings = 1;

                    // A stored resistance of exactly -100000 makes the code skip the current and
                    // resistance events for this part and, in the last branch below, the pass
                    // text.
                    if ((m_clsDF.m_clsaTapData[iTapIndex].m_dTRH != -100000d))
                    {

                        // "N7" formats with group separators and seven decimals in the current
                        // culture, e.g. 1234.5 becomes "1,234.5000000" under en-US.
                        vRaise_data_event(eMTODataType.MRD_I, m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentH.ToString("N7"), m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentH);
                        vRaise_data_event(eMTODataType.MRD_RH, m_clsDF.m_clsaTapData[iTapIndex].m_dTRH.ToString("N7"), m_clsDF.m_clsaTapData[iTapIndex].m_dTRH);

                    }

                    // The cases are checked in order. A hard break shows the long form and colors
                    // the box returned for it. Otherwise a plain break shows the short form and
                    // resets the first H box color. Otherwise, when passes are not to be
                    // displayed, the short field is cleared. Otherwise pass text appears only if
                    // the part has a resistance.
                    if ((m_clsDF.m_clsaTapData[iTapIndex].m_bHardBrkb4MakH1))
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT), eMTODataType.MRD_BB4M_LONG_H);
                        SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtbxGet_text_field_for_bb4m(eMTODataType.MRD_BB4M_LONG_H));
                    }
                    else if ((m_clsDF.m_clsaTapData[iTapIndex].m_bBrkb4MakH1))
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT), eMTODataType.MRD_BB4M_SHORT_H);
                        SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtHBreakB4Make);
                    }
                    else if ((!Program.s_clsCfg.m_bDisplayBreakBeforeMakePass))
                    {
                        vDisplay_form_data("", eMTODataType.MRD_BB4M_SHORT_H);
                    }
                    else
                    {
                        if ((m_clsDF.m_clsaTapData[iTapIndex].m_dTRH != -100000d))
                        {
                            vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.BREAK_BEFORE_MAKE_PASS), eMTODataType.MRD_BB4M_PASS_H);
                        }
                    }

                    // Second H part, mask bit 2; the same four-way choice follows, using the H1
                    // resistance and the second pair of break flags.
                    m_iTestPartH = 2;
                    m_uHTestWindings = 2;

                    if ((m_clsDF.m_clsaTapData[iTapIndex].m_dTRH1 != -100000d))
                    {
                        vRaise_data_event(eMTODataType.MRD_I, m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentH1.ToString("N7"), m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentH1);
                        vRaise_data_event(eMTODataType.MRD_RH, m_clsDF.m_clsaTapData[iTapIndex].m_dTRH1.ToString("N7"), m_clsDF.m_clsaTapData[iTapIndex].m_dTRH1);
                    }

                    if ((m_clsDF.m_clsaTapData[iTapIndex].m_bHardBrkb4MakH2))
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT), eMTODataType.MRD_BB4M_LONG_H);
                        SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtbxGet_text_field_for_bb4m(eMTODataType.MRD_BB4M_LONG_H));
                    }
                    else if ((m_clsDF.m_clsaTapData[iTapIndex].m_bBrkb4MakH2))
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT), eMTODataType.MRD_BB4M_SHORT_H);
                        SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtH1BreakB4Make);
                    }
                    else if ((!Program.s_clsCfg.m_bDisplayBreakBeforeMakePass))
                    {
                        vDisplay_form_data("", eMTODataType.MRD_BB4M_SHORT_H);
                    }
                    else
                    {
                        if ((m_clsDF.m_clsaTapData[iTapIndex].m_dTRH1 != -100000d))
                        {
                            vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.BREAK_BEFORE_MAKE_PASS), eMTODataType.MRD_BB4M_PASS_H);
                        }
                    }

                    // The third H part uses mask 4, not 3, so only the third box is selected.
                    m_iTestPartH = 3;
                    m_uHTestWindings = 4;

                    if ((m_clsDF.m_clsaTapData[iTapIndex].m_dTRH2 != -100000d))
                    {
                        vRaise_data_event(eMTODataType.MRD_I, m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentH2.ToString("N7"), m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentH2);
                        vRaise_data_event(eMTODataType.MRD_RH, m_clsDF.m_clsaTapData[iTapIndex].m_dTRH2.ToString("N7"), m_clsDF.m_clsaTapData[iTapIndex].m_dTRH2);
                    }

                    if ((m_clsDF.m_clsaTapData[iTapIndex].m_bHardBrkb4MakH3))
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT), eMTODataType.MRD_BB4M_LONG_H);
                        SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtbxGet_text_field_for_bb4m(eMTODataType.MRD_BB4M_LONG_H));
                    }
                    else if ((m_clsDF.m_clsaTapData[iTapIndex].m_bBrkb4MakH3))
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT), eMTODataType.MRD_BB4M_SHORT_H);
                        SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtH2BreakB4Make);
                    }
                    else if ((!Program.s_clsCfg.m_bDisplayBreakBeforeMakePass))
                    {
                        vDisplay_form_data("", eMTODataType.MRD_BB4M_SHORT_H);
                    }
                    else
                    {
                        if ((m_clsDF.m_clsaTapData[iTapIndex].m_dTRH2 != -100000d))
                        {
                            vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.BREAK_BEFORE_MAKE_PASS), eMTODataType.MRD_BB4M_PASS_H);
                        }
                    }

                    // The X boxes are reset only now, after all H parts are done.
                    SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtXBreakB4Make);
                    SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtX1BreakB4Make);
                    SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtX2BreakB4Make);

                    // The X parts repeat the H pattern, with the X resistance values, MRD_RX
                    // events and the X break-before-make data types.
                    m_iTestPartX = 1;
                    m_uXTestWindings = 1;
                    if ((m_clsDF.m_clsaTapData[iTapIndex].m_dTRX != -100000d))
                    {
                        vRaise_data_event(eMTODataType.MRD_I, m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentX.ToString("N7"), m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentX);
                        vRaise_data_event(eMTODataType.MRD_RX, m_clsDF.m_clsaTapData[iTapIndex].m_dTRX.ToString("N7"), m_clsDF.m_clsaTapData[iTapIndex].m_dTRX);
                    }

                    if ((m_clsDF.m_clsaTapData[iTapIndex].m_bHardBrkb4MakX1))
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT), eMTODataType.MRD_BB4M_LONG_X);
                        SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtbxGet_text_field_for_bb4m(eMTODataType.MRD_BB4M_LONG_X));
                    }
                    else if ((m_clsDF.m_clsaTapData[iTapIndex].m_bBrkb4MakX1))
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT), eMTODataType.MRD_BB4M_SHORT_X);
                        SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtXBreakB4Make);
                    }
                    else if ((!Program.s_clsCfg.m_bDisplayBreakBeforeMakePass))
                    {
                        vDisplay_form_data("", eMTODataType.MRD_BB4M_SHORT_X);
                    }
                    else
                    {
                        if ((m_clsDF.m_clsaTapData[iTapIndex].m_dTRX != -100000d))
                        {
                            vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.BREAK_BEFORE_MAKE_PASS), eMTODataType.MRD_BB4M_PASS_X);
                        }
                    }

                    m_iTestPartX = 2;
                    m_uXTestWindings = 2;
                    if ((m_clsDF.m_clsaTapData[iTapIndex].m_dTRX1 != -100000d))
                    {
                        vRaise_data_event(eMTODataType.MRD_I, m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentX1.ToString("N7"), m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentX1);
                        vRaise_data_event(eMTODataType.MRD_RX, m_clsDF.m_clsaTapData[iTapIndex].m_dTRX1.ToString("N7"), m_clsDF.m_clsaTapData[iTapIndex].m_dTRX1);
                    }

                    if ((m_clsDF.m_clsaTapData[iTapIndex].m_bHardBrkb4MakX2))
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT), eMTODataType.MRD_BB4M_LONG_X);
                        SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtbxGet_text_field_for_bb4m(eMTODataType.MRD_BB4M_LONG_X));
                    }
                    else if ((m_clsDF.m_clsaTapData[iTapIndex].m_bBrkb4MakX2))
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT), eMTODataType.MRD_BB4M_SHORT_X);
                        SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtX1BreakB4Make);
                    }
                    else if ((!Program.s_clsCfg.m_bDisplayBreakBeforeMakePass))
                    {
                        vDisplay_form_data("", eMTODataType.MRD_BB4M_SHORT_X);
                    }
                    else
                    {
                        if ((m_clsDF.m_clsaTapData[iTapIndex].m_dTRX1 != -100000d))
                        {
                            vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.BREAK_BEFORE_MAKE_PASS), eMTODataType.MRD_BB4M_PASS_X);
                        }
                    }

                    // Mask 4 selects the third X box alone.
                    m_iTestPartX = 3;
                    m_uXTestWindings = 4;
                    if ((m_clsDF.m_clsaTapData[iTapIndex].m_dTRX2 != -100000d))
                    {
                        vRaise_data_event(eMTODataType.MRD_I, m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentX2.ToString("N7"), m_clsDF.m_clsaTapData[iTapIndex].m_dCurrentX2);
                        vRaise_data_event(eMTODataType.MRD_RX, m_clsDF.m_clsaTapData[iTapIndex].m_dTRX2.ToString("N7"), m_clsDF.m_clsaTapData[iTapIndex].m_dTRX2);
                    }

                    if ((m_clsDF.m_clsaTapData[iTapIndex].m_bHardBrkb4MakX3))
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT), eMTODataType.MRD_BB4M_LONG_X);
                        SetColorProp(c_BB4MBackColor, eControlProp.FP_BACKCOLOR, txtbxGet_text_field_for_bb4m(eMTODataType.MRD_BB4M_LONG_X));
                    }
                    else if ((m_clsDF.m_clsaTapData[iTapIndex].m_bBrkb4MakX3))
                    {
                        vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT), eMTODataType.MRD_BB4M_SHORT_X);
                        SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtX2BreakB4Make);
                    }
                    else if ((!Program.s_clsCfg.m_bDisplayBreakBeforeMakePass))
                    {
                        vDisplay_form_data("", eMTODataType.MRD_BB4M_SHORT_X);
                    }
                    else
                    {
                        if ((m_clsDF.m_clsaTapData[iTapIndex].m_dTRX2 != -100000d))
                        {
                            vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.BREAK_BEFORE_MAKE_PASS), eMTODataType.MRD_BB4M_PASS_X);
                        }
                    }

                    // Nothing is called between these assignments, so their order has no effect.
                    m_iTestPartH = iOrgTestpartH;
                    m_iTestPartX = iOrgTestpartX;
                    m_iTapIndex = iOrgTapIndex;
                    m_uXTestWindings = uOrgXTestWindings;
                    m_uHTestWindings = uOrgHTestWindings;

                }
            }


        }

        /// <summary>
        /// Colors the break-before-make boxes of one side according to the current winding mask. An
        /// empty strData restores m_OrgTextBackColor, and any other text uses c_BB4MBackColor.
        /// Example: eDT MRD_BB4M_LONG_H with m_uHTestWindings 5 (bits 1 and 4) colors the first and
        /// third H boxes and leaves the second unchanged. Any other eDT changes nothing apart from
        /// stopping the timer.
        /// </summary>
        private void vSet_bb4m_solid(string strData, eMTODataType eDT)
        {
            // tmrBrkB4Mak is disabled on every call, even when eDT matches neither branch.
            tmrBrkB4Mak.Enabled = false;
            Color c;

            // The comparison is only against "", so a null strData takes the highlight color.
            if (strData == "")
                c = m_OrgTextBackColor;
            else
                c = c_BB4MBackColor;

            if (eDT == eMTODataType.MRD_BB4M_LONG_H)
            {
                if (((m_uHTestWindings & 1) == 1))
                {
                    m_txtHBreakB4Make.BackColor =c;
                }

                if (((m_uHTestWindings & 2) == 2))
                {
                    m_txtH1BreakB4Make.BackColor = c;
                }

                if (((m_uHTestWindings & 4) == 4))
                {
                    m_txtH2BreakB4Make.BackColor = c;
                }

            }
            else if (eDT == eMTODataType.MRD_BB4M_LONG_X)
            {
                if (((m_uXTestWindings & 1) == 1))
                {
                    m_txtXBreakB4Make.BackColor = c;
                }

                if (((m_uXTestWindings & 2) == 2))
                {
                    m_txtX1BreakB4Make.BackColor = c;
                }

                if (((m_uXTestWindings & 4) == 4))
                {
                    m_txtX2BreakB4Make.BackColor = c;
                }
            }
        }

        /// <summary>
        /// Waits on the UI thread for m_bIdleThreadDone, but only when m_bIdle is set; otherwise it
        /// only writes a log line.
        /// </summary>
        private void vWait_for_idle_thread()
        {

            if ((m_bIdle))
            {
                // m_bIdle is cleared before polling starts. The loop ends only once
                // m_bIdleThreadDone becomes true, so the method does not return until that flag is
                // set elsewhere.
                m_bIdle = false;

                while (!m_bIdleThreadDone)
                {

                    System.Threading.Thread.Sleep(c_TimerInterval);
                    // DoEvents keeps processing window messages during the wait, so event handlers
                    // on this form can run before the method returns.
                    System.Windows.Forms.Application.DoEvents();

                }

                // There is one more c_TimerInterval pause after the flag is seen.
                System.Threading.Thread.Sleep(c_TimerInterval);

                clsLog.vLog("vWait_for_idle_thread(): done.");
            }
            else
            {
                clsLog.vLog("vWait_for_idle_thread(): not running.");
            }
        }

        /// <summary>
        /// Writes text to the label in fldUpd. The status label also gets a font chosen to fit, and
        /// the status data types control blinking. Any exception is swallowed, so a failed update
        /// can leave the label partly changed with no notice.
        /// </summary>
        private void vDisplay_label_text(string strText, eMTODataType eDT, FieldToUpdate fldUpd)
        {
            SizeF cfStringSize;

            try
            {
                // This is a reference comparison, so only the lblStatus control itself gets font
                // fitting.
                if ((object)fldUpd.lbl == (object)lblStatus)
                {
                    if (m_eStatusMsgState == eStatusMsgs.SM_AUTO_DATA_RECORD_DISABLED)
                        fldUpd.lbl.Font = fntCreate_status_font(c_fSmallFont);
                    else
                    {

                        // The text is measured with the current font. Text wider than the label
                        // width less one drops to the medium font. Narrower text tries the large
                        // font and falls back to medium if it no longer fits. Equal width leaves
                        // the font unchanged. Example: a 300-wide label with text measuring 180
                        // tries large; if large measures 320, medium is used. The medium font is
                        // not measured again.
                        using (System.Drawing.Graphics A_g = fldUpd.lbl.CreateGraphics())
                        {
                        cfStringSize = A_g.MeasureString(strText, fldUpd.lbl.Font);
                        if (fldUpd.lbl.Width < (int)(cfStringSize.Width + 1))
                        {
                            fldUpd.lbl.Font = fntCreate_status_font(c_fMediumFont);
                        }
                        else if (fldUpd.lbl.Width > (int)(cfStringSize.Width + 1))
                        {
                            fldUpd.lbl.Font = fntCreate_status_font(c_fLargeFont);
                            cfStringSize = A_g.MeasureString(strText, fldUpd.lbl.Font);
                            if (fldUpd.lbl.Width < (int)(cfStringSize.Width + 1))
                                fldUpd.lbl.Font = fntCreate_status_font(c_fMediumFont);
                        }
                        }
                    }

                }

                // MRD_ERROR sets red, but the status cases below set black again, so red stays
                // only for data types that reach the default branch.
                if (eDT == eMTODataType.MRD_ERROR)
                {
                    fldUpd.lbl.ForeColor = System.Drawing.Color.Red;
                }
                else
                {
                    fldUpd.lbl.ForeColor = System.Drawing.Color.Black;
                }

                switch (eDT)
                {
                    case eMTODataType.MRD_STATUS_TEST:
                    case eMTODataType.MRD_STATUS_BLINK:
                    case eMTODataType.MRD_STATUS:

                        // Test and blink status types hand blinking to vBlink_status_field. Plain
                        // status stops timerBlink if it is running and restores
                        // m_OrgStatusBackColor, so the label does not keep a color left by
                        // blinking.
                        if ((eDT == eMTODataType.MRD_STATUS_TEST || eDT == eMTODataType.MRD_STATUS_BLINK))
                        {
                            vBlink_status_field(strText, fldUpd);
                        }
                        else
                        {
                            if ((timerBlink.Enabled))
                            {
                                timerBlink.Enabled = false;
                                fldUpd.lbl.BackColor = m_OrgStatusBackColor;
                            }
                        }

                        fldUpd.lbl.ForeColor = System.Drawing.Color.Black;
                        fldUpd.lbl.Text = strText;

                        break;
                    default:
                        fldUpd.lbl.Text = strText;
                        break;
                }

             }
            catch (Exception)
            {
                //Suppress error if control is gone (sometimes happens at shutdown)
            }

        }

        /// <summary>
        /// Shows a modal dialog telling the operator where the V1, V2 and current leads attach. It
        /// runs only when bIs_MTO250() is true, the MTO-250 interlock flag is set, the action is
        /// "ResMeas", and the type is MTO_3XX or MTO_250. The parameters are used only when two
        /// windings are not tested at once; in that mode the method reads m_iTestPartH,
        /// m_iTestPartX and the second-winding part fields instead.
        /// </summary>
        private void vDisplay_jumper_msgbox(int iTestPartH, int iTestPartX)
        {

            //MTO-120 added
            string strH;
            string strX;
            string strHPos;
            string strHNeg;
            string strXPos;
            string strXNeg;
            string strMsgV1;
            string strMsgV2;
            string strMsgI;

            bool bJumper = false;

            string strIPos = "";
            string strINeg = "";
            int iDashPos;
            int iGetsPos;
            string strGetsAttachedTo;

            // This stays false on any unit where bIs_MTO250() is false, which keeps the whole
            // method from doing anything there.
            bool bTempSwitcherNotPresent = false;
            //End MTO-120

            //MTO-250 jumper added
            if (Program.bIs_MTO250())
                bTempSwitcherNotPresent = Program.s_clsIO.m_b250InterLock;


            if ((bTempSwitcherNotPresent && m_clsCF.m_strAction == "ResMeas"))
            {
                if (Program.s_eMTOType == eMTOType.MTO_3XX || Program.s_eMTOType == eMTOType.MTO_250)
                {
                    //MTO-120 added for both GSU and XFD
                    strH = "";
                    strX = "";

                    // In two-at-once mode the current leads come from the test-as string split at
                    // its first dash, e.g. "H1-H3" gives "H1" and "H3". With no dash, or a dash in
                    // the first position, both stay empty. strH and strX then hold two winding
                    // names of the same side, chosen by part numbers 1..3. If neither side flag is
                    // set, both stay empty and no dialog appears.
                    if (m_b2WindingsAtOnce)
                    {
                        if (m_b2HWindings)
                        {
                            iDashPos = m_strTestAsH.IndexOf('-');
                            if (iDashPos > 0)
                            {
                                strIPos = m_strTestAsH.Substring(0, iDashPos);
                                strINeg = m_strTestAsH.Substring(iDashPos + 1);
                            }

                            if (m_iTestPartH == 1)
                                strH = m_clsCF.m_strHWinding;
                            else if (m_iTestPartH == 2)
                                strH = m_clsCF.m_strHWinding1;
                            else if (m_iTestPartH == 3)
                                strH = m_clsCF.m_strHWinding2;

                            if (m_iTestPartWinding2H == 1)
                                strX = m_clsCF.m_strHWinding;
                            else if (m_iTestPartWinding2H == 2)
                                strX = m_clsCF.m_strHWinding1;
                            else if (m_iTestPartWinding2H == 3)
                                strX = m_clsCF.m_strHWinding2;
                        }
                        else if ((m_b2XWindings))
                        {
                            iDashPos = m_strTestAsX.IndexOf('-');
                            if (iDashPos > 0)
                            {
                                strIPos = m_strTestAsX.Substring(0, iDashPos);
                                strINeg = m_strTestAsX.Substring(iDashPos + 1);
                            }

                            if (m_iTestPartX == 1)
                                strH = m_clsCF.m_strXWinding;
                            else if (m_iTestPartX == 2)
                                strH = m_clsCF.m_strXWinding1;
                            else if (m_iTestPartX == 3)
                                strH = m_clsCF.m_strXWinding2;

                            if (m_iTestPartWinding2X == 1)
                                strX = m_clsCF.m_strXWinding;
                            else if (m_iTestPartWinding2X == 2)
                                strX = m_clsCF.m_strXWinding1;
                            else if (m_iTestPartWinding2X == 3)
                                strX = m_clsCF.m_strXWinding2;

                        }
                    }
                    else
                    {
                        // Otherwise the names are read from the resistance labels. Part 1 takes
                        // the first non-empty of the three labels, parts 2 and 3 take their own
                        // label even if it is empty, and any other part number leaves the string
                        // empty.
                        if ((iTestPartH == 1))
                        {
                            if (lblRh.Text != "")
                                strH = lblRh.Text;
                            else if (lblRh1.Text != "")
                                strH = lblRh1.Text;
                            else if (lblRh2.Text != "")
                                strH = lblRh2.Text;
                        }
                        else if ((iTestPartH == 2))
                        {
                            strH = lblRh1.Text;
                        }
                        else if ((iTestPartH == 3))
                        {
                            strH = lblRh2.Text;
                        }

                        if ((iTestPartX == 1))
                        {
                            if (lblRx.Text != "")
                                strX = lblRx.Text;
                            else if (lblRx1.Text != "")
                                strX = lblRx1.Text;
                            else if (lblRx2.Text != "")
                                strX = lblRx2.Text;
                        }
                        else if ((iTestPartX == 2))
                        {
                            strX = lblRx1.Text;
                        }
                        else if ((iTestPartX == 3))
                        {
                            strX = lblRx2.Text;
                        }
                    }




                    // Nothing is shown unless at least one name was found.
                    if ((strH != "" || strX != ""))
                    {
                        strHPos = "";
                        strHNeg = "";
                        strXPos = "";
                        strXNeg = "";
                        strMsgV1 = "";
                        strMsgV2 = "";
                        strMsgI = "";

                        // strH is split at its first dash only if that dash is not in the first
                        // position; otherwise both H halves stay empty.
                        iDashPos = strH.IndexOf('-');
                        if (iDashPos > 0)
                        {
                            strHPos = strH.Substring(0, iDashPos);
                            strHNeg = strH.Substring(iDashPos + 1);
                        }

                        // strX may carry a prefix ending in '>', which is skipped before
                        // splitting. Example "A>X1-X2": '>' at 1 gives start 2 and the dash is at
                        // 4, so strXPos is "X1" and strXNeg is "X2". Without '>', the split starts
                        // at 0 as it does for strH.
                        iGetsPos = strX.IndexOf('>');
                        if (iGetsPos >= 0)
                            iGetsPos += 1;
                        else
                            iGetsPos = 0;

                        iDashPos = strX.IndexOf('-', iGetsPos);
                        if (iDashPos > 0)
                        {
                            strXPos = strX.Substring(iGetsPos, iDashPos - iGetsPos);
                            strXNeg = strX.Substring(iDashPos + 1);
                        }

                        //msg1 string
                        strGetsAttachedTo = Program.s_clsLang.strGet_text(eLanguageID.GETS_ATTACHED_TO);
                        // The first matching case builds the message. Two-at-once mode always
                        // builds all three texts. Otherwise, both sides complete gives V1, V2 and
                        // a current text; then H alone; then X alone. If none matches, strMsgI
                        // stays empty and the dialog is skipped.
                        if (m_b2WindingsAtOnce)
                        {
                            // Each lead text is two lines, "+" then "-", with the localized attach
                            // text between the lead name and the terminal.
                            strMsgV1 = Program.s_clsLang.strGet_text(eLanguageID.V1) + "+ " + strGetsAttachedTo + " " + strHPos + "\n" + Program.s_clsLang.strGet_text(eLanguageID.V1) + "- " + strGetsAttachedTo + " " + strHNeg + "\n";
                            strMsgV2 = Program.s_clsLang.strGet_text(eLanguageID.V2) + "+ " + strGetsAttachedTo + " " + strXPos + "\n" + Program.s_clsLang.strGet_text(eLanguageID.V2) + "- " + strGetsAttachedTo + " " + strXNeg + "\n";
                            strMsgI = Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "+ " + strGetsAttachedTo + " " + strIPos + '\n' + Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "- " + strGetsAttachedTo + " " + strINeg;
                        }
                        //msg2 string
                        else if ((strHPos != "" && strHNeg != "" && strXPos != "" && strXNeg != ""))
                        {
                            strMsgV1 = Program.s_clsLang.strGet_text(eLanguageID.V1) + "+ " + strGetsAttachedTo + " " + strHPos + "\n" + Program.s_clsLang.strGet_text(eLanguageID.V1) + "- " + strGetsAttachedTo + " " + strHNeg + "\n";
                            strMsgV2 = Program.s_clsLang.strGet_text(eLanguageID.V2) + "+ " + strGetsAttachedTo + " " + strXPos + "\n" + Program.s_clsLang.strGet_text(eLanguageID.V2) + "- " + strGetsAttachedTo + " " + strXNeg + "\n";
                            // For a vector group that bIs_auto_xfrmr rejects, current enters at
                            // HPos, HNeg is jumpered to XPos, current leaves at XNeg, and Jumper
                            // is set. Otherwise current runs from HPos to XNeg with no jumper
                            // text.
                            if (Program.clsXFD.bIs_auto_xfrmr(m_clsCF.m_strVectorGroup) == false)
                            {
                                strMsgI = Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "+ " + strGetsAttachedTo + " " + strHPos + "      " + Program.s_clsLang.strGet_text(eLanguageID.JUMPER) + " " + strHNeg + " " + Program.s_clsLang.strGet_text(eLanguageID.TO) + " " + strXPos + '\n' + Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "- " + strGetsAttachedTo + " " + strXNeg;
                                bJumper = true;
                            }
                            else
                            {
                                strMsgI = Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "+ " + strGetsAttachedTo + " " + strHPos + "\n" + Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "- " + strGetsAttachedTo + " " + strXNeg;
                                bJumper = false;
                            }
                        }
                        else if ((strHPos != "" && strHNeg != ""))
                        {
                            //same as strMsgV1 in msg1 string
                            strMsgV1 = Program.s_clsLang.strGet_text(eLanguageID.V1) + "+ " + strGetsAttachedTo + " " + strHPos + "\n" + Program.s_clsLang.strGet_text(eLanguageID.V1) + "- " + strGetsAttachedTo + " " + strHNeg + "\n";
                            strMsgI = Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "+ " + strGetsAttachedTo + " " + strHPos + "\n" + Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "- " + strGetsAttachedTo + " " + strHNeg;
                        }
                        else if ((strXPos != "" && strXNeg != ""))
                        {
                            //same as strMsgV2 in msg1 string
                            strMsgV2 = Program.s_clsLang.strGet_text(eLanguageID.V2) + "+ " + strGetsAttachedTo + " " + strXPos + "\n" + Program.s_clsLang.strGet_text(eLanguageID.V2) + "- " + strGetsAttachedTo + " " + strXNeg + "\n";
                            strMsgI = Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "+ " + strGetsAttachedTo + " " + strXPos + "\n" + Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "- " + strGetsAttachedTo + " " + strXNeg;
                        }


                        // In two-at-once mode strMsgI always contains the localized texts, so the
                        // dialog opens there whenever strH or strX was found.
                        if ((strMsgI != ""))
                        {
                            // The form is disabled while the dialog is modal. Once ShowDialog
                            // returns and the dialog is disposed, the form is activated, enabled
                            // and focused again.
                            SetProp(false, 0, eControlProp.FP_ENABLE, this);
                            frmLeadConnections A_frmLeadConnections = new frmLeadConnections(Program.s_rectScreenBounds);

                            A_frmLeadConnections.V1 = strMsgV1;
                            A_frmLeadConnections.V2 = strMsgV2;
                            A_frmLeadConnections.I = strMsgI;
                            A_frmLeadConnections.Jumper = bJumper;

                            A_frmLeadConnections.Focus();
                            A_frmLeadConnections.ShowDialog();
                            A_frmLeadConnections.Dispose();
                            SetProp(true, 0, eControlProp.FP_FORM_ACTIVATE, this);
                            SetProp(true, 0, eControlProp.FP_ENABLE, this);
                            SetProp(true, 0, eControlProp.FP_FOCUS, this);
                        }
                    }
                    
                }
            }
            //End MTO-120

         }




        /// <summary>
        /// When m_iNextTap is positive, shows its number and description and then the stored data
        /// for m_iNextTapIndex; zero or a negative value changes nothing. vDisplay_tap_data applies
        /// its own tap-count and range checks to the index.
        /// </summary>
        private void vDisplay_tap_info()
        {

            if (m_iNextTap > 0)
            {
                vDisplay_form_data(m_iNextTap.ToString(), eMTODataType.MRD_TAP_NUMBER);
                vDisplay_form_data(m_strNextTapDesc, eMTODataType.MRD_TAP_DESCRIPTION);
                vDisplay_tap_data(m_iNextTapIndex);
            }
        }

        public void vSave_bbrm_instances()
        {
        }

        // MTO-106
        private void btnTest_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            // Marking the arrow keys as input keys lets the button receive them in its own key
            // events instead of WinForms using them to move focus. Other keys keep their default
            // handling.
            if (e.KeyCode == System.Windows.Forms.Keys.Right || e.KeyCode == System.Windows.Forms.Keys.Left || e.KeyCode == System.Windows.Forms.Keys.Down || e.KeyCode == System.Windows.Forms.Keys.Up)
            {
                e.IsInputKey = true ;
            }
        }

        /// <summary>
        /// Same arrow-key handling as btnTest, here for btnRepeat.
        /// </summary>
        private void btnRepeat_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Right || e.KeyCode == System.Windows.Forms.Keys.Left || e.KeyCode == System.Windows.Forms.Keys.Down || e.KeyCode == System.Windows.Forms.Keys.Up)
            {
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// Same arrow-key handling, here for btnContinue.
        /// </summary>
        private void btnContinue_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Right || e.KeyCode == System.Windows.Forms.Keys.Left || e.KeyCode == System.Windows.Forms.Keys.Down || e.KeyCode == System.Windows.Forms.Keys.Up)
            {
                e.IsInputKey = true ;
            }
        }

        /// <summary>
        /// Same arrow-key handling, here for btnCancelTest.
        /// </summary>
        private void btnCancelTest_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Right || e.KeyCode == System.Windows.Forms.Keys.Left || e.KeyCode == System.Windows.Forms.Keys.Down || e.KeyCode == System.Windows.Forms.Keys.Up)
            {
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// Each Enter handler records the focused button in m_ctrlNow and its position in
        /// m_iControlNow: btnRepeat 1, btnTest 2, btnContinue 3, btnCancelTest 4.
        /// </summary>
        private void btnTest_Enter(object sender, System.EventArgs e)
        {
            m_ctrlNow = btnTest;
            m_iControlNow = 2;
        }

        private void btnContinue_Enter(object sender, System.EventArgs e)
        {
            m_ctrlNow = btnContinue;
            m_iControlNow = 3;
        }

        private void btnCancelTest_Enter(object sender, EventArgs e)
        {
            m_ctrlNow = btnCancelTest;
            m_iControlNow = 4;
        }

        private void btnRepeat_Enter(object sender, EventArgs e)
        {
            m_ctrlNow = btnRepeat;
            m_iControlNow = 1;
        }

        /// <summary>
        /// The focus rectangle for btnTest is drawn only while the button is both focused and
        /// enabled; the cancel and repeat handlers below check focus alone.
        /// </summary>
        private void btnTest_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (btnTest.Focused && btnTest.Enabled)
                vDraw_focus_rectangle(btnTest, e);
        }

        private void btnCancelTest_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (btnCancelTest.Focused)
                vDraw_focus_rectangle(btnCancelTest, e);
        }

        private void btnRepeat_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (btnRepeat.Focused)
                vDraw_focus_rectangle(btnRepeat, e);
        }
    }
}
