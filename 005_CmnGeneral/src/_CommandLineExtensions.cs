/*
 * Builds and parses Windows-style command-line arguments. QuoteArgument wraps one argument in
 * quotes. ArgumentInfo splits one raw argument into a switch prefix, a name and an optional value,
 * and IsMatch compares that name.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CmnGeneral
{
    public static class _CommandLineExtensions
    {
        /// <summary>
        /// Quotes one argument for a Windows command line: its quotes are escaped, and the
        /// backslashes before a quote or the end doubled.
        /// </summary>
        public static string QuoteArgument(string argument)
        {
            // The inner replace doubles the backslashes before each quote and escapes the quote
            // itself, so a\"b becomes a\\\"b. The outer replace doubles trailing backslashes, so
            // c:\dir\ becomes c:\dir\\ and the closing quote stays unescaped.
            return "\"" + Regex.Replace(Regex.Replace(argument, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\"";
        }

        [Flags]
        public enum SWITCH_TYPE
        {
            NONE = 0,
            SLASH = 1,
            DASH = 2,
            DOUBLE_DASH = 3
        };

        public class ArgumentInfo
        {
            public string Name { get; set; }
            public SWITCH_TYPE SwitchType { get; set; }
            public string Value { get; set; }

            public ArgumentInfo()
            {
                Name = null;
                SwitchType = SWITCH_TYPE.NONE;
                Value = null;
            }

            public ArgumentInfo(string arg)
            {
                // "--" is tested before "-", since every double-dash argument also starts with a
                // single dash.
                if (arg.StartsWith("--"))
                {
                    SwitchType = SWITCH_TYPE.DOUBLE_DASH;
                    arg = arg.Remove(0, 2);
                }
                else if (arg.StartsWith("-"))
                {
                    SwitchType = SWITCH_TYPE.DASH;
                    arg = arg.Remove(0, 1);
                }
                else if (arg.StartsWith("/"))
                {
                    SwitchType = SWITCH_TYPE.SLASH;
                    arg = arg.Remove(0, 1);
                }
                else 
                {
                    SwitchType = SWITCH_TYPE.NONE;
                }

                // The split is at the first '=' only: "/out=a=b" gives Name "out" and Value "a=b".
                // "x=" gives an empty Value, while "x" gives null.
                int eqidx = arg.IndexOf('=');
                if (eqidx >= 0)
                {
                    Name = arg.Substring(0, eqidx);
                    Value = arg.Remove(0, eqidx + 1);               
                }
                else
                {
                    Name = arg;
                    Value = null;
                }        
            }

            public bool IsMatch(string optionName, bool bCaseSensitive = false)
            {
                // The comparison is ordinal, and ignores case unless bCaseSensitive is true.
                return String.Compare(Name, optionName, bCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0;
            }
        }
    }
}
