/*
 * The form engine's globals: the one value model and script engine that every form shares, the
 * touch-mode flag and base frequency, the message, help and window helpers, the parsing and text
 * helpers, and the keys that mark form-to-load, subform, image and table lines in a saved data
 * file. SubformListKey and SubformDefinitionKey are the element names PrilelixXmlDoc writes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PelneRix
{
    public static class mg
    {
        public static UserValueModel ValueModel = new UserValueModel();
        public static VbScript vbScript = null;
        public static bool m_bTouchMode = false;
        public static double m_BaseFreq = 60.0;

        // Keys of a saved data file; every one starts with PossibleKey.
        public const string PossibleKey = "__Pdb";
        public const string FormToLoadKey = "__PdbFormToLoad";
        public const string SubFormKey = "__PdbSubform";
        public const string ImageKey = "__PdbImage";
        public const string TableKey = "__PdbTable";
        public const string SubformListKey = "SubformList";
        public const string SubformDefinitionKey = "SubformDefinition";

        public static bool Message(string Msg, bool bYesNo = false)
        {
            return new MessageWindow(Msg, bYesNo, true).IsOk;
        }

        public static void Help(string HelpText)
        {
            new HelpWindow(HelpText).ShowDialog();
        }

        public static Window GetActiveWindow()
        {
            if (Application.Current == null)
                return null;
            Window active = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            return active ?? Application.Current.MainWindow;
        }

        // In touch mode a text box gets the on-screen keyboard when it is pressed.
        public static void AlphaEntryBoxMouseDown(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (!m_bTouchMode || tb == null)
                return;
            OnScreenKeyBoard osk = new OnScreenKeyBoard(tb.Text);
            osk.ShowDialog();
            if (osk.ResultValue != null)
                tb.Text = osk.ResultValue;
            e.Handled = true;
        }

        public static bool IsNullOrWhiteSpace(string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        public static double DoubleTryParse(string s)
        {
            double d = 0.0;
            double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d);
            return d;
        }

        public static int IntTryParse(string s)
        {
            int i = 0;
            int.TryParse(s, out i);
            return i;
        }

        // No translation tables ship with the engine: text is shown as written.
        public static string Translate(string s)
        {
            return s;
        }

        // "12.5 ms" gives "12.5"
        public static string StripToNum(string s)
        {
            return new string((s ?? "").Trim().TakeWhile(c => char.IsDigit(c) || "+-.,eE".IndexOf(c) >= 0).ToArray()).Trim();
        }

        // "12.5 ms" gives "ms"
        public static string RemoveNumber(string s)
        {
            string value = (s ?? "").Trim();
            return value.Substring(StripToNum(value).Length).Trim();
        }

        // p.Model = "A,B" gives A,B
        public static string ParseQuotedString(string s)
        {
            int start = s.IndexOf('"');
            int end = start < 0 ? -1 : s.IndexOf('"', start + 1);
            return end < 0 ? "" : s.Substring(start + 1, end - start - 1);
        }

        // GetVar(Tag) gives Tag
        public static string GetSubstringFromParentheses(string s)
        {
            int start = s.IndexOf('(');
            int end = s.LastIndexOf(')');
            return (start < 0 || end <= start) ? "" : s.Substring(start + 1, end - start - 1);
        }

        public static string FixedLengthStr(string s, int Length)
        {
            return (s ?? "").PadRight(Length).Substring(0, Length);
        }

        public static Color ColorFromString(string s)
        {
            return (Color)ColorConverter.ConvertFromString(s);
        }

        public static void Log(string s)
        {
            Console.WriteLine(s);
        }

        public static byte[] HexString2Bytes(string hex)
        {
            hex = hex.Trim();
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }

        public static string Bytes2HexString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        // Makes the folders that a file path needs.
        public static void CreateDirectories(string FilePath)
        {
            string dir = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
        }

        // Reads a value that may carry one of the unit's names, gives it in base units, and checks it
        // against Min and Max; a value outside is refused with a message when bShowMsg is set.
        public static bool ValidateValueUnit(string Value, double Min, double Max, ref double Result, bool bShowMsg, ref UnitClass Unit, string Format)
        {
            string unitName = RemoveNumber(Value);
            Result = DoubleTryParse(StripToNum(Value));
            if (unitName != "" && Unit != null && unitName != Unit.m_Name)
                Unit = new UnitClass(unitName);
            if (unitName != "" && Unit != null)
                Result = Unit.Scale(Value);
            if (Result >= Min && Result <= Max)
                return true;
            if (bShowMsg)
            {
                double k = Unit == null ? 1.0 : Unit.m_k;
                string name = Unit == null ? "" : " " + Unit.m_Name;
                Message(string.Format(Properties.Resources.ValueOutOfRange, (Min * k).ToString(Format) + name, (Max * k).ToString(Format) + name));
            }
            return false;
        }
    }
}
