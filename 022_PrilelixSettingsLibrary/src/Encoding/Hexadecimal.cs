/*
 * Converts between text and a string of two-digit uppercase hex bytes, using UTF-16, UTF-7 or
 * UTF-8. Each To method encodes the text to bytes and writes every byte as two hex digits. Each
 * From method reads the digit pairs back into bytes and decodes them, so a round trip only works
 * when both sides use the same encoding; ToHexStringUTF7 pairs with FromHexStringUTF7.
 */
using System;
using System.Text;

namespace PrilelixSettingsLibrary.Encoding
{
    public class Hexadecimal
    {
        //https://stackoverflow.com/questions/9764418/converting-from-string-to-hexadecimal-c-sharp
        public static string ToHexString(string str)
        {
            StringBuilder sb = new StringBuilder();

            // Encoding.Unicode is UTF-16 little-endian, two bytes per character, so "A" becomes
            // "4100".
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(str);
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("X2"));
            }

            return (sb.ToString());
        }

//-----------------------------------------------------------------------------------------

        public static string ToHexStringUTF7(string str)
        {
            StringBuilder sb = new StringBuilder();
            // UTF-7 writes plain ASCII letters and digits as single bytes, so "A" becomes "41".
            byte[] bytes = System.Text.Encoding.UTF7.GetBytes(str);

            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("X2"));
            }

            return (sb.ToString());
        }

//-----------------------------------------------------------------------------------------

        //https://stackoverflow.com/questions/12857605/how-do-i-convert-a-hex-encoded-and-utf-7-encoded-html-entity-into-an-iso-8859-1
        public static string FromHexStringUTF7(string hexString)
        {
            // An odd-length input drops its last digit, and a pair that is not hex throws
            // FormatException. For example, "4142" gives bytes 0x41 0x42, which decode to "AB".
            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < bytes.Length; ++i)
            {
                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }

            return System.Text.Encoding.UTF7.GetString(bytes);
        }

//-----------------------------------------------------------------------------------------

        //https://aws.amazon.com/blogs/developer/encoding-issues-when-using-the-net-sdk-for-simpledb/
        public static string FromHexStringUTF8(string hexString)
        {
            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < bytes.Length; ++i)
            {
                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }

            // Invalid UTF-8 sequences decode to U+FFFD replacement characters rather than
            // throwing.
            return System.Text.Encoding.UTF8.GetString(bytes);

        }

    }
}
