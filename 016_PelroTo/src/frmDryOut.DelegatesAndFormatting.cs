using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using DorroNix;
using GraphCtrl;
using System.Drawing.Imaging;



namespace PelroTo
{
	public partial class frmDryOut : System.Windows.Forms.Form
	{
        private struct FieldToUpdate
        {
            public TextBox txtbx;
            public TextBox txtbx1;
            public Button btn;
            public Label lbl;
        };
        public delegate void InvokeDelegate();

        public delegate void MTODataHandler(object Hardware, MTODataEventArgs MTOData);

        private delegate void AddControlCallback(frmDryOut frm, Control ctrl);

        private delegate void SetPropCallback(bool bSet, int iValue, eControlProp eProperty, Control ctrl);

        private delegate void SetPropTextCallback(string strValue, Control ctrl);

        private delegate void SetTextCallback(string text, eMTODataType eDataType, FieldToUpdate fldUpd);

        private enum eCtrlsAvailable : int
        {
            BTN_TEST = 0,
            BTN_ABORT,
            BTN_LAST,
        }
        public enum eTestButtonState
        {
            START = 0,
            START_INTERVAL,
            SAVE_RESULTS,
        }

        /// <summary>
        /// Update tap information
        /// </summary>
        /// <returns>Elapsed time since the time reference as HH:MM</returns>
        private string strUpdate_tap_data_time()
        {
            string strElapsedTime;
            DateTime dtNow = DateTime.Now;
            TimeSpan tsElapsedTime = dtNow - m_dtTRef;

            strElapsedTime = ((int)tsElapsedTime.TotalHours).ToString("D2") + ":" + tsElapsedTime.Minutes.ToString("D2");

            clsTapData objTapData = m_clsDF.m_clsaTapData[m_iDOCycle];
            objTapData.m_strDateTime =
                dtNow.Month.ToString("D2") + "/" + dtNow.Day.ToString("D2") + "/" + dtNow.Year.ToString() + " " +
                dtNow.Hour.ToString("D2") + ":" + dtNow.Minute.ToString("D2") + ":" + dtNow.Second.ToString("D2");

            // Need relative start time of the entire test all tap start times reference this time
            m_clsDF.m_clsaTapData[m_iDOCycle].m_strRelativeTime = m_uiElapsedTime.ToString();

            clsLog.vLog("    m_strDateTime (cycle): " + m_clsDF.m_clsaTapData[m_iDOCycle].m_strDateTime + " (" + m_iDOCycle.ToString() + ")");

            return strElapsedTime;
        }

        /// <summary>
        /// Format the temperature data.
        /// </summary>
        /// <param name="dTemperature">Temperature to be formatted in degrees C.</param>
        /// <param name="strTemperature">String temperature value, usually from the test file.</param>
        /// <returns></returns>
        private string strFmt_temperature(double dTemperature, string strTemperature)
        {
            string strTemp;

            if (strTemperature == null)
            {
                strTemp = dTemperature.ToString("N1");
            }

            // Temperature is always degrees C
            else
            {
                strTemp = strTemperature;
            }

            // Add data units
            if (strTemp != "")
            {
                strTemp += " " + Program.s_clsLang.strGet_text(eLanguageID.DEGREES_C);
            }

            return strTemp;
        }
        private string strFmt_resistance(double dResistance, string strResistance, bool bAddUnits)
        {
            string strResVal;

            // Just the resistance value
            if (strResistance == null)
            {
                if (m_emuR != clsMMath.eMeasurementUnits.NONE)
                {
                    strResVal = clsMMath.strFmt_value(dResistance, m_emuR);
                }

                // Determine best units dynamically
                else
                {
                    strResVal = clsMMath.strFmt_resistance(dResistance, ref m_emuR);
                }

                // Add data units
                if (strResVal != "")
                {
                    if (bAddUnits == true)
                    {
                        strResVal += " " + strGet_resistance_units(false);
                    }
                }
            }

            // Could be NAN or have observations
            else
            {
                strResVal = strResistance;

                // Add data units
                if (strResVal != "")
                {
                    if (bAddUnits == true)
                    {
                        strResVal += " " + strGet_resistance_units(true);
                    }
                }
            }

            return strResVal;
        }
        private string strGet_resistance_units(bool bUseCmdFile)
        {
            string strUnits;

            if (bUseCmdFile == false)
            {
                if (m_emuR == clsMMath.eMeasurementUnits.OHMS)
                {
                    strUnits = Program.s_clsLang.strGet_text(eLanguageID.OHMS_SYM);
                }
                else if (m_emuR == clsMMath.eMeasurementUnits.MILLI_OHMS)
                {
                    strUnits = Program.s_clsLang.strGet_text(eLanguageID.MILLI_OHMS_SYM);
                }
                else
                {
                    strUnits = Program.s_clsLang.strGet_text(eLanguageID.MICRO_OHMS_SYM);
                }
            }

            // Used command file setting
            else
            {
                if (Program.s_clsCfg.m_strAmbResistanceUnits == "Ohms")
                {
                    strUnits = Program.s_clsLang.strGet_text(eLanguageID.OHMS_SYM);
                }
                else if (Program.s_clsCfg.m_strAmbResistanceUnits == "Milli")
                {
                    strUnits = Program.s_clsLang.strGet_text(eLanguageID.MILLI_OHMS_SYM);
                }
                else
                {
                    strUnits = Program.s_clsLang.strGet_text(eLanguageID.MICRO_OHMS_SYM);
                }
            }

            return strUnits;
        }


        /// <summary>
        /// Add a control to the form in a thread safe mannar.
        /// </summary>
        private void vAdd_control(Control ctrl)
        {
            AddControl(this, ctrl);
            this.SetProp(true, 0, eControlProp.FP_BRING_TO_FRONT, ctrl);
            this.SetProp(true, 0, eControlProp.FP_FOCUS, ctrl);
        }

        /// <summary>
        /// Validate some of the data in the command file based on the MTO type.
        /// </summary>
        private void vValidate_settings_for_instrument()
        {
            // Check the max current setting validity
            m_clsCF.m_bSettErrMaxCurrent =
                Program.clsFnc.bValidate_test_current(Program.s_eMTOType, ref Program.s_clsCfg.m_fMaxCurrent);

            // Max current is out of range
            if (m_clsCF.m_bSettErrMaxCurrent == true)
            {
                // Handle setting clipping in the settings module
                m_bCmdFileSettingsErr = true;

                // Update for any consumers
                Program.s_clsCfg.m_strCurrentLevel = Program.s_clsCfg.m_fMaxCurrent.ToString(
                    "N2", Program.s_nfiUS);
                Program.s_clsCfg.m_strMaxCurrent = Program.s_clsCfg.m_strCurrentLevel;
                m_clsCF.m_fMaxCurrent = Program.s_clsCfg.m_fMaxCurrent;

                // Update the form
                this.SetPropText(Program.clsFnc.strGet_title_current(), btnCurrent);

                // Update the current control level byte
                eLanguageID candidate;
                m_uIControl = Program.clsFnc.uGet_current_ctrl_level(
                    Program.s_clsCfg.m_strCurrentLevel, out candidate);

                m_clsMeasRes.m_uIControl = m_uIControl;

                // Inform the MTO
                vSetup_current_control_level();
            }
        }

        #region Color Prop ---------------------------------------------------------------

        private delegate void SetColorPropCallback(System.Drawing.Color clr,
            eControlProp eCP, Control ctrl);

        /// <summary>
        /// Set [back/fore] colors of a control in a thread safe manner.
        /// </summary>
        public void SetColorProp(Color clr, eControlProp eCP, Control ctrl)
        {
            // InvokeRequired required compares the thread ID of the
            // calling thread to the thread ID of the creating thread.
            // If these threads are different, it returns true.
            if (ctrl.InvokeRequired == true)
            {
                SetColorPropCallback d = new SetColorPropCallback(this.SetColorProp);
                Invoke(d, new object[] { clr, eCP, ctrl });
            }
            else
            {
                if (eCP == eControlProp.FP_BACKCOLOR)
                {
                    ctrl.BackColor = clr;
                }
                else
                {
                    if (eCP == eControlProp.FP_FORECOLOR)
                    {
                        ctrl.ForeColor = clr;
                    }
                }
            }
        }

        #endregion // Color Prop
    }
}
