/*
 * Runs the test screen's UI-side logic: moving between taps and phases, switching the test button
 * into a save button, showing errors and blinking the status text. SetProp, SetPropText and
 * AddControl can be called from any thread; off the UI thread each one wraps itself in a delegate
 * and re-enters through the form's Invoke. The static vProcess_status is called with the form as
 * its state object and never touches controls directly; it queues InvokeChkRem, InvokeTest,
 * InvokeEnMethod or InvokeDisMethod with BeginInvoke and stops m_tmrStatus when asked.
 * btnRepeat_Click and btnContinue_Click share the tap index fields, m_bSaveResults and the
 * m_bBtnPressInProgress re-entry guard.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MMessageBox;
using GraphCtrl;
using DorroNix;

namespace PelroTo
{
   public partial class frmExtTest : System.Windows.Forms.Form
   { // frmExtTest
      /// <summary>
      /// Passes e.m_bValue on to SetProp with iValue 0, so this form's own TopMost is set; e.m_frm
      /// is used only to decide whether the call must be marshalled to the UI thread.
      /// </summary>
      private void vSet_TopMost (System.Object obj, FormTopMostEventArgs e)
      { // vSet_TopMost
         SetProp(e.m_bValue, 0, eControlProp.FP_TOP_MOST, e.m_frm);
      } // vSet_TopMost

      /// <summary>
      /// Invoke blocks until the UI thread has run the re-entered call, where InvokeRequired is
      /// false and Text is assigned. InvokeRequired is read on ctrl, but the call is marshalled
      /// through this form.
      /// </summary>
      private void SetPropText(string strValue, Control ctrl)
      { // SetPropText
         if (ctrl.InvokeRequired == true)
         { // if
            SetPropTextCallback d = new SetPropTextCallback(SetPropText);
            this.Invoke(d, new object[] {strValue, ctrl});
         } // if
         else
         { // else
            ctrl.Text = strValue;
         } // else
      } // SetPropText

      /// <summary>
      /// A pass sets s_bProcessingStatus on entry and clears it as its last step. The cast on the
      /// next line throws InvalidCastException if the state object is not a frmExtTest.
      /// </summary>
      private static void vProcess_status(Object StatusInfo)
      { // vProcess_status
         s_bProcessingStatus = true;
         frmExtTest oStatus = (frmExtTest) StatusInfo;

         // While the form is closing nothing is queued to it, but the timer-stop check further
         // down still runs.
         if (oStatus.m_bFormClosing == false)
         { // if
            // The remote lamp is only checked while resistance is being measured and all first
            // resistances have arrived.
            if ((oStatus.m_clsMeasRes.m_bMeasureResistance == true) && (oStatus.m_bGotAllFirstResistances == true))
            { // if
               bool bShowTestPage;

               // BeginInvoke only queues InvokeChkRem and does not wait for it, so the flag on the
               // next line is read at once, before the queued check has run. When s_bUseFW is
               // true, m_bRemotePressed is read instead.
               if (Program.s_bUseFW == false)
               { // if
                  oStatus.BeginInvoke(new InvokeDelegate(oStatus.InvokeChkRem));
                  bShowTestPage = oStatus.m_bGotRemTestLampPress;
               } // if
               else
                  bShowTestPage = oStatus.m_bRemotePressed;

               if (bShowTestPage == true)
               { // if
                  // Both press flags are cleared before InvokeTest is queued, so a later tick does
                  // not start a second test for the same press.
                  oStatus.m_bRemotePressed = false;
                  oStatus.m_bGotRemTestLampPress = false;
                  clsLog.vLog("vProcess_status: Got remote lamp press.");

                  // m_bFormClosing is checked again just before queuing, because it may have
                  // changed since the check at the top of this pass.
                  if (oStatus.m_bFormClosing == false)
                     oStatus.BeginInvoke(new InvokeDelegate(oStatus.InvokeTest));
               } // if
            } // if

            // Queues the switch to "save results" only once. There must be no save pending, the
            // code must not be in termination and resistance must be measured, and both the RX and
            // RH fields for the current test parts must be filled. InvokeEnMethod sets
            // m_bSaveResults, so later ticks stop queuing it until Repeat or Continue clears the
            // flag.
            if (oStatus.m_bSaveResults == false && oStatus.m_clsMeasRes.m_bInTerm == false && oStatus.m_clsMeasRes.m_bMeasureResistance == true && oStatus.bIs_field_filled(eResistanceType.RT_RX) == true && oStatus.bIs_field_filled(eResistanceType.RT_RH) == true)
            { // if
               oStatus.BeginInvoke(new InvokeDelegate(oStatus.InvokeEnMethod));
            } // if

            // In setup or termination the test, repeat and continue buttons are disabled again on
            // every tick.
            if (oStatus.m_clsMeasRes.m_bInSetup == true || oStatus.m_clsMeasRes.m_bInTerm == true)
            { // if
               oStatus.BeginInvoke(new InvokeDelegate(oStatus.InvokeDisMethod));
            } // if
         } // if

         // A stop request is held off while the transformer is still charged.
         // Change(Timeout.Infinite, Timeout.Infinite) stops further callbacks without disposing
         // the timer, and m_bTimerStopped records that it happened.
         if (oStatus.m_bStopTimer == true && Program.m_bXfrmrCharged == false)
         { // if
            oStatus.m_tmrStatus.Change(Timeout.Infinite, Timeout.Infinite);
            oStatus.m_bTimerStopped = true;
         } // if

         s_bProcessingStatus = false;
      } // vProcess_status

      /// <summary>
      /// Maps the test part number 1–3 to a slot in m_bFieldHasData: slots 0–2 for H and 3–5 for X.
      /// For example, m_iTestPartX 2 with a non-empty m_strXWinding1 returns m_bFieldHasData[4].
      /// The result stays true for an empty winding name, for a part number outside 1–3 and for any
      /// other eRT, so a winding that is not in use never holds back the save.
      /// </summary>
      private bool bIs_field_filled(eResistanceType eRT)
      { // bIs_field_filled
         bool bField = true;

         if (eRT == eResistanceType.RT_RH)
         { // if
            if (m_iTestPartH == 1)
            { // if
               if (m_clsCF.m_strHWinding != "")
                  bField = m_bFieldHasData[0];
            } // if
            else if (m_iTestPartH == 2)
            { // else if
               if (m_clsCF.m_strHWinding1 != "")
                  bField = m_bFieldHasData[1];
            } // else if
            else if (m_iTestPartH == 3)
            { // else if
               if (m_clsCF.m_strHWinding2 != "")
                  bField = m_bFieldHasData[2];
            } // else if
         } // if
         else if (eRT == eResistanceType.RT_RX)
         { // else 
            if (m_iTestPartX == 1)
            { // if
               if (m_clsCF.m_strXWinding != "")
                  bField = m_bFieldHasData[3];
            } // if
            else if (m_iTestPartX == 2)
            { // else if
               if (m_clsCF.m_strXWinding1 != "")
                  bField = m_bFieldHasData[4];
            } // else if
            else if (m_iTestPartX == 3)
            { // else if
               if (m_clsCF.m_strXWinding2 != "")
                  bField = m_bFieldHasData[5];
            } // else if
         } // else

         return bField;
      } // bIs_field_filled

      /// <summary>
      /// Runs on the UI thread after vProcess_status queues it. The bool result of the check is
      /// discarded.
      /// </summary>
      private void InvokeChkRem()
      { // InvokeChkRem
         bIs_remote_lamp_pressed();
      } // InvokeChkRem

      public void InvokeTest()
      { // InvokeTest
         vProcess_test_click();
      } // InvokeTest
      /// <summary>
      /// m_bSaveResults is checked again because several status ticks can queue this before the
      /// first one runs; only the first queued call changes the button.
      /// </summary>
      public void InvokeEnMethod()
      { // InvokeEnMethod
         if (m_bSaveResults == false)
         { // if
            FieldToUpdate uField;

            m_bSaveResults = true;

            uField = new FieldToUpdate();
            uField.btn = btnTest;

            // With a remote present, btnTest shows the "press remote to save" text and is disabled
            // and unfocused, so saving comes from the remote. Without one it shows "save results"
            // and is enabled and focused once all first resistances are in. SetProp may still
            // refuse the enable while m_bTestStarted is true.
            if (Program.s_clsIO.m_b250HaveRemote == true)
            { // if
               SetText(Program.s_clsLang.strGet_text(eLanguageID.PRESS_REMOTE_TO_SAVE), eMTODataType.MRD_TEST_BUTTON, uField);
               SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);
               SetProp(false, 0, eControlProp.FP_FOCUS, btnTest);
            } // if
            else
            { // else
               SetText(Program.s_clsLang.strGet_text(eLanguageID.SAVE_RESULTS), eMTODataType.MRD_TEST_BUTTON, uField);

               if (m_bGotAllFirstResistances == true)
               { // if
                  SetProp(true, 0, eControlProp.FP_ENABLE, btnTest);
                  SetProp(true, 0, eControlProp.FP_FOCUS, btnTest);
               } // if
            } // else
         } // if
      } // InvokeEnMethod

      /// <summary>
      /// iValue 0 makes SetProp assign Enabled even if the button is already disabled. The btnTest
      /// rule that blocks enabling does not apply to disabling.
      /// </summary>
      public void InvokeDisMethod()
      { // InvokeDisMethod
         SetProp(false, 0, eControlProp.FP_ENABLE, btnTest);

         SetProp(false, 0, eControlProp.FP_ENABLE, btnRepeat);

         SetProp(false, 0, eControlProp.FP_ENABLE, btnContinue);

      } // InvokeDisMethod

      /// <summary>
      /// After marshalling the same way as SetPropText, the call switches on eProperty, and iValue
      /// means something different for each property. For FP_ENABLE and FP_FOCUS, 1 means "skip if
      /// already in that state"; FP_ENABLE also uses 2 for "flag only". FP_BACKCOLOR uses it to
      /// choose a colour, FP_LEFT and FP_TOP take it as the coordinate, FP_TOP_MOST uses it to
      /// choose the target, and FP_IMAGE uses it to choose the bitmap style. A property without a
      /// case does nothing.
      /// </summary>
      public void SetProp(bool bSet, int iValue, eControlProp eProperty, Control ctrl)
      { // SetProp
         if (ctrl.InvokeRequired == true)
         { // if
            SetPropCallback d = new SetPropCallback(SetProp);
            this.Invoke(d, new object[] {bSet, iValue, eProperty, ctrl});
         } // if
         else
         { // else
            bool bSetProperty;

            switch (eProperty)
            { // switch
               case eControlProp.FP_ENABLE:
                  {
                     // With iValue 2 only m_bBB4MButtonEnabled is recorded and the control is left
                     // untouched; the break leaves the switch.
                     if (iValue == 2) /* BB4M Only Cancel Test Button Enabled */
                     { // if
                        m_bBB4MButtonEnabled = bSet;
                        break;
                     } // if

                     // btnTest is not re-enabled while m_bTestStarted is true; disabling is always
                     // allowed.
                     if ((ctrl == btnTest) && (bSet == true) && (m_bTestStarted == true))
                        bSetProperty = false;
                     else
                        bSetProperty = true;

                     // With iValue 1 the assignment is skipped when the control is already in the
                     // requested state. The back colour and BB4M flag updates below are then
                     // skipped too.
                     if (iValue == 1)
                     { // if
                        if ((bSet == true) && (ctrl.Enabled == true))
                           bSetProperty = false;
                        else if ((bSet == false) && (ctrl.Enabled == false))
                           bSetProperty = false;
                     } // if

                     if (bSetProperty == true)
                     { // if
                        ctrl.Enabled = bSet;

                        // btnCancelTest turns Red when enabled and Salmon when disabled. An enable
                        // change on btnDisableBB4M is mirrored in m_bBB4MButtonEnabled, the same
                        // flag the iValue 2 path sets.
                        if (ctrl == btnCancelTest)
                        { // if
                           if (bSet == true)
                              ctrl.BackColor = Color.Red;
                           else
                              ctrl.BackColor = Color.Salmon;
                        } // if
                        else if (ctrl == btnDisableBB4M)
                           m_bBB4MButtonEnabled = bSet;
                     } // if

                     break;
                  } // FP_ENABLE
               case eControlProp.FP_BACKCOLOR:
                  {
                     // bSet true with iValue 0 gives c_ActiveColor, and any other iValue gives
                     // c_ActiveColorSettled. bSet false always restores m_OrgTextBackColor,
                     // whatever iValue is.
                     if (bSet == true)
                     { // if
                        if (iValue == 0)
                           ctrl.BackColor = c_ActiveColor;
                        else
                           ctrl.BackColor = c_ActiveColorSettled;
                     } // if
                     else
                        ctrl.BackColor = m_OrgTextBackColor;

                     break;
                  } // FP_BACKCOLOR
               case eControlProp.FP_VISIBLE:
                  {
                     ctrl.Visible = bSet;

                     break;
                  } // FP_VISIBLE
               case eControlProp.FP_LEFT:
                  {
                     // iValue is the pixel position here and bSet is ignored; FP_TOP works the
                     // same way.
                     ctrl.Left = iValue;

                     break;
                  } // FP_LEFT
               case eControlProp.FP_TOP:
                  {
                     ctrl.Top = iValue;

                     break;
                  } // FP_TOP
               case eControlProp.FP_FOCUS:
                  {
                     // bSet true focuses ctrl and remembers it in m_ctrlFocused. bSet false clears
                     // ActiveControl only when ctrl itself holds focus, so focus held by another
                     // control is left alone. m_ctrlFocused is not cleared on false.
                     bSetProperty = true;

                     if (iValue == 1)
                     { // if
                        if ((bSet == true) && (ctrl.Focused == true))
                           bSetProperty = false;
                        else if ((bSet == false) && (ctrl.Focused == false))
                           bSetProperty = false;
                     } // if

                     if (bSetProperty == true)
                     { // if
                        if (bSet == true)
                        { // if
                           ctrl.Focus();
                           m_ctrlFocused = ctrl;
                        } // if
                        else if (ctrl.Focused == true)
                           this.ActiveControl = null;
                     } // if

                     break;
                  } // FP_FOCUS
               case eControlProp.FP_BACKCOLOR_SETTLED:
                  {
                     if (bSet == true)
                        ctrl.BackColor = c_RSettledColor;
                     else
                        ctrl.BackColor = m_OrgTextBackColor;

                     break;
                  } // FP_BACKCOLOR_SETTLED
               case eControlProp.FP_TOP_MOST:
                  {
                     // iValue 0 sets this form's TopMost, 1 hands ctrl to vForce_topmost, and any
                     // other value does nothing.
                     if (iValue == 0)
                        this.TopMost = bSet;
                     else if (iValue == 1)
                        Program.s_clsEnv.vForce_topmost(ctrl);

                     break;
                  } // FP_TOP_MOST
               case eControlProp.FP_FORM_ACTIVATE:
                  {
                     Form frmCtrl;
                     // The cast throws InvalidCastException if ctrl is not a Form.
                     frmCtrl = (Form) ctrl;

                     frmCtrl.Activate();
                     break;
                  } // FP_FORM_ACTIVATE
               case eControlProp.FP_REMOTE_LIGHT_TIMER:
                  {
                     // bSet true starts tmrRemLampErr and false stops it. ctrl serves only for the
                     // marshalling check.
                     if (bSet == true)
                     { // if
                        tmrRemLampErr.Enabled = true;
                        tmrRemLampErr.Start();
                     } // if
                     else
                     { // else
                        tmrRemLampErr.Enabled = false;
                        tmrRemLampErr.Stop();
                     } // else

                     break;
                  } // FP_REMOTE_LIGHT_TIMER
               case eControlProp.FP_BRING_TO_FRONT:
                  {
                     ctrl.BringToFront();
                     break;
                  } // case eControlProp.FP_BRING_TO_FRONT:
               case eControlProp.FP_IMAGE:
                  {
                     // ctrl must be a PictureBox or the cast throws. bSet picks checked or
                     // unchecked, iValue 4 picks the enabled style and 5 the disabled style, and
                     // Enabled is set to match. Any other iValue leaves the image as it is.
                     if (bSet == true)
                     { // if
                        if (iValue == 4)
                        { // if
                           ((PictureBox) ctrl).Load("MTOImage\\checked_checkbox.bmp");
                           ctrl.Enabled = true;
                        } // if
                        else if (iValue == 5)
                        { // else if
                           ((PictureBox) ctrl).Load("MTOImage\\disabled_checked_checkbox.bmp");
                           ctrl.Enabled = false;
                        } // else if
                     } // if
                     else
                     { // else
                        if (iValue == 4)
                        { // if
                           ((PictureBox) ctrl).Load("MTOImage\\unchecked_checkbox.bmp");
                           ctrl.Enabled = true;
                        } // if
                        else if (iValue == 5)
                        { // else if
                           ((PictureBox) ctrl).Load("MTOImage\\disabled_unchecked_checkbox.bmp");
                           ctrl.Enabled = false;
                        } // else if
                     } // else
                     break;
                  } // case eControlProp.FP_IMAGE
            } // switch
         } // else
      } // SetProp

      /// <summary>
      /// InvokeRequired is read on the target form frm, but the call is marshalled through this
      /// form; ctrl is then added to frm.Controls.
      /// </summary>
      public void AddControl(frmExtTest frm, Control ctrl)
      { // AddControl
         if (frm.InvokeRequired == true)
         { // if
            AddControlCallback d = new AddControlCallback(AddControl);
            this.Invoke(d, new object[] {frm, ctrl});
         } // if
         else
         { // else
            frm.Controls.Add(ctrl);
         } // else
      } // AddControl

      /// <summary>
      /// While the transformer is charged, the first call turns timerBlink on and sets the label
      /// text to black. Each later call flips the background between yellow and
      /// m_OrgStatusBackColor, so repeated calls make it blink. Once it is no longer charged, the
      /// timer is stopped and the original background is restored.
      /// </summary>
      private void vBlink_status_field(string text, FieldToUpdate fldUpd)
      { // vBlink_status_field
         if (Program.m_bXfrmrCharged == true)
         { // if
            if (timerBlink.Enabled == false)
            { // if
               timerBlink.Enabled = true;
               fldUpd.lbl.ForeColor = Color.Black;
            } // if
            else
            { // else
               if (fldUpd.lbl.BackColor == m_OrgStatusBackColor)
                  fldUpd.lbl.BackColor = Color.Yellow;
               else
                  fldUpd.lbl.BackColor = m_OrgStatusBackColor;
            } // else
         } // if
         else
         { // else
            timerBlink.Enabled = false;
            fldUpd.lbl.BackColor = m_OrgStatusBackColor;
         } // else
      } // vBlink_status_field

      private void vDisplay_error(eError eErr, bool bUseMsgBox)
      { // vDisplay_error
         // If the error table has no text for eErr, the fallback is the localized "Error" word
         // plus the numeric code, for example "<Error text>: 17".
         string strError = Program.s_clsErr.strGet_error(eErr);

         if (strError == "")
            strError = Program.s_clsLang.strGet_text(eLanguageID.ERROR) + ": " + ((int) eErr).ToString();

         // A modal box is shown when bUseMsgBox is true; otherwise the text goes to the form as
         // MRD_ERROR data. A lost Ethernet link also logs the I/O layer's Error text after the box
         // closes.
         if (bUseMsgBox == true)
         { // if
            Program.eShowMsgBox(strError, eMBMsgType.ERROR, eMBButtons.OK);

            if (eErr == eError.ERR_ETHERNET_NO_LINK)
            { // 
               clsLog.vLog("ERROR: " + eErr.ToString() + ", Response: " + Program.s_clsIO.Error);
            } //
         } // if
         else
            vDisplay_form_data(strError, eMTODataType.MRD_ERROR);
      } // vDisplay_error

      /// <summary>
      /// Reads the channel 2 positive voltage about every 250 ms for a little over two seconds and
      /// blocks the calling thread meanwhile. Each reading, or the error from it, is added to the
      /// test status with three decimals using Program.s_nfiUS. The do-while always reads at least
      /// once.
      /// </summary>
      private void vDelay_read_volt()
      { // vDelay_read_volt
         DateTime dtStart = DateTime.Now;
         uint uiTimeDiff;

         do
         { // do
            double dDCVolt;
            eError eErr;

            eErr = Program.clsRW.iRead_pos_volt_ch2(out dDCVolt);

            if (eErr == eError.ERR_NONE)
               vAdd_test_status("Pos Volt: " + dDCVolt.ToString("N3", Program.s_nfiUS));
            else
               vAdd_test_status("Error reading Pos Volt: " + eErr.ToString());

            System.Threading.Thread.Sleep(250);

            // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds; the loop ends
            // once more than 2000 ms have passed since dtStart.
            uiTimeDiff = (uint) ((DateTime.Now.Ticks - dtStart.Ticks) / (long) 10000);
         } //
         while (uiTimeDiff <= 2000);
      } // vDelay_read_volt

      /// <summary>
      /// 'X' is checked first, so a string containing both letters, such as "H1X1", gives MRD_RX.
      /// The match is case-sensitive, so a lower-case 'x' or 'h' gives MRD_NONE.
      /// </summary>
      private eMTODataType eGet_data_type(string strConnection)
      { // eGet_data_type
         if (strConnection.IndexOf('X') >= 0)
            return eMTODataType.MRD_RX;
         else if (strConnection.IndexOf('H') >= 0)
            return eMTODataType.MRD_RH;
         else
            return eMTODataType.MRD_NONE;
      } // eGet_data_type

      /// <summary>
      /// m_bBtnPressInProgress makes a click that arrives while this handler is still running be
      /// logged and ignored. Repeat moves the tap index opposite to Continue: down when
      /// m_eTapTestDir is TTD_REVERSE and up when it is TTD_FORWARD.
      /// </summary>
      private void btnRepeat_Click(System.Object sender, System.EventArgs e)
      { // btnRepeat_Click
         bool bUpdateTaps = true;
         eTapTestDir eShift;
         string strMsg;
         MMessageBox.eMBResults eUserRet = eMBResults.YES;

         if (m_bBtnPressInProgress == false)
         { // if
            m_bBtnPressInProgress = true;

            Program.m_bCancelTest = false;

            vReset_blinking_field();

            // Marks a repeat in progress, re-enables Continue and lets bCheck_to_save_results run
            // before any index changes; its result is ignored. Clearing m_bSaveResults lets
            // vProcess_status queue InvokeEnMethod again once the fields are filled.
            m_stRepeatInfo.bRepeating = true;
            m_bGoingToNextTap = false;
            btnContinue.Enabled = true;
            bCheck_to_save_results();

            m_bNextPrev = true;
            m_bPrevBtn = true;
            m_bSaveResults = false;

            if (m_eTapTestDir == eTapTestDir.TTD_REVERSE)
            { // if
               eShift = eTapTestDir.TTD_REVERSE;

               // At index 0 there is no lower tap, so this is a phase boundary. A charged
               // transformer asks the user whether to change phases; an uncharged one goes ahead
               // as if the answer were yes.
               if (m_iTapIndex - 1 < 0)
               { // if
                  if (Program.m_bXfrmrCharged == true)
                  { // if
                     strMsg = Program.s_clsLang.strGet_text(eLanguageID.ABOUT_TO_CHANGE_PHASES) + "\n" + Program.s_clsLang.strGet_text(eLanguageID.STAY_ON_CURRENT_PHASE);

                     eUserRet = Program.eShowMsgBox(strMsg, eMBMsgType.CONFIRM, eMBButtons.YES_NO);
                  } // if
                  else
                     eUserRet = MMessageBox.eMBResults.YES;

                  if (eUserRet == eMBResults.YES)
                  { // if
                     // On yes, the setup is recorded, the part moves to the previous or next
                     // winding, and the index restarts at 0 with next tap 1. Tap data is not
                     // shifted because discharge or the jumper message follows. m_clsaTapData[1]
                     // is read, so at least two taps are needed.
                     m_clsTestSetup.vAdd();
                     iGet_next_test_part_prev_next(ref m_iTestPartH, ref m_iTestPartX);

                     m_iTapIndex = 0;
                     m_eTapTestDir = eTapTestDir.TTD_REVERSE;
                     m_bTapDirAlreadyChanged = true;
                     m_iNextTapIndex = m_iTapIndex + 1;
                     m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                     m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                     // TS_LAST is kept so the final test state is not overwritten by TS_NEXT_TEST.
                     if (m_etsTestState != eTestState.TS_LAST)
                        m_etsTestState = eTestState.TS_NEXT_TEST;
                     bUpdateTaps = false;

                     if (Program.m_bXfrmrCharged == true)
                        vDischarge_only_taps();
                     else
                        vDisplay_jumper_msgbox(m_iTestPartH, m_iTestPartX);
                  } // if
                  else
                  { // else
                     // On no, the code stays on the current phase. next=0 and index=1 feed the
                     // transition message (tap 1 to tap 0); then the decrement leaves index 0 and
                     // next 1.
                     bUpdateTaps = false;
                     m_iNextTapIndex = 0;
                     m_iTapIndex = m_iNextTapIndex + 1;

                     if (Program.m_bXfrmrCharged == true)
                     { // if
                        m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                        m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                        m_strFromTap = m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc;
                        m_strToTap = m_strNextTapDesc;
                        vDisplay_status(eStatusMsgs.SM_MONITOR_TAP_TRANS);
                     } // if

                     m_iTapIndex--;
                     m_iNextTapIndex = m_iTapIndex + 1;
                  } // else
               } // if
               else
               { // else
                  // Within a phase, for example index 3: next becomes 2, a charged transformer
                  // shows the 3→2 transition, and index drops to 2. m_iNextTapIndex then equals
                  // m_iTapIndex.
                  m_iNextTapIndex = m_iTapIndex - 1;

                  if (Program.m_bXfrmrCharged == true)
                  { // if
                     m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                     m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                     m_strFromTap = m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc;
                     m_strToTap = m_strNextTapDesc;
                     vDisplay_status(eStatusMsgs.SM_MONITOR_TAP_TRANS);
                  } // if

                  m_iTapIndex--;
               } // else
            } // if
            else
            { // else
               eShift = eTapTestDir.TTD_FORWARD;

               // In this direction the boundary is the last tap, m_iNumTaps - 1.
               if (m_iTapIndex + 1 >= m_clsCF.m_iNumTaps)
               { // if
                  if (Program.m_bXfrmrCharged == true)
                  { // if
                     strMsg = Program.s_clsLang.strGet_text(eLanguageID.ABOUT_TO_CHANGE_PHASES) + "\n" + Program.s_clsLang.strGet_text(eLanguageID.STAY_ON_CURRENT_PHASE);

                     eUserRet = Program.eShowMsgBox(strMsg, eMBMsgType.CONFIRM, eMBButtons.YES_NO);
                  } // if
                  else
                     eUserRet = MMessageBox.eMBResults.YES;

                  if (eUserRet == eMBResults.YES)
                  { // if
                     // On yes, the index restarts at the last tap with next at last-1, the
                     // direction is TTD_FORWARD, and discharge or the jumper message follows.
                     m_clsTestSetup.vAdd();
                     iGet_next_test_part_prev_next(ref m_iTestPartH, ref m_iTestPartX);

                     m_iTapIndex = m_clsCF.m_iNumTaps - 1;
                     m_eTapTestDir = eTapTestDir.TTD_FORWARD;
                     m_bTapDirAlreadyChanged = true;

                     m_iNextTapIndex = m_iTapIndex - 1;
                     m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                     m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                     if (m_etsTestState != eTestState.TS_LAST)
                        m_etsTestState = eTestState.TS_NEXT_TEST;
                     bUpdateTaps = false;

                     if (Program.m_bXfrmrCharged == true)
                        vDischarge_only_taps();
                     else
                        vDisplay_jumper_msgbox(m_iTestPartH, m_iTestPartX);
                  } // if
                  else
                  { // else
                     // On no, with m_iNumTaps 5: next=4 and index=3 give a 3→4 transition message,
                     // then index becomes 4, the same as next.
                     bUpdateTaps = false;

                     m_iNextTapIndex = m_clsCF.m_iNumTaps - 1;
                     m_iTapIndex = m_iNextTapIndex - 1;

                     if (Program.m_bXfrmrCharged == true)
                     { // if
                        m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                        m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                        m_strFromTap = m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc;
                        m_strToTap = m_strNextTapDesc;
                        vDisplay_status(eStatusMsgs.SM_MONITOR_TAP_TRANS);
                     } // if

                     m_iTapIndex++;
                  } // else
               } // if
               else
               { // else
                  // Within a phase, for example index 1: next becomes 2, a charged transformer
                  // shows the 1→2 transition, and index becomes 2.
                  m_iNextTapIndex = m_iTapIndex + 1;

                  if (Program.m_bXfrmrCharged == true)
                  { // if
                     m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                     m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                     m_strFromTap = m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc;
                     m_strToTap = m_strNextTapDesc;
                     vDisplay_status(eStatusMsgs.SM_MONITOR_TAP_TRANS);
                  } // if

                  m_iTapIndex++;
               } // else
            } // else

            // Runs for every outcome. The tap grid is only shifted in eShift's direction and
            // redrawn when the index moved within a phase; boundary cases leave bUpdateTaps false.
            vReset_active_text_fields(false);

            if (bUpdateTaps == true)
            { // if
               vShift_tap_data(eShift, false);
               vDisplay_tap_data(m_iTapIndex);
            } // if

            vHighlight_test_column();

            m_bPrevBtn = false;
            m_bBtnPressInProgress = false;

            // Repeat is disabled at index 0 unless the transformer is three-phase with taps,
            // whatever m_eTapTestDir is.
            if ((bIs_three_phase_with_taps() == false) && m_iTapIndex == 0)
               SetProp(false, 0, eControlProp.FP_ENABLE, btnRepeat);
         } // if
         else
            clsLog.vLog("Got a second click.");

      } // btnRepeat_Click

      /// <summary>
      /// Same guard and layout as btnRepeat_Click, with the index moving the other way: up in
      /// TTD_REVERSE and down in TTD_FORWARD. At a phase boundary, iGet_next_test_part is used
      /// unless m_b2WindingsAtOnce is set, and the direction is flipped.
      /// </summary>
      private void btnContinue_Click(System.Object sender, System.EventArgs e)
      { // btnContinue_Click
         bool bUpdateTaps = true;
         string strMsg;
         MMessageBox.eMBResults eUserRet = eMBResults.YES;

         if (m_bBtnPressInProgress == false)
         { // if
            m_bBtnPressInProgress = true;

            Program.m_bCancelTest = false;

            vReset_blinking_field();

            m_bGoingToNextTap = true;
            btnRepeat.Enabled = true;
            bCheck_to_save_results();

            m_bSaveResults = false;

            m_bNextPrev = true;

            if (m_eTapTestDir == eTapTestDir.TTD_REVERSE)
            { // if
               // Boundary at the last tap. A charged transformer asks; otherwise yes is assumed.
               if (m_iTapIndex + 1 >= m_clsCF.m_iNumTaps)
               { // if
                  if (Program.m_bXfrmrCharged == true)
                  { // if
                     strMsg = Program.s_clsLang.strGet_text(eLanguageID.ABOUT_TO_CHANGE_PHASES) + "\n" + Program.s_clsLang.strGet_text(eLanguageID.STAY_ON_CURRENT_PHASE);

                     eUserRet = Program.eShowMsgBox(strMsg, eMBMsgType.CONFIRM, eMBButtons.YES_NO);
                  } // if
                  else
                     eUserRet = eMBResults.YES;

                  if (eUserRet == eMBResults.YES)
                  { // if
                     // On yes, the index restarts at the last tap, next is set to last-1, the
                     // direction becomes TTD_REVERSE, and discharge or the jumper message follows.
                     m_clsTestSetup.vAdd();

                     if (m_b2WindingsAtOnce == false)
                        iGet_next_test_part(ref m_iTestPartH, ref m_iTestPartX);
                     else
                        iGet_next_test_part_prev_next(ref m_iTestPartH, ref m_iTestPartX);

                     m_iTapIndex = m_clsCF.m_iNumTaps - 1;
                     m_eTapTestDir = eTapTestDir.TTD_REVERSE;
                     m_bTapDirAlreadyChanged = true;

                     m_iNextTapIndex = m_iTapIndex - 1;
                     m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                     m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                     if (m_etsTestState != eTestState.TS_LAST)
                        m_etsTestState = eTestState.TS_NEXT_TEST;
                     bUpdateTaps = false;

                     if (Program.m_bXfrmrCharged == true)
                        vDischarge_only_taps();
                     else
                        vDisplay_jumper_msgbox(m_iTestPartH, m_iTestPartX);
                  } // if
                  else
                  { // else
                     // On no, with m_iNumTaps 5: next=4 and index=3 give a 3→4 message, then index
                     // becomes 4 and next becomes 5, one past the last tap.
                     bUpdateTaps = false;

                     m_iNextTapIndex = m_clsCF.m_iNumTaps - 1;
                     m_iTapIndex = m_iNextTapIndex - 1;

                     if (Program.m_bXfrmrCharged == true)
                     { // if
                        m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                        m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                        m_strFromTap = m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc;
                        m_strToTap = m_strNextTapDesc;
                        vDisplay_status(eStatusMsgs.SM_MONITOR_TAP_TRANS);
                     } // if

                     m_iTapIndex++;
                     m_iNextTapIndex = m_iTapIndex + 1;
                  } // else
               } // if
               else
               { // else
                  // Within a phase, for example index 2: a charged transformer shows the 2→3
                  // transition, then index becomes 3 and next becomes 4.
                  m_iNextTapIndex = m_iTapIndex + 1;

                  if (Program.m_bXfrmrCharged == true)
                  { // if
                     m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                     m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                     m_strFromTap = m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc;
                     m_strToTap = m_strNextTapDesc;
                     vDisplay_status(eStatusMsgs.SM_MONITOR_TAP_TRANS);
                  } // if

                  m_iTapIndex++;
                  m_iNextTapIndex = m_iTapIndex + 1;
               } // else
            } // if
            else
            { // else
               // In TTD_FORWARD, index 0 is the boundary.
               if (m_iTapIndex - 1 < 0)
               { // if
                  if (Program.m_bXfrmrCharged == true)
                  { // if
                     strMsg = Program.s_clsLang.strGet_text(eLanguageID.ABOUT_TO_CHANGE_PHASES) + "\n" + Program.s_clsLang.strGet_text(eLanguageID.STAY_ON_CURRENT_PHASE);

                     eUserRet = Program.eShowMsgBox(strMsg, eMBMsgType.CONFIRM, eMBButtons.YES_NO);
                  } // if
                  else
                     eUserRet = eMBResults.YES;

                  if (eUserRet == eMBResults.YES)
                  { // if
                     m_clsTestSetup.vAdd();

                     if (m_b2WindingsAtOnce == false)
                        iGet_next_test_part(ref m_iTestPartH, ref m_iTestPartX);
                     else
                        iGet_next_test_part_prev_next(ref m_iTestPartH, ref m_iTestPartX);

                     // On yes, the index restarts at 0 with next 1 and the direction becomes
                     // TTD_FORWARD; at least two taps are needed for m_clsaTapData[1].
                     m_iTapIndex = 0;
                     m_eTapTestDir = eTapTestDir.TTD_FORWARD;
                     m_bTapDirAlreadyChanged = true;

                     m_iNextTapIndex = m_iTapIndex + 1;
                     m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                     m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                     if (m_etsTestState != eTestState.TS_LAST)
                        m_etsTestState = eTestState.TS_NEXT_TEST;
                     bUpdateTaps = false;

                     if (Program.m_bXfrmrCharged == true)
                        vDischarge_only_taps();
                     else
                        vDisplay_jumper_msgbox(m_iTestPartH, m_iTestPartX);
                  } // if
                  else
                  { // else
                     // On no: next=0 and index=1 give a 1→0 message, then index becomes 0 and next
                     // becomes 1.
                     bUpdateTaps = false;
                     m_iNextTapIndex = 0;
                     m_iTapIndex = m_iNextTapIndex + 1;

                     if (Program.m_bXfrmrCharged == true)
                     { // if
                        m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                        m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                        m_strFromTap = m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc;
                        m_strToTap = m_strNextTapDesc;
                        vDisplay_status(eStatusMsgs.SM_MONITOR_TAP_TRANS);
                     } // if

                     m_iTapIndex--;
                     m_iNextTapIndex = m_iTapIndex + 1;
                  } // else
               } // if
               else
               { // else
                  // Within a phase, for example index 3: a charged transformer shows the 3→2
                  // transition, then index becomes 2, equal to next.
                  m_iNextTapIndex = m_iTapIndex - 1;

                  if (Program.m_bXfrmrCharged == true)
                  { // if
                     m_iNextTap = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_iTap;
                     m_strNextTapDesc = m_clsDF.m_clsaTapData[m_iNextTapIndex].m_strTapDesc;
                     m_strFromTap = m_clsDF.m_clsaTapData[m_iTapIndex].m_strTapDesc;
                     m_strToTap = m_strNextTapDesc;
                     vDisplay_status(eStatusMsgs.SM_MONITOR_TAP_TRANS);
                  } // if

                  m_iTapIndex--;
               } // else
            } // else

            // Skipped when the user chose to stay on the phase. In that case fields are not reset
            // and the tap grid is not redrawn, although the indices were already moved. When the
            // grid is shifted it uses m_eTapTestDir, which is unchanged because shifting only
            // happens away from a boundary.
            if (eUserRet == eMBResults.YES)
            { // if
               vReset_active_text_fields(false);

               if (bUpdateTaps == true)
               { // if
                  vShift_tap_data(m_eTapTestDir, false);
                  vDisplay_tap_data(m_iTapIndex);
               } // if

               vHighlight_test_column();
            } // if
            m_bBtnPressInProgress = false;

            // Continue is disabled at the last tap unless the transformer is three-phase with
            // taps.
            if ((bIs_three_phase_with_taps() == false) && m_iTapIndex == m_clsCF.m_iNumTaps - 1)
               SetProp(false, 0, eControlProp.FP_ENABLE, btnContinue);
         } // if
         else
            clsLog.vLog("Got a second click.");

      } // btnContinue_Click

      /// <summary>
      /// A red status label means an error is showing. It is redrawn as MRD_ERROR and the
      /// alternation below is skipped.
      /// </summary>
      private void timerBlink_Tick(object sender, System.EventArgs e)
      { // timerBlink_Tick
         string strText;

         if (lblStatus.ForeColor == Color.Red)
         { // if
            vDisplay_form_data(lblStatus.Text, eMTODataType.MRD_ERROR);
            return;
         } // if

         // On the first tap of a phase with more than one tap and auto data record on, the status
         // alternates: the measuring text for 2 s, then the auto-data-record-disabled text for 4
         // s. For example, measuring at 0 s, the disabled text from the first tick at or after 2
         // s, and measuring again from the first tick at or after 6 s.
         if ((m_eStatusMsgState == eStatusMsgs.SM_TESTING || m_eStatusMsgState == eStatusMsgs.SM_AUTO_DATA_RECORD_DISABLED)
            && m_clsCF.m_iNumTaps > 1 && Program.s_clsCfg.m_bAutoDataRec == true && m_bFirstTapOfPhase == true)
         { // if
            // DateTime.MinValue marks "not started". The first tick shows the measuring text and
            // starts the clock.
            if (m_dtAltMeasResisAutoDataRecord == DateTime.MinValue)
            { // if
               strText = m_strMeasResisStsMsg;
               m_dtAltMeasResisAutoDataRecord = DateTime.Now;
               m_eStatusMsgState = eStatusMsgs.SM_TESTING;
            } // if
            else
            { // else
               uint uiTimeDiff;

               // Ticks are divided by 10000 to get milliseconds since the last switch.
               uiTimeDiff = (uint) ((DateTime.Now.Ticks - m_dtAltMeasResisAutoDataRecord.Ticks) / (long) 10000);

               if (m_eStatusMsgState == eStatusMsgs.SM_TESTING && uiTimeDiff >= 2000)
               { // if
                  strText = m_strAutoDataRecordDisabled;
                  m_dtAltMeasResisAutoDataRecord = DateTime.Now;
                  m_eStatusMsgState = eStatusMsgs.SM_AUTO_DATA_RECORD_DISABLED;
               } // if
               else if (m_eStatusMsgState == eStatusMsgs.SM_AUTO_DATA_RECORD_DISABLED && uiTimeDiff >= 4000)
               { // else if
                  strText = m_strMeasResisStsMsg;
                  m_dtAltMeasResisAutoDataRecord = DateTime.Now;
                  m_eStatusMsgState = eStatusMsgs.SM_TESTING;
               } // else
               else
                  strText = lblStatus.Text;
            } // else
         } // if
         else
            strText = lblStatus.Text;

         // Called on every tick even when the text has not changed, so the current status is
         // redrawn as MRD_STATUS_TEST.
         vDisplay_form_data(strText, eMTODataType.MRD_STATUS_TEST);
      } // timerBlink_Tick
   } // frmExtTest
} // namespace
