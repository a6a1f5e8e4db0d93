/*
 * Runs a keypad window that builds a numeric entry as display text, optionally followed by a unit
 * suffix, and returns it in ResultValue. Callers set up units through SetUnitList, TextBoxInit or
 * m_TagOptions before assigning m_InitialValue, because that setter looks the unit up in the list.
 * Keyboard keys and on-screen buttons both feed AddKey, which edits the display through InputStr
 * so the unit suffix stays attached. Confirming converts the text through AdjustResult (unit
 * scaling and fractions) and closes only if OnDone's check passes; cancelling leaves ResultValue
 * as Discard.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PelneRix
{
    public partial class NumberPad : Window
    {
        /// <summary>
        /// Placeholder shown when nothing has been typed; IsEmpty treats it as no input, with or
        /// without the unit suffix.
        /// </summary>
        protected string m_Empty = "0";
        /// <summary>
        /// Text shown before the user types. IsEmpty counts it as empty, so the first key replaces
        /// it, and AddKey clears it so later keys append.
        /// </summary>
        protected string _InitialValue = "";
        protected UnitClass m_ActiveUnit = null;
        protected UnitListClass m_UnitObjList = null;
        public string ResultValue = "";
        /// <summary>
        /// Taken from the current culture, for example "," under many European cultures. Both the
        /// period keys and the fraction parser in AdjustResult use it.
        /// </summary>
        public string DecimalChar = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

        public NumberPad(Window win = null)
        {
            if (win != null)
            {
                Owner = win;
            }
            else if (Application.Current != null)
            {
                Owner = mg.GetActiveWindow();
            }
            // Starts as Discard, so a window closed without confirming reports a cancel.
            ResultValue = Discard;
            InitializeComponent();
            TouchPadDisplay.Content = m_Empty;
            // Attached to the window rather than the display, so key presses bubbling up from any
            // focused child reach the pad.
            KeyDown += new KeyEventHandler(TouchPadDisplay_KeyDown);
            ClearButton.Content = "Clear";
            DataContext = this;
        }

        /// <summary>
        /// Carries a leading space, for example " ms", so it can be appended to or stripped from
        /// the display text as it is.
        /// </summary>
        public string m_Units
        {
            get
            {
                if (m_ActiveUnit != null)
                {
                    return " " + m_ActiveUnit.m_Name;
                }
                return "";
            }
        }

        /// <summary>
        /// Blue only when there is more than one unit to pick, the same condition under which
        /// OnUnits opens the picker.
        /// </summary>
        public string PadColor
        {
            get
            {
                if (m_UnitObjList != null && m_UnitObjList.Count > 1)
                {
                    return "Blue";
                }
                return "Black";
            }
        }

        public void SetUnitList(UnitListClass unitList)
        {
            m_UnitObjList = unitList;
        }

        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Shows the value, then checks the text left by mg.RemoveNumber. If it is non-empty it is
        /// looked up as a unit name, and an unknown name gets its own UnitClass that is not added
        /// to the list. Without unit text, the first list unit is used. The display ends as number
        /// plus suffix, for example "250 ms", and that text becomes _InitialValue so the first key
        /// overwrites it.
        /// </summary>
        public string m_InitialValue
        {
            set
            {
                InputStr = value;
                _InitialValue = value;
                string trimmed = value.Trim();
                string number = mg.StripToNum(trimmed);
                string unitName = mg.RemoveNumber(trimmed);
                if (unitName.Length > 0)
                {
                    m_ActiveUnit = GetActiveUnit(unitName);
                    if (m_ActiveUnit == null)
                    {
                        m_ActiveUnit = new UnitClass(unitName);
                    }
                }
                else if (m_UnitObjList != null)
                {
                    m_ActiveUnit = m_UnitObjList[0];
                }
                _InitialValue = number + m_Units;
                InputStr = _InitialValue;
            }
        }

        protected UnitClass GetActiveUnit(string unit)
        {
            if (m_UnitObjList == null)
            {
                return null;
            }
            // Exact, case-sensitive match on the trimmed name; returns null when no list is set or
            // no unit matches.
            return m_UnitObjList.Find((UnitClass u) => u.m_Name == unit.Trim());
        }

        /// <summary>
        /// Re-expresses the current value in the chosen unit: the number is first converted with
        /// the old unit's factor, then formatted with the new one. For example, "250 ms" (factor
        /// 1000) becomes 0.25, and picking "s" (factor 1, 3 decimals) shows "0.250 s".
        /// </summary>
        private void OnUnits(object sender, MouseButtonEventArgs e)
        {
            if (m_ActiveUnit == null || m_UnitObjList == null)
            {
                return;
            }
            List<string> initData = new List<string>();
            if (m_UnitObjList.Count > 1)
            {
                Picker picker = new Picker(initData, 200.0);
                foreach (UnitClass unit in m_UnitObjList)
                {
                    picker.Items.Add(new PickerItem(unit.m_Name, unit, 200.0));
                }
                if (picker.ShowDialog() == true)
                {
                    double resultAsDouble = GetResultAsDouble();
                    m_ActiveUnit = (UnitClass)picker.RetVal;
                    InputStr = m_ActiveUnit.Format(resultAsDouble);
                    // The converted text counts as initial, so the next key starts a new number
                    // instead of appending.
                    _InitialValue = TouchPadDisplay.Content.ToString();
                }
            }
        }

        /// <summary>
        /// Only a Tag containing "Units " builds a unit list; for example, "Units ms/s|0:10"
        /// becomes the spec "ms/s|0:10".
        /// </summary>
        public void TextBoxInit(TextBox textBox)
        {
            if (textBox.Tag != null)
            {
                string tag = textBox.Tag.ToString();
                if (tag.Contains("Units "))
                {
                    tag = tag.Replace("Units ", "");
                    m_UnitObjList = new UnitListClass(tag);
                }
            }
        }

        /// <summary>
        /// The bound properties raise no change notifications, so clearing and re-setting
        /// DataContext makes bindings such as PadColor and m_Units read again.
        /// </summary>
        protected void Refresh()
        {
            DataContext = null;
            DataContext = this;
        }

        /// <summary>
        /// Sentinel stored in ResultValue for any cancel or unconfirmed close.
        /// </summary>
        public string Discard
        {
            get
            {
                return "discard";
            }
        }

        /// <summary>
        /// The number is the scaled value from GetResultAsDouble, not the displayed digits.
        /// </summary>
        public string GetStrWithUnits()
        {
            return GetResultAsDouble().ToString() + " " + m_ActiveUnit.m_Name;
        }

        /// <summary>
        /// The getter returns the display without the unit suffix. The setter adds the suffix when
        /// it is missing, so setting "25" with unit ms shows "25 ms".
        /// </summary>
        protected string InputStr
        {
            get
            {
                if (m_Units != "")
                {
                    return TouchPadDisplay.Content.ToString().Replace(m_Units, "");
                }
                return TouchPadDisplay.Content.ToString();
            }
            set
            {
                TouchPadDisplay.Content = value;
                if (m_Units != "" && !value.Contains(m_Units))
                {
                    TouchPadDisplay.Content = value + m_Units;
                }
            }
        }

        public string m_TagOptions
        {
            // Builds the unit list from a spec such as "ms/s|0:10" and refreshes the bindings that
            // depend on it.
            set
            {
                m_UnitObjList = new UnitListClass(value);
                Refresh();
            }
        }

        /// <summary>
        /// Appends to the unit-free text unless the display counts as empty, in which case the key
        /// starts a fresh entry. A leading separator becomes "0.", so pressing "." on "0" gives
        /// "0.".
        /// </summary>
        private void AddKey(string key)
        {
            string input = TouchPadDisplay.Content.ToString();
            input = InputStr;
            if (IsEmpty())
            {
                input = "";
                if (key == DecimalChar)
                {
                    input += "0";
                }
            }
            input += key;
            InputStr = input;
            // From here on the display holds user input, so IsEmpty no longer matches it.
            _InitialValue = "";
        }

        protected bool IsEmpty()
        {
            return TouchPadDisplay.Content.ToString() == m_Empty || TouchPadDisplay.Content.ToString() == m_Empty + m_Units || TouchPadDisplay.Content.ToString() == _InitialValue;
        }

        private void TouchPadDisplay_KeyDown(object sender, KeyEventArgs e)
        {
            // WPF Key values 34–43 are D0–D9 and 74–83 are NumPad0–NumPad9, so subtracting the
            // first code gives the digit; for example, NumPad7 (81) minus 74 is 7.
            decimal keyCode = (int)e.Key;
            if (keyCode >= 74.0m && keyCode <= 83.0m)
            {
                AddKey((keyCode - 74.0m).ToString());
            }
            if (keyCode >= 34.0m && keyCode <= 43.0m)
            {
                AddKey((keyCode - 34.0m).ToString());
            }
            if (e.Key == Key.Decimal || e.Key == Key.OemPeriod)
            {
                // A second separator is refused unless the display counts as empty, in which case
                // AddKey starts over.
                if (!InputStr.Contains(DecimalChar) || IsEmpty())
                {
                    AddKey(DecimalChar);
                }
            }
            // Add and Subtract work on the raw display, removing the minus or forcing a single
            // leading minus.
            if (e.Key == Key.Add)
            {
                TouchPadDisplay.Content = TouchPadDisplay.Content.ToString().Replace("-", "");
            }
            if (e.Key == Key.Subtract)
            {
                TouchPadDisplay.Content = "-" + TouchPadDisplay.Content.ToString().Replace("-", "");
            }
            // Escape first clears typed input; on an empty pad it cancels and closes.
            if (e.Key == Key.Escape)
            {
                if (!IsEmpty())
                {
                    InputStr = m_Empty;
                }
                else
                {
                    ResultValue = Discard;
                    Close();
                }
            }
            // Follows the same path as ButtonSelect_Clicked.
            if (e.Key == Key.Return)
            {
                ResultValue = InputStr;
                AdjustResult(ref ResultValue);
                OnDone();
            }
        }

        /// <summary>
        /// With a unit list, an active unit and a non-zero Min or Max, the window closes only when
        /// mg.ValidateValueUnit returns true. Otherwise it stays open with ResultValue already set;
        /// without those conditions it closes at once.
        /// </summary>
        private void OnDone()
        {
            double result = 0.0;
            if (m_UnitObjList == null || m_ActiveUnit == null || (m_UnitObjList.m_Min == 0.0 && m_UnitObjList.m_Max == 0.0) || mg.ValidateValueUnit(ResultValue, m_UnitObjList.m_Min, m_UnitObjList.m_Max, ref result, true, ref m_ActiveUnit, "F" + m_ActiveUnit.m_Decimals))
            {
                Close();
            }
        }

        /// <summary>
        /// Dispatches by button name and label: EnterButton is ignored here, ClearButton resets to
        /// m_Empty, and other labels are matched as separator, "/", sign or digit.
        /// </summary>
        private void Commands(object sender)
        {
            Button button = sender as Button;
            if (!button.Name.Equals("EnterButton"))
            {
                if (button.Name.Equals("ClearButton"))
                {
                    InputStr = m_Empty;
                }
                else
                {
                    string buttonText = (string)button.Content;
                    string displayText = TouchPadDisplay.Content as string;
                    if (buttonText.Equals(DecimalChar))
                    {
                        if (!displayText.Contains(DecimalChar) || IsEmpty())
                        {
                            AddKey(buttonText);
                        }
                    }
                    else if (buttonText.Equals("/"))
                    {
                        // Only one slash is allowed. It is appended to the raw display, and
                        // AdjustResult evaluates it later.
                        if (!displayText.Contains("/"))
                        {
                            TouchPadDisplay.Content = TouchPadDisplay.Content?.ToString() + "/";
                        }
                    }
                    else if (buttonText.Equals("-"))
                    {
                        if (!displayText.Contains("-"))
                        {
                            TouchPadDisplay.Content = displayText.Insert(0, "-");
                        }
                    }
                    else if (buttonText.Equals("+"))
                    {
                        TouchPadDisplay.Content = displayText.Replace("-", "");
                    }
                    else if (buttonText.IndexOfAny(charToCompar) != -1)
                    {
                        AddKey(buttonText);
                    }
                }
            }
            EnterButton.Focus();
        }

        private void ClickingCommands(object sender, RoutedEventArgs e)
        {
            Commands(sender);
        }

        private void ButtonSelect_Clicked(object sender, RoutedEventArgs e)
        {
            ResultValue = InputStr;
            AdjustResult(ref ResultValue);
            OnDone();
        }

        /// <summary>
        /// First divides by the active unit's factor when that factor is not 1. It then evaluates a
        /// fraction written as whole, decimal separator, numerator, slash, denominator. For
        /// example, "1.3/4" gives 1 + 3/4 = "1.7500", "-1.3/4" gives -1.75, and "3/4" gives 0.75.
        /// </summary>
        private void AdjustResult(ref string Result)
        {
            if (m_ActiveUnit != null && m_ActiveUnit.m_k != 1.0)
            {
                Result = m_ActiveUnit.Scale(Result).ToString();
            }
            if (!Result.Contains("/"))
            {
                return;
            }
            try
            {
                double whole = 0.0;
                double numerator = 0.0;
                double denominator = 0.0;
                string[] fractionParts = Result.Split('/');
                // A zero or negative denominator, or any parse failure, shows a message and leaves
                // Result unchanged, still containing the slash.
                denominator = double.Parse(fractionParts[1]);
                if (fractionParts[0].Contains(DecimalChar))
                {
                    string[] wholeAndNumerator = fractionParts[0].Split(DecimalChar[0]);
                    whole = double.Parse(wholeAndNumerator[0]);
                    numerator = double.Parse(wholeAndNumerator[1]);
                    if (wholeAndNumerator[0].Trim().StartsWith("-"))
                    {
                        numerator = -numerator;
                    }
                }
                else
                {
                    numerator = int.Parse(fractionParts[0]);
                }
                if (denominator > 0.0)
                {
                    whole = whole + numerator / denominator;
                    // N4 gives four decimals and uses the culture's group separators.
                    Result = whole.ToString("N4");
                }
                else
                {
                    MessageBox.Show("You cannot divide by Zero.");
                }
            }
            catch
            {
                MessageBox.Show("Could not convert fraction");
            }
        }

        private void ButtonCancel_Clicked(object sender, RoutedEventArgs e)
        {
            ResultValue = Discard;
            Close();
        }

        /// <summary>
        /// Parses with the current culture, so Discard and unevaluated fractions return false.
        /// </summary>
        public bool ResultIsDouble()
        {
            if (double.TryParse(ResultValue, out var _))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works on the current display rather than ResultValue; text that still fails to parse,
        /// such as "3/0", yields 0.0.
        /// </summary>
        public double GetResultAsDouble()
        {
            string Result = InputStr;
            AdjustResult(ref Result);
            if (double.TryParse(Result, out var result))
            {
                return result;
            }
            return 0.0;
        }

        /// <summary>
        /// Any one of these characters in a button label marks it as a digit key in Commands.
        /// </summary>
        private static readonly char[] charToCompar = new char[] { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0' };
    }
}
