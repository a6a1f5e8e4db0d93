/*
 * Makes 20-character random identifiers. Thirteen cryptographically random bytes are cut to 100
 * bits, one fixed bit is forced on, and each 5-bit group is mapped to a letter A–Z or a digit 2–7.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Text;

namespace PelneRix
{
    public sealed class PrilelixGuid
    {
        private const int PRILELIX_GUID_BITLENGTH = 100;
        private const int PRILELIX_GUID_LENGTH = 20;
        private const int OFFSET_BY = 5;

        public static string NewGuid()
        {
            var bytes = new byte[13];
            new RNGCryptoServiceProvider().GetBytes(bytes);
            // 13 bytes give 104 bits; Length trims them to 100, exactly 20 groups of five. Forcing
            // bit 1 on means the first character always comes from an odd-numbered half of the
            // alphabet pairs, such as C, D, G or H, and is never A or B.
            BitArray bits = new BitArray(bytes)
            {
                Length = PRILELIX_GUID_BITLENGTH,
                [1] = true
            };

            return ConvertBitArrayToPrilelixGuid(bits);
        }

        private static char[] base32Alphabet = new char[] {
            'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P',
            'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', '2', '3', '4', '5', '6', '7'
        };

        private static string ConvertBitArrayToPrilelixGuid(BitArray bits)
        {
            // Capacity and maximum are both 20. Appending a 21st character would throw, so the bit
            // length must stay 20 × OFFSET_BY.
            StringBuilder builder = new StringBuilder(PRILELIX_GUID_LENGTH, PRILELIX_GUID_LENGTH);

            for (int i = 0; i < bits.Length; i += OFFSET_BY)
            {
                int fiveBitsAsInt = GetFiveBitsAsInt(i, bits);
                char ch = base32Alphabet[fiveBitsAsInt];
                builder.Append(ch);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Reads five bits least-significant first. For example, bits true, true, false, false,
        /// false give 1 + 2 = 3, which maps to 'D'.
        /// </summary>
        private static int GetFiveBitsAsInt(int startNdx, BitArray bits)
        {
            int retInt = 0;
            for (int i = 0; i < OFFSET_BY; i++)
            {
                if (bits[startNdx + i])
                {
                    retInt |= 1 << i;
                }
            }
            return retInt;
        }
    }
}
