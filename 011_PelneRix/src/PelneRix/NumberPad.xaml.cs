using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PelneRix
{
    public partial class NumberPad : Window
    {
        protected string m_Empty = "0";
        protected string _InitialValue = "";
        protected UnitClass m_ActiveUnit = null;
        protected UnitListClass m_UnitObjList = null;
        public string ResultValue = "";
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
            ResultValue = Discard;
            InitializeComponent();
            TouchPadDisplay.Content = m_Empty;
            KeyDown += new KeyEventHandler(TouchPadDisplay_KeyDown);
            ClearButton.Content = "Clear";
            DataContext = this;
        }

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

        public string m_InitialValue
        {
            set
            {
                InputStr = value;
                _InitialValue = value;
                string value2 = value.Trim();
                string text = mg.StripToNum(value2);
                string text2 = mg.RemoveNumber(value2);
                if (text2.Length > 0)
                {
                    m_ActiveUnit = GetActiveUnit(text2);
                    if (m_ActiveUnit == null)
                    {
                        m_ActiveUnit = new UnitClass(text2);
                    }
                }
                else if (m_UnitObjList != null)
                {
                    m_ActiveUnit = m_UnitObjList[0];
                }
                _InitialValue = text + m_Units;
                InputStr = _InitialValue;
            }
        }

        protected UnitClass GetActiveUnit(string unit)
        {
            if (m_UnitObjList == null)
            {
                return null;
            }
            return m_UnitObjList.Find((UnitClass u) => u.m_Name == unit.Trim());
        }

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
                foreach (UnitClass m_UnitObj in m_UnitObjList)
                {
                    picker.Items.Add(new PickerItem(m_UnitObj.m_Name, m_UnitObj, 200.0));
                }
                if (picker.ShowDialog() == true)
                {
                    double resultAsDouble = GetResultAsDouble();
                    m_ActiveUnit = (UnitClass)picker.RetVal;
                    InputStr = m_ActiveUnit.Format(resultAsDouble);
                    _InitialValue = TouchPadDisplay.Content.ToString();
                }
            }
        }

        public void TextBoxInit(TextBox textBox)
        {
            if (textBox.Tag != null)
            {
                string text = textBox.Tag.ToString();
                if (text.Contains("Units "))
                {
                    text = text.Replace("Units ", "");
                    m_UnitObjList = new UnitListClass(text);
                }
            }
        }

        protected void Refresh()
        {
            DataContext = null;
            DataContext = this;
        }

        public string Discard
        {
            get
            {
                return "discard";
            }
        }

        public string GetStrWithUnits()
        {
            return GetResultAsDouble().ToString() + " " + m_ActiveUnit.m_Name;
        }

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
            set
            {
                m_UnitObjList = new UnitListClass(value);
                Refresh();
            }
        }

        private void AddKey(string key)
        {
            string text = TouchPadDisplay.Content.ToString();
            text = InputStr;
            if (IsEmpty())
            {
                text = "";
                if (key == DecimalChar)
                {
                    text += "0";
                }
            }
            text += key;
            InputStr = text;
            _InitialValue = "";
        }

        protected bool IsEmpty()
        {
            return TouchPadDisplay.Content.ToString() == m_Empty || TouchPadDisplay.Content.ToString() == m_Empty + m_Units || TouchPadDisplay.Content.ToString() == _InitialValue;
        }

        private void TouchPadDisplay_KeyDown(object sender, KeyEventArgs e)
        {
            decimal num = (decimal)(int)e.Key;
            if (num >= 74.0m && num <= 83.0m)
            {
                AddKey((num - 74.0m).ToString());
            }
            if (num >= 34.0m && num <= 43.0m)
            {
                AddKey((num - 34.0m).ToString());
            }
            if (e.Key == Key.Decimal || e.Key == Key.OemPeriod)
            {
                if (!InputStr.Contains(DecimalChar) || IsEmpty())
                {
                    AddKey(DecimalChar);
                }
            }
            if (e.Key == Key.Add)
            {
                TouchPadDisplay.Content = TouchPadDisplay.Content.ToString().Replace("-", "");
            }
            if (e.Key == Key.Subtract)
            {
                TouchPadDisplay.Content = "-" + TouchPadDisplay.Content.ToString().Replace("-", "");
            }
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
            if (e.Key == Key.Return)
            {
                ResultValue = InputStr;
                AdjustResult(ref ResultValue);
                OnDone();
            }
        }

        private void OnDone()
        {
            double result = 0.0;
            if (m_UnitObjList == null || m_ActiveUnit == null || (m_UnitObjList.m_Min == 0.0 && m_UnitObjList.m_Max == 0.0) || mg.ValidateValueUnit(ResultValue, m_UnitObjList.m_Min, m_UnitObjList.m_Max, ref result, true, ref m_ActiveUnit, "F" + m_ActiveUnit.m_Decimals))
            {
                Close();
            }
        }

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
                    string text = (string)button.Content;
                    string text2 = TouchPadDisplay.Content as string;
                    if (text.Equals(DecimalChar))
                    {
                        if (!text2.Contains(DecimalChar) || IsEmpty())
                        {
                            AddKey(text);
                        }
                    }
                    else if (text.Equals("/"))
                    {
                        if (!text2.Contains("/"))
                        {
                            TouchPadDisplay.Content = TouchPadDisplay.Content?.ToString() + "/";
                        }
                    }
                    else if (text.Equals("-"))
                    {
                        if (!text2.Contains("-"))
                        {
                            TouchPadDisplay.Content = text2.Insert(0, "-");
                        }
                    }
                    else if (text.Equals("+"))
                    {
                        TouchPadDisplay.Content = text2.Replace("-", "");
                    }
                    else if (text.IndexOfAny(charToCompar) != -1)
                    {
                        AddKey(text);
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
                double num = 0.0;
                double num2 = 0.0;
                double num3 = 0.0;
                string[] array = Result.Split('/');
                num3 = double.Parse(array[1]);
                if (array[0].Contains(DecimalChar))
                {
                    string[] array2 = array[0].Split(DecimalChar[0]);
                    num = double.Parse(array2[0]);
                    num2 = double.Parse(array2[1]);
                    if (array2[0].Trim().StartsWith("-"))
                    {
                        num2 = -num2;
                    }
                }
                else
                {
                    num2 = int.Parse(array[0]);
                }
                if (num3 > 0.0)
                {
                    num = num + num2 / num3;
                    Result = num.ToString("N4");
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

        public bool ResultIsDouble()
        {
            if (double.TryParse(ResultValue, out var _))
            {
                return true;
            }
            return false;
        }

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

        private static readonly char[] charToCompar = new char[] { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0' };
    }
}
