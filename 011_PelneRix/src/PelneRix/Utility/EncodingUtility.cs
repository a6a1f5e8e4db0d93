/*
 * The cipher of the curve files (.crv) is not part of this tree, and none is written here: both
 * calls refuse. Callers that write or read .crv files report the failure as they report any other.
 */
using System;

namespace PelneRix.Utility
{
    public static class EncodingUtility
    {
        public static string EncryptString(string Text, string Key)
        {
            throw new NotSupportedException("The curve file cipher is not available.");
        }

        public static string DecryptString(string Text, string Key)
        {
            throw new NotSupportedException("The curve file cipher is not available.");
        }
    }
}
