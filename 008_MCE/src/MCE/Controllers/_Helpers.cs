/*
 * Static, stateless helpers: a deep copy through a binary serialization round trip,
 * engineering-suffix formatting of numbers and parsing them back, and polar-to-X/Y conversion for
 * the stage. The formatter and parser use the same case-sensitive suffixes (M, k, m, u), so text
 * produced by one can be read by the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using Path = System.IO.Path;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Shapes;

namespace MCE.Controllers
{
    public static class _HELPERS
    {
        #region Deep Clone (Explicit Use)

        /// <summary>
        /// The copy shares no references with obj, but every type in its object graph must be
        /// serializable, or Serialize throws.
        /// </summary>
        public static T DeepClone<T>(this T obj)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                // Rewinding is required; otherwise Deserialize would start reading at the end of
                // the stream.
                ms.Position = 0;

                return (T)formatter.Deserialize(ms);
            }
        }
        #endregion

        #region Numeric string presentation manipulation
        /// <summary>
        /// Zero is checked before the small-value branches so it prints as "0.0" rather than "0u".
        /// Examples: 2500 gives "2.5k", 0.0005 gives "500u", 0.25 gives "250m".
        /// </summary>
        public static string DoubleToSuffixString(double dInput)
        {
            double dAbs = Math.Abs(dInput);

            if ( dAbs >= 1000000)
                return (dInput / 1000000).ToString(CultureInfo.InvariantCulture) + "M";

            if (dAbs >= 1000)
                return (dInput / 1000).ToString(CultureInfo.InvariantCulture) + "k";

            if (dAbs == 0)
                return dInput.ToString("0.0");

            if (dAbs < 0.001)
                return (dInput * 1000000).ToString(CultureInfo.InvariantCulture) + "u";

            if (dAbs < 1)
                return (dInput * 1000).ToString(CultureInfo.InvariantCulture) + "m";

            return dInput.ToString(CultureInfo.InvariantCulture);
        }

        public static double SuffixStringToDouble(string input)
        {
            double dOut = 0;
            // Turning empty input into "0" keeps the last-character Substring below from failing
            // on an empty string.
            input = input.Length == 0 ? "0" : input;
            // All characters except digits, '.' and '-' are stripped; if parsing fails, dOut stays
            // 0. For "2.5k" this gives 2.5, and the suffix then scales it to 2500.
            double.TryParse(Regex.Replace(input, "[^0-9.\\-]", ""), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dOut);
            HashSet<string> lSuffix = new HashSet<string>() { "M", "k", "m", "u" };

            if (lSuffix.Contains(input.Substring(input.Length - 1, 1)))
            {
                switch (input.Substring(input.Length - 1, 1))
                {
                    case "M":
                        return dOut * 1e6;
                    case "k":
                        return dOut * 1e3;
                    case "m":
                        return dOut / 1e3;
                    case "u":
                        return dOut / 1e6;
                    default:
                        return dOut;
                }
            }
            return dOut;
        }
        #endregion

        #region Calibrated Stage Polar Coordinate
        public static void ConvertZPhitoXY(double z, double phi, ref double x, ref double y)
        {
            ConvertAngleInto0to360(ref phi);

            // Example: z = 10 and phi = 90 give x ≈ 0 and y = 10.
            double radPhi = phi * Math.PI / 180;
            double sinPhi = Math.Sin(radPhi);
            double cosPhi = Math.Cos(radPhi);

            x = z * cosPhi;
            y = z * sinPhi;
        }

        /// <summary>
        /// The result lies in the open range (-360, 360), and the sign is kept: 725 becomes 5, and
        /// -400 becomes -40.
        /// </summary>
        public static void ConvertAngleInto0to360(ref double angle)
        {
            while (angle >= 360) angle = angle - 360;
            while (angle <= -360) angle = angle + 360;
        }
        #endregion
    }
}
