/*
 * Works out which high (H) and low (X) side windings a test covers, handles the cancel button,
 * highlights the active resistance boxes during measurement, and runs the instrument connect
 * sequence. vCalc_test_part turns the winding bitmasks into part numbers and two-winding flags.
 * vShow_MeasRes_actlbl later reads those fields to pick which text boxes to light. iConnect sets
 * up Ethernet and reads the FPGA version, then hands off to iConnect_scripts or
 * iConnect_individual_cmds. The state shared across these steps is Program.m_bCancelTest,
 * m_bReConnect, m_bResetMTO and m_bConnected. The cancel path and several connect loops wait on
 * the UI thread with Thread.Sleep plus Application.DoEvents, so other form events can run while
 * they wait.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;

using DorroNix;
using GraphCtrl;
using MMessageBox;
using System.Threading;

namespace PelroTo
{
	public partial class frmExtTest : Form
	{
		/// <summary>
		/// Takes the lowest set bit of each winding mask as the first tested part (1, 2 or 3, or 0
		/// if none of bits 1, 2 and 4 is set). When the mask has another bit as well, it picks a
		/// second part and builds a label for the pair. For example, an H mask of 5 gives
		/// m_iTestPartH = 1; 5 is not 1, 2 or 4, so m_b2HWindings is set, bit 2 is clear, so the
		/// second part is 3 and m_strTestAsH is the first and third winding numbers joined by "-".
		/// </summary>
		private void vCalc_test_part()
		{
			string strWinding = "";
			string strWinding2 = "";

			if ((m_uHTestWindings & 1) == 1) //high side winding 1
			{
				m_iTestPartH = 1;
				strWinding = m_clsCF.m_strHWinding;
			}
			else if ((m_uHTestWindings & 2) == 2) //high side winding 2
			{
				m_iTestPartH = 2;
				strWinding = m_clsCF.m_strHWinding1;
			}
			else if ((m_uHTestWindings & 4) == 4) //high side winding 3
			{
				m_iTestPartH = 3;
				strWinding = m_clsCF.m_strHWinding2;
			}
			else
			{
				m_iTestPartH = 0;
			}

			// Single winding or none: the second-winding fields are reset, so values from an
			// earlier two-winding selection do not carry into this test.
			if ((m_uHTestWindings == 1) ||
				(m_uHTestWindings == 2) ||
				(m_uHTestWindings == 4) ||
				 (m_iTestPartH == 0))
			{
				m_b2HWindings = false;
				m_strTestAsH = "";
				m_iTestPartWinding2H = 0;
				Program.clsTD.m_uVPosRlyIndexHWinding2 = 0xFFFF;
				Program.clsTD.m_uVNegRlyIndexHWinding2 = 0xFFFF;
			}
			else
			{
				m_b2HWindings = true;

				// With only bits 1, 2 and 4 in play, a lowest set bit of 4 means the mask is
				// exactly 4, so this branch only needs to handle first parts 1 and 2.
				if (m_iTestPartH == 1)
				{
					if ((m_uHTestWindings & 2) == 2)
					{
						m_iTestPartWinding2H = 2;
					}
					else
					{
						m_iTestPartWinding2H = 3;
					}
				}
				else if (m_iTestPartH == 2)
				{
					if ((m_uHTestWindings & 1) == 1)
					{
						m_iTestPartWinding2H = 1;
					}
					else
					{
						m_iTestPartWinding2H = 3;
					}
				}

				// Any second part other than 1 or 2 falls through to the third winding name.
				if (m_iTestPartWinding2H == 1)
				{
					strWinding2 = m_clsCF.m_strHWinding;
				}
				else if (m_iTestPartWinding2H == 2)
				{
					strWinding2 = m_clsCF.m_strHWinding1;
				}
				else
				{
					strWinding2 = m_clsCF.m_strHWinding2;
				}
				// Both names go through strGet_non_neutral_winding_num before they are joined, so
				// the label holds the values that method returns rather than the raw configured
				// names.
				strWinding = strGet_non_neutral_winding_num(strWinding);
				strWinding2 = strGet_non_neutral_winding_num(strWinding2);
				m_strTestAsH = strWinding + "-" + strWinding2;
			}

			// The X side repeats the H-side logic, using the X mask and the X winding names.
			if ((m_uXTestWindings & 1) == 1) //X side winding 1
			{
				m_iTestPartX = 1;
				strWinding = m_clsCF.m_strXWinding;
			}
			else if ((m_uXTestWindings & 2) == 2) //X side winding 2
			{
				m_iTestPartX = 2;
				strWinding = m_clsCF.m_strXWinding1;
			}
			else if ((m_uXTestWindings & 4) == 4) //X side winding 3
			{
				m_iTestPartX = 3;
				strWinding = m_clsCF.m_strXWinding2;
			}
			else
			{
				m_iTestPartX = 0;
			}

			if ((m_uXTestWindings == 1) ||
				(m_uXTestWindings == 2) ||
				(m_uXTestWindings == 4) ||
				 (m_iTestPartX == 0))
			{
				m_b2XWindings = false;
				m_strTestAsX = "";
				m_iTestPartWinding2X = 0;
				Program.clsTD.m_uVPosRlyIndexXWinding2 = 0xFFFF;
				Program.clsTD.m_uVNegRlyIndexXWinding2 = 0xFFFF;
			}
			else
			{
				m_b2XWindings = true;

				if (m_iTestPartX == 1)
				{
					if ((m_uXTestWindings & 2) == 2)
					{
						m_iTestPartWinding2X = 2;
					}
					else
					{
						m_iTestPartWinding2X = 3;
					}
				}
				else if (m_iTestPartX == 2)
				{
					if ((m_uXTestWindings & 1) == 1)
					{
						m_iTestPartWinding2X = 1;
					}
					else
					{
						m_iTestPartWinding2X = 3;
					}
				}

				if (m_iTestPartWinding2X == 1)
				{
					strWinding2 = m_clsCF.m_strXWinding;
				}
				else if (m_iTestPartWinding2X == 2)
				{
					strWinding2 = m_clsCF.m_strXWinding1;
				}
				else
				{
					strWinding2 = m_clsCF.m_strXWinding2;
				}
				strWinding = strGet_non_neutral_winding_num(strWinding);
				strWinding2 = strGet_non_neutral_winding_num(strWinding2);
				m_strTestAsX = strWinding + "-" + strWinding2;
			}

			//determine if we need to test 2 windings at once
			if (m_b2HWindings || m_b2XWindings)
			{
				// One side with two windings is enough to test two windings at once.
				m_b2WindingsAtOnce = true;
			}
			else
			{
				m_b2WindingsAtOnce = false;
			}
		}

		private void vDisplay_title()
		{
			string strData;

			// The version text goes in its own display field, below the localized caption. The
			// form title is the vector group followed by the standard in parentheses.
			strData = Program.s_clsLang.strGet_text(eLanguageID.SOFTWARE_VERSION);
			strData += "\n" + Program.m_strVersion;
			vDisplay_form_data(strData, eMTODataType.MRD_VERSION);

			strData = m_clsCF.m_strVectorGroup + " (" + m_clsCF.m_strXfrmrStd + ")";
			// Any nonzero simulate mode appends " - Simulation", e.g. a title such as "Dyn1 (IEC)
			// - Simulation".
			if (m_clsCF.m_iSimulateMode != 0)
			{
				strData += " - Simulation";
			}
			vDisplay_form_data(strData, eMTODataType.MRD_FORM_TITLE);
		}

		private void btnCancelTest_Click(object sender, System.EventArgs e)
		{
			// The waits below pump messages with DoEvents, so a second click can arrive while a
			// cancel is still running. This flag makes that click only log a message.
			if (!m_bBtnCancelInProgress)
			{
				m_bBtnCancelInProgress = true;

				clsLog.vLog("Cancel button pressed.");

				m_eStatusMsgState = eStatusMsgs.SM_CLEAR;

				// Sets Abort on the Ethernet checker when one exists, so a connect check in
				// progress can stop.
				if (Program.s_clsChkEnet != null)
				{
					Program.s_clsChkEnet.Abort = true;
				}

				// Without firmware scripts there is no monitor thread to stop first. Every branch
				// ends in vProcess_cancel_click.
				if (!Program.s_bUseFW)
				{
					vProcess_cancel_click();
				}
				else if (m_bMonitor)
				{
					// Sets the global cancel flag and clears m_bMonitor, then waits until the
					// monitor thread reports m_bMonitorThreadDone. The cancel processing therefore
					// starts only after that thread has finished.
					Program.m_bCancelTest = true;
					m_bMonitor = false;
					while (!m_bMonitorThreadDone)
					{
						Thread.Sleep(c_TimerInterval);
						Application.DoEvents();
					}

					vProcess_cancel_click();
				}
				else
				{
					vProcess_cancel_click();
				}

				m_bBtnCancelInProgress = false;
			}
			else
			{
				clsLog.vLog("Cancel already in process.");
			}
		}

		private void vProcess_cancel_click()
		{
			string strBtnCaption;

			strBtnCaption = btnCancelTest.Text;
			// The button's meaning depends on its caption. If it reads the localized EXIT text,
			// the idle thread is stopped and the form closes. Otherwise the running test is
			// cancelled.
			if (strBtnCaption == Program.s_clsLang.strGet_text(eLanguageID.EXIT))
			{
				//end thread
				Program.m_bCancelTest = true;
				m_bIdle = false;
				// Closing is held off until the idle thread sets m_bIdleThreadDone. DoEvents keeps
				// the form responsive during the wait.
				while (!m_bIdleThreadDone)
				{
					Thread.Sleep(c_TimerInterval);
					Application.DoEvents();
				}

				// These flags are set before Close(), which can raise the form's closing events.
				m_bLastMeasurementComplete = true;
				m_bFormClosing = true;
				Close();
			}
			else
			{
				// In firmware-script mode, vCancel_test waits to run until m_clsMeasRes has left
				// its resistance measurement loop.
				if (Program.s_bUseFW)
				{
					clsLog.vLog("vProcess_cancel_click: Wait for measure loop.");
					Program.m_bCancelTest = true;
					while (m_clsMeasRes.m_bMeasureResistanceFW)
					{
						Thread.Sleep(c_TimerInterval);
						Application.DoEvents();
					}
					clsLog.vLog("vProcess_cancel_click: Measure loop done.");
				}

				vCancel_test();
			}
		}

		public void vShow_fnc_status(Object obj, MTOFncStsEventArgs e)
		{
			// Adds the status text, then calls DoEvents so it can paint while the caller is still
			// busy on the UI thread. The handlers below follow the same pattern.
			vAdd_test_status(e.m_strSts);
			Application.DoEvents();
		}

		public void vShow_rw_status(object obj, MTORWStsEventArgs e)
		{
			vAdd_test_status(e.m_strSts);
			Application.DoEvents();
		}

		public void vShow_MWA_sts(object obj, DorroNixStsEventArgs e)
		{
			vAdd_test_status(e.m_strLogMsg);
			Application.DoEvents();
		}

		public void vShow_sts_reg(object obj, MTORWStsRegsEventArgs e)
		{
			// Only logs the status register, in upper-case hex, e.g. a value of 26 is logged as
			// "0x1A".
			clsLog.vLog("Status reg: 0x" + e.m_uStsReg.ToString("X"));
		}

		public void vShow_MeasRes_debug(Object obj, MTOMRDbgEventArgs e)
		{
			vAdd_test_status(e.m_strSts);
			Application.DoEvents();
		}

		public void vShow_bb4m(Object obj, MTOMRBB4MEventArgs e)
		{
			vShow_bb4m_err(e.m_eType);
		}

		public void vShow_bb4m_err(eBB4M_Type eType)
		{
			// Stays MRD_NONE when no side can be chosen, and then nothing is displayed or
			// recorded.
			eMTODataType		eMTOData = eMTODataType.MRD_NONE;

			// With more than one tap, m_bTapSideH picks the side. Otherwise the primary, secondary
			// and tertiary flags pick it. A HARD event maps to the LONG data type and any other
			// type to SHORT.
			if (m_clsCF.m_iNumTaps > (int) 1) //tap changer
			{
				if (m_clsCF.m_bTapSideH)
				{
					if (eType == eBB4M_Type.HARD)
					{
						eMTOData = eMTODataType.MRD_BB4M_LONG_H;
					}
					else // chatter
					{
						eMTOData = eMTODataType.MRD_BB4M_SHORT_H;
					}
				}
				else
				{
					if (eType == eBB4M_Type.HARD)
					{
						eMTOData = eMTODataType.MRD_BB4M_LONG_X;
					}
					else // chatter
					{
						eMTOData = eMTODataType.MRD_BB4M_SHORT_X;
					}
				}
			}
			else
			{
				if (m_clsCF.m_bPrimary) //primary processing
				{
					if (eType == eBB4M_Type.HARD)
					{
						eMTOData = eMTODataType.MRD_BB4M_LONG_H;
					}
					else // chatter
					{
						eMTOData = eMTODataType.MRD_BB4M_SHORT_H;
					}
				}

				// This check runs after the primary check, so when both primary and
				// secondary/tertiary are set, the X-side result overwrites the H-side one.
				if (m_clsCF.m_bSecondary || m_clsCF.m_bTertiary) //secondary/tertiary processing
				{
					if (eType == eBB4M_Type.HARD)
					{
						eMTOData = eMTODataType.MRD_BB4M_LONG_X;
					}
					else // chatter
					{
						eMTOData = eMTODataType.MRD_BB4M_SHORT_X;
					}
				}
			}

			if (eMTOData != eMTODataType.MRD_NONE)
			{
				vDisplay_break_before_make(eMTOData);
				vRecord_break_before_make(eMTOData);
			}
			// A HARD event disables the Test button even when no side was matched above.
			if (eType == eBB4M_Type.HARD)
			{
				SetProp(false, 0, eControlProp.FP_ENABLE, (Control) btnTest); //for loop test
			}
		}

		public void vShow_MeasRes_actlbl(Object obj, MTOMRActLblEventArgs e)
		{
			// Each ctl is a text box to colour and each iBitMap is 1 when its winding has settled,
			// else 0. Both pairs go to SetProp together with e.m_bActState. A label this switch
			// does not handle leaves both controls null, so nothing changes.
			Control ctl1 = null, ctl2 = null;
			int iBitMap1 = 0, iBitMap2 = 0;

			// m_bReset clears every highlight first, so only the controls chosen below remain lit.
			if ( e.m_bReset)
			{
				vReset_active_text_fields(false);
			}

			switch (e.m_eActLbl)
			{
				case eActiveLabel.AL_RESET:
					vReset_active_text_fields(false);
					break;
				case eActiveLabel.AL_VH:
					// On an MTO 250 testing two X windings, AL_VH lights the first X winding's box
					// instead of an H box. The settled check still uses the H-side winding-1
					// flags.
					if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) &&
						m_b2XWindings)
					{
						//X side
						if (m_iTestPartX == 1)
						{
							ctl1 = (Control) m_txtRx;
						}
						else if (m_iTestPartX == 2)
						{
							ctl1 = (Control) m_txtRx1;
						}
						else if (m_iTestPartX == 3)
						{
							ctl1 = (Control) m_txtRx2;
						}

						if (m_clsMeasRes.m_bHSettledWinding1 || m_clsMeasRes.m_bHResSettledWinding1)
						{
							iBitMap1 = 1;
						}
						else
						{
							iBitMap1 = 0;
						}
					}
					else
					{
						//H side
						if (m_iTestPartH == 1)
						{
							ctl1 = (Control) m_txtRh;
						}
						else if (m_iTestPartH == 2)
						{
							ctl1 = (Control) m_txtRh1;
						}
						else if (m_iTestPartH == 3)
						{
							ctl1 = (Control) m_txtRh2;
						}

						// With two H windings the winding-1 settled flags apply. With one winding,
						// m_bHSettled is checked, alongside the winding-1 resistance flag.
						if (m_b2HWindings)
						{
							if (m_clsMeasRes.m_bHSettledWinding1 || m_clsMeasRes.m_bHResSettledWinding1)
							{
								iBitMap1 = 1;
							}
							else
							{
								iBitMap1 = 0;
							}
						}
						else if (m_clsMeasRes.m_bHSettled || m_clsMeasRes.m_bHResSettledWinding1)
						{
							iBitMap1 = 1;
						}
						else
						{
							iBitMap1 = 0;
						}
					}
					break;
				case eActiveLabel.AL_VX:
					// On an MTO 250, AL_VX lights the second H winding's box when two H windings
					// are tested. It lights the second X winding's box when two X windings are
					// tested. In both cases the X winding-1 settled flags decide the bitmap.
					// Otherwise it lights the first X box, as usual.
					if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) &&
						m_b2HWindings)
					{
						//H side
						if (m_iTestPartWinding2H == 1)
						{
							ctl1 = (Control) m_txtRh;
						}
						else if (m_iTestPartWinding2H == 2)
						{
							ctl1 = (Control) m_txtRh1;
						}
						else if (m_iTestPartWinding2H == 3)
						{
							ctl1 = (Control) m_txtRh2;
						}

						if (m_clsMeasRes.m_bXSettledWinding1 || m_clsMeasRes.m_bXResSettledWinding1)
						{
							iBitMap1 = 1;
						}
						else
						{
							iBitMap1 = 0;
						}
					}
					else if ((Program.s_eMTOModel == eMTOModel.MODEL_MTO_250) &&
						m_b2XWindings)
					{
						//X side
						if (m_iTestPartWinding2X == 1)
						{
							ctl1 = (Control) m_txtRx;
						}
						else if (m_iTestPartWinding2X == 2)
						{
							ctl1 = (Control) m_txtRx1;
						}
						else if (m_iTestPartWinding2X == 3)
						{
							ctl1 = (Control) m_txtRx2;
						}

						if (m_clsMeasRes.m_bXSettledWinding1 || m_clsMeasRes.m_bXResSettledWinding1)
						{
							iBitMap1 = 1;
						}
						else
						{
							iBitMap1 = 0;
						}
					}
					else
					{
						//X side
						if (m_iTestPartX == 1)
						{
							ctl1 = (Control) m_txtRx;
						}
						else if (m_iTestPartX == 2)
						{
							ctl1 = (Control) m_txtRx1;
						}
						else if (m_iTestPartX == 3)
						{
							ctl1 = (Control) m_txtRx2;
						}

						if (m_b2XWindings)
						{
							if (m_clsMeasRes.m_bXSettledWinding1 || m_clsMeasRes.m_bXResSettledWinding1)
							{
								iBitMap1 = 1;
							}
							else
							{
								iBitMap1 = 0;
							}
						}
						else if (m_clsMeasRes.m_bXSettled || m_clsMeasRes.m_bXResSettledWinding1)
						{
							iBitMap1 = 1;
						}
						else
						{
							iBitMap1 = 0;
						}
					}
					break;
				case eActiveLabel.AL_VX_WINDING_2:
					//X side 2
					if (m_iTestPartWinding2X == 1)
					{
						ctl1 = (Control) m_txtRx;
					}
					else if (m_iTestPartWinding2X == 2)
					{
						ctl1 = (Control) m_txtRx1;
					}
					else
					{
						ctl1 = (Control) m_txtRx2;
					}

					if (m_clsMeasRes.m_bXSettledWinding2 || m_clsMeasRes.m_bXResSettledWinding2)
					{
						iBitMap1 = 1;
					}
					else
					{
						iBitMap1 = 0;
					}
					break;
				case eActiveLabel.AL_VH_WINDING_2:
					//H side 2
					if (m_iTestPartWinding2H == 1)
					{
						ctl1 = (Control) m_txtRh;
					}
					else if (m_iTestPartWinding2H == 2)
					{
						ctl1 = (Control) m_txtRh1;
					}
					else
					{
						ctl1 = (Control) m_txtRh2;
					}

					if (m_clsMeasRes.m_bHSettledWinding2 || m_clsMeasRes.m_bHResSettledWinding2)
					{
						iBitMap1 = 1;
					}
					else
					{
						iBitMap1 = 0;
					}
					break;
				case eActiveLabel.AL_VH_VX:
					//H side
					if (m_iTestPartH == 1)
					{
						ctl1 = (Control) m_txtRh;
					}
					else if (m_iTestPartH == 2)
					{
						ctl1 = (Control) m_txtRh1;
					}
					else if (m_iTestPartH == 3)
					{
						ctl1 = (Control) m_txtRh2;
					}

					if (m_clsMeasRes.m_bHSettled || m_clsMeasRes.m_bHResSettledWinding1)
					{
						iBitMap1 = 1;
					}
					else
					{
						iBitMap1 = 0;
					}

					//X side
					if (m_iTestPartX == 1)
					{
						ctl2 = (Control) m_txtRx;
					}
					else if (m_iTestPartX == 2)
					{
						ctl2 = (Control) m_txtRx1;
					}
					else if (m_iTestPartX == 3)
					{
						ctl2 = (Control) m_txtRx2;
					}

					if (m_clsMeasRes.m_bXSettled || m_clsMeasRes.m_bXResSettledWinding1)
					{
						iBitMap2 = 1;
					}
					else
					{
						iBitMap2 = 0;
					}
					break;
			}

			if (ctl1 != null)
			{
				SetProp(e.m_bActState, iBitMap1, eControlProp.FP_BACKCOLOR, ctl1);
			}
			if (ctl2 != null)
			{
				SetProp(e.m_bActState, iBitMap2, eControlProp.FP_BACKCOLOR, ctl2);
			}
		}

		private void vReset_active_text_fields(
			bool						bResetStability )
		{
			// Every resistance box gets SetProp(false, 0, ...). The stability boxes are reset only
			// when bResetStability is set, and the calls in this file pass false.
			SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRh);
			SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRh1);
			SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRh2);
			SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRx);
			SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRx1);
			SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRx2);

			if (bResetStability)
			{
				SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRxStability);
				SetProp(false, 0, eControlProp.FP_BACKCOLOR, m_txtRhStability);
			}
		}

		private void vDisplay_connections()
		{
			//form labels
			lblRh.Text = "";
			// All six labels are blanked first, so windings with no connection string in m_clsDF
			// show nothing instead of older text.
			lblRh1.Text = "";
			lblRh2.Text = "";
			lblRx.Text = "";
			lblRx1.Text = "";
			lblRx2.Text = "";

			//connections
			if (m_clsDF.m_strConnH != "")
			{
				lblRh.Text = m_clsDF.m_strConnH;
			}
			if (m_clsDF.m_strConnH1 != "")
			{
				lblRh1.Text = m_clsDF.m_strConnH1;
			}
			if (m_clsDF.m_strConnH2 != "")
			{
				lblRh2.Text = m_clsDF.m_strConnH2;
			}
			if (m_clsDF.m_strConnX != "")
			{
				lblRx.Text = m_clsDF.m_strConnX;
			}
			if (m_clsDF.m_strConnX1 != "")
			{
				lblRx1.Text = m_clsDF.m_strConnX1;
			}
			if (m_clsDF.m_strConnX2 != "")
			{
				lblRx2.Text = m_clsDF.m_strConnX2;
			}
		}

		private eError iConnect()
		{
			eError			eRtn = eError.ERR_NONE;

			vAdd_test_status("Socket Read/write timeout: " + clsLibMain.s_iSocketTimeout.ToString());

			// The connecting message is shown only on a first connect, not on a reconnect.
			if (!m_bReConnect)
			{
				vDisplay_status(eStatusMsgs.SM_CONNECTING);
			}

			//connect to device
			eRtn = Program.s_clsChkEnet.eSetup_enet(
				m_clsCF.MTOModel,
				Program.s_eMTOModelInst,
				Program.s_clsCfg,
				Program.s_clsIO);

			// Each step runs only if the previous one returned ERR_NONE. The FPGA version read
			// here decides which connect path follows.
			if (eRtn == eError.ERR_NONE)
			{
				//get MTO version
				string strMsg = lblStatus.Text;
				eRtn = Program.s_clsIO.iRead_FPGA_Version(
					out Program.s_uMTOVersion);
			}

			if (eRtn == eError.ERR_NONE)
			{
				Program.vRecord_fw_version(Program.s_uMTOVersion);
				// A version of 0x501 or higher selects firmware scripts, unless the config forces
				// individual commands. For example, 0x560 selects scripts, while 0x500, or any
				// version with m_bForceIndividualCmds set, selects individual commands.
				if ((Program.s_uMTOVersion >= 0x501) && !Program.s_clsCfg.m_bForceIndividualCmds)
				{
					Program.s_bUseFW = true;
					eRtn = iConnect_scripts();

					//Disable BB4M for performance
					if (m_bConnected &&
						 (Program.s_uMTOVersion >= 0x557) &&
						 (Program.s_uMTOVersion < 0x900))
					{
						SetProp(true, 0, eControlProp.FP_ENABLE, (Control) btnDisableBB4M);
						Program.clsRW.vDisable_BB4M(false);
					}
				}
				else
				{
					// s_bUseFW is set on both paths, so the cancel handling above knows which mode
					// was chosen.
					Program.s_bUseFW = false;
					eRtn = iConnect_individual_cmds();
				}
			}

			return eRtn;
		}

		private eError iConnect_individual_cmds() 
		{
			ushort			uClkPeriod, uBkB4MkReg;
			eError			eRtn = eError.ERR_NONE;
			eMTOTypeFW		eFWType;
			bool			bChangedCurrentControl = false;
			string			strMsg, strData;
			int				i9pt, iBase;
			bool			bExitFast = false;
			bool			bEnetSlow = false;

			//check channel
			if (eRtn == eError.ERR_NONE)
			{
				strMsg = lblStatus.Text;
				if (!m_bReConnect) //already done on connect
				{
					// The Ethernet response check runs only on a first connect, with at most five
					// tries about a second apart. The loop stops at the first result other than
					// ERR_ENET_MSGS_TOO_SLOW. When the fifth try is still too slow, the
					// frmEnetSlow dialog is shown. The error is then cleared, so the connect goes
					// on anyway.
					for (i9pt = 0; i9pt < 5; i9pt++)
					{
						Application.DoEvents();
						// A cancel stops the retries at once. The remaining steps also check
						// Program.m_bCancelTest.
						if (Program.m_bCancelTest)
						{
							break;
						}

						if (bExitFast)
						{
							eRtn = eError.ERR_ENET_MSGS_TOO_SLOW;
						}
						else if (!Program.s_clsCfg.m_bSkipPerformanceChk)
						{
							eRtn = Program.s_clsChkEnet.eCheck_enet_resp_time(
								Program.s_clsIO.TCPAddr);
						}
						else
						{
							eRtn = eError.ERR_NONE;
						}

						if (eRtn != eError.ERR_ENET_MSGS_TOO_SLOW)
						{
							break;
						}
						else if (i9pt == 4)
						{
							//slow enet, display dialog

							vAdd_test_status("Ethernet messages are too slow: " + Program.s_clsChkEnet.AvgTimePerMsg.ToString());
							frmEnetSlow frmES = new frmEnetSlow();
							DialogResult dlgRslt = frmES.ShowDialog();
							frmES.Dispose();
							// Only a Cancel result runs the performance setup program and asks for
							// the extra wait that follows.
							if (dlgRslt == System.Windows.Forms.DialogResult.Cancel)
							{
								//run ethernet performance setup program
								vRun_performance_setup_program();

								//bump up delay
								bEnetSlow = true;
							}

							//clear error
							bExitFast = false;
							eRtn = eError.ERR_NONE;

							//reenable form
							SetProp(true, 0, eControlProp.FP_ENABLE, this);
							SetProp(true, 0, eControlProp.FP_TOP_MOST, this);

							break;
						}

						//build display string
						strData = "  ";
						// Try n shows n+1 dots after the saved status text, e.g. the third try
						// shows "  . . . ".
						for (iBase = 0; iBase <= i9pt; iBase++)
						{
							strData += ". ";
						}
						vDisplay_form_data(strMsg + strData, eMTODataType.MRD_STATUS);
						Thread.Sleep(1000);
					}

					// After the setup program runs, this waits 20 s for an MWA and 35 s for other
					// models. The dots restart every fifth second, so 0 to 4 are shown. A cancel
					// ends the wait early.
					if (bEnetSlow)
					{
						strData = "  ";
						bEnetSlow = false;	//force to exit early if pressed cancel test
						int i;

						int iLoop;

						if (Program.s_eMTOModel == eMTOModel.MODEL_MWA)
						{
							iLoop = 20; //20 seconds
						}
						else
						{
							iLoop = 35;
						}

						for (i = 0; i < iLoop; i++) 
						{
							if (Program.m_bCancelTest)
							{
								break;
							}

							if ((i % 5) == 0)
							{
								strData = "  ";
							}
							else
							{
								strData += ". ";
							}
							vDisplay_form_data(strMsg + strData, eMTODataType.MRD_STATUS);
							Thread.Sleep(1000);
						}
					}
				}

				if (!Program.m_bCancelTest)
				{
					//transmit delay
					Program.s_clsIO.m_iTransmitDelay = 30 - (int) Program.s_clsChkEnet.AvgTimePerMsg;
					vAdd_test_status("delay for transmitting ethernet messages: " + Program.s_clsIO.m_iTransmitDelay.ToString());

					//connect to device
					vAdd_test_status("Get the Firmware Version.");

					vAdd_test_status("Get status register.");

					int iIndex = 0;
					int i10pt = 0;
					// Polls iGet_ESD until it succeeds. i10pt is raised before the limit check, so
					// the loop gives up on the 11th failure, after ten one-second sleeps. The dot
					// count cycles from 1 to 5.
					while (true)
					{
						eRtn = Program.clsRW.iGet_ESD();
						if (eRtn == eError.ERR_NONE)
						{
							break;
						}

						//build display string
						strData = "  ";
						for (iBase = 0; iBase <= iIndex; iBase++)
						{
							strData += ". ";
						}

						if (++iIndex >= 5)
						{
							iIndex = 0;
						}

						vDisplay_form_data(strMsg + strData, eMTODataType.MRD_STATUS);

						//wait 10 seconds
						if (++i10pt > 10)
						{
							break;
						}
						Thread.Sleep(1000);
					}

					if (eRtn == eError.ERR_NONE)
					{
						vAdd_test_status("Send Who Am I.");
						eRtn = Program.s_clsIO.iWho_am_i(out eFWType);
						vAdd_test_status("I am = " + eFWType.ToString());

						//check for drift and set MTO type
						if (eFWType != (eMTOTypeFW) (-1))
						{
							if ((eFWType == eMTOTypeFW.MTO_250) || (eFWType == eMTOTypeFW.MTO_250_PC)) //MTO1004
							{
								if (Program.s_eMTOType != eMTOType.MTO_250)
								{
									// Flags a type change so vSetup_current_control_level runs
									// once the connect succeeds.
									bChangedCurrentControl = true;
								}
								Program.s_eMTOType = eMTOType.MTO_250;
								Program.s_eMTOModel = eMTOModel.MODEL_MTO_250;
								Program.s_clsIO.MTOModel = eMTOModel.MODEL_MTO_250;

								//wait for busy bit to clear
								vAdd_test_status("Check for busy.");
								eRtn = Program.s_clsIO.eCheck_for_busy();
							}
							else if ((eFWType == eMTOTypeFW.MTO_210P) || (eFWType == eMTOTypeFW.MTO_210_PC)) //MTO1001, MTO1002
							{
								if (Program.s_eMTOType != eMTOType.MTO_210P)
								{
									bChangedCurrentControl = true;
								}
							}
						}

						if (eRtn == eError.ERR_NONE)
						{
							//check break before make
							if ((eRtn = Program.s_clsIO.iGet_break_before_make(
								true,
								true,
								out uBkB4MkReg)) == eError.ERR_NONE)
							{
								eRtn = Program.s_clsIO.iGet_break_before_make(
									false,
									true,
									out uBkB4MkReg);
							}
							if (eRtn == eError.ERR_NONE)
							{
								eRtn = Program.s_clsIO.iCheck_break_b4_make(false);
							}

							if (eRtn == eError.ERR_NONE)
							{
								if ((eRtn = Program.s_clsIO.iRead_FPGA_Version(
									out uClkPeriod)) == eError.ERR_NONE)
								{
									// iSend_IAM writes into uClkPeriod again, and from here on
									// that value is used as the firmware version.
									if ((eRtn = Program.s_clsIO.iSend_IAM(
										m_bResetMTO,
										out uClkPeriod)) == eError.ERR_NONE)
									{
										if (Program.m_bCancelTest == false)
										{
											Program.s_uMTOVersion = uClkPeriod;
											Program.vRecord_fw_version(Program.s_uMTOVersion);
											if (Program.bIs_MTO250())
											{
												// Stamps the MTO 250 top-panel time. The panel is
												// marked ready at once unless FirstTimeForPCControl
												// is set.
												m_dt250TopPanelDelay = DateTime.Now;

												if (!Program.s_clsIO.FirstTimeForPCControl)
												{
													m_b250TopPanelReady = true;
												}
											}

											m_clsDF.m_strFirmwareVersion = uClkPeriod.ToString("X");
											vAdd_test_status("MTO Firmware Version: " + uClkPeriod.ToString("X"));

											//Mode Reg, default value ==> IMS1
											Program.clsRW.m_bCheckISense = false;

											//Break b4 make
											vAdd_test_status("  Stop checking for break before make.");
											Program.s_clsIO.iCheck_break_b4_make(false);
											vAdd_test_status("Default value, IMS1");
											// The nested steps set the mux to IMS1, then the ADC
											// mode register, then the low current level. Each runs
											// only if the one before it succeeded and no cancel
											// was requested.
											if ((eRtn = Program.s_clsIO.iSend(
												(ushort) ftFWRegisters.SetMux,
												(uint) clsHWIO.c_uVMUXIMS1,
												true)) == eError.ERR_NONE)
											{
												if (Program.m_bCancelTest == false)
												{
													vAdd_test_status("ADC, normal operating mode");
													if ((eRtn = Program.s_clsIO.iSetADC(
														RegisterSelect.MODE,
														0x07,
														false)) == eError.ERR_NONE)
													{
														if (Program.m_bCancelTest == false)
														{
															//default test value current control low
															vAdd_test_status("Set Current control to LOW.");
															if ((eRtn = Program.clsRW.iSet_current_level(
																1)) == eError.ERR_NONE)
															{
																if (Program.m_bCancelTest == false)
																{
																	// Write break before make
																	if( uClkPeriod >= 0x271)
																	{
																		eRtn = Program.clsFnc.iWrite_MTO_breakb4make(
																			Program.s_clsCfg.m_uiBkB4MkTransSens, 
																			Program.s_clsCfg.m_uBreakB4MakeBit);
																	}

																	//get cal constants
																	if( eRtn == eError.ERR_NONE && Program.m_bCancelTest == false && !m_bReConnect)
																	{
																		vAdd_test_status("Get the calibration constants and serial number.");
																		eRtn = Program.clsEEPrm.iRead(uClkPeriod);
																		if (eRtn == eError.ERR_NONE || eRtn == eError.ERR_EEPROM_UNINITIALIZED)
																		{
																			m_clsDF.m_strSerialNumber = Program.clsEEPrm.m_strSerialNum;
																			vAdd_test_status("Serial Number: " + Program.clsEEPrm.m_strSerialNum);
																		}
																	}
																}
															}
														}
													}
												}
											}

											// Bit 0x10 of the input register decides whether a
											// remote test lamp is reported.
											if ((Program.s_clsIO.Inp & 0x10) != 0x00)
											{
												Program.clsRW.m_bHaveRemTestLamp = true;
											}
											else
											{
												Program.clsRW.m_bHaveRemTestLamp = false;
											}

											// A cancel during the sequence becomes
											// ERR_HW_RCVD_ABORT, so the error path below runs.
											if (Program.m_bCancelTest)
											{
												//stop thread
												eRtn = eError.ERR_HW_RCVD_ABORT;
											}
										}
									}
								}
							}
						}
					}
					else if (eRtn == eError.ERR_HW_RCVD_ABORT)
					{
						// An abort from the status polling is reported as no Ethernet link
						// instead.
						eRtn = eError.ERR_ETHERNET_NO_LINK;
					}

					// The reset request is used by only one connect attempt, whether or not that
					// attempt succeeds.
					m_bResetMTO = false;

					if (eRtn != eError.ERR_NONE)
					{
						vRecord_error(eRtn);
						m_etsTestState = eTestState.TS_FINISH;
						vDisplay_error(eRtn, false);
						vAdd_test_status(eRtn.ToString());

						// A busy instrument also gets a localized message box, in addition to the
						// logged error.
						if (eRtn == eError.ERR_INSTRUMENT_BUSY)
						{
							Program.eShowMsgBox(
								Program.s_clsLang.strGet_text(eLanguageID.UNDER_CONTROL_OF_ANOTHER_DEVICE) +
								"\n" +
								Program.s_clsLang.strGet_text(eLanguageID.IF_NOT_CYCLE_POWER),
								eMBMsgType.INFO, 
								eMBButtons.OK);
						}
					}
				}
			}

			// On success the form is marked connected, current control is set up again if the type
			// changed, and the config is saved.
			if (eRtn == eError.ERR_NONE) 
			{
				m_bConnected = true;
				if (bChangedCurrentControl)
				{
					vSetup_current_control_level();
				}
				vDisplay_status(eStatusMsgs.SM_CLEAR);
				Program.s_clsCfg.bWrite();

				if (Program.bIs_MTO250())
				{
					Program.s_clsIO.Ignore2xxRemoteSwitch = false;
				}
			} 
			else 
			{
				vAdd_test_status(Program.s_clsErr.strGet_error(eRtn));
				vRecord_error(eRtn);
			}

			// Cleared on every exit, so the next call runs the full first-connect sequence unless
			// the flag is set again.
			m_bReConnect = false;
			return eRtn;
		}

		/// <summary>
		/// Follows the same status polling and type check as the individual-command path. The
		/// hardware setup is a single iInit_hardware call, and there is no Ethernet speed check or
		/// break-before-make reads.
		/// </summary>
		private eError iConnect_scripts() 
		{
			eError			eRtn = eError.ERR_NONE;
			int				iIndex = 0;
			int				i10pt = 0;
			string			strMsg, strData;
			eMTOTypeFW		eFWType;
			bool			bChangedCurrentControl = false;
			ushort			uMTOVersion = 0, uCurrentCtrlLow;

			strMsg = lblStatus.Text;

			// Retries iGet_ESD once a second and gives up on the 11th failure, with the same dot
			// display as the other path.
			while (true)
			{
				eRtn = Program.clsRW.iGet_ESD();
				if (eRtn == eError.ERR_NONE)
				{
					break;
				}

				//build display string
				strData = "  ";
				for (int i9pt = 0; i9pt <= iIndex; i9pt++)
				{
					strData += ". ";
				}

				if (++iIndex >= 5)
				{
					iIndex = 0;
				}

				vDisplay_form_data(strMsg + strData, eMTODataType.MRD_STATUS);

				//wait 10 seconds
				if (++i10pt > 10)
				{
					break;
				}
				Thread.Sleep(1000);
			}

			if (eRtn == eError.ERR_NONE)
			{
				vAdd_test_status("Send Who Am I.");
				eRtn = Program.s_clsIO.iWho_am_i(out eFWType);
				vAdd_test_status("I am = " + eFWType.ToString());

				//check for drift and set MTO type
				if (eFWType != (eMTOTypeFW) (-1))
				{
					if ((eFWType == eMTOTypeFW.MTO_250) || (eFWType == eMTOTypeFW.MTO_250_PC)) //MTO1004
					{
						if (Program.s_eMTOType != eMTOType.MTO_250)
						{
							bChangedCurrentControl = true;
						}
						Program.s_eMTOType = eMTOType.MTO_250;
						Program.s_eMTOModel = eMTOModel.MODEL_MTO_250;
						Program.s_clsIO.MTOModel = eMTOModel.MODEL_MTO_250;

						//wait for busy bit to clear
						vAdd_test_status("Check for busy.");
						eRtn = Program.s_clsIO.eCheck_for_busy();
					}
					else if ((eFWType == eMTOTypeFW.MTO_210P) || (eFWType == eMTOTypeFW.MTO_210_PC)) //MTO1001, MTO1002
					{
						if (Program.s_eMTOType != eMTOType.MTO_210P)
						{
							bChangedCurrentControl = true;
						}
					}
				}

				if (eRtn == eError.ERR_NONE)
				{
					// iSend_IAM is sent only if the busy check succeeded. It returns the firmware
					// version used for the display and the EEPROM read.
					eRtn = Program.s_clsIO.iSend_IAM(m_bResetMTO, out uMTOVersion);
				}
				if (eRtn == eError.ERR_NONE)
				{
					if (Program.bIs_MTO250())
					{
						m_dt250TopPanelDelay = DateTime.Now;

						if (!Program.s_clsIO.FirstTimeForPCControl)
						{
							m_b250TopPanelReady = true;
						}
					}

					m_clsDF.m_strFirmwareVersion = uMTOVersion.ToString("X");
					vAdd_test_status("MTO Firmware Version: " + uMTOVersion.ToString("X"));

					Program.clsRW.m_bCheckISense = false;
					// Gets the control value for current level 1, the low level, to pass to
					// iInit_hardware.
					uCurrentCtrlLow = Program.clsRW.uGet_current_control(1);

					// Sets up the IMS1 mux, the low current control and the break-before-make
					// settings in one call. Here the settings are not limited by firmware version.
					eRtn = Program.s_clsIO.iInit_hardware(
						(ushort) clsHWIO.c_uVMUXIMS1, 
						uCurrentCtrlLow,
						Program.s_clsCfg.m_uiBkB4MkTransSens, 
						Program.s_clsCfg.m_uBreakB4MakeBit);

					//get cal constants
					if( eRtn == eError.ERR_NONE && Program.m_bCancelTest == false && !m_bReConnect)
					{
						vAdd_test_status("Get the calibration constants and serial number.");
						eRtn = Program.clsEEPrm.iRead(uMTOVersion);
						if (eRtn == eError.ERR_NONE || eRtn == eError.ERR_EEPROM_UNINITIALIZED)
						{
							m_clsDF.m_strSerialNumber = Program.clsEEPrm.m_strSerialNum;
							vAdd_test_status("Serial Number: " + Program.clsEEPrm.m_strSerialNum);
						}
					}

					if ((Program.s_clsIO.Inp & 0x10) != 0x00)
					{
						Program.clsRW.m_bHaveRemTestLamp = true;
					}
					else
					{
						Program.clsRW.m_bHaveRemTestLamp = false;
					}

					if (Program.m_bCancelTest)
					{
						// A cancel becomes ERR_HW_RCVD_ABORT, so the error path below runs.
						eRtn = eError.ERR_HW_RCVD_ABORT;
					}
				}
			}
			else if (eRtn == eError.ERR_HW_RCVD_ABORT)
			{
				eRtn = eError.ERR_ETHERNET_NO_LINK;
			}

			// As in the other path, the reset request lasts for only one attempt, and errors are
			// shown, logged and recorded before the success check.
			m_bResetMTO = false;

			if (eRtn != eError.ERR_NONE)
			{
				vRecord_error(eRtn);
				m_etsTestState = eTestState.TS_FINISH;
				vDisplay_error(eRtn, false);
				vAdd_test_status(eRtn.ToString());

				if (eRtn == eError.ERR_INSTRUMENT_BUSY)
				{
					Program.eShowMsgBox(
						Program.s_clsLang.strGet_text(eLanguageID.UNDER_CONTROL_OF_ANOTHER_DEVICE) +
						"\n" +
						Program.s_clsLang.strGet_text(eLanguageID.IF_NOT_CYCLE_POWER),
						eMBMsgType.INFO, 
						eMBButtons.OK);
				}
			}

			if (eRtn == eError.ERR_NONE) 
			{
				m_bConnected = true;
				if (bChangedCurrentControl)
				{
					vSetup_current_control_level();
				}
				vDisplay_status(eStatusMsgs.SM_CLEAR);
				Program.s_clsCfg.bWrite();

				if (Program.bIs_MTO250())
				{
					Program.s_clsIO.Ignore2xxRemoteSwitch = false;
				}
			} 
			else 
			{
				vAdd_test_status(Program.s_clsErr.strGet_error(eRtn));
				vRecord_error(eRtn);
			}

			// Cleared on every exit, so the next connect again does the first-connect steps.
			m_bReConnect = false;
			return eRtn;
		}
	}
}
