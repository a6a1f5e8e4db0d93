/*
 * Implements a user control that edits a double through a text box and two step buttons, keeping
 * m_dValue as the working number and re-parsing the text before each step so typed edits count. A
 * mouse press or Up/Down key takes one step and starts tmrPress, whose ticks keep stepping the
 * same way, faster and in larger amounts over time, until a mouse-up or the application-wide
 * message filter sees the arrow key released. Typed characters are filtered one by one, and in
 * automatic mode the number of decimals follows from how many integer digits the value has against
 * a digit budget taken from Maximum.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;

using MNumericUpDown.Properties;

namespace MNumericUpDown
{
    public partial class ctrlMNumericUpDown : UserControl
    {
        NumberFormatInfo m_nfi;
        string m_strFmtStr = "N0";

        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private int m_iTicks = 0;

        private bool m_bUp = false;     // TRUE = up, FALSE = down

        private int m_iNumDecimalPlaces = 0;
        private double m_dValue = 0;
        private double m_dMinValue = 0;
        private double m_dMaxValue = 0;
        /// <summary>
        /// Size of one step, kept at one unit in the last decimal place by vCalc_inc_dec_value.
        /// </summary>
        private double m_dIncDecValue = 0;
        /// <summary>
        /// Digit budget for automatic mode: the length of Maximum written without decimals, plus
        /// one for the separator; it is set only when FixedDecPlaces is set to false, so Maximum
        /// must already be assigned then.
        /// </summary>
        private int m_iMaxDigits = 0;
        /// <summary>
        /// Set when an arrow key starts a step, so auto-repeated key-down messages don't each add a
        /// step while the timer is already repeating.
        /// </summary>
        private bool m_bKeyDown = false;
        private bool m_bFixedDecPlaces = true;

        public ctrlMNumericUpDown()
        {
            this.InitializeComponent();
            // The filter sees every message in the application's message loop, which lets it stop
            // the repeat timer when an arrow key is released; msgFilter exists already because its
            // field initializer runs before this constructor body.
            Application.AddMessageFilter(msgFilter);
            this.msgFilter.tmrPress = this.tmrPress;

            m_nfi = new CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name).NumberFormat;
            m_nfi.NumberGroupSeparator = "";
        }

        #region delegate stuff

        /// <summary>
        /// Stops tmrPress on the key-up of the Up or Down arrow and returns false, so the message
        /// is still dispatched normally.
        /// </summary>
        public class NumUpDownMsgFilter : System.Windows.Forms.IMessageFilter
        {
            const int VK_UP = 38;
            const int VK_DOWN = 40;

            public Timer tmrPress;

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == WM_KEYUP)
                {
                    if (m.WParam == (System.IntPtr)VK_DOWN
                        || m.WParam == (System.IntPtr)VK_UP)
                    {
                        this.tmrPress.Stop();
                    }
                }
                return false;
            }
        }

        #endregion

        #region properties

		public NumUpDownMsgFilter msgFilter = new NumUpDownMsgFilter();

        /// <summary>
        /// The getter reads the text box, not m_dValue, falling back to the stored value only when
        /// the text doesn't parse; the setter stores the value without touching the text, which
        /// shows it once vShow_text runs, for example on Load.
        /// </summary>
        public Double Value
        {
            get
            {
                try
                {
                    return Convert.ToDouble(this.txtNumber.Text);
                }
                catch
                {
                    return m_dValue;
                }
            }
            set
            {
                m_dValue = value;
            }
        }

        public string ValueText
        {
            get
            {
                return this.txtNumber.Text;
            }
        }

        public double Minimum
        {
            get
            {
                return this.m_dMinValue;
            }
            set
            {
                this.m_dMinValue = value;
            }
        }

        public double Maximum
        {
            get
            {
                return this.m_dMaxValue;
            }
            set
            {
                this.m_dMaxValue = value;
            }
        }

        public Font NumFont
        {
            get
            {
                return txtNumber.Font;
            }
        }

        public int NumDecimalPlaces
        {
            get
            {
                return this.m_iNumDecimalPlaces;
            }
            set
            {
                this.m_iNumDecimalPlaces = value;
                // The step is recomputed from the new count before the format string is rebuilt,
                // e.g. 2 places give a step of 0.01 and the format "N2".
                this.vCalc_inc_dec_value();
                this.m_strFmtStr = "N" + m_iNumDecimalPlaces.ToString();
            }
        }

        public Boolean FixedDecPlaces
        {
            get
            {
                return this.m_bFixedDecPlaces;
            }
            set
            {
                this.m_bFixedDecPlaces = value;
                if (m_bFixedDecPlaces == false)
                {
                    // With Maximum 999 the N0 text is "999", so the budget is 4 characters,
                    // leaving room for the separator.
                    string strMaxValue = this.m_dMaxValue.ToString("N0", m_nfi);
                    m_iMaxDigits = strMaxValue.Length + 1;
                    this.vShow_text();
                }
            }
        }

        #endregion

        #region events

        private void ctrlMNumericUpDown_Load(object sender, EventArgs e)
        {
            vShow_text();
        }

        private void btnUp_MouseDown(object sender, MouseEventArgs e)
        {
            vInc_value();
        }

        private void btnUp_MouseUp(object sender, MouseEventArgs e)
        {
            this.tmrPress.Stop();
        }

        private void btnDown_MouseDown(object sender, MouseEventArgs e)
        {
            vDec_value();
        }

        private void btnDown_MouseUp(object sender, MouseEventArgs e)
        {
            this.tmrPress.Stop();
        }

        private void tmrPress_Tick(object sender, EventArgs e)
        {
            // The first two ticks keep the 200 ms interval from vStart_timer and a single step;
            // ticks 3 to 10 run every 150 ms, 11 to 50 every 50 ms at double the step, and later
            // ticks every 25 ms at five times the step. With a step of 0.1, tick 20 adds 0.2.
            m_iTicks += 1;
            if (m_iTicks >= 1)
            {
                double dyInc = m_dIncDecValue;

                if ((m_iTicks > 2) && (m_iTicks <= 10))
                {
                    tmrPress.Interval = 150;
                }
                else if ((m_iTicks > 10) && (m_iTicks <= 50))
                {
                    tmrPress.Interval = 50;
                    dyInc = 2 * m_dIncDecValue;
                }
                else if (m_iTicks > 50)
                {
                    tmrPress.Interval = 25;
                    dyInc = 5 * dyInc;
                }

                // Timer steps clamp to Maximum or Minimum, so a held button stays on the limit
                // while the timer keeps firing until release.
                if (this.m_bUp == true)
                {
                    if (m_dValue + dyInc > this.m_dMaxValue)
                    {
                        m_dValue = this.m_dMaxValue;
                    }
                    else
                    {
                        m_dValue += dyInc;
                    }
                }
                else
                {
                    if (m_dValue - dyInc < this.m_dMinValue)
                    {
                        m_dValue = this.m_dMinValue;
                    }
                    else
                    {
                        m_dValue -= dyInc;
                    }
                }

                // Writing the text raises TextChanged, which parses it back into m_dValue.
                this.txtNumber.Text = m_dValue.ToString(strGet_fmt(), m_nfi);
            }
        }

        private void txtNumber_Leave(object sender, EventArgs e)
        {
            // Commits whatever was typed when focus leaves, then in automatic mode recalculates
            // the decimals for the new integer part.
            this.bUpdate_value_from_text();
            this.vCalc_num_dec_places();
        }

        /// <summary>
        /// Only allow a period (decimal point) and numbers in the text box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtNumber_TextChanged(object sender, EventArgs e)
        {
            char chrTemp;
            int iSS;
            int iIndex;
            bool bRemoveIt = false;
            string strTestChar = "";

            // Checks the character just before the caret, which after typing is the one just
            // entered; with empty text or the caret at the start it only re-parses.
            if ((txtNumber.Text.Length > 0) && (txtNumber.SelectionStart > 0))
            {
                chrTemp = txtNumber.Text[txtNumber.SelectionStart - 1];
                strTestChar += chrTemp;
                if ((((Char.IsDigit(chrTemp) == false)
                                && (strTestChar != m_nfi.NumberDecimalSeparator))))
                {
                    bRemoveIt = true;
                }
                else if (m_iNumDecimalPlaces > 0)
                {
                    iIndex = txtNumber.Text.IndexOf(m_nfi.NumberDecimalSeparator);
                    if (iIndex >= 0)
                    {
                        if (m_bFixedDecPlaces == true)
                        {
                            // With 2 places, "1.234" has its separator at index 1, so 5 - 1 - 1 =
                            // 3 exceeds 2 and the character before the caret is removed.
                            if (txtNumber.Text.Length - iIndex - 1 > m_iNumDecimalPlaces)
                            {
                                bRemoveIt = true;
                            }
                        }
                        else
                        {
                            // In automatic mode the whole text length is held to m_iMaxDigits
                            // instead of counting decimals.
                            if (txtNumber.Text.Length > m_iMaxDigits)
                            {
                                bRemoveIt = true;
                            }
                        }
                    }
                }
                else if ((m_iNumDecimalPlaces == 0) && (m_bFixedDecPlaces == true) && (strTestChar == m_nfi.NumberDecimalSeparator))
                {
                    bRemoveIt = true;
                }

                if (bRemoveIt == true)
                {
                    // Replacing Text moves the caret, so the saved position is restored one place
                    // back, where the removed character was.
                    iSS = txtNumber.SelectionStart;
                    txtNumber.Text = txtNumber.Text.Remove(txtNumber.SelectionStart - 1, 1);
                    if (iSS > 0)
                    {
                        iSS -= 1;
                    }
                    txtNumber.SelectionStart = iSS;
                }
                else if ((txtNumber.Text.Length == 1) && (txtNumber.Text == "."))
                {
                    txtNumber.Text = txtNumber.Text.Insert(0, "0");
                    txtNumber.SelectionStart = 2;
                }

                // A true result means the text failed to parse and m_dValue fell back to Minimum,
                // so the box is redrawn from that value.
                if (this.bUpdate_value_from_text() == true)
                {
                    this.vShow_text();
                }
            }
            else
            {
                bUpdate_value_from_text();
            }

            if (m_bFixedDecPlaces == false)
            {
                vCalc_num_dec_places();
            }
        }

        #endregion

        #region procedures

        private void vStart_timer()
        {
            // Resets the tick count and gives the first repeat 200 ms before tmrPress_Tick takes
            // over the pacing.
            m_iTicks = 0;
            tmrPress.Interval = 200;
            tmrPress.Enabled = true;
        }

        public void vSet_size(int iWidth)
        {
            // Widths of zero or less are ignored; otherwise the buttons and the control's width
            // move by the change in text box width, e.g. widening from 66 to 100 shifts the
            // buttons and grows the control by 34.
            if (iWidth > 0)
            {
                int wOldWidth = txtNumber.Width;
                txtNumber.Width = iWidth;

                int wOffset;

                if (iWidth > wOldWidth)
                {
                    wOffset = iWidth - wOldWidth;
                    btnUp.Left += wOffset;
                    btnDown.Left += wOffset;
                    this.SetBounds(this.Left, this.Top, this.Width + wOffset, this.Height);
                }
                else
                {
                    wOffset = wOldWidth - iWidth;
                    btnUp.Left -= wOffset;
                    btnDown.Left -= wOffset;
                    this.SetBounds(this.Left, this.Top, this.Width - wOffset, this.Height);
                }
                this.Invalidate();
            }
        }

        private void vShow_text()
        {
            // Zero is shown as an empty box when it is the Minimum, which parsing the empty text
            // later gives back.
            if (this.m_dValue == 0 && this.m_dMinValue == 0)
            {
                this.txtNumber.Text = "";
            }
            else
            {
                this.txtNumber.Text = m_dValue.ToString(strGet_fmt(), m_nfi);
            }
        }

        private bool bUpdate_value_from_text()
        {
            // Returns true on failure, not success: on a parse error m_dValue becomes Minimum.
            bool bRtn = true;
            try
            {
                m_dValue = Convert.ToDouble(txtNumber.Text);
                bRtn = false;
            }
            catch
            {
                m_dValue = this.m_dMinValue;
            }
            return bRtn;
        }

        private void vInc_value()
        {
            // The text is parsed first so a typed value is the base of the step; at or above
            // Maximum nothing happens and the timer isn't started, so holding the button has no
            // effect.
            this.bUpdate_value_from_text();

            if (m_dValue < m_dMaxValue)
            {
                m_dValue = Math.Min(m_dValue + m_dIncDecValue, m_dMaxValue);
                this.vShow_text();
                // The caret goes to the end so the next TextChanged check looks at the last
                // character.
                txtNumber.SelectionStart = txtNumber.Text.Length;

                this.m_bUp = true;
                this.vStart_timer();
            }
        }

        private void vDec_value()
        {
            bUpdate_value_from_text();

            if (m_dValue > m_dMinValue)
            {
                m_dValue = Math.Max(m_dValue - m_dIncDecValue, m_dMinValue);
                this.vShow_text();
                txtNumber.SelectionStart = txtNumber.Text.Length;

                this.m_bUp = false;
                this.vStart_timer();
            }
        }

        /// <summary>
        /// Handle keydown messages here.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (msg.Msg == WM_KEYDOWN)
            {
                // A key-down while the timer is off counts as a fresh press; while it runs,
                // repeats are held back by m_bKeyDown and the timer does the stepping until the
                // message filter sees the key released.
                if (tmrPress.Enabled == false)
                {
                    m_bKeyDown = false;
                }

                int iSS;
                int iLen;
                switch (keyData)
                {
                    case Keys.Up:
                        if (m_bKeyDown == false)
                        {
                            m_bKeyDown = true;
                            vInc_value();
                        }
                        break;

                    case Keys.Down:
                        if (m_bKeyDown == false)
                        {
                            m_bKeyDown = true;
                            vDec_value();
                        }
                        break;

                    case Keys.Left:
                        if (txtNumber.SelectionStart > 0)
                        {
                            txtNumber.SelectionStart -= 1;
                            this.bUpdate_value_from_text();
                        }
                        return true;

                    case Keys.Right:
                        if (txtNumber.SelectionStart < txtNumber.Text.Length)
                        {
                            txtNumber.SelectionStart += 1;
                            this.bUpdate_value_from_text();
                        }
                        return true;

                    // Removes the selection, or one character at the caret when nothing is
                    // selected, then restores the caret because setting Text moves it.
                    case Keys.Delete:
                        iSS = txtNumber.SelectionStart;
                        if (txtNumber.SelectionStart < txtNumber.Text.Length)
                        {
                            if (txtNumber.SelectionLength == 0)
                            {
                                iLen = 1;
                            }
                            else
                            {
                                iLen = txtNumber.SelectionLength;
                            }
                            txtNumber.Text = txtNumber.Text.Remove(txtNumber.SelectionStart, iLen);
                            txtNumber.SelectionStart = iSS;
                        }
                        return true;

                    case Keys.Enter:
                        this.bUpdate_value_from_text();
                        break;
                }
            }
            // Other key-downs are passed on and their result returned.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private string strGet_fmt()
        {
            string strRtn;
            if (this.m_bFixedDecPlaces == true)
            {
                strRtn = this.m_strFmtStr;
            }
            else
            {
                vCalc_num_dec_places();
                strRtn = "N" + this.m_iNumDecimalPlaces.ToString();
            }
            return strRtn;
        }

        private void vCalc_num_dec_places()
        {
            if (m_bFixedDecPlaces == false)
            {
                // Decimals are what the budget leaves after the integer part and separator: budget
                // 4 with value 12.5 gives "12", so 4 - 2 - 1 = 1 place and a step of 0.1; value
                // 1234 gives -1, clamped to 0. The cast truncates, and a minus sign counts toward
                // the length.
                string strMaxValue = ((Int32)(m_dValue)).ToString(m_nfi);
                this.m_iNumDecimalPlaces = this.m_iMaxDigits - strMaxValue.Length - 1;
                if (m_iNumDecimalPlaces < 0)
                {
                    m_iNumDecimalPlaces = 0;
                }
                vCalc_inc_dec_value();
            }
        }

        private void vCalc_inc_dec_value()
        {
            // Zero decimals step by 1; otherwise the step is one unit in the last place, e.g. 3
            // places give 0.001.
            if (this.m_iNumDecimalPlaces == 0)
            {
                m_dIncDecValue = 1;
            }
            else
            {
                m_dIncDecValue = 1 / (Math.Pow(10, m_iNumDecimalPlaces));
            }
        }

        #endregion
    }
}
