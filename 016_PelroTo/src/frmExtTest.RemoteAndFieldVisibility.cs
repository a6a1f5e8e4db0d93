/*
 * Runs the measurement form's helper logic. It draws a thick outline on the focused Continue
 * button and copies measurement errors into the data-file object. It steps tap indices forward or
 * backward through the configured taps and detects presses of the remote test-lamp switch. It
 * stops the monitor loop with a flag handshake, passes colour and font changes to the UI thread,
 * picks a test current from the configured list, and hides or moves rows of tap result fields
 * while shrinking the form. Most methods share the tap count and tap side in m_clsCF, the
 * m_bLargeFormSize flag and the tap-index fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;
using DorroNix;

namespace PelroTo
{
	public partial class frmExtTest : System.Windows.Forms.Form
	{
		/// <summary>
		/// The outline is drawn only while btnContinue has focus; when it does not, only the
		/// control's normal painting is shown.
		/// </summary>
		private void btnContinue_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// show the button with focus
			if (btnContinue.Focused)
			{
				vDraw_focus_rectangle(btnContinue,e);
			}
		}

		/// <summary>
		/// Draws the four edges of the control's client rectangle as separate lines with a 7-pixel
		/// blue pen. For a 100x30 client area the lines are (0,0)-(100,0), (0,30)-(100,30),
		/// (0,0)-(0,30) and (100,0)-(100,30). Each line is centred on an edge, so only the part of
		/// the pen width that falls inside the control shows.
		/// </summary>
		private void vDraw_focus_rectangle(Control ctrl, PaintEventArgs e)
		{
				Pen p = new System.Drawing.Pen(Color.Blue, 7);
				PointF ptTop,ptBottom;
				ptTop = new System.Drawing.PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y);
				ptBottom=new System.Drawing.PointF(ctrl.ClientRectangle.X+ctrl.ClientRectangle.Width, ctrl.ClientRectangle.Y);
				e.Graphics.DrawLine(p, ptTop, ptBottom);
				ptTop = new System.Drawing.PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y+ctrl.ClientRectangle.Height);
				ptBottom=new System.Drawing.PointF(ctrl.ClientRectangle.X+ctrl.ClientRectangle.Width, ctrl.ClientRectangle.Y+ctrl.ClientRectangle.Height);
				e.Graphics.DrawLine(p, ptTop, ptBottom);
				ptTop = new System.Drawing.PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y);
				ptBottom=new System.Drawing.PointF(ctrl.ClientRectangle.X, ctrl.ClientRectangle.Y+ctrl.ClientRectangle.Height);
				e.Graphics.DrawLine(p, ptTop, ptBottom);
				ptTop = new System.Drawing.PointF(ctrl.ClientRectangle.X+ctrl.ClientRectangle.Width, ctrl.ClientRectangle.Y);
				ptBottom=new System.Drawing.PointF(ctrl.ClientRectangle.X+ctrl.ClientRectangle.Width, ctrl.ClientRectangle.Y+ctrl.ClientRectangle.Height);
				e.Graphics.DrawLine(p, ptTop, ptBottom);
				// The pen wraps a GDI+ resource, so it is released as soon as the four lines are
				// drawn.
				p.Dispose();

		}

		/// <summary>
		/// Stores the error and logs it. When a data-file object exists, it also copies the error
		/// code and its text into that object.
		/// </summary>
		private void vRecord_error(eError eErr)
		{
			m_eMeasErr=eErr;
			vAdd_test_status(("vRecord_error, m_eMeasErr: " + m_eMeasErr.ToString()));
			if(m_clsDF!=null)
			{
				// The stored number is the negated enum value, for example an error value of 5 is
				// stored as -5.
				m_clsDF.m_iErrNum=-(int)eErr;
				m_clsDF.m_strErrDesc=Program.s_clsErr.strGet_error(eErr);
			}
		}

        /// <summary>
        /// Tells whether m_iNextTapIndex is still inside the tap range for the current direction.
        /// When moving to the next tap, forward needs index &lt;= NumTaps-1 and reverse needs index
        /// &gt;= 0; otherwise the two bounds swap. With 5 taps, moving forward, index 4 gives true
        /// and index 5 gives false. Any other direction value gives false.
        /// </summary>
        private bool bIs_another_tap()
        {
            bool bRet = false;

            if (m_bGoingToNextTap)
            {
                if (m_eTapTestDir == eTapTestDir.TTD_FORWARD)
                {
                    if (m_iNextTapIndex <= m_clsCF.m_iNumTaps - 1)
                    {
                        bRet = true;
                    }
                }
                else if (m_eTapTestDir == eTapTestDir.TTD_REVERSE)
                {
                    if (m_iNextTapIndex >= 0)
                    {
                        bRet = true;
                    }
                }
            }
            else
            {
                if (m_eTapTestDir == eTapTestDir.TTD_FORWARD)
                {
                    if (m_iNextTapIndex >= 0)
                    {
                        bRet = true;
                    }
                }
                else if (m_eTapTestDir == eTapTestDir.TTD_REVERSE)
                {
                    if (m_iNextTapIndex <= m_clsCF.m_iNumTaps - 1)
                    {
                        bRet = true;
                    }
                }
            }

            return bRet; 
        }

        /// <summary>
        /// Edge-detects the remote switch. It returns true only on the call where a press is first
        /// seen; while the switch is held, m_bRemTestLampPressed stays true and the method returns
        /// false until a release clears it. For the MTO_250 model the block at the end replaces
        /// this result.
        /// </summary>
        private bool bIs_remote_lamp_pressed()
		{
			bool bRet;
			// Should the TIM control the TEST REL?
			if(Program.clsRW.m_bHaveRemTestLamp==true)
			{
				if(m_bRemTestLampPressed==false)
				{
					// Waiting for remote pressed
					if(Program.s_clsIO.RemoteSwitchPressed==true)
					{
                        // Accepting a press also clears the simulator's remote-pressed flag.
                        clsLibMain.s_clsSim.m_bSimRemotePressed = false;
						m_bRemTestLampPressed=true;
						m_bGotRemTestLampPress=true;
						// A remote press marks the measurement as not discharge-only.
						m_clsMeasRes.m_bDischargeOnly=false;
                        bRet = true;
						vAdd_test_status("bIs_remote_lamp_pressed: remote pressed.");
					}
					else
					{
						m_bRemTestLampPressed=false;
						m_bGotRemTestLampPress=false;
						bRet=false;
					}
				}
				else
				{
					// Waiting for unpress
					if(Program.s_clsIO.RemoteSwitchPressed!=true)
					{
						m_bRemTestLampPressed=false;
						m_bGotRemTestLampPress=false;
					}
					// While the switch is still held, a single press yields only one true result.
					bRet=false;
				}
			}
			else
			{
				m_bRemTestLampPressed=false;
				m_bGotRemTestLampPress=false;
				bRet=false;
			}
            
			// MTO_250 treats RemoteSwitchPressed as a latch and clears it after reading. With
			// m_bStartTestWithRemote set, the result is the latch value. Otherwise the result is
			// false, and the latch is cleared only if a press had been recorded.
			if(Program.s_eMTOModel==eMTOModel.MODEL_MTO_250)
			{
				if(m_bStartTestWithRemote==true)
				{
					m_bRemTestLampPressed=Program.s_clsIO.RemoteSwitchPressed;
					Program.s_clsIO.RemoteSwitchPressed=false;
				}
				else
				{
					if(m_bRemTestLampPressed)
					{
						Program.s_clsIO.RemoteSwitchPressed=false;
					}
					m_bRemTestLampPressed=false;
				}
				bRet=m_bRemTestLampPressed;
			}
            return bRet;
        }

		/// <summary>
		/// Blocks the caller until the monitor loop sets m_bMonitorThreadDone. DoEvents keeps the
		/// message loop running during the wait, so an Invoke from the monitor thread (such as
		/// SetColorProp) can still finish and let that thread reach its done flag. If the flag is
		/// never set, this loop does not return.
		/// </summary>
		public void vStop_monitor_thread()
		{
                    
			m_bMonitor=false;
			while(m_bMonitorThreadDone==false)
			{
				System.Threading.Thread.Sleep(c_TimerInterval);
				System.Windows.Forms.Application.DoEvents();
			}
            clsLog.vLog("Monitor loop stopped.");
		}

		/// <summary>
		/// Both m_bGoingToNextTap branches set the same start: index 0 when going forward and
		/// NumTaps-1 in reverse. The next index is one step in the test direction; with 5 taps in
		/// reverse, m_iTapIndex is 4 and m_iNextTapIndex is 3.
		/// </summary>
		private void vReset_tap_number()
		{
			if(m_bGoingToNextTap)
			{
				if(m_eTapTestDir==eTapTestDir.TTD_FORWARD)
				{
					m_iTapIndex=0;
				}
				else
				{
					m_iTapIndex=m_clsCF.m_iNumTaps-1;
				}
			}
			else
			{
				if(m_eTapTestDir==eTapTestDir.TTD_FORWARD)
				{
					m_iTapIndex=0;
				}
				else
				{
					m_iTapIndex=m_clsCF.m_iNumTaps-1;
				}
			}

			if(m_eTapTestDir==eTapTestDir.TTD_FORWARD)
			{
				m_iNextTapIndex=m_iTapIndex+1;
			}
			else
			{
				m_iNextTapIndex=m_iTapIndex-1;
			}
            
			// Requires m_iNextTapIndex to be a valid entry of m_clsaTapData.
			m_iNextTap=m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
            m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;

		}

		/// <summary>
		/// Shows the localized connecting text followed by one " ." for each progress count, so a
		/// count of 3 adds " . . .". A count of zero or less shows the plain text.
		/// </summary>
		public void vHandle_Enet_conn_event(object obj, DorroNixConnEventArgs e)
		{
			int i;
			string strStatus=Program.s_clsLang.strGet_text(eLanguageID.CONNECTING);

			for(i=0;i<e.m_iProgressCnt;i++)
			{
				strStatus+=" .";
			}
			vDisplay_form_data(strStatus,eMTODataType.MRD_STATUS);
		}


		public void vRecord_dorronix_sts(object obj,DorroNixStsEventArgs e)
		{
			clsLog.vLog(e.m_strLogMsg);
		}

        /// <summary>
        /// Pumps window messages when the library raises its do-events callback, so the form keeps
        /// redrawing during long library operations.
        /// </summary>
        public void vDoEvents_io(object obj, DorroNixDoEventsEventArgs e)
        {
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Does the same as vDoEvents_io; the two are separate handlers for the same event-args
        /// type.
        /// </summary>
        public void vDo_Events(object obj,DorroNixDoEventsEventArgs e)
		{
			System.Windows.Forms.Application.DoEvents();
		}

		/// <summary>
		/// When called off the UI thread, this calls itself again through the form's Invoke, which
		/// blocks the caller until the UI thread runs it. On the UI thread it sets the back or fore
		/// colour; any other eControlProp value is ignored.
		/// </summary>
		public void SetColorProp(Color clr,eControlProp eCP, Control ctrl)
		{
			if (ctrl.InvokeRequired) 
			{
				SetColorPropCallback d = 
					new SetColorPropCallback(SetColorProp);
				this.Invoke(d, new object[] { clr, eCP, ctrl });
			} 
			else 
			{
				if(eCP==eControlProp.FP_BACKCOLOR)
				{
					ctrl.BackColor=clr;
				}
				else if(eCP==eControlProp.FP_FORECOLOR)
				{
					ctrl.ForeColor=clr;
				}
			}
		}

        /// <summary>
        /// Uses the same pass-to-the-UI-thread pattern as SetColorProp to set the control's font.
        /// </summary>
        public void SetFont(Font fnt, Control ctrl)
		{
			if (ctrl.InvokeRequired) 
			{
				SetFontCallback d =  new SetFontCallback(SetFont);
				this.Invoke(d, new object[] { fnt,ctrl });
			} 
			else 
			{
				ctrl.Font = fnt;
			}
		}


		/// <summary>
		/// Runs only on the large form. It writes the current, stability, time-limit and make-break
		/// settings onto their buttons and sets four image flags through SetProp.
		/// </summary>
		private void vDisplay_settings()
		{
            string strTmp;
			string strTmp1;

			if(m_bLargeFormSize)
			{	
				strTmp1=Program.s_clsLang.strGet_text(eLanguageID.SECONDS_ABBREV);
				SetPropText(Program.clsFnc.strFmt_current(Program.s_clsCfg.m_strMaxCurrent),btnCurrent);
                strTmp = strFormat_stability_pct(m_clsCF.m_dStabLevel,true);
				SetPropText(strTmp,btnStability);
				SetPropText(Program.s_clsCfg.m_uiResTimLim.ToString() +  " " + strTmp1,btnStableTime);
				SetPropText(Program.s_clsCfg.m_strBkB4MkTransSensDisplay,btnMakeBreak);
				SetProp(Program.s_clsCfg.m_bAutoDataRec,4,eControlProp.FP_IMAGE,pbxAutoDataRecord);
				SetProp(Program.s_clsCfg.m_bAutoPgmClose,4,eControlProp.FP_IMAGE,pbxAutoPgmClose);
				SetProp(Program.s_clsCfg.m_bLastDigitPct,4,eControlProp.FP_IMAGE,pbxLastDigitStability);
				// The percent-stability image gets the opposite of the last-digit flag, so exactly
				// one of the two is set.
				SetProp(!Program.s_clsCfg.m_bLastDigitPct,4,eControlProp.FP_IMAGE,pbxPctStability);
			}
		}

		

		/// <summary>
		/// Picks the test current. The target f1 is m_fMaxCurrent when that is nonzero; otherwise
		/// it comes from the recommended strings by winding. Primary gives IH, secondary gives IX
		/// and anything else gives IY, with primary+secondary using min(IH,IX) and primary+tertiary
		/// using min(IH,IY). If f1 is missing, above the type maximum or &lt;= 0, an error text is
		/// set and 10 is chosen. Otherwise f1 is snapped to the configured current list.
		/// </summary>
		private void vUse_recommended_currents()
		{
			float f1=-1;
			float f2;
			float fLast=-1;
			float f3=-1;
			float fSelected=-1;
			int iNum=0;
			string strRec="";
			string strType;
			float fRecommended1;
			float fRecommended2;
			float fRecommended3;
			
			m_strRecommendedCurrentError="";

			strType=Program.s_clsCfg.strGet_type_attrib(Program.s_eMTOType);

			float fMaxCur;
			fMaxCur=Program.s_clsCfg.fGet_max_current_for_type(strType);

			// First make sure we have a recommended current
			if(m_clsCF.m_strRecommendedIH=="" && m_clsCF.m_strRecommendedIX=="" 
				&& m_clsCF.m_strRecommendedIY=="" )
			{
				// With no recommended strings at all, only a nonzero m_fMaxCurrent lets the
				// selection go on without an error.
				if(m_clsCF.m_fMaxCurrent==0)
				{
					m_strRecommendedCurrentError=
						Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_CURRENT_NONE) 
						+ "   " + 
						Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_SELECT_CURRENT); 
					fSelected=10;
				}
				else
				{
					f1=m_clsCF.m_fMaxCurrent;
				}
			}


	
			if(m_strRecommendedCurrentError=="")
			{
				if(m_clsCF.m_fMaxCurrent==0)
				{
					fRecommended1=clsMConvert.fConvert_to_single_US(m_clsCF.m_strRecommendedIH);
					fRecommended2=clsMConvert.fConvert_to_single_US(m_clsCF.m_strRecommendedIX);
					fRecommended3=clsMConvert.fConvert_to_single_US(m_clsCF.m_strRecommendedIY);

					if(m_clsCF.m_bPrimary==true)
					{
						f1=fRecommended1;
					}	
					else if(m_clsCF.m_bSecondary==true)
					{
						f1=fRecommended2;
					}
					else
					{
						f1=fRecommended3;
					}
					if(m_clsCF.m_bPrimary==true && m_clsCF.m_bSecondary==true)
					{
						f1=Math.Min(fRecommended1,fRecommended2);
					}
					else if(m_clsCF.m_bPrimary==true && m_clsCF.m_bTertiary==true)
					{
						f1=Math.Min(fRecommended1,fRecommended3);
					}
				}
				else
				{
					f1=m_clsCF.m_fMaxCurrent;
				}
				// If recommended higher than allowed, handle this error
				if(f1>fMaxCur)
				{
					m_strRecommendedCurrentError=
						Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_CURRENT_EXCEEDS_MAX)
						+ "   " + 
						Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_SELECT_CURRENT); 
					fSelected=10;
				}
				else
				{
                    if (f1 <= 0)
                    {
                        m_strRecommendedCurrentError =
                            Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_CURRENT_NONE)
                            + "   " +
                            Program.s_clsLang.strGet_text(eLanguageID.RECOMMENDED_SELECT_CURRENT);
                        fSelected = 10;
                    }
					else
					{
						// Reads the type's currents in order until an empty string comes back. An
						// exact match is taken. At the first entry above f1, the previous entry is
						// taken, or that entry itself when it is the first one. If no entry is
						// above f1, the last entry is taken. With 1,5,10,25: f1 7 gives 5, f1 0.5
						// gives 1, and f1 30 gives 25.
						while((strRec=Program.s_clsCfg.strGet_current_for_type(ref iNum,strType))!="")
						{
							f2=clsMConvert.fConvert_to_single_US(strRec);
							fLast=f2;
							if(f1==f2)
							{
								fSelected=f1;
								break;
							}
							if(f1<f2)
							{
								if(f3<0)
								{
									fSelected=f2;
									break;
								}
								else
								{
									fSelected=f3;
									break;
								}
							}
							f3=f2;
							iNum++;
						}
						// If the list is empty, fLast stays -1, so -1 is what gets stored below.
						if(fSelected<0)
						{
							fSelected=fLast;
						}
					}
				}
			}

			// The chosen value goes to both the global configuration and m_clsCF, including in the
			// error cases.
			Program.s_clsCfg.m_fMaxCurrent=fSelected;
			m_clsCF.m_fMaxCurrent=fSelected;
			m_clsCF.m_bSettHaveMaxCurrent=true;
			// Formats with two decimals in US number format, for example 10 becomes "10.00". The
			// max-current string mirrors it.
			Program.s_clsCfg.m_strCurrentLevel=m_clsCF.m_fMaxCurrent.ToString("N2",Program.s_nfiUS);
			Program.s_clsCfg.m_strMaxCurrent=Program.s_clsCfg.m_strCurrentLevel;
		}

		/// <summary>
		/// Works out which extra result rows appear. On the large form with more than one tap, the
		/// tap side's first row is shown, and its second row only with 3 or more taps; the other
		/// side's rows stay hidden. With 2 taps on the H side, only H1 is true. On the small form
		/// or with one tap, all four rows are hidden.
		/// </summary>
		private void vHide_res_meas_tap_fields()
		{
			bool bVisibleH1=false;
			bool bVisibleH2=false;
			bool bVisibleX1=false;
			bool bVisibleX2=false;

			if(m_bLargeFormSize==true && m_clsCF.m_iNumTaps>1)
			{
				if(m_clsCF.m_bTapSideH==true)
				{
					bVisibleH1=true;
					if(m_clsCF.m_iNumTaps<3)
					{
						bVisibleH2=false;
					}
					else
					{
						bVisibleH2=true;
					}
				}
				else
				{
					bVisibleX1=true;
					if(m_clsCF.m_iNumTaps<3)
					{
						bVisibleX2=false;
					}
					else
					{
						bVisibleX2=true;
					}
				}
			}
			clsLog.vLog("bVisibleH1: " + bVisibleH1.ToString() + ", bVisibleH2: " + bVisibleH2.ToString()
				+ ", bVisibleX1: " + bVisibleX1.ToString() + ", bVisibleX2: " + bVisibleX2.ToString());
			// Each field's Enabled follows its Visible value, so hidden fields cannot take focus
			// or input.
			txtHNum_1.Visible=bVisibleH1;
			txtHNum_1.Enabled=bVisibleH1;
			txtHTap_1.Visible=bVisibleH1;
			txtHTap_1.Enabled=bVisibleH1;
			txtHI_1.Visible=bVisibleH1;
			txtHI_1.Enabled=bVisibleH1;
			txtRh_1.Visible=bVisibleH1;
			txtRh_1.Enabled=bVisibleH1;
			txtRh1_1.Visible=bVisibleH1;
			txtRh1_1.Enabled=bVisibleH1;
			txtRh2_1.Visible=bVisibleH1;
			txtRh2_1.Enabled=bVisibleH1;
			txtRhStability_1.Visible=bVisibleH1;
			txtRhStability_1.Enabled=bVisibleH1;
			txtHBreakB4Make_1.Visible=bVisibleH1;
			txtHBreakB4Make_1.Enabled=bVisibleH1;
			txtH1BreakB4Make_1.Visible=bVisibleH1;
			txtH1BreakB4Make_1.Enabled=bVisibleH1;
			txtH2BreakB4Make_1.Visible=bVisibleH1;
			txtH2BreakB4Make_1.Enabled=bVisibleH1;
			
			txtHNum_2.Visible=bVisibleH2;
			txtHNum_2.Enabled=bVisibleH2;
			txtHTap_2.Visible=bVisibleH2;
			txtHTap_2.Enabled=bVisibleH2;
			txtHI_2.Visible=bVisibleH2;
			txtHI_2.Enabled=bVisibleH2;
			txtRh_2.Visible=bVisibleH2;
			txtRh_2.Enabled=bVisibleH2;
			txtRh1_2.Visible=bVisibleH2;
			txtRh1_2.Enabled=bVisibleH2;
			txtRh2_2.Visible=bVisibleH2;
			txtRh2_2.Enabled=bVisibleH2;
			txtRhStability_2.Visible=bVisibleH2;
			txtRhStability_2.Enabled=bVisibleH2;
			txtHBreakB4Make_2.Visible=bVisibleH2;
			txtHBreakB4Make_2.Enabled=bVisibleH2;
			txtH1BreakB4Make_2.Visible=bVisibleH2;
			txtH1BreakB4Make_2.Enabled=bVisibleH2;
			txtH2BreakB4Make_2.Visible=bVisibleH2;
			txtH2BreakB4Make_2.Enabled=bVisibleH2;

			txtXNum_1.Visible=bVisibleX1;
			txtXNum_1.Enabled=bVisibleX1;
			txtXTap_1.Visible=bVisibleX1;
			txtXTap_1.Enabled=bVisibleX1;
			txtXI_1.Visible=bVisibleX1;
			txtXI_1.Enabled=bVisibleX1;
			txtRx_1.Visible=bVisibleX1;
			txtRx_1.Enabled=bVisibleX1;
			txtRx1_1.Visible=bVisibleX1;
			txtRx1_1.Enabled=bVisibleX1;
			txtRx2_1.Visible=bVisibleX1;
			txtRx2_1.Enabled=bVisibleX1;
			txtRxStability_1.Visible=bVisibleX1;
			txtRxStability_1.Enabled=bVisibleX1;
			txtXBreakB4Make_1.Visible=bVisibleX1;
			txtXBreakB4Make_1.Enabled=bVisibleX1;
			txtX1BreakB4Make_1.Visible=bVisibleX1;
			txtX1BreakB4Make_1.Enabled=bVisibleX1;
			txtX2BreakB4Make_1.Visible=bVisibleX1;
			txtX2BreakB4Make_1.Enabled=bVisibleX1;

			
			txtXNum_2.Visible=bVisibleX2;
			txtXNum_2.Enabled=bVisibleX2;
			txtXTap_2.Visible=bVisibleX2;
			txtXTap_2.Enabled=bVisibleX2;
			txtXI_2.Visible=bVisibleX2;
			txtXI_2.Enabled=bVisibleX2;
			txtRx_2.Visible=bVisibleX2;
			txtRx_2.Enabled=bVisibleX2;
			txtRx1_2.Visible=bVisibleX2;
			txtRx1_2.Enabled=bVisibleX2;
			txtRx2_2.Visible=bVisibleX2;
			txtRx2_2.Enabled=bVisibleX2;
			txtRxStability_2.Visible=bVisibleX2;
			txtRxStability_2.Enabled=bVisibleX2;
			txtXBreakB4Make_2.Visible=bVisibleX2;
			txtXBreakB4Make_2.Enabled=bVisibleX2;
			txtX1BreakB4Make_2.Visible=bVisibleX2;
			txtX1BreakB4Make_2.Enabled=bVisibleX2;
			txtX2BreakB4Make_2.Visible=bVisibleX2;
			txtX2BreakB4Make_2.Enabled=bVisibleX2;
		}

		/// <summary>
		/// Must run the hiding step first, then closes the gaps left by hidden rows. iReduceHeight
		/// collects the height removed, and only the large form is resized by it.
		/// </summary>
		private void vHide_move_res_meas_fields()
		{
			int iReduceHeight=0;

			vHide_res_meas_tap_fields();

			// Move following controls up
			if(m_clsCF.m_bTapSideH==true && m_bLargeFormSize==true)
			{
				// On the H side, the X section moves up by one H row height with 2 taps, or two
				// with 1 tap. Both X row heights are then added to the shrink because X rows are
				// always hidden there. With 20-pixel rows and 2 taps, the X section moves up 20
				// and the form shrinks by 60.
				if(m_clsCF.m_iNumTaps<3)
				{
					// no x1 and x2;

					iReduceHeight=txtHNum_2.Height;
					if(m_clsCF.m_iNumTaps<=1)
					{
						iReduceHeight+=txtHNum_1.Height;;
					}
					lblX.Top-=iReduceHeight;
					lblRXTitle.Top-=iReduceHeight;
					lblXNum.Top-=iReduceHeight;
					lblXTap.Top-=iReduceHeight;
					lblXI.Top-=iReduceHeight;
					lblRx.Top-=iReduceHeight;
					lblRx1.Top-=iReduceHeight;
					lblRx2.Top-=iReduceHeight;
					lblRxStability.Top-=iReduceHeight;
					lblXMakeBreak.Top-=iReduceHeight;
					txtXNum.Top-=iReduceHeight;
					txtXTap.Top-=iReduceHeight;
					txtXI.Top-=iReduceHeight;
					txtRx.Top-=iReduceHeight;
					txtRx1.Top-=iReduceHeight;
					txtRx2.Top-=iReduceHeight;
					txtRxStability.Top-=iReduceHeight;
					txtXBreakB4Make.Top-=iReduceHeight;
					txtX1BreakB4Make.Top-=iReduceHeight;
					txtX2BreakB4Make.Top-=iReduceHeight;
				}
				iReduceHeight+=txtXNum_1.Height+txtXNum_2.Height;
			}
			else // X side
			{
				iReduceHeight=txtHNum_1.Height+txtHNum_2.Height;
				lblX.Top-=iReduceHeight;
				lblRXTitle.Top-=iReduceHeight;
				lblXNum.Top-=iReduceHeight;
				lblXTap.Top-=iReduceHeight;
				lblXI.Top-=iReduceHeight;
				lblRx.Top-=iReduceHeight;
				lblRx1.Top-=iReduceHeight;
				lblRx2.Top-=iReduceHeight;
				lblRxStability.Top-=iReduceHeight;
				lblXMakeBreak.Top-=iReduceHeight;
				txtXNum.Top-=iReduceHeight;
				txtXTap.Top-=iReduceHeight;
				txtXI.Top-=iReduceHeight;
				txtRx.Top-=iReduceHeight;
				txtRx1.Top-=iReduceHeight;
				txtRx2.Top-=iReduceHeight;
				txtRxStability.Top-=iReduceHeight;
				txtXBreakB4Make.Top-=iReduceHeight;
				txtX1BreakB4Make.Top-=iReduceHeight;
				txtX2BreakB4Make.Top-=iReduceHeight;

				txtXNum_1.Top-=iReduceHeight;
				txtXTap_1.Top-=iReduceHeight;
				txtXI_1.Top-=iReduceHeight;
				txtRx_1.Top-=iReduceHeight;
				txtRx1_1.Top-=iReduceHeight;
				txtRx2_1.Top-=iReduceHeight;
				txtRxStability_1.Top-=iReduceHeight;
				txtXBreakB4Make_1.Top-=iReduceHeight;
				txtX1BreakB4Make_1.Top-=iReduceHeight;
				txtX2BreakB4Make_1.Top-=iReduceHeight;

				if(m_clsCF.m_iNumTaps>=3)
				{
					txtXNum_2.Top-=iReduceHeight;
					txtXTap_2.Top-=iReduceHeight;
					txtXI_2.Top-=iReduceHeight;
					txtRx_2.Top-=iReduceHeight;
					txtRx1_2.Top-=iReduceHeight;
					txtRx2_2.Top-=iReduceHeight;
					txtRxStability_2.Top-=iReduceHeight;
					txtXBreakB4Make_2.Top-=iReduceHeight;
					txtX1BreakB4Make_2.Top-=iReduceHeight;
					txtX2BreakB4Make_2.Top-=iReduceHeight;
				}
				else
				{
					// When the second X row is hidden, its height adds to the shrink but the row
					// itself is not moved.
					iReduceHeight+=txtXNum_2.Height;
				}
				if(m_clsCF.m_iNumTaps<=1)
				{
					// With one tap, the shrink is replaced by all four row heights less 20.
					iReduceHeight=txtHNum_1.Height+txtHNum_2.Height+txtXNum_1.Height+txtXNum_2.Height-20;
				}

			}

			if(m_bLargeFormSize)
			{
				Size szSize=this.Size;
				szSize.Height-=iReduceHeight;
				this.Size=szSize;

				// The graph and phase key labels appear only with more than one tap; the graph
				// loses the same height as the form.
				if(m_clsCF.m_iNumTaps>1)
				{
					lblPhaseAKey.Visible=true;
					lblPhaseAKey.Enabled=true;
					lblPhaseBKey.Visible=true;
					lblPhaseCKey.Visible=true;
					
					this.graphCtrl1.Visible=true;
					this.graphCtrl1.Height-=iReduceHeight;
				}
				else
				{
					this.graphCtrl1.Visible=false;
					lblPhaseAKey.Visible=false;
					lblPhaseAKey.Enabled=false;
					lblPhaseBKey.Visible=false;
					lblPhaseCKey.Visible=false;
				}
			}
			else
			{
				this.graphCtrl1.Visible=false;
				lblPhaseAKey.Visible=false;
				lblPhaseAKey.Enabled=false;
				lblPhaseBKey.Visible=false;				
				lblPhaseCKey.Visible=false;
			}

		}

		/// <summary>
		/// Shifts tap data only on the large form, choosing the H or X variant by tap side; on the
		/// small form it does nothing.
		/// </summary>
		private void vShift_tap_data(eTapTestDir ettd,bool bClearFields)
		{
			if(m_bLargeFormSize)
			{
				if(m_clsCF.m_bTapSideH==true)
				{
					vShift_tap_data_H(ettd,bClearFields);
				}
				else
				{
					vShift_tap_data_X(ettd,bClearFields);
				}
			}
		}
	}
}
