/*
 * Extension helpers on strings, numbers and lists used across the engine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PelneRix
{
    public static class DallenoExtensions
    {
        public static string ToCsvString(this List<string> list, string seperator = ",")
        {
            return string.Join(seperator, list);
        }

        // Cuts a curve to its first Count points, or pads it with (0,0) points up to Count.
        public static void Resize(List<CurvePoint> list, int Count)
        {
            if (Count < 0)
                Count = 0;
            if (list.Count > Count)
                list.RemoveRange(Count, list.Count - Count);
            while (list.Count < Count)
                list.Add(new CurvePoint(0, 0));
        }

        public static int IntTryParse(this string s)
        {
            int.TryParse(s, out int value);
            return value;
        }

        public static bool IsNullOrWhiteSpace(this string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        // Like C's atoi: the leading whole number, or 0.
        public static int atoi(this string s)
        {
            string digits = new string((s ?? "").Trim().TakeWhile((c, i) => char.IsDigit(c) || (i == 0 && (c == '-' || c == '+'))).ToArray());
            int.TryParse(digits, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int value);
            return value;
        }

        public static double TrimToNumDecimals(this double value, int NumDecimals)
        {
            return Math.Round(value, Math.Max(0, Math.Min(15, NumDecimals)));
        }
    }
}
