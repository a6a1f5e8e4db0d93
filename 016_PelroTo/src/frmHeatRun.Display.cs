/*
 * Routes heat-run readings, status text and configuration text onto the form's controls, and sets
 * up the per-run counters that the rest of the form reads. Callers on any thread go through
 * vDisplay_form_data or SetProp. These pick the target control from the data type, the active test
 * part and the transformer side flags, then marshal onto the UI thread with Invoke before SetText,
 * vDisplay_label_text or a property write touches the control. vSetup_heat_run turns the
 * configured duration and interval into cycle counts, counts the configured windings and picks the
 * test part and mode, so m_clsCF must be set before it runs. Keystrokes choose a test column, move
 * focus across a six-slot control array, or start or cancel a test.
 */
namespace PelroTo
{
  using System.Drawing;
  using System.Windows.Forms;
  using DorroNix;

  /// <summary>
  /// Summary description for frmHeatRun
  /// </summary>
  public partial class frmHeatRun : System.Windows.Forms.Form
  {
    #region MainFormHelperProcedures
    /// <summary>
    /// This method can run on UI thread or Background thread
    /// </summary>
    public void SetProp(bool bSet, int iValue, eControlProp eProperty, System.Windows.Forms.Control ctrl)
    {
      // Invoke is synchronous: a background caller blocks until the UI thread has rerun this
      // method with the same arguments, so the property is set by the time SetProp returns.
      if (ctrl.InvokeRequired)
      {
        SetPropCallback d = new SetPropCallback(SetProp);
        this.Invoke(d, new object[] { bSet, iValue, eProperty, ctrl });
      }
      else
      {
        // eProperty selects which property changes, and bSet and iValue are read differently in
        // each case; FP_TOP_MOST acts on the form itself rather than on ctrl.
        switch (eProperty)
        {
          //-------------------
          case eControlProp.FP_ENABLE:
            // iValue 2 only records bSet in m_bBB4MButtonEnabled and leaves ctrl untouched.
            if (iValue == 2)
            {
              this.m_bBB4MButtonEnabled = bSet;
              return;
            }
            ctrl.Enabled = bSet;
            // The cancel button also shows its state by color, red when enabled and salmon when
            // disabled; the early return skips the check below.
            if (ctrl == this.btnCancelTest)
            {
              if (bSet)
              {
                btnCancelTest.BackColor = Color.Red;
              }
              else
              {
                btnCancelTest.BackColor = Color.Salmon;
              }
              return;
            }
            // Enabling or disabling this button through the normal path keeps m_bBB4MButtonEnabled
            // in step with the control's Enabled state.
            if (ctrl == this.btnDisableBB4M)
            {
              this.m_bBB4MButtonEnabled = bSet;
            }
            break;
          // With bSet true, iValue 0 gives the active color and any other value gives the settled
          // active color; bSet false restores the stored original text background whatever iValue
          // is.
          case eControlProp.FP_BACKCOLOR:
            if (bSet)
            {
              if (iValue == 0)
              {
                ctrl.BackColor = this.c_ActiveColor;
              }
              else
              {
                ctrl.BackColor = this.c_ActiveColorSettled;
              }
            }
            else
            {
              ctrl.BackColor = this.m_OrgTextBackColor;
            }
            return;
          case eControlProp.FP_FOCUS:
            ctrl.Focus();
            this.m_ctrlFocused = ctrl;
            break;
          // Unlike FP_BACKCOLOR, iValue is ignored here; vDisplay_form_data uses this case to mark
          // a stability box as settled, and FP_BACKCOLOR with false to clear it again.
          case eControlProp.FP_BACKCOLOR_SETTLED:
            if (bSet)
            {
              ctrl.BackColor = this.c_RSettledColor;
            }
            else
            {
              ctrl.BackColor = this.m_OrgTextBackColor;
            }
            break;
          case eControlProp.FP_TOP_MOST:
            this.TopMost = bSet;
            return;
          // Restores the stored original button background regardless of bSet and iValue.
          case eControlProp.FP_BACKCOLOR_BTN:
            ctrl.BackColor = this.m_OrgBtnBackColor;
            return;
          // Only iValue 0 has an effect, setting black; any other value leaves the fore color
          // unchanged.
          case eControlProp.FP_FORECOLOR:
            if (iValue == 0)
            {
              ctrl.ForeColor = Color.Black;
            }
            break;
          // iValue 4 loads an enabled-looking checkbox picture and enables the control, and iValue
          // 5 loads a disabled-looking one and disables it; bSet picks the checked or unchecked
          // image. Other iValue values change nothing. For 4 and 5, ctrl must be a PictureBox,
          // otherwise the cast throws InvalidCastException.
          case eControlProp.FP_IMAGE:
            PictureBox pb;

            if (bSet)
            {
              if (iValue == 4)
              {
                pb = (PictureBox)ctrl;
                pb.Load("MTOImage\\checked_checkbox.bmp");
                ctrl.Enabled = true;
                break;
              }
              if (iValue == 5)
              {
                pb = (PictureBox)ctrl;
                pb.Load("MTOImage\\disabled_checked_checkbox.bmp");
                ctrl.Enabled = false;
                break;
              }
            }
            else
            {
              if (iValue == 4)
              {
                pb = (PictureBox)ctrl;
                pb.Load("MTOImage\\unchecked_checkbox.bmp");
                ctrl.Enabled = true;
                break;
              }
              if (iValue == 5)
              {
                pb = (PictureBox)ctrl;
                pb.Load("MTOImage\\disabled_unchecked_checkbox.bmp");
                ctrl.Enabled = false;
                break;
              }
            }
            break;
          case eControlProp.FP_BRING_TO_FRONT:
            ctrl.BringToFront();
            break;
          case eControlProp.FP_VISIBLE:
            break;
          case eControlProp.FP_LEFT:
            break;
          case eControlProp.FP_TOP:
            break;
          default:
            break;
        }
      }
    }

    /// <summary>
    /// Derives the cycle counts from configuration. Example: if HeatRunDuration *
    /// c_iHeatRunDurationMax is 65 and HeatRunInterval is 10, the truncated quotient gives 6
    /// cycles. Outside single-phase semi-auto, 2 single readings make 8. The remainder 5 is
    /// nonzero, so one partial cycle makes 9, which is stored as m_iLastFullCycle, and the final
    /// increment leaves m_iNumHeatRunCycles at 10.
    /// </summary>
    private void vSetup_heat_run()
    {
      // The product is cast to uint, so any fractional part of the duration is dropped.
      this.m_uiDuration = (uint)(Program.s_clsCfg.HeatRunDuration * c_iHeatRunDurationMax);
      this.m_iNumHeatRunCycles = (int)((Program.s_clsCfg.HeatRunDuration * c_iHeatRunDurationMax) / (double)Program.s_clsCfg.HeatRunInterval);
      // m_eAutomatic is read here before the winding count below may force it to SEMI_AUTO_1PH, so
      // the two extra readings depend on the mode as it was on entry.
      if (this.m_eAutomatic != clsConfig.eHRModes.SEMI_AUTO_1PH)
      {
        this.m_iNumSingleReadings = 2;
      }
      else
      {
        this.m_iNumSingleReadings = 0;
      }
      this.m_iNumHeatRunCycles = this.m_iNumHeatRunCycles + this.m_iNumSingleReadings;

      double dTest_interval;

      // The remainder is only taken for a positive duration; with a duration of zero or less, no
      // partial cycle is added.
      if (Program.s_clsCfg.HeatRunDuration > 0)
      {
        dTest_interval = Program.s_clsCfg.HeatRunDuration * c_iHeatRunDurationMax % Program.s_clsCfg.HeatRunInterval;
      }
      else
      {
        dTest_interval = 0;
      }
      if (dTest_interval != 0)
        this.m_iNumHeatRunCycles++;

      this.m_iLastFullCycle = this.m_iNumHeatRunCycles; //MTOSW-326
      this.m_iNumHeatRunCycles++;
      //=========================================
      // How many tap windings need to be set up|
      this.m_iNumWindings = 3;
      // Starts from three possible windings and drops one for each empty winding name on the side
      // in use; when both sides are present, the H names decide. Example: H side only, with
      // m_strHWinding2 empty, leaves 2.
      if (Program.clsTD.m_xfmrCfgData.m_bHSide == true && Program.clsTD.m_xfmrCfgData.m_bXSide == true)
      {
        if (this.m_clsCF.m_strHWinding == "")
          this.m_iNumWindings--;
        if (this.m_clsCF.m_strHWinding1 == "")
          this.m_iNumWindings--;
        if (this.m_clsCF.m_strHWinding2 == "")
          this.m_iNumWindings--;
      }
      else if (Program.clsTD.m_xfmrCfgData.m_bHSide == true)
      {
        if (this.m_clsCF.m_strHWinding == "")
          this.m_iNumWindings--;
        if (this.m_clsCF.m_strHWinding1 == "")
          this.m_iNumWindings--;
        if (this.m_clsCF.m_strHWinding2 == "")
          this.m_iNumWindings--;
      }
      else
      {
        if (this.m_clsCF.m_strXWinding == "")
          this.m_iNumWindings--;
        if (this.m_clsCF.m_strXWinding1 == "")
          this.m_iNumWindings--;
        if (this.m_clsCF.m_strXWinding2 == "")
          this.m_iNumWindings--;
      }
      //=======================================
      // Next tap winding needs to be selected
      if (this.m_iNumWindings <= 1)
      {
        // With one winding or none, the mode is forced to single-phase semi-auto, so the AUTOMATIC
        // branch below never runs for such a transformer.
        this.m_eAutomatic = clsConfig.eHRModes.SEMI_AUTO_1PH;
      }

      if (this.m_eAutomatic != clsConfig.eHRModes.AUTOMATIC)
      {
        if (this.m_iNumWindings <= 1)
        {
          this.m_bConfirmWinding = false;
          // Picks the first part, in the order 1 to 3, whose H or X winding name is set; if every
          // name is empty, m_iTestPart keeps its previous value and that value is still passed on.
          if (this.m_clsCF.m_strHWinding != "" || this.m_clsCF.m_strXWinding != "")
          {
            this.m_iTestPart = 1;
          }
          else if (this.m_clsCF.m_strHWinding1 != "" || this.m_clsCF.m_strXWinding1 != "")
          {
            this.m_iTestPart = 2;
          }
          else if (this.m_clsCF.m_strHWinding2 != "" || this.m_clsCF.m_strXWinding2 != "")
          {
            this.m_iTestPart = 3;
          }
          vSet_heatrun_testpart(this.m_iTestPart);
        }
        else
        {
          this.m_iTestPart = 1;
          // With several windings, single-phase semi-auto starts on part 1, while the other
          // non-automatic modes pass -1 so the user chooses the part.
          if (this.m_eAutomatic == clsConfig.eHRModes.SEMI_AUTO_1PH)
            this.vSet_heatrun_testpart(1);
          else
            vSet_heatrun_testpart(-1);     // Let the user control the selection. 
        }
      }
      else
      {
        this.m_iTestPart = 1;
        vSet_heatrun_testpart(2);
      }
    }

    private void vSetup_current_control_level()
    {
      eLanguageID eLID;

      // uGet_current_ctrl_level returns the control level and, through eLID, the language entry
      // that names it; the same two-line text then goes to both the H and X target-current labels.
      this.m_uIControl = Program.clsFnc.uGet_current_ctrl_level(Program.s_clsCfg.m_strCurrentLevel, out eLID);
      this.vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "\n" + Program.s_clsLang.strGet_text(eLID), eMTODataType.MRD_TARGET_CURRENT_H);
      this.vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.I_CURRENT) + "\n" + Program.s_clsLang.strGet_text(eLID), eMTODataType.MRD_TARGET_CURRENT_X);
    }

    private void vDisplay_error(eError eErr, bool bUseMsgBox)
    {
      // When the error table has no text for eErr, the fallback is the localized ERROR text
      // followed by ": " and the numeric code, for example ": 42" appended for code 42.
      string strText = Program.s_clsErr.strGet_error(eErr);

      if (strText == "")
      {
        strText = Program.s_clsLang.strGet_text(eLanguageID.ERROR) + ": " + ((int)eErr).ToString();
      }

      // bUseMsgBox true shows the text through Program.eShowMsgBox with an OK button; false sends
      // it to the status label, where MRD_ERROR makes vDisplay_label_text paint it red.
      if (bUseMsgBox == true)
      {
        Program.eShowMsgBox(strText, MMessageBox.eMBMsgType.ERROR, MMessageBox.eMBButtons.OK);
      }
      else
      {
        this.vDisplay_form_data(strText, eMTODataType.MRD_ERROR);
      }
    }

    private void vDisplay_title()
    {
      vDisplay_form_data(Program.s_clsLang.strGet_text(eLanguageID.SOFTWARE_VERSION) + "\n" + Program.m_strVersion, eMTODataType.MRD_VERSION);

      string strTitle = this.m_clsCF.m_strVectorGroup + " (" + this.m_clsCF.m_strXfrmrStd + ")";
      // A nonzero m_iSimulateMode appends " - Simulation" to a title made of the vector group
      // followed by the standard in parentheses.
      if (this.m_clsCF.m_iSimulateMode != 0)
      {
        strTitle = strTitle + " - Simulation";
      }
      vDisplay_form_data(strTitle, eMTODataType.MRD_FORM_TITLE);
    }

    private string strFormat_current()
    {
      string strText = Program.clsFnc.strGet_title_current();

      return strText;
    }

    /// <summary>
    /// Called either directly or through Invoke. The first non-null of txtbx, btn and lbl decides
    /// the target, the same priority vDisplay_form_data uses, and a call from a worker thread
    /// re-enters this method on the UI thread.
    /// </summary>
    private void SetText(string text, eMTODataType eDataType, FieldToUpdate fldUpd)
    {

      // InvokeRequired required compares the thread ID of the
      // calling thread to the thread ID of the creating thread.
      // If these threads are different, it returns true.
      if (fldUpd.txtbx != null)
      {
        if (fldUpd.txtbx.InvokeRequired)
        {
          SetTextCallback d = new SetTextCallback(SetText);
          this.Invoke(d, new object[] { text, eDataType, fldUpd });
        }
        else
        {
          fldUpd.txtbx.Text = text;
          // txtbx1 carries the second side's box when both sides are present, so both boxes get
          // the same text.
          if (fldUpd.txtbx1 != null)
          {
            fldUpd.txtbx1.Text = text;
          }

          // Tap number and tap description are written into the boxes of every present side, not
          // only the one that vDisplay_form_data chose from m_bTapSideH.
          if (eDataType == eMTODataType.MRD_TAP_NUMBER)
          {
            if (Program.clsTD.m_xfmrCfgData.m_bXSide)
            {
              txtXNum.Text = text;
            }

            if (Program.clsTD.m_xfmrCfgData.m_bHSide)
            {
              txtHNum.Text = text;
            }
          }
          else if (eDataType == eMTODataType.MRD_TAP_DESCRIPTION)
          {
            // MTOSW-327
            if (Program.clsTD.m_xfmrCfgData.m_bXSide)
            {
              txtXTime.Text = text;
            }

            if (Program.clsTD.m_xfmrCfgData.m_bHSide)
            {
              txtHTime.Text = text;
            }
          }
          else
          {
            // Only resistance readings refresh a units label: MRD_RH uses m_emuRH with lblRHTitle,
            // and MRD_RX uses m_emuRX with lblRXTitle. Every other type, including the winding-2
            // resistance types, gets NONE and skips vShow_resistance_units.
            clsMMath.eMeasurementUnits eUnit;
            if (eDataType == eMTODataType.MRD_RH)
            {
              eUnit = this.m_emuRH;
              // fldUpd.lbl is set only after the text-box branch was chosen, so it names the units
              // label to update and does not redirect this call to the label path.
              fldUpd.lbl = lblRHTitle;
            }
            else if (eDataType == eMTODataType.MRD_RX)
            {
              eUnit = this.m_emuRX;
              fldUpd.lbl = lblRXTitle;
            }
            else
            {
              eUnit = clsMMath.eMeasurementUnits.NONE;
            }
            if (eUnit != clsMMath.eMeasurementUnits.NONE)
            {
              vShow_resistance_units(fldUpd.lbl, eUnit);
            }
          }
        }
      }
      else if (fldUpd.btn != null)
      {
        if (fldUpd.btn.InvokeRequired)
        {
          SetTextCallback d = new SetTextCallback(SetText);
          this.Invoke(d, new object[] { text, eDataType, fldUpd });
        }
        else
        {
          fldUpd.btn.Text = text;
        }
      }
      else if (fldUpd.lbl != null)
      {
        if (fldUpd.lbl.InvokeRequired)
        {
          SetTextCallback d = new SetTextCallback(SetText);
          this.Invoke(d, new object[] { text, eDataType, fldUpd });
        }
        else
        {
          vDisplay_label_text(text, eDataType, fldUpd);
        }
      }
    }

    /// <summary>
    /// Same marshal-and-retry pattern as SetText, applied to a plain Text assignment on any
    /// control.
    /// </summary>
    private void SetPropText(string strValue, System.Windows.Forms.Control ctrl)
    {
      // InvokeRequired required compares the thread ID of the
      // calling thread to the thread ID of the creating thread.
      // If these threads are different, it returns true.
      if (ctrl.InvokeRequired)
      {
        SetPropTextCallback d = new SetPropTextCallback(SetPropText);
        this.Invoke(d, new object[] { strValue, ctrl });
      }
      else
      {
        ctrl.Text = strValue;
      }
    }

    /// <summary>
    /// Maps a data type to its control or controls and writes strData there on the UI thread. A
    /// data type with no case, or a case whose condition fails, leaves all fields null, and the
    /// call then does nothing.
    /// </summary>
    public void vDisplay_form_data(string strData, eMTODataType eDataType)
    {
      // All four fields are cleared explicitly, so the null checks below see only what the switch
      // sets.
      FieldToUpdate ctrl = new FieldToUpdate();

      ctrl.btn = null;
      ctrl.lbl = null;
      ctrl.txtbx = null;
      ctrl.txtbx1 = null;

      // If this is a special case, handle it here.
      switch (eDataType)
      {
        // With both sides present, the current goes into both the H and X boxes; with neither side
        // flagged, no box is chosen.
        case eMTODataType.MRD_I:
          if (Program.clsTD.m_xfmrCfgData.m_bXSide && Program.clsTD.m_xfmrCfgData.m_bHSide)
          {
            ctrl.txtbx = txtHI;
            ctrl.txtbx1 = txtXI;
          }
          else if (Program.clsTD.m_xfmrCfgData.m_bXSide == true)
          {
            ctrl.txtbx = txtXI;
          }
          else if (Program.clsTD.m_xfmrCfgData.m_bHSide == true)
          {
            ctrl.txtbx = txtHI;
          }
          break;
        case eMTODataType.MRD_RH:
          // The reading goes into the column of the active test part, and only if that part has an
          // H winding name; a part number outside 1 to 3 selects nothing.
          if (m_iTestPart == 1 && m_clsCF.m_strHWinding != "")
          {
            ctrl.txtbx = txtRh;
          }
          else if (m_iTestPart == 2 && m_clsCF.m_strHWinding1 != "")
          {
            ctrl.txtbx = txtRh1;
          }
          else if (m_iTestPart == 3 && m_clsCF.m_strHWinding2 != "")
          {
            ctrl.txtbx = txtRh2;
          }

          break;
        // Same column choice as MRD_RH but driven by m_iTestPartWinding2, so a second winding's
        // readings can land in a different column from the one m_iTestPart selects.
        case eMTODataType.MRD_RH_WINDING_2:
          if (m_iTestPartWinding2 == 1 && m_clsCF.m_strHWinding != "")
          {
            ctrl.txtbx = txtRh;
          }
          else if (m_iTestPartWinding2 == 2 && m_clsCF.m_strHWinding1 != "")
          {
            ctrl.txtbx = txtRh1;
          }
          else if (m_iTestPartWinding2 == 3 && m_clsCF.m_strHWinding2 != "")
          {
            ctrl.txtbx = txtRh2;
          }
          break;
        case eMTODataType.MRD_RX:
          if (m_iTestPart == 1 && m_clsCF.m_strXWinding != "")
          {
            ctrl.txtbx = txtRx;
          }
          else if (m_iTestPart == 2 && m_clsCF.m_strXWinding1 != "")
          {
            ctrl.txtbx = txtRx1;
          }
          else if (m_iTestPart == 3 && m_clsCF.m_strXWinding2 != "")
          {
            ctrl.txtbx = txtRx2;
          }
          break;
        case eMTODataType.MRD_RX_WINDING_2:
          if (m_iTestPartWinding2 == 1 && m_clsCF.m_strXWinding != "")
          {
            ctrl.txtbx = txtRx;
          }
          else if (m_iTestPartWinding2 == 2 && m_clsCF.m_strXWinding1 != "")
          {
            ctrl.txtbx = txtRx1;
          }
          else if (m_iTestPartWinding2 == 3 && m_clsCF.m_strXWinding2 != "")
          {
            ctrl.txtbx = txtRx2;
          }
          break;
        case eMTODataType.MRD_RH_SETTLE:
        case eMTODataType.MRD_EXT_RH_SETTLE:
        case eMTODataType.MRD_RH_SETTLE_WINDING_2:
        case eMTODataType.MRD_EXT_RH_SETTLE_WINDING_2:
          // When the model is MODEL_MTO_250 and the form has two X windings, the H stability
          // reading goes into the Rx stability box; the RX cases below mirror this using
          // m_b2HWindings.
          if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250 && this.m_b2XWindings ==true)
          {
            ctrl.txtbx = txtRxStability;
          }
          else
          {
            ctrl.txtbx = txtRhStability;
          }
          break;
        // The settled color is applied before the text is written, and SetProp does its own
        // marshalling, so this works from any thread.
        case eMTODataType.MRD_EXT_RH_SETTLED:
        case eMTODataType.MRD_EXT_RH_SETTLED_WINDING_2:
          if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250 && this.m_b2XWindings == true)
          {
            ctrl.txtbx = txtRxStability;
            SetProp(true, 0, eControlProp.FP_BACKCOLOR_SETTLED, (Control)txtRxStability);
          }
          else
          {
            ctrl.txtbx = txtRhStability;
            SetProp(true, 0, eControlProp.FP_BACKCOLOR_SETTLED, (Control)txtRhStability);
          }
          break;
        // FP_BACKCOLOR with bSet false restores the original text background, undoing an earlier
        // settled color.
        case eMTODataType.MRD_EXT_RH_NOT_SETTLED:
        case eMTODataType.MRD_EXT_RH_NOT_SETTLED_WINDING_2:
          if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250 && this.m_b2XWindings == true)
          {
            ctrl.txtbx = txtRxStability;
            SetProp(false, 0, eControlProp.FP_BACKCOLOR, (Control)txtRxStability);
          }
          else
          {
            ctrl.txtbx = txtRhStability;
            SetProp(false, 0, eControlProp.FP_BACKCOLOR, (Control)txtRhStability);
          }
          break;
        case eMTODataType.MRD_RX_SETTLE:
        case eMTODataType.MRD_EXT_RX_SETTLE:
        case eMTODataType.MRD_RX_SETTLE_WINDING_2:
        case eMTODataType.MRD_EXT_RX_SETTLE_WINDING_2:
          if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250 && this.m_b2HWindings == true)
          {
            ctrl.txtbx = txtRhStability;
          }
          else
          {
            ctrl.txtbx = txtRxStability;
          }
          break;
        case eMTODataType.MRD_EXT_RX_SETTLED:
        case eMTODataType.MRD_EXT_RX_SETTLED_WINDING_2:
          if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250 && this.m_b2HWindings == true)
          {
            ctrl.txtbx = txtRhStability;
            SetProp(true, 0, eControlProp.FP_BACKCOLOR_SETTLED, (Control)txtRhStability);
          }
          else
          {
            ctrl.txtbx = txtRxStability;
            SetProp(true, 0, eControlProp.FP_BACKCOLOR_SETTLED, (Control)txtRxStability);
          }
          break;
        case eMTODataType.MRD_EXT_RX_NOT_SETTLED:
        case eMTODataType.MRD_EXT_RX_NOT_SETTLED_WINDING_2:
          if (Program.s_eMTOModel == eMTOModel.MODEL_MTO_250 && this.m_b2HWindings == true)
          {
            ctrl.txtbx = txtRhStability;
            SetProp(false, 0, eControlProp.FP_BACKCOLOR, (Control)txtRhStability);
          }
          else
          {
            ctrl.txtbx = txtRxStability;
            SetProp(false, 0, eControlProp.FP_BACKCOLOR, (Control)txtRxStability);
          }
          break;
        case eMTODataType.MRD_TEST_BUTTON:
          ctrl.btn = this.btnTest;
          break;
        case eMTODataType.MRD_STATUS:
        case eMTODataType.MRD_STATUS_TEST:
        case eMTODataType.MRD_STATUS_BLINK:
        case eMTODataType.MRD_ERROR:
          ctrl.lbl = lblStatus;
          break;
        // The tap number goes to the tap side's box here, but SetText then also copies it to every
        // present side.
        case eMTODataType.MRD_TAP_NUMBER:
          if (m_clsCF.m_bTapSideH == true)
          {
            ctrl.txtbx = txtHNum;
          }
          else
          {
            ctrl.txtbx = txtXNum;
          }
          break;
        case eMTODataType.MRD_TAP_DESCRIPTION:
          if (m_clsCF.m_bTapSideH == true)
          {
            ctrl.txtbx = txtHTime;
          }
          else
          {
            ctrl.txtbx = txtXTime;
          }
          break;
        case eMTODataType.MRD_TARGET_CURRENT_X:
          ctrl.lbl = lblXI;
          break;
        case eMTODataType.MRD_TARGET_CURRENT_H:
          ctrl.lbl = lblHI;
          break;
        case eMTODataType.MRD_FORM_TITLE:
          ctrl.lbl = lblTitle;
          break;
        case eMTODataType.MRD_VERSION:
          ctrl.lbl = lblVersion;
          break;
        // MTOSW-327
        case eMTODataType.MRD_TIME:
          if (Program.clsTD.m_xfmrCfgData.m_bXSide && Program.clsTD.m_xfmrCfgData.m_bHSide)
          {
            ctrl.txtbx = txtHTime;
            ctrl.txtbx1 = txtXTime;
          }
          else if (Program.clsTD.m_xfmrCfgData.m_bXSide)
          {
            ctrl.txtbx = txtXTime;
          }
          else if (Program.clsTD.m_xfmrCfgData.m_bHSide)
          {
            ctrl.txtbx = txtHTime;
          }
          break;
      }

      // Dispatch follows txtbx, then btn, then lbl; only one target is written, and txtbx1 is
      // handled inside SetText.
      if (ctrl.txtbx != null)
      {
        // InvokeRequired required compares the thread ID of the
        // calling thread to the thread ID of the creating thread.
        // If these threads are different, it returns true.
        if (ctrl.txtbx.InvokeRequired)
        {
          SetTextCallback d = new SetTextCallback(SetText);
          this.Invoke(d, new object[] { strData, eDataType, ctrl });
        }
        else
        {
          // SetText repeats the InvokeRequired check, which is false on this path, so it writes
          // directly.
          SetText(strData, eDataType, ctrl);
        }
      }
      else if (ctrl.btn != null)
      {
        // InvokeRequired required compares the thread ID of the
        // calling thread to the thread ID of the creating thread.
        // If these threads are different, it returns true.
        if (ctrl.btn.InvokeRequired)
        {
          SetTextCallback d = new SetTextCallback(SetText);
          // Through Invoke, SetText finds txtbx null and btn set, and writes the button text on
          // the UI thread.
          this.Invoke(d, new object[] { strData, eDataType, ctrl });
        }
        else
        {
          ctrl.btn.Text = strData;
        }
      }
      else if (ctrl.lbl != null)
      {
        // InvokeRequired required compares the thread ID of the
        // calling thread to the thread ID of the creating thread.
        // If these threads are different, it returns true.
        if (ctrl.lbl.InvokeRequired)
        {
          SetTextCallback d = new SetTextCallback(SetText);
          this.Invoke(d, new object[] { strData, eDataType, ctrl });
        }
        else
        {
          // vDisplay_label_text changes fonts and colors as well as text, and this branch only
          // reaches it on the UI thread.
          vDisplay_label_text(strData, eDataType, ctrl);
        }
      }
    }
    #endregion

    #region FormHelperFunctions
    /// <summary>
    /// Only lblStatus gets font fitting, colors and blinking; any other label just gets its Text.
    /// </summary>
    private void vDisplay_label_text(string strText, eMTODataType eDT, FieldToUpdate fldUpd)
    {
      SizeF tSizef = new SizeF();
      Graphics gGraphics = null;

      if (fldUpd.lbl == this.lblStatus)
      {
        // If CreateGraphics throws, the measuring step is skipped and the current font stays.
        try
        {
          gGraphics = fldUpd.lbl.CreateGraphics();
        }
        catch
        {
          gGraphics = null;
        }

        if (gGraphics != null)
        {
          // The measured width plus one pixel is compared with the label width. Wider text
          // switches to the 16-point font; narrower text tries the 24-point font, remeasures, and
          // falls back to 16 points if it no longer fits. An exact match keeps the font. Example:
          // a 300-pixel label with text measuring 250 tries 24 points; if that measures 380, the
          // label goes back to 16 points.
          tSizef = gGraphics.MeasureString(strText, fldUpd.lbl.Font);

          // If it is too big, reset to the smaller font.
          if (fldUpd.lbl.Width < (int)(tSizef.Width + 1))
          {
            fldUpd.lbl.Font = this.fntCreate_status_font(false);
          }
          // Else if it is the smaller font, will the large font fit?
          else if (fldUpd.lbl.Width > (int)(tSizef.Width + 1))
          {
            fldUpd.lbl.Font = this.fntCreate_status_font(true);
            tSizef = gGraphics.MeasureString(strText, fldUpd.lbl.Font);
            if (fldUpd.lbl.Width < (int)(tSizef.Width + 1))
            {
              fldUpd.lbl.Font = this.fntCreate_status_font(false);
            }
          }
          gGraphics.Dispose();
        }

        // Error text is red and all other text black.
        if (eDT == eMTODataType.MRD_ERROR)
        {
          fldUpd.lbl.ForeColor = System.Drawing.Color.Red;
        }
        else
        {
          fldUpd.lbl.ForeColor = System.Drawing.Color.Black;
        }

        // For the three status types, the font and fore color are then reset to m_OrgStatusFont
        // and black, so the measured font and the red color remain only for other types, such as
        // MRD_ERROR.
        switch (eDT)
        {
          case eMTODataType.MRD_STATUS_TEST:
          case eMTODataType.MRD_STATUS_BLINK:
          case eMTODataType.MRD_STATUS:
            // Test and blink types hand over to vBlink_status_field; plain status stops a running
            // blink and restores the original background, so no yellow is left behind.
            if (eDT == eMTODataType.MRD_STATUS_TEST || eDT == eMTODataType.MRD_STATUS_BLINK)
            {
              this.vBlink_status_field(strText, fldUpd);
            }
            else
            {
              if (this.timerBlink.Enabled)
              {
                this.timerBlink.Enabled = false;
                fldUpd.lbl.BackColor = this.m_OrgStatusBackColor;
              }
            }
            fldUpd.lbl.Font = this.m_OrgStatusFont;
            fldUpd.lbl.ForeColor = System.Drawing.Color.Black;
            fldUpd.lbl.Text = strText;
            break;
          default:
            fldUpd.lbl.Text = strText;
            break;
        }
      }
      else
      {
        fldUpd.lbl.Text = strText;
      }
    }

    /// <summary>
    /// Each call either starts blinking or flips the background once, so the alternation depends on
    /// how often this is called; timerBlink.Enabled is the on/off state.
    /// </summary>
    private void vBlink_status_field(string text, FieldToUpdate fldUpd)
    {
      // While Program.m_bXfrmrCharged is true, the first call enables timerBlink and switches to
      // the large font, and later calls alternate the background between yellow and the stored
      // original. Otherwise the timer stops and the background is restored.
      if (Program.m_bXfrmrCharged == true)
      {
        if (!this.timerBlink.Enabled)
        {
          this.timerBlink.Enabled = true;
          fldUpd.lbl.Font = this.fntCreate_status_font(true);

          fldUpd.lbl.ForeColor = System.Drawing.Color.Black;
        }
        else
        {
          if (fldUpd.lbl.BackColor == this.m_OrgStatusBackColor)
          {
            fldUpd.lbl.BackColor = System.Drawing.Color.Yellow;
          }
          else
          {
            fldUpd.lbl.BackColor = this.m_OrgStatusBackColor;
          }
        }
      }
      else
      {
        this.timerBlink.Enabled = false;

        fldUpd.lbl.BackColor = this.m_OrgStatusBackColor;
      }
    }

    /// <summary>
    /// Returns a new bold Tahoma font, 24 points when bLargeFont is true and 16 points otherwise; a
    /// new object is created on each call.
    /// </summary>
    private System.Drawing.Font fntCreate_status_font(bool bLargeFont)
    {
      System.Drawing.Font fntRet;

      if (bLargeFont)
      {
        fntRet = new System.Drawing.Font("Tahoma", 24, System.Drawing.FontStyle.Bold);
      }
      else
      {
        fntRet = new System.Drawing.Font("Tahoma", 16, System.Drawing.FontStyle.Bold);
      }

      return fntRet;
    }
    #endregion


    /// <summary>
    /// Forwards a top-most request. e.m_frm serves only as the control on which SetProp checks
    /// InvokeRequired, while TopMost is set on this form.
    /// </summary>
    private void vSet_TopMost(object obj, FormTopMostEventArgs e)
    {
      this.SetProp(e.m_bValue, 0, eControlProp.FP_TOP_MOST, e.m_frm);
    }

    private void vAdd_test_status(string strText)
    {
      // Test status goes only to the log through clsLog, not to the screen.
      clsLog.vLog(strText);
    }

    private void vRecord_error(eError eErr)
    {
      // Keeps the last error in m_eMeasErr. When a data file object exists, it also stores the
      // error's text and the code negated, so error 7 is recorded as -7.
      this.m_eMeasErr = eErr;
      if (this.m_clsDF != null)
      {
        this.m_clsDF.m_iErrNum = -(int)eErr;
        this.m_clsDF.m_strErrDesc = Program.s_clsErr.strGet_error(eErr);
      }
    }

    /// <summary>
    /// A simple procedure to process the status messages
    /// </summary>
    /// <param name="eStsMsg"></param>
    public void vDisplay_status(eStatusMsgs eStsMsg)
    {
      string strStsMsg;
      // Each message maps to a localized text and a data type: MRD_STATUS_TEST makes the status
      // label blink while the transformer is charged, and MRD_STATUS stops blinking. SM_CLEAR
      // writes an empty status. SM_TEST_BUTTON, SM_MONITOR_TAP_TRANS, SM_DEMAG_COMPLETE and any
      // unlisted value change nothing.
      switch (eStsMsg)
      {
        case eStatusMsgs.SM_CLEAR:
          this.vDisplay_form_data("", eMTODataType.MRD_STATUS);
          break;
        case eStatusMsgs.SM_SETUP_H:
          vAdd_test_status("Starting test, charging.");
          strStsMsg = Program.s_clsLang.strGet_text(eLanguageID.CHARGING);
          this.vDisplay_form_data(strStsMsg, eMTODataType.MRD_STATUS_TEST);
          break;
        case eStatusMsgs.SM_SETUP_X:
          vAdd_test_status("Starting test, charging.");
          strStsMsg = Program.s_clsLang.strGet_text(eLanguageID.CHARGING);
          this.vDisplay_form_data(strStsMsg, eMTODataType.MRD_STATUS_TEST);
          break;
        case eStatusMsgs.SM_TURN_OFF_VICOR:
          strStsMsg = Program.s_clsLang.strGet_text(eLanguageID.TURN_OFF_VICOR);
          this.vDisplay_form_data(strStsMsg, eMTODataType.MRD_STATUS_TEST);
          break;
        case eStatusMsgs.SM_TURN_OFF_TEST_LAMP:
          strStsMsg = Program.s_clsLang.strGet_text(eLanguageID.TURN_OFF_TST_LMP);
          this.vDisplay_form_data(strStsMsg, eMTODataType.MRD_STATUS);
          break;
        case eStatusMsgs.SM_DISCHARGE:
          strStsMsg = Program.s_clsLang.strGet_text(eLanguageID.DISCHARGING);
          this.vDisplay_form_data(strStsMsg, eMTODataType.MRD_STATUS_TEST);
          break;
        case eStatusMsgs.SM_CHARGING:
          vAdd_test_status("Starting test, charging.");
          strStsMsg = Program.s_clsLang.strGet_text(eLanguageID.CHARGING);
          this.vDisplay_form_data(strStsMsg, eMTODataType.MRD_STATUS_TEST);
          break;
        case eStatusMsgs.SM_TESTING:
          vAdd_test_status("Starting test.");
          strStsMsg = Program.s_clsLang.strGet_text(eLanguageID.MEASURING_RESISTANCE);
          this.vDisplay_form_data(strStsMsg, eMTODataType.MRD_STATUS_TEST);
          break;
        case eStatusMsgs.SM_CONNECTING:
          strStsMsg = Program.s_clsLang.strGet_text(eLanguageID.CONNECTING);
          this.vDisplay_form_data(strStsMsg, eMTODataType.MRD_STATUS);
          break;
        case eStatusMsgs.SM_WAITING_FOR_TEST:
          strStsMsg = Program.s_clsLang.strGet_text(eLanguageID.WAITING_FOR_TEST);
          this.vDisplay_form_data(strStsMsg, eMTODataType.MRD_STATUS_TEST);
          break;
        case eStatusMsgs.SM_WAIT_FOR_STABLE:
          vAdd_test_status("Waiting for stabilization.");
          strStsMsg = Program.s_clsLang.strGet_text(eLanguageID.WAIT_FOR_STABLE);
          this.vDisplay_form_data(strStsMsg, eMTODataType.MRD_STATUS_TEST);
          break;
        case eStatusMsgs.SM_TEST_BUTTON:
        case eStatusMsgs.SM_MONITOR_TAP_TRANS:
        case eStatusMsgs.SM_DEMAG_COMPLETE:
          break;
      }
    }

    private void vProcess_keystroke(Keys kKey)
    {
      // Digit keys take effect only outside the testing phase, and they pick a test column only if
      // its H or X header label shows text; arrow keys and F2 are handled in any phase.
      if (!m_bTestingPhase)
      {
        if (kKey == Keys.D1 || kKey == Keys.NumPad1)
        {
          if (this.lblRh.Text != "" || this.lblRx.Text != "")
          {
            this.m_iTestPart = 1;
            this.vHighlight_test_column(1, true, false);
          }
        }
        else if (kKey == Keys.D2 || kKey == Keys.NumPad2)
        {
          if (this.lblRh1.Text != "" || this.lblRx1.Text != "")
          {
            this.m_iTestPart = 2;
            this.vHighlight_test_column(2, true, false);
          }
        }
        else if (kKey == Keys.D3 || kKey == Keys.NumPad3)
        {
          if (this.lblRh2.Text != "" || this.lblRx2.Text != "")
          {
            this.m_iTestPart = 3;
            this.vHighlight_test_column(3, true, false);
          }
        }
      }
      // Right moves focus forward through the six m_ctrlsAvailable slots, wrapping from 5 to 0 and
      // skipping null or disabled entries; if the search comes back to m_iControlNow, focus stays
      // put. Example: from slot 4, with slot 5 disabled and slot 0 enabled, focus goes to slot 0.
      // Nothing moves while a setting change is in progress.
      if (kKey == Keys.Right)
      {
        if (this.m_eSettingChg == eSettingChange.None)
        {
          int iControl = 0;
          int iControlNow = this.m_iControlNow + 1;
          // At most six slots are tried, so the loop ends even when every slot is null or
          // disabled.
          while (iControl < 6)
          {
            if (iControlNow >= 6)
            {
              iControlNow = 0;
            }
            if (iControlNow == this.m_iControlNow)
              return;
            if (this.m_ctrlsAvailable[iControlNow] != null)
            {
              if (this.m_ctrlsAvailable[iControlNow].Enabled)
              {
                this.m_iControlNow = iControlNow;
                this.m_ctrlsAvailable[iControlNow].Focus();
                return;
              }
            }
            iControl++;
            iControlNow++;
          }
        }
      }
      else if (kKey == Keys.Left)
      {
        // Left mirrors Right, stepping down and wrapping from 0 to 5, with the same guard on
        // m_eSettingChg.
        if (this.m_eSettingChg == eSettingChange.None)
        {
          int iControl = 0;
          int iControlNow = this.m_iControlNow - 1;
          while (iControl < 6)
          {
            if (iControlNow < 0)
            {
              iControlNow = 5;
            }
            if (iControlNow == this.m_iControlNow)
              return;
            if (this.m_ctrlsAvailable[iControlNow] != null)
            {
              if (this.m_ctrlsAvailable[iControlNow].Enabled)
              {
                this.m_iControlNow = iControlNow;
                this.m_ctrlsAvailable[iControlNow].Focus();
                return;
              }
            }
            iControl++;
            iControlNow--;
          }
        }
      }
      else if (kKey == Keys.F2)
      {
        // F2 starts a test outside the testing phase and cancels the running test during one.
        if (!m_bTestingPhase)
        {
          vProcess_test_click();
        }
        else
        {
          vProcess_cancel_click();
        }
      }
    }

    private void vProcess_cancel_click()
    {
      // F2 during a test reaches vCancel_test through this method.
      vCancel_test();
    }


  }
}
