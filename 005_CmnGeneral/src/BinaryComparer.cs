/*
 * Orders byte arrays byte by byte, then by length when one is a prefix of the other: {1,2} comes
 * before {1,2,3}, and {1,3} comes after both. A null array sorts after any non-null one, and two
 * nulls compare equal.
 */
using System;

namespace CmnGeneral
{
    public static class BinaryComparer
    {
        public static int CompareTo(this byte[] lhs, byte[] rhs)
        {
            int ret;
            if (lhs == null)
            {
                ret = (rhs == null ? 0 : 1);
            }
            else if (rhs == null)
            {
                ret = -1;
            }
            else
            {
                int length = (lhs.Length < rhs.Length ? lhs.Length : rhs.Length);
                ret = 0;
                for (int i = 0; i < length; ++i)
                {
                    ret = lhs[i].CompareTo(rhs[i]);
                    if (ret != 0)
                    {
                        break;
                    }
                }
                if (ret == 0)
                {
                    ret = lhs.Length.CompareTo(rhs.Length);
                }
            }
            return ret;
        }
    }
}
