/*
 * Fills {Name} macros in a text from named values. The sources are read in order and a later
 * source overrides an earlier one: an anonymous or other object gives its public properties, a
 * dictionary or an array of KeyValuePair<string, object> gives its pairs, and a nested object[]
 * (a params array passed on) is read item by item. A macro that no source names throws, unless
 * FormatOptions.KeepUnknownMacros leaves it in the text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace CmnGeneral
{
    public static class StringEx
    {
        [Flags]
        public enum FormatOptions
        {
            None = 0,
            KeepUnknownMacros = 1
        }

        private static readonly Regex m_MacroRegex = new Regex(@"\{([A-Za-z_][A-Za-z0-9_]*)\}");

        public static string Format(string format, params object[] sources)
        {
            return Format(FormatOptions.None, format, sources);
        }

        public static string Format(FormatOptions options, string format, params object[] sources)
        {
            var values = new Dictionary<string, object>(StringComparer.Ordinal);
            AddSources(values, sources);

            // Values are put in as they are, so a value that holds a macro is not expanded again.
            return m_MacroRegex.Replace(format, m =>
            {
                object value;
                if (values.TryGetValue(m.Groups[1].Value, out value))
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                if ((options & FormatOptions.KeepUnknownMacros) != 0)
                    return m.Value;
                throw DebugHelp.NEW_EXCEPTION("No value is given for the macro {0}!", m.Value);
            });
        }

        private static void AddSources(Dictionary<string, object> values, IEnumerable sources)
        {
            if (sources == null)
                return;

            foreach (object source in sources)
            {
                if (source == null)
                    continue;

                if (source is IEnumerable<KeyValuePair<string, object>> pairs)
                {
                    foreach (var pair in pairs)
                        values[pair.Key] = pair.Value;
                }
                else if (source is object[] nested)
                {
                    AddSources(values, nested);
                }
                else
                {
                    foreach (PropertyInfo prop in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                        values[prop.Name] = prop.GetValue(source);
                }
            }
        }
    }
}
